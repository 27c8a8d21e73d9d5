/*
 * Holds the values chosen in the add-component wizard. The constructor rebuilds the parameter
 * groups from the mandatory configuration and writes the acquisition group's values into the
 * updated-value store. Wizard pages then feed edits through UpdateConfigurationProperty,
 * InsertValues and UpdateTagsValues. GetNewConfigurationConfiguratedProperties and GetDBSettings
 * read back from _configurationParametersGroups, which holds each group's listed parameters, and
 * from _updatedValues, which holds the written values, so they rely on the constructor having run.
 * Binding properties carry the wizard's file, database and remote-push choices, and
 * SortedConfigurationGroups orders group names for display through a private comparer.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class AddComponentDataSource : BaseConfigurationDataSource
    {
        public HashSet<string> RunningCompliances { get; set; } = new HashSet<string>();


        /// <summary>
        /// Each key of mandatoryConfiguration becomes one parameter group. The inherited groups are
        /// cleared first, so only the mandatory groups remain after construction.
        /// </summary>
        public AddComponentDataSource(Dictionary<string, ConfigurationParameterAndValueContainer> mandatoryConfiguration) : base()
        {
            _configurationParametersGroups.Clear();

            foreach (var configGroup in mandatoryConfiguration)
            {
                _configurationParametersGroups[configGroup.Key] = CreateClientConfigurationList(configGroup.Value, false);

                // Only the DataAcquisitionAndProcessing group is written into the updated values
                // here, so its values are stored before the user edits anything; the other groups
                // are only listed.
                if (configGroup.Key == "DataAcquisitionAndProcessing")
                {
                    var isSynchronised = false;

                    // IsSynchronised is stored first when the container has it. If the group's
                    // list also holds that parameter, the loop below writes it again from the
                    // list.
                    if (configGroup.Value.TryGetConfigurationValue(StandardConfigurationEnum.IsSynchronised, out isSynchronised))
                    {
                        UpdateConfigurationProperty(configGroup.Key,
                                                        new FENROBEXValue<bool>(isSynchronised, FENROBEXType.Bool),
                                                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IsSynchronised));
                    }

                    foreach (var p in _configurationParametersGroups[configGroup.Key])
                    {
                        UpdateConfigurationProperty(configGroup.Key, p.ConfigurationValue, p.ConfigurationParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Each read copies the group names and sorts the copy, so callers cannot reorder the
        /// groups. For example, {General, Tags, DataBase, Custom} comes out as DataBase, General,
        /// Custom, Tags.
        /// </summary>
        public IEnumerable<string> SortedConfigurationGroups
        {
            get
            {
                List<string> groups = new List<string>(_configurationParametersGroups.Keys);
                groups.Sort(new GroupsComparer());

                return groups;
            }
        }

        /// <summary>
        /// Starts from the updated values. When they lack the component connection string, it takes
        /// that parameter from the first group whose list holds it, so the string is returned even
        /// if it was never edited. Groups are visited in dictionary order and the search stops at
        /// the first match; when no group has it, the result is returned without it.
        /// </summary>
        internal ConfigurationParameterAndValueContainer GetNewConfigurationConfiguratedProperties()
        {
            var configurations = GetUpdatedConfigurationProperties();

            ConfigurationParameterBase compliance = new StandardConfiguration(StandardConfigurationEnum.ComponentConnectionString, FENROBEXType.STRING);

            string connectionStr;

            if(!configurations.TryGetConfigurationValue(new StandardConfiguration(StandardConfigurationEnum.ComponentConnectionString, FENROBEXType.STRING), out connectionStr))
            {
                ConfigurationParameterAndValue existing = null;

                foreach(var parameterGroup in _configurationParametersGroups)
                {
                    existing = parameterGroup.Value.Find((ClientConfigurationParameterAndValue p) => { return p.ConfigurationParameter.Equals(compliance); });

                    if(existing != null)
                    {
                        break;
                    }
                }

                if(existing != null)
                {
                    configurations.Add(existing);
                }
            }

            return configurations;
        }

        #region Overrided methods

        /// <summary>
        /// Edits in the Custom group are kept only for parameters found in TagMap, and others are
        /// dropped without reaching the base. Every other group goes to the base handling.
        /// </summary>
        public override void UpdateConfigurationProperty(string group, BaseValue value, ConfigurationParameterBase parametr)
        {
            if (group == "Custom")
            {
                if (TagMap.Contains(parametr))
                {
                    // Either NoValue of the parameter's type or the string value "NoValue" counts
                    // as cleared.
                    if (value.Equals(new NoValue(parametr.ParameterType)) || value.Equals(new FENROBEXValue<string>("NoValue", FENROBEXType.STRING)))
                    {
                        _updatedValues.Remove(parametr); //User removed tag values from configuration, we shodul remove the item from the list
                        return;
                    }
                    else
                    {
                        _updatedValues[parametr] = value;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                base.UpdateConfigurationProperty(@group, value, parametr);
            }
        }

        #endregion



        #region Bindings

        public Guid ComponentID { get; set; }

        public bool IsFileBasedDBTypeChoosen { get; set; }

        public FileBasedState FileBasedSelectMode { get; set; }

        public string FilePath { get; set; }

        public string CustomDirectory { get; set; }

        public bool SaveDBSettingsAsDefault { get; set; }
        /// <summary>
        /// Backing value for CreateRemoteComponet on the remote push page, which reads and writes
        /// it directly.
        /// </summary>
        public bool CreateRemoteComponent { get; set; }
        public Guid RemoteServerToPushID { get; set; }
        /// <summary>
        /// Set together with RemoteServerToPushID whenever the push page selects a non-null server.
        /// </summary>
        public ServerCompositeKey RemoteServerPushKey { get; set; }
        public Guid RemoteComponentToPushID { get; set; }

        #endregion


        /// <summary>
        /// Returns a new, unfilled DBSettings unless a database type is found. The type is looked
        /// up first among the updated values and then as the current value in the database group's
        /// list. Only when a type is found are user name, password, server URL and Windows
        /// authentication copied, each one only if it was updated.
        /// </summary>
        public DBSettings GetDBSettings()
        {
            DBSettings settings = new DBSettings();

            BaseValue dbBaseValue;

            var sconfigTypeDB = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseType);

            if (_updatedValues.TryGetValue(sconfigTypeDB, out dbBaseValue) || GetCurrentDefaultDBType(out dbBaseValue))
            {
                var dBValue = dbBaseValue as FENROBEXValue<string>;
                settings.DBType = dBValue.Value;

                #region Retrive ServerURL, UserName and password
                
                BaseValue value;
                var configUserName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME);

                // A missing entry, or one of another value type, leaves that settings field
                // untouched.
                if (_updatedValues.TryGetValue(configUserName, out value))
                {
                    dBValue = value as FENROBEXValue<string>;

                    if (dBValue != null)
                        settings.UserName = dBValue.Value;
                }

                var configPassword = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PASSWORD);

                if (_updatedValues.TryGetValue(configPassword, out value))
                {
                    dBValue = value as FENROBEXValue<string>;

                    if (dBValue != null)
                        settings.Password = dBValue.Value;
                }

                var configDBServerURL = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DatabaseUrl);

                if (_updatedValues.TryGetValue(configDBServerURL, out value))
                {
                    dBValue = value as FENROBEXValue<string>;
                    if (dBValue != null)
                        settings.ServerDBURL = dBValue.Value;
                }

                var configUserWindowsAuth = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UseWindowsAuthentication);

                if (_updatedValues.TryGetValue(configUserWindowsAuth, out value))
                {
                    var boolValue = value as FENROBEXValue<bool>;

                    if (boolValue != null)
                        settings.UseWindowsAuth = boolValue.Value;
                }

                #endregion

            }

            return settings;

        }


        /// <summary>
        /// Scans the database group for the first StandardConfiguration whose enum is DataBaseType
        /// and hands back its current value. It returns false and null when the group or the
        /// parameter is absent, and GetDBSettings then returns unfilled settings.
        /// </summary>
        private bool GetCurrentDefaultDBType(out BaseValue dbTypeValue)
        {
            var found = false;
            dbTypeValue = null;

            List<ClientConfigurationParameterAndValue> dbConfigurations;
            if (_configurationParametersGroups.TryGetValue(DATABASE_GROUP, out dbConfigurations))
            {
                foreach(var prm in dbConfigurations)
                {
                    var stConfig = prm.ConfigurationParameter as StandardConfiguration;
                    if(stConfig != null &&  stConfig.ParameterEnum == StandardConfigurationEnum.DataBaseType)
                    {
                        dbTypeValue = prm.ConfigurationValue;
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Adds item to an existing group only when no parameter there already Equals it, so
        /// repeated calls add no duplicates. An unknown group is ignored, not created. Exceptions
        /// are logged and not rethrown.
        /// </summary>
        internal void InsertValues(string group, IClientConfigurationParameterAndValue item)
        {
            try
            {
                List<ClientConfigurationParameterAndValue> configurations;
                if (_configurationParametersGroups.TryGetValue(group, out configurations))
                {
                    var existing = configurations.Find((ClientConfigurationParameterAndValue p) => { return p.ConfigurationParameter.Equals(item.ConfigurationParameter); });

                    if (existing == null)
                    {
                        configurations.Add(item as ClientConfigurationParameterAndValue);
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Copies tag's detail values onto every entry in the Tags group that Equals tag and has
        /// details, not just the first. A missing Tags group does nothing, and exceptions are
        /// logged.
        /// </summary>
        internal void UpdateTagsValues(FENROBEX.Data.Configurations.ConfigurationParameterBase tag)
        {
            try
            {
                List<ClientConfigurationParameterAndValue> configurations;

                if (_configurationParametersGroups.TryGetValue("Tags", out configurations))
                {
                    foreach (var p in configurations)
                    {
                        if (p.ConfigurationParameter.Equals(tag) && p.ConfigurationParameter.Details != null)
                        {
                            p.ConfigurationParameter.Details.Values = tag.Details.Values;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Puts DataAcquisitionAndProcessing, DataBase and General first, in that order. Every
        /// other name gets -1 as a marker and sorts after them by string comparison.
        /// </summary>
        private class GroupsComparer : IComparer<string>
        {
            private Dictionary<string, int> _orderDictionary;

            public GroupsComparer()
            {
                _orderDictionary = new Dictionary<string, int>();

                _orderDictionary["DataAcquisitionAndProcessing"] = 0;
                _orderDictionary["DataBase"] = 1;
                _orderDictionary["General"] = 2;
            }


            /// <summary>
            /// For example, Compare("Tags", "DataBase") gives xIndex -1 and yIndex 1 and returns 1,
            /// so Tags sorts after DataBase. Compare("Custom", "Tags") has both at -1 and falls
            /// back to string order.
            /// </summary>
            public int Compare(string x, string y)
            {
                int xIndex;
                if (!_orderDictionary.TryGetValue(x, out xIndex))
                {
                    xIndex = -1;
                }

                int yIndex;
                if (!_orderDictionary.TryGetValue(y, out yIndex))
                {
                    yIndex = -1;
                }

                if (xIndex < 0 && yIndex < 0)
                {
                    return x.CompareTo(y);
                }

                if (xIndex >= 0 && yIndex >= 0)
                {
                    return xIndex.CompareTo(yIndex);
                }

                if (xIndex >= 0 && yIndex < 0)
                {
                    return -1;
                }

                if (xIndex < 0 && yIndex >= 0)
                {
                    return 1;
                }

                return 0;
            }
        }

    }
}
