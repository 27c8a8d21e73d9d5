/*
 * Holds the time period and the set of event codes to ask a fault recorder for. The period starts
 * as the last day and the set starts empty.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Data.RTData
{
    public class FaultRecorderSettings
    {
        public FaultRecorderSettings()
        {
            TimePeriod = FaultLocationTimePeriod.LastDay;
            _events = new HashSet<ushort>();

        }

        public FaultLocationTimePeriod TimePeriod { get; set; }

        private HashSet<ushort> _events;

        public IEnumerable<ushort> EventsToRequest
        {
            // Hands out a copy, so callers can enumerate it while events are added or removed.
            get { return new List<ushort>(_events); }
        }

        public void RemoveEvent(ushort ev)
        {
            _events.Remove(ev);
        }
        public void AddEvent(ushort ev)
        {
            if (!_events.Contains(ev))
            {
                _events.Add(ev);
            }
        }


        /// <summary>
        /// False when every event has been removed or none was ever added.
        /// </summary>
        public bool HasEventsToRequesr()
        {
            return _events.Count > 0;
        }
    }
}
