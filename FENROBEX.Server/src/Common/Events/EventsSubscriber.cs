/*
 * Holds one subscription that pairs a component GUID with an event class, plus the flags IsPQ and
 * IsSystem. The parameterless constructor sets an empty GUID, both flags false and
 * EventClass.Invalid.
 */
namespace FENROBEX.Server.Common.Events
{
    using System;

    using FENROBEX.Data.Events.Enums;

    public class EventsSubscriber
    {
        public Guid Component { get; set; }

        public bool IsPQ { get; set; }

        public bool IsSystem { get; set; }

        public EventClass Event { get; set; }

        public EventsSubscriber(Guid comp, bool isPQ, bool isSystem, EventClass ev)
        {
            this.Component = comp;
            this.IsPQ = isPQ;
            this.IsSystem = isSystem;
            this.Event = ev;
        }

        public EventsSubscriber()
        {
            this.Component = Guid.Empty;
            this.IsPQ = false;
            this.IsSystem = false;
            this.Event = EventClass.Invalid;
        }
    }
}
