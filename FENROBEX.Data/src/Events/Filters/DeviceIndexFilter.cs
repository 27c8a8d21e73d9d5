/*
 * Matches any event, not only PQ events, by its DeviceIndex against single long values and min/max
 * ranges. The Add methods fill two lists, and IsEventPassFilter checks the ranges and then the
 * single values. Text and byte output put ranges first. Equals compares list contents in any order
 * before the base check.
 */
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace FENROBEX.Data.Events.Filters
{
    public class DeviceIndexFilter : FilterBase
    {
        List<MinMaxPair<long>> _minMaxValuesList;
        List<long> _valuesList;


        public DeviceIndexFilter()
            : base(FilterTypeEnum.DEVICE_INDEX)
        {
            _minMaxValuesList = new List<MinMaxPair<long>>();
            _valuesList = new List<long>();
        }

        /// <summary>
        /// Returns a copy, so changes to the result leave the filter untouched.
        /// </summary>
        public List<MinMaxPair<long>> MinMaxValueList
        {
            get { return new List<MinMaxPair<long>>(_minMaxValuesList); }
        }

        public List<long> ValueList
        {
            get { return new List<long>(_valuesList); }
        }

        public void AddMinMaxValues(long minValue, long maxValue)
        {
            MinMaxPair<long> tmp = new MinMaxPair<long>(minValue, maxValue);
            _minMaxValuesList.Add(tmp);
        }

        public void AddSingleValue(long val)
        {
            _valuesList.Add(val);
        }

        public void AddListOfValues(List<long> val)
        {
            _valuesList.AddRange(val);
        }

        public override string ValuesToString()
        {
            string retStr = "";

            foreach (var item in _minMaxValuesList)
            {
                // Each range is written with MinMaxPair's ToString. With no entries the empty
                // string is returned, otherwise the last comma is dropped.
                retStr += (item.ToString() + ",");
            }

            foreach (long item in _valuesList)
            {
                retStr += (item.ToString() + ",");
            }

            if (retStr.Count() == 0) { return retStr; }

            return retStr.Remove(retStr.Count() - 1);
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            // There is no PQEvent check here, because DeviceIndex is read from EventBase, so every
            // event type can pass.
            foreach (MinMaxPair<long> item in _minMaxValuesList)
            {
                // The range is half-open: 100:200 accepts indexes 100 to 199, but not 200.
                if (ev.DeviceIndex >= item.MinValue && ev.DeviceIndex < item.MaxValue)
                {
                    return true;
                }
            }

            foreach (long item in _valuesList)
            {
                if (ev.DeviceIndex == item)
                {
                    return true;
                }
            }

            return false;
        }


        public override bool Equals(object obj)
        {
            DeviceIndexFilter castObj = (obj as DeviceIndexFilter);
            if (castObj == null) { return false; }

            // Counts must match and each item must be found in the other filter, so the order of
            // entries is ignored.
            if (this._minMaxValuesList.Count != castObj.MinMaxValueList.Count) { return false; }

            foreach (MinMaxPair<long> item in this._minMaxValuesList)
            {
                if (!castObj.MinMaxValueList.Contains(item)) { return false; }
            }

            if (this._valuesList.Count != castObj.ValueList.Count) { return false; }

            foreach (long item in this._valuesList)
            {
                if (!castObj.ValueList.Contains(item)) { return false; }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the base alone and ignores both value lists.
            return base.GetHashCode();
        }

        /// <summary>
        /// A range is flag 1 plus two 8-byte values (17 bytes), and a single value is flag 0 plus
        /// one 8-byte value (9 bytes). numOfFilterFields counts entries, not bytes.
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> retList = new List<byte>();
            foreach (MinMaxPair<long> val in _minMaxValuesList)
            {
                retList.Add((byte)1);
                // The ulong cast keeps the bit pattern in the default unchecked context, so a
                // negative index keeps its two's-complement bytes.
                retList.AddRange(BitConverter.GetBytes((ulong)val.MinValue));
                retList.AddRange(BitConverter.GetBytes((ulong)val.MaxValue));
            }
            foreach (long val in _valuesList)
            {
                retList.Add((byte)0);
                retList.AddRange(BitConverter.GetBytes((ulong)val));
            }
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return retList;
        }
    }
}
