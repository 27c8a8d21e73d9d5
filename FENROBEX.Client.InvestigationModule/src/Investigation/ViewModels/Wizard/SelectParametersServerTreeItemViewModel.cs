/*
 * A server node for the parameter-selection wizard that lists only the components present in the
 * shared SelectedComponentsDataSource. It can build its tree in simple hierarchy mode or in tag
 * hierarchy mode. On the first build of either mode it creates component nodes and caches them in
 * _allSelectedComponents, keyed by component key. Later rebuilds, for example after a mode switch,
 * re-add those same instances. Per-node state such as IsSelected therefore survives a change of
 * hierarchy mode.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Investigation.Controllers;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    class SelectParametersServerTreeItemViewModel : ServerTreeItemViewModel
    {
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// The shared selection filter. A component is shown only if this reports it as selected
        /// under the server's root URL.
        /// </summary>
        private readonly SelectedComponentsDataSource _selectedComponentsDataSource;


        /// <summary>
        /// This holds the cache of built component nodes. An empty dictionary means nothing has
        /// been built yet. If none of the server's components are in the selection, it stays empty
        /// and every rebuild scans the server again.
        /// </summary>
        Dictionary<Guid, SelectParametersComponentTreeItemViewModel> _allSelectedComponents;

        public SelectParametersServerTreeItemViewModel(TreeViewModel             treeView,
                                             ServerCompositeKey        serverKey,
                                             ConfigurationParameterAndValueContainer     configurationParameterAndValueContainer,
                                             ConnectionState           connectionState,
                                             bool                      supportRemoteServerHierarchy,
                                             IInvestigationDialogController investigationDialogController,
                                             IDataService                    dataservice,
                                             IEventAggregator                eventAgrigator,
                                             ITreeItemFactory          treeItemFactory,
                                             SelectedComponentsDataSource selectedComponentsDataSource,
                                             ServerCompositeKey?       rootServerKey     = null,
                                             ServerCompositeKey?       parentServerKey   = null)
            : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServerHierarchy,
                   dataservice, treeItemFactory, rootServerKey, parentServerKey)
        {
            _eventAggregator = eventAgrigator;
            _investigationDialogController = investigationDialogController;
            _selectedComponentsDataSource = selectedComponentsDataSource;

            // Tree updates are turned off for this wizard node. The effect of the flag is defined
            // in the base class.
            IsTreeUpdateEnabled = false;

            _allSelectedComponents = new Dictionary<Guid, SelectParametersComponentTreeItemViewModel>();
        }

        protected override void CreateSimpleTreeHierarchy(HashSet<Guid> filteredComponents = null)
        {
            // The mode is recorded before rebuilding, so the base class knows which layout the
            // children belong to.
            _serverVisualState = ServerTreeViewItemVisualState.SimpleHierarchyMode;

            // The base caches are cleared before the children are re-added. Calling this method
            // again therefore rebuilds the tree rather than appending to it.
            ClearCachedItems();

            AddRemoteServersToTree();

            // This is the first build. Scan every component of the server and keep only the
            // selected ones.
            if (this._allSelectedComponents.Count == 0)
            {
                foreach (var component in _dataService.GetServer(ServerKey).GetAllComponents())
                {
                    if (_selectedComponentsDataSource.IsComponentInSelection(ServerKey.RootURL, component.ID))
                    {
                        // The as-cast requires the created node to be a
                        // SelectParametersComponentTreeItemViewModel. Otherwise item is null and
                        // the next line throws.
                        var item = CreateComponent(component.ID, component.ParentServerKey,
                                                   component.GetParameterAndValueContainer().GetAllConfigurationsParameterAndValues()) as SelectParametersComponentTreeItemViewModel;
                        // The indexer is used, so a repeated component key replaces the earlier
                        // entry instead of throwing.
                        _allSelectedComponents[item.ComponentKey] = item;
                        AddComponentToServerInSimpleHierarchyMode(item);
                    }
                }
            }
            else
            {
                // Later builds reuse the cached nodes in dictionary order without querying the
                // data service.
                foreach (var item in _allSelectedComponents.Values)
                    AddComponentToServerInSimpleHierarchyMode(item);
            }
        }

        protected override void CreateTreeInTagHierarchyMode()
        {
            _serverVisualState = ServerTreeViewItemVisualState.TagHierarchyMode;

            ClearCachedItems();

            AddRemoteServersToTree();

            if (this._allSelectedComponents.Count == 0)
            {
                foreach (var component in _dataService.GetServer(ServerKey).GetAllComponents())
                {
                    if (_selectedComponentsDataSource.IsComponentInSelection(ServerKey.RootURL, component.ID))
                    {
                        // Tag mode builds each node from the component object through this
                        // overload. Simple mode passes the id, parent key and configurations
                        // explicitly.
                        var item = CreateComponentTreeItemViewModel(component) as SelectParametersComponentTreeItemViewModel;
                        _allSelectedComponents[item.ComponentKey] = item;
                        AddComponentToServerInTagHierarchyMode(item);
                    }
                }
            }
            else
            {
                // The same cached instances are reused here as in simple mode. A node built by one
                // mode is shown by the other.
                foreach (var item in _allSelectedComponents.Values)
                    AddComponentToServerInTagHierarchyMode(item);
            }
        }
    }
}
