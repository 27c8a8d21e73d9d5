/*
 * Holds measured values grouped by measurement parameter: each parameter maps to one entry that
 * bundles the parameter, its list of values and a status. Lookups, replacement and removal all go
 * through a dictionary keyed by the parameter, so two separate parameter objects that compare
 * equal by value share one slot. Typed reads go through the entry's conversion, which casts each
 * stored value to the requested data-value type. Enumerating the container yields the entries, not
 * the keys, and two containers are compared entry by entry.
 */
using FENROBEX.Data.Common.Values;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Measurements
{
    public class MeasurementParameterAndValuesContainer : IEnumerable
    {
        /// <summary>
        /// Key lookup relies on the parameter's value-based Equals and GetHashCode, so a key whose
        /// compared fields are changed after insertion can no longer be found.
        /// </summary>
        private Dictionary<MeasurementParameterBase, MeasurementParameterAndValues> _parameterAndValue;

        #region Constructors

        public MeasurementParameterAndValuesContainer()
        {
            _parameterAndValue = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValues>();
        }

        /// <summary>
        /// Both copy constructors copy the entries into a new dictionary while the parameter and
        /// entry objects stay shared with the source, so later adds or removes on either side do
        /// not affect the other.
        /// </summary>
        public MeasurementParameterAndValuesContainer(Dictionary<MeasurementParameterBase, MeasurementParameterAndValues> parameterAndValue)
        {
            _parameterAndValue = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValues>(parameterAndValue);
        }

        public MeasurementParameterAndValuesContainer(MeasurementParameterAndValuesContainer parameterAndValue)
        {
            _parameterAndValue = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValues>(parameterAndValue._parameterAndValue);
        }

        #endregion Constructors

        #region public methods

        /// <summary>
        /// Writes the given nominal onto the parameter object itself, so leaving it out resets an
        /// earlier nominal to null; Nominal takes no part in equality, so the key is not disturbed.
        /// An existing entry for an equal parameter is replaced.
        /// </summary>
        public void Add(MeasurementParameterBase parameter, List<BaseValue> values, FENROBEX.Data.Common.PQZStatus status = Data.Common.PQZStatus.OK, float? nomianl = null)
        {
            parameter.Nominal = nomianl;
            _parameterAndValue[parameter] = new MeasurementParameterAndValues(parameter, values, status);
        }

        public void Add(MeasurementParameterAndValues paramAndvalue)
        {
            _parameterAndValue[paramAndvalue.MeasurementParameter] = paramAndvalue;
        }

        /// <summary>
        /// Unlike the Add overloads, this uses Dictionary.Add, so a parameter already present
        /// throws ArgumentException and the entries added before it stay in place.
        /// </summary>
        public void AddRange(MeasurementParameterAndValuesContainer MeasurementContainer)
        {
            foreach (MeasurementParameterAndValues measurement in MeasurementContainer)
            {
                _parameterAndValue.Add(measurement.MeasurementParameter, measurement);
            }
        }

        public bool Remove(MeasurementParameterBase parameter)
        {
            return _parameterAndValue.Remove(parameter);
        }

        /// <summary>
        /// Returns -1 for an empty container; otherwise the interval in seconds of whichever entry
        /// the dictionary enumerates first.
        /// </summary>
        public double GetTimeIntervalOfFirstParam()
        {
            double res = -1;

            if (_parameterAndValue.Count > 0)
            {
                res = _parameterAndValue.First().Key.SyncInterval.TimeIntervalInSec;
            }

            return res;
        }

        public IEnumerable<MeasurementParameterBase> GetAllMeasurementsParameter()
        {
            return _parameterAndValue.Keys;
        }

        /// <summary>
        /// XOR from a seed of 1 makes the result independent of key order, for example key hashes 5
        /// and 3 give 1^5=4, then 4^3=7; two keys with equal hashes cancel each other out.
        /// </summary>
        public int GetMeasurementsParameterHashCode()
        {
            int hashCode = 1;
            foreach (MeasurementParameterBase paramKey in _parameterAndValue.Keys)
            {
                hashCode = hashCode ^ paramKey.GetHashCode();
            }
            return hashCode;
        }

        public IEnumerable<MeasurementParameterAndValues> GetAllMeasurementsParameterAndValues()
        {
            return _parameterAndValue.Values;
        }

        /// <summary>
        /// Returns null when the parameter is absent, since TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public MeasurementParameterAndValues GetMeasurementValue(MeasurementParameterBase parameter)
        {
            MeasurementParameterAndValues res = null;
            _parameterAndValue.TryGetValue(parameter, out res);
            return res;
        }

        /// <summary>
        /// Never returns null: a missing or null entry yields an empty list, while an entry's list
        /// may contain nulls for values that are not of type BaseDataValue&lt;T&gt;.
        /// </summary>
        public List<BaseDataValue<T>> GetMeasurementValues<T>(MeasurementParameterBase parameter)
        {
            MeasurementParameterAndValues mVal = null;

            if (_parameterAndValue.TryGetValue(parameter, out mVal) && mVal != null)
            {
                return mVal.GetBaseDataValue<T>();
            }
            else
            {
                return new List<BaseDataValue<T>>();
            }
        }

        public bool TryGetValue(MeasurementParameterBase parameter, out MeasurementParameterAndValues value)
        {
            return _parameterAndValue.TryGetValue(parameter, out value);
        }

        public bool IsParameterExist(MeasurementParameterBase param)
        {
            return _parameterAndValue.ContainsKey(param);
        }

        #endregion public methods

        /// <summary>
        /// Getting an absent parameter throws KeyNotFoundException; setting stores under the given
        /// parameter even if the value's own MeasurementParameter differs.
        /// </summary>
        public MeasurementParameterAndValues this[MeasurementParameterBase parameter]
        {
            get
            {
                return _parameterAndValue[parameter];
            }
            set
            {
                _parameterAndValue[parameter] = value;
            }
        }

        /// <summary>
        /// Walks the dictionary up to position i on each call and returns the key there; an index
        /// outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public MeasurementParameterBase this[int i]
        {
            get
            {
                return _parameterAndValue.ElementAt(i).Key;
            }
        }

        /// <summary>
        /// Equal counts plus every entry of the other container being present here with an equal
        /// entry means both hold the same pairs, since keys cannot repeat.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeasurementParameterAndValuesContainer param = obj as MeasurementParameterAndValuesContainer;
            if (param == null)
                return false;

            if (this.Count != param.Count)
                return false;

            foreach (MeasurementParameterAndValues item in param)
            {
                if (!this._parameterAndValue.ContainsKey(item.MeasurementParameter))
                    return false;

                MeasurementParameterAndValues val = item;
                if (!this.GetMeasurementValue(item.MeasurementParameter).Equals(val))
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public void Clear()
        {
            _parameterAndValue.Clear();
        }

        public int Count
        {
            get
            {
                return _parameterAndValue.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _parameterAndValue.Values.GetEnumerator();
        }
    }

    /// <summary>
    /// Pairs one parameter with its measured values and a status; the values list is held by
    /// reference, not copied.
    /// </summary>
    public class MeasurementParameterAndValues
    {
        public List<BaseValue> MeasurementValues;

        public MeasurementParameterAndValues(MeasurementParameterBase param, List<BaseValue> values, FENROBEX.Data.Common.PQZStatus status = Common.PQZStatus.OK)
        {
            MeasurementParameter = param;
            MeasurementValues = values;
            Status = status;
        }

        public MeasurementParameterAndValues(MeasurementParameterBase param, FENROBEX.Data.Common.PQZStatus status = Common.PQZStatus.OK)
        {
            MeasurementParameter = param;
            this.Status = status;
        }

        /// <summary>
        /// Produces one output element per stored value, in order; a value that is not a
        /// BaseDataValue&lt;T&gt; becomes null instead of being skipped, so the counts match. A
        /// null values list gives an empty result.
        /// </summary>
        public List<BaseDataValue<T>> GetBaseDataValue<T>()
        {
            List<BaseDataValue<T>> res = new List<BaseDataValue<T>>();
            if (MeasurementValues != null)
            {
                foreach (var item in MeasurementValues)
                {
                    BaseDataValue<T> val = item as BaseDataValue<T>;
                    res.Add(val);
                }
            }

            return res;
        }

        public MeasurementParameterBase MeasurementParameter { get; set; }
        public FENROBEX.Data.Common.PQZStatus Status { get; set; }

        /// <summary>
        /// Parameter and status must match; the value lists are compared element by element with
        /// SequenceEqual only when both are non-null, so an entry without values equals one with
        /// any values if parameter and status agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeasurementParameterAndValues param = obj as MeasurementParameterAndValues;
            if (param == null)
                return false;

            if (!MeasurementParameter.Equals(param.MeasurementParameter))
                return false;

            if (!Status.Equals(param.Status))
                return false;

            if (!this.Status.Equals(param.Status))
                return false;

            if (MeasurementValues != null && param.MeasurementValues != null)
            {
                if (!MeasurementValues.SequenceEqual(param.MeasurementValues))
                    return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            if (MeasurementValues != null)
            {
                return MeasurementParameter.GetHashCode() ^ Status.GetHashCode() ^ MeasurementValues.GetHashCode();
            }

            return MeasurementParameter.GetHashCode() ^ Status.GetHashCode();
        }
    }
}
