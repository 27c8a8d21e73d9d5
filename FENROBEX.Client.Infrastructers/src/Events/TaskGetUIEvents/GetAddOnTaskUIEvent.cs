/*
 * A Prism aggregator event carrying GetAddOnTaskUIEventArgs. It adds no members to the Prism base.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;

namespace FENROBEX.Client.Infrastructers.Events.TaskGetUIEvents
{
    public class GetAddOnTaskUIEvent : CompositePresentationEvent<GetAddOnTaskUIEventArgs>
    {
    }
}
