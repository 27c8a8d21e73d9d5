/*
 * Represents one user as a node in a server's users tree. It reads the user's display name and
 * admin/device flags from configuration parameter-value pairs and keeps a one-item context menu
 * for deleting the user. The constructor stores the data service, dialog controller, id, parent
 * and server key before calling InitData and then CreateContextMenuItems, because the menu needs
 * the server and the DisplayName that InitData sets. UpdateConfigurations applies later name
 * changes and rebuilds the menu. IsSessionUser and the menu both ask the server whether the
 * current display name is the logged-in session user.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class UserTreeItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// Used to look up the server for RootServerKey, both for the session-user check and for
        /// its connection state when the menu is built.
        /// </summary>
        private readonly IDataService _dataService;
      /// <summary>
      /// Supplies the delete command that the context menu item invokes with this node's server key
      /// and user id.
      /// </summary>
      private readonly ISetupDialogController _setupDialogController;
        public bool IsAdmin
        {
            get;
            set;
        }
        public bool IsDevice
        {
            get;
            set;
        }
        /// <summary>
        /// Derived in InitData from the two flags: 0 for an admin, 2 for a non-admin device user, 1
        /// for anyone else.
        /// </summary>
        public int UserType
        {
            get;
            set;
        }
        public Guid UserID
        {
            get;
            private set;
        }

        /// <summary>
        /// Any exception from the server lookup or the check is swallowed, so a failed lookup reads
        /// as false rather than failing the binding.
        /// </summary>
        public bool IsSessionUser
        {
            get
            {
                bool isSessionUser = false;
                try
                {
                    isSessionUser = _dataService.GetServer(RootServerKey).IsSessionUser(this.DisplayName);
                }
                catch
                {

                }
                return isSessionUser;
            }
        }

        #region Constructors
        /// <summary>
        /// Assignment order matters: _dataService, RootServerKey and DisplayName must all be set
        /// before CreateContextMenuItems runs, since it uses all three.
        /// </summary>
        public UserTreeItemViewModel(Guid id, TreeItemViewModel parent, ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterAndValue> configs, IDataService dataService, ISetupDialogController setupDialogController)
        {
            _setupDialogController = setupDialogController;
            _dataService = dataService;
            this.UserID = id;
            this.Parent = parent;
            RootServerKey = serverKey;
            IsAdmin = false;
            IsDevice = false;
            InitData(configs);
            CreateContextMenuItems();
        }

        /// <summary>
        /// Only the user-name parameter with status Updated changes DisplayName; other parameters
        /// and statuses are ignored, and a value that is not a string value leaves the name as it
        /// was. When several matching entries arrive, the last one wins.
        /// </summary>
        public void UpdateConfigurations(IEnumerable<Tuple<ConfigurationParameterAndValue, Infrastructers.Enums.DataUpdatedStatus>> configurations)
        {
            StandardConfiguration nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_USER_NAME, FENROBEXType.STRING);
            foreach (var c in configurations)
            {
                if (c.Item1.ConfigurationParameter.Equals(nameParm) && c.Item2 == Infrastructers.Enums.DataUpdatedStatus.Updated)
                {
                    FENROBEXValue<string> nameVal = c.Item1.ConfigurationValue as FENROBEXValue<string>;
                    if (nameVal != null)
                    {
                        DisplayName = nameVal.Value;
                    }
                }
            }
            // Rebuilt after a possible rename because the delete item's enabled state depends on
            // whether DisplayName is the session user's name.
            CreateContextMenuItems();
        }

        /// <summary>
        /// Reads the name, admin flag and device flag from the initial configuration set, matching
        /// each parameter by its enum and value type.
        /// </summary>
        private void InitData(IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            StandardConfiguration nameParm = new StandardConfiguration(StandardConfigurationEnum.STD_USER_NAME, FENROBEXType.STRING);
            var nameConfig = configurations.First(p => p.ConfigurationParameter.Equals(nameParm));
            if (nameConfig != null)
            {
                FENROBEXValue<string> nameVal = nameConfig.ConfigurationValue as FENROBEXValue<string>;
                if (nameVal != null)
                {
                    DisplayName = nameVal.Value;
                }
            }

            StandardConfiguration isAdminParm = new StandardConfiguration(StandardConfigurationEnum.AdminUser, FENROBEXType.BOOL);
            var isAdminConfig = configurations.First(p => p.ConfigurationParameter.Equals(isAdminParm));


            if (isAdminConfig != null)
            {
                FENROBEXValue<bool> isAdminVal = isAdminConfig.ConfigurationValue as FENROBEXValue<bool>;
                if (isAdminVal != null)
                {
                    IsAdmin = isAdminVal.Value;
                    RaisePropertyChanged(() => IsAdmin);
                }

                StandardConfiguration isDeviceParm = new StandardConfiguration(StandardConfigurationEnum.DeviceUser, FENROBEXType.BOOL);
                var isDeviceConfig = configurations.First(p => p.ConfigurationParameter.Equals(isDeviceParm));
                if (isDeviceConfig != null)
                {
                    FENROBEXValue<bool> isDevice = isDeviceConfig.ConfigurationValue as FENROBEXValue<bool>;
                    if (isDevice != null)
                    {
                        IsDevice = isDevice.Value;
                    }
                }


                // Admin takes precedence: a user flagged both admin and device gets 0; admin false
                // with device true gives 2; both false gives 1.
                if (IsAdmin)
                {
                    UserType = 0;
                }
                else if (IsDevice)
                {
                    UserType = 2;
                }
                else
                {
                    UserType = 1;
                }
                // UserType is a plain auto-property, so the change is announced by hand.
                RaisePropertyChanged(() => UserType);
            }
        }
        /// <summary>
        /// Context menu for the current item
        /// </summary>
        protected override void CreateContextMenuItems()
        {
            // Any exception here, including from the service locator or security service, is
            // logged and not rethrown.
            try
            {
                var server = _dataService.GetServer(this.RootServerKey);

                if (MenuItems != null)
                {
                    // Cleared first so that, when user management is not allowed on this server,
                    // the node shows no delete item.
                    MenuItems.Clear();
                }

                var securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
                if (securityService.IsUserManagementAllowed(RootServerKey))
                {
                    BaseMenuItemViewModel deleteMenuItem = new BaseMenuItemViewModel(
                        TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuCaption_DeleteUser", "Delete user"), new DelegateCommand(() => { _setupDialogController.DeleteUserCommand.Invoke(this.RootServerKey, this.UserID); }));

                    // In any state not listed here, the delete item stays enabled.
                    switch (server.ConnectionState)
                    {
                        case Infrastructers.Enums.ConnectionState.DISCONNECTED:
                        case Infrastructers.Enums.ConnectionState.Initializing:
                        case Infrastructers.Enums.ConnectionState.Authenticating:
                        case Infrastructers.Enums.ConnectionState.AuthenticatingProvision:
                        case Infrastructers.Enums.ConnectionState.Disconnecting:
                            deleteMenuItem.IsEnabled = false;
                            break;
                        case Infrastructers.Enums.ConnectionState.LoggedIn:
                            // When the logged-in session user has this display name, the item is
                            // disabled, so users cannot delete themselves.
                            if (server.IsSessionUser(DisplayName))
                            {
                                deleteMenuItem.IsEnabled = false;
                            }
                            break;
                    }
                    // A new collection is assigned and announced, so bindings pick up the
                    // replacement rather than relying on changes to the old one.
                    MenuItems = new ObservableCollection<BaseMenuItemViewModel>
                            {
                                deleteMenuItem
                        };
                    RaisePropertyChanged(() => MenuItems);
                }
            }
            catch (Exception exc)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(exc, false);
            }

        }
        #endregion
    }
}
