/*
 * Backs the general settings page of a user group: the editable name, a priority picked from 0 to
 * 10, the read-only authentication provider and, for PQSCADA-provider groups, a pair of lists for
 * moving users into or out of the group. Edits are pushed straight into the shared
 * GroupDataSource. The name goes there only after it passes validation; otherwise the source is
 * marked invalid. At construction InitData fills the member list synchronously, while candidate
 * users arrive later through asynchronous configuration callbacks. Once the member list is filled,
 * each change to it is translated into a user ID and added to or removed from the data source.
 */
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class GroupGeneralConfigsWorkspaceViewModel : UsersSectionViewModel, IDataErrorInfo
    {
        private const string MANDATORY_FIELD = "*";
        private GroupDataSource _groupDataSource;
        private readonly IUsersAndGroupsService _usersAndGroupsService;
        private string _groupName;
        /// <summary>
        /// Set once from the name at construction, so later renames do not change whether the group
        /// is treated as a domain group.
        /// </summary>
        private bool _isDomainGroup;
        /// <summary>
        /// Only meaningful while a configuration callback runs; outside one it holds whatever the
        /// last callback wrote.
        /// </summary>
        private bool _isSessionUser;
        private int _priority;
        /// <summary>
        /// Names checked by IsValid. GetValidationError returns null for any property not listed
        /// here.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "GroupName" };

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                // Equal values are ignored. ValidateGroupName reads the GroupName property, so it
                // checks the value just stored. For example, renaming a non-domain group to a name
                // containing a backslash keeps the old name in the data source and flags the name
                // invalid there, which makes IsDataSourceChanged report false.
                if (value != _groupName)
                {
                    _groupName = value;
                    if (ValidateGroupName() == null)
                    {
                       _groupDataSource.GroupName = value;
                    }
                    else
                    {
                       _groupDataSource.IsGroupNameValid = false;
                    }
                }
            }
        }

        public bool IsNotAdmin
        {
            get { return !_groupDataSource.IsAdmin; }
        }

        public int Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                // Unlike GroupName, there is no check or equality test here: every set, even to
                // the same value, marks the data source's general settings changed.
                _priority = value;
                _groupDataSource.UserPriority = value;
            }
        }

        public List<int> Priorities
        {
            get
            {
                // A new list covering 0 to 10 inclusive is created on each read.
                return new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            }
        }
        
        public string AuthenticationProvider
        {
            get
            {
                return _groupDataSource.AuthenticationProvider.Description();
            }
        }

        public bool IsPqscadaGroup
        {
            get
            {
                return !_isDomainGroup;
            }
        }

        public ObservableCollection<ISelectableItem> SourceItemsCollection { get; set; }
       
        public ObservableCollection<ISelectableItem> DestinationItemsCollection { get; set; }

        public bool IsShowUsersSelection
        {
            get
            {
                return _groupDataSource.AuthenticationProvider == AuthenticationProviderType.PQSCADA;
            }
        }

        public GroupGeneralConfigsWorkspaceViewModel(IUsersAndGroupsService usersAndGroupsService, GroupDataSource groupDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_GeneralTitle", "General"))
        {
            _usersAndGroupsService = usersAndGroupsService;
            _groupDataSource = groupDataSource;
            InitData();
        }

        public override void RefreshViewModel()
        {
            // The setter ignores an unchanged value, so the name is re-validated and pushed only
            // when the data source's name differs from the local copy; the property change is
            // raised either way.
            GroupName = _groupDataSource.GroupName;
            RaisePropertyChanged("GroupName");
        }

        private void InitData()
        {
            _groupName = _groupDataSource.GroupName;
            _isDomainGroup = Utils.IsDomainUserGroup(_groupName);
            _priority = _groupDataSource.UserPriority;
            // For any provider other than PQSCADA the method stops here, leaving both user
            // collections null.
            if (!IsShowUsersSelection)
            {
                return;
            }

            List<string> exGroupUsers = _groupDataSource.GetGroupExternalPQSCADAUsers();
            // emptyGroupUsers holds the names of the group's current members; the call with null
            // in place of an ID list supplies the candidate pool.
            IEnumerable<string> emptyGroupUsers = _usersAndGroupsService.GetUsersNames(_groupDataSource.ServerKey, _groupDataSource.GroupUsersIDs);
            IEnumerable<string> fenrobexCADAUsers = _usersAndGroupsService.GetUsersNames(_groupDataSource.ServerKey, null);

            // add pqscada users
            SourceItemsCollection = new ObservableCollection<ISelectableItem>();

            // if not Domain group
            if (!_isDomainGroup)
            {
                if (fenrobexCADAUsers != null && emptyGroupUsers != null)
                {
                    // Except removes current members from the candidates and, being a set
                    // operation, also collapses duplicate names.
                    fenrobexCADAUsers = fenrobexCADAUsers.Except(emptyGroupUsers);
                }

                if (fenrobexCADAUsers != null)
                {
                    foreach (string name in fenrobexCADAUsers)
                    {
                        // Each candidate costs an ID lookup and a session-user check here, then an
                        // asynchronous configuration request; the source list fills as the replies
                        // are handled.
                        Guid userID = _usersAndGroupsService.GetUserID(_groupDataSource.ServerKey, name);
                        // Each callback sets the shared flag to the value for its own user before
                        // the item is built.
                        bool isSessionUser = _usersAndGroupsService.IsSessionUser(_groupDataSource.ServerKey, name);
                        _usersAndGroupsService.GetUserConfigurationsAsync(_groupDataSource.ServerKey, userID, (configurations, workspaceState, errorMsg) =>
                        {
                            _isSessionUser = isSessionUser;
                            GetUserPermissionsCallback(configurations, workspaceState, errorMsg);
                        });
                    }
                }
            }

            // Members are listed for domain groups too, even though those groups get no
            // candidates.
            DestinationItemsCollection = new ObservableCollection<ISelectableItem>();
            if (exGroupUsers != null)
            {
                foreach (string name in exGroupUsers)
                {
                    // External names are listed with the second flag false.
                    DestinationItemsCollection.Add(new SelectableItem(name, false, false));
                }
            }

            if (emptyGroupUsers != null)
            {
                foreach (string name in emptyGroupUsers)
                {
                    bool isSessionUser = _usersAndGroupsService.IsSessionUser(_groupDataSource.ServerKey, name);
                    // Members are listed with the second flag set, except for the current session
                    // user.
                    DestinationItemsCollection.Add(new SelectableItem(name, !isSessionUser, false));
                }
            }
            // Subscribing after both loops means that filling the list does not call AddGroupUser
            // for users already in the group.
            DestinationItemsCollection.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Adds a candidate to the source list only when its configurations loaded and
        /// Utils.GetSelectableUserItem returns an item. Other states are ignored, and any exception
        /// is logged instead of propagating to the callback's caller.
        /// </summary>
        private void GetUserPermissionsCallback(ConfigurationParameterAndValueContainer configurations, WorkspaceState workspaceState, string errorMsg)
        {
            try
            {
                if (workspaceState == WorkspaceState.Loaded)
                {
                    SelectableItem item = Utils.GetSelectableUserItem(configurations, _isSessionUser, _groupDataSource.IsAdmin);
                    if (item != null)
                    {
                        SourceItemsCollection.Add(item);
                    }

                    int userPriority;
                    configurations.TryGetConfigurationValue<int>(StandardConfigurationEnum.STD_USER_PRIORITY, out userPriority);
                }
            }
            catch (Exception ex)
            {
                CommonUI.Utils.UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Adding an item to the member list adds its user, and taking one out removes it. IDs are
        /// resolved from display names through the service, and the data source ignores an empty
        /// ID. A replace event carries both lists, so the new user is added before the old one is
        /// removed.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (SelectableItem item in e.NewItems)
                {
                    Guid userIDToAdd = _usersAndGroupsService.GetUserID(_groupDataSource.ServerKey, item.DisplayName);
                    _groupDataSource.AddGroupUser(userIDToAdd);
                }
            }
            if (e.OldItems != null)
            {
                foreach (SelectableItem item in e.OldItems)
                {
                    Guid userIDToRemove = _usersAndGroupsService.GetUserID(_groupDataSource.ServerKey, item.DisplayName);
                    _groupDataSource.RemoveGroupUser(userIDToRemove);
                }
            }
        }

        #region IDataErrorInfo

        string IDataErrorInfo.Error
        {
            // No object-level error is reported; validation is done per property through the
            // indexer.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Checks every name in ValidatedProperties, which lists only GroupName.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                {
                    return false;
                }
            }
            return true;
        }

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;

            switch (propertyName)
            {
                case "GroupName":
                    error = ValidateGroupName();
                    break;
            }
            return error;
        }

        /// <summary>
        /// A whitespace-only string counts as missing.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return
                String.IsNullOrEmpty(value) ||
                value.Trim() == String.Empty;
        }

        /// <summary>
        /// The rules run in order and the first failure wins: an empty name, then a backslash
        /// (allowed only for domain groups), then characters from the shared special-character set.
        /// For example, a name of two spaces fails on emptiness before the other checks run.
        /// </summary>
        private string ValidateGroupName()
        {
            if (IsStringMissing(GroupName))
            {
                return "Group name can't be empty!";
            }

            if (!_isDomainGroup)
            {
                if (GroupName.Contains(@"\"))
                {
                    return @"Group name can't contain '\' character";
                }
            }

            if (GroupName != null && ValidateUtils.HasSpecialCharacters(GroupName, ValidateUtils.SPECIAL_CHARACTERS_WITHOUT_URL_SLASH_AND_DOT))
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Setup_AddGroupDialog_GroupNamePattern_ContainsInvalidCharacters", "'Group name' field contains invalid character");
            }
            return null;
        }
        #endregion

    }
}
