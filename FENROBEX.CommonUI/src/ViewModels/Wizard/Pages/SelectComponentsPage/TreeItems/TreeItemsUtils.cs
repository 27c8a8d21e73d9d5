/*
 * Walks a tree depth first and unselects feeder-type items, leaving alone every item in the
 * selected list and every descendant of such an item.
 */
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public static class TreeItemsUtils
    {
        public static void UnselectAllFeedersExceptOne(TreeItemViewModelCUI anchor, List<TreeItemViewModelCUI> selected)
        {
            // Returning here also skips the item's children, so a whole subtree under a kept item
            // is left untouched.
            if (selected.Contains(anchor))
                return;

            // Only the two feeder item types are unselected; items of any other type are left as
            // they are, but their children are still visited.
            if (anchor is SelectComponentsComponentFeederTreeItemViewModelCUI)
                (anchor as SelectComponentsComponentFeederTreeItemViewModelCUI).Unselect();
            else if (anchor is SelectComponentsSingleFeederComponentTreeItemViewModelCUI)
                (anchor as SelectComponentsSingleFeederComponentTreeItemViewModelCUI).Unselect();

            foreach (var child in anchor.Children)
                UnselectAllFeedersExceptOne(child, selected);
        }
    }
}
