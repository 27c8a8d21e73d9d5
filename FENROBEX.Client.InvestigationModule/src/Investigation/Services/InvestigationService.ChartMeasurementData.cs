/*
 * Fetches chart measurement data and component start and end times from one or more root servers
 * for the investigation views. Each fetch follows the same path. A Create...RequestList method
 * builds one FENROBEXRequest per root server URL, with one record per component. The requests are
 * sent in parallel through _communicationService. A matching Parse...Response method turns each
 * reply into ObjectConfigurationContainer entries keyed by component Guid, all held in one shared
 * SyncronizedMultiServerComponentDataContainer, which supplies both the returned items and the
 * overall status. A failed server reply still yields an entry for every requested component,
 * carrying the failure status and no data.
 */
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FENROBEX.Translator;
using FENROBEX.CommonTask;

namespace FENROBEX.Client.Investigation.Services
{
    public partial class InvestigationService : IInvestigationService
    {
        #region GetComponentsDataStartEndTime
        /// <summary>
        /// Builds one GetInstantConfiguration request per reachable root server, asking each
        /// component for its first and last data time. Components are grouped by server URL through
        /// GetServersUrlsAndComponentsIDsMap. A URL whose root server is not found is skipped, so
        /// its components get no request and later no result entry.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetComponentsDataStartEndTimeRequestList(IEnumerable<Tuple<string, Guid>> components, DataTypeEnum dataType)
        {
            List<ConfigurationParameterBase> cParameters;
            // Disturbances read the disturbance start and end time of the first device. Every
            // other data type reads the first and last data time stamps stored in the recorder.
            if (dataType == DataTypeEnum.Disturbances)
            {
                cParameters = new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DisturbanceStartTimeFirstDevice), StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DisturbanceEndTimeFirstDevice) };

            }
            else
            {
                cParameters = new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FirstDataTimeStampInRecorderGetConfiguratios), StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LastDataTimeStampInRecorderGetConfiguratios) };

            }
            // The map key is the root server URL and the value is that server's components, with
            // the Guid in Item2.
            Dictionary<string, List<Tuple<string, Guid>>> rootServerURLAndcomponentsMap = GetServersUrlsAndComponentsIDsMap(components);
            List<Tuple<string, FENROBEXRequest>> requestsList = new List<Tuple<string, FENROBEXRequest>>();
            foreach (var rootServerURL in rootServerURLAndcomponentsMap.Keys)
            {
                var server = _dataService.GetRootServerByURL(rootServerURL);
                if (server != null)
                {
                    // A fresh Guid identifies this request, and the server's current SessionID is
                    // attached so the server can accept it.
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    foreach (var componentyGuid in rootServerURLAndcomponentsMap[rootServerURL])
                    {
                        // Every record shares the same two-parameter cParameters list, so each
                        // component is asked the same pair of questions.
                        var record = new GetInstantConfigurationRecord(componentyGuid.Item2, cParameters);
                        request.AddRecord(record);
                    }
                    requestsList.Add(new Tuple<string, FENROBEXRequest>(rootServerURL, request));
                }
            }
            return requestsList;
        }

        /// <summary>
        /// Converts one server's reply to the start/end-time request into per-component entries and
        /// adds them to the shared container under serverKey. On an OK reply the entries come from
        /// the response records. Otherwise they are rebuilt from the request records, so the caller
        /// still sees every component it asked about, each with the failure status.
        /// </summary>
        private static void ParseComponentsDataStartEndTimeResponse(SyncronizedMultiServerComponentDataContainer componentDataContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            var status = responseWithStatus.ResponseStatus;
            var response = responseWithStatus.Response;
            List<ObjectConfigurationContainer<Guid, IComponentData>> responsesFromServer = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            if (status == PQZStatus.OK)
            {
                foreach (var responseRecord in response.GetRecords())
                {
                    // Each record is parsed on its own, so one component can carry its own failure
                    // status inside an overall OK reply.
                    var responseRecordConvertedResponse = IfrastructuresUtils.ParseInstantConfigurationResponseRecord(responseRecord);

                    // The data object is created even when parsing returns no configuration. The
                    // entry is then added with the record's status and an empty container object
                    // rather than null.
                    ComponentConfigurationParameterAndValueContainer pmd = new ComponentConfigurationParameterAndValueContainer();

                    if (responseRecordConvertedResponse.Response != null)
                        pmd.ConfigurationsContainer = responseRecordConvertedResponse.Response;

                    responsesFromServer.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)responseRecord.ObjectID, responseRecordConvertedResponse.ResponseStatus, pmd));
                }
                componentDataContainer.AddItems(serverKey, status, responsesFromServer);
            }
            else
            {
                // A user cancel also flags the whole container, on top of the per-component status
                // entries added below.
                if(status == PQZStatus.UserCancel)
                {
                    componentDataContainer.SetOperationCancelStatus();
                }
                foreach (var request_record in request.GetRecords())
                {
                    // No data exists on this path, so each entry pairs the request record's
                    // ObjectID with the overall reply status and a null data object.
                    responsesFromServer.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)request_record.ObjectID, status, null));
                }
                componentDataContainer.AddItems(serverKey, status, responsesFromServer);
            }
        }

        #endregion

        #region GetInvestigationViewChartMeasurementDataAsync
        /// <summary>
        /// Loads historical chart data for every component and parameter in chartDataSource, across
        /// the time range of the parent view. It returns the collected entries grouped by server
        /// key, together with the container's combined status. If the source has no server URLs, it
        /// returns RootServerNotOnline with null data and sends nothing. Any exception yields
        /// PQZStatus.Exception with null data.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartMeasurementDataAsync(MeasurementParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 0, bool isForceBinary = false)
        {
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            try
            {
                // The view's start and end times are read as TicksTelroLor values and passed on as
                // the record's time range.
                var startTick = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                var endTick = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;
                IEnumerable<string> serversURLs = chartDataSource.GetServersURLs();
                if (serversURLs == null || serversURLs.Count() == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.RootServerNotOnline);
                }
                // A single container is shared by all the per-server tasks below. Each task writes
                // its own server's results into it through ParseChartMeasurementDataResponse.
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();
                // WhenAll enumerates the lazy Select, so every server's request is started before
                // any is awaited. The method resumes only after all replies have been parsed.
                await Task.WhenAll(CreateGetChartMeasurementDataRequestList(chartDataSource, whishedNumOfPoints, startTick, endTick, serversURLs, isForceBinary)
                .Select(async serverKeyAndRequest =>
                {
                    var serverURL = serverKeyAndRequest.Item1;
                    var request = serverKeyAndRequest.Item2;
                    var responseWithStatus = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_QUERY_PREFIX);
                    // Parsing runs inside each task right after its own reply arrives, so servers
                    // are added to the container in the order their replies complete.
                    ParseChartMeasurementDataResponse(paramSeriesContainer, serverURL, request, responseWithStatus);
                }));
            }
            catch (Exception e)
            {
                // Results already parsed from other servers are dropped here; the caller gets only
                // the Exception status.
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.Exception);
            }
            // Status comes from the container rather than from any single reply. It reflects what
            // AddItems and SetOperationCancelStatus recorded for all servers.
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);

        }
    
        /// <summary>
        /// Turns one server's reply to GetBaseData records into per-component
        /// ComponentMeasurementParametersData entries, each with its measurement container and data
        /// time stamps. With changeSync set, every returned parameter is given the supplied
        /// SyncInterval, and CalcultionBase when cb has a value, before the entry is stored. The
        /// call in GetInvestigationViewChartMeasurementDataAsync uses the defaults, so changeSync
        /// is false there.
        /// </summary>
        private static void ParseChartMeasurementDataResponse(SyncronizedMultiServerComponentDataContainer paramSeriesContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus, bool changeSync = false, SyncInterval interval = null, CalculationBase? cb = null)
        {
            var status = responseWithStatus.ResponseStatus;
            var response = responseWithStatus.Response;
            List<ObjectConfigurationContainer<Guid, IComponentData>> responsesFromServer = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            if (status == PQZStatus.OK)
            {
                foreach (var responseRecord in response.GetRecords())
                {
                    var responseRecordConvertedResponse = IfrastructuresUtils.ParseBaseDataRecordResponse(responseRecord);

                    var pmd = new ComponentMeasurementParametersData();

                    if (responseRecordConvertedResponse.Response != null)
                    {
                        // Item1 of the parsed response holds the measurement values and Item2
                        // holds their time stamps.
                        pmd.MeasurementContainer = responseRecordConvertedResponse.Response.Item1;
                        if(changeSync)
                        {
                            // The parameters are copied to a list first because the loop removes
                            // entries from and adds entries back to the same container.
                            var mpvs = pmd.MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
                            foreach (var item in mpvs)
                            {
                                // Each parameter is removed before its SyncInterval or
                                // CalcultionBase changes and added back afterwards. This way the
                                // container rebuilds its entry from the updated parameter instead
                                // of keeping one made from the old values.
                                pmd.MeasurementContainer.Remove(item.MeasurementParameter);
                                // The interval is assigned even when it is null, so changeSync
                                // with no interval clears the parameter's SyncInterval.
                                item.MeasurementParameter.SyncInterval = interval;
                                if(cb != null)
                                {
                                    item.MeasurementParameter.CalcultionBase = cb.Value;
                                }
                                pmd.MeasurementContainer.Add(item);
                            }
                        }
                        pmd.DataTimeStamps = responseRecordConvertedResponse.Response.Item2;
                    }

                    responsesFromServer.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)responseRecord.ObjectID, responseRecordConvertedResponse.ResponseStatus, pmd));
                }
                paramSeriesContainer.AddItems(serverKey, status, responsesFromServer);
            }
            else
            {
                if(status == PQZStatus.UserCancel)
                {
                    paramSeriesContainer.SetOperationCancelStatus();
                }
                // On failure, the request records, not the response, supply the component IDs,
                // because the response may hold nothing usable.
                foreach (var request_record in request.GetRecords())
                {
                    responsesFromServer.Add(
                        new ObjectConfigurationContainer<Guid, IComponentData>((Guid)request_record.ObjectID,
                        status, null));
                }
                paramSeriesContainer.AddItems(serverKey, status, responsesFromServer);
            }
        }

        /// <summary>
        /// Builds one GetBaseData request per known root server. Each request holds a record for
        /// every component of that server that has at least one parameter to chart. A server is
        /// listed only when chartDataSource knows its components. It is listed even if every
        /// component was skipped, so a request may carry no records.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetChartMeasurementDataRequestList(MeasurementParametersChartDataSource chartDataSource, int whishedNumOfPoints, long startTimePQZTicks, long endTimePQZTicks, IEnumerable<string> serversURLs, bool isForceBinary = false)
        {
            // ExcludingBadData is the default calculation. isForceBinary switches every record in
            // this call to OnlyBinaryData.
            CalculationTypeEnum calcType = CalculationTypeEnum.ExcludingBadData;
            if (isForceBinary)
                calcType = CalculationTypeEnum.OnlyBinaryData;
            List<Tuple<string, FENROBEXRequest>> requestsList = new List<Tuple<string, FENROBEXRequest>>();
            // Reused as the out target on each iteration, so it always holds the components of the
            // server currently being processed.
            HashSet<Guid> serverComponents = null;
            foreach (var serverURL in serversURLs)
            {
                var server = _dataService.GetRootServerByURL(serverURL);
                if (server != null)
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    if (chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                    {
                        foreach (var serverComponent in serverComponents)
                        {
                            if (chartDataSource.TryGetParameterContainer(serverComponent, out var parameterContainer))
                            {
                                var measurementParameterBases = parameterContainer.GetAllParameters();
                                // The power-factor adjustment runs before the emptiness check, so
                                // a component is skipped if its list is null or empty after the
                                // adjustment.
                                measurementParameterBases = ChangePowerFactorParametersGroupIfNeeded(measurementParameterBases);
                                if (measurementParameterBases != null && measurementParameterBases.Count() != 0)
                                {
                                    // The local time zone ID and UTC offset in minutes are read
                                    // per record and sent with it, so the server can align its
                                    // results to the client's local time.
                                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out uint? timeZoneID, out long utcOffsetInMinutes);
                                    // The parameters are copied into a new List, so the record
                                    // does not share the enumerable returned by the container. The
                                    // week-start flag is true only when the localization settings
                                    // start the week on Monday. The flagging approach comes from
                                    // the current investigation settings.
                                    var record = new GetBaseDataRecord(
                                        serverComponent,
                                        startTimePQZTicks,
                                        endTimePQZTicks,
                                        new List<MeasurementParameterBase>(measurementParameterBases),
                                        calcType,
                                        whishedNumOfPoints,
                                        utcOffsetInMinutes,
                                        null,
                                        false,
                                        timeZoneID,
                                        false,
                                        FENROBEXClientWorkspace.Instance.LocalizationSettings.WeekStartsAt.Day == WeekStartsAtEnum.Monday,
                                        FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach,
                                        true);
                                    request.AddRecord(record);
                                }
                            }
                        }
                        requestsList.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
                    }
                }
            }

            return requestsList;
        }
        #endregion

        #region GetRealTimeChartMeasurementDataAsync
        /// <summary>
        /// Real-time counterpart of the historical fetch. It has no time range; each component is
        /// asked for its current parameter values, and the results and status are returned in the
        /// same shape. It returns RootServerNotOnline when there are no server URLs, and Exception
        /// on any throw.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetRealTimeChartMeasurementDataAsync(MeasurementParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 0)
        {
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            try
            {
                IEnumerable<string> serversURLs = chartDataSource.GetServersURLs();
                if (serversURLs == null || serversURLs.Count() == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.RootServerNotOnline);
                }
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();
                await Task.WhenAll(CreateGetRealTimeChartMeasurementDataRequestList(chartDataSource, whishedNumOfPoints, serversURLs)
                .Select(async serverKeyAndRequest =>
                {
                    var serverURL = serverKeyAndRequest.Item1;
                    var request = serverKeyAndRequest.Item2;
                    var responseWithStatus = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_QUERY_PREFIX);
                    // Real-time replies use their own parser, which also logs components that came
                    // back without data.
                    ParseRealTimeChartMeasurementDataResponse(paramSeriesContainer, serverURL, request, responseWithStatus);
                }));
            }
            catch (Exception e)
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.Exception);
            }
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);

        }

        /// <summary>
        /// Parses a real-time reply into per-component measurement entries, like
        /// ParseChartMeasurementDataResponse but without the sync-interval rewrite. A record that
        /// parses to no data is logged and still added, with its own status and an empty data
        /// object.
        /// </summary>
        private static void ParseRealTimeChartMeasurementDataResponse(SyncronizedMultiServerComponentDataContainer paramSeriesContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            var status = responseWithStatus.ResponseStatus;
            var response = responseWithStatus.Response;
            List<ObjectConfigurationContainer<Guid, IComponentData>> responsesFromServer = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            if (status == PQZStatus.OK)
            {
                foreach (var responseRecord in response.GetRecords())
                {
                    var responseRecordConvertedResponse = IfrastructuresUtils.ParseBaseDataRecordResponse(responseRecord);

                    var pmd = new ComponentMeasurementParametersData();

                    if (responseRecordConvertedResponse.Response != null)
                    {
                        pmd.MeasurementContainer = responseRecordConvertedResponse.Response.Item1;
                        pmd.DataTimeStamps = responseRecordConvertedResponse.Response.Item2;
                    }
                    else
                    {
                        // The record's status is logged as text through its enum Description,
                        // without notifying the user.
                        UILoggerUtils.LogError("No data arrived status " + EnumHelper.Description(responseRecordConvertedResponse.ResponseStatus), false);
                    }
                    responsesFromServer.Add(new ObjectConfigurationContainer<Guid, IComponentData>((Guid)responseRecord.ObjectID, responseRecordConvertedResponse.ResponseStatus, pmd));
                }
                paramSeriesContainer.AddItems(serverKey, status, responsesFromServer);
            }
            else
            {
                if (status == PQZStatus.UserCancel)
                {
                    paramSeriesContainer.SetOperationCancelStatus();
                }
                foreach (var request_record in request.GetRecords())
                {
                    responsesFromServer.Add(
                        new ObjectConfigurationContainer<Guid, IComponentData>((Guid)request_record.ObjectID,
                        status, null));
                }
                paramSeriesContainer.AddItems(serverKey, status, responsesFromServer);
            }
        }

        /// <summary>
        /// Builds one GetRealTimeParameters operation request per known root server, with one
        /// record per component that has parameters. Each record carries a
        /// ConfigurationParameterAndValueContainer naming the parameters as strings. Spectrum
        /// charts add a spectrum flag, and all charts except LastCycleHarmonics add the chart
        /// session's ID as ModuleGuid.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetRealTimeChartMeasurementDataRequestList(MeasurementParametersChartDataSource chartDataSource, int whishedNumOfPoints, IEnumerable<string> serversURLs)
        {
            List<Tuple<string, FENROBEXRequest>> requestsList = new List<Tuple<string, FENROBEXRequest>>();
            HashSet<Guid> serverComponents = null;
            foreach (var serverURL in serversURLs)
            {
                var server = _dataService.GetRootServerByURL(serverURL);
                if (server != null)
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    if (chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                    {
                        foreach (var serverComponent in serverComponents)
                        {
                            if (chartDataSource.TryGetParameterContainer(serverComponent, out var parameterContainer))
                            {
                                var measurementParameterBases = parameterContainer.GetAllParameters();
                                // A spectrum chart replaces each parameter with the set produced
                                // by splitting its built code. For example, two parameters that
                                // split into 3 and 2 give 5 parameters to request.
                                if (chartDataSource.ChartType == ChartDisplayType.Spectrum)
                                {
                                    var result = new List<MeasurementParameterBase>();
                                    foreach (var item in measurementParameterBases)
                                    {
                                        var splits = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(item.BuidCodeFromParameter());
                                        result.AddRange(splits);
                                    }
                                    measurementParameterBases = result;
                                }
                                // The check runs after the spectrum expansion, so a component
                                // whose parameters split into nothing is skipped.
                                if (measurementParameterBases != null && measurementParameterBases.Count() != 0)
                                {
                                    ConfigurationParameterAndValueContainer cpm = new ConfigurationParameterAndValueContainer();
                                    // The parameter names travel as one VSTRING list value, in the
                                    // order of the parameter list.
                                    FENROBEXValue<ListValuesContainer<string>> pqsv = new FENROBEXValue<ListValuesContainer<string>>(
                                        new ListValuesContainer<string>(
                                            measurementParameterBases.Select(p => p.ToString())),
                                        FENROBEXType.VSTRING);
                                    // Worked count: a spectrum chart's container holds 3 entries
                                    // (the parameters, the spectrum flag and ModuleGuid). Any
                                    // other chart except LastCycleHarmonics holds 2, and
                                    // LastCycleHarmonics holds just the parameter list.
                                    cpm.Add(
                                        new ConfigurationParameterAndValue(
                                            StandardConfigurationEnum.SelectRealTimeParameters,
                                            pqsv, null));
                                    if (chartDataSource.ChartType == ChartDisplayType.Spectrum)
                                    {
                                        // for spec
                                        cpm.Add(
                                        new ConfigurationParameterAndValue(
                                        StandardConfigurationEnum.STD_COMPONENT_IS_SPECTRUM_REAL_TIME,
                                            new FENROBEXValue<bool>(true, FENROBEXType.BooleanValue), null));
                                    }
                                    if (chartDataSource.ChartType != ChartDisplayType.LastCycleHarmonics)
                                    {
                                        // to get last cycle spectrum not from sessionid source but from data type source
                                        cpm.Add(
                                            new ConfigurationParameterAndValue(StandardConfigurationEnum.ModuleGuid,
                                                new FENROBEXValue<string>(chartDataSource.ChartDisplaySettings.SessionID.ToString(), FENROBEXType.StringType), null));
                                    }
                                    // The server's real-time query: with a session id it answers that
                                    // session's data, without one (last-cycle harmonics) the component's own.
                                    var record = new OperationRequestRecord(serverComponent,
                                        OperationType.GetRealTimeParameters, cpm);
                                    request.AddRecord(record);
                                }
                            }
                        }
                        requestsList.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
                    }
                }
            }

            return requestsList;
        }

        /// <summary>
        /// Sends the stop requests built by CreateStopRealTimeSessionRequestList for this chart
        /// source to every server, in parallel. Being async void, it returns to the caller at the
        /// first await and cannot be awaited. Replies are not examined, and any exception is caught
        /// and dropped.
        /// </summary>
        public async void StopRealTimeSession(MeasurementParametersChartDataSource chartDataSource, CancellationToken ct)
        {
            try
            {
                await Task.WhenAll(CreateStopRealTimeSessionRequestList(chartDataSource)
                .Select(async serverKeyAndRequest =>
                {
                    var serverURL = serverKeyAndRequest.Item1;
                    var request = serverKeyAndRequest.Item2;
                    // The reply is awaited only so that WhenAll waits for every server; its status
                    // is not used.
                    var responseWithStatus = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_QUERY_PREFIX);
                }));
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
