/*
 * Prism event carrying LineDiagramChangedArgs to its subscribers.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class LineDiagramChangedEvent:CompositePresentationEvent<LineDiagramChangedArgs>
    {
    }
}
