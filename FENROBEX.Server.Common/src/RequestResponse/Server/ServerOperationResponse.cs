using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Server;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    /// <summary>
    /// Response to a server operation request.
    /// </summary>
    [DataContract]
    public class ServerOperationResponse : OperationResponse<OperationRequestType>
    {
        public ServerOperationResponse()
        {
        }
    }
}
