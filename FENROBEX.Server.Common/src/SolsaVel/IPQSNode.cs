using System;
using System.Collections.Generic;
using System.ServiceModel;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Exceptions;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Provides the Interface for a FENROBEX Node
    /// </summary>
    [ServiceContractAttribute(Namespace = "FENROBEXServer")]
    public interface IPQSNode :
        ISolsaVelBase
    {
        /// <summary>
        /// Requests: 
        /// "test.data.continuous.greaterthan": 
        /// "event.send": - Sends Notification Message
        /// "data.reference.active": - Gets All Channels and Time Series Streams of Energy Meters
        /// "data.instruments.periodic": - Gets Channels and Time Series Streams of Instruments
        /// "analytics.remove.contiuous": - Removed subscription to Continuous Data Streams
        /// "analytics.set.contiuous": - Subscribe to Continuous Data Streams
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        string Request(string Request);

        /// <summary>
        /// Called to Check Data Consistency
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        double CheckDataConsistency(DateTime StartTime, DateTime EndTime);

        /// <summary>
        /// Called to Check the Recalculation Duration
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        long CheckRecalcDuraion(DateTime StartTime, DateTime EndTime);

        #region [ Parameter Operations ]

        /// <summary>
        /// Called to Get a Node Parameter
        /// </summary>
        object GetParameter(NodeParameter Parameter);

        /// <summary>
        /// Called to Get Parameters in a collection
        /// </summary>
        Dictionary<NodeParameter, object> GetParameters(List<NodeParameter> Parameters);

        /// <summary>
        /// Called to Set a Node Parameter
        /// </summary>
        object SetParameter(NodeParameter Parameter, object Value);

        /// <summary>
        /// Called to Set Parameters in a collection
        /// </summary>
        Dictionary<NodeParameter, object> SetParameters(Dictionary<NodeParameter, object> Parameters);

        /// <summary>
        /// Called to Request a Node Operation
        /// </summary>
        object RequestOperation(OperationRequestType OperationType, Dictionary<String, object> Parameters);

        #endregion

    }
}
