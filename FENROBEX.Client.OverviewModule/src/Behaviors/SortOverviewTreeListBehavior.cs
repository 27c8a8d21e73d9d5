/*
 * Sorts a DevExpress tree list of component tree items by DisplayName. Server nodes are placed
 * after non-server siblings, and an inner server goes ahead of other servers. Once the control has
 * loaded, sorting by DisplayName is turned on and a custom comparer replaces the default column
 * comparison for node pairs it recognizes.
 */
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace FENROBEX.Client.OverviewModule.Behaviors
{
    public class SortOverviewTreeListBehavior : Behavior<DevExpress.Xpf.Grid.TreeListControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
          
        }

      

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Removing the handler before adding it means repeated Loaded events leave a single
            // subscription.
            AssociatedObject.View.CustomColumnSort -= View_CustomColumnSort;
            AssociatedObject.View.CustomColumnSort += View_CustomColumnSort;
            AssociatedObject.SortBy("DisplayName");


        }

        private void View_CustomColumnSort(object sender, DevExpress.Xpf.Grid.TreeList.TreeListCustomColumnSortEventArgs e)
        {

            try
            {
                // Node contents that are not TreeItemViewModel become null. When either side is
                // null and neither side is a server, Handled stays false and the grid's default
                // comparison decides.
                TreeItemViewModel elem1 = e.Node1.Content as TreeItemViewModel;
                TreeItemViewModel elem2 = e.Node2.Content as TreeItemViewModel;
                if (elem2 is ServerTreeItemViewModel && elem1 is ServerTreeItemViewModel)
                {
                    ServerTreeItemViewModel t1 = elem1 as ServerTreeItemViewModel;
                    ServerTreeItemViewModel t2 = elem2 as ServerTreeItemViewModel;
                    // If the first server is inner, it is ordered first without checking the
                    // second. Otherwise an inner second server goes first, and two ordinary
                    // servers are compared by name.
                    if (t1.IsInnerServer)
                    {
                        e.Result = -1;
                    }
                    else if (t2.IsInnerServer)
                    {
                        e.Result = 1;
                    }
                    else
                    {
                        // String.CompareTo uses the current culture's ordering. A null DisplayName
                        // on elem1 throws, the catch logs it, and the pair is left unhandled.
                        e.Result = elem1.DisplayName.CompareTo(elem2.DisplayName);
                    }
                    e.Handled = true;
                }
                else if (elem2 is ServerTreeItemViewModel && !(elem1 is ServerTreeItemViewModel))
                {
                    e.Result = -1;
                    e.Handled = true;
                }
                else if (elem1 is ServerTreeItemViewModel && !(elem2 is ServerTreeItemViewModel))
                {
                    e.Result = 1;
                    e.Handled = true;
                }
                else if (elem1 != null && elem2 != null)
                {
                    e.Result = elem1.DisplayName.CompareTo(elem2.DisplayName);
                    e.Handled = true;
                }



            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }


    }
}
