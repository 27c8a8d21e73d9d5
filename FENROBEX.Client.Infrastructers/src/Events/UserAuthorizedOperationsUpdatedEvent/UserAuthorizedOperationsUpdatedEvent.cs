/*
 * A Prism aggregator event that reuses the shared server-data-updated payload type. It adds no
 * members of its own.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;

namespace FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent
{
    public class UserAuthorizedOperationsUpdatedEvent : CompositePresentationEvent<ServerDataUpdatedEventArgs>
    {
    }
}
