/*
 * Keeps one server node of the component-selection wizard tree in step with the shared
 * selected-items data source. It holds a map from each component measurement point to its
 * selectable tree item. Each rebuild, in simple or tag hierarchy mode, copies the old map,
 * recreates every component item, and carries IsEnabled and the tooltip over from the old item
 * with the same key. It then registers every item with the data source. The constructor subscribes
 * to the data source's component and tag events, whose handlers mirror selections made elsewhere
 * onto the items here. IsServerSelected reads and writes selection across the mapped items that
 * are among this node's children.
 */
using System.Linq;
using System.Windows;

using FENROBEX.CommonUI.Controllers;

using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;

using System.Collections.Generic;
using FENROBEX.Data.Tasks.ExportDataTask;
using TelroLor;



namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class SelectComponentsServerTreeItemViewModelCUI : ServerTreeItemViewModelCUI
    {
        #region members
        private readonly IWizardDialogController _wizardDialogController;
        private readonly SelectComponentsSelectedItemsDataSource _selectedComponentsDataSource;
        private readonly ServerCUI _server;
        /// <summary>
        /// Keyed by component plus feeder; a multi-feeder component contributes one entry per
        /// feeder leaf and no entry for its parent item, while other components contribute
        /// themselves; replaced on every rebuild.
        /// </summary>
        private Dictionary<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI> _allComponents;
        #endregion members

        #region constructor
        public SelectComponentsServerTreeItemViewModelCUI(TreeViewModelCUI treeView, ServerCUI server,
            bool supportRemoteServerHierarchy, IWizardDialogController wizardDialogController,
            ITreeItemFactoryCUI treeItemFactory, SelectComponentsSelectedItemsDataSource selectedComponentsDataSource,
            PQZDateTime start, PQZDateTime end,
            ServerCompositeKeyCUI? rootServerKey = null, ServerCompositeKeyCUI? parentServerKey = null)
            : base(treeView, server, supportRemoteServerHierarchy, treeItemFactory, start, end, rootServerKey, parentServerKey)
        {
            _wizardDialogController = wizardDialogController;
            _server = server;
            this._selectedComponentsDataSource = selectedComponentsDataSource;
            // The handlers skip events whose source is ServerTreeItem, which is the source this
            // node uses when it registers items, so its own registrations are not mirrored back
            // onto it.
            _selectedComponentsDataSource.ComponentsSelectionChanged += SelectUnselectComponentsHandler;
            _selectedComponentsDataSource.TagsSelectionChanged += SelectUnselectTagsHandler;
            
            _allComponents = new Dictionary<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI>();
        }
        #endregion constructor

        #region protected
        /// <summary>
        /// The visual state is set first because IsServerSelected and
        /// IsInSimpleHierarchyToVisibility both branch on it, and the property-changed
        /// notifications at the end re-read it.
        /// </summary>
        protected override void CreateSimpleTreeHierarchy(PQZDateTime start, PQZDateTime end)
        {
            _serverVisualState = ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy;

            ClearCachedItems();

            this.AddRemoteServersToTree();

            // The map is copied before being cleared so per-item state survives the rebuild: if
            // the old map held an item for key (G, 2) with IsEnabled false, the new item for (G,
            // 2) is also disabled.
            var oldAllComponents = new Dictionary<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI>(_allComponents);
            if (_allComponents.Count > 0)
            {
                _allComponents.Clear();
            }
            foreach (var comp in _server.GetAllComponents())
            {
                ComponentTreeItemViewModelCUI compTreeItem = 
                    CreateComponent(comp.ID, comp.ParentServerKey, comp.GetParameterAndValueContainer().GetAllConfigurationsParameterAndValues(), start, end);

                // compItem is used below without a null check, so CreateComponent is expected to
                // return this subtype.
                var compItem = compTreeItem as SelectComponentsComponentTreeItemViewModelCUI;

                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI multiFeedersCompTreeItem =
                    compItem as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;

                
     
                SelectComponentsComponentTreeItemViewModelCUI compToUse = null;
                oldAllComponents.TryGetValue(compItem.GetComponentCompositeKey(), out compToUse);
                // The old values win only when an item with the same key existed; the tooltip also
                // keeps the new item's value when the old tooltip is null.
                compItem.IsEnabled = compToUse != null ? compToUse.IsEnabled : compItem.IsEnabled;
                compItem.ComponentToolTip = compToUse?.ComponentToolTip ?? compItem.ComponentToolTip;



                // For multi-feeder components each feeder leaf gets its own restore, map entry and
                // registration under its own key, and its IsSelected is restored from the data
                // source's current selection.
                if (multiFeedersCompTreeItem != null)
                {
                    foreach (var feederLeaf in multiFeedersCompTreeItem.GetAllFeedersLeaves())
                    {
                        oldAllComponents.TryGetValue(feederLeaf.GetComponentCompositeKey(), out compToUse);
                        feederLeaf.IsEnabled = compToUse != null ? compToUse.IsEnabled : feederLeaf.IsEnabled;
                        feederLeaf.ComponentToolTip = compToUse?.ComponentToolTip ?? feederLeaf.ComponentToolTip;
                        _allComponents[feederLeaf.GetComponentCompositeKey()] = feederLeaf;

                        //we need to to force first check of server selection again as it takes it's selection state from this 
                        _selectedComponentsDataSource.TestAndAddComponentSelection(feederLeaf, SelectComponentsSourceType.ServerTreeItem);

                        // Built only to probe the selection with Contains, which uses
                        // SelectedComponent's equality, so whether this matches depends on which
                        // fields that equality compares; display name and add/remove flag are left
                        // null here.
                        SelectedComponent potentialSelCompByStart = new SelectedComponent(feederLeaf.ParentServerKey, feederLeaf.RootServerKey,
                                feederLeaf.ComponentKey, null, feederLeaf.FeederID, feederLeaf.UnitType,null);


                        if (_selectedComponentsDataSource.GetSelectedComponents().Contains(potentialSelCompByStart))
                        {
                            feederLeaf.IsSelected = true;
                        }
                    }
                }
                else
                {
                    _allComponents[compItem.GetComponentCompositeKey()] = compItem;
                    //we need to to force first check of server selection again as it takes it's selection state from this 
                    _selectedComponentsDataSource.TestAndAddComponentSelection(compItem, SelectComponentsSourceType.ServerTreeItem);

                }
       
                // The component item itself, not each feeder leaf, is attached to the server node.
                AddComponentToServerInSimpleHierarchyMode(compTreeItem);
            }



            //Handles case when we switch from other selection tab, or create wizard again and selected comps ods has state of selection
            foreach (var compKey in _selectedComponentsDataSource.GetSelectedComponents())
            {
                // This runs only after every item is in the map, so each selected key belonging to
                // this server marks its item; keys from other servers find no entry and change
                // nothing.
                MarkComonentAsSelected(compKey.ComponentCompositeKey);
            }


            // Raised after the rebuild so bindings re-read the server checkbox and the simple-mode
            // visibility from the new items.
            RaisePropertyChanged("IsServerSelected");
            RaisePropertyChanged("IsInSimpleHierarchyToVisibility");
        }



        /// <summary>
        /// Follows the same restore-and-register steps as the simple mode, but places components
        /// under tag nodes. It does not check feeder leaves against the current selection, does not
        /// run the final MarkComonentAsSelected pass, and does not raise IsServerSelected.
        /// </summary>
        protected override void CreateTreeInTagHierarchyMode(PQZDateTime start, PQZDateTime end)
        {
            _serverVisualState = ServerTreeViewItemVisualStateCUI.TagHierarchy;

            ClearCachedItems();

            this.AddRemoteServersToTree();

            var oldAllComponents = new Dictionary<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI>(_allComponents);
            if (_allComponents.Count > 0)
            {
                _allComponents.Clear();
            }
            foreach (var comp in _server.GetAllComponents())
            {
                // Items are built from the component object here, where the simple mode passes its
                // ID, server key and configuration values to CreateComponent.
                ComponentTreeItemViewModelCUI compTreeItem = CreateComponentTreeItemViewModel(comp, start, end);

                var compItem = compTreeItem as SelectComponentsComponentTreeItemViewModelCUI;

                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI multiFeedersCompTreeItem =
                    compItem as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;


                SelectComponentsComponentTreeItemViewModelCUI compToUse = null;
                oldAllComponents.TryGetValue(compItem.GetComponentCompositeKey(), out compToUse);
                compItem.IsEnabled = compToUse != null ? compToUse.IsEnabled : compItem.IsEnabled;
                compItem.ComponentToolTip = compToUse?.ComponentToolTip ?? compItem.ComponentToolTip;

                if (multiFeedersCompTreeItem != null)
                {
                    foreach (var feederLeaf in multiFeedersCompTreeItem.GetAllFeedersLeaves())
                    {
                        oldAllComponents.TryGetValue(feederLeaf.GetComponentCompositeKey(), out compToUse);
                        feederLeaf.IsEnabled = compToUse != null ? compToUse.IsEnabled : feederLeaf.IsEnabled;
                        feederLeaf.ComponentToolTip = compToUse?.ComponentToolTip ?? feederLeaf.ComponentToolTip;
                        _allComponents[feederLeaf.GetComponentCompositeKey()] = feederLeaf;

                        //we need to to force first check of server selection again as it takes it's selection state from this 
                        _selectedComponentsDataSource.TestAndAddComponentSelection(feederLeaf, SelectComponentsSourceType.ServerTreeItem);
                    }
                }
                else
                {
                    _allComponents[compItem.GetComponentCompositeKey()] = compItem;
                    //we need to to force first check of server selection again as it takes it's selection state from this 
                    _selectedComponentsDataSource.TestAndAddComponentSelection(compItem, SelectComponentsSourceType.ServerTreeItem);
                }




                //we need to to force first check of server selection again as it takes it's selection state from this 
                _selectedComponentsDataSource.TestAndAddComponentSelection(compItem, SelectComponentsSourceType.ServerTreeItem);



                // Returns the tag node the component was placed under, or null; a non-null tag is
                // registered so its selection can be synced with the data source.
                TagTreeItemViewModelCUI treeResultHolder = AddComponentToServerInTagHierarchyMode(compTreeItem);
                if (treeResultHolder != null)
                {
                    SelectComponentsTagTreeItemViewModelCUI vmToUpdate =
                        treeResultHolder as SelectComponentsTagTreeItemViewModelCUI;

                    _selectedComponentsDataSource.TestAndAddTagSelection(vmToUpdate, SelectComponentsSourceType.ServerTreeItem);
                }
            }

            RaisePropertyChanged("IsInSimpleHierarchyToVisibility");
        }
        #endregion protected

        #region public
        /// <summary>
        /// Linear scan comparing keys with ==; setting IsSelected goes through the item's property,
        /// so a single-feeder item also reports the change back to the data source. Does nothing
        /// when the map is null or empty.
        /// </summary>
        public void MarkComonentAsSelected(ComponentMeasurementPoint compCompositeKey)
        {
            if (_allComponents != null && _allComponents.Count > 0)
            {
                foreach (KeyValuePair<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI> pair in _allComponents)
                {
                    if (pair.Key == compCompositeKey)
                    {
                        pair.Value.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the dictionary's key equality for ComponentMeasurementPoint.
        /// </summary>
        public bool IsComponentExists(ComponentMeasurementPoint compCompositeKey)
        {
            return _allComponents.ContainsKey(compCompositeKey);
        }

        /// <summary>
        /// The setter replaces the map wholesale; the next rebuild copies and clears whatever map
        /// is set, and a null map would make that copy constructor throw ArgumentNullException.
        /// </summary>
        public Dictionary<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI> AllComponents
        {
            get => _allComponents;
            set => _allComponents = value;
        }
        #endregion public

        #region properties
        /// <summary>
        /// if any enabled component of this server is not selected then this server node is "not selected"
        /// </summary>
        public bool IsServerSelected
        {
            // True only in simple mode with a non-empty map in which no enabled, unselected item
            // has a ComponentKey matching a direct child. Example: A (enabled, selected) and B
            // (disabled, unselected) gives true; enable B and it gives false. Any exception yields
            // false.
            get
            {
                try
                {
                    if (_serverVisualState == ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy)
                    {
                        if (_allComponents != null && _allComponents.Count > 0)
                        {
                            foreach (KeyValuePair<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI> keyValues in _allComponents)
                            {
                                SelectComponentsComponentTreeItemViewModelCUI compVM = keyValues.Value;
                                // Null when the item or Children is null; only an explicit true
                                // counts as present, so such items never make the server
                                // unselected.
                                bool? compExistsInServer = compVM != null ? Children?.Any(x =>
                                {
                                    SelectComponentsComponentTreeItemViewModelCUI compVMFromTree = x as SelectComponentsComponentTreeItemViewModelCUI;
                                    if (compVMFromTree != null && compVM != null && compVMFromTree.ComponentKey == compVM.ComponentKey)
                                    {
                                        return true;
                                    }

                                    return false;
                                }) : null;

                                if (compExistsInServer == true && compVM != null && compVM.IsEnabled && !compVM.IsSelected)
                                {
                                    return false;
                                }

                            }

                            return true;
                        }
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }

            // Applies the value to every enabled mapped item that matches a direct child, in
            // either visual mode; disabled items keep their state. An exception is swallowed and
            // skips the change notification.
            set
            {
                try
                {
                    if (_allComponents != null && _allComponents.Count > 0)
                    {
                        foreach (KeyValuePair<ComponentMeasurementPoint, SelectComponentsComponentTreeItemViewModelCUI> keyValues in _allComponents)
                        {
                            SelectComponentsComponentTreeItemViewModelCUI compVM = keyValues.Value;
                            bool? compExistsInServer =
                                Children?.Any(x =>
                                    {
                                        SelectComponentsComponentTreeItemViewModelCUI compVMFromTree =
                                            x as SelectComponentsComponentTreeItemViewModelCUI;
                                        if (compVMFromTree != null && compVM != null &&
                                            compVMFromTree.ComponentKey == compVM.ComponentKey)
                                        {
                                            return true;
                                        }

                                        return false;
                                    });
                            if (compExistsInServer == true && compVM != null && compVM.IsEnabled)
                            {
                                compVM.IsSelected = value;
                            }
                        }

                    }
                    RaisePropertyChanged("IsServerSelected");
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Lets the server checkbox be shown only in simple mode, the only mode in which
        /// IsServerSelected can be true.
        /// </summary>
        public Visibility IsInSimpleHierarchyToVisibility
        {
            get
            {
                if (_serverVisualState == ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        #endregion properties

        #region event handlers
        /// <summary>
        /// The server checkbox is refreshed for every event, including its own, before echoes are
        /// filtered. Entries with no add/remove flag, or keys not on this server, are ignored. The
        /// item is updated without re-raising its component event, so the data source is not
        /// notified again. If its parent tag is selected, the item is then re-selected and
        /// disabled, so a selected tag overrides an incoming unselect.
        /// </summary>
        private void SelectUnselectComponentsHandler(object sender, ComponentsSelectionChangedEventArgs args)
        {
            RaisePropertyChanged("IsServerSelected");

            if (args.SourceType == SelectComponentsSourceType.ServerTreeItem)
            {
                return;
            }

            foreach (SelectedComponent selectedComponent in args.CompsIDsWithValues)
            {
                if (_allComponents.ContainsKey(selectedComponent.ComponentCompositeKey))
                {
                    if (selectedComponent.DoAddComponentOrRemove.HasValue)
                    {
                        SelectComponentsComponentTreeItemViewModelCUI singleComponentVM =
                            _allComponents[selectedComponent.ComponentCompositeKey];

                        singleComponentVM.SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(
                            selectedComponent.DoAddComponentOrRemove.Value);

                        SelectComponentsTagTreeItemViewModelCUI pareTag = singleComponentVM.Parent as SelectComponentsTagTreeItemViewModelCUI;
                        if (pareTag != null && pareTag.IsSelected)
                        {
                            singleComponentVM.SetIsSelectedWithoutRaiseTagIsCheckedChangedEventAndDisableIt(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null, missing or empty tag lists are ignored before the echo check.
        /// </summary>
        private void SelectUnselectTagsHandler(object sender, TagsSelectionChangedEventArgs args)
        {
            if (args == null || args.TagsIDsWithValues == null || args.TagsIDsWithValues.Count() == 0)
            {
                return;
            }

            if (args.SourceType == SelectComponentsSourceType.ServerTreeItem)
            {
                return;
            }
            foreach (SelectedTag selectedTag in args.TagsIDsWithValues)
            {
                // Walks the tag path from this server node. A step with no matching child tag is
                // skipped and the walk stays on the last node reached. Example: path
                // [Region=North, Site=A] with only North present ends on North, and the target is
                // searched under North.
                TreeItemViewModelCUI parentComp = this;
                foreach (var paramVal in selectedTag.TagHierarchy)
                {
                    TreeItemViewModelCUI tttt = FindChildTagFromGivenParam(parentComp, paramVal);
                    if (tttt != null)
                    {
                        parentComp = tttt;
                    }
                }

                // The target tag is searched below the tag node reached, or directly under the
                // server when no tag node was reached.
                if (parentComp is SelectComponentsTagTreeItemViewModelCUI || parentComp == this)
                {
                    SelectComponentsTagTreeItemViewModelCUI singleTagComp =
                        FindChildTagFromGivenParam(parentComp, selectedTag.TagParameterAndValue) as SelectComponentsTagTreeItemViewModelCUI;

                    if (singleTagComp != null)
                    {
                        if (selectedTag.DoAddTagOrRemove.HasValue)
                        {
                            // Set through the public property, so the tag also cascades to its
                            // children and re-reports itself to the data source with source
                            // ComponentTreeItem.
                            singleTagComp.IsSelected = selectedTag.DoAddTagOrRemove.Value;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Searches only direct children, compares with ConfigurationParameterAndValue.Equals, and
        /// returns the last matching tag, or null when none matches.
        /// </summary>
        private TreeItemViewModelCUI FindChildTagFromGivenParam(TreeItemViewModelCUI parent, ConfigurationParameterAndValue paramOfChild)
        {
            TreeItemViewModelCUI forReturn = null;
            foreach (TreeItemViewModelCUI treeItem in parent.Children)
            {
                SelectComponentsTagTreeItemViewModelCUI tagTree = treeItem as SelectComponentsTagTreeItemViewModelCUI;
                if (tagTree != null)
                {
                    if (tagTree.TagAndValue.Equals(paramOfChild))
                    {
                        forReturn = tagTree;
                    }
                }
            }
            return forReturn;
        }
        #endregion event handlers
    }
}
