/*
 * Fixes the generic set-parameters response to site parameter keys and adds no members.
 */
using System.Runtime.Serialization;
using System.ServiceModel;


namespace FENROBEX.Server.Common.RequestResponse.Site
{
    [DataContract]
    public class SiteSetParametersResponse : Common.SetParametersResponse<FENROBEX.Server.Common.Site.SiteParameter> 
    {
    }

   
}
