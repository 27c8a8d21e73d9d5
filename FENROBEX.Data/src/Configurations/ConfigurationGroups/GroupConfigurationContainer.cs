using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Configurations.ConfigurationGroups
{
    /// <summary>
    /// Holds groups, each group has a collection of <see cref="ConfigurationOfUnit"/>
    /// </summary>
    public class GroupConfigurationContainer
    {
        #region Fields 

        /// <summary>
        /// Holds group name (key) and the configurations that live inside (the group).
        /// </summary>
        private Dictionary<string, HashSet<ConfigurationOfUnit>> _groupsCollection;

        /// <summary>
        /// Contained all Configuration that replay false to IsWriteable.
        /// Use for constant time look up
        /// </summary>
        private HashSet<ConfigurationParameterBase> _notEditableConfiguration;

        #endregion

        #region Constructors

        public GroupConfigurationContainer()
        {
            _groupsCollection = new Dictionary<string, HashSet<ConfigurationOfUnit>>();
            _notEditableConfiguration = new HashSet<ConfigurationParameterBase>();
        }

        #endregion

        #region Write Members

        /// <summary>
        /// Adds a single Configuration to a groups.
        /// </summary>
        /// <param name="group">The group the configuration is added to.</param>
        /// <param name="configuration">What to add to the group.</param>
        public void AddConfiguration(string group, ConfigurationOfUnit configuration)
        {
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            // A missing group is created on first use.
            if (!_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                parameterCollection = new HashSet<ConfigurationOfUnit>();
                _groupsCollection.Add(group, parameterCollection);
            }
            if (!configuration.IsWriteable)
            {
                // This set is never cleared, so a parameter stays read-only here even after its
                // unit is replaced.
                _notEditableConfiguration.Add(configuration.configurationAndValue.ConfigurationParameter);
            }
            // Units that are equal by ConfigurationOfUnit.Equals are stored only once per group.
            parameterCollection.Add(configuration);
        }

        /// <summary>
        /// Add a set of configurations to a group.
        /// </summary>
        /// <param name="group">The group the configurations are added to.</param>
        /// <param name="configurations">The configurations to add to the group.</param>
        public void AddConfigurations(string group, HashSet<ConfigurationOfUnit> configurations)
        {
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if (!_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                parameterCollection = new HashSet<ConfigurationOfUnit>();
                _groupsCollection.Add(group, parameterCollection);
            }
            foreach (ConfigurationOfUnit configOfUnit in configurations)
            {
                if (!configOfUnit.IsWriteable)
                {
                    _notEditableConfiguration.Add(configOfUnit.configurationAndValue.ConfigurationParameter);
                }
            }
            // Merges into the existing group instead of replacing it.
            parameterCollection.AddRange(configurations);
        }

        #endregion

        #region Read Members

        /// <summary>
        /// Gets the Configuration from a group.
        /// </summary>
        /// <param name="group">Desired group.</param>
        /// <returns>All of the desired group.</returns>
        public ConfigurationParameterAndValueContainer GetConfigurationFromGroup(string group)
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if(_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    configurations.Add(parameter.configurationAndValue);
                    if (!parameter.IsWriteable)
                    {
                        // This changes the status on the stored object, which is also the instance
                        // returned to the caller.
                        parameter.configurationAndValue.Status = PQZStatus.READ_ONLY;
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Gets the Configuration from a group without Headers
        /// </summary>
        /// <param name="group">Desired group.</param>
        /// <returns>All of the desired group.</returns>
        public ConfigurationParameterAndValueContainer GetCommonConfigurationFromGroup(string group)
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if (_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    // Only units with no header are returned; headed units are reached through
                    // GetConfigurationsOfUnitByGroupAndHeader.
                    if (string.IsNullOrEmpty(parameter.Header))
                    {
                        configurations.Add(parameter.configurationAndValue);
                        if (!parameter.IsWriteable)
                        {
                            parameter.configurationAndValue.Status = PQZStatus.READ_ONLY;
                        }
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Gets the header of the configurations
        /// </summary>
        /// <param name="group">Desired group.</param>
        /// <returns>All of the desired group.</returns>
        public HashSet<String> GetHeadersFromGroup(string group)
        {
            HashSet<String> headers = new HashSet<string>();
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if (_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    if (!string.IsNullOrEmpty(parameter.Header))
                    {
                        headers.Add(parameter.Header);
                    }
                }
            }
            return headers;
        }

        /// <summary>
        /// Gets the Configurations according to the desired group and header.
        /// </summary>
        /// <param name="group">Desired group.</param>
        /// <param name="header">Desired header.</param>
        /// <returns>All of the configurations with the desired header.</returns>
        public List<ConfigurationOfUnit> GetConfigurationsOfUnitByGroupAndHeader(string group, string header)
        {
            List<ConfigurationOfUnit> configurations = new List<ConfigurationOfUnit>();
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if (_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    // Plain string equality, so a null header matches only units whose header is
                    // null, not those whose header is empty.
                    if(parameter.Header == header)
                    {
                        configurations.Add(parameter);
                    }     
                }
            }
            return configurations;
        }

        /// <summary>
        /// Gets the Configurations for a specific group name
        /// </summary>
        /// <param name="group">Desired group name.</param>
        /// <returns>the group's configurations that included not hidden configurations</returns>
        public HashSet<ConfigurationOfUnit> GetConfigurationsOfUnitByGroup(string group)
        {
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if (_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                // The live set is returned, so callers that modify it change this container; an
                // unknown group gets a new empty set.
                return parameterCollection;
            }
            return new HashSet<ConfigurationOfUnit>();
        }

        /// <summary>
        /// Gets a specific set of Configurations from a group.
        /// </summary>
        /// <param name="group">Desired group</param>
        /// <returns>Configurations that are mandatory on the unit creation.</returns>
        public ConfigurationParameterAndValueContainer GetMandatoryOnCreationConfigurationFromGroup(string group)
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if (_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    if (parameter.IsMandatoryOnCreations)
                    {
                        configurations.Add(parameter.configurationAndValue);
                    }
                    // The read-only status is set on every unit in the group, including those not
                    // returned.
                    if (!parameter.IsWriteable)
                    {
                        parameter.configurationAndValue.Status = PQZStatus.READ_ONLY;
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Gets the Configuration from a group that are editable.
        /// </summary>
        /// <param name="group">Desired group.</param>
        /// <returns>Configurations that are editable in the desired group.</returns>
        public ConfigurationParameterAndValueContainer GetEditableConfigurationFromGroup(string group)
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            HashSet<ConfigurationOfUnit> parameterCollection = null;
            if (_groupsCollection.TryGetValue(group, out parameterCollection))
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    // Non-writeable units are left out and their status is not changed.
                    if (parameter.IsWriteable)
                    {
                        configurations.Add(parameter.configurationAndValue);
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Get all of the configurations from all of the groups.
        /// </summary>
        /// <returns>All configurations from all of the groups.</returns>
        public ConfigurationParameterAndValueContainer GetAllConfigurations()
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            foreach (HashSet<ConfigurationOfUnit> parameterCollection in _groupsCollection.Values)
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    // Each value is copied before the status is set, so unlike the other getters
                    // this one leaves stored values untouched.
                    ConfigurationParameterAndValue config = new ConfigurationParameterAndValue(parameter.configurationAndValue);
                    configurations.Add(config);
                    if (!parameter.IsWriteable)
                    {
                        config.Status = PQZStatus.READ_ONLY;
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Gets all configurations from groups that are mandatory on creations.
        /// </summary>
        /// <returns>All configurations from all the groups objects.</returns>
        public ConfigurationParameterAndValueContainer GetAllMandatoryOnCreationConfigurations()
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            foreach (HashSet<ConfigurationOfUnit> parameterCollection in _groupsCollection.Values)
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection)
                {
                    if (parameter.IsMandatoryOnCreations)
                    {
                        configurations.Add(parameter.configurationAndValue);
                    }
                    if (!parameter.IsWriteable)
                    {
                        parameter.configurationAndValue.Status = PQZStatus.READ_ONLY;
                    }
                }
            }
            return configurations;
        }

        /// <summary>
        /// Gets the names of all groups.
        /// </summary>
        /// <returns>All groups names.</returns>
        public List<string> GetGroups()
        {
            // A snapshot of the group names; groups added later do not appear in it.
            return _groupsCollection.Keys.ToList();
        }

        /// <summary>
        /// Gets the names of groups that contain mandatory on creation configurations.
        /// </summary>
        /// <returns>Groups that contain mandatory on creation configurations.</returns>
        public List<string> GetMandatoryOnCreationGroups()
        {
            List<string> groups = new List<string>();
            foreach (KeyValuePair<string, HashSet<ConfigurationOfUnit>> parameterCollection in _groupsCollection)
            {
                foreach (ConfigurationOfUnit parameter in parameterCollection.Value)
                {
                    if (parameter.IsMandatoryOnCreations)
                    {
                        groups.Add(parameterCollection.Key);
                        // A group is listed once, at its first mandatory unit.
                        break;
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Indicates if the configuration is not editable.
        /// </summary>
        /// <param name="config">Desired configuration.</param>
        /// <returns>True if the configuration is not editable</returns>
        public bool IsNotConfigurationEditable(ConfigurationParameterBase config)
        {
            return _notEditableConfiguration.Contains(config);
        }
        
        #endregion Read Members

        #region UpdateMethods
        public void UpdateGroupConfigurations(string groupName, Dictionary<ConfigurationParameterBase, BaseValue> configurationsValues)
        {
            HashSet<ConfigurationOfUnit> parameterCollection;
            if (_groupsCollection.TryGetValue(groupName, out parameterCollection))
            {
                foreach (ConfigurationOfUnit configOfUnit in parameterCollection)
                {
                    BaseValue value;
                    if(configurationsValues.TryGetValue(configOfUnit.configurationAndValue.ConfigurationParameter, out value))
                    {
                        // The unit gets a new parameter-and-value object rather than having its
                        // value changed in place, so values handed out earlier keep their old
                        // contents; parameters missing from the map are left as they are.
                        configOfUnit.configurationAndValue = new ConfigurationParameterAndValue(configOfUnit.configurationAndValue.ConfigurationParameter, value);
                    }
                }
            }
        }

        public HashSet<ConfigurationOfUnit> GetAllUnitConfigurations()
        {
            // Units equal across groups appear only once in the result.
            HashSet<ConfigurationOfUnit> result = new HashSet<ConfigurationOfUnit>();
            foreach (KeyValuePair<string, HashSet<ConfigurationOfUnit>> parameterCollection in _groupsCollection)
            {
                result.AddRange(parameterCollection.Value);
            }
            return result;
        }

        public ConfigurationParameterAndValue GetConfigurationValue(ConfigurationParameterBase conifg)
        {
            // Returns the first match in dictionary enumeration order, or null when no group holds
            // the parameter.
            foreach(HashSet<ConfigurationOfUnit> unitConfigs in this._groupsCollection.Values)
            {
                foreach (ConfigurationOfUnit configOfUnit in unitConfigs)
                {
                    if(configOfUnit.configurationAndValue.ConfigurationParameter.Equals(conifg))
                    {
                        return configOfUnit.configurationAndValue;
                    }
                }
            }
            return null;
        }
        #endregion UpdateMethods
    }
}
