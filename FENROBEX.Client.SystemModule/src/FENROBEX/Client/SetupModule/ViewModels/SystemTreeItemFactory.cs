/*
 * Builds the system-module view models for servers, components and tags in a component tree, and
 * returns them as the shared base types that callers reach through ITreeItemFactory. The services
 * come in through the constructor and are kept for the factory's lifetime. Each create call hands
 * the data service to the new item, and server and tag items also get this factory itself.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.SystemModule.ViewModels.TreeItems;
using FENROBEX.Data.Configurations;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SetupModule.ViewModels
{
    public class SystemTreeItemFactory : ITreeItemFactory
    {

        readonly IEventAggregator _eventAggregator;
        readonly ILoggerFacade _logger;
        readonly IDataService _dataService;
        readonly IDialogController _dialogController;

        public SystemTreeItemFactory(IEventAggregator eventAggregator, ILoggerFacade logger, IDataService dataService, IDialogController dialogController)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _dataService = dataService;
            _dialogController = dialogController;
        }

        public ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, ConnectionState connectionState, bool supportRemoteServersHierarchy, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
        {
            // The optional keys are passed parent first, then root, which is the reverse of this
            // method's parameter order; a null in either is passed on unchanged.
            return new SystemServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServersHierarchy, _dataService, this, parentServerKey, rootServerKey);
        }

        public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // Component items get the data service and tree but, unlike server and tag items, no
            // reference back to this factory.
            return new SystemComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataService, treeView);
        }

        public TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tvm)
        {
            return new SystemTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tvm);
        }

    }
}
