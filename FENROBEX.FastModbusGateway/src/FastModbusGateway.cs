/*
 * Gateway add-in that answers host requests about Modbus devices, sharing one connection per
 * device address. Open loads every mapping file beside the assembly into _deviceMappings and
 * _deviceRanges. OpenConnection then asks the host, through the synchronous delegates stored by
 * Initialize, for a component's configuration and parameters. It issues a connection ID mapped to
 * one shared FastModbusConnection per IP or serial port name. The Request, RequestDevice and
 * RequestDeviceAsync overloads decode PQZ XML or binary messages, build a response in
 * HandleRequestResponse and encode it back; the async overloads reply through callbacks held on
 * the shared connection. CloseConnection drops an ID and closes the connection once no ID uses it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FENROBEX.Data;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Modbus.Connections;
using FENROBEX.Modbus.Contracts;
using FENROBEX.Modbus.Enums;
using FENROBEX.Modbus.Models;
using FENROBEX.AddOn.Views;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;

namespace FENROBEX.FastModbusGateway
{
    /// <summary>
    /// System.AddIn discovers the class through these attributes. The qualification data asks for a
    /// separate AppDomain named for this add-in and gives the add-on code and display name. It also
    /// marks no licence as needed, in line with IsLicenseRequired.
    /// </summary>
    [System.AddIn.AddIn("FastModbusGateway", Version="1.0.0.2")]
    [System.AddIn.Pipeline.QualificationData("Isolation", "FastModbusGatewayAppDomain")]
    [System.AddIn.Pipeline.QualificationData("AddOnCode", "FastModbusGateway")]
    [System.AddIn.Pipeline.QualificationData("IsLicenceRequired","false")]
    [System.AddIn.Pipeline.QualificationData("DisplayName","Fast modbus")]
    public class FastModbusGateway:IGateway
    {
        /// <summary>
        /// GetMappingFilesPath combines these two names into the Configurations\Mappings subfolder
        /// of the assembly's directory, which Open scans for map files.
        /// </summary>
        const string CONFIGURATION_FOLDER_NAME = "Configurations";
        const string MAPPINGS_FOLDER_NAME = "Mappings";

        /// <summary>
        /// Host XML delegate stored by Initialize. GetDeviceConfigurationFromHost and GetParameters
        /// send their requests through it, so both need Initialize to have run. Until then the
        /// field is null.
        /// </summary>
        private Func<string, string> _HostXmlRequestDelegete = null;
        /// <summary>
        /// Host binary delegate stored by Initialize. It is not called in this class;
        /// OpenConnection passes it to Init of each newly created shared connection.
        /// </summary>
        private Func<byte[], byte[]> _HostBinaryRequestDelegate = null;
        /// <summary>
        /// Parsed maps keyed by the map file name without extension. Open fills it, and
        /// OpenConnection, INIT_REALTIME_FETCHING_PROCESS and DEVICE_COMMAND look maps up by the
        /// map name in a component's configuration. GET_AVAILABLE_MAP_NAMES reads it too. It is a
        /// plain Dictionary, and BuildMappingsForDevice is its only writer.
        /// </summary>
        private readonly Dictionary<string, ModbusMapping> _deviceMappings;
        /// <summary>
        /// Range pairs parsed from each map file, stored under the same keys as _deviceMappings.
        /// OpenConnection hands the list for the component's map to Init of a new connection.
        /// </summary>
        private readonly Dictionary<string, List<Tuple<int, int>>> _deviceRanges;
        /// <summary>
        /// One shared connection per key. The key is the IP without port for TCP devices and the
        /// serial port name otherwise. The dictionary is concurrent because host calls and tasks
        /// queued by RequestDeviceAsync can read it while OpenConnection and CloseConnection change
        /// it.
        /// </summary>
        private readonly ConcurrentDictionary<string, FastModbusConnection> _connectionMap;
        /// <summary>
        /// Maps each issued connection ID to the key of its shared connection in _connectionMap.
        /// Several IDs can hold the same key, one per component. CloseConnection scans the values
        /// to learn whether any ID still uses a key.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, string> _connectionIDToIPMap;
        /// <summary>
        /// List-type configuration whose Values hold one entry per loaded map name, in load order.
        /// GET_DEVICE_SETTINGS and GetGatewayParameters report it with its first value as the
        /// default map.
        /// </summary>
        private CustomConfiguration _modbusMappingConfig;
        /// <summary>
        /// Open sets this to Running after the maps load. Only the async request paths read it, and
        /// they reject requests while it is Suspended or Closed.
        /// </summary>
        private GatewayState _state;

        /// <summary>
        /// Status is always empty and no licence is ever required; neither value depends on the
        /// gateway's state.
        /// </summary>
        public string Status => string.Empty;
        public bool IsLicenseRequired => false;


        /// <summary>
        /// The constructor only creates empty collections and the map-list configuration, and
        /// starts the logger. No map files are read until Open, so any map lookup made before Open
        /// finds nothing.
        /// </summary>
        public FastModbusGateway()
        {
            _deviceMappings = new Dictionary<string, ModbusMapping>();
            _deviceRanges = new Dictionary<string, List<Tuple<int, int>>>();
            _connectionMap = new ConcurrentDictionary<string, FastModbusConnection>();
            _connectionIDToIPMap = new ConcurrentDictionary<Guid, string>();
            // The code string and List type match the custom configuration that
            // BuildDeviceConfigurationRequest asks the host for. Values starts empty;
            // BuildMappingsForDevice adds one string value per map file.
            _modbusMappingConfig = new CustomConfiguration("MODBUS_GATEWAY_MAPPING_CODES", FENROBEXType.List,
                new ConfigurationParameterDetails()
                {
                    IsDeviceParameter = false,
                    Description = "Modbus gateway map",
                    IsAdminCanEdit = false,
                    IsValuesExtendable = false,
                    Values = new List<Data.Common.Values.BaseValue>()
                });
            // GetDeviceConfigurationFromHost and GetParameters write to LogWrapper, so the logger
            // is started here before either can run.
            LogWrapper.InitLogger();
        }

        /// <summary>
        /// Close reports success at once. It does not touch _connectionMap or _connectionIDToIPMap;
        /// shared connections are only closed through CloseConnection.
        /// </summary>
        public IOperationStatus Close()
        {
            return new OperationStatus()
            {
                StatusCode = StatusCode.Success, StatusDescription = ""
            };
        }

        /// <summary>
        /// An unknown connection ID changes nothing and still returns success. Suppose IDs A and B
        /// are both open on one IP. Closing A only removes A's component from the shared
        /// connection. Closing B then removes the IP entry and, once the connection reports itself
        /// empty, clears its callbacks and closes it.
        /// </summary>
        public IOperationStatus CloseConnection(Guid connectionID)
        {
            if (_connectionIDToIPMap.TryGetValue(connectionID, out string ip))
            {
                // Remove key connectionID from dict
                _connectionIDToIPMap.TryRemove(connectionID, out _);
                // The shared connection for an IP is torn down only when no other connection ID
                // still points at that IP. The check runs after this ID has been removed, so the
                // last caller for the IP takes this branch.
                if (!_connectionIDToIPMap.Values.Contains(ip)) // no more connectionIDs connected to that ip
                {
                    // TryRemove drops the IP entry before the component is detached. A later
                    // OpenConnection for the same IP will therefore build a new
                    // FastModbusConnection instead of reusing this one.
                    if (_connectionMap.TryRemove(ip, out FastModbusConnection connection))
                    {
                        // This component's fetching status is set to not fetching before the next
                        // step removes the component from the connection.
                        if (connection.TryGetCompIDByConnectionID(connectionID, out Guid componentID))
                            connection.UpdateFetchingDataStatus(componentID, FetchingDataStatusEnum.ComponentIsNotFetchingData, FileFetcherStatusEnum.NoData);
                        connection.RemoveComponentByConnectionID(connectionID);
                        // Callbacks are cleared before CloseConnection, so nothing left in flight
                        // on this connection can call back into the host after it is closed.
                        if (connection.IsEmpty())
                        {
                            connection.BinaryCallback = null;
                            connection.BinaryBurstCallback = null;
                            connection.XmlCallback = null;
                            connection.XmlBurstCallback = null;
                            connection.CloseConnection();
                        }
                    }
                }
                else // still some connectionIDs using this ip
                {
                    // Another ID still uses this IP, so the connection stays in _connectionMap and
                    // stays open. Only this ID's component is removed from it.
                    if (_connectionMap.TryGetValue(ip, out FastModbusConnection conn))
                        conn.RemoveComponentByConnectionID(connectionID);
                }
            }
            // Success is returned on every path, including IDs that were never opened.
            return new OperationStatus()
            {
                StatusCode = StatusCode.Success, StatusDescription = ""
            };
        }

        /// <summary>
        /// Stores the two synchronous host delegates used for configuration and parameter lookups.
        /// It must run before OpenConnection, which reads the component configuration through the
        /// XML delegate.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // Both synchronous host delegates are required, because configuration and parameter
            // lookups call them. The async delegates are not stored.
            if (xmlRequest == null || binaryRequest == null)
            {
                throw new ArgumentNullException("RequestDelegate");
            }
            _HostXmlRequestDelegete = xmlRequest;
            _HostBinaryRequestDelegate = binaryRequest;
        }

        /// <summary>
        /// Assembly.CodeBase is a file URI, so it goes through Uri.LocalPath before
        /// GetDirectoryName. For an assembly loaded from &lt;dir&gt;\FastModbusGateway.dll the
        /// result is &lt;dir&gt;\Configurations\Mappings.
        /// </summary>
        private string GetMappingFilesPath()
        {
            // CodeBase is used so the path points at the plug-in's own install folder, even when
            // it runs in its own AppDomain. Maps are read from Configurations\Mappings beside the
            // assembly.
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetAssembly((typeof(FastModbusGateway))).CodeBase).LocalPath), CONFIGURATION_FOLDER_NAME, MAPPINGS_FOLDER_NAME);
        }

        /// <summary>
        /// Open loads the maps and marks the gateway Running. Any exception, such as a missing
        /// mappings folder or a duplicate map name, is returned as a Failure status, and _state
        /// then keeps its earlier value.
        /// </summary>
        public IOperationStatus Open()
        {
            OperationStatus retStatus = null;
            try
            {
                // Maps loaded before a failing file stay in the dictionaries, since
                // BuildMappingsForDevice does not undo earlier Adds.
                BuildMappingsForDevice();
                _state = GatewayState.Running;
                retStatus = new OperationStatus(string.Empty, StatusCode.Success);
            }
            catch (Exception e)
            {
                // e.ToString() carries the exception type, message and stack trace into the status
                // description.
                retStatus = new OperationStatus(e.ToString(), StatusCode.Failure);
            }
            return retStatus;
        }

        /// <summary>
        /// Each file in the mappings folder becomes one map, keyed by its file name without
        /// extension. Two files with the same base name, or calling Open twice, make Dictionary.Add
        /// throw. Open then reports that exception as a failure.
        /// </summary>
        private void BuildMappingsForDevice()
        {
            // Creating the DirectoryInfo does not check that the folder exists. GetFiles below
            // throws when it does not, and Open reports that as a failure.
            var mapping = new DirectoryInfo(GetMappingFilesPath());

            string name;
            Dictionary<string, ModbusParameter> mappingParameters;
            HashSet<CalculationBase> optionalCalcBases;
            List<Tuple<int, int>> ranges;

            // Every file in the folder is treated as a map, whatever its extension, and subfolders
            // are not searched. The enumeration order decides which name comes first in
            // _modbusMappingConfig and so becomes the reported default.
            foreach (FileInfo file in mapping.GetFiles())
            {
                // The file is opened read-only with FileShare.Read, so other readers can open it
                // at the same time. The using block closes it after parsing.
                using (FileStream fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    name = Path.GetFileNameWithoutExtension(file.Name);
                    // ParseConfigMapping reads the stream and returns the parameter table, the
                    // optional calculation bases and the range list through its out arguments.
                    ModbusMapping.ParseConfigMapping(fileStream, out mappingParameters,
                        out optionalCalcBases, out ranges);
                    ModbusMapping deviceMapping = new ModbusMapping(mappingParameters, optionalCalcBases, name);
                    // If Add throws on a duplicate name, the range list and map-list value for
                    // that file are not added, and the loop stops there.
                    _deviceMappings.Add(name, deviceMapping);
                    _deviceRanges.Add(name, ranges);
                    // Each name is added to the host-facing list with List type, the same type the
                    // map-list configuration was created with.
                    _modbusMappingConfig.Details.Values.Add(new FENROBEXValue<string>(name, FENROBEXType.List));
                }
            }
        }

        /// <summary>
        /// Non-device request path. The XML message is decoded, handled with no connection and no
        /// connection ID, and encoded back as XML. Records that only use gateway state, such as map
        /// names, settings and Ping, are the ones that produce results here. Exceptions are not
        /// caught and reach the caller.
        /// </summary>
        public string Request(string request)
        {
            var fenrobexRequestBase = PQZxmlReader.ReadMessage(request, null, false) as FENROBEXRequest;
            var response = HandleRequestResponse(fenrobexRequestBase);
            return PQZxmlWriter.WriteMessage(response, false, null, false);
        }

        /// <summary>
        /// Binary counterpart of the XML Request. It decodes with PQZBinaryReader, handles the
        /// request without a connection, and writes the reply with PQZBinaryWriter.
        /// </summary>
        public byte[] Request(byte[] request)
        {
            var fenrobexRequestBase = PQZBinaryReader.ReadMessage(request, null, false) as FENROBEXRequest;
            var response = HandleRequestResponse(fenrobexRequestBase);
            return PQZBinaryWriter.WriteMessage(response, null);
        }


        /// <summary>
        /// Synchronous device request. The connection ID is resolved to its key through
        /// _connectionIDToIPMap, then to the shared connection. An unknown ID or key gives a
        /// Failure status and a null response. Any exception while decoding, handling or encoding
        /// gives a Failure status carrying the full exception text.
        /// </summary>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
        {
            // response is set first so every return path, the catch included, leaves it assigned;
            // it stays null on failure.
            response = null;
            try
            {
                var fenrobexRequestBase = PQZBinaryReader.ReadMessage(request, null, false) as FENROBEXRequest;
                if (_connectionIDToIPMap.TryGetValue(ConnectionID, out string ip) &&
                    _connectionMap.TryGetValue(ip, out FastModbusConnection connection))
                {
                    var resp = HandleRequestResponse(fenrobexRequestBase, connection, ConnectionID);
                    response = PQZBinaryWriter.WriteMessage(resp, null);
                    return new OperationStatus("", StatusCode.Success);
                }
                return new OperationStatus("fail to get connection", StatusCode.Failure);

            }
            catch (Exception e)
            {
                return new OperationStatus(e.ToString(), StatusCode.Failure);
            }
        }

        /// <summary>
        /// XML counterpart of the binary RequestDevice, with the same lookup order and the same
        /// failure statuses.
        /// </summary>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {
            response = null;
            try
            {
                var fenrobexRequestBase = PQZxmlReader.ReadMessage(request, null, false) as FENROBEXRequest;
                if (_connectionIDToIPMap.TryGetValue(ConnectionID, out string ip)&&
                    _connectionMap.TryGetValue(ip,out FastModbusConnection connection))
                {
                    // The connection ID is passed so operations that look up a component by
                    // connection ID find the right one.
                    var resp = HandleRequestResponse(fenrobexRequestBase, connection, ConnectionID);
                    response = PQZxmlWriter.WriteMessage(resp, false, null, false);
                    return new OperationStatus("", StatusCode.Success);
                }
                return new OperationStatus("fail to get connection", StatusCode.Failure);
                
            }
            catch (Exception e)
            {
                return new OperationStatus(e.ToString(), StatusCode.Failure);
            }
        }

        /// <summary>
        /// Checks run in order: gateway state, then the connection ID, then the shared connection
        /// for its key. Each miss returns its own Failure status and queues nothing. Once queued,
        /// the task works on the connection object found here, even if CloseConnection removes it
        /// from the map before the task runs.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            // Only the async paths check the gateway state. The request itself runs on a task pool
            // thread, and this method returns success as soon as the task is queued.
            if (_state == GatewayState.Suspended || _state == GatewayState.Closed)
            {
                return new OperationStatus("Gateway is closed or suspended", StatusCode.Failure);
            }

            if (_connectionIDToIPMap.TryGetValue(connectionID, out var ip))
            {
                if (_connectionMap.TryGetValue(ip, out var connection))
                {
                    // StartNew runs the handler on the default scheduler, so the request is
                    // processed on a thread pool thread. OnBinaryRequestAsync catches exceptions
                    // from decoding and handling itself.
                    Task.Factory.StartNew(() =>
                    {
                        OnBinaryRequestAsync(connectionID, requestID, request, ip, connection);
                    });
                }
                else
                {
                    return new OperationStatus("Connection doesn't exist", StatusCode.Failure);
                }
            }
            else
            {
                return new OperationStatus("IP doesn't exist", StatusCode.Failure);
            }

            // Success here only means the request was queued. The real outcome arrives through the
            // connection's BinaryCallback.
            return OperationStatus.SuccessfullStatus;
        }


        /// <summary>
        /// XML counterpart of the binary RequestDeviceAsync. The reply arrives through the
        /// connection's XmlCallback.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, string request)
        {
            if (_state == GatewayState.Suspended || _state == GatewayState.Closed)
            {
                return new OperationStatus("Gateway is closed or suspended", StatusCode.Failure);
            }

            if (_connectionIDToIPMap.TryGetValue(ConnectionID, out var ip))
            {
                if (_connectionMap.TryGetValue(ip, out var connection))
                {
                    Task.Factory.StartNew(() =>
                    {
                        OnXMLRequestAsync(ConnectionID, requestID, request, ip, connection);
                    });
                }
                else
                {
                    return new OperationStatus("Connection doesn't exist", StatusCode.Failure);
                }
            }
            else
            {
                return new OperationStatus("IP doesn't exist", StatusCode.Failure);
            }
            return OperationStatus.SuccessfullStatus;
        }

        /// <summary>
        /// Resume and Suspend only report success and leave _state as it is, so they do not affect
        /// the Suspended check in the async paths.
        /// </summary>
        public IOperationStatus Resume()
        {
            return OperationStatus.SuccessfullStatus;
        }

        public IOperationStatus Suspend()
        {
            return OperationStatus.SuccessfullStatus;
        }



        /// <summary>
        ///     Handles async coming binary request from DeviceManager and sends back a binary message
        /// </summary>
        /// <param name="connectionID"></param>
        /// <param name="requestID"></param>
        /// <param name="request"></param>
        /// <param name="ip"></param>
        /// <param name="connection"></param>
        private void OnBinaryRequestAsync(Guid connectionID, Guid requestID, byte[] request, string ip, FastModbusConnection connection)
        {
            byte[] ret = null;
            try
            {
                // These are the same decode, handle and encode steps as RequestDevice, run on the
                // task's thread.
                var fenrobexRequestBase = PQZBinaryReader.ReadMessage(request, null, false) as FENROBEXRequest;
                ret = PQZBinaryWriter.WriteMessage(HandleRequestResponse(fenrobexRequestBase, connection, connectionID), null);
                OperationStatus status = new OperationStatus("", StatusCode.Success);
                // The reply is delivered through the callback stored on the shared connection,
                // which belongs to the first component that opened that IP.
                connection.BinaryCallback(connectionID, requestID, ret, status, null);
            }
            catch (Exception e)
            {
                // Only the exception message, not the stack trace, goes into the status. The
                // exception itself is passed as the callback's last argument.
                OperationStatus status = new OperationStatus(e.Message, StatusCode.Failure);
                // Without a binary callback on the connection the failure is dropped, since there
                // is nowhere to send it.
                if (connection != null && connection.BinaryCallback != null)
                {
                    // On failure the host still receives a binary reply, carrying an ErrorRecord
                    // for this request ID.
                    FENROBEXResponse response = new FENROBEXResponse(requestID);
                    // The error record has a null object ID, so it is tied to no single record of
                    // the request.
                    response.AddRecord(new ErrorRecord(null, Data.Common.PQZStatus.ERR_FAILED_TO_EXECUTE_REQUECT));
                    ret = PQZBinaryWriter.WriteMessage(response, null);
                    connection.BinaryCallback(connectionID, requestID, ret, status, e);
                }
            }
        }
        
        /// <summary>
        ///     Handles async coming xml request from DeviceManager and sends back an xml message
        /// </summary>
        /// <param name="connectionID"></param>
        /// <param name="requestID"></param>
        /// <param name="request"></param>
        /// <param name="ip"></param>
        /// <param name="connection"></param>
        private void OnXMLRequestAsync(Guid connectionID, Guid requestID, string request, string ip, FastModbusConnection connection)
        {
            // XML counterpart of OnBinaryRequestAsync. On success the encoded reply goes to the
            // connection's XmlCallback with a null exception.
            string ret = null;
            try
            {
                var fenrobexRequestBase = PQZxmlReader.ReadMessage(request, null, false) as FENROBEXRequest;
                ret = PQZxmlWriter.WriteMessage(HandleRequestResponse(fenrobexRequestBase, connection, connectionID), false, null, false);
                OperationStatus status = new OperationStatus("", StatusCode.Success);
                connection.XmlCallback(connectionID, requestID, ret, status, null);
            }
            catch (Exception e)
            {
                // The failure status carries only e.Message; the exception object goes to the
                // callback.
                OperationStatus status = new OperationStatus(e.Message, StatusCode.Failure);
                // When parsing or handling fails, ret is still null when it is passed to the
                // callback.
                if (connection != null && connection.BinaryCallback != null)
                    connection.XmlCallback(connectionID, requestID, ret, status, e);

            }
        }

        /// <summary>
        /// Each request record produces at most one response record. Unknown record and operation
        /// types produce ERR_UNSUPPORTED records, so a request with several records still gets a
        /// reply for every record that is handled.
        /// </summary>
        private FENROBEXResponse HandleRequestResponse(FENROBEXRequest request, FastModbusConnection conn = null, Guid connectionId = default(Guid))
        {
            // The response carries the request's ID so the host can match it to the request.
            FENROBEXResponse response = new FENROBEXResponse(request.ID);
            // Records are handled in request order, and each appends its reply record at once, so
            // response records keep that order.
            foreach (var rec in request.GetRecords())
            {
                switch (rec.RecordType)
                {
                    // The connection returns value pairs for the parameters requested for the
                    // record's object. Each pair is copied into the container with an OK status,
                    // and the container goes back as one InstantDataRecord.
                    case RecordType.GetInstantData:
                        {
                            try
                            {
                                GetInstantDataRecord getInstantDataRec = rec as GetInstantDataRecord;
                                // conn is null on the non-device Request overloads, so this record
                                // type only works through the device request paths.
                                var recValues = conn.GetInstantData(getInstantDataRec.ObjectID, getInstantDataRec.Parameters);
                                MeasurementParameterAndValueContainer container = new MeasurementParameterAndValueContainer();
                                foreach (KeyValuePair<MeasurementParameterBase, BaseValue> item in recValues)
                                {
                                    container.Add(item.Key, item.Value, Data.Common.PQZStatus.OK);
                                }
                                InstantDataRecord instantData = new InstantDataRecord(getInstantDataRec.ObjectID, container);
                                response.AddRecord(instantData);
                            }
                            catch (Exception e)
                            {
                                // An exception message that names a PQZStatus member is passed
                                // through as that status. Any other message maps to a generic
                                // execution failure.
                                if (!Enum.TryParse(e.Message, out Data.Common.PQZStatus status))
                                    status = Data.Common.PQZStatus.ERR_FAILED_TO_EXECUTE_REQUECT;
                                // The error record keeps the failed record's object ID, so the
                                // host can tell which record failed.
                                ErrorRecord errorRec = new ErrorRecord(rec.ObjectID, status);
                                response.AddRecord(errorRec);
                            }
                            break;
                        }

                    // Noise analysis is always answered as unsupported, with or without a
                    // connection.
                    case RecordType.GET_NOISE_ANALYSIS:
                        {
                            ErrorRecord error = new ErrorRecord(rec.ObjectID, Data.Common.PQZStatus.ERR_UNSUPPORTED_IN_THIS_DEVICE);
                            response.AddRecord(error);
                            break;
                        }

                    // The requested configuration parameters are read from the shared connection.
                    // They are returned in one InstantConfigurationRecord for the record's object.
                    case RecordType.GetInstantConfiguration:
                        {
                            try
                            {
                                GetInstantConfigurationRecord getInstantConfigurationRec = rec as GetInstantConfigurationRecord;
                                HashSet<ConfigurationParameterBase> confsFromDevice = getInstantConfigurationRec.RequestedParameters;
                                ConfigurationParameterAndValueContainer container = conn.GetConfigurationsValues(confsFromDevice);
                                InstantConfigurationRecord instant = new InstantConfigurationRecord(getInstantConfigurationRec.ObjectID, container);
                                response.AddRecord(instant);

                            }
                            catch (Exception e)
                            {
                                if (!Enum.TryParse(e.Message, out Data.Common.PQZStatus status))
                                    status = Data.Common.PQZStatus.ERR_FAILED_TO_EXECUTE_REQUECT;
                                // As with instant data, the error keeps the record's object ID.
                                ErrorRecord errorRec = new ErrorRecord(rec.ObjectID, status);
                                response.AddRecord(errorRec);
                            }
                            break;
                        }

                    // Operation requests are dispatched on OperationType. Each handled type
                    // appends at most one record, and any type not listed gets
                    // ERR_UNSUPPORTED_IN_THIS_DEVICE.
                    case RecordType.OperationRequest:
                        {
                            OperationRequestRecord operationRequstRecord = rec as OperationRequestRecord;
                            switch (operationRequstRecord.OperationType)
                            {
                                // Answers with the gateway's default device settings. Nothing here
                                // reads from the connection, so it also works through the
                                // non-device Request overloads.
                                case OperationType.GET_DEVICE_SETTINGS:
                                    {
                                        ConfigurationParameterAndValueContainer container =
                                            new ConfigurationParameterAndValueContainer();
                                        // The first loaded map name is reported as the default.
                                        // This needs Open to have loaded at least one map file.
                                        container.Add(this._modbusMappingConfig,
                                            _modbusMappingConfig.Details.Values.First());
                                        // These are fixed defaults offered to the host. They are
                                        // not read from any device.
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, 5001u);
                                        // FC4 and FC3 are both offered as 16 bits, with BIG_ENDIAN
                                        // false. GetDeviceConfigurationFromHost falls back on
                                        // different values when the host sends nothing: 32 bits
                                        // for FC3 and big endian true.
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4));
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, 159);
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4));
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL), new FENROBEXValue<bool>(true, FENROBEXType.BOOL));
                                        OperationResponseRecord getSettingsResponseRecord = new OperationResponseRecord(operationRequstRecord.ObjectID, operationRequstRecord.OperationType, container);
                                        response.AddRecord(getSettingsResponseRecord);
                                        break;
                                    }
                                // Returns the full default set for a gateway device: a blank IP,
                                // port 5001, slave ID 159 and the first map name. It then adds
                                // byte and word order, angle units, timestamp handling, time zone
                                // and format, the register limit, the energy multiplier flag and
                                // the power factor range flag.
                                case OperationType.GetGatewayParameters:
                                    {
                                        ConfigurationParameterAndValueContainer container =
                                            new ConfigurationParameterAndValueContainer();
                                        // The IP is left blank for the host to fill in.
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_IP, "");
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, 5001u);
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, 159);
                                        container.Add(_modbusMappingConfig,
                                            _modbusMappingConfig.Details.Values.First());
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4));
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4));
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                                        // Here HIGH_WORD_FIRST defaults to false, while
                                        // GET_DEVICE_SETTINGS reports true.
                                        container.Add(new CustomConfiguration(CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_IS_DEVICE_ANGLE_UNITS_DEGREES, true);
                                        container.AddParamWithValue(StandardConfigurationEnum.USE_HOST_TIMESTAMP, false);
                                        // Up to 100 registers per combined request is offered as
                                        // the default. GetDeviceConfigurationFromHost falls back
                                        // to 0 when the host sends none.
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST, 100);
                                        container.AddParamWithValue(StandardConfigurationEnum.USE_ARRIVAL_TIMESTAMP, false);
                                        container.AddParamWithValue(StandardConfigurationEnum.TimeZoneId, "");
                                        container.AddParamWithValue(StandardConfigurationEnum.TIME_FORMAT, "");
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_IS_NEED_MULT_FACTOR_FOR_ENERGY, false);
                                        container.AddParamWithValue(StandardConfigurationEnum.STD_IS_DEVICE_PF_VALUES_RANGE_2_MINOS_2, false);

                                        OperationResponseRecord getSettingsResponseRecord = new OperationResponseRecord(operationRequstRecord.ObjectID, operationRequstRecord.OperationType, container);
                                        response.AddRecord(getSettingsResponseRecord);
                                        break;
                                    }

                                // Reports, for each requested measurement name, whether this
                                // connection's map can serve it. When asked, it first searches for
                                // the best matching calculation base.
                                case OperationType.MODBUS_GET_PARAMETERS_FROM_FENROBEX:
                                    {
                                        // An empty or missing configuration produces no response
                                        // record at all for this operation.
                                        if (operationRequstRecord.OperationConfiguration != null && operationRequstRecord.OperationConfiguration.Count > 0)
                                        {
                                            operationRequstRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues();

                                            // The flag is read from the configuration below. The
                                            // best-calc-base search only runs when it comes back
                                            // true.
                                            bool isNeedToConvertSyncAndCalcBaseToBestMatch = false;
                                            List<string> requestedMeasurements = new List<string>();

                                            if (!operationRequstRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.MODBUS_REQUESTED_MEASUREMENT_PARAMETERS,
                                            out ListValuesContainer<string> listOfMeasurementParams))
                                            {
                                                // When the requested-parameter list is missing, an
                                                // ErrorRecord with an empty ID is returned instead
                                                // of a result.
                                                response.AddRecord(new ErrorRecord(Guid.Empty, Data.Common.PQZStatus.ERR_FAILED_TO_EXECUTE_REQUECT));
                                                break;
                                            }

                                            // The names are copied into a new list, so the loop
                                            // below works on its own list and not on the request's
                                            // container.
                                            requestedMeasurements.AddRange(listOfMeasurementParams);

                                            operationRequstRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.MODBUS_NEED_TO_FIND_BEST_SYNC_AND_CALC_BASE, out
                                                 isNeedToConvertSyncAndCalcBaseToBestMatch);

                                            // map collects each matching Modbus parameter with its
                                            // measurement parameters across all requested
                                            // measurements. GetModbusParameterFromMapping fills
                                            // it, but it is not sent back.
                                            Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> map = new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
                                            ConfigurationParameterAndValueContainer container =
                                                new ConfigurationParameterAndValueContainer();

                                            // parsedMeasurements becomes the flat reply list
                                            // described below.
                                            var parsedMeasurements = new List<string>();
                                            foreach (string requestedMeasurement in requestedMeasurements)
                                            {
                                                // temporarCalcBases refers to the connection's own
                                                // OptionalCalcBase set, not a copy. Removing calc
                                                // bases in the loop below also removes them from the
                                                // connection, and from the search for the next
                                                // requested measurement.
                                                HashSet<CalculationBase> temporarCalcBases = conn.OptionalCalcBase;
                                                // Each name becomes one REAL4 measurement parameter
                                                // without splitting, so one name gives one lookup.
                                                var measurementParamBase = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(requestedMeasurement, FENROBEXType.REAL4);
                                                bool isMappingContainThisParameter = false;
                                                // Calculation8 is only the starting value. If the
                                                // best-match search is on but the connection's
                                                // calc-base set is already empty, the loop never
                                                // runs, and the reply reports Calculation8 with
                                                // False.
                                                CalculationBase requestedCalcBase = CalculationBase.Calculation8;
                                                // The original sync interval is kept separately
                                                // because the loop overwrites the parameter's own
                                                // SyncInterval on each pass.
                                                SyncInterval requestedSyncInterval = measurementParamBase.SyncInterval;
                                                if (isNeedToConvertSyncAndCalcBaseToBestMatch)
                                                {
                                                    // Calc bases are tried from best to worse. Each miss
                                                    // removes the tried base, so the loop stops at the
                                                    // first one the mapping contains, or when the set
                                                    // runs out.
                                                    while (temporarCalcBases.Count > 0)
                                                    {
                                                        // The best base is picked from the calc bases still
                                                        // left, using the original sync interval and the
                                                        // measurement's quantity.
                                                        requestedCalcBase = GetBestCalcBaseInAutoCase.GetBestCalcBaseForRealTimeParameter(requestedSyncInterval, temporarCalcBases,
                                                            measurementParamBase.Quantity);
                                                        measurementParamBase.CalcultionBase = requestedCalcBase;
                                                        // A matched parameter is always rewritten as an INST
                                                        // quantity, with the sync interval that corresponds
                                                        // to the chosen calc base.
                                                        measurementParamBase.Quantity = QuantityEnum.Inst;
                                                        measurementParamBase.SyncInterval = GetEqualSyncAndCalcBase.GetSync(requestedCalcBase);
                                                        // map is passed by ref, so matches from earlier
                                                        // measurements stay in it.
                                                        isMappingContainThisParameter = conn.GetModbusParameterFromMapping(ref map, measurementParamBase);
                                                        if (isMappingContainThisParameter)
                                                            break;
                                                        // A miss removes the tried base before the next
                                                        // pass, so the next pick comes from a smaller set.
                                                        temporarCalcBases.Remove(requestedCalcBase);
                                                    }
                                                }
                                                else
                                                    isMappingContainThisParameter = conn.GetModbusParameterFromMapping(ref map, measurementParamBase);
                                                
                                                // The reply is a flat list: the name and
                                                // "True"/"False" for each measurement, plus the
                                                // chosen calc base when best-match search is on. For
                                                // example, ["V1", "True", "Calculation8"]. Readers
                                                // must know the stride, which is 2 or 3.
                                                parsedMeasurements.Add(requestedMeasurement);
                                                // bool.ToString gives "True" or "False".
                                                parsedMeasurements.Add(isMappingContainThisParameter.ToString());
                                                if (isNeedToConvertSyncAndCalcBaseToBestMatch)
                                                    parsedMeasurements.Add(requestedCalcBase.ToString());
                                            }
                                            // The flat list is wrapped as one list value under
                                            // MODBUS_PARAMETERS_THAT_EXIST_IN_MAPPING in the
                                            // response record.
                                            var stdParams = new ListValuesContainer<string>(parsedMeasurements);
                                            container.AddParamWithValue(StandardConfigurationEnum.MODBUS_PARAMETERS_THAT_EXIST_IN_MAPPING, stdParams);
                                            OperationResponseRecord getSettingsResponseRecord = new OperationResponseRecord(operationRequstRecord.ObjectID, operationRequstRecord.OperationType, container);
                                            response.AddRecord(getSettingsResponseRecord);
                                        }
                                        break;
                                    }
                                // Collects the measurement parameters to fetch, reports a
                                // fetching-status record, adds this caller's component to the
                                // connection when it can, and starts real-time fetching. An empty
                                // or missing configuration adds no record and starts nothing.
                                case OperationType.INIT_REALTIME_FETCHING_PROCESS:
                                    {
                                        if (operationRequstRecord.OperationConfiguration != null && operationRequstRecord.OperationConfiguration.Count > 0)
                                        {
                                            HashSet<MeasurementParameterBase> requestedParameters = new HashSet<MeasurementParameterBase>();
                                            // Only standard configuration entries are looked at;
                                            // custom ones are skipped.
                                            foreach (ConfigurationParameterAndValue configParam in operationRequstRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                                            {
                                                if (configParam.ConfigurationParameter is StandardConfiguration standardParam)
                                                {
                                                    if (standardParam.ParameterEnum == StandardConfigurationEnum.MODBUS_REQUESTED_MEASUREMENT_PARAMETERS)
                                                    {
                                                        // The value must be a list of strings. Any other
                                                        // value type makes the cast throw out of
                                                        // HandleRequestResponse, and the device request
                                                        // paths report that as a failure.
                                                        foreach (string paramFromDevice in ((FENROBEXValue<ListValuesContainer<string>>)configParam.ConfigurationValue).Value.ToList())
                                                        {
                                                            // As in the parameter check above, each name becomes
                                                            // one REAL4 parameter. The set drops entries that
                                                            // compare equal.
                                                            var measurementParamBase = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(paramFromDevice, FENROBEXType.REAL4);
                                                            requestedParameters.Add(measurementParamBase);
                                                        }
                                                    }
                                                    else if (standardParam.ParameterEnum == StandardConfigurationEnum.MODBUS_TIME_BETWEEN_REQUEST)
                                                    {
                                                        // The interval value is read but not used in the
                                                        // code shown here.
                                                        var timeBetweenFetchData = ((FENROBEXValue<int>)configParam.ConfigurationValue).Value;
                                                    }
                                                }

                                            }

                                            // A FETCHING_STATUS record is added before the
                                            // component lookup and before the fetch starts. It
                                            // does not reflect whether InitRealTimeProcess
                                            // succeeds.
                                            OperationResponseRecord getSettingsResponseRecord = new OperationResponseRecord(Guid.Empty, OperationType.FetchingDataStatus);
                                            response.AddRecord(getSettingsResponseRecord);

                                            // The component is fetched from the host and added
                                            // only when the connection already knows this
                                            // connection ID.
                                            if (conn.TryGetCompIDByConnectionID(connectionId, out var componentId))
                                            {
                                                // The configuration object is created before the
                                                // host call, so deviceConfigObj is never null here,
                                                // even when the host lookup fails and returns false.
                                                GetDeviceConfigurationFromHost(componentId, out var deviceConfigObj);
                                                // The component is added only when its configured
                                                // map name is one Open loaded. Its parameters come
                                                // from the host through GetParameters and are
                                                // filtered to that map.
                                                if (_deviceMappings.TryGetValue(deviceConfigObj.ModbusMapName, out var mappingItem))
                                                {
                                                    conn.AddComponent(componentId, connectionId, deviceConfigObj, GetParameters(componentId, mappingItem));
                                                }
                                            }
                                            // InitRealTimeProcess runs whether or not the
                                            // component lookup and add above succeeded.
                                            conn.InitRealTimeProcess(requestedParameters, componentId);
                                        }
                                        break;
                                    }
                                // Stops real-time fetching on the shared connection. The
                                // configuration must hold at least one entry even though its
                                // content is not read, and no response record is added.
                                case OperationType.STOP_REALTIME_FETCHING_PROCESS:
                                    {
                                        if (operationRequstRecord.OperationConfiguration != null && operationRequstRecord.OperationConfiguration.Count > 0)
                                        {
                                            conn.StopRealTimeProcess();
                                        }
                                        break;
                                    }
                                // Ping needs the IP, slave ID and port in the request
                                // configuration. The port is read as uint and cast to int for
                                // ModbusTCP.
                                case OperationType.Ping:
                                    {
                                        FENROBEXRecordBase resp = null;
                                        // Ping opens a separate, temporary ModbusTCP to the
                                        // address in the request. It does not touch the shared
                                        // connections.
                                        ModbusTCP con = new ModbusTCP()
                                        {
                                            IP = operationRequstRecord.OperationConfiguration.
                                                GetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP),
                                            SlaveId = operationRequstRecord.OperationConfiguration.
                                                GetConfigurationValue<int>(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID),
                                            Port = (int)operationRequstRecord.OperationConfiguration.
                                                GetConfigurationValue<uint>(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT)
                                        };
                                        // A passing check gives an OK operation response with no
                                        // container; a failing one gives an error record for the
                                        // same object.
                                        if (con.ValidateConnection())
                                        {
                                            resp =
                                                new OperationResponseRecord(operationRequstRecord.ObjectID,
                                                    OperationType.Ping, Data.Common.PQZStatus.OK, null);
                                        }
                                        else
                                        {
                                            resp = new ErrorRecord(operationRequstRecord.ObjectID, Data.Common.PQZStatus.ERR_FAILED_TO_EXECUTE_REQUECT);
                                        }
                                        response.AddRecord(resp);
                                        break;
                                    }
                                // Lists every loaded map name as one comma-separated string value.
                                // It reads only _deviceMappings, so it works without a connection.
                                case OperationType.GET_AVAILABLE_MAP_NAMES:
                                    {
                                        var confContainer = new ConfigurationParameterAndValueContainer();
                                        // The key uses the MODBUS_GATEWAY_MAPPING_CODES custom
                                        // enum with List type.
                                        CustomConfiguration conf = new CustomConfiguration(CustomConfigurationEnum.MODBUS_GATEWAY_MAPPING_CODES, FENROBEXType.List);
                                        string concatNames = string.Empty;
                                        // Names come in the dictionary's enumeration order.
                                        foreach (KeyValuePair<string, ModbusMapping> valuePair in _deviceMappings)
                                        {
                                            concatNames += valuePair.Key + ",";
                                        }
                                        // The trailing comma is trimmed, so two maps give "a,b".
                                        // With no maps loaded, the value is an empty string.
                                        if (concatNames.Length > 0)
                                            concatNames = concatNames.Remove(concatNames.Length - 1, 1);
                                        ConfigurationParameterAndValue confKeyval = new ConfigurationParameterAndValue(conf, new
                                            FENROBEXValue<string>(concatNames, FENROBEXType.List),
                                            Data.Common.PQZStatus.OK);
                                        confContainer.Add(confKeyval);
                                        // The response repeats GET_AVAILABLE_MAP_NAMES as its
                                        // operation type, with an OK status.
                                        var resp =
                                        new OperationResponseRecord(operationRequstRecord.ObjectID,
                                            OperationType.GET_AVAILABLE_MAP_NAMES, Data.Common.PQZStatus.OK,
                                            confContainer);
                                        response.AddRecord(resp);
                                        break;
                                    }
                                // With COMMAND_MODE true, the caller's component is added back to
                                // the connection from fresh host configuration; with false it is
                                // paused. A record that is null or empty, or has no COMMAND_MODE,
                                // changes nothing.
                                case OperationType.DEVICE_COMMAND:
                                    {
                                        if (!operationRequstRecord.IsNullOrEmpty)
                                        {
                                            if (operationRequstRecord.OperationConfiguration.TryGetConfigurationValue(
                                                StandardConfigurationEnum.COMMAND_MODE, out bool isNeedToSendStartCommand))
                                            {
                                                if (isNeedToSendStartCommand)
                                                {
                                                    // A start command only re-adds a component the
                                                    // connection already knows for this ID. A stop
                                                    // command pauses the component instead of removing
                                                    // it.
                                                    if (conn.TryGetCompIDByConnectionID(connectionId, out var componentId))
                                                    {
                                                        // As in the real-time start, the host configuration
                                                        // is read again and parameters are fetched fresh
                                                        // before the component is added.
                                                        GetDeviceConfigurationFromHost(componentId, out var deviceConfigObj);
                                                        if (_deviceMappings.TryGetValue(deviceConfigObj.ModbusMapName, out var mappingItem))
                                                        {
                                                            conn.AddComponent(componentId, connectionId, deviceConfigObj, GetParameters(componentId, mappingItem));
                                                        }
                                                    }
                                                }
                                                else
                                                    conn.PauseComponentByConnectionID(connectionId);

                                            }
                                        }
                                        // An acknowledgement with an empty container is always
                                        // returned, even when no command mode was given.
                                        OperationResponseRecord resp =
                                            new OperationResponseRecord(operationRequstRecord.ObjectID,
                                                operationRequstRecord.OperationType,
                                                new ConfigurationParameterAndValueContainer());
                                        response.AddRecord(resp);


                                        break;
                                    }
                                // Any other operation type is answered as unsupported, with the
                                // record's object ID.
                                default:
                                    {
                                        response.AddRecord(new ErrorRecord(operationRequstRecord.ObjectID, Data.Common.PQZStatus.ERR_UNSUPPORTED_IN_THIS_DEVICE));
                                        break;
                                    }
                            }
                            break;
                        }

                    // Any other record type is answered the same way as an unsupported operation.
                    default:
                        {
                            ErrorRecord errorRecord = new ErrorRecord(rec.ObjectID, Data.Common.PQZStatus.ERR_UNSUPPORTED_IN_THIS_DEVICE);
                            response.AddRecord(errorRecord);
                            break;
                        }
                }
            }
            // An empty request gives a response with the request ID and no records.
            return response;
        }

        /// <summary>
        /// Dispose releases nothing; open connections are only closed through CloseConnection.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Initializes a new modbus connection with device
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="xmlCallback"></param>
        /// <param name="binaryCallback"></param>
        /// <param name="xmlBurstCallback"></param>
        /// <param name="binaryBurstCallback"></param>
        /// <param name="connectionID"></param>
        /// <returns></returns>
        public IOperationStatus OpenConnection(Guid componentID, 
            Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback,
            Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback,
            Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback,
            Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback,
            out Guid connectionID)
        {
            // connectionID stays Guid.Empty on every failure return, so the caller gets no usable
            // ID.
            connectionID = Guid.Empty;
            // The host configuration is read first. A failed read stops here, before any map
            // lookup or connection change.
            if (!GetDeviceConfigurationFromHost(componentID, out var deviceConfigObj))
                return new OperationStatus("Failed to parse configuration", StatusCode.Failure);
            string ip = string.Empty;
            if (deviceConfigObj.ConnectionType == ModbusConnectionTypeEnum.TCP)
            {
                if (deviceConfigObj.IpWithPort == null || deviceConfigObj.IpWithPort.Contains("0.0.0.0"))
                    return new OperationStatus("IP not defined", StatusCode.STATUS_FETCH_HOST_SESSION_ERROR);
                // The key is the address before the first colon, so a.b.c.d:502 becomes a.b.c.d;
                // an address with no colon is used whole. Because the port is dropped from the
                // key, devices at one address on different ports share a connection.
                int indexOfSplit = deviceConfigObj.IpWithPort.IndexOf(':');
                ip = deviceConfigObj.IpWithPort;
                if (indexOfSplit != -1)
                {
                    ip = deviceConfigObj.IpWithPort.Remove(indexOfSplit);
                }
            }
            else
            {
                // Serial devices are keyed by port name, so components on one port share a
                // connection.
                ip = deviceConfigObj.SerialPortName;
            }

            // The map name comes from the host configuration. An unknown name throws here instead
            // of returning a failure status, so the caller sees an exception.
            if (!_deviceMappings.TryGetValue(deviceConfigObj.ModbusMapName, out var deviceMap))
            {
                // The exception leaves before any connection ID is issued or any connection is
                // touched.
                throw new Exception("Failed to load component map");
            }
            // A map with no stored register ranges falls back to an empty list instead of failing.
            if (!_deviceRanges.TryGetValue(deviceConfigObj.ModbusMapName, out var ranges))
            {
                ranges = new List<Tuple<int, int>>();
            }
            List<MeasurementParameterBase> parameters;
            // Parameters are requested from the host only when the device is configured to fetch
            // them from the gateway buffer. Otherwise the component starts with an empty parameter
            // list.
            if (deviceConfigObj.IsFetchParametersFromGatewayBuffer)
            {
                // GetParameters asks the host for the component's parameters and keeps only those
                // the device map knows.
                parameters = GetParameters(componentID, deviceMap);
            }
            else
            {
                parameters = new List<MeasurementParameterBase>();
            }

            // A fresh connection ID is issued on every call, even when the IP already has a
            // connection. The host therefore holds one ID per component.
            connectionID = Guid.NewGuid();
            // Connections are shared per IP, or per serial port name for non-TCP devices. The
            // first component to open an IP creates and initializes the connection and supplies
            // its callbacks. Later components are only added to it, so their callback arguments
            // are not stored.
            if (!this._connectionMap.TryGetValue(ip, out var connection))
            {
                // A new connection is initialized only if it wins the TryAdd below.
                connection = new FastModbusConnection();
                // TryAdd can fail when another thread has added the same IP since the TryGetValue
                // above. In that case the connection already stored by that thread is fetched and
                // this component is added to it. The instance created here is discarded without
                // Init.
                if (!this._connectionMap.TryAdd(ip, connection))
                {
                    this._connectionMap.TryGetValue(ip, out connection);
                    connection.AddComponent(componentID, connectionID, deviceConfigObj, parameters);
                }
                else
                {
                    // The Modbus link is built from the key and from the slave ID and port of the
                    // component that creates the connection. Components added later under the same
                    // key do not change them.
                    IModbusConnection modbusConnection = new ModbusTCP()
                    {
                        IP = ip,
                        SlaveId = deviceConfigObj.SlaveID,
                        Port = deviceConfigObj.Port
                    };

                    // Init receives what the connection needs to serve its first component: the
                    // link, the map and range list, the host binary delegate, the configuration
                    // and parameters, the connection ID, and the full map dictionary.
                    connection.Init(modbusConnection, deviceMap,
                        this._HostBinaryRequestDelegate, deviceConfigObj, parameters, ranges, connectionID, this._deviceMappings);
                    // The four callbacks are set after Init. The async request paths and
                    // CloseConnection use them.
                    connection.BinaryCallback = binaryCallback;
                    connection.BinaryBurstCallback = binaryBurstCallback;
                    connection.XmlCallback = xmlCallback;
                    connection.XmlBurstCallback = xmlBurstCallback;
                }
            }
            else
            {
                // The key already has a connection, so this component joins it with its own
                // configuration and parameters. The callbacks given to this call are not kept.
                connection.AddComponent(componentID, connectionID, deviceConfigObj, parameters);
            }

            // The connection ID is mapped to its IP only after the connection exists.
            // CloseConnection and the RequestDevice methods resolve the connection through this
            // map, so an ID that is never added here cannot reach a connection.
            _connectionIDToIPMap.TryAdd(connectionID, ip);
            // On success the new ID reaches the caller through the out parameter.
            return new OperationStatus("", StatusCode.Success);
        }

        /// <summary>
        ///     Method sends new GetInstantConfiguration request to host and cast the retrieved record into predefined class
        /// </summary>
        /// <param name="componentID">ID of the current modbus component</param>
        /// <param name="configObject">Modbus configuration obnject</param>
        /// <returns>True for succesffull request. Otherwise false</returns>
        private bool GetDeviceConfigurationFromHost(Guid componentID, out DeviceConfigurationFromHost configObject)
        {
            // Created before the request, so the out value is never null, even when the method
            // returns false.
            configObject = new DeviceConfigurationFromHost(componentID);

            // The request lists every setting read below for this component.
            var xml = BuildDeviceConfigurationRequest(componentID);
            FENROBEXResponse response;
            InstantConfigurationRecord instantConfigurationRecord;
            try
            {
                // The request goes through the synchronous XML delegate stored by Initialize. This
                // method therefore depends on Initialize having been called first.
                response = PQZxmlReader.ReadMessage(_HostXmlRequestDelegete(xml), null) as FENROBEXResponse;
                foreach (var record in response.GetRecords())
                {
                    if (record.RecordType == RecordType.InstantConfiguration)
                    {
                        // The fields are read from record 0, not from the record found by the
                        // loop. This gives the same record only when the configuration record
                        // comes first in the response.
                        instantConfigurationRecord = response.GetRecord(0) as InstantConfigurationRecord;
                        // Each setting is read with a fallback, starting with a blank IP and,
                        // below, port and slave ID 0 and a blank map name. A blank map name later
                        // fails the map lookup in OpenConnection.
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_DEVICE_IP, out string temp))
                        {
                            configObject.IpWithPort = "";
                        }
                        else
                        {
                            configObject.IpWithPort = temp;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, out uint temp2))
                        {
                            configObject.Port = 0;
                        }
                        else
                        {
                            // The port arrives as uint and is cast to int.
                            configObject.Port = (int)temp2;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, out int temp3))
                        {
                            configObject.SlaveID = 0;
                        }
                        else
                        {
                            configObject.SlaveID = temp3;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_GATEWAY_MAPPING_CODES, FENROBEXType.List), out string temp4))
                        {
                            configObject.ModbusMapName = "";
                        }
                        else
                        {
                            configObject.ModbusMapName = temp4;
                        }
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4), out int temp5))
                        {
                            // FC4 falls back to 16 bits and FC3 to 32 bits when the host sends no
                            // value.
                            configObject.NumBitsFC4 = 16;
                        }
                        else
                        {
                            configObject.NumBitsFC4 = temp5;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4), out int temp6))
                        {
                            configObject.NumBitsFC3 = 32;
                        }
                        else
                        {
                            configObject.NumBitsFC3 = temp6;
                        }

                        // BIG_ENDIAN sets IsHighByteFirst. Like IS_HIGH_WORD_FIRST, it falls back
                        // to true.
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL), out bool temp7))
                        {
                            configObject.IsHighByteFirst = true;
                        }
                        else
                        {
                            configObject.IsHighByteFirst = temp7;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL), out bool temp8))
                        {
                            configObject.IsHighWordFirst = true;
                        }
                        else
                        {
                            configObject.IsHighWordFirst = temp8;
                        }

                        // The differential phases flag, degree angle units, energy multiplier and
                        // host timestamp settings each fall back to false.
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_IS_PHASES_ARE_DIFFRENTIOAL, FENROBEXType.BOOL), out bool temp9))
                        {
                            configObject.IsPhasorPhasesAreDiffrentioal = false;
                        }
                        else
                        {
                            configObject.IsPhasorPhasesAreDiffrentioal = temp9;
                        }
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_IS_DEVICE_ANGLE_UNITS_DEGREES, out bool temp10))
                        {
                            configObject.IsDegreesForAngleParam = false;
                        }
                        else
                        {
                            configObject.IsDegreesForAngleParam = temp10;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.TimeZoneId, out string timeZone))
                        {
                            configObject.TimeZoneID = "";
                        }
                        else
                        {
                            configObject.TimeZoneID = timeZone;
                        }

                        // 0 is stored when the host sends no register limit.
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST, out int temp11))
                        {
                            configObject.MaxRegistersInRequest = 0;
                        }
                        else
                        {
                            configObject.MaxRegistersInRequest = temp11;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_IS_NEED_MULT_FACTOR_FOR_ENERGY, out bool temp12))
                        {
                            configObject.IsNeedMultFactorForEnergy = false;
                        }
                        else
                        {
                            configObject.IsNeedMultFactorForEnergy = temp12;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.USE_HOST_TIMESTAMP, out bool temp13))
                        {
                            configObject.IsUsingLocalTimestamp = false;
                        }
                        else
                        {
                            configObject.IsUsingLocalTimestamp = temp13;
                        }

                        // MODBUS_GET_DATA_FROM_FENROBEX sets IsFetchParametersFromGatewayBuffer,
                        // which decides whether OpenConnection asks the host for parameters at
                        // all.
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.MODBUS_GET_DATA_FROM_FENROBEX, out bool temp15))
                        {
                            configObject.IsFetchParametersFromGatewayBuffer = false;
                        }
                        else
                        {
                            configObject.IsFetchParametersFromGatewayBuffer = temp15;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_MODBUS_GATEWAY_TIME_PARSE, out string timeParseType))
                        {
                            timeParseType = "";
                        }

                        // Enum.TryParse matches a member name exactly, case-sensitively by
                        // default, and also accepts numeric strings. An empty or unknown string
                        // gives TimeParseTypeEnum.None.
                        if (!Enum.TryParse(timeParseType, out TimeParseTypeEnum type))
                        {
                            configObject.TimeParseType = TimeParseTypeEnum.None;
                        }
                        else
                        {
                            configObject.TimeParseType = type;
                        }
                        // Unlike the neighbouring fields, this value and SerialPortName use
                        // GetConfigurationValue without a Try fallback. How a missing value
                        // behaves depends on that method.
                        configObject.IsNeedToChangePFRangeTo2minus2 = instantConfigurationRecord
                            .Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_IS_DEVICE_PF_VALUES_RANGE_2_MINOS_2);

                        // When no connection type is sent, ConnectionType keeps the default set by
                        // the DeviceConfigurationFromHost constructor.
                        if (instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE, out int modbusConnType))
                        {
                            // The integer is cast without a range check, so a value outside the
                            // enum's members is stored as it is.
                            configObject.ConnectionType = (ModbusConnectionTypeEnum)modbusConnType;
                        }

                        // Serial settings fall back to 19200 baud, 8 data bits, even parity and
                        // one stop bit.
                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT_BOUDRATE, out int temp17))
                        {
                            configObject.SerialPortBaudrate = 19200;
                        }
                        else
                        {
                            configObject.SerialPortBaudrate = temp17;
                        }

                        // SerialPortName is read for every device, TCP ones too, since this lookup
                        // does not depend on the connection type.
                        configObject.SerialPortName = instantConfigurationRecord
                            .Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT);

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_SERIAL_DATA_BITS, out byte temp18))
                        {
                            configObject.SerialPortDataBits = 8;
                        }
                        else
                        {
                            configObject.SerialPortDataBits = temp18;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_SERIAL_PARITY, out Parity temp19))
                        {
                            configObject.SerialPortParity = Parity.Even;
                        }
                        else
                        {
                            configObject.SerialPortParity = temp19;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_SERIAL_STOP_BITS, out StopBits temp20))
                        {
                            configObject.SerialPortStopBits = StopBits.One;
                        }
                        else
                        {
                            configObject.SerialPortStopBits = temp20;
                        }

                        if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.TIME_BETWEEN_FETCH_DATA_IN_MS, out double temp21))
                        {
                            // When the host sends no value, the fetch interval defaults to 0.04.
                            configObject.TimeBetweenFetchData = 0.04;
                        }
                        else
                        {
                            configObject.TimeBetweenFetchData = temp21;
                        }

                    }
                }

            }
            catch (Exception e)
            {
                // Any failure while asking the host or reading its reply is logged and reported as
                // false. Fields already assigned before the failure stay set on configObject.
                LogWrapper.Error(e, $"Failed to receive device configurations: {e.Message} encountered in: Modbus {nameof(GetDeviceConfigurationFromHost)}");
                return false;
            }
            // True means the host answered and the reply was read, whether or not it held a
            // configuration record.
            return true;

        }

        /// <summary>
        ///     Method builds the configuration request xml request
        /// </summary>
        /// <param name="componentID">ID of the current modbus component</param>
        /// <returns>String of confiuration request in xml PQZType</returns>
        private static string BuildDeviceConfigurationRequest(Guid componentID)
        {
            // One GetInstantConfigurationRecord for the component lists every setting
            // GetDeviceConfigurationFromHost reads back.
            GetInstantConfigurationRecord net = new GetInstantConfigurationRecord(componentID);
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_IP, FENROBEXType.List));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, FENROBEXType.UINT4));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, FENROBEXType.INT4));
            // This uses the same custom code string as _modbusMappingConfig. The reply is read
            // back through MODBUS_CONVERSION_MAP_CODE.
            net.RequestedParameters.Add(new CustomConfiguration("MODBUS_GATEWAY_MAPPING_CODES", FENROBEXType.List));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_IS_DEVICE_ANGLE_UNITS_DEGREES, FENROBEXType.BOOL));
            net.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4));
            net.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4));
            net.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_IS_PHASES_ARE_DIFFRENTIOAL, FENROBEXType.BOOL));
            net.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL));
            net.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.USE_HOST_TIMESTAMP, FENROBEXType.BOOL));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.TIME_BETWEEN_FETCH_DATA_IN_MS, FENROBEXType.REAL8));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST, FENROBEXType.INT4));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.TimeZoneId, FENROBEXType.List));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_IS_NEED_MULT_FACTOR_FOR_ENERGY, FENROBEXType.BOOL));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MODBUS_GATEWAY_TIME_PARSE, FENROBEXType.List));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_IS_DEVICE_PF_VALUES_RANGE_2_MINOS_2, FENROBEXType.BOOL));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE, FENROBEXType.UINT1));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT, FENROBEXType.List));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_SERIAL_STOP_BITS, FENROBEXType.UINT1));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_SERIAL_DATA_BITS, FENROBEXType.UINT1));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_SERIAL_PARITY, FENROBEXType.UINT1));
            net.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.MODBUS_GET_DATA_FROM_FENROBEX, FENROBEXType.BOOL));

            // The request gets a new random ID; its second identifier is Guid.Empty.
            FENROBEXRequest pqReq = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            pqReq.AddRecord(net);
            return PQZxmlWriter.WriteMessage(pqReq, true);
        }

        /// <summary>
        ///     Method sends a GetParameters request for new instance and cast the retrieved record
        /// </summary>
        /// <param name="componentID">ID of modbus component</param>
        /// <param name="map">ModbusMapping of the instance</param>
        /// <returns></returns>
        private List<MeasurementParameterBase> GetParameters(Guid componentID, ModbusMapping map)
        {
            // Every early exit returns this list empty, so callers always get a list back.
            List<MeasurementParameterBase> result = new List<MeasurementParameterBase>();
            // Asks the host for all of the component's parameters, sending an empty configuration.
            var tempOp = new OperationRequestRecord(componentID, OperationType.GET_ALL_DEVICE_PARAMETERS, new ConfigurationParameterAndValueContainer());
            var tempReq = new FENROBEXRequest();
            tempReq.AddRecord(tempOp);
            // The request is encoded as XML and sent through the host XML delegate, so Initialize
            // must have run.
            var strReq = PQZxmlWriter.WriteMessage(tempReq, true);
            // Only the first record of the host reply is examined. It can be an ErrorRecord or an
            // OperationResponseRecord.
            var rec = ((FENROBEXResponse)PQZxmlReader.ReadMessage(_HostXmlRequestDelegete(strReq), null)).GetRecord(0);
            // An error record from the host is logged with its session ID and yields an empty
            // list.
            if (rec is ErrorRecord error)
            {
                LogWrapper.Error($"Error record received when trying to get parameters, sessionID is: {error.SessionID} encountered in: Modbus {nameof(GetParameters)}");
                return result;
            }
            var operation = rec as OperationResponseRecord;
            // A non-success status returns the empty list, so the component runs with no
            // parameters instead of failing.
            if (operation.Status != Data.Common.PQZStatus.OK)
            {
                LogWrapper.Error($"Parameter record status is not OK, the status is: {operation.Status} sessionID is: {rec.SessionID} encountered in: Modbus {nameof(GetParameters)}");
                return result;
            }

            // Each standard parameter string can expand to several measurement parameters. Each
            // one is logged by group name and appended in order.
            if (operation.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.REQUESTED_MEASUREMENT_PARAMETERS, out ListValuesContainer<string> stdParams))
            {
                foreach (var parameter in stdParams)
                {
                    var measurement = MeasurementParameterFactory.GenerateListOfMeasurementParameters((string)parameter);
                    foreach (var parameterN in measurement)
                    {
                        LogWrapper.Information("Received standard parameter: " + parameterN.GetGroupName());
                    }
                    result.AddRange(measurement);
                }
            }

            // Custom parameters arrive as a single string that PQZxmlReader parses into parameter
            // objects. They are appended after the standard ones.
            if (operation.OperationConfigurationResult.TryGetConfigurationValue(
                StandardConfigurationEnum.REQUESTED_CUSTOM_MEASUREMENT_PARAMETERS, out string customParams))
            {
                var customParameters = PQZxmlReader.ReadCustomMeasurmentsParameters(customParams);
                foreach (var parameter in customParameters)
                {
                    LogWrapper.Information("Received custom parameter: " + parameter.GetGroupName());
                }
                result.AddRange(customParameters);
            }

            // Parameters whose key the map lacks are queued here and removed in the loop below.
            List<MeasurementParameterBase> itemsToRemove = new List<MeasurementParameterBase>();
            foreach (MeasurementParameterBase parameter in result)
            {
                // Parameters whose ToString() key is absent from the component's map are dropped,
                // so the result only holds parameters the map can serve. Removal is done in a
                // second pass because a List cannot be modified while it is being enumerated.
                if (!map._parametersMapping.ContainsKey(parameter.ToString()))
                {
                    itemsToRemove.Add(parameter);
                }
            }
            foreach (MeasurementParameterBase parameter in itemsToRemove)
            {
                // Remove deletes the first equal item, so each queued entry removes one
                // occurrence; a duplicate queued twice is removed twice.
                if (result.Contains(parameter))
                    result.Remove(parameter);
            }
            // The result holds standard parameters first, then custom ones, in the order the host
            // sent them, minus those the map lacks.
            return result;
        }



    }
}
