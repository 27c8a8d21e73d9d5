/*
 * Holds the editable state of one user group on a server and turns edits into a container of
 * configuration changes to save. AssignData takes the group's loaded configuration container and
 * caches the name and priority from it. Property setters and the member add and remove methods
 * then edit local copies and raise the inherited change flags. GetConfigurationsToUpdate compares
 * those copies with the container, writes some of them back into it, and returns a fresh container
 * holding the name, priority, member list and permission XML that need saving. IsDataSourceChanged
 * gates saving on those flags and on a name-validity flag that the general-settings view model
 * clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class GroupDataSource : UserGroupDataSourceBase
    {
        /// <summary>
        /// Initialised to empty so GroupName is not null before AssignData runs; AssignData
        /// replaces it with whatever the container holds for the name.
        /// </summary>
        private string _groupName = string.Empty;
        /// <summary>
        /// Stays null until GroupUsersIDs is first read. While it is null, AddGroupUser and
        /// RemoveGroupUser do nothing and GetConfigurationsToUpdate sends no member list.
        /// </summary>
        private List<Guid> _groupUsersIDs;
        private int _groupPriority;

        public Guid GroupID { get; set; }

        public string GroupName
        {
            get { return _groupName; }
            // Any assignment, even of the same value, marks the general settings changed and
            // resets the name to valid. The workspace view model calls this setter only after its
            // own validation has passed.
            set
            {
                _groupName = value;
                _isGeneralConfigChanged = true;
                IsGroupNameValid = true;
            }
        }

        public int UserPriority
        {
            get { return _groupPriority; }
            // Every assignment marks the general settings changed; whether the value is actually
            // sent is decided later by comparing it with the container.
            set
            {
                _groupPriority = value;
                _isGeneralConfigChanged = true;
            }
        }

        public AuthenticationProviderType AuthenticationProvider
        {
            get
            {
                // Reads the provider from the container on every access, so the value follows
                // whatever container AssignData last supplied.
                string strAuthProvider = _configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.AuthenticationProvider);
                AuthenticationProviderType authProvider = AuthenticationProviderType.NoValid;
                Enum.TryParse(strAuthProvider, out authProvider);
                return authProvider;
            }
        }

        public bool IsGroupNameValid { get; set; }

        public override bool IsDataSourceChanged
        {
            // Reports a change only when permissions or general settings were edited and the name
            // is valid, and then defers to the inherited validity flag. For example, renaming to
            // an invalid name leaves IsGroupNameValid false, so this stays false even if the
            // priority was also changed.
            get
            {
                if (_isPermissionsChanged || _isGeneralConfigChanged)
                {
                    if (IsGroupNameValid)
                    {
                        return _isValid;
                    }
                }
                return false;
            }
        }

        public List<Guid> GroupUsersIDs
        {
            get
            {
                // Built once from the container's group-member list; later edits go to this cached
                // list, not to the container.
                if (_groupUsersIDs == null)
                {
                    _groupUsersIDs = GetGroupUsersIDs();
                }
                return _groupUsersIDs;
            }
        }

        public GroupDataSource(ServerCompositeKey serverKey, Guid groupID)
            : base(serverKey)
        {
            GroupID = groupID;
            // A new data source starts with a valid name, so IsDataSourceChanged depends only on
            // the change flags until a name is rejected.
            IsGroupNameValid = true;
        }

        /// <summary>
        /// Copies the container's external-user name list into a new list; a missing entry gives an
        /// empty list, so callers can iterate without a null check.
        /// </summary>
        public List<string> GetGroupExternalPQSCADAUsers()
        {
            List<string> exPQSCADAUsers = new List<string>();
            ListValuesContainer<string> externalUsers = _configurationParameterAndValueContainer.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.LdapConfigPQSCADAUsers);
            if (externalUsers != null)
            {
                foreach (string name in externalUsers)
                {
                    exPQSCADAUsers.Add(name);
                }
            }
            return exPQSCADAUsers;
        }

        /// <summary>
        /// Replaces the stored name in both the container and the local copy without going through
        /// the GroupName setter, so no change flag is raised. Removing first leaves a single name
        /// entry in the container. Because the container and _groupName then agree,
        /// GetConfigurationsToUpdate will not resend the name.
        /// </summary>
        public void DataRefreshedSetGroupName(string groupName)
        {
            ConfigurationParameterBase groupNamePBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_GROUP_NAME);
            _configurationParameterAndValueContainer.Remove(groupNamePBase);
            _configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.STD_GROUP_NAME, groupName);
            _groupName = groupName;
        }

        public void AddGroupUser(Guid userIDToAdd)
        {
            // Empty IDs are ignored, as are calls made before GroupUsersIDs was read. Duplicates
            // are not checked, so adding an ID twice stores it twice.
            if (_groupUsersIDs != null && userIDToAdd != Guid.Empty)
            {
                _groupUsersIDs.Add(userIDToAdd);
                _isGeneralConfigChanged = true;
            }
        }

        public void RemoveGroupUser(Guid userIDToRemove)
        {
            if (_groupUsersIDs != null && userIDToRemove != Guid.Empty)
            {
                // List.Remove drops only the first matching entry and does nothing if the ID is
                // absent, but the change flag is set either way.
                _groupUsersIDs.Remove(userIDToRemove);
                _isGeneralConfigChanged = true;
            }
        }

        private List<Guid> GetGroupUsersIDs()
        {
            List<Guid> usersIDs = new List<Guid>();
            ListValuesContainer<string> usersIDsStrings = _configurationParameterAndValueContainer.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.LdapGroupUsers);
            if (usersIDsStrings != null)
            {
                foreach (string idString in usersIDsStrings)
                {
                    // Guid.Parse throws on any entry that is not a GUID string, and that exception
                    // reaches the first reader of GroupUsersIDs.
                    usersIDs.Add(Guid.Parse(idString));
                }
            }
            return usersIDs;
        }

        public override void AssignData(ConfigurationParameterAndValueContainer configurations)
        {
            // A null container leaves the previous container and cached values in place.
            if (configurations == null)
            {
                return;
            }

            _configurationParameterAndValueContainer = configurations;
            // Reading straight into the fields bypasses the setters, so loading data raises no
            // change flags.
            _groupName = _configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GROUP_NAME);

            int priority;
            // If the container has no priority entry, the previous _groupPriority is kept, which
            // is 0 for a new instance.
            if (_configurationParameterAndValueContainer.TryGetConfigurationValue<int>(StandardConfigurationEnum.Priority, out priority))
            {
                _groupPriority = priority;
            }
        }

        public override ConfigurationParameterAndValueContainer GetConfigurationsToUpdate()
        {
            // Starts empty, so a call with nothing changed and no loaded member list returns an
            // empty container.
            ConfigurationParameterAndValueContainer configsToUpdate = new ConfigurationParameterAndValueContainer();
            if (_isGeneralConfigChanged)
            {
                string groupNameInCont = _configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GROUP_NAME);
                // The new name is also written into the local container, so a second call with no
                // further rename finds the two equal and leaves the name out.
                if (groupNameInCont != _groupName)
                {
                    _configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_GROUP_NAME, _groupName);
                    configsToUpdate.AddParamWithValue<string>(StandardConfigurationEnum.STD_GROUP_NAME, _groupName);
                }

                int priorityInCont;
                // Priority is sent only when the container already holds a priority entry that
                // differs. Unlike the name, the container is not updated here, so repeated calls
                // keep including the priority until fresh data is assigned.
                if (_configurationParameterAndValueContainer.TryGetConfigurationValue<int>(StandardConfigurationEnum.Priority, out priorityInCont))
                {
                    if (priorityInCont != _groupPriority)
                    {
                        configsToUpdate.AddParamWithValue<int>(StandardConfigurationEnum.Priority, _groupPriority);
                    }
                }
            }

            // The full member list is sent whenever it has been loaded, regardless of the change
            // flags. IDs are written as a string array using Guid.ToString's default hyphenated
            // format.
            if (_groupUsersIDs != null)
            {
                ConfigurationParameterBase groupUsersPBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LdapGroupUsers);
                List<string> usersIds = _groupUsersIDs.Select(g => g.ToString()).ToList();
                FENROBEXValue<ListValuesContainer<string>> usersIDs = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(usersIds), FENROBEXType.ArrayString);
                ConfigurationParameterAndValue groupUsersIDsParamValue = new ConfigurationParameterAndValue(groupUsersPBase, usersIDs);
                configsToUpdate.Add(groupUsersIDsParamValue);
            }

            if (_isPermissionsChanged)
            {
                PermissionRuleContainer groupRules = new PermissionRuleContainer();
                // Each rule item is filtered: null entries, entries with a null value, and entries
                // whose value prints as NoValue.NoValueString are dropped, and an item left with
                // nothing is skipped. For example, an item with three entries, one of them
                // NoValue, yields a rule with two entries.
                foreach (PermissionRuleItem item in _permissionRules.Values)
                {
                    if (item != null && item.Count > 0)
                    {
                        List<ConfigurationParameterAndValue> permittedConfigs = new List<ConfigurationParameterAndValue>();
                        foreach (ConfigurationParameterAndValue paramValue in item)
                        {
                            if (paramValue != null && paramValue.ConfigurationValue != null)
                            {
                                if (paramValue.ConfigurationValue.ToString() != NoValue.NoValueString)
                                {
                                    permittedConfigs.Add(paramValue);
                                }
                            }
                        }
                        if (permittedConfigs.Count == 0)
                        {
                            continue;
                        }

                        PermissionRule permRule = new PermissionRule(item.Permission, permittedConfigs);
                        groupRules.AddRule(permRule);
                    }
                }
                // The filtered rules are handed to _permissions before its XML is produced. The
                // same XML goes into the local container, next to a fixed handler string, and into
                // the returned changes.
                _permissions.SetRulesContainer(groupRules);
                _configurationParameterAndValueContainer.Add(StandardConfigurationEnum.PermissionTypeHandler, new FENROBEXValue<string>("Dana", FENROBEXType.STRING));
                _configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.NewUserPermission, _permissions.GetXMLString());
                configsToUpdate.AddParamWithValue<string>(StandardConfigurationEnum.NewUserPermission, _permissions.GetXMLString());
            }
            return configsToUpdate;
        }
    }
}
