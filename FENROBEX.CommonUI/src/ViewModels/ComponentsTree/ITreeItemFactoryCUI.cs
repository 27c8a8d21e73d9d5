/*
 * Declares a factory for tree view models: server nodes, component nodes and tag nodes, the first
 * two bound to a PQZDateTime start and end.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;
using TelroLor;

namespace FENROBEX.CommonUI.ViewModels.ComponentsTree {
    public interface ITreeItemFactoryCUI {
        ServerTreeItemViewModelCUI CreateServerTreeItemViewModel(
            TreeViewModelCUI treeView,
            ServerCUI server,
            bool supportRemoteServersHierarchy,
            PQZDateTime start, 
            PQZDateTime end,
            ServerCompositeKeyCUI? rootServerKey = null,
            ServerCompositeKeyCUI? parentServerKey = null);

        /// <summary>
        /// Both server keys are required here and come parent first, the reverse of the optional
        /// root-then-parent pair in the server method.
        /// </summary>
        ComponentTreeItemViewModelCUI CreateComponentTreeItemViewModel(
            TreeViewModelCUI treeView,
            Guid guid,
            ServerCompositeKeyCUI parentServerKey,
            ServerCompositeKeyCUI rootServerKey,
            IEnumerable<ConfigurationParameterAndValue> configurations, 
            PQZDateTime start, 
            PQZDateTime end);

        TagTreeItemViewModelCUI CreateTagTreeItemViewModel(
            ServerCompositeKeyCUI rootServerKey,
            ConfigurationParameterAndValue tagAndValue);
    }
}
