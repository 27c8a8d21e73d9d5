/*
 * Builds the three kinds of component tree items and gives each one the data service that was
 * passed to the factory's constructor.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Configurations;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class DefaultTreeItemFactory : ITreeItemFactory
    {
        private IDataService _dataservice;

        public DefaultTreeItemFactory(IDataService dataservice)
        {
            _dataservice = dataservice;
        }

        public ServerTreeItemViewModel CreateServerTreeItemViewModel(
            TreeViewModel treeView,
            ServerCompositeKey serverKey,
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState,
            bool supportRemoteServersHierarchy,
            ServerCompositeKey? rootServerKey = null,
            ServerCompositeKey? parentServerKey = null)
        {
            // The factory passes itself in so the server item can build its own children through
            // it. The optional root and parent keys default to null.
            return new ServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState, false, _dataservice, this, rootServerKey, parentServerKey);
        }

        public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, System.Collections.Generic.IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // A component item gets only its keys, its configurations and the shared data service.
            return new ComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataservice);
        }

        public TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel treeView)
        {
            // A tag item, like a server item, receives both the factory and the tree view.
            return new TagTreeItemViewModel(rootServerKey, tagAndValue, _dataservice, this, treeView);
        }
    }
}
