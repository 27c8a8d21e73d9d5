using FENROBEX.Server.Common.Node;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    /// <summary>
    /// Closes the generic parameters response over RealTimeDataParameterCode: each value is the
    /// node's ValueAndTimeObject for the parameter.
    /// </summary>
    [DataContract()]
    public class NodeGetRealTimeParametersResponse : RequestResponse.Common.GetParametersResponse<RealTimeDataParameterCode>
    {
        #region Constructors

        public NodeGetRealTimeParametersResponse() : base() { }

        #endregion Constructors
    }
}
