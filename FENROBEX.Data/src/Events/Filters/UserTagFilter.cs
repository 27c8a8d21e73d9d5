/*
 * Filters PQ events by user tag using half-open ranges and single tag values, and non-PQ events
 * never pass. The entries give the text form and the field bytes, ranges first. Equality compares
 * both lists in any order, plus the base comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Data.Events.Filters
{
    public class UserTagFilter : FilterBase
    {
        private List<MinMaxPair<byte>> _minMaxValuesList;
        private List<byte> _valuesList;

        public UserTagFilter() : base(FilterTypeEnum.USER_TAG)
        {
            _minMaxValuesList = new List<MinMaxPair<byte>>();
            _valuesList = new List<byte>();
        }

        /// <summary>
        /// Both getters return copies, so stored entries change only through the Add methods.
        /// </summary>
        public List<MinMaxPair<byte>> MinMaxValueList
        {
            get { return new List<MinMaxPair<byte>>(_minMaxValuesList); }
        }
        public List<byte> ValueList
        {
            get { return new List<byte>(_valuesList); }
        }
        /// <summary>
        /// A pair whose min is not below its max matches no tag, since the check needs min &lt;=
        /// tag &lt; max.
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
        /// <summary>
        /// Values are appended as given, duplicates included, and each duplicate is written as its
        /// own field.
        /// </summary>
        public void AddListOfValues(List<byte> val)
        {
            _valuesList.AddRange(val);
        }
        public override bool IsEventPassFilter(EventBase ev)
        {
            PQEvent pqEvent = ev as PQEvent;
            if (pqEvent == null)
                return false;
          
            foreach (MinMaxPair<byte> pair in _minMaxValuesList)
            {
                // The maximum is exclusive: range 0:4 passes tags 0 to 3, and tag 4 passes only if
                // it is listed as a single value. An empty filter passes nothing.
                if (pqEvent.UserTag >= pair.MinValue && pqEvent.UserTag < pair.MaxValue)
                    return true;
            }
            foreach (byte val in _valuesList)
            {
                if (pqEvent.UserTag == val)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Ranges then values, comma-joined, e.g. "0:4,9". An empty filter gives an empty result.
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
            UserTagFilter filter = obj as UserTagFilter;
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
                // A range is written as three bytes (type, min, max) and a single value as two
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
            // For example, ranges 0:4 and 8:10 with value 9 give 3 fields and 2*3+2 = 8 bytes.
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return filterFieldsBytes;
        }        
    }
}
