/*
 * Matches PQ events by their float deviation value against single values and min/max ranges. The
 * Add methods fill two lists, and IsEventPassFilter tests the ranges and then the single values.
 * Text and byte output put ranges first. Equals compares list contents in any order before the
 * base check.
 */
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace FENROBEX.Data.Events.Filters
{
    public class DeviationFilter : FilterBase
    {
        List<MinMaxPair<float>> _minMaxValuesList;
        List<float> _valuesList;


        public DeviationFilter()
            : base(FilterTypeEnum.DEVIATION)
        {
            _minMaxValuesList = new List<MinMaxPair<float>>();
            _valuesList = new List<float>();
        }

        /// <summary>
        /// Both properties return copies, so callers can't change the filter's lists through them.
        /// </summary>
        public List<MinMaxPair<float>> MinMaxValueList
        {
            get { return new List<MinMaxPair<float>>(_minMaxValuesList); }
        }

        public List<float> ValueList
        {
            get { return new List<float>(_valuesList); }
        }

        public void AddMinMaxValues(float minValue, float maxValue)
        {
            MinMaxPair<float> tmp = new MinMaxPair<float>(minValue, maxValue);
            _minMaxValuesList.Add(tmp);
        }

        public void AddSingleValue(float val)
        {
            _valuesList.Add(val);
        }

        public void AddListOfValues(List<float> val)
        {
            _valuesList.AddRange(val);
        }

        public override string ValuesToString()
        {
            string retStr = "";

            foreach (var item in _minMaxValuesList)
            {
                // Range text is whatever MinMaxPair.ToString produces, and the trailing comma is
                // trimmed below.
                retStr += (item.ToString() + ",");
            }

            foreach (float item in _valuesList)
            {
                // float.ToString uses the current culture, so the decimal separator in this text
                // can vary between machines.
                retStr += (item.ToString() + ",");
            }

            if (retStr.Count() == 0) { return retStr; }

            return retStr.Remove(retStr.Count() - 1);
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            // Events that are not PQ events never pass, because the deviation is read from
            // PQEvent.
            if (ev as PQEvent == null) { return false; }

            foreach (MinMaxPair<float> item in _minMaxValuesList)
            {
                // The range is half-open: 0.5:1.5 accepts 1.49 but not 1.5.
                if ((ev as PQEvent).Deviation >= item.MinValue && (ev as PQEvent).Deviation < item.MaxValue)
                {
                    return true;
                }
            }

            foreach (float item in _valuesList)
            {
                // Single values need exact float equality, so a deviation that differs in the last
                // bit does not match, and NaN never matches here.
                if ((ev as PQEvent).Deviation == item)
                {
                    return true;
                }
            }

            return false;
        }


        public override bool Equals(object obj)
        {
            DeviationFilter castObj = (obj as DeviationFilter);
            if (castObj == null) { return false; }

            // List.Contains uses float.Equals rather than ==, so a stored NaN counts as equal to a
            // NaN in the other filter.
            if (this._minMaxValuesList.Count != castObj.MinMaxValueList.Count) { return false; }

            foreach (MinMaxPair<float> item in this._minMaxValuesList)
            {
                if (!castObj.MinMaxValueList.Contains(item)) { return false; }
            }

            if (this._valuesList.Count != castObj.ValueList.Count) { return false; }

            foreach (float item in this._valuesList)
            {
                if (!castObj.ValueList.Contains(item)) { return false; }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// A range is flag 1 plus two 4-byte floats (9 bytes), and a single value is flag 0 plus
        /// one 4-byte float (5 bytes), written in machine byte order.
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> retList = new List<byte>();
            foreach (MinMaxPair<float> val in _minMaxValuesList)
            {
                retList.Add((byte)1);
                retList.AddRange(BitConverter.GetBytes(val.MinValue));
                retList.AddRange(BitConverter.GetBytes(val.MaxValue));
            }
            foreach (float val in _valuesList)
            {
                retList.Add((byte)0);
                retList.AddRange(BitConverter.GetBytes(val));
            }
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return retList;
        }
    }
}
