/*
 * Home energy dashboard that loads consumption and billing data for the selected feeders and then
 * refreshes its four chart view models. LoadEnergyData, which overrides a base method, starts
 * server requests as parallel tasks. With comparison on, it runs a second pair for the comparison
 * range. It stores the results in the two raw-data fields. After that it calls LoadData on each
 * chart in a fixed order. The charts receive this instance at construction, and the public getters
 * hand them the stored data, the selected components and the billing checks. Time ranges and
 * selected components come from the base class's _resolution and _selectedComponents.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class HomeDashboardViewModel : DashboardViewModelBase, IEnergyDataSource
    {
        public HomeDashboardViewModel(IEventAggregator eventAggregator, IDataService dataService, ICommunicationService comService, IEnergyService energyService, IDialogController commonDialogController, IEnergyController controller)
                                    :base(String.Empty, eventAggregator, dataService, comService, energyService, commonDialogController, controller, null, false)
        {            
            // The chart view models are created before _consumptionRawData is set, so a chart that
            // calls GetData from its own constructor would get null.
            InitChartsAndDiagrams();
            // Starts with an empty object rather than null, so GetData returns a value even before
            // the first load completes.
            _consumptionRawData = new ConsumptionRawData();
        }

        private void InitChartsAndDiagrams()
        {
            // Each chart receives this instance, which exposes the loaded data through GetData,
            // GetCompareToData and the other public getters.
            ConsumptionSummary = new ConsumptionViewModel(_energyCommunication, this, _dataService, _eventAggregator);
            ConsumptionByTimeOfDay = new ConsumptionByTimeOfDayViewModel(_energyCommunication, this);
            RT = new RTViewModel(this, _energyService);
            CostVersusConsumption = new CostVersusConsumptionViewModel(_energyCommunication, this, _dataService, _dispatcher);
        }

        #region Charts and Diagrams
        public ConsumptionViewModel ConsumptionSummary { get; set; }
        public ConsumptionByTimeOfDayViewModel ConsumptionByTimeOfDay { get; set; }
        public RTViewModel RT { get; set; }
        public CostVersusConsumptionViewModel CostVersusConsumption { get; set; }

        #endregion

        /// <summary>
        /// Returns OK unless a request reports another status. An exception, including
        /// cancellation, is caught here: it switches the view to Error and shows the message, and
        /// the method returns whatever status was set before the throw, usually OK.
        /// </summary>
        protected override async Task<PQZStatus> LoadEnergyData(LoadDataState state, CancellationToken token)
        {
          
            PQZStatus res = PQZStatus.OK;
            try
            {
                VisualState = WizardVisualState.Executing;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

                // The feeder map and the parameter list are built once and shared by the
                // current-range and comparison-range requests.
                Dictionary<string, List<Tuple<Guid, uint>>> serverURLWithComponents = CreateFeedersMap();

                List<MeasurementParameterBase> parametes = CreateHomeParameters();
                Stopwatch _stopWatch1 = Stopwatch.StartNew();

                Task<ConsumptionRawData> pfCompareTask;

                // With comparison on, a state other than FullLoading, ReLoading or Compare sends
                // no requests and leaves res at OK. The charts are then rebuilt from the raw data
                // already stored.
                if (_resolution.CompareTo)
                {
                    if (state == LoadDataState.FullLoading || state == LoadDataState.ReLoading || state == LoadDataState.Compare)
                    {
                        {
                            res = PQZStatus.OK;
                            // GetUTCTimeRange(false) gives the current range, and true gives the
                            // comparison range. Their four items map to Start, End, WhishedPoints
                            // and Interval.
                            Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> t = _resolution.GetUTCTimeRange(false);
                            EnergyRequestSettings reqSettings = new EnergyRequestSettings() { Start = t.Item1, End = t.Item2, WhishedPoints = t.Item3, Resolution = _resolution.Resolution, SubResolution = _resolution.SubResolution, Interval = t.Item4 };
                            List<Task> taskList = new List<Task>();

                            // All four requests run at the same time. The last argument of
                            // InitEnergyObject tells the comparison request apart from the current
                            // one.
                            var loadRespTask = Task.Run(() =>
                            {
                                return _energyCommunication.InitEnergyObject(serverURLWithComponents, parametes, reqSettings, false, token);

                            }, token);
                            taskList.Add(loadRespTask);

                            var pfTask = Task.Run(() =>
                            {
                                return _energyService.GetPFAndBillingIntervalsData(_selectedComponents, reqSettings, token);

                            }, token);
                            taskList.Add(pfTask);

                            Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> t2 = _resolution.GetUTCTimeRange(true);
                            EnergyRequestSettings compareReqSettings = new EnergyRequestSettings() { Start = t2.Item1, End = t2.Item2, WhishedPoints = t2.Item3, Resolution = _resolution.Resolution, SubResolution = _resolution.SubResolution, Interval = t2.Item4 };

                            var loadCompareRespTask = Task.Run(() =>
                            {
                                return _energyCommunication.InitEnergyObject(serverURLWithComponents, parametes, compareReqSettings, true, token);

                            }, token);
                            taskList.Add(loadCompareRespTask);

                            pfCompareTask = Task.Run(() =>
                            {
                                return _energyService.GetPFAndBillingIntervalsData(_selectedComponents, compareReqSettings, token);

                            }, token);
                            taskList.Add(pfCompareTask);

                            // Waiting for every task before reading any Result means no Result
                            // call blocks. A faulted task makes this await throw, and the catch
                            // block handles it.
                            await Task.WhenAll(taskList.ToArray());
                            // In this branch only the current-range InitEnergyObject status is
                            // used. The power-factor and billing results are stored without
                            // checking their ConsumptionDataStatus.
                            res = loadRespTask.Result != PQZStatus.OK ? loadRespTask.Result : res;
                            _consumptionRawData = pfTask.Result;
                            _compareToConsumptionRawData = pfCompareTask.Result;
                        }
                    }
                }
                else
                {
                    // Without comparison, only the current range is requested, and
                    // _compareToConsumptionRawData keeps its previous value.
                    Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> t1 = _resolution.GetUTCTimeRange(false);
                    EnergyRequestSettings reqSettings = new EnergyRequestSettings() { Start = t1.Item1, End = t1.Item2, WhishedPoints = t1.Item3, Resolution = _resolution.Resolution, SubResolution = _resolution.SubResolution, Interval = t1.Item4 };
                    
                    List<Task> taskList = new List<Task>();

                    var loadRespTask = Task.Run(() =>
                    {
                        return _energyCommunication.InitEnergyObject(serverURLWithComponents, parametes, reqSettings, false, token);

                    });
                    taskList.Add(loadRespTask);

                    pfCompareTask = Task.Run(() =>
                    {
                        return _energyService.GetPFAndBillingIntervalsData(_selectedComponents, reqSettings, token);

                    });
                    taskList.Add(pfCompareTask);
                    await Task.WhenAll(taskList.ToArray());
                    _consumptionRawData = pfCompareTask.Result;
                    // In this branch the status comes from the consumption data's own
                    // ConsumptionDataStatus, not from InitEnergyObject.
                    res = _consumptionRawData.ConsumptionDataStatus != PQZStatus.OK ? _consumptionRawData.ConsumptionDataStatus : res;
                }

                // Every status except NoDataFound, error statuses included, goes on to rebuild the
                // charts.
                if (res != PQZStatus.NoDataFound)
                {
                    VisualState = WizardVisualState.Executing;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart...");
                    // Yields once after the "Building chart..." message is set and before the
                    // chart loads run in order.
                    await Task.Delay(1);
                    RT.LoadData();
                    ConsumptionByTimeOfDay.LoadData(true);
                    ConsumptionSummary.LoadData();
                    CostVersusConsumption.LoadData();
                    NotifyLoadingFinished(null);
                }
                else
                {
                    // When no data was found and a query is still running, the Executing state and
                    // the request message stay on screen.
                    if (!IsQueryRunning)
                        NotifyLoadingFinished(null);
                }
               
            }
            catch (Exception ex)
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Builds two parameters, one for consumption under the GENERAL_ORGANIZATION group and one
        /// for demand under REAL_POWER. Both use the sync interval reported by the non-compare
        /// proxy.
        /// </summary>
        private List<MeasurementParameterBase> CreateHomeParameters()
        {
            List<MeasurementParameterBase> paramList = new List<MeasurementParameterBase>();

            NetworkFeederMeasurementParameter consumptionP = EnergyUtils.CreateConsumptionParameter(_energyCommunication.GetProxy(false).GetSyncInterval(), 0, Group.GENERAL_ORGANIZATION);
            paramList.Add(consumptionP);
            consumptionP = EnergyUtils.CreateDemandParameter(_energyCommunication.GetProxy(false).GetSyncInterval(), 0, Group.REAL_POWER);
            paramList.Add(consumptionP);

            return paramList;
        }

        /// <summary>
        /// Returns a 10-minute interval whatever resolution is passed, so GetSelectedInterval
        /// always reports 10 minutes.
        /// </summary>
        private SyncInterval GetSyncInterval(ResolutionObject resolution)
        {
            return new SyncInterval(IntervalSynchronized.IS10MIN);
        }

        public Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> GetSelectedComponents()
        {
            // Copies the dictionary, so callers can add or remove keys without touching
            // _selectedComponents. The component lists inside it are still the same list objects.
            return new Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>>(_selectedComponents);
        }



        /// <summary>
        /// The error argument is not read. Finishing always clears the visual state and the
        /// message.
        /// </summary>
        private void NotifyLoadingFinished(string error)
        {
            VisualState = WizardVisualState.None;
            NotificationMessage = "";
        }

        private void NotifyLoadingData()
        {

        }

        public SyncInterval GetSelectedInterval()
        {
            return GetSyncInterval(_resolution);
        }

        public ConsumptionRawData GetData()
        {
            return _consumptionRawData;
        }

        public ConsumptionRawData GetCompareToData()
        {
            return _compareToConsumptionRawData;
        }



        /// <summary>
        /// Today and Yesterday are split into 1-hour steps and Week into 24-hour steps. Custom and
        /// every other sub-resolution throw NotImplementedException.
        /// </summary>
        public PQZTimeSpan GetTimeRangeResolution()
        {
            switch (_resolution.SubResolution)
            {
                case Resolution.Custom: throw new NotImplementedException();
                case Resolution.Today:                   
                case Resolution.Yesterday:
                    return PQZTimeSpan.FromHours(1);
                case Resolution.Week:                    
                    return PQZTimeSpan.FromHours(24);                   
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// True only when the billing map has exactly as many keys as there are selected components
        /// and every component has an entry. For example, two servers with 2 and 1 components give
        /// 3, so a map with 4 keys fails at once, even if all 3 components are present.
        /// </summary>
        public bool IsAllSelectedFeedersAttachedToBilling()
        {
           var totalSelectedFeedersCount = _selectedComponents.Values.SelectMany(x => x).Count();
            Dictionary<Tuple<string, Guid, uint>, FENROBEX.Data.TOU.TOUConfigurationData> billingMapping = _energyCommunication.GetProxy(false).GetBillingMap();

            if (billingMapping.Keys.Count != totalSelectedFeedersCount)
                return false;

            foreach (var itemCompositeKeyToComponentIDs in _selectedComponents)
            {
                foreach (var componentID in itemCompositeKeyToComponentIDs.Value)
                {
                    // Billing keys combine the server's RootURL with the component's Guid and
                    // number. The same Guid on two servers therefore counts as two keys.
                    var componentKey = new Tuple<string, Guid, uint>(itemCompositeKeyToComponentIDs.Key.RootURL, componentID.Item1, componentID.Item2);
                    if (!billingMapping.ContainsKey(componentKey))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the TouConfigurationID of every entry in the billing map against the first
        /// entry. It looks at the whole map, not only the selected components. A null or empty map
        /// counts as the same billing.
        /// </summary>
        public bool IsSameBillingAttachedToFeeders()
        {
            Dictionary<Tuple<string, Guid, uint>, FENROBEX.Data.TOU.TOUConfigurationData> billingMapping = _energyCommunication.GetProxy(false).GetBillingMap();

            if (billingMapping == null || billingMapping.Keys.Count == 0)
                return true;

            var firstSelectedBilling = billingMapping.First().Value;

            return billingMapping.Select(x => x.Value).All(y => y.TouConfigurationID == firstSelectedBilling.TouConfigurationID);
        }

        public ResolutionObject SelectionResolution
        {
            get { return _resolution; }
        }

        #region Private members

        /// <summary>
        /// Holds the power-factor and billing result of the current range, replaced on every load
        /// that sends requests.
        /// </summary>
        private ConsumptionRawData _consumptionRawData;
        /// <summary>
        /// Holds the comparison-range result. It is null until a load runs with CompareTo set.
        /// </summary>
        private ConsumptionRawData _compareToConsumptionRawData;

        #endregion
    }
}
