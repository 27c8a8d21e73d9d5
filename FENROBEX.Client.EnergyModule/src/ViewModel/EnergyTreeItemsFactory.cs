/*
 * Implements ITreeItemFactory so the shared tree builds energy-specific server, component and tag
 * nodes. It keeps the data service and event aggregator given at construction. It hands these,
 * together with itself as the factory, to each node it creates.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class EnergyTreeItemsFactory : ITreeItemFactory
    {
        IDataService _dataService;
        IEventAggregator _eventAgregator;

        public EnergyTreeItemsFactory(IDataService dataService, IEventAggregator eventAgregator)
        {
            _dataService = dataService;
            _eventAgregator = eventAgregator;
        }

        public ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
        {
            // Passes false for remote hierarchy support whatever the caller's
            // supportRemoteServersHierarchy argument is.
            return new EnergyServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState, false, _dataService, this, _eventAgregator, rootServerKey, parentServerKey);
        }

        public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid componentID, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // The component node parses its feeder map from these configurations inside its
            // constructor.
            return new EnergyComponentTreeItemViewModel(componentID, parentServerKey, rootServerKey, configurations, _dataService, _eventAgregator, treeView);
        }

        public TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tvm)
        {
            return new EnergyTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tvm);
        }
    }
}
