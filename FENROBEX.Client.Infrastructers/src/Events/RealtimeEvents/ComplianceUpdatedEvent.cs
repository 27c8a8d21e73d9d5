/*
 * Prism event carrying a snapshot of compliance real-time statuses, copied into a new list when
 * the payload is built.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data.RTData;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.RealtimeEvents
{
    public class ComplianceUpdatedEvent : CompositePresentationEvent<ComplianceUpdateEventArgs> {}

        public class ComplianceUpdateEventArgs : EventArgs
    {
        public ComplianceUpdateEventArgs(IEnumerable<ComplianceRealTimeStatus> statuses)
        {
            // The copy keeps later changes to the caller's collection out of the event; a null
            // argument makes the List constructor throw ArgumentNullException.
            ComplianceStatuses = new List<ComplianceRealTimeStatus>(statuses);
        }

        public IEnumerable<ComplianceRealTimeStatus> ComplianceStatuses { get; set; }
    }
}
