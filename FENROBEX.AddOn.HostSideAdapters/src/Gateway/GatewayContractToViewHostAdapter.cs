using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Contracts.Gateway;
using FENROBEX.AddOn.HostView;
using FENROBEX.AddOn.HostView.Gateway;

namespace FENROBEX.AddOn.HostSideAdapters.Gateway
{
    /// <summary>
    /// The host's gateway (FENROBEX.AddOn.HostView.Gateway.IGateway) over the gateway contract. The host's
    /// connection callbacks are handed over wrapped, so that they get the host view's statuses.
    /// </summary>
    [HostAdapter]
    public class GatewayContractToViewHostAdapter : AddOnBaseContractToViewHostAdapter, IGateway
    {
        private readonly IGatewayContract _contract;

        public GatewayContractToViewHostAdapter(IGatewayContract contract) : base(contract)
        {
            _contract = contract;
        }

        public IOperationStatus Open()
        {
            return StatusAdapters.ContractToGatewayView(_contract.Open());
        }

        public IOperationStatus Close()
        {
            return StatusAdapters.ContractToGatewayView(_contract.Close());
        }

        public IOperationStatus Suspend()
        {
            return StatusAdapters.ContractToGatewayView(_contract.Suspend());
        }

        public IOperationStatus Resume()
        {
            return StatusAdapters.ContractToGatewayView(_contract.Resume());
        }

        public IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, string, IOperationStatus, Exception> xmlCallback, Action<Guid, Guid, byte[], IOperationStatus, Exception> binaryCallback, Action<Guid, string, IOperationStatus, Exception> xmlBurstCallback, Action<Guid, byte[], IOperationStatus, Exception> binaryBurstCallback, out Guid connectionID)
        {
            Action<Guid, Guid, string, OperationStatusData, Exception> xmlContractCallback = null;
            if (xmlCallback != null)
            {
                xmlContractCallback = (connection, request, response, status, ex) => xmlCallback(connection, request, response, StatusAdapters.ContractToGatewayView(status), ex);
            }
            Action<Guid, Guid, byte[], OperationStatusData, Exception> binaryContractCallback = null;
            if (binaryCallback != null)
            {
                binaryContractCallback = (connection, request, response, status, ex) => binaryCallback(connection, request, response, StatusAdapters.ContractToGatewayView(status), ex);
            }
            Action<Guid, string, OperationStatusData, Exception> xmlBurstContractCallback = null;
            if (xmlBurstCallback != null)
            {
                xmlBurstContractCallback = (connection, data, status, ex) => xmlBurstCallback(connection, data, StatusAdapters.ContractToGatewayView(status), ex);
            }
            Action<Guid, byte[], OperationStatusData, Exception> binaryBurstContractCallback = null;
            if (binaryBurstCallback != null)
            {
                binaryBurstContractCallback = (connection, data, status, ex) => binaryBurstCallback(connection, data, StatusAdapters.ContractToGatewayView(status), ex);
            }
            return StatusAdapters.ContractToGatewayView(_contract.OpenConnection(componentID, xmlContractCallback, binaryContractCallback, xmlBurstContractCallback, binaryBurstContractCallback, out connectionID));
        }

        public IOperationStatus CloseConnection(Guid connectionID)
        {
            return StatusAdapters.ContractToGatewayView(_contract.CloseConnection(connectionID));
        }

        public IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, byte[] request)
        {
            return StatusAdapters.ContractToGatewayView(_contract.RequestDeviceAsync(ConnectionID, requestID, request));
        }

        public IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, string request)
        {
            return StatusAdapters.ContractToGatewayView(_contract.RequestDeviceAsync(ConnectionID, requestID, request));
        }

        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, string request, out string response)
        {
            return StatusAdapters.ContractToGatewayView(_contract.RequestDevice(ConnectionID, requestID, request, out response));
        }

        public IOperationStatus RequestDevice(Guid ConnectionID, Guid requestID, byte[] request, out byte[] response)
        {
            return StatusAdapters.ContractToGatewayView(_contract.RequestDevice(ConnectionID, requestID, request, out response));
        }
    }
}
