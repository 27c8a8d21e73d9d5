/*
 * Holds the view model behind a component tree whose roots are servers. It keeps a
 * key-to-view-model map next to the bound RootServers collection, plus an ordered list of selected
 * nodes. Server data events from the Prism event aggregator arrive in UpdateTreeData. Adds,
 * removes and show/hide requests for root servers are marshalled onto the dispatcher captured at
 * construction; other updates go to the matching root server view model. Selection comes in from
 * the view through FireSelectionChanged and goes out through the SelectTreeItems methods, which
 * raise events for the view. Initialize or AddRootServer build the roots from the data service,
 * and CleanUp or Clear release them.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class TreeViewModel : NotificationObject
    {
        /// <summary>
        /// Kept so CleanUp can unsubscribe UpdateTreeData.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly Dispatcher _dispatcher;

        private readonly Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;

        protected readonly IDataService _dataService;
        /// <summary>
        /// Holds every root server view model by key, including servers hidden from RootServers.
        /// RootServers holds only the visible subset, so the two can differ in count.
        /// </summary>
        protected readonly Dictionary<ServerCompositeKey, ServerTreeItemViewModel> _rootServersMap;

        private readonly IDialogController _dialogController;

        private ServerTreeItemViewModel _selectedServer;

        private readonly ITreeItemFactory _treeItemFactory;

        /// <summary>
        /// Wether one or more tree item should be selected in preview mode, multi selection.
        /// </summary>
        public bool IsInPreviewMode
        {
            get;
            set;
        }

        /// <summary>
        /// Root Tree Items. Could be servers or Devices.
        /// </summary>
        public ObservableCollection<TreeItemViewModel> RootServers { get; private set; }

        public DelegateCommand<ServerCompositeKey?> AddServerCommand { get; private set; }

        /// <summary>
        /// Returns a copy, so callers can enumerate it while later selection changes mutate the
        /// underlying list.
        /// </summary>
        public IEnumerable<TreeItemViewModel> SelectedNodes
        {
            get
            {
                return new List<TreeItemViewModel>(_selectedViewModels);
            }
        }

        /// <summary>
        /// Hide or show multi selection, default show multi.
        /// </summary>
        public bool SupportMultiSelection { get; set; }

        public event EventHandler<SearchCriteriaArgs> OnSearchChanged;
        public string SearchCriteria
        {
            get
            {
                return _searchCriteria;
            }
            set
            {
                // The new value is stored before OnSearchChanged is raised, so handlers that read
                // SearchCriteria see it. Assigning the same string twice fires the event only
                // once.
                bool searchChanged = false;
                if (_searchCriteria != value)
                {
                    searchChanged = true;
                }
                _searchCriteria = value;
                if (searchChanged)
                {
                    OnSearchChanged?.Invoke(this, new SearchCriteriaArgs(_searchCriteria));
                }

            }
        }

        public bool SelectTreeViewItemFromViewModel { get; set; }

        /// <summary>
        /// The server who's component tree classes member
        /// </summary>
        public ServerTreeItemViewModel SelectedServer
        {
            get
            {
                return _selectedServer;
            }
            private set
            {
                // Skips the notification when the new server has the same key as the current one,
                // even if it is a different instance. When either side is null, the value is
                // always assigned and the change raised.
                if (_selectedServer != null && value != null)
                {
                    if (_selectedServer.ServerKey.Equals(value.ServerKey))
                    {
                        return;
                    }
                }
                _selectedServer = value;
                RaisePropertyChanged("SelectedServer");
            }
        }

        /// <summary>
        /// Selection in the order it arrived. Duplicates are not prevented, because IsSelected
        /// appends without checking.
        /// </summary>
        private readonly List<TreeItemViewModel> _selectedViewModels;

        public IEnumerable<Behavior> AvailableBehaviors { get; set; }

        /// <summary>
        /// Filled by SelectComponentsFromViewModelSide when nothing listens to
        /// SelectionChangedFromViewModel, so the view can apply it later.
        /// </summary>
        public IEnumerable<TreeItemViewModel> SelectedNodesCache
        {
            get; set;
        }


        private string _searchCriteria;

        public event EventHandler<SelectionChangedArgs> SelectionChanged;

        public Dispatcher Dispatcher => _dispatcher;

        public event EventHandler<DropEventsOnComponentArgs> FilesDroped;

        public event EventHandler<SelectionChangedArgs> SelectionChangedFromViewModel;

        public event EventHandler<TreeItemViewModel> SelectionTreeItemChangedFromViewModel;

        public TreeViewModel(IEventAggregator eventAggregator, IDataService dataService, Microsoft.Practices.Prism.Logging.ILoggerFacade logger,
            IDialogController dialogController, ITreeItemFactory treeItemFactory)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;

            // Captures the dispatcher of the constructing thread. The later Invoke calls only
            // reach the UI thread if this object is created there.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _dataService = dataService;
            _dialogController = dialogController;

            // CleanUp unsubscribes only this data-updated handler; the license subscription below
            // remains.
            eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(UpdateTreeData);
            eventAggregator.GetEvent<Infrastructers.Events.LicenseChangedEvent.ServerLicenseUpdatedEvent>().Subscribe(OnLicenseChanged);

            RootServers = new ObservableCollection<TreeItemViewModel>();
            _rootServersMap = new Dictionary<ServerCompositeKey, ServerTreeItemViewModel>();

            _treeItemFactory = treeItemFactory;

            _selectedViewModels = new List<TreeItemViewModel>();

            // Without a dialog controller, AddServerCommand stays null and bindings to it receive
            // no command.
            if (_dialogController != null)
            {
                AddServerCommand = new DelegateCommand<ServerCompositeKey?>(_dialogController.AddServerCommand);
            }

            SupportMultiSelection = true;
        }

        /// <summary>
        /// Applies a selection change from the view to _selectedViewModels and raises
        /// SelectionChanged. Clear empties the list whatever items holds, passes an empty list and
        /// forwards cleanUpPreviousSelection. Every other state needs non-empty items whose first
        /// element belongs to a mapped root server, which also becomes SelectedServer. Exceptions
        /// are logged, not rethrown.
        /// </summary>
        public void FireSelectionChanged(IEnumerable<TreeItemViewModel> items, SelectionState state, bool cleanUpPreviousSelection = false)
        {
            try
            {
                //clear selection
                if (state == SelectionState.Clear)
                {
                    _selectedViewModels.Clear();

                    SelectionChanged(this, 
                        new SelectionChangedArgs(new List<TreeItemViewModel>(), state, cleanUpPreviousSelection));
                    return;
                }

                if (items == null || items.Count() == 0)
                {
                    return;
                }

                TreeItemViewModel firstTreeItem = items.First();

                if(firstTreeItem == null)
                    return;

                //set current server
                ServerTreeItemViewModel rootServer;
                // Only the first item's root key is checked. Items from several servers are all
                // treated as belonging to the first item's server.
                ServerCompositeKey rootServerKey = firstTreeItem.RootServerKey;
                if (_rootServersMap.TryGetValue(rootServerKey, out rootServer))
                {
                    SelectedServer = rootServer;

                    // The selection list is updated only when SelectionChanged has subscribers;
                    // otherwise only SelectedServer changes.
                    if (SelectionChanged != null)
                    {
                        switch (state)
                        {
                            case SelectionState.IsSelected:
                                {
                                    // Example: with [A] selected, IsSelected with [B, C] gives [A,
                                    // B, C]. Sending A again adds a second A.
                                    _selectedViewModels.AddRange(items);
                                }
                                break;
                            case SelectionState.IsNotSelected:
                                {
                                    foreach (var treeItem in items)
                                    {
                                        // Remove deletes only the first occurrence, so an item
                                        // added twice stays selected once.
                                        _selectedViewModels.Remove(treeItem);
                                    }
                                }
                                break;
                            case SelectionState.Replace:
                                {
                                    // Example: with [A, B] selected, Replace with [C] leaves [C].
                                    _selectedViewModels.Clear();

                                    _selectedViewModels.AddRange(items);
                                }
                                break;
                            case SelectionState.Clear:
                                {
                                    _selectedViewModels.Clear();
                                }
                                break;
                        }
                        // Outside the Clear branch, false is always passed instead of the caller's
                        // cleanUpPreviousSelection.
                        SelectionChanged(this, new SelectionChangedArgs(items, state, false));
                    }
                }
            }
            catch (Exception e)
            { UILoggerUtils.LogException(e,false); }
        }

        /// <summary>
        /// Routes each data update by its runtime type. Server additions are ignored in preview
        /// mode, so a preview tree keeps only the servers it was initialised with; removals and
        /// show/hide still apply. Any other argument type goes to UpdateServer.
        /// </summary>
        private void UpdateTreeData(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (args is ServerAddedEventArgs)
                {
                    if (IsInPreviewMode)
                    { return; }

                    AddServer(args as ServerAddedEventArgs);
                }
                else if (args is ServerRemovedEventArgs)
                {
                    RemoveServer(args as ServerRemovedEventArgs);
                }
                else if (args is ServerShowHideEventArg)
                {
                    ShowHideRootServer(args as ServerShowHideEventArg);
                }
                else
                {
                    UpdateServer(args);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Looks up the root server by exact key first. If that fails, it falls back to the first
        /// mapped key whose RootURL matches ignoring case, so a server re-registered under a new
        /// key is still found. With no match the update is dropped. Runs on the caller's thread,
        /// not the dispatcher.
        /// </summary>
        private void UpdateServer(BaseDataUpdatedEventArgs data)
        {
            ServerTreeItemViewModel rootServerBase = null;
            ServerCompositeKey? rootServerCompositekey = null;

            if (data != null)
            {
                // server updated
                if (_rootServersMap.TryGetValue(data.ServerKey, out rootServerBase))
                {
                    rootServerBase.UpdateData(data);
                }
                else // root server updated, deleted from db and added again
                {
                    if (_rootServersMap.Count > 0)
                    {
                        // ToLower on both sides lets URLs that differ only in letter case match.
                        IEnumerable<ServerCompositeKey> servers = _rootServersMap.Keys.Where(serverKey => serverKey.RootURL.ToLower().Equals(data.ServerKey.RootURL.ToLower()));

                        if (servers == null || servers.Count() <= 0)
                        {
                            return;
                        }

                        rootServerCompositekey = _rootServersMap.Keys.Where(serverKey => serverKey.RootURL.ToLower().Equals(data.ServerKey.RootURL.ToLower())).First();
                    }


                    if (rootServerCompositekey != null && _rootServersMap.TryGetValue((ServerCompositeKey)rootServerCompositekey, out rootServerBase))
                    {
                        rootServerBase.UpdateData(data);
                    }
                }
            }
        }

        private void RemoveServer(ServerRemovedEventArgs args)
        {
            // A non-null ParentServerKey marks a nested server, which its root's view model
            // handles through UpdateServer. Only root servers leave the map here.
            if (args.ParentServerKey != null)
            {
                UpdateServer(args);
            }
            else
            {
                RemoveRootServer_ThreadSave(args);
            }
        }

        protected virtual void AddServer(ServerAddedEventArgs args)
        {
            // Nested servers are routed to their root's view model, and root servers are created
            // on the dispatcher. The method is virtual so subclasses can change this routing.
            if (args.ParentServerKey != null)
            {
                UpdateServer(args);
            }
            else
            {
                AddRootServer_ThreadSave(args);
            }
        }

        private void AddRootServer_ThreadSave(ServerAddedEventArgs args)
        {
            // Invoke blocks the publishing thread until AddRootServer finishes on the UI thread.
            // This way RootServers, an ObservableCollection bound to the view, is changed only
            // there.
            _dispatcher.Invoke(new Action<ServerAddedEventArgs>(AddRootServer), args);
        }

        private void AddRootServer(ServerAddedEventArgs args)
        {
            try
            {
                // Keys that are already mapped are ignored. Unlike the public overload, the item
                // is built from the event's configuration, and CreateTree is not called.
                if (!_rootServersMap.ContainsKey(args.ServerKey))
                {
                    ServerTreeItemViewModel rootServer = _treeItemFactory.CreateServerTreeItemViewModel(this, args.ServerKey, args.ServerConfigurations,
                                                                                                        args.ServerConnectionState, false);
                    // The item is mapped before the hide check, so a hidden inner server is
                    // tracked without being shown. ShowRootServer can reveal it later.
                    _rootServersMap[args.ServerKey] = rootServer;
                    if (rootServer.IsInnerServer && FENROBEXClientWorkspace.Instance.HideLocal)
                        return;
                    RootServers.Add(rootServer);

                    // The first visible root becomes SelectedServer when none is set yet.
                    if (SelectedServer == null)
                    {
                        SelectedServer = (ServerTreeItemViewModel)RootServers[0];
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        private void RemoveRootServer_ThreadSave(ServerRemovedEventArgs args)
        {
            _dispatcher.Invoke(new Action<ServerRemovedEventArgs>(RemoveRootServer), args);
        }

        /// <summary>
        /// Drops the server from the map and the view and then cleans it up. If the removed server
        /// was selected, selection moves to the first visible root, or to null when none is left.
        /// </summary>
        private void RemoveRootServer(ServerRemovedEventArgs args)
        {
            try
            {
                ServerTreeItemViewModel serverTree = null;
                if (_rootServersMap.TryGetValue(args.ServerKey, out serverTree))
                {
                    _rootServersMap.Remove(args.ServerKey);
                    RootServers.Remove(serverTree);
                    serverTree.CleanUp();

                    // Example: the map holds the inner local server and one remote server.
                    // Removing the remote leaves a count of 1 with an inner server, so the local
                    // server is reinserted at the top and the hide flag is reset.
                    if (_rootServersMap.Count == 1)
                    {
                        if (_rootServersMap.First().Value.IsInnerServer)
                        {
                            Server localServer = _dataService.GetLocalServer();
                            if (localServer != null)
                            {
                                ShowRootServer(localServer.GetServerCompositeKey());
                                FENROBEXClientWorkspace.Instance.HideLocal = false;
                            }

                        }
                    }

                    if (_selectedServer == serverTree)
                    {
                        SelectedServer = RootServers.Count > 0 ? RootServers[0] as ServerTreeItemViewModel : null;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void ShowHideRootServer(ServerShowHideEventArg args)
        {
            if (args.ShowServer)
            {
                ShowRootServer_ThreadSave(args);
            }
            else
            {
                HideLocalServer_ThreadSave(args);
            }
        }

        protected virtual void ShowRootServer_ThreadSave(ServerShowHideEventArg args)
        {
            _dispatcher.Invoke(new Action<ServerCompositeKey>(ShowRootServer), args.ServerKey);
        }

        protected virtual void HideLocalServer_ThreadSave(ServerShowHideEventArg args)
        {
            _dispatcher.Invoke(new Action<ServerCompositeKey>(HideRootServer), args.ServerKey);
        }

        /// <summary>
        /// Removes the server from RootServers but keeps it mapped. It sets the workspace hide flag
        /// whichever key is hidden, and AddRootServer consults that flag. SelectedServer is left
        /// unchanged.
        /// </summary>
        private void HideRootServer(ServerCompositeKey serverKey)
        {
            try
            {
                ServerTreeItemViewModel serverTree = null;
                if (_rootServersMap.TryGetValue(serverKey, out serverTree))
                {
                    RootServers.Remove(serverTree);
                    FENROBEXClientWorkspace.Instance.HideLocal = true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void ShowRootServer(ServerCompositeKey serverKey)
        {
            try
            {
                ServerTreeItemViewModel serverTree = null;
                // Keys that were never mapped do nothing. The Contains check keeps a visible
                // server from being inserted twice. Showing does not reset the hide flag.
                if (_rootServersMap.TryGetValue(serverKey, out serverTree) && !RootServers.Contains(serverTree))
                {
                    RootServers.Insert(0, serverTree);

                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Once the local server has a defined license type, it is shown on the dispatcher. The
        /// args are not used.
        /// </summary>
        protected virtual void OnLicenseChanged(ServerDataUpdatedEventArgs args)
        {
            Server localServer = _dataService.GetLocalServer();
            if (localServer != null && localServer.LicenseType != FENROBEX.Data.License.FENROBEXLicenseType.NotDefined)
            {
                Dispatcher.Invoke(() => { ShowRootServer(localServer.GetServerCompositeKey()); });

            }

        }


        /// <summary>
        /// Cleans up every mapped server, hidden ones included, and stops data updates. Unlike
        /// Clear, it leaves the collections and the selection as they are.
        /// </summary>
        public void CleanUp()
        {
            foreach (ServerTreeItemViewModel treeItem in _rootServersMap.Values)
            {
                treeItem.CleanUp();
            }
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(UpdateTreeData);
        }

        /// <summary>
        /// Resets the tree to empty while keeping the event subscriptions, so later server events
        /// can repopulate it. Setting SelectedServer to null raises a change whenever a server was
        /// selected.
        /// </summary>
        public void Clear()
        {
            foreach (ServerTreeItemViewModel treeItem in _rootServersMap.Values)
            {
                treeItem.CleanUp();
            }
            _rootServersMap.Clear();
            RootServers.Clear();
            _selectedViewModels.Clear();
            SelectedServer = null;

            SelectedNodesCache = null;
        }

        /// <summary>
        /// Returns a snapshot copy in selection order, like SelectedNodes.
        /// </summary>
        public IEnumerable<TreeItemViewModel> GetSelectedTreeItems()
        {
            var result = new List<TreeItemViewModel>();
            for (int i = 0; i < _selectedViewModels.Count; i++)
                result.Add(_selectedViewModels[i]);
            return result;
        }
        #region Public

        /// <summary>
        /// Builds a root server synchronously on the calling thread. The virtual name, plus the
        /// root name, description and tree X/Y position where present, are copied into a fresh
        /// configuration container. The child tree is then built, limited to filteredComponents.
        /// Unlike the event path, this ignores the hide-local setting.
        /// </summary>
        public void AddRootServer(ServerCompositeKey serverKey, HashSet<Guid> filteredComponents = null)
        {
            if (_rootServersMap.ContainsKey(serverKey))
            {
                return;
            }
            Server server = _dataService.GetServer(serverKey);

            ConfigurationParameterAndValueContainer configContainer = new ConfigurationParameterAndValueContainer();
            configContainer.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ServerName, server.GetVirtualName());

            string serverRootName = "";
            if (server.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ServerRootName, out serverRootName))
            {
                configContainer.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ServerRootName, serverRootName);
            }
            string serverDescription;
            if (server.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ServerDescription, out serverDescription))
            {
                configContainer.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ServerDescription, serverDescription);
            }

            double x;
            if (server.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TreeItemX, out x))
            {
                configContainer.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TreeItemX, x);
            }
            double y;
            if (server.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TreeItemY, out y))
            {
                configContainer.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TreeItemY, y);
            }

            ServerTreeItemViewModel rootServer = _treeItemFactory.CreateServerTreeItemViewModel(this, server.GetServerCompositeKey(),
                                                                                                configContainer, server.ConnectionState, false);
            rootServer.CreateTree(filteredComponents);

            _rootServersMap[server.GetServerCompositeKey()] = rootServer;

            RootServers.Add(rootServer);
            // Count is always positive after the Add, so this selects the new server only when
            // nothing was selected before.
            if (RootServers.Count > 0 && SelectedServer == null)
            {
                SelectedServer = rootServer;
            }

        }

        public void StartDropFiles(ServerCompositeKey serverCompositeKey, Guid componentID, StringCollection files)
        {
            if (FilesDroped != null)
            {
                // Copies the StringCollection into a List<string> for the event args. With no
                // listener, the drop is ignored.
                List<string> converted = new List<string>();
                foreach (string file in files)
                {
                    converted.Add(file);
                }
                FilesDroped(this, new DropEventsOnComponentArgs(serverCompositeKey, componentID, converted));
            }
        }

        public void SelectTreeItemFromVMSide(TreeItemViewModel treeItem)
        {           
            if(SelectionTreeItemChangedFromViewModel != null)
                SelectionTreeItemChangedFromViewModel(this, treeItem);
        }

        /// <summary>
        /// When serverSelected is true, the view is asked to select the first visible root whose
        /// RootURL equals serverKey's; that comparison is case-sensitive, unlike in UpdateServer,
        /// and componentIDs is ignored. Otherwise the components are selected. Errors are logged.
        /// </summary>
        public void SelectTreeItems(ServerCompositeKey serverKey, IEnumerable<Guid> componentIDs, bool serverSelected)
        {
            try
            {
                if (serverSelected)
                {
                    for (int i = 0; i < RootServers.Count; i++)
                    {
                        if (RootServers[i].RootServerKey.RootURL.Equals(serverKey.RootURL))
                        {
                            ServerTreeItemViewModel serverTree = RootServers[i] as ServerTreeItemViewModel;
                            SelectionTreeItemChangedFromViewModel(this, serverTree);
                            break;
                        }
                    }
                }
                else
                {
                    SelectComponentsFromViewModelSide(serverKey, componentIDs);
                }


            }
            catch (Exception e)
            { UILoggerUtils.LogException(e, false); }
        }

        /// <summary>
        /// Collects component view models for the given IDs under every visible root with a
        /// matching RootURL, skipping IDs that are not found. With subscribers and at least one
        /// hit, it raises a Replace selection on the UI thread, calling directly when already
        /// there. An empty result raises nothing.
        /// </summary>
        public void SelectComponentsFromViewModelSide(ServerCompositeKey serverKey, IEnumerable<Guid> componentIDs)
        {
            List<TreeItemViewModel> selectedTreeItems = new List<TreeItemViewModel>();

            for (int i = 0; i < RootServers.Count; i++)
            {
                if (RootServers[i].RootServerKey.RootURL.Equals(serverKey.RootURL))
                {
                    ServerTreeItemViewModel serverTree = RootServers[i] as ServerTreeItemViewModel;

                    foreach (Guid componentID in componentIDs)
                    {
                        ComponentTreeItemViewModel component = serverTree.FindComponent(serverKey, componentID);

                        if (component != null)
                        {
                            selectedTreeItems.Add(component);
                        }
                    }
                }
            }

            if (SelectionChangedFromViewModel != null)
            {
                if (selectedTreeItems.Count > 0)
                {
                    if (Dispatcher.CheckAccess())
                    {
                        SelectionChangedFromViewModel(this, new SelectionChangedArgs(selectedTreeItems, SelectionState.Replace, false));
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                SelectionChangedFromViewModel(this, new SelectionChangedArgs(selectedTreeItems, SelectionState.Replace, false));
                            }
                            catch (Exception e)
                            { UILoggerUtils.LogException(e,false); }

                        });

                    }
                }
            }
            else //event hasn't been subscribed yet, cache it for later 
            {
                // Replaces any earlier cache, even with an empty list.
                SelectedNodesCache = selectedTreeItems;
            }
        }

        #endregion

        /// <summary>
        /// Adds every root server from the data service, all filtered by the same component set. A
        /// failure stops the loop and is logged, and servers added before it remain.
        /// </summary>
        public void Initialize(HashSet<Guid> filteredComponents = null)
        {
            try
            {
                IEnumerable<Server> servers = _dataService.GetAllRootServers();
                foreach (Server item in servers)
                {
                    AddRootServer(item.GetServerCompositeKey(), filteredComponents);
                }

            }
            catch (Exception e)
            { UILoggerUtils.LogException(e,false); }
        }

        public virtual void Initialize()
        { Initialize((HashSet<Guid>)null); }

        /// <summary>
        /// cleanup the selected items without firing some events after.
        /// </summary>
        internal void ClearSelection()
        {
            _selectedViewModels.Clear();
        }

        public string ModuleName { get; set; }

        /// <summary>
        /// Initialize the tree with selected servers and selected components
        /// </summary>
        /// <param name="filteredComponents">
        /// Key - the server who's component tree is filtered by its value(IEnumerable<Guid>)</param>
        /// The server will be filtered with all its components if the IEnumerable<Guid> is null
        public  void Initialize(Dictionary<ServerCompositeKey, IEnumerable<Guid>> filteredComponents)
        {
            // Servers unknown to the data service are skipped, and a null or empty ID list becomes
            // a null filter. Example: {A: null, B: [g1]} adds A with a null filter and B filtered
            // to g1. This overload does not catch exceptions.
            foreach (KeyValuePair<ServerCompositeKey, IEnumerable<Guid>> item in filteredComponents)
            {
                Server server = _dataService.GetServer(item.Key);
                if (server != null)
                {
                    HashSet<Guid> componentGuids = null;
                    if (item.Value != null && item.Value.Count() > 0)
                    {
                        componentGuids = new HashSet<Guid>(item.Value);
                    }

                    AddRootServer(server.GetServerCompositeKey(), componentGuids);
                }
            }
        }
        /// <summary>
        /// Compares RootURL with case-sensitive string equality over the map, so hidden servers are
        /// found too. Returns the first match in dictionary order, or null.
        /// </summary>
        public ServerTreeItemViewModel FindServer(ServerCompositeKey serverKey)
        {
            try
            {
                foreach (ServerTreeItemViewModel item in _rootServersMap.Values)
                {
                    if (item.ServerKey.RootURL == serverKey.RootURL)
                    {
                        return item;
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
            return null;
        }
    }
}
