/*
 * Defines the generic real-time payload used for compliance, fault and system-fault updates. It
 * holds three status lists, updated, new and deleted, plus the server key and a validity flag. One
 * constructor copies three supplied lists; the other builds empty lists and takes the flag from
 * its caller. PQRealtimeEvent publishes it with ComplianceRealTimeStatus items.
 */
using FENROBEX.Client.Infrastructers.Data.RTData;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.RealtimeEvents
{
    public class PQRealtimeEvent : CompositePresentationEvent<PQRealtimeEventArgs<ComplianceRealTimeStatus>> { }

    public class PQRealtimeEventArgs<T> : EventArgs
    {
        public PQRealtimeEventArgs(
            IEnumerable<T> upstatuses, 
            IEnumerable<T> newStatuses, 
            IEnumerable<T> deletedStatuses,
            ServerCompositeKey key)
        {
            // Each list is copied, so later changes to the caller's collections do not reach
            // subscribers; any null argument makes the List constructor throw
            // ArgumentNullException.
            UpdatedStatuses = new List<T>(upstatuses);
            NewStatuses = new List<T>(newStatuses);
            DeletedStatuses = new List<T>(deletedStatuses);
            ServerKey = key;
            IsRefreshWasValid = true;
        }

        /// <summary>
        /// Used when there are no statuses to report: the three lists start empty, so subscribers
        /// can enumerate them without null checks.
        /// </summary>
        public PQRealtimeEventArgs(ServerCompositeKey key, bool isFailed)
        {
            // The bool argument is stored as IsRefreshWasValid exactly as passed, without
            // negation.
            IsRefreshWasValid = isFailed;
            ServerKey = key;
            UpdatedStatuses = new List<T>();
            NewStatuses = new List<T>();
            DeletedStatuses = new List<T>();
        }

        public IEnumerable<T> UpdatedStatuses { get; private set; }

        public IEnumerable<T> NewStatuses { get; private set; }

        public IEnumerable<T> DeletedStatuses { get; private set; }

        public ServerCompositeKey ServerKey { get; private set; }

        public bool IsRefreshWasValid { get; private set; }
    }
}
