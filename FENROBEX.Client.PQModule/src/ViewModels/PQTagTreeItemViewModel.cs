/*
 * PQ-specific tag node created by PQTreeItemsFactory. It passes every argument unchanged to
 * TagTreeItemViewModel and adds no behaviour of its own.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.PowerQuality;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class PQTagTreeItemViewModel : TagTreeItemViewModel
    {
        public PQTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory,
            TreeViewModel tvm) : base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)
        {

        }
    }
}
