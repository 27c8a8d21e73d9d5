/*
 * Adapts a gateway add-in to the server's record containers and routes its asynchronous messages
 * back to the caller that opened each connection. Requests go out as containers serialized by
 * PQZBinaryWriter, and replies come back through PQZBinaryReader. OpenConnection gives the add-in
 * this wrapper's own four handlers and, on success, stores the caller's request and burst
 * callbacks under the returned connection ID. Each handler parses the incoming XML or binary
 * message and looks up the callback by connection ID, and CloseConnection removes both entries.
 * _callbackLock guards the two maps, and _gatewayeLock serializes Open and Close.
 */
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.Threading;
using FENROBEX.AddOn.HostView;
using FENROBEX.AddOn.HostView.Gateway;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers
{
    public class GatewayWrapper : BaseWrapper<IGateway>
    {
        #region Fields

        protected ReaderWriterLockSlim _gatewayeLock;
        /// <summary>
        /// Holds the callbacks for replies to individual requests, keyed by connection ID. It is
        /// read and written only under _callbackLock.
        /// </summary>
        protected Dictionary<Guid, Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>> _callbackMap;
        private ReaderWriterLockSlim _callbackLock;
        /// <summary>
        /// Holds the callbacks for burst messages, which carry no request ID. It shares
        /// _callbackLock with _callbackMap.
        /// </summary>
        protected Dictionary<Guid, Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>> _burstkMap;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GatewayWrapper class.
        /// </summary>
        /// <param name="gatewayToken">The gateway to connect it.</param>
        /// <param name="isLicenceValid">Is Licence Valid</param>
        internal GatewayWrapper(AddInToken gatewayToken, bool isLicenceValid, bool isEmbedded)
            : base(gatewayToken, isLicenceValid, isEmbedded)
        {
            // These fields are created after the base constructor has run StartAddon, so they are
            // still null during activation.
            _gatewayeLock = new ReaderWriterLockSlim();
            _callbackMap = new Dictionary<Guid, Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>>();
            _burstkMap = new Dictionary<Guid, Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>>();
            _callbackLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// Initializes a new instance of the GatewayWrapper class.
        /// </summary>
        internal GatewayWrapper()
            : base(true)
        {
            // This embedded wrapper has no token and activates nothing, so Addon stays null unless
            // a subclass assigns it.
            _gatewayeLock = new ReaderWriterLockSlim();
            _callbackMap = new Dictionary<Guid, Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>>();
            _burstkMap = new Dictionary<Guid, Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>>();
            _callbackLock = new ReaderWriterLockSlim();
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// type of addon, connector: device, gateway to pq application, converter or task.
        /// </summary>
        public override AddOnTypeEnum GetAddOnType()
        {
            return AddOnTypeEnum.Gateway;
        }

        #endregion //Properties

        #region Methods
        #region IConnectorBase Members
        public string Status
        {
            get
            {
                if (Addon != null)
                    return Addon.Status;
                // The same text appears after Dispose, because Dispose clears Addon.
                return "Not licenced";
            }
        }

        public virtual void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {

            if (Addon != null)
            {
                Addon.Initialize(configuration, binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest);
                // Set only when the call reached the add-in. Without an add-in the call is ignored
                // and IsInitialized keeps its value.
                IsInitialized = true;
            }
        }

        #endregion //IConnectorBase Members

        #region IGateway Members

        public FENROBEXRecordsContainer RequestGateway(FENROBEXRecordsContainer request)
        {
            if (Addon != null)
            {
                var byteReq = PQZBinaryWriter.WriteMessage(request);
                // A synchronous round trip: the container is serialized to bytes, sent through
                // Request, and the returned bytes are parsed back into a container.
                return PQZBinaryReader.ReadMessage(Addon.Request(byteReq));
            }

            return null;
        }

        public IOperationStatus Open()
        {
            IOperationStatus result = null;
            try
            {
                // The write lock makes Open and Close exclusive of each other. No other gateway
                // call takes this lock.
                _gatewayeLock.EnterWriteLock();
                if (Addon != null)
                {
                    result = Addon.Open();
                }
            }
            finally
            {
                _gatewayeLock.ExitWriteLock();
            }

            return result;
        }

        public IOperationStatus Close()
        {
            try
            {
                _gatewayeLock.EnterWriteLock();
                if (Addon != null)
                {
                    // Returning inside try still runs the finally block, so the lock is released
                    // on every path, exceptions included.
                    return Addon.Close();
                }

                return null;
            }
            finally
            {
                _gatewayeLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Suspend and Resume take no lock, so they may overlap with Open or Close.
        /// </summary>
        public IOperationStatus Suspend()
        {
            if (Addon != null)
            {
                return Addon.Suspend();
            }

            return null;
        }

        public IOperationStatus Resume()
        {
            if (Addon != null)
            {
                return Addon.Resume();
            }

            return null;
        }


        public virtual IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> callback, Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> burstCallback, out Guid connectionID, bool isEnableOpenConnection = true)
        {
            if (Addon == null)
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "Addon " + GetName() + " == NULL!!!!", System.Diagnostics.EventLogEntryType.Warning, 777);
                connectionID = Guid.Empty;
                return null;
            }

            // The add-in receives the wrapper's handlers, not the caller's callbacks, so every
            // message is parsed and looked up by connection ID before it reaches the caller.
            var result = Addon.OpenConnection(componentID, XMLCallBack, BinaryCallBack, XMLBurst, BinaryBurst, out connectionID);

            // Callbacks are stored only on Success. On any other status nothing is registered, and
            // connectionID is whatever the add-in returned.
            if (result.StatusCode == StatusCode.Success)
            {
                _callbackLock.EnterWriteLock();
                try
                {
                    // The indexer overwrites an existing entry, so a reused connection ID replaces
                    // the earlier callbacks.
                    _callbackMap[connectionID] = callback;
                    _burstkMap[connectionID] = burstCallback;
                }
                finally
                {
                    _callbackLock.ExitWriteLock();
                }
            }

            return result;
        }

        public virtual IOperationStatus CloseConnection(Guid connectionID)
        {
            // Entries are removed before the add-in closes the connection, so messages that arrive
            // during or after the close find no entry and are dropped. Removing an unknown ID does
            // nothing.
            _callbackLock.EnterWriteLock();
            try
            {
                _callbackMap.Remove(connectionID);
                _burstkMap.Remove(connectionID);
            }
            finally
            {
                _callbackLock.ExitWriteLock();
            }

            if (Addon == null)
                return null;
            return Addon.CloseConnection(connectionID);
        }



        public virtual IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request, GatewayConnectionTypeEnum gatewayConnectionType)
        {
            // The connection type is not used, and the call goes to the three-argument overload.
            return RequestDeviceAsync(ConnectionID, requestID, request);
        }
        public virtual IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request)
        {
            // Serialization happens before the null check, so the writer runs even when no add-in
            // is active.
            var b = PQZBinaryWriter.WriteMessage(request);
            if (Addon == null)
                return null;
            return Addon.RequestDeviceAsync(ConnectionID, requestID, b);
        }

        public virtual IOperationStatus RequestDevice(Guid componentID, Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request, out FENROBEXRecordsContainer response, bool isRealTimeOperationRequest = false)
        {
            if (Addon == null)
            {
                response = null;
                return null;
            }

            response = null;

            byte[] responseb = null;
            var b = PQZBinaryWriter.WriteMessage(request);
            var result = Addon.RequestDevice(ConnectionID, requestID, b, out responseb);
            // The reply is parsed only on Success. On any other status response stays null and the
            // returned status explains why.
            if (result.StatusCode == StatusCode.Success)
            {
                response = PQZBinaryReader.ReadMessage(responseb);
            }

            return result;
        }


        public virtual IOperationStatus RequestBinary(Guid componentID, Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request, out FENROBEXRecordsContainer response)
        {
            if (Addon == null)
            {
                response = null;
                return null;
            }

            response = null;

            byte[] responseb = null;
            var b = PQZBinaryWriter.WriteMessage(request);
            // Follows the same path as RequestDevice, through the add-in's RequestDevice, and
            // parses the reply only on Success.
            var result = Addon.RequestDevice(ConnectionID, requestID, b, out responseb);
            if (result.StatusCode == StatusCode.Success)
            {
                response = PQZBinaryReader.ReadMessage(responseb);
            }

            return result;
        }

        public string Request(string request)
        {
            if (Addon == null)
                return null;
            return Addon.Request(request);
        }

        public byte[] Request(byte[] request)
        {
            if (Addon == null)
                return null;

            return Addon.Request(request);
        }

        #endregion //IGateway Members

        /// <summary>
        /// A parse failure is swallowed. The caller's callback still runs, with a null container
        /// plus the add-in's status and exception, so callbacks must accept null.
        /// </summary>
        protected virtual void XMLCallBack(Guid connection, Guid requestID, string message, IOperationStatus status, Exception ex)
        {
            FENROBEXRecordsContainer container = null;
            try
            {
                container = PQZxmlReader.ReadMessage(message);
            }
            catch (Exception)
            {
            }

            LinkMessage(_callbackMap, connection, requestID, container, status, ex);
        }

        protected virtual void XMLBurst(Guid connection, string message, IOperationStatus status, Exception ex)
        {
            FENROBEXRecordsContainer container = null;
            try
            {
                container = PQZxmlReader.ReadMessage(message);
            }
            catch (Exception)
            {
            }

            LinkBirstMessage(_burstkMap, connection, container, status, ex);
        }

        protected virtual void BinaryCallBack(Guid connection, Guid requestID, byte[] message, IOperationStatus status, Exception ex)
        {
            FENROBEXRecordsContainer container = null;
            try
            {

                // The finally block runs LinkMessage whether reading succeeds or throws, so the
                // returns in try and catch do not skip delivery. A parse failure delivers a null
                // container.
                container = PQZBinaryReader.ReadMessage(message);

                return;
            }
            catch
            {
                return;
            }
            finally
            {
                LinkMessage(_callbackMap, connection, requestID, container, status, ex);
            }
        }
        protected virtual void BinaryBurst(Guid connection, byte[] message, IOperationStatus status, Exception ex)
        {
            FENROBEXRecordsContainer container = null;
            try
            {
                container = PQZBinaryReader.ReadMessage(message);
            }
            catch (Exception)
            {
            }

            LinkBirstMessage(_burstkMap, connection, container, status, ex);
        }


        /// <summary>
        /// The read lock covers only the lookup, and the callback runs after it is released. A
        /// callback may call OpenConnection or CloseConnection, which need the write lock, and
        /// ReaderWriterLockSlim throws LockRecursionException to a thread that asks for it while
        /// holding the read lock. An unknown connection ID leaves action null, and the message is
        /// dropped.
        /// </summary>
        protected void LinkBirstMessage(Dictionary<Guid, Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>> map, Guid connection, FENROBEXRecordsContainer message, IOperationStatus status, Exception ex)
        {
            _callbackLock.EnterReadLock();
            Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> action;
            try
            {
                map.TryGetValue(connection, out action);
            }
            finally
            {
                _callbackLock.ExitReadLock();
            }

            if (action != null)
            {
                action(connection, message, status, ex);
            }
        }

        /// <summary>
        /// Uses the same lookup-then-invoke pattern as LinkBirstMessage. The request ID is passed
        /// through so the caller can match the reply to its request.
        /// </summary>
        protected void LinkMessage(Dictionary<Guid, Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception>> map, Guid connection, Guid requestID, FENROBEXRecordsContainer message, IOperationStatus status, Exception ex)
        {
            _callbackLock.EnterReadLock();
            Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> action;
            try
            {
                map.TryGetValue(connection, out action);
            }
            finally
            {
                _callbackLock.ExitReadLock();
            }

            if (action != null)
            {
                action(connection, requestID, message, status, ex);
            }
        }

        #endregion //Methods
    }
}
