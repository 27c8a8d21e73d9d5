/*
 * Publishes the time range of the sliding window chosen in a list through the event aggregator. A
 * selection change publishes the range with ParametersForSlidingWindow set. A double-click
 * publishes it without that flag and then cancels the dialog view model held in Tag, which closes
 * the list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.PQModule.Events;
using FENROBEX.Client.PQModule.ViewModels;
using FENROBEX.Client.PQModule.ViewModels.Dialogs;

namespace FENROBEX.Client.PQModule.Behaviors
{
    public class SlidingWindowDoubleClickBehavior : Behavior<ListView>
    {
        private readonly IEventAggregator _eventAggregator;
        public SlidingWindowDoubleClickBehavior()
        {
            var serviceLocator = ServiceLocator.Current;
            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.MouseDoubleClick += OnMouseDoubleClick;
            this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SlidingWindowViewModule sw = this.AssociatedObject.SelectedValue as SlidingWindowViewModule;
            // A cleared selection or a non-window item publishes nothing.
            if (sw == null)
                return;
            SelectTimeRangeArgs args = new SelectTimeRangeArgs(sw.StartTime, sw.EndTime);
            args.IncludeSummaries = false;
            args.ParametersForSlidingWindow = true;
            _eventAggregator.GetEvent<SelectTimeRangeEvent>().Publish(args);
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SlidingWindowViewModule sw = this.AssociatedObject.SelectedValue as SlidingWindowViewModule;
            if (sw != null)
            {
                SelectTimeRangeArgs args = new SelectTimeRangeArgs(sw.StartTime, sw.EndTime);
                // ParametersForSlidingWindow keeps whatever default SelectTimeRangeArgs gives it,
                // unlike the selection handler.
                args.IncludeSummaries = false;
                _eventAggregator.GetEvent<SelectTimeRangeEvent>().Publish(args);
                ListOfSlidingWindowsViewModel viewModel = this.AssociatedObject.Tag as ListOfSlidingWindowsViewModel;
                // Called only after publishing, so the range is sent before the dialog is
                // cancelled.
                if (viewModel != null)
                    viewModel.Cancel();
            }
        }


    }
}
