/*
 * Keeps one gateway connection for a component, opens it lazily on the first request or when the
 * caller forces it, and sends request bytes over it. RequestFromDevice gets the ID through
 * GetConnectionID, which uses double-checked locking around OpenConnection. When a connection was
 * due to open, it rewrites the request with the new ID and clears the caller's force flag.
 * CloseConnection closes the current ID and resets it to Guid.Empty, so the next request reopens.
 */
using FENROBEX.AddOn.HostView;
using FENROBEX.AddOn.HostView.Gateway;
using FENROBEX.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using System;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers.RealTimePQZ
{
    public class RealTimePQZGatewayWrapper
    {
        private Guid _compID = Guid.Empty;
        /// <summary>
        /// Guid.Empty stands for no open connection; it is read without the lock and written under
        /// it.
        /// </summary>
        private Guid _connectionID = Guid.Empty;
        private object _connectionIDLock = null;

        private IGateway _gateway;

        public RealTimePQZGatewayWrapper(IGateway gateway, Guid compID)
        {
            _gateway = gateway;
            _compID = compID;
            _connectionID = Guid.Empty;
            _connectionIDLock = new object();
        }
        public Guid ConnectionID
        {
            get { return _connectionID; }
        }

        public IOperationStatus CloseConnection()
        {
            IOperationStatus status;
            lock (_connectionIDLock)
            {
                // Closes whatever ID is held, then resets it, so the next RequestFromDevice opens
                // a new connection.
                status= _gateway.CloseConnection(_connectionID);
                _connectionID = Guid.Empty;
            }
            return status;
        }

        public IOperationStatus RequestFromDevice(RealTimeRequestInfo requetsInfoRealTime,  ref bool forceOpenConnection, out byte[] byteResponse, out Guid connectionID)
        {
            byteResponse = null;
            // Computed before GetConnectionID because that call replaces _connectionID and would
            // hide that a new connection was opened.
            bool isOpenNewConnection = (_connectionID == Guid.Empty) | forceOpenConnection;
            var status = GetConnectionID(forceOpenConnection, out connectionID);

            if (isOpenNewConnection)
            {
                // Rebuilds the request bytes so they carry the new connection ID, and clearing the
                // ref flag stops the caller from forcing another reopen next time.
                requetsInfoRealTime.UpdateSessionID(connectionID);
                forceOpenConnection = false;
            }
            if (status.StatusCode != FENROBEX.AddOn.HostView.StatusCode.OK)
            {
                return status;
            }
            return _gateway.RequestDevice( connectionID, requetsInfoRealTime.RequestID, requetsInfoRealTime.Request, out byteResponse);
        }

        private IOperationStatus GetConnectionID(bool forceOpenConnection, out Guid connectionID)
        {
            IOperationStatus status = new PQZGatewayOperationStatus(FENROBEX.AddOn.HostView.StatusCode.OK, "");
            if ((_connectionID == Guid.Empty) | forceOpenConnection)
            {
                lock (_connectionIDLock)
                {
                    // The second test inside the lock stops two threads that both saw Empty from
                    // opening two connections; a forced call opens again in every case.
                    if ((_connectionID == Guid.Empty) | forceOpenConnection)
                    {
                        status = OpenConnection(out connectionID);
                    }
                }
            }
            // Read from the field, so the caller gets the newly opened ID, the existing one, or
            // whatever remains if opening failed.
            connectionID = _connectionID;
            return status;
        }

        private IOperationStatus OpenConnection(out Guid connectionID)
        {
            connectionID = Guid.Empty;
            Guid outSessionID = Guid.Empty;
            // The session ID is stored only on an OK status; otherwise the field keeps its
            // previous value.
            IOperationStatus status =_gateway.OpenConnection(_compID, null, null, null, null, out outSessionID);
            if (status.StatusCode != FENROBEX.AddOn.HostView.StatusCode.OK)
            {
                connectionID = Guid.Empty;
                return status;
            }
            _connectionID = outSessionID;
            return status;
        }
    }
}
