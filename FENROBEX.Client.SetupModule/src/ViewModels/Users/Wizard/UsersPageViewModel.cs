/*
 * Fills a list of available users for a new group and mirrors the chosen members into the
 * add-group data source passed in. InitData fetches each user's configuration asynchronously and
 * adds a selectable item on the dispatcher, while the destination list's CollectionChanged handler
 * adds or removes names in the data source. SetEnabledUsers reads the data source's security level
 * and, when the admin flag flips, rebuilds both lists; a captured collection reference stops
 * replies from an earlier rebuild from landing in the new list. CleanUp empties the data source's
 * member names.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Permissions;

namespace FENROBEX.Client.SetupModule.ViewModels.Users.Wizard
{
    /// <summary>
    /// Member selection page for a new group; items moved to the destination list become members in
    /// the data source.
    /// </summary>
    public class UsersPageViewModel: WizardPageBase
    {
        #region Privates Fields
        private AddGroupWizardDataSource _addGroupWizardDataSource;
        private IUsersAndGroupsService _usersAndGroupsService;
        private ServerCompositeKey _serverKey;
        /// <summary>
        /// Starts false, matching the non-admin build done by the constructor, so a first
        /// SetEnabledUsers call for a non-admin level does not reload.
        /// </summary>
        private bool _prevselectedGroupIsAdmin;
        /// <summary>
        /// Read by each fetch callback when building an item, so items reflect the admin flag
        /// current when the reply arrives.
        /// </summary>
        private bool _selectedGroupIsAdmin;
        #endregion Privates Fields

        #region Properties

        public String SourceName { get; set; }
        public String DestinationName { get; set; }

        public ObservableCollection<ISelectableItem> SourceItemsCollection { get; set; }
        public ObservableCollection<ISelectableItem> DestinationItemsCollection { get; set; }
       
        #endregion

        #region Constructor

        /// <summary>
        /// The page caption comes from the translator, with Users as the fallback text.
        /// </summary>
        public UsersPageViewModel(AddGroupWizardDataSource addGroupWizardDataSource, IUsersAndGroupsService usersAndGroupsService, ServerCompositeKey serverKey)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_AddGroupWizard_UsersPageCaption","Users"))
        {
            _addGroupWizardDataSource = addGroupWizardDataSource;
            _usersAndGroupsService = usersAndGroupsService;
            _serverKey = serverKey;
            InitData();
        }

        #endregion

        #region Methods
        #region Public Methods
        /// <summary>
        /// Reloads the available users only when the group's admin status changes, where Admin and
        /// SuperAdmin both count as admin.
        /// </summary>
        public void SetEnabledUsers()
        {
            _selectedGroupIsAdmin = false;
            SecurityLevelType selectedGroupSecurityLevelType = _addGroupWizardDataSource.SecurityLevelType;

            if (selectedGroupSecurityLevelType == SecurityLevelType.Admin ||
                selectedGroupSecurityLevelType == SecurityLevelType.SuperAdmin)
            {
                _selectedGroupIsAdmin = true;
            }

            // Example: Device then Admin gives false then true, so lists are rebuilt and chosen
            // members dropped; Admin then SuperAdmin keeps true and nothing reloads.
            if (_prevselectedGroupIsAdmin != _selectedGroupIsAdmin)
            {
                InitData();
                _prevselectedGroupIsAdmin = _selectedGroupIsAdmin;
            }            
        }

        #endregion Public Methods
        #region Private Helpers Methods

        /// <summary>
        /// Rebuilds both lists and drops any members already chosen in the view; those members are
        /// also removed from the data source.
        /// </summary>
        private void InitData()
        {
            SourceName = TranslationManager.Instance.TranslateOrSetDefault("Setup_GroupGeneralConfig_AvailableUsersCaption","Available Users");
            DestinationName = TranslationManager.Instance.TranslateOrSetDefault("Setup_GroupGeneralConfig_GroupsUsersCaption","Members");

            // May be null, in which case the source list stays empty.
            var users = _addGroupWizardDataSource.GetUsersNames();

            SourceItemsCollection = new ObservableCollection<ISelectableItem>();

            // Domain groups get no local user candidates, so the source list stays empty for them.
            if (_addGroupWizardDataSource.GroupName == null ||(!Utils.IsDomainUserGroup(_addGroupWizardDataSource.GroupName)))
            {
                //fill user values
                if (users != null)
                {
                    foreach (var user in users)
                    {
                        // Each name is resolved to an ID before its configuration is requested.
                        Guid userID = _usersAndGroupsService.GetUserID(_serverKey, user);
                        // One asynchronous fetch per user; items arrive in completion order, not
                        // in name order.
                        var sourceItems = SourceItemsCollection;
                        _usersAndGroupsService.GetUserConfigurationsAsync(_serverKey, userID, (configurations, workspaceState, errorMsg) => Dispatcher.Invoke(() =>
                        {
                            // Reference check: if InitData ran again before this reply,
                            // SourceItemsCollection is a new object and the stale reply is
                            // discarded.
                            if (sourceItems == SourceItemsCollection)
                            {
                                GetUserPermissionsCallback(configurations, workspaceState, errorMsg);
                            }
                        }));
                    }
                }
            }

            // Null on the constructor's first call, so there are no earlier members to remove
            // then.
            if (DestinationItemsCollection != null)
            {
                // Unhooked first so the old list, if still changed by a binding, no longer edits
                // the data source.
                DestinationItemsCollection.CollectionChanged -= OnCollectionChanged;
                foreach (SelectableItem oldItem in DestinationItemsCollection)
                {
                    _addGroupWizardDataSource.RemoveGroupUser(oldItem.DisplayName);
                }
            }

            DestinationItemsCollection = new ObservableCollection<ISelectableItem>();
            // Hooked only on the new list so later additions and removals reach the data source.
            DestinationItemsCollection.CollectionChanged += OnCollectionChanged;
        }

        private void GetUserPermissionsCallback(ConfigurationParameterAndValueContainer configurations, WorkspaceState workspaceState, string errorMsg)
        {
            try
            {
                if (workspaceState == WorkspaceState.Loaded)
                {
                    // Runs on the UI thread through the dispatcher and adds straight to the
                    // collection.
                    SelectableItem userItem = Utils.GetSelectableUserItem(configurations, false, _selectedGroupIsAdmin);
                    // A null item from the helper is skipped and not shown.
                    if (userItem != null)
                    {
                        SourceItemsCollection.Add(userItem);
                    }
                }
                else
                {
                    // A failed fetch for any single user marks the whole page FailedToLoad with
                    // that user's message.
                    Dispatcher.Invoke(() =>
                    {
                        ErrorMessage = errorMsg;
                        WorkspaceState = WorkspaceState.FailedToLoad;
                    });
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Keeps the data source member names in step with the destination list, matched by display
        /// name.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // Items are cast to SelectableItem, so the list must hold only that type. A
                // Replace change brings both NewItems and OldItems, adding the new name and
                // removing the old one.
                foreach (SelectableItem newItem in e.NewItems)
                {
                    _addGroupWizardDataSource.AddGroupUser(newItem.DisplayName);
                }
            }

            if (e.OldItems != null)
            {
                foreach (SelectableItem oldItem in e.OldItems)
                {
                    _addGroupWizardDataSource.RemoveGroupUser(oldItem.DisplayName);
                }
            }
        }

        #endregion Private Helpers Methods

        /// <summary>
        /// Clears every member name in the data source, not only those added through this page.
        /// </summary>
        public override void CleanUp()
        {
            if (_addGroupWizardDataSource != null) { _addGroupWizardDataSource.ClearGroupUsers(); }
            base.CleanUp();
        }
        #endregion Methods
    }
}
