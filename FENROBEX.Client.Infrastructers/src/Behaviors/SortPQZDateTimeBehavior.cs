/*
 * Sorts the StartTime and EndTime columns of a GridControl by the row objects' StartTimePQZ and
 * EndTimePQZ values when both rows implement ITimeOrderViewModel. Otherwise, or if the lookup
 * throws, the two cell values are compared as strings. Other columns keep the grid's default sort.
 */
using System;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class SortPQZDateTimeBehavior : Behavior<GridControl>
    {
        protected override void OnAttached()
        {
            AssociatedObject.CustomColumnSort += AssociatedObject_CustomColumnSort;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.CustomColumnSort -= AssociatedObject_CustomColumnSort;
            base.OnDetaching();
        }

        private void AssociatedObject_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if (e.Column.Name == "StartTime")
            {
                try
                {
                    // Rows are fetched by list source index because the comparison needs the row
                    // objects, not just the cell values in e.Value1 and e.Value2.
                    ITimeOrderViewModel value1 = this.AssociatedObject.GetRowByListIndex(e.ListSourceRowIndex1) as ITimeOrderViewModel;
                    ITimeOrderViewModel value2 = this.AssociatedObject.GetRowByListIndex(e.ListSourceRowIndex2) as ITimeOrderViewModel;
                    
                    // If either row is not an ITimeOrderViewModel, the pair is compared by the
                    // ToString of its cells, so those rows are ordered as text.
                    if (value1 != null && value2 != null)
                        e.Result = value1.StartTimePQZ.CompareTo(value2.StartTimePQZ);
                    else
                        e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                }
                catch (Exception)
                {
                    e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                }

                // Handled is set on both paths so the grid uses e.Result instead of its own
                // comparison.
                e.Handled = true;
            }
            else if (e.Column.Name == "EndTime")
            {
                try
                {
                    ITimeOrderViewModel value1 = this.AssociatedObject.GetRowByListIndex(e.ListSourceRowIndex1) as ITimeOrderViewModel;
                    ITimeOrderViewModel value2 = this.AssociatedObject.GetRowByListIndex(e.ListSourceRowIndex2) as ITimeOrderViewModel;

                    if (value1 != null && value2 != null)
                        e.Result = value1.EndTimePQZ.CompareTo(value2.EndTimePQZ);
                    else
                        e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                }
                catch (Exception)
                {
                    e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                }

                e.Handled = true;
            }
        }
    }
}
