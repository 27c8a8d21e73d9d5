/*
 * Prism event in this module that reuses the infrastructure SelectComponentArgs payload type.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class OverviewSelectComponentEvent : CompositePresentationEvent<SelectComponentArgs>
    {
    }

}
