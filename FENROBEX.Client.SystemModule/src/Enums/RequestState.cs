/*
 * Names three kinds of request: component configuration, server configuration, statuses only.
 */
namespace FENROBEX.Client.SystemModule.Enums
{
    public enum RequestState
    {
        ComponentsConfiguration,
        ServerConfiguration,
        ComponentStatusesOnly
    }
}
