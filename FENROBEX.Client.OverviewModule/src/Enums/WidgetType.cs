/*
 * Kinds of overview widget: compliance, PQ events and system events.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum WidgetType
    {
        Compliance,
        PQEvents,
        SystemEvents,
    }
}
