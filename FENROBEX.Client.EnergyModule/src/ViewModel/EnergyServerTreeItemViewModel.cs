/*
 * The energy tree's server node. It forwards every argument to the base server node except the
 * event aggregator, which it drops. ComplianceStatus can only be set from inside the class. The
 * factory in this document always passes false for remote server hierarchy support.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class EnergyServerTreeItemViewModel : ServerTreeItemViewModel
    {
        public EnergyServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
                                       ConnectionState connectionState, bool supportRemoteServerHierarchy, IDataService dataservice, ITreeItemFactory treeItemFactory
                                       , IEventAggregator eventAgregator, ServerCompositeKey? rootServerKey = null, ServerCompositeKey? parentServerKey = null)
            : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServerHierarchy, dataservice, treeItemFactory, rootServerKey, parentServerKey)
        {

        }

        #region NETWORK STATUS

        public ComplianceResultEnum ComplianceStatus { get; private set; }
        #endregion
    }
}
