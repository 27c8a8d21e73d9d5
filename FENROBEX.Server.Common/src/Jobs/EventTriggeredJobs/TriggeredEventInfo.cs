/*
 * Carries one triggered event's ID, source component name and template list, with the event object
 * attached later through the Event property. The constructor stores the caller's list reference as
 * given.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.EventTemplates;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    public class TriggeredEventInfo
    {
        public int EventID;
        public string SourceComponentName;
        public List<EventTemplate> Templates;

        private EventBase _Event;

        public TriggeredEventInfo(int EventID, string SourceComponentName, List<EventTemplate> Templates)
        {
            this.EventID = EventID;
            this.SourceComponentName = SourceComponentName;
            this.Templates = Templates;
        }

        public EventBase Event 
        { 
            get 
            {
                // Reading Event before it is set throws, and assigning null puts it back into that
                // throwing state.
                if (_Event == null)
                {
                    throw new ArgumentNullException("Event must be set before using it.");
                }

                return _Event; 
            }
            set { _Event = value; }
        }
    }
}
