/*
 * Selects a view model from its user control on a left-button press and records where the press
 * happened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.Infrastructers.ViewModels;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class SelectUserControlBehavior : Behavior<UserControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseDown += AssociatedObject_MouseDown;
        }

        protected ISelectable ViewModel => AssociatedObject.DataContext as ISelectable;

        void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // The press point is taken relative to the control. The offsets and the source
                // flag are set before SetSelection is called, so they are already in place when it
                // runs.
                Point position = e.GetPosition(AssociatedObject);
                ViewModel.OffsetX =position.X;
                ViewModel.OffsetY = position.Y;
                ViewModel.IsSelectedFromUserControl = true;
                ViewModel.SetSelection(true);
            }
        }
    }
}
