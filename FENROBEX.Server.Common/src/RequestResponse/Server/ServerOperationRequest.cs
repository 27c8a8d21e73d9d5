using System;
using System.Runtime.Serialization;

using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Server;


namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// Request to perform server operation.
    /// </summary>
    [DataContract]
    public class ServerOperationRequest : OperationRequest<OperationRequestType>
    {
        /// <summary>
        /// Initializes a new instance of the ServerOperationRequest class.
        /// </summary>
        /// <param name="ID">Request identifier</param>
        public ServerOperationRequest(Guid ID) : base(ID) { }
    }
}
