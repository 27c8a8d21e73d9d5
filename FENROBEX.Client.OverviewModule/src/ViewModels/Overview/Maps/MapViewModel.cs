/*
 * Keeps the components shown on one overview map in step with a component tree, a search box and
 * events from the rest of the client. Each map component is held twice: in the observable
 * `Components` list that views bind to, and in `_componentsMap`, keyed by component ID, for
 * duplicate checks and lookups. A tree selection runs through `ComponentsTree_SelectionChanged`,
 * then the `BeforeServerChanged` hook, then `SelectItems`, then `OnServerChanged`. A click on the
 * map goes the other way into the tree, with `Container.HandleSelectionFromMap` set so the change
 * is not echoed back. Adding and removing components is sent to the dispatcher captured in the
 * constructor. Most map-specific work (location, area, drop, save) sits in empty virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using Microsoft.Practices.ServiceLocation;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.OverviewModule.Services;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using RemoveComponentFromMapArgs = FENROBEX.Client.OverviewModule.Events.RemoveComponentFromMapArgs;
using GeoMapStatus = FENROBEX.Client.OverviewModule.Enums.GeoMapStatus;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps
{
    /// <summary>
    /// Base view model for an overview map. Aggregator subscriptions are made in the constructor
    /// and `InitComponentTree`, and `CleanMap` removes the remove-component one. Derived maps plug
    /// in behaviour by overriding the empty virtual methods.
    /// </summary>
    public class MapViewModel : NotificationObject, IOverviewElement
    {
        #region fields

        /// <summary>
        /// Backing field for `IsComponentTreeVisible`. Its value is also passed to
        /// `ApplyMovabilityToComponents` as the design-mode flag.
        /// </summary>
        private bool _isComponentTreeVisible;
        /// <summary>
        /// Set to true only while the tree is being moved back to the previous server after
        /// `BeforeServerChanged` cancelled a switch. It is cleared in a finally block, so it never
        /// stays set after that revert.
        /// </summary>
        protected bool _isSelectionCanceled;
        private string _source;
        /// <summary>
        /// Index of the map's components by `ComponentID`, mirroring `Components`. `AddComponents`
        /// checks it to skip duplicates, and the remove and unselect paths look components up in
        /// it.
        /// </summary>
        protected Dictionary<Guid, OverviewComponentViewModel> _componentsMap;
        private object _lock;
        /// <summary>
        /// Non-empty only while a search is active. `IsInSearchMode` reads it, and clearing a
        /// search resets it to an empty string.
        /// </summary>
        private string _searchCriteria;
        private IDialogController _commonDialogController;
        private IConfigurationService _confService;
        protected ISecurityService _securityService;
        private bool _isLicenseAllowed;
        /// <summary>
        /// Backing field for `ServerKey`. It is null until the first tree selection picks a server.
        /// </summary>
        private ServerCompositeKey? _selectedKey;
        protected IOverviewController _overviewController;
        protected IOverviewService _overviewService;

        #endregion

        #region Constructors

        /// <summary>
        /// `container`, `placeholder` and `eventAggregator` are dereferenced during construction,
        /// so none of them may be null. `serverKey` may be null, in which case `ServerKey` stays
        /// unset until the tree selects a server.
        /// </summary>
        public MapViewModel(OverviewMainContainerViewModel container,
                            OverviewElementType type,
                            ToolBarLocation location,
                            ServerCompositeKey? serverKey,
                            IDataService service,
                            IEventAggregator eventAggregator,
                            IOverviewService overviewService,
                            string source, OverviewMapPlaceholderViewModel placeholder)
        {
            _overviewService = overviewService;
            Location = location;
            ElementType = type;

            Components = new RangeObservableCollection<OverviewComponentViewModel>();
            _componentsMap = new Dictionary<Guid, OverviewComponentViewModel>();

            DataService = service;
            if (serverKey != null)
                ServerKey = serverKey;

            EventAggregator = eventAggregator;
            _source = source;
            // The dispatcher of the constructing thread is captured here. Every later
            // `CheckAccess`/`Invoke` call compares against it, so collection changes run on the
            // thread that created this object.
            Dispatcher = Dispatcher.CurrentDispatcher;

            // These are broadcast events. Each handler filters by element type, container or map
            // instance itself, because every map instance receives every publish.
            EventAggregator.GetEvent<RemoveComponentFromMapEvent>().Subscribe(OnRemoveComponentFromMap);
            EventAggregator.GetEvent<ComponentDropEvent>().Subscribe(OnDrop);

            // The overview controller is resolved from the service locator rather than passed in.
            // It is resolved again, under a different name, inside `InitComponentTree`.
            _overviewController = ServiceLocator.Current.GetInstance<IOverviewController>();
            ShowActions = true;
            Container = container;

            // Maps start as `NotSupported`. Nothing in this class changes `MapStatus` afterwards.
            MapStatus = GeoMapStatus.NotSupported;

            // `Parent` must be assigned before `InitComponentTree`, because the factory created
            // there reads `Parent.ID`. Moving this line below the call would make construction
            // throw a `NullReferenceException`.
            Parent = placeholder;
            InitComponentTree(service, eventAggregator);
            // Publishes a module switch that opens the setup module's client settings on the
            // GeoMap section. Failures are only logged, so the command never throws to the view.
            ConfigureMapProviderCommand = new DelegateCommand(() =>
            {
                try
                {
                    var args = new SwithToClientSettingsArgs(SetupClientSettingsSections.GeoMap);
                    var switchArgs = new SwitchModulesEventsArgs("SetupModule", args,
                        "SetupClientSettingsModuleCode");
                    EventAggregator.GetEvent<SwitchModuleEvent>().Publish(switchArgs);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            });
            EventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerDataUpdates);
            _lock = new object();
        }

        #endregion

        #region Public Properties And Methods

        public OverviewMapPlaceholderViewModel Parent { get; set; }
        public GeoMapStatus MapStatus { get; set; }
        
        /// <summary>
        /// If true, then center of components will not be changed. Used in copy mechanism.
        /// </summary>
        public bool CancelCentreOfComponents { get; set; }
        public ToolBarLocation Location { get; set; }
        public OverviewElementType ElementType { get; private set; }
        /// <summary>
        /// List of components on the map.
        /// </summary>
        public ObservableCollection<OverviewComponentViewModel> Components { get; protected set; }

        public bool IsEditable { get; set; }

        /// <summary>
        /// Virtual so derived maps can react when the server is assigned. It is written by the
        /// constructor and by `ComponentsTree_SelectionChanged` after a server switch is accepted.
        /// </summary>
        public virtual ServerCompositeKey? ServerKey
        {
            get
            {
                return _selectedKey;
            } set
            {
                _selectedKey = value;
            }
        }


        /// <summary>
        /// Hook called before a different server is adopted from the tree. If it sets `isCanceled`,
        /// the selection handler moves the tree back to the old server and stops. The base version
        /// never cancels.
        /// </summary>
        protected virtual void BeforeServerChanged(out bool isCanceled)
        {
            isCanceled = false;
        }

        /// <summary>
        /// Hook called by `SelectItems` at the end, after the new server's selection has been
        /// handled and only when the server actually changed.
        /// </summary>
        protected virtual void OnServerChanged(ServerCompositeKey? serverKey = null)
        {

        }

        /// <summary>
        /// Init component tree. Should be called after first assignment of the map. 
        /// </summary>
        private void InitComponentTree(IDataService service, IEventAggregator eventAggregator)
        {
            // Collaborators are pulled from the service locator. The configuration and security
            // services are kept in fields, because `OnServerDataUpdates`,
            // `ApplyMovabilityToComponents` and `IsTagsEmpty` use them later.
            var setupDialogController = ServiceLocator.Current.GetInstance<ISetupDialogController>();
            var realTimeDataService = ServiceLocator.Current.GetInstance<IRealTimeDataService>();
            var logger = ServiceLocator.Current.GetInstance<Microsoft.Practices.Prism.Logging.ILoggerFacade>();
            var overviewDialog = ServiceLocator.Current.GetInstance<IOverviewController>();
            _confService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            var dialog = ServiceLocator.Current.GetInstance<IDialogController>();
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();

            _commonDialogController = dialog;

            // Any tag selection change re-raises `IsTagsEmpty`, because that property is computed
            // from the selected server's tags and has no backing field.
            TagsSelectionVM = new TagsSelectionViewModel();
            TagsSelectionVM.TagSelectionChanged += TagsSelectionVM_TagSelectionChanged;

            // The factory receives `ElementType`, set earlier in the constructor, and `Parent.ID`.
            // That is why both must be assigned before this method runs.
            OverviewFactory factory = new OverviewFactory(eventAggregator, logger, service, setupDialogController, null,
                                                          realTimeDataService, overviewDialog, _confService, ElementType, Parent.ID);

            ComponentsTree = new OverviewTreeViewModel(eventAggregator, service, logger, dialog, factory);
            // An empty behaviour list means the tree gets no extra interaction behaviours from
            // this map.
            ComponentsTree.AvailableBehaviors = new List<Behavior>();
            // Initing expected changes from VM side
            ComponentsTree.Initialize();
            // The selection handler is attached only after `Initialize`, so anything `Initialize`
            // does to the selection does not reach `ComponentsTree_SelectionChanged`.
            ComponentsTree.SelectionChanged += ComponentsTree_SelectionChanged;

            //Maping commands
            SaveChangesCommand = new DelegateCommand<AlertSaveChangesArgs>(SaveChanges);

            // Maping events
            EventAggregator.GetEvent<MapComponentSelectedEvent>().Subscribe(OnComponentSelectedFromMap);
            // Save alerts are broadcast to every map, and `OnAlertSaveChanges` keeps only the ones
            // addressed to this instance.
            EventAggregator.GetEvent<AlertSaveChangesEvent>().Subscribe(OnAlertSaveChanges);

        }

        private void TagsSelectionVM_TagSelectionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsTagsEmpty");
        }

        /// <summary>
        /// Used after changes are cancelled. `DataSource` belongs to `Parent`, so firing changes
        /// there refreshes whatever observes the parent's change state, and then the tag flag is
        /// re-read.
        /// </summary>
        protected void RaiseHasChangesIsTagsEmptyProperties()
        {
            DataSource.FireChanges();
            RaisePropertyChanged("IsTagsEmpty");
        }

        /// <summary>
        /// Central handler for tree selection. It refreshes the tag panel, decides whether the
        /// server changed, lets a derived class veto the switch, then routes the selection by its
        /// state. Any exception is logged and swallowed.
        /// </summary>
        private void ComponentsTree_SelectionChanged(object sender, SelectionChangedArgs e)
        {
            try
            {
                // The tag panel is refreshed on every selection, even one within the same server,
                // so it always shows the tree's current server.
                TagsSelectionVM.SetServers(ComponentsTree.RootServers);
                TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
                RaisePropertyChanged("IsTagsEmpty");

                bool serverChanged = false;
                // A change is detected when no server was held yet or the selected server's key
                // differs. For example, moving from server A to a component on server B sets
                // `serverChanged`.
                if (ServerKey == null || !ServerKey.Value.Equals(ComponentsTree.SelectedServer.ServerKey))
                {
                    serverChanged = true;
                }

                bool isCanceled;
                // `isRevert` becomes true only when the server changed and the switch was not
                // cancelled. It then triggers `RefreshTreeOnServerChange` after the selection has
                // been applied.
                bool isRevert = false;
                if (serverChanged)
                {
                    // On a veto, the tree is pointed back at the previous server from the
                    // view-model side while `_isSelectionCanceled` is set. Errors during the
                    // revert are ignored. The method then returns without touching `ServerKey`.
                    // With no previous server, it simply returns.
                    BeforeServerChanged(out isCanceled);
                    if (isCanceled)
                    {
                        if (ServerKey.HasValue)
                        {
                            _isSelectionCanceled = true;
                            try
                            {
                                var serTree = ComponentsTree.FindServer(ServerKey.Value);
                                ComponentsTree.SelectTreeItemFromVMSide(serTree);
                            }
                            catch (Exception) { }
                            finally
                            {
                                _isSelectionCanceled = false;
                            }
                        }

                        return;
                    }
                    else
                        isRevert = true;
                }

                // `ServerKey` is updated before `SelectItems` runs, so the hooks that
                // `SelectItems` calls already see the new server.
                ServerKey = ComponentsTree.SelectedServer.ServerKey;

                if (ComponentsTree.SelectedServer != null)
                    ComponentsTree.SelectedServer.RebuildMenues();
                // `Unselect` only clears flags on map components. `Append` and `Replace` go
                // through `SelectItems` with the replace flag, and `Replace` also rebuilds each
                // selected item's context menu.
                switch (e.SelectionState)
                {
                    case SelectionState.Unselect:
                        UnselectItems(e.SelectedTreeItems);
                        break;
                    case SelectionState.Append:
                        TagsSelectionVM.ServerTreeItemVM = ComponentsTree.SelectedServer;
                        SelectItems(ComponentsTree.SelectedServer.ServerKey, e.SelectedTreeItems, false, serverChanged);
                        break;
                    case SelectionState.Replace:
                        SelectItems(ComponentsTree.SelectedServer.ServerKey, e.SelectedTreeItems, true, serverChanged);
                        foreach (var item in e.SelectedTreeItems)
                        {
                            item.RebuildContextMenu();
                        }
                        break;
                }

                // Runs after the selection for the new server has been applied, never on a vetoed
                // or same-server selection.
                if (isRevert)
                    RefreshTreeOnServerChange();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Hook for derived maps to rebuild tree state after an accepted server switch. The base
        /// version does nothing.
        /// </summary>
        protected virtual void RefreshTreeOnServerChange()
        {

        }

        /// <summary>
        /// Only component tree items that are currently on this map are affected. Server nodes,
        /// other item types and components not in `_componentsMap` are skipped.
        /// </summary>
        private void UnselectItems(IEnumerable<TreeItemViewModel> selectedTreeItems)
        {
            foreach (TreeItemViewModel item in selectedTreeItems)
            {
                if (item is ComponentTreeItemViewModel)
                {
                    OverviewComponentViewModel ocvm;
                    ComponentTreeItemViewModel component = item as ComponentTreeItemViewModel;
                    if (_componentsMap.TryGetValue(component.ComponentKey, out ocvm))
                    {
                        ocvm.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns early while `HandleSelectionFromMap` is set. `OnComponentSelectedFromMap` sets
        /// it, so a selection that started on the map and was pushed into the tree is not applied
        /// to the map again.
        /// </summary>
        private void SelectItems(ServerCompositeKey serverKey, IEnumerable<TreeItemViewModel> selectedTreeItems, bool replace, bool serverChanged)
        {
            if (Container.HandleSelectionFromMap)
                return;

            var args = new SelectionChangedArgs(selectedTreeItems, replace ? SelectionState.Replace : SelectionState.Append, false);
            // The selection is classified before the server is looked up. A missing server ends
            // the method, and in that case `OnServerChanged` is skipped even when `serverChanged`
            // is true.
            var selectionState = DefineSelectionState(serverKey, args);
            var server = DataService.GetServer(serverKey);

            if (server == null)
                return;

            var componentsToSelect = ExtractComponents(args, server);

            // Only `ServerOrderChanged`, `Alone` and `Grouped` can come from
            // `DefineSelectionState`, so the `NewSelectionOnSameServer`/`SelectionCanceled` branch
            // is not reached from here.
            switch (selectionState)
            {
                case OverviewComponentsChangedState.Grouped:
                case OverviewComponentsChangedState.Alone:
                    // `ShowActions` is an auto-property with no change notification, so the change
                    // is raised by hand here and below.
                    RaisePropertyChanged("ShowActions");
                    // Only a single resolved component changes selection here. With Replace, every
                    // other map component is cleared and this one is selected and centred. With
                    // Append, it is selected without centring. Two or more components leave the
                    // map selection unchanged.
                    if (componentsToSelect.Count == 1)
                    {
                        // Only one item is selected
                        if (args.SelectionState == SelectionState.Replace)
                        {
                            UnselectAllExceptOne(componentsToSelect[0], true);
                        }
                        else
                        {
                            foreach (var component in componentsToSelect)
                            {
                                component.SelectComponentFromVMSide(false);
                            }
                        }
                    }
                    break;
                case OverviewComponentsChangedState.NewSelectionOnSameServer:
                case OverviewComponentsChangedState.SelectionCanceled:
                default:
                    break;
                // Selecting a single server node by Replace clears the selection flag of the
                // components the container resolves for it, and shows the action buttons.
                case OverviewComponentsChangedState.ServerOrderChanged:
                    {
                        foreach (var component in componentsToSelect)
                        {
                            component.IsSelected = false;
                        }
                        ShowActions = true;
                        RaisePropertyChanged("ShowActions");
                        break;
                    }
            }
            // The server-change hook runs after the selection handling above, so derived maps see
            // the new selection state when it is called.
            if (serverChanged)
            {
                OnServerChanged(serverKey);
                ShowActions = true;
                RaisePropertyChanged("ShowActions");
            }
        }

        /// <summary>
        /// The container decides which overview components correspond to the tree items, for
        /// example the components under a selected group.
        /// </summary>
        private List<OverviewComponentViewModel> ExtractComponents(SelectionChangedArgs args, Server server)
        {
            return Container.GetComponentsAccordingSelection(args, server);
        }

        /// <summary>
        /// Clears every map component except the one with the same ID, then selects the target. The
        /// target is selected even if it is not itself in `_componentsMap`.
        /// </summary>
        private void UnselectAllExceptOne(OverviewComponentViewModel ocvm, bool centerComp = false)
        {
            foreach (var component in _componentsMap.Values)
            {
                if (component.ComponentID != ocvm.ComponentID)
                    component.IsSelected = false;
            }

            ocvm.SelectComponentFromVMSide(centerComp);
        }

        /// <summary>
        /// Classification example. Replace with exactly one `ServerTreeItemViewModel` gives
        /// `ServerOrderChanged`. Replace with two component items gives `Alone`. Any Append gives
        /// `Grouped`.
        /// </summary>
        private OverviewComponentsChangedState DefineSelectionState(ServerCompositeKey? serverKey, SelectionChangedArgs args)
        {
            if (args.SelectionState == SelectionState.Replace
                && args.SelectedTreeItems.Count() == 1
                && args.SelectedTreeItems.First() is ServerTreeItemViewModel)
            {
                return OverviewComponentsChangedState.ServerOrderChanged;
            }
            else
            {
                if (args.SelectionState == SelectionState.Replace)
                    return OverviewComponentsChangedState.Alone;
            }
            return OverviewComponentsChangedState.Grouped;
        }

        /// <summary>
        /// Tag-map updates refresh `IsTagsEmpty` for every map, even one with no server yet. Server
        /// updates are handled only for the server this map currently shows.
        /// </summary>
        private void OnServerDataUpdates(BaseDataUpdatedEventArgs args)
        {

            if (args is TagMapUpdatedEventArgs)
            {
                RaisePropertyChanged("IsTagsEmpty");
            }

            if (ServerKey == null)
                return;
            if (args is ServerDataUpdatedEventArgs)
            {
                ServerCompositeKey key = args.ServerKey;                
                
                if (key.Equals(ServerKey.Value))
                {

                    var serverArgs = args as ServerDataUpdatedEventArgs;
                    
                    // Editability is recomputed only on a login update. If the server cannot be
                    // found, editing is turned off. Other connection states leave `IsEditable` as
                    // it was, but are still passed to `OnServerStateChanges`.
                    if (serverArgs.ServerConnectionState == ConnectionState.LoggedIn)
                    {
                        var server = _confService.GetServer(ServerKey.Value);
                        if (server != null)
                            IsEditable = server.IsAdmin();
                        else
                            IsEditable = false;
                    }

                    OnServerStateChanges(args.ServerKey, serverArgs.ServerConnectionState);
                }
            }
        }

        /// <summary>
        /// Hook receiving every connection-state update for the current server, after `IsEditable`
        /// has been refreshed on login.
        /// </summary>
        protected virtual void OnServerStateChanges(ServerCompositeKey serverKey, ConnectionState serverConnectionState)
        {

        }

        public OverviewMainContainerViewModel Container { get; private set; }

        /// <summary>
        /// Defines movability (i.e. access to change
        /// current position on the map) depending on the component configuration.
        /// </summary>
        public void ApplyMovabilityToComponents(bool inDesignMode)
        {
            try
            {
                // The loop runs over a copied list, so the dictionary may change during the loop
                // without breaking the enumeration.
                foreach (var component in new List<OverviewComponentViewModel>(_componentsMap.Values))
                {
                    component.IsMovable = inDesignMode ? _securityService.IsComponentWritable(component.Server, component.ComponentID) : false;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// The flag makes `SelectItems` ignore the tree selection this causes. The finally block
        /// clears it even if selecting in the tree throws.
        /// </summary>
        private void OnComponentSelectedFromMap(MapComponentSelectedArgs args)
        {
            try
            {
                Container.HandleSelectionFromMap = true;
                ComponentsTree.SelectComponentsFromViewModelSide(args.ServerKey, new List<Guid>() { args.ComponentID });
            }
            finally
            {
                Container.HandleSelectionFromMap = false;
            }
        }

        public DelegateCommand HideShowTreeCommand { get; set; }

        /// <summary>
        /// Command to save changes on the controls (if they exist) from outside. <see cref="AlertSaveChangesEvent"/>
        /// </summary>
        public DelegateCommand<AlertSaveChangesArgs> SaveChangesCommand { get; set; }


        /// <summary>
        /// Tree visibility also serves as design mode. Hiding the tree hides the tag panel and
        /// makes every component immovable, and showing it re-checks write access per component.
        /// </summary>
        public bool IsComponentTreeVisible
        {
            get { return _isComponentTreeVisible; }
            set
            {
                try
                {
                    _isComponentTreeVisible = value;
                    if (!_isComponentTreeVisible && TagsSelectionVM.IsVisible)
                    {
                        TagsSelectionVM.IsVisible = false;
                    }
                    ApplyMovabilityToComponents(value);
                    RaisePropertyChanged("IsComponentTreeVisible"); RaisePropertyChanged("IsPQSectionHidden");
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// If true then action button is shown on the map. Else false.
        /// </summary>
        public bool ShowActions { get; set; }

        #region SearchProperties

        /// <summary>
        /// True exactly while a non-empty search string is stored. `TrySearch` reads it to save the
        /// old area only on the first search and restore it only when leaving search.
        /// </summary>
        protected bool IsInSearchMode
        {
            get { return !string.IsNullOrEmpty(_searchCriteria); }
        }

        /// <summary>
        /// Data service that performs interaction with communication layer.
        /// Could not be null.
        /// </summary>
        protected IDataService DataService { get; private set; }

        public ICommand ConfigureMapProviderCommand { get; set; }

        /// <summary>
        /// Not stored here but read through `Parent`, so the map and its placeholder share one data
        /// source and one change state.
        /// </summary>
        public OverviewDataSource DataSource
        {
            get
            {
                return Parent.DataSource;
            }
        }

        /// <summary>
        /// Apllication event aggregator to communicate with other modules/client by publish-subscriber event.
        /// </summary>
        protected IEventAggregator EventAggregator { get; private set; }

        /// <summary>
        /// Dispatcher for this application.
        /// </summary>
        protected Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// View model for tree. Contains predefined elements up to defined model.
        /// </summary>
        public TreeViewModel ComponentsTree { get; private set; }
        public TagsSelectionViewModel TagsSelectionVM { get; private set; }

        #endregion

        /// <summary>
        /// Empty or null selections are ignored. One component is located with `SetLocation`, and
        /// several go to `DefineNewAreaAccordingSelectedComponents`. For example, three selected
        /// components produce one area call, not three location calls.
        /// </summary>
        public void OnComponentSelectionChanged(object sender, OverviewSelectionChangedArgs args)
        {
            if (args.Components == null || args.Components.Count() == 0)
                return;
            if (args.Components.Count() == 1) // One component is selected -> select it on the isometric map.
            {
                var comp = args.Components.First();
                SetLocation(comp);
            }
            // More components were seleceted -> define new space on iso map that contains this components. If space is empty, then no changes should be done.
            else
            {
                DefineNewAreaAccordingSelectedComponents(args.Components);
            }
            RaisePropertyChanged("Components");
        }

        /// <summary>
        /// Virtual so derived maps can release their own resources. The base version removes only
        /// the remove-component subscription.
        /// </summary>
        public virtual void CleanMap()
        {
            EventAggregator.GetEvent<RemoveComponentFromMapEvent>().Unsubscribe(OnRemoveComponentFromMap);
        }

        /// <summary>
        /// Components already present by `ComponentID` are skipped, and the map is updated inside
        /// the loop, so duplicates within the same batch are dropped too. Adding A, B, A while A is
        /// already shown adds only B.
        /// </summary>
        public virtual void AddComponents(IEnumerable<OverviewComponentViewModel> componentsToAdd, bool onDrop = false)
        {
            try
            {
                if (onDrop)
                {
                    // This flag is set for a drop and is not reset in this class. Later centring
                    // stays suppressed until something else, such as `CopyDefinitions`, changes
                    // it.
                    CancelCentreOfComponents = true;
                }
                
                List<OverviewComponentViewModel> comps = new List<OverviewComponentViewModel>();
                if (componentsToAdd != null)
                {
                    foreach (OverviewComponentViewModel comp in componentsToAdd)
                    {
                        if (!_componentsMap.ContainsKey(comp.ComponentID))
                        {
                            comps.Add(comp);
                            _componentsMap[comp.ComponentID] = comp;
                        }
                    }
                }

                // The dictionary is updated at once on the calling thread. The bound collection is
                // changed on the dispatcher thread, and `Invoke` blocks until that is done.
                if (Dispatcher.CheckAccess())
                {
                    foreach (var component in comps)
                    {
                        Components.Add(component);
                    }
                }
                else
                {
                    Dispatcher.Invoke(new Action<List<OverviewComponentViewModel>>((p) =>
                    {
                        try
                        {
                            foreach (var component in p)
                            {
                                Components.Add(component);
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }), comps);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// IDs not on the map are ignored, and if none match, nothing happens. The dictionary
        /// entries are removed only after the collection removal has finished, using the
        /// synchronous `Invoke` when off the dispatcher thread.
        /// </summary>
        public virtual void RemoveComponents(IEnumerable<Guid> componentsToRemove, EventArgs args = null)
        {
          
            List<OverviewComponentViewModel> comps = new List<OverviewComponentViewModel>();
            foreach (Guid id in componentsToRemove)
            {
                OverviewComponentViewModel comp;
                if (_componentsMap.TryGetValue(id, out comp))
                    comps.Add(comp);
            }

            if (comps.Count == 0)
                return;
            // Delete component by component. This relates to geomaps, where each element of collection is divided into LAYER.
            if (Dispatcher.CheckAccess())
            {
                foreach (var comp in comps)
                {
                    Components.Remove(comp);
                }
            }
            else
            {
                Dispatcher.Invoke(new Action<List<OverviewComponentViewModel>>((p) =>
                {
                    try
                    {
                        foreach (var comp in p)
                        {
                            Components.Remove(comp);
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }), comps);
            }
            foreach (var comp in comps)
            {
                _componentsMap.Remove(comp.ComponentID);
            }
        }

        /// <summary>
        /// Unlike the dispatcher-marshalled clearing in `ClearComponents`, this clears both stores
        /// directly on the calling thread.
        /// </summary>
        public void CleanMapFromComponents()
        {
            Components.Clear();
            _componentsMap.Clear();
        }

        /// <summary>
        /// Components are cleared first, then the remove-component subscription is dropped through
        /// the virtual `CleanMap`.
        /// </summary>
        public void CleanUp()
        {
            CleanMapFromComponents();
            CleanMap();
        }

        /// <summary>
        /// `MemberwiseClone` is shallow. The copy shares `Components`, `_componentsMap`,
        /// `ComponentsTree` and the other references with this map, and it is not itself subscribed
        /// to the aggregator events.
        /// </summary>
        public IOverviewElement Clone()
        {
            return (IOverviewElement)this.MemberwiseClone();
        }

        /// <summary>
        /// Only another `MapViewModel` is copied from, and anything else is ignored. Centring is
        /// inverted into `CancelCentreOfComponents`, so the default `centerComponents` = false sets
        /// it to true before `CopyMapSettings` runs.
        /// </summary>
        public void CopyDefinitions(IOverviewElement overviewElement, bool centerComponents = false, bool provideShadowCopyOfComponents = true)
        {
            if (overviewElement is MapViewModel)
            {
                MapViewModel map = overviewElement as MapViewModel;
                CancelCentreOfComponents = !centerComponents;
                CopyMapSettings(map, provideShadowCopyOfComponents);
            }
        }

        public void TrySearch(string searchCriteria)
        {
            // Search is queued on the dispatcher, so TrySearch returns at once. Collection changes
            // go through AddComponents on the dispatcher thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // An empty search leaves search mode. The old area is restored only if a
                    // search was active, so repeated empty searches do nothing.
                    if (string.IsNullOrEmpty(searchCriteria))
                    {
                        if (IsInSearchMode)
                        {
                            LoadOldArea();
                        }
                        _searchCriteria = string.Empty;                
                        return;
                    }

                    // Get from all components.
                    var foundComponents = Container.GetAllComponents().Where(c => c.DisplayName.ToLower().Contains(searchCriteria.ToLower()));

                    // With no match, the method returns before any deselection, so the current map
                    // selection and search state stay as they were.
                    if (foundComponents == null || foundComponents.Count() == 0)
                        return;

                    for (int i = 0; i < Components.Count; i++)
                    {
                        Components[i].IsSelected = false;
                    }

                    // The old area must be saved before `_searchCriteria` is assigned, because
                    // `IsInSearchMode` reads it. Swapping these steps would skip the save and
                    // leave nothing for `LoadOldArea` to restore.
                    if (!IsInSearchMode)
                    {
                        // !!!!Strong sequence!!!!           
                        SaveOldArea();
                    }
                    _searchCriteria = searchCriteria;
                    // This runs on the dispatcher thread, so `AddComponents` takes its direct
                    // path. Results already on the map are not added twice but are still located
                    // and selected below.
                    AddComponents(foundComponents);

                    if (foundComponents != null)
                    {
                        if (foundComponents.Count() == 1)
                        {
                            SetLocation(foundComponents.First());
                        }
                        else
                        {
                            DefineNewAreaAccordingSelectedComponents(foundComponents);
                        }

                        foreach (var comp in foundComponents)
                        {
                            comp.IsSelected = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }));
        }

        #endregion

        #region Virtual Protected Methods

        /// <summary>
        /// Load old area that was defined before search.
        /// </summary>
        protected virtual void LoadOldArea()
        {
        }

        /// <summary>
        /// Save old area on the map. (old area is an area that was defined before search in geomaps was performed/see <see cref="TrySearch"/>)
        /// </summary>
        protected virtual void SaveOldArea()
        {

        }

        /// <summary>
        /// Method to define some area that includes only provided components during changes color on the space map from GeoMaps.
        /// </summary>
        /// <param name="selectedComponets"> All components that should be show on the map, while returned space is seen.</param>
        protected virtual void DefineNewAreaAccordingSelectedComponents(IEnumerable<OverviewComponentViewModel> selectedComponets)
        { }

        /// <summary>
        /// Pay attention. This method just remove all components from map. Use another method
        /// to clean all component from model.
        /// </summary>
        private void ClearComponents()
        {
            // Both stores are cleared together on the dispatcher thread, either directly or
            // through a blocking `Invoke`.
            if (Dispatcher.CheckAccess())
            {
                _componentsMap.Clear();
                Components.Clear();
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        _componentsMap.Clear();
                        Components.Clear();
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }));
            }
        }

        /// <summary>
        /// Hook for copying map-specific settings from another map. `CopyDefinitions` calls it
        /// after setting `CancelCentreOfComponents`.
        /// </summary>
        public virtual void CopyMapSettings(MapViewModel otherMap, bool provideShadowCopyOfComponents)
        {

        }
        /// <summary>
        /// Hook that moves the view to one component. It is used for a single selected component
        /// and for a single search result.
        /// </summary>
        protected virtual void SetLocation(OverviewComponentViewModel component)
        {

        }

        #endregion
        

        /// <summary>
        /// Drop events reach every map. A drop is handled only if its server exists and both its
        /// container and its map are these exact instances (reference comparison).
        /// </summary>
        private void OnDrop(ComponentDropArgs args)
        {
            var server = DataService.GetServer(args.ServerKey);
            if (server == null)
                return;

            if (args.Container != Container)
                return;

            if (args.Map != this)
                return;

            DropComponents(args, server);            
        }

        /// <summary>
        /// Hook for placing dropped components. It receives the server already resolved by
        /// `OnDrop`.
        /// </summary>
        protected virtual void DropComponents(ComponentDropArgs args, Server server)
        {
            
        }


        /// <summary>
        /// The base version returns null rather than an empty sequence.
        /// </summary>
        protected virtual IEnumerable<OverviewComponentViewModel> GetComponentsOutOfArea(IEnumerable<OverviewComponentViewModel> components)
        {
            return null;
        }


        /// <summary>
        /// Every map whose `ElementType` matches removes the component if it holds it, not only one
        /// specific instance.
        /// </summary>
        protected virtual void OnRemoveComponentFromMap(RemoveComponentFromMapArgs args)
        {
            try
            {
                if (args.OverviewType != ElementType)
                    return;

                OverviewComponentViewModel comp;
                if (_componentsMap.TryGetValue(args.ComponentID, out comp))
                {
                    // Off the dispatcher thread, the removal is queued with `BeginInvoke` rather
                    // than the blocking `Invoke` used elsewhere, so the dictionary entry stays
                    // until the dispatcher runs the queued action.
                    if (Dispatcher.CheckAccess())
                    {
                        try
                        {
                            Components.Remove(comp);
                            _componentsMap.Remove(args.ComponentID);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action<OverviewComponentViewModel>((p) =>
                        {
                            try
                            {
                                Components.Remove(p);
                                _componentsMap.Remove(p.ComponentID);
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }
                        }), comp);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// True only when the configuration value is a list of doubles with at least two entries. A
        /// list of one value, a different value type or a missing value gives false.
        /// </summary>
        private bool DoesComponentHasCoordinates(Component component)
        {
            var pair = component.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GeoFENROBEX_LocationOld));
            if (pair != null)
            {
                var coordinates = pair.ConfigurationValue as FENROBEXValue<ListValuesContainer<double>>;
                if (coordinates != null && coordinates.Value != null && coordinates.Value.Count > 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as `DoesComponentHasCoordinates`, but on the line-diagram configuration
        /// parameter.
        /// </summary>
        private bool DoesComponentHasCoordinatesLineDiagram(Component component)
        {
            var pair = component.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LineDiagramGeoCoordinatesLocationOld));
            if (pair != null)
            {
                var coordinates = pair.ConfigurationValue as FENROBEXValue<ListValuesContainer<double>>;
                if (coordinates != null && coordinates.Value != null && coordinates.Value.Count > 1)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// A map without a data source reports no changes.
        /// </summary>
        bool IOverviewElement.HasChanges()
        {
            return this.DataSource != null && this.DataSource.HasChanges;
        }

        /// <summary>
        /// Save changes on the element.
        /// </summary>
        /// <param name="args">If null, then Element should make SaveChanges by default logic. Else the element 
        /// can SaveChanges by information proveded by <see cref="args"/></param>
        protected virtual void SaveChanges(AlertSaveChangesArgs args = null)
        {

        }

        /// <summary>
        /// The `object` casts make this a reference comparison, so only the exact element named in
        /// the alert, with a matching element type, saves.
        /// </summary>
        private void OnAlertSaveChanges(AlertSaveChangesArgs args)
        {
            if (this.ElementType == args.ElementType && (object)args.OverviewElement == (object)this)
            {
                SaveChanges(args);
            }
        }

        /// <summary>
        /// A Cancel result marks the alert as cancelled. A Clean result discards pending changes
        /// only when some exist: it flags `DontSaveChanges`, runs the `CancelChanges` hook and
        /// refreshes dependent properties. Other results do nothing, and a null `args` is allowed.
        /// </summary>
        protected void CheckCanceledOrDontSaveOption(AlertSaveChangesArgs args, SaveConfigurationResultState res)
        {
            switch (res)
            {
                case SaveConfigurationResultState.Cancel:
                    if (args != null)
                        args.Canceled = true;
                    break;
                case SaveConfigurationResultState.Clean:
                    if (DataSource != null && DataSource.HasChanges)
                    {
                        if (args != null)
                            args.DontSaveChanges = true;
                        CancelChanges();
                        RaiseHasChangesIsTagsEmptyProperties();
                    }
                    break;
            }
        }

        /// <summary>
        /// Called when current account is changed. <see cref="IOverviewController.PreparePossibilityToCloseCurAccount"/>
        /// </summary>
        protected virtual void CancelChanges()
        {
        }


        /// <summary>
        /// Virtual so derived maps can compute the tooltip. `IsAllowedByLicense` raises a change
        /// for it.
        /// </summary>
        public virtual string ToolTip
        {
            get;
            set;
        }


        /// <summary>
        /// The setter raises change notifications for both `IsAllowedByLicense` and `ToolTip`, so a
        /// `ToolTip` override that depends on the license is re-read by bindings.
        /// </summary>
        public bool IsAllowedByLicense
        {
            get
            {
                return _isLicenseAllowed;
            }
            set
            {
                _isLicenseAllowed = value;
                base.RaisePropertyChanged("IsAllowedByLicense", "ToolTip");
            }
        }

        /// <summary>
        /// Computed on each read. It is true when no server is selected, the server's tag map is
        /// null or empty, or no tags are selected. An exception is logged and also counts as empty.
        /// </summary>
        public bool IsTagsEmpty
        {
            get
            {
                try
                {
                    if (ComponentsTree.SelectedServer != null)
                    {
                        TagMap map = ComponentsTree.SelectedServer.GetServerAvailableTags();
                        var tags = ComponentsTree.SelectedServer.SelectedTags;
                        return map == null || map.IsEmpty || tags.Count == 0;
                    }
                }
                catch(Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
                return true;
            }
        }
    }
}
