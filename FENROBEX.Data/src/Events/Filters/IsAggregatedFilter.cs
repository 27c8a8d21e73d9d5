/*
 * Passes PQ events whose aggregated flag equals the configured flag, which is false by default.
 * The filter has no text form and writes a single field byte.
 */
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Data.Events.Filters
{
    public class IsAggregatedFilter : FilterBase
    {
        private bool _isAggregated;
        public IsAggregatedFilter() : base(FilterTypeEnum.IS_AGGREGATED)
        {
            _isAggregated = false;
        }

        public bool isAggregated
        {
            get { return _isAggregated; }
            set { _isAggregated = value; }
        }
        /// <summary>
        /// The event is cast with "as"; an event that is not a PQEvent does not pass.
        /// </summary>
        public override bool IsEventPassFilter(EventBase ev)
        {
            PQEvent pqEvent = ev as PQEvent;
            // With the flag false, a non-aggregated PQ event passes and an aggregated one does
            // not.
            if (pqEvent != null && pqEvent.IsAggregated == isAggregated)
                return true;
            return false;
        }
        public override string ValuesToString()
        {
            // There are no values to show, so the text form is empty whatever the flag is.
            return string.Empty;
        }
        public override bool Equals(object obj)
        {
            IsAggregatedFilter filter = obj as IsAggregatedFilter;
            if (filter == null)
                return false;
            if (filter.isAggregated != _isAggregated)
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
            // Only the type byte is written, with no byte for the flag value, and it is counted as
            // one field.
            filterFieldsBytes.Add((byte)EventsFilterTypeEnum.IS_AGGREGATED);
            numOfFilterFields = 1;
            return filterFieldsBytes;
        }        
    }
}
