/*
 * Runs the action of an event row when a row of the DevExpress grid is double-clicked. The handler
 * resolves the clicked row handle from the mouse position and selects it. For a data row whose
 * item is an EventItemViewModel, it then calls that item's EventActionButtonCommandHandler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System;
using DevExpress.Xpf.Grid;
using System.Windows.Controls.Primitives;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Investigation.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class EventsDetailsBehavior : Behavior<GridControl>
    {

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseDoubleClick += new MouseButtonEventHandler(AssociatedObject_PreviewMouseDoubleClick);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Passing a new delegate still removes the handler, because delegates to the same
            // method on the same instance compare equal.
            AssociatedObject.MouseDoubleClick -= new MouseButtonEventHandler(AssociatedObject_PreviewMouseDoubleClick);
        }


        #region Private methodes

        private void AssociatedObject_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marked handled up front, so every double-click on the grid stops here, including
            // ones on headers or empty space.
            e.Handled = true;

            if (AssociatedObject != null)
            {
                int handle = AssociatedObject.View.GetRowHandleByMouseEventArgs(e);

                AssociatedObject.SelectItem(handle);

                // Int32.MinValue comes back when the click hits no row; selection has already been
                // attempted with that handle.
                if (handle == Int32.MinValue)
                {
                    return;
                }
                // Group rows carry no item of their own, so only data rows reach the row lookup.
                if (!AssociatedObject.IsGroupRowHandle(handle))
                {
                    EventItemViewModel _curRow = AssociatedObject.GetRow(handle) as EventItemViewModel;
                    if (_curRow != null)
                    {
                        _curRow.EventActionButtonCommandHandler();
                    }
                }
            }
        }
       

        #endregion
    }
}
