/*
 * Prism event carrying ComponentDropArgs, with its own separate subscriber list.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ComponentDropOnLineDiagramEvent : CompositePresentationEvent<ComponentDropArgs>
    {
    }
}
