/*
 * Four gateway states, Running through Error, with explicit values 0 to 3.
 */
namespace FENROBEX.Telbetec.Geteway.Enums
{
    public enum GatewayState
    {
        Running = 0,
        Suspended = 1,
        Closed = 2,
        Error = 3
    }

}
