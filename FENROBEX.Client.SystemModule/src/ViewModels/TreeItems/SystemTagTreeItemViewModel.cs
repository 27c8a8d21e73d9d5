using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SystemModule.ViewModels.TreeItems {
    /// <summary>
    /// The <see cref="TagTreeItemViewModel"/> view interface implementation.
    /// </summary>
    /// <seealso cref="FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree.TagTreeItemViewModel" />
    internal class SystemTagTreeItemViewModel: TagTreeItemViewModel {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemTagTreeItemViewModel"/> class.
        /// </summary>
        /// <param name="rootServerKey">The root server key.</param>
        /// <param name="tagAndValue">The tag and value.</param>
        /// <param name="dataService">The data service.</param>
        /// <param name="treeItemFactory">The tree item factory.</param>
        /// <param name="tvm">The TVM.</param>
        public SystemTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory, TreeViewModel tvm):base(rootServerKey, tagAndValue, dataService, treeItemFactory, tvm)   {
        }
    }
}
