using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;


namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// Holds information and interaction controls for a tag displayed on the investigation components list
    /// </summary>
    public class SelectTemplatesTagTreeItemViewModel : TagTreeItemViewModel
    {

        /// <summary>
        /// Adds nothing to TagTreeItemViewModel. It exists so that this factory can return its own
        /// type.
        /// </summary>
        public SelectTemplatesTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService,
                                ITreeItemFactory treeItemFactory, TreeViewModel tvm)
            : base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)
        {}

    }
}
