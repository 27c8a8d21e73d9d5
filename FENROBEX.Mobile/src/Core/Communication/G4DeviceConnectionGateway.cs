/*
 * Connects the app to a G4 device through plain HTTP GET requests whose JSON replies are decoded
 * with a map loaded once from the app's assets. SendResponse walks a request's records, builds a
 * URL for each step through G4JsonUtils, sends it with SendReq, parses the reply and appends
 * result records to one response. Login keeps the returned ids in TmpCid and TmpUnid, and
 * ExtractSessionID later copies them into Cid and Unid, which the later session requests carry.
 * The admin reconnect path repeats that login and then replays the request. The Load methods fill
 * one cached container per settings window, each Get...ConfValState method builds an edit map from
 * it, and the matching Set method turns edited entries back into a write. LoadConfMap and
 * RefreshConfMap derive fixed channel, topology and nominal maps for a single feeder and publish
 * them under the read-write lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.G4.Json;
using FENROBEX.G4.Json.DataStructures;
using FENROBEX.G4.Json.Enums;
using FENROBEX.Mobile.Data.Devices;
using FENROBEX.Mobile.Data.Enums;
using TelroLor;

namespace FENROBEX.Mobile.Core.Communication
{
    /// <summary>
    /// Instance state holds session ids, credentials, cached containers and edit maps, while the
    /// JSON map is static and shared by every instance.
    /// </summary>
    public class G4DeviceConnectionGateway : DeviceConnectionGateway
    {
        /// <summary>
        /// Shared by all instances and built once by the static constructor; every G4JsonUtils
        /// request builder and response parser in this class receives it, so the map shapes request
        /// URLs and reply parsing alike.
        /// </summary>
        private static G4JsonMap _jsonMap;

        /// <summary>
        /// Asset name the static constructor opens to fill _jsonMap.
        /// </summary>
        private const string JSONMapFileName = "G4JsonMap.xml";

        /// <summary>
        /// Edit maps, one per settings window, keyed by the parameters of the matching container;
        /// each starts null and is built by its Get...ConfValState method. The Set methods
        /// enumerate them inside a try block, so a Set call made before the map exists throws there
        /// and returns UI_SET_CONF_ERROR.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _TimeSettingsConfEditedMap;
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _PQConfEditedMap;
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _NetworkConfEditedMap;
        private Dictionary<ConfigurationParameterBase, ConfValueAndState> _PQZipModeConfEditedMap;

        /// <summary>
        /// Upper bound on sends per item in the SetInstantConfiguration branch; only a
        /// DEVICE_SESSION_IS_RECOVERED reply causes another send, so with 6 an item goes out at
        /// most six times before the loop gives up.
        /// </summary>
        private const int NUMBER_OF_RETRANSMISSION_AFTER_ERR_ID = 6;

        /// <summary>
        /// Filled by LoadPowerQualityConfs from the device reply, or set to an empty container when
        /// a load fails and none was loaded before; GetPQConfValState takes its keys from here.
        /// </summary>
        public ConfigurationParameterAndValueContainer PQConfigurationParametersVal { get; set; }

        /// <summary>
        /// Filled by LoadNetworkConfsSettings with the same fallback; GetNetworkWindowConfValState
        /// takes its keys from here.
        /// </summary>
        public ConfigurationParameterAndValueContainer NetConfigurationParametersVal { get; set; }

        /// <summary>
        /// Filled by LoadPQZipModeConfsSettings with the same fallback;
        /// GetPQZipModeWindowConfValState takes its keys from here.
        /// </summary>
        public ConfigurationParameterAndValueContainer PQZipModeConfigurationParametersVal { get; set; }

        /// <summary>
        /// Session ids inserted into every URL that acts within a session: data, configuration,
        /// logout, reboot, clock and clamp requests. In this class they are assigned by
        /// ExtractSessionID and cleared by CloseSession, which does nothing while either one is
        /// null.
        /// </summary>
        public string Cid { get; set; }

        public string Unid { get; set; }

        /// <summary>
        /// Ids returned by the last accepted login; SendResponse stores them here rather than in
        /// Cid and Unid, and requests use them only after ExtractSessionID copies them over.
        /// </summary>
        public string TmpCid { get; private set; }

        public string TmpUnid { get; private set; }

        /// <summary>
        /// The device is handled as having a single feeder: the getter returns 1 and assignments
        /// are discarded.
        /// </summary>
        public override uint CurFeederID
        {
            get { return 1; }
            set { }
        }

        /// <summary>
        /// Admin login, kept apart from the regular UserName and Password of the base class;
        /// written by UpdateCredentials and read by HandleReconnectionWithAdminCredntials, which
        /// refuses to reconnect when AdminPassword is null or empty.
        /// </summary>
        protected string AdminUserName { get; set; }

        protected string AdminPassword { get; set; }

        /// <summary>
        /// Runs once per process before the first use of the class, so the JSON map is read from
        /// the assets a single time. An exception thrown here surfaces as a
        /// TypeInitializationException on every later use of the type.
        /// </summary>
        static G4DeviceConnectionGateway()
        {
            _jsonMap = new G4JsonMap();
            var stream = FENROBEXApplication.Instance.LoadFileFromAssets(JSONMapFileName);
            _jsonMap.LoadMapFromDisc(stream);
            stream.Dispose();
        }

        /// <summary>
        /// Reads the panel name and the ID number in one request that carries no Cid or Unid. The
        /// reply is parsed against exactly the two parameters in confPrmList. A transport failure
        /// returns its status with a null container, and a parse exception is reported as
        /// DeviceUnreachable.
        /// </summary>
        public override Tuple<ConfigurationParameterAndValueContainer, PQZStatus> IdentifyDevice(string url,
            TimeSpan timeout, bool isHttps)
        {
            List<ConfigurationParameterBase> confPrmList = new List<ConfigurationParameterBase>();
            var panelName = StandardConfigurationMapping.Instance.GetParameterBase(
                StandardConfigurationEnum.PANEL_NAME);
            confPrmList.Add(panelName);
            var serialNumber = StandardConfigurationMapping.Instance.GetParameterBase(
                StandardConfigurationEnum.ID_NUMBER);
            confPrmList.Add(serialNumber);
            // Only the host part comes from the caller; the path and the query are fixed.
            string req = $"http://{url}/goform/getConfData?cID=-2&rqCnt=2&a0=35&b0=196";
            var resAndStatus = SendReq(req, timeout);
            var status = resAndStatus.Item2;
            Tuple<ConfigurationParameterAndValueContainer, PQZStatus> confsAndStatus;
            if (status == PQZStatus.OK)
            {
                try
                {
                    // ParseConfigurations returns the container together with its own status, and
                    // both are passed on unchanged when no exception occurs.
                    confsAndStatus = G4JsonUtils.ParseConfigurations(resAndStatus.Item1, confPrmList, _jsonMap);
                }
                catch (Exception)
                {
                    confsAndStatus = new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null,
                        PQZStatus.DeviceUnreachable);
                }
            }
            else
            {
                return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, status);
            }

            return confsAndStatus;
        }

        /// <summary>
        /// Static probe that uses no session. The result starts as true and becomes false only when
        /// the request succeeds and the body lacks the WEB_LNG_ID_Username token, so on any failure
        /// it reports true with the failing status; callers must check Item2 before trusting Item1.
        /// </summary>
        public static Tuple<bool, PQZStatus> IsEnhancedSecurity(string url)
        {
            bool isEnhancedSecurity = true;
            // 4822 = isPasswordProtect
            string req = $"http://{url}/login.asp/goform/getConfData?cID=-2&rqCnt=1&a0=4822";
            var resAndStatus = SendReq(req, FENROBEXApplication.REGULAR_REQUEST_TIMEOUT);
            var status = resAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                // A plain substring search on the raw reply, not a JSON parse; any body that
                // contains the token keeps the result true.
                if (!(resAndStatus.Item1.Contains("WEB_LNG_ID_Username")))
                {
                    isEnhancedSecurity = false;
                }
            }

            return new Tuple<bool, PQZStatus>(isEnhancedSecurity, status);
        }

        /// <summary>
        /// Sends the same query as IsEnhancedSecurity but parses the reply into the
        /// IS_LOGIN_CREDENTIAL parameter through the JSON map. Unlike IdentifyDevice, it does not
        /// catch parse exceptions, so they reach the caller.
        /// </summary>
        public Tuple<ConfigurationParameterAndValueContainer, PQZStatus> FindIfDevicehASEnhancedSecurity(string url,
            TimeSpan timeout)
        {
            List<ConfigurationParameterBase> confPrmList = new List<ConfigurationParameterBase>();
            var confPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IS_LOGIN_CREDENTIAL);
            confPrmList.Add(confPrm);
            // 4822 = isPasswordProtect
            string req = $"http://{url}/login.asp/goform/getConfData?cID=-2&rqCnt=1&a0=4822";
            var resAndStatus = SendReq(req, timeout);
            var status = resAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var resAndStatus2 = G4JsonUtils.ParseConfigurations(resAndStatus.Item1, confPrmList, _jsonMap);

                return resAndStatus2;
            }

            return new Tuple<ConfigurationParameterAndValueContainer, PQZStatus>(null, status);
        }

        /// <summary>
        /// Wraps the synchronous SendResponse in Task.Run, because SendReq blocks on .Result for
        /// each HTTP call; every argument is passed through unchanged.
        /// </summary>
        public override async Task<Tuple<FENROBEXResponse, PQZStatus>> SendRequestResponseAsync(FENROBEXRequest request,
            TimeSpan timeout,
            GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary, bool isUseMapping = true)
        {
            Tuple<FENROBEXResponse, PQZStatus> result = await
                Task.Run(() => SendResponse(request, timeout, connectionType, isUseMapping));
            return result;
        }

        /// <summary>
        /// Processes the request's records in order against the device. Each branch sends one or
        /// more HTTP requests, parses the replies with G4JsonUtils and appends result records when
        /// a step succeeds, with ErrorRecords added for denials. The shared status variable is
        /// overwritten by every step, so the returned status reflects the last step run, not the
        /// worst one. A transport failure on a set-configuration item, or a permission-denied
        /// reply, returns at once with the records gathered so far.
        /// </summary>
        public override Tuple<FENROBEXResponse, PQZStatus> SendResponse(FENROBEXRequest request, TimeSpan timeout,
            GatewayConnectionTypeEnum connectionType = GatewayConnectionTypeEnum.Binary, bool isUseMapping = true)
        {
            PQZStatus status = PQZStatus.OK;
            FENROBEXResponse response = new FENROBEXResponse();
            Tuple<string, PQZStatus> reqRes = null;
            // Filled by ParseSetConfigurationResponse through ref and used to build resumeStep. It
            // is declared outside the record loop, so its value carries over between items and
            // records until the parser writes it again.
            int errorId = 0;
            foreach (var record in request.GetRecords())
            {
                var recType = record.RecordType;
                switch (recType)
                {
                    case RecordType.GetInstantData:
                        var instDataRec = record as GetInstantDataRecord;
                        Dictionary<JsonParameterType, List<MeasurementParameterBase>>
                            dic = new Dictionary<JsonParameterType, List<MeasurementParameterBase>>();
                        // Parameters of one record are grouped by the JSON type parsed from their
                        // GroupCode, so each type costs one HTTP request; two Common parameters
                        // and one Phasor parameter make two groups and two requests.
                        foreach (var prm in instDataRec.Parameters)
                        {
                            var prmType = G4JsonUtils.ParseType(prm.GroupCode);
                            List<MeasurementParameterBase> prms;
                            if (!dic.TryGetValue(prmType, out prms))
                            {
                                prms = new List<MeasurementParameterBase>();
                                dic[prmType] = prms;
                            }

                            prms.Add(prm);
                        }

                        // Each group is sent and parsed on its own. A failed group adds no record
                        // but overwrites status, and a later successful group sets it back to OK,
                        // so the final status tells only about the last group processed.
                        foreach (var keyVal in dic)
                        {
                            switch (keyVal.Key)
                            {
                                case JsonParameterType.Common:
                                    string equRMSVMTran =
                                        G4JsonUtils.CreateCommonRequest(URL, Cid, Unid, keyVal.Value, _jsonMap);
                                    reqRes = SendReq(equRMSVMTran, timeout);
                                    status = reqRes.Item2;

                                    if (status == PQZStatus.OK)
                                    {
                                        var resRecord = G4JsonUtils.ProcessCommonResponse(reqRes.Item1, keyVal.Value, _jsonMap);
                                        response.AddRecord(resRecord);
                                    }

                                    break;

                                case JsonParameterType.VoltageCurrentHarmonics:
                                    var voltageHarRequest =
                                        G4JsonUtils.CreateVoltageHarmonicsRequest(URL, Cid, Unid, keyVal.Value, _jsonMap);
                                    reqRes = SendReq(voltageHarRequest, timeout);
                                    status = reqRes.Item2;
                                    if (status == PQZStatus.OK)
                                    {
                                        response.AddRecord(
                                            G4JsonUtils.ProcessVoltageCurrentHarmonics(reqRes.Item1, keyVal.Value,
                                                _jsonMap));
                                    }

                                    break;

                                case JsonParameterType.PowerHarmonics:
                                    // The power-harmonics and phasor builders take the parameter
                                    // list and the map before URL, Cid and Unid, unlike the Common
                                    // and voltage/current builders.
                                    var powerHarReq = G4JsonUtils.CreatePWRHarmonicsRequest(keyVal.Value, _jsonMap, URL, Cid, Unid);
                                    reqRes = SendReq(powerHarReq, timeout);
                                    status = reqRes.Item2;
                                    if (status == PQZStatus.OK)
                                    {
                                        response.AddRecord(G4JsonUtils.ProcessPowerHarmonics(reqRes.Item1, keyVal.Value, _jsonMap));
                                    }

                                    break;

                                case JsonParameterType.Phasor:
                                    string phasorReq =
                                        G4JsonUtils.CreatePhasorRequest(keyVal.Value, _jsonMap, URL, Cid, Unid);
                                    reqRes = SendReq(phasorReq, timeout);
                                    status = reqRes.Item2;
                                    // An empty or null body is reported as
                                    // DEVICE_CONNECTION_REQ_ERROR_NO_DATA, so ProcessPhasors never
                                    // receives one. SendReq returns a null body with every failing
                                    // status, so this also replaces a transport failure: a (null,
                                    // DEVICE_CONNECTION_REQ_TIMEOUT) result ends up as NO_DATA.
                                    if (string.IsNullOrEmpty(reqRes.Item1))
                                    {
                                        status = PQZStatus.DEVICE_CONNECTION_REQ_ERROR_NO_DATA;
                                    }

                                    if (status == PQZStatus.OK)
                                    {
                                        response.AddRecord(G4JsonUtils.ProcessPhasors(reqRes.Item1, keyVal.Value,
                                            _jsonMap));
                                    }

                                    break;

                                // Any other type, Waveform included, is skipped here with no
                                // record and no change of status.
                                default:
                                    break;
                            }
                        }

                        break;

                    case RecordType.GetBaseData:
                        var getBaseDataRec = record as GetBaseDataRecord;
                        // Start and end times are converted once per record and handed to
                        // ProcessWaveformResponse together with the reply.
                        var stDt = new PQZDateTime(getBaseDataRec.StartTime);
                        var endDt = new PQZDateTime(getBaseDataRec.EndTime);
                        Dictionary<JsonParameterType, List<MeasurementParameterBase>>
                            waveformParamToCreateOneRequestDic = new Dictionary<JsonParameterType,
                                List<MeasurementParameterBase>>();
                        // Same grouping as for instant data; only the Waveform group is requested
                        // below.
                        foreach (var prm in getBaseDataRec.Parameters)
                        {
                            var prmType = G4JsonUtils.ParseType(prm.GroupCode);
                            List<MeasurementParameterBase> prms;
                            if (!waveformParamToCreateOneRequestDic.TryGetValue(prmType, out prms))
                            {
                                prms = new List<MeasurementParameterBase>();
                                waveformParamToCreateOneRequestDic[prmType] = prms;
                            }

                            prms.Add(prm);
                        }

                        foreach (var partOfWaveformPrms in waveformParamToCreateOneRequestDic)
                        {
                            switch (partOfWaveformPrms.Key)
                            {
                                case JsonParameterType.Waveform:
                                    // The channel-to-data-source mapping is built once, and the
                                    // same object goes to both CreateWaveformRequest and
                                    // ProcessWaveformResponse, so building the request and parsing
                                    // the reply share one mapping.
                                    var pqzChToJsonDataSource =
                                        G4JsonUtils.CreateMappingFromPQSCADAToJson(partOfWaveformPrms.Value, _jsonMap);
                                    string waveformRequest =
                                        G4JsonUtils.CreateWaveformRequest(partOfWaveformPrms.Value,
                                            URL, Cid, Unid, pqzChToJsonDataSource);
                                    reqRes = SendReq(waveformRequest, timeout);
                                    status = reqRes.Item2;
                                    // Same empty-body rule as for phasors, so a null body with a
                                    // failing transport status also becomes NO_DATA.
                                    if (string.IsNullOrEmpty(reqRes.Item1))
                                    {
                                        status = PQZStatus.DEVICE_CONNECTION_REQ_ERROR_NO_DATA;
                                    }

                                    if (status == PQZStatus.OK)
                                    {
                                        response.AddRecord(G4JsonUtils.ProcessWaveformResponse(
                                            stDt, endDt, reqRes.Item1, partOfWaveformPrms.Value, pqzChToJsonDataSource));
                                    }

                                    break;

                                // Groups of any type other than Waveform are ignored for base-data
                                // records.
                                default:
                                    break;
                            }
                        }

                        break;

                    //=========================================================================
                    //Begin Set Configuration request processing
                    //=========================================================================
                    case RecordType.SetInstantConfiguration:
                        // All items of this record share one container, wrapped up front in a
                        // single InstantConfigurationRecord. The record is appended to the
                        // response only after every item has been tried, so an early return leaves
                        // it out.
                        var setInstantConfigurationRecord = record as SetInstantConfigurationRecord;
                        var setConfAndValContainer = new ConfigurationParameterAndValueContainer();
                        var setConfsInstRec = new InstantConfigurationRecord(null, setConfAndValContainer);
                        foreach (var confAndVal in setInstantConfigurationRecord.ConfigurationParameters)
                        {
                            var conf = confAndVal.ConfigurationParameter;
                            var val = confAndVal.ConfigurationValue;
                            // Built once per item; each retry resends either this base request or
                            // the base request plus one resumeStep suffix, and suffixes never pile
                            // up.
                            string setConfRequest = G4JsonUtils.CreateSetConfigurationRequest(URL, Cid, Unid, conf, val, _jsonMap);
                            string curSetConfRequest = setConfRequest;
                            PQZStatus setConfStatus = PQZStatus.OK;
                            int attempt = 0;
                            // Example: the first reply is DEVICE_SESSION_IS_RECOVERED with errorId
                            // 2, so the second send is setConfRequest plus "&resumeStep=3"; if
                            // that reply is OK, the item is added with OK and the loop breaks
                            // after two attempts. If all six replies are
                            // DEVICE_SESSION_IS_RECOVERED, attempt reaches 6 and the item never
                            // enters the container.
                            for (; attempt < NUMBER_OF_RETRANSMISSION_AFTER_ERR_ID; attempt++)
                            {
                                reqRes = SendReq(curSetConfRequest, timeout);
                                // A transport failure on any item ends the whole request at once
                                // with that status; items already set for this record go
                                // unreported, because setConfsInstRec has not been appended yet.
                                if (reqRes.Item2 != PQZStatus.OK)
                                {
                                    return new Tuple<FENROBEXResponse, PQZStatus>(response, reqRes.Item2);
                                }

                                setConfStatus = G4JsonUtils.ParseSetConfigurationResponse(reqRes.Item1, _jsonMap, ref errorId);
                                // Permission denied also ends the request. The status returned is
                                // reqRes.Item2, which is OK at this point because the transport
                                // check above passed, so the denial shows only through the
                                // ErrorRecord.
                                if (setConfStatus == PQZStatus.DEVICE_PERMISSION_DENIED)
                                {
                                    // errors are reflected to user
                                    var errRec = new ErrorRecord(null, setConfStatus);
                                    response.AddRecord(errRec);
                                    return new Tuple<FENROBEXResponse, PQZStatus>(response, reqRes.Item2);
                                }

                                // in this case the device will recover from the session, the operation is resumed from the next step
                                if (setConfStatus == PQZStatus.DEVICE_SESSION_IS_RECOVERED)
                                {
                                    curSetConfRequest = setConfRequest + "&resumeStep=" + (errorId + 1).ToString();
                                    continue;
                                }

                                // Any other non-OK result is not retried: it becomes the overall
                                // status, the item is stored with that status, and the loop
                                // breaks.
                                if (setConfStatus != PQZStatus.OK)
                                {
                                    status = setConfStatus;
                                }

                                setConfAndValContainer.Add(conf, val, setConfStatus);
                                break;
                            }

                            // Holds a non-OK status here only when every attempt was answered with
                            // DEVICE_SESSION_IS_RECOVERED, which then becomes the overall status.
                            if (attempt == NUMBER_OF_RETRANSMISSION_AFTER_ERR_ID && setConfStatus != PQZStatus.OK)
                            {
                                status = setConfStatus;
                            }
                        }

                        response.AddRecord(setConfsInstRec);
                        break;
                    case RecordType.GetInstantConfiguration:
                        var getInstantConfigurationRecord = record as GetInstantConfigurationRecord;
                        // All requested parameters go out in one request. The parse status then
                        // replaces the transport status, and the record is added only when both
                        // are OK.
                        string getConfsReq = G4JsonUtils.CreateConfigurationRequest(URL, Cid, Unid,
                            getInstantConfigurationRecord.RequestedParameters, _jsonMap);
                        reqRes = SendReq(getConfsReq, timeout);
                        status = reqRes.Item2;
                        if (status == PQZStatus.OK)
                        {
                            var response2 = reqRes.Item1;
                            var confsRes =
                                G4JsonUtils.ParseConfigurations(response2,
                                    getInstantConfigurationRecord.RequestedParameters, _jsonMap);
                            status = confsRes.Item2;
                            if (status == PQZStatus.OK)
                            {
                                var instRecord = new InstantConfigurationRecord(Guid.Empty, confsRes.Item1);
                                response.AddRecord(instRecord);
                            }
                        }

                        break;

                    //=========================================================================
                    //End Set Configuration request processing
                    //=========================================================================

                    //=========================================================================
                    //Begin Operation request processing
                    //=========================================================================
                    case RecordType.OperationRequest:
                        var operationReqRecord = record as OperationRequestRecord;
                        bool isAdminCredentials;
                        // Operation types not listed below fall to the default and add nothing.
                        switch (operationReqRecord.OperationType)
                        {
                            //Login
                            case OperationType.OPEN_SESSION:
                                string username;
                                operationReqRecord.OperationConfiguration
                                    .TryGetConfigurationValue(StandardConfigurationEnum.STD_USER_NAME, out username);
                                string password;
                                operationReqRecord.OperationConfiguration
                                    .TryGetConfigurationValue(StandardConfigurationEnum.STD_PASSWORD, out password);
                                byte isAdminCredentialsbyte;
                                operationReqRecord.OperationConfiguration
                                    .TryGetConfigurationValue(StandardConfigurationEnum.IS_ADMIN_CREDENTIAL, out isAdminCredentialsbyte);
                                // Only the byte value 1 marks admin credentials; any other value
                                // selects the regular pair in UpdateCredentials.
                                isAdminCredentials = isAdminCredentialsbyte == 1;
                                // Both values are percent-escaped so reserved characters stay
                                // inside their own query field; a password a&b=c is sent as
                                // a%26b%3Dc, and a null value is sent as an empty field.
                                string loginReq =
                                    $"http://{URL}/goform/signIn?g4pwd={Uri.EscapeDataString(password ?? string.Empty)}&lang=0&lite=0&g4username={Uri.EscapeDataString(username ?? string.Empty)}";
                                reqRes = SendReq(loginReq, timeout);
                                status = reqRes.Item2;
                                if (status == PQZStatus.OK)
                                {
                                    var loginResult = reqRes.Item1;
                                    string tmpCid = string.Empty;
                                    string tmpUnId = string.Empty;
                                    int error = 0;
                                    string msg = string.Empty;

                                    // Fills the temporary ids and a numeric error code, which
                                    // ParseReturnCode then turns into a status.
                                    G4JsonUtils.ParseLoginRequest(loginResult, ref tmpCid, ref tmpUnId, ref error, ref msg);

                                    var returnedStatus = G4JsonUtils.ParseReturnCode(error);
                                    // Only an accepted login stores the new ids and credentials.
                                    // Cid and Unid stay untouched until ExtractSessionID runs, so
                                    // later requests keep the old session until then.
                                    if (returnedStatus == PQZStatus.OK)
                                    {
                                        TmpCid = tmpCid;
                                        TmpUnid = tmpUnId;
                                        UpdateCredentials(username, password, isAdminCredentials);
                                    }

                                    // The login outcome travels in this record while status keeps
                                    // the HTTP result, so a rejected login still returns OK
                                    // overall, with a non-OK status inside the record.
                                    response.AddRecord(new OperationResponseRecord(null, OperationType.OPEN_SESSION,
                                        returnedStatus, null));
                                }

                                break;

                            //Logout
                            case OperationType.CLOSE_SESSION:
                                // Uses the current Cid and Unid. status still takes the HTTP
                                // result, so the overall status can be non-OK while the record
                                // below says OK.
                                string logoutReq = $"http://{URL}/goform/logoutClient?cID={Cid}&unID={Unid}";
                                reqRes = SendReq(logoutReq, timeout);
                                status = reqRes.Item2;
                                // Ignore the status of closing session
                                response.AddRecord(new OperationResponseRecord(null, OperationType.CLOSE_SESSION,
                                    PQZStatus.OK, null));

                                break;

                            //Reboot
                            case OperationType.REBOOT:
                                // Uses a fixed 4-second timeout instead of the caller's. SendReq
                                // turns any exception on a URL containing resetParam into OK with
                                // a null body, so a failed call still counts as sent, and
                                // ParseRebootResponse then receives null.
                                string req = $"http://{URL}/goform/resetParam?cID={Cid}&unID={Unid}&param=4221&val=0";
                                reqRes = SendReq(req, TimeSpan.FromSeconds(4));
                                status = reqRes.Item2;
                                if (status == PQZStatus.OK)
                                {
                                    var parsingStatus = G4JsonUtils.ParseRebootResponse(reqRes.Item1);
                                    // A denial returns at once with the ErrorRecord, while the
                                    // status returned is the HTTP OK.
                                    if (parsingStatus == PQZStatus.DEVICE_PERMISSION_DENIED)
                                    {
                                        // errors are reflected to user
                                        var errRec = new ErrorRecord(null, parsingStatus);
                                        response.AddRecord(errRec);
                                        // no data is written to client
                                        return new Tuple<FENROBEXResponse, PQZStatus>(response, status);
                                    }
                                    else
                                    {
                                        response.AddRecord(new OperationResponseRecord(null, OperationType.REBOOT,
                                            PQZStatus.OK, null));
                                    }
                                }

                                break;

                            //GetDateTime
                            case OperationType.GET_DATE_TIME:
                                // Reads only the DateTime parameter; a failing send or parse
                                // breaks out with that status and adds no record.
                                var confPrmDate =
                                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                                        .DateTime);
                                string getTimeRequest =
                                    G4JsonUtils.CreateGetDateRequest(URL, Cid, Unid, confPrmDate, _jsonMap);
                                reqRes = SendReq(getTimeRequest, timeout);
                                status = reqRes.Item2;
                                if (status != PQZStatus.OK)
                                {
                                    break;
                                }

                                var timeReqRes = reqRes.Item1;
                                // A one-element set tells ParseConfigurations which parameter to
                                // extract from the reply.
                                var confPrmSet = new HashSet<ConfigurationParameterBase>() { confPrmDate };
                                var parseDateRestmp =
                                    G4JsonUtils.ParseConfigurations(timeReqRes, confPrmSet, _jsonMap);
                                status = parseDateRestmp.Item2;
                                if (status != PQZStatus.OK)
                                {
                                    break;
                                }

                                var getDateTimeOpRec = new OperationResponseRecord(Guid.Empty, OperationType.GET_DATE_TIME,
                                    parseDateRestmp.Item1);
                                response.AddRecord(getDateTimeOpRec);
                                break;

                            //SetDateTime
                            case OperationType.SET_DATE_TIME:
                                // The same object as operationReqRecord, cast a second time.
                                var setTimeOpRecord = record as OperationRequestRecord;
                                var confPrm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DateTime);
                                // The new time comes from the request's DateTime entry and is
                                // passed to CreatSetDateRequest.
                                setTimeOpRecord.OperationConfiguration.TryGetConfigurationValue(confPrm, out PQZDateTime dt);
                                string setTimeRequest = G4JsonUtils.CreatSetDateRequest(URL, Cid,
                                    Unid, dt, _jsonMap);
                                reqRes = SendReq(setTimeRequest, timeout);
                                status = reqRes.Item2;
                                if (status != PQZStatus.OK)
                                {
                                    break;
                                }

                                var timeReqRes1 = reqRes.Item1;
                                // The parse returns the resulting configuration and a status.
                                // Apart from permission denied, the record is added whatever that
                                // status is, and the status becomes the overall one.
                                var dtRecord = G4JsonUtils.ParseDateTimeResponse(timeReqRes1, confPrm, _jsonMap);
                                if (dtRecord.Item2 == PQZStatus.DEVICE_PERMISSION_DENIED)
                                {
                                    // errors are reflected to user
                                    var errRec = new ErrorRecord(null, dtRecord.Item2);
                                    response.AddRecord(errRec);
                                    // no data is written to client
                                    return new Tuple<FENROBEXResponse, PQZStatus>(response, status);
                                }

                                status = dtRecord.Item2;
                                var setDateTimeOpRec =
                                    new OperationResponseRecord(Guid.Empty, OperationType.SET_DATE_TIME, dtRecord.Item1);
                                response.AddRecord(setDateTimeOpRec);
                                break;
                            case OperationType.SET_CLAMP_SIMULATION_BEHAVIOR:
                                int clampChNum;
                                int set1CtrlBehavior;
                                int set2CtrlBehavior;
                                CustomConfiguration behaviorConfPrm1;
                                CustomConfiguration behaviorConfPrm2;
                                // The requested channel value picks the clamp index sent to the
                                // device and the pair of behavior parameters read from the
                                // request: 5 gives index 0 with CH1 and CH2, 6 gives index 1 with
                                // CH3 and CH4, and so on up to 9, which gives index 4 with CH9 and
                                // CH10.
                                operationReqRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CHANNEL, out clampChNum);
                                switch (clampChNum)
                                {
                                    case 5:
                                        clampChNum = 0;
                                        behaviorConfPrm1 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH1, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm1, out set1CtrlBehavior);
                                        behaviorConfPrm2 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH2, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm2, out set2CtrlBehavior);
                                        break;
                                    case 6:
                                        clampChNum = 1;
                                        behaviorConfPrm1 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH3, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm1, out set1CtrlBehavior);
                                        behaviorConfPrm2 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH4, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm2, out set2CtrlBehavior);
                                        break;
                                    case 7:
                                        clampChNum = 2;
                                        behaviorConfPrm1 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH5, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm1, out set1CtrlBehavior);
                                        behaviorConfPrm2 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH6, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm2, out set2CtrlBehavior);
                                        break;
                                    case 8:
                                        clampChNum = 3;
                                        behaviorConfPrm1 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH7, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm1, out set1CtrlBehavior);
                                        behaviorConfPrm2 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH8, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm2, out set2CtrlBehavior);
                                        break;
                                    case 9:
                                        clampChNum = 4;
                                        behaviorConfPrm1 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH9, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm1, out set1CtrlBehavior);
                                        behaviorConfPrm2 = new CustomConfiguration(CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH10, FENROBEXType.FENROBEX_INT);
                                        operationReqRecord.OperationConfiguration.TryGetConfigurationValue(behaviorConfPrm2, out set2CtrlBehavior);
                                        break;
                                    default:
                                        // Any other channel value sends index 0 with both
                                        // behaviors set to -1.
                                        clampChNum = 0;
                                        set1CtrlBehavior = -1;
                                        set2CtrlBehavior = -1;
                                        break;
                                }

                                string setClampBehavior = G4JsonUtils.CreateSetClampSimulationBehaviorRequest(URL, Cid, Unid, clampChNum, set2CtrlBehavior, set1CtrlBehavior);
                                reqRes = SendReq(setClampBehavior, timeout);
                                // The device's answer is parsed only when the transport succeeded;
                                // otherwise the transport status stands.
                                if (reqRes.Item2 == PQZStatus.OK)
                                {
                                    status = G4JsonUtils.ParseSetClampBehaviorResponse(reqRes.Item1);
                                }
                                else
                                {
                                    status = reqRes.Item2;
                                }
                                // A denial returns with the ErrorRecord; any other status, OK or
                                // not, is carried inside the OperationResponseRecord added below.
                                if (status == PQZStatus.DEVICE_PERMISSION_DENIED)
                                {
                                    // errors are reflected to user
                                    var errRec = new ErrorRecord(null, status);
                                    response.AddRecord(errRec);
                                    // no data is written to client
                                    return new Tuple<FENROBEXResponse, PQZStatus>(response, status);
                                }
                                var successRes = new OperationResponseRecord(Guid.Empty, OperationType.SET_CLAMP_SIMULATION_BEHAVIOR, status, null);
                                response.AddRecord(successRes);
                                break;
                            //Get Clamps info
                            case OperationType.GET_CLAMPS_INFO:
                                int selectCh;
                                // A channel of -1 asks for every clamp; any other value keeps only
                                // the clamp whose gateway channel equals it.
                                operationReqRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CHANNEL, out selectCh);
                                string getClampInfoReq = G4JsonUtils.CreateClampRequest(URL, Cid, Unid);

                                reqRes = SendReq(getClampInfoReq, timeout);
                                status = reqRes.Item2;
                                if (status == PQZStatus.OK)
                                {
                                    var response2 = reqRes.Item1;
                                    var clampRes = G4JsonUtils.ParseClampsInfo(response2);
                                    status = clampRes.Item2;
                                    if (status == PQZStatus.OK)
                                    {
                                        var clampInfo = clampRes.Item1;
                                        // These five lists are indexed by clamp id minus one, so
                                        // position 0 belongs to clamp 1. Clamp 1 uses
                                        // CLAMP_SIM_BEHAVIOR_CH1 and CH2 plus
                                        // IS_CLAMP_SIM_ENABLED_CH1, SENSOR_TYPE_CH1 and
                                        // OPSIMULATIONRNG_CH1, while clamp 3 uses
                                        // CLAMP_SIM_BEHAVIOR_CH5 and CH6 plus the CH3 entries of
                                        // the other lists.
                                        List<CustomConfigurationEnum> clampTypes = new List<CustomConfigurationEnum>() { CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH1, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH3, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH5, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH7, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH9 };
                                        List<CustomConfigurationEnum> simGainModes = new List<CustomConfigurationEnum>() { CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH2, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH4, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH6, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH8, CustomConfigurationEnum.CLAMP_SIM_BEHAVIOR_CH10 };
                                        List<CustomConfigurationEnum> simStatus = new List<CustomConfigurationEnum>() { CustomConfigurationEnum.IS_CLAMP_SIM_ENABLED_CH1, CustomConfigurationEnum.IS_CLAMP_SIM_ENABLED_CH2, CustomConfigurationEnum.IS_CLAMP_SIM_ENABLED_CH3, CustomConfigurationEnum.IS_CLAMP_SIM_ENABLED_CH4, CustomConfigurationEnum.IS_CLAMP_SIM_ENABLED_CH5 };
                                        List<CustomConfigurationEnum> sensorType = new List<CustomConfigurationEnum>() { CustomConfigurationEnum.SENSOR_TYPE_CH1, CustomConfigurationEnum.SENSOR_TYPE_CH2, CustomConfigurationEnum.SENSOR_TYPE_CH3, CustomConfigurationEnum.SENSOR_TYPE_CH4, CustomConfigurationEnum.SENSOR_TYPE_CH5 };
                                        List<CustomConfigurationEnum> outPutV_mV = new List<CustomConfigurationEnum>() { CustomConfigurationEnum.OPSIMULATIONRNG_CH1, CustomConfigurationEnum.OPSIMULATIONRNG_CH2, CustomConfigurationEnum.OPSIMULATIONRNG_CH3, CustomConfigurationEnum.OPSIMULATIONRNG_CH4, CustomConfigurationEnum.OPSIMULATIONRNG_CH5 };
                                        var confsVal = new ConfigurationParameterAndValueContainer();
                                        foreach (var c_ch in clampInfo)
                                        {
                                            var clampId = c_ch.Key;
                                            ClampInfo clampInfoJson = c_ch.Value;
                                            // Ids outside 1 to 5 map to NONE and are skipped,
                                            // which keeps clampIndex within 0 to 4 for the lists
                                            // above.
                                            int g4Ch = FromJSONClmapChToPQZGatewayCh((int)clampId);
                                            int clampIndex = (int)clampId - 1;
                                            if (g4Ch != (int)GatewayChannel.NONE)
                                            {
                                                // Device returns info for all clamps. We need only 1.
                                                if (selectCh != -1 && selectCh != g4Ch)
                                                {
                                                    continue;
                                                }
                                                // Create config from received from device data.
                                                var confPrm1 = new CustomConfiguration(clampTypes[clampIndex], FENROBEXType.FENROBEX_INT);
                                                var confPrm2 = new CustomConfiguration(simGainModes[clampIndex], FENROBEXType.FENROBEX_INT);
                                                var confPrm3 = new CustomConfiguration(simStatus[clampIndex], FENROBEXType.FENROBEX_DOUBLE);
                                                var confPrm4 = new CustomConfiguration(sensorType[clampIndex], FENROBEXType.FENROBEX_INT_ARRAY);
                                                var confPrm5 = new CustomConfiguration(outPutV_mV[clampIndex], FENROBEXType.FENROBEX_DOUBLE_ARRAY);
                                                // Array values reach GetConfAndVal as '#'-joined
                                                // text; behaviors 1, 3 and 4 become "1#3#4", and
                                                // ranges 1, 10 and 100 become "1#10#100".
                                                var stringOfSimBehaviors = string.Join("#", clampInfoJson.OptionalSimulationBehavior.Cast<int>());
                                                var optionalSimBehaviors = GetConfAndVal(confPrm4, stringOfSimBehaviors);
                                                var stringOfOptionalRNG = string.Join("#", clampInfoJson.OptionalRange.Cast<double>());
                                                var optionalRNG = GetConfAndVal(confPrm5, stringOfOptionalRNG);
                                                // get index of the selected value
                                                int selectedRNG = 0;
                                                // Finds where SelectedRange sits in OptionalRange by
                                                // equality; if the value occurs more than once the
                                                // last position wins, and if it is absent the index
                                                // stays 0.
                                                for (int i = 0; i < clampInfoJson.OptionalRange.Count; i++)
                                                {
                                                    if (clampInfoJson.SelectedRange == clampInfoJson.OptionalRange[i])
                                                    {
                                                        selectedRNG = i;
                                                    }
                                                }
                                                //selected RNG is filled in accroding to required format i. e. power of 2.
                                                if (0 != selectedRNG)
                                                {
                                                    selectedRNG = (int)Math.Pow(2, selectedRNG);
                                                }
                                                else
                                                {
                                                    selectedRNG = -1;
                                                }
                                                var simulationRange = GetConfAndVal(confPrm3, selectedRNG.ToString());
                                                var sensorsTypes = GetConfAndVal(confPrm1, ((int)clampInfoJson.Type).ToString());
                                                var selectedSensorSimState = GetConfAndVal(confPrm2, ((int)clampInfoJson.SelectedSimulationBehavior).ToString());
                                                // Five entries are added for each kept clamp, in
                                                // this order, and all clamps share one container.
                                                AddConfAndValToContainer(confsVal, sensorsTypes);
                                                AddConfAndValToContainer(confsVal, selectedSensorSimState);
                                                AddConfAndValToContainer(confsVal, simulationRange);
                                                AddConfAndValToContainer(confsVal, optionalSimBehaviors);
                                                AddConfAndValToContainer(confsVal, optionalRNG);
                                            }
                                        }

                                        // The record is added even when no clamp matched selectCh,
                                        // in which case it carries an empty container.
                                        OperationResponseRecord cliampRecord = new OperationResponseRecord(Guid.Empty, OperationType.GET_CLAMPS_INFO, confsVal);
                                        response.AddRecord(cliampRecord);
                                    }
                                }
                                break;
                            default:
                                break;
                        }

                        break;

                    // Record types other than those above are ignored without changing status.
                    default:
                        break;
                    //=========================================================================
                    //End Operation request processing
                    //=========================================================================
                }
            }

            // A request with no records returns OK with an empty response, since status starts as
            // OK.
            return new Tuple<FENROBEXResponse, PQZStatus>(response, status);
        }

        /// <summary>
        /// Performs one blocking HTTP GET and returns the body with OK, or null with a status
        /// derived from the failure. A new HttpClient is created and disposed on each call, with
        /// the caller's timeout. The .Result calls wrap failures in AggregateException, which is
        /// why the handlers below search inner exceptions instead of matching the top-level type.
        /// </summary>
        private static Tuple<string, PQZStatus> SendReq(string req, TimeSpan timeout)
        {
            string serverResponse;
            PQZStatus returnedStatus;
            try
            {
                using
                (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    // ServicePointManager settings are static, so this assignment applies to the
                    // whole process, not just to this client.
                    System.Net.ServicePointManager.Expect100Continue = false;
                    client.Timeout = timeout;

                    using (var response = client.GetAsync(req).Result)
                    {
                        // Non-success HTTP codes are mapped by FromHttpResponseToPQZStatus and
                        // returned with a null body.
                        if (null == response || false == response.IsSuccessStatusCode)
                        {
                            returnedStatus = FromHttpResponseToPQZStatus(response);
                            return new Tuple<string, PQZStatus>(null, returnedStatus);
                        }

                        System.Net.Http.HttpContent content = response.Content;
                        using (content)
                        {
                            serverResponse = content.ReadAsStringAsync().Result;
                            return new Tuple<string, PQZStatus>(serverResponse, PQZStatus.OK);
                        }
                    }
                }
            }
            catch (Exception exc) when (!req.Contains("resetParam")
                && (null != FindWebException(exc) || exc.InnerException is TaskCanceledException))
            {
                // Only URLs without resetParam reach here, and only when the chain holds a
                // WebException or the immediate inner exception is a TaskCanceledException, which
                // is how HttpClient reports a timeout. With no WebException found, or with one of
                // status Timeout, the result is DEVICE_CONNECTION_REQ_TIMEOUT.
                var webExc = FindWebException(exc);
                if (null == webExc || webExc.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    return new Tuple<string, PQZStatus>(null, PQZStatus.DEVICE_CONNECTION_REQ_TIMEOUT);
                }
                else if (webExc.Status == System.Net.WebExceptionStatus.ConnectFailure)
                {
                    // A connect failure whose inner message contains "Network" is reported as
                    // NETWORK_UNAVAILABLE, and any other connect failure as DeviceUnreachable.
                    if (webExc.InnerException.Message.Contains("Network"))
                    {
                        return new Tuple<string, PQZStatus>(null, PQZStatus.NETWORK_UNAVAILABLE);
                    }
                    return new Tuple<string, PQZStatus>(null, PQZStatus.DeviceUnreachable);
                }
                else if (webExc.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
                {
                    // A name-lookup failure is split by the app's own connectivity check: offline
                    // gives NETWORK_UNAVAILABLE, online gives NETWORK_DNS_UNAVAILABLE.
                    if (FENROBEXApplication.IsOnline() == false)
                    {
                        return new Tuple<string, PQZStatus>(null, PQZStatus.NETWORK_UNAVAILABLE);
                    }
                    return new Tuple<string, PQZStatus>(null, PQZStatus.NETWORK_DNS_UNAVAILABLE);
                }

                // Other WebException statuses fall back to DeviceUnreachable.
                return new Tuple<string, PQZStatus>(null, PQZStatus.DeviceUnreachable);
            }
            catch (Exception)
            {
                // Receives every exception the filter above rejected. For a resetParam URL any
                // failure counts as OK with a null body; other URLs fall through to the final
                // return.
                if (req.Contains("resetParam"))
                {
                    return new Tuple<string, PQZStatus>(null, PQZStatus.OK);
                }
            }

            // Reached only from the general catch for URLs without resetParam, so any unclassified
            // exception yields UNABLE_TO_STORE_FILE with a null body.
            return new Tuple<string, PQZStatus>(null, PQZStatus.UNABLE_TO_STORE_FILE);
        }

        /// <summary>
        /// Walks the InnerException chain, starting from exc itself, and returns the first
        /// WebException. For an AggregateException wrapping an HttpRequestException that wraps a
        /// WebException it returns the third link, and it returns null when the chain holds none.
        /// </summary>
        private static System.Net.WebException FindWebException(Exception exc)
        {
            for (var e = exc; e != null; e = e.InnerException)
            {
                if (e is System.Net.WebException webExc)
                {
                    return webExc;
                }
            }

            return null;
        }

        /// <summary>
        /// Sends a CLOSE_SESSION request through the async path when both ids are present. That
        /// branch reports OK whatever the device answered, so after any completed send the state
        /// becomes UserLogout and the ids are cleared. An exception skips those steps and leaves
        /// the ids in place.
        /// </summary>
        public override async Task CloseSession()
        {
            if ((null == Cid) || (null == Unid))
            {
                return;
            }

            try
            {
                var operationReqRec =
                    new OperationRequestRecord(null, OperationType.CLOSE_SESSION, null);
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                request.AddRecord(operationReqRec);
                var t = await SendRequestResponseAsync(request, FENROBEXApplication.Instance.CLOSE_SESSION_TIMEOUT);
                ConnectionState = FENROBEXConnectionState.UserLogout;
                Cid = null;
                Unid = null;
            }
            catch (Exception e)
            {
                //Intentionally do nothing
            }
        }
        
        /// <summary>
        /// Completes at once without sending anything.
        /// </summary>
        public override async Task ClosePreviousSession() { }

        /// <summary>
        /// Ignores the record and copies the ids saved by the last accepted login; called before
        /// any accepted login, it copies null.
        /// </summary>
        protected override void ExtractSessionID(OperationResponseRecord operationResponseRecord)
        {
            Cid = TmpCid;
            Unid = TmpUnid;
        }

        /// <summary>
        /// Retries a request after logging in with the admin credentials. With no admin password it
        /// reports DEVICE_PERMISSION_DENIED, and with a null URL it returns the original result
        /// untouched. Otherwise it sends an OPEN_SESSION request synchronously; on an accepted
        /// login it adopts the new session ids and replays the original request with its own
        /// timeout. Lost or expired sessions map to DEVICE_SESSION_RECOVERY_FAILED.
        /// </summary>
        public override Tuple<FENROBEXResponse, PQZStatus> HandleReconnectionWithAdminCredntials(FENROBEXRequest request,
            TimeSpan timeout, Tuple<FENROBEXResponse, PQZStatus> originalResToStatus)
        {
            var ip = URL;
            if (string.IsNullOrEmpty(AdminPassword))
            {
                return new Tuple<FENROBEXResponse, PQZStatus>(null,
                    PQZStatus.DEVICE_PERMISSION_DENIED);
            }
            string un = AdminUserName;
            string pw = AdminPassword;
            if (null != ip)
            {
                var openSessionReq = CreateOpenSessionRequest(un, pw, true);
                var openSessionRes = this
                    .SendResponse(openSessionReq, FENROBEXApplication.Instance.OPEN_SESSION_TIMEOUT,
                        GatewayConnectionTypeEnum.Binary, true);
                // A transport failure of the login is returned as it is, records included.
                if (openSessionRes.Item2 != PQZStatus.OK)
                {
                    return openSessionRes;
                }

                var resLogin = openSessionRes.Item1;
                // Only the first record is examined. It leads to the error branch or the success
                // branch, and any other record type ends in UNABLE_TO_PARSE_RESPONSE.
                var respond = resLogin.GetRecord(0);
                if (respond is ErrorRecord)
                { 
                    var errRec = respond as ErrorRecord;
                    if (errRec.Status == PQZStatus.DEVICE_SESSION_WAS_LOST || errRec.Status == PQZStatus.DEVICE_SESSION_EXPIRED)
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null,
                        PQZStatus.DEVICE_SESSION_RECOVERY_FAILED);
                    }
                    else
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null,
                            errRec.Status);
                    }
                }
                else if (respond is OperationResponseRecord)
                {
                    var opErrRec = respond as OperationResponseRecord;
                    if (opErrRec.Status == PQZStatus.OK)
                    {
                        // The session ids are switched before the replay, so the replayed request
                        // carries the admin session's ids; a CredentialsMissing state is left as
                        // it is.
                        ExtractSessionID(opErrRec);
                        if (ConnectionState != FENROBEXConnectionState.CredentialsMissing)
                        {
                            ConnectionState = FENROBEXConnectionState.Connected;
                        }
                        return this.SendResponse(request, timeout, GatewayConnectionTypeEnum.Binary, true);
                    }
                    else if (opErrRec.Status == PQZStatus.DEVICE_SESSION_WAS_LOST || opErrRec.Status == PQZStatus.DEVICE_SESSION_EXPIRED)
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null,
                            PQZStatus.DEVICE_SESSION_RECOVERY_FAILED);
                    }
                    else
                    {
                        // Any other login status returns the login result itself rather than a
                        // result for the original request.
                        return openSessionRes;
                    }
                }
                return new Tuple<FENROBEXResponse, PQZStatus>(null,
                    PQZStatus.UNABLE_TO_PARSE_RESPONSE);
            }

            return
                originalResToStatus;
        }

        /// <summary>
        /// Maps device clamp ids 1 to 5 to the gateway channels CLAMP1 to CLAMP5; every other id
        /// gives NONE.
        /// </summary>
        private int FromJSONClmapChToPQZGatewayCh(int chNum)
        {
            switch (chNum)
            {
                case 1:
                    return (int)GatewayChannel.CLAMP1;
                case 2:
                    return (int)GatewayChannel.CLAMP2;
                case 3:
                    return (int)GatewayChannel.CLAMP3;
                case 4:
                    return (int)GatewayChannel.CLAMP4;
                case 5:
                    return (int)GatewayChannel.CLAMP5;
                default:
                    return (int)GatewayChannel.NONE;
            }
        }

        /// <summary>
        /// Builds and publishes the feeder, channel, topology and nominal maps. The order matters:
        /// the main settings load first, and the database id is looked up once (0 means not yet
        /// known). Next, channel configurations are read from the device, and the topology, phase
        /// and nominal maps are derived from them. All six maps are assigned together under the
        /// write lock, so readers holding the read lock never see old and new maps mixed. A failing
        /// step returns its status and leaves the published maps unchanged.
        /// </summary>
        public override async Task<PQZStatus> LoadConfMap()
        {
            PQZStatus status = PQZStatus.OK;
            var statTmp = await LoadMainConfsSettings();
            status = statTmp;
            if (status == PQZStatus.OK)
            {
                var dataSource = FENROBEXApplication.Instance.DataSource;
                if (DeviceIDForDBConfigurations == 0)
                {
                    DeviceIDForDBConfigurations = await dataSource.GetDeviceIDForConfigurations(DeviceSerialNum);
                }

                // Fixed channel numbers to request; GetConfsFromDevice drops the channels whose
                // configuration is read through another channel.
                var enabledChList =
                    new List<uint> { 1, 2, 3, 4, 5, 6, 7, 8, 12, 13, 14, 15, 16, 17 };
                var resedAndStatus = await GetConfsFromDevice(enabledChList);
                status = resedAndStatus.Item2;
                if (status == PQZStatus.OK)
                {
                    var instRec = resedAndStatus.Item1;
                    // GetNetFeederChannelMap ignores its arguments. Its Item2, the list that
                    // begins with CLAMP1, becomes FeederToChMap and feeds GetFeedersTopology,
                    // which reads CONNECTION from that first channel, the same value
                    // GetConfsFromDevice requested for CLAMP1. Item3, which begins with NETWORK,
                    // becomes NetToChMap.
                    var feederAndNetChMap = await GetNetFeederChannelMap(null, null);
                    var feederToNet = await GetFeederNetMap(feederAndNetChMap.Item3, feederAndNetChMap.Item2);
                    var feederToTopology = await GetFeedersTopology(feederAndNetChMap.Item2, instRec);
                    if (feederToTopology.Item1 != PQZStatus.OK)
                    {
                        return feederToTopology.Item1;
                    }
                    // The topology map holds only the NET_FEEDER entry, so First picks its
                    // topology.
                    var feedersTopo = feederToTopology.Item2.First().Value;
                    var chAndPhaseRes = GetChToPhaseMap(feedersTopo);
                    var feederToChPhaseMap = chAndPhaseRes.Item2;

                    var phaseAndNominalRes =
                        await GetPhaseToNominalMap(feederToChPhaseMap, instRec);
                    status = phaseAndNominalRes.Item1;
                    if (status == PQZStatus.OK)
                    {
                        _readWriteConfLock.EnterWriteLock();
                        try
                        {
                            FeederToChMap = feederAndNetChMap.Item2;
                            NetToChMap = feederAndNetChMap.Item3;
                            FeederNetMap = feederToNet.Item2;
                            FeederToTopologyMAP = feederToTopology.Item2;
                            FeederChToPhaseMap = feederToChPhaseMap;
                            PhaseToNominalMap = phaseAndNominalRes.Item2;
                        }
                        finally
                        {
                            _readWriteConfLock.ExitWriteLock();
                        }
                        return PQZStatus.OK;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Re-reads the device configuration and replaces the topology, phase and nominal maps only
        /// when they differ from the published ones, then refreshes the real-time charts. It reuses
        /// FeederToChMap, so LoadConfMap must have published that map first. The comparison runs
        /// under the read lock and the update under a separate write lock, and the charts are
        /// refreshed after that lock is released.
        /// </summary>
        public override async Task<PQZStatus> RefreshConfMap(bool isRefreshByUser)
        {
            PQZStatus status = PQZStatus.OK;
            var enabledChList =
                new List<uint> { 1, 2, 3, 4, 5, 6, 7, 8, 12, 13, 14, 15, 16, 17 };

            var resedAndStatus = await GetConfsFromDevice(enabledChList);
            status = resedAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var instRec = resedAndStatus.Item1;
                var feederToTopology = await GetFeedersTopology(FeederToChMap, instRec);
                if (feederToTopology.Item1 != PQZStatus.OK)
                {
                    return feederToTopology.Item1;
                }
 
                var feedersTopo = feederToTopology.Item2.First().Value;
                var chAndPhaseRes = GetChToPhaseMap(feedersTopo);
                var feederToChPhaseMap = chAndPhaseRes.Item2;

                var phaseAndNominalRes =
                    await GetPhaseToNominalMap(feederToChPhaseMap, instRec);
                status = phaseAndNominalRes.Item1;
                if (status == PQZStatus.OK)
                {
                    bool isRefreshChart = false;
                    _readWriteConfLock.EnterReadLock();
                    try
                    {
                        // With no nominal map published yet, the comparison is skipped,
                        // isRefreshChart stays false and nothing is replaced.
                        if (PhaseToNominalMap != null)
                        {
                            foreach (var keyVal in feederToTopology.Item2)
                            {
                                uint fdNum = keyVal.Key;
                                var topo = keyVal.Value;
                                // Any topology change forces a refresh. Otherwise each new phase
                                // nominal is checked against the published one, and a phase
                                // missing from the published map, or a different value such as 230
                                // against 240, also forces it.
                                if (FeederToTopologyMAP[fdNum] != topo)
                                {
                                    isRefreshChart = true;
                                    break;
                                }

                                Dictionary<PhaseMeasurementEnum, float> phToNomTmp;
                                if (phaseAndNominalRes.Item2.TryGetValue(fdNum, out phToNomTmp))
                                {
                                    var orgPhToNomFd = PhaseToNominalMap[fdNum];
                                    foreach (var kvphToNom in phToNomTmp)
                                    {
                                        var enumPh = kvphToNom.Key;
                                        float orgNom;
                                        if (!orgPhToNomFd.TryGetValue(enumPh, out orgNom))
                                        {
                                            isRefreshChart = true;
                                            break;
                                        }

                                        if (kvphToNom.Value != orgNom)
                                        {
                                            isRefreshChart = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        _readWriteConfLock.ExitReadLock();
                    }

                    if (isRefreshChart)
                    {
                        _readWriteConfLock.EnterWriteLock();
                        try
                        {
                            FeederToTopologyMAP = feederToTopology.Item2;
                            FeederChToPhaseMap = feederToChPhaseMap;
                            PhaseToNominalMap = phaseAndNominalRes.Item2;
                        }
                        finally
                        {
                            _readWriteConfLock.ExitWriteLock();
                        }
                        RefreshRealTimeCharts();
                    }
                    return PQZStatus.OK;
                }
            }

            return status;
        }

        /// <summary>
        /// Requests CHANNEL_CONNECTION_CONFIGURATION for each listed channel except NETWORK2 to
        /// NETWORK4, CLAMP1_B and CLAMP1_C, which GetEqivalentChNum folds onto NETWORK and
        /// CLAMP1_A, plus CONNECTION for CLAMP1. The first reply record decides the result: an
        /// InstantConfigurationRecord is returned with OK, an ErrorRecord gives its status, and
        /// anything else gives UNABLE_TO_PARSE_RESPONSE.
        /// </summary>
        private async Task<Tuple<InstantConfigurationRecord, PQZStatus>> GetConfsFromDevice(
            List<uint> enabledChList)
        {
            List<ConfigurationParameterBase> chConfList = new List<ConfigurationParameterBase>();
            ChannelConfiguration ch;
            foreach (uint num in enabledChList)
            {
                ch = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_CONNECTION_CONFIGURATION, FENROBEXType.FENROBEX_DOUBLE, num);
                if (num != (uint)GatewayChannel.NETWORK2
                    && num != (uint)GatewayChannel.NETWORK3
                    && num != (uint)GatewayChannel.NETWORK4
                    && num != (uint)GatewayChannel.CLAMP1_B
                    && num != (uint)GatewayChannel.CLAMP1_C
                    )
                {
                    chConfList.Add(ch);
                }
            }

            // The topology source that GetFeedersTopology later reads through the first channel of
            // FeederToChMap.
            ch = new ChannelConfiguration(StandardConfigurationEnum.CONNECTION, FENROBEXType.FENROBEX_BYTE, (uint)GatewayChannel.CLAMP1);
            chConfList.Add(ch);
            var respAndStatus =
                await Task.Run(() => FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, chConfList));
            if (respAndStatus.Item2 == PQZStatus.OK)
            {
                var resp = respAndStatus.Item1;
                var respond = resp.GetRecord(0);
                var confsSetForm = respond as InstantConfigurationRecord;
                if (null != confsSetForm)
                {
                    return new Tuple<InstantConfigurationRecord, PQZStatus>(confsSetForm, PQZStatus.OK);
                }
                else
                {
                    if (respond is ErrorRecord)
                    {
                        var errRec = respond as ErrorRecord;
                        return new Tuple<InstantConfigurationRecord, PQZStatus>(null, errRec.Status);
                    }

                    return new Tuple<InstantConfigurationRecord, PQZStatus>(null,
                        PQZStatus.UNABLE_TO_PARSE_RESPONSE);
                }
            }

            return new Tuple<InstantConfigurationRecord, PQZStatus>(null,
                respAndStatus.Item2);
        }

        /// <summary>
        /// Returns a completed task whose result is null rather than a tuple.
        /// </summary>
        public override async Task<Tuple<PQZStatus, List<uint>>> GetEnabledChannels()
        {
            return null;
        }

        /// <summary>
        /// Ignores both maps and always maps NET_FEEDER to NETWORK.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, uint>>> GetFeederNetMap(
            Dictionary<uint, List<uint>> netToChMap,
            Dictionary<uint, List<uint>> feederToChMap)
        {
            var status = PQZStatus.OK;

            var feederNetDic = new Dictionary<uint, uint>();
            feederNetDic.Add((uint)GatewayChannel.NET_FEEDER, (uint)GatewayChannel.NETWORK);
            return new Tuple<PQZStatus, Dictionary<uint, uint>>(status, feederNetDic);
        }

        /// <summary>
        /// Reads the CONNECTION byte of the first channel listed for NET_FEEDER and casts it to
        /// TopologyEnum. The map must contain NET_FEEDER, or the indexer throws. A missing value
        /// gives CONF_PARAM_ENUM_TYPE_UNDEFINED with an empty map.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, TopologyEnum>>> GetFeedersTopology(
            Dictionary<uint, List<uint>> feederChMap,
            InstantConfigurationRecord rec)
        {
            Dictionary<uint, TopologyEnum> feederToTopologyMap = new Dictionary<uint, TopologyEnum>();
            var ch = feederChMap[(uint)GatewayChannel.NET_FEEDER].First();
            ChannelConfiguration chConf = new ChannelConfiguration(StandardConfigurationEnum.CONNECTION, FENROBEXType.FENROBEX_BYTE, ch);
            byte topologyNum;
            if (rec.Configuration.TryGetConfigurationValue(chConf, out topologyNum))
            {
                TopologyEnum topologyEnum = (TopologyEnum)topologyNum;
                feederToTopologyMap[(uint)GatewayChannel.NET_FEEDER] = topologyEnum;
            }
            else
            {
                return new Tuple<PQZStatus, Dictionary<uint, TopologyEnum>>(PQZStatus.CONF_PARAM_ENUM_TYPE_UNDEFINED,
                    feederToTopologyMap);
            }

            return new Tuple<PQZStatus, Dictionary<uint, TopologyEnum>>(PQZStatus.OK, feederToTopologyMap);
        }

        /// <summary>
        /// Returns fixed channel lists under NET_FEEDER and ignores both arguments; Item2 lists the
        /// clamp channels, and Item3 lists the network and clamp channels.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, List<uint>>, Dictionary<uint, List<uint>>>>
            GetNetFeederChannelMap(List<uint> enabledChList, InstantConfigurationRecord rec)
        {
            var returnedStatus = PQZStatus.OK;

            Dictionary<uint, List<uint>> netToChMap = new Dictionary<uint, List<uint>>();
            var netChList = new List<uint>
            {
                (uint)GatewayChannel.CLAMP1,
                (uint)GatewayChannel.CLAMP2,
                (uint)GatewayChannel.CLAMP3,
                (uint)GatewayChannel.CLAMP4,
                (uint)GatewayChannel.CLAMP5,
                (uint)GatewayChannel.CLAMP2_A,
                (uint)GatewayChannel.CLAMP2_B,
                (uint)GatewayChannel.CLAMP2_C
            };
            netToChMap.Add((uint)GatewayChannel.NET_FEEDER, netChList);

            Dictionary<uint, List<uint>> feederChMap = new Dictionary<uint, List<uint>>();
            var feederChList = new List<uint>
            {
                (uint)GatewayChannel.NETWORK,
                (uint)GatewayChannel.NETWORK2,
                (uint)GatewayChannel.NETWORK3,
                (uint)GatewayChannel.NETWORK4,
                (uint)GatewayChannel.CLAMP1,
                (uint)GatewayChannel.CLAMP2,
                (uint)GatewayChannel.CLAMP3,
                (uint)GatewayChannel.CLAMP4,
                (uint)GatewayChannel.INT_CLAMP,
                (uint)GatewayChannel.INT_CLAMP2,
                (uint)GatewayChannel.CLAMP1_A,
                (uint)GatewayChannel.CLAMP1_B,
                (uint)GatewayChannel.CLAMP1_C
            };
            feederChMap.Add((uint)GatewayChannel.NET_FEEDER, feederChList);
            return new Tuple<
                PQZStatus, Dictionary<uint, List<uint>>,
                Dictionary<uint, List<uint>>>
            (returnedStatus, netToChMap, feederChMap);
        }

        /// <summary>
        /// Maps each channel that carries a measurement in the given topology to its phase, under
        /// the single NET_FEEDER key. Three-phase WYE and Delta share the same eight channels. A
        /// topology not listed yields an empty inner map with OK status, which leaves
        /// GetPhaseToNominalMap nothing to look up.
        /// </summary>
        public Tuple<PQZStatus, Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>>>
            GetChToPhaseMap(TopologyEnum topologyEnum)
        {
            Dictionary<uint, PhaseMeasurementEnum> chToPhaseMap = new Dictionary<uint, PhaseMeasurementEnum>();
            Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>> feederChtoPhase =
                new Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>>();
            feederChtoPhase.Add((uint)GatewayChannel.NET_FEEDER, chToPhaseMap);
            switch (topologyEnum)
            {
                case TopologyEnum.One_Phase:
                    chToPhaseMap.Add((uint)GatewayChannel.NETWORK, PhaseMeasurementEnum.PHASE_A_1);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP1, PhaseMeasurementEnum.RMS_1_VOLTS_LN_11);
                    break;

                case TopologyEnum.ThreePhaseWYE:
                case TopologyEnum.ThreePhaseDelta:
                    chToPhaseMap.Add((uint)GatewayChannel.NETWORK, PhaseMeasurementEnum.PHASE_A_1);
                    chToPhaseMap.Add((uint)GatewayChannel.NETWORK2, PhaseMeasurementEnum.PHASE_B_2);
                    chToPhaseMap.Add((uint)GatewayChannel.NETWORK3, PhaseMeasurementEnum.PHASE_C_3);
                    chToPhaseMap.Add((uint)GatewayChannel.NETWORK4, PhaseMeasurementEnum.NEUTRAL_4);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP1, PhaseMeasurementEnum.RMS_1_VOLTS_LN_11);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP2, PhaseMeasurementEnum.RMS_2_VOLTS_LN_12);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP3, PhaseMeasurementEnum.RMS_3_VOLTS_LN_13);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP4, PhaseMeasurementEnum.RMS_4_VOLTS_LN_14);
                    break;
                case TopologyEnum.SinglePhase3Wire:
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP1_A, PhaseMeasurementEnum.V_DELTA_1_8);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP2_A, PhaseMeasurementEnum.INDEPENDENT_CHANNEL4_16);
                    break;
                case TopologyEnum.Two_WYE_3_Wire:
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP1_A, PhaseMeasurementEnum.V_DELTA_1_8);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP1_B, PhaseMeasurementEnum.V_DELTA_2_9);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP1_C, PhaseMeasurementEnum.V_DELTA_3_10);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP2_A, PhaseMeasurementEnum.INDEPENDENT_CHANNEL4_16);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP2_B, PhaseMeasurementEnum.INDEPENDENT_CHANNEL5_17);
                    chToPhaseMap.Add((uint)GatewayChannel.CLAMP2_C, PhaseMeasurementEnum.INDEPENDENT_CHANNEL6_18);
                    break;
                default:
                    break;
            }

            return new Tuple<PQZStatus, Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>>>(
                PQZStatus.OK, feederChtoPhase);
        }

        /// <summary>
        /// Looks up the nominal value of each channel in the first feeder's phase map and stores it
        /// under that channel's phase. Each lookup goes through GetEqivalentChNum: in a three-phase
        /// topology NETWORK2 is read through NETWORK's configuration and stored under PHASE_B_2, so
        /// all four network phases share NETWORK's nominal. Channels with no value are skipped, and
        /// the result is always OK under NET_FEEDER.
        /// </summary>
        public override async Task<Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, Single>>>>
            GetPhaseToNominalMap(Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>> feederToChPhaseMap,
                InstantConfigurationRecord instConfRec,
                GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>> feederToChToNominalMap =
                new Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>();
            // Only the first entry of the outer map is read, which under the fixed maps is the
            // NET_FEEDER entry.
            var feederToChPhase = feederToChPhaseMap.First().Value;
            var confsPramList = new List<ConfigurationParameterBase>();

            foreach (var keyVal in feederToChPhase)
            {
                var chNum = keyVal.Key;
                ChannelConfiguration chToConf = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_CONNECTION_CONFIGURATION,
                    FENROBEXType.FENROBEX_DOUBLE, chNum);
                confsPramList.Add(chToConf);
            }
            var netAndNominalDic = new Dictionary<PhaseMeasurementEnum, float>();
            foreach(var confPrm in confsPramList)
            {
                var chConf = confPrm as ChannelConfiguration;
                var chNum = chConf.Channel;
                // Channel is rewritten on the object just built, before the lookup; chNum keeps
                // the original, so the switch below picks the phase of the channel itself.
                chConf.Channel = GetEqivalentChNum(chNum);
                if (instConfRec.Configuration.TryGetConfigurationValue(confPrm, out double nom))
                {
                    var nomF = (float)nom;
                    switch (chNum)
                    {
                        case (uint)GatewayChannel.NETWORK:
                            netAndNominalDic.Add(PhaseMeasurementEnum.PHASE_A_1, nomF);
                            break;

                        case (uint)GatewayChannel.NETWORK2:
                            netAndNominalDic.Add(PhaseMeasurementEnum.PHASE_B_2, nomF);
                            break;

                        case (uint)GatewayChannel.NETWORK3:
                            netAndNominalDic.Add(PhaseMeasurementEnum.PHASE_C_3, nomF);
                            break;

                        case (uint)GatewayChannel.NETWORK4:
                            netAndNominalDic.Add(PhaseMeasurementEnum.NEUTRAL_4, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP1:
                            netAndNominalDic.Add(PhaseMeasurementEnum.RMS_1_VOLTS_LN_11, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP2:
                            netAndNominalDic.Add(PhaseMeasurementEnum.RMS_2_VOLTS_LN_12, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP3:
                            netAndNominalDic.Add(PhaseMeasurementEnum.RMS_3_VOLTS_LN_13, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP4:
                            netAndNominalDic.Add(PhaseMeasurementEnum.RMS_4_VOLTS_LN_14, nomF);
                            break;

                        // CLAMP5, INT_CLAMP and INT_CLAMP2 map to NONE in GetEqivalentChNum, so
                        // their lookups are made with channel NONE.
                        case (uint)GatewayChannel.CLAMP5:
                            netAndNominalDic.Add(PhaseMeasurementEnum.RMS_7_VOLTS_LN_22, nomF);
                            break;

                        case (uint)GatewayChannel.INT_CLAMP:
                            netAndNominalDic.Add(PhaseMeasurementEnum.RMS_6_VOLTS_LN_80, nomF);
                            break;

                        case (uint)GatewayChannel.INT_CLAMP2:
                            netAndNominalDic.Add(PhaseMeasurementEnum.RMS_5_VOLTS_LN_20, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP1_A:
                            netAndNominalDic.Add(PhaseMeasurementEnum.V_DELTA_1_8, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP1_B:
                            netAndNominalDic.Add(PhaseMeasurementEnum.V_DELTA_2_9, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP1_C:
                            netAndNominalDic.Add(PhaseMeasurementEnum.V_DELTA_3_10, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP2_A:
                            netAndNominalDic.Add(PhaseMeasurementEnum.INDEPENDENT_CHANNEL4_16, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP2_B:
                            netAndNominalDic.Add(PhaseMeasurementEnum.INDEPENDENT_CHANNEL5_17, nomF);
                            break;

                        case (uint)GatewayChannel.CLAMP2_C:
                            netAndNominalDic.Add(PhaseMeasurementEnum.INDEPENDENT_CHANNEL6_18, nomF);
                            break;
                        default:
                            break;
                    }
                }
            }

            feederToChToNominalMap.Add((uint)GatewayChannel.NET_FEEDER, netAndNominalDic);
            return new Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>(PQZStatus.OK,
                feederToChToNominalMap);
        }

        /// <summary>
        /// Reads the device clock through the application's GET_DATE_TIME operation. A request
        /// failure returns its own status, and a reply without the DateTime value gives
        /// CONF_PARAM_NOT_FOUND; both come back with PQZDateTime.MinValue.
        /// </summary>
        public override async Task<Tuple<PQZStatus, PQZDateTime>> LoadDeviceTime()
        {
            var dateConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DateTime);
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            // The parameter is listed with a null value, which only names what to read.
            container.Add(dateConfPrm, null);
            var resAndStatus =
                await
                    FENROBEXApplication.Instance.OperationRequest(Guid.Empty, OperationType.GET_DATE_TIME, container);
            var status = resAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var opRec = ((OperationResponseRecord)resAndStatus.Item1.GetRecord(0));
                if (opRec.OperationConfigurationResult.TryGetConfigurationValue(dateConfPrm, out PQZDateTime dt))
                {
                    return new Tuple<PQZStatus, PQZDateTime>(PQZStatus.OK, dt);
                }

                status = PQZStatus.CONF_PARAM_NOT_FOUND;
            }

            return new Tuple<PQZStatus, PQZDateTime>(status, PQZDateTime.MinValue);
        }

        /// <summary>
        /// Loads the panel name and the power connection into MainWindowConfigurationParametersVal
        /// and syncs the stored device name. On failure an existing container is kept, and a
        /// missing one is replaced by an empty container so that GetMainWindowConfValState can
        /// enumerate it.
        /// </summary>
        public override async Task<PQZStatus> LoadMainConfsSettings()
        {
            PQZStatus status = PQZStatus.OK;
            //Site Name
            var siteNameConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PANEL_NAME);
            var confPrmFromCacheSet = new HashSet<ConfigurationParameterBase>();
            confPrmFromCacheSet.Add(siteNameConfPrm);
            var pwrSrcCacheConfPrm = new CustomConfiguration(CustomConfigurationEnum.POWER_CONNECTION,
                FENROBEXType.FENROBEX_FLOAT);
            confPrmFromCacheSet.Add(pwrSrcCacheConfPrm);

            var respAndStatus1 = await
                 FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmFromCacheSet);
            status = respAndStatus1.Item2;
            if (status == PQZStatus.OK)
            {
                var resp = respAndStatus1.Item1;
                //Site name
                var respond = resp.GetRecord(0);
                var instRecord = (InstantConfigurationRecord)respond;
                await UpdateCacheOfMainConfs(siteNameConfPrm, instRecord);
            }
            else if (null == MainWindowConfigurationParametersVal)
            {
                MainWindowConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return status;
        }

        /// <summary>
        /// Replaces the main-window container, then writes the panel name into the stored device,
        /// but only for a device added by the user whose description differs; the database write
        /// runs on the thread pool.
        /// </summary>
        private async Task UpdateCacheOfMainConfs(ConfigurationParameterBase siteNameConfPrm, InstantConfigurationRecord instRecord)
        {
            MainWindowConfigurationParametersVal = instRecord.Configuration;
            //Site name
            if (MainWindowConfigurationParametersVal.TryGetConfigurationValue(siteNameConfPrm, out string siteName))
            {
                DeviceInfo deviceInfo = FENROBEXApplication.Instance.CurDevice;
                if (null != deviceInfo && deviceInfo.IsAddedByUser && deviceInfo.UnitDescription != siteName)
                {
                    deviceInfo.UnitDescription = siteName;
                    await Task.Run(() => FENROBEXApplication.Instance.DataSource.UpdateDeviceName(deviceInfo));
                }
            }
        }

        /// <summary>
        /// Collects every edited entry of the main-window map and writes them in one
        /// SetInstantConfiguration call, which is made even when nothing was edited. Any exception
        /// while building the container returns UI_SET_CONF_ERROR before anything is sent.
        /// </summary>
        public override async Task<PQZStatus> SetMainWindowConfs(bool isCheckBoxChecked = true)
        {
            var container = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var kev in _MainWindowConfEditedMap)
                {
                    ConfValueAndState confValueAndState = kev.Value;
                    if (confValueAndState.IsUpdated)
                    {
                        var conf = kev.Key;
                        string confVal = confValueAndState.ConfVal;
                        var confAndValue = GetConfAndVal(conf, confVal);
                        container.Add(confAndValue);
                    }
                }
            }
            catch (Exception e)
            {
                return PQZStatus.UI_SET_CONF_ERROR;
            }

            var respAndStatus =
                await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            return respAndStatus.Item2;
        }

        /// <summary>
        /// Builds the edit map once from the current container, with a fresh ConfValueAndState per
        /// parameter. Later loads do not rebuild it, so its keys stay those of the container that
        /// existed at the first call.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetMainWindowConfValState()
        {
            if (null == _MainWindowConfEditedMap)
            {
                _MainWindowConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (ConfigurationParameterAndValue confAndVal in MainWindowConfigurationParametersVal)
                {
                    _MainWindowConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _MainWindowConfEditedMap;
        }

        /// <summary>
        /// Adds 21 power-quality parameters to the request set: the topology, the CLAMP1_A nominal,
        /// the nominal frequency, two flicker settings, and V_NOMINAL_SCALED, OUTPUT_V, nominal and
        /// NOMINAL_FREQ for CLAMP1 to CLAMP4. On success it caches the container and writes the
        /// topology and nominals straight into FeederToTopologyMAP and the NET_FEEDER entry of
        /// PhaseToNominalMap.
        /// </summary>
        public virtual async Task<PQZStatus> LoadPowerQualityConfs()
        {
            var pwrPQTopoConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONNECTION);
            var confPrmSet = new HashSet<ConfigurationParameterBase>()
            {
                pwrPQTopoConfPrm
            };
            var nominalConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(
                    StandardConfigurationEnum.CHANNEL_CONNECTION_CONFIGURATION) as StandardConfiguration;
            var vDeltaNominalConfPrm = new ChannelConfiguration(nominalConfPrm, (uint)GatewayChannel.CLAMP1_A);
            confPrmSet.Add(vDeltaNominalConfPrm);
            //Flicker
            var nominalFreqConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(
                    StandardConfigurationEnum.APP_NOMINAL_FREQ);
            confPrmSet.Add(nominalFreqConfPrm);
            var flickerVoltageMethodConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FLICKER_METHOD_V);
            confPrmSet.Add(flickerVoltageMethodConfPrm);
            var flickerLightingTypeConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .FLICKER_LAMP_TYPE);
            confPrmSet.Add(flickerLightingTypeConfPrm);

            var vNominalScaledConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.V_NOMINAL_SCALED) as StandardConfiguration;
            var chConfs = new ChannelConfiguration(vNominalScaledConfPrm, (uint)GatewayChannel.CLAMP1);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(vNominalScaledConfPrm, (uint)GatewayChannel.CLAMP2);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(vNominalScaledConfPrm, (uint)GatewayChannel.CLAMP3);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(vNominalScaledConfPrm, (uint)GatewayChannel.CLAMP4);
            confPrmSet.Add(chConfs);

            var outputVConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OUTPUT_V) as StandardConfiguration;
            chConfs = new ChannelConfiguration(outputVConfPrm, (uint)GatewayChannel.CLAMP1);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(outputVConfPrm, (uint)GatewayChannel.CLAMP2);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(outputVConfPrm, (uint)GatewayChannel.CLAMP3);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(outputVConfPrm, (uint)GatewayChannel.CLAMP4);
            confPrmSet.Add(chConfs);

            var clamp1NominalConfPrm = new ChannelConfiguration(nominalConfPrm, (uint)GatewayChannel.CLAMP1);
            confPrmSet.Add(clamp1NominalConfPrm);
            var clamp2NominalConfPrm = new ChannelConfiguration(nominalConfPrm, (uint)GatewayChannel.CLAMP2);
            confPrmSet.Add(clamp2NominalConfPrm);
            var clamp3NominalConfPrm = new ChannelConfiguration(nominalConfPrm, (uint)GatewayChannel.CLAMP3);
            confPrmSet.Add(clamp3NominalConfPrm);
            var clamp4NominalConfPrm = new ChannelConfiguration(nominalConfPrm, (uint)GatewayChannel.CLAMP4);
            confPrmSet.Add(clamp4NominalConfPrm);

            var nominalFreqChConfPrm =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NOMINAL_FREQ) as StandardConfiguration;
            chConfs = new ChannelConfiguration(nominalFreqChConfPrm, (uint)GatewayChannel.CLAMP1);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(nominalFreqChConfPrm, (uint)GatewayChannel.CLAMP2);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(nominalFreqChConfPrm, (uint)GatewayChannel.CLAMP3);
            confPrmSet.Add(chConfs);
            chConfs = new ChannelConfiguration(nominalFreqChConfPrm, (uint)GatewayChannel.CLAMP4);
            confPrmSet.Add(chConfs);

            var resedAndStatus = await
                 FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmSet);
            var status = resedAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var resp = resedAndStatus.Item1;
                var respond = resp.GetRecord(0);
                var instRecord = (InstantConfigurationRecord)respond;
                PQConfigurationParametersVal = instRecord.Configuration;
                if (PQConfigurationParametersVal.TryGetConfigurationValue(pwrPQTopoConfPrm, out byte pqTopology))
                {
                    FeederToTopologyMAP[(uint)GatewayChannel.NET_FEEDER] = (TopologyEnum)pqTopology;
                }

                // Each nominal read fills several phases: the CLAMP1_A value goes to all three
                // V_DELTA phases, each CLAMP1 to CLAMP3 value goes to an RMS phase and an
                // INDEPENDENT_CHANNEL phase, and CLAMP4 goes to RMS_4 only. A CLAMP2 nominal of
                // 230.0, for example, sets both RMS_2_VOLTS_LN_12 and INDEPENDENT_CHANNEL5_17 to
                // 230f.
                if (PhaseToNominalMap.TryGetValue((uint)GatewayChannel.NET_FEEDER, out var pwrToNominalDic))
                {
                    if (PQConfigurationParametersVal.TryGetConfigurationValue(vDeltaNominalConfPrm, out double nominal))
                    {
                        pwrToNominalDic[PhaseMeasurementEnum.V_DELTA_1_8] = (float)nominal;
                        pwrToNominalDic[PhaseMeasurementEnum.V_DELTA_2_9] = (float)nominal;
                        pwrToNominalDic[PhaseMeasurementEnum.V_DELTA_3_10] = (float)nominal;
                    }

                    if (PQConfigurationParametersVal.TryGetConfigurationValue(clamp1NominalConfPrm, out nominal))
                    {
                        pwrToNominalDic[PhaseMeasurementEnum.RMS_1_VOLTS_LN_11] = (float)nominal;
                        pwrToNominalDic[PhaseMeasurementEnum.INDEPENDENT_CHANNEL4_16] = (float)nominal;
                    }

                    if (PQConfigurationParametersVal.TryGetConfigurationValue(clamp2NominalConfPrm, out nominal))
                    {
                        pwrToNominalDic[PhaseMeasurementEnum.RMS_2_VOLTS_LN_12] = (float)nominal;
                        pwrToNominalDic[PhaseMeasurementEnum.INDEPENDENT_CHANNEL5_17] = (float)nominal;
                    }

                    if (PQConfigurationParametersVal.TryGetConfigurationValue(clamp3NominalConfPrm, out nominal))
                    {
                        pwrToNominalDic[PhaseMeasurementEnum.RMS_3_VOLTS_LN_13] = (float)nominal;
                        pwrToNominalDic[PhaseMeasurementEnum.INDEPENDENT_CHANNEL6_18] = (float)nominal;
                    }

                    if (PQConfigurationParametersVal.TryGetConfigurationValue(clamp4NominalConfPrm, out nominal))
                    {
                        pwrToNominalDic[PhaseMeasurementEnum.RMS_4_VOLTS_LN_14] = (float)nominal;
                    }
                }
            }
            else if (null == PQConfigurationParametersVal)
            {
                PQConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return status;
        }

        /// <summary>
        /// Writes edited power-quality values in one SetInstantConfiguration call. With
        /// isCheckBoxChecked true, each edited entry is sent as it is. With it false, the channel-5
        /// entry of four per-channel settings is copied to CLAMP2 to CLAMP4, and edits of those
        /// settings on other channels are dropped, except CHANNEL_CONNECTION_CONFIGURATION, which
        /// is sent as it is. All other settings are sent unchanged.
        /// </summary>
        public async Task<PQZStatus> SetPowerQualityConfs(bool isCheckBoxChecked)
        {
            //PQ
            var container = new ConfigurationParameterAndValueContainer();
            try
            {
                // Charts are refreshed before anything is sent, so they redraw even if the write
                // later fails.
                RefreshRealTimeCharts();
                if (isCheckBoxChecked)
                {
                    foreach (var kev in _PQConfEditedMap)
                    {
                        var conf = kev.Key;
                        var confValueAndState = kev.Value;
                        if (confValueAndState.IsUpdated)
                        {
                            string confVal = confValueAndState.ConfVal;
                            var confAndValue = GetConfAndVal(conf, confVal);
                            container.Add(confAndValue);
                        }
                    }
                }
                else
                {
                    foreach (var kev in _PQConfEditedMap)
                    {
                        var conf = kev.Key;
                        var confValueAndState = kev.Value;
                        string confVal = null;
                        if (confValueAndState.IsUpdated)
                        {
                            // Every edited entry is treated as a StandardConfiguration here; any
                            // other kind yields null, the property access throws, and the method
                            // returns UI_SET_CONF_ERROR.
                            var stdConf = conf as StandardConfiguration;
                            var stdConfEnum = stdConf.ParameterEnum;
                            switch (stdConfEnum)
                            {
                                // for them all channels updated are same ch set
                                // app takess as a template ch 5
                                case StandardConfigurationEnum.V_NOMINAL_SCALED:
                                    {
                                        var chConf = conf as ChannelConfiguration;
                                        // Example: V_NOMINAL_SCALED on channel 5 edited to "230"
                                        // adds four entries, the channel-5 one plus one each for
                                        // CLAMP2, CLAMP3 and CLAMP4, all set to "230"; the same
                                        // setting edited only on CLAMP2 adds nothing.
                                        if (chConf.Channel == 5)
                                        {
                                            confVal = confValueAndState.ConfVal;
                                            // A fresh base parameter from the mapping serves as
                                            // the template for the three copied channel entries.
                                            var biasChConfCopy = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.V_NOMINAL_SCALED) as StandardConfiguration;
                                            var confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP2);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP3);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP4);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                        }
                                    }
                                    break;
                                case StandardConfigurationEnum.OUTPUT_V:
                                    {
                                        var chConf = conf as ChannelConfiguration;
                                        if (chConf.Channel == 5)
                                        {
                                            confVal = confValueAndState.ConfVal;
                                            var biasChConfCopy = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OUTPUT_V) as StandardConfiguration;
                                            var confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP2);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP3);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP4);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                        }
                                    }
                                    break;
                                case StandardConfigurationEnum.CHANNEL_CONNECTION_CONFIGURATION:
                                    {
                                        var chConf = conf as ChannelConfiguration;
                                        if (chConf.Channel == 5)
                                        {
                                            confVal = confValueAndState.ConfVal;
                                            var biasChConfCopy = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CHANNEL_CONNECTION_CONFIGURATION) as StandardConfiguration;
                                            var confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP2);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP3);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP4);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                        }
                                        else
                                        {
                                            // For this setting only, channels other than 5 are
                                            // sent one by one with their own values.
                                            confVal = confValueAndState.ConfVal;
                                            var confAndValue = GetConfAndVal(conf, confVal);
                                            container.Add(confAndValue);
                                        }
                                    }
                                    break;
                                case StandardConfigurationEnum.NOMINAL_FREQ:
                                    {
                                        var chConf = conf as ChannelConfiguration;
                                        if (chConf.Channel == 5)
                                        {
                                            confVal = confValueAndState.ConfVal;
                                            var biasChConfCopy = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NOMINAL_FREQ) as StandardConfiguration;
                                            var confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP2);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP3);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                            chConf = new ChannelConfiguration(biasChConfCopy, (uint)GatewayChannel.CLAMP4);
                                            confAndValue = GetConfAndVal(chConf, confVal);
                                            container.Add(confAndValue);
                                        }
                                    }
                                    break;
                                default:
                                    {
                                        confVal = confValueAndState.ConfVal;
                                        var confAndValue = GetConfAndVal(conf, confVal);
                                        container.Add(confAndValue);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return PQZStatus.UI_SET_CONF_ERROR;
            }

            var respAndStatus =
                await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            return respAndStatus.Item2;
        }

        /// <summary>
        /// Built once from PQConfigurationParametersVal, in the same way as the main-window map.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfValueAndState> GetPQConfValState()
        {
            if (null == _PQConfEditedMap)
            {
                _PQConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (ConfigurationParameterAndValue confAndVal in PQConfigurationParametersVal)
                {
                    _PQConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _PQConfEditedMap;
        }

        /// <summary>
        /// Reads six network parameters with their declared types. On failure it keeps the old
        /// container, or installs an empty one if none exists.
        /// </summary>
        public async Task<PQZStatus> LoadNetworkConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmFromCacheSet = new HashSet<ConfigurationParameterBase>();
            var customConf = new CustomConfiguration(CustomConfigurationEnum.DC_NETWORK_RES,
                 FENROBEXType.FENROBEX_FLOAT);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.DEVICE_ISOLATION,
                 FENROBEXType.UINT4);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.STATUS_DEVICE_TO_NETWORK,
                 FENROBEXType.UINT4);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.NETWORK_RESISTANCE,
                 FENROBEXType.FENROBEX_FLOAT);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.NETWORK_ISOLATION,
                 FENROBEXType.UINT4);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.STATUS_NETWORK_TO_DEVICE,
                 FENROBEXType.UINT4);
            confPrmFromCacheSet.Add(customConf);

            var resedAndStatus = await
                 FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmFromCacheSet);
            var status = resedAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var resp = resedAndStatus.Item1;
                var respond = resp.GetRecord(0);
                var instRecord = (InstantConfigurationRecord)respond;
                NetConfigurationParametersVal = instRecord.Configuration;
            }
            else if (null == NetConfigurationParametersVal)
            {
                NetConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return status;
        }

        /// <summary>
        /// Writes every edited network entry in one call, which is made even when nothing was
        /// edited.
        /// </summary>
        public async Task<PQZStatus> SetNetworkWindowConfs()
        {
            //Network
            var container = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var kev in _NetworkConfEditedMap)
                {
                    ConfValueAndState confValueAndState = kev.Value;
                    if (confValueAndState.IsUpdated)
                    {
                        var conf = kev.Key;
                        string confVal = confValueAndState.ConfVal;
                        var confAndValue = GetConfAndVal(conf, confVal);
                        container.Add(confAndValue);
                    }
                }
            }
            catch (Exception e)
            {
                return PQZStatus.UI_SET_CONF_ERROR;
            }

            var respAndStatus =
                await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            return respAndStatus.Item2;
        }

        /// <summary>
        /// Built once from NetConfigurationParametersVal, as for the other windows.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfValueAndState> GetNetworkWindowConfValState()
        {
            //Start network conf file
            if (null == _NetworkConfEditedMap)
            {
                _NetworkConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (ConfigurationParameterAndValue confAndVal in NetConfigurationParametersVal)
                {
                    _NetworkConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _NetworkConfEditedMap;
        }

        /// <summary>
        /// Reads the time zone and sync settings, then appends the device's date and time from a
        /// GET_DATE_TIME operation to the same container. If that operation fails, its status is
        /// returned, and the container already holds the three settings but not the date.
        /// </summary>
        public override async Task<PQZStatus> LoadTimeConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmFromDBSet = new HashSet<ConfigurationParameterBase>();
            var TimeZoneConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeZone);
            confPrmFromDBSet.Add(TimeZoneConf);
            var syncTimeConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYNC_PERIOD);
            confPrmFromDBSet.Add(syncTimeConf);
            var syncTimeClockConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYNC_TIME);
            confPrmFromDBSet.Add(syncTimeClockConf);

            var resedAndStatus = await
                 FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmFromDBSet);
            var status = resedAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var resp = resedAndStatus.Item1;
                var respond = resp.GetRecord(0);
                var instRecord = (InstantConfigurationRecord)respond;
                TimeSettingsConfigurationParametersVal = instRecord.Configuration;
                var dateConfPrm =
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DateTime);
                var container = new ConfigurationParameterAndValueContainer();
                container.Add(dateConfPrm, null);
                resedAndStatus =
                    await
                        FENROBEXApplication.Instance.OperationRequest(Guid.Empty, OperationType.GET_DATE_TIME, container);
                status = resedAndStatus.Item2;
                if (status == PQZStatus.OK)
                {
                    var opRec = ((OperationResponseRecord)resedAndStatus.Item1.GetRecord(0));
                    foreach (var confAndVal in opRec.OperationConfigurationResult)
                    {
                        TimeSettingsConfigurationParametersVal.Add(confAndVal);
                    }
                }
            }
            else if (null == TimeSettingsConfigurationParametersVal)
            {
                TimeSettingsConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return status;
        }

        /// <summary>
        /// Writes edited time settings but leaves out an updated TimeZone whose text is exactly "3"
        /// ("03" is still sent). With nothing left to send, it returns OK without contacting the
        /// device.
        /// </summary>
        public override async Task<PQZStatus> SetTimeSettingsWindowConfs()
        {
            var container = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var kev in _TimeSettingsConfEditedMap)
                {
                    ConfValueAndState confValueAndState = kev.Value;
                    if (confValueAndState.IsUpdated)
                    {
                        var conf = kev.Key;

                        if (conf is StandardConfiguration)
                        {
                            var stdConf = conf as StandardConfiguration;
                            if (stdConf.ParameterEnum == StandardConfigurationEnum.TimeZone && confValueAndState.ConfVal == "3")
                            {
                                continue;
                            }
                        }

                        string confVal = confValueAndState.ConfVal;
                        var confAndValue = GetConfAndVal(conf, confVal);
                        container.Add(confAndValue);
                    }
                }
            }
            catch (Exception e)
            {
                return PQZStatus.UI_SET_CONF_ERROR;
            }

            var respAndStatus = new Tuple<FENROBEXResponse, PQZStatus>(null,
                PQZStatus.OK);
            if (0 < container.Count)
            {
                respAndStatus =
                    await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            }

            return respAndStatus.Item2;
        }

        /// <summary>
        /// Built once from TimeSettingsConfigurationParametersVal, as for the other windows.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetTimeSettingsWindowConfValState()
        {
            if (null == _TimeSettingsConfEditedMap)
            {
                _TimeSettingsConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (ConfigurationParameterAndValue confAndVal in TimeSettingsConfigurationParametersVal)
                {
                    _TimeSettingsConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _TimeSettingsConfEditedMap;
        }

        /// <summary>
        /// Builds the time-sync container from three sources: TIME_SYNC_SOURCE from the device,
        /// SYNC_TIME_MODE from the local database, and the device clock from GET_DATE_TIME. The
        /// database is read only when the clock read succeeds; when it holds no entry,
        /// SYNC_TIME_MODE is added with the value "0".
        /// </summary>
        public override async Task<PQZStatus> LoadTimeSyncConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmFromCacheSet = new HashSet<ConfigurationParameterBase>();
            var syncTimeClockConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TIME_SYNC_SOURCE);
            confPrmFromCacheSet.Add(syncTimeClockConf);
            var resedAndStatus = await
                 FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmFromCacheSet);
            var status = resedAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var resp = resedAndStatus.Item1;
                var respond = resp.GetRecord(0);
                var instRecord = (InstantConfigurationRecord)respond;
                TimeSyncSettingsConfigurationParametersVal = instRecord.Configuration;
                var dateConfPrm =
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DateTime);
                var container = new ConfigurationParameterAndValueContainer();
                container.Add(dateConfPrm, null);
                resedAndStatus =
                    await
                        FENROBEXApplication.Instance.OperationRequest(Guid.Empty, OperationType.GET_DATE_TIME, container);
                status = resedAndStatus.Item2;
                if (status == PQZStatus.OK)
                {
                    var confPrmFromDBSet = new HashSet<ConfigurationParameterBase>();
                    var syncTimeModeConf = new CustomConfiguration(CustomConfigurationEnum.SYNC_TIME_MODE, FENROBEXType.FENROBEX_BYTE);
                    confPrmFromDBSet.Add(syncTimeModeConf);
                    // The database read runs on the thread pool; its second item is the list of
                    // stored values that were found.
                    var confAndStatus = await Task.Run(() => FENROBEXApplication.Instance.DataSource.GetDeviceConfs(DeviceIDForDBConfigurations, confPrmFromDBSet));
                    if (confAndStatus.Item2.Count > 0)
                    {
                        foreach (var confAndVal in confAndStatus.Item2)
                        {
                            TimeSyncSettingsConfigurationParametersVal.Add(confAndVal);
                        }
                    }
                    else
                    {
                        // The default is converted from text "0" through the parameter's own type,
                        // just as a stored value would be.
                        BaseValue val = ConfigurationParametersUtils.GetConfigurationValue(syncTimeModeConf.ParameterType, "0");
                        var confAndVal = new ConfigurationParameterAndValue(syncTimeModeConf, val, PQZStatus.OK, null);
                        TimeSyncSettingsConfigurationParametersVal.Add(confAndVal);
                    }
                    var opRec = ((OperationResponseRecord)resedAndStatus.Item1.GetRecord(0));
                    foreach (var confAndVal in opRec.OperationConfigurationResult)
                    {
                        TimeSyncSettingsConfigurationParametersVal.Add(confAndVal);
                    }
                }
            }
            else if (null == TimeSyncSettingsConfigurationParametersVal)
            {
                TimeSyncSettingsConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return status;
        }

        /// <summary>
        /// Splits edited entries by destination: SYNC_TIME_MODE goes to the local database,
        /// DateTime to a SET_DATE_TIME operation, and other standard settings to the device; other
        /// custom settings are dropped. The device write comes first and is made even when empty.
        /// Only if it succeeds do the database insert and the clock set follow, and the clock set's
        /// status is returned.
        /// </summary>
        public override async Task<PQZStatus> SetTimeSyncSettingsWindowConfs()
        {
            var container = new ConfigurationParameterAndValueContainer();
            var opConfs = new ConfigurationParameterAndValueContainer();
            var dbConfs = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var kev in _TimeSyncSettingsConfEditedMap)
                {
                    ConfValueAndState confValueAndState = kev.Value;
                    if (confValueAndState.IsUpdated)
                    {
                        var conf = kev.Key;
                        string confVal = confValueAndState.ConfVal;
                        var confAndValue = GetConfAndVal(conf, confVal);
                        if (conf is CustomConfiguration)
                        {
                            var cusConf = conf as CustomConfiguration;
                            var confEnum = cusConf.ParameterEnum;
                            if (confEnum == CustomConfigurationEnum.SYNC_TIME_MODE)
                            {
                                dbConfs.Add(confAndValue);
                            }
                        }
                        else if ((conf as StandardConfiguration).ParameterEnum == StandardConfigurationEnum.DateTime)
                        {
                            opConfs.Add(confAndValue);
                        }
                        else
                        {
                            container.Add(confAndValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return PQZStatus.UI_SET_CONF_ERROR;
            }

            var respAndStatus =
                await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            if (respAndStatus.Item2 == PQZStatus.OK)
            {
                // The insert runs even when dbConfs is empty, before the clock is set.
                await Task.Run(() => FENROBEXApplication.Instance.DataSource.InsertNewDeviceConf(DeviceIDForDBConfigurations, dbConfs));
                respAndStatus = await FENROBEXApplication.Instance.OperationRequest(Guid.Empty, OperationType.SET_DATE_TIME, opConfs);
            }
            return respAndStatus.Item2;
        }

        /// <summary>
        /// Built once from TimeSyncSettingsConfigurationParametersVal, as for the other windows.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, ConfValueAndState> GetTimeSyncSettingsWindowConfValState()
        {
            if (null == _TimeSyncSettingsConfEditedMap)
            {
                _TimeSyncSettingsConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (ConfigurationParameterAndValue confAndVal in TimeSyncSettingsConfigurationParametersVal)
                {
                    _TimeSyncSettingsConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _TimeSyncSettingsConfEditedMap;
        }

        /// <summary>
        /// Reads eight PQ-zip-mode parameters with their declared types. On failure it keeps the
        /// old container, or installs an empty one if none exists.
        /// </summary>
        public async Task<PQZStatus> LoadPQZipModeConfsSettings()
        {
            HashSet<ConfigurationParameterBase> confPrmFromCacheSet = new HashSet<ConfigurationParameterBase>();
            var customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_TECHNOLOGY_NOX,
               FENROBEXType.FENROBEX_BYTE);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_TECHNOLOGY_SOX,
               FENROBEXType.FENROBEX_BYTE);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_TECHNOLOGY_FREE_SOX_INLET,
               FENROBEXType.FENROBEX_BOOLEAN);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_TECHNOLOGY_FREE_SOX_OUTLET,
               FENROBEXType.FENROBEX_BOOLEAN);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_AC_INLET_VOLTAGE,
               FENROBEXType.FENROBEX_FLOAT);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_AC_OUTLET_VOLTAGE,
               FENROBEXType.FENROBEX_FLOAT);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_NOX_FULL_LOAD,
               FENROBEXType.FENROBEX_BOOLEAN);
            confPrmFromCacheSet.Add(customConf);

            customConf = new CustomConfiguration(CustomConfigurationEnum.POWER_TEMP_INLET,
               FENROBEXType.FENROBEX_SHORT);
            confPrmFromCacheSet.Add(customConf);

            var resedAndStatus = await
                 FENROBEXApplication.Instance.GetInstantConfiguration(Guid.Empty, confPrmFromCacheSet);
            var status = resedAndStatus.Item2;
            if (status == PQZStatus.OK)
            {
                var resp = resedAndStatus.Item1;
                var respond = resp.GetRecord(0);
                var instRecord = (InstantConfigurationRecord)respond;
                PQZipModeConfigurationParametersVal = instRecord.Configuration;
            }
            else if (null == PQZipModeConfigurationParametersVal)
            {
                PQZipModeConfigurationParametersVal = new ConfigurationParameterAndValueContainer();
            }

            return status;
        }

        /// <summary>
        /// Writes every edited PQ-zip-mode entry in one call, which is made even when nothing was
        /// edited.
        /// </summary>
        public async Task<PQZStatus> SetPQZipModeWindowConfs()
        {
            var container = new ConfigurationParameterAndValueContainer();
            try
            {
                foreach (var kev in _PQZipModeConfEditedMap)
                {
                    ConfValueAndState confValueAndState = kev.Value;
                    if (confValueAndState.IsUpdated)
                    {
                        var conf = kev.Key;
                        string confVal = confValueAndState.ConfVal;
                        var confAndValue = GetConfAndVal(conf, confVal);
                        container.Add(confAndValue);
                    }
                }
            }
            catch (Exception e)
            {
                return PQZStatus.UI_SET_CONF_ERROR;
            }

            var respAndStatus =
                await FENROBEXApplication.Instance.SetInstantConfiguration(Guid.Empty, container);
            return respAndStatus.Item2;
        }

        /// <summary>
        /// Built once from PQZipModeConfigurationParametersVal, as for the other windows.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfValueAndState> GetPQZipModeWindowConfValState()
        {
            if (null == _PQZipModeConfEditedMap)
            {
                _PQZipModeConfEditedMap = new Dictionary<ConfigurationParameterBase, ConfValueAndState>();
                foreach (ConfigurationParameterAndValue confAndVal in PQZipModeConfigurationParametersVal)
                {
                    _PQZipModeConfEditedMap.Add(confAndVal.ConfigurationParameter, new ConfValueAndState());
                }
            }

            return _PQZipModeConfEditedMap;
        }

        /// <summary>
        /// Reports whether any power-quality entry is marked updated, stopping at the first one;
        /// the other windows' edits are not checked. It must run after GetPQConfValState has built
        /// the map, because enumerating a null map throws.
        /// </summary>
        public bool IsSomeConfsHaveChanged()
        {
            foreach (var kev in _PQConfEditedMap)
            {
                var conf = kev.Key;
                var confValueAndState = kev.Value;
                if (confValueAndState.IsUpdated)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Always returns OK with false; compGuid is not read.
        /// </summary>
        public override async Task<Tuple<PQZStatus, bool>> IsAngleInDegree(Guid compGuid)
        {
            return new Tuple<PQZStatus, bool>(PQZStatus.OK, false);
        }

        /// <summary>
        /// Chooses the channel whose configuration is read for a given channel. NETWORK2 to
        /// NETWORK4 become NETWORK, CLAMP1_B and CLAMP1_C become CLAMP1_A, and CLAMP2_B and
        /// CLAMP2_C keep their own numbers. Any other channel, including CLAMP5 and both INT_CLAMP
        /// channels, becomes NONE.
        /// </summary>
        private uint GetEqivalentChNum(uint chNum)
        {
            switch (chNum)
            {
                case (uint)GatewayChannel.NETWORK:
                    return (uint)GatewayChannel.NETWORK;
                case (uint)GatewayChannel.NETWORK2:
                    return (uint)GatewayChannel.NETWORK;
                case (uint)GatewayChannel.NETWORK3:
                    return (uint)GatewayChannel.NETWORK;
                case (uint)GatewayChannel.NETWORK4:
                    return (uint)GatewayChannel.NETWORK;

                case (uint)GatewayChannel.CLAMP1:
                    return (uint)GatewayChannel.CLAMP1;

                case (uint)GatewayChannel.CLAMP2:
                    return (uint)GatewayChannel.CLAMP2;

                case (uint)GatewayChannel.CLAMP3:
                    return (uint)GatewayChannel.CLAMP3;

                case (uint)GatewayChannel.CLAMP4:
                    return (uint)GatewayChannel.CLAMP4;

                case (uint)GatewayChannel.CLAMP1_A:
                    return (uint)GatewayChannel.CLAMP1_A;

                case (uint)GatewayChannel.CLAMP1_B:
                    return (uint)GatewayChannel.CLAMP1_A;

                case (uint)GatewayChannel.CLAMP1_C:
                    return (uint)GatewayChannel.CLAMP1_A;

                case (uint)GatewayChannel.CLAMP2_A:
                    return (uint)GatewayChannel.CLAMP2_A;

                case (uint)GatewayChannel.CLAMP2_B:
                    return (uint)GatewayChannel.CLAMP2_B;

                case (uint)GatewayChannel.CLAMP2_C:
                    return (uint)GatewayChannel.CLAMP2_C;
                default:
                    return (uint)GatewayChannel.NONE;
            }
        }

        /// <summary>
        /// Returns the regular pair held by the base class, never the admin pair.
        /// </summary>
        public override void GetRegularCredentials(out string userName, out string password)
        {
            userName = UserName;
            password = Password;
        }

        public void GetAdminCredentials(out string userName, out string password)
        {
            userName = AdminUserName;
            password = AdminPassword;
        }

        /// <summary>
        /// Stores the pair in the admin fields or in the regular base-class fields, depending on
        /// the flag; SendResponse calls it after an accepted login.
        /// </summary>
        protected override void UpdateCredentials(string userName, string password, bool isAdminCradentials)
        {
            if (isAdminCradentials)
            {
                AdminUserName = userName;
                AdminPassword = password;
            }
            else
            {
                UserName = userName;
                Password = password;
            }
        }

        /// <summary>
        /// Loads both pairs from the stored device record at once, overwriting whatever earlier
        /// logins left.
        /// </summary>
        protected override void UpdateCredentials(DeviceInfo deviceInfo)
        {
            UserName = deviceInfo.UserName;
            Password = deviceInfo.Password;
            AdminUserName = deviceInfo.AdminUserName;
            AdminPassword = deviceInfo.AdminPassword;
        }
    }

}
