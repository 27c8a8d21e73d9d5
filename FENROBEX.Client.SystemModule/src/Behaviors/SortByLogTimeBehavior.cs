/*
 * Replaces the grid's sorting for the column named DateTimeDesc: rows are ordered by the
 * LoggedTimeInTicks of their EventEntryViewModel, and when either row is not one, or the lookup
 * throws, by comparing the two values' string forms. Other columns are left unhandled and sort
 * normally.
 */
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.SystemModule.ViewModules;
using System;

namespace FENROBEX.Client.SystemModule.Behaviors
{
    public class SortByLogTimeBehavior : Behavior<GridControl>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.CustomColumnSort += AssociatedObject_CustomColumnSort;

            base.OnAttached();
        }
        protected override void OnDetaching()
        {
            this.AssociatedObject.CustomColumnSort -= AssociatedObject_CustomColumnSort;

            base.OnDetaching();
        }
        void AssociatedObject_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // Matches the column's Name, not its FieldName.
            if (e.Column.Name == "DateTimeDesc")
            {
                try
                {
                    var v1 = AssociatedObject.GetRowByListIndex(e.ListSourceRowIndex1) as EventEntryViewModel;
                    var v2 = AssociatedObject.GetRowByListIndex(e.ListSourceRowIndex2) as EventEntryViewModel;

                    if (v1 != null && v2 != null)
                    {
                        // Ticks keep chronological order where text would not: as strings, "10:05"
                        // sorts before "9:59".
                        e.Result = v1.LoggedTimeInTicks.CompareTo(v2.LoggedTimeInTicks);
                    }
                    else
                    {
                        e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                    }

                }
                catch (Exception)
                {
                    e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
                }
                // Set on every path for this column, so the grid never applies its own comparison
                // here.
                e.Handled = true;
 
                return;
            }
        }
    }
}
