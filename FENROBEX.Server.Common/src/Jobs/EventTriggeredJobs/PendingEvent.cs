/*
 * Records a pending event's component name, event ID and code under its own ID; Equals and
 * GetHashCode use only that ID, so two instances with the same ID count as equal in sets and
 * dictionaries.
 */
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
	public class PendingEvent
	{
		public string ComponentName;
		public int EventID;
        public EventCode EventCode;
		public int ID;

        public override bool Equals(object obj)
        {
            return obj is PendingEvent && ID == ((PendingEvent)obj).ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }
    }
}
