/*
 * Holds a user's Guid and a private per-user configuration container. One lock object guards every
 * read and write of that container, so the get, set and remove methods can be called from several
 * threads. The constructor builds a fresh container instead of keeping the caller's instance, so
 * later set and remove calls here act on this user's own container. GetName and IsAdmin read two
 * standard entries through the same lock, and GetName falls back to a translated placeholder when
 * the name is missing.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class User
    {
        #region member

        #region configuration - member

        private ConfigurationParameterAndValueContainer _configuration;
        /// <summary>
        /// This is the only lock used for _configuration, so any new member that touches the
        /// container must take it as well.
        /// </summary>
        private object _configurationLock;

        #endregion configuration


        #endregion member
        public User(Guid id, ConfigurationParameterAndValueContainer configurations = null)
        {
            this.ID = id;
            // A null argument gives an empty container. Otherwise a new container is constructed
            // from the supplied one rather than storing the reference.
            if (configurations == null)
                _configuration = new ConfigurationParameterAndValueContainer();
            else
                _configuration = new ConfigurationParameterAndValueContainer(configurations);
            _configurationLock = new object();
        }
        #region properties
        public Guid ID { get; set; }

        #endregion properties

        #region configuration - methods
        /// <summary>
        /// Get one configuration
        /// </summary>
        public ConfigurationParameterAndValue GetConfigurationValue(ConfigurationParameterBase parameterBase)
        {
            // The bool returned by TryGetValue is discarded, so the caller receives whatever value
            // the lookup writes out and cannot tell a missing entry apart by flag.
            ConfigurationParameterAndValue paramaterAndValue = null;
            lock (_configurationLock)
                _configuration.TryGetValue(parameterBase, out paramaterAndValue);
            return paramaterAndValue;
        }

        /// <summary>
        /// Get all the configuration
        /// </summary>
        /// <returns>Clone of all the configuration</returns>
        public IEnumerable<ConfigurationParameterBase> GetAllConfigurationParameters()
        {
            IEnumerable<ConfigurationParameterBase> ret = null;
            lock (_configurationLock)
            {
                // The sequence is obtained under the lock, but the caller enumerates it after the
                // lock has been released.
                ret = _configuration.GetAllConfigurationsParameter();
            }
            return ret;
        }

        /// <summary>
        /// Set one configuration key and value
        /// </summary>
        public void SetConfiguration(ConfigurationParameterAndValue paramAndvalue)
        {

            // Null is rejected before locking because the dictionary key is read from the argument
            // itself.
            if (paramAndvalue == null)
                throw new ArgumentNullException("paramAndvalue");

            lock (_configurationLock)
            {
                // The key is the value's own ConfigurationParameter, so setting the same parameter
                // twice replaces the earlier entry.
                _configuration[paramAndvalue.ConfigurationParameter] = paramAndvalue;
            }
        }

        /// <summary>
        /// Remove one configuration
        /// </summary>
        public void RemoveConfiguration(ConfigurationParameterBase parameter)
        {
            lock (_configurationLock)
            {
                _configuration.Remove(parameter);
            }
        }

        public string GetName()
        {
            // Builds the key for the standard name entry, typed as a string, on each call.
            StandardConfiguration conf = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            string ret;
            lock (_configurationLock)
            {
                ret = _configuration.GetConfigurationValue<string>(conf);
            }
            // A missing or empty name becomes the translation of Common_Msg_NotAvailable, with
            // "N/A" as its default text.
            if (string.IsNullOrEmpty(ret))
                ret = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
            return ret;
        }

        public bool IsAdmin()
        {
            bool ret = false;

            lock (_configurationLock)
            {
                // Reads the standard IsAdmin entry as a bool under the same lock used by the other
                // members.
                _configuration.TryGetConfigurationValue(StandardConfigurationEnum.IsAdmin, out ret);
            }

            return ret;
        }
        #endregion configuration - methods
    }
}
