/*
 * Diagram parameter color categories: connected, error and event.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum DiagramParameterColorType
    {
        Connected,
        ERROR,
        Event,
    }
}
