/*
 * Tag nodes of the schedule tree, created through the schedule factory. The class only forwards
 * its arguments to TagTreeItemViewModel and adds no behaviour of its own.
 */
namespace FENROBEX.Client.ScheduleModule.ViewModels.Components
{
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using FENROBEX.Data.Configurations;

    internal class ScheduleTagTreeItemViewModel : TagTreeItemViewModel
    {
        public ScheduleTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory, TreeViewModel tvm) : base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)
        {
        }
    }
}
