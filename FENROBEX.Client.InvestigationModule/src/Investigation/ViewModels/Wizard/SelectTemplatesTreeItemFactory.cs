using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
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
    /// Factory for generating treeview items for displaying primary components and their networks/feeders.
    /// </summary>
    public class SelectTemplatesTreeItemFactory : ITreeItemFactory
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IDataService _dataService;
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly SelectedComponentsDataSource _selectedComponentsDataSource;

        /// <summary>
        /// Initializes a new instance of the SelectTemplatesTreeItemFactory class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="logger">The logger instance </param>
        /// <param name="dataService">An instance of the IDataService implementation.</param>
        /// <param name="investigationDialogController">An instance of the IInvestigationDialogController implementation.</param>
        public SelectTemplatesTreeItemFactory(IEventAggregator eventAggregator, ILoggerFacade logger,
                                              IDataService dataService, IInvestigationDialogController investigationDialogController, SelectedComponentsDataSource selectedComponentsataSource)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _dataService = dataService;
            _investigationDialogController = investigationDialogController;
            _selectedComponentsDataSource = selectedComponentsataSource;
        }

        /// <summary>
        /// Used to mock server items to improve testability
        /// </summary>
        public virtual ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
                                                                        ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
        {
            // The factory passes itself in, so components and tags created under this server also
            // come from this factory.
            return new SelectTemplatesServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState,
                                                   supportRemoteServersHierarchy, _investigationDialogController, _dataService, _eventAggregator, this, _selectedComponentsDataSource, rootServerKey, parentServerKey);
        }

        /// <summary>
        /// Used to mock component items to improve testability
        /// </summary>
        public virtual ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid guid, ServerCompositeKey parentServerKey,
                                                                              ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // Every component item this factory creates is of this type, which is what the server
            // item's cast depends on.
            return new SelectTemplatesComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataService, _investigationDialogController, _eventAggregator);
        }

        /// <summary>
        /// Used to mock tag items to improve testability
        /// </summary>
        public virtual TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tvm)
        {
            return new SelectTemplatesTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tvm);
        }
    }
}
