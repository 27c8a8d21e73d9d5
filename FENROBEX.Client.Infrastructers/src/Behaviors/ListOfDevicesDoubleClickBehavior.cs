/*
 * Forwards a double-clicked row of a GridControl to the ISelectItem held in the grid's Tag. On
 * Loaded it hooks RowDoubleClick on the view when that view is a TableView. The handler passes the
 * focused row object to Select and logs any exception instead of throwing.
 */
using System;
using System.Linq;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ListOfDevicesDoubleClickBehavior : Behavior<GridControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            TableView view = AssociatedObject.View as TableView;
            if (view != null)
            {
                // Removing the handler before adding it stops a repeated Loaded event from calling
                // Select twice per double click.
                view.RowDoubleClick -= tv_RowDoubleClick;
                view.RowDoubleClick += tv_RowDoubleClick;
            }
        }

        void tv_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            try
            {
                // The focused row is passed on as it is; a Tag that is not an ISelectItem makes
                // the double click do nothing.
                object device = AssociatedObject.GetFocusedRow() as object;
                ISelectItem model = AssociatedObject.Tag as ISelectItem;
                if (model != null)
                {
                    model.Select(device);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }
    }
}
