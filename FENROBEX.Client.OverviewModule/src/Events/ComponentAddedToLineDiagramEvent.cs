/*
 * Prism event that reuses ComponentDropArgs as its payload, so subscribers receive the same drop
 * details that ComponentDropEvent carries.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ComponentAddedToLineDiagramEvent : CompositePresentationEvent<ComponentDropArgs>
    {
    }
}
