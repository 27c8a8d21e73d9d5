/*
 * The energy tree's tag node, with no behaviour of its own; it forwards the root server key, tag
 * configuration, data service, item factory and tree view to the base tag node.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class EnergyTagTreeItemViewModel : TagTreeItemViewModel
    {
        public EnergyTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory, TreeViewModel tvm) : base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)
        {
        }
    }
}
