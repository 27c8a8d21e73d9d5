/*
 * Lets a click inside a nested ListBox choose a sliding window and also select the surrounding
 * list entry. On preview left press it finds the data object under the pointer and stores it as
 * SelectedWindow on the summary view model held in Tag. It then selects that view model in a
 * ListBox ancestor, with ChangeCurrentTimeRangeToDefault turned off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.PQModule.ViewModels;

namespace FENROBEX.Client.PQModule.Behaviors
{
    public class SelectItemBehavior : Behavior<ListBox>
    {
        private readonly IEventAggregator _eventAggregator;
        public SelectItemBehavior()
        {
            var serviceLocator = ServiceLocator.Current;
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
        }

        void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                var p = e.GetPosition(sender as IInputElement);
                // Whatever lies under the pointer; anything other than a SlidingWindowViewModule
                // sets SelectedWindow to null.
                var talComplianceResult = Common.GetObjectDataFromPoint(AssociatedObject, p);
                // Get View Model object
                ComplianceParameterSummaryViewModel vm = this.AssociatedObject.Tag as ComplianceParameterSummaryViewModel;
                // Set selected timerange 
                vm.SelectedWindow = talComplianceResult as SlidingWindowViewModule;

                ListBox chartListBox = Common.FindVisualParent<ListBox>(this.AssociatedObject);
                if (chartListBox != null && this.AssociatedObject.Tag != null)
                {
                    if (vm != null)
                    {
                        // Turned off before the outer selection changes, so the flag is already
                        // false when the view model reacts to being selected.
                        vm.ChangeCurrentTimeRangeToDefault = false;
                    }
                    // e.Handled is not set, so the click still reaches the inner ListBox as usual.
                    chartListBox.SelectedItem = this.AssociatedObject.Tag;
                }
            }
            catch (Exception ex)
            {

            }
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            base.OnDetaching();
        }
    }
}
