/*
 * Gathers component metadata for an investigation view by sending batched operation requests
 * through the communication service and folding the answers into multi-server containers. Callers
 * pass (server URL, component ID) pairs, which are grouped by URL; each server gets one request
 * with one operation record per component, and each answer is split back into per-component
 * entries that carry their own status. The configuration query awaits servers one after another,
 * while the real-time and data-range queries start every server request at once and wait with
 * Task.WhenAll, so one shared container is filled from several continuations. The data-range query
 * tries historical data first, falls back to binary data, then merges the first and last record
 * times of all components into one span. Component names and icons are read from server data
 * already held by the data service, with no request.
 */
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Delegates.Callbacks;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Investigation.Services
{
    [Export(typeof(IInvestigationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class InvestigationService : IInvestigationService
    {
        private readonly ICommunicationService _communicationService;
        private const int TREND_SUMMARY_WHISHED_NUMBER_OF_POINTS = 1;
        private const string INVESTIGATION_MODULE_EVENT_QUERY_PREFIX = "Investigation_EventChart";
        private const string INVESTIGATION_MODULE_TREND_QUERY_PREFIX = "Investigation_TrendChart";
        private const string INVESTIGATION_MODULE_STATISTIC_QUERY_PREFIX = "Investigation_StatisticChart";
        private const string INVESTIGATION_MODULE_HISTOGRAM_QUERY_PREFIX = "Investigation_HistogramChart";
        private const string INVESTIGATION_MODULE_SCATTER_QUERY_PREFIX = "Investigation_ScatterChart";
        /// <summary>
        /// Passed as the last argument of the real-time parameter request in
        /// GetRealTimeSupportedParameters; how the communication service uses it is decided inside
        /// that service.
        /// </summary>
        private const string INVESTIGATION_MODULE_QUERY_PREFIX = "Investigation_Chart";
        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;
        private ILoggerFacade _logger;
        private IConfigurationService _confService;

        /// <summary>
        /// MEF calls this constructor once, since the part is exported as shared, so every importer
        /// of IInvestigationService gets this same instance and these five services.
        /// </summary>
        [ImportingConstructor]
        public InvestigationService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService, IConfigurationService confService)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _communicationService = communicationService;
            _dataService = dataService;
            _confService = confService;
        }


        #region IInvestigationService Members

        public IDataService GetDataService()
        {
            return _dataService;
        }

        public ICommunicationService GetCommunicationService()
        {
            return _communicationService;
        }

        /// <summary>
        /// Returns null when no root server matches the URL or the server has no component with
        /// that ID. The bool from TryGetComponent is not read; the null check on comp decides
        /// instead.
        /// </summary>
        public string GetComponentName(string serverURL, Guid componentID)
        {
            string result = null;

            //Assuming that the reqursted component belongs to the current logged-in user or the logged-in user is Admininstrator
            Server rootServerKey = _dataService.GetRootServerByURL(serverURL);
            if (rootServerKey != null)
            {
                Component comp = null;
                rootServerKey.TryGetComponent(componentID, out comp);
                if (comp != null)
                {
                    result = comp.GetVirtualName();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null unless every step succeeds: root server found, component found, its icon
        /// configuration value present and holding a string key, and the icon cache returning a
        /// non-empty stream. Any exception while reading or decoding the icon is caught and also
        /// gives null.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage GetComponentImage(string serverURL, Guid componentID)
        {
            System.Windows.Media.Imaging.BitmapImage result = null;
            //Assuming that the reqursted component belongs to the current logged-in user or the logged-in user is Admininstrator
            Server rootServerKey = _dataService.GetRootServerByURL(serverURL);
            if (rootServerKey != null)
            {
                Component comp = null;
                if (rootServerKey.TryGetComponent(componentID, out comp))
                {
                    ConfigurationParameterAndValue iconValue = comp.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMP_ICON_KEY));
                    if (iconValue != null)
                    {
                        FENROBEXValue<string> iconKey = iconValue.ConfigurationValue as FENROBEXValue<string>;
                        if (iconKey != null)
                        {
                            try
                            {
                                Stream strmIcon = rootServerKey.ComponentIconCache.GetIcon(iconKey.Value, false);
                                if (strmIcon != null && strmIcon.Length > 0)
                                {
                                    // Rewinds the cached stream before decoding, because the
                                    // bitmap reads from the stream's current position and an
                                    // earlier read may have left it at the end.
                                    strmIcon.Seek(0, SeekOrigin.Begin);
                                    System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
                                    // StreamSource must be assigned between BeginInit and EndInit,
                                    // which is when the bitmap takes its source.
                                    img.BeginInit();
                                    img.StreamSource = strmIcon;
                                    img.EndInit();
                                    result = img;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Servers are queried one after another, each with one request holding a
        /// GET_COMP_SUPPORTED_PARAM_AND_VALUES record per component and a two-minute timeout. A
        /// server whose request fails is still added, with its failure status and a null list. The
        /// result comes back only if the container reports itself finished; otherwise, including
        /// after any caught exception, the method returns null.
        /// </summary>
        public async Task<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>>> GetComponentsParametersAsync(PQZDateTime startTime, PQZDateTime endTime, IEnumerable<Tuple<string, Guid>> components)
        {
            SyncronizedMultiServerComponentConfigurationContainer paramSeriesContainer = null;
            try
            {
                Dictionary<string, List<Tuple<string, Guid>>> rootServersUrlsAndComponents = GetServersUrlsAndComponentsIDsMap(components);
                paramSeriesContainer = new SyncronizedMultiServerComponentConfigurationContainer();
                foreach (string serverKey in rootServersUrlsAndComponents.Keys)
                {
                    List<Tuple<string, Guid>> compIds = rootServersUrlsAndComponents[serverKey];
                    // Every component in the group has the same URL, because the URL is the
                    // grouping key, so the first one stands for the whole group; each list has at
                    // least one item, so index 0 exists. Groups whose URL matches no root server
                    // are skipped and get no entry.
                    Server rootServer = _dataService.GetRootServerByURL(compIds[0].Item1);

                    if (rootServer != null)
                    {
                        // Both the session ID and the target URL come from the root server object,
                        // not from the URL the caller passed.
                        Server server = rootServer.RootServer;
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
                        foreach (Tuple<string, Guid> id in compIds)
                        {
                            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                            container.AddParamWithValue(StandardConfigurationEnum.COMP_SUPPORTED_MEASURES_DATA_LEVEL, new FENROBEX.Data.Common.Values.ListValuesContainer<string>());

                            OperationRequestRecord operation = new OperationRequestRecord(id.Item2, OperationType.GET_COMP_SUPPORTED_PARAM_AND_VALUES, container);
                            request.AddRecord(operation);
                        }

                        List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>> parametersPerComponent = null;
                        PQZStatus status = PQZStatus.OK;

                        FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus = default(FENROBEXResultStatusPair<FENROBEXResponse>);

                        responseWithStatus = await _communicationService.RequestAsync(request, server.URL, null, TimeSpan.FromMinutes(2));

                        if (responseWithStatus.ResponseStatus != PQZStatus.OK)
                        {
                            status = responseWithStatus.ResponseStatus;
                        }
                        else
                        {
                            List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>> list = new List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>();
                            List<FENROBEXRecordBase> records = responseWithStatus.Response.GetRecords();
                            // Response records are matched to components by position, so this
                            // relies on the server answering with one record per requested
                            // component, in request order. If it returns more records than
                            // components, compIds[i] throws and the outer catch ends the loop over
                            // servers.
                            for (int i = 0; i < records.Count; i++)
                            {
                                FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> operationResult = IfrastructuresUtils.ParseOperationResponseRecord(records[i]);
                                list.Add(new ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>(compIds[i], operationResult.ResponseStatus, operationResult.Response));
                            }
                            parametersPerComponent = list;
                        }
                        paramSeriesContainer.AddItems(server.URL, status, parametersPerComponent);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (paramSeriesContainer != null && paramSeriesContainer.IsFinished)
            {
                return paramSeriesContainer.GetItems();
            }

            return null;
        }

        /// <summary>
        /// Groups the pairs by URL, keeping the input order within each group and keeping
        /// duplicates. Example: (A,g1),(B,g2),(A,g3) gives A → [(A,g1),(A,g3)] and B → [(B,g2)].
        /// </summary>
        private static Dictionary<string, List<Tuple<string, Guid>>> GetServersUrlsAndComponentsIDsMap(IEnumerable<Tuple<string, Guid>> components)
        {
            Dictionary<string, List<Tuple<string, Guid>>> result = new Dictionary<string, List<Tuple<string, Guid>>>();
            foreach (Tuple<string, Guid> component in components)
            {
                if (result.ContainsKey(component.Item1))
                {
                    result[component.Item1].Add(component);
                }
                else
                {
                    List<Tuple<string, Guid>> ids = new List<Tuple<string, Guid>> { component };
                    result[component.Item1] = ids;
                }
            }

            return result;
        }

        /// <summary>
        /// Callback form of the configuration query. The state must be an object array holding, in
        /// this order, the root server, its component list, the shared container and the completion
        /// callback. On success, records are paired with components by position; on failure, every
        /// component gets an entry with that status and no configuration. The completion callback
        /// runs, with false as its second argument, only once the container reports itself
        /// finished.
        /// </summary>
        private void GetComponentsParametersAsyncCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            object[] stateArr = state as object[];
            Server rootServer = stateArr[0] as Server;
            List<Tuple<string, Guid>> compIds = stateArr[1] as List<Tuple<string, Guid>>;
            SyncronizedMultiServerComponentConfigurationContainer paramSeriesContainer = stateArr[2] as SyncronizedMultiServerComponentConfigurationContainer;
            GetServerComponentsDataCallback callback = stateArr[3] as GetServerComponentsDataCallback;
            List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>> parametersPerComponent = new List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>();
            if (status == PQZStatus.OK)
            {
                List<FENROBEXRecordBase> records = response.GetRecords();
                for (int i = 0; i < records.Count; i++)
                {
                    FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> operationResult = IfrastructuresUtils.ParseOperationResponseRecord(records[i]);
                    parametersPerComponent.Add(new ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>(compIds[i], operationResult.ResponseStatus, operationResult.Response));
                }
                paramSeriesContainer.AddItems(rootServer.URL, status, parametersPerComponent);
            }
            else
            {
                for (int i = 0; i < compIds.Count; i++)
                {
                    parametersPerComponent.Add(new ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>(compIds[i], status, null));
                }
                paramSeriesContainer.AddItems(rootServer.URL, status, parametersPerComponent);
            }
            if (paramSeriesContainer.IsFinished)
            {
                callback(paramSeriesContainer.GetItems(), false);
            }
        }

        /// <summary>
        /// Asks one component which measurement parameters it supports between start and end. The
        /// status is chosen in this order: InvalidServer if the key matches no server, then the
        /// transport status, then the first record's own status. An OK record without the
        /// data-levels value yields an empty list with OK.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<List<MeasurementParameterBase>>> GetSupportedParameters(ServerCompositeKey serverKey, Guid componentID, PQZDateTime start, PQZDateTime end)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<List<MeasurementParameterBase>>(null, PQZStatus.InvalidServer);
            }

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            container.AddParamWithValue(StandardConfigurationEnum.GET_COMP_SUPPORTED_PARAM_AND_VALUES_START_TIME, start);
            container.AddParamWithValue(StandardConfigurationEnum.GET_COMP_SUPPORTED_PARAM_AND_VALUES_END_TIME, end);

            OperationRequestRecord operation = new OperationRequestRecord(componentID, OperationType.GET_COMP_SUPPORTED_PARAM_AND_VALUES, container);
            request.AddRecord(operation);

            // Sent to the root server's URL, with the session ID of the server found by the key.
            FENROBEXResultStatusPair<FENROBEXResponse> responseStatusPair = await _communicationService.RequestAsync(request, server.RootServer.URL);

            if (responseStatusPair.ResponseStatus != PQZStatus.OK)
            {
                return new FENROBEXResultStatusPair<List<MeasurementParameterBase>>(null, responseStatusPair.ResponseStatus);
            }

            List<MeasurementParameterBase> resultArray = new List<MeasurementParameterBase>();
            PQZStatus returningStatus = PQZStatus.OK;
            // Only the first response record is read, since the request carries one operation.
            // First() throws if the response has no records, and nothing here catches that, so the
            // exception reaches the awaiting caller.
            OperationResponseRecord orRecord = responseStatusPair.Response.GetRecords().First() as OperationResponseRecord;
            if (orRecord != null)
            {
                if (orRecord.Status != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<List<MeasurementParameterBase>>(null, orRecord.Status);
                }
                ListValuesContainer<string> parameters;
                if (orRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.GET_COMP_SUPPORTED_PARAM_AND_VALUES_MEAUSURES_DATA_LEVELS, out parameters) == true)
                {
                    resultArray = MeasurementParametersChartUtils.GetParametersFromContainer(parameters);
                    returningStatus = orRecord.Status;
                }
                else
                {
                    returningStatus = orRecord.Status;
                }
            }
            else
            {
                // When the first record is an ErrorRecord, its status is returned with an empty
                // list. If it is neither an operation response nor an error record, the result is
                // an empty list with OK.
                ErrorRecord errRec = responseStatusPair.Response.GetRecords().First() as ErrorRecord;
                if (errRec != null)
                {
                    returningStatus = errRec.Status;
                }
            }
            return new FENROBEXResultStatusPair<List<MeasurementParameterBase>>(resultArray, returningStatus);
        }

        /// <summary>
        /// Requests real-time initial data for all components and returns OK with the container's
        /// items even when single servers failed, because each server entry carries its own status.
        /// Only an exception, including one from the grouping step or from an awaited request,
        /// turns the whole result into UnknownError with null.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetRealTimeSupportedParameters(IEnumerable<Tuple<string, Guid>> components, CancellationToken ct)
        {
            SyncronizedMultiServerComponentDataContainer paramContainer = null;
            try
            {
                Dictionary<string, List<Tuple<string, Guid>>> rootServersUrlsAndComponents = GetServersUrlsAndComponentsIDsMap(components);
                paramContainer = new SyncronizedMultiServerComponentDataContainer();
                // Select with an async lambda starts one request per server before WhenAll waits,
                // so servers are queried at the same time and ParseRealTimeResponse may run for
                // several servers in any order on the same container.
                await Task.WhenAll(CreateGetRealParametersRequestList(rootServersUrlsAndComponents)
                    .Select(async serverKeyAndRequest =>
                    {
                        string serverURL = serverKeyAndRequest.Item1;
                        FENROBEXRequest request = serverKeyAndRequest.Item2;

                        var responseWithStatus = await _communicationService.RequestAsync(request, serverURL, ct, null, true, INVESTIGATION_MODULE_QUERY_PREFIX);

                        ParseRealTimeResponse(paramContainer, serverURL, request, responseWithStatus);
                    }));
            }
            catch
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.UnknownError);
            }
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramContainer.GetItems(), PQZStatus.OK);
        }

        /// <summary>
        /// On success, each entry is keyed by the record's own ObjectID rather than by position, so
        /// a response whose records come in another order still maps to the right components. A
        /// record without a configuration still gets an empty
        /// ComponentConfigurationParameterAndValueContainer instead of null.
        /// </summary>
        private static void ParseRealTimeResponse(SyncronizedMultiServerComponentDataContainer paramSeriesContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            PQZStatus status = responseWithStatus.ResponseStatus;
            FENROBEXResponse response = responseWithStatus.Response;
            List<ObjectConfigurationContainer<Guid, IComponentData>> parametersPerComponent = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            if (status == PQZStatus.OK)
            {

                foreach (FENROBEXRecordBase record in response.GetRecords())
                {
                    FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> operationResult = IfrastructuresUtils.ParseOperationResponseRecord(record);
                    ComponentConfigurationParameterAndValueContainer containers = new ComponentConfigurationParameterAndValueContainer();
                    if (operationResult.Response != null)
                    {
                        containers.ConfigurationsContainer = operationResult.Response;
                    }
                    parametersPerComponent.Add(new ObjectConfigurationContainer<Guid, IComponentData>(record.ObjectID.Value, operationResult.ResponseStatus, containers));
                }
                paramSeriesContainer.AddItems(serverKey, status, parametersPerComponent);
            }
            else
            {
                // A Cancel status also sets the container's cancel flag before the failed entries
                // are added, so callers can tell cancellation apart from other failures.
                if (status == PQZStatus.Cancel)
                {
                    paramSeriesContainer.SetOperationCancelStatus();
                }
                // On failure, entries are built from the request's records, so each requested
                // component still appears, with the server's status and no data.
                foreach (FENROBEXRecordBase record in request.GetRecords())
                {
                    parametersPerComponent.Add(new ObjectConfigurationContainer<Guid, IComponentData>(record.ObjectID.Value, status, null));
                }
                paramSeriesContainer.AddItems(serverKey, status, parametersPerComponent);
            }

        }

        /// <summary>
        /// Builds one GET_COMP_REAL_TIME_INITIAL_DATA request per URL group, each with one record
        /// per component, in group order. Groups whose URL matches no root server are left out, so
        /// their components do not appear in the real-time result at all.
        /// </summary>
        private IEnumerable<Tuple<string, FENROBEXRequest>> CreateGetRealParametersRequestList(Dictionary<string, List<Tuple<string, Guid>>> rootServersUrlsAndComponents)
        {
            List<Tuple<string, FENROBEXRequest>> result = new List<Tuple<string, FENROBEXRequest>>();
            foreach (string serverKey in rootServersUrlsAndComponents.Keys)
            {
                List<Tuple<string, Guid>> compIds = rootServersUrlsAndComponents[serverKey];
                Server rootServer = _dataService.GetRootServerByURL(compIds[0].Item1);

                if (rootServer != null)
                {
                    Server server = rootServer.RootServer;
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
                    foreach (Tuple<string, Guid> componentId in compIds)
                    {
                        ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                        container.AddParamWithValue(StandardConfigurationEnum.COMP_SUPPORTED_MEASURES_DATA_LEVEL, new ListValuesContainer<string>());
                        OperationRequestRecord operation = new OperationRequestRecord(componentId.Item2, OperationType.GET_COMP_REAL_TIME_INITIAL_DATA, container);
                        request.AddRecord(operation);
                    }

                    // The tuple carries the grouping URL, and the request is later sent to that
                    // URL, while the session ID comes from the root server.
                    result.Add(new Tuple<string, FENROBEXRequest>(serverKey, request));
                }
            }
            return result;
        }
        #endregion

        #region Meauserments Parameters


        /// <summary>
        /// Historical data is asked first; binary data is tried only when that fails or returns no
        /// span. On OK, a start equal to PQZDateTime.MinValue becomes MinValue plus one day, and an
        /// end equal to MaxValue becomes MaxValue minus one day. Other values pass through
        /// unchanged, so a span of 09:00 to 12:00 comes back as it was.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>> GetComponentsDataStartEndTimeAsync(IEnumerable<Tuple<string, Guid>> components, CancellationToken ct)
        {
            FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>> response = await GetComponentsDataStartEndTimeAsyncByType(components, ct, DataTypeEnum.Historical);
            if (response.ResponseStatus != PQZStatus.OK || response.Response == null)
            {
                //check in transient files 
                response = await GetComponentsDataStartEndTimeAsyncByType(components, ct, DataTypeEnum.Binary);
            }
            if (response.ResponseStatus == PQZStatus.OK)
            {
                // need to change date times by 1 day in order its will represent correct
                var startWithOffset = response.Response.Item1 == PQZDateTime.MinValue ? PQZDateTime.MinValue.AddDays(1) : response.Response.Item1;
                var endWithOffset = response.Response.Item2 == PQZDateTime.MaxValue ? PQZDateTime.MaxValue.AddDays(-1) : response.Response.Item2;
                response.Response = new Tuple<PQZDateTime, PQZDateTime>(startWithOffset, endWithOffset);
            }

            return response;
        }
        /// <summary>
        /// Sends every server its request at the same time, waits for all of them, then reduces the
        /// shared container to one span. The requests come from
        /// CreateGetComponentsDataStartEndTimeRequestList for the given data type. Any exception,
        /// including one thrown while reducing, gives UnknownError with a null span.
        /// </summary>
        private async Task<FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>> GetComponentsDataStartEndTimeAsyncByType(IEnumerable<Tuple<string, Guid>> components, CancellationToken ct, DataTypeEnum dataType)
        {
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;
            FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>> response = FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>.Empty;
            try
            {
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();
                await Task.WhenAll(CreateGetComponentsDataStartEndTimeRequestList(components, dataType)
                    .Select(async serverKeyAndRequest =>
                    {
                        string serverURL = serverKeyAndRequest.Item1;
                        FENROBEXRequest request = serverKeyAndRequest.Item2;

                        FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus = await _communicationService.RequestAsync(request, serverURL, ct);

                        ParseComponentsDataStartEndTimeResponse(paramSeriesContainer, serverURL, request, responseWithStatus);
                    }));
                // Runs only after WhenAll completes, so every server has already added its entry
                // to the container.
                response = GetStartEndTimesResponse(paramSeriesContainer, dataType);
            }
            catch
            {
                return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(null, PQZStatus.UnknownError);
            }

            return response;

        }

        /// <summary>
        /// Merges per-component spans into one: the earliest start and the latest end over
        /// components that are OK and belong to servers that are OK. Historical data reads the
        /// first and last record times, while any other data type reads the binary record times. If
        /// the container's overall status is not OK, that status is returned with a null span.
        /// </summary>
        private static FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>> GetStartEndTimesResponse(SyncronizedMultiServerComponentDataContainer paramSeriesContainer, DataTypeEnum dataType)
        {
            // Starts at the opposite extremes so that the first component's times replace both.
            // Example: spans 10:00–12:00 and 09:00–11:00 give 09:00–12:00.
            PQZDateTime sTime = PQZDateTime.MaxValue, eTime = PQZDateTime.MinValue;
            PQZStatus status = paramSeriesContainer.Status;
            Tuple<PQZDateTime, PQZDateTime> result = null;

            StandardConfigurationEnum firstParameter, secondParameter;
            if (dataType == DataTypeEnum.Historical)
            {
                firstParameter = StandardConfigurationEnum.COMP_FIRST_RECORD_TIME;
                secondParameter = StandardConfigurationEnum.COMP_LAST_RECORD_TIME;
            }
            else
            {
                firstParameter = StandardConfigurationEnum.COMP_FIRST_BINARY_RECORD_TIME;
                secondParameter = StandardConfigurationEnum.COMP_LAST_BINARY_RECORD_TIME;
            }

            if (status == PQZStatus.OK)
            {
                foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> container in paramSeriesContainer.GetItems())
                {
                    if (container.Status != PQZStatus.OK)
                    {
                        continue;
                    }
                    foreach (var componentStartEndConfigurations in container.Configuration)
                    {
                        if (componentStartEndConfigurations.Status != PQZStatus.OK)
                        {
                            continue;
                        }
                        // Relies on each OK entry carrying a
                        // ComponentConfigurationParameterAndValueContainer; if it holds another
                        // type, the next line throws, and the caller turns that into UnknownError.
                        ComponentConfigurationParameterAndValueContainer configurationContainer = componentStartEndConfigurations.Configuration as ComponentConfigurationParameterAndValueContainer;
                        PQZDateTime currSTime = configurationContainer.ConfigurationsContainer.GetConfigurationValue<PQZDateTime>(firstParameter);
                        PQZDateTime currETime = configurationContainer.ConfigurationsContainer.GetConfigurationValue<PQZDateTime>(secondParameter);
                        if (sTime > currSTime)
                        {
                            sTime = currSTime;
                        }
                        if (eTime < currETime)
                        {
                            eTime = currETime;
                        }
                    }
                }
                // If either bound is still at its starting extreme, no OK component contributed
                // that bound, so the result is NO_DATA with a null span. A status of OK therefore
                // always comes with a non-null span.
                if (sTime != PQZDateTime.MaxValue && eTime != PQZDateTime.MinValue)
                {
                    result = new Tuple<PQZDateTime, PQZDateTime>(sTime, eTime);
                }
                else
                {
                    status = PQZStatus.NO_DATA;
                }
            }

            return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(result, status);
        }

        #endregion
    }
}
