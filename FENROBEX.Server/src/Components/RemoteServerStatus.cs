/*
 * Two states, LastConnectionSusccessfuly as zero and LastConnectionFailed as one, numbered
 * implicitly.
 */
namespace FENROBEX.Server.Components
{
    public enum RemoteServerStatus
    {
        LastConnectionSusccessfuly,
        LastConnectionFailed
    }
}
