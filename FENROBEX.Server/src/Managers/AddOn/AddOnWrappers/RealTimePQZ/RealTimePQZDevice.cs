/*
 * Sorts requested measurement parameters into two calculation engines, one for Vectors and one for
 * Continue, and runs each engine on its own background task. Both engines share one gateway
 * wrapper, so they share one device connection. InitRealTimeProccess looks up each requested
 * parameter in the requested-to-best map filled by UpdateRequestParametersToBestParameters and
 * gives each engine its own subset. It then stops engines that have a task but no parameters, and
 * starts a task for each engine that has parameters but no task. StopRealTime stops both engines,
 * closes the shared connection and drops the tasks, with one lock object guarding the engine and
 * task dictionaries.
 */
using FENROBEX.AddOn.HostView.Gateway;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers.RealTimePQZ
{
    public class RealTimePQZDevice
    {
        /// <summary>
        /// Holds exactly two engines, keyed Vectors and Continue, so the classification in
        /// CreateRequestsForRealTimeParameters must map every parameter to one of these two keys.
        /// </summary>
        private Dictionary<CalculationBase, RealTimePQZCalcEngine> _realTimeByTypes = null;
        /// <summary>
        /// Maps each requested parameter to the parameter actually requested from the device; a
        /// requested parameter with no entry here is skipped without notice.
        /// </summary>
        private Dictionary<MeasurementParameterBase, MeasurementParameterBase> _realTimeRequestedParameterToBestParameter;
        /// <summary>
        /// A key here means that engine already has a task, and that alone prevents a second task
        /// from starting for the same engine.
        /// </summary>
        private Dictionary<CalculationBase, Task> _taskCollection = null;
        private RealTimePQZGatewayWrapper _gatewayWraperRealTimePQZ = null;
        private bool _isRunRealTimeData = false;
        private object _lock = null;

        public RealTimePQZDevice(IGateway gateway, Guid componentID)
        {
            _gatewayWraperRealTimePQZ = new RealTimePQZGatewayWrapper(gateway, componentID);
            _realTimeByTypes = new Dictionary<CalculationBase, RealTimePQZCalcEngine>();
            // Both engines get the same wrapper by ref, so they open, reuse and close one
            // connection; the third argument is 200 here and 500 for Continue.
            _realTimeByTypes[CalculationBase.Vectors] = new RealTimePQZCalcEngine(ref _gatewayWraperRealTimePQZ, componentID, 200);
            _realTimeByTypes[CalculationBase.Continue] = new RealTimePQZCalcEngine(ref _gatewayWraperRealTimePQZ, componentID, 500);
            _realTimeRequestedParameterToBestParameter = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            _taskCollection = new Dictionary<CalculationBase, Task>();
            _isRunRealTimeData = false;
            _lock = new object();
        }

        /// <summary>
        /// Merges rather than replaces: existing keys are overwritten and others kept, so mapping A
        /// to B and later A to C leaves A to C.
        /// </summary>
        public void UpdateRequestParametersToBestParameters(Dictionary<MeasurementParameterBase, MeasurementParameterBase> realTimeRequestedParameterToBestParameter)
        {
            foreach (var item in realTimeRequestedParameterToBestParameter)
            {
                _realTimeRequestedParameterToBestParameter[item.Key] = item.Value;
            }
        }

   
        /// <summary>
        /// Init Requests for all Parameters
        /// </summary>
        public void InitRealTimeProccess(Guid connectionID, Guid requestID, List<MeasurementParameterBase> parameters, ProtocolMapping protocolMapping)
        {
            // An empty list returns before anything else, so running tasks and stale engines are
            // left untouched.
            if (parameters.Count == 0)
            {
                return;
            }
            CreateRequestsForRealTimeParameters(connectionID, requestID, parameters, protocolMapping);

         
            // Runs after the engines receive their new parameters, so IsExistsParameters reflects
            // this request when the check reads it.
            CheckIfNeedToStopRealTimeType();

            // A task starts for every type that has parameters and no running task; a later call
            // while running updates parameters on the active engines and starts newly filled types.
            lock (_lock)
            {
                {
                    _isRunRealTimeData= true;
                    TaskFactory taskFactory = new TaskFactory();
                    foreach(var typeToRealTimeType in _realTimeByTypes)
                    {
                        if (typeToRealTimeType.Value.IsExistsParameters && !_taskCollection.ContainsKey(typeToRealTimeType.Key))
                        {
                            // The lambda captures the foreach variable, which C# makes fresh for
                            // each iteration, so each task runs its own engine's ActiveRealTime.
                            var task = taskFactory.StartNew(() => { typeToRealTimeType.Value.ActiveRealTime(); });
                            _taskCollection[typeToRealTimeType.Key] = task;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tasks are not awaited, only forgotten, so a later InitRealTimeProccess starts new tasks
        /// for engines that have parameters.
        /// </summary>
        public void StopRealTime()
        {
            lock (_lock)
            {
                foreach(var item in _realTimeByTypes)
                {
                    item.Value.StopRealTime();
                }
                _gatewayWraperRealTimePQZ.CloseConnection();
                _taskCollection.Clear();
                _isRunRealTimeData = false;
            }          
        }

        private void CreateRequestsForRealTimeParameters(Guid connectionID, Guid requestID, List<MeasurementParameterBase> parameters, ProtocolMapping protocolMapping)
        {
            // For each calculation base, Item1 collects the requested parameters and Item2 their
            // best parameters, kept side by side for the engine update.
            Dictionary<CalculationBase, Tuple<HashSet<MeasurementParameterBase>, HashSet<MeasurementParameterBase>>>
                typeToParameters = new Dictionary<CalculationBase, Tuple<HashSet<MeasurementParameterBase>, HashSet<MeasurementParameterBase>>>();
            typeToParameters[CalculationBase.Vectors] = new Tuple<HashSet<MeasurementParameterBase>, HashSet<MeasurementParameterBase>>(new HashSet<MeasurementParameterBase>(), new HashSet<MeasurementParameterBase>());
            typeToParameters[CalculationBase.Continue] = new Tuple<HashSet<MeasurementParameterBase>, HashSet<MeasurementParameterBase>>(new HashSet<MeasurementParameterBase>(), new HashSet<MeasurementParameterBase>());

            foreach (MeasurementParameterBase param in parameters)
            {
                MeasurementParameterBase paramReal;
                if (_realTimeRequestedParameterToBestParameter.TryGetValue(param, out paramReal))
                {
                    CalculationBase calcType;
                    // Classification uses the best parameter's base: OneVector or
                    // AlwaysAggregationTimeInterval goes to Vectors, EveryNAggregationTimeInterval
                    // to Continue, and any unlisted value also falls to Continue.
                    switch (paramReal.CalcultionBase)
                    {
                        case CalculationBase.Vectors:
                        case CalculationBase.OneVector:
                        case CalculationBase.AlwaysAggregationTimeInterval:
                            calcType = CalculationBase.Vectors;
                            break;
                        case CalculationBase.Continue:
                        case CalculationBase.EveryNAggregationTimeInterval:
                            calcType = CalculationBase.Continue;
                            break;
                        default:
                            calcType = CalculationBase.Continue;
                            break;

                    }
                    typeToParameters[calcType].Item1.Add(param);
                    typeToParameters[calcType].Item2.Add(paramReal);
                }

            }
            lock(_lock)
            {
                foreach (var item in typeToParameters)
                {
                    // An engine that receives no parameters in this call is not updated, so it
                    // keeps the parameters from earlier calls.
                    if (item.Value.Item1.Count > 0)
                    {
                        _realTimeByTypes[item.Key].UpdateRealTimeParameters(requestID, item.Value.Item1, item.Value.Item2, protocolMapping);
                    }
                }
            }
        }

        /// <summary>
        /// Only engines that have a task are checked; an engine without parameters that was never
        /// started is left alone.
        /// </summary>
        private void CheckIfNeedToStopRealTimeType()
        {
            lock (_lock)
            {
                foreach (var item in _realTimeByTypes)
                {
                    Task outValue;
                    if (_taskCollection.TryGetValue(item.Key, out outValue))
                    {
                        if (!item.Value.IsExistsParameters)
                        {
                            item.Value.StopRealTime();
                            _taskCollection.Remove(item.Key);
                        }
                    }
                }
            }
        }
       
    }
}
