/*
 * A Prism aggregator event whose payload is any concrete subclass of the abstract checked-changed
 * argument base.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents
{
    public class ComponentIsCheckedChangedEvent : CompositePresentationEvent<ComponentIsCheckedChangedEventArgsBase>
    {

    }
}
