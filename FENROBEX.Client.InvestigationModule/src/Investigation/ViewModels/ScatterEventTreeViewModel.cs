/*
 * Tree item for an event series in an investigation chart tree. It exposes the series' visibility
 * as a checkable property and its color as a foreground brush. The constructor captures the
 * dispatcher of the creating thread and subscribes to the series' visual-state event. The handler
 * marshals onto that dispatcher and re-raises PropertyChanged for color or visibility changes.
 */
using System.Windows.Media;
using System;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using System.Windows.Threading;


namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// ScatterEventTreeViewModel class.
    /// </summary>
    public class ScatterEventTreeViewModel : InvestigationValueTreeItem<EventsSeriesDataSource>
    {
        private Dispatcher _dispatcher;
        public ChartViewModelBase ParentChart { get; private set; }

        public virtual bool IsSeriesVisible
        {
            get
            {
                return Value.IsVisible;
            }
            set
            {
                // Sends ViewModel as the sender, so the visual-state handler skips this change and
                // PropertyChanged is raised only once, here.
                Value.SetIsVisible(value, DataVisualStateUpdatedEventSender.ViewModel, true);
                RaisePropertyChanged("IsSeriesVisible");
            }
        }

        public SolidColorBrush Foreground
        {
            get
            {
                SolidColorBrush brush;
                // With no color set on the series, black is used; a new brush is built on every
                // read.
                if (Value.Color != null)
                {
                    brush = new SolidColorBrush(Value.Color.Value);
                }
                else
                {
                    brush = new SolidColorBrush(Colors.Black); // default color - black
                }
                return brush;
            }
        }

        public ScatterEventTreeViewModel(string serverURL, Guid compID, Guid chartID, Guid viewID, EventsSeriesDataSource parameterSource, string displayName,
            CommonInvestigationTreeViewModel parentTreeItem,
            ChartViewModelBase chartVM, IsCheckSettings ischeckSettings = null,
            InvestigationTreeItemType type = InvestigationTreeItemType.EventsSeries)
            : base(serverURL, compID, chartID, viewID, type, parameterSource, displayName, parentTreeItem, ischeckSettings)
        {
            ParentChart = chartVM;
            // Must be created on the thread that owns the bound UI, because later events are
            // marshalled to this dispatcher.
            _dispatcher = Dispatcher.CurrentDispatcher;
            parameterSource.VisualStateUpdatedEvent += parameterSource_VisualStateUpdatedEvent;
        }

        void parameterSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            // Invoke is synchronous, so the thread raising the event waits until the UI thread has
            // run the handler.
            _dispatcher.Invoke(new Action<IDataSourceBase, ChartDataVisualStateUpdatedEventArgs>
                (parameterSource_VisualStateUpdatedEventThreadSafe), source, args);
        }

        void parameterSource_VisualStateUpdatedEventThreadSafe(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            // Changes this item made itself through IsSeriesVisible are ignored, so
            // PropertyChanged is not raised twice.
            if (args.Source == DataVisualStateUpdatedEventSender.ViewModel)
            {  // skip updating by myself
                return;
            }

            if (args.IsColorUpdated)
            {
                RaisePropertyChanged("Foreground");
            }

            if (args.IsVisibilityUpdated)
            {
                RaisePropertyChanged("IsSeriesVisible");
            }
        }
    }
}
