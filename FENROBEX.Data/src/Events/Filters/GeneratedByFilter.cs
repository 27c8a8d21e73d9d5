/*
 * Filters events by who generated them, keeping a list of allowed generator strings. An event
 * passes when its GeneratedBy equals any of them. The list can also be written as text or as
 * filter field bytes.
 */
using System.Collections.Generic;

using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Common;
namespace FENROBEX.Data.Events.Filters
{
    public class GeneratedByFilter: FilterBase
    {
        private List<string> _valuesList;
        public GeneratedByFilter() : base(FilterTypeEnum.GENERATED_BY)
        {
            _valuesList = new List<string>();
        }

        public List<string> ValueList
        {
            // The getter returns a copy, so callers cannot change the stored list; values enter
            // only through the Add methods.
            get { return new List<string>(_valuesList); }
        }
        public void AddSingleValue(string generatedBy)
        {
            _valuesList.Add(generatedBy);
        }
        public void AddListOfValues(List<string> val)
        {
            _valuesList.AddRange(val);
        }
        public override string ValuesToString()
        {
            return string.Join(",", _valuesList);
        }
        public override bool IsEventPassFilter(EventBase ev)
        {
            foreach (string val in _valuesList)
            {
                // Uses an exact, case-sensitive string match, so an empty list passes no event.
                if (ev.GeneratedBy.Equals(val))
                    return true;
            }
            return false;
        }
        public override bool Equals(object obj)
        {
            GeneratedByFilter filter = obj as GeneratedByFilter;
            if (filter == null)
                return false;
            // compare counts
            if (_valuesList.Count != filter.ValueList.Count)
                return false;
            foreach (string val in _valuesList)
            {
                // Order is ignored; only the count and containment are checked.
                if (!filter.ValueList.Contains(val))
                    return false;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> filterFieldsBytes = new List<byte>();
            foreach (string generatedBy in _valuesList)
            {
                // Each value is written as a type byte followed by the string's bytes. The out
                // count is the number of values, so two values give two fields.
                filterFieldsBytes.Add((byte) EventsFilterTypeEnum.GENERATED_BY);
                filterFieldsBytes.AddRange(Utils.GetBytesFromString(generatedBy, true));
            }
            numOfFilterFields = _valuesList.Count;
            return filterFieldsBytes;
        }
    }
}
