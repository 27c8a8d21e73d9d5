using System.Runtime.Serialization;
using FENROBEX.Server.Common.Manager;

namespace FENROBEX.Server.Common.RequestResponse.Manager
{
    /// <summary>
    /// Holds the response of an operation request. The response object is of type object (any)
    /// to enable easy extension of the request/response mechanism.
    /// </summary>
    [DataContract]
    public class ManagerOperationResponse: 
        Common.OperationResponse<OperationRequestType>
    {
        /// <summary>
        /// Binds the generic operation response to the manager OperationRequestType. It adds no
        /// members.
        /// </summary>
        public ManagerOperationResponse()
        {
        }
    }
}
