/*
 * Lists the four states a gateway can be in: running, suspended, closed or error.
 */
namespace FENROBEX.Json.G4
{
    public enum GatewayState
    {
        Running,
        Suspended,
        Closed,
        Error
    }
}
