/*
 * Creates the overview module's tree items for component, server and tag nodes, handing each one
 * the services and settings stored at construction. All component items from one factory share the
 * same element type and placeholder id, so they show the same kind of overview. Server and tag
 * items also receive the factory itself as a constructor argument.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.OverviewModule.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public class OverviewFactory : ITreeItemFactory
    {

        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IDataService _dataService;
        private readonly ISetupDialogController _setupDialogController;
        private readonly IRealTimeDataService _rtService;
        private readonly IOverviewController _overviewController;
        private readonly IConfigurationService _confService;
        /// <summary>
        /// Fixed per factory and passed to each component item, where it selects which positions
        /// and menu entries apply.
        /// </summary>
        private readonly OverviewElementType _elementType;
        private readonly Guid _placeHolderID;

        public OverviewFactory(IEventAggregator eventAggregator,
                               ILoggerFacade logger,
                               IDataService dataService,
                               ISetupDialogController setupDialogController,
                               TreeViewModel treeView,
                               IRealTimeDataService rtService,
                               IOverviewController overviewController,
                               IConfigurationService service,
                               OverviewElementType eType,
                               Guid placeHolderID)
        {
            this._eventAggregator = eventAggregator;
            this._logger = logger;
            this._dataService = dataService;
            this._setupDialogController = setupDialogController;
            this._overviewController = overviewController;
            this._confService = service;
            this._rtService = rtService;
            this._elementType = eType;
            this._placeHolderID = placeHolderID;
        }

        /// <summary>
        /// The tree view comes from each call, not from the factory, and the new item's constructor
        /// builds its context menu on that tree view's dispatcher.
        /// </summary>
        public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            return new OverviewComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataService, _setupDialogController, _confService, _eventAggregator, _rtService, _overviewController, treeView, _elementType, _placeHolderID);
        }

        /// <summary>
        /// The optional root and parent keys default to null and are forwarded unchanged.
        /// </summary>
        public ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, Infrastructers.Enums.ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey=default(ServerCompositeKey?), ServerCompositeKey? parentServerKey = default(ServerCompositeKey?))
        {
            return new OverviewServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServersHierarchy, _dataService, this, _setupDialogController, _eventAggregator, _overviewController, rootServerKey, parentServerKey);
        }

        public Infrastructers.ViewModels.ComponentsTree.TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel treeView)
        {
            return new OverviewTagTreeItemViewModel(rootServerKey, tagAndValue,  _dataService, this, treeView);
        }
    }
}
