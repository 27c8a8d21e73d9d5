/*
 * Server node for the template-selection tree that lists only the components
 * SelectedComponentsDataSource reports as selected under this server's root URL. Both hierarchy
 * modes clear cached items and add remote servers before they add components. The first build in
 * either mode creates the component nodes and stores them in _allSelectedComponents by component
 * key. Later builds, in either mode, re-add those same node objects, so per-node state such as
 * SelectedFeeders carries over between rebuilds.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;


namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// View model for viewing/modifying the hierarchical information of the server + client hosted at the corresponding host.
    /// </summary>
    class SelectTemplatesServerTreeItemViewModel : ServerTreeItemViewModel
    {
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly IEventAggregator _eventAggregator;
        private readonly SelectedComponentsDataSource _selectedComponentsDataSource;
        /// <summary>
        /// Filled by whichever hierarchy mode builds first, and shared by both modes. Once it is
        /// filled, the server's components are not read again from the data service.
        /// </summary>
        private Dictionary<Guid, SelectTemplatesComponentTreeItemViewModel> _allSelectedComponents;


        public SelectTemplatesServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState, bool supportRemoteServerHierarchy, IInvestigationDialogController investigationDialogController, IDataService dataservice,
            IEventAggregator eventAgrigator, ITreeItemFactory treeItemFactory, SelectedComponentsDataSource selectedComponentsDataSource, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
            : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServerHierarchy, dataservice, treeItemFactory, rootServerKey, parentServerKey)
        {
            _eventAggregator = eventAgrigator;
            _investigationDialogController = investigationDialogController;
            _selectedComponentsDataSource = selectedComponentsDataSource;
            IsTreeUpdateEnabled = false;
            _allSelectedComponents = new Dictionary<Guid, SelectTemplatesComponentTreeItemViewModel>();
        }

       /// <summary>
       /// Simple mode: the server is drawn in Details state, with remote servers added before the
       /// selected components.
       /// </summary>
       protected override void CreateSimpleTreeHierarchy(HashSet<Guid> filteredComponents = null)
        {
            _serverVisualState = ServerTreeViewItemVisualState.Details;

            ClearCachedItems();
            AddRemoteServersToTree();

            // An empty cache means this is the first build, so components are created from the
            // data service.
            if (_allSelectedComponents.Count == 0)
            {

                foreach (Component component in _dataService.GetServer(ServerKey).GetAllComponents())
                {
                    if (_selectedComponentsDataSource.IsComponentInSelection(ServerKey.RootURL, component.ID))
                    {
                        ComponentTreeItemViewModel itvm = CreateComponent(component.ID, component.ParentServerKey,
                            component.GetParameterAndValueContainer().GetAllConfigurationsParameterAndValues());

                        SelectTemplatesComponentTreeItemViewModel stici = itvm as SelectTemplatesComponentTreeItemViewModel;
                        // The cast result is used without a null check, so component creation here
                        // must yield a SelectTemplatesComponentTreeItemViewModel.
                        _allSelectedComponents[stici.ComponentKey] = stici;

                        AddComponentToServerInSimpleHierarchyMode(itvm);
                    }
                }
            }
            else
            {
                // Reuses the cached nodes, including any built earlier in tag mode.
                foreach (SelectTemplatesComponentTreeItemViewModel compVm in _allSelectedComponents.Values)
                {
                    AddComponentToServerInSimpleHierarchyMode(compVm);
                }
            }
        }

        /// <summary>
        /// Tag mode: the server is drawn Minimized, and components are placed through the tag
        /// hierarchy instead of directly under the server.
        /// </summary>
        protected override void CreateTreeInTagHierarchyMode()
        {
            _serverVisualState = ServerTreeViewItemVisualState.Minimized;

            ClearCachedItems();

            AddRemoteServersToTree();

            if (_allSelectedComponents.Count == 0)
            {

                foreach (Component component in _dataService.GetServer(ServerKey).GetAllComponents())
                {
                    if (_selectedComponentsDataSource.IsComponentInSelection(ServerKey.RootURL, component.ID))
                    {
                        // Tag mode creates nodes through CreateComponentTreeItemViewModel with the
                        // whole component, rather than CreateComponent with its ID, parent key and
                        // configurations.
                        ComponentTreeItemViewModel itvm = CreateComponentTreeItemViewModel(component);

                        SelectTemplatesComponentTreeItemViewModel stici = itvm as SelectTemplatesComponentTreeItemViewModel;
                        _allSelectedComponents[stici.ComponentKey] = stici;

                        AddComponentToServerInTagHierarchyMode(itvm);
                    }
                }
            }
            else
            {
                // Reuses the cached nodes, including any built earlier in simple mode.
                foreach (SelectTemplatesComponentTreeItemViewModel compVm in _allSelectedComponents.Values)
                {
                    AddComponentToServerInTagHierarchyMode(compVm);
                }
            }
        }
    }
}
