/*
 * Filters by event severity using half-open ranges and single values. An event passes when its
 * severity lies in any range or equals any value. The same entries, ranges first, give the text
 * form and the field bytes, and equality compares both lists in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.Events.Filters
{
    public class SeverityFilter : FilterBase
    {
        private List<MinMaxPair<byte>> _minMaxValuesList;
        private List<byte> _valuesList;

        public SeverityFilter() : base(FilterTypeEnum.SEVERITY)
        {
            _minMaxValuesList = new List<MinMaxPair<byte>>();
            _valuesList = new List<byte>();
        }

        /// <summary>
        /// Both getters return copies, so entries can only be added through the Add methods.
        /// </summary>
        public List<MinMaxPair<byte>> MinMaxValueList
        {
            get {return new List<MinMaxPair<byte>>(_minMaxValuesList); }
        }
        public List<byte> ValueList
        {
            get { return new List<byte>(_valuesList); }
        }
        /// <summary>
        /// A pair whose min is not below its max matches no severity, since the check needs min
        /// &lt;= severity &lt; max.
        /// </summary>
        public void AddMinMaxValues(byte minValue, byte maxValue)
        {
            MinMaxPair<byte> minMaxValue = new MinMaxPair<byte>(minValue, maxValue);
            _minMaxValuesList.Add(minMaxValue);
        }
        public void AddSingleValue(byte val)
        {
            _valuesList.Add(val);
        }
        public void AddListOfValues(List<byte> val)
        {
           _valuesList.AddRange(val);
        }
        public override bool IsEventPassFilter(EventBase ev)
        {
            // Severity is read from EventBase, so any event type can pass, unlike the filters that
            // need a PQEvent.
            foreach (MinMaxPair<byte> pair in _minMaxValuesList)
            {
                // The maximum is exclusive: range 2:5 passes severities 2, 3 and 4, and 5 passes
                // only if it is listed as a single value.
                if (ev.Severity >= pair.MinValue && ev.Severity < pair.MaxValue)
                    return true;
            }
            foreach (byte val in _valuesList)
            {
                if (ev.Severity == val)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Ranges then values, comma-joined, e.g. "2:5,7". With no entries the result is empty.
        /// </summary>
        public override string ValuesToString()
        {
            string str = "";
            foreach (MinMaxPair<byte> pair in _minMaxValuesList)
                str = str + pair.ToString() + ",";
            foreach (byte val in _valuesList)
                str = str + val.ToString() + ",";

            return str.Length == 0 ? str : str.Remove(str.Count() - 1);
        }
        public override bool Equals(object obj)
        {
            SeverityFilter filter = obj as SeverityFilter;
            if (filter == null)
                return false;
            // compare counts
            if (_minMaxValuesList.Count != filter.MinMaxValueList.Count)
                return false;
            foreach (MinMaxPair<byte> pairInFilter in _minMaxValuesList)
            {
                if (!filter.MinMaxValueList.Contains(pairInFilter))
                    return false;
            }
            // compare count of value list
            if (_valuesList.Count != filter.ValueList.Count)
                return false;
            // Order is ignored; only the counts and containment are checked.
            foreach (byte valueInFilter in _valuesList)
            {
                if (!filter.ValueList.Contains(valueInFilter))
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
            foreach (MinMaxPair<byte> pair in _minMaxValuesList)
            {
                // A range field takes 3 bytes (type, min, max), and a single value takes 2 bytes
                // (type, value).
                filterFieldsBytes.Add((byte)EventsFilterTypeEnum.MIN_MAX_VALUE);
                filterFieldsBytes.Add(pair.MinValue);
                filterFieldsBytes.Add(pair.MaxValue);
            }
            foreach (byte val in _valuesList)
            {
                filterFieldsBytes.Add((byte)EventsFilterTypeEnum.SINGLE_VALUE);
                filterFieldsBytes.Add(val);
            }
            // For example, one range and two values give 3 fields and 3+2*2 = 7 bytes.
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return filterFieldsBytes;
        }        
    }
}
