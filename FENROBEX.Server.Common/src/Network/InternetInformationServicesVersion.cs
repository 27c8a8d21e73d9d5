/*
 * Lists server versions in ascending order, IIS4 at 0 through IIS7 at 4.
 */
namespace FENROBEX.Server.Common.Network
{
    public enum InternetInformationServicesVersion
    {
        IIS4,
        IIS5,
        IIS51,
        IIS6,
        IIS7
    }
}
