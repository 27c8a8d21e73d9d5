/*
 * A Prism aggregator event whose payload is a ViewToken. It declares no members.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.ViewTokenEvents
{
    public class ViewTokenAddedEvent : CompositePresentationEvent<ViewToken> { }
}
