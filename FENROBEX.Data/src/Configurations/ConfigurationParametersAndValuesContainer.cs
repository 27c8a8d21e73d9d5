namespace FENROBEX.Data.Configurations
{
    using System;
    using System.Collections.Generic;

    using FENROBEX.Data.Common.Values;
    /// <summary>
    /// Map from a parameter to a list of allowed or related values. Null arguments throw, and
    /// adding a parameter that already exists throws too.
    /// </summary>
    public class ConfigurationParametersAndValuesContainer
    {
        #region fields

        private Dictionary<ConfigurationParameterBase, List<BaseValue>> _paramsAndValues;
        #endregion

        #region constructors

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParametersAndValuesContainer"/>.
        /// </summary>
        public ConfigurationParametersAndValuesContainer()
        {
            this._paramsAndValues = new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Add a pair configuration parameter and a list of related values to the container.
        /// </summary>
        /// <param name="confParam"> configuraion param to be added.</param>
        /// <param name="values"> related values to be added.</param>
        public virtual void AddConfigurationParametersAndValues(ConfigurationParameterBase confParam, IEnumerable<BaseValue> values)
        {
            if (confParam == null)
            {
                throw new ArgumentNullException("confParam");
            }

            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // The values are copied into a new list, so the caller's sequence is not kept as a
            // reference.
            this._paramsAndValues.Add(confParam, new List<BaseValue>(values));
        }

        /// <summary>
        /// Remove a <see cref="ConfigurationParameterBase"/> from the container.
        /// </summary>
        /// <param name="confParam"> specific configuration parameter to be removed.</param>
        public virtual void RemoveConfigurationParameter(ConfigurationParameterBase confParam)
        {
            if (confParam == null)
            {
                throw new ArgumentNullException("confParam");
            }

            this._paramsAndValues.Remove(confParam);
        }

        /// <summary>
        /// Get a list of of all parameters saved in the container.
        /// </summary>
        /// <returns> a list of <see cref="ConfigurationParameterBase"/> objects.</returns>
        public virtual IEnumerable<ConfigurationParameterBase> GetConfigurationParameters()
        {
            return new List<ConfigurationParameterBase>(this._paramsAndValues.Keys);
        }

        /// <summary>
        /// Get a list of all related values of a specific parameter.
        /// </summary>
        /// <param name="confParam">a specific parameter to extract it's related values.</param>
        /// <returns>A list of <see cref="BaseValue"/> objects.</returns>
        public virtual IEnumerable<BaseValue> GetConfigurationParameterValues(ConfigurationParameterBase confParam)
        {
            if (confParam == null)
            {
                throw new ArgumentNullException("confParam");
            }

            List<BaseValue> tempValues = null;

            if (this._paramsAndValues.ContainsKey(confParam))
            {
                // A copy is returned, so callers cannot change the stored list. For an unknown
                // parameter the result is null, not an empty list.
                tempValues = new List<BaseValue>(this._paramsAndValues[confParam]); 
            }

            return tempValues;
        }

        /// <summary>
        /// Check if the container contains a specific parameter.
        /// </summary>
        /// <param name="confParam"> a parameter object to check if it is contained in the container.</param>
        /// <returns> True if the paremeter is contained in the container, false otherwise.</returns>
        public virtual bool ContainsConfigurationParameter(ConfigurationParameterBase confParam)
        {
            return this._paramsAndValues.ContainsKey(confParam);
        }
        #endregion

        #region public properties

        /// <summary>
        /// Get the count of the parameters in the container.
        /// </summary>
        public int Count
        {
            get { return this._paramsAndValues.Count; }
        }
        #endregion

        #region operator overload

        public override bool Equals(object obj)
        {
            ConfigurationParametersAndValuesContainer other = obj as ConfigurationParametersAndValuesContainer;
            if (other == null)
            {
                return false;
            }

            if (other.Count != this.Count)
            {
                return false;
            }

            foreach (KeyValuePair<ConfigurationParameterBase, List<BaseValue>> item in this._paramsAndValues)
            {
                List<BaseValue> otherValues;
                if (!other._paramsAndValues.TryGetValue(item.Key, out otherValues))
                {
                    return false;
                }

                if (otherValues.Count != item.Value.Count)
                {
                    return false;
                }

                // Membership test only; order does not matter, and duplicates are not counted, so
                // it is a multiset-insensitive check.
                foreach (var member in item.Value)
                {
                    if (!otherValues.Contains(member))
                    {
                        return false;
                    }
                }

                foreach (var member in otherValues)
                {
                    if (!item.Value.Contains(member))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // XOR over the key hashes is independent of order, which fits the order-free Equals;
            // an empty container hashes to 0.
            int retVal = 0;
            foreach (ConfigurationParameterBase obj in this._paramsAndValues.Keys)
            {
                retVal ^= obj.GetHashCode();
            }
            return retVal;
        }
        #endregion
    }
}
