/*
 * Implements ITreeItemFactory for the PQ module. It returns the PQ variants of server, component
 * and tag tree nodes, and gives each the data service and event aggregator stored at construction.
 * The server and tag nodes also receive this factory, so nodes built beneath them go through the
 * same PQ factory.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.PQModule.ViewModels
{
	public class PQTreeItemsFactory : ITreeItemFactory
	{
		IDataService _dataService;
		IEventAggregator _eventAgregator;
		public PQTreeItemsFactory(IDataService dataService, IEventAggregator eventAgregator)
		{
			_dataService = dataService;
			_eventAgregator = eventAgregator;                  
		}


		public ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
			FENROBEX.Client.Infrastructers.Enums.ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
		{
			// The fifth constructor argument is always false, and the caller's
			// supportRemoteServersHierarchy value is not forwarded.
			return new PQServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState, false, _dataService, this, _eventAgregator, rootServerKey, parentServerKey);
		}


		public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid componentID, 
											ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
		{
			// The event aggregator and tree view are passed here, although the component node's
			// constructor shown does not use them.
			return new PQComponentTreeItemViewModel(componentID, parentServerKey, rootServerKey, configurations, _dataService, _eventAgregator, treeView);
		}

		public TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tvm)
        {
			return new PQTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tvm);
        }
    }
}
