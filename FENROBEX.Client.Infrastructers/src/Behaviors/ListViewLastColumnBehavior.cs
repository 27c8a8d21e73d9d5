/*
 * Stretches the last column of a ListView's GridView to fill the width the other columns leave,
 * recomputed on every LayoutUpdated. Example: a list 500 wide with columns of 100 and 150 gives
 * the third column 500 - 250 - 11 = 239. A single column gets the list width minus 10.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ListViewLastColumnBehavior : Behavior<System.Windows.Controls.ListView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
        }

        private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                var actualSize = AssociatedObject.ActualWidth;
                double actualSizeColumn = 0;
                var view = AssociatedObject.View as System.Windows.Controls.GridView;
                if (view != null)
                {
                    // The loop stops before the last column, so only the columns before it add to
                    // actualSizeColumn.
                    for (var index = 0; index < view.Columns.Count - 1; index++)
                    {
                        actualSizeColumn += view.Columns[index].ActualWidth;
                    }
                }

                if (view.Columns.Count == 1)
                {
                    view.Columns[0].Width = actualSize - 10;
                }

                if (view.Columns.Count > 1)
                {
                    view.Columns[view.Columns.Count - 1].Width = actualSize - actualSizeColumn - 11;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }
}
