/*
 * Sizes the item containers of a ListBox so that up to three items fill its visible height, and
 * selects and scrolls to the last item when widgets are added. The CustomDashboardViewModel in the
 * ListBox's Tag raises WidgetAdded, and the same handler also runs once on the first load. The
 * sizing is recomputed on every LayoutUpdated.
 */
using FENROBEX.Client.EnergyModule.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class ItemsControlStretchItemsBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// Makes the initial select-last on Loaded run only once. It is reset only by the first
        /// DataContext change.
        /// </summary>
        private bool isLoaded = false;

        public ItemsControlStretchItemsBehavior()
        {
        }

        protected override void OnAttached()
        {
            AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            base.OnAttached();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is removed before it is added, so repeated Loaded events keep a single
            // subscription.
            CustomDashboardViewModel vm = AssociatedObject.Tag as CustomDashboardViewModel;
            vm.WidgetAdded -= Vm_WidgetAdded;
            vm.WidgetAdded += Vm_WidgetAdded;

            if (!isLoaded)
            {
                // It is called with null arguments, which the handler does not read.
                Vm_WidgetAdded(null, null);
                isLoaded = true;
            }
        }

        private void Vm_WidgetAdded(object sender, EventArgs e)
        {
            try
            {
                // An empty list gives SelectedIndex −1. Any exception from selecting or scrolling
                // is swallowed.
                AssociatedObject.SelectedIndex = AssociatedObject.Items.Count - 1;
                AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);
            }
            catch (Exception)
            {
            }
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler removes itself, so only the first DataContext change resets isLoaded.
            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
            isLoaded = false;
        }

        protected override void OnDetaching()
        {
            // Only the LayoutUpdated handler is removed here.
            AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;
            base.OnDetaching();
        }

        private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
        {
            ListBox itemsControl = AssociatedObject;
            if (itemsControl == null)
            {
                return;
            }
            
            // With ActualHeight 600, two items get 300 each. Five items get 200 each, so three
            // fill the view and the rest scroll.
            double height = itemsControl.ActualHeight;
            double newHeight = 0;

            int itemsControlItems = itemsControl.Items.Count;
            if (itemsControlItems == 0)
            {
                return;
            }

            List<ListBoxItem> container = new List<ListBoxItem>();

            double sumHeights = 0;
            foreach (var item in itemsControl.Items)
            {
                // Only items that already have a generated container are sized; others are
                // skipped.
                ListBoxItem containerItem = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (containerItem != null)
                {
                    sumHeights += containerItem.ActualHeight;
                    container.Add(containerItem);
                }
            }

            // A total of zero means the containers have not been measured yet, so sizing waits for
            // a later layout pass.
            if (sumHeights == 0)
            {
                return;
            }

            if (itemsControlItems <= 3)
            {
                newHeight = height / itemsControlItems;
                foreach (ListBoxItem container1 in container)
                {
                    // Height is assigned only when it differs, since setting it triggers another
                    // layout pass and another LayoutUpdated.
                    if (container1.IsVisible && container1.Height != newHeight)
                    {
                        container1.Height = newHeight;
                    }
                }
            }
            else
            {
                newHeight = height / 3;
                foreach (ListBoxItem container1 in container)
                {
                    if (container1.IsVisible && container1.Height != newHeight)
                    {
                        container1.Height = newHeight;
                    }
                }
            }
        }
    }
}
