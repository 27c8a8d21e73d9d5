/*
 * Lets the user move a window by pressing the left mouse button anywhere on it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FENROBEX.Splash.Behaviors
{
    public class DragWindowBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
        }

        void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.AssociatedObject.DragMove();
        }

        protected override void OnDetaching()
        {
            // Unhooks the handler added in OnAttached so the window keeps no reference to this
            // behavior after detaching.
            base.AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;

            base.OnDetaching();

        }
    }
}
