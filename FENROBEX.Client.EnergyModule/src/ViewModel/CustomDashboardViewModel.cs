/*
 * Shows a user-built energy dashboard as rows of widget containers built from a
 * CustomDashboardDatasource, and fetches the measurement data those widgets draw. The datasource's
 * selected feeders are grouped by server composite key into _selectedComponents, either in the
 * constructor or, on soft load, as server-data events arrive. A full load rebuilds the feeder list
 * from that selection, collects every widget's parameters and starts energy queries for the main
 * period and an optional compare period, then has each widget row rebuild. A single widget's
 * datasource is filled per feeder by SetMeasurementParameterAndValuesAsync through
 * GetDashboardData, covering the main range, the compare range and a billing-to-date window. The
 * soft-load flag is cleared by ApplyOnSoftLoad or by a completed LoadEnergyData.
 */
using DevExpress.Mvvm;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    /// <summary>
    /// Dashboard view model whose selection state, resolution, feeder list, billing map and widget
    /// list are all read from and written back to the datasource _ds.
    /// </summary>
    public class CustomDashboardViewModel : DashboardViewModelBase
    {
        /// <summary>
        /// Shared state for every method here: IsSelected, Resolution, SelectedFeeders,
        /// TOUConfigurationsMap and Widgets are read and replaced on this object, so changes made
        /// here show up wherever the same datasource is used.
        /// </summary>
        private CustomDashboardDatasource _ds;

        /// <summary>
        /// The order matters: feeders are grouped (or the grouping is deferred), commands are
        /// created, widget rows are built from ds.Widgets, and only then is a resolution change
        /// run. When isOnSoftLoad is true, grouping waits for server events and no resolution
        /// change is started.
        /// </summary>
        public CustomDashboardViewModel(IEventAggregator eventAggregator, IDataService dataService, ICommunicationService comService,
          IEnergyService energyService, IDialogController commonDialogController, IEnergyController energyController, CustomDashboardDatasource ds, bool isOnSoftLoad = false)
          : base(ds.Name, eventAggregator, dataService, comService, energyService, commonDialogController, energyController, ds.Resolution, isOnSoftLoad)
        {
            _ds = ds;

            Widgets = new ObservableCollection<CustomWidgetContainerViewModel>();
            // On soft load the handler subscribed here does the grouping, and it skips feeder URLs
            // whose root server cannot yet be found.
            if (_isOnSoftLoad)
            {
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(UpdateSelectedFeederOnSoftLoad);
            }
            else
            {
                // Each SelectedFeeders entry is (server URL, component Guid, feeder number).
                // Entries sharing a server go into one list; for example, two entries for the same
                // URL give one key holding two (Guid, number) pairs.
                foreach (var item in _ds.SelectedFeeders)
                {
                    var server = dataService.GetRootServerByURL(item.Item1).GetServerCompositeKey();

                    if (_selectedComponents.ContainsKey(server))
                    {
                        _selectedComponents[server].Add(new Tuple<Guid, uint>(item.Item2, item.Item3));
                    }
                    else
                    {
                        _selectedComponents[server] = new List<Tuple<Guid, uint>> { new Tuple<Guid, uint>(item.Item2, item.Item3) };
                    }
                }

                // Called only after every feeder has been grouped, so it works from the complete
                // map.
                SelectComponentsOnTree();
            }

            AddWidgetCommand = new DelegateCommand(AddWidgetToDashboard);
            DeleteWidgetCommand = new DelegateCommand<CustomWidgetBaseViewModel>(DeleteWidgetFromDashboard);

            // Widget rows are built for both load modes; InitWidgets places them differently when
            // _isOnSoftLoad is set.
            InitWidgets(ds);

            // Only a normal load starts a resolution change from the stored resolution,
            // sub-resolution and compare flag.
            if (!isOnSoftLoad)
            {
                RunResolutionChange(_ds.Resolution.Resolution, _ds.Resolution.SubResolution, _ds.Resolution.CompareTo);
            }
        }

        /// <summary>
        /// Reacts to two kinds of server-data events and ignores all others. ServerAddedEventArgs
        /// merges every stored feeder whose server is now known into _selectedComponents.
        /// ComponentsDataUpdatedEventArgs re-runs the tree selection. Exceptions are logged and not
        /// rethrown, so the event publisher does not see them.
        /// </summary>
        private void UpdateSelectedFeederOnSoftLoad(BaseDataUpdatedEventArgs args)
        {
            try
            {
                if (args is ServerAddedEventArgs)
                {
                    // Every server-added event rescans the whole feeder list, so feeders handled
                    // by earlier events are seen again here.
                    foreach (var selectedFeeder in _ds.SelectedFeeders)
                    {
                        var server = _dataService.GetRootServerByURL(selectedFeeder.Item1);
                        if (server != null)
                        {
                            var serverKey = server.GetServerCompositeKey();

                            if (_selectedComponents.ContainsKey(serverKey))
                            {
                                // Because of that rescan, this check keeps a (Guid, number) pair
                                // from being added twice to the same server's list.
                                if (!_selectedComponents[serverKey].Any(x => x.Item1 == selectedFeeder.Item2 && x.Item2 == selectedFeeder.Item3))
                                {
                                    _selectedComponents[serverKey].Add(new Tuple<Guid, uint>(selectedFeeder.Item2, selectedFeeder.Item3));
                                }
                            }
                            else
                            {
                                _selectedComponents[serverKey] = new List<Tuple<Guid, uint>> { new Tuple<Guid, uint>(selectedFeeder.Item2, selectedFeeder.Item3) };
                            }
                        }
                    }
                }
                else if (args is ComponentsDataUpdatedEventArgs)
                {
                    SelectComponentsOnTree();
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Pushes the dashboard's current ResolutionObject into the datasource (WidgetData.Item2)
        /// of every widget in every row. Null rows, null widgets and widgets without data are
        /// skipped, so partly built rows do not throw.
        /// </summary>
        protected override void UpdateResolution()
        {
            foreach (var widgetContainer in Widgets)
            {
                if (widgetContainer != null)
                {
                    foreach (var widget in widgetContainer.CurrentWidgets)
                    {
                        if (widget != null && widget.WidgetData != null && widget.WidgetData.Item2 != null)
                        {
                            widget.WidgetData.Item2.ResolutionObject = ResolutionObject;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised by AddWidget for each placed widget. AddWidgetToDashboard raises it again on the
        /// dispatcher before the new widget's chart is built.
        /// </summary>
        public event EventHandler WidgetAdded;

        /// <summary>
        /// Same backing value as IsSelected: both read and write _ds.IsSelected.
        /// </summary>
        public override bool DashboardIsSelected
        {
            get
            {
                return _ds.IsSelected;
            }
            set
            {
                _ds.IsSelected = value;
            }
        }

        /// <summary>
        /// Fills one widget datasource for all selected feeders and returns the first non-OK status
        /// it meets. Steps: make sure a billing map exists, clear every map and time vector on wds,
        /// load the main range, then load the compare range when wds asks for it and set
        /// CompareOffset. A cancellation seen between any two steps returns TaskCanceled, and wds
        /// may then hold partial data.
        /// </summary>
        internal async Task<PQZStatus> SetMeasurementParameterAndValuesAsync(WidgetDataSource wds, CancellationToken token)
        {
            var timeRange = _ds.Resolution.GetUTCTimeRange();

            // The billing map is fetched only when it is missing or empty. On failure
            // SetBillingMapAsync has already put the dashboard into an error state, so its status
            // is returned as is.
            if (_ds.TOUConfigurationsMap == null || _ds.TOUConfigurationsMap.Values.Count == 0)
            {
                PQZStatus statusBilling = await SetBillingMapAsync();

                if (statusBilling != PQZStatus.OK)
                {
                    return statusBilling;
                }
            }
            //Adjust to billing date
            int maxBillingDay = 1;
            // Takes the largest billing day over all TOU configurations and never goes below 1;
            // for example, configurations with billing days 5 and 20 give 20.
            foreach (var tou in _ds.TOUConfigurationsMap.Values)
            {
                if (maxBillingDay < tou.ConfigurationCollection.BillingDay)
                {
                    maxBillingDay = tou.ConfigurationCollection.BillingDay;
                }
            }

            DateTime lastBillingDate = TOUCostUtils.GetClosestBillingDate(timeRange.Item2.DateTime, maxBillingDay);
            // Everything from a previous run is cleared first, so values for feeders no longer
            // selected cannot mix with the new ones. CompareOffset stays zero unless the compare
            // branch below sets it.
            wds.CompareOffset = PQZTimeSpan.Zero;
            wds.ClearAllSeries();
            wds.CompareToFeederParameterBillingToDateMap.Clear();
            wds.CompareToFeederParameterMap.Clear();
            wds.ParametersAndValuesBillingDate.Clear();
            wds.FeederParameterMap.Clear();
            wds.FeederParameterBillingToDateMap.Clear();
            wds.ChartTimeVector.Clear();
            wds.ChartTimeVectorByBillingDate.Clear();

            if (token.IsCancellationRequested)
            {
                return PQZStatus.TaskCanceled;
            }

            // Main-period pass: results go into FeederParameterMap and ChartTimeVector.
            var status = await GetDashboardData(wds, timeRange, false, token);

            if (token.IsCancellationRequested)
            {
                return PQZStatus.TaskCanceled;
            }

            if (status != PQZStatus.OK)
            {
                return status;
            }

            // The compare pass runs only when the widget's own resolution object has CompareTo
            // set, using the resolution's compare time range.
            if (wds.ResolutionObject != null && wds.ResolutionObject.CompareTo)
            {
                var compareTimeRange = _ds.Resolution.GetUTCTimeRange(true);

                if (token.IsCancellationRequested)
                {
                    return PQZStatus.TaskCanceled;
                }
                var compareStatus = await GetDashboardData(wds, compareTimeRange, true, token);

                if (token.IsCancellationRequested)
                {
                    return PQZStatus.TaskCanceled;
                }

                if (compareStatus != PQZStatus.OK)
                {
                    return compareStatus;
                }

                // The offset is the first main time stamp minus the compare range start. For
                // example, if the main vector starts 168 hours after the compare start,
                // CompareOffset is 168 hours, which lines the compare series up with the main
                // axis.
                var compareTimeVector = new PQZDateTime(compareTimeRange.Item1.DateTime);
                PQZTimeSpan queryTimeOffset = wds.ChartTimeVector[0] - compareTimeVector;
                wds.CompareOffset = queryTimeOffset;
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// For each selected feeder this builds the widget's parameters, requests their values for
        /// timeRange and stores them in either the main maps or the CompareTo maps. It then
        /// requests a billing-to-date window for that feeder. Only a failed main request stops the
        /// loop with its status. A failed billing-map fetch or billing-window request only leaves
        /// that data out.
        /// </summary>
        private async Task<PQZStatus> GetDashboardData(WidgetDataSource wds, Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange, bool isCompareTo, CancellationToken token)
        {
            var interval = _energyCommunication.GetProxy().GetSyncInterval();

            // The sync interval follows the stored resolution; a custom period derives its
            // resolution from the custom start and end.
            if (_ds.Resolution.SubResolution == Resolution.CustomPeriod)
            {
                interval = EnergyServiceUtils.GetSyncIntervalByResolution(_ds.Resolution.GetCustomRangeResolution(), _ds.Resolution.CustomStart, _ds.Resolution.CustomEnd);
            }
            else
            {
                interval = EnergyServiceUtils.GetSyncIntervalByResolution(_ds.Resolution.Resolution, _ds.Resolution.CustomStart, _ds.Resolution.CustomEnd);
            }

            // The widget gets the distinct TOU configurations, since several feeders can map to
            // equal configurations.
            if (_ds.TOUConfigurationsMap != null)
            {
                wds.UpdateData(_ds.TOUConfigurationsMap.Values.Distinct().ToList());
            }

            if (token.IsCancellationRequested)
            {
                return PQZStatus.TaskCanceled;
            }

            // A copy is iterated, so the loop works on a fixed list of feeders.
            var feeders = _ds.SelectedFeeders.ToList();

            foreach (var feeder in feeders)
            {
                if (token.IsCancellationRequested)
                {
                    return PQZStatus.TaskCanceled;
                }

                var parameters = GetMeasurementParameters(wds, feeder, interval);

                // A feeder for which the widget yields no parameters is skipped entirely, billing
                // window included.
                if (parameters.Count > 0)
                {
                    if (token.IsCancellationRequested)
                    {
                        return PQZStatus.TaskCanceled;
                    }


                    var paramAndValues = await _energyService.GetMeasurementParameterAndValues(feeder, parameters, timeRange);

                    if (token.IsCancellationRequested)
                    {
                        return PQZStatus.TaskCanceled;
                    }

                    if (paramAndValues.ResponseStatus == PQZStatus.OK)
                    {
                        //set values
                        if (isCompareTo)
                        {
                            wds.CompareToFeederParameterMap[feeder] = paramAndValues.Response.Item1;

                            // When the compare response has more points than the main vector, the
                            // main vector is padded one hour at a time after its last stamp. For
                            // example, 720 main points and 744 compare points add 24 hourly
                            // stamps.
                            if (paramAndValues.Response.Item2.Count > wds.ChartTimeVector.Count)
                            {
                                int dif = paramAndValues.Response.Item2.Count - wds.ChartTimeVector.Count;

                                for (int i = 0; i < dif; i++)
                                {
                                    wds.ChartTimeVector.Add(wds.ChartTimeVector.Last().AddHours(1));
                                }
                            }
                        }
                        else
                        {
                            wds.FeederParameterMap[feeder] = paramAndValues.Response.Item1;
                            // Each feeder's response replaces the main time vector, so the last
                            // feeder with parameters decides the axis.
                            wds.ChartTimeVector = paramAndValues.Response.Item2;
                        }
                    }
                    else
                    {
                        return paramAndValues.ResponseStatus;
                    }

                    //Create item to request based in time range vector and billing date - from creating to actual
                    if (_ds.TOUConfigurationsMap == null)
                    {
                        if (token.IsCancellationRequested)
                        {
                            return PQZStatus.TaskCanceled;
                        }

                        var serverAndBillingConfiguration = await _energyService.GetServerAndFeederBillingMap(_selectedComponents);

                        if (token.IsCancellationRequested)
                        {
                            return PQZStatus.TaskCanceled;
                        }

                        if (serverAndBillingConfiguration.ResponseStatus == PQZStatus.OK)
                        {
                            _ds.TOUConfigurationsMap = serverAndBillingConfiguration.Response;
                        }
                    }

                    TOUConfigurationData feederBilling;
                    if (_ds.TOUConfigurationsMap != null && _ds.TOUConfigurationsMap.TryGetValue(feeder, out feederBilling))
                    {
                        // The billing window runs from the feeder's billing start date up to the
                        // start of timeRange, and only when the billing start lies before it. For
                        // example, a range starting on day 10 with billing starting on day 1 asks
                        // for days 1 to 10 with the same interval type and no wished point count.
                        PQZDateTime billingStartDate = EnergyDateTimeUtils.CalculateBillingStartDate(timeRange.Item1, feederBilling);

                        if (billingStartDate < timeRange.Item1)
                        {
                            var newTimeRange = new Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum>(billingStartDate, timeRange.Item1, 0, timeRange.Item4);

                            if (token.IsCancellationRequested)
                            {
                                return PQZStatus.TaskCanceled;
                            }

                            //request the ammount to chart with cost from begining of period date till actual date
                            paramAndValues = await _energyService.GetMeasurementParameterAndValues(feeder, parameters, newTimeRange);

                            if (token.IsCancellationRequested)
                            {
                                return PQZStatus.TaskCanceled;
                            }

                            if (paramAndValues.ResponseStatus == PQZStatus.OK)
                            {
                                if (isCompareTo)
                                {
                                    wds.CompareToFeederParameterBillingToDateMap[feeder] = paramAndValues.Response.Item1;
                                }
                                else
                                {
                                    wds.FeederParameterBillingToDateMap[feeder] = paramAndValues.Response.Item1;
                                    // The per-feeder map keeps values by feeder, while this list
                                    // collects values from all feeders in request order; the
                                    // billing time vector is replaced by each feeder's response.
                                    wds.ParametersAndValuesBillingDate.AddRange(paramAndValues.Response.Item1);
                                    wds.ChartTimeVectorByBillingDate = paramAndValues.Response.Item2;
                                }
                            }
                        }
                    }
                }
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Writes the feeder number and sync interval into each NetworkFeederMeasurementParameter
        /// in the list and leaves other parameter types unchanged. A null interval falls back to
        /// the proxy's current sync interval. The objects are changed in place, so a later call for
        /// another feeder overwrites the values set for the previous one.
        /// </summary>
        private void SetParamFeeder(uint feederID, List<MeasurementParameterBase> parameters, SyncInterval interval = null)
        {
            if (interval == null)
            {
                interval = _energyCommunication.GetProxy().GetSyncInterval();
            }

            foreach (var parameter in parameters)
            {
                if (parameter is NetworkFeederMeasurementParameter)
                {
                    (parameter as NetworkFeederMeasurementParameter).FeederNumber = feederID;
                    (parameter as NetworkFeederMeasurementParameter).SyncInterval = interval;
                }
            }
        }

        /// <summary>
        /// Picks the parameter source by widget type: selected parameters for trend, bar, pie and
        /// table widgets, or billing comparisons for billing widgets. Any other type returns an
        /// empty list, which makes GetDashboardData skip the feeder.
        /// </summary>
        private List<MeasurementParameterBase> GetMeasurementParameters(WidgetDataSource wds, Tuple<string, Guid, uint> feeder, SyncInterval interval)
        {
            var listRes = new List<MeasurementParameterBase>();
            switch (wds.WidgetType)
            {
                case WidgetType.Trends:
                    // The cast relies on WidgetType matching the concrete datasource class; a
                    // mismatch gives null and throws on the next line.
                    var widgetTrend = wds as WidgetTrendsData;
                    var trendSelParams = widgetTrend.SelectedParameters.ToList();

                    listRes = CreateMeasurementParameterBaseList(trendSelParams, feeder.Item3);
                    break;
                case WidgetType.Bars:
                    var widgetBar = wds as WidgetBarsData;
                    var barSelParams = widgetBar.SelectedParameters.ToList<SelectedParametersData>();

                    listRes = CreateMeasurementParameterBaseList(barSelParams, feeder.Item3);
                    break;
                case WidgetType.Pie:
                    var widgetPie = wds as WidgetPieData;
                    var pieSelParams = widgetPie.SelectedParameters.ToList<SelectedParametersData>();

                    listRes = CreateMeasurementParameterBaseList(pieSelParams, feeder.Item3);
                    break;
                case WidgetType.Table:
                    var widgetTable = wds as WidgetTableData;
                    var tableSelParams = widgetTable.SelectedParameters;

                    listRes = CreateMeasurementParameterBaseList(tableSelParams, feeder.Item3);

                    SetParamFeeder(feeder.Item3, listRes);
                    break;
                case WidgetType.Billing:
                    var widgetBill = wds as WidgetBillingData;
                    var comparisons = widgetBill.Comparisons;

                    listRes = CreateMeasurementBillingParameterList(comparisons, feeder.Item3);
                    break;
            }
            return listRes;
        }

        /// <summary>
        /// Builds one parameter per charge unit needed by the billing comparisons, and the
        /// dictionary keeps only the first parameter for each unit. Fixed charges add nothing;
        /// consumption and demand charges use their measurement unit; penalty charges use their
        /// penalty parameter's unit. For example, two consumption charges with the same unit plus
        /// one demand charge with another unit give two parameters.
        /// </summary>
        private List<MeasurementParameterBase> CreateMeasurementBillingParameterList(List<BillingComparisonData> comparisons, uint feederId)
        {
            Dictionary<ChargeUnitsEnum, MeasurementParameterBase> dictionaryRes = new Dictionary<ChargeUnitsEnum, MeasurementParameterBase>();
            // One interval read from the proxy is used for every parameter created in this call.
            SyncInterval interval = _energyCommunication.GetProxy().GetSyncInterval();

            List<MeasurementParameterBase> listRes = new List<MeasurementParameterBase>();
            foreach (var comp in comparisons)
            {
                // A comparison's charge key holds the TOU configuration ID in Item1.Item1 and the
                // charge ID in Item2. Comparisons whose configuration is not in the map are
                // skipped.
                var tou = _ds.TOUConfigurationsMap.Values.FirstOrDefault(b => comp.Charge.Item1.Item1 == b.TouConfigurationID);

                if (tou != null)
                {
                    var charge = tou.ChargeCollection.GetChargeByID(comp.Charge.Item2);

                    switch (charge.ChargeType)
                    {
                        case ChargeTypeEnum.Fix:
                            continue;
                        case ChargeTypeEnum.Consumption:
                            var chargeConsumption = ((charge.ChargeData as ChargeConsumptionData) as ChargeMeasurementData);
                            if (!dictionaryRes.ContainsKey(chargeConsumption.Unit))
                            {
                                dictionaryRes[chargeConsumption.Unit] = (EnergyUtils.CreateParameterByUnits(chargeConsumption.Unit, feederId, interval) as MeasurementParameterBase);
                            }
                            continue;
                        case ChargeTypeEnum.Demand:
                            var chargeDemand = ((charge.ChargeData as ChargeDemandData) as ChargeMeasurementData);
                            if (!dictionaryRes.ContainsKey(chargeDemand.Unit))
                            {
                                dictionaryRes[chargeDemand.Unit] = (EnergyUtils.CreateParameterByUnits(chargeDemand.Unit, feederId, interval) as MeasurementParameterBase);
                            }
                            continue;
                        // Only Penalties leaves the switch with break and reaches the penalty code
                        // below; every other case uses continue and goes on to the next
                        // comparison.
                        case ChargeTypeEnum.Penalties:
                            break;
                        default:
                            continue;
                    }
                    var chargePenalty = ((charge.ChargeData as ChargePenaltiesData));
                    var unit = chargePenalty.PenaltyParamenterData.Unit;
                    if (!dictionaryRes.ContainsKey(unit))
                    {
                        dictionaryRes[chargePenalty.PenaltyParamenterData.Unit] = (EnergyUtils.CreateParameterByUnits(unit, feederId, interval) as MeasurementParameterBase);
                    }
                }
            }
            return dictionaryRes.Values.ToList();
        }

        /// <summary>
        /// Copies the distinct measurement parameters from the selection, keeping first-seen order,
        /// with Contains deciding duplicates by Equals. It then stamps them with the feeder number
        /// and interval.
        /// </summary>
        private List<MeasurementParameterBase> CreateMeasurementParameterBaseList(List<SelectedParametersData> l, uint feederId, SyncInterval interval = null)
        {
            var lres = new List<MeasurementParameterBase>();
            foreach (var item in l)
            {
                if (!lres.Contains(item.MeasurementParameter))
                {
                    lres.Add(item.MeasurementParameter);
                }
            }
            SetParamFeeder(feederId, lres, interval);

            return lres;
        }

        /// <summary>
        /// Opens the add-widget wizard and, when it reports success, places the widget data the
        /// wizard appended last to _ds.Widgets. A soft-loaded dashboard first runs its pending
        /// queries. The chart is then rebuilt on a worker task, with visual state changes sent
        /// through the dispatcher. Exceptions raised before the task starts are logged.
        /// </summary>
        private void AddWidgetToDashboard()
        {
            try
            {
                if (_energyController.AddWidgetToDashboardWizard(_ds))
                {
                    if (_isOnSoftLoad)
                    {
                        ApplyOnSoftLoad();
                    }

                    // Starting at the last row puts the new widget into it, or into a new row if
                    // that row is full. With no rows the index is -1, and AddWidget handles that
                    // through its empty case before any indexing.
                    int widgetContainer = Widgets.Count - 1;
                    var newWidget = AddWidget(_ds.Widgets.Last(), ref widgetContainer);
                    // The resolution is set on the new widget's data before the rebuild, so the
                    // first chart uses the dashboard's current range and compare resolution.
                    newWidget.WidgetData.Item2.ResolutionObject = this.ResolutionObject;
                    newWidget.WidgetData.Item2.Resolution = this.ResolutionObject.CompareToResolution;
                    // The rebuild runs off the calling thread; only property changes and the event
                    // go through the dispatcher.
                    Task.Run(async () =>
                    {
                        _dispatcher.Invoke(() =>
                            {
                                WidgetAdded?.Invoke(this, EventArgs.Empty);
                                newWidget.VisualState = WizardVisualState.Working;
                                newWidget.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");
                            });

                        await newWidget.RebuildChart(ResolutionObject, TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart..."));

                        _dispatcher.Invoke(() =>
                            {
                                newWidget.VisualState = WizardVisualState.Ready;
                                newWidget.NotificationMessage = "";
                            });
                    });
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Runs the deferred energy queries for a soft-loaded dashboard. Server keys are turned
        /// back into root URLs, the main range and, when CompareTo is set, the compare range are
        /// requested with a 15-minute interval and no parameter list. Task.WaitAll blocks the
        /// caller until both requests end, and then the soft-load flag is cleared.
        /// </summary>
        public void ApplyOnSoftLoad()
        {
            var queryTask = Task.Run(async () =>
            {
                var timeRange = new EnergyRequestSettings
                {
                    Start = _resolution.StartQuery,
                    End = _resolution.EndQuery,
                    Resolution = _resolution.Resolution,
                    SubResolution = _resolution.SubResolution,
                    Interval = EnergyIntervalEnum.Minute15
                };

                Dictionary<string, List<Tuple<Guid, uint>>> serverURLWothComponents = new Dictionary<string, List<Tuple<Guid, uint>>>();
                foreach (var componentPair in _selectedComponents)
                {
                    // Each server gets a fresh list holding copies of its (Guid, number) pairs,
                    // keyed by the server's root URL.
                    serverURLWothComponents[componentPair.Key.RootURL] = new List<Tuple<Guid, uint>>();
                    foreach (var component in componentPair.Value)
                    {
                        serverURLWothComponents[componentPair.Key.RootURL].Add(new Tuple<Guid, uint>(component.Item1, component.Item2));
                    }
                }


                await _energyCommunication.InitEnergyObject(serverURLWothComponents, null, timeRange, false, System.Threading.CancellationToken.None);

                if (_resolution.CompareTo)
                {
                    timeRange = new EnergyRequestSettings
                    {
                        Start = _resolution.StartCompareQuery,
                        End = _resolution.EndCompareQuery,
                        Resolution = _resolution.Resolution,
                        SubResolution = _resolution.SubResolution,
                        Interval = EnergyIntervalEnum.Minute15
                    };

                    await _energyCommunication.InitEnergyObject(serverURLWothComponents, null, timeRange, true, System.Threading.CancellationToken.None);
                }
            });

            Task.WaitAll(new[] { queryTask });

            _isOnSoftLoad = false;
        }

        /// <summary>
        /// Removes the widget from its row and then drops its data from _ds.Widgets, so later loads
        /// and rebuilds no longer include it. A null argument does nothing.
        /// </summary>
        private void DeleteWidgetFromDashboard(CustomWidgetBaseViewModel widgetVM)
        {
            if (widgetVM == null)
                return;

            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                CloseWidget(widgetVM);
            });

            _ds.Widgets.Remove(widgetVM.WidgetData.Item2);
        }

        /// <summary>
        /// Asks the rows in order to close the widget and stops at the first row that does. If that
        /// row is then empty it is removed, so no blank rows remain.
        /// </summary>
        internal void CloseWidget(CustomWidgetBaseViewModel widget)
        {
            for (int j = 0; j < Widgets.Count; j++)
            {
                if (Widgets[j].CloseWidget(widget))
                {
                    if (Widgets[j].IsEmpty())
                    {
                        Widgets.Remove(Widgets[j]);
                        return;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// On a normal load widgets are packed in list order through AddWidget, filling each row
        /// until it is full. On soft load each widget goes to its stored place (row, column). For
        /// example, places (0,0), (0,1), (1,0) create row 0, insert into row 0 at column 1, then
        /// create row 1. This needs ds.Widgets sorted by place so rows and columns appear in order.
        /// Errors are logged and give an empty list.
        /// </summary>
        private List<CustomWidgetBaseViewModel> InitWidgets(CustomDashboardDatasource ds)
        {
            try
            {
                List<CustomWidgetBaseViewModel> res = new List<CustomWidgetBaseViewModel>();
                int widgetContainerRow = 0;

                for (int i = 0; i < ds.Widgets.Count; i++)
                {
                    if (_isOnSoftLoad)
                    {
                        // A row count equal to row index plus one means the target row is the last
                        // one, created by an earlier widget, so the widget is inserted into it.
                        if (Widgets.Count == ds.Widgets[i].place.Item1 + 1)
                        {
                            var widgetContainerRowParent = Widgets[ds.Widgets[i].place.Item1];
                            var newWidgetViewModel = SetWidget(ds.Widgets[i], widgetContainerRowParent);
                            widgetContainerRowParent.CurrentWidgets.Insert(ds.Widgets[i].place.Item2, newWidgetViewModel);
                        }
                        else
                        {
                            var widgetContainerRowParent = new CustomWidgetContainerViewModel(this);
                            var newWidgetViewModel = SetWidget(ds.Widgets[i], widgetContainerRowParent);
                            widgetContainerRowParent.CurrentWidgets.Insert(ds.Widgets[i].place.Item2, newWidgetViewModel);
                            Widgets.Insert(ds.Widgets[i].place.Item1, widgetContainerRowParent);
                        }
                    }
                    else
                    {
                        AddWidget(ds.Widgets[i], ref widgetContainerRow);
                    }
                }

                // Every widget, whichever way it was placed, can be closed and carries the current
                // soft-load flag.
                foreach (var widgetContainer in Widgets)
                {
                    foreach (var widget in widgetContainer.CurrentWidgets)
                    {
                        widget.ShowCloseOption = true;
                        widget.IsOnSoftLoad = _isOnSoftLoad;
                    }
                }

                return res;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
                return new List<CustomWidgetBaseViewModel>();
            }
        }

        /// <summary>
        /// Puts a widget into the row at currentWidgetContainer, or into a new row when there are
        /// no rows or that row is full, and moves the index to the new row. For example, with index
        /// 0 and row 0 full, a new row is added and the index becomes 1. Raises WidgetAdded for
        /// each placement.
        /// </summary>
        private CustomWidgetBaseViewModel AddWidget(WidgetDataSource ds, ref int currentWidgetContainer)
        {
            CustomWidgetContainerViewModel widgetContainerRowParent;
            CustomWidgetBaseViewModel newWidget;
            if (Widgets.Count == 0)
            {
                widgetContainerRowParent = new CustomWidgetContainerViewModel(this);
                newWidget = SetWidget(ds, widgetContainerRowParent);
                widgetContainerRowParent.CurrentWidgets.Add(newWidget);
                Widgets.Add(widgetContainerRowParent);
            }
            else if (Widgets[currentWidgetContainer].IsFull())
            {
                widgetContainerRowParent = new CustomWidgetContainerViewModel(this);
                newWidget = SetWidget(ds, widgetContainerRowParent);
                widgetContainerRowParent.CurrentWidgets.Add(newWidget);
                Widgets.Add(widgetContainerRowParent);
                currentWidgetContainer += 1;
            }
            else
            {
                newWidget = SetWidget(ds, Widgets[currentWidgetContainer]);
                Widgets[currentWidgetContainer].CurrentWidgets.Add(newWidget);
            }
            WidgetAdded?.Invoke(this, EventArgs.Empty);
            return newWidget;
        }

        /// <summary>
        /// The factory receives the dashboard, the row and the shared controller and communication
        /// objects that the widget uses.
        /// </summary>
        private CustomWidgetBaseViewModel SetWidget(WidgetDataSource widgetDataSource, CustomWidgetContainerViewModel rowParent)
        {
            return CustomWidgetBaseViewModel.Factory.CreateWidget(this, widgetDataSource, rowParent, _energyController, _energyCommunication);
        }

        /// <summary>
        /// The dashboard's identity is its datasource ID.
        /// </summary>
        public override Guid ID
        {
            get
            {
                return _ds.DatasourceID;
            }
        }

        public ObservableCollection<CustomWidgetContainerViewModel> Widgets { get; set; }

        public override bool IsSelected
        {
            get
            {
                return _ds.IsSelected;
            }
            set
            {
                _ds.IsSelected = value;
            }
        }

        public IDataService GetDataService()
        {
            return _dataService;
        }

        public CustomDashboardDatasource GetCustomDashboardDatasource()
        {
            return _ds;
        }

        /// <summary>
        /// Does nothing while a query is running, so queries are not started on top of each other.
        /// </summary>
        internal override void ExecuteQueryCommand()
        {
            if (!IsQueryRunning)
            {
                QueryCommand.Execute();
            }
        }

        /// <summary>
        /// Full data load. SelectedFeeders is rebuilt from the current selection, parameters from
        /// every widget are gathered with nulls removed, and energy objects are initialized for the
        /// main range and, when CompareTo is set, the compare range. Each row is then rebuilt and
        /// the billing map is cached from the proxy. Any non-OK init status puts the dashboard into
        /// an error state. Exceptions are logged and the method then returns OK.
        /// </summary>
        protected override async Task<PQZStatus> LoadEnergyData(LoadDataState state, CancellationToken token)
        {
            try
            {
                _dispatcher.Invoke(() =>
                    {
                        this.VisualState = WizardVisualState.Working;
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");
                    });

                // The current resolution is stored in the datasource, so later calls that read
                // _ds.Resolution use it.
                _ds.Resolution = ResolutionObject;

                var timeRange = _resolution.GetUTCTimeRange();

                var requestSettings = new EnergyRequestSettings
                {
                    Start = timeRange.Item1,
                    End = timeRange.Item2,
                    WhishedPoints = timeRange.Item3,
                    Resolution = _resolution.Resolution,
                    SubResolution = _resolution.SubResolution,
                    Interval = timeRange.Item4
                };

                // Clearing before refilling keeps SelectedFeeders equal to the selection used for
                // this request, in (URL, Guid, number) form.
                _ds.SelectedFeeders.Clear();
                Dictionary<string, List<Tuple<Guid, uint>>> serverURLWithComponents = CreateFeedersMap();

                foreach (var kvp in serverURLWithComponents)
                {
                    foreach (var item2 in kvp.Value)
                    {
                        _ds.SelectedFeeders.Add(new Tuple<string, Guid, uint>(kvp.Key, item2.Item1, item2.Item2));
                    }
                }

                List<MeasurementParameterBase> parametes = new List<MeasurementParameterBase>();

                foreach (var widget in _ds.Widgets)
                {
                    parametes.AddRange(widget.GetSelectedParameters());
                }

                parametes = parametes.Where(x => x != null).ToList();

                var initStatus = await _energyCommunication.InitEnergyObject(serverURLWithComponents, parametes, requestSettings, false, token);

                if (IsOperationCanceled(token))
                {
                    return PQZStatus.TaskCanceled;
                }

                if (initStatus != PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.Error;
                    this.NotificationMessage = EnumHelper.Description(initStatus);
                    return initStatus;
                }

                if (_resolution != null && _resolution.CompareTo)
                {
                    timeRange = _ds.Resolution.GetUTCTimeRange(true);

                    requestSettings = new EnergyRequestSettings
                    {
                        Start = timeRange.Item1,
                        End = timeRange.Item2,
                        WhishedPoints = timeRange.Item3,
                        Resolution = _resolution.Resolution,
                        SubResolution = _resolution.SubResolution,
                        Interval = timeRange.Item4
                    };

                    // The compare pass reuses the same servers and parameters; the true flag marks
                    // its results as compare data.
                    initStatus = await _energyCommunication.InitEnergyObject(serverURLWithComponents, parametes, requestSettings, true, token);

                    if (IsOperationCanceled(token))
                    {
                        return PQZStatus.TaskCanceled;
                    }

                    if (initStatus != PQZStatus.OK)
                    {
                        this.VisualState = WizardVisualState.Error;
                        this.NotificationMessage = EnumHelper.Description(initStatus);
                        return initStatus;
                    }
                }

                // Rows are rebuilt in order using the current ResolutionObject and the same token.
                LoadCurrentWidgetsData(token);
                // Caching the proxy's billing map lets SetMeasurementParameterAndValuesAsync skip
                // its own billing fetch while the map is non-empty.
                _ds.TOUConfigurationsMap = _energyCommunication.GetProxy().GetBillingMap();

                _isOnSoftLoad = false;

                _dispatcher.Invoke(() =>
                    {
                        this.VisualState = WizardVisualState.Ready;
                        this.NotificationMessage = "";
                    });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Fetches the billing map for the selected components and stores it in _ds only on
        /// success. On failure the dashboard shows an error, with a dedicated message when the
        /// feeder has no billing and the status description otherwise.
        /// </summary>
        private async Task<PQZStatus> SetBillingMapAsync()
        {
            var serverAndBillingConfiguration = await _energyService.GetServerAndFeederBillingMap(_selectedComponents);

            if (serverAndBillingConfiguration.ResponseStatus != PQZStatus.OK)
            {
                this.VisualState = WizardVisualState.Error;

                if (serverAndBillingConfiguration.ResponseStatus == PQZStatus.NoBillingFoundInFeeder)
                {
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_SelectFeeder_NoBillingMessage", "No Billing is attached to feeder");
                }
                else
                {
                    this.NotificationMessage = EnumHelper.Description(serverAndBillingConfiguration.ResponseStatus);
                }

                return serverAndBillingConfiguration.ResponseStatus;
            }

            _ds.TOUConfigurationsMap = serverAndBillingConfiguration.Response;

            return PQZStatus.OK;
        }

        private void LoadCurrentWidgetsData(CancellationToken token)
        {
            for (int i = 0; i < Widgets.Count; i++)
            {
                Widgets[i].RebuildWidget(ResolutionObject, token);
            }
        }

        /// <summary>
        /// Finds the first row holding a widget for widgetData and shows Error with the status
        /// description or Ready with no message. A null datasource, or one no row holds, changes
        /// nothing.
        /// </summary>
        private void SetWidgetsVisualState(WidgetDataSource widgetData, PQZStatus status)
        {
            if (widgetData == null)
            {
                return;
            }

            CustomWidgetBaseViewModel widget = null;

            for (int j = 0; j < Widgets.Count; j++)
            {
                widget = Widgets[j].GetWidget(widgetData);

                if (widget != null)
                {
                    break;
                }
            }

            if (widget == null)
            {
                return;
            }

            if (status != PQZStatus.OK)
            {
                widget.VisualState = WizardVisualState.Error;
                widget.NotificationMessage = EnumHelper.Description(status);
            }
            else
            {
                widget.VisualState = WizardVisualState.Ready;
                widget.NotificationMessage = string.Empty;
            }
        }

        /// <summary>
        /// Bound commands: AddWidgetCommand runs the add wizard and DeleteWidgetCommand removes the
        /// given widget.
        /// </summary>
        public DelegateCommand AddWidgetCommand { get; set; }
        public DelegateCommand<CustomWidgetBaseViewModel> DeleteWidgetCommand { get; set; }
    }
}
