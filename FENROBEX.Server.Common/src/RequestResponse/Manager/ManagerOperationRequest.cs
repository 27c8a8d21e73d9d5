using System;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Manager;

namespace FENROBEX.Server.Common.RequestResponse.Manager
{
    /// <summary>
    /// Request to perform manager operation.
    /// </summary>
    [DataContract]
    public class ManagerOperationRequest : OperationRequest<OperationRequestType>
    {
        public ManagerOperationRequest(Guid ID) : base(ID) { }
    }
}
