/*
 * Holds a SystemIndex filter built from ranges and single values, which IsEventPassFilter checks
 * events against, ValuesToString renders as text, Equals compares and GetFilterFieldsBytes
 * serializes. Values come in through AddMinMaxValues, AddSingleValue and AddListOfValues. The two
 * private lists are the only state of its own, and the public list properties hand out copies.
 * Ranges come before single values in matching, in the text and in the bytes.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Data.Events.Filters
{
    /// <summary>
    /// Matches on SystemIndex by half-open ranges (upper bound excluded: 10:20 accepts 10 through
    /// 19) or exact values.
    /// </summary>
    public class SystemIndexFilter : FilterBase
    {
        private List<MinMaxPair<Int64>> _minMaxValuesList;
        private List<long> _valuesList;

        public SystemIndexFilter() : base(FilterTypeEnum.SYSTEM_INDEX)
        {
            _minMaxValuesList = new List<MinMaxPair<Int64>>();
            _valuesList = new List<long>();
        }

        /// <summary>
        /// Each get builds a new list, so edits to the result leave the filter unchanged; Equals
        /// calls this getter on the other filter once per loop step, copying its list each time.
        /// </summary>
        public List<MinMaxPair<Int64>> MinMaxValueList
        {
            get { return new List<MinMaxPair<Int64>>(_minMaxValuesList); }
        }
        public List<Int64> ValueList
        {
            get { return new List<Int64>(_valuesList); }
        }
        /// <summary>
        /// The pair is stored as given; a pair whose min is not below its max matches no index,
        /// since the test needs min &lt;= index &lt; max.
        /// </summary>
        public void AddMinMaxValues(Int64 minValue, Int64 maxValue)
        {
            MinMaxPair<Int64> minMaxValue = new MinMaxPair<Int64>(minValue, maxValue);
            _minMaxValuesList.Add(minMaxValue);
        }
        public void AddSingleValue(Int64 val)
        {
            _valuesList.Add(val);
        }
        /// <summary>
        /// Items are appended as they are, so a value already present is kept twice rather than
        /// merged.
        /// </summary>
        public void AddListOfValues(List<long> val)
        {
            _valuesList.AddRange(val);
        }
        public override bool IsEventPassFilter(EventBase ev)
        {
            foreach (MinMaxPair<Int64> pair in _minMaxValuesList)
            {
                if (ev.SystemIndex >= pair.MinValue && ev.SystemIndex < pair.MaxValue)
                    return true;
            }
            // Reached only when no range matched; an empty filter rejects all events.
            foreach (Int64 val in _valuesList)
            {
                if (ev.SystemIndex == val)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Ranges then values, comma-joined; with neither, the result is empty.
        /// </summary>
        public override string ValuesToString()
        {
            string str = "";
            foreach (MinMaxPair<Int64> pair in _minMaxValuesList)
                str = str + pair.ToString() + ",";
            foreach (Int64 val in _valuesList)
                str = str + val.ToString() + ",";

            return str.Length == 0 ? str : str.Remove(str.Count() - 1);
        }
        /// <summary>
        /// Order-insensitive comparison by count and containment, ranges first, then single values.
        /// </summary>
        public override bool Equals(object obj)
        {
            SystemIndexFilter filter = obj as SystemIndexFilter;
            if (filter == null)
                return false;
            // compare counts
            if (_minMaxValuesList.Count != filter.MinMaxValueList.Count)
                return false;
            foreach (MinMaxPair<Int64> pairInFilter in _minMaxValuesList)
            {
                if (!filter.MinMaxValueList.Contains(pairInFilter))
                    return false;
            }
            // compare count of value list
            if (_valuesList.Count != filter.ValueList.Count)
                return false;
            foreach (Int64 valueInFilter in _valuesList)
            {
                if (!filter.ValueList.Contains(valueInFilter))
                    return false;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // The hash takes nothing from the lists, so filters that differ only in their values
            // share a hash; this stays consistent with Equals, which also ends in base.Equals.
            return base.GetHashCode();
        }
        /// <summary>
        /// Values are reinterpreted as UInt64 before conversion: -1 becomes 0xFFFFFFFFFFFFFFFF,
        /// with the same bit pattern. Each range takes 17 bytes and each value 9.
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> filterFieldsBytes = new List<byte>();
            foreach (MinMaxPair<Int64> pair in _minMaxValuesList)
            {
                filterFieldsBytes.Add((byte)EventsFilterTypeEnum.MIN_MAX_VALUE);
                // BitConverter writes in the machine's byte order, so on a little-endian machine a
                // MinValue of 10 becomes 0A followed by seven zero bytes, and the range 10:20
                // takes the type byte plus two such 8-byte blocks.
                filterFieldsBytes.AddRange(BitConverter.GetBytes((UInt64)pair.MinValue));
                filterFieldsBytes.AddRange(BitConverter.GetBytes((UInt64)pair.MaxValue));
            }
            foreach (Int64 val in _valuesList)
            {
                filterFieldsBytes.Add((byte)EventsFilterTypeEnum.SINGLE_VALUE);
                filterFieldsBytes.AddRange(BitConverter.GetBytes((UInt64)val));
            }
            // This counts fields, not bytes: two ranges and one value give 3 fields in 2 × 17 + 9
            // = 43 bytes.
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return filterFieldsBytes;
        }        
    }
}
