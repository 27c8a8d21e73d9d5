/*
 * Sorts a GridControl column named IP by its dotted numeric parts instead of as plain text.
 */
using System;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class SortIPBehavior : Behavior<GridControl>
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
            if (e.Column.Name == "IP")
            {
                try { 
                var value1 = Version.Parse(e.Value1.ToString());
                var value2 = Version.Parse(e.Value2.ToString());

                e.Result = value1.CompareTo(value2);
                }
                catch (Exception)
                {
                    e.Result = string.Compare(Convert.ToString(e.Value1), Convert.ToString(e.Value2));
                }
                e.Handled = true;
            }
        }
    }
}
