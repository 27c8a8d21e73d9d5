using System.Runtime.Serialization;
using FENROBEX.Server.Common.Site;

namespace FENROBEX.Server.Common.RequestResponse.Site
{
    [DataContract]
    public class SiteGetParametersResponse : FENROBEX.Server.Common.RequestResponse.Common.GetParametersResponse<SiteParameter>
    {
        public SiteGetParametersResponse()
        {
        }
    }
}
