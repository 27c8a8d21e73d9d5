/*
 * The four states a gateway can report: running, suspended, closed, error.
 */
namespace FENROBEX.PDC.Enums
{
	public enum GatewayState
    {
		Running,
		Suspended,
		Closed,
		Error
    }
}
