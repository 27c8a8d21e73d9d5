/*
 * Closes the attached Popup by setting IsOpen to false when a KeyDown event for Escape reaches it;
 * other keys pass through untouched.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ClosePopupBehavior : Behavior<System.Windows.Controls.Primitives.Popup>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += AssociatedObject_KeyUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing on detach drops the popup's reference to this behavior's handler.
            AssociatedObject.KeyDown -= AssociatedObject_KeyUp;
        }

        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            { 
                AssociatedObject.IsOpen = false;
            }
        }
    }
}
