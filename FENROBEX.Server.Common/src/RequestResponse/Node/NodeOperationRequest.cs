using System;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    /// <summary>
    /// Request to perform node operation.
    /// </summary>
    [DataContract]
    public class NodeOperationRequest : OperationRequest<OperationRequestType>
    {
        public NodeOperationRequest(Guid ID) : base(ID) { }
    }
}
