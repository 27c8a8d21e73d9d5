using FENROBEX.AddOn.Views;
using FENROBEX.Telbetec.Geteway.Enums;
using FENROBEX.Telbetec.Gateway.Models;

namespace FENROBEX.Telbetec.Gateway
{
    /// <summary>
    /// The gateway's state members of IGateway: Open sets Running; Close, Suspend and Resume set the state the
    /// same way, under the same lock, and Status reports it.
    /// </summary>
    public sealed partial class TelbetecGateway
    {
        public string Status
        {
            get
            {
                lock (_gateStateLock)
                {
                    return _state.ToString();
                }
            }
        }

        public IOperationStatus Close()
        {
            SetThreadSafeGatewayState(GatewayState.Closed);
            return new OperationStatus(StatusCode.Success, "Gateway was successfully closed");
        }

        public IOperationStatus Suspend()
        {
            SetThreadSafeGatewayState(GatewayState.Suspended);
            return new OperationStatus(StatusCode.Success, "Gateway was successfully suspended");
        }

        public IOperationStatus Resume()
        {
            SetThreadSafeGatewayState(GatewayState.Running);
            return new OperationStatus(StatusCode.Success, "Gateway was successfully resumed");
        }
    }
}
