/*
 * Tree item factory that builds the add-exception variants of server, component and tag nodes.
 * Each node gets the data service, dialog controller and event aggregator that were given to the
 * factory. The server node also receives the factory itself and the component ID list fixed at
 * construction. It adds a component to the tree only when that list is non-null and does not
 * contain the component's ID. Every server node made by one factory therefore filters against the
 * same list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class AddExceptionTreeItemFactory : ITreeItemFactory
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IDataService _dataService;
        private readonly ISetupDialogController _setupDialogController;
        /// <summary>
        /// Stored by reference and handed unchanged to every server node this factory creates.
        /// </summary>
        private readonly IEnumerable<Guid> _selectedComponents;

        public AddExceptionTreeItemFactory(
            IEventAggregator eventAggregator,
            ILoggerFacade logger,
            IDataService dataService,
            ISetupDialogController setupDialogController,
            IEnumerable<Guid> selectedComponents)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _dataService = dataService;
            _setupDialogController = setupDialogController;
            _selectedComponents = selectedComponents;
        }
        /// <summary>
        /// Virtual, so a derived factory can return other node types.
        /// </summary>
        public virtual ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
        {
            // The node receives this factory as its ITreeItemFactory, together with the
            // selected-component list that decides which components it shows.
            return new AddExceptionServerTreeItemViewModel(
                treeView,
                serverKey,
                configurationParameterAndValueContainer,
                connectionState,
                supportRemoteServersHierarchy,
                _setupDialogController,
                _dataService,
                _eventAggregator,
                this,
                _selectedComponents,
                rootServerKey,
                parentServerKey);
        }
        public virtual ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // The interface's parentServerKey becomes the node's own server key, followed by the
            // root key; the treeView argument is not passed to this node type.
            return new AddExceptionComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataService, _setupDialogController, _eventAggregator);
        }
        public virtual TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tree)
        {
            return new AddExceptionTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tree);
        }
    }
}
