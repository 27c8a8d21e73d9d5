/*
 * Matches events by their status, cast to a byte, against single status bytes and inclusive
 * min/max ranges. The Add methods fill two lists, and IsEventPassFilter checks the ranges and then
 * the single values. ValuesToString and GetFilterFieldsBytes put ranges first. Equals compares the
 * lists in any order before the base check.
 */
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;


namespace FENROBEX.Data.Events.Filters
{
    public class EventStatusFilter : FilterBase
    {
        List<MinMaxPair<byte>> _minMaxValuesList;
        List<byte> _valuesList;


        public EventStatusFilter()
            : base(FilterTypeEnum.EVENT_STATUS)
        {
            _minMaxValuesList = new List<MinMaxPair<byte>>();
            _valuesList = new List<byte>();
        }

        /// <summary>
        /// Both properties return copies, so the filter's own lists can only change through the Add
        /// methods.
        /// </summary>
        public List<MinMaxPair<byte>> MinMaxValueList
        {
            get { return new List<MinMaxPair<byte>>(_minMaxValuesList); }
        }
        public List<byte> ValueList
        {
            get { return new List<byte>(_valuesList); }
        }

        public void AddMinMaxValues(byte minValue, byte maxValue)
        {
            MinMaxPair<byte> tmp = new MinMaxPair<byte>(minValue, maxValue);
            _minMaxValuesList.Add(tmp);
        }

        public void AddSingleValue(byte eventStatus)
        {
            _valuesList.Add(eventStatus);
        }

        public void AddListOfValues(List<byte> val)
        {
            _valuesList.AddRange(val);
        }

        public override string ValuesToString()
        {
            string retStr = "";

            // Each range ends in a comma and the single values are then joined by commas, with no
            // trimming. Range 1:3 with values 5 and 6 gives "1:3,5,6", while ranges alone leave a
            // trailing comma.
            foreach (var item in _minMaxValuesList)
            {
                byte minVal = item.MinValue;
                byte maxVal = item.MaxValue;
                retStr += (minVal.ToString() + ":" + maxVal.ToString() + ",");
            }
            retStr += string.Join(",", _valuesList);

            return retStr;
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            foreach (MinMaxPair<byte> item in _minMaxValuesList)
            {
                // Both ends are inclusive here, unlike several sibling filters: 2:4 accepts
                // statuses 2, 3 and 4.
                if ((byte)ev.Status >= item.MinValue && (byte)ev.Status <= item.MaxValue)
                {
                    return true;
                }
            }

            foreach (byte item in _valuesList)
            {
                if ((byte)ev.Status == item)
                {
                    return true;
                }
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            EventStatusFilter castObj = (obj as EventStatusFilter);
            if (castObj == null) { return false; }

            // Counts must match and each item must be found in the other filter, so entry order is
            // ignored.
            if (this._minMaxValuesList.Count != castObj.MinMaxValueList.Count) { return false; }

            foreach (MinMaxPair<byte> item in this._minMaxValuesList)
            {
                if (!castObj.MinMaxValueList.Contains(item)) { return false; }
            }

            if (this._valuesList.Count != castObj.ValueList.Count) { return false; }

            foreach (byte item in this._valuesList)
            {
                if (!castObj.ValueList.Contains(item)) { return false; }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the base alone and ignores the status lists.
            return base.GetHashCode();
        }

        /// <summary>
        /// Each byte is widened to a 2-byte short. A range takes 5 bytes (flag 1, min, max) and a
        /// single value takes 3 bytes (flag 0, value), which matches ClassFilter's 2-byte field
        /// width.
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> retList = new List<byte>();
            foreach (MinMaxPair<byte> val in _minMaxValuesList)
            {
                retList.Add((byte)1);
                retList.AddRange(BitConverter.GetBytes((short)val.MinValue));
                retList.AddRange(BitConverter.GetBytes((short)val.MaxValue));
            }
            foreach (byte val in _valuesList)
            {
                retList.Add((byte)0);
                retList.AddRange(BitConverter.GetBytes((short)val));
            }
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return retList;
        }
    }
}
