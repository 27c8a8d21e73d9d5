/*
 * Runs a realtime polling session against a device reached through a JsonConnection and forwards
 * its readings to the host as binary records. A start call builds settings that group the
 * requested parameters by calculation base. Only the first call after a stop also launches two
 * background tasks joined by a bounded BufferBlock. A download loop requests values, one request
 * per JSON parameter type, and posts each answered result. A processing loop receives the results,
 * routes each value to an instant summary builder or straight to output, and sends them through
 * FlashData. Failures are reported to every component as a status, and Stop cancels the shared
 * token and clears the session under the same lock as start.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.G4.Json;
using FENROBEX.G4.Json.Enums;
using TelroLor;
using FENROBEX.PQZBinary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace FENROBEX.Json.G4.Realtime
{
    internal class RealtimeEngine
    {
        /// <summary>
        /// Created anew by each Start; its token is shared by the buffer and both background tasks,
        /// so one Cancel in Stop ends all three.
        /// </summary>
        CancellationTokenSource _source;
        /// <summary>
        /// Serializes StartNewRTSessionOrAddNewParameters against Stop, so settings are never
        /// swapped while a stop is clearing them.
        /// </summary>
        private readonly object _sessionLock = new object();

        // 0 - NotInRealTime
        // 1 - inRealTime
        private int _inRealtime;
        /// <summary>
        /// The device link; its IsConnected flag is both read and cleared by the download loop,
        /// which reconnects when it is false.
        /// </summary>
        private JsonConnection _connection;
        /// <summary>
        /// Pause after each full pass over all parameter types before the next poll.
        /// </summary>
        private const int DELAY_BETWEEN_REQUESTS_MILLISECONDS = 400;
        /// <summary>
        /// Wait after a failed Connect before the next attempt, so an unreachable device is retried
        /// once a minute.
        /// </summary>
        private const int DELAY_BETWEEN_RECONNECT_MILLISECONDS = 60000;
        /// <summary>
        /// Last request time per calculation base, written by UpdateTimeStamps after each posted
        /// result and read in GetJsonMeasurmentParametersToRequest.
        /// </summary>
        private Dictionary<CalculationBase, DateTime> _timeStamps;

        /// <summary>
        /// Queue between the download task (producer) and the processing task (consumer); replaced
        /// on every Start and dropped on Stop.
        /// </summary>
        BufferBlock<JsonResult> _buffer;

        /// <summary>
        /// Settings for the current session; the download loop reads this once per pass and stamps
        /// each result with it, so a result is processed with the settings it was requested under.
        /// </summary>
        ParametersSettings _currentParameterSettings;

        public RealtimeEngine(JsonConnection connection)
        {
            _connection = connection;

            // Every base is seeded with one common time, because the indexer read in
            // GetJsonMeasurmentParametersToRequest needs a key for each of the five bases that the
            // settings map holds.
            DateTime now = DateTime.UtcNow;
            _timeStamps = new Dictionary<CalculationBase, DateTime>();
            _timeStamps[CalculationBase.SLOW] = now;
            _timeStamps[CalculationBase.UPDATE] = now;
            _timeStamps[CalculationBase.FIFO] = now;
            _timeStamps[CalculationBase.PRECISE] = now;
            _timeStamps[CalculationBase.Instant] = now;
        }
      
        #region Start Stop Realtime
        /// <summary>
        /// Each call rebuilds the settings from the given set, replacing any previous set rather
        /// than merging with it; the background tasks are started only when the flag moves from 0
        /// to 1, so later calls during a running session just swap the settings the next poll uses.
        /// </summary>
        internal void StartNewRTSessionOrAddNewParameters(HashSet<MeasurementParameterBase> parameters, Guid? componentID)
        {
            lock (_sessionLock)
            {
            InitOnNewOrAddParameters(parameters);

            // Exchange returns the old value, so only the call that finds 0 starts the tasks; Stop
            // writes 0 back, which lets the next call start a fresh session.
            if (Interlocked.Exchange(ref _inRealtime, 1) == 0)
            {
                Start();
            }
            }
        }

        /// <summary>
        /// Builds a fresh ParametersSettings and stores it in _currentParameterSettings. It holds
        /// an instant summary builder for the parameters that need it, a per-parameter sync type,
        /// and, for each calculation base, the requested parameters paired with their JSON mapping.
        /// </summary>
        private void InitOnNewOrAddParameters(HashSet<MeasurementParameterBase> parameters)
        {
            InstantDataSummaryBuilder summaryInstantCalculator = new InstantDataSummaryBuilder();

            HashSet<MeasurementParameterBase> instantBase = new HashSet<MeasurementParameterBase>();
            Dictionary<MeasurementParameterBase, ParamSyncType> paramToIsSync = new Dictionary<MeasurementParameterBase, ParamSyncType>();
            HashSet<MeasurementParameterBase> toRequest = new HashSet<MeasurementParameterBase>();
            foreach (var param in parameters)
            {
                // Fills paramToIsSync with how each value is routed later in ProcessRTValues, and
                // collects into instantBase the parameters whose samples feed the summary builder.
                UpdateParamSyncTypeForRealTime.InitNeededSyncType(param, paramToIsSync, instantBase);

                // The request uses a clone, so the caller's parameter is left unchanged; the clone
                // asks for the plain value at the sync interval matching its calculation base.
                MeasurementParameterBase paramToAdd = param.Clone() as MeasurementParameterBase;
                paramToAdd.Quantity = QuantityEnum.Value;
                paramToAdd.SyncInterval = GetEqualSyncAndCalcBase.GetSync(param.CalcultionBase);
                toRequest.Add(paramToAdd);
            }

            summaryInstantCalculator.Init(instantBase, true, true);

            var parametersByBasesDict = new Dictionary<CalculationBase, Dictionary<MeasurementParameterBase, PQZJsonParameterPair>> 
            {
                [CalculationBase.SLOW] = new Dictionary<MeasurementParameterBase, PQZJsonParameterPair>(),
                [CalculationBase.UPDATE] = new Dictionary<MeasurementParameterBase, PQZJsonParameterPair>(),
                [CalculationBase.FIFO] = new Dictionary<MeasurementParameterBase, PQZJsonParameterPair>(),
                [CalculationBase.PRECISE] = new Dictionary<MeasurementParameterBase, PQZJsonParameterPair>(),
                [CalculationBase.Instant] = new Dictionary<MeasurementParameterBase, PQZJsonParameterPair>()
            };
            // Parameters without a JSON mapping are silently left out, so they are never
            // requested. Each mapped parameter is filed under the base of its JSON parameter, not
            // under its own base.
            foreach (var measurementParameter in toRequest)
            {
                JsonParameter jsonParameter;
                if (_connection.GetParameterFromMapping(measurementParameter, out jsonParameter))
                {
                    parametersByBasesDict[jsonParameter.Base][measurementParameter] = new PQZJsonParameterPair(measurementParameter, jsonParameter);
                }
            }

            var parametersSettings = new ParametersSettings(summaryInstantCalculator, parametersByBasesDict, paramToIsSync);

            _currentParameterSettings = parametersSettings;
        }

        /// <summary>
        /// Must run under _sessionLock with _currentParameterSettings already set, because the
        /// download task reads those settings on its first pass.
        /// </summary>
        private void Start()
        {
            _source = new CancellationTokenSource();
            var token = _source.Token;

            // BoundedCapacity caps the queue at 100 results. Post in the download loop does not
            // wait, so a result arriving while 100 are queued is not accepted.
            _buffer = new BufferBlock<JsonResult>(new DataflowBlockOptions { BoundedCapacity = 100, CancellationToken = token });
            Task.Run(() => StartProcessRTData(_buffer, token));
            Task.Run(() => StartDownloadRTDataFromDevice(_buffer, token));
        }

        /// <summary>
        /// Consumer side: each received result goes through ProcessResult in arrival order.
        /// </summary>
        private async Task StartProcessRTData(ISourceBlock<JsonResult> source, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Awaits until the buffer has an item. Once cancellation completes the block, this
                // yields false, and the outer token check ends the task.
                while (await source.OutputAvailableAsync())
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    var result = source.Receive();

                    ProcessResult(result);
                }
                await Task.Delay(200);
            }
        }


        private TimeSpan GetTimeSpan(CalculationBase key)
        {
            switch (key)
            {
                case CalculationBase.FIFO:
                case CalculationBase.PRECISE:
                    return TimeSpan.FromMilliseconds(200);
                case CalculationBase.SLOW:
                    return TimeSpan.FromSeconds(10);
                case CalculationBase.UPDATE:
                    return TimeSpan.FromSeconds(3);
                default:
                    return TimeSpan.FromMilliseconds(200);
            }
        }


        public void Stop()
        {
            lock (_sessionLock)
            {
            try
            {
                _inRealtime = 0;

                if (_source != null)
                {
                    try
                    {
                        _source.Cancel();
                    }
                    catch (Exception)
                    {
                    }
                }

                _source = null;
                _buffer = null;
                _currentParameterSettings = null;
            }
            catch (Exception)
            {
            }
            }
        }

        /// <summary>
        /// Producer loop. While connected, each pass requests every parameter type, posts each
        /// answer, then waits DELAY_BETWEEN_REQUESTS_MILLISECONDS. While disconnected, it tries
        /// Connect and, if that fails, waits DELAY_BETWEEN_RECONNECT_MILLISECONDS. Cancellation is
        /// checked around every await so the loop exits without posting after Stop.
        /// </summary>
        private async void StartDownloadRTDataFromDevice(ITargetBlock<JsonResult> source, CancellationToken token)
        {
            Stopwatch sw = new Stopwatch();
            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (_connection.IsConnected)
                    {
                        // Read once so that every request in this pass, and the results it
                        // creates, share one settings object, even if a restart swaps the field
                        // meanwhile.
                        var ps = _currentParameterSettings;
                        DateTime now = DateTime.UtcNow;
                        var jsonAndPQZParams = GetJsonMeasurmentParametersToRequest(ps.ParametersByBaseMap, now);

                        // One request per JParameterType. For example, with two Common parameters
                        // and one Phasor parameter, the pass sends two requests: one holding both
                        // Common parameters and one for the Phasor.
                        var jsonParameterTypes = jsonAndPQZParams.Keys
                                            .ToList()
                                            .GroupBy(j => j.JParameterType);
                        try
                        {
                            foreach (var jsonParameterType in jsonParameterTypes)
                            {
                                try
                                {
                                    var result = CreateResult(jsonParameterType.Key, jsonAndPQZParams, jsonParameterType, ps);

                                    var dt = DateTime.UtcNow;
                                    string resultStr = result.GetRequest(_connection.IP, _connection.CID, _connection.UNID);
                                    if (!string.IsNullOrEmpty(resultStr))
                                    {
                                        if (token.IsCancellationRequested)
                                        {
                                            return;
                                        }
                                        sw.Start();
                                        string res = await JsonConnection.TrySendRequest(resultStr);
                                        if (token.IsCancellationRequested)
                                        {
                                            return;
                                        }
                                        // Either of these two fixed replies marks the link as
                                        // lost. The break skips the remaining types of this pass,
                                        // and the next loop iteration goes to the reconnect
                                        // branch.
                                        if (res == "{\"jsonData\":{\"websError\":-95,\"lite\":0}}" || res == "{\"jsonData\":{\"websError\":-95,\"lite\":1}}")
                                        {
                                            _connection.IsConnected = false;
                                            break;
                                        }
                                        result.Response = res;
                                        result.TimeStamp = DateTime.UtcNow;
                                        // The result is stamped with the time its answer arrived;
                                        // ProcessResult turns this time into the sample time for
                                        // both instant and other values.
                                        source.Post(result);
                                        // Records the pass start time for the calculation base of
                                        // every parameter in the whole pass, not only this type's
                                        // group.
                                        UpdateTimeStamps(jsonAndPQZParams, now);
                                        sw.Stop();
                                        sw.Reset();
                                    }
                                }
                                catch (WebException)
                                {
                                    // A web failure marks the connection as lost, but the
                                    // remaining types in this pass are still attempted before the
                                    // reconnect branch is reached.
                                    _connection.IsConnected = false;
                                    FlashErrorData(PQZStatus.ERROR_ON_DATA_UPLOAD_TIMEOUT);
                                }
                                catch (Exception)
                                {
                                    FlashErrorData(PQZStatus.ERROR_COMMUNICATION_WITH_ADDON);
                                }
                            }

                            await Task.Delay(DELAY_BETWEEN_REQUESTS_MILLISECONDS);
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }
                        }
                        catch (Exception)
                        {
                            FlashErrorData(PQZStatus.ERROR_COMMUNICATION_WITH_ADDON);
                        }
                    }
                    else
                    {
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        if (_connection.Connect() != PQZStatus.OK)
                        {
                            await Task.Delay(DELAY_BETWEEN_RECONNECT_MILLISECONDS);
                        }
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a parameter type to the result class that builds its request and parses its
        /// response. The two harmonic types share HarmonicResult and differ only by the name and
        /// flag passed. An unknown type throws, which the caller's catch reports as a communication
        /// error.
        /// </summary>
        private JsonResult CreateResult(JsonParameterType key, 
            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, IEnumerable<JsonParameter> jparameters, ParametersSettings settings)
        {
            switch (key)
            {
                case JsonParameterType.Common:
                    return new CommonParametersResult(jsonAndPQZParams, jparameters, settings);
                case JsonParameterType.VoltageCurrentHarmonics:
                    return new HarmonicResult(jsonAndPQZParams, jparameters, "harm", settings, false);
                case JsonParameterType.PowerHarmonics:
                    return new HarmonicResult(jsonAndPQZParams, jparameters, "ampl", settings, true);
                case JsonParameterType.Phasor:
                    return new PhasorResult(jsonAndPQZParams, jparameters, settings);
                case JsonParameterType.DI:
                    return new DIResult(jsonAndPQZParams, jparameters, settings);
                case JsonParameterType.DO:
                    return new DOResult(jsonAndPQZParams, jparameters, settings);
                case JsonParameterType.Clamp:
                    return new ClampResult(jsonAndPQZParams, jparameters, settings);
                case JsonParameterType.Relay:
                    return new RelayResult(jsonAndPQZParams, jparameters, settings);
                default:
                    throw new ArgumentOutOfRangeException(nameof(key));
            }
        }

        /// <summary>
        /// Collects the distinct measurement parameters across all JSON parameters, then writes the
        /// timestamp once per calculation base found among them. Any exception is swallowed, so a
        /// failure only leaves older times in place.
        /// </summary>
        private void UpdateTimeStamps(Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> jsonAndPQZParams, DateTime timestamp)
        {
            try
            {
                HashSet<MeasurementParameterBase> parameters = new HashSet<MeasurementParameterBase>();

                foreach (HashSet<MeasurementParameterBase> set in jsonAndPQZParams.Values)
                {
                    foreach (var param in set)
                    {
                        parameters.Add(param);
                    }
                }

                var groupBy = parameters.GroupBy(p => p.CalcultionBase);
                foreach (var b in groupBy)
                {
                    _timeStamps[b.Key] = timestamp;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Flattens the base-grouped settings into a map from JSON parameter to the measurement
        /// parameters it serves, so a JSON parameter shared by several measurement parameters is
        /// requested only once. Example: p1 and p2 both mapped to J give one entry, J mapped to
        /// {p1, p2}.
        /// </summary>
        private Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> GetJsonMeasurmentParametersToRequest(
            Dictionary<CalculationBase, Dictionary<MeasurementParameterBase, PQZJsonParameterPair>> parametersByBaseMap, DateTime now)
        {
            List<PQZJsonParameterPair> pqzjparams = new List<PQZJsonParameterPair>();

            foreach (var prms in parametersByBaseMap)
            {
                var lastTime = _timeStamps[prms.Key];
                if (IsCalculationBaseShouldBeIncludeInRequest(now, prms, lastTime))
                {
                    pqzjparams.AddRange(prms.Value.Values);
                }
            }

            var jsonAndPQZParams = new Dictionary<JsonParameter, HashSet<MeasurementParameterBase>>();
            foreach (var param in pqzjparams)
            {
                HashSet<MeasurementParameterBase> set;
                if (!jsonAndPQZParams.TryGetValue(param.JParameter, out set))
                {
                    set = new HashSet<MeasurementParameterBase>();
                    jsonAndPQZParams[param.JParameter] = set;
                }
                set.Add(param.PQZParameter);
            }

            return jsonAndPQZParams;
        }

        private bool IsCalculationBaseShouldBeIncludeInRequest(DateTime now, 
            KeyValuePair<CalculationBase, Dictionary<MeasurementParameterBase, PQZJsonParameterPair>> prms, DateTime lastTime)
        {
            return true;
        }

        /// <summary>
        /// GetValues returns the parsed values and a status; a non-OK status is reported as is.
        /// Values routed to the instant summary are added as one sample at the result's tick time;
        /// the builder decides when a block is complete and hands back data with start and end
        /// times. All other values are sent at once as a single sample whose start and end both
        /// equal that time.
        /// </summary>
        private void ProcessResult(JsonResult r)
        {
            try
            {
                var result = r.GetValues();
                if (result.Item2 == PQZStatus.OK)
                {
                    List<Dictionary<MeasurementParameterBase, BaseValue>> instantDataToFlash = new List<Dictionary<MeasurementParameterBase, BaseValue>>();
                    List<Dictionary<MeasurementParameterBase, BaseValue>> otherDataToFlash = new List<Dictionary<MeasurementParameterBase, BaseValue>>();

                    // These stay null unless a branch below fills them; FlashData is only reached
                    // when the matching data list is non-empty, so a null time list is never
                    // indexed.
                    List<Tuple<long, long>> instantCalculatedStartEndTime = null;
                    List<Tuple<long, long>> otherCalculatedStartEndTime = null;

                    PQZDateTime pqzTStamp = new PQZDateTime(r.TimeStamp);
                    long currentTimeStampTicks = pqzTStamp.TicksTelroLor;

                    Dictionary<MeasurementParameterBase, float> valuesToInstantSummary = new Dictionary<MeasurementParameterBase, float>();
                    Dictionary<MeasurementParameterBase, BaseValue> valuesToOtherSyncs = new Dictionary<MeasurementParameterBase, BaseValue>();
                    foreach (var keyAndValue in result.Item1)
                    {
                        ProcessRTValues(valuesToInstantSummary, valuesToOtherSyncs, keyAndValue, r.ParameterSettings);
                    }
                    if (valuesToInstantSummary.Count > 0)
                    {
                        r.ParameterSettings.SummaryBuilder.AddSample(valuesToInstantSummary, currentTimeStampTicks, out instantDataToFlash, out instantCalculatedStartEndTime);
                    }

                    if (valuesToOtherSyncs.Count > 0)
                    {
                        // Start and end are both the current tick, so these values are sent as a
                        // point sample rather than an interval.
                        otherCalculatedStartEndTime = BaseCalculationFin.GetStartAndEndTimeStamps(currentTimeStampTicks, currentTimeStampTicks);
                        otherDataToFlash.Add(valuesToOtherSyncs);
                    }

                    if (instantDataToFlash?.Count > 0)
                    {
                        FlashData(instantDataToFlash, instantCalculatedStartEndTime);
                    }
                    if (otherDataToFlash?.Count > 0)
                    {
                        FlashData(otherDataToFlash, otherCalculatedStartEndTime);
                    }
                }
                else
                {
                    FlashErrorData(result.Item2);
                }
            }
            catch
            {
                FlashErrorData(PQZStatus.ERROR_COMMUNICATION_WITH_ADDON);
            }
        }

        /// <summary>
        /// Routes one parsed value by its sync type. InstantAndAdd sends a float to the summary
        /// only; a byte is widened, so 3 becomes 3.0f. OtherAndAdd sends a converted value to the
        /// direct-output map only. InstantAndAlso does both, and any other sync type drops the
        /// value. A parameter missing from the sync map feeds the summary if its value is a float,
        /// and is otherwise dropped.
        /// </summary>
        private void ProcessRTValues(Dictionary<MeasurementParameterBase, float> currResult,
            Dictionary<MeasurementParameterBase, BaseValue> paramToValueMap,
            KeyValuePair<MeasurementParameterBase, BaseValue> keyAndValue, ParametersSettings settings)
        {
            ParamSyncType isSync;
            if (settings.ParamToIsSync.TryGetValue(keyAndValue.Key, out isSync))
            {
                switch (isSync)
                {
                    default:
                        return;
                    case ParamSyncType.InstantAndAdd:
                        float val = float.NaN;
                        switch (keyAndValue.Value.Type)
                        {
                            case FENROBEXType.UINT1:
                                val = (keyAndValue.Value as FENROBEXValue<byte>).Value;
                                break;
                            default: //FLOAT
                                val = (keyAndValue.Value as FENROBEXValue<float>).Value;
                                break;
                        }
                        currResult[keyAndValue.Key] = val;
                        break;
                    case ParamSyncType.OtherAndAdd:
                        {
                            var value = SetBaseValue(keyAndValue.Value);
                            UpdateValOfNotSyncParam(paramToValueMap, value, keyAndValue.Key);
                            break;
                        }
                    case ParamSyncType.InstantAndAlso:
                        {
                            var valueInt = keyAndValue.Value as FENROBEXValue<float>;
                            float valI = float.NaN;
                            valI = valueInt.Value;
                            var value = SetBaseValue(keyAndValue.Value);
                            UpdateValOfNotSyncParam(paramToValueMap, value, keyAndValue.Key);
                            currResult[keyAndValue.Key] = valI;
                            break;
                        }
                }
            }
            else
            {
                if (keyAndValue.Value is FENROBEXValue<float>)
                {
                    var fVal = keyAndValue.Value as FENROBEXValue<float>;
                    currResult[keyAndValue.Key] = fVal?.Value ?? float.NaN;
                }
            }
        }

        /// <summary>
        /// Wraps a raw value for output. A float that is NaN or of another runtime type becomes NaN
        /// flagged NOT_VALID_DATA. A missing array becomes a two-NaN list flagged NOT_VALID_DATA,
        /// and a missing byte becomes 0 with no status. Any other type gives null.
        /// </summary>
        private static BaseValue SetBaseValue(BaseValue value)
        {
            BaseValue res = null;
            switch (value.Type)
            {
                case FENROBEXType.REAL4:
                    var val = value as FENROBEXValue<float>;
                    if (val == null || float.IsNaN(val.Value))
                    {
                        res = new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.NOT_VALID_DATA);
                    }
                    else
                    {
                        res = new BaseDataValue<float>(val.Value, FENROBEXType.REAL4);
                    }
                    break;
                case FENROBEXType.ARRAY:
                    var valArr = value as FENROBEXValue<ListValuesContainer<float>>;
                    if (valArr == null)
                    {
                        res = new BaseDataValue<ListValuesContainer<float>>(new ListValuesContainer<float>(new List<float>() { float.NaN, float.NaN }), FENROBEXType.REAL4, DataValueStatus.NOT_VALID_DATA);
                    }
                    else
                    {
                        res = new BaseDataValue<ListValuesContainer<float>>(valArr.Value, FENROBEXType.ARRAY);
                    }
                    break;
                case FENROBEXType.UINT1:
                    var valByte = value as FENROBEXValue<byte>;
                    if (valByte == null)
                    {
                        res = new BaseDataValue<byte>(0, FENROBEXType.UINT1);
                    }
                    else
                    {
                        res = new BaseDataValue<byte>(valByte.Value, FENROBEXType.UINT1);
                    }
                    break;
            }
            return res;
        }

        /// <summary>
        /// Sends each component one set-configuration request that marks the system as not in
        /// service and sets the component status to the status name. Each component gets its own
        /// message and send.
        /// </summary>
        private void FlashErrorData(PQZStatus errorStatus)
        {
            foreach (var componentID in _connection.GetComponents())
            {
                ConfigurationParameterAndValueContainer paramsContainer = new ConfigurationParameterAndValueContainer();

                // NotInService
                paramsContainer.Add(StandardConfigurationEnum.SYSTEM_NOT_IN_SERVICE_STATUS, new FENROBEXValue<bool>(true, FENROBEXType.BOOL));

                // ComponentStatus
                paramsContainer.Add(StandardConfigurationEnum.ComponentStatus, new FENROBEXValue<string>(errorStatus.ToString(), FENROBEXType.STRING));

                var req = new FENROBEXRequest(componentID, Guid.Empty);

                var opRecord = new OperationRequestRecord(componentID, OperationType.OPERATION_TYPE_SET_CONFIGURATION_PARAMETER, paramsContainer);
                req.AddRecord(opRecord);
                var buffer = PQZBinaryWriter.WriteMessage(req);
                _connection.SendBinaryRequestToHost(buffer);
            }
        }

        /// <summary>
        /// Builds a single request with one SetBaseDataRecord per component for each group and
        /// sends it once. startEndTimeList must align by index with paramToValueList, and only each
        /// start time is used as a sample timestamp.
        /// </summary>
        private void FlashData(List<Dictionary<MeasurementParameterBase, BaseValue>> paramToValueList, List<Tuple<long, long>> startEndTimeList)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.Empty, Guid.Empty);
            // With at most one sample, every value becomes a one-element list in a single
            // container under a single timestamp, so no grouping by sync interval is needed.
            if (paramToValueList.Count <= 1)
            {
                var dataContainer = new MeasurementParameterAndValuesContainer();
                List<PQZDateTime> timeStamps = new List<PQZDateTime>();
                for (var index = 0; index < paramToValueList.Count; index++)
                {
                    PQZDateTime start = new PQZDateTime(startEndTimeList[index].Item1);
                    timeStamps.Add(start);
                    var paramToValue = paramToValueList[index];
                    foreach (var kvp in paramToValue)
                    {
                        var list = new List<BaseValue>();
                        list.Add(kvp.Value);
                        dataContainer.Add(kvp.Key, list, PQZStatus.OK, null);
                    }
                }

                foreach (var componentID in _connection.GetComponents())
                {
                    var record = new SetBaseDataRecord(componentID, PQZDateTime.MinValue, PQZDateTime.MinValue, timeStamps, dataContainer);
                    request.AddRecord(record);
                }
            }
            else
            {
                // With several samples, they are grouped by the SyncInterval of each dictionary's
                // first key, and each group keeps its timestamps and per-parameter value lists in
                // sample order. Example: three samples, two at interval A and one at B, give A two
                // timestamps with two values per parameter, and B one of each.
                Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>> syncToValuesAndDatesMap
                    = new Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>>();

                for (var index = 0; index < paramToValueList.Count; index++)
                {
                    Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>> pair;
                    if (!syncToValuesAndDatesMap.TryGetValue(paramToValueList[index].First().Key.SyncInterval, out pair))
                    {
                        pair = new Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>(new List<PQZDateTime>(), new Dictionary<MeasurementParameterBase, List<BaseValue>>());
                        syncToValuesAndDatesMap.Add(paramToValueList[index].First().Key.SyncInterval, pair);

                    }
                    PQZDateTime start = new PQZDateTime(startEndTimeList[index].Item1);
                    pair.Item1.Add(start);

                    var paramToValue = paramToValueList[index];
                    foreach (var kvp in paramToValue)
                    {
                        List<BaseValue> vals;
                        if (!pair.Item2.TryGetValue(kvp.Key, out vals))
                        {
                            vals = new List<BaseValue>();
                            pair.Item2[kvp.Key] = vals;
                        }
                        vals.Add(kvp.Value);
                    }
                }

                foreach (var pair in syncToValuesAndDatesMap.Values)
                {
                    MeasurementParameterAndValuesContainer dataTableV2 = new MeasurementParameterAndValuesContainer();
                    foreach (var kvp in pair.Item2)
                    {
                        dataTableV2.Add(kvp.Key, kvp.Value, PQZStatus.OK, null);
                    }
                    foreach (var componentID in _connection.GetComponents())
                    {
                        var record = new SetBaseDataRecord(componentID, PQZDateTime.MinValue, PQZDateTime.MinValue, pair.Item1, dataTableV2);
                        request.AddRecord(record);
                    }
                }
            }

            var buff = PQZBinaryWriter.WriteMessage(request);
            _connection.SendBinaryRequestToHost(buff);
        }


        /// <summary>
        /// Stores the value under a clone marked as needing no calculation, at INTERVAL_19, as a
        /// plain value, leaving the device-side parameter untouched. Add throws if an equal key is
        /// already present, and ProcessResult then reports a communication error for the whole
        /// result.
        /// </summary>
        protected static void UpdateValOfNotSyncParam(Dictionary<MeasurementParameterBase, BaseValue> paramToValueMap, BaseValue value, MeasurementParameterBase param)
        {
            MeasurementParameterBase paramO = param.Clone() as MeasurementParameterBase;
            paramO.CalcultionBase = CalculationBase.NONE_NEED_FOR_CALCULATION;
            paramO.SyncInterval = new SyncInterval(IntervalSynchronized.INTERVAL_19);
            paramO.Quantity = QuantityEnum.Value;
            paramToValueMap.Add(paramO, value);
        }
        #endregion
    }
}
