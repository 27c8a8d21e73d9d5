/*
 * Bridges the host's PQZ request messages, in binary or XML form, to JalrinoConnection objects
 * that talk to a device, one connection per component. Open loads a Modbus register mapping and
 * per-interval archive mappings from files beside the assembly, then marks the gateway Running.
 * OpenConnection fetches a component's settings from the host through the binary delegate given to
 * Initialize, so Initialize must come first, and builds or reuses a connection that holds those
 * mappings. Each request is decoded and split into records, and a table keyed by record type sends
 * every record to a handler that returns exactly one response record, errors included.
 * Connections, their components and their cancellation sources live in concurrent maps that Close
 * and CloseConnection cancel and clear, and the gateway state sits behind a reader-writer lock.
 */
namespace FENROBEX.Jalrino.Gateway
{
    using System;
    using System.AddIn;
    using System.AddIn.Pipeline;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Enums;
    using Models;
    using FENROBEX.AddOn.Views;
    using FENROBEX.AddOn.Views.Common;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.Utils;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.Modbus.Enums;
    using FENROBEX.Modbus.Models;
    using FENROBEX.PQZBinary;
    using TelroLor;
    using FENROBEX.PQZxml;
    using Translator;
    using Contracts;
    using Loggers;
    using Utilities;

    /// <summary>
    /// Jalrino gateway add-in.
    /// </summary>
    [AddIn("Jalrino UF2", Version = "1.0.0.4")]
    [QualificationData("Isolation", "JalrinoGatewayAppDomain")]
    [QualificationData("AddOnCode", "Jalrino UF2")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("DisplayName", "Jalrino Gateway")]
    public class JalrinoGateway : IGateway, IAddOnBase, IDisposable
    {
        /// <summary>
        /// Configuration files folder name.
        /// </summary>
        private const string CONFIGURATION_FOLDER_NAME = "Configurations";
        /// <summary>
        /// Mapping files folder name
        /// </summary>
        private const string MAPPINGS_FOLDER_NAME = "Mappings";
        /// <summary>
        /// Jalrino proto mappings folder name
        /// </summary>
        private const string JALRINO_PROTO_MAPPINGS_FOLDER = "JalrinoProtoMapping";
        /// <summary>
        /// Jalrino Meter configuration mapping file name.
        /// </summary>
        private const string MAPPINGS_FILE_NAME = "JalrinoUF2.xml";
        /// <summary>
        /// JALRINO UF2 configuration mapping type
        /// </summary>
        private const string DEVICE_TYPE = "JalrinoUF2";

        /// <summary>
        /// Hold pointer to host app delegate for XML request, allows communication async version of the PQ Report
        /// </summary>
        private Func<string, string> _hostXmlRequestDelegete;

        /// <summary>
        /// Hold pointer to host app delegate For binary request, allows communication async version of the PQspecial.DotNet.Report
        /// </summary>
        private Func<byte[], byte[]> _hostBinaryRequestDelegate;

        /// <summary>
        /// Hold dictionary of device mapping.
        /// </summary>
        private readonly ConcurrentDictionary<string, ModbusMapping> _deviceMappings;

        /// <summary>
        /// Hold dictionary of device address ranges.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<Tuple<int, int>>> _deviceRanges;

        /// <summary>
        /// Holds mapping from <see cref="SyncInterval"/> to <see cref="MeasurementParameterBase"/> and <see cref="JalrinoArchiveParameter"/>.
        /// </summary>
        private readonly ConcurrentDictionary<SyncInterval, Dictionary<MeasurementParameterBase, JalrinoArchiveParameter>> _jalrinoParameterMappings;

        /// <summary>
        /// Holds a map from connectionId to the connection itself
        /// </summary>
        private readonly ConcurrentDictionary<Guid, JalrinoConnection> _connectionIdMapping;

        /// <summary>
        /// Holds a map from componentId to the connection
        /// </summary>
        private readonly ConcurrentDictionary<Guid, JalrinoConnection> _componentIdToConnectionMapping;

        /// <summary>
        /// Holds a map from connectionID to componentId
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Guid> _connectionToComponentMapping;

        /// <summary>
        /// Holds a map from connectionId to the Connection's cancellation token
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> _connectionToCancellationSource;

        /// <summary>
        /// Per connection, the cancellation source for the real-time process started by
        /// StartRealTime. It is kept apart from the request source in
        /// _connectionToCancellationSource, so StopRealTime can end real-time work while the
        /// connection keeps serving requests. Close and CloseConnection cancel both sources.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> _connectionToRTCancellationSource;

        /// <summary>
        /// Holds a map between the RecordType to its handler function for incoming requests
        /// </summary>
        private readonly Dictionary<RecordType, Func<FENROBEXRecordBase, JalrinoConnection, FENROBEXRecordBase>> _requestHandlers;

        /// <summary>
        /// Holds Jalrino mapping identifiers.
        /// </summary>
        private readonly CustomConfiguration _jalrinoMappingConfig;

        /// <summary>
        /// Guards _state, so RequestDeviceAsync calls on several threads read the value that Open
        /// wrote under the write lock.
        /// </summary>
        private ReaderWriterLockSlim _gateStateLock;

        /// <summary>
        /// Written only through SetThreadSafeGatewatState and read only through GetThreadSaveState;
        /// Open sets it to Running after the mappings are built.
        /// </summary>
        private GatewayState _state;

        /// <summary>
        /// Default CTOR.
        /// </summary>
        public JalrinoGateway() 
            : this("production") { }
        
        /// <summary>
        /// Creates the gateway for the given environment.
        /// </summary>
        public JalrinoGateway(string environment)
        {
            // The comparison is exact and case-sensitive, so only "dev" selects the console
            // logger. Any other value, including "production" from the parameterless constructor,
            // selects the system logger. A null environment throws here before any field is set.
            if (environment.Equals("dev"))
            {
                Logger = new ConsoleLogger<JalrinoGateway>();
            }
            else
            {
                Logger = new SystemLogger<JalrinoGateway>(nameof(JalrinoGateway));
            }

            // Created before Open runs, because BuildMappingsForDevice appends a device-type value
            // to its Values list for each mapping it loads.
            _jalrinoMappingConfig = GetJalrinoMappingConfig();
            _gateStateLock = new ReaderWriterLockSlim();
            _deviceMappings = new ConcurrentDictionary<string, ModbusMapping>();
            _deviceRanges = new ConcurrentDictionary<string, List<Tuple<int, int>>>();
            _jalrinoParameterMappings = new ConcurrentDictionary<SyncInterval, Dictionary<MeasurementParameterBase, JalrinoArchiveParameter>>();
            _connectionToComponentMapping = new ConcurrentDictionary<Guid, Guid>();
            _connectionIdMapping = new ConcurrentDictionary<Guid, JalrinoConnection>();
            _componentIdToConnectionMapping = new ConcurrentDictionary<Guid, JalrinoConnection>();
            _connectionToCancellationSource = new ConcurrentDictionary<Guid, CancellationTokenSource>();
            _connectionToRTCancellationSource = new ConcurrentDictionary<Guid, CancellationTokenSource>();
            // HandleRequestResponse dispatches request records through this table. A record type
            // with no entry yields an error record, so supporting a new type means adding its
            // handler here. Each handler takes the record and the calling connection and returns
            // exactly one response record, which may be an ErrorRecord.
            _requestHandlers = new Dictionary<RecordType, Func<FENROBEXRecordBase, JalrinoConnection, FENROBEXRecordBase>>
            {
                { RecordType.GetInstantData, GetInstantData },
                { RecordType.SetInstantConfiguration, SetInstantConfiguration },
                { RecordType.GetInstantConfiguration, GetInstantConfiguration },
                { RecordType.OperationRequest, SendOperationRequest },
                { RecordType.GetBaseData, GetBaseData },
                { RecordType.GetEvents, GetEventsData }
            };
        }

        /// <summary>
        /// Set by the constructor and used by every handler; connections get their own logger in
        /// TryCreateConnection.
        /// </summary>
        internal ILogger<JalrinoGateway> Logger { get; set; }

        #region Gateway Methods

        /// <inheritdoc cref="IGateway.Open"/>
        public IOperationStatus Open()
        {
            // Mapping files must be loaded before the state becomes Running, because each
            // connection created afterwards takes a copy of the mappings present when it is built.
            // BuildMappingsForDevice logs its own errors and does not rethrow, so a missing or bad
            // mapping file still leaves the gateway Running with empty or partial mappings. Only
            // an exception from the state change or the logging reaches the Failure branch.
            try
            {
                BuildMappingsForDevice();
                SetThreadSafeGatewatState(GatewayState.Running);
                Logger.LogInfo("[Jalrino Gateway] Jalrino gateway started successfully.");
                return new OperationStatus(StatusCode.Success, "Gateway was successfully started");
            }
            catch (Exception e)
            {
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <inheritdoc cref="IGateway.Close"/>
        public IOperationStatus Close()
        {
            try
            {
                // For each connection, its request source and real-time source are cancelled
                // before the connection is closed, so queued RequestDeviceAsync work and any
                // real-time process see cancellation. A source missing from either map is skipped
                // by TryGetValue.
                foreach (var connection in _connectionIdMapping.Values)
                {
                    if (_connectionToCancellationSource.TryGetValue(connection.ConnectionId, out var source))
                    {
                        source?.Cancel();
                    }

                    if (_connectionToRTCancellationSource.TryGetValue(connection.ConnectionId, out var rtSource))
                    {
                        rtSource?.Cancel();
                    }

                    // Closed while its id is still in every map; the maps are emptied only after
                    // all connections are closed.
                    connection.CloseConnection();
                }

                // Every map is emptied after the loop, so a later OpenConnection for any component
                // builds a new connection instead of getting a closed one back from
                // _componentIdToConnectionMapping.
                _connectionIdMapping.Clear();
                _connectionToCancellationSource.Clear();
                _connectionToRTCancellationSource.Clear();
                _connectionToComponentMapping.Clear();
                _componentIdToConnectionMapping.Clear();

                Logger.LogInfo("Successfully closed Jalrino gateway.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                Logger.LogError("Failed to close Jalrino gateway.");
                return new OperationStatus(StatusCode.Failure, $"Failed to close Jalrino gateway.\n{e.Message}");
            }
        }

        /// <inheritdoc cref="IGateway.Suspend"/>
        public IOperationStatus Suspend()
        {
            // Suspend and Resume are not supported; they throw instead of returning a status, so
            // callers must not call them expecting a Failure result.
            throw new NotSupportedException();
        }

        /// <inheritdoc cref="IGateway.Resume"/>
        public IOperationStatus Resume()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc cref="IGateway.OpenConnection(Guid, Action{Guid, Guid, string, IOperationStatus, Exception}, Action{Guid, Guid, byte[], IOperationStatus, Exception}, Action{Guid, string, IOperationStatus, Exception}, Action{Guid, byte[], IOperationStatus, Exception}, out Guid)"/>
        public IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID)
        {
            // Set to Guid.Empty first so that every failure path, including an exception, hands
            // back an empty id.
            connectionID = Guid.Empty;

            try
            {
                JalrinoConnection connection;
                var container = new ConfigurationParameterAndValueContainer();

                // Settings come from the host through the binary request delegate, so Initialize
                // must already have supplied that delegate. An error record from the host becomes
                // a Failure status carrying that error's description.
                var status = TryGetConfiguration(componentID, container);
                if (status != PQZStatus.OK)
                {
                    Logger.LogError($"Failed to get configurations for component {componentID}");
                    return new OperationStatus(StatusCode.Failure, EnumHelper.Description(status));
                }

                // If a connection is already registered for this component, it is returned with
                // connectionExists true. Otherwise a new connection is built from the settings in
                // the container.
                status = TryCreateConnection(componentID, container, out connection, out var connectionExists);
                if (status != PQZStatus.OK)
                {
                    Logger.LogError($"Failed to create connection for component {componentID}");
                    return new OperationStatus(StatusCode.Failure, EnumHelper.Description(status));
                }

                // Callbacks are set and the component is registered only on a new connection.
                // Reopening a component keeps the callbacks supplied when its connection was first
                // created, and the callbacks passed to this call are not used.
                if (!connectionExists)
                {
                    connection.BinaryBurstCallback = binaryBurstCallback;
                    connection.BinaryCallback = binaryCallback;
                    connection.XmlBurstCallback = xmlBurstCallback;
                    connection.XmlCallback = xmlCallback;
                  _componentIdToConnectionMapping.TryAdd(componentID, connection);
                }

                connectionID = connection.ConnectionId;
                // The connection's id does not change when the connection is reused, so reopening
                // the same component returns the same connectionID. AddOrUpdate just stores the
                // same object again under that id.
                _connectionIdMapping.AddOrUpdate(connectionID,
                    connection,
                    (id, con) => connection);
           
                // GetOrAdd keeps an existing entry, so when the same connection id is reached
                // again, the component recorded first stays in this map.
                _connectionToComponentMapping.GetOrAdd(connectionID, componentID);
                // Likewise, the cancellation source stored by the first open of this connection is
                // kept. A source created on a later call is not stored.
                _connectionToCancellationSource.GetOrAdd(connectionID, new CancellationTokenSource());
                // Registers the component with the connection whether the connection is new or
                // reused.
                connection.AddComponent(componentID);

                Logger.LogInfo($"Successfully opened connection {connectionID} for component {componentID}");
                return new OperationStatus(StatusCode.Success, "Connection opened successfully");
            }
            catch (Exception e)
            {
                Logger.LogError($"Failed to create connection for component {componentID}");
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <inheritdoc cref="IGateway.CloseConnection"/>
        public IOperationStatus CloseConnection(Guid connectionID)
        {
            // Success is returned even when the id is unknown, because nothing is done when
            // TryRemove finds no connection. Removing the id from _connectionIdMapping first means
            // RequestDeviceAsync tasks that start later find no connection and skip their
            // callback.
            try
            {
                if (_connectionIdMapping.TryRemove(connectionID, out var connection))
                {
                    if (_connectionToCancellationSource.TryRemove(connectionID, out var source))
                    {
                        source?.Cancel();
                    }

                    // Reuses the source variable for the real-time source, which exists only if
                    // StartRealTime was called on this connection.
                    if (_connectionToRTCancellationSource.TryRemove(connectionID, out source))
                    {
                        source?.Cancel();
                    }

                    connection.CloseConnection();
                    Logger.LogInfo($"Successfully closed connection {connectionID}");
                }

                return new OperationStatus(StatusCode.Success, "");
            }
            catch (Exception e)
            {
                Logger.LogError($"Failed to close connection with ID {connectionID} with the following error:\n{e.Message}.");
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <inheritdoc cref="IGateway.RequestDeviceAsync(Guid, Guid, byte[])"/>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            // Only Suspended and Closed are refused here; any other state lets the request
            // through.
            var state = GetThreadSaveState();

            if (state == GatewayState.Suspended || state == GatewayState.Closed)
            {
                return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");
            }

            // The work is queued only when the connection has a request cancellation source, which
            // OpenConnection creates. An unknown id is not queued, yet the method still returns
            // success, and no callback is ever made for it.
            if (_connectionToCancellationSource.TryGetValue(connectionID, out var source))
            {
                // The source's token is passed to StartNew, so if Close or CloseConnection cancels
                // it before the task starts, the task never runs and the callback is not invoked.
                // Once the task is running, cancellation does not interrupt RequestDevice.
                Task.Factory.StartNew(() =>
                {
                    if (_connectionIdMapping.TryGetValue(connectionID, out var connection))
                    {
                        var requestStatus = RequestDevice(connectionID, requestID, request, out var response);
                        // The callback reports the status returned by RequestDevice.
                        connection.BinaryCallback?.Invoke(connectionID, requestID, response, requestStatus, null);
                    }
                }, source.Token);
            }
            // Success here means only that the request was accepted. The device result arrives
            // later through the binary callback.
            return OperationStatus.SuccessfullStatus;
        }

        /// <inheritdoc cref="IGateway.RequestDeviceAsync(Guid, Guid, string)"/>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, string request)
        {
            var state = GetThreadSaveState();

            if (state == GatewayState.Suspended || state == GatewayState.Closed)
            {
                return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");
            }

            // Same queueing rule as the binary overload: without a request cancellation source
            // nothing is scheduled, but success is still returned.
            if (_connectionToCancellationSource.TryGetValue(connectionID, out var source))
            {
                // A cancelled token keeps the task from starting, in which case XmlCallback is
                // never called for this request.
                Task.Factory.StartNew(() =>
                {
                    if (_connectionIdMapping.TryGetValue(connectionID, out var connection))
                    {
                        var requestStatus = RequestDevice(connectionID, requestID, request, out var response);
                        // Passes the status from the XML RequestDevice and the encoded XML
                        // response, which is null when that call failed.
                        connection.XmlCallback?.Invoke(connectionID, requestID, response, requestStatus, null);
                    }
                }, source.Token);
            }

            return OperationStatus.SuccessfullStatus;
        }

        /// <inheritdoc cref="IGateway.RequestDevice(Guid, Guid, byte[], out byte[])"/>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
        {
            response = null;
            try
            {
                // The connection is looked up before the message is decoded, so an unknown id
                // fails without parsing anything.
                if (!_connectionIdMapping.TryGetValue(ConnectionID, out var connection))
                {
                    Logger.LogError($"Failed to get connection with ID {ConnectionID}.");
                    return new OperationStatus(StatusCode.Failure, $"Failed to get connection with ID {ConnectionID}.");
                }

                // A message that is not a FENROBEXRequest becomes null through the as cast.
                // HandleRequestResponse then throws on it, and the catch below returns Failure
                // with a null response.
                var clientRequest = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
                var serverResponse = HandleRequestResponse(clientRequest, connection);
                // Every handler outcome, including per-record errors, is encoded into the
                // response, so the status is Success even when individual records failed.
                response = PQZBinaryWriter.WriteMessage(serverResponse);

                Logger.LogInfo($"Successfully returned connection object with ID {ConnectionID}.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                Logger.LogError($"Failed to retrieve connection with ID {ConnectionID} with the following error:\n{e.Message}.");
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <inheritdoc cref="IGateway.RequestDevice(Guid, Guid, string, out string)"/>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {
            response = null;
            try
            {
                // Follows the same flow as the binary overload, using the XML reader and writer in
                // place of the binary ones.
                if (!_connectionIdMapping.TryGetValue(ConnectionID, out var connection))
                {
                    Logger.LogError($"Failed to get connection with ID {ConnectionID}.");
                    return new OperationStatus(StatusCode.Failure, $"Failed to get connection with ID {ConnectionID}.");
                }

                var clintRequest = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
                var serverResponse = HandleRequestResponse(clintRequest, connection);
                // The second argument passed to PQZxmlWriter is the same one Request(string)
                // passes.
                response = PQZxmlWriter.WriteMessage(serverResponse, true);

                Logger.LogInfo($"Successfully returned connection object with ID {ConnectionID}.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                Logger.LogError($"Failed to retrieve connection with ID {ConnectionID} with the following error:\n{e.Message}.");
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <summary>
        /// Always an empty string.
        /// </summary>
        public string Status => string.Empty;
        /// <inheritdoc />
        public bool IsLicenseRequired => false;

        /// <summary>
        /// An asynchronous call to hostBinaryRequest will be implemented in hostBinaryRequest via the function provided here (binaryAsyncRequest).
        /// </summary>
        /// <param name="configuration">configuration</param>
        /// <param name="binaryAsyncRequest">binary Async Request</param>
        /// <param name="xmlAsyncRequest">function XML async request</param>
        /// <param name="binaryRequest">function binary request</param>
        /// <param name="xmlRequest">function XML request</param>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // Only the XML delegate is required. The binary delegate is stored as given, and
            // TryGetConfiguration and every new connection use it. The configuration string and
            // both asynchronous delegates are not stored.
            if (xmlRequest == null)
            {
                throw new ArgumentNullException(nameof(xmlRequest));
            }

            _hostXmlRequestDelegete = xmlRequest;
            _hostBinaryRequestDelegate = binaryRequest;
        }

        #endregion

        #region BackDoor methods
        /// <inheritdoc cref="IGateway.Request(string)"/>
        public string Request(string request)
        {
            // Handles the message without a connection: every handler receives null as its
            // connection, unlike RequestDevice, which supplies the connection looked up by id.
            var clintRequest = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
            var serverResponse = HandleRequestResponse(clintRequest, null);

            return PQZxmlWriter.WriteMessage(serverResponse, true);
        }

        /// <inheritdoc cref="IGateway.Request(byte[])"/>
        public byte[] Request(byte[] request)
        {
            // Binary counterpart of Request(string); handlers again receive null as their
            // connection.
            var clintRequest = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
            var serverResponse = HandleRequestResponse(clintRequest, null);

            return PQZBinaryWriter.WriteMessage(serverResponse);
        }
        #endregion

        /// <summary>
        /// Get the thread safe state of the gateway.
        /// </summary>
        /// <returns>Thread safe state of the gateway.</returns>
        private GatewayState GetThreadSaveState()
        {
            try
            {
                // The read lock lets many readers in at once, so concurrent RequestDeviceAsync
                // calls do not block one another; they wait only while Open holds the write lock.
                _gateStateLock.EnterReadLock();
                return _state;
            }
            finally
            {
                _gateStateLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Set the thread safe state of the gateway.
        /// </summary>
        /// <param name="state">The state to set.</param>
        private void SetThreadSafeGatewatState(GatewayState state)
        {
            try
            {
                // The write lock waits for current readers to leave, so no reader sees the state
                // change half-way.
                _gateStateLock.EnterWriteLock();
                _state = state;
            }
            finally
            {
                _gateStateLock.ExitWriteLock();
            }
        }

        #region Request(Record) Handler methods
        /// <summary>
        /// Handle Request records.
        /// </summary>
        /// <param name="request">The request to be handled.</param>
        private FENROBEXResponse HandleRequestResponse(FENROBEXRequest request, JalrinoConnection connection)
        {
            // The response carries the request's ID so the caller can match the reply to its
            // request.
            var response = new FENROBEXResponse(request.ID);

            var records = request.GetRecords();
            // Records are handled one at a time in request order, and each one adds exactly one
            // record to the response. For example, three records where the second has an
            // unregistered type give a handler result, an E_REC_TYPE_NOT_FOUND error, and a
            // handler result, in that order.
            foreach (var record in records)
            {
                if (_requestHandlers.TryGetValue(record.RecordType, out var handler))
                {
                    response.AddRecord(handler(record, connection));
                }
                else
                {
                    response.AddRecord(new ErrorRecord(record.ObjectID, PQZStatus.E_REC_TYPE_NOT_FOUND));
                }
            }

            Logger.LogInfo($"HandleRequestResponse returning {response.RecordsCount} records.");
            return response;
        }

        /// <summary>
        /// Get instant data from device.
        /// </summary>
        /// <param name="record">The record to get the data from.</param>
        /// <returns>An set data record with all the parameters and values in it.</returns>
        private FENROBEXRecordBase GetInstantData(FENROBEXRecordBase record, JalrinoConnection connection)
        {
            try
            {
                // Any record that is not a GetInstantDataRecord gets E_INCORRECT_DATA instead of
                // an exception.
                if (record is GetInstantDataRecord getInstantDataRecord)
                {
                    var requestSent = false;
                    Dictionary<MeasurementParameterBase, FENROBEX.Data.Common.Values.BaseValue> values;
                    long? timeout;

                    // Locking on the connection object serialises instant reads on one connection,
                    // so two requests sharing a connection do not interleave their device reads.
                    // Only the read is inside the lock; the reply container is built after the
                    // lock is released.
                    lock (connection)
                    {
                        // requestSent is true only when at least one parameter is requested and
                        // the first one's quantity is not QMIN. An empty list or a QMIN first
                        // parameter passes false. Only the first parameter is checked, whatever
                        // the others are.
                        if (getInstantDataRecord.Parameters.Count() > 0 &&
                            getInstantDataRecord.Parameters.First().Quantity != QuantityEnum.QMIN)
                        {
                            requestSent = true;
                        }

                        // Returns the values together with a single timeout that applies to all of
                        // them.
                        values =
                            connection.GetParameterValuesMinimumRequests(getInstantDataRecord.Parameters, requestSent, out timeout);
                    }
                    var container = new MeasurementParameterAndValueContainer();

                    // Every returned value is recorded with status OK and the shared timeout.
                    // Parameters the connection left out of the dictionary are simply absent from
                    // the reply.
                    foreach (var kv in values)
                    {
                        container.Add(kv.Key, kv.Value, PQZStatus.OK, null, timeout);
                    }

                    return new InstantDataRecord(record.ObjectID, container);
                }
                return new ErrorRecord(record.ObjectID, PQZStatus.E_INCORRECT_DATA);
            }
            catch (Exception e)
            {
                Logger.LogInfo($"Exception in GetInstantData: {e}");
                var err = PQZStatus.E_INCORRECT_DATA;
                // Enum.TryParse overwrites the E_INCORRECT_DATA start value. An exception whose
                // message is a PQZStatus member name, or a number, which TryParse also accepts, is
                // reported as that status, so code below can signal a specific status by throwing
                // with its name. Any other message becomes E_FAIL_SDK.
                var isParsed = Enum.TryParse(e.Message, out err);
                err = isParsed ? err : PQZStatus.E_FAIL_SDK;
                return new ErrorRecord(record.ObjectID, err);
            }
        }

        /// <summary>
        /// Get base data from device.
        /// </summary>
        /// <param name="record">The record to get the data from.</param>
        /// <returns>An set data record with all the parameters and values in it.</returns>
        private FENROBEXRecordBase GetBaseData(FENROBEXRecordBase record, JalrinoConnection connection)
        {
            try
            {
                if (record is GetBaseDataRecord getBaseDataRecord)
                {
                    // A start at the minimum PQZ time with an end exactly one tick later is a
                    // probe for the earliest record, not a data request. The reply spans the
                    // earliest record time to one tick after it, reports availability from that
                    // time up to now, and carries no timestamps or values.
                    if (getBaseDataRecord.StartTime == PQZDateTime.MinValue.TicksTelroLor &&
                        getBaseDataRecord.EndTime == PQZDateTime.MinValue.TicksTelroLor + 1)
                    {
                        var minTimestamp = connection.GetMinRecordDateTime();
                        Logger.LogInfo($"Returning minimal start time for base data request ({minTimestamp})");
                        return new BaseDataRecord(record.ObjectID,
                            PQZStatus.OK,
                            minTimestamp,
                            minTimestamp.AddDateTimeTicks(1),
                            minTimestamp,
                            PQZDateTime.NowTelroLor,
                            new List<PQZDateTime>(),
                            new MeasurementParameterAndValuesContainer());
                    }
                    // Any other range is a real archive request for the listed parameters between
                    // the two times.
                    var startTime = new PQZDateTime(getBaseDataRecord.StartTime);
                    var endTime = new PQZDateTime(getBaseDataRecord.EndTime);
                    List<MeasurementParameterBase> requestedParameters = getBaseDataRecord.Parameters;
                    var result = connection.GetBaseDataParameterAndValues(requestedParameters, 
                        startTime, 
                        endTime);
                    // An empty result and any status other than NoError both become
                    // E_NO_ARCH_DATA_IN_TIME_PERIOD, so a failed device read is reported the same
                    // way as an empty period.
                    if (result.TimeStamps.Count == 0 || result.Status != JalrinoErrorEnum.NoError)
                    {
                        return new ErrorRecord(record.ObjectID, PQZStatus.E_NO_ARCH_DATA_IN_TIME_PERIOD);
                    }
                    Logger.LogInfo($"Returning archive data for {requestedParameters.Count} parameter. Start time: {startTime}, end time: {endTime}");
                    // Both the requested and the available range come from the first and last
                    // returned timestamps, not from the asked-for start and end. For example, a
                    // request for 10:00 to 11:00 answered with records at 10:10 and 10:50 reports
                    // 10:10 to 10:50.
                    return new BaseDataRecord(record.ObjectID,
                                PQZStatus.OK, 
                                result.TimeStamps.First(),
                                result.TimeStamps.Last(),
                                result.TimeStamps.First(),
                                result.TimeStamps.Last(),
                                result.TimeStamps,
                                result.MeasurementParameterAndValues);
                }
                return new ErrorRecord(record.ObjectID, PQZStatus.E_INCORRECT_DATA);
            }
            catch (Exception e)
            {
                var err = PQZStatus.E_INCORRECT_DATA;
                var isParsed = Enum.TryParse(e.Message, out err);
                err = isParsed ? err : PQZStatus.E_FAIL_SDK;
                Logger.LogError($"GetBaseData failed with following exception: {e}");
                return new ErrorRecord(record.ObjectID, err);
            }
        }

        /// <summary>
        /// Get events from device.
        /// </summary>
        /// <param name="record">The record to get the data from.</param>
        private FENROBEXRecordBase GetEventsData(FENROBEXRecordBase record, JalrinoConnection connection)
        {
            try
            {
                if (record is GetEventsRecord eventsRecord)
                {
                    // MaxAllowedEvents is cast to ushort, which keeps its low 16 bits, so 70000
                    // becomes 4464.
                    var events = connection.GetEvents(new PQZDateTime(eventsRecord.StartTime),
                        new PQZDateTime(eventsRecord.EndTime),
                        (ushort)eventsRecord.MaxAllowedEvents, 
                        out var status);

                    // With events, the reported range runs from the earliest event start to the
                    // latest event end. With no events, it echoes the requested range and the
                    // count is zero.
                    var startTime = events.Count > 0 ? events.Min(e => e.StartTime) : new PQZDateTime(eventsRecord.StartTime);
                    var endTime = events.Count > 0 ? events.Max(e => e.EndTime) : new PQZDateTime(eventsRecord.EndTime);

                    // The reply status is OK, with every returned event in the container and the
                    // count set to their number.
                    var eventsContainer = new EventsContainer(events);
                    return new EventsRecord(record.ObjectID,
                                            PQZStatus.OK,
                                            startTime.TicksTelroLor, 
                                            endTime.TicksTelroLor, 
                                            EventRequestTypeEnum.Query, 
                                            (uint)events.Count, 
                                            eventsContainer);
                }
                return new ErrorRecord(record.ObjectID, PQZStatus.E_INCORRECT_DATA);
            }
            catch (Exception e)
            {
                var err = PQZStatus.E_INCORRECT_DATA;
                var isParsed = Enum.TryParse(e.Message, out err);
                err = isParsed ? err : PQZStatus.E_FAIL_SDK;
                Logger.LogError($"GetEventData failed with following exception: {e}");
                return new ErrorRecord(record.ObjectID, err);
            }
        }

        /// <summary>
        /// Set instant configuration on device.
        /// </summary>
        /// <param name="record">The record with the configuration parameters.</param>
        private FENROBEXRecordBase SetInstantConfiguration(FENROBEXRecordBase record, JalrinoConnection connection)
        {
            try
            {
                if (record is SetInstantConfigurationRecord configurationRecord)
                {
                    // The reply carries the configuration values that the connection returns after
                    // the set, not the values that were sent.
                    var sentConfig = configurationRecord.ConfigurationParameters;
                    var afterSetConfig = connection.SetConfigurationsValues(sentConfig);

                    return new InstantConfigurationRecord(configurationRecord.ObjectID, afterSetConfig);
                }
                return new ErrorRecord(record.ObjectID, PQZStatus.E_INCORRECT_DATA);
            }
            catch (Exception e)
            {
                var err = PQZStatus.E_INCORRECT_DATA;
                var isParsed = Enum.TryParse(e.Message, out err);
                err = isParsed ? err : PQZStatus.E_FAIL_SDK;
                Logger.LogError($"SetInstantConfiguration failed with following exception: {e}");
                return new ErrorRecord(record.ObjectID, err);
            }
        }

        /// <summary>
        /// Get instant configuration from device.
        /// </summary>
        /// <param name="record">The record with the required parameters.</param>
        private FENROBEXRecordBase GetInstantConfiguration(FENROBEXRecordBase record, JalrinoConnection connection)
        {
            try
            {

                if (record is GetInstantConfigurationRecord configurationRecord)
                {
                    var requestedParameters = configurationRecord.RequestedParameters;
                    // Passes the requested parameters straight to the connection and returns what
                    // it reports, inside a configuration record with the same object id.
                    var result = connection.GetConfigurationsValues(requestedParameters);

                    return new InstantConfigurationRecord(configurationRecord.ObjectID, result);
                }
                return new ErrorRecord(record.ObjectID, PQZStatus.E_INCORRECT_DATA);
            }
            catch (Exception e)
            {
                var err = PQZStatus.E_INCORRECT_DATA;
                var isParsed = Enum.TryParse(e.Message, out err);
                err = isParsed ? err : PQZStatus.E_FAIL_SDK;
                Logger.LogError($"GetInstantConfiguration failed with following exception: {e}");
                return new ErrorRecord(record.ObjectID, err);
            }
        }

        /// <summary>
        /// Handle an operation request, and returns an operation response 
        /// </summary>
        /// <param name="record">incoming operation request record </param>
        /// <param name="connection">The connection to handle the operation.</param>
        private FENROBEXRecordBase SendOperationRequest(FENROBEXRecordBase record, JalrinoConnection connection)
        {
            try
            {
            // Dispatches on the operation type; every branch returns one record, and unsupported
            // types give E_FAIL_SDK.
            if (record is OperationRequestRecord operationRequest)
            {
                switch (operationRequest.OperationType)
                {
                    case OperationType.GetDefaults:
                        {
                            // Returns fixed defaults for a new device configuration: port, slave
                            // id and the six Modbus custom settings. These differ from the
                            // fallbacks TryCreateConnection uses when a custom setting is missing;
                            // for example, registers per write is 1 here but 3000 there. Changing
                            // one set does not change the other.
                            var container = new ConfigurationParameterAndValueContainer();
                            container.AddParamWithValue(StandardConfigurationEnum.GATEWAY_COM_PORT, (uint)502);
                            container.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, 159);
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_READ,
                                    FENROBEXType.UINT2),
                                    new FENROBEX.Data.Common.Values.FENROBEXValue<ushort>((ushort)0x01, FENROBEXType.UINT2));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_WRITE,
                                FENROBEXType.UINT2),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<ushort>((ushort)0x01, FENROBEXType.UINT2));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_START_OFFSET,
                                FENROBEXType.INT4),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<int>((int)0x10, FENROBEXType.INT4));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_MIN_NUMBER_VALUE,
                                FENROBEXType.INT4),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<int>((int)0x10, FENROBEXType.INT4));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_TYPE,
                                FENROBEXType.BOOL),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<bool>((bool)false, FENROBEXType.BOOL));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_USE_LENNGTH_IN_QUERY,
                                FENROBEXType.BOOL),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<bool>((bool)false, FENROBEXType.BOOL));
                           
                            return new OperationResponseRecord(operationRequest.ObjectID, operationRequest.OperationType, container);
                        }
                    case OperationType.GetDefaults_NET:
                        {
                            // Same Modbus defaults as GetDefaults, plus network settings. Together
                            // they cover every standard value TryCreateConnection requires except
                            // the timezone format identifier.
                            var container = new ConfigurationParameterAndValueContainer();
                            container.AddParamWithValue(StandardConfigurationEnum.NETWORK_SERVER_URI, "");
                            container.AddParamWithValue(StandardConfigurationEnum.GATEWAY_COM_PORT, (uint)502);
                            container.AddParamWithValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, 159);
                            container.AddParamWithValue(StandardConfigurationEnum.IGNORE_CERTIFICATE_CHECKS, true);
                            container.AddParamWithValue(StandardConfigurationEnum.IS_SECURE_CONNECTION, false);
                            container.AddParamWithValue(StandardConfigurationEnum.GATEWAY_TRANSACTION_ID, 100);
                            container.AddParamWithValue(StandardConfigurationEnum.COMMUNICATION_LOG_USE_PROXY, false);
                            container.AddParamWithValue(StandardConfigurationEnum.COMMUNICATION_LOG_USERNAME, "");
                            container.AddParamWithValue(StandardConfigurationEnum.COMMUNICATION_LOG_PASSWORD, "");
                            container.AddParamWithValue(StandardConfigurationEnum.COMMUNICATION_LOG_ENABLED, false);
                            container.AddParamWithValue(StandardConfigurationEnum.REPORT_TIMESTAMPS_OFFSET_FORMAT, false);
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_READ,
                                    FENROBEXType.UINT2),
                                    new FENROBEX.Data.Common.Values.FENROBEXValue<ushort>((ushort)0x01, FENROBEXType.UINT2));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_WRITE,
                                    FENROBEXType.UINT2),
                                    new FENROBEX.Data.Common.Values.FENROBEXValue<ushort>((ushort)0x01, FENROBEXType.UINT2));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_START_OFFSET,
                                FENROBEXType.INT4),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<int>((int)0x10, FENROBEXType.INT4));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_MIN_NUMBER_VALUE,
                                FENROBEXType.INT4),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<int>((int)0x10, FENROBEXType.INT4));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_TYPE,
                                FENROBEXType.BOOL),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<bool>((bool)false, FENROBEXType.BOOL));
                            container.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_USE_LENNGTH_IN_QUERY,
                                FENROBEXType.BOOL),
                                new FENROBEX.Data.Common.Values.FENROBEXValue<bool>((bool)false, FENROBEXType.BOOL));

                            return new OperationResponseRecord(operationRequest.ObjectID, operationRequest.OperationType, container);
                        }
                        // For each requested parameter name, reports whether the device can supply
                        // it.
                        case OperationType.ValidateMeasurementParameters:
                            if (operationRequest.OperationConfiguration != null &&
                                operationRequest.OperationConfiguration.Count > 0)
                            {
                                var list = new List<string>();
                                // A configuration without MEASUREMENT_PARAMETER_LIST is rejected
                                // before any parameter is checked.
                                if (!operationRequest.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.MEASUREMENT_PARAMETER_LIST, out ListValuesContainer<string> parameterList))
                                {
                                    return new ErrorRecord(Guid.Empty, PQZStatus.E_CFG_TRANSACTION_PARAMETER_NOT_FOUND);
                                }
                                list.AddRange(parameterList);
                                // SELECT_AUTO_CALC_BASE chooses between the automatic
                                // calculation-base search and a direct mapping lookup.
                                operationRequest.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.SELECT_AUTO_CALC_BASE, out bool isAuto);

                                // GetModbusParameterFromMapping fills map by ref across all
                                // parameters, but only the flat validationResults list goes into
                                // the reply.
                                var map = new Dictionary<ModbusParameter, HashSet<MeasurementParameterBase>>();
                                var container = new ConfigurationParameterAndValueContainer();
                                var validationResults = new List<string>();

                                foreach (var parameter in list)
                                {
                                    var availableCalcBase = connection.OptionalCalcBase;
                                    var measurement = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameter, FENROBEXType.REAL4);
                                    var hasMapping = false;
                                    var calcBase = CalculationBase.None;
                                    var sync = measurement.SyncInterval;
                                    if (isAuto)
                                    {
                                        // In auto mode, the best remaining calculation base for
                                        // the parameter's original sync interval is tried, with
                                        // quantity QMIN and the sync interval that matches that
                                        // base. If no Modbus mapping exists, that base is removed
                                        // and the next best one is tried, until one matches or
                                        // none remain. For example, with bases A and B where only
                                        // B is mapped, A is tried and removed, then B matches and
                                        // B is reported.
                                        while (availableCalcBase.Count > 0)
                                        {
                                            calcBase = GetBestCalcBaseInAutoCase.GetBestCalcBaseForRealTimeParameter(sync, availableCalcBase, measurement.Quantity);
                                            measurement.CalcultionBase = calcBase;
                                            measurement.Quantity = QuantityEnum.QMIN;
                                            measurement.SyncInterval = GetEqualSyncAndCalcBase.GetSync(calcBase);

                                            hasMapping = connection.GetModbusParameterFromMapping(ref map, measurement);
                                            if (hasMapping)
                                            {
                                                break;
                                            }
                                            availableCalcBase.Remove(calcBase);
                                        }
                                    }
                                    else
                                    {
                                        // In manual mode, a parameter counts as supported if it is
                                        // in the Modbus mapping or, failing that, in the archive
                                        // mapping of any interval.
                                        hasMapping = connection.GetModbusParameterFromMapping(ref map, measurement);
                                        if (!hasMapping)
                                        {
                                            foreach (var mapping in _jalrinoParameterMappings)
                                            {
                                                if (mapping.Value.TryGetValue(measurement, out _))
                                                {
                                                    hasMapping = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Results are appended flat, two entries per parameter, or
                                    // three in auto mode: the name, "True" or "False", then the
                                    // calculation base. An example is ["P1", "True", "A", "P2",
                                    // "False", "B"]. For an unmatched parameter the base is the
                                    // last one tried, or None if there were none to try.
                                    validationResults.Add(parameter);
                                    validationResults.Add(hasMapping.ToString());
                                    if (isAuto)
                                    {
                                        validationResults.Add(calcBase.ToString());
                                    }
                                }

                                var listVal = new ListValuesContainer<string>(validationResults);
                                container.AddParamWithValue(StandardConfigurationEnum.MEASUREMENT_PARAMETER_LIST_VALIDATION, listVal);
                                return new OperationResponseRecord(operationRequest.ObjectID, operationRequest.OperationType, container);
                            }
                            return new ErrorRecord(operationRequest.ObjectID, PQZStatus.E_CFG_TRANSACTION_PARAMETER_NOT_FOUND);

                    case OperationType.StartRealTime:
                        // Gathers every name from any MEASUREMENT_PARAMETER_LIST entry into a set,
                        // so repeated names collapse as far as parameter equality allows. Other
                        // entries are ignored, and a value of another type makes the cast throw
                        // into the catch below.
                        if (operationRequest.OperationConfiguration != null && operationRequest.OperationConfiguration.Count > 0)
                        {
                            var parametersSet = new HashSet<MeasurementParameterBase>();
                            foreach (var kv in operationRequest.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                            {
                                if (kv.ConfigurationParameter is StandardConfiguration parameter &&
                                    parameter.ParameterEnum == StandardConfigurationEnum.MEASUREMENT_PARAMETER_LIST)
                                {
                                    foreach (var param in ((FENROBEX.Data.Common.Values.FENROBEXValue<ListValuesContainer<string>>)kv.ConfigurationValue).Value.ToList())
                                    {
                                        var measurement = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param, FENROBEXType.REAL4);
                                        parametersSet.Add(measurement);
                                    }
                                }
                            }

                            {
                                // GetOrAdd reuses the real-time source already stored for this
                                // connection, so a second start before a stop shares the first
                                // start's token. StopRealTime removes the source, so the next
                                // start gets a fresh one.
                                var source = _connectionToRTCancellationSource.GetOrAdd(connection.ConnectionId, _ => new CancellationTokenSource());
                                connection.InitRealTimeProccess(parametersSet, source.Token);
                                // The reply uses Guid.Empty and operation type value 99999 rather
                                // than the request's own id and type.
                                return new OperationResponseRecord(Guid.Empty, (OperationType)99999, null);
                            }
                        }
                        return new ErrorRecord(operationRequest.ObjectID, PQZStatus.E_CFG_TRANSACTION_PARAMETER_NOT_FOUND);

                    case OperationType.StopRealTime:
                        // Cancellation happens only if the configuration contains a GATEWAY_ID
                        // entry. Its value is not read, and the source removed is always the
                        // calling connection's, found by its ConnectionId.
                        if (operationRequest.OperationConfiguration != null && operationRequest.OperationConfiguration.Count > 0)
                        {
                            foreach (var kv in operationRequest.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                            {
                                if (kv.ConfigurationParameter is StandardConfiguration parameter &&
                                    parameter.ParameterEnum == StandardConfigurationEnum.GATEWAY_ID)
                                {
                                    if (_connectionToRTCancellationSource.TryRemove(connection?.ConnectionId ?? Guid.Empty, out var canclSource))
                                    {
                                        canclSource?.Cancel();
                                    }
                                }
                            }
                            // The reply has the same shape as the StartRealTime reply, whether or
                            // not a source was found to cancel.
                            return new OperationResponseRecord(Guid.Empty, (OperationType)99999, null);
                        }
                        return new ErrorRecord(operationRequest.ObjectID, PQZStatus.E_CFG_TRANSACTION_PARAMETER_NOT_FOUND);
                    case OperationType.TestConnection:
                        // Checks the given address and port with
                        // JalrinoConnection.ValidateConnection without creating or registering a
                        // connection. The port is read as uint and cast to int.
                        if (operationRequest.OperationConfiguration != null && operationRequest.OperationConfiguration.Count > 0)
                        {
                            var ip = operationRequest.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.NETWORK_SERVER_URI);
                            var port = operationRequest.OperationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.GATEWAY_COM_PORT);
                            return JalrinoConnection.ValidateConnection(ip, (int)port) ? 
                                (FENROBEXRecordBase)new OperationResponseRecord(operationRequest.ObjectID, OperationType.TestConnection, PQZStatus.OK, null) :
                                new ErrorRecord(operationRequest.ObjectID, PQZStatus.E_PORT_TEST_FAILED);
                        }
                        return new ErrorRecord(operationRequest.ObjectID, PQZStatus.E_CFG_TRANSACTION_PARAMETER_NOT_FOUND);
                    // Lists the device types that BuildMappingsForDevice loaded as one
                    // comma-separated string. With the single XML mapping loaded this is
                    // "JalrinoUF2"; it is empty if that file failed to load.
                    case OperationType.GetAllSupportedCodes:
                        var codesParameter = new CustomConfiguration(CustomConfigurationEnum.MAPPING_MODBUS_LIST, FENROBEXType.STRING);
                        var val = string.Join(",", _deviceMappings.Keys);
                        var answer = new ConfigurationParameterAndValue(codesParameter,
                            new FENROBEX.Data.Common.Values.FENROBEXValue<string>(val, FENROBEXType.STRING),
                            PQZStatus.OK);
                        var cfgVal = new ConfigurationParameterAndValueContainer();
                        cfgVal.Add(answer);
                        var responseRecord = new OperationResponseRecord(operationRequest.ObjectID, 
                            operationRequest.OperationType, PQZStatus.OK, cfgVal);
                        return responseRecord;
                    default:
                        // Any other operation type, including GetDefaults variants not listed
                        // above, is answered with E_FAIL_SDK.
                        return new ErrorRecord(operationRequest.ObjectID, PQZStatus.E_FAIL_SDK);
                }
            }
            return new ErrorRecord(record.ObjectID, PQZStatus.E_INCORRECT_DATA);
            }
            catch (Exception e)
            {
                var err = PQZStatus.E_INCORRECT_DATA;
                // Same status recovery as the other handlers: a PQZStatus name in the exception
                // message becomes that status, and anything else becomes E_FAIL_SDK.
                var isParsed = Enum.TryParse(e.Message, out err);
                err = isParsed ? err : PQZStatus.E_FAIL_SDK;
                Logger.LogError($"SendOperationRequest failed with following exception: {e}");
                return new ErrorRecord(record.ObjectID, err);
            }
        }
        #endregion

        #region Parameter mapping handlers and helpers

        /// <summary>
        /// Get the path to the configurations folder.
        /// </summary>
        /// <returns>Full path to the configurations folder.</returns>
        private String GetMappingFilesPath()
        {
            // CodeBase is a file URI, so it is turned into a local path before the directory is
            // taken. For an assembly in folder D the result is D\Configurations.
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(JalrinoGateway)).CodeBase).LocalPath),
                CONFIGURATION_FOLDER_NAME);
        }

        /// <summary>
        /// Builds mappings for devices.
        /// </summary>
        private void BuildMappingsForDevice()
        {
            // Both inputs sit under the Configurations folder: Mappings\JalrinoUF2.xml holds the
            // register mapping, and the JalrinoProtoMapping folder holds the archive mappings.
            var mappingFilePath = Path.Combine(GetMappingFilesPath(), MAPPINGS_FOLDER_NAME, MAPPINGS_FILE_NAME);
            var protoMappingFolder = Path.Combine(GetMappingFilesPath(), JALRINO_PROTO_MAPPINGS_FOLDER);
            try
            {
                // FileShare.Read lets other readers open the same file while it is parsed.
                using (var fs = new FileStream(mappingFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var deviceType = DEVICE_TYPE;
                    // Parsing yields the parameter mapping, the optional calculation bases and the
                    // register address ranges, all used for the one device type.
                    ModbusMapping.ParseConfigMapping(fs,
                        out var parametersMapping,
                        out var optionalCalcBase,
                        out var modbusRange);

                    var modbusMap = new ModbusMapping(parametersMapping, optionalCalcBase, deviceType);
                    // GetOrAdd keeps the first value stored, so calling Open again does not
                    // replace the device's mapping or ranges.
                    _deviceMappings.GetOrAdd(deviceType, modbusMap);
                    _deviceRanges.GetOrAdd(deviceType, modbusRange);
                    _jalrinoMappingConfig.Details.Values.Add(new FENROBEX.Data.Common.Values.FENROBEXValue<string>(deviceType, FENROBEXType.STRING));
                }

                // Every file in the folder is tried. A file that does not parse to a mapping, or
                // whose name gives no interval, is skipped. An exception from any file, or a
                // missing folder, ends the whole method through the catch, so later files are not
                // loaded.
                var files = Directory.GetFiles(protoMappingFolder);
                foreach (var file in files)
                {
                    using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var proto = MappingUtils.ParseJalrinoArchiveParameterMapping(fs);
                        if (proto == null)
                        {
                            continue;
                        }
                        // The file name is the part after the last backslash. Its interval comes
                        // from the first of 10Min, 1Min or 2Hour it contains; for example, a name
                        // containing only 2Hour maps to IS2HOUR.
                        var fileNameParts = file.Split('\\');
                        var mappingName = fileNameParts.Last();
                        SyncInterval sync;
                        if (mappingName.Contains("10Min"))
                        {
                            sync = new SyncInterval(IntervalSynchronized.IS10MIN);
                        }
                        else if (mappingName.Contains("1Min"))
                        {
                            sync = new SyncInterval(IntervalSynchronized.IS1MIN);
                        }
                        else if (mappingName.Contains("2Hour"))
                        {
                            sync = new SyncInterval(IntervalSynchronized.IS2HOUR);
                        }
                        else
                        {
                            continue;
                        }
                        var dictMapping = CreateParamMappingDictionary(proto);
                        // A second file for the same interval is merged into the existing
                        // dictionary for that interval instead of replacing it.
                        _jalrinoParameterMappings.AddOrUpdate(sync, 
                            dictMapping, 
                            (key, map) => 
                            {
                                map.AddRange(dictMapping);
                                return map;
                            });
                        // The device type is appended again for each archive file loaded, so
                        // Values gains one entry for the register mapping plus one per archive
                        // file.
                        _jalrinoMappingConfig.Details.Values.Add(new FENROBEX.Data.Common.Values.FENROBEXValue<string>(DEVICE_TYPE, FENROBEXType.STRING));
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so Open continues with whatever was loaded
                // before the failure.
                Logger.LogError($"BuildMappingForDevice failed with following exception: {e}");
            }
        }

        /// <summary>
        /// Create a mapping dictionary.
        /// </summary>
        private static Dictionary<MeasurementParameterBase, JalrinoArchiveParameter> CreateParamMappingDictionary(JalrinoProtoMap mapping)
        {
            // Only entries marked IsMapped are kept. Each is keyed by the measurement parameter
            // built from its standard name as REAL4, and when two entries produce equal parameters
            // the first is kept.
            var dict = new Dictionary<MeasurementParameterBase, JalrinoArchiveParameter>();
            foreach (var modbusEntry in mapping.Parameters)
            {
                if (modbusEntry.IsMapped)
                {
                    var param =
                        MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(modbusEntry.StandardName, FENROBEXType.REAL4);
                    if (!dict.ContainsKey(param))
                    {
                        dict.Add(param, modbusEntry);
                    }
                }
            }

            return dict;
        }
        #endregion

        #region Connection Tryers
        private PQZStatus TryCreateConnection(Guid componentId, ConfigurationParameterAndValueContainer container, out JalrinoConnection connection, out bool connectionExists)
        {
            connection = null;
            connectionExists = false;
            // All ten standard settings must be present with the types asked for. If any is
            // missing, the method returns E_CFG_TRANSACTION_PARAMETER_NOT_FOUND and creates
            // nothing, even when a connection already exists for the component.
            if (container.TryGetConfigurationValue<string>(StandardConfigurationEnum.NETWORK_SERVER_URI, out var ip) &&
                container.TryGetConfigurationValue<uint>(StandardConfigurationEnum.GATEWAY_COM_PORT, out var port) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, out int slaveAddress) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.IGNORE_CERTIFICATE_CHECKS, out bool ignoreSSL) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.IS_SECURE_CONNECTION, out bool isSecure) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.COMMUNICATION_LOG_USERNAME, out string communicationLogUsername) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.GATEWAY_TRANSACTION_ID, out int transactionId) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.COMMUNICATION_LOG_ENABLED, out bool isCommunicationLogEnabled) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.RESPONSE_TIMESTAMP_TIMEZONE_FORMAT_IDENTIFIER, out string responseTimestampTimezoneFormatIdentifier) &&
                container.TryGetConfigurationValue(StandardConfigurationEnum.REPORT_TIMESTAMPS_OFFSET_FORMAT, out bool isTimestempOffsetFormat))
            {
                // A component that already has a connection gets it back at once, so settings
                // changed on the host since that connection was made are not applied.
                if (_componentIdToConnectionMapping.TryGetValue(componentId, out connection))
                {
                    connectionExists = true;
                    return PQZStatus.OK;
                }

                // Everything from the first colon on is removed from the address, so "host:502"
                // becomes "host"; the port always comes from GATEWAY_COM_PORT.
                var ipIndex = ip.IndexOf(':');
                ip = ipIndex != -1 ? ip.Remove(ipIndex) : ip;
                // The mapping lookup result is not checked. Missing address ranges are replaced by
                // an empty list.
                _deviceMappings.TryGetValue(DEVICE_TYPE, out var mapping);
                if (!_deviceRanges.TryGetValue(DEVICE_TYPE, out var ranges))
                {
                    ranges = new List<Tuple<int, int>>();
                }
                // Each custom Modbus setting falls back to a fixed value when absent: start offset
                // 16, minimum number 32, register type true, length in query true, 3000 registers
                // per write and 1 per read.
                if (!container.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_START_OFFSET,
                                                        FENROBEXType.INT4), out int registerAddressingStartOffset))
                {
                    registerAddressingStartOffset = 16;
                }

                if (!container.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_MIN_NUMBER_VALUE,
                                                        FENROBEXType.INT4), out int registerAddressingMinNumberValue))
                {
                    registerAddressingMinNumberValue = 32;
                }

                if (!container.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_TYPE,
                                                        FENROBEXType.BOOL), out bool registerType))
                {
                    registerType = true;
                }

                if (!container.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_USE_LENNGTH_IN_QUERY,
                                                        FENROBEXType.BOOL), out bool useLengthInQuery))
                {
                    useLengthInQuery = true;
                }

                if (!container.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_WRITE,
                                                        FENROBEXType.UINT2), out ushort amountOfRegistersPerWrite))
                {
                    amountOfRegistersPerWrite = 3000;
                }

                if (!container.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_READ,
                                                        FENROBEXType.UINT2), out ushort amountOfRegistersPerRead))
                {
                    amountOfRegistersPerRead = 1;
                }

                // An identifier that does not name a TimeParseTypeEnum member becomes Unknown.
                if (!Enum.TryParse(responseTimestampTimezoneFormatIdentifier, out TimeParseTypeEnum timestampFormat))
                {
                    timestampFormat = TimeParseTypeEnum.Unknown;
                }

                // When REPORT_TIMESTAMPS_OFFSET_FORMAT is false the connection is told to use UTC
                // always; when it is true, it is not.
                bool isAlwaysUTC = !isTimestempOffsetFormat;

                // ToDictionary copies the outer map of archive mappings, so intervals added after
                // this point are not seen by this connection. The per-interval dictionaries
                // themselves are shared with the gateway. The connection also gets the host's
                // binary delegate as stored by Initialize.
                connection = new JalrinoConnection(
                            ip,
                            (int)port,
                            amountOfRegistersPerWrite,
                            amountOfRegistersPerRead,
                            slaveAddress,
                            mapping,
                            _jalrinoParameterMappings.ToDictionary(kv => kv.Key, kv => kv.Value),
                            _hostBinaryRequestDelegate,
                            ignoreSSL,
                            registerAddressingStartOffset,
                            registerAddressingMinNumberValue,
                            registerType,
                            useLengthInQuery,
                            communicationLogUsername,
                            transactionId,
                            ranges,
                            isCommunicationLogEnabled,
                            isAlwaysUTC)
                {
                    ConnectionId = Guid.NewGuid()
                };
                // Connections always get the system logger, whatever the environment chose for the
                // gateway's own logger.
                connection.Logger = new SystemLogger<JalrinoConnection>("Jalrino connection");
                return PQZStatus.OK;
            }
            return PQZStatus.E_CFG_TRANSACTION_PARAMETER_NOT_FOUND;
        }

        private PQZStatus TryGetConfiguration(Guid componentId, ConfigurationParameterAndValueContainer container)
        {
            // The host's reply is read as a FENROBEXResponse, and only its first record is
            // examined.
            var response = (FENROBEXResponse)PQZBinaryReader.ReadMessage(RequestConfigurationFromServer(componentId));
            if (response.GetRecord(0) is ErrorRecord errRecord)
            {
                return errRecord.Status;
            }
            // Any first record that is not an error is treated as an InstantConfigurationRecord,
            // and its values are appended to the caller's container.
            var conRecord = response.GetRecord(0) as InstantConfigurationRecord;
            container.AddRange(conRecord.Configuration);
            return PQZStatus.OK;
        }

        /// <summary>
        /// Send request for configuration from the server.
        /// </summary>
        /// <param name="componentId">The component to request the configuration for.</param>
        /// <returns>Server response.</returns>
        private byte[] RequestConfigurationFromServer(Guid componentId)
        {
            // A synchronous round trip through the host's binary delegate; the request is encoded
            // with the same binary writer used for device replies.
            var configurationRequestBytes = PQZBinaryWriter.WriteMessage(BuildDeviceConfigurationRequest(componentId));
            return _hostBinaryRequestDelegate(configurationRequestBytes);
        }

        /// <summary>
        /// Build a get instant configuration request.
        /// </summary>
        /// <returns>A request message</returns>
        private static FENROBEXRequest BuildDeviceConfigurationRequest(Guid componentID)
        {
            // Asks for exactly the ten standard and six custom settings that TryCreateConnection
            // reads. A setting used there must also be requested here, or it will be missing from
            // the reply.
            var configs = new GetInstantConfigurationRecord(componentID);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.NETWORK_SERVER_URI]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.GATEWAY_COM_PORT]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.IGNORE_CERTIFICATE_CHECKS]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.IS_SECURE_CONNECTION]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.GATEWAY_TRANSACTION_ID]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.COMMUNICATION_LOG_USERNAME]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.COMMUNICATION_LOG_ENABLED]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.RESPONSE_TIMESTAMP_TIMEZONE_FORMAT_IDENTIFIER]);
            configs.RequestedParameters.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.REPORT_TIMESTAMPS_OFFSET_FORMAT]);
            configs.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_READ, FENROBEXType.UINT2));
            configs.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_AMOUNT_OF_REGISTERS_PER_WRITE, FENROBEXType.UINT2));
            configs.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_START_OFFSET, FENROBEXType.INT4));
            configs.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_ADDRESSING_MIN_NUMBER_VALUE, FENROBEXType.INT4));
            configs.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_REGISTER_TYPE, FENROBEXType.BOOL));
            configs.RequestedParameters.Add(new CustomConfiguration(CustomConfigurationEnum.MODBUS_USE_LENNGTH_IN_QUERY, FENROBEXType.BOOL));
            // The request gets a new id of its own; the second id is Guid.Empty.
            var request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(configs);
            return request;
        }

        /// <summary>
        /// Get a custom configuration for the Jalrino parameter mapping.
        /// </summary>
        /// <returns>Custom configuration for the Jalrino parameter mapping.</returns>
        private static CustomConfiguration GetJalrinoMappingConfig()
        {
            // Describes the Modbus gateway mapping codes setting. Its Values list starts empty and
            // is filled by BuildMappingsForDevice.
            var details = new ConfigurationParameterDetails
            {
                IsDeviceParameter = false,
                Description = "Modbus gateway map",
                IsAdminCanEdit = false,
                IsValuesExtendable = false,
                Values = new List<FENROBEX.Data.Common.Values.BaseValue>()
            };
            return new CustomConfiguration("MODBUS_GATEWAY_MAPPING_CODES", FENROBEXType.STRING, details);
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Only records that disposal happened; repeated calls do nothing further.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Calls the disposing overload and then suppresses finalization for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
