/*
 * Wraps one event as a chart data source tied to a server URL and a component ID, and sorts it
 * into a broad EventType by the numeric range of its event class. Copies made through Clone share
 * the same Event instance with the original.
 */
using System;

using System.Windows.Media;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.CommonUI.Data
{
    public class EventDataSource : SingleSourceDataSourceBase
    {
        public EventDataSource(string serverURL, Guid compID, EventBase eventBase, Nullable<Color> color = null, bool isVisible = true)
            : base(serverURL, compID, color, isVisible)
        {
            Event = eventBase;
        }

        protected EventDataSource(EventDataSource other) 
            : base(other)
        {
            Event = other.Event;
        }

        public EventDataSource(EventBase eventBase)
        {
            this.Event = eventBase;
        }

        public EventBase Event { get; private set; }

        /// <summary>
        /// The ranges are inclusive and leave gaps. For example, class 29500 or 35000 falls between
        /// ranges and yields None, while 42000 still counts as Custom.
        /// </summary>
        public EventType GetEventType()
        {
            var eventClass = (int)Event.Class;

            if (eventClass >= 0 && eventClass <= 28999)
                return EventType.System;

            if (eventClass >= 30000 && eventClass <= 30999)
                return EventType.PQ;

            if (eventClass >= 31000 && eventClass <= 32999)
                return EventType.IO;

            if (eventClass >= 40000 && eventClass <= 42000)
                return EventType.Custom;

            return EventType.None;
        }

        public override object Clone()
        {
            var clonedEvent = new EventDataSource(this);
            return clonedEvent;
        }
    }
}
