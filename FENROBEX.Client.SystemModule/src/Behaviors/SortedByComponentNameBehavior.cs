/*
 * Once the grid loads, sorts it by DisplayName and compares every custom-sorted pair of values by
 * their string forms.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace FENROBEX.Client.SystemModule.Behaviors
{
    public class SortedByComponentNameBehavior : Behavior<GridControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps repeated Loaded events from stacking handlers.
            AssociatedObject.CustomColumnSort -= AssociatedObject_CustomColumnSort;
            AssociatedObject.CustomColumnSort += AssociatedObject_CustomColumnSort;

            AssociatedObject.SortBy("DisplayName");
        }

        void AssociatedObject_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            try
            {
                // Compares text with the default string comparer, so numbers sort as text and "10"
                // comes before "9".
                e.Result = Comparer<string>.Default.Compare(e.Value1.ToString(), e.Value2.ToString());
                e.Handled = true;
            }
            catch (Exception ex)
            {
                // On failure Handled stays false, which leaves the comparison to the grid, and the
                // exception is logged.
                UILoggerUtils.LogException(ex, false);
            }
            return;
        }
    }
}
