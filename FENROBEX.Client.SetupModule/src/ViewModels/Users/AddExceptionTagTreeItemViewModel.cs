/*
 * Tag node of the add-exception tree that passes every argument straight to TagTreeItemViewModel
 * and adds no behaviour. AddExceptionTreeItemFactory creates it and passes itself in as the tree
 * item factory.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    internal class AddExceptionTagTreeItemViewModel : TagTreeItemViewModel
    {
        public AddExceptionTagTreeItemViewModel(
            ServerCompositeKey rootServerKey,
            ConfigurationParameterAndValue tagAndValue,
            IDataService dataService,
            ITreeItemFactory treeItemFactory,
            TreeViewModel vm)
            : base(rootServerKey, tagAndValue, dataService, treeItemFactory, vm)
        {
        }
    }
}
