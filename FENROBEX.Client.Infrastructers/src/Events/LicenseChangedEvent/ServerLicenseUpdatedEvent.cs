/*
 * A Prism aggregator event that reuses the shared server-data-updated payload. It declares no
 * members of its own.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;

namespace FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent
{
    public class ServerLicenseUpdatedEvent : CompositePresentationEvent<ServerDataUpdatedEventArgs>
    {
    }
}
