using System;
using System.AddIn.Pipeline;

namespace FENROBEX.AddOn.Contracts.Gateway
{
    /// <summary>
    /// Contract of a gateway add-on (host view FENROBEX.AddOn.HostView.Gateway.IGateway, add-in view
    /// FENROBEX.AddOn.Views.IGateway). The statuses handed to the connection callbacks cross as
    /// OperationStatusData too.
    /// </summary>
    [AddInContract]
    public interface IGatewayContract : IAddOnBaseContract
    {
        OperationStatusData Open();

        OperationStatusData Close();

        OperationStatusData Suspend();

        OperationStatusData Resume();

        OperationStatusData OpenConnection(Guid componentID, Action<Guid, Guid, string, OperationStatusData, Exception> xmlCallback, Action<Guid, Guid, byte[], OperationStatusData, Exception> binaryCallback, Action<Guid, string, OperationStatusData, Exception> xmlBurstCallback, Action<Guid, byte[], OperationStatusData, Exception> binaryBurstCallback, out Guid connectionID);

        OperationStatusData CloseConnection(Guid connectionID);

        OperationStatusData RequestDeviceAsync(Guid connectionID, Guid requestID, byte[] request);

        OperationStatusData RequestDeviceAsync(Guid connectionID, Guid requestID, string request);

        OperationStatusData RequestDevice(Guid connectionID, Guid requestID, string request, out string response);

        OperationStatusData RequestDevice(Guid connectionID, Guid requestID, byte[] request, out byte[] response);
    }
}
