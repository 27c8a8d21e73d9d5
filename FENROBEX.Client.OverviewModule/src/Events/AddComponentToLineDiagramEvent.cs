/*
 * Prism event, obtained through the event aggregator, that delivers an
 * AddComponentToLineDiagramArgs payload to its subscribers.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class AddComponentToLineDiagramEvent : CompositePresentationEvent<AddComponentToLineDiagramArgs>
    {
    }
}
