/*
 * Tag node for the tags preview tree. It adds nothing and forwards the root server key, the tag
 * value, the services and the owning tree unchanged to TagTreeItemViewModel.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Tags
{
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Client.Infrastructers.Services;

    public class PreviewTagTreeItemViewModel : TagTreeItemViewModel
    {
        public PreviewTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue,
            IDataService dataService, ITreeItemFactory treeItemFactory, TreeViewModel tree)
            : base(rootServerKey,tagAndValue,dataService,treeItemFactory,tree)
        {
        }
    }
}
