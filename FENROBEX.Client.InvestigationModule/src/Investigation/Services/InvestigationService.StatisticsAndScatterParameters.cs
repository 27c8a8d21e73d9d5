/*
 * Builds per-server requests for investigation chart data (statistics, cyclic histogram, scatter
 * and summary), sends them to several servers in parallel, and merges the replies into a
 * SyncronizedMultiServerComponentDataContainer keyed by server URL. Each public method reads the
 * time window from the chart's parent view and asks a builder for one request per server. It then
 * awaits all sends together with Task.WhenAll and hands each reply to a parser that adds one entry
 * per component. When a server's reply status is not OK, the parser adds an entry for every record
 * of the request that was sent, with that status and null data, so each requested component still
 * appears. An exception while building or sending turns the whole result into CommunicationFailed
 * with null items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;

namespace FENROBEX.Client.Investigation.Services
{
    public partial class InvestigationService : IInvestigationService
    {
        #region Private Methods

        /// <summary>
        /// Resolves each URL through _dataService and builds one request per server, with one
        /// GetStatisticsRecord per component that has a parameter container. A URL that resolves to
        /// null, or that has no component set in the data source, gets no tuple at all.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetChartStatisticsDataRequestList(StatisticsChartDataSource chartDataSource, IEnumerable<string> servers)
        {
            // The same window is read once and shared by every record in every request.
            var startTime = chartDataSource.ParentViewDataSource.StartTime;
            var endTime = chartDataSource.ParentViewDataSource.EndTime;

            var requestList = new List<Tuple<string, FENROBEXRequest>>();
            foreach (var server in servers)
            {
                var rootServer = _dataService.GetRootServerByURL(server);
                if (rootServer != null)
                {
                    // Each request gets a fresh Guid and carries the session of the resolved root
                    // server.
                    var fenroBexRequest = new FENROBEXRequest(Guid.NewGuid(), rootServer.RootServer.SessionID);
                    HashSet<Guid> componentsID;
                    if (chartDataSource.TryGetServerComponents(server, out componentsID))
                    {
                        foreach (var componentID in componentsID)
                        {
                            ComponentParametersContainer parameterContainer;
                            if (chartDataSource.TryGetParameterContainer(componentID, out parameterContainer))
                            {
                                var measurementParameterList = new List<StatisticsMeasurementParameter>();
                                foreach (var parameterSource in parameterContainer.GetParameterDataSourceList())
                                {
                                    // Only parameters whose Data is StatisticsData go into the
                                    // record; any other parameter of the component is skipped.
                                    var statisticsDataSource = parameterSource.Data as StatisticsData;

                                    if (statisticsDataSource != null)
                                    {
                                        MeasurementParameterBase parameter = parameterSource.Parameter;
                                        // In PF_3Segment display mode the parameter is replaced
                                        // through ChangePowerFactorParameterGroupIfNeeded before
                                        // it is sent.
                                        if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.PF_3Segment)
                                        {
                                            parameter = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(parameter);
                                        }    

                                        // Chart-level limits win over the parameter's own ones.
                                        // With MinRange null and LowRange 0, the low limit is 0.
                                        // With MinRange 10, it is 10 whatever LowRange holds.
                                        var statisticsMeasurementParam = new StatisticsMeasurementParameter(parameter,
                                        chartDataSource.MinRange ?? statisticsDataSource.LowRange, chartDataSource.MaxRange ?? statisticsDataSource.HighRange);
                                        measurementParameterList.Add(statisticsMeasurementParam);
                                    }
                                }

                                // A record is added even when no parameter qualified, in which
                                // case its parameter list is empty. The bin count, percentages,
                                // mode and flags come from the chart and are the same for every
                                // component.
                                var statisticsRecord = new GetStatisticsRecord(componentID, startTime, endTime,
                                    measurementParameterList, chartDataSource.NumOfRanges, chartDataSource.PercentageLow,
                                    chartDataSource.PercentageHigh, chartDataSource.CalculationType, chartDataSource.Mode, chartDataSource.AutoDetectRange,
                                    chartDataSource.AutoRoundRange, chartDataSource.IncludeFlaggedData);

                                fenroBexRequest.AddRecord(statisticsRecord);
                            }
                        }
                        // The tuple is added after the component loop, so a server with components
                        // but no parameter containers still yields a request with no records.
                        requestList.Add(new Tuple<string, FENROBEXRequest>(server, fenroBexRequest));
                    }
                }
            }

            return requestList;
        }

        /// <summary>
        /// Writes one entry per component for this server into the shared container. On OK, each
        /// reply record becomes an entry keyed by its ObjectID, carrying its own parsed status.
        /// When the parsed Response is null, StatisticsValues keeps its default. On any other
        /// status, the entries are rebuilt from the request's records instead. Each of them carries
        /// the server status and null data. ObjectID is read with .Value, so every record must
        /// carry one.
        /// </summary>
        private static void ParseChartStatisticsDataResponse(SyncronizedMultiServerComponentDataContainer componentDataContainer,
            string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            var responseStatus = responseWithStatus.ResponseStatus;
            var response = responseWithStatus.Response;

            var componentStatisticsDataContainerList = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            if (responseStatus == PQZStatus.OK)
            {
                foreach (var values in response.GetRecords())
                {
                    var statisticsValues = CommonUI.Utils.InvestigationUtils.ParseStatisticsRecordResponse(values);
                    var statisticsData = new ComponentStatisticsData();
                    if (statisticsValues.Response != null)
                    {
                        statisticsData.StatisticsValues = statisticsValues.Response;
                    }

                    var compStatContainer = new ObjectConfigurationContainer<Guid, IComponentData>(values.ObjectID.Value,
                        statisticsValues.ResponseStatus, statisticsData);
                    componentStatisticsDataContainerList.Add(compStatContainer);
                }

                // The server-level status is stored alongside the per-component entries.
                componentDataContainer.AddItems(serverKey, responseStatus, componentStatisticsDataContainerList);
            }
            else
            {
                // A cancelled status also marks the whole container as cancelled before the
                // entries are added.
                if (responseStatus == PQZStatus.OperationCan)
                {
                    componentDataContainer.SetOperationCancelStatus();
                }

                // The request's records are used here because a failed reply may hold no records
                // to enumerate.
                foreach (var values in request.GetRecords())
                {
                    var compStatContainer = new ObjectConfigurationContainer<Guid, IComponentData>(values.ObjectID.Value,
                        responseStatus, null);
                    componentStatisticsDataContainerList.Add(compStatContainer);
                }

                componentDataContainer.AddItems(serverKey, responseStatus, componentStatisticsDataContainerList);
            }
        }

        #endregion Private Methods

        #region Chart Cyclic Histogram

	    /// <summary>
	    /// Fetches cyclic histogram data for every server the builder returns, which it returns as
	    /// key/value pairs. The tick values are read before the try, so an exception from them is
	    /// not turned into CommunicationFailed.
	    /// </summary>
	    public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartCyclicHistogramDataAsync(MeasurementParametersChartDataSource chartDataSource, CancellationToken ct)
        {
            var startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
            var endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            try
            {
                // All parallel callbacks write into this one container.
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();

                // Every request is started before any is awaited. WhenAll waits for all of them,
                // and if any one faults, the catch returns CommunicationFailed and drops the
                // results already gathered from other servers.
                await Task.WhenAll(CreateGetCyclicHistogramChartDataRequestList(chartDataSource, startTimePQZTicks, endTimePQZTicks).Select(async serverKeyAndRequest =>
                {
                    string serverURL = serverKeyAndRequest.Key;
                    FENROBEXRequest request = serverKeyAndRequest.Value;
                    // This call passes only the request, URL and token, unlike the scatter and
                    // summary calls, which add a query prefix.
                    FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus = await _communicationService.RequestAsync(request, serverURL, ct);
                    ParseChartCyclicHistogramDataResponse(paramSeriesContainer, serverURL, request, responseWithStatus);

                }));
            }
            catch (Exception)
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.CommunicationFailed);
            }
            // The returned status is the container's own Status, not a value computed here.
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }
        #endregion
        #region Chart Scatter

	    /// <summary>
	    /// Same flow as the histogram method, but the time window is read inside the try.
	    /// whishedNumOfPoints, which defaults to 0, is passed unchanged to every scatter record.
	    /// </summary>
	    public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartScatterParametersDataAsync(
            ScatterParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 0)
        {
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            try
            {
                var startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                var endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();
                await Task.WhenAll(CreateGetChartScatterParameterDataRequestList(chartDataSource, startTimePQZTicks, endTimePQZTicks, whishedNumOfPoints).Select(async serverKeyAndRequest =>
                {
                    string serverURL = serverKeyAndRequest.Key;
                    FENROBEXRequest request = serverKeyAndRequest.Value;
                    // The scatter query prefix is used here, while the summary method uses
                    // INVESTIGATION_MODULE_QUERY_PREFIX.
                    FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus =
                        await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_SCATTER_QUERY_PREFIX);
                    ParseChartScatterParameterDataResponse(paramSeriesContainer, serverURL, request, responseWithStatus);

                }));
            }
            catch (Exception)
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.CommunicationFailed);
            }
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }

        #endregion

        #region Chart Summary

	    /// <summary>
	    /// For each server, sends a main summary request and, if one exists for the same URL, a
	    /// power-factor request. Both replies go to one parser. whishedNumOfPoints defaults to 1,
	    /// and isForceBinary is passed through to both builders.
	    /// </summary>
	    public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartSummaryDataAsync(
            MeasurementParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 1, bool isForceBinary = false)
        {
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            try
            {
                var startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                var endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;
                IEnumerable<string> servers = chartDataSource.GetServersURLs();
                // A null or empty server list returns at once with ForTestsChanellDisconnected,
                // before any container or request is built.
                if (servers == null || servers.Count() == 0)
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ForTestsChanellDisconnected);

                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();

                List<Tuple<string, FENROBEXRequest>> requestPfList;
                var requestList = CreateGetChartSummaryDataRequestList(chartDataSource, whishedNumOfPoints, startTimePQZTicks,
                    endTimePQZTicks, servers, isForceBinary);

                requestPfList = CreateGetChartSummaryPFDataRequestList(chartDataSource,
                    startTimePQZTicks, endTimePQZTicks, servers, isForceBinary);

                // Only servers in the main list are visited, so a PF request for a URL that is
                // missing from it is never sent.
                await Task.WhenAll(requestList.Select(async serverKeyAndRequest =>
                {
                    string serverURL = serverKeyAndRequest.Item1;
                    FENROBEXRequest request = serverKeyAndRequest.Item2;
                    // Within one server's task, the main request is awaited before the PF request,
                    // so those two run one after the other while different servers run in
                    // parallel.
                    FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus =
                        await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_QUERY_PREFIX);

                    // When no PF request exists, the parser gets this placeholder: status OK with
                    // a null response.
                    FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatusPF = new FENROBEXResultStatusPair<FENROBEXResponse>(null, PQZStatus.OK);
                    // FirstOrDefault picks the first PF request whose URL matches exactly, or null
                    // when none does.
                    FENROBEXRequest requestPF = requestPfList.FirstOrDefault(x => x.Item1 == serverURL)?.Item2;
                    if (requestPF != null)
                        responseWithStatusPF =
                            await _communicationService.RequestAsync(requestPF, serverURL, ct, null, true, INVESTIGATION_MODULE_QUERY_PREFIX);

                    ParseChartSummaryDataResponse(paramSeriesContainer, serverURL, request, responseWithStatus, responseWithStatusPF);

                }));
            }
            catch (Exception)
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>
                    (null, PQZStatus.CommunicationFailed);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }

        #endregion Chart Summary

        #region Chart Scatter

        /// <summary>
        /// Groups X-side and Y-side component IDs per server into HashSets, which removes
        /// duplicates, then builds one request per server. Example: two pairs on server S1 with X
        /// components A and C and Y component B give X {S1:{A,C}} and Y {S1:{B}}. That yields a
        /// single S1 request with records A and C for the X parameter and B for the Y parameter. A
        /// component used on both sides gets two records in the same request.
        /// </summary>
        private Dictionary<string, FENROBEXRequest> CreateGetChartScatterParameterDataRequestList(ScatterParametersChartDataSource chartDataSource,
            long startTimePQZTicks, long endTimePQZTicks, int whishedNumOfPoints)
        {
            var requestList = new Dictionary<string, FENROBEXRequest>();

            FENROBEXRequest request;
            GetBaseDataRecord singleDataRecord;
            var componentIDsPerServerDictonaryX = new Dictionary<string, HashSet<Guid>>();
            var componentIDsPerServerDictonaryY = new Dictionary<string, HashSet<Guid>>();

            foreach (var xyComponentParameterSource in chartDataSource.XYDataSourceList)
            {
                // The first pair seen for a URL creates its set, and later pairs add to it.
                if (!componentIDsPerServerDictonaryX.ContainsKey(xyComponentParameterSource.XDataSource.ServerURL))
                    componentIDsPerServerDictonaryX[xyComponentParameterSource.XDataSource.ServerURL] =
                        new HashSet<Guid> { xyComponentParameterSource.XDataSource.ComponentID };
                else
                    componentIDsPerServerDictonaryX[xyComponentParameterSource.XDataSource.ServerURL].Add(xyComponentParameterSource.XDataSource.ComponentID);

                if (!componentIDsPerServerDictonaryY.ContainsKey(xyComponentParameterSource.YDataSource.ServerURL))
                    componentIDsPerServerDictonaryY[xyComponentParameterSource.YDataSource.ServerURL] =
                        new HashSet<Guid> { xyComponentParameterSource.YDataSource.ComponentID };
                else
                    componentIDsPerServerDictonaryY[xyComponentParameterSource.YDataSource.ServerURL].Add(xyComponentParameterSource.YDataSource.ComponentID);
            }


            // Only the first pair's X and Y parameters are used, and they are applied to every X
            // and Y component. First() throws on an empty list, and the caller turns that into
            // CommunicationFailed.
            var scatterParam = chartDataSource.XYDataSourceList.First();

            IEnumerable<MeasurementParameterBase> xMeasParamX = new List<MeasurementParameterBase> { scatterParam.XDataSource.Parameter };
            // Each side's parameter list passes through ChangePowerFactorParametersGroupIfNeeded
            // before use.
            xMeasParamX = ChangePowerFactorParametersGroupIfNeeded(xMeasParamX);

            IEnumerable<MeasurementParameterBase> xMeasParamY = new List<MeasurementParameterBase> { scatterParam.YDataSource.Parameter };
            xMeasParamY = ChangePowerFactorParametersGroupIfNeeded(xMeasParamY);

            IEnumerable<MeasurementParameterBase> filterMeasParam = null;
            // The filter parameter is optional, and filterMeasParam stays null when there is none.
            if (chartDataSource.FilterParamSource != null)
            {
                filterMeasParam = new List<MeasurementParameterBase> { chartDataSource.FilterParamSource.Parameter.Parameter };
                filterMeasParam = ChangePowerFactorParametersGroupIfNeeded(filterMeasParam);
            }
                
            uint? timeStampFormatID;
            long timeStampOffsetTicks;
            // The time-zone ID and UTC offset are fetched once and given to every record built
            // below.
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeStampFormatID, out timeStampOffsetTicks);

            // X-side URLs come from dictionary keys, so each is unique and Add cannot hit a
            // duplicate key in this loop.
            foreach (var serverURL in componentIDsPerServerDictonaryX.Keys)
            {
                var server = _dataService.GetRootServerByURL(serverURL);
                if (server == null)
                {
                    // An unknown server throws, which aborts the whole build. The public scatter
                    // method reports this as CommunicationFailed.
                    throw new ArgumentException("Server is not exist");
                }

                request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                foreach (var componentID in componentIDsPerServerDictonaryX[serverURL])
                {
                    // Each record gets its own new list copied from the shared parameter sequence.
                    // All records ask for ALL_DATA with the same window, point count, offset and
                    // flagging approach.
                    singleDataRecord = new GetBaseDataRecord(componentID, startTimePQZTicks, endTimePQZTicks,
                        new List<MeasurementParameterBase>(xMeasParamX), CalculationTypeEnum.ALL_DATA,
                        whishedNumOfPoints, timeStampOffsetTicks, null, false, timeStampFormatID, false, false,
                        FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach, true);
                    request.AddRecord(singleDataRecord);
                }
                requestList.Add(serverURL, request);
            }

            foreach (var serverURL in componentIDsPerServerDictonaryY.Keys)
            {
                var server = _dataService.GetRootServerByURL(serverURL);
                if (server == null)
                {
                    throw new ArgumentException("Server is not exist");
                }

                // A Y-side server that already has an X request reuses it, so each server gets one
                // request holding both sides.
                if (!requestList.TryGetValue(serverURL, out request))
                {
                    request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    requestList.Add(serverURL, request);
                }

                foreach (var componentID in componentIDsPerServerDictonaryY[serverURL])
                {
                    singleDataRecord = new GetBaseDataRecord(componentID, startTimePQZTicks, endTimePQZTicks,
                        new List<MeasurementParameterBase>(xMeasParamY), CalculationTypeEnum.ALL_DATA,
                        whishedNumOfPoints, timeStampOffsetTicks, null, false, timeStampFormatID, false, false,
                        FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach, true);
                    request.AddRecord(singleDataRecord);
                }
            }

            // The filter component gets one extra record on its own server's request, and that
            // request is created if neither side used that server.
            if (chartDataSource.FilterParamSource != null)
            {
                string serverURL = chartDataSource.FilterParamSource.Parameter.ServerURL;
                var server = _dataService.GetRootServerByURL(serverURL);
                if (server == null)
                {
                    throw new ArgumentException("Server is not exist");
                }

                if (!requestList.TryGetValue(serverURL, out request))
                {
                    request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    requestList.Add(serverURL, request);
                }

                // filterMeasParam is non-null here because it was set under the same
                // FilterParamSource check.
                singleDataRecord = new GetBaseDataRecord(chartDataSource.FilterParamSource.Parameter.ComponentID, startTimePQZTicks, endTimePQZTicks,
                    new List<MeasurementParameterBase>(filterMeasParam), CalculationTypeEnum.ALL_DATA,
                    whishedNumOfPoints, timeStampOffsetTicks, null, false, timeStampFormatID, false, false,
                    FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach, true);
                request.AddRecord(singleDataRecord);
            }

            return requestList;
        }

        /// <summary>
        /// Mirrors the statistics parser but for base-data records. On OK, each reply record is
        /// parsed with ParseBaseDataRecordResponse, and Item1 and Item2 of its Response become the
        /// measurement container and time stamps. On failure, one null-data entry is added per
        /// request record, using the server status.
        /// </summary>
        private static void ParseChartScatterParameterDataResponse(SyncronizedMultiServerComponentDataContainer paramSeriesContainer,
            string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            var responseStatus = responseWithStatus.ResponseStatus;
            var response = responseWithStatus.Response;

            var componentsSeriesList = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            if (responseStatus == PQZStatus.OK)
            {
                foreach (var baseDataRecord in response.GetRecords())
                {
                    // The parsed container carries its own per-record status, which is kept on the
                    // entry even when the server status is OK.
                    var baseDataResponseContainer = IfrastructuresUtils.ParseBaseDataRecordResponse(baseDataRecord);

                    var componentParamsData = new ComponentMeasurementParametersData();
                    if (baseDataResponseContainer.Response != null)
                    {
                        componentParamsData.MeasurementContainer = baseDataResponseContainer.Response.Item1;
                        componentParamsData.DataTimeStamps = baseDataResponseContainer.Response.Item2;
                    }

                    var compSeries = new ObjectConfigurationContainer<Guid, IComponentData>(baseDataRecord.ObjectID.Value,
                        baseDataResponseContainer.ResponseStatus, componentParamsData);
                    componentsSeriesList.Add(compSeries);
                }

                paramSeriesContainer.AddItems(serverKey, responseStatus, componentsSeriesList);
            }
            else
            {
                // Cancellation is flagged on the shared container as well as on each entry.
                if (responseStatus == PQZStatus.OperationCan)
                {
                    paramSeriesContainer.SetOperationCancelStatus();
                }

                // Entries come from the request here, because a failed reply may carry no records.
                foreach (var baseDataRecord in request.GetRecords())
                {
                    var baseDataResponseContainer = new ObjectConfigurationContainer<Guid, IComponentData>(baseDataRecord.ObjectID.Value, responseStatus, null);
                    componentsSeriesList.Add(baseDataResponseContainer);
                }

                paramSeriesContainer.AddItems(serverKey, responseStatus, componentsSeriesList);
            }
        }

        #endregion Chart Scatter
    }
}
