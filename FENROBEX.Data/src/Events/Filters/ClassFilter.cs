/*
 * Keeps a set of event class IDs, as single values and as min:max ranges, and decides from them
 * whether an event's class matches. Callers fill the two lists through the Add methods.
 * IsEventPassFilter, GetAllEventClassed, ValuesToString and GetFilterFieldsBytes then read both
 * lists. The two IsOnly... checks compare every stored ID against 30000 to tell whether the filter
 * stays on one side of that boundary. Equality is decided by list contents in any order, and then
 * by the base class.
 */
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;


namespace FENROBEX.Data.Events.Filters
{
    public class ClassFilter : FilterBase
    {
        /// <summary>
        /// 30000 is the only bound the methods below read. IsOnlySystemEventsNeeded rejects IDs
        /// above it and IsOnlyPQEventsNeeded rejects IDs below it, so 30000 itself passes both.
        /// </summary>
        private const ushort MIN_PQ_EVENT_CLASS_ID = 30000;
        private const ushort MAX_PQ_EVENT_CLASS_ID = 30989;
        private const ushort MIN_CUSTOM_EVENT_CLASS_ID = 40000;
        private const ushort MAX_CUSTOM_EVENT_CLASS_ID = 42000;
        private const ushort MIN_AUX_EVENT_CLASS_ID = 31000;
        private const ushort MAX_AUX_EVENT_CLASS_ID = 33000;

        /// <summary>
        /// Ranges and single IDs are kept apart. A class matches if it falls in any range or equals
        /// any single ID.
        /// </summary>
        List<MinMaxPair<ushort>> _minMaxValuesList;
        List<ushort> _valuesList;


        public ClassFilter()
            : base(FilterTypeEnum.CLASS)
        {
            _valuesList = new List<ushort>();
            _minMaxValuesList = new List<MinMaxPair<ushort>>();
        }

        /// <summary>
        /// Returns a copy, so callers can't change the filter through it, and each read allocates a
        /// new list.
        /// </summary>
        public List<MinMaxPair<ushort>> MinMaxValueList
        {
            get { return new List<MinMaxPair<ushort>>(_minMaxValuesList); }
        }

        public List<ushort> ValueList
        {
            get { return new List<ushort>(_valuesList); }
        }

        public void AddMinMaxValues(ushort minValue, ushort maxValue)
        {
            MinMaxPair<ushort> tmp = new MinMaxPair<ushort>(minValue, maxValue);
            _minMaxValuesList.Add(tmp);
        }

        public void AddSingleValue(ushort val)
        {
            _valuesList.Add(val);
        }

        public void AddListOfValues(List<ushort> val)
        {
            _valuesList.AddRange(val);
        }

        /// <summary>
        /// The enum overloads store the numeric class ID, so AddSingleValue(c) and
        /// AddSingleValue((ushort)c) leave the filter in the same state.
        /// </summary>
        public void AddSingleValue(EventClass val)
        {
            _valuesList.Add((ushort)val);
        }

        public void AddListOfValues(List<EventClass> val)
        {
            _valuesList.AddRange(val.ConvertAll<ushort>(p => (ushort)p));
        }

        /// <summary>
        /// filter is containing only System events?
        /// </summary>
        /// <returns></returns>
        public bool IsOnlySystemEventsNeeded()
        {
            // Only a range's MaxValue matters here: 29000:30000 keeps the result true, while
            // 29000:30001 makes it false. A filter with no entries returns true.
            if (_minMaxValuesList != null && _minMaxValuesList.Count > 0)
            {
                foreach (var minMax in _minMaxValuesList)
                {
                    if (minMax.MaxValue > MIN_PQ_EVENT_CLASS_ID) { return false; }
                }
            }
            if (_valuesList != null && _valuesList.Count > 0)
            {
                foreach (var value in _valuesList)
                {
                    // A single ID of exactly 30000 still counts as a system class, because the
                    // test is strictly greater.
                    if (value > MIN_PQ_EVENT_CLASS_ID) { return false; }
                }
            }

            return true;
        }

        /// <summary>
        /// filter is containing only PQ events?
        /// </summary>
        /// <returns></returns>
        public bool IsOnlyPQEventsNeeded()
        {
            if (_minMaxValuesList != null && _minMaxValuesList.Count > 0)
            {
                foreach (var minMax in _minMaxValuesList)
                {
                    // Only the lower end of each range is tested, so 29999:30500 gives false while
                    // 30000:42000 gives true. A filter with no entries also returns true.
                    if (minMax.MinValue < MIN_PQ_EVENT_CLASS_ID) { return false; }
                }
            }
            if (_valuesList != null && _valuesList.Count > 0)
            {
                foreach (var value in _valuesList)
                {
                    if (value < (ushort)MIN_PQ_EVENT_CLASS_ID) { return false; }
                }
            }

            return true;
        }

        /// <summary>
        /// Expands every stored value and range into one set of EventClass values, so duplicates
        /// and overlaps collapse. A range whose MinValue is above its MaxValue adds nothing, and
        /// the cast does not check that the number is a defined enum member.
        /// </summary>
        public HashSet<EventClass> GetAllEventClassed()
        {
            HashSet<EventClass> retSet = new HashSet<EventClass>();

            foreach (var item in _valuesList)
            {
                retSet.Add((EventClass)item);
            }

            //whole ranges are entered very often for the first time, need to be carefull here 1000>=40000U
            foreach (var range in _minMaxValuesList)
            {
                // Both ends of the range are included. The counter is an int so that a MaxValue of
                // 65535 still ends the loop.
                for (int i = range.MinValue; i <= range.MaxValue; i++)
                {
                    retSet.Add((EventClass)i);
                }
            }

            return retSet;
        }

        /// <summary>
        /// Ranges come first as min:max numbers, then single IDs as enum names, and the last
        /// trailing comma is cut off. For range 30000:30010 plus one single ID, the text is
        /// "30000:30010," followed by that ID's name.
        /// </summary>
        public override string ValuesToString()
        {
            string retStr = "";

            foreach (var item in _minMaxValuesList)
            {
                ushort minVal = item.MinValue;
                ushort maxVal = item.MaxValue;
                retStr += (minVal.ToString() + ":" + maxVal.ToString() + ",");
            }

            foreach (ushort item in _valuesList)
            {
                // Enum.GetName returns null for a number with no EventClass name, and that appends
                // as an empty entry between commas.
                string valStr = Enum.GetName(typeof(EventClass), item);
                retStr += (valStr + ",");
            }

            // Count() on a string counts its characters through LINQ. When both lists are empty,
            // the empty string is returned unchanged.
            if (retStr.Count() > 0)
            {
                return retStr.Remove((retStr.Count() - 1));
            }

            return retStr;
        }

        public override bool Equals(object obj)
        {
            ClassFilter castObj = (obj as ClassFilter);
            if (castObj == null) { return false; }

            // Order within each list doesn't matter: the counts must match and each item here must
            // be found in the other filter, using MinMaxPair's own equality for ranges.
            if (this._minMaxValuesList.Count != castObj.MinMaxValueList.Count) { return false; }

            foreach (MinMaxPair<ushort> item in this._minMaxValuesList)
            {
                if (!castObj.MinMaxValueList.Contains(item)) { return false; }
            }

            if (this._valuesList.Count != castObj.ValueList.Count) { return false; }

            foreach (ushort item in this._valuesList)
            {
                if (!castObj.ValueList.Contains(item)) { return false; }
            }

            // The base comparison is consulted only after both lists match.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the base alone, so it ignores the value lists that Equals
            // compares.
            return base.GetHashCode();
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            foreach (MinMaxPair<ushort> item in _minMaxValuesList)
            {
                // The upper end is inclusive here, as in GetAllEventClassed. For example, the
                // range 30000:30010 accepts both class 30009 and class 30010.
                if ((ushort)ev.Class >= item.MinValue && (ushort)ev.Class <= item.MaxValue)
                {
                    return true;
                }
            }

            foreach (ushort item in _valuesList)
            {
                if ((ushort)ev.Class == item)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes one record per entry, ranges first. A range is flag byte 1 plus two 2-byte IDs (5
        /// bytes), and a single ID is flag byte 0 plus one 2-byte ID (3 bytes), in BitConverter's
        /// machine byte order. One range and two IDs give 11 bytes and numOfFilterFields 3.
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> retList = new List<byte>();
            foreach (MinMaxPair<ushort> val in _minMaxValuesList)
            {
                retList.Add((byte)1);
                retList.AddRange(BitConverter.GetBytes(val.MinValue));
                retList.AddRange(BitConverter.GetBytes(val.MaxValue));
            }
            foreach (ushort val in _valuesList)
            {
                retList.Add((byte)0);
                retList.AddRange(BitConverter.GetBytes(val));
            }

            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return retList;
        }
    }
}
