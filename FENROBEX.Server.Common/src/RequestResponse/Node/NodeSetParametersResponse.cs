using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Node;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    /// <summary>
    /// Node Parameter Setting 요청에 대한 응답을 위한 Class.
    /// </summary>
    [DataContract]
    public class NodeSetParametersResponse : SetParametersResponse<NodeParameter>
    {
        #region Constructor
        /// <summary>
        /// Adds nothing to the generic SetParametersResponse; the concrete type fixes NodeParameter
        /// for the data contract.
        /// </summary>
        public NodeSetParametersResponse() : base()
        {
        }
        #endregion 
    }
}
