/*
 * Prism event carrying an overview status per component ID for one server, with both values fixed
 * at construction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.RealtimeEvents
{
    public class PQRealtimeStatusEvent : CompositePresentationEvent<PQRealtimeStatusEventsArgs> { }

    public class PQRealtimeStatusEventsArgs : EventArgs
    {
        public PQRealtimeStatusEventsArgs(Dictionary<Guid, OverviewStatus> statuses, ServerCompositeKey serverKey)
        {
            Server = serverKey;
            // The dictionary is stored by reference, not copied, so the publisher's later changes
            // to it are visible to subscribers.
            Statuses = statuses;
        }

        public ServerCompositeKey Server { get; private set; }

        public Dictionary<Guid, OverviewStatus> Statuses { get; private set; }
    }

}
