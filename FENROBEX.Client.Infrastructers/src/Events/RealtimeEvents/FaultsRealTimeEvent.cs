/*
 * Prism event reusing the generic PQ real-time payload with FaultStatus items, split into updated,
 * new and deleted lists for one server.
 */
using FENROBEX.Client.Infrastructers.Data.RTData;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.RealtimeEvents
{
    public class FaultsRealTimeEvent : CompositePresentationEvent<PQRealtimeEventArgs<FaultStatus>> { }
}
