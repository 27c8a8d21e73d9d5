/*
 * Provides a server node for the component selection tree. It builds its component items once,
 * caches them in a dictionary keyed by component ID, and reuses those same items each time the
 * tree is redrawn in simple or tag hierarchy mode, so their selection survives a redraw. Each new
 * item is handed to the shared SelectedComponentsDataSource. The node also listens to that
 * source's ComponentsSelectionChanged event, both to mirror selection changes made elsewhere and
 * to re-apply the component limit. Once the selected count reaches the limit, the unselected
 * component items are disabled; below the limit they are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Investigation.Enums;
using System.Windows.Controls;


namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    class SelectComponentsServerTreeItemViewModel : ServerTreeItemViewModel
    {
        #region Fields

        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly IEventAggregator _eventAggregator;
        private readonly SelectedComponentsDataSource _selectedComponentsDataSource;
        private readonly ISecurityService _securityService;
        private int _numberOfAllowedComponentsInSingleInvestigation;

        /// <summary>
        /// Filled only on the first build, in whichever mode it happens; IsComponentExists and the
        /// enable pass look only at this dictionary.
        /// </summary>
        private Dictionary<Guid, SelectComponentsComponentTreeItemViewModel> _allComponents;

        #endregion // Fields

        public SelectComponentsServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState, bool supportRemoteServerHierarchy,
            IInvestigationDialogController investigationDialogController, IDataService dataservice, IEventAggregator eventAgrigator,
            ITreeItemFactory treeItemFactory, SelectedComponentsDataSource selectedComponentsDataSource,
            ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null) 
            : base(treeView, serverKey, configurationParameterAndValueContainer,
            connectionState, supportRemoteServerHierarchy, dataservice, treeItemFactory,
            rootServerKey, parentServerKey)
        {
            _eventAggregator = eventAgrigator;
            _investigationDialogController = investigationDialogController;
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
            _numberOfAllowedComponentsInSingleInvestigation = _securityService.GetMaxNumOfAllowedComponentsInInvestigation();
            _selectedComponentsDataSource = selectedComponentsDataSource;
            // Every server node subscribes to the one shared data source, so each change raised
            // there reaches all of them.
            _selectedComponentsDataSource.ComponentsSelectionChanged += SelectUnselectComponentsHandler;

            IsTreeUpdateEnabled = false;

            //for saving selected components state & components without reloading from remote server
            _allComponents = new Dictionary<Guid, SelectComponentsComponentTreeItemViewModel>();
        }

        protected override void CreateSimpleTreeHierarchy(HashSet<Guid> filteredComponents = null)
        {
            // The visual state is set and cached items are cleared before rebuilding, and remote
            // servers are added ahead of the components.
            _serverVisualState = ServerTreeViewItemVisualState.SimpleHierarchy;
            ClearCachedItems();
            AddRemoteServersToTree();

            // An empty cache means this is the first build. Components are then read from the data
            // service, cached, handed to the shared selection as coming from the server tree, and
            // added. Later builds reuse the cached items without reading the data service.
            if (_allComponents.Count == 0)
            {
                foreach (var component in _dataService.GetServer(ServerKey).GetAllComponents())
                {
                    var vm = (SelectComponentsComponentTreeItemViewModel)CreateComponent(component.ID, component.ParentServerKey, component.GetParameterAndValueContainer().GetAllConfigurationsParameterAndValues());
                    _allComponents[vm.ComponentKey] = vm;
                    _selectedComponentsDataSource.TestAndAddComponentSelection(vm, SelectComponentsSourceType.ServerTreeItem);
                    AddComponentToServerInSimpleHierarchyMode(vm);
                }
            }
            else
            {
                foreach (SelectComponentsComponentTreeItemViewModel comp in _allComponents.Values)
                {
                    AddComponentToServerInSimpleHierarchyMode(comp);
                }
            }
        }

        protected override void CreateTreeInTagHierarchyMode()
        {
            _serverVisualState = ServerTreeViewItemVisualState.TagHierarchy;
            ClearCachedItems();
            AddRemoteServersToTree();
            // As in simple mode, the data service is read only while the cache is empty.
            if (_allComponents.Count == 0)
            {
                foreach (var component in _dataService.GetServer(ServerKey).GetAllComponents())
                {
                    var vm = (SelectComponentsComponentTreeItemViewModel)CreateComponentTreeItemViewModel(component);
                    _allComponents[vm.ComponentKey] = vm;
                    _selectedComponentsDataSource.TestAndAddComponentSelection(vm, SelectComponentsSourceType.ServerTreeItem);

                    AddComponentToServerInTagHierarchyMode(vm);
                }
            }
            else
            {
                foreach (SelectComponentsComponentTreeItemViewModel comp in _allComponents.Values)
                {
                    AddComponentToServerInTagHierarchyMode(comp);
                }

                // On a rebuild from the cache, each tag in the hierarchy map whose components are
                // all selected is marked selected, so the tag checkboxes match the reused
                // component items. Any error here is logged and the rebuilt tree is kept.
                try
                {
                    if (_tagValuesHierarchyMap != null && _tagValuesHierarchyMap.Count > 0)
                        foreach (var pair in _tagValuesHierarchyMap)
                        {
                            SelectComponentsTagTreeItemViewModel tagvm = pair.Value as SelectComponentsTagTreeItemViewModel;
                            if (CheckIfAllTagComponentsAreSelected(tagvm))
                            {
                                tagvm.IsSelected = true;
                            }
                        }
                }
                catch(Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        /// <summary>
        /// Decides recursively whether a tag counts as fully selected; a tag with no children never
        /// does. If every child is a tag, each fully selected child is first marked selected, and
        /// the tag is fully selected only if all its child tags are then selected. Otherwise every
        /// child must be a selected component. For example, two selected component children give
        /// true, while a tag child next to a component child gives false.
        /// </summary>
        bool CheckIfAllTagComponentsAreSelected(SelectComponentsTagTreeItemViewModel tagVM)
        {
            var children = tagVM.Children;
            if (children == null || children.Count == 0)
                return false;

            if (children.All(x => x is SelectComponentsTagTreeItemViewModel))
            {
                foreach (var vm in children)
                {
                    var innerTagVM = vm as SelectComponentsTagTreeItemViewModel;
                    if (CheckIfAllTagComponentsAreSelected(innerTagVM))
                    {
                        innerTagVM.IsSelected = true;
                    }
                }
                if(children.All(x => x is SelectComponentsTagTreeItemViewModel && (x as SelectComponentsTagTreeItemViewModel).IsSelected))
                    return true;
                return false;
            }
            if (children.All(x => x is SelectComponentsComponentTreeItemViewModel && (x as SelectComponentsComponentTreeItemViewModel).IsSelected))
                return true;
            return false;

        }

        private void SelectUnselectComponentsHandler(object sender, ComponentsSelectionChangedEventArgs args)
        {
            // Changes raised by the server tree are already on the items. Changes from other
            // sources are copied onto the cached items, where Item2 is the component ID and Item3
            // the new selection state; IDs this server does not hold are skipped.
            if (args.SourceType != SelectComponentsSourceType.ServerTreeItem)
            {
                foreach (var el in args.CompsIDsWithValues)
                {
                    if (_allComponents.ContainsKey(el.Item2))
                    {
                        _allComponents[el.Item2].SetIsSelectedWithoutRaiseComponentIsCheckedChangedEvent(el.Item3);
                    }
                }                
            }

            // The limit is re-applied after every change, whatever its source.
            EnableDisableComponentsSelection();
        }

        private void EnableDisableComponentsSelection(bool isEnabled)
        {
            // Only unselected items are touched, so selected items keep whatever enabled state
            // they already have.
            foreach (SelectComponentsComponentTreeItemViewModel item in _allComponents.Values)
            {
                if (!item.IsSelected)
                {
                    item.IsEnabled = isEnabled;
                }
            }
        }

        public void EnableDisableComponentsSelection()
        {
            // With a limit of 10, ten selected components disable all the unselected ones, while
            // nine selected enable them all.
            if (_selectedComponentsDataSource.Count >= _numberOfAllowedComponentsInSingleInvestigation)
            {
                EnableDisableComponentsSelection(false);
            }
            else
            {
                EnableDisableComponentsSelection(true);
            }
        }

        public bool IsComponentExists(Guid compID)
        {
            // Looks only at the cache, so before this node's first build it returns false for
            // every ID.
            return _allComponents.ContainsKey(compID);
        }
    }
}
