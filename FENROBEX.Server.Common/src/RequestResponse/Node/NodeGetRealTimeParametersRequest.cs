namespace FENROBEX.Server.Common.RequestResponse.Node
{
    using System;
    using System.Runtime.Serialization;

    using FENROBEX.Server.Common.RequestResponse.Common;
    using FENROBEX.Server.Common.Node;

    /// <summary>
    /// Asks a node for the current values of real-time parameters (FENROBEX.Node answers it with
    /// ParametersRequestHandler.GetRealTimeData).
    /// </summary>
    [DataContract]
    public class NodeGetRealTimeParametersRequest : GetParametersRequest<RealTimeDataParameterCode>
    {
        public NodeGetRealTimeParametersRequest(Guid ID)
            : base(ID)
        { }
    }
}
