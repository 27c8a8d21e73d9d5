/*
 * Builds and rebuilds the view-model subtree under one server node, in one of two layouts: a flat
 * component layout or a layout of nested tag/value nodes that lead to components. CreateTree reads
 * _serverVisualState, clears every map and Children, adds remote server nodes recursively, and
 * then places each component of the server. When remote hierarchy is on, each component goes to
 * the server node whose key matches its ParentServerKey, which FindServer locates. The tag layout
 * needs a SortedTagMap from ApplyTagSelection or SetSelection, and without one it stays empty.
 * CreateTree and ApplyTagSelection take _lock and drop any exception.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Tasks;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Linq;
using ComponentMeasurementPoint = FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint;

namespace FENROBEX.CommonUI.ViewModels.ComponentsTree
{
    /// <summary>
    /// Represents a single server (server is the root in the tree) in the components tree.
    /// </summary>
    public class ServerTreeItemViewModelCUI : TreeItemViewModelCUI
    {
        /// <summary>
        /// Owning tree view model; this node pushes the tag-mode flag to it and asks it which
        /// components are selected in the data source.
        /// </summary>
        protected readonly TreeViewModelCUI _treeView;
        /// <summary>
        /// Current layout; CreateTree and AddComponentRange branch on it, and the two build methods
        /// overwrite it with the mode they build.
        /// </summary>
        protected ServerTreeViewItemVisualStateCUI _serverVisualState;
        /// <summary>
        /// When true, remote servers become child nodes and components are routed to the server
        /// node matching their ParentServerKey; when false, every component attaches directly to
        /// this node.
        /// </summary>
        protected bool _supportRemoteServerHierarchy;

        protected readonly ServerCompositeKeyCUI? _parentServerKey;
        /// <summary>
        /// Child server nodes keyed by composite key; FindServer searches it and then recurses into
        /// each value.
        /// </summary>
        protected readonly Dictionary<ServerCompositeKeyCUI, ServerTreeItemViewModelCUI> _directRemoteServersMap;
        /// <summary>
        /// Components added directly to this node in simple layout, keyed by ComponentKey;
        /// FindComponent reads this map on the matched server.
        /// </summary>
        protected readonly Dictionary<Guid, ComponentTreeItemViewModelCUI> _directComponentsMap;
        /// <summary>
        /// First-level tag nodes keyed by tag/value, so components whose first selected value is
        /// equal share one node.
        /// </summary>
        protected readonly Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModelCUI> _tagValuesHierarchyMap;
        /// <summary>
        /// Components placed in tag layout, keyed by component and feeder ID; SetSelection walks it
        /// to reset selection state.
        /// </summary>
        protected Dictionary<ComponentMeasurementPoint, ComponentTreeItemViewModelCUI> _tagValuesHierarchyComponentsMap;
        /// <summary>
        /// Components this node routed to a remote server node in tag layout, keyed by
        /// ComponentKey.
        /// </summary>
        protected Dictionary<Guid, ComponentTreeItemViewModelCUI> _componentsMapTagWithServerversHierarchy;

        /// <summary>
        /// Selection that drives the tag layout; while it is null or empty, the tag layout builds
        /// no children.
        /// </summary>
        protected SortedTagMap _selectedTagsValuesAndComponents;
        protected readonly ITreeItemFactoryCUI _treeItemFactory;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Decoded icons keyed by icon name, so each name is decoded at most once per server node.
        /// </summary>
        private readonly Dictionary<string, BitmapImage> _iconCache;

        /// <summary>
        /// RemoteServersAllowed and IsInnerServer compare the root URL of ServerKey with this
        /// value; it is static and writable, so changing it affects every instance.
        /// </summary>
        public static string FENROBEXInnerServerURL = "net.pipe://localhost/FENROBEXLocal";
        /// <summary>
        /// Set from the constructor's server argument; the tree is built from its components and
        /// remote servers.
        /// </summary>
        protected ServerCUI gf;
        /// <summary>
        /// Per-instance lock, so rebuilding one server node does not block another.
        /// </summary>
        protected readonly object _lock = new object();
        #region Constructors

        /// <summary>
        /// Does not build the tree, so callers must call CreateTree or set a display property
        /// afterwards. The virtual menu hooks run before _treeItemFactory and the maps are
        /// assigned, so overrides see those fields as null.
        /// </summary>
        public ServerTreeItemViewModelCUI(TreeViewModelCUI treeView, ServerCUI server,
            bool supportRemoteServerHierarchy, ITreeItemFactoryCUI treeItemFactory, PQZDateTime start, PQZDateTime end,
            ServerCompositeKeyCUI? rootServerKey = null, ServerCompositeKeyCUI? parentServerKey = null)
        {
            _treeView = treeView;
            // Must be set before GetVirtualName runs, because its fallback reads this field.
            gf = server;
            StartTime = start;
            EndTime = end;
            ServerKey = server.GetServerCompositeKey();
            // With no root key supplied, this server is its own root; the key is passed to child
            // servers, tag nodes and components.
            SetRootServerCompositeKey(ServerKey, rootServerKey);
            DisplayName = GetVirtualName(server.GetParameterAndValueContainer());
            _supportRemoteServerHierarchy = supportRemoteServerHierarchy;
            _serverVisualState = ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy;
            _iconCache = new Dictionary<string, BitmapImage>();
            _parentServerKey = parentServerKey;
            SearchCriterion = new SearchViewModelCUI(StartSearch);
            CreateContextMenuItems();
            CreateTopPanelMenuItems();

            _treeItemFactory = treeItemFactory;

            _directRemoteServersMap = new Dictionary<ServerCompositeKeyCUI, ServerTreeItemViewModelCUI>();
            _directComponentsMap = new Dictionary<Guid, ComponentTreeItemViewModelCUI>();
            _tagValuesHierarchyComponentsMap = new Dictionary<ComponentMeasurementPoint, ComponentTreeItemViewModelCUI>();
            _componentsMapTagWithServerversHierarchy = new Dictionary<Guid, ComponentTreeItemViewModelCUI>();

            _tagValuesHierarchyMap = new Dictionary<ConfigurationParameterAndValue, TagTreeItemViewModelCUI>();
            _dispatcher = Dispatcher.CurrentDispatcher;
            SelectedTags = new RangeObservableCollection<ConfigurationParameterBase>();
        }

        #endregion

        #region Properties

        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }

        public ITreeItemFactoryCUI Factory
        {
            get { return _treeItemFactory; }
        }

        public ServerCompositeKeyCUI ServerKey { get; private set; }

        public SearchViewModelCUI SearchCriterion { get; private set; }

        /// <summary>
        /// Exact complement of IsInnerServer.
        /// </summary>
        public bool RemoteServersAllowed
        {
            get { return ServerKey.RootURL != FENROBEXInnerServerURL; }
        }

        public bool IsInnerServer
        {
            get { return ServerKey.RootURL == FENROBEXInnerServerURL; }
        }

        /// <summary>
        /// True only in tag layout.
        /// </summary>
        public bool DisplayTags
        {
            get
            {
                if (_serverVisualState != ServerTreeViewItemVisualStateCUI.TagHierarchy)
                    return false;

                return true;
            }
            // Every assignment rebuilds the tree and raises PropertyChanged, even when the value
            // is unchanged.
            set
            {
                if (value)
                    _serverVisualState = ServerTreeViewItemVisualStateCUI.TagHierarchy;
                else
                    _serverVisualState = ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy;

                _treeView.DoTreeDisplayTags = value;
                CreateTree(StartTime, EndTime);

                RaisePropertyChanged("DisplayTags");
            }
        }

        public bool DisplayRemoteServers
        {
            get
            {
                return _supportRemoteServerHierarchy;
            }
            // Rebuilds only when the value changes, and raises no PropertyChanged.
            set
            {
                if (value != _supportRemoteServerHierarchy)
                {
                    _supportRemoteServerHierarchy = value;
                    CreateTree(StartTime, EndTime);
                }
            }
        }

        public RangeObservableCollection<ConfigurationParameterBase> SelectedTags { get; set; }

        public bool IsTreeUpdateEnabled { get; protected set; }

        /// <summary>
        /// Returns the last selection passed in; it is null until ApplyTagSelection or SetSelection
        /// runs.
        /// </summary>
        public SortedTagMap SelectedTagsValuesAndComponents
        {
            get { return _selectedTagsValuesAndComponents; }
        }
        #endregion
        #region public methods

        /// <summary>
        /// It is used when we want to display all samples on the server.
        /// * This method does not invoke "CreateTree()".
        /// </summary>
        /// <param name="value">Indicates if to display the samples in "Tags Mode".</param>
        public void SetDisplayTagsWithoutCreatingTree(bool value)
        {
            if (value)
                _serverVisualState = ServerTreeViewItemVisualStateCUI.TagHierarchy;
            else
                _serverVisualState = ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy;

            _treeView.DoTreeDisplayTags = value;
            RaisePropertyChanged("DisplayTags");
        }

        /// <summary>
        /// Changes only the layout flag; it neither notifies listeners nor updates the tree view.
        /// </summary>
        public void SetServerVisualState(bool workInTagsMode)
        {
            if (workInTagsMode)
                _serverVisualState = ServerTreeViewItemVisualStateCUI.TagHierarchy;
            else
                _serverVisualState = ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy;
        }

        /// <summary>
        /// Sets each placed component to enabled and copies its checked state from the tree view's
        /// data source, then stores the selection and assigns DisplayTags, which rebuilds the tree
        /// in the chosen layout.
        /// </summary>
        public void SetSelection(SortedTagMap selectedTagsValuesAndComponents, bool lastDisplayTags)
        {
            foreach (KeyValuePair<ComponentMeasurementPoint, ComponentTreeItemViewModelCUI> cM in _tagValuesHierarchyComponentsMap)
            {
                if (cM.Value is SelectComponentsComponentTreeItemViewModelCUI compVM)
                {
                    compVM.IsEnabled = true;//for all case
                    if (!_treeView.IsComponentSelectedInDataSource(compVM.ComponentKey))//not selected in grid
                        compVM.IsSelected = false;//not need to be checked
                    else//comp selected in grid 
                        compVM.IsSelected = true;//need to check it now in whole tree
                }
            }

            // Must be stored before the DisplayTags assignment, because the rebuild in tag layout
            // reads this selection.
            _selectedTagsValuesAndComponents = selectedTagsValuesAndComponents;
            DisplayTags = lastDisplayTags;
        }

        /// <summary>
        /// Returns null when no server was supplied.
        /// </summary>
        public TagMap GetServerAvailableTags()
        {
            if (gf == null)
                return null;

            return gf.Tags;
        }

        /// <summary>
        /// It's getting the new tags selection and creating the hierarchy for this server.
        /// If we are in "Simple Component Mode", we don't create the hierarchy.
        /// In "Summary Page", we get the tags selection from another place and then we don't have to create the tree again.
        /// </summary>
        /// <param name="selectedTagsValuesAndComponents">Describes the selection of tags and values.</param>
        public void ApplyTagSelection(SortedTagMap selectedTagsValuesAndComponents, PQZDateTime start, PQZDateTime end)
        {
            lock (_lock)
            {
                try
                {
                    _selectedTagsValuesAndComponents = selectedTagsValuesAndComponents;
                    CreateSummoryOfSelectedTags();

                    if (_serverVisualState == ServerTreeViewItemVisualStateCUI.TagHierarchy)
                        CreateTreeInTagHierarchyMode(start, end);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Walks every descendant depth first and keeps only selected single-feeder and feeder
        /// component items; the HashSet removes repeats.
        /// </summary>
        public HashSet<ComponentTreeItemViewModelCUI> GetSelectedComponentsInServer()
        {
            HashSet<ComponentTreeItemViewModelCUI> selectedComps = new HashSet<ComponentTreeItemViewModelCUI>();

            foreach (TreeItemViewModelCUI child in Children)
            {
                FindSelectedComponentsInSubTree(child, selectedComps);
            }
            return selectedComps;
        }

        /// <summary>
        /// A null or empty list does nothing; each tag is looked up from this node downward.
        /// </summary>
        public void MarkTagsAsSelected(List<SelectedTag> selectedTags)
        {
            if (selectedTags != null && selectedTags.Count > 0)
            {
                foreach (SelectedTag tag in selectedTags)
                {
                    MarkChildTagAsSelected(tag);
                }
            }
        }

        /// <summary>
        /// Returns only components added directly to this node in simple layout. The list is empty
        /// after a tag-layout build, and components routed to other server nodes sit in those
        /// nodes' maps.
        /// </summary>
        public List<TreeItemViewModelCUI> GetAllChildren()
        {
            List<TreeItemViewModelCUI> allComponents = new List<TreeItemViewModelCUI>();
            foreach (KeyValuePair<Guid, ComponentTreeItemViewModelCUI> item in _directComponentsMap)
            {
                allComponents.Add(item.Value);
            }
            return allComponents;
        }
        #endregion

        #region Protected/Private methods

        protected virtual void CreateTopPanelMenuItems()
        {
        }

        /// <summary>
        /// Places each item with the current layout, appending to the tree that already exists
        /// without clearing it.
        /// </summary>
        public void AddComponentRange(List<ComponentTreeItemViewModelCUI> componentsToAdd)
        {
            foreach (var item in componentsToAdd)
            {
                switch (_serverVisualState)
                {
                    case ServerTreeViewItemVisualStateCUI.TagHierarchy:
                        AddComponentToServerInTagHierarchyMode(item);
                        break;

                    case ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy:
                        AddComponentToServerInSimpleHierarchyMode(item);
                        break;
                }
            }
        }
        /// <summary>
        /// If no server node matches the component's ParentServerKey, the component is left out of
        /// the tree.
        /// </summary>
        protected void AddComponentToServerInSimpleHierarchyMode(ComponentTreeItemViewModelCUI component)
        {
            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModelCUI parentServer = FindServer(component.ParentServerKey);
                if (parentServer != null)
                {
                    parentServer.AddDirectComponentInSimpleHierarchyMode(component);
                }
            }
            else
            {
                AddDirectComponentInSimpleHierarchyMode(component);
            }
        }

        /// <summary>
        /// Setting Parent lets ClearComponentTreeBranchInTagHirarchyMode walk back up from the
        /// component.
        /// </summary>
        private void AddDirectComponentInSimpleHierarchyMode(ComponentTreeItemViewModelCUI component)
        {
            _directComponentsMap[component.ComponentKey] = component;
            Children.Add(component);
            component.Parent = this;
        }

        /// <summary>
        /// Returns the first-level tag node that holds the component. It returns null when there is
        /// no selection, no matching server node, or when every selected value of the component is
        /// NoValue.
        /// </summary>
        protected TagTreeItemViewModelCUI AddComponentToServerInTagHierarchyMode(ComponentTreeItemViewModelCUI componentVM)
        {
            if (_selectedTagsValuesAndComponents == null || _selectedTagsValuesAndComponents.Count() == 0)
            {
                return null;
            }
            // The order of this list is the nesting order. For [A=1, B=2], the component ends up
            // under server, then "A: 1", then "B: 2".
            var tagsValues = new List<ConfigurationParameterAndValue>(_selectedTagsValuesAndComponents.GetComponentVisualTagsAndValues(componentVM.ComponentKey));

            if (_supportRemoteServerHierarchy)
            {
                ServerTreeItemViewModelCUI parentServer = FindServer(componentVM.ParentServerKey);
                if (parentServer != null)
                {
                    var serverChild = parentServer.AddDirectComponentInTagHierarchyMode(componentVM, tagsValues);
                    // Recorded in this routing node, not in the node that received the component.
                    _componentsMapTagWithServerversHierarchy.Add(componentVM.ComponentKey, componentVM);
                    return serverChild;
                }
            }
            else
            {
                return AddDirectComponentInTagHierarchyMode(componentVM, tagsValues);
            }
            return null;
        }

        /// <summary>
        /// The first entry selects or creates the top tag node here, and AddComponentChild places
        /// the rest starting at level 1.
        /// </summary>
        private TagTreeItemViewModelCUI AddDirectComponentInTagHierarchyMode(ComponentTreeItemViewModelCUI componentVM, List<ConfigurationParameterAndValue> componentSelectedtagsAndValues)
        {
            // An empty list counts as all NoValue, so index 0 below is reached only when the list
            // has at least one entry.
            if (!IsComponentAllValuesIsNoValue(componentSelectedtagsAndValues))
            {
                var configurationParameterAndValue = componentSelectedtagsAndValues[0];
                TagTreeItemViewModelCUI newChild = null;
                if (!_tagValuesHierarchyMap.TryGetValue(configurationParameterAndValue, out newChild))
                {
                    newChild = _treeItemFactory.CreateTagTreeItemViewModel(RootServerKey,
                        configurationParameterAndValue);
                    _tagValuesHierarchyMap.Add(configurationParameterAndValue, newChild);
                    newChild.Parent = this;
                    Children.Add(newChild);
                }
                // Components that are not feeders use feeder ID 1 in the measurement-point key.
                uint feederID = 1;
                if (componentVM is SelectComponentsComponentFeederTreeItemViewModelCUI feeder)
                {
                    feederID = feeder.FeederID;
                }
                // Dictionary.Add throws if the same component and feeder pair is placed twice.
                _tagValuesHierarchyComponentsMap.Add(new ComponentMeasurementPoint(componentVM.ComponentKey, feederID), componentVM);
                newChild.AddComponentChild(componentVM, componentSelectedtagsAndValues, 1);
                return newChild;
            }
            return null;
        }

        /// <summary>
        /// Finds only components in the matched server's simple-layout map, so it returns null for
        /// components placed in tag layout.
        /// </summary>
        public ComponentTreeItemViewModelCUI FindComponent(ServerCompositeKeyCUI serverKey, Guid componentID)
        {
            var server = FindServer(serverKey);
            if (server == null)
            {
                return null;
            }

            ComponentTreeItemViewModelCUI retVal = null;
            if (server._directComponentsMap.TryGetValue(componentID, out retVal))
            {
                return retVal;
            }

            return null;
        }

        /// <summary>
        /// Removes empty nodes upward. A childless node is detached from its parent, and then the
        /// parent is checked the same way. The walk stops at the first node that still has children
        /// or has no Parent. Tag parents use DeleteChild so their lookup map drops the node too.
        /// </summary>
        public void ClearComponentTreeBranchInTagHirarchyMode(TreeItemViewModelCUI treeItemVM)
        {
            if (treeItemVM.Children.Count == 0 && treeItemVM.Parent != null)
            {
                if (treeItemVM.Parent is TagTreeItemViewModelCUI parentTag)
                {
                    parentTag.DeleteChild(treeItemVM);
                }
                else
                {
                    treeItemVM.Parent.Children.Remove(treeItemVM);
                }

                ClearComponentTreeBranchInTagHirarchyMode(treeItemVM.Parent);
            }
        }

        /// <summary>
        /// Any exception is swallowed, which can leave a partly built tree.
        /// </summary>
        public void CreateTree(PQZDateTime start, PQZDateTime end)
        {
            lock (_lock)
            {
                try
                {
                    if (_serverVisualState == ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy)
                        CreateSimpleTreeHierarchy(start, end);
                    else
                        CreateTreeInTagHierarchyMode(start, end);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Remote servers are added before the component loop so that FindServer can route
        /// components into them.
        /// </summary>
        protected virtual void CreateSimpleTreeHierarchy(PQZDateTime start, PQZDateTime end)
        {
            _serverVisualState = ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy;
            ClearCachedItems();
            AddRemoteServersToTree();
            foreach (var component in gf.GetAllComponents())
            {
                var componentVM = CreateComponent(component.ID, component.ParentServerKey, component.GetParameterAndValueContainer().GetAllConfigurationsParameterAndValues(), start, end);             
                AddComponentToServerInSimpleHierarchyMode(componentVM);
            }
        }

        protected virtual void CreateTreeInTagHierarchyMode(PQZDateTime start, PQZDateTime end)
        {
            // The tree is cleared even when the selection is empty, so an empty selection leaves
            // no children at all, not even remote servers.
            _serverVisualState = ServerTreeViewItemVisualStateCUI.TagHierarchy;
            ClearCachedItems();
            if (_selectedTagsValuesAndComponents == null || _selectedTagsValuesAndComponents.Count() == 0)
            {
                return;
            }
            AddRemoteServersToTree();
            foreach (var component in gf.GetAllComponents())
            {
                var componentVM = CreateComponentTreeItemViewModel(component, start, end);
                AddComponentToServerInTagHierarchyMode(componentVM);
            }
        }

        /// <summary>
        /// Child server nodes receive this node's RootServerKey and add their own remote servers
        /// recursively; components are routed to them later from the root.
        /// </summary>
        protected void AddRemoteServersToTree()
        {
            if (!_supportRemoteServerHierarchy)
                return;
            foreach (var remoteServer in gf.GetDirectRemoteServers())
            {
                var serverVM = _treeItemFactory.CreateServerTreeItemViewModel(_treeView, remoteServer,
                    _supportRemoteServerHierarchy, this.StartTime, this.EndTime, remoteServer.ParentServerKey, RootServerKey);

                Children.Add(serverVM);
                _directRemoteServersMap[serverVM.ServerKey] = serverVM;

                serverVM.AddRemoteServersToTree();
            }
        }

        /// <summary>
        /// Fill the list with selected tags created by the user.
        /// </summary>
        private void CreateSummoryOfSelectedTags()
        {
            SelectedTags.Clear();
            if (_selectedTagsValuesAndComponents == null)
                return;
            var tagsWithDuplicates = _selectedTagsValuesAndComponents.GetTags();
            SelectedTags.AddRange(tagsWithDuplicates);
        }

        /// <summary>
        /// Depth-first search that checks this node's key, then the direct child map, then each
        /// child's subtree; returns null when no node matches.
        /// </summary>
        public ServerTreeItemViewModelCUI FindServer(ServerCompositeKeyCUI serverCompositeKey)
        {
            ServerTreeItemViewModelCUI serverVM = null;
            if (serverCompositeKey.Equals(ServerKey))
                return (this);

            if (!_directRemoteServersMap.TryGetValue(serverCompositeKey, out serverVM))
            {
                //try in the remote servers

                foreach (var remoteServer in _directRemoteServersMap.Values)
                {
                    serverVM = remoteServer.FindServer(serverCompositeKey);
                    if (serverVM != null)
                        break;
                }
            }
            return serverVM;
        }

        private void SetRootServerCompositeKey(ServerCompositeKeyCUI serverKey, ServerCompositeKeyCUI? rootServerKey)
        {
            if (rootServerKey.HasValue)
                RootServerKey = rootServerKey.Value;
            else
                RootServerKey = serverKey;
        }

        private void StartSearch()
        {
        }

        /// <summary>
        /// Uses the STD_NAME configuration value; if it is missing or empty, falls back to the
        /// server's virtual name, or "N/A" without a server.
        /// </summary>
        private string GetVirtualName(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            string virtualName = string.Empty;
            if (configurationParameterAndValueContainer != null)
                virtualName = configurationParameterAndValueContainer.GetConfigurationValue<string>(new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING));

            if (string.IsNullOrEmpty(virtualName))
                virtualName = GetUrlFromServer();

            return virtualName;
        }

        private string GetUrlFromServer()
        {
            string url = NOT_AVAILABLE_NAME;
            if (gf != null)
                url = gf.GetVirtualName();

            return url;
        }

        /// <summary>
        /// Resets all six collections of this node only; detached child servers keep their own
        /// state.
        /// </summary>
        protected void ClearCachedItems()
        {
            Children.Clear();
            _directRemoteServersMap.Clear();
            _directComponentsMap.Clear();
            _tagValuesHierarchyMap.Clear();
            _tagValuesHierarchyComponentsMap.Clear();
            _componentsMapTagWithServerversHierarchy.Clear();
        }

        /// <summary>
        /// Returns true for an empty list and when every value equals NoValue of its parameter
        /// type; one real value makes it false.
        /// </summary>
        private bool IsComponentAllValuesIsNoValue(List<ConfigurationParameterAndValue> componentSelectedtagsAndValues)
        {
            bool retVal = true;
            foreach (var configurationParameterAndValue in componentSelectedtagsAndValues)
            {
                if (!new NoValue(configurationParameterAndValue.ConfigurationParameter.ParameterType).Equals(configurationParameterAndValue.ConfigurationValue))
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// A null configuration container passes null configurations to the factory.
        /// </summary>
        protected ComponentTreeItemViewModelCUI CreateComponentTreeItemViewModel(ComponentCUI component, PQZDateTime start, PQZDateTime end)
        {
            var componentConfigContainer = component.GetParameterAndValueContainer();
            List<ConfigurationParameterAndValue> componentSelectedConfigurations = null;
            if (componentConfigContainer != null)
                componentSelectedConfigurations = new List<ConfigurationParameterAndValue>(componentConfigContainer.GetAllConfigurationsParameterAndValues());

            return CreateComponent(component.ID, component.ParentServerKey, componentSelectedConfigurations, start, end);
        }

        /// <summary>
        /// Every component view model is created with this node's RootServerKey, and then its icon
        /// is set.
        /// </summary>
        protected ComponentTreeItemViewModelCUI CreateComponent(Guid componentID, ServerCompositeKeyCUI serverKey, IEnumerable<ConfigurationParameterAndValue> compConfigs, PQZDateTime start, PQZDateTime end)
        {
            ComponentTreeItemViewModelCUI componentVM = _treeItemFactory.CreateComponentTreeItemViewModel(_treeView, componentID, serverKey, RootServerKey, compConfigs, start, end);
            TryToSetComponentIcon(componentID, RootServerKey, ref componentVM);

            return componentVM;
        }

        /// <summary>
        /// The icon name comes from the component's STD_COMPONENT_TREE_ICON value, and only a
        /// string value is used. A failure while loading the icon is ignored and leaves the item
        /// without an icon.
        /// </summary>
        private void TryToSetComponentIcon(Guid guid, ServerCompositeKeyCUI rootServerKey, ref ComponentTreeItemViewModelCUI vm)
        {
            if (gf != null && gf.TryGetComponent(guid, out ComponentCUI component))
            {
                if (component.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_TREE_ICON)).ConfigurationValue is FENROBEXValue<string> icon)
                {
                    string name = icon.Value;
                    try
                    {
                        if (!_iconCache.TryGetValue(name, out BitmapImage temp))
                        {
                            Stream stream = gf.ComponentIconCache.GetIcon(name, false);
                            if (stream != null && stream.Length > 0)
                            {
                                // Rewinds the stream so BitmapImage decodes it from the start.
                                stream.Seek(0, SeekOrigin.Begin);
                                temp = new BitmapImage();
                                temp.BeginInit();
                                temp.StreamSource = stream;
                                temp.EndInit();
                                _iconCache[name] = temp;
                            }
                        }

                        // When the stream is missing or empty, temp is null here, so the item gets
                        // no image.
                        vm.ImageSource = temp;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Moves one level down for each entry of TagHierarchy. When a level has no matching tag
        /// child, the position stays put and the walk goes on from there. At the end it checks the
        /// matching tag node at that position.
        /// </summary>
        private void MarkChildTagAsSelected(SelectedTag tag)
        {
            TreeItemViewModelCUI curEntry = this;
            foreach (var configurationParameterAndValueInTagHierarchy in tag.TagHierarchy)
            {
                foreach (TreeItemViewModelCUI child in curEntry.Children)
                {
                    if (child is SelectComponentsTagTreeItemViewModelCUI child2 &&
                        child2.TagAndValue.Equals((configurationParameterAndValueInTagHierarchy)))
                        curEntry = child;
                }
            }
            foreach (TreeItemViewModelCUI child in curEntry.Children)
            {
                if (child is SelectComponentsTagTreeItemViewModelCUI child2 && (child2.TagAndValue).Equals(tag.TagParameterAndValue))
                {
                    child2.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Post-order recursion: children are collected before the node itself.
        /// </summary>
        private void FindSelectedComponentsInSubTree(TreeItemViewModelCUI child,
            HashSet<ComponentTreeItemViewModelCUI> selectedComps)
        {
            foreach (TreeItemViewModelCUI childOfChild in child.Children)
            {
                FindSelectedComponentsInSubTree(childOfChild, selectedComps);
            }
            if (child is SelectComponentsComponentTreeItemViewModelCUI child2 && child2.IsSelected)
            {
                if ((child2 is SelectComponentsSingleFeederComponentTreeItemViewModelCUI) || (child2 is SelectComponentsComponentFeederTreeItemViewModelCUI))
                {
                    selectedComps.Add((ComponentTreeItemViewModelCUI)child2);
                }
            }
        }

        #endregion
    }
}
