using System;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Site;

namespace FENROBEX.Server.Common.RequestResponse.Site
{
    /// <summary>
    /// Request to perform site operation.
    /// </summary>
    [DataContract]
    public class SiteOperationRequest : OperationRequest<OperationRequestType>
    {
        public SiteOperationRequest(Guid ID) : base(ID) { }
    }
}
