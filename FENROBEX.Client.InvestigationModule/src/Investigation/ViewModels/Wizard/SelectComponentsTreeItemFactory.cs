/*
 * Creates the selection-aware server, component and tag items for the component selection tree.
 * Every item created through it works on the same SelectedComponentsDataSource, dialog controller
 * and data service. It passes itself as the item factory to the server and tag items it creates.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Data.Configurations;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// Creates the tree items used by the component selection page
    /// </summary>
    public class SelectComponentsTreeItemFactory : ITreeItemFactory
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IDataService _dataService;
        private readonly IInvestigationDialogController _investigationDialogController;
        /// <summary>
        /// The selection shared with the page; every item this factory creates receives this same
        /// instance.
        /// </summary>
        private readonly SelectedComponentsDataSource _selectedComponentsDataSource;

        /// <summary>
        /// All dependencies are stored as given and kept for the factory's whole life.
        /// </summary>
        public SelectComponentsTreeItemFactory(IEventAggregator eventAggregator, ILoggerFacade logger, IDataService dataService
            , IInvestigationDialogController investigationDialogController, SelectedComponentsDataSource selectedComponentsataSource)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _dataService = dataService;
            _investigationDialogController = investigationDialogController;
            _selectedComponentsDataSource = selectedComponentsataSource;
        }

        /// <summary>
        /// Create a new instance of ServerTreeItem
        /// </summary>
        public virtual ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
        {
            // Passing this as the factory means the server node is handed this same factory, and
            // the shared selection lets the node mirror selection changes and enforce the
            // component limit.
            return new SelectComponentsServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServersHierarchy,
                _investigationDialogController, _dataService, _eventAggregator, this, _selectedComponentsDataSource, rootServerKey, parentServerKey);
        }

        /// <summary>
        /// Create a new instance of ComponentTreeItem
        /// </summary>
        public virtual ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid guid,
            ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // Each component item receives the same SelectedComponentsDataSource that the page
            // reads in IsValid and SaveData.
            return new SelectComponentsComponentTreeItemViewModel(guid, parentServerKey, rootServerKey,
                configurations, _dataService, _investigationDialogController, _eventAggregator, _selectedComponentsDataSource);
        }

        /// <summary>
        /// Create a new instance of TagTreeItem
        /// </summary>
        public virtual TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tvm)
        {
            // Tag items also receive this factory and the tree view model, alongside the data
            // service.
            return new SelectComponentsTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tvm);
        }

    }
}
