/*
 * Runs the view model behind an energy consumption screen. It shows four summary totals
 * (consumption, peak demand, power factor and cost) and a chart whose bar series and trend line
 * depend on the selected parameter and aggregation. LoadData blanks the totals and clears the
 * caches. It computes the totals on thread-pool tasks and awaits Rebuild. Rebuild cancels earlier
 * chart builds, refreshes the aggregation options on the UI dispatcher and runs RebuildChart on a
 * worker. RebuildChart fetches series through the energy communication proxy and caches them per
 * (parameter, aggregation) key under one lock. It pushes the series into ChartDataSource, which
 * the index-based accessors read back as one flat list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DevExpress.Data.Extensions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel.Consumption;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class ConsumptionViewModel : VisualStateViewModel
    {
        /// <summary>
        /// Remembers the last chosen aggregation, so UpdateAggregateOptions can reselect it when it
        /// rebuilds the option list for another parameter.
        /// </summary>
        private AggregationType _aggregateType = AggregationType.PerMeasurementPoint;
        /// <summary>
        /// Supplies the raw data, the selection time range and the billing checks. While it is
        /// null, OpenLinkCommand cannot execute.
        /// </summary>
        private IEnergyDataSource _rawDataSource;

        /// <summary>
        /// Drives which aggregations are offered, which series builder runs and whether the
        /// investigation link is enabled. It starts as Parameters[0], the consumption entry.
        /// </summary>
        private ConsumptionParameterViewModel _selectedParameter;

        /// <summary>
        /// Holds one token source per chart-rebuild task. Rebuild cancels every source here before
        /// it starts a new build, and afterwards checks its own entry to learn whether a newer
        /// build superseded it.
        /// </summary>
        private Dictionary<Task, CancellationTokenSource> _cancellationSourceMap = new Dictionary<Task, CancellationTokenSource>();

        private IDataService _service;

        /// <summary>
        /// Trend lines keyed by (parameter, aggregation). A key counts as cached only when this
        /// dictionary and _barSeriesCache both hold it.
        /// </summary>
        private Dictionary<Tuple<ParameterType, AggregationType>, SeriesBase> _seriesTrendCache = new Dictionary<Tuple<ParameterType, AggregationType>, SeriesBase>();

        /// <summary>
        /// Bar series per (parameter, aggregation). The total calculations also fill the
        /// PerMeasurementPoint entries here, so a chart build for the same key can reuse them.
        /// </summary>
        private Dictionary<Tuple<ParameterType, AggregationType>, List<SeriesBase>> _barSeriesCache = new Dictionary<Tuple<ParameterType, AggregationType>,  List<SeriesBase>>();

        /// <summary>
        /// Compare-period trend lines, filled only when the selection has compare mode on.
        /// </summary>
        private Dictionary<Tuple<ParameterType, AggregationType>, SeriesBase> _seriesTrendCompareCache = new Dictionary<Tuple<ParameterType, AggregationType>, SeriesBase>();

        /// <summary>
        /// Compare-period bar series, paired with _seriesTrendCompareCache under the same key.
        /// </summary>
        private Dictionary<Tuple<ParameterType, AggregationType>, List<SeriesBase>> _compareBarSeriesCache = new Dictionary<Tuple<ParameterType, AggregationType>, List<SeriesBase>>();

        /// <summary>
        /// Guards all four cache dictionaries, because RebuildChart and the total calculations run
        /// on thread-pool threads at the same time. The lock is held only for lookups and stores,
        /// not while series are built, so two threads may build the same key and the later store
        /// wins.
        /// </summary>
        private readonly object _cacheLock = new object();

        /// <summary>
        /// Captures the dispatcher of the thread that constructs the view model. Worker code
        /// marshals option updates, chart change notifications and property notifications back
        /// through it.
        /// </summary>
        private Dispatcher _currentDispatcher;
        private IEventAggregator _eventAggregator;

        private AggregationViewModel _selectedAggregation;

        private IEnergyCommunication _energyCommunication;

        public ConsumptionViewModel(IEnergyCommunication energyCommunication, IEnergyDataSource ds, IDataService service, IEventAggregator ea)
        {
            _energyCommunication = energyCommunication;
            _service = service;

            AggregateOptions = new ObservableCollection<AggregationViewModel>();
            _currentDispatcher = Dispatcher.CurrentDispatcher;
            // LoadData addresses these entries by position. Index 0 is Consumption, 1 PeakDemand,
            // 2 PowerFactor and 3 Cost, so reordering them changes which total lands in which
            // tile.
            Parameters = new ObservableCollection<ConsumptionParameterViewModel>()
            {
                new ConsumptionParameterViewModel
                {
                    Type = ParameterType.Consumption
                },
                new ConsumptionParameterViewModel
                {
                    Type = ParameterType.PeakDemand
                },
                new ConsumptionParameterViewModel
                {
                    Type = ParameterType.PowerFactor
                },
                new ConsumptionParameterViewModel
                {
                    Type = ParameterType.Cost                         
                }
            };

            _eventAggregator = ea;
            _selectedParameter = Parameters[0];
            _rawDataSource = ds;
            ChartDataSource = new ConsumptionDataSource();
            // The command is enabled only when a raw data source exists and the selected parameter
            // is not Cost. The SelectedParameter setter calls RaiseCanExecuteChanged so the view
            // re-queries this predicate.
            OpenLinkCommand = new DelegateCommand(OpenInvestigation, () =>
            {
                if (_rawDataSource == null)
                {
                    return false;
                }
                if (_selectedParameter.Type == ParameterType.Cost)
                {
                    return false;
                }
                return true;
            });
            // Must run after _selectedParameter is assigned, because UpdateAggregateOptions
            // switches on its Type. Here it fills the options for Consumption.
            UpdateAggregateOptions();
        }

        public DelegateCommand OpenLinkCommand { get; set; }

        /// <summary>
        /// Returns units only for bar indices, that is for indices below the bar series count.
        /// Trend and compare indices give an empty string even though GetSeriesByIndex could
        /// resolve them. For example, with 3 bars, index 3 returns "".
        /// </summary>
        public string GetUnits(int seriesIndex)
        {
            string units = string.Empty;
            if (ChartDataSource.Series.Count() > seriesIndex)
            {
                units = GetSeriesByIndex(seriesIndex).Units;
            }
            return units;
        }

        /// <summary>
        /// Resolves the flat index through GetSeriesByIndex and renders that series' values as
        /// text. An index that resolves to nothing, or any exception, yields an empty string, and
        /// the exception is logged.
        /// </summary>
        public string GeSeries(int seriesIndex)
        {
            string result = string.Empty;
            try
            {
                SeriesBase series = GetSeriesByIndex(seriesIndex);
                result = series != null ? EnergyChartUtils.GetValuesAsString(series) : string.Empty;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// True only in compare mode, for indices in the compare bar range [count, 2*count) or at
        /// 2*count+1, the compare trend. With 3 bars, indices 3, 4, 5 and 7 give true, while 0 to 2
        /// and the main trend at 6 give false.
        /// </summary>
        public bool GetCompare(int seriesIndex)
        {
            bool result = false;

            SeriesBase series = null;

            try
            {
                if (ChartDataSource.CompareTo)
                {
                    int count = ChartDataSource.Series.Count();
                    if (seriesIndex >= count && seriesIndex < count * 2)
                    {
                        series = ChartDataSource.CompareToSeries.ElementAt(seriesIndex - count);
                    }
                    else if (seriesIndex == count * 2 + 1)
                    {
                        series = ChartDataSource.CompareToTrend;
                    }
                }

                if (series != null)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Maps one flat index onto the chart. With compare mode on, the order is bars 0..count-1,
        /// then compare bars count..2*count-1, then the trend at 2*count and the compare trend at
        /// 2*count+1. With compare mode off, the order is bars, then the trend at count. Any other
        /// index gives null. For example, with 2 bars and compare mode, indices 0 and 1 are bars, 2
        /// and 3 are compare bars, 4 is the trend and 5 is the compare trend.
        /// </summary>
        private SeriesBase GetSeriesByIndex(int seriesIndex, bool isCompare = false)
        {
            SeriesBase result = null;
            if (ChartDataSource.CompareTo)
            {
                int count = ChartDataSource.Series.Count();
                if (seriesIndex >= 0 && seriesIndex < count)
                {
                    result = ChartDataSource.Series.ElementAt(seriesIndex);
                }
                else if (seriesIndex >= count && seriesIndex < count * 2)
                {
                    // ElementAt throws if CompareToSeries has fewer entries than Series. GeSeries
                    // and GetCompare catch and log that exception.
                    result = ChartDataSource.CompareToSeries.ElementAt(seriesIndex - count);
                }
                else if (seriesIndex == count * 2)
                {
                    result = ChartDataSource.Trend;
                }
                else if (seriesIndex == count * 2 + 1)
                {
                    result = ChartDataSource.CompareToTrend;
                }
            }
            else if (ChartDataSource.Series.Count() > seriesIndex)
            {
                result = ChartDataSource.Series.ElementAt(seriesIndex);
            }
            else if (ChartDataSource.Series.Count() == seriesIndex)
            {
                result = ChartDataSource.Trend;
            }

            return result;
        }

        /// <summary>
        /// Publishes a module switch to the investigation module, carrying the current selection's
        /// time range and the parameter map. When CreateParameters returns an empty map, for Cost
        /// or a null selection, nothing is published.
        /// </summary>
        private void OpenInvestigation()
        {
            try
            {
                // Item1 and Item2 of the returned pair become the start and end of the
                // investigation arguments.
                var timeRange = _rawDataSource.SelectionResolution.GetUTCTimeRange(false);
                var parameters = CreateParameters();
                if (parameters.Count > 0)
                {
                    var args = new CreateInvestigationBasedOnParametersArgs(timeRange.Item1, timeRange.Item2, parameters);
                    var e = new SwitchModulesEventsArgs("InvestigationModule", args);
                    _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(e);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Picks the chart display type from the selected parameter. Consumption maps to
        /// ValuesAsXAxisVsTime, PeakDemand and PowerFactor map to ColumnsModeData, and Cost or a
        /// null selection gives an empty map. The map's key count is what OpenInvestigation tests.
        /// </summary>
        private Dictionary<ChartDisplayType, List<MeasurementParameterBase>> CreateParameters()
        {
            Dictionary<ChartDisplayType, List<MeasurementParameterBase>> parameters = new Dictionary<ChartDisplayType, List<MeasurementParameterBase>>();
            if (_selectedParameter != null)
            {
                switch (_selectedParameter.Type)
                {
                    case ParameterType.Cost:
                        break;
                    case ParameterType.Consumption:
                        List<MeasurementParameterBase> value = new List<MeasurementParameterBase>();
                        parameters[ChartDisplayType.ValuesAsXAxisVsTime] = value;
                        break;
                    case ParameterType.PeakDemand:
                        List<MeasurementParameterBase> values = new List<MeasurementParameterBase>();
                        parameters[ChartDisplayType.ColumnsModeData] = values;
                        break;
                    case ParameterType.PowerFactor:
                        List<MeasurementParameterBase> powers = new List<MeasurementParameterBase>();
                        parameters[ChartDisplayType.ColumnsModeData] = powers;
                        break;
                    default:
                        break;
                }
            }
            return parameters;
        }

        /// <summary>
        /// Full refresh entry point. It is async void, so callers cannot await it, and every
        /// exception is caught and logged here. The cost total is awaited first. The other three
        /// totals then start in parallel with the chart rebuild, and the SelectedParameter
        /// notification is raised only after all of them finish.
        /// </summary>
        public async void LoadData()
        {
            try
            {
                this.VisualState = WizardVisualState.Visible;
                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");

                // Blanks all four summary tiles while the new values are computed.
                Parameters[0].Value = null;
                Parameters[1].Value = null;
                Parameters[2].Value = null;
                Parameters[3].Value = null;

                // Clearing first makes the totals and the chart fetch fresh series instead of
                // reusing entries from the previous selection.
                ClearCache();

                ConsumptionRawData data = _rawDataSource.GetData();
                List<Task> taskList = new List<Task>();

                // If the billing check of the selected feeders passes, cost is computed. Otherwise
                // Cost cannot stay selected, so the selection falls back to Consumption and the
                // cost tile stays empty.
                if (EnergyUtils.CheckBillingOfSelectedFeedersAreOK(_rawDataSource, Parameters[3]))
                {
                    // GetTotalCost blocks on network calls, so it runs on the thread pool. It is
                    // awaited before the other tasks start.
                    Parameters[3].Value = await Task.Run(() => GetTotalCost());
                }
                else
                {
                    if (_selectedParameter == Parameters[3])
                    {
                        // Assigning the field bypasses the setter, so no Rebuild and no CanExecute
                        // refresh happen here. The Rebuild below reads the new field, and the
                        // notification at the end updates the binding.
                        _selectedParameter = Parameters[0];
                    }
                    Parameters[3].Value = null;
                }

                // These token sources are not added to _cancellationSourceMap, so a later Rebuild
                // does not cancel the total calculations.
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                Task consumptionTask = Task.Run(() =>
                {
                    // Runs concurrently with the chart rebuild. Both may build the
                    // Consumption/PerMeasurementPoint cache entry, and the later store wins.
                    Parameters[0].Value = GetTotalConsumptionFormattedValue();
                }, cancellationTokenSource.Token);
                taskList.Add(consumptionTask);

                cancellationTokenSource = new CancellationTokenSource();
                Task peakDemandTask = Task.Run(() =>
                {
                    Parameters[1].Value = GetPeakDemandFormattedValue(data);
                }, cancellationTokenSource.Token);
                taskList.Add(peakDemandTask);

                cancellationTokenSource = new CancellationTokenSource();
                Task powerFactorTask = Task.Run(() =>
                {
                    Parameters[2].Value = GetTotalPF();
                }, cancellationTokenSource.Token);
                taskList.Add(powerFactorTask);

                // The chart rebuild runs while the three total tasks proceed, and both finish
                // before the final notification.
                await Rebuild();
                await Task.WhenAll(taskList.ToArray());

                // Raised on the UI dispatcher so bindings re-read the selection, including the
                // case where the cost fallback above changed it.
                _currentDispatcher.Invoke(new Action(() =>
                {
                    RaisePropertyChanged("SelectedParameter");
                }));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        public ObservableCollection<ConsumptionParameterViewModel> Parameters { get; set; }
        public ObservableCollection<AggregationViewModel> AggregateOptions { get; set; }

        /// <summary>
        /// A non-null value records its aggregation type and starts Rebuild without awaiting it, so
        /// the setter returns before the chart is rebuilt. Setting null only clears the field.
        /// </summary>
        public AggregationViewModel SelectedAggregation
        {
            get
            {
                return _selectedAggregation;
            }
            set
            {
                _selectedAggregation = value;
                if (value != null)
                {
                    _aggregateType = value.Aggregation;
                    // Rebuild runs with updateAggregation true, so UpdateAggregateOptions
                    // recreates the option list and raises SelectedAggregation again.
                    Rebuild();
                }
            }
        }

        public ConsumptionDataSource ChartDataSource { get; set; }

        /// <summary>
        /// Refreshes the command's enabled state before rebuilding, because the Cost parameter
        /// disables the investigation link.
        /// </summary>
        public ConsumptionParameterViewModel SelectedParameter
        {
            get
            {
                return _selectedParameter;
            }
            set
            {
                _selectedParameter = value;
                this.OpenLinkCommand.RaiseCanExecuteChanged();
                Rebuild();
            }
        }

        /// <summary>
        /// Shows the busy overlay and cancels older builds. It then refreshes the aggregation
        /// options on the UI thread and runs RebuildChart on a worker. It hides the overlay only if
        /// this build was not cancelled in the meantime.
        /// </summary>
        private async Task Rebuild(bool updateAggregation = true)
        {
            this.VisualState = WizardVisualState.Visible;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");

            // Cancelling every registered source makes an in-flight RebuildChart stop at its next
            // token check, so an older build does not fire chart changes after a newer one.
            await CancelRunningTask();

            if (!EnergyUtils.CheckBillingOfSelectedFeedersAreOK(_rawDataSource, null))
            {
                // With a failing billing check, the first option is forced before the option list
                // is refreshed. UpdateAggregateOptions may then replace it.
                _selectedAggregation = this.AggregateOptions[0];
            }
            if (updateAggregation)
            {
                // Invoke blocks until the options are rebuilt on the UI thread, because they live
                // in a bound ObservableCollection. The worker started next reads the
                // _selectedAggregation that this step sets.
                _currentDispatcher.Invoke(new Action(UpdateAggregateOptions));
            }

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            // The parameter and aggregation are read when the lambda runs on the worker. The same
            // token goes to Task.Run, which skips a task cancelled before it starts, and to
            // RebuildChart for its own checks.
            Task currentTask = Task.Run(() => RebuildChart(_selectedParameter.Type, _selectedAggregation.Aggregation, cancellationTokenSource.Token), cancellationTokenSource.Token);
            UpdateCancellationTokenMap(currentTask, cancellationTokenSource);

            await Task.WhenAll(new List<Task>() { currentTask });

            // A cancelled source means a newer Rebuild has taken over. Returning here leaves the
            // overlay visible for that newer build to hide.
            if (_cancellationSourceMap.TryGetValue(currentTask, out CancellationTokenSource cts))
            {
                //Task has been cancelled.
                if (cts.IsCancellationRequested)
                {
                    return;
                }
            }

            this.VisualState = WizardVisualState.Hidden;
            this.NotificationMessage = string.Empty;
        }

        /// <summary>
        /// Recreates the aggregation choices for the selected parameter. It keeps the previous
        /// aggregation when that aggregation is still allowed and enabled, and falls back to the
        /// first option otherwise. For example, if PerCharge was chosen and PowerFactor is
        /// selected, only PerMeasurementPoint is offered, so it becomes the selection and
        /// _aggregateType.
        /// </summary>
        private void UpdateAggregateOptions()
        {
            try
            {
                AggregateOptions.Clear();
                // Captured before the list is rebuilt, because the loop compares each option
                // against the previous choice.
                AggregationType old = _aggregateType;
                HashSet<AggregationType> allowedOptions = new HashSet<AggregationType>();

                switch (_selectedParameter.Type)
                {
                    case ParameterType.Consumption:
                        allowedOptions = new HashSet<AggregationType>()
                        {
                            AggregationType.PerMeasurementPoint,
                            AggregationType.PerTariff,
                            AggregationType.PerShift
                        };
                        break;
                    case ParameterType.PeakDemand:
                        allowedOptions = new HashSet<AggregationType>()
                        {
                            AggregationType.PerMeasurementPoint,
                            AggregationType.PerShift,
                        };
                        break;
                    case ParameterType.PowerFactor:
                        allowedOptions = new HashSet<AggregationType>()
                        {
                            AggregationType.PerMeasurementPoint
                        };
                        break;
                    case ParameterType.Cost:
                        allowedOptions = new HashSet<AggregationType>()
                        {
                            AggregationType.PerMeasurementPoint,
                            AggregationType.PerTariff,
                            AggregationType.PerShift,
                            AggregationType.PerCharge
                        };
                        break;
                    default:
                        break;
                }

                AggregationViewModel last = default;
                // This fixed list sets the display order, and allowedOptions only filters it.
                // PerMeasurementPoint comes first in every allowed set and never receives the
                // billing check, so the fallback below picks it.
                List<AggregationType> values = new List<AggregationType>() { AggregationType.PerMeasurementPoint, AggregationType.PerTariff, AggregationType.PerShift, AggregationType.PerCharge };
                foreach (AggregationType option in values)
                {
                    if (!allowedOptions.Contains(option))
                    {
                        continue;
                    }
                    AggregationViewModel model = new AggregationViewModel(option);
                    if (IsBillingAggragationType(option))
                    {
                        // The billing check receives the option model and may turn it off. The
                        // IsEnabled test below then skips a disabled previous choice.
                        EnergyUtils.CheckBillingOfSelectedFeedersAreOK(_rawDataSource, model);
                    }
                    AggregateOptions.Add(model);
                    if (old == option && model.IsEnabled)
                    {
                        last = AggregateOptions.Last();
                    }
                }

                // An unknown parameter type leaves allowedOptions empty, so no options are added
                // and _selectedAggregation keeps its old value.
                if (last != null)
                {
                    _selectedAggregation = last;
                }
                else if (AggregateOptions.Count > 0)
                {
                    _selectedAggregation = AggregateOptions.First();
                    _aggregateType = _selectedAggregation.Aggregation;
                }

                // Raised because _selectedAggregation was set through the field, which bypasses
                // the setter and its Rebuild.
                RaisePropertyChanged("SelectedAggregation");
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// PerTariff, PerShift and PerCharge depend on billing data. PerMeasurementPoint and any
        /// other value do not.
        /// </summary>
        private bool IsBillingAggragationType(AggregationType item)
        {
            switch (item)
            {
                case AggregationType.PerMeasurementPoint:
                    break;
                case AggregationType.PerTariff:
                case AggregationType.PerShift:
                case AggregationType.PerCharge:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Runs on a worker thread. It looks up or builds the bar series and trend for the key,
        /// builds compare series when compare mode is on, stores them in ChartDataSource and then
        /// notifies the view on the UI thread.
        /// </summary>
        private void RebuildChart(ParameterType prmType, AggregationType aggregationType, CancellationToken token)
        {
            try
            {
                // The data is cleared before the early returns. Those returns skip FireChanges, so
                // the view is not told about the cleared data.
                ChartDataSource.CleanData();

                if (_selectedParameter == null)
                {
                    return;
                }

                var data = _rawDataSource.GetData();

                if (ChartDataSource.CompareTo)
                {
                    var cData = _rawDataSource.GetCompareToData();
                }

                var seriesKey = new Tuple<ParameterType, AggregationType>(prmType, aggregationType);
                List<SeriesBase> barSeries = null;

                SeriesBase trend = null;

                // Cancellation is checked before the cache work, after the main series, and before
                // the view is notified. A cancelled run can still have assigned Series and Trend,
                // but it does not fire changes.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                bool cached;
                lock (_cacheLock)
                {
                    // Because of the short-circuit, the trend is looked up only when bars exist,
                    // and a key counts as cached only when both dictionaries hold it.
                    cached = _barSeriesCache.TryGetValue(seriesKey, out barSeries) && _seriesTrendCache.TryGetValue(seriesKey, out trend);
                }
                if (!cached)
                {
                    var localBarseries = new List<SeriesBase>();
                    // Built outside the lock because CreateSeries blocks on network calls. Holding
                    // the lock here would stall the total calculations.
                    var localTrend = CreateSeries(ref localBarseries, prmType, aggregationType);
                    barSeries = localBarseries;
                    trend = localTrend;
                    lock (_cacheLock)
                    {
                        _barSeriesCache[seriesKey] = barSeries;
                        _seriesTrendCache[seriesKey] = localTrend;
                    }
                }

                if (token.IsCancellationRequested)
                {
                    return;
                }

                ChartDataSource.Series = barSeries;
                ChartDataSource.ResolutionObject = _rawDataSource.SelectionResolution;
                ChartDataSource.Trend = trend;

                // The compare series use the compare proxy (isCompare true) and are cached
                // separately under the same key.
                if (ChartDataSource.ResolutionObject.CompareTo)
                {
                    SeriesBase localTrendCompare = null;
                    List<SeriesBase> localCompareBarSeries = null;

                    bool compareCached;
                    lock (_cacheLock)
                    {
                        compareCached = _compareBarSeriesCache.TryGetValue(seriesKey, out localCompareBarSeries) && _seriesTrendCompareCache.TryGetValue(seriesKey, out localTrendCompare);
                    }
                    if (!compareCached)
                    {
                        var localCompareSeries = new List<SeriesBase>();
                        localTrendCompare = CreateSeries(ref localCompareSeries, prmType, aggregationType, true);
                        localCompareBarSeries = localCompareSeries;
                        lock (_cacheLock)
                        {
                            _compareBarSeriesCache[seriesKey] = localCompareSeries;
                            _seriesTrendCompareCache[seriesKey] = localTrendCompare;
                        }
                    }

                    ChartDataSource.CompareToSeries = localCompareBarSeries;
                    ChartDataSource.CompareToTrend = localTrendCompare;
                }

                if (token.IsCancellationRequested)
                {
                    return;
                }

                // Invoke makes the worker wait while the chart data source raises its change
                // notifications on the UI thread.
                _currentDispatcher.Invoke(new Action(() =>
                {
                    ChartDataSource.FireChanges();
                }));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Empties all four caches under the lock, so no total or chart build sees a mix of old and
        /// new entries.
        /// </summary>
        private void ClearCache()
        {
            lock (_cacheLock)
            {
                _seriesTrendCompareCache.Clear();
                _seriesTrendCache.Clear();
                _barSeriesCache.Clear();
                _compareBarSeriesCache.Clear();
            }
        }

        /// <summary>
        /// Copies a SeriesData into a new EnergySeries with a zero compare offset. A null input
        /// gives null.
        /// </summary>
        private static EnergySeries CreateSeries(SeriesData series, EnergySeriesType type, UnitsEnum units)
        {
            if (series == null)
            {
                return null;
            }

            return new EnergySeries()
            {
                CompareOffset = default(TimeSpan),
                Name = series.Name,
                Color = series.Color,
                SeriesType = type,
                Values = series.Values,
                UnitsCaption = series.Units,
                SeriesUnits = units
            };
        }

        /// <summary>
        /// Appends bars to the caller's list, which is never reassigned, and returns the trend. It
        /// blocks on the async builders with Result, so it must run off the UI thread. An unknown
        /// type gives a null trend and no bars.
        /// </summary>
        private SeriesBase CreateSeries(ref List<SeriesBase> barSeries, ParameterType type, AggregationType aggregationType, bool isCompare = false)
        {
            SeriesBase trend = null;
            switch (type)
            {
                case ParameterType.Consumption:
                    trend = CreateConsumption(barSeries, aggregationType, isCompare).Result;
                    break;
                case ParameterType.PeakDemand:
                    trend = CreatePeakDemand(barSeries, aggregationType, isCompare).Result;
                    break;
                case ParameterType.PowerFactor:
                    trend = CalculatePF(barSeries, aggregationType, isCompare);
                    break;
                case ParameterType.Cost:
                    trend = CalculateCost(barSeries, aggregationType, isCompare).Result;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// The cost bars come from the cost series for the chosen grouping. The trend line is
        /// consumption summed across all feeders.
        /// </summary>
        private async Task<SeriesBase> CalculateCost(List<SeriesBase> series, AggregationType aggregationType, bool isCompare)
        {
            series.AddRange(await GetCostSeriesDataAsBars(aggregationType, isCompare));

            MeasurementParameterBase parameter = EnergyUtils.CreateConsumptionParameter(_energyCommunication.GetProxy(false).GetSyncInterval());
            return GetParameterAsTrend(parameter, TranslationManager.Instance.TranslateOrSetDefault("Energy_ConsumptionSeriesCaption", "Consumption"), isCompare);
        }

        /// <summary>
        /// Bars come from raw power-factor data, and only for PerMeasurementPoint, so any other
        /// aggregation yields no bars. The trend is demand summed across feeders.
        /// </summary>
        private SeriesBase CalculatePF(List<SeriesBase> series, AggregationType aggregationType, bool isCompare)
        {
            series.AddRange(GetPFSeriesDataAsBars(_rawDataSource.GetData(), aggregationType));

            MeasurementParameterBase parameter = EnergyUtils.CreateDemandParameter(_energyCommunication.GetProxy(false).GetSyncInterval());
            return GetParameterAsTrend(parameter, TranslationManager.Instance.TranslateOrSetDefault("Energy_DemandSeriesCaption", "Demand"), isCompare);
        }

        /// <summary>
        /// The bars show demand and the trend shows consumption, the reverse of CreateConsumption.
        /// </summary>
        private async Task<SeriesBase> CreatePeakDemand(List<SeriesBase> series, AggregationType aggregationType, bool isCompare)
        {
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
            parameters.Add(EnergyUtils.CreateDemandParameter(_energyCommunication.GetProxy(false).GetSyncInterval()));
            series.AddRange(await GetSeriesDataAsBars(parameters, isCompare, aggregationType));

            MeasurementParameterBase parameter = EnergyUtils.CreateConsumptionParameter(_energyCommunication.GetProxy(false).GetSyncInterval());
            return GetParameterAsTrend(parameter, TranslationManager.Instance.TranslateOrSetDefault("Energy_ConsumptionSeriesCaption", "Consumption"), isCompare);
        }

        /// <summary>
        /// The bars show consumption per the chosen grouping and the trend shows demand summed
        /// across feeders.
        /// </summary>
        private async Task<SeriesBase> CreateConsumption(List<SeriesBase> series, AggregationType aggregationType, bool isCompare)
        {
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
            parameters.Add(EnergyUtils.CreateConsumptionParameter(_energyCommunication.GetProxy(false).GetSyncInterval()));
            series.AddRange(await GetSeriesDataAsBars(parameters, isCompare, aggregationType));

            MeasurementParameterBase parameter = EnergyUtils.CreateDemandParameter(_energyCommunication.GetProxy(false).GetSyncInterval());
            return GetParameterAsTrend(parameter, TranslationManager.Instance.TranslateOrSetDefault("Energy_DemandSeriesCaption", "Demand"), isCompare);
        }

        /// <summary>
        /// Builds one series per ChartPFParameter entry, labelled with the PERCENT_IND unit
        /// description. Tariff, shift and other aggregations return an empty list.
        /// </summary>
        private IEnumerable<SeriesBase> GetPFSeriesDataAsBars(ConsumptionRawData data, AggregationType aggregationType)
        {
            List<SeriesBase> bars = new List<SeriesBase>();
            switch (aggregationType)
            {
                case AggregationType.PerMeasurementPoint:
                    foreach (var kvp in data.ChartPFParameter)
                    {
                        SeriesBase bar = CreateSingleChartSeries(data, kvp, FENROBEX.Translator.EnumHelper.Description(UnitsEnum.PERCENT_IND));
                        bars.Add(bar);
                    }
                    break;

                case AggregationType.PerTariff:
                case AggregationType.PerShift:
                default:
                    break;
            }

            return bars;
        }

        /// <summary>
        /// The aggregation picks the second grouping level: tariffs, shifts, or feeders by default.
        /// The result starts as GENERAL_ERROR, so only an OK response adds series, and any
        /// exception leaves the list empty and is logged.
        /// </summary>
        private async Task<IEnumerable<SeriesBase>> GetSeriesDataAsBars(List<MeasurementParameterBase> parameters, bool isCompare, AggregationType aggregateType)
        {
            List<SeriesBase> sdata = new List<SeriesBase>();
            try
            {
                FENROBEXResultStatusPair<List<SeriesBase>> result = new FENROBEXResultStatusPair<List<SeriesBase>>(null, PQZStatus.GENERAL_ERROR);
                switch (aggregateType)
                {
                    case AggregationType.PerTariff:
                        result = await _energyCommunication.GetProxy(isCompare)?.GetEnergyMeasurementSeries(GroupingType.Loads, GroupingType.ElectricityTariffs, parameters, false);
                        break;

                    case AggregationType.PerShift:
                        result = await _energyCommunication.GetProxy(isCompare)?.GetEnergyMeasurementSeries(GroupingType.Loads, GroupingType.Shifts, parameters, false);
                        break;

                    case AggregationType.PerMeasurementPoint:
                    default:
                        result = await _energyCommunication.GetProxy(isCompare)?.GetEnergyMeasurementSeries(GroupingType.Loads, GroupingType.Feeders, parameters, false);
                        break;
                }

                if (result.ResponseStatus == PQZStatus.OK)
                {
                    // Series with no values, or with only zeros, are dropped. For example, [0, 0,
                    // 0] and [] are dropped while [0, 1.5] is kept.
                    sdata.AddRange(result.Response.Where(x => x.Values.Any(y => y != 0)));
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return sdata;
        }

        /// <summary>
        /// Four aggregations map to a cost grouping. Any other value leaves the status at
        /// GENERAL_ERROR and returns an empty list. Unlike the measurement bars, zero-valued cost
        /// series are kept.
        /// </summary>
        private async Task<IEnumerable<SeriesBase>> GetCostSeriesDataAsBars(AggregationType aggregationType, bool isCompare)
        {
            List<SeriesBase> sdata = new List<SeriesBase>();
            try
            {
                FENROBEXResultStatusPair<List<SeriesBase>> result = new FENROBEXResultStatusPair<List<SeriesBase>>(null, PQZStatus.GENERAL_ERROR);

                switch (aggregationType)
                {
                    case AggregationType.PerMeasurementPoint:
                        result = await _energyCommunication.GetProxy(isCompare)?.GetEnergyCostSeries(GroupingType.Loads, GroupingType.Feeders, null, false);
                        break;
                    case AggregationType.PerTariff:
                        result = await _energyCommunication.GetProxy(isCompare)?.GetEnergyCostSeries(GroupingType.Loads, GroupingType.ElectricityTariffs, null, false);
                        break;
                    case AggregationType.PerShift:
                        result = await _energyCommunication.GetProxy(isCompare)?.GetEnergyCostSeries(GroupingType.Loads, GroupingType.Shifts, null, false);
                        break;
                    case AggregationType.PerCharge:
                        result = await _energyCommunication.GetProxy(isCompare)?.GetEnergyCostSeries(GroupingType.Loads, GroupingType.BillingRelatedTariff, null, false);
                        break;
                }

                if (result.ResponseStatus == PQZStatus.OK)
                {
                    sdata.AddRange(result.Response);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return sdata;
        }

        /// <summary>
        /// Fetches the parameter grouped by feeders and sums the feeder series element-wise into
        /// one trend. Timestamps, units and color come from the first series. It blocks on
        /// task.Result. A non-OK status or an empty response gives a trend that has a name but no
        /// points.
        /// </summary>
        private SeriesBase GetParameterAsTrend(MeasurementParameterBase parameter, string paramName, bool isCompare)
        {
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>() { parameter };
            Task<FENROBEXResultStatusPair<List<SeriesBase>>> task = _energyCommunication. GetProxy(isCompare).GetEnergyMeasurementSeries(GroupingType.Loads, GroupingType.Feeders, parameters, false);

            SeriesDateTime trend = new SeriesDateTime();
            trend.Name = paramName;
            if (task.Result.ResponseStatus == PQZStatus.OK)
            {
                SeriesDateTime ss;
                if (task.Result.Response.Count > 0)
                {
                    ss = task.Result.Response[0] as SeriesDateTime;
                    trend.TimeStamps.AddRange(ss.TimeStamps);
                    trend.Units = ss.Units;
                    trend.Color = ss.Color;
                    trend.Values.AddRange(ss.Values);
                }

                // For example, first [1, 2, 3] plus [10, 20] gives [11, 22, 3]. Adding [1, 1, 1,
                // 1] then gives [12, 23, 4], and the fourth value is ignored.
                for (int i = 1; i < task.Result.Response.Count; i++)
                {
                    ss = task.Result.Response[i] as SeriesDateTime;
                    // The length of the first series sets how many points are summed; later series
                    // are read up to that count or their own length, whichever is smaller.
                    for (int j = 0; j < trend.Values.Count && j < ss.Values.Count; j++)
                    {
                        trend.Values[j] += ss.Values[j];
                    }
                }
            }
            return trend;
        }

        /// <summary>
        /// The key holds a server key, a component id and a feeder number. A server or component
        /// that cannot be found gives null. A feeder map that lacks the number leaves compName
        /// null, so only the component name and the separator appear.
        /// </summary>
        private string GetFeederSeriesName(Tuple<ServerCompositeKey, Guid, uint> key)
        {
            var server = _service.GetServer(key.Item1);

            if (server == null)
            {
                return null;
            }

            Component comp;
            if (!server.TryGetComponent(key.Item2, out comp))
            {
                return null;
            }

            string compName;
            var feeders = comp.GetFeedersAndNames();
            if (feeders != null)
            {
                feeders.TryGetValue(key.Item3, out compName);
            }
            else
            {
                //We cannot load the feeder data, so let's create a reasonable name.
                compName = "Feeder " + key.Item3.ToString();
            }
            // For example, with no feeder map and feeder number 4, the name is the component's
            // virtual name followed by " , Feeder 4".
            var name = string.Format("{0} , {1}", comp.GetVirtualName(), compName);
            return name;
        }

        /// <summary>
        /// Pairs each measurement value with a chart timestamp, and is used for the power-factor
        /// bars. If there is exactly one more value than timestamps, the first value is skipped.
        /// For example, 97 values against 96 timestamps give offset 1, so values 1 to 96 pair with
        /// timestamps 0 to 95. With 96 values the offset is 0.
        /// </summary>
        private SeriesBase CreateSingleChartSeries(ConsumptionRawData data, KeyValuePair<Tuple<ServerCompositeKey, Guid, uint>, MeasurementParameterAndValues> item, string units)
        {
            SeriesDateTime series = new SeriesDateTime();

            series.Name = GetFeederSeriesName(item.Key);
            series.Units = units;

            int offset = data.ChartTimeVector.Count + 1 == item.Value.MeasurementValues.Count ? 1 : 0;
            for (int i = offset; i < (item.Value.MeasurementValues.Count); i++)
            {
                double valueForTime = 0;

                // A value that is not an FENROBEXValue<float>, or is NaN, is plotted as 0 so every
                // index still gets a point.
                FENROBEXValue<float> val = item.Value.MeasurementValues[i] as FENROBEXValue<float>;
                if (val != null && !float.IsNaN(val.Value))
                {
                    valueForTime = val.Value;
                }

                // With two or more extra values, the trailing values get no timestamp, so Values
                // can end up longer than TimeStamps.
                if (i - offset < data.ChartTimeVector.Count)
                {
                    series.TimeStamps.Add(data.ChartTimeVector[i - offset]);
                }

                series.Values.Add(valueForTime);
            }

            return series;
        }

        /// <summary>
        /// Formats the summed consumption with the kWh unit description and the decimal places from
        /// the localization settings.
        /// </summary>
        private string GetTotalConsumptionFormattedValue()
        {
            var totalConsumption = GetTotalConsumption();
            var numberFormatSettings = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings;
            return NumericFormatUtils.Format(totalConsumption, FENROBEX.Translator.EnumHelper.Description(UnitsEnum.kW_hrs), numberFormatSettings.GetCulture(), numberFormatSettings.NumbersDecimalPlaces, null, false);

        }

        /// <summary>
        /// Reuses or builds the Cost/PerMeasurementPoint entry and sums every value of every
        /// series. The unit comes from the last series. With no series, the cost is 0 and the unit
        /// is empty.
        /// </summary>
        private string GetTotalCost()
        {
            double cost = 0;
            string unit = string.Empty;
            var key = new Tuple<ParameterType, AggregationType>(ParameterType.Cost, AggregationType.PerMeasurementPoint);
            List<SeriesBase> barSeries = null;

            bool cached;
            lock (_cacheLock)
            {
                cached = _barSeriesCache.TryGetValue(key, out barSeries);
            }
            if (!cached)
            {
                var localBarseries = new List<SeriesBase>();
                var localTrend = CreateSeries(ref localBarseries, ParameterType.Cost, AggregationType.PerMeasurementPoint);
                barSeries = localBarseries;
                lock (_cacheLock)
                {
                    _seriesTrendCache[key] = localTrend;
                    _barSeriesCache[key] = localBarseries;
                }
            }

            if (barSeries != null)
            {
                foreach (var serie in barSeries)
                {
                    unit = serie.Units;
                    cost += serie.Values.Sum();
                }
            }
            var numberFormatSettings = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings;
            return NumericFormatUtils.Format(cost, unit, numberFormatSettings.GetCulture(), numberFormatSettings.NumbersDecimalPlaces, null, true);
        }

        /// <summary>
        /// Averages every non-NaN float value across all TotalPFParameter entries. For example,
        /// 0.9, 0.8 and NaN give 1.7 / 2 = 0.85. With no usable value, the tile gets an empty
        /// string.
        /// </summary>
        private string GetTotalPF()
        {
            double pf = 0;
            int counter = 0;
            foreach (var kvp in _rawDataSource.GetData().TotalPFParameter)
            {
                foreach (var value in kvp.Value.MeasurementValues)
                {
                    var val = value as FENROBEXValue<float>;
                    if (val != null && !double.IsNaN(val.Value))
                    {
                        pf += val.Value;
                        counter++;
                    }
                }
            }
            if (counter == 0)
            {
                return "";
            }

            pf /= counter;

            string units = FENROBEX.Translator.EnumHelper.Description(UnitsEnum.PERCENT_IND);
            // Both the unit text and the value are passed by ref, so the display-mode setting can
            // change either of them before formatting.
            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref pf, FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);
            // Math.Round without a MidpointRounding argument rounds midpoints to the nearest even
            // digit.
            return string.Format("{0} {1}", (Math.Round(pf, (int)FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces)), units);
        }

        /// <summary>
        /// Formats the peak demand with the kW demand unit description and the localization decimal
        /// places.
        /// </summary>
        private string GetPeakDemandFormattedValue(ConsumptionRawData data)
        {
            var peakDemand = GetPeakDemand();
            var numberFormatSettings = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings;
            return NumericFormatUtils.Format(peakDemand, FENROBEX.Translator.EnumHelper.Description(UnitsEnum.kW_demand), numberFormatSettings.GetCulture(), numberFormatSettings.NumbersDecimalPlaces, null, false);
        }

        /// <summary>
        /// Reuses or builds the Consumption/PerMeasurementPoint entry and adds up every value of
        /// every bar series. With no series, the result is 0.0.
        /// </summary>
        private double GetTotalConsumption()
        {
            double result = 0.0;

            var key = new Tuple<ParameterType, AggregationType>(ParameterType.Consumption, AggregationType.PerMeasurementPoint);
            List<SeriesBase> barSeries;

            bool cached;
            lock (_cacheLock)
            {
                cached = _barSeriesCache.TryGetValue(key, out barSeries);
            }
            //This data doesnt exist in cache
            if (!cached)
            {
                var localBarseries = new List<SeriesBase>();
                var localTrend = CreateSeries(ref localBarseries, ParameterType.Consumption, AggregationType.PerMeasurementPoint);
                barSeries = localBarseries;
                lock (_cacheLock)
                {
                    _seriesTrendCache[key] = localTrend;
                    _barSeriesCache[key] = localBarseries;
                }
            }

            if (barSeries != null)
            {
                foreach (var serie in barSeries)
                {
                    result += serie.Values.Sum();
                }
            }

            return result;
        }

        /// <summary>
        /// Sums the feeder series element-wise into one combined series and returns its maximum.
        /// This is the peak of the combined load, not of a single feeder. For example, A = [5, 7,
        /// 3] and B = [4, 2] give [9, 9, 3], so the result is 9 although A alone peaks at 7.
        /// </summary>
        private double GetPeakDemand()
        {
            List<double> result = new List<double>();
            var key = new Tuple<ParameterType, AggregationType>(ParameterType.PeakDemand, AggregationType.PerMeasurementPoint);
            List<SeriesBase> barSeries;

            bool cached;
            lock (_cacheLock)
            {
                cached = _barSeriesCache.TryGetValue(key, out barSeries);
            }
            //This data doesnt exist in cache
            if (!cached)
            {
                var localBarseries = new List<SeriesBase>();
                var localTrend = CreateSeries(ref localBarseries, ParameterType.PeakDemand, AggregationType.PerMeasurementPoint);
                barSeries = localBarseries;
                lock (_cacheLock)
                {
                    _seriesTrendCache[key] = localTrend;
                    _barSeriesCache[key] = localBarseries;
                }
            }

            if (barSeries != null)
            {
                foreach (SeriesBase serie in barSeries)
                {
                    for (int i = 0; i < serie.Values.Count; i++)
                    {
                        double val = serie.Values[i];
                        // An index already present is added to. A longer series appends its extra
                        // values as new entries.
                        if (result.IsValidIndex(i))
                        {
                            result[i] += val;
                        }
                        else
                        {
                            result.Add(val);
                        }
                    }
                }
            }

            // No series, or only empty series, gives 0 instead of letting Max throw on an empty
            // list.
            if (result.Count == 0)
            {
                return 0;
            }

            return result.Max();
        }

        /// <summary>
        /// Registering under the task lets Rebuild find its own source after the await and see
        /// whether a newer build cancelled it.
        /// </summary>
        private void UpdateCancellationTokenMap(Task task, CancellationTokenSource cancellationTokenSource)
        {
            _cancellationSourceMap[task] = cancellationTokenSource;
        }

        /// <summary>
        /// Cancels every registered source, including those of builds that already finished.
        /// Cancelling a finished build's source does not affect its task. It contains no await, so
        /// it completes synchronously.
        /// </summary>
        private async Task CancelRunningTask()
        {
            foreach (var kvp in _cancellationSourceMap)
            {
                kvp.Value.Cancel();
            }
        }

        /// <summary>
        /// Collects the tasks whose source was cancelled or that have completed, waits for them to
        /// finish, and only then drops their entries, so an entry is not removed while its task is
        /// still running.
        /// </summary>
        private async Task RemoveCanceledOrCompletedTasks()
        {
            List<Task> taskToRemove = new List<Task>();
            foreach (var kvp in _cancellationSourceMap)
            {
                if (kvp.Value.IsCancellationRequested || kvp.Key.IsCompleted)
                {
                    taskToRemove.Add(kvp.Key);
                }
            }
            await Task.WhenAll(taskToRemove);

            foreach (Task task in taskToRemove)
            {
                _cancellationSourceMap.Remove(task);
            }
        }
    }
}
