/*
 * View model for an energy chart inside an investigation view, built on ParametersChartViewModel.
 * The chart's layout (magnitude/angle, real/imaginary, active/reactive/apparent or vector) is
 * stored on its EnergyParametersChartDataSource. GetChartData uses that layout to decide how many
 * points to request from the investigation service and, for vector charts, which resolution to
 * set. SplitToCharts and AddRemoveInvestigationParameters both build new chart data sources that
 * carry the layout over. The latter swaps the new source in, rebuilds the workspace and tree, then
 * requeries. Drill-in events from this view's charts turn a selected x range into a
 * From/To/Duration status message.
 */
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using DXColLib = DevExpress.Xpf.Charts;
using System.Xml.Serialization;
using FENROBEX.CommonTask;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// EnergyChartViewModel class.
    /// </summary>
    public class EnergyChartViewModel : ParametersChartViewModel
    {

        #region CTOR
        /// <summary>
        /// Runs after the base constructor has stored the chart data source. EnergyChartDataSource
        /// reads that source through an as-cast, so it is null when the source is another type.
        /// </summary>
        public EnergyChartViewModel(
            Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator,
            Microsoft.Practices.Prism.Logging.ILoggerFacade logger,
            IInvestigationService investigationService,
            IInvestigationDialogController investigationDialogController,
            ChartDataSourceBase chartDataSource,
            InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController,
            chartDataSource, parentInvestigationViewVM)
        {
            
            AvailableBehaviors = new List<Behavior>()
            {
                new EnergyChartBehavior()
            };

            DisplayMeasurementParameterSortingTypes = false;

            // bug 8796
            if (EnergyChartDataSource.IsDefaultChartLayout)
            {
                // A chart still on the default layout takes the workspace-wide energy layout from
                // the investigation settings. Charts made by SplitToCharts are marked non-default,
                // and the wizard path copies the previous flag, so a layout chosen earlier is
                // kept.
                EnergyChartLayout = FENROBEXClientWorkspace.Instance.InvestigationSettings.EnergyChartLayout;
            }

        }
        #endregion //CTOR

        #region Properties

        /// <summary>
        /// Pass-through to the chart data source, so the layout lives on the data source rather
        /// than in this view model.
        /// </summary>
        public FENROBEX.CommonUI.Enums.EnergyChartLayoutType EnergyChartLayout
        {
            get
            {
                return EnergyChartDataSource.EnergyChartLayout;
            }
            set
            {
                EnergyChartDataSource.EnergyChartLayout = value;
            }
        }

        /// <summary>
        /// Gets the ChartData as EnergyParametersChartDataSource, or null if not exist.
        /// </summary>
        public EnergyParametersChartDataSource EnergyChartDataSource
        {
            get
            {
                return _chartDataSource as EnergyParametersChartDataSource;
            }
        }

        #endregion //Properties

        /// <summary>
        /// Works out numPoints from the view's selected resolution and the layout, then queries the
        /// service with the chart's parameters and the current cancellation token. With no
        /// resolution selected, numPoints stays 0 and the resolution is left alone.
        /// </summary>
        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            // calc num of points
            int numPoints = 0;
            if (_parentInvestigationViewVM.SelectedResolution.HasValue)
            {
                // Raw is checked before the vector case, so a vector chart at raw resolution gets
                // one point without its resolution being changed.
                if (_parentInvestigationViewVM.SelectedResolution.Value == IntervalSynchronized.Raw)
                {
                    switch (EnergyChartLayout)
                    {
                        case EnergyChartLayoutType.MagnitudeAngle:
                            numPoints = Globals.NUM_LOCAL_POINTS_48;
                            break;

                        case EnergyChartLayoutType.RealImaginary:
                            numPoints = Globals.NUM_LOCAL_POINTS_48;
                            break;

                        case EnergyChartLayoutType.ActiveReactiveApparent:
                            // Only ActiveReactiveApparent asks Globals for the number of points;
                            // the other two non-vector layouts use the fixed NUM_LOCAL_POINTS_48.
                            numPoints = Globals.GetWishedNumOfPoints();
                            break;

                        case EnergyChartLayoutType.VectorChart:
                            numPoints = 1;
                            break;

                        // Any other layout leaves numPoints at 0.
                        default:
                            break;
                    }
                }
                else if (EnergyChartLayout == EnergyChartLayoutType.VectorChart)
                {
                    numPoints = 1;
                    // Outside raw resolution, a vector chart requests one point at Ten_Cycles
                    // resolution, whatever resolution the view selected.
                    _chartDataSource.SetResolution(new SyncInterval(IntervalSynchronized.Ten_Cycles));
                }
                else if (_parentInvestigationViewVM.SelectedResolution.Value == IntervalSynchronized.Ten_Cycles)
                {
                    SyncInterval i = new SyncInterval(_parentInvestigationViewVM.SelectedResolution.Value);
                    // The point count is the view span divided by the interval length, truncated:
                    // if the span were 60 s and TimeIntervalInSec 0.2, 300 points are requested.
                    // Unlike the neighbouring branches, this one does not call SetResolution.
                    numPoints = (int)((_parentInvestigationViewVM.ViewDataSource.EndTime - _parentInvestigationViewVM.ViewDataSource.StartTime).TotalSeconds / i.TimeIntervalInSec);
                }
                else
                {
                    // Any other resolution is pushed to the chart data source, and numPoints stays
                    // 0.
                    _chartDataSource.SetResolution(new SyncInterval(_parentInvestigationViewVM.SelectedResolution.Value));
                }
            }
            // query data from service.
            return await _investigationService.GetInvestigationViewChartMeasurementDataAsync(
                ParametersChartDataSource, _currentQueryCancellationTokenSource.Token, numPoints);
        }

        /// <summary>
        /// Builds one single-parameter energy chart for each parameter series in this chart, making
        /// each series visible first. An empty series list yields an empty result.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            List<ChartDataSourceBase> result = new List<ChartDataSourceBase>();

            // Split all parameters
            foreach (MeasurementParameterDataSource dataSource in ParametersChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                dataSource.SetIsVisible(true, DataVisualStateUpdatedEventSender.View, false);
                EnergyParametersChartDataSource newChartDataSource = new EnergyParametersChartDataSource(ParametersChartDataSource.ChartType);
                newChartDataSource.EnergyChartLayout = EnergyChartLayout;
                // Marked non-default so the constructor of the new chart's view model keeps the
                // copied layout instead of applying the workspace setting.
                newChartDataSource.IsDefaultChartLayout = false;
                newChartDataSource.AddDataSourceItem(dataSource);
                // set container data
                newChartDataSource.ParentViewDataSource = ParametersChartDataSource.ParentViewDataSource;
                // Each new chart gets its own clone of the display settings, so editing one
                // chart's settings does not change the others.
                newChartDataSource.ChartDisplaySettings = (ChartDisplaySettings)ParametersChartDataSource.ChartDisplaySettings.Clone();
                // add chart
                result.Add(newChartDataSource);
            }
            return result;
        }

        /// <summary>
        /// Opens the add/remove parameters wizard, seeded with this chart's components, time range,
        /// resolution, chart type and selected parameters. A null result from the wizard leaves
        /// everything as it is.
        /// </summary>
        protected override void AddRemoveInvestigationParameters()
        {
            AddInvestigationDataSource InvestigationParametersWizardSampleViewModel = new AddInvestigationDataSource();
            InvestigationParametersWizardSampleViewModel.SelectedComponents = _chartDataSource.ParentViewDataSource.SelectedComponents;
            InvestigationParametersWizardSampleViewModel.StartTime = _chartDataSource.ParentViewDataSource.StartTime;
            InvestigationParametersWizardSampleViewModel.EndTime = _chartDataSource.ParentViewDataSource.EndTime;
            InvestigationParametersWizardSampleViewModel.Resolution = _chartDataSource.ParentViewDataSource.Resolution;
            InvestigationParametersWizardSampleViewModel.ChartType = _chartDataSource.ChartType;
            InvestigationParametersWizardSampleViewModel.ComponentsNamesMap
                        = _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;
            InvestigationParametersWizardSampleViewModel.SelectedParametersPerComponent = ParametersChartDataSource.GetComponentsWithSelectedParametersContainer();

            ChartDataSourceBase newChartCandidate = InvestigationDialogController.AddRemoveInvestigationParametersWizardCommand.Invoke(InvestigationParametersWizardSampleViewModel);

            if (newChartCandidate != null)
            {
                // The replacement keeps this chart's ID, name, parent view and display settings,
                // then takes the old source's place in the view's charts container.
                newChartCandidate.ID = _chartDataSource.ID;
                newChartCandidate.DisplayName = _chartDataSource.DisplayName;
                newChartCandidate.ParentViewDataSource = _chartDataSource.ParentViewDataSource;
                newChartCandidate.ChartDisplaySettings = _chartDataSource.ChartDisplaySettings;

                newChartCandidate.ParentViewDataSource.ChartsContainer.Remove(_chartDataSource);
                newChartCandidate.ParentViewDataSource.ChartsContainer.Add(newChartCandidate);

                (newChartCandidate as EnergyParametersChartDataSource).EnergyChartLayout = EnergyChartDataSource.EnergyChartLayout;
                (newChartCandidate as EnergyParametersChartDataSource).IsDefaultChartLayout = EnergyChartDataSource.IsDefaultChartLayout;

                // Layout state has already been copied from the old source. The field is replaced
                // before CreateWorkspace and CreateTree so that both run against the new source.
                _chartDataSource = newChartCandidate;
                CreateWorkspace();
                CreateTree();

                RaisePropertyChanged("DisplayName");
                ChartOptionsEventArgs args = new ChartOptionsEventArgs()
                {
                    IsChartTitleUpdated = true,
                    // bug 2861 - just update title and not query if time not changed   
                };
                RaiseChartOptionsUpdatedEvent(args);

                // If the selected time changed, the whole view is requeried; otherwise only this
                // chart reloads its data.
                if (ParentInvestigationView.IsSelectedTimeChanged)
                {
                    // bug 2871 - need to do query to update new params
                    ParentInvestigationView.IsQueryRunning = true;
                    ParentInvestigationView.QueryCommand.Execute();
                }
                else
                {
                    GetInvestigationViewChartData(true, true);
                }
            }
        }

        /// <summary>
        /// Acts only on drill-in events that come from a chart of this view with the same chart
        /// type, and only while the view is in Intervals navigation mode.
        /// </summary>
        protected override void InvestigationDrillInEventHandler(InvestigationDrillInEventArgs drillEventArgs)
        {
            // validate that chart belongs to this view
            if (!_parentInvestigationViewVM.ValidateChartBelongsToView(drillEventArgs.SourceChartID))
            {
                return;
            }
            // check that caller chart of this chart type
            if (drillEventArgs.ChartType != ChartType)
            {
                return;
            }
            // Update only if mode is interval (view is back)
            if (_parentInvestigationViewVM.NavigationMode != NavigationModeEnum.Intervals)
            {
                return;
            }

            if (drillEventArgs.Action == DrillInAction.DrillInOut_BackStep
                || drillEventArgs.Action == DrillInAction.DrillInOut_BackSelected)   // back
            {
                // Going back clears the range message and returns the status to OK.
                StatusMessage = string.Empty;
                StatusMessageTooltip = string.Empty;
                Status = ChartDataStatus.OK;
            }
            else if (drillEventArgs.Action == DrillInAction.DrillInOut_DrillIn)  // drill-in
            {
                // A click with no drag selects zero width and is ignored.
                if (drillEventArgs.XDiagramCurrentValue == drillEventArgs.XDiagramStartValue)
                {
                    return;
                }

                PQZDateTime startInterval;
                PQZDateTime endInterval;
                // The smaller x value always maps to the start: dragging from 80 back to 20 gives
                // a start from 20 and an end from 80. Both values are mapped across LocalStartTime
                // to LocalEndTime together with XEndIntervalValue.
                if (drillEventArgs.XDiagramCurrentValue > drillEventArgs.XDiagramStartValue)
                {
                    startInterval = DateTimeUtils.MapPointIndexToPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                    endInterval = DateTimeUtils.MapPointIndexToPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                }
                else
                {
                    startInterval = DateTimeUtils.MapPointIndexToPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramCurrentValue);
                    endInterval = DateTimeUtils.MapPointIndexToPQZDateTime(LocalStartTime, LocalEndTime, drillEventArgs.XEndIntervalValue, drillEventArgs.XDiagramStartValue);
                }
                // bug 3365 there is a case that end < start - so don't do selection - and do unsync - same as if we select full range.
                if (endInterval.DateTime > startInterval.DateTime)
                {
                    // Only a range whose end is strictly after its start sets Loading and the
                    // message; otherwise the status is left unchanged.
                    Status = ChartDataStatus.Loading;
                    // Labels are translated and fall back to From, To and Duration, giving "From:
                    // <start> To: <end> Duration: <span>" with times shown without milliseconds.
                    string fromString = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_From",
                        "From") + ": ";
                    string toString = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_To",
                        "To") + ": ";
                    string durationString = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_StatusMsg_Duration",
                        "Duration") + ": ";
                    // bug 3550 fix wrong final time - use start and end time by display format and not by point index
                    StatusMessage = fromString + startInterval.DateTime.ToString(DATE_TIME_FORMAT_WITHOUT_MILLISECONDS)
                        + toString + endInterval.DateTime.ToString(DATE_TIME_FORMAT_WITHOUT_MILLISECONDS)
                        + durationString + DateTimeUtils.PQZTimeSpanToStringLiteral(
                        (endInterval - startInterval));
                    StatusMessageTooltip = string.Empty;
                }
            }

        }
    }
}
