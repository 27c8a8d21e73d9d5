/*
 * Exports measurement data and event logs from the server into xlsx workbooks, either one per
 * component or one merged workbook covering several components, and reports state and progress
 * through TaskStateChanged. Run parses the XML configuration, checks any event trigger, calls the
 * base class's RunExportTask, then places the files, groups them by event and builds notification
 * texts. The run methods pick ranges, components and parameter sets and call CreateExcelFile,
 * which waits for data and writes a configuration page, one sheet per resolution group and an
 * events log. All steps share the _stopTask flag, one _taskState object, _outputNameToEventID and
 * engine writers keyed by file ID.
 */
using TelroLor;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.ExcelEngine;
using FENROBEX.PQZxml;
using FENROBEX.Tasks.ExportExcelTask.Data;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Tasks.ExportExcelTask
{
    /// <summary>
    /// One instance runs one task at a time. Its engine, state object, output list and event map
    /// are fields reused across calls, so Run and Stop act on the same _stopTask flag and the same
    /// _taskState. The state is published by raising TaskStateChanged with the same args object
    /// every time.
    /// </summary>
    public class ExportExcelTask : ExportDataBaseTask, AddOn.Views.Tasks.ITask
    {
        /// <summary>
        /// Both constants are returned by GetTaskType and GetTaskGroup, serve as the default text
        /// for their translation keys in the default notification message, and are passed to
        /// GetEmailSMSNotificationMessage at the end of Run.
        /// </summary>
        private const string TASK_TYPE = "Excel";
        private const string TASK_GROUP = "Export";

        /// <summary>
        /// Passed to WaitForData as the share, in percent, of the requested data to wait for on
        /// each component before any sheet of a workbook is written.
        /// </summary>
        private const float MIN_PERS_AVAILABLE_DATA = 90;
        private const int FRQUENCY_CHANNEL_NUM = 192;
        private const double DEFAULT_FREQUENCY_VALUE = 50;
        private const string TEMP_FOLDER = "Temp";
        /// <summary>
        /// Used by RunEventBaseExportTask when the configured range is empty or reversed. The end
        /// then becomes the start plus this many ticks, in both the per-component and the merged
        /// branch.
        /// </summary>
        private const long MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN = 50000000L;
        /// <summary>
        /// File extension handed to BuildFileName for both periodic and event workbook names.
        /// </summary>
        private const string EXTENSION = "xlsx";
        /// <summary>
        /// Milliseconds added on each side of a section request in WriteDataToExcelSheet when a
        /// sheet needs more than one section. The same amount is added back when the loop steps to
        /// the next section.
        /// </summary>
        private const int NUMBER_OF_MILLI_SECS_MARGIN_IN_REQUEST = 50;
        /// <summary>
        /// Share of one workbook's progress given to the configuration page. The rest is divided
        /// among the other pages. With an excelProgress of 100 the configuration page reports 5.
        /// </summary>
        private const double CONFIGURATION_SHEET_PROGRESS_PERCENTAGE = 0.05;

        /// <summary>
        /// Both properties hand the base class the LOCAL_ constants declared in the Constants
        /// region below.
        /// </summary>
        protected override string LocalAssemblyName
        {
            get
            {
                return LOCAL_ASSEMBLY_NAME;
            }
        }

        protected override string LocalDefaultLanguageResourcePathInAssembly
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;
            }
        }

        /// <summary>
        /// Sheet-name prefixes. They are resolved once, when the instance is built, so the language
        /// that Run later selects through InitializeLanguageManager does not change them. The same
        /// holds for all four titles.
        /// </summary>
        private readonly string LOW_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_LOW_PARAMS_TITLE", "Low_resolution");
        private readonly string HIGH_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_HIGH_PARAMS_TITLE", "High_resolution");
        private readonly string WAVEFORM_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_WAVEFORM_PARAMS_TITLE", "Waveform");
        private readonly string ENERGY_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ENERGY_PARAMS_TITLE", "Energy");

        #region Constants

        /// <summary>
        /// Name of the message assembly and the path of its default language resource, returned by
        /// the two overridden properties above.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportExcelMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportExcelMessages.Messages.ExportExcel.xml";

        #endregion 

        #region Members

        /// <summary>
        /// Filled near the end of Run, after the files are placed and before the notification texts
        /// are built, from both the per-component and the merged output lists.
        /// </summary>
        private List<ExcelOutput> _outputs;

        /// <summary>
        /// The one state object for this task. Methods write to it and raise TaskStateChanged with
        /// _taskStateChangeEventArgs, which wraps this same object, so a listener reads whatever
        /// values it holds at that moment.
        /// </summary>
        private ExcelTaskState _taskState;

        private AddOn.Views.Tasks.Events.TaskStateChangendArgs _taskStateChangeEventArgs;

        /// <summary>
        /// Single engine for every workbook of this instance. Each workbook gets its own writer
        /// under a fresh Guid in CreateExcelFile. Run hooks the engine's ProgressChange to
        /// HanldeEngineProgressChange.
        /// </summary>
        private FENROBEXExcelEngine _excelEngine;

        #endregion

        #region Ctor + Initialize
        /// <summary>
        /// Stores the four request delegates, the task ID and the name in base-class fields. State,
        /// event args, engine and output list are created once per instance, and the field
        /// initializers have already fixed the sheet titles.
        /// </summary>
        public ExportExcelTask(Action<byte[], Action<byte[]>> binaryAsyncRequest,
             Action<string, Action<string>> xmlAsyncRequest,
             Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest,
             Guid taskID, string taskName)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _taskId = taskID;
            _taskName = taskName;
            _excelEngine = new FENROBEXExcelEngine();
            _taskState = new ExcelTaskState(taskID, taskName);
            _taskStateChangeEventArgs = new AddOn.Views.Tasks.Events.TaskStateChangendArgs(_taskState);
            _outputs = new List<ExcelOutput>();
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Parameters are read here through the resolution-specific getters instead.
        /// </summary>
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every request passed here goes through the synchronous binary path of
        /// RequestBinaryFromServer.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return RequestBinaryFromServer(request);
        }

        #endregion

        #region Overrides methods
        /// <summary>
        /// Returns false, with empty lists and zero margins, when the configuration has no
        /// events-log XML. The periodic branches of RunSingleInstanceTask treat false as a missing
        /// configuration and throw, so a periodic export needs this key even when no events are
        /// wanted.
        /// </summary>
        protected override bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            eventsList = new List<EventClass>();
            customEvents = new List<Tuple<EventClass, uint>>();
            preMargin = default(long);
            postMargin = default(long);
            string filterXML;
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventLogParameters, out filterXML))
            {
                // The events-log parameters are stored as nested XML and parsed into their own
                // container before the base class reads the filter and margins.
                ConfigurationParameterAndValueContainer filterContainer = PQZxmlReader.ReadConfigurationAndValueContainer(filterXML, null);
                return base.GetEventsLogFromContainer(filterContainer, out eventsList, out customEvents, out preMargin, out postMargin);
            } 
            return false;
        }

        /// <summary>
        /// Group and type identify this task to the base class. The same constants go into file
        /// handling and notifications.
        /// </summary>
        protected override string GetTaskGroup()
        {
            return TASK_GROUP;
        }

        protected override string GetTaskType()
        {
            return TASK_TYPE;
        }

        /// <summary>
        /// Exceptions from serialising, from the request delegate or from parsing the reply reach
        /// the caller unchanged, because the catch block only rethrows.
        /// </summary>
        protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {
            try
            {
                byte[] data = PQZBinary.PQZBinaryWriter.WriteMessage(request, null);
                // The request is written to the binary protocol and sent synchronously, and the
                // reply is read back. A reply that is not an FENROBEXResponse comes back as null.
                return PQZBinary.PQZBinaryReader.ReadMessage(_binaryRequest(data), null) as FENROBEXResponse;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets FinishedWithErrors, puts the translated prefix and the message into Description,
        /// leaves Progress unchanged and raises TaskStateChanged. Run calls it from its catch
        /// block, so listeners get one event carrying the exception message before the final event
        /// with the generic error text.
        /// </summary>
        protected override void HandleException(string exceptionMessage)
        {
            _taskState.StateCode = AddOn.Views.Tasks.TaskStateCode.FinishedWithErrors;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToParseConfiguration", "Fail to parse configuration") + ": " + exceptionMessage;
            double engineProgress = 0;
            _taskState.Progress += engineProgress;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Marks the run as Stopped with a translated description and raises TaskStateChanged. Run
        /// calls it when _stopTask is set either before or right after RunExportTask, and then
        /// returns without placing any files.
        /// </summary>
        protected void HandleCancelled()
        {
            _taskState.StateCode = AddOn.Views.Tasks.TaskStateCode.Stopped;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
            // A cancelled task reports 100% so that clients see the run as ended.
            _taskState.Progress = 100;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Progress is accumulated from increments and capped at 100, so rounding in the
        /// per-section shares cannot push it past 100.
        /// </summary>
        protected override void HanldeEngineProgressChange(double engineProgress)
        {
            // engineProgress is an increment, not a total. For example, with Progress at 96 and a
            // sheet share of 9.5, the sum 105.5 is cut back to 100. Every share reported by
            // CreateExcelFile and WriteDataToExcelSheet goes through here, as does every engine
            // ProgressChange while Run is subscribed.
            _taskState.Progress += engineProgress;
            if (_taskState.Progress > 100)
                _taskState.Progress = 100;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        protected override string GetAssemblyDirectoryName()
        {
            // CodeBase is a URI, so it is turned into a local path before the directory name is
            // taken.
            return Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetAssembly(typeof(ExportExcelTask)).CodeBase).LocalPath);
        }

        /// <summary>
        /// Builds the plain-text summary: a title, the component names when there are any, then
        /// task name, group, type, add-on version, trigger type and result, each on its own line,
        /// and a closing line. For two components the list reads "0) first" and "1) second".
        /// </summary>
        protected override string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName, string addonVersion, string taskTriggerType, string taskStatus)
        {
            System.Text.StringBuilder defaultNotificationMessage = new System.Text.StringBuilder();
            defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
            defaultNotificationMessage.AppendLine("");
            // The component section and its trailing blank line are left out when the list is null
            // or empty.
            if (componentsNames != null && componentsNames.Count > 0)
            {
                defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name") + ": ");
                // The component list is numbered from 0.
                for (int i = 0; i < componentsNames.Count; i++)
                    defaultNotificationMessage.AppendLine(i.ToString() + ") " + componentsNames[i]);
                defaultNotificationMessage.AppendLine("");
            }
            defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": " + taskName);
            defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
            defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": " + TranslationManager.Instance.TranslateOrSetDefault("ExportExcelTask_ExportExcelTask_Excel", TASK_TYPE));
            defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": " + addonVersion);
            defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type") + ": " + taskTriggerType);
            defaultNotificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result") + ": " + taskStatus);
            defaultNotificationMessage.AppendLine("");
            defaultNotificationMessage.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -");
            return defaultNotificationMessage.ToString();
        }

        /// <summary>
        /// Scheduled and single runs take the same path. The only difference is in what the
        /// configuration holds, such as the start and end times that GetCommonConfigurations reads.
        /// </summary>
        protected override Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            return RunSingleInstanceTask(taskConfiguration);
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            return RunSingleInstanceTask(taskConfiguration);
        }

        /// <summary>
        /// Combines the event filter and the pre and post margins from the events-to-records XML
        /// with the high-resolution and waveform parameters read for events. Low-resolution and
        /// energy parameters are not part of this record type.
        /// </summary>
        protected override EventsOnlyOutputRecordsTypeData CreateEventsOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            List<EventClass> eventsToRecordsList;
            List<Tuple<EventClass, uint>> customEvents;
            long preMargin;
            long postMargin;
            GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordsList, out customEvents, out preMargin, out postMargin);
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters;
            HashSet<MeasurementParameterBase> waveformResParameters;
            ResolutionTypeData? waveformResParametersType;
            GetEventsParametersFromConfigurations(taskConfiguration, out highResParameters, out waveformResParameters, out waveformResParametersType);
            return new EventsOnlyOutputRecordsTypeData(eventsToRecordsList, customEvents, preMargin, postMargin, highResParameters, waveformResParameters, waveformResParametersType);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns at once. The outcome reaches the caller only through TaskStateChanged and
        /// GetOutput.
        /// </summary>
        public void RunAsync(string xmlConfiguration)
        {
            // The run is started as a long-running task so that a lengthy export does not hold a
            // thread-pool thread. Exceptions that escape Run are not observed here.
            Task.Factory.StartNew(() =>
                {
                    Run(xmlConfiguration);
                }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Runs one export from an XML configuration. Exceptions thrown inside the try block become
        /// FinishedWithErrors instead of escaping. The work before the try block, which parses the
        /// XML, sets the language, chooses the output directory and calls IsEventsOnlyRunning, is
        /// not covered by that catch.
        /// </summary>
        public void Run(string xmlConfiguration)
        {
            Dictionary<Guid, Tuple<string, List<string>>> outputsPerTask = null;
            ConfigurationParameterAndValueContainer taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration, null);
            // _outputNameToEventID is rebuilt on every run. Dictionary.Add throws if the same
            // output path is registered twice within one run.
            _outputNameToEventID = new Dictionary<string, long>();
            string language;
            // The return value is ignored, so InitializeLanguageManager is called whether or not a
            // language is configured.
            taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_LANGUAGE, out language);
            base.InitializeLanguageManager(language);
            // Files are moved into the folder returned here when no custom output path is set. The
            // folder is also stored in _outputDirectory once the files are placed.
            string defaultOutputDirectory = base.SetOutputDirectory(taskConfiguration);
            // Engine progress is added to the task progress. This subscription must be in place
            // before RunExportTask so that sheet progress reaches the task state.
            _excelEngine.ProgressChange += HanldeEngineProgressChange;
            // Computed once before the export and used twice later: to accept an empty result and
            // to pick the without-outputs description.
            bool isEventsOnlyRunning = IsEventsOnlyRunning(taskConfiguration);
            try
            {
                // A stop requested before the run starts ends it as Stopped without any server
                // request.
                if (_stopTask == true)
                {
                    HandleCancelled();
                    return;
                }
                // eventID keeps -1 and eventComponentID keeps Guid.Empty when the keys are missing
                // or the ID text does not parse. Either value turns the trigger-edge check below
                // off.
                Guid eventComponentID = Guid.Empty;
                EventBase triggerEvent = null;
                long eventID;
                if (taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID, out eventID))
                {
                    string eventComponentIDText;
                    if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out eventComponentIDText))
                        Guid.TryParse(eventComponentIDText, out eventComponentID);
                }
                else
                    eventID = -1;
                // A missing trigger type counts as Immediate.
                TaskTriggerType triggerType = TaskTriggerType.Immediate;
                byte triggerTypeValue;
                if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out triggerTypeValue))
                    triggerType = (TaskTriggerType)triggerTypeValue;
                // The trigger event is looked up only for event-triggered runs that have both an
                // event ID and a component ID that parses. Otherwise the trigger-edge check is
                // skipped and the export runs.
                if (triggerType == TaskTriggerType.EventBase && eventID != -1 && eventComponentID != Guid.Empty)
                {
                    triggerEvent = base.GetEventFromEventID(eventComponentID, eventID);
                    if (triggerEvent != null)
                    {
                        // Example: with the default End and a trigger event that IsStartEvent
                        // reports as a start, the run stops here. With Start configured, the same
                        // event lets the export go on.
                        StartEventTriggerType startEventTriggerType = StartEventTriggerType.End;
                        byte startEventTriggerValue;
                        if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out startEventTriggerValue))
                            startEventTriggerType = (StartEventTriggerType)startEventTriggerValue;
                        // An event trigger runs only for the configured edge. By default the task
                        // waits for the end event, so an event that does not match the configured
                        // start or end kind ends the run as NotTriggered, with 100% progress and
                        // no export.
                        if ((startEventTriggerType == StartEventTriggerType.Start && !EventsDataUtility.IsStartEvent(triggerEvent)) ||
                            (startEventTriggerType == StartEventTriggerType.End && EventsDataUtility.IsStartEvent(triggerEvent)))
                        {
                            // Progress is set to 100 first, so the single state event raised by
                            // HandleEngineStateChange already shows the run as complete.
                            string finishedDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                            _taskState.Progress = 100;
                            HandleEngineStateChange(AddOn.Views.Tasks.TaskStateCode.SkipTaskResult, finishedDescription);
                            return;
                        }
                    }
                }
                // When a stop was requested during the export, the check below reports Stopped
                // before the null test can turn the result into an error.
                outputsPerTask = base.RunExportTask(taskConfiguration);
                if (_stopTask == true)
                {
                    HandleCancelled();
                    return;
                }
                // A null result always fails the run. An empty dictionary fails only when the run
                // is not events-only, because an events-only run may find no matching events.
                if (outputsPerTask == null || (!isEventsOnlyRunning && outputsPerTask.Count == 0))
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files") + ".");
                // Stays true unless placing the files throws. Below, it decides whether the
                // finished state overwrites the save-failure state.
                bool outputsSaved = true;
                try
                {
                    // An FTP path takes precedence. When it is set the files are uploaded, and the
                    // move to a custom path is not tried.
                    if (taskConfiguration.Contains(StandardConfigurationEnum.STD_TASK_FTP_PATH))
                        base.HandleFTPOutputRequests(taskConfiguration, outputsPerTask);
                    else
                        base.HandleMoveFilesToCustomPath(taskConfiguration, outputsPerTask);
                }
                catch (Exception)
                {
                    // A failure while placing the outputs does not fail the run. It is recorded as
                    // FinishedFailToSaveOutputs, and the notification messages are still built.
                    _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedSuccessfulyFailToSaveOutputs", "Task finished successfuly fail to save the outputs");
                    _taskState.StateCode = AddOn.Views.Tasks.TaskStateCode.FinishedSuccessfullyFailToWriteOutput;
                    outputsSaved = false;
                }
                // Collects one entry per event per component across all components. The entries
                // are written as an index into AdditionalData.
                List<EventToOutputs> eventsToOutputs = new List<EventToOutputs>();
                // Outputs are matched to events through _outputNameToEventID, which is filled only
                // for per-event files. Files whose name is not a key still get moved, but no
                // EventToOutputs entry is made for them.
                if (outputsPerTask.Count > 0)
                {
                    foreach (KeyValuePair<Guid, Tuple<string, List<string>>> componentOutputs in outputsPerTask)
                    {
                        // Built per component, so the same event ID in two components gives two
                        // separate entries.
                        Dictionary<long, EventToOutputs> eventIDToOutputs = new Dictionary<long, EventToOutputs>();
                        List<string> outputFiles = componentOutputs.Value.Item2;
                        for (int i = 0; i < outputFiles.Count; i++)
                        {
                            EventToOutputs eventOutputs = null;
                            long outputEventID;
                            // The first file of an event creates its EventToOutputs entry. Later
                            // files of the same event in the same component reuse that entry
                            // through the TryGetValue out value.
                            if (_outputNameToEventID.TryGetValue(outputFiles[i], out outputEventID) && !eventIDToOutputs.TryGetValue(outputEventID, out eventOutputs))
                            {
                                // The entry starts with an empty path list and is filled below
                                // after the file has been moved, so it holds final paths only.
                                eventOutputs = new EventToOutputs(componentOutputs.Key, outputEventID, new List<string>());
                                eventIDToOutputs.Add(outputEventID, eventOutputs);
                            }
                            string customOutputPath;
                            // Files are moved into the default output folder only when no custom
                            // output path is configured. The moved path replaces the entry in
                            // place, so later steps see the final location.
                            if (!taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out customOutputPath))
                                outputFiles[i] = base.MoveOutputFilesToDefaultFolder(defaultOutputDirectory, outputFiles[i]);
                            if (eventOutputs != null)
                                eventOutputs.OutputPath.Add(outputFiles[i]);
                        }
                        // Components without per-event files add nothing to eventsToOutputs.
                        if (eventIDToOutputs.Count > 0)
                            eventsToOutputs.AddRange(eventIDToOutputs.Values.ToList());
                    }
                    _outputDirectory = defaultOutputDirectory;
                    if (eventsToOutputs.Count > 0)
                        _taskState.AdditionalData = base.WriteEventsIndexToOutpus(eventsToOutputs);
                }
                bool hasMergedOutputs = false;
                // The monitoring-step flag sets up hasMergedOutputs before the loop. When it is
                // true, files listed per component are not added a second time, because merged
                // runs list them under Guid.Empty as well.
                if (!taskConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, out hasMergedOutputs))
                    hasMergedOutputs = false;
                // Worked case: a merged periodic run has a Guid.Empty entry with one workbook,
                // which is added once with all related components. In a non-merged event run the
                // Guid.Empty entry has an empty list, so hasMergedOutputs stays false and each
                // component's files are added on their own.
                foreach (KeyValuePair<Guid, Tuple<string, List<string>>> componentOutputs in outputsPerTask)
                {
                    // The Guid.Empty entry holds the merged outputs. Its Item1 is the '$'-joined
                    // component IDs built in RunSingleInstanceTask or RunEventBaseExportTask, and
                    // each ID must parse as a Guid or new Guid throws.
                    if (componentOutputs.Key == Guid.Empty)
                    {
                        string[] componentIDs = componentOutputs.Value.Item1.Split(new char[] { '$' });
                        List<Guid> relatedComponents = new List<Guid>();
                        foreach (string componentID in componentIDs)
                            relatedComponents.Add(new Guid(componentID));
                        foreach (string outputFile in componentOutputs.Value.Item2)
                        {
                            // Each merged file becomes one output whose RelatedComponents lists
                            // every component in the '$'-joined key, in the order they were
                            // joined.
                            ExcelOutput output = new ExcelOutput();
                            output.RelatedComponents = relatedComponents;
                            output.OutputFullName = outputFile;
                            _outputs.Add(output);
                        }
                        if (componentOutputs.Value.Item2.Count > 0)
                            hasMergedOutputs = true;
                    }
                    else if (!hasMergedOutputs)
                    {
                        foreach (string outputFile in componentOutputs.Value.Item2)
                            _outputs.Add(new ExcelOutput(componentOutputs.Key) { OutputFullName = outputFile });
                    }
                }
                string emailMessage = "";
                string smsMessage = "";
                // The names are taken in the order GetTaskComponents returns them.
                Dictionary<ComponentMeasurementPoint, string> taskComponents = base.GetTaskComponents(taskConfiguration);
                List<string> componentsNames = new List<string>();
                foreach (ComponentMeasurementPoint component in taskComponents.Keys)
                    componentsNames.Add(taskComponents[component]);
                // GetConfigurationValue is used here without a fallback, unlike the TryGet read
                // earlier that defaults to Manual.
                TaskTriggerType taskTriggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
                EventBase notificationEvent = null;
                string eventComponentName = string.Empty;
                PQZTimeSpan? eventOffset = null;
                long notificationEventID;
                string notificationComponentID;
                // Both keys must be present for the notification to mention an event. Otherwise
                // notificationEvent stays null and eventOffset stays unset.
                if (taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID, out notificationEventID) &&
                    taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out notificationComponentID))
                {
                    // new Guid throws on a component ID that does not parse. The exception is
                    // caught below and reported as FinishedWithErrors.
                    Guid notificationComponentGuid = new Guid(notificationComponentID);
                    HashSet<EventBase> foundEvents;
                    // GetEventBySystemIndex fills foundEvents and the component name used in the
                    // notification. A null or empty set leaves the notification without an event.
                    base.GetEventBySystemIndex(notificationComponentGuid, notificationEventID, out foundEvents, out eventComponentName);
                    if (foundEvents != null && foundEvents.Count > 0)
                    {
                        notificationEvent = foundEvents.First();
                        eventOffset = base.GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(notificationEvent.StartTime.TicksTelroLor));
                    }
                }
                // Finished state and 100% progress are set only when the outputs were saved.
                // Otherwise the FinishedFailToSaveOutputs state set above is kept and goes into
                // the notification.
                if (outputsSaved)
                {
                    // Progress is forced to 100 here even when the section shares added up to
                    // less.
                    _taskState.Progress = 100;
                    _taskState.StateCode = AddOn.Views.Tasks.TaskStateCode.FinishedSuccessfully;
                    // An events-only run that found no events ends as FinishedSuccessfully with
                    // the without-outputs text. Any other saved run gets the plain success text.
                    if (isEventsOnlyRunning && outputsPerTask.Count == 0)
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedSuccessfulyWithoutOutputs", "Task finished successfuly without outputs");
                    else
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedSuccessfuly", "Task finished successfuly");
                }
                // The email and SMS texts are built from the final Description, so they carry the
                // success, no-output or failed-save wording chosen above.
                base.GetEmailSMSNotificationMessage(componentsNames, _taskName, "1.0.0.72", taskTriggerType, _taskState.Description, TASK_GROUP, TASK_TYPE, out emailMessage, out smsMessage, notificationEvent, eventComponentName, eventOffset);
                _taskState.EmailNotificationMessage = emailMessage;
                _taskState.SMSNotificationMessage = smsMessage;
            }
            catch (Exception exc)
            {
                // HandleException raises a Failed state first. The state is then overwritten with
                // FinishedWithErrors, which the final TaskStateChanged reports.
                HandleException(exc.Message);
                _taskState.StateCode = AddOn.Views.Tasks.TaskStateCode.FinishedWithErrors;
                _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedWithErrors", "Task finished with errors");
            }
            // The engine progress handler is detached on every path that reaches here. The early
            // returns for cancellation and for a not-triggered event leave it attached.
            _excelEngine.ProgressChange -= HanldeEngineProgressChange;
            // Raised once more on every path that reaches here, both after success and after a
            // caught exception, so listeners always get the final state.
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Sets the code and the description together and raises one TaskStateChanged. Progress is
        /// left as the caller set it.
        /// </summary>
        private void HandleEngineStateChange(AddOn.Views.Tasks.TaskStateCode taskStateCode, string stateDescription)
        {
            _taskState.StateCode = taskStateCode;
            _taskState.Description = stateDescription;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// True only for non-scheduled runs whose output records are the events-only kind. Run uses
        /// this to accept an empty output set as success.
        /// </summary>
        private bool IsEventsOnlyRunning(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            TaskTriggerType runMode = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            if (runMode == TaskTriggerType.Schedule)
                return false;
            // A null record type also counts as not events-only.
            OutputRecordsTypeData taskOutputRecordsTypeData = GetOutputRecordsData(taskConfiguration);
            if (taskOutputRecordsTypeData == null)
                return false;
            if (!(taskOutputRecordsTypeData is EventsOnlyOutputRecordsTypeData))
                return false;
            return true;
        }

        private int CalculateNumberOfSectionsInPeriod(long startTime, long endTime, SystemElectricalMappingByTime componentElectricalMap, SyncInterval sync, Guid componentID, List<MeasurementParameterBase> componentParams)
        {
            // The interval comes from the sync setting when the server can give it in seconds.
            // Otherwise it falls back to one derived from the parameters' calculation base.
            long? periodSecondTime = base.CalculateTimeIntervalInSeconds(startTime, endTime, componentID, sync);
            long numOfTicks;
            if (periodSecondTime.HasValue)
                numOfTicks = periodSecondTime.Value;
            else
                numOfTicks = base.CalculateTimeIntervalFromCalcBase(startTime, endTime, componentID, componentParams);
            // A range shorter than one interval still counts as one section or point. Otherwise
            // the count is rounded up, so 7,000 ticks at 3,000 per interval gives 3.
            if ((endTime - startTime) < numOfTicks)
                return 1;
            return (int)Math.Ceiling((double)(endTime - startTime) / (double)numOfTicks);
        }

        private int CalculateNumberOfPoints(long startTime, long endTime, SystemElectricalMappingByTime componentElectricalMap, SyncInterval sync, Guid componentID, List<MeasurementParameterBase> componentParams)
        {
            long? periodSecondTime = base.CalculateTimeIntervalInSeconds(startTime, endTime, componentID, sync);
            long numOfTicks;
            if (periodSecondTime.HasValue)
                numOfTicks = periodSecondTime.Value;
            else
                numOfTicks = base.CalculateTimeIntervalFromCalcBase(startTime, endTime, componentID, componentParams);
            if ((endTime - startTime) < numOfTicks)
                return 1;
            return (int)Math.Ceiling((double)(endTime - startTime) / (double)numOfTicks);
        }

        /// <summary>
        /// Create Excel report.
        /// </summary>
        /// <param name="excelOutput">Excel output file name.</param>
        /// <param name="compID">Component ID.</param>
        /// <param name="startTime">Start Time.</param>
        /// <param name="endTime">End Time.</param>
        /// <param name="GMTOffset">GMT Offset.</param>
        /// <param name="waitForDatainHours">waitForDatain</param>
        /// <param name="lowResParameters">Low Resolution Parameters.</param>
        /// <param name="highResParameters">High Resolution Parameters.</param>
        /// <param name="waveformResParameters">Waveform Parameters.</param>
        /// <param name="eventsToLog">Events to log.</param>
        /// <returns>Path of the Excel file that was fully created</returns>
        private string CreateExcelFile(string excelOutput, List<Guid> compID, List<string> compVirtualName, List<uint> feederNum, long startTime, long endTime, PQZTimeSpan GMTOffset, double waitForDatainHours, Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> lowResParameters, Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, HashSet<MeasurementParameterBase> waveformResParameters, ResolutionTypeData? waveResType, HashSet<MeasurementParameterBase> energyResParameters, EnergyResolutionTypeData? energyResType, List<SystemElectricalMappingByTime> componentElectricalMap, double excelProgress, bool formatValues, List<HashSet<PQEvent>> eventsToLog = null)
        {
            // Every parameter is cloned per component because
            // SetNetworkAccordingToFeederToParameters changes the copy to match that component's
            // feeder and map. The lists are indexed by component, so entry i in every
            // per-component list belongs to compID[i], and compID, feederNum and
            // componentElectricalMap must have the same length and order.
            Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>> lowParamsPerComponent = new Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>>();
            // Example with two components and low-resolution types A and B:
            // lowParamsPerComponent[A] gets one cloned set for component 0 and one for component
            // 1, and so does [B]. CreateExcelSheet then receives each such list and writes one
            // sheet per type covering both components.
            Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>> highParamsPerComponent = new Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>>();
            List<HashSet<MeasurementParameterBase>> waveformParamsPerComponent = new List<HashSet<MeasurementParameterBase>>();
            List<HashSet<MeasurementParameterBase>> energyParamsPerComponent = new List<HashSet<MeasurementParameterBase>>();
            // allParametersPerComponent holds every clone for one component across all
            // resolutions. It is used only to wait until enough data is available for that
            // component before any sheet is written.
            List<HashSet<MeasurementParameterBase>> allParametersPerComponent = new List<HashSet<MeasurementParameterBase>>();
            // The clone sets are built for every component before any waiting or writing, so a
            // stop requested during this loop is acted on only after the loop ends.
            for (int i = 0; i < compID.Count; i++)
            {
                HashSet<MeasurementParameterBase> currComponenentPamameters = new HashSet<MeasurementParameterBase>();
                allParametersPerComponent.Add(currComponenentPamameters);
                if (lowResParameters != null && lowResParameters.Count > 0)
                {
                    foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> resType2TypesOfParams in lowResParameters)
                    {
                        HashSet<MeasurementParameterBase> newParametersPerComponent = new HashSet<MeasurementParameterBase>();
                        List<HashSet<MeasurementParameterBase>> typesOfParamsPerComponentInResType;
                        if (!lowParamsPerComponent.TryGetValue(resType2TypesOfParams.Key, out typesOfParamsPerComponentInResType))
                        {
                            typesOfParamsPerComponentInResType = new List<HashSet<MeasurementParameterBase>>();
                            lowParamsPerComponent.Add(resType2TypesOfParams.Key, typesOfParamsPerComponentInResType);
                        }
                        typesOfParamsPerComponentInResType.Add(newParametersPerComponent);
                        foreach (MeasurementParameterBase currStandardOrStatParameter in resType2TypesOfParams.Value)
                        {
                            MeasurementParameterBase toAdd = (MeasurementParameterBase)currStandardOrStatParameter.Clone();
                            newParametersPerComponent.Add(toAdd);
                            currComponenentPamameters.Add(toAdd);
                        }

                        // The feeder and electrical map of component i are applied only to this
                        // resolution type's clones, so each clone ends up matching its own
                        // component.
                        SetNetworkAccordingToFeederToParameters(componentElectricalMap[i], feederNum[i], newParametersPerComponent);
                    }
                }
                if (highResParameters != null && highResParameters.Count > 0)
                {
                    List<HashSet<MeasurementParameterBase>> typesOfParamsPerComponentInResType;
                    foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> resType2TypesOfParams in highResParameters)
                    {
                        HashSet<MeasurementParameterBase> newParametersPerComponent = new HashSet<MeasurementParameterBase>();
                        if (!highParamsPerComponent.TryGetValue(resType2TypesOfParams.Key, out typesOfParamsPerComponentInResType))
                        {
                            typesOfParamsPerComponentInResType = new List<HashSet<MeasurementParameterBase>>();
                            highParamsPerComponent.Add(resType2TypesOfParams.Key, typesOfParamsPerComponentInResType);
                        }
                        typesOfParamsPerComponentInResType.Add(newParametersPerComponent);
                        foreach (MeasurementParameterBase currStandardOrStatParameter in resType2TypesOfParams.Value)
                        {
                            MeasurementParameterBase toAdd = (MeasurementParameterBase)currStandardOrStatParameter.Clone();
                            newParametersPerComponent.Add(toAdd);
                            currComponenentPamameters.Add(toAdd);
                        }

                        SetNetworkAccordingToFeederToParameters(componentElectricalMap[i], feederNum[i], newParametersPerComponent);
                    }
                }
                // The waveform and energy lists get one set per component when their parameters
                // exist and stay empty otherwise. They are used only in the first case.
                if (waveformResParameters != null && waveformResParameters.Count > 0)
                {
                    HashSet<MeasurementParameterBase> newParametersPerComponent = new HashSet<MeasurementParameterBase>();
                    foreach (MeasurementParameterBase currStandardOrStatParameter in waveformResParameters)
                    {
                        MeasurementParameterBase toAdd = (MeasurementParameterBase)currStandardOrStatParameter.Clone();
                        newParametersPerComponent.Add(toAdd);
                        currComponenentPamameters.Add(toAdd);
                    }
                    SetNetworkAccordingToFeederToParameters(componentElectricalMap[i], feederNum[i], newParametersPerComponent);
                    waveformParamsPerComponent.Add(newParametersPerComponent);
                }
                if (energyResParameters != null && energyResParameters.Count > 0)
                {
                    HashSet<MeasurementParameterBase> newParametersPerComponent = new HashSet<MeasurementParameterBase>();
                    foreach (MeasurementParameterBase currStandardOrStatParameter in energyResParameters)
                    {
                        MeasurementParameterBase toAdd = (MeasurementParameterBase)currStandardOrStatParameter.Clone();
                        newParametersPerComponent.Add(toAdd);
                        currComponenentPamameters.Add(toAdd);
                    }
                    SetNetworkAccordingToFeederToParameters(componentElectricalMap[i], feederNum[i], newParametersPerComponent);
                    energyParamsPerComponent.Add(newParametersPerComponent);
                }
            }
            // Returning null on a stop tells callers that no file was finished. Callers add
            // whatever is returned to their output lists, so a null entry can appear there after a
            // stop.
            if (_stopTask == true)
                return null;
            // WaitForData and then RequestingData are raised without any change to progress, so
            // listeners can tell waiting apart from writing.
            _taskState.StateCode = AddOn.Views.Tasks.TaskStateCode.WaitForData;
            TaskStateChanged(this, _taskStateChangeEventArgs);
            for (int i = 0; i < compID.Count; i++)
            {
                // Each component is waited on in turn until at least 90% of the requested data is
                // available, or until waitForDatainHours runs out, as decided by WaitForData. A
                // stop request is checked between components.
                base.WaitForData(compID[i], allParametersPerComponent[i], new PQZDateTime(startTime), new PQZDateTime(endTime), MIN_PERS_AVAILABLE_DATA, waitForDatainHours);
                if (_stopTask == true)
                    return null;
            }

            _taskState.StateCode = AddOn.Views.Tasks.TaskStateCode.RequestingData;
            TaskStateChanged(this, _taskStateChangeEventArgs);

            // file
            var fileID = Guid.NewGuid();
            // The writer is registered under a fresh file ID, and every sheet call below refers to
            // it. It is released by DisposeComponentWriter only on the normal path. An early
            // return for a stop, or a thrown exception, leaves it registered.
            _excelEngine.SetWritterForFileID(fileID, excelOutput);

            // Counts resolution types, not components. Two low-resolution types plus waveform plus
            // an events list give 4, and each of those sheets covers every component.
            int numOfTypesToCreate = 0;
            if (lowResParameters != null && lowResParameters.Count > 0)
                numOfTypesToCreate += lowResParameters.Count;
            if (highResParameters != null && highResParameters.Count > 0)
                numOfTypesToCreate += highResParameters.Count;
            if (waveformResParameters != null && waveformResParameters.Count > 0)
                ++numOfTypesToCreate;
            if (energyResParameters != null && energyResParameters.Count > 0)
                ++numOfTypesToCreate;
            // The events log counts as a sheet whenever a list is passed, even an empty one,
            // because CreateEventsLogPage is always called and always reports sheetProgress.
            if (eventsToLog != null)
                ++numOfTypesToCreate;
            double sheetProgress = 0.0;
            // Progress for one workbook is excelProgress, split into 5% for the configuration
            // sheet and the other 95% shared evenly among the data sheets and the events log. For
            // example, excelProgress 40 with 4 sheet types gives 2 for the first page and 40 *
            // 0.95 / 4 = 9.5 for each sheet.
            double firstSheetProgress = CONFIGURATION_SHEET_PROGRESS_PERCENTAGE * excelProgress;
            // When nothing is counted, sheetProgress is the full 95% share.
            if (numOfTypesToCreate != 0)
                sheetProgress = (excelProgress) * (1 - CONFIGURATION_SHEET_PROGRESS_PERCENTAGE) / numOfTypesToCreate;
            else
                sheetProgress = (excelProgress) * (1 - CONFIGURATION_SHEET_PROGRESS_PERCENTAGE);

            // A null type list tells the configuration page that this resolution has no sheet.
            IEnumerable<ResolutionTypeData> lowResTypes = null;
            IEnumerable<ResolutionTypeData> highResTypes = null;
            if (lowResParameters != null && lowResParameters.Count > 0)
                lowResTypes = lowResParameters.Keys;
            if (highResParameters != null && highResParameters.Count > 0)
                highResTypes = highResParameters.Keys;
            // Waveform and energy resolution types are cleared when there are no parameters for
            // them, so the configuration page lists only the resolutions that really get a sheet.
            if (waveformResParameters == null || waveformResParameters.Count == 0)
                waveResType = null;
            if (energyResParameters == null || energyResParameters.Count == 0)
                energyResType = null;
            //configuration sheet
            CreateConfigurationFirstPage(fileID, compID, compVirtualName, startTime, endTime, GMTOffset, lowResTypes, highResTypes, waveResType, energyResType);
            // Reported even when CreateConfigurationFirstPage skipped the write because of a stop.
            HanldeEngineProgressChange(firstSheetProgress);

            if (_stopTask == true)
                return null;

            if (_stopTask == true)
                return null;
            // low resolution params
            if (lowResParameters != null && lowResParameters.Count > 0)
            {
                try
                {
                    // Each key of lowParamsPerComponent becomes one sheet, and its value lists one
                    // parameter set per component in compID order. For a description "A B/C" the
                    // sheet name becomes Low_resolution_A_B-C with the default title.
                    foreach (var resType2Parameters in lowParamsPerComponent)
                    {
                        bool isInterimParameters = false;
                        if (resType2Parameters.Value.Count > 0)
                        {
                            // A low-resolution group whose first parameter is synchronised as
                            // single points is written as interim data. Every other low-resolution
                            // group is read without forcing binary data.
                            if (resType2Parameters.Value.First().First().SyncInterval.SyncIntervalEnum == IntervalSynchronized.ISN)
                                isInterimParameters = true;
                            // Sheet names are built from the translated title and the resolution
                            // description, with spaces turned into underscores and slashes into
                            // dashes. Slashes cannot appear in worksheet names.
                            string sheetName = LOW_PARAMS_TITLE + "_" + EnumHelper.Description(resType2Parameters.Key);
                            sheetName = sheetName.Replace(" ", "_");
                            sheetName = sheetName.Replace("/", "-");
                            // create excel workbook sheet with data
                            CreateExcelSheet(fileID, sheetName, compID, compVirtualName, resType2Parameters.Value, startTime, endTime, GMTOffset, isInterimParameters, componentElectricalMap, sheetProgress, formatValues);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Sheet failures are rewrapped as ArgumentException with only the message, so
                    // the original exception type and stack are not passed up.
                    throw new ArgumentException(exc.Message);
                }
            }
            // high resolution params
            if (highResParameters != null && highResParameters.Count > 0)
            {
                try
                {
                    // High-resolution groups use the same naming but are always read with
                    // isForceBinaryData true. Waveform sheets are also read that way, and energy
                    // sheets are not.
                    foreach (var resType2Parameters in highParamsPerComponent)
                    {
                        if (resType2Parameters.Value.Count > 0)
                        {
                            string sheetName = HIGH_PARAMS_TITLE + "_" + EnumHelper.Description(resType2Parameters.Key);
                            sheetName = sheetName.Replace(" ", "_");
                            sheetName = sheetName.Replace("/", "-");
                            // create excel workbook sheet with data
                            CreateExcelSheet(fileID, sheetName, compID, compVirtualName, resType2Parameters.Value, startTime, endTime, GMTOffset, true, componentElectricalMap, sheetProgress, formatValues);
                        }
                    }
                }
                catch (Exception exc)
                {
                    throw new ArgumentException(exc.Message);
                }
            }
            // waveform resolution params
            if (waveformResParameters != null && waveformResParameters.Count > 0)
            {
                // Waveform and energy sheets use the plain translated title as the sheet name,
                // with no resolution suffix and no character replacement.
                try
                {
                    // create excel workbook sheet with data
                    CreateExcelSheet(fileID, WAVEFORM_PARAMS_TITLE, compID, compVirtualName, waveformParamsPerComponent, startTime, endTime, GMTOffset, true, componentElectricalMap, sheetProgress, formatValues);
                }
                catch (Exception exc)
                {
                    throw new ArgumentException(exc.Message);
                }
            }
            // energy params
            if (energyResParameters != null && energyResParameters.Count > 0)
            {
                try
                {
                    // create excel workbook sheet with data
                    CreateExcelSheet(fileID, ENERGY_PARAMS_TITLE, compID, compVirtualName, energyParamsPerComponent, startTime, endTime, GMTOffset, false, componentElectricalMap, sheetProgress, formatValues);
                }
                catch (Exception exc)
                {
                    throw new ArgumentException(exc.Message);
                }
            }


            // One SortedSet per component, in the order of eventsToLog, each sorted by
            // EventIndexAscending. When eventsToLog is null or empty the list stays empty, and the
            // log page is still created.
            List<SortedSet<EventBase>> eventsToEventLog = new List<SortedSet<EventBase>>();
            if (eventsToLog != null && eventsToLog.Count > 0)
            {
                for (int i = 0; i < eventsToLog.Count; i++)
                {
                    SortedSet<EventBase> sortedEvents = new SortedSet<EventBase>(eventsToLog[i], EventBase.EventIndexAscending());
                    eventsToEventLog.Add(sortedEvents);
                }
            }

            // events log
            CreateEventsLogPage(fileID, eventsToEventLog, sheetProgress, GMTOffset, compVirtualName);

            // When no parameter set has entries, the empty-report step runs and reports one
            // sheet's progress. This keeps progress moving when only an events log is requested.
            if ((lowResParameters == null || lowResParameters.Count == 0) &&
                (highResParameters == null || highResParameters.Count == 0) &&
                (waveformResParameters == null || waveformResParameters.Count == 0) &&
                (energyResParameters == null || energyResParameters.Count == 0))
            {
                CreateEmptyExcelReport(fileID, startTime, endTime, GMTOffset, sheetProgress);
            }
            // Releases this file's writer in the engine. The returned path is excelOutput as built
            // by BuildPeriodicOutput or BuildEventOutput.
            _excelEngine.DisposeComponentWriter(fileID);
            return excelOutput;
        }

        /// <summary>
        /// Wrapper that skips the engine call once a stop has been requested.
        /// </summary>
        private void CreateConfigurationFirstPage(Guid fileID, List<Guid> compID, List<string> compVirtualName, long startTime, long endTime, PQZTimeSpan GMTOffset, IEnumerable<ResolutionTypeData> lowResTypes, IEnumerable<ResolutionTypeData> highResTypes, ResolutionTypeData? waveResType, EnergyResolutionTypeData? energyResType)
        {
            if (_stopTask == true)
                return;
            _excelEngine.CreateConfigurationFirstPage(fileID, compID, compVirtualName, startTime, endTime, GMTOffset, lowResTypes, highResTypes, waveResType, energyResType);
        }

        /// <summary>
        /// Writes the events log for every component and reports one sheet's progress. Both steps
        /// are skipped after a stop, so a stopped run reports less than its full share.
        /// </summary>
        private void CreateEventsLogPage(Guid fileID, List<SortedSet<EventBase>> eventsToEventLog, double sheetProgress, PQZTimeSpan GMTOffset, List<string> compName)
        {
            if (_stopTask == true)
                return;
           _excelEngine.CreateEventsLogPage(fileID, compName, eventsToEventLog, GMTOffset);
           HanldeEngineProgressChange(sheetProgress);
        }

        private void GetFrequencyValue(Guid compID, long startTime, long endTime, SystemElectricalMappingByTime componentElectricalMap)
        {
            uint freqChannelNum = 0;
            if (componentElectricalMap != null)
                freqChannelNum = base.GetFreqChannelFromSystemElectricalMapping(startTime, endTime, componentElectricalMap);
            if (freqChannelNum == 0)
                freqChannelNum = FRQUENCY_CHANNEL_NUM;

            double freqValue = DEFAULT_FREQUENCY_VALUE;
            base.TryGetFrequencyValueFromServer(startTime, endTime, compID, out freqValue);
        }

        /// <summary>
        /// Reports one sheet's share of progress after CreateEmptyExcelSheet. CreateExcelFile calls
        /// this only when no parameter set has entries.
        /// </summary>
        private void CreateEmptyExcelReport(Guid compID, long startTime, long endTime, PQZTimeSpan PQZOffset, double sheetProgress)
        {
            CreateEmptyExcelSheet(compID, startTime, endTime, PQZOffset);
            HanldeEngineProgressChange(sheetProgress);
        }


        /// <summary>
        /// Create Excel sheet.
        /// </summary>
        /// <param name="fileID">File ID.</param>
        /// <param name="componentID">Component ID.</param>
        /// <param name="startTime">Start Time.</param>
        /// <param name="endTime">End Time.</param>
        /// <param name="pqzOffset">PQZ time offset.</param>
        private void CreateExcelSheet(Guid fileID, string title, List<Guid> componentID, List<string> compNames, List<HashSet<MeasurementParameterBase>> parametersOfAllComponents,
            long startTime, long endTime, PQZTimeSpan pqzOffset, bool isForceBinaryData, List<SystemElectricalMappingByTime> componentElectricalMap, double progress, bool formatValues)
        {
            // An empty parameter list is rejected here because the code below reads
            // First().First() for the sync interval.
            if (parametersOfAllComponents == null || parametersOfAllComponents.Count == 0)
                throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("ExportExcelTask_CannotCreateSheetWithoutParameters", "Cannot create sheet without parameters") + ".");
            if (_stopTask == true)
                return;
            // Three parallel lists, with index i for component i. Each parameter is tested as a
            // channel parameter first, then as a network/feeder signal, then as a custom
            // parameter. A parameter of none of these kinds is not passed on.
            List<List<NetworkFeederMeasurementParameter>> componentNetworkSignals = new List<List<NetworkFeederMeasurementParameter>>();
            List<List<ChannelMeasurementParameter>> channelParameters = new List<List<ChannelMeasurementParameter>>();
            List<List<CustomMeasurementParameter>> customParameters = new List<List<CustomMeasurementParameter>>();
            foreach (var parametersPerComponent in parametersOfAllComponents)
            {
                // The lists are added before they are filled, so all three outer lists stay
                // aligned with the components even when a component has no parameter of some kind.
                List<NetworkFeederMeasurementParameter> componentNetworkSignal = new List<NetworkFeederMeasurementParameter>();
                List<ChannelMeasurementParameter> componentChannelParams = new List<ChannelMeasurementParameter>();
                List<CustomMeasurementParameter> componentCustomParams = new List<CustomMeasurementParameter>();
                componentNetworkSignals.Add(componentNetworkSignal);
                channelParameters.Add(componentChannelParams);
                customParameters.Add(componentCustomParams);
                foreach (MeasurementParameterBase parameter in parametersPerComponent)
                {
                    ChannelMeasurementParameter channelParameter = parameter as ChannelMeasurementParameter;
                    if (channelParameter != null)
                        componentChannelParams.Add(channelParameter);
                    else
                    {
                        NetworkFeederMeasurementParameter networkFeederSignal = parameter as NetworkFeederMeasurementParameter;
                        if (networkFeederSignal != null)
                            componentNetworkSignal.Add(networkFeederSignal);
                        else
                        {
                            CustomMeasurementParameter customParam = parameter as CustomMeasurementParameter;
                            if (customParam != null)
                                componentCustomParams.Add(customParam);
                        }
                    }
                }
                // A component may contribute network/feeder signals from only one network to a
                // sheet. Mixed networks stop the whole export with an ArgumentException.
                if ((componentNetworkSignal.Count > 0) && !base.CheckOnlyOneNetworkInList(componentNetworkSignal))
                    throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_CannotBeMoreThanOneNetworkFeeder", "Cannot be more than one network feeder") + ".");
            }

            // The sync interval of the whole sheet is taken from the first parameter of the first
            // component. Parameters grouped under one sheet are expected to share it.
            var sync = parametersOfAllComponents.First().First().SyncInterval;
            try
            {
                if (_stopTask == true)
                    return;
                // Everything thrown while reading or writing becomes an ArgumentException carrying
                // only the message. CreateExcelFile wraps it once more in the same way.
                this.WriteDataToExcelSheet(title, fileID, componentID, compNames, componentNetworkSignals, channelParameters, customParameters, startTime, endTime, pqzOffset, isForceBinaryData, sync, componentElectricalMap, progress, formatValues);

            }
            catch (Exception exc)
            {
                throw new ArgumentException(exc.Message);
            }
        }


        /// <summary>
        /// Write data to Excel sheet.
        /// </summary>
        /// <param name="fileID">File ID.</param>
        /// <param name="startTime">Start Time.</param>
        /// <param name="endTime">End Time.</param>
        private void WriteDataToExcelSheet(string title, Guid fileID, List<Guid> compIDs, List<string> compNames, List<List<NetworkFeederMeasurementParameter>> componentNetworkSignals, List<List<ChannelMeasurementParameter>> channelParameters, List<List<CustomMeasurementParameter>> customParameters, long startTime, long endTime, PQZTimeSpan pqzOffset, bool isForceBinaryData, SyncInterval sync, List<SystemElectricalMappingByTime> componentElectricalMap, double progress, bool formatValues)
        {
            // Only merged sheets, with more than one component, re-derive the sync interval. A 1
            // Hz frequency sync takes its sample rate from the calculation base of the first
            // parameter found, in the order network, then channel, then custom, then the
            // Frequency10s default. Single-point syncs take the rate the server reports. The new
            // interval is 1 / samples per second, so for example 10 samples a second gives 0.1.
            if(compIDs.Count > 1)
            {
                // Period and the IS200MS/Millisecond200 cases are the only ones rewritten. Any
                // other sync interval is used as given.
                switch (sync.SyncIntervalEnum)
                {
                    case IntervalSynchronized.Period:
                        // B10MIN is used only when the first component has no parameter of any
                        // kind.
                        CalculationBase calcBase = CalculationBase.B10MIN;
                       if (componentNetworkSignals.Count > 0 && componentNetworkSignals.First().Count > 0)
                            calcBase = componentNetworkSignals.First().First().CalcultionBase;
                        else if (channelParameters.Count > 0 && channelParameters.First().Count > 0)
                            calcBase = channelParameters.First().First().CalcultionBase;
                        else if (customParameters.Count > 0 && customParameters.First().Count > 0)
                            calcBase = customParameters.First().First().CalcultionBase;
                        double pointsInASecond = base.CalculateNumberOfSamplesInSecondFromCalcBase(startTime, endTime, compIDs.First(), calcBase);
                        sync = new SyncInterval(1.0 / pointsInASecond);
                        break;
                    case IntervalSynchronized.IS200MS:
                    case IntervalSynchronized.Millisecond200:
                        double? numOfSamplesPerSecond = base.CalculateNumberOfSamplesPerSecond(sync, startTime, endTime, compIDs.First());
                        // numOfSamplesPerSecond is nullable, and .Value throws when the server
                        // returns no rate. That exception is rethrown by the caller as an
                        // ArgumentException.
                        sync = new SyncInterval(1.0/ numOfSamplesPerSecond.Value);
                        break;
                }
            }
            // dataStartTime is the section cursor. It starts at startTime and advances until it
            // reaches endTime.
            long dataStartTime = startTime;
            if (_stopTask == true)
                return;
            // The section length comes from the sync interval when CalculateTimeIntervalInSeconds
            // gives a value. Otherwise it comes from the first component's network, channel and
            // custom parameters taken together.
            long? periodSecondTime = base.CalculateTimeIntervalInSeconds(startTime, endTime, compIDs.First(), sync);
            long numOfTicks;
            if (periodSecondTime.HasValue)
                numOfTicks = periodSecondTime.Value;
            else
            {
                List<MeasurementParameterBase> paramList = new List<MeasurementParameterBase>();
                paramList.AddRange(componentNetworkSignals.First());
                paramList.AddRange(channelParameters.First());
                paramList.AddRange(customParameters.First());
                numOfTicks = base.CalculateTimeIntervalFromCalcBase(startTime, endTime, compIDs.First(), paramList);
            }
            bool isFirstPage = true;
            // All sheets of a workbook share fileID, so this is called at the start of each sheet,
            // before its first section.
            _excelEngine.ResetLastPointMeasured(fileID);
            // The sheet's time range is cut into sections of numOfTicks each, rounded up so a
            // short last section still counts. For example, a range of 10,000 ticks with sections
            // of 3,000 ticks gives Ceiling(3.33) = 4 sections, and each one reports progress / 4.
            int numOfSections = (int)Math.Ceiling((double)(endTime - startTime) / (double)numOfTicks);
            // Example: a progress of 9.5 over 4 sections gives 2.375 per section. That amount is
            // reported after each section whether or not the section had data.
            double sizePerSection = progress / numOfSections;
            // Null for the first section, so nothing is cut from it.
            PQZDateTime? lastTimeWrittenFromPreviousDataInnerRecord = null;

            double freGenericVariation;
            // Fetched once per sheet from the first component and passed to the request of every
            // section.
            base.TryGetFrequencyValueFromServer(startTime, endTime, compIDs.First(), out freGenericVariation);
            // Worked step with sections of 3,000 ticks and a margin M: start S is widened to S - M
            // for the request, then the cursor moves to S - M + 3,000 + M = S + 3,000. Sections
            // therefore stay aligned to startTime while each request overlaps its neighbours by M.
            while (dataStartTime < endTime)
            {
                if (_stopTask == true)
                    return;
                long dataEndTime;
                // A section length of 0 means no interval could be derived, so the whole remaining
                // range is read in one request. Otherwise the last section is clipped to endTime.
                if (numOfTicks == 0)
                    dataEndTime = endTime;
                else if (dataStartTime + numOfTicks > endTime)
                    dataEndTime = endTime;
                else
                    dataEndTime = dataStartTime + numOfTicks;
                try
                {
                    List<List<ConfigurationParameterBase>> dataConfigurationParameters;
                    List<List<MeasurementParameterBase>> dataMeasurementParameters;
                    int freChannelNumber;
                    // Builds the per-component request lists for this section. freChannelNumber
                    // comes out of the same call and goes into the data request.
                    base.SetServerRequestConfigurationsForMultiComponents(componentNetworkSignals, channelParameters, customParameters, dataStartTime, dataEndTime, sync,
                                                                            componentElectricalMap, out dataConfigurationParameters, out dataMeasurementParameters, out freChannelNumber);
                    // break leaves the while loop, so after a stop the sheet keeps only the
                    // sections already written.
                    if (_stopTask == true)
                        break;

                    if (numOfSections > 1)
                    {
                        // When the range is split into more than one section, each request is
                        // widened by 50 ms on both sides so samples at section borders are not
                        // lost. The overlap this creates is trimmed later by
                        // CutValuesThatAlredyWritenToFile, using the last timestamp written from
                        // the previous section.
                        dataStartTime = dataStartTime - PQZTimeSpan.FromMilliseconds(NUMBER_OF_MILLI_SECS_MARGIN_IN_REQUEST).TicksTelroLor;
                        // Example: a section from S to S + 3,000 is requested from S - M to S +
                        // 3,000 + M, where M is 50 ms expressed in ticks.
                        dataEndTime = dataEndTime + PQZTimeSpan.FromMilliseconds(NUMBER_OF_MILLI_SECS_MARGIN_IN_REQUEST).TicksTelroLor;

                    }
                    if (_stopTask == true)
                        break;
                    List<InstantConfigurationRecord> configurationRecords;
                    List<BaseDataRecord> dataRecords;
                    // configurationRecords and dataRecords come back with one entry per component,
                    // indexed like compIDs, and are read that way below.
                    base.GetConfAndDataRecordsFromServerForMultiComponents(compIDs, dataStartTime, dataEndTime, isForceBinaryData, dataMeasurementParameters, dataConfigurationParameters, freChannelNumber, freGenericVariation, out configurationRecords, out dataRecords);
                    if (_stopTask == true)
                        break;
                    
                    // The records of all components for this section go into one container, so a
                    // single engine write covers every component for this section.
                    FENROBEXRecordsContainer totalData = new FENROBEXRecordsContainer();
                    // Each component is cut and converted on its own, with the record,
                    // configuration record and electrical map at the same index.
                    for (int i = 0; i < compIDs.Count; i++)
                    {
                        BaseDataRecord dataRecord = dataRecords[i];
                        // Samples at or before the last timestamp written by the previous section
                        // are removed here. This keeps the 50 ms overlap between sections from
                        // writing duplicate rows to the sheet.
                        base.CutValuesThatAlredyWritenToFile(ref dataRecord, lastTimeWrittenFromPreviousDataInnerRecord);
                        // The container is built with this section's request times, which are
                        // widened when there are several sections. A null container adds nothing.
                        FENROBEXRecordsContainer container = base.CreateStreamToConvert(dataStartTime, dataEndTime, pqzOffset, string.Empty, componentElectricalMap[i], configurationRecords[i], dataRecord);
                        if (container != null)
                            totalData.AddRecords(container.GetRecords());
                    }
                    // The marker for the next section comes from the last component in compIDs
                    // whose record has timestamps. It is applied to every component in the next
                    // pass, so all components share one cut-off time.
                    for (int i = 0; i < compIDs.Count; i++)
                    {
                        BaseDataRecord dataRecord = dataRecords[i];
                        if(dataRecords!=null && dataRecord.DataTimeStamps.Count>0)
                            lastTimeWrittenFromPreviousDataInnerRecord = dataRecord.DataTimeStamps.Last();
                    }
                    // Nothing is written for a section that returned no records. isFirstPage stays
                    // true until the first real write, so the engine receives its first-page flag
                    // on the first section that has data.
                    if (totalData.RecordsCount > 0)
                    {
                        List<string> errorMessage = null;
                        _excelEngine.WriteDataToWorksheet(fileID, totalData, compNames, componentElectricalMap, isFirstPage, title, formatValues, out errorMessage);
                        isFirstPage = false;
                    }
                    HanldeEngineProgressChange(sizePerSection);
                    // The references to the section's records are dropped before the next request
                    // so that the records can be collected.
                    dataRecords = null;
                    configurationRecords = null;
                    totalData = null;
                }
                catch (Exception exc)
                {
                    throw new ArgumentException(exc.Message);
                }
                // With numOfTicks equal to 0 the whole range was requested as one section, so the
                // loop jumps straight to endTime. Otherwise it steps by numOfTicks from the
                // unwidened start, adding back the margin that dataStartTime was shifted by
                // inside this iteration.
                if (numOfTicks == 0)
                    dataStartTime = dataEndTime;
                else if (numOfSections > 1)
                    dataStartTime += numOfTicks + PQZTimeSpan.FromMilliseconds(NUMBER_OF_MILLI_SECS_MARGIN_IN_REQUEST).TicksTelroLor;
                else 
                    dataStartTime += numOfTicks;
            }

            return;
        }


        /// <param name="compID">Component ID.</param>
        /// <param name="startTime">Start time in Ticks.</param>
        /// <param name="endTime">End time in Ticks.</param>
        private void CreateEmptyExcelSheet(Guid compID, long startTime, long endTime, PQZTimeSpan PQZOffset)
        {
            string str = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_NoParameters", "No_parameters");
        }

        /// <summary>
        /// Builds the outputs for single and scheduled runs. Returns null after a stop, and an
        /// empty dictionary when there are no components or a mapping is invalid. Otherwise it
        /// returns entries for components through GetOutputs, plus a Guid.Empty entry for merged
        /// runs. Which workbooks are written depends on the record type: periodic, events-only, or
        /// both.
        /// </summary>
        private Dictionary<Guid, Tuple<string, List<string>>> RunSingleInstanceTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            if (_stopTask == true)
                return null;
            long startTime;
            long endTime;
            PQZTimeSpan GMTOffset;
            double waitForDataTimeInHours;
            Dictionary<Guid, SystemElectricalMappingByTime> systemElectricalMap;
            Dictionary<ComponentMeasurementPoint, string> taskComponents;
            // The times, the GMT offset, the wait time, each component's electrical map and the
            // component-to-name map all come from this one call.
            base.GetCommonConfigurations(taskConfiguration, out startTime, out endTime, out GMTOffset, out waitForDataTimeInHours, out systemElectricalMap, out taskComponents);
            if (taskComponents == null || taskComponents.Keys.Count == 0)
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            // A failed mapping check gives an empty dictionary. When that reaches Run, it is
            // treated as an error unless the run is events-only.
            if (!base.ValidateMappingPerEachComp(taskComponents, systemElectricalMap))
                    return new Dictionary<Guid, Tuple<string, List<string>>>();

            // The combine-outputs flag chooses between one workbook per component and merged
            // workbooks that cover all components.
            bool itIsMonitoringStep = false;
            if (!taskConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, out itIsMonitoringStep))
                itIsMonitoringStep = false;
            // Values are formatted unless the configuration says otherwise.
            bool formatValues;
            if (!taskConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_FORMAT_VALUES, out formatValues))
                formatValues = true;

            OutputRecordsTypeData taskOutputRecordsTypeData = GetOutputRecordsData(taskConfiguration);

            Dictionary<Guid, Tuple<string, List<string>>> outputsPerTask = new Dictionary<Guid, Tuple<string, List<string>>>();
            if (_stopTask == true)
                return null;
            // Each of the three record kinds is tested with its own 'as' cast, and each branch
            // below runs only for a matching kind.
            PeriodOnlyOutputRecordsTypeData periodOnlyOutputRecordsTypeData = taskOutputRecordsTypeData as PeriodOnlyOutputRecordsTypeData;

            if (!itIsMonitoringStep)
            {
                foreach (var allComps in taskComponents)
                {
                    if (_stopTask == true)
                        return null;
                    // The files for this component are appended to the list that GetOutputs gives
                    // for it.
                    List<string> outputs = ExportDataBaseTask.GetOutputs(outputsPerTask, allComps.Key, taskComponents[allComps.Key]);
                    // Periodic-only records give one workbook per component, covering the whole
                    // range and carrying that component's events log.
                    if (periodOnlyOutputRecordsTypeData != null)
                    {
                        // Progress for a periodic run is split evenly per component. For example,
                        // 4 components give 25 each for their workbook.
                        double sizePerSection = 100.0 / taskComponents.Count;
                        string periodicOutput = string.Empty;
                        // The name uses startTime shifted by the GMT offset, while the data range
                        // itself stays in unshifted ticks.
                        periodicOutput = BuildPeriodicOutput(allComps.Key.SelectedCompID, taskComponents[allComps.Key], startTime + GMTOffset.TicksTelroLor);
                        
                        try
                        {
                            long eventsMarginLeft;
                            long eventsMarginRight;
                            List<EventClass> eventsFilter;
                            List<Tuple<EventClass, uint>> customFilter;
                            // The ArgumentNullException thrown here is caught just below and
                            // rethrown as an ArgumentException with the same message.
                            if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out eventsFilter, out customFilter, out eventsMarginLeft, out eventsMarginRight))
                                throw new ArgumentNullException("Event-log configurations Not found");
                            // The event-log window is the export range moved left by both margins:
                            // the start by the left margin, and the end by the right margin.
                            HashSet<EventBase> currEvents = GetEventsFromComponent(allComps.Key.SelectedCompID, startTime - eventsMarginLeft, endTime - eventsMarginRight, eventsFilter, customFilter);
                            // Only PQEvent instances reach the periodic-only log. Other event
                            // kinds are left out, whereas the periodic-and-events branch wraps
                            // them.
                            HashSet<PQEvent> allEvents = new HashSet<PQEvent>();
                            foreach (EventBase currEvent in currEvents)
                            {
                                PQEvent tempEvent = currEvent as PQEvent;
                                if (tempEvent != null)
                                    allEvents.Add(tempEvent);
                            }
                            // Single-item lists make a workbook for this component alone. Example:
                            // with 4 components each workbook reports 25, split into 1.25 for the
                            // configuration page and the rest among its sheets.
                            string outputFile = CreateExcelFile(periodicOutput, new List<Guid> { allComps.Key.SelectedCompID }, new List<string> { taskComponents[allComps.Key] }, new List<uint> { allComps.Key.FeederID }, startTime, endTime, GMTOffset,
                                waitForDataTimeInHours, periodOnlyOutputRecordsTypeData.LowResolutionParameters, periodOnlyOutputRecordsTypeData.HighResolutionParameters,
                                periodOnlyOutputRecordsTypeData.WaveformResolutionParameters, periodOnlyOutputRecordsTypeData.WaveformResolutionParametersType, periodOnlyOutputRecordsTypeData.EnergyResolutionParameters,
                                periodOnlyOutputRecordsTypeData.EnergyResolutionParametersType, new List<SystemElectricalMappingByTime> { systemElectricalMap[allComps.Key.SelectedCompID] }, sizePerSection, formatValues, new List<HashSet<PQEvent>> { allEvents });
                            outputs.Add(outputFile);
                        }
                        catch (Exception exc)
                        {
                            throw new ArgumentException(exc.Message);
                        }
                    }
                    EventsOnlyOutputRecordsTypeData eventsOnlyOutputRecordsTypeData = taskOutputRecordsTypeData as EventsOnlyOutputRecordsTypeData;
                    // Events-only records give one workbook per event found on the component.
                    if (eventsOnlyOutputRecordsTypeData != null)
                    {
                        double sizePerSection = 100.0 / taskComponents.Count;
                        // Events are searched over the whole export range with the events-only
                        // filter, without the event-log margins.
                        List<EventBase> currEvents = new List<EventBase>(GetEventsFromComponent(allComps.Key.SelectedCompID, startTime, endTime, eventsOnlyOutputRecordsTypeData.RequestedEventsRecords,
                                                    eventsOnlyOutputRecordsTypeData.RequestedCustomEvents));
                        // Each component's share is split evenly among its events. For example, a
                        // share of 25 with 5 events gives 5 per event file. With no events,
                        // nothing is added.
                        double sizePerEvent = sizePerSection;
                        if (currEvents.Count > 0)
                            sizePerEvent = sizePerSection / currEvents.Count;
                        if (currEvents.Count > 0)
                        {
                            for (int j = 0; j < currEvents.Count; j++)
                            {
                                // eventToLog stays null for an event that is not a PQEvent. That
                                // file's events log page is then written empty and is not counted
                                // when progress is split.
                                List<HashSet<PQEvent>> eventToLog = null;
                                PQEvent currEvent = currEvents[j] as PQEvent;
                                if (currEvent != null)
                                    eventToLog = new List<HashSet<PQEvent>> { new HashSet<PQEvent> { currEvent } };
                                PQZDateTime startTimeDateTime = new PQZDateTime(currEvents[j].StartTime.TicksTelroLor);
                                long eventStartTime = startTimeDateTime.TicksTelroLor;
                                PQZDateTime endTimeDateTime;
                                // Events with no end time, where EndTime equals MinValue, are
                                // exported as a single instant at their start time. An end before
                                // the start is also clamped to the start.
                                if (currEvents[j].EndTime == PQZDateTime.MinValue)
                                    endTimeDateTime = new PQZDateTime(currEvents[j].StartTime.TicksTelroLor);
                                else
                                    endTimeDateTime = new PQZDateTime(currEvents[j].EndTime.TicksTelroLor);
                                long eventEndTime = endTimeDateTime.TicksTelroLor;
                                if (eventStartTime >= eventEndTime)
                                    eventEndTime = eventStartTime;

                                // The event's SystemIndex goes into the file name, so each event
                                // gets its own workbook.
                                string eventOutput = BuildEventOutput(allComps.Key.SelectedCompID, taskComponents[allComps.Key], startTime + GMTOffset.TicksTelroLor, currEvents[j].SystemIndex);
                                try
                                {
                                    // Event workbooks get only high-resolution and waveform
                                    // sheets, because low-resolution and energy parameters are
                                    // passed as null. The data range is the event's own start and
                                    // end.
                                    string eventFile = CreateExcelFile(eventOutput, new List<Guid> { allComps.Key.SelectedCompID }, new List<string> { taskComponents[allComps.Key] }, new List<uint> { allComps.Key.FeederID }, eventStartTime, eventEndTime, GMTOffset,
                                    waitForDataTimeInHours, null, eventsOnlyOutputRecordsTypeData.HighResolutionParameters,
                                    eventsOnlyOutputRecordsTypeData.WaveformResolutionParameters, eventsOnlyOutputRecordsTypeData.WaveformResolutionParametersType, null,
                                    null, new List<SystemElectricalMappingByTime> { systemElectricalMap[allComps.Key.SelectedCompID] }, sizePerEvent, formatValues, eventToLog);

                                    outputs.Add(eventFile);
                                    // Recording the path lets Run group the placed files by event.
                                    // Only per-event workbooks are added here.
                                    _outputNameToEventID.Add(eventFile, currEvents[j].SystemIndex);
                                }
                                catch (Exception exc)
                                {
                                    throw new ArgumentException(exc.Message);
                                }
                            }
                        }
                    }
                    PeriodicAndEventsOutputRecordsTypeData periodicAndEventsOutputRecordsTypeData = taskOutputRecordsTypeData as PeriodicAndEventsOutputRecordsTypeData;
                    // The periodic-and-events kind splits each component's share into 40 for the
                    // periodic workbook and 60 for its event workbooks. With 2 components the
                    // periodic file gets 20 and the events share 30, so 3 events give 10 each.
                    if (periodicAndEventsOutputRecordsTypeData != null)
                    {
                        //Periodic part
                        double sizePerSection = 40.0 / taskComponents.Count;
                        string periodicOutput = BuildPeriodicOutput(allComps.Key.SelectedCompID, taskComponents[allComps.Key], startTime + GMTOffset.TicksTelroLor);
                        try
                        {
                            long eventsMarginLeft;
                            long eventsMarginRight;
                            List<EventClass> eventsFilter;
                            List<Tuple<EventClass, uint>> customFilter;
                            if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out eventsFilter, out customFilter, out eventsMarginLeft, out eventsMarginRight))
                                throw new ArgumentNullException("Event-log configurations Not found");
                            // The periodic log uses the event-log filter and margins. The event
                            // workbooks below use the EventsPart filter over the unshifted range.
                            HashSet<EventBase> currPeriodicEvents = GetEventsFromComponent(allComps.Key.SelectedCompID, startTime - eventsMarginLeft, endTime - eventsMarginRight, eventsFilter, customFilter);
                            HashSet<PQEvent> allEvents = new HashSet<PQEvent>();
                            foreach (EventBase currEvent in currPeriodicEvents)
                            {
                                PQEvent tempEvent = currEvent as PQEvent;
                                if (tempEvent != null)
                                    allEvents.Add(tempEvent);
                                else if (currEvent != null)
                                {
                                    // Other event kinds are wrapped in a PQEvent so they still
                                    // appear in the log. Start and end are both the event's start,
                                    // the duration is zero, the class is kept and the remaining
                                    // fields take fixed values.
                                    PQZDateTime eventStart = currEvent.StartTime;
                                    PQZDateTime eventEnd = currEvent.StartTime;
                                    PQZTimeSpan eventDuration = PQZTimeSpan.Zero;
                                    var eventClass = currEvent.Class;
                                    int eventID = 30;
                                    int setup = 0;
                                    int phase = 0;
                                    float amplitude = 0f;
                                    float duration = 0;
                                    int[] phasesNumber = new int[] { 1 };
                                    uint[] feeders = new uint[] { 1 };
                                    uint[] networks = new uint[] { 1 };
                                    var phaseFor = new FENROBEX.Data.Common.EventPhases();
                                    string recordingComment = "";
                                    long systemIndex1 = 0;
                                    // The wrapped event's SystemIndex is carried in the second
                                    // index slot.
                                    long systemIndex2 = currEvent.SystemIndex;
                                    Guid thatIsEmptyGuid = new Guid();

                                    PQEvent pqEvent = new PQEvent(eventStart, eventEnd, eventDuration, eventClass, (byte)eventID,
                                        (byte)setup, phase, amplitude, duration, phasesNumber, feeders, networks, phaseFor, recordingComment,
                                        systemIndex1, systemIndex2, thatIsEmptyGuid, "", "", "", EventStatusEnum.NONE, null);
                                    allEvents.Add(pqEvent);
                                }
                            }
                            string outputFile = CreateExcelFile(periodicOutput, new List<Guid> { allComps.Key.SelectedCompID }, new List<string> { taskComponents[allComps.Key] }, new List<uint> { allComps.Key.FeederID }, startTime, endTime, GMTOffset,
                                waitForDataTimeInHours, periodicAndEventsOutputRecordsTypeData.PeriodicPart.LowResolutionParameters, periodicAndEventsOutputRecordsTypeData.PeriodicPart.HighResolutionParameters,
                                periodicAndEventsOutputRecordsTypeData.PeriodicPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsTypeData.PeriodicPart.WaveformResolutionParametersType, periodicAndEventsOutputRecordsTypeData.PeriodicPart.EnergyResolutionParameters,
                                periodicAndEventsOutputRecordsTypeData.PeriodicPart.EnergyResolutionParametersType, new List<SystemElectricalMappingByTime> { systemElectricalMap[allComps.Key.SelectedCompID] }, sizePerSection, formatValues, new List<HashSet<PQEvent>> { allEvents });
                            outputs.Add(outputFile);
                        }
                        catch (Exception exc)
                        {
                            throw new ArgumentException(exc.Message);
                        }

                        //Events part

                        List<EventBase> currEvents = new List<EventBase>(GetEventsFromComponent(allComps.Key.SelectedCompID, startTime, endTime, periodicAndEventsOutputRecordsTypeData.EventsPart.RequestedEventsRecords,
                                                periodicAndEventsOutputRecordsTypeData.EventsPart.RequestedCustomEvents));

                        double sizePerEvent = 60.0 / taskComponents.Count;
                        if (currEvents.Count > 0)
                            sizePerEvent /= currEvents.Count;
                        for (int j = 0; j < currEvents.Count; j++)
                        {
                            List<HashSet<PQEvent>> eventToLog = null;
                            PQEvent currEvent = currEvents[j] as PQEvent;
                            if (currEvent != null)
                                eventToLog = new List<HashSet<PQEvent>> { new HashSet<PQEvent> { currEvent } };
                            PQZDateTime startTimeDateTime = new PQZDateTime(currEvents[j].StartTime.TicksTelroLor);
                            long eventStartTime = startTimeDateTime.TicksTelroLor;
                            PQZDateTime endTimeDateTime;
                            if (currEvents[j].EndTime == PQZDateTime.MinValue)
                                endTimeDateTime = new PQZDateTime(currEvents[j].StartTime.TicksTelroLor);
                            else
                                endTimeDateTime = new PQZDateTime(currEvents[j].EndTime.TicksTelroLor);
                            long eventEndTime = endTimeDateTime.TicksTelroLor;
                            if (eventStartTime >= eventEndTime)
                                eventEndTime = eventStartTime;

                            string eventOutput = BuildEventOutput(allComps.Key.SelectedCompID, taskComponents[allComps.Key], startTime + GMTOffset.TicksTelroLor, currEvents[j].SystemIndex);
                            try
                            {
                                string eventFile = CreateExcelFile(eventOutput, new List<Guid> { allComps.Key.SelectedCompID }, new List<string> { taskComponents[allComps.Key] }, new List<uint> { allComps.Key.FeederID }, eventStartTime, eventEndTime, GMTOffset,
                                waitForDataTimeInHours, null, periodicAndEventsOutputRecordsTypeData.EventsPart.HighResolutionParameters,
                                periodicAndEventsOutputRecordsTypeData.EventsPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsTypeData.EventsPart.WaveformResolutionParametersType, null,
                                null, new List<SystemElectricalMappingByTime> { systemElectricalMap[allComps.Key.SelectedCompID] }, sizePerEvent, formatValues, eventToLog);

                                outputs.Add(eventFile);
                                _outputNameToEventID.Add(eventFile, currEvents[j].SystemIndex);
                            }
                            catch (Exception exc)
                            {
                                throw new ArgumentException(exc.Message);
                            }
                        }
                    }
                }
            }
            else
            {
                // The merged branch builds parallel lists in taskComponents order. Index i of
                // compID, compVirtualNames, feederNum and componentElectricalMaps all describe the
                // same component.
                List<Guid> compID = new List<Guid>();
                List<string> compVirtualNames = new List<string>();
                List<uint> feederNum = new List<uint>();
                List<SystemElectricalMappingByTime> componentElectricalMaps = new List<SystemElectricalMappingByTime>();
                string compIDs = string.Empty;
                foreach (KeyValuePair<ComponentMeasurementPoint, string> allComps in taskComponents)
                {
                    compID.Add(allComps.Key.SelectedCompID);
                    compVirtualNames.Add(taskComponents[allComps.Key]);
                    feederNum.Add(allComps.Key.FeederID);
                    componentElectricalMaps.Add(systemElectricalMap[allComps.Key.SelectedCompID]);
                    // Example: components g1 and g2 give "g1$g2$" here, and "g1$g2" after the
                    // trailing separator is removed.
                    compIDs += allComps.Key.SelectedCompID.ToString() + "$";
                }
                // compIDs ends with one '$' too many, which is removed here. It throws if there
                // are no components, which GetCommonConfigurations must prevent.
                compIDs = compIDs.Remove(compIDs.Length - 1, 1);

                List<string> mergedOutputsFiles = new List<string>();
                // The merged entry is keyed by Guid.Empty, with the joined IDs in Item1. Run
                // relies on this key to tell merged outputs from per-component ones.
                outputsPerTask.Add(Guid.Empty, new Tuple<string, List<string>>(compIDs, mergedOutputsFiles));
                // Periodic-only in merged mode writes one workbook for all components, with each
                // component's events in its log.
                if (periodOnlyOutputRecordsTypeData != null)
                {
                    string mergedOutputName = string.Empty;
                    // Guid.Empty and an empty component name give the merged workbook a name that
                    // is tied to no single component.
                    mergedOutputName = BuildPeriodicOutput(Guid.Empty, string.Empty, startTime + GMTOffset.TicksTelroLor);
                    try
                    {
                        long eventsMarginLeft;
                        long eventsMarginRight;
                        List<EventClass> eventsFilter;
                        List<Tuple<EventClass, uint>> customFilter;
                        if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out eventsFilter, out customFilter, out eventsMarginLeft, out eventsMarginRight))
                            throw new ArgumentNullException("Event-log configurations Not found");
                        // One set per component, in compID order, which is the order
                        // CreateExcelFile expects for its per-component event lists.
                        List<HashSet<PQEvent>> allEvents = new List<HashSet<PQEvent>>();
                        foreach (var allComps in taskComponents)
                        {
                            // The events of every component are searched with the same filter and
                            // the same margins.
                            HashSet<EventBase> currEvents = GetEventsFromComponent(allComps.Key.SelectedCompID, startTime - eventsMarginLeft, endTime - eventsMarginRight, eventsFilter, customFilter);
                            HashSet <PQEvent> eventsInComponent = new HashSet<PQEvent>();
                            foreach (EventBase currEvent in currEvents)
                            {
                                PQEvent tempEvent = currEvent as PQEvent;
                                if (tempEvent != null)
                                    eventsInComponent.Add(tempEvent);
                            }
                            allEvents.Add(eventsInComponent);
                        }
                        // One workbook covers all components and takes the whole 100 of progress.
                        string mergedOutput = CreateExcelFile(mergedOutputName, compID, compVirtualNames, feederNum, startTime, endTime, GMTOffset,
                            waitForDataTimeInHours, periodOnlyOutputRecordsTypeData.LowResolutionParameters, periodOnlyOutputRecordsTypeData.HighResolutionParameters,
                            periodOnlyOutputRecordsTypeData.WaveformResolutionParameters, periodOnlyOutputRecordsTypeData.WaveformResolutionParametersType, periodOnlyOutputRecordsTypeData.EnergyResolutionParameters,
                            periodOnlyOutputRecordsTypeData.EnergyResolutionParametersType, componentElectricalMaps, 100, formatValues, allEvents);
                        mergedOutputsFiles.Add(mergedOutput);
                    }
                    catch (Exception exc)
                    {
                        throw new ArgumentException(exc.Message);
                    }
                }
                // Events-only in merged mode writes one workbook per event found on each
                // component. Each workbook holds the data of all components and is given no events
                // list.
                EventsOnlyOutputRecordsTypeData eventsOnlyOutputRecordsTypeData = taskOutputRecordsTypeData as EventsOnlyOutputRecordsTypeData;

                foreach (var allComps in taskComponents)
                {
                    List<string> outputs = ExportDataBaseTask.GetOutputs(outputsPerTask, allComps.Key, taskComponents[allComps.Key]);
                    if (eventsOnlyOutputRecordsTypeData != null)
                    {
                        // Example: a component with 4 matching events gives 25 to each of its
                        // event files.
                        List<EventBase> currEvents = new List<EventBase>(GetEventsFromComponent(allComps.Key.SelectedCompID, startTime, endTime, eventsOnlyOutputRecordsTypeData.RequestedEventsRecords,
                                                    eventsOnlyOutputRecordsTypeData.RequestedCustomEvents));
                        // The progress shares in merged mode are not divided by the number of
                        // components. Each component's events share a full 100 (or 60 in the
                        // combined mode), and the total is kept in range by the cap in
                        // HanldeEngineProgressChange.
                        double sizePerSection = 100;
                        if (currEvents.Count > 0)
                            sizePerSection /= currEvents.Count;
                        if (currEvents.Count > 0)
                        {
                            for (int j = 0; j < currEvents.Count; j++)
                            {
                                PQZDateTime startTimeDateTime = new PQZDateTime(currEvents[j].StartTime.TicksTelroLor);
                                long eventStartTime = startTimeDateTime.TicksTelroLor;
                                // EndTime is used as it is. An end at or before the start is
                                // clamped to the start below.
                                PQZDateTime endTimeDateTime = new PQZDateTime(currEvents[j].EndTime.TicksTelroLor);
                                long eventEndTime = endTimeDateTime.TicksTelroLor;
                                if (eventStartTime >= eventEndTime)
                                    eventEndTime = eventStartTime;
                                string eventOutput = BuildEventOutput(allComps.Key.SelectedCompID, taskComponents[allComps.Key], startTime + GMTOffset.TicksTelroLor, currEvents[j].SystemIndex);
                                try
                                {
                                    // In merged events-only mode each event found on a component
                                    // is exported with the data of every task component. The file
                                    // is listed both in the merged outputs and under that
                                    // component.
                                    string eventFile = CreateExcelFile(eventOutput, compID, compVirtualNames, feederNum, eventStartTime, eventEndTime, GMTOffset,
                                    waitForDataTimeInHours, null, eventsOnlyOutputRecordsTypeData.HighResolutionParameters,
                                    eventsOnlyOutputRecordsTypeData.WaveformResolutionParameters, eventsOnlyOutputRecordsTypeData.WaveformResolutionParametersType, null,
                                    null, componentElectricalMaps, sizePerSection, formatValues);

                                    mergedOutputsFiles.Add(eventFile);
                                    outputs.Add(eventFile);
                                    _outputNameToEventID.Add(eventFile, currEvents[j].SystemIndex);
                                }
                                catch (Exception exc)
                                {
                                    throw new ArgumentException(exc.Message);
                                }
                            }
                        }
                    }
                }
                PeriodicAndEventsOutputRecordsTypeData periodicAndEventsOutputRecordsTypeData = taskOutputRecordsTypeData as PeriodicAndEventsOutputRecordsTypeData;
                // Merged periodic-and-events writes one merged periodic workbook, then one
                // workbook per event found on each component, each with the data of all
                // components.
                if (periodicAndEventsOutputRecordsTypeData != null)
                {
                    //Periodic part
                    string mergedOutput = BuildPeriodicOutput(Guid.Empty, string.Empty, startTime + GMTOffset.TicksTelroLor);
                    try
                    {
                        long eventsMarginLeft;
                        long eventsMarginRight;
                        List<EventClass> eventsFilter;
                        List<Tuple<EventClass, uint>> customFilter;
                        if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out eventsFilter, out customFilter, out eventsMarginLeft, out eventsMarginRight))
                            throw new ArgumentNullException("Event-log configurations Not found");
                        List<HashSet<PQEvent>> allEvents = new List<HashSet<PQEvent>>();
                        foreach (var allComps in taskComponents)
                        {
                            HashSet<EventBase> currEvents = GetEventsFromComponent(allComps.Key.SelectedCompID, startTime - eventsMarginLeft, endTime - eventsMarginRight, eventsFilter, customFilter);
                            HashSet<PQEvent> eventsInComponent = new HashSet<PQEvent>();
                            foreach (EventBase currEvent in currEvents)
                            {
                                // As in the per-component branch, events that are not PQEvent are
                                // wrapped, so every event found appears in the merged log.
                                PQEvent tempEvent = currEvent as PQEvent;
                                if (tempEvent != null)
                                    eventsInComponent.Add(tempEvent);
                                else if (currEvent != null)
                                {
                                    PQZDateTime eventStart = currEvent.StartTime;
                                    PQZDateTime eventEnd = currEvent.StartTime;
                                    PQZTimeSpan eventDuration = PQZTimeSpan.Zero;
                                    var eventClass = currEvent.Class;
                                    int eventID = 30;
                                    int setup = 0;
                                    int phase = 0;
                                    float amplitude = 0f;
                                    float duration = 0;
                                    int[] phasesNumber = new int[] { 1 };
                                    uint[] feeders = new uint[] { 1 };
                                    uint[] networks = new uint[] { 1 };
                                    var phaseFor = new FENROBEX.Data.Common.EventPhases();
                                    string recordingComment = "";
                                    long systemIndex1 = 0;
                                    // The original system index is kept in the second index slot
                                    // so the log entry can still be traced back to the event.
                                    long systemIndex2 = currEvent.SystemIndex;
                                    Guid thatIsEmptyGuid = new Guid();

                                    PQEvent pqEvent = new PQEvent(eventStart, eventEnd, eventDuration, eventClass, (byte)eventID,
                                        (byte)setup, phase, amplitude, duration, phasesNumber, feeders, networks, phaseFor, recordingComment,
                                        systemIndex1, systemIndex2, thatIsEmptyGuid, "", "", "", EventStatusEnum.NONE, null);
                                    eventsInComponent.Add(pqEvent);
                                }
                            }
                            allEvents.Add(eventsInComponent);
                        }
                        string outputFile = CreateExcelFile(mergedOutput, compID, compVirtualNames, feederNum, startTime, endTime, GMTOffset,
                        waitForDataTimeInHours, periodicAndEventsOutputRecordsTypeData.PeriodicPart.LowResolutionParameters, periodicAndEventsOutputRecordsTypeData.PeriodicPart.HighResolutionParameters,
                        periodicAndEventsOutputRecordsTypeData.PeriodicPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsTypeData.PeriodicPart.WaveformResolutionParametersType, periodicAndEventsOutputRecordsTypeData.PeriodicPart.EnergyResolutionParameters,
                        periodicAndEventsOutputRecordsTypeData.PeriodicPart.EnergyResolutionParametersType, componentElectricalMaps, 40, formatValues, allEvents);
                        mergedOutputsFiles.Add(outputFile);
                    }
                    catch (Exception exc)
                    {
                        throw new ArgumentException(exc.Message);
                    }
                    //Events part
                    foreach (var allComps in taskComponents)
                    {
                        // Each component's events are exported with the data of all components, as
                        // in the merged events-only branch.
                        List<string> outputs = ExportDataBaseTask.GetOutputs(outputsPerTask, allComps.Key, taskComponents[allComps.Key]);
                        List<EventBase> currEvents = new List<EventBase>(GetEventsFromComponent(allComps.Key.SelectedCompID, startTime, endTime, periodicAndEventsOutputRecordsTypeData.EventsPart.RequestedEventsRecords,
                                                    periodicAndEventsOutputRecordsTypeData.EventsPart.RequestedCustomEvents));
                        double sizePerEvent = 60;
                        if (currEvents.Count > 0)
                            sizePerEvent /= currEvents.Count;
                        for (int j = 0; j < currEvents.Count; j++)
                        {
                            PQZDateTime startTimeDateTime = new PQZDateTime(currEvents[j].StartTime.TicksTelroLor);
                            long eventStartTime = startTimeDateTime.TicksTelroLor;
                            PQZDateTime endTimeDateTime = new PQZDateTime(currEvents[j].EndTime.TicksTelroLor);
                            long eventEndTime = endTimeDateTime.TicksTelroLor;
                            if (eventStartTime >= eventEndTime)
                                eventEndTime = eventStartTime;
                            string eventOutput = BuildEventOutput(allComps.Key.SelectedCompID, taskComponents[allComps.Key], startTime + GMTOffset.TicksTelroLor, currEvents[j].SystemIndex);
                            try
                            {
                                // No events list is passed, so these merged event workbooks get an
                                // empty events log page that is not counted in the progress split.
                                string eventFile = CreateExcelFile(eventOutput, compID, compVirtualNames, feederNum, eventStartTime, eventEndTime, GMTOffset,
                                waitForDataTimeInHours, null, periodicAndEventsOutputRecordsTypeData.EventsPart.HighResolutionParameters,
                                periodicAndEventsOutputRecordsTypeData.EventsPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsTypeData.EventsPart.WaveformResolutionParametersType, null,
                                null, componentElectricalMaps, sizePerEvent, formatValues);
                                mergedOutputsFiles.Add(eventFile);
                                outputs.Add(eventFile);
                                _outputNameToEventID.Add(eventFile, currEvents[j].SystemIndex);
                            }
                            catch (Exception exc)
                            {
                                throw new ArgumentException(exc.Message);
                            }
                        }
                    }
                }
            }
            return outputsPerTask;
        }

        /// <summary>
        /// Runs an export triggered by one event. The range, components and parameters come from
        /// the configuration, filtered to the event's component unless configured otherwise. The
        /// workbooks hold only high-resolution and waveform sheets. A Guid.Empty entry is always
        /// added to the result but filled only in merged mode. Returns null after a stop.
        /// </summary>
        protected override Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            if(_stopTask == true)
                return null;
            long startTime;
            long endTime;
            PQZTimeSpan GMTOffset;
            double waitForDataTimeInHours;
            Dictionary<Guid, SystemElectricalMappingByTime> systemElectricalMap;
            Dictionary<ComponentMeasurementPoint, string> taskComponents;
            
            // EVENT_ID and EVENT_COMPONENT_ID are read with GetConfigurationValue, which has no
            // fallback value.
            long eventID = taskConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID);
            string eventCompID = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID);
            Guid eventCompGuid = Guid.Empty;
            // A component ID that does not parse leaves Guid.Empty, which is then passed on as the
            // component filter.
            Guid.TryParse(eventCompID, out eventCompGuid);

            // This small container holds only the event ID and the component ID. It is written to
            // XML below and published as AdditionalData.
            ConfigurationParameterAndValueContainer tempEventsLogContainer = new ConfigurationParameterAndValueContainer();
            tempEventsLogContainer.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, eventID);
            tempEventsLogContainer.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID,eventCompID);


            bool itIsMonitoringStep = false;
            if (!taskConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, out itIsMonitoringStep))
                itIsMonitoringStep = false;
            bool isEventComponentOnly = true;
            // EVENT_COMPONENT_ONLY defaults to true, so unless it is configured,
            // GetCommonConfigurations is passed the event's component as a filter.
            if (!taskConfiguration.TryGetConfigurationValue<bool>(new CustomConfiguration(CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(), FENROBEXType.BOOL), out isEventComponentOnly))
                isEventComponentOnly = true;
            bool formatValues;
            if (!taskConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_FORMAT_VALUES, out formatValues))
                formatValues = true;
            base.GetCommonConfigurations(taskConfiguration, out startTime, out endTime, out GMTOffset, out waitForDataTimeInHours, out systemElectricalMap, out taskComponents, isEventComponentOnly, eventCompGuid);

            List<Guid> compID = new List<Guid>();
            List<string> compVirtualNames = new List<string>();
            List<uint> feederNum = new List<uint>();
            List<SystemElectricalMappingByTime> componentElectricalMaps = new List<SystemElectricalMappingByTime>();
            string compIDs = string.Empty;
            foreach (KeyValuePair<ComponentMeasurementPoint, string> allComps in taskComponents)
            {
                compID.Add(allComps.Key.SelectedCompID);
                compVirtualNames.Add(taskComponents[allComps.Key]);
                feederNum.Add(allComps.Key.FeederID);
                componentElectricalMaps.Add(systemElectricalMap[allComps.Key.SelectedCompID]);
                compIDs += allComps.Key.SelectedCompID.ToString() + "$";
            }
            // Remove gets an index of -1 and throws when GetCommonConfigurations yields no
            // components.
            compIDs = compIDs.Remove(compIDs.Length - 1, 1);

            Dictionary<Guid, Tuple<string, List<string>>> outputsPerTask = new Dictionary<Guid, Tuple<string, List<string>>>();
            List<string> mergedOutputsFiles = new List<string>();
            // In non-merged mode the Guid.Empty entry keeps an empty list. Run still parses its
            // joined IDs but adds no merged outputs from it.
            outputsPerTask.Add(Guid.Empty, new Tuple<string, List<string>>(compIDs, mergedOutputsFiles));
            if (_stopTask == true)
                return null;
            // The ID of the triggering event and its component are published as AdditionalData in
            // XML form. Run may later overwrite it with the events index.
            string tempFilterXml = PQZxmlWriter.WriteParameterAndValueContainer(tempEventsLogContainer);
            _taskState.AdditionalData = tempFilterXml;
            if (_stopTask == true)
                return null;

            // The parameters are read straight from the configuration, using the same keys that
            // GetEventsParametersFromConfigurations reads.
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters = TaskXMLUtility.ReadTaskResolutionParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskHighResForEvents));
            HashSet<MeasurementParameterBase> waveformResParameters = TaskXMLUtility.ReadTaskParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskWaveForEvents));
            ResolutionTypeData waveformResParametersType = (ResolutionTypeData)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskWaveEventsResType);
            
            if (_stopTask == true)
                return null;
            
            // Non-merged mode writes one workbook per component for the range of the triggering
            // event.
            if (!itIsMonitoringStep)
            {
                foreach (KeyValuePair<ComponentMeasurementPoint, string> allComps in taskComponents)
                {
                    List<string> outputs = ExportDataBaseTask.GetOutputs(outputsPerTask, allComps.Key, taskComponents[allComps.Key]);
                    // This break leaves the loop, and the method then returns the outputs gathered
                    // so far. The later checks in the loop return null instead.
                    if (_stopTask == true)
                        break;
                    PQZDateTime startTimeDateTime = new PQZDateTime(startTime);
                    long eventStartTime = startTimeDateTime.TicksTelroLor;
                    PQZDateTime endTimeDateTime = new PQZDateTime(endTime);
                    long eventEndTime = endTimeDateTime.TicksTelroLor;
                    // An empty or reversed range is widened to 50,000,000 ticks past the start, so
                    // an event triggered at one instant still has data around it.
                    if (eventStartTime >= eventEndTime)
                        eventEndTime = eventStartTime + MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
                    List<HashSet<PQEvent>> eventToLog = new List<HashSet<PQEvent>>();
                    string eventFilterXML;
                    // Without the selected-events key, eventToLog stays an empty list rather than
                    // null. The file therefore still gets an events log page, which is counted in
                    // the progress split.
                    if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS_TO_EVENT_LOG, out eventFilterXML))
                    {
                        // The cast throws when the XML does not parse to an FENROBEXEventTrigger.
                        FENROBEXEventTrigger eventsFilter = (FENROBEXEventTrigger)FENROBEXTriggerUtility.ParseXMLString(eventFilterXML);
                        // Events for the log are looked up over the event range itself, with no
                        // margins added.
                        HashSet<EventBase> filterEvents = GetEventsFromComponent(allComps.Key.SelectedCompID, eventStartTime, eventEndTime,
                            eventsFilter.SelectedEvents, eventsFilter.SelectedCustomEvents);
                        HashSet<PQEvent> currEvents = new HashSet<PQEvent>();
                        foreach (EventBase currEvent in filterEvents)
                        {
                            PQEvent tempEvent = currEvent as PQEvent;
                            if (tempEvent != null)
                                currEvents.Add(tempEvent);
                        }
                        eventToLog.Add(currEvents);
                    }
                    // The file is named after the ID of the triggering event, not after the events
                    // found on the component.
                    string eventOutput = BuildEventOutput(allComps.Key.SelectedCompID, taskComponents[allComps.Key], startTime + GMTOffset.TicksTelroLor, eventID);
                    if (_stopTask == true)
                        return null;
                    // Example: with 2 components each event workbook reports 50.
                    double sizePerSection = 100.0 / taskComponents.Count;
                    // The waveform resolution type is passed as a nullable value. CreateExcelFile
                    // clears it when there are no waveform parameters.
                    string eventFile = CreateExcelFile(eventOutput, new List<Guid> { allComps.Key.SelectedCompID }, new List<string> { taskComponents[allComps.Key] }, new List<uint> { allComps.Key.FeederID }, eventStartTime, eventEndTime, GMTOffset,
                                       waitForDataTimeInHours, null, highResParameters,
                                       waveformResParameters, waveformResParametersType, null,
                                       null, new List<SystemElectricalMappingByTime> { systemElectricalMap[allComps.Key.SelectedCompID] }, sizePerSection, formatValues, eventToLog);
                    // An empty file name means CreateExcelFile stopped early. The per-component
                    // event path treats that as a failure to create files.
                    if (string.IsNullOrEmpty(eventFile))
                        throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files") + ".");
                    // A stop after the file was written returns null, so the finished file is not
                    // added to the outputs.
                    if (_stopTask == true)
                        return null;
                    outputs.Add(eventFile);
                }
            }
            else
            {
                // Merged mode writes one workbook for the triggering event, holding the data of
                // every component.
                PQZDateTime startTimeDateTime = new PQZDateTime(startTime);
                long eventStartTime = startTimeDateTime.TicksTelroLor;
                PQZDateTime endTimeDateTime = new PQZDateTime(endTime);
                long eventEndTime = endTimeDateTime.TicksTelroLor;
                if (eventStartTime >= eventEndTime)
                    eventEndTime = eventStartTime + MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
                List<HashSet<PQEvent>> eventToLog = new List<HashSet<PQEvent>>();
                string eventFilterXML;
                if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS_TO_EVENT_LOG, out eventFilterXML))
                {
                    FENROBEXEventTrigger eventsFilter = (FENROBEXEventTrigger)FENROBEXTriggerUtility.ParseXMLString(eventFilterXML);
                    // One set per component in compID order, matching the per-component lists that
                    // CreateExcelFile expects.
                    foreach (KeyValuePair<ComponentMeasurementPoint, string> allComps in taskComponents)
                    {
                        HashSet<EventBase> filterEvents = GetEventsFromComponent(allComps.Key.SelectedCompID, eventStartTime, eventEndTime,
                            eventsFilter.SelectedEvents, eventsFilter.SelectedCustomEvents);
                        HashSet<PQEvent> currEvents = new HashSet<PQEvent>();
                        foreach (EventBase currEvent in filterEvents)
                        {
                            PQEvent tempEvent = currEvent as PQEvent;
                            if (tempEvent != null)
                                currEvents.Add(tempEvent);
                        }
                        eventToLog.Add(currEvents);
                    }
                }
                // The merged event file is named after the event's component. new Guid throws here
                // if EVENT_COMPONENT_ID does not parse, while the TryParse above would have left
                // Guid.Empty.
                string eventOutput = BuildEventOutput(new Guid(eventCompID), "", startTime + GMTOffset.TicksTelroLor, eventID);
                if (_stopTask == true)
                    return null;
                double sizePerSection = 100.0;
                string eventFile = CreateExcelFile(eventOutput, compID, compVirtualNames, feederNum, eventStartTime, eventEndTime, GMTOffset,
                                   waitForDataTimeInHours, null, highResParameters,
                                   waveformResParameters, waveformResParametersType, null,
                                   null, componentElectricalMaps, sizePerSection, formatValues, eventToLog);
                // A stop inside CreateExcelFile gives null here, and the check below then returns
                // null for the whole run.
                mergedOutputsFiles.Add(eventFile);
                if (_stopTask == true)
                    return null;
            }
            return outputsPerTask;
        }

        /// <summary>
        /// Reads the events-to-records XML into its own container and takes the selected events,
        /// the custom events and the pre and post margins from it.
        /// </summary>
        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsToRecordsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            ConfigurationParameterAndValueContainer tempFilterContainer;
            // The filter and margins are read from a nested XML container. The required keys are
            // read with GetConfigurationValue, which has no fallback.
            tempFilterContainer = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventToRecordsParameters), null);
            EventXMLUtility.ReadEventsAndCustomEVents(tempFilterContainer.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS), out eventsToRecordsList, out customEvents);
            preMargin = tempFilterContainer.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent);
            postMargin = tempFilterContainer.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent);
        }

        /// <summary>
        /// Reads the high-resolution groups, the waveform parameter set and the waveform resolution
        /// type for event workbooks. The byte is cast straight to ResolutionTypeData.
        /// </summary>
        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
            string resolutionXml = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskHighResForEvents);
            highResParameters = TaskXMLUtility.ReadTaskResolutionParameters(resolutionXml);
            string paramXml = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskWaveForEvents);
            waveformResParameters = TaskXMLUtility.ReadTaskParameters(paramXml);
            byte waveType = taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskWaveEventsResType);
            waveformResParametersType = (ResolutionTypeData)waveType;
        }

        /// <summary>
        /// Builds the full path of a periodic workbook in _outputDirectory as it stands at call
        /// time. Example: if the cleaned name already exists there, GetNextFileFullName is applied
        /// again and again until it gives a free name.
        /// </summary>
        private string BuildPeriodicOutput(Guid compID, string compVN, long dataStartTimeTicks)
        {
            string formatedFilename = BuildFileName(compID, _taskName, compVN, dataStartTimeTicks, EXTENSION);
            // Characters in _specialCharNotAllowed become underscores and apostrophes are removed,
            // so component and task names can be used in file names.
            foreach (char currSpecialChar in _specialCharNotAllowed)
                formatedFilename = formatedFilename.Replace(currSpecialChar, '_');
            formatedFilename = formatedFilename.Replace("'", string.Empty);
            string updatedOutputName = Path.Combine(_outputDirectory, formatedFilename);
            // The name is advanced through GetNextFileFullName until no file with it exists, so an
            // earlier export is never overwritten. The name is taken at build time, before the
            // file is written.
            while (File.Exists(updatedOutputName))
                updatedOutputName = GetNextFileFullName(updatedOutputName);
            return updatedOutputName;
        }

        /// <summary>
        /// Works like BuildPeriodicOutput, but eventID is part of the name, so the event files of
        /// one component and start time differ by event.
        /// </summary>
        private string BuildEventOutput(Guid compID, string compVN, long dataStartTimeTicks, long eventID)
        {
            string formatedFilename = BuildFileName(compID, _taskName, compVN, dataStartTimeTicks, EXTENSION, eventID);
            foreach (char currSpecialChar in _specialCharNotAllowed)
                formatedFilename = formatedFilename.Replace(currSpecialChar, '_');
            formatedFilename = formatedFilename.Replace("'", string.Empty);
            string updatedOutputName = Path.Combine(_outputDirectory, formatedFilename);
            while (File.Exists(updatedOutputName))
                updatedOutputName = GetNextFileFullName(updatedOutputName);
            return updatedOutputName;
        }
        #endregion

        #region Members
        /// <summary>
        /// Stop task.
        /// </summary>
        /// <returns></returns>
        public AddOn.Views.Tasks.IOperationStatus Stop()
        {
            // Stop only sets a flag and asks the engine to stop. The running export notices the
            // flag at its next check point and ends as Cancelled or with partial output.
            _stopTask = true; 
            if (_excelEngine != null)
                _excelEngine.StopTask();
            // Success here only means that the stop request was recorded. The running export
            // reports its own final state through TaskStateChanged.
            return new OperationStatus(string.Empty, AddOn.Views.Tasks.OperationCode.Successfull);
        }
        /// <summary>
        /// Suspend task.
        /// </summary>
        /// <returns></returns>
        public AddOn.Views.Tasks.IOperationStatus Suspend()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Resume task.
        /// </summary>
        /// <returns></returns>
        public AddOn.Views.Tasks.IOperationStatus Resume()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Validate run .
        /// </summary>
        /// <param name="xmlConfiguration">XML configuration to run.</param>
        /// <returns></returns>
        public AddOn.Views.Tasks.IOperationStatus Validate(string xmlConfiguration)
        {
            // Validation checks only that the common configuration keys are present. It reports
            // the missing ones as a single error.
            ConfigurationParameterAndValueContainer parameters = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration, null);
            string missingParameters = base.ValidateCommonConfigurations(parameters);
            if (!string.IsNullOrEmpty(missingParameters))
                return new OperationStatus(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Missing", "Missing") + ": " + missingParameters, AddOn.Views.Tasks.OperationCode.Failed);
            return new OperationStatus(string.Empty, AddOn.Views.Tasks.OperationCode.Successfull);
        }
        /// <summary>
        /// Send string message to task.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns></returns>
        public AddOn.Views.Tasks.IOperationStatus Notify(string request)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Send byte[] to task.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AddOn.Views.Tasks.IOperationStatus Notify(byte[] request)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Get task output.
        /// </summary>
        /// <returns>Output files.</returns>
        public IEnumerable<AddOn.Views.Tasks.IOutput> GetOutput()
        {
            // The list is filled by Run. It is empty before a run completes and keeps growing if
            // the same instance runs again.
            return _outputs;
        }
        /// <summary>
        /// Get processed components.
        /// </summary>
        /// <returns>Components ID.</returns>
        public IEnumerable<Guid> GetProcessedComponents()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Request from client.
        /// </summary>
        /// <param name="request">Request string.</param>
        /// <returns></returns>
        public string Request(string request)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Request from client.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns></returns>
        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Task state change event handler.
        /// </summary>
        public event EventHandler<AddOn.Views.Tasks.Events.TaskStateChangendArgs> TaskStateChanged;

        /// <summary>
        /// IDIsposabe.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
   
    }
}
