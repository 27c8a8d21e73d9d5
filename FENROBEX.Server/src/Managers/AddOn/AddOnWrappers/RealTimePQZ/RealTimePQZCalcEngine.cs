/*
 * Polls a device through the gateway wrapper in a loop and forwards the readings to the server as
 * data requests. ActiveRealTime starts a producer task, GetRealTimeData, which requests values at
 * a fixed interval, validates each response and posts it to a bounded BufferBlock. It also starts
 * a consumer task, InsertToBufferResponseRealTimeData, which splits each result by the sync type
 * of its parameters and sends it with FlashData. Both tasks share the request-info field, which
 * UpdateRealTimeParameters and StopRealTime replace as a whole, so each pass reads whichever
 * instance is current. Failures are reported to the server through FlashErrorData rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Polly;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers.RealTimePQZ;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Requests;
using FENROBEX.Server.Managers.Security;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers.RealTimePQZ
{
    /// <summary>
    /// creates the requests for the device and flashes the data.
    /// one instance per addOn;
    /// </summary>
    public class RealTimePQZCalcEngine
    {
        // To support parameters and settings of RealTime mode. through PQZ protocol
        private RealTimeRequestInfo _requetsInfoRealTime;
        private BufferBlock<ResultInfo> _responseRealTimeQueue;
        private CancellationTokenSource _source;
        /// <summary>
        /// 0 means stopped and 1 means running; ActiveRealTime and StopRealTime change it with
        /// Interlocked.Exchange.
        /// </summary>
        private int _isRunRealTime = 0;

        /// <summary>
        /// The normal pause after each poll. After a repeated send failure or an exception, the
        /// producer waits 1000 ms instead.
        /// </summary>
        private readonly int _milisecondsToWaitBetweenRequests;
        /// <summary>
        /// Overwritten by the gateway through the out argument on every request, and used by
        /// UpdateRealTimeParameters when it builds the next request.
        /// </summary>
        private Guid _connectionID;
        private Guid _componentID;
        private RealTimePQZGatewayWrapper _gatewayWraperRealTimePQZ;
        /// <summary>
        /// Only the wrapper reference is kept despite the ref parameter, and the connection ID is
        /// read from it once here.
        /// </summary>
        public RealTimePQZCalcEngine(ref RealTimePQZGatewayWrapper gatewayWraperRealTimePQZ, Guid componentId, int milisecondsToWaitBetweenRequests)
        {
            _requetsInfoRealTime = new RealTimeRequestInfo();
            _isRunRealTime = 0;
            _milisecondsToWaitBetweenRequests = milisecondsToWaitBetweenRequests;
            _gatewayWraperRealTimePQZ = gatewayWraperRealTimePQZ;
            _connectionID = gatewayWraperRealTimePQZ.ConnectionID;
            _componentID = componentId;
        }

        /// <summary>
        /// Reads whichever request info is current, which UpdateRealTimeParameters and StopRealTime
        /// replace.
        /// </summary>
        public bool IsExistsParameters => _requetsInfoRealTime.Parameters.Count > 0;


        #region Private Methods
        /// <summary>
        /// Prefixes the message and swallows any logging failure, so logging never breaks the
        /// polling or consuming loops.
        /// </summary>
        private void LogDebug(string mesg)
        {
            try
            {
                SolsaVelsManager.Instance.WriteMessageLog($"RealTimePQZCalcEngine {mesg}", EventLogEntryType.SuccessAudit);    
            }
            catch
            {
                //ignore     
            }
        }
        /// <summary>
        /// Clearing the flag lets a later ActiveRealTime start new tasks. Cancelling the token ends
        /// the producer loop at its next check and cancels the buffer, which ends the consumer
        /// loop. The fresh request info drops the old parameter set.
        /// </summary>
        public void StopRealTime()
        {
            Interlocked.Exchange(ref _isRunRealTime, 0);
            _source?.Cancel();
            _source = null;
            _responseRealTimeQueue = null;
            _requetsInfoRealTime = new RealTimeRequestInfo();
        }

        /// <summary>
        /// The new request info is fully initialised before it is assigned to the field, so a
        /// running producer sees either the old request or the new one, never a partly built one.
        /// </summary>
        public void UpdateRealTimeParameters(Guid requestID, HashSet<MeasurementParameterBase> originalParam, HashSet<MeasurementParameterBase> newParams, ProtocolMapping protocolMapping)
        {
            RealTimeRequestInfo newRequestInfo = new RealTimeRequestInfo();
            newRequestInfo.InitRequest(requestID, _connectionID, originalParam, protocolMapping);
            
            _requetsInfoRealTime = newRequestInfo;
        }
        
        public void ActiveRealTime()
        {
            // Exchange returns the previous value, so only the call that moves the flag from 0 to
            // 1 creates the token and the tasks; repeat calls while running do nothing.
            if (Interlocked.Exchange(ref _isRunRealTime, 1) == 0)
            {
                _source = new CancellationTokenSource();
                var token = _source.Token;

                // With a capacity of 1000, the producer's SendAsync waits when the consumer falls
                // behind instead of queuing results without limit; the token cancels the block on
                // StopRealTime.
                var rtBuffer = new BufferBlock<ResultInfo>(new DataflowBlockOptions
                { BoundedCapacity = 1000, CancellationToken = token }
                );
                // The tasks are not awaited and end through the token. The same buffer is handed
                // to both, as the target for the producer and the source for the consumer.
                var produser = Task.Run(async () => { await GetRealTimeData(rtBuffer, token); }, token);
                var consumer = Task.Run(async () => { await InsertToBufferResponseRealTimeData(rtBuffer);}, token);
            }
        }

        private async Task GetRealTimeData(ITargetBlock<ResultInfo> buffer, CancellationToken token)
        {
            // Allows one quick retry at the normal interval after a failed send before the loop
            // falls back to 1000 ms waits.
            bool isEnableSecondAttempt = true; // try to login once more
            // Kept across passes: set when a send fails or a response reports an invalid token,
            // and handed to the gateway by ref with the next request.
            bool isLoginRequierd = false;
            while (!token.IsCancellationRequested)
            {
                var timeToWait = _milisecondsToWaitBetweenRequests;
                try
                {
                    // Read once per pass, so the request, its protocol mapping and the ResultInfo
                    // all use the same instance even if the field is swapped meanwhile.
                    var requestInfo = _requetsInfoRealTime;
                    IOperationStatus sendStatus = _gatewayWraperRealTimePQZ.RequestFromDevice(requestInfo, ref isLoginRequierd,
                        out byte[] keberosResponse, out _connectionID);
                    if (sendStatus.StatusCode == StatusCode.Succeeded)
                    {
                        // Taken on receipt, before parsing; the consumer uses it as the sample
                        // time.
                        var timeReceived = TelroLor.PQZDateTime.UtcNowTelroLor;
                        if (GetConatinerIfValid(keberosResponse, requestInfo, out MeasurementParameterAndValueContainer container, 
                            out isLoginRequierd))
                        {
                            var res = new ResultInfo( timeReceived.TicksTelroLor, container, requestInfo);
                            await buffer.SendAsync(res);
                            // A valid reading re-arms the single quick retry.
                            isEnableSecondAttempt = true;
                        }
                        else if (!isLoginRequierd) // error relevant to token expired is not reported
                        {
                            FlashErrorData(PQZStatus.ErrorInInstantDataFault);
                        }
                    }
                    else
                    {
                        // reset connnection
                        _gatewayWraperRealTimePQZ.CloseConnection();
                        // Set after the connection is closed, so the next request logs in again.
                        isLoginRequierd = true;

                        // logs
                        if(sendStatus.StatusDescription == PQZStatus.Status_0022_USER_NOT_AUTHORIZED_FOR_THE_OPERATION.ToString())
                            FlashErrorData(PQZStatus.Status_0022_USER_NOT_AUTHORIZED_FOR_THE_OPERATION);
                        else
                            FlashErrorData(PQZStatus.ErrorInInstantDataGatewayLost);

                        // Trace: on the first failed send the flag is cleared and the wait stays
                        // at the normal interval. Each further consecutive failure waits 1000 ms
                        // until a valid reading sets the flag again.
                        if (isEnableSecondAttempt) // try to login for second time
                        {
                            isEnableSecondAttempt = false;
                        }
                        else
                        {
                            timeToWait = 1000; //wait until login
                        }
                    }
                }
                catch
                {
                    // Any exception is reported as a fault and slows the loop to 1000 ms but does
                    // not end it; only cancellation does.
                    FlashErrorData(PQZStatus.ErrorInInstantDataFault);
                    timeToWait = 1000; //wait until login
                }

                // The delay takes no token, so after cancellation the loop can need up to one more
                // interval to exit.
                await Task.Delay(timeToWait);
            }

            _responseRealTimeQueue?.Complete();
        }

        /// <summary>
        /// Decodes the raw response with the request's protocol mapping. It accepts the response
        /// only if record 0 is an instant-data record holding a value for the first parameter of
        /// the current request, and that value's status is not token-invalid. isLoginRequired is
        /// set for an error record with that status or for that status on the first value. Every
        /// other failure, including exceptions while parsing, just returns false with container
        /// possibly already set.
        /// </summary>
        private bool GetConatinerIfValid(byte[] byteResponse, RealTimeRequestInfo requestInfo,
            out MeasurementParameterAndValueContainer container, out bool isLoginRequired)
        {
            Stopwatch stopWatch = new Stopwatch();
            container = null;
            isLoginRequired = false;
            try
            {
                var fenrobexRecord = PQZBinary.PQZBinaryReader
                    .ReadMessage(byteResponse, requestInfo.ProtocolMappingPQZ, false)
                    .GetRecord(0);
                if (fenrobexRecord == null)
                    return false;
                if (!(fenrobexRecord is InstantDataRecord instRecord))
                {
                    if (fenrobexRecord is ErrorRecord errRecord &&
                        errRecord.Status == PQZStatus.Status_0106_TOKEN_IS_INVALID)
                    {
                        isLoginRequired = true;
                    }
                    return false;
                }

                container = instRecord.MeasurementContainer;               
                // Reads the field rather than requestInfo, so the check uses the parameter set
                // current at validation time.
                if (_requetsInfoRealTime.ParamToIsSync.Count == 0)
                {
                    LogDebug($"Number of params 0");
                    return false;
                }
                // Only one parameter is checked here; the consumer checks every parameter one by
                // one.
                var firstParam = _requetsInfoRealTime.ParamToIsSync.Keys.First();
                var val = GetRealtimeValuesUtils.GetParamAndVal(container,firstParam);
                if (val == null)
                    return false;
                if (val.Status == PQZStatus.Status_0106_TOKEN_IS_INVALID)
                {
                    isLoginRequired = true;
                    LogDebug($"{PQZStatus.Status_0106_TOKEN_IS_INVALID}");
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }

        }


        /// <summary>
        /// Loops until the buffer has no more output, which happens once the token cancels it. For
        /// each result it builds up to three outputs: samples passed through the request's Builder,
        /// Ar values sent directly with the receive time, and the parameters with no value. Each is
        /// flashed separately. An exception drops the rest of that result and is reported as a
        /// fault.
        /// </summary>
        private async Task InsertToBufferResponseRealTimeData(ISourceBlock<ResultInfo> buffer)
        {
            while (await buffer.OutputAvailableAsync() && !buffer.Completion.IsCompleted)
            {
                try
                {
                    ResultInfo res = await buffer.ReceiveAsync();
                    List<Tuple<long, long>> startEndTimeList = null;
                    List<Tuple<long, long>> arStartEndTimeList = null;

                    Dictionary<MeasurementParameterBase, float> dictOfReceivedVals = new Dictionary<MeasurementParameterBase, float>();
                    List<Dictionary<MeasurementParameterBase, BaseValue>> dataContainerCollectionForServer = new List<Dictionary<MeasurementParameterBase, BaseValue>>();
                    List<Dictionary<MeasurementParameterBase, BaseValue>> syncArDataContainerCollectionForServer = new List<Dictionary<MeasurementParameterBase, BaseValue>>();

                    List<MeasurementParameterBase> failParamList = new List<MeasurementParameterBase>();

                    Dictionary<MeasurementParameterBase, BaseValue> paramToSyncArValue = new Dictionary<MeasurementParameterBase, BaseValue>();

                    foreach (var param in _requetsInfoRealTime.ParamToIsSync.Keys)
                    {
                        // Uses the phase-swap fallback, so a line-phase parameter can be filled
                        // from the neutral-phase value or the reverse, while still being keyed
                        // under the requested parameter.
                        var paramAndVal = res.Container.GetParamAndVal(param);
                        if (paramAndVal == null)
                        {
                            failParamList.Add(param);
                        }
                        else if (paramAndVal.Status == PQZStatus.OK)
                        {
                            float val = 0;
                            // UINT8 values are widened to float; every other type is read as a
                            // float value.
                            if (paramAndVal.MeasurementValue.Type == FENROBEXType.UINT8)
                                val = ((FENROBEXValue<byte>)(paramAndVal.MeasurementValue)).Value;
                            else
                                val = ((FENROBEXValue<float>)(paramAndVal.MeasurementValue)).Value;

                            if (_requetsInfoRealTime.ParamToIsSync.TryGetValue(param, out var syncType))
                            {
                                // AllCycle values go only to the builder, Ar values go only to the
                                // direct Ar output, and AllCyclePlusAr values go to both.
                                switch (syncType)
                                {
                                    case ParamSyncType.AllCycle:
                                        {
                                            dictOfReceivedVals[param] = val;
                                            break;
                                        }
                                    case ParamSyncType.Ar:
                                        {
                                            UpdateValOfNotSyncParam(paramToSyncArValue, paramAndVal.MeasurementValue, param);
                                            break;
                                        }
                                    case ParamSyncType.AllCyclePlusAr:
                                        {
                                            UpdateValOfNotSyncParam(paramToSyncArValue, paramAndVal.MeasurementValue, param);
                                            dictOfReceivedVals[param] = val;
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                dictOfReceivedVals[param] = val;
                            }
                        }
                        else // RequestFailed etc.
                        {
                            // A non-OK status is reported for this parameter alone, and the loop
                            // continues with the remaining parameters.
                            FlashErrorData(paramAndVal.Status);
                        }
                    }
                    if (dictOfReceivedVals.Count > 0)
                    {
                        // The out arguments replace the empty list and the null time list created
                        // above; the null-conditional checks below cover a null list coming back.
                        res.RequestInfo.Builder.AddSample(dictOfReceivedVals, res.Time, out dataContainerCollectionForServer, out startEndTimeList);
                    }

                    if (paramToSyncArValue.Count > 0)
                    {
                        // Ar values go out as one sample whose start and end are both the receive
                        // time.
                        arStartEndTimeList = new List<Tuple<long, long>>() { new Tuple<long, long>(res.Time, res.Time) };
                        syncArDataContainerCollectionForServer.Add(paramToSyncArValue);

                    }

                   if (dataContainerCollectionForServer?.Count > 0)
                    {
                        FlashData(dataContainerCollectionForServer, startEndTimeList);
                    }
                    if (syncArDataContainerCollectionForServer?.Count > 0)
                    {
                        FlashData(syncArDataContainerCollectionForServer, arStartEndTimeList);
                    }
                    if (failParamList.Count > 0)
                    {
                        FlashData(failParamList);
                    }
                }
                catch
                {
                    FlashErrorData(PQZStatus.ErrorInInstantDataFault);
                }
            }
        }

        /// <summary>
        /// Each Ar value is stored under a clone of the parameter relabelled as RealTime, Ar1C
        /// interval and QAVG, so the original key is left unchanged. The value is read as a float
        /// and repackaged as a valid REAL4. Dictionary.Add throws if an equal key is already
        /// present.
        /// </summary>
        protected static void UpdateValOfNotSyncParam(Dictionary<MeasurementParameterBase, BaseValue> paramToValueMap,
            BaseValue value, MeasurementParameterBase param)
        {
            var newAsyncArParam = param.Clone() as MeasurementParameterBase;
            newAsyncArParam.CalcultionBase = CalculationBase.RealTime;
            newAsyncArParam.SyncInterval = new SyncInterval(IntervalSynchronized.Ar1C);
            newAsyncArParam.Quantity = QuantityEnum.QAVG;
            var newVal = new BaseDataValue<float>(((FENROBEXValue<float>)value).Value, FENROBEXType.REAL4, DataValueStatus.Valid);
            paramToValueMap.Add(newAsyncArParam, newVal);
        }
        #endregion Private Methods

        #region Flash Data

        /// <summary>
        /// Sends an add-on configuration update instead of data, in one request under the current
        /// add-on session. It carries the logout flag set to true and the status name as the error
        /// description.
        /// </summary>
        protected void FlashErrorData(PQZStatus errorStatus)
        {
            var protocolConfigContainer = new ConfigurationParameterAndValueContainer();
            protocolConfigContainer.Add(StandardConfigurationEnum.RealTimeRequestShouldLogout,
                new FENROBEXValue<bool>(true, FENROBEXType.BOOL)); // To cause Restart RealTime
            protocolConfigContainer.Add(StandardConfigurationEnum.ErrorDescription,
                new FENROBEXValue<string>(errorStatus.ToString(), FENROBEXType.STRING));

            var sessionID = FENROBEXSecurityManager.Instance.AddOnSession.SessionID;
            var rc = new FENROBEXRequest(_componentID, sessionID);
            var rr = new OperationRequestRecord(_componentID,
                OperationType.AddOnWrapperConfigurationParameterUpdate, protocolConfigContainer);
            rc.AddRecord(rr);

            FENROBEXRequestManager.Instance.Request(rc);
        }

        /// <summary>
        /// Flash container ot vals, send them to server.
        /// </summary>
        /// <param name="paramToValueList">list of vals to flash</param>
        /// <param name="startEndTimeList">times of the start and the time of the calculations</param>
        protected void FlashData(List<Dictionary<MeasurementParameterBase, BaseValue>> paramToValueList, List<Tuple<long, long>> startEndTimeList)
        {
            var sessionID = FENROBEXSecurityManager.Instance.AddOnSession.SessionID;
            var rc = new FENROBEXRequest(_componentID, sessionID);

            if (paramToValueList.Count <= 1) // sample and calctype arbitrary
            {
                var container = new MeasurementParameterAndValuesContainer();
                List<TelroLor.PQZDateTime> timeList = new List<TelroLor.PQZDateTime>();
                for (int i = 0; i < paramToValueList.Count; i++)
                {
                    var time = new TelroLor.PQZDateTime(startEndTimeList[i].Item1);
                    timeList.Add(time);
                    foreach (var keyVal in paramToValueList[i])
                    {
                        List<BaseValue> paramRouteVal = new List<BaseValue>();
                        paramRouteVal.Add(keyVal.Value);
                        container.Add(keyVal.Key, paramRouteVal, PQZStatus.OK);
                    }
                }
                var setBaseDataRecord = new SetBaseDataRecord(_componentID, TelroLor.PQZDateTime.MinValue, TelroLor.PQZDateTime.MinValue, timeList, container);
                rc.AddRecord(setBaseDataRecord);
            }
            else // sample and  arbitrary
            {
                // Group arbitery reports by interval
                var groupedreports =
                    new Dictionary<SyncInterval, Tuple<List<TelroLor.PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>>();
                for (int i = 0; i < paramToValueList.Count; i++)
                {
                    // First() requires every dictionary to be non-empty, and the first key's
                    // interval decides the group for the whole dictionary.
                    if (!groupedreports.TryGetValue(paramToValueList[i].First().Key.SyncInterval, out var tup))
                    {
                        tup = new Tuple<List<TelroLor.PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>(
                            new List<TelroLor.PQZDateTime>(),
                            new Dictionary<MeasurementParameterBase, List<BaseValue>>());
                        groupedreports.Add(paramToValueList[i].First().Key.SyncInterval, tup);
                    }
                    TelroLor.PQZDateTime time = new TelroLor.PQZDateTime(startEndTimeList[i].Item1);
                    tup.Item1.Add(time);

                    foreach (var keyVal in paramToValueList[i])
                    {
                        if (!tup.Item2.TryGetValue(keyVal.Key, out var pq))
                        {
                            pq = new List<BaseValue>();
                            tup.Item2[keyVal.Key] = pq;
                        }

                        pq.Add(keyVal.Value);
                    }
                }

                foreach (var tups in groupedreports.Values)
                {
                    var container = new MeasurementParameterAndValuesContainer();
                    foreach (var keyVal in tups.Item2)
                    {
                        container.Add(keyVal.Key, keyVal.Value, PQZStatus.OK);
                    }
                    var setBaseDataRecord = new SetBaseDataRecord(_componentID, TelroLor.PQZDateTime.MinValue, TelroLor.PQZDateTime.MinValue,
                            tups.Item1, container);
                    rc.AddRecord(setBaseDataRecord);
                }

            }
            FENROBEXRequestManager.Instance.Request(rc);
        }
        /// <summary>
        /// Flash parameters for which vals failed;
        /// </summary>
        /// <param name="failParamList"></param>
        protected void FlashData(List<MeasurementParameterBase> failParamList)
        {
            if (failParamList.Count > 0)
            {
                var container = new MeasurementParameterAndValuesContainer();
                List<TelroLor.PQZDateTime> timeList = new List<TelroLor.PQZDateTime>();
                foreach (var keyVal in failParamList)
                {
                    container.Add(keyVal, null, PQZStatus.FailedToGetData);
                }
                var sessionID = FENROBEXSecurityManager.Instance.AddOnSession.SessionID;
                var rc = new FENROBEXRequest(_componentID, sessionID);
                var setBaseDataRecord = new SetBaseDataRecord(_componentID, TelroLor.PQZDateTime.MinValue, TelroLor.PQZDateTime.MinValue,
                        timeList, container);
                rc.AddRecord(setBaseDataRecord);
                FENROBEXRequestManager.Instance.Request(rc);
            }
        }
        #endregion Flash Data
    }

}
