using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Contracts.Gateway;
using FENROBEX.AddOn.Views;

namespace FENROBEX.AddOn.AddInSideAdapters.Gateway
{
    /// <summary>
    /// Adapts a gateway add-in (FENROBEX.AddOn.Views.IGateway) to the gateway contract. The host's connection
    /// callbacks are handed to the gateway wrapped, so that the statuses it reports cross as data.
    /// </summary>
    [AddInAdapter]
    public class GatewayViewToContractAddInAdapter : AddOnBaseViewToContractAdapter, IGatewayContract
    {
        private readonly IGateway _view;

        public GatewayViewToContractAddInAdapter(IGateway view) : base(view)
        {
            _view = view;
        }

        public OperationStatusData Open()
        {
            return StatusAdapters.ViewToContract(_view.Open());
        }

        public OperationStatusData Close()
        {
            return StatusAdapters.ViewToContract(_view.Close());
        }

        public OperationStatusData Suspend()
        {
            return StatusAdapters.ViewToContract(_view.Suspend());
        }

        public OperationStatusData Resume()
        {
            return StatusAdapters.ViewToContract(_view.Resume());
        }

        public OperationStatusData OpenConnection(Guid componentID, Action<Guid, Guid, string, OperationStatusData, Exception> xmlCallback, Action<Guid, Guid, byte[], OperationStatusData, Exception> binaryCallback, Action<Guid, string, OperationStatusData, Exception> xmlBurstCallback, Action<Guid, byte[], OperationStatusData, Exception> binaryBurstCallback, out Guid connectionID)
        {
            Action<Guid, Guid, string, IOperationStatus, Exception> xmlViewCallback = null;
            if (xmlCallback != null)
            {
                xmlViewCallback = (connection, request, response, status, ex) => xmlCallback(connection, request, response, StatusAdapters.ViewToContract(status), ex);
            }
            Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryViewCallback = null;
            if (binaryCallback != null)
            {
                binaryViewCallback = (connection, request, response, status, ex) => binaryCallback(connection, request, response, StatusAdapters.ViewToContract(status), ex);
            }
            Action<Guid, string, IOperationStatus, Exception> xmlBurstViewCallback = null;
            if (xmlBurstCallback != null)
            {
                xmlBurstViewCallback = (connection, data, status, ex) => xmlBurstCallback(connection, data, StatusAdapters.ViewToContract(status), ex);
            }
            Action<Guid, byte[], IOperationStatus, Exception> binaryBurstViewCallback = null;
            if (binaryBurstCallback != null)
            {
                binaryBurstViewCallback = (connection, data, status, ex) => binaryBurstCallback(connection, data, StatusAdapters.ViewToContract(status), ex);
            }
            return StatusAdapters.ViewToContract(_view.OpenConnection(componentID, xmlViewCallback, binaryViewCallback, xmlBurstViewCallback, binaryBurstViewCallback, out connectionID));
        }

        public OperationStatusData CloseConnection(Guid connectionID)
        {
            return StatusAdapters.ViewToContract(_view.CloseConnection(connectionID));
        }

        public OperationStatusData RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request)
        {
            return StatusAdapters.ViewToContract(_view.RequestDeviceAsync(connectionID, requestID, request));
        }

        public OperationStatusData RequestDeviceAsync(Guid connectionID, Guid requestID, string request)
        {
            return StatusAdapters.ViewToContract(_view.RequestDeviceAsync(connectionID, requestID, request));
        }

        public OperationStatusData RequestDevice(Guid connectionID, Guid requestID, string request, out string response)
        {
            return StatusAdapters.ViewToContract(_view.RequestDevice(connectionID, requestID, request, out response));
        }

        public OperationStatusData RequestDevice(Guid connectionID, Guid requestID, byte[] request, out byte[] response)
        {
            return StatusAdapters.ViewToContract(_view.RequestDevice(connectionID, requestID, request, out response));
        }
    }
}
