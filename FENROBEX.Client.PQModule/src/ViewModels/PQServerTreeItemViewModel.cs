/*
 * Power-quality server node in the component tree. The constructor passes its tree view, server
 * key, configuration container, connection state, remote-hierarchy flag, data service and item
 * factory straight to ServerTreeItemViewModel. The root and parent keys are optional, so a node
 * can be built without either of them. Beyond the base class it exposes only a compliance result
 * property, and that property has a private setter.
 */
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Views;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.PowerQuality.Enums;
using System.Windows;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// Server tree item for the power-quality module; all behaviour comes from the base class.
    /// </summary>
    public class PQServerTreeItemViewModel : ServerTreeItemViewModel
    {
        /// <summary>
        /// When a caller omits rootServerKey and parentServerKey, both reach the base constructor
        /// as null nullable keys.
        /// </summary>
        public PQServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey,
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
            FENROBEX.Client.Infrastructers.Enums.ConnectionState connectionState,
            bool supportRemoteServerHierarchy,
            IDataService dataservice, ITreeItemFactory treeItemFactory, IEventAggregator eventAgregator, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
           : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServerHierarchy, dataservice, treeItemFactory, rootServerKey, parentServerKey)
        {
        }
        /// <summary>
        /// Only readable here; no code shown ever sets it, so it keeps its default.
        /// </summary>
        public ComplianceResultEnum ComplianceStatus { get; private set; }
    }
}
