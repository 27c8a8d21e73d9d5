/*
 * Binds the generic operation response to OperationRequestType as its operation kind, adding no
 * members.
 */
using FENROBEX.Server.Common.Site;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Site
{
    [DataContract]
    public class SiteOperationResponse: 
        Common.OperationResponse<OperationRequestType>
    {
        public SiteOperationResponse()
        {
        }
    }
}
