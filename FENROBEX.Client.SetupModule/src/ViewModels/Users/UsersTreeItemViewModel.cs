/*
 * Holds the Users node of a server's tree: the user items under it and a dictionary from user ID
 * to item that mirrors Children for lookup. Adding replaces any item with the same ID and inserts
 * with a by-name comparer, while removals, updates and lookups go through the dictionary and
 * ignore unknown IDs. CleanCachedItems empties both together. The node's single menu item, Add
 * user, is built at construction from the permission check and the server's connection state in
 * the data service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class UsersTreeItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// Each method that changes Children changes this map too, so lookups find exactly the
        /// items shown.
        /// </summary>
        private readonly Dictionary<Guid, UserTreeItemViewModel> _usersMap;
        private readonly ISetupDialogController _setupDialogController;
        private readonly IDataService _dataService;

        public UsersTreeItemViewModel(TreeItemViewModel parent, ServerCompositeKey serverKey, IDataService dataService, ISetupDialogController setupDialogController)
        {
            Parent = parent;
            RootServerKey = serverKey;
            _dataService = dataService;
            _setupDialogController = setupDialogController;
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Setup_UsersCaption", "Users");
            _usersMap = new Dictionary<Guid, UserTreeItemViewModel>();
            CreateContextMenuItems();
        }

        /// <summary>
        /// An existing item with the same ID is first removed from both the map and Children, so
        /// Dictionary.Add cannot hit a duplicate key and the tree shows one entry per user. The new
        /// item is then inserted with the by-name comparer and recorded in the map afterwards.
        /// </summary>
        public void AddUser(UserTreeItemViewModel userVM)
        {
            try
            {
                UserTreeItemViewModel tmpUserVM;
                if (_usersMap.TryGetValue(userVM.UserID, out tmpUserVM))
                {
                    _usersMap.Remove(userVM.UserID);
                    Children.Remove(tmpUserVM);
                }

                Common.AddSorted(Children, userVM, new TreeItemViewModelComparerByName());
                _usersMap.Add(userVM.UserID, userVM);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// An unknown ID is ignored.
        /// </summary>
        public void RemoveUser(Guid userID)
        {
            UserTreeItemViewModel tmpUserVM = null;
            if (_usersMap.TryGetValue(userID, out tmpUserVM))
            {
                Children.Remove(tmpUserVM);
                _usersMap.Remove(userID);
            }
        }

        /// <summary>
        /// Passes the configuration changes and their statuses to the matching user item; for an
        /// unknown ID they are dropped.
        /// </summary>
        public void UpdateUser(Guid userID, IEnumerable<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> configurations)
        {
            UserTreeItemViewModel tmpUserVM = null;
            if (_usersMap.TryGetValue(userID, out tmpUserVM))
            {
                tmpUserVM.UpdateConfigurations(configurations);
            }
        }

        public bool TryGetUserTreeItem(Guid userID, out UserTreeItemViewModel userTreeItem)
        {
            return _usersMap.TryGetValue(userID, out userTreeItem);
        }

        public void CleanCachedItems()
        {
            Children.Clear();
            _usersMap.Clear();
        }

        /// <summary>
        /// The connection state comes from the data service's server record for RootServerKey, not
        /// from the parent node, and each state listed disables Add user. The change notification
        /// is raised even when permission is denied, so a cleared list is shown.
        /// </summary>
        protected override void CreateContextMenuItems()
        {
            try
            {
                if (MenuItems != null)
                {
                    MenuItems.Clear();
                }

                if (ServiceLocator.Current.GetInstance<ISecurityService>().IsUserManagementAllowed(RootServerKey))
                {
                    var server = _dataService.GetServer(RootServerKey);
                    BaseMenuItemViewModel t1 = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_AddUser", "Add user"), new DelegateCommand(() => _setupDialogController.AddUserCommand(RootServerKey)), null);
                    switch (server.ConnectionState)
                    {
                        case ConnectionState.None:
                        case ConnectionState.Initializing:
                        case ConnectionState.Reconnecting:
                        case ConnectionState.Disconnecting:
                        case ConnectionState.DISCONNECTED:
                            t1.IsEnabled = false;
                            break;
                    }
                    MenuItems = new ObservableCollection<BaseMenuItemViewModel>()
                {
                    t1
                };
                }
                this.RaisePropertyChanged("MenuItems");
            }
            catch (Exception err)
            {
                UILoggerUtils.LogException(err);
            }
        }
    }
}
