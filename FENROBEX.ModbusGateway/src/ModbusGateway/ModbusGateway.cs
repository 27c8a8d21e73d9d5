/*
 * Runs a Modbus gateway add-in that answers host requests for meters reached over TCP or serial
 * lines. Open loads every mapping file into named maps. OpenConnection asks the host for a
 * component's settings and gives all components on one IP or serial port a single shared
 * ModbusConnection. The request methods decode binary or XML messages, answer each record against
 * that connection and encode the reply, either returning it directly or sending it later through
 * the connection's callbacks. Three dictionaries guarded by _collectionLock map connection IDs to
 * keys, keys to connections and keys to per-device locks. Initialize must supply the host
 * delegates before OpenConnection runs, because the settings round trip uses them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.AddIn;
using System.Collections.Generic;
using FENROBEX.AddOn.Views;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.Modbus.Models;
using FENROBEX.Modbus.Contracts;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Modbus.Enums;
using FENROBEX.Data.Measurements;
using Polly;
using System.Threading;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Modbus.Connections;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using System.Threading.Tasks;

namespace FENROBEX.ModbusGateway
{
    /// <summary>
    /// The add-in pipeline finds this class through the AddIn attribute. Each QualificationData
    /// entry is a name-value string pair the host can read before activating the add-in: an
    /// isolation name, the add-on code, a licence flag and a display name.
    /// </summary>
    [AddIn("Modbus", Version = "1.0.1.0")]
    [System.AddIn.Pipeline.QualificationData("Isolation", "ModbusGatewayAppDomain")]
    [System.AddIn.Pipeline.QualificationData("AddOnCode", "Modbus")]
    [System.AddIn.Pipeline.QualificationData("IsLicenceRequired", "true")]
    [System.AddIn.Pipeline.QualificationData("DisplayName", "Modbus Gateway")]
    public class ModbusGateway : IGateway, IAddOnBase, IDisposable
    {
        /// <summary>
        /// Both folder names are joined under the assembly's directory by GetMappingFilesPath, so
        /// the two constants must match the folder layout shipped next to the binaries.
        /// </summary>
        const string CONFIGURATION_FOLDER_NAME = "Configurations";
        const string MAPPINGS_FOLDER_NAME = "Mappings";
        /// <summary>
        /// Serves two unrelated defaults: the real-time poll interval in StartRealTimeData, and the
        /// maximum registers per request, both in GetDeviceConfigurationFromHost and in the
        /// GetGatewayParameters reply.
        /// </summary>
        const int REAL_TIME_REQUEST_DELAY = 100;

        /// <summary>
        /// Keyed by mapping file name without extension. Open fills it, and afterwards
        /// OpenConnection and GetModbusMapping only read it, without taking _collectionLock.
        /// </summary>
        Dictionary<string, ModbusMapping> _deviceMappings = new Dictionary<string, ModbusMapping>();
        /// <summary>
        /// Uses the same keys as _deviceMappings and holds the register ranges ParseConfigMapping
        /// returned for each file. OpenConnection hands these ranges to a new ModbusConnection.
        /// </summary>
        Dictionary<string, List<Tuple<int, int>>> _deviceRanges = new Dictionary<string, List<Tuple<int, int>>>();
        /// <summary>
        /// Starts with an empty value list. BuildMappingsForDevice appends one string value per
        /// mapping file, in folder enumeration order. The discovery replies offer the first of
        /// these values as the default map.
        /// </summary>
        CustomConfiguration _modbusMappingConfig = new CustomConfiguration("MODBUS_GATEWAY_MAPPING_CODES", FENROBEXType.STRING,
            new ConfigurationParameterDetails()
            {
                IsDeviceParameter = false,
                Description = "Modbus gateway map",
                Values = new List<BaseValue>(),
                IsAdminCanEdit = false,
                IsValuesExtendable = false
            });

        /// <summary>
        /// Required by Initialize. GetDeviceConfigurationFromHost and SendRequestAndReturnStatus
        /// use it for the synchronous XML settings round trip.
        /// </summary>
        Func<string, string> _HostXmlRequestDelegete;
        /// <summary>
        /// Every ModbusConnection created in OpenConnection receives this delegate. IsModbusSerial
        /// also calls it directly when it has no live connection.
        /// </summary>
        Func<byte[], byte[]> _HostBinaryRequestDelegate;
        /// <summary>
        /// Read and written only through GetThreadSaveState and SetThreadSafeGatewatState. It holds
        /// default(GatewayState) until Open succeeds.
        /// </summary>
        GatewayState _state;
        /// <summary>
        /// The key is the bare IP for TCP or the serial port name otherwise, and the value is the
        /// one connection shared by every component on that key.
        /// </summary>
        Dictionary<string, ModbusConnection> _ipToModbusConnection = new Dictionary<string, ModbusConnection>();
        /// <summary>
        /// Maps each ID handed out by OpenConnection to its key. Many IDs can map to one key, and
        /// CloseConnection uses that count to decide when to tear the connection down.
        /// </summary>
        Dictionary<Guid, string> _connectionsToIP = new Dictionary<Guid, string>();
        /// <summary>
        /// Holds one plain lock object per key. It is added and removed together with the matching
        /// _ipToModbusConnection entry, so both dictionaries always hold the same keys.
        /// </summary>
        Dictionary<string, Object> _modbusConnectionLock = new Dictionary<string, object>();
        /// <summary>
        /// Every add, remove and lookup on the three dictionaries above happens inside this
        /// monitor, including the reads made by the Get...Safe helpers.
        /// </summary>
        object _collectionLock = new object();

        /// <summary>
        /// Entered only in read mode, by GetConnectionSafe. The dictionary it surrounds is still
        /// protected by _collectionLock.
        /// </summary>
        ReaderWriterLockSlim _gateLock;
        /// <summary>
        /// Entered only in read mode, by GetIPSafe and GetSafeModbusConnectionLock, around their
        /// _collectionLock lookups.
        /// </summary>
        ReaderWriterLockSlim _connectionToIPLock;
        /// <summary>
        /// Guards _state. Request methods read it, and Open takes it exclusively to set Running.
        /// </summary>
        ReaderWriterLockSlim _gateStateLock;

        /// <summary>
        /// Creates only the three reader-writer locks. Maps, host delegates and state are set later
        /// by Open and Initialize.
        /// </summary>
        public ModbusGateway()
        {
            _gateStateLock = new ReaderWriterLockSlim();
            _connectionToIPLock = new ReaderWriterLockSlim();
            _gateLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// Loads every mapping file, then sets the state to Running. Any exception from loading is
        /// returned as a Failure status carrying its message, for example a missing Mappings folder
        /// or two files with the same base name. In that case the state is not changed, though maps
        /// read before the failure stay loaded.
        /// </summary>
        public IOperationStatus Open()
        {
            OperationStatus opstat = null;
            try
            {
                // Runs before the state change, so Running is set only after every file in the
                // folder has parsed and been added.
                BuildMappingsForDevice();
                SetThreadSafeGatewatState(GatewayState.Running);
                opstat = new OperationStatus(StatusCode.Success, "Gateway was succesfully started");
            }
            catch (Exception ex)
            {
                opstat = new OperationStatus(StatusCode.Failure, ex.Message);
            }
            return opstat;
        }

        public IOperationStatus Close()
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Suspend()
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Resume()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the component's settings from the host and derives the shared-connection key. It
        /// finds the named map, then creates the connection for that key or reuses the existing
        /// one. Finally it registers the component and returns a fresh connection ID. Any exception
        /// becomes a Failure status carrying its message, including a failed host round trip, an
        /// unreadable reply or an unknown map. A TCP device with no IP returns InvalidParameter
        /// instead. In every failing case connectionID stays Guid.Empty.
        /// </summary>
        public IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID)
        {
            // An out parameter must be assigned before any return, including the early
            // InvalidParameter return below. Guid.Empty marks a connection that was not opened.
            connectionID = Guid.Empty;
            try
            {
                //Getting the device configuration means the route or the serial port, which is the key to catch connection
                string ip;
                int port;
                int slaveID;
                string modbusMap;
                bool isVTsAreInDegrees;
                int numBitsFC4;
                int numBitsFC3;
                bool isHighByteFirst;
                bool isHighWordFirst;
                bool isDeviceTimeGMT;
                string deviceTimeZoneID;
                int maxRegistersInRequest;
                bool isNeedMultFacotForEnergy;
                bool isPhasorPhasesAreDiffrentioal;
                TimeParseTypeEnum timPraseType;
                bool isNeedToChangePFRangeTo2minus2;
                ModbusConnectionTypeEnum connectionType;
                string serialPort;
                int serialPortBaudrate;
                System.IO.Ports.Parity serialPortParity;
                System.IO.Ports.StopBits serialPortStopBits;
                byte serialPortDataBits;
                // One host round trip, retried when the host answers with an error record, fills
                // every value below. See GetDeviceConfigurationFromHost for which values fall back
                // when the host leaves them out.
                GetDeviceConfigurationFromHost(componentID, out ip, out port, out slaveID, out modbusMap, out isVTsAreInDegrees, out numBitsFC4, out numBitsFC3,
                    out isHighByteFirst, out isHighWordFirst, out isDeviceTimeGMT, out deviceTimeZoneID, out maxRegistersInRequest, out isNeedMultFacotForEnergy,
                    out timPraseType, out isNeedToChangePFRangeTo2minus2, out isPhasorPhasesAreDiffrentioal, out connectionType, out serialPort, out serialPortBaudrate,
                    out serialPortParity, out serialPortStopBits, out serialPortDataBits);
                // The key is the bare IP for TCP and the serial port name otherwise; all
                // components that resolve to the same key share one ModbusConnection and one group
                // lock.
                string keyObject = string.Empty;
                
                // Only TCP derives the key from the IP. ASCII, RTU and any other connection type
                // use the serial port name read from the host reply.
                if (connectionType == ModbusConnectionTypeEnum.TCP)
                {
                    //Parsing the IP to check if the port is included in IP
                    if (ip == null)
                        return new OperationStatus(StatusCode.InvalidParameter, "IP not defined");
                    // An IP written as address:port is cut at the first colon. Two devices on one
                    // address with different ports therefore get the same key and share one
                    // connection.
                    int portIndex = ip.IndexOf(':');
                    keyObject = ip;
                    if (portIndex != -1)
                    {
                        keyObject = ip.Remove(portIndex);
                    }
                }
                else
                {
                    // Two serial components naming the same port share one connection, and with it
                    // the slave ID and line settings of whichever component opened first.
                    keyObject = serialPort;
                }

                // The map and its ranges are looked up before the shared lock is taken. They come
                // from dictionaries that are only written during Open.
                ModbusMapping modbusMapping;
                List<Tuple<int, int>> modbusRanges;
                // The map name from the host must match a mapping file name, without extension,
                // loaded by Open; otherwise the connection fails.
                if (!_deviceMappings.TryGetValue(modbusMap, out modbusMapping))
                    throw new Exception("Failed to load component map");
                // A map with no ranges gets an empty list, so ModbusConnection never receives null
                // ranges.
                if(!_deviceRanges.TryGetValue(modbusMap,out modbusRanges))
                    modbusRanges = new List<Tuple<int, int>>();
                // Creating the shared connection, registering its group lock and recording the
                // connection ID happen under one lock, so two components on the same key cannot
                // both create a connection.
                lock (_collectionLock)
                {
                    ModbusConnection generalCon;
                    // The first component on a key sets the device parameters and callbacks; later
                    // components on the same key reuse them and their own settings and callbacks
                    // are ignored.
                    if (!_ipToModbusConnection.TryGetValue(keyObject, out generalCon))
                    {
                        IModbusConnection modbusConnection;
                        // The type from the host picks the transport. Any value other than ASCII
                        // or RTU builds a TCP client, including a number outside the enum.
                        switch (connectionType)
                        {
                            case ModbusConnectionTypeEnum.ASCII:
                                // The ASCII and RTU clients get identical serial settings and
                                // differ only in their class.
                                modbusConnection = new ModbusASCII { Baudrate = serialPortBaudrate, DataBits = serialPortDataBits, StopBits = serialPortStopBits, Parity = serialPortParity, Port = serialPort, SlaveId = slaveID };
                                break;
                            case ModbusConnectionTypeEnum.RTU:
                                modbusConnection = new ModbusRTU { Baudrate = serialPortBaudrate, DataBits = serialPortDataBits, StopBits = serialPortStopBits, Parity = serialPortParity, Port = serialPort, SlaveId = slaveID };
                                break;
                            default:
                                // IP is set to the key, so a port written inside the host's IP
                                // string is not used. The separate port setting is.
                                modbusConnection = new ModbusTCP { IP = keyObject, SlaveId = slaveID, Port = port };
                                break;
                        }
                        // Arguments are passed by position. Their order differs from the out order
                        // of GetDeviceConfigurationFromHost (the phasor flag comes last here), so
                        // a new setting must follow the constructor's own order.
                        generalCon = new ModbusConnection(modbusConnection, modbusMapping, _HostBinaryRequestDelegate, isVTsAreInDegrees, numBitsFC4, numBitsFC3,
                            isHighByteFirst, isHighWordFirst, deviceTimeZoneID, maxRegistersInRequest, modbusRanges, isNeedMultFacotForEnergy,
                            timPraseType, isNeedToChangePFRangeTo2minus2, isPhasorPhasesAreDiffrentioal);
                        //Setting callbacks
                        generalCon.BinaryCallback = binaryCallback;
                        generalCon.BinaryBurstCallback = binaryBurstCallback;
                        generalCon.XmlCallback = xmlCallback;
                        generalCon.XmlBurstCallback = xmlBurstCallback;

                        _ipToModbusConnection.Add(keyObject, generalCon);
                        // Each key gets its own lock object so requests to different devices can
                        // run in parallel while requests to one device are serialized.
                        _modbusConnectionLock.Add(keyObject, new object());
                    }

                    // Runs for both new and reused connections, so every component opened on this
                    // key is registered with the shared connection, not only the first.
                    generalCon.AddComponent(componentID);
                    // Each call returns a new connection ID, even for an existing device, so
                    // CloseConnection can count how many IDs still use a key.
                    connectionID = Guid.NewGuid();
                    // Adding under _collectionLock, in the same block that creates the connection,
                    // means a concurrent request cannot see this ID before its key's connection
                    // and lock exist.
                    _connectionsToIP.Add(connectionID, keyObject);
                }

                return new OperationStatus(StatusCode.Success, string.Empty);
            }
            catch (Exception e)
            {
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <summary>
        /// Removes one connection ID. If it was the last ID on its key, the method stops the shared
        /// connection and drops it together with its group lock. An unknown or already closed ID
        /// changes nothing and still returns Success.
        /// </summary>
        public IOperationStatus CloseConnection(Guid connectionID)
        {
            try
            {
                string ip;
                // The lock statement takes the following if statement as its body, so the lookup,
                // the count and the whole teardown run inside _collectionLock.
                lock (_collectionLock)
                if (_connectionsToIP.TryGetValue(connectionID, out ip))
                {
                    // The ID is removed before counting, so the Contains check below sees only the
                    // other IDs that still use this key.
                    _connectionsToIP.Remove(connectionID);
                    // The shared device connection is torn down only when the last connection ID
                    // using this key is removed.
                    if (!_connectionsToIP.Values.Contains(ip))
                    {
                        // Real-time polling is stopped before the callbacks are cleared, so a last
                        // poll result does not reach a callback that was just set to null.
                        var connection = _ipToModbusConnection[ip];
                        //stop real time if needed and remove all callbacks Reference
                        connection.CloseConnection();
                        connection.BinaryCallback = null;
                        connection.BinaryBurstCallback = null;
                        connection.XmlCallback = null;
                        connection.XmlBurstCallback = null;
                        // Once the key is removed, a later OpenConnection for the same device
                        // builds a new connection from freshly fetched settings and new callbacks.
                        _ipToModbusConnection.Remove(ip);
                        _modbusConnectionLock.Remove(ip);
                    }
                }
                return new OperationStatus(StatusCode.Success, string.Empty);
            }
            catch (Exception e)
            {
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <summary>
        /// Checks the state and resolves the ID and connection on the caller's thread, then returns
        /// at once. Parsing, the group-lock lookup and the device work happen on the task. A
        /// malformed message therefore shows up only through BinaryCallback, never in this return
        /// status.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            string ip;
            ModbusConnection connection;
            // Requests are refused only when the state is Suspended or Closed; Open sets Running.
            var gatewayState = GetThreadSaveState();
            if (gatewayState == GatewayState.Suspended || gatewayState == GatewayState.Closed)
                return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");
            // An ID closed by CloseConnection no longer resolves here, so the call fails with "IP
            // doesn't exist".
            if (GetIPSafe(connectionID, out ip))
            {
                // The task captures this connection object, so it works on this instance even if
                // the key is closed and reopened before the task runs.
                if (GetConnectionSafe(ip, out connection))
                {
                    // The request runs on a pool task and the result is delivered through the
                    // connection's BinaryCallback, so the return value only means the request was
                    // accepted.
                    Task.Factory.StartNew(() => { OnBinaryRequestAsync(connectionID, requestID, request, ip, connection); });
                }
                else
                {
                    return new OperationStatus(StatusCode.Failure, "Connection doesn't exist");
                }
            }
            else
            {
                return new OperationStatus(StatusCode.Failure, "IP doesn't exist");
            }

            return OperationStatus.SuccessfullStatus;
        }

        /// <summary>
        /// Follows the same checks and order as the binary overload, and also parses only on the
        /// task. A malformed XML string is reported to XmlCallback rather than in this return
        /// status.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, string request)
        {
            string ip;
            ModbusConnection connection;
            var gatewayState = GetThreadSaveState();
            if (gatewayState == GatewayState.Suspended || gatewayState == GatewayState.Closed)
                return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");
            if (GetIPSafe(connectionID, out ip))
            {
                if (GetConnectionSafe(ip, out connection))
                {
                    // Same as the binary path, but the reply goes through XmlCallback.
                    Task.Factory.StartNew(() => { OnXMLRequestAsync(connectionID, requestID, request, ip, connection); });
                }
                else
                {
                    return new OperationStatus(StatusCode.Failure, "Connection doesn't exist");
                }
            }
            else
            {
                return new OperationStatus(StatusCode.Failure, "IP doesn't exist");
            }

            return OperationStatus.SuccessfullStatus;
        }

        /// <summary>
        /// Parses the message before any lookup, so a malformed message fails even for a valid ID.
        /// All work runs on the caller's thread. The key's group lock is taken inside
        /// HandleRequestResponse once per record, not for the whole request.
        /// </summary>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
        {
            response = null;
            try
            {
                // The as cast yields null for a message that is not a request. If the lookups then
                // succeed, HandleRequestResponse throws on request.ID and the catch returns
                // Failure.
                FENROBEXRequest fenrobexRequest = PQZBinaryReader.ReadMessage(request, null) as FENROBEXRequest;
                string ip;
                ModbusConnection connection;
                object groupLocker;
                // The ID must resolve to a key, a connection and a group lock; if any lookup fails
                // the call returns Failed and the response stays null.
                if (GetIPSafe(ConnectionID, out ip) && GetConnectionSafe(ip, out connection) && GetSafeModbusConnectionLock(ip, out groupLocker))
                {
                    // Passing the key's group lock lets this call and any async task on the same
                    // key take turns on the device one record at a time.
                    FENROBEXResponse fenrobexResponse = HandleRequestResponse(fenrobexRequest, connection, groupLocker);
                    response = PQZBinaryWriter.WriteMessage(fenrobexResponse, null);
                    return new OperationStatus(StatusCode.Success, string.Empty);
                }
                return new OperationStatus(StatusCode.Failure, "fail to get connection");
            }
            catch (Exception e)
            {
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {
            // Starts as an empty string rather than null, so every failure of this overload hands
            // the caller "".
            response = string.Empty;
            try
            {
                // The synchronous XML path builds the reply the same way as the binary one and
                // differs only in the serializer.
                FENROBEXRequest xmlReq = PQZxmlReader.ReadMessage(request, null) as FENROBEXRequest;
                string ip;
                ModbusConnection connection;
                object groupLocker;
                if (GetIPSafe(ConnectionID, out ip) && GetConnectionSafe(ip, out connection) && GetSafeModbusConnectionLock(ip, out groupLocker))
                {
                    FENROBEXResponse xmlResponse = HandleRequestResponse(xmlReq, connection, groupLocker);
                    response = PQZxmlWriter.WriteMessage(xmlResponse, false, null);
                    return new OperationStatus(StatusCode.Success, string.Empty);
                }
                return new OperationStatus(StatusCode.Failure, "fail to get connection");
            }
            catch (Exception e)
            {
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        public string Status
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only the XML delegate is required; the binary delegate may be null, but IsModbusSerial
        /// and every ModbusConnection use it.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            if (xmlRequest == null)
                throw new ArgumentNullException(nameof(xmlRequest));
            // Each call overwrites both delegates. The binary one may be null here, but
            // IsModbusSerial and each connection created afterwards receive whatever value this
            // call stores.
            _HostXmlRequestDelegete = xmlRequest;
            _HostBinaryRequestDelegate = binaryRequest;
        }

        /// <summary>
        /// Host-level requests carry no connection, so only operations that do not need a device,
        /// such as CheckGatewayMapping, DiscoverDevice and GetAllConfigurations, can succeed here.
        /// </summary>
        public string Request(string request)
        {
            // With conn and locker both null, device-bound data and configuration records fail
            // inside their own try blocks and become ErrorRecords. StartRealTimeData and
            // GetParameterIsSupporting with a configuration use conn outside any try, so they
            // throw out of this method.
            FENROBEXRequest xmlReq = PQZxmlReader.ReadMessage(request, null) as FENROBEXRequest;
            return PQZxmlWriter.WriteMessage(HandleRequestResponse(xmlReq, null, null), false, null);
        }

        /// <summary>
        /// This is the binary counterpart of the string overload. Neither overload catches
        /// exceptions, so parse errors and exceptions from HandleRequestResponse propagate to the
        /// caller.
        /// </summary>
        public byte[] Request(byte[] request)
        {
            FENROBEXRequest fenrobexRequest = PQZBinaryReader.ReadMessage(request, null) as FENROBEXRequest;
            return PQZBinaryWriter.WriteMessage(HandleRequestResponse(fenrobexRequest, null, null), null);
        }

        /// <summary>
        /// Matches the IsLicenceRequired qualification data declared on the class.
        /// </summary>
        public bool IsLicenseRequired
        {
            get
            {
                return true;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// This reads _modbusConnectionLock under the connection-to-IP lock.
        /// </summary>
        private bool GetSafeModbusConnectionLock(string ip, out object locker)
        {
            bool result = false;
            // The reader-writer lock is entered before the monitor and released after it.
            // GetIPSafe and GetConnectionSafe use the same order, and OpenConnection and
            // CloseConnection take only the monitor, so no two threads take these locks in
            // opposite orders.
            _connectionToIPLock.EnterReadLock();
            try
            {
                lock (_collectionLock)
                    result = _modbusConnectionLock.TryGetValue(ip, out locker);
            }
            finally
            {
                _connectionToIPLock.ExitReadLock();
            }
            return result;
        }

        private bool GetIPSafe(Guid connectionID, out string ip)
        {
            bool result = false;
            // Returns false with ip set to null for an ID that was never opened or has already
            // been closed.
            _connectionToIPLock.EnterReadLock();
            try
            {
                lock (_collectionLock)
                    result = _connectionsToIP.TryGetValue(connectionID, out ip);
            }
            finally
            {
                _connectionToIPLock.ExitReadLock();
            }
            return result;
        }

        private bool GetConnectionSafe(string ip, out ModbusConnection gc)
        {
            bool result = false;
            // _gateLock is only ever entered for reading, so this call waits only on
            // _collectionLock.
            _gateLock.EnterReadLock();
            try
            {
                lock (_collectionLock)
                    result = _ipToModbusConnection.TryGetValue(ip, out gc);
            }
            finally
            {
                _gateLock.ExitReadLock();
            }
            return result;
        }

        private GatewayState GetThreadSaveState()
        {
            try
            {
                // The return inside try reads _state first, and the finally block then releases
                // the read lock before the value reaches the caller.
                _gateStateLock.EnterReadLock();
                return _state;
            }
            finally
            {
                _gateStateLock.ExitReadLock();
            }
        }

        private void SetThreadSafeGatewatState(GatewayState state)
        {
            try
            {
                // Waits until no reader holds the lock. Open is the only caller.
                _gateStateLock.EnterWriteLock();
                _state = state;
            }
            finally
            {
                _gateStateLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// This is the task body for the binary RequestDeviceAsync. It parses the message, answers
        /// every record with the key's group lock, and sends the encoded reply to BinaryCallback
        /// with a Success status. If the key's lock has disappeared because the key was closed in
        /// the meantime, no callback is made at all.
        /// </summary>
        private void OnBinaryRequestAsync(Guid connectionID, Guid requestID, byte[] request, string ip, ModbusConnection connection)
        {
            // Stays null unless serialization finishes, but the catch below builds its own reply
            // and does not read it.
            byte[] response = null;
            try
            {
                //Casting the request from byte[] to FENROBEXRequest
                FENROBEXRequest fenrobexRequest = PQZBinaryReader.ReadMessage(request, null) as FENROBEXRequest;
                // ip was valid when the request was accepted, but CloseConnection may have removed
                // the key since then, so this lookup can still fail.
                object groupLocker;
                //I know that TryGetValue for IP is validated in RequestDeviceAsync
                if (GetSafeModbusConnectionLock(ip, out groupLocker))
                {
                    //transform the request to response
                    response = PQZBinaryWriter.WriteMessage(HandleRequestResponse(fenrobexRequest, connection, groupLocker), null);
                    var opstat = new OperationStatus(StatusCode.Success, string.Empty);
                    // If the host passed no binary callback to OpenConnection, invoking the null
                    // delegate throws into the catch. The catch's own null check then sends
                    // nothing.
                    connection.BinaryCallback(connectionID, requestID, response, opstat, null);
                }
            }
            catch (Exception e)
            {
                // On failure the caller still gets a well-formed binary reply holding a
                // CommunicationError record, along with the exception.
                OperationStatus opStatus = new OperationStatus(StatusCode.Failure, e.Message);
                if (connection != null && connection.BinaryCallback != null)
                {
                    // requestID doubles as the response ID so the host can match the error to its
                    // request. The record carries no object ID. If BinaryCallback itself threw
                    // after a successful reply, it is called a second time with this error reply.
                    FENROBEXResponse fenrobexResponse = new FENROBEXResponse(requestID);
                    fenrobexResponse.AddRecord(new ErrorRecord((Guid?)null, PQZStatus.CommunicationError));
                    response = PQZBinaryWriter.WriteMessage(fenrobexResponse, null);
                    connection.BinaryCallback(connectionID, requestID, response, opStatus, e);
                }
            }
        }

        private void OnXMLRequestAsync(Guid connectionID, Guid requestID, string request, string ip, ModbusConnection connection)
        {
            // Unlike the binary path, a failure here builds no CommunicationError reply. Only the
            // status and the exception go back, together with whatever response text existed.
            string response = null;
            try
            {
                //Casting the request from XMl to FENROBEXRequest
                FENROBEXRequest xmlReq = PQZxmlReader.ReadMessage(request, null) as FENROBEXRequest;
                object groupLocker;
                //I know that TryGetValue for IP is validated in RequestDeviceAsync
                if (GetSafeModbusConnectionLock(ip, out groupLocker))
                {
                    //transform the request to response
                    response = PQZxmlWriter.WriteMessage(HandleRequestResponse(xmlReq, connection, groupLocker), false, null);
                    var opstat = new OperationStatus(StatusCode.Success, string.Empty);
                    // If this callback throws, the catch calls XmlCallback again with the same
                    // finished response text and a Failure status.
                    connection.XmlCallback(connectionID, requestID, response, opstat, null);
                }
            }
            catch (Exception e)
            {
                // On failure the XML callback gets a null response when the error happened before
                // serialization finished.
                OperationStatus opStatus = new OperationStatus(StatusCode.Failure, e.Message);
                if (connection != null && connection.XmlCallback != null)
                {
                    connection.XmlCallback(connectionID, requestID, response, opStatus, e);
                }
            }
        }

        /// <summary>
        /// Builds one response record for each request record. A failure inside the data and
        /// configuration cases becomes an ErrorRecord for that object and does not stop later
        /// records.
        /// </summary>
        private FENROBEXResponse HandleRequestResponse(FENROBEXRequest request, ModbusConnection conn, object locker)
        {
            // The response takes the request's ID. Records are answered in request order. A record
            // type not listed in this switch adds nothing to the response.
            FENROBEXResponse xmlResponse = new FENROBEXResponse(request.ID);
            foreach (var requestRecord in request.GetRecords())
            {
                switch (requestRecord.RecordType)
                {
                    case RecordType.GetInstantData:
                        {
                            try
                            {
                                // The as cast yields null if the record is not this class. The
                                // resulting NullReferenceException lands in the catch below and
                                // becomes GENERAL_ERROR.
                                GetInstantDataRecord getInstantDataRecord = requestRecord as GetInstantDataRecord;
                                Dictionary<MeasurementParameterBase, BaseValue> instantValues;
                                long? timeSTamp;
                                // The group lock serializes all device I/O for one key, so
                                // concurrent requests from components sharing a meter do not
                                // interleave on the wire.
                                lock (locker)
                                {
                                    bool hasParameters = false;
                                    // An empty parameter list is passed with hasParameters false.
                                    if (getInstantDataRecord.Parameters.Count() > 0)
                                        hasParameters = true;
                                    // The same call fills timeSTamp. That single timestamp is
                                    // attached to every value returned in this record.
                                    instantValues = conn.GetParameterValuesMinimumRequests(getInstantDataRecord.Parameters, hasParameters, out timeSTamp);
                                }

                                MeasurementParameterAndValueContainer XmlContainer = new MeasurementParameterAndValueContainer();
                                // Each returned value is reported with status OK. A requested
                                // parameter the connection left out simply has no entry in the
                                // reply.
                                foreach (var c in instantValues)
                                {
                                    XmlContainer.Add(c.Key, c.Value, PQZStatus.OK, null, timeSTamp);
                                }

                                // The reply keeps the request record's ObjectID so the host can
                                // match it to the request.
                                InstantDataRecord newRes = new InstantDataRecord(getInstantDataRecord.ObjectID, XmlContainer);
                                xmlResponse.AddRecord(newRes);
                            }
                            catch (Exception e)
                            {
                                PQZStatus status;
                                // A device error whose message is the name of a PQZStatus member
                                // is returned as that status; any other message becomes
                                // GeneralError.
                                if (!Enum.TryParse<PQZStatus>(e.Message, out status))
                                    status = PQZStatus.GENERAL_ERROR;
                                // The error record takes the request record's object ID, so other
                                // records in the same request are still answered normally.
                                ErrorRecord eR = new ErrorRecord(requestRecord.ObjectID, status);
                                xmlResponse.AddRecord(eR);
                            }
                        }
                        break;
                    case RecordType.SetInstantConfiguration:
                        {
                            try
                            {
                                // The whole write runs under the group lock, and the container the
                                // connection returns is sent back unchanged as an
                                // InstantConfigurationRecord.
                                SetInstantConfigurationRecord getConInstantDataRecord = requestRecord as SetInstantConfigurationRecord;
                                var conConfigurations = getConInstantDataRecord.ConfigurationParameters;
                                ConfigurationParameterAndValueContainer instantContainer;
                                lock (locker)
                                {
                                    instantContainer = conn.SetConfigurationsValues(conConfigurations);
                                }

                                InstantConfigurationRecord newRes = new InstantConfigurationRecord(requestRecord.ObjectID, instantContainer);
                                xmlResponse.AddRecord(newRes);
                            }
                            catch (Exception e)
                            {
                                PQZStatus status;
                                // Enum.TryParse also accepts numeric strings, so an exception
                                // whose message is a number becomes the status with that
                                // underlying value, even if no member is named for it.
                                if (!Enum.TryParse<PQZStatus>(e.Message, out status))
                                    status = PQZStatus.GENERAL_ERROR;
                                ErrorRecord eR = new ErrorRecord(requestRecord.ObjectID, status);
                                xmlResponse.AddRecord(eR);
                            }
                        }
                        break;
                    case RecordType.GetInstantConfiguration:
                        {
                            try
                            {
                                // Mirrors the set case but passes RequestedParameters. Both cases
                                // reply with the same InstantConfigurationRecord type.
                                GetInstantConfigurationRecord getConInstantDataRecord = requestRecord as GetInstantConfigurationRecord;
                                var requestedParameters = getConInstantDataRecord.RequestedParameters;
                                ConfigurationParameterAndValueContainer instantContainer;
                                lock (locker)
                                {
                                    instantContainer = conn.GetConfigurationsValues(requestedParameters);
                                }

                                InstantConfigurationRecord newRes = new InstantConfigurationRecord(requestRecord.ObjectID, instantContainer);
                                xmlResponse.AddRecord(newRes);
                            }
                            catch (Exception e)
                            {
                                PQZStatus status;
                                if (!Enum.TryParse<PQZStatus>(e.Message, out status))
                                    status = PQZStatus.GENERAL_ERROR;
                                ErrorRecord eR = new ErrorRecord(requestRecord.ObjectID, status);
                                xmlResponse.AddRecord(eR);
                            }
                        }
                        break;
                    case RecordType.OperationRequest:
                        {
                            // custRecord is null if the record is not an OperationRequestRecord.
                            // The next line then throws out of this method, because the operation
                            // cases have no surrounding try.
                            OperationRequestRecord custRecord = requestRecord as OperationRequestRecord;
                            // The host is asked for the connection type when conn is null; with no
                            // connection the host's reply decides whether serial defaults are
                            // offered.
                            bool isModbus = IsModbusSerial(custRecord.ObjectID, conn);
                            // isModbus has already been computed by this point. For a null conn
                            // that costs a host round trip, even for operations that never read
                            // it.
                            switch (custRecord.OperationType)
                            {
                                case OperationType.GetModbusMapping:
                                    {
                                        // Lists the names in _deviceMappings enumeration order as
                                        // one comma-separated string, sent back under the
                                        // mapping-codes configuration.
                                        CustomConfiguration resConf = new CustomConfiguration(CustomConfigurationEnum.MODBUS_GATEWAY_MAPPING_CODES, FENROBEXType.STRING);
                                        string ValuesString = string.Empty;
                                        foreach (var deviceMapping in _deviceMappings)
                                        {
                                            ValuesString += deviceMapping.Key + ",";
                                        }
                                        // This drops the trailing comma, e.g. maps A and B give
                                        // "A,B". With no mapping files loaded the string is empty
                                        // and Remove(-1, 1) throws, which is not caught here.
                                        ValuesString = ValuesString.Remove(ValuesString.Length - 1, 1);
                                        ConfigurationParameterAndValue returnConfigs = new ConfigurationParameterAndValue(resConf, new FENROBEXValue<string>(ValuesString, FENROBEXType.STRING));
                                        ConfigurationParameterAndValueContainer returnConfigContainer = new ConfigurationParameterAndValueContainer();
                                        returnConfigContainer.Add(returnConfigs);
                                        // This reply states status OK explicitly, while the other
                                        // operation replies use the constructor without a status.
                                        OperationResponseRecord rec = new OperationResponseRecord(requestRecord.ObjectID, custRecord.OperationType, Data.Common.PQZStatus.OK, returnConfigContainer);
                                        xmlResponse.AddRecord(rec);
                                    }
                                    break;
                                case OperationType.GetGatewayParameters:
                                    {
                                        // Supplies starting values for a new component. isModbus
                                        // chooses between TCP fields (empty IP and port 502) and
                                        // serial fields (COM1, 19200 baud, 8 data bits, one stop
                                        // bit, even parity). The stop bits and parity enums are
                                        // sent as int.
                                        ConfigurationParameterAndValueContainer returnConfigContainer = new ConfigurationParameterAndValueContainer();
                                        if (!isModbus) {
                                            returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_IP, "");
                                            returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, (uint)502);
                                            }
                                        else {
                                            returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT, "COM1");
                                            returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT_BOUDRATE, 19200);
                                            returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_SERIAL_DATA_BITS, (byte)8);
                                            returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_SERIAL_STOP_BITS, (int)System.IO.Ports.StopBits.One);
                                            returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_SERIAL_PARITY, (int)System.IO.Ports.Parity.Even);
                                        }
                                        // Slave ID 159 matches the fallback
                                        // GetDeviceConfigurationFromHost uses before the host
                                        // replies.
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, (int)159);
                                        // The first value is the first mapping file loaded; with
                                        // no mapping files First throws.
                                        returnConfigContainer.Add(_modbusMappingConfig, (_modbusMappingConfig.Details.Values.First()));
                                        returnConfigContainer.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4)); //16bits for 16bit register. very important for signed-unsigned
                                        returnConfigContainer.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4)); //16bits for 16bit register. very important for signed-unsigned
                                        returnConfigContainer.Add(new CustomConfiguration(CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                                        returnConfigContainer.Add(new CustomConfiguration(CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_IS_DEVICE_ANGLE_UNITS_DEGREES, true); 
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.IsDeviceTimeGMT, false);
                                        // MaximumRegistersInRequest reuses the 100 of
                                        // REAL_TIME_REQUEST_DELAY as its default, so changing that
                                        // constant also changes this default.
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST, REAL_TIME_REQUEST_DELAY);
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.IsDaylightSavingTime, false);
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.TimeZoneId, "");
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.TimeZoneName, "");
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_IS_NEED_MULT_FACTOR_FOR_ENERGY, false);
                                        returnConfigContainer.AddParamWithValue(StandardConfigurationEnum.STD_IS_DEVICE_PF_VALUES_RANGE_2_MINOS_2, false);
                                        
                                        OperationResponseRecord rec = new OperationResponseRecord(requestRecord.ObjectID, custRecord.OperationType, returnConfigContainer);
                                        xmlResponse.AddRecord(rec);
                                    }
                                    break;
                                case OperationType.TestConnection:
                                    // TestConnection, GetParameterIsSupporting, StartRealTimeData
                                    // and StopRealTimeData with no configuration skip to the next
                                    // record with no reply record at all.
                                    if (custRecord.OperationConfiguration == null || custRecord.OperationConfiguration.Count <= 0)
                                        continue;
                                    {
                                        ModbusConnectionTypeEnum connType;
                                        int conVal;
                                        if (custRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE, out conVal))
                                        {
                                            // A missing ConnectionMethod means TCP.
                                            connType = (ModbusConnectionTypeEnum)conVal;
                                        }
                                        else
                                        {
                                            connType = ModbusConnectionTypeEnum.TCP;
                                        }
                                        IModbusConnection temp;
                                        // Only the values of the chosen transport are read from
                                        // the request, so a TCP test ignores any serial fields it
                                        // carries.
                                        switch (connType)
                                        {
                                            // Stop bits and parity are read as int and cast to
                                            // their enums, so the request must carry the numeric
                                            // enum values, as the discovery replies send them.
                                            case ModbusConnectionTypeEnum.RTU:
                                                temp = new ModbusRTU
                                                {
                                                    Baudrate = custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT_BOUDRATE),
                                                    DataBits = custRecord.OperationConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_SERIAL_DATA_BITS),
                                                    StopBits = (System.IO.Ports.StopBits)custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_SERIAL_STOP_BITS),
                                                    Parity = (System.IO.Ports.Parity)custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_SERIAL_PARITY),
                                                    Port = custRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT),
                                                    SlaveId = custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID),
                                                };
                                                break;
                                            case ModbusConnectionTypeEnum.ASCII:
                                                temp = new ModbusASCII
                                                {
                                                    Baudrate = custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT_BOUDRATE),
                                                    DataBits = custRecord.OperationConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_SERIAL_DATA_BITS),
                                                    StopBits = (System.IO.Ports.StopBits)custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_SERIAL_STOP_BITS),
                                                    Parity = (System.IO.Ports.Parity)custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_SERIAL_PARITY),
                                                    Port = custRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT),
                                                    SlaveId = custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID),
                                                };
                                                break;
                                            case ModbusConnectionTypeEnum.TCP:
                                            default:
                                                // Port is read as uint and narrowed to int, matching
                                                // the (uint)502 that the discovery replies offer.
                                                temp = new ModbusTCP
                                                {
                                                    IP = custRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP),
                                                    SlaveId = custRecord.OperationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID),
                                                    Port = (int)custRecord.OperationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT)
                                                };
                                                break;
                                        }

                                        FENROBEXRecordBase newRecord;
                                        // The test builds a throwaway connection from the
                                        // request's own values; the shared connections and their
                                        // locks are not used.
                                        if(temp.ValidateConnection())
                                        {
                                           // Success carries no configuration container. A failed
                                           // validation becomes an ErrorRecord rather than an
                                           // OperationResponseRecord, so callers must check the
                                           // record type.
                                           newRecord = new OperationResponseRecord(custRecord.ObjectID, OperationType.TestConnection,PQZStatus.OK, null);
                                        }
                                        else
                                        {
                                            // An exception thrown by ValidateConnection is not
                                            // caught here. It leaves HandleRequestResponse instead
                                            // of becoming this error record.
                                            newRecord = new ErrorRecord(custRecord.ObjectID, PQZStatus.CommunicationError);
                                        }
                                        xmlResponse.AddRecord(newRecord);
                                    }
                                    break;
                                case OperationType.GetAllConfigurations:
                                    {
                                        // Offers the same defaults as GetGatewayParameters, minus
                                        // the IP and the angle, time, time-zone, register-count,
                                        // energy and power-factor settings. Entries are also added
                                        // in a different order.
                                        ConfigurationParameterAndValueContainer instantContainer = new ConfigurationParameterAndValueContainer();
                                        instantContainer.Add(_modbusMappingConfig, _modbusMappingConfig.Details.Values.First());
                                        if (!isModbus)
                                            instantContainer.AddParamWithValue(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, (uint)502);
                                        else {
                                            instantContainer.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT, "COM1");
                                            instantContainer.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT_BOUDRATE, 19200);
                                            instantContainer.AddParamWithValue(StandardConfigurationEnum.STD_SERIAL_DATA_BITS, (byte)8);
                                            instantContainer.AddParamWithValue(StandardConfigurationEnum.STD_SERIAL_STOP_BITS, (int)System.IO.Ports.StopBits.One);
                                            instantContainer.AddParamWithValue(StandardConfigurationEnum.STD_SERIAL_PARITY, (int)System.IO.Ports.Parity.Even);
                                        }
                                        instantContainer.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4)); //16bits for 16bit register. very important for signed-unsigned
                                        instantContainer.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, (int)159);
                                        instantContainer.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4), new FENROBEXValue<int>(16, FENROBEXType.INT4)); //16bits for 16bit register. very important for signed-unsigned
                                        instantContainer.Add(new CustomConfiguration(CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                                        instantContainer.Add(new CustomConfiguration(CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                                        OperationResponseRecord rec = new OperationResponseRecord(requestRecord.ObjectID, custRecord.OperationType, instantContainer);
                                        xmlResponse.AddRecord(rec);
                                    }
                                    break;
                                case OperationType.GetParameterIsSupporting:
                                    // This check is the same one used by TestConnection, and an
                                    // empty configuration skips the record with no reply.
                                    if (custRecord.OperationConfiguration == null || custRecord.OperationConfiguration.Count <= 0)
                                        continue;
                                    {
                                        custRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues();
                                        bool isRealTime = false;
                                        List<string> list = new List<string>();
                                        ListValuesContainer<string> parameterToCheck;

                                        // With no measurement list the error is returned under an
                                        // empty ID, not the request's object ID.
                                        if (!custRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.ListOfMeasurements, out parameterToCheck))
                                        {
                                            xmlResponse.AddRecord(new ErrorRecord(Guid.Empty, PQZStatus.EmptyRequest));
                                            break;
                                        }
                                        else
                                            list.AddRange(parameterToCheck);
                                        // A missing IsRealTimeData leaves isRealTime false, which
                                        // selects a single lookup per item without trying other
                                        // calculation bases.
                                        custRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.IsRealTimeData, out isRealTime);
                                        // One dictionary, passed by ref to every lookup, is shared
                                        // across all items. It is not included in the reply.
                                        Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>> modbusParameter = new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
                                        ConfigurationParameterAndValueContainer confContainer = new ConfigurationParameterAndValueContainer();
                                        List<string> itemResult = new List<string>();
                                        foreach (var item in list)
                                        {
                                            // This is the connection's set itself; removing
                                            // entries in the loop below changes it for later items
                                            // and later requests.
                                            HashSet<CalculationBase> calcFromDevice = conn.OptionalCalcBase;
                                            // Each item is parsed afresh as a REAL4 parameter, so
                                            // changes made to it while probing do not carry over
                                            // to the next item.
                                            MeasurementParameterBase parameterSended = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(item, FENROBEXType.REAL4);
                                            if (isRealTime)
                                            {
                                                bool isRes = false;
                                                CalculationBase bestCalcBase = CalculationBase.None;
                                                // syncInt is read once, before the loop, so every
                                                // pick uses the original interval. Quantity is
                                                // overwritten to Instantinous by the first pick, so
                                                // later picks receive that value.
                                                var syncInt = parameterSended.SyncInterval;
                                                // Each loop tries the best remaining calculation
                                                // base and drops it on a miss, so it ends at the
                                                // first base the mapping supports or when none are
                                                // left; with none left the item reports false and
                                                // the last tried base.
                                                while (calcFromDevice.Count > 0)
                                                {
                                                    // The chosen base, the Instantinous quantity and the
                                                    // matching sync interval are written into the
                                                    // parameter before the lookup, so the mapping is
                                                    // searched with the rewritten parameter.
                                                    bestCalcBase = FENROBEX.Data.Measurements.Utils.GetBestCalcBaseInAutoCase.GetBestCalcBaseForRealTimeParameter(syncInt, calcFromDevice, parameterSended.Quantity);
                                                    parameterSended.CalcultionBase = bestCalcBase;
                                                    parameterSended.Quantity = QuantityEnum.Instantinous;
                                                    parameterSended.SyncInterval = FENROBEX.Data.Measurements.Utils.GetEqualSyncAndCalcBase.GetSync(bestCalcBase);
                                                    lock (locker)
                                                    {
                                                        isRes = conn.GetModbusParameterFromMapping(ref modbusParameter, parameterSended);
                                                    }
                                                    if (isRes)
                                                        break;
                                                    else
                                                    {
                                                        calcFromDevice.Remove(bestCalcBase);
                                                        continue;
                                                    }
                                                }
                                                // The item is reported even when every base was
                                                // removed without a match, in which case isRes is
                                                // false.
                                                itemResult.Add(item);
                                                // Results are flat triples in real-time mode, e.g.
                                                // "V1,True,Cycle", and pairs otherwise, e.g.
                                                // "V1,False".
                                                itemResult.Add(isRes.ToString());
                                                if(isRealTime)
                                                itemResult.Add(bestCalcBase.ToString());


                                            }
                                            else
                                            {
                                                // Without real time, the parameter keeps the
                                                // calculation base and quantity parsed from its
                                                // code, and it is checked once.
                                                bool isRes;
                                                lock (locker)
                                                {
                                                    isRes = conn.GetModbusParameterFromMapping(ref modbusParameter, parameterSended);
                                                }
                                                itemResult.Add(item);
                                                itemResult.Add(isRes.ToString());
                                            }
                                            
                                        }

                                        // The flat list carries no marker of its stride. Readers
                                        // must rely on the IsRealTimeData flag they sent to split
                                        // it into pairs or triples.
                                        ListValuesContainer<string> valuesList = new ListValuesContainer<string>(itemResult);
                                        confContainer.AddParamWithValue(StandardConfigurationEnum.ListOfMeasurementsResult, valuesList);
                                        OperationResponseRecord rec = new OperationResponseRecord(requestRecord.ObjectID, custRecord.OperationType, confContainer);
                                        xmlResponse.AddRecord(rec);

                                    }
                                    break;
                                case OperationType.StartRealTimeData:
                                    if (custRecord.OperationConfiguration == null || custRecord.OperationConfiguration.Count <= 0)
                                        continue;
                                    {
                                        // Without RealTimeIntervalBetweenRequests the poll
                                        // interval is 100.
                                        var interval = REAL_TIME_REQUEST_DELAY;
                                        // The HashSet drops repeated codes according to
                                        // MeasurementParameterBase's equality before polling
                                        // starts.
                                        HashSet<MeasurementParameterBase> hashSetMeasurements = new HashSet<MeasurementParameterBase>();
                                        var ConList = custRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues().ToList();

                                        foreach (var item in ConList)
                                        {
                                            // Only standard configuration items are read. Custom
                                            // items give null from the cast and are skipped.
                                            var confParam = item.ConfigurationParameter as StandardConfiguration;
                                            if (confParam != null)
                                            {
                                                if (confParam.ParameterEnum == StandardConfigurationEnum.ListOfMeasurements)
                                                {
                                                    // The list value must be an FENROBEXValue of
                                                    // ListValuesContainer<string>; any other value type
                                                    // throws an invalid cast that is not caught in this
                                                    // case.
                                                    var measurementsList = ((FENROBEXValue<ListValuesContainer<string>>)item.ConfigurationValue).Value.ToList();
                                                    // Every code in the list becomes a REAL4 parameter
                                                    // and is added to the same set. An empty list starts
                                                    // polling with no parameters.
                                                    foreach (var p in measurementsList)
                                                    {
                                                        MeasurementParameterBase newParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(p, FENROBEXType.REAL4);
                                                        hashSetMeasurements.Add(newParameter);

                                                    }
                                                    continue;
                                                }
                                                if (confParam.ParameterEnum == StandardConfigurationEnum.RealTimeIntervalBetweenRequests)
                                                {
                                                    // Must arrive as an FENROBEXValue<int>. Items are
                                                    // scanned in any order, and the last interval item
                                                    // wins.
                                                    interval = ((FENROBEXValue<int>)item.ConfigurationValue).Value;
                                                }
                                            }
                                        }
                                        // The started record is added before polling is started,
                                        // with an empty object ID and a custom operation type.
                                        OperationResponseRecord rec = new OperationResponseRecord(Guid.Empty, (OperationType)OperationTypeCustom.RealTimeStartedAsync, null);
                                        // The reply record is added before polling starts. If
                                        // InitRealTimeProccess then throws, the exception leaves
                                        // this method and the reply is not sent.
                                        xmlResponse.AddRecord(rec);
                                        // A new CancellationTokenSource is created for each start
                                        // and handed over. This method keeps no reference to it,
                                        // so polling is stopped through the connection's
                                        // StopRealTimeData or CloseConnection.
                                        conn.InitRealTimeProccess(hashSetMeasurements, new CancellationTokenSource(), interval);
                                    }
                                    break;
                                case OperationType.StopRealTimeData:
                                    if (custRecord.OperationConfiguration == null || custRecord.OperationConfiguration.Count <= 0)
                                        continue;
                                    {
                                        // Polling stops if a KeepRealTiemAdjustToDevice item is
                                        // present, whatever its value. Without one, only the reply
                                        // record is added.
                                        var ConList = custRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues();
                                        foreach (var item in ConList)
                                        {
                                            StandardConfiguration confParam = item.ConfigurationParameter as StandardConfiguration;
                                            // Every configuration item must be a
                                            // StandardConfiguration here; a custom one gives a
                                            // null and throws.
                                            if (confParam.ParameterEnum == StandardConfigurationEnum.KeepRealTiemAdjustToDevice)
                                            {
                                                // Called once for each matching item, so a list
                                                // holding the item twice calls StopRealTimeData
                                                // twice.
                                                conn.StopRealTimeData();
                                            }
                                        }

                                        // The stop reply reuses the RealTimeStartedAsync type.
                                        OperationResponseRecord rec = new OperationResponseRecord(Guid.Empty, (OperationType)OperationTypeCustom.RealTimeStartedAsync, null);
                                        // This reply has an empty object ID and is added whether
                                        // or not polling was stopped.
                                        xmlResponse.AddRecord(rec);
                                    }
                                    break;
                                // Operation types not handled above get a GENERAL_ERROR record
                                // under the request record's object ID.
                                default:
                                    xmlResponse.AddRecord(new ErrorRecord(requestRecord.ObjectID, PQZStatus.GENERAL_ERROR));
                                    break;
                            }
                        }
                        break;
                }
            }

            return xmlResponse;
        }

        private bool IsModbusSerial(Guid? deviceID ,ModbusConnection conn)
        {
            // A live connection answers from its own type; otherwise the host is asked for the
            // device's ConnectionMethod.
            if (conn != null)
                return (conn as ModbusConnection).IsSerialConnection;
            // The host is asked in binary, with one record for this device that requests only the
            // connection-type parameter.
            GetInstantConfigurationRecord req = new GetInstantConfigurationRecord(deviceID);
            req.RequestedParameters.Add((StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE)));
            FENROBEXRequest fenrobexRequest = new FENROBEXRequest();
            fenrobexRequest.AddRecord(req);
            var reqBytes = PQZBinaryWriter.WriteMessage(fenrobexRequest, null);
            // This uses the binary delegate from Initialize and blocks this thread for the whole
            // host round trip.
            var resBytes = _HostBinaryRequestDelegate.Invoke(reqBytes);
            var fenrobexResponse = PQZBinaryReader.ReadMessage(resBytes, null);
            // Only the first reply record is inspected. An error record there fails the cast and
            // the method reports TCP.
            InstantConfigurationRecord dd = fenrobexResponse.GetRecord(0) as InstantConfigurationRecord;
            if (dd != null)
            {
                int itemResult;
                if (dd.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE, out itemResult))
                {
                    // Any value other than TCP, including an unknown one, counts as serial. A
                    // missing value or a missing record counts as TCP.
                    if (itemResult == (int)ModbusConnectionTypeEnum.TCP)
                        return false;
                    else
                        return true;
                }
            }
            // Reached when there is no configuration record or no connection-type value, so
            // discovery then offers TCP defaults.
            return false;
        }

        /// <summary>
        /// CodeBase is a URI, so it goes through Uri.LocalPath to become a file path before its
        /// directory is taken.
        /// </summary>
        private string GetMappingFilesPath()
        {
            // Mapping files are read from Configurations\Mappings next to the assembly that
            // defines GatewayState.
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(GatewayState)).CodeBase).LocalPath), CONFIGURATION_FOLDER_NAME, MAPPINGS_FOLDER_NAME);
        }

        /// <summary>
        /// GetFiles searches only the top folder, so subfolders are ignored. An empty folder loads
        /// no maps, and Open still succeeds.
        /// </summary>
        private void BuildMappingsForDevice()
        {
            // A missing folder throws here, before any map is added.
            DirectoryInfo directoryInfo = new DirectoryInfo(GetMappingFilesPath());
            string mappingFileName;
            // Every file in the folder is treated as a map, keyed by its name without extension.
            // Two files that differ only in extension make Add throw, and Open then returns
            // Failed.
            foreach (var mappingFile in directoryInfo.GetFiles())
            {
                //Reading the Map's file to memory
                using (FileStream m = new FileStream(mappingFile.FullName, System.IO.FileMode.Open,
                    System.IO.FileAccess.Read, FileShare.Read))
                {
                    // The name without extension is the key that a component's mapping-codes
                    // setting must match exactly, and it is case-sensitive because the
                    // dictionaries use the default string comparer.
                    mappingFileName = Path.GetFileNameWithoutExtension(mappingFile.Name);
                    Dictionary<string, ModbusParameter> dictOfCodeToModbusParam;
                    HashSet<CalculationBase> calcBaseFromDevice;
                    List<Tuple<int, int>> ranges;
                    // Parsing yields the code-to-parameter table, the calculation bases the device
                    // supports and the register ranges. The first two build the mapping, and the
                    // ranges are kept in _deviceRanges.
                    ModbusMapping.ParseConfigMapping(m, out dictOfCodeToModbusParam, out calcBaseFromDevice, out ranges);
                    // The file name is stored with the mapping as well as used as its key.
                    ModbusMapping modbusMapping = new ModbusMapping(dictOfCodeToModbusParam, calcBaseFromDevice, mappingFileName);
                    // Open is not guarded against running twice; a second call finds the same
                    // names and throws on Add.
                    _deviceMappings.Add(mappingFileName, modbusMapping);
                    _deviceRanges.Add(mappingFileName, ranges);
                    // Appended only after both dictionary adds have succeeded, so a duplicate name
                    // throws before it can be listed twice.
                    _modbusMappingConfig.Details.Values.Add(new FENROBEXValue<string>(mappingFileName, FENROBEXType.STRING));

                }
            }
        }

        /// <summary>
        /// Asks the host for the component's settings. Values not returned keep the defaults set
        /// here or the fallbacks below.
        /// </summary>
        private void GetDeviceConfigurationFromHost(Guid componentID, out string ip , out int port, out int slaveID,
            out string modbusMap, out bool isDegreesForAngleParam,out int numBitsFC4,out int numBitsFC3,
            out bool isHighByteFirst,  out bool isHighWordFirst, out bool isDeviceTimeGMT,out string timeZoneID,
            out int maxRegistersInRequest, out bool isNeedMultFacotForEnergy, out TimeParseTypeEnum timPraseType, out bool isNeedToChangePFRangeTo2minus2,
            out bool isPhasorPhasesAreDiffrentioal, out ModbusConnectionTypeEnum connectionType, out string serialPort,
            out int serialPortBaudrate, out System.IO.Ports.Parity serialPortParity, out System.IO.Ports.StopBits serialPortStopBits,
            out byte serialPortDataBits)
        {
            ip = "";
            port = 502;
            slaveID = 159;
            // If the reply has no configuration record, modbusMap stays empty and OpenConnection's
            // map lookup fails, unless a mapping file is named only by an extension.
            modbusMap ="";
            //Defaults
            isDegreesForAngleParam = true;
            numBitsFC4 = 16;
            numBitsFC3 = 16;
            isHighByteFirst = true;
            isHighWordFirst = true;
            isDeviceTimeGMT = false;
            // Replaced by the host's value whenever a configuration record is present, so this
            // default takes effect only when the reply carries no such record.
            maxRegistersInRequest = REAL_TIME_REQUEST_DELAY;
            timeZoneID = "";
            isNeedToChangePFRangeTo2minus2 = false;
            isNeedMultFacotForEnergy = false;
            isPhasorPhasesAreDiffrentioal = false;
            timPraseType = TimeParseTypeEnum.default_type;

            // The XML is built once and reused for every retry and for the final unretried call,
            // so all of them carry the same request ID.
            string deviceConfigurationRequestXml = BuildDeviceConfigurationRequest(componentID);

            // The retry policy treats only a result equal to (DeviceNoResponse, empty string) as
            // retryable; Tuple equality is by value, so any error record from the host triggers up
            // to two more attempts, waiting 1 s then 2 s.
            var sendRetry = Policy
              .HandleResult<Tuple<PQZStatus, string>>(new Tuple<PQZStatus, string> (PQZStatus.DeviceNoResponse, string.Empty))
              .WaitAndRetry(2, retryCount => new TimeSpan(retryCount * TimeSpan.FromSeconds(1).Ticks));

            // An exception from the host call is not a handled result, so it ends the policy at
            // once with a Failure outcome instead of being retried.
            var policyResult = sendRetry.ExecuteAndCapture(() => SendRequestAndReturnStatus(deviceConfigurationRequestXml));

            // If all attempts still end in DeviceNoResponse, or the policy itself fails, the host
            // is asked once more without retry and that raw reply is parsed, even if it is an
            // error record.
            string response = ((policyResult.Outcome == OutcomeType.Failure) || (policyResult.Result.Item1 != 0)) ? 
                _HostXmlRequestDelegete(deviceConfigurationRequestXml) : 
                policyResult.Result.Item2;

            // Serial settings are reset here, after the host round trip, so a reply with no
            // configuration record leaves a TCP connection type with no serial port.
            serialPort = "";
            serialPortBaudrate = 19200;
            serialPortParity = System.IO.Ports.Parity.None;
            serialPortStopBits = System.IO.Ports.StopBits.None;
            serialPortDataBits = 8;
            connectionType = ModbusConnectionTypeEnum.TCP;

            // A reply that is not a FENROBEXResponse leaves responseB null, and the loop throws.
            // OpenConnection turns that into a Failure status.
            FENROBEXResponse responseB = PQZxmlReader.ReadMessage(response, null) as FENROBEXResponse;
            // For example, a reply holding only an ErrorRecord never enters the branch below and
            // leaves every value at the defaults set above.
            foreach (var r in responseB.GetRecords())
            {
                if (r.RecordType == RecordType.InstantConfiguration)
                {
                    // Every InstantConfigurationRecord in the reply reads its values from the
                    // first record only, so only one record per reply is ever used.
                    InstantConfigurationRecord res = responseB.GetRecord(0) as InstantConfigurationRecord;
                    // IP, port, slave ID and map name are read without a fallback, so they take
                    // whatever GetConfigurationValue yields when the host leaves them out.
                    ip = res.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_IP);
                    // The port is requested as UINT4 and narrowed to int. For example, a stored
                    // 502 becomes 502.
                    port = (int)(res.Configuration.GetConfigurationValue<uint>(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT));
                    slaveID = res.Configuration.GetConfigurationValue<Int32>(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID);
                    // The map name is read through the enum form of the custom configuration,
                    // while the request names it by string.
                    modbusMap = res.Configuration.GetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.MODBUS_GATEWAY_MAPPING_CODES, FENROBEXType.STRING));
                    if(!res.Configuration.TryGetConfigurationValue<int>(new CustomConfiguration((CustomConfigurationEnum)CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4), out numBitsFC4))
                        numBitsFC4 = 16;
                    // When the host has no FC3 width, the fallback here is 32, while the early
                    // default and the discovery defaults use 16.
                    if (!res.Configuration.TryGetConfigurationValue<int>(new CustomConfiguration((CustomConfigurationEnum)CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4), out numBitsFC3))
                        numBitsFC3 = 32;
                    // Byte and word order fall back to high-first when the host omits them, which
                    // differs from the false values offered by DiscoverDevice and
                    // GetAllConfigurations.
                    if (!res.Configuration.TryGetConfigurationValue<bool>(new CustomConfiguration((CustomConfigurationEnum)CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL), out isHighByteFirst))
                        isHighByteFirst = true;
                    if (!res.Configuration.TryGetConfigurationValue<bool>(new CustomConfiguration((CustomConfigurationEnum)CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL), out isHighWordFirst))
                        isHighWordFirst = true;
                    if (!res.Configuration.TryGetConfigurationValue<bool>(new CustomConfiguration((CustomConfigurationEnum)CustomConfigurationEnum.MODBUS_IS_PHASES_ARE_DIFFRENTIOAL, FENROBEXType.BOOL), out isPhasorPhasesAreDiffrentioal))
                        isPhasorPhasesAreDiffrentioal = false;
                    
                    // These values have no TryGet fallback, unlike the width, byte order, phasor,
                    // baud rate and serial framing values around them.
                    isDegreesForAngleParam = res.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_IS_DEVICE_ANGLE_UNITS_DEGREES);
                    isDeviceTimeGMT = res.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.IsDeviceTimeGMT);
                    timeZoneID = res.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.TimeZoneId);
                    // The host's value overwrites the REAL_TIME_REQUEST_DELAY default here, so
                    // that default affects only replies without a configuration record.
                    maxRegistersInRequest = res.Configuration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST);
                    isNeedMultFacotForEnergy = res.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_IS_NEED_MULT_FACTOR_FOR_ENERGY);

                    // Read as a string and turned into the enum by name.
                    var timParseString = res.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_MODBUS_GATEWAY_TIME_PARSE);
                    // Enum.TryParse here is case-sensitive and also accepts numeric strings. A
                    // null, empty or unknown name falls back to default_type.
                    if (!Enum.TryParse<TimeParseTypeEnum>(timParseString, out timPraseType))
                        timPraseType = TimeParseTypeEnum.default_type;
                    isNeedToChangePFRangeTo2minus2 = res.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_IS_DEVICE_PF_VALUES_RANGE_2_MINOS_2);

                    int contypeNum;
                    if (res.Configuration.TryGetConfigurationValue<int>(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE, out contypeNum))
                    {
                        // Any integer is cast without a range check. OpenConnection's switch
                        // treats every value other than ASCII or RTU as TCP.
                        connectionType = (ModbusConnectionTypeEnum)(contypeNum);
                    }

                    // The baud rate is requested with no explicit type, so any stored integer is
                    // read back. It falls back to 19200 as before the round trip.
                    if (!res.Configuration.TryGetConfigurationValue<Int32>(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT_BOUDRATE, out serialPortBaudrate))
                        serialPortBaudrate = 19200;
                    // The port name is read without a fallback and becomes the connection key for
                    // non-TCP types in OpenConnection.
                    serialPort = res.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT);

                    // Requested as UINT1 and read back as byte, falling back to 8 data bits.
                    if (!res.Configuration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_SERIAL_DATA_BITS, out serialPortDataBits))
                        serialPortDataBits = 8;
                    // Parity and stop bits start as None before the reply is read; when a
                    // configuration record is present but omits them, they become Even and One
                    // instead.
                    if (!res.Configuration.TryGetConfigurationValue<System.IO.Ports.Parity>(StandardConfigurationEnum.STD_SERIAL_PARITY, out serialPortParity))
                        serialPortParity = System.IO.Ports.Parity.Even;
                    // Read back directly as the StopBits enum. Without a value the connection gets
                    // one stop bit.
                    if (!res.Configuration.TryGetConfigurationValue<System.IO.Ports.StopBits>(StandardConfigurationEnum.STD_SERIAL_STOP_BITS, out serialPortStopBits))
                        serialPortStopBits = System.IO.Ports.StopBits.One;
                }
            }
        }

        /// <summary>
        /// Lists every setting OpenConnection needs, each with the wire type the host should
        /// return. GetDeviceConfigurationFromHost reads the same keys back.
        /// </summary>
        private static string BuildDeviceConfigurationRequest(Guid componentID)
        {
            // The record is addressed to componentID, so the reply describes that one component.
            GetInstantConfigurationRecord req = new GetInstantConfigurationRecord(componentID);
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_IP, FENROBEXType.STRING));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, FENROBEXType.UINT4));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, FENROBEXType.INT4));
            // Requests the map name by the string form of the custom configuration, the same name
            // _modbusMappingConfig uses.
            req.RequestedParameters.Add(new CustomConfiguration("MODBUS_GATEWAY_MAPPING_CODES", FENROBEXType.STRING));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_IS_DEVICE_ANGLE_UNITS_DEGREES, FENROBEXType.BOOL));
            req.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC4, FENROBEXType.INT4));
            req.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4));
            req.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_IS_PHASES_ARE_DIFFRENTIOAL, FENROBEXType.BOOL));
            req.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.BIG_ENDIAN, FENROBEXType.BOOL));
            req.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.IS_HIGH_WORD_FIRST, FENROBEXType.BOOL));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.IsDeviceTimeGMT, FENROBEXType.BOOL));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST, FENROBEXType.INT4));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.TimeZoneId, FENROBEXType.STRING));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_IS_NEED_MULT_FACTOR_FOR_ENERGY, FENROBEXType.BOOL));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MODBUS_GATEWAY_TIME_PARSE, FENROBEXType.STRING));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_IS_DEVICE_PF_VALUES_RANGE_2_MINOS_2, FENROBEXType.BOOL));
            // ConnectionMethod and the serial values are requested as bytes but read back as int,
            // byte or enum, which depends on the host converting them.
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE, FENROBEXType.UINT1));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_GATEWAY_SERIAL_PORT, FENROBEXType.STRING));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_SERIAL_STOP_BITS, FENROBEXType.UINT1));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_SERIAL_DATA_BITS, FENROBEXType.UINT1));
            req.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_SERIAL_PARITY, FENROBEXType.UINT1));

            // A new request ID is generated on each build. Because the text is built once per
            // OpenConnection, every attempt for that component shares this ID.
            FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            fenrobexRequest.AddRecord(req);
            // true is passed to the XML writer here, while every reply this class writes passes
            // false.
            var requestXML = PQZxmlWriter.WriteMessage(fenrobexRequest, true, null);
            return requestXML;
        }

        /// <summary>
        /// Turns one host reply into the tuple the retry policy inspects. An error-first reply
        /// gives DeviceNoResponse with an empty string, and anything else gives OK with the raw
        /// reply text.
        /// </summary>
        private Tuple<PQZStatus,string> SendRequestAndReturnStatus(string req)
        {
            // Called once per policy attempt, so a host that keeps failing is asked three times
            // before the final unretried call.
            string response = _HostXmlRequestDelegete(req);
            // A reply that is not a FENROBEXResponse gives null here and is passed through as OK
            // with its original text.
            FENROBEXResponse responseB = PQZxmlReader.ReadMessage(response, null) as FENROBEXResponse;
            // Only an ErrorRecord first is treated as no response; an empty or unreadable reply
            // counts as Success and is passed on as it is.
            if ((responseB != null) && (responseB.RecordsCount > 0) && (responseB.GetRecord(0) as ErrorRecord != null))
            {
                // The empty string matches the handled result exactly, which is what lets the
                // policy retry.
                return new Tuple<PQZStatus, string>(PQZStatus.DeviceNoResponse, string.Empty);
            }
            return new Tuple<PQZStatus, string>(PQZStatus.OK, response); 
        }
    }
}
