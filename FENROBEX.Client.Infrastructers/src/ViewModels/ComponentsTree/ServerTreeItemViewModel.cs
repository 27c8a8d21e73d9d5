/*
 * Keeps one server node of a component tree view in step with live server data. Its children are
 * either a flat list of components or components grouped under tag-value branches, and secondary
 * servers can appear as nested server items. Events from the data service enter through
 * UpdateData, which runs Update on the captured dispatcher. Update routes each event by type, then
 * by visual state and by whether secondary servers are shown; in that case the work is passed to
 * the server item that FindServer locates in this subtree. The four maps must stay consistent with
 * Children: ClearCachedItems empties them all, and CreateTree rebuilds them under _lock. Tag
 * selections are exchanged with TagManager in both directions, and _avoidFromTagManagerUpdate
 * stops a change this item made from being applied to it again.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Log;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Tags;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.Tags;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    /// <summary>
    /// Represents a server TreeItem in the TreeView
    /// </summary>
    public class ServerTreeItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// Locker for component operations
        /// </summary>
        protected readonly object _lock = new object();

        /// <summary>
        /// Tree view that owns this item. Its Dispatcher decides where CreateTree runs, and it also
        /// owns the selection, which ClearCachedItems clears and GetSelectedComponents reads.
        /// </summary>
        protected readonly TreeViewModel _treeView;

        /// <summary>
        /// Source of Server and Component objects. It is queried on every rebuild, to look up names
        /// and icons, and to list the components that belong to the root server.
        /// </summary>
        protected readonly IDataService _dataService;

        /// <summary>
        /// Backing field for ConnectionState. UpdateServerData compares the old and new values to
        /// decide whether to clear the tree and rebuild the menus.
        /// </summary>
        protected ConnectionState _connectionState;

        /// <summary>
        /// Chooses between the two layouts: TagHierarchy groups components under tag items, and
        /// SimpleComponentHierarchy lists them directly. Almost every add, remove and update
        /// handler switches on it and ignores any other value.
        /// </summary>
        protected ServerTreeViewItemVisualState _serverVisualState;

        /// <summary>
        /// Resolved in the constructor and used only to subscribe to TagsHierarchyChangedEvent.
        /// </summary>
        protected IEventAggregator _eventAggregator;

        /// <summary>
        /// When true, secondary servers appear as child server items and component work is passed
        /// to the matching server item. When false, every component becomes a direct child of this
        /// item. DisplayRemoteServers also requires admin rights before reporting it as true.
        /// </summary>
        protected bool _supportRemoteServerHierarchy;

        /// <summary>
        /// Key of the server this item was created under, taken from the constructor; null when
        /// none was passed.
        /// </summary>
        protected readonly ServerCompositeKey? _parentServerKey;

        /// <summary>
        /// Secondary servers that are immediate children of this item, keyed by composite key.
        /// FindServer, FindComponent, CleanUp and RebuildMenues recurse through this map, so it
        /// must match the server items held in Children.
        /// </summary>
        protected readonly Dictionary<ServerCompositeKey, ServerTreeItemViewModel> _directRemoteServersMap;

        /// <summary>
        /// Components owned by this server item, keyed by component ID. In simple mode they are
        /// direct children; in tag mode they sit inside tag branches. Removal and update handlers
        /// look components up here.
        /// </summary>
        protected readonly Dictionary<Guid, ComponentTreeItemViewModel> _directComponentsMap;

        /// <summary>
        /// Top-level tag items of the tag tree, keyed by the first selected tag together with its
        /// value. Components that share that value share one branch.
        /// </summary>
        protected readonly Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModel> _tagValuesHierarchyMap;

        /// <summary>
        /// Key: ComponentID, Value: ComponentTreeItem
        /// </summary>
        protected Dictionary<Guid, ComponentTreeItemViewModel> _allComponentsMap;

        /// <summary>
        /// Chosen tags, and for each tag value the components that carry it; null means nothing is
        /// selected. Tag mode reads it to place components, and tag-map diffs edit it.
        /// </summary>
        protected SortedTagMap _selectedTagsValuesAndComponents;

        /// <summary>
        /// Creates the server, component and tag items, so derived view models can change which
        /// item types appear in the tree.
        /// </summary>
        protected readonly ITreeItemFactory _treeItemFactory;

        /// <summary>
        /// Taken from the thread that runs the constructor. Data updates and icon loading for this
        /// item are marshalled to that thread.
        /// </summary>
        protected readonly Dispatcher _dispatcher;

        /// <summary>
        /// True only while the DisplayTags setter is pushing its own change to TagManager.
        /// </summary>
        private bool _avoidFromTagManagerUpdate;

        /// <summary>
        /// Version built with no arguments (0.0). It marks "no extended update number read" in the
        /// ServerVersion comparison.
        /// </summary>
        private readonly Version _defaultVersion = new Version();

        /// <summary>
        /// Cache the Icons BitmapImage objects, since they weigh in at a few Kb each.
        /// </summary>
        private readonly Dictionary<string, BitmapImage> _iconCache;

        /// <summary>
        /// Answers admin and licence questions for this server's key.
        /// </summary>
        private ISecurityService _securityService;

        /// <summary>
        /// Product version reported by the server, or null when it is unknown or could not be
        /// parsed.
        /// </summary>
        private Version _serverVersion;

        /// <summary>
        /// Plain integer update number from the server. It is compared only while
        /// _updateNumberExtended still equals _defaultVersion.
        /// </summary>
        private int _updateNumber;

        /// <summary>
        /// Extended update version from the server. It replaces the plain update number in the
        /// comparison once it differs from _defaultVersion.
        /// </summary>
        private Version _updateNumberExtended = new Version();

        /// <summary>
        /// Builds the item from the server's configuration, then subscribes to TagManager changes
        /// and takes any stored tag state for the URL. Several steps depend on fields set earlier
        /// in this constructor, so the order of assignments matters.
        /// </summary>
        public ServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey,
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState, bool supportRemoteServerHierarchy,
            IDataService dataservice, ITreeItemFactory treeItemFactory, ServerCompositeKey? rootServerKey = null,
            ServerCompositeKey? parentServerKey = null)
        {
            _treeView = treeView;
            ServerKey = serverKey;
            // A missing rootServerKey makes this server its own root. Component items and icons
            // are keyed by RootServerKey.
            SetRootServerCompositeKey(serverKey, rootServerKey);
            _dataService = dataservice;
            _connectionState = connectionState;
            // Needs _dataService to be set already, because an empty node name falls back to the
            // server URL read through the data service.
            DisplayName = GetVirtualName(configurationParameterAndValueContainer);
            _supportRemoteServerHierarchy = supportRemoteServerHierarchy;
            _serverVisualState = ServerTreeViewItemVisualState.SimpleComponentHierarchy;
            _iconCache = new Dictionary<string, BitmapImage>();
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
            OverallConnectionStatus = new ConnectionStateAndLicenseStatus();
            OverallConnectionStatus.ConnectionState = connectionState;
            // Parent is not assigned anywhere in this constructor, so for a newly constructed item
            // this check and the one below depend only on what the base class sets.
            if (Parent == null)
            {
                // The licence state is read once here; UpdateServerData reads it again on every
                // server data update.
                OverallConnectionStatus.IsExpired = _securityService.IsLicenseExpired(serverKey);
            }

            _parentServerKey = parentServerKey;

            // Menus are built before _treeItemFactory and the maps are assigned, so an override of
            // either menu method runs while those fields are still null.
            this.CreateContextMenuItems();
            this.CreateTopPanelMenuItems();

            _treeItemFactory = treeItemFactory;

            // All four maps start empty. The tree fills them only when CreateTree runs or when
            // data events arrive.
            _directRemoteServersMap = new Dictionary<ServerCompositeKey, ServerTreeItemViewModel>();
            _directComponentsMap = new Dictionary<Guid, ComponentTreeItemViewModel>();
            _allComponentsMap = new Dictionary<Guid, ComponentTreeItemViewModel>();
            _tagValuesHierarchyMap = new Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModel>();


            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

            // Every server item subscribes. OnServerHierarchyChanged then filters the events by
            // this item's RootURL.
            _eventAggregator.GetEvent<TagsHierarchyChangedEvent>()
                .Subscribe(OnServerHierarchyChanged);

            _dispatcher = Dispatcher.CurrentDispatcher;

            // SelectedTags must exist before the tag-state call below, because that call clears
            // and refills it through CreateSummaryOfSelectedTags.
            SelectedTags = new RangeObservableCollection<ConfigurationParameterBase>();

            // A root server takes the tag selection and display mode that TagManager already holds
            // for its URL, so a restored server reopens with the same grouping.
            if (this.Parent == null &&
                TagManager.Instance.TryGetServer(ServerKey.RootURL, out ServerWithTags tagsData))
                this.SetTagSelectionToEmptyServer(tagsData.Tags, tagsData.IsTagHierarchy, tagsData.ShowSecondaryServers);
            // SetVersion fills _updateNumberExtended or _updateNumber as a side effect, and the
            // ServerVersion setter reads them, so the call must run before the assignment, as it
            // does here.
            ServerVersion = SetVersion(configurationParameterAndValueContainer);
            // Both flags start true; derived view models can clear IsTreeUpdateEnabled to make
            // Update ignore live data events.
            this.IsTreeUpdateEnabled = true;
            this.ShouldUpdateTagManager = true;
        }

        /// <summary>
        /// Unlike ApplyTagSelection, this only stores the selection and sets the mode and flag. It
        /// neither builds the tree nor notifies TagManager, which suits an item that has no
        /// children yet.
        /// </summary>
        private void SetTagSelectionToEmptyServer(SortedTagMap tags, bool isTagHierarchy, bool displayTags)
        {
            this._selectedTagsValuesAndComponents = tags;
            this.CreateSummaryOfSelectedTags();
            this._serverVisualState = isTagHierarchy
                ? ServerTreeViewItemVisualState.TagHierarchy
                : ServerTreeViewItemVisualState.SimpleComponentHierarchy;
            this._supportRemoteServerHierarchy = displayTags;
        }

        public ConnectionStateAndLicenseStatus OverallConnectionStatus { get; set; }

        public Version ServerVersion
        {
            get { return _serverVersion; }
            set
            {
                _serverVersion = value;
                if (value == null)
                {
                    VersionState = ServerVersionState.None;
                }
                else
                {
                    // The client side of the comparison is the executing assembly's version
                    // together with its UpdateNumberAttribute, read each time the value is set.
                    var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    var attribute =
                        Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(UpdateNumberAttribute), false)[0] as UpdateNumberAttribute;
                    var updateNumber = attribute.UpdateNumber;
                    var updateVersion = attribute.Version();
                    // The server's product version must equal this assembly's version before the
                    // update numbers are compared at all; any difference there is reported as
                    // DifferentFromClient.
                    if (!(assemblyVersion == _serverVersion))
                    {
                        VersionState = ServerVersionState.DifferentFromClient;
                    }
                    else if (_updateNumberExtended != _defaultVersion && updateVersion != _updateNumberExtended ||
                             _updateNumberExtended == _defaultVersion && updateNumber != _updateNumber)
                    {
                        // Reached when an extended number was read and differs from the
                        // attribute's Version(), or when none was read (the field still equals
                        // 0.0) and the plain integers differ.
                        VersionState = ServerVersionState.DifferentFromClient;
                    }
                    else
                    {
                        VersionState = ServerVersionState.Equal;
                    }
                }

                // Only VersionState is announced; no change notification is raised for
                // ServerVersion itself.
                RaisePropertyChanged(nameof(VersionState));
            }
        }

        /// <summary>
        /// Identity of this item. FindServer matches on it, and the event handlers compare incoming
        /// keys against it.
        /// </summary>
        public ServerCompositeKey ServerKey { get; private set; }

        /// <summary>
        /// Raises PropertyChanged only when the state really changes, so setting the same state
        /// again does nothing.
        /// </summary>
        public ConnectionState ConnectionState
        { 
            get { return _connectionState; }
            set
            {
                if (_connectionState != value)
                {
                    _connectionState = value;
                    RaisePropertyChanged(nameof(ConnectionState));
                }
            }
        }

        /// <summary>
        /// Can use as a single instance for a server View. The view can subscribe to AddToList event and get
        /// the built SearchList.
        /// </summary>
        public SearchViewModel SearchCriterion { get; private set; }

        public virtual bool RemoteServersAllowed
        {
            // False only for the inner server URL; every other server allows secondary servers.
            get { return ServerKey.RootURL != FENROBEXClientGlobals.FENROBEXInnerServerURL; }
        }

        public bool IsInnerServer
        {
            get { return ServerKey.RootURL == FENROBEXClientGlobals.FENROBEXInnerServerURL; }
        }

        /// <summary>
        /// When false, the DisplayTags setter changes the view without telling TagManager.
        /// </summary>
        public bool ShouldUpdateTagManager { get; set; }

        /// <summary>
        /// Checked at the start of Update. While false, data events are dropped rather than queued.
        /// </summary>
        public bool IsTreeUpdateEnabled { get; protected set; }

        /// <summary>
        /// DO NOT remove. Used by the derived view models.
        /// </summary>
        internal ITreeItemFactory Factory
        {
            get { return this._treeItemFactory; }
        }

        /// <summary>
        /// DO NOT remove. Used by the derived view models.
        /// </summary>
        internal IDataService DataService
        {
            get { return this._dataService; }
        }

        public bool DisplayTags
        {
            // Reflects only _serverVisualState: true in TagHierarchy, false in any other state.
            get
            {
                if (this._serverVisualState != ServerTreeViewItemVisualState.TagHierarchy)
                {
                    return false;
                }

                return true;
            }
            set
            {
                // Exceptions from the rebuild or from TagManager are logged rather than passed to
                // the binding that set the value.
                try
                {
                    this.SetTagsVisibility(value);

                    if (ShouldUpdateTagManager)
                    {
                        try
                        {
                            // This flag stops OnServerHierarchyChanged from applying the selection
                            // again when TagManager broadcasts the change that this setter has
                            // just made.
                            _avoidFromTagManagerUpdate = true;
                            // Passes the current selection together with the DisplayRemoteServers
                            // getter. That getter already folds in admin rights, so TagManager can
                            // receive false even when the stored flag is true.
                            TagManager.Instance.SetTagHierarchy(this.ServerKey.RootURL, _selectedTagsValuesAndComponents,
                                value, this.DisplayRemoteServers);
                        }
                        finally
                        {
                            _avoidFromTagManagerUpdate = false;
                        }
                    }
                }
                catch (Exception exp)
                {
                    UILoggerUtils.LogException(exp);
                }
            }
        }

        /// <summary>
        /// Returns a new SortedTagMap built from the current selection rather than the field
        /// itself. The constructor call fails if nothing is selected.
        /// </summary>
        internal SortedTagMap GetSelectedTags()
        {
            return new SortedTagMap(this._selectedTagsValuesAndComponents);
        }

        protected void SetTagsVisibility(bool displayTags)
        {
            // Rebuilds when the mode changes, and also when tag mode is requested again, so that a
            // new tag selection is redrawn even though the mode stays the same.
            if (this.DisplayTags != displayTags)
            {
                if (displayTags)
                {
                    this._serverVisualState = ServerTreeViewItemVisualState.TagHierarchy;
                }
                else
                {
                    this._serverVisualState = ServerTreeViewItemVisualState.SimpleComponentHierarchy;
                }

                CreateTree();
            }
            else if (displayTags)
            {
                CreateTree();
            }

            // Raised on every call, even when the mode did not change.
            RaisePropertyChanged(nameof(DisplayTags));
        }

        public bool DisplayRemoteServers
        {
            get
            {
                // IsAdmin can return null; null, like false, hides the secondary servers.
                var admin = IsAdmin();
                return admin.HasValue && admin.Value && _supportRemoteServerHierarchy;
            }
            set
            {
                // Enabling is refused only when the security service answers a definite false; a
                // null answer lets it through, although the getter still reports false for null.
                if (value != _supportRemoteServerHierarchy)
                {
                    if (value)
                        if (IsAdmin().HasValue)
                            if (!IsAdmin().Value)
                                return;

                    _supportRemoteServerHierarchy = value;
                    // A change of the flag alters where components go, so the whole tree is
                    // rebuilt.
                    CreateTree();
                }
            }
        }

        /// <summary>
        /// Top-level tags of the current selection, refilled by CreateSummaryOfSelectedTags.
        /// ValidateTagsSelection reads its count to leave tag mode once it is empty.
        /// </summary>
        public RangeObservableCollection<ConfigurationParameterBase> SelectedTags { get; set; }

        public SortedTagMap SelectedTagsValuesAndComponents
        {
            // Returns the live field, not a new map, so callers see later changes made by tag-map
            // diffs.
            get { return this._selectedTagsValuesAndComponents; }
        }

        /// <summary>
        /// Set while CreateTree runs. A CreateTree call that sees it set returns at once.
        /// </summary>
        public bool IsBuildingTree { get; protected set; }

        /// <summary>
        /// Written by the ServerVersion setter, which raises PropertyChanged for it.
        /// </summary>
        public ServerVersionState VersionState { get; set; }

        /// <summary>
        /// Entry point for data-service events. It works from either thread, since
        /// Dispatcher.Invoke from the dispatcher's own thread runs the delegate directly.
        /// </summary>
        internal void UpdateData(BaseDataUpdatedEventArgs args)
        {
            UILoggerUtils.Log("Server start  data changed " + DateTime.Now, LogLevel.TraceVerbose);

            // Invoke blocks the calling thread until Update has run on the UI dispatcher, so
            // events are applied one at a time and in the order they arrive.
            _dispatcher.Invoke(new Action<BaseDataUpdatedEventArgs>(Update), args);
            UILoggerUtils.Log("Server end  data changed " + DateTime.Now, LogLevel.TraceVerbose);
        }

        /// <summary>
        /// Returns the server's full tag map, not just the selection, or null when the data service
        /// does not know this key.
        /// </summary>
        public FENROBEX.Data.Configurations.Tag.TagMap GetServerAvailableTags()
        {
            Server server = this._dataService.GetServer(this.ServerKey);
            if (server != null)
            {
                return server.Tags;
            }

            return null;
        }

        public virtual void ApplyTagSelection(SortedTagMap selectedTagsValuesAndComponents, bool showTags,
            bool fireTagSelectionChanged, bool displaySecondaryServers)
        {
            // The lock covers only the local state; TagManager is notified outside it, and only
            // when fireTagSelectionChanged is true, so a selection that came from TagManager is
            // not sent back to it.
            lock (_lock)
            {
                try
                {
                    // Must be stored before SetTagsVisibility, because the rebuild started there
                    // reads this field.
                    this._selectedTagsValuesAndComponents = selectedTagsValuesAndComponents;

                    this.CreateSummaryOfSelectedTags();

                    this.SetTagsVisibility(showTags);

                    // This setter can rebuild the tree again and may refuse to enable secondary
                    // servers for a non-admin. It reaches CreateTree, which takes _lock again; C#
                    // lock is reentrant on the same thread, so the nested call does not block.
                    this.DisplayRemoteServers = displaySecondaryServers;
                }
                catch (System.Exception exp)
                {
                    UILoggerUtils.LogException(exp);
                }
            }

            // The arguments passed in are sent, not the field, so any exception caught above does
            // not change what TagManager receives.
            if (fireTagSelectionChanged)
            {
                TagManager.Instance.SetTagHierarchy(this.ServerKey.RootURL, selectedTagsValuesAndComponents,
                    showTags, displaySecondaryServers);
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher. Exceptions are logged, not thrown, so one bad event does not
        /// stop later updates.
        /// </summary>
        private void Update(BaseDataUpdatedEventArgs args)
        {
            if (!IsTreeUpdateEnabled)
                return;
            try
            {
                // Event types other than these five fall through and are ignored.
                if (args is ServerAddedEventArgs)
                {
                    // Secondary servers are added only in the full application type, never in the
                    // other types.
                    if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.FENROBEX)
                        AddRemoteServer(args as ServerAddedEventArgs);
                }
                else if (args is ServerRemovedEventArgs)
                {
                    RemoveRemoteServer(args as ServerRemovedEventArgs);
                }
                else if (args is ServerDataUpdatedEventArgs)
                {
                    UpdateServer(args as ServerDataUpdatedEventArgs);
                }
                else if (args is ComponentsDataUpdatedEventArgs)
                {
                    UpdateComponents(args as ComponentsDataUpdatedEventArgs);
                }
                else if (args is TagMapUpdatedEventArgs)
                {
                    UpdateTagMap(args as TagMapUpdatedEventArgs);
                }
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp,false);
            }
        }

        /// <summary>
        /// ToList returns a new list, so the caller can iterate it while later events change the
        /// map.
        /// </summary>
        public IEnumerable<Guid> GetServerAllComponentsIDs()
        {
            return _allComponentsMap.Keys.ToList();
        }

        public bool? IsAdmin()
        {
            // The default is false, so without a security service the user is treated as a
            // non-admin.
            var isAdmin = new bool?(false);
            if (_securityService != null) isAdmin = _securityService.IsAdmin(ServerKey);
            return isAdmin;
        }

        /// <summary>
        /// Empty hook, called from the constructor and from RebuildMenues. Overrides run during
        /// construction, before most fields are set.
        /// </summary>
        protected virtual void CreateTopPanelMenuItems()
        {
        }


        /// <summary>
        /// Applies TagManager's stored state when the event is for this item's URL. It passes false
        /// for fireTagSelectionChanged and builds a new SortedTagMap from the event's tags before
        /// applying them.
        /// </summary>
        private void OnServerHierarchyChanged(TagsHierarchyChangedEventArgs args)
        {
            try
            {
                if (!_avoidFromTagManagerUpdate && this.ServerKey.RootURL.Equals(args.Server.ServerURL))
                {
                    this.ApplyTagSelection(new SortedTagMap(args.Server.Tags), args.Server.IsTagHierarchy, false,
                        args.Server.ShowSecondaryServers);
                }
            }
            catch (System.Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }
        }

        private void AddRemoteServer(ServerAddedEventArgs args)
        {
            // With secondary servers hidden, a server-added event changes nothing; only that
            // server's components appear, through component events.
            if (_supportRemoteServerHierarchy)
            {
                try
                {
                    // A failure while checking admin rights is swallowed, and the server is then
                    // added anyway.
                    if (_securityService.IsAdmin(ServerKey).HasValue)
                        if (!_securityService.IsAdmin(ServerKey).Value)
                            return;
                }
                catch
                {
                }

                // Both known states add the server in the same way, and any other state ignores
                // the event.
                switch (this._serverVisualState)
                {
                    case ServerTreeViewItemVisualState.TagHierarchy:
                    case ServerTreeViewItemVisualState.SimpleComponentHierarchy:
                        FindAndAddRemoteServer(args);
                        break;
                }
            }
        }

        private void FindAndAddRemoteServer(ServerAddedEventArgs args)
        {
            // ParentServerKey.Value throws when the event has no parent key; Update catches and
            // logs that.
            ServerTreeItemViewModel parentServerTreeItemVM = FindServer(args.ParentServerKey.Value);
            // A parent key that is not found in this subtree means the event is ignored.
            if (parentServerTreeItemVM != null)
            {
                ServerTreeItemViewModel serverTreeItemVM = this._treeItemFactory.CreateServerTreeItemViewModel(
                    this._treeView,
                    args.ServerKey, args.ServerConfigurations, args.ServerConnectionState,
                    _supportRemoteServerHierarchy,
                    parentServerKey: args.ParentServerKey, rootServerKey: this.RootServerKey);
                parentServerTreeItemVM.Children.Add(serverTreeItemVM);
                // The new item is stored in the parent's own map, not this one, so that FindServer
                // and FindComponent can reach it through the chain of parent servers.
                parentServerTreeItemVM._directRemoteServersMap[serverTreeItemVM.ServerKey] = serverTreeItemVM;
            }
        }

        private void FindAndRemoveRemoteServer(ServerRemovedEventArgs args)
        {
            // As with adding, a missing ParentServerKey throws here, and Update logs the
            // exception.
            ServerTreeItemViewModel parentServerTreeItemVM = FindServer(args.ParentServerKey.Value);
            if (parentServerTreeItemVM != null)
            {
                // RemoveDirectRemoteServer removes the child and cleans it up.
                parentServerTreeItemVM.RemoveDirectRemoteServer(args.ServerKey);
            }
        }

        /// <summary>
        /// Also called from UpdateServer with an empty component list when a hidden secondary
        /// server loses its connection.
        /// </summary>
        private void RemoveRemoteServer(ServerRemovedEventArgs args)
        {
            switch (this._serverVisualState)
            {
                case ServerTreeViewItemVisualState.TagHierarchy:
                    RemoveRemoteServerInTagHierarchyMode(args);
                    break;
                case ServerTreeViewItemVisualState.SimpleComponentHierarchy:
                    RemoveRemoteServerInSimpleComponentHierarchyMode(args);
                    break;
            }
        }

        private void RemoveRemoteServerInTagHierarchyMode(ServerRemovedEventArgs args)
        {
            if (_supportRemoteServerHierarchy)
                FindAndRemoveRemoteServer(args);
            else
                RemoveRemoteServerComponentsInTagHierarchyModeRemoteServersNotSupported(args.ServerKey);
            // In tag mode every component of the removed server is also dropped from the overall
            // map, whichever branch ran above.
            foreach (Guid componentKey in _allComponentsMap.Values.Where(cmp => cmp.ParentServerKey.Equals(args.ServerKey))
                .Select(cmp => cmp.ComponentKey).ToList())
            {
                _allComponentsMap.Remove(componentKey);
            }
        }

        /// <summary>
        /// With secondary servers hidden, the removed server's components are direct components
        /// here. Each one is taken out of its tag branch and the empty branches are pruned.
        /// </summary>
        private void RemoveRemoteServerComponentsInTagHierarchyModeRemoteServersNotSupported(ServerCompositeKey serverKey)
        {
            foreach (Guid componentKey in _directComponentsMap.Values.Where(cmp => cmp.ParentServerKey.Equals(serverKey))
                .Select(cmp => cmp.ComponentKey).ToList())
            {
                RemoveDirectComponentByTagHirarchyMode(componentKey);
            }
        }

        private void RemoveRemoteServerInSimpleComponentHierarchyMode(ServerRemovedEventArgs args)
        {
            // Without the hierarchy, the helper below already removes the components from every
            // map, so the method returns early. With it, the child server item is dropped and its
            // components are then removed from the overall map.
            if (!_supportRemoteServerHierarchy)
            {
                RemoveRemoteServerComponentsInSimpleHierarchyModeRemoteServersNotSupported(args.ServerKey);
                return;
            }

            FindAndRemoveRemoteServer(args);
            foreach (Guid componentKey in _allComponentsMap.Values.Where(cmp => cmp.ParentServerKey.Equals(args.ServerKey))
                .Select(cmp => cmp.ComponentKey).ToList())
            {
                _allComponentsMap.Remove(componentKey);
            }
        }

        private void RemoveRemoteServerComponentsInSimpleHierarchyModeRemoteServersNotSupported(
            ServerCompositeKey serverKey)
        {
            // ToList takes the matches first, because removing from a Dictionary while enumerating
            // it throws.
            foreach (ComponentTreeItemViewModel componentVM in _directComponentsMap.Values
                .Where(cmp => cmp.ParentServerKey.Equals(serverKey)).ToList())
            {
                Children.Remove(componentVM);
                _directComponentsMap.Remove(componentVM.ComponentKey);
                _allComponentsMap.Remove(componentVM.ComponentKey);
                componentVM.CleanUp();
            }

            try
            {
                // After the removed server's own components are gone, any direct component not
                // reported by the root server is also dropped. Errors here, such as a missing root
                // server, are only logged.
                List<Guid> rootServerDirectComponents = _dataService.GetServer(RootServerKey).GetAllComponentsIDs().ToList();
                // Except leaves the direct keys that the root server no longer reports. Example:
                // direct {A, B, C} and root {A, C} remove only B.
                foreach (var componentKey in _directComponentsMap.Keys.ToList().Except(rootServerDirectComponents).ToList())
                {
                    if (_directComponentsMap.TryGetValue(componentKey, out ComponentTreeItemViewModel component))
                    {
                        Children.Remove(component);
                        _directComponentsMap.Remove(componentKey);
                        _allComponentsMap.Remove(componentKey);
                        component.CleanUp();
                    }
                }
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }

        }

        /// <summary>
        /// An unknown key does nothing. A known one is removed from the map and from Children, then
        /// cleaned up along with its own subtree.
        /// </summary>
        private void RemoveDirectRemoteServer(ServerCompositeKey serverKey)
        {
            ServerTreeItemViewModel serverTreeItemVM = null;
            if (_directRemoteServersMap.TryGetValue(serverKey, out serverTreeItemVM))
            {
                _directRemoteServersMap.Remove(serverKey);
                Children.Remove(serverTreeItemVM);
                serverTreeItemVM.CleanUp();
            }
        }

        private void UpdateServer(ServerDataUpdatedEventArgs args)
        {
            // With the hierarchy shown, the matching server item, which can be this one, updates
            // its own data; an unknown key is ignored.
            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModel serverTreeItemVM = FindServer(args.ServerKey);
                if (serverTreeItemVM != null)
                {
                    serverTreeItemVM.UpdateServerData(args);
                }
            }
            else
            {
                if (args.ServerKey.Equals(this.ServerKey))
                {
                    UpdateServerData(args);
                }
                else
                {
                    // When the secondary servers are hidden, a secondary server that fails to
                    // connect or needs authentication has its components taken out of this tree.
                    if (args.ServerConnectionState == ConnectionState.FailToConnect ||
                        args.ServerConnectionState == ConnectionState.AuthenticationRequired)
                    {
                        RemoveRemoteServer(new ServerRemovedEventArgs(args.ServerKey, args.ParentServerKey,
                            new List<Guid>()));
                    }
                }
            }
        }

        private void UpdateServerData(ServerDataUpdatedEventArgs args)
        {
            // Captured before the setter runs so that a change can be detected afterwards.
            ConnectionState oldConnectionState = this.ConnectionState;
            this.ConnectionState = args.ServerConnectionState;

            OverallConnectionStatus.ConnectionState = args.ServerConnectionState;
            // The licence expiry is asked again on every update, not only when the state changes.
            OverallConnectionStatus.IsExpired = _securityService.IsLicenseExpired(ServerKey);
            try
            {
                // Error and licence states clear the tree and show the URL in place of the name;
                // any other change, and every update with no change, refreshes the name and
                // version.
                if (oldConnectionState != this.ConnectionState)
                {
                    if (this.ConnectionState == ConnectionState.FailToConnect ||
                        this.ConnectionState == ConnectionState.LicenceRequired ||
                        this.ConnectionState == ConnectionState.LicenseExpired ||
                        this.ConnectionState == ConnectionState.LicenseInvalid ||
                        this.ConnectionState == ConnectionState.LicenseUpgradeNeeded ||
                        this.ConnectionState == ConnectionState.AuthenticationRequired ||
                        this.ConnectionState == ConnectionState.ServerNotExists)
                    {
                        this.ClearCachedItems();
                        // The tree is emptied and the URL replaces the node name. Example: a
                        // change from FailToConnect to LicenseExpired is still a change into this
                        // list, so it clears again.
                        this.DisplayName = GetUrlFromServer(this.ServerKey);
                    }
                    else
                    {
                        this.UpdateServerConfigurations(args.ServerConfigurations);
                    }
                }
                else
                {
                    this.UpdateServerConfigurations(args.ServerConfigurations);
                }

                // Menus depend on connection state, so they are rebuilt only when it actually
                // changed.
                if (oldConnectionState != this.ConnectionState)
                {
                    this.RebuildMenues();
                }
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }

            // Raised after the try block, so the binding refreshes even when the work above
            // failed.
            RaisePropertyChanged(nameof(OverallConnectionStatus));
        }

        private void UpdateServerConfigurations(ConfigurationParameterAndValueContainer configurations)
        {
            // An empty or null configuration keeps the previous name and version rather than
            // resetting them.
            if (configurations == null || configurations.Count == 0)
                return;
            this.DisplayName = this.GetVirtualName(configurations);
            this.ServerVersion = SetVersion(configurations);
        }


        /// <summary>
        /// Reads the update number from the first key present, in order: the textual extended
        /// version, the numeric version including minor, then the plain integer. Only one of them
        /// is stored per call, and a field not reached keeps its value from an earlier call.
        /// Returns null when PRODUCT_VERSION is missing or does not parse, which makes VersionState
        /// None.
        /// </summary>
        private Version SetVersion(ConfigurationParameterAndValueContainer configurations)
        {
            string version;
            int updateNumber = 0;
            double updateNumberVersion = 0;
            try
            {
                // Tried in order, and the first key found wins. Example: when the extended text is
                // present, _updateNumber keeps whatever an earlier call stored.
                if (configurations.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SERVER_UPDATE_NUMBER_VERSION), out string updateNumberV))
                {
                    _updateNumberExtended = FENROBEX.Data.Common.Utils.ParseUpdateVersion(updateNumberV);
                }
                else if (configurations.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SERVER_UPDATE_NUMBER_INCLUDING_MINOR_VERSION), out updateNumberVersion))
                {
                    // The double is formatted with the invariant culture so a value such as 3.5
                    // becomes "3.5" and not "3,5" under a comma-decimal locale before it is
                    // parsed.
                    _updateNumberExtended = FENROBEX.Data.Common.Utils.ParseUpdateVersion(updateNumberVersion.ToString(CultureInfo.InvariantCulture));
                }
                else if (configurations.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SERVER_UPDATE_NUMBER), out updateNumber))
                {
                    _updateNumber = updateNumber;
                }

                // The product version is read whichever update key matched. Text such as "5.2.1"
                // parses to Version 5.2.1; text that does not parse leads to the null return
                // below.
                if (configurations.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PRODUCT_VERSION), out version))
                {
                    Version ver = null;
                    if (Version.TryParse(version, out ver))
                        return ver;
                }
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp, false);
            }

            return null;
        }

        private void UpdateComponents(ComponentsDataUpdatedEventArgs args)
        {
            // Additions run before removals and updates, so an event that adds and updates the
            // same component updates the new view model.
            if (args.AddedComponents != null && args.AddedComponents.Count > 0)
            {
                this.AddComponents(args);
            }

            if (args.RemovedComponents != null && args.RemovedComponents.Count > 0)
            {
                this.RemoveComponents(args);
            }

            if (args.UpdatedComponents != null && args.UpdatedComponents.Count > 0)
            {
                this.UpdateComponentsData(args);
            }
        }

        /// <summary>
        /// Each tuple carries a component ID as Item1 and its configurations as Item2. All items
        /// are created first and then placed according to the current mode.
        /// </summary>
        private void AddComponents(ComponentsDataUpdatedEventArgs args)
        {
            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.StandaloneTrends)
            {
                // In the standalone trends application, only components that come with no parent
                // server key are added.
                if (args.ParentServerKey != null) return;
            }

            UILoggerUtils.Log("Add components", LogLevel.TraceVerbose);
            List<ComponentTreeItemViewModel> componentsToAdd = new List<ComponentTreeItemViewModel>();
            foreach (var componentIDToAdd in args.AddedComponents)
            {
                ComponentTreeItemViewModel componentVM = this.CreateComponent(componentIDToAdd.Item1,
                    args.ServerKey, componentIDToAdd.Item2);
                componentsToAdd.Add(componentVM);
            }

            UILoggerUtils.Log("Create components", LogLevel.TraceVerbose);
            AddComponentRange(componentsToAdd);
        }        
        
        /// <summary>
        /// Placement follows the mode at the time of the call; in any other state the new items are
        /// dropped.
        /// </summary>
        private void AddComponentRange(List<ComponentTreeItemViewModel> componentsToAdd)
        {
            foreach (ComponentTreeItemViewModel componentVM in componentsToAdd)
            {
                switch (this._serverVisualState)
                {
                    case ServerTreeViewItemVisualState.TagHierarchy:
                        this.AddComponentToServerInTagHierarchyMode(componentVM);
                        break;
                    case ServerTreeViewItemVisualState.SimpleComponentHierarchy:
                        this.AddComponentToServerInSimpleHierarchyMode(componentVM);
                        break;
                }
            }
        }

        protected void AddComponentToServerInSimpleHierarchyMode(ComponentTreeItemViewModel componentVM)
        {
            if (_supportRemoteServerHierarchy)
            {
                // The parent server is found by the component's ParentServerKey. If it is absent
                // the component is not shown, but the overall map below still records it.
                ServerTreeItemViewModel parentServerVM = FindServer(componentVM.ParentServerKey);
                UILoggerUtils.Log("AddComponentToServerInSimpleHierarchyMode:Find parent", LogLevel.TraceVerbose);
                if (parentServerVM != null)
                {
                    parentServerVM.AddDirectComponentInSimpleHierarchyMode(componentVM);
                }
            }
            else
            {
                AddDirectComponentInSimpleHierarchyMode(componentVM);
            }

            // Any existing entry is replaced, so a component that is added again points to its
            // newest view model.
            if (_allComponentsMap.ContainsKey(componentVM.ComponentKey))
            {
                _allComponentsMap.Remove(componentVM.ComponentKey);
            }

            _allComponentsMap.Add(componentVM.ComponentKey, componentVM);
        }

        /// <summary>
        /// An item already stored under the same ID is taken out of Children first, so adding a
        /// component again does not show it twice.
        /// </summary>
        private void AddDirectComponentInSimpleHierarchyMode(ComponentTreeItemViewModel component)
        {
            if (_directComponentsMap.TryGetValue(component.ComponentKey, out ComponentTreeItemViewModel oldVM))
            {
                _directComponentsMap.Remove(component.ComponentKey);
                this.Children.Remove(oldVM);
            }

            _directComponentsMap[component.ComponentKey] = component;
            UILoggerUtils.Log("AddComponentToServerInSimpleHierarchyMode:Find parent", LogLevel.TraceVerbose);
            this.Children.Add(component);
            // Parent is set after the item joins Children. The tag-mode removal and pruning code
            // walks up through Parent.
            component.Parent = this;
        }

        protected void AddComponentToServerInTagHierarchyMode(ComponentTreeItemViewModel componentVM)
        {
            // Without any selected tags there is no hierarchy to place the component in, so it is
            // neither shown nor recorded in the overall map.
            if (this._selectedTagsValuesAndComponents == null ||
                this._selectedTagsValuesAndComponents.Count() == 0)
            {
                return;
            }

            // The component's values for the selected tags, in selection order. A List is built so
            // the first level can be read by index and later levels by position.
            List<ConfigurationParameterAndValue> componentSelectedtagsAndValues =
                new List<ConfigurationParameterAndValue>(this._selectedTagsValuesAndComponents.GetComponentVisualTagsAndValues(componentVM.ComponentKey));

            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModel parentServerVM = this.FindServer(componentVM.ParentServerKey);
                if (parentServerVM != null)
                {
                    parentServerVM.AddDirectComponentInTagHierarchyMode(componentVM, componentSelectedtagsAndValues);
                }
            }
            else
            {
                this.AddDirectComponentInTagHierarchyMode(componentVM, componentSelectedtagsAndValues);
            }

            // Unlike simple mode, an existing entry is kept here rather than replaced.
            if (!_allComponentsMap.ContainsKey(componentVM.ComponentKey))
            {
                _allComponentsMap[componentVM.ComponentKey] = componentVM;
            }
        }

        private void AddDirectComponentInTagHierarchyMode(ComponentTreeItemViewModel componentVM,
            List<ConfigurationParameterAndValue> componentSelectedtagsAndValues)
        {
            // A component whose selected tags all hold NoValue is left out of the tag tree.
            // Otherwise index 0 is the top tag level and the tag item below it places the
            // component from level 1.
            if (!IsComponentAllValuesIsNoValue(componentSelectedtagsAndValues))
            {
                ConfigurationParameterAndValue currentConfigAndValue = componentSelectedtagsAndValues[0];
                TagTreeItemViewModel currentParentTre = null;
                // An existing top branch for this tag value is reused. Otherwise one is created,
                // recorded in the map and attached under this server.
                if (!_tagValuesHierarchyMap.TryGetValue(currentConfigAndValue, out currentParentTre))
                {
                    currentParentTre = this._treeItemFactory.CreateTagTreeItemViewModel(this.RootServerKey,
                        currentConfigAndValue, _treeView);
                    _tagValuesHierarchyMap.Add(currentConfigAndValue, currentParentTre);
                    currentParentTre.Parent = this;
                    this.Children.Add(currentParentTre);
                }

                // An existing entry is kept, so the first item stored for an ID stays the one that
                // update and removal find.
                if (!_directComponentsMap.ContainsKey(componentVM.ComponentKey))
                {
                    _directComponentsMap.Add(componentVM.ComponentKey, componentVM);
                }

                currentParentTre.AddComponentChild(componentVM, componentSelectedtagsAndValues, 1);
            }
        }

        /// <summary>
        /// Each ID is handled on its own, against the server key carried by the event.
        /// </summary>
        private void RemoveComponents(ComponentsDataUpdatedEventArgs args)
        {
            foreach (var componentIDtoRemove in args.RemovedComponents)
            {
                this.RemoveComponent(args.ServerKey, componentIDtoRemove);
            }
        }

        /// <summary>
        /// Any state other than the two known ones ignores the removal.
        /// </summary>
        private void RemoveComponent(ServerCompositeKey serverKey, Guid componentKey)
        {
            switch (this._serverVisualState)
            {
                case ServerTreeViewItemVisualState.TagHierarchy:
                    RemoveComponentInTagHierarchyMode(serverKey, componentKey);
                    break;
                case ServerTreeViewItemVisualState.SimpleComponentHierarchy:
                    RemoveComponentInSimpleHierarchyMode(serverKey, componentKey);
                    break;
            }
        }

        private void RemoveDirectComponentByTagHirarchyMode(Guid componentKey)
        {
            ComponentTreeItemViewModel component = null;
            if (_directComponentsMap.TryGetValue(componentKey, out component))
            {
                // The component is removed from its tag parent, not from this server, and empty
                // tag branches above it are then pruned.
                TagTreeItemViewModel tagParent = component.Parent as TagTreeItemViewModel;
                if (tagParent != null)
                    tagParent.DeleteChild(component);
                else
                    component.Parent.Children.Remove(component);
                // Pruning starts at the component's former parent, whose reference is still held
                // after the removal.
                this.ClearComponentTreeBranchInTagHirarchyMode(component.Parent);

                _directComponentsMap.Remove(componentKey);
                component.CleanUp();
            }
        }

        private void RemoveComponentInTagHierarchyMode(ServerCompositeKey serverKey, Guid componentKey)
        {
            // With the hierarchy, the owning server item removes the component from its own tag
            // branches; afterwards this item clears its overall-map entry below.
            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModel serverVM = FindServer(serverKey);
                if (serverVM != null)
                {
                    serverVM.RemoveDirectComponentByTagHirarchyMode(componentKey);
                }
            }
            else
            {
                this.RemoveDirectComponentByTagHirarchyMode(componentKey);
            }

            // The entry found here can be the same object that was cleaned above, in which case
            // CleanUp runs on it a second time.
            if (_allComponentsMap.TryGetValue(componentKey, out ComponentTreeItemViewModel vm))
            {
                vm.CleanUp();
                _allComponentsMap.Remove(componentKey);
            }
        }

        private void RemoveComponentInSimpleHierarchyMode(ServerCompositeKey serverKey, Guid componentKey)
        {
            ComponentTreeItemViewModel vm;
            // Mirrors the tag-mode removal, but it detaches the item directly from the server's
            // Children instead of a tag branch.
            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModel serverVM = FindServer(serverKey);
                if (serverVM != null)
                {
                    serverVM.RemoveDirectComponentInSimpleHierarchyMode(componentKey);
                }
            }
            else
            {
                this.RemoveDirectComponentInSimpleHierarchyMode(componentKey);
            }

            if (_allComponentsMap.TryGetValue(componentKey, out vm))
            {
                vm.CleanUp();
                _allComponentsMap.Remove(componentKey);
            }
        }

        /// <summary>
        /// An unknown ID does nothing. Otherwise the item leaves the map and Children, then is
        /// cleaned up.
        /// </summary>
        private void RemoveDirectComponentInSimpleHierarchyMode(Guid componentKey)
        {
            ComponentTreeItemViewModel component = null;
            if (_directComponentsMap.TryGetValue(componentKey, out component))
            {
                _directComponentsMap.Remove(componentKey);
                Children.Remove(component);
                component.CleanUp();
            }
        }

        /// <summary>
        /// Each tuple holds a component ID as Item1 and, as Item2, the changed parameter values
        /// with their status.
        /// </summary>
        private void UpdateComponentsData(ComponentsDataUpdatedEventArgs args)
        {
            foreach (var componentDataUpdatedArgs in args.UpdatedComponents)
            {
                UpdateComponent(args.ServerKey, componentDataUpdatedArgs.Item1, componentDataUpdatedArgs.Item2);
            }
        }

        private void UpdateComponent(ServerCompositeKey serverKey, Guid componentKey,
            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> list)
        {
            // Both modes end in the same UpdateConfiguration call; they differ only in which
            // server item is asked.
            switch (this._serverVisualState)
            {
                case ServerTreeViewItemVisualState.TagHierarchy:
                    UpdateComponentTagHierarchyMode(serverKey, componentKey, list);
                    break;
                case ServerTreeViewItemVisualState.SimpleComponentHierarchy:
                    UpdateComponentInSimpleComponentHierarchyMode(serverKey, componentKey, list);
                    break;
            }
        }

        private void UpdateComponentTagHierarchyMode(ServerCompositeKey serverKey, Guid componentKey,
            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> list)
        {
            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModel serverVM = this.FindServer(serverKey);
                if (serverVM != null)
                {
                    serverVM.UpdateDirectComponentInTagHierarchyMode(componentKey, list);
                }
            }
            else
            {
                UpdateDirectComponentInTagHierarchyMode(componentKey, list);
            }
        }

        private void UpdateDirectComponentInTagHierarchyMode(Guid componentKey,
            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> list)
        {
            ComponentTreeItemViewModel component = null;
            // IDs not owned by this server item are ignored.
            if (_directComponentsMap.TryGetValue(componentKey, out component))
            {
                component.UpdateConfiguration(list);
            }
        }

        private void UpdateComponentInSimpleComponentHierarchyMode(ServerCompositeKey serverKey, Guid componentKey,
            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> list)
        {
            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModel serverVM = FindServer(serverKey);
                if (serverVM != null)
                {
                    serverVM.UpdateDirectComponent(componentKey, list);
                }
            }
            else
            {
                this.UpdateDirectComponent(componentKey, list);
            }
        }

        private void UpdateDirectComponent(Guid componentKey, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> list)
        {
            ComponentTreeItemViewModel component = null;
            // Same lookup as the tag-mode version: only components in the direct map are updated.
            if (_directComponentsMap.TryGetValue(componentKey, out component))
            {
                component.UpdateConfiguration(list);
            }
        }

        /// <summary>
        /// Searches the direct map of the server found first, then recurses through that server's
        /// secondary servers. Example: a component of server T, found below server S, is reached
        /// when the recursive call matches T's key and checks T's map.
        /// </summary>
        public ComponentTreeItemViewModel FindComponent(ServerCompositeKey serverKey, Guid componentID)
        {
            ServerTreeItemViewModel serverVM = FindServer(serverKey);
            if (serverVM == null)
            {
                return null;
            }

            ComponentTreeItemViewModel component = null;
            if (serverVM._directComponentsMap.TryGetValue(componentID, out component))
            {
                return component;
            }

            // When secondary servers are hidden, components of secondary servers are looked up
            // only in the direct map of the server found.
            if (!_supportRemoteServerHierarchy)
            {
                return null;
            }

            foreach (var va in serverVM._directRemoteServersMap)
            {
                // Each child is searched under its own key, so the recursive FindServer returns
                // the child itself and its direct map is checked first.
                component = va.Value.FindComponent(va.Key, componentID);
                if (component != null)
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks upward, removing each node left with no children, and stops at the first node that
        /// still has children, has no parent or is a server.
        /// </summary>
        private void ClearComponentTreeBranchInTagHirarchyMode(TreeItemViewModel treeItemVM)
        {
            if (treeItemVM.Children.Count == 0 && treeItemVM.Parent != null &&
                !(treeItemVM is ServerTreeItemViewModel))
            {
                TagTreeItemViewModel tagVM = treeItemVM.Parent as TagTreeItemViewModel;
                if (tagVM != null)
                {
                    tagVM.DeleteChild(treeItemVM);
                }
                else
                {
                    // When the parent is not a tag item, the node is a top branch. Dropping its
                    // _tagValuesHierarchyMap entry lets a later component with the same top value
                    // create a new branch.
                    treeItemVM.Parent.Children.Remove(treeItemVM);
                    foreach (var key in _tagValuesHierarchyMap.Where(p => ReferenceEquals(p.Value, treeItemVM))
                        .Select(p => p.Key).ToList())
                    {
                        _tagValuesHierarchyMap.Remove(key);
                    }
                }

                // The parent reference is read after the removal, so this relies on the removal
                // not clearing Parent.
                this.ClearComponentTreeBranchInTagHirarchyMode(treeItemVM.Parent);
            }
        }

        /// <summary>
        /// In tag mode the visible tree is updated and listeners are told; in simple mode only the
        /// stored selection is kept in step, ready for the next switch to tags.
        /// </summary>
        private void UpdateTagMap(TagMapUpdatedEventArgs args)
        {
            switch (this._serverVisualState)
            {
                case ServerTreeViewItemVisualState.TagHierarchy:
                    // The tree is changed first and listeners are then told. Simple mode raises no
                    // TagsMapChanged event.
                    this.UpdateServerTags(args.DiffData);
                    this.RaiseTagsMapChangedEvent(args);
                    break;
                case ServerTreeViewItemVisualState.SimpleComponentHierarchy:
                    this.UpdateSelectedTagsMap(args.DiffData);
                    break;
            }

            // Runs in both modes, so a diff that removes the last selected tag also leaves tag
            // mode.
            this.ValidateTagsSelection();
        }

        private void ValidateTagsSelection()
        {
            try
            {
                // When every selected tag has been removed, the view falls back to the flat list,
                // because tag mode with no tags would show nothing.
                if (this.SelectedTags.Count == 0 && this.DisplayTags)
                {
                    // Goes through the property setter, so the tree is rebuilt in simple mode and
                    // TagManager is told when ShouldUpdateTagManager is true.
                    this.DisplayTags = false;
                }
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }
        }

        private void UpdateSelectedTagsMap(TagMapDiffData tagMapDiffData)
        {
            // With nothing selected there is nothing to adjust.
            if (this._selectedTagsValuesAndComponents == null)
            {
                return;
            }

            // Removed tags go first, then removed values, then removed components and finally
            // added components; only the stored selection changes here.
            if (tagMapDiffData.RemovedTags != null && tagMapDiffData.RemovedTags.Count() > 0)
            {
                this.UpdateRemovedTagsInSelectedTagsMap(tagMapDiffData);
            }

            if (tagMapDiffData.RemovedTagsValues != null && tagMapDiffData.RemovedTagsValues.Count > 0)
            {
                this.UpdateRemovedTagsValuesInSelectedTagsMap(tagMapDiffData);
            }

            if (tagMapDiffData.RemovedComponentsFromExistingTagValues != null &&
                tagMapDiffData.RemovedComponentsFromExistingTagValues.Count > 0)
            {
                this.UpdateRemovedComponentsFromExistingTagValuesInSelectedTagsMap(tagMapDiffData);
            }

            if (tagMapDiffData.AddedComponentsToExistingTagValues != null &&
                tagMapDiffData.AddedComponentsToExistingTagValues.Count > 0)
            {
                this.UpdateAddedComponentsToExistingTagValuesInSelectedTagsMap(tagMapDiffData);
            }
        }

        /// <summary>
        /// Only values already present in the selection gain components; a new value for a selected
        /// tag is ignored.
        /// </summary>
        private void UpdateAddedComponentsToExistingTagValuesInSelectedTagsMap(TagMapDiffData tagMapDiffData)
        {
            foreach (var tagKey in tagMapDiffData.AddedComponentsToExistingTagValues.Keys)
            {
                ConfigurationValuesAndComponents actualValuesAndComponents =
                    this._selectedTagsValuesAndComponents.GetValuesAndComponents(tagKey);
                if (actualValuesAndComponents != null)
                {
                    foreach (var valueAndComponents in tagMapDiffData.AddedComponentsToExistingTagValues[tagKey])
                    {
                        if (actualValuesAndComponents.IsValueExists(
                            valueAndComponents.ConfigurationValue))
                        {
                            this._selectedTagsValuesAndComponents.AddTagValueComponents(tagKey,
                                valueAndComponents.ConfigurationValue, valueAndComponents.Components);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same filter as for additions: only values already present in the selection lose
        /// components.
        /// </summary>
        private void UpdateRemovedComponentsFromExistingTagValuesInSelectedTagsMap(TagMapDiffData tagMapDiffData)
        {
            foreach (var tagKey in tagMapDiffData.RemovedComponentsFromExistingTagValues.Keys)
            {
                ConfigurationValuesAndComponents actualValuesAndComponents =
                    this._selectedTagsValuesAndComponents.GetValuesAndComponents(tagKey);
                if (actualValuesAndComponents != null)
                {
                    foreach (var valueAndComponents in tagMapDiffData.RemovedComponentsFromExistingTagValues[tagKey])
                    {
                        if (actualValuesAndComponents.IsValueExists(
                            valueAndComponents.ConfigurationValue))
                        {
                            this._selectedTagsValuesAndComponents.RemoveTagValueComponents(tagKey,
                                valueAndComponents.ConfigurationValue, valueAndComponents.Components);
                        }
                    }
                }
            }
        }

        private void UpdateRemovedTagsValuesInSelectedTagsMap(TagMapDiffData tagMapDiffData)
        {
            foreach (var tagKey in tagMapDiffData.RemovedTagsValues.Keys)
            {
                // Values are removed only when the tag has values in the selection; a tag that is
                // not selected is skipped.
                var currentTagValues = this._selectedTagsValuesAndComponents.GetTagValues(tagKey);
                if (currentTagValues != null)
                {
                    foreach (var value in tagMapDiffData.RemovedTagsValues[tagKey])
                    {
                        this._selectedTagsValuesAndComponents.RemoveTagValue(tagKey, value);
                    }
                }
            }
        }

        private void UpdateRemovedTagsInSelectedTagsMap(TagMapDiffData tagMapDiffData)
        {
            // Each removed tag is passed to RemoveTag, whether or not it is in the selection.
            foreach (var tag in tagMapDiffData.RemovedTags)
            {
                this._selectedTagsValuesAndComponents.RemoveTag(tag);
            }
        }

        /// <summary>
        /// Same four steps and order as UpdateSelectedTagsMap, but the visible tag tree is changed
        /// along with the stored selection.
        /// </summary>
        private void UpdateServerTags(TagMapDiffData tagMapDiffData)
        {
            if (this._selectedTagsValuesAndComponents == null)
            {
                return;
            }

            if (tagMapDiffData.RemovedTags != null && tagMapDiffData.RemovedTags.Count() > 0)
            {
                this.RemoveTagsAndComponents(tagMapDiffData.RemovedTags);
            }

            if (tagMapDiffData.RemovedTagsValues != null && tagMapDiffData.RemovedTagsValues.Count > 0)
            {
                this.RemoveTagsValuesAndComponents(tagMapDiffData.RemovedTagsValues);
            }

            if (tagMapDiffData.RemovedComponentsFromExistingTagValues != null &&
                tagMapDiffData.RemovedComponentsFromExistingTagValues.Count > 0)
            {
                this.RemoveComponentsFromExistingTagValues(tagMapDiffData.RemovedComponentsFromExistingTagValues);
            }

            if (tagMapDiffData.AddedComponentsToExistingTagValues != null &&
                tagMapDiffData.AddedComponentsToExistingTagValues.Count > 0)
            {
                this.AddComponentsToExistingTagValues(tagMapDiffData.AddedComponentsToExistingTagValues);
            }
        }

        private void AddComponentsToExistingTagValues(
            Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>>
                addedComponentsToExistingTagValues)
        {
            HashSet<Guid> componentsIDsToAdd = new HashSet<Guid>();

            foreach (var tagKey in addedComponentsToExistingTagValues.Keys)
            {
                ConfigurationValuesAndComponents actualValuesAndComponents =
                    this._selectedTagsValuesAndComponents.GetValuesAndComponents(tagKey);
                if (actualValuesAndComponents != null)
                {
                    foreach (var valueAndComponents in addedComponentsToExistingTagValues[tagKey])
                    {
                        // Components under a value that is not selected are not added.
                        if (actualValuesAndComponents.IsValueExists(
                            valueAndComponents.ConfigurationValue))
                        {
                            // This check can never fail, since the field was already used a few
                            // lines above.
                            if (this._selectedTagsValuesAndComponents != null)
                            {
                                this._selectedTagsValuesAndComponents.AddTagValueComponents(
                                    tagKey, valueAndComponents.ConfigurationValue, valueAndComponents.Components);
                            }

                            foreach (var componentID in valueAndComponents.Components)
                            {
                                componentsIDsToAdd.Add(componentID);
                            }
                        }
                    }
                }
            }

            // Each component is created once even when it was added under several tag values,
            // because the IDs are gathered in a HashSet first.
            if (componentsIDsToAdd.Count > 0)
            {
                List<ComponentTreeItemViewModel> componentsToAdd = new List<ComponentTreeItemViewModel>();
                foreach (var componentID in componentsIDsToAdd)
                {
                    Component component = null;
                    // IDs unknown to the data service are skipped.
                    if (_dataService.TryGetComponent(componentID, out component))
                    {
                        ComponentTreeItemViewModel componentVM = this.CreateComponent(component.ID,
                            component.ParentServerKey, component.GetParameterAndValueContainer()
                                .GetAllConfigurationsParameterAndValues());
                        componentsToAdd.Add(componentVM);
                    }
                }

                // These items are placed by the current mode, which is tag mode here. An ID
                // already in _allComponentsMap keeps its older entry there.
                this.AddComponentRange(componentsToAdd);
            }
        }

        private void RemoveComponentsFromExistingTagValues(
            Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> componentsMap)
        {
            // Only tags and values that exist in the selection are acted on.
            foreach (var tagKey in componentsMap.Keys)
            {
                ConfigurationValuesAndComponents actualValuesAndComponents =
                    this._selectedTagsValuesAndComponents.GetValuesAndComponents(tagKey);
                if (actualValuesAndComponents != null)
                {
                    foreach (var valueAndComponents in componentsMap[tagKey])
                    {
                        if (actualValuesAndComponents.IsValueExists(
                            valueAndComponents.ConfigurationValue))
                        {
                            // Components are taken out of the tree before the map loses them; the
                            // other order would lose their tag paths.
                            this.RemoveComponentsInTagHierarchyMode(valueAndComponents.Components);
                            this._selectedTagsValuesAndComponents.RemoveTagValueComponents(tagKey,
                                valueAndComponents.ConfigurationValue, valueAndComponents.Components);
                        }
                    }
                }
            }
        }

        private void RemoveTagsValuesAndComponents(Dictionary<ConfigurationParameterBase, IEnumerable<BaseValue>> removedTagsValuesAndComponents)
        {
            foreach (var tagKey in removedTagsValuesAndComponents.Keys)
            {
                ConfigurationValuesAndComponents actualValuesAndComponents =
                    this._selectedTagsValuesAndComponents.GetValuesAndComponents(tagKey);
                if (actualValuesAndComponents != null)
                {
                    foreach (var value in removedTagsValuesAndComponents[tagKey])
                    {
                        var componentsToRemove = actualValuesAndComponents.GetComponents(value);
                        // A value with no component set returns null here and stays in the
                        // selection.
                        if (componentsToRemove != null)
                        {
                            this.RemoveComponentsInTagHierarchyMode(componentsToRemove);
                            this._selectedTagsValuesAndComponents.RemoveTagValue(tagKey, value);
                        }
                    }
                }
            }
        }

        private void RemoveTagsAndComponents(IEnumerable<ConfigurationParameterBase> removedTags)
        {
            foreach (var tag in removedTags)
            {
                // Tags that are not part of the selection are ignored.
                if (this._selectedTagsValuesAndComponents.IsTagExist(tag))
                {
                    this._selectedTagsValuesAndComponents.RemoveTag(tag);

                    //Reset selected tags
                    this.SelectedTags.Remove(tag);
                    // The tree is rebuilt once for each removed tag that was selected.
                    this.CreateTree();
                }
            }
        }

        /// <summary>
        /// Each ID is looked up in the overall map to find its owning server; IDs not in that map
        /// are skipped.
        /// </summary>
        private void RemoveComponentsInTagHierarchyMode(IEnumerable<Guid> components)
        {
            foreach (var component in components)
            {
                ComponentTreeItemViewModel componentToRemove = null;
                if (_allComponentsMap.TryGetValue(component, out componentToRemove))
                {
                    this.RemoveComponentInTagHierarchyMode(componentToRemove.ParentServerKey, component);
                }
            }
        }

        /// <summary>
        /// A rebuild that starts while another is running is skipped rather than queued. A call
        /// made off the UI thread runs the whole rebuild on the dispatcher and waits for it
        /// without holding the lock.
        /// </summary>
        public void CreateTree(HashSet<Guid> filterdComponents = null)
        {
            // Off the UI thread the call is sent to the dispatcher. Any exception from that call
            // is swallowed and the caller returns without knowing whether the rebuild ran.
            if (!_treeView.Dispatcher.CheckAccess())
            {
                try
                {
                    _treeView.Dispatcher.Invoke(() => { this.CreateTree(filterdComponents); });
                }
                catch (Exception)
                {
                }
                return;
            }

            lock (_lock)
            {
                try
                {
                    // Checked under _lock. Because the lock is reentrant, a nested call on the
                    // same thread reaches this check as well.
                    if (this.IsBuildingTree)
                        return;
                    this.IsBuildingTree = true;
                    if (_treeView.Dispatcher.CheckAccess())
                    {
                        this.CreateTreeInServer(filterdComponents);
                    }
                    else
                    {
                        _treeView.Dispatcher.Invoke(() => { this.CreateTreeInServer(filterdComponents); });
                        return;
                    }
                }
                catch (Exception)
                {
                    // Errors are dropped here; CreateTreeInServer logs its own errors.
                    return;
                }
                finally
                {
                    this.IsBuildingTree = false;
                }
            }
        }

        /// <summary>
        /// Builds the tree for the current mode; errors are logged here and not passed on to
        /// CreateTree.
        /// </summary>
        private void CreateTreeInServer(HashSet<Guid> filterdComponents = null)
        {
            try
            {
                // Asks the tree view to select this server item before its children are replaced.
                this._treeView.SelectTreeItemFromVMSide(this);

                if (this._serverVisualState == ServerTreeViewItemVisualState.SimpleComponentHierarchy)
                {
                    this.CreateSimpleTreeHierarchy(filterdComponents);
                }
                else
                {
                    this.CreateTreeInTagHierarchyMode();
                }
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }
        }

        protected virtual void CreateSimpleTreeHierarchy(HashSet<Guid> filterdComponents = null)
        {
            // Forces the mode, so a derived view model that calls this directly also switches the
            // state.
            _serverVisualState = ServerTreeViewItemVisualState.SimpleComponentHierarchy;

            // Drops all children and map entries first, so the build starts from an empty server.
            ClearCachedItems();

            // Secondary server items must exist before components are placed, because with the
            // hierarchy each component finds its server through _directRemoteServersMap.
            AddRemoteServersToTree();

            Server server = _dataService.GetServer(ServerKey);
            if (server != null)
            {
                IEnumerable<Component> components = null;
                if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.StandaloneTrends)
                {
                    // The standalone trends application lists only the root's direct components;
                    // the other types list every component, including those of secondary servers.
                    components = server.GetDirectComponents();
                }
                else
                {
                    components = server.GetAllComponents();
                }
                foreach (var component in components)
                {
                    // An item is created for every component, even those the filter then leaves
                    // out, because the filter checks the item's ComponentKey.
                    ComponentTreeItemViewModel componentVM = CreateComponent(component.ID, component.ParentServerKey,
                        component.GetParameterAndValueContainer().GetAllConfigurationsParameterAndValues());
                    if (HasToAddToServer(filterdComponents, componentVM))
                    {
                        AddComponentToServerInSimpleHierarchyMode(componentVM);
                    }
                }
            }
        }

        private static bool HasToAddToServer(HashSet<Guid> filterdComponents, ComponentTreeItemViewModel componentVM)
        {
            // A null filter means every component is added; an empty set means none are.
            var hasToAddToServer=filterdComponents == null
                                 || filterdComponents.Contains(componentVM.ComponentKey);
            return hasToAddToServer;
        }

        protected virtual void CreateTreeInTagHierarchyMode()
        {
            // Forces the mode, as in the simple build, before clearing.
            _serverVisualState = ServerTreeViewItemVisualState.TagHierarchy;

            ClearCachedItems();

            // With no tags selected, tag mode leaves the tree empty, and secondary servers are not
            // shown either.
            if (this._selectedTagsValuesAndComponents == null ||
                this._selectedTagsValuesAndComponents.Count() == 0)
            {
                return;
            }

            // Added before components, so each component's server item can be found when
            // components are placed with the hierarchy.
            AddRemoteServersToTree();

            Server server = _dataService.GetServer(ServerKey);
            if (server != null)
            {
                // Every component is listed here whatever the application type, unlike the simple
                // build.
                foreach (var component in server.GetAllComponents())
                {
                    ComponentTreeItemViewModel componentVM = CreateComponentTreeItemViewModel(component);
                    AddComponentToServerInTagHierarchyMode(componentVM);
                }
            }
        }

        protected void AddRemoteServersToTree()
        {
            // Nothing is added unless secondary servers are shown; a non-admin answer also stops
            // here.
            if (!_supportRemoteServerHierarchy)
                return;
            try
            {
                if (_securityService.IsAdmin(ServerKey).HasValue)
                    if (!_securityService.IsAdmin(ServerKey).Value)
                        return;
            }
            catch
            {
            }


            Server server = _dataService.GetServer(ServerKey);
            if (server == null)
            {
                return;
            }

            // Each secondary server is created and attached on its own, so one that fails is
            // logged and the rest are still added.
            foreach (var directRemoteServer in server.GetDirectRemoteServers())
            {
                try
                {
                    ServerTreeItemViewModel serverTreeItemVM = this._treeItemFactory.CreateServerTreeItemViewModel(
                        this._treeView, directRemoteServer.GetServerCompositeKey(),
                        directRemoteServer.GetParameterAndValueContainer(), directRemoteServer.ConnectionState,
                        _supportRemoteServerHierarchy, parentServerKey: directRemoteServer.ParentServerKey,
                        rootServerKey: this.RootServerKey);
                    // A server that is already present is replaced, so a repeated call does not
                    // leave duplicate children.
                    if (_directRemoteServersMap.TryGetValue(serverTreeItemVM.ServerKey, out ServerTreeItemViewModel child))
                    {
                        _directRemoteServersMap.Remove(serverTreeItemVM.ServerKey);
                        this.Children.Remove(child);
                    }
                    serverTreeItemVM.Parent = this;
                    this.Children.Add(serverTreeItemVM);
                    _directRemoteServersMap[serverTreeItemVM.ServerKey] = serverTreeItemVM;
                    // Goes down recursively, so each secondary server adds its own secondary
                    // servers below it.
                    serverTreeItemVM.AddRemoteServersToTree();
                }
                catch (System.Exception exp)
                {
                    UILoggerUtils.LogException(exp);
                }
            }
        }

        /// <summary>
        /// Cleared first, so SelectedTags ends empty when there is no selection.
        /// </summary>
        private void CreateSummaryOfSelectedTags()
        {
            this.SelectedTags.Clear();
            if (this._selectedTagsValuesAndComponents == null)
            {
                return;
            }

            // Only the top-level tags are listed, not their values.
            IEnumerable<ConfigurationParameterBase> upperTags = this._selectedTagsValuesAndComponents.GetTags();
            this.SelectedTags.AddRange(upperTags);
        }

        private ServerTreeItemViewModel FindServer(ServerCompositeKey serverCompositeKey)
        {
            // Example: with root R, child S and grandchild T, a search for T from R misses R's own
            // map, then finds T in S's map through the recursive call.
            ServerTreeItemViewModel serverTreeItemVM = null;
            // Depth-first search: this server itself, then its direct map, then each child's
            // subtree in turn. Returns null when the key is not found.
            if (serverCompositeKey.Equals(this.ServerKey))
            {
                return this;
            }

            if (!_directRemoteServersMap.TryGetValue(serverCompositeKey, out serverTreeItemVM))
            {
                foreach (ServerTreeItemViewModel childNode in _directRemoteServersMap.Values)
                {
                    serverTreeItemVM = childNode.FindServer(serverCompositeKey);
                    if (serverTreeItemVM != null)
                    {
                        break;
                    }
                }
            }

            return serverTreeItemVM;
        }

        private void SetRootServerCompositeKey(ServerCompositeKey serverKey, ServerCompositeKey? rootServerKey)
        {
            // Sets the key used by RootServerKey; see the constructor call.
            if (rootServerKey.HasValue)
            {
                this.RootServerKey = rootServerKey.Value;
            }
            else
            {
                this.RootServerKey = serverKey;
            }
        }

        private void StartSearch()
        {
        }

        /// <summary>
        /// Prefers the DEVICE_NODE_NAME value. A null container or an empty name falls back to the
        /// URL, or to the not-available name when the server is unknown.
        /// </summary>
        private string GetVirtualName(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            string virtualName = string.Empty;
            if (configurationParameterAndValueContainer != null)
            {
                virtualName = configurationParameterAndValueContainer.GetConfigurationValue<string>(
                    new StandardConfiguration(StandardConfigurationEnum.DEVICE_NODE_NAME,
                        FENROBEXType.STRING));
            }

            if (string.IsNullOrEmpty(virtualName))
            {
                virtualName = GetUrlFromServer(this.ServerKey);
            }

            return virtualName;
        }

        private string GetUrlFromServer(ServerCompositeKey serverKey)
        {
            // A server missing from the data service shows the not-available name.
            string url = NOT_AVAILABLE_NAME;
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                url = server.URL;
            }

            return url;
        }

        /// <summary>
        /// Children are cleared first, then each secondary server and component is cleaned up and
        /// every map emptied. After this the item has no children and no map entries.
        /// </summary>
        protected void ClearCachedItems()
        {
            Children.Clear();
            foreach (ServerTreeItemViewModel remoteServerVM in _directRemoteServersMap.Values)
            {
                remoteServerVM.CleanUp();
            }

            _directRemoteServersMap.Clear();
            foreach (ComponentTreeItemViewModel componentVM in _directComponentsMap.Values)
            {
                componentVM.CleanUp();
            }

            // Selection is cleared before the maps are emptied, so no removed item stays selected.
            _treeView.ClearSelection();
            _directComponentsMap.Clear();
            _tagValuesHierarchyMap.Clear();
            _allComponentsMap.Clear();
        }

        private bool IsComponentAllValuesIsNoValue(
            List<ConfigurationParameterAndValue> componentSelectedtagsAndValues)
        {
            bool componentAllValuesIsNoValue = true;
            foreach (var c in componentSelectedtagsAndValues)
            {
                // A NoValue of the parameter's own type is built for each tag so that the
                // comparison is made with a matching type. An empty list counts as all NoValue,
                // and such a component is not placed.
                NoValue noValue = new NoValue(c.ConfigurationParameter.ParameterType);
                if (!noValue.Equals(c.ConfigurationValue))
                {
                    // Returns false at the first tag that holds a real value. Example: tags [A =
                    // NoValue, B = "x"] give false, so the component is placed.
                    return false;
                }
            }

            return componentAllValuesIsNoValue;
        }

        /// <summary>
        /// A component with no configuration container passes null configurations to the factory.
        /// </summary>
        protected ComponentTreeItemViewModel CreateComponentTreeItemViewModel(Component component)
        {
            var compConfAndValues = component.GetParameterAndValueContainer();
            List<ConfigurationParameterAndValue> compConfigs = null;
            if (compConfAndValues != null)
                compConfigs = new List<ConfigurationParameterAndValue>(
                    compConfAndValues.GetAllConfigurationsParameterAndValues());
            return this.CreateComponent(component.ID, component.ParentServerKey, compConfigs);
        }

        /// <summary>
        /// Every component item in this tree is created with this server's RootServerKey, and its
        /// icon is requested right after creation.
        /// </summary>
        protected ComponentTreeItemViewModel CreateComponent(Guid componentID, ServerCompositeKey serverKey,
            IEnumerable<ConfigurationParameterAndValue> compConfigs)
        {
            ComponentTreeItemViewModel componentVM =
                this._treeItemFactory.CreateComponentTreeItemViewModel(this._treeView, componentID, serverKey,
                    this.RootServerKey, compConfigs);
            this.TryToSetComponentIcon(componentID, this.RootServerKey, this._dataService, componentVM);
            return componentVM;
        }

        /// <summary>
        /// Attempt to find the units type of the component and use it to set the correct icon.
        /// </summary>
        internal void TryToSetComponentIcon(Guid guid,
            ServerCompositeKey rootServerKey, IDataService dataservice,
            ComponentTreeItemViewModel vm)
        {
            string unitType;
            // The icon comes from the root server's cache, since component lookups use the root
            // key.
            Server server = dataservice.GetServer(rootServerKey);
            Component comp;
            if (server != null && server.TryGetComponent(guid, out comp))
            {
                var param = comp.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_UNIT_TYPE));
                // A component without a unit type gets no icon.
                if (param == null)
                    return;
                var unitTypeValue = param.ConfigurationValue as FENROBEXValue<string>;
                // A unit type that is not a string value is skipped as well.
                if (unitTypeValue != null)
                {
                    unitType = unitTypeValue.Value;
                    //This method is used on the server thread; getting the icon may
                    //require I/O, so invoke it on the dispatcher.  
                    try
                    {
                        // The lambda captures server and unitType directly and ignores its
                        // arguments. The cache is read and written only on the dispatcher thread,
                        // so it needs no lock.
                        this._dispatcher.BeginInvoke(new Action<Server, string>((Server s, string ut) =>
                        {
                            try
                            {
                                BitmapImage bi;
                                // The cache is keyed by unit type, so components of the same type
                                // share one BitmapImage.
                                if (!_iconCache.TryGetValue(unitType, out bi))
                                {
                                    Stream icon = server.ComponentIconCache.GetIcon(unitType, false);
                                    // Only a non-empty stream is decoded; otherwise bi stays null
                                    // and the item shows no icon. The stream is rewound first,
                                    // because an earlier reader may have left it at its end.
                                    if (icon != null && icon.Length > 0)
                                    {
                                        icon.Seek(0, SeekOrigin.Begin);
                                        bi = new BitmapImage();
                                        bi.BeginInit();
                                        bi.StreamSource = icon;
                                        bi.EndInit();
                                        _iconCache[unitType] = bi;
                                    }
                                }

                                // Runs even when no image was built, in which case the item's
                                // image is set to null.
                                vm.ImageSource = bi;
                            }
                            catch (System.Exception exp)
                            {
                                UILoggerUtils.LogException(exp);
                            }
                        }), server, unitType);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the distinct component IDs among the selected tree items, in selection order;
        /// items of other kinds are skipped.
        /// </summary>
        protected IEnumerable<Guid> GetSelectedComponents()
        {
            var cmps = new List<Guid>();
            foreach (var va in this._treeView.GetSelectedTreeItems())
            {
                var cmp = va as ComponentTreeItemViewModel;
                if (cmp != null)
                    if (!cmps.Contains(cmp.ComponentKey))
                    {
                        cmps.Add(cmp.ComponentKey);
                    }
            }

            return cmps;
        }

        protected IEnumerable<Guid> GetSelectedComponents(ServerCompositeKey rootServer)
        {
            var cmps = new List<Guid>();
            foreach (var va in this._treeView.GetSelectedTreeItems())
            {
                var cmp = va as ComponentTreeItemViewModel;
                // Keeps only the components that belong to the given root server, each listed once
                // even when it is selected in several places.
                if (cmp != null)
                    if (cmp.RootServerKey.Equals(rootServer))
                        if (!cmps.Contains(cmp.ComponentKey))
                        {
                            cmps.Add(cmp.ComponentKey);
                        }
            }

            return cmps;
        }

        /// <summary>
        /// Raised only in tag mode, after the tree has applied a tag-map diff.
        /// </summary>
        public event EventHandler<TagMapUpdatedEventArgs> TagsMapChanged;

        private void RaiseTagsMapChangedEvent(TagMapUpdatedEventArgs args)
        {
            // The handler is copied to a local first, so a listener that unsubscribes between the
            // null check and the call does not cause a NullReferenceException.
            EventHandler<TagMapUpdatedEventArgs> handler = this.TagsMapChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }


        /// <summary>
        /// Secondary servers are cleaned up recursively, each through its own CleanUp.
        /// </summary>
        public override void CleanUp()
        {
            // The base cleanup runs first, then each secondary server and each direct component is
            // cleaned up.
            base.CleanUp();

            foreach (ServerTreeItemViewModel remoteServerVM in _directRemoteServersMap.Values)
            {
                remoteServerVM.CleanUp();
            }

            foreach (ComponentTreeItemViewModel componentVM in _directComponentsMap.Values)
            {
                componentVM.CleanUp();
            }
        }

        /// <summary>
        /// Rebuilds the menus of this item and then, recursively, of every secondary server. An
        /// exception is logged and stops the rest of the walk.
        /// </summary>
        public void RebuildMenues()
        {
            try
            {

                this.CreateTopPanelMenuItems();
                this.CreateContextMenuItems();

                foreach (ServerTreeItemViewModel vm in this._directRemoteServersMap.Values)
                {
                    vm.RebuildMenues();
                }
            }
            catch (System.Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }
        }
    }
}
