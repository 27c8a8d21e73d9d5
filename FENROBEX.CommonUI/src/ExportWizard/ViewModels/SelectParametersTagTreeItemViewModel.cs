/*
 * Supplies the parameter-selection tree with its own node types. A factory implementing
 * ITreeItemFactoryCUI creates the server, component and tag items, and a tag item type only
 * forwards to its base. The factory keeps the wizard controller and the selected-components data
 * source and hands both to every server item it creates. It passes itself as the tree item factory
 * argument to server and tag items.
 */
using System;
using System.Collections.Generic;

using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    /// <summary>
    /// Adds nothing to its base. It exists so the factory can return a type of its own for tag
    /// nodes.
    /// </summary>
    class SelectParametersTagTreeItemViewModel : TagTreeItemViewModelCUI
    {
        public SelectParametersTagTreeItemViewModel(ServerCompositeKeyCUI rootServerKey, ConfigurationParameterAndValue tagAndValue, ITreeItemFactoryCUI treeItemFactory)
            : base(rootServerKey, tagAndValue, treeItemFactory)
        {

        }
    }

    /// <summary>
    /// The factory methods are virtual, so a derived factory can replace any one node type and
    /// inherit the rest.
    /// </summary>
    public class SelectParametersTreeItemFactory : ITreeItemFactoryCUI
    {
        private readonly WizardDialogController _wizardDialogController;
        private readonly SelectComponentsSelectedItemsDataSource _selectedComponentsDataSource;

        public SelectParametersTreeItemFactory(WizardDialogController wizardDialogController, SelectComponentsSelectedItemsDataSource selectedComponentsataSource)
        {
            _wizardDialogController = wizardDialogController;
            _selectedComponentsDataSource = selectedComponentsataSource;
        }

        public virtual ServerTreeItemViewModelCUI CreateServerTreeItemViewModel(TreeViewModelCUI treeView, ServerCUI serverKey,
                                               bool supportRemoteServersHierarchy,
                                               TelroLor.PQZDateTime start,
                                               TelroLor.PQZDateTime end,
                                               ServerCompositeKeyCUI? rootServerKey = null,
                                               ServerCompositeKeyCUI? parentServerKey = null)
        {
            // Passes this factory as the tree item factory, in the position between the controller
            // and the data source.
            return new SelectParametersServerTreeItemViewModel(treeView, serverKey, supportRemoteServersHierarchy,
                                                      _wizardDialogController, this, _selectedComponentsDataSource, start, end, rootServerKey, parentServerKey);

        }


        /// <summary>
        /// The component item receives only the Guid, both server keys and the configurations. The
        /// treeView, start and end arguments are not passed on.
        /// </summary>
        public virtual ComponentTreeItemViewModelCUI CreateComponentTreeItemViewModel(TreeViewModelCUI treeView, Guid guid, ServerCompositeKeyCUI parentServerKey,
                                                                                      ServerCompositeKeyCUI rootServerKey,
                                                                                       IEnumerable<ConfigurationParameterAndValue> configurations,
                                                                                       TelroLor.PQZDateTime start,
                                                                                       TelroLor.PQZDateTime end)
        {
            return new SelectParametersComponentTreeItemViewModel(guid, parentServerKey,
                                                         rootServerKey, configurations);
        }


        public virtual TagTreeItemViewModelCUI CreateTagTreeItemViewModel(ServerCompositeKeyCUI rootServerKey,
                                                                  ConfigurationParameterAndValue tagAndValue)
        {
            // Tag items get this factory as well, so server and tag items both hold the same
            // instance.
            return new SelectParametersTagTreeItemViewModel(rootServerKey, tagAndValue, this);
        }
    }
}
