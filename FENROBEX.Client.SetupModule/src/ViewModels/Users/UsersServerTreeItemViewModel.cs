/*
 * Builds and maintains one server's node in the users and groups setup tree. The constructor names
 * the node from its configuration, builds its menus and attaches a Users child and a Groups child.
 * Later data-updated events are queued through UpdateData onto the dispatcher captured at
 * construction, and Update routes each one to the server, user or group handlers. Server events
 * can change ConnectionState, which decides the node's name, whether both children are emptied and
 * whether menu actions are enabled, so both menus are rebuilt after each server event. User and
 * group events are forwarded by ID to the two child nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class UsersServerTreeItemViewModel : TreeItemViewModel
    {
        private ConnectionState _connectionState;
        /// <summary>
        /// Dispatcher of the thread that built this object; UpdateData queues work on it so that
        /// tree changes happen on that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly IDialogController _commonDialogController;
        private readonly ISetupDialogController _setupDialogController;
        private readonly IDataService _dataService;
        private readonly ServerCompositeKey? _parentServerKey;
        /// <summary>
        /// Owner view model whose SelectedItem supplies the IDs for the delete actions; when it is
        /// null those IDs are null.
        /// </summary>
        private readonly UsersViewModel _usersViewModel;
        private readonly object _lock = new object();

        /// <summary>
        /// Child nodes created by InitializeChildren during construction; the lookup and update
        /// methods rely on them being set.
        /// </summary>
        private UsersTreeItemViewModel _usersVM;
        private GroupsTreeItemViewModel _groupsVM;
        
        /// <summary>
        /// The order matters: ServerKey and _dataService must be set before GetVirtualName, which
        /// can fall back to the server URL, and RootServerKey and the connection state must be set
        /// before the menus are built, since both menu builders read them. A null rootServerKey
        /// makes this server its own root.
        /// </summary>
        public UsersServerTreeItemViewModel(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, ConnectionState connectionState, IDialogController commonDialogController, ISetupDialogController setupDialogController, IDataService dataservice, UsersViewModel userViewModel, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
        {
            ServerKey = serverKey;
            _usersViewModel = userViewModel;
            SetRootServerCompositeKey(serverKey, rootServerKey);
            _dataService = dataservice;
            _connectionState = connectionState;
            DisplayName = GetVirtualName(configurationParameterAndValueContainer);
            _commonDialogController = commonDialogController;
            _setupDialogController = setupDialogController;
            _parentServerKey = parentServerKey;
            CreateContextMenuItems();
            CreateTopPanelMenuItems();
            // Captured on the constructing thread, so updates queued later from any thread run on
            // this one.
            _dispatcher = Dispatcher.CurrentDispatcher;
            InitializeChildren();
        }

        public ServerCompositeKey ServerKey { get; private set; }

        /// <summary>
        /// True when the root URL equals the client's configured inner-server URL.
        /// </summary>
        public bool IsInnerServer
        {
            get { return ServerKey.RootURL == FENROBEX.Client.Infrastructers.Globals.FENROBEXClientGlobals.FENROBEXInnerServerURL; }
        }

        /// <summary>
        /// The change notification is raised only on an actual change, so repeating the same state
        /// does not refresh bindings.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get { return _connectionState; }
            set
            {
                if (_connectionState != value)
                {
                    _connectionState = value;
                    RaisePropertyChanged("ConnectionState");
                }
            }
        }

        internal void UpdateData(BaseDataUpdatedEventArgs args)
        {
            // Queues Update at Background priority instead of running it, so a caller on another
            // thread returns at once and the tree is changed only on the dispatcher's thread.
            _dispatcher.BeginInvoke(new Action<BaseDataUpdatedEventArgs>(Update), DispatcherPriority.Background, args);
        }

        /// <summary>
        /// Picks a handler by the runtime type of args; any other event type is ignored. A failing
        /// event is logged here instead of escaping into the dispatcher.
        /// </summary>
        private void Update(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (args is ServerDataUpdatedEventArgs)
                {
                    UpdateServerData(args as ServerDataUpdatedEventArgs);
                    // The menus are rebuilt after every server event because item enablement
                    // depends on the ConnectionState just applied.
                    CreateContextMenuItems();
                    CreateTopPanelMenuItems();
                }
                else if (args is UsersDataUpdatedEventArgs)
                {
                    UpdateUsers(args as UsersDataUpdatedEventArgs);
                }
                else if (args is GroupsDataUpdatedEventArgs)
                {
                    UpdateGroups(args as GroupsDataUpdatedEventArgs);
                }
            }
            catch (Exception err)
            {
                UILoggerUtils.LogException(err);
            }
        }

        /// <summary>
        /// Delegates to the Users child's ID map and returns false for an unknown ID.
        /// </summary>
        public bool TryGetUserTreeItem(Guid userID, out UserTreeItemViewModel userTreeItem)
        {
            return _usersVM.TryGetUserTreeItem(userID, out userTreeItem);
        }

        public bool TryGetGroupTreeItem(Guid groupID, out GroupTreeItemViewModel groupTreeItem)
        {
            return _groupsVM.TryGetGroupTreeItem(groupID, out groupTreeItem);
        }

        #region Protected
        /// <summary>
        /// Builds one Actions menu with add and delete items for users and groups, but only if user
        /// management is allowed on the root server; otherwise any existing collection is just
        /// cleared.
        /// </summary>
        protected virtual void CreateTopPanelMenuItems()
        {
            try
            {
                if (TopPanelMenuItems != null)
                {
                    TopPanelMenuItems.Clear();
                }

                var server = _dataService.GetServer(RootServerKey);

                if (ServiceLocator.Current.GetInstance<ISecurityService>().IsUserManagementAllowed(RootServerKey))
                {
                    var items = new List<BaseMenuItemViewModel>();
                    BaseMenuItemViewModel menu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ActionsCaption", "Actions"), null);
                    BaseMenuItemViewModel t1 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_AddUser", "Add user"), new DelegateCommand(() => _setupDialogController.AddUserCommand(ServerKey)), null);
                    menu.Children.Add(t1);
                    // The selected user ID is read when the command runs, not when the menu is
                    // built, so it follows the current selection and can be null.
                    BaseMenuItemViewModel t2 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_DeleteUser", "Delete user"), new DelegateCommand(() => _setupDialogController.DeleteUserCommand(ServerKey, GetSelectedUserID())), null);
                    menu.Children.Add(t2);

                    BaseMenuItemViewModel t3 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_AddGroup", "Add group"), new DelegateCommand(() => _setupDialogController.AddGroupCommand(ServerKey)), null);
                    menu.Children.Add(t3);
                    BaseMenuItemViewModel t4 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_DeleteGroup", "Delete group"), new DelegateCommand(() => _setupDialogController.DeleteGroupCommand(ServerKey, GetSelectedGroupID())), null);
                    menu.Children.Add(t4);

                    // Each state listed disables all four actions; any other state leaves them
                    // enabled.
                    switch (ConnectionState)
                    {
                        case ConnectionState.None:
                        case ConnectionState.Initializing:
                        case ConnectionState.Reconnecting:
                        case ConnectionState.Disconnecting:
                        case ConnectionState.DISCONNECTED:
                            t1.IsEnabled = false;
                            t2.IsEnabled = false;
                            t3.IsEnabled = false;
                            t4.IsEnabled = false;
                            break;
                    }

                    items.Add(menu);

                    // A new collection replaces the old one, so the change notification is raised
                    // for bindings to pick it up.
                    TopPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>(items);
                    this.RaisePropertyChanged("TopPanelMenuItems");
                }
            }
            catch (Exception err)
            {
                UILoggerUtils.LogException(err);
            }
        }

        /// <summary>
        /// Unlike the top panel, permission here is checked against this node's own ServerKey. The
        /// change notification is raised even when permission is denied, so a cleared list is
        /// shown.
        /// </summary>
        protected override void CreateContextMenuItems()
        {
            try
            {
                if (MenuItems != null)
                {
                    MenuItems.Clear();
                }
                var itemsMenus = new List<BaseMenuItemViewModel>();
                if (ServiceLocator.Current.GetInstance<ISecurityService>().IsUserManagementAllowed(ServerKey))
                {
                    BaseMenuItemViewModel t1 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_AddUser", "Add user"), new DelegateCommand(() => _setupDialogController.AddUserCommand(ServerKey)), null);
                    BaseMenuItemViewModel t2 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_AddGroup", "Add group"), new DelegateCommand(() => _setupDialogController.AddGroupCommand(ServerKey)), null);
                    itemsMenus.Add(t1);
                    itemsMenus.Add(t2);
                    switch (ConnectionState)
                    {
                        case ConnectionState.None:
                        case ConnectionState.Initializing:
                        case ConnectionState.Reconnecting:
                        case ConnectionState.Disconnecting:
                        case ConnectionState.DISCONNECTED:
                            t1.IsEnabled = false;
                            t2.IsEnabled = false;
                            break;
                    }

                    MenuItems = new ObservableCollection<BaseMenuItemViewModel>(itemsMenus);
                }
                this.RaisePropertyChanged("MenuItems");
            }
            catch (Exception err)
            {
                UILoggerUtils.LogException(err);
            }
        }
        #endregion

        #region Users

        /// <summary>
        /// Applies adds, then removals, then updates, and skips null or empty lists. For example,
        /// an ID that is both added and removed in one event ends up absent, and updates reach
        /// users added in the same event.
        /// </summary>
        private void UpdateUsers(UsersDataUpdatedEventArgs args)
        {
            if (args.AddedUsers != null && args.AddedUsers.Count > 0)
            {
                AddUsers(args);
            }

            if (args.RemovedUsers != null && args.RemovedUsers.Count > 0)
            {
                RemoveUsers(args);
            }

            if (args.UpdatedUsers != null && args.UpdatedUsers.Count > 0)
            {
                UpdateUsersData(args);
            }
        }

        private void AddUsers(UsersDataUpdatedEventArgs args)
        {
            foreach (var user in args.AddedUsers)
            {
                // Each tuple's two items go to the user node, with the Users child as parent and
                // the root server key.
                var userVM = new UserTreeItemViewModel(user.Item1, _usersVM, RootServerKey, user.Item2, _dataService, _setupDialogController);
                _usersVM.AddUser(userVM);
            }
        }

        private void RemoveUsers(UsersDataUpdatedEventArgs args)
        {
            foreach (var userID in args.RemovedUsers)
            {
                _usersVM.RemoveUser(userID);
            }
        }

        private void UpdateUsersData(UsersDataUpdatedEventArgs args)
        {
            foreach (var user in args.UpdatedUsers)
            {
                _usersVM.UpdateUser(user.Item1, user.Item2);
            }
        }

        #endregion

        #region Groups
        /// <summary>
        /// Same add, remove and update order as UpdateUsers, applied to the Groups child.
        /// </summary>
        private void UpdateGroups(GroupsDataUpdatedEventArgs args)
        {
            if (args.AddedGroups != null && args.AddedGroups.Count > 0)
            {
                AddGroups(args);
            }

            if (args.RemovedGroups != null && args.RemovedGroups.Count > 0)
            {
                RemoveGroups(args);
            }

            if (args.UpdatedGroups != null && args.UpdatedGroups.Count > 0)
            {
                UpdateGroupsData(args);
            }
        }

        private void AddGroups(GroupsDataUpdatedEventArgs args)
        {
            foreach (var group in args.AddedGroups)
            {
                // The groups collection node is the parent of each new group item.
                var groupVM = new GroupTreeItemViewModel(group.Item1, _groupsVM, RootServerKey, group.Item2, _dataService, _setupDialogController);
                _groupsVM.AddGroup(groupVM);
            }
        }

        private void RemoveGroups(GroupsDataUpdatedEventArgs args)
        {
            foreach (var groupID in args.RemovedGroups)
            {
                _groupsVM.RemoveGroup(groupID);
            }
        }

        private void UpdateGroupsData(GroupsDataUpdatedEventArgs args)
        {
            foreach (var group in args.UpdatedGroups)
            {
                _groupsVM.UpdateGroup(group.Item1, group.Item2);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// A nested server receives its root's key, while a top-level server acts as its own root.
        /// For example, passing no rootServerKey makes RootServerKey equal serverKey.
        /// </summary>
        private void SetRootServerCompositeKey(ServerCompositeKey serverKey, ServerCompositeKey? rootServerKey)
        {
            if (rootServerKey != null)
            {
                RootServerKey = (ServerCompositeKey)rootServerKey;
            }
            else
            {
                RootServerKey = serverKey;
            }
        }

        /// <summary>
        /// The old state is kept so that a reset happens only on a transition. A change into
        /// Initializing, Disconnecting, Reconnecting or DISCONNECTED empties both children and
        /// falls back to the URL as the name. A change to any other state, or no change, applies
        /// the event's configurations instead. For example, the first DISCONNECTED event clears
        /// users and groups, and a repeated DISCONNECTED event only applies configurations.
        /// </summary>
        private void UpdateServerData(ServerDataUpdatedEventArgs args)
        {
            ConnectionState oldConnectionState = ConnectionState;

            // The setter raises the property change only when the state differs.
            ConnectionState = args.ServerConnectionState;

            if (oldConnectionState != ConnectionState && (
                ConnectionState == ConnectionState.Initializing || ConnectionState == ConnectionState.Disconnecting ||
                ConnectionState == ConnectionState.Reconnecting || ConnectionState == ConnectionState.DISCONNECTED))
            {
                ClearCachedItems();

                DisplayName = GetUrlFromServer(ServerKey);
            }
            else
            {
                //for now, only configurations are treated as updatable server data
                UpdateServerConfigurations(args.ServerConfigurations);
            }

            // Runs on both paths, after the name and the children have been settled.
            BuildMenuHierarchicly();
        }

        /// <summary>
        /// A null or empty container leaves the current name unchanged instead of resetting it to
        /// the URL.
        /// </summary>
        private void UpdateServerConfigurations(ConfigurationParameterAndValueContainer configurations)
        {
            if (configurations == null || configurations.Count == 0)
            {
                return;
            }

            DisplayName = GetVirtualName(configurations);
        }

        /// <summary>
        /// Reads the virtual-name configuration as a string. A null container, or a null or empty
        /// value, falls back to the server URL, and that falls back to NOT_AVAILABLE_NAME when the
        /// data service has no such server.
        /// </summary>
        private string GetVirtualName(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            string result = string.Empty;
            if (configurationParameterAndValueContainer != null)
            {
                result = configurationParameterAndValueContainer.GetConfigurationValue<string>(new StandardConfiguration(StandardConfigurationEnum.VirtualNameConfigurationName, FENROBEXType.STRING));
            }

            if (string.IsNullOrEmpty(result))
            {
                result = GetUrlFromServer(ServerKey);
            }

            return result;
        }

        /// <summary>
        /// Returns NOT_AVAILABLE_NAME when the data service does not find the server.
        /// </summary>
        private string GetUrlFromServer(ServerCompositeKey serverKey)
        {
            string url = NOT_AVAILABLE_NAME;

            var server = _dataService.GetServer(serverKey);

            if (server != null)
            {
                url = server.URL;
            }

            return url;
        }

        /// <summary>
        /// The Users node is added first, so it sits above Groups; both receive this node as parent
        /// and the root server key.
        /// </summary>
        private void InitializeChildren()
        {
            _usersVM = new UsersTreeItemViewModel(this, RootServerKey, _dataService, _setupDialogController);
            Children.Add(_usersVM);

            _groupsVM = new GroupsTreeItemViewModel(this, RootServerKey, _dataService, _setupDialogController);
            Children.Add(_groupsVM);
        }

        /// <summary>
        /// Empties the items and maps of both children; the Users and Groups nodes themselves stay
        /// in Children.
        /// </summary>
        private void ClearCachedItems()
        {
            _usersVM.CleanCachedItems();
            _groupsVM.CleanCachedItems();
        }

        /// <summary>
        /// Returns null when there is no owner view model, when the selection is not a user node,
        /// or when the selected user is the session user, so this method never passes the session
        /// user's ID to the delete command.
        /// </summary>
        private Guid? GetSelectedUserID()
        {
            Guid? userID = null;

            if (_usersViewModel != null)
            {
                UserTreeItemViewModel userTreeVM = _usersViewModel.SelectedItem as UserTreeItemViewModel;
                if (userTreeVM != null)
                {
                    if (!userTreeVM.IsSessionUser)
                    {
                        userID = userTreeVM.UserID;
                    }
                }
            }

            return userID;
        }


        /// <summary>
        /// Works like GetSelectedUserID but has no session check; the result is null unless a group
        /// node is selected.
        /// </summary>
        private Guid? GetSelectedGroupID()
        {
            Guid? groupId = null;
            if (_usersViewModel != null) 
            {
                GroupTreeItemViewModel groupTreeVM = _usersViewModel.SelectedItem as GroupTreeItemViewModel;
                if (groupTreeVM != null)
                {
                    groupId = groupTreeVM.GroupID;
                }
            }
            return groupId;
        }
        #endregion
    }
}
