/*
 * Produces one document per component from layout templates, for a configured time window or a
 * triggering event. Run parses the XML configuration, sets global number and date formats, builds
 * TaskConfigurationData and calls RunExportTask, whose event, schedule and single overrides here
 * all end in CreateExportFiles. There each component gets an investigation of feeder and event
 * views; each chart is filled by a server request chosen by chart type, wrapped in layout
 * providers and written as a docx file. Run then waits for the files to unlock, stores them,
 * builds notifications and reports the result. Progress, state code and description live in
 * _taskState and reach listeners through TaskStateChanged, while Stop sets a flag that is checked
 * between steps.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using System.Threading.Tasks;

using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Common.Values;
using FENROBEX.AddOn.Views.Tasks;

using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.CommonTask;
using FENROBEX.PQZxml;
using TelroLor;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout;
using FENROBEX.PQZBinary;
using FENROBEX.CommonUI.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Utils;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;

using ExportUtilities = FENROBEX.CommonUI.Utils.ExportUtils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Template;
using System.Reflection;
using System.Threading;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask
{
    public partial class ExportBasedOnTemplateTask : ExportDataBaseTask, ITask, IDisposable
    {
        #region Members
        /*-----------------------------------------------------------------------------------------------------------*/
        private const string TASK_TYPE = "BasedOnTemplate";
        private const string TASK_GROUP = "Export";
        private const string TEMP_FOLDER = "Temp";
        private const string EXTENSION = "docx";
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportBasedOnTemplateMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportBasedOnTemplateMessages.Messages.ExportBasedOnTemplate.xml";
        private const string EVENT_LOG_SOURCE = "Application";
        /// <summary>
        /// Fallback decimal places: SetPrecision uses 3 for plain numbers and 2 for percentages
        /// when the configuration has no NUMERAL_FORMAT decimal-places entries for them.
        /// </summary>
        protected const uint NUMERIC_PERCISION = 3;
        protected const uint PERCENTAGE_PERCISION = 2;
        /// <summary>
        /// Share of the 0 to 100 progress scale given to CreateExportFiles, split into three equal
        /// steps per component. The other increments add 5 more: Run adds 1 twice and
        /// GetBaseOnTaskConfigurations adds 1 and then 2. A full run therefore reaches 99 before
        /// Run writes 100 on success.
        /// </summary>
        private const double EXPORT_DATA_PROGRESS_TOTAL = 94;
        /// <summary>
        /// Single mutable state object for the whole task. Every handler changes it in place and
        /// then raises TaskStateChanged, so progress, state code, description and the notification
        /// texts all accumulate here.
        /// </summary>
        private BasedOnTemplateTaskState _taskState;
        /// <summary>
        /// Built once in the constructor around _taskState and passed to every TaskStateChanged
        /// raise. No new args object is made per change.
        /// </summary>
        private TaskStateChangendArgs _taskStateChangeEventArgs;
        /// <summary>
        /// Filled by Run with one entry per produced file path, taken after the unlock loop may
        /// have replaced paths with moved ones. GetOutput hands out this same list.
        /// </summary>
        private List<BasedOnTemplateOutput> _outputs;
        /// <summary>
        /// Assigned by Run from GetBaseOnTaskConfigurations. BasedOnTemplateData and the request
        /// and summary helpers dereference it, so they throw a NullReferenceException if used
        /// before Run has parsed the configuration.
        /// </summary>
        private TaskConfigurationData _commonTaskConfigurations;
        /// <summary>
        /// Set to true by the data-gathering helpers when a view, chart, event request or record
        /// fails while the export itself carries on.
        /// </summary>
        internal bool HasFailuresOnSomeReports;
        /// <summary>
        /// Point count requested for Scatter and Summary charts in FillChartsWithData, so each of
        /// those requests asks for a single point per parameter.
        /// </summary>
        private const int TREND_SUMMARY_WHISHED_NUMBER_OF_POINTS = 1;

        public TaskConfigurationData TaskConfigurations
        {
            get { return _commonTaskConfigurations; }
        }

        /// <summary>
        /// Reads through _commonTaskConfigurations, so it throws until Run has assigned that field.
        /// The summary helpers and FillChartsWithData read PowerFactorDisplayMode and
        /// FlaggingApproach from here.
        /// </summary>
        public BasedOnTemplateDataContainer BasedOnTemplateData
        {
            get { return _commonTaskConfigurations.BasedOnTemplateDataContainer; }
        }

        #endregion
        #region Constructor
        /*-----------------------------------------------------------------------------------------------------------*/
        public ExportBasedOnTemplateTask(
            Action<byte[], Action<byte[]>> binaryAsyncRequest,
            Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest,
            Func<string, string> xmlRequest,
            Guid taskID,
            string taskName)
        {
            // RequestBinaryFromServer sends every server request through _binaryRequest,
            // synchronously on the calling thread.
            this._binaryAsyncRequest = binaryAsyncRequest;
            this._xmlAsyncRequest = xmlAsyncRequest;
            this._binaryRequest = binaryRequest;
            this._xmlRequest = xmlRequest;
            this._taskId = taskID;
            this._taskName = taskName;
            // Translated text with an English default. It becomes the background-thread message of
            // the task state created on the next line.
            string backGroundThreadMessage = TranslationManager.Instance.TranslateOrSetDefault("ExportBasedOnTemplateTask_BasedOnTemplateTaskState_CreatingBasedOnTemplateFiles", "Creating files based on layout template");
            _taskState = new BasedOnTemplateTaskState(taskID, taskName, backGroundThreadMessage, "BaseOnTemplate");
            _taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);
            _outputs = new List<BasedOnTemplateOutput>();
        }
        #endregion
        #region ProtectedAbstractProperties
        /*-----------------------------------------------------------------------------------------------------------*/
        protected override String LocalAssemblyName
        {
            get { return LOCAL_ASSEMBLY_NAME; }
        }

        protected override String LocalDefaultLanguageResourcePathInAssembly
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; }
        }
        #endregion

        #region Event Members
        /*-----------------------------------------------------------------------------------------------------------*/
        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

        #endregion
        #region Event Handlers
        /*-----------------------------------------------------------------------------------------------------------*/
        protected override String CreateDefaultNotificationMessage(
            List<string> componentsNames,
            String taskName,
            String addonVersion,
            String taskTriggerType,
            String taskStatus)
        {
            // Builds a plain-text summary: a heading, an optional numbered component list, then
            // task name, group, type, add-on version, trigger type and result. Each label is
            // translated with an English default. Components are numbered from zero, so the names
            // A and B give the lines "0) A" and "1) B". A null or empty component list drops that
            // block together with its trailing blank line.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
            sb.AppendLine("");

            if ((componentsNames != null) && (componentsNames.Count > 0))
            {
                sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name") + ": ");

                for (int i = 0; i < componentsNames.Count; i++)
                {
                    sb.AppendLine(i.ToString() + ") " + componentsNames[i]);
                }

                sb.AppendLine("");
            }

            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": " + taskName);
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": " + TranslationManager.Instance.TranslateOrSetDefault("ExportExcelTask_ExportExcelTask_Excel", TASK_TYPE));
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": " + addonVersion);
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type") + ": " + taskTriggerType);
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result") + ": " + taskStatus);
            sb.AppendLine("");
            sb.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -");

            return sb.ToString();
        }

        protected override string GetAssemblyDirectoryName()
        {
            // Resolves the folder of the assembly that holds this class from its CodeBase URI.
            // LocalPath turns the file URI into an ordinary path, so a URI pointing to
            // dir/sub/task.dll yields dir/sub.
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportBasedOnTemplateTask)).CodeBase).LocalPath);
        }

        protected override void GetEventsDataFromConfigurations(
            ConfigurationParameterAndValueContainer taskConfiguration,
            out List<EventClass> eventsToRecordsList,
            out List<Tuple<EventClass, uint>> customEvents,
            out long preMargin,
            out long postMargin)
        {
            // The events-to-record setting is itself an XML configuration container stored as a
            // string. It is parsed a second time before the event list, the custom events and the
            // pre and post margins are read from it.
            ConfigurationParameterAndValueContainer parametersToRecordsConfig =
                PQZxmlReader.ReadConfigurationAndValueContainer(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ExportBasedScheduleTask_EventsToBeRecorded));
            EventXMLUtility.ReadEventsAndCustomEVents(parametersToRecordsConfig.GetConfigurationValue<String>(StandardConfigurationEnum.EventsToBeRecorded_Events), out eventsToRecordsList, out customEvents);
            preMargin = parametersToRecordsConfig.GetConfigurationValue<long>(StandardConfigurationEnum.ExportBasedScheduleTask_EventsPreMargin);
            postMargin = parametersToRecordsConfig.GetConfigurationValue<long>(StandardConfigurationEnum.ExportBasedScheduleTask_EventsPostMargin);
        }

        protected override bool GetEventsToEventLogFromConfigurations(
            ConfigurationParameterAndValueContainer taskConfiguration,
            out List<EventClass> eventsList,
            out List<Tuple<EventClass, uint>> customEvents,
            out long preMargin,
            out long postMargin)
        {
            // The outputs are set to empty lists and zero margins first, so callers get usable
            // values when the publisher setting is absent and false is returned.
            eventsList = new List<EventClass>();
            customEvents = new List<Tuple<EventClass, uint>>();
            preMargin = 0;
            postMargin = 0;
            String eventsPublisherXmlConfig;

            // The publisher setting is nested XML as well. When it is present, it is parsed and
            // handed to GetEventsLogFromContainer, whose result becomes the return value.
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EventsPublisher_EventsPublisherEvents, out eventsPublisherXmlConfig))
            {
                ConfigurationParameterAndValueContainer eventsNetworkConfig = PQZxmlReader.ReadConfigurationAndValueContainer(eventsPublisherXmlConfig);
                return GetEventsLogFromContainer(eventsNetworkConfig, out eventsList, out customEvents, out preMargin, out postMargin);
            }

            return false;
        }

        protected override string GetTaskGroup()
        {
            return TASK_GROUP;
        }

        protected override string GetTaskType()
        {
            return TASK_TYPE;
        }

        protected override void HandleException(string exceptionMessage)
        {
            // Run's catch sends every exception here, so the description always carries the "Fail
            // to parse configuration" prefix followed by the message, even for server or file
            // errors. The state moves to FinishedWithErrors and listeners are told at once. Run
            // raises the event once more afterwards, through HandleCancelled when the task was
            // stopped.
            _taskState.StateCode = TaskStateCode.FinishedWithErrors;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToParseConfiguration", "Fail to parse configuration") + ": " + exceptionMessage;
            // Adds nothing, so Progress keeps the value reached before the failure.
            double progress = 0;
            _taskState.Progress += progress;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        protected override void HanldeEngineProgressChange(double engineProgress)
        {
            // Progress is cumulative: each caller passes an increment, not a total. The sum is
            // capped at 100, so a progress of 98 plus an increment of 5 shows 100 rather than 103.
            _taskState.Progress += engineProgress;

            if (_taskState.Progress >100)
            {
                _taskState.Progress = 100;
            }
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {
            try
            {
                // Write data to buffer.
                byte[] bufferToSend = PQZBinaryWriter.WriteMessage(request);
                // Serialises the request to bytes, sends them through the injected _binaryRequest
                // delegate and parses the reply bytes. The call blocks until the delegate returns.
                // If the parsed message is not a response, the "as" cast yields null, and
                // GetBasedOnCompsElectricalMapFromServer treats that null as no connection.
                FENROBEXResponse res = PQZBinaryReader.ReadMessage(_binaryRequest(bufferToSend), null, false) as FENROBEXResponse;
                return res;
            }
            catch
            {
                throw;
            }
        }

        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            // Every server call in this class goes through the binary path.
            return RequestBinaryFromServer(request);
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // Start and end are rebuilt from the ticks of the parsed configuration. An empty or
            // inverted range is widened: when start is greater than or equal to end, end becomes
            // start plus 50000000 ticks, so a start and end of 1000 give an end of 50001000.
            PQZDateTime dtStart = new PQZDateTime(_commonTaskConfigurations.StartTime.TicksTelroLor);
            long startTime = dtStart.TicksTelroLor;
            PQZDateTime dtEnd = new PQZDateTime(_commonTaskConfigurations.EndTime.TicksTelroLor);
            long endTime = dtEnd.TicksTelroLor;
            if (startTime >= endTime)
            {
                endTime = startTime + 50000000;
            }

            PQZDateTime communStart = new PQZDateTime(startTime);
            PQZDateTime communEnd = new PQZDateTime(endTime);

            // EVENT_ID is read without Try, so the event-based path needs it present. A missing
            // component ID becomes an empty string, which CreateExportFiles parses to Guid.Empty;
            // that value disables the component filter there.
            long eventID = taskConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID);
            string eventSourceID;

            if (!taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, out eventSourceID))
                eventSourceID = string.Empty;

            //בחירת האם להריץ משימה רק על היכלול במשימה או ליצור קבצים עבור כל הרכיבים שהוגדרו
            bool isRunOnlyOnTriggeredComponent = true;

            // The flag is stored as a custom boolean setting. When it is absent, the task keeps to
            // the triggering component, the same as the default of true.
            if (!taskConfiguration.TryGetConfigurationValue<bool>(new CustomConfiguration(CustomConfigurationEnum.Export_Basedon_Template_IsRunOnlyOnTriggeredComponent.ToString(),FENROBEXType.BOOL),
                out isRunOnlyOnTriggeredComponent))
            {
                isRunOnlyOnTriggeredComponent = true;
            }

            //יצירת הקבצים
            return CreateExportFiles(_commonTaskConfigurations, communStart, communEnd, eventID, eventSourceID, isRunOnlyOnTriggeredComponent);
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            return RunSingleBaseExportTask(taskConfiguration);
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // Uses the time range built by GetBaseOnTaskConfigurations with no event ID. Files are
            // therefore named without an event, and because eventSourceID defaults to empty, no
            // component is filtered out.
            var res = CreateExportFiles(_commonTaskConfigurations, _commonTaskConfigurations.StartTime, _commonTaskConfigurations.EndTime);

            // If Stop was called during the export, the partial result is discarded by returning
            // null. Run checks _stopTask before testing for null and reports the run as cancelled.
            if (_stopTask)
            {
                return null;
            }

            return res;
        }

        /// <summary>
        /// Runs task asynchronously for different reasons - not blocking the execution of the task
        /// </summary>
        /// <param name="xmlConfiguration">The task configuration</param>
        public void RunAsync(String xmlConfiguration)
        {
            //Run AS task
            Task.Factory.StartNew(() => Run(xmlConfiguration), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Run task for different reasons - blocking
        /// </summary>
        /// <remarks>
        /// This awaits for the task to be completed
        /// </remarks>
        /// <param name="xmlConfiguration">The task configuration</param>
        public void Run(String xmlConfiguration)
        {
            try
            {
                Dictionary<Guid, Tuple<string, List<String>>> engineProducedOutput = null;
                ConfigurationParameterAndValueContainer taskConfiguration =
                    PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);

                // SetOutputDirectory returns the folder used later when files are moved to the
                // default location. The map from output file name to event ID is reset before any
                // export runs, so the unlock loop only finds entries from this run.
                string outputDirectory = SetOutputDirectory(taskConfiguration);

                _outputNameToEventID = new Dictionary<string, long>();

                // Small fixed increments: 1 here and 1 after the culture setup. Together with the
                // 1 and 2 added by GetBaseOnTaskConfigurations, they make the 5 points outside
                // EXPORT_DATA_PROGRESS_TOTAL.
                HanldeEngineProgressChange(1);
                //Export events only
                bool isEventsOnlyRunning = IsEventsOnlyRunning(taskConfiguration);

                // Both setup calls write global LocalizationSettings.Instance values that later
                // steps read. GetBaseOnTaskConfigurations then sets TimeFormatProvider again, to a
                // manual format, so the provider chosen by SetCultureData does not last past that
                // call.
                SetPrecision(taskConfiguration);

                SetCultureData(taskConfiguration);

                HanldeEngineProgressChange(1);

                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }

                // Any exception from reading the configuration, fetching electrical maps or
                // parsing templates goes to the outer catch and ends the run through
                // HandleException.
                _commonTaskConfigurations = GetBaseOnTaskConfigurations(taskConfiguration);

                if (!_commonTaskConfigurations.IsDataValid())
                {
                    throw new Exception("Task Configuration data is Not Valid");
                }

                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }

                // The trigger component and event ID count only together. Without EVENT_ID the ID
                // becomes -1, and a missing or unparseable component ID leaves Guid.Empty; either
                // one skips the edge check below.
                Guid triggerComponentID = Guid.Empty;
                EventBase triggerEvent = null;
                long triggerEventID;

                if (taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID, out triggerEventID))
                {
                    string triggerSourceID;
                    if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out triggerSourceID))
                    {
                        Guid.TryParse(triggerSourceID, out triggerComponentID);
                    }
                }
                else
                {
                    triggerEventID = -1;
                }

                TaskTriggerType currentTriggerType = TaskTriggerType.None;
                byte triggerTypeValue;
                if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out triggerTypeValue))
                {
                    currentTriggerType = (TaskTriggerType)triggerTypeValue;
                }

                //an event trigger runs only on the event edge selected in the configuration
                if (currentTriggerType == TaskTriggerType.Event && triggerEventID != -1 && triggerComponentID != Guid.Empty)
                {
                    // When the event is found, the configured edge decides whether this trigger
                    // runs. Start needs a start event, and End, the default when the setting is
                    // missing, needs an event that is not a start event. A mismatch finishes the
                    // task successfully at 100 percent without exporting anything. If the event
                    // cannot be found, the check is skipped and the export runs.
                    triggerEvent = GetEventFromEventID(triggerComponentID, triggerEventID);

                    if (triggerEvent != null)
                    {
                        StartEventTriggerType startEventTriggerType = StartEventTriggerType.End;
                        byte startEventTriggerValue;
                        if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out startEventTriggerValue))
                        {
                            startEventTriggerType = (StartEventTriggerType)startEventTriggerValue;
                        }

                        if ((startEventTriggerType == StartEventTriggerType.Start && !EventsDataUtility.IsStartEvent(triggerEvent)) ||
                            (startEventTriggerType == StartEventTriggerType.End && EventsDataUtility.IsStartEvent(triggerEvent)))
                        {
                            string finishedDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                            _taskState.Progress = 100;
                            HandleEngineStateChange(TaskStateCode.FinishedSuccessfully, finishedDescription);
                            return;
                        }
                    }
                }

                //מריץ את המשימה לרכיבים שמוגדרים בקונפיגורצייה
                engineProducedOutput = RunExportTask(taskConfiguration);

                // Cancellation is checked before the output is validated, so a stopped run is
                // reported as cancelled rather than as a file-creation error.
                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }

                //במידה והיתה שגיאה או לא נוצר קובץ נזרוק שגיאה
                if (engineProducedOutput == null || (!isEventsOnlyRunning && (engineProducedOutput.Count == 0)))
                {
                    //after an error handler will create an error notification

                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files") + ".");
                }

                // A failed delivery does not abort the run. The state becomes FinishedWithErrors
                // with a save-failure message, and isOutputSaved blocks the success update at the
                // end, but the unlock, index and notification steps still run. A configured FTP
                // path sends the files there; otherwise the custom-path handler takes them.
                bool isOutputSaved = true;
                try
                {
                    if (taskConfiguration.Contains(StandardConfigurationEnum.STD_TASK_FTP_PATH))
                    {
                        HandleFTPOutputRequests(taskConfiguration, engineProducedOutput);
                    }
                    else
                    {
                        HandleMoveFilesToCustomPath(taskConfiguration, engineProducedOutput);
                    }
                }
                catch (Exception)
                {
                    _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyFailToSaveOutputs", "Task finished successfully fail to save the outputs") + "";
                    _taskState.StateCode = TaskStateCode.FinishedWithErrors;
                    isOutputSaved = false;
                }

                List<string> outputsLocked = new List<string>();
                List<EventToOutputs> eventToOutput = new List<EventToOutputs>();
                if (engineProducedOutput.Count > 0)
                {
                    //wait for the files to unlock.
                    foreach (var outputTuple in engineProducedOutput)
                    {
                        // Each engine entry is handled on its own. Its paths are wrapped in
                        // FilePathObject records and polled until every one opens or the token's
                        // 120000 ms, two minutes, elapse. Passes that still find a locked file
                        // sleep 5000 ms before the next one. eventIDToOutput groups this entry's
                        // files by the event ID recorded for each file name.
                        Dictionary<long, EventToOutputs> eventIDToOutput = new Dictionary<long, EventToOutputs>();
                        // tempOutput is the engine's own list, not a copy. Replacing an element
                        // here therefore also changes the paths that later become _outputs.
                        List<string> tempOutput = outputTuple.Value.Item2;
                        List<FilePathObject> output = new List<FilePathObject>();
                        foreach (var item in tempOutput)
                        {
                            output.Add(new FilePathObject(item));
                        }
                        CancellationTokenSource cancelTokan = new CancellationTokenSource(120000);
                        while (output.Any(x => x.IsLocked) && !cancelTokan.IsCancellationRequested)
                        {
                            for (int i = 0; i < tempOutput.Count; i++)
                            {

                                // The Equals check stops a file from being handled twice. Once it
                                // has been moved, tempOutput[i] holds the new path and no longer
                                // matches output[i].FilePath on later passes.
                                if (IsFileLocked(tempOutput[i]) == false && tempOutput[i].Equals(output[i].FilePath))
                                {
                                    output[i].IsLocked = false;
                                    EventToOutputs eventToOut = null;
                                    long outputEventID;
                                    // A file with no recorded event ID is still unlocked and
                                    // moved, but it is left out of the events index.
                                    if (_outputNameToEventID.TryGetValue(tempOutput[i], out outputEventID))
                                    {
                                        if (!eventIDToOutput.TryGetValue(outputEventID, out eventToOut))
                                        {
                                            eventToOut = new EventToOutputs(outputTuple.Key, outputEventID, new List<string>());
                                            eventIDToOutput.Add(outputEventID, eventToOut);
                                        }
                                    }

                                    //This object is no longer locked
                                    string folder;
                                    // Only when no explicit output path is configured is the file
                                    // moved by MoveOutputFilesToDefaultFolder. The path it returns
                                    // replaces the entry, and that new path is also the one added
                                    // to the event's outputs.
                                    if (!taskConfiguration.TryGetConfigurationValue<string>
                                        (
                                        StandardConfigurationEnum.STD_TASK_OUTPUT_PATH,
                                        out folder)
                                        )
                                    {
                                        tempOutput[i] = MoveOutputFilesToDefaultFolder(outputDirectory, tempOutput[i]);
                                    }
                                    if (eventToOut != null)
                                    {
                                        eventToOut.OutputPath.Add(tempOutput[i]);
                                    }
                                }
                            }

                            if (output.Any(x => x.IsLocked))
                            {
                                Thread.Sleep(5000);
                            }
                        }

                        // Files still marked locked after the loop were neither moved nor indexed.
                        // They are collected here and raise an exception once the notification
                        // messages are built.
                        outputsLocked = output.Where(x => x.IsLocked).Select(y => y.FilePath).ToList();
                        if (eventIDToOutput.Count > 0)
                        {
                            eventToOutput.AddRange(eventIDToOutput.Values.ToList());
                        }
                    }


                    // The events index is written only when at least one file was tied to an
                    // event. Its result is stored in the state's AdditionalData.
                    _outputDirectory = outputDirectory;
                    if (eventToOutput.Count > 0)
                    {
                        _taskState.AdditionalData = WriteEventsIndexToOutpus(eventToOutput);
                    }
                }

                // Every file path of every engine entry is recorded as an output under that
                // entry's component key.
                foreach (KeyValuePair<Guid, Tuple<String, List<String>>> pair in engineProducedOutput)
                {
                    foreach (String item in pair.Value.Item2)
                    {
                        _outputs.Add(new BasedOnTemplateOutput(pair.Key, TASK_TYPE) { OutputFullName = item });
                    }
                }

                //Notifications
                String emailNotificationMessage = "";
                String smsNotificationMessage = "";

                // The names come from the task configuration, not from the components actually
                // exported. The list can therefore include components that the triggered-component
                // filter in CreateExportFiles removed.
                Dictionary<ComponentMeasurementPoint, string> componentsIDsToNamesFromConfigurations = GetTaskComponents(taskConfiguration);
                List<string> componentsNames = new List<string>();
                foreach (var x in componentsIDsToNamesFromConfigurations.Keys)
                {
                    componentsNames.Add(componentsIDsToNamesFromConfigurations[x]);
                }

                // The trigger type is read again without Try, so this step also requires
                // STD_TASK_TRIGGER_TYPE.
                TaskTriggerType triggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
                EventBase eventsSource = null;
                String eventsSourceName = string.Empty;
                Nullable<PQZTimeSpan> offset = null;

                long eventID;
                String eventSourceID;

                // For event runs, the triggering event is looked up by its system index so the
                // messages can carry event details and a time offset. eventBaseSet.First() takes
                // one event from the set. new Guid throws on a malformed component ID, which ends
                // the run in HandleException.
                if (taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID, out eventID) &&
                    taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out eventSourceID))
                {
                    HashSet<EventBase> eventBaseSet = null;
                    Guid componentMeasurementID = new Guid(eventSourceID);
                    GetEventBySystemIndex(componentMeasurementID, eventID, out eventBaseSet, out eventsSourceName);

                    if (eventBaseSet != null && eventBaseSet.Count > 0)
                    {
                        eventsSource = eventBaseSet.First(); //should always be one

                        offset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(eventsSource.StartTime.TicksTelroLor));
                    }
                }

                // The messages embed _taskState.Description as it stands now. A failed save shows
                // its error text, but the normal success text is set only further below, after the
                // messages are built.
                GetEmailSMSNotificationMessage(componentsNames, _taskName, "1.0.0.14", triggerType, _taskState.Description,
                    TASK_GROUP, TASK_TYPE, out emailNotificationMessage, out smsNotificationMessage, eventsSource, eventsSourceName, offset);

                _taskState.EmailNotificationMessage = emailNotificationMessage;
                _taskState.SMSNotificationMessage = smsNotificationMessage;


                // Locked files turn an otherwise finished run into an error. The exception goes to
                // HandleException, which replaces the description with the prefix and the list of
                // paths.
                if (outputsLocked != null && outputsLocked.Count > 0)
                {
                    //some files are locked and weren't copied from the temp folder
                    string message = "The following files were locked and weren't copied from temp folder:\n";
                    foreach (string file in outputsLocked)
                    {
                        message += file + "\n";
                    }
                    throw new Exception(message);
                }

                // Success is written only when saving worked. A run that is not event-triggered
                // and produced no files gets the "without outputs" text instead of the plain
                // success text.
                if (isOutputSaved)
                {
                    _taskState.Progress = 100;
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfully;
                    if (isEventsOnlyRunning && (engineProducedOutput.Count == 0))
                    {
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyWithoutOutputs", "Task finished successfully without outputs");
                    }
                    else
                    {
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
            }

            // A Stop received during any step above is reported as cancelled here, even if an
            // exception was already handled. Otherwise the final state is pushed to listeners.
            if (_stopTask)
            {
                HandleCancelled();
                return;
            }


            //notify
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        private void HandleEngineStateChange(
            TaskStateCode taskStateCode,
            String stateDescription)
        {
            // Used for the edge-mismatch finish in Run. It sets the code and the description and
            // notifies listeners, leaving Progress to the caller.
            _taskState.StateCode = taskStateCode;
            _taskState.Description = stateDescription;
            //notify
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }
        #endregion


        #region Public Methods
        //------------------------------------------------------------------------------------------------------------   
        public IOperationStatus Stop()
        {
            // Only sets the flag. Run, CreateExportFiles and FillChartsWithData check it between
            // steps, so a server request or document export already under way finishes first.
            // Success is returned at once, before the task actually halts.
            _stopTask = true;
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IOperationStatus Validate(string xmlConfiguration)
        {
            // Validation is only an XML parse of the configuration. A parse error surfaces as
            // whatever exception the reader throws, and any content that parses is accepted.
            PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IEnumerable<IOutput> GetOutput()
        {
            // Returns the list that Run appends to, not a copy.
            return _outputs;
        }

        #region IntegrationSupport
        public void Dispose()
        {
        }
        #endregion
        #endregion
        #region Private

        #region Graphic helper functions

        /// <summary>
        /// Treats two parameters as equal when their code strings without quantity match, so the
        /// MIN, MAX and AVG variants of one parameter collapse into one entry. The hash uses the
        /// same string, so Distinct groups them consistently.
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
        /// The result list is built before any request and is returned unchanged if the request
        /// fails, so callers always get one entry per server, component and parameter. On success,
        /// each component's OK data fills the min, max, average and nominal of that component's
        /// entries. Components with a failed status keep the Data their entries were created with.
        /// </summary>
        public List<MeasurementParameterDataSource> GetTrendChartSummary(MeasurementParametersChartDataSource parametersChartDataSource)
        {
            FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> compsDataWithStatus = GetTrendChartSummaryData(parametersChartDataSource);

            List<MeasurementParameterDataSource> measurementDataSource = CreateTrendSummaryResultList(parametersChartDataSource);


            if (compsDataWithStatus.ResponseStatus != PQZStatus.OK)
                return measurementDataSource;


            foreach (ObjectConfigurationContainer<Guid, IComponentData> compData in compsDataWithStatus.Response)
            {
                if (compData.Status == PQZStatus.OK)
                {
                    // A configuration that is not ComponentMeasurementParametersData becomes null
                    // here, and SetComponentParametersSummaryData then skips that component.
                    ComponentMeasurementParametersData compMeasData = compData.Configuration as ComponentMeasurementParametersData;
                    IEnumerable<MeasurementParameterDataSource> componentParameters = measurementDataSource.Where(x => x.ComponentID == compData.Key);
                    SetComponentParametersSummaryData(compMeasData, componentParameters);
                }
            }

            return measurementDataSource;
        }

        /// <summary>
        /// Creates a Base result list of MeasurementParameterDataSource with parameters from the parameterChartDataSource
        /// </summary>
        private List<MeasurementParameterDataSource> CreateTrendSummaryResultList(MeasurementParametersChartDataSource parametersChartDataSource)
        {
            // Crosses every server URL with every component of the chart: 2 servers and a
            // component with 3 parameters give 6 entries. Each entry copies the channel and feeder
            // details into a fresh descriptor and asks for ValueMinMaxAverage. A component without
            // a parameter container, or with no parameters, adds nothing.
            List<MeasurementParameterDataSource> resultList = new List<MeasurementParameterDataSource>();

            foreach (string serverURL in (parametersChartDataSource).GetServersURLs())
            {
                foreach (var compID in (parametersChartDataSource).GetAllComponentsIDs())
                {
                    ComponentParametersContainer parameterContainer;

                    if (parametersChartDataSource.TryGetParameterContainer(compID, out parameterContainer))
                    {
                        var paramList = parameterContainer.GetParameterDataSourceList();

                        if (paramList == null || paramList.Count() == 0)
                        {
                            continue;
                        }

                        foreach (MeasurementParameterDataSource compParam in paramList)
                        {
                            ParameterDescriptor descriptor = new ParameterDescriptor();
                            descriptor.Channel = compParam.Channel;
                            descriptor.ChannelType = compParam.ChannelType;
                            descriptor.ChannelName = compParam.ChannelName;
                            descriptor.CustomUnits = compParam.CustomUnits;
                            descriptor.Feeder = compParam.Feeder;
                            descriptor.FeederName = compParam.FeederName;

                            MeasurementParameterDataSource measDataSource =
                                new MeasurementParameterDataSource(serverURL, compID, compParam.Parameter, QuantityType.ValueMinMaxAverage,
                                descriptor, null, true);

                            resultList.Add(measDataSource);
                        }
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Fills MeasurementParameterDataSources Data, taken from ComponentMeasurementParametersData.
        /// </summary>
        private void SetComponentParametersSummaryData(
            ComponentMeasurementParametersData measurementData,
            IEnumerable<MeasurementParameterDataSource> componentParameters)
        {
            if (componentParameters != null && measurementData != null)
            {
                foreach (MeasurementParameterDataSource compParam in componentParameters)
                {
                    // A new SummaryData is attached before any check. Even a component without a
                    // measurement container therefore yields an entry, with an empty summary and
                    // status ComponentHasNoParameters.
                    SummaryData chartData = new SummaryData();
                    compParam.Data = chartData;

                    if (measurementData.MeasurementContainer == null)
                    {
                        compParam.Status = PQZStatus.ComponentHasNoParameters;
                        continue;
                    }

                    float value;
                    PQZStatus statusCode;
                    // The parameter is cloned because GetSummaryPoint rewrites its Quantity. In
                    // Angle display mode, the power-factor group is switched first, so the lookups
                    // use the same keys as the request, which
                    // CreateGetTrendChartSummaryDataRequest changed the same way.
                    MeasurementParameterBase param = compParam.Parameter.Clone() as MeasurementParameterBase;

                    if (BasedOnTemplateData.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Angle)
                    {
                        param = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                    }

                    // Each call overwrites Status, so the entry ends with the status of the
                    // average lookup. A value that cannot be read stays NaN.
                    GetSummaryPoint(measurementData, param, QuantityEnum.QMIN, out value, out statusCode);
                    chartData.Min = (float)value;
                    compParam.Status = statusCode;

                    GetSummaryPoint(measurementData, param, QuantityEnum.QMAX, out value, out statusCode);
                    chartData.Max = (float)value;
                    compParam.Status = statusCode;

                    GetSummaryPoint(measurementData, param, QuantityEnum.QAVG, out value, out statusCode);
                    chartData.Avg = (float)value;
                    compParam.Status = statusCode;

                    FENROBEX.Data.Measurements.MeasurementParameterAndValues paramValues;
                    // param now carries QuantityEnum.QAVG from the last GetSummaryPoint call,
                    // so the nominal comes from the average entry. A nominal of 0 or NaN is not
                    // shown.
                    if (measurementData.MeasurementContainer.TryGetValue(param, out paramValues))
                    {
                        if (paramValues.MeasurementParameter.Nominal.HasValue && paramValues.MeasurementParameter.Nominal.Value != 0)
                        {
                            if (!double.IsNaN(paramValues.MeasurementParameter.Nominal.Value))
                            {
                                chartData.Nominal = paramValues.MeasurementParameter.Nominal.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes MeasurmentParameterAndValuesContainer, a MeasurementParameter and a Quantity and get a
        /// Point value from the container depending the measurement parameter changed with the quantity.
        /// </summary>
        private static void GetSummaryPoint(
            ComponentMeasurementParametersData measurementData,
            MeasurementParameterBase param,
            QuantityEnum quantity,
            out float value,
            out PQZStatus status)
        {
            // Sets the quantity on the passed parameter itself, which is why callers pass a clone.
            // The value starts as NaN and the status as OK, so an infinite value, or one marked
            // otherError, leaves NaN with status OK. A missing parameter gives
            // ComponentHasNoParameters, a non-OK entry passes its own status through, and an empty
            // value list gives failedToCalculate. Only the first value is read.
            param.Quantity = quantity;
            value = float.NaN;
            status = PQZStatus.OK;

            MeasurementParameterAndValues measurementParameterAndValues;

            if (measurementData.MeasurementContainer.TryGetValue(param, out measurementParameterAndValues))
            {
                if (measurementParameterAndValues.Status == PQZStatus.OK)
                {
                    List<BaseDataValue<float>> quantityMeasurementdataList = measurementData.MeasurementContainer.GetMeasurementValues<float>(param);

                    if (quantityMeasurementdataList != null && quantityMeasurementdataList.Count > 0)
                    {
                        BaseDataValue<float> BaseDataValueOfData = quantityMeasurementdataList.First();

                        if (BaseDataValueOfData != null &&
                            !float.IsInfinity(BaseDataValueOfData.Value) &&
                            BaseDataValueOfData.Status != DataValueStatus.otherError)
                        {
                            value = BaseDataValueOfData.Value;
                        }
                    }
                    else
                    {
                        status = PQZStatus.failedToCalculate;
                    }
                }
                else
                {
                    status = measurementParameterAndValues.Status;
                }
            }
            else
            {
                status = PQZStatus.ComponentHasNoParameters;
            }
        }
        #endregion

        private Dictionary<Guid, Tuple<string, List<String>>> CreateExportFiles(
            TaskConfigurationData taskConf,
            PQZDateTime startTime,
            PQZDateTime endTime,
            long? eventID = null,
            string eventSourceID = "",
            bool isRunOnlyOnTriggeredComponent = true)
        {

            // Entries reach res only through GetOutputs; this method never writes res directly. A
            // Stop before or during the component loop returns null instead of partial results.
            Dictionary<Guid, Tuple<string, List<string>>> res = new Dictionary<Guid, Tuple<string, List<string>>>();

            if (_stopTask)
            {
                return null;
            }

            Guid eventCompID = Guid.Empty;

            // An empty or unparseable source ID gives Guid.Empty, which disables the component
            // filter below.
            if (!Guid.TryParse(eventSourceID, out eventCompID))
            {
                eventCompID = Guid.Empty;
            }


            //עדכון אליו רכיבים יופעלו לסיוד רכיב המפעיל
            if (isRunOnlyOnTriggeredComponent)
            {
                // Iterates over a copy so that components can be removed from taskConf.Components.
                // Every caller passes _commonTaskConfigurations, so later readers of that object
                // see the reduced set. With components A and B and a trigger from B, only B stays.
                foreach (var c in taskConf.Components.ToList())
                {
                    if ((eventCompID != Guid.Empty) && (eventCompID != c.Item2))
                    {
                        taskConf.Components.Remove(c);
                    }

                }
            }


            // Three equal progress steps per component share EXPORT_DATA_PROGRESS_TOTAL. With 2
            // components, each step is 94 / 6 ≈ 15.67. One step goes to
            // CreateInvestigationDataSource, one to FillChartsWithData, and one is added after the
            // file is written.
            double progressPerThread = EXPORT_DATA_PROGRESS_TOTAL / (taskConf.Components.Count() * 3);

            //מעבר על כל הרכיבים  לבנית קבצים
            foreach (Tuple<String, Guid> component in taskConf.Components)
            {
                if (_stopTask)
                {
                    return null;
                }
                // Measurement point index 0 is used for every component. outputs is the list that
                // receives this component's file path.
                ComponentMeasurementPoint compMeasPoint = new ComponentMeasurementPoint(component.Item2, 0);
                List<string> outputs = GetOutputs(res, compMeasPoint, component.Item1);

                var investigationDataSource = CreateInvestigationDataSource(component, taskConf.ComponentsElectricalMap,
                    taskConf.BasedOnTemplateDataContainer, startTime, endTime, progressPerThread);

                FillChartsWithData(investigationDataSource, progressPerThread);

                var investigationProvider = CreateInvestigationProvider(investigationDataSource);

                // The file name carries the data start time shifted by the configured GMT offset
                // ticks, plus the event ID for event runs. BuildOutputPath picks a name that does
                // not yet exist on disk.
                string filePath = BuildOutputPath(compMeasPoint.SelectedCompID, component.Item1, startTime.TicksTelroLor + taskConf.GMTOffset.TicksTelroLor, eventID);
                PQZStatus status = PQZStatus.OK;

                // FileMode.Create creates or truncates the file, and the using block closes the
                // stream before the file is reopened for re-saving. An exception from the exporter
                // made for ExportDataType.Word is logged and turned into Failure instead of ending
                // the component loop.
                using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    IExportData exportToWord = ExportDataFactory.Create(ExportDataType.Word);
                    try
                    {
                        status = exportToWord.ExportFromInvestigation(stream, investigationProvider, taskConf.BasedOnTemplateDataContainer.LayoutTemplate.Template);
                    }
                    catch (Exception exc)
                    {
                        WriteLog(exc.ToString(), EventLogEntryType.Error);
                        status = PQZStatus.Failure;
                    }
                }

                // The path is recorded and progress advances even when the export failed, so the
                // file still appears among the outputs.
                outputs.Add(filePath);
                HanldeEngineProgressChange(progressPerThread);

                // Only a successful export is re-saved through Word. An export that threw is
                // marked as a failure and leads to the else branch.
                if (status == PQZStatus.OK)
                {
                    ExportUtilities.SaveDocWithWordApplication(filePath);
                }
                else
                {
                    // Appends to whatever description the state already holds, so failures of
                    // several components accumulate in one string.
                    string descriptionError = "Failed to create word file for the following component: " + component.Item1;
                    _taskState.Description += descriptionError;
                }
            }


            return res;
        }

        /// <summary>
        /// Builds the layout tree that the exporter walks: one ViewLayout per view data source,
        /// each holding its chart layouts. This task instance is handed to the investigation layout
        /// and to each chart layout.
        /// </summary>
        private InvestigationLayout CreateInvestigationProvider(InvestigationDataSource dataSource)
        {
            List<IViewLayoutProvider> viewLayoutProviders = CreateViewsProvider(dataSource);
            InvestigationLayout investigationLayout = new InvestigationLayout(dataSource, viewLayoutProviders, this);
            return investigationLayout;
        }

        private List<IViewLayoutProvider> CreateViewsProvider(InvestigationDataSource dataSource)
        {
            List<IViewLayoutProvider> res = new List<IViewLayoutProvider>();

            foreach (var viewDataSource in dataSource.ViewDataSources)
            {
                var cahrtsProvider = CreateChartsProvider(viewDataSource);
                ViewLayout viewLayout = new ViewLayout(viewDataSource, cahrtsProvider);
                res.Add(viewLayout);
            }

            return res;
        }

        private IEnumerable<IChartLayoutProvider> CreateChartsProvider(InvestigationViewDataSource viewData)
        {
            List<IChartLayoutProvider> charts = new List<IChartLayoutProvider>();
            foreach (var chartDataSource in viewData.ChartsContainer)
            {
                ChartBaseLayout layout = null;
                // Trend, Events and UnipedeScatter charts get dedicated layouts, and None adds
                // nothing. Every other type, listed or not, falls back to ChartBaseLayout.
                switch (chartDataSource.ChartType)
                {
                    case ChartDisplayType.Trend:
                        layout = new TrendChartLayout(chartDataSource, this);
                        break;
                    case ChartDisplayType.Events:
                        layout = new EventsChartLayout(chartDataSource, this);
                        break;
                    case ChartDisplayType.UnipedeScatter:
                        layout = new UnipedeChartLayout(chartDataSource, this);
                        break;
                    case ChartDisplayType.None:
                        break;
                    case ChartDisplayType.UNMScatter:
                    case ChartDisplayType.Custom:
                    case ChartDisplayType.Scatter:
                    case ChartDisplayType.Summary:
                    case ChartDisplayType.Histogram:
                    case ChartDisplayType.Statistics:
                    case ChartDisplayType.Cyclic:
                    case ChartDisplayType.ScatterEvents:
                    case ChartDisplayType.Phasor:
                    default:
                        layout = new ChartBaseLayout(chartDataSource, this);
                        break;
                }

                if (layout != null)
                {
                    charts.Add(layout);
                }
            }

            return charts;
        }

        private TaskConfigurationData GetBaseOnTaskConfigurations(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            //Initialize configurations
            var res = new TaskConfigurationData();

            // Reads the trigger and its time window. ReadStartEndTimeFromTriggerConfigurations
            // returns the start and end as tick values, which become StartTime and EndTime below.
            TaskTriggerType taskTriggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            FENROBEX.Data.Triggers.IPQSTrigger trigger = GetTaskTriggerFromConfigurations(taskConfiguration);
            long startTimeMargin = 0;
            long endTimeMargin = 0;

            //Read start and end time
            ReadStartEndTimeFromTriggerConfigurations(taskTriggerType, taskConfiguration, trigger, out startTimeMargin, out endTimeMargin);

            //Get Time zone and Time stamps format
            DateOrderEnum dateOrderType = (DateOrderEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER);
            TimeFormatEnum timeFormatMode = (TimeFormatEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT);
            string dateSeparator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR);
            string timeSeparator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR);
            // Replaces the TimeFormatProvider chosen in SetCultureData, which Run calls earlier,
            // with a manual format built from four settings read without Try. Any of them missing
            // ends the run.
            LocalizationSettings.Instance.TimeFormatProvider = new ManualDateTimeFormat(dateOrderType, timeFormatMode, dateSeparator, timeSeparator);

            res.WaitForDatainHours = GetWaitForDataInHoursFromConfigurations(taskConfiguration);

            Dictionary<ComponentMeasurementPoint, string> componentsIDsToNamesFromConfigurations = GetTaskComponents(taskConfiguration);

            res.StartTime = new PQZDateTime(startTimeMargin);
            res.EndTime = new PQZDateTime(endTimeMargin);
            // The GMT offset is taken for the start time. CreateExportFiles adds it to the start
            // ticks when it names the files.
            res.GMTOffset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(startTimeMargin));

            List<Guid> compsIDsLst = new List<Guid>();

            // The configuration maps measurement points to names, and one component may have
            // several points. Only the name of the first point met is kept, so each component ID
            // appears once in Components and once in the electrical-map request.
            foreach (var cmp in componentsIDsToNamesFromConfigurations)
            {
                if (compsIDsLst.Any(x => x == cmp.Key.SelectedCompID))
                {
                    continue;
                }

                compsIDsLst.Add(cmp.Key.SelectedCompID);
                res.Components.Add(new Tuple<string, Guid>(cmp.Value, cmp.Key.SelectedCompID));
            }

            //Get the electrical maps
            res.ComponentsElectricalMap =
                GetBasedOnCompsElectricalMapFromServer(startTimeMargin, endTimeMargin, compsIDsLst);


            HanldeEngineProgressChange(1);

            //Get templates data
            CustomConfiguration basedTemplatesConfig = new CustomConfiguration(CustomConfigurationEnum.ExportBasedOnTemplate_BasedOnTemplates, FENROBEXType.XML);

            string basedTemplatesXML;
            // Missing template settings throw at once. Template XML that TryParseXML rejects
            // throws with the text of the returned tuple.
            if (!taskConfiguration.TryGetConfigurationValue<String>(basedTemplatesConfig, out basedTemplatesXML))
                throw new Exception("Failed to get templates configurations");
            BasedOnTemplateDataContainer basedTemplateData = new BasedOnTemplateDataContainer();
            var isParsed = BasedOnTemplateXMLUtility.TryParseXML(basedTemplatesXML, out basedTemplateData);
            if (!isParsed.Item1)
            {
                throw new Exception(isParsed.ToString());
            }

            //Add the parsed templates to config container
            res.BasedOnTemplateDataContainer = basedTemplateData;
            // Power factor mode, angle mode and flagging approach are optional. A missing entry
            // only logs a warning, and an angle or flagging text that Enum.TryParse rejects is
            // skipped silently, keeping the container's default.
            int powerFactorDisplayMode = 0;

            if (taskConfiguration.TryGetConfigurationValue<int>(StandardConfigurationEnum.ExportBasedOnTemplate_PowerFactorMode, out powerFactorDisplayMode))
            {
                res.BasedOnTemplateDataContainer.PowerFactorDisplayMode = (PowerFactorDisplayModeEnum)powerFactorDisplayMode;
            }
            else
            {
                WriteLog("Could not get POWER FACTOR DISPLAY MODE configuration", System.Diagnostics.EventLogEntryType.Warning);
            }

            string angleMode;

            if (taskConfiguration.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.ExportBasedOnTemplate_AngleMode, FENROBEXType.XML), out angleMode))
            {
                AngleModeEnum val;

                if (Enum.TryParse(angleMode, out val))
                {
                    res.BasedOnTemplateDataContainer.AngelMode = val;
                }
            }
            else
            {
                WriteLog("Could not get Angle Mode configuration", System.Diagnostics.EventLogEntryType.Warning);
            }

            string flaggingApp;

            if (taskConfiguration.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.ExportBasedOnTemplate_FlaggingApproach, FENROBEXType.XML), out flaggingApp))
            {
                FlaggingApproachEnum val;

                if (Enum.TryParse(flaggingApp, out val))
                {
                    res.BasedOnTemplateDataContainer.FlaggingApproach = val;
                }
            }
            else
            {
                WriteLog("Could not get Flagging Approach configuration", System.Diagnostics.EventLogEntryType.Warning);
            }


            HanldeEngineProgressChange(2);
            return res;
        }

        private void HandleCancelled()
        {
            // Cancellation is reported with state code Error and progress 100, followed by a
            // notification.
            _taskState.StateCode = TaskStateCode.Error;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
            _taskState.Progress = 100;

            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        private bool IsEventsOnlyRunning(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // Reads the trigger type without Try. It returns false only for the Event trigger and
            // true for every other value.
            if (taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE) == (byte)TaskTriggerType.Event)
            {
                return false;
            }

            return true;
        }

        private InvestigationDataSource CreateInvestigationDataSource(Tuple<String, Guid> component,
            Dictionary<Guid, SystemElectricalMap> componentsElectricalMap,
            BasedOnTemplateDataContainer basedOnTemplateDataContainer,
            PQZDateTime startTime, PQZDateTime endTime, double progress)
        {
            // One investigation per component: the data source is keyed to this single component,
            // carries every component's electrical map and is named after the task and the
            // component.
            InvestigationDataSource dataSource = new InvestigationDataSource(new HashSet<Tuple<string, Guid>>() { component });
            Dictionary<Guid, String> comps = new Dictionary<Guid, string>();
            comps[component.Item2] = component.Item1;
            dataSource.ComponentsNamesMap = comps;
            dataSource.SystemElectricalMapPerComponent = componentsElectricalMap;
            dataSource.DisplayName = _taskName + ", " + component.Item1;


            // The component's feeders are counted to split its progress share. With 15.67 points,
            // 2 parameter templates and 3 feeders, each feeder step adds 15.67 / 6 ≈ 2.61. A
            // component without an electrical map gets its whole share at the end instead.
            double numOfparameterTemplates = 0;
            SystemElectricalMap electricalMap;

            if (componentsElectricalMap.TryGetValue(component.Item2, out electricalMap))
            {
                IEnumerable<uint> feeders = electricalMap.GetAvailableFeeders();
                foreach (var feeder in feeders)
                {
                    numOfparameterTemplates++;
                }
            }

            double singleProgress = 0;
            if (numOfparameterTemplates != 0)
            {
                singleProgress = progress / (basedOnTemplateDataContainer.ParameterTemplates.Count * numOfparameterTemplates);
            }

            try
            {
                foreach (ParameterTemplateData parametersView in basedOnTemplateDataContainer.ParameterTemplates)
                {
                    // The event classes of this template form the event filter, so only events of
                    // those classes are requested for its feeders.
                    HashSet<EventClass> eventsFilter = new HashSet<EventClass>();

                    foreach (EventClass eventClass in parametersView.EventsToTemplateMap.Keys)
                    {
                        eventsFilter.Add(eventClass);
                    }

                    // Events are fetched once per template over the whole export window. Failures
                    // inside GetEvents are logged and leave the map empty.
                    Dictionary<Guid, Dictionary<uint, List<PQEvent>>>
                        eventsPerFeederMappingPerComp = GetEvents(component, componentsElectricalMap, startTime, endTime, eventsFilter);

                    electricalMap = null;
                    if (componentsElectricalMap.TryGetValue(component.Item2, out electricalMap))
                    {
                        Dictionary<uint, List<PQEvent>> eventsPerFeeder = null;
                        eventsPerFeederMappingPerComp.TryGetValue(component.Item2, out eventsPerFeeder);
                        IEnumerable<uint> feeders = electricalMap.GetAvailableFeeders();

                        foreach (var feeder in feeders)
                        {
                            TopologyEnum currentTopology = default(TopologyEnum); // can be changed by TryGetTopologyByFeeder
                            if (electricalMap.TryGetTopologyByFeeder(feeder, out currentTopology))
                            {
                                var templateTopology = TemplateTopologyUtility.ConvertToTemplateTopologyEnum(currentTopology);

                                Tuple<string, Guid> chartsTempComp = new Tuple<string, Guid>(String.Empty, component.Item2);
                                TemplateTopologyContainer templateChart = parametersView.TemplateObject.GetCharts(templateTopology);
                                try
                                {
                                    // Each feeder with a known topology gets a continuous-data
                                    // view whose interval divides the window into 300 points: a
                                    // window of 86400 s gives an interval of 288 s.
                                    PQZTimeSpan totalTime = endTime - startTime;
                                    int wishedPointsOnChart = 300;
                                    SyncInterval interval = new SyncInterval(totalTime.TotalSeconds / wishedPointsOnChart);
                                    var viewDataSource = new BasedOnTemplateInvestigationViewDataSource(ViewDisplayType.ContinuesData, startTime, endTime, interval);

                                    MeasurementParametersChartCommonUtils.CreateDataSourceFromFeeder(viewDataSource, dataSource, chartsTempComp, electricalMap, feeder, templateTopology, templateChart, null);

                                    viewDataSource.Feeder = feeder;
                                    viewDataSource.DisplayName = parametersView.Name + " " + viewDataSource.DisplayName;

                                    dataSource.ViewDataSources.Add(viewDataSource);
                                }
                                catch (Exception exc)
                                {
                                    // A feeder whose view cannot be built is logged and flagged,
                                    // and continue skips its event views.
                                    WriteLog(exc.ToString(), EventLogEntryType.Error);
                                    HasFailuresOnSomeReports = true;
                                    continue;
                                }

                                // Event views are added after the feeder's continuous view, one
                                // per event of this feeder that has a usable template. Each is
                                // linked back to the investigation through
                                // ParentInvestigationDataSource.
                                if (eventsPerFeeder != null)
                                {
                                    List<PQEvent> events;

                                    if (eventsPerFeeder.TryGetValue(feeder, out events))
                                    {
                                        List<InvestigationViewDataSource> result = new List<InvestigationViewDataSource>();
                                        AddViewByEventsIfRequiered(ref result, chartsTempComp.Item1, chartsTempComp.Item2, electricalMap, feeder, events, null, parametersView.EventsToTemplateMap);

                                        foreach (var item in result)
                                        {
                                            dataSource.ViewDataSources.Add(item);
                                            item.ParentInvestigationDataSource = dataSource;
                                        }
                                    }
                                    else
                                    {
                                        WriteLog(String.Format("Failed to get events of '{0} feeder {1}'", component, feeder), EventLogEntryType.Error);
                                    }
                                }
                            }
                            // Progress advances once per feeder, including feeders whose topology
                            // is unknown.
                            HanldeEngineProgressChange(singleProgress);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // An error outside a single feeder ends the remaining templates for this
                // component. The views already added are kept and returned.
                WriteLog(exc.ToString(), EventLogEntryType.Error);
                HasFailuresOnSomeReports = true;
            }

            // When no per-feeder share was computed, the whole share is added here, so the
            // component's three steps still add up to its part.
            if (singleProgress == 0)
            {
                HanldeEngineProgressChange(progress);
            }

            return dataSource;
        }

        private static bool IsEventBelongsForCurrentCalcMode(EventBase e, Guid? objectID, Dictionary<Guid, HashSet<uint>> supportedByComp)
        {
            // Decides by the component's supported event classes and the event's SCADA flag. A
            // null object ID gives false, and a component missing from the map gives true. A
            // supported class is kept only when IsGeneratedByScada is true; an unsupported class
            // is kept unless IsGeneratedByScada is true. So an unsupported class with a null flag
            // is kept, and a supported class with a null flag is dropped.
            if (objectID != null)
            {
                HashSet<uint> supportedEvents;
                if (supportedByComp.TryGetValue(objectID.Value, out supportedEvents))
                {
                    if (supportedEvents.Contains((uint)e.Class))
                    {
                        if (e.IsGeneratedByScada != null)
                        {
                            if (e.IsGeneratedByScada.Value == true)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;
                    }

                    if (e.IsGeneratedByScada != null)
                    {
                        if (e.IsGeneratedByScada.Value == true)
                        {
                            return false;
                        }
                        return true;
                    }
                    return true;
                }

                return true;
            }
            return false;
        }

        private static void SearchForEvents(Dictionary<uint, List<PQEvent>> eventsPerFeeder,
            PQEvent e, IEnumerable<uint> feeders)
        {
            // Adds the same event object to the list of every given feeder, creating each list on
            // first use. An event on feeders 1 and 3 appears in both lists, and an empty feeder
            // list adds nothing.
            foreach (uint feeder in feeders)
            {
                List<PQEvent> listOfEvents;

                if (!eventsPerFeeder.TryGetValue(feeder, out listOfEvents))
                {
                    listOfEvents = new List<PQEvent>();
                    eventsPerFeeder[feeder] = listOfEvents;
                }

                listOfEvents.Add(e);
            }
        }

        private void FillChartsWithData(InvestigationDataSource dataSource, double progress)
        {

            // The share is split over distinct chart data sources: 15.67 points over 4 charts adds
            // about 3.92 per chart. Without charts, the whole share is added at the end.
            double singleProgress = progress;

            var allCharts = dataSource.ViewDataSources.SelectMany(x => x.ChartsContainer).Distinct();

            var numOfCharts = allCharts.Count();

            if (numOfCharts != 0)
            {
                singleProgress = singleProgress / (numOfCharts);
            }

            foreach (var viewDataSource in dataSource.ViewDataSources)
            {
                // Stop is checked once per view, so the current view's charts are all requested
                // before the loop ends.
                if (_stopTask)
                {
                    break;
                }
                /*Get investigation chart data*/
                foreach (ChartDataSourceBase chartData in viewDataSource.ChartsContainer)
                {
                    // A point count is derived only for the four listed sync intervals, as window
                    // length over interval seconds: 3600 s at 3 s gives 1200. Other resolutions
                    // send 0 unless the chart type sets its own count below.
                    Int32 numOfPoints = 0;

                    if (viewDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.Sec2 ||
                        viewDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.Sec200 ||
                        viewDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.Sec3 ||
                        viewDataSource.Resolution.SyncIntervalEnum == IntervalSynchronized.Sec6)
                    {
                        numOfPoints = (int)(((viewDataSource.EndTime - viewDataSource.StartTime).TotalSeconds) /
                            (viewDataSource.Resolution.TimeIntervalInSec));
                    }

                    // Defaults to Failure, so a chart type without a case, or whose data source is
                    // not of the expected class, is flagged and receives no data.
                    FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> compsDataWithStatus =
                        new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);

                    switch (chartData.ChartType)
                    {
                        case ChartDisplayType.Phasor:
                            if (chartData is PhasorChartDataSource)
                            {
                                PhasorChartDataSource parametersChartDataSource = chartData as PhasorChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartMeasurementData(parametersChartDataSource, numOfPoints, false);
                            }
                            break;

                        case ChartDisplayType.Trend:
                        case ChartDisplayType.Scatter:
                            if (chartData is MeasurementParametersChartDataSource)
                            {
                                int numOfPointsForChart = numOfPoints;
                                if (chartData.ChartType == ChartDisplayType.Scatter)
                                {
                                    // Scatter charts in this shared case ask for a single point,
                                    // like Summary charts.
                                    numOfPointsForChart = TREND_SUMMARY_WHISHED_NUMBER_OF_POINTS;
                                }
                                MeasurementParametersChartDataSource parametersChartDataSource = chartData as MeasurementParametersChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartMeasurementData(parametersChartDataSource, numOfPointsForChart, false);
                            }
                            break;
                        case ChartDisplayType.Summary:
                            if (chartData is SummaryChartDataSource)
                            {
                                numOfPoints = TREND_SUMMARY_WHISHED_NUMBER_OF_POINTS;
                                SummaryChartDataSource parametersChartDataSource = chartData as SummaryChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartSummaryDataAsync(parametersChartDataSource, numOfPoints);
                            }
                            break;
                        case ChartDisplayType.Histogram:
                            if (chartData is GridChartDataSource)
                            {
                                numOfPoints = 300;
                                GridChartDataSource parametersChartDataSource = chartData as GridChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartMeasurementData(parametersChartDataSource, numOfPoints, false);
                            }
                            break;
                        case ChartDisplayType.Energy:
                            if (chartData is EnergyParametersChartDataSource)
                            {
                                EnergyParametersChartDataSource parametersChartDataSource = chartData as EnergyParametersChartDataSource;
                                // Energy charts use fixed counts: 48 for the hourly and daily
                                // layouts, 300 for monthly and 1 for yearly. Any other layout
                                // keeps the computed count.
                                switch (parametersChartDataSource.EnergyChartLayout)
                                {
                                    case EnergyChartLayoutType.Hourly:
                                        numOfPoints = 48;
                                        break;
                                    case EnergyChartLayoutType.Daily:
                                        numOfPoints = 48;
                                        break;
                                    case EnergyChartLayoutType.Monthly:
                                        numOfPoints = 300;
                                        break;
                                    case EnergyChartLayoutType.Yearly:
                                        numOfPoints = 1;
                                        break;
                                }
                                compsDataWithStatus = GetInvestigationViewChartMeasurementData(parametersChartDataSource, numOfPoints, false);
                            }
                            break;

                        case ChartDisplayType.Events:
                        case ChartDisplayType.UnipedeScatter:
                            if (chartData is EventsChartDataSource)
                            {
                                EventsChartDataSource eventsChartDataSource = chartData as EventsChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartEventData(eventsChartDataSource);
                            }
                            break;
                        case ChartDisplayType.ScatterEvents:
                            if (chartData is ScatterEventsChartDataSource)
                            {
                                ScatterEventsChartDataSource scatterEventsChartDataSource = chartData as ScatterEventsChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartScatterEventData(scatterEventsChartDataSource);
                            }
                            break;
                        case ChartDisplayType.ScatterParameters:
                            if (chartData is ScatterParametersChartDataSource)
                            {
                                ScatterParametersChartDataSource scatterParametersChartDataSource = chartData as ScatterParametersChartDataSource;
                                // A scatter-parameter chart with no derived count asks for 100000
                                // points.
                                if (numOfPoints == 0)
                                {
                                    numOfPoints = 100000;
                                }
                                compsDataWithStatus = GetInvestigationViewChartScatterParametersData(scatterParametersChartDataSource, numOfPoints);
                            }
                            break;
                        case ChartDisplayType.Statistics:
                            if (chartData is StatisticsChartDataSource)
                            {
                                StatisticsChartDataSource statisticsChartDataSource = chartData as StatisticsChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartStatisticsData(statisticsChartDataSource);
                            }
                            break;
                        case ChartDisplayType.Cyclic:
                            if (chartData is CyclicHistogramChartDataSource)
                            {
                                CyclicHistogramChartDataSource cyclicHistogramChartDataSource = chartData as CyclicHistogramChartDataSource;
                                compsDataWithStatus = GetInvestigationViewChartCyclicHistogramData(cyclicHistogramChartDataSource);
                            }
                            break;

                        case ChartDisplayType.UNMScatter:
                        case ChartDisplayType.Custom:
                        case ChartDisplayType.Operation:
                            break;
                    }

                    // Any non-OK result marks the report as partly failed, but the chart is still
                    // updated and receives the failed status.
                    if (compsDataWithStatus.ResponseStatus != PQZStatus.OK)
                    {
                        HasFailuresOnSomeReports = true;
                    }


                    // The result is wrapped in a single row keyed by an empty string before
                    // UpdateData, which also receives the power factor display mode.
                    ObjectConfigurationContainer<String, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> container =
                                new ObjectConfigurationContainer<String, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(string.Empty,
                                compsDataWithStatus.ResponseStatus, compsDataWithStatus.Response);

                    IEnumerable<ObjectConfigurationContainer<String, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> row =
                        new List<ObjectConfigurationContainer<String, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>() { container };

                    chartData.UpdateData(row, BasedOnTemplateData.PowerFactorDisplayMode);

                    HanldeEngineProgressChange(singleProgress);
                }
            }

            if (numOfCharts == 0)
            {
                HanldeEngineProgressChange(progress);
            }
        }

        private void AddViewByEventsIfRequiered(ref List<InvestigationViewDataSource> result, String ServerURL,
            Guid componentID, SystemElectricalMap map, uint feeder, List<PQEvent> events, HashSet<MeasurementParameterBase> supportedParameters,
            Dictionary<EventClass, EventTemplateData> EventsMap)
        {
            // The caller's list is sorted in place. Each event whose class maps to an
            // EventParametersTemplate then gets one view of 300 wished points. A missing template
            // is logged and skipped, a template of another kind is skipped silently, and an
            // exception for one event is logged and flagged without stopping the others.
            if (events != null && events.Count > 0)
            {
                try
                {
                    // Sort the events to assure that they are in ascending order by time
                    events.Sort((PQEvent e1, PQEvent e2) =>
                        e1.SystemIndex.CompareTo(e2.SystemIndex));

                    foreach (PQEvent e in events)
                    {
                        try
                        {
                            EventDataSource source = new EventDataSource(ServerURL, componentID, e, null, true);
                            EventTemplateData templateData;
                            if (!EventsMap.TryGetValue(e.Class, out templateData))
                            {
                                WriteLog($"Failed to get {e.Class.ToString()} template", EventLogEntryType.Error);
                                continue;
                            }
                            if (!(templateData.TemplateObject is EventParametersTemplate))
                            {
                                continue;
                            }

                            EventParametersTemplate eventtemplate = templateData.TemplateObject as EventParametersTemplate;

                            InvestigationViewDataSource viewOfEvent = InvestigationUtils.CreateInvestigationViewDataSourceFromEvent(source, map, e, supportedParameters, eventtemplate,
                                wishedNumOfPoints: 300);
                            result.Add(viewOfEvent);
                        }
                        catch (Exception exc)
                        {
                            WriteLog(exc.ToString(), EventLogEntryType.Error);
                            HasFailuresOnSomeReports = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    WriteLog(exc.ToString(), EventLogEntryType.Error);
                    HasFailuresOnSomeReports = true;
                }
            }
        }

        private string BuildOutputPath(Guid compID, String compVN, Int64 dataStartTimeTicks, long? eventID)
        {
            // Every character in _specialCharNotAllowed becomes '_' and apostrophes are removed,
            // then the name is joined to _outputDirectory. While that path exists,
            // GetNextFileFullName proposes another, so FileMode.Create in CreateExportFiles never
            // truncates an existing file.
            string fileName = BuildFileName(compID, _taskName, compVN, dataStartTimeTicks, EXTENSION, eventID);

            foreach (char character in _specialCharNotAllowed)
            {
                fileName = fileName.Replace(character, '_');
            }
            fileName = fileName.Replace("'", string.Empty);

            string outputFile = Path.Combine(_outputDirectory, fileName);

            while (File.Exists(outputFile))
            {
                outputFile = GetNextFileFullName(outputFile);
            }

            return outputFile;
        }

        private bool IsFileLocked(string filePath)
        {
            // File.Open with only a mode asks for read and write access with no sharing, so any
            // other open handle raises IOException and the file counts as locked. A missing file
            // raises FileNotFoundException, an IOException subtype, and also counts as locked.
            // Other exception types propagate to the caller.
            FileStream stream = null;

            try
            {
                stream = File.Open(filePath, FileMode.Open);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }

        private void SetPrecision(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            uint numericPrecision;
            uint percentagePrecision;

            string numericCustomCultureName;
            // The numeric culture name is replaced only when it is configured; otherwise the value
            // already in _numericCustomCultureName is used. A fresh NumbersFormatSettings replaces
            // the previous one before the decimals are set, falling back to 3 and 2.
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.NUMERAL_FORMAT_CUSTOM_CULTURE_NAME_885, out numericCustomCultureName))
            {
                _numericCustomCultureName = numericCustomCultureName;
            }

            LocalizationSettings.Instance.NumberFormatSettings = new NumbersFormatSettings(NumbersFormatEnum.CustomCulture, _numericCustomCultureName);

            if (taskConfiguration.TryGetConfigurationValue<uint>(StandardConfigurationEnum.NUMERAL_FORMAT_NUMERIC_DECIMAL_PLACES_884, out numericPrecision))
            {
                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = (UInt16)numericPrecision;
            }
            else
            {
                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = (UInt16)NUMERIC_PERCISION;
            }

            if (taskConfiguration.TryGetConfigurationValue<uint>(StandardConfigurationEnum.NUMERAL_FORMAT_PERCENTAGE_DECIMAL_PLACES_883, out percentagePrecision))
            {
                LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = (UInt16)percentagePrecision;
            }
            else
            {
                LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = (UInt16)PERCENTAGE_PERCISION;
            }
        }

        private void SetCultureData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            byte dateTimeFormatMode;
            // Without a format mode, the automatic culture format is used. The custom-culture and
            // create-format modes use _customCultureName, which is replaced only when it is
            // configured. Manual mode requires all four date and time settings, read without Try.
            // Any other mode leaves the current provider as it is.
            if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_FORMAT_MODE, out dateTimeFormatMode))
            {
                _dateTimeFormatMode = (DateTimeFormatMode)dateTimeFormatMode;

                if (_dateTimeFormatMode == DateTimeFormatMode.UseCustomCulture ||
                    _dateTimeFormatMode == DateTimeFormatMode.CreateFormat)
                {
                    String customCultureName;
                    if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.CommonOutput_FormatDateTimeFileCustomCultureName, out customCultureName))
                    {
                        _customCultureName = customCultureName;
                    }

                    LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(_customCultureName);
                }

                if (_dateTimeFormatMode == DateTimeFormatMode.ManualFormat)
                {
                    _dateOrderType = (DateOrderEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER);
                    _timeFormatMode = (TimeFormatEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT);
                    _dateSeperator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR);
                    _timeSeperator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR);

                    LocalizationSettings.Instance.TimeFormatProvider = new ManualDateTimeFormat(_dateOrderType, _timeFormatMode, _dateSeperator, _timeSeperator);
                }
            }
            else
            {
                LocalizationSettings.Instance.TimeFormatProvider = new AutoCultureDateTimeFormat();
            }
        }

        protected Dictionary<Guid, SystemElectricalMap> GetBasedOnCompsElectricalMapFromServer(
            long startTime, long endTime, IEnumerable<Guid> comps)
        {
            Dictionary<Guid, SystemElectricalMap> systemElectricalMap = new Dictionary<Guid, SystemElectricalMap>();
            try
            {
                // All components are asked for in one request, one record each, over the given
                // window. A null response, an error record or a record that is not a configuration
                // record throws. Each map is built from the first time entry of its record, and
                // the first record per component ID wins.
                FENROBEXRequest req = new FENROBEXRequest();
                StandardConfiguration compElectricalMapConfig = new StandardConfiguration(
                    StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP,
                    FENROBEXType.XML);
                var configParams = new List<ConfigurationParameterBase>() { compElectricalMapConfig };
                foreach (var item in comps)
                {
                    GetBaseConfigurationRecord compsElectricalMapRecord =
                        new GetBaseConfigurationRecord(
                            item,
                            new PQZDateTime(startTime),
                            new PQZDateTime(endTime),
                            configParams,
                            false,
                            false);
                    req.AddRecord(compsElectricalMapRecord);
                }

                FENROBEXResponse res = RequestFromServer(req);
                if (res == null)
                {
                    throw new Exception("No connection to server");
                }
                foreach (FENROBEXRecordBase rec in res.GetRecords())
                {
                    if (rec is ErrorRecord)
                    {
                        throw new Exception("Error loading components from server");
                    }

                    BaseConfigurationRecord elecMapRec = rec as BaseConfigurationRecord;

                    if (elecMapRec == null)
                    {
                        throw new Exception("Error loading components from server");
                    }

                    SystemElectricalMap map = new SystemElectricalMap(
                        elecMapRec.TimeToConfigurationContainerDictionary.First().
                        Value.GetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP));

                    if (map == null)
                    {
                        throw new Exception("Error loading components from server");
                    }

                    if (!systemElectricalMap.ContainsKey(elecMapRec.ObjectID.Value))
                    {
                        systemElectricalMap.Add(elecMapRec.ObjectID.Value, map);
                    }
                }
            }
            catch
            {
                throw;
            }
            return systemElectricalMap;
        }

        public Dictionary<Guid, Dictionary<uint, List<PQEvent>>> GetEvents(
            Tuple<string, Guid> component, Dictionary<Guid, SystemElectricalMap> electricalMaps,
            PQZDateTime start, PQZDateTime end, HashSet<EventClass> filter)
        {
            // Each request is sent and parsed on its own. A failing request is logged and flagged,
            // so the caller gets an empty or partial map instead of an exception.
            Dictionary<Guid, Dictionary<uint, List<PQEvent>>> eventsPerFeederMappingPerComp = new Dictionary<Guid, Dictionary<uint, List<PQEvent>>>();

            List<FENROBEXRequest> requests = CreateGetComponentsEventsRequest(start, end, component, filter, electricalMaps);

            foreach (FENROBEXRequest req in requests)
            {
                try
                {
                    FENROBEXRequest currentRequest = req;
                    FENROBEXResponse currentResponse = RequestFromServer(currentRequest);

                    ParseEventsPerFeederMappingResponse(currentResponse, electricalMaps, eventsPerFeederMappingPerComp, filter);
                }
                catch (Exception exc)
                {
                    WriteLog(exc.ToString(), EventLogEntryType.Error);
                    HasFailuresOnSomeReports = true;
                }
            }

            return eventsPerFeederMappingPerComp;
        }

        private List<FENROBEXRequest> CreateGetComponentsEventsRequest(
            PQZDateTime start,
            PQZDateTime end,
            Tuple<String, Guid> comp,
            HashSet<EventClass> filter,
            Dictionary<Guid, SystemElectricalMap> electricalMaps)
        {
            List<FENROBEXRequest> requestsArray = new List<FENROBEXRequest>();
            try
            {

                // A request is built only when the component has an electrical map. It then holds
                // the events record from CreateEventRecord, a system-wide electrical configuration
                // record with no object ID, and a record for the component's SCADA-report setting.
                // Without a map, an empty list is returned.
                List<GetEventsRecord> eventsRecordForChart = new List<GetEventsRecord>();
                List<GetInstantConfigurationRecord> compInfoRecords = new List<GetInstantConfigurationRecord>();
                ConfigurationParameterBase systemElectricalConfigParamBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Common_SystemElectricalConfigs);

                GetInstantConfigurationRecord getSystemElectricalConfigRecord =
                    new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() { systemElectricalConfigParamBase });

                compInfoRecords.Add(getSystemElectricalConfigRecord);

                SystemElectricalMap electricalMap = null;
                if (electricalMaps.TryGetValue(comp.Item2, out electricalMap))
                {
                    GetEventsRecord eventRecord = InvestigationUtils.CreateEventRecord(ref start, ref end, filter, comp, electricalMap);
                    GetInstantConfigurationRecord compSCADARecord =
                            new GetInstantConfigurationRecord(comp.Item2,
                            new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance[StandardConfigurationEnum.Common_ReportIsGeneratedByScada] });

                    eventsRecordForChart.Add(eventRecord);
                    compInfoRecords.Add(compSCADARecord);
                }

                if (eventsRecordForChart.Count > 0)
                {
                    FENROBEXRequest request = new FENROBEXRequest();
                    foreach (GetEventsRecord record in eventsRecordForChart)
                    {
                        request.AddRecord(record);
                    }
                    foreach (GetInstantConfigurationRecord record in compInfoRecords)
                    {
                        request.AddRecord(record);
                    }
                    requestsArray.Add(request);
                }
            }
            catch (Exception exc)
            {
                WriteLog(exc.ToString(), EventLogEntryType.Error);
                HasFailuresOnSomeReports = true;
            }
            return requestsArray;
        }

        private void ParseEventsPerFeederMappingResponse(FENROBEXResponse response,
            Dictionary<Guid, SystemElectricalMap> electricalMaps, Dictionary<Guid, Dictionary<uint, List<PQEvent>>> eventsPerFeederMappingPerComp, HashSet<EventClass> filter)
        {
            // Only OK event records with an object ID are used. Each event must pass the class
            // filter and IsEventBelongsForCurrentCalcMode. When NoFeederHasNetworks is true, each
            // of the event's networks is mapped to its feeders through the electrical map, which
            // is skipped if the component has none; otherwise the event's own feeder list is used.
            // A component's map is stored only when it holds at least one event, replacing any
            // earlier entry.
            var guidToSupportedEvents = InvestigationUtils.GetEventsTypesSupportedByComponent(response.GetRecords());

            foreach (FENROBEXRecordBase record in response.GetRecords())
            {
                if (record is EventsRecord)
                {
                    EventsRecord receivedRecord = record as EventsRecord;

                    if (receivedRecord != null && receivedRecord.Status == PQZStatus.OK)
                    {
                        if (receivedRecord.ObjectID != null)
                        {
                            Dictionary<uint, List<PQEvent>> eventsPerFeeder = new Dictionary<uint, List<PQEvent>>();
                            try
                            {
                                SystemElectricalMap map;
                                electricalMaps.TryGetValue(receivedRecord.ObjectID.Value, out map);
                                foreach (var item in receivedRecord.GetEventsContainer().Where(e => e is PQEvent && filter.Contains(e.Class)).Select(e => e as PQEvent))
                                {
                                    if (item != null)
                                    {
                                        if (IsEventBelongsForCurrentCalcMode(item, receivedRecord.ObjectID, guidToSupportedEvents))
                                        {
                                            if (item.NoFeederHasNetworks())
                                            {
                                                if (map != null)
                                                {
                                                    foreach (uint networkID in item.Networks)
                                                    {
                                                        List<uint> feeders = null;
                                                        if (map.TryGetFeeders(networkID, out feeders))
                                                        {
                                                            SearchForEvents(eventsPerFeeder, item, feeders);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                SearchForEvents(eventsPerFeeder, item, item.Feeders);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                WriteLog(exc.ToString(), EventLogEntryType.Error);
                                HasFailuresOnSomeReports = true;
                            }

                            if (eventsPerFeeder.Count > 0)
                            {
                                eventsPerFeederMappingPerComp[receivedRecord.ObjectID.Value] = eventsPerFeeder;
                            }
                        }
                    }
                }
            }
        }

        private FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetInvestigationViewChartMeasurementData
            (MeasurementParametersChartDataSource chartDataSource, Int32 whishedNumOfPoints = 0, Boolean isForceBinary = false)
        {
            // The time window comes from the chart's parent view. Any exception gives Failure with
            // null data. Otherwise the pair is OK, and each component's own status sits inside its
            // container.
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            try
            {

                Int64 startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                Int64 endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;

                FENROBEXRequest request = CreateGetChartMeasurementDataRequest(chartDataSource, whishedNumOfPoints, startTimePQZTicks, endTimePQZTicks, isForceBinary);

                FENROBEXResponse response = RequestFromServer(request);

                compsData = ParseChartMeasurementDataResponse(response);
            }
            catch (Exception exc)
            {
                WriteLog("Get Investigation View Chart Measurement Data Error: \n" + exc.ToString(), System.Diagnostics.EventLogEntryType.Error);
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        private FENROBEXRequest CreateGetChartMeasurementDataRequest(MeasurementParametersChartDataSource chartDataSource,
            Int32 whishedNumOfPoints,
            Int64 startTimePQZTicks,
            Int64 endTimePQZTicks,
            Boolean isForceBinary = false)
        {
            // isForceBinary switches the calculation type to FFT; the calls in FillChartsWithData
            // pass false. One base-data record is added per component that has parameters, after
            // the power-factor groups are changed in Angle mode. The time zone ID and UTC offset
            // come from LocalizationSettingsUtils and are sent with each record.
            CalculationTypeEnum calcType = CalculationTypeEnum.AUTOMATIC;
            if (isForceBinary)
            {
                calcType = CalculationTypeEnum.FFT;
            }

            FENROBEXRequest request = new FENROBEXRequest();


            foreach (Guid item in chartDataSource.GetAllComponentsIDs())
            {
                ComponentParametersContainer parameterContainer;
                if (chartDataSource.TryGetParameterContainer(item, out parameterContainer))
                {
                    IEnumerable<MeasurementParameterBase> componentParameters = parameterContainer.GetAllParameters();

                    componentParameters = ChangePowerFactorParametersGroupIfNeeded(componentParameters);

                    if (componentParameters == null || componentParameters.Count() == 0)
                    {
                        continue;
                    }
                    Nullable<uint> deviceTimeZoneID = null;
                    long gmtOffsetTicks = 0;
                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out deviceTimeZoneID, out gmtOffsetTicks);

                    GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(item, startTimePQZTicks, endTimePQZTicks,
                        new List<MeasurementParameterBase>(componentParameters), calcType, whishedNumOfPoints, gmtOffsetTicks,
                        null, false, deviceTimeZoneID, false, false, BasedOnTemplateData.FlaggingApproach, true);

                    request.AddRecord(getBaseDataRecord);
                }
            }

            return request;
        }

        private List<ObjectConfigurationContainer<Guid, IComponentData>> ParseChartMeasurementDataResponse(FENROBEXResponse response)
        {
            List<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            // Every record becomes one container keyed by its object ID, failed ones included;
            // those carry empty measurement data and their own status. record.ObjectID must have a
            // value.
            foreach (FENROBEXRecordBase record in response.GetRecords())
            {
                FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> dataContainerWithStatus = ParseBaseDataRecordResponse(record);

                ComponentMeasurementParametersData compData = new ComponentMeasurementParametersData();

                if (dataContainerWithStatus.Response != null)
                {
                    compData.MeasurementContainer = dataContainerWithStatus.Response.Item1;
                    compData.DataTimeStamps = dataContainerWithStatus.Response.Item2;
                }

                compsData.Add(new ObjectConfigurationContainer<Guid, IComponentData>(record.ObjectID.Value, dataContainerWithStatus.ResponseStatus, compData));
            }

            return compsData;
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetInvestigationViewChartEventData
            (EventsChartDataSource chartDataSource)
        {
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            try
            {
                Int64 startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                Int64 endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;

                FENROBEXRequest request = CreateGetChartEventsDataRequest(chartDataSource, startTimePQZTicks, endTimePQZTicks);

                FENROBEXResponse response = RequestFromServer(request);

                // When the chart has scatter-event settings, their IEEE1668 type narrows the
                // events during parsing.
                IEEE1668Type? typeIEEE = null;

                if (chartDataSource.ScatterEventsChartSettings != null)
                {
                    typeIEEE = chartDataSource.ScatterEventsChartSettings.IEEE1668Type;
                }

                compsData = ParseChartEventsDataResponse(response, typeIEEE);
            }
            catch (Exception exc)
            {
                WriteLog("Get Investigation View Chart Event Data Error: \n" + exc.ToString(), System.Diagnostics.EventLogEntryType.Error);
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        private FENROBEXRequest CreateGetChartEventsDataRequest
          (EventsChartDataSource chartDataSource, Int64 startTimePQZTicks, Int64 endTimePQZTicks)
        {
            // The request starts with one system-wide electrical configuration record. Then, for
            // each component, it adds an events record limited to MaximumNumberOfEvents in the
            // chart's order, plus a record for that component's SCADA setting.
            // ParseChartEventsDataResponse reads only the events records as chart data.
            FENROBEXRequest request = new FENROBEXRequest();

            var filterGroupConta = InvestigationUtils.CreateEventsFilterContainer(chartDataSource);
            IEnumerable<Guid> allComponentIDs = chartDataSource.GetAllComponentsIDs();

            ConfigurationParameterBase systemElectricalConfigParamBase =
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Common_SystemElectricalConfigs);

            GetInstantConfigurationRecord getSystemElectricalConfigRecord =
                new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>() { systemElectricalConfigParamBase });
            request.AddRecord(getSystemElectricalConfigRecord);

            foreach (Guid compID in allComponentIDs)
            {
                GetEventsRecord getEventsRecord = new GetEventsRecord(compID, startTimePQZTicks, endTimePQZTicks, EventRequestTypeEnum.RequestByFilteredEventsCount,
                        (uint)chartDataSource.ChartDisplaySettings.MaximumNumberOfEvents, InvestigationUtils.ToLimitTypeEnum(chartDataSource.ChartDisplaySettings.EventsOrder),
                        SegmentationTypeEnum.None, filterGroupConta);

                GetInstantConfigurationRecord getComponentScadaRecord =
                    new GetInstantConfigurationRecord(compID, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance[StandardConfigurationEnum.Common_ReportIsGeneratedByScada] });
                request.AddRecord(getEventsRecord);
                request.AddRecord(getComponentScadaRecord);

            }

            return request;
        }

        private List<ObjectConfigurationContainer<Guid, IComponentData>>
                    ParseChartEventsDataResponse(
                    FENROBEXResponse response,
                     IEEE1668Type? typeIEEE)
        {
            List<ObjectConfigurationContainer<Guid, IComponentData>> chartDataRow =
                new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            List<FENROBEXRecordBase> records = response.GetRecords();

            // Supported event classes are taken from the whole reply before any events are
            // filtered.
            Dictionary<Guid, HashSet<uint>> guidToSupportedEvents = InvestigationUtils.GetEventsTypesSupportedByComponent(records);

            foreach (FENROBEXRecordBase record in records)
            {
                if (record is EventsRecord)
                {
                    FENROBEXResultStatusPair<Tuple<EventsContainer, uint>> compEventsData = InvestigationUtils.ParseEventsRecordResponse(record);

                    ComponentEventsData compData = new ComponentEventsData();

                    if (compEventsData.Response != null)
                    {
                        if (typeIEEE == null)
                        {
                            compData.EventsContainer = compEventsData.Response.Item1;
                        }
                        else
                        {
                            compData.EventsContainer = ScatterEventsChartDataSource.GetFilteredIEEE1668EventsByType(compEventsData.Response.Item1, typeIEEE);
                        }
                        compData.TotalEventsNumber = compEventsData.Response.Item2;
                    }
                    // The server's total is replaced by the number of events left after the
                    // calc-mode filter: 10 received and 7 kept give a TotalEventsNumber of 7.
                    EventsContainer part = new EventsContainer();
                    foreach (var item in compData.EventsContainer)
                    {
                        if (InvestigationUtils.IsEventBelongsForCurrentCalcMode(item, record.ObjectID, guidToSupportedEvents))
                        {
                            part.AddEvent(item);
                        }
                    }
                    compData.EventsContainer = part;
                    compData.TotalEventsNumber = (uint)part.Count;

                    chartDataRow.Add(new ObjectConfigurationContainer<Guid, IComponentData>(record.ObjectID.Value, compEventsData.ResponseStatus, compData));
                }
            }

            return chartDataRow;
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetInvestigationViewChartScatterEventData
          (ScatterEventsChartDataSource chartDataSource)
        {
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();
            try
            {
                Int64 startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                Int64 endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;

                // Only the first request of the built list is sent. An empty or null list throws,
                // and the catch turns that into Failure.
                List<Tuple<String, FENROBEXRequest>> fenrobexRequestList = InvestigationUtils.CreateGetChartScatterEventsDataRequestList(
                            chartDataSource, startTimePQZTicks, endTimePQZTicks, new List<Tuple<String, Guid>>() { new Tuple<string, Guid>(string.Empty, Guid.Empty) });

                if (fenrobexRequestList == null || fenrobexRequestList.Count == 0)
                {
                    throw new Exception();
                }

                FENROBEXRequest request = fenrobexRequestList.First().Item2;

                FENROBEXResponse response = RequestFromServer(request);

                IEEE1668Type? typeIEEE = null;

                if (chartDataSource.ScatterEventsChartSettings != null)
                {
                    typeIEEE = chartDataSource.ScatterEventsChartSettings.IEEE1668Type;
                }

                compsData = ParseChartEventsDataResponse(response, typeIEEE);
            }
            catch (Exception exc)
            {
                WriteLog("Get Investigation View Chart Scatter Event Data Error:\n" + exc.ToString(), System.Diagnostics.EventLogEntryType.Error);
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetInvestigationViewChartStatisticsData
          (StatisticsChartDataSource chartDataSource)
        {
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            try
            {
                // Only the first request of the built list is sent, with the power factor display
                // mode applied. An empty or null list throws, and the catch turns that into
                // Failure.
                List<Tuple<String, FENROBEXRequest>> fenrobexRequestList = InvestigationUtils.CreateGetChartStatisticsDataRequestList(
                     chartDataSource, new List<Tuple<String, Guid>>() { new Tuple<string, Guid>(string.Empty, Guid.Empty) }, BasedOnTemplateData.PowerFactorDisplayMode);


                if (fenrobexRequestList == null || fenrobexRequestList.Count == 0)
                {
                    throw new Exception();
                }

                FENROBEXRequest request = fenrobexRequestList.First().Item2;
                FENROBEXResponse response = RequestFromServer(request);

                compsData = ParseChartStatisticsDataResponse(response);
            }
            catch (Exception exc)
            {
                WriteLog("Get Investigation View Chart Statistics Data error: \n" + exc.ToString(), System.Diagnostics.EventLogEntryType.Error);
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        private List<ObjectConfigurationContainer<Guid, IComponentData>> ParseChartStatisticsDataResponse(FENROBEXResponse response)
        {
            List<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            foreach (FENROBEXRecordBase record in response.GetRecords())
            {
                FENROBEXResultStatusPair<List<StatisticsParameterValue>> statisticsParameterValueWithStatus = InvestigationUtils.ParseStatisticsRecordResponse(record);

                ComponentStatisticsData compData = new ComponentStatisticsData();

                if (statisticsParameterValueWithStatus.Response != null)
                {
                    compData.StatisticsValues = statisticsParameterValueWithStatus.Response;
                }

                compsData.Add(new ObjectConfigurationContainer<Guid, IComponentData>(record.ObjectID.Value, statisticsParameterValueWithStatus.ResponseStatus, compData));

            }

            return compsData;
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetInvestigationViewChartScatterParametersData
           (ScatterParametersChartDataSource chartDataSource, Int32 whishedNumOfPoints = 0)
        {
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            try
            {
                long startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                long endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;


                // The wished point count, power factor mode and flagging approach go into the
                // request list. Only the first request is sent, and an empty or null dictionary
                // throws, which becomes Failure.
                Dictionary<string, FENROBEXRequest> reqList = InvestigationUtils.CreateGetChartScatterParameterDataRequestList(chartDataSource, startTimePQZTicks, endTimePQZTicks, whishedNumOfPoints,
                        new List<Tuple<String, Guid>>() { new Tuple<string, Guid>(string.Empty, Guid.Empty) }, BasedOnTemplateData.PowerFactorDisplayMode, BasedOnTemplateData.FlaggingApproach);

                if (reqList == null || reqList.Count == 0)
                {
                    throw new Exception();
                }

                FENROBEXRequest req = reqList.First().Value;

                FENROBEXResponse res = RequestFromServer(req);

                compsData = ParseChartScatterParameterDataResponse(res);
            }
            catch (Exception exc)
            {
                WriteLog("Get Investigation View Chart Scatter Data error: \n" + exc.ToString(), System.Diagnostics.EventLogEntryType.Error);
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        private List<ObjectConfigurationContainer<Guid, IComponentData>>
                    ParseChartScatterParameterDataResponse(FENROBEXResponse response)
        {
            List<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            foreach (FENROBEXRecordBase record in response.GetRecords())
            {
                FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> dataContainerWithStatus = ParseBaseDataRecordResponse(record);

                ComponentMeasurementParametersData compData = new ComponentMeasurementParametersData();

                if (dataContainerWithStatus.Response != null)
                {
                    compData.MeasurementContainer = dataContainerWithStatus.Response.Item1;
                    compData.DataTimeStamps = dataContainerWithStatus.Response.Item2;
                }

                compsData.Add(new ObjectConfigurationContainer<Guid, IComponentData>(record.ObjectID.Value, dataContainerWithStatus.ResponseStatus, compData));

            }

            return compsData;
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetInvestigationViewChartCyclicHistogramData
        (MeasurementParametersChartDataSource chartDataSource)
        {
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            try
            {
                /*Get Statistic Data*/
                IEnumerable<String> ServerURLs = chartDataSource.GetServersURLs();
                // Uses only the first server, its first component and that component's first
                // parameter, with a distinct status for a missing server list or a missing
                // component. The statistics request uses AUTOMATIC calculation and
                // FixAbsoluteNominal mode. The first reply record must be a StatisticsRecord;
                // otherwise the null access lands in the catch and gives Failure.
                if (ServerURLs == null || ServerURLs.Count() == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.serverUrlIsNull);
                }
                string url = ServerURLs.First();
                HashSet<Guid> compsIDs;

                if (!chartDataSource.TryGetServerComponents(url, out compsIDs) || compsIDs.Count == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.componentIdMissingInCache);
                }

                Guid compId = compsIDs.First();
                ComponentParametersContainer parameterContainer;

                if (chartDataSource.TryGetParameterContainer(compId, out parameterContainer) == false || parameterContainer.Count() == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
                }


                MeasurementParameterDataSource selectedMeasurement = parameterContainer.GetParameterDataSourceList().First();

                FENROBEXRequest req = new FENROBEXRequest();

                PQZDateTime startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime;
                PQZDateTime endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime;

                List<StatisticsMeasurementParameter> statisticsParameters = new List<StatisticsMeasurementParameter>();
                StatisticsMeasurementParameter param1 = new StatisticsMeasurementParameter(selectedMeasurement.Parameter, 0, 0);

                statisticsParameters.Add(param1);

                GetStatisticsRecord getStatisticsRecord =
                    new GetStatisticsRecord(compId, startTimePQZTicks, endTimePQZTicks, statisticsParameters,
                    0, 0, 0, CalculationTypeEnum.AUTOMATIC, GetStatisticModeEnum.FixAbsoluteNominal, false, false, false);


                req.AddRecord(getStatisticsRecord);

                FENROBEXResponse rec = RequestFromServer(req);

                StatisticsRecord statisticsRecord = rec.GetRecord(0) as StatisticsRecord;

                compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>() {new ObjectConfigurationContainer<Guid, IComponentData>(compId,
                PQZStatus.OK,  new ComponentStatisticsData() { StatisticsValues = statisticsRecord.StatisticsValues })
            };
            }
            catch (Exception exc)
            {
                WriteLog("Get Investigation View Chart Cyclic Histogram Data error: \n" + exc.ToString(), System.Diagnostics.EventLogEntryType.Error);
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetInvestigationViewChartSummaryDataAsync
         (MeasurementParametersChartDataSource chartDataSource, Int32 whishedNumOfPoints = 1)
        {
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            try
            {
                Int64 startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                Int64 endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;

                // Two requests are made: the full parameter set with the wished point count, and a
                // second with only the power-factor parameters and 0 wished points. Both replies
                // go to ParseChartSummaryDataResponse, and any exception gives Failure without a
                // log entry.
                FENROBEXRequest request = CreateGetChartSummaryDataRequestList(chartDataSource, whishedNumOfPoints, startTimePQZTicks, endTimePQZTicks);

                FENROBEXRequest requestPF = CreateGetChartSummaryPFDataRequestList(chartDataSource, startTimePQZTicks, endTimePQZTicks);

                FENROBEXResponse response = RequestFromServer(request);

                FENROBEXResponse responsePF = null;
                if (requestPF != null)
                {
                    responsePF = RequestFromServer(requestPF);
                }

                ParseChartSummaryDataResponse(compsData, request, response, responsePF);
            }
            catch
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        private void ParseChartSummaryDataResponse(
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData,
            FENROBEXRequest request,
           FENROBEXResponse response,
           FENROBEXResponse responsePF)
        {
            // The cast relies on the caller passing a List. Entries are appended to it, so the
            // caller's variable sees them.
            List<ObjectConfigurationContainer<Guid, IComponentData>> compDataList = compsData as List<ObjectConfigurationContainer<Guid, IComponentData>>;

            if (response != null)
            {
                List<FENROBEXRecordBase> records = response.GetRecords();
                foreach (FENROBEXRecordBase item in records)
                {
                    FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> dataContainerWithStatus = ParseBaseDataRecordResponse(item);

                    ComponentMeasurementParametersData compMeasData = new ComponentMeasurementParametersData();

                    if (dataContainerWithStatus.Response != null)
                    {
                        compMeasData.MeasurementContainer = dataContainerWithStatus.Response.Item1;
                        compMeasData.DataTimeStamps = dataContainerWithStatus.Response.Item2;
                    }

                    compDataList.Add(new ObjectConfigurationContainer<Guid, IComponentData>(item.ObjectID.Value, dataContainerWithStatus.ResponseStatus, compMeasData));
                }

                if (responsePF != null)
                {
                    List<FENROBEXRecordBase> recordsPF = responsePF.GetRecords();
                    List<Tuple<Guid, MeasurementParameterBase, BaseValue>> pfSummaryData = new List<Tuple<Guid, MeasurementParameterBase, BaseValue>>();

                    foreach (FENROBEXRecordBase item in recordsPF)
                    {
                        FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> dataContainerWithStatus = ParseBaseDataRecordResponse(item);

                        if (dataContainerWithStatus.ResponseStatus == PQZStatus.OK)
                        {
                            // Power-factor parameters of the second reply are grouped by feeder
                            // number, so each group holds the variants of one feeder.
                            var feederGroups =
                                dataContainerWithStatus.Response.Item1.GetAllMeasurementsParameter().Where(p => p is NetworkFeederMeasurementParameter)
                                .GroupBy(p => ((NetworkFeederMeasurementParameter)p).FeederNumber, (newGroup) => newGroup);

                            foreach (var item1 in feederGroups)
                            {
                                float minToConvert = float.MaxValue;
                                float maxToConvert = float.MinValue;
                                float minAngle = float.MaxValue;
                                float maxAngle = float.MinValue;

                                // Only the first two parameters of each group are scanned, so a
                                // group with fewer throws and the caller returns Failure. NaN
                                // values are ignored. In Value mode, min and max are plain
                                // comparisons: 0.9, -0.95 and 0.8 give a min of -0.95 and a max of
                                // 0.9. In Angle mode, the values whose converted angles are
                                // smallest and largest are chosen, but the raw power-factor values
                                // are stored.
                                for (int i = 0; i < 2; i++)
                                {
                                    var param = item1.ToList()[i];

                                    FENROBEX.Data.Measurements.MeasurementParameterAndValues paramVal;
                                    if (dataContainerWithStatus.Response.Item1.TryGetValue(param, out paramVal))
                                    {
                                        foreach (var value in paramVal.MeasurementValues)
                                        {
                                            var val = value as FENROBEXValue<float>;

                                            double converted = val.Value;

                                            if (!float.IsNaN((float)converted))
                                            {
                                                if (BasedOnTemplateData.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Angle)
                                                {
                                                    var angVal = CommonChartUtils.ConvertPFValue((float)converted);
                                                    if (angVal < minAngle)
                                                    {
                                                        minAngle = angVal;
                                                        minToConvert = (float)converted;
                                                    }
                                                    if (angVal > maxAngle)
                                                    {
                                                        maxAngle = angVal;
                                                        maxToConvert = (float)converted;
                                                    }
                                                }
                                                else
                                                {
                                                    minToConvert = (converted < minToConvert) ? (float)converted : minToConvert;
                                                    maxToConvert = (converted > maxToConvert) ? (float)converted : maxToConvert;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The chosen min and max are attached to the group's QMIN and QMAX
                                // parameters as Normal REAL4 values. QAVG and any other quantity
                                // are left alone.
                                foreach (var param in item1)
                                {
                                    switch (param.Quantity)
                                    {
                                        case QuantityEnum.QMIN:
                                            pfSummaryData.Add(new Tuple<Guid, MeasurementParameterBase, BaseValue>(item.ObjectID.Value, param,
                                                new BaseDataValue<float>(minToConvert, FENROBEXType.REAL4, DataValueStatus.Normal)));
                                            break;

                                        case QuantityEnum.QMAX:
                                            pfSummaryData.Add(new Tuple<Guid, MeasurementParameterBase, BaseValue>(item.ObjectID.Value, param,
                                                new BaseDataValue<float>(maxToConvert, FENROBEXType.REAL4, DataValueStatus.Normal)));
                                            break;

                                        case QuantityEnum.QAVG:
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // The main reply's containers are indexed by component; a later entry for the
                    // same component replaces an earlier one.
                    Dictionary<Guid, MeasurementParameterAndValuesContainer> _compToMeasurementContainerMap =
                                    new Dictionary<Guid, MeasurementParameterAndValuesContainer>();

                    foreach (var compData in compDataList)
                    {
                        _compToMeasurementContainerMap[compData.Key] = (compData.Configuration as ComponentMeasurementParametersData).MeasurementContainer;
                    }

                    // Each power-factor result replaces only the first value of the matching
                    // parameter in the main reply, so the summary takes its extremes from the
                    // separate request. Parameters without values are left unchanged.
                    foreach (var item in pfSummaryData)
                    {
                        MeasurementParameterAndValuesContainer container;
                        MeasurementParameterAndValues values;

                        if (_compToMeasurementContainerMap.TryGetValue(item.Item1, out container))
                        {
                            if (container.TryGetValue(item.Item2, out values))
                            {
                                if (values.MeasurementValues.Count > 0)
                                {
                                    values.MeasurementValues[0] = item.Item3;
                                }
                            }

                        }
                    }
                }
            }
        }

        private FENROBEXRequest CreateGetChartSummaryDataRequestList(
            MeasurementParametersChartDataSource chartDataSource,
             Int32 whishedNumOfPoints,
             Int64 startTimePQZTicks,
             Int64 endTimePQZTicks,
             Boolean isForceBinary = false)
        {
            // Builds the same per-component base-data records as
            // CreateGetChartMeasurementDataRequest, with the given wished point count. A request
            // object is returned even when no component qualifies.
            CalculationTypeEnum calcType = CalculationTypeEnum.AUTOMATIC;

            if (isForceBinary)
            {
                calcType = CalculationTypeEnum.FFT;
            }
            FENROBEXRequest request = new FENROBEXRequest();
            foreach (var item in chartDataSource.GetAllComponentsIDs())
            {
                ComponentParametersContainer parameterContainer;
                if (chartDataSource.TryGetParameterContainer(item, out parameterContainer))
                {
                    IEnumerable<MeasurementParameterBase> componentParameters = parameterContainer.GetAllParameters();

                    componentParameters = ChangePowerFactorParametersGroupIfNeeded(componentParameters);

                    if (componentParameters == null || componentParameters.Count() == 0)
                    {
                        continue;
                    }

                    Nullable<uint> deviceTimeZoneID = null;
                    long gmtOffsetTicks = 0;
                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out deviceTimeZoneID, out gmtOffsetTicks);

                    GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(item, startTimePQZTicks, endTimePQZTicks,
                        new List<MeasurementParameterBase>(componentParameters), calcType, whishedNumOfPoints, gmtOffsetTicks,
                        null, false, deviceTimeZoneID, false, false, BasedOnTemplateData.FlaggingApproach, true);

                    request.AddRecord(getBaseDataRecord);
                }
            }

            return request;
        }

        private FENROBEXRequest CreateGetChartSummaryPFDataRequestList(
            MeasurementParametersChartDataSource chartDataSource,
             Int64 startTimePQZTicks,
             Int64 endTimePQZTicks,
             Boolean isForceBinary = false)
        {
            CalculationTypeEnum calcType = CalculationTypeEnum.AUTOMATIC;

            if (isForceBinary)
            {
                calcType = CalculationTypeEnum.FFT;
            }
            FENROBEXRequest request = new FENROBEXRequest();
            foreach (var item in chartDataSource.GetAllComponentsIDs())
            {
                ComponentParametersContainer parameterContainer;
                if (chartDataSource.TryGetParameterContainer(item, out parameterContainer))
                {
                    // Keeps only the parameters that IsPowerFactorParameter accepts, then changes
                    // their group in Angle mode. A component with none adds no record.
                    List<MeasurementParameterBase> componentParameters = new List<MeasurementParameterBase>();

                    foreach (var param in parameterContainer.GetAllParameters())
                    {
                        if (IsGroupTypeUtil.IsPowerFactorParameter(param))
                            componentParameters.Add(param);
                    }

                    componentParameters = ChangePowerFactorParametersGroupIfNeeded(componentParameters).ToList();

                    if (componentParameters == null || componentParameters.Count() == 0)
                    {
                        continue;
                    }

                    Nullable<uint> deviceTimeZoneID = null;
                    long gmtOffsetTicks = 0;
                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out deviceTimeZoneID, out gmtOffsetTicks);

                    GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(item, startTimePQZTicks, endTimePQZTicks,
                        new List<MeasurementParameterBase>(componentParameters), calcType, 0, gmtOffsetTicks,
                        null, false, deviceTimeZoneID, false, false, BasedOnTemplateData.FlaggingApproach, true);

                    request.AddRecord(getBaseDataRecord);
                }
            }

            return request;
        }

        public FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> GetTrendChartSummaryData(MeasurementParametersChartDataSource chartDataSource)
        {
            IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            try
            {
                Int64 startTimePQZTicks = chartDataSource.ParentViewDataSource.StartTime.TicksTelroLor;
                Int64 endTimePQZTicks = chartDataSource.ParentViewDataSource.EndTime.TicksTelroLor;

                FENROBEXRequest request = CreateGetTrendChartSummaryDataRequest(chartDataSource, startTimePQZTicks, endTimePQZTicks);
                // The status starts as ServerNotResponding and becomes OK only if the server call
                // returns. An exception there is swallowed, so parsing still yields one entry per
                // request record with that status. The outer pair is OK unless building or parsing
                // throws.
                FENROBEXResultStatusPair<FENROBEXResponse> resultOfResponse = new FENROBEXResultStatusPair<FENROBEXResponse>(null, PQZStatus.ServerNotResponding);

                try
                {
                    FENROBEXResponse res = RequestFromServer(request);

                    resultOfResponse.Response = res;
                    resultOfResponse.ResponseStatus = PQZStatus.OK;
                }
                catch
                {

                }

                compsData = ParseTrendSummaryDataResponse(request, resultOfResponse);
            }
            catch (Exception exc)
            {
                WriteLog("Get Trend Chart Summary Data error: \n" + exc.ToString(), System.Diagnostics.EventLogEntryType.Error);
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(null, PQZStatus.Failure);
            }
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(compsData, PQZStatus.OK);
        }

        private List<ObjectConfigurationContainer<Guid, IComponentData>> ParseTrendSummaryDataResponse(FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            PQZStatus respStatus = responseWithStatus.ResponseStatus;
            FENROBEXResponse response = responseWithStatus.Response;
            List<ObjectConfigurationContainer<Guid, IComponentData>> compsData = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            if (respStatus == PQZStatus.OK)
            {
                foreach (FENROBEXRecordBase item in response.GetRecords())
                {
                    FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> dataContainerWithStatus = ParseBaseDataRecordResponse(item);

                    ComponentMeasurementParametersData compMeasData = new ComponentMeasurementParametersData();

                    if (dataContainerWithStatus.Response != null)
                    {
                        compMeasData.MeasurementContainer = dataContainerWithStatus.Response.Item1;
                        compMeasData.DataTimeStamps = dataContainerWithStatus.Response.Item2;
                    }

                    compsData.Add(new ObjectConfigurationContainer<Guid, IComponentData>(item.ObjectID.Value, dataContainerWithStatus.ResponseStatus, compMeasData));
                }
            }
            else
            {
                // On failure, the entries are made from the request's records with null data, so
                // every requested component is still represented.
                foreach (FENROBEXRecordBase item in request.GetRecords())
                {
                    compsData.Add(new ObjectConfigurationContainer<Guid, IComponentData>(item.ObjectID.Value, respStatus, null));
                }
            }

            return compsData;
        }

        private FENROBEXRequest CreateGetTrendChartSummaryDataRequest(MeasurementParametersChartDataSource chartDataSource,
            Int64 startTimePQZTicks,    Int64 endTimePQZTicks)
        {
            FENROBEXRequest request = new FENROBEXRequest();
            IEnumerable<Guid> activeComponents = chartDataSource.GetAllComponentsIDs();
            if (activeComponents != null)
            {
                foreach (var item in activeComponents)
                {
                    ComponentParametersContainer parameterContainer;

                    if (chartDataSource.TryGetParameterContainer(item, out parameterContainer))
                    {
                        // Parameters without quantity are deduplicated with
                        // SummaryParametersComparer, and each is then cloned three times as QMIN,
                        // QMAX and QAVG. Parameters A and B give six requested parameters, each
                        // asked for as one point.
                        IEnumerable<MeasurementParameterBase> componentParameters = parameterContainer.GetAllParamsWithoutQuantity();

                        if (componentParameters == null || componentParameters.Count() == 0)
                        {
                            continue;
                        }

                        componentParameters = componentParameters.Distinct(new SummaryParametersComparer());

                        List<MeasurementParameterBase> measParameters = new List<MeasurementParameterBase>();

                        foreach (MeasurementParameterBase param in componentParameters)
                        {
                            MeasurementParameterBase changedParameter = param.Clone() as MeasurementParameterBase;
                            changedParameter.Quantity = QuantityEnum.QMIN;
                            measParameters.Add(changedParameter);

                            changedParameter = param.Clone() as MeasurementParameterBase;
                            changedParameter.Quantity = QuantityEnum.QMAX;
                            measParameters.Add(changedParameter);

                            changedParameter = param.Clone() as MeasurementParameterBase;
                            changedParameter.Quantity = QuantityEnum.QAVG;
                            measParameters.Add(changedParameter);
                        }

                        Nullable<uint> deviceTimeZoneID = null;
                        long gmtOffsetTicks = 0;
                        LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out deviceTimeZoneID, out gmtOffsetTicks);

                        // The Angle-mode group changes apply to all the variants. In Value mode,
                        // the input list comes back unchanged.
                        var angleChangedParams = ChangePowerFactorParametersGroupIfNeeded(measParameters);

                        if (angleChangedParams != null)
                        {
                            measParameters = new List<MeasurementParameterBase>(angleChangedParams);
                        }

                        GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(item, startTimePQZTicks, endTimePQZTicks,
                            measParameters, CalculationTypeEnum.AUTOMATIC, 1, gmtOffsetTicks, null, false, deviceTimeZoneID, false, false,
                            BasedOnTemplateData.FlaggingApproach, true);

                        request.AddRecord(getBaseDataRecord);
                    }
                }
            }
            return request;
        }

        private FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> ParseBaseDataRecordResponse
                (FENROBEXRecordBase resRecord)
        {
            // A null record gives status OK with null data, and an error record passes its status
            // with null data. A base-data record gives its status, container and timestamps. Any
            // other record type is reported as ServerNotResponding.
            PQZStatus status = PQZStatus.OK;
            Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>> parameterWithValues = null;

            if (resRecord == null)
            {
                return new FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>>(parameterWithValues, status);
            }
            if (resRecord is ErrorRecord)
            {
                status = (resRecord as ErrorRecord).Status;
            }
            else if (resRecord is BaseDataRecord)
            {
                BaseDataRecord data = resRecord as BaseDataRecord;
                status = data.Status;
                parameterWithValues = new Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>(data.MeasurementContainer, data.DataTimeStamps);
            }
            else
            {
                status = PQZStatus.ServerNotResponding;
            }

            return new FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>>(parameterWithValues, status);
        }

        private IEnumerable<MeasurementParameterBase> ChangePowerFactorParametersGroupIfNeeded(IEnumerable<MeasurementParameterBase> parameters)
        {
            // Value mode, and null or empty input, return the input as it is. Otherwise every
            // parameter goes through ChangePowerFactorParameterGroupIfNeeded into a new list in
            // the same order, whether or not it is a power-factor parameter.
            if (BasedOnTemplateData.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Value)
            {
                return parameters;
            }

            if (parameters == null || parameters.Count() == 0)
            {
                return parameters;
            }

            List<MeasurementParameterBase> resultParameters = new List<MeasurementParameterBase>();

            foreach (var param in parameters)
            {
                MeasurementParameterBase angleChanged = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                resultParameters.Add(angleChanged);
            }

            return resultParameters;
        }

        #endregion
    }
}
