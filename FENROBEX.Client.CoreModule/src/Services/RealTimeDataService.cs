using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.RTData;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP.Common;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Data.Common.Statuses;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Data.LocalizationSettings;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// Exported as a shared MEF part, so one instance and its background loops serve every importer
    /// of IRealTimeDataService.
    /// </summary>
    [Export(typeof(IRealTimeDataService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RealTimeDataService : FENROBEXService, IRealTimeDataService
    {
        #region consts
        /// <summary>
        /// Base delay unit of each server's real-time loop: the wait is RT_REFRESH * 1000 * 2, so
        /// the value 1 gives 2000 ms per pass.
        /// </summary>
        private const int RT_REFRESH = 1;

        /// <summary>
        /// Operation IDs handed to AddOperation in the constructor; BeforeStart refers to
        /// RT_REFRESH_SYSTEM_FAULTS by the same ID when it asks the base service to run it.
        /// </summary>
        private const int RT_PQ_REFRESH = 2;

        private const int RT_FAULT_REFRESH = 3;

        private const int RT_REFRESH_SYSTEM_FAULTS = 4;

        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_OP = PQZTimeSpan.FromSeconds(1);

        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_RT_PRMS_OP = PQZTimeSpan.FromMinutes(0.5);

        private readonly PQZTimeSpan PERIODIC_TIME_FOR_SYSTEM_FAULTS_REFRESH_OP = PQZTimeSpan.FromSeconds(20);

        /// <summary>
        /// Period of the compliance refresh operation registered in the constructor.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_PQ_REFRESH_OP = PQZTimeSpan.FromMinutes(1);

        /// <summary>
        /// Period shared by the fault refresh and the system-fault refresh operations; both are
        /// registered with this one-minute value.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_EVENTS_REFRESH_OP = PQZTimeSpan.FromMinutes(1);

        const int RT_PRM_REFRESH = 6;

        const string DELEMETER = "_";

        /// <summary>
        /// Delay in seconds between connection-status polls in
        /// RefreshConnectionStatusOfComponentAsync; the loop multiplies it by 1000, so 4 gives 4000
        /// ms.
        /// </summary>
        int PERIODIC_TIME_FOR_REFRESH_COMPONENT_STATUS_OP_SEC = 4;
        #endregion


        /// <summary>
        /// Guards writes to _cancelationTokenSourceMap when a server's loop is started or removed,
        /// and the removal from _serversInPRMRefreshRequest in SetRTParametersAsync.
        /// </summary>
        private object _pqlock = new object();

        private readonly IEventAggregator _eventAggregator;
        private ICommunicationService _communicationService;

        private Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;

        private IDataService _dataService;

        private HashSet<string> _serversInRTRefreshRequest = new HashSet<string>();

        private HashSet<string> _serversInPRMRefreshRequest = new HashSet<string>();

        /// <summary>
        /// Per root server: the token source that stops its real-time loop and the
        /// ServerRTContainer holding the parameters requested for each component. The loop,
        /// SetRTParametersAsync and GetListOfParametersFromComponent all work on the same container
        /// instance.
        /// </summary>
        private Dictionary<ServerCompositeKey, Tuple<CancellationTokenSource, ServerRTContainer>> _cancelationTokenSourceMap;

        /// <summary>
        /// Per root server: the token source that stops its connection-status loop. Entries are
        /// added in the constructor and on ServerAddedEventArgs, and cancelled and removed on
        /// ServerRemovedEventArgs.
        /// </summary>
        private Dictionary<ServerCompositeKey, CancellationTokenSource> _refreshServerMap = new Dictionary<ServerCompositeKey, CancellationTokenSource>();

        /// <summary>
        /// The single server and per-component parameter lists the electrical diagram wants values
        /// for. UpdateRTParamsForElectricalDiagram replaces it as a whole and
        /// RefreshRealTimeElectricalDataAsync reads it once per pass, so values are requested for
        /// one server at a time.
        /// </summary>
        private Tuple<ServerCompositeKey, Dictionary<Guid, List<MeasurementParameterBase>>> _currentElectrical;

        /// <summary>
        /// Guards _statuses and _serversInPQRefreshRequest.
        /// </summary>
        private object _pqDataLock = new object();

        /// <summary>
        /// Last compliance statuses kept per server. Entries come only from the arrived list built
        /// by ParseComplianceResponse, which holds Failed results, and ProcessStatuses replaces
        /// them on each successful refresh.
        /// </summary>
        private Dictionary<ServerCompositeKey, HashSet<ComplianceRealTimeStatus>> _statuses = new Dictionary<ServerCompositeKey, HashSet<ComplianceRealTimeStatus>>();

        /// <summary>
        /// Servers whose compliance refresh has started and not yet finished; a new tick skips
        /// them.
        /// </summary>
        private HashSet<ServerCompositeKey> _serversInPQRefreshRequest = new HashSet<ServerCompositeKey>();

        /// <summary>
        /// Last fault statuses per server, diffed against each new response in
        /// RefreshEventsOfComponents.
        /// </summary>
        private Dictionary<ServerCompositeKey, HashSet<FaultStatus>> _faultsMap = new Dictionary<ServerCompositeKey, HashSet<FaultStatus>>();

        /// <summary>
        /// Servers with a fault refresh in progress, guarded by _faultsLock.
        /// </summary>
        HashSet<ServerCompositeKey> serversInFaultRecorderRefreshRequest = new HashSet<ServerCompositeKey>();

        private object _faultsLock = new object();

        /// <summary>
        /// Holds the event classes and time period chosen through SetEvent and SetTimeInterval;
        /// CreateEventRequest, SetStartTime and SetMaxNumberOfPerType read it each time a request
        /// is built.
        /// </summary>
        private FaultRecorderSettings _faultSettings = null;

        /// <summary>
        /// True while InvokeRefreshEvents walks the servers; RefreshFaultHandler returns early for
        /// every server while it is set, so the periodic and the on-demand refresh do not request
        /// the same faults at once.
        /// </summary>
        bool _inEventInvoke = false;

        /// <summary>
        /// Last system fault statuses per server, guarded by _systemEventsLock.
        /// </summary>
        Dictionary<ServerCompositeKey, HashSet<SystemFaultStatus>> _currentStatuses = null;

        /// <summary>
        /// Servers whose system-fault refresh is in progress, guarded by _systemEventsLock.
        /// </summary>
        HashSet<ServerCompositeKey> serversInSystemFaultsRefreshRequest = new HashSet<ServerCompositeKey>();

        private object _systemEventsLock = new object();

        /// <summary>
        /// MEF supplies the four services through this constructor.
        /// </summary>
        [ImportingConstructor]
        public RealTimeDataService(IEventAggregator eventAggregator, ICommunicationService communicationService, IDataService dataService,
                                   ILoggerFacade logger)
            : base(nameof(RealTimeDataService))
        {
            _eventAggregator = eventAggregator;
            _communicationService = communicationService;
            _logger = logger;
            _dataService = dataService;
            _faultSettings = new FaultRecorderSettings();
            _currentStatuses = new Dictionary<ServerCompositeKey, HashSet<SystemFaultStatus>>();
            // The map must exist before StartRefreshServersRTValues runs, because
            // StartRefreshServerRTValues writes each server's entry into it and the loops it
            // starts read the services assigned above.
            _cancelationTokenSourceMap = new Dictionary<ServerCompositeKey, Tuple<CancellationTokenSource, ServerRTContainer>>();
            // Starts one real-time loop per root server known at this point; servers added later
            // get their loop in OnServerUpdates.
            StartRefreshServersRTValues();

            // Registers the periodic compliance, fault and system-fault refreshes with the base
            // service; each handler walks all root servers when its operation runs.
            base.AddOperation(RT_PQ_REFRESH, RefreshPQHandler, PERIODIC_TIME_FOR_PQ_REFRESH_OP);
            base.AddOperation(RT_FAULT_REFRESH, RefreshFaultHandler, PERIODIC_TIME_FOR_EVENTS_REFRESH_OP);
            base.AddOperation(RT_REFRESH_SYSTEM_FAULTS, RefreshSystemFaultsStatusesHandler, PERIODIC_TIME_FOR_EVENTS_REFRESH_OP);
            // Starts a connection-status loop per root server and keeps its token source in
            // _refreshServerMap so a later server removal can stop it. The skey and cts locals are
            // declared inside the loop body, so each lambda captures its own server's values.
            foreach (Server srv in _dataService.GetAllRootServers())
            {
                ServerCompositeKey skey = srv.GetServerCompositeKey();
                CancellationTokenSource cts = new CancellationTokenSource();
                _refreshServerMap[skey] = cts;
                Task.Run(async () => { await RefreshConnectionStatusOfComponentAsync(skey, cts.Token); });

            }
            // From here on, server add and remove notifications start or stop the per-server loops
            // through OnServerUpdates.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerUpdates);
        }

        private void StartRefreshServersRTValues()
        {
            // Any exception while starting the loops is logged, and servers after the failing one
            // get no real-time loop.
            try
            {
                foreach (Server srv in _dataService.GetAllRootServers())
                {
                    StartRefreshServerRTValues(srv);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

        }

        private void StartRefreshServerRTValues(Server server)
        {
            var cts = new CancellationTokenSource();
            // The container is keyed by the server URL; RefreshRealTimeDataAsync looks the server
            // up again by this URL on every pass.
            Tuple<CancellationTokenSource, ServerRTContainer> tuple = new Tuple<CancellationTokenSource, ServerRTContainer>(cts, new ServerRTContainer(server.URL));
            lock (_pqlock)
            {
                _cancelationTokenSourceMap[server.GetServerCompositeKey()] = tuple;
            }
            // The loop runs on the thread pool and its task is not kept; it ends only through the
            // token in _cancelationTokenSourceMap or an exception.
            Task.Run(async () =>
            {
                CancellationToken token = cts.Token;

                int count = 0;
                // Loads the per-component parameter lists once before the loop, so the first pass
                // can already request values.
                await GetServerRealtimeParameters(server.GetServerCompositeKey(),tuple.Item2);
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        // count grows by one only on passes where the server is logged in, so the
                        // lists are reloaded after 20 such passes; at 2000 ms per pass that is
                        // roughly every 40 seconds of logged-in time, and only while the server
                        // has components.
                        if (count == 20)
                        {
                            count = 0;
                            if (server.GetAllComponentsIDs().Count() > 0)
                            {
                                await GetServerRealtimeParameters(server.GetServerCompositeKey(), tuple.Item2);
                            }
                        }
                        if (server.ConnectionState == FENROBEX.Client.Infrastructers.Enums.ConnectionState.LoggedIn)
                        {
                            if (server.GetAllComponentsIDs().Count() > 0)
                            {
                                // An empty container means no component has a parameter list yet;
                                // instead of requesting values, each component of the server gets
                                // an empty container so listeners still receive an entry per
                                // component.
                                if (!tuple.Item2.IsEmpty())
                                {
                                    await RefreshRealTimeDataAsync(tuple.Item2);
                                }
                                else
                                {
                                    List<Guid> components = server.GetAllComponentsIDs().ToList();
                                    Dictionary<Guid, MeasurementParameterAndValueContainer> emptyMap = new Dictionary<Guid, MeasurementParameterAndValueContainer>();
                                    foreach (Guid component in components)
                                    {
                                        emptyMap[component] = new MeasurementParameterAndValueContainer();
                                    }
                                    if (emptyMap.Count > 0)
                                    {
                                        RealtimeEventArgs arg = new RealtimeEventArgs(server.GetServerCompositeKey(), emptyMap, tuple.Item2.AlreadyUpdatedComponents, true);
                                        _eventAggregator.GetEvent<RealtimeEvent>().Publish(arg);
                                    }
                                }

                                // Each server's loop calls this, so with several root servers the
                                // diagram's values are requested once per pass of each loop that
                                // has components; the diagram's own server is resolved inside the
                                // call.
                                await RefreshRealTimeElectricalDataAsync();
                            }
                            count++;
                        }

                        // With RT_REFRESH at 1 this waits 2000 ms; the wait also runs while logged
                        // out, so the loop checks the login state at the same rate.
                        await Task.Delay(RT_REFRESH * 1000 * 2);
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Requests instant values for the electrical diagram's components on the server stored in
        /// _currentElectrical and publishes them through RealtimeEventElectrical. Components the
        /// server no longer knows get a placeholder container in which each requested parameter has
        /// a NoValue with status DataNotExist.
        /// </summary>
        private async Task RefreshRealTimeElectricalDataAsync()
        {
            try
            {
                // Reads the field once into a local, so a concurrent
                // UpdateRTParamsForElectricalDiagram replacing the tuple cannot mix two servers'
                // lists in one pass.
                var electrical = _currentElectrical;

                if (electrical == null || electrical.Item2 == null || electrical.Item2.Count == 0)
                {
                    return;
                }

                Dictionary<Guid, MeasurementParameterAndValueContainer> notExistingComps = new Dictionary<Guid, MeasurementParameterAndValueContainer>();
                Server server = _dataService.GetServer(electrical.Item1);
                if (server != null && server.ConnectionState == FENROBEX.Client.Infrastructers.Enums.ConnectionState.LoggedIn)
                {
                    // The request is built with an empty session ID and the root server's session
                    // is set afterwards; the values are requested from the root server's URL.
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                    request.SessionID = server.RootServer.SessionID;
                    foreach (var item in electrical.Item2)
                    {
                        if (server.TryGetComponent(item.Key, out Component comp))
                        {
                            // Copies the list so the request record does not share the list passed
                            // to UpdateRTParamsForElectricalDiagram.
                            List<MeasurementParameterBase> list = new List<MeasurementParameterBase>(item.Value);
                            if (list.Count > 0)
                            {
                                GetInstantDataRecord rqstRecord = new GetInstantDataRecord(item.Key, list);
                                request.AddRecord(rqstRecord);
                            }
                        }
                        else
                        {
                            MeasurementParameterAndValueContainer emptyContainer = new MeasurementParameterAndValueContainer();
                            List<MeasurementParameterBase> list = new List<MeasurementParameterBase>(item.Value);
                            foreach (var itm in list)
                            {
                                emptyContainer.Add(itm, new NoValue(FENROBEXType.Stream), Data.Common.PQZStatus.DataNotExist);
                            }
                            notExistingComps[item.Key] = emptyContainer;
                        }

                    }
                    // When every component was missing no request is sent, and the placeholders
                    // collected in notExistingComps are not published either; they are also
                    // dropped when the response status is not OK.
                    if (request.RecordsCount > 0)
                    {
                        FENROBEXResultStatusPair<FENROBEXResponse> response = await _communicationService.RequestAsync(request, server.RootServer.URL);
                        if (response.ResponseStatus == Data.Common.PQZStatus.OK)
                        {
                            Dictionary<Guid, MeasurementParameterAndValueContainer> resultMap = new Dictionary<Guid, MeasurementParameterAndValueContainer>();
                            foreach (var item in response.Response.GetRecords())
                            {

                                // Records are matched by ObjectID rather than by position, and a
                                // record with an empty measurement list leaves its component out
                                // of the result.
                                if (item is InstantDataRecord instantdata)
                                {
                                    if (instantdata != null && instantdata.MeasurementContainer != null)
                                    {
                                        var params_ = instantdata.MeasurementContainer.GetAllMeasurementsParameter();
                                        if (params_.Count() > 0)
                                        {
                                            resultMap[instantdata.ObjectID.Value] = instantdata.MeasurementContainer;
                                        }

                                    }
                                }
                            }
                            // Missing components are merged in with their DataNotExist
                            // placeholders, so listeners see them beside the real values.
                            foreach (KeyValuePair<Guid, MeasurementParameterAndValueContainer> kvp in notExistingComps)
                            {
                                resultMap[kvp.Key] = kvp.Value;
                            }
                            if (resultMap.Count > 0)
                            {
                                RealtimeEventArgs args = new RealtimeEventArgs(server.GetServerCompositeKey(), resultMap, null, false);
                                _eventAggregator.GetEvent<RealtimeEventElectrical>().Publish(args);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Fetches the OVERVIEW_RT_LISTS configuration of all components from the server and stores
        /// it in result: each listed string becomes a MeasurementParameterBase, and ResetParameters
        /// replaces that component's set. Parameters that drop out of a list, or all of a
        /// component's parameters when it has no list, are announced through
        /// RTParameterRemovedEvent. Nothing changes when the server is unknown, the request fails
        /// or the first record is not an OK ObjectsResponseRecord.
        /// </summary>
        private async Task GetServerRealtimeParameters(ServerCompositeKey serverKey, ServerRTContainer result)
        {
            Server srv = _dataService.GetServer(serverKey);
            if (srv == null)
            {
                return;
            }
            else
            {
                // Only record 0 of the response is read, matching the single ObjectsRequestRecord
                // added to this request.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), srv.SessionID);
                ObjectsRequestRecord objRequest = new ObjectsRequestRecord(null, ObjectType.AllComponents, ObjectFilterType.NoFilter, null, new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OVERVIEW_RT_LISTS) });
                request.AddRecord(objRequest);
                var res = await _communicationService.RequestAsync(request, srv.URL);

                if (res.ResponseStatus == Data.Common.PQZStatus.OK)
                {
                    var resultRecord = res.Response.GetRecord(0);
                    if (resultRecord is ErrorRecord)
                    {

                    }
                    else if (resultRecord is ObjectsResponseRecord)
                    {
                        ObjectsResponseRecord resultRec = resultRecord as ObjectsResponseRecord;

                        if (resultRec != null && resultRec.Status == Data.Common.PQZStatus.OK)
                        {
                            if (result != null)
                            {
                                // ResetComponents is given every component key in the response
                                // before the per-component parameter sets are replaced.
                                result.ResetComponents(resultRec.ObjectsAndConfigurations.Keys);
                            }
                            foreach (var map in resultRec.ObjectsAndConfigurations)
                            {
                                if (map.Value.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.OVERVIEW_RT_LISTS, out var parameters))
                                {
                                    var newHashSet = new List<MeasurementParameterBase>();
                                    foreach (string param in parameters)
                                    {
                                        // Each string is parsed as a real-time parameter;
                                        // SetRTParametersAsync writes these strings with
                                        // MeasurementParameterFactory.CreateStringFromRealTimeParameter.
                                        var mp = MeasurementParameterFactory.GenerateRealtimeMesuarmentParameterWithoutSplit(param);
                                        newHashSet.Add(mp);
                                    }
                                    if (result == null)
                                    {
                                        result = new ServerRTContainer(srv.URL);
                                    }
                                    // A failure while resetting one component's parameters is
                                    // logged and the loop moves on to the next component.
                                    try
                                    {
                                        var deleteParams = result.ResetParameters(map.Key, new HashSet<MeasurementParameterBase>(newHashSet));
                                        if (deleteParams != null && deleteParams.Count() > 0)
                                        {
                                            _eventAggregator.GetEvent<RTParameterRemovedEvent>().Publish(new RTParameterRemovedArgs(map.Key, srv.GetServerCompositeKey(), deleteParams));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        UILoggerUtils.LogException(ex);
                                    }
                                }
                                else
                                {
                                    // A component that returned no list has all its parameters
                                    // removed from the container.
                                    IEnumerable<MeasurementParameterBase> deleteParams = result.DeleteAllParameters(map.Key);
                                    if (deleteParams != null && deleteParams.Count() > 0)
                                    {
                                        _eventAggregator.GetEvent<RTParameterRemovedEvent>().Publish(new RTParameterRemovedArgs(map.Key, srv.GetServerCompositeKey(), deleteParams));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the parameters the container holds for a component, or an empty list when no
        /// real-time loop is registered for the server key.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> GetListOfParametersFromComponent(ServerCompositeKey serverKey, Guid component)
        {
            Tuple<CancellationTokenSource, ServerRTContainer> tuple;
            if (_cancelationTokenSourceMap.TryGetValue(serverKey, out tuple))
            {
                return tuple.Item2.GetParametersOfComponent(component);
            }
            return new List<MeasurementParameterBase>();
        }

        public override void Init()
        {

        }

        /// <summary>
        /// Asks the base service to run the system-fault refresh operation by its ID.
        /// </summary>
        protected override void BeforeStart()
        {
            base.RunOperation(RT_REFRESH_SYSTEM_FAULTS);
        }

        /// <summary>
        /// Polls component connection states for one root server every
        /// PERIODIC_TIME_FOR_REFRESH_COMPONENT_STATUS_OP_SEC seconds until its token is cancelled.
        /// The server is looked up again on each pass, and the loop ends for good once the data
        /// service no longer knows the key; a server that is not logged in is skipped but still
        /// polled.
        /// </summary>
        private async Task RefreshConnectionStatusOfComponentAsync(ServerCompositeKey key, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                Server server = _dataService.GetServer(key);
                if (server == null)
                {
                    return;
                }
                if (server.ConnectionState == ConnectionState.LoggedIn)
                {
                    await RefreshConnectionStateOfComponentsInServer(server);
                }
                await Task.Delay(PERIODIC_TIME_FOR_REFRESH_COMPONENT_STATUS_OP_SEC * 1000);
            }
        }

        /// <summary>
        /// Requests STATUS and INVID_DEVICE_STATUS_FTS for every non-investigation component and
        /// publishes one ComponentConnectionStateChangedEvent per component, with the two values
        /// combined by StatusesUtils.SetDeviceConnectionStatus. Each pass publishes for every
        /// component that returns both values, whether or not its state changed.
        /// </summary>
        private async Task RefreshConnectionStateOfComponentsInServer(Server server)
        {
            try
            {
                Tuple<PQZStatus, FENROBEXRequest> toRes = CreateRefreshDeviceConnectionStatusRequest(server);
                // NotRelevant comes back when the server has no components other than
                // investigations, and then no request is sent.
                if (toRes.Item1 != PQZStatus.OK)
                {
                    return;
                }

                var response = await _communicationService.RequestAsync(toRes.Item2, server.RootServer.URL);
                if (response.ResponseStatus == Data.Common.PQZStatus.OK)
                {
                    var resultRecord = response.Response.GetRecord(0) as ObjectsResponseRecord;
                    if (resultRecord == null)
                        return;
                    if (resultRecord.Status != PQZStatus.OK)
                        return;
                    int records = response.Response.RecordsCount;
                    if (records == 2)
                    {
                        var second_response = response.Response.GetRecord(1);
                    }

                    foreach (var comp in resultRecord.ObjectsAndConfigurations)
                    {
                        // A component that lacks either value gets no event on this pass.
                        if (comp.Value.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STATUS, out byte stat) &&
                            comp.Value.TryGetConfigurationValue<byte>(StandardConfigurationEnum.INVID_DEVICE_STATUS_FTS, out byte device_stat))
                        {
                            byte qpdStatus = device_stat;
                            // STATUS is read as the file fetcher status and
                            // INVID_DEVICE_STATUS_FTS as the fetching data status; both arrive as
                            // bytes and are cast to their enums.
                            FileFetcherStatusEnum fileStatus = (FileFetcherStatusEnum)stat;

                            DeviceConnectionStatusEnum connetioStatus = StatusesUtils.SetDeviceConnectionStatus((FetchingDataStatusEnum)qpdStatus, fileStatus);

                            _eventAggregator.GetEvent<ComponentConnectionStateChangedEvent>().Publish(new ComponentConnectionStateChangedEventArgs(server.GetServerCompositeKey(), comp.Key, connetioStatus));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds one ObjectsRequestRecord of type ComponentStatus whose GEN_OBJECT_ID_LIST holds,
        /// as strings, the IDs of the components that are not investigations. The pair carries
        /// NotRelevant and a null request when that list is empty, otherwise OK and the request.
        /// </summary>
        private Tuple<PQZStatus, FENROBEXRequest> CreateRefreshDeviceConnectionStatusRequest(Server server)
        {
            var res = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>{StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STATUS),
                                                                                             StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.INVID_DEVICE_STATUS_FTS)};
            List<Guid> invIDs = new List<Guid>();
            foreach (Component comp in server.GetAllComponents())
            {
                if (!comp.IsInvestigation())
                {
                    invIDs.Add(comp.ID);
                }
            }
            if (invIDs.Count == 0)
            {
                return new Tuple<PQZStatus, FENROBEXRequest>(PQZStatus.NotRelevant, null);
            }
            ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
            ListValuesContainer<string> objectsIDs = new ListValuesContainer<string>();
            foreach (Guid compid in invIDs)
            {
                objectsIDs.Add(compid.ToString());
            }
            parameters.AddParamWithValue(StandardConfigurationEnum.GEN_OBJECT_ID_LIST, objectsIDs);
            var req = new ObjectsRequestRecord(null, ObjectType.ComponentStatus, ObjectFilterType.NoFilter, parameters, confList);
            res.AddRecord(req);

            return new Tuple<PQZStatus, FENROBEXRequest>(PQZStatus.OK, res);
        }

        /// <summary>
        /// Requests instant values for every component that has real-time parameters in
        /// rtServerData and publishes one RealtimeEvent for the server. Components the server no
        /// longer has, or that have no parameters, are removed from the container instead of being
        /// requested. The published map has an entry for every current component, empty where no
        /// values came back.
        /// </summary>
        private async Task RefreshRealTimeDataAsync(ServerRTContainer rtServerData)
        {
            try
            {
                Server server = _dataService.GetRootServerByURL(rtServerData.URL);
                if (server != null && server.ConnectionState == FENROBEX.Client.Infrastructers.Enums.ConnectionState.LoggedIn)
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                    request.SessionID = server.RootServer.SessionID;
                    Dictionary<Guid, IEnumerable<MeasurementParameterBase>> parametersPerComponent = rtServerData.GetParametersPerComponent();
                    // Maps each component to the index of its record in the request; the response
                    // is read back by these indices, so it depends on the response records keeping
                    // request order. Example: components A and B with parameters and C without
                    // give A→0 and B→1, and C is removed from the container.
                    Dictionary<Guid, int> recordMap = new Dictionary<Guid, int>();
                    int recordCount = 0;
                    foreach (var item in parametersPerComponent)
                    {
                        if (server.TryGetComponent(item.Key, out Component comp) && item.Value != null && item.Value.Count() > 0)
                        {
                            List<MeasurementParameterBase> list = new List<MeasurementParameterBase>(item.Value);
                            GetInstantDataRecord rqstRecord = new GetInstantDataRecord(item.Key, list);
                            recordMap[item.Key] = recordCount;
                            request.AddRecord(rqstRecord);
                            recordCount++;
                        }
                        else
                        {
                            rtServerData.RemoveComponent(item.Key);
                        }
                    }
                    if (recordCount > 0)
                    {
                        FENROBEXResultStatusPair<FENROBEXResponse> response = await _communicationService.RequestAsync(request, server.RootServer.URL);
                        if (response.ResponseStatus == Data.Common.PQZStatus.OK)
                        {

                            int nonZeroRes = 0;
                            if (rtServerData != null)
                            {


                                Dictionary<Guid, MeasurementParameterAndValueContainer> resultMap = new Dictionary<Guid, MeasurementParameterAndValueContainer>();
                                foreach (var item in recordMap)
                                {
                                    // A record at that index that is not an InstantDataRecord, or
                                    // has no container, leaves the component without values; the
                                    // fill-in loop below then gives it an empty container.
                                    InstantDataRecord res = response.Response.GetRecord(item.Value) as InstantDataRecord;
                                    if (res != null && res.MeasurementContainer != null)
                                    {
                                        IEnumerable<MeasurementParameterBase> measurements = res.MeasurementContainer.GetAllMeasurementsParameter();
                                        // A record with no measurements leaves the component out
                                        // of resultMap here, and the fill-in loop below gives it
                                        // an empty container.
                                        if (measurements.Count() == 0)
                                        {
                                            nonZeroRes++;
                                        }
                                        else
                                        {
                                            MeasurementParameterAndValueContainer container = new MeasurementParameterAndValueContainer();
                                            foreach (var measurement in measurements)
                                            {
                                                // Only values for parameters the container still
                                                // holds are copied, so a value for a parameter
                                                // removed meanwhile by SetRTParametersAsync or a
                                                // list reload is dropped.
                                                if (rtServerData.IsParameterExist(item.Key, measurement))
                                                {
                                                    container.Add(res.MeasurementContainer[measurement]);
                                                }
                                            }
                                            resultMap[item.Key] = container;
                                        }
                                    }
                                }
                                int mapCount = resultMap.Count;
                                // AlreadyUpdatedComponents is cleared and refilled with every
                                // component ID of the server, so after this pass it lists all
                                // current components, whether or not they had values.
                                rtServerData.AlreadyUpdatedComponents.Clear();
                                List<Guid> components = server.GetAllComponentsIDs().ToList();
                                foreach (Guid comp in components)
                                {
                                    if (!resultMap.ContainsKey(comp))
                                    {
                                        resultMap[comp] = new MeasurementParameterAndValueContainer();
                                    }
                                    rtServerData.AlreadyUpdatedComponents.Add(comp);
                                }

                                RealtimeEventArgs args = new RealtimeEventArgs(server.GetServerCompositeKey(), resultMap, rtServerData.AlreadyUpdatedComponents);
                                _eventAggregator.GetEvent<RealtimeEvent>().Publish(args);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Stops or starts the per-server loops as servers are removed or added.
        /// </summary>
        private void OnServerUpdates(BaseDataUpdatedEventArgs args)
        {

            // Removal cancels the real-time loop, whose entry is taken out of
            // _cancelationTokenSourceMap under _pqlock, and the connection-status loop. Cancel
            // runs outside the lock, and the loops see it at their next check of the token, so a
            // pass already under way still finishes.
            if (args is ServerRemovedEventArgs)
            {
                var removeArgs = args as ServerRemovedEventArgs;
                if (removeArgs != null)
                {
                    Tuple<CancellationTokenSource, ServerRTContainer> tuple = null;
                    lock (_pqlock)
                    {

                        if (_cancelationTokenSourceMap.TryGetValue(removeArgs.ServerKey, out tuple))
                        {
                            _cancelationTokenSourceMap.Remove(removeArgs.ServerKey);
                        }
                    }
                    if (tuple != null)
                    {
                        tuple.Item1.Cancel();
                    }

                    CancellationTokenSource cts;
                    if (_refreshServerMap.TryGetValue(args.ServerKey, out cts))
                    {
                        cts.Cancel();
                        _refreshServerMap.Remove(args.ServerKey);
                    }
                }
            }

            if (args is ServerAddedEventArgs)
            {
                var addArgs = args as ServerAddedEventArgs;
                if (addArgs != null)
                {
                    // Only servers added without a parent key start loops here, matching the
                    // constructor, which starts loops for root servers.
                    if (addArgs.ParentServerKey == null)
                    {
                        Server srv = _dataService.GetServer(addArgs.ServerKey);
                        if (srv != null)
                        {
                            ServerCompositeKey skey = srv.GetServerCompositeKey();
                            var cts = new CancellationTokenSource();
                            _refreshServerMap[skey] = cts;
                            Task.Run(async () => { await RefreshConnectionStatusOfComponentAsync(skey, cts.Token); });
                            // Starts the connection-status loop and the real-time loop for the new
                            // root server, the same two loops the constructor starts.
                            StartRefreshServerRTValues(srv);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Set the real time parameters for the given components. for every component in components set the same parameterToRequest
        /// </summary>
        /// <param name="parameterToRequest">the new parameters</param>
        /// <param name="serverKey">the server which this components are on</param>
        /// <param name="components">the component that the parameters will be set on</param>
        /// <returns></returns>
        public async Task<Data.Common.PQZStatus> SetRTParametersAsync(IEnumerable<MeasurementParameterBase> parameterToRequest,
                                                                      ServerCompositeKey serverKey,
                                                                      List<Guid> components)
        {
            // Returns Error_10 when the server or its real-time container is unknown, the response
            // status when the server rejects the request, and Error_12 when an exception is
            // thrown. The local container is updated for each component before the request is
            // sent, so a failed request still leaves the new parameter sets in place for the next
            // polling pass.
            PQZStatus res = PQZStatus.OK;
            Server server = _dataService.GetServer(serverKey);
            {
                if (server == null)
                {
                    return PQZStatus.Error_10;
                }
                Tuple<CancellationTokenSource, ServerRTContainer> tuple = null;
                if (!_cancelationTokenSourceMap.TryGetValue(serverKey, out tuple))
                {
                    return PQZStatus.Error_10;
                }
                try
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    foreach (Guid component in components)
                    {
                        // A null or empty parameter list sends an empty OVERVIEW_RT_LISTS to the
                        // server and clears the component's set locally; ResetParameters receives
                        // an empty set in both the null and the empty case.
                        if (parameterToRequest == null || parameterToRequest.Count() == 0)
                        {
                            ConfigurationParameterAndValueContainer emptyList = new ConfigurationParameterAndValueContainer();
                            emptyList.AddParamWithValue(StandardConfigurationEnum.OVERVIEW_RT_LISTS, new ListValuesContainer<string>());
                            SetInstantConfigurationRecord setReq = new SetInstantConfigurationRecord(component, emptyList);
                            request.AddRecord(setReq);

                            var res_ = tuple.Item2.ResetParameters(component, new HashSet<MeasurementParameterBase>(parameterToRequest ?? Enumerable.Empty<MeasurementParameterBase>()));
                            if (res_ != null)
                            {
                                _eventAggregator.GetEvent<RTParameterRemovedEvent>().Publish(new RTParameterRemovedArgs(component, serverKey, res_));
                            }
                        }
                        else
                        {
                            ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
                            ListValuesContainer<string> parametersList = new ListValuesContainer<string>();
                            foreach (MeasurementParameterBase param in parameterToRequest)
                            {
                                // Each parameter becomes its string form, the same form
                                // GetServerRealtimeParameters parses back when the lists are
                                // reloaded from the server.
                                string paramRepStr = MeasurementParameterFactory.CreateStringFromRealTimeParameter(param);
                                parametersList.Add(paramRepStr);
                            }
                            // The set returned by ResetParameters is published as removed whenever
                            // it is not null, before the server request is sent.
                            var res_ = tuple.Item2.ResetParameters(component, new HashSet<MeasurementParameterBase>(parameterToRequest));
                            try
                            {
                                if (res_ != null)
                                {
                                    _eventAggregator.GetEvent<RTParameterRemovedEvent>().Publish(new RTParameterRemovedArgs(component, serverKey, res_));
                                }
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }
                            parameters.AddParamWithValue(StandardConfigurationEnum.OVERVIEW_RT_LISTS, parametersList);
                            SetInstantConfigurationRecord setReq = new SetInstantConfigurationRecord(component, parameters);
                            request.AddRecord(setReq);
                        }
                    }
                    // All components go into one request to the server's URL, and a single non-OK
                    // status is returned for the whole batch.
                    var response = await _communicationService.RequestAsync(request, server.URL);
                    if (response.ResponseStatus != PQZStatus.OK)
                    {
                        res = response.ResponseStatus;
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    res = PQZStatus.Error_12;
                }
                finally
                {
                    // The server's root URL leaves _serversInPRMRefreshRequest on every path
                    // through the try block, success or failure.
                    lock (_pqlock)
                    {
                        _serversInPRMRefreshRequest.Remove(server.RootServer.URL);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Sets which parameters the electrical diagram shows, for one server at a time; a later
        /// call replaces the previous server and lists entirely. A null server leaves the current
        /// selection unchanged, and the values are fetched on the next pass of a real-time loop.
        /// </summary>
        public void UpdateRTParamsForElectricalDiagram(Server server, Dictionary<Guid, List<MeasurementParameterBase>> newParams)
        {
            if (server == null)
            {
                return;
            }
            _currentElectrical = new Tuple<ServerCompositeKey, Dictionary<Guid, List<MeasurementParameterBase>>>(server.GetServerCompositeKey(), newParams);
        }

        /// <summary>
        /// Starts a compliance refresh for every logged-in root server and clears the cached
        /// compliance statuses of the other root servers.
        /// </summary>
        private void RefreshPQHandler()
        {
            IEnumerable<Server> serverList = _dataService.GetAllRootServers();

            try
            {
                // Parallel.ForEach with an async lambda does not wait for the awaited part: each
                // body runs until its first await and the loop returns, so the outer catch only
                // sees errors raised before that point. The in-progress set is what keeps a later
                // tick from starting a second refresh for a server whose request is still awaited.
                Parallel.ForEach(serverList, async (Server server) =>
                {
                    if (server.ConnectionState == ConnectionState.LoggedIn)
                    {
                        try
                        {
                            ServerCompositeKey sk = server.GetServerCompositeKey();
                            lock (_pqDataLock)
                            {
                                // Check and add happen under one lock, so two bodies for the same
                                // key cannot both pass.
                                if (_serversInPQRefreshRequest.Contains(sk))
                                {
                                    return;
                                }
                                else
                                {
                                    _serversInPQRefreshRequest.Add(sk);
                                }
                            }
                            UILoggerUtils.Log("Start RT parameters refresh", LogLevel.Info);
                            await RefreshPQStatusOfComponents(server);
                            UILoggerUtils.Log("End RT parameters refresh", LogLevel.Info);

                            // RefreshPQStatusOfComponents catches its own exceptions, so control
                            // reaches this removal after a failed refresh too.
                            lock (_pqDataLock)
                            {
                                _serversInPQRefreshRequest.Remove(sk);
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }
                    else
                    {
                        CleanUp(server);
                    }
                });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Drops the server's cached compliance statuses and publishes the key-and-false form of
        /// PQRealtimeEventArgs, the same form sent when a compliance request fails.
        /// </summary>
        private void CleanUp(Server server)
        {
            try
            {
                lock (_pqDataLock)
                {
                    _statuses.Remove(server.GetServerCompositeKey());
                }
                _eventAggregator.GetEvent<PQRealtimeEvent>().Publish(new PQRealtimeEventArgs<ComplianceRealTimeStatus>(server.GetServerCompositeKey(), false));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Requests the compliance summary of each operational component with active standards,
        /// turns it into statuses, diffs the Failed ones against the server's cache and publishes
        /// the difference through PQRealtimeEvent. It then republishes the per-component overview
        /// through CheckComplianceStatus and, when any result arrived, the full list of results,
        /// passed or failed, through ComplianceUpdatedEvent.
        /// </summary>
        private async Task RefreshPQStatusOfComponents(Server server)
        {
            try
            {
                FENROBEXRequest request = CreatePQRequest(server);
                var response = await _communicationService.RequestAsync(request, server.RootServer.URL);

                // A failed request publishes the unavailable form but keeps the cached statuses,
                // unlike CleanUp.
                if (response.ResponseStatus != Data.Common.PQZStatus.OK)
                {
                    lock (_faultsLock)
                    {
                        _eventAggregator.GetEvent<PQRealtimeEvent>().Publish(new PQRealtimeEventArgs<ComplianceRealTimeStatus>(server.GetServerCompositeKey(), false));
                    }
                    return;
                }
                HashSet<ComplianceRealTimeStatus> statusesMap;
                lock (_pqDataLock)
                {

                    // A server's cache entry is created on its first successful response and then
                    // changed in place by ProcessStatuses.
                    if (!_statuses.TryGetValue(server.GetServerCompositeKey(), out statusesMap))
                    {
                        statusesMap = new HashSet<ComplianceRealTimeStatus>();
                        _statuses[server.GetServerCompositeKey()] = statusesMap;
                    }
                }
                List<ComplianceRealTimeStatus> arrivedStatuses = new List<ComplianceRealTimeStatus>();
                List<ComplianceRealTimeStatus> allStatuses = new List<ComplianceRealTimeStatus>();
                // Parsing runs outside the lock; only the diff against the cache is done while
                // holding _pqDataLock.
                ParseComplianceResponse(server, response, arrivedStatuses, allStatuses);
                List<ComplianceRealTimeStatus> updatedStatuses;
                List<ComplianceRealTimeStatus> newStatuses;
                List<ComplianceRealTimeStatus> deletedStatuses;
                lock (_pqDataLock)
                {
                    ProcessStatuses<ComplianceRealTimeStatus>(server, statusesMap, arrivedStatuses, out updatedStatuses,
                                                                                        out newStatuses,
                                                                                        out deletedStatuses);
                }
                List<ComplianceRealTimeStatus> filteredUpdatedStatuses = new List<ComplianceRealTimeStatus>();
                List<ComplianceRealTimeStatus> filteredNewStatuses = new List<ComplianceRealTimeStatus>();
                List<ComplianceRealTimeStatus> filteredDeletedStatuses = new List<ComplianceRealTimeStatus>();

                // Each filtered list keeps only statuses whose component the server still resolves
                // through TryGetComponent.
                FilterStatusesOnlyForComponentsWithGeoCoordinates(server, updatedStatuses, filteredUpdatedStatuses);
                FilterStatusesOnlyForComponentsWithGeoCoordinates(server, newStatuses, filteredNewStatuses);
                FilterStatusesOnlyForComponentsWithGeoCoordinates(server, deletedStatuses, filteredDeletedStatuses);



                // The test uses the unfiltered lists, so the event can carry three empty lists
                // when every status belonged to an unknown component. Because ProcessStatuses
                // reports each persisting status as updated, this publishes on every refresh while
                // any failed status exists.
                if (updatedStatuses.Count > 0 || newStatuses.Count > 0 || deletedStatuses.Count > 0)
                {
                    _eventAggregator.GetEvent<PQRealtimeEvent>().
                        Publish(new PQRealtimeEventArgs<ComplianceRealTimeStatus>(filteredUpdatedStatuses, filteredNewStatuses, filteredDeletedStatuses, server.GetServerCompositeKey()));
                }

                CheckComplianceStatus(server.GetServerCompositeKey());
                if (allStatuses != null && allStatuses.Count > 0)
                {
                    _eventAggregator.GetEvent<ComplianceUpdatedEvent>().Publish(new ComplianceUpdateEventArgs(allStatuses));
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Appends each status in updatedStatuses whose ComponentID the server resolves; an
        /// exception is logged and keeps the statuses added so far.
        /// </summary>
        private static void FilterStatusesOnlyForComponentsWithGeoCoordinates(Server server, List<ComplianceRealTimeStatus> updatedStatuses, List<ComplianceRealTimeStatus> filteredUpdatedStatuses)
        {
            try
            {
                foreach (var stat in updatedStatuses)
                {
                    if (server.TryGetComponent(stat.ComponentID, out Component comp))
                    {
                        filteredUpdatedStatuses.Add(stat);
                    }
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the overview status of every component on the server and publishes it through
        /// PQRealtimeStatusEvent. Each component starts at Ok; each cached status then sets its
        /// component to Error for Failed, Ok for Passed and Warning otherwise, so with several
        /// statuses for one component the last one iterated decides. Example: components A and B
        /// with one cached Failed status for A publish A=Error, B=Ok.
        /// </summary>
        private void CheckComplianceStatus(ServerCompositeKey sk)
        {
            try
            {
                Dictionary<Guid, OverviewStatus> complOverViewStatus = new Dictionary<Guid, OverviewStatus>();
                Server srv = _dataService.GetServer(sk);
                if (srv == null)
                {
                    return;
                }
                foreach (Guid compid in srv.GetAllComponentsIDs())
                {
                    complOverViewStatus[compid] = OverviewStatus.Ok;
                }
                HashSet<ComplianceRealTimeStatus> statusMap;
                lock (_pqDataLock)
                {
                    // A status whose component is not in the server's component list still adds an
                    // entry for that ID.
                    if (_statuses.TryGetValue(sk, out statusMap))
                    {
                        foreach (ComplianceRealTimeStatus status in statusMap)
                        {
                            if (status.Result == ComplianceResultEnum.Failed)
                            {
                                complOverViewStatus[status.ComponentID] = OverviewStatus.Error;
                            }
                            else if (status.Result == ComplianceResultEnum.Passed)
                            {
                                complOverViewStatus[status.ComponentID] = OverviewStatus.Ok;
                            }
                            else
                            {
                                complOverViewStatus[status.ComponentID] = OverviewStatus.Warning;
                            }
                        }
                    }
                }
                _eventAggregator.GetEvent<PQRealtimeStatusEvent>().Publish(new PQRealtimeStatusEventsArgs(complOverViewStatus, sk));

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        private void FireDemoEvent(Server server, HashSet<ComplianceRealTimeStatus> statusesMap)
        {
            List<ComplianceRealTimeStatus> arrivedStatuses = new List<ComplianceRealTimeStatus>();
            List<ComplianceRealTimeStatus> updatedStatuses = new List<ComplianceRealTimeStatus>();
            List<ComplianceRealTimeStatus> allStatuses = new List<ComplianceRealTimeStatus>();
            updatedStatuses.Add(new ComplianceRealTimeStatus(server.GetServerCompositeKey(), new Guid("6cf8601e-559f-4208-a105-62147b55aa67"), "EN50160", PQZDateTime.UtcNowTelroLor, ComplianceResultEnum.Failed, 1, 0));
            _eventAggregator.GetEvent<PQRealtimeEvent>().Publish(new PQRealtimeEventArgs<ComplianceRealTimeStatus>(arrivedStatuses, updatedStatuses, allStatuses, server.GetServerCompositeKey()));

        }

        /// <summary>
        /// Diffs the arrived statuses against the cached set by T's equality, then replaces the
        /// cache with the arrived list. Updated holds arrived items also in the cache, deleted
        /// holds cached items not among them, new holds arrived items not in the cache. Example:
        /// cache {A, B} and arrived {B, C} give updated {B}, deleted {A}, new {C}, and the cache
        /// becomes {B, C}. An empty arrived list deletes everything cached.
        /// </summary>
        private static void ProcessStatuses<T>(Server server, HashSet<T> statusesMap, List<T> arrivedStatuses, out List<T> updatedStatuses, out List<T> newStatuses, out List<T> deletedStatuses)
        {
            updatedStatuses = new List<T>();
            newStatuses = new List<T>();
            deletedStatuses = new List<T>();

            // Intersect yields the arrived instances, not the cached ones, so updated entries
            // carry the latest values of matching statuses.
            IEnumerable<T> matchingValues = arrivedStatuses.Intersect(statusesMap);
            if (matchingValues != null && matchingValues.Count() > 0)
            {
                updatedStatuses.AddRange(matchingValues);
            }
            // Except is deferred; Count() and AddRange enumerate it here, before Clear below
            // empties the cache it reads from.
            IEnumerable<T> toDelete = statusesMap.Except(updatedStatuses);
            if (toDelete != null && toDelete.Count() > 0)
            {
                deletedStatuses.AddRange(toDelete);
            }
            IEnumerable<T> toAdd = arrivedStatuses.Except(statusesMap);
            if (toAdd != null && toAdd.Count() > 0)
            {
                newStatuses.AddRange(toAdd);
            }
            statusesMap.Clear();
            foreach (T stat in arrivedStatuses)
            {
                statusesMap.Add(stat);
            }
        }

        /// <summary>
        /// Turns each InstantConfigurationRecord's COMPLIANCE_SUMMARY_LIST into
        /// ComplianceRealTimeStatus objects for components the server knows. Only summaries whose
        /// standard name is in the component's COMPLIANCE_ACTIVE_STANDARDS are kept; all of them go
        /// to allStatuses and only Failed ones to arrivedStatuses, the list that is cached and
        /// diffed.
        /// </summary>
        private static void ParseComplianceResponse(Server server, FENROBEXResultStatusPair<FENROBEXResponse> response,
                                                    List<ComplianceRealTimeStatus> arrivedStatuses,
                                                    List<ComplianceRealTimeStatus> allStatuses)
        {
            foreach (FENROBEXRecordBase rec in response.Response.GetRecords())
            {
                if (rec is InstantConfigurationRecord)
                {
                    InstantConfigurationRecord confRec = rec as InstantConfigurationRecord;
                    if (confRec.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.COMPLIANCE_SUMMARY_LIST, out var compliancedict))
                    {
                        if (server.TryGetComponent(confRec.ObjectID.Value, out var comp))
                        {
                            HashSet<string> activeStandards = new HashSet<string>(comp.GetParameterAndValueContainer().GetConfigurationValue< ListValuesContainer<string>>(StandardConfigurationEnum.COMPLIANCE_ACTIVE_STANDARDS));

                            try
                            {
                                if (compliancedict != null)
                                {
                                    foreach (var item in compliancedict)
                                    {
                                        // Each entry is parsed into a summary giving the standard
                                        // name, start and end time, result, feeder and network.
                                        ComplianceSummary cmpl = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult((string)item);
                                        if (activeStandards.Contains(cmpl.ComplianceName))
                                        {
                                            ComplianceRealTimeStatus stat = new ComplianceRealTimeStatus(server.GetServerCompositeKey(), confRec.ObjectID.Value, cmpl.ComplianceName, cmpl.StartComplianceTime, cmpl.Result, cmpl.Feeder, cmpl.Network)
                                            {
                                                UTCEndDateTime = cmpl.EndComplianceTime
                                            };
                                            // The component was resolved above, so the display
                                            // name is its virtual name; the ID string is used only
                                            // if this second lookup fails.
                                            if (server.TryGetComponent(confRec.ObjectID.Value, out comp))
                                            {
                                                stat.DisplayName = comp.GetVirtualName();
                                            }
                                            else
                                            {
                                                stat.DisplayName = confRec.ObjectID.Value.ToString();
                                            }
                                            if (cmpl.Result == ComplianceResultEnum.Failed)
                                            {
                                                arrivedStatuses.Add(stat);
                                            }
                                            allStatuses.Add(stat);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Adds one record per component whose DataBaseStatus has the value Operational and whose
        /// COMPLIANCE_ACTIVE_STANDARDS list is not empty; other components are left out. With no
        /// such component the request has no records.
        /// </summary>
        private static FENROBEXRequest CreatePQRequest(Server server)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
            foreach(var kvp in server.GetAllComponents())
            {
                if(kvp.DataBaseStatus != null && kvp.DataBaseStatus.HasValue)
                {
                    if(kvp.DataBaseStatus.Value == DataBaseStatus.Operational)
                    {
                        var activestandards = kvp.GetParameterAndValueContainer().GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.COMPLIANCE_ACTIVE_STANDARDS);
                        if(activestandards != null && activestandards.Count > 0)
                        {
                            CreateRequestRecordForComponent(request, kvp);
                        }
                    }
                }
            }
            return request;
            
        }

        /// <summary>
        /// Asks for the single COMPLIANCE_SUMMARY_LIST configuration value of one component.
        /// </summary>
        private static void CreateRequestRecordForComponent(FENROBEXRequest rqst, Component component)
        {
            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>();
            confList.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPLIANCE_SUMMARY_LIST));
            GetInstantConfigurationRecord req = new GetInstantConfigurationRecord(component.ID, confList);
            rqst.AddRecord(req);
        }

        private string CreateComplianceStatusCode(ComplianceRealTimeStatus status)
        {
            return status.ServerKey + DELEMETER + status.ComponentID + DELEMETER + status.ComplianceCode + DELEMETER + status.Feeder + DELEMETER + status.Network;
        }

        private string CreateComplianceStatusCode(ServerCompositeKey serverKey, Guid componentID, string complianceCode, uint feeder, uint network)
        {
            return serverKey + DELEMETER + componentID + DELEMETER + complianceCode + DELEMETER + feeder + DELEMETER + network;
        }

        /// <summary>
        /// Refreshes fault events of every root server on the fault period, skipping all servers
        /// while InvokeRefreshEvents runs and any server whose previous refresh is still in
        /// progress. A server that is not logged in has its cached faults removed.
        /// </summary>
        private void RefreshFaultHandler()
        {
            try
            {
                IEnumerable<Server> serverList = _dataService.GetAllRootServers();
                Parallel.ForEach(serverList, async (Server server) =>
                {
                    ServerCompositeKey serverKey = server.GetServerCompositeKey();
                    lock (_faultsLock)
                    {
                        if (_inEventInvoke)
                        {
                            return;
                        }
                        if (serversInFaultRecorderRefreshRequest.Contains(serverKey))
                        {
                            return;
                        }
                        else
                        {
                            serversInFaultRecorderRefreshRequest.Add(serverKey);
                        }
                    }

                    if (server.ConnectionState == ConnectionState.LoggedIn)
                    {
                        // The flag is checked again after the key was added, since
                        // InvokeRefreshEvents may have started in between; the key is released
                        // before returning.
                        if (_inEventInvoke)
                        {
                            lock (_faultsLock)
                            {

                                serversInFaultRecorderRefreshRequest.Remove(serverKey);
                            }
                            return;
                        }
                        await RefreshEventsOfComponents(server);
                    }
                    else
                    {
                        CleanUpEvents(server);
                    }
                    // Releases the key after the refresh or clean-up; inside the async lambda this
                    // runs once the awaited request completes.
                    lock (_faultsLock)
                    {

                        serversInFaultRecorderRefreshRequest.Remove(serverKey);
                    }

                });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Refreshes fault events of all root servers one after another and completes when all are
        /// done, holding off the periodic fault refresh through _inEventInvoke meanwhile. The
        /// finally block clears the flag even if a refresh throws, so the periodic refresh resumes.
        /// Unlike the periodic handler, it does not check the login state.
        /// </summary>
        public async Task InvokeRefreshEvents()
        {
            lock (_faultsLock)
            {
                _inEventInvoke = true;
            }
            try
            {
                foreach (Server server in _dataService.GetAllRootServers())
                {
                    await RefreshEventsOfComponents(server);
                }
            }
            finally
            {
                lock (_faultsLock)
                {
                    _inEventInvoke = false;
                }
            }

        }

        /// <summary>
        /// Requests the selected fault event classes of every component within the configured time
        /// window, diffs the resulting FaultStatus list against the server's cache and publishes
        /// the difference through FaultsRealTimeEvent. Nothing is requested while no event class is
        /// selected.
        /// </summary>
        private async Task RefreshEventsOfComponents(Server server)
        {
            if (!_faultSettings.HasEventsToRequesr())
            {
                return;
            }
            FENROBEXRequest request = CreateEventRequest(server);
            if (request == null || request.RecordsCount == 0)
            {
                return;
            }
            try
            {
                var response = await _communicationService.RequestAsync(request, server.RootServer.URL);
                HashSet<FaultStatus> statusesMap;
                lock (_faultsLock)
                {
                    // The cache entry is created before the response status is checked, so a
                    // server whose first request fails still gets an empty entry.
                    if (!_faultsMap.TryGetValue(server.GetServerCompositeKey(), out statusesMap))
                    {
                        statusesMap = new HashSet<FaultStatus>();
                        _faultsMap[server.GetServerCompositeKey()] = statusesMap;
                    }
                }
                if (response.ResponseStatus != Data.Common.PQZStatus.OK)
                {
                    lock (_faultsLock)
                    {
                        _eventAggregator.GetEvent<FaultsRealTimeEvent>().Publish(new PQRealtimeEventArgs<FaultStatus>(server.GetServerCompositeKey(), false));
                    }

                    return;
                }
                List<FaultStatus> arrivedStatuses = new List<FaultStatus>();

                ParseFaultResponse(server, response.Response, ref arrivedStatuses);

                // Only EventsRecord entries contribute statuses; a response without them reports
                // every cached fault as deleted.
                ProcessStatuses<FaultStatus>(server, statusesMap, arrivedStatuses, out List<FaultStatus> updatedStatuses,
                                                                                out List<FaultStatus> newStatuses,
                                                                                out List<FaultStatus> deletedStatuses);

                // The per-component compliance overview is republished after each fault refresh as
                // well.
                CheckComplianceStatus(server.GetServerCompositeKey());
                if (updatedStatuses.Count > 0 || newStatuses.Count > 0 || deletedStatuses.Count > 0)
                {
                    lock (_faultsLock)
                    {

                        _eventAggregator.GetEvent<FaultsRealTimeEvent>().
                        Publish(new PQRealtimeEventArgs<FaultStatus>(updatedStatuses, newStatuses, deletedStatuses, server.GetServerCompositeKey()));
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        [Conditional("DEBUG")]
        private void SmokeTestFaults(Server server, List<FaultStatus> newStatuses)
        {
            if (newStatuses.Count == 0)
            {
                foreach (Component comp in server.GetAllComponents())
                {
                    if (comp != null)
                    {
                        newStatuses.Add(new FaultStatus(server.GetServerCompositeKey(), comp.ID, comp.GetVirtualName(), EventClass.Fault, 30000,
                            PQZDateTime.UtcNowTelroLor, PQZDateTime.UtcNowTelroLor.Add(PQZTimeSpan.FromMinutes(1)), new List<uint> { 1 }, new List<uint> { 1 },
                            new PQEvent(comp.ID, EventClass.Fault, PQZDateTime.UtcNowTelroLor, PQZDateTime.UtcNowTelroLor.Add(PQZTimeSpan.FromMinutes(1)), PQZTimeSpan.FromMinutes(1), 1,
                               new EventPhases((byte)2), 100.0f, 1, 123, 30.0f, new List<int> { 1 }, new List<uint> { 1 }, new List<uint> { 1 }, "", GeneratedByEnum.ControlSignaling.ToString(),
                               "", "", EventStatusEnum.DisturbanceInitiated, null, float.NaN)));
                    }
                }
            }
        }

        /// <summary>
        /// Creates one FaultStatus per event in each EventsRecord, naming the component by its
        /// virtual name or, when the server no longer has it, by its ID string. The list passed by
        /// ref is only appended to.
        /// </summary>
        private void ParseFaultResponse(Server server, FENROBEXResponse fenroBexResponse, ref List<FaultStatus> arrivedStatuses)
        {
            foreach (FENROBEXRecordBase rec in fenroBexResponse.GetRecords())
            {
                if (rec is EventsRecord)
                {
                    EventsRecord evRec = rec as EventsRecord;
                    foreach (PQEvent ev in evRec.GetEventsContainer())
                    {
                        string compName;
                        if (server.TryGetComponent(evRec.ObjectID.Value, out Component comp))
                        {
                            compName = comp.GetVirtualName();
                        }
                        else
                        {
                            compName = evRec.ObjectID.Value.ToString();
                        }
                        // SystemIndex, StartTime and EndTime are read through the event's
                        // EventBase cast.
                        FaultStatus stat = new FaultStatus(server.GetServerCompositeKey(), evRec.ObjectID.Value, compName, ev.Class, (ev as EventBase).SystemIndex, (ev as EventBase).StartTime, (ev as EventBase).EndTime, ev.Networks, ev.Feeders, ev);
                        arrivedStatuses.Add(stat);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one GetEventsRecord per component, filtered to the selected event classes and
        /// limited per class by SetMaxNumberOfPerType. Returns null when the server has no
        /// components.
        /// </summary>
        private FENROBEXRequest CreateEventRequest(Server server)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
            IEnumerable<Component> components = server.GetAllComponents();
            if (components == null || components.Count() == 0)
            {
                return null;
            }
            foreach (var component in components)
            {
                FiltersGroupContainer filters = new FiltersGroupContainer();
                FiltersGroup filterGroup = new FiltersGroup();
                ClassFilter classFilter = new ClassFilter();
                foreach (var item in _faultSettings.EventsToRequest)
                {
                    classFilter.AddSingleValue((EventClass)item);
                }
                filterGroup.AddFilter(classFilter);
                filters.AddFilterGroup(filterGroup);
                // The window ends at the current local time converted to UTC with the configured
                // offset and starts SetStartTime earlier; both are recomputed for each component.
                PQZDateTime endTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(PQZDateTime.NowTelroLor);
                PQZDateTime startTime = SetStartTime(endTime);
                GetEventsRecord rec = new GetEventsRecord(component.ID, startTime.TicksTelroLor, endTime.TicksTelroLor, EventRequestTypeEnum.OnlyEvents, SetMaxNumberOfPerType(), LimitTypeEnum.PerClass, SegmentationTypeEnum.Event, filters);
                request.AddRecord(rec);
            }
            return request;

        }

        /// <summary>
        /// Maps the tracking period to the per-class event limit: 10 for LastHour, 25 for LastDay,
        /// 50 for LastWeek and 100 for LastMonth. Any other value throws NotSupportedException,
        /// which also stops request building in CreateEventRequest and CreateSystemStatusesRequest.
        /// </summary>
        private uint SetMaxNumberOfPerType()
        {
            switch (_faultSettings.TimePeriod)
            {
                case FaultLocationTimePeriod.LastHour:
                    return 10;
                case FaultLocationTimePeriod.LastDay:
                    return 25;
                case FaultLocationTimePeriod.LastWeek:
                    return 50;
                case FaultLocationTimePeriod.LastMonth:
                    return 100;
                default:
                    throw new NotSupportedException(_faultSettings.TimePeriod.ToString());
            }
        }

        /// <summary>
        /// Subtracts the tracking period from endTime: 1 hour, 24 hours, 144 hours (24 * 6) for
        /// LastWeek, or 30 days. Example: LastDay with an end time T gives T minus 24 hours. Any
        /// other period throws NotSupportedException.
        /// </summary>
        private PQZDateTime SetStartTime(PQZDateTime endTime)
        {
            switch (_faultSettings.TimePeriod)
            {
                case FaultLocationTimePeriod.LastHour:
                    return endTime - PQZTimeSpan.FromHours(1);
                case FaultLocationTimePeriod.LastDay:
                    return endTime - PQZTimeSpan.FromHours(24);
                case FaultLocationTimePeriod.LastWeek:
                    return endTime - PQZTimeSpan.FromHours(24 * 6);
                case FaultLocationTimePeriod.LastMonth:
                    return endTime - PQZTimeSpan.FromDays(30);
                default:
                    throw new NotSupportedException(_faultSettings.TimePeriod.ToString());
            }
        }

        /// <summary>
        /// Removes the stored faults under the fault lock, then tells listeners that the server's
        /// faults are unavailable.
        /// </summary>
        private void CleanUpEvents(Server server)
        {
            lock (_faultsLock)
            {
                _faultsMap.Remove(server.GetServerCompositeKey());
            }
            _eventAggregator.GetEvent<FaultsRealTimeEvent>().Publish(new PQRealtimeEventArgs<FaultStatus>(server.GetServerCompositeKey(),false));
        }

        /// <summary>
        /// Adds or removes one event class in the fault settings, stored as its ushort value; the
        /// next fault refresh uses the new selection.
        /// </summary>
        public void SetEvent(EventClass eventClass, bool isSelected)
        {
            if (isSelected)
            {
                _faultSettings.AddEvent((ushort)eventClass);
            }
            else
            {
                _faultSettings.RemoveEvent((ushort)eventClass);
            }
        }

        public void SetTimeInterval(FaultLocationTimePeriod value)
        {
            _faultSettings.TimePeriod = value;
        }

        /// <summary>
        /// Returns a new set built from the stored ushort values, so changing it does not change
        /// the settings.
        /// </summary>
        public HashSet<FENROBEX.Data.Events.Enums.EventClass> GetSelectedEvents()
        {
            HashSet<FENROBEX.Data.Events.Enums.EventClass> res = new HashSet<FENROBEX.Data.Events.Enums.EventClass>();
            foreach(ushort item in _faultSettings.EventsToRequest)
            {
                res.Add((FENROBEX.Data.Events.Enums.EventClass)item);
            }
            return res;
        }

        public FaultLocationTimePeriod GetFaultsTrackingTimePeriod()
        {
            return _faultSettings.TimePeriod;
        }

        /// <summary>
        /// Runs on the fault period: refreshes system fault statuses for logged-in root servers and
        /// clears them for the others, skipping a server whose previous run is still in progress.
        /// Unlike RefreshFaultHandler, it is not held off by _inEventInvoke.
        /// </summary>
        private void RefreshSystemFaultsStatusesHandler()
        {
            try
            {
                IEnumerable<Server> serverList = _dataService.GetAllRootServers();
                Parallel.ForEach(serverList, async (Server server) =>
                {
                    ServerCompositeKey serverKey = server.GetServerCompositeKey();

                    lock (_systemEventsLock)
                    {
                        if (serversInSystemFaultsRefreshRequest.Contains(serverKey))
                        {
                            return;
                        }
                        else
                        {
                            serversInSystemFaultsRefreshRequest.Add(serverKey);
                        }
                    }


                    if (server.ConnectionState == ConnectionState.LoggedIn)
                    {
                        await RefreshsSystemFaultsStatuseOfComponents(server);
                    }
                    else
                    {
                        CleanUpSystemErrorEvents(server);
                    }

                    lock (_systemEventsLock)
                    {

                        serversInSystemFaultsRefreshRequest.Remove(serverKey);
                    }

                });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Drops the server's cached system fault statuses and publishes the key-and-false form of
        /// the event.
        /// </summary>
        private void CleanUpSystemErrorEvents(Server server)
        {
            lock (_systemEventsLock)
            {
                _currentStatuses.Remove(server.GetServerCompositeKey());
            }
            _eventAggregator.GetEvent<SystemFaultRealTimeEvent>().Publish(new PQRealtimeEventArgs<SystemFaultStatus>(server.GetServerCompositeKey(), false));
        }

        /// <summary>
        /// Sends the status-and-events request from CreateSystemStatusesRequest, turns the response
        /// into SystemFaultStatus objects, diffs them against the server's cache and publishes
        /// changes through SystemFaultRealTimeEvent. A failed request publishes the unavailable
        /// form and leaves the cache as it was.
        /// </summary>
        private async Task RefreshsSystemFaultsStatuseOfComponents(Server server)
        {
            FENROBEXRequest request = CreateSystemStatusesRequest(server);
            if (request == null || request.RecordsCount <= 0)
            {
                return;
            }
            try
            {
                var response = await _communicationService.RequestAsync(request, server.RootServer.URL);
                HashSet<SystemFaultStatus> statusesMap;
                lock (_systemEventsLock)
                {
                    if (!_currentStatuses.TryGetValue(server.GetServerCompositeKey(), out statusesMap))
                    {
                        statusesMap = new HashSet<SystemFaultStatus>();
                        _currentStatuses[server.GetServerCompositeKey()] = statusesMap;
                    }
                }
                if (response.ResponseStatus != Data.Common.PQZStatus.OK)
                {
                    lock (_systemEventsLock)
                    {
                        _eventAggregator.GetEvent<SystemFaultRealTimeEvent>().Publish(new PQRealtimeEventArgs<SystemFaultStatus>(server.GetServerCompositeKey(), false));
                    }

                    return;
                }
                List<SystemFaultStatus> arrivedStatuses = new List<SystemFaultStatus>();

                ParseSystemErrorResponse(server, response.Response, ref arrivedStatuses);

                ProcessStatuses<SystemFaultStatus>(server, statusesMap, arrivedStatuses, out List<SystemFaultStatus> updatedStatuses,
                                                                                out List<SystemFaultStatus> newStatuses,
                                                                                out List<SystemFaultStatus> deletedStatuses);


                if (updatedStatuses.Count > 0 || newStatuses.Count > 0 || deletedStatuses.Count > 0)
                {
                    lock (_systemEventsLock)
                    {
                        _eventAggregator.GetEvent<SystemFaultRealTimeEvent>().
                        Publish(new PQRealtimeEventArgs<SystemFaultStatus>(updatedStatuses, newStatuses, deletedStatuses, server.GetServerCompositeKey()));
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Turns each record of a known component into system fault statuses: up to three from an
        /// InstantConfigurationRecord and one per event from an EventsRecord. Records for
        /// components the server no longer has are skipped, and an exception ends parsing with the
        /// statuses collected so far.
        /// </summary>
        private void ParseSystemErrorResponse(Server server, FENROBEXResponse fenroBexResponse, ref List<SystemFaultStatus> arrivedStatuses)
        {
            try
            {
                foreach (FENROBEXRecordBase rec in fenroBexResponse.GetRecords())
                {
                    if (server.TryGetComponent(rec.ObjectID.Value, out var comp))
                    {
                        if (rec is InstantConfigurationRecord)
                        {
                            InstantConfigurationRecord instRec = rec as InstantConfigurationRecord;
                            // On an FTP connection error the last FTP status is fetched with a
                            // second, synchronous request and mapped to a fault type;
                            // FTPStatusUnknown stays when that request fails or returns no value.
                            // This request is made once for each component in that state.
                            if (instRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STATUS, out byte stat) && stat == (byte)FileFetcherStatusEnum.FTP_Connection_Error)
                            {
                                SystemFaultStatusType status = SystemFaultStatusType.FTPStatusUnknown;
                                try
                                {
                                    FENROBEXRequest tempreq = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
                                    GetInstantConfigurationRecord getrec = new GetInstantConfigurationRecord(rec.ObjectID, new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.INVID_LAST_FTP_STATUS) });
                                    tempreq.AddRecord(getrec);
                                    var res = _communicationService.Request(tempreq, server.RootServer.URL);
                                    if (res.ResponseStatus == Data.Common.PQZStatus.OK)
                                    {
                                        InstantConfigurationRecord ftpStat = res.Response.GetRecord(0) as InstantConfigurationRecord;
                                        if (ftpStat != null)
                                        {
                                            if (ftpStat.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.INVID_LAST_FTP_STATUS, out byte errEnum))
                                            {
                                                FTPErrorEnum err = (FTPErrorEnum)errEnum;
                                                status = ConvertFtpStatusToSystemFaultStatus(err);

                                            }
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    UILoggerUtils.LogException(ex);
                                }
                                SystemFaultStatus errorStatus = new SystemFaultStatus(server.GetServerCompositeKey(), rec.ObjectID.Value, status, PQZDateTime.UtcNowTelroLor);
                                errorStatus.DisplayName = comp.GetVirtualName();
                                arrivedStatuses.Add(errorStatus);
                            }
                            // The INVID_SYNC_TYPE and INVID_DEVICE_STATUS_FTS checks are
                            // independent of the STATUS check, so one record can add two or three
                            // statuses.
                            if (instRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.INVID_SYNC_TYPE, out byte synctype) && synctype == 1)
                            {
                                SystemFaultStatus errorStatus = new SystemFaultStatus(server.GetServerCompositeKey(), rec.ObjectID.Value, SystemFaultStatusType.WrogineMasterMakerIP, PQZDateTime.UtcNowTelroLor);
                                errorStatus.DisplayName = comp.GetVirtualName();
                                arrivedStatuses.Add(errorStatus);
                            }
                            if (instRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.INVID_DEVICE_STATUS_FTS, out byte freq) && freq == 2)
                            {
                                SystemFaultStatus errorStatus = new SystemFaultStatus(server.GetServerCompositeKey(), rec.ObjectID.Value, SystemFaultStatusType.FrameLoss, PQZDateTime.UtcNowTelroLor);
                                errorStatus.DisplayName = comp.GetVirtualName();
                                arrivedStatuses.Add(errorStatus);
                            }
                        }
                        else if (rec is EventsRecord)
                        {
                            foreach (EventBase ev in (rec as EventsRecord).GetEventsContainer())
                            {
                                // Event statuses carry the event's start time, while statuses from
                                // configuration values carry the current time.
                                SystemFaultStatus errorStatus = new SystemFaultStatus(server.GetServerCompositeKey(), rec.ObjectID.Value, ConvertEventToSystemFaultType(ev), ev.StartTime);
                                errorStatus.DisplayName = comp.GetVirtualName();
                                arrivedStatuses.Add(errorStatus);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Maps the last FTP error to the fault type reported for the component; Unknown and any
        /// value not listed map to FTPconnectionError.
        /// </summary>
        private SystemFaultStatusType ConvertFtpStatusToSystemFaultStatus(FTPErrorEnum errEnum)
        {
            switch (errEnum)
            {
                case FTPErrorEnum.None:
                    return SystemFaultStatusType.D30IncompleteDatRecord;
                case FTPErrorEnum.INVALID_PATH:
                    return SystemFaultStatusType.DiskFull;
                case FTPErrorEnum.InvalidDeviceType:
                    return SystemFaultStatusType.LowVnominal;
                case FTPErrorEnum.DeviceError:
                    return SystemFaultStatusType.FTPconnectionError;
                case FTPErrorEnum.FirmwareDataOutOfDate:
                    return SystemFaultStatusType.FirmwareNotValid;
                case FTPErrorEnum.FirmwareMajorVerDifferent:
                    return SystemFaultStatusType.OldMCUSoftwareVersion;
                case FTPErrorEnum.FirmwarMinorVerDifferent:
                    return SystemFaultStatusType.OldFPGASoftwareVersion;
                case FTPErrorEnum.FirmwareParseFailed:
                    return SystemFaultStatusType.ScriptNotValid;
                case FTPErrorEnum.SPEC_File_Error:
                    return SystemFaultStatusType.SPECFileError;
                case FTPErrorEnum.Unknown:
                default:
                    return SystemFaultStatusType.FTPconnectionError;
            }
        }

        


        /// <summary>
        /// Maps the event class to a fault type; the events request filters on BufferError only,
        /// which maps to NoTimeSynchronization, and classes not listed map to FileSystemError.
        /// </summary>
        private SystemFaultStatusType ConvertEventToSystemFaultType(EventBase item)
        {
            switch(item.Class)
            {
                case EventClass.ManualTriggering:
                    return SystemFaultStatusType.FTPconnectionError;
                case EventClass.BufferError:
                    return SystemFaultStatusType.NoTimeSynchronization;
                case EventClass.FrequnceAgentStarted:
                    return SystemFaultStatusType.D30InvalidObservationStart;
                default:
                    return SystemFaultStatusType.FileSystemError;
            }
        }

        /// <summary>
        /// Adds two records per component: one for STATUS, INVID_SYNC_TYPE and
        /// INVID_DEVICE_STATUS_FTS, and one for BufferError events of the last day, capped per
        /// class by the fault tracking period. Returns null when the server has no components.
        /// </summary>
        private FENROBEXRequest CreateSystemStatusesRequest(Server server)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
            IEnumerable<Component> components = server.GetAllComponents();
            if (components == null || components.Count() == 0)
            {
                return null;
            }
            foreach (var component in components)
            {
                GetInstantConfigurationRecord configRecord = new GetInstantConfigurationRecord(component.ID, new List<ConfigurationParameterBase> {
                                                                                                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STATUS),
                                                                                                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.INVID_SYNC_TYPE),
                                                                                                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.INVID_DEVICE_STATUS_FTS)});
                request.AddRecord(configRecord);

                FiltersGroupContainer filters = new FiltersGroupContainer();
                FiltersGroup filterGroup = new FiltersGroup();
                ClassFilter classFilter = new ClassFilter();
                // The window ends at the current time from PQZDateTime as returned, without the
                // UtcOffset conversion CreateEventRequest applies, and starts one day earlier.
                PQZDateTime endTime = PQZDateTime.NowTelroLor;
                PQZDateTime startTime = endTime - PQZTimeSpan.FromDays(1);
                classFilter.AddSingleValue(EventClass.BufferError);
                filterGroup.AddFilter(classFilter);
                filters.AddFilterGroup(filterGroup);

                GetEventsRecord evRec = new GetEventsRecord(component.ID, startTime.TicksTelroLor, endTime.TicksTelroLor, EventRequestTypeEnum.OnlyEvents, SetMaxNumberOfPerType(), LimitTypeEnum.PerClass, SegmentationTypeEnum.Event, filters);

                request.AddRecord(evRec);
            }
            return request;

        }

        /// <summary>
        /// Routes the interface's Start to the base service's Start.
        /// </summary>
        void IRealTimeDataService.Start()
        {
            base.Start();
        }
    }
}
