/*
 * Lists four gateway states; Running is the default zero value.
 */
namespace FENROBEX.LINAX.PQ5000.Gateway
{
    public enum GatewayState
    {
        Running,
        Suspended,
        Closed,
        Error
    }
}
