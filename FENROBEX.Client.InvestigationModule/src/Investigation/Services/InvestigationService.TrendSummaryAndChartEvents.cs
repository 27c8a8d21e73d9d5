/*
 * Queries trend-summary data and scatter-chart event data for an investigation view across several
 * servers, and fetches served-parameter values for feeders. Each chart query turns the chart's
 * per-server component map into one request per server, sends all requests concurrently with
 * Task.WhenAll, and each lambda parses its own response straight into one synchronized container
 * shared by every server. The container is keyed by server URL and also keeps the combined status
 * returned to the caller. Failed or canceled responses are turned into per-component entries with
 * no data, so requested components still appear in the result. The feeder query handles one feeder
 * at a time and returns one value per input tuple, in input order.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using FENROBEX.Client.Investigation.Data;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Investigation.Controllers;

namespace FENROBEX.Client.Investigation.Services
{
    public partial class InvestigationService : IInvestigationService
    {
        #region public methods

        /// <summary>
        /// Returns ErrorNoAvailableServer when the data source has no servers. Returns
        /// PQZStatus.Exception when anything in the try block throws, including an exception
        /// rethrown by Task.WhenAll from any per-server lambda; data already parsed for other
        /// servers is then dropped. Otherwise it returns the container's items together with the
        /// status the container reports.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetTrendChartSummaryDataAsync(MeasurementParametersChartDataSource chartDataSource, CancellationToken ct)
        {
            // Declared outside the try so the final return can read it; that return is reached
            // only after the container has been created.
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;

            try
            {
                #region Init members
                // The time window comes from the parent view rather than the chart, so every chart
                // in the view queries the same range.
                var startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                var endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;
                var serversURLs = chartDataSource.GetServersURLs();

                // Count() enumerates the sequence; a null list and an empty list both end here
                // before any request is built.
                if (serversURLs == null || serversURLs.Count() == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ErrorNoAvailableServer);
                }

                #endregion

                // A single container is shared by the per-server lambdas, which may finish and
                // parse concurrently; each server adds its list under its own URL key.
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();
                // Servers without a root server or without components are skipped, so the list can
                // be shorter than serversURLs; if it is empty, WhenAll completes at once and the
                // result carries whatever the container holds with nothing added.
                var requestList = CreateGetTrendChartSummaryDataRequestList(chartDataSource, startTimePQZTicks, endTimePQZTicks, serversURLs);
                await Task.WhenAll(requestList.Select(async serverKeyAndRequest =>
               {
                   var serverURL = serverKeyAndRequest.Item1;
                   var request = serverKeyAndRequest.Item2;
                   // The parser branches on the status in the returned pair, with a separate
                   // branch for OperationCanceled.
                   var fenrobexResultStatusPair = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_TREND_QUERY_PREFIX);
                   // Each response is parsed as soon as it arrives, so parsing for different
                   // servers can interleave in the shared container.
                   ParseTrendSummaryDataResponse(paramSeriesContainer, serverURL, request, fenrobexResultStatusPair);
               }));
            }
            catch
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.Exception);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }

        #region Private Midthods

        #region StopRealTimeSession related methods
        /// <summary>
        /// Builds one request per known server, each with one stop operation record per component
        /// that still has parameters after regrouping. The server list is iterated without a null
        /// check, so it must be non-null here.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateStopRealTimeSessionRequestList(MeasurementParametersChartDataSource chartDataSource)
        {
            var serversURLs = chartDataSource.GetServersURLs();

            // Read once before the loop, so every operation record on every server carries the
            // same session identifier as its ModuleGuid value.
            var sessionID = chartDataSource.ChartDisplaySettings.SessionID.Value;
            var res = new List<Tuple<string, FENROBEXRequest>>();

            foreach (var serverURL in serversURLs)
            {
                // Servers the data service does not know get no entry in the result.
                var server = _dataService.GetRootServerByURL(serverURL);

                if (server == null)
                {
                    continue;
                }

                // Each request gets a fresh request id and is bound to the server's root session
                // id.
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                HashSet<Guid> serverComponents;

                // A server with no component set is dropped before its request is added.
                if (!chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                {
                    continue;
                }

                foreach (var componentID in serverComponents)
                {
                    ComponentParametersContainer paramContainer;
                    
                    if (!chartDataSource.TryGetParameterContainer(componentID, out paramContainer))
                    {
                        continue;
                    }

                    // The parameter list is never put into the record; it only decides whether
                    // this component gets a stop record.
                    var paramSeries = paramContainer.GetAllParameters();

                    paramSeries = ChangePowerFactorParametersGroupIfNeeded(paramSeries);

                    // Regrouping runs before this check, so a component whose list is null or
                    // empty after regrouping is left out.
                    if (paramSeries == null || paramSeries.Count() == 0)
                    {
                        continue;
                    }

                    var paramConValCont = new ConfigurationParameterAndValueContainer();
                    paramConValCont.AddParamWithValue(StandardConfigurationEnum.ModuleGuid, sessionID.ToString());

                    // IEEE1159 charts use the calc-mode-two stop operation; every other chart type
                    // uses the plain stop operation.
                    var operation = OperationType.StopRealTimeSession;

                    // special condition for calc 2
                    if (chartDataSource.ChartType == ChartDisplayType.IEEE1159Chart)
                    {
                        operation = OperationType.CalcModeTwo_StopRealtimeSession;
                    }

                    var oRR = new OperationRequestRecord(
                        componentID,
                        operation,
                        paramConValCont
                        );
                    request.AddRecord(oRR);
                }

                // Added even when every component was skipped, so a server can get a request with
                // no records.
                res.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
            }

            return res;
        }
        #endregion

        /// <summary>
        /// Adds exactly one list per call under serverKey. On OK there is one entry per response
        /// record, carrying that record's own parsed status. On cancel the container is also
        /// flagged, and there is one entry per request record with null data. Any other status
        /// gives the same per-request-record entries without the cancel flag.
        /// </summary>
        private static void ParseTrendSummaryDataResponse(SyncronizedMultiServerComponentDataContainer paramSeriesContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            var statusCode = responseWithStatus.ResponseStatus;
            var fenrobexResponse = responseWithStatus.Response;

            var curDataContainerList = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            if (statusCode == PQZStatus.OK)
            {
                // On the OK branch the response is used without a null check.
                foreach (var record in fenrobexResponse.GetRecords())
                {
                    var parsedData = IfrastructuresUtils.ParseBaseDataRecordResponse(record);

                    var curData = new ComponentMeasurementParametersData();

                    // When parsing yields no data, an empty data object is still added with the
                    // record's parsed status, so the component shows up with its status instead of
                    // being missing.
                    if (parsedData.Response != null)
                    {
                        curData.MeasurementContainer = parsedData.Response.Item1;
                        curData.DataTimeStamps = parsedData.Response.Item2;
                    }

                    // The cast needs every response record to carry an object id; a record without
                    // one throws here, and the caller's catch turns that into PQZStatus.Exception.
                    curDataContainerList.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)record.ObjectID,
                        parsedData.ResponseStatus
                        , curData
                        ));
                }

                paramSeriesContainer.AddItems(serverKey, statusCode, curDataContainerList);
            }
            else if (statusCode == PQZStatus.OperationCanceled)
            {
                // Records the cancellation on the whole container, in addition to the per-server
                // status passed to AddItems.
                paramSeriesContainer.SetOperationCancelStatus();

                // No response data exists here, so the request's own records supply the component
                // ids, letting each requested component still appear.
                foreach (var record in request.GetRecords())
                {
                    curDataContainerList.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)record.ObjectID,
                        statusCode,
                        null
                        ));
                }

                paramSeriesContainer.AddItems(serverKey, statusCode, curDataContainerList);
            }
            else
            {
                // Same per-request-record entries as the cancel branch, but the container-wide
                // cancel flag is not set.
                foreach (var record in request.GetRecords())
                {
                    curDataContainerList.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)record.ObjectID,
                        statusCode,
                        null
                        ));
                }

                paramSeriesContainer.AddItems(serverKey, statusCode, curDataContainerList);
            }


        }


        /// <summary>
        /// For each known server that has components, adds one trend GetBaseDataRecord per
        /// component that has parameters. Each parameter is requested as average, maximum and
        /// minimum. Components without a parameter container or with no parameters are skipped,
        /// while the server's request is still added.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetTrendChartSummaryDataRequestList(MeasurementParametersChartDataSource chartDataSource, long startTimePQZTicks, long endTimePQZTicks, IEnumerable<string> serversURLs)
        {
            var res = new List<Tuple<string, FENROBEXRequest>>();


            foreach (var serverURL in serversURLs)
            {
                var server = _dataService.GetRootServerByURL(serverURL);

                if (server == null)
                {
                    continue;
                }

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                HashSet<Guid> serverComponents;

                if (!chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                {
                    continue;
                }

                foreach (var componentID in serverComponents)
                {
                    ComponentParametersContainer paramContainer;
                    if (!chartDataSource.TryGetParameterContainer(componentID, out paramContainer))
                    {
                        continue;
                    }

                    // The parameters are taken without their quantity; quantities are assigned
                    // below so that all three summary series are always requested.
                    var paramSeriesWithoutQuentitys = paramContainer.GetAllParamsWithoutQuantity();

                    // Checked before Distinct, so a component with no parameters never reaches the
                    // expansion step.
                    if (paramSeriesWithoutQuentitys == null || paramSeriesWithoutQuentitys.Count() == 0)
                    {
                        continue;
                    }

                    // distinct paramSeries by name and phase
                    paramSeriesWithoutQuentitys = paramSeriesWithoutQuentitys.Distinct(new SummaryParametersComparer());

                    // Each distinct parameter becomes three series in a fixed order, average then
                    // maximum then minimum; for example, two distinct parameters give six entries.
                    var paramSeries = new List<MeasurementParameterBase>();

                    // add avg and min max also
                    foreach (var item in paramSeriesWithoutQuentitys)
                    {
                        // avg
                        var temp = item.Clone() as MeasurementParameterBase;
                        temp.Quantity = QuantityEnum.QAVG;
                        paramSeries.Add(temp);

                        // max
                        temp = item.Clone() as MeasurementParameterBase;
                        temp.Quantity = QuantityEnum.QMAX;
                        paramSeries.Add(temp);

                        // min
                        temp = item.Clone() as MeasurementParameterBase;
                        temp.Quantity = QuantityEnum.QMIN;
                        paramSeries.Add(temp);
                    }

                    // The time zone id and UTC offset come from the localization settings, not
                    // from the chart, and are passed to every record built here.
                    uint? timeZoneId;
                    long UTCOffset;

                    //Add TimeZone acctoding if the chart is in local time or UTC.
                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneId, out UTCOffset);

                    // A null result from regrouping keeps the expanded list unchanged; otherwise
                    // the regrouped parameters replace it.
                    var res1 = ChangePowerFactorParametersGroupIfNeeded(paramSeries);
                    if (res1 != null)
                        paramSeries = new List<MeasurementParameterBase>(res1);


                    // Uses the same time window for every component, the Trend calculation type,
                    // and the flagging approach from the workspace investigation settings.
                    var getBaseData = new GetBaseDataRecord(
                        componentID,
                        startTimePQZTicks,
                        endTimePQZTicks,
                        paramSeries,
                        CalculationTypeEnum.Trend,
                        1,
                        UTCOffset,
                        null,
                        false,
                        timeZoneId,
                        false,
                        false,
                        FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach, true
                        );
                    request.AddRecord(getBaseData);
                }

                // As with the stop list, a server whose components were all skipped still gets an
                // entry with only the request header.
                res.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
            }

            return res;

        }


        /// <summary>
        /// Same flow as the trend query, but sends event requests with the event query prefix and
        /// applies an optional IEEE1668 type filter while parsing. Returns ErrorNoAvailableServer
        /// for no servers and PQZStatus.Exception when anything throws, including during parsing.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartEventDataAsync(EventsChartDataSource chartDataSource, CancellationToken ct)
        {
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;

            try
            {
                #region Init members
                var startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                var endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;
                var serversURLs = chartDataSource.GetServersURLs();

                if (serversURLs == null || serversURLs.Count() == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ErrorNoAvailableServer);
                }
                #endregion

                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();

                var requestList = CreateGetChartEventsDataRequestList(chartDataSource, startTimePQZTicks, endTimePQZTicks, serversURLs);
                await Task.WhenAll(requestList.Select(async serverKeyAndRequest =>
                 {
                     var serverURL = serverKeyAndRequest.Item1;
                     var request = serverKeyAndRequest.Item2;
                     var fenrobexResultStatusPair = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_EVENT_QUERY_PREFIX);
                     // Read inside each lambda; it stays null when the chart has no scatter
                     // settings, and then the parser keeps events of every IEEE1668 type.
                     IEEE1668Type? typeIEEE = null;
                     if (chartDataSource.ScatterEventsChartSettings != null)
                     {
                         typeIEEE = chartDataSource.ScatterEventsChartSettings.IEEE1668Type;
                     }
                     ParseChartEventsDataResponse(paramSeriesContainer, serverURL, request, fenrobexResultStatusPair, typeIEEE);
                 }));
            }
            catch
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.Exception);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }


        /// <summary>
        /// On OK, first derives the supported event types from the whole response. It then turns
        /// each EventsRecord into a ComponentEventsData filtered by IEEE1668 type and by calc mode.
        /// An OK OperationResponseRecord with an object id overwrites the data availability of that
        /// component's entry. Non-OK statuses fall back to per-request-record entries with null
        /// data, as in the trend parser.
        /// </summary>
        private static void ParseChartEventsDataResponse(SyncronizedMultiServerComponentDataContainer componentDataContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus, IEEE1668Type? typeIEEE)
        {
            var statusCode = responseWithStatus.ResponseStatus;
            var fenrobexResponse = responseWithStatus.Response;

            var curDataContainerList = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            if (statusCode == PQZStatus.OK)
            {
                List<FENROBEXRecordBase> records = fenrobexResponse.GetRecords();

                // Computed once over every record before the loop, so each component's calc-mode
                // filtering uses the same lookup tables.
                var supportedEventsTypes = InvestigationUtils.GetEventsTypesSupportedByComponent(records, out Dictionary<Guid, HashSet<EventClass>> calcMode2SupportedTypes, out HashSet<EventClass> calcMode1SupportedTypes);

                foreach (var record in records)
                {
                    if (record is EventsRecord)
                    {
                        var parsedData = InvestigationUtils.ParseEventsRecordResponse(record);
                        var curData = new ComponentEventsData();

                        if (parsedData.Response != null)
                        {
                            if (typeIEEE == null)
                            {
                                curData.EventsContainer = parsedData.Response.Item1;
                            }
                            else
                            {
                                // With a type set, only events of that IEEE1668 type are kept
                                // before the calc-mode filtering below.
                                curData.EventsContainer = ScatterEventsChartDataSource.GetFilteredIEEE1668EventsByType(parsedData.Response.Item1, typeIEEE);
                            }
                            curData.TotalEventsNumber = parsedData.Response.Item2;
                            // Stays at 100 unless a matching operation response supplies the
                            // measured availability.
                            curData.DataAvailability = 100; // default value

                        }

                        //Remove events that should not appear for CalcMode2/CalMode1.
                        var filteredEventsContainer = new EventsContainer();
                        // Each event is kept only if it belongs to the calc mode that applies to
                        // this record's component.
                        foreach (EventBase evnt in curData.EventsContainer)
                        {
                            if (InvestigationUtils.IsEventBelongsForCurrentCalcMode(evnt, record.ObjectID, supportedEventsTypes, calcMode2SupportedTypes, calcMode1SupportedTypes))
                            {
                                filteredEventsContainer.AddEvent(evnt);
                            }
                        }

                        curData.EventsContainer = filteredEventsContainer;
                        // The server-reported total is replaced by the filtered count; for
                        // example, if the server reports 250, returns 100 and 40 pass the filter,
                        // the stored total is 40.
                        curData.TotalEventsNumber = (uint)filteredEventsContainer.Count;

                        curDataContainerList.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)record.ObjectID,
                            parsedData.ResponseStatus
                            , curData
                            ));
                    }

                    // Not an else-if; each record is tested against both types on its own.
                    if (record is OperationResponseRecord)
                    {
                        OperationResponseRecord operationResponseRecord = record as OperationResponseRecord;
                        if (operationResponseRecord != null)
                        {
                            // Responses without an object id or with a non-OK status leave the
                            // availability at its current value.
                            if (operationResponseRecord.ObjectID.HasValue && operationResponseRecord.Status == PQZStatus.OK)
                            {
                                //Component data availability read
                                double dataAvailability = Double.NaN;
                                // The availability is taken only when the operation result
                                // contains a ComponentDataAvailability value.
                                if (operationResponseRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.ComponentDataAvailability, out dataAvailability))
                                {
                                    //Set the responsed Data Availability value as current DataAvailability.
                                    var containerEvent = curDataContainerList.FirstOrDefault(x => x.Key == record.ObjectID.Value);
                                    if (containerEvent != null)
                                    {
                                        ComponentEventsData cmpEvntData = containerEvent.Configuration as ComponentEventsData;
                                        if (cmpEvntData != null)
                                        {
                                            cmpEvntData.DataAvailability = dataAvailability;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                componentDataContainer.AddItems(serverKey, statusCode, curDataContainerList);
            }
            else if (statusCode == PQZStatus.OperationCanceled)
            {
                componentDataContainer.SetOperationCancelStatus();

                foreach (var record in request.GetRecords())
                {
                    // Skips the server-level IEEE1159 table-version record, which is built with a
                    // null object id.
                    if (record.ObjectID == null) continue;
                    curDataContainerList.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)record.ObjectID,
                        statusCode,
                        null
                        ));
                }

                componentDataContainer.AddItems(serverKey, statusCode, curDataContainerList);
            }
            else
            {
                // Each component contributed three records with its id (events, data-availability
                // configuration and operation), so it gets three entries here.
                foreach (var record in request.GetRecords())
                {
                    if (record.ObjectID == null) continue;
                    curDataContainerList.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)record.ObjectID,
                        statusCode,
                        null
                        ));
                }

                componentDataContainer.AddItems(serverKey, statusCode, curDataContainerList);
            }

        }

        /// <summary>
        /// For each known server with components, the request starts with one server-level record
        /// that reads the IEEE1159 table version. It then gets three records per component:
        /// GetEvents, a data-availability configuration read, and a data-availability operation.
        /// For example, two components give seven records.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetChartEventsDataRequestList(EventsChartDataSource chartDataSource, long startTimePQZTicks, long endTimePQZTicks, IEnumerable<string> servers)
        {
            var res = new List<Tuple<string, FENROBEXRequest>>();

            foreach (var serverURL in servers)
            {
                var server = _dataService.GetRootServerByURL(serverURL);

                if (server == null)
                {
                    continue;
                }

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // Built once per server before the component check and shared by every
                // GetEventsRecord in that request.
                var filtersGroupContainer = InvestigationUtils.CreateEventsFilterContainer(chartDataSource);

                HashSet<Guid> serverComponents;

                if (!chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                {
                    continue;
                }

                //Get IEEE1159 Table Version - Component configuration.
                var tableVerConfParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IEEE_1159TableVersion);
                List<ConfigurationParameterBase> confLst = new List<ConfigurationParameterBase>() { tableVerConfParam };
                // A null object id addresses the server level; the events parser skips records
                // like this when it builds failure entries.
                GetInstantConfigurationRecord getInstantConfRecord = new GetInstantConfigurationRecord(null, confLst);
                request.AddRecord(getInstantConfRecord);

                foreach (var componentID in serverComponents)
                {
                    // The event limit and ordering come from the chart display settings, and the
                    // limit is cast to uint.
                    var getEvents = new GetEventsRecord(
                        componentID,
                        startTimePQZTicks,
                        endTimePQZTicks,
                        EventRequestTypeEnum.ScatterChartAllEvents,
                        (uint)chartDataSource.ChartDisplaySettings.MaximumNumberOfEvents,
                        InvestigationUtils.ToLimitTypeEnum(chartDataSource.ChartDisplaySettings.EventsOrder),
                        SegmentationTypeEnum.Both,
                        filtersGroupContainer
                        );
                    request.AddRecord(getEvents);

                    // Create operation records in advanced allowing to receive the real data availability for this time frame and filter that is selected.
                    GetInstantConfigurationRecord dataAvlGICR = new GetInstantConfigurationRecord(componentID, new List<ConfigurationParameterBase>()
                    { StandardConfigurationMapping.Instance[StandardConfigurationEnum.ComponentDataAvailabilityParamSettingName]}
                    );
                    request.AddRecord(dataAvlGICR);

                    ConfigurationParameterAndValueContainer conParamValCont = new ConfigurationParameterAndValueContainer();
                    OperationRequestRecord operationReqRecord = new OperationRequestRecord(componentID, OperationType.CalcDataAvailabilityForEvents, conParamValCont);
                    //Create start & end time objects
                    PQZDateTime acqTimeRngStart = new PQZDateTime(startTimePQZTicks);
                    PQZDateTime acqTimeRngEnd = new PQZDateTime(endTimePQZTicks);
                    //Add the time range paramters to the Operation record config container
                    conParamValCont.AddParamWithValue(StandardConfigurationEnum.AcqTimeRngStart, acqTimeRngStart);
                    conParamValCont.AddParamWithValue(StandardConfigurationEnum.AcqTimeRngEnd, acqTimeRngEnd);
                    request.AddRecord(operationReqRecord);
                }

                res.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
            }

            return res;

        }

        #endregion

        #region GetCustomerServedParameter

        /// <summary>
        /// For each (server, feeder id, calc type) tuple, sends a request with two configuration
        /// reads, an instant-quantities read and a served-parameter operation. It returns the tuple
        /// extended with the first demand-response result whose record status is zero. NaN is
        /// returned for an unknown server, a non-OK response or when no such value is found.
        /// Results keep the order of feedersList.
        /// </summary>
        public async Task<List<Tuple<string, Guid, uint, double>>> GetCustomerServedParameter(List<Tuple<string, Guid, uint>> feedersList)
        {
            #region command creation

            var requestDic = new Dictionary<string, FENROBEXRequest>();

            var numberConfigurationParameters = new List<ConfigurationParameterBase>();
            numberConfigurationParameters.AddRange(new List<ConfigurationParameterBase>
            {
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.Elements_In_Service_SP_Enum],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.NumberOfTransformers],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.NumberOfUtilityCustomers]
            });

            var instantConfigurationConfigurationParameters = new List<ConfigurationParameterBase>();
            instantConfigurationConfigurationParameters.AddRange(new List<ConfigurationParameterBase>
            {
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.DemandResponseParam],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.EffectiveCarrierCapabilityPA],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.EffectiveCarrierCapabilityPB],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.EffectiveCarrierCapabilityPC],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.IncrementalAndSummer],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.IncrementalAndWinter],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.IncrementalCarrierCapabilityPA],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.IncrementalCarrierCapabilityPB],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.IncrementalCarrierCapabilityPC],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.IncrementalOnlyIncremental],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.LTCDropKilowatts],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.SwitchedCapSummerKvarrated],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.SwitchedCapSummerPF],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.SwitchedCapSummerPFCorrectingDrop],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.SwitchedCapWinterKvarrated],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.SwitchedCapWinterPF],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.SwitchedCapWinterPFCorrectingDrop],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.Vmag_Nominal_SP_kV],
                StandardConfigurationMapping.Instance[StandardConfigurationEnum.Vmag_Nominal_SP_L_N_P1]
            });

            // Select is lazy, and ToList reads each task's Result before the next feeder's lambda
            // runs, so feeders are handled one after another and the dictionary holds at most one
            // request at a time.
            return feedersList.Select(async feederData =>
            {
                var serverName = feederData.Item1;
                var feederId = feederData.Item2;
                var calctype = feederData.Item3;

                var server = ServiceLocator.Current.GetInstance<IDataService>().GetRootServerByURL(serverName);

                if (server == null)
                {
                    // Unknown servers yield NaN without building a request.
                    return new Tuple<string, Guid, uint, double>(serverName, feederId, calctype, double.NaN);
                }

                FENROBEXRequest request;

                // One request per feeder: each feeder creates it with the two configuration
                // records and appends its own records; the request is dropped once it is sent.
                if (!requestDic.TryGetValue(serverName, out request))
                {
                    // The first configuration read asks for the three count parameters and the
                    // second for the instant configuration list; each is built with a different
                    // boolean flag.
                    request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    requestDic[serverName] = request;

                    var gcr = new GetConfigurationRecord(null, true, numberConfigurationParameters);
                    request.AddRecord(gcr);

                    gcr = new GetConfigurationRecord(null, false, instantConfigurationConfigurationParameters);
                    request.AddRecord(gcr);
                }

                var calcTypeConfigurationEnum = StandardConfigurationEnum.CalculationType1;
                Guid? ObjectId = null;

                // An empty feeder id leaves ObjectId null, so the records address the server level
                // and the calc type is sent under CalculationType1; a real id targets that feeder
                // and uses EffectiveCalculationType.
                if (feederId != Guid.Empty)
                {
                    ObjectId = feederId;
                    calcTypeConfigurationEnum = StandardConfigurationEnum.EffectiveCalculationType;
                }

                var gicr = new GetInstantQuantitiesValuesRecord(ObjectId, clippedRms : true);
                request.AddRecord(gicr);


                OperationRequestRecord oRR = new OperationRequestRecord(
                    ObjectId,
                    // get Served Parameter Operation
                    OperationType.Demand_Response_Get_Served_Parameter,
                    new ConfigurationParameterAndValueContainer(
                        new Tuple<ConfigurationParameterBase, object>(StandardConfigurationMapping.Instance[calcTypeConfigurationEnum], calctype)
                        ));
                request.AddRecord(oRR);



                // Sent with no cancellation token and no query prefix, unlike the chart queries.
                var fenrobexResultStatusPair = await _communicationService.RequestAsync(request, serverName, null, null, true);
                // Because the entry is removed after sending, the next feeder on the same server
                // builds a new request that again carries both configuration reads.
                requestDic.Remove(serverName);

                if (fenrobexResultStatusPair.ResponseStatus != PQZStatus.OK)
                {
                    return new Tuple<string, Guid, uint, double>(serverName, feederId, calctype, double.NaN);
                }

                foreach (var record in fenrobexResultStatusPair.Response.GetRecords())
                {
                    if (record is OperationResponseRecord)
                    {
                        var or = record as OperationResponseRecord;
                        double val;

                        // Success requires a RecordStatusOperationResult value of exactly zero;
                        // operation records that fail this test are passed over, and the loop
                        // keeps searching.
                        if (or.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.RecordStatusOperationResult, out val) && val == 0)
                        {
                            if (or.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.Operation_Result_Demand_Response, out val))
                            {
                                // The first qualifying operation record decides the value, and any
                                // later records are ignored.
                                return new Tuple<string, Guid, uint, double>(serverName, feederId, calctype, val);
                            }
                        }
                    }
                }

                return new Tuple<string, Guid, uint, double>(serverName, feederId, calctype, double.NaN);
            }).Select(x => x.Result).ToList();
            #endregion

        }
        #endregion


        #endregion
    }
}
