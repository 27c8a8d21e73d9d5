/*
 * Carries a component tree selection change as a copied list of the selected tree items plus a
 * selection state, and offers a static helper that reads the root server key of the first selected
 * item.
 */
#region Using Directive

using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace FENROBEX.CommonUI.Events.ComponentTreeEvents
{
    public class SelectionChangedArgs : EventArgs
    {
        #region Constructors

        public SelectionChangedArgs(IEnumerable<TreeItemViewModelCUI> treeItems, SelectionState state)
        {
            // A null or empty sequence leaves SelectedTreeItems null rather than an empty list, so
            // readers must check for null.
            if (treeItems != null && treeItems.Count() > 0)
                SelectedTreeItems = new List<TreeItemViewModelCUI>(treeItems);
            SelectionState = state;
        }


        #endregion


        #region Properties

        public IEnumerable<TreeItemViewModelCUI> SelectedTreeItems { get; private set; }

        public SelectionState SelectionState { get; private set; }


        #endregion

        #region Methods

        public static ServerCompositeKeyCUI? GetServerKey(SelectionChangedArgs args)
        {
            if (args.SelectedTreeItems == null)
                return null;
            foreach (var compositeTreeItemViewModel in args.SelectedTreeItems)
            {
                // Returns on the first pass, so only the first item's key counts. An empty list
                // falls through to null.
                return compositeTreeItemViewModel.RootServerKey;
            }
            return null;
        }

        #endregion
    }
}
