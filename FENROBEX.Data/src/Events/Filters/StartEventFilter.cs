/*
 * Filters on whether an event is a start event, holding one flag. With the flag true, every PQ
 * event passes. With it false, start events are dropped and all other PQ events pass.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;

namespace FENROBEX.Data.Events.Filters
{
    public class StartEventFilter : FilterBase
    {
        private bool _value;
        public StartEventFilter(bool val) : base(FilterTypeEnum.START_EVENT)
        {
            _value = val;
        }
        public bool IsFilterStartEvent()
        {
            return _value;
        }
        public override string ValuesToString()
        {
            // Gives "True" or "False".
            return _value.ToString();
        }
        public override bool IsEventPassFilter(EventBase ev)
        {
            PQEvent pqEvent = ev as PQEvent;
            if (pqEvent == null)
                return false;

            // Events that are not start events pass whatever the flag, so the flag only decides
            // start events.
            if (!EventsDataUtility.IsStartEvent(pqEvent))
                return true;

            if (_value)
                return true;
            return false;
        }
        /// <summary>
        /// Returns true only for another StartEventFilter with the same flag.
        /// </summary>
        public override bool Equals(object obj)
        {
            StartEventFilter other = obj as StartEventFilter;
            if (other == null)
                return false;
            return _value == other._value;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> filterFieldsBytes = new List<byte>();
            // The flag is written as BitConverter's one-byte bool form with no type byte before
            // it, and is counted as one field.
            filterFieldsBytes.AddRange(BitConverter.GetBytes(_value));            
            numOfFilterFields = 1;
            return filterFieldsBytes;
        }
    }
}
