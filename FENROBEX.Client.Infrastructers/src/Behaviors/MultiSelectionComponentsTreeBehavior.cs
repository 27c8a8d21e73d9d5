/*
 * Keeps the row selection of a DevExpress TreeListControl and the selection held by a
 * TreeViewModel in step in both directions. Selection events from the control are turned into
 * FireSelectionChanged calls, whose SelectionState tells the view model to add, remove or replace
 * selected items. Events raised by the view model are mapped back to tree nodes through
 * GetNodeByContent and applied to the control. The view model is read from the control's Tag on
 * every access, and its events are hooked when the control loads, its data context changes or its
 * items source changes. Selections that hold several servers, a server plus other items, or
 * components of different servers are cut down to one node before being reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class MultiSelectionComponentsTreeBehavior : Behavior<TreeListControl>
    {
        private bool _onUnselect;

        public MultiSelectionComponentsTreeBehavior()
        {
        }

        /// <summary>
        /// Returns null whenever Tag is not a TreeViewModel, which is why every handler checks it
        /// first and then does nothing.
        /// </summary>
        protected TreeViewModel TreeViewModel
        {
            get
            {
                return AssociatedObject.Tag as TreeViewModel;
            }
        }

        /// <summary>
        /// Only control events are hooked here; the view-model events are hooked later by the
        /// Loaded, DataContextChanged and ItemsSourceChanged handlers, which read the view model at
        /// that moment.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += TreeListView_SelectionChanged;
            AssociatedObject.ItemsSourceChanged += AssociatedObject_ItemsSourceChanged;
            AssociatedObject.SelectedItemChanged += AssociatedObject_SelectedItemChanged;
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            AssociatedObject.Loaded += AssociatedObject_Loaded;

            base.OnAttached();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var tvm = TreeViewModel;
            if (tvm != null)
            {
                // Removing before adding keeps a handler from being attached twice when Loaded
                // fires more than once.
                tvm.SelectionChangedFromViewModel -= TreeViewModel_SelectionChangedFromViewModel;
                tvm.SelectionTreeItemChangedFromViewModel -= TreeViewModel_SelectionTreeItemChangedFromViewModel;

                tvm.SelectionChangedFromViewModel += TreeViewModel_SelectionChangedFromViewModel;
                tvm.SelectionTreeItemChangedFromViewModel += TreeViewModel_SelectionTreeItemChangedFromViewModel;
                // Hook for subclasses to push the view model's current selection into the control;
                // the base version does nothing.
                SelectComponentsFromViewModel(tvm);
            }
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tvm = TreeViewModel;

            // When Tag holds no TreeViewModel, the tree is taken from the new data context if it
            // is an ITreeBasedViewModule; the handlers are then hooked on that tree.
            if (tvm == null)
            {
                var parentViewModel = e.NewValue as ITreeBasedViewModule;
                if (parentViewModel == null)
                {
                    return;
                }

                tvm = parentViewModel.ComponentsTree;

                if (tvm == null)
                {
                    return;
                }
            }

            tvm.SelectionChangedFromViewModel -= TreeViewModel_SelectionChangedFromViewModel;
            tvm.SelectionTreeItemChangedFromViewModel -= TreeViewModel_SelectionTreeItemChangedFromViewModel;

            tvm.SelectionChangedFromViewModel += TreeViewModel_SelectionChangedFromViewModel;
            tvm.SelectionTreeItemChangedFromViewModel += TreeViewModel_SelectionTreeItemChangedFromViewModel;
        }

        private void AssociatedObject_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (TreeViewModel == null)
                {
                    return;
                }

                // In multi-selection mode changes are reported through the SelectionChanged
                // handler instead, so reporting here as well would send them twice.
                if (TreeViewModel.SupportMultiSelection)
                {
                    return;
                }

                var node = e.NewItem as TreeItemViewModel;

                // A single-selection change always replaces the whole view-model selection with
                // the new item.
                TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel> { node }, SelectionState.UnSelectAllAndSelectOne, false);
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        private void AssociatedObject_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            try
            {
                if (TreeViewModel != null)
                {
                    TreeViewModel.SelectionChangedFromViewModel -= TreeViewModel_SelectionChangedFromViewModel;
                    TreeViewModel.SelectionTreeItemChangedFromViewModel -= TreeViewModel_SelectionTreeItemChangedFromViewModel;

                    TreeViewModel.SelectionChangedFromViewModel += TreeViewModel_SelectionChangedFromViewModel;
                    TreeViewModel.SelectionTreeItemChangedFromViewModel += TreeViewModel_SelectionTreeItemChangedFromViewModel;
                    // Cached selected nodes are replayed once against the new items source; the
                    // cache is set to null before the replay so that it is not applied again on
                    // the next change.
                    if (TreeViewModel.SelectedNodesCache != null && TreeViewModel.SelectedNodesCache.Count() > 0)
                    {
                        var needRefillNodes = TreeViewModel.SelectedNodesCache;
                        TreeViewModel.SelectedNodesCache = null;
                        TreeViewModel_SelectionChangedFromViewModel(TreeViewModel, new SelectionChangedArgs(needRefillNodes, SelectionState.UnSelectAllAndSelectOne, false));
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        private void TreeViewModel_SelectionTreeItemChangedFromViewModel(object sender, TreeItemViewModel e)
        {
            try
            {
                if (TreeViewModel != null)
                {
                    // Items that have no node in the current view are ignored, leaving the
                    // control's selection untouched.
                    var node = AssociatedObject.View.GetNodeByContent(e);
                    if (node != null)
                    {
                        AssociatedObject.UnselectAll();
                        AssociatedObject.SelectItem(node);
                        AssociatedObject.View.FocusedNode = node;
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        protected void TreeViewModel_SelectionChangedFromViewModel(object sender, SelectionChangedArgs e)
        {
            try
            {
                if (TreeViewModel != null)
                {
                    List<int> indexes = new List<int>();
                    // Collects the row handle of each requested item that has a node; items not
                    // present in the tree are skipped.
                    foreach (var selectedTreeItem in e.SelectedTreeItems)
                    {
                        var node = AssociatedObject.View.GetNodeByContent(selectedTreeItem);
                        if (node != null)
                        {
                            indexes.Add((node as TreeListNodeBase).RowHandle);
                        }
                    }

                    if (indexes.Count == 0)
                    {
                        return;
                    }

                    // One match: its parent is expanded so the row is visible, then it becomes the
                    // only selected and focused row.
                    if (indexes.Count == 1)
                    {
                        var firstSelectNode = AssociatedObject.View.GetNodeByRowHandle(indexes[0]);
                        if (firstSelectNode != null && firstSelectNode.ParentNode != null)
                        {
                            firstSelectNode.ParentNode.IsExpanded = true;
                        }

                        AssociatedObject.UnselectAll();
                        AssociatedObject.SelectItem(firstSelectNode);
                        AssociatedObject.View.FocusedNode = firstSelectNode;
                    }
                    else
                    {
                        // Several matches are sorted so SelectMultipleNodes receives the smallest
                        // handle first and the largest last.
                        indexes.Sort();
                        SelectMultipleNodes(indexes);
                    }
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        protected virtual void SelectComponentsFromViewModel(TreeViewModel tvm)
        {
        }

        /// <summary>
        /// Selects one contiguous range from the first to the last handle, so rows in between are
        /// selected too; for handles 3, 5 and 7 the range 3..7 also takes in 4 and 6. Expects a
        /// sorted list with at least one entry.
        /// </summary>
        protected virtual void SelectMultipleNodes(List<int> indexes)
        {
            AssociatedObject.UnselectAll();
            AssociatedObject.SelectRange(indexes[0], indexes[indexes.Count - 1]);
        }

        protected override void OnDetaching()
        {
            if (TreeViewModel != null)
            {
                TreeViewModel.SelectionChangedFromViewModel -= TreeViewModel_SelectionChangedFromViewModel;
            }
            AssociatedObject.SelectionChanged -= TreeListView_SelectionChanged;
            AssociatedObject.SelectedItemChanged -= AssociatedObject_SelectedItemChanged;

            base.OnDetaching();
        }

        void TreeListView_SelectionChanged(object sender, TreeListSelectionChangedEventArgs e)
        {
            try
            {
                var treeList = sender as TreeListControl;
                // Add and Remove report one node each; Refresh is handled by comparing whole
                // selections; any other action is ignored.
                switch (e.Action)
                {
                    case CollectionChangeAction.Add:
                        AddNode(treeList.View, e);
                        break;
                    case CollectionChangeAction.Refresh:
                        ProcessRefresh(treeList.View);
                        break;
                    case CollectionChangeAction.Remove:
                        RemoveNode(sender, e);
                        break;
                }
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }
        }

        private void ProcessRefresh(TreeListView treeList)
        {
            if (TreeViewModel == null)
            {
                return;
            }

            // "before" is a copy of the view model's selection and "after" is what the control now
            // shows, limited to TreeItemViewModel entries.
            var beforeSelectedNode = new List<TreeItemViewModel>(TreeViewModel.SelectedNodes);
            var item = AssociatedObject.SelectedItems;
            var afterSelectedNode = GetSelectedTreeItems(item);

            var allSelectedNodes = new Dictionary<int, TreeItemViewModel>();
            // While Shift, or Control alone, is held, the old and new selections are merged so
            // extending the selection keeps earlier items. Entries are keyed by GetHashCode, so an
            // item present in both lists is counted once.
            if (Keyboard.IsKeyDown(Key.LeftShift)
                || Keyboard.IsKeyDown(Key.RightShift)
                || Keyboard.Modifiers == ModifierKeys.Control)
            {
                foreach (var node in beforeSelectedNode)
                {
                    allSelectedNodes[node.GetHashCode()] = node;
                }
            }

            foreach (var item1 in afterSelectedNode)
            {
                allSelectedNodes[item1.GetHashCode()] = item1;
            }

            // Nothing left selected: every previous item is sent with UnselectAll.
            if (allSelectedNodes.Count == 0)
            {
                TreeViewModel.FireSelectionChanged(beforeSelectedNode, SelectionState.UnselectAll, true);
                return;
            }

            var serverItems = allSelectedNodes.Values.Where(s => s is ServerTreeItemViewModel);
            var serversCount = serverItems.Count();
            // new items to be selected
            var newSelectedItems = new List<TreeItemViewModel>(allSelectedNodes.Values);
            // An invalid combination is reduced to the focused node, both in the control and in
            // the view model.
            if (IsMultiServerSelection(serverItems, serversCount)
                || IsMixedComponentAndServersSelection(newSelectedItems, serversCount)
                || ComponentsFromOtherServers(newSelectedItems))
            {
                SelectOnlyLastNode(treeList, treeList.FocusedNode, treeList.FocusedNode.Content as TreeItemViewModel);
                TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel> { treeList.FocusedNode.Content as TreeItemViewModel }, SelectionState.UnSelectAllAndSelectOne, false);
                return;
            }

            int beforeSelectedNodeCount = beforeSelectedNode.Count;
            // This is the raw count of the control's SelectedItems, not of the filtered list.
            int afterSelectedNodeCount = item.Count;

            // Fewer items than before. If none of the old items remain, the new set replaces them.
            // Otherwise, with before {A,B,C} and after {B}, A and C are unselected, and since
            // after is not empty the view model is told to replace with [B].
            if (beforeSelectedNodeCount > afterSelectedNodeCount)
            {
                var unSelectedNodes = beforeSelectedNode.Except(afterSelectedNode).ToList();
                if (unSelectedNodes.Count == beforeSelectedNode.Count)
                {
                    beforeSelectedNode.Clear();
                    beforeSelectedNode.AddRange(afterSelectedNode);
                    TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel>(afterSelectedNode), SelectionState.UnSelectAllAndSelectOne, false);
                }
                else
                {
                    foreach (var unSelectNode in unSelectedNodes)
                    {
                        beforeSelectedNode.Remove(unSelectNode);
                    }

                    if (afterSelectedNodeCount > 0)
                    {
                        TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel>(afterSelectedNode), SelectionState.UnSelectAllAndSelectOne, false);
                    }
                    else
                    {
                        TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel>(unSelectedNodes), SelectionState.OnlyUnselect, false);
                    }
                }
            }
            else if (beforeSelectedNodeCount == afterSelectedNodeCount)
            {
                // A single unchanged item means nothing changed, so no event is fired.
                if (beforeSelectedNodeCount == 1 && afterSelectedNode[0] == beforeSelectedNode[0])
                {
                    return;
                }

                TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel>(afterSelectedNode), SelectionState.UnSelectAllAndSelectOne, false);
            }
            else
            {
                // More items than before. With before {A,B} and after {B,C,D}: the new items are
                // {C,D}, the items kept are {B}, and the dropped items are {A}. OnlyUnselect [A]
                // is fired first, then OnlySelect [C,D].
                var differenceCollection = afterSelectedNode.Except(beforeSelectedNode).ToList();
                var intersectionCollection = afterSelectedNode.Intersect(beforeSelectedNode);
                var deferedeNodes = beforeSelectedNode.Except(intersectionCollection).ToList();
                foreach (var deferedeNode in deferedeNodes)
                {
                    beforeSelectedNode.Remove(deferedeNode);
                }

                beforeSelectedNode.AddRange(differenceCollection);
                if (deferedeNodes.Count > 0)
                {
                    TreeViewModel.FireSelectionChanged(deferedeNodes, SelectionState.OnlyUnselect, false);
                }

                TreeViewModel.FireSelectionChanged(differenceCollection, SelectionState.OnlySelect, false);
            }
        }

        /// <summary>
        /// Uses the first item's parent as the reference. The check runs only when that parent is a
        /// server; in that case every item must be a component whose parent has the same
        /// RootServerKey. A non-component item or a different key returns true. Empty or null input
        /// returns false.
        /// </summary>
        protected virtual bool ComponentsFromOtherServers(List<TreeItemViewModel> newSelectedParames)
        {
            if (newSelectedParames == null || newSelectedParames.Count == 0 || TreeViewModel == null)
            {
                return false;
            }

            var directParent = newSelectedParames.First().Parent;
            if (directParent == null)
            {
                return false;
            }

            if (directParent is ServerTreeItemViewModel)
            {
                foreach (var item in newSelectedParames)
                {
                    var model = item as ComponentTreeItemViewModel;
                    if (model == null)
                    {
                        return true;
                    }

                    if (!model.Parent.RootServerKey.Equals(directParent.RootServerKey))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A deselected row is sent on its own as OnlyUnselect.
        /// </summary>
        void RemoveNode(object sender, TreeListSelectionChangedEventArgs e)
        {
            if (TreeViewModel == null)
            {
                return;
            }

            var node = e.Node.Content as TreeItemViewModel;
            TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel> { node }, SelectionState.OnlyUnselect, false);
        }

        void AddNode(TreeListView treeList, TreeListSelectionChangedEventArgs e)
        {
            if (TreeViewModel == null)
            {
                return;
            }

            // The candidate selection is the view model's current selection plus the newly added
            // node, and the same server rules are checked against it.
            var beforeSelectedNode = new List<TreeItemViewModel>(TreeViewModel.SelectedNodes);
            if (e.Action == CollectionChangeAction.Add)
            {
                var newNode = e.Node.Content as TreeItemViewModel;

                if (beforeSelectedNode == null)
                {
                    return;
                }

                var item = e.Node.Content as TreeItemViewModel;
                if (item != null)
                {
                    beforeSelectedNode.Add(item);
                }

                var serverItems = beforeSelectedNode.Where(s => s is ServerTreeItemViewModel);

                if (IsMultiServerSelection(serverItems, serverItems.Count())
                    || IsMixedComponentAndServersSelection(beforeSelectedNode, serverItems.Count())
                    || ComponentsFromOtherServers(beforeSelectedNode))
                {
                    // A rule is broken, so only the new node stays selected and the view model's
                    // selection is replaced with it. Otherwise the node is simply added with
                    // OnlySelect.
                    SelectOnlyLastNode(treeList, e.Node, newNode);

                    TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel> { newNode }, SelectionState.UnSelectAllAndSelectOne, false);
                }
                else
                {
                    TreeViewModel.FireSelectionChanged(new List<TreeItemViewModel> { newNode }, SelectionState.OnlySelect, false);
                }
            }
        }

        /// <summary>
        /// Clears the control's selection and selects just the given node.
        /// </summary>
        void SelectOnlyLastNode(TreeListView treeList, TreeListNode node, TreeItemViewModel treeItem)
        {
            _onUnselect = true;
            AssociatedObject.UnselectAll();
            AssociatedObject.SelectItem(node);
        }

        /// <summary>
        /// True for two or more server items; one server alone is allowed.
        /// </summary>
        protected virtual bool IsMultiServerSelection(IEnumerable<TreeItemViewModel> servers, int serversCount)
        {
            return servers != null
                && serversCount > 1;
        }

        /// <summary>
        /// True when there is exactly one server and at least one other item, for example a server
        /// together with one of its components.
        /// </summary>
        protected virtual bool IsMixedComponentAndServersSelection(IEnumerable<TreeItemViewModel> selectedItems, int serversCount)
        {
            return selectedItems.Count() > 1
                && serversCount == 1;
        }

        /// <summary>
        /// Non-TreeItemViewModel entries are skipped and order is preserved; an empty list gives an
        /// empty result.
        /// </summary>
        private static List<TreeItemViewModel> GetSelectedTreeItems(IList nodes)
        {
            List<TreeItemViewModel> selectedTreeItems = new List<TreeItemViewModel>();

            foreach (var node in nodes)
            {
                var item = node as TreeItemViewModel;
                if (item != null)
                {
                    selectedTreeItems.Add(item);
                }
            }

            return selectedTreeItems;
        }
    }
}
