/*
 * Adapts host requests, encoded as XML or binary messages, into calls on JSON device connections,
 * with one connection shared by every component that has the same address. Initialize stores the
 * host's request delegates. Open loads the XML mapping files from a folder next to the assembly
 * that defines GatewayState. OpenConnection then asks the host, through the binary delegate, for
 * each component's IP, port, user name and password, and either reuses or creates a connection
 * keyed by "ip" or "ip:port". It returns a new connection ID that points at that key. The
 * RequestDevice methods resolve the ID to its connection, dispatch each record of a request
 * through a table keyed by record type, and encode the answers; the async versions do this on a
 * task and answer through the connection's callbacks. Both lookup dictionaries are read and
 * changed under one lock, _gLock.
 */
using System;
using System.AddIn;
using FENROBEX.AddOn.Views;
using System.Diagnostics;

using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations;
using System.Collections.Generic;
using FENROBEX.G4.Json;
using FENROBEX.Data.Common;
using System.IO;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using FENROBEX.PQZBinary;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.PQZxml;
using System.Reflection;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Common.Values;
using System.Threading.Tasks;



namespace FENROBEX.Json.G4
{
    /// <summary>
    /// The System.AddIn pipeline discovers this class through these attributes; the
    /// QualificationData pairs are metadata the host reads: an isolation name, an add-on code, a
    /// licence flag and a display name.
    /// </summary>
    [AddIn("Json.G4",
        Version = "1.0.0.3")]
    [QualificationData("Isolation", "G4JasonGatewayAppDomain")]
    [QualificationData("AddOnCode", "Json_G4")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("DisplayName", "G4 Json Gateway")]
    public class G4JasonGateway : FENROBEX.AddOn.Views.IGateway, IAddOnBase, IDisposable
    {

        #region Private
        /// <summary>
        /// Joined under the assembly folder as &lt;assembly folder&gt;\Configurations\Mappings by
        /// GetMappingFilesPath.
        /// </summary>
        private const string CONFIGURATION_FOLDER_NAME = "Configurations";
        private const string MAPPINGS_FOLDER_NAME = "Mappings";

        /// <summary>
        /// Both host delegates are set by Initialize; the binary one is what SendRequest calls to
        /// fetch device settings, and it is also handed to every newly created connection.
        /// </summary>
        Func<string, string> _HostXmlRequestDelegete;
        Func<byte[], byte[]> _HostBinaryRequestDelegate;
        /// <summary>
        /// Key is the device IP, with ":port" appended when a port is configured, so two components
        /// set to the same IP and port 8080 both resolve to "ip:8080" and share one JsonConnection.
        /// </summary>
        Dictionary<string, JsonConnection> _jsonConnectionsMapByIP = new Dictionary<string, JsonConnection>();
        /// <summary>
        /// Maps each issued connection ID to a key of _jsonConnectionsMapByIP; several IDs can
        /// point at one key, and every lookup goes ID, then key, then connection.
        /// </summary>
        Dictionary<Guid, string> _jsonConnectionMap = new Dictionary<Guid, string>();
        /// <summary>
        /// Every read and write of the two dictionaries above takes this lock.
        /// </summary>
        private object _gLock = new object();

        /// <summary>
        /// Holds a GatewayState cast to int; Open sets it to Running after the mappings load.
        /// </summary>
        private int _intState;

        /// <summary>
        /// Replaced on every Open; each connection gets the instance that was current when it was
        /// created, and IsParamSupportedInGateway reads its optional calculation bases.
        /// </summary>
        G4JsonMap _mapping = null;

        #endregion


        #region Constructors


        /// <summary>
        /// The field initializer for _handleRecordMapping runs before this body, so the dictionary
        /// exists here; any record type not registered below is answered with a
        /// NotSupportedFunction error by HandleRequestResponse.
        /// </summary>
        public G4JasonGateway()
        {
            //Commands map
            _handleRecordMapping[RecordType.GetInstantData] = GetInstantData;
            _handleRecordMapping[RecordType.SetInstantConfiguration] = SetInstanceConfigurations;
            _handleRecordMapping[RecordType.GetInstantConfiguration] = GetInstantConfigurations;
            _handleRecordMapping[RecordType.OperationRequest] = SendOperationRequest;
            
        }

        #endregion

        /// <summary>
        /// Dispatch table from record type to handler; each handler receives the record and the
        /// connection that the caller resolved, which is null when the request came through the
        /// Request overloads.
        /// </summary>
        Dictionary<RecordType, Func<FENROBEXRecordBase, JsonConnection, FENROBEXRecordBase>> _handleRecordMapping = new Dictionary<RecordType, Func<FENROBEXRecordBase, JsonConnection, FENROBEXRecordBase>>();

        #region Commands

        #region Data


        /// <summary>
        /// Asks the connection for the requested parameter values, which come back as a status plus
        /// a key/value dictionary, and repackages them as an InstantDataRecord with the caller's
        /// object ID.
        /// </summary>
        private FENROBEXRecordBase GetInstantData(FENROBEXRecordBase bd , JsonConnection conn)
        {
            FENROBEXRecordBase response = null;
            try
            {
                GetInstantDataRecord record = bd as GetInstantDataRecord;
                var reslt = conn.GetParametersValues(record.Parameters);

                // A non-OK status is passed back unchanged inside an ErrorRecord, and any values
                // are dropped.
                if (reslt.Item1 != PQZStatus.OK)
                {
                    return new ErrorRecord(bd.ObjectID, reslt.Item1);
                }

                MeasurementParameterAndValueContainer paramContainer = new MeasurementParameterAndValueContainer();
                // An OK status with a null dictionary produces an empty container rather than an
                // error.
                if (reslt.Item2 != null)
                {
                    foreach (var kv in reslt.Item2)
                    {
                        // Every returned value is marked OK individually; per-value failures are
                        // not distinguished here.
                        paramContainer.Add(kv.Key, kv.Value, PQZStatus.OK);
                    }
                }

                response = new InstantDataRecord(record.ObjectID, paramContainer);
            }
            catch (Exception e)
            {
                // Any exception, including one from a record that is not a GetInstantDataRecord,
                // becomes UnexpectedError for that record, and the full exception text is logged.
                response = new ErrorRecord(bd.ObjectID, PQZStatus.UnexpectedError);
                LogError(e.ToString());
            }
            return response;

        }

        #endregion
        #region Configurations

        /// <summary>
        /// Forwards the configuration parameters to the connection and returns its per-parameter
        /// results under the same object ID. It has no catch of its own, so exceptions reach the
        /// caller of HandleRequestResponse.
        /// </summary>
        private FENROBEXRecordBase SetInstanceConfigurations(FENROBEXRecordBase rec, JsonConnection conn)
        {
            var record = rec as SetInstantConfigurationRecord;
            var configs = record.ConfigurationParameters;
            var configsResults = conn.SetConfigurationsValues(configs);
            return new InstantConfigurationRecord(record.ObjectID, configsResults);
        }

        /// <summary>
        /// Mirror of SetInstanceConfigurations for reads; the results travel in the same
        /// InstantConfigurationRecord type.
        /// </summary>
        private FENROBEXRecordBase GetInstantConfigurations(FENROBEXRecordBase rec, JsonConnection conn)
        {
            var record = rec as GetInstantConfigurationRecord;
            var configsParams = record.RequestedParameters;
            var configsResults = conn.GetConfigurationsValues(configsParams);
            return new InstantConfigurationRecord(record.ObjectID, configsResults);
        }

        #endregion

        #region Operations



        /// <summary>
        /// Handles operation records by type. Most branches need a non-empty OperationConfiguration
        /// and return MissingConfiguration with an empty object ID when it is absent.
        /// </summary>
        private FENROBEXRecordBase SendOperationRequest(FENROBEXRecordBase rec, JsonConnection conn)
        {


            var record = rec as OperationRequestRecord;

            //Operation request type
            var operationType = record.OperationType;

            switch (operationType)
            {
                // Answers with an empty container.
                case OperationType.JsonMappingList:
                    {
                        var respondContainer = new ConfigurationParameterAndValueContainer();
                        var response = new OperationResponseRecord(record.ObjectID, record.OperationType, respondContainer);
                        return response;
                    }
                // Lists the same four settings that BuildDeviceConfigurationRequest asks the host
                // for, each with an empty string value.
                case OperationType.GetUnitMapping:
                    {
                        var respondContainer = new ConfigurationParameterAndValueContainer();
                        respondContainer.Add(StandardConfigurationEnum.STD_DEVICE_IP, new FENROBEXValue<string>("", FENROBEXType.STRING));
                        respondContainer.Add(StandardConfigurationEnum.J_PORT, new FENROBEXValue<string>("", FENROBEXType.STRING));
                        respondContainer.Add(StandardConfigurationEnum.STD_PASSWORD, new FENROBEXValue<string>("", FENROBEXType.STRING));
                        respondContainer.Add(StandardConfigurationEnum.STD_USER_NAME, new FENROBEXValue<string>("", FENROBEXType.STRING));
                        var response = new OperationResponseRecord(record.ObjectID, record.OperationType, respondContainer);
                        return response;
                    }
                // For each parameter name, checks whether the mapping can serve it. The result is
                // one flat string list: name and "True"/"False", plus the chosen calculation base
                // in real-time mode. For example, non-real-time names A and B with only A found
                // give ["A","True","B","False"].
                case OperationType.IsParamSupportedInGateway:
                    {
                        if (record.OperationConfiguration != null && record.OperationConfiguration.Count > 0)
                        {
                            bool isToGetContinuousC = false;
                            ListValuesContainer<String> paramsListValues;
                            // The parameter name list is mandatory; the real-time flag read below
                            // is optional and its lookup result is ignored.
                            if (!record.OperationConfiguration.TryGetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationEnum.OriginalParameterList, out paramsListValues))
                            {
                                return new ErrorRecord(Guid.Empty, PQZStatus.MissingConfiguration);
                            }
                            record.OperationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsMeasurementRealTime, out isToGetContinuousC);

                            var parametersList = paramsListValues.ToList();

                            // Shared by reference across every parameter of this request, so
                            // GetParameterFromMapping can accumulate matches into one map.
                            Dictionary<JsonParameter, HashSet<MeasurementParameterBase>> map = new Dictionary<JsonParameter, HashSet<MeasurementParameterBase>>();

                            #region Check for each parameter if exist in mapping
                            ConfigurationParameterAndValueContainer operationResult = new ConfigurationParameterAndValueContainer();
                            List<string> parameterList = new List<string>();

                            foreach (var param in parametersList)
                            {
                                // The HashSet constructor copies the mapping's set, so the
                                // removals in the loop below affect only this parameter and never
                                // the map's own set.
                                HashSet<CalculationBase> calcBases = new HashSet<CalculationBase>(_mapping.OptionalCalculationBases);

                                var mp = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param, FENROBEXType.Numeric);

                                // Captured before the loop, so every pick below uses the
                                // parameter's original sync interval even though mp.SyncInterval
                                // is overwritten on each attempt.
                                var sync = mp.SyncInterval;
                                bool isSuccess = false;
                                CalculationBase calc = CalculationBase.Average;

                                // Tries calculation bases in the order
                                // GetBestCalcBaseForRealTimeParameter picks them from what
                                // remains, and drops each one that the mapping rejects. With {X,
                                // Y}, X failing and Y matching leaves calc = Y. If every base
                                // fails, calc holds the last one tried; if the set starts empty,
                                // calc stays Average.
                                if (isToGetContinuousC)
                                {
                                    while (calcBases.Count > 0)
                                    {
                                        calc = GetBestCalcBaseInAutoCase.GetBestCalcBaseForRealTimeParameter(sync, calcBases, mp.Quantity);
                                        mp.CalcultionBase = calc;
                                        // Each attempt is recast as an average quantity whose sync
                                        // interval matches the candidate calculation base.
                                        mp.Quantity = QuantityEnum.QAVG;
                                        mp.SyncInterval = GetEqualSyncAndCalcBase.GetSync(calc);
                                        isSuccess = conn.GetParameterFromMapping(ref map, mp);
                                        if (isSuccess)
                                            break;
                                        else
                                            calcBases.Remove(calc);

                                    }
                                }
                                else
                                {
                                    // Outside real-time mode the parameter is looked up once,
                                    // exactly as parsed.
                                    isSuccess = conn.GetParameterFromMapping(ref map, mp);
                                }

                                // Entries are written in a fixed order so the reader can walk the
                                // list in strides of two, or of three in real-time mode.
                                parameterList.Add(param);
                                parameterList.Add(isSuccess.ToString());
                                if (isToGetContinuousC)
                                    parameterList.Add(calc.ToString());

                            }

                            ListValuesContainer<String> ret = new ListValuesContainer<string>(parameterList);
                            #endregion

                            // Returned under JSON_PARAMETERS_LIST_WITH_BOOLEAN_AND_CALC_RESULT
                            // with the request's object ID and operation type.
                            operationResult.AddParamWithValue(StandardConfigurationEnum.JSON_PARAMETERS_LIST_WITH_BOOLEAN_AND_CALC_RESULT, ret);
                            return new OperationResponseRecord(record.ObjectID, record.OperationType, operationResult);


                        }
                        else
                        {
                            return new ErrorRecord(Guid.Empty, PQZStatus.MissingConfiguration);
                        }
                    }
                // Collects parameter names from every JSON_PARAMETERS_LIST entry into one set, so
                // duplicates merge, then starts a real-time session or extends the current one,
                // passing the record's object ID.
                case OperationType.StartRTMeasurmentBySchema:
                    {
                        if (record.OperationConfiguration != null && record.OperationConfiguration.Count > 0)
                        {
                            HashSet<MeasurementParameterBase> paramList = new HashSet<MeasurementParameterBase>();

                            foreach (var confAnValue in record.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                            {
                                // Entries that are not StandardConfiguration come back null from
                                // the cast and are skipped.
                                StandardConfiguration stdConf = confAnValue.ConfigurationParameter as StandardConfiguration;
                                if (stdConf != null && (StandardConfigurationEnum)stdConf.ParameterEnum == StandardConfigurationEnum.JSON_PARAMETERS_LIST)
                                {

                                    // The value is expected to be a string list wrapped in a
                                    // FENROBEXValue.
                                    var valueContainer = confAnValue.ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;

                                    var list = valueContainer.Value.ToList();

                                    foreach (var s in list)
                                    {
                                        var mp = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(s, FENROBEXType.Numeric);
                                        paramList.Add(mp);
                                    }
                                }
                            }

                            // With no names collected, nothing is started, but the same reply
                            // below is still sent.
                            if (paramList.Count() > 0)
                            {
                                conn.StartNewRTSessionOrAddNewParameters(paramList, record.ObjectID);
                            }

                            // The reply carries an empty object ID, UnknownOperation and no
                            // container, whatever was started.
                            return new OperationResponseRecord(Guid.Empty, OperationType.UnknownOperation, null);
                        }
                        else
                        {
                            return new ErrorRecord(Guid.Empty, PQZStatus.MissingConfiguration);
                        }
                    }
                // Stops real-time data once for each JSON_RT_MEASURMENT_TYPE entry present; only
                // the entry's presence matters, and its value is never read.
                case OperationType.StopMeasurment:
                    {
                        if (record.OperationConfiguration != null && record.OperationConfiguration.Count > 0)
                        {

                            foreach (var confAnValue in record.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                            {
                                // The parameter enum and the standard enum value are compared as
                                // ints.
                                if ((int)(confAnValue.ConfigurationParameter as StandardConfiguration).ParameterEnum == (int)StandardConfigurationEnum.JSON_RT_MEASURMENT_TYPE)
                                {
                                    conn.StopRealTimeData();
                                }

                            }

                            return new OperationResponseRecord(Guid.Empty, OperationType.UnknownOperation, null);
                        }
                        else
                        {
                            return new ErrorRecord(Guid.Empty, PQZStatus.MissingConfiguration);
                        }
                    }

                // Tests credentials with the static JsonConnection.ValidateConnection. It leaves
                // the shared connections and both dictionaries untouched.
                case OperationType.VALIDATE_CONNECTION:
                    {
                        if (record.OperationConfiguration != null && record.OperationConfiguration.Count > 0)
                        {

                            string ip = record.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP);

                            string userName;
                            // User name is optional and may stay null; the password is mandatory.
                            record.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME, out userName);

                            string password;
                            if (!record.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_PASSWORD, out password))
                            {
                                return new ErrorRecord(Guid.Empty, PQZStatus.MissingConfiguration);
                            }

                            string port;
                            // The address is built the same way as in TryCreateConnection: IP "X"
                            // with port "8080" becomes "X:8080", and an empty or missing port
                            // leaves "X".
                            if (record.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.J_PORT, out port) && !String.IsNullOrEmpty(port))
                            {
                                ip = ip + ":" + port;
                            }

                            FENROBEXRecordBase response;
                            if (JsonConnection.ValidateConnection(ip, userName, password))
                            {
                                // Unlike the other branches, success here echoes the record's
                                // object ID and an explicit OK status.
                                response = new OperationResponseRecord(record.ObjectID, OperationType.VALIDATE_CONNECTION, PQZStatus.OK, null);
                            }
                            else
                            {
                                response = new ErrorRecord(record.ObjectID, PQZStatus.FailedToMakeConnection);
                            }
                            return response;
                        }
                        else
                        {
                            return new ErrorRecord(Guid.Empty, PQZStatus.MissingConfiguration);
                        }
                    }
                default:
                    {
                        // Unknown operation types are answered per record rather than by throwing.
                        return new ErrorRecord(record.ObjectID, PQZStatus.NotSupportedFunction);
                    }

            }

        }


      
        #endregion
        #endregion

        #region Manage state

        /// <summary>
        /// The enum is stored as its int value; GetThreadSafeGatewatState casts it back.
        /// </summary>
        private void SetThreadSafeGatewatState(GatewayState state)
        {
            int intVal = (int)state;
            _intState = intVal;
        }

        private GatewayState GetThreadSafeGatewatState()
        {
            return (GatewayState)_intState;
        }

        #endregion

        #region IGateway Members

        /// <summary>
        /// Does license required
        /// </summary>
        public bool IsLicenseRequired
        {
            // Agrees with the "IsLicenceRequired" qualification value on the class.
            get { return false; }
        }

        /// <summary>
        /// Gets the Gateway status
        /// </summary>
        public string Status
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// close the the gateway
        /// </summary>
        /// <returns>return the close operation status</returns>
        public IOperationStatus Close()
        {
            GatewayOperationStatus operationStatus = null;
            try
            {
                // Builds a success status only; connections and both dictionaries are left as they
                // are, and per-ID teardown is done by CloseConnection.
                operationStatus = new GatewayOperationStatus(StatusCode.Success);
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                operationStatus = new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
            return operationStatus;
        }

        /// <summary>
        /// Retires one connection ID. The device link is closed only when RemoveConnection reports
        /// through canClose that the link may go. An unknown ID still returns Success.
        /// </summary>
        public IOperationStatus CloseConnection(Guid connectionID)
        {
            GatewayOperationStatus operationStatus = null;
            try
            {
                string ip = string.Empty;
                JsonConnection connection = null;
                lock (_gLock)
                {
                    // The ID entry is removed first, so lookups by this ID fail from here on, even
                    // before the device link is dealt with.
                    if (_jsonConnectionMap.TryGetValue(connectionID, out ip))
                    {
                        _jsonConnectionMap.Remove(connectionID);
                        _jsonConnectionsMapByIP.TryGetValue(ip, out connection);
                    }
                }

                if (connection != null)
                {
                    bool canClose = false;
                    // Called outside _gLock; the connection itself decides, from the IDs it still
                    // holds, whether canClose is set.
                    connection.RemoveConnection(connectionID, out canClose);
                    if (canClose)
                    {
                        connection.CloseConnection();
                        // Callbacks are cleared after closing, which is why the async catch blocks
                        // copy a callback into a local before testing it for null.
                        connection.BinaryCallback = null;
                        connection.BinaryBurstCallback = null;
                        connection.XmlCallback = null;
                        connection.XmlBurstCallback = null;
                        // This removal happens under _gLock, like every other change to these
                        // dictionaries.
                        lock (_gLock)
                        {
                            JsonConnection current;
                            // The key is removed only if it still maps to this same object; a
                            // connection stored under the key by another OpenConnection in the
                            // meantime is kept.
                            if (_jsonConnectionsMapByIP.TryGetValue(ip, out current) && current == connection)
                            {
                                _jsonConnectionsMapByIP.Remove(ip);
                            }
                        }
                    }
                }


                operationStatus = new GatewayOperationStatus(StatusCode.Success);
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                operationStatus = new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
            return operationStatus;

        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion

        #region IGateway Members

        /// <summary>
        /// Initialize gateway
        /// </summary>
        /// <param name="configuration">configuration date</param>
        /// <param name="binaryAsyncRequest">asynchron binary event</param>
        /// <param name="xmlAsyncRequest">asynchron xml event</param>
        /// <param name="binaryRequest">binary request</param>
        /// <param name="xmlRequest">xml request</param>
        public void Initialize(string configuration, Action<Byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            if (xmlRequest == null) throw new ArgumentNullException("xmlRequest");
            // SendRequest and every new connection use the binary delegate stored here, so
            // Initialize has to run before OpenConnection.
            _HostXmlRequestDelegete = xmlRequest;
            _HostBinaryRequestDelegate = binaryRequest;

        }

        public string Request(string request)
        {
            // Decodes, dispatches with no connection and re-encodes; handlers receive null for
            // their connection argument.
            FENROBEXRequest req = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
            return PQZxmlWriter.WriteMessage(HandleRequestResponse(req, null), false);
        }

        /// <summary>
        /// Produces one response record per request record, in the same order, under the request's
        /// ID. Exceptions from handlers without their own catch propagate to the caller.
        /// </summary>
        private FENROBEXResponse HandleRequestResponse(FENROBEXRequest request, JsonConnection connection)
        {
            FENROBEXResponse response = new FENROBEXResponse(request.ID);

            foreach (var rec in request.GetRecords())
            {
                Func<FENROBEXRecordBase, JsonConnection, FENROBEXRecordBase> action;
                if (_handleRecordMapping.TryGetValue(rec.RecordType, out action))
                {
                    FENROBEXRecordBase ret = action(rec, connection);
                    response.AddRecord(ret);
                }
                else
                {
                    // An unregistered record type gets an error record instead of failing the
                    // whole request.
                    ErrorRecord er = new ErrorRecord(rec.ObjectID, PQZStatus.NotSupportedFunction);
                    response.AddRecord(er);
                }
            }
            return response;

        }


        public byte[] Request(byte[] request)
        {
            // Binary counterpart of Request(string), also dispatched with no connection.
            FENROBEXRequest req = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;

            return PQZBinaryWriter.WriteMessage(HandleRequestResponse(req, null));
        }

        /// <summary>
        /// Open the gateway
        /// </summary>
        /// <returns>return the operation status</returns>
        public IOperationStatus Open()
        {
            GatewayOperationStatus operationStatus = null;
            try
            {
                // Mappings load before the state becomes Running; if the mapping folder is
                // missing, DirectoryInfo.GetFiles throws, the failure status carries the message,
                // and the state is left unchanged.
                BuildMappingsForDevice();
                SetThreadSafeGatewatState(GatewayState.Running);
                operationStatus = new GatewayOperationStatus(StatusCode.Success);
            }
            catch (Exception e)
            {
                operationStatus = new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
            return operationStatus;
        }

        private void BuildMappingsForDevice()
        {
            // A fresh map replaces the old one; connections created earlier keep the instance they
            // were given.
            _mapping = new G4JsonMap();
            var cmidDir = new DirectoryInfo(GetMappingFilesPath());
            string cmid;
            foreach (var file in cmidDir.GetFiles())
            {
                // ToLower makes the extension check case-insensitive, so "MAP.XML" is loaded too.
                if (file.Extension.ToLower().Equals(".xml"))
                {
                    cmid = Path.GetFileNameWithoutExtension(file.Name);
                    try
                    {
                        // A file that fails to load is skipped silently and the rest still load,
                        // so Open can succeed with a partial map.
                        _mapping.LoadMapFromDisc(file.FullName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private string GetMappingFilesPath()
        {
            // CodeBase is a file URI, which Uri.LocalPath turns into a local path; the folder used
            // is the one holding the assembly that defines GatewayState.
            string assemblyFolder = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(GatewayState)).CodeBase).LocalPath);
            string pathToMapping = Path.Combine(assemblyFolder, CONFIGURATION_FOLDER_NAME, MAPPINGS_FOLDER_NAME);
            return pathToMapping;
        }

        /// <summary>
        /// Fetches the component's settings from the host, then reuses or creates the connection
        /// for its address, then issues a new connection ID. A fresh GUID is issued on every call,
        /// even when an existing connection is reused.
        /// </summary>
        public IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID)
        {
            connectionID = Guid.Empty;
            GatewayOperationStatus operationStatus = null;
            try
            {
                ConfigurationParameterAndValueContainer cnt;
                var resultTryConfiguration = TryGetConfiguration(componentID, out cnt);
                // Any non-OK status from the settings lookup is reported as "Failed to get IP",
                // whatever the actual status was.
                if (resultTryConfiguration == PQZStatus.OK)
                {
                    JsonConnection connection;
                    bool connctionExsits;
                    var result = TryCreateConnection(componentID, cnt, out connection, out connctionExsits);
                    if (result == PQZStatus.OK)
                    {
                        // Callbacks and the host delegate are set only on a new connection; a
                        // reused connection keeps the callbacks of the component that created it.
                        if (connctionExsits == false)
                        {
                            connection.BinaryCallback = binaryCallback;
                            connection.BinaryBurstCallback = binaryBurstCallback;
                            connection.XmlCallback = xmlCallback;
                            connection.XmlBurstCallback = xmlBurstCallback;
                            connection.SendBinaryRequestToHost = _HostBinaryRequestDelegate;
                        }
                        // The new connection is stored and the new ID is recorded in the same lock
                        // hold, so a lookup never sees the ID without its key.
                        lock (_gLock)
                        {
                            connectionID = Guid.NewGuid();
                            if (connctionExsits == false)
                            {
                                _jsonConnectionsMapByIP[connection.IP] = connection;
                            }

                            _jsonConnectionMap[connectionID] = connection.IP;
                            // The connection records the component/ID pair; CloseConnection later
                            // removes that pair through RemoveConnection.
                            connection.AddComponentID(componentID, connectionID);
                        }
                       
                        operationStatus = new GatewayOperationStatus("Connection is open", StatusCode.Success);
                    }
                    else
                    {
                        // The failure text comes from the status's Description extension.
                        operationStatus = new GatewayOperationStatus(result.Description(), StatusCode.Failure);
                    }

                }
                else
                {
                    operationStatus = new GatewayOperationStatus("Failed to get IP", StatusCode.Failure);
                }


            }
            catch (Exception e)
            {
                operationStatus = new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
            return operationStatus;
        }

        /// <summary>
        /// Returns an existing connection for the address without checking credentials. Otherwise
        /// it needs a password, treats the user name as optional, and reports the result of
        /// Connect.
        /// </summary>
        private PQZStatus TryCreateConnection(Guid componentID, ConfigurationParameterAndValueContainer cnt, out JsonConnection connection, out bool connectioExist)
        {
            connection = null;
            connectioExist = false;
            string ip;
            if (!cnt.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP, out ip))
            {
                return PQZStatus.MissingConfiguration;
            }
            string jPort;
            if (cnt.TryGetConfigurationValue<string>(StandardConfigurationEnum.J_PORT, out jPort) && !String.IsNullOrEmpty(jPort))
            {
                // Example: IP "X" with port "8080" gives key "X:8080". A component configured
                // without a port gets the bare key "X", which does not match "X:8080".
                ip = ip + ":" + jPort;
            }
            lock (_gLock)
            {
                // Only the lookup is locked; the new connection is stored in the dictionary later,
                // by OpenConnection.
                _jsonConnectionsMapByIP.TryGetValue(ip, out connection);
            }

            if (connection != null)
            {
                connectioExist = true;
                return PQZStatus.OK;
            }

            string password;
            if (!cnt.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_PASSWORD, out password))
            {
                return PQZStatus.MissingConfiguration;
            }
            string userName=string.Empty;
            // The empty-string default is overwritten by the out parameter, whatever the lookup
            // finds.
            cnt.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME, out userName);
            

            connection = new JsonConnection(ip, userName, password);

            PQZStatus ret = PQZStatus.FailedToMakeConnection;

            try
            {
                // The mapping is attached only if Connect returns without throwing; on an
                // exception the result stays FailedToMakeConnection and the error is logged.
                ret = connection.Connect();
                connection.Mapping = _mapping;
            }
            catch (Exception e)
            {
                LogError(e.ToString());

            }

            // The connection object is handed back even when the status is not OK, but
            // OpenConnection uses it only on OK.
            return ret;
        }




        /// <summary>
        /// Get configuration that contain the g4 ip, port, user name and password
        /// </summary>
        private PQZStatus TryGetConfiguration(Guid componentID, out ConfigurationParameterAndValueContainer cnt)
        {
            cnt = null;
            // Makes a synchronous round trip through the host's binary delegate and decodes the
            // reply as a response.
            FENROBEXResponse p = (FENROBEXResponse)PQZBinaryReader.ReadMessage(SendRequest(componentID));

            // Only the first record is read: an ErrorRecord yields its status, and anything else
            // is taken to be an InstantConfigurationRecord.
            if (p.GetRecord(0) is ErrorRecord) { return (p.GetRecord(0) as ErrorRecord).Status; }

            InstantConfigurationRecord configurationRecord = p.GetRecord(0) as InstantConfigurationRecord;
            cnt = configurationRecord.Configuration;


            return PQZStatus.OK;
        }

        /// <summary>
        /// Send request for ip , password , user name and port
        /// </summary>
        private byte[] SendRequest(Guid componentID)
        {
            // Encodes the request to binary and blocks until the host's delegate returns the
            // encoded reply.
            byte[] bReq = PQZBinaryWriter.WriteMessage(BuildDeviceConfigurationRequest(componentID));
            return _HostBinaryRequestDelegate(bReq);
        }
        /// <summary>
        /// Request for ip , password , user name and port
        /// </summary>
        private FENROBEXRequest BuildDeviceConfigurationRequest(Guid componentID)
        {
            // The record is addressed to the component, so the host answers with that component's
            // settings.
            GetInstantConfigurationRecord configurationRecord = new GetInstantConfigurationRecord(componentID);

            List<StandardConfigurationEnum> confsList = new List<StandardConfigurationEnum>();
            confsList.Add(StandardConfigurationEnum.STD_DEVICE_IP);
            confsList.Add(StandardConfigurationEnum.STD_PASSWORD);
            confsList.Add(StandardConfigurationEnum.STD_USER_NAME);
            confsList.Add(StandardConfigurationEnum.J_PORT);

            foreach (StandardConfigurationEnum itemEnum in confsList)
            {
                // Each parameter descriptor comes from the StandardConfigurationMapping singleton
                // for the matching enum value.
                ConfigurationParameterBase parameter = StandardConfigurationMapping.Instance.
                    GetParameterBase(itemEnum);
                configurationRecord.RequestedParameters.Add(parameter);
            }


            // The request gets a fresh ID, which HandleRequestResponse-style replies echo back.
            FENROBEXRequest r = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            r.AddRecord(configurationRecord);

            return r;
        }

        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {

            response = null;
            try
            {
                JsonConnection con;
                // When the ID is unknown or its key has no connection, con stays null and the
                // request is never decoded.
                GetConnectionThread_Save(ConnectionID, out con);

                if (con == null)
                    return new GatewayOperationStatus("fail to get connection", StatusCode.Failure);

                var req = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
                // Runs synchronously on the caller's thread, and any handler exception becomes a
                // failure status with its message after being logged.
                var resp = HandleRequestResponse(req, con);
                response = PQZxmlWriter.WriteMessage(resp, false);
                return new GatewayOperationStatus(StatusCode.Success);
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
        }

        /// <summary>
        /// Resolves ID, then key, then connection within one hold of _gLock. It returns false when
        /// the ID is unknown or its key no longer has a connection.
        /// </summary>
        private bool GetConnectionThread_Save(Guid ConnectionID , out JsonConnection connection)
        {
            connection = null;
            lock (_gLock)
            {
                string ip;
                _jsonConnectionMap.TryGetValue(ConnectionID, out ip);

                if (!String.IsNullOrEmpty(ip))
                {
                    return _jsonConnectionsMapByIP.TryGetValue(ip, out connection);
                }
            }

            return false;
        }

        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
        {
            response = null;
            try
            {
                string ip = string.Empty;
                JsonConnection conn = null;
                lock (_gLock)
                {
                    // Same two-step lookup as GetConnectionThread_Save, written out inline.
                    _jsonConnectionMap.TryGetValue(ConnectionID, out ip);
                    if (!String.IsNullOrEmpty(ip))
                    {
                        _jsonConnectionsMapByIP.TryGetValue(ip, out conn);
                    }
                }
                if (conn == null)
                    return new GatewayOperationStatus("fail to get connection", StatusCode.Failure);

                var req = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
                var resp = HandleRequestResponse(req, conn);
                response = PQZBinaryWriter.WriteMessage(resp);

                return new GatewayOperationStatus(StatusCode.Success);
            }
            catch (Exception e)
            {
                // Unlike the XML overload, only the exception message is logged, not the full
                // exception text.
                LogError(e.Message);
                return new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
        }

        /// <summary>
        /// Returns Success as soon as the work is queued. The real result arrives later through the
        /// connection's XmlCallback. If the work fails, the error is logged and reported through
        /// XmlCallback with a failure status.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, string request)
        {
            try
            {
                JsonConnection conn=null;
                string ip = string.Empty;
                lock (_gLock)
                {
                    // The connection is resolved before queuing, so an unknown ID fails
                    // immediately and synchronously.
                    _jsonConnectionMap.TryGetValue(ConnectionID, out ip);
                    if (!String.IsNullOrEmpty(ip))
                    {
                        _jsonConnectionsMapByIP.TryGetValue(ip, out conn);
                    }
                }
                if (conn == null)
                    return new GatewayOperationStatus("fail to get connection", StatusCode.Failure);

                // The task captures the resolved connection; a later CloseConnection does not stop
                // work already queued.
                Task.Factory.StartNew(() =>
                {
                    try
                    {

                        var req = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
                        var resp = HandleRequestResponse(req, conn);
                        var response = PQZxmlWriter.WriteMessage(resp, false);
                        IOperationStatus status = new GatewayOperationStatus(StatusCode.Success);
                        conn.XmlCallback(ConnectionID, requestID, response, status, null);
                    }
                    catch (Exception e)
                    {
                        LogError(e.ToString());
                        // The callback is copied to a local and tested, because CloseConnection
                        // can set it to null from another thread.
                        var callback = conn.XmlCallback;
                        if (callback != null)
                            callback(ConnectionID, requestID, null, new GatewayOperationStatus(e.Message, StatusCode.Failure), e);
                    }
                }).ConfigureAwait(false);

                return new GatewayOperationStatus(StatusCode.Success);
            }
            catch (Exception e)
            {
                return new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
        }

        /// <summary>
        /// Binary version of RequestDeviceAsync; the result arrives through BinaryCallback, and
        /// failures are logged and reported through BinaryCallback with a failure status.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            try
            {
                string ip = string.Empty;
                JsonConnection conn = null;
                lock (_gLock)
                {
                    _jsonConnectionMap.TryGetValue(connectionID, out ip);
                    if (!String.IsNullOrEmpty(ip))
                    {
                        // Same synchronous lookup as the XML overload; only the decoding and the
                        // callback differ.
                        _jsonConnectionsMapByIP.TryGetValue(ip, out conn);
                    }
                }

                if (conn == null)
                    return new GatewayOperationStatus("fail to get connection", StatusCode.Failure);

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var req = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
                        var resp = HandleRequestResponse(req, conn);
                        var response = PQZBinaryWriter.WriteMessage(resp);
                        IOperationStatus status = new GatewayOperationStatus(StatusCode.Success);
                        conn.BinaryCallback(connectionID, requestID, response, status, null);
                    }
                    catch (Exception e)
                    {
                        LogError(e.ToString());
                        // The same local copy guards against BinaryCallback being cleared by
                        // CloseConnection.
                        var callback = conn.BinaryCallback;
                        if (callback != null)
                            callback(connectionID, requestID, null, new GatewayOperationStatus(e.Message, StatusCode.Failure), e);
                    }
                }).ConfigureAwait(false);

                return new GatewayOperationStatus(StatusCode.Success);
            }
            catch (Exception e)
            {
                return new GatewayOperationStatus(e.Message, StatusCode.Failure);
            }
        }



        /// <summary>
        /// Resume the gateway
        /// </summary>
        /// <returns>return the gateway status</returns>
        public IOperationStatus Resume()
        {
            // Throws instead of returning a failure status, so callers must be ready for an
            // exception.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Suspend the gateway
        /// </summary>
        /// <returns></returns>
        public IOperationStatus Suspend()
        {

            // Same as Resume: the caller gets an exception rather than a status.
            throw new NotSupportedException();
        }

        #endregion


        /// <summary>
        /// Writes an error entry to the application event log
        /// </summary>
        /// <param name="s"></param>
        public static void LogError(string s)
        {
            try
            {
                // Writes with source name "Application", a "Json.Gateway: " prefix and fixed event
                // ID 102. Any exception from the write, such as a missing or uncreatable source,
                // is swallowed so that logging never throws into callers.
                EventLog.WriteEntry("Application", "Json.Gateway: " + s, EventLogEntryType.Error, 102);
            }
            catch (Exception)
            {
            }
        }

        public static void LogWarning(string s)
        {
            try
            {
                // Same as LogError but with the Warning entry type.
                EventLog.WriteEntry("Application", "Json.Gateway: " + s, EventLogEntryType.Warning, 102);
            }
            catch (Exception)
            {
            }
        }

        public static void LogInfo(string s)
        {
            try
            {
                // Same as LogError but with the Information entry type.
                EventLog.WriteEntry("Application", "Json.Gateway: " + s, EventLogEntryType.Information, 102);
            }
            catch (Exception)
            {
            }
        }

        static void Log(string s, EventLogEntryType et)
        {
            try
            {
                // The general form, where the caller chooses the entry type.
                EventLog.WriteEntry("Application", "Json.Gateway: " + s, et, 102);
            }
            catch (Exception)
            {
            }
        }
    }
}
