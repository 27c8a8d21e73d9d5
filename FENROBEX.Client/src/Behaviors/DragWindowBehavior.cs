/*
 * Lets a window be dragged by a left-button press anywhere on it; attaching hooks the handler and
 * detaching unhooks it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Behaviors
{
    public class DragWindowBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This runs only from the left-button-down handler, which meets DragMove's need for
            // the left button to be held.
            AssociatedObject.DragMove();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            base.OnDetaching();
        }
    }
}
