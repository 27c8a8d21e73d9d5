namespace FENROBEX.Data.Measurements
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;

    /// <summary>The measurement parameter and value container.</summary>
    public class MeasurementParameterAndValueContainer : IEnumerable
    {
        /// <summary>The _parameter and value.</summary>
        private Dictionary<MeasurementParameterBase, MeasurementParameterAndValue> _parameterAndValue;

        /// <summary>Initializes a new instance of the <see cref="MeasurementParameterAndValueContainer"/> class.</summary>
        public MeasurementParameterAndValueContainer()
        {
            // Entries are keyed by parameter, so one parameter holds at most one value, and adding
            // it again replaces the old one.
            this._parameterAndValue = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValue>();
        }

        /// <summary>Initializes a new instance of the <see cref="MeasurementParameterAndValueContainer"/> class.</summary>
        /// <param name="parameterAndValue">The parameter and value.</param>
        public MeasurementParameterAndValueContainer(Dictionary<MeasurementParameterBase, MeasurementParameterAndValue> parameterAndValue)
        {
            // Copies the dictionary so later additions or removals on either side stay
            // independent. The entries themselves are shared.
            this._parameterAndValue = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValue>(parameterAndValue);
        }

        public MeasurementParameterAndValueContainer(MeasurementParameterAndValueContainer parameterAndValue)
        {
            // Same copy rule as above: a new dictionary, shared entries.
            _parameterAndValue = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValue>(parameterAndValue._parameterAndValue);
        }

        /// <summary>The add.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The value.</param>
        /// <param name="status">The status.</param>
        public void Add(MeasurementParameterBase parameter, BaseValue value, PQZStatus status = PQZStatus.OK, float? nominal = null, long? timestamp = null)
        {
            // This changes the parameter object itself. Nominal and TimeStamp are overwritten,
            // with null when not given, and every other holder of that parameter sees the change.
            parameter.Nominal = nominal;
            parameter.TimeStamp = timestamp;
            this._parameterAndValue[parameter] = new MeasurementParameterAndValue(parameter, value, status);
        }

        /// <summary>The add.</summary>
        /// <param name="paramAndvalue">The param andvalue.</param>
        public void Add(MeasurementParameterAndValue paramAndvalue)
        {
            // Replaces any entry for the same parameter.
            this._parameterAndValue[paramAndvalue.MeasurementParameter] = paramAndvalue;
        }

        /// <summary>Adds a range of <see cref="MeasurementParameterAndValueContainer"/> instances to this instance.</summary>
        /// <param name="MeasurementContainer">The <see cref="MeasurementParameterAndValueContainer"/> instances to add to this instance.</param>
        public void AddRange(MeasurementParameterAndValueContainer MeasurementContainer)
        {
            // On a duplicate parameter, the entry from the other container wins.
            foreach (MeasurementParameterAndValue keyValue in MeasurementContainer)
            {
                this._parameterAndValue[keyValue.MeasurementParameter] = keyValue;
            }
        }

        /// <summary>The get time interval of first param.</summary>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetTimeIntervalOfFirstParam()
        {
            // -1 means the container is empty. "First" follows the dictionary's enumeration order,
            // which need not be insertion order once entries have been removed.
            double result = -1;
            if (this._parameterAndValue.Count > 0)
            {
                result = this._parameterAndValue.First().Key.SyncInterval.TimeIntervalInSec;
            }

            return result;
        }                              

        /// <summary>The get all measurements parameter.</summary>
        /// <returns>The <see cref="IEnumerable"/>.</returns>
        public IEnumerable<MeasurementParameterBase> GetAllMeasurementsParameter()
        {
            // Live view of the dictionary. Adding or removing entries while enumerating it throws.
            return this._parameterAndValue.Keys;
        }

        /// <summary>Gets all measurements parameter and values.</summary>
        /// <returns>The <see cref="IEnumerable"/>.</returns>
        public IEnumerable<MeasurementParameterAndValue> GetAllMeasurementsParameterAndValues()
        {
            return this._parameterAndValue.Values;
        }

        /// <summary>The get measurement value.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The <see cref="MeasurementParameterAndValue"/>.</returns>
        public MeasurementParameterAndValue GetMeasurementValue(MeasurementParameterBase parameter)
        {
            // Returns null when the parameter has no entry, whereas the indexer throws
            // KeyNotFoundException.
            MeasurementParameterAndValue result = null;
            this._parameterAndValue.TryGetValue(parameter, out result);
            return result;
        }

        /// <summary>Gets the measurement values.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The <see cref="BaseDataValue{T}"/>.</returns>
        public BaseDataValue<T> GetMeasurementValues<T>(MeasurementParameterBase parameter)
        {
            MeasurementParameterAndValue result = null;
            this._parameterAndValue.TryGetValue(parameter, out result);
            // Null when there is no entry, or when its value is missing or of another type.
            return result?.GetBaseDataValue<T>();
        }

        /// <summary>The try get value.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="value">The value.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool TryGetValue(MeasurementParameterBase parameter, out MeasurementParameterAndValue value)
        {
            return this._parameterAndValue.TryGetValue(parameter, out value);
        }

        /// <summary>The this.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The <see cref="MeasurementParameterAndValue"/>.</returns>
        public MeasurementParameterAndValue this[MeasurementParameterBase parameter]
        {
            get { return this._parameterAndValue[parameter]; }
            set { this._parameterAndValue[parameter] = value; }
        }

        /// <summary>The this.</summary>
        /// <param name="i">The i.</param>
        /// <returns>The <see cref="MeasurementParameterBase"/>.</returns>
        public MeasurementParameterBase this[int i]
        {
            // ElementAt walks the dictionary, so this is linear in i and uses the same enumeration
            // order. An i out of range throws ArgumentOutOfRangeException.
            get { return this._parameterAndValue.ElementAt(i).Key; }                                                
        }
        #region equals
        public override bool Equals(object obj)
        {
            var other = obj as MeasurementParameterAndValueContainer;
            if (other == null)
            {
                return false;
            }

            // Equal counts, plus every entry of other found here with an equal entry, means both
            // hold the same parameters.
            if (Count != other.Count)
            {
                return false;
            }

            foreach (MeasurementParameterAndValue otherParamAndVal in other)
            {
                if (_parameterAndValue.ContainsKey(otherParamAndVal.MeasurementParameter))
                {
                    var otherMeasureByLeft = otherParamAndVal;
                    var measureByLeft = GetMeasurementValue(otherParamAndVal.MeasurementParameter);
                    if(!measureByLeft.Equals(otherMeasureByLeft))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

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

        public bool Remove(MeasurementParameterBase parameter)
        {
            return _parameterAndValue.Remove(parameter);
        }
        /// <summary>
        /// Yields MeasurementParameterAndValue items, not key-value pairs.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _parameterAndValue.Values.GetEnumerator();
        }
    }
}
