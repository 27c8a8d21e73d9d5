/*
 * Implements a System.AddIn gateway that links a host to PMU devices. Initialize stores the host's
 * request callbacks and builds an Autofac service provider from a JSON file named after the
 * environment, and Open only succeeds after that. OpenConnection fetches a component's device
 * configuration from the host over the synchronous binary callback, creates or reuses a
 * PdcConnection for that component, reports the fetching status back to the host, and starts the
 * connection and its database concentrator. Three concurrent maps link component IDs, connection
 * IDs and connections, and a plain dictionary keeps the last status reported per component so
 * repeats are not sent. Binary or XML requests are decoded into records, dispatched by record type
 * to handler methods, and the resulting records are encoded back in the same format.
 */
using Autofac;
using Autofac.Configuration;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using FENROBEX.AddOn.Views;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PDC.Concentrators;
using FENROBEX.PDC.Contracts;
using FENROBEX.PDC.Extensions;
using FENROBEX.PDC.Gateway.Connection;
using FENROBEX.PDC.Models;
using FENROBEX.Translator;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using PQZValues = FENROBEX.Data.Common.Values;
using ParameterOfUnit = FENROBEX.Data.Measurements.ParameterOfUnit;

using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.PDC.Gateway
{
    /// <summary>
    /// Add-in metadata read by the System.AddIn pipeline. The qualification entries are name/value
    /// pairs the host can query: the app domain to isolate the add-in in, an add-on code, a display
    /// name and a licence flag whose value matches IsLicenseRequired.
    /// </summary>
    [AddIn("PDC.Gateway", Version = "1.0.1.2")]
    [QualificationData("Isolation", "PmuGatewayAppDomain")]
    [QualificationData("AddOnCode", "PMU")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("DisplayName", "PMU Gateway")]
    public class PdcGateway : IGateway, IDisposable
    {
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        /// <summary>
        /// Synchronous binary channel to the host. This class uses it for configuration lookups,
        /// status reports and stored-parameter queries, and hands it to each new connection as
        /// HostBinaryCallback.
        /// </summary>
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;
        /// <summary>
        /// Resolved from the container in Initialize and null until then, so the methods that log
        /// without a null check depend on Initialize having succeeded.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Chooses which Configurations\&lt;environment&gt;.autofac.json file BuildServiceContainer
        /// loads; fixed in the constructor.
        /// </summary>
        private readonly string _environment;
        /// <summary>
        /// Keyed by component ID, holding at most one connection per component; TryCreateConnection
        /// returns the entry here instead of building a second connection.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, PdcConnection> _connectionsMap;
        /// <summary>
        /// Keyed by connection ID; this is the lookup used by RequestDevice, RequestDeviceAsync,
        /// CloseConnection and Close.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, PdcConnection> _connectionIdMap;
        /// <summary>
        /// Reverse link from connection ID to component ID, so CloseConnection can find and remove
        /// the matching entry in _connectionsMap.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Guid> _connectionToComponentMap;
        /// <summary>
        /// Dispatch table used by HandleRequestResponse; a record type with no entry here gets an
        /// UnexpectedError record instead of a result.
        /// </summary>
        private readonly Dictionary<RecordType, Func<FENROBEXRecordBase, PdcConnection, FENROBEXRecordBase>> _requestHandlers;
        /// <summary>
        /// Attached to a status report only when the reported status is
        /// FetchingDataStatusEnum.Error.
        /// </summary>
        private const string DISCONNECTION_MESSAGE = "Device is not connected!";
        /// <summary>
        /// Last fetching status sent to the host per component, consulted by SetConnectionStatus to
        /// drop repeats; unlike the maps above it is a plain Dictionary.
        /// </summary>
        private Dictionary<Guid, FetchingDataStatusEnum> _compIDToConnectionStatusMap;

        #region Constructors 

        /// <summary>
        /// Passes "production", which still loses to a non-empty PDC_ENV variable.
        /// </summary>
        public PdcGateway() : this("production")
        {

        }

        /// <summary>
        /// The environment is resolved in this order: a non-empty PDC_ENV variable, then env, then
        /// "development" when env is null. For example, with PDC_ENV unset and env "staging", the
        /// container later reads Configurations\staging.autofac.json.
        /// </summary>
        public PdcGateway(string env)
        {
            // Try to get environment from variable.
            string environment = Environment.GetEnvironmentVariable("PDC_ENV");

            if (!string.IsNullOrEmpty(environment))
            {
                _environment = environment;
            }
            else
            {
                // An empty or whitespace env passes through unchanged, and Initialize then returns
                // early, leaving the gateway uninitialized.
                _environment = env ?? "development";
            }

            _connectionsMap = new ConcurrentDictionary<Guid, PdcConnection>();
            _connectionIdMap = new ConcurrentDictionary<Guid, PdcConnection>();
            _connectionToComponentMap = new ConcurrentDictionary<Guid, Guid>();
            _compIDToConnectionStatusMap = new Dictionary<Guid, FetchingDataStatusEnum>();
            // Each handler receives the record and the connection, which is null for host-level
            // Request calls, and returns the record to put in the response.
            _requestHandlers = new Dictionary<RecordType, Func<FENROBEXRecordBase, PdcConnection, FENROBEXRecordBase>>
            {
                { RecordType.GetInstantData, GetInstantData },
                { RecordType.SetInstantConfiguration, SetInstantConfiguration },
                { RecordType.GetInstantConfiguration, GetInstantConfiguration },
                { RecordType.OperationRequest, SendOperationRequest }
            };

            // Stays false until Initialize completes without an exception; Open and OpenConnection
            // refuse to work while it is false.
            IsInitialized = false;
        }

        #endregion Constructors 

        #region Properties

        /// <summary>
        /// Built by Initialize and disposed by Dispose; TryCreateConnection resolves concentrators,
        /// parsers and the logger from it.
        /// </summary>
        public IServiceProvider ServiceProvider { get; private set; }

        public string Status
        {
            // Always an empty string, whatever the state of the gateway or its connections.
            get { return String.Empty; }
        }

        public bool IsLicenseRequired
        {
            get { return false; }
        }

        /// <summary>
        /// Set only by Initialize, to true on success and false when initialization throws.
        /// </summary>
        public bool IsInitialized { get; private set; }
        #endregion Properties

        #region Public methods

        /// <summary>
        /// Closes every connection registered by ID. The result is success only if each close
        /// succeeded; otherwise it is the status of the last failed close.
        /// </summary>
        public IOperationStatus Close()
        {
            IOperationStatus overallStaus = OperationStatus.SuccessfullStatus;
            // CloseConnection removes each key while this loop runs; ConcurrentDictionary allows
            // modification during enumeration, so the loop is not interrupted.
            foreach (Guid connectionId in _connectionIdMap.Keys)
            {
                IOperationStatus status = CloseConnection(connectionId);
                if (status != OperationStatus.SuccessfullStatus)
                {
                    overallStaus = status;
                }
            }

            return overallStaus;
        }

        /// <summary>
        /// Removes the connection from the ID, component and status maps, then stops it. An unknown
        /// ID returns Failure without touching the other maps; any exception is logged and turned
        /// into a Failure status.
        /// </summary>
        public IOperationStatus CloseConnection(Guid connectionID)
        {
            try
            {
                PdcConnection connection;
                if (!_connectionIdMap.TryRemove(connectionID, out connection))
                {
                    return new OperationStatus(StatusCode.Failure, $"Connection not found.");
                }
                Guid componentId;
                // The component ID comes from the reverse map, and removing the component entry
                // next means a later OpenConnection for the same component builds a new
                // connection.
                _connectionToComponentMap.TryRemove(connectionID, out componentId);
                _connectionsMap.TryRemove(componentId, out connection);

                // Forgetting the last reported status makes the next OpenConnection for this
                // component report Receiving again even if that was the last value sent.
                _compIDToConnectionStatusMap.Remove(connection.ComponentId);

                // Stopped only after removal from the maps, so lookups that start after this point
                // no longer find it.
                connection.Stop();
                _logger.LogInfo($"Successfully stopped and removed connection with Id {connectionID}.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                _logger.LogInfo($"Failed to stop and remove connection with Id {connectionID}.\n{e.Message}");
                return new OperationStatus(StatusCode.Failure, $"Failed to stop and remove connection with Id {connectionID}.");
            }
        }

        /// <summary>
        /// Stores the four host callbacks, builds the service container and resolves the logger,
        /// and only then marks the gateway initialized. A blank environment returns silently with
        /// IsInitialized still false. Any exception is written to the Windows event log if no
        /// logger exists yet, or to the logger otherwise, and leaves IsInitialized false.
        /// </summary>
        public void Initialize(string configuration,
                                Action<byte[], Action<byte[]>> binaryAsyncRequest,
                                Action<string, Action<string>> xmlAsyncRequest,
                                Func<byte[], byte[]> binaryRequest,
                                Func<string, string> xmlRequest)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_environment))
                {
                    return;
                }

                _binaryAsyncRequest = binaryAsyncRequest;
                _xmlAsyncRequest = xmlAsyncRequest;
                _binaryRequest = binaryRequest;
                _xmlRequest = xmlRequest;

                // Reads the environment's Autofac JSON file; a missing or malformed file throws
                // here and is handled by the catch below.
                ServiceProvider = BuildServiceContainer();
                _logger = ServiceProvider.GetService<ILogger>();
                IsInitialized = true;
            }
            catch (Exception e)
            {
                if (_logger == null)
                {
                    EventLog.WriteEntry("PdcGateway", e.ToString());
                }
                else
                {
                    _logger.LogError(e.Message);
                }
                IsInitialized = false;
            }
        }

        /// <summary>
        /// Only checks that Initialize succeeded; it opens no device connections, which
        /// OpenConnection does per component.
        /// </summary>
        public IOperationStatus Open()
        {
            try
            {
                if (!IsInitialized)
                {
                    return new OperationStatus(StatusCode.Failure, "Gateway not initialized.");
                }
                _logger.LogInfo($"Successfully opened PDC gateway.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                _logger?.LogError("Failed to open PDC gateway with the following error: " + e.Message);
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <summary>
        /// Opens, or reuses, the device connection for one component. The sequence is: fetch the
        /// configuration from the host, create or reuse a connection, report the status, attach the
        /// callbacks to a new connection, register it under its connection ID, then start it. On
        /// every failure path connectionID stays Guid.Empty.
        /// </summary>
        public IOperationStatus OpenConnection(Guid componentID,
                                                Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback,
                                                Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback,
                                                Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback,
                                                Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback,
                                                out Guid connectionID)
        {
            connectionID = Guid.Empty;

            try
            {
                if (!IsInitialized)
                {
                    return new OperationStatus(StatusCode.Failure, "Gateway is not initialized.");
                }
                PdcConnection connection;

                ConfigurationParameterAndValueContainer cpvContainer = new ConfigurationParameterAndValueContainer();
                // Asks the host for this component's configuration. If the host answers that
                // another thread is operating on the server, one retry follows after 5 ms and its
                // result is final. A failed first call adds nothing to cpvContainer, so the retry
                // does not duplicate entries.
                PQZStatus status = TryGetConfiguration(componentID, cpvContainer);


                if (status == PQZStatus.OtherThreadIsOperationOnServer)
                {
                    Thread.Sleep(5);
                    status = TryGetConfiguration(componentID, cpvContainer);
                }

                if (status != PQZStatus.OK)
                {
                    _logger.LogError($"Failed to get configurations for component {componentID}.");
                    // The status enum's description becomes the failure message returned to the
                    // caller.
                    return new OperationStatus(StatusCode.Failure, EnumHelper.Description(status));
                }

                bool connectionExists;
                // Returns the existing connection for the component with connectionExists true, or
                // builds, initializes and connects a new one that is not yet stored in any map.
                status = TryCreateConnection(componentID, cpvContainer, out connection, out connectionExists);
                if (status != PQZStatus.OK)
                {
                    // A failed connection is reported to the host as DataFetchingDenied with an
                    // idle file fetcher, unless that status was already the last one sent for this
                    // component.
                    SetConnectionStatus(componentID, connectionID, FetchingDataStatusEnum.DataFetchingDenied, FileFetcherStatusEnum.Idle);
                    _logger.LogError($"Failed to open connection for component {componentID}.");
                    return new OperationStatus(StatusCode.Failure, EnumHelper.Description(status));
                }
                // Sent only when it differs from the last status reported for this component, so
                // reopening an already receiving component sends nothing.
                SetConnectionStatus(componentID, connectionID, FetchingDataStatusEnum.Receiving, FileFetcherStatusEnum.Processing);

                // Callbacks are attached only to a newly built connection; a reused connection
                // keeps the callbacks given by the OpenConnection call that created it.
                if (!connectionExists)
                {
                    connection.BinaryCallback = binaryCallback;
                    connection.BinaryBurstCallback = binaryBurstCallback;
                    connection.XmlCallback = xmlCallback;
                    connection.XmlBurstCallback = xmlBurstCallback;
                    connection.HostBinaryCallback = _binaryRequest;
                    // Registers the new connection under its component, which is how later
                    // TryCreateConnection calls find and reuse it.
                    _connectionsMap.TryAdd(componentID, connection);
                }

                connectionID = connection.ConnectionId;
                // For a reused connection this writes the same connection ID again, so reopening a
                // component returns the same connectionID each time.
                _connectionIdMap.AddOrUpdate(connectionID, connection, (id, con) => connection);
                // GetOrAdd keeps the first component recorded for this connection ID.
                _connectionToComponentMap.GetOrAdd(connectionID, componentID);

                // Start and the database concentrator start are called on every open, including
                // when the connection was reused.
                connection.Start();
                connection.TryStartDatabaseConcentrator(componentID);

                _logger.LogInfo($"Successfully opened connection for component {componentID}.");
                return new OperationStatus(StatusCode.Success, "Connection opened successfully.");
            }
            catch (Exception e)
            {
                _logger.LogError($"Failed to create connection with Id {connectionID} with the following error:\n{e.Message}");
                return new OperationStatus(StatusCode.Failure, $"Failed to create connection with Id {connectionID}.");
            }
        }

        /// <summary>
        /// Handles a host-level XML request with no device connection. Handlers that need a
        /// connection answer with DeviceUnreachable or the missing-configuration error record, and
        /// the response is written back as XML.
        /// </summary>
        public string Request(string request)
        {
            FENROBEXRequest fenrobexRequest = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
            return PQZxmlWriter.WriteMessage(HandleRequestResponse(fenrobexRequest, null), false);
        }

        /// <summary>
        /// Binary counterpart of the XML Request overload, likewise run with no connection.
        /// </summary>
        public byte[] Request(byte[] request)
        {
            FENROBEXRequest fenrobexRequest = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
            return PQZBinaryWriter.WriteMessage(HandleRequestResponse(fenrobexRequest, null));
        }

        /// <summary>
        /// Runs a binary request against one open connection: look it up by ID, decode the request,
        /// dispatch its records and encode the response. An unknown ID or any exception returns
        /// Failure and leaves response null.
        /// </summary>
        public IOperationStatus RequestDevice(Guid connectionID, Guid requestID, byte[] request, out byte[] response)
        {
            response = null;
            try
            {
                PdcConnection connection;
                if (!_connectionIdMap.TryGetValue(connectionID, out connection))
                {
                    _logger.LogError($"Failed to get connection with ID {connectionID}.");
                    return new OperationStatus(StatusCode.Failure, $"Failed to get connection with ID {connectionID}.");
                }

                FENROBEXRequest pqzRequest = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
                FENROBEXResponse pqzResponse = HandleRequestResponse(pqzRequest, connection);
                response = PQZBinaryWriter.WriteMessage(pqzResponse);

                _logger.LogInfo($"Successfully returned connection object with ID {connectionID}.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                _logger.LogError($"Failed to retrieve connection with ID {connectionID} with the following error:\n{e.Message}.");
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <summary>
        /// XML counterpart of the binary RequestDevice, with the same lookup, dispatch and failure
        /// rules.
        /// </summary>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {
            response = null;
            try
            {
                PdcConnection connection;
                if (!_connectionIdMap.TryGetValue(ConnectionID, out connection))
                {
                    _logger.LogError($"Failed to get connection with ID {ConnectionID}.");
                    return new OperationStatus(StatusCode.Failure, $"Failed to get connection with ID {ConnectionID}.");
                }

                FENROBEXRequest pqzRequest = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
                FENROBEXResponse pqzResponse = HandleRequestResponse(pqzRequest, connection);
                response = PQZxmlWriter.WriteMessage(pqzResponse, false);

                _logger.LogInfo($"Successfully returned connection object with ID {ConnectionID}.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                _logger.LogError($"Failed to retrieve connection with ID {ConnectionID} with the following error:\n{e.Message}.");
                return new OperationStatus(StatusCode.Failure, e.Message);
            }
        }

        /// <summary>
        /// Returns success at once and runs the request on a task pool thread. The real status and
        /// response reach the host through the connection's BinaryCallback, tagged with requestID.
        /// If the connection is closed before the task finishes, no callback is made.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            Task.Factory.StartNew(() =>
            {
                byte[] response;
                IOperationStatus status = RequestDevice(connectionID, requestID, request, out response);
                PdcConnection connection;
                if (_connectionIdMap.TryGetValue(connectionID, out connection))
                {
                    connection.BinaryCallback?.Invoke(connectionID, requestID, response, status, null);
                }
                return status;
            }).ConfigureAwait(false);

            return OperationStatus.SuccessfullStatus;
        }

        /// <summary>
        /// XML counterpart of the binary RequestDeviceAsync; the result is delivered through the
        /// connection's XmlCallback.
        /// </summary>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, string request)
        {
            Task.Factory.StartNew(() =>
            {
                string response;
                IOperationStatus status = RequestDevice(connectionID, requestID, request, out response);
                PdcConnection connection;
                if (_connectionIdMap.TryGetValue(connectionID, out connection))
                {
                    connection.XmlCallback?.Invoke(connectionID, requestID, response, status, null);
                }
                return status;
            }).ConfigureAwait(false);

            return OperationStatus.SuccessfullStatus;
        }

        /// <summary>
        /// Re-enables real-time commands on each connection in the component map. The first
        /// exception stops the loop and returns Failure, and connections already handled stay
        /// enabled.
        /// </summary>
        public IOperationStatus Resume()
        {
            try
            {
                foreach (PdcConnection connection in _connectionsMap.Values)
                {
                    connection.EnableRealTimeCommand();

                }
                _logger.LogInfo($"Successfully resumed all gateway connections.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                _logger.LogError("Failed to resume all gateway connections.\n" + e.Message);
                return new OperationStatus(StatusCode.Failure, "Failed to resume all gateway connections.");
            }
        }

        /// <summary>
        /// Disables real-time commands on each connection in the component map. The first exception
        /// ends the loop, leaving earlier connections disabled and later ones untouched.
        /// </summary>
        public IOperationStatus Suspend()
        {
            try
            {
                foreach (PdcConnection connection in _connectionsMap.Values)
                {
                    connection.DisableRealTimeCommand();

                }
                _logger.LogInfo($"Successfully suspended all gateway connections.");
                return OperationStatus.SuccessfullStatus;
            }
            catch (Exception e)
            {
                _logger.LogError("Failed to suspend all gateway connections.\n" + e.Message);
                return new OperationStatus(StatusCode.Failure, "Failed to suspend all gateway connections.");
            }
        }

        #endregion Public methods

        #region Handlers

        /// <summary>
        /// Passes each record of the request to its handler and collects the results in a FENROBEXResponse.
        /// Records without a handler produce an error record.
        /// </summary>
        private FENROBEXResponse HandleRequestResponse(FENROBEXRequest request, PdcConnection connection)
        {
            // The response carries the request's ID, so the caller can match the response to its
            // request.
            FENROBEXResponse response = new FENROBEXResponse(request.ID);
            List<FENROBEXRecordBase> records = request.GetRecords();
            // Exactly one output record is added per input record, in the same order, so result i
            // answers record i.
            for (int i = 0; i < records.Count; i++)
            {
                FENROBEXRecordBase record = records[i];

                Func<FENROBEXRecordBase, PdcConnection, FENROBEXRecordBase> handler;
                if (_requestHandlers.TryGetValue(record.RecordType, out handler))
                {
                    response.AddRecord(handler(record, connection));
                }
                else
                {
                    response.AddRecord(new ErrorRecord(record.ObjectID, PQZStatus.UnexpectedError));
                }
            }
            return response;

        }


        #endregion Handlers


        /// <summary>
        /// Fetches current values for the requested measurement parameters from the connection. A
        /// non-OK status from the connection becomes an error record carrying that status. A record
        /// of the wrong type yields InvalidPacket, and any exception is logged and answered with an
        /// OutOfMemory status record.
        /// </summary>
        private FENROBEXRecordBase GetInstantData(FENROBEXRecordBase record, PdcConnection connection)
        {
            try
            {
                GetInstantDataRecord iDRecord = record as GetInstantDataRecord;
                if (iDRecord != null)
                {


                    Tuple<PQZStatus, Dictionary<MeasurementParameterBase, PQZValues.BaseValue>> valuesTuple = connection.GetParametersValues(iDRecord.Parameters);

                    if (valuesTuple.Item1 != PQZStatus.OK)
                    {
                        return new ErrorRecord(record.ObjectID, valuesTuple.Item1);
                    }

                    MeasurementParameterAndValueContainer parameterValueContainer = new MeasurementParameterAndValueContainer();

                    // A null value dictionary with an OK status yields an empty data record rather
                    // than an error.
                    if (valuesTuple.Item2 != null)
                    {
                        foreach (var pAndV in valuesTuple.Item2)
                        {
                            // Each value is stored with an OK status and null for the last two
                            // arguments, whatever the connection reported per parameter.
                            parameterValueContainer.Add(pAndV.Key, pAndV.Value, PQZStatus.OK, null, null);
                        }
                    }



                    InstantDataRecord iDataRecord = new InstantDataRecord(iDRecord.ObjectID, parameterValueContainer);

                    return iDataRecord;
                }
                return new ErrorRecord(record.ObjectID, PQZStatus.InvalidPacket);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                return new ErrorRecord(record.ObjectID, PQZStatus.OutOfMemory);
            }
        }

        /// <summary>
        /// Writes configuration values through the connection and returns the per-parameter results
        /// it gives back. The connection is checked before the record type, so a null connection
        /// yields DeviceUnreachable even for a record of the wrong type.
        /// </summary>
        private FENROBEXRecordBase SetInstantConfiguration(FENROBEXRecordBase record, PdcConnection connection)
        {
            SetInstantConfigurationRecord cfgRecord = record as SetInstantConfigurationRecord;
            if (connection == null)
            {
                return new ErrorRecord(record.ObjectID, PQZStatus.DeviceUnreachable);
            }
            if (cfgRecord != null)
            {
                ConfigurationParameterAndValueContainer cpvContainer = cfgRecord.ConfigurationParameters;

                ConfigurationParameterAndValueContainer setStatus = connection.SetConfigurationsValues(cpvContainer);
                return new InstantConfigurationRecord(cfgRecord.ObjectID, setStatus);
            }
            return new ErrorRecord(record.ObjectID, PQZStatus.InvalidPacket);
        }

        /// <summary>
        /// Reads the requested configuration parameters from the connection. A null connection
        /// yields DeviceUnreachable, checked first. A wrong record type yields InvalidRecordType
        /// here, while SetInstantConfiguration uses InvalidPacket for the same case.
        /// </summary>
        private FENROBEXRecordBase GetInstantConfiguration(FENROBEXRecordBase record, PdcConnection connection)
        {
            GetInstantConfigurationRecord iCfgRecord = record as GetInstantConfigurationRecord;
            if (connection == null)
            {
                return new ErrorRecord(record.ObjectID, PQZStatus.DeviceUnreachable);
            }
            if (iCfgRecord != null)
            {
                HashSet<ConfigurationParameterBase> requestedParameters = iCfgRecord.RequestedParameters;
                ConfigurationParameterAndValueContainer configResults = connection.GetConfigurationsValues(requestedParameters);
                InstantConfigurationRecord cfgRecord = new InstantConfigurationRecord(iCfgRecord.ObjectID, configResults);
                return cfgRecord;
            }
            return new ErrorRecord(record.ObjectID, PQZStatus.InvalidRecordType);

        }

        /// <summary>
        /// Dispatches an operation request by its OperationType. Most cases need a connection, a
        /// non-empty OperationConfiguration, or both. When these are missing they return the shared
        /// missing-configuration error with an empty ObjectID rather than the record's own ID.
        /// </summary>
        private FENROBEXRecordBase SendOperationRequest(FENROBEXRecordBase record, PdcConnection connection)
        {
            OperationRequestRecord operationRecord = record as OperationRequestRecord;
            ConfigurationParameterAndValueContainer cpvContainer;
            PQZStatus operationStatus;
            bool connectionExists;
            OperationType operationType = operationRecord.OperationType;
            switch (operationType)
            {
                // Creates no connection. It only reads back, from the existing connection, the
                // current values of every parameter named in the operation's configuration.
                case OperationType.Connect:

                    cpvContainer = new ConfigurationParameterAndValueContainer();
                    if (!operationRecord.IsNullOrEmpty && connection != null)
                    {
                        cpvContainer = new ConfigurationParameterAndValueContainer();
                        cpvContainer.AddRange(connection.GetConfigurationsValues(operationRecord.OperationConfiguration.GetAllConfigurationsParameter()));
                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, cpvContainer);
                    }
                    return GetMissingConfigErrorRecord();

                // Returns the four parameters TryCreateConnection requires, with starting values:
                // an empty address, data format 1, coordinate format 2 and data rate 1.
                case OperationType.GetCustomMappingTemplate:
                    ConfigurationParameterAndValueContainer templateContainer = new ConfigurationParameterAndValueContainer();
                    templateContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.DeviceAddresses, new PQZValues.FENROBEXValue<string>(string.Empty, FENROBEXType.VARCHAR)));
                    templateContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.DevicePMUDataFormat, new PQZValues.FENROBEXValue<byte>(1, FENROBEXType.UINT1)));
                    templateContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.DevicePMUCoordinateFormat, new PQZValues.FENROBEXValue<byte>(2, FENROBEXType.UINT1)));
                    templateContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.DevicePMUDataRateForPublishedOutputData, new PQZValues.FENROBEXValue<ushort>(1, FENROBEXType.UINT2)));
                    cpvContainer = templateContainer;
                    return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, cpvContainer);

                // With a configuration, a temporary connection is built under Guid.Empty. Its
                // partner unit ID, label and ID code are read, then it is disconnected, and the
                // disconnect status is returned with those values.
                case OperationType.OperationRequestTest:
                    // Create another connection
                    if (!operationRecord.IsNullOrEmpty)
                    {
                        PdcConnection testConnection;
                        // The connection created here is not added to any gateway map; it exists
                        // only for this test.
                        operationStatus = TryCreateConnection(Guid.Empty, operationRecord.OperationConfiguration, out testConnection, out connectionExists);
                        if (operationStatus != PQZStatus.OK)
                        {
                            return GetMissingConfigErrorRecord();
                        }

                        cpvContainer = testConnection.GetConfigurationsValues(new PQZValues.ListValuesContainer<ConfigurationParameterBase>(){
                            new StandardConfiguration(StandardConfigurationEnum.DevicePartnerUnitID, FENROBEXType.WORD),
                            new StandardConfiguration(StandardConfigurationEnum.DevicePartnerUnitLabel, FENROBEXType.WORD),
                            new StandardConfiguration(StandardConfigurationEnum.DevicePartnerUnitIDCode, FENROBEXType.WORD)});


                        operationStatus = testConnection.Disconnect();

                        return new OperationResponseRecord(Guid.Empty, operationRecord.OperationType, operationStatus, cpvContainer);
                    }


                    // Without a configuration, the same three partner unit values are read from
                    // the current connection instead. If there is neither a configuration nor a
                    // connection, the result is FileOrInternalParameterNotFound.
                    if (connection != null)
                    {
                        cpvContainer = connection.GetConfigurationsValues(new PQZValues.ListValuesContainer<ConfigurationParameterBase>(){
                            new StandardConfiguration(StandardConfigurationEnum.DevicePartnerUnitID, FENROBEXType.WORD),
                            new StandardConfiguration(StandardConfigurationEnum.DevicePartnerUnitLabel, FENROBEXType.WORD),
                            new StandardConfiguration(StandardConfigurationEnum.DevicePartnerUnitIDCode, FENROBEXType.WORD)});

                        return new OperationResponseRecord(Guid.Empty, operationRecord.OperationType, PQZStatus.OK, cpvContainer);
                    }
                    return new ErrorRecord(Guid.Empty, PQZStatus.FileOrInternalParameterNotFound);


                // Needs a live connection. Supported parameters are split into standard ones,
                // returned as their string forms in ParameterList, and custom ones, serialized to
                // XML in CustomParameterList.
                case OperationType.GetSupportedParameters:
                    if (connection != null && connection.IsConnected)
                    {
                        IEnumerable<MeasurementParameterBase> parameters = connection.GetSupportedParameters();
                        List<string> stadardParametersList =
                            parameters.Where(p => p is StandardMeasurementParameter)
                            .Select(p => p.ToString())
                            .ToList();

                        List<CustomMeasurementParameter> customParametersList =
                            parameters.Where(p => p is CustomMeasurementParameter)
                            .Select(p =>
                            {
                                CustomMeasurementParameter customParam = p as CustomMeasurementParameter;
                                // Each custom parameter's SyncInterval is set to real-time before
                                // serialization, so the XML always reports a real-time interval.
                                customParam.SyncInterval = new SyncInterval(IntervalSynchronized.INTER_RealTime);
                                return customParam;
                            })
                            .ToList();

                        cpvContainer = new ConfigurationParameterAndValueContainer();
                        string customParamStr = PQZxmlWriter.WriteCustomMeasurmentsParameters(customParametersList, true);


                        cpvContainer.AddParamWithValue(StandardConfigurationEnum.ParameterList, new PQZValues.ListValuesContainer<string>(stadardParametersList));
                        cpvContainer.AddParamWithValue(StandardConfigurationEnum.CustomParameterList, customParamStr);

                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, cpvContainer);
                    }
                    return GetMissingConfigErrorRecord();

                // Needs a live connection. If the connection's lazy custom mapping has been
                // created, its text is returned. Otherwise the supported parameter names are
                // returned under UnitParameterList instead.
                case OperationType.GetCustomMapping:
                    if (connection != null && connection.IsConnected)
                    {
                        cpvContainer = new ConfigurationParameterAndValueContainer();
                        if (connection.CustomMappings.IsValueCreated)
                        {
                            string strCustomMappings = connection.GetCustomMapping();
                            cpvContainer.AddParamWithValue(StandardConfigurationEnum.ClientCustomMappings, strCustomMappings);

                        }
                        else
                        {
                            IEnumerable<MeasurementParameterBase> parameters = connection.GetSupportedParameters();
                            cpvContainer.AddParamWithValue(StandardConfigurationEnum.UnitParameterList, parameters.Select(p => p.ToString()).ToList());

                        }

                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, cpvContainer);
                    }
                    return GetMissingConfigErrorRecord();

                // Merges the unit's current parameters with the list stored on the host for this
                // component. Union drops entries that ParameterOfUnit's equality treats as
                // duplicates. A null ObjectID or no stored list means only the current parameters
                // are written.
                case OperationType.GetParametersOfUnit:
                    if (connection != null && connection.IsConnected)
                    {
                        cpvContainer = new ConfigurationParameterAndValueContainer();

                        IEnumerable<ParameterOfUnit.ParameterOfUnit> parameters = connection.GetParametersOfUnit();
                        List<ParameterOfUnit.ParameterOfUnit> oldParameters = GetOldParametersOfUnit(operationRecord.ObjectID) ?? new List<ParameterOfUnit.ParameterOfUnit>();

                        string paramStr = ParameterOfUnit.ParameterOfUnitUtils.WriteParammeterOfUnits(parameters.Union(oldParameters));


                        cpvContainer.AddParamWithValue(StandardConfigurationEnum.UnitParameterList, paramStr);

                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, cpvContainer);
                    }
                    return GetMissingConfigErrorRecord();

                // Reads the DeviceAutoPublishData flag. If the flag is absent, the reply is
                // AlgorithmOperationFailed and no status is reported. Otherwise acquisition is
                // switched on or off, and Receiving or DataFetchingDenied is reported to the host
                // whatever status the switch returned.
                case OperationType.StartRealTimeConnection:

                    if (connection != null && !operationRecord.IsNullOrEmpty)
                    {
                        operationStatus = PQZStatus.AlgorithmOperationFailed;
                        bool value;
                        if (operationRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.DeviceAutoPublishData, out value))
                        {
                            operationStatus = connection.ChangeDataAcquisitionState(value);

                            Guid compID = operationRecord.ObjectID ?? Guid.Empty;
                            if (value)
                            {
                                SetConnectionStatus(compID, connection.ConnectionId, FetchingDataStatusEnum.Receiving, FileFetcherStatusEnum.Processing);
                            }
                            else
                            {
                                SetConnectionStatus(compID, connection.ConnectionId, FetchingDataStatusEnum.DataFetchingDenied, FileFetcherStatusEnum.Idle);
                            }

                        }
                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, operationStatus, null);
                    }
                    return GetMissingConfigErrorRecord();

                // Needs a live connection and a configuration. Without a ClientCustomMappings
                // value the reply is OK and the mapping is left unchanged.
                case OperationType.WriteCustomMapping:

                    if (connection != null && connection.IsConnected && !operationRecord.IsNullOrEmpty)
                    {
                        operationStatus = PQZStatus.OK;
                        string customMappings;
                        if (operationRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.ClientCustomMappings, out customMappings))
                        {
                            operationStatus = connection.SetCustomMapping(customMappings);
                        }

                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, operationStatus, null);
                    }
                    return GetMissingConfigErrorRecord();

                // Builds a flat list with three strings per supported parameter: its name, "True",
                // and the name of CalculationBase.Both. For example, two supported parameters give
                // six strings.
                case OperationType.StartRealTime:

                    if (!operationRecord.IsNullOrEmpty && connection != null)
                    {
                        cpvContainer = new ConfigurationParameterAndValueContainer();
                        List<MeasurementParameterBase> supportedParams = connection.GetSupportedParameters().ToList();
                        PQZValues.ListValuesContainer<string> measurementParameters = new PQZValues.ListValuesContainer<string>();
                        foreach (MeasurementParameterBase param in supportedParams)
                        {
                            measurementParameters.Add(param.ToString());
                            measurementParameters.Add(true.ToString());
                            measurementParameters.Add(CalculationBase.Both.ToString());
                        }
                        bool setAdvancedParameters;
                        PQZValues.ListValuesContainer<string> customMeasurementParameter;
                        // Only when GatewaySetAdvancedParameters is present and true and
                        // RealTimeParameters is also present does the first listed parameter's
                        // sync interval become the connection's real-time interval.
                        if (operationRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.GatewaySetAdvancedParameters, out setAdvancedParameters) && setAdvancedParameters && operationRecord.OperationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.RealTimeParameters, out customMeasurementParameter))
                        {
                            SyncInterval syncInterval = customMeasurementParameter.ToList().Select(p => MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(p, FENROBEXType.REAL8)).First()?.SyncInterval;
                            connection.SetRealTimeSyncInterval(syncInterval);
                        }
                        cpvContainer.AddParamWithValue(StandardConfigurationEnum.RealTimeParameterList, measurementParameters);
                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, PQZStatus.OK, cpvContainer);
                    }
                    return GetMissingConfigErrorRecord();

                // Parses every RealTimeParameters entry in the configuration into a set of
                // measurement parameters. If any were found, they are added to the connection's
                // real-time set, and the connection and its real-time concentrator are started.
                // The reply is a TEST record with an empty ID.
                case OperationType.StartFilter:

                    if (!operationRecord.IsNullOrEmpty && connection != null)
                    {
                        HashSet<MeasurementParameterBase> parameters = new HashSet<MeasurementParameterBase>();

                        foreach (ConfigurationParameterAndValue cpv in operationRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                        {
                            StandardConfiguration stdCfg = cpv.ConfigurationParameter as StandardConfiguration;
                            if (stdCfg != null && stdCfg.ParameterEnum == StandardConfigurationEnum.RealTimeParameters)
                            {
                                List<string> parametersString = (cpv.ConfigurationValue as PQZValues.FENROBEXValue<PQZValues.ListValuesContainer<string>>).Value.ToList();
                                foreach (string parameterString in parametersString)
                                {
                                    MeasurementParameterBase parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterString, FENROBEXType.REAL8);
                                    parameters.Add(parameter);
                                }
                            }
                        }

                        if (parameters.Count > 0)
                        {
                            if (!connection.RealTimeParameters.IsValueCreated)
                            {
                                // A thread-safe Lazy that creates an empty HashSet on first access
                                // to Value, which the following line triggers before adding the
                                // parameters.
                                connection.RealTimeParameters = new Lazy<HashSet<MeasurementParameterBase>>(true);
                            }

                            connection.RealTimeParameters.Value.AddRange(parameters);
                            connection.Start();
                            connection.TryStartRealTimeConcentrator(operationRecord.ObjectID ?? Guid.Empty);

                        }
                        return new OperationResponseRecord(Guid.Empty, OperationType.TEST, null);
                    }
                    return GetMissingConfigErrorRecord();




                // Any NumberOfHistoricalMeasurements entry stops the real-time concentrator, and
                // its value is not read. A configuration holding two such entries triggers two
                // stop calls.
                case OperationType.StopFilter:

                    if (!operationRecord.IsNullOrEmpty && connection != null)
                    {
                        foreach (ConfigurationParameterAndValue cpv in operationRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                        {
                            StandardConfiguration stdCfg = cpv.ConfigurationParameter as StandardConfiguration;
                            if (stdCfg != null && stdCfg.ParameterEnum == StandardConfigurationEnum.NumberOfHistoricalMeasurements)
                            {
                                connection.TryStopRealTimeConcentrator();
                            }
                        }

                        return new OperationResponseRecord(Guid.Empty, OperationType.TEST, null);
                    }
                    return GetMissingConfigErrorRecord();

                // Resolves the connection through TryCreateConnection, so the four required
                // parameters must be in the configuration even when a connection for ObjectID
                // already exists. Without one, a new connection is built and connected just to be
                // disconnected. No gateway map is changed here.
                case OperationType.Disconnect:
                    {
                        PdcConnection conn;
                        PQZStatus status = TryCreateConnection(operationRecord.ObjectID ?? Guid.Empty, operationRecord.OperationConfiguration, out conn, out connectionExists);

                        if (status == PQZStatus.OK)
                        {
                            conn.Disconnect();
                            return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, status, null);
                        }

                        return GetMissingConfigErrorRecord();
                    }
                case OperationType.SEND_PMU_COMMAND:

                    if (!operationRecord.IsNullOrEmpty && connection != null)
                    {
                        // CommandToSend is read as a byte and cast straight to PMUCommandTypeEnum.
                        // The reply carries the status and container returned by SendPMUCommand.
                        PMUCommandTypeEnum command = (PMUCommandTypeEnum)operationRecord.OperationConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.CommandToSend);
                        var result = connection.SendPMUCommand(command);

                        return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, result.Item1, result.Item2);
                    }
                    return GetMissingConfigErrorRecord();

                // Needs no connection and always replies with DeviceCpuCapacity set to true.
                case OperationType.NOP:

                    ConfigurationParameterAndValueContainer cnt = new ConfigurationParameterAndValueContainer();
                    cnt.Add(StandardConfigurationEnum.DeviceCpuCapacity, new PQZValues.FENROBEXValue<bool>(true, FENROBEXType.BOOL));

                    cpvContainer = cnt;

                    return new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, cpvContainer);
                // Operation types not listed above are answered with an UnexpectedError record
                // carrying the request's ObjectID.
                default:

                    return new ErrorRecord(operationRecord.ObjectID, PQZStatus.UnexpectedError);

            }
        }

        /// <summary>
        /// Requires DeviceAddresses, DevicePMUDataFormat, DevicePMUCoordinateFormat and
        /// DevicePMUDataRateForPublishedOutputData, and returns FileOrInternalParameterNotFound if
        /// any is missing. The check runs before the map lookup, so reuse needs them too. An
        /// existing connection is returned without being initialized or connected again. A new one
        /// gets every registered IConcentrator and is not stored here.
        /// </summary>
        private PQZStatus TryCreateConnection(Guid componentID, ConfigurationParameterAndValueContainer cpvContainer, out PdcConnection connection, out bool connectionExists)
        {
            connection = null;
            connectionExists = false;
            PQZStatus status;   

            string deviceAddress;
            byte dataFormat;
            byte coordinateFormat;
            ushort commandPerSecond;

            if (!cpvContainer.TryGetConfigurationValue(StandardConfigurationEnum.DeviceAddresses, out deviceAddress) ||
                !cpvContainer.TryGetConfigurationValue(StandardConfigurationEnum.DevicePMUDataFormat, out dataFormat) ||
                !cpvContainer.TryGetConfigurationValue(StandardConfigurationEnum.DevicePMUCoordinateFormat, out coordinateFormat) ||
                !cpvContainer.TryGetConfigurationValue(StandardConfigurationEnum.DevicePMUDataRateForPublishedOutputData, out commandPerSecond))

            {
                return PQZStatus.FileOrInternalParameterNotFound;
            }

            if (_connectionsMap.TryGetValue(componentID, out connection))
            {
                connectionExists = true;
                return PQZStatus.OK;
            }

            // GetServices returns every IConcentrator registration, which includes the database
            // and real-time concentrators registered in BuildServiceContainer.
            connection = new PdcConnection(
                new MeasurementProcessor(ServiceProvider.GetServices<IConcentrator>()),
                ServiceProvider.GetService<IConfigurationFrameParser>(),
                ServiceProvider.GetService<IDataFrameParser>(),
                ServiceProvider.GetService<ILogger>())
            {
                ConnectionId = Guid.NewGuid(),
                ComponentId = componentID
            };

            // Stays DeviceUnreachable if Initialize returns false or throws before Connect. An
            // exception after Connect, for example while reading the mapping file, leaves
            // Connect's status in place.
            status = PQZStatus.DeviceUnreachable;
            try
            {
                if (connection.Initialize(cpvContainer))
                {
                    status = connection.Connect();

                    // Converts the assembly's CodeBase URI to a local path and keeps its
                    // directory, which is the base for the mapping files.
                    string pmuGatewayPath = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetAssembly(typeof(PdcGateway)).CodeBase).LocalPath);

                    string customMappingFilename;
                    // A mapping file is loaded only after a successful connect, and only when
                    // ServerCustomMappings names a file that exists. For example, the name "siteA"
                    // loads <assembly dir>\Configurations\Mappings\siteA.xml. A missing file is
                    // skipped silently.
                    if (status == PQZStatus.OK && cpvContainer.TryGetConfigurationValue(StandardConfigurationEnum.ServerCustomMappings, out customMappingFilename) && File.Exists(pmuGatewayPath + @"\Configurations\Mappings\" + customMappingFilename + ".xml"))
                    {
                        using (StreamReader streamReader = new StreamReader(pmuGatewayPath + @"\Configurations\Mappings\" + customMappingFilename + ".xml"))
                        {
                            connection.SetCustomMapping(streamReader.ReadToEnd());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.ToString());
            }

            return status;
        }

        /// <summary>
        /// Sends the configuration request synchronously and inspects only the first record of the
        /// reply. An error record returns its status. Otherwise the record's configuration is
        /// appended to cnt and OK is returned.
        /// </summary>
        private PQZStatus TryGetConfiguration(Guid componentID, ConfigurationParameterAndValueContainer cnt)
        {
            FENROBEXResponse requestResponse = (FENROBEXResponse)PQZBinaryReader.ReadMessage(RequestConfigurationFromServer(componentID));
            ErrorRecord errRecord = requestResponse.GetRecord(0) as ErrorRecord;
            if (errRecord != null)
            {
                return errRecord.Status;
            }

            InstantConfigurationRecord cfg = requestResponse.GetRecord(0) as InstantConfigurationRecord;
            cnt.AddRange(cfg.Configuration);

            return PQZStatus.OK;
        }

        /// <summary>
        /// Encodes the configuration request in binary and returns the host's raw binary reply from
        /// the synchronous callback.
        /// </summary>
        private byte[] RequestConfigurationFromServer(Guid componentID)
        {
            byte[] request = PQZBinaryWriter.WriteMessage(BuildDeviceConfigurationRequest(componentID));
            return _binaryRequest(request);
        }

        /// <summary>
        /// Reports a status only when it differs from the last one sent for the component; the
        /// first report for a component is always sent. For example, Receiving then Receiving sends
        /// once, while Receiving then DataFetchingDenied sends twice. The status is recorded after
        /// sending, so a failed send leaves the previous value in place.
        /// </summary>
        private void SetConnectionStatus(Guid componentID, Guid connectiontID, FetchingDataStatusEnum connectionStatus, FileFetcherStatusEnum dataFetchingStatus)
        {
            FetchingDataStatusEnum previouslyKnownStatus;
            if (_compIDToConnectionStatusMap.TryGetValue(componentID, out previouslyKnownStatus))
            {
                // Previous status is the same as the requested one - do nothing.
                if (previouslyKnownStatus == connectionStatus)
                {
                    return;
                }
            }

            SendConnectionStatus(componentID, connectionStatus, dataFetchingStatus);
            _compIDToConnectionStatusMap[componentID] = connectionStatus;
        }

        /// <summary>
        /// Wraps both statuses as single bytes in an OperationRequestForClient record addressed to
        /// the component, and sends it over the synchronous binary channel. The host's reply is
        /// discarded.
        /// </summary>
        private void SendConnectionStatus(Guid componentID, FetchingDataStatusEnum connectionStatus, FileFetcherStatusEnum dataFetchingStatus)
        {
            FENROBEXRequest pqzRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            ConfigurationParameterAndValueContainer cnt = new ConfigurationParameterAndValueContainer();
            cnt.Add(StandardConfigurationEnum.GatewayDataFetchingStatus, new PQZValues.FENROBEXValue<byte>((byte)connectionStatus, FENROBEXType.UINT1));
            cnt.Add(StandardConfigurationEnum.GatewayFileFetcherStatus, new PQZValues.FENROBEXValue<byte>((byte)dataFetchingStatus, FENROBEXType.UINT1));

            if (connectionStatus == FetchingDataStatusEnum.Error)
            {
                cnt.Add(StandardConfigurationEnum.GatewayDataFetchingStatusMessage, new PQZValues.FENROBEXValue<string>(DISCONNECTION_MESSAGE, FENROBEXType.VARCHAR));
            }

            OperationRequestRecord opRecord = new OperationRequestRecord(componentID, OperationType.OperationRequestForClient, cnt);
            pqzRequest.AddRecord(opRecord);
            byte[] request = PQZBinaryWriter.WriteMessage(pqzRequest);
            _binaryRequest(request);
        }

        /// <summary>
        /// Asks the host for the StoredUnitParameterList saved for the component and parses it. It
        /// returns null when the component ID is null or the value is absent, and the caller
        /// replaces null with an empty list.
        /// </summary>
        private List<ParameterOfUnit.ParameterOfUnit> GetOldParametersOfUnit(Guid? componentID)
        {
            if (componentID == null)
            {
                return null;
            }
            GetInstantConfigurationRecord instantCfgReq = new GetInstantConfigurationRecord(componentID);
            instantCfgReq.RequestedParameters.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.StoredUnitParameterList));

            FENROBEXRequest pqzRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            pqzRequest.AddRecord(instantCfgReq);
            byte[] request = PQZBinaryWriter.WriteMessage(pqzRequest);

            byte[] response = _binaryRequest(request);
            FENROBEXResponse resp = (FENROBEXResponse)PQZBinaryReader.ReadMessage(response);

            InstantConfigurationRecord cfgRecord = resp.GetRecord(0) as InstantConfigurationRecord;
            string parametersStr;

            if (cfgRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.StoredUnitParameterList, out parametersStr))
            {
                return ParameterOfUnit.ParameterOfUnitUtils.ReadParameterOfUnits(parametersStr);
            }
            return null;
        }
    

        /// <summary>
        /// Builds a request for nine standard parameters of the component. These include the four
        /// TryCreateConnection requires, ServerCustomMappings for the mapping file, and
        /// DeviceAutoPublishData. Each call gets a new request ID.
        /// </summary>
        private FENROBEXRequest BuildDeviceConfigurationRequest(Guid componentID)
        {
            GetInstantConfigurationRecord instantCfg = new GetInstantConfigurationRecord(componentID);
            List<StandardConfigurationEnum> stdCfgs = new List<StandardConfigurationEnum>()
            {
                StandardConfigurationEnum.DeviceAddresses,
                StandardConfigurationEnum.DevicePMUDataRateForPublishedOutputData,
                StandardConfigurationEnum.DevicePMUId,
                StandardConfigurationEnum.DevicePMUCoordinateFormat,
                StandardConfigurationEnum.DevicePMUConfigurationRevision,
                StandardConfigurationEnum.DevicePMUDataFormat,
                StandardConfigurationEnum.DevicePMUDataRevision,
                StandardConfigurationEnum.ServerCustomMappings,
                StandardConfigurationEnum.DeviceAutoPublishData

            };

            foreach (StandardConfigurationEnum std in stdCfgs)
            {
                ConfigurationParameterBase cfg = StandardConfigurationMapping.Instance.GetParameterBase(std);
                instantCfg.RequestedParameters.Add(cfg);
            }

            FENROBEXRequest fenroBexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            fenroBexRequest.AddRecord(instantCfg);

            return fenroBexRequest;
        }
        /// <summary>
        /// Loads Configurations\&lt;environment&gt;.autofac.json from the assembly's directory as
        /// an Autofac module. It then registers both concentrators as IConcentrator and wraps the
        /// built container in a Microsoft DI service provider.
        /// </summary>
        private IServiceProvider BuildServiceContainer()
        {
            string rootPath = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetAssembly(typeof(PdcGateway)).CodeBase).LocalPath);
            IConfigurationRoot configuration = new ConfigurationBuilder()
                .SetBasePath(rootPath)
                .AddJsonFile($"Configurations\\{_environment}.autofac.json")
                .Build();

            IServiceCollection services = new ServiceCollection();
            ConfigurationModule autofacCfgModule = new ConfigurationModule(configuration);

            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterModule(autofacCfgModule);
            builder.RegisterType<DatabaseConcentrator>().As<IConcentrator>();
            builder.RegisterType<RealTimeConcentrator>().As<IConcentrator>();


            // The service collection is empty, so Populate adds only Autofac's Microsoft DI
            // integration registrations.
            builder.Populate(services);
            return new AutofacServiceProvider(builder.Build());
        }

        /// <summary>
        /// Shared reply for missing connections or configuration. Its empty ObjectID does not tie
        /// it to the record that caused it.
        /// </summary>
        private static FENROBEXRecordBase GetMissingConfigErrorRecord()
        {
            return new ErrorRecord(Guid.Empty, PQZStatus.FileOrInternalParameterNotFound);
        }

        #region IDisposable Implementation
        /// <summary>
        /// Disposes the service provider and, through it, the Autofac container and the components
        /// it owns. Open connections are not stopped here; Close does that. The flag makes repeated
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    (ServiceProvider as IDisposable)?.Dispose();
                }
                disposedValue = true;
            }
        }
        
       
        /// <summary>
        /// Public entry of the dispose pattern; there is no finalizer, so only this explicit call
        /// releases the container.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion IDisposable Implementation
        #region Hidden members
        /// <summary>
        /// Set by the first Dispose call so later calls return without disposing again.
        /// </summary>
        private bool disposedValue;         // To detect redundant calls
        #endregion Hidden members
    }
}
