/*
 * Diagram parameter states, with the same three names as DiagramParameterColorType.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum DiagramParameterStatus
    {
        Connected,
        Error,
        Event,
    }
}
