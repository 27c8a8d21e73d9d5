/*
 * Prism event that carries the same payload type as RefreshLineDiagramTreeEvent.
 */
namespace FENROBEX.Client.OverviewModule.Events
{
    public class RefreshLineDiagramLocationsEvent:Microsoft.Practices.Prism.Events.CompositePresentationEvent<RefreshLineDiagramTreeEventArgs>
    {
    }
}
