/*
 * Contract for creating the three kinds of tree item view models (server, component and tag), each
 * tied to a TreeViewModel and to server keys.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;


namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public interface ITreeItemFactory
    {
        /// <summary>
        /// Root and parent server keys are optional and default to null, while connectionState and
        /// supportRemoteServersHierarchy must be given.
        /// </summary>
        ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView, 
            ServerCompositeKey serverKey, 
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            ConnectionState connectionState, 
            bool supportRemoteServersHierarchy,
            ServerCompositeKey? rootServerKey = default, 
            ServerCompositeKey? parentServerKey = default);

        /// <summary>
        /// Unlike server items, component items require both the parent and the root server keys.
        /// </summary>
        ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView,
            Guid guid,
            ServerCompositeKey parentServerKey,
            ServerCompositeKey rootServerKey,
            IEnumerable<ConfigurationParameterAndValue> configurations);

        /// <summary>
        /// Tag items take only the root server key.
        /// </summary>
        TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel treeView);
    }
}
