/*
 * Prism event reusing the generic PQ real-time payload with SystemFaultStatus items: updated, new
 * and deleted lists for one server.
 */
using FENROBEX.Client.Infrastructers.Data.RTData;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.RealtimeEvents
{
    public class SystemFaultRealTimeEvent : CompositePresentationEvent<PQRealtimeEventArgs<SystemFaultStatus>> { }
}
