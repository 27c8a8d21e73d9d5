/*
 * Redirects mouse wheel scrolling from an overview component view to its map parent, so that
 * scrolling over a component moves the map. The behavior catches the tunneling PreviewMouseWheel
 * on the attached view, marks it handled, and replays it on MapParent as a new MouseWheel event
 * with the same device, timestamp and delta.
 */
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Views.Overview;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace FENROBEX.Client.OverviewModule.Behaviors
{
    public class BubbleMouseWheelBehavior : Behavior<OverviewComponentView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }

        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without a map parent the event is left alone and keeps its normal routing.
            if (AssociatedObject.MapParent != null)
            {
                e.Handled = true;
                MouseWheelEventArgs newEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                newEventArgs.RoutedEvent = UIElement.MouseWheelEvent;
                newEventArgs.Source = AssociatedObject.MapParent;
                AssociatedObject.MapParent.OnMouseWheelEvent(newEventArgs);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }


    }
}
