/*
 * Drives a statistics chart: it queries statistics for the chart's data source, copies each
 * parameter's ranges, statistics and values into its StatisticsData, and can split itself into one
 * chart per series. Before each query, range auto detection is decided from the parent view's time
 * window, the AutoDetectRange request flag and the data source's MinRange and MaxRange.
 * IgnoreVMAutoDetectSettings suppresses that decision for exactly one query. UpdateData sends each
 * server group and component either to UpdateComponent or to error handling. ValidateData sets
 * series status and clears data whenever a component's result cannot be used.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Utils;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class StatisticsChartViewModel : ParametersChartViewModel
    {
        public StatisticsChartViewModel(IEventAggregator eventAggregator, ILoggerFacade logger,
            IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            AvailableBehaviors = new List<Behavior>() { new StatisticsChartBehavior() };
            // Starting at the widest possible window makes the first GetChartData see a change in
            // the parent view's window, unless the parent window equals these bounds exactly.
            LastViewStartTime = PQZDateTime.MinValue;
            LastViewEndTime = PQZDateTime.MaxValue;
        }

        /// <summary>
        /// Null when the data source is not a StatisticsChartDataSource.
        /// </summary>
        public StatisticsChartDataSource StatisticsChartDataSource => _chartDataSource as StatisticsChartDataSource;

        public PQZDateTime LastViewStartTime { get; private set; }

        public PQZDateTime LastViewEndTime { get; private set; }

        /// <summary>
        /// When true, the next GetChartData re-decides auto detection, and the flag is reset there.
        /// </summary>
        public bool AutoDetectRange { get; set; }

        /// <summary>
        /// While true, the next GetChartData keeps the data source's current AutoDetectRange
        /// setting.
        /// </summary>
        public bool IgnoreVMAutoDetectSettings { get; internal set; }

        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            if (!IgnoreVMAutoDetectSettings)
            {
                SetAutoRangeFlagAndUpdateLastViewStartAndEndTime();
            }

            // The flag is cleared on every call, so it skips the range decision for one query
            // only.
            IgnoreVMAutoDetectSettings = false;

            return await _investigationService.GetInvestigationViewChartStatisticsDataAsync(StatisticsChartDataSource, _currentQueryCancellationTokenSource.Token);
        }

        /// <summary>
        /// Re-decides auto detection only when the parent window has moved or a request is pending.
        /// It records the window and clears the request, so later queries over the same window
        /// leave auto detection off.
        /// </summary>
        private void SetAutoRangeFlagAndUpdateLastViewStartAndEndTime()
        {
            if (LastViewStartTime != StatisticsChartDataSource.ParentViewDataSource.StartTime ||
                   LastViewEndTime != StatisticsChartDataSource.ParentViewDataSource.EndTime ||
                   AutoDetectRange)
            {
                LastViewStartTime = StatisticsChartDataSource.ParentViewDataSource.StartTime;
                LastViewEndTime = StatisticsChartDataSource.ParentViewDataSource.EndTime;
                AutoDetectRange = false;

                // An explicit minimum or maximum range wins over auto detection. Example: the
                // window changed, MinRange is set and MaxRange is null, so AutoDetectRange becomes
                // false; with both null it becomes true.
                if (StatisticsChartDataSource.MinRange.HasValue || StatisticsChartDataSource.MaxRange.HasValue)
                {
                    StatisticsChartDataSource.AutoDetectRange = false;
                }
                else
                {
                    StatisticsChartDataSource.AutoDetectRange = true;
                }
            }
            else
            {
                // If everything is the same, AutoDetectRange should be false anyway, but we are setting it for safety.
                StatisticsChartDataSource.AutoDetectRange = false;
            }
        }


        protected override void AddRemoveInvestigationParameters()
        {
            // Changed parameters need a fresh range, so the next GetChartData re-decides auto
            // detection even when the time window is unchanged.
            AutoDetectRange = true;
            base.AddRemoveInvestigationParameters();
        }

        /// <summary>
        /// Data comes grouped under a string key, and each group holds component results keyed by
        /// Guid.
        /// </summary>
        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            foreach (var comps in data)
            {
                // For a failed group, the key is mapped back to its component IDs, and every
                // series of those components takes the group's status and has its data cleared.
                if (comps.Status != PQZStatus.OK)
                {
                    if (_chartDataSource.TryGetServerComponents(comps.Key, out var compIDs))
                    {
                        foreach (var id in compIDs)
                        {
                            if (ParametersChartDataSource.TryGetParameterContainer(id, out var sc))
                            {
                                foreach (var series in sc.GetParameterDataSourceList())
                                {
                                    series.Status = comps.Status;
                                    series.Data.Clear();
                                }
                            }
                        }
                    }
                    continue;
                }

                foreach (var comp in comps.Configuration)
                {
                    // Components without a parameter container in this chart are ignored.
                    if (!ParametersChartDataSource.TryGetParameterContainer(comp.Key, out var scontainer))
                    {
                        continue;
                    }

                    if (comp.Status == PQZStatus.OK)
                    {
                        UpdateComponent(scontainer, comp);
                    }
                    else
                    {
                        OnGetErrorPerComponent(scontainer, comp);
                    }
                }
            }
        }



        /// <summary>
        /// Matches each series to a statistics entry by parameter and copies that entry's results
        /// into the series' StatisticsData. Unmatched series get an error status and have their
        /// data cleared.
        /// </summary>
        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            if (!ValidateData(seriesContainer, compData, out ComponentStatisticsData statCompData))
            {
                return;
            }

            foreach (var seriesParameterDataSource in seriesContainer.GetParameterDataSourceList())
            {
                var param = seriesParameterDataSource.Parameter.Clone() as MeasurementParameterBase;

                if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.WithoutSign)
                {
                    param = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                }

                // At P15Minutes resolution the lookup uses a P30Minutes sync interval, so the
                // parameter is matched against statistics stored at 30 minutes.
                if (StatisticsChartDataSource.ParentViewDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.P15Minutes)
                {
                    param.SyncInterval = new SyncInterval(IntervalSynchronized.P30Minutes);
                }

                // Find returns null when no entry matches.
                var statisticParam = statCompData.StatisticsValues.Find(x => x.Parameter == param);
                var regularStatisticParam = statisticParam as RegularStatisticParameterValue;
                var statisticsSSDS = seriesParameterDataSource.Data as StatisticsData;

                if (statisticsSSDS != null && regularStatisticParam != null)
                {
                    seriesParameterDataSource.Status = regularStatisticParam.Status;
                    statisticsSSDS.LowRange = regularStatisticParam.LowRange;
                    statisticsSSDS.HighRange = regularStatisticParam.HighRange;
                    statisticsSSDS.RangeStatistics = regularStatisticParam.RangeStatistics;
                    statisticsSSDS.GlobalStatistics = regularStatisticParam.GlobalStatistics;
                    statisticsSSDS.Values = regularStatisticParam.Values;
                    // A missing or zero nominal leaves the series' previous Nominal unchanged.
                    if (regularStatisticParam.Parameter.Nominal.HasValue)
                    {
                        if (regularStatisticParam.Parameter.Nominal.Value != 0)
                        {
                            statisticsSSDS.Nominal = regularStatisticParam.Parameter.Nominal.Value;
                        }
                    }
                    continue;
                }

                // Reached when the data is not StatisticsData, or when the entry is missing or is
                // not a RegularStatisticParameterValue. A missing entry is reported as
                // NO_MEASUREMENTS_AVAILABLE.
                seriesParameterDataSource.Status = statisticParam?.Status ?? PQZStatus.NO_MEASUREMENTS_AVAILABLE;

                statisticsSSDS?.Clear();
            }
        }

        /// <summary>
        /// Returns true only when the component result is present, has OK status and carries
        /// ComponentStatisticsData. All checks after the null test run, and a later failing check
        /// overwrites the status set by an earlier one. Example: a non-OK result whose
        /// configuration is of another type ends with WRONG_VALUE.
        /// </summary>
        private bool ValidateData(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentStatisticsData statisticsData)
        {
            bool retVal = true;
            var allSeries = seriesContainer.GetParameterDataSourceList();

            if (compData == null)
            {
                foreach (var items in allSeries)
                {
                    items.Status = PQZStatus.NO_MEASUREMENTS_AVAILABLE;
                    items.Data.Clear();
                }

                statisticsData = null;
                return false;
            }

            if (compData.Status != PQZStatus.OK)
            {
                foreach (var items in allSeries)
                {
                    items.Status = compData.Status;
                    items.Data.Clear();
                }

                retVal = false;
            }

            if (compData.Configuration == null)
            {
                foreach (var items in allSeries)
                {
                    items.Status = PQZStatus.NO_MEASUREMENTS_AVAILABLE;
                    items.Data.Clear();
                }

                retVal = false;
            }

            // The out value can be non-null while the result is false, for example a non-OK status
            // with statistics data present.
            statisticsData = compData.Configuration as ComponentStatisticsData;

            if (statisticsData == null)
            {
                foreach (var items in allSeries)
                {
                    items.Status = PQZStatus.WRONG_VALUE;
                    items.Data.Clear();
                }

                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Creates one new statistics data source per series, each holding only that series and
        /// sharing this chart's parent view.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            var ret = new List<ChartDataSourceBase>();

            foreach (var series in ParametersChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                series.SetIsVisible(true); // Avoid Array Index Out Of Bounds exception, visibility will be updated anyway during chart generation below.

                var statistics_ParametersChartDataSource = ParametersChartDataSource as StatisticsChartDataSource;
                // The range count comes from this data source when it is a
                // StatisticsChartDataSource, otherwise from the workspace settings. Flagged data
                // inclusion comes from the workspace FlaggedDataMode, not from this chart.
                var numOfRanges = statistics_ParametersChartDataSource == null ? FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges : statistics_ParametersChartDataSource.NumOfRanges;
                var includeFlaggedData = FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggedDataMode == FlaggedDataMode.SHOW;
                var chartDataSource = new StatisticsChartDataSource(ParametersChartDataSource.ChartType, numOfRanges, includeFlaggedData);
                chartDataSource.AddDataSourceItem(series);

                chartDataSource.ParentViewDataSource = ParametersChartDataSource.ParentViewDataSource;

                // Each new chart is given a clone of the display settings rather than the shared
                // object.
                chartDataSource.ChartDisplaySettings = (ChartDisplaySettings)ParametersChartDataSource.ChartDisplaySettings.Clone();

                ret.Add(chartDataSource);
            }

            return ret;
        }

        /// <summary>
        /// Handles only events raised by this chart, of its chart type and belonging to the parent
        /// view, and only while the view is in ViewPQData mode; the base handler is not called.
        /// </summary>
        protected override void InvestigationDrillInEventHandler(InvestigationDrillInEventArgs drillEventArgs)
        {
            if (!_parentInvestigationViewVM.ValidateChartBelongsToView(drillEventArgs.SourceChartID))
            {
                return;
            }

            // Only StatisticsChart needs to handle this event
            if (drillEventArgs.ChartType != ChartType)
            {
                return;
            }

            if (_parentInvestigationViewVM.NavigationMode != NavigationModeEnum.ViewPQData)
            {
                return;
            }

            if (drillEventArgs.SourceChartID != this.ID)
            {
                return;
            }

            // After a zoom finishes, the status message is cleared and the status set to OK. Other
            // actions do nothing here.
            if (drillEventArgs.Action == DrillInAction.ZoomInFinished ||
            drillEventArgs.Action == DrillInAction.ZoomOutFinished)
            {
                StatusMessage = string.Empty;
                Status = ChartDataStatus.OK;
                StatusMessage = string.Empty;
                return;
            }
        }
    }
}
