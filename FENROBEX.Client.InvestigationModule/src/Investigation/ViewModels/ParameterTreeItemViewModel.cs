/*
 * Tree node for one measurement parameter data source, exposing its visibility, status text and
 * colour for binding. The node listens to the data source's visual state event, moves each
 * notification onto the dispatcher of the thread that built it, and re-raises the matching
 * property changes. Changes made through IsSeriesVisible are tagged as graph state changes, and
 * the handler ignores that tag, so the node's own edits do not come back as a second notification.
 */
using System;
using System.Windows.Media;
using System.Windows.Threading;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class ParameterTreeItemViewmodel : InvestigationValueTreeItem<MeasurementParameterDataSource>
    {
        private Dispatcher _dispatcher;

        #region ========  Constructors region  ========

        public ParameterTreeItemViewmodel(string serverURL, System.Guid compID, System.Guid chartID, System.Guid viewID, MeasurementParameterDataSource parameterSource, string displayName, CommonInvestigationTreeViewModel parentTreeItem, ChartViewModelBase chartVM, IsCheckSettings ischeckSettings = null)
            : base(serverURL, compID, chartID, viewID, InvestigationTreeItemType.ParameterItem, parameterSource, displayName, parentTreeItem, ischeckSettings)
        {
            ParentChart = chartVM;
            // Captures the dispatcher of the constructing thread. Events are later invoked on it,
            // so construction belongs on the UI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            parameterSource.VisualStateUpdatedEvent += parameterSource_VisualStateUpdatedEvent;
        }

        #endregion


        #region ========  Properties region  ========

        public virtual bool IsSeriesVisible
        {
            get
            {
                return Value.IsVisible;
            }
            set
            {
                // Tagged GraphStateChange so the event handler below skips the echo; the setter
                // raises its own notification instead.
                Value.SetIsVisible(value, DataVisualStateUpdatedEventSender.GraphStateChange, true);
                this.RaisePropertyChanged("IsSeriesVisible");
            }
        }

        public string Status => EnumHelper.Description(Value.Status);

        public bool IsStatusVisible => Value.Status != FENROBEX.Data.Common.PQZStatus.OK;

        public ChartViewModelBase ParentChart { get; private set; }

        /// <summary>
        /// A new brush is built on each read, from the source colour, or black when none is set.
        /// </summary>
        public SolidColorBrush Foreground
        {
            get
            {
                SolidColorBrush brush;
                if (Value.Color.HasValue)
                {
                    brush = new SolidColorBrush(Value.Color.Value);
                }
                else
                {
                    brush = new SolidColorBrush(Colors.Black);
                }

                return brush;
            }
        }

        public override string GetCode()
        {
            // Uses the parameter's quantity instead of the whole value, so the code is the
            // parameter item type name, an underscore and the quantity.
            return this.Type.ToString() + '_' + this.Value.Quantity.ToString();
        }

        #endregion


        #region ========  Event handlers  ========

        private void parameterSource_VisualStateUpdatedEvent(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            // Invoke blocks the raising thread until the handler has finished on the captured
            // dispatcher.
            _dispatcher.Invoke(new Action<IDataSourceBase, ChartDataVisualStateUpdatedEventArgs>(parameterSource_VisualStateUpdatedEventThreadSafe), source, args);
        }

        private void parameterSource_VisualStateUpdatedEventThreadSafe(IDataSourceBase source, ChartDataVisualStateUpdatedEventArgs args)
        {
            if (args.Source == DataVisualStateUpdatedEventSender.GraphStateChange)
            {
                return;
            }

            if (args.IsColorUpdated)
            {
                this.RaisePropertyChanged("Foreground");
            }

            if (args.IsVisibilityUpdated)
            {
                this.RaisePropertyChanged("IsSelected");
            }

            if (args.IsSeriesStatusUpdated)
            {
                this.RaisePropertyChanged("Status", "IsStatusVisible");
            }
        }
        #endregion
    }
}
