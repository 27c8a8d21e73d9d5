/*
 * Exports stored measurement data for configured components into PQZ files, talking to a server
 * through serialized binary request messages. Run parses the XML configuration, may skip an
 * event-triggered run whose event edge does not match, passes the configuration to RunExportTask,
 * then moves or uploads the files, registers them as outputs, indexes them by event and composes
 * notification text. The export overrides pick time windows per component, and CreatePQZFile turns
 * each window into one file: wait for binary coverage, then write configuration, events, binary
 * chunks and historical records. State lives in the shared _taskState, raised through
 * TaskStateChanged; Stop sets _stopTask, which is checked between steps.
 */
namespace FENROBEX.Tasks.ExportPQZTask
{
    using System.AddIn;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using System;

    using FENROBEX.AddOn.Views.Tasks;
    using FENROBEX.AddOn.Views.Tasks.Events;
    using FENROBEX.CommonTask;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Enums;
    using FENROBEX.Data.Common.Units;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.SystemElectricalMapping;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Events.Filters;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.Data.Tasks;
    using FENROBEX.Data.Tasks.Enums;
    using FENROBEX.Data.Tasks.ExportDataTask;
    using FENROBEX.Data.Tasks.ExportDataTask.Enums;
    using FENROBEX.Data.Triggers;
    using FENROBEX.Data.Triggers.Event;
    using FENROBEX.PQZBinary;
    using FENROBEX.PQZxml;
    using FENROBEX.Tasks.ExportPQZMessages;
    using FENROBEX.Tasks.ExportPQZTask.Data;
    using FENROBEX.Translator;

    using TelroLor;
    using FENROBEX.Data.Events.Utility;
    using FENROBEX.Data.Common.Mapping;
    using FENROBEX.Data.Binary.Chunks.Data;

    [AddIn(Constants.PREFIX + "ExportPQZTask", Version = "1.1.0.0", Description = "Export PQZ" + Constants.NAMESPACE_PATH + "ExportPQZTask")]
    public partial class ExportPQZTask : ExportDataBaseTask, ITask, IDisposable
    {
        #region Constants

        /// <summary>
        /// TASK_TYPE and TASK_GROUP are returned by GetTaskType and GetTaskGroup, are passed to the
        /// e-mail and SMS builder in Run, and serve as fallback text for translation keys in
        /// CreateDefaultNotificationMessage.
        /// </summary>
        private const string TASK_TYPE = "PQZ";
        private const string TASK_GROUP = "Export";

        /// <summary>
        /// Coverage threshold in percent that CreatePQZFile hands to WaitForData. Waiting ends once
        /// the component's binary range covers strictly more than this share of the requested
        /// window, so exactly 90 percent still keeps polling.
        /// </summary>
        private const float MIN_PERS_AVAILABLE_DATA = 90; //WaitForData



        private const int FRQUENCY_CHANNEL_NUM = 192;
        private const double DEFAULT_FREQUENCY_VALUE = 50;
        private const string LOW_PARAMS_TITLE = "Low parameters";
        private const string HIGH_PARAMS_TITLE = "High parameters";
        private const string WAVEFORM_PARAMS_TITLE = "Waveform parameters";
        private const string TEMP_FOLDER = "Temp";

        private const long MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN = 50000000;//This is 5 seconds in ticks

        private const string COMP = "COMP";
        private const string EVENT = "EV";
        /// <summary>
        /// Sleep length between coverage checks in WaitForData; with a wait limit of 1.5 hours the
        /// loop makes roughly 90 one-minute sleeps before giving up.
        /// </summary>
        private const int MILLI_IN_ONE_MINUTE = 60000;
        /// <summary>
        /// Cap sent with each events request; CreateEvetsRecords keeps asking for more by moving
        /// its start time past the last event it received.
        /// </summary>
        private const uint MAX_NUMBER_OF_EVENTS_TO_REQUEST = 10000;

        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportPQZMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportPQZMessages.Messages.ExportPQZ.xml";

        #endregion

        #region Static

        /// <summary>
        /// Longest window per binary request. CreatePQZBaseRecords splits its minute-aligned range
        /// into slices of this length, so a 5-hour range becomes 2 h, 2 h and 1 h requests.
        /// </summary>
        private readonly PQZTimeSpan MAX_DURATION_FOR_BINARY_DATA = PQZTimeSpan.FromHours(2);
        /// <summary>
        /// Longest window per historical request, used by both historical writers; a 7-hour range
        /// becomes 3 h, 3 h and 1 h.
        /// </summary>
        private readonly PQZTimeSpan MAX_DURATION_FOR_HISTORICAL_DATA = PQZTimeSpan.FromHours(3);
        /// <summary>
        /// Widens each bounded side of the component's recorded binary range before clamping; a
        /// range of 10:00 to 12:00 is treated as 09:58 to 12:02.
        /// </summary>
        private readonly PQZTimeSpan BINARY_MARGIN = PQZTimeSpan.FromMinutes(2);
        /// <summary>
        /// Same widening for the historical range, two days on each bounded side.
        /// </summary>
        private readonly PQZTimeSpan HISTORICAL_MARGIN = PQZTimeSpan.FromDays(2);

        #endregion

        #region Members

        /// <summary>
        /// Filled by Run with one PQZOutput per final file path after export and relocation;
        /// GetOutput hands back this same list.
        /// </summary>
        List<PQZOutput> _outputs;
        /// <summary>
        /// The one state object this task reports. Every step writes StateCode, Description,
        /// Progress or AdditionalData here and then raises TaskStateChanged.
        /// </summary>
        PQZTaskState _taskState;
        /// <summary>
        /// Built once around _taskState, so every raise passes the same args instance and handlers
        /// read whatever values _taskState holds at that moment.
        /// </summary>
        TaskStateChangendArgs _taskStateChangeEventArgs;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the four transport delegates, the task id and the name, and creates the state
        /// object and its event args. Of the delegates, the code here calls only _binaryRequest,
        /// through RequestBinaryFromServer.
        /// </summary>
        public ExportPQZTask(
            Action<byte[], Action<byte[]>> binaryAsyncRequest,
            Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest,
            Func<string, string> xmlRequest,
            Guid taskID,
            string taskName)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _taskId = taskID;
            _taskName = taskName;
            _taskState = new PQZTaskState(taskID, taskName);
            _taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);
            _outputs = new List<PQZOutput>();
        }

        #endregion
        #region Override

        protected override string LocalAssemblyName => LOCAL_ASSEMBLY_NAME;

        protected override string LocalDefaultLanguageResourcePathInAssembly => LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;


        /// <summary>
        /// Every server request in this class passes through here, so all traffic takes the
        /// synchronous binary path of RequestBinaryFromServer.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return RequestBinaryFromServer(request);
        }

        #endregion

        /// <summary>
        /// Wraps one GetBasePQZRecord for the given component and window in a request;
        /// CreatePQZBaseRecords reads record 0 of the response as a BasePQZRecord.
        /// </summary>
        public FENROBEXResponse RequestBasePQZData(Guid compID, long strattime, long endTime)
        {
            GetBasePQZRecord baseDataRec = new GetBasePQZRecord(compID, strattime, endTime);
            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(baseDataRec);
            return RequestFromServer(request);
        }

        /// <summary>
        /// Asks for the configuration history of the component over the window, with an empty
        /// parameter list and both flags false; CreateConfigurationBaseRecords reads record 0 as a
        /// BaseConfigurationRecord.
        /// </summary>
        public FENROBEXResponse RequestBaseConfigurationsata(Guid compID, long strattime, long endTime)
        {
            GetBaseConfigurationRecord baseConfigDataRec = new GetBaseConfigurationRecord(compID, new PQZDateTime(strattime), new PQZDateTime(endTime), new List<ConfigurationParameterBase>(), false, false);
            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(baseConfigDataRec);
            return RequestFromServer(request);
        }


        /// <summary>
        /// Requests all event kinds in the window, capped at MAX_NUMBER_OF_EVENTS_TO_REQUEST, with
        /// no segmentation and an empty filter group. The limit type lets events that start inside
        /// the window run past its end. CreateEvetsRecords reads record 0 as an EventsRecord.
        /// </summary>
        public FENROBEXResponse RequestEvents(Guid compID, long strattime, long endTime, bool isIncludeHistorical)
        {
            var filterList = new FiltersGroupContainer();
            EventRequestTypeEnum eventTytpe = EventRequestTypeEnum.AllEvents;
            GetEventsRecord eventRec = new GetEventsRecord(compID, strattime, endTime, eventTytpe, MAX_NUMBER_OF_EVENTS_TO_REQUEST, LimitTypeEnum.EventsStartCanExceedEndTime, SegmentationTypeEnum.None, filterList);
            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(eventRec);
            return RequestFromServer(request);
        }

        /// <summary>
        /// Sends an operation request that asks the server to prepare periodic aggregation results
        /// for one sync interval. The configuration sent with it carries the start and end as
        /// PQZDateTime values, the interval text and the harmonics flag. CreateHistoricalRecords
        /// reads record 0 of the response as a BaseDataRecord.
        /// </summary>
        public FENROBEXResponse RequestHistoricalDataBaseOnSyncInterval(Guid compID, long strattime, long endTime, string syncInterval, bool includeHarmonics)
        {


            FENROBEXRequest request = new FENROBEXRequest();

            ConfigurationParameterAndValueContainer requestConfiguration = new ConfigurationParameterAndValueContainer();
            requestConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_OPERATION_START_TIME, new PQZDateTime(strattime));
            requestConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_OPERATION_END_TIME, new PQZDateTime(endTime));
            requestConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_SYNC_INTERVAL, syncInterval);
            requestConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA, includeHarmonics);

            OperationRequestRecord preparePreiodicAggsRecord = new OperationRequestRecord(compID,
                                                                                          FENROBEX.Data.RecordsContainer.OperationType.PrepareHistoricalPeriodicAggregationResult,
                                                                                          requestConfiguration);


            request.AddRecord(preparePreiodicAggsRecord);

            return RequestFromServer(request);

        }

        /// <summary>
        /// Requests stored values for an explicit parameter list with
        /// CalculationTypeEnum.FORCE_DB_DATA.
        /// CreateHistoricalRecordsForParametersNotCalculateByServer uses it once per sync-interval
        /// group and time slice.
        /// </summary>
        public FENROBEXResponse RequestHistoricalData(Guid compID, long strattime, long endTime, List<MeasurementParameterBase> parameters)
        {
            FENROBEXRequest request = new FENROBEXRequest();
            GetBaseDataRecord baseDataRec = new GetBaseDataRecord(compID, strattime, endTime, parameters, CalculationTypeEnum.FORCE_DB_DATA, 0, long.MinValue, null, false, null, false, false, FlaggingApproachEnum.Deprecated, true);

            request.AddRecord(baseDataRec);
            return RequestFromServer(request);
        }

        /// <summary>
        /// All outputs start empty or zero, so callers get usable values even on false. Returns
        /// false when the task configuration has no XMLTaskEventLogParameters entry; otherwise that
        /// entry is parsed as a nested container and GetEventsLogFromContainer decides the result
        /// and fills the outputs.
        /// </summary>
        protected override bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
                                                      out List<EventClass> eventsList,
                                                      out List<Tuple<EventClass, uint>> customEvents,
                                                      out long preMargin, out long postMargin)
        {
            eventsList = new List<EventClass>();
            customEvents = new List<Tuple<EventClass, uint>>();
            preMargin = 0;
            postMargin = 0;
            string filterXML;
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventLogParameters, out filterXML))
            {
                ConfigurationParameterAndValueContainer cont = PQZxmlReader.ReadConfigurationAndValueContainer(filterXML);
                return GetEventsLogFromContainer(cont, out eventsList, out customEvents, out preMargin, out postMargin);

            }
            return false;

        }
        #region ITask Implementation
        /// <summary>Runs the specified XML configuration.</summary>
        /// <param name="xmlConfiguration">The XML configuration.</param>
        public void RunAsync(string xmlConfiguration)
        {
            // Returns at once; Run executes on a task created with the LongRunning hint, and all
            // results are reported through TaskStateChanged and GetOutput.
            Task.Factory.StartNew(() => { Run(xmlConfiguration); }, TaskCreationOptions.LongRunning);
        }

        /// <summary>Runs the specified XML configuration.</summary>
        /// <param name="xmlConfiguration">The XML configuration.</param>
        public void Run(string xmlConfiguration)
        {
            // Maps each component id to a pair of the component's display text and the list of PQZ
            // file paths written for it. The loop further down rewrites entries of these lists in
            // place when files are moved.
            Dictionary<Guid, Tuple<string, List<string>>> resultsFileNames = null;
            ConfigurationParameterAndValueContainer cont = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
            string outputDirectory = SetOutputDirectory(cont);
            // Reset for every run. The export methods add each event file path with its event
            // system index, and the grouping loop below uses this map to collect files per event.
            _outputNameToEventID = new Dictionary<string, long>();
            // Stays true only when export and relocation both succeed; at the end it decides
            // whether the state is overwritten with FinishedSuccessfully.
            bool isOutputSaved = true;
            try
            {
                Guid eventCompID = Guid.Empty;
                EventBase triggerEvent = null;
                long eventSystemIndex;
                // An event id without a component id, or with an unparsable one, leaves
                // eventCompID empty. A missing event id is marked as -1. In both cases the edge
                // check below is skipped.
                if (cont.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ID, out eventSystemIndex))
                {
                    string eventCompIDStr;
                    if (cont.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, out eventCompIDStr))
                        Guid.TryParse(eventCompIDStr, out eventCompID);
                }
                else
                {
                    eventSystemIndex = -1;
                }

                // Runs without a configured trigger type count as Immediate.
                TaskTriggerType taskTriggerType = TaskTriggerType.Immediate;
                byte triggerTypeValue;
                if (cont.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out triggerTypeValue))
                    taskTriggerType = (TaskTriggerType)triggerTypeValue;

                // Only event-triggered runs with both an event index and a component id load the
                // event and compare its edge; if the lookup returns null the export goes ahead.
                if (taskTriggerType == TaskTriggerType.EventBase && eventSystemIndex != -1 && eventCompID != Guid.Empty)
                {
                    triggerEvent = GetEventFromEventID(eventCompID, eventSystemIndex);
                    if (triggerEvent != null)
                    {
                        // Without a configured start-event trigger type the task expects the end
                        // edge of the event.
                        StartEventTriggerType startEventTriggerType = StartEventTriggerType.End;
                        byte startEventTriggerTypeValue;
                        if (cont.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out startEventTriggerTypeValue))
                            startEventTriggerType = (StartEventTriggerType)startEventTriggerTypeValue;

                        // Skip cases: Start is configured but the event is not a start event, or
                        // End is configured but the event is a start event. The task is then
                        // reported as SkipTaskResult with progress 100 and the success text, and
                        // Run returns before any export, relocation or notification text.
                        if (startEventTriggerType == StartEventTriggerType.Start && !EventsDataUtility.IsStartEvent(triggerEvent) ||
                            startEventTriggerType == StartEventTriggerType.End && EventsDataUtility.IsStartEvent(triggerEvent))
                        {
                            string description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                            _taskState.Progress = 100;
                            HandleEngineStateChange(TaskStateCode.SkipTaskResult, description);
                            return;
                        }
                    }
                }

                // A null or empty result is turned into an exception, which the outer catch hands
                // to HandleException, so the run ends as FinishedWithErrors.
                resultsFileNames = RunExportTask(cont);
                if (resultsFileNames == null || resultsFileNames.Count == 0)
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));

                try
                {
                    // An FTP path in the configuration sends the files there; otherwise
                    // HandleMoveFilesToCustomPath runs. A failure here does not abort the run: the
                    // state becomes FinishedSuccessfullyFailToWriteOutput and the loop below still
                    // registers the outputs.
                    if (cont.Contains(StandardConfigurationEnum.STD_TASK_FTP_PATH))
                        HandleFTPOutputRequests(cont, resultsFileNames);
                    else
                        HandleMoveFilesToCustomPath(cont, resultsFileNames);
                }
                catch (Exception)
                {
                    _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyFailToSaveOutputs", "Task finished successfully fail to save the outputs");
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfullyFailToWriteOutput;
                    isOutputSaved = false;
                }

                _outputDirectory = outputDirectory;
                List<EventToOutputs> system_dbEvents = new List<EventToOutputs>();
                // For each component, files that carry an event id are grouped into one
                // EventToOutputs per event; currentCompEventDict keeps one entry per event within
                // the component.
                foreach (var compID in resultsFileNames.Keys)
                {
                    Dictionary<long, EventToOutputs> currentCompEventDict = new Dictionary<long, EventToOutputs>();
                    List<string> files = resultsFileNames[compID].Item2;
                    for (int i = 0; i < files.Count; i++)
                    {
                        EventToOutputs eventToOutputs = null;
                        long eventID;
                        if (_outputNameToEventID.TryGetValue(files[i], out eventID))
                        {
                            if (!currentCompEventDict.TryGetValue(eventID, out eventToOutputs))
                            {
                                eventToOutputs = new EventToOutputs(compID, eventID, new List<string>());
                                currentCompEventDict.Add(eventID, eventToOutputs);
                            }
                        }
                        // With no configured output path, each file is moved to the default folder
                        // and its list entry is replaced, so the PQZOutput and the event index
                        // both get the moved path.
                        if (!cont.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out string outputDirectoryPath))
                        {
                            files[i] = MoveOutputFilesToDefaultFolder(outputDirectory, files[i]);
                        }

                        _outputs.Add(new PQZOutput(compID) { OutputFullName = files[i] });
                        if (eventToOutputs != null)
                            eventToOutputs.OutputPath.Add(files[i]);
                    }

                    //if there are events create and write file
                    if (currentCompEventDict.Count > 0)
                        system_dbEvents.AddRange(currentCompEventDict.Values.ToList());
                }

                // AdditionalData is overwritten with the written event index only when at least
                // one file belongs to an event; otherwise it keeps any earlier value, such as the
                // event XML set in RunEventBaseExportTask.
                if (system_dbEvents.Count > 0)
                    _taskState.AdditionalData = WriteEventsIndexToOutpus(system_dbEvents);
            }
            catch (Exception ex)
            {
                // Any failure in export or grouping lands here; HandleException sets
                // FinishedWithErrors, and the notification text below then carries that error
                // description.
                HandleException(ex.Message);
                isOutputSaved = false;
            }

            // The notification part runs after success and after failure, but not after the skip
            // return above.
            string messageForMail = "";
            string messageForSms = "";
            var comps = GetTaskComponents(cont);
            List<string> compsNames = new List<string>();
            foreach (var compKey in comps.Keys)
            {
                compsNames.Add(comps[compKey]);
            }

            // The trigger type is read again here, outside the try block, with
            // GetConfigurationValue rather than a Try variant.
            var triggerType = (TaskTriggerType)cont.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);

            //get event by index
            var firstEvent = default(EventBase);
            var firstEventDescription = string.Empty;
            PQZTimeSpan? offsetFromUTC = default(PQZTimeSpan?);
            // The event is looked up again by system index for the notification text; the first
            // event of the returned set supplies the details, and the UTC offset is taken at that
            // event's start time.
            if (cont.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ID, out long eventIndex) && cont.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, out string compidStr))
            {
                var compId = new Guid(compidStr);
                HashSet<EventBase> events = null;
                GetEventBySystemIndex(compId, eventIndex, out events, out firstEventDescription);
                if (events != null && events.Count > 0)
                {
                    firstEvent = events.First();
                    offsetFromUTC = GetOffsetFromConfigurations(cont, new PQZDateTime(firstEvent.StartTime.TicksTelroLor));
                }
            }
            // The text is built from the current _taskState.Description, so a failure description
            // set by HandleException or by the relocation catch ends up in the messages.
            GetEmailSMSNotificationMessage(compsNames, _taskName, "1.0.0.48", triggerType, _taskState.Description, TASK_GROUP, TASK_TYPE,
                                            out messageForMail, out messageForSms,
                                            firstEvent, firstEventDescription, offsetFromUTC);

            _taskState.EmailNotificationMessage = messageForMail;
            _taskState.SMSNotificationMessage = messageForSms;
            // Only a fully saved run is set to FinishedSuccessfully here; otherwise
            // FinishedWithErrors or FinishedSuccessfullyFailToWriteOutput stays as the final state
            // of the event raised below.
            if (isOutputSaved)
            {
                _taskState.StateCode = TaskStateCode.FinishedSuccessfully;
                _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
            }

            //notify that the state is changed
            TaskStateChanged?.Invoke(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Sets code and description together and raises the event; Run uses it for the skip
        /// outcome.
        /// </summary>
        private void HandleEngineStateChange(TaskStateCode taskStateCode, string stateDescription)
        {
            _taskState.StateCode = taskStateCode;
            _taskState.Description = stateDescription;
            TaskStateChanged?.Invoke(this, _taskStateChangeEventArgs);
        }

        public IOperationStatus Stop()
        {
            // Only sets the flag and returns success at once. Running work sees the flag at its
            // next check (between steps, slices, event pages or poll sleeps) and returns early,
            // which can leave a file partly written.
            _stopTask = true;
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IOperationStatus Validate(string xmlConfiguration)
        {
            // Only parsing is checked; the parsed container is discarded, and success is returned
            // whenever the read returns.
            PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IEnumerable<IOutput> GetOutput()
        {
            // Returns the live list, so a caller sees entries that Run adds after this call.
            return _outputs;
        }

        #endregion


        /// <summary>
        /// Occurs when the task's state changes.
        /// </summary>
        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

        #region IDisposable Implementation

        public void Dispose()
        {
        }

        #endregion
        #region Helpers

        protected override void HandleException(string exceptionMessage)
        {
            // Marks the run FinishedWithErrors, sets the description to the translated prefix
            // followed by the exception message, and raises the event immediately.
            _taskState.StateCode = TaskStateCode.FinishedWithErrors;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.ExportPQZTask_ExportPQZTask_FailToParseConfiguration", "Fail to parse configuration : ") + exceptionMessage;
            TaskStateChanged?.Invoke(this, _taskStateChangeEventArgs);
        }

        protected override void HanldeEngineProgressChange(double engineProgress)
        {
            // The raw progress of a step is scaled by the share of one event and one component,
            // then swapped in for the previous change held in _lastProgressChange. With one
            // component of two (0.5) and one event share of 1, a step that reports 40 adds 20
            // points.
            var diffrenceFromLast = _progressForEachEvent * _progressForEachCompFeeder * engineProgress;
            _taskState.Progress -= _lastProgressChange;
            _taskState.Progress += diffrenceFromLast;
            TaskStateChanged?.Invoke(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Gets the name of the assembly directory.
        /// </summary>
        /// <returns></returns>
        protected override string GetAssemblyDirectoryName()
        {
            // Takes the assembly's CodeBase URI, turns it into a local file path and returns the
            // folder that contains the assembly file.
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportPQZTask)).CodeBase).LocalPath);
        }

        protected override string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName, string addonVersion, string taskTriggerType, string taskStatus)
        {
            // Builds the plain-text notification: a summary heading, optional component list, task
            // name, group, type, add-on version, trigger type and result, then a do-not-reply
            // footer. Each label comes from a translation key with an English fallback.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.Common_Task_TaskExecutionSummary", "Task execution summary"));
            stringBuilder.AppendLine("");
            if (componentsNames != null && componentsNames.Count > 0)
            {
                stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name"));
                // Components are numbered from 0, so the first line reads "0) " followed by its
                // name.
                for (int i = 0; i < componentsNames.Count; i++)
                    stringBuilder.AppendLine(i.ToString() + ") " + componentsNames[i]);

                stringBuilder.AppendLine("");
            }

            stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name: ") + taskName);
            stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group: ") + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
            stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task type: ") + TranslationManager.Instance.TranslateOrSetDefault("ExportExcelTask_ExportPQZTask_PQZ", TASK_TYPE));
            stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version: ") + addonVersion);
            stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type: ") + taskTriggerType);
            stringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result: ") + taskStatus);

            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this e-mail!") + " -");
            return stringBuilder.ToString();
        }

        #endregion


        protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {

            try
            {
                // The request is serialized to bytes, sent through the synchronous _binaryRequest
                // delegate, and the reply bytes are parsed back. The as-cast yields null when the
                // reply is some other message type.
                byte[] requestArr = PQZBinaryWriter.WriteMessage(request);

                return PQZBinaryReader.ReadMessage(_binaryRequest(requestArr)) as FENROBEXResponse;
            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// Event-triggered export: one file per selected component, covering the window
        /// GetCommonConfigurations derives for the trigger event. The event index is put into each
        /// file name. Returns an empty map when there are no components or mapping validation
        /// fails, which Run then reports as a file creation error.
        /// </summary>
        protected override Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            long exportStartTime = 0;
            long exportEndTime = 0;
            PQZTimeSpan offsetFromUTC = default(PQZTimeSpan);
            double waitForDatainHours = 0;
            Dictionary<Guid, SystemElectricalMappingByTime> systemMappings = null;
            Dictionary<ComponentMeasurementPoint, string> comps = null;

            // Both values are read with GetConfigurationValue, so the event index and its
            // component string are required here; an unparsable component string leaves
            // eventCompID empty.
            long eventSystemIndex = taskConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID);
            string eventCompIDStr = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID);
            Guid eventCompID = Guid.Empty;
            Guid.TryParse(eventCompIDStr, out eventCompID);

            // The event index and component are written as a small XML container into
            // AdditionalData. Run replaces it later only when event-linked files are indexed.
            ConfigurationParameterAndValueContainer paramValContainer = new ConfigurationParameterAndValueContainer();
            paramValContainer.AddParamWithValue(StandardConfigurationEnum.EVENT_ID, eventSystemIndex);
            paramValContainer.AddParamWithValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, eventCompIDStr);
            string paramValContainerXml = PQZxmlWriter.WriteParameterAndValueContainer(paramValContainer);
            _taskState.AdditionalData = paramValContainerXml;

            // A missing XMLRunOnlyOnTriggeredComponent entry counts as true; the value goes to
            // GetCommonConfigurations together with the triggering component.
            bool isRecorded = true;
            if (
                !taskConfiguration.TryGetConfigurationValue(
                    new CustomConfiguration(
                        CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(),
                        FENROBEXType.BOOL), out isRecorded))
            {
                isRecorded = true;
            }
            // Fills the export window, UTC offset, wait limit in hours, system mappings and the
            // component map used below.
            base.GetCommonConfigurations(taskConfiguration,
                                            out exportStartTime,
                                            out exportEndTime,
                                            out offsetFromUTC,
                                            out waitForDatainHours,
                                            out systemMappings,
                                            out comps,
                                            isRecorded,
                                            eventCompID);
            bool isBinaryIncluded = taskConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_INCLUDE_BINARY_DATA);
            bool isHistoricalInclude = taskConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_DATA);
            bool isIncludeHarmonics = taskConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA);

            if (comps == null || comps.Keys.Count == 0)
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            if (!ValidateMappingPerEachComp(comps, systemMappings))
                return new Dictionary<Guid, Tuple<string, List<string>>>();

            Dictionary<Guid, Tuple<string, List<string>>> resultsFileNames = new Dictionary<Guid, Tuple<string, List<string>>>();

            string eventTriggerXML;
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.TaskTriggerXML, out eventTriggerXML))
            {
                FENROBEXEventTrigger eventTrigger = (FENROBEXEventTrigger)FENROBEXTriggerUtility.ParseXMLString(eventTriggerXML);
            }

            // The result entry for the component is added before the file is made, so the list
            // stays in the map even when creation throws.
            foreach (var compKeyValuePair in comps)
            {
                List<string> fileNamesForThisComp = new List<string>();
                resultsFileNames.Add(compKeyValuePair.Key.SelectedCompID, new Tuple<string, List<string>>(compKeyValuePair.Value, fileNamesForThisComp));

                var startTime = new PQZDateTime(exportStartTime);
                long startTimeTicks = startTime.TicksTelroLor;
                var endTime = new PQZDateTime(exportEndTime);
                long endTimeTicks = endTime.TicksTelroLor;
                // A window whose start is at or after its end collapses to a single instant at the
                // start time.
                if (startTimeTicks >= endTimeTicks)
                {
                    endTimeTicks = startTimeTicks; //In this case there only event EndTime data 
                }
                string fullPQZOutput = BuildOutput(compKeyValuePair.Key.SelectedCompID, comps[compKeyValuePair.Key], startTimeTicks, endTimeTicks, eventSystemIndex);

                try
                {
                    // Passes one partition, so the progress shares inside CreatePQZFile are not
                    // divided further. Any failure is replaced by the generic translated error, so
                    // the original message does not reach the task state.
                    CreatePQZFile(fullPQZOutput, compKeyValuePair.Key.SelectedCompID, startTimeTicks, endTimeTicks, isBinaryIncluded, isHistoricalInclude, isIncludeHarmonics, waitForDatainHours, 1);
                }
                catch
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));
                }
                fileNamesForThisComp.Add(fullPQZOutput);
            }

            return resultsFileNames;
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // Scheduled runs and single runs share the same logic.
            return RunSingleInstanceTask(taskConfiguration);
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            return RunSingleInstanceTask(taskConfiguration);
        }

        protected override string GetTaskGroup()
        {
            return TASK_GROUP;
        }

        protected override string GetTaskType()
        {
            return TASK_TYPE;
        }

        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
                                                                out List<EventClass> eventsToRecordsList,
                                                                out List<Tuple<EventClass, uint>> customEvents,
                                                                out long preMargin,
                                                                out long postMargin)
        {
            // The event selection lives in a nested XML container under
            // XMLTaskEventToRecordsParameters; its STD_TASK_SELECTED_EVENTS text is split into
            // plain event classes and custom events with a number, and the pre and post margins
            // come from the same container.
            ConfigurationParameterAndValueContainer evConf = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.XMLTaskEventToRecordsParameters));
            EventXMLUtility.ReadEventsAndCustomEVents(evConf.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS), out eventsToRecordsList, out customEvents);
            preMargin = evConf.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent);
            postMargin = evConf.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent);
        }

        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
                                                                      out Dictionary<FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters,
                                                                      out HashSet<MeasurementParameterBase> waveformResParameters,
                                                                      out ResolutionTypeData? waveformResParametersType)
        {
            // All three outputs are null, meaning this export selects no per-event high-resolution
            // or waveform parameter sets.
            highResParameters = null;
            waveformResParameters = null;
            waveformResParametersType = null;
        }

        #region RunScheduleBaseExportTask

        /// <summary>
        /// For each component, writes files according to the record type setting: one file per time
        /// slot, one file per recorded event, or both. Each event file is entered in
        /// _outputNameToEventID so Run can index it. The first file creation failure aborts the
        /// whole export with the generic translated error. Returns an empty map when no components
        /// are configured.
        /// </summary>
        private Dictionary<Guid, Tuple<string, List<string>>> RunSingleInstanceTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {



            var triggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            IPQSTrigger trigger = GetTaskTriggerFromConfigurations(taskConfiguration);

            bool isBinaryIncluded = taskConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_INCLUDE_BINARY_DATA);
            bool isHistoricalInclude = taskConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_DATA);
            bool isIncludeHarmonics = taskConfiguration.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA);
            long startTime = 0;
            long endTime = 0;
            // Start and end come from the trigger configuration and bound both the time slots and
            // the event search.
            ReadStartEndTimeFromTriggerConfigurations(triggerType, taskConfiguration, trigger, out startTime, out endTime);

            // Each tuple holds slot start, slot end and the UTC offset in ticks for that slot.
            List<Tuple<long, long, long>> timeVectorToRunOn = GetTimeVectorToRunOn(taskConfiguration, startTime, endTime);

            double fileWaitForDatainHours = GetWaitForDataInHoursFromConfigurations(taskConfiguration);
            Dictionary<ComponentMeasurementPoint, string> comps = GetTaskComponents(taskConfiguration);

            if (comps == null || comps.Keys.Count == 0)
                return new Dictionary<Guid, Tuple<string, List<string>>>();

            ExportDataRecordsType exportDataType = (ExportDataRecordsType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE);
            Dictionary<Guid, Tuple<string, List<string>>> resultsFileNames = new Dictionary<Guid, Tuple<string, List<string>>>();
            // Each component gets an equal share of progress; the event share starts at 1 and is
            // lowered below when events are exported.
            _progressForEachCompFeeder = 1.0 / comps.Count;
            _progressForEachEvent = 1;
            foreach (KeyValuePair<ComponentMeasurementPoint, string> comp in comps)
            {

                // File names for this component are appended to the list returned by GetOutputs.
                List<string> fileNamesForThisComp = GetOutputs(resultsFileNames, comp.Key, comp.Value);

                switch (exportDataType)
                {
                    case ExportDataRecordsType.PeriodicAndEvents:
                        List<EventClass> eventsToRecordList;
                        List<Tuple<EventClass, uint>> customEvents;
                        long preMargin, postMargin;

                        GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordList, out customEvents, out preMargin, out postMargin);

                        var eventsDict = GetEventsFromComponent(comp.Key.SelectedCompID, startTime, endTime, eventsToRecordList, customEvents);
                        // One extra share is reserved for the periodic files: with 3 events each
                        // event share is 1/4.
                        _progressForEachEvent = 1.0 / (eventsDict.Count + 1.0);
                        foreach (var timeSlot in timeVectorToRunOn)
                        {
                            // The file name uses slot times shifted by the slot offset, while the
                            // data request below uses the unshifted slot times.
                            string fullPQZOutput = BuildOutput(comp.Key.SelectedCompID, comps[comp.Key], timeSlot.Item1 + timeSlot.Item3, timeSlot.Item2 + timeSlot.Item3);

                            try
                            {
                                // The number of slots is passed as the partition count, so each
                                // slot gets an equal cut of the fixed progress steps.
                                CreatePQZFile(fullPQZOutput, comp.Key.SelectedCompID, timeSlot.Item1, timeSlot.Item2, isBinaryIncluded, isHistoricalInclude, isIncludeHarmonics, fileWaitForDatainHours, timeVectorToRunOn.Count);
                            }
                            catch
                            {
                                throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));
                            }

                            fileNamesForThisComp.Add(fullPQZOutput);
                        }

                        List<EventBase> eventsList = new List<EventBase>(eventsDict);

                        for (int i = 0; i < eventsList.Count; i++)
                        {
                            // An event with no end time (PQZDateTime.MinValue) is exported as a
                            // single instant at its start.
                            var startTimeTicks = new PQZDateTime(eventsList[i].StartTime.TicksTelroLor).TicksTelroLor;
                            long endTimeTicks = eventsList[i].EndTime == PQZDateTime.MinValue ? new PQZDateTime(eventsList[i].StartTime.TicksTelroLor).TicksTelroLor
                                                                                              : new PQZDateTime(eventsList[i].EndTime.TicksTelroLor).TicksTelroLor;
                            if (startTimeTicks >= endTimeTicks)
                            {
                                endTimeTicks = startTimeTicks; //In this case there only event EndTime data 
                            }


                            string fullPQZOutput = BuildOutput(comp.Key.SelectedCompID, comps[comp.Key], startTimeTicks, endTimeTicks, eventsList[i].SystemIndex);


                            try
                            {
                                // Unlike the events-only case, each event here is passed as a
                                // single partition.
                                CreatePQZFile(fullPQZOutput, comp.Key.SelectedCompID, startTimeTicks, endTimeTicks, isBinaryIncluded, isHistoricalInclude, isIncludeHarmonics, fileWaitForDatainHours, 1);
                                // The mapping is added only after the file was created without
                                // error; the key is the full path returned by BuildOutput.
                                _outputNameToEventID.Add(fullPQZOutput, eventsList[i].SystemIndex);
                            }
                            catch
                            {
                                throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));
                            }

                            fileNamesForThisComp.Add(fullPQZOutput);
                        }

                        break;
                    // Periodic files only: one file per slot of the time vector, with no event
                    // lookup and no entries in _outputNameToEventID.
                    case ExportDataRecordsType.PeriodicOnly:
                        foreach (var timeSlot in timeVectorToRunOn)
                        {
                            string fullPQZOutput = BuildOutput(comp.Key.SelectedCompID, comps[comp.Key], timeSlot.Item1 + timeSlot.Item3, timeSlot.Item2 + timeSlot.Item3);

                            try
                            {
                                CreatePQZFile(fullPQZOutput, comp.Key.SelectedCompID, timeSlot.Item1, timeSlot.Item2, isBinaryIncluded, isHistoricalInclude, isIncludeHarmonics, fileWaitForDatainHours, timeVectorToRunOn.Count);
                            }
                            catch
                            {
                                throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));
                            }

                            fileNamesForThisComp.Add(fullPQZOutput);
                        }
                        break;
                    // Event files only: one file per matching event found between start and end.
                    case ExportDataRecordsType.EventsOnly:
                        List<EventClass> eventsToRecordList_DB;
                        List<Tuple<EventClass, uint>> customEvents_DB;
                        long preMargin_DB, postMargin_DB;

                        GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordList_DB, out customEvents_DB, out preMargin_DB, out postMargin_DB);

                        var eventsDict_DB = GetEventsFromComponent(comp.Key.SelectedCompID, startTime, endTime, eventsToRecordList_DB, customEvents_DB);
                        // With no matching events the event share stays 1 and the loop below
                        // writes nothing.
                        if (eventsDict_DB.Count > 0)
                            _progressForEachEvent = 1.0 / eventsDict_DB.Count;

                        List<EventBase> eventsList_DB = new List<EventBase>(eventsDict_DB);

                        for (int i = 0; i < eventsList_DB.Count; i++)
                        {
                            var startTimeTicks = new PQZDateTime(eventsList_DB[i].StartTime.TicksTelroLor).TicksTelroLor;
                            long endTimeTicks = eventsList_DB[i].EndTime == PQZDateTime.MinValue ? new PQZDateTime(eventsList_DB[i].StartTime.TicksTelroLor).TicksTelroLor
                                                                                                 : new PQZDateTime(eventsList_DB[i].EndTime.TicksTelroLor).TicksTelroLor;
                            if (startTimeTicks >= endTimeTicks)
                            {
                                endTimeTicks = startTimeTicks; //In this case there only event EndTime data 
                            }


                            string fullPQZOutput = BuildOutput(comp.Key.SelectedCompID, comps[comp.Key], startTimeTicks, endTimeTicks, eventsList_DB[i].SystemIndex);


                            try
                            {
                                // The event count is passed as the partition count, so each event
                                // file gets an equal cut of the fixed progress steps.
                                CreatePQZFile(fullPQZOutput, comp.Key.SelectedCompID, startTimeTicks, endTimeTicks, isBinaryIncluded, isHistoricalInclude, isIncludeHarmonics, fileWaitForDatainHours, eventsList_DB.Count);
                                _outputNameToEventID.Add(fullPQZOutput, eventsList_DB[i].SystemIndex);
                            }
                            catch
                            {
                                throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));
                            }

                            fileNamesForThisComp.Add(fullPQZOutput);
                        }

                        break;
                    case ExportDataRecordsType.None:
                    default:
                        // A record type of None, or any other value, throws; Run's outer catch
                        // reports it as FinishedWithErrors.
                        throw new NotSupportedException();
                }
            }
            return resultsFileNames;
        }


        /// <summary>
        /// Splits the export range into (start, end, offset) slots. Single-file mode and a missing
        /// export option give one slot for the whole range with the offset at its start; per-day
        /// mode gives one slot per local day. Any other option value adds no slot, so the list
        /// comes back empty.
        /// </summary>
        private List<Tuple<long, long, long>> GetTimeVectorToRunOn(ConfigurationParameterAndValueContainer taskConfiguration, long startTime, long endTime)
        {
            List<Tuple<long, long, long>> retVal = new List<Tuple<long, long, long>>();
            PQZTimeSpan offset;

            byte exportOption;
            if (taskConfiguration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.PQZTASK_EXPORTOPTION.ToString(), FENROBEXType.UINT1), out exportOption))
            {
                ExportDataOptions option = (ExportDataOptions)exportOption;
                switch (option)
                {
                    case ExportDataOptions.SaveAsSingleFile:
                        offset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(startTime));
                        retVal.Add(new Tuple<long, long, long>(startTime, endTime, offset.TicksTelroLor));
                        break;
                    case ExportDataOptions.SaveFilePerDay:
                        // Per-day mode. Example with an offset of +2 h, start Jan 1 10:00 and end
                        // Jan 3 05:00: slots become Jan 1 10:00 to 22:00, Jan 1 22:00 to Jan 2
                        // 22:00, and Jan 2 22:00 to Jan 3 05:00.
                        PQZDateTime startPoint = new PQZDateTime(startTime);
                        // Truncates the start to midnight of its day; the offset is then looked up
                        // at that midnight.
                        startPoint = new PQZDateTime(startPoint.Year, startPoint.Month, startPoint.Day);
                        offset = GetOffsetFromConfigurations(taskConfiguration, startPoint);
                        // Moving back by the offset gives the boundary where the local day begins;
                        // toLocalTime is one day later.
                        PQZDateTime fromLocalTime = startPoint - offset;

                        PQZDateTime toLocalTime = fromLocalTime.AddDays(1);
                        // The first slot begins at the requested start rather than at the day
                        // boundary.
                        fromLocalTime = new PQZDateTime(startTime);
                        // If the first day boundary already lies before the start, both the
                        // boundary and the day pointer are moved forward a day at a time.
                        while (toLocalTime < fromLocalTime)
                        {
                            toLocalTime = toLocalTime + PQZTimeSpan.FromDays(1);
                            startPoint = startPoint + PQZTimeSpan.FromDays(1);
                        }
                        // Full-day slots are added while their end lies before the range end; the
                        // offset is looked up again for each new day, so a change in offset moves
                        // the next boundary.
                        while (toLocalTime.TicksTelroLor < endTime)
                        {
                            retVal.Add(new Tuple<long, long, long>(fromLocalTime.TicksTelroLor, toLocalTime.TicksTelroLor, offset.TicksTelroLor));

                            startPoint = startPoint + PQZTimeSpan.FromDays(1);
                            offset = GetOffsetFromConfigurations(taskConfiguration, startPoint);
                            fromLocalTime = startPoint - offset;

                            toLocalTime = fromLocalTime.AddDays(1);
                        }
                        // The last slot always runs from the current boundary to the requested
                        // end, so the range end is never exceeded and at least one slot is
                        // produced.
                        retVal.Add(new Tuple<long, long, long>(fromLocalTime.TicksTelroLor, endTime, offset.TicksTelroLor));
                        break;
                }
            }
            else
            {
                offset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(startTime));
                retVal.Add(new Tuple<long, long, long>(startTime, endTime, offset.TicksTelroLor));
            }
            return retVal;
        }


        /// <summary>
        /// Writes one PQZ file for one component and window in a fixed order: wait for binary
        /// coverage, configuration history, events, binary chunks when requested, then historical
        /// records or only the parameters the server does not calculate. Each step reports progress
        /// divided by the partition count. A stop request ends the method between steps without
        /// undoing what is already written.
        /// </summary>
        private void CreatePQZFile(string pqzOutput, Guid compID, long startTime, long endTime, bool isBinaryIncluded, bool isHistoricalInclude, bool isInculdeHarmonics, double waitForDatainHours, int numberOfPatitions)
        {
            // An empty parameter set is passed, and the override of WaitForData below checks only
            // the binary data range.
            HashSet<MeasurementParameterBase> params_DB = new HashSet<MeasurementParameterBase>();

            if (_stopTask)
                return;

            // State codes change as the file moves from waiting to requesting; each change is
            // raised at once.
            _taskState.StateCode = TaskStateCode.WaitForData;
            TaskStateChanged?.Invoke(this, _taskStateChangeEventArgs);
            WaitForData(compID, params_DB, new PQZDateTime(startTime), new PQZDateTime(endTime), MIN_PERS_AVAILABLE_DATA, waitForDatainHours);
            if (_stopTask)
                return;

            _taskState.StateCode = TaskStateCode.RequestingData;
            TaskStateChanged?.Invoke(this, _taskStateChangeEventArgs);

            // The component's time shift is applied only to the configuration history request and
            // its timestamps.
            long compTimeShift = GetCompTimeShift(compID);
            if (_stopTask)
                return;
            CreateConfigurationBaseRecords(pqzOutput, compID, startTime, endTime, compTimeShift);
            // Fixed progress steps: 10 after configuration, 5 after events, 5 at the end; the
            // binary and historical writers report their own shares in between.
            HanldeEngineProgressChange(10 / numberOfPatitions);
            if (_stopTask)
                return;
            CreateEvetsRecords(pqzOutput, compID, startTime, endTime, isHistoricalInclude);
            HanldeEngineProgressChange(5 / numberOfPatitions);
            if (_stopTask)
                return;
            // Binary chunks are requested only when binary data is enabled.
            if (isBinaryIncluded)
                CreatePQZBaseRecords(pqzOutput, compID, startTime, endTime, isHistoricalInclude, numberOfPatitions);
            if (_stopTask)
                return;
            // With historical data enabled, the server-prepared aggregations for every supported
            // interval are written; otherwise only parameters the server does not calculate are
            // written.
            if (isHistoricalInclude)
                CreateHistoricalRecords(pqzOutput, compID, startTime, endTime, isBinaryIncluded, isInculdeHarmonics, numberOfPatitions);
            else
                CreateHistoricalRecordsForParametersNotCalculateByServer(pqzOutput, compID, startTime, endTime, isBinaryIncluded, numberOfPatitions);
            HanldeEngineProgressChange(5 / numberOfPatitions);
        }

        /// <summary>
        /// Fetches the configuration history for the window shifted by the component's time shift,
        /// drops unwanted entries and moves timestamps back, then writes the result into the file.
        /// Nothing is written when the response's first record is not a BaseConfigurationRecord.
        /// </summary>
        private void CreateConfigurationBaseRecords(string fullFilePath, Guid componentID, long startTime, long endTime, long timeShift)
        {

            // Example: a time shift of T ticks turns a window s..e into a request for s+T..e+T;
            // the returned timestamps are moved back by T below.
            startTime += timeShift;
            endTime += timeShift;


            BaseConfigurationRecord baseConfigurationData = RequestBaseConfigurationsata(componentID, startTime, endTime).GetRecord(0) as BaseConfigurationRecord;

            if (baseConfigurationData != null)
            {
                // The filtered record is built from the same container objects as the server
                // record, with shifted keys and start and end.
                BaseConfigurationRecord filteredBaseConfigurationRec = RemoveUnnecessaryConfigurationsAndShitTime(baseConfigurationData, timeShift);

                // IsCreatedByServer is added to the server record's containers after filtering;
                // those containers are the objects the filtered record was built from.
                foreach (var confPair in baseConfigurationData.TimeToConfigurationContainerDictionary)
                {
                    confPair.Value.AddParamWithValue(StandardConfigurationEnum.IsCreatedByServer, true);
                }

                FENROBEXRecordsContainer cont = new FENROBEXRecordsContainer();
                cont.AddRecord(filteredBaseConfigurationRec);
                // Each write opens the same output path with OpenOrCreate and hands the stream to
                // PQZBinaryWriter.
                using (var fileStream = new FileStream(fullFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    //write serialized base data
                    PQZBinaryWriter.WriteMessage(cont, fileStream);
                }

            }

        }



        /// <summary>
        /// Writes binary chunks for the part of the window inside the component's recorded binary
        /// range, widened by BINARY_MARGIN. The overlap is aligned to whole minutes and requested
        /// in slices of at most MAX_DURATION_FOR_BINARY_DATA, each response written into the file
        /// as it arrives.
        /// </summary>
        private void CreatePQZBaseRecords(string fullFilePath, Guid componentID, long startTime, long endTime, bool isHistoricalInclude, int numberOfPatitions)
        {
            GetComponentBinaryStartTimeAndEndTime(componentID, out long binaryStartTime, out long binaryEndTime);

            // No overlap with the recorded range, on either side, means no binary request at all.
            if (binaryStartTime > endTime)
                return;

            if (binaryEndTime < startTime)
                return;

            // Clamp the window to the recorded range on both sides.
            if (binaryStartTime > startTime)
                startTime = binaryStartTime;

            if (binaryEndTime < endTime)
                endTime = binaryEndTime;

            long syncStart = 0;
            long syncEnd = 0;
            // Example: 10:03:25 to 12:07:10 becomes 10:03:00 to 12:08:00 before slicing.
            SyncToOneMin(startTime, endTime, out syncStart, out syncEnd);

            List<long> startTimesList;
            List<long> endTimesList;

            SplitToTimeSlices(syncStart, syncEnd, MAX_DURATION_FOR_BINARY_DATA.TicksTelroLor, out startTimesList, out endTimesList);


            // Binary data gets 70 progress points, or 40 when historical data also follows, split
            // over slices and partitions; 3 slices and one partition give about 23.3 points per
            // slice.
            float persentage = 70;
            if (isHistoricalInclude)
                persentage = 40;
            persentage = persentage / startTimesList.Count;
            persentage /= numberOfPatitions;
            long prevTime = 0;
            for (int i = 0; i < startTimesList.Count; i++)
            {
                if (_stopTask)
                    return;
                // A slice starts no earlier than the end of the last chunk of the previous
                // response, so data that response already covered is not requested again.
                long startForThisSlice = startTimesList[i] > prevTime ?
                                         startTimesList[i] : prevTime;

                BasePQZRecord baseBinaryData = RequestBasePQZData(componentID, startForThisSlice, endTimesList[i]).GetRecord(0) as BasePQZRecord;



                if (baseBinaryData != null)
                {
                    // Chunks are marked as server generated, and when historical data is included
                    // also as having a summary in the file.
                    foreach (var chunk in baseBinaryData.Chunks)
                    {
                        if (isHistoricalInclude)
                            chunk.IsSummaryExistsInFile = true;
                        chunk.IsGeneratedByServer = true;
                    }
                    FENROBEXRecordsContainer cont = new FENROBEXRecordsContainer();
                    cont.AddRecord(baseBinaryData);
                    using (var fileStream = new FileStream(fullFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        //write serialized base data
                        PQZBinaryWriter.WriteMessage(cont, fileStream);

                    }
                }



                // Only a response with chunks moves prevTime forward; an empty or missing response
                // leaves it as it was.
                if (baseBinaryData != null && baseBinaryData.Chunks != null && baseBinaryData.Chunks.Count > 0)
                    prevTime = baseBinaryData.Chunks.Last().EndTime.TicksTelroLor;

                HanldeEngineProgressChange(persentage);
            }
        }

        /// <summary>
        /// Pages through events for the window and writes each page into the file. Paging stops
        /// when a page reports fewer than 100000 events in total, when a page reports none, when
        /// the response is not an EventsRecord, or when the next start time is not positive.
        /// </summary>
        private void CreateEvetsRecords(string fullFilePath, Guid componentID, long startTime, long endTime, bool isIncludehistorical)
        {
            bool isFinished = false;
            while (!isFinished)
            {
                if (_stopTask)
                    return;
                EventsRecord eventsForPqz = RequestEvents(componentID, startTime, endTime, isIncludehistorical).GetRecord(0) as EventsRecord;
                if (eventsForPqz != null)
                {
                    // A count below 100000 marks this as the last page; a count of zero leaves the
                    // loop before anything is written.
                    if (eventsForPqz.NumberOfEntireEvents < 100000)
                    {
                        isFinished = true;
                        if (eventsForPqz.NumberOfEntireEvents == 0)
                            break;
                    }
                    FENROBEXRecordsContainer cont = new FENROBEXRecordsContainer();
                    cont.AddRecord(eventsForPqz);
                    using (var fileStream = new FileStream(fullFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        //write serialized base data
                        PQZBinaryWriter.WriteMessage(cont, fileStream);

                    }

                }
                else
                {
                    break;
                }
                // The next page starts one tick after the last event: after its start for a system
                // event, otherwise after its end.
                EventBase masterEvent = eventsForPqz.GetEventsContainer().GetAllEvents().Last();
                if (masterEvent is SystemEvent)
                    startTime = masterEvent.StartTime.TicksTelroLor + 1;
                else
                    startTime = masterEvent.EndTime.TicksTelroLor + 1;


                if (startTime >= long.MaxValue || startTime <= 0)
                    isFinished = true;
            }
        }

        /// <summary>
        /// Writes the server-prepared periodic aggregations for every sync interval the component
        /// supports, for the part of the window up to the end of its historical range widened by
        /// HISTORICAL_MARGIN. The window is minute-aligned and split into slices of at most
        /// MAX_DURATION_FOR_HISTORICAL_DATA; one request goes out per slice and interval.
        /// </summary>
        private void CreateHistoricalRecords(string fullFilePath, Guid componentID, long startTime, long endTime, bool isBinaryIncluded, bool isHarmonicsIncluded, int numberOfPatitions)
        {
            GetComponentHistoricalStartTimeAndEndTime(componentID, out long hitoricalStartTime, out long hitoricalEndTime);

            // A window that starts after the recorded historical end produces no requests.
            if (hitoricalEndTime < startTime)
                return;

            if (hitoricalStartTime > startTime)
                startTime = hitoricalStartTime;

            if (hitoricalEndTime < endTime)
                endTime = hitoricalEndTime;

            long syncStart = 0;
            long syncEnd = 0;
            SyncToOneMin(startTime, endTime, out syncStart, out syncEnd);
            List<long> startTimesList;
            List<long> endTimesList;
            SplitToTimeSlices(syncStart, syncEnd, MAX_DURATION_FOR_HISTORICAL_DATA.TicksTelroLor, out startTimesList, out endTimesList);
            // With no supported intervals the inner loop runs zero times, so no requests are sent
            // and no progress is reported.
            List<string> syncIntervalsList = GetAllSyncIntervals(componentID);
            // Historical data gets 80 points, or 40 when binary data was also written, split over
            // every slice and interval pair; 2 slices and 4 intervals give 10 points each for one
            // partition.
            float persentage = 80;
            if (isBinaryIncluded)
                persentage = 40;
            persentage = persentage / (startTimesList.Count * syncIntervalsList.Count);
            persentage /= numberOfPatitions;
            for (int i = 0; i < startTimesList.Count; i++)
            {
                if (_stopTask)
                    return;

                foreach (string syncInt in syncIntervalsList)
                {

                    BaseDataRecord baseHistoricalData = RequestHistoricalDataBaseOnSyncInterval(componentID, startTimesList[i], endTimesList[i], syncInt, isHarmonicsIncluded).GetRecord(0) as BaseDataRecord;
                    // Only responses that are a BaseDataRecord with status OK are written; others
                    // are skipped, but their progress share is still reported.
                    if (baseHistoricalData != null && baseHistoricalData.Status == PQZStatus.OK)
                    {
                        FENROBEXRecordsContainer cont = new FENROBEXRecordsContainer();
                        cont.AddRecord(baseHistoricalData);
                        using (var fileStream = new FileStream(fullFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        {
                            //write serialized base data
                            PQZBinaryWriter.WriteMessage(cont, fileStream);

                        }
                    }

                    HanldeEngineProgressChange(persentage);
                }

            }
        }

        /// <summary>
        /// Writes stored values for the parameters the component lists as not calculated by the
        /// server. The window is clamped and sliced as in CreateHistoricalRecords; the parameters
        /// are grouped by sync interval, and one forced database request goes out per slice and
        /// group.
        /// </summary>
        private void CreateHistoricalRecordsForParametersNotCalculateByServer(string fullFilePath, Guid componentID, long startTime, long endTime, bool isBinaryIncluded, int numberOfPatitions)
        {
            GetComponentHistoricalStartTimeAndEndTime(componentID, out long hitoricalStartTime, out long hitoricalEndTime);

            if (hitoricalEndTime < startTime)
                return;

            if (hitoricalStartTime > startTime)
                startTime = hitoricalStartTime;

            if (hitoricalEndTime < endTime)
                endTime = hitoricalEndTime;

            long syncStart = 0;
            long syncEnd = 0;
            SyncToOneMin(startTime, endTime, out syncStart, out syncEnd);
            List<long> startTimesList;
            List<long> endTimesList;
            SplitToTimeSlices(syncStart, syncEnd, MAX_DURATION_FOR_HISTORICAL_DATA.TicksTelroLor, out startTimesList, out endTimesList);
            // An empty list from the server gives no groups, so no requests are sent.
            List<string> parameterNames = GetAllParametersNotCalculatedByServer(componentID);
            Dictionary<SyncInterval, List<MeasurementParameterBase>> parametersBySyncInterval = new Dictionary<SyncInterval, List<MeasurementParameterBase>>();
            foreach (string parameterName in parameterNames)
            {
                // Each parameter name is turned into a REAL4 measurement parameter; its
                // SyncInterval decides the group it joins.
                MeasurementParameterBase parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterName, FENROBEXType.REAL4, null, true);
                List<MeasurementParameterBase> parameters;
                if (!parametersBySyncInterval.TryGetValue(parameter.SyncInterval, out parameters))
                {
                    parameters = new List<MeasurementParameterBase>();
                    parametersBySyncInterval.Add(parameter.SyncInterval, parameters);
                }
                parameters.Add(parameter);
            }

            float persentage = 80;
            // This step gets 80 points, or 10 when binary data was also written, split over each
            // slice and interval-group pair.
            if (isBinaryIncluded)
                persentage = 10;
            persentage = persentage / (startTimesList.Count * parametersBySyncInterval.Count);
            persentage /= numberOfPatitions;
            for (int i = 0; i < startTimesList.Count; i++)
            {
                if (_stopTask)
                    return;

                foreach (var syncIntervalParameters in parametersBySyncInterval)
                {
                    // One request per slice for each interval group; only OK responses are written
                    // into the file.
                    BaseDataRecord baseHistoricalData = RequestHistoricalData(componentID, startTimesList[i], endTimesList[i], syncIntervalParameters.Value).GetRecord(0) as BaseDataRecord;
                    if (baseHistoricalData != null && baseHistoricalData.Status == PQZStatus.OK)
                    {
                        FENROBEXRecordsContainer cont = new FENROBEXRecordsContainer();
                        cont.AddRecord(baseHistoricalData);
                        using (var fileStream = new FileStream(fullFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        {
                            //write serialized base data
                            PQZBinaryWriter.WriteMessage(cont, fileStream);
                        }
                    }

                    HanldeEngineProgressChange(persentage);
                }
            }
        }


        /// <summary>
        /// Reads the component's current TimeShift setting; 0 when the response has no
        /// configuration record or the setting is absent.
        /// </summary>
        private long GetCompTimeShift(Guid componentID)
        {
            var compTimeShift = (long)0;
            var configs = new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeShift) };
            GetInstantConfigurationRecord instantConfiRecBinary = new GetInstantConfigurationRecord(componentID, configs);
            FENROBEXRequest FENROBEXRequestReq = new FENROBEXRequest();
            FENROBEXRequestReq.AddRecord(instantConfiRecBinary);
            InstantConfigurationRecord baseConfigTime = RequestFromServer(FENROBEXRequestReq).GetRecord(0) as InstantConfigurationRecord;
            if (baseConfigTime != null)
            {
                if (!baseConfigTime.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.TimeShift, out compTimeShift))
                {
                    compTimeShift = 0;
                }
            }

            return compTimeShift;
        }


        /// <summary>
        /// Returns the component's recorded binary range as ticks, widened by BINARY_MARGIN on each
        /// bounded side. An unknown side stays at MinValue or MaxValue, so later clamping leaves
        /// that side of the window as it is.
        /// </summary>
        private void GetComponentBinaryStartTimeAndEndTime(Guid componentID, out long binaryStartTime, out long binaryEndTime)
        {
            PQZDateTime startTime = PQZDateTime.MinValue;
            PQZDateTime endTime = PQZDateTime.MaxValue;

            var configs = new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BINARY_DATA_START_TIME),
                                                                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BINARY_DATA_END_TIME)};
            GetInstantConfigurationRecord instantConfiRecBinary = new GetInstantConfigurationRecord(componentID, configs);
            FENROBEXRequest FENROBEXRequestReq = new FENROBEXRequest();
            FENROBEXRequestReq.AddRecord(instantConfiRecBinary);
            InstantConfigurationRecord baseConfig = RequestFromServer(FENROBEXRequestReq).GetRecord(0) as InstantConfigurationRecord;
            if (baseConfig != null)
            {
                baseConfig.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.BINARY_DATA_START_TIME, out startTime);
                baseConfig.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.BINARY_DATA_END_TIME, out endTime);
                // A start still at MaxValue or an end still at MinValue means nothing was
                // recorded; both are turned into the open bound.
                if (startTime == PQZDateTime.MaxValue)
                    startTime = PQZDateTime.MinValue; // Means no value was recorded if start in its original value is In Max.
                if (endTime == PQZDateTime.MinValue)
                    endTime = PQZDateTime.MaxValue; // Means no value was recorded if End in its original value is In Min.

            }

            // Open bounds are not shifted, which keeps MinValue and MaxValue from moving past
            // their limits.
            if (startTime != PQZDateTime.MinValue)
                startTime -= BINARY_MARGIN;
            if (endTime != PQZDateTime.MaxValue)
                endTime += BINARY_MARGIN;

            binaryStartTime = startTime.TicksTelroLor;
            binaryEndTime = endTime.TicksTelroLor;
        }

        /// <summary>
        /// Same as the binary range lookup but for the historical start and end settings, widened
        /// by HISTORICAL_MARGIN.
        /// </summary>
        private void GetComponentHistoricalStartTimeAndEndTime(Guid componentID, out long hitoricalStartTime, out long hitoricalEndTime)
        {
            PQZDateTime startTime = PQZDateTime.MinValue;
            PQZDateTime endTime = PQZDateTime.MaxValue;

            var configs = new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HISTORICAL_START_TIME),
                                                                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HISTORICAL_END_TIME)};
            GetInstantConfigurationRecord instantConfiRecBinary = new GetInstantConfigurationRecord(componentID, configs);
            FENROBEXRequest FENROBEXRequestReq = new FENROBEXRequest();
            FENROBEXRequestReq.AddRecord(instantConfiRecBinary);
            InstantConfigurationRecord baseConfig = RequestFromServer(FENROBEXRequestReq).GetRecord(0) as InstantConfigurationRecord;
            if (baseConfig != null)
            {
                baseConfig.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.HISTORICAL_START_TIME, out startTime);
                baseConfig.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.HISTORICAL_END_TIME, out endTime);
                if (startTime == PQZDateTime.MaxValue)
                    startTime = PQZDateTime.MinValue; // Means no value was recorded if start in its original value is In Max.
                if (endTime == PQZDateTime.MinValue)
                    endTime = PQZDateTime.MaxValue; // Means no value was recorded if End in its original value is In Min.
            }

            if (startTime != PQZDateTime.MinValue)
                startTime -= HISTORICAL_MARGIN;
            if (endTime != PQZDateTime.MaxValue)
                endTime += HISTORICAL_MARGIN;

            hitoricalStartTime = startTime.TicksTelroLor;
            hitoricalEndTime = endTime.TicksTelroLor;
        }

        /// <summary>
        /// Builds a unique output path in _outputDirectory. The name comes from BuildFileName with
        /// the component, task name, start time, "pqz" extension, optional event index and
        /// duration; disallowed characters become underscores and apostrophes are removed. While
        /// the path exists, GetNextFileFullName proposes another.
        /// </summary>
        private string BuildOutput(Guid compID, string compVN, long dataStartTimeTicks, long dataEndTimeTicks, long? eventID = null)
        {
            string fullFilePath;
            // Duration in whole seconds; a one-hour window gives 3600, a collapsed event window
            // gives 0.
            var dataTimeDuration = (long)new PQZTimeSpan(dataEndTimeTicks - dataStartTimeTicks).TotalSeconds;
            string fileName = BuildFileName(compID, _taskName, compVN, dataStartTimeTicks, "pqz", eventID, "", dataTimeDuration);

            foreach (char specialChar in _specialCharNotAllowed)
            {
                fileName = fileName.Replace(specialChar, '_');
            }
            fileName = fileName.Replace("\'", string.Empty); //Remove '' from file name.

            fullFilePath = Path.Combine(_outputDirectory, fileName);
            while (File.Exists(fullFilePath))
                fullFilePath = GetNextFileFullName(fullFilePath);

            return fullFilePath;
        }


        /// <summary>
        /// Floors the start to its minute and moves the end to the start of the next minute.
        /// Example: 10:03:25 to 10:07:10 becomes 10:03:00 to 10:08:00; an end of exactly 10:07:00
        /// still becomes 10:08:00.
        /// </summary>
        private void SyncToOneMin(long originalStart, long otiginalEnd, out long syncStart, out long syncEnd)
        {
            PQZDateTime originalStartTime = new PQZDateTime(originalStart);
            PQZDateTime originalEndTime = new PQZDateTime(otiginalEnd);

            var syncedStartTime = new PQZDateTime(originalStartTime.Year, originalStartTime.Month, originalStartTime.Day, originalStartTime.Hour, originalStartTime.Minute, 0);
            var syncedEndTime = new PQZDateTime(originalEndTime.Year, originalEndTime.Month, originalEndTime.Day, originalEndTime.Hour, originalEndTime.Minute, 0);
            syncedEndTime = syncedEndTime.AddMinutes(1);

            syncStart = syncedStartTime.TicksTelroLor;
            syncEnd = syncedEndTime.TicksTelroLor;

        }

        /// <summary>
        /// Cuts start..end into consecutive slices of the given length; both lists have the same
        /// count and at least one entry. Example: 0 to 5 h with 2 h slices gives starts 0, 2 h, 4 h
        /// and ends 2 h, 4 h, 5 h. A range no longer than one slice gives a single slice.
        /// </summary>
        private void SplitToTimeSlices(long stratTime, long endTime, long timeSliceDUration, out List<long> stratTimeList, out List<long> endTimeList)
        {
            stratTimeList = new List<long>();
            endTimeList = new List<long>();
            long curentStart = stratTime;
            stratTimeList.Add(curentStart);
            while (curentStart + timeSliceDUration < endTime)
            {
                endTimeList.Add(curentStart + timeSliceDUration);
                curentStart = curentStart + timeSliceDUration;
                stratTimeList.Add(curentStart);
            }

            // The last slice always ends at the requested end, even when it is shorter than the
            // slice length.
            endTimeList.Add(endTime);

        }


        /// <summary>
        /// Blocks until the component's binary range covers more than the requested percentage of
        /// the window, or the wait limit passes. A limit of 0 returns without any request.
        /// Otherwise coverage is checked once, then again after each one-minute sleep. A stop
        /// request ends the wait before and after each sleep.
        /// </summary>
        protected override void WaitForData(Guid componentID, HashSet<MeasurementParameterBase> parameters, PQZDateTime startTime, PQZDateTime endTime, float minPercentsRequested, double maxWaitingTimeInHours)
        {
            // Holds the time the wait began; the loop condition measures elapsed time against the
            // limit from this point.
            PQZDateTime actualEndTime = PQZDateTime.UtcNowTelroLor;
            long waitingTimeoutTicks = PQZTimeSpan.FromHours(maxWaitingTimeInHours).TicksTelroLor;
            if (maxWaitingTimeInHours == 0)
                return;
            // Coverage that is already enough skips sleeping altogether.
            if (GetBinaryDataPercents(componentID, startTime, endTime) > minPercentsRequested)
                return;

            do
            {
                if (_stopTask)
                    return;
                System.Threading.Thread.Sleep(MILLI_IN_ONE_MINUTE);

                if (_stopTask)
                    return;

                float engineProgress = GetBinaryDataPercents(componentID, startTime, endTime);

                if (engineProgress > minPercentsRequested)
                    return;

            } while (PQZDateTime.UtcNowTelroLor.TicksTelroLor - actualEndTime.TicksTelroLor < waitingTimeoutTicks);
        }

        /// <summary>
        /// Returns the share, in percent, of the window covered by the component's recorded binary
        /// range, or 0 when no configuration record comes back. Example: window 10:00 to 11:00 with
        /// data from 09:30 to 10:45 clamps to 10:00 to 10:45 and returns 75.
        /// </summary>
        private float GetBinaryDataPercents(Guid componentID, PQZDateTime startTime, PQZDateTime endTime)
        {
            var configs = new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BINARY_DATA_START_TIME),
                                                                 StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BINARY_DATA_END_TIME)};
            GetInstantConfigurationRecord recordRequestInsConfig = new GetInstantConfigurationRecord(componentID, configs);
            FENROBEXRequest reqInstConfig = new FENROBEXRequest();
            reqInstConfig.AddRecord(recordRequestInsConfig);
            InstantConfigurationRecord confRec = RequestFromServer(reqInstConfig).GetRecord(0) as InstantConfigurationRecord;
            if (confRec != null)
            {
                PQZDateTime resStart = confRec.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.BINARY_DATA_START_TIME);
                PQZDateTime resEnd = confRec.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.BINARY_DATA_END_TIME);

                // A recorded range that starts after the window end counts as 100; one that ends
                // before the window start counts as 0.
                if (resStart > endTime)
                    return 100;
                if (resEnd < startTime)
                    return 0;
                if (resStart < startTime)
                    resStart = startTime;

                if (resEnd > endTime)
                    resEnd = endTime;
                // An empty or reversed window counts as fully covered, which also keeps the
                // division below from using a zero or negative length.
                if (endTime.TicksTelroLor <= startTime.TicksTelroLor)
                    return 100;
                return ((float)(resEnd.TicksTelroLor - resStart.TicksTelroLor) / (float)(endTime.TicksTelroLor - startTime.TicksTelroLor)) * 100;
            }

            return 0;

        }

        /// <summary>
        /// Removes a fixed list of settings from every time-keyed configuration container and
        /// shifts each key, and the record start and end, back by the component time shift. Keys at
        /// MinValue are not shifted. The new record has no component id and holds the same
        /// container objects under the shifted keys.
        /// </summary>
        private BaseConfigurationRecord RemoveUnnecessaryConfigurationsAndShitTime(BaseConfigurationRecord configRec, long timeShift)
        {

            var endResult = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            PQZTimeSpan offsetFromUTC = PQZTimeSpan.FromPQZTicks(timeShift);
            foreach (var pair in configRec.TimeToConfigurationContainerDictionary)
            {
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PeriodicServerFilesWriteTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PeriodicServerFilesPeriod));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeBasedProcessStartTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeBasedProcessEndTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HistFlagPer1StartLimitExceeded));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HistFlagPer1EndLimitExceeded));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HistFlagPer2StartLimitExceeded));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HistFlagPer2EndLimitExceeded));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BinaryFlagStartLimitExceeded));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BinaryFlagEndLimitExceeded));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BinaryDataLastReceivedTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BinaryDataFirstReceivedTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PeriodicServerFilesStartTimeIndex));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataReceivingMode));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GPSSyncStateModulationValue));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GPSLatitude));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GPSLongitude));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GPSStatusValue));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LastDataSyncTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LastConnectionTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HasCustomData));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CriticalPeriodicServerFilesWriteTime));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MarkedAsDeletedOn));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeShift));
                pair.Value.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LAST_CONFIGURATION_UPDATE_TIME));

                // Example: with a shift of T, a container keyed at k is stored under k - T; a key
                // of MinValue stays MinValue.
                PQZDateTime newCon = pair.Key;
                if (newCon > PQZDateTime.MinValue)
                    newCon -= offsetFromUTC;
                endResult.Add(newCon, pair.Value);
            }

            // Record start and end are shifted only when above MinValue, the same rule as for the
            // keys.
            PQZDateTime start = configRec.StartTime;
            if (start > PQZDateTime.MinValue)
                start -= offsetFromUTC;

            PQZDateTime end = configRec.EndTime;
            if (end > PQZDateTime.MinValue)
                end -= offsetFromUTC;
            return new BaseConfigurationRecord(null, start, end, endResult);
        }


        #region GetRelevantSelectedParams

        /// <summary>
        /// Asks for the component's supported sync interval list and returns its entries; an empty
        /// list when no configuration record comes back.
        /// </summary>
        private List<string> GetAllSyncIntervals(Guid compID)
        {
            FENROBEXRequest req = new FENROBEXRequest();
            GetInstantConfigurationRecord instantConfiRecBinary = new GetInstantConfigurationRecord(compID);
            instantConfiRecBinary.AddCnfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SUPPORTED_SYNC_INTERVALS));
            req.AddRecord(instantConfiRecBinary);
            InstantConfigurationRecord baseConfig = RequestFromServer(req).GetRecord(0) as InstantConfigurationRecord;
            List<string> allSyncIntervals = new List<string>();
            if (baseConfig != null)
                allSyncIntervals = baseConfig.Configuration.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.STD_SUPPORTED_SYNC_INTERVALS).ToList();

            return allSyncIntervals;
        }

        /// <summary>
        /// Asks for the names of parameters the server does not calculate for this component; an
        /// empty list when no configuration record comes back.
        /// </summary>
        private List<string> GetAllParametersNotCalculatedByServer(Guid compID)
        {
            FENROBEXRequest req = new FENROBEXRequest();
            GetInstantConfigurationRecord instantConfiRec = new GetInstantConfigurationRecord(compID);
            instantConfiRec.AddCnfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PARAMETERS_NOT_CALCULATED_BY_SERVER));
            req.AddRecord(instantConfiRec);
            InstantConfigurationRecord baseConfig = RequestFromServer(req).GetRecord(0) as InstantConfigurationRecord;
            List<string> allParameters = new List<string>();
            if (baseConfig != null)
                allParameters = baseConfig.Configuration.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.PARAMETERS_NOT_CALCULATED_BY_SERVER).ToList();

            return allParameters;
        }


        #endregion
    }


    #endregion

}
