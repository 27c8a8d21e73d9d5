/*
 * Server node for the tags preview tree. It adds no members and hands all constructor arguments,
 * in the same order, to ServerTreeItemViewModel, so all behavior comes from that base.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Tags
{
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Client.Infrastructers.Services;

    public class PreviewServerTreeItemViewModel : ServerTreeItemViewModel
    {
        /// <summary>
        /// The root and parent server keys are optional and default to null. They reach the base
        /// unchanged, as do the tree, the connection state and the factory.
        /// </summary>
        public PreviewServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey,
                                              ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
                                              ConnectionState connectionState, bool supportRemoteServerHierarchy,
                                              IDataService dataservice, ITreeItemFactory treeItemFactory,
                                              ServerCompositeKey? rootServerKey = null,
                                              ServerCompositeKey? parentServerKey = null)
            : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState,
                    supportRemoteServerHierarchy, dataservice, treeItemFactory, rootServerKey, parentServerKey)
        {

        }
    }
}
