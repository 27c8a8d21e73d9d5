using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.VisualBasic.Devices;
using FENROBEX.AddOn.TaskUI.HostView;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.Delegates;
using FENROBEX.Client.Schedule.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.PQZxml;
using FENROBEX.Service;
using FENROBEX.Translator;
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.ScheduleModule.Services
{
    /// <summary>
    /// Exported to the composition container as ITaskService with the Shared policy, so every
    /// importer receives the same instance and therefore the same cached data source, add-in map
    /// and refresh loop.
    /// </summary>
    [Export(typeof(ITaskService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TaskService : FENROBEXService, ITaskService
    {
        #region Constants
        /// <summary>
        /// Last segment of the base folder under the user's roaming application data; the
        /// constructor joins it to that folder to form _baseFolderName, the root of every default
        /// add-in path below.
        /// </summary>
        const String BASE_DATA_DIRECTORY_SUFFIX = "FENROBEX";
        /// <summary>
        /// Client-side add-in folder under the base folder; it holds the local pipeline copy and
        /// the Tasks folder unless CustomAddonPath overrides both.
        /// </summary>
        const String CLIENT_ADDONS_FOLDER = "Client_AddOnsUI";
        /// <summary>
        /// Server-side add-in folder under the base folder; InitUIPipeline copies its Pipeline
        /// subfolder to the client side, and CopyAddonsFromLocalServer reads task folders from its
        /// Tasks subfolder.
        /// </summary>
        const String SERVER_ADDONS_FOLDER = "AddOnsUI";
        /// <summary>
        /// Subfolder name used under both add-in roots for the per-task wizard folders.
        /// </summary>
        const String TASKS_FOLDER = "Tasks";
        /// <summary>
        /// Subfolder name of the add-in pipeline that AddInStore.Update and AddInStore.FindAddIns
        /// work on.
        /// </summary>
        const String PIPELINE_FOLDER = "Pipeline";
        const String CLIENT_FOLDER = "Client";
        /// <summary>
        /// One mebibyte, 1024 * 1024 = 1,048,576 bytes; here it serves as the unit for the wizard
        /// download chunk size.
        /// </summary>
        const int ATTACHMENT_DOWNLOAD_CHANK_SIZE = 1024 * 1024; // 1MB
        /// <summary>
        /// Bytes requested per GetReportUI call in UploadAddonFromServer: 5 * 1,048,576 =
        /// 5,242,880. A returned chunk shorter than this ends the download loop, so the value sent
        /// as CHUNK_SIZE and the value compared against must stay the same constant.
        /// </summary>
        const int UI_INSTALLATION_DOWNLOAD_CHANK_SIZE = 5 * ATTACHMENT_DOWNLOAD_CHANK_SIZE;
        const int NUMBER_OF_SECONDS_TO_REFRESH_UI = 2;
        #endregion

        #region Fields

        readonly object _lock = new object();

        /// <summary>
        /// Used to subscribe to server-removal and application-exit events and to publish task
        /// updates and wizard progress messages.
        /// </summary>
        readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Carries every server request; the awaitable RequestAsync, the callback overload of
        /// RequestAsync and the blocking Request are all used in this class.
        /// </summary>
        readonly ICommunicationService _communicationService;
        readonly ILoggerFacade _logger;
        /// <summary>
        /// Source of Server objects by key; most public methods look the server up on each call and
        /// turn a null result into an error status or callback.
        /// </summary>
        readonly IDataService _dataService;
        /// <summary>
        /// Set once in the constructor and never changed afterwards; every default add-in path is
        /// built from it.
        /// </summary>
        String _baseFolderName;
        /// <summary>
        /// Activated task wizard views keyed by task code and version. Written by the background
        /// scan in Init, by InitAddonsAfterDownload and by GetTaskUIAsync, and read through
        /// TryGetHostUI; both scans skip keys already present.
        /// </summary>
        Dictionary<TaskUICompositeKey, TaskUIFactory_HostView> _taskUIConfigurationMap;
        /// <summary>
        /// Server the UI last asked about; the refresh loop only works when it is set and equals
        /// the server key of _currentDS.
        /// </summary>
        ServerCompositeKey? _currentServer;
        /// <summary>
        /// Cache of tasks and logged runs for a single server and time range. Fetch methods replace
        /// it when the requested server differs, OnServerUpdates nulls it when that server is
        /// removed, and readers take a local copy so a later replacement does not change the
        /// instance they are working with.
        /// </summary>
        TaskDataSource _currentDS;
        /// <summary>
        /// Compliance code per task ID for ReportGeneric tasks. Filled from GetWorkOrderCompliances
        /// responses, copied onto TaskListData.ComplianceCode, and reset by the awaitable
        /// GetTasksOfCurrentServer when the server changes so codes from one server are not applied
        /// to another.
        /// </summary>
        Dictionary<Guid, string> _idCompliancnceMap;
        /// <summary>
        /// Add-in tokens consulted by GetTaskUIAsync before any download; a hit activates the view
        /// from the token without touching the network.
        /// </summary>
        Dictionary<TaskUICompositeKey, AddInToken> _firstLoadedTokens;
        /// <summary>
        /// True while the background scan in Init runs; GetTaskUIAsync then answers
        /// TaskResolveRequestToBusy instead of starting its own download or scan in parallel.
        /// </summary>
        bool _isInTasksInitialization;
        /// <summary>
        /// Set by the ApplicationExitEvent handler; the refresh loop ends at its next check.
        /// </summary>
        bool _stop;
        /// <summary>
        /// Cleared by foreground fetches for their duration and restored in their finally blocks.
        /// The refresh loop checks it before sending, after the response arrives and again after
        /// parsing, and skips the round whenever it is false so it does not write into the data
        /// source a foreground call is filling.
        /// </summary>
        bool _canProvideRefresh = true;
        #endregion

        /// <summary>
        /// Subscribes to events before touching the file system, so exit and server removal are
        /// seen even if add-in setup fails; InitUIPipeline and Init exceptions are only logged and
        /// the service is still created. The refresh loop is started last, once every field is set.
        /// </summary>
        [ImportingConstructor()]
        public TaskService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService) : base("TaskService")
        {
            // Resolves to the roaming application-data folder with BASE_DATA_DIRECTORY_SUFFIX as
            // the last segment.
            _baseFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), BASE_DATA_DIRECTORY_SUFFIX);
            _eventAggregator = eventAggregator;
            _communicationService = communicationService;
            _logger = logger;
            _dataService = dataService;
            _taskUIConfigurationMap = new Dictionary<TaskUICompositeKey, TaskUIFactory_HostView>();
            // Only server removals are acted on; see OnServerUpdates.
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerUpdates);
            // The handler only flips _stop; the loop notices it at the start of its next round.
            _eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe((o) => { _stop = true; });
            _idCompliancnceMap = new Dictionary<Guid, string>();
            _firstLoadedTokens = new Dictionary<TaskUICompositeKey, AddInToken>();
            try
            {
                // InitUIPipeline runs first so the local pipeline copy and the Tasks folder exist
                // before Init checks for them; if they are missing, Init only starts the service.
                InitUIPipeline();
                Init();
            }
            catch (Exception ex)
            {
                _logger.Log("UITaskService.CTOR " + ex.Message, Category.Exception, Priority.Low);
            }

            // Background refresh: for the current server it re-requests the range stored in
            // _currentDS and publishes only the differences SetData reports. The task is
            // constructed and then started explicitly, and its body is an async lambda that keeps
            // looping across its awaits.
            Task refreshTask = new Task(async () =>
            {
                // Ends once _stop has been set by the exit event.
                while (!_stop)
                {
                    if (_currentServer.HasValue)
                    {
                        // Local copy so that a replacement or nulling of _currentDS by another
                        // caller during the awaits below does not change which instance is
                        // compared and updated.
                        TaskDataSource ds = _currentDS;
                        if (ds != null)
                        {
                            // Refreshes only when the cached data belongs to the server currently
                            // shown.
                            if (ds.ServerKey.Equals(_currentServer.Value))
                            {
                                Server server = _dataService.GetServer(ds.ServerKey);
                                // Skips the round when the server is gone or not logged in,
                                // nothing is cached yet, or a foreground fetch holds
                                // _canProvideRefresh false.
                                if (server == null || server.ConnectionState != ConnectionState.LoggedIn || ds.IsEmpty() || !_canProvideRefresh) { continue; }
                                try
                                {
                                    // Builds the same two-record request as the foreground
                                    // fetches, from the range cached on ds.
                                    FENROBEXRequest req = CreateGetTasksRequest(server, ds);

                                    // The range is captured before the await and compared
                                    // afterwards; if a foreground call moved the range while the
                                    // request was in flight, WithinTheSameRange fails and the
                                    // stale response is dropped.
                                    DateTime start = ds.Start.Value;
                                    DateTime end = ds.End.Value;

                                    FENROBEXResultStatusPair<FENROBEXResponse> result = await _communicationService.RequestAsync(req, server.RootServer.URL);

                                    // A foreground fetch may have begun during the await; its data
                                    // takes precedence and this response is discarded.
                                    if (!_canProvideRefresh) { continue; }

                                    if (result.ResponseStatus != PQZStatus.OK)
                                    {
                                        UILoggerUtils.LogError("Task refresh failed with status " + result.ResponseStatus + " Server " + ds.ServerKey, false);
                                        continue;
                                    }

                                    // Another caller may have cleared the range during the await.
                                    if (!ds.Start.HasValue || !ds.End.HasValue) { continue; }

                                    if (!ds.WithinTheSameRange(start, end)) { continue; }

                                    // Record 0 answers GetReportsLogDataByTime and record 1
                                    // answers GetReportsList, matching the order in which
                                    // CreateGetTasksRequest adds them.
                                    var logged_tasks_res = ParseLoggedTasksLoadRecord(result.Response.GetRecord(0));
                                    var tasks_res = ParseTasksLoadRecord(result.Response.GetRecord(1));

                                    if (!_canProvideRefresh) { continue; }

                                    if (logged_tasks_res.ResponseStatus == PQZStatus.OK && tasks_res.ResponseStatus == PQZStatus.OK)
                                    {
                                        // SetData merges the fresh lists into the cache and
                                        // returns a value only when something changed, so an
                                        // unchanged server produces no event.
                                        TasksDiffResult? res = ds.SetData(logged_tasks_res.Response, tasks_res.Response);

                                        if (res.HasValue)
                                        {
                                            // Only tasks with add-on code ReportGeneric get
                                            // compliance codes; their IDs are sent together in one
                                            // GetWorkOrderCompliances request.
                                            var report_generic_tasks = res.Value.Tasks.Where(t => t.Value.TaskAddOnCode == "ReportGeneric");

                                            // Returned pairs overwrite earlier entries for the
                                            // same task ID, so the map keeps the latest code.
                                            foreach (var newCompliance in (await GetTasksCompliances(server.GetServerCompositeKey(), report_generic_tasks.Select(t => t.Value.TaskID), server)))
                                            {
                                                _idCompliancnceMap[newCompliance.Key] = newCompliance.Value;
                                            }

                                            // Applies codes to every changed task, including codes
                                            // fetched in earlier rounds or by a foreground fetch.
                                            foreach (var task in res.Value.Tasks)
                                            {
                                                String compliance;
                                                if (_idCompliancnceMap.TryGetValue(task.Value.TaskID, out compliance))
                                                {
                                                    task.Value.ComplianceCode = compliance;
                                                }
                                            }

                                            UILoggerUtils.Log("Refresh task . New refresh arrived", LogLevel.Warning, false);

                                            // Subscribers receive the diff and the server key, not
                                            // the full cache.
                                            _eventAggregator.GetEvent<TasksUpdatesEvent>().Publish(new TasksUpdateEventArgs(res.Value, server.GetServerCompositeKey()));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Failures are logged and the loop carries on with the next
                                    // round.
                                    UILoggerUtils.LogException(ex, false);
                                }
                            }
                        }
                    }

                    // Pause between rounds: TimeSpan.FromSeconds(2).TotalMilliseconds is 2000.
                    await Task.Delay((int)TimeSpan.FromSeconds(2).TotalMilliseconds);
                }
            });

            refreshTask.Start();
        }

        /// <summary>
        /// Loads tasks and logged runs for the given server and UTC range, stores them in
        /// _currentDS and returns both lists with compliance codes applied. A missing server, a not
        /// logged-in state, a failed request or a range moved in flight come back through
        /// CreateErrorResponse; an exception yields TasksAndResults.Empty. The refresh loop is
        /// paused for the whole call.
        /// </summary>
        public async Task<TasksAndResults> GetTasksOfCurrentServer(ServerCompositeKey serverKey, DateTime utcStartTime, DateTime utcEndTime)
        {
            // Returned unchanged when an exception is caught below.
            TasksAndResults taskRes = TasksAndResults.Empty;

            try
            {
                // Restored in the finally block on every exit path, including the early error
                // returns.
                _canProvideRefresh = false;
                TaskDataSource dt = _currentDS;

                // Switching server starts a new cache and also drops the compliance codes
                // collected for the previous server.
                if (dt == null || !dt.ServerKey.Equals(serverKey))
                {
                    dt = new TaskDataSource();
                    dt.ServerKey = serverKey;
                    _currentDS = dt;
                    _idCompliancnceMap = new Dictionary<Guid, string>();
                }

                // Recorded before the server checks, so the refresh loop targets this server even
                // when this call fails.
                _currentServer = serverKey;

                Server server = _dataService.GetServer(serverKey);

                if (server == null)
                {
                    return CreateErrorResponse(serverKey, PQZStatus.UnknownSession);
                }

                if (server.ConnectionState != ConnectionState.LoggedIn)
                {
                    // Maps the connection state to a status the caller can report, instead of
                    // sending a request that cannot succeed.
                    PQZStatus ConnectionStateStatus = IfrastructuresUtils.ConvertConnectionStateToPQZStatus(server.ConnectionState);
                    return CreateErrorResponse(serverKey, ConnectionStateStatus);
                }

                // The range is stored on the data source before the request is built because
                // CreateGetTasksRequest reads it from there.
                dt.Start = utcStartTime;
                dt.End = utcEndTime;
                FENROBEXRequest req = CreateGetTasksRequest(server, dt);

                // Copies used after the await to detect whether another call moved the range
                // meanwhile; in that case the response no longer matches the cache and
                // TaskIsInaccessible is returned.
                DateTime start = dt.Start.Value;
                DateTime end = dt.End.Value;

                FENROBEXResultStatusPair<FENROBEXResponse> result = await _communicationService.RequestAsync(req, server.RootServer.URL);

                if (result.ResponseStatus != PQZStatus.OK)
                {
                    UILoggerUtils.LogError("Get current tasks failed with status " + result.ResponseStatus + " Server " + dt.ServerKey, false);
                    return CreateErrorResponse(serverKey, result.ResponseStatus);
                }

                if (!dt.Start.HasValue || !dt.End.HasValue) { return CreateErrorResponse(serverKey, PQZStatus.TaskIsInaccessible); }

                if (!dt.WithinTheSameRange(start, end)) { return CreateErrorResponse(serverKey, PQZStatus.TaskIsInaccessible); }

                var loggedTasks = ParseLoggedTasksLoadRecord(result.Response.GetRecord(0));
                var tasks = ParseTasksLoadRecord(result.Response.GetRecord(1));
                // Compliance codes are requested only when the task list parsed; the map built so
                // far is still applied below.
                if (tasks.ResponseStatus == PQZStatus.OK)
                {
                    var report_generic_tasks = tasks.Response.Where(t => t.TaskAddOnCode == "ReportGeneric");

                    foreach (var newCompliance in (await GetTasksCompliances(serverKey, report_generic_tasks.Select(t => t.TaskID), server)))
                    {
                        _idCompliancnceMap[newCompliance.Key] = newCompliance.Value;
                    }
                }

                // Applies known codes, both new ones and ones from earlier calls, to the task
                // objects before they are cached and returned.
                foreach (TaskListData task in tasks.Response)
                {
                    String compliance;
                    if (_idCompliancnceMap.TryGetValue(task.TaskID, out compliance))
                    {
                        task.ComplianceCode = compliance;
                    }
                }

                // Stores both parsed results in the cache so later tag or component queries within
                // the same range can be answered without a request.
                dt.SetTasks(tasks);
                dt.SetTasksResults(loggedTasks);

                taskRes = new TasksAndResults(result.ResponseStatus, serverKey, loggedTasks, tasks);

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                _canProvideRefresh = true;
            }

            return taskRes;
        }

        /// <summary>
        /// Asks the server for compliance codes of the given task IDs in one
        /// GetWorkOrderCompliances request and returns them keyed by task ID. A logged-out server,
        /// a non-OK transport status, a response with no records or a non-OK operation status each
        /// return an empty dictionary, so callers can merge the result without checks.
        /// </summary>
        private async Task<Dictionary<Guid, string>> GetTasksCompliances(ServerCompositeKey serverKey, IEnumerable<Guid> genericTasksIDs, Server server)
        {
            Dictionary<Guid, string> res = new Dictionary<Guid, string>();
            if (server.ConnectionState != ConnectionState.LoggedIn)
            {
                return res;
            }

            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

            // IDs travel as their string forms in one list value under TaskGuid; an empty ID
            // sequence still produces a request with an empty list.
            ListValuesContainer<String> Ids = new ListValuesContainer<string>();

            foreach (Guid id in genericTasksIDs)
            {
                Ids.Add(id.ToString());
            }

            ConfigurationParameterAndValueContainer configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.TaskGuid, Ids);
            OperationRequestRecord orr = new OperationRequestRecord(null, OperationType.GetWorkOrderCompliances, configuration);
            req.AddRecord(orr);


            FENROBEXResultStatusPair<FENROBEXResponse> result = await _communicationService.RequestAsync(req, server.RootServer.URL);
            if (result.ResponseStatus != PQZStatus.OK)
            {
                return res;
            }

            // Guards the GetRecord(0) call below against an empty response.
            if (result.Response.RecordsCount == 0)
            {
                return res;
            }

            OperationResponseRecord operationRes = result.Response.GetRecord(0) as OperationResponseRecord;

            if (operationRes.Status != PQZStatus.OK)
            {
                return res;
            }

            this.ParseTaskCompliance(res, operationRes);
            return res;
        }

        /// <summary>
        /// Reads the TASK_GUIDS_COMPLIANCE string list from the operation result;
        /// ConfigurationParametersUtils.ParseTaskIDAndCompliance splits each entry into a task ID
        /// and a code, and entries it cannot parse are skipped. Duplicate IDs keep the last code,
        /// and an absent list adds nothing.
        /// </summary>
        private void ParseTaskCompliance(Dictionary<Guid, string> res, OperationResponseRecord operationRes)
        {
            ListValuesContainer<string> allCompliance;
            if (operationRes.OperationConfigurationResult.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.TASK_GUIDS_COMPLIANCE, out allCompliance))
            {
                foreach (string comp in allCompliance)
                {
                    string compliance;
                    Guid taskID;
                    if (ConfigurationParametersUtils.ParseTaskIDAndCompliance(comp, out compliance, out taskID))
                    {
                        res[taskID] = compliance;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a TasksAndResults whose two result pairs hold no data and carry the given status,
        /// so a caller reading either list sees the failure reason.
        /// </summary>
        private static TasksAndResults CreateErrorResponse(ServerCompositeKey serverKey, PQZStatus status)
        {
            return new TasksAndResults(PQZStatus.UnknownSession, serverKey,
                               new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, status),
                               new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, status));
        }

        /// <summary>
        /// Callback variant: resolves the server, stores the range on the current data source and
        /// sends the request without waiting; the response is handled in RequestTasksCallback,
        /// which invokes the caller's callback. A missing or logged-out server is reported through
        /// the callback at once, while an exception is only logged and the callback is then not
        /// invoked.
        /// </summary>
        public void GetTasksOfCurrentServer(ServerCompositeKey serverKey, DateTime utcStartTime, DateTime utcEndTime, GetTasksCallbakForServer callback)
        {
            try
            {
                TaskDataSource dt = _currentDS;

                if (dt == null || !dt.Equals(serverKey))
                {
                    dt = new TaskDataSource();
                    dt.ServerKey = serverKey;
                    _currentDS = dt;
                }

                _currentServer = serverKey;

                Server server = _dataService.GetServer(serverKey);

                if (server == null)
                {
                    callback(PQZStatus.UnknownSession, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, PQZStatus.UnknownSession), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, PQZStatus.UnknownSession));
                    return;
                }


                if (server.ConnectionState != ConnectionState.LoggedIn)
                {
                    PQZStatus ConnectionStateStatus = IfrastructuresUtils.ConvertConnectionStateToPQZStatus(server.ConnectionState);
                    callback(ConnectionStateStatus, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, ConnectionStateStatus), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, ConnectionStateStatus));
                    return;
                }

                // State array read back by position in RequestTasksCallback: index 0 the caller's
                // callback, index 1 the server key.
                object[] states = new object[] { callback, server.GetServerCompositeKey() };
                dt.ServerKey = server.GetServerCompositeKey();
                dt.Start = utcStartTime;
                dt.End = utcEndTime;
                // Not awaited: with the default arguments the data source is cleared immediately
                // and the request runs asynchronously, so this method returns before the callback
                // fires.
                SendRetrieveAllTasksRequest(server, states, dt, RequestTasksCallback);
            }
            catch (Exception ex)
            {
                _logger.Log("TaskService.SetCurrentServer:" + ex.Message, Category.Debug, Priority.Medium);
            }
        }

        /// <summary>
        /// Sends the two-record task request and passes the response, request ID, state and status
        /// to requestCallback. With haveToReloadTasks the cache is emptied first. With requestAsync
        /// false the blocking Request is used; that branch contains no await, so the whole method
        /// then completes before returning to its caller, which lets DeleteTasks and RunTasks
        /// finish the refresh before reporting. Exceptions, including ones thrown inside
        /// requestCallback, are logged and not rethrown.
        /// </summary>
        private async Task SendRetrieveAllTasksRequest(Server server, object state, TaskDataSource dt, Action<FENROBEXResponse, Guid, object, PQZStatus> requestCallback, bool haveToReloadTasks = true, bool requestAsync = true)
        {
            // Built before ClearAll so the range is read from dt first.
            FENROBEXRequest req = CreateGetTasksRequest(server, dt);

            if (haveToReloadTasks)
            {
                UILoggerUtils.Log("Clear datasource" + server.ID, LogLevel.Warning, true);
                dt.ClearAll();
            }

            try
            {
                if (requestAsync)
                {
                    UILoggerUtils.Log("server id = " + server.ID, LogLevel.Fine, true);
                    FENROBEXResultStatusPair<FENROBEXResponse> result = (await _communicationService.RequestAsync(req, server.RootServer.URL));
                    requestCallback(result.Response, req.ID, state, result.ResponseStatus);
                }
                else
                {
                    FENROBEXResultStatusPair<FENROBEXResponse> result = _communicationService.Request(req, server.RootServer.URL);
                    requestCallback(result.Response, req.ID, state, result.ResponseStatus);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Builds the request every task-list fetch uses: record 0 asks for logged runs between
        /// dt.Start and dt.End (GetReportsLogDataByTime), record 1 for the full task list
        /// (GetReportsList) with no parameters. Response parsers depend on this order. Both
        /// dt.Start and dt.End must have values, since reading Value on an empty Nullable throws
        /// InvalidOperationException.
        /// </summary>
        static FENROBEXRequest CreateGetTasksRequest(Server server, TaskDataSource dt)
        {
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            var configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            // Both bounds are wrapped in TelroLor.PQZDateTime values before being added as the
            // start and end parameters.
            configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_START, new TelroLor.PQZDateTime(dt.Start.Value));
            configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_END, new TelroLor.PQZDateTime(dt.End.Value));
            OperationRequestRecord opeRequestLoggedTasks = new OperationRequestRecord(server.ID, OperationType.GetReportsLogDataByTime, configurationParameterAndValueContainer);
            OperationRequestRecord opeRequestTasks = new OperationRequestRecord(server.ID, OperationType.GetReportsList, null);
            req.AddRecord(opeRequestLoggedTasks);
            req.AddRecord(opeRequestTasks);
            return req;
        }

        /// <summary>
        /// Completion handler for the callback form of GetTasksOfCurrentServer. A non-OK status is
        /// passed straight through with empty pairs. Otherwise, when the current data source still
        /// matches, it parses record 0, parses record 1 only if present, merges both into the cache
        /// and reports only the tasks in the diff SetData returned. If the data source changed
        /// meanwhile, the callback gets OK with null lists.
        /// </summary>
        void RequestTasksCallback(FENROBEXResponse response, Guid id, object data, PQZStatus status)
        {
            object[] arr = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)arr[1];
            var callback = arr[0] as GetTasksCallbakForServer;
            if (status != PQZStatus.OK)
            {
                callback(status, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, status), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, status));
                return;
            }

            TaskDataSource dt = _currentDS;
            if (_currentDS != null && _currentDS.Equals(serverKey))
            {
                // A single-record response carries only the logged runs; the task list is then
                // treated as OK with no data.
                bool containTaskLoadRecord = response.RecordsCount > 1;
                var lr = ParseLoggedTasksLoadRecord(response.GetRecord(0));
                FENROBEXResultStatusPair<IEnumerable<TaskListData>> tr;

                if (containTaskLoadRecord)
                {
                    tr = ParseTasksLoadRecord(response.GetRecord(1));
                }
                else
                {
                    tr = new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, PQZStatus.OK);
                }


                TasksDiffResult? res = dt.SetData(lr.Response, tr.Response);

                // Collects only changed tasks, so an unchanged server yields an empty list rather
                // than the whole cache.
                List<TaskListData> dt_tasks = new List<TaskListData>();

                if (res.HasValue)
                {
                    foreach (var t in res.Value.Tasks)
                    {
                        dt_tasks.Add(t.Value);
                    }
                }

                callback(status, serverKey, lr, new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(dt_tasks, PQZStatus.OK));
            }
            else
            {
                callback(status, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, PQZStatus.OK), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, PQZStatus.OK));
            }
        }

        /// <summary>
        /// Turns one response record into logged runs:
        /// IfrastructuresUtils.ParseOperationResponseRecord yields the record's configuration and
        /// status; on OK the runs are read from its Data value, otherwise the status is kept with
        /// no list.
        /// </summary>
        FENROBEXResultStatusPair<IEnumerable<TaskLogData>> ParseLoggedTasksLoadRecord(FENROBEXRecordBase rec)
        {
            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> configurationResult;
            FENROBEXResultStatusPair<IEnumerable<TaskLogData>> res;
            configurationResult = IfrastructuresUtils.ParseOperationResponseRecord(rec);
            if (configurationResult.ResponseStatus == PQZStatus.OK)
            {
                IEnumerable<TaskLogData> loadedTasks = ExtractLoggedTasks(configurationResult.Response);
                res = new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(loadedTasks, PQZStatus.OK);
            }
            else
            {
                res = new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, configurationResult.ResponseStatus);
            }
            return res;
        }

        /// <summary>
        /// Task-list counterpart of ParseLoggedTasksLoadRecord using ExtractTasks; an OK pair from
        /// here always holds a list, possibly empty.
        /// </summary>
        FENROBEXResultStatusPair<IEnumerable<TaskListData>> ParseTasksLoadRecord(FENROBEXRecordBase rec)
        {
            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> configurationResult;
            FENROBEXResultStatusPair<IEnumerable<TaskListData>> res;
            configurationResult = IfrastructuresUtils.ParseOperationResponseRecord(rec);
            if (configurationResult.ResponseStatus == PQZStatus.OK)
            {
                IEnumerable<TaskListData> loadedTasks = ExtractTasks(configurationResult.Response);
                res = new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(loadedTasks, PQZStatus.OK);
            }
            else
            {
                res = new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, configurationResult.ResponseStatus);
            }
            return res;
        }

        /// <summary>
        /// Reads the Data string and parses it with TaskXMLUtility.ReadXMLToTaskLog. A null or
        /// empty string and any parse exception both yield an empty list, so this never returns
        /// null and a malformed payload looks the same as having no runs.
        /// </summary>
        private IEnumerable<TaskLogData> ExtractLoggedTasks(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            IEnumerable<TaskLogData> loadedTasks = null;
            String rawData = configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.Data);
            if (!String.IsNullOrEmpty(rawData))
            {
                try
                {
                    loadedTasks = TaskXMLUtility.ReadXMLToTaskLog(rawData);
                }
                catch (Exception)
                {
                    loadedTasks = new List<TaskLogData>();
                }
            }
            else
            {
                loadedTasks = new List<TaskLogData>();
            }

            return loadedTasks;
        }

        /// <summary>
        /// Same rules as ExtractLoggedTasks but parses with ReadXMLToTaskListStatus; missing or
        /// unparsable data gives an empty list.
        /// </summary>
        private IEnumerable<TaskListData> ExtractTasks(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            IEnumerable<TaskListData> loadedTasks = null;
            String rawData = configurationParameterAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.Data);
            if (!String.IsNullOrEmpty(rawData))
            {
                try
                {
                    loadedTasks = TaskXMLUtility.ReadXMLToTaskListStatus(rawData);
                }
                catch (Exception)
                {
                    loadedTasks = new List<TaskListData>();
                }
            }
            else
            {
                loadedTasks = new List<TaskListData>();
            }

            return loadedTasks;
        }

        /// <summary>
        /// Returns logged runs and tasks limited to the given components. Components are first
        /// checked by ValidateComponents; when that gives a non-OK status it is returned with empty
        /// pairs. When the cache belongs to this server and already covers the range the answer is
        /// filtered locally; otherwise GetTasksOfServer fetches the range. The refresh loop is
        /// paused while the fetch or filter runs.
        /// </summary>
        public async Task<TasksAndResults> GetTasksOfComponents(ServerCompositeKey serverKey, IEnumerable<Guid> componentsIDs, DateTime utcStartTime, DateTime utcEndTime)
        {
            TasksAndResults result = TasksAndResults.Empty;

            IEnumerable<Guid> validComps;
            // Runs before any state change, so a rejected component set leaves _currentServer and
            // the cache as they were.
            PQZStatus vstatus = ValidateComponents(componentsIDs, serverKey, out validComps);
            if (vstatus != PQZStatus.OK)
            {
                return new TasksAndResults(vstatus, serverKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>.Empty, FENROBEXResultStatusPair<IEnumerable<TaskListData>>.Empty);
            }

            _currentServer = serverKey;

            TaskDataSource dt = _currentDS;
            Server server = _dataService.GetServer(serverKey);

            try
            {
                _canProvideRefresh = false;
                if (_currentDS == null || !_currentDS.ServerKey.Equals(serverKey))
                {
                    // Starts from an empty data source carrying the new key and range;
                    // GetTasksOfServer fills it.
                    dt = new TaskDataSource();
                    dt.ServerKey = serverKey;

                    dt.Start = utcStartTime;
                    dt.End = utcEndTime;
                    result = await GetTasksOfServer(serverKey, validComps, dt);  // the server has been changed reload
                }
                else
                {
                    if (dt.WithinTheSameRange(utcStartTime, utcEndTime))   // still on the same server , but has not scrolled up
                    {
                        // Filters the cached data by the valid component IDs and the server's tag
                        // map with no server round trip.
                        IEnumerable<TaskLogData> loggedTasks = dt.GetLoggedTasks(validComps, server.Tags);
                        IEnumerable<TaskListData> tasks = dt.GetTasks(validComps, server.Tags);
                        result = new TasksAndResults(PQZStatus.OK, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(loggedTasks, PQZStatus.OK), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(tasks, PQZStatus.OK));
                    }
                    else
                    {
                        // The range is moved before the request so GetTasksOfServer builds it from
                        // the new bounds and compares against them after the await.
                        dt.Start = utcStartTime;
                        dt.End = utcEndTime;
                        // request the replace task history with new values
                        result = await GetTasksOfServer(serverKey, validComps, dt);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                _canProvideRefresh = true;
            }

            return result;
        }

        /// <summary>
        /// Fetches the range stored on dt, refreshes dt with both lists, then returns only the
        /// entries for validComps, filtered with the server's tag map. It does not look up
        /// compliance codes and does not touch _canProvideRefresh; callers handle that. A failed
        /// request or a range moved during the await returns an error result from
        /// CreateErrorResponse.
        /// </summary>
        async Task<TasksAndResults> GetTasksOfServer(ServerCompositeKey serverKey, IEnumerable<Guid> validComps, TaskDataSource dt)
        {
            Server server = _dataService.GetServer(serverKey);

            FENROBEXRequest req = CreateGetTasksRequest(server, dt);

            DateTime start = dt.Start.Value;
            DateTime end = dt.End.Value;

            FENROBEXResultStatusPair<FENROBEXResponse> result = await _communicationService.RequestAsync(req, server.RootServer.URL);

            if (result.ResponseStatus != PQZStatus.OK)
            {
                UILoggerUtils.LogError("Get current tasks failed with status " + result.ResponseStatus + " Server " + dt.ServerKey, false);
                return CreateErrorResponse(serverKey, result.ResponseStatus);
            }

            if (!dt.Start.HasValue || !dt.End.HasValue) { return CreateErrorResponse(serverKey, PQZStatus.TaskIsInaccessible); }

            if (!dt.WithinTheSameRange(start, end)) { return CreateErrorResponse(serverKey, PQZStatus.TaskIsInaccessible); }

            var loggedTasks = ParseLoggedTasksLoadRecord(result.Response.GetRecord(0));
            var tasks = ParseTasksLoadRecord(result.Response.GetRecord(1));

            // The full lists are stored first so the filters below, and later cache hits, see the
            // whole server's data.
            dt.SetTasks(tasks);
            dt.SetTasksResults(loggedTasks);

            IEnumerable<TaskLogData> tempLoggedTasks = dt.GetLoggedTasks(validComps, server.Tags);
            IEnumerable<TaskListData> tempTasks = dt.GetTasks(validComps, server.Tags);

            return new TasksAndResults(PQZStatus.OK, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(tempLoggedTasks, PQZStatus.OK), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(tempTasks, PQZStatus.OK));
        }

        /// <summary>
        /// Resolves the components carrying every given tag value and delegates to
        /// GetTasksOfComponents. A missing server gives UnknownSession and a logged-out one
        /// NetworkError, both without any request.
        /// </summary>
        public async Task<TasksAndResults> GetTasksByTag(ServerCompositeKey serverKey, DateTime utcStartTime, DateTime utcEndTime, IEnumerable<ConfigurationParameterAndValue> tags)
        {
            Server server = _dataService.GetServer(serverKey);

            if (server == null) { return CreateErrorResponse(serverKey, PQZStatus.UnknownSession); }

            if (server.ConnectionState != ConnectionState.LoggedIn) { return CreateErrorResponse(serverKey, PQZStatus.NetworkError); }

            // Null when no tag lookup matched; ValidateComponents accepts a null set as OK with no
            // components.
            IEnumerable<Guid> componentsIDs = GetComponentsUnderSelectedTags(tags, server);
            return await this.GetTasksOfComponents(serverKey, componentsIDs, utcStartTime, utcEndTime);
        }

        /// <summary>
        /// Tuple-returning tag query. It answers only when the current data source is for serverKey
        /// and otherwise returns NetworkError. Within the cached range it filters locally; outside
        /// it, it first calls the awaitable GetTasksOfCurrentServer for the new range and then
        /// filters the refreshed cache the same way. Results combine tasks matched directly by tag
        /// with tasks of the components found under the tags.
        /// </summary>
        public async Task<Tuple<PQZStatus, ServerCompositeKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>> GetTasksByTagAsync(ServerCompositeKey serverKey, DateTime utcStartTime, DateTime utcEndTime, IEnumerable<ConfigurationParameterAndValue> tags)
        {
            _currentServer = serverKey;


            TaskDataSource dt = _currentDS;
            if (_currentDS != null && _currentDS.Equals(serverKey))
            {
                Server server = _dataService.GetServer(serverKey);
                if (server == null)
                {
                    return new Tuple<PQZStatus, ServerCompositeKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>(PQZStatus.UnknownSession, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, PQZStatus.UnknownSession), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, PQZStatus.UnknownSession)); ;
                }

                IEnumerable<Guid> componentsIDs = GetComponentsUnderSelectedTags(tags, server);

                IEnumerable<Guid> validComps;
                PQZStatus vstatus = ValidateComponents(componentsIDs, serverKey, out validComps);
                if (vstatus != PQZStatus.OK)
                {
                    return new Tuple<PQZStatus, ServerCompositeKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>(vstatus, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, vstatus), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, vstatus));
                }

                // Cache hit: no request is sent.
                if (dt.WithinTheSameRange(utcStartTime, utcEndTime))
                {
                    // get tasks with local filter
                    IEnumerable<TaskLogData> allLoggedTasks = dt.GetLoggedTasks(tags);
                    // Second source: runs of the components found under the tags, filtered with
                    // the server's tag map.
                    IEnumerable<TaskLogData> validLoggedTasks = dt.GetLoggedTasks(componentsIDs, server.Tags);
                    IEnumerable<TaskLogData> loggedTasks = allLoggedTasks.Union(validLoggedTasks);   // this will handle common tasks for all the users

                    IEnumerable<TaskListData> allTasks = dt.GetTasks(tags);
                    IEnumerable<TaskListData> validTasks = dt.GetTasks(componentsIDs, server.Tags);
                    IEnumerable<TaskListData> tasks = allTasks.Union(validTasks);   // this will handle common tasks for all the users

                    return new Tuple<PQZStatus, ServerCompositeKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>(PQZStatus.OK, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(loggedTasks, PQZStatus.OK), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(tasks, PQZStatus.OK));
                }
                else
                {
                    TasksAndResults res = await this.GetTasksOfCurrentServer(serverKey, utcStartTime, utcEndTime); // sends a new request for the new range
                    // On failure the fetch status is returned in all three status slots with no
                    // lists.
                    if (res.Status == PQZStatus.OK)
                    {
                        IEnumerable<TaskLogData> allLoggedTasks = dt.GetLoggedTasks(tags);
                        IEnumerable<TaskLogData> validLoggedTasks = dt.GetLoggedTasks(componentsIDs, server.Tags);
                        IEnumerable<TaskLogData> loggedTasks = allLoggedTasks.Union(validLoggedTasks);   // this will handle common tasks for all the users

                        IEnumerable<TaskListData> allTasks = dt.GetTasks(tags);
                        IEnumerable<TaskListData> validTasks = dt.GetTasks(componentsIDs, server.Tags);
                        IEnumerable<TaskListData> tasks = allTasks.Union(validTasks);   // this will handle common tasks for all the users
                        return new Tuple<PQZStatus, ServerCompositeKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>(PQZStatus.OK, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(loggedTasks, PQZStatus.OK), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(tasks, PQZStatus.OK));
                    }
                    else
                    {
                        return new Tuple<PQZStatus, ServerCompositeKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>(res.Status, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, res.Status), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, res.Status));
                    }
                }
            }
            else
            {
                return new Tuple<PQZStatus, ServerCompositeKey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>(PQZStatus.NetworkError, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, PQZStatus.NetworkError), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, PQZStatus.NetworkError));
            }
        }

        /// <summary>
        /// Callback form of the tag query. Within the cached range it answers at once through
        /// ProceesTasksRequest; otherwise it refetches through the callback form of
        /// GetTasksOfCurrentServer and answers from the refreshed cache only when that reported OK.
        /// When the data source does not match, the server is missing or the refetch fails, the
        /// callback is not invoked.
        /// </summary>
        public void GetTasksByTag(ServerCompositeKey serverKey, DateTime utcStartTime, DateTime utcEndTime, IEnumerable<ConfigurationParameterAndValue> tags, GetTasksCallbakForServer callback)
        {
            _currentServer = serverKey;

            TaskDataSource dt = _currentDS;

            if (_currentDS != null && _currentDS.Equals(serverKey))
            {
                Server server = _dataService.GetServer(serverKey);

                if (server != null)
                {
                    var componentsIDs = GetComponentsUnderSelectedTags(tags, server);

                    IEnumerable<Guid> validComps;
                    PQZStatus vstatus = ValidateComponents(componentsIDs, serverKey, out validComps);
                    if (vstatus != PQZStatus.OK)
                    {
                        callback(vstatus, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(null, vstatus), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, vstatus));
                        return;
                    }

                    if (dt.WithinTheSameRange(utcStartTime, utcEndTime))
                    {
                        ProceesTasksRequest(serverKey, tags, callback, dt, componentsIDs, server.Tags);
                    }
                    else
                    {
                        this.GetTasksOfCurrentServer(serverKey, utcStartTime, utcEndTime, (PQZStatus status, ServerCompositeKey serverkey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>> logtasks, FENROBEXResultStatusPair<IEnumerable<TaskListData>> ttasks) =>
                        {
                            if (status == PQZStatus.OK)
                            {
                                ProceesTasksRequest(serverKey, tags, callback, dt, componentsIDs, server.Tags);
                            }
                        });  // sends a new request for the new range
                    }
                }
            }
        }

        public void StopRunningTask(ServerCompositeKey serverKey, Guid taskID, GetTasksCallbakForServer callback)
        {
            Server server = _dataService.GetServer(serverKey);
        }

        /// <summary>
        /// Builds the tag result from the cache: runs and tasks matched directly by tag are united
        /// with those of the components under the tags, and both are passed to the callback with
        /// OK. It is static and uses only its arguments.
        /// </summary>
        static void ProceesTasksRequest(ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterAndValue> tags, GetTasksCallbakForServer callback, TaskDataSource dt, IEnumerable<Guid> componentsIDs, TagMap serverTags)
        {
            IEnumerable<TaskLogData> allLoggedTasks = dt.GetLoggedTasks(tags);
            IEnumerable<TaskLogData> validLoggedTasks = dt.GetLoggedTasks(componentsIDs, serverTags);
            IEnumerable<TaskLogData> loggedTasks = allLoggedTasks.Union(validLoggedTasks);   // this will handle common tasks for all the users

            IEnumerable<TaskListData> allTasks = dt.GetTasks(tags);
            IEnumerable<TaskListData> validTasks = dt.GetTasks(componentsIDs, serverTags);
            IEnumerable<TaskListData> tasks = allTasks.Union(validTasks);   // this will handle common tasks for all the users

            callback(PQZStatus.OK, serverKey, new FENROBEXResultStatusPair<IEnumerable<TaskLogData>>(loggedTasks, PQZStatus.OK), new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(tasks, PQZStatus.OK));
        }

        /// <summary>
        /// Returns the components carrying all of the given tag values: each tag is looked up in
        /// the server's TagMap and the sets are intersected. A tag whose lookup returns null is
        /// ignored rather than emptying the result. Example: tag A gives {1,2,3} and tag B gives
        /// {2,3,4}, so the result is {2,3}. With no tags, or when every lookup is null, the result
        /// is null. Intersect is deferred, so the set is computed when enumerated.
        /// </summary>
        IEnumerable<Guid> GetComponentsUnderSelectedTags(IEnumerable<ConfigurationParameterAndValue> tags, Server server)
        {
            TagMap tagMap = server.Tags;
            IEnumerable<Guid> intersectComponents = null;
            foreach (ConfigurationParameterAndValue param in tags)
            {
                IEnumerable<Guid> comp = tagMap.GetComponentsWithTagValues(param.ConfigurationParameter, new List<BaseValue>() { param.ConfigurationValue });
                if (comp != null)
                {
                    // The first non-null set seeds the result; each later one narrows it.
                    intersectComponents = intersectComponents == null ? comp : comp.Intersect(intersectComponents);
                }
            }

            return intersectComponents;
        }

        /// <summary>
        /// Drops the cached data source when its server is removed; with _currentDS null the
        /// refresh loop idles and the next fetch builds a new cache. Other update kinds are
        /// ignored.
        /// </summary>
        private void OnServerUpdates(BaseDataUpdatedEventArgs args)
        {
            if (args is ServerRemovedEventArgs)
            {
                ServerRemovedEventArgs sre = args as ServerRemovedEventArgs;
                if (_currentDS != null)
                {
                    if (_currentDS.ServerKey.Equals(sre.ServerKey))
                    {
                        _currentDS = null;
                    }
                }
            }
        }

        #region ILoggedTasksService Implementation


        /// <summary>
        /// Returns logged runs of the given components through the callback. Within the cached
        /// range it filters the cache directly; outside it, it validates the components, reporting
        /// a non-OK status through the callback, then refetches through the callback form of
        /// GetTasksOfCurrentServer and answers from the refreshed cache if that succeeded. When the
        /// data source does not match serverKey the callback is not invoked.
        /// </summary>
        public void GetLoggedTasksByComponents(ServerCompositeKey serverKey, IEnumerable<Guid> components, DateTime start, DateTime end, Action<IEnumerable<TaskLogData>, PQZStatus, ServerCompositeKey> callback)
        {
            TaskDataSource dt = _currentDS;
            Server server = _dataService.GetServer(serverKey);

            if (_currentDS != null && _currentDS.Equals(serverKey))
            {
                if (dt.WithinTheSameRange(start, end))
                {
                    var comps = dt.GetLoggedTasks(components, server.Tags);
                    callback(comps, PQZStatus.OK, serverKey);
                }
                else
                {
                    IEnumerable<Guid> validComponents;
                    PQZStatus vstatus = ValidateComponents(components, serverKey, out validComponents);
                    if (vstatus != PQZStatus.OK)
                    {
                        callback(null, vstatus, serverKey);
                        return;
                    }
                    this.GetTasksOfCurrentServer(serverKey, start, end, (PQZStatus status, ServerCompositeKey serverkey, FENROBEXResultStatusPair<IEnumerable<TaskLogData>> logtasks, FENROBEXResultStatusPair<IEnumerable<TaskListData>> ttasks) =>
                        {
                            if (status == PQZStatus.OK)
                            {
                                var all = dt.GetLoggedTasks(validComponents, server.Tags);
                                var rest = dt.GetTasks(validComponents, server.Tags);
                                callback(all, status, serverKey);
                            }
                        });  // sends a new request for the new range
                }
            }
        }

        /// <summary>
        /// Awaitable form: writes the new range onto the current data source, validates the
        /// components, fetches the range with GetTasksOfServer and returns the cached runs of the
        /// valid components. The data source must already exist; this method does not create one.
        /// </summary>
        public async Task<Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>> GetLoggedTasksByComponents(ServerCompositeKey serverKey, IEnumerable<Guid> components, DateTime start, DateTime end)
        {
            TaskDataSource dt = _currentDS;

            // The range is set before the fetch because GetTasksOfServer builds its request from
            // dt.Start and dt.End.
            dt.Start = start;
            dt.End = end;

            IEnumerable<Guid> validComponents;
            PQZStatus vstatus = ValidateComponents(components, serverKey, out validComponents);
            if (vstatus != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>(vstatus, null, serverKey);
            }

            TasksAndResults res = await this.GetTasksOfServer(serverKey, validComponents, dt);
            if (res.Status != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>(res.Status, null, serverKey);
            }

            Server server = _dataService.GetServer(serverKey);
            var all = dt.GetLoggedTasks(validComponents, server.Tags);

            return new Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>(res.Status, all, serverKey);
        }

        /// <summary>
        /// Collects the requested components whose database status is Load into validComponents and
        /// chooses a status when none qualifies. Components unknown to the server or without a
        /// status are ignored. With at least one Load component, or with none and no flag set, the
        /// result is OK. Otherwise, in order: an Off component with no Close gives
        /// Server_NotLogging, an Open one gives Loading, an Overloaded one gives
        /// RequestToBigDataBase. Example: {Off, Open} gives Server_NotLogging; {Off, Close, Open}
        /// gives Loading.
        /// </summary>
        private PQZStatus ValidateComponents(IEnumerable<Guid> components, ServerCompositeKey serverKey, out IEnumerable<Guid> validComponents)
        {
            List<Guid> vcomps = new List<Guid>();
            // Assigned before any early return, so callers always receive a list, empty on
            // failure.
            validComponents = vcomps;

            Server server = _dataService.GetServer(serverKey);

            if (server == null) { return PQZStatus.UnknownSession; }

            // A null set, such as a tag lookup with no match, is accepted with no components.
            if (components == null) { return PQZStatus.OK; }

            Boolean hasActive = false;
            Boolean pendingForInsert = false;
            Boolean pendingForClear = false;
            Boolean hasComponents = false;
            foreach (Guid id in components)
            {
                Component comp;
                if (server.TryGetComponent(id, out comp))
                {

                    if (comp.DataBaseStatus.HasValue)
                    {
                        switch (comp.DataBaseStatus.Value)
                        {
                            case DataBaseStatus.Load:
                                vcomps.Add(id);
                                break;
                            case DataBaseStatus.Close:
                                pendingForClear = true;
                                break;
                            case DataBaseStatus.Off:
                                hasActive = true;
                                break;
                            case DataBaseStatus.Open:
                                pendingForInsert = true;
                                break;
                            case DataBaseStatus.Overloaded:
                                hasComponents = true;
                                break;
                        }
                    }
                }
            }

            if (vcomps.Count == 0)
            {
                if (hasActive && !pendingForClear)
                {
                    return PQZStatus.Server_NotLogging;
                }
                else if (pendingForInsert)
                {
                    return PQZStatus.Loading;
                }
                else if (hasComponents)
                {
                    return PQZStatus.RequestToBigDataBase;
                }
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Completion handler for GetLoggedTasksOfServer; state index 0 is the caller's callback
        /// and index 1 the server key. On success with a matching data source it merges the
        /// response into the cache and passes the freshly parsed runs, not the cache contents, to
        /// the callback. A non-OK status or a data source that no longer matches yields null runs.
        /// </summary>
        void RequestLoggedTasksCallback(FENROBEXResponse response, Guid id, object data, PQZStatus status)
        {
            object[] arr = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)arr[1];
            Action<IEnumerable<TaskLogData>, PQZStatus, ServerCompositeKey> callback = arr[0] as Action<IEnumerable<TaskLogData>, PQZStatus, ServerCompositeKey>;
            if (status != PQZStatus.OK)
            {
                callback(null, status, serverKey);
                return;
            }

            TaskDataSource dt = _currentDS;
            if (_currentDS != null && _currentDS.Equals(serverKey))
            {
                // GetLoggedTasksOfServer adds the task-list record only when the cache was empty,
                // so its presence is detected from the record count.
                bool containTaskLoadRecord = response.RecordsCount > 1;

                var lr = ParseLoggedTasksLoadRecord(response.GetRecord(0));
                FENROBEXResultStatusPair<IEnumerable<TaskListData>> tr;

                if (containTaskLoadRecord)
                {
                    tr = ParseTasksLoadRecord(response.GetRecord(1));
                }
                else
                {
                    tr = new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, PQZStatus.OK);
                }

                dt.SetData(lr.Response, tr.Response);
                callback(lr.Response, status, serverKey);
            }
            else
            {
                callback(null, status, serverKey);
            }
        }

        /// <summary>
        /// Fetches logged runs for the server and range into the current data source and returns
        /// every run it then holds. An empty cache is cleared and also receives the task list in
        /// the same request; a filled cache keeps its tasks and has only its runs cleared and
        /// reloaded. A missing server, a failed request or a data source replaced for another
        /// server during the await all give UnknownSession.
        /// </summary>
        public async Task<Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>> GetLoggedTasksOfServerAsync(ServerCompositeKey serverKey, DateTime startTime, DateTime endTime)
        {
            TaskDataSource dt = _currentDS;
            if (dt == null || !dt.ServerKey.Equals(serverKey))
            {
                dt = new TaskDataSource();
                dt.ServerKey = serverKey;
                _currentDS = dt;
            }
            _currentServer = serverKey;

            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                UILoggerUtils.LogError("TaskService.SetCurrentServer:Server with  " + serverKey + " does not exist", true);
                return new Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>(PQZStatus.UnknownSession, null, serverKey);
            }

            // Decided before the range changes, from whether anything is cached yet.
            bool removeItems = dt.IsEmpty();
            dt.ServerKey = serverKey;

            dt.Start = startTime;
            dt.End = endTime;
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            var configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_START, new TelroLor.PQZDateTime(startTime));
            configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_END, new TelroLor.PQZDateTime(endTime));
            OperationRequestRecord opeRequestLoggedTasks = new OperationRequestRecord(server.ID, OperationType.GetReportsLogDataByTime, configurationParameterAndValueContainer);
            req.AddRecord(opeRequestLoggedTasks);
            // First load: a GetReportsList record is added as index 1 so the task list arrives
            // together with the runs.
            if (removeItems)
            {
                dt.ClearAll();

                OperationRequestRecord opeRequestTasks = new OperationRequestRecord(server.ID, OperationType.GetReportsList, null);
                req.AddRecord(opeRequestTasks);
            }
            else
            {
                // Later loads keep the task list and drop only the runs, which the response
                // replaces.
                dt.ClearLogged();
            }

            FENROBEXResultStatusPair<FENROBEXResponse> result = await _communicationService.RequestAsync(req, server.RootServer.URL);

            if (result.ResponseStatus != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>(PQZStatus.UnknownSession, null, serverKey);
            }

            // Another caller may have replaced or removed the data source while the request was in
            // flight.
            if (_currentDS != null)
            {
                if (_currentDS.ServerKey.Equals(serverKey))
                {
                    bool containTaskLoadRecord = result.Response.RecordsCount > 1;

                    var lr = ParseLoggedTasksLoadRecord(result.Response.GetRecord(0));
                    FENROBEXResultStatusPair<IEnumerable<TaskListData>> tr;

                    if (containTaskLoadRecord)
                    {
                        tr = ParseTasksLoadRecord(result.Response.GetRecord(1));
                    }
                    else
                    {
                        tr = new FENROBEXResultStatusPair<IEnumerable<TaskListData>>(null, PQZStatus.OK);
                    }

                    dt.SetData(lr.Response, tr.Response);

                    // Returns all cached runs of the server, not filtered by component.
                    return new Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>(PQZStatus.OK, dt.GetLoggedTasks(), serverKey);
                }
            }

            return new Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>(PQZStatus.UnknownSession, null, serverKey);
        }

        /// <summary>
        /// Callback form of GetLoggedTasksOfServerAsync with the same cache handling and request
        /// shape, but sent through the callback overload of RequestAsync, so the method returns at
        /// once and RequestLoggedTasksCallback finishes the work. A missing server is reported as
        /// NetworkError through the callback.
        /// </summary>
        public void GetLoggedTasksOfServer(ServerCompositeKey serverKey, DateTime startTime, DateTime endTime, Action<IEnumerable<TaskLogData>, PQZStatus, ServerCompositeKey> callback)
        {
            TaskDataSource dt = _currentDS;
            if (dt == null || !dt.ServerKey.Equals(serverKey))
            {
                dt = new TaskDataSource();
                dt.ServerKey = serverKey;
                _currentDS = dt;
            }

            _currentServer = serverKey;

            Server server = _dataService.GetServer(serverKey);

            if (server == null)
            {
                callback(null, PQZStatus.NetworkError, serverKey);
                _logger.Log("TaskService.SetCurrentServer:Server with  " + serverKey + " does not exist", Category.Debug, Priority.Medium);
                return;
            }

            bool removeItems = dt.IsEmpty();
            dt.ServerKey = serverKey;
            dt.Start = startTime;
            dt.End = endTime;
            // Read back by index in RequestLoggedTasksCallback: 0 the callback, 1 the server key.
            object[] states = new object[] { callback, serverKey };
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            var configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_START, new TelroLor.PQZDateTime(startTime));
            configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_END, new TelroLor.PQZDateTime(endTime));
            OperationRequestRecord opeRequestLoggedTasks = new OperationRequestRecord(server.ID, OperationType.GetReportsLogDataByTime, configurationParameterAndValueContainer);
            req.AddRecord(opeRequestLoggedTasks);
            if (removeItems)
            {
                dt.ClearAll();
                OperationRequestRecord opeRequestTasks = new OperationRequestRecord(server.ID, OperationType.GetReportsList, null);
                req.AddRecord(opeRequestTasks);
            }
            else
            {
                dt.ClearLogged();
            }


            _communicationService.RequestAsync(req, server.RootServer.URL, RequestLoggedTasksCallback, states);
        }
        #endregion

        #region Tasks Operations

        /// <summary>
        /// Deletes several tasks in one blocking request with one DeleteReport record per task and
        /// reports a status per task. Before mainCallback runs it refetches the cached range so the
        /// cache reflects the deletions. A missing or logged-out server and any exception report
        /// NetworkError with no list; a non-OK transport status is passed through with no list.
        /// </summary>
        public void DeleteTasks(ServerCompositeKey serverKey, IEnumerable<Guid> tasks, Action<PQZStatus, IEnumerable<Tuple<Guid, PQZStatus>>> mainCallback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server != null && server.ConnectionState == ConnectionState.LoggedIn)
            {
                try
                {
                    // Maps each record's position in the request to its task ID, so response
                    // record i can be matched back to the task it deletes.
                    Dictionary<int, Guid> _taskMap = new Dictionary<int, Guid>();
                    FENROBEXRequest req = BuildDeleteTaskRequest(server, tasks, _taskMap);

                    FENROBEXResultStatusPair<FENROBEXResponse> result = _communicationService.Request(req, serverKey.RootURL);
                    if (result.ResponseStatus == PQZStatus.OK)
                    {
                        List<Tuple<Guid, PQZStatus>> results = ParseOperationTasksResults(_taskMap, result);

                        TaskDataSource dt = _currentDS;
                        // The refresh runs only when a range has been loaded; it keeps the
                        // existing cache (haveToReloadTasks false), runs synchronously
                        // (requestAsync false), and TaskRefreshCallback publishes any differences.
                        if (dt != null && !dt.IsEmpty())
                        {
                            // State read by TaskRefreshCallback: index 0 the server, indexes 1 and
                            // 2 the range at the time of the request.
                            object[] states = new object[] { server, dt.Start.Value, dt.End.Value };
                            SendRetrieveAllTasksRequest(server, states, dt, TaskRefreshCallback, false, false);
                        }

                        mainCallback(result.ResponseStatus, results);
                    }
                    else
                    {
                        mainCallback(result.ResponseStatus, null);
                    }
                }
                catch (Exception ex)
                {
                    mainCallback(PQZStatus.NetworkError, null);
                    UILoggerUtils.LogException(ex, false);
                }
            }
            else
            {
                mainCallback(PQZStatus.NetworkError, null);
            }
        }

        /// <summary>
        /// Adds one DeleteReport record per task ID, carrying the ID as a string under STD_TASK_ID,
        /// and records position to ID in _taskMap. Example: tasks {A, B} give records 0 and 1 and
        /// the map {0: A, 1: B}. An empty sequence yields a request with no records and an empty
        /// map.
        /// </summary>
        static FENROBEXRequest BuildDeleteTaskRequest(Server server, IEnumerable<Guid> tasks, Dictionary<int, Guid> _taskMap)
        {
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            int i = 0;
            foreach (var taskID in tasks)
            {
                ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
                pv.AddParamWithValue(StandardConfigurationEnum.STD_TASK_ID, taskID.ToString());
                OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.DeleteReport, pv);
                req.AddRecord(deleteRecord);
                _taskMap[i] = taskID;
                i++;
            }

            return req;
        }

        /// <summary>
        /// Walks the response records by position and pairs each with the task at that position in
        /// _taskMap. Error records contribute their status and operation responses their operation
        /// status; records of other types, and positions with no mapped task, are left out, so the
        /// list can be shorter than the task set.
        /// </summary>
        static List<Tuple<Guid, PQZStatus>> ParseOperationTasksResults(Dictionary<int, Guid> _taskMap, FENROBEXResultStatusPair<FENROBEXResponse> result)
        {
            List<Tuple<Guid, PQZStatus>> results = new List<Tuple<Guid, PQZStatus>>();
            for (int i = 0; i < result.Response.RecordsCount; i++)
            {
                Guid taskId;
                if (_taskMap.TryGetValue(i, out taskId))
                {
                    FENROBEXRecordBase prb = result.Response.GetRecord(i);
                    if (prb is ErrorRecord)
                    {
                        ErrorRecord er = prb as ErrorRecord;
                        results.Add(new Tuple<Guid, PQZStatus>(taskId, er.Status));
                    }
                    else if (prb is OperationResponseRecord)
                    {
                        OperationResponseRecord orp = prb as OperationResponseRecord;
                        results.Add(new Tuple<Guid, PQZStatus>(taskId, orp.Status));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Sends a single RunReport request and blocks until it returns; the response is not
        /// examined, so the caller learns nothing of the outcome, and a missing server sends
        /// nothing.
        /// </summary>
        public void RunTask(ServerCompositeKey serverKey, Guid taskID)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
                pv.AddParamWithValue(StandardConfigurationEnum.TaskGuid, taskID.ToString());
                OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.RunReport, pv);
                req.AddRecord(deleteRecord);
                _communicationService.Request(req, serverKey.RootURL);
            }
        }

        /// <summary>
        /// Sends the caller's whole configuration container as one AddNewReport record and returns
        /// the raw response for the caller to interpret. With no server, an empty response with
        /// UnknownSession is returned.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<FENROBEXResponse>> CreateNewTask(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                OperationRequestRecord deleteRecord = new OperationRequestRecord(null, OperationType.AddNewReport, taskConfiguration);
                req.AddRecord(deleteRecord);
                return await _communicationService.RequestAsync(req, serverKey.RootURL);
            }

            return new FENROBEXResultStatusPair<FENROBEXResponse>(new FENROBEXResponse(), PQZStatus.UnknownSession);
        }

        /// <summary>
        /// Requests the stored configuration of one task without waiting;
        /// RequestTaskConfigurationsCallback merges it into clientConfigurations and returns the
        /// resulting XML text through configurationsCallback. A missing server is reported at once
        /// as NetworkError with an empty string.
        /// </summary>
        public void GetTaskConfigurations(ServerCompositeKey serverKey, Guid task, ConfigurationParameterAndValueContainer clientConfigurations, Action<PQZStatus, String> configurationsCallback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                configurationsCallback(PQZStatus.NetworkError, String.Empty);
                _logger.Log("TaskService.SetCurrentServer:Server with  " + serverKey + " does not exist", Category.Debug, Priority.Medium);
                return;
            }

            // Read back by index in RequestTaskConfigurationsCallback: 0 the callback, 1 the
            // server key, 2 the client configuration container.
            object[] states = new object[] { configurationsCallback, serverKey, clientConfigurations };
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
            pv.AddParamWithValue(StandardConfigurationEnum.TaskGuid, task.ToString());
            OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.GetReportConfigurations, pv);
            req.AddRecord(deleteRecord);
            _communicationService.RequestAsync(req, server.RootServer.URL, RequestTaskConfigurationsCallback, states);
        }

        /// <summary>
        /// Awaitable form of the same GetReportConfigurations request; it returns the raw response
        /// for the caller to parse, or an empty response with UnknownSession when the server is
        /// missing.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<FENROBEXResponse>> GetTaskConfigurationAsync(ServerCompositeKey serverKey, Guid task)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
                pv.AddParamWithValue(StandardConfigurationEnum.TaskGuid, task.ToString());
                OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.GetReportConfigurations, pv);
                req.AddRecord(deleteRecord);
                return await _communicationService.RequestAsync(req, server.RootServer.URL);
            }

            return new FENROBEXResultStatusPair<FENROBEXResponse>(new FENROBEXResponse(), PQZStatus.UnknownSession);
        }

        /// <summary>
        /// A non-OK status is reported with an empty string, and so is a first record that is not
        /// an operation response or holds no values, then with OperationFailed. Otherwise the
        /// server's values are added to the container passed into GetTaskConfigurations, so the
        /// caller's own object grows, and the merged container is written out by
        /// PQZxmlWriter.WriteParameterAndValueContainer.
        /// </summary>
        private void RequestTaskConfigurationsCallback(FENROBEXResponse response, Guid id, object data, PQZStatus status)
        {

            object[] arr = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)arr[1];
            Action<PQZStatus, String> configurationChanged = arr[0] as Action<PQZStatus, String>;
            ConfigurationParameterAndValueContainer clientConfigurations = arr[2] as ConfigurationParameterAndValueContainer;

            if (status != PQZStatus.OK)
            {
                configurationChanged(status, String.Empty);
                return;
            }

            OperationResponseRecord opres = response.GetRecords().First() as OperationResponseRecord;
            if (opres == null || opres.OperationConfigurationResult.Count == 0)
            {
                configurationChanged(PQZStatus.OperationFailed, String.Empty);
                return;
            }

            // now that we know the configurations of task , we need to get all of it's dependent configurations which are not task configs
            clientConfigurations.AddRange(opres.OperationConfigurationResult);
            String rawData = PQZxmlWriter.WriteParameterAndValueContainer(clientConfigurations, false, false, null);
            configurationChanged(PQZStatus.OK, rawData);
        }

        /// <summary>
        /// Deletes one task in a blocking request and returns only the transport status; the
        /// per-record result is not inspected. DeleteMode is sent as false alongside the task ID. A
        /// missing server gives NetworkError.
        /// </summary>
        public PQZStatus DeleteTask(ServerCompositeKey serverKey, Guid task)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
                pv.AddParamWithValue(StandardConfigurationEnum.STD_TASK_ID, task.ToString());
                pv.AddParamWithValue(StandardConfigurationEnum.DeleteMode, false);
                OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.DeleteReport, pv);
                req.AddRecord(deleteRecord);
                return _communicationService.Request(req, serverKey.RootURL).ResponseStatus;
            }

            return PQZStatus.NetworkError;
        }

        /// <summary>
        /// Blocking StopRunningReport request for one task; returns the transport status, or
        /// NetworkError when the server is missing.
        /// </summary>
        public PQZStatus StopTask(ServerCompositeKey serverKey, Guid task)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
                pv.AddParamWithValue(StandardConfigurationEnum.TaskGuid, task.ToString());
                OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.StopRunningReport, pv);
                req.AddRecord(deleteRecord);
                return _communicationService.Request(req, serverKey.RootURL).ResponseStatus;
            }

            return PQZStatus.NetworkError;
        }

        /// <summary>
        /// Runs several tasks in one blocking request with one RunReport record per task, matching
        /// response records back to tasks by position as ParseOperationTasksResults does for
        /// deletion. On success the cached range is refetched synchronously before
        /// taskRunningCallback receives the per-task statuses. Any non-OK transport status, a
        /// missing server or a logged-out one is reported as NetworkError with no list.
        /// </summary>
        public void RunTasks(ServerCompositeKey serverKey, IEnumerable<Guid> tasks, Action<PQZStatus, IEnumerable<Tuple<Guid, PQZStatus>>> taskRunningCallback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server != null && server.ConnectionState == ConnectionState.LoggedIn)
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                // Position-to-ID map, filled in the same order the records are added.
                Dictionary<int, Guid> _taskMap = new Dictionary<int, Guid>();
                int i = 0;
                foreach (var taskID in tasks)
                {
                    ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
                    pv.AddParamWithValue(StandardConfigurationEnum.TaskGuid, taskID.ToString());
                    OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.RunReport, pv);
                    req.AddRecord(deleteRecord);
                    _taskMap[i] = taskID;
                    i++;
                }

                FENROBEXResultStatusPair<FENROBEXResponse> rsp = _communicationService.Request(req, serverKey.RootURL);
                if (rsp.ResponseStatus == PQZStatus.OK)
                {

                    List<Tuple<Guid, PQZStatus>> results = new List<Tuple<Guid, PQZStatus>>();
                    // Reuses i from the building loop, reset to 0, to walk the response.
                    for (i = 0; i < rsp.Response.RecordsCount; i++)
                    {
                        Guid taskId;
                        if (_taskMap.TryGetValue(i, out taskId))
                        {
                            FENROBEXRecordBase prb = rsp.Response.GetRecord(i);
                            if (prb is ErrorRecord)
                            {
                                ErrorRecord er = prb as ErrorRecord;
                                results.Add(new Tuple<Guid, PQZStatus>(taskId, er.Status));
                            }
                            else if (prb is OperationResponseRecord)
                            {
                                OperationResponseRecord orp = prb as OperationResponseRecord;
                                results.Add(new Tuple<Guid, PQZStatus>(taskId, orp.Status));
                            }
                        }
                    }

                    TaskDataSource dt = _currentDS;
                    if (dt != null)
                    {
                        if (dt.Equals(serverKey) && !dt.IsEmpty())
                        {
                            object[] states = new object[] { server, dt.Start.Value, dt.End.Value };
                            // Runs synchronously, so any cache update is done before
                            // taskRunningCallback is called below.
                            SendRetrieveAllTasksRequest(server, states, dt, TaskRefreshCallback, false, false);
                        }
                    }

                    taskRunningCallback(rsp.ResponseStatus, results);
                }
                else
                {
                    taskRunningCallback(PQZStatus.NetworkError, null);
                }
            }
            else
            {
                taskRunningCallback(PQZStatus.NetworkError, null);
            }
        }

        /// <summary>
        /// Deletes one stored result by its numeric ID and returns the most specific status
        /// available: the transport status if the request failed, an error record's status, the
        /// operation status, or NetworkError when the first record is missing or of another type. A
        /// missing or logged-out server gives NetworkError without a request.
        /// </summary>
        public PQZStatus DeleteTaskResult(ServerCompositeKey serverKey, long taskResultID)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null || server.ConnectionState != ConnectionState.LoggedIn) { return PQZStatus.NetworkError; }

            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            ConfigurationParameterAndValueContainer pv = new ConfigurationParameterAndValueContainer();
            pv.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RESULT_ID, taskResultID);
            OperationRequestRecord deleteRecord = new OperationRequestRecord(server.ID, OperationType.DeleteReportResult, pv);
            req.AddRecord(deleteRecord);
            FENROBEXResultStatusPair<FENROBEXResponse> result = _communicationService.Request(req, serverKey.RootURL);
            if (result.ResponseStatus != PQZStatus.OK) { return result.ResponseStatus; }

            FENROBEXRecordBase rec = result.Response.GetRecord(0);

            if (rec == null) { return PQZStatus.NetworkError; }

            if (rec is ErrorRecord) { return (rec as ErrorRecord).Status; }

            OperationResponseRecord operationResponse = rec as OperationResponseRecord;
            if (operationResponse == null) { return PQZStatus.NetworkError; }

            if (operationResponse.Status != PQZStatus.OK) { return operationResponse.Status; }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Completion handler for the refreshes started by DeleteTasks and RunTasks. It ignores a
        /// failed request, a data source that no longer belongs to the server, and a range that
        /// moved since the request, compared with the bounds stored in state. Otherwise it merges
        /// both lists into the cache and publishes TasksUpdatesEvent when SetData reports a change;
        /// compliance codes are not refreshed here.
        /// </summary>
        private void TaskRefreshCallback(FENROBEXResponse response, Guid id, object data, PQZStatus status)
        {
            object[] arr = data as object[];
            Server server = (Server)arr[0];
            DateTime startTime = (DateTime)arr[1];
            DateTime endTime = (DateTime)arr[2];

            if (status != PQZStatus.OK) { return; }

            TaskDataSource dt = _currentDS;
            if (dt != null && _currentDS.Equals(server.GetServerCompositeKey()))
            {
                if (!dt.Start.HasValue || !dt.End.HasValue) { return; }

                if (!dt.WithinTheSameRange(startTime, endTime)) { return; }

                // Record indexes follow CreateGetTasksRequest: 0 the logged runs, 1 the task list.
                var logged_tasks_res = ParseLoggedTasksLoadRecord(response.GetRecord(0));
                var tasks_res = ParseTasksLoadRecord(response.GetRecord(1));

                if (logged_tasks_res.ResponseStatus == PQZStatus.OK && tasks_res.ResponseStatus == PQZStatus.OK)
                {
                    UILoggerUtils.Log("Refresh task . " + tasks_res.Response.Count() + " tasks arrived", LogLevel.Warning, false);
                    TasksDiffResult? res = dt.SetData(logged_tasks_res.Response, tasks_res.Response);

                    if (res.HasValue)
                    {

                        UILoggerUtils.Log("Refresh task . New refresh arrived", LogLevel.Warning, false);

                        _eventAggregator.GetEvent<TasksUpdatesEvent>().Publish(new TasksUpdateEventArgs(res.Value, server.GetServerCompositeKey()));
                    }
                }

            }
        }

        #endregion

        #region AddIN Management


        /// <summary>
        /// Refreshes the client add-in pipeline from the server's pipeline folder when that folder
        /// exists: the old client copy is deleted, the parent folder ensured, the server folder
        /// copied recursively, and AddInStore.Update rebuilds the pipeline cache, its returned
        /// warnings being logged. Copy failures are logged and do not stop the next step, which
        /// ensures the client Tasks folder exists because Init and InitAddonsAfterDownload check
        /// for it.
        /// </summary>
        private void InitUIPipeline()
        {
            try
            {
                String serverPipeLine = GetServerPipelineFolder();
                String localClientPipeline = GetLocaClientlPipeLine();
                try
                {
                    if (Directory.Exists(serverPipeLine))
                    {
                        if (Directory.Exists(localClientPipeline))
                        {
                            // Removed first so DirectoryCopy, which does not overwrite files,
                            // never meets an existing file.
                            Directory.Delete(localClientPipeline, true);
                        }
                        // Only the default client add-in folder is ensured here; when
                        // CustomAddonPath is set the pipeline target lies under that path instead.
                        String parent = GetAddonUIFolder();
                        if (!Directory.Exists(parent))
                        {
                            Directory.CreateDirectory(parent);
                        }

                        DirectoryCopy(serverPipeLine, localClientPipeline, true);

                        foreach (String s in AddInStore.Update(localClientPipeline))
                        {
                            UILoggerUtils.Log(s, LogLevel.Warning, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }

                String taskFolder = GetClientTaskUIFolder();
                if (!Directory.Exists(taskFolder))
                {
                    Directory.CreateDirectory(taskFolder);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Resolves the wizard view for a task code and version, trying cheaper sources first: the
        /// activated-view map, then a cached add-in token, then getting the files (copied from the
        /// local server's folder or downloaded in chunks from a remote one), scanning them with
        /// InitAddonsAfterDownload and checking the map again. Progress text goes to
        /// uploadTaskCallback when given and is also published as TaskUploadEvent. Any exception
        /// gives NetworkError with no view.
        /// </summary>
        public async Task<Tuple<PQZStatus, TaskUIFactory_HostView>> GetTaskUIAsync(String taskTypeCode, String taskVersion, ServerCompositeKey serverKey, Action<string> uploadTaskCallback)
        {
            try
            {
                TaskUICompositeKey taskUIKey = new TaskUICompositeKey(taskTypeCode, taskVersion);
                TaskUIFactory_HostView hostUI = null;

                // Wraps the optional caller callback so every progress message also reaches
                // TaskUploadEvent subscribers.
                Action<string> uploadCallback = (s) =>
                {
                    if (uploadTaskCallback != null)
                    {
                        uploadTaskCallback(s);
                    }
                    _eventAggregator.GetEvent<TaskUploadEvent>().Publish(new TaksUploadEventArgs(s));
                };

                if (TryGetHostUI(taskUIKey, out hostUI))
                {
                    return new Tuple<PQZStatus, TaskUIFactory_HostView>(PQZStatus.OK, hostUI);
                }

                // The background scan in Init may be about to register this view; answering busy
                // avoids a second activation or download in parallel.
                if (_isInTasksInitialization)
                {
                    return new Tuple<PQZStatus, TaskUIFactory_HostView>(PQZStatus.TaskResolveRequestToBusy, null); // avoid request twice
                }

                AddInToken token;
                if (_firstLoadedTokens.TryGetValue(taskUIKey, out token))
                {
                    uploadCallback(TranslationManager.Instance.TranslateOrSetDefault("Schedule_StartLoadingTaskFromCache", "Start loading task from cache..."));
                    // This Activate overload loads the add-in into a new application domain named
                    // after the key; Init(null, null) is called on the view, as the scans do,
                    // before it is cached in the map.
                    hostUI = token.Activate<TaskUIFactory_HostView>(AddInSecurityLevel.FullTrust, taskUIKey.ToString());
                    hostUI.Init(null, null);
                    _taskUIConfigurationMap[taskUIKey] = hostUI;
                    return new Tuple<PQZStatus, TaskUIFactory_HostView>(PQZStatus.OK, hostUI);
                }
                Server server = _dataService.GetServer(serverKey);

                UILoggerUtils.Log("Start download UI addons", LogLevel.Info, false);
                PQZStatus taskUIRecordExtractionStatus;
                // The local server's add-in files are on this machine, so they are copied from
                // disk instead of downloaded.
                if (server == _dataService.GetLocalServer())
                {
                    taskUIRecordExtractionStatus = await this.CopyAddonsFromLocalServer(taskTypeCode, taskVersion);
                }
                else
                {
                    taskUIRecordExtractionStatus = await UploadAddonFromServer(taskTypeCode, taskVersion, server, uploadCallback);
                }

                UILoggerUtils.Log("Finished download UI addons", LogLevel.Info, false);
                if (taskUIRecordExtractionStatus != PQZStatus.OK)
                {
                    return new Tuple<PQZStatus, TaskUIFactory_HostView>(taskUIRecordExtractionStatus, null);
                }

                uploadCallback(TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeploynigTaskUIServerMsg", "Deploying task wizard..."));
                UILoggerUtils.Log("Start scan  UI addons", LogLevel.Info, false);
                // Rescans the client Tasks folder so the newly placed files are found and the
                // matching view is activated into the map.
                if (InitAddonsAfterDownload(taskTypeCode, taskVersion).Item1 != PQZStatus.OK)
                {
                    UILoggerUtils.Log("Init addon pipleline failed , unable to deploy wizard", LogLevel.Info, false);
                    return new Tuple<PQZStatus, TaskUIFactory_HostView>(PQZStatus.NetworkError, null);
                }

                // InitAddonsAfterDownload reports OK even when no matching add-in was found, so
                // success is decided by this lookup.
                if (TryGetHostUI(taskUIKey, out hostUI))
                {
                    UILoggerUtils.Log("UI resolved ,starting up wizard", LogLevel.Info, false);
                    uploadCallback(TranslationManager.Instance.TranslateOrSetDefault("Schedule_LoadingTaskUIServerMsg", "Staring up task wizard..."));
                    return new Tuple<PQZStatus, TaskUIFactory_HostView>(PQZStatus.OK, hostUI);
                }

                UILoggerUtils.Log("Scanning failed , unable to deploy wizard", LogLevel.Info, false);
                return new Tuple<PQZStatus, TaskUIFactory_HostView>(PQZStatus.NetworkError, null);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
                return new Tuple<PQZStatus, TaskUIFactory_HostView>(PQZStatus.NetworkError, null);
            }

        }

        /// <summary>
        /// Downloads the wizard package for taskTypeCode in chunks of
        /// UI_INSTALLATION_DOWNLOAD_CHANK_SIZE bytes, accumulating them in memory, then extracts
        /// the archive into the task's client folder. The loop stops on the first chunk shorter
        /// than the chunk size. A failed round returns the transport or error-record status, a
        /// malformed response or extraction failure NetworkError, and receiving nothing
        /// TaskTypeIsUnknown. taskVersion only names the target folder.
        /// </summary>
        private async Task<PQZStatus> UploadAddonFromServer(String taskTypeCode, String taskVersion, Server server, Action<String> uploadCallback)
        {
            List<byte> bytes = new List<byte>();
            bool isDownloadFinished = false;
            long offset = 0;

            while (!isDownloadFinished)
            {
                ConfigurationParameterAndValueContainer configurationParameterAndValue = new ConfigurationParameterAndValueContainer();
                configurationParameterAndValue.AddParamWithValue(StandardConfigurationEnum.ADD_ON_GUID, taskTypeCode);
                configurationParameterAndValue.AddParamWithValue(StandardConfigurationEnum.OFFSET, offset);
                configurationParameterAndValue.AddParamWithValue(StandardConfigurationEnum.CHUNK_SIZE, UI_INSTALLATION_DOWNLOAD_CHANK_SIZE);

                // offset now marks the end of the chunk being requested, and the progress
                // percentage below is computed from this advanced value.
                offset += UI_INSTALLATION_DOWNLOAD_CHANK_SIZE;
                OperationRequestRecord opRecordRecord = new OperationRequestRecord(null, OperationType.GetReportUI, configurationParameterAndValue);
                FENROBEXRequest reqd = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                reqd.AddRecord(opRecordRecord);


                FENROBEXResultStatusPair<FENROBEXResponse> result = await _communicationService.RequestAsync(reqd, server.URL);

                if (result.ResponseStatus != PQZStatus.OK)
                {
                    return result.ResponseStatus;
                }

                FENROBEXRecordBase rec = result.Response.GetRecord(0);
                if (rec is ErrorRecord)
                {
                    return (rec as ErrorRecord).Status;
                }

                OperationResponseRecord orr = result.Response.GetRecord(0) as OperationResponseRecord;

                ListValuesContainer<byte> data = null;
                if (orr == null)
                {
                    UILoggerUtils.LogError("TaskService.GetUITaskObjectAsync :Invalid record", false);
                    return PQZStatus.NetworkError;
                }
                else
                {
                    if (!orr.OperationConfigurationResult.TryGetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.TASK_UI, out data))
                    {
                        UILoggerUtils.LogError("TaskService.GetUITaskObjectAsync :No data", false);
                        return PQZStatus.NetworkError;
                    }

                    long totalSize;
                    // Progress is shown only when the server reports a non-zero total length;
                    // otherwise a generic downloading message is used.
                    if (orr.OperationConfigurationResult.TryGetConfigurationValue<long>(StandardConfigurationEnum.DATA_FILE_LENGTH, out totalSize) && totalSize != 0)
                    {
                        String messageFormat = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DownloadTaskUIServerProgressMsg", "First time downloading task wizard from server: {0}% downloaded");
                        // Example with totalSize 12,000,000: after the first chunk offset is
                        // 5,242,880, giving 43.69; after the second 10,485,760, giving 87.38;
                        // after the third 15,728,640, giving 131.07, so the finished message is
                        // shown instead.
                        double precent = Math.Round((double)offset / totalSize * 100, 2);
                        if (precent < 100)
                        {
                            uploadCallback(String.Format(messageFormat, precent));
                        }
                        else
                        {
                            uploadCallback(TranslationManager.Instance.TranslateOrSetDefault("Schedule_UploadTaskUIServerMsgFinishUpload", "Finished to download task wizard,start to deploy"));
                        }
                    }
                    else
                    {
                        uploadCallback(TranslationManager.Instance.TranslateOrSetDefault("Schedule_DownloadingTaskUIServerMsg", "Downloading task wizard..."));
                    }
                    bytes.AddRange(data);

                    // A full chunk means more may follow; when the package size is an exact
                    // multiple of the chunk size, another request is sent and the loop ends only
                    // when a shorter reply arrives.
                    if (data.Count < UI_INSTALLATION_DOWNLOAD_CHANK_SIZE)
                    {
                        isDownloadFinished = true;
                    }
                }
            }

            if (bytes.Count > 0)
            {
                // GetTaskUIFolder requires the code and version to resolve inside the client Tasks
                // folder; a name resolving elsewhere throws ArgumentException, which
                // GetTaskUIAsync turns into NetworkError.
                string fileName = GetTaskUIFolder(taskTypeCode, taskVersion);
                try
                {
                    FilesCompressor.ExtractZipDataAndCreateFile(bytes.ToArray(), fileName);
                }
                catch (Exception ex)
                {
                    uploadCallback(ex.Message);
                    UILoggerUtils.LogException(ex, false);
                    UILoggerUtils.Log("Failed to uzip files to " + fileName + " dowload UI  failed", LogLevel.Error, false);
                    return PQZStatus.NetworkError;
                }

                return PQZStatus.OK;
            }

            UILoggerUtils.Log("Failed to dowload files", LogLevel.Error, false);
            return PQZStatus.TaskTypeIsUnknown;
        }

        /// <summary>
        /// Uses the Visual Basic FileSystem helper, which copies the whole folder tree from source
        /// to target, subfolders included.
        /// </summary>
        private void CopyDirectory(String sourceDirectory, String targetDirectory)
        {
            Computer computer = new Computer();
            computer.FileSystem.CopyDirectory(sourceDirectory, targetDirectory);
        }

        /// <summary>
        /// Copies the task's add-in folder from the local server's add-in area into the client task
        /// folder on a thread-pool thread. The target folder is created first; a missing source
        /// gives TaskTypeIsUnknown, and a copy exception gives NetworkError after logging.
        /// </summary>
        private async Task<PQZStatus> CopyAddonsFromLocalServer(String taskTypeCode, String taskVersion)
        {
            String taskTargetFolder = GetTaskUIFolder(taskTypeCode, taskVersion);
            String taskSourceFolder = GetTaskUIServerFolder(taskTypeCode, taskVersion);

            if (!Directory.Exists(taskTargetFolder))
            {
                Directory.CreateDirectory(taskTargetFolder);
            }

            if (!Directory.Exists(taskSourceFolder))
            {
                return PQZStatus.TaskTypeIsUnknown;
            }
            return (await Task.Run(() =>
                {
                    PQZStatus status = PQZStatus.OK;
                    try
                    {
                        this.CopyDirectory(taskSourceFolder, taskTargetFolder);
                    }
                    catch (Exception ex)
                    {
                        status = PQZStatus.NetworkError;
                        UILoggerUtils.LogException(ex, false);
                    }

                    return status;
                }));
        }

        /// <summary>
        /// Builds the server add-in Tasks folder plus the task code, checked by CombineInsideFolder
        /// to resolve beneath that folder.
        /// </summary>
        private string GetTaskUIServerFolder(String taskTypeCode, String taskVersion)
        {
            return CombineInsideFolder(Path.Combine(_baseFolderName, SERVER_ADDONS_FOLDER, TASKS_FOLDER), taskTypeCode);
        }

        /// <summary>
        /// Scans the client Tasks folder for wizard add-ins and activates the one whose name and
        /// version match, if it is not already in the map, stopping after that activation. If the
        /// folder is missing, InitUIPipeline runs once to create it, and AddOnNotConfigured is
        /// returned if it is still missing. Otherwise the status is OK whether or not a match was
        /// found, and activation errors are only logged.
        /// </summary>
        Tuple<PQZStatus, string> InitAddonsAfterDownload(String taskTypeCode, String version)
        {
            String pipeLine = GetLocaClientlPipeLine();
            String addOnFolder = GetClientTaskUIFolder();
            if (!Directory.Exists(addOnFolder))
            {
                InitUIPipeline();
                addOnFolder = GetClientTaskUIFolder();
                if (!Directory.Exists(addOnFolder))
                {
                    return new Tuple<PQZStatus, string>(PQZStatus.AddOnNotConfigured, "Add-on pipelie folder doesn't exist");
                }
            }
            // UpdateAddIns refreshes the add-in cache for this folder and returns warning strings,
            // which are logged here and again below.
            String[] add_in_removals = AddInStore.UpdateAddIns(addOnFolder);
            foreach (String t in add_in_removals)
            {
                UILoggerUtils.Log("Loading task pipeline: " + t, LogLevel.Warning, false);
            }

            ICollection<AddInToken> tokens = AddInStore.FindAddIns(typeof(TaskUIFactory_HostView), pipeLine, addOnFolder);

            // log Error
            foreach (String atr in add_in_removals)
            {
                _logger.Log(atr, Category.Warn, Priority.Low);
            }

            foreach (AddInToken token in tokens)
            {
                try
                {
                    // Token name and version must equal the requested code and version exactly, as
                    // strings.
                    if (token.Name == taskTypeCode && token.Version == version)
                    {
                        TaskUICompositeKey key = new TaskUICompositeKey(token.Name, token.Version);
                        if (!_taskUIConfigurationMap.ContainsKey(key))
                        {
                            TaskUIFactory_HostView t = token.Activate<TaskUIFactory_HostView>(AddInSecurityLevel.FullTrust, key.ToString());
                            t.Init(null, null);
                            _taskUIConfigurationMap[key] = t;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }

            return new Tuple<PQZStatus, string>(PQZStatus.OK, "Add-on pipelie folder doesn't exist");
        }

        /// <summary>
        /// Asks the server for its ClientTaskProtocolGroups setting with an instant configuration
        /// request and returns at once; GetTaskGroupsCallback delivers the group names. A missing
        /// server throws ArgumentException instead of reporting a status.
        /// </summary>
        public void GetTaskGroupsSupported(ServerCompositeKey serverKey, Action<PQZStatus, List<String>> callback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                throw new ArgumentException("Server is not exist");
            }


            List<ConfigurationParameterBase> configurations = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase confBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ClientTaskProtocolGroups);
            configurations.Add(confBase);
            GetInstantConfigurationRecord getConfigurationRequest = new GetInstantConfigurationRecord(server.ID, configurations);
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            req.AddRecord(getConfigurationRequest);
            // The callback is read from index 1; index 0 holds the server key.
            object[] states = new object[] { serverKey, callback };
            _communicationService.RequestAsync(req, server.URL, GetTaskGroupsCallback, states);
        }

        /// <summary>
        /// A transport failure becomes NetworkError, an error record passes on its own status, an
        /// instant configuration record with values is converted to strings, and anything else is
        /// NetworkError.
        /// </summary>
        void GetTaskGroupsCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            Action<PQZStatus, List<String>> callback = (state as object[])[1] as Action<PQZStatus, List<String>>;
            if (status != PQZStatus.OK)
            {
                callback(PQZStatus.NetworkError, null);
            }
            else
            {
                FENROBEXRecordBase prb = response.GetRecord(0);
                if (prb is ErrorRecord)
                {
                    ErrorRecord er = prb as ErrorRecord;
                    callback(er.Status, null);
                    return;
                }

                InstantConfigurationRecord icr = response.GetRecord(0) as InstantConfigurationRecord;

                if (icr != null && icr.Configuration != null && icr.Configuration.Count > 0)
                {
                    List<string> configurationStrings = ConvertConfigurationsToStrings(icr.Configuration);
                    callback(PQZStatus.OK, configurationStrings);
                }
                else
                {
                    callback(PQZStatus.NetworkError, null);
                }
            }
        }

        /// <summary>
        /// Asks which client task types belong to taskGroup with a GetSupportedClientTasks
        /// operation carrying the group as a string value; the answer comes through
        /// GetTaskTypesCallback. A missing server throws ArgumentException.
        /// </summary>
        public void GetTaskTypesSupported(ServerCompositeKey serverKey, String taskGroup, Action<PQZStatus, List<String>> callback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                throw new ArgumentException("Server is not exist");
            }

            ConfigurationParameterAndValueContainer confs = new ConfigurationParameterAndValueContainer();

            StandardConfiguration sc = new StandardConfiguration(StandardConfigurationEnum.ClientTaskProtocolGroup, FENROBEXType.STRING);
            FENROBEXValue<string> value = new FENROBEXValue<string>(taskGroup, FENROBEXType.STRING);
            confs.Add(sc, value);

            OperationRequestRecord getConfigurationRequest = new OperationRequestRecord(null, OperationType.GetSupportedClientTasks, confs);
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            req.AddRecord(getConfigurationRequest);
            object[] states = new object[] { serverKey, callback };
            _communicationService.RequestAsync(req, server.URL, GetTaskTypesCallback, states);

        }

        /// <summary>
        /// Same handling as GetTaskGroupsCallback but expects an operation response record; its
        /// values are read by ConvertConfigurationsToStrings, which looks up the
        /// ClientTaskProtocolGroups key.
        /// </summary>
        void GetTaskTypesCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            Action<PQZStatus, List<String>> callback = (state as object[])[1] as Action<PQZStatus, List<String>>;
            if (status != PQZStatus.OK)
            {
                callback(PQZStatus.NetworkError, null);
            }
            else
            {
                FENROBEXRecordBase prb = response.GetRecord(0);
                if (prb is ErrorRecord)
                {
                    ErrorRecord er = prb as ErrorRecord;
                    callback(er.Status, null);
                    return;
                }

                OperationResponseRecord opResponseRecord = response.GetRecord(0) as OperationResponseRecord;

                if (opResponseRecord != null && opResponseRecord.OperationConfigurationResult != null && opResponseRecord.OperationConfigurationResult.Count > 0)
                {
                    List<string> configurationStrings = ConvertConfigurationsToStrings(opResponseRecord.OperationConfigurationResult);
                    callback(PQZStatus.OK, configurationStrings);
                }
                else
                {
                    callback(PQZStatus.NetworkError, null);
                }
            }
        }

        void GetTaskUICallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            if (status == PQZStatus.OK)
            {
                object[] arr = state as object[];
                String taskCode = (String)arr[0];
                String version = (String)arr[1];
                String desc = (String)arr[2];
                Action<PQZStatus, String, TaskUIFactory_HostView> callback = (Action<PQZStatus, String, TaskUIFactory_HostView>)arr[3];

                FENROBEXRecordBase prb = response.GetRecord(0);
                if (prb is ErrorRecord)
                {
                    ErrorRecord er = prb as ErrorRecord;
                    callback(er.Status, null, null);
                    return;
                }

                OperationResponseRecord orr = response.GetRecord(0) as OperationResponseRecord;
                if (orr != null)
                {
                    ListValuesContainer<byte> data = orr.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.EncodingMap);
                    if (data != null)
                    {
                        String fileName = GetTaskUIFolder(taskCode, version);
                        FilesCompressor.ExtractZipDataAndCreateFile(data.ToArray(), fileName);
                        // about to assemble the view
                        Init();
                        TaskUICompositeKey key = new TaskUICompositeKey(taskCode, version);
                        TaskUIFactory_HostView hostUI = null;
                        if (TryGetHostUI(key, out hostUI))
                        {
                            callback(PQZStatus.OK, desc, hostUI);
                            return;
                        }
                        else
                        {
                            callback(PQZStatus.NetworkError, null, null);
                            return;
                        }
                    }
                    // return error
                    else
                    {
                        callback(PQZStatus.NetworkError, null, null);
                        return;
                    }
                }
                else
                {
                    callback(PQZStatus.NetworkError, null, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Discovers and activates the task UI add-ins in the background, then starts the service
        /// </summary>
        public override void Init()
        {
            // Checks the local client pipeline, not the server one; with no pipeline or no Tasks
            // folder there is nothing to scan and the service is started right away.
            String serverPipeLine = GetLocaClientlPipeLine();
            if (!Directory.Exists(serverPipeLine))
            {
                this.Start();
                return;
            }
            String addOnFolder = GetClientTaskUIFolder();
            if (!Directory.Exists(addOnFolder))
            {
                this.Start();
                return;
            }

            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        // The flag is raised once UpdateAddIns returns and lowered in the finally
                        // block, so it is cleared again even when the scan throws.
                        String[] add_in_removals = AddInStore.UpdateAddIns(addOnFolder);
                        _isInTasksInitialization = true;
                        foreach (String t in add_in_removals)
                        {
                            UILoggerUtils.Log("Loading task pipeline: " + t, LogLevel.Warning, false);
                        }

                        ICollection<AddInToken> tokens = AddInStore.FindAddIns(typeof(TaskUIFactory_HostView), serverPipeLine, addOnFolder);

                        // log Error
                        foreach (String atr in add_in_removals)
                        {
                            _logger.Log(atr, Category.Warn, Priority.Low);
                        }

                        // Activates every add-in found, not only one, skipping keys already
                        // mapped; a failing add-in is logged and the rest continue.
                        foreach (AddInToken token in tokens)
                        {
                            try
                            {
                                TaskUICompositeKey key = new TaskUICompositeKey(token.Name, token.Version);
                                if (!_taskUIConfigurationMap.ContainsKey(key))
                                {
                                    TaskUIFactory_HostView t = token.Activate<TaskUIFactory_HostView>(AddInSecurityLevel.FullTrust, key.ToString());
                                    t.Init(null, null);
                                    _taskUIConfigurationMap[key] = t;

                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.Log(ex.Message, Category.Exception, Priority.Low);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                    finally
                    {
                        _isInTasksInitialization = false;
                    }
                });
                // Start is called without waiting for the scan, so the service runs while views
                // are still being activated and GetTaskUIAsync answers busy until the flag drops.
                this.Start();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Recursive copy: files at each level are copied with overwrite off, so an existing
        /// destination file throws IOException, and subfolders are copied by calling itself when
        /// copySubDirs is true. Missing destination folders are created as the recursion descends.
        /// </summary>
        private static void DirectoryCopy(String sourceDirName, String destDirName, Boolean copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                String temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    String temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        #region Path Resolver
        /// <summary>
        /// CustomAddonPath, when set and present on disk, replaces the default client add-in
        /// folder; the Pipeline subfolder is taken from whichever root applies.
        /// </summary>
        private String GetLocaClientlPipeLine()
        {
            if (!String.IsNullOrEmpty(FENROBEXClientWorkspace.Instance.CustomAddonPath) && Directory.Exists(FENROBEXClientWorkspace.Instance.CustomAddonPath))
            {
                return Path.Combine(FENROBEXClientWorkspace.Instance.CustomAddonPath, PIPELINE_FOLDER);
            }

            return Path.Combine(_baseFolderName, CLIENT_ADDONS_FOLDER, PIPELINE_FOLDER);
        }

        /// <summary>
        /// Always under the base folder; CustomAddonPath does not affect it.
        /// </summary>
        private String GetServerPipelineFolder()
        {
            return Path.Combine(_baseFolderName, SERVER_ADDONS_FOLDER, PIPELINE_FOLDER);
        }

        /// <summary>
        /// Same override rule as GetLocaClientlPipeLine, so the Tasks folder and the pipeline come
        /// from the same root.
        /// </summary>
        private String GetClientTaskUIFolder()
        {
            if (!String.IsNullOrEmpty(FENROBEXClientWorkspace.Instance.CustomAddonPath) && Directory.Exists(FENROBEXClientWorkspace.Instance.CustomAddonPath))
            {
                return Path.Combine(FENROBEXClientWorkspace.Instance.CustomAddonPath, TASKS_FOLDER);
            }
            return Path.Combine(_baseFolderName, CLIENT_ADDONS_FOLDER, TASKS_FOLDER);
        }

        private String GetAddonUIFolder()
        {
            return Path.Combine(_baseFolderName, CLIENT_ADDONS_FOLDER);
        }

        /// <summary>
        /// One folder per task code and version, named code_version; for example code R1 with
        /// version 2.0 gives R1_2.0 under the client Tasks folder.
        /// </summary>
        private String GetTaskUIFolder(String taskCode, String taskVersion)
        {
            return CombineInsideFolder(this.GetClientTaskUIFolder(), taskCode + "_" + taskVersion);
        }

        /// <summary>
        /// Joins child to baseFolder and throws ArgumentException unless the resolved full path
        /// lies beneath the resolved base. The base gets exactly one trailing separator before the
        /// case-insensitive prefix test, so a sibling such as Tasks2 does not pass as inside Tasks.
        /// Example: base C:\d\Tasks with child ..\x resolves to C:\d\x, which does not start with
        /// C:\d\Tasks\ and is rejected. The unresolved combined path is what is returned.
        /// </summary>
        private static String CombineInsideFolder(String baseFolder, String child)
        {
            String combined = Path.Combine(baseFolder, child);
            String fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            String fullPath = Path.GetFullPath(combined);
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid task folder name: " + child);
            }
            return combined;
        }

        /// <summary>
        /// Plain lookup in the activated-view map shared with the background scan in Init.
        /// </summary>
        private bool TryGetHostUI(TaskUICompositeKey key, out TaskUIFactory_HostView hostUI)
        {
            if (_taskUIConfigurationMap.TryGetValue(key, out hostUI))
            {
                return true;
            }
            return false;
        }

        #endregion

        #endregion

        #region Static Utilitives
        /// <summary>
        /// Copies the ClientTaskProtocolGroups string list out of the container; returns null when
        /// that key holds no list, so callbacks can pass OK with a null list.
        /// </summary>
        private List<String> ConvertConfigurationsToStrings(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            ListValuesContainer<string> groups = configurationParameterAndValueContainer.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ClientTaskProtocolGroups);

            List<String> groupStrings = null;
            if (groups != null)
            {
                groupStrings = new List<string>(groups);
            }

            return groupStrings;
        }
        #endregion

    }
}
