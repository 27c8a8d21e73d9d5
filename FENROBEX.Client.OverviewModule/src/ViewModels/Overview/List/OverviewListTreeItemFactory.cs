/*
 * Creates the server, component and tag nodes of the overview list tree through ITreeItemFactory.
 * The event aggregator and data service received at construction are held and passed into the
 * nodes it creates. The factory passes itself into server and tag nodes, so nodes those items
 * create are also overview-list types.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.List
{
    public class OverviewListTreeItemFactory
        : ITreeItemFactory
    {
        #region Variables

        /// <summary>
        /// Passed to each server item so it can subscribe to real-time fault and compliance events.
        /// </summary>
        private Microsoft.Practices.Prism.Events.IEventAggregator _eventAggregator;
        private Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;
        /// <summary>
        /// Shared with every item this factory creates.
        /// </summary>
        private IDataService _dataService;
        #endregion

        #region Construction

        public OverviewListTreeItemFactory(
            Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator,
            Microsoft.Practices.Prism.Logging.ILoggerFacade logger,
            IDataService dataService)
        {
            // init the variables
            _eventAggregator = eventAggregator;
            _logger = logger;
            _dataService = dataService;
        }

        #endregion

        #region ITreeItemFactory Members


        public ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey,
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
        {
            // Remote server hierarchy support is always passed as false, whatever the caller asks
            // for in supportRemoteServersHierarchy.
            return new OverviewListServerTreeItemViewModel(treeView, serverKey,
                configurationParameterAndValueContainer,
                connectionState,
                false,
                _dataService,
                this,
                _eventAggregator,
                rootServerKey,
                parentServerKey);
        }

        public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // Component items get the data service and tree but not this factory or the event
            // aggregator.
            return new OverviewListComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataService, treeView);
        }

        public TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel treeView)
        {
            // The tag item gets this factory so any further items it creates are also
            // overview-list types.
            return new OverviewListTagTreeItem(rootServerKey, tagAndValue, _dataService, this, treeView);
        }

        #endregion
    }
}
