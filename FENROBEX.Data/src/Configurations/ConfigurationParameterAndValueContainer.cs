namespace FENROBEX.Data.Configurations
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations.Enums;

    using BoolValue = FENROBEX.Data.Common.Values.FENROBEXValue<bool>;
    using ByteArrayValue = FENROBEX.Data.Common.Values.FENROBEXValue<byte[]>;
    /// <summary>
    /// Map from parameter to its parameter-and-value entry. Keys use the parameter's equality (code
    /// and type), so every Add replaces any earlier entry for the same parameter instead of
    /// throwing.
    /// </summary>
    public class ConfigurationParameterAndValueContainer : IEnumerable<ConfigurationParameterAndValue>
    {
        #region fields

        private Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue> _parameterAndValue;
        #endregion

        #region constructors

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValueContainer"/>.
        /// </summary>
        public ConfigurationParameterAndValueContainer()
        {
            this._parameterAndValue = new Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue>();
        }

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValueContainer"/>.
        /// </summary>
        /// <param name="parameterAndValue"> dictionary of <see cref="ConfigurationParameterBase"/>,
        /// <see cref="ConfigurationParameterAndValue"/>.</param>
        public ConfigurationParameterAndValueContainer(Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue> parameterAndValue)
        {
            // Copies the dictionary, so later changes to the source map do not affect this
            // container, though the entries themselves are shared.
            this._parameterAndValue = new Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue>(parameterAndValue);
        }

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValueContainer"/>.
        /// </summary>
        /// <param name="parameterAndValue"></param>
        public ConfigurationParameterAndValueContainer(params System.Tuple<ConfigurationParameterBase, object>[] parametersAndValues)
            : this()
        {
            foreach (var parameterAndValue in parametersAndValues)
            {
                AddParamWithValue(parameterAndValue.Item1, parameterAndValue.Item2);
            }
        }

        public ConfigurationParameterAndValueContainer(List<ConfigurationParameterAndValue> parameterAndValue)
        {
            // Unlike the other adds, this uses Dictionary.Add, so two entries for the same
            // parameter in the list throw ArgumentException.
            this._parameterAndValue = new Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue>(parameterAndValue.Count);
            foreach (ConfigurationParameterAndValue cp in parameterAndValue)
            {
                this._parameterAndValue.Add(cp.ConfigurationParameter, cp);
            }
        }

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValueContainer"/>.
        /// </summary>
        /// <param name="parameterAndValue"> a container of <see cref="ConfigurationParameterAndValue"/>.</param>
        public ConfigurationParameterAndValueContainer(ConfigurationParameterAndValueContainer parameterAndValue)
        {
            this._parameterAndValue = new Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue>(parameterAndValue._parameterAndValue);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Add a pair for a parameter and value to the container.
        /// </summary>
        /// <param name="parameter"> a specific parameter to add.</param>
        /// <param name="value"> a specific value to add.</param>
        /// <param name="status"> a status related to the adding param and value.</param>
        public void Add(ConfigurationParameterBase parameter, BaseValue value, PQZStatus status = PQZStatus.OK)
        {
            this._parameterAndValue[parameter] = new ConfigurationParameterAndValue(parameter, value, status);
        }

        /// <summary>
        /// Add a pair of a parameter and a related value to the container.
        /// </summary>
        /// <param name="paramAndvalue"> pair of parameter and value to add.</param>
        public void Add(ConfigurationParameterAndValue paramAndvalue)
        {
            this._parameterAndValue[paramAndvalue.ConfigurationParameter] = paramAndvalue;
        }

        /// <summary>
        /// Add a parameter and it's value to the container
        /// </summary>
        /// <param name="confParam"> parameter to be added.</param>
        /// <param name="value"> value to be added.</param>
        public void Add(ConfigurationParameterBase confParam, BaseValue value)
        {
            ConfigurationParameterAndValue paramValue = new ConfigurationParameterAndValue(confParam, value);
            this._parameterAndValue[paramValue.ConfigurationParameter] = paramValue;
        }

        /// <summary>
        /// Add a parameter and it's value to the container.
        /// </summary>
        /// <param name="standardConfigurationEnum"> the parameter to add.</param>
        /// <param name="value"> value to add.</param>
        public void Add(StandardConfigurationEnum standardConfigurationEnum, BaseValue value)
        {
            // The parameter object comes from the shared standard mapping, so lookups by enum and
            // by parameter object hit the same key.
            ConfigurationParameterAndValue paramValue = new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnum), value);
            this._parameterAndValue[paramValue.ConfigurationParameter] = paramValue;
        }

        /// <summary>
        /// Wraps the raw value in an FENROBEXValue typed with the parameter's own type.
        /// </summary>
        public void AddParamWithValue<T>(StandardConfigurationEnum standardConfigurationEnum, T value)
        {
            ConfigurationParameterBase paramBase = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnum);
            FENROBEXValue<T> fenrobexVal = new FENROBEXValue<T>(value, paramBase.ParameterType);
            ConfigurationParameterAndValue paramValue = new ConfigurationParameterAndValue(paramBase, fenrobexVal);
            this._parameterAndValue[paramValue.ConfigurationParameter] = paramValue;
        }

        public void AddParamWithValue<T>(ConfigurationParameterBase confParam, T value)
        {
            FENROBEXValue<T> fenrobexVal = new FENROBEXValue<T>(value, confParam.ParameterType);
            ConfigurationParameterAndValue paramValue = new ConfigurationParameterAndValue(confParam, fenrobexVal);
            this._parameterAndValue[paramValue.ConfigurationParameter] = paramValue;
        }

        public void AddParamWithValue<T>(string customConfigurationName, FENROBEXType customType, T value)
        {
            // A new custom parameter is created; it matches an existing key when code and type are
            // equal.
            ConfigurationParameterBase custParamBase = new CustomConfiguration(customConfigurationName, customType);
            FENROBEXValue<T> fenrobexVal = new FENROBEXValue<T>(value, custParamBase.ParameterType);
            ConfigurationParameterAndValue paramValue = new ConfigurationParameterAndValue(custParamBase, fenrobexVal);
            this._parameterAndValue[paramValue.ConfigurationParameter] = paramValue;
        }

        /// <summary>
        /// Add a range from a <see cref="ConfigurationParameterAndValueContainer"/> object to the container object
        /// </summary>
        /// <param name="configurationContainer">Container object</param>
        public void AddRange(ConfigurationParameterAndValueContainer configurationContainer)
        {
            // Later entries overwrite existing ones for the same parameter; the entry objects are
            // shared, not copied.
            foreach (ConfigurationParameterAndValue paramValue in configurationContainer)
            {
                this._parameterAndValue[paramValue.ConfigurationParameter] = paramValue;
            }
        }

        /// <summary>
        /// Remove a specific <see cref="ConfigurationParameterAndValue"/> from the container.
        /// </summary>
        /// <param name="parameter"> the param object to remove from the container.</param>
        public void Remove(ConfigurationParameterBase parameter)
        {
            if (parameter == null)
            {
                return;
            }

            this._parameterAndValue.Remove(parameter);
        }

        /// <summary>
        /// Remove a range of parameters from the container.
        /// </summary>
        /// <param name="parameters"> a list of <see cref="ConfigurationParameterBase"/> to be removed.</param>
        public void RemoveRange(IEnumerable<ConfigurationParameterBase> parameters)
        {
            if (parameters == null)
            {
                return;
            }

            foreach (ConfigurationParameterBase parameter in parameters)
            {
                this._parameterAndValue.Remove(parameter);
            }
        }

        /// <summary>
        /// Get a list of all configurations parameters available in teh container.
        /// </summary>
        /// <returns></returns>
        public List<ConfigurationParameterBase> GetAllConfigurationsParameter()
        {
            return new List<ConfigurationParameterBase>(this._parameterAndValue.Keys);
        }

        public IEnumerable<ConfigurationParameterAndValue> GetAllConfigurationsParameterAndValues()
        {
            // Returns the live values view; changing the container while enumerating it throws.
            return this._parameterAndValue.Values;
        }

        /// <summary>
        /// Get the value that stored in container by the parameter.
        /// </summary>
        /// <param name="parameter"> the param that needed to find the value of it. </param>
        /// <returns> the value to the param.</returns>
        public ConfigurationParameterAndValue GetConfigurationValue(ConfigurationParameterBase parameter)
        {
            // Returns null when the parameter is not present; a null parameter makes TryGetValue
            // throw.
            ConfigurationParameterAndValue value = null;
            this._parameterAndValue.TryGetValue(parameter, out value);
            return value;
        }

        /// <summary>
        /// Get the configuration value for the desiered parameter.
        /// </summary>
        /// <typeparam name="T"> data type</typeparam>
        /// <param name="parameter">the key for the value we want</param>
        /// <returns> T configurationValue </returns>
        public T GetConfigurationValue<T>(ConfigurationParameterBase parameter)
        {
            ConfigurationParameterAndValue value = null;
            if (this._parameterAndValue.TryGetValue(parameter, out value))
            {
                // When the stored value is not exactly FENROBEXValue<T>, for example a different T,
                // the result is default(T), the same as a missing parameter.
                FENROBEXValue<T> fenrobexValue = value.ConfigurationValue as FENROBEXValue<T>;
                if (fenrobexValue != null)
                {
                    return fenrobexValue.Value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Get the configuration value for the desiered parameter.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="stdConfig">The Standard configuration enum.</param>
        /// <returns>The value of the parameter, default is used if no parameter was found</returns>
        public T GetConfigurationValue<T>(StandardConfigurationEnum stdConfig)
        {
            ConfigurationParameterAndValue value = null;
            ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(stdConfig);
            if (this._parameterAndValue.TryGetValue(parameterBase, out value))
            {
                FENROBEXValue<T> fenrobexValue = value.ConfigurationValue as FENROBEXValue<T>;
                if (fenrobexValue != null)
                {
                    return fenrobexValue.Value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Try to get the configuration value and return true if success.
        /// </summary>
        /// <typeparam name="T">The data type.</typeparam>
        /// <param name="parameter">The configuration parameter.</param>
        /// <param name="value"> The value of the config param. <see cref="default(T)"/> will be used if the configuration was not found.</param>
        /// <returns> True if the configuration was found.</returns>
        public bool TryGetConfigurationValue<T>(ConfigurationParameterBase parameter, out T value)
        {
            ConfigurationParameterAndValue parameterValue = null;
            value = default(T);
            // Returns false both when the parameter is missing and when its value is of a
            // different type.
            if (this._parameterAndValue.TryGetValue(parameter, out parameterValue))
            {
                FENROBEXValue<T> fenrobexValue = parameterValue.ConfigurationValue as FENROBEXValue<T>;
                if (fenrobexValue != null)
                {
                    value = fenrobexValue.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Try to get the configuration value and return true if success.
        /// </summary>
        /// <typeparam name="T">The data type.</typeparam>
        /// <param name="stdConfig">The Standard configuration enum</param>
        /// <param name="value">The value, default is used if no configuration parameter was foud.</param>
        /// <returns>True if the configuration parameter was found, false otherwise.</returns>
        public bool TryGetConfigurationValue<T>(StandardConfigurationEnum stdConfig, out T value)
        {
            ConfigurationParameterAndValue parameterValue = null;
            ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(stdConfig);
            value = default(T);
            if (this._parameterAndValue.TryGetValue(parameterBase, out parameterValue))
            {
                FENROBEXValue<T> fenrobexValue = parameterValue.ConfigurationValue as FENROBEXValue<T>;
                if (fenrobexValue != null)
                {
                    value = fenrobexValue.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Try to get the configuration value.
        /// </summary>
        /// <param name="config">The configuration parameter base</param>
        /// <param name="value">the value of the config param. </param>
        /// <returns>True if the configuration was succeeded to be pulled from the internal cache, false otherwise.</returns>
        public bool TryGetConfigurationValue(ConfigurationParameterBase config, out BaseValue value)
        {
            ConfigurationParameterAndValue parameterValue = null;
            value = null;
            // An entry that exists but has a null value is reported as not found.
            if (this._parameterAndValue.TryGetValue(config, out parameterValue) && parameterValue.ConfigurationValue != null)
            {
                value = parameterValue.ConfigurationValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try to get the configuration value.
        /// </summary>
        /// <param name="config">The configuration parameter base</param>
        /// <param name="value">the value of the config param. </param>
        /// <returns>True if the configuration was succeeded to be pulled from the internal cache, false otherwise.</returns>
        public bool TryGetConfigurationParameterandValue(ConfigurationParameterBase config, out ConfigurationParameterAndValue value)
        {
            ConfigurationParameterAndValue parameterValue = null;
            value = null;
            if (this._parameterAndValue.TryGetValue(config, out parameterValue) && parameterValue.ConfigurationValue != null)
            {
                value = parameterValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try to get value of a specific parameter.
        /// </summary>
        /// <param name="parameter"> specific parameter provided to try to get it's value.</param>
        /// <param name="value">the value of this param.</param>
        /// <returns> True if parameter exists, false otherwise.</returns>
        public bool TryGetValue(ConfigurationParameterBase parameter, out ConfigurationParameterAndValue value)
        {
            return this._parameterAndValue.TryGetValue(parameter, out value);
        }

        /// <summary>
        /// Checks if a specified configurationBase is already been added.
        /// </summary>
        /// <param name="config"> the ConfigurationParamterBase we're testing</param>
        /// <returns> True if the configuration param is exists in the container, false otherwise.</returns>
        public bool Contains(ConfigurationParameterBase config)
        {
            // Runs a hash lookup through the key collection, so it matches ContainsKey.
            return this._parameterAndValue.Keys.Contains(config);
        }

        /// <summary>
        /// Checks if a specified configurationBase is already been added.
        /// </summary>
        /// <param name="stdConfig">The Standard configuration enum</param>
        /// <returns>  True if the configuration param is exists in the container, false otherwise</returns>
        public bool Contains(StandardConfigurationEnum stdConfig)
        {
            ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(stdConfig);
            return this._parameterAndValue.Keys.Contains(parameterBase);
        }
        #endregion

        #region Indexer

        /// <summary>
        /// Get or set the value of a specific parameter with the indexer.
        /// </summary>
        /// <param name="parameter"> parameter to set or get the value for.</param>
        /// <returns>Indexer for the value</returns>
        public ConfigurationParameterAndValue this[ConfigurationParameterBase parameter]
        {
            get
            {
                // The getter throws KeyNotFoundException for a missing parameter; use TryGetValue
                // when absence is expected.
                return this._parameterAndValue[parameter];
            }
            set
            {
                this._parameterAndValue[parameter] = value;
            }
        }

        /// <summary>
        /// The entry at the given position, in the order the container enumerates them.
        /// </summary>
        public ConfigurationParameterAndValue this[int index]
        {
            get
            {
                return this._parameterAndValue.Values.ElementAt(index);
            }
        }

        #endregion

        #region operator overload

        public override bool Equals(object obj)
        {
            ConfigurationParameterAndValueContainer other = obj as ConfigurationParameterAndValueContainer;
            if (other == null)
                return false;
            //compare count.
            if (this.Count != other.Count)
            {
                return false;
            }
            //compare every pair in both containers. 
            foreach (ConfigurationParameterAndValue item in other)
            {
                if (this._parameterAndValue.ContainsKey(item.ConfigurationParameter))
                {
                    ConfigurationParameterAndValue item2 = item;

                    // Compares the full entries, so value, status and timestamp must all match.
                    if (!this.GetConfigurationValue(item.ConfigurationParameter).Equals(item2))    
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

        /// <summary>
        /// Hash comes from the object reference, so containers that compare equal can still hash
        /// differently.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region Overrided methods

        /// <summary>
        /// Clear tha buffer of parameters and values
        /// </summary>
        public void Clear()
        {
            this._parameterAndValue.Clear();
        }

        /// <summary>
        /// Get the count of parameters and values in the container.
        /// </summary>
        public int Count
        {
            get
            {
                return this._parameterAndValue.Count;
            }
        }

        public IEnumerator<ConfigurationParameterAndValue> GetEnumerator()
        {
            return this._parameterAndValue.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
