/*
 * Holds the events found in a range, plus a count of events filtered out.
 */
using FENROBEX.Data.Events;
using System.Collections.Generic;

namespace FENROBEX.Telbetec.Gateway.Models
{
    public class EventsRange
    {
        public List<EventBase> EventsInRange { get; set; }
        public uint NumberOfEventsFilteredOut { get; set; }
    }
}
