/*
 * Matches events by their Duration, a PQZTimeSpan, against single durations and min/max ranges.
 * The Add methods fill two lists, and IsEventPassFilter compares any EventBase using PQZTimeSpan's
 * comparison operators. ValuesToString prints seconds, while GetFilterFieldsBytes writes the
 * TicksTelroLor values with ranges first. Equals compares both lists in any order before the base
 * check.
 */
using FENROBEX.Data.Events.Enums;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace FENROBEX.Data.Events.Filters
{
    public class DurationFilter : FilterBase
    {
        List<MinMaxPair<PQZTimeSpan>> _minMaxValuesList;
        List<PQZTimeSpan> _valuesList;


        public DurationFilter()
            : base(FilterTypeEnum.DURATION)
        {
            _minMaxValuesList = new List<MinMaxPair<PQZTimeSpan>>();
            _valuesList = new List<PQZTimeSpan>();
        }

        /// <summary>
        /// Returns a new list, so adding to it or removing from it doesn't touch the filter.
        /// </summary>
        public List<MinMaxPair<PQZTimeSpan>> MinMaxValueList
        {
            get { return new List<MinMaxPair<PQZTimeSpan>>(_minMaxValuesList); }
        }

        public List<PQZTimeSpan> ValueList
        {
            get { return new List<PQZTimeSpan>(_valuesList); }
        }

        public void AddMinMaxValues(PQZTimeSpan minValue, PQZTimeSpan maxValue)
        {
            MinMaxPair<PQZTimeSpan> tmp = new MinMaxPair<PQZTimeSpan>(minValue, maxValue);
            _minMaxValuesList.Add(tmp);
        }

        public void AddSingleValue(PQZTimeSpan val)
        {
            _valuesList.Add(val);
        }

        public void AddListOfValues(List<PQZTimeSpan> val)
        {
            _valuesList.AddRange(val);
        }

        public override string ValuesToString()
        {
            string retStr = "";

            foreach (var item in _minMaxValuesList)
            {
                // The text uses TotalSeconds, so a range from half a second to two seconds prints
                // as 0.5:2, with the current culture's decimal separator.
                double minVal = item.MinValue.TotalSeconds;
                double maxVal = item.MaxValue.TotalSeconds;
                retStr += (minVal.ToString() + ":" + maxVal.ToString() + ",");
            }

            foreach (var item in _valuesList)
            {
                double val = item.TotalSeconds;
                retStr += (val.ToString() + ",");
            }

            // With no entries the empty string is returned, otherwise the final comma is cut off.
            if (retStr.Count() == 0) { return retStr; }

            return retStr.Remove(retStr.Count() - 1);
        }

        public override bool IsEventPassFilter(EventBase ev)
        {
            // Works for every EventBase, since Duration is read from the base type.
            foreach (MinMaxPair<PQZTimeSpan> item in _minMaxValuesList)
            {
                // The range is half-open: a 1 s to 5 s range accepts 4.9 s but not exactly 5 s.
                if (ev.Duration >= item.MinValue && ev.Duration < item.MaxValue)
                {
                    return true;
                }
            }

            foreach (PQZTimeSpan item in _valuesList)
            {
                // Single values match only on exact equality, as defined by PQZTimeSpan's ==
                // operator.
                if (ev.Duration == item)
                {
                    return true;
                }
            }

            return false;
        }


        public override bool Equals(object obj)
        {
            DurationFilter castObj = (obj as DurationFilter);
            if (castObj == null) { return false; }

            // Contains relies on MinMaxPair's equality for ranges and on PQZTimeSpan's for single
            // values, and order is ignored.
            if (this._minMaxValuesList.Count != castObj.MinMaxValueList.Count) { return false; }

            foreach (var item in this._minMaxValuesList)
            {
                if (!castObj.MinMaxValueList.Contains(item)) { return false; }
            }

            if (this._valuesList.Count != castObj.ValueList.Count) { return false; }

            foreach (var item in this._valuesList)
            {
                if (!castObj.ValueList.Contains(item)) { return false; }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash comes only from the base and ignores the duration lists.
            return base.GetHashCode();
        }

        /// <summary>
        /// A range is written as flag 1 followed by min and max, and a single value as flag 0
        /// followed by the value. The record width depends on the type of TicksTelroLor.
        /// </summary>
        public override List<byte> GetFilterFieldsBytes(out int numOfFilterFields)
        {
            List<byte> retList = new List<byte>();
            foreach (MinMaxPair<PQZTimeSpan> val in _minMaxValuesList)
            {
                retList.Add((byte)1);
                // Durations are written using the TicksTelroLor value, not TotalSeconds, so
                // the bytes differ from the text form.
                retList.AddRange(BitConverter.GetBytes(val.MinValue.TicksTelroLor));
                retList.AddRange(BitConverter.GetBytes(val.MaxValue.TicksTelroLor));
            }
            foreach (PQZTimeSpan val in _valuesList)
            {
                retList.Add((byte)0);
                retList.AddRange(BitConverter.GetBytes(val.TicksTelroLor));
            }
            numOfFilterFields = _minMaxValuesList.Count + _valuesList.Count;
            return retList;
        }
    }
}
