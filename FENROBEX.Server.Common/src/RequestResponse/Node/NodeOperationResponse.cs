/*
 * Response to node operation requests, typed on OperationRequestType; it adds no members, so all
 * its data comes from OperationResponse.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    /// <summary>
    /// Node Operation 요청에 대한 응답을 위한 Class.
    /// </summary>
    [DataContract]
    public class NodeOperationResponse : OperationResponse<OperationRequestType>
    {
        #region Constructor
        public NodeOperationResponse()
        {
        }
        #endregion

    }
}
