/*
 * Keeps a chart ItemsControl scrolled to the selected chart and handles its mouse-wheel scrolling
 * itself. On Loaded it hooks the view model's selection-change and split-action callbacks and
 * PreviewMouseWheel, and OnDetaching removes the same hooks. Both callbacks bring the first
 * selected chart's container into view. The split action first scrolls to the bottom, so the
 * selected chart ends up at the top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Markup;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class ScrollIntoViewItemsControl : Behavior<ItemsControl>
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

            // Any InvestigationViewViewModelBase is unhooked, matching what Loaded hooks.
            var vm = AssociatedObject.DataContext as InvestigationViewViewModelBase;
            if (vm != null)
            {
                vm.ChartSelectionChangedHandler -= vm_ChartSelectionChangedHandler;
                vm.ChartSplitActionEventHandler -= vm_ScrollToTopOfItemControl;
            }
            AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooking on Loaded rather than OnAttached lets the DataContext be read after it has
            // been set.
            var vm = AssociatedObject.DataContext as InvestigationViewViewModelBase;
            if (vm != null)
            {
                vm.ChartSelectionChangedHandler += vm_ChartSelectionChangedHandler;
                vm.ChartSplitActionEventHandler += vm_ScrollToTopOfItemControl;
            }
            AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }

        public ScrollIntoViewItemsControl()
        { }

        private void vm_ChartSelectionChangedHandler()
        {
            // The search stops at the first container whose chart is selected; items with no
            // container yet are skipped.
            foreach (var item in AssociatedObject.Items)
            {
                var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                if (container != null)
                {
                    var vm = container.DataContext as ChartViewModelBase;
                    if (vm != null && vm.IsSelected)
                    {
                        container.BringIntoView();
                        break;
                    }
                }
            }
        }

        private void vm_ScrollToTopOfItemControl()
        {
            var itemContol = FENROBEX.CommonUI.Utils.Common.GetScrollViewer(AssociatedObject) as ScrollViewer;
            if (itemContol != null)
            {
                foreach (var item in AssociatedObject.Items)
                {
                    var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                    if (container != null)
                    {
                        var vm = container.DataContext as ChartViewModelBase;
                        if (vm != null && vm.IsSelected)
                        {
                            // Scrolling to the bottom first makes BringIntoView scroll back up
                            // only as far as needed, which leaves the selected chart at the top
                            // edge of the viewport.
                            itemContol.ScrollToBottom();
                            container.BringIntoView();
                            break;
                        }

                    }
                }
            }
        }

        private void AssociatedObject_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var scroller = FENROBEX.CommonUI.Utils.Common.GetScrollViewer(AssociatedObject) as ScrollViewer;
            if (scroller != null)
            {
                // Delta is positive when the wheel turns away from the user, so the offset shrinks
                // and the view scrolls up. A typical notch reports 120, moving the offset by 120.
                scroller.ScrollToVerticalOffset(scroller.ContentVerticalOffset - e.Delta);
            }
        }
    }
}
