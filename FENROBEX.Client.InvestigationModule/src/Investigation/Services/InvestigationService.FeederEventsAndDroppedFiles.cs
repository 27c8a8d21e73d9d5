/*
 * Collects power-quality events for a set of components and groups them by feeder. It also sends
 * dropped files and COMTRADE file names to the local server, loads full component configurations,
 * and cancels pending requests. For events, CreateGetComponentsEventsRequest builds one request
 * per root server URL. GetEvents sends these requests concurrently, and
 * ParseEventsPerFeederMappingResponse fills a single result list shared by all the responses. Each
 * electrical map turns an event's network numbers into feeder numbers when the event names no
 * feeders itself. Most methods log failures with UILoggerUtils and return a status or a partial
 * result instead of throwing, but AddInvestigationByDragAndDropFiles throws when there is no local
 * server.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Client.Investigation.Services
{
    public partial class InvestigationService : IInvestigationService
    {
        #region Methods

        /// <summary>
        /// Returns one tuple per component that yielded at least one event mapped to a feeder.
        /// Server requests run in parallel, and each one's failure is logged and skipped, so the
        /// status is OK even when every server fails; callers detect failure only by missing
        /// components.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, Dictionary<uint, List<PQEvent>>>>>> GetEvents(
            HashSet<Tuple<string, Guid>> components,
            Dictionary<Guid, SystemElectricalMap> electricalMaps,
            PQZDateTime start,
            PQZDateTime end,
            HashSet<EventClass> filter)
        {
            // Shared by all the per-server continuations below;
            // ParseEventsPerFeederMappingResponse appends to it directly.
            List<Tuple<Guid, Dictionary<uint, List<PQEvent>>>> res =
                new List<Tuple<Guid, Dictionary<uint, List<PQEvent>>>>();
            // Each async lambda becomes a task, and Task.WhenAll completes only after every
            // server's request has been sent and parsed.
            await Task.WhenAll(CreateGetComponentsEventsRequest(start, end, components, filter, electricalMaps)
                .Select(async serverKeyAndRequest =>
                {
                    // The try is inside the lambda, so a faulting server is logged on its own and
                    // does not fault the whole WhenAll.
                    try
                    {
                        string serverUrl = serverKeyAndRequest.Item1;
                        FENROBEXRequest request = serverKeyAndRequest.Item2;
                        FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus = await _communicationService.RequestAsync(request, serverUrl);
                        ParseEventsPerFeederMappingResponse(responseWithStatus, electricalMaps, res, filter);
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e);
                    }
                }));
            // The status is fixed to OK here and does not reflect individual server outcomes.
            return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, Dictionary<uint, List<PQEvent>>>>>(res, PQZStatus.OK);
        }

        /// <summary>
        /// Handles only EventsRecord entries with OK status and a set ObjectID; other records, such
        /// as the instant-configuration replies, only feed the supported-types lookup. Events are
        /// kept when their Class is in the filter and they match the component's calculation mode.
        /// They are then filed under feeders, either their own or those the electrical map gives
        /// for their networks.
        /// </summary>
        private void ParseEventsPerFeederMappingResponse(FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus, Dictionary<Guid, SystemElectricalMap> electricalMaps, List<Tuple<Guid, Dictionary<uint, List<PQEvent>>>> res, HashSet<EventClass> filter)
        {
            // Built once from all records of the response, so the calculation-mode check for each
            // component can see the supported event types reported anywhere in the same reply.
            Dictionary<Guid, HashSet<UInt32>> eventsTypesSupportedByComponent =
                InvestigationUtils.GetEventsTypesSupportedByComponent(responseWithStatus.Response.GetRecords());
            foreach (FENROBEXRecordBase rec in responseWithStatus.Response.GetRecords())
            {
                if (rec is EventsRecord)
                {
                    EventsRecord eventRec = rec as EventsRecord;
                    if (eventRec != null && eventRec.Status == PQZStatus.OK)
                    {
                        if (eventRec.ObjectID.HasValue)
                        {
                            // A fresh map per component record; it is added to res only if it
                            // gains entries.
                            Dictionary<uint, List<PQEvent>> eventsPerFeeder = new Dictionary<uint, List<PQEvent>>();
                            try
                            {
                                // map stays null when the component has no electrical map; events
                                // that then need network-to-feeder translation are silently
                                // dropped.
                                electricalMaps.TryGetValue(eventRec.ObjectID.Value, out SystemElectricalMap map);
                                // Only PQEvent items whose Class is in the filter pass, so an
                                // empty filter yields no events at all.
                                foreach (PQEvent e in eventRec.GetEventsContainer().Where(e =>
                                        e is PQEvent && filter.Contains(((PQEvent) e).Class)).Select(e => e as PQEvent))
                                {
                                    if (e != null && InvestigationUtils
                                            .IsEventBelongsForCurrentCalcMode(e, eventRec.ObjectID,
                                                eventsTypesSupportedByComponent))
                                    {
                                        // When NoFeederHasNetworks is true, the event's networks
                                        // are resolved to feeders through the map; otherwise the
                                        // event's own Feeders list is used as is.
                                        if (e.NoFeederHasNetworks())
                                        {
                                            if (map != null)
                                            {
                                                foreach (uint n in e.Networks)
                                                {
                                                    List<uint> feedersByNetwork = null;
                                                    // Networks the map does not know are skipped. If two
                                                    // networks map to the same feeder, the event is
                                                    // added to that feeder twice.
                                                    if (map.TryGetFeeders(n, out feedersByNetwork))
                                                        SearchForEvents(eventsPerFeeder, e, feedersByNetwork);
                                                }
                                            }
                                        }
                                        else
                                            SearchForEvents(eventsPerFeeder, e, e.Feeders);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception stops processing of this record's remaining events,
                                // but events already filed are still added below.
                                UILoggerUtils.LogException(e);
                            }

                            // Components with no feeder-mapped events are omitted entirely rather
                            // than added with an empty map.
                            if (eventsPerFeeder.Count > 0)
                                res.Add(new Tuple<Guid, Dictionary<uint, List<PQEvent>>>(eventRec.ObjectID.Value,
                                    eventsPerFeeder));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the event to the list of every feeder in feeders, creating the list on first
        /// use. For example, with feeders {3, 5} and a list existing only for 3, the event joins
        /// 3's list and a new one-item list is created for 5. A feeder repeated in the input gets
        /// the event repeated.
        /// </summary>
        private static void SearchForEvents(Dictionary<uint, List<PQEvent>> eventsPerFeeder, PQEvent e, IEnumerable<uint> feeders)
        {
            foreach (uint f in feeders)
            {
                List<PQEvent> events;
                if (!eventsPerFeeder.TryGetValue(f, out events))
                {
                    events = new List<PQEvent>();
                    eventsPerFeeder[f] = events;
                }
                events.Add(e);
            }
        }

        /// <summary>
        /// Groups components by their server URL (Item1) and builds at most one request per root
        /// server. A request holds one GetEventsRecord per component that has an electrical map.
        /// These come first, followed by the instant-configuration records. Components without a
        /// map, and groups whose root server is unknown, are skipped. Any exception is logged, and
        /// the requests built so far are returned.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetComponentsEventsRequest(PQZDateTime start, PQZDateTime end, HashSet<Tuple<string, Guid>> components,
            HashSet<EventClass> filter, Dictionary<Guid, SystemElectricalMap> electricalMaps)
        {
            List<Tuple<string, FENROBEXRequest>> res = new List<Tuple<string, FENROBEXRequest>>();
            try
            {
                foreach (IGrouping<string, Tuple<string, Guid>> group in components.GroupBy(p => p.Item1))
                {
                    Server rootServer = _dataService.GetRootServerByURL(group.Key);
                    if (rootServer != null)
                    {
                        List<GetEventsRecord> eventsRecords = new List<GetEventsRecord>();
                        List<GetInstantConfigurationRecord> instantRecords = new List<GetInstantConfigurationRecord>();

                        // This record has no object ID and asks only for the remote-object flag;
                        // it is added once per server, ahead of the per-component records.
                        ConfigurationParameterBase isRemoteObject = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GDSV5_IS_REMOTE_OBJECT_2018);
                        GetInstantConfigurationRecord r = new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() {isRemoteObject});
                        instantRecords.Add(r);

                        foreach (Tuple<string, Guid> serverAndComponent in group)
                        {
                            if (electricalMaps.TryGetValue(serverAndComponent.Item2, out SystemElectricalMap map))
                            {
                                // start and end are passed by ref, so any change CreateEventRecord
                                // makes to them carries over to every later component and server
                                // group.
                                GetEventsRecord eventRec = InvestigationUtils.CreateEventRecord(ref start, ref end, filter, serverAndComponent, map);

                                // Requests both time-zone parameters for the component alongside
                                // its events.
                                GetInstantConfigurationRecord instantRecord = new GetInstantConfigurationRecord(serverAndComponent.Item2, new List<ConfigurationParameterBase>()
                                {
                                     StandardConfigurationMapping.Instance[StandardConfigurationEnum.FENROBEX_USER_TIME_ZONE],
                                     StandardConfigurationMapping.Instance[StandardConfigurationEnum.GDSV5_USER_TIME_ZONE],
                                });

                                // Both records carry the root server's session so the request can
                                // be processed under that session.
                                eventRec.SessionID = rootServer.SessionID;
                                instantRecord.SessionID = rootServer.SessionID;

                                eventsRecords.Add(eventRec);
                                instantRecords.Add(instantRecord);
                            }
                        }

                        // A server with no mapped components gets no request, and its
                        // remote-object record built above is discarded.
                        if (eventsRecords.Count > 0)
                        {
                            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), rootServer.SessionID);
                            foreach (GetEventsRecord rec in eventsRecords)
                            {
                                req.AddRecord(rec);
                            }
                            foreach (GetInstantConfigurationRecord rec in instantRecords)
                            {
                                req.AddRecord(rec);
                            }
                            // Keyed by the root server's own URL, which is where GetEvents sends
                            // it, rather than by the grouping key.
                            res.Add(new Tuple<string, FENROBEXRequest>(rootServer.URL, req));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            return res;
        }

        /// <summary>
        /// Zips all dropped files into one byte array and sends it, with the local UTC offset, as a
        /// single operation to the local server. The call is synchronous and blocks until the reply
        /// arrives. Throws ArgumentException when no local server is known; the reply is turned
        /// into a result by ParseOperationResponse.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> AddInvestigationByDragAndDropFiles(StringCollection files)
        {
            Server serverReRoute = _dataService.GetLocalServer();

            if (serverReRoute == null)
                throw new ArgumentException("Server is not exist");

            ConfigurationParameterAndValueContainer reRouteFileToObjectContainer =
                new ConfigurationParameterAndValueContainer();

            // The StringCollection is copied into a plain array because the compressor takes file
            // paths as string[].
            string[] array = new string[files.Count];
            files.CopyTo(array, 0);

            ListValuesContainer<byte> fileAsBytes = new ListValuesContainer<byte>(
                FENROBEX.Compression.FilesCompressor.CompressFilesToZipByteArray(array));

            reRouteFileToObjectContainer.AddParamWithValue(
                StandardConfigurationEnum.PQZ_DATA_RECORD_ISXFER_FILE_DATA, fileAsBytes);

            // The client's configured UTC offset goes along in ticks so the server can place the
            // file timestamps in local time.
            PQZTimeSpan utcOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset();

            reRouteFileToObjectContainer.AddParamWithValue(StandardConfigurationEnum.FENROBEX_TIMEZONE_OFFSET_TICKS,
                utcOffset.TicksTelroLor);

            OperationRequestRecord reRouteRecord =
                new OperationRequestRecord(serverReRoute.ID,
                    OperationType.AddPQZFileByGuidAndObjectConfiguration, reRouteFileToObjectContainer);

            // The request is tagged with the root server's session but is sent to the local
            // server's own URL.
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), serverReRoute.RootServer.SessionID);
            req.AddRecord(reRouteRecord);

            FENROBEXResultStatusPair<FENROBEXResponse> response = _communicationService.Request(req, serverReRoute.URL);

            return IfrastructuresUtils.ParseOperationResponse(response);
        }

        /// <summary>
        /// A null or empty sequence is ignored. Count() enumerates requestsIDs once here, and
        /// CancelRequests receives the same sequence again.
        /// </summary>
        public void CancelChartDataQuery(IEnumerable<Guid> requestsIDs)
        {
            if ((requestsIDs == null) || requestsIDs.Count() == 0)
                return;

            _communicationService.CancelRequests(requestsIDs);
        }

        #region Helper Methods
        /// <summary>
        /// Treats two measurement parameters as equal when their code strings without quantity
        /// match, so parameters differing only by quantity collapse to one in sets or Distinct.
        /// GetHashCode uses the same string, which keeps hashing consistent with Equals.
        /// </summary>
        private class SummaryParametersComparer : IEqualityComparer<MeasurementParameterBase>
        {
            public bool Equals(MeasurementParameterBase x, MeasurementParameterBase y)
            {
                return x.BuildCodeStrWithoutQuantity().Equals(y.BuildCodeStrWithoutQuantity());
            }

            public int GetHashCode(MeasurementParameterBase obj)
            {
                return obj.BuildCodeStrWithoutQuantity().GetHashCode();
            }
        }

        /// <summary>
        /// Returns the input unchanged when the power-factor display mode is HIDE_OPERATION, or
        /// when it is null or empty. Otherwise it returns a new list of the same length and order,
        /// with each parameter passed through ChangePowerFactorParameterGroupIfNeeded.
        /// </summary>
        private IEnumerable<MeasurementParameterBase> ChangePowerFactorParametersGroupIfNeeded(
           IEnumerable<MeasurementParameterBase> parameters)
        {
            if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode ==
                PowerFactorDisplayModeEnum.HIDE_OPERATION)
                return parameters;

            if (parameters == null || parameters.Count() == 0)
                return parameters;

            List<MeasurementParameterBase> res = new List<MeasurementParameterBase>();
            foreach (MeasurementParameterBase param in parameters)
            {
                MeasurementParameterBase p = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                res.Add(p);
            }

            return res;
        }

        /// <summary>
        /// Servers are queried one after another, not in parallel as in GetEvents. Each origin URL
        /// yields exactly one entry: an error status with an empty list when no root server is
        /// found, otherwise the response status and one container per returned record.
        /// </summary>
        public async Task<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>>>
                                                        GetComponentsParameters(IEnumerable<Tuple<string, Guid>> components, PQZDateTime startTime, PQZDateTime endTime)
        {
            Dictionary<string, List<Tuple<string, Guid>>> serversUrlsAndComponentsIDsMap = GetServersUrlsAndComponentsIDsMap(components);
            List<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>> res =
                new List<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>>();
            foreach (string orgURL in serversUrlsAndComponentsIDsMap.Keys)
            {
                List<Tuple<string, Guid>> componentsOfOrgServer = serversUrlsAndComponentsIDsMap[orgURL];
                // The root server is looked up by the first component's URL, and all components of
                // this origin are then sent to that root's RootServer.
                Server root = _dataService.GetRootServerByURL(componentsOfOrgServer[0].Item1);
                if (root == null)
                {
                    res.Add(
                        new ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>
                                                                (orgURL, PQZStatus.ServersConflictAndTryToOverrideError, new List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>()));
                    continue;
                }
                Server server = root.RootServer;
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
                // Each component gets its own GetAllComponentConfigByGDS operation in the same
                // request; the container passes startTime in the first parameter and endTime in
                // the second.
                foreach (Tuple<string, Guid> comp in componentsOfOrgServer)
                {
                    ConfigurationParameterAndValueContainer paramContainer2 = new ConfigurationParameterAndValueContainer();
                    paramContainer2.AddParamWithValue(
                                        StandardConfigurationEnum.PQZ_DATA_RECORD_CPQ_GDS_ALL_INSTANT_CONFIG_REC,
                                        startTime);
                    paramContainer2.AddParamWithValue(
                                        StandardConfigurationEnum.PQZ_DATA_RECORD_CPQ_GDS_ALL_INSTANT_CONFIG_REC_START_TIME,
                                        endTime);
                    OperationRequestRecord reRouteRecord2 =
                        new OperationRequestRecord(comp.Item2,
                                                   OperationType.GetAllComponentConfigByGDS,
                                                   paramContainer2);
                    req.AddRecord(reRouteRecord2);
                }

                FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus = await _communicationService.RequestAsync(req, server.URL, null, null, true, "Component parameters");
                PQZStatus st = responseWithStatus.ResponseStatus;
                List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>> paramContainerList =
                    new List<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>();
                // On a non-OK response, the list stays empty and the entry carries that failing
                // status.
                if (responseWithStatus.ResponseStatus == PQZStatus.OK)
                {
                    foreach (FENROBEXRecordBase rec in responseWithStatus.Response.GetRecords())
                    {
                        PQZStatus stRecord = PQZStatus.OK;
                        ConfigurationParameterAndValueContainer paramContainer = new ConfigurationParameterAndValueContainer();

                        // ParseOperationRecord fills the per-record status and parameters, so one
                        // component can fail while others in the same reply succeed.
                        IfrastructuresUtils.ParseOperationRecord(rec, ref stRecord, ref paramContainer);

                        // Results are keyed by origin URL and the record's ObjectID, which is read
                        // with .Value and so must be set on every record.
                        paramContainerList.Add(new ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>
                                                (new Tuple<string, Guid>(orgURL, rec.ObjectID.Value), stRecord, paramContainer));
                    }
                }

                ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>
                                    , ConfigurationParameterAndValueContainer>>> paramsForCompsInServer = new ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>(orgURL, st, paramContainerList);

                res.Add(paramsForCompsInServer);
            }
            return res;
        }

        #endregion

        /// <summary>
        /// Sends the two given file names as parameters of an Open_Investigation_From_Files
        /// operation to the local server and returns the configuration from the reply. Every
        /// failure path returns a null container with a status:
        /// ServersConflictAndTryToOverrideError when there is no local server, the transport
        /// status, an ErrorRecord's status, or ProcessorFailedToPerformAction when the reply is not
        /// an operation response or an exception occurs.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> TryGetComtradePreset(string firstConfName, string firstDataFile)
        {
            try
            {
                Server serverReRoute = _dataService.GetLocalServer();

                if (serverReRoute == null)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.ServersConflictAndTryToOverrideError);
                }

                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), serverReRoute.RootServer.SessionID);
                ConfigurationParameterAndValueContainer reRouteFileToObjectContainer = new ConfigurationParameterAndValueContainer();
                reRouteFileToObjectContainer.AddParamWithValue(StandardConfigurationEnum.PQZ_DATA_RECORD_UTC_OFFSET_MODELING_FILES, firstConfName);
                reRouteFileToObjectContainer.AddParamWithValue(StandardConfigurationEnum.PQZ_DATA_RECORD_RELAY_CONFIGURATION_MODELING_FILES, firstDataFile);
                OperationRequestRecord reRouteRecord = new OperationRequestRecord(serverReRoute.ID, OperationType.Open_Investigation_From_Files, reRouteFileToObjectContainer);
                req.AddRecord(reRouteRecord);


                // Unlike the drag-and-drop upload, this request goes to the local server's root
                // URL.
                FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus =
                    await _communicationService.RequestAsync(req, serverReRoute.RootServer.URL);
                if (responseWithStatus.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null,
                        responseWithStatus.ResponseStatus);

                // Only the first record is examined, since the request carries a single operation.
                FENROBEXRecordBase rec = responseWithStatus.Response.GetRecord(0);

                if (rec is ErrorRecord)
                {
                    ErrorRecord errRecord = rec as ErrorRecord;
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errRecord.Status);
                }

                OperationResponseRecord opRecord = rec as OperationResponseRecord;

                #region operation fail

                if (opRecord == null)
                {
                    return (new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.ProcessorFailedToPerformAction));
                }

                #endregion

                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(opRecord.OperationConfigurationResult, opRecord.Status);

            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.ProcessorFailedToPerformAction);
            }

        }

        #endregion
    }
}
