/*
 * A Prism aggregator event carrying SwitchToPQModuleEventArgs. It declares no members of its own.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;

namespace FENROBEX.Client.Infrastructers.Events
{
    public class SwitchTOPQModuleEvent : CompositePresentationEvent<SwitchToPQModuleEventArgs> { }
}
