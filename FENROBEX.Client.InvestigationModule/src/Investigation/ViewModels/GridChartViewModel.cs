/*
 * Provides the view model for a grid chart, keeping its resolution, time vector and
 * view-resolution flag on the GridChartDataSource behind the shared chart data source.
 * GetChartData picks the query resolution: the parent view's when UseViewResolution is set, or an
 * automatic one when the chart's own resolution does not fit the view's time range. It then
 * computes an optional cut count and asks the investigation service for either percentile or plain
 * measurement data. UpdateData and UpdateComponent write the results into the parameter series and
 * rebuild the percentile series. CreateWorkspace, AddRemoveInvestigationParameters and
 * SplitToCharts rebuild or copy the data source, and UpdateStatusAndStatusMessage writes the
 * status bar text from the per-series statuses.
 */
using DevExpress.Xpf.Core;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonTask;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation;
using System.ComponentModel.Composition.Primitives;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.Client.Investigation.Behaviors;
using FENROBEX.Client.Infrastructers.Data;
using System.Dynamic;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class GridChartViewModel : ParametersChartViewModel
    {
        /// <summary>
        /// Fallback cap on points per auto-sync query, used by GetAutoSyncMaxNumberOfPointsPerQuery
        /// when the configured value is zero or negative.
        /// </summary>
        private readonly int MAX_NUM_OF_POINTS = 100000;

        /// <summary>
        /// The chart data source must be a GridChartDataSource, because every property below reads
        /// through the GridChartDataSource cast, and a null cast result fails on first access.
        /// </summary>
        public GridChartViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM) :
            base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            //When it is a new grid chart - use view resolution
            if (Resolution == null)
            {
                // A grid chart with no resolution yet follows the parent view's resolution, so its
                // first GetChartData call derives one from the view.
                UseViewResolution = true;
            }
            AvailableBehaviors = new List<Behavior> { new GridChartBehavior() };
        }

        #region Properties
        /// <summary>
        /// Returns null when the chart data source is of another type. After
        /// AddRemoveInvestigationParameters replaces the data source, this and the properties below
        /// read from the new instance.
        /// </summary>
        public GridChartDataSource GridChartDataSource
        {
            get
            {
                return _chartDataSource as GridChartDataSource;
            }
        }

        /// <summary>
        /// Stored on the data source, not the view model, so SplitToCharts and the wizard path can
        /// clone it into new data sources.
        /// </summary>
        public SyncInterval Resolution
        {
            get
            {
                return GridChartDataSource.Resolution;
            }
            set
            {
                GridChartDataSource.Resolution = value;
            }
        }

        /// <summary>
        /// Filled by UpdateData with the first component's timestamps. GetChartData clears it in
        /// place before each query.
        /// </summary>
        public List<PQZDateTime> TimeVector
        {
            get
            {
                return GridChartDataSource.TimeVector;
            }
            set
            {
                GridChartDataSource.TimeVector = value;
            }
        }

        /// <summary>
        /// When true, each GetChartData call overwrites Resolution from the parent view's selected
        /// resolution.
        /// </summary>
        public bool UseViewResolution
        {
            get
            {
                return GridChartDataSource.UseViewResolution;
            }
            set
            {
                GridChartDataSource.UseViewResolution = value;
            }
        }
        #endregion

        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            // Clears the existing list in place rather than replacing it. Charts made by
            // SplitToCharts or the wizard hold their own copies and keep their timestamps.
            if (TimeVector != null)
            {
                TimeVector.Clear();
            }

            if (UseViewResolution)
            {
                // If the view's resolution is AUTO_SYNC, SetChartResolution turns it into an
                // interval of local span divided by the wished number of points.
                SetChartResolution(_parentInvestigationViewVM.SelectedResolution.Value, Globals.GetWishedNumOfPoints());
            }
            else if (Resolution != null)
            {
                // The chart's own resolution is kept only if it is valid for the view's start and
                // end times under the points-per-query cap and the maximum duration setting for
                // sub-minute resolutions.
                bool shouldUseAutoSync = !IntervalSynchronizedUtils.IsResolutionValidForGivenTimeInterval(
                    _parentInvestigationViewVM.ViewDataSource.StartTime.DateTime,
                    _parentInvestigationViewVM.ViewDataSource.EndTime.DateTime,
                    Resolution.SyncIntervalEnum,
                    GetAutoSyncMaxNumberOfPointsPerQuery(),
                    FENROBEXClientWorkspace.Instance.InvestigationSettings.MaxDurationHoursForResolutionsLessThanOneMinute
                );

                if (shouldUseAutoSync)
                {
                    // Falls back to an interval that spreads the view span over the cap. For
                    // example, a 10-day span of 864000 s with a cap of 100000 gives 8.64 s.
                    SetChartResolution(IntervalSynchronized.AUTO_SYNC, GetAutoSyncMaxNumberOfPointsPerQuery());
                }
            }

            // cutAt stays 0 unless the resolution is one of the four intervals below and the chart
            // holds more than one component. Only the plain query receives it.
            int cutAt = 0;
            if (Resolution != null)
            {
                IntervalSynchronized syncEnum = Resolution.SyncIntervalEnum;
                if (syncEnum == IntervalSynchronized.MONTH_SYNC ||
                    syncEnum == IntervalSynchronized.MONTH_3_SYNC ||
                    syncEnum == IntervalSynchronized.SECOND_250_SYNC ||
                    syncEnum == IntervalSynchronized.YEAR_SYNC
                    )
                {
                    if (IsMultipleFrequencySources())
                    {
                        SyncInterval sync = new SyncInterval(syncEnum);
                        // Number of whole intervals in the view span. The int cast truncates, so a
                        // span of 100.75 intervals gives 100.
                        cutAt = (int)((_parentInvestigationViewVM.ViewDataSource.EndTime - _parentInvestigationViewVM.ViewDataSource.StartTime).TotalSeconds / sync.TimeIntervalInSec);
                    }
                }
            }

            // Computed once and passed to whichever of the two queries runs.
            bool isGridResolutionIsLessThanOneMinute = IsGridResolutionIsLessThanOneMinute();

            // Percentile data is requested only when both the chart's display setting and the
            // global investigation setting allow it. This is the same condition UpdateComponent
            // checks before building percentile series.
            if (ChartDisplaySettings.ShowPercentileValues && FENROBEXClientWorkspace.Instance.InvestigationSettings.EnablePercentileValuesInGridChart)
            {
                return await _investigationService.GetInvestigationPercentileChartMeasurementDataAsync(ParametersChartDataSource,
                                                                                                       _currentQueryCancellationTokenSource.Token,
                                                                                                       ChartDisplaySettings.PercentileSettings.Interval,
                                                                                                       Resolution,
                                                                                                       ChartDisplaySettings.PercentileSettings.Percentile,
                                                                                                       isGridResolutionIsLessThanOneMinute);
            }

            return await _investigationService.GetInvestigationViewChartMeasurementDataAsync(ParametersChartDataSource, _currentQueryCancellationTokenSource.Token, cutAt, isGridResolutionIsLessThanOneMinute);
        }

        /// <summary>
        /// Each item is one server, keyed by its URL, holding a status and per-component data.
        /// </summary>
        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> item in data)
            {
                // When a server fails, every parameter series of each component registered under
                // that server gets the server's status and loses its points.
                if (item.Status != PQZStatus.OK) //then set quality to all parameters
                {
                    HashSet<Guid> serverComponents;
                    if (_chartDataSource.TryGetServerComponents(item.Key, out serverComponents))
                    {
                        //item.Key is serverUrl
                        foreach (Guid componentID in serverComponents)
                        {
                            ComponentParametersContainer dataContainer;
                            if (ParametersChartDataSource.TryGetParameterContainer(componentID, out dataContainer))
                            {
                                foreach (MeasurementParameterDataSource parSeries in dataContainer.GetParameterDataSourceList())
                                {
                                    parSeries.Status = item.Status;
                                    parSeries.Data.Clear();
                                }
                            }
                        }
                    }
                }
                else //get data
                {
                    // The grid's time axis comes from the first component only. If that component
                    // is not ComponentMeasurementParametersData or has no timestamps, TimeVector
                    // keeps the list cleared by GetChartData.
                    if (item.Configuration.Count() > 0)
                    {
                        ComponentMeasurementParametersData firstCompMeasurementsData = item.Configuration.First().Configuration as ComponentMeasurementParametersData;
                        if (firstCompMeasurementsData != null && firstCompMeasurementsData.DataTimeStamps != null)
                            GridChartDataSource.TimeVector = new List<PQZDateTime>(firstCompMeasurementsData.DataTimeStamps);
                    }

                    foreach (ObjectConfigurationContainer<Guid, IComponentData> compData in item.Configuration)
                    {
                        ComponentParametersContainer seriesContainer;
                        // Components returned by the server but absent from the chart data source
                        // are skipped.
                        if (ParametersChartDataSource.TryGetParameterContainer(compData.Key, out seriesContainer))
                        {
                            if (!ChartDisplaySettings.ShowPercentileValues)
                            {
                                // Drops percentile series before the update, so a chart that
                                // stopped showing percentiles carries no stale ones.
                                seriesContainer.RemovePercentileSeries();
                            }
                            UpdateComponent(seriesContainer, compData);
                        }
                    }
                }
            }
        }

        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            // The base update runs first. Percentile series are then rebuilt from scratch, because
            // PercentileParams is cleared on every call.
            base.UpdateComponent(seriesContainer, compData);

            seriesContainer.PercentileParams.Clear();

            if (ChartDisplaySettings.ShowPercentileValues && FENROBEXClientWorkspace.Instance.InvestigationSettings.EnablePercentileValuesInGridChart)
            {
                try
                {
                    ComponentMeasurementParametersData mData = compData.Configuration as ComponentMeasurementParametersData;
                    // Without a statistics container no percentile series are created, and
                    // PercentileParams stays empty.
                    if (mData != null && mData.StatisticsMeasurementContainer != null)
                    {
                        foreach (MeasurementParameterAndValues mpv in mData.StatisticsMeasurementContainer.GetAllMeasurementsParameterAndValues())
                        {
                            ParameterDescriptor pd;
                            // The percentile series reuses the descriptor of the regular series
                            // for the same parameter, or a default descriptor when the chart has
                            // no such series.
                            MeasurementParameterDataSource parameterDataSource = seriesContainer.FindParameter(mpv.MeasurementParameter);
                            if (parameterDataSource != null)
                            {
                                pd = parameterDataSource.GetDescriptor();
                            }
                            else
                            {
                                pd = new ParameterDescriptor(); ;
                            }

                            MeasurementParameterDataSource parameterSeriesDataSource = new MeasurementParameterDataSource(seriesContainer.ServerURL, seriesContainer.ComponentID, mpv.MeasurementParameter, QuantityType.Generic, pd, null, true);

                            seriesContainer.PercentileParams.Add(
                                        mpv.MeasurementParameter,
                                        parameterSeriesDataSource
                                    );

                            // Data is attached before the status check, so a failed percentile
                            // series still carries an empty SeriesData with its nominal.
                            SeriesData seriesData = new SeriesData((GalleryType?)null);
                            if (parameterSeriesDataSource.Parameter.Nominal != null)
                            {
                                seriesData.Nominal = (float)parameterSeriesDataSource.Parameter.Nominal;

                            }

                            parameterSeriesDataSource.Data = seriesData;

                            if (mpv.Status == PQZStatus.OK)
                            {
                                List<FENROBEX.CommonUI.Data.Point> points = new List<FENROBEX.CommonUI.Data.Point>();
                                // FillPoints pairs the statistics values for this parameter with
                                // the component's timestamps.
                                ParametersChartViewModel.FillPoints(ref points, mData.StatisticsMeasurementContainer.GetMeasurementValues<float>(mpv.MeasurementParameter), mData.DataTimeStamps);
                                seriesData.AssignData(points, null, false, 2000, null);
                                parameterSeriesDataSource.Data = seriesData;
                            }
                            else
                            {
                                // A failed parameter keeps its empty series and reports its own
                                // status.
                                parameterSeriesDataSource.Status = mpv.Status;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and swallowed. Percentile series added before the
                    // failure stay in PercentileParams.
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        protected override void CreateWorkspace()
        {
            // The workspace is always cleared, so a chart with no components ends up empty.
            Workspace.Clear();

            IEnumerable<Guid> comps = _chartDataSource.GetAllComponentsIDs();
            if (comps == null || comps.Count() == 0)
            {
                return;
            }

            // Series are collected per component in a fixed order: channel, network feeder and
            // custom parameters, then percentile series when shown. That order is the order in
            // which they are added to the workspace.
            List<MeasurementParameterDataSource> mDataList = new List<MeasurementParameterDataSource>();
            foreach (Guid compID in comps)
            {
                ComponentParametersContainer container;
                if (ParametersChartDataSource.TryGetParameterContainer(compID, out container))
                {
                    var channelParams = container.ChannelsParams.Values;
                    if (channelParams != null)
                    {
                        mDataList.AddRange(channelParams);
                    }

                    var networkFeedersParams = container.NetworkFeedersParams.Values;
                    if (networkFeedersParams != null)
                    {
                        mDataList.AddRange(networkFeedersParams);
                    }

                    var customParams = container.CustomParams.Values;
                    if (customParams != null)
                    {
                        mDataList.AddRange(customParams);
                    }

                    if (ChartDisplaySettings.ShowPercentileValues)
                    {
                        mDataList.AddRange(container.PercentileParams.Values);
                    }

                    // Refreshed for each container found, whether or not it contributed series.
                    container.ComponentHasAtLeastTwoFeeders = IsComponentHasAtleastTwoFeeders(container.ServerURL, container.ComponentID);
                }
            }

            foreach (MeasurementParameterDataSource mData in mDataList)
            {
                AddParameterSeriesDataSource(mData);
            }
        }

        protected override void AddRemoveInvestigationParameters()
        {
            // Seeds the wizard with the parent view's components, time range and resolution and
            // with this chart's current parameter selection.
            AddInvestigationDataSource source = new AddInvestigationDataSource();
            source.SelectedComponents = _chartDataSource.ParentViewDataSource.SelectedComponents;
            source.StartTime = _chartDataSource.ParentViewDataSource.StartTime;
            source.EndTime = _chartDataSource.ParentViewDataSource.EndTime;
            source.Resolution = _chartDataSource.ParentViewDataSource.Resolution;
            source.ChartType = _chartDataSource.ChartType;
            source.ComponentsNamesMap = _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;
            source.SelectedParametersPerComponent = ParametersChartDataSource.GetComponentsWithSelectedParametersContainer();

            // A null result leaves the chart unchanged.
            ChartDataSourceBase chartDataSource = InvestigationDialogController.AddRemoveInvestigationParametersWizardCommand(source);
            if (chartDataSource != null)
            {
                // The new data source takes over this chart's identity, name, parent view and
                // display settings, so it replaces the chart rather than adding a new one.
                chartDataSource.ID = _chartDataSource.ID;
                chartDataSource.DisplayName = _chartDataSource.DisplayName;
                chartDataSource.ParentViewDataSource = _chartDataSource.ParentViewDataSource;
                chartDataSource.ChartDisplaySettings = _chartDataSource.ChartDisplaySettings;
                GridChartDataSource gridChart = chartDataSource as GridChartDataSource;
                // Cloned so the old and new data sources do not share one SyncInterval instance.
                // Note that Resolution here still reads from the old data source, since the swap
                // happens below.
                gridChart.Resolution = (SyncInterval)Resolution.Clone(); ;
                gridChart.UseViewResolution = UseViewResolution;
                if (TimeVector != null)
                {
                    gridChart.TimeVector = new List<PQZDateTime>(TimeVector);
                }

                // Swaps the data source in the parent's chart list and then in this view model.
                // From here on, every property reads from the new GridChartDataSource.
                chartDataSource.ParentViewDataSource.ChartsContainer.Remove(_chartDataSource);
                chartDataSource.ParentViewDataSource.ChartsContainer.Add(chartDataSource);
                _chartDataSource = chartDataSource;
                CreateWorkspace();
                CreateTree();
                RaisePropertyChanged("DisplayName");
                ChartOptionsEventArgs eventArg = new ChartOptionsEventArgs();
                eventArg.IsChartTitleUpdated = true;
                RaiseChartOptionsUpdatedEvent(eventArg);

                // A changed time selection in the view re-runs the whole view query. Otherwise
                // only this chart's data is fetched again.
                if (ParentInvestigationView.IsSelectedTimeChanged)
                {
                    _parentInvestigationViewVM.IsQueryRunning = true;
                    _parentInvestigationViewVM.QueryCommand.Execute();
                }
                else
                {
                    GetInvestigationViewChartData(true, true);
                }
            }
        }

        /// <summary>
        /// Produces one grid chart per parameter series. Each new chart gets cloned display
        /// settings and resolution, a copy of the time vector and the same parent view, and the
        /// series instance itself is made visible and handed over.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            List<ChartDataSourceBase> charts = new List<ChartDataSourceBase>();
            foreach (MeasurementParameterDataSource parameterSeries in ParametersChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                parameterSeries.SetIsVisible(true);
                GridChartDataSource gridChart = new GridChartDataSource(ParametersChartDataSource.ChartType);
                gridChart.AddDataSourceItem(parameterSeries);
                gridChart.ParentViewDataSource = ParametersChartDataSource.ParentViewDataSource;
                gridChart.ChartDisplaySettings = (ChartDisplaySettings)ParametersChartDataSource.ChartDisplaySettings.Clone();
                gridChart.Resolution = (SyncInterval)Resolution.Clone();
                if (TimeVector != null)
                {
                    gridChart.TimeVector = new List<PQZDateTime>(TimeVector);
                }
                gridChart.UseViewResolution = UseViewResolution;
                charts.Add(gridChart);
            }
            return charts;
        }

        protected override void UpdateStatusAndStatusMessage()
        {
            IEnumerable<MeasurementParameterDataSource> allParameters = ParametersChartDataSource.GetAllParameterSeriesDataSourceList();
            IEnumerable<MeasurementParameterDataSource> parametersWithData = allParameters.Where(x => x.Status == PQZStatus.OK);
            // Any series whose status is not OK counts as missing data. With no series at all, the
            // OK branch is taken.
            IEnumerable<MeasurementParameterDataSource> parametersWithNoData = allParameters.Except(parametersWithData);
            if (parametersWithNoData.Count() == 0)
            {
                StatusMessage = DATA_ARRIVED_MSG;
                string totalNumberOfRows = TranslationManager.Instance.TranslateOrSetDefault("Investigation_GridChart_StatusBarTotalNumberOfRowsMsg", "Total number of rows:");
                int pointsCount = GetCurrentWorkspacePointsCountPerParameter();
                // The row count is formatted with "N0" in the localization culture. For example,
                // 12345 becomes "12,345" under an English culture.
                totalNumberOfRows = totalNumberOfRows + " " + pointsCount.ToString("N0", FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture()) + ". ";
                StatusMessage = StatusMessage + ". " + totalNumberOfRows;
                string resolution = TranslationManager.Instance.TranslateOrSetDefault("Investigation_GridChart_StatusBarResolutionMsg", "Chart resolution:");
                // Shows the translated "View" label when following the view, or the resolution
                // enum's description otherwise, and nothing after the label when Resolution is
                // null.
                if (UseViewResolution)
                {
                    string sViewResol = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_GridChartViewResolution", "View");
                    resolution = resolution + " " + sViewResol;
                }
                else if (Resolution != null)
                {
                    resolution = resolution + " " + EnumHelper.Description(Resolution.SyncIntervalEnum) + ".";
                }
                StatusMessage = StatusMessage + resolution;
                StatusMessageTooltip = DATA_ARRIVED_MSG;
                Status = ChartDataStatus.OK;
            }
            else
            {
                string sFor = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_For", "for") + ": ";
                // The failure message names only the series without data.
                string sForId = BuildErrorMessage(parametersWithNoData);
                string failMessage = string.Format(FAILED_TO_GET_DATA, sFor + sForId);
                StatusMessage = failMessage;
                StatusMessageTooltip = FAILED_TO_GET_DATA_TOOLTIP;
                // Fail when no series has data, PartialFail when some do.
                if (parametersWithData == null || parametersWithData.Count() == 0)
                {
                    Status = ChartDataStatus.Fail;
                }
                else
                {
                    Status = ChartDataStatus.PartialFail;
                }
            }
        }

        public int GetAutoSyncMaxNumberOfPointsPerQuery()
        {
            // Configured cap on points per auto-sync query. Zero or negative values fall back to
            // MAX_NUM_OF_POINTS.
            int maxNumberOfPoints = FENROBEXClientWorkspace.Instance.InvestigationSettings.GridAutoSyncChartMaxNumOfPointsPerQuery;

            if (maxNumberOfPoints <= 0)
            {
                maxNumberOfPoints = MAX_NUM_OF_POINTS;
            }

            return maxNumberOfPoints;
        }

        /// <summary>
        /// Set chart sync.
        /// if resolution is IntervalSynchronized.AUTO_SYNC, calculate resolution corresponding at wishedNumberOfPoints.
        /// </summary>
        /// <param name="resolution"></param>
        /// <param name="wishedNumberOfPoints"></param>
        public void SetChartResolution(IntervalSynchronized resolution, int wishedNumberOfPoints)
        {
            // AUTO_SYNC builds an interval from the chart's local time range. For example, 86400 s
            // over 1000 wished points gives 86.4 s.
            if (resolution == IntervalSynchronized.AUTO_SYNC)
            {
                PQZTimeSpan diff = (LocalEndTime - LocalStartTime);
                double resInSec = diff.TotalSeconds / wishedNumberOfPoints;
                Resolution = new SyncInterval(resInSec);
            }
            else
            {
                Resolution = new SyncInterval(resolution);
            }
        }

        /// <summary>
        /// Set chart Resolution using a given time span.
        /// </summary>
        /// <param name="time"></param>
        public void SetChartResolution(TimeSpan time)
        {
            // Builds the interval from the whole time span in seconds, so 90 minutes becomes 5400
            // s.
            Resolution = new SyncInterval(time.TotalSeconds);
        }

        private bool IsMultipleFrequencySources()
        {
            // Counts component IDs only, so two components on the same server also count as
            // multiple.
            return _chartDataSource.GetAllComponentsIDs().Count() > 1;
        }

        private bool IsGridResolutionIsLessThanOneMinute()
        {
            // Without a resolution, both queries receive false.
            if (Resolution == null)
            {
                return false;
            }

            switch (Resolution.SyncIntervalEnum)
            {
                // The set that returns true here also includes the month, three-month and year
                // intervals, so those resolutions pass true to the queries as well.
                case IntervalSynchronized.SECOND_1_SYNC:
                case IntervalSynchronized.SECONDS_10_SYNC:
                case IntervalSynchronized.MINUTE_HALF_SYNC:
                case IntervalSynchronized.MONTH_SYNC:
                case IntervalSynchronized.MONTH_3_SYNC:
                case IntervalSynchronized.YEAR_SYNC:
                case IntervalSynchronized.SECOND_250_SYNC:
                case IntervalSynchronized.SECONDS_50_SYNC:
                case IntervalSynchronized.CYCLE_1_SYNC:
                case IntervalSynchronized.CYCLES_10_SYNC:
                case IntervalSynchronized.CYCLES_12_SYNC:
                case IntervalSynchronized.CYCLES_15_SYNC:
                case IntervalSynchronized.CYCLES_3_SYNC:
                case IntervalSynchronized.CYCLES_6_SYNC:
                    return true;
                default:
                    return false;
            }
        }
    }
}
