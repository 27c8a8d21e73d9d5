/*
 * Holds one user's editable settings on the client. AssignData loads them from a configuration
 * container, and GetConfigurationsToUpdate turns them back into a container of changed values.
 * Property setters record edits in the shared _isGeneralConfigChanged flag and reset their own
 * validity flag to true. The view model sets those validity flags to false when input fails its
 * checks. IsDataSourceChanged reports a pending change only when a change flag is set and every
 * validity flag, including the base _isValid, is true. Group membership is read lazily from the
 * container into a list of IDs, which AddUserGroup and RemoveUserGroup then edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Common.Values;
using FENROBEX.Security;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class UserDataSource : UserGroupDataSourceBase
    {
        #region Properties

        public Guid UserID { get; set; }
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Every assignment counts as an edit and marks the name valid; the view model
                // calls this only after its own name check passes and otherwise sets
                // IsUserNameValid to false directly.
                _userName = value;
                _isGeneralConfigChanged = true;
                IsUserNameValid = true;
            }
        }
        private string _domain = string.Empty;
        private string _userName = string.Empty;
        private string _newPassword = string.Empty;
        /// <summary>
        /// Null until UserGroupsIDs is first read; while null, AddUserGroup and RemoveUserGroup do
        /// nothing and GetConfigurationsToUpdate sends no group list.
        /// </summary>
        private List<Guid> _userGroupsIDs;
        public string Mail
        {
            get { return _email; }
            internal set
            {
                // Stores the mail as an edit and marks it valid; the view model assigns this only
                // for an empty or well-formed address.
                _email = value;
                _isGeneralConfigChanged = true;
                IsMailValid = true;
            }
        }
        private string _email = string.Empty;
        private int _priority = 0;
        public int Priority
        {
            get { return _priority; }
            set
            {
                _priority = value;
                _isGeneralConfigChanged = true;
            }
        }

        /// <summary>
        /// Read from the loaded container on each access; before AssignData runs, or when the read
        /// throws, the user counts as not master admin.
        /// </summary>
        public bool IsMasterAdmin
        {
            get
            {
                bool result = false;
                if (_configurationParameterAndValueContainer != null) // this is loaded
                {
                    try
                    {
                        result = _configurationParameterAndValueContainer.GetConfigurationValue<bool>(StandardConfigurationEnum.ConfigMasterAdmin);
                    }
                    catch 
                    { 
                        result = false;
                    }
                }
                return result;
            }
        }

        public AuthenticationProviderType AuthenticationProvider
        {
            get
            {
                // Before AssignData this default is returned; once loaded, the result comes from
                // Enum.TryParse on the stored string, which leaves the enum's default value when
                // parsing fails.
                AuthenticationProviderType result = AuthenticationProviderType.PQSCADASecurityManager;
                if (_configurationParameterAndValueContainer != null) // this is loaded
                    Enum.TryParse(_configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.AuthenticationType), out result);
                return result;
            }
        }

        public bool IsUserNameValid { get; set; }

        public override bool IsDataSourceChanged
        {
            get
            {
                // Example: after a valid name change (_isGeneralConfigChanged true) with a
                // mismatched password confirmation (IsNewPasswordValid false), this returns false
                // and the edit is not reported.
                if ((_isPermissionsChanged || _isGeneralConfigChanged) && IsNewPasswordValid && IsUserNameValid && _isValid && IsMailValid && IsOldPasswordValid)
                    return true;
                return false;
            }
        }
        public string NewPassword 
        {
            get { return _newPassword; }
            set
            {
                // Assigning a password marks it valid and counts as an edit, even before the view
                // model checks the confirmation.
                _newPassword = value;
                IsNewPasswordValid = true;
                _isGeneralConfigChanged = true;
            }
        }
        /// <summary>
        /// Starts true, so it only blocks IsDataSourceChanged once the view model sets it to false.
        /// </summary>
        public bool IsOldPasswordValid { get; set; } = true;
        
        public bool IsNewPasswordValid { get; set; }

        public List<Guid> UserGroupsIDs
        {
            get
            {
                // Loaded once from the container on first read; later reads return the same list,
                // which the group methods edit in place.
                if (_userGroupsIDs == null)
                    _userGroupsIDs = GetUserGroupsIDs();
                return _userGroupsIDs;
            }
        }

        /// <summary>
        /// Set by the view model when the edited user is the current user; together with a
        /// non-empty OldPassword it makes GetConfigurationsToUpdate add the encrypted old password.
        /// </summary>
        public bool SetOldPassword{ get; internal set; }
        public string OldPassword { get;internal set; }

        public bool IsMailValid { get; internal set; } = true;

        #endregion

        #region Constructor

        public UserDataSource(ServerCompositeKey serverKey, Guid userID)
            : base(serverKey)
        {
            UserID = userID;
            // Name and new password start valid; mail and old password are valid through their
            // initializers, so a freshly built source blocks nothing.
            IsNewPasswordValid = true;
            IsUserNameValid = true;
        }
        #endregion

        #region Methods
        
        /// <summary>
        /// Returns the names stored under STD_USER_EXTERNAL_PQSCADA_GROUPS as a new list; the list
        /// is empty when nothing is loaded or the value is null.
        /// </summary>
        public List<string> GetUserExternalPQSCADAGroups()
        {
            List<string> result = new List<string>();
            if (_configurationParameterAndValueContainer == null)
                return result;

            ListValuesContainer<string> groups = _configurationParameterAndValueContainer.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.STD_USER_EXTERNAL_PQSCADA_GROUPS);
            if (groups != null)
                foreach (string id in groups)
                    result.Add(id);
            return result;
        }
        /// <summary>
        /// Replaces the stored name by removing the old entry and adding the new one, and updates
        /// the field. _isGeneralConfigChanged is left alone, so a name refreshed from the server is
        /// not reported as an edit.
        /// </summary>
        public void DataRefreshedSetUserName(string userName)
        {
            ConfigurationParameterBase configParm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME);
            _configurationParameterAndValueContainer.Remove(configParm);
            _configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_USER_NAME, userName);
            this._userName = userName;
        }
        #region UserGroups

        public void AddUserGroup(Guid groupIDToAdd)
        {
            // Ignores Guid.Empty and does nothing until the list is loaded; duplicates are not
            // checked, so adding an ID twice stores it twice.
            if (_userGroupsIDs != null && groupIDToAdd != Guid.Empty)
            {
                _userGroupsIDs.Add(groupIDToAdd);
                _isGeneralConfigChanged = true;
            }
        }

        public void RemoveUserGroup(Guid groupIDToRemove)
        {
            if (_userGroupsIDs != null && groupIDToRemove != Guid.Empty)
            {
                // List.Remove drops only the first matching ID; the change flag is set even if the
                // ID was not in the list.
                _userGroupsIDs.Remove(groupIDToRemove);
                _isGeneralConfigChanged = true;
            }
        }

        /// <summary>
        /// Each stored entry goes through Guid.Parse, so a string that is not a GUID throws instead
        /// of being skipped.
        /// </summary>
        private List<Guid> GetUserGroupsIDs()
        {
            List<Guid> result = new List<Guid>();
            if (_configurationParameterAndValueContainer == null)
                return result;

            ListValuesContainer<string> groups = _configurationParameterAndValueContainer.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.UserGroups);
            if (groups != null)
                foreach (string id in groups)
                    result.Add(Guid.Parse(id));
            return result;
        }

        #endregion

        public override void AssignData(ConfigurationParameterAndValueContainer configurations)
        {
            // A null container is ignored and the previous state is kept.
            if (configurations == null)
                return;

            this._configurationParameterAndValueContainer = configurations;
            // The name is read without a presence check, while mail and priority below keep their
            // current values when missing. No change flag is set, so loading is not an edit.
            _userName = _configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME);
            string mail;
            if (_configurationParameterAndValueContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_MAIL, out mail))
                _email = mail;

            int priority = 0;
            if (_configurationParameterAndValueContainer.TryGetConfigurationValue<int>(StandardConfigurationEnum.STD_USER_PRIORITY, out priority))
                _priority = priority;
        }
        public override ConfigurationParameterAndValueContainer GetConfigurationsToUpdate()
        {
            // Expects AssignData to have run with a non-null container whenever a change flag is
            // set, because the loaded container is read and written below without a null check.
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();
            if (_isGeneralConfigChanged)
            {
                // Example: loaded name "op1" and edited name "op2" write "op2" to both the loaded
                // container and the result; an unchanged name is not sent.
                if (_configurationParameterAndValueContainer.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME) != _userName)
                {
                    _configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_USER_NAME, _userName);
                    result.AddParamWithValue<string>(StandardConfigurationEnum.STD_USER_NAME, _userName);
                }
                string email = string.Empty;
                _configurationParameterAndValueContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_MAIL, out email);
                if (email != _email)
                {
                    _configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_USER_MAIL, _email);
                    result.AddParamWithValue<string>(StandardConfigurationEnum.STD_USER_MAIL, _email);
                }

                // Sent only when non-empty and confirmed; both containers receive the
                // EncryptWithTripleDES output, not the plain text.
                if (!string.IsNullOrEmpty(_newPassword) && IsNewPasswordValid)
                {
                    string password = Encryption.EncryptWithTripleDES(_newPassword);
                    _configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.NewUserPassword, password);
                    result.AddParamWithValue<string>(StandardConfigurationEnum.NewUserPassword, password);
                }
                // The old password goes only into the result and is not stored in the loaded
                // container.
                if (SetOldPassword && !string.IsNullOrEmpty(OldPassword))
                {
                    string password = Encryption.EncryptWithTripleDES(OldPassword);
                    result.AddParamWithValue<string>(StandardConfigurationEnum.STD_OLD_PASSWORD, password);
                }
                int oldPriority;
                // Priority is compared with the loaded value; when none was loaded, the current
                // value (0 by default) is always sent. The loaded container is not updated here.
                if (_configurationParameterAndValueContainer.TryGetConfigurationValue<int>(StandardConfigurationEnum.STD_USER_PRIORITY, out oldPriority))
                {
                    if (oldPriority != _priority)
                        result.AddParamWithValue<int>(StandardConfigurationEnum.STD_USER_PRIORITY, _priority);
                }
                else
                    result.AddParamWithValue<int>(StandardConfigurationEnum.STD_USER_PRIORITY, _priority);

            }
            // The whole group list is sent whenever it has been loaded, even if unchanged; each
            // GUID is stored in string form as a Lst_String value.
            if (_userGroupsIDs != null)
            {
                ConfigurationParameterBase Userparameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UserGroups);
                ListValuesContainer<string> listValuesContainer = new ListValuesContainer<string>(_userGroupsIDs.Select(g => g.ToString()).ToList());
                FENROBEXValue<ListValuesContainer<string>> value = new FENROBEXValue<ListValuesContainer<string>>(listValuesContainer, FENROBEXType.Lst_String);
                ConfigurationParameterAndValue config = new ConfigurationParameterAndValue(Userparameter, value);
                result.Add(config);
            }
            if (_isPermissionsChanged)
            {
                PermissionRuleContainer container = new PermissionRuleContainer();
                // Rebuilds the rule set from _permissionRules, keeping only non-null values whose
                // text differs from NoValue.NoValueString; a permission left with no values gets
                // no rule.
                foreach (var item in _permissionRules.Values)
                {
                    if (item != null && item.Count > 0)
                    {
                        List<ConfigurationParameterAndValue> paramAndValues = new List<ConfigurationParameterAndValue>();
                        foreach (ConfigurationParameterAndValue parm in item)
                        {
                            if (parm != null
                                && parm.ConfigurationValue != null
                                && parm.ConfigurationValue.ToString() != NoValue.NoValueString)
                                paramAndValues.Add(parm);
                        }
                        if (paramAndValues.Count == 0)
                            continue;

                        PermissionRule rule = new PermissionRule(item.Permission, paramAndValues);
                        container.AddRule(rule);
                    }
                }

                _permissions.SetRulesContainer(container);
                // The rebuilt set is serialized to XML and stored under NewUserPermission in both
                // the loaded container and the result.
                _configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.NewUserPermission, _permissions.GetXMLString());
                result.AddParamWithValue<string>(StandardConfigurationEnum.NewUserPermission, _permissions.GetXMLString());

            }
            return result;
        }

        #endregion
    }
}
