/*
 * Holds one component's configuration parameters grouped by name, records the values the user
 * edits, and tracks which parameters are tagged or invalid. Group lists live in a protected
 * dictionary keyed by group name. GetConfigurationPropertiesByGroup returns a copy of a group's
 * list and sorts the DataBase group so that credentials and the database name come last.
 * UpdateConfigurationProperty writes a new value into each matching entry and into a pending-edits
 * map. GetUpdatedConfigurationProperties packs that map into a container, and ClearUpdateValues
 * empties it. Adding or removing an invalid parameter raises ConfigurationChanged, so listeners
 * can re-read IsDataSourceValid and GetInvalidMessage.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class BaseConfigurationDataSource : IConfigurationDataSource
    {
        /// <summary>
        /// GetConfigurationPropertiesByGroup compares a group name to this value with an exact,
        /// case-sensitive == before it applies DBGroupComprarer ordering.
        /// </summary>
        internal const string DATABASE_GROUP = "DataBase";

        /// <summary>
        /// Maps a group name to its live entries. The entries are mutable and are changed in place
        /// by UpdateConfigurationProperty and SetTags.
        /// </summary>
        protected Dictionary<string, List<ClientConfigurationParameterAndValue>> _configurationParametersGroups;

        /// <summary>
        /// Holds pending edits keyed by parameter. A later update of the same parameter overwrites
        /// the earlier one, so only the last value per parameter is kept. A non-empty map makes
        /// IsDataSourceChanged true.
        /// </summary>
        protected Dictionary<ConfigurationParameterBase, BaseValue> _updatedValues;

        public BaseConfigurationDataSource()
        {
            _configurationParametersGroups = new Dictionary<string, List<ClientConfigurationParameterAndValue>>();

            _updatedValues = new Dictionary<ConfigurationParameterBase, BaseValue>();

            // Both sets start empty, so a new source reports IsDataSourceValid true and tags no
            // entry.
            TagMap = new HashSet<ConfigurationParameterBase>();

            InvalidParameterMap = new HashSet<ConfigurationParameterBase>();
        }

        protected HashSet<ConfigurationParameterBase> TagMap { get; set; }

        /// <summary>
        /// Returns false and sets bv to its default when the parameter has had no edit since the
        /// last ClearUpdateValues.
        /// </summary>
        public bool GetUpdatedValue(ConfigurationParameterBase conf, out BaseValue bv)
        {
            return _updatedValues.TryGetValue(conf, out bv);
        }

        protected HashSet<ConfigurationParameterBase> InvalidParameterMap { get; set; }

        /// <summary>
        /// Replaces the tag set, then walks every entry of every group and sets SignAsTag to true
        /// exactly when the entry's parameter is in the set. With a null argument the set is only
        /// cleared, so every entry loses its tag.
        /// </summary>
        public void SetTags(IEnumerable<ConfigurationParameterBase> newTagsMap)
        {
            if (TagMap != null)
            {
                TagMap.Clear();

                if (newTagsMap != null)
                {
                    TagMap = new HashSet<ConfigurationParameterBase>(newTagsMap);
                }
            }

            if (TagMap != null)
            {
                foreach (List<ClientConfigurationParameterAndValue> items in this._configurationParametersGroups.Values)
                {
                    foreach (ClientConfigurationParameterAndValue c in items)
                    {
                        c.SignAsTag = this.TagMap.Contains(c.ConfigurationParameter);
                    }
                }
            }
        }

        public bool IsDataSourceValid
        {
            get
            {
                return this.InvalidParameterMap.Count == 0;
            }
        }

        /// <summary>
        /// Returns a new list, so adding or removing items does not touch the stored group, but the
        /// entry objects are shared with it. An unknown group yields an empty list.
        /// </summary>
        public virtual IEnumerable<IClientConfigurationParameterAndValue> GetConfigurationPropertiesByGroup(string group)
        {
            var configuration = new List<IClientConfigurationParameterAndValue>();
            if (_configurationParametersGroups.ContainsKey(group))
            {
                configuration.AddRange(_configurationParametersGroups[group]);
            }

            if (group == DATABASE_GROUP)
            {
                // List.Sort is not stable, so parameters that the comparer ranks equal may change
                // their relative order.
                var configurationSorted = new List<IClientConfigurationParameterAndValue>(configuration);
                configurationSorted.Sort(new DBGroupComprarer());

                return configurationSorted;
            }
            return configuration;
        }

        /// <summary>
        /// Sets the value on every entry in the group whose parameter Equals parametr. It then
        /// records the pending edit even when the group or the parameter was not found. This method
        /// raises no event; FireDataSouceChanged does that.
        /// </summary>
        public virtual void UpdateConfigurationProperty(string group, BaseValue value, ConfigurationParameterBase parametr)
        {
            List<ClientConfigurationParameterAndValue> configurations;
            if (_configurationParametersGroups.TryGetValue(group, out configurations))
            {
                foreach (var conf in configurations)
                {
                    if (conf.ConfigurationParameter.Equals(parametr))
                    {
                        conf.UpdateValue(value);
                    }
                }
            }
            _updatedValues[parametr] = value;
        }

        public void FireDataSouceChanged()
        {
            // The null check prevents a NullReferenceException when no handler is attached.
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Becomes true after any UpdateConfigurationProperty call since the last
        /// ClearUpdateValues, even one that wrote the value the parameter already had.
        /// </summary>
        public virtual bool IsDataSourceChanged
        {
            get
            {
                return _updatedValues.Count > 0;
            }
        }

        public virtual void ClearUpdateValues()
        {
            _updatedValues.Clear();
        }

        public event EventHandler<EventArgs> ConfigurationChanged;

        /// <summary>
        /// Copies every pending edit into a fresh container in dictionary enumeration order. The
        /// pending map is left intact, so IsDataSourceChanged stays true until ClearUpdateValues
        /// runs.
        /// </summary>
        public FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer GetUpdatedConfigurationProperties()
        {
            var container = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();
            foreach (KeyValuePair<ConfigurationParameterBase, BaseValue> valuePair in _updatedValues)
            {
                container.Add(valuePair.Key, valuePair.Value);
            }
            return container;
        }

        protected void RaiseDataChangeEvent()
        {
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wraps each parameter/value pair in a client entry. The third constructor argument is the
        /// inverse of signAsReadonly, so the default false passes true. The second argument is
        /// always false.
        /// </summary>
        public static List<ClientConfigurationParameterAndValue> CreateClientConfigurationList(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer configurations, bool signAsReadonly = false)
        {
            var configurationCollection = new List<ClientConfigurationParameterAndValue>();
            foreach (FENROBEX.Data.Configurations.ConfigurationParameterAndValue configuration in configurations as IEnumerable<FENROBEX.Data.Configurations.ConfigurationParameterAndValue>)
            {
                configurationCollection.Add(new ClientConfigurationParameterAndValue(configuration, false, !signAsReadonly));
            }

            return configurationCollection;
        }

        /// <summary>
        /// These are the three parameters DBGroupComprarer recognises. They are resolved once, when
        /// the class is first used.
        /// </summary>
        private static readonly FENROBEX.Data.Configurations.StandardConfiguration _dbUserNameParameter = StandardConfigurationEnum.FirebirdUser.GetConfiguration();

        private static readonly FENROBEX.Data.Configurations.StandardConfiguration _dbUserPasswordParameter = StandardConfigurationEnum.FirebirdUserPassword.GetConfiguration();

        private static readonly FENROBEX.Data.Configurations.StandardConfiguration _dbTYpe = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ServerDbName) as FENROBEX.Data.Configurations.StandardConfiguration;

        /// <summary>
        /// Orders the DataBase group as: other parameters first, then the user name, then the
        /// password, then the database name. Example: [database name, password, X, user name] sorts
        /// to [X, user name, password, database name].
        /// </summary>
        internal class DBGroupComprarer : IComparer<IClientConfigurationParameterAndValue>
        {
            #region IComparer<IClientConfigurationParameterAndValue> Members

            public int Compare(IClientConfigurationParameterAndValue x, IClientConfigurationParameterAndValue y)
            {
                // An item compared with itself must return 0. Without this check, the
                // database-name entry would compare greater than itself.
                if (x == y)
                {
                    return 0;
                }

                if (x.ConfigurationParameter.Equals(_dbTYpe))
                {
                    //DataBase Name go last
                    return 1;
                }

                if (y.ConfigurationParameter.Equals(_dbTYpe))
                {
                    //DataBase Name go last
                    return -1;
                }
               
                if (x.ConfigurationParameter.Equals(_dbUserNameParameter) && y.ConfigurationParameter.Equals(_dbUserPasswordParameter))
                {
                    //User Name before password
                    return -1;
                }

                if (x.ConfigurationParameter.Equals(_dbUserPasswordParameter) && y.ConfigurationParameter.Equals(_dbUserNameParameter))
                {
                    //User Name go first
                    return 1;
                }

                // At this point only one side is a credential, so the credential sorts after the
                // other parameter.
                if (x.ConfigurationParameter.Equals(_dbUserNameParameter) || x.ConfigurationParameter.Equals(_dbUserPasswordParameter))
                {
                    return 1;
                }

                if (y.ConfigurationParameter.Equals(_dbUserNameParameter) || y.ConfigurationParameter.Equals(_dbUserPasswordParameter))
                {
                    return -1;
                }

                // Two ordinary parameters are ranked equal.
                return 0;
            }
            #endregion
        }

        /// <summary>
        /// Raises ConfigurationChanged only when the parameter is newly added, so reporting the
        /// same invalid parameter again sends no second notification.
        /// </summary>
        public void AddInvalidParameter(ConfigurationParameterBase configurationParameterBase)
        {
            if (!InvalidParameterMap.Contains(configurationParameterBase))
            {
                InvalidParameterMap.Add(configurationParameterBase);
                this.RaiseDataChangeEvent();
            }
        }

        /// <summary>
        /// Raises ConfigurationChanged on every call, even when the parameter was not in the set.
        /// </summary>
        public void RemoveInvalidParameter(ConfigurationParameterBase configurationParameterBase)
        {
            InvalidParameterMap.Remove(configurationParameterBase);
            this.RaiseDataChangeEvent();
        }

        public ServerCompositeKey ServerKey { get; set; }

        public bool HasInvalidValues
        {
            get
            {
                return this.InvalidParameterMap.Count > 0;
            }
        }

        public IEnumerable<Guid> GetSelectedComponents()
        {
            return new List<Guid>();
        }

        private string _deviceType;

        /// <summary>
        /// Returns null until SetDeviceType is called.
        /// </summary>
        public virtual string GetDeviceType()
        {
            return this._deviceType;
        }

        public void SetDeviceType(string type)
        {
            this._deviceType = type;
        }

        public void RemoveUpdatedConfigurations(ConfigurationParameterBase configurationParameterBase)
        {
        }

        /// <summary>
        /// Builds a translated heading followed by each invalid parameter's translated name,
        /// written as " name ;" in set enumeration order. The heading plus space makes the length
        /// at least one, so the last character is always dropped. That is the final ";" when
        /// something is invalid, or the trailing space when nothing is. Example with A and B: the
        /// heading, two spaces, "A ; B" and one trailing space.
        /// </summary>
        public string GetInvalidMessage()
        {
            var str = new StringBuilder();

            str.Append(TranslationManager.Instance.TranslateOrSetDefault("Setup_ComponentWorkspace_ErrorMessageInvalidConfigurationsMessage", "There are configurations with invalid values:"));
            str.Append(" ");

            foreach (var item in InvalidParameterMap)
            {
                str.Append(" ");
                str.Append(Common.Translate(item as FENROBEX.Data.Configurations.ConfigurationParameterBase));
                str.Append(" ");
                str.Append(";");
            }

            if (str.Length > 0)
            {
                str.Remove(str.Length - 1, 1);
            }

            return str.ToString();
        }
    }
}
