/*
 * Matches PQ events by their configuration ID against single Int32 values and min/max ranges
 * filled through the Add methods. IsEventPassFilter tests the ranges and then the single values.
 * ValuesToString and GetFilterFieldsBytes emit ranges before single values. Equals compares both
 * lists in any order before deferring to the base class.
 */
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace FENROBEX.Data.Events.Filters
{
    public class ConfigIDFilter : FilterBase
    {
        List<MinMaxPair<Int32>> _minMaxValuesList;
        List<Int32> _valuesList;


        public ConfigIDFilter()
            : base(FilterTypeEnum.CONFIG_ID)
        {
            _minMaxValuesList = new List<MinMaxPair<Int32>>();
            _valuesList = new List<Int32>();
        }

        public void AddMinMaxValues(Int32 minValue, Int32 maxValue)
        {
            MinMaxPair<Int32> tmp = new MinMaxPair<Int32>(minValue, maxValue);
            _minMaxValuesList.Add(tmp);
        }

        public void AddSingleValue(Int32 val)
        {
            _valuesList.Add(val);
        }

        public void AddListOfValues(List<Int32> val)
        {
            _valuesList.AddRange(val);
        }

        /// <summary>
        /// Returns a copy, so edits to the result don't reach the filter.
        /// </summary>
        public List<MinMaxPair<Int32>> MinMaxValueList
        {
            get { return new List<MinMaxPair<Int32>>(_minMaxValuesList); }
        }

        public List<Int32> ValueList
        {
            get { return new List<Int32>(_valuesList); }
        }

        public override string ValuesToString()
        {
            string retStr = "";

            foreach (var item in _minMaxValuesList)
            {
                // Range text comes from MinMaxPair's own ToString, whereas ClassFilter builds the
                // min:max text itself.
                retStr += (item.ToString() + ",");
            }

            foreach (Int32 item in _valuesList)
            {
                retStr += (item.ToString() + ",");
            }

            // With no entries the empty string is returned; otherwise the final comma is removed.
            if (retStr.Count() == 0) { return retStr; }

            return retStr.Remove(retStr.Count() - 1);
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            // Any event that is not a PQEvent fails, since the configuration ID is read from
            // PQEvent.
            if (ev as PQEvent == null) { return false; }

            foreach (MinMaxPair<Int32> item in _minMaxValuesList)
            {
                // The range is half-open: 10:20 accepts IDs 10 through 19 but not 20, unlike
                // ClassFilter's inclusive upper end.
                if ((ev as PQEvent).ConfigurationID >= item.MinValue && (ev as PQEvent).ConfigurationID < item.MaxValue)
                {
                    return true;
                }
            }

            foreach (Int32 item in _valuesList)
            {
                if ((ev as PQEvent).ConfigurationID == item)
                {
                    return true;
                }
            }

            return false;
        }


        public override bool Equals(object obj)
        {
            ConfigIDFilter castObj = (obj as ConfigIDFilter);
            if (castObj == null) { return false; }

            // Counts must match and every item here must appear in the other filter, so order is
            // ignored.
            if (this._minMaxValuesList.Count != castObj.MinMaxValueList.Count) { return false; }

            foreach (MinMaxPair<Int32> item in this._minMaxValuesList)
            {
                if (!castObj.MinMaxValueList.Contains(item)) { return false; }
            }

            if (this._valuesList.Count != castObj.ValueList.Count) { return false; }

            foreach (Int32 item in this._valuesList)
            {
                if (!castObj.ValueList.Contains(item)) { return false; }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash comes only from the base and ignores the value lists.
            return base.GetHashCode();
        }

        /// <summary>
        /// Each range becomes flag byte 1 plus two 4-byte values (9 bytes). Each single value
        /// becomes flag byte 0 plus one 4-byte value (5 bytes).
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> retList = new List<byte>();
            foreach (MinMaxPair<Int32> val in _minMaxValuesList)
            {
                retList.Add((byte)1);
                // The cast to uint keeps the bit pattern in the default unchecked context, so -1
                // is written as four 0xFF bytes.
                retList.AddRange(BitConverter.GetBytes((uint)val.MinValue));
                retList.AddRange(BitConverter.GetBytes((uint)val.MaxValue));
            }
            foreach (Int32 val in _valuesList)
            {
                retList.Add((byte)0);
                retList.AddRange(BitConverter.GetBytes((uint)val));
            }
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return retList;
        }
    }
}
