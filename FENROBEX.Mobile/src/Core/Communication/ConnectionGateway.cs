/*
 * Serves as the base for gateways that exchange FENROBEX requests and responses with a device,
 * leaving session opening, sending, reconnection and the angle-unit query to subclasses. Its
 * configuration readers build a list of configuration parameters and run
 * FENROBEXApplication.Instance.GetInstantConfiguration on a worker thread. They then turn the
 * first record of the response into a status plus values: an InstantConfigurationRecord yields OK,
 * an ErrorRecord passes on its own status, and any other record gives UnexpectedError. Static
 * helpers turn user-entered strings into typed values for a configuration container, map failed
 * HTTP responses to PQZStatus and build an HttpClient. The constructor sets TLS protocols and
 * certificate validation through ServicePointManager, which is process-wide, so it affects every
 * connection in the process and not only this gateway's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Enums;
using FENROBEX.Mobile.Core.Network;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Mobile.Core.Communication
{
    /// <summary>
    /// Holds the session id, the address and the chart refresh and status flags that a concrete
    /// gateway and its callers share. The flags are plain auto-properties with no locking.
    /// </summary>
    public abstract class ConnectionGateway
    {
        /// <summary>
        /// Not read anywhere in this class; this constant and the counter below are only there for
        /// subclasses to use.
        /// </summary>
        protected const short NUM_OF_REPEATED_CONNECTION_FAILS_TILL_CONNECTION_STATE_CHANGE = 4;
        /// <summary>
        /// Static, so one reconnecting flag is shared by every instance of every subclass rather
        /// than kept per gateway.
        /// </summary>
        protected static bool _isReconnecting = false;
        protected short _numOfRepeatedConnectionFails;

        public Guid? SessionID { get; set; }
        public string URL { get; set; }
        public bool IsHttps { get; set; }

        public bool IsNeedToUpdateGridChart { get; set; }
        public bool IsNeedToUpdatePhasorChart { get; set; }
        public bool IsNeedToUpdateHarmonicChart { get; set; }
        public bool IsNeedToUpdateWaveformChart { get; set; }

        public bool IsNeedToShowGridChartStatus { get; set; }
        public bool IsNeedToShowPhasorChartStatus { get; set; }
        public bool IsNeedToShowHarmonicChartStatus { get; set; }
        public bool IsNeedToShowWaveformChartStatus { get; set; }

        public ConnectionGateway()
        {
            // Assigning SecurityProtocol replaces the process-wide set with TLS 1.0, 1.1 and 1.2.
            // The += on the next line adds the validator once more for each gateway constructed,
            // so the delegate list grows by one handler per instance.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
        }

        public abstract FENROBEXRequest CreateOpenSessionRequest(string user, string pswrd, bool isAdminCradentials);

        /// <summary>
        /// Identify the Peak server
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public virtual Tuple<IdentifyResponse, PQZStatus> Identify(string url)
        {
            // The base returns null instead of a tuple, so a subclass that doesn't override this
            // gives callers no status to check.
            return null;
        }

        /// <summary>
        /// Identify the Peak server Async
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public virtual Task<Tuple<IdentifyResponse, PQZStatus>> IdentifyAsync(string url)
        {
            // Returns a null Task, not a task that holds null, so awaiting it on a subclass that
            // doesn't override this throws NullReferenceException.
            return null;
        }

        /// <summary>
        /// Sending the request to the component gateway connection
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <param name="connectionType"></param> For which gateway connection we send the request. Status/Real-Time/Notification
        /// <param name="isUseMapping"></param> a flag to mark if to use the standard configuration mapping, if false it mean we already take care of that
        /// <returns></returns>
        public abstract Tuple<FENROBEXResponse, PQZStatus> SendResponse(
            FENROBEXRequest request,
            TimeSpan timeout,
            GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary,
            bool isUseMapping = true
            );
        /// <summary>
        /// Sending the request to the component gateway connection ASYNC
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <param name="connectionType"></param> For which gateway connection we send the request. Status/Real-Time/Notification
        /// <param name="isUseMapping"></param> a flag to mark if to use the standard configuration mapping, if false it mean we already take care of that
        /// <returns></returns>
        public abstract Task<Tuple<FENROBEXResponse, PQZStatus>> SendRequestResponseAsync(
            FENROBEXRequest request,
            TimeSpan timeout,
            GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary,
            bool isUseMapping = true
            );
        /// <summary>
        /// Unlike SendRequestResponseAsync, this overload takes isFromRefresh, which
        /// HandleReconnection also accepts, and it has no mapping flag.
        /// </summary>
        public abstract Task<Tuple<FENROBEXResponse, PQZStatus>> SendResponseAsync(FENROBEXRequest request, TimeSpan timeout, bool isFromRefresh = false, GatewayConnectionTypeEnum gatewayConnectionTypeEnum= GatewayConnectionTypeEnum.Binary);

        /// <summary>
        /// Handle reconnection (most do the same see MobileGatewayConnection)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <param name="originalResToStatus"></param>
        /// <param name="gatewayConnectionTypeEnum"></param>
        /// <returns></returns>
        protected abstract Task<Tuple<FENROBEXResponse, PQZStatus>> HandleReconnection(FENROBEXRequest request,
            TimeSpan timeout,
            Tuple<FENROBEXResponse, PQZStatus> originalResToStatus,
            GatewayConnectionTypeEnum gatewayConnectionTypeEnum,
            bool isFromRefresh = false);

        #region GetConfigutaion

        /// <summary>
        /// Gets the device description
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Tuple<PQZStatus, string>> GetDeviceName()
        {
            // Stays empty on the failure paths, so those returns hand back an empty string rather
            // than null.
            string deviceDesc = string.Empty;

            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>();

            // The standard mapping turns the enum into a parameter object, and that same object is
            // later the key used to read the value back from the response.
            ConfigurationParameterBase deviceDescConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceDescription);
            confList.Add(deviceDescConf);

            // Guid.Empty is passed as the component id, while GetPhaseToNominalMap passes
            // compGuid. Task.Run moves the blocking call off the caller's thread.
            Tuple<FENROBEXResponse, PQZStatus> resWithStatus = await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confList));
            if (resWithStatus.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse res = resWithStatus.Item1;
                // The record type decides the status. An ErrorRecord passes on the device's own
                // status, and any other type maps to UnexpectedError.
                FENROBEXRecordBase record = res.GetRecord(0);
                if (!(record is InstantConfigurationRecord response))
                {
                    return new Tuple<PQZStatus, string>(record is ErrorRecord errorRecord ? errorRecord.Status : PQZStatus.UnexpectedError, deviceDesc);
                }

                // The result of TryGetConfigurationValue is ignored, so the method reports OK even
                // when the parameter is missing from the response, with deviceDesc holding
                // whatever the call left in it.
                response.Configuration.TryGetConfigurationValue(deviceDescConf, out deviceDesc);


                return new Tuple<PQZStatus, string>(PQZStatus.OK, deviceDesc);

            }

            // A non-OK transport status is passed through unchanged, together with an empty
            // description.
            return new Tuple<PQZStatus, string>(resWithStatus.Item2, deviceDesc);
        }

        /// <summary>
        /// Gets the device description and the product serial number
        /// </summary>
        /// <returns></returns>
        public virtual async Task<Tuple<PQZStatus,string, string>> GetDeviceNameAndSerial()
        {
            string deviceDesc = string.Empty;
            string deviceSerialNum = string.Empty;

            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>();

            // Both parameters go into one request and are read back by parameter object, so their
            // order in confList doesn't matter.
            ConfigurationParameterBase productSerialConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PRDUCT_SERIAL);
            ConfigurationParameterBase deviceDescConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceDescription);

            confList.Add(deviceDescConf);
            confList.Add(productSerialConf);

            Tuple<FENROBEXResponse, PQZStatus> resWithStatus = await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confList));
            if (resWithStatus.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse res = resWithStatus.Item1;
                FENROBEXRecordBase record = res.GetRecord(0);

                if (record is InstantConfigurationRecord instantRecord)
                {
                    instantRecord.Configuration.TryGetConfigurationValue(deviceDescConf, out deviceDesc);
                    // The two lookups are independent and both results are ignored, so OK can come
                    // back with one or both strings as TryGetConfigurationValue left them.
                    instantRecord.Configuration.TryGetConfigurationValue(productSerialConf, out deviceSerialNum);

                    return new Tuple<PQZStatus, string, string>(PQZStatus.OK, deviceDesc, deviceSerialNum);
                }
                else if (record is ErrorRecord)
                {
                    // Same status mapping as in GetDeviceName, written as an if/else chain instead
                    // of a negated pattern.
                    ErrorRecord errorRecord = record as ErrorRecord;
                    return new Tuple<PQZStatus, string, string>(errorRecord.Status, deviceDesc, deviceSerialNum);
                }
                else
                {
                    return new Tuple<PQZStatus, string, string>(PQZStatus.UnexpectedError, deviceDesc, deviceSerialNum);
                }
            }

            return new Tuple<PQZStatus, string, string>(resWithStatus.Item2, deviceDesc, deviceSerialNum);
        }

        public void RefreshRealTimeCharts()
        {
            // Only the update flags are raised; the show-status flags keep their current values.
            IsNeedToUpdateGridChart = true;
            IsNeedToUpdatePhasorChart = true;
            IsNeedToUpdateHarmonicChart = true;
            IsNeedToUpdateWaveformChart = true;
        }

        /// <summary>
        /// need to implement for each connection gateway 
        /// </summary>
        /// <param name="compGuid"></param>
        /// <returns></returns>
        public virtual async Task<PhasorPrmsEnum> IsSupportSinglePhasorAngPrm(Guid compGuid)
        {
            // There is no await inside, so the returned task completes synchronously with
            // SinglePrm unless a subclass overrides the method.
            return PhasorPrmsEnum.SinglePrm;
        }

        #endregion GetConfigutaion

        /// <summary>
        /// IsAngleInDegree supports starting from v2.10.xxx
        /// </summary>
        /// <param name="compGuid"></param>
        /// <returns></returns>
        public abstract Task<Tuple<PQZStatus, bool>> IsAngleInDegree(Guid compGuid);

        /// <summary>
        /// The default multipliers of 1.0 leave values unscaled, and isNeutral and the enum
        /// arguments are ignored in the base class.
        /// </summary>
        public virtual float GetVoltMult(bool isNeutral)
        {
            return 1.0f;
        }

        public virtual float GetCurrentMult(bool isNeutral)
        {
            return 1.0f;
        }

        public virtual float GetPowerMult(bool isNeutral)
        {
            return 1.0f;
        }

        public virtual float GetMultFactor(ElectricalParamTypeEnum electricalParamTypeEnum)
        {
            return 1.0f;
        }
        /// <summary>
        /// Same 1.0 default as the overload above, keyed by phase instead of by parameter type.
        /// </summary>
        public virtual float GetMultFactor(PhaseMeasurementEnum phase)
        {
            return 1.0f;
        }

        /// <summary>
        /// return Dictionary with 3 PhaseToNominal for each phaseEnum (null if failed)
        /// </summary>
        /// <param name="compGuid"></param>
        /// <param name="channelToTagMap"></param>
        /// <param name="feederChnCollection"></param> channels whose configuration is read from the feeder
        /// <param name="networkChnCollection"></param> channels whose configuration is read from the network
        /// <returns></returns>
        public virtual async Task<Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, float>>> GetPhaseToNominalMap(
            Guid compGuid,
            Dictionary<uint, TagConfigEnum> channelToTagMap,
            IEnumerable<uint> feederChnCollection,
            IEnumerable<uint> networkChnCollection)
        {
            // Combining two configuration requests into one from both network and feeder (doing the same)
            HashSet<uint> ChannelsSet = new HashSet<uint>();
            // Holds one ChannelConfiguration per requested channel. The loop after the request
            // walks this list by index to read the values back.
            List<ChannelConfiguration> chConfList = new List<ChannelConfiguration>();
            // Feeder
            foreach (var channel in feederChnCollection)
            {
                // Feeder channels are recorded so that the network loop can skip channels already
                // requested. Example: feeder {1, 2} and network {2, 3} give a single request for
                // channels 1, 2 and 3.
                ChannelsSet.Add(channel);
                ChannelConfiguration chConf = new ChannelConfiguration(StandardConfigurationEnum.PHSR_PH_TO_NOM, FENROBEXType.REAL8, channel);
                chConfList.Add(chConf);
            }
            // Network
            foreach (var channel in networkChnCollection)
            {
                // Only feeder channels are put into the set, so this check guards against overlap
                // between the two collections and nothing else.
                if (ChannelsSet.Contains(channel) == false) // Avoid duplication 
                {
                    ChannelConfiguration chConf = new ChannelConfiguration(StandardConfigurationEnum.PHSR_PH_TO_NOM, FENROBEXType.REAL8, channel);
                    chConfList.Add(chConf);
                }
            }

            // Run Request
            Tuple<FENROBEXResponse, PQZStatus> resWithStatus = await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(compGuid, chConfList));
            // Stays null on a transport failure. Once the transport status is OK it becomes an
            // empty dictionary, but the non-instant-record path below still returns null.
            Dictionary<PhaseMeasurementEnum, float> retMap = null;

            if (resWithStatus.Item2 == PQZStatus.OK)
            {
                retMap = new Dictionary<PhaseMeasurementEnum, float>();

                FENROBEXResponse response = resWithStatus.Item1;
                FENROBEXRecordBase recordBase = response.GetRecord(0);
                // Same record check as in GetDeviceName. On this path the new map is dropped and
                // null is returned with the mapped status.
                if (!(recordBase is InstantConfigurationRecord record))
                {
                    return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, float>>(recordBase is ErrorRecord errorRecord ? errorRecord.Status : PQZStatus.UnexpectedError, null);
                }
                {
                    for (int i = 0; i < chConfList.Count; ++i)
                    {
                        // A channel is skipped when it has no value in the response or no entry in
                        // channelToTagMap, so the map can hold fewer than three phases.
                        if (record.Configuration.TryGetConfigurationValue(chConfList[i], out double phaseToNominalValue))
                        {
                            if (channelToTagMap.TryGetValue(chConfList[i].Channel, out TagConfigEnum tag))
                            {
                                PhaseMeasurementEnum phase = TagPhaseUtils.ConvertTagToPhase(tag);
                                // When two channels map to the same phase, the later one in
                                // chConfList wins. The REAL8 value is narrowed to float here.
                                retMap[phase] = (float)phaseToNominalValue;
                            }
                        }
                    }
                }
                // OK is returned even when no channel produced an entry and the map is empty.
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, float>>(PQZStatus.OK, retMap);
            }

            return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, float>>(resWithStatus.Item2, retMap);
        }

        #region AddConfAndValToContainer

        public static void AddConfAndValToContainer(
            ConfigurationParameterAndValueContainer confContainer,
            ConfigurationParameterAndValue confAndVal)
        {
            // Lets callers pass GetConfAndVal's result straight in: a null result, from NaN, an
            // empty list string or an unsupported type, is dropped instead of being added.
            if (confAndVal != null)
            {
                confContainer.Add(confAndVal);
            }
        }

        /// <summary>
        /// GetConfAndVal
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="updatedValString"></param>
        /// <returns></returns>
        public static ConfigurationParameterAndValue GetConfAndVal(
            ConfigurationParameterBase conf,
            string updatedValString,
            char seperator = '0')
        {
            // The char '0' is the default and means "use #", so '0' itself can't be chosen as a
            // separator. Only the VSTRING case reads this argument; the other list types always
            // split on '#'.
            BaseValue confValue = GetConfVal(conf, updatedValString, seperator);

            // Null here means NaN, an empty list string or a type with no branch. Exceptions
            // thrown by Parse are not caught and reach the caller.
            if (confValue == null)
            {
                return null;
            }

            // The pair is always marked OK, because reaching this line means parsing succeeded.
            ConfigurationParameterAndValue ConAndValue = new ConfigurationParameterAndValue(conf, confValue, PQZStatus.OK);
            return ConAndValue;
        }

        /// <summary>
        /// GetConfVal
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="updatedValString"></param>
        /// <returns></returns>
        private static BaseValue GetConfVal(ConfigurationParameterBase conf, string updatedValString, char customSeperator)
        {
            BaseValue retVal = null;
            double valueDouble;

            // The Parse calls pass no culture, so numbers are read with the current culture. Bad
            // text throws FormatException and out-of-range text throws OverflowException; for
            // example, "300" in the UINT1 case makes byte.Parse throw.
            switch (conf.ParameterType)
            {
                case FENROBEXType.UINT1:
                    retVal = new FENROBEXValue<byte>(byte.Parse(updatedValString), conf.ParameterType);
                    break;
                // Enumeration values are stored as a single byte, the same way as UINT1.
                case FENROBEXType.Enumeration:
                    retVal = new FENROBEXValue<byte>(byte.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.INT2:
                    retVal = new FENROBEXValue<short>(short.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.UINT2:
                    retVal = new FENROBEXValue<ushort>(ushort.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.INT4:
                    retVal = new FENROBEXValue<int>(int.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.UINT4:
                    retVal = new FENROBEXValue<uint>(uint.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.INT8:
                    retVal = new FENROBEXValue<long>(long.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.UINT8:
                    retVal = new FENROBEXValue<ulong>(ulong.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.REAL4:
                    float valueFloat = float.Parse(updatedValString);
                    // float.Parse accepts the culture's NaN symbol; that input becomes null here
                    // instead of a stored value.
                    if (float.IsNaN(valueFloat))
                    {
                        return null;
                    }
                    
                    retVal = new FENROBEXValue<float>(valueFloat, conf.ParameterType);
                    break;
                case FENROBEXType.REAL8:
                    valueDouble = double.Parse(updatedValString);
                    if (double.IsNaN(valueDouble))
                    {
                        return null;
                    }

                    retVal = new FENROBEXValue<double>(valueDouble, conf.ParameterType);
                    break;
                case FENROBEXType.STRING:
                    retVal = new FENROBEXValue<string>(updatedValString, conf.ParameterType);
                    break;
                case FENROBEXType.Bool:
                    // bool.Parse accepts only "true" or "false" in any letter case, with
                    // surrounding whitespace allowed.
                    retVal = new FENROBEXValue<bool>(bool.Parse(updatedValString), conf.ParameterType);
                    break;
                case FENROBEXType.PQZTIME:
                    // The invariant-culture parse is tried first. If it fails, the exact
                    // "dd/MM/yyyy HH:mm:ss" form is tried. In that pattern, HH is the 24-hour
                    // field, so hours 0 to 23 are accepted there.
                    if (!DateTime.TryParse(updatedValString, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime initDateTime))
                    {
                        initDateTime = DateTime.ParseExact(updatedValString, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    }

                    PQZDateTime dt = new PQZDateTime(initDateTime);
                    retVal = new FENROBEXValue<PQZDateTime>(dt, conf.ParameterType);
                    break;
                case FENROBEXType.VSTRING:
                    // Example: "a#b" with the default '0' splits into "a" and "b"; passing ','
                    // makes "a,b" split the same way.
                    char currSeperator = customSeperator == '0' ? '#' : customSeperator;
                    // Unlike the numeric list cases there is no empty check here, so an empty
                    // string gives a list with one empty item, and a null string throws.
                    string[] strArr = updatedValString.Split(currSeperator);
                    ListValuesContainer<string> strLstVal = new ListValuesContainer<string>();

                    foreach (string item in strArr)
                    {
                        strLstVal.Add(item);
                    }

                    retVal = new FENROBEXValue<ListValuesContainer<string>>(strLstVal, conf.ParameterType);
                    break;
                case FENROBEXType.VINT1:
                    // Empty or null text leaves retVal null, so nothing reaches the container.
                    // Example: "1#2#3" gives the bytes 1, 2 and 3, while a trailing '#' leaves an
                    // empty item that makes byte.Parse throw.
                    if (!string.IsNullOrEmpty(updatedValString))
                    {
                        string[] byteArr = updatedValString.Split('#');
                        ListValuesContainer<byte> byteLstVal = new ListValuesContainer<byte>();

                        foreach (string item in byteArr)
                        {
                            byteLstVal.Add(byte.Parse(item));
                        }

                        retVal = new FENROBEXValue<ListValuesContainer<byte>>(byteLstVal, conf.ParameterType);
                    }
                    break;
                // Same split-and-parse pattern as VINT1, with int elements instead of bytes.
                case FENROBEXType.IntArray:
                    if (!string.IsNullOrEmpty(updatedValString))
                    {
                        string[] intArr = updatedValString.Split('#');
                        ListValuesContainer<int> intLstVal = new ListValuesContainer<int>();

                        foreach (string item in intArr)
                        {
                            intLstVal.Add(int.Parse(item));
                        }

                        retVal = new FENROBEXValue<ListValuesContainer<int>>(intLstVal, conf.ParameterType);
                    }
                    break;
                case FENROBEXType.UShortArray:
                    if (!string.IsNullOrEmpty(updatedValString))
                    {
                        string[] ushortArr = updatedValString.Split('#');
                        ListValuesContainer<ushort> ushortLstVal = new ListValuesContainer<ushort>();

                        foreach (string item in ushortArr)
                        {
                            ushortLstVal.Add(ushort.Parse(item));
                        }

                        retVal = new FENROBEXValue<ListValuesContainer<ushort>>(ushortLstVal, conf.ParameterType);
                    }
                    break;
                case FENROBEXType.VUINT4:
                    if (!string.IsNullOrEmpty(updatedValString))
                    {
                        string[] uintArr = updatedValString.Split('#');
                        ListValuesContainer<uint> uintLstVal = new ListValuesContainer<uint>();

                        foreach (string item in uintArr)
                        {
                            uintLstVal.Add(uint.Parse(item));
                        }

                        retVal = new FENROBEXValue<ListValuesContainer<uint>>(uintLstVal, conf.ParameterType);
                    }
                    break;
                // Unlike the scalar REAL4 case, NaN items are not filtered out here, so they are
                // kept in the list.
                case FENROBEXType.VREAL4:
                    if (!string.IsNullOrEmpty(updatedValString))
                    {
                        string[] floatArr = updatedValString.Split('#');
                        ListValuesContainer<float> floatLstVal = new ListValuesContainer<float>();

                        foreach (string item in floatArr)
                        {
                            floatLstVal.Add(float.Parse(item));
                        }

                        retVal = new FENROBEXValue<ListValuesContainer<float>>(floatLstVal, conf.ParameterType);
                    }
                    break;
                case FENROBEXType.DoubleArray:
                    if (!string.IsNullOrEmpty(updatedValString))
                    {
                        string[] DoubleArr = updatedValString.Split('#');
                        ListValuesContainer<double> doubleLstVal = new ListValuesContainer<double>();

                        foreach (string item in DoubleArr)
                        {
                            doubleLstVal.Add(double.Parse(item));
                        }

                        retVal = new FENROBEXValue<ListValuesContainer<double>>(doubleLstVal, conf.ParameterType);
                    }
                    break;
                // These types, and any type not listed above, have no string form here, so they
                // leave retVal null.
                case FENROBEXType.UNKNOWN:
                    break;
                case FENROBEXType.RealTimeTrigger:
                    break;
                case FENROBEXType.Object:
                    break;
                default:
                    break;

            }

            return retVal;
        }

        #endregion AddConfAndValToContainer

        #region FromWebResponseToPQZStatus

        /// <summary>
        /// Checks run in order: a null response first, then the timeout and forbidden codes, then
        /// whether the network is available. Any other code, success codes included, ends as
        /// HttpError while online.
        /// </summary>
        public static PQZStatus FromHttpResponseToPQZStatus(HttpResponseMessage httpReq)
        {
            if (httpReq == null)
            {
                return PQZStatus.HttpError;
            }

            switch (httpReq.StatusCode)
            {
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.GatewayTimeout:
                    return PQZStatus.TimeoutExpired;
                case HttpStatusCode.Forbidden:
                    return PQZStatus.AccessDenied;
            }

            // Checked only after the status codes, so a timeout reported while offline still maps
            // to TimeoutExpired.
            if (!FENROBEXApplication.IsOnline())
            {
                return PQZStatus.NoNetworkConnection;
            }

            return PQZStatus.HttpError;

        }
        #endregion

        public static HttpClient GetHttpClient(TimeSpan timeout)
        {
            HttpClient httpClient = null;

            // The timeout is passed to the platform handler. When a handler is returned, the
            // client's own Timeout keeps the HttpClient default of 100 seconds.
            HttpMessageHandler httpClientHandler = HttpHandler.GetHttpHandler(timeout);
            if (httpClientHandler != null)
            {
                httpClient = new HttpClient(httpClientHandler);
            }

            // Fallback when no handler is available: a default client with the timeout set on the
            // client itself.
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.Timeout = timeout;
            }

            return httpClient;
        }

        /// <summary>
        /// This function is called by .NET during the certificate validation. Accepts only certificates without policy errors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cert"></param>
        /// <param name="chain"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            // Any policy error, such as a name mismatch or an untrusted chain, rejects the
            // connection. Because the callback is registered on ServicePointManager, it applies to
            // every HTTPS call that goes through it.
            return error == SslPolicyErrors.None;
        }
    }
}
