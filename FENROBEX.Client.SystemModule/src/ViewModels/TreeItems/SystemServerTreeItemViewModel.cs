/*
 * Builds the context menu and the top-panel "Actions" menu for a server node in the components
 * tree, picking items from the node's connection state and the security service's permissions, and
 * keeps per-component firmware-update flags current. The constructor resolves controllers and
 * services from the service locator and subscribes to permission, licence, server-data and
 * firmware events. Permission and licence events call RebuildMenues, server-data events for the
 * same root URL rebuild the top-panel menu, and show/hide events rebuild both menus. Both menu
 * builders share CreateActions: they compute the item list on the calling thread, then swap the
 * bound collection on the tree view's dispatcher and raise change notifications.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.FirmwareUpgrade;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModels.TreeItems {
    /// <summary>
    /// Class for <see cref="ServerTreeItemViewModel"/> interface implimentation.
    /// </summary>
    /// <seealso cref="FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree.ServerTreeItemViewModel" />
    internal class SystemServerTreeItemViewModel : ServerTreeItemViewModel {
        /// <summary>
        /// The controller
        /// </summary>
        private readonly ISystemController _systemController;
        /// <summary>
        /// The setup dialog controller
        /// </summary>
        private readonly ISetupDialogController _setupDialogController;
        /// <summary>
        /// The add component menu item
        /// </summary>
        private BaseMenuItemViewModel _addComponentMenuItem;
        /// <summary>
        /// The security service
        /// </summary>
        private ISecurityService _securityService;
        /// <summary>
        /// Whether the current user is an administrator of the root server
        /// </summary>
        private bool? _isAdmin;
        /// <summary>
        /// The common dialog controller
        /// </summary>
        private IDialogController _commonDialogController;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemServerTreeItemViewModel"/> class.
        /// </summary>
        /// <param name="treeView">The tree view.</param>
        /// <param name="serverKey">The server key.</param>
        /// <param name="configurationParameterAndValueContainer">The configuration parameterand value container.</param>
        /// <param name="connectionState">State of the connection.</param>
        /// <param name="supportRemoteServerHierarchy">if set to <c>true</c> [support remote server hierarchy].</param>
        /// <param name="dataservice">The dataservice.</param>
        /// <param name="treeItemFactory">The tree item factory.</param>
        /// <param name="rootServerKey">The root server key.</param>
        /// <param name="parentServerKey">The parent server key.</param>
        public SystemServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, ConnectionState connectionState, bool supportRemoteServerHierarchy, IDataService dataservice, ITreeItemFactory treeItemFactory, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null) : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServerHierarchy, dataservice, treeItemFactory, rootServerKey, parentServerKey) {
            // Every resolution and subscription sits in one try, so if any step throws, the
            // exception is only logged, the fields after that step stay null and the instance is
            // still constructed.
            try {
                var locator = ServiceLocator.Current;
                _systemController = locator.GetInstance<ISystemController>();
                _setupDialogController = locator.GetInstance<ISetupDialogController>();

                // The aggregator is needed only for the subscriptions below, so it is kept in a
                // local rather than a field.
                IEventAggregator ea = locator.GetInstance<IEventAggregator>();
                _commonDialogController = locator.GetInstance<IDialogController>();
                _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();

                // Both permission-related events go to the same handler, which runs synchronously
                // on the publishing thread; the final false asks Prism to keep only a weak
                // reference, so these subscriptions alone do not keep this item alive.
                ea.GetEvent<Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent.UserAuthorizedOperationsUpdatedEvent>().Subscribe(OnPermissionUpdate, ThreadOption.PublisherThread, false);
                ea.GetEvent<Client.Infrastructers.Events.LicenseChangedEvent.ServerLicenseUpdatedEvent>().Subscribe(OnPermissionUpdate, ThreadOption.PublisherThread, false);
                // The one-argument Subscribe uses Prism's defaults: publisher thread and a weak
                // reference, the same as the two calls above.
                ea.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerConfigurationsChanged);
                ea.GetEvent<FirmwareUpgradeEvent>().Subscribe(OnServerDeviceVersionUpgrade);
                // Admin status here is checked against the root server's key, not this node's
                // ServerKey, and the nullable result is stored as returned.
                _isAdmin = _securityService.IsAdmin(RootServerKey);
            } catch (Exception exc) {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Creates the context menu items.
        /// </summary>
        protected override void CreateContextMenuItems() {
            // The action list is built outside the dispatcher call; only the replacement of
            // MenuItems runs synchronously on the tree view's dispatcher, so the bound collection
            // changes on that thread.
            try {
                List<BaseMenuItemViewModel> menuItems = this.CreateActions();
                _treeView.Dispatcher.Invoke(() => {
                    try {
                        // The old collection is emptied before the property is replaced, and an
                        // empty action list leaves MenuItems null rather than an empty collection.
                        if (MenuItems != null) {
                            MenuItems.Clear();
                        }
                        MenuItems = null;
                        if (menuItems.Count > 0) {
                            MenuItems = new ObservableCollection<BaseMenuItemViewModel>(menuItems);
                        }
                        // IsMenuAvailable is notified together with MenuItems, so bindings to
                        // either re-read after the swap.
                        RaisePropertyChanged("MenuItems", "IsMenuAvailable");
                    } catch (Exception e) {
                        UILoggerUtils.LogException(e);
                    }
                });
            } catch (Exception exc) {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Создаёт команды действий из выбранного контекстного меню.
        /// </summary>
        /// <returns>Список команд действий</returns>
        private List<BaseMenuItemViewModel> CreateActions() {
            // Items are collected per connection state, then the "Disconnect server" item is
            // considered for every state. Example: LoggedIn, no add permission, local server not
            // hideable, Parent null, authorization supported, isAdmin true, server empty, not
            // inner and no parent key gives [Logout, Delete server, Disconnect server].
            List<BaseMenuItemViewModel> actions = new List<BaseMenuItemViewModel>();
            // Unlike the constructor, this resolves the service again and asks about this node's
            // ServerKey rather than RootServerKey.
            ISecurityService securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
            bool canAddComponents = securityService.CanAddComponents(this.ServerKey);
            bool? isAdmin = securityService.IsAdmin(this.ServerKey);

            switch (this.ConnectionState) {
                // Add-component items require CanAddComponents. The "existing database" item also
                // requires CanAddExistingComponents and that the server is not remote in the sense
                // of IsRemoteServer(key), meaning its RootServer is the server itself.
                case ConnectionState.LoggedIn:
                    if (canAddComponents) {
                        BaseMenuItemViewModel action = this.BuilAddComponentMenuItem();
                        
                        actions.Add(action);

                        Server server = this._dataService.GetServer(ServerKey);
                        if (!this.IsRemoteServer(this.ServerKey) && securityService.CanAddExistingComponents(ServerKey)) {
                            BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_ServerTreeItem_AddComponentWithExistingDBCommandCaption", "Add a component based on existing database"), new DelegateCommand(() => {
                                _setupDialogController.AddComponentWithExistingDBCommand(ServerKey);
                            }));
                            actions.Add(menuItem);
                        }
                    }
                    // The hide/show toggle appears only when TreeUtils allows hiding the local
                    // server; its caption follows the current HideLocal flag, and its command
                    // passes the opposite state.
                    if (TreeUtils.IsLocalServerHideable(_treeView)) {
                        if (!Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.HideLocal) {
                            BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsHideLocalServer", "Hide local server"), new DelegateCommand(() => {
                                TreeUtils.HideLocalSever(true);
                            }));
                            actions.Add(menuItem);
                        } else {
                            BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsShowLocalServer", "Show local server"), new DelegateCommand(() => {
                                TreeUtils.HideLocalSever(false);
                            }));
                            actions.Add(menuItem);
                        }
                    }
                    // Logout and delete are offered only on top-level nodes (Parent null) whose
                    // server supports authorization. Delete also needs isAdmin to be true (null
                    // counts as not admin), a known server that IsEmpty reports empty, and a node
                    // that is not an inner server.
                    if (Parent == null && securityService.IsSupportAutorization(ServerKey)) {
                        BaseMenuItemViewModel menuItem;
                        menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsLogout", "Logout"), new DelegateCommand(() => {
                            _commonDialogController.Logout(this.ServerKey);
                        }));
                        actions.Add(menuItem);
                        if (isAdmin.HasValue && isAdmin.Value) {
                            Server server = this._dataService.GetServer(ServerKey);
                            if (server != null && server.IsEmpty()) {
                                menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsDeleteServer", "Delete server"), new DelegateCommand(() => {
                                    _setupDialogController.DeleteServerDataBaseCommand(ServerKey);
                                }));
                                if (!IsInnerServer) {
                                    actions.Add(menuItem);
                                }
                            }
                        }
                    }
                    break;
                // Login is offered only for a top-level, non-inner node whose own key equals the
                // root server key; a disconnected child server gets no state-specific item.
                case ConnectionState.DISCONNECTED:
                    if (!IsInnerServer && Parent == null) {
                        if (RootServerKey.Equals(this.ServerKey)) {
                            BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsLogin", "Login"), new DelegateCommand(() => {
                                _commonDialogController.Login(this.ServerKey);
                            }));
                            actions.Add(menuItem);
                        }
                    }
                    break;
                // Create and attach are offered only for non-inner nodes for which the
                // parameterless IsRemoteServer holds, that is, nodes with no tree parent.
                case ConnectionState.ServerNotExists:
                    if (!IsInnerServer && this.IsRemoteServer()) {
                        BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsCreateDBServer", "Create  server"), new DelegateCommand(() => {
                            _systemController.AttachDatabase(ServerKey);
                        }));
                        if (IsInnerServer) {
                            menuItem.IsEnabled = false;
                        }

                        actions.Add(menuItem);

                        menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsAtthachDBServer", "Attach  server"), new DelegateCommand(() => {
                            _systemController.AttachServerDatabase(ServerKey);
                        }));
                        if (IsInnerServer) {
                            menuItem.IsEnabled = false;
                        }

                        actions.Add(menuItem);
                    }
                    break;
                // The upgrade item is added whenever an upgrade is required, with no permission
                // check in this method.
                case ConnectionState.ServerUpgradeRequiered:
                    BaseMenuItemViewModel item = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeServerActions_Upgrade", "Upgrade"),
                        new DelegateCommand(() => {
                            _systemController.UpgradeServer(ServerKey);
                        }));
                    actions.Add(item);
                    break;
            }
            // Disconnect is offered only for items created without a parent server key and not
            // marked inner. Example: an item built with parentServerKey set never gets it,
            // whatever its connection state.
            if (!_parentServerKey.HasValue) {
                BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_DisconnectServer", "Disconnect server"), new DelegateCommand(() => {
                    this.UnlinkServer();
                }));
                if (!IsInnerServer) {
                    actions.Add(menuItem);
                }
            }
            return actions;
        }

        /// <summary>
        /// Determines whether [is remote server] [the specified server key].
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <returns><c>true</c> if [is remote server] [the specified server key]; otherwise, <c>false</c>.</returns>
        private bool IsRemoteServer(ServerCompositeKey serverKey) {
            // A server unknown to the data service counts as not remote; otherwise it is remote
            // when its RootServer is a different object than itself.
            Server server = this._dataService.GetServer(serverKey);
            if (server == null) {
                return false;
            }
            return server.RootServer != server;
        }

        /// <summary>
        /// Determines whether [is remote server].
        /// </summary>
        /// <returns><c>true</c> if this instance is remote server; otherwise, <c>false</c>.</returns>
        private bool IsRemoteServer() {
            // This overload ignores the data service and looks only at the tree: any item with no
            // parent counts as remote.
            return this.Parent == null;
        }

        /// <summary>
        /// Unlinks the server.
        /// </summary>
        private void UnlinkServer() {
            // The controller can be null when the constructor's try stopped before resolving it,
            // so the delete request is skipped in that case.
            if (this._setupDialogController != null) {
                this._setupDialogController.DeleteServerCommand(this.ServerKey);
            }
        }

        /// <summary>
        /// Called when [permission update].
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnPermissionUpdate(ServerDataUpdatedEventArgs args) {
            // Exceptions are logged here because the handler runs on the publishing thread, and
            // they would otherwise reach the event publisher.
            try {
                RebuildMenues();
            } catch (Exception exc) {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Creates the top panel menu items.
        /// </summary>
        protected override void CreateTopPanelMenuItems() {
            // The top panel has one "Actions" entry with no command; its children are the
            // context-menu actions plus delete/detach when components are selected.
            try {
                List<BaseMenuItemViewModel> menuItems = new List<BaseMenuItemViewModel>();
                List<BaseMenuItemViewModel> actions = this. CreateActions();
                // Delete and detach need at least one selected component under this server and
                // CanDeleteComponents on the root server. Both call DeleteComponents and differ
                // only in the last flag (true for delete, false for detach), and each command
                // reads the selection again when it runs.
                IEnumerable<Guid> selectedComponents = GetSelectedComponents(this.ServerKey);
                if (selectedComponents != null && selectedComponents.Count() > 0 && this._securityService.CanDeleteComponents(RootServerKey)) {
                    BaseMenuItemViewModel action = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsDeleteComponents", "Delete component(s)"), new DelegateCommand(() => {
                        this._systemController.DeleteComponents(this.ServerKey, this.GetSelectedComponents(), true);
                    }));
                    actions.Add(action);
                    action = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsDetachComponents", "Detach"), new DelegateCommand(() => {
                        this._systemController.DeleteComponents(this.ServerKey, this.GetSelectedComponents(), false);
                    }));
                    actions.Add(action);
                }

                string caption = TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActions", "Actions");
                BaseMenuItemViewModel mainManu = new BaseMenuItemViewModel(caption, null);
                menuItems.Add(mainManu);

                // The actions are passed as the invocation argument. An empty list sets
                // TopPanelMenuItems to null; otherwise the actions become children of the single
                // "Actions" item, and the collection holds only that item.
                _treeView.Dispatcher.Invoke((new Action<List<BaseMenuItemViewModel>>((acts) => {
                    try {
                        if (TopPanelMenuItems != null) {
                            TopPanelMenuItems.Clear();
                        }
                        if (acts == null || acts.Count == 0) {
                            TopPanelMenuItems = null;
                        } else {
                            foreach (var act in acts) {
                                mainManu.Children.Add(act);
                            }
                            TopPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>(menuItems);
                        }
                        RaisePropertyChanged("TopPanelMenuItems");
                    } catch (Exception e) {
                        UILoggerUtils.LogException(e);
                    }
                })), new object[] { actions });
            } catch (Exception exc) {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Builds the add component menu item.
        /// </summary>
        /// <returns></returns>
        private BaseMenuItemViewModel BuilAddComponentMenuItem() {

            // Three shapes are built. If the server has remote servers and the application type is
            // FENROBEXOnline, a parent "Add component to" gets one child for this server and one
            // per logged-in remote server. Otherwise a single "Add component" command for this
            // server is built. For non-admins, each command item is enabled only when writable
            // tags exist, and a tooltip explains why it is disabled.
            Server server = this._dataService.GetServer(ServerKey);
            BaseMenuItemViewModel menuItem = null;

            // This relies on GetServer returning a server for ServerKey: the result is used
            // directly, and an exception would reach the menu builders' catch blocks. Count()
            // enumerates the remote-server sequence once just to test for emptiness.
            IEnumerable<Server> serversList = server.GetAllRemoteServers();
            if (serversList != null && serversList.Count() != 0) {
                if(Client.Infrastructers.Globals.FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.FENROBEXOnline) {
                    menuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuItem_AddComponentToServer", "Add component to"), null);
                    BaseMenuItemViewModel innerMenuItem = new BaseMenuItemViewModel(server.GetVirtualName(), new DelegateCommand(() => {
                        this._setupDialogController.AddComponentCommand(ServerKey, null);
                    }));
                    // In the online branch, admin status is read from the root server. For a
                    // non-admin, the item is still listed but disabled when the root server has no
                    // writable tags.
                    if (!server.RootServer.IsAdmin()) {
                        menuItem.Children.Add(innerMenuItem);
                        bool hasTags = HasTagsToAddComponent(server);
                        innerMenuItem.IsEnabled = hasTags;
                        if (!hasTags) {
                            innerMenuItem.ToolTip = TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuItem_HasNoTagsToAddComponents", "Tags should be defined in order to allow to this user to add components");
                        }
                    } else {
                        menuItem.Children.Add(innerMenuItem);
                    }
                    // Only remote servers that are currently LoggedIn get a child. Each lambda
                    // captures its own loop variable, so each command targets that server's key.
                    // Example: two remote servers with one logged in gives children for this
                    // server plus that one.
                    foreach (Server serv in serversList) {
                        if (serv.ConnectionState == ConnectionState.LoggedIn) {
                            innerMenuItem = new BaseMenuItemViewModel(serv.GetVirtualName(), new DelegateCommand(() => {
                                this._setupDialogController.AddComponentCommand(serv.GetServerCompositeKey(), null);
                            }));
                            // The tag check for remote children uses server.RootServer, which
                            // gives the same answer as the check above because
                            // HasTagsToAddComponent always reads the root server's tags.
                            if (!server.RootServer.IsAdmin()) {
                                menuItem.Children.Add(innerMenuItem);
                                bool hasTags = HasTagsToAddComponent(server.RootServer);
                                innerMenuItem.IsEnabled = hasTags;
                                if (!hasTags) {
                                    innerMenuItem.ToolTip = TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuItem_HasNoTagsToAddComponents", "Tags should be defined in order to allow to this user to add components");
                                }
                            } else {
                                menuItem.Children.Add(innerMenuItem);
                            }
                        }
                    }
                } else {
                    string caption = TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuItem_AddComponent", "Add component");
                    menuItem = new BaseMenuItemViewModel(caption, new DelegateCommand(() => {
                        this._setupDialogController.AddComponentCommand(ServerKey, null);
                    }));
                    // Outside the online branch, admin status is read from this server itself
                    // rather than its root.
                    if (!server.IsAdmin()) {
                        bool hasTags = HasTagsToAddComponent(server);
                        menuItem.IsEnabled = hasTags;
                        if (!hasTags) {
                            menuItem.ToolTip = TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuItem_HasNoTagsToAddComponents", "Tags should be defined in order to allow to this user to add components");
                        }
                    }
                }
            } else {
                string caption = TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuItem_AddComponent", "Add component");
                menuItem = new BaseMenuItemViewModel(caption, new DelegateCommand(() => {
                    this._setupDialogController.AddComponentCommand(ServerKey, null);
                }));
                if (!server.IsAdmin()) {
                    bool hasTags = HasTagsToAddComponent(server);
                    menuItem.IsEnabled = hasTags;
                    if (!hasTags) {
                        menuItem.ToolTip = TranslationManager.Instance.TranslateOrSetDefault("Setup_MenuItem_HasNoTagsToAddComponents", "Tags should be defined in order to allow to this user to add components");
                    }
                }
            }
            // The field is overwritten on each build, so it always refers to the item from the
            // latest CreateActions call.
            this._addComponentMenuItem = menuItem;
            return menuItem;
        }

        /// <summary>
        /// Determines whether [has tags to add component] [the specified server].
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        private static bool HasTagsToAddComponent(Server server) {
            // Tags are read from the given server's root, whichever server is passed in; a null or
            // empty tag sequence yields false.
            IEnumerable<ConfigurationParameterBase> tags = server.RootServer.WritableTags.GetTags();
            return tags != null && tags.Count() > 0;
        }

        /// <summary>
        /// Called when [server configurations changed].
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnServerConfigurationsChanged(BaseDataUpdatedEventArgs args) {
            try {
                // The work runs synchronously on _dispatcher. A matching root URL is required for
                // the RemoteServersAllowed notification and for the top-panel rebuild on add,
                // remove or update events. Show/hide events rebuild both menus for any server,
                // since that check sits outside the root URL test.
                this._dispatcher.Invoke(() => {
                    if (this.RootServerKey.RootURL == args.ServerKey.RootURL) {
                        this.RaisePropertyChanged("RemoteServersAllowed");
                    if (args is ServerRemovedEventArgs || args is ServerAddedEventArgs || args is ServerDataUpdatedEventArgs) {
                            CreateTopPanelMenuItems();
                        }
                    }
                    if (args is ServerShowHideEventArg) {
                        this.CreateContextMenuItems();
                        this.CreateTopPanelMenuItems();
                    }
                });
            } catch (Exception exc) {
                UILoggerUtils.LogException(exc);
            }
        }

        /// <summary>
        /// Called when [server device version upgrade].
        /// </summary>
        /// <param name="args">The <see cref="FirmwareUpgradeEventArgs"/> instance containing the event data.</param>
        private void OnServerDeviceVersionUpgrade(FirmwareUpgradeEventArgs args) {
            try {
                // Only events for this item's root URL are applied. Each component in
                // _allComponentsMap whose id appears in the event gets the flag set and the new
                // version; any other component has the flag cleared. Example: map {A, B}, event
                // {A: 2.1} leaves A flagged with 2.1 and B unflagged.
                if (RootServerKey.RootURL == args.Server.RootURL) {
                    foreach (var pair in this._allComponentsMap) {
                        SystemComponentTreeItemViewModel comp = pair.Value as SystemComponentTreeItemViewModel;
                        if (args.ComponentIdsAndVersions.TryGetValue(pair.Key, out Version newVersion)) {
                            if (comp != null) {
                                comp.FirmareUpdateAvailable = true;
                                comp.FirmwareVersion = newVersion;
                            }
                        } else {
                            comp.FirmareUpdateAvailable = false;
                        }
                    }
                }
            } catch (Exception exc) {
                UILoggerUtils.LogException(exc);
            }
        }
    }
}
