/*
 * Passes a PQ event only when its voltage phases equal the configured phases. The phases also
 * supply the text form, equality and a two-byte field that holds the phases as one byte.
 */
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Common;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Data.Events.Filters
{
    public class PhasesFilter : FilterBase
    {
        private EventPhases _phases;
        public PhasesFilter(EventPhases eventPhases) : base(FilterTypeEnum.PHASES)
        {
            _phases = eventPhases;
        }

        public EventPhases Phases
        {
            get {return _phases;}
        }
        public override bool IsEventPassFilter(EventBase ev)
        {
            PQEvent pqEvent = ev as PQEvent;
            if (pqEvent == null)
                return false;
            // The match is decided by EventPhases.Equals against the event's voltage phases;
            // non-PQ events were already rejected above.
            if (_phases.Equals(pqEvent.VoltagePhases))
                return true;
            return false;
        }
        /// <summary>
        /// Comma-joined phase names; an empty phase list is returned as is.
        /// </summary>
        public override string ValuesToString()
        {
            string str = "";
            // Each entry is the enum member's name text.
            foreach (EventsPhasesEnum name in _phases.NamePhases)
                str = str + name.ToString() + ",";
            return str.Length == 0 ? str : str.Remove(str.Count() - 1);
        }
        public override bool Equals(object obj)
        {
            PhasesFilter filter = obj as PhasesFilter;
            if (filter == null)
                return false;
            // compare values
            if (! _phases.Equals(filter.Phases))
                return false;
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> filterFieldsBytes = new List<byte>();
            // Written as the type byte and then the phases byte, counted as a single field.
            filterFieldsBytes.Add((byte)EventsFilterTypeEnum.BITWISE_EVENTS_PHASES_VALUES);
            filterFieldsBytes.Add(_phases.BytePhases);
            numOfFilterFields = 1;
            return filterFieldsBytes;
        }        
    }
}
