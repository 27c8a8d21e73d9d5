/*
 * Keeps one component's configuration in a container keyed by parameter, and offers get, set,
 * remove, bulk and copy operations on it. ServerCUI also uses it as its base class. Each public
 * method holds _configurationLock only around the container access, so a batch update lands in one
 * locked step. The display helpers read the standard name and unit-type entries and fall back to
 * virtual defaults; ServerCUI overrides the name default to show its URL. The parent server is
 * captured once, at construction, as a composite key built from the root server's URL and the
 * parent's ID.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Holds one component's configuration as a map from parameter to parameter-and-value. Every
    /// method reads or writes that map only under _configurationLock.
    /// </summary>
    public class ComponentCUI
    {
        #region private members

        /// <summary>
        /// Container from parameter to entry. It is assigned only in the constructor and after that
        /// is changed in place, with every access made inside a lock on _configurationLock.
        /// </summary>
        private ConfigurationParameterAndValueContainer _configuration;
        /// <summary>
        /// Private lock object, so code outside the class cannot lock on it and contend with these
        /// methods.
        /// </summary>
        private object _configurationLock;

        #endregion //private members

        #region Ctor
        /// <summary>
        /// parentServer may be null; ParentServerKey then keeps the default value of its struct
        /// type.
        /// </summary>
        public ComponentCUI(Guid compID, ServerCUI parentServer, ConfigurationParameterAndValueContainer configurations = null)
        {
            this.ID = compID;
            if (parentServer != null)
            {
                // The key pairs the root server's URL with the parent's own ID at this moment.
                // Because it is a value stored here, a later change to the parent's URL does not
                // show up in it.
                this.ParentServerKey = parentServer.GetServerCompositeKey();
            }
            if (configurations == null)
            {
                this._configuration = new ConfigurationParameterAndValueContainer();
            }
            else
            {
                // A new container is built from the supplied one, instead of keeping the caller's
                // instance as the internal map.
                this._configuration = new ConfigurationParameterAndValueContainer(configurations);
            }
            this._configurationLock = new object();
        }

        #endregion //Ctor

        #region Properties

        public Guid ID { get; set; }
        public ServerCompositeKeyCUI ParentServerKey { get; private set; }

        #endregion //Properties

        #region Public API

        /// <summary>
        ///  configuration parameter and value according the configuration parameter according to the configuration parameter <paramref name="parameterBase"/>
        /// </summary>
        /// <param name="parameterBase">Configuration parameter</param>
        /// <returns>configuration parameter and value according the configuration parameter</returns>
        public ConfigurationParameterAndValue GetConfigurationValue(ConfigurationParameterBase parameterBase)
        {
            // The found/not-found result of TryGetValue is discarded, so callers must inspect the
            // returned entry, which starts as null before the call.
            ConfigurationParameterAndValue value = null;
            lock (this._configurationLock)
            {
                this._configuration.TryGetValue(parameterBase, out value);
            }
            return value;
        }

        /// <summary>
        /// Set the value <paramref name="value"/> for the configuration parameter <paramref name="parameterBase"/>.
        /// </summary>
        /// <param name="parameterBase">relevant configuration parameter</param>
        /// <param name="value">new value for configuration parameter.</param>
        public void SetConfigurationValue(ConfigurationParameterBase parameterBase, BaseValue value)
        {
            if (parameterBase == null)
            {
                throw new ArgumentNullException("parameterBase");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            lock (this._configurationLock)
            {
                // Both arguments are checked before the lock, so nothing is written on a null
                // argument. The value is wrapped in a new entry with status PQZStatus.OK and a
                // null last argument, and stored under parameterBase through the container
                // indexer.
                this._configuration[parameterBase] = new ConfigurationParameterAndValue(parameterBase, value, PQZStatus.OK, null);
            }
        }

        /// <summary>
        /// Set the value <paramref name="paramAndvalue"/> for the configuration parameter contain intherein.
        /// </summary>
        /// <param name="paramAndvalue">ConfigurationParameterAndValue wth parameter and its value.</param>
        public void SetConfiguration(ConfigurationParameterAndValue paramAndvalue)
        {
            if (paramAndvalue == null)
            {
                throw new ArgumentNullException("paramAndvalue");
            }
            lock (this._configurationLock)
            {
                // The key comes from the entry's own ConfigurationParameter, so the caller does
                // not pass the parameter separately.
                this._configuration[paramAndvalue.ConfigurationParameter] = paramAndvalue;
            }
        }

        public void RemoveConfiguration(ConfigurationParameterBase parameter)
        {
            lock (this._configurationLock)
            {
                this._configuration.Remove(parameter);
            }
        }

        /// <summary>
        /// Remove configuration range.
        /// </summary>
        /// <param name="parameters">configuration parameters </param>
        public void RemoveConfigurationRange(IEnumerable<ConfigurationParameterBase> parameters)
        {
            lock (this._configurationLock)
            {
                this._configuration.RemoveRange(parameters);
            }
        }

        /// <summary>
        /// Set a dictionary of key - configuration parameter , value - configuration parameter and value
        /// </summary>
        /// <param name="properties">Dictionary</param>
        public void SetConfigurationParameterAndValueRange(Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue> properties)
        {
            lock (this._configurationLock)
            {
                // The dictionary key, not the entry's ConfigurationParameter, decides where each
                // entry is stored, and the whole batch is written under one lock acquisition.
                // properties must not be null; the container overload below returns early on null
                // instead.
                foreach (var kv in properties)
                {
                    this._configuration[kv.Key] = kv.Value;
                }
            }
        }
        /// <summary>
        /// Adding content from <paramref name="configurations"/>
        /// </summary>
        /// <param name="configurations"></param>
        public void SetConfigurationParameterAndValueRange(ConfigurationParameterAndValueContainer configurations)
        {
            if (configurations == null)
            {
                return;
            }
            lock (this._configurationLock)
            {
                foreach (ConfigurationParameterAndValue v in configurations)
                {
                    // Here each entry is stored under its own ConfigurationParameter. As with the
                    // dictionary overload, all entries go in under one lock, so the other methods
                    // of this class see the batch as one step.
                    this._configuration[v.ConfigurationParameter] = v;
                }
            }
        }

        public string GetVirtualName()
        {
            // Looks up the standard STD_NAME setting for the COMPONENT type; only the container
            // read is locked.
            StandardConfiguration sc = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.COMPONENT);
            string name;
            lock (this._configurationLock)
            {
                name = this._configuration.GetConfigurationValue<string>(sc);
            }
            // A missing or empty name falls back to the virtual GetDefaultName: "N/A" (or its
            // translation) here, and the server URL in ServerCUI. The fallback runs after the lock
            // is released.
            if (string.IsNullOrEmpty(name))
            {
                name = this.GetDefaultName();
            }
            return name;
        }
        public string GetUnitType()
        {
            // Same pattern as GetVirtualName, using STD_UNIT_TYPE. For this class and ServerCUI
            // the fallback is an empty string, so an unset unit type gives "".
            StandardConfiguration sc = new StandardConfiguration(StandardConfigurationEnum.STD_UNIT_TYPE, FENROBEXType.COMPONENT);
            string type;
            lock (this._configurationLock)
            {
                type = this._configuration.GetConfigurationValue<string>(sc);
            }
            if (string.IsNullOrEmpty(type))
            {
                type = this.GetDefaultType();
            }
            return type;
        }
        public ConfigurationParameterAndValue GetConfiguration(StandardConfiguration config)
        {
            lock (this._configurationLock)
            {
                return this._configuration.GetConfigurationValue(config);
            }
        }
        public IEnumerable<ConfigurationParameterBase> GetAllConfigurationParameters()
        {
            IEnumerable<ConfigurationParameterBase> keys;
            lock (this._configurationLock)
            {
                keys = this._configuration.GetAllConfigurationsParameter();
            }
            return keys;
        }

        public ConfigurationParameterAndValueContainer GetParameterAndValueContainer()
        {
            ConfigurationParameterAndValueContainer copy = null;
            lock (this._configurationLock)
            {
                // The caller gets a different container object from the internal one, built while
                // the lock is held.
                copy = new ConfigurationParameterAndValueContainer(this._configuration);
            }
            return copy;
        }
        /// <summary>
        /// Erases all the data inside the component
        /// </summary>
        public void ClearData()
        {
            lock (this._configurationLock)
            {
                // Only the configuration entries are removed; ID and ParentServerKey stay as they
                // are.
                this._configuration.Clear();
            }
        }
        #endregion //Public API

        protected virtual string GetDefaultName()
        {
            // Translated text for the key "Common_Msg_NotAvailable", with "N/A" given as the
            // default text.
            return TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
        }
        protected virtual string GetDefaultType()
        {
            // Empty string rather than null; GetUnitType returns it unchanged.
            return string.Empty;
        }
    }
}
