/*
 * Mirrors selection made in a tree view model onto a DevExpress TreeListControl. The tree comes
 * from the control's Tag or, when Tag holds none, from the ComponentsTree of a new DataContext,
 * and both of its selection events are subscribed with remove-before-add so repeated loads or
 * DataContext changes leave one subscription each. A single item is selected, focused and its
 * parent expanded; several items become one batch selection of sorted row handles; errors are
 * logged.
 */
using System.Windows;
using System.Windows.Interactivity;
using FENROBEX.CommonUI.Utils;
using System.Collections.Generic;
using System;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Infrastructers.ViewModels;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class SelectComponentsTreeFromVMBehaviorcs : Behavior<TreeListControl>
    {
        /// <summary>
        /// Read from Tag on each access, so it follows later Tag changes.
        /// </summary>
        protected TreeViewModel TreeViewModel => AssociatedObject.Tag as TreeViewModel;
        private TreeViewModel subscribedTree;
        protected override void OnAttached()
        {
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            AssociatedObject.Loaded += AssociatedObject_Loaded;

            base.OnAttached();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var tree = TreeViewModel;
            if (tree != null)
            {
                tree.SelectionChangedFromViewModel -= TreeViewModel_SelectionChangedFromViewModel;
                tree.SelectionTreeItemChangedFromViewModel -= TreeViewModel_SelectionTreeItemChangedFromViewModel;
                tree.SelectionChangedFromViewModel += TreeViewModel_SelectionChangedFromViewModel;
                tree.SelectionTreeItemChangedFromViewModel += TreeViewModel_SelectionTreeItemChangedFromViewModel;

            }
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tree = TreeViewModel;
            // When Tag has no tree, the tree comes from the new DataContext; handlers are then
            // tied to that tree, which is kept so the event handlers also work without Tag.
            if (tree == null)
            {
                var vm = e.NewValue as ITreeBasedViewModule;
                if (vm == null)
                    return;
                tree = vm.ComponentsTree;
                if (tree == null)
                    return;
            }

            subscribedTree = tree;
            tree.SelectionChangedFromViewModel -= TreeViewModel_SelectionChangedFromViewModel;
            tree.SelectionTreeItemChangedFromViewModel -= TreeViewModel_SelectionTreeItemChangedFromViewModel;
            tree.SelectionChangedFromViewModel += TreeViewModel_SelectionChangedFromViewModel;
            tree.SelectionTreeItemChangedFromViewModel += TreeViewModel_SelectionTreeItemChangedFromViewModel;
        }

        private void TreeViewModel_SelectionChangedFromViewModel(object sender, SelectionChangedArgs e)
        {
            try
            {
                // Handling goes ahead when a tree is known from either Tag or the DataContext.
                if (TreeViewModel != null || subscribedTree != null)
                {
                    var rows = new List<int>();
                    foreach (TreeItemViewModel item in e.SelectedTreeItems)
                    {
                        // Items without a node in the list are skipped; if none match, the current
                        // selection is left as it was.
                        var rowNode = AssociatedObject.View.GetNodeByContent(item);
                        if (rowNode != null)
                        {
                            rows.Add(rowNode.RowHandle);
                        }
                    }
                    if (rows.Count == 0)
                    {
                        return;
                    }

                    // A single match expands only its direct parent, then replaces the selection
                    // with that node and focuses it.
                    if (rows.Count == 1)
                    {
                        var node = AssociatedObject.View.GetNodeByRowHandle(rows[0]);
                        if (node != null && node.ParentNode != null)
                        {
                            node.ParentNode.IsExpanded = true;
                        }
                        AssociatedObject.UnselectAll();
                        AssociatedObject.SelectItem(node);
                        AssociatedObject.View.FocusedNode = node;
                    }
                    else
                    {
                        // Row handles are sorted and the changes are wrapped in
                        // BeginSelection/EndSelection so they apply as one update; this path
                        // neither focuses a node nor expands parents.
                        rows.Sort();
                        AssociatedObject.BeginSelection();
                        AssociatedObject.UnselectAll();
                        foreach (var index in rows)
                            AssociatedObject.SelectItem(index);
                        AssociatedObject.EndSelection();
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }            
        }

        /// <summary>
        /// Selects and focuses the node for one item; when no node matches nothing changes, and
        /// unlike the multi-item handler no parent is expanded.
        /// </summary>
        private void TreeViewModel_SelectionTreeItemChangedFromViewModel(object sender, TreeItemViewModel e)
        {
            try
            {
                if (TreeViewModel != null || subscribedTree != null)
                {
                    TreeListNode node = AssociatedObject.View.GetNodeByContent(e);
                    if (node != null)
                    {
                        AssociatedObject.UnselectAll();
                        AssociatedObject.SelectItem(node);
                        AssociatedObject.View.FocusedNode = node;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }
}
