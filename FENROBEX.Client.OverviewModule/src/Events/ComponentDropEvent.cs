/*
 * Prism event whose subscribers receive a ComponentDropArgs payload.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ComponentDropEvent:CompositePresentationEvent<ComponentDropArgs>
    {
    }
}
