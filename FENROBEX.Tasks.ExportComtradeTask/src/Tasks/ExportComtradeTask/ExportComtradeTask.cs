/*
 * Exports recorded measurement data from one or more components as COMTRADE .cfg/.dat file pairs.
 * Run parses the XML configuration, may skip an event-triggered run whose event phase does not
 * match, and then calls RunExportTask. Its result is a map from component id to a list of file
 * paths. The run-mode overrides here pick time windows and parameters and call CreateComtradeFile
 * for each file pair. That method names the pair, waits for data, fetches configuration, raw and
 * averaged records in one server request, and passes them to the COMTRADE engine. _taskState is
 * shared by every step and reported through TaskStateChanged. _outputNameToEventID is reset at the
 * start of Run, filled during the export, and read afterwards to group files by event.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Reflection;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.PQZxml;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.ComtradeEngine;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.CommonTask;
using FENROBEX.Tasks.ExportComtradeTask.Data;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Tasks.ExportComtradeTask
{
    /// <summary>
    /// A single ComtradeTaskState object is changed in place and reported through one reused
    /// event-args object. Public calls beyond Run, RunAsync, Stop, Validate and GetOutput throw
    /// NotSupportedException.
    /// </summary>
    public class ExportComtradeTask : ExportDataBaseTask, ITask
    {
        #region Constants
        private const string TASK_TYPE = "Comtrade";
        private const string TASK_GROUP = "Export";
        /// <summary>
        /// Used only as the availability threshold passed to WaitForData in WriteComtradeFile.
        /// </summary>
        private const float MIN_PERS_AVAILABLE_DATA = 90;
        private const int FRQUENCY_CHANNEL_NUM = 192;
        private const double DEFAULT_FREQUENCY_VALUE = 50;
        /// <summary>
        /// Used only by event-triggered runs, and only when the configuration has no custom
        /// TaskSampleRate entry.
        /// </summary>
        private const int DEFAULT_SAMPLE_RATE = 1000;
        private const string LOW_PARAMS_TITLE = "Low parameters";
        private const string HIGH_PARAMS_TITLE = "High parameters";
        private const string WAVEFORM_PARAMS_TITLE = "Waveform parameters";
        private const string TEMP_FOLDER = "Temp";
        private const long MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN = 50000000;
        private const string COMP = "COMP";
        private const string EVENT = "EV";
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportComtradeMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportComtradeMessages.Messages.ExportComtrade.xml";
        #endregion

        #region Fields
        /// <summary>
        /// One entry per written file, not per pair. Run appends to this list, GetOutput hands it
        /// out, and nothing here clears it, so a second Run on the same instance adds to the
        /// earlier entries.
        /// </summary>
        List<ComtradeOutput> _outputs;
        /// <summary>
        /// The same state object lives for the whole task. StateCode, Description, Progress,
        /// AdditionalData and the notification texts are all overwritten on it as the run goes on.
        /// </summary>
        ComtradeTaskState _taskState;
        /// <summary>
        /// Built once around _taskState and passed with every TaskStateChanged call, so handlers
        /// read the state's current values rather than a snapshot taken when the event was raised.
        /// </summary>
        TaskStateChangendArgs _taskStateChangeEventArgs;
        /// <summary>
        /// Created once in the constructor. Stop forwards to its StopTask, and Run detaches
        /// HanldeEngineProgressChange from its ProgressChange event when it finishes.
        /// </summary>
        FENROBEXComtradeEngine _comtradeEngine;
        #endregion;

        #region Protected properties
        /// <summary>
        /// Name of the satellite assembly that holds this task's message resources, handed to the
        /// base class.
        /// </summary>
        protected override string LocalAssemblyName
        {
            get { return LOCAL_ASSEMBLY_NAME; }
        }

        /// <summary>
        /// Path of the default-language XML resource inside the assembly named by
        /// LocalAssemblyName.
        /// </summary>
        protected override string LocalDefaultLanguageResourcePathInAssembly
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// Stores the four server transport delegates in base-class fields. In this class only
        /// _binaryRequest is invoked, through RequestBinaryFromServer. The engine, the state and
        /// its event args are created here so that Stop and the progress handler can be used before
        /// Run starts.
        /// </summary>
        public ExportComtradeTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest
            , Func<string, string> xmlRequest, Guid taskID, string taskName) : base()
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _taskId = taskID;
            _taskName = taskName;
            _comtradeEngine = new FENROBEXComtradeEngine();
            // The state and its args must be created in this order, because the args object keeps
            // a reference to this exact state instance.
            _taskState = new ComtradeTaskState(taskID, taskName);
            _taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);
            _outputs = new List<ComtradeOutput>();
        }
        #endregion

        #region Abstract methods implementation
        /// <summary>
        /// The Comtrade task reads its parameters from EventsParamsList and the waveform-resolution
        /// entries instead, through the other overrides below.
        /// </summary>
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every server call made through the base-class path is routed to the synchronous binary
        /// transport.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return RequestBinaryFromServer(request);
        }

        /// <summary>
        /// The out values are set to empty lists and zero margins first, so a false return still
        /// leaves callers with non-null lists. The filter is a nested XML container stored as a
        /// string value inside the task configuration, and it is parsed before the base-class
        /// helper reads it.
        /// </summary>
        protected override bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsList, out List<Tuple<EventClass, uint>> customEvents,
           out long preMargin, out long postMargin)
        {
            eventsList = new List<EventClass>();
            customEvents = new List<Tuple<EventClass, uint>>();
            preMargin = 0;
            postMargin = 0;
            string eventFilterXml;
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventLogParameters, out eventFilterXml))
            {
                var eventsFilterContainer = PQZxmlReader.ReadConfigurationAndValueContainer(eventFilterXml);

                return GetEventsLogFromContainer(eventsFilterContainer, out eventsList, out customEvents, out preMargin, out postMargin);
            }
            return false;
        }

        /// <summary>
        /// Sets FinishedWithErrors and a translated prefix followed by the message, then raises the
        /// state event. Progress is left at whatever value it had reached.
        /// </summary>
        protected override void HandleException(string exceptionMessage)
        {
            _taskState.StateCode = TaskStateCode.FinishedWithErrors;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToRunTask", "Fail to run task : ") + exceptionMessage;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        protected override void HanldeEngineProgressChange(double engineProgress)
        {
            // Engine progress is added to the running total and capped at 100, so callers pass
            // increments, not absolute values.
            _taskState.Progress += engineProgress;
            if (_taskState.Progress > 100)
            {
                _taskState.Progress = 100;
            }
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        protected override string GetAssemblyDirectoryName()
        {
            // CodeBase is a file URI, so it is converted through Uri to a local path before the
            // directory part is taken.
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportComtradeTask)).CodeBase).LocalPath);
        }

        /// <summary>
        /// Builds the plain-text summary: a title, an optional component list, then lines for name,
        /// group, type, add-on version, trigger and result, and a closing no-reply line. Each label
        /// falls back to its English default when no translation exists.
        /// </summary>
        protected override string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName, string addonVersion,
            string taskTriggerType, string taskStatus)
        {
            StringBuilder outruptMessage = new StringBuilder();
            outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
            outruptMessage.AppendLine("");
            if (componentsNames != null && componentsNames.Count > 0)
            {
                outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name"));
                for (int i = 0; i < componentsNames.Count; i++)
                {
                    // Numbering starts at zero, so two components are listed as "0) A" and "1) B".
                    outruptMessage.AppendLine(i.ToString() + ") " + componentsNames[i]);
                }
                outruptMessage.AppendLine("");
            }
            outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name: ") + taskName);
            // The group and type values are translated too, and TASK_GROUP and TASK_TYPE serve as
            // the fallback text.
            outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group: ") + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
            outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task type: ") + TranslationManager.Instance.TranslateOrSetDefault("ExportComtradeTask_ExportComtradeTask_Comtrade", TASK_TYPE));
            outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddonVersion", "Add-On version: ") + addonVersion);
            outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type: ") + taskTriggerType);
            outruptMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result: ") + taskStatus);
            outruptMessage.AppendLine("");
            outruptMessage.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this e-mail!") + " -");
            return outruptMessage.ToString();
        }

        /// <summary>
        /// Serialises the request with PQZBinaryWriter, sends it synchronously through the
        /// _binaryRequest delegate and parses the reply. The as-cast gives null when the reply is
        /// not a FENROBEXResponse. The catch only rethrows, so errors reach the caller with their
        /// stack intact.
        /// </summary>
        protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {

            try
            {
                byte[] findSensorsRequest = PQZBinaryWriter.WriteMessage(request);
                return PQZBinaryReader.ReadMessage(_binaryRequest(findSensorsRequest)) as FENROBEXResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Event-triggered export. It keeps the event id and output object id in AdditionalData,
        /// reads the common window and templates, and then writes one file pair per template key
        /// with the EventsParamsList parameters. Files made here are not added to
        /// _outputNameToEventID, so Run builds no event index from this path.
        /// </summary>
        protected override Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {

            #region Configurations parameters
            long startTicks;
            long endTicks;
            PQZTimeSpan PQZOffset;
            double waitForDatainHours;
            Dictionary<Guid, SystemElectricalMappingByTime> componentMappings;
            Dictionary<ComponentMeasurementPoint, string> templetes;
            // EVENT_ID and EVENT_COMPONENT_ID are read with the non-Try getter, unlike in Run, so
            // the event-based validation is expected to have required them.
            long eventID = taskConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID);
            string outputObjectId = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID);
            ConfigurationParameterAndValueContainer taskPrivateConfigurationContainer = new ConfigurationParameterAndValueContainer();
            taskPrivateConfigurationContainer.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, eventID);
            taskPrivateConfigurationContainer.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID, outputObjectId);
            Guid selectedMeasurePointType = Guid.Empty;
            // If OutputObjectId is not a Guid, TryParse leaves Guid.Empty, and that is what
            // GetCommonConfigurations then receives.
            Guid.TryParse(outputObjectId, out selectedMeasurePointType);
            string xmlSerializedConfiguration = PQZxmlWriter.WriteParameterAndValueContainer(taskPrivateConfigurationContainer);
            // Only the event id and output object id are kept in AdditionalData at this point. Run
            // may later replace it with the events-to-outputs index.
            _taskState.AdditionalData = xmlSerializedConfiguration;
            bool useTimeOffset = true;
            // The boolean read from this custom entry becomes useTimeOffset for
            // GetCommonConfigurations. A failed TryGet leaves the out value false, so the
            // assignment below restores the default of true.
            if (!taskConfiguration.TryGetConfigurationValue<bool>(new CustomConfiguration(CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(), FENROBEXType.BOOL), out useTimeOffset))
            {
                useTimeOffset = true;
            }
            // Unlike RunSingleInstanceTask, this call also passes the parsed output object id,
            // which may be Guid.Empty.
            GetCommonConfigurations(taskConfiguration, out startTicks, out endTicks, out PQZOffset, out waitForDatainHours, out componentMappings, out templetes, useTimeOffset, selectedMeasurePointType);
            #endregion
            // Despite the variable name, this is the custom TaskSampleRate entry read as INT4.
            CustomConfiguration timeLengthConfig = new CustomConfiguration(CustomConfigurationEnum.TaskSampleRate.ToString(), FENROBEXType.INT4);
            int sampleRate;
            if (!taskConfiguration.TryGetConfigurationValue<int>(timeLengthConfig, out sampleRate))
            {
                sampleRate = DEFAULT_SAMPLE_RATE;
            }

            // No templates, a component without a mapping, or no waveform parameters all give an
            // empty result. Run treats an empty result as a failure to create files.
            if (templetes == null || templetes.Keys.Count == 0)
            {
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            }
            if (!ValidateMappingPerEachComp(templetes, componentMappings))
            {
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            }

            // Event-triggered runs take their sample rate from the custom SampleRate entry,
            // falling back to DEFAULT_SAMPLE_RATE, not from SampleRateEvents.
            HashSet<MeasurementParameterBase> Parameters = TaskXMLUtility.ReadTaskParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EventsParamsList));

            if (Parameters == null || Parameters.Count == 0)
            {
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            }

            Dictionary<Guid, Tuple<string, List<string>>> outputs = new Dictionary<Guid, Tuple<string, List<string>>>();

            // outputs is never written directly here. Its per-component lists are obtained through
            // GetOutputs, and adding file names to compOutputs is how they reach the returned
            // dictionary.
            foreach (var templeteKeyValue in templetes)
            {
                List<string> compOutputs = GetOutputs(outputs, templeteKeyValue.Key, templeteKeyValue.Value);

                #region Waveform
                if (Parameters != null && Parameters.Count > 0)
                {
                    // The componentMappings indexer would throw KeyNotFoundException for a
                    // component without a mapping. The ValidateMappingPerEachComp check above
                    // returns early for that case.
                    var comtradeFilesNames = CreateComtradeFile(templeteKeyValue.Key.SelectedCompID, templeteKeyValue.Key.FeederID, templetes[templeteKeyValue.Key],
                        sampleRate, startTicks, endTicks, PQZOffset, waitForDatainHours, RecordsTriggerType.Event, Parameters, componentMappings[templeteKeyValue.Key.SelectedCompID], eventID);
                    compOutputs.AddRange(comtradeFilesNames);
                }
                #endregion

            }

            return outputs;

        }

        /// <summary>
        /// Scheduled runs share the single-run path, so both compute the window without the PQZ
        /// offset and both read the record type from GetOutputRecordsData.
        /// </summary>
        protected override Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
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

        /// <summary>
        /// Only the two waveform slots are filled: the parameter set from the period-based waveform
        /// list and the selected resolution byte cast to ResolutionTypeData. The other four
        /// constructor arguments are null.
        /// </summary>
        protected override PeriodOnlyOutputRecordsTypeData CreatePeriodOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            HashSet<MeasurementParameterBase> waveformResolutionParameters = TaskXMLUtility.ReadTaskParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS));
            ResolutionTypeData waveformType = (ResolutionTypeData)(taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED));

            return new PeriodOnlyOutputRecordsTypeData(null, null, waveformResolutionParameters, null, waveformType, null);
        }

        /// <summary>
        /// Events and margins come from the nested XMLTaskEventToRecordsParameters container, and
        /// the waveform set from EventsParamsList. highResParameters always comes back null from
        /// GetEventsParametersFromConfigurations and is not passed on.
        /// </summary>
        protected override EventsOnlyOutputRecordsTypeData CreateEventsOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            List<EventClass> eventsToRecordsList;
            List<Tuple<EventClass, uint>> customEvents;
            long preMargin, postMargin;
            GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordsList, out customEvents, out preMargin, out postMargin);

            HashSet<MeasurementParameterBase> waveformResolutionParameters; ResolutionTypeData? waveformResolutionParametersType; Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters;
            GetEventsParametersFromConfigurations(taskConfiguration, out highResParameters, out waveformResolutionParameters, out waveformResolutionParametersType);

            return new EventsOnlyOutputRecordsTypeData(eventsToRecordsList, customEvents, preMargin, postMargin, null,
                                                        waveformResolutionParameters, waveformResolutionParametersType);
        }

        /// <summary>
        /// The periodic half reuses CreatePeriodOnlyOutputRecordsTypeData, so a combined
        /// configuration needs both the period-based waveform entries and all of the event entries.
        /// A missing one fails inside the non-Try getters.
        /// </summary>
        protected override PeriodicAndEventsOutputRecordsTypeData CreatePeriodicAndEventsOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            PeriodOnlyOutputRecordsTypeData periodicDataType = CreatePeriodOnlyOutputRecordsTypeData(taskConfiguration);

            List<EventClass> eventsToRecordsList;
            List<Tuple<EventClass, uint>> customEvents;
            long preMargin, postMargin;
            GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordsList, out customEvents, out preMargin, out postMargin);

            HashSet<MeasurementParameterBase> waveformResolutionParameters; ResolutionTypeData? waveformResolutionParametersType; Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters;
            GetEventsParametersFromConfigurations(taskConfiguration, out highResParameters, out waveformResolutionParameters, out waveformResolutionParametersType);

            return new PeriodicAndEventsOutputRecordsTypeData(null, null, periodicDataType.WaveformResolutionParameters,
                periodicDataType.WaveformResolutionParametersType, null, null, eventsToRecordsList, customEvents,
                preMargin, postMargin, null, waveformResolutionParameters, waveformResolutionParametersType);
        }
        #endregion

        #region Public

        /// <summary>
        /// The returned Task is discarded. Exceptions thrown before Run's try block, such as a
        /// parse failure or a missing trigger type, end the background task without raising any
        /// state event.
        /// </summary>
        public void RunAsync(string xmlConfiguration)
        {
            // LongRunning keeps the possibly hours-long wait for data off the shared thread pool.
            Task.Factory.StartNew(() => Run(xmlConfiguration), TaskCreationOptions.LongRunning);
        }

        public void Run(string xmlConfiguration)
        {
            Dictionary<Guid, Tuple<string, List<string>>> outputs = null;
            // Parsing, choosing the output directory and the events-only check all run before the
            // try block, so their exceptions bypass HandleException.
            ConfigurationParameterAndValueContainer taskCommonConfigurationContainer = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
            string outputDirectory = SetOutputDirectory(taskCommonConfigurationContainer);
            // The map is recreated for every run. RunSingleInstanceTask adds to it with Add, which
            // would throw on a name left over from an earlier run.
            _outputNameToEventID = new Dictionary<string, long>();
            bool eventsOnlyRunning = IsEventsOnlyRunning(taskCommonConfigurationContainer);

            Guid selectedMeasurePointType;
            EventBase eventBase = null;
            long eventID;
            byte taskTriggerTypeByte;
            try
            {
                // Stop is checked before reading any data, after the export, and after the
                // notifications are built. Each check ends through HandleCancelled with state
                // Stopped.
                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }
                selectedMeasurePointType = Guid.Empty;
                eventID = -1;
                // A failed TryGet may overwrite eventID, so the else branch sets the -1 sentinel
                // again. The component id is only parsed when an event id exists. An unparseable
                // id leaves Guid.Empty, which disables event resolution below.
                if (taskCommonConfigurationContainer.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID, out eventID))
                {
                    string eventIDString;
                    if (taskCommonConfigurationContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out eventIDString))
                    {
                        Guid.TryParse(eventIDString, out selectedMeasurePointType);
                    }
                }
                else
                {
                    eventID = -1;
                }
                // Immediate is only the fallback for a missing trigger byte. IsEventsOnlyRunning
                // has already read the same key with the non-Try getter.
                TaskTriggerType taskTriggerType = TaskTriggerType.Immediate;

                if (taskCommonConfigurationContainer.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out taskTriggerTypeByte))
                {
                    taskTriggerType = (TaskTriggerType)taskTriggerTypeByte;
                }

                // An event trigger is resolved only when an event id and a parseable output object
                // id are both present. Otherwise the run goes on as a normal export.
                if (taskTriggerType == TaskTriggerType.EventBase && eventID != -1 && selectedMeasurePointType != Guid.Empty)
                {

                    // A null event skips the phase check entirely, so the export still runs for an
                    // unknown event id.
                    eventBase = GetEventFromEventID(selectedMeasurePointType, eventID);

                    if (eventBase != null)
                    {
                        StartEventTriggerType startEventTriggerType = StartEventTriggerType.Start;
                        byte startEventTriggerTypeByte;
                        if (taskCommonConfigurationContainer.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out startEventTriggerTypeByte))
                        {
                            startEventTriggerType = (StartEventTriggerType)startEventTriggerTypeByte;
                        }

                        // The run ends as Skipped with no files when the event's phase does not
                        // match the configured StartEventTriggerType.
                        if ((startEventTriggerType == StartEventTriggerType.End && EventsDataUtility.IsStartEvent(eventBase)) ||
                            (startEventTriggerType == StartEventTriggerType.Start && (!EventsDataUtility.IsStartEvent(eventBase))))
                        {
                            string stateDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                            // Progress is forced to 100 so observers see a finished task even
                            // though no file was written.
                            _taskState.Progress = 100;
                            HandleEngineStateChange(TaskStateCode.SkipTaskResult, stateDescription);
                            return;
                        }
                    }
                }

                // Each value pairs a component name with the list of file paths made for it. Those
                // lists are rewritten in place below when files move to the default folder.
                outputs = RunExportTask(taskCommonConfigurationContainer);
                // An empty result counts as an error, so the task state becomes Failed instead of
                // Succeeded with nothing to show.
                if (outputs == null || outputs.Count == 0)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));
                }
                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }

                // Stays true unless saving the outputs failed. A false value keeps the
                // FinishedSuccessfullyFailToWriteOutput state from being overwritten with
                // FinishedSuccessfully further down.
                bool finalizeTask = true;
                try
                {
                    // When Outputs is configured the files are uploaded, otherwise they are moved
                    // to the custom path. A failure in either marks the task Abandon but still
                    // builds the notifications.
                    if (taskCommonConfigurationContainer.Contains(StandardConfigurationEnum.STD_TASK_FTP_PATH))
                        HandleFTPOutputRequests(taskCommonConfigurationContainer, outputs);
                    else
                        HandleMoveFilesToCustomPath(taskCommonConfigurationContainer, outputs);
                }
                catch (Exception)
                {
                    // Description and StateCode are set without raising an event. Observers see
                    // them in the final TaskStateChanged at the end of Run.
                    _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyFailToSaveOutputs", "Task finished successfully fail to save the outputs");
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfullyFailToWriteOutput;
                    finalizeTask = false;
                }

                // Collects one EventToOutputs per component and event pair across all components.
                // It feeds the index written to AdditionalData.
                List<EventToOutputs> allComps = new List<EventToOutputs>();

                foreach (var compAndOutputs in outputs)
                {
                    // Keyed by event system index, so the .cfg and .dat of one event land in the
                    // same entry. For a component with events 7 and 9, each exported once, this
                    // gives two entries with two paths each.
                    Dictionary<long, EventToOutputs> compEventsDictionary = new Dictionary<long, EventToOutputs>();

                    for (int i = 0; i < compAndOutputs.Value.Item2.Count; i++)
                    {
                        EventToOutputs ev = null;
                        long eventIdFromDictionary;
                        // Periodic files have no event id, so they go to _outputs but are never
                        // added to an EventToOutputs entry.
                        if (_outputNameToEventID.TryGetValue(compAndOutputs.Value.Item2[i], out eventIdFromDictionary))
                        {
                            if (!compEventsDictionary.TryGetValue(eventIdFromDictionary, out ev))
                            {
                                ev = new EventToOutputs(compAndOutputs.Key, eventIdFromDictionary, new List<string>());
                                compEventsDictionary.Add(eventIdFromDictionary, ev);
                            }
                        }

                        string customPath;
                        // With no CustomPath set, each file is moved to the default folder and the
                        // list entry is replaced with the new path. This happens before
                        // ComtradeOutput and the event index record the name.
                        if (!taskCommonConfigurationContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out customPath))
                        {
                            // This loop runs after the FTP or custom-path handling above, so that
                            // handling saw the original paths. Writing the returned path back into
                            // the list changes the outputs dictionary itself.
                            compAndOutputs.Value.Item2[i] = MoveOutputFilesToDefaultFolder(outputDirectory, compAndOutputs.Value.Item2[i]);
                        }
                        // Each file gets its own output object tagged with the component id, so a
                        // pair gives two entries in _outputs.
                        ComtradeOutput outputObject = new ComtradeOutput(compAndOutputs.Key);
                        outputObject.OutputFullName = compAndOutputs.Value.Item2[i];
                        _outputs.Add(outputObject);

                        if (ev != null)
                        {
                            ev.OutputPath.Add(compAndOutputs.Value.Item2[i]);
                        }
                    }
                    if (compEventsDictionary.Count > 0)
                    {
                        allComps.AddRange(compEventsDictionary.Values.ToList());
                    }
                }

                if (allComps.Count > 0)
                {
                    // When no file belongs to an event, AdditionalData keeps whatever the export
                    // path stored earlier, which for event-based runs is the event id XML.
                    _taskState.AdditionalData = WriteEventsIndexToOutpus(allComps);
                }

                string notificationMessage = "";
                string smsMessage = "";
                var reference = Assembly.GetAssembly(typeof(ExportComtradeTask));
                var version = reference.GetName().Version.ToString();
                // Only the names are passed on, in the dictionary's enumeration order.
                var systemCompsMap = GetTaskComponents(taskCommonConfigurationContainer);
                List<string> devicesNames = new List<string>();
                foreach (var key in systemCompsMap.Keys)
                {
                    devicesNames.Add(systemCompsMap[key]);
                }

                // The non-Try getter is safe at this point, because IsEventsOnlyRunning already
                // read the same key before the try block.
                var configTriggerType = (TaskTriggerType)taskCommonConfigurationContainer.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
                if (finalizeTask)
                {
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfully;
                    // This test cannot pass, because an empty result already threw above.
                    if (eventsOnlyRunning && outputs.Count == 0)
                    {
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyWithoutOutputs", "Task finished successfully without outputs");
                    }
                    else
                    {
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                    }

                }

                EventBase notificationEventBase = null;
                 string eventSourceName = string.Empty;
                PQZTimeSpan? notificationOffset = null;
                long sysIndex;
                string eventOutputObjId;
                // This lookup depends only on the two keys being present, not on the trigger type.
                // Any run whose configuration carries an event id therefore gets the event details
                // in its notifications.
                if (taskCommonConfigurationContainer.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID, out sysIndex) &&
                    taskCommonConfigurationContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out eventOutputObjId))
                {
                    // new Guid throws on an id that is not a Guid, unlike TryParse earlier in the
                    // method. The exception is caught below and marks the whole task Failed.
                    Guid outputObjectType = new Guid(eventOutputObjId);
                    HashSet<EventBase> events;

                    GetEventBySystemIndex(outputObjectType, sysIndex, out events, out eventSourceName);
                    if (events != null && events.Count > 0)
                    {
                        // A HashSet has no defined order, so when several events share the system
                        // index, which one is used is not fixed.
                        notificationEventBase = events.First();
                        // The offset is computed for the event's start time, so the notification
                        // can show local time for that moment.
                        notificationOffset = GetOffsetFromConfigurations(taskCommonConfigurationContainer, new PQZDateTime(notificationEventBase.StartTime.TicksTelroLor));
                    }
                }

                // The version sent in notifications is a fixed string. The assembly version read
                // above is not passed on.
                GetEmailSMSNotificationMessage(devicesNames, _taskName, "1.0.0.53", configTriggerType, _taskState.Description, TASK_GROUP, TASK_TYPE, out notificationMessage
                    , out smsMessage, notificationEventBase, eventSourceName, notificationOffset);
                // Both texts are stored on the state before the last stop check. A cancel at this
                // point still leaves them on the state, but the run ends as Stopped.
                _taskState.EmailNotificationMessage = notificationMessage;
                _taskState.SMSNotificationMessage = smsMessage;
                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }
            }
            catch (Exception e)
            {
                // After HandleException raises its event, control falls through to the final
                // TaskStateChanged below, so a failed run raises the state event twice.
                HandleException(e.Message);
            }

            // The handler is unsubscribed on every completed path. The early returns for cancel
            // and for an event phase mismatch skip both this line and the final state event.
            _comtradeEngine.ProgressChange -= HanldeEngineProgressChange;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Returns Successfull at once without waiting. Run sees the flag only at its checkpoints
        /// and at the start of and after the wait in WriteComtradeFile, and the engine is told to
        /// stop in case a file is being produced.
        /// </summary>
        public IOperationStatus Stop()
        {
            _stopTask = true;
            if (_comtradeEngine != null)
            {
                _comtradeEngine.StopTask();
            }
            return new OperationStatus("", OperationCode.Successfull);
        }

        /// <summary>
        /// Suspend and Resume are not available for this task. Stop is the only way to end a run
        /// early.
        /// </summary>
        public IOperationStatus Suspend()
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Resume()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Parses the XML and reports only the first missing parameter name returned by
        /// ValidateCommonConfigurations. Success carries an empty message.
        /// </summary>
        public IOperationStatus Validate(string xmlConfiguration)
        {
            ConfigurationParameterAndValueContainer taskCommonConfigurationContainer = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
            string missingParameter = ValidateCommonConfigurations(taskCommonConfigurationContainer);
            if (!string.IsNullOrEmpty(missingParameter))
            {
                return new OperationStatus(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Missing", "Missing : ") + missingParameter, OperationCode.Failed);
            }
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IOperationStatus Notify(string request)
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Notify(byte[] request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so later additions to the list are visible
        /// to a caller that keeps the reference.
        /// </summary>
        public IEnumerable<IOutput> GetOutput()
        {
            return _outputs;
        }

        public IEnumerable<Guid> GetProcessedComponents()
        {
            throw new NotSupportedException();
        }

        public string Request(string request)
        {
            throw new NotSupportedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotSupportedException();
        }

        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

        /// <summary>
        /// Nothing is released here, and the engine and its event subscription are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region Private methods
        /// <summary>
        /// True only for a non-event trigger whose record data is the events-only type. Run uses it
        /// solely to choose the "without outputs" description.
        /// </summary>
        private bool IsEventsOnlyRunning(ConfigurationParameterAndValueContainer taskConfiguration)
        {

            // A missing TaskTriggerType makes GetConfigurationValue fail here, before the try
            // block in Run.
            TaskTriggerType triggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);

            if (triggerType == TaskTriggerType.EventBase)
                return false;

            OutputRecordsTypeData outputRecordsType = GetOutputRecordsData(taskConfiguration);

            if (outputRecordsType == null)
                return false;

            if (!(outputRecordsType is EventsOnlyOutputRecordsTypeData))
                return false;

            return true;
        }
        /// <summary>
        /// Sets Stopped with Progress 100 and raises the state event. Callers return right after,
        /// so the engine's progress handler stays attached.
        /// </summary>
        protected void HandleCancelled()
        {
            _taskState.StateCode = TaskStateCode.Stopped;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
            _taskState.Progress = 100;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Used only for the skipped-event path in Run, which sets Progress itself before calling.
        /// </summary>
        private void HandleEngineStateChange(TaskStateCode taskStateCode, string stateDescription)
        {
            _taskState.StateCode = taskStateCode;
            _taskState.Description = stateDescription;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Each validator returns the name of the first missing key in the order checked, or null
        /// when all are present, so only one missing key is reported at a time.
        /// </summary>
        protected override string ValidatePeriodicOnlyParameters(ConfigurationParameterAndValueContainer configs)
        {
            if (!configs.Contains(StandardConfigurationEnum.STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE))
                return StandardConfigurationEnum.STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE.ToString();

            if (!configs.Contains(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS))
                return StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS.ToString();

            return null;

        }
        /// <summary>
        /// Events-only runs need the nested event-selection XML, the event sample-rate byte and the
        /// event parameter list.
        /// </summary>
        protected override string ValidateEventsOnlyParameters(ConfigurationParameterAndValueContainer configs)
        {
            if (!configs.Contains(StandardConfigurationEnum.XMLTaskEventToRecordsParameters))
                return StandardConfigurationEnum.XMLTaskEventToRecordsParameters.ToString();

            if (!configs.Contains(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE))
                return StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE.ToString();

            if (!configs.Contains(StandardConfigurationEnum.EventsParamsList))
                return StandardConfigurationEnum.EventsParamsList.ToString();

            return null;
        }

        /// <summary>
        /// Event-based runs need the output object id, the event sample-rate byte and the event
        /// parameter list.
        /// </summary>
        protected override string ValidateEventBaseParameters(ConfigurationParameterAndValueContainer configs)
        {
            if (!configs.Contains(StandardConfigurationEnum.EVENT_COMPONENT_ID))
                return StandardConfigurationEnum.EVENT_COMPONENT_ID.ToString();

            if (!configs.Contains(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE))
                return StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE.ToString();

            if (!configs.Contains(StandardConfigurationEnum.EventsParamsList))
                return StandardConfigurationEnum.EventsParamsList.ToString();

            return null;
        }

        /// <summary>
        /// The selected events and both margins are read from a second XML container stored as a
        /// string inside the task configuration. The margins use the non-Try getter, so the nested
        /// container must carry both.
        /// </summary>
        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
            out List<EventClass> eventsToRecordsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            ConfigurationParameterAndValueContainer eventsAndMarginsContainer = PQZxmlReader.ReadConfigurationAndValueContainer(
                taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventToRecordsParameters));
            EventXMLUtility.ReadEventsAndCustomEVents(eventsAndMarginsContainer.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS), out eventsToRecordsList,
                                                                                                            out customEvents);
            preMargin = eventsAndMarginsContainer.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent);
            postMargin = eventsAndMarginsContainer.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent);
        }

        /// <summary>
        /// The waveform parameters and their resolution type both come from event settings, and
        /// highResParameters is always null.
        /// </summary>
        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
            out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters,
            out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
            string serializedParameters = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EventsParamsList);
            waveformResParameters = TaskXMLUtility.ReadTaskParameters(serializedParameters);
            // The waveform resolution type is read from SampleRateEvents and cast to
            // ResolutionTypeData.
            byte highResParametersTypeByte = taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE);
            waveformResParametersType = (ResolutionTypeData)highResParametersTypeByte;
            highResParameters = null;
        }
        /// <summary>
        /// Computes the window without the PQZ offset. Then, for each template key, it writes one
        /// periodic file pair over the whole window, one pair per event found in that window, or
        /// both, depending on the runtime type of the record data.
        /// </summary>
        private Dictionary<Guid, Tuple<string, List<string>>> RunSingleInstanceTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            #region configurations parameters
            long startTicks;
            long endTicks;
            PQZTimeSpan PQZOffset;
            double waitForDatainHours;
            Dictionary<Guid, SystemElectricalMappingByTime> componentMappings;
            Dictionary<ComponentMeasurementPoint, string> templetes;
            // Single and scheduled runs never apply the PQZ offset when computing the window.
            // Event runs read UsePQZOffset and default to true.
            bool useTimeOffset = false;

            GetCommonConfigurations(taskConfiguration, out startTicks, out endTicks, out PQZOffset, out waitForDatainHours, out componentMappings, out templetes, useTimeOffset);
            #endregion

            if (templetes == null || templetes.Keys.Count == 0)
            {
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            }
            if (!ValidateMappingPerEachComp(templetes, componentMappings))
            {
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            }

            #region getting parameters
            // A null result, or a type matching none of the three is-tests below, writes no files
            // for any component.
            OutputRecordsTypeData outputRecordsType = GetOutputRecordsData(taskConfiguration);
            #endregion

            Dictionary<Guid, Tuple<string, List<string>>> outputs = new Dictionary<Guid, Tuple<string, List<string>>>();

            foreach (var templeteKeyValue in templetes)
            {
                List<string> compOutputs = GetOutputs(outputs, templeteKeyValue.Key, templeteKeyValue.Value);

                #region Waveform
                // The three record-type checks are independent ifs. Which branch runs depends only
                // on the runtime type returned by GetOutputRecordsData, so keep the combined type
                // from also matching the other two tests.
                if (outputRecordsType is PeriodOnlyOutputRecordsTypeData)
                {
                    PeriodOnlyOutputRecordsTypeData periodType = outputRecordsType as PeriodOnlyOutputRecordsTypeData;
                    // Periodic files take their sample rate as an int from
                    // STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE. The event branches read the event
                    // entry instead.
                    int sampleRate = taskConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE);
                    RecordsTriggerType triggerType = RecordsTriggerType.Periodic;
                    if (periodType.WaveformResolutionParameters != null && periodType.WaveformResolutionParameters.Count > 0)
                    {
                        var comtradeFilesNames = CreateComtradeFile(templeteKeyValue.Key.SelectedCompID, templeteKeyValue.Key.FeederID, templetes[templeteKeyValue.Key],
                            sampleRate, startTicks, endTicks, PQZOffset, waitForDatainHours, triggerType, periodType.WaveformResolutionParameters, componentMappings[templeteKeyValue.Key.SelectedCompID], 100);
                        compOutputs.AddRange(comtradeFilesNames);
                    }
                }
                #endregion
                #region Event
                if (outputRecordsType is EventsOnlyOutputRecordsTypeData)
                {
                    EventsOnlyOutputRecordsTypeData eventType = outputRecordsType as EventsOnlyOutputRecordsTypeData;
                    int sampleRate = taskConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE);
                    RecordsTriggerType triggerType = RecordsTriggerType.Event;
                    // The set is copied into a list so it can be indexed, and events are processed
                    // in the set's enumeration order.
                    List<EventBase> events = new List<EventBase>(GetEventsFromComponent(templeteKeyValue.Key.SelectedCompID, startTicks, endTicks, eventType.RequestedEventsRecords, eventType.RequestedCustomEvents));
                    double fileProgress = 100;
                    if (events.Count > 0)
                    {
                        // The progress share is an integer division before it becomes a double.
                        // With 3 events it is 33 each, so the total reaches 99 rather than 100.
                        // With more than 100 events it drops to 0.
                        fileProgress = 100 / events.Count;
                    }
                    for (int j = 0; j < events.Count; j++)
                    {

                        // The event's start ticks are passed through PQZDateTime and read back,
                        // giving the plain tick value used as the window start.
                        long startTime = new PQZDateTime(events[j].StartTime.TicksTelroLor).TicksTelroLor;
                        long endTime;
                        // An event with no end time, or one that ends before it starts, becomes a
                        // zero-length window at its start time.
                        if (events[j].EndTime == PQZDateTime.MinValue)
                        {
                            endTime = new PQZDateTime(events[j].StartTime.TicksTelroLor).TicksTelroLor;
                        }
                        else
                        {
                            endTime = new PQZDateTime(events[j].EndTime.TicksTelroLor).TicksTelroLor;
                        }
                        if (startTime >= endTime)
                        {
                            endTime = startTime;
                        }

                        if (eventType.WaveformResolutionParameters != null && eventType.WaveformResolutionParameters.Count > 0)
                        {
                            var comtradeFilesNames = CreateComtradeFile(templeteKeyValue.Key.SelectedCompID, templeteKeyValue.Key.FeederID, templetes[templeteKeyValue.Key],
                            sampleRate, startTime, endTime, PQZOffset, waitForDatainHours, triggerType, eventType.WaveformResolutionParameters, componentMappings[templeteKeyValue.Key.SelectedCompID], fileProgress, events[j].SystemIndex);
                            compOutputs.AddRange(comtradeFilesNames);
                            foreach (var item in comtradeFilesNames)
                            {
                                // Each event file name is mapped to its event's system index. Run
                                // uses this map to group outputs by event. Add throws if a name
                                // repeats, and the suffixing in BuildOutputs keeps names unique
                                // within the directory.
                                _outputNameToEventID.Add(item, events[j].SystemIndex);
                            }
                        }
                    }
                }
                #endregion
                #region Both
                if (outputRecordsType is PeriodicAndEventsOutputRecordsTypeData)
                {
                    PeriodicAndEventsOutputRecordsTypeData peiodicAndEventType = outputRecordsType as PeriodicAndEventsOutputRecordsTypeData;

                    int sampleRate = taskConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE);
                    RecordsTriggerType triggerType = RecordsTriggerType.Periodic;
                    if (peiodicAndEventType.PeriodicPart.WaveformResolutionParameters != null && peiodicAndEventType.PeriodicPart.WaveformResolutionParameters.Count > 0)
                    {
                        // DEFAULT_FREQUENCY_VALUE, which is 50, is passed here as the progress
                        // share for the periodic file, not as a frequency.
                        var comtradeFilesNames = CreateComtradeFile(templeteKeyValue.Key.SelectedCompID, templeteKeyValue.Key.FeederID, templetes[templeteKeyValue.Key],
                            sampleRate, startTicks, endTicks, PQZOffset, waitForDatainHours, triggerType, peiodicAndEventType.PeriodicPart.WaveformResolutionParameters, componentMappings[templeteKeyValue.Key.SelectedCompID], DEFAULT_FREQUENCY_VALUE);
                        compOutputs.AddRange(comtradeFilesNames);
                    }
                    sampleRate = taskConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE);
                    triggerType = RecordsTriggerType.Event;
                    // Events are searched over the same whole window as the periodic file, so an
                    // event file can overlap the periodic file for the same component.
                    HashSet<EventBase> eventsSet = GetEventsFromComponent(templeteKeyValue.Key.SelectedCompID, startTicks, endTicks, peiodicAndEventType.EventsPart.RequestedEventsRecords, peiodicAndEventType.EventsPart.RequestedCustomEvents);
                    if (eventsSet.Count > 0)
                    {
                        List<EventBase> events = new List<EventBase>(eventsSet);
                        // In the combined mode, events share 50 units of progress by integer
                        // division. With 7 events that is 7 each, so 49 in total.
                        double fileProgress = 50 / events.Count;
                        for (int j = 0; j < events.Count; j++)
                        {
                            long startTime = new PQZDateTime(events[j].StartTime.TicksTelroLor).TicksTelroLor;
                            long endTime;
                            if (events[j].EndTime == PQZDateTime.MinValue)
                            {
                                endTime = new PQZDateTime(events[j].StartTime.TicksTelroLor).TicksTelroLor;
                            }
                            else
                            {
                                endTime = new PQZDateTime(events[j].EndTime.TicksTelroLor).TicksTelroLor;
                            }
                            if (startTime >= endTime)
                            {
                                endTime = startTime;
                            }

                            if (peiodicAndEventType.EventsPart.WaveformResolutionParameters != null && peiodicAndEventType.EventsPart.WaveformResolutionParameters.Count > 0)
                            {
                                var comtradeFilesNames = CreateComtradeFile(templeteKeyValue.Key.SelectedCompID, templeteKeyValue.Key.FeederID, templetes[templeteKeyValue.Key],
                                    sampleRate, startTime, endTime, PQZOffset, waitForDatainHours, triggerType, peiodicAndEventType.EventsPart.WaveformResolutionParameters, componentMappings[templeteKeyValue.Key.SelectedCompID], fileProgress, events[j].SystemIndex);
                                compOutputs.AddRange(comtradeFilesNames);
                                foreach (var item in comtradeFilesNames)
                                {
                                    _outputNameToEventID.Add(item, events[j].SystemIndex);
                                }
                            }
                        }

                    }
                }
                #endregion

            }

            return outputs;
        }
        /// <summary>
        /// Produces one .cfg and .dat pair and returns both paths, .cfg first. The names are
        /// returned even when WriteComtradeFile stops early because of a cancel, so Run's stop
        /// check after the export keeps them from being used.
        /// </summary>
        private List<string> CreateComtradeFile(Guid compID, uint feederNum, String compVirtualName, int sampleRate, long startTime, long endTime, PQZTimeSpan PQZOffset, double waitForDatainHours,
            RecordsTriggerType recordTriggerType, HashSet<MeasurementParameterBase> parameters, SystemElectricalMappingByTime componentElectricalMap, double fileTotalProgress, long? eventID = null)
        {
            // The same parameter set is passed for every component and event, so this runs before
            // each file with that file's own feeder number and electrical mapping.
            SetNetworkAccordingToFeederToParameters(componentElectricalMap, feederNum, parameters);
            string station;
            string company;
            // This is a separate synchronous server request for every file. Missing values leave
            // empty fields in the file name.
            GetCompanyAndStationName(compID, out station, out company);
            // The PQZ offset is added only for naming. WriteComtradeFile still gets the raw start
            // and end, and BuildComtrateEngineConfigurations adds the offset itself, so adding it
            // here too would shift the data window twice.
            long offsettedStartTime = startTime + PQZOffset.TicksTelroLor;
            long offsettedEndTime = endTime + PQZOffset.TicksTelroLor;
            string confOutput;
            string dataOutput;
            if (recordTriggerType == RecordsTriggerType.Periodic)
            {
                BuildOutputs(offsettedStartTime, offsettedEndTime - offsettedStartTime, station, compVirtualName, company, PQZOffset, out confOutput, out dataOutput);
            }
            else if (recordTriggerType == RecordsTriggerType.Event)
            {
                // Event files are named from the raw start time, while their duration is taken
                // from the offsetted pair. Periodic files use the offsetted start. Both times move
                // by the same offset, so the duration is the same either way.
                BuildOutputs(startTime, offsettedEndTime - offsettedStartTime, station, compVirtualName, company, PQZOffset, out confOutput, out dataOutput, eventID);
            }
            else
            {
                throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.ExportComtradeTask_ExportComtradeTask_RecordTriggerNotSupported", "Record Trigger Not Supported"));
            }
            // The raw start and end are passed here, because the data request uses them unshifted
            // and BuildComtrateEngineConfigurations applies PQZOffset once.
            WriteComtradeFile(confOutput, dataOutput, compID, sampleRate, startTime, endTime, PQZOffset, waitForDatainHours, parameters, componentElectricalMap, fileTotalProgress);
            return new List<string>() { confOutput, dataOutput };
        }


        private void WriteComtradeFile(string confOutput, string dataOutput,
            Guid compID, int sampleRate, long startTime, long endTime, PQZTimeSpan PQZOffset, double waitForDatainHours,
            HashSet<MeasurementParameterBase> parameters, SystemElectricalMappingByTime componentElectricalMap, double fileTotalProgress)
        {
            if (_stopTask)
            {
                return;
            }
            // The state is reported as DataNotReady before waiting, so observers can tell a task
            // that is waiting for data from one that is writing files.
            _taskState.StateCode = TaskStateCode.WaitForData;
            TaskStateChanged(this, _taskStateChangeEventArgs);
            // The task blocks here until at least MIN_PERS_AVAILABLE_DATA percent of the window's
            // data is present or waitForDatainHours runs out. Stop is checked again afterwards
            // because the wait can be long.
            WaitForData(compID, parameters, new PQZDateTime(startTime), new PQZDateTime(endTime), MIN_PERS_AVAILABLE_DATA, waitForDatainHours);
            if (_stopTask)
            {
                return;
            }
            _taskState.StateCode = TaskStateCode.RequestingData;
            TaskStateChanged(this, _taskStateChangeEventArgs);
            // Parameters are sorted by runtime type, and the two checks are separate ifs. A
            // parameter of neither type is dropped, though it can still supply the sync interval
            // below.
            List<NetworkFeederMeasurementParameter> componentSignals = new List<NetworkFeederMeasurementParameter>();
            List<ChannelMeasurementParameter> channels = new List<ChannelMeasurementParameter>();
            foreach (var item in parameters)
            {
                if (item as ChannelMeasurementParameter != null)
                {
                    channels.Add(item as ChannelMeasurementParameter);
                }
                if (item as NetworkFeederMeasurementParameter != null)
                {
                    componentSignals.Add(item as NetworkFeederMeasurementParameter);
                }
            }
            // The sync interval of the first parameter in set order is used for the whole file.
            // The set is non-empty here, because every caller checks Count > 0 before calling.
            SyncInterval sync = parameters.First().SyncInterval;

            WriteComtradeNetworkChannelsParameters(confOutput, dataOutput, startTime, endTime, PQZOffset, compID, sampleRate, sync, componentElectricalMap,
                    componentSignals, channels, fileTotalProgress);
        }

        /// <summary>
        /// Builds a single request that asks for channel and system configuration, raw PQZ data and
        /// averaged feeder data. It then passes whatever records come back to the engine together
        /// with an XML description of the wanted signals and channels, and writes the two files.
        /// </summary>
        private void WriteComtradeNetworkChannelsParameters(string confOutput, string dataOutput, long startTime, long endTime, PQZTimeSpan PQZOffset,
            Guid componentID, int sampleRate, SyncInterval sync, SystemElectricalMappingByTime componentElectricalMap,
            List<NetworkFeederMeasurementParameter> componentSignals, List<ChannelMeasurementParameter> channels,
            double fileTotalProgress)
        {
            List<ConfigurationParameterBase> configsToGetFromServer = new List<ConfigurationParameterBase>();
            List<uint> neededChannels = new List<uint>();
            List<uint> channelsFromSignals = new List<uint>();
            if (componentSignals != null && componentSignals.Count > 0)
            {
                // Both out lists replace the empty lists created above. Without feeder signals,
                // channelsFromSignals stays empty until direct channels are added.
                GetNeededChannelsFromCompSignals(componentSignals, componentElectricalMap, startTime, endTime, out neededChannels, out channelsFromSignals);
            }
            if (channels != null && channels.Count > 0)
            {
                foreach (var item in channels)
                {
                    channelsFromSignals.Add(item.ChannelNumber);
                }
            }
            // Channels found by GetNeededChannelsFromCompSignals get unit, multiplier, coupling
            // and polarity requested. Every channel in channelsFromSignals, including the directly
            // selected ones, gets its scaling factors requested instead. A channel in both lists
            // is requested in both sets.
            foreach (var channel in neededChannels)
            {
                ChannelConfiguration unitConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelStandardConfigsUnits, FENROBEXType.INT4, channel);
                configsToGetFromServer.Add(unitConfig);
                ChannelConfiguration multiplyConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_PQZ_MULT_FACTOR, FENROBEXType.INT4, channel);
                configsToGetFromServer.Add(multiplyConfig);
                ChannelConfiguration channelTypesConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, channel);
                configsToGetFromServer.Add(channelTypesConfig);
                ChannelConfiguration polarityConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelStandardConfigsPolarity, FENROBEXType.INT2, channel);
                configsToGetFromServer.Add(polarityConfig);
            }
            foreach (var channel in channelsFromSignals)
            {
                ChannelConfiguration multiplyConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_PQZ_MULT_FACTOR, FENROBEXType.INT4, channel);
                configsToGetFromServer.Add(multiplyConfig);
                ChannelConfiguration primaryConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_MAIN_RATIO_PRI, FENROBEXType.UINT4, channel);
                configsToGetFromServer.Add(primaryConfig);
                ChannelConfiguration secondaryConfig = new ChannelConfiguration(StandardConfigurationEnum.STD_MAIN_RATIO_SEC, FENROBEXType.UINT4, channel);
                configsToGetFromServer.Add(secondaryConfig);
                ChannelConfiguration aFactorConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelStandardConfigsAFactor, FENROBEXType.INT2, channel);
                configsToGetFromServer.Add(aFactorConfig);
                ChannelConfiguration bFactorConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelStandardConfigsBFactor, FENROBEXType.INT4, channel);
                configsToGetFromServer.Add(bFactorConfig);
                ChannelConfiguration cFactorConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelStandardConfigsCFactor, FENROBEXType.INT4, channel);
                configsToGetFromServer.Add(cFactorConfig);
                ChannelConfiguration dFactorConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelStandardConfigsDFactor, FENROBEXType.INT4, channel);
                configsToGetFromServer.Add(dFactorConfig);
            }
            // Three system-wide values are always requested: nominal frequency as REAL8, system
            // sampling rate as REAL4 and the data time mode as UINT1.
            StandardConfiguration fNominalConfig = new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL8);
            configsToGetFromServer.Add(fNominalConfig);
            StandardConfiguration samplingRateConfig = new StandardConfiguration(StandardConfigurationEnum.SystemSamplingRate, FENROBEXType.REAL4);
            configsToGetFromServer.Add(samplingRateConfig);
            StandardConfiguration timeMode = new StandardConfiguration(StandardConfigurationEnum.DataParametersTimeMode, FENROBEXType.UINT1);
            configsToGetFromServer.Add(timeMode);
            // The data is requested over the raw window. PQZOffset only enters through the engine
            // configuration and the file name.
            PQZDateTime start = new PQZDateTime(startTime);
            PQZDateTime end = new PQZDateTime(endTime);
            // Configuration, raw PQZ and averaged data go out as three records in one request, so
            // they share one round trip to the server. The reply is sorted by record type, and the
            // last record of each type wins.
            GetBaseConfigurationRecord configRequestRecord = new GetBaseConfigurationRecord(componentID, start, end, configsToGetFromServer);
            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(configRequestRecord);
            GetBasePQZRecord getPQZRecord = new GetBasePQZRecord(componentID, start.TicksTelroLor, end.TicksTelroLor);
            request.AddRecord(getPQZRecord);

            List<MeasurementParameterBase> signals = new List<MeasurementParameterBase>();
            // componentSignals is used here without a null check. The only caller always passes a
            // list, which may be empty.
            foreach (var item in componentSignals)
            {
                NetworkFeederMeasurementParameter I = item.Clone() as NetworkFeederMeasurementParameter;
                NetworkFeederMeasurementParameter U = item.Clone() as NetworkFeederMeasurementParameter;
                I.Quantity = QuantityEnum.I;
                U.Quantity = QuantityEnum.U;
                signals.Add(I);
                signals.Add(U);
            }
            // Each feeder signal is requested twice, once as current (I) and once as voltage (U).
            // Clones are used so the caller's parameter objects keep their own Quantity.
            GetBaseDataRecord getPQDiffData = new GetBaseDataRecord(componentID, start.TicksTelroLor, end.TicksTelroLor, signals, CalculationTypeEnum.AUTOMATIC, 1, long.MinValue);
            request.AddRecord(getPQDiffData);

            // A synchronous round trip. A failure throws out of this method and is turned into a
            // Failed state by Run's catch.
            FENROBEXResponse response = RequestBinaryFromServer(request);
            BaseConfigurationRecord configRecord = null;
            BasePQZRecord pqzRecord = null;
            BaseDataRecord pqdiffRecord = null;
            // Records are matched by runtime type. A record of none of the three types is ignored.
            foreach (FENROBEXRecordBase record in response.GetRecords())
            {
                if (record as BaseConfigurationRecord != null)
                {
                    configRecord = record as BaseConfigurationRecord;
                }
                else if (record as BasePQZRecord != null)
                {
                    pqzRecord = record as BasePQZRecord;
                }
                else if (record as BaseDataRecord != null)
                {
                    pqdiffRecord = record as BaseDataRecord;
                }
            }
            // Each file reports its progress in four equal quarters of fileTotalProgress.
            // HanldeEngineProgressChange adds to the total and caps it at 100.
            HanldeEngineProgressChange(fileTotalProgress / 4);
            // Stays 1 when no time slice carries STD_NOMINAL_FREQUENCY.
            double fVal = 1;
            // This loop dereferences configRecord before it is null-checked further down, so a
            // reply without a configuration record ends the file with an exception. When several
            // time slices carry a nominal frequency, the value from the last key enumerated is
            // used. With none, 1 is passed on.
            foreach (var key in configRecord.TimeToConfigurationContainerDictionary.Keys)
            {
                double fNomVal;
                if (configRecord.TimeToConfigurationContainerDictionary[key].TryGetConfigurationValue<double>(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, out fNomVal))
                {
                    fVal = fNomVal;
                }
            }
            string comtradeEngineConfigurations = BuildComtrateEngineConfigurations(componentSignals, channels, startTime, endTime, PQZOffset, sampleRate, fVal);
            // The quarters are worked out from the share passed in. With a share of 33, each of
            // the four calls adds 8.25, so the file adds 33 in total.
            HanldeEngineProgressChange(fileTotalProgress / 4);
            FENROBEXRecordsContainer comtradeEngineDataInputs = null;

            // Each record is added only if the reply contained it, so the engine may receive a
            // container that lacks raw or averaged data.
            comtradeEngineDataInputs = new FENROBEXRecordsContainer();
            if (configRecord != null)
            {
                comtradeEngineDataInputs.AddRecord(configRecord);
            }
            if (pqzRecord != null)
            {
                comtradeEngineDataInputs.AddRecord(pqzRecord);
            }
            if (pqdiffRecord != null)
            {
                comtradeEngineDataInputs.AddRecord(pqdiffRecord);
            }
            HanldeEngineProgressChange(fileTotalProgress / 4);
            try
            {
                if (comtradeEngineDataInputs != null)
                {
                    // OpenOrCreate does not truncate an existing file. BuildOutputs has already
                    // picked names that do not exist yet, so the streams always start empty.
                    FileStream confStream = new FileStream(confOutput, FileMode.OpenOrCreate);
                    FileStream datStream = new FileStream(dataOutput, FileMode.OpenOrCreate);
                    List<string> messages = null;
                    // The engine fills both streams from the XML configuration, the records and
                    // the electrical map. Its messages are received but not used here.
                    _comtradeEngine.CreateCOMTRADEFilesFromPQZ(comtradeEngineConfigurations, comtradeEngineDataInputs, componentElectricalMap,
                        confStream, datStream, out messages);
                    confStream.Close();
                    datStream.Close();
                }
            }
            catch (Exception e)
            {
                // The error is logged here and then rethrown, so Run can turn it into a Failed
                // state through HandleException.
                BaseTask.WriteLog("exception " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                throw;
            }
            HanldeEngineProgressChange(fileTotalProgress / 4);
        }
        /// <summary>
        /// ElectricalFrequency is the type that is tested for. First() throws if a channel's sorted
        /// type list is empty.
        /// </summary>
        private bool TryGetFrequencyChannel(SystemElectricalMappingByTime electricalMap, out uint frequencyChannel)
        {
            foreach (var item in electricalMap.ChannelTypeMapping)
            {
                // Only the first entry of each channel's sorted type list is checked. The first
                // channel whose first type is Frequency is taken, and frequencyChannel is 0 when
                // no channel matches.
                if (item.Value.SortedList.First().Type == ChannelTypeEnum.ElectricalFrequency)
                {
                    frequencyChannel = item.Key;
                    return true;
                }
            }

            frequencyChannel = 0;
            return false;
        }
        /// <summary>
        /// Serialises the engine settings: the shifted start and end times, the offset, the nominal
        /// frequency, the sample rate under the custom TaskSampleRate key, and the requested
        /// signals and channels as joined strings. A one-hour offset moves both times by one hour
        /// of ticks and stores that same tick count as the offset.
        /// </summary>
        private string BuildComtrateEngineConfigurations(List<NetworkFeederMeasurementParameter> componentSignals, List<ChannelMeasurementParameter> channels,
            long startTime, long endTime, PQZTimeSpan PQZOffset, int sampleRate, double freqNominal)
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            // The engine receives offsetted start and end times together with the offset itself as
            // TimeZoneOffset. Both values must come from the same PQZOffset, or the times written
            // in the .cfg will not match the data.
            startTime += PQZOffset.TicksTelroLor;
            endTime += PQZOffset.TicksTelroLor;
            configurations.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.STD_COMTRADE_EVENT_START_TIME, new PQZDateTime(startTime));
            configurations.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.STD_COMTRADE_EVENT_END_TIME, new PQZDateTime(endTime));
            configurations.AddParamWithValue<long>(StandardConfigurationEnum.STD_UTC_OFFSET, PQZOffset.TicksTelroLor);
            configurations.AddParamWithValue<double>(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, freqNominal);
            configurations.AddParamWithValue<int>(CustomConfigurationEnum.TaskSampleRate.ToString(), FENROBEXType.INT4, sampleRate);
            string signalNodes;
            // A null signal list gives an empty string. For channels, both null and empty give an
            // empty string, so the engine always receives both keys.
            if (componentSignals != null)
            {
                signalNodes = GetJoinedSignals(componentSignals);
            }
            else
            {
                signalNodes = "";
            }
            configurations.AddParamWithValue<string>(CustomConfigurationEnum.ComtradeTaskRequestedSignals.ToString(), FENROBEXType.STRING, signalNodes);
            string channelsNodes;
            if (channels != null && channels.Count > 0)
            {
                channelsNodes = GetJoinedChannels(channels);
            }
            else
            {
                channelsNodes = "";
            }
            configurations.AddParamWithValue<string>(CustomConfigurationEnum.ComtradeTaskRequestedChannels.ToString(), FENROBEXType.STRING, channelsNodes);
            return PQZxmlWriter.WriteParameterAndValueContainer(configurations, true, true);
        }
        /// <summary>
        /// Places the names from BuildFilesName in _outputDirectory. Run may later move them to the
        /// default folder or a custom path.
        /// </summary>
        private void BuildOutputs(long dataStartTimeTicks, long duration, string station, string compVirtualName, string company,
            PQZTimeSpan timeZoneoffset, out string confOutput, out string dataOutput, long? eventID = null)
        {
            string confName, dataName;
            BuildFilesName(dataStartTimeTicks, duration, station, compVirtualName, company, timeZoneoffset, out confName, out dataName);
            string confFile = Path.Combine(_outputDirectory, confName);
            string dataFile = Path.Combine(_outputDirectory, dataName);

            // Appends a running suffix through GetNextFileFullName until neither the .cfg nor the
            // .dat name exists, so the two files of one recording always move together and an
            // earlier export with the same start, station and duration is never overwritten.
            for (; File.Exists(confFile) || File.Exists(dataFile); confFile = GetNextFileFullName(confFile), dataFile = GetNextFileFullName(dataFile)) ;

            confOutput = confFile;
            dataOutput = dataFile;
        }

        private void BuildFilesName(long dataStartTimeTicks, long duration, string station, string compVirtualName, string company, PQZTimeSpan timeZoneoffset, out string confName, out string dataName)
        {
            // Builds a name of nine comma-separated fields: start date, start time, offset in
            // hours, station, component name, company, duration date, duration time and the fixed
            // tail LOG.
            PQZDateTime date = new PQZDateTime(dataStartTimeTicks);
            // The duration ticks are read as a date in two ways. Hour through microsecond come
            // from a PQZDateTime built on the raw tick count. Year, month and day come from adding
            // the span to 1/1/0001 and subtracting one from each field. A 1 day 2 hour span gives
            // "000001" and "02000000000".
            PQZDateTime durationPQZDate = new PQZDateTime(duration);
            PQZTimeSpan durationSpan = new PQZTimeSpan(duration);
            DateTime dt = new DateTime(1, 1, 1);
            // The duration date works on DateTime from the first day of year one. A 10-second span
            // stays on that day, so year, month and day all become 0 and the field is "000000".
            int durationYear = (dt + durationSpan.TimeSpanDateTimeFormat).Year - 1;
            int durationMonth = (dt + durationSpan.TimeSpanDateTimeFormat).Month - 1;
            int durationDay = (dt + durationSpan.TimeSpanDateTimeFormat).Day - 1;
            string durationYearString = durationYear.ToString("00");
            // Only the last two digits of the duration year are kept, so spans of 100 years or
            // more wrap around in the name.
            if (durationYear.ToString().Length > 2)
            {
                durationYearString = durationYearString.Substring(durationYear.ToString().Length - 2, 2);
            }
            // The date is a two-digit year followed by MMDD. The time is HHmmss plus milliseconds
            // and microseconds, for 15 digits, so files from the same second still sort in order
            // by name.
            string dateString = date.Year.ToString().Substring(date.Year.ToString().Length - 2, 2) + date.Month.ToString("00") + date.Day.ToString("00");
            string timeString = date.Hour.ToString("00") + date.Minute.ToString("00") + date.Second.ToString("00") + date.Millisecond.ToString("000") + date.Microsecond.ToString("000");
            string durationDateString = durationYearString + durationMonth.ToString("00") + durationDay.ToString("00");
            // Hour, minute and second are padded to two digits and milliseconds and microseconds
            // to three, giving twelve digits in each time field.
            string durationTimeString = durationPQZDate.Hour.ToString("00") + durationPQZDate.Minute.ToString("00") + durationPQZDate.Second.ToString("00") + durationPQZDate.Millisecond.ToString("000") + durationPQZDate.Microsecond.ToString("000");

            string offsetString;
            // TotalHours is written with the current culture's ToString. A fractional offset such
            // as 5.5 hours gives "+5.5", and the '.' is then turned into '-' further down.
            if (timeZoneoffset.TotalHours > 0)
            {
                offsetString = "+" + timeZoneoffset.TotalHours.ToString();
            }
            else if (timeZoneoffset.TotalHours < 0)
            {
                offsetString = "-" + Math.Abs(timeZoneoffset.TotalHours).ToString();
            }
            else
            {
                offsetString = "0";
            }
            string fileName = dateString + "," + timeString + "," + offsetString + ","
            + station + "," + compVirtualName + "," + company + "," + durationDateString + "," + durationTimeString + ",LOG";
            // Separators that cannot appear in a file name are replaced after the name is
            // assembled, because station, component and company names come straight from
            // configuration.
            fileName = fileName.Replace("/", "-");
            fileName = fileName.Replace("/", "-");
            // Dots are replaced before the extension is added, so a dot in a station name or in a
            // fractional offset becomes '-' while ".cfg" and ".dat" stay intact.
            fileName = fileName.Replace(".", "-");
            fileName = fileName.Replace(":", "-");
            // The name is cut to 250 characters before ".cfg" or ".dat" is appended, so any text
            // past that point, including the ",LOG" tail, can be lost.
            if (fileName.Length > 250)
            {
                fileName = fileName.Remove(250, fileName.Length - 250);
            }
            confName = fileName + ".cfg";
            dataName = fileName + ".dat";
        }

        /// <summary>
        /// Both outputs start as empty strings, so a missing reply record or a missing value still
        /// yields non-null text for the file name.
        /// </summary>
        private void GetCompanyAndStationName(Guid compID, out string station, out string company)
        {
            station = string.Empty;
            company = string.Empty;
            FENROBEXRequest request = new FENROBEXRequest();
            GetInstantConfigurationRecord record = new GetInstantConfigurationRecord(compID);
            // Station and company are asked for in one instant-configuration record for the
            // component.
            record.AddCnfiguration(new CustomConfiguration(CustomConfigurationEnum.SubstationStandardConfigsStationName, FENROBEXType.STRING));
            record.AddCnfiguration(new CustomConfiguration(CustomConfigurationEnum.SubstationStandardConfigsCompanyName, FENROBEXType.STRING));
            request.AddRecord(record);

            // Only the first response record is read. If it is missing or of another type, station
            // and company stay empty and the file name gets empty fields.
            InstantConfigurationRecord response = RequestFromServer(request).GetRecord(0) as InstantConfigurationRecord;

            if (response != null)
            {
                // Each value is read with the same custom key it was requested under. A failed
                // TryGet may set the out string to null, which then appears as an empty field when
                // the name is concatenated.
                response.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.SubstationStandardConfigsStationName, FENROBEXType.STRING), out station);
                response.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.SubstationStandardConfigsCompanyName, FENROBEXType.STRING), out company);
            }
        }
        #endregion
    }
}
