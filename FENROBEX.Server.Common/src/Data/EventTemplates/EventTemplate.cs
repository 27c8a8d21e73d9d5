/*
 * A data-contract record describing an event template: an identifier, a name, parameter names, the
 * event codes it covers, two resolution values, margins before and after an event, and which event
 * durations it accepts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Server.Common.Data.EventTemplates
{
    [DataContract]
    public class EventTemplate
    {
        [DataMember] public int                         ID              = 0;
        [DataMember] public string                      Name;
        [DataMember] public List<string>                Parameters
        {
            // The private setter lets the data-contract serializer assign the list on
            // deserialization, while other code can only change the list's contents.
            private set { _Parameters = value; }
            get { return _Parameters; }
        }

        /// <summary>
        /// Initializers and the constructor run only for objects built in code; the data-contract
        /// serializer does not run them when deserializing, so received values come only from the
        /// payload.
        /// </summary>
        private List<string> _Parameters = new List<string>();

        [DataMember] public List<EventCode>             Events
        {
            private set { _Events = value; }
            get { return _Events; }
        }

        private List<EventCode> _Events = new List<EventCode>();

        [DataMember] public double                      LowResolution   = 0.0;
        [DataMember] public double                      HighResolution  = 0.0;

        [DataMember] public System.TimeSpan             PreMargin = System.TimeSpan.Zero;
        [DataMember] public System.TimeSpan             PostMargin = System.TimeSpan.Zero;

        [DataMember] public EventDurationLimitation     EventDurationLimit;

        public EventTemplate()
        {
            // By default the template accepts both zero-duration and non-zero-duration events.
            EventDurationLimit = EventDurationLimitation.ZeroDuraionAndNonZeroDuration;
        }
    }
}
