/*
 * Hosts a gateway add-in that opens connections to PQ5000 devices and answers the host's
 * record-based requests in XML or binary form. Initialize stores the host's request delegates, and
 * it has to run before OpenConnection. OpenConnection uses them to fetch a component's address and
 * password, opens a GatewayConnection and registers it under a new connection ID. RequestDevice
 * and RequestDeviceAsync look that connection up, decode the message and pass each record through
 * HandleRequestResponse, which sends list, download, parameter and event operations to the
 * connection. Gateway state sits behind its own reader-writer lock and is checked before each
 * request. Connection status changes go back to the host as FetchingDataStatus requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.AddIn;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.IO;
using FENROBEX.AddOn.Views;
using FENROBEX.Data.Common.Statuses;

using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System.IO.Compression;
using System.Diagnostics;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.File;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Events;
using System.Threading;
using System.AddIn.Pipeline;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using TelroLor;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.LINAX.PQ5000.Gateway.Log;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements.Enums;
using System.Threading.Tasks;



namespace FENROBEX.LINAX.PQ5000.Gateway
{
    /// <summary>
    /// Marks the class as a System.AddIn add-in. The QualificationData pairs are metadata the host
    /// reads when it discovers and activates the add-in, including the add-in code and the display
    /// name it is listed under.
    /// </summary>
    [AddIn("LINAX.PQ5000", Version = "1.0.0.8")]
    [QualificationData("Isolation", "LINAXPQ5000GatewayAppDomain")]
    [QualificationData("AddOnCode", "LINAX.PQ5000")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("DisplayName", "LINAX PQ5000 Gateway")]
    public class PQ5000Gateway : IGateway
    {
        private const byte GATEWAY_Devic_VERSION = 0x01;
        /// <summary>
        /// Added as the ReportMessage value only when SendConnectionStatus reports a Disconnected
        /// status.
        /// </summary>
        private const string DISCONNECTION_MESSAGE = "Device is not connected!";
        private const string DATE_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// Internal record-type codes: voltage, frequency, unbalance and Comtrade each take a
        /// distinct byte from 0x00 to 0x03.
        /// </summary>
        internal const byte COMTRADE_RECORD_TYPE = 0x03;
        internal const byte VOLTAGE_RECORD_TYPE = 0x00;
        internal const byte FREQUENCY_RECORD_TYPE = 0x01;
        internal const byte UNBALANCE_RECORD_TYPE = 0x02;

        /// <summary>
        /// Numeric kinds for the two Comtrade file halves: 1 for the configuration file and 2 for
        /// the data file, paired with the .CFG and .DAT extensions below.
        /// </summary>
        internal const int COMTRADE_CONFIG_FILE_TYPE = 1;
        internal const int COMTRADE_DATA_FILE_TYPE = 2;

        internal const string COMTRADE_CONFIG_FILE_EXTENSION = ".CFG";
        internal const string COMTRADE_DATA_FILE_EXTENSION = ".DAT";
        internal const string PQZ_FILE_EXTENSION = ".PQZ";
        internal const string CSV_FILE_EXTENSION = ".CSV";
        internal const string EVENT_GENERATED_BY = "SiemensPAC Device";

        /// <summary>
        /// Open connections keyed by the ID made in CreateConnection. GetConnectionSafe reads this
        /// map under the read side of _GateLock, and Close sets it to null under the write side.
        /// </summary>
        private Dictionary<Guid, GatewayConnection> _ConnectionMap;
        /// <summary>
        /// Holds one plain object per connection ID, used only as a Monitor target so
        /// CloseConnection can wait for whoever holds it. OpenConnection adds it next to the
        /// _ConnectionMap entry, and it is removed at the end of CloseConnection.
        /// </summary>
        private Dictionary<Guid, object> _ConnectionGatewayLockMap;
        /// <summary>
        /// Keyed by a device URL; CloseConnection removes the entry for the closing connection's
        /// URL.
        /// </summary>
        private Dictionary<string, PQZDateTime> _deviceIPToLastAbortTime;
        /// <summary>
        /// Stores the time of the latest successful open per component, stamped with
        /// PQZDateTime.UtcNowTelroLor in OpenConnection and removed when that component's
        /// connection closes.
        /// </summary>
        private Dictionary<Guid, PQZDateTime> _compToLastReconnectTime;
        /// <summary>
        /// _GateLock covers the connection maps and _GateStateLock covers only _State, so
        /// GetThreadSaveState never waits on a map update.
        /// </summary>
        private ReaderWriterLockSlim _GateLock;
        private ReaderWriterLockSlim _GateStateLock;
        /// <summary>
        /// Keeps its enum default until Open, Close, Suspend or Resume sets it; it is read and
        /// written only through GetThreadSaveState and SetThreadSafeGatewatState.
        /// </summary>
        private GatewayState _State;
        /// <summary>
        /// Last connection status reported per component; SetConnectionStatus compares against it
        /// to skip repeated reports.
        /// </summary>
        private Dictionary<Guid, FetchingDataStatusEnum> _compIDToConnectionStatusMap;

        #region Host event handler

        /// <summary>
        /// These are the synchronous host callbacks stored by Initialize. The XML one fetches
        /// component configuration and flags. The binary one sends status reports and configuration
        /// queries.
        /// </summary>
        private Func<string, string> _HostXmlRequestDelegate;
        private Func<byte[], byte[]> _HostBinaryRequestDelegate;

        #endregion Host request methods

        #region Constructor

        /// <summary>
        /// All maps start empty and no lifecycle method has run yet, so _State holds its enum
        /// default.
        /// </summary>
        public PQ5000Gateway()
        {
            _ConnectionMap = new Dictionary<Guid, GatewayConnection>();
            _ConnectionGatewayLockMap = new Dictionary<Guid, object>();
            _GateLock = new ReaderWriterLockSlim();
            _GateStateLock = new ReaderWriterLockSlim();
            _deviceIPToLastAbortTime = new Dictionary<string, PQZDateTime>();
            _compToLastReconnectTime = new Dictionary<Guid, PQZDateTime>();
            _compIDToConnectionStatusMap = new Dictionary<Guid, FetchingDataStatusEnum>();
        }

        #endregion

        #region IGateway API methods

        /// <summary>
        /// get the gateway status 
        /// </summary>
        public string Status { get { return State.ToString(); } }

        /// <summary>
        /// Request device
        /// </summary>
        /// <param name="request">xml format request</param>
        public string Request(string request)
        {
            // Parsed with as, so a message that is not a FENROBEXRequest arrives as null. It is
            // handled with a null connection; GetParameterRequest builds its own temporary
            // connection, and the pass-through operations need none.
            FENROBEXRequest req = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
            HandleRequestResponse(null, req, out FENROBEXResponse response);

            // The status from HandleRequestResponse is dropped; the caller only gets the
            // serialized response.
            return PQZxmlWriter.WriteMessage(response, false);
        }

        /// <summary>
        /// request the gateway to provide response to a specific device in binary format
        /// </summary>
        /// <param name="request">The request.</param>
        public byte[] Request(byte[] request)
        {
            // Same flow as the XML overload, using the binary reader and writer; the handling
            // status is likewise not returned.
            FENROBEXRequest req = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
            HandleRequestResponse(null, req, out FENROBEXResponse response);

            return PQZBinaryWriter.WriteMessage(response, null);
        }

        /// <summary>
        /// Goes through GetThreadSaveState; Status formats the same value with ToString.
        /// </summary>
        public GatewayState State { get { return GetThreadSaveState(); } }

        /// <summary>
        /// Determines whether gateway require license .
        /// </summary>
        public bool IsLicenseRequired
        {
            get { return true; }
        }

        /// <summary>
        /// Disposes the gateway
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Exceptions are swallowed, so disposing twice never throws to the host.
                _ConnectionMap = null;
                _deviceIPToLastAbortTime = null;
                _ConnectionGatewayLockMap = null;
                _compToLastReconnectTime = null;
                _compIDToConnectionStatusMap = null;
                // The locks are disposed after the maps are cleared. After that, any call that
                // enters either lock throws ObjectDisposedException, and that includes reading
                // State.
                _GateLock.Dispose();
                _GateStateLock.Dispose();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the gateway.
        /// </summary>
        /// <returns>Gateway status</returns>
        public IOperationStatus Open()
        {
            OperationStatus status = null;

            try
            {
                // Open only sets the state to Running; each device connection is opened separately
                // through OpenConnection.
                SetThreadSafeGatewatState(GatewayState.Running);
                status = new OperationStatus(StatusCode.Success, "Gateway was succesfully started");
            }
            catch (Exception ex)
            {
                status = new OperationStatus(StatusCode.Failure, ex.Message);
            }

            return status;
        }

        /// <summary>
        /// Closes the gateway.
        /// </summary>
        /// <returns>Gateway status</returns>
        public IOperationStatus Close()
        {
            IOperationStatus status = null;
            try
            {
                // The state becomes Closed before the maps are dropped. Request methods check the
                // state first, so they return their failure status before they reach
                // _ConnectionMap.
                SetThreadSafeGatewatState(GatewayState.Closed);

                try
                {
                    // The write lock waits until every GetConnectionSafe reader has left before
                    // the maps are set to null.
                    _GateLock.EnterWriteLock();
                    _deviceIPToLastAbortTime = null;
                    _ConnectionMap = null;
                    _ConnectionGatewayLockMap = null;
                    _compToLastReconnectTime = null;
                    _compIDToConnectionStatusMap = null;
                    status = new OperationStatus(StatusCode.Success, "The gateway was closed succesfully");
                }
                finally
                {
                    _GateLock.ExitWriteLock();
                }
            }
            catch (Exception ex)
            {
                status = new OperationStatus(StatusCode.Failure, ex.Message);
            }

            return status;
        }

        public IOperationStatus Suspend()
        {
            IOperationStatus status = null;

            try
            {
                // While Suspended, OpenConnection, RequestDevice and RequestDeviceAsync return
                // Failure; existing connections stay in the maps.
                SetThreadSafeGatewatState(GatewayState.Suspended);
                status = new OperationStatus(StatusCode.Success, "The gateway is suspended succesfully");
            }
            catch (Exception ex)
            {
                status = new OperationStatus(StatusCode.Failure, ex.Message);
            }

            return status;
        }

        public IOperationStatus Resume()
        {
            IOperationStatus status = null;

            try
            {
                // Resume sets the same Running state as Open.
                SetThreadSafeGatewatState(GatewayState.Running);
                status = new OperationStatus(StatusCode.Success, "The gateway is resumed succesfully");
            }
            catch (Exception ex)
            {
                status = new OperationStatus(StatusCode.Failure, ex.Message);
            }

            return status;
        }


        /// <summary>
        ///     Creates a new open connection. 
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="xmlCallback"></param>
        /// <param name="binaryCallback"></param>
        /// <param name="connectionID">Will contain the created connection ID</param>
        /// <returns></returns>
        public IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID)
        {
            connectionID = Guid.Empty;
            // Only Suspended is refused here. The configuration lookup below calls the XML host
            // delegate, so Initialize must have stored it.
            if (GetThreadSaveState() == GatewayState.Suspended)
            {
                return new OperationStatus(StatusCode.Failure, "Gateway is suspended");
            }

            // Asks the host for the component's STD_PASSWORD and PasswordClear values. A null or
            // empty host reply becomes null, and the call ends with Failure.
            FENROBEXResponse deviceConfigResponse = GetDeviceConfigurationFromHost(componentID);
            if (deviceConfigResponse == null)
            {
                return new OperationStatus(StatusCode.Failure, "Device configuration is null or empty");
            }

            // The address is read from the STD_PASSWORD value and the password from PasswordClear.
            // If no InstantConfigurationRecord came back, the address stays empty and the call
            // fails here.
            GetDeviceURLAndPassword(deviceConfigResponse, out string ipAddress, out string password);
            if (string.IsNullOrEmpty(ipAddress))
            {
                return new OperationStatus(StatusCode.Failure, "URL is null or empty");
            }

            OperationStatus status = null;
            try
            {
                // CreateConnection throws when the device connection fails to open, and the catch
                // below handles it. On success, the Connected status is reported before the
                // connection is put in _ConnectionMap.
                GatewayConnection newConnection = CreateConnection(componentID, xmlCallback, binaryCallback, binaryBurstCallback, out connectionID, ipAddress, password);
                SetConnectionStatus(componentID, connectionID, FetchingDataStatusEnum.Connected, FileFetcherStatusEnum.Succeeded);

                // The connection and its Monitor lock object are registered under the same new ID,
                // because CloseConnection indexes _ConnectionGatewayLockMap with that ID.
                _ConnectionMap[connectionID] = newConnection;
                _ConnectionGatewayLockMap[connectionID] = new object();
                status = OperationStatus.SuccessfullStatus;
                _compToLastReconnectTime[newConnection.ComponentID] = PQZDateTime.UtcNowTelroLor;
            }
            catch (Exception ex)
            {
                // This failure report goes straight through SendConnectionStatus, not
                // SetConnectionStatus, so _compIDToConnectionStatusMap is not updated by it.
                SendConnectionStatus(componentID, FetchingDataStatusEnum.Disconnected, FileFetcherStatusEnum.Error);
                EventLog.WriteEntry("Application", "Failed connection opened in gateway", EventLogEntryType.Warning, 555);
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }

            return status;
        }

        private GatewayConnection CreateConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID, string ipAddress, string password)
        {
            try
            {
                // The ID is assigned first, so the out parameter already holds the new Guid if
                // opening fails and the exception is rethrown.
                connectionID = Guid.NewGuid();

                GatewayConnection gatewayConnection = new GatewayConnection(componentID, connectionID)
                {
                    URL = ipAddress,
                    BinaryCallback = binaryCallback,
                    XmlCallback = xmlCallback,
                    BinaryBurstCallback = binaryBurstCallback,
                };

                // InitUnitConfigurations runs before the open status is checked, so it is called
                // even when OpenConnection reported Failure. That failure then surfaces as an
                // exception carrying the status description.
                IOperationStatus opStatus = gatewayConnection.OpenConnection(password);
                gatewayConnection.InitUnitConfigurations();
                if (opStatus.StatusCode == StatusCode.Failure)
                {
                    throw new Exception(opStatus.StatusDescription);
                }

                return gatewayConnection;
            }
            catch
            {
                // The bare throw keeps the original stack trace for the catch in OpenConnection.
                throw;
            }

        }

        /// <summary>
        /// Walks every record, and each InstantConfigurationRecord overwrites both outputs, so the
        /// last such record wins. With no such record, both outputs stay string.Empty, which
        /// OpenConnection treats as a missing URL.
        /// </summary>
        private void GetDeviceURLAndPassword(FENROBEXResponse pqzDeviceConfigResponse, out string ip, out string password)
        {
            ip = string.Empty;
            password = string.Empty;
            foreach (FENROBEXRecordBase record in pqzDeviceConfigResponse.GetRecords())
            {
                if ((record as InstantConfigurationRecord) is InstantConfigurationRecord instantConfigurationRecord)
                {
                    //device ip configuration
                    instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_PASSWORD, out ip);
                    instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PasswordClear, out password);
                }
            }
        }

        /// <summary>
        /// Returns the DeviceType value of the first InstantConfigurationRecord, or string.Empty
        /// when the response has none.
        /// </summary>
        private string GetDeviceType(FENROBEXResponse pqzDeviceConfigResponse)
        {
            foreach (FENROBEXRecordBase record in pqzDeviceConfigResponse.GetRecords())
            {
                if (record is InstantConfigurationRecord instantConfigurationRecord)
                {
                    return instantConfigurationRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.DeviceType);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the same first-record lookup for TimeBetweenReports and returns 0 when no
        /// InstantConfigurationRecord is present.
        /// </summary>
        private double GetCompTimeBetweenReports(FENROBEXResponse pqzDeviceConfigResponse)
        {
            foreach (FENROBEXRecordBase record in pqzDeviceConfigResponse.GetRecords())
            {
                if (record is InstantConfigurationRecord instantConfigurationRecord)
                {
                    double timeBetweenReports = instantConfigurationRecord.Configuration.GetConfigurationValue<double>(StandardConfigurationEnum.TimeBetweenReports);
                    return timeBetweenReports;
                }
            }

            return 0;
        }

        /// <summary>
        /// Closes a connection to a device
        /// </summary>
        /// <param name="connectionID"></param>
        /// <returns></returns>
        public IOperationStatus CloseConnection(Guid connectionID)
        {
            // Waits up to 5000 ms for the connection's Monitor lock and removes the entries either
            // way. If the lock is taken, removal happens inside it; if not, the finally block
            // removes them anyway. An unknown ID only drops its lock object and returns a status
            // with the default StatusCode and no description.
            try
            {
                if (GetConnectionSafe(connectionID, out GatewayConnection connection))
                {
                    bool lockTaken = false;
                    try
                    {
                        // If this ID has no lock object, the dictionary indexer throws
                        // KeyNotFoundException, and the outer catch returns Failure.
                        Monitor.TryEnter(_ConnectionGatewayLockMap[connectionID], 5000, ref lockTaken);
                        if (lockTaken)
                        {
                            CloseConnection(connectionID, connection);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(_ConnectionGatewayLockMap[connectionID]);
                        }
                        else
                        {
                            // continue delete anyway
                            CloseConnection(connectionID, connection);
                        }
                    }
                }
                else
                {
                    // For an unknown connection, only a leftover lock object is removed;
                    // Dictionary.Remove on a missing key just returns false.
                    _ConnectionGatewayLockMap.Remove(connectionID);

                    return new OperationStatus(default(StatusCode), null);
                }
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }

            // Reached after either close path. The lock object is removed only after Monitor.Exit
            // has released it.
            _ConnectionGatewayLockMap.Remove(connectionID);
            return OperationStatus.SuccessfullStatus;
        }

        /// <summary>
        /// Removes every entry tied to the connection: its URL in the abort-time map, its component
        /// in the reconnect-time and status maps, and the connection itself. The GatewayConnection
        /// object is only dropped from the maps here, not called.
        /// </summary>
        private void CloseConnection(Guid connectionID, GatewayConnection connection)
        {
            _deviceIPToLastAbortTime.Remove(connection.URL);
            _compToLastReconnectTime.Remove(connection.ComponentID);
            _compIDToConnectionStatusMap.Remove(connection.ComponentID);
            _ConnectionMap.Remove(connectionID);
        }

        /// <summary>
        /// Requests the device.
        /// </summary>
        /// <param name="connectionID">The connection identifier.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            GatewayConnection connection;

            // The state is checked before the lookup, so Closed returns here before
            // _ConnectionMap, which Close sets to null, is touched.
            var threadSavedGateState = GetThreadSaveState();

            if (threadSavedGateState == GatewayState.Suspended || threadSavedGateState == GatewayState.Closed)
                return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");

            if (GetConnectionSafe(connectionID, out connection))
            {
                // Make the operation in a different thread
                Task.Factory.StartNew(() => OnBinaryRequestAsync(connectionID, requestID, request, connection));
                // Success only means the work was queued; the real status and response reach the
                // caller later through the connection's BinaryCallback. The connection object
                // captured above is still used if CloseConnection removes it from the map
                // meanwhile.
                return OperationStatus.SuccessfullStatus;

            }

            return new OperationStatus(StatusCode.Failure, "Connection doesn't exist");
        }

        public IOperationStatus RequestDeviceAsync(Guid connectionID, Guid requestID, string request)
        {
            GatewayConnection connection;

            var threadSavedGateState = GetThreadSaveState();

            if (threadSavedGateState == GatewayState.Suspended || threadSavedGateState == GatewayState.Closed)
                return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");

            if (GetConnectionSafe(connectionID, out connection))
            {
                // Make the operation in a different thread
                Task.Factory.StartNew(() => OnXMLRequestAsync(connectionID, requestID, request, connection));

                // As in the binary overload, the outcome arrives later through XmlCallback, on a
                // thread-pool task.
                return OperationStatus.SuccessfullStatus;

            }
            return new OperationStatus(StatusCode.Failure, "Connection doesn't exist");
        }


        /// <summary>
        /// Requests the device. Synchronized operation
        /// </summary>
        /// <param name="ConnectionID">The connection unique identifier.</param>
        /// <param name="requestID">The request unique identifier</param>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
        {
            response = null;
            IOperationStatus status;

            try
            {
                GatewayState threadSavedGateState = this.GetThreadSaveState();

                if (threadSavedGateState == GatewayState.Suspended || threadSavedGateState == GatewayState.Closed)
                    return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");
                if (GetConnectionSafe(ConnectionID, out GatewayConnection connection))
                {
                    // HandleRequestResponse casts the container to FENROBEXRequest. Any other
                    // decoded container type throws InvalidCastException, which the catch turns
                    // into Failure.
                    FENROBEXRecordsContainer container = PQZBinaryReader.ReadMessage(request);

                    status = HandleRequestResponse(connection, container, out FENROBEXResponse res);

                    // The response is serialized even when status is Failure, so the caller gets
                    // the records added before the failing operation.
                    response = PQZBinaryWriter.WriteMessage(res, null);

                    return status;
                }
                else
                {
                    // Without a registered connection, only a request whose first record is
                    // ChangePasswordRequest is processed. HandleRequestResponse adds nothing for
                    // that operation and returns Success. Any other first record gives "Connection
                    // doesn't exist" and leaves response null.
                    FENROBEXRecordsContainer container = PQZBinaryReader.ReadMessage(request);
                    FENROBEXRecordBase op = ((FENROBEXRequest)container).GetRecord(0);

                    if (op is OperationRequestRecord && (op as OperationRequestRecord).OperationType == OperationType.ChangePasswordRequest)
                    {
                        status = HandleRequestResponse(null, container, out FENROBEXResponse res);

                        response = PQZBinaryWriter.WriteMessage(res, null);
                    }
                    else
                    {
                        status = new OperationStatus(StatusCode.Failure, "Connection doesn't exist");
                    }
                }

            }
            catch (Exception ex)
            {
                status = new OperationStatus(StatusCode.Failure, ex.Message);
            }

            return status;
        }


        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {
            response = null;
            try
            {
                GatewayState threadSavedGateState = this.GetThreadSaveState();

                if (threadSavedGateState == GatewayState.Suspended || threadSavedGateState == GatewayState.Closed)
                    return new OperationStatus(StatusCode.Failure, "Gateway is closed or suspended");


                if (GetConnectionSafe(ConnectionID, out GatewayConnection connection))
                {
                    // The XML overload has no ChangePasswordRequest fallback: an unknown
                    // connection ID always returns Failure.
                    FENROBEXRecordsContainer container = PQZxmlReader.ReadMessage(request);

                    IOperationStatus status = HandleRequestResponse(connection, container, out FENROBEXResponse res);

                    response = PQZxmlWriter.WriteMessage(res, true);

                    return status;
                }


                return new OperationStatus(StatusCode.Failure, "Connection doesn't exist");
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }

        }

        /// <summary>
        /// Only xmlRequest is checked for null. binaryRequest is stored as given and is later
        /// invoked by SendConnectionStatus and GetDeviceConfigurations. The configuration string
        /// and the two async delegates are not kept.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            if (xmlRequest == null)
            {
                throw new ArgumentNullException(nameof(xmlRequest));
            }

            _HostXmlRequestDelegate = xmlRequest;
            _HostBinaryRequestDelegate = binaryRequest;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Gets the connection safely.
        /// </summary>
        /// <param name="ConnectionID">The connection unique identifier.</param>
        /// <param name="gc">The GC.</param>
        /// <returns></returns>
        private bool GetConnectionSafe(Guid ConnectionID, out GatewayConnection gc)
        {
            bool result = false;
            // The read side lets many lookups run at once, while Close's write lock excludes them.
            // gc is null when the ID is absent, because TryGetValue sets the default.
            _GateLock.EnterReadLock();
            try
            {
                result = _ConnectionMap.TryGetValue(ConnectionID, out gc);
            }
            finally
            {
                _GateLock.ExitReadLock();
            }

            return result;
        }

        /// <summary>
        /// Many readers can hold the read lock at once; the value is taken before the finally block
        /// releases the lock.
        /// </summary>
        private GatewayState GetThreadSaveState()
        {
            try
            {
                _GateStateLock.EnterReadLock();
                return _State;
            }
            finally
            {
                _GateStateLock.ExitReadLock();
            }
        }

        /// <summary>
        /// The write side waits until current readers of the state have released the lock, then
        /// replaces _State.
        /// </summary>
        private void SetThreadSafeGatewatState(GatewayState state)
        {
            try
            {
                _GateStateLock.EnterWriteLock();
                _State = state;
            }
            finally
            {
                _GateStateLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Responses the asynchronous.
        /// </summary>
        /// <param name="connectionID">The connection unique identifier.</param>
        /// <param name="requestID">The request unique identifier</param>
        /// <param name="request">The request.</param>
        /// <param name="connection">The connection.</param>
        private void OnBinaryRequestAsync(Guid connectionID, Guid requestID, byte[] request, GatewayConnection connection)
        {
            // response stays null unless serialization finished, so decode or handling errors
            // reach the callback with a null response. If the success callback itself throws, the
            // catch calls it again with the built response, a Failure status and the exception.
            byte[] response = null;
            try
            {
                FENROBEXRecordsContainer container = PQZBinaryReader.ReadMessage(request);

                IOperationStatus status = HandleRequestResponse(connection, container, out FENROBEXResponse res);

                response = PQZBinaryWriter.WriteMessage(res, null);

                connection.BinaryCallback?.Invoke(connectionID, requestID, response, status, null);

            }
            catch (Exception ex)
            {
                OperationStatus operationStatus = new OperationStatus(StatusCode.Failure, "Response failed");

                if (connection != null)
                    connection.BinaryCallback?.Invoke(connectionID, requestID, response, operationStatus, ex);
            }
        }

        /// <summary>
        /// Works like OnBinaryRequestAsync with the same error handling, but reads and writes XML
        /// and reports through XmlCallback.
        /// </summary>
        private void OnXMLRequestAsync(Guid connectionID, Guid requestID, string request, GatewayConnection connection)
        {
            string response = null;

            try
            {
                FENROBEXRecordsContainer container = PQZxmlReader.ReadMessage(request);

                IOperationStatus status = HandleRequestResponse(connection, container, out FENROBEXResponse res);

                response = PQZxmlWriter.WriteMessage(res, true);

                connection.XmlCallback?.Invoke(connectionID, requestID, response, status, null);
            }
            catch (Exception ex)
            {
                OperationStatus operationStatus = new OperationStatus(StatusCode.Failure, "Response failed");
                if (connection != null)
                    connection.XmlCallback?.Invoke(connectionID, requestID, response, operationStatus, ex);
            }
        }

        /// <summary>
        /// Handles a request response.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="container">The request.</param>
        /// <param name="res">The response for the request</param>
        /// <returns>The operation status</returns>
        private IOperationStatus HandleRequestResponse(GatewayConnection connection, FENROBEXRecordsContainer container, out FENROBEXResponse res)
        {
            // Processes the records in order into one response. The status stays Success unless a
            // list or download fails. Such a failure returns at once, and res keeps only the
            // records added before it.
            FENROBEXRequest request = (FENROBEXRequest)container;

            // The response gets a fresh ID of its own and does not reuse the request's ID.
            res = new FENROBEXResponse(Guid.NewGuid());

            IOperationStatus status = new OperationStatus(StatusCode.Success, "");

            foreach (FENROBEXRecordBase record in request.GetRecords())
            {
                // parse the request operation (and operation record)
                if (record is OperationRequestRecord)
                {
                    OperationRequestRecord opRecord = record as OperationRequestRecord;
                    // operation and operation params
                    OperationType operation = opRecord.OperationType;
                    // BurstEnd, BurstOpen, BurstConfiguration and ChangePasswordRequest add
                    // nothing to the response; continue moves straight to the next record.
                    switch (operation)
                    {
                        case OperationType.BurstEnd:
                        case OperationType.BurstOpen:
                        case OperationType.BurstConfiguration:
                        case OperationType.ChangePasswordRequest:
                            continue;

                        // Answered with an empty parameter container; the device is not contacted.
                        case OperationType.InstantConfigurationResponse:
                            {
                                ConfigurationParameterAndValueContainer confPrmAndValueCont = new ConfigurationParameterAndValueContainer();
                                OperationResponseRecord response = new OperationResponseRecord(opRecord.ObjectID, opRecord.OperationType, confPrmAndValueCont);
                                res.AddRecord(response);
                                break;
                            }
                        // Reports STD_PASSWORD with an empty string value, without calling the
                        // device.
                        case OperationType.GetGatewayParameters:
                            {
                                ConfigurationParameterAndValueContainer confPrmAndValueCont = new ConfigurationParameterAndValueContainer();
                                confPrmAndValueCont.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, string.Empty);
                                OperationResponseRecord response = new OperationResponseRecord(opRecord.ObjectID, opRecord.OperationType, confPrmAndValueCont);
                                res.AddRecord(response);
                                break;
                            }
                        case OperationType.ListRequest:
                            {
                                // get params
                                bool isSingleTimeRange = opRecord.OperationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.IsDownloadIntervalSingle);
                                string timeZoneStr = opRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TimeZone);
                                string ipUrl = string.Empty;
                                opRecord.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.DeviceFullUrl, out ipUrl);
                                TimeZoneInfo timeZone;
                                try
                                {
                                    // FindSystemTimeZoneById throws for an unknown or null ID. The
                                    // catch logs the ID and falls back to the machine's local
                                    // zone, so listing still goes ahead.
                                    timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneStr);
                                }
                                catch (Exception)
                                {
                                    AppEventLog.WriteToLog($"Parsing error: Time Zone before list {timeZoneStr}", EventLogEntryType.Error);
                                    timeZone = TimeZoneInfo.Local;
                                }

                                PQZDateTime start, end;

                                // For a single range, both ends are shifted by the span computed
                                // for endTime, so both use the offset in force at the end time.
                                // Otherwise, start is PQZDateTime.MinValue and only the end, the
                                // current UTC time, is shifted.
                                if (isSingleTimeRange)
                                {
                                    PQZDateTime startTime = opRecord.OperationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DownloadTimeRange_Start);
                                    PQZDateTime endTime = opRecord.OperationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DownloadTimeRange_End);

                                    var timeSpan = FindTimeSpanForSpecificTime(timeZone, endTime);

                                    start = startTime + timeSpan;
                                    end = endTime + timeSpan;
                                }
                                else
                                {
                                    PQZDateTime startTime = PQZDateTime.MinValue;
                                    PQZDateTime endTime = PQZDateTime.UtcNowTelroLor;

                                    var timeSpan = FindTimeSpanForSpecificTime(timeZone, endTime);

                                    start = startTime;
                                    end = endTime + timeSpan;
                                }

                                const int yearAdded = 1;

                                // Caps the end at one year past NowTelroLor. For example, an end
                                // two years ahead becomes now plus one year, while an end of
                                // yesterday is left as it is.
                                if (end > PQZDateTime.NowTelroLor.AddYears(yearAdded))
                                {
                                    end = PQZDateTime.NowTelroLor.AddYears(yearAdded);
                                }


                                ListValuesContainer<string> patterns = opRecord.OperationConfiguration.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.DeviceFilenamesPattern);
                                List<string> list = new List<string>(patterns);


                                IList<FileRecord> files;
                                // A non-Success status returns at once, with the same code and the
                                // code's name as description; later records in the request are not
                                // processed.
                                IOperationStatus statusOut = connection.List(start, end, isSingleTimeRange, ipUrl, out files);
                                if (statusOut.StatusCode != StatusCode.Success)
                                {
                                    StatusCode statusCode = statusOut.StatusCode;
                                    return new OperationStatus(statusOut.StatusCode, statusOut.StatusCode.ToString());
                                }

                                // The listed files become one string through FileRecordUtility and
                                // are returned as the FilesArray parameter of the response record.
                                var fileRecordString = FileRecordUtility.GetFileRecordString(files, true);
                                ConfigurationParameterAndValueContainer conf = new ConfigurationParameterAndValueContainer();
                                conf.AddParamWithValue(StandardConfigurationEnum.FilesArray, fileRecordString);
                                OperationResponseRecord response = new OperationResponseRecord(opRecord.ObjectID, opRecord.OperationType, conf);
                                res.AddRecord(response);
                                break;
                            }
                        case OperationType.DownloadRequest:
                            {
                                // The file at DeviceFilePath is written to FileLocalTempPath. The
                                // time range below is computed the same way as for ListRequest.
                                string deviceFilePath = opRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DeviceFilePath);
                                string fullPath = opRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.FileLocalTempPath);
                                string timeZoneStr = opRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TimeZone);
                                opRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.PasswordClear);
                                string password = opRecord.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_DEVICE_PASSWORD);

                                TimeZoneInfo timeZone;
                                try
                                {
                                    timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneStr);
                                }
                                catch
                                {
                                    AppEventLog.WriteToLog($"Parsing error: Time Zone before download {timeZoneStr}", EventLogEntryType.Error);
                                    timeZone = TimeZoneInfo.Local;
                                }


                                PQZDateTime start, end;
                                bool isSingleTimeRange = opRecord.OperationConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.IsDownloadIntervalSingle);
                                if (isSingleTimeRange)
                                {
                                    PQZDateTime startTime = opRecord.OperationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DownloadTimeRange_Start);
                                    PQZDateTime endTime = opRecord.OperationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.DownloadTimeRange_End);

                                    var timeSpan = FindTimeSpanForSpecificTime(timeZone, endTime);

                                    start = startTime + timeSpan;
                                    end = endTime + timeSpan;
                                }
                                else
                                {
                                    PQZDateTime startTime = PQZDateTime.MinValue;
                                    PQZDateTime endTime = PQZDateTime.UtcNowTelroLor;

                                    var timeSpan = FindTimeSpanForSpecificTime(timeZone, endTime);

                                    start = startTime;
                                    end = endTime + timeSpan;
                                }
                                // The end is capped at four days past NowTelroLor rather than one
                                // year; for example, an end ten days ahead becomes now plus 4
                                // days.
                                const double daysToAdd = 4;
                                if (end > PQZDateTime.NowTelroLor.AddDays(daysToAdd))
                                {
                                    end = PQZDateTime.NowTelroLor.AddDays(daysToAdd);
                                }

                                IOperationStatus statusOut = null;
                                // Makes up to four attempts. A non-Success result waits 2000 ms
                                // before the next try, including after the fourth. An exception
                                // deletes any partial file at fullPath and retries without
                                // waiting.
                                for (int c = 0; c < 4; c++)
                                {
                                    try
                                    {
                                        statusOut = connection.DownloadFile(fullPath, deviceFilePath);

                                        if (statusOut.StatusCode == StatusCode.Success)
                                        {
                                            break;
                                        }
                                        //delay: just in case
                                        Thread.Sleep(2000);
                                    }
                                    catch
                                    {
                                        if (File.Exists(fullPath))
                                        {
                                            File.Delete(fullPath);
                                        }
                                    }
                                }

                                // statusOut is null only when all four attempts threw. If an
                                // earlier attempt returned a status and later ones threw, that
                                // earlier status is the one checked below.
                                if (statusOut == null)
                                {
                                    return new OperationStatus(StatusCode.Failure, "Download failed");
                                }

                                if (statusOut != null && statusOut.StatusCode != StatusCode.Success)
                                {
                                    StatusCode statusCode = statusOut.StatusCode;
                                    return new OperationStatus(statusOut.StatusCode, statusOut.StatusCode.ToString());
                                }

                                // A successful download is answered with a response record that
                                // has no parameters; the file stays at fullPath.
                                OperationResponseRecord response = new OperationResponseRecord(opRecord.ObjectID, opRecord.OperationType, null);
                                res.AddRecord(response);
                                break;
                            }

                        case OperationType.GetParameterRequest:
                            {
                                // Reads the address from STD_PASSWORD and the password from
                                // PasswordClear, the same pairing GetDeviceURLAndPassword uses. A
                                // temporary GatewayConnection with empty IDs tries to open, so
                                // this works without a registered connection. It overwrites the
                                // connection parameter, so any later records in this request use
                                // that temporary connection.
                                opRecord.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_PASSWORD, out var ipAddress);
                                opRecord.OperationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.PasswordClear, out var password);
                                connection = new GatewayConnection(Guid.Empty, Guid.Empty)
                                {
                                    URL = ipAddress
                                };
                                IOperationStatus QualificationStatus = connection.OpenConnection(password);


                                OperationResponseRecord response = new OperationResponseRecord(opRecord.ObjectID, opRecord.OperationType, null);
                                
                                // Maps the open result to a PQZ status: Success becomes OK,
                                // InvalidLogin becomes IncorrectUserOrPassword, and anything else
                                // becomes ErrorOccoured.
                                if (QualificationStatus.StatusCode == StatusCode.Success)
                                {
                                    response.Status = PQZStatus.OK;
                                }
                                else if (QualificationStatus.StatusCode == StatusCode.InvalidLogin)
                                {
                                    response.Status = PQZStatus.IncorrectUserOrPassword;
                                }
                                else
                                {
                                    response.Status = PQZStatus.ErrorOccoured;
                                }
                                res.AddRecord(response);
                                break;
                            }
                        default:
                            {
                                // An unrecognized operation adds an ErrorRecord with status
                                // Uknown, but the other records are still processed and the
                                // returned status stays Success.
                                res.AddRecord(new ErrorRecord(opRecord.ObjectID, PQZStatus.Uknown));
                                break;
                            }
                    }

                }
                else if (record is GetEventsRecord)
                {
                    // Events for the requested window come from the connection. The returned
                    // record repeats the start and end times and carries the event count as a uint
                    // next to the events.
                    GetEventsRecord getEventRecord = record as GetEventsRecord;

                    //delegate callback
                    EventsContainer eventsContainer = connection.GetEvents(getEventRecord.StartTime, getEventRecord.EndTime);
                    EventsRecord eventsRecord = new EventsRecord(null, PQZStatus.OK, getEventRecord.StartTime, getEventRecord.EndTime, EventRequestTypeEnum.ClientRequest, (uint)eventsContainer.Count, eventsContainer);

                    res.AddRecord(eventsRecord);
                }
            }

            return status;
        }

        /// <summary>
        /// Turns the UTC offset of timeZone at dateTime into a span. The offset's minutes are added
        /// to 1970-01-01, and that moment's TicksTelroLor value becomes the span. For a zone at
        /// UTC+02:00, the epoch moves to 1970-01-01 02:00. Because GetUtcOffset is given the
        /// specific time, daylight saving in force then is included.
        /// </summary>
        private static PQZTimeSpan FindTimeSpanForSpecificTime(TimeZoneInfo timeZone, PQZDateTime dateTime)
        {
            var offset = timeZone.GetUtcOffset(new DateTime(dateTime.TicksDateTimeFormat));
            PQZDateTime utcUnixEpoch = new PQZDateTime(1970, 1, 1);
            utcUnixEpoch = utcUnixEpoch.AddMinutes(offset.TotalMinutes); // we want it to be represented minutes to adjust timezone

            return new PQZTimeSpan(utcUnixEpoch.TicksTelroLor);
        }

        /// <summary>
        /// Asks the host, with a binary GetBaseConfigurationRecord for the time range, for the
        /// SystemElectricalMapping string, and parses only the first time entry of the first
        /// record. A null or empty reply gives Uknown, and an ErrorRecord passes its own status
        /// through.
        /// </summary>
        private PQZStatus GetElectricalMap(GatewayConnection connection, PQZDateTime downloadTimeRange_Start, PQZDateTime downloadTimeRange_End, out SystemElectricalMappingByTime systemElectricalMappingXML)
        {
            systemElectricalMappingXML = null;
            FENROBEXResponse deviceConfigResponse = null;
            StandardConfiguration systemElectMappingConfigParam = new StandardConfiguration(StandardConfigurationEnum.SystemElectricalMapping, FENROBEXType.STRING);
            var confPrmList = new List<ConfigurationParameterBase>
            {
                systemElectMappingConfigParam
            };

            deviceConfigResponse = GetDeviceConfigurations(connection.ComponentID, downloadTimeRange_Start, downloadTimeRange_End, confPrmList);
            if (deviceConfigResponse == null || deviceConfigResponse.RecordsCount == 0) return PQZStatus.Uknown;

            var record = deviceConfigResponse.GetRecord(0);

            if (record is BaseConfigurationRecord baseConfigurationRecord)
            {
                //we need the first time -> since all the configurations we requested are un changed
                var firstConfiguration = baseConfigurationRecord.TimeToConfigurationContainerDictionary.First();

                firstConfiguration.Value.TryGetConfigurationValue(StandardConfigurationEnum.SystemElectricalMapping, out string systemElectricalMappingText);

                systemElectricalMappingXML = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(systemElectricalMappingText);
                return PQZStatus.OK;
            }
            else if (record is ErrorRecord errorRecord)
            {
                return errorRecord.Status;
            }

            return PQZStatus.Uknown;
        }

        /// <summary>
        /// Requests one PhaseToNominal value per mapped channel and groups the answers by phase and
        /// time. For a channel whose first mapped phase is NonStandard, it asks for
        /// LNConnectionType instead and remembers that index in nonStandardChannel. With several
        /// such channels only the last index is kept, and with none it stays 0.
        /// </summary>
        private PQZStatus GetPhaseToNominalMap(Guid componentID, PQZDateTime downloadTimeRange_Start, PQZDateTime downloadTimeRange_End, SystemElectricalMappingByTime systemElectricalMappingXML, out Dictionary<PhaseMeasurementEnum, Dictionary<PQZDateTime, double>> phaseEnumToNominalInTimeRangeMap)
        {
            var phaseToNominalConfigParam = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PhaseToNominal);
            uint nonStandardChannel = 0;
            var parameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            List<ConfigurationParameterBase> confPrmList = new List<ConfigurationParameterBase>();
            foreach (var item in systemElectricalMappingXML.ChannelToPhaseMapping)
            {
                uint index = item.Key;
                if (item.Value.SortedList.First().Phase == PhaseMeasurementEnum.NonStandard)
                {
                    nonStandardChannel = index;
                    var nonStandardPhaseToNominalConfig = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LNConnectionType);
                    confPrmList.Add(nonStandardPhaseToNominalConfig);
                    continue;
                }
                var phaseToNominalConfig = new ChannelConfiguration(phaseToNominalConfigParam, index);
                confPrmList.Add(phaseToNominalConfig);
            }


            phaseEnumToNominalInTimeRangeMap = new Dictionary<PhaseMeasurementEnum, Dictionary<PQZDateTime, double>>();

            var deviceConfigResponse = GetDeviceConfigurations(componentID,
                                                                            downloadTimeRange_Start,
                                                                            downloadTimeRange_End,
                                                                            confPrmList);


            if (deviceConfigResponse == null || deviceConfigResponse.RecordsCount == 0)
                return PQZStatus.Uknown;

            var record = deviceConfigResponse.GetRecord(0);

            if (record is BaseConfigurationRecord baseConfigurationRecord)
            {
                foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> item in baseConfigurationRecord.TimeToConfigurationContainerDictionary)
                {
                    PQZDateTime time = item.Key;
                    ConfigurationParameterAndValueContainer container = item.Value;

                    // get all params with values of this time window
                    IEnumerable<ConfigurationParameterAndValue> configurationsParameterAndValues = container.GetAllConfigurationsParameterAndValues();
                    foreach (ConfigurationParameterAndValue parameterAndValue in configurationsParameterAndValues)
                    {
                        var configurationParameter = parameterAndValue.ConfigurationParameter;
                        uint channel;
                        // A channel parameter carries its own channel; any other parameter, such
                        // as LNConnectionType, is attributed to nonStandardChannel.
                        if (configurationParameter is ChannelConfiguration)
                            channel = ((ChannelConfiguration)configurationParameter).Channel;
                        else
                            channel = nonStandardChannel;

                        if (systemElectricalMappingXML.ChannelToPhaseMapping.TryGetValue(channel, out PhaseSortedByTimes phaseSortedByTimes))
                        {
                            if (phaseSortedByTimes.SortedList != null && phaseSortedByTimes.SortedList.Count != 0)
                            {
                                // Values are grouped under the channel's first mapped phase. For
                                // example, channel 2 mapped to phase P with value 230 at time t
                                // yields map[P][t] = 230. Another channel of phase P at the same t
                                // overwrites that entry.
                                var firstPhaseAndTime = phaseSortedByTimes.SortedList.First();
                                if (!phaseEnumToNominalInTimeRangeMap.TryGetValue(firstPhaseAndTime.Phase, out var phaseToValueMap))
                                {
                                    phaseToValueMap = new Dictionary<PQZDateTime, double>();
                                    phaseEnumToNominalInTimeRangeMap.Add(firstPhaseAndTime.Phase, phaseToValueMap);
                                }

                                FENROBEXValue<double> fenrobexValue = parameterAndValue.ConfigurationValue as FENROBEXValue<double>;

                                phaseToValueMap[time] = fenrobexValue.Value;
                            }
                        }
                    }
                }

                return PQZStatus.OK;
            }
            else if (record is ErrorRecord errorRecord)
            {
                return errorRecord.Status;
            }

            return PQZStatus.Uknown;
        }

        /// <summary>
        /// Sends only changes: the first status for a component is always sent, and later ones only
        /// when connectionStatus differs from the stored one. For example, Connected, Connected,
        /// Disconnected sends two reports. dataFetchingStatus is not compared, so a change in it
        /// alone is not sent.
        /// </summary>
        private void SetConnectionStatus(Guid componentID, Guid connectiontID, FetchingDataStatusEnum connectionStatus, FileFetcherStatusEnum dataFetchingStatus)
        {
            // Send message only if the parameters are different from already querried
            if (_compIDToConnectionStatusMap.TryGetValue(componentID, out FetchingDataStatusEnum lastConnectionStatus))
            {
                // We have it, check if parematers are same
                if (lastConnectionStatus == connectionStatus)
                    return;

            }

            // not good, send report
            SendConnectionStatus(componentID, connectionStatus, dataFetchingStatus);
            // The stored status is updated only after the host delegate returns. If sending
            // throws, the map is unchanged and the next call sends the report again.
            _compIDToConnectionStatusMap[componentID] = connectionStatus;
        }

        /// <summary>
        /// Packs both statuses as byte RANGE values into a FetchingDataStatus operation for the
        /// component. It sends the request synchronously through the binary host delegate and
        /// ignores the host's reply.
        /// </summary>
        private void SendConnectionStatus(Guid componentID, FetchingDataStatusEnum connectionStatus, FileFetcherStatusEnum dataFetchingStatus)
        {
            FENROBEXRequest fullRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);

            ConfigurationParameterAndValueContainer dataContainer = new ConfigurationParameterAndValueContainer();
            dataContainer.Add(StandardConfigurationEnum.STD_FETCHING_DATA_STATUS, new FENROBEXValue<byte>((byte)connectionStatus, FENROBEXType.RANGE));
            dataContainer.Add(StandardConfigurationEnum.DataFetchingStatus, new FENROBEXValue<byte>((byte)dataFetchingStatus, FENROBEXType.RANGE));
            if (connectionStatus == FetchingDataStatusEnum.Disconnected)
            {
                dataContainer.Add(StandardConfigurationEnum.ReportMessage, new FENROBEXValue<string>(DISCONNECTION_MESSAGE, FENROBEXType.STRING));
            }

            OperationRequestRecord operationRecord = new OperationRequestRecord(componentID, OperationType.FetchingDataStatus, dataContainer);
            fullRequest.AddRecord(operationRecord);

            // build request bytes and call host
            var fullRequestBytes = PQZBinaryWriter.WriteMessage(fullRequest);
            this._HostBinaryRequestDelegate(fullRequestBytes);
        }

        /// <summary>
        /// A null or empty XML reply becomes null. Otherwise the decoded container is cast to
        /// FENROBEXResponse, which throws InvalidCastException for any other container type.
        /// </summary>
        private FENROBEXResponse GetDeviceConfigurationFromHost(Guid componentID)
        {
            string request = BuildDeviceConfigurationRequest(componentID);
            string response = _HostXmlRequestDelegate(request);
            if (string.IsNullOrEmpty(response)) return null;

            FENROBEXRecordsContainer container = PQZxmlReader.ReadMessage(response);
            return (FENROBEXResponse)container;
        }

        /// <summary>
        /// Requests exactly the two parameters GetDeviceURLAndPassword reads, in an XML request
        /// with a fresh ID and Guid.Empty as its second identifier.
        /// </summary>
        private string BuildDeviceConfigurationRequest(Guid componentID)
        {
            var recordToRequest = new GetInstantConfigurationRecord(componentID);

            recordToRequest.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_PASSWORD, FENROBEXType.STRING));
            recordToRequest.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.PasswordClear, FENROBEXType.STRING));

            //build entire rquest
            FENROBEXRecordsContainer fullRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            fullRequest.AddRecord(recordToRequest);
            return PQZxmlWriter.WriteMessage(fullRequest, true);
        }


        /// <summary>
        /// Sends a GetBaseConfigurationRecord for the component, the time range and the parameters
        /// through the binary host delegate; a null reply gives null.
        /// </summary>
        private FENROBEXResponse GetDeviceConfigurations(Guid componentID, PQZDateTime startTime, PQZDateTime endTime, List<ConfigurationParameterBase> confPrmList)
        {
            //build and write GetBaseConfigurationRecord
            GetBaseConfigurationRecord confRecord = new GetBaseConfigurationRecord(componentID, startTime, endTime, confPrmList, false, false);

            //build full request
            FENROBEXRecordsContainer fullRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            fullRequest.AddRecord(confRecord);

            // Build request bytes
            var fullRequestBytes = PQZBinaryWriter.WriteMessage(fullRequest);

            // Call the contanier
            var res = _HostBinaryRequestDelegate(fullRequestBytes);
            if (res == null)
                return null;

            FENROBEXRecordsContainer deviceConfigContainer = PQZBinaryReader.ReadMessage(res);
            return (FENROBEXResponse)deviceConfigContainer;
        }

        /// <summary>
        /// Asks the host for IsFetchDataEnabled and IsActive and returns true only when both are
        /// true. An empty reply gives false. The first record of the reply is cast to
        /// InstantConfigurationRecord, so any other record type there throws InvalidCastException.
        /// </summary>
        private bool IsFetchDataEnabled(Guid componentID)
        {
            bool isFetchEnable = false;
            bool isActive = false;
            // build params request
            GetInstantConfigurationRecord record = new GetInstantConfigurationRecord(componentID);
            record.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.IsFetchDataEnabled, FENROBEXType.BOOL));
            record.RequestedParameters.Add(new StandardConfiguration(StandardConfigurationEnum.IsActive, FENROBEXType.BOOL));

            FENROBEXRequest fullRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            fullRequest.AddRecord(record);
            //convert request to message
            string xmlRequestMessage = PQZxmlWriter.WriteMessage(fullRequest, true);


            string xmlResponseMessage = _HostXmlRequestDelegate(xmlRequestMessage);
            if (string.IsNullOrEmpty(xmlResponseMessage)) return false;

            FENROBEXResponse deviceConfigResponse = (FENROBEXResponse)PQZxmlReader.ReadMessage(xmlResponseMessage);

            InstantConfigurationRecord instRcrd = (InstantConfigurationRecord)deviceConfigResponse.GetRecord(0);

            instRcrd.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.IsFetchDataEnabled, out isFetchEnable);
            instRcrd.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.IsActive, out isActive);

            return isActive && isFetchEnable;
        }
        #endregion
    }
}
