/*
 * The class is an add-in gateway that serves a host's request messages from serial-port devices.
 * The host first supplies its request delegates through Initialize, and Open then loads the
 * parameter mapping from XML files. OpenConnection asks the host for each component's port, baud
 * rate, box code and product serial, and it shares one connection object per port while giving
 * each call its own connection ID in three ID-keyed maps. Every request, whether sync or async and
 * binary or XML, is decoded, run record by record through HandleRequestResponse and encoded again,
 * and async results return through the connection's callbacks. A self-re-arming timer drops
 * requested parameters that have sat idle for five minutes.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Xml;
using TelroLor;
using System.Linq;
using System.Reflection;
using System.Threading;
using FENROBEX.AddOn.Views;
using System.AddIn.Pipeline;
using FENROBEX.Data.Events;
using FENROBEX.Data.Device;
using FENROBEX.Data.Common;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Data.Device.G3;
using System.Threading.Tasks;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Common.Values;
using System.AddIn;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations;
using FENROBEX.Telbetec.Geteway.Enums;
using FENROBEX.Telbetec.Gateway.Models;
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Telbetec.Geteway.Utilities;
using FENROBEX.Telbetec.Geteway.Configurations;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Telbetec.Gateway.Enums;

namespace FENROBEX.Telbetec.Gateway
{
    [AddIn("Telbetec", Version = "1.0.0.7")]
    [QualificationData("Isolation", "TelbetecGatewayAppDomain")]
    [QualificationData("AddOnCode", "Telbetec")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("DisplayName", "Telbetec Gateway")]
    public sealed partial class TelbetecGateway : FENROBEX.AddOn.Views.IGateway, IDisposable
    {
        #region Consts

        /// <summary>
        /// Combined with the next folder name and the assembly's directory in GetMappingFilesPath
        /// to locate the mapping XML files.
        /// </summary>
        private const string CONFIGURATION_FOLDER_NAME = "Configurations";
        private const string MAPPINGS_FOLDER_NAME = "Mappings";
        /// <summary>
        /// These defaults fill any setting the host omits in GetDeviceConfigurationFromHost, and
        /// they are also what the GetConnectionParameters and GetDefaultConnectionParameters
        /// operations report.
        /// </summary>
        private const string DEFAULT_SERIAL_PORT = "COM1";
        private const string DEFAULT_SERIAL_PRODUCT = "";
        /// <summary>
        /// Passed to the connection as its baud rate when the host supplies none.
        /// </summary>
        private const int DEFAULT_SERIAL_PORT_BAUDRATE = 115200;
        /// <summary>
        /// Used as the box code when the host's reply has no SerialNumber value, and reported as a
        /// ushort by the connection-parameter operations.
        /// </summary>
        private const int DEFAULT_SERIAL_PORT_BOXCODE = 0;
        /// <summary>
        /// PerformLcmTest writes this value to the "G3_Operation_mode" setting before the test, but
        /// only when the device is not already in it.
        /// </summary>
        private const ushort LCM_TEST_MANUAL_START = 1;
        private const ushort LCM_TEST_DEFAULT_OP_MODE = 0;
        /// <summary>
        /// Written to "G3_MANUAL_CONNECTED_STEPS" between the two sets of readings in
        /// PerformLcmTest.
        /// </summary>
        private const ushort LCM_START_MANUAL_QSTART = 1;
        /// <summary>
        /// Written back to "G3_MANUAL_CONNECTED_STEPS" after the post-test readings to end the
        /// connected-steps state.
        /// </summary>
        private const ushort LCM_START_MANUAL_QSTART_INIT = 0;
        #endregion

        #region Callbacks From Host

        /// <summary>
        /// Set in Initialize. It is called synchronously in GetDeviceConfigurationFromHost and
        /// handed to every new connection.
        /// </summary>
        private Func<string, string> _HostXmlRequestDelegete;
        /// <summary>
        /// Set in Initialize and handed to every new connection. It may be null.
        /// </summary>
        private Func<byte[], byte[]> _HostBinaryRequestDelegate;
        #endregion

        #region Locks

        /// <summary>
        /// Taken by OpenConnection while it looks up or creates the port's connection and adds the
        /// three ID-keyed entries as one step.
        /// </summary>
        private readonly object _collectionLock;
        /// <summary>
        /// Guards writes to _state in SetThreadSafeGatewayState.
        /// </summary>
        private readonly object _gateStateLock;
        #endregion

        #region Gateway & Connection & Mapping Properties

        /// <summary>
        /// Becomes Running only after Open has loaded the mappings without an exception.
        /// </summary>
        private GatewayState _state;
        /// <summary>
        /// A connection receives the mapping that is current when it is created. A later Open
        /// replaces this field but does not change connections that already exist.
        /// </summary>
        private TelbetecMapping _deviecMapping;
        /// <summary>
        /// Created anew by StopLCDCommand and passed to the real-time process. It is cancelled by
        /// the StopSendingOperators configuration and when the last component on a port closes.
        /// </summary>
        private CancellationTokenSource _realTimeToken;
        #endregion

        #region Connections Collections

        /// <summary>
        /// Port name to shared connection. An entry is created the first time OpenConnection sees a
        /// port.
        /// </summary>
        private readonly Dictionary<string, TelbetecConnection> _portToTelbetecConnection;
        /// <summary>
        /// Connection ID to port name. CloseConnection scans its values to decide whether a port
        /// still has users.
        /// </summary>
        private readonly Dictionary<Guid, string> _connectionsToPort;
        /// <summary>
        /// Connection ID to box code bytes and product serial. The G3 scan also reads it to leave
        /// out devices that are already connected.
        /// </summary>
        private readonly Dictionary<Guid, TelbetecBox> _connectionToBoxCodeAndSerial;
        /// <summary>
        /// Connection ID to the host's component ID. HandleRequestResponse reads it with
        /// TryGetValue, so an unknown ID, such as Guid.Empty from the connection-less Request
        /// overloads, yields Guid.Empty.
        /// </summary>
        private readonly Dictionary<Guid, Guid> _connectionToCompID;
        private readonly Dictionary<string, uint> _productSerialNumToBoxCodeMapping;
        #endregion

        #region Parameter Collections

        /// <summary>
        /// Its callback is RemoveNotNeededParameters. The constructor arms it for a single shot,
        /// and each run re-arms it.
        /// </summary>
        private readonly Timer _checkParametetersUpdateTimer;
        /// <summary>
        /// The cleanup timer runs every five minutes, and a parameter must go unrequested for five
        /// minutes before it is dropped. An idle parameter can therefore live for almost ten
        /// minutes.
        /// </summary>
        private readonly long PERIODIC_TIME_TO_CHECK_LAST_UPDATE = (long)PQZTimeSpan.FromMinutes(5).TotalMilliseconds;
        /// <summary>
        /// This is kept in PQZ ticks because it is compared with LastTimeRequested tick
        /// differences. The check period above is in milliseconds because it feeds the Timer.
        /// </summary>
        private readonly long PERIODIC_TIME_TO_REMOVE_PARAMETER = PQZTimeSpan.FromMinutes(5).TicksTelroLor;
        /// <summary>
        /// Each value holds its parameter and the tick count of its last request. The cleanup
        /// compares that tick count with the current time and removes the parameter once it is old
        /// enough.
        /// </summary>
        private readonly Dictionary<MeasurementParameterBase, OnlineParameter> _requestedParameters;
        /// <summary>
        /// The cleanup takes the read lock to find expired keys and the write lock to remove them.
        /// </summary>
        private readonly ReaderWriterLockSlim _requestedParametersLock;
        #endregion

        #region Ctor

        /// <summary>
        /// Creates the empty maps and starts the cleanup timer. The first cleanup runs five minutes
        /// after construction, whether or not Open has been called.
        /// </summary>
        public TelbetecGateway()
        {
            _portToTelbetecConnection = new Dictionary<string, TelbetecConnection>();
            _connectionsToPort = new Dictionary<Guid, string>();
            _connectionToBoxCodeAndSerial = new Dictionary<Guid, TelbetecBox>();
            _connectionToCompID = new Dictionary<Guid, Guid>();
            _productSerialNumToBoxCodeMapping = new Dictionary<string, uint>();
            _collectionLock = new object();
            _gateStateLock = new object();
            // This is a one-shot timer: the period is Timeout.Infinite. RemoveNotNeededParameters
            // re-arms it at the end of every run, so runs never overlap.
            _checkParametetersUpdateTimer = new Timer(RemoveNotNeededParameters, null, PERIODIC_TIME_TO_CHECK_LAST_UPDATE, Timeout.Infinite);
            _requestedParameters = new Dictionary<MeasurementParameterBase, OnlineParameter>();
            _requestedParametersLock = new ReaderWriterLockSlim();
    
        }

        #endregion

        #region IGateway Start & Stop

        /// <summary>
        /// Loads the mapping files and marks the gateway as running. An exception from either step,
        /// such as DirectoryInfo.GetFiles failing on a missing Mappings folder, returns Failure
        /// with the exception's message and leaves the state unchanged.
        /// </summary>
        public IOperationStatus Open()
        {
            try
            {
                BuildMappingsForDevice();

                // This runs only after the mapping load, so a mapping failure never leaves the
                // state at Running.
                SetThreadSafeGatewayState(GatewayState.Running);

                return new OperationStatus(StatusCode.Success, "Gateway was successfully started");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }
        }
        #endregion

        #region Open Connection

        /// <summary>
        /// Registers a component on its serial port and returns a fresh connection ID. Later
        /// requests use that ID to find the port, the connection and the box. Any exception,
        /// including one from the host query, gives Failure, and connectionID stays Guid.Empty.
        /// </summary>
        public IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, 
                                                              Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID)
        {
            // The out value stays empty on every failure path, because the real ID is assigned
            // only inside the lock after the host settings have been read.
            connectionID = Guid.Empty;
            try
            {
                string sPort;
                int baudrate;
                ushort boxCode;
                string serialProduct;

                // This asks the host through the XML delegate before the lock is taken, so the
                // slow host round trip does not block other OpenConnection calls.
                GetDeviceConfigurationFromHost(componentID, out sPort, out baudrate, out boxCode, out serialProduct);
                // One TelbetecConnection is shared by every component on the same port. Callbacks
                // are set only when the connection is first created, so later components reuse the
                // first component's callbacks.
                lock (_collectionLock)
                {
                    // The port name is the key, so two components with the same PortName setting,
                    // for example "COM3", get one shared connection even when their baud rates
                    // differ. The first component's baud rate is used.
                    if (!_portToTelbetecConnection.TryGetValue(sPort, out TelbetecConnection conn))
                    {
                        // The connection receives the current device mapping and both host
                        // delegates. Open must therefore run first for the mapping to be present.
                        conn = new TelbetecConnection(sPort, baudrate, _deviecMapping, _HostXmlRequestDelegete, _HostBinaryRequestDelegate);
                        conn.BinaryCallback = binaryCallback;
                        conn.BinaryBurstCallback = binaryBurstCallback;
                        conn.XmlCallback = xmlCallback;
                        _portToTelbetecConnection.Add(sPort, conn);
                    }

                    // This runs for new and existing connections alike, so every component
                    // registers its box code and product serial with the port's connection.
                    conn.AddComponent(componentID, boxCode, serialProduct);

                    // The ushort box code is stored as bytes in the TelbetecBox that every later
                    // request for this ID hands to the connection.
                    byte[] byteBoxCode = Converters.ConvertUint16ToByteArray(boxCode);

                    // Each call gets a new connection ID, even for the same component. The three
                    // maps below are all keyed by this ID and must be added to and removed from
                    // together.
                    connectionID = Guid.NewGuid();

                    _connectionsToPort.Add(connectionID, sPort);
                    _connectionToBoxCodeAndSerial.Add(connectionID, new TelbetecBox { Code = byteBoxCode, Serial = serialProduct });
                    _connectionToCompID.Add(connectionID, componentID);
                }

                return new OperationStatus(StatusCode.Success, "");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }
        }

        /// <summary>
        /// Removes one connection ID. If the ID was the last user of its port, all of that port's
        /// activity is stopped. Otherwise only this component is removed from the shared
        /// connection. An exception returns Failure with its message.
        /// </summary>
        public IOperationStatus CloseConnection(Guid connectionID)
        {
            try
            {
                // If the ID is unknown, nothing happens and Success is still returned.
                if (_connectionsToPort.TryGetValue(connectionID, out string port))
                {
                    // The indexer assumes the three ID-keyed maps hold the same IDs. Without that,
                    // it throws KeyNotFoundException and the call returns Failure.
                    Guid compId = _connectionToCompID[connectionID];
                    _connectionsToPort.Remove(connectionID);
                    var box = _connectionToBoxCodeAndSerial[connectionID];
                    _connectionToBoxCodeAndSerial.Remove(connectionID);
                    _connectionToCompID.Remove(connectionID);

                    // The connection's entry is removed before this search, so the flag is true
                    // only when no other connection ID still maps to the same port.
                    bool allChildrenAreRemoved = true;
                    foreach (var p in _connectionsToPort.Values)
                    {
                        if (p == port)
                        {
                            allChildrenAreRemoved = false;
                            break;
                        }
                    }

                    if (_portToTelbetecConnection.TryGetValue(port, out TelbetecConnection conn))
                    {
                        // When the last component on a port closes, all of the port's readings and
                        // operations are stopped. The TelbetecConnection itself stays in the port
                        // map for reuse.
                        if (allChildrenAreRemoved)
                        {
                            // Stop all real time readings and all device operations
                            _realTimeToken?.Cancel();
                            // The port-wide teardown runs in three steps: read events are stopped
                            // first, then the real-time collections are cleared, and finally all
                            // device operations are stopped.
                            conn.StopAllComponentsReadEvents();
                            conn.ResetRTCollections();
                            conn.StopAllDevicesOperations();
                        }
                        else
                        {
                            // The product serial is passed together with the component ID, so the
                            // connection removes the entry that AddComponent created for this box.
                            conn.DeleteComponent(compId, box.Serial);
                        }
                    }
                }

                return new OperationStatus(StatusCode.Success, "Gateway was successfully closed");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }
        }
        #endregion

        #region Request Device Async

        /// <summary>
        /// Queues a binary request and returns at once. The port, the box and the connection must
        /// all be found for the ID, and only then is the work started on a thread-pool task.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            if (_connectionsToPort.TryGetValue(connectionID, out string port) &&
                _connectionToBoxCodeAndSerial.TryGetValue(connectionID, out TelbetecBox boxCodeAndSerialProduct) &&
                 _portToTelbetecConnection.TryGetValue(port, out TelbetecConnection conn))
            {
                // The work runs in the background, and the result is delivered through the
                // connection's callback. An unknown connection ID still returns Success, and no
                // callback is made.
                Task<OperationStatus>.Factory.StartNew(() =>
                {
                    OnBinaryRequestAsync(connectionID, requestID, request, port, boxCodeAndSerialProduct, conn);
                    // The task's result is never observed. The caller learns the outcome only
                    // through BinaryCallback, which OnBinaryRequestAsync invokes.
                    return OperationStatus.SuccessfullStatus;
                });
            }

            // Success here only means that the request was accepted. It does not mean that the
            // device answered.
            return new OperationStatus(StatusCode.Success, "Success");
        }

        /// <summary>
        /// The XML twin of the binary overload. The decoded request goes through the same
        /// HandleRequestResponse, and the reply is delivered through the connection's XmlCallback.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, string request)
        {
            if (_connectionsToPort.TryGetValue(connectionID, out string port) &&
            _connectionToBoxCodeAndSerial.TryGetValue(connectionID, out TelbetecBox boxCodeAndSerial) &&
             _portToTelbetecConnection.TryGetValue(port, out TelbetecConnection conn))
            {
                Task<OperationStatus>.Factory.StartNew(() =>
                {
                    OnXMLRequestAsync(connectionID, requestID, request, port, boxCodeAndSerial, conn);
                    return OperationStatus.SuccessfullStatus;

                });
            }

            return new OperationStatus(StatusCode.Success, "Success");
        }
        #endregion

        #region Request Device Sync

        /// <summary>
        /// Serves a binary request on the caller's thread and blocks until every record has been
        /// handled. Unlike the async overload, an unknown connection ID gives Failure here, and a
        /// decode or handling exception becomes Failure with the exception's message.
        /// </summary>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
        {
            response = null;
            try
            {
                // A message that is not a request makes `req` null. The exception that follows is
                // caught below and returned as Failure.
                FENROBEXRequest req = PQZBinaryReader.ReadMessage(request, null) as FENROBEXRequest;
                // The XML output of this call is discarded.
                PQZxmlWriter.WriteMessage(req, true);

                if (_connectionsToPort.TryGetValue(ConnectionID, out string port) &&
                    _connectionToBoxCodeAndSerial.TryGetValue(ConnectionID, out TelbetecBox boxCodeAndSerial) &&
                    _portToTelbetecConnection.TryGetValue(port, out TelbetecConnection conn))
                {
                    // The connection's box is passed so that each record is addressed to this
                    // component's device on the shared port.
                    var resp = HandleRequestResponse(req, conn, ConnectionID, boxCodeAndSerial);

                    response = PQZBinaryWriter.WriteMessage(resp);
                    return new OperationStatus(StatusCode.Success, "");
                }

                return new OperationStatus(StatusCode.Failure, "fail to get connection");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }
        }

        /// <summary>
        /// The XML twin of the binary synchronous overload. The reply is the XML encoding of the
        /// response, and response stays empty on every failure path.
        /// </summary>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {
            response = string.Empty;
            try
            {
                FENROBEXRequest req = PQZxmlReader.ReadMessage(request, null) as FENROBEXRequest;

                if (_connectionsToPort.TryGetValue(ConnectionID, out string port) &&
                    _connectionToBoxCodeAndSerial.TryGetValue(ConnectionID, out TelbetecBox boxCodeAndSerial) &&
                    _portToTelbetecConnection.TryGetValue(port, out TelbetecConnection conn))
                {
                    var resp = HandleRequestResponse(req, conn, ConnectionID, boxCodeAndSerial);

                    response = PQZxmlWriter.WriteMessage(resp, false);
                    return new OperationStatus(StatusCode.Success, "");
                }

                return new OperationStatus(StatusCode.Failure, "fail to get connection");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }
        }
        #endregion

        #region IAddonBase Methods

        /// <summary>
        /// Stores the host delegates. The two async request delegates are accepted but not stored.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // The XML request delegate is required because device settings are fetched through it
            // in OpenConnection. The binary delegate may be null.
            _HostXmlRequestDelegete = xmlRequest ?? throw new ArgumentNullException(nameof(xmlRequest));
            _HostBinaryRequestDelegate = binaryRequest;
        }

        /// <summary>
        /// Handles an XML request with no connection, passing a null connection, an empty ID and a
        /// null box. Nothing here catches exceptions, so a decode failure reaches the host.
        /// </summary>
        public string Request(string request)
        {
            var req = PQZxmlReader.ReadMessage(request, null) as FENROBEXRequest;
            // Without a connection, only the operations that do not touch `conn` can succeed. The
            // rest end up as ErrorRecords.
            return PQZxmlWriter.WriteMessage(HandleRequestResponse(req, null, Guid.Empty, null), false);
        }

        /// <summary>
        /// The binary twin of the connection-less XML Request, with the same null connection and no
        /// exception handling.
        /// </summary>
        public byte[] Request(byte[] request)
        {
            var req = PQZBinaryReader.ReadMessage(request, null) as FENROBEXRequest;
            return PQZBinaryWriter.WriteMessage(HandleRequestResponse(req, null, Guid.Empty, null));
        }

        public bool IsLicenseRequired => true;
        #endregion
        #region Request and Response
        /// <summary>
        /// Builds one response for a whole request, keyed by the request's ID. It dispatches each
        /// record by type and, for operation records, by operation type. Handlers that need the
        /// device go through `conn`, while the connection-parameter, availability and G3 scan paths
        /// build their answer here. A record type outside the handled cases adds nothing, so a
        /// response can hold fewer records than its request.
        /// </summary>
        private FENROBEXResponse HandleRequestResponse(FENROBEXRequest request, TelbetecConnection conn, Guid connectionID, TelbetecBox boxCodeAndSerialProduct)
        {
            // A lost link is reopened before the records are handled, unless an open is already in
            // progress.
            if (conn != null && conn.IsConnectionLost && !conn.InOpenConnection)
            {
                conn.TryReOpenConnection();
            }

            // The response carries the request's ID so that the caller can match the reply to what
            // it sent.
            var response = new FENROBEXResponse(request.ID);
            // Each record is handled on its own. An exception adds an ErrorRecord for that record,
            // and the loop moves on, so one failing record does not abort the others.
            foreach (var record in request.GetRecords())
            {
                try
                {
                    switch (record.RecordType)
                    {
                        // Reads live values for the listed parameters. Every returned value is
                        // marked OK, and a failed read becomes one ErrorRecord for the whole
                        // record.
                        case RecordType.GetInstantData:
                            var getInstantDataRecord = record as GetInstantDataRecord;

                            // A null result means the read failed, and `status` then carries the
                            // reason for the ErrorRecord.
                            var res = conn.GetParametersValues(boxCodeAndSerialProduct, getInstantDataRecord.Parameters, out PQZStatus status);

                            MeasurementParameterAndValueContainer instantdataValues = new MeasurementParameterAndValueContainer();

                            if (res != null)
                            {

                                foreach (var m in res)
                                {
                                    instantdataValues.Add(m.Key, m.Value, PQZStatus.OK, null, null);
                                }
                            }

                            FENROBEXRecordBase rec;
                            if (res != null)
                            {
                                rec = new InstantDataRecord(getInstantDataRecord.ObjectID, instantdataValues);

                            }
                            else
                            {
                                rec = new ErrorRecord(getInstantDataRecord.ObjectID, status);
                            }
                            response.AddRecord(rec);
                            break;

                        // Fetches stored events between the record's start and end times, capped
                        // at MaxAllowedEvents and scoped to this connection's component ID.
                        case RecordType.GetEvents:
                            if (conn == null || conn.IsUnitSilent(boxCodeAndSerialProduct))
                            {
                                response.AddRecord(new ErrorRecord(record.ObjectID, PQZStatus.TIME_OUT));
                            }

                            Guid compId;

                            _connectionToCompID.TryGetValue(connectionID, out compId);
                            var getEventsRecord = record as GetEventsRecord;
                            // The range is passed in empty and read afterwards, so
                            // GetRequestedEvents fills in both EventsInRange and
                            // NumberOfEventsFilteredOut.
                            EventsRange eventsRange = new EventsRange();


                            var resultCode = conn.GetRequestedEvents(boxCodeAndSerialProduct, getEventsRecord.StartTime, getEventsRecord.EndTime,
                                compId, getEventsRecord.MaxAllowedEvents, eventsRange);
                            EventsContainer eventsContainer = new EventsContainer(eventsRange.EventsInRange);

                            // The events record has a null ObjectID and type Range. It carries the
                            // connection's result code and the count of events that were filtered
                            // out.
                            EventsRecord eventsRecord = new EventsRecord(null, resultCode, getEventsRecord.StartTime, getEventsRecord.EndTime, EventRequestTypeEnum.Range, eventsRange.NumberOfEventsFilteredOut, eventsContainer);

                            response.AddRecord(eventsRecord);

                            break;

                        // Writes the given configuration values to the device. The per-parameter
                        // results come back in an InstantConfigurationRecord, and a null result
                        // becomes an ErrorRecord with the connection's status.
                        case RecordType.SetInstantConfiguration:
                            if (conn == null || conn.IsUnitSilent(boxCodeAndSerialProduct))
                            {
                                response.AddRecord(new ErrorRecord(record.ObjectID, PQZStatus.TIME_OUT));
                            }

                            Guid compIdSet;

                            _connectionToCompID.TryGetValue(connectionID, out compIdSet);
                            var setInstantConfigurationRecord = record as SetInstantConfigurationRecord;
                            ConfigurationParameterAndValueContainer setConfsContainers = setInstantConfigurationRecord.ConfigurationParameters;

                            var setRes = conn.SetConfigurationsValues(boxCodeAndSerialProduct, setConfsContainers, compIdSet, out PQZStatus setStatus);
                            FENROBEXRecordBase setRecord;

                            if (setRes != null)
                            {
                                setRecord = new InstantConfigurationRecord(setInstantConfigurationRecord.ObjectID, setRes);
                            }
                            else
                            {
                                setRecord = new ErrorRecord(setInstantConfigurationRecord.ObjectID, setStatus);
                            }
                            response.AddRecord(setRecord);
                            break;
                        // Reads the requested configuration parameters for this component. The
                        // pattern matches the set case: a non-null container becomes an
                        // InstantConfigurationRecord, and null becomes an ErrorRecord with the
                        // status.
                        case RecordType.GetInstantConfiguration:
                            if (conn == null || conn.IsUnitSilent(boxCodeAndSerialProduct))
                            {
                                response.AddRecord(new ErrorRecord(record.ObjectID, PQZStatus.TIME_OUT));
                            }

                            Guid compIdGet;

                            _connectionToCompID.TryGetValue(connectionID, out compIdGet);
                            var getInstantConfigurationRecord = record as GetInstantConfigurationRecord;
                            var confs = getInstantConfigurationRecord.RequestedParameters;

                            var getRes = conn.GetConfigurationsValues(boxCodeAndSerialProduct, confs, compIdGet, out PQZStatus ss);

                            FENROBEXRecordBase getRecord;
                            if (getRes != null)
                            {
                                getRecord = new InstantConfigurationRecord(getInstantConfigurationRecord.ObjectID, getRes);
                            }
                            else
                            {
                                getRecord = new ErrorRecord(getInstantConfigurationRecord.ObjectID, ss);
                            }
                            response.AddRecord(getRecord);
                            break;

                        // Operation records are dispatched a second time on OperationType. Every
                        // branch that ends with AddRecord uses the request record's ObjectID,
                        // except the scan and the two graphics replies.
                        case RecordType.OperationRequest:
                            var operationRequestRecord = record as OperationRequestRecord;

                            switch (operationRequestRecord.OperationType)
                            {
                                // Both operations answer with the compile-time defaults. They
                                // never read the live connection.
                                case OperationType.GetConnectionParameters:
                                case OperationType.GetDefaultConnectionParameters:
                                    ConfigurationParameterAndValueContainer connParams = new ConfigurationParameterAndValueContainer();
                                    connParams.AddParamWithValue(StandardConfigurationEnum.PortName, DEFAULT_SERIAL_PORT);
                                    connParams.AddParamWithValue(StandardConfigurationEnum.BaudRate, DEFAULT_SERIAL_PORT_BAUDRATE);
                                    // The cast makes the box code a ushort, which matches the
                                    // UINT2 type that BuildDeviceConfigurationRequest asks the
                                    // host for.
                                    connParams.AddParamWithValue(StandardConfigurationEnum.SerialNumber, (ushort)DEFAULT_SERIAL_PORT_BOXCODE);
                                    connParams.AddParamWithValue(StandardConfigurationEnum.DeviceSerialNumber, DEFAULT_SERIAL_PRODUCT);

                                    var connParamsRecord = new OperationResponseRecord(operationRequestRecord.ObjectID, operationRequestRecord.OperationType, connParams);
                                    response.AddRecord(connParamsRecord);
                                    break;

                                // Reports for each named parameter whether the connection supports
                                // it. When the parameter's quantity is not Support, the check is
                                // run with the quantity set to Support and a chosen calc base.
                                case OperationType.GetParametersAvailability:
                                    // An empty operation record produces no response record at
                                    // all.
                                    if (operationRequestRecord.IsNullOrEmpty == true)
                                    {
                                        break;
                                    }

                                    // Only the first configuration value is read, and it must be a
                                    // list of strings. Any other shape throws, and the throw is
                                    // reported as Unknown for this record.
                                    var paramsToCheck = (operationRequestRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues().First().ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>)
                                        .Value.ToList();

                                    FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer configParamAndValContainer = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();
                                    List<string> parametersAvailability = new List<string>();
                                    // These are the two candidates that the automatic calc base
                                    // choice picks from when a parameter's quantity is ALL.
                                    HashSet<CalculationBase> calcBaseAutoArray = new HashSet<CalculationBase>() { CalculationBase.Cycle, CalculationBase.MS200 };

                                    foreach (var param in paramsToCheck)
                                    {
                                        // Each name is parsed into a REAL4 parameter, which
                                        // supplies the quantity, calc base and sync interval that
                                        // the checks below work on.
                                        var parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param, FENROBEXType.REAL4, null);

                                        bool isSupported;
                                        bool didReplace = false;
                                        CalculationBase calcBase = CalculationBase.Cycle;

                                        // There are three paths. A Support quantity is checked as
                                        // parsed. ALL gets an automatic calc base, with a retry on
                                        // the other candidate if the first fails. Any other
                                        // quantity is checked as Cycle.
                                        if (parameter.Quantity != QuantityEnum.Support)
                                        {
                                            didReplace = true;
                                            if (parameter.Quantity == QuantityEnum.ALL)
                                            {
                                                // Automatic calc base
                                                calcBase = GetBestCalcBaseInAutoCase.GetBestCalcBaseForRealTimeParameter(parameter.SyncInterval, calcBaseAutoArray, parameter.Quantity);
                                                parameter.CalcultionBase = calcBase;
                                                parameter.Quantity = QuantityEnum.Support;
                                                parameter.SyncInterval = GetEqualSyncAndCalcBase.GetSync(calcBase);

                                                isSupported = conn.IsSupportedParameter(parameter);
                                                if (!isSupported)
                                                {
                                                    // For example, if the automatic choice is Cycle and
                                                    // the check fails, MS200 is tried. The reply then
                                                    // names MS200 as the calc base, even when the second
                                                    // check also fails.
                                                    if (calcBase == CalculationBase.MS200)
                                                    {
                                                        calcBase = CalculationBase.Cycle;
                                                    }
                                                    else
                                                    {
                                                        calcBase = CalculationBase.MS200;
                                                    }
                                                    parameter.CalcultionBase = calcBase;
                                                    isSupported = conn.IsSupportedParameter(parameter);
                                                }
                                                // The sync interval is recomputed because calcBase
                                                // may have switched after the first support check.
                                                parameter.SyncInterval = GetEqualSyncAndCalcBase.GetSync(calcBase);
                                            }
                                            else
                                            {
                                                // Quantities other than ALL and Support are always
                                                // checked with a Cycle calc base and the sync
                                                // interval that matches it.
                                                calcBase = CalculationBase.Cycle;
                                                parameter.CalcultionBase = calcBase;
                                                parameter.Quantity = QuantityEnum.Support;
                                                parameter.SyncInterval = GetEqualSyncAndCalcBase.GetSync(calcBase);

                                                isSupported = conn.IsSupportedParameter(parameter);
                                            }
                                        }
                                        else
                                        {
                                            isSupported = conn.IsSupportedParameter(parameter);
                                        }

                                        // The reply is a flat list: name, "True"/"False", and then
                                        // the chosen calc base only when the quantity was
                                        // replaced. Entries can therefore be two or three items
                                        // long.
                                        parametersAvailability.Add(param);
                                        parametersAvailability.Add(isSupported.ToString());

                                        if (didReplace)
                                        {
                                            parametersAvailability.Add(calcBase.ToString());
                                        }
                                    }

                                    // For example, two names where the first is a supported
                                    // Support parameter and the second an unsupported parameter of
                                    // another quantity give the five items name1, True, name2,
                                    // False and Cycle.
                                    var listValuesCont = new ListValuesContainer<string>(parametersAvailability);
                                    configParamAndValContainer.AddParamWithValue(StandardConfigurationEnum.ParametersListAvailability, listValuesCont);

                                    var parameterAvailibilityRecord = new OperationResponseRecord(operationRequestRecord.ObjectID, operationRequestRecord.OperationType, configParamAndValContainer);
                                    response.AddRecord(parameterAvailibilityRecord);
                                    break;
                                // This never uses `conn`. It scans every serial port on the
                                // machine and answers with a record whose ObjectID is null.
                                case OperationType.ScanComponentG3Devices:
                                    response.AddRecord(ScanG3Devices());
                                    break;

                                // Sends the KeybordCommand byte from the operation configuration,
                                // then reads the screen. The returned bytes go back as a byte list
                                // under DeviceGraphicData.
                                case OperationType.GetLCDScreen:
                                    if (operationRequestRecord.IsNullOrEmpty == true)
                                    {
                                        break;
                                    }

                                    if (conn == null || conn.IsUnitSilent(boxCodeAndSerialProduct))
                                    {
                                        response.AddRecord(new ErrorRecord(operationRequestRecord.ObjectID, PQZStatus.TIME_OUT));
                                    }

                                    byte keybordCommand = operationRequestRecord.OperationConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.KeybordCommand);

                                    conn.SendKeybordCommand(boxCodeAndSerialProduct, keybordCommand);

                                    byte[] LCDData = conn.GetLCDGraphicData(boxCodeAndSerialProduct);

                                    ConfigurationParameterAndValueContainer data = new ConfigurationParameterAndValueContainer();

                                    FENROBEXValue<ListValuesContainer<byte>> myVal = new FENROBEXValue<ListValuesContainer<byte>>(new ListValuesContainer<byte>(LCDData));

                                    data.Add(StandardConfigurationEnum.DeviceGraphicData, myVal);

                                    var graphicResponse = new OperationResponseRecord(operationRequestRecord.ObjectID, operationRequestRecord.OperationType, data);

                                    response.AddRecord(graphicResponse);
                                    break;

                                // Collects the listed parameters into Cycle and MS200 sets,
                                // replies with an InitGraphicsReading record, and then starts the
                                // connection's real-time process with a new cancellation token.
                                case OperationType.StopLCDCommand:
                                    if (operationRequestRecord.IsNullOrEmpty == true)
                                    {
                                        break;
                                    }

                                    if (conn == null || conn.IsUnitSilent(boxCodeAndSerialProduct))
                                    {
                                        response.AddRecord(new ErrorRecord(operationRequestRecord.ObjectID, PQZStatus.TIME_OUT));
                                    }

                                    HashSet<MeasurementParameterBase> paramsContCycle = new HashSet<MeasurementParameterBase>();
                                    HashSet<MeasurementParameterBase> paramsContMS200 = new HashSet<MeasurementParameterBase>();

                                    Guid compid = Guid.Empty;

                                    foreach (var t in operationRequestRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                                    {
                                        // Configuration entries that are not standard
                                        // configurations are skipped, because only
                                        // ParametersFromLCDListBuilder and DeviceGroupID are acted
                                        // on.
                                        if (!(t.ConfigurationParameter is StandardConfiguration conf))
                                        {
                                            continue;
                                        }

                                        if (conf.ParameterEnum == StandardConfigurationEnum.ParametersFromLCDListBuilder)
                                        {
                                            var paramsArrayString = (t.ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>).Value.ToList();
                                            foreach (var p in paramsArrayString)
                                            {
                                                var parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(p, FENROBEXType.REAL4, null);

                                                // Parameters whose calc base is neither Cycle nor
                                                // MS200 are dropped without notice.
                                                if (parameter.CalcultionBase == CalculationBase.Cycle)
                                                {
                                                    paramsContCycle.Add(parameter);
                                                }
                                                else if (parameter.CalcultionBase == CalculationBase.MS200)
                                                {
                                                    paramsContMS200.Add(parameter);
                                                }
                                            }
                                        }
                                        else if (conf.ParameterEnum == StandardConfigurationEnum.DeviceGroupID)
                                        {
                                            var groupIdParamVal = t.ConfigurationValue as FENROBEXValue<string>;
                                            // Guid's constructor throws a FormatException for text
                                            // that is not a GUID. That is reported as Unknown for
                                            // this record.
                                            compid = new Guid(groupIdParamVal.Value);
                                        }
                                    }

                                    // The InitGraphicsReading reply, which has an empty ID and no
                                    // configuration, is added before the real-time process is
                                    // started.
                                    var initRTResp = new OperationResponseRecord(Guid.Empty, OperationType.InitGraphicsReading, null);
                                    response.AddRecord(initRTResp);

                                    // A new token source replaces the previous one. The earlier
                                    // real-time process is cancelled only through the old source,
                                    // and that source is no longer reachable here.
                                    _realTimeToken = new CancellationTokenSource();

                                    conn.InitRealTimeProccess(boxCodeAndSerialProduct, paramsContMS200, paramsContCycle, _realTimeToken.Token);

                                    break;

                                // Acts on each standard configuration in the record.
                                // StopSendingOperators cancels the current token and clears the
                                // real-time collections, StopRealDataEvents stops the read events
                                // for this record's ObjectID, and any other entry is ignored.
                                case OperationType.TerminateGraphicsReading:
                                    if (operationRequestRecord.IsNullOrEmpty == true)
                                    {
                                        break;
                                    }

                                    if (conn == null || conn.IsUnitSilent(boxCodeAndSerialProduct))
                                    {
                                        response.AddRecord(new ErrorRecord(operationRequestRecord.ObjectID, PQZStatus.TIME_OUT));
                                    }

                                    foreach (var t in operationRequestRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                                    {
                                        var configuration = t.ConfigurationParameter as StandardConfiguration;
                                        switch (configuration.ParameterEnum)
                                        {
                                            case StandardConfigurationEnum.StopSendingOperators:

                                                // This cancels only the token source most recently
                                                // created by StopLCDCommand.
                                                if (_realTimeToken != null)
                                                {
                                                    _realTimeToken.Cancel();
                                                }

                                                conn.ResetRTCollections();

                                                break;

                                            case StandardConfigurationEnum.StopRealDataEvents:
                                                // ObjectID.Value throws when the record has no
                                                // ObjectID. The catch at the end of the loop reports
                                                // that as Unknown.
                                                conn.StopReadEvents(operationRequestRecord.ObjectID.Value);
                                                break;

                                            default:
                                                break;
                                        }
                                    }

                                    var stopRTTablesOfEventsRecord = new OperationResponseRecord(Guid.Empty, OperationType.InitGraphicsReading, null);
                                    response.AddRecord(stopRTTablesOfEventsRecord);

                                    break;
                                // Unlike the other guarded operations, a silent unit or a missing
                                // connection here produces only the TIME_OUT record, and the test
                                // is not run.
                                case OperationType.RunSystemTest:

                                    FENROBEXRecordBase runSystemTestResult;
                                    if (conn == null || conn.IsUnitSilent(boxCodeAndSerialProduct))
                                    {
                                        runSystemTestResult = new ErrorRecord(operationRequestRecord.ObjectID, PQZStatus.TIME_OUT);
                                    }
                                    else
                                    {
                                        runSystemTestResult = conn.RunSystemTests(boxCodeAndSerialProduct, operationRequestRecord.ObjectID);
                                    }

                                    response.AddRecord(runSystemTestResult);
                                    break;

                                // Returns every device configuration for this component as one
                                // operation response. A null result becomes an ErrorRecord with
                                // the connection's status.
                                case OperationType.GetAvailabilityMatrixConfigurations:

                                    Guid compIdAll;
                                    _connectionToCompID.TryGetValue(connectionID, out compIdAll);
                                    var allConfigs = conn.GetAllDeviceConfigurations(boxCodeAndSerialProduct, compIdAll, out PQZStatus allConfigsStatus);

                                    FENROBEXRecordBase rRecord;
                                    if (allConfigs != null)
                                    {
                                        rRecord = new OperationResponseRecord(operationRequestRecord.ObjectID, operationRequestRecord.OperationType, allConfigs);
                                    }
                                    else
                                    {
                                        rRecord = new ErrorRecord(operationRequestRecord.ObjectID, allConfigsStatus);
                                    }
                                    response.AddRecord(rRecord);

                                    break;
                                // Works like GetInstantConfiguration, but the parameter list comes
                                // from the operation's configuration and the answer is an
                                // OperationResponseRecord.
                                case OperationType.GetConfigurationCurrentValue:
                                    {
                                        Guid comId;
                                        _connectionToCompID.TryGetValue(connectionID, out comId);
                                        FENROBEXRecordBase configurationCurrentValueResult;
                                        var confWithValCont = conn.GetConfigurationsValues(boxCodeAndSerialProduct, operationRequestRecord.OperationConfiguration.GetAllConfigurationsParameter(), comId,
                                            out PQZStatus staTus);

                                        if (confWithValCont != null)
                                        {
                                            configurationCurrentValueResult = new OperationResponseRecord(operationRequestRecord.ObjectID, operationRequestRecord.OperationType, confWithValCont);
                                        }
                                        else
                                        {
                                            configurationCurrentValueResult = new ErrorRecord(operationRequestRecord.ObjectID, staTus);
                                        }
                                        response.AddRecord(configurationCurrentValueResult);
                                        break;
                                    }
                                // PerformLcmTest does the device work. A null container becomes an
                                // ErrorRecord carrying the status that PerformLcmTest set.
                                case OperationType.RunLcmTest:

                                    Guid comIdg3Lcm;
                                    _connectionToCompID.TryGetValue(connectionID, out comIdg3Lcm);
                                    var confWithValContlcm = PerformLcmTest(boxCodeAndSerialProduct, comIdg3Lcm, conn, out PQZStatus statusLcm);

                                    FENROBEXRecordBase configurationCurrentValueResultlcm;
                                    if (confWithValContlcm != null)
                                    {
                                        configurationCurrentValueResultlcm = new OperationResponseRecord(operationRequestRecord.ObjectID, operationRequestRecord.OperationType, confWithValContlcm);
                                    }
                                    else
                                    {
                                        configurationCurrentValueResultlcm = new ErrorRecord(operationRequestRecord.ObjectID, statusLcm);
                                    }
                                    response.AddRecord(configurationCurrentValueResultlcm);
                                    break;

                                // Any operation type not handled above is answered with an Unknown
                                // error for that record.
                                default:
                                    response.AddRecord(new ErrorRecord(operationRequestRecord.ObjectID, PQZStatus.Unknown));
                                    break;
                            };
                            break;

                        // Record types with no case add no record to the response.
                        default:
                            break;
                    }
                }
                catch (TimeoutException)
                {
                    // A TimeoutException gets its own status, CommunicationTimeout, which is kept
                    // apart from the TIME_OUT that the silent-unit checks add.
                    response.AddRecord(new ErrorRecord(record.ObjectID, PQZStatus.CommunicationTimeout));
                }
                catch
                {
                    response.AddRecord(new ErrorRecord(record.ObjectID, PQZStatus.Unknown));
                }
            }

            return response;
        }
        #endregion      

        
        /// <summary>
        /// Runs on the thread-pool task that RequestDeviceAsync starts. It decodes, handles and
        /// re-encodes the request, then reports through the connection's BinaryCallback on that
        /// same thread.
        /// </summary>
        private void OnBinaryRequestAsync(Guid connectionID, Guid requestID, byte[] request, string port, TelbetecBox boxCodeAndSerialProduct, TelbetecConnection conn)
        {
            byte[] response = null;
            try
            {
                FENROBEXRequest req = PQZBinaryReader.ReadMessage(request, null) as FENROBEXRequest;
                response = PQZBinaryWriter.WriteMessage(HandleRequestResponse(req, conn, connectionID, boxCodeAndSerialProduct));


                // The callback is called exactly once. On failure, `response` stays null unless
                // the failure came from the callback itself.
                var status = FENROBEX.Telbetec.Gateway.Models.OperationStatus.SuccessfullStatus;

                conn.BinaryCallback(connectionID, requestID, response, status, null);
            }
            catch (Exception e)
            {
                // The failure status carries a fixed message. The exception itself is passed as
                // the callback's last argument.
                var status = new FENROBEX.Telbetec.Gateway.Models.OperationStatus(StatusCode.Failure, "Response failed");
                conn.BinaryCallback(connectionID, requestID, response, status, e);
            }
        }

        /// <summary>
        /// The XML twin of OnBinaryRequestAsync. It reports through XmlCallback and follows the
        /// same success and failure paths.
        /// </summary>
        private void OnXMLRequestAsync(Guid connectionID, Guid requestID, string request, string port, TelbetecBox boxCodeAndSerial, TelbetecConnection conn)
        {
            string response = null;
            try
            {
                FENROBEXRequest req = PQZxmlReader.ReadMessage(request, null) as FENROBEXRequest;
                response = PQZxmlWriter.WriteMessage(HandleRequestResponse(req, conn, connectionID, boxCodeAndSerial), false);

                var status = FENROBEX.Telbetec.Gateway.Models.OperationStatus.SuccessfullStatus;

                conn.XmlCallback(connectionID, requestID, response, status, null);
            }
            catch (Exception e)
            {
                var status = new FENROBEX.Telbetec.Gateway.Models.OperationStatus(StatusCode.Failure, "Response failed");
                conn.XmlCallback(connectionID, requestID, response, status, e);
            }
        }
        #region Test Methods

        /// <summary>
        /// Builds the scan reply. The found devices are turned into one XML string and stored under
        /// ScanG3DevicesInfo in the response's container.
        /// </summary>
        private OperationResponseRecord ScanG3Devices()
        {
            ConfigurationParameterAndValueContainer responseContainer = new ConfigurationParameterAndValueContainer();
            var response = new OperationResponseRecord(null, OperationType.ScanComponentG3Devices, responseContainer);
            // SCAN
            var devicesInfo = ScanG3DevicesForAllPorts();

            var xmlString = G3DeviceInfoUtility.GetXMLG3InfoString(devicesInfo, true);
            responseContainer.AddParamWithValue(StandardConfigurationEnum.ScanG3DevicesInfo, xmlString);

            return response;
        }

        /// <summary>
        /// Runs a fixed test sequence. It reads the operating mode, switches to the manual mode if
        /// needed, takes three readings, writes the connected-steps start, takes them again, and
        /// then restores both settings. The readings decide a status string. Any failed step
        /// returns null with `status` set, and any exception returns null with TIME_OUT.
        /// </summary>
        private static ConfigurationParameterAndValueContainer PerformLcmTest(TelbetecBox telbetecBox, Guid compId, TelbetecConnection connection, out PQZStatus status)
        {
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();
            try
            {
                // The indexer throws KeyNotFoundException when the setting is absent. The catch
                // below turns that into TIME_OUT.
                ConfigurationParameterBase lcmTestOpModeConfig = DeviceConfigurations.Instance.ConfigsDictionary["G3_Operation_mode"];

                var lcmTestOpmodeResponse = connection.GetConfigurationsValues(telbetecBox, new List<ConfigurationParameterBase> { lcmTestOpModeConfig }, compId, out status);

                if (lcmTestOpmodeResponse == null)
                {
                    return null;
                }

                ushort lcmTestOldOpMode = lcmTestOpmodeResponse.GetConfigurationValue<ushort>(lcmTestOpModeConfig);
                // The operating mode is switched only when it differs. The original value is
                // remembered so that it can be put back after the test.
                if (lcmTestOldOpMode != LCM_TEST_MANUAL_START)
                {
                    if ((status = SetConfigValue(telbetecBox, compId, connection, lcmTestOpModeConfig, LCM_TEST_MANUAL_START)) != PQZStatus.OK)
                    {
                        return null;
                    }

                }
                // Wait OpMode to set correctly
                Thread.Sleep(1000);
                // The three readings are reported under MAIN, CAPS and LOAD in this order: the
                // first setting feeds qMain, the second qCaps and the third qLoad.
                ConfigurationParameterBase g3_p = new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", FENROBEXType.REAL4, new ConfigurationParameterDetails());
                ConfigurationParameterBase g3_cap = new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", FENROBEXType.REAL4, new ConfigurationParameterDetails());
                ConfigurationParameterBase g3_l = new CustomConfiguration("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", FENROBEXType.REAL4, new ConfigurationParameterDetails());
                List<ConfigurationParameterBase> resultsParam = new List<ConfigurationParameterBase>
                {
                    g3_p,
                    g3_cap,
                    g3_l
                };

                // The readings taken before the connected-steps write form the "NO_GROUP"
                // baseline. The readings taken afterwards form the "WITH_GROUP" set.
                var preTestValsResp = connection.GetConfigurationsValues(telbetecBox, resultsParam, compId, out status);

                ConfigurationParameterBase manualQStart = DeviceConfigurations.Instance.ConfigsDictionary["G3_MANUAL_CONNECTED_STEPS"];

                if (SetConfigValue(telbetecBox, compId, connection, manualQStart, LCM_START_MANUAL_QSTART) != PQZStatus.OK)
                {
                    return null;
                }

                // Together with the earlier pause, this holds the calling thread for at least two
                // seconds per test.
                Thread.Sleep(1000);

                // The status from this read is overwritten by the restore write below. A failed
                // read shows up only later, as a missing value.
                var postTestValsResp = connection.GetConfigurationsValues(telbetecBox, resultsParam, compId, out status);

                // Restore old conf
                if ((status = SetConfigValue(telbetecBox, compId, connection, manualQStart, LCM_START_MANUAL_QSTART_INIT)) != PQZStatus.OK)
                {
                    return null;
                }

                // restore lcm test mode (if needed)
                if (lcmTestOldOpMode != LCM_TEST_MANUAL_START)
                {
                    // The result of this restore write is not checked, so `status` keeps the value
                    // from the connected-steps restore.
                    SetConfigValue(telbetecBox, compId, connection, lcmTestOpModeConfig, lcmTestOldOpMode);
                }

                // Every pre-test and post-test value must be present. If any one is missing, the
                // method returns null with the status left by the last write.
                if (!preTestValsResp.TryGetConfigurationValue(g3_p, out float qMainPre))
                {
                    return null;
                }

                if (!preTestValsResp.TryGetConfigurationValue(g3_cap, out float qCapsPre))
                {
                    return null;
                }

                if (!preTestValsResp.TryGetConfigurationValue(g3_l, out float qLoadPre))
                {
                    return null;
                }

                if (!postTestValsResp.TryGetConfigurationValue(g3_p, out float qMainPost))
                {
                    return null;
                }

                if (!postTestValsResp.TryGetConfigurationValue(g3_cap, out float qCapsPost))
                {
                    return null;
                }

                if (!postTestValsResp.TryGetConfigurationValue(g3_l, out float qLoadPost))
                {
                    return null;
                }

                // All six readings go into the result before the checks, so they are reported
                // whether the test passes or fails.
                result.AddParamWithValue(new CustomConfiguration("MAIN_NO_GROUP", FENROBEXType.REAL4, new ConfigurationParameterDetails()), qMainPre);
                result.AddParamWithValue(new CustomConfiguration("CAPS_NO_GROUP", FENROBEXType.REAL4, new ConfigurationParameterDetails()), qCapsPre);
                result.AddParamWithValue(new CustomConfiguration("LOAD_NO_GROUP", FENROBEXType.REAL4, new ConfigurationParameterDetails()), qLoadPre);
                result.AddParamWithValue(new CustomConfiguration("MAIN_WITH_GROUP", FENROBEXType.REAL4, new ConfigurationParameterDetails()), qMainPost);
                result.AddParamWithValue(new CustomConfiguration("CAPS_WITH_GROUP", FENROBEXType.REAL4, new ConfigurationParameterDetails()), qCapsPost);
                result.AddParamWithValue(new CustomConfiguration("LOAD_WITH_GROUP", FENROBEXType.REAL4, new ConfigurationParameterDetails()), qLoadPost);

                // For example, qMainPre = 5200 and qLoadPre = 4700 give a difference of 500, which
                // is below 1000, so the pre-test main and load count as equal.
                bool isMainLoadEqual = (Math.Abs(qMainPre - qLoadPre) < 1000);
                // Any pre-test value below 1 passes, including negative ones. The equality test
                // with 0 is already covered by the comparison with 1.
                bool isCapsZero = (qCapsPre == 0 || (qCapsPre < 1));
                // For example, qMainPost = 3000, qLoadPost = 4800 and qCapsPost = -1500 give |3000
                // - 3300| = 300, which is below 1000, so this check passes.
                bool isMainCaps = Math.Abs(qMainPost - (qLoadPost + qCapsPost)) < 1000;
                // The tolerance is 5% of the post-test load. For example, qLoadPost = 4800 allows
                // a change of less than 240 from qLoadPre. If qLoadPost is 0, the tolerance is 0
                // and this check can never pass.
                bool AreLoadCalc = Math.Abs((qLoadPost) - qLoadPre) < Math.Abs((qLoadPost * 0.05));

                // The three balance checks decide pass or fail. The load-stability check only
                // chooses between OK and MeterCTCheck once the balance checks have passed.
                if (isMainLoadEqual && isCapsZero && isMainCaps)
                {
                    // For example, with qMainPre 5200, qLoadPre 4700, qCapsPre 0, qMainPost 3000,
                    // qLoadPost 4800 and qCapsPost -1500, all three balance checks pass. The load
                    // change of 100 is below 240, so the status is OK.
                    if (AreLoadCalc)
                    {
                        result.AddParamWithValue((ConfigurationParameterBase)new CustomConfiguration("G3_LCM_TEST_STATUS", FENROBEXType.STRING), PQZStatus.OK.ToString());
                    }
                    else
                    {
                        result.AddParamWithValue((ConfigurationParameterBase)new CustomConfiguration("G3_LCM_TEST_STATUS", FENROBEXType.STRING), PQZStatus.MeterCTCheck.ToString());
                    }
                }
                else
                {
                    // One status value covers the failure of any of the three balance checks, so
                    // the reply does not say which check failed.
                    result.AddParamWithValue((ConfigurationParameterBase)new CustomConfiguration("G3_LCM_TEST_STATUS", FENROBEXType.STRING), PQZStatus.LCMFailed_MainNoEqualLoad_CapsIsNotZero_MainNotEqLoadAndCaps1.ToString());
                }
            }
            catch
            {
                // Any exception, whatever its cause, is reported as TIME_OUT with no result.
                status = PQZStatus.TIME_OUT;
                return null;
            }

            return result;
        }

        /// <summary>
        /// If the write response is null, the connection's status is returned. Otherwise the
        /// per-parameter status inside the response is returned, so a response can exist and still
        /// carry a failure.
        /// </summary>
        private static PQZStatus SetConfigValue<T>(TelbetecBox telbetecBox, Guid compId, TelbetecConnection connection, ConfigurationParameterBase config, T value)
        {
            // Wraps the single setting and value in a container, because the connection's write
            // call takes a container.
            var param = new ConfigurationParameterAndValueContainer();
            param.AddParamWithValue(config, value);

            var res = connection.SetConfigurationsValues(telbetecBox, param, compId, out PQZStatus status);

            if (res == null)
            {
                return status;
            }

            // The status comes from this setting's entry in the write response.
            return res.GetConfigurationValue(config).Status;
        }

        /// <summary>
        /// Scans every serial port name that the system reports, in parallel, each with a temporary
        /// connection. It returns the devices found that are not already tied to an open
        /// connection.
        /// </summary>
        private HashSet<G3DeviceInfo> ScanG3DevicesForAllPorts()
        {
            HashSet<G3DeviceInfo> devices = new HashSet<G3DeviceInfo>();
            // The ports are scanned in parallel, but `devices` is a plain HashSet shared by all
            // iterations.
            Parallel.ForEach(SerialPort.GetPortNames(), port =>
            {
                // On a port that already has a live connection, the scan borrows that connection's
                // request/response lock, so scan traffic and normal traffic on one port are
                // serialized. Ports without a connection get a private lock, which serializes
                // nothing.
                object locker = new object();
                if (_portToTelbetecConnection.TryGetValue(port, out TelbetecConnection c))
                {
                    locker = c.LockerRequestResponse;
                }

                // The temporary connection is built from only the lock and is used only to scan
                // this one port.
                TelbetecConnection tempConn = new TelbetecConnection(locker);

                // A null result means nothing is added for this port.
                var portDevices = tempConn.ScanSpecificPort(port);
                if (portDevices != null)
                {
                    // Devices whose serial already belongs to an open connection are dropped, so
                    // the scan lists only units that are not yet connected.
                    portDevices.RemoveWhere(d => _connectionToBoxCodeAndSerial.Values.Any(b => b.Serial.Equals(d.SerialNumber)));
                    foreach (var device in portDevices)
                    {
                        devices.Add(device);
                    }
                }
            });

            return devices;
        }
        #endregion

        #region Mapping File

        /// <summary>
        /// Reads every file in the Mappings folder and parses those with an .xml extension into the
        /// device mapping. If no .xml file exists, _deviecMapping keeps its previous value, which
        /// is null before the first Open.
        /// </summary>
        private void BuildMappingsForDevice()
        {
            DirectoryInfo dInfo = new DirectoryInfo(GetMappingFilesPath());
            FileInfo[] Files = dInfo.GetFiles();
            foreach (var file in Files)
            {
                // The extension is matched without regard to case, so ".XML" files are included
                // too.
                if (file.Extension.ToLower().Equals(".xml"))
                {
                    Dictionary<string, TelbetecParameter> paramsMap = null;

                    try
                    {
                        using (FileStream fileAsstream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            ParseXMLFile(fileAsstream, out paramsMap);
                        }
                    }
                    catch { }
                    // A new mapping is built for every .xml file found, and each one replaces the
                    // last, so only the last file enumerated takes effect. A file that fails to
                    // parse leaves paramsMap null.
                    _deviecMapping = new TelbetecMapping(paramsMap);
                }
            }
        }

        /// <summary>
        /// The assembly's CodeBase is a file URI. LocalPath turns it into a file-system path before
        /// the directory is taken.
        /// </summary>
        string GetMappingFilesPath()
        {
            // Mapping files are looked up in Configurations/Mappings next to the assembly that
            // defines GatewayState. They are not looked up in the host's working directory.
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(GatewayState)).CodeBase).LocalPath), CONFIGURATION_FOLDER_NAME, MAPPINGS_FOLDER_NAME);
        }

        /// <summary>
        /// Walks the whole document. Every ParamName element starts one mapping entry, and the
        /// elements that follow it are read by InsertNewMapping.
        /// </summary>
        void ParseXMLFile(Stream stream, out Dictionary<string, TelbetecParameter> paramsMap)
        {
            paramsMap = new Dictionary<string, TelbetecParameter>();

            using (XmlReader reader = XmlReader.Create(stream))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name.Equals("ParamName"))
                        {
                            InsertNewMapping(reader, ref paramsMap);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The element order is fixed: ParamName, then type, then index, then the use-functions
        /// flag. MoveToContent skips the whitespace between the elements.
        /// </summary>
        void InsertNewMapping(XmlReader reader, ref Dictionary<string, TelbetecParameter> paramsMap)
        {
            // ReadElementString returns the element's text and moves past its end tag.
            string paramName = reader.ReadElementString();
            reader.MoveToContent();

            TelbetecParameterTypeEnum elcomparamType;
            // When the type or the flag fails to parse, the entry is skipped and the reader is
            // left part way through that element group. The outer loop then resumes scanning for
            // the next ParamName.
            if (!(Enum.TryParse<TelbetecParameterTypeEnum>(reader.ReadElementString(), out elcomparamType)))
            {
                return;
            }
            reader.MoveToContent();

            string indexString = reader.ReadElementString();
            ushort index;

            // Decimal is tried first, so an index written as "10" means ten, not sixteen. Only
            // text that fails the decimal parse is read as hexadecimal.
            if (!ushort.TryParse(indexString, out index))
            {
                // An index that is not decimal is parsed as hexadecimal. For example, "12" gives
                // 12, and "1A" gives 26. A value that is neither throws, and the throw aborts the
                // whole file.
                index = (ushort)Convert.ToUInt32(indexString, 16);
            }

            reader.MoveToContent();

            if (!(bool.TryParse(reader.ReadElementString(), out bool useFunctions)))
            {
                return;
            }
            reader.MoveToContent();

            // Each entry pairs the parameter type, the register index and the use-functions flag
            // under the ParamName text.
            TelbetecParameter paramDetails = new TelbetecParameter(elcomparamType, index, useFunctions);
            // Dictionary.Add throws on a duplicate ParamName. The caller swallows that exception,
            // so the file's mapping stays null.
            paramsMap.Add(paramName, paramDetails);
        }

        #endregion

        #region Request Parameters Collection

        /// <summary>
        /// Runs on a timer thread. It drops every requested parameter whose last request is at
        /// least five minutes old.
        /// </summary>
        private void RemoveNotNeededParameters(object state)
        {
            var elementesToRemove = new List<MeasurementParameterBase>();

            // Expired keys are collected under the read lock and removed later under the write
            // lock. A Dictionary cannot be modified while its Values are being enumerated.
            _requestedParametersLock.EnterReadLock();

            try
            {
                // For example, a parameter last requested six minutes ago is removed now. One
                // requested four minutes ago is kept and looked at again on the next run, when it
                // is nine minutes old.
                foreach (var p in _requestedParameters.Values)
                {
                    // The age of each parameter is the current time minus its last request time,
                    // both in PQZ ticks. It is compared with five minutes converted to PQZ ticks,
                    // so both sides use the same unit.
                    if ((PQZDateTime.UtcNowTelroLor.TicksTelroLor - p.LastTimeRequested) >= PERIODIC_TIME_TO_REMOVE_PARAMETER)
                    {
                        elementesToRemove.Add(p.Parameter);
                    }
                }
            }
            finally
            {
                _requestedParametersLock.ExitReadLock();
            }

            // Between the two locks, a parameter may be requested again. It is still removed,
            // because its age was judged in the read pass.
            _requestedParametersLock.EnterWriteLock();
            try
            {
                foreach (var key in elementesToRemove)
                {
                    _requestedParameters.Remove(key);
                }
            }
            finally
            {
                _requestedParametersLock.ExitWriteLock();
            }

            // This re-arms the one-shot timer for the next check. If an exception is thrown before
            // this line, the periodic cleanup stops.
            _checkParametetersUpdateTimer.Change(PERIODIC_TIME_TO_CHECK_LAST_UPDATE, Timeout.Infinite);
        }
        #endregion

        #region Device Confiugration

        /// <summary>
        /// Asks the host synchronously for this component's connection settings and returns each
        /// one, or its default. A null delegate, a reply that is not a response, or a missing first
        /// record throws, and OpenConnection reports that as Failure.
        /// </summary>
        private void GetDeviceConfigurationFromHost(Guid componentID, out string port, out int baudrate, out ushort boxCode, out string serialProduct)
        {
            var req = BuildDeviceConfigurationRequest(componentID);

            var resp = PQZxmlReader.ReadMessage(_HostXmlRequestDelegete(req), null) as FENROBEXResponse;

            // Only the first record of the host's reply is used. Each setting the host does not
            // supply falls back to its default.
            var fr = resp.GetRecord(0) as FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord;

            if (!fr.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PortName, out port))
            {
                port = DEFAULT_SERIAL_PORT;
            }

            if (!fr.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.DeviceSerialNumber, out serialProduct))
            {
                serialProduct = DEFAULT_SERIAL_PRODUCT;
            }

            if (!fr.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.BaudRate, out baudrate))
            {
                baudrate = DEFAULT_SERIAL_PORT_BAUDRATE;
            }
            // The box code arrives as the host's SerialNumber setting, read as UINT16 to match the
            // request built below.
            if (!fr.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.SerialNumber, out boxCode))
            {
                boxCode = DEFAULT_SERIAL_PORT_BOXCODE;
            }
        }

        /// <summary>
        /// Builds an XML request with a new ID. It holds one GetInstantConfiguration record for the
        /// component, asking for the port name and device serial as strings, the baud rate as INT4
        /// and the box code as UINT2.
        /// </summary>
        private static string BuildDeviceConfigurationRequest(Guid componentID)
        {
            var confsrecord = new FENROBEX.Data.RecordsContainer.Records.GetInstantConfigurationRecord(componentID);
            confsrecord.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.PortName, FENROBEXType.STRING));
            confsrecord.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.DeviceSerialNumber, FENROBEXType.STRING));
            confsrecord.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.BaudRate, FENROBEXType.INT4));
            confsrecord.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.SerialNumber, FENROBEXType.UINT2));

            var request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(confsrecord);

            return PQZxmlWriter.WriteMessage(request, true);
        }
        #endregion

        /// <summary>
        /// Writes the gateway state under its own lock.
        /// </summary>
        private void SetThreadSafeGatewayState(GatewayState state)
        {
            lock (_gateStateLock)
            {
                _state = state;
            }
        }

        public void Dispose()
        {

        }
    }
}
