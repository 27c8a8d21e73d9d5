/*
 * Builds the series for a cost-versus-consumption chart, either per tariff from billing data or
 * per measured series from energy and cost series, and hands them to a data source that the view
 * listens to. LoadData clears the per-aggregation cache, checks the billing of the selected
 * feeders and then builds the series. Setting AggregateBy instead starts Rebuild on a background
 * task, which reuses any cached series for that aggregation. Both paths set VisualState to busy,
 * replace DataSource.Series, raise the change through a dispatcher and then restore the normal
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Translator;
using Dispatcher = System.Windows.Threading.Dispatcher;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class CostVersusConsumptionViewModel : BaseConsumptionWindowViewModel
    {
        /// <summary>
        /// Aggregation currently chosen; CreateData is called with it by both LoadData and Rebuild.
        /// </summary>
        private CostVsConsumptionAggregation _aggregateType;
        private IEnergyDataSource _ds;
        private readonly IEnergyCommunication _energyCommunication;
        /// <summary>
        /// Built series per aggregation. Entries are added only when CreateData finishes without an
        /// exception, and LoadData empties this map.
        /// </summary>
        private Dictionary<CostVsConsumptionAggregation, List<CostSeries>> _seriesCache = new Dictionary<CostVsConsumptionAggregation, List<CostSeries>>();
        private Dispatcher _dispatcher;
        public CostVersusConsumptionViewModel(IEnergyCommunication energyCommunication, IEnergyDataSource ds, IDataService service,Dispatcher dispatcher)
        {
            _ds = ds;
            _energyCommunication = energyCommunication;
            // The data source starts out empty so that its Series can be assigned later by
            // LoadData or Rebuild.
            DataSource = new CostVsConsumptionDataSource();
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// The void async signature means callers cannot await or observe it; any exception from
        /// the body is logged by the catch below instead.
        /// </summary>
        internal async void LoadData()
        {
            try
            {
                VisualState = WizardVisualState.IsBusy;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");
                Stopwatch sw = Stopwatch.StartNew();
                sw = Stopwatch.StartNew();
                // Clearing the cache forces CreateData to fetch fresh data instead of returning
                // series built for an earlier selection.
                _seriesCache.Clear();

                IsEnabled = false;
                // Series are built only when the billing of the selected feeders passes this
                // check; otherwise the chart is given null series.
                if (EnergyUtils.CheckBillingOfSelectedFeedersAreOK(_ds, this))
                {
                    DataSource.Series = await CreateData(_aggregateType);

                }
                else
                {
                    DataSource.Series = null;
                }
                // Raises the change notification after Series is replaced, so that listeners read
                // the new set.
                Dispatcher.CurrentDispatcher.Invoke(() => DataSource.FireChange());
                sw.Stop();
                VisualState = WizardVisualState.Normal;
                NotificationMessage = string.Empty;
            }
            catch (Exception exc)
            {
                UILoggerUtils.LogException(exc);
            }

        }

        /// <summary>
        /// Creates the data.
        /// </summary>
        /// <param name="aggregateType">Type of the aggregate.</param>
        /// <returns></returns>
        private async Task<IEnumerable<CostSeries>> CreateData(CostVsConsumptionAggregation aggregateType)
        {
            // Stays null if an exception occurs before the list is created, so a failed build
            // returns null.
            List<CostSeries> result = null;
            try
            {
                IEnergyProxy proxy = _energyCommunication.GetProxy()??null;
                System.Collections.Generic.Dictionary<Tuple<string, System.Guid, uint>, FENROBEX.Data.TOU.TOUConfigurationData> feederBillingData = proxy?.GetBillingMap()??null;
                // The first configuration in the billing map supplies the charges, the TOU
                // configuration ID and, for TOU, the currency.
                FENROBEX.Data.TOU.TOUConfigurationData billing = feederBillingData?.Values.First() ?? null;
                List<PlanChargeData> charges = billing.ChargeCollection.Items;
                // Demand charges measured in KVA. The query is lazy and is enumerated again by
                // whichever case runs below.
                var demands = charges.Where(x => x.ChargeType == ChargeTypeEnum.Demand && x.GetUnits() == ChargeUnitsEnum.KVA);
                // A cached result for this aggregation is returned without fetching any series.
                if (_seriesCache.TryGetValue(aggregateType, out result)) return result;
                result = new List<CostSeries>();
                switch (aggregateType)
                {
                    case CostVsConsumptionAggregation.TOU:
                        List<Tuple<Guid, int>> billingPeriodIDList = new List<Tuple<Guid, int>>();
                        foreach (PlanChargeData item in demands)
                        {
                            // One request key per KVA demand charge, pairing the TOU configuration
                            // ID with the charge ID.
                            billingPeriodIDList.Add(new Tuple<Guid, int>(billing.TouConfigurationID, item.ID));
                        }
                        
                        // Blocks on the proxy's task through Result instead of awaiting it.
                        var retType = _energyCommunication.GetProxy()?.GetBilling(billingPeriodIDList)?.Result;

                        List<EnergyBillingObject> bilData = retType.Value.Response;
                        Dictionary<TariffData, double> costs = new Dictionary<TariffData, double>();
                        Dictionary<TariffData, double> cons = new Dictionary<TariffData, double>();
                        if (bilData != null && bilData.Count > 0)
                        {
                            foreach (EnergyBillingObject bilItem in bilData)
                            {
                                foreach (EnergyBillingItem item in bilItem.Items)
                                {
                                    // Totals are keyed by the first item of the item's tariff
                                    // tuple, so items from all billing objects that share a tariff
                                    // are added together.
                                    var key = item.Tariff.Item1;
                                    if (item.CostObj != null)
                                    {
                                        if (costs.ContainsKey(key))
                                        {
                                            // Example: two items for the same tariff with costs 10
                                            // and 15 give a total of 25 for that tariff.
                                            costs[key] += item.CostObj.Value;
                                        }
                                        else
                                        {
                                            costs[key] = item.CostObj.Value;
                                        }
                                    }
                                    if (item.QuantityObj != null)
                                    {
                                        if (cons.ContainsKey(key))
                                        {
                                            cons[key] += item.QuantityObj.Value;
                                        }
                                        else
                                        {
                                            cons[key] = item.QuantityObj.Value;
                                        }
                                    }
                                }
                            }
                        }
                        // Falls back to 0 when nothing was accumulated, because Max throws on an
                        // empty sequence.
                        double maxCost = costs.Values != null && costs.Values.Count > 0 ? costs.Values.Max() : 0;
                        double maxCons = cons.Values != null && cons.Values.Count > 0 ? cons.Values.Max() : 0;
                        string currency = billing.ConfigurationCollection.Currency;

                        // One series per tariff that had a quantity. Its cost is read from the
                        // costs map under the same tariff key.
                        foreach (var item in cons)
                        {
                            CostSeries serie = new CostSeries();
                            serie.Currency = currency;
                            serie.Values = new List<double>();
                            serie.SeriesName = item.Key.Name;
                            // Every series carries the same overall maxima for consumption and
                            // cost.
                            serie.MaxConst = maxCons;
                            serie.MaxCost = maxCost;
                            serie.Cons = item.Value;
                            serie.Cost = costs[item.Key];
                            serie.BrushCode = item.Key.Color;
                            result.Add(serie);
                        }
                        break;

                    case CostVsConsumptionAggregation.Shifts:
                         string currencyData =string .Empty;


                            // A single KVA parameter built with the proxy's sync interval is used
                            // both for the consumption request and for every cost request below.
                            NetworkFeederMeasurementParameter parameter = EnergyUtils.CreateParameterByUnits(ChargeUnitsEnum.KVA, 0, _energyCommunication.GetProxy().GetSyncInterval());
                            List<MeasurementParameterBase> ps = new List<MeasurementParameterBase> { parameter };
                            // Consumption series are requested grouped by parameter and by day.
                            var energyResult = await (_energyCommunication.GetProxy()?.GetEnergyMeasurementSeries(GroupingType.Parameters, GroupingType.Day, ps, false));
                            List<SeriesBase> consumptions = energyResult.Response;

                            List<SelectedParametersData> costParams = new List<SelectedParametersData>();
                            foreach (PlanChargeData item in demands)
                            {
                                // One cost request per KVA demand charge, each pairing the same
                                // measurement parameter with that charge of the chosen billing
                                // configuration.
                                SelectedParametersData energyparam = new SelectedParametersData()
                                {
                                    MeasurementParameter = parameter,
                                    ParameterGroup = EnergyParameterType.Total,
                                    PhaseCharge = new ChargeViewModel(new Tuple<Guid, string>(billing.TouConfigurationID, billing.Name), new Tuple<int, string>(item.ID, item.Name))
                                };
                                costParams.Add(energyparam);
                            }

                            var costResult = await (_energyCommunication.GetProxy()?.GetEnergyCostSeries(GroupingType.Parameters, GroupingType.Day, costParams, false));
                            List<SeriesBase> costSeriesList = costResult.Response;

                            // Each maximum is the largest per-series sum. Because both start at 0,
                            // they stay 0 when there are no series or when every sum is negative.
                            double maxConst = 0;
                            double maxCos = 0;
                            if(consumptions!=null&&consumptions.Count>0)
                                foreach (SeriesBase ser in consumptions)
                                {
                                    double val = ser.Values.Sum();
                                    // Example: consumption series summing to 120 and 80 give a
                                    // maxConst of 120.
                                    maxConst = val > maxConst ? val : maxConst;
                                }
                            if(costSeriesList!=null&&costSeriesList.Count>0)
                                foreach (SeriesBase ser in costSeriesList)
                                {
                                    double val = ser.Values.Sum();
                                    maxCos = val > maxCos ? val : maxCos;
                                }

                            foreach (SeriesBase consSer in consumptions)
                            {
                                // A cost series is matched to a consumption series by name. The
                                // first match is used.
                                SeriesBase costSer = costSeriesList.FirstOrDefault(x => x.Name == consSer.Name);
                                double cost = 0;
                                if (costSer != null)
                                {
                                    cost = costSer.Values.Sum();
                                    // currencyData is declared outside the loop and changes only
                                    // on a match, so an unmatched series takes the currency of the
                                    // previous match, or the empty string if there has been none.
                                    currencyData = costSer.Units;
                                }
                                CostSeries serie = new CostSeries();
                                serie.Currency = currencyData;
                                serie.Values = new List<double>();
                                serie.SeriesName = consSer.Name;
                                serie.MaxConst = maxConst;
                                serie.MaxCost = maxCos;
                                // Consumption and cost are totals over all daily values of the
                                // matched series; Values itself is left empty.
                                serie.Cons = consSer.Values.Sum();
                                serie.Cost = cost;
                                if(costSer!=null)
                                serie.BrushCode = costSer.Color;
                                result.Add(serie);
                            }
                        break;
                    default:
                        break;
                }
                // Reached only when the switch completes, so a failed build is not cached.
                _seriesCache[aggregateType] = result;
            }
            catch (Exception e)
            {
                // An exception anywhere above is logged, and whatever result holds at that point
                // is returned.
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(e);
            }
            return result;
        }

        /// <summary>
        /// Gets the aggregate options.
        /// </summary>
        /// <value>
        /// The aggregate options.
        /// </value>
        public IEnumerable<ValueAndDescription> AggregateOptions
        {
            // Lists every value of the aggregation enum together with its description, as provided
            // by EnumHelper.
            get { return EnumHelper.GetAllValuesAndDescriptions<CostVsConsumptionAggregation>(); }
        }

        /// <summary>
        /// Gets or sets the type of the aggregate.
        /// </summary>
        /// <value>
        /// The type of the aggregate.
        /// </value>
        public CostVsConsumptionAggregation AggregateBy
        {
            get { return _aggregateType; }
            set
            {
                // The field is stored before the rebuild starts; Rebuild reads the field when it
                // runs rather than the value passed here.
                _aggregateType = value;
                // The rebuild runs on the thread pool without being awaited, so the setter returns
                // at once.
                Task.Run(() => Rebuild());
            }
        }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>
        /// The data source.
        /// </value>
        public CostVsConsumptionDataSource DataSource { get; set; }

        /// <summary>
        /// Unlike LoadData, this does not clear the cache or check billing, so returning to an
        /// aggregation that was already built reuses its series.
        /// </summary>
        private async void Rebuild()
        {
            VisualState = WizardVisualState.IsBusy;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");
            DataSource.Series = await CreateData(_aggregateType);
            // Uses the dispatcher given to the constructor to raise the change, since this method
            // runs on a thread-pool thread.
            _dispatcher.Invoke(() => DataSource.FireChange());
            VisualState = WizardVisualState.Normal;
            NotificationMessage = string.Empty;
        }
    }
}
