/*
 * Orders a component TreeListControl once it loads: it hooks the view's CustomColumnSort and sorts
 * by the DisplayName field. The comparer puts server items after all other items and a server
 * flagged IsInnerServer ahead of other servers. It orders everything else by DisplayName, and any
 * exception is logged instead of thrown.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ComponentTreeSortListBehavior : Behavior<DevExpress.Xpf.Grid.TreeListControl>
    {
        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing the handler before adding it keeps the comparer from being registered
                // twice when Loaded fires more than once.
                AssociatedObject.View.CustomColumnSort -= View_CustomColumnSort;
                AssociatedObject.View.CustomColumnSort += View_CustomColumnSort;
                // SortBy is skipped while the control has no columns.
                if (AssociatedObject.Columns.Count >= 1)
                {
                    AssociatedObject.SortBy("DisplayName");
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void View_CustomColumnSort(object sender, TreeListCustomColumnSortEventArgs e)
        {
            try
            {
                TreeItemViewModel item1 = e.Node1.Content as TreeItemViewModel;
                TreeItemViewModel item2 = e.Node2.Content as TreeItemViewModel;

                if (item2 is ServerTreeItemViewModel && item1 is ServerTreeItemViewModel)
                {
                    ServerTreeItemViewModel sitem1 = item1 as ServerTreeItemViewModel;
                    ServerTreeItemViewModel sitem2 = item2 as ServerTreeItemViewModel;

                    // sitem1 is checked first, so when both are inner servers the result is -1 in
                    // either order, never 0.
                    if (sitem1.IsInnerServer)
                    {
                        e.Result = -1;
                    }
                    else if (sitem2.IsInnerServer)
                    {
                        e.Result = 1;
                    }
                    else
                        e.Result = item1.DisplayName.CompareTo(item2.DisplayName);

                    e.Handled = true;
                    return;
                }

                // Example: a non-server item1 and a server item2 give -1, so in ascending order
                // servers follow the other items.
                if (item2 is ServerTreeItemViewModel && !(item1 is ServerTreeItemViewModel))
                {
                    e.Result = -1;
                    e.Handled = true;
                    return;
                }

                if (item1 is ServerTreeItemViewModel && !(item2 is ServerTreeItemViewModel))
                {
                    e.Result = 1;
                    e.Handled = true;
                    return;
                }

                // When either content is not a TreeItemViewModel, e.Handled stays false and the
                // control uses its own comparison for that pair.
                if (item1 != null && item2 != null)
                {
                    e.Result = item1.DisplayName.CompareTo(item2.DisplayName);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion
    }
}
