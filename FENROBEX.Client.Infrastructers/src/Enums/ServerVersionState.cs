/*
 * How a server's version compares to the client's; None is 0.
 */
namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ServerVersionState
    {
        None,
        Equal,
        DifferentFromClient
    }
}
