/*
 * A server node for the parameter-selection tree. It stores the wizard controller, the
 * selected-components data source and the server, and it turns off the base tree-update flag. Both
 * rebuild overrides follow the same order: record the visual state, clear cached items, add remote
 * servers, then add each item stored in _allSelectedComponents using the add method for that mode.
 * The start and end values are passed to the base constructor.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Enums;

using TelroLor;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    class SelectParametersServerTreeItemViewModel : ServerTreeItemViewModelCUI
    {

        private readonly WizardDialogController _wizardDialogController;
        private readonly SelectComponentsSelectedItemsDataSource _selectedComponentsDataSource;

        private ServerCUI _serverKey;
        /// <summary>
        /// Component items keyed by Guid, created empty in the constructor and re-added to the node
        /// on each rebuild.
        /// </summary>
        private Dictionary<System.Guid, SelectParametersComponentTreeItemViewModel> _allSelectedComponents;

        public SelectParametersServerTreeItemViewModel(TreeViewModelCUI treeView, ServerCUI serverKey,
                                              bool supportRemoteServerHierarchy,
                                              WizardDialogController wizardDialogController,
                                              ITreeItemFactoryCUI treeItemFactory,
                                              SelectComponentsSelectedItemsDataSource selectedComponentsDataSource,
                                              PQZDateTime start,
                                              PQZDateTime end,
                                              ServerCompositeKeyCUI? rootServerKey = null,
                                              ServerCompositeKeyCUI? parentServerKey = null)
            : base(treeView, serverKey, supportRemoteServerHierarchy, treeItemFactory, start, end, rootServerKey, parentServerKey)
        {
            _wizardDialogController = wizardDialogController;
            _serverKey = serverKey;
            _selectedComponentsDataSource = selectedComponentsDataSource;
            // Set after the base constructor has run, so the flag holds its base value while the
            // base constructor executes.
            IsTreeUpdateEnabled = false;

            _allSelectedComponents = new Dictionary<System.Guid, SelectParametersComponentTreeItemViewModel>();
        }

        protected override void CreateSimpleTreeHierarchy(PQZDateTime start, PQZDateTime end)
        {
            // The state is recorded before the cache is cleared and children are added. Simple and
            // tag modes differ only in this value and in the add method used below.
            _serverVisualState = ServerTreeViewItemVisualStateCUI.SimpleComponentHierarchy;
            ClearCachedItems();

            AddRemoteServersToTree();

            if (_allSelectedComponents.Count == 0)
            {
                foreach (var component in _serverKey.GetAllComponents())
                {
                }
            }
            else
            {   
                // Items are added in the dictionary's enumeration order.
                foreach (SelectParametersComponentTreeItemViewModel item in _allSelectedComponents.Values)
                {
                    AddComponentToServerInSimpleHierarchyMode(item);
                }            
            }
        }

        protected override void CreateTreeInTagHierarchyMode(PQZDateTime start, PQZDateTime end)
        {
            _serverVisualState = ServerTreeViewItemVisualStateCUI.TagHierarchy;
            ClearCachedItems();

            AddRemoteServersToTree();

            if (_allSelectedComponents.Count == 0)
            {
                foreach (var component in _serverKey.GetAllComponents())
                {
                }
            }
            else
            {
             
                // Same as the simple-mode loop, but each stored item is added through the
                // tag-hierarchy method.
                foreach (SelectParametersComponentTreeItemViewModel item in _allSelectedComponents.Values)
                {
                    AddComponentToServerInTagHierarchyMode(item);
                }             
            }
        }

    }
}
