/*
 * Sets IsSelected on the FeederNodeViewModel held in a control's Tag whenever any mouse button
 * goes down on the control; other Tag values are ignored.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using FENROBEX.Client.Infrastructers.ViewModels;

    public class SelectOnClickFeederBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewMouseDown is used so the selection happens before child controls see the
            // press, even if they mark it handled.
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject.Tag is FeederNodeViewModel)
            {
                FeederNodeViewModel FeederNodeViewModel = AssociatedObject.Tag as FeederNodeViewModel;
                if (FeederNodeViewModel != null)
                {
                    FeederNodeViewModel.IsSelected = true;
                }
            }
        }
    }
}
