/*
 * Carries the tree items picked in a selection change, with the selection state and a clean-up
 * flag, and offers a static helper that reads the server key from the picked items.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents
{
    public class SelectionChangedArgs : EventArgs
    {
        public SelectionChangedArgs(IEnumerable<TreeItemViewModel> treeItems,
            SelectionState state,
            bool cleanUp = false)
        {
            // A null or empty input leaves SelectedTreeItems null rather than an empty list, which
            // GetServerKey relies on; the copy keeps later changes to the caller's sequence out of
            // the event.
            if (treeItems != null && treeItems.Count() > 0)
                SelectedTreeItems = new List<TreeItemViewModel>(treeItems);

            SelectionState = state;
            CleanUpPreviosSelection = cleanUp;
        }

        public IEnumerable<TreeItemViewModel> SelectedTreeItems { get; private set; }

        public SelectionState SelectionState { get; private set; }

        /// Some other component triggers the selection in tree
        /// and clean up should be performed,
        /// because current selection is not relevant
        public bool CleanUpPreviosSelection { get; set; }

        public static ServerCompositeKey? GetServerKey(SelectionChangedArgs args)
        {
            // Default case
            //! no selection returns empty result
            if (args.SelectedTreeItems == null)
                return null;

            // Returns the RootServerKey of the first item only; with items from servers A and B,
            // in that order, A's key comes back and B is never looked at.
            foreach(var item in args.SelectedTreeItems)
            {
                return item.RootServerKey;
            }

            return null;
        }
    }
}
