/*
 * Scrolls the ListBox's ScrollViewer by the raw mouse wheel delta, with the wheel handler attached
 * once the list has loaded and removed again on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class ScrollIntoViewItemsControl : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }


        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.MouseWheel -= AssociatedObject_MouseWheel;
        }

        private void AssociatedObject_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = Common.GetScrollViewer(AssociatedObject) as ScrollViewer;
            if(scrollViewer != null)
            {
                // Wheel-up gives a positive Delta, so subtracting it lowers the offset and scrolls
                // toward the top; one notch of 120 moves the offset by 120 in the viewer's scroll
                // units.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.ContentVerticalOffset - e.Delta);
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Remove-before-add leaves one wheel handler however often the list loads.
            AssociatedObject.MouseWheel -= AssociatedObject_MouseWheel;
            AssociatedObject.MouseWheel += AssociatedObject_MouseWheel;
        }
    }
}
