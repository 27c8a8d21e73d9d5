/*
 * Builds and sends the server queries behind two investigation charts: a scatter chart of meter
 * events and a percentile chart of measurements. Each public method reads the time range from the
 * chart's parent view, builds per-server requests and sends them all at once. Every response is
 * parsed into one shared SyncronizedMultiServerComponentDataContainer, whose items and status form
 * the result. The percentile method runs two passes in order: a measurement pass whose first
 * series supplies the time stamps, then a percentile pass sized from those stamps. The private
 * static helpers map calculation bases and interval choices to the sync interval used by the
 * statistics request, and any exception in either public method is reported as
 * DataBase_Task_Cancelled with no data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.RecordsContainer;
using  FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.CommonUI;

namespace FENROBEX.Client.Investigation.Services
{
    public partial class InvestigationService : IInvestigationService
    {
        /// <summary>
        /// Returns event data grouped per server and component for the scatter chart. It stops
        /// early with Status_CanceledParameterMissing and no data when the source lists no servers.
        /// The IEEE1668 type from the scatter settings, if any, is handed to the parser with each
        /// response.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartScatterEventDataAsync(ScatterEventsChartDataSource chartDataSource, CancellationToken ct)
        {
            // Declared outside the try so the final return can read it after all server tasks have
            // finished.
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            try
            {
                // Both ends of the query window come from the parent view, so every server is
                // asked about the same span.
                long startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                long endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;

                // A null or empty list stops the call below, before any request is built.
                var serversURLs = chartDataSource.GetServersURLs();
                if (serversURLs == null || serversURLs.Count() == 0)
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.Status_CanceledParameterMissing);

                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();

                // One task per request runs at once, and WhenAll waits for all of them. It
                // rethrows a failure, so a single failing server sends control to the catch and
                // drops the results of the others.
                await Task.WhenAll(CreateGetChartScatterEventsDataRequestList(chartDataSource, startTimePQZTicks, endTimePQZTicks, serversURLs).Select(async serverKeyAndRequest =>
                {
                    string serverURL = serverKeyAndRequest.Item1;
                    FENROBEXRequest request = serverKeyAndRequest.Item2;
                    // The event query prefix marks this as an event query; the response goes to
                    // the parser with no status check here.
                    var response = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_EVENT_QUERY_PREFIX);
                    // Read per response. When the settings object is null, the type stays null.
                    IEEE1668Type? ieee1668Type = null;
                    if (chartDataSource.ScatterEventsChartSettings != null)
                        ieee1668Type = chartDataSource.ScatterEventsChartSettings.IEEE1668Type;
                    ParseChartEventsDataResponse(paramSeriesContainer, serverURL, request, response, ieee1668Type);
                    return;
                }));
            }
            catch
            {
                // Any exception maps to this status with no data, including cancellation through
                // ct or a failure in one server's request or parse.
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.DataBase_Task_Cancelled);
            }
            // Items and status both come from the container once every server task has finished.
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }

        /// <summary>
        /// Builds one request per server URL whose root server is found and for which the source
        /// lists components; other URLs are skipped without error. Each request carries the event
        /// configuration, the configuration of every chart component and one events query per
        /// component of that server. Example: with chart components A on one server and B on
        /// another, each of the two requests holds three configuration records (events, A, B) and
        /// one events record for its own component.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetChartScatterEventsDataRequestList(ScatterEventsChartDataSource chartDataSource, long startTimePQZTicks, long endTimePQZTicks,
            IEnumerable<string> servers)
        {
            List<Tuple<string, FENROBEXRequest>> result = new List<Tuple<string, FENROBEXRequest>>();
            foreach (string serverURL in servers)
            {
                Client.Infrastructers.Data.Server server = _dataService.GetRootServerByURL(serverURL);
                if (server != null)
                {
                    // A new request ID per server, bound to that root server's session.
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                    // Rebuilt for each server from the same settings, so every request filters the
                    // same event classes.
                    var filterContainer = CreateFilterContainer(chartDataSource);

                    ConfigurationParameterBase eventsConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DGConfigurationEvents);
                    GetInstantConfigurationRecord configurationRecord = new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() { eventsConfigurationParameter });
                    request.AddRecord(configurationRecord);

                    // All chart components get a configuration record on each request, not only
                    // this server's. A null list adds none.
                    IEnumerable<Guid> componentIDs = chartDataSource.GetAllComponentsIDs();
                    if (componentIDs != null)
                    {
                        foreach (Guid componentID in componentIDs)
                        {
                            ConfigurationParameterBase componentConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ComponentConfiguration);
                            GetInstantConfigurationRecord configurationRecord2 = new GetInstantConfigurationRecord(componentID, new List<ConfigurationParameterBase>() { componentConfigurationParameter });
                            request.AddRecord(configurationRecord2);
                        }
                    }

                    HashSet<Guid> serverComponents = null;
                    // Only servers with a component set get events records and are added to the
                    // result. A request built for any other server is discarded.
                    if (chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                    {
                        foreach (var componentID in serverComponents)
                        {
                            // Each component asks for meter events in the window. The count is
                            // capped at the display maximum (cast to uint), in the display's order
                            // converted to a limit type, with no segmentation, and filtered by
                            // event class.
                            var getEventsRecord = new GetEventsRecord(componentID, startTimePQZTicks, endTimePQZTicks,
                                EventRequestTypeEnum.MeterEvents, (uint)chartDataSource.ChartDisplaySettings.MaximumNumberOfEvents, 
                                InvestigationUtils.ToLimitTypeEnum(chartDataSource.ChartDisplaySettings.EventsOrder), SegmentationTypeEnum.None, filterContainer);
                            request.AddRecord(getEventsRecord);
                        }
                        result.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Wraps a single class filter in one group inside one container. Burst, Flicker, All,
        /// CBEMA, CBEMA2, ITIC, ITIC2 and SEMI_F47 ask for interruptions, sags and swells.
        /// Interruptions and Interruptions2 ask for interruptions only, and Other uses the custom
        /// classes from the settings. With null settings, null custom classes or an unlisted type,
        /// the filter is still added, with no classes.
        /// </summary>
        private FiltersGroupContainer CreateFilterContainer(ScatterEventsChartDataSource chartDataSource)
        {
            ClassFilter localFilter = new ClassFilter();

            if (chartDataSource.ScatterEventsChartSettings != null)
            {
                switch (chartDataSource.ScatterEventsChartSettings.ScatterEventChartType)
                {
                    case ScatterEventChartTypeEnum.Burst:
                    case ScatterEventChartTypeEnum.Flicker:
                    case ScatterEventChartTypeEnum.All:
                    case ScatterEventChartTypeEnum.CBEMA:
                    case ScatterEventChartTypeEnum.CBEMA2:
                    case ScatterEventChartTypeEnum.ITIC:
                    case ScatterEventChartTypeEnum.ITIC2:
                    case ScatterEventChartTypeEnum.SEMI_F47:
                        localFilter.AddSingleValue(EventClass.Interruption);
                        localFilter.AddSingleValue(EventClass.Sags);
                        localFilter.AddSingleValue(EventClass.Swells);
                        break;
                    case ScatterEventChartTypeEnum.Interruptions:
                    case ScatterEventChartTypeEnum.Interruptions2:
                        localFilter.AddSingleValue(EventClass.Interruption);
                        break;
                    case ScatterEventChartTypeEnum.Other:
                        if (chartDataSource.ScatterEventsChartSettings.CustomScatterEventsClasses != null)
                        {
                            foreach (var e in chartDataSource.ScatterEventsChartSettings.CustomScatterEventsClasses)
                                localFilter.AddSingleValue(e);
                        }
                        break;
                    default:
                        break;
                }
            }
            FiltersGroupContainer container = new FiltersGroupContainer();
            FiltersGroup localFilterGroup = new FiltersGroup();
            localFilterGroup.AddFilter(localFilter);
            container.AddFilterGroup(localFilterGroup);

            return container;
        }

        /// <summary>
        /// Fetches measurement data and then percentile values for the chart in two request passes.
        /// The first pass sets the sync interval si and the base cOldBase through out parameters,
        /// and its first series gives the time vector the second pass is built on. Early exits
        /// return no data with Status_CanceledParameterMissing, Too_Many_Samples_Mean,
        /// Percentile_Base_Too_Small or Too_Many_Samples_Percentile.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationPercentileChartMeasurementDataAsync
            (MeasurementParametersChartDataSource parametersChartDataSource, CancellationToken token, CalculationBase statisticBase, SyncInterval interval, double percentile, bool isForceBinary)
        {
            // Shared by both passes: the measurement parser and the percentile parser both write
            // into it.
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            try
            {
                // In automatic mode the caller's statisticBase is kept. In any other mode it is
                // later replaced with cOldBase.
                bool isAuto = ((FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.CalculationBaseMode == CalculationBaseMode.Automatic) ? true : false);
                IEnumerable<string> servers = parametersChartDataSource.GetServersURLs();
                if (servers == null || servers.Count() == 0)
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>
                        (null, PQZStatus.Status_CanceledParameterMissing);
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();
                long startTimePQZTicks = parametersChartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                long endTimePQZTicks = parametersChartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;

                long rangeTicks = endTimePQZTicks - startTimePQZTicks;
                PQZTimeSpan rangePQZSpan = PQZTimeSpan.FromPQZTicks(rangeTicks);
                
                // The caller's isForceBinary is overwritten here. Ranges of one hour or less force
                // it on, and longer ranges force it off. Example: a 45 minute window sets it true,
                // a 2 hour window sets it false.
                if(rangePQZSpan <= PQZTimeSpan.FromHours(1))
                {
                    isForceBinary = true;
                }
                else
                {
                    isForceBinary = false;
                }

                if (isForceBinary)
                {
                    // Only ranges of an hour or less face this cap of one million points for the
                    // chosen interval.
                    if(NumberOfPointsToCalculate(interval, startTimePQZTicks, endTimePQZTicks) > 1000000)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>
                        (null, PQZStatus.Too_Many_Samples_Mean);
                    }
                }

                SyncInterval si;

                CalculationBase cOldBase;

                // The request list is built before any await, so si and cOldBase are assigned
                // before the lambdas read them.
                await Task.WhenAll(CreateGetChartMeasurementDataInPercentileModeRequestList(parametersChartDataSource, startTimePQZTicks, endTimePQZTicks, servers, statisticBase, interval, out si, out cOldBase, isAuto, isForceBinary).
                    Select(async serverKeyAndRequest =>
                    {
                        string serverURL = serverKeyAndRequest.Item1;
                        FENROBEXRequest request = serverKeyAndRequest.Item2;
                        var response = await _communicationService.RequestAsync(request, serverURL, token, null, true, INVESTIGATION_MODULE_STATISTIC_QUERY_PREFIX);
                        // The true flag, plus the interval and base from request building, go to
                        // the measurement parser.
                        ParseChartMeasurementDataResponse(paramSeriesContainer, serverURL, request, response, true, si, cOldBase);
                        return;
                    }));

                List<PQZDateTime> timeVector = null;
                // Only the first configuration of the first item supplies the time stamps; the
                // other series are not read for them.
                var res =  paramSeriesContainer.GetItems().FirstOrDefault();
                // With no items, timeVector stays null, and the Count read below throws into the
                // catch, ending in DataBase_Task_Cancelled.
                if (res != null && res.Configuration.Any())
                {
                    var data = res.Configuration.First().Configuration as ComponentMeasurementParametersData;
                    timeVector = data.DataTimeStamps;
                }

                if (!isAuto)
                {
                    statisticBase = cOldBase;
                }

                // The number of time points from the first pass sizes the statistic interval; see
                // SetStatisticInterval.
                var statInt = SetStatisticInterval(statisticBase, interval,timeVector.Count);

                // Built before the checks below. It receives timeVector by ref, and the count
                // check below reads the vector as it stands after this call.
                var percentileRequest = CreatePercentileRequest(parametersChartDataSource, servers, interval, statInt, statisticBase, percentile,ref timeVector);
                // Seconds and Seconds3 bases are refused only after the request list exists, so
                // those requests are never sent.
                if (statisticBase == CalculationBase.Seconds || statisticBase == CalculationBase.Seconds3)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>
                        (null, PQZStatus.Percentile_Base_Too_Small);
                }
                // More than 100 time points are refused. Example: 101 stamps return
                // Too_Many_Samples_Percentile, while 100 go ahead.
                if (timeVector.Count > 100)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>
                    (null, PQZStatus.Too_Many_Samples_Percentile);
                }
                await Task.WhenAll(percentileRequest.
                    Select(async serverKeyAndRequest =>
                    {
                        string serverURL = serverKeyAndRequest.Item1;
                        FENROBEXRequest request = serverKeyAndRequest.Item2;
                        var response = await _communicationService.RequestAsync(request, serverURL, token, null, true, INVESTIGATION_MODULE_STATISTIC_QUERY_PREFIX);
                        // Percentile responses are parsed against the time vector, si and cOldBase
                        // from the first pass.
                        ParseChartPercentileDataResponse(paramSeriesContainer, serverURL, request, response, timeVector, si, cOldBase);
                        return;
                    }));
            }
            catch
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>
                    (null, PQZStatus.DataBase_Task_Cancelled);
            }
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }

        /// <summary>
        /// Sets a budget of one million divided by numberOfIntervals samples per interval, with
        /// samples counted as interval seconds over the base's seconds. Above the budget, it
        /// returns an interval of interval seconds divided by the budget; otherwise the base's
        /// fixed mapping. Example: 100 intervals give a budget of 10000; 3600 s at BHCYC (0.01 s)
        /// needs 360000, so the result is 0.36 s, while at B10MIN it needs 6, giving Seconds_5.
        /// Zero intervals make the budget infinite, so the mapping is used.
        /// </summary>
        private static SyncInterval SetStatisticInterval(CalculationBase prmBase,SyncInterval interval, int numberOfIntervals)
        {
            var statIntervalForChart = 1000000.0/numberOfIntervals;
            if (interval.TimeIntervalInSec / GetBaseTime(prmBase) > statIntervalForChart)
            {
                return new SyncInterval(interval.TimeIntervalInSec / statIntervalForChart);
            }
            return GetSyncByBase(prmBase);
        }

        /// <summary>
        /// Fixed mapping from base to sync interval, used when SetStatisticInterval stays within
        /// its budget. Unknown bases fall back to 10 cycles, like BHCYC.
        /// </summary>
        private static SyncInterval GetSyncByBase(CalculationBase prmBase)
        {
            switch (prmBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC:
                    return new SyncInterval(IntervalSynchronized.None_10_cycles);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC:
                    return new SyncInterval(IntervalSynchronized.None_50_cycles);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B200MS:
                    return new SyncInterval(IntervalSynchronized.IS10SEC);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B3SEC:
                    return new SyncInterval(IntervalSynchronized.Second_2);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B10SEC:
                    return new SyncInterval(IntervalSynchronized.Seconds_30);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B10MIN:
                    return new SyncInterval(IntervalSynchronized.Seconds_5);
                case FENROBEX.Data.Measurements.Enums.CalculationBase.HOUR:
                    return new SyncInterval(IntervalSynchronized.Minute_1);
                default:
                    return new SyncInterval(IntervalSynchronized.None_10_cycles);
            }
        }



        /// <summary>
        /// Gives the seconds per sample for each base, as used in the budget check above. Unknown
        /// bases count as BHCYC.
        /// </summary>
        private static double GetBaseTime(CalculationBase prmBase)
        {
            switch (prmBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC:
                    return 0.01;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC:
                    return 0.02;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B200MS:
                    return 0.2;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B3SEC:
                    return 3;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B10SEC:
                    return 10;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B10MIN:
                    return 600;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.HOUR:
                    return 72000;
                default:
                    return 0.01;
            }
        }
        

        /// <summary>
        /// Maps the interval's enum to a statistic interval by group. Week and Hours_1_24 use the
        /// week helper, and Minute_1 and Hours_1_12 the hours helper. Three more groups use the
        /// ten-minute, minutes and seconds helpers, and IS10SEC and None_50_cycles the cycle
        /// helper. Custom becomes a new SyncInterval of the same seconds, and any enum not listed
        /// returns the input interval unchanged.
        /// </summary>
        private static SyncInterval SetStatisticIntervalOld(CalculationBase prmBase, SyncInterval interval)
        {
            var res = interval;
            switch (interval.SyncIntervalEnum)
            {
                case IntervalSynchronized.Week:
                    res = SetStatisticPrmIntervalForWeekPeriod(prmBase);
                    break;
                case IntervalSynchronized.Hours_1_24:
                    res = SetStatisticPrmIntervalForWeekPeriod(prmBase);
                    break;
                case IntervalSynchronized.Minute_1:
                case IntervalSynchronized.Hours_1_12:
                    res = SetStatisticPrmIntervalForHrs(prmBase);
                    break;
                case IntervalSynchronized.Minutes_120:
                case IntervalSynchronized.Minutes_60:
                case IntervalSynchronized.Seconds_5:
                    res = SetStatisticPrmIntervalFor10Minutes(prmBase);
                    break;
                case IntervalSynchronized.Minutes_30:
                case IntervalSynchronized.Minutes_15:
                case IntervalSynchronized.Minutes_10:
                    res = SetStatisticPrmIntervalForMinutes(prmBase);
                    break;
                case IntervalSynchronized.Minute_5:
                case IntervalSynchronized.Seconds_30:
                case IntervalSynchronized.IS1SEC:
                case IntervalSynchronized.Seconds_15:
                case IntervalSynchronized.Second_2:
                    res = SetStatisticPrmIntervalForSeconds(prmBase);
                    break;
                case IntervalSynchronized.IS10SEC:
                case IntervalSynchronized.None_50_cycles:
                    res = SetStatisticPrmIntervalForCycle(prmBase);
                    break;
                case IntervalSynchronized.Custom:
                    res = new SyncInterval(interval.TimeIntervalInSec);
                    break;
                default:
                    break;
            }
            return res;
        }

        /// <summary>
        /// Only BHCYC gets 10 cycles here. Every other base gets 50 cycles.
        /// </summary>
        private static SyncInterval SetStatisticPrmIntervalForCycle(CalculationBase prmBase)
        {
            return prmBase switch
            {
                CalculationBase.BHCYC => new SyncInterval(IntervalSynchronized.None_10_cycles),
                _ => new SyncInterval(IntervalSynchronized.None_50_cycles),
            };
        }

        /// <summary>
        /// Bases from B3SEC upward, and any unknown base, all share 15 seconds.
        /// </summary>
        private static SyncInterval SetStatisticPrmIntervalForSeconds(CalculationBase prmBase)
        {
            // BHCYC, BCYC and B200MS map here exactly as in GetSyncByBase.
            return prmBase switch
            {
                CalculationBase.BHCYC => new SyncInterval(IntervalSynchronized.None_10_cycles),
                CalculationBase.BCYC => new SyncInterval(IntervalSynchronized.None_50_cycles),
                CalculationBase.B200MS => new SyncInterval(IntervalSynchronized.IS10SEC),
                CalculationBase.B3SEC => new SyncInterval(IntervalSynchronized.Seconds_15),
                CalculationBase.B10SEC => new SyncInterval(IntervalSynchronized.Seconds_15),
                CalculationBase.B10MIN => new SyncInterval(IntervalSynchronized.Seconds_15),
                CalculationBase.HOUR => new SyncInterval(IntervalSynchronized.Seconds_15),
                _ => new SyncInterval(IntervalSynchronized.Seconds_15),
            };
        }
    }
}
