/*
 * Holds a group's ID and its configuration entries in a parameter-keyed container guarded by one
 * lock object. The setters add, replace or remove entries, and the group name and admin flag are
 * read from the same container.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data
{
    public  class Group
    {
        /// <summary>
        /// A supplied container is not kept itself; a new container is built from it, and null
        /// starts an empty one.
        /// </summary>
        public Group(Guid id, ConfigurationParameterAndValueContainer configurations = null)
        {
            this.ID = id;
            if (configurations == null)
            {
                this._configuration = new ConfigurationParameterAndValueContainer();
            }
            else
            {
                this._configuration = new ConfigurationParameterAndValueContainer(configurations);
            }
            this._configurationLock = new object();
        }

        public Guid ID { get; set; }

        /// <summary>
        /// Returns the stored entry, or null when the parameter is absent.
        /// </summary>
        public ConfigurationParameterAndValue GetConfigurationValue(ConfigurationParameterBase parameterBase)
        {
            ConfigurationParameterAndValue conf = null;
            lock(this._configurationLock)
            {
                this._configuration.TryGetValue(parameterBase, out conf); 
            }
            return conf;
        }
        public IEnumerable<ConfigurationParameterBase> GetAllConfigurationParameters()
        {
            IEnumerable<ConfigurationParameterBase> allparameters;
            lock (this._configurationLock)
            {
                allparameters = this._configuration.GetAllConfigurationsParameter();
            }
            return allparameters;
        }
        /// <summary>
        /// Keyed by the entry's own ConfigurationParameter, so an entry for a parameter already
        /// present replaces it.
        /// </summary>
        public void SetConfiguration(ConfigurationParameterAndValue paramAndvalue)
        {
            if (paramAndvalue == null)
            {
                throw new ArgumentNullException("paramAndvalue");
            }
            lock (this._configurationLock)
            {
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
        /// Reads STD_GROUP_NAME as a string. When it is missing or empty, returns the translated
        /// Common_Msg_NotAvailable text, with "N/A" as its default.
        /// </summary>
        public String GetName()
        {
            StandardConfiguration conf = new StandardConfiguration(StandardConfigurationEnum.STD_GROUP_NAME, FENROBEXType.STRING);
            String name;
            lock (this._configurationLock)
            {
                name = this._configuration.GetConfigurationValue<String>(conf);
            }
            if (String.IsNullOrEmpty(name))
            {
                name = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
            }
            return name;
        }
        /// <summary>
        /// The result comes from the container's Boolean lookup of IsAdmin; the lookup's success
        /// flag is ignored.
        /// </summary>
        public Boolean IsAdmin()
        {
            Boolean isAdmin = false;
            lock (this._configurationLock)
            {
                // parameter can be null:
                this._configuration.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.IsAdmin, out isAdmin);
            }
            return isAdmin;
            
            
        }


        /// <summary>
        /// Every access in this class happens inside a lock on _configurationLock.
        /// </summary>
        private ConfigurationParameterAndValueContainer _configuration;
        private Object _configurationLock;
    }
}
