/*
 * Drives the users and groups setup view: it keeps one tree node per viewable root server and
 * opens a workspace for whatever tree item is selected. Server-data, authorized-operations and
 * license events all arrive at UpdateTreeData, which moves onto the dispatcher thread captured at
 * construction. From there it adds, removes, refreshes or selects nodes, dropping any server the
 * security service no longer allows to be viewed. _rootServersMap and RootServers are kept in
 * step, so every add and remove touches both. Changing SelectedItem lets the old workspace deal
 * with pending edits, cleans it up, then builds the new one; selection events set the item and
 * workspace directly.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.CommonUI.Security;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    /// <summary>
    /// Each import gets its own instance rather than a shared one.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UsersViewModel : BaseNamedViewModel
    {
        #region Private Variables
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Maps a root server's key to its tree node. It holds the same nodes as RootServers and is
        /// used to find a node from an event's key or from an item's RootServerKey.
        /// </summary>
        private readonly Dictionary<ServerCompositeKey, UsersServerTreeItemViewModel> _rootServersMap;
        #endregion

        #region Constructors
        /// <summary>
        /// Must run on the UI thread: _dispatcher is taken from the constructing thread, and every
        /// later tree change is marshalled back to it.
        /// </summary>
        [ImportingConstructor]
        public UsersViewModel(IEventAggregator eventAggregator,
            IDataService dataService, ILoggerFacade logger,IDialogController dialogController,ISetupDialogController setupDialogController
            , IUsersAndGroupsService usersAndGroupsService,ISecurityService securityService)
               : base("Users/Groups")
        {
            _eventAggregator = eventAggregator;
            string displayname = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Users_ModuleDisplayName", "Users/Groups");
            ToolbarSettings toolbarSettingsData = new ToolbarSettings(displayname, string.Empty,
                  Client.Infrastructers.Enums.ToolBarLocation.LeftAligned, Globals.UsersViewIndex, "");
            ViewToken = new ViewToken("SetupUsers", "SetupMainRegion", toolbarSettingsData, Data.Permissions.Enums.SecurityActions.View);

            DisplayName = displayname;
            _logger = logger;
            _dataService = dataService;
            _dialogController = dialogController;
            _setupDialogController = setupDialogController;
            _usersAndGroupsService = usersAndGroupsService;
            // Dispatcher of the constructing thread; all map, tree and workspace changes are
            // routed through it.
            _dispatcher = Dispatcher.CurrentDispatcher;
            RootServers = new System.Collections.ObjectModel.ObservableCollection<TreeItemViewModel>();
            _rootServersMap = new Dictionary<ServerCompositeKey, UsersServerTreeItemViewModel>();

            // All three events share one handler, which takes the base event-args type and
            // dispatches on the runtime type; events may be published from any thread.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(UpdateTreeData);
            _eventAggregator.GetEvent<UserAuthorizedOperationsUpdatedEvent>().Subscribe(UpdateTreeData);
            _eventAggregator.GetEvent<Infrastructers.Events.LicenseChangedEvent.ServerLicenseUpdatedEvent>().Subscribe(UpdateTreeData);
            _securityService = securityService;
        }

        public ViewToken ViewToken { get; set; }

        #endregion

        #region Public Parameters

        /// <summary>
        /// Bound as the tree's roots; only root servers are added here, each at most once.
        /// </summary>
        public ObservableCollection<TreeItemViewModel> RootServers { get; private set; }

        private TreeItemViewModel _selectedTreeItem;
        public TreeItemViewModel SelectedItem
        {
            get
            {
                return _selectedTreeItem;
            }
            // Only a real change does work. The owning server is found by the item's
            // RootServerKey; if that key is not in the map, SelectedServer keeps its old value.
            // The workspace is then rebuilt, and any exception is logged and swallowed.
            set
            {
                try
                {
                    if (_selectedTreeItem != value)
                    {
                        _selectedTreeItem = value;
                        if (_selectedTreeItem == null)
                        {
                            SelectedServer = null;
                        }
                        else
                        {
                            UsersServerTreeItemViewModel usvm = null;
                            if (_rootServersMap.TryGetValue(_selectedTreeItem.RootServerKey, out usvm))
                            {
                                SelectedServer = usvm;
                            }
                        }
                        UILoggerUtils.Log("Users:server selected", LogLevel.Info, true);
                        SetCurrenrWorkspace();
                    }
                }
                catch (Exception exc)
                {
                    UILoggerUtils.LogException(exc, false);
                }

            }
        }


        private UsersServerTreeItemViewModel _selectedServer;
        public UsersServerTreeItemViewModel SelectedServer
        {
            get
            {
                return _selectedServer;
            }
            // Assigning a server with the same ServerKey as the current one is a no-op with no
            // notification, even if it is a different object; null is always stored.
            private set
            {
                try
                {
                    if (_selectedServer != null && value != null)
                    {
                        if (_selectedServer.ServerKey.Equals(value.ServerKey))
                        {
                            return;
                        }
                    }
                    _selectedServer = value;
                    RaisePropertyChanged(() => SelectedServer);
                }
                catch (Exception exc)
                {
                    UILoggerUtils.LogException(exc, false);
                }
            }
        }

        private IDialogController _dialogController ;
        private ISetupDialogController _setupDialogController ;

        private SetupWorkspaceViewModel _currentWorkspace;
        public SetupWorkspaceViewModel CurrentWorkspace
        {
            get
            {
                return _currentWorkspace;
            }
            set
            {
                _currentWorkspace = value;
                RaisePropertyChanged("CurrentWorkspace");
            }
        }
        private IDataService _dataService;
        private ILoggerFacade _logger;
        private Dispatcher _dispatcher;

        /// <summary>
        /// Forwards the current workspace's save command and is null when no workspace is open;
        /// because it is computed, each workspace switch raises its change notification by hand.
        /// </summary>
        public ICommand SaveWorkSpaceCommand
        {
            get
            {
                return CurrentWorkspace?.SaveWorkspaceCommand;
            }
        }

        /// <summary>
        /// False when no workspace is open and for the users and groups folder workspaces, so
        /// saving is only offered for server, user and group workspaces.
        /// </summary>
        public bool IsSaveWorkSpaceCommandAvailable
        {
            get
            {
                return CurrentWorkspace != null && !(CurrentWorkspace is UsersGroupsWorkspaceViewModel);
            }
        }

        private IUsersAndGroupsService _usersAndGroupsService;

        #endregion

        private ISecurityService _securityService;

        #region Private Methods
        /// <summary>
        /// Entry point for all subscribed events. ServerAdded events add a node only when the View
        /// action is Allowed. For every other event, a server whose View check is not Allowed is
        /// removed first, with an empty id list, whatever the event type. Remaining events go to
        /// removal, user or group selection, or UpdateServer.
        /// </summary>
        private void UpdateTreeData(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (!_dispatcher.CheckAccess())
                {
                    // The server map is only touched on the dispatcher thread.
                    _dispatcher.Invoke(new Action<BaseDataUpdatedEventArgs>(UpdateTreeData), args);
                    // The re-invoked call has already handled args on the UI thread, so the
                    // background call stops here instead of handling it a second time.
                    return;
                }
                if (args is ServerAddedEventArgs)
                {
                    if (_securityService.Validate(Data.Permissions.Enums.SecurityActions.View, args.ServerKey.InnerID, args.ServerKey.RootURL) == Data.Permissions.Enums.SecurityState.Allowed)
                    {
                        UILoggerUtils.Log("UsersViewModel:Add new server " + args.ServerKey.ToString(), LogLevel.Info, false);
                        AddServer(args as ServerAddedEventArgs);
                    }
                }
                else
                {
                    if (_securityService.Validate(Data.Permissions.Enums.SecurityActions.View, args.ServerKey.InnerID, args.ServerKey.RootURL) != Data.Permissions.Enums.SecurityState.Allowed)
                    {
                        RemoveServer(new ServerRemovedEventArgs(args.ServerKey, args.ParentServerKey, new List<Guid>()));
                    }
                    else if (args is ServerRemovedEventArgs)
                    {
                        RemoveServer(args as ServerRemovedEventArgs);
                    }
                    else if (args is SelectUserEventArgs)
                    {
                        SelectUserTreeItem(args as SelectUserEventArgs);
                    }
                    else if (args is SelectGroupEventArgs)
                    {
                        SelectGroupTreeItem(args as SelectGroupEventArgs);
                    }
                    else
                    {
                        UpdateServer(args);
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }
        }

        /// <summary>
        /// A server not yet in the map is added on the fly when viewing is allowed and the data
        /// service returns it, using its current connection state and parameters. Only a transition
        /// into LoggedIn starts a users-and-groups refresh. For example, Authenticating then
        /// LoggedIn refreshes once, while a second LoggedIn update does not.
        /// </summary>
        private void UpdateServer(BaseDataUpdatedEventArgs data)
        {
            UsersServerTreeItemViewModel usvm = null;
            if (!_rootServersMap.TryGetValue(data.ServerKey, out usvm))
            {
                if (_securityService.Validate(Data.Permissions.Enums.SecurityActions.View, data.ServerKey.InnerID, data.ServerKey.RootURL) == Data.Permissions.Enums.SecurityState.Allowed)
                {
                    var server = _dataService.GetServer(data.ServerKey);
                    if (server != null)
                    {
                        usvm = AddServer(new ServerAddedEventArgs(data.ServerKey, server.ConnectionState, server.GetParameterAndValueContainer(), null));
                    }
                }
                
            }
            if (usvm != null)
            {
                // Captured before UpdateData so the incoming state can be compared with the one
                // the node had until now.
                ConnectionState oldState = usvm.ConnectionState;
                usvm.UpdateData(data);
                if (data is ServerDataUpdatedEventArgs)
                {
                    ConnectionState state = (data as ServerDataUpdatedEventArgs).ServerConnectionState;
                    if (oldState != state)
                    {
                        if (state == ConnectionState.LoggedIn)
                        {
                            _usersAndGroupsService.BeginInvokeUsersAndGroupsRefresh(data.ServerKey);
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Only root servers are removed; an event with a parent key leaves the tree untouched. The
        /// removal is queued at Background priority and not awaited, so the node disappears after
        /// this call returns.
        /// </summary>
        private void RemoveServer(ServerRemovedEventArgs args)
        {
            if (_rootServersMap.ContainsKey(args.ServerKey))
            {
                if (!args.ParentServerKey.HasValue)
                {//if this is a root server
                    _dispatcher.BeginInvoke(new Action<ServerRemovedEventArgs>(RemoveServerHandler), DispatcherPriority.Background, args);
                }
            }
        }
        /// <summary>
        /// Looks the key up again because the map may have changed between queuing and running; a
        /// second removal for the same key finds nothing and does nothing.
        /// </summary>
        private void RemoveServerHandler(ServerRemovedEventArgs args)
        {
            try
            {
                UsersServerTreeItemViewModel usvm = null;
                if (_rootServersMap.TryGetValue(args.ServerKey, out usvm))
                {
                    _rootServersMap.Remove(args.ServerKey);
                    RootServers.Remove(usvm);
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }

        }
        /// <summary>
        /// Child servers get no node and yield null. Root adds run synchronously on the dispatcher
        /// so the caller, such as UpdateServer, gets the new node back; Invoke returns object,
        /// hence the cast.
        /// </summary>
        private UsersServerTreeItemViewModel AddServer(ServerAddedEventArgs args)
        {
            object o = null;
            if (!args.ParentServerKey.HasValue)
            {//if this is a root server
                o = _dispatcher.Invoke(new Func<ServerAddedEventArgs, UsersServerTreeItemViewModel>(AddRootServerHandler), args);
            }
            return o as UsersServerTreeItemViewModel;
        }
        /// <summary>
        /// A key already in the map returns null and changes nothing, so a repeated added event
        /// cannot create a second node. The first root server added becomes the selection, which
        /// also opens its workspace through the SelectedItem setter. A server that is already
        /// logged in gets its users and groups loaded here, since no later change into LoggedIn
        /// will trigger it.
        /// </summary>
        private UsersServerTreeItemViewModel AddRootServerHandler(ServerAddedEventArgs args)
        {
            UsersServerTreeItemViewModel usvm = null;
            try
            {
                if (!_rootServersMap.ContainsKey(args.ServerKey))
                {
                    usvm = new UsersServerTreeItemViewModel(args.ServerKey, args.ServerConfigurations, args.ServerConnectionState, _dialogController, _setupDialogController, _dataService, this);
                    _rootServersMap.Add(args.ServerKey, usvm);

                    RootServers.Add(usvm);

                    if (RootServers.Count == 1)
                    {
                        SelectedItem = usvm;
                    }
                  

                    if (args.ServerConnectionState == ConnectionState.LoggedIn)
                    {
                        _usersAndGroupsService.BeginInvokeUsersAndGroupsRefresh(args.ServerKey);
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }
            return usvm;
        }

        private void SelectUserTreeItem(SelectUserEventArgs data)
        {
            UsersServerTreeItemViewModel usvm = null;
            UserTreeItemViewModel utivm = null;
            ServerCompositeKey? compositeKey = null;
            if (_rootServersMap.Count > 0)
            {
                // Matches the server by RootURL alone, ignoring the rest of the key; if several
                // keys share the URL, the first one found is used.
                compositeKey = _rootServersMap.Keys.Where(serverKey => serverKey.RootURL.Equals(data.ServerKey.RootURL)).First();
            }
            // Nothing happens if the server has no node or the node has no user with this id.
            if ((compositeKey.HasValue) && _rootServersMap.TryGetValue(compositeKey.Value, out usvm))
            {
                if (usvm.TryGetUserTreeItem(data.ID, out utivm))
                {
                    _dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // Writes the backing field instead of SelectedItem, which skips the
                            // setter's save-and-rebuild step. The workspace is built here with
                            // selection indexes instead, and SelectedItem is announced afterwards
                            // so the tree shows the new selection.
                            _selectedTreeItem = utivm;
                            UsersServerTreeItemViewModel ust = null;
                            if (_rootServersMap.TryGetValue(_selectedTreeItem.RootServerKey, out ust))
                            {
                                SelectedServer = ust;
                            }



                            var selectionIndexes = new UserGroupWorkspaceSelectionIdexes();
                            // Admins open the first section (index 0) and others the second (index
                            // 1); the permission tab stays at 0.
                            selectionIndexes.SelectedSectionIndex = data.IsAdmin ? 0 : 1;
                            if (CurrentWorkspace != null)
                            {
                                // The old workspace is cleaned up before the new one replaces it.
                                CurrentWorkspace.CleanUp();
                            }
                            CurrentWorkspace = new UserWorkspaceViewModel(utivm.RootServerKey, utivm.UserID, utivm.DisplayName, _usersAndGroupsService, _eventAggregator, _logger, _setupDialogController, selectionIndexes);
                            RaisePropertyChanged("SelectedItem");
                            RaisePropertyChanged(() => IsSaveWorkSpaceCommandAvailable);
                            RaisePropertyChanged(() => SaveWorkSpaceCommand);
                        }
                        catch (Exception exc)
                        {
                            UILoggerUtils.LogException(exc, false);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Same steps as SelectUserTreeItem, but for a group node looked up by group id, opening a
        /// group workspace.
        /// </summary>
        private void SelectGroupTreeItem(SelectGroupEventArgs data)
        {
            UsersServerTreeItemViewModel usvm = null;
            GroupTreeItemViewModel gtivm = null;
            ServerCompositeKey? compositeKey = null;
            if (_rootServersMap.Count > 0)
            {
                compositeKey = _rootServersMap.Keys.Where(serverKey => serverKey.RootURL.Equals(data.ServerKey.RootURL)).First();
            }
            if ((compositeKey.HasValue) && _rootServersMap.TryGetValue(compositeKey.Value, out usvm))
            {
                if (usvm.TryGetGroupTreeItem(data.ID, out gtivm))
                {
                    _dispatcher.Invoke(() =>
                    {
                        try
                        {
                            _selectedTreeItem = gtivm;
                            UsersServerTreeItemViewModel ust = null;
                            if (_rootServersMap.TryGetValue(_selectedTreeItem.RootServerKey, out ust))
                            {
                                SelectedServer = ust;
                            }


                            var selectionIndexes = new UserGroupWorkspaceSelectionIdexes();
                            selectionIndexes.SelectedSectionIndex = data.IsAdmin ? 0 : 1;
                            if (CurrentWorkspace != null)
                            {
                                CurrentWorkspace.CleanUp();
                            }
                            CurrentWorkspace = new GroupWorkspaceViewModel(gtivm.RootServerKey, gtivm.GroupID, gtivm.DisplayName, _usersAndGroupsService, _eventAggregator, _logger, _setupDialogController, selectionIndexes);
                            RaisePropertyChanged("SelectedItem");
                            RaisePropertyChanged(() => IsSaveWorkSpaceCommandAvailable);
                            RaisePropertyChanged(() => SaveWorkSpaceCommand);
                        }
                        catch (Exception exc)
                        {
                            UILoggerUtils.LogException(exc, false);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Lets whichever workspace type is open handle leaving with unsaved edits. At most one of
        /// the three casts succeeds, and a folder workspace or no workspace does nothing.
        /// </summary>
        private void SaveChanges()
        {
            var currentUserWorkspace = CurrentWorkspace as UserWorkspaceViewModel;
            if (currentUserWorkspace != null)
            {
                currentUserWorkspace.SaveWorkspaceUserLeavePageWithoutSaveChanges();
            }
            var currentGroupWorkspace = CurrentWorkspace as GroupWorkspaceViewModel;
            if (currentGroupWorkspace != null)
            {
                currentGroupWorkspace.SaveWorkspaceUserLeavePageWithoutSaveChanges();
            }
            var currentServerWorkspace = CurrentWorkspace as ServerWorkspaceViewModel;
            if (currentServerWorkspace != null)
            {
                currentServerWorkspace.SaveWorkspaceUserLeavePageWithoutSaveChanges();
            }
        }
      
        /// <summary>
        /// Order matters: the old workspace first handles pending edits, is then cleaned up, and
        /// only then replaced. The selected item's runtime type picks the new workspace: server,
        /// user and group nodes get their own workspaces, the users and groups folders get a named
        /// placeholder, and anything else leaves none.
        /// </summary>
        private void SetCurrenrWorkspace()
        {
            try
            {
                SaveChanges();
                if (CurrentWorkspace != null)
                {
                    CurrentWorkspace.CleanUp();
                }

                if (SelectedItem is UsersServerTreeItemViewModel)
                {
                    // Assigning null first raises a change to null before the new workspace is
                    // set.
                    CurrentWorkspace = null;
                    UsersServerTreeItemViewModel serverVM = SelectedItem as UsersServerTreeItemViewModel;
                    CurrentWorkspace = new ServerWorkspaceViewModel(serverVM.RootServerKey, serverVM.DisplayName, _usersAndGroupsService, _eventAggregator, _logger, _setupDialogController, null);
                }
                else if (SelectedItem is UsersTreeItemViewModel)
                {
                    CurrentWorkspace = new UsersGroupsWorkspaceViewModel(SelectedItem.DisplayName) ;
                }
                else if (SelectedItem is GroupsTreeItemViewModel)
                {
                    CurrentWorkspace = new UsersGroupsWorkspaceViewModel(SelectedItem.DisplayName);
                }
                else if (SelectedItem is UserTreeItemViewModel)
                {
                    CurrentWorkspace = null;
                    UserTreeItemViewModel userVM = SelectedItem as UserTreeItemViewModel;
                    CurrentWorkspace = new UserWorkspaceViewModel(userVM.RootServerKey, userVM.UserID, userVM.DisplayName, _usersAndGroupsService, _eventAggregator, _logger, _setupDialogController);
                }
                else if (SelectedItem is GroupTreeItemViewModel)
                {
                    GroupTreeItemViewModel groupVM = SelectedItem as GroupTreeItemViewModel;
                    CurrentWorkspace = new GroupWorkspaceViewModel(groupVM.RootServerKey, groupVM.GroupID, groupVM.DisplayName, _usersAndGroupsService, _eventAggregator, _logger, _setupDialogController);
                }
                else
                {
                    CurrentWorkspace = null; 
                }

                // Both values are computed from CurrentWorkspace, so they are announced after
                // every switch.
                RaisePropertyChanged(() => IsSaveWorkSpaceCommandAvailable);
                RaisePropertyChanged(() => SaveWorkSpaceCommand);
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc, false);
            }
        }
       

        #endregion

        #region Public Methods        
        #endregion
    }
}
