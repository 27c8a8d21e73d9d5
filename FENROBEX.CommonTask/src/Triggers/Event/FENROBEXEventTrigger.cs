/*
 * Event trigger settings say which standard events and which event/number pairs should start a
 * task, plus margins in ticks before and after each event. The constructor stores the caller's
 * lists by reference and does not copy them, so later edits to those lists show through the
 * properties.
 */
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using TelroLor;

namespace FENROBEX.Data.Triggers.Event
{
    public class FENROBEXEventTrigger : IPQSTrigger
    {
        // Common task settings
        public List<EventClass> SelectedEvents { get; set; }
        public List<System.Tuple<EventClass, uint>> SelectedCustomEvents { get; set; }
        /// <summary>
        /// Both margins are raw tick counts, and the constructor takes any long value, including
        /// zero or negative.
        /// </summary>
        public long PreMarginPQZTimeSpanTicks { get; set; }
        public long PostMarginPQZTimeSpanTicks { get; set; }

        public FENROBEXEventTrigger(
            List<EventClass> selectedEvents,
            List<System.Tuple<EventClass, uint>> selecteCustomEvents,
            long preMarginPQZTimeSpanTicks,
            long postMarginPQZTimeSpanTicks
        )
        {
            SelectedEvents = selectedEvents;
            SelectedCustomEvents = selecteCustomEvents;

            PreMarginPQZTimeSpanTicks = preMarginPQZTimeSpanTicks;
            PostMarginPQZTimeSpanTicks = postMarginPQZTimeSpanTicks;
        }
    }
}
