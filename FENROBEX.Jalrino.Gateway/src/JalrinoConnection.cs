/*
 * Connects a gateway to a power-quality device over two links: Modbus TCP, through a proxy, for
 * live values and configuration, and an archive service for stored interval records and dip, swell
 * and interrupt events. For live reads, each measurement parameter is mapped to a register entry,
 * and nearby registers are packed into as few read requests as the register limit allows. The
 * requests are then sent under one lock, and each response slot is decoded back to its parameters.
 * Archive reads go through per-kind caches keyed by record time, so repeated queries for the same
 * range reuse device replies. A real-time mode runs a polling producer and a parsing consumer over
 * a dataflow buffer, and pushes decoded samples and error states to every registered component as
 * binary messages through the host delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Modbus;
using FENROBEX.Modbus.Contracts;
using FENROBEX.Modbus.Models;
using TelroLor;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Modbus.Connections;
using FENROBEX.Jalrino.Gateway.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.UnionDataByTimeUtil;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Jalrino.Gateway.Services;
using FENROBEX.Jalrino.Gateway.Utilities;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Events;
using FENROBEX.Jalrino.Gateway.Models;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.GatewayUtilities;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Jalrino.Gateway.Caching;
using FENROBEX.Jalrino.Gateway.Contracts;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.AddOn.Views;

namespace FENROBEX.Jalrino.Gateway
{
    /// <summary>
    /// Instances hold open device links and caches until CloseConnection is called. Receivers must
    /// be registered with AddComponent before real-time data or errors are flashed, because both
    /// send paths loop over that set at send time.
    /// </summary>
    internal class JalrinoConnection
    {
        /// <summary>
        /// Number of NaN placeholders written per record when a 1- or 10-minute average reply
        /// carries a record time outside the accepted window of the requested start. The same count
        /// serves both intervals.
        /// </summary>
        private const int NUM_OF_EXPECTED_AVG_VALUES = 1734;
        /// <summary>
        /// Placeholder count for the 1-minute min/max archive in the same out-of-window case, see
        /// GetSyncedValues.
        /// </summary>
        private const int NUM_OF_EXPECTED_MINMAX_VALUES = 680;
        /// <summary>
        /// Placeholder count for the 10-minute flicker archive in the same out-of-window case.
        /// </summary>
        private const int NUM_OF_EXPECTED_PST_VALUES = 6;

        /// <summary>
        /// Every live read and every configuration read or write goes through this proxy. Callers
        /// hold _requestResponseLock around it, so request and response bytes from two threads
        /// never interleave on the link.
        /// </summary>
        private readonly ModbusProxy _proxy = null;
        /// <summary>
        /// Archive records and events are fetched through this service, and callers hold
        /// _serviceLock around each send. SetConfigurationsValues reconnects it under the same lock
        /// when its port, address or id changes.
        /// </summary>
        private readonly JalrinoService _jalrinoService;
        /// <summary>
        /// Maps a parameter or configuration code string to its Modbus register entry; both live
        /// reads and configuration reads key into it.
        /// </summary>
        private readonly ModbusMapping _mapping;
        private readonly bool _isDegreesForAngleParam;
        private readonly bool _isHighByteFirst;
        private readonly bool _isHighWordFirst;
        private readonly TimeZoneInfo _timeZoneInfo;
        private readonly int _maxRegistersInRequest;
        private readonly bool _isNeedToChangePFRangeTo2minus2;
        private readonly List<Tuple<int, int>> _rangesAddresses;
        private readonly bool _isNeedMultFactorForEnergy;
        /// <summary>
        /// Archive caches, one per record kind. Each entry is keyed by the start time of one
        /// archive request and holds the parsed records together with the device error code for
        /// that request.
        /// </summary>
        private readonly WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>> _avg10MinCache;
        private readonly WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>> _avg1MinCache;
        private readonly WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>> _minMax1MinCache;
        private readonly WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>> _pst10MinCache;
        /// <summary>
        /// Raw event replies keyed by start time, event type and phase.
        /// </summary>
        private readonly WaitToFinishMemoryCache<byte[]> _eventsCache;
        /// <summary>
        /// Receivers of flashed data and error states; each one gets its own record or message.
        /// </summary>
        private readonly HashSet<Guid> _componentList;
        /// <summary>
        /// Host delegate that every outgoing binary message is handed to.
        /// </summary>
        private readonly Func<byte[], byte[]> _HostBinaryRequestDelegate;
        private readonly bool _isAllowToAddGapParamToMergeRequests = true;
        /// <summary>
        /// Merged real-time read plan. CreateRequestForRealTimeParameters replaces it as a whole,
        /// and the polling loop walks it on each pass.
        /// </summary>
        private RealTimeRequestInfo[] _requetsInfoRealTime = null;
        /// <summary>
        /// Guards the Modbus proxy. In the multi-block read and the polling loop it is held across
        /// whole send, read and parse cycles rather than single calls.
        /// </summary>
        private readonly object _requestResponseLock = new object();
        /// <summary>
        /// Guards the archive service, both for sends and for reconnects after a setting change.
        /// </summary>
        private readonly object _serviceLock = new object();
        /// <summary>
        /// For each sync interval, tells which archive slot (Index) holds each parameter in a
        /// parsed record; parameters that are absent or not mapped are skipped.
        /// </summary>
        private Dictionary<SyncInterval, Dictionary<MeasurementParameterBase, JalrinoArchiveParameter>> _jalrinoMapping;
        /// <summary>
        /// Real-time power-factor accumulators keyed by the QAVG clone of each PF parameter. The
        /// next map sends active, reactive and PF parameters back to that key, and the consumer
        /// fills and clears both.
        /// </summary>
        private Dictionary<MeasurementParameterBase, PowerFactorDataValue> _powerFactorParametersToValuesForRealTime;
        private Dictionary<MeasurementParameterBase, MeasurementParameterBase> _activeReaticePFToPFForRealTime;
        /// <summary>
        /// Write lock taken while the real-time plan, summary builder and PF maps are swapped
        /// together.
        /// </summary>
        private readonly ReaderWriterLockSlim _realTimeLock;
        /// <summary>
        /// Turns instant samples into summary rows with start and end times; a fresh one is created
        /// when a plan is built and when the consumer loop ends.
        /// </summary>
        private InstantDataSummaryBuilder _realTimeDataSummaryBuilder;

        public Guid ConnectionId { get; set; }
        public Action<Guid, Guid, byte[], IOperationStatus, Exception> BinaryCallback;
        public Action<Guid, Guid, string, IOperationStatus, Exception> XmlCallback;
        public Action<Guid, byte[], IOperationStatus, Exception> BinaryBurstCallback;
        public Action<Guid, string, IOperationStatus, Exception> XmlBurstCallback;

        public static Action<List<Guid>, List<Guid>, string, PQZDateTime> AbortCallback = null;

        /// <summary>
        /// numBitsFC4 and numBitsFC3 are handed to the proxy together with the angle flag. The byte
        /// and word order flags are kept here and passed into every parse call instead.
        /// </summary>
        public JalrinoConnection(string ip, int port, int jalrinoPort, ushort jalrinoId, int slaveID, ModbusMapping map,
            Dictionary<SyncInterval, Dictionary<MeasurementParameterBase, JalrinoArchiveParameter>> jalrinoProtoMap,
            Func<byte[], byte[]> hostBinaryRequestDelegete,
            bool isDegreesForAngleParam, int numBitsFC4, int numBitsFC3, bool isHighByteFirst, bool isHighWordFirst,
            string timeZoneID, int maxRegistersInRequest, List<Tuple<int, int>> ranges, bool isNeedMultFactorForEnergy, bool isNeedToChangePFRangeTo2minus2)
        {
            var connection = new ModbusTCP { IP = ip, Port = port, SlaveId = slaveID };
            _proxy = new ModbusProxy(connection, isDegreesForAngleParam, numBitsFC4, numBitsFC3);
            _jalrinoService = new JalrinoService(ip, jalrinoPort, jalrinoId);
            _mapping = map;
            _jalrinoMapping = jalrinoProtoMap;
            _isDegreesForAngleParam = isDegreesForAngleParam;
            _isHighByteFirst = isHighByteFirst;
            _isHighWordFirst = isHighWordFirst;            
            _powerFactorParametersToValuesForRealTime = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
            _activeReaticePFToPFForRealTime = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            _realTimeDataSummaryBuilder = new InstantDataSummaryBuilder();
            _realTimeLock = new ReaderWriterLockSlim();
            _HostBinaryRequestDelegate = hostBinaryRequestDelegete;
            _componentList = new HashSet<Guid>();
            // An empty id leaves _timeZoneInfo null, so device clock values are used without an
            // offset. Any other id must be known to the system, or FindSystemTimeZoneById throws
            // and construction fails.
            if (!timeZoneID.Equals(""))
            {
                _timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneID);
            }
            else
            {
                _timeZoneInfo = null;
            }
            // Zero falls back to 100 registers. Because the merge check uses a strict less-than, a
            // merged read then spans at most 99 registers.
            if (maxRegistersInRequest == 0)
            {
                _maxRegistersInRequest = 100;
            }
            else
            {
                _maxRegistersInRequest = maxRegistersInRequest;
            }
            // Address ranges that gap registers may span when blocks are merged; an empty list
            // allows any gap.
            _rangesAddresses = ranges;
            _isNeedMultFactorForEnergy = isNeedMultFactorForEnergy;
            _isNeedToChangePFRangeTo2minus2 = isNeedToChangePFRangeTo2minus2;
            // The caches start empty for each connection, so nothing is shared between two
            // instances talking to the same device.
            _avg10MinCache = new WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>>();
            _avg1MinCache = new WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>>();
            _minMax1MinCache = new WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>>();
            _pst10MinCache = new WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>>();
            _eventsCache = new WaitToFinishMemoryCache<byte[]>();
        }

        /// <summary>
        /// Returns a new set on each call, so callers may change it without touching the mapping.
        /// </summary>
        public HashSet<CalculationBase> OptionalCalcBase
        {
            get { return new HashSet<CalculationBase>(_mapping.OptionalCalcBase); }
        }

        public ILogger<JalrinoConnection> Logger { get; set; }

        /// <summary>
        /// Both the Modbus port and the archive protocol are probed on the same port here, while
        /// the constructor takes a separate jalrinoPort.
        /// </summary>
        public static bool ValidateConnection(string ip, int port)
        {
            // The archive probe only runs once the Modbus check has succeeded, since &&
            // short-circuits.
            return ModbusTCP.CheckConnection(ip, port) && JalrinoService.AttemptConnection(ip, port);
        }

        /// <summary>
        /// Disconnects both links and disposes the five caches. It takes neither lock, so it does
        /// not wait for a read running on another thread.
        /// </summary>
        public void CloseConnection()
        {
            _proxy?.Disconnect();
            _jalrinoService?.Disconnect();
            _avg10MinCache?.Dispose();
            _avg1MinCache?.Dispose();
            _minMax1MinCache?.Dispose();
            _pst10MinCache?.Dispose();
            _eventsCache?.Dispose();
        }

        /// <summary>
        /// The set ignores duplicate ids, so a component never gets two copies of one flashed
        /// message.
        /// </summary>
        public void AddComponent(Guid compID)
        {
            _componentList.Add(compID);
        }

        /// <summary>
        /// Direct path with no request merging. Parameters are grouped by their register entry,
        /// unmapped ones are dropped during grouping, and the proxy reads all groups in a single
        /// locked call.
        /// </summary>
        public Dictionary<MeasurementParameterBase, BaseValue> GetParametersValues(IEnumerable<MeasurementParameterBase> parameters)
        {
            Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> modbusAndPQZParams = new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
            foreach (MeasurementParameterBase param in parameters)
            {
                GetModbusParameterFromMapping(ref modbusAndPQZParams, param);
            }
            Dictionary<MeasurementParameterBase, BaseValue> values;
            lock (_requestResponseLock)
            {
                values = _proxy.GetParametersValues(modbusAndPQZParams, _isHighByteFirst, _isHighWordFirst);
            }
            return values;
        }

        /// <summary>
        /// Reads live values with as few Modbus requests as possible. Parameters are grouped by
        /// register, extra registers are added for energy scaling and power-factor rescaling, and
        /// registers are packed first into gapless blocks (MergeParameters) and then into
        /// gap-bridged blocks (MergeRequests). Each block is sent under _requestResponseLock and
        /// decoded with ParseResponseValues; the optional timestamp is read from the device clock
        /// afterwards.
        /// </summary>
        public Dictionary<MeasurementParameterBase, BaseValue> GetParameterValuesMinimumRequests(IEnumerable<MeasurementParameterBase> parameters, bool isNeedTimeStamp, out long? timestamp)
        {
            timestamp = null;
            Dictionary<MeasurementParameterBase, BaseValue> answer = new Dictionary<MeasurementParameterBase, BaseValue>();
            Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> collectionByModbusParam =
                new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
            bool isNeedEnergyMultFactor = false;
            float energyMultFactor = 1;
            // Per-call PF state, kept apart from the real-time maps so a one-shot read never
            // disturbs the streaming accumulators.
            Dictionary<MeasurementParameterBase, PowerFactorDataValue> powerFactorParametersToValues = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
            Dictionary<MeasurementParameterBase, MeasurementParameterBase> activeReaticePFToPF = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();

            foreach (MeasurementParameterBase param in parameters)
            {
                GetModbusParameterFromMapping(ref collectionByModbusParam, param);
                // Only records that at least one energy parameter is present; the factor itself is
                // read once, after the loop.
                if (param.IsEnergyParameter())
                {
                    isNeedEnergyMultFactor = true;
                }
                else if (IsGroupTypeUtil.IsPowerFactorParameter(param) && _isNeedToChangePFRangeTo2minus2)
                {
                    // With the -2..2 option on, a PF parameter also pulls in its active and
                    // reactive power parameters, so all three registers are read in the same call.
                    // activeReaticePFToPF sends each of the three back to the PF key, and the
                    // accumulator combines them into one scaled value after all responses are in.
                    StandardMeasurementParameter activeParam = null;
                    StandardMeasurementParameter reactiveParam = null;
                    bool isRangedMinus1_1 = false;
                    PowerFactorDataValue.InitActiveAndReactiveParamsForPFCase(param as StandardMeasurementParameter, out activeParam, out reactiveParam, out isRangedMinus1_1);
                    GetModbusParameterFromMapping(ref collectionByModbusParam, activeParam);
                    GetModbusParameterFromMapping(ref collectionByModbusParam, reactiveParam);
                    powerFactorParametersToValues[param] = new PowerFactorDataValue(isRangedMinus1_1);
                    activeReaticePFToPF[activeParam] = param;
                    activeReaticePFToPF[reactiveParam] = param;
                    activeReaticePFToPF[param] = param;
                }
            }

            // The KT configuration is read over Modbus and multiplies every REAL4 energy value in
            // ParseResponseValues. When no energy parameter is requested or the option is off, the
            // factor stays 1 and no extra read is made.
            if (isNeedEnergyMultFactor && _isNeedMultFactorForEnergy)
            {
                ConfigurationParameterBase PTRATIOConf = new StandardConfiguration(StandardConfigurationEnum.KT, FENROBEXType.REAL4);
                List<ConfigurationParameterBase> confsList = new List<ConfigurationParameterBase>
                {
                    PTRATIOConf
                };
                var getConfsAnswer = GetConfigurationsValues(confsList);
                energyMultFactor = getConfsAnswer.GetConfigurationValue<float>(PTRATIOConf);
            }

            // First pass: each parameter joins a block whose registers touch its own, or starts a
            // new block. Blocks at this stage contain no gaps.
            List<RealTimeRequestInfo> requetsInfo = new List<RealTimeRequestInfo>();
            foreach (var modbusPqzPair in collectionByModbusParam)
            {
                int endAddress = GetEndAddres(modbusPqzPair.Key);

                foreach (MeasurementParameterBase paramRequet in modbusPqzPair.Value)
                {
                    MergeParameters(paramRequet, modbusPqzPair.Key, endAddress, ref requetsInfo);
                }
            }

            // MergeRequest
            List<RealTimeRequestInfo> mergedRequests = new List<RealTimeRequestInfo>();
            // Second pass: blocks are joined when their gap registers lie inside the allowed
            // address ranges and the total stays under the register limit; a filler slot covers
            // each bridged gap.
            if (_isAllowToAddGapParamToMergeRequests)
            {
                for (int i = 0; i < requetsInfo.Count; i++)
                {
                    MergeRequests(requetsInfo[i], ref mergedRequests);
                }
            }
            else
            {
                mergedRequests = requetsInfo;
            }

            // Per block, the read frame, the response size and the register count all follow from
            // the summed value bytes. For example, three 4-byte REAL4 slots give 12 bytes, which
            // at 2 bytes per register is 6 registers. InitFinalCollections runs last, once the
            // block's slot list is final.
            foreach (RealTimeRequestInfo requet in mergedRequests)
            {
                var requestBytes = _proxy.BuidRequestParameters((int)requet.StartTime, requet.NumOfRegisters, requet.FunctionCode);
                requet.RequestBytes = requestBytes;
                int responseBufferSize = _proxy.CalcResponseBufferSize(requet.SumNumOfValueBytesForAllParameters);
                requet.ResponseBufferSize = responseBufferSize;
                int numberOfBytesInOneRegister = _proxy.GetNumOfBytesInOneRegister(requet.FunctionCode);
                requet.NumberOfRegistersToReadInResponse = requet.SumNumOfValueBytesForAllParameters /
                                                               numberOfBytesInOneRegister;
                requet.InitFinalCollections();
            }
            // The lock covers every block and the final PF pass. No other Modbus caller can slip a
            // request between a write-before-read and its read, or between one block and the next.
            lock (_requestResponseLock)
            {
                for (int j = 0; j < mergedRequests.Count; j++)
                {
                    RealTimeRequestInfo requet = mergedRequests[j];
                    // Some registers need a value written first; that write goes out right before
                    // this block's read on the same connection.
                    if (requet.IsWriteBeforeRead)
                    {
                        _proxy.WriteValueBeforeRead(requet.WriteAddress, requet.WriteValue);
                    }
                    _proxy.SendRequest(requet.RequestBytes);
                    PQZDateTime responseTime = default(PQZDateTime);
                    byte[] response = _proxy.ReadResponse(requet.ResponseBufferSize, out responseTime);
                    BaseValue[] responseValues;
                    try
                    {
                        // One value comes back per slot in SortedParamters order, gap fillers
                        // included. This is why ParseResponseValues indexes responseValues by slot
                        // position.
                        responseValues = _proxy.ParseResponseMultipleParametersType(response, requet.NumberOfBytesInOneParamAnswer,
                            requet.TypeForParameter, requet.FunctionCode, requet.Factor, _isHighByteFirst,
                                _isHighWordFirst, requet.ParameterTypeInScada);
                    }
                    catch
                    {
                        throw;
                    }
                    ParseResponseValues(answer, requet, responseValues, energyMultFactor, powerFactorParametersToValues, activeReaticePFToPF);
                }

                // Each PF key gets its rescaled value only after every block is parsed, because
                // its active, reactive and PF inputs may arrive in different blocks.
                foreach (var paramToPFValuePair in powerFactorParametersToValues)
                {
                    float pf2minus2Sacle = paramToPFValuePair.Value.GetPFValue2Minos2();
                    answer[paramToPFValuePair.Key] = new FENROBEXValue<float>(pf2minus2Sacle, FENROBEXType.REAL4);
                }
            }

            // Device clock layout as read here: byte 0 is the day, 1 the month, 2 the year minus
            // 2000, 3 the hour, 4 the minute, 5 the second, and bytes 6-7 the milliseconds in the
            // machine's BitConverter byte order. A year byte of n gives 2000 + n.
            if (isNeedTimeStamp)
            {
                try
                {
                    var conf = new List<ConfigurationParameterBase>();
                    var conf1 = new StandardConfiguration(StandardConfigurationEnum.DateTimeChannel, FENROBEXType.NetTime);
                    conf.Add(conf1);
                    ConfigurationParameterAndValueContainer tzValue = GetConfigurationsValues(conf);
                    if(tzValue.TryGetConfigurationValue(conf1, out ListValuesContainer<byte> val))                       
                    {
                        byte[] dateTimeArr = val.ToArray();
                        ushort milliSec = BitConverter.ToUInt16(new byte[2] { dateTimeArr[6], dateTimeArr[7] }, 0);
                        int second = dateTimeArr[5];
                        int minute = dateTimeArr[4];
                        int hour = dateTimeArr[3];
                        int day = dateTimeArr[0];
                        int month = dateTimeArr[1];
                        int year = dateTimeArr[2];
                        year += 2000;
                        PQZDateTime recordDateTime = new PQZDateTime(year, month, day, hour, minute, second, milliSec);
                        timestamp = recordDateTime.TicksTelroLor;
                        // The clock is local to the configured zone, and subtracting that zone's
                        // offset at the same instant gives UTC ticks. With a +2 hour offset, a
                        // device reading of 14:00 becomes 12:00; with no zone, the value is used
                        // as is.
                        if (_timeZoneInfo != null)
                        {
                            TimeSpan offset = _timeZoneInfo.GetUtcOffset(new DateTime(recordDateTime.TicksDateTimeFormat));
                            timestamp -= PQZTimeSpan.FromDateTimeTicks(offset.Ticks).TicksTelroLor;
                        }
                    }
                }
                catch
                {
                    // Any failure while reading or decoding the clock, such as a short array,
                    // falls back to the gateway's current UTC time. If the value is simply missing
                    // from the container, timestamp stays null.
                    timestamp = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                }
            }

            return answer;
        }

        /// <summary>
        /// Groups measurement parameters under the register entry they resolve to, so parameters
        /// that share an entry, such as harmonics of one array, cost one read. It returns false and
        /// adds nothing when the parameter has no mapping.
        /// </summary>
        public bool GetModbusParameterFromMapping(ref Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> modbusAndPQZParams, MeasurementParameterBase param)
        {
            if (GetModbusParameterFromMapping(param, out ModbusParameter modbusParam))
            {
                if (!modbusAndPQZParams.TryGetValue(modbusParam, out HashSet<MeasurementParameterBase> parameters))
                {
                    parameters = new HashSet<MeasurementParameterBase>();
                    modbusAndPQZParams.Add(modbusParam, parameters);
                }
                parameters.Add(param);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only channel parameters qualify. The channel is recast as a feeder parameter, with its
        /// channel number used as the phase, and the result says whether that feeder code is
        /// mapped.
        /// </summary>
        public bool IsExistsAsFeederParam(MeasurementParameterBase param)
        {
            if (param is ChannelMeasurementParameter channelParam)
            {
                NetworkFeederMeasurementParameter parm = MeasurementParameterFactory.ConvertChannelParameterToElectricalParameter(channelParam, 0, 0, 1, (PhaseMeasurementEnum)channelParam.ChannelNumber);
                return GetModbusParameterFromMapping(parm, out ModbusParameter mp);
            }
            return false;
        }

        /// <summary>
        /// On the harmonic fallback, the entry returned is the whole array. ParseOneParameterValue
        /// later picks the harmonic's element out of the decoded array.
        /// </summary>
        public bool GetModbusParameterFromMapping(MeasurementParameterBase parameter, out ModbusParameter modbusParam)
        {
            string paramCode = parameter.BuidCodeFromParameter();
            if (!_mapping.TryGetValue(paramCode, out modbusParam))
            {
                // Harmonic param, the modbus will return float array with all the harmonics, but we need the non harmonic value
                if (parameter is StandardMeasurementParameter
                    && ((StandardMeasurementParameter)parameter).IsHarmonicParameter)
                {
                    paramCode = (parameter.CloneWithDiffrentHarmonic(-1) as MeasurementParameterBase).BuidCodeFromParameter();
                    return _mapping.TryGetValue(paramCode, out modbusParam);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each configuration is keyed by its ToString form. Unmapped items and null reads are left
        /// out of the result, so callers must use TryGet rather than assume every key is present.
        /// The lock is taken per item, so other Modbus traffic may run between two items.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsValues(IEnumerable<ConfigurationParameterBase> configurations)
        {
            ConfigurationParameterAndValueContainer answer = new ConfigurationParameterAndValueContainer();

            foreach (ConfigurationParameterBase conf in configurations)
            {
                if (_mapping.TryGetValue(conf.ToString(), out ModbusParameter modParam))
                {
                    BaseValue value;
                    lock (_requestResponseLock)
                    {
                        value = _proxy.GetConfigurationValue(modParam, conf.ParameterType, _isHighByteFirst, _isHighWordFirst);
                    }
                    if(value != null)
                    {
                        answer.Add(conf, value);
                    }
                }
            }
            return answer;
        }
        /// <summary>
        /// Three archive-link settings (port, address, id) are applied to the service itself: it is
        /// disconnected, changed and reconnected under _serviceLock, and the item is not echoed in
        /// the result. Every other mapped item is written over Modbus, and only successful writes
        /// come back; failed and unmapped items are dropped without notice.
        /// </summary>
        public ConfigurationParameterAndValueContainer SetConfigurationsValues(
            ConfigurationParameterAndValueContainer configurations)
        {
            var configurationAnswers = new ConfigurationParameterAndValueContainer();
            foreach (ConfigurationParameterAndValue config in configurations.GetAllConfigurationsParameterAndValues())
            {
                string parameterString = config.ConfigurationParameter.ParameterCode;
                if (parameterString == CustomConfigurationEnum.JALRINO_PORT.ToString())
                {
                    FENROBEXValue<ushort> valueUshort = config.ConfigurationValue as FENROBEXValue<ushort>;
                    // A value of another type makes the cast null, and the item then falls through
                    // to the Modbus mapping lookup below.
                    if (valueUshort != null)
                    {
                        lock (_serviceLock)
                        {
                            _jalrinoService.Disconnect();
                            _jalrinoService.Port = valueUshort.Value;
                            _jalrinoService.Connect();
                            // continue leaves the lock block, so _serviceLock is released before
                            // the next item is handled.
                            continue;
                        }
                    }
                }

                if (config.ConfigurationParameter == StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.JalrinoIP))
                {
                    FENROBEXValue<string> valueString = config.ConfigurationValue as FENROBEXValue<string>;
                    if (valueString != null)
                    {
                        lock (_serviceLock)
                        {
                            _jalrinoService.Disconnect();
                            _jalrinoService.IP = valueString.Value;
                            _jalrinoService.Connect();
                            continue;
                        }
                    }
                }

                if (config.ConfigurationParameter.ParameterCode == CustomConfigurationEnum.JalrinoId.ToString())
                {
                    FENROBEXValue<ushort> valueUshort = config.ConfigurationValue as FENROBEXValue<ushort>;
                    if (valueUshort != null)
                    {
                        lock (_serviceLock)
                        {
                            _jalrinoService.Disconnect();
                            _jalrinoService.JalrinoId = valueUshort.Value;
                            _jalrinoService.Connect();
                            continue;
                        }
                    }
                }

                if (_mapping.TryGetValue(config.ConfigurationParameter.ToString(), out ModbusParameter mp))
                {
                    // Exceptions from the write are swallowed; the caller learns of a failure only
                    // when the item is absent from the returned container.
                    try
                    {
                        lock (_requestResponseLock)
                        {
                            _proxy.SetConfigurationValue(mp, config.ConfigurationValue, config.ConfigurationParameter.ParameterType);
                        }
                        configurationAnswers.Add(config);
                    }
                    catch
                    {

                    }
                }
            }

            return configurationAnswers;
        }

        /// <summary>
        /// Asks for a single 10-minute average record from a fixed early start time and returns the
        /// record time found in the reply. An empty reply maps to MaxValue, so a caller taking a
        /// minimum is not pulled down by a missing archive.
        /// </summary>
        public PQZDateTime GetMinRecordDateTime()
        {
            var requ = Utilities.JalrinoProtocolHelpers.Build10MinAvgArchiveRequest(_jalrinoService.JalrinoId, 1, new PQZDateTime(2017, 1, 1, 0, 0, 0));

            lock (_serviceLock)
            {
                var buff = _jalrinoService.SendRequest(requ);

                if (Utils.IsNullOrEmpty(buff))
                {
                    return PQZDateTime.MaxValue;
                }

                return Utilities.JalrinoProtocolHelpers.ExtractRecordDateTime(buff);
            }
        }

        /// <summary>
        /// Reads archived values for one sync interval, taken from the first parameter, so all
        /// parameters must share it; an empty list throws from First before the try. Each needed
        /// archive kind is fetched into dataBlocks under a quantity key, and a parameter's values
        /// are the element at its mapped Index across all records. Failures inside the try are
        /// logged, and a partial container is returned.
        /// </summary>
        public ResponseBaseData GetBaseDataParameterAndValues(List<MeasurementParameterBase> parameters, PQZDateTime startTime, PQZDateTime endTime)
        {
            var syncInterval = parameters.First().SyncInterval;
            var error = JalrinoErrorEnum.NoError;
            var baseParametersAndValues = new MeasurementParameterAndValuesContainer();
            var measTimes = new List<PQZDateTime>();
            var dataBlocks = new Dictionary<QuantityEnum, Dictionary<PQZDateTime, List<BaseDataValue<float>>>>();
            try
            {
                switch (syncInterval.SyncIntervalEnum)
                {
                    case IntervalSynchronized.IS10MIN:
                        // 10-minute averages serve both Inst and QAVG parameters and are stored
                        // under the Inst key.
                        if (parameters.Any(p => p.Quantity == QuantityEnum.QAVG || p.Quantity == QuantityEnum.Inst))
                        {
                            dataBlocks[QuantityEnum.Inst] = GetSyncedValues(_avg10MinCache, startTime, endTime, JalrinoProtocolHelpers.Build10MinArchiveRequest, JalrinoProtocolHelpers.Build10MinAvgArchiveRequest, JalrinoProtocolHelpers.ParseAverageValues, NUM_OF_EXPECTED_AVG_VALUES, 10, out error);
                        }

                        // Flicker parameters use a separate Pst archive stored under the QAVG key.
                        // Its error code overwrites the one from the averages read.
                        if (parameters.Any(p => p.GroupCode == Group.K0Flick.ToString()))
                        {
                            dataBlocks[QuantityEnum.QAVG] = GetSyncedValues(_pst10MinCache, startTime, endTime, JalrinoProtocolHelpers.Build10MinArchiveRequest, JalrinoProtocolHelpers.Build10MinPstRequest, JalrinoProtocolHelpers.ParseFlickerValues, NUM_OF_EXPECTED_PST_VALUES, 10, out error);
                        }                        
                        break;
                    case IntervalSynchronized.IS1MIN:
                        // 1-minute averages, again stored under the Inst key.
                        if (parameters.Any(p => p.Quantity == QuantityEnum.Inst || p.Quantity == QuantityEnum.QAVG))
                        {
                            dataBlocks[QuantityEnum.Inst] = GetSyncedValues(_avg1MinCache, startTime, endTime, JalrinoProtocolHelpers.Build1MinArchiveRequest, JalrinoProtocolHelpers.Build1MinAvgArchiveRequest, JalrinoProtocolHelpers.ParseAverageValues, NUM_OF_EXPECTED_AVG_VALUES, 1, out error);
                        }
                        // Min and max come from one archive and share the QMAX key; QMIN
                        // parameters are redirected to it below.
                        if (parameters.Any(p => p.Quantity == QuantityEnum.QMAX || p.Quantity == QuantityEnum.QMIN))
                        {
                            dataBlocks[QuantityEnum.QMAX] = GetSyncedValues(_minMax1MinCache, startTime, endTime, JalrinoProtocolHelpers.Build1MinArchiveRequest, JalrinoProtocolHelpers.Build1MinMaxArchiveRequest, JalrinoProtocolHelpers.ParseMinMaxValues, NUM_OF_EXPECTED_MINMAX_VALUES, 1, out error);
                        }
                        break;
                }

                // Throws when the interval has no archive map; the catch then returns whatever was
                // gathered, which here is nothing.
                var mapping = _jalrinoMapping[syncInterval];

                foreach (var param in parameters)
                {
                    // Parameters the archive does not carry are skipped, so the result can hold
                    // fewer entries than were requested.
                    if (!mapping.TryGetValue(param, out JalrinoArchiveParameter archiveParam) || !archiveParam.IsMapped)
                    {
                        continue;
                    }
                    // Chooses the dataBlocks key: QMIN goes to QMAX, QAVG goes to Inst unless the
                    // parameter is flicker (then QAVG), and Inst and QMAX stay as they are. A key
                    // that was never fetched raises KeyNotFoundException, which the catch below
                    // handles.
                    var qunatity = param.Quantity;
                    if (param.Quantity == QuantityEnum.QMIN)
                    {
                        qunatity = QuantityEnum.QMAX;
                    }
                    else if (param.Quantity == QuantityEnum.Inst)
                    {
                        qunatity = param.Quantity;
                    }
                    else if (param.Quantity == QuantityEnum.QAVG)
                    {
                        if (param.GroupCode == Group.K0Flick.ToString())
                        {
                            qunatity = QuantityEnum.QAVG;
                        }
                        else
                        {
                            qunatity = QuantityEnum.Inst;
                        }
                    }
                    // measTimes is overwritten for each parameter, so the returned timestamps are
                    // those of the last parameter's block. Each record is a list indexed by
                    // archive slot; for Index 5, every record contributes its element 5, giving
                    // one value per timestamp.
                    measTimes = dataBlocks[qunatity].Keys.ToList();
                    var paramValues = dataBlocks[qunatity].Values.Select(vl => vl[archiveParam.Index]).ToList();
                    var paramAndValues = new MeasurementParameterAndValues(param, PQZStatus.NoStatus)
                    {
                        MeasurementValues = new List<BaseValue>()
                    };
                    paramAndValues.MeasurementValues.AddRange(paramValues);
                    baseParametersAndValues.Add(paramAndValues);
                }
            }
            catch(Exception e)
            {
                Logger.LogError($"GetBaseDataParameterAndValues failed with: {e}");
            }
            return new ResponseBaseData() { MeasurementParameterAndValues = baseParametersAndValues, Status = error, TimeStamps = measTimes };
        }

        /// <summary>
        /// Queries every phase value from 1 to 7 for dips, swells and interrupts, 21 device calls
        /// in all, each through the events cache. error is reassigned by every call, so it reports
        /// the last one, the phase 7 interrupt query. An exception stops the loop, is logged, and
        /// the events gathered so far are returned.
        /// </summary>
        public List<EventBase> GetEvents(PQZDateTime startTime, PQZDateTime endTime, ushort maxAllowedEvents, out JalrinoErrorEnum error)
        {
            error = JalrinoErrorEnum.DipAndSwellEventLogEmpty;

            var events = new List<EventBase>();
            try
            {
                for (byte phase = 1; phase <= 7; phase++)    // phase is control by jalrino to single value. don't use other values.
                {
                    events.AddRange(GetEventsFromDevice(EventTypeEnum.Dip, startTime, endTime, phase, maxAllowedEvents, out error));
                    events.AddRange(GetEventsFromDevice(EventTypeEnum.Swell, startTime, endTime, phase, maxAllowedEvents, out error));
                    events.AddRange(GetEventsFromDevice(EventTypeEnum.Interrupt, startTime, endTime, phase, maxAllowedEvents, out error));
                }
            }
            catch(Exception e)
            {
                Logger.LogInfo($"GetEvents failed with: {e}");
            }
            return events;
        }

        /// <summary>
        /// The cache key is start time, type and phase. Calls that differ only in maxEvents or
        /// endTime therefore reuse one stored reply, and endTime is applied only while parsing. The
        /// request bytes are built before the lookup even when the cache already holds the reply.
        /// </summary>
        private List<PQEvent> GetEventsFromDevice(EventTypeEnum eventType, PQZDateTime startTime, PQZDateTime endTime, byte phase,
            ushort maxEvents, out JalrinoErrorEnum error)
        {

            byte[] request = Utilities.JalrinoProtocolHelpers.BuildGetEventsRequest(_jalrinoService.JalrinoId, eventType, phase, maxEvents, startTime);
            var buff = _eventsCache.GetOrCreate(new Tuple<PQZDateTime, EventTypeEnum, byte>(startTime, eventType, phase), () =>
            {
                lock (_serviceLock)
                {
                    return _jalrinoService.SendRequest(request);
                }
            });
            if (!Utils.IsNullOrEmpty(buff))
            {
                // The device error code is reported, but parsing goes ahead whatever its value.
                error = Utilities.JalrinoProtocolHelpers.ParseErrorCode(buff);
                ushort numOfEvents = Utilities.JalrinoProtocolHelpers.ExtractNumberOfRecords(buff);
                byte[] eventsBuff = Utilities.JalrinoProtocolHelpers.ExtractData(buff);
                switch (eventType)
                {
                    case EventTypeEnum.Dip:
                    case EventTypeEnum.Swell:
                        {
                            return Utilities.JalrinoProtocolHelpers.ParseDipSwellEvents(eventsBuff, eventType, numOfEvents, phase, endTime);
                        }
                    case EventTypeEnum.Interrupt:
                        {
                            return Utilities.JalrinoProtocolHelpers.ParseInterruptEvents(eventsBuff, numOfEvents, phase, endTime);
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            // Reached for an empty reply or for a type other than dip, swell or interrupt.
            error = JalrinoErrorEnum.NoData;
            return new List<PQEvent>();
        }

        /// <summary>
        /// Splits the time range into archive requests with requestBuilder, which wraps each one
        /// using requestHandler, and caches each reply under the record time encoded in its
        /// request. Every reply becomes a dictionary from record time to parsed values. error
        /// reports the code of the last request and stays DataNotFound when no request is built.
        /// </summary>
        private Dictionary<PQZDateTime, List<BaseDataValue<float>>> GetSyncedValues(WaitToFinishMemoryCache<Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>> cache, PQZDateTime startTime, PQZDateTime endTime, Func<ushort, Func<ushort, ushort, PQZDateTime, byte[]>, PQZDateTime, PQZDateTime, List<byte[]>> requestBuilder, Func<ushort, ushort, PQZDateTime, byte[]> requestHandler, Func<byte[], List<float>> dataParser, int numOfExpectedValues, int minMult, out JalrinoErrorEnum error)
        {
            error = JalrinoErrorEnum.DataNotFound;
            var arhiveReuqests = requestBuilder(_jalrinoService.JalrinoId, requestHandler, startTime, endTime);
            var finalCollection = new Dictionary<PQZDateTime, List<BaseDataValue<float>>>();
            foreach (var req in arhiveReuqests)
            {
                var measStartTime = Utilities.JalrinoProtocolHelpers.ExtractRecordDateTime(req);
                // The factory runs only on a cache miss, and it is the only place in this method
                // where the archive service is called.
                var response = cache.GetOrCreate(measStartTime, () =>
                {
                    try
                    {
                        var cacheError = JalrinoErrorEnum.DataNotFound;
                        byte[] buff = null;
                        lock (_serviceLock)
                        {
                            buff = _jalrinoService.SendRequest(req);
                        }

                        var returnValue = new Dictionary<PQZDateTime, List<BaseDataValue<float>>>();
                        if (!Utils.IsNullOrEmpty(buff))
                        {
                            // Any code other than NoError leaves returnValue empty, and the
                            // factory returns that empty result together with its code.
                            cacheError = Utilities.JalrinoProtocolHelpers.ParseErrorCode(buff);
                            if (cacheError == JalrinoErrorEnum.NoError)
                            {
                                ushort numOfRecords = Utilities.JalrinoProtocolHelpers.ExtractNumberOfRecords(buff);
                                PQZDateTime recordDateTime = Utilities.JalrinoProtocolHelpers.ExtractRecordDateTime(buff);
                                List<byte[]> records = Utilities.JalrinoProtocolHelpers.ExtractRecords(Utilities.JalrinoProtocolHelpers.ExtractData(buff), numOfRecords);
                                // TimeSpan.Days truncates, so a reply whose record time is less
                                // than 24 hours after the requested start, or any time before it,
                                // counts as in range. In range, records are keyed from the reply's
                                // time in minMult-minute steps: three 10-minute records from 00:00
                                // land at 00:00, 00:10 and 00:20.
                                if ((recordDateTime.DateTime - measStartTime.DateTimeUTC).Days < 1)
                                {
                                    for (int i = 0; i < numOfRecords; ++i)
                                    {
                                        var convertedValue = dataParser(records[i]).Select(v => new BaseDataValue<float>(v, FENROBEXType.REAL4)).ToList();
                                        returnValue[recordDateTime.AddMinutes(minMult * i)] = convertedValue;
                                    }
                                }
                                else
                                {
                                    // Out of range, each record becomes a row of
                                    // numOfExpectedValues NaN values keyed from the requested
                                    // start, so the time axis still has entries for it.
                                    for (int i = 0; i < numOfRecords; ++i)
                                    {
                                        var convertedValue = Enumerable.Repeat(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4), numOfExpectedValues).ToList();
                                        returnValue[measStartTime.AddMinutes(minMult * i)] = convertedValue;
                                    }
                                }
                            }
                        }

                        return new Tuple<Dictionary<PQZDateTime, List<BaseDataValue<float>>>, JalrinoErrorEnum>(returnValue, cacheError);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError($"GetSyncedValues for failed with: {e}");
                        throw e;
                    }
                });

                // Records from all requests are merged into one dictionary keyed by record time.
                finalCollection.AddRange(response.Item1);
                error = response.Item2;
            }

            return finalCollection;
        }

        /// <summary>
        /// Builds the real-time read plan, then starts a polling producer and a parsing consumer
        /// linked by an ordered BufferBlock, both bound to the token. Neither task is awaited, so
        /// the method returns as soon as they are scheduled, and Disconnect runs right after. An
        /// empty parameter set returns before any of this.
        /// </summary>
        public void InitRealTimeProccess(IEnumerable<MeasurementParameterBase> parameters, CancellationToken cancellationToken)
        {
            if (parameters.Count() == 0)
            {
                return;
            }
            CreateRequestForRealTimeParameters(parameters);
            if (!cancellationToken.IsCancellationRequested)
            {
                var buffer = new BufferBlock<Tuple<long, byte[], RealTimeRequestInfo>>(new DataflowBlockOptions { CancellationToken = cancellationToken, EnsureOrdered = true });
                Task.Run(async () => await GetRealTimeData(buffer, cancellationToken), cancellationToken);
                Task.Run(async () => await InsertToBufferResponseRealTimeData(buffer), cancellationToken);
            }
            _proxy?.Disconnect();
        }

        /// <summary>
        /// Producer: each pass stamps one UTC timestamp and posts a reply for every block in plan
        /// order, all under the Modbus lock; the consumer uses that shared stamp to tell passes
        /// apart. A failure flashes ConnectionFailure to every component, and the loop retries at
        /// once with no pause between passes. The buffer is completed once the token is cancelled.
        /// </summary>
        private async Task GetRealTimeData(ITargetBlock<Tuple<long, byte[], RealTimeRequestInfo>> buffer, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    lock (_requestResponseLock)
                    {
                        RealTimeRequestInfo realTimeRequest;
                        long timeStamp = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                        for (int i = 0; i < _requetsInfoRealTime.Length; i++)
                        {
                            realTimeRequest = _requetsInfoRealTime[i];
                            byte[] reponse = _proxy.SendRequest(realTimeRequest.RequestBytes, realTimeRequest.ResponseBufferSize);
                            // Post does not wait, and its return value is ignored, so a reply
                            // refused by a cancelled buffer is dropped.
                            buffer.Post(new Tuple<long, byte[], RealTimeRequestInfo>(timeStamp, reponse, realTimeRequest));
                        }
                    };
                }
                catch
                {
                    FlashErrorData(PQZStatus.ConnectionFailure);
                }
            }
            buffer.Complete();
        }

        /// <summary>
        /// Each parameter is planned as a QAVG clone whose sync interval follows from its
        /// calculation base, so the real-time maps and decoded values are keyed by these clones.
        /// Sync types and the instant parameter set are collected for the consumer, blocks are
        /// merged as in the one-shot read, and the finished plan is published under the write lock.
        /// </summary>
        private void CreateRequestForRealTimeParameters(IEnumerable<MeasurementParameterBase> parameters)
        {
            List<RealTimeRequestInfo> requetsInfo = new List<RealTimeRequestInfo>();
            Dictionary<MeasurementParameterBase, ParamSyncType> paramToSyncType = new Dictionary<MeasurementParameterBase, ParamSyncType>();
            HashSet<MeasurementParameterBase> instParametersForData = new HashSet<MeasurementParameterBase>();
            Dictionary<MeasurementParameterBase, PowerFactorDataValue> powerFactorParametersToValues = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
            Dictionary<MeasurementParameterBase, MeasurementParameterBase> activeReaticePFToPF = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            foreach (MeasurementParameterBase parameter in parameters)
            {
                UpdateParamSyncTypeForRealTime.InitNeededSyncType(parameter, paramToSyncType, instParametersForData);

                // call UpdateRequestRealTimeInfo with rms type and not inst type
                MeasurementParameterBase rmsParameter = parameter.Clone() as MeasurementParameterBase;
                rmsParameter.Quantity = QuantityEnum.QAVG;
                rmsParameter.SyncInterval = GetEqualSyncAndCalcBase.GetSync(parameter.CalcultionBase);

                UpdateRequestRealTimeInfo(ref requetsInfo, rmsParameter);
                
                // Same PF expansion as the one-shot read, but keyed on the clone so it matches the
                // parameters the consumer finds in each block.
                if (IsGroupTypeUtil.IsPowerFactorParameter(parameter) && _isNeedToChangePFRangeTo2minus2)
                {
                    StandardMeasurementParameter activeParam = null, reactiveParam = null;
                    bool isRangedMinus1_1 = false;
                    PowerFactorDataValue.InitActiveAndReactiveParamsForPFCase(rmsParameter as StandardMeasurementParameter, out activeParam, out reactiveParam, out isRangedMinus1_1);
                    UpdateRequestRealTimeInfo(ref requetsInfo, activeParam);
                    UpdateRequestRealTimeInfo(ref requetsInfo, reactiveParam);
                    powerFactorParametersToValues[rmsParameter] = new PowerFactorDataValue(isRangedMinus1_1);
                    activeReaticePFToPF[activeParam] = rmsParameter;
                    activeReaticePFToPF[reactiveParam] = rmsParameter;
                    activeReaticePFToPF[rmsParameter] = rmsParameter;
                }
            }

            // MergeRequest
            List<RealTimeRequestInfo> mergedRequests = new List<RealTimeRequestInfo>();
            for (int i = 0; i < requetsInfo.Count; i++)
            {
                MergeRequests(requetsInfo[i], ref mergedRequests);
            }

            foreach (RealTimeRequestInfo requet in mergedRequests)
            {
                var requestBytes = _proxy.BuidRequestParameters((int)requet.StartTime, requet.NumOfRegisters, requet.FunctionCode);
                requet.RequestBytes = requestBytes;
                int responseBufferSize = _proxy.CalcResponseBufferSize(requet.SumNumOfValueBytesForAllParameters);
                requet.ResponseBufferSize = responseBufferSize;
                int numberOfBytesInOneRegister = _proxy.GetNumOfBytesInOneRegister(requet.FunctionCode);
                requet.NumberOfRegistersToReadInResponse = requet.SumNumOfValueBytesForAllParameters /
                                                               numberOfBytesInOneRegister;
                requet.InitFinalCollections();
                // Every block refers to the same sync type dictionary.
                requet.ParamSyncTypeCollection = paramToSyncType;
            }
            try
            {
                // All five fields are replaced in one write-locked step, and the builder is
                // initialised with the instant parameters before it is published.
                _realTimeLock.EnterWriteLock();
                _realTimeDataSummaryBuilder = new InstantDataSummaryBuilder();
                _realTimeDataSummaryBuilder.Init(instParametersForData, true, true);
                _requetsInfoRealTime = mergedRequests.ToArray();
                _activeReaticePFToPFForRealTime = activeReaticePFToPF;
                _powerFactorParametersToValuesForRealTime = powerFactorParametersToValues;
            }
            finally
            {
                _realTimeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Real-time counterpart of the per-parameter loop in GetParameterValuesMinimumRequests:
        /// resolve the register entry, compute its end address, and place it in a block.
        /// </summary>
        private void UpdateRequestRealTimeInfo(ref List<RealTimeRequestInfo> requetsInfo, MeasurementParameterBase paramRequet)
        {
            GetModbusParameterFromMapping(paramRequet, out ModbusParameter newParam);

            int endAddress = GetEndAddres(newParam);

            MergeParameters(paramRequet, newParam, endAddress, ref requetsInfo);
        }

        /// <summary>
        /// The end is exclusive: a two-register value at address 100 gives 102, so its block spans
        /// [100, 102).
        /// </summary>
        private int GetEndAddres(ModbusParameter modParam)
        {
            int numOfRegister = _proxy.GetNumberOfRegisters(modParam);
            int endAddress = modParam.ReadAddress + numOfRegister;
            return endAddress;
        }

        /// <summary>
        /// Places one parameter into the list of gapless blocks. A block grows when the new
        /// registers end exactly at its start (prepend) or begin exactly at its end (append), as
        /// long as CheckIfMergeOfReuqestIsValid accepts. Registers already inside a block are
        /// shared only by Inst parameters and by harmonics of the same base code. Anything else
        /// becomes a new block, and the list is re-sorted after every change. StartTime and EndTime
        /// hold register addresses here.
        /// </summary>
        private void MergeParameters(MeasurementParameterBase param, ModbusParameter newParam, int endAddress, ref List<RealTimeRequestInfo> unoinAddressList)
        {
            int numOfRegister = _proxy.GetNumberOfRegisters(newParam);
            int i = 0;

            // Only index 0 is tested, so this early path relies on Sort leaving the lowest start
            // address at index 0.
            if (unoinAddressList.Count == 0 || endAddress < unoinAddressList[i].StartTime)
            {
                RealTimeRequestInfo realTimeRequestInfo = new RealTimeRequestInfo(newParam.ReadAddress, endAddress, param, newParam.ParameterValueType, numOfRegister, newParam.FunctionCode, newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.IsNeedToWriteBeforeRead, newParam.WriteAdress, newParam.WriteValue, newParam.ParameterValueTypeInScada);
                unoinAddressList.Add(realTimeRequestInfo);
                unoinAddressList.Sort();
            }
            else
            {
                bool isNeedNewRequest = false;
                while (i < unoinAddressList.Count)
                {
                    // Prepend case: a value at [98,100) meets a block at [100,110), and the block
                    // becomes [98,110).
                    if (endAddress == unoinAddressList[i].StartTime)
                    {
                        if (CheckIfMergeOfReuqestIsValid(newParam.FunctionCode, numOfRegister, unoinAddressList, i,
                            numOfGapRegisters: 0))
                        {
                            unoinAddressList[i].AddParam(newParam.ReadAddress, param, numOfRegister, newParam.ParameterValueType,
                                newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.ParameterValueTypeInScada);
                            unoinAddressList[i].StartTime = newParam.ReadAddress;
                            unoinAddressList.Sort();
                        }
                        else
                        {
                            RealTimeRequestInfo realTimeRequestInfo = new RealTimeRequestInfo(newParam.ReadAddress, endAddress, param, newParam.ParameterValueType, numOfRegister, newParam.FunctionCode, newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.IsNeedToWriteBeforeRead, newParam.WriteAdress, newParam.WriteValue, newParam.ParameterValueTypeInScada);
                            unoinAddressList.Add(realTimeRequestInfo);
                            unoinAddressList.Sort();
                        }
                        break;
                    }
                    else if (unoinAddressList[i].EndTime == newParam.ReadAddress)
                    {
                        // Append case. If the append to block i is refused, the value is tried at
                        // the front of block i+1 before a new block is started.
                        if (CheckIfMergeOfReuqestIsValid(newParam.FunctionCode, numOfRegister, unoinAddressList, i, numOfGapRegisters: 0))
                        {
                            unoinAddressList[i].AddParam(newParam.ReadAddress, param, numOfRegister, newParam.ParameterValueType,
                                 newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.ParameterValueTypeInScada);
                            unoinAddressList[i].EndTime = endAddress;
                            // Appending may close the gap to the next request, for example
                            // [100,102) + [102,104) touching [104,110). The next request is then
                            // absorbed, when its function code matches, it needs no write before
                            // read and the register limit allows it, so one read covers all
                            // three.
                            if (i + 1 < unoinAddressList.Count && unoinAddressList[i].EndTime == unoinAddressList[i + 1].StartTime && unoinAddressList[i].FunctionCode == unoinAddressList[i + 1].FunctionCode
                                && !unoinAddressList[i + 1].IsWriteBeforeRead
                                && CheckIfMergeOfReuqestIsValid(unoinAddressList[i + 1].FunctionCode, unoinAddressList[i + 1].NumOfRegisters, unoinAddressList, i, numOfGapRegisters: 0))
                            {
                                foreach (ParamRequest param1 in unoinAddressList[i + 1].SortedParamters)
                                {
                                    unoinAddressList[i].AddParam(param1);
                                }
                                unoinAddressList[i].EndTime = unoinAddressList[i + 1].EndTime;
                                unoinAddressList.RemoveAt(i + 1);
                            }
                            unoinAddressList.Sort();
                        }
                        else if (i + 1 < unoinAddressList.Count && endAddress == unoinAddressList[i + 1].StartTime && CheckIfMergeOfReuqestIsValid(newParam.FunctionCode, numOfRegister, unoinAddressList, i + 1, numOfGapRegisters: 0))
                        {
                            // Here the value exactly fills the space between block i and block
                            // i+1, so it goes to the front of i+1.
                            unoinAddressList[i + 1].AddParam(newParam.ReadAddress, param, numOfRegister, newParam.ParameterValueType,
                                 newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.ParameterValueTypeInScada);
                            unoinAddressList[i + 1].StartTime = newParam.ReadAddress;
                            unoinAddressList.Sort();
                        }
                        else
                        {
                            RealTimeRequestInfo realTimeRequestInfo = new RealTimeRequestInfo(newParam.ReadAddress, endAddress, param, newParam.ParameterValueType, numOfRegister, newParam.FunctionCode, newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.IsNeedToWriteBeforeRead, newParam.WriteAdress, newParam.WriteValue, newParam.ParameterValueTypeInScada);
                            unoinAddressList.Add(realTimeRequestInfo);
                            unoinAddressList.Sort();
                        }
                        break;
                    }
                    else if (newParam.ReadAddress >= unoinAddressList[i].StartTime &&
                             endAddress <= unoinAddressList[i].EndTime)
                    {
                        // Registers lying fully inside an existing block: Inst parameters always
                        // share the slot at the same start address.
                        if (param.GetGroupName().Equals(Group.Inst.ToString()))
                        {
                            unoinAddressList[i].AddParamInSameAddressRange(newParam.ReadAddress, param);
                        }
                        else if (param.IsHarmonicParameter)
                        {
                            // A harmonic shares a slot only with the harmonic family already at
                            // that address, compared by code without harmonic number. A different
                            // family at the same address forces a separate block.
                            ParamRequest first = unoinAddressList[i].SortedParamters.Find(p => p.StartAddress == newParam.ReadAddress);
                            if (first != null && param.BuidCodeWithoutHarmonicFromParameter().Equals(first.Parameters.First().BuidCodeWithoutHarmonicFromParameter()))
                            {
                                unoinAddressList[i].AddParamInSameAddressRange(newParam.ReadAddress, param);
                            }
                            else
                            {
                                isNeedNewRequest = true;
                            }
                        }
                        break;
                    }

                    i++;
                }
                // Also reached when the loop passed every block without a match, for example a
                // value lying between two blocks without touching either.
                if (isNeedNewRequest || i >= unoinAddressList.Count)
                {
                    RealTimeRequestInfo realTimeRequestInfo = new RealTimeRequestInfo(newParam.ReadAddress, endAddress, param, newParam.ParameterValueType, numOfRegister, newParam.FunctionCode, newParam.ParameterValueSizeInBytes, newParam.Factor, newParam.IsNeedToWriteBeforeRead, newParam.WriteAdress, newParam.WriteValue, newParam.ParameterValueTypeInScada);
                    unoinAddressList.Add(realTimeRequestInfo);
                    unoinAddressList.Sort();
                }
            }
        }

        /// <summary>
        /// Joins a gapless block into the merged list, bridging register gaps. For each position it
        /// tries four cases: before the first block, after the last, between block i and i+1
        /// (nearer same-function neighbour first), or inside block i. A block that needs a write
        /// before read is kept as its own request even when its registers are covered, so its write
        /// is still sent.
        /// </summary>
        private void MergeRequests(RealTimeRequestInfo requetsInfo, ref List<RealTimeRequestInfo> mergedRequests)
        {
            var endAddress = requetsInfo.EndTime;
            int unionListIndex = 0;
            if (mergedRequests.Count == 0)
            {
                mergedRequests.Add(requetsInfo);
                return;
            }
            while (unionListIndex < mergedRequests.Count)
            {
                // Tested only at index 0: the new block ends at or before the first merged block,
                // and the gap is the distance between them, so [10,20) before [25,40) gives a gap
                // of 5.
                if (unionListIndex == 0 && endAddress <= mergedRequests[unionListIndex].StartTime)
                {
                    var startGap = endAddress;
                    int numOfGapRegisters = (int)(mergedRequests[unionListIndex].StartTime - startGap);
                    if (!MergeTheRequestBeforeExistingRequest(requetsInfo, mergedRequests, unionListIndex,
                        startGap, numOfGapRegisters))
                    {
                        mergedRequests.Add(requetsInfo);
                        mergedRequests.Sort();
                    }
                    break;
                }
                else if (unionListIndex == mergedRequests.Count - 1)
                {
                    // At the last block, with the new block lying after it: try to append across
                    // the gap, otherwise add it on its own.
                    if (mergedRequests[unionListIndex].EndTime <= requetsInfo.StartTime)
                    {
                        var startGap = mergedRequests[unionListIndex].EndTime;
                        var numOfGapRegisters = (int)(requetsInfo.StartTime - startGap);
                        if (!MergeTheRequestAfterExistingRequest(requetsInfo, mergedRequests, endAddress,
                            unionListIndex, startGap, numOfGapRegisters))
                        {
                            mergedRequests.Add(requetsInfo);
                            mergedRequests.Sort();
                        }
                    }
                    else if (requetsInfo.IsWriteBeforeRead &&
                             requetsInfo.StartTime >= mergedRequests[unionListIndex].StartTime &&
                             endAddress <= mergedRequests[unionListIndex].EndTime)
                    {
                        // Prevent accumulate parameter in one request with different cpm
                        mergedRequests.Add(requetsInfo);
                    }
                    break;
                }
                else if (mergedRequests[unionListIndex].EndTime <= requetsInfo.StartTime &&
                         requetsInfo.EndTime <= mergedRequests[unionListIndex + 1].StartTime)
                {
                    // Merge the new request between two requests
                    CheckWhichRequestToMerge(requetsInfo, mergedRequests, unionListIndex,
                        out Tuple<int, bool> firstChoiceIndexAndIsTimeBefore,
                        out Tuple<int, bool> secondChoiceIndexAndIsTimeBefore);

                    // CheckWhichRequestToMerge returns up to two (index, append) choices. A -1 in
                    // the second choice means only one neighbour shares the function code, so only
                    // one attempt is made.
                    if (secondChoiceIndexAndIsTimeBefore.Item1 == -1)
                    {
                        if (!MergeRequest(requetsInfo, mergedRequests, endAddress, unionListIndex,
                            firstChoiceIndexAndIsTimeBefore))
                        {
                            mergedRequests.Add(requetsInfo);
                            mergedRequests.Sort();
                        }
                    }
                    else
                    {
                        // The second choice is tried only when the first is refused, because &&
                        // short-circuits.
                        if (!MergeRequest(requetsInfo, mergedRequests, endAddress, unionListIndex,
                                firstChoiceIndexAndIsTimeBefore) &&
                            !MergeRequest(requetsInfo, mergedRequests, endAddress, unionListIndex,
                                secondChoiceIndexAndIsTimeBefore))
                        {
                            mergedRequests.Add(requetsInfo);
                            mergedRequests.Sort();
                        }
                    }
                    break;
                }
                else if (requetsInfo.StartTime >= mergedRequests[unionListIndex].StartTime &&
                         endAddress <= mergedRequests[unionListIndex].EndTime)
                {
                    // Prevent accumulate parameter in one request with different cpm
                    if (requetsInfo.IsWriteBeforeRead)
                    {
                        mergedRequests.Add(requetsInfo);
                    }
                    break;
                }
                unionListIndex++;
            }
        }

        /// <summary>
        /// Item2 true means append to the end of the neighbour, and CheckWhichRequestToMerge only
        /// sets that for unionListIndex itself; false means prepend to the block at Item1. The gap
        /// is measured on the matching side.
        /// </summary>
        private bool MergeRequest(RealTimeRequestInfo requetsInfo, List<RealTimeRequestInfo> mergedRequests,
            long endAddress,
            int unionListIndex, Tuple<int, bool> choiseIndexToMergeAndIsTimeAfterRequest)
        {
            long startGap;
            int numOfGapRegisters;
            if (choiseIndexToMergeAndIsTimeAfterRequest.Item2)
            {
                startGap = mergedRequests[choiseIndexToMergeAndIsTimeAfterRequest.Item1].EndTime;
                numOfGapRegisters = (int)(requetsInfo.StartTime - startGap);

                return MergeTheRequestAfterExistingRequest(requetsInfo, mergedRequests, endAddress,
                    unionListIndex,
                    startGap, numOfGapRegisters);
            }
            else
            {
                startGap = requetsInfo.EndTime;
                numOfGapRegisters = (int)(mergedRequests[choiseIndexToMergeAndIsTimeAfterRequest.Item1].StartTime -
                                          startGap);
                return MergeTheRequestBeforeExistingRequest(requetsInfo, mergedRequests, choiseIndexToMergeAndIsTimeAfterRequest.Item1,
                    startGap, numOfGapRegisters);
            }
        }

        /// <summary>
        /// Prepends a block to mergedRequests[unionListIndex] when the gap lies in the allowed
        /// ranges and the combined size passes the limit. The new block's slots are added and the
        /// start moves down. A filler slot of type NA covers any gap, so the response can still be
        /// split by slot sizes; the decoders skip NA slots.
        /// </summary>
        private bool MergeTheRequestBeforeExistingRequest(RealTimeRequestInfo requetsInfo,
            List<RealTimeRequestInfo> mergedRequests, int unionListIndex, long startGap, int numOfGapRegisters)
        {
            // Check if gap between requests is valid
            if (!CheckGapWithValidAddressRanges(startGap, numOfGapRegisters))
            {
                return false;
            }

            if (CheckIfMergeOfReuqestIsValid(requetsInfo.FunctionCode, requetsInfo.NumOfRegisters, mergedRequests, unionListIndex, numOfGapRegisters))
            {
                for (int i = 0; i < requetsInfo.SortedParamters.Count; i++)
                {
                    mergedRequests[unionListIndex].AddParam(requetsInfo.SortedParamters[i]);
                }

                mergedRequests[unionListIndex].StartTime = requetsInfo.StartTime;

                if (numOfGapRegisters > 0)
                {
                    // The filler is a dummy channel parameter; only its NA type, its register
                    // count and its byte count affect the read.
                    MeasurementParameterBase gapParamRMS = new ChannelMeasurementParameter(1, default(Group), new SyncInterval(IntervalSynchronized.IS10SEC), CalculationBase.All_Min10_RMS, QuantityEnum.QAVG, AvgCalculationType.Default);
                    // Bytes per register depend on the function code; at 2 bytes per register, a
                    // 5-register gap gives a 10-byte filler.
                    int numOfGapBytes = _proxy.GetNumOfBytesInOneRegister(requetsInfo.FunctionCode) * numOfGapRegisters;
                    mergedRequests[unionListIndex].AddParam((int)startGap, gapParamRMS, numOfGapRegisters, FENROBEXType.NA, numOfGapBytes, 1f, FENROBEXType.NA);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts a gap only when every one of its registers lies inside the configured ranges:
        /// the overlaps are summed and must equal the gap length. With ranges (100,200) and
        /// (300,400), a 20-register gap from 150 overlaps 20 and passes, while one from 190
        /// overlaps only 10 and fails. An empty range list accepts any gap.
        /// </summary>
        private bool CheckGapWithValidAddressRanges(long startGap, int numOfGapRegisters)
        {
            if (_rangesAddresses.Count == 0)
            {
                return true;
            }

            var endGap = startGap + numOfGapRegisters;
            var numOfMergedGapRegisters = 0L;
            foreach (var range in _rangesAddresses)
            {
                if (startGap < range.Item2 && endGap > range.Item1)
                {
                    var mergeStartGap = startGap < range.Item1 ? range.Item1 : startGap;
                    var mergeEndGap = endGap > range.Item2 ? range.Item2 : endGap;
                    numOfMergedGapRegisters += mergeEndGap - mergeStartGap;
                }
            }

            if (numOfMergedGapRegisters != numOfGapRegisters)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Append counterpart of MergeTheRequestBeforeExistingRequest: the end moves up to
        /// endAddress, and the filler starts at the old end.
        /// </summary>
        private bool MergeTheRequestAfterExistingRequest(RealTimeRequestInfo requetsInfo,
            List<RealTimeRequestInfo> mergedRequests, long endAddress, int unionListIndex, long startGap, int numOfGapRegisters)
        {
            // Check if gap between requests is valid
            if (!CheckGapWithValidAddressRanges(startGap, numOfGapRegisters))
            {
                return false;
            }

            if (CheckIfMergeOfReuqestIsValid(requetsInfo.FunctionCode, requetsInfo.NumOfRegisters, mergedRequests, unionListIndex, numOfGapRegisters))
            {
                for (int i = 0; i < requetsInfo.SortedParamters.Count; i++)
                {
                    mergedRequests[unionListIndex].AddParam(requetsInfo.SortedParamters[i]);
                }

                mergedRequests[unionListIndex].EndTime = endAddress;

                if (numOfGapRegisters > 0)
                {
                    MeasurementParameterBase gapParamRMS = new ChannelMeasurementParameter(1, default(Group), new SyncInterval(IntervalSynchronized.IS10SEC), CalculationBase.All_Min10_RMS, QuantityEnum.QAVG, AvgCalculationType.Default);
                    int numOfGapBytes = _proxy.GetNumOfBytesInOneRegister(requetsInfo.FunctionCode) * numOfGapRegisters;
                    mergedRequests[unionListIndex].AddParam((int)startGap, gapParamRMS, numOfGapRegisters, FENROBEXType.NA, numOfGapBytes, 1f, FENROBEXType.NA);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses which neighbour to try first. When both share the function code, the smaller gap
        /// wins and ties go to the earlier block: a previous block ending at 110, a new block
        /// [115,120) and a next block starting at 130 give gaps of 5 and 10, so appending to the
        /// previous block comes first. When only one neighbour matches, or neither does, a single
        /// choice is returned with -1 as the second.
        /// </summary>
        private static void CheckWhichRequestToMerge(RealTimeRequestInfo requetsInfo,
            List<RealTimeRequestInfo> mergedRequests, int unionListIndex,
            out Tuple<int, bool> firstChoiceIndexAndIsTimeBefore, out Tuple<int, bool> secondChoiceIndexAndIsTimeBefore)
        {
            if (requetsInfo.FunctionCode == mergedRequests[unionListIndex].FunctionCode &&
                requetsInfo.FunctionCode == mergedRequests[unionListIndex + 1].FunctionCode)
            {
                var gapBefore = requetsInfo.StartTime - mergedRequests[unionListIndex].EndTime;
                var gapAfter = mergedRequests[unionListIndex + 1].StartTime - requetsInfo.EndTime;
                if (gapBefore <= gapAfter)
                {
                    firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex, true);
                    secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex + 1, false);
                }
                else
                {
                    firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex + 1, false);
                    secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex, true);
                }
            }
            else if (requetsInfo.FunctionCode == mergedRequests[unionListIndex].FunctionCode)
            {
                firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex, true);
                secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(-1, false);
            }
            else
            {
                firstChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(unionListIndex + 1, false);
                secondChoiceIndexAndIsTimeBefore = new Tuple<int, bool>(-1, false);
            }
        }

        /// <summary>
        /// Merge rule: same function code, a target that is not a write-before-read block, and gap
        /// plus both register counts strictly below the limit. With a limit of 100, 60 + 30 with a
        /// gap of 9 totals 99 and passes, while a gap of 10 reaches 100 and fails.
        /// </summary>
        private bool CheckIfMergeOfReuqestIsValid(int newReuqestFunctinoCode, int newRequestNumOfRegisters,
            List<RealTimeRequestInfo> mergedRequests, int unionListIndex, int numOfGapRegisters)
        {
            return mergedRequests[unionListIndex].FunctionCode == newReuqestFunctinoCode &&
                   numOfGapRegisters + mergedRequests[unionListIndex].NumOfRegisters + newRequestNumOfRegisters < _maxRegistersInRequest &&
                   !mergedRequests[unionListIndex].IsWriteBeforeRead;
        }

        /// <summary>
        /// Consumer: takes posted replies in order until the buffer is completed and empty,
        /// skipping replies with null bytes. A block holding any Inst parameter is decoded as
        /// phasors into 1-second history. Other blocks go through scaling, PF accumulation and sync
        /// routing to the summary builder and history. Results are flashed per block, and the
        /// real-time state is reset when the loop ends.
        /// </summary>
        private async Task InsertToBufferResponseRealTimeData(ISourceBlock<Tuple<long, byte[], RealTimeRequestInfo>> buffer)
        {
            long lastPostedTimeStamp = 0;
            while (await buffer.OutputAvailableAsync() && !buffer.Completion.IsCompleted)
            {
                var request = await buffer.ReceiveAsync();
                PQZStatus status = PQZStatus.NoStatus;
                if (request.Item2 != null)
                {
                    PQZDateTime timeStamp = new PQZDateTime(request.Item1);
                    RealTimeRequestInfo currRequest = request.Item3;
                    // A new poll stamp starts a new pass, so PF accumulators are cleared and
                    // active and reactive values from different passes never combine.
                    if (lastPostedTimeStamp != request.Item1)
                    {
                        foreach (var mapping in _powerFactorParametersToValuesForRealTime)
                        {
                            mapping.Value.Clear();
                        }
                        lastPostedTimeStamp = request.Item1;
                    }
                    BaseValue[] responseValues;
                    try
                    {
                        responseValues = _proxy.ParseResponseMultipleParametersType(request.Item2,
                            currRequest.NumberOfBytesInOneParamAnswer, currRequest.TypeForParameter,
                            currRequest.FunctionCode,
                            currRequest.Factor, _isHighByteFirst, _isHighWordFirst, currRequest.ParameterTypeInScada);
                    }
                    catch (Exception e)
                    {
                        // The exception message is read as a status name. If it is not one,
                        // TryParse leaves status at the default PQZStatus value, which is then
                        // flashed.
                        Enum.TryParse(e.Message, out status);
                        FlashErrorData(status);
                        continue;
                    }

                    List<Dictionary<MeasurementParameterBase, BaseValue>> newData = null;
                    List<Dictionary<MeasurementParameterBase, BaseValue>> hisrotyData = null;
                    List<Tuple<long, long>> currStrtuEndTime = null;
                    List<Tuple<long, long>> histStartEndTime = null;
                    try
                    {
                        
                        // If any slot in the block is an Inst parameter, the phasor path handles
                        // the whole block, all other slots included.
                        var unionParamsRequests = currRequest.SortedParamters.Where(e => e.Parameters.First().GetGroupName() == Group.Inst.ToString());
                        if (unionParamsRequests.Count() > 0)
                        {
                            hisrotyData = new List<Dictionary<MeasurementParameterBase, BaseValue>>();
                            // 1 sec data
                            Dictionary<MeasurementParameterBase, BaseValue> data11 = new Dictionary<MeasurementParameterBase, BaseValue>();
                            // Every parameter, phasor or not, is stored under a 1-second QAVG
                            // clone and sent as one history row stamped with the poll time, with
                            // start equal to end.
                            foreach (var requestParams in currRequest.SortedParamters)
                            {
                                foreach (var messurementParameter in requestParams.Parameters)                                
                                {
                                    BaseValue parsedValue = ModbusGatewayUtils.ParsePhasorAmplitudeValue(messurementParameter, responseValues, _isDegreesForAngleParam);
                                    MeasurementParameterBase rms = messurementParameter.Clone() as MeasurementParameterBase;
                                    rms.CalcultionBase = CalculationBase.All_Sec1_RMS;
                                    rms.SyncInterval = new SyncInterval(IntervalSynchronized.IS1SEC);
                                    rms.Quantity = QuantityEnum.QAVG;
                                    data11.Add(rms, parsedValue);
                                }
                            }
                            hisrotyData.Add(data11);
                            histStartEndTime = new List<Tuple<long, long>>() { new Tuple<long, long>(timeStamp.TicksTelroLor, timeStamp.TicksTelroLor) };
                        }
                        else
                        {
                            // Collection of all data
                            Dictionary<MeasurementParameterBase, float> instantCollection = new Dictionary<MeasurementParameterBase, float>();
                            newData = new List<Dictionary<MeasurementParameterBase, BaseValue>>();
                            hisrotyData = new List<Dictionary<MeasurementParameterBase, BaseValue>>();
                            Dictionary<MeasurementParameterBase, BaseValue> currContinerSync = new Dictionary<MeasurementParameterBase, BaseValue>();
                            for (int i = 0; i < currRequest.SortedParamters.Count; i++)
                            {
                                var currParamRequest = currRequest.SortedParamters[i];
                                // Ignore the second request which isn't part of energy parameter
                                if (currParamRequest.ParamType == FENROBEXType.NA)
                                {
                                    continue;
                                }
                                // Collection just of data in one PQZTimeStamp milisecond
                                // One instataneousTime has all parameters who has the same PQZTimeStamp value, number of parameter will be much
                                // The instataneousTime will hold the new value and after the new collection (instataneousTime) will arrive, the programm
                                // flash the all collection from the first instataneousTime collection
                                foreach (var singleParam in currParamRequest.Parameters)
                                {
                                    // newVal is replaced whenever parsing succeeds, and a parsed
                                    // value that is not a float container becomes 0 through
                                    // Convert<float>. Parameters whose parsing fails are skipped
                                    // entirely.
                                    var newVal = 1f;
                                    if (ParseOneParameterValue(singleParam, currParamRequest, responseValues, i, false, out BaseValue newValue))
                                    {
                                        newVal = Convert<float>(newValue);
                                        // Feeder angle values are scaled by 0.01 and converted
                                        // from degrees to radians. Phase A is then set to 0, and
                                        // phase B is normalised to -π..π, negated and brought into
                                        // 0..2π. For B, a raw 12000 gives 120°, about 2.094 rad,
                                        // which is negated to -2.094 and returned as about 4.189
                                        // rad (240°). Other phases keep the plain radian value.
                                        if(singleParam.GroupCode == Group.YPos.ToString())
                                        {
                                            if (singleParam is NetworkFeederMeasurementParameter feeder)
                                            {
                                                newVal *= 0.01f;
                                                newVal = (float)AngleUtility.ConvertAngleFromDegreesToRadians(newVal);
                                                switch (feeder.Phase)
                                                {
                                                    case PhaseMeasurementEnum.A:
                                                    case PhaseMeasurementEnum.A1:
                                                        newVal = 0;
                                                        break;
                                                    case PhaseMeasurementEnum.B:
                                                    case PhaseMeasurementEnum.B1:
                                                        newVal = (float)AngleUtility.GetAngleBetweenMinusPIToPI(newVal);
                                                        newVal *= -1;
                                                        newVal = (float)AngleUtility.GetAngleBetweenZeroAnd2PI(newVal);
                                                        break;
                                                }
                                            }
                                        }
                                        if(singleParam.GroupCode == Group.KKLF.ToString())
                                        {
                                            // Values of this group are scaled by 0.001 before they
                                            // are routed.
                                            newVal *= 0.001f;
                                        }

                                        // PF inputs are held in the accumulator instead of being
                                        // emitted, and the group decides which of the three fields
                                        // a value fills.
                                        if (_activeReaticePFToPFForRealTime.TryGetValue(singleParam, out MeasurementParameterBase pfKey))
                                        {
                                            var param = singleParam as StandardMeasurementParameter;
                                            if (_powerFactorParametersToValuesForRealTime.TryGetValue(pfKey, out PowerFactorDataValue pfData))
                                            {
                                                if (param.Group == Group.KB || param.Group == Group.KBIndSet1 || param.Group == Group.KBCpd || param.Group == Group.KBRaw)
                                                {
                                                    pfData.ActiveValue = newVal;
                                                }
                                                else if (param.Group == Group.KBL || param.Group == Group.KBLIndSet1 || param.Group == Group.KBLCpd || param.Group == Group.KBLRaw)
                                                {
                                                    pfData.ReactiveValue = newVal;
                                                }
                                                else
                                                {
                                                    pfData.PFValue = newVal;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            InitParamCollectionSyncAndNotSync(singleParam, currRequest, newVal, ref instantCollection, ref currContinerSync);
                                        }
                                    }
                                }
                            }
                            // Only accumulators that have all their inputs emit. The others keep
                            // their values, and a later block with the same poll stamp can still
                            // complete them.
                            foreach (var mapping in _powerFactorParametersToValuesForRealTime)
                            {
                                if (mapping.Value.IsFull)
                                {
                                    var newVal = mapping.Value.GetPFValue2Minos2();
                                    InitParamCollectionSyncAndNotSync(mapping.Key, currRequest, newVal, ref instantCollection, ref currContinerSync);
                                    mapping.Value.Clear();
                                }
                            }

                            // Instant values go through the summary builder, which may or may not
                            // return finished rows for this sample.
                            if (instantCollection.Count > 0)
                            {
                                _realTimeDataSummaryBuilder.AddSample(instantCollection, request.Item1, out newData, out currStrtuEndTime);
                            }
                            // All values routed to history share the poll time as both start and
                            // end.
                            if (currContinerSync.Count > 0)
                            {
                                histStartEndTime = new List<Tuple<long, long>>() { new Tuple<long, long>(timeStamp.TicksTelroLor, timeStamp.TicksTelroLor) };
                                hisrotyData.Add(currContinerSync);
                            }
                        }
                        if (newData?.Count > 0)
                        {
                            FlashData(newData, currStrtuEndTime);
                        }
                        if (hisrotyData?.Count > 0)
                        {
                            FlashData(hisrotyData, histStartEndTime);
                        }
                    }
                    catch                    
                    {
                        // Any failure while decoding or flashing this block is reported as
                        // ParsingError, and the loop moves on to the next reply.
                        status = PQZStatus.ParsingError;
                        FlashErrorData(status);
                        continue;
                    }                    
                }
            }
            // Reached once the buffer is completed and drained; the maps are left empty and a
            // fresh builder is created, so the next InitRealTimeProccess starts clean.
            _realTimeDataSummaryBuilder = new InstantDataSummaryBuilder();
            _powerFactorParametersToValuesForRealTime = new Dictionary<MeasurementParameterBase, PowerFactorDataValue>();
            _activeReaticePFToPFForRealTime = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
        }

        /// <summary>
        /// Routes one value by its sync type: NotSyncToRMS goes only to the instant collection,
        /// NotSyncRMS only to 1-second history, and SyncRMSAndNotSync to both. A parameter with no
        /// entry is treated as instant.
        /// </summary>
        private void InitParamCollectionSyncAndNotSync(MeasurementParameterBase param, RealTimeRequestInfo reqInfo, float newVal, ref Dictionary<MeasurementParameterBase, float> currResult, 
            ref Dictionary<MeasurementParameterBase, BaseValue> paramToValueMap)
        {
            BaseValue newBaseVal = new BaseDataValue<float>(newVal, FENROBEXType.REAL4);
            if (reqInfo.ParamSyncTypeCollection.TryGetValue(param, out ParamSyncType syncType))
            {
                switch (syncType)
                {
                    case ParamSyncType.NotSyncToRMS:
                        {
                            currResult[param] = newVal;
                            break;
                        }
                    case ParamSyncType.NotSyncRMS:
                        {
                            UpdateValOfNotSyncParam(paramToValueMap, newBaseVal, param);
                            break;
                        }
                    case ParamSyncType.SyncRMSAndNotSync:
                        {
                            UpdateValOfNotSyncParam(paramToValueMap, newBaseVal, param);
                            currResult[param] = newVal;
                            break;
                        }
                }
            }
            else
            {
                currResult[param] = newVal;
            }
        }
        /// <summary>
        /// Stores the value under a clone recast as a 1-second QAVG RMS parameter. Dictionary.Add
        /// throws if two parameters map to the same clone, and in the consumer that surfaces as a
        /// ParsingError for the block.
        /// </summary>
        private static void UpdateValOfNotSyncParam(Dictionary<MeasurementParameterBase, BaseValue> paramToValueMap, BaseValue value, MeasurementParameterBase param)
        {
            var copyParam = param.Clone() as MeasurementParameterBase;
            copyParam.CalcultionBase = CalculationBase.All_Sec1_RMS;
            copyParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS1SEC);
            copyParam.Quantity = QuantityEnum.QAVG;
            paramToValueMap.Add(copyParam, value);
        }

        /// <summary>
        /// index is the slot position within the block, in the same order as responseValues.
        /// Non-harmonic parameters, and harmonics with no number or number -1, take the slot value
        /// as is. A numbered harmonic reads element HarmonicNum - 1 of a float array, so harmonic 1
        /// is element 0. A REAL4 slot is taken whole, and any other slot type fails.
        /// </summary>
        private bool ParseOneParameterValue(MeasurementParameterBase param, ParamRequest paramInfo, BaseValue[] responseValues, int index, bool isBMRType, out BaseValue result)
        {
            result = null;
            if (param.IsHarmonicParameter && param.HarmonicNum != null && param.HarmonicNum != -1)
            {
                BaseValue newResultValue;
                BaseValue responseValue = responseValues[index];
                if (paramInfo.ParamType == FENROBEXType.VREAL4 || paramInfo.TypeInScada == FENROBEXType.VREAL4)
                {
                    FENROBEXValue<ListValuesContainer<float>> arr = responseValue as FENROBEXValue<ListValuesContainer<float>>;
                    if (arr == null) { return false; }
                    
                    List<float> floatArr = arr.Value.ToList();
                    // Interleaved layout with four phase values per harmonic: index = phase offset
                    // + 4 × (harmonic − 1) − 1. Phase B, harmonic 3 gives 2 + 8 − 1 = 9, and
                    // unknown phases use the A offset.
                    if (isBMRType)
                    {
                        NetworkFeederMeasurementParameter feederParam = param as NetworkFeederMeasurementParameter;
                        int blockOffset;
                        switch (feederParam.Phase)
                        {
                            case PhaseMeasurementEnum.A:
                            case PhaseMeasurementEnum.A1:
                            case PhaseMeasurementEnum.ResidualA:
                            case PhaseMeasurementEnum.NeutralA:
                                blockOffset = 1;
                                break;
                            case PhaseMeasurementEnum.B:
                            case PhaseMeasurementEnum.B1:
                            case PhaseMeasurementEnum.ResidualB:
                            case PhaseMeasurementEnum.NeutralB:
                                blockOffset = 2;
                                break;
                            case PhaseMeasurementEnum.C:
                            case PhaseMeasurementEnum.C1:
                            case PhaseMeasurementEnum.ResidualC:
                            case PhaseMeasurementEnum.NeutralC:
                                blockOffset = 3;
                                break;
                            case PhaseMeasurementEnum.N:
                            case PhaseMeasurementEnum.ResidualN:
                            case PhaseMeasurementEnum.NeutralN:
                                blockOffset = 4;
                                break;
                            default:
                                blockOffset = 1;
                                break;
                        }

                        // An index past the end of the array returns false, so the parameter is
                        // left out instead of failing the whole block.
                        try
                        {
                            newResultValue = new FENROBEXValue<float>(floatArr[blockOffset + 4 * ((int)param.HarmonicNum - 1) - 1], FENROBEXType.REAL4);
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    else
                    {
                        try
                        {
                            newResultValue = new FENROBEXValue<float>(floatArr[(int)param.HarmonicNum - 1], FENROBEXType.REAL4);
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    result = newResultValue;
                }
                else if (paramInfo.ParamType == FENROBEXType.REAL4 || paramInfo.TypeInScada == FENROBEXType.REAL4)
                {
                    newResultValue = responseValues[index];
                    result = newResultValue;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                result = responseValues[index];
            }
            return true;
        }

        /// <summary>
        /// Sends one Set message per registered component, raising the communication error flag
        /// with the status name as its text. With no components registered, nothing is sent.
        /// </summary>
        private void FlashErrorData(PQZStatus errorStatus)
        {
            foreach (Guid component in _componentList)
            {
                var configurations = new ConfigurationParameterAndValueContainer();
                configurations.Add(StandardConfigurationEnum.ComError, new FENROBEXValue<bool>(true, FENROBEXType.Bool));
                configurations.Add(StandardConfigurationEnum.ErrorText, new FENROBEXValue<string>(errorStatus.ToString(), FENROBEXType.STRING));
                var request = new FENROBEXRequest(component, Guid.Empty);
                var record = new OperationRequestRecord(component, OperationType.Set, configurations);
                request.AddRecord(record);
                byte[] requestByteArr = PQZBinaryWriter.WriteMessage(request);
                _HostBinaryRequestDelegate(requestByteArr);
            }
        }

        /// <summary>
        /// Packs value rows into one host message. With a single row, each component gets one
        /// record with that row's start time and one value per parameter. With several rows, rows
        /// are grouped by the sync interval of their first parameter, each group gets its own time
        /// list and per-parameter value lists, and each component gets one record per group. Only
        /// the start of each time pair is used, and the message is sent once.
        /// </summary>
        private void FlashData(List<Dictionary<MeasurementParameterBase, BaseValue>> paramToValueList, List<Tuple<long, long>> startEndTimeList)
        {
            var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            if(paramToValueList.Count <= 1)
            {                 
                MeasurementParameterAndValuesContainer measParameterAndValues = new MeasurementParameterAndValuesContainer();
                List<PQZDateTime> dateTimes = new List<PQZDateTime>();
                for(int i = 0; i < paramToValueList.Count; i++)
                {
                    PQZDateTime time = new PQZDateTime(startEndTimeList[i].Item1);
                    dateTimes.Add(time);
                    foreach (KeyValuePair<MeasurementParameterBase, BaseValue> entry in paramToValueList[i])
                    {
                        List<BaseValue> vals = new List<BaseValue>();
                        vals.Add(entry.Value);
                        measParameterAndValues.Add(entry.Key, vals, PQZStatus.NoStatus);
                    }
                }
                foreach (Guid component in _componentList)
                {                    
                    var record = new SetBaseDataRecord(component, PQZDateTime.MinValue, PQZDateTime.MinValue, dateTimes, measParameterAndValues);
                    fenrobexRequest.AddRecord(record);
                }
            }
            else 
            {
                // Three rows, two at 1-second sync and one at 10-second, give two groups; the
                // 1-second group holds two times and two values per parameter.
                Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>> mapBySyncType =
                    new Dictionary<SyncInterval, Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>>();
                    for (int i = 0; i < paramToValueList.Count; i++)
                {
                    if(!mapBySyncType.TryGetValue(paramToValueList[i].First().Key.SyncInterval, out Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>> currContainer))
                    {
                        currContainer = new Tuple<List<PQZDateTime>, Dictionary<MeasurementParameterBase, List<BaseValue>>>(new List<PQZDateTime>(), 
                            new Dictionary<MeasurementParameterBase, List<BaseValue>>());
                        mapBySyncType.Add(paramToValueList[i].First().Key.SyncInterval, currContainer);
                    }

                    PQZDateTime time = new PQZDateTime(startEndTimeList[i].Item1);
                    currContainer.Item1.Add(time);                    
                    foreach (KeyValuePair<MeasurementParameterBase, BaseValue> entry in paramToValueList[i])
                    {
                        if (!currContainer.Item2.TryGetValue(entry.Key, out List<BaseValue> vals))
                        {
                            vals = new List<BaseValue>();
                            currContainer.Item2[entry.Key] = vals;
                        }
                        vals.Add(entry.Value);                        
                    }
                }
                foreach(var forOneSyncType in mapBySyncType.Values)
                {
                    MeasurementParameterAndValuesContainer measParameterAndValues = new MeasurementParameterAndValuesContainer();
                    foreach(var paramsAndValues in forOneSyncType.Item2)
                    {
                        measParameterAndValues.Add(paramsAndValues.Key, paramsAndValues.Value, PQZStatus.NoStatus);
                    }
                    foreach (Guid component in _componentList)
                    {
                        var record = new SetBaseDataRecord(component, PQZDateTime.MinValue, PQZDateTime.MinValue, forOneSyncType.Item1, measParameterAndValues);
                        fenrobexRequest.AddRecord(record);
                    }
                }
            }            
            var requestBytes = PQZBinaryWriter.WriteMessage(fenrobexRequest);
            _HostBinaryRequestDelegate(requestBytes);
        }

        /// <summary>
        /// Decodes one block's slots into ans, skipping NA filler slots. Inst parameters are stored
        /// as float lists from the phasor parser. With the energy option on, energy values are
        /// multiplied by the factor and stored only when they are REAL4. PF inputs feed their
        /// accumulator and are not stored; everything else is stored as parsed.
        /// </summary>
        private void ParseResponseValues(Dictionary<MeasurementParameterBase, BaseValue> ans, RealTimeRequestInfo currRequest, 
            BaseValue[] responseValues, float energyMultFactor, Dictionary<MeasurementParameterBase, PowerFactorDataValue> powerFactorParametersToValues, 
            Dictionary<MeasurementParameterBase, MeasurementParameterBase> activeReaticePFToPF)
        {
            for (int i = 0; i < currRequest.SortedParamters.Count; i++)
            {
                var currParamRequest = currRequest.SortedParamters[i];
                if (currParamRequest.ParamType == FENROBEXType.NA)
                {
                    continue;
                }
                foreach (var singleParam in currParamRequest.Parameters)
                {
                    BaseValue newValue;
                    // GetGroupName returns a string while Group.Inst is an enum, so this Equals
                    // compares against the enum's name.
                    if (singleParam.GetGroupName().Equals(Group.Inst.ToString()))
                    {
                        newValue = new FENROBEXValue<ListValuesContainer<float>>(((FENROBEXValue<ListValuesContainer<float>>)(ModbusGatewayUtils.ParsePhasorAmplitudeValue(singleParam, responseValues, _isDegreesForAngleParam) as BaseDataValue<ListValuesContainer<float>>)).Value, FENROBEXType.VREAL4);
                    }
                    else
                    {
                        // i is the slot index, shared by every parameter in that slot.
                        if (!ParseOneParameterValue(singleParam, currParamRequest, responseValues, i, false, out newValue))
                        {
                            continue;
                        } 
                        if(_isNeedMultFactorForEnergy && singleParam.IsEnergyParameter())
                        {
                            if(newValue.Type == FENROBEXType.REAL4)
                            {
                                var newFloatVal = ((FENROBEXValue<float>)newValue).Value * energyMultFactor;
                                ans[singleParam] = new FENROBEXValue<float>(newFloatVal, FENROBEXType.REAL4);
                            }
                        }
                        else if(activeReaticePFToPF.TryGetValue(singleParam, out MeasurementParameterBase pfKey))
                        {
                            var param = singleParam as StandardMeasurementParameter;
                            if (powerFactorParametersToValues.TryGetValue(pfKey, out PowerFactorDataValue pfData) && newValue.Type == FENROBEXType.REAL4)
                            {
                                FENROBEXValue<float> floatValue = newValue as FENROBEXValue<float>;
                                if (param.Group == Group.KB || param.Group == Group.KBIndSet1 || param.Group == Group.KBCpd|| param.Group == Group.KBRaw)
                                {
                                    pfData.ActiveValue = floatValue.Value;
                                }
                                else if (param.Group == Group.KBL  || param.Group == Group.KBLIndSet1 || param.Group == Group.KBLCpd || param.Group == Group.KBLRaw)
                                {
                                    pfData.ReactiveValue = floatValue.Value;
                                }
                                else
                                {
                                    pfData.PFValue = floatValue.Value;
                                }
                            }
                        }
                        else
                        {
                            ans[singleParam] = newValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null, NoValue or a value of another type gives default(T), which is 0 for float.
        /// </summary>
        private T Convert<T>(BaseValue baseValue)
        {
            if (baseValue == null || baseValue is NoValue) { return default(T); }
            FENROBEXValue<T> finalValue = baseValue as FENROBEXValue<T>;
            if (finalValue == null) { return default(T); }
            return finalValue.Value;
        }

        /// <summary>
        /// Maps the value's type tag to the boxed CLR value. INT2 and Duration are both read as
        /// short, NA gives the value's text, and unlisted tags or missing values give null.
        /// </summary>
        private object Convert(BaseValue bv)
        {
            if (bv == null)
            {
                return null;
            }
            if (bv is NoValue)
            {
                return null;
            }
            switch (bv.Type)
            {
                case FENROBEXType.NA:
                    return bv.ToString();
                case FENROBEXType.UINT1:
                    return (bv as FENROBEXValue<byte>).Value;
                case FENROBEXType.INT2:
                case FENROBEXType.Duration:
                    return (bv as FENROBEXValue<short>).Value;
                case FENROBEXType.UINT2:
                    return (bv as FENROBEXValue<ushort>).Value;
                case FENROBEXType.INT4:
                    return (bv as FENROBEXValue<int>).Value;
                case FENROBEXType.UINT4:
                    return (bv as FENROBEXValue<uint>).Value;
                case FENROBEXType.INT8:
                    return (bv as FENROBEXValue<long>).Value;
                case FENROBEXType.UINT8:
                    return (bv as FENROBEXValue<ulong>).Value;
                case FENROBEXType.REAL4:
                    return (bv as FENROBEXValue<float>).Value;
                case FENROBEXType.REAL8:
                    return (bv as FENROBEXValue<double>).Value;
                case FENROBEXType.STRING:
                    return (bv as FENROBEXValue<string>).Value;
                case FENROBEXType.Bool:
                    return (bv as FENROBEXValue<bool>).Value;
                default:
                    return null;
            }
        }
    }
}
