/*
 * A serializable request to set site parameters, built on SetParametersRequest with SiteParameter
 * and only passing the ID through.
 */
using System;

using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.RequestResponse.Common;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Site
{
    [DataContract]
    public class SiteSetParametersRequest : SetParametersRequest<SiteParameter>
    {
        public SiteSetParametersRequest(Guid ID)
            : base(ID)
        { }
    }
}
