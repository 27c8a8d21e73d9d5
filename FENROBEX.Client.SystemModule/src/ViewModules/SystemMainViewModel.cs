/*
 * Drives the system configuration screen by wiring a multi-select components tree, a tag selection
 * view-model and a configuration workspace together. When the tree selection changes, the server
 * key of the first selected item decides what is requested from the system service: either one
 * server's configuration, or the configurations of the selected components, including those found
 * under selected tag nodes. The result reaches the workspace only if the tree's selected server
 * still matches the requested key. Server data-update events clear the workspace when the selected
 * server leaves the logged-in state, and reload configurations after log-in or when a selected
 * component's power-analysis API setting changes. VisualState and NotificationMessage report
 * progress and errors, and a flag stops the selection handler from running again while the tree
 * selection is restored after an automatic save.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.Client.SetupModule.ViewModels;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Client.SystemModule.ViewModules.MainViewModel;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    /// <summary>
    /// Main <see cref="SystemMainViewModel"/> is a class that define the view-model for the <see cref="SystemModule.Views.SystemMainView"/>
    /// which is the main view of the module and the only view in this module
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class SystemMainViewModel : BaseNamedViewModel, ITreeBasedViewModule, Infrastructers.ViewModels.IModuleNavigate
    {
        private readonly IEventAggregator _eventAggregator;
        private IConfigurationService _configurationService;
        private string _nMessage;
        private MessageWindowVisualState _visualState;
        private Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;
        private FENROBEX.Client.SystemModule.Services.ISystemService _systemService;
        private IDataService _dataService;
        /// <summary>
        /// Taken from the thread that runs the constructor, so server-update handlers run workspace
        /// and notification changes on that thread whichever thread published the event.
        /// </summary>
        private Dispatcher _dispatcher;
        private ISecurityService _securityService;
        private IDialogController _commonDialogController;
        private ICommunicationService _comunicationService;
        private ISystemController _systemController;
        /// <summary>
        /// True only while OnAddReplaceComponents moves the tree selection back after an automatic
        /// save; the selection change that this raises returns early instead of saving or loading
        /// again.
        /// </summary>
        private bool _inCancelSelection;
        /// <summary>
        /// Backing value for FilterComponents; each assignment rebuilds SearchCriteria from it.
        /// </summary>
        private string _filterComponents;
        HashSet<Guid> filteredComponents;

        object _lock = new object();

        /// <summary>
        /// Composition constructor: registers the module's toolbar button, builds the tree with a
        /// system-specific item factory, subscribes to server updates and component selection
        /// requests, and creates the save command.
        /// </summary>
        [ImportingConstructor]
        public SystemMainViewModel(IEventAggregator eventAggregator, IDataService dataService,
                Microsoft.Practices.Prism.Logging.ILoggerFacade logger, IDialogController commonDialogController,
                IViewsControllerService viewsControllerService, IConfigurationService configurationService, FENROBEX.Client.SystemModule.Services.ISystemService systemService, ICommunicationService service, ISystemController systemController)
            : base("")
        {
            filteredComponents = new HashSet<Guid>();
            _eventAggregator = eventAggregator;
            _comunicationService = service;
            _systemController = systemController;

            // The module is registered with the views controller under the token SystemModule for
            // MainRegion, with a module-button toolbar entry whose caption is translated and falls
            // back to System; SecurityActions.View is passed with it.
            string systembtn = TranslationManager.Instance.TranslateOrSetDefault("System_ModuleDisplayName", "System");
            ToolbarSettings sytemITem = new ToolbarSettings(systembtn, Globals.ToolBarItemImageName, ToolBarLocation.ModuleButton, 5, "");
            viewsControllerService.AddViewToken(new ViewToken("SystemModule", "MainRegion", sytemITem, SecurityActions.View));

            _commonDialogController = commonDialogController;

            // The factory gets the same aggregator, logger, data service and dialog controller as
            // the tree, so tree items it creates use those same instances.
            var factory = new SystemTreeItemFactory(eventAggregator, logger, dataService, commonDialogController);
            this.ComponentsTree = new TreeViewModel(eventAggregator, dataService, logger, commonDialogController, factory);
            // With multi-selection on, SelectedNodes can hold several servers, components or tags
            // at once; every change goes to OnComponentsTreeSelectionChanged.
            this.ComponentsTree.SupportMultiSelection = true;
            this.ComponentsTree.SelectionChanged += this.OnComponentsTreeSelectionChanged;
            this.ComponentsTree.ModuleName = "System";

            this._configurationService = configurationService;

            this.TagsSelectionVM = new TagsSelectionViewModel();
            // Tag selection changes only re-notify IsTagsEmpty, whose getter reads the tree's
            // selected server rather than the tag view-model.
            this.TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;

            this.VisualState = MessageWindowVisualState.Hidden;
            this._logger = logger;
            this._dataService = dataService;
            this._systemService = systemService;
            this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // ISecurityService comes from the global service locator, not the constructor, so
            // ServiceLocator.Current must already be set when this view-model is composed.
            IServiceLocator locator = ServiceLocator.Current;
            this._securityService = locator.GetInstance<ISecurityService>();

            // Two subscriptions: server data updates drive reloads and disconnection handling, and
            // component selection requests from elsewhere select nodes in the tree.
            this._eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(this.OnServerUpdates);

            this._eventAggregator.GetEvent<SelectComponentBaseEvent>().Subscribe(this.OnSelectComponent);

            this.Workspace = new MainViewModel.ConfigurationWorkspace(this._commonDialogController, systemController);

            this.CommandButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_SaveButtonCaption", "Save");
            // The execute action saves through SaveConfigurations(false, null). The can-execute
            // predicate also refreshes IsInvalid and InvalidateMessage each time the command's
            // availability is polled.
            this.WorkspaceActionCommand = new RelayCommand(
                () =>
                {
                    this.Workspace.SaveConfigurations(false, null);
                },
                () =>
                {
                    // Invalid values disable the command and copy the message from the selected
                    // group, so SelectedGroup must be non-null whenever HasInvalidValues is true.
                    if (this.Workspace.HasInvalidValues)
                    {
                        this.IsInvalid = true;
                        RaisePropertyChanged("IsInvalid");
                        if (this.IsInvalid)
                        {
                            this.InvalidateMessage = this.Workspace.SelectedGroup.InvalidMessage;
                            RaisePropertyChanged("InvalidateMessage");
                        }
                        return false;
                    }
                    // With valid values the command is enabled only when the workspace holds
                    // unsaved changes.
                    this.IsInvalid = false;
                    RaisePropertyChanged("IsInvalid");

                    return this.Workspace.HasUpdatedValues;
                });

            this.TagsSelectionVM.SupportRemoteServers = true;
        }

        /// <summary>
        /// The request is applied only when a server is selected in the tree and it matches the
        /// request's server key, or at least its RootURL. Otherwise the request is ignored. The
        /// single component ID is wrapped in a list for the tree.
        /// </summary>
        private void OnSelectComponent(SelectComponentArgs selectCompArgs)
        {
            if (this.ComponentsTree.SelectedServer != null)
            {
                if (this.ComponentsTree.SelectedServer.ServerKey.Equals(selectCompArgs.ServerKey) || this.ComponentsTree.SelectedServer.ServerKey.RootURL == selectCompArgs.ServerKey.RootURL)
                {
                    this.ComponentsTree.SelectComponentsFromViewModelSide(selectCompArgs.ServerKey, new List<Guid>() { selectCompArgs.ComponentID });
                }
            }
        }

        private void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsTagsEmpty");
        }



        /// <summary>
        /// Created once in the constructor; all loading, clearing and saving of configurations in
        /// this class goes through it.
        /// </summary>
        public MainViewModel.ConfigurationWorkspace Workspace
        {
            get;
            set;
        }

        public string CommandButtonCaption
        {
            get;
            set;
        }

        public bool SupportDataAcqusition
        {
            get;
            set;
        }

        /// <summary>
        /// Computed on every read: false with no selected server, otherwise the permission check
        /// over the selected nodes. The setter discards values, and change notification is raised
        /// by OnComponentsTreeSelectionChanged.
        /// </summary>
        public bool IsActionworkSpaceCommandAvailable
        {
            get
            {
                if (this.ComponentsTree.SelectedServer != null)
                {
                    return HasPermission(ComponentsTree.SelectedNodes);
                }
                return false;
            }
            set { }
        }

        /// <summary>
        /// The check reads ComponentsTree.SelectedNodes; the parameter is not read. One selected
        /// server needs admin rights on its root server, one component needs write access to it,
        /// and any other single node type is refused. With several nodes every node must be a
        /// writable component, so one server, tag or read-only component makes the result false. An
        /// empty selection skips the loop and returns true.
        /// </summary>
        private bool HasPermission(IEnumerable<TreeItemViewModel> trreItems)
        {
            if (ComponentsTree.SelectedNodes == null)
            {
                return false;
            }

            if (ComponentsTree.SelectedNodes.Count() == 1)
            {
                TreeItemViewModel current = ComponentsTree.SelectedNodes.First();

                if (current is ServerTreeItemViewModel)
                {
                    ServerTreeItemViewModel serverItem = (ServerTreeItemViewModel)current;
                    // IsAdmin returns a nullable bool; a null answer is treated as no permission.
                    return _securityService.IsAdmin(serverItem.RootServerKey) ?? false;
                }
                else
                {
                    ComponentTreeItemViewModel componentItem = current as ComponentTreeItemViewModel;

                    if (componentItem == null)
                    {
                        return false;
                    }

                    return _securityService.IsComponentWritable(componentItem.RootServerKey, componentItem.ComponentKey);
                }
            }
            else
            {
                foreach (TreeItemViewModel serverOrComponent in ComponentsTree.SelectedNodes)
                {
                    if (!(serverOrComponent is ComponentTreeItemViewModel))
                    {
                        return false;
                    }

                    ComponentTreeItemViewModel compTreeItem = (ComponentTreeItemViewModel)serverOrComponent;

                    if (!_securityService.IsComponentWritable(compTreeItem.RootServerKey, compTreeItem.ComponentKey))
                    {
                        return false;
                    }

                    continue;
                }

                return true;
            }
        }

        public TreeViewModel ComponentsTree
        {
            get;
            private set;
        }

        public TagsSelectionViewModel TagsSelectionVM
        {
            get;
            private set;
        }

        public string NotificationMessage
        {
            get
            {
                return this._nMessage;
            }
            set
            {
                this._nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        public bool InLoadingState
        {
            get;
            set;
        }

        /// <summary>
        /// Like NotificationMessage, this raises change notification on every set, even when the
        /// value is unchanged.
        /// </summary>
        public MessageWindowVisualState VisualState
        {
            get
            {
                return this._visualState;
            }
            set
            {
                this._visualState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        public IConfigurationGroup SelectedGroup
        {
            get;
            set;
        }

        public bool ShowActions
        {
            get;
            set;
        }

        public ICommand WorkspaceActionCommand
        {
            get;
            set;
        }

        /// <summary>
        /// True when the selected server has no tag map, the map is empty, or no tags are selected.
        /// Any exception, including the one thrown when SelectedServer is null, is logged and the
        /// result is reported as empty.
        /// </summary>
        public bool IsTagsEmpty
        {
            get
            {
                try
                {
                    TagMap tagMap = this.ComponentsTree.SelectedServer.GetServerAvailableTags();
                    // This collection holds the selected server's selected tags, not servers.
                    ICollection<ConfigurationParameterBase> selectedServers = this.ComponentsTree.SelectedServer.SelectedTags;
                    return tagMap == null || tagMap.IsEmpty || selectedServers.Count == 0;
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
                return true;
            }
        }

        public string SearchCriteria { get; set; }

        public string FilterComponents
        {
            get { return _filterComponents; }
            set
            {
                _filterComponents = value;
                // Wraps the raw filter text in a LIKE pattern, for example pump becomes
                // [DisplayName] LIKE %pump%. The text is inserted as typed, and a null filter
                // yields [DisplayName] LIKE %%.
                SearchCriteria = "[DisplayName] LIKE %" + _filterComponents + "%";
                // Only SearchCriteria is announced; FilterComponents itself raises no
                // notification.
                RaisePropertyChanged("SearchCriteria");
            }
        }

        /// <summary>
        /// Handles two kinds of update; other BaseDataUpdatedEventArgs types are ignored. Work that
        /// touches the workspace or notification goes through the dispatcher captured in the
        /// constructor.
        /// </summary>
        private void OnServerUpdates(BaseDataUpdatedEventArgs args)
        {
            if (args is ServerDataUpdatedEventArgs)
            {
                ServerDataUpdatedEventArgs sdargs = args as ServerDataUpdatedEventArgs;

                if (this.ComponentsTree.SelectedServer != null)
                {
                    // Only updates for the exact server key selected in the tree matter here;
                    // unlike the selection paths, a matching RootURL alone is not enough.
                    if (this.ComponentsTree.SelectedServer.ServerKey.Equals(args.ServerKey))
                    {
                        // Any state other than LoggedIn empties the workspace and shows the
                        // state's enum description as a notification.
                        if (sdargs.ServerConnectionState != ConnectionState.LoggedIn)
                        {
                            this._dispatcher.Invoke(new Action(() =>
                            {
                                this.Workspace.ClearSelectedGroup();
                                this.Workspace.CleanUPGroups();
                                this.VisualState = MessageWindowVisualState.Notification;
                                this.NotificationMessage = EnumHelper.Description(sdargs.ServerConnectionState);
                            }));
                        }
                        else
                        {
                            // After log-in, configurations load only when the workspace holds
                            // none, so repeated LoggedIn updates don't reload. An empty group name
                            // is passed, so no earlier group is requested.
                            if (this.Workspace.SystemConfigurations.Count == 0)
                            {
                                // Load config
                                this._dispatcher.Invoke(async () =>
                                 {
                                     await LoadServerConfigurations(args.ServerKey, String.Empty);
                                 });
                            }
                        }
                    }
                }
            }
            else if (args is ComponentsDataUpdatedEventArgs)
            {
                // Collects the IDs of components whose updated values include the standard
                // SupportPowerAnalysisAPIConnection parameter. Each UpdatedComponents entry pairs
                // a component ID with its updated parameter values, and an ID can be added more
                // than once.
                ComponentsDataUpdatedEventArgs ceargs = (ComponentsDataUpdatedEventArgs)args;
                List<Guid> compWithUpdatedSupportsDataAcquisition = new List<Guid>();
                ConfigurationParameterBase supportAPI = StandardConfigurationMapping.Instance.
                                                        GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.SupportPowerAnalysisAPIConnection);

                foreach (var componentCfg in ceargs.UpdatedComponents)
                {
                    foreach (var cfgUpdatedValues in componentCfg.Item2)
                    {
                        if (cfgUpdatedValues.Item1.ConfigurationParameter.Equals(supportAPI))
                        {
                            compWithUpdatedSupportsDataAcquisition.Add(componentCfg.Item1);
                        }
                    }

                }

                // IsSelectedComp counts only component nodes selected directly. The reload list
                // from GetSelectedComponents also includes components under selected tag nodes.
                // The group argument is null here.
                if (this.IsSelectedComp(compWithUpdatedSupportsDataAcquisition))
                {
                    // avoid loading the configurations multiple times
                    this._dispatcher.Invoke(async () =>
                    {
                        // One reload is made, using the components of the current selection.
                        await LoadComponentConfigurations(args.ServerKey, null, GetSelectedComponents(this.ComponentsTree.SelectedNodes));
                    });
                }
            }
        }

        /// <summary>
        /// Builds a set of keys from the directly selected component nodes, ignoring servers and
        /// tags, then returns true at the first updated ID found in it. Example: a selection of {A,
        /// tag T} with updates {B, A} gives true at A, while a component that lies only under T
        /// doesn't count. An empty input or no selected components gives false.
        /// </summary>
        private bool IsSelectedComp(IEnumerable<Guid> updatedIDS)
        {
            HashSet<Guid> ids = new HashSet<Guid>();

            foreach (TreeItemViewModel vm in this.ComponentsTree.SelectedNodes)
            {
                ComponentTreeItemViewModel compTreeItemVM = vm as ComponentTreeItemViewModel;
                if (compTreeItemVM != null)
                {
                    ids.Add(compTreeItemVM.ComponentKey);
                }
            }

            foreach (Guid updatedId in updatedIDS)
            {
                if (ids.Contains(updatedId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Method executed every time the selection changes in the components tree
        /// </summary>
        /// <param name="arg">Set of teh selection changes</param>
        private void OnComponentsTreeSelectionChanged(Object sender, SelectionChangedArgs arg)
        {
            // The tag selector is refreshed from the tree's root servers and selected server
            // first, so IsTagsEmpty reflects the new selection even when items were only added.
            try
            {
                this.TagsSelectionVM.SetServers((IEnumerable<TreeItemViewModel>)this.ComponentsTree.RootServers);
                this.TagsSelectionVM.ServerTreeItemVM = this.ComponentsTree.SelectedServer;
                RaisePropertyChanged("IsTagsEmpty");

                // Data-acquisition support and the selected server's menus are refreshed on every
                // selection change.
                if (this.ComponentsTree.SelectedServer != null)
                {
                    this.Workspace.SupportDataAcqusition = _securityService.DoesSupportDataAqiusition(this.ComponentsTree.SelectedServer.ServerKey);
                    this.ComponentsTree.SelectedServer.RebuildMenues();
                }

                // The context menus of the items in this change are rebuilt against the new
                // selection.
                if (arg.SelectedTreeItems != null)
                {
                    foreach (var item in arg.SelectedTreeItems)
                    {
                        item.RebuildContextMenu();
                    }
                }

                // Additions to a multi-selection stop here. Configurations load only on Removed,
                // Replaced or SelectionCanceled, and all three go through OnAddReplaceComponents.
                if (arg.SelectionState == SelectionState.Added)
                {
                    return;
                }

                // First() throws on a null or empty SelectedTreeItems; the catch below logs that
                // and nothing is reloaded. The first item's name becomes the view's DisplayName.
                TreeItemViewModel viewModel = arg.SelectedTreeItems.First();
                this.DisplayName = viewModel.DisplayName;

                switch (arg.SelectionState)
                {
                    case SelectionState.Removed:
                        // OnAddReplaceComponents is async void, so this call returns at its first
                        // incomplete await and its exceptions are handled inside it, not by this
                        // catch.
                        this.OnAddReplaceComponents(arg);
                        break;
                    case SelectionState.SelectionCanceled:
                    case SelectionState.Replaced:
                        this.OnAddReplaceComponents(arg);
                        break;
                    case SelectionState.Added:
                        // Ignore, components are added
                        break;
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            // Raised outside the try so permission-based availability is re-evaluated even when
            // handling failed.
            RaisePropertyChanged("IsActionworkSpaceCommandAvailable");
        }

        /// <summary>
        /// Add or replace the components configurations view according to the given argument arg
        /// </summary>
        /// <param name="arg">Arguments necessary to infer the change</param>
        private async void OnAddReplaceComponents(SelectionChangedArgs arg)
        {
            try
            {
                // SelectTreeItems below restores the selection and raises a selection change of
                // its own; that change must not trigger another save or load.
                if (this._inCancelSelection)
                {
                    return;
                }

                // Unsaved, valid changes are saved before switching, unless a save is already in
                // progress. On success the tree selection moves back to the server or components
                // the saved configuration belonged to, and nothing new is loaded. Otherwise
                // loading continues for the new selection.
                if (this.Workspace.HasUpdatedValues)
                {
                    if (!this.Workspace.HasInvalidValues && !this.Workspace.IsInSaveMode)
                    {
                        var saveResult = this.Workspace.SaveConfigurations(true);

                        if (saveResult == SaveConfigurationResultState.Success)
                        {
                            var configuration = this.Workspace.GetConfiguration();
                            IEnumerable<Guid> guids = null;
                            // A component configuration supplies its component IDs. For a server
                            // configuration guids stays null, and the last argument tells the tree
                            // to select the server node itself.
                            if (configuration is ComponentDataSourceConfiguration)
                            {
                                guids = ((ComponentDataSourceConfiguration)configuration).Components;
                            }

                            this._inCancelSelection = true;
                            try
                            {
                                this.ComponentsTree.SelectTreeItems(configuration.ServerKey, guids, configuration is ServerDataSourceConfiguration);
                                return;
                            }
                            catch (Exception e)
                            {
                                UILoggerUtils.LogException(e);
                                return;
                            }
                            finally
                            {
                                this._inCancelSelection = false;
                            }
                        }
                    }
                }

                // Keep this function above those two next stateemnts
                var serverKey = this.GetServerKey(arg);

                // The IP fields are shown or hidden for the target server before any configuration
                // is requested.
                this.HideShowIPFields(serverKey);
                // The workspace's last selected group is reused only when the kind of selection,
                // server or components, matches IsPreviousSelectionIsServer; otherwise the empty
                // name is sent.
                string selectedGroup = String.Empty;

                if (IsServerSelected(arg))
                {
                    if (IsPreviousSelectionIsServer)
                        selectedGroup = this.Workspace.LastSelectedGroup;
                    await this.LoadServerConfigurations(serverKey, selectedGroup);
                }
                else
                {
                    if (!this.IsPreviousSelectionIsServer)
                        selectedGroup = this.Workspace.LastSelectedGroup;

                    // The selected group is cleared before the component request; on the server
                    // path LoadServerConfigurations clears it.
                    this.Workspace.ClearSelectedGroup();

                    IEnumerable<Guid> components = GetSelectedComponents(ComponentsTree.SelectedNodes);
                    await this.LoadComponentConfigurations(serverKey, selectedGroup, components);
                }
            }
            catch (Exception e)
            {
                // Failures, including the ArgumentException from GetServerKey on an empty
                // selection, are logged and their message shown as a notification, since this
                // async void method has no caller to report to.
                UILoggerUtils.LogException(e);
                this.VisualState = MessageWindowVisualState.Notification;
                this.NotificationMessage = e.Message;
            }
        }

        /// <summary>
        /// A null or empty component list puts the workspace in its no-components state without
        /// contacting the server. Otherwise a progress notification is shown and the service is
        /// asked for the configurations; a non-OK status is shown as its enum description. The
        /// result is applied only if the tree's selected server still matches by key or RootURL
        /// after the await, and VisualState returns to Idle either way. Exceptions are only logged,
        /// so the last notification stays visible.
        /// </summary>
        private async Task LoadComponentConfigurations(ServerCompositeKey sk, string selectedGroup, IEnumerable<Guid> comps)
        {
            try
            {
                if (comps == null || comps.Count() == 0)
                {
                    this.Workspace.SetNoComponentsSelected();
                    return;
                }

                this.VisualState = MessageWindowVisualState.Visible;
                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

                FENROBEXResultStatusPair<SelectComponentResponse> result = await this._systemService.SelectComponents(sk, comps, selectedGroup);

                if (result.ResponseStatus != PQZStatus.OK)
                {
                    this.VisualState = MessageWindowVisualState.Notification;
                    this.NotificationMessage = EnumHelper.Description((Enum)(result.ResponseStatus));
                    return;
                }

                // Set server logic
                if (this.ComponentsTree.SelectedServer.ServerKey.Equals(sk) ||
                    this.ComponentsTree.SelectedServer.ServerKey.RootURL == sk.RootURL)
                {
                    this.Workspace.SetSelectedComponents(result);
                    // data displayimg in UI
                }
                this.VisualState = MessageWindowVisualState.Idle;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// A known server that is not logged in is reported without sending a request, while an
        /// unknown server (null) is still requested. The selected group is cleared before the
        /// await, and the response is applied only when the tree's selected server still matches by
        /// key or RootURL. Exceptions reach the caller: OnAddReplaceComponents catches them, and in
        /// OnServerUpdates they end up in the task returned through the dispatcher.
        /// </summary>
        private async Task LoadServerConfigurations(ServerCompositeKey sk, string selectedGroup)
        {
            Server currentServer = this._dataService.GetServer(sk);
            if (currentServer != null)
            {
                if (currentServer.ConnectionState != ConnectionState.LoggedIn)
                {

                    this.VisualState = MessageWindowVisualState.Notification;
                    this.NotificationMessage = EnumHelper.Description(currentServer.ConnectionState);
                    return;
                }
            }

            this.VisualState = MessageWindowVisualState.Visible;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            this.Workspace.ClearSelectedGroup();
            FENROBEXResultStatusPair<SelectServerResponse> result = await this._systemService.SelectServer(sk, selectedGroup);

            if (result.ResponseStatus != PQZStatus.OK)
            {
                this.VisualState = MessageWindowVisualState.Notification;
                this.NotificationMessage = EnumHelper.Description((Enum)(result.ResponseStatus));
                return;
            }

            // Set server logic
            if (this.ComponentsTree.SelectedServer.ServerKey.Equals(sk) ||
                this.ComponentsTree.SelectedServer.ServerKey.RootURL == sk.RootURL)
            {
                this.Workspace.SetSelectServer(result);
                // data displayimg in UI
            }
            this.VisualState = MessageWindowVisualState.Idle;
        }

        /// <summary>
        /// Flattens the selection into component IDs. A component node adds its own key, a tag node
        /// adds every component beneath it at any depth, and a server node adds nothing. Duplicates
        /// are kept: selecting component A and a tag containing A yields A twice.
        /// </summary>
        private IEnumerable<Guid> GetSelectedComponents(IEnumerable<TreeItemViewModel> selectedNodes)
        {
            var components = new List<Guid>();
            foreach (TreeItemViewModel node in selectedNodes)
            {
                if (node is ComponentTreeItemViewModel)
                {
                    ComponentTreeItemViewModel compTreeItem = node as ComponentTreeItemViewModel;
                    components.Add(compTreeItem.ComponentKey);
                }

                if (node is TagTreeItemViewModel)
                {
                    TagTreeItemViewModel t = node as TagTreeItemViewModel;
                    FindComponentsInTagRecurs(t, ref components);
                }
            }
            return components;
        }

        /// <summary>
        /// Depth-first walk of a tag node: nested tag nodes are descended into, component children
        /// are appended in order, and other children are skipped. The list is passed by ref but
        /// only appended to.
        /// </summary>
        private void FindComponentsInTagRecurs(TagTreeItemViewModel tivm, ref List<Guid> components)
        {
            if (tivm.Children == null || tivm.Children.Count == 0)
            {
                return;
            }

            foreach (TreeItemViewModel child in tivm.Children)
            {
                if (child is TagTreeItemViewModel)
                {
                    this.FindComponentsInTagRecurs(child as TagTreeItemViewModel, ref components);
                }
                else if (child is ComponentTreeItemViewModel)
                {
                    ComponentTreeItemViewModel compTreeItemVM = child as ComponentTreeItemViewModel;
                    components.Add(compTreeItemVM.ComponentKey);
                }
            }
        }

        /// <summary>
        /// Publishes ShowHideFieldsEvent for the DeviceIP and DownloadState fields. A remote server
        /// shows them. The local server hides them only under a Student license; for any other
        /// local license nothing is published, so the fields keep the state set by the last event.
        /// </summary>
        private void HideShowIPFields(ServerCompositeKey sck)
        {
            Infrastructers.Data.Server server = _dataService.GetServer(sck);

            // The casts to object make this a reference comparison, so only the same instance the
            // data service returns as the local server counts.
            if ((object)server == (object)_dataService.GetLocalServer())
            {
                if (server.LicenseType == FENROBEX.Data.License.FENROBEXLicenseType.Student)
                {
                    // Hide IP fields
                    _eventAggregator.GetEvent<ShowHideFieldsEvent>()
                    .Publish(new ShowHideFieldsEventArgs(new List<string> { "DeviceIP", "DownloadState" }, false));
                }
            }
            else
            {
                // Show IP field
                _eventAggregator.GetEvent<ShowHideFieldsEvent>()
                .Publish(new ShowHideFieldsEventArgs(new List<string> { "DeviceIP" , "DownloadState" }, true));
            }
        }

        /// <summary>
        /// Uses only the first selected item. A component whose parent node is a server takes that
        /// server's key, and otherwise its ParentServerKey. A server uses its own key, while tags
        /// and any other node type use RootServerKey. A null or empty selection throws
        /// ArgumentException.
        /// </summary>
        private ServerCompositeKey GetServerKey(SelectionChangedArgs arg)
        {
            if (arg.SelectedTreeItems == null || arg.SelectedTreeItems.Count() == 0)
            {
                throw new ArgumentException("Selected items");
            }

            TreeItemViewModel current = arg.SelectedTreeItems.First();

            ServerCompositeKey serverKey = default(ServerCompositeKey);

            if (current is ComponentTreeItemViewModel)
            {
                ComponentTreeItemViewModel compTreeItemVM = current as ComponentTreeItemViewModel;

                ServerTreeItemViewModel serverTreeItemVM = compTreeItemVM.Parent as ServerTreeItemViewModel;

                if (serverTreeItemVM != null)
                {
                    serverKey = serverTreeItemVM.ServerKey;
                }
                else
                {
                    serverKey = compTreeItemVM.ParentServerKey;
                }
            }
            else if (current is ServerTreeItemViewModel)
            {
                ServerTreeItemViewModel serverTreeItemVM = (ServerTreeItemViewModel)current;
                serverKey = serverTreeItemVM.ServerKey;
            }
            else if (current is TagTreeItemViewModel)
            {
                TagTreeItemViewModel tagTreeItemVM = current as TagTreeItemViewModel;

                serverKey = tagTreeItemVM.RootServerKey;
            }
            else
            {
                serverKey = current.RootServerKey;
            }

            return serverKey;
        }

        /// <summary>
        /// Saves the single selected component's configuration as the default through the system
        /// controller. The workspace must hold components and exactly one component node must be
        /// selected; otherwise the method returns quietly. With unsaved changes, the selected
        /// group's updated values are sent with the first component. Without them, only the first
        /// component of the data-source configuration is sent, with a null configuration. Errors
        /// are logged, not shown.
        /// </summary>
        private void OnSaveAsDefault(EventArgs args)
        {
            if (!Workspace.IsComponentsSelected)
            {
                return;
            }

            try
            {
                if (ComponentsTree.SelectedNodes.Count() != 1)
                {
                    return;
                }

                var treeNodeItem = ComponentsTree.SelectedNodes.First();

                if (!(treeNodeItem is ComponentTreeItemViewModel))
                {
                    return;
                }

                IServiceLocator locator = ServiceLocator.Current;

                try
                {
                    if (Workspace.HasUpdatedValues)
                    {
                        ChangedConfigurationsBase cfg = Workspace.SelectedGroup.GetUpdatedValues();
                        ComponentChangedConfiguration compConfig = cfg as ComponentChangedConfiguration;
                        this._systemController.SaveComponentAsDefault(cfg.ServerKey, compConfig.Components.First(), compConfig);
                    }
                    else
                    {
                        var dataSourceComponentCfg = Workspace.SelectedGroup.Configuration as ComponentDataSourceConfiguration;
                        this._systemController.SaveComponentAsDefault(dataSourceComponentCfg.ServerKey, dataSourceComponentCfg.Components.First(), null);
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Returns the directly selected component IDs when there are any. With none, a single
        /// selected server yields every component ID the data service holds for it. A selection
        /// starting with a tag yields the union of components matching each selected tag value on
        /// serverKey's server. If those lookups find nothing, the empty query is returned. The
        /// query is lazy, so each Count() or enumeration re-runs it over SelectedTreeItems.
        /// </summary>
        private IEnumerable<Guid> ExtractComponent(SelectionChangedArgs arg, ServerCompositeKey serverKey)
        {
            IEnumerable<Guid> comps = from c in arg.SelectedTreeItems
                                      where c is ComponentTreeItemViewModel
                                      select (c as ComponentTreeItemViewModel).ComponentKey;

            if (comps == null || comps.Count() == 0)
            {
                // Select a tag?
                if (IsServerSelected(arg))
                {
                    // Select a server -> return all components under this server tags
                    ServerTreeItemViewModel selectedServerTreeItem = arg.SelectedTreeItems.First() as ServerTreeItemViewModel;
                    Infrastructers.Data.Server selectedServer = this._dataService.GetServer(selectedServerTreeItem.ServerKey);
                    if (selectedServer != null)
                    {
                        return selectedServer.GetAllComponentsIDs();
                    }
                }
                else if (arg.SelectedTreeItems.Count() > 0 && arg.SelectedTreeItems.First() is TagTreeItemViewModel)
                {
                    // Select tag -> return all components under this tag value
                    List<ConfigurationParameterAndValue> tags = new List<ConfigurationParameterAndValue>();

                    foreach (TreeItemViewModel selected in arg.SelectedTreeItems)
                    {
                        TagTreeItemViewModel matchingTag = selected as TagTreeItemViewModel;

                        if (matchingTag != null)
                        {
                            tags.Add(matchingTag.TagValue);
                        }
                    }

                    Infrastructers.Data.Server server = this._dataService.GetServer(serverKey);
                    if (server != null && tags.Count > 0)
                    {
                        return GetComponentsUnderSelectedTags(tags, server);
                    }
                }
            }

            return comps;
        }

        /// <summary>
        /// True only for a selection of exactly one item that is a server node; a server among
        /// several items does not count.
        /// </summary>
        private static bool IsServerSelected(SelectionChangedArgs arg)
        {
            return arg.SelectedTreeItems.Count() == 1 && arg.SelectedTreeItems.First() is ServerTreeItemViewModel;
        }

        /// <summary>
        /// Asks the server's tag map for the components carrying each tag value and unions the
        /// results, so a component under two selected tags appears once. Example: T1 gives {A, B}
        /// and T2 gives {B, C}, so the result is {A, B, C}. Tags with a null result are skipped,
        /// and if all are, null is returned.
        /// </summary>
        private IEnumerable<Guid> GetComponentsUnderSelectedTags(IEnumerable<ConfigurationParameterAndValue> tags, Infrastructers.Data.Server server)
        {
            TagMap tagMapServer = server.Tags;
            IEnumerable<Guid> components = null;

            foreach (ConfigurationParameterAndValue tag in tags)
            {
                var temp = tagMapServer.GetComponentsWithTagValues(tag.ConfigurationParameter, new List<BaseValue>() { tag.ConfigurationValue });
                if (temp != null)
                {
                    components = components == null ? temp : temp.Union(components);
                }
            }
            return components;
        }

        /// <summary>
        /// Handles navigation into this module. Only SwitchToSystemModuleArgs is acted on,
        /// selecting its single component on its server in the tree; any other argument, including
        /// null, is ignored.
        /// </summary>
        public void Navigate(object navigateConfiguration)
        {
            SwitchToSystemModuleArgs switchArgs = navigateConfiguration as SwitchToSystemModuleArgs;

            if (switchArgs != null)
            {
                this.ComponentsTree.SelectComponentsFromViewModelSide(switchArgs.ServerKey, new List<Guid>() { switchArgs.ComponentID });
            }
        }

        /// <summary>
        /// Written by the save command's can-execute predicate, which raises their change
        /// notifications itself; these auto-property setters raise none.
        /// </summary>
        public bool IsInvalid { get; set; }
        public string InvalidateMessage { get; set; }

        /// <summary>
        /// Read by OnAddReplaceComponents to decide whether the last selected group carries over;
        /// only this class can set it.
        /// </summary>
        public bool IsPreviousSelectionIsServer
        {
            get;
            private set;
        }
    }
}
