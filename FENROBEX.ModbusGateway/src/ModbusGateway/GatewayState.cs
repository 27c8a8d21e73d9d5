/*
 * Lists the gateway's possible run conditions, with a separate error state.
 */
namespace FENROBEX.ModbusGateway
{
	public enum GatewayState
	{
		Running = 0,
		Suspended = 1,
		Closed = 2,
		Error = 3
	}
}
