/*
 * Fetches energy, demand, power factor, billing and tariff data from connected servers and shapes
 * it for the energy views. Each public method groups the selected (component, feeder) pairs by
 * server, builds one FENROBEX request of records per server, sends it through the communication
 * service and parses the returned records into result objects. The power factor path first asks
 * for billing intervals, then builds the chart time vector, then runs two parallel requests that
 * both write into the same ConsumptionRawData. The real-time path adds six records per component
 * in a fixed order and parses the reply by record position. The billing-map paths load the
 * server's TOU configurations first, then resolve each feeder's configured TOU id against them.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Utils;
using TelroLor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.EnergyModule.Services
{
    /// <summary>
    /// Class that is Implemented <see cref="IEnergyService"/> interface
    /// and gives services for EnergyModule queries and data
    /// </summary>
    [Export(typeof(IEnergyService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EnergyService : IEnergyService
    {
        /// <summary>
        /// event aggregator for prism eventing mechanism
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Sends each built request to a server's root URL; every network call in this class except
        /// the configuration lookups goes through it.
        /// </summary>
        private readonly ICommunicationService _communicationService;
        /// <summary>
        /// Resolves servers by composite key or root URL; the server's ConnectionState, SessionID
        /// and RootServer.URL decide whether and where each request is sent.
        /// </summary>
        private readonly IDataService _dataService;
        /// <summary>
        /// Supplies a server's TOU configurations and per-component configuration values, used by
        /// the billing-map methods and FindBillingForEachFeeder.
        /// </summary>
        private IConfigurationService _configurationService;
        /// <summary>
        /// Largest number of points one time window may cover in GetRequestsTimes; longer ranges
        /// are cut into windows of this many steps of the interval sync.
        /// </summary>
        private readonly int NUM_OF_POINT_TO_SPLIT = 100000;

        /// <summary>
        /// EnergyService ctor.
        /// </summary>
        [ImportingConstructor]
        public EnergyService(IEventAggregator eventAggregator, ICommunicationService communicationService, IDataService dataService, IConfigurationService configurationService)
        {

            // Dependencies arrive through MEF's importing constructor; with the Shared creation
            // policy one instance serves every importer of IEnergyService.
            _communicationService = communicationService;
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            _configurationService = configurationService;
        }

        /// <summary>
        /// Gets billing intervals and power factor data for every selected server into one
        /// ConsumptionRawData. For each logged-in server it asks for each component's billing
        /// interval, rebuilds the chart time vector, then runs a total power factor request and a
        /// per-feeder power factor request in parallel and waits for both. Servers not logged in
        /// get NotConnected errors. Cancellation is checked between steps and returns the partly
        /// filled response with status CancelationRequested; exceptions are logged and the partial
        /// response is still returned.
        /// </summary>
        public async Task<ConsumptionRawData> GetPFAndBillingIntervalsData(
            Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComponents, EnergyRequestSettings settings,
            CancellationToken token)
        {
            // Item1 start, Item2 end, Item3 wished number of points, Item4 interval, all copied
            // from settings; both tasks below read this same tuple.
            Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange = null;
            var response = new ConsumptionRawData();
            try
            {
                timeRange = new Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum>(settings.Start, settings.End, settings.WhishedPoints, settings.Interval);

                response.UtcEndTime = timeRange.Item2;
                var watch = Stopwatch.StartNew();
                watch.Start();
                // In this method the status only ever changes from OK to CancelationRequested;
                // per-feeder failures are recorded through FillErrors instead.
                response.ConsumptionDataStatus = PQZStatus.OK;
                foreach (var serverAndComps in selectedComponents)
                {
                    var s = _dataService.GetServer(serverAndComps.Key);
                    if (s.ConnectionState == ConnectionState.LoggedIn)
                    {
                        // Component id to (status, billing interval), filled from the billing
                        // interval response; only entries with OK status are copied into
                        // EnergyIntervals.
                        var compBillingIntervalMap = new Dictionary<Guid, Tuple<PQZStatus, EnergyIntervalEnum>>();

                        // Groups the feeder numbers of the selected pairs by component id, so each
                        // group's Key is a component and its items are feeder numbers; e.g.
                        // (A,1),(A,2),(B,1) gives A:{1,2} and B:{1}. The query is deferred and
                        // re-evaluated wherever it is enumerated, including inside the tasks.
                        var feedersByComp = from cf in serverAndComps.Value
                                            group cf.Item2 by cf.Item1 into feeders
                                            select feeders;

                        // Cancellation is checked before and after each network call; each early
                        // return hands back the response built so far with status
                        // CancelationRequested.
                        if (token.IsCancellationRequested)
                        {
                            response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                            return response;
                        }

                        var fenrobexReq = new FENROBEXRequest() { SessionID = s.SessionID };
                        // The map handed to the builder is the one ParseBillingResponse later
                        // updates by ref from the reply, so both calls must share the same
                        // instance.
                        EnergyServiceUtils.BuildBillingIntervalRequest(serverAndComps, compBillingIntervalMap, fenrobexReq);
                        // Awaited to completion before the power factor tasks are created, so
                        // EnergyIntervals for this server is set before they run.
                        var resp = await _communicationService.RequestAsync(fenrobexReq, s.RootServer.URL, null, null, true, "Energy");

                        if (token.IsCancellationRequested)
                        {
                            response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                            return response;
                        }

                        EnergyServiceUtils.ParseBillingResponse(ref compBillingIntervalMap, resp);
                        foreach (var comp in compBillingIntervalMap)
                        {
                            if (comp.Value.Item1 == PQZStatus.OK)
                            {
                                // Billing intervals are keyed by (server, component), unlike the
                                // chart data, which is keyed by (server, component, feeder).
                                var key = new Tuple<ServerCompositeKey, Guid>(serverAndComps.Key, comp.Key);
                                response.EnergyIntervals[key] = comp.Value.Item2;
                            }
                        }

                        if (token.IsCancellationRequested)
                        {
                            response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                            return response;
                        }

                        // The chart time vector must exist before the tasks start, because
                        // ParsePFResponse maps every returned timestamp onto er.ChartTimeVector
                        // buckets; it is rebuilt for each server from the same settings.
                        UpdateChartVector(settings, response, timeRange);

                        var tasksList = new List<Task>();
                        // Total power factor task. Passing the token to Task.Run means a token
                        // cancelled before the task starts leaves the task cancelled, and
                        // Task.WhenAll then throws, which the outer catch logs.
                        var consumptionTask = Task.Run(async () =>
                        {
                            var consumptionReq = new FENROBEXRequest() { SessionID = s.SessionID };
                            foreach (var feeders in feedersByComp)
                            {
                                // One total power factor record per component over the whole time
                                // range; the records of all components share one request.
                                var record = EnergyServiceUtils.BuildPFTotalRequest(timeRange, feeders);
                                consumptionReq.AddRecord(record);
                            }

                            if (token.IsCancellationRequested)
                            {
                                response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                                return;
                            }

                            var stopwatch = Stopwatch.StartNew();
                            var consResp = await _communicationService.RequestAsync(consumptionReq, s.RootServer.URL, null, null, true, "Energy Total Power Factor");
                            stopwatch.Stop();
                            if (token.IsCancellationRequested)
                            {
                                response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                                return;
                            }
                            // On an OK reply ParseEnergyResponse fills response, passed by ref;
                            // otherwise every selected feeder of this server is marked with the
                            // reply status.
                            if (consResp.ResponseStatus == PQZStatus.OK)
                            {
                                EnergyServiceUtils.ParseEnergyResponse(ref response, serverAndComps, consResp);
                            }
                            else
                            {
                                EnergyServiceUtils.FillErrors(response, serverAndComps, consResp.ResponseStatus);
                            }

                            if (token.IsCancellationRequested)
                            {
                                response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                            }
                            return;
                        }, token);

                        if (token.IsCancellationRequested)
                        {
                            response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                            return response;
                        }

                        tasksList.Add(consumptionTask);
                        // Per-feeder power factor task: CreatePFRequest may split each component's
                        // range at daylight saving changes, and ParsePFResponse sums the split
                        // pieces back into chart buckets. It writes into the same response object
                        // as the task above.
                        var pFPerFeederTask = Task.Run(async () =>
                        {
                            var pfReq = new FENROBEXRequest() { SessionID = s.SessionID };
                            var stopwatch = Stopwatch.StartNew();

                            CreatePFRequest(ref pfReq, feedersByComp, response, settings);

                            if (token.IsCancellationRequested)
                            {
                                response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                                return;
                            }

                            // A request with no records is not sent, which happens when this
                            // server has no selected components.
                            if (pfReq.RecordsCount > 0)
                            {
                                var pfResp =
                                    await _communicationService.RequestAsync(pfReq, s.RootServer.URL, null, null, true,
                                        "Energy Power Factor");
                                // Parsed under this server's key; ParsePFResponse catches and logs
                                // its own exceptions, so a parse failure does not fault this task.
                                ParsePFResponse(pfResp, response, serverAndComps.Key);
                            }

                            if (token.IsCancellationRequested)
                            {
                                response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                                return;
                            }

                            stopwatch.Stop();
                            return;
                        }, token);

                        tasksList.Add(pFPerFeederTask);
                        if (token.IsCancellationRequested)
                        {
                            response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                            return response;
                        }

                        // Both tasks of this server must finish before the next server is handled,
                        // so servers are processed one after another while each server's two
                        // requests overlap.
                        await Task.WhenAll(tasksList.ToArray());
                        if (token.IsCancellationRequested)
                        {
                            response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                            return response;
                        }
                    }
                    else
                    {
                        // A server that is not logged in gets NotConnected for its components, and
                        // the loop goes on with the next server.
                        EnergyServiceUtils.FillErrors(response, serverAndComps, PQZStatus.NotConnected);
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a cancelled task rethrown by Task.WhenAll, are logged and
                // the partly filled response is returned; the check below then marks it cancelled
                // if the token was set.
                UILoggerUtils.LogException(ex);
            }
            if (token.IsCancellationRequested)
            {
                response.ConsumptionDataStatus = PQZStatus.CancelationRequested;
                return response;
            }
            return response;
        }

        /// <summary>
        /// Reads a billing response into er. First it maps each record whose index is a key in
        /// dayligthsTuning to the record right after it, the pairs CreateBillingDaysRequest marks.
        /// Then every network feeder measurement with values in every data record goes to
        /// ParseBillingDemand under key (server, record ObjectID, feeder number).
        /// </summary>
        private void ParseBillings(ConsumptionRawData er, KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps,
            FENROBEXResultStatusPair<FENROBEXResponse> billingResp, Dictionary<int, int> dayligthsTuning)
        {
            var fenrobexRecDictionary = new Dictionary<FENROBEXRecordBase, FENROBEXRecordBase>();
            var records = billingResp.Response.GetRecords();
            for (int i = 0; i < billingResp.Response.GetRecords().Count; i++)
            {
                if (dayligthsTuning.ContainsKey(i))
                {
                    // records[i + 1] is the record right after the marked one, so a marked index
                    // must not be the last record of the response.
                    fenrobexRecDictionary[records[i]] = records[i + 1];
                }
            }
            foreach (var rec in billingResp.Response.GetRecords())
            {
                if (rec is BaseDataRecord)
                {
                    var dbData = rec as BaseDataRecord;
                    var measList = dbData.MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
                    if (measList != null)
                    {
                        foreach (var measure in measList)
                        {
                            // Only network feeder parameters carry the feeder number needed for
                            // the result key; other parameter types are skipped.
                            var nfp = measure.MeasurementParameter as NetworkFeederMeasurementParameter;

                            if (nfp == null)
                            {
                                continue;
                            }

                            if (measure.MeasurementValues == null)
                            {
                                continue;
                            }

                            var key = new Tuple<ServerCompositeKey, Guid, uint>(serverAndComps.Key, rec.ObjectID.Value, nfp.FeederNumber);
                            ParseBillingDemand(er, fenrobexRecDictionary, dbData, measure, nfp, key);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Routes one feeder measurement by its group. Energy groups (active, reactive, apparent)
        /// store the first value as the sum since the billing date, replacing any earlier value for
        /// the key. Demand groups append one DemandBillingCostPerPeriod per record to a list per
        /// key, created on first use, so a feeder with three billing periods ends up with three
        /// entries. Other groups are ignored.
        /// </summary>
        private void ParseBillingDemand(ConsumptionRawData er, Dictionary<FENROBEXRecordBase, FENROBEXRecordBase> dayligthsTuning, BaseDataRecord baseRec, MeasurementParameterAndValues paramAndVal, NetworkFeederMeasurementParameter nfp, Tuple<ServerCompositeKey, Guid, uint> key)
        {
            if (nfp.Group == Group.ENERGYINACT)
            {
                // Expects at least one value, since First throws on an empty list; the result is
                // read through GetFENROBEXValue as a double.
                er.ConsumptionActiveSumFromBillingDate[key] = EnergyUtils.GetFENROBEXValue(paramAndVal.MeasurementValues.First());
                return;
            }

            if (nfp.Group == Group.ENERGYINREA)
            {
                er.ConsumptionReactiveSumFromBillingDate[key] = EnergyUtils.GetFENROBEXValue(paramAndVal.MeasurementValues.First());
                return;
            }

            if (nfp.Group == Group.ENERGYAPP)
            {
                er.ConsumptionAppSumFromBillingDate[key] = EnergyUtils.GetFENROBEXValue(paramAndVal.MeasurementValues.First());
                return;
            }


            if (nfp.Group == Group.DEMANDINACT)
            {
                // TryGetValue followed by storing the new list keeps a single list per key across
                // all records of the response.
                if (!er.ActiveDemandMaxFromBillingDate.TryGetValue(key, out List<DemandBillingCostPerPeriod> value))
                {
                    value = new List<DemandBillingCostPerPeriod>();
                    er.ActiveDemandMaxFromBillingDate[key] = value;
                }

                value.Add(CreateBillingDate(paramAndVal.MeasurementValues, baseRec, dayligthsTuning));
                return;
            }

            if (nfp.Group == Group.DEMANDINREA)
            {
                if (!er.ReactiveDemandMaxFromBillingDate.TryGetValue(key, out List<DemandBillingCostPerPeriod> value))
                {
                    value = new List<DemandBillingCostPerPeriod>();
                    er.ReactiveDemandMaxFromBillingDate[key] = value;
                }

                value.Add(CreateBillingDate(paramAndVal.MeasurementValues, baseRec, dayligthsTuning));
                return;
            }

            if (nfp.Group == Group.DEMANDAPP)
            {
                if (!er.ApparentDemandMaxFromBillingDate.TryGetValue(key, out List<DemandBillingCostPerPeriod> value))
                {
                    value = new List<DemandBillingCostPerPeriod>();
                    er.ApparentDemandMaxFromBillingDate[key] = value;
                }

                value.Add(CreateBillingDate(paramAndVal.MeasurementValues, baseRec, dayligthsTuning));
            }
        }

        /// <summary>
        /// Merges per-feeder power factor values into er.ChartPFParameter keyed by (server,
        /// component, feeder). Each value's timestamp is mapped to a chart bucket with
        /// GetAggregationIndex; allDataTimeStamps lists bucket times seen in earlier records, in
        /// first-seen order. A value whose bucket was seen before and already has a slot is added
        /// into that slot, otherwise it is appended. Error records are skipped. Results are copied
        /// into er only at the end, so an exception before that stores nothing.
        /// </summary>
        private void ParsePFResponse(FENROBEXResultStatusPair<FENROBEXResponse> pfResponse,
            ConsumptionRawData er, ServerCompositeKey serverKey)
        {
            try
            {
                // One accumulator per (component id, feeder number), created with an empty value
                // list the first time that feeder appears.
                var intervalCollecter = new Dictionary<Tuple<Guid, uint>, MeasurementParameterAndValues>();
                var allDataTimeStamps = new List<PQZDateTime>();

                foreach (var record in pfResponse.Response.GetRecords())
                {
                    if (record is ErrorRecord)
                    {
                        continue;
                    }

                    if (record is BaseDataRecord)
                    {
                        var baseRec = record as BaseDataRecord;
                        if (baseRec != null)
                        {
                            foreach (var evr in baseRec.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                            {
                                var netParam = evr.MeasurementParameter as NetworkFeederMeasurementParameter;

                                var feederInterval = new Tuple<Guid, uint>(record.ObjectID.Value, netParam.FeederNumber);
                                if (!intervalCollecter.TryGetValue(feederInterval, out MeasurementParameterAndValues mav))
                                {
                                    mav = new MeasurementParameterAndValues(netParam, new List<BaseValue>(), PQZStatus.OK);
                                    intervalCollecter[feederInterval] = mav;
                                }

                                if (evr.MeasurementValues != null && evr.MeasurementValues.Count > 0)
                                {
                                    for (int i = 0; i < evr.MeasurementValues.Count; i++)
                                    {
                                        // Example: record 1 covers buckets T0 and T1, so its
                                        // values go to slots 0 and 1 and allDataTimeStamps becomes
                                        // [T0, T1]; record 2, a later daylight piece whose first
                                        // value falls in T1, finds index 1 with two slots present
                                        // and adds into slot 1.
                                        int index = EnergyUtils.GetAggregationIndex(baseRec.DataTimeStamps[i], er.ChartTimeVector);
                                        var dateTimeIndex = allDataTimeStamps.IndexOf(er.ChartTimeVector[index]);

                                        // -1 means the bucket first appears in this record; the
                                        // count test also appends when this feeder has fewer slots
                                        // than the bucket's position.
                                        if (dateTimeIndex == -1 || mav.MeasurementValues.Count <= dateTimeIndex)//doesn't exist
                                        {
                                            mav.MeasurementValues.Add(evr.MeasurementValues[i]);
                                        }
                                        else
                                        {
                                            // Values here are expected to be FENROBEXValue<float>.
                                            var oldMeasurementValue = mav.MeasurementValues[dateTimeIndex] as FENROBEXValue<float>;
                                            // The add changes the value object already held in
                                            // mav, so the slot keeps its object and only its Value
                                            // grows.
                                            oldMeasurementValue.Value += (evr.MeasurementValues[i] as FENROBEXValue<float>).Value;
                                        }
                                    }
                                }
                            }

                            // Buckets are registered only after all of this record's measurements
                            // are handled, so this record's values are summed only into buckets
                            // that earlier records introduced.
                            foreach (var timeStamp in baseRec.DataTimeStamps)
                            {
                                int index = EnergyUtils.GetAggregationIndex(timeStamp, er.ChartTimeVector);

                                if (!allDataTimeStamps.Contains(er.ChartTimeVector[index]))
                                {
                                    allDataTimeStamps.Add(er.ChartTimeVector[index]);
                                }
                            }
                        }
                    }
                }

                foreach (var intervals in intervalCollecter)
                {
                    var compKey =
                        new Tuple<ServerCompositeKey, Guid, uint>(serverKey, intervals.Key.Item1, intervals.Key.Item2);
                    er.ChartPFParameter[compKey] = intervals.Value;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Adds power factor records for each component to fenrobexReq. Without a daylight saving
        /// change in the range, each component gets one record from Start to End. Otherwise each
        /// component's range is cut at every transition: each segment runs from the previous cut,
        /// or Start, to the transition converted to UTC, and a final segment runs to End, each with
        /// the UTC offset valid at its own start. With one transition T this gives two records,
        /// Start to T and T to End.
        /// </summary>
        private void CreatePFRequest(ref FENROBEXRequest fenrobexReq,
            IEnumerable<IGrouping<Guid, uint>> feedersByComp, ConsumptionRawData er, EnergyRequestSettings settings)
        {
            var dayLightTimes = new List<PQZDateTime>();
            // One sync interval, from settings.Resolution over the whole range, is used for every
            // record and every segment.
            SyncInterval pfSync = EnergyServiceUtils.GetSyncIntervalByResolution(settings.Resolution, settings.Start, settings.End);

            uint? timeZoneID;
            long utcOffset;
            // Time zone id and offset come from the localization settings; in the split branch the
            // offset is recomputed for each segment.
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneID, out utcOffset);

            if (!TryGetDayLights(settings.Start, settings.End, out dayLightTimes))
            {
                //One record per component
                foreach (var feeders in feedersByComp)
                {
                    var record = CreatePFRecord(settings.Start, settings.End, pfSync, timeZoneID, utcOffset, feeders);
                    fenrobexReq.AddRecord(record);
                }
            }
            else
            {
                var currentStart = settings.Start;
                LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(currentStart);
                //Records per component, split at the daylight saving changes
                foreach (var feeders in feedersByComp)
                {
                    // Reset for each component, so every component is split from the same Start.
                    currentStart = settings.Start;
                    foreach (var dayLightDate in dayLightTimes)
                    {
                        // The offset is taken at the segment's start, so a segment that begins
                        // before a transition carries the offset in force before it.
                        utcOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(currentStart.DateTime).TicksTelroLor;
                        var currentEnd = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(dayLightDate);
                        var record = CreatePFRecord(currentStart, currentEnd, pfSync, timeZoneID, utcOffset, feeders);
                        fenrobexReq.AddRecord(record);
                        // The next segment begins exactly where this one ended, so consecutive
                        // segments leave no gap.
                        currentStart = currentEnd;
                    }

                    utcOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(currentStart.DateTime).TicksTelroLor;
                    var lastRecord = CreatePFRecord(currentStart, settings.End, pfSync, timeZoneID, utcOffset, feeders);
                    fenrobexReq.AddRecord(lastRecord);
                }
            }
        }

        /// <summary>
        /// Builds one raw-data record for a component covering start to end in TicksTelroLor, with
        /// one power factor parameter per feeder of the group at the given sync; e.g. a group with
        /// feeders 1 and 3 yields two parameters in one record. The remaining constructor arguments
        /// are fixed values passed unchanged.
        /// </summary>
        private static GetBaseDataRecord CreatePFRecord(PQZDateTime start, PQZDateTime end, 
            SyncInterval sync, uint? timeZoneID, long utcOffset, IGrouping<Guid, uint> feeders)
        {
            var netFeederParameterList = new List<MeasurementParameterBase>();
            foreach (var feeder in feeders)
            {
                var qSumPowerfactor = EnergyUtils.CreatePFParameter(sync, feeder);
                netFeederParameterList.Add(qSumPowerfactor);
            }
            return new GetBaseDataRecord(feeders.Key, start.TicksTelroLor, end.TicksTelroLor, 
                netFeederParameterList, CalculationTypeEnum.FORCE_RAW_DATA, 0, utcOffset, null, false, 
                timeZoneID, false, false, FlaggingApproachEnum.DataFlags, true);
        }

        /// <summary>
        /// Returns false when DateTimeUtils reports no daylight saving change between the two times
        /// or when the local time zone id is empty. Otherwise it collects the daylight start and
        /// end transition of every year from startTime.Year to endTime.Year and keeps those within
        /// [local start, local end). It returns true even when none fall inside; CreatePFRequest
        /// then adds only its final segment, one record over the whole range.
        /// </summary>
        private bool TryGetDayLights(PQZDateTime startTime, PQZDateTime endTime, out List<PQZDateTime> dayLightDate)
        {
            dayLightDate = new List<PQZDateTime>();
            var listOfDayLights = new List<PQZDateTime>();
            if (DateTimeUtils.IsDayLightSavingPeriodChanged(startTime, endTime))
            {
                var years = GetListOfYears(startTime.Year, endTime.Year);
                var id = LocalizationSettings.Instance.UtcOffset.GetTimeZoneID();
                if (String.IsNullOrEmpty(id))
                {
                    return false;
                }

                // FindSystemTimeZoneById throws when the id is not a known system zone, and the
                // exception reaches the caller.
                TimeZoneInfo timezone = TimeZoneInfo.FindSystemTimeZoneById(id);
                
                foreach (var year in years)
                {
                    TimeZoneInfo.AdjustmentRule adjustment = TimeZoneInfoUtils.GetAdjustmentRuleForYear(timezone, year);
                    DateTime dlStart = TimeZoneInfoUtils.GetDaylightTransitionStartForYear(adjustment, year);
                    DateTime dlEnd = TimeZoneInfoUtils.GetDaylightTransitionEndForYear(adjustment, year);
                    // Transition times come from the adjustment rule as local clock times, which
                    // is why they are compared with the local start and end below and converted to
                    // UTC by the caller.
                    listOfDayLights.Add(new PQZDateTime(dlStart));
                    listOfDayLights.Add(new PQZDateTime(dlEnd));
                }
            }
            else
            {
                return false;
            }
            foreach (var dl in listOfDayLights)
            {
                var start = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                var end = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTime);
                // The interval is half-open: a transition exactly at the local start is kept, one
                // exactly at the local end is not.
                if (start <= dl && dl < end)
                { 
                    dayLightDate.Add(dl);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns every year from startYear to endYear inclusive, in ascending order, or an empty
        /// list when startYear is later; start and end years two apart give three entries.
        /// </summary>
        private List<int> GetListOfYears(int startYear, int endYear)
        {
            var years = new List<int>();
            if (startYear > endYear)
            {
                return years;
            }
            years.Add(startYear);
            for (int i = 1; i <= endYear - startYear; i++)
            {
                years.Add(startYear + i);
            }
            return years;
        }
        /// <summary>
        /// For each selected feeder that has an active consumption series in er, aggregates it from
        /// ConsumptionTimeVector onto ChartTimeVector and stores the result in
        /// ChartConsumptionParameter under the same (server, component, feeder) key; feeders
        /// without a series are skipped.
        /// </summary>
        private void AggregateConsumption(ConsumptionRawData er,
            KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps,
            IEnumerable<IGrouping<Guid, uint>> feedersByComp)
        {
            foreach (var comp in feedersByComp)
            {
                foreach (var feederNumber in comp)
                {
                    var key = new Tuple<ServerCompositeKey, Guid, uint>(serverAndComps.Key, comp.Key, feederNumber);
                    if (er.ConsumptionActiveParameter.TryGetValue(key, out MeasurementParameterAndValues mav))
                    {
                        var mavAggregate = AggregateValuesForChart(mav, er.ChartTimeVector, er.ConsumptionTimeVector);
                        er.ChartConsumptionParameter[key] = mavAggregate;
                    }
                }
            }
        }

        /// <summary>
        /// Sums fine-grained values into chart buckets. If both vectors have the same length the
        /// values are copied unchanged. Otherwise it walks the original timestamps, accumulating
        /// until one reaches the next chart time, then emits the sum and starts a new one with that
        /// value. Example: chart [0h, 1h, 2h], original [0:00, 0:30, 1:00, 1:30] with values [1, 2,
        /// 3, 4] gives 3 at 1:00, then 7 flushed after the loop, so [3, 7]. NaN values add nothing.
        /// </summary>
        private MeasurementParameterAndValues AggregateValuesForChart(MeasurementParameterAndValues paramAndValues,
            List<PQZDateTime> chartTimeVector, List<PQZDateTime> originalVector)
        {
            var aggregated = new List<BaseValue>();
            var toAggregate = 0f;
            if (chartTimeVector.Count == originalVector.Count)
            {
                foreach (var val in paramAndValues.MeasurementValues)
                {
                    aggregated.Add(val);
                }
            }
            else
            {
                // Bucket boundaries start at chartTimeVector[1], so this path needs at least two
                // chart times, and the values before that boundary form the first bucket.
                int index = 1;
                var currentIntervalAggregated = chartTimeVector[index];
                for (int i = 0; i < originalVector.Count; i++)
                {

                    if (IsAggregationClosed(currentIntervalAggregated, originalVector[i]))
                    {
                        aggregated.Add(new FENROBEXValue<float>(toAggregate, FENROBEXType.REAL4));
                        double val = EnergyUtils.GetFENROBEXValue(paramAndValues.MeasurementValues[i]);
                        toAggregate = 0;
                        if (!double.IsNaN(val))
                        {
                            toAggregate = (float) val;
                        }

                        index++;
                        // Past the last chart time the boundary moves to one hour after the last
                        // original timestamp, so no later flush happens and the remaining values
                        // build the final sum.
                        if (index > chartTimeVector.Count - 1)
                        {
                            currentIntervalAggregated = originalVector[originalVector.Count - 1].AddHours(1);
                        }
                        else
                        {
                            currentIntervalAggregated = chartTimeVector[index];
                        }
                    }
                    else
                    {
                        double val = EnergyUtils.GetFENROBEXValue(paramAndValues.MeasurementValues[i]);
                        if (!double.IsNaN(val))
                        {
                            toAggregate += (float)val;
                        }
                    }
                }

                // Flushes the last open bucket, so the output has one more entry than the number
                // of boundaries crossed.
                aggregated.Add(new FENROBEXValue<float>(toAggregate, FENROBEXType.REAL4));
            }

            var aggregatedMav = new MeasurementParameterAndValues(paramAndValues.MeasurementParameter,
                aggregated, PQZStatus.OK);
            return aggregatedMav;
        }

        /// <summary>
        /// True once the timestamp has reached or passed the chart boundary; equal times close the
        /// bucket, so a value stamped exactly at the boundary starts the next one.
        /// </summary>
        private bool IsAggregationClosed(PQZDateTime chartTime, PQZDateTime timeStemp)
        {
            return chartTime.CompareTo(timeStemp) <= 0;
        }

        /// <summary>
        /// Adds billing records for feeders that have a TOU in er.TOUConfigurationsMap and whose
        /// component reported an OK billing interval. Per feeder it adds one consumption record
        /// from the billing start computed from settings.Start up to settings.Start, then one
        /// demand record for each consecutive pair of billing dates. When a pair's hours differ, an
        /// extra demand record spanning one hour either side of the period end is added and the
        /// returned map notes its position. Feeders lacking either condition get no records.
        /// </summary>
        private static Dictionary<int, int> CreateBillingDaysRequest(EnergyRequestSettings settings, ConsumptionRawData er,
            KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps, 
            Dictionary<Guid, Tuple<PQZStatus, EnergyIntervalEnum>> compBillingIntervalMap, IEnumerable<IGrouping<Guid, uint>> feedersByComp, FENROBEXRequest fenrobexReq)
        {
            var dayligthsTuning = new Dictionary<int, int>();

            foreach (var compFeedes in feedersByComp)
            {
                TOUConfigurationData tou = null;
                foreach (var feeder in compFeedes)
                {
                    var feederKey = new Tuple<ServerCompositeKey, Guid, uint>(serverAndComps.Key, compFeedes.Key, feeder);
                    if (er.TOUConfigurationsMap.TryGetValue(feederKey, out tou))
                    {
                        Tuple<PQZStatus, EnergyIntervalEnum> value = null;
                        if (compBillingIntervalMap.TryGetValue(compFeedes.Key, out value) && value.Item1 == PQZStatus.OK)
                        {
                            var startReq = EnergyDateTimeUtils.CalculateBillingStartDate(settings.Start, tou);
                            var getConsumptionBillingStart = EnergyServiceUtils.BuildConsumptionBillingDateRequest(new Tuple<PQZDateTime, PQZDateTime>(startReq, settings.Start), new Tuple<Guid, uint>(compFeedes.Key, feeder));
                            fenrobexReq.AddRecord(getConsumptionBillingStart);

                            var billingDate = EnergyDateTimeUtils.CalculateBillingDate(settings.Start, settings.End,
                                tou);
                                // Counts this feeder's demand records, including the extra
                                // daylight ones; it restarts at zero for every feeder.
                                var index = 0;
                            for (var i = 0; i < billingDate.Count - 1; i++)
                            {
                                var hasDayLight = false;
                                var timeRange = new Tuple<PQZDateTime, PQZDateTime>(billingDate[i], billingDate[i + 1]);
                                // Dates of one billing pair normally share the hour of day; a
                                // different hour is taken as a daylight saving shift inside the
                                // period.
                                if (timeRange.Item2.Hour != timeRange.Item1.Hour)
                                {
                                    hasDayLight = true;
                                }

                                var baseRecord = EnergyServiceUtils.BuildDemandBillingDateRequest(timeRange, new Tuple<Guid, uint>(compFeedes.Key, feeder), false);
                                fenrobexReq.AddRecord(baseRecord);
                                index++;

                                if (hasDayLight)
                                {
                                    var dayLightBilling = new Tuple<PQZDateTime, PQZDateTime>(timeRange.Item2.AddHours(-1),timeRange.Item2.AddHours(1));
                                    var baseRecordDl = EnergyServiceUtils.BuildDemandBillingDateRequest(dayLightBilling, new Tuple<Guid, uint>(compFeedes.Key, feeder),true);
                                    fenrobexReq.AddRecord(baseRecordDl);
                                    // The key is the 0-based position of the extra record among
                                    // this feeder's demand records and the value that plus one;
                                    // e.g. a shift in the first period puts the base record at 0,
                                    // the extra at 1 and stores 1 → 2.
                                    dayligthsTuning[index ] = index + 1;
                                    index++;
                                }
                            }

                        }
                    }
                }
            }

            return dayligthsTuning;
        }

        /// <summary>
        /// Rebuilds er.ChartTimeVector from the request's start and end with the sync interval
        /// chosen for settings.SubResolution, grouped by UTC; it replaces any earlier vector.
        /// </summary>
        private static void UpdateChartVector(EnergyRequestSettings settings, ConsumptionRawData er, Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange)
        {
            SyncInterval chartSync =
                EnergyServiceUtils.GetSyncIntervalByResolution(settings.SubResolution, timeRange.Item1,
                    timeRange.Item2);

            var chartTimeVector = new List<PQZDateTime>();
            var chartStart = timeRange.Item1;
            var chartEnd = timeRange.Item2;
            er.ChartTimeVector = EnergyTimeUtils.GetGroupedByUTCTimeVector(chartStart, chartEnd, chartSync.SyncIntervalEnum);
        }

        /// <summary>
        /// Builds one billing period from a demand record. The peak is the largest non-NaN value
        /// and ties keep the earliest, so [NaN, 4, 9, 9] gives 9 at index 2; with no valid value
        /// the peak is 0 at index 0. Start, end and peak date are converted from UTC to local time.
        /// The end is the record's EndTime unless dayligthsTuning pairs this record with one
        /// holding exactly two timestamps, whose second one is then used. Percentage is always 1.
        /// </summary>
        private DemandBillingCostPerPeriod CreateBillingDate(List<BaseValue> measurementValues,
            BaseDataRecord baseRec, Dictionary<FENROBEXRecordBase, FENROBEXRecordBase> dayligthsTuning)
        {
            var peakPosition = -1;
            var peakValue = double.MinValue;
            for (int i = 0; i < measurementValues.Count; i++)
            {
                var val = EnergyUtils.GetFENROBEXValue(measurementValues[i]);

                if (!double.IsNaN(val))
                {
                    if (val > peakValue)
                    {
                        peakValue = val;
                        peakPosition = i;
                    }
                }
            }
            DateTime billingEnd;
            if (dayligthsTuning.ContainsKey(baseRec))
            {
                var baseRecTuning = dayligthsTuning[baseRec] as BaseDataRecord;
                if (baseRecTuning.DataTimeStamps.Count == 2)
                {
                    billingEnd = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(baseRecTuning.DataTimeStamps[1]).DateTime;
                }
                else
                {
                    billingEnd = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(baseRec.EndTime).DateTime;
                }
            }
            else
            {
                billingEnd = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(baseRec.EndTime).DateTime;
            }
            if (peakPosition == -1)
            {
                peakPosition = 0;
                peakValue = 0;
            }
            var billingStart = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(baseRec.StartTime).DateTime;
            var peakDate =
                LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(baseRec.DataTimeStamps[peakPosition]).DateTime;
            return new DemandBillingCostPerPeriod() { BillingStart = billingStart, BillingEnd = billingEnd, PeakDate = peakDate, PeakValue = peakValue, Percentage = 1 };
        }

        /// <summary>
        /// Per component, asks the configuration service for each feeder's TOUConfigurationId and,
        /// on an OK reply, lets ParseFeederTOUResponse store the matching TOUs in er. Components
        /// whose reply is not OK are skipped.
        /// </summary>
        private async Task FindBillingForEachFeeder(ConsumptionRawData er, KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps, 
            IEnumerable<IGrouping<Guid, uint>> feedersByComp, Dictionary<Guid, TOUConfigurationData> maps)
        {
            foreach (var compFeedes in feedersByComp)
            {
                // One UINT4 TOUConfigurationId parameter per feeder of this component; the same
                // list is later matched against the reply, one value per parameter.
                List<ConfigurationParameterBase> feedersTous = new List<ConfigurationParameterBase>();
                foreach (var feeder in compFeedes)
                {
                    feedersTous.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.TOUConfigurationId,
                        FENROBEXType.UINT4, feeder, false));
                }

                var touperFeederRes = await _configurationService.GetComponentConfiguration(feedersTous,
                    serverAndComps.Key, compFeedes.Key);
                if (touperFeederRes.ResponseStatus == PQZStatus.OK)
                {
                    ParseFeederTOUResponse(er, serverAndComps, maps, compFeedes, feedersTous, touperFeederRes);
                }
            }
        }

        /// <summary>
        /// Resolves each feeder's TOU into billingPerFeeder, keyed by root URL. Components whose
        /// configuration reply is not OK are skipped, but the first component that fails strict
        /// parsing makes the whole call return false; entries already added stay in
        /// billingPerFeeder.
        /// </summary>
        private async Task<bool> FindBillingForEachFeeder(KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps, IEnumerable<IGrouping<Guid, uint>> feedersByComp,
            Dictionary<Guid, TOUConfigurationData> maps, Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> billingPerFeeder, Server s)
        {
            foreach (var compFeedes in feedersByComp)
            {
                List<ConfigurationParameterBase> feedersTous = new List<ConfigurationParameterBase>();
                foreach (var feeder in compFeedes)
                {
                    feedersTous.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.TOUConfigurationId,
                        FENROBEXType.UINT4, feeder, false));
                }

                var touperFeederRes = await _configurationService.GetComponentConfiguration(feedersTous, s.GetServerCompositeKey(), compFeedes.Key);
                if (touperFeederRes.ResponseStatus == PQZStatus.OK)
                {
                   if (!TryParseFeederTOUResponse(serverAndComps, maps, compFeedes, feedersTous, touperFeederRes, billingPerFeeder))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same lookup for URL-keyed input with different failure handling: a non-OK configuration
        /// reply is returned as the result at once, a parse failure returns WasNotDownloaded, and
        /// OK means every component was handled.
        /// </summary>
        private async Task<PQZStatus> FindBillingForEachFeeder(KeyValuePair<string, List<Tuple<Guid, uint>>> serverAndComps, IEnumerable<IGrouping<Guid, uint>> feedersByComp, 
            Dictionary<Guid, TOUConfigurationData> maps, Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> billingPerFeeder, Server s)
        {
            foreach (var compFeedes in feedersByComp)
            {
                List<ConfigurationParameterBase> feedersTous = new List<ConfigurationParameterBase>();
                foreach (var feeder in compFeedes)
                {
                    feedersTous.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.TOUConfigurationId,
                        FENROBEXType.UINT4, feeder, false));
                }

                var touperFeederRes = await _configurationService.GetComponentConfiguration(feedersTous, s.GetServerCompositeKey(), compFeedes.Key);
                if (touperFeederRes.ResponseStatus == PQZStatus.OK)
                {
                    if (!TryParseFeederTOUResponse(serverAndComps, maps, compFeedes, feedersTous, touperFeederRes, billingPerFeeder))
                    {
                        return PQZStatus.WasNotDownloaded;
                    }
                }
                else
                {
                    return touperFeederRes.ResponseStatus;
                }
            }

            return PQZStatus.OK;
        }


        /// <summary>
        /// Strict parsing: a missing value, a value that is not a GUID, or a GUID not among the
        /// server's TOUs returns false at once. Each resolved feeder is stored under (root URL,
        /// component, feeder); entries stored before a failure remain.
        /// </summary>
        private bool TryParseFeederTOUResponse(KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps, Dictionary<Guid, TOUConfigurationData> maps, IGrouping<Guid, uint> compFeedes, List<ConfigurationParameterBase> feedersTous, FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> touperFeederRes, Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> billingPerFeeder)
        {
            string value = null;
            foreach (var feederTou in feedersTous)
            {
                // Every item in feedersTous is built by the callers as a
                // NetworkFeederConfiguration, so this cast yields the feeder id used in the key.
                var compConfig = feederTou as NetworkFeederConfiguration;

                if (!touperFeederRes.Response.TryGetConfigurationValue(feederTou, out value))
                {
                    return false;
                }

                Guid touGuid;
                if (!Guid.TryParse(value, out touGuid))
                {
                    return false;
                }

                if (maps.TryGetValue(touGuid, out TOUConfigurationData tou))
                {
                    var key = new Tuple<string, Guid, uint>(serverAndComps.Key.RootURL, compFeedes.Key, compConfig.NetworkFeederID);
                    billingPerFeeder[key] = tou;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Lenient variant for URL keys: feeders with no value are skipped, and so are Guid.Empty
        /// ids that are not among the TOUs; only an unparseable value or an unknown non-empty GUID
        /// returns false.
        /// </summary>
        private bool TryParseFeederTOUResponse(KeyValuePair<string, List<Tuple<Guid, uint>>> serverAndComps, Dictionary<Guid, TOUConfigurationData> maps, IGrouping<Guid, uint> compFeedes, List<ConfigurationParameterBase> feedersTous, FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> touperFeederRes, Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> billingPerFeeder)
        {
            string value = null;
            foreach (var feederTou in feedersTous)
            {
                var compConfig = feederTou as NetworkFeederConfiguration;

                if (!touperFeederRes.Response.TryGetConfigurationValue(feederTou, out value))
                {
                    continue;
                }

                Guid touGuid;
                if (!Guid.TryParse(value, out touGuid))
                {
                    return false;
                }

                if (maps.TryGetValue(touGuid, out TOUConfigurationData tou))
                {
                    var key = new Tuple<string, Guid, uint>(serverAndComps.Key, compFeedes.Key, compConfig.NetworkFeederID);
                    billingPerFeeder[key] = tou;
                }
                else
                {
                    if (touGuid == Guid.Empty)
                    {
                        continue;
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Most lenient variant: feeders with no value, an unparseable value or an unknown TOU are
        /// skipped without error. Each resolved feeder's TOU goes into er.TOUConfigurationsMap and
        /// its key into er.AvailableFeeders, so only feeders with a known TOU are listed there.
        /// </summary>
        private static void ParseFeederTOUResponse(ConsumptionRawData er, KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps, Dictionary<Guid, TOUConfigurationData> maps, IGrouping<Guid, uint> compFeedes, List<ConfigurationParameterBase> feedersTous, FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> touperFeederRes)
        {
            string value = null;
            foreach (var feederTou in feedersTous)
            {
                var compConfig = feederTou as NetworkFeederConfiguration;

                if (!touperFeederRes.Response.TryGetConfigurationValue(feederTou, out value))
                {
                    continue;
                }

                Guid touGuid;
                if (!Guid.TryParse(value, out touGuid))
                {
                    continue;
                }

                if (maps.TryGetValue(touGuid, out TOUConfigurationData tou))
                {
                    var key = new Tuple<ServerCompositeKey, Guid, uint>(serverAndComps.Key, compFeedes.Key, compConfig.NetworkFeederID);
                    er.TOUConfigurationsMap[key] = tou;
                    er.AvailableFeeders.Add(key);
                }
            }
        }

        /// <summary>
        /// Gathers real-time values for the selected feeders. Per server one request holds six
        /// records per component in a fixed order: limit configuration, total consumption since the
        /// range start, recent consumption, recent demand, demand since the range start and recent
        /// energy. ParseRTResponse relies on that order, so adding, removing or moving a record
        /// here needs the same change in its switch. Every component must have an entry in
        /// componentIntervals, or the indexer throws KeyNotFoundException.
        /// </summary>
        public async Task<RTResponse> GetRTData(
            Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> components, Dictionary<Tuple<ServerCompositeKey, Guid>, EnergyIntervalEnum> componentIntervals,
            ResolutionObject resolution, RTAggregationType aggregateBy)
        {
            var response = new RTResponse();
            await Task.Delay(50);

            // Item1 is the UTC start of the resolution's range and Item4 its interval; every
            // record ends at endTime, the current time converted to UTC, rather than at the range
            // end.
            Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> range = resolution.GetUTCTimeRange(false);
            PQZDateTime endTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(PQZDateTime.NowTelroLor);
            foreach (var serverAndComps in components)
            {
                var s = _dataService.GetServer(serverAndComps.Key);
                var fenrobexReq = new FENROBEXRequest() { SessionID = s.SessionID };

                var feedersByComp = from cf in serverAndComps.Value
                                    group cf.Item2 by cf.Item1 into feeders
                                    select feeders;

                foreach (var feedersComp in feedersByComp)
                {
                    var available = new GetInstantConfigurationRecord(feedersComp.Key, GetThresolds(feedersComp));
                    fenrobexReq.AddRecord(available);

                    var cs = new Tuple<ServerCompositeKey, Guid>(serverAndComps.Key, feedersComp.Key);
                    // The demand sync comes from this component's billing interval and the range
                    // interval; an OK status is supplied because the interval is already known.
                    SyncInterval demandUTCSync = EnergyUtils.GetDemandSync(new Tuple<PQZStatus, EnergyIntervalEnum>(PQZStatus.OK, componentIntervals[cs]), range.Item4);
                    GetBaseDataRecord getConsumptionTotalRec = EnergyServiceUtils.BuildTotalConsumptionRequest(new Tuple<PQZDateTime, PQZDateTime, int>(range.Item1, endTime, 1),
                        feedersComp);
                    fenrobexReq.AddRecord(getConsumptionTotalRec);

                    // The recent window is ten times GetMaxTimeRTPeriod; e.g. 5- and 15-minute
                    // intervals with a 900-second demand sync give 30 minutes, so the window
                    // starts 300 minutes before endTime.
                    PQZDateTime startConsumptionPeriods = endTime - PQZTimeSpan.FromMinutes(GetMaxTimeRTPeriod(componentIntervals, demandUTCSync).TotalMinutes * 10);

                    GetBaseDataRecord getConsumptionRTRec = EnergyServiceUtils.BuildRTConsumptionRequest(
                        new Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum>(startConsumptionPeriods, endTime, 1, range.Item4),
                        feedersComp, demandUTCSync);
                    fenrobexReq.AddRecord(getConsumptionRTRec);

                    var startAndEndDemand = new Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum>(startConsumptionPeriods, endTime, 1, range.Item4);
                    GetBaseDataRecord getDemandRec = EnergyServiceUtils.BuildDemandRequest(demandUTCSync, startAndEndDemand, feedersComp);
                    fenrobexReq.AddRecord(getDemandRec);

                    // Same demand record as above but from the range start and with 0 points;
                    // ParseRTResponse reads it as a peak with GetPeakDemand.
                    var startAndEnReqDemand = new Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum>(range.Item1, endTime, 0, range.Item4);
                    GetBaseDataRecord getTotalDemandRec = EnergyServiceUtils.BuildDemandRequest(demandUTCSync, startAndEnReqDemand, feedersComp);
                    fenrobexReq.AddRecord(getTotalDemandRec);


                    GetBaseDataRecord energyRec = EnergyServiceUtils.BuildRTEnergyRequest(demandUTCSync, startAndEndDemand, feedersComp);
                    fenrobexReq.AddRecord(energyRec);
                }
                // One round trip per server; servers are handled one after another and all feed
                // the same RTResponse.
                var resp = await _communicationService.RequestAsync(fenrobexReq, s.RootServer.URL, null, null, true, "Energy");
                ParseRTResponse(response, resp, componentIntervals,serverAndComps.Key);
            }

            return response;
        }

        /// <summary>
        /// Lists ten REAL8 limit parameters per feeder, an import and an export limit for each of
        /// active in, active out, reactive in, reactive out and apparent; GetLimits maps them back
        /// by ParameterEnum.
        /// </summary>
        private IEnumerable<ConfigurationParameterBase> GetThresolds(IEnumerable<uint> compFeedes)
        {
            var responseList = new List<ConfigurationParameterBase>();
            foreach (var feeder in compFeedes)
            {
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultActiveEnergyIn_ImportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultActiveEnergyIn_ExportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultActiveEnergyOut_ImportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultActiveEnergyOut_ExportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultReactiveEnergyIn_ImportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultReactiveEnergyIn_ExportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultReactiveEnergyOut_ImportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultReactiveEnergyOut_ExportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultApparentPowerImportLimit, FENROBEXType.REAL8, feeder, false));
                responseList.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.DefaultApparentPowerExportLimit, FENROBEXType.REAL8, feeder, false));
            }
            return responseList;
        }

        /// <summary>
        /// Takes the longest interval among all components in the map, at least one minute, caps it
        /// at the demand sync length and doubles it. Example: 15-minute and 1-hour intervals with a
        /// 900-second sync give 1 hour, capped to 15 minutes, returned as 30 minutes. It looks at
        /// every component's interval, not only the one whose records are being built.
        /// </summary>
        private PQZTimeSpan GetMaxTimeRTPeriod(Dictionary<Tuple<ServerCompositeKey, Guid>,
            EnergyIntervalEnum> componentIntervals, SyncInterval demandTimeSync)
        {
            PQZTimeSpan max = PQZTimeSpan.FromMinutes(1);
            PQZTimeSpan consumptionMaxTime = PQZTimeSpan.FromSeconds(demandTimeSync.TimeIntervalInSec);

            foreach (var item in componentIntervals.Values)
            {
                var subResolution = GetTimeSpan(item);
                if (max < subResolution)
                {
                    max = subResolution;
                }
            }
            if (max > consumptionMaxTime)
            {
                max = consumptionMaxTime;
            }
            return PQZTimeSpan.FromMinutes(max.TotalMinutes * 2);
        }

        /// <summary>
        /// Maps an interval enum to a time span; values not listed fall back to one minute.
        /// </summary>
        private PQZTimeSpan GetTimeSpan(EnergyIntervalEnum item)
        {
            switch (item)
            {
                case EnergyIntervalEnum.Minute1:
                    return PQZTimeSpan.FromMinutes(1);

                case EnergyIntervalEnum.Minute5:
                    return PQZTimeSpan.FromMinutes(5);

                case EnergyIntervalEnum.Minute10:
                    return PQZTimeSpan.FromMinutes(10);

                case EnergyIntervalEnum.Minute15:
                    return PQZTimeSpan.FromMinutes(15);

                case EnergyIntervalEnum.Minute30:
                    return PQZTimeSpan.FromMinutes(30);

                case EnergyIntervalEnum.Hour1:
                    return PQZTimeSpan.FromHours(1);

                case EnergyIntervalEnum.Hour2:
                    return PQZTimeSpan.FromHours(2);

                case EnergyIntervalEnum.Day1:
                    return PQZTimeSpan.FromHours(24);

                case EnergyIntervalEnum.Week1:
                    return PQZTimeSpan.FromHours(24 * 6);

                case EnergyIntervalEnum.Month1:
                    return PQZTimeSpan.FromDays(30);

                default:
                    return PQZTimeSpan.FromMinutes(1);
            }
        }

        /// <summary>
        /// Reads the six records per component by position: count % 6 picks the slot, and count
        /// also advances past error records so later records stay aligned. Totals, current
        /// consumption and demand accumulate across components through the previous value passed
        /// in; Limits and PeakDemand are replaced by each component's record. Nothing is read when
        /// the response status is not OK, and an exception in one record is logged without stopping
        /// the rest.
        /// </summary>
        private void ParseRTResponse(RTResponse response, FENROBEXResultStatusPair<FENROBEXResponse> resp, Dictionary<Tuple<ServerCompositeKey,Guid>, EnergyIntervalEnum> intervalsMap,ServerCompositeKey key)
        {
            if (resp.ResponseStatus == PQZStatus.OK)
            {
                int count = 0;
                foreach (var item in resp.Response.GetRecords())
                {
                    if (!(item is ErrorRecord))
                    {
                        try
                        {
                            // Slot 3 is the recent demand record, read as a sum of latest values,
                            // and slot 4 the demand since the range start, read as a peak; the
                            // cases are listed in a different order from the records.
                            switch (count % 6)
                            {
                                case 0:
                                    response.Limits = GetLimits(item);
                                    break;

                                case 1:
                                    response.TotalConsumption = GetTotal(response.TotalConsumption, item as BaseDataRecord);
                                    break;
                                case 2:
                                    response.CurrentConsumption = GetTotal(response.CurrentConsumption, item as BaseDataRecord);
                                    break;
                                case 4:
                                    response.PeakDemand = GetPeakDemand(item as BaseDataRecord);
                                    break;
                                case 3:
                                    response.Demand = GetTotalDemand(response.Demand, item as BaseDataRecord);
                                    break;

                                case 5:
                                    ParseEnergy(item as BaseDataRecord, response);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                    count++;

                }
            }
        }

        /// <summary>
        /// Builds per-type limits from a configuration record: import limits go to Low and export
        /// limits to High, summed over feeders. A record that is not an InstantConfigurationRecord
        /// gives an empty map.
        /// </summary>
        private Dictionary<RTAggregationType, EnergyLimit> GetLimits(FENROBEXRecordBase item)
        {
            var response = new Dictionary<RTAggregationType, EnergyLimit>();

            var configurationRec = item as InstantConfigurationRecord;
            if (configurationRec != null)
            {
                var configurations = configurationRec.Configuration;
                foreach (var cAndVal in configurations.GetAllConfigurationsParameterAndValues())
                {
                    // Configurations with a non-OK status are skipped, so that feeder's limit adds
                    // nothing.
                    if (cAndVal.Status == PQZStatus.OK)
                    {
                        var nfConfiguration = cAndVal.ConfigurationParameter as NetworkFeederConfiguration;
                        if (nfConfiguration == null)
                        {
                            continue;
                        }
                        switch (nfConfiguration.ParameterEnum)
                        {
                            case StandardConfigurationEnum.DefaultActiveEnergyIn_ImportLimit:
                                SetLimit(response, cAndVal, true, RTAggregationType.ActiveEnergyIn);
                                break;

                            case StandardConfigurationEnum.DefaultActiveEnergyIn_ExportLimit:
                                SetLimit(response, cAndVal, false, RTAggregationType.ActiveEnergyIn);
                                break;
                            case StandardConfigurationEnum.DefaultActiveEnergyOut_ImportLimit:
                                SetLimit(response, cAndVal, true, RTAggregationType.ActiveEnergyOut);
                                break;
                            case StandardConfigurationEnum.DefaultActiveEnergyOut_ExportLimit:
                                SetLimit(response, cAndVal, false, RTAggregationType.ActiveEnergyOut);
                                break;
                            case StandardConfigurationEnum.DefaultReactiveEnergyIn_ImportLimit:
                                SetLimit(response, cAndVal, true, RTAggregationType.ReactiveEnergyIn);
                                break;
                            case StandardConfigurationEnum.DefaultReactiveEnergyIn_ExportLimit:
                                SetLimit(response, cAndVal, false, RTAggregationType.ReactiveEnergyIn);

                                break;
                            case StandardConfigurationEnum.DefaultReactiveEnergyOut_ImportLimit:
                                SetLimit(response, cAndVal, true, RTAggregationType.ReactiveEnergyOut);
                                break;

                            case StandardConfigurationEnum.DefaultReactiveEnergyOut_ExportLimit:
                                SetLimit(response, cAndVal, false, RTAggregationType.ReactiveEnergyOut);
                                break;
                            case StandardConfigurationEnum.DefaultApparentPowerImportLimit:
                                SetLimit(response, cAndVal, true, RTAggregationType.ApparentEnergy);

                                break;
                            case StandardConfigurationEnum.DefaultApparentPowerExportLimit:
                                SetLimit(response, cAndVal, false, RTAggregationType.ApparentEnergy);
                                break;
                        }

                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Adds one limit value into the EnergyLimit for type t, creating it on first use; isLow
        /// picks Low over High. Values that are not FENROBEXValue&lt;double&gt; or are NaN leave
        /// the limit unchanged, though the entry is still created. Example: import limits 100 and
        /// 50 on two feeders give Low 150.
        /// </summary>
        private static void SetLimit(Dictionary<RTAggregationType, EnergyLimit> rec, ConfigurationParameterAndValue cAndV, bool isLow,
            RTAggregationType t)
        {
            if (!rec.TryGetValue(t, out EnergyLimit limit))
            {
                limit = new EnergyLimit();
                rec[t] = limit;
            }
            var value = cAndV.ConfigurationValue as FENROBEXValue<double>;
            if (value != null && !double.IsNaN(value.Value))
            {
                if (isLow)
                {
                    limit.Low += value.Value;
                }
                else
                {
                    limit.High += value.Value;
                }

            }
        }

        /// <summary>
        /// Adds a recent energy record into response.Values. Each supported energy group maps to
        /// one RTAggregationType; its list is created zero-filled to the record's timestamp count,
        /// and values are summed by index across feeders and components, skipping invalid ones.
        /// UTCTimeVector is set from every OK record, so the last one wins. Null or non-OK records
        /// are ignored.
        /// </summary>
        private void ParseEnergy(BaseDataRecord bdr, RTResponse response)
        {
            if (bdr == null)
            {
                return;
            }

            if (bdr.Status != PQZStatus.OK)
            {
                return;
            }

            List<PQZDateTime> utcTimeVector = bdr.DataTimeStamps;
            response.UTCTimeVector = utcTimeVector;
            try
            {
                if (utcTimeVector != null && utcTimeVector.Count > 0)
                {
                    foreach (var evr in bdr.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                    {
                        if (evr.MeasurementValues == null)
                        {
                            continue;
                        }

                        var std = evr.MeasurementParameter as StandardMeasurementParameter;

                        if (std == null)
                        {
                            continue;
                        }

                        bool isValidMeasureParameter = false;
                        // A placeholder only: the parameter is used only when one of the groups
                        // below matches and sets the flag.
                        RTAggregationType t = RTAggregationType.ActiveEnergyOut;
                        if (std.Group == Group.ENERGYINACT)
                        {
                            isValidMeasureParameter = true;
                            t = RTAggregationType.ActiveEnergyIn;
                        }
                        else if (std.Group == Group.ENERGYAPP)
                        {
                            isValidMeasureParameter = true;
                            t = RTAggregationType.ApparentEnergy;
                        }
                        else if (std.Group == Group.ENERGYINREA)
                        {
                            isValidMeasureParameter = true;
                            t = RTAggregationType.ReactiveEnergyIn;
                        }
                        else if (std.Group ==Group.ENERGYOUTREA)
                        {
                            isValidMeasureParameter = true;
                            t = RTAggregationType.ReactiveEnergyOut;
                        }
                        else if (std.Group == Group.ENERGYOUTACT)
                        {
                            isValidMeasureParameter = true;
                            t = RTAggregationType.ActiveEnergyOut;
                        }

                        if (isValidMeasureParameter)
                        {

                            if (!response.Values.TryGetValue(t, out List<double> dictVal))
                            {
                                dictVal = new List<double>();
                                // The list is sized from the first record seen for this type;
                                // later records add into the same positions.
                                foreach (var stamp in utcTimeVector)
                                {
                                    dictVal.Add(0);
                                }

                                response.Values[t] = dictVal;
                            }
                            for (int i = 0; i < evr.MeasurementValues.Count; i++)
                            {
                                if (EnergyUtils.IsValueValid(evr.MeasurementValues[i]))
                                {
                                    dictVal[i] += EnergyUtils.GetFENROBEXValue(evr.MeasurementValues[i]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

        }

        /// <summary>
        /// Sums, over measurements with OK status, the latest non-NaN float value of each, then
        /// adds the previous total when its status is OK. Example: latest values 10 and 7 with a
        /// previous OK total of 5 give (OK, 22). A null record gives TimeNotAvailable with 0 and a
        /// non-OK record its own status with 0, both replacing the running total.
        /// </summary>
        private Tuple<PQZStatus, double> GetTotalDemand(Tuple<PQZStatus, double> totalConsumption, BaseDataRecord bdr)
        {
            if (bdr == null)
            {
                return new Tuple<PQZStatus, double>(PQZStatus.TimeNotAvailable, 0);
            }

            if (bdr.Status != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, double>(bdr.Status, 0);
            }

            var measureValues = bdr.MeasurementContainer.GetAllMeasurementsParameterAndValues().First();
            var response = totalConsumption;
            double peakDemand = 0;

            foreach (var val in bdr.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                if (val.Status == PQZStatus.OK && val.MeasurementValues != null && val.MeasurementValues.Count > 0)
                {
                    // Scanning backwards finds the latest valid value; NaN values at the end are
                    // passed over.
                    for (var i = val.MeasurementValues.Count - 1; i >= 0; i--)
                    {
                        var curVal = val.MeasurementValues[i] as FENROBEXValue<float>;
                        if (curVal != null && !float.IsNaN(curVal.Value))
                        {
                            peakDemand += (val.MeasurementValues[i] as FENROBEXValue<float>).Value;
                            break;
                        }
                    }
                }

            }

            // A null or non-OK previous total is not carried over, so the result holds only this
            // record's sum.
            if (totalConsumption != null && totalConsumption.Item1 == PQZStatus.OK)
            {
                response = new Tuple<PQZStatus, double>(PQZStatus.OK, peakDemand + totalConsumption.Item2);
            }
            else
            {
                response = new Tuple<PQZStatus, double>(PQZStatus.OK, peakDemand);
            }

            return response;
        }

        /// <summary>
        /// Sums the float values of all OK measurements position by position and returns the
        /// largest sum. Example: [3, 5] and [4, 1] give [7, 6], so 7. With no valid values the peak
        /// is 0. Unlike the totals, the result is not combined with earlier components.
        /// </summary>
        private Tuple<PQZStatus, double> GetPeakDemand(BaseDataRecord bdr)
        {
            var valuesPerTime = new List<double>();
            foreach (var val in bdr.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                if (val.Status == PQZStatus.OK && val.MeasurementValues != null && val.MeasurementValues.Count > 0)
                {
                    for (int i = 0; i < val.MeasurementValues.Count; i++)
                    {
                        var curVal = val.MeasurementValues[i] as FENROBEXValue<float>;
                        if (curVal != null && !float.IsNaN(curVal.Value))
                        {
                            if (valuesPerTime.Count < i + 1)
                            {
                                valuesPerTime.Add(curVal.Value);
                            }
                            else
                            {
                                valuesPerTime[i] += curVal.Value;
                            }
                        }
                    }
                }

            }

            var peakDemand = 0d;
            if (valuesPerTime.Count > 0)
            {
                peakDemand = valuesPerTime.Max();
            }

            return new Tuple<PQZStatus, double>(PQZStatus.OK, peakDemand);
        }

        /// <summary>
        /// Same as GetTotalDemand except that measurement status is not checked; used for total and
        /// current consumption, summing each measurement's latest valid value and adding the
        /// previous OK total.
        /// </summary>
        private Tuple<PQZStatus, double> GetTotal(Tuple<PQZStatus, double> totalConsumption, BaseDataRecord bdr)
        {
            if (bdr == null)
            {
                return new Tuple<PQZStatus, double>(PQZStatus.TimeNotAvailable, 0);
            }

            if (bdr.Status != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, double>(bdr.Status, 0);
            }
            var measureValues = bdr.MeasurementContainer.GetAllMeasurementsParameterAndValues().First();
            var response = totalConsumption;
            double peakDemand = 0;

            foreach (var val in bdr.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                if (val.MeasurementValues != null && val.MeasurementValues.Count > 0)
                {
                    for (var i = val.MeasurementValues.Count - 1; i >= 0; i--)
                    {
                        var curVal = val.MeasurementValues[i] as FENROBEXValue<float>;
                        if (curVal != null && !float.IsNaN(curVal.Value))
                        {
                            peakDemand += curVal.Value;
                            break;
                        }
                    }
                }
            }

            if (totalConsumption != null && totalConsumption.Item1 == PQZStatus.OK)
            {
                response = new Tuple<PQZStatus, double>(PQZStatus.OK, peakDemand + totalConsumption.Item2);
            }
            else
            {
                response = new Tuple<PQZStatus, double>(PQZStatus.OK, peakDemand);
            }

            return response;
        }

        /// <summary>
        /// gets the map of billings for each feeder and server.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>> 
            GetServerAndFeederBillingMap(Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComponents)
        {
            // Resolves the TOU of every feeder, server by server. A server not logged in, a failed
            // TOU list request or a parse failure ends the call with a null map and NotConnected,
            // the request status or GENERAL_ERROR, dropping what earlier servers produced.
            var billingPerFeeder = new Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>();
            foreach (var serverComponents in selectedComponents.ToList())
            {
                var s = _dataService.GetServer(serverComponents.Key);
                if (s.ConnectionState != ConnectionState.LoggedIn)
                {
                    return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(null,
                        PQZStatus.NotConnected);
                }
                

                var feedersByComp = from cf in serverComponents.Value
                                    group cf.Item2 by cf.Item1 into feeders
                                    select feeders;

                var tousRes = await _configurationService.GetServerTous(s.GetServerCompositeKey());
                if (tousRes.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(null,
                        tousRes.ResponseStatus);
                }
                var maps = new Dictionary<Guid, TOUConfigurationData>();
                foreach (var tou in tousRes.Response)
                {
                    // Indexes the server's TOUs by id; a repeated id keeps the last one.
                    maps[tou.TouConfigurationID] = tou;
                }
                if (!await FindBillingForEachFeeder(serverComponents,
                        feedersByComp, maps, billingPerFeeder, s))
                {
                    return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(null,
                        PQZStatus.GENERAL_ERROR);
                }
            }

            return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(billingPerFeeder, PQZStatus.OK);
        }

        /// <summary>
        /// gets TOU billing for each feeder
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>> GetBillingMap(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents)
        {
            // URL-keyed counterpart: a server not logged in returns ServerDisconnected, a failed
            // TOU request its status, and a failed feeder lookup the status returned by
            // FindBillingForEachFeeder.
            var billingPerFeeder = new Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>();
            foreach (var serverComponents in selectedComponents.ToList())
            {
                Server s = _dataService.GetRootServerByURL(serverComponents.Key);
                if (s.ConnectionState != ConnectionState.LoggedIn)
                {
                    return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(null,
                        PQZStatus.ServerDisconnected);
                }

                var feedersByComp = from cf in serverComponents.Value
                                    group cf.Item2 by cf.Item1 into feeders
                                    select feeders;

                var tousRes = await _configurationService.GetServerTous(s.GetServerCompositeKey());
                if (tousRes.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(null,
                        tousRes.ResponseStatus);
                }
                var maps = new Dictionary<Guid, TOUConfigurationData>();
                foreach (var tou in tousRes.Response)
                {
                    maps[tou.TouConfigurationID] = tou;
                }

                var retVal = await FindBillingForEachFeeder(serverComponents,feedersByComp, maps, billingPerFeeder, s);
                if (retVal != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(null, retVal);
                }             
            }

            // Copies every entry into a new dictionary under new key tuples holding the same
            // values, so the result shares no key objects with billingPerFeeder.
            Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> retVv2 = new Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>();
            foreach (var item in billingPerFeeder)
            {
                Tuple<string, Guid, uint> t = new Tuple<string, Guid, uint>(item.Key.Item1, item.Key.Item2, item.Key.Item3);
                retVv2[t] = item.Value;
            }

            return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData>>(retVv2, PQZStatus.OK);
        }
        /// <summary>
        /// gets the supported parameters by each feeder.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>> GetFeederSupportedParameters(
            List<Tuple<string, Guid, uint>> selectedServerComponentFeeders, PQZDateTime startTime, PQZDateTime endTime)
        {
            try
            {
                // Groups the selected (URL, component, feeder) triples by server URL, e.g.
                // (u,A,1),(u,A,2),(v,B,1) gives u:[(A,1),(A,2)] and v:[(B,1)].
                var componentsPerServer = new Dictionary<string, List<Tuple<Guid, uint>>>();
                foreach (var item in selectedServerComponentFeeders)
                {
                    if (componentsPerServer.ContainsKey(item.Item1))
                    {
                        componentsPerServer[item.Item1].Add(new Tuple<Guid, uint>(item.Item2, item.Item3));
                    }
                    else
                    {
                        componentsPerServer[item.Item1] = new List<Tuple<Guid, uint>>() {new Tuple<Guid, uint>(item.Item2, item.Item3)};

                    }
                }
                List<NetworkFeederMeasurementParameter> feederParameters = new List<NetworkFeederMeasurementParameter>();
                var status = PQZStatus.OK;
                foreach (var serverAndComps in componentsPerServer)
                {
                    var s = _dataService.GetRootServerByURL(serverAndComps.Key);
                    if (s == null)
                    {
                        return new FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>(null,
                            PQZStatus.GENERAL_ERROR);
                    }
                    if (s.ConnectionState != ConnectionState.LoggedIn)
                    {
                        return new FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>(null,
                            PQZStatus.NotConnected);
                    }

                    // One request per server; a missing server returns GENERAL_ERROR and a server
                    // not logged in NotConnected, discarding earlier servers' results.
                    FENROBEXRequest fenrobexReq = new FENROBEXRequest(Guid.NewGuid(), s.SessionID);
                    // The same container, holding the start and end time, is shared by every
                    // operation record in this request.
                    var container = new ConfigurationParameterAndValueContainer();
                    container.AddParamWithValue(StandardConfigurationEnum.RangeTimeToEnergyParameterSupported,
                        startTime);
                    container.AddParamWithValue(StandardConfigurationEnum.EndTimeEnergyParameterSupported,
                        endTime);
                    // One operation record per (component, feeder) entry, so a component with two
                    // selected feeders is asked twice.
                    foreach (var item in serverAndComps.Value)
                    {
                        var req = new OperationRequestRecord(item.Item1, OperationType.GetNetworkFeederEnergyParametersSupported,
                            container);
                        fenrobexReq.AddRecord(req);
                    }
                    var resp = await _communicationService.RequestAsync(fenrobexReq, s.RootServer.URL, null, null, true, "Energy");
                    // A failed request ends the whole call with its status.
                    if (resp.ResponseStatus != PQZStatus.OK)
                    {
                        return new FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>(null,
                            resp.ResponseStatus);
                    }
                    // Only the first response record is read; its result supplies the parameters
                    // for every feeder of this server.
                    var opResp = resp.Response.GetRecords().First() as OperationResponseRecord;
                    if (opResp != null)
                    {
                        if (opResp.Status != PQZStatus.OK)
                        {
                            return new FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>(null,
                                opResp.Status);
                        }
                        else
                        {
                            ListValuesContainer<string> values = null;
                            if (
                                opResp.OperationConfigurationResult.TryGetConfigurationValue(
                                    StandardConfigurationEnum.SupportedParametersByFeeder, out values))
                            {
                                var measureParameters =GetFeederParametersFromContainer(values);
                                foreach (var item in serverAndComps.Value)
                                {
                                    // Keeps only the parameters whose feeder number matches this
                                    // entry's feeder.
                                    var params_ = CreateFeederParameters(measureParameters, item.Item2);

                                    // The first feeder's list becomes the result. For later
                                    // feeders, every group missing from their list is removed
                                    // from the result.
                                    if (feederParameters.Count == 0)
                                    {
                                        feederParameters = params_;
                                    }
                                    else
                                    {
                                        // Iterates a copy because RemoveAll changes
                                        // feederParameters; e.g. result groups {A, B, C} and a
                                        // feeder with {A, C} leave {A, C}. The result carries over
                                        // between servers, so the intersection spans all of them.
                                        foreach (var param in feederParameters.ToList())
                                        {
                                            if (!params_.Any((x) => x.Group == param.Group))
                                            {
                                                feederParameters.RemoveAll(((x) => x.Group == param.Group));
                                            }
                                        }
                                    }
                                }
                                status = opResp.Status;
                            }
                            else
                            {
                                status = opResp.Status;
                            }
                        }
                    }
                    else
                    {
                        // When the first record is an ErrorRecord its status is kept, but the loop
                        // goes on with the next server and the list built so far is returned with
                        // that status.
                        var errorRes = resp.Response.GetRecords().First() as ErrorRecord;
                        if (errorRes != null)
                        {
                            status = errorRes.Status;
                        }
                    }
                }
                return new FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>(feederParameters, status);
            }
            catch (Exception)
            {

            }

            // Reached only when an exception was swallowed above.
            return new FENROBEXResultStatusPair<List<NetworkFeederMeasurementParameter>>(null,
                PQZStatus.GENERAL_ERROR);
        }

        /// <summary>
        /// Filters to network feeder parameters of the given feeder number; other parameter types
        /// are dropped.
        /// </summary>
        private List<NetworkFeederMeasurementParameter> CreateFeederParameters(List<MeasurementParameterBase> parameters, uint feederId)
        {

            var toReturn = new List<NetworkFeederMeasurementParameter>();
            foreach (var param in parameters)
            {
                var nfm = param as NetworkFeederMeasurementParameter;
                if (nfm != null)
                {
                    if (nfm.FeederNumber == feederId)
                    {
                        toReturn.Add(nfm);
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Turns supported-parameter strings into parameters: only strings containing "QSUM" are
        /// kept, each is parsed with MeasurementParameterFactory, and a string that fails to parse
        /// is skipped. An empty container gives an empty list.
        /// </summary>
        public static List<MeasurementParameterBase> GetFeederParametersFromContainer(ListValuesContainer<string> supportedParametersStrContainer)
        {
            IEnumerable<string> y = supportedParametersStrContainer.ToList();
            // Where is deferred, so the filter runs while the loop below enumerates y.
            y = y.Where(x => x.Contains("QSUM"));
            var feederParameters = new List<MeasurementParameterBase>();
            if (supportedParametersStrContainer == null || supportedParametersStrContainer.Count == 0)
            {
                return feederParameters;
            }
            foreach (var parameterString in y)
            {
                try
                {
                    feederParameters.AddRange(MeasurementParameterFactory.GenerateListOfMeasurementParameters(parameterString));
                }
                catch
                {
                    // ignored
                }
            }
            return feederParameters;
        }

        /// <summary>
        /// gets the measurement parameter and values for a specified feeder with total consumption.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>>
            GetMeasurementParameterAndValues(Tuple<string, Guid, uint> selectedFeeder, List<MeasurementParameterBase> parameters, Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange)
        {
            // Fetches database data for the selected component over timeRange, one record per
            // distinct sync interval. Any error record returns null with its status; exceptions
            // give GENERAL_ERROR. The returned time vector comes from the data records: each
            // record whose first parameter is not ISN replaces it, and an ISN record fills it only
            // while it is still empty. Example: an ISN record followed by a 15-minute record
            // leaves the 15-minute timestamps.
            try
            {
                var s = _dataService.GetRootServerByURL(selectedFeeder.Item1);
                if (s == null)
                {
                    return new FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>(null,
                        PQZStatus.GENERAL_ERROR);
                }
                if (s.ConnectionState != ConnectionState.LoggedIn)
                {
                    return new FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>(null,
                        PQZStatus.NotConnected);
                }

                FENROBEXRequest fenrobexReq = new FENROBEXRequest(Guid.NewGuid(), s.SessionID);
                uint? timeZoneID;
                long utcOffset;
                LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneID, out utcOffset);
                // Groups non-null parameters by SyncInterval so parameters sharing an interval go
                // into one record; e.g. two 15-minute and one daily parameter give two records.
                var measureParameterBySync = new Dictionary<SyncInterval, List<MeasurementParameterBase>>();

                foreach (var param in parameters)
                {
                    if (param == null)
                    {
                        continue;
                    }

                    if (measureParameterBySync.ContainsKey(param.SyncInterval))
                    {
                        measureParameterBySync[param.SyncInterval].Add(param);
                    }
                    else
                    {
                        measureParameterBySync[param.SyncInterval] = new List<MeasurementParameterBase>() { param };
                    }
                }

                foreach (var syncMeasures in measureParameterBySync)
                {
                    var baseDataRec = new GetBaseDataRecord(selectedFeeder.Item2,
                        timeRange.Item1.TicksTelroLor, timeRange.Item2.TicksTelroLor, syncMeasures.Value, CalculationTypeEnum.FORCE_DB_DATA, 
                        0, utcOffset, null, false,
                        timeZoneID, false, false, FlaggingApproachEnum.DataFlags, true);
                    fenrobexReq.AddRecord(baseDataRec);
                }

                var resp = await _communicationService.RequestAsync(fenrobexReq, s.RootServer.URL, null, null, true, "Energy");
                if (resp.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>(null,
                        resp.ResponseStatus);
                }

                var paramAndVals = new List<MeasurementParameterAndValues>();
                var chartTimeVector = new List<PQZDateTime>();
                foreach (var item in resp.Response.GetRecords())
                {
                    if (item is ErrorRecord)
                    {
                        var errorRecord = item as ErrorRecord;
                        return new FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>(null,
                            errorRecord.Status);
                    }

                    var dbData = item as BaseDataRecord;
                    if (dbData != null)
                    {
                        if (dbData.MeasurementContainer.GetAllMeasurementsParameterAndValues()
                                .ToList().First().MeasurementParameter.SyncInterval.SyncIntervalEnum != IntervalSynchronized.ISN ||
                            chartTimeVector.Count == 0)
                        {
                            chartTimeVector.Clear();
                            foreach (var timeStamp in dbData.DataTimeStamps)
                            {
                                chartTimeVector.Add(timeStamp);
                            }
                        }
                        // Values of every record are appended, whichever record supplied the time
                        // vector.
                        paramAndVals.AddRange(dbData.MeasurementContainer.GetAllMeasurementsParameterAndValues());
                    }
                }

                var responseObj =
                    new Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>(paramAndVals,
                        chartTimeVector);
                return new FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>(responseObj,
                    PQZStatus.OK);
            }
            catch (Exception)
            {

            }

            return new FENROBEXResultStatusPair<Tuple<List<MeasurementParameterAndValues>, List<PQZDateTime>>>(null,
                PQZStatus.GENERAL_ERROR);
        }

        /// <summary>
        /// gets the billing intervals for each component
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid>, EnergyIntervalEnum>>> GetBillingInterval(Dictionary<ServerCompositeKey, List<Tuple<Guid, uint>>> selectedComponents)
        {
            // Collects OK billing intervals keyed by (root URL, component). Servers not logged in
            // are skipped and components with a non-OK entry are left out, so the status is OK
            // even when the map is partial or empty.
            Dictionary<Tuple<string, Guid>, EnergyIntervalEnum> response = new Dictionary<Tuple<string, Guid>, EnergyIntervalEnum>();
            foreach (var serverAndComps in selectedComponents.ToList())
            {
                var s = _dataService.GetServer(serverAndComps.Key);
                if (s.ConnectionState == ConnectionState.LoggedIn)
                {
                    var compBillingIntervalMap = new Dictionary<Guid, Tuple<PQZStatus, EnergyIntervalEnum>>();

                    var feedersByComp = from cf in serverAndComps.Value
                                        group cf.Item2 by cf.Item1 into feeders
                                        select feeders;

                    var fenrobexReq = new FENROBEXRequest() { SessionID = s.SessionID };
                    EnergyServiceUtils.BuildBillingIntervalRequest(serverAndComps, compBillingIntervalMap, fenrobexReq);
                    var resp = await _communicationService.RequestAsync(fenrobexReq, s.RootServer.URL, null, null, true, "Energy");

                    EnergyServiceUtils.ParseBillingResponse(ref compBillingIntervalMap, resp);
                    foreach (var comp in compBillingIntervalMap)
                    {
                        if (comp.Value.Item1 == PQZStatus.OK)
                        {
                            var key = new Tuple<string, Guid>(serverAndComps.Key.RootURL, comp.Key);
                            response[key] = comp.Value.Item2;
                        }
                    }
                }
            }

            return new FENROBEXResultStatusPair<Dictionary<Tuple<string, Guid>, EnergyIntervalEnum>>(response,
                PQZStatus.OK);
        }

        /// <summary>
        /// gets the energy data for every feeder
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>>
            GetEnergyMeasurements(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents, List<MeasurementParameterBase> parameters, Dictionary<Tuple<Guid, uint>, 
            List<EnergyRequestSettings>> requestPerFeeder, CancellationToken token)
        {
            // Fetches energy series for the selected feeders, one request per server. Parameters
            // are split into the non-power-factor ones, sent together, and the first PF parameter,
            // sent as a separate total power factor record. Each feeder's settings are cut into
            // time windows by GetRequestsTimes, and each window adds up to two records.
            // Cancellation, a missing or logged-out server, a failed request or any error record
            // returns null with a status; exceptions are logged and give GENERAL_ERROR.
            var resultMap = new Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>();
            try
            {
                var watch = Stopwatch.StartNew();
                watch.Start();
                foreach (var serverAndComps in selectedComponents.ToList())
                {
                    if (token.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                       PQZStatus.CancelationRequested);
                    }

                    var s = _dataService.GetRootServerByURL(serverAndComps.Key);
                    if (s == null)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                            PQZStatus.GENERAL_ERROR);
                    }
                    if (s.ConnectionState != ConnectionState.LoggedIn)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                            PQZStatus.NotConnected);
                    }

                    FENROBEXRequest fenrobexReq = new FENROBEXRequest(Guid.NewGuid(), s.SessionID);

                    uint? timeZoneID;
                    long utcOffset;
                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneID, out utcOffset);

                    var feedersByComp = from cf in serverAndComps.Value
                                        group cf.Item2 by cf.Item1 into feeders
                                        select feeders;

                    var chartTimeVectorPerFeeder = new Dictionary<Guid, Tuple<PQZStatus, EnergyIntervalEnum>>();
                    // Every parameter is read as a NetworkFeederMeasurementParameter for its
                    // Group.
                    var nonePFMeasureParams = parameters.Where((x) => (x as NetworkFeederMeasurementParameter).Group != Group.PF).ToList();
                    var qSumPowerfactor = parameters.FirstOrDefault((x) => (x as NetworkFeederMeasurementParameter).Group == Group.PF);
                    foreach (var comps in feedersByComp)
                    {
                        foreach (var uInt in comps)
                        {
                            var measFeeder = new Tuple<Guid, uint>(comps.Key, uInt);
                            // Feeders without an entry in requestPerFeeder get no records.
                            if (requestPerFeeder.ContainsKey(measFeeder))
                            {
                                foreach (var settings in requestPerFeeder[measFeeder])
                                {
                                    var timesList = GetRequestsTimes(settings);
                                    foreach (var time in timesList)
                                    {
                                        if (nonePFMeasureParams != null && nonePFMeasureParams.Count > 0)
                                        {
                                            // Window records use the settings' interval sync, so
                                            // different settings of one feeder can ask at
                                            // different granularities.
                                            var baseDataRec = EnergyServiceUtils.BuildRequestRecord(time, nonePFMeasureParams, measFeeder, settings.GetIntervalSync());
                                            fenrobexReq.AddRecord(baseDataRec);
                                        }

                                        if (qSumPowerfactor != null)
                                        {
                                            var baseDataRec = EnergyServiceUtils.BuildPFTotalRequestRecord(time, measFeeder);
                                            fenrobexReq.AddRecord(baseDataRec);
                                        }

                                        if (token.IsCancellationRequested)
                                        {
                                            return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                                           PQZStatus.CancelationRequested);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    var watchRequest = Stopwatch.StartNew();
                    FENROBEXResultStatusPair<FENROBEXResponse> resp = await _communicationService.RequestAsync(fenrobexReq,
                        s.RootServer.URL, null, null, true, "Energy measurements request");
                    watchRequest.Stop();

                    if (token.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                       PQZStatus.CancelationRequested);
                    }
                    if (resp.ResponseStatus != PQZStatus.OK)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                            resp.ResponseStatus);
                    }

                    var paramAndVals = new List<EnergyMeasurementParameterAndValues>();
                    var chartTimeVector = new List<PQZDateTime>();
                    var listResp = resp.Response.GetRecords();
                    for (var i=0;i<listResp.Count;i++)
                    {
                        var item = listResp[i];
                        // One error record discards the whole call, including results of earlier
                        // servers.
                        if (item is ErrorRecord)
                        {
                            var errorRecord = item as ErrorRecord;
                            return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                                errorRecord.Status);
                        }

                        var dbData = item as BaseDataRecord;
                        if (dbData != null)
                        {
                            var feederNumReplys = dbData.MeasurementContainer.GetAllMeasurementsParameterAndValues();
                            // The record's ObjectID is the component id; the feeder number comes
                            // from each parameter.
                            var feederInfo = new Tuple<string, Guid>(serverAndComps.Key, dbData.ObjectID.Value);
                            foreach (var measureParamAndVal in feederNumReplys)
                            {
                                if (measureParamAndVal.Status != PQZStatus.OK)
                                {
                                    continue;
                                }

                                var nfMeasureParam = measureParamAndVal.MeasurementParameter as NetworkFeederMeasurementParameter;
                                if (nfMeasureParam == null)
                                {
                                    continue;
                                }

                                var feederParamAndVal = new Tuple<string, Guid, uint>(feederInfo.Item1,
                                    feederInfo.Item2, nfMeasureParam.FeederNumber);

                                // CreateFeederObj builds the result key from the data service and
                                // the (URL, component, feeder) triple.
                                var feederObj = EnergyServiceUtils.CreateFeederObj(_dataService, feederParamAndVal);

                                // Each entry keeps its record's own timestamps, so series from
                                // different windows or syncs carry their own time vector.
                                var finalObj = new EnergyMeasurementParameterAndValues(measureParamAndVal.MeasurementParameter,
                                    measureParamAndVal.MeasurementValues, dbData.DataTimeStamps, measureParamAndVal.Status);
                                // Finds an existing key by Equals over all keys instead of the
                                // dictionary's hashed lookup, so results of equal feeder objects
                                // share one list.
                                var key = resultMap.Keys.FirstOrDefault(x => x.Equals(feederObj));
                                if (key != null)
                                {
                                    resultMap[key].Add(finalObj);
                                }
                                else
                                {
                                    resultMap[feederObj] = new List<EnergyMeasurementParameterAndValues>() { finalObj };
                                }
                            }
                        }
                    }
                }
                watch.Stop();
                return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(resultMap,
                    PQZStatus.OK);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return new FENROBEXResultStatusPair<Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>>>(null,
                PQZStatus.GENERAL_ERROR);
        }

        /// <summary>
        /// Cuts the settings' range into request windows by its point count at the interval sync:
        /// days/365 for yearly, whole months plus one for a remainder for monthly, total days,
        /// hours or minutes otherwise; ISN, IS1WEEK and IS1SEC leave it at zero, which yields no
        /// window. Below NUM_OF_POINT_TO_SPLIT one window of ceil(count) steps is made, e.g. 36.5
        /// hours at hourly sync gives one 37-hour window; at or above it, full windows are added
        /// while points remain, e.g. 200,000 minutes gives two.
        /// </summary>
        private List<Tuple<PQZDateTime, PQZDateTime>> GetRequestsTimes(EnergyRequestSettings settings)
        {
            List<Tuple<PQZDateTime, PQZDateTime>> requestIntervals = new List<Tuple<PQZDateTime, PQZDateTime>>();
            var calcVal = 0.0;
            var difference = settings.End - settings.Start;
            switch (settings.GetIntervalSync())
            {
                case IntervalSynchronized.IS1YEAR:
                    calcVal = difference.TotalDays / 365;
                    break;

                case IntervalSynchronized.IS1MONTH:
                    // Example: a start on day 10 and an end on day 20 three months later give 3;
                    // adding 3 months still falls before the end, so the count becomes 4.
                    calcVal = (settings.End.DateTime.Year - settings.Start.DateTime.Year) * 12 + settings.End.DateTime.Month - settings.Start.DateTime.Month;
                    if (settings.Start.DateTime.AddMonths((int)calcVal) < settings.End.DateTime)
                    {
                        calcVal++;
                    }
                    break;

                case IntervalSynchronized.ISN:
                case IntervalSynchronized.IS1WEEK:
                    break;

                case IntervalSynchronized.IS1DAY:
                    calcVal = difference.TotalDays;
                    break;

                case IntervalSynchronized.IS1HOUR:
                    calcVal = difference.TotalHours;
                    break;

                case IntervalSynchronized.IS1SEC:
                    break;

                case IntervalSynchronized.IS1MIN:
                    calcVal = difference.TotalMinutes;
                    break;
            }
            var currentStart = new PQZDateTime(settings.Start.TicksTelroLor);
            if (calcVal >= NUM_OF_POINT_TO_SPLIT)
            {
                // Runs while points remain and the window start is before the end, subtracting one
                // full window each pass.
                while (calcVal > 0 && currentStart < settings.End)
                {

                    var endRequest = GetRequestEndTime(settings.GetIntervalSync(), currentStart, NUM_OF_POINT_TO_SPLIT);
                    requestIntervals.Add(new Tuple<PQZDateTime, PQZDateTime>(currentStart, endRequest));
                    currentStart = endRequest;
                    calcVal -= NUM_OF_POINT_TO_SPLIT;
                }
            }

            if (calcVal > 0)
            {
                var endRequest = GetRequestEndTime(settings.GetIntervalSync(), currentStart, (int)Math.Ceiling(calcVal));
                requestIntervals.Add(new Tuple<PQZDateTime, PQZDateTime>(currentStart, endRequest));
            }
            return requestIntervals;
        }

        /// <summary>
        /// Adds wishedNumOfPoint units of the sync interval to the start; syncs not listed, such as
        /// ISN or IS1WEEK, step in hours.
        /// </summary>
        private PQZDateTime GetRequestEndTime(IntervalSynchronized syncInterval, PQZDateTime startReq, int wishedNumOfPoint)
        {
            PQZDateTime endTime;
            switch (syncInterval)
            {
                case IntervalSynchronized.IS1YEAR:
                    endTime = startReq.AddYears(wishedNumOfPoint);
                    break;

                case IntervalSynchronized.IS1MONTH:
                    endTime = startReq.AddMonths(wishedNumOfPoint);
                    break;

                case IntervalSynchronized.IS1DAY:
                    endTime = startReq.AddDays(wishedNumOfPoint);
                    break;

                case IntervalSynchronized.IS1HOUR:
                    endTime = startReq.AddHours(wishedNumOfPoint);
                    break;

                case IntervalSynchronized.IS1MIN:
                    endTime = startReq.AddMinutes(wishedNumOfPoint);
                    break;

                default:
                    endTime = startReq.AddHours(wishedNumOfPoint);
                    break;
            }

            return endTime;
        }
    }
}
