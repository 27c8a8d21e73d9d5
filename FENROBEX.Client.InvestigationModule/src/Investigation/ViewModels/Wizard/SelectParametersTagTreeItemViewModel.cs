/*
 * A tag node for the parameter-selection tree that adds nothing to TagTreeItemViewModel, so its
 * behaviour is the base class's.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Investigation.Controllers;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    class SelectParametersTagTreeItemViewModel : TagTreeItemViewModel
    {
        /// <summary>
        /// All arguments pass straight through. treeItemFactory is the factory that created this
        /// node, so children come from the same factory.
        /// </summary>
        public SelectParametersTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService,
                                                    ITreeItemFactory treeItemFactory, TreeViewModel tvm) :
            base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)
        { }
    }
}
