/*
 * Adjusts the shared components-tree multi-selection behavior for the energy feeders tree. It
 * turns off the checks for cross-server, multi-server and mixed component-and-server selection by
 * always returning false. It applies a selection cached in the tree view model to the DevExpress
 * grid as a single unselect-all-then-select change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.Behaviors;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class MultiSelectionEnergyFeedersTreeBehavior : MultiSelectionComponentsTreeBehavior
    {
        protected override bool ComponentsFromOtherServers(List<TreeItemViewModel> newSelectedParames)
        {
            return false;
        }

        protected override bool IsMixedComponentAndServersSelection(IEnumerable<TreeItemViewModel> selectedItems, int serversCount)
        {
            return false;
        }

        protected override void SelectComponentsFromViewModel(TreeViewModel tvm)
        {
            // The cached nodes are applied as an unselect-all-and-select change. The cache is
            // cleared only once the control is loaded, so before loading it stays set.
            if (tvm.SelectedNodesCache != null && tvm.SelectedNodesCache.Count() > 0)
            {
                TreeViewModel_SelectionChangedFromViewModel(tvm,
                                                            new SelectionChangedArgs(tvm.SelectedNodesCache,
                                                                                     SelectionState.UnSelectAllAndSelectOne,
                                                                                     false));
                if (AssociatedObject.IsLoaded)
                {
                    tvm.SelectedNodesCache = null;
                }
            }
        }

        protected override bool IsMultiServerSelection(IEnumerable<TreeItemViewModel> servers, int serversCount)
        {
            return false;

        }

        /// <summary>
        /// The focused node is cleared and row selection is enabled first. All previous selections
        /// are removed, and only the given indexes are selected, grouped between BeginSelection and
        /// EndSelection.
        /// </summary>
        protected override void SelectMultipleNodes(List<int> indexes)
        {
            AssociatedObject.View.FocusedNode = null;
            AssociatedObject.SelectionMode = MultiSelectMode.Row;
            AssociatedObject.BeginSelection();
            AssociatedObject.UnselectAll();
            
            foreach (var index in indexes)
            {
                AssociatedObject.SelectItem(index);
            }

            AssociatedObject.EndSelection();
        }
    }
}
