/*
 * Exports power-quality measurements and events for each configured component measurement point
 * into a PQDIF file, and reports progress and final state through TaskStateChanged. Run parses the
 * XML configuration and applies the start/end filter for event-triggered runs. It then calls the
 * inherited RunExportTask, which this class feeds through its run overrides: single and scheduled
 * runs both go to RunSingleInstanceTask, and event-triggered runs go to RunEventBaseExportTask.
 * For each point, a FileStream is opened under a free name from BuildOutput and registered with
 * the shared PQSPQDIFEngine. Records are appended through CreatePQDIFFile and
 * CreatePQDIFFileOfEventSummary, and then the component writer is disposed. _taskState is the one
 * state object that every step mutates and publishes, _stopTask is polled between steps, and
 * _compToEventIDs carries written event IDs from the export loop back to Run's events index.
 */
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;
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
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Tasks.ExportPQDIFTask.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.Tasks.ExportPQDIFTask
{
    /// <summary>
    /// Task object driven by the host through the ITask methods. A single instance keeps its state,
    /// outputs and engine across calls, so Run and RunAsync work on the fields shared below.
    /// </summary>
    public class ExportPQDIFTask : ExportDataBaseTask, ITask, IDisposable
    {
        #region Private members

        private const string TASK_TYPE = "PQDIF";
        private const string TASK_GROUP = "Export";

        /// <summary>
        /// Handed to WaitForData as the required data-availability threshold before any record of a
        /// CreatePQDIFFile call is requested from the server.
        /// </summary>
        private const float MIN_PERS_AVAILABLE_DATA = 90;
        private const int FRQUENCY_CHANNEL_NUM = 192;
        private const double DEFAULT_FREQUENCY_VALUE = 50;

        private const string TEMP_FOLDER = "Temp";

        /// <summary>
        /// Added to the start time when an event-triggered window comes out empty or inverted, so
        /// the exported span is never zero or negative.
        /// </summary>
        private const long MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN = 50000000;//(5 seconds)
        private const string COMP = "COMP";
        private const string EV = "EV";
        /// <summary>
        /// These captions are resolved once, when the instance is constructed, falling back to the
        /// English defaults when no translation exists. They prefix record titles, such as
        /// "Event_&lt;id&gt;" or "&lt;title&gt; - Low resolution parameters &lt;resolution&gt;".
        /// </summary>
        private readonly string PERIODIC = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ReportHeader_Periodic", "Periodic");
        private readonly string EVENT = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_EventCaption", "Event");
        private readonly string EVENT_SUMMARY = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_EventSummaryCaption", "Event Summary");
        private readonly string LOW_PARAMS_TITLE = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ReportHeader_LowParametersResolution", "Low resolution parameters");
        private readonly string HIGH_PARAMS_TITLE = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ReportHeader_HighParametersResolution", "High resolution parameters");
        private readonly string WAVEFORM_PARAMS_TITLE = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ReportHeader_WaveformParametersResolution", "Waveform parameters resolution");
        private readonly string ENERGY_PARAMS_TITLE = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ReportHeader_EnergyParametersResolution", "Energy parameters resolution");

        /// <summary>
        /// Filled in Run with one PQDIFOutput per produced file path, after any move to the default
        /// folder, and returned as-is by GetOutput. Nothing here clears it, so repeated runs on one
        /// instance append to it.
        /// </summary>
        private List<PQDIFOutput> _outputs;

        /// <summary>
        /// The single state object for the task. Every progress, state-code and description change
        /// writes here before TaskStateChanged is raised.
        /// </summary>
        private FENROBEX.Tasks.ExportPQDIFTask.Data.PQDIFTaskState _taskState;

        /// <summary>
        /// Created once around _taskState, so each raise of TaskStateChanged hands observers the
        /// same args instance showing the current values.
        /// </summary>
        private TaskStateChangendArgs _taskStateChangeEventArgs;

        /// <summary>
        /// Receives the same request delegates as the task. It holds one writer per component point
        /// between SetWritterForComponent and DisposeComponentWriter, and raises ProgressChange
        /// while Run is subscribed.
        /// </summary>
        private PQSPQDIFEngine _pqdifEngine;

        /// <summary>
        /// Keyed by SelectedCompID. RunSingleInstanceTask installs a fresh list per point and
        /// appends the SystemIndex of each event whose record was written without an exception. Run
        /// reads it to build the EventToOutputs index. A later point with the same component ID
        /// replaces the earlier list.
        /// </summary>
        private Dictionary<Guid, List<long>> _compToEventIDs;

        #endregion Private members
        /// <summary>
        /// Assembly file name that the base class uses to locate this add-on's localized message
        /// resources.
        /// </summary>
        protected override string LocalAssemblyName
        {
            get
            {
                return LOCAL_ASSEMBLY_NAME;
            }
        }

        /// <summary>
        /// Embedded resource path of the default-language messages, which the base class uses
        /// together with LocalAssemblyName.
        /// </summary>
        protected override string LocalDefaultLanguageResourcePathInAssembly
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;
            }
        }
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportPQDIFTask.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportPQDIFTask.Messages.ExportPQDIF.xml";

        #region Public members - C'tor

        /// <summary>
        /// Stores the four request delegates in the inherited fields used by the base helpers. It
        /// passes the same delegates to the PQDIF engine, so task and engine talk to the server
        /// through one channel.
        /// </summary>
        public ExportPQDIFTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest, Guid taskID, string taskName)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _taskId = taskID;
            _taskName = taskName;

            _pqdifEngine = new PQSPQDIFEngine(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID);
            _taskState = new FENROBEX.Tasks.ExportPQDIFTask.Data.PQDIFTaskState(taskID, taskName);
            // The args wrap _taskState by reference, so later mutations of the state are visible
            // without rebuilding the args.
            _taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);
            _outputs = new List<FENROBEX.Tasks.ExportPQDIFTask.Data.PQDIFOutput>();
            _compToEventIDs = new Dictionary<Guid, List<long>>();
        }
        #endregion Public members - C'tor


        #region Abstract methods
        #region Reading configurations
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// All server requests from the base class take the binary path, through
        /// RequestBinaryFromServer.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return RequestBinaryFromServer(request);
        }

        /// <summary>
        /// When XMLTaskEventLogParameters is absent, returns false with empty lists and zero
        /// margins. Otherwise the nested XML is parsed into its own container, and
        /// GetEventsLogFromContainer decides both the result and the out values.
        /// </summary>
        protected override bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            eventsList = new List<EventClass>();
            customEvents = new List<Tuple<EventClass, uint>>();
            preMargin = 0;
            postMargin = 0;
            string requestedEventsContainerStr;
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventLogParameters, out requestedEventsContainerStr))
            {
                ConfigurationParameterAndValueContainer requestedEventsRecords = PQZxmlReader.ReadConfigurationAndValueContainer(requestedEventsContainerStr);
                return GetEventsLogFromContainer(requestedEventsRecords, out eventsList, out customEvents, out preMargin, out postMargin);
            }
            return false;
        }

        #endregion Reading configurations

        #region Handle task Result
        /// <summary>
        /// Marks the task FinishedWithErrors with the parse-failure caption plus the exception
        /// message, then raises TaskStateChanged at once.
        /// </summary>
        protected override void HandleException(string exceptionMessage)
        {
            _taskState.StateCode = TaskStateCode.FinishedWithErrors;
            _taskState.Description = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToParseConfiguration", "Fail to parse configuration : ") + exceptionMessage;
            double missingProgress = 0;
            _taskState.Progress += missingProgress;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Engine and record progress arrive as increments and are summed into the state, capped at
        /// 100. For example, at 95 an increment of 10 leaves 100, not 105. Every increment raises
        /// TaskStateChanged.
        /// </summary>
        protected override void HanldeEngineProgressChange(double engineProgress)
        {
            _taskState.Progress += engineProgress;
            if (_taskState.Progress > 100)
            {
                _taskState.Progress = 100;
            }
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Progress is forced to 100 so observers see a finished bar even though the export stopped
        /// early.
        /// </summary>
        protected void HandleCancelled()
        {
            _taskState.StateCode = TaskStateCode.Stopped;
            _taskState.Description = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
            _taskState.Progress = 100;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }
        #endregion 
        /// <summary>
        /// The directory comes from the assembly's CodeBase URI converted to a local path, which is
        /// the folder the add-on DLL was loaded from.
        /// </summary>
        protected override string GetAssemblyDirectoryName()
        {
            return System.IO.Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportPQDIFTask)).CodeBase).LocalPath); ;
        }

        /// <summary>
        /// Builds the plain-text body used as the default notification. The device section appears
        /// only when names are given, and each name is prefixed by its zero-based index, as in "0)
        /// name". Group and type labels are translated, with TASK_GROUP and TASK_TYPE as defaults.
        /// </summary>
        protected override string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName, string addonVersion, string taskTriggerType, string taskStatus)
        {
            StringBuilder notificationMessageBuilder = new StringBuilder();
            notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.ExportPQDIFTask_ExportPQDIFTask_TaskExecutionSummary", "Task execution summary"));
            notificationMessageBuilder.AppendLine("");
            if (componentsNames != null && componentsNames.Count > 0)
            {
                notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.ExportPQDIFTask_ExportPQDIFTask_DeviceName", "Device Name: "));
                for (int i = 0; i < componentsNames.Count; i++)
                {
                    notificationMessageBuilder.AppendLine((i).ToString() + ") " + componentsNames[i]);
                }
                notificationMessageBuilder.AppendLine("");
            }
            notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task Name: ") + taskName);
            notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task Group: ") + FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
            notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task Type: ") + FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("ExportPQDIFTask_ExportPQDIFTask_PQDIF", TASK_TYPE));
            notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddonVersion", "Add-On version: ") + addonVersion);
            notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type: ") + taskTriggerType);
            notificationMessageBuilder.AppendLine(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result: ") + taskStatus);

            notificationMessageBuilder.AppendLine("");
            notificationMessageBuilder.AppendLine("- " + FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this e-mail!") + " -");
            return notificationMessageBuilder.ToString();
        }

        /// <summary>
        /// Serializes the request with PQZBinaryWriter, sends it synchronously through
        /// _binaryRequest and parses the reply. The "as" cast yields null when the parsed message
        /// is not a FENROBEXResponse, and any exception reaches the caller unchanged.
        /// </summary>
        protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {
            try
            {
                byte[] data = PQZBinaryWriter.WriteMessage(request);
                FENROBEXResponse response = PQZBinaryReader.ReadMessage(_binaryRequest.Invoke(data), null, false) as FENROBEXResponse;
                return response;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Event-triggered export. It writes one file per measurement point, holding
        /// high-resolution and waveform records for the task window and, when the triggering event
        /// can be found, an event-summary record.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            #region Get common configurations

            long startTimeTicks, endTimeTicks;
            PQZTimeSpan PQZOffset;
            double waitForDatainHours;
            string taskSelectedTimeZone;
            Dictionary<Guid, SystemElectricalMappingByTime> electricalSystemMappingPerComp;
            Dictionary<ComponentMeasurementPoint, string> componentMeasurementPointsToMeasurements;
            // In the event-triggered run, the event ID and the component ID string are read from
            // the configuration the server adds. Both are echoed back in
            // AdditionalData.
            long eventID = taskConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID);
            // The component ID string is kept raw for AdditionalData and parsed separately below.
            string debuggerProfilerID = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID);
            // The event identity is written into AdditionalData before any export work. Run
            // replaces it only when the events index has entries, and this path adds none to
            // _compToEventIDs.
            ConfigurationParameterAndValueContainer eventContainerData = new ConfigurationParameterAndValueContainer();
            eventContainerData.AddParamWithValue(StandardConfigurationEnum.RecordsProfiler_RecordStartTime, eventID);
            eventContainerData.AddParamWithValue(StandardConfigurationEnum.RecordsProfiler_SystemIndex, debuggerProfilerID);
            string eventContainerDataXML = PQZxmlWriter.WriteParameterAndValueContainer(eventContainerData);
            _taskState.AdditionalData = eventContainerDataXML;

            Guid selectedCompId = Guid.Empty;
            // A malformed or missing ID leaves selectedCompId as Guid.Empty, and
            // GetEventFromEventID is then called with that value.
            Guid.TryParse(debuggerProfilerID, out selectedCompId);
            bool isRawDataRequired = true;
            // The flag defaults to true when XMLRunOnlyOnTriggeredComponent is absent. It is
            // passed to GetCommonConfigurations as isOnlyOnTriggeredComponent, together with the
            // triggering component as the event source.
            if (!taskConfiguration.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(), FENROBEXType.BOOL),
                                                                                out isRawDataRequired))
            {
                isRawDataRequired = true;
            }
            GetCommonConfigurations(taskConfiguration, out startTimeTicks, out endTimeTicks, out PQZOffset, out waitForDatainHours, out electricalSystemMappingPerComp, out componentMeasurementPointsToMeasurements, isOnlyOnTriggeredComponent: isRawDataRequired, eventSourceID: selectedCompId);
            taskSelectedTimeZone = GetTaskSelectedTimeZone(taskConfiguration);

            // With no measurement points, or with an electrical mapping that fails validation, an
            // empty result is returned. Run treats an empty result as "Error while creating
            // files".
            if (componentMeasurementPointsToMeasurements == null || componentMeasurementPointsToMeasurements.Keys.Count == 0)
            {
                return new Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>>();
            }
            if (!ValidateMappingPerEachComp(componentMeasurementPointsToMeasurements, electricalSystemMappingPerComp))
            {
                return new Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>>();
            }

            // Both sets are read directly from the task configuration. The run is abandoned only
            // when both are empty, because either one alone is enough to produce records.
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> parametersOfHighResolutionPerResolutionData = TaskXMLUtility.ReadTaskResolutionParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskHighResForEvents));
            HashSet<MeasurementParameterBase> waveFormParametersResolution = TaskXMLUtility.ReadTaskParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskWaveForEvents));

            if (parametersOfHighResolutionPerResolutionData == null || parametersOfHighResolutionPerResolutionData.Count == 0)
            {
                if (waveFormParametersResolution == null || waveFormParametersResolution.Count == 0)
                {
                    return new Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>>();
                }
            }
            #endregion Get common configurations

            Dictionary<Guid, System.Tuple<string, System.Collections.Generic.List<string>>> result = new Dictionary<Guid, Tuple<string, List<string>>>();
            foreach (var compPointMeasurement in componentMeasurementPointsToMeasurements)
            {
                // GetOutputs returns the path list stored in result for this point, so adding to
                // it at the end of the loop is what records the file.
                List<string> outputs = GetOutputs(result, compPointMeasurement.Key, compPointMeasurement.Value);
                // Ticks are converted through PQZDateTime to the TicksTelroLor scale used for
                // record requests. For example, when start equals end at T, end becomes T +
                // 50,000,000, so the window is never empty.
                PQZDateTime startPQZTime = new PQZDateTime(startTimeTicks);
                long startTime = startPQZTime.TicksTelroLor;
                PQZDateTime endPQZTime = new PQZDateTime(endTimeTicks);
                long endTime = endPQZTime.TicksTelroLor;
                if (startTime >= endTime)
                {
                    endTime = startTime + MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
                }

                #region Exporting the eventsto PQDIF
                // Title takes the form "Event_<eventID>" using the translated caption.
                string recordsTitle = EVENT + "_" + eventID.ToString();

                // The file name uses the start time shifted by the configured offset and carries
                // the event ID. BuildOutput guarantees that the path did not exist when it was
                // chosen.
                string currentOutputFullName = BuildOutput(compPointMeasurement.Key.SelectedCompID, componentMeasurementPointsToMeasurements[compPointMeasurement.Key], startTimeTicks + PQZOffset.TicksTelroLor, eventID);
                // OpenOrCreate is used on a path BuildOutput has just checked does not exist, so a
                // new file is normally created.
                System.IO.FileStream fileStream = new System.IO.FileStream(currentOutputFullName, System.IO.FileMode.OpenOrCreate);

                // The engine takes over writing to this stream until DisposeComponentWriter is
                // called for the same point.
                _pqdifEngine.SetWritterForComponent(compPointMeasurement.Key, ref fileStream);
                // No low-resolution or energy sets are given on this path. The whole progress
                // budget of 100 is spread over the high-resolution groups and the waveform set.
                CreatePQDIFFile(100, recordsTitle, compPointMeasurement.Key,
                                compPointMeasurement.Key.FeederID, startTime, endTime, PQZOffset, waitForDatainHours, taskSelectedTimeZone, null
                                , parametersOfHighResolutionPerResolutionData
                                , waveFormParametersResolution, null, electricalSystemMappingPerComp[compPointMeasurement.Key.SelectedCompID]);
                // The event is fetched again so the summary can describe it. When it cannot be
                // found, the file holds only the records written above.
                EventBase currentEventBase = GetEventFromEventID(selectedCompId, eventID);
                if (currentEventBase != null)
                {
                    double remainingsProgress = 100;
                    recordsTitle = string.Empty;
                    PQZDateTime firstEventTime = new PQZDateTime(currentEventBase.StartTime.TicksTelroLor);
                    long eventFirstTime = firstEventTime.TicksTelroLor;
                    PQZDateTime eventLastPQZTime;
                    if (currentEventBase.EndTime == PQZDateTime.MinValue)
                    {
                        eventLastPQZTime = new PQZDateTime(currentEventBase.StartTime.TicksTelroLor);
                    }
                    else
                    {
                        eventLastPQZTime = new PQZDateTime(currentEventBase.EndTime.TicksTelroLor);
                    }
                    long eventLastTime = eventLastPQZTime.TicksTelroLor;
                    if (startTime >= endTime)
                    {
                        endTime = startTime + PQZTimeSpan.FromSeconds(1).TicksTelroLor;
                    }
                    try
                    {
                        // The summary covers the task window, not the event's own times. Its
                        // failures are swallowed, so a broken summary never discards the records
                        // already written to the file.
                        recordsTitle = EVENT_SUMMARY + "_" + eventID.ToString();
                        CreatePQDIFFileOfEventSummary(
                            persOfProgress: remainingsProgress, recordsTitle: recordsTitle, compPoint: compPointMeasurement.Key, feederNum: compPointMeasurement.Key.FeederID,
                            startTime: startTime, endTime: endTime, PQZOffset: PQZOffset, waitForDatainHours: waitForDatainHours, taskSelectedTimeZone: taskSelectedTimeZone, componentElectricalMap: electricalSystemMappingPerComp[compPointMeasurement.Key.SelectedCompID],
                            eventBase: currentEventBase);
                    }
                    catch
                    {
                        // do nothing
                    }
                }
                // Disposal errors are swallowed so that the path is still added to the outputs
                // below.
                try
                {
                    _pqdifEngine.DisposeComponentWriter(compPointMeasurement.Key);
                }
                catch
                {

                }


                #endregion

                //Finally adding the current output path to the results
                outputs.Add(currentOutputFullName);
            }

            return result;
        }

        /// <summary>
        /// Scheduled runs use the same per-window export as single runs. The window itself comes
        /// from GetCommonConfigurations.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            return RunSingleInstanceTask(taskConfiguration);
        }

        protected override System.Collections.Generic.Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            return RunSingleInstanceTask(taskConfiguration);
        }

        #endregion Abstract methods

        #region Inherited
        protected override string GetTaskGroup()
        {
            return TASK_GROUP;
        }

        protected override string GetTaskType()
        {
            return TASK_TYPE;
        }
        #endregion Inherited



        #region ITask interface Implementatin
        /// <summary>
        /// Runs the task async
        /// </summary>
        /// <param name="xmlConfiguration">The configuration xml</param>
        /// <remarks>This method should immediately run a new thread that should execute the task.
        ///          The new thread should run until it finishes,
        ///          when finished it should inform the observer that the task has finished using the event 'TaskStateChanged'.
        /// </remarks>
        public void RunAsync(string xmlConfiguration)
        {
            // LongRunning asks the scheduler for a dedicated thread, because Run performs the
            // whole export synchronously, including waits for data and server requests.
            Task.Factory.StartNew(() =>
            {
                this.Run(xmlConfiguration);
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Runs the task synced in current thread
        /// </summary>
        /// <param name="xmlConfiguration">The configuration xml</param>
        /// <remarks>This method should run until it that should execute the task.
        ///          The new thread should run until it finishes,
        ///          when finished it should inform the observer that the task has finished using the event 'TaskStateChanged'.
        /// </remarks>
        public void Run(string xmlConfiguration)
        {
            // Engine progress is forwarded into _taskState while the run is active, and the
            // handler is removed again before the final state raise.
            _pqdifEngine.ProgressChange += this.HanldeEngineProgressChange;
            Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>> endTaskResult = null;

            //activate run
            ConfigurationParameterAndValueContainer taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);

            // The directory returned here is kept locally and assigned to _outputDirectory only
            // after output delivery.
            string outputDirectory = SetOutputDirectory(taskConfiguration);

            // Computed before the try block so it is available when the success description is
            // chosen.
            bool isEventsOnlyRunning = IsEventsOnlyRunning(taskConfiguration);

            try
            {
                // A stop requested before the run starts ends it through HandleCancelled, which
                // raises the event itself.
                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }
                Guid selectedCompId = Guid.Empty;
                EventBase debuggerPkfEventsBase = null;
                long eventId;
                // Without an event ID in the configuration, eventId is -1, which marks
                // that no event was given.
                if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ID, out eventId))
                {
                    // The component ID is read only when an event ID exists. A malformed GUID
                    // leaves selectedCompId empty, which disables the start/end filter below.
                    string debuggerProfilerIDStr;
                    if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, out debuggerProfilerIDStr))
                    {
                        Guid.TryParse(debuggerProfilerIDStr, out selectedCompId);
                    }
                }
                else
                {
                    eventId = -1;
                }
                // A missing trigger-type byte is treated as a single-instance run.
                TaskTriggerType taskTriggerType = TaskTriggerType.SingleInstance;
                byte taskTriggerTypeByte;
                if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out taskTriggerTypeByte))
                {
                    taskTriggerType = (TaskTriggerType)taskTriggerTypeByte;
                }

                // The start/end filter applies only to ProfilerTriggered runs that name both an
                // event and a component, and only when the event is found.
                if (taskTriggerType == TaskTriggerType.ProfilerTriggered && eventId != -1 && selectedCompId != Guid.Empty)
                {
                    debuggerPkfEventsBase = GetEventFromEventID(selectedCompId, eventId);

                    if (debuggerPkfEventsBase != null)
                    {
                        // Both lets every event through. For example, with Start configured and an
                        // end event received, the task reports FinishedWithoutOutput at progress
                        // 100 and writes no file.
                        StartEventTriggerType startEventTriggerType = StartEventTriggerType.Both;
                        byte startEventTriggerTypeByte;
                        if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out startEventTriggerTypeByte))
                        {
                            startEventTriggerType = (StartEventTriggerType)startEventTriggerTypeByte;
                        }
                        if ((startEventTriggerType == StartEventTriggerType.Start && !EventsDataUtility.IsStartEvent(debuggerPkfEventsBase))
                            || (startEventTriggerType == StartEventTriggerType.End && EventsDataUtility.IsStartEvent(debuggerPkfEventsBase)))
                        {
                            string taskFinishedSuccessfully = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                            _taskState.Progress = 100;
                            HandleEngineStateChange(TaskStateCode.FinishedWithoutOutput, taskFinishedSuccessfully);
                            return;
                        }
                    }
                }

                //Performing each event's export task with according to the event data and requesting events export
                endTaskResult = RunExportTask(taskConfiguration);
                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }
                // A null or empty result is turned into an exception, so the outer catch reports
                // FinishedWithErrors.
                if (endTaskResult == null || endTaskResult.Count == 0)
                {
                    throw new Exception(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files."));
                }
                // Cleared only when delivery fails, which keeps the later success block from
                // overwriting the FinishedSuccessfullyFailToWriteOutput state set here.
                bool finishedSucceessfuly = true;
                try
                {
                    // An FTP path in the configuration selects FTP delivery; otherwise files go to
                    // the custom path. Either failure is reported as a delivery failure, not as a
                    // task error.
                    if (taskConfiguration.Contains(StandardConfigurationEnum.STD_TASK_FTP_PATH))
                    {
                        HandleFTPOutputRequests(taskConfiguration, endTaskResult);
                    }
                    else
                    {
                        HandleMoveFilesToCustomPath(taskConfiguration, endTaskResult);
                    }
                }
                catch (Exception)
                {
                    _taskState.Description = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedSuccessfulyFailToSaveOutputs", "Task finished successfuly fail to save the outputs");
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfullyFailToWriteOutput;
                    finishedSucceessfuly = false;
                }
                // Assigned after delivery, so later calls that build paths from _outputDirectory
                // see the directory chosen at the start of this run.
                _outputDirectory = outputDirectory;

                List<EventToOutputs> wrapperList = new List<EventToOutputs>();
                // For each component, every recorded event ID gets its own EventToOutputs entry,
                // and each entry lists all of that component's output files. For example, a
                // component with events 7 and 9 and one file F yields two entries, each listing F.
                foreach (var item in endTaskResult)
                {
                    List<EventToOutputs> innerWrapperList = new List<EventToOutputs>();
                    List<long> innerListOfEventIDs;
                    if (_compToEventIDs.TryGetValue(item.Key, out innerListOfEventIDs))
                    {
                        foreach (var eventID in innerListOfEventIDs)
                        {
                            innerWrapperList.Add(new EventToOutputs(item.Key, eventID, new List<string>()));
                        }
                    }
                    List<string> outputPaths = item.Value.Item2;
                    for (int i = 0; i < outputPaths.Count; i++)
                    {
                        string defaultFolderName;
                        // Without an FTP path, each file is moved into the default folder and the
                        // moved path replaces the list entry, so GetOutput and the index both
                        // point to the final location.
                        if (!(taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_PATH, out defaultFolderName)))
                        {
                            outputPaths[i] = MoveOutputFilesToDefaultFolder(outputDirectory, outputPaths[i]);
                        }
                        PQDIFOutput output = new PQDIFOutput(item.Key);
                        output.OutputFullName = outputPaths[i];
                        _outputs.Add(output);
                        foreach (EventToOutputs eventToOutput in innerWrapperList)
                        {
                            eventToOutput.OutputPath.Add(outputPaths[i]);
                        }
                    }
                    if (innerWrapperList.Count > 0)
                    {
                        wrapperList.AddRange(innerWrapperList);
                    }
                }
                if (wrapperList.Count > 0)
                {
                    // The events index replaces the AdditionalData written earlier, but only when
                    // at least one event was recorded.
                    _taskState.AdditionalData = WriteEventsIndexToOutpus(wrapperList);
                }

                string emailNotificationMessage = "";
                string smsNotificationMessage = "";
                string addonVersion = Assembly.GetAssembly(typeof(ExportPQDIFTask)).GetName().Version.ToString();
                // Component names for the notification are the measurement names stored as values
                // in the component map.
                Dictionary<ComponentMeasurementPoint, string> taskComponents = GetTaskComponents(taskConfiguration);
                List<string> componentsNames = new List<string>();
                foreach (ComponentMeasurementPoint comp in taskComponents.Keys)
                {
                    componentsNames.Add(taskComponents[comp]);
                }
                TaskTriggerType triggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);

                EventBase eventBase = null;
                string requestedEEC = string.Empty;
                PQZTimeSpan? offset = null;
                long startEvent;
                string selectedCompIdStr;
                // The event details are looked up only when both the event ID and the component ID
                // are configured. "new Guid" throws on a malformed string, which sends the run
                // into the outer catch.
                if (taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID, out startEvent)
                    && taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, out selectedCompIdStr))
                {
                    Guid debuggedProtocolId = new Guid(selectedCompIdStr);
                    HashSet<EventBase> events;
                    GetEventBySystemIndex(debuggedProtocolId, startEvent, out events, out requestedEEC);
                    if (events != null && events.Count > 0)
                    {
                        // Only the first event of the returned set is used, and the time offset is
                        // derived from its start time.
                        eventBase = events.First();
                        offset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(eventBase.StartTime.TicksTelroLor));
                    }
                }
                // The description passed here is whatever the state held before the success text
                // below, such as the delivery-failure text.
                GetEmailSMSNotificationMessage(componentsNames, _taskName, "1.0.0.49", triggerType, _taskState.Description, TASK_GROUP, TASK_TYPE, out emailNotificationMessage, out smsNotificationMessage, eventBase, requestedEEC, offset);


                _taskState.EmailNotificationMessage = emailNotificationMessage;
                _taskState.SMSNotificationMessage = smsNotificationMessage;
                // State and description are set after the notification messages are built. The
                // final raise after the catch publishes them together with the messages.
                if (finishedSucceessfuly)
                {
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfully;
                    if (isEventsOnlyRunning && endTaskResult.Count == 0)
                    {
                        _taskState.Description = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedSuccessfulyWithoutOutputs", "Task finished successfuly without outputs");
                    }
                    else
                    {
                        _taskState.Description = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedSuccessfuly", "Task finished successfuly");
                    }
                }
            }
            catch (Exception e)
            {
                // HandleException raises the event once with the parse-failure text. The generic
                // error text set next is then published by the final raise below.
                HandleException(e.Message);
                _taskState.StateCode = TaskStateCode.FinishedWithErrors;
                _taskState.Description = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedWithErrors", "Task finished with errors");
            }
            _pqdifEngine.ProgressChange -= this.HanldeEngineProgressChange;
            // A single final notification covers success, delivery failure and error. The early
            // returns above notify through their own helpers.
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Sets the state code and description together and raises TaskStateChanged once, without
        /// touching progress.
        /// </summary>
        private void HandleEngineStateChange(TaskStateCode taskStateCode, string stateDescription)
        {
            _taskState.StateCode = taskStateCode;
            _taskState.Description = stateDescription;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Sets the stop flag and asks the engine to stop, then reports success at once. Work in
        /// progress notices the flag only at its next check, so a server request already under way
        /// completes first.
        /// </summary>
        public IOperationStatus Stop()
        {
            _stopTask = true;
            if (_pqdifEngine != null)
            {
                _pqdifEngine.StopTask();
            }
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IOperationStatus Suspend()
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Resume()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks only the common configuration entries. Any non-empty missing-items text fails
        /// validation, prefixed with the translated "Missing : ".
        /// </summary>
        public IOperationStatus Validate(string xmlConfiguration)
        {
            ConfigurationParameterAndValueContainer taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);

            string missingValidation = ValidateCommonConfigurations(taskConfiguration);
            if (!string.IsNullOrEmpty(missingValidation))
            {
                return new OperationStatus(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Missing", "Missing : ") + missingValidation, OperationCode.Failed);
            }
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IOperationStatus Notify(string request)
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Notify(byte[] request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the list itself, which Run fills as it produces files.
        /// </summary>
        public IEnumerable<IOutput> GetOutput()
        {
            return _outputs;
        }

        public IEnumerable<Guid> GetProcessedComponents()
        {
            throw new NotImplementedException();
        }

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

        public void Dispose()
        {
        }

        #endregion ITask interface Implementatin

        #region Private Methods

        /// <summary>
        /// Returns true only for runs not triggered by the profiler whose configured output records
        /// are of the events-only type. A missing output description also yields false.
        /// </summary>
        private bool IsEventsOnlyRunning(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            if (taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE) ==
                (byte)TaskTriggerType.ProfilerTriggered)
            {
                return false;
            }
            OutputRecordsTypeData selectedOutpuTypeData = GetOutputRecordsData(taskConfiguration);
            if (selectedOutpuTypeData == null)
            {
                return false;
            }
            if (!(selectedOutpuTypeData is EventsOnlyOutputRecordsTypeData))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Single and scheduled export. For each measurement point, one file is opened, and the
        /// output type decides which of the three blocks below writes records into it. Each block
        /// runs only when the configured output data is of its type. The writer is then disposed
        /// and the path recorded.
        /// </summary>
        private Dictionary<Guid, Tuple<string, System.Collections.Generic.List<string>>> RunSingleInstanceTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {

            #region GetCommon Configurations

            long startTimeTicks, endTimeTicks;
            PQZTimeSpan PQZOffset;
            double waitForDatainHours;
            string taskSelectedTimeZone;
            Dictionary<Guid, SystemElectricalMappingByTime> electricalSystemMappingPerComp;
            Dictionary<ComponentMeasurementPoint, string> componentMeasurementPointsToMeasurements;
            // isOnlyOnTriggeredComponent is false here, so all configured points take part.
            GetCommonConfigurations(taskConfiguration, out startTimeTicks, out endTimeTicks, out PQZOffset, out waitForDatainHours, out electricalSystemMappingPerComp, out componentMeasurementPointsToMeasurements, isOnlyOnTriggeredComponent: false);
            taskSelectedTimeZone = GetTaskSelectedTimeZone(taskConfiguration);

            if (componentMeasurementPointsToMeasurements == null || componentMeasurementPointsToMeasurements.Keys.Count == 0)
            {
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            }


            if (!ValidateMappingPerEachComp(componentMeasurementPointsToMeasurements, electricalSystemMappingPerComp))
            {
                return new Dictionary<Guid, Tuple<string, List<string>>>();
            }
            #endregion GetCommon Configurations

            OutputRecordsTypeData outputTypesOfData = GetOutputRecordsData(taskConfiguration);
            Dictionary<Guid, Tuple<string, List<string>>> result = new Dictionary<Guid, Tuple<string, List<string>>>();
            foreach (ComponentMeasurementPoint componentMeasurementPointToMeasurement in componentMeasurementPointsToMeasurements.Keys)
            {
                // The list is installed before any export, so components with no written events
                // still appear with an empty list.
                List<long> innerListOfEventIDs = new List<long>();
                _compToEventIDs[componentMeasurementPointToMeasurement.SelectedCompID] = innerListOfEventIDs;
                List<string> outputs = GetOutputs(result, componentMeasurementPointToMeasurement, componentMeasurementPointsToMeasurements[componentMeasurementPointToMeasurement]);
                // No event ID is passed, so the file name carries only component, measurement and
                // start time.
                string currentOutputFullName = BuildOutput(componentMeasurementPointToMeasurement.SelectedCompID, componentMeasurementPointsToMeasurements[componentMeasurementPointToMeasurement], startTimeTicks + PQZOffset.TicksTelroLor);
                System.IO.FileStream fileStream = new System.IO.FileStream(currentOutputFullName, System.IO.FileMode.OpenOrCreate);
                _pqdifEngine.SetWritterForComponent(componentMeasurementPointToMeasurement, ref fileStream);

                #region Exporting Periodic type of data records

                // Periodic-only output. The whole block, including the optional summary, sits in
                // one try, so any failure skips the rest of the block but keeps the file and the
                // path.
                PeriodOnlyOutputRecordsTypeData eventsOnlyAndPeriodData = outputTypesOfData as PeriodOnlyOutputRecordsTypeData;
                if (eventsOnlyAndPeriodData != null)
                {
                    try
                    {
                        CreatePQDIFFile(100,
                            PERIODIC,
                            componentMeasurementPointToMeasurement,
                             componentMeasurementPointToMeasurement.FeederID, startTimeTicks, endTimeTicks, PQZOffset, waitForDatainHours, taskSelectedTimeZone,
                            eventsOnlyAndPeriodData.LowResolutionParameters,
                            eventsOnlyAndPeriodData.HighResolutionParameters,
                            eventsOnlyAndPeriodData.WaveformResolutionParameters,
                            eventsOnlyAndPeriodData.EnergyResolutionParameters,
                            electricalSystemMappingPerComp[componentMeasurementPointToMeasurement.SelectedCompID]);


                        List<EventClass> eventTypesList;
                        List<Tuple<EventClass, uint>> controllerEventTypesList;
                        long preMargin, postMargin;
                        // The summary depends on the event-log configuration. Without it, only the
                        // periodic records are written.
                        if (GetEventsToEventLogFromConfigurations(taskConfiguration, out eventTypesList, out controllerEventTypesList, out preMargin, out postMargin))
                        {
                            HashSet<EventBase> rangeEvents = GetEventsFromComponent(componentMeasurementPointToMeasurement.SelectedCompID, startTimeTicks, endTimeTicks, eventTypesList, controllerEventTypesList);
                            HashSet<EventClass> eventsToExport = new HashSet<EventClass>();
                            // Only TransientRMS, TransientRMSEnd, MinMaxEvent and MinMaxEventEnd
                            // classes qualify for the summary. For example, a request for Sag and
                            // TransientRMS with only Sag events in range writes no summary.
                            foreach (var item in controllerEventTypesList)
                            {
                                var eventType = item.Item1;
                                if (eventType == EventClass.TransientRMS ||
                                    eventType == EventClass.TransientRMSEnd ||
                                    eventType == EventClass.MinMaxEvent ||
                                    eventType == EventClass.MinMaxEventEnd)
                                {
                                    eventsToExport.Add(item.Item1);
                                }
                            }
                            foreach (var eventType in eventTypesList)
                            {
                                if (eventType == EventClass.TransientRMS ||
                                    eventType == EventClass.TransientRMSEnd ||
                                    eventType == EventClass.MinMaxEvent ||
                                    eventType == EventClass.MinMaxEventEnd)
                                {
                                    eventsToExport.Add(eventType);
                                }
                            }
                            if (rangeEvents.Any(x=>eventsToExport.Contains(x.Class)))
                            {
                                string recordsTitle = EVENT_SUMMARY;
                                                                
                                CreatePQDIFFileOfEventSummary(
                                    persOfProgress: 100, recordsTitle: recordsTitle, compPoint: componentMeasurementPointToMeasurement, feederNum: componentMeasurementPointToMeasurement.FeederID,
                                    startTime: startTimeTicks, endTime: endTimeTicks, PQZOffset: PQZOffset, waitForDatainHours: waitForDatainHours, taskSelectedTimeZone: taskSelectedTimeZone, componentElectricalMap: electricalSystemMappingPerComp[componentMeasurementPointToMeasurement.SelectedCompID],
                                    eventsToWrite: rangeEvents, eventClassToExport: eventsToExport);
                            }                            
                        }
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }
                }
                #endregion

                #region Exporting Event type of data records

                EventsOnlyOutputRecordsTypeData eventsOnlyData = outputTypesOfData as EventsOnlyOutputRecordsTypeData;
                if (eventsOnlyData != null)
                {
                    // Events-only output. Each event found in the task window becomes its own set
                    // of records, followed by an optional summary over the whole window.
                    HashSet<EventBase> rangeEvents = GetEventsFromComponent(componentMeasurementPointToMeasurement.SelectedCompID, startTimeTicks, endTimeTicks,
                        eventsOnlyData.RequestedEventsRecords, eventsOnlyData.RequestedCustomEvents);
                    double remainingsProgress;
                    remainingsProgress = 100d / rangeEvents.Count() + 1;
                    string recordsTitle = string.Empty;
                    List<EventBase> rangeEventsList = new List<EventBase>(rangeEvents);
                    for (int i = 0; i < rangeEventsList.Count; i++)
                    {

                        // An event without an end time, marked by PQZDateTime.MinValue, uses its
                        // start as its end. A non-positive span collapses to start, and
                        // CreatePQDIFRecord later adjusts the end through ValidateNumberOfPoints.
                        PQZDateTime firstEventTime = new PQZDateTime(rangeEventsList[i].StartTime.TicksTelroLor);
                        long startTime = firstEventTime.TicksTelroLor;
                        PQZDateTime endEventTime;
                        if (rangeEventsList[i].EndTime == PQZDateTime.MinValue)
                        {
                            endEventTime = new PQZDateTime(rangeEventsList[i].StartTime.TicksTelroLor);
                        }
                        else
                        {
                            endEventTime = new PQZDateTime(rangeEventsList[i].EndTime.TicksTelroLor);
                        }
                        long endTime = endEventTime.TicksTelroLor;
                        if (startTime >= endTime)
                        {
                            endTime = startTime;
                        }
                        try
                        {
                            // Each event record is titled "Event_<SystemIndex>", and the event
                            // itself is passed on so the engine can attach it to the record.
                            recordsTitle = EVENT + "_" + rangeEventsList[i].SystemIndex.ToString();
                            CreatePQDIFFile(remainingsProgress, recordsTitle, componentMeasurementPointToMeasurement,
                                componentMeasurementPointToMeasurement.FeederID, startTime, endTime, PQZOffset, waitForDatainHours, taskSelectedTimeZone, null,
                                eventsOnlyData.HighResolutionParameters, eventsOnlyData.WaveformResolutionParameters, null, electricalSystemMappingPerComp[componentMeasurementPointToMeasurement.SelectedCompID], rangeEventsList[i]);
                            // The ID is recorded only after the records were written without an
                            // exception. A failed event is skipped silently, and the loop moves on
                            // to the next one.
                            innerListOfEventIDs.Add(rangeEventsList[i].SystemIndex);
                        }
                        catch (Exception)
                        {
                            // do nothing
                        }
                    }
                    // The same qualifying-class rule as the periodic block applies here. The
                    // summary spans the whole task window and receives the full range set plus the
                    // qualifying classes.
                    try
                    {
                        HashSet<EventClass> eventsToExport = new HashSet<EventClass>();
                        foreach (var item in eventsOnlyData.RequestedCustomEvents)
                        {
                            var eventType = item.Item1;
                            if (eventType == EventClass.TransientRMS ||
                                eventType == EventClass.TransientRMSEnd ||
                                eventType == EventClass.MinMaxEvent ||
                                eventType == EventClass.MinMaxEventEnd)
                            {
                                eventsToExport.Add(item.Item1);
                            }
                        }
                        foreach (var eventType in eventsOnlyData.RequestedEventsRecords)
                        {
                            if (eventType == EventClass.TransientRMS ||
                                eventType == EventClass.TransientRMSEnd ||
                                eventType == EventClass.MinMaxEvent ||
                                eventType == EventClass.MinMaxEventEnd)
                            {
                                eventsToExport.Add(eventType);
                            }
                        }
                        if (rangeEvents.Any(x => eventsToExport.Contains(x.Class)))
                        { 
                            recordsTitle = EVENT_SUMMARY;
                            CreatePQDIFFileOfEventSummary(
                            persOfProgress: 100, recordsTitle: recordsTitle, compPoint: componentMeasurementPointToMeasurement, feederNum: componentMeasurementPointToMeasurement.FeederID,
                            startTime: startTimeTicks, endTime: endTimeTicks, PQZOffset: PQZOffset, waitForDatainHours: waitForDatainHours, taskSelectedTimeZone: taskSelectedTimeZone, componentElectricalMap: electricalSystemMappingPerComp[componentMeasurementPointToMeasurement.SelectedCompID],
                            eventsToWrite: rangeEvents, eventClassToExport: eventsToExport);
                        }
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }
                }

                #endregion Exporting Event type of data records

                #region Exporting Event and period type of data records

                // Periodic and events output. The periodic records come first, then one record set
                // per event, then the optional summary, all into the same file.
                PeriodicAndEventsOutputRecordsTypeData periodicAndEventData = outputTypesOfData as PeriodicAndEventsOutputRecordsTypeData;
                if (periodicAndEventData != null)
                {
                    HashSet<EventBase> rangeEvents = GetEventsFromComponent(componentMeasurementPointToMeasurement.SelectedCompID, startTimeTicks, endTimeTicks,
                        periodicAndEventData.EventsPart.RequestedEventsRecords, periodicAndEventData.EventsPart.RequestedCustomEvents);
                    double remainingsProgress;
                    remainingsProgress = 100d / rangeEvents.Count() + 1;
                    try
                    {
                        // A failure in the periodic part is swallowed, so the event records are
                        // still attempted.
                        CreatePQDIFFile(remainingsProgress,
                            PERIODIC,
                            componentMeasurementPointToMeasurement,
                             componentMeasurementPointToMeasurement.FeederID, startTimeTicks, endTimeTicks, PQZOffset, waitForDatainHours, taskSelectedTimeZone,
                             periodicAndEventData.PeriodicPart.LowResolutionParameters,
                             periodicAndEventData.PeriodicPart.HighResolutionParameters,
                             periodicAndEventData.PeriodicPart.WaveformResolutionParameters,
                             periodicAndEventData.PeriodicPart.EnergyResolutionParameters,
                             electricalSystemMappingPerComp[componentMeasurementPointToMeasurement.SelectedCompID]);
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }

                    List<EventBase> rangeEventsList = new List<EventBase>(rangeEvents);
                    string recordsTitle = string.Empty;
                    for (int i = 0; i < rangeEventsList.Count; i++)
                    {
                        PQZDateTime firstEventTime = new PQZDateTime(rangeEventsList[i].StartTime.TicksTelroLor);
                        long startTime = firstEventTime.TicksTelroLor;
                        PQZDateTime endEventTime;
                        if (rangeEventsList[i].EndTime == PQZDateTime.MinValue)
                        {
                            endEventTime = new PQZDateTime(rangeEventsList[i].StartTime.TicksTelroLor);
                        }
                        else
                        {
                            endEventTime = new PQZDateTime(rangeEventsList[i].EndTime.TicksTelroLor);
                        }
                        long endTime = endEventTime.TicksTelroLor;
                        if (startTime >= endTime)
                        {
                            endTime = startTime;
                        }
                        try
                        {
                            recordsTitle = EVENT + "_" + rangeEventsList[i].SystemIndex.ToString();
                            // Event records use only the events part's high-resolution and
                            // waveform sets. Low-resolution and energy are null, as on the
                            // events-only path.
                            CreatePQDIFFile(remainingsProgress, recordsTitle, componentMeasurementPointToMeasurement, componentMeasurementPointToMeasurement.FeederID, startTime, endTime,
                                PQZOffset, waitForDatainHours, taskSelectedTimeZone, null, periodicAndEventData.EventsPart.HighResolutionParameters,
                                periodicAndEventData.EventsPart.WaveformResolutionParameters, null, electricalSystemMappingPerComp[componentMeasurementPointToMeasurement.SelectedCompID], rangeEventsList[i]);
                            innerListOfEventIDs.Add(rangeEventsList[i].SystemIndex);
                        }
                        catch (Exception)
                        {
                            // do nothing
                        }
                    }
                    try
                    {
                        HashSet<EventClass> eventsToExport = new HashSet<EventClass>();
                        foreach (var item in periodicAndEventData.EventsPart.RequestedCustomEvents)
                        {
                            var eventType = item.Item1;
                            if (eventType == EventClass.TransientRMS ||
                                eventType == EventClass.TransientRMSEnd ||
                                eventType == EventClass.MinMaxEvent ||
                                eventType == EventClass.MinMaxEventEnd)
                            {
                                eventsToExport.Add(item.Item1);
                            }
                        }
                        foreach (var eventType in periodicAndEventData.EventsPart.RequestedEventsRecords)
                        {
                            if (eventType == EventClass.TransientRMS ||
                                eventType == EventClass.TransientRMSEnd ||
                                eventType == EventClass.MinMaxEvent ||
                                eventType == EventClass.MinMaxEventEnd)
                            {
                                eventsToExport.Add(eventType);
                            }
                        }
                        if (rangeEvents.Any(x => eventsToExport.Contains(x.Class)))
                        {
                            recordsTitle = EVENT_SUMMARY;
                            CreatePQDIFFileOfEventSummary(
                            persOfProgress: 100, recordsTitle: recordsTitle, compPoint: componentMeasurementPointToMeasurement, feederNum: componentMeasurementPointToMeasurement.FeederID,
                            startTime: startTimeTicks, endTime: endTimeTicks, PQZOffset: PQZOffset, waitForDatainHours: waitForDatainHours, taskSelectedTimeZone: taskSelectedTimeZone, componentElectricalMap: electricalSystemMappingPerComp[componentMeasurementPointToMeasurement.SelectedCompID],
                            eventsToWrite: rangeEvents, eventClassToExport: eventsToExport);
                        }
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }
                }

                #endregion Exporting Event and period type of data records

                // Disposal here sits outside any try, so a failure propagates to Run instead of
                // being swallowed.
                _pqdifEngine.DisposeComponentWriter(componentMeasurementPointToMeasurement);

                //Finally adding the current output path to the results
                outputs.Add(currentOutputFullName);

            }
            return result;
        }

        /// <summary>
        /// Returns the raw time-zone specifier XML, or null when it is not configured, and every
        /// record call passes it along unchanged.
        /// </summary>
        private string GetTaskSelectedTimeZone(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            string timezoneInformationXml;
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLRecordTimeSecifier, out timezoneInformationXml))
            {
                return timezoneInformationXml;
            }
            return null;
        }


        /// <summary>
        /// Builds a unique .pqd path in the current output directory. An event ID of 0 is dropped,
        /// while null or any other value passes through: 0 gives null, 42 gives 42, and null stays
        /// null.
        /// </summary>
        private string BuildOutput(Guid compID, string compVN, long startTimeTicks, long? eventID = null)
        {
            long? nullEventID = null;
            if (eventID != 0)
            {
                nullEventID = eventID;                
            }
            string fileName = BuildFileName(compID, _taskName, compVN, startTimeTicks, "pqd", nullEventID);
            // Each character in _specialCharNotAllowed becomes an underscore, and apostrophes are
            // then removed entirely.
            foreach (char newVar in _specialCharNotAllowed)
            {
                fileName = fileName.Replace(newVar, '_');
            }
            fileName = fileName.Replace("'", string.Empty);            
            string fullName = System.IO.Path.Combine(_outputDirectory, fileName);
            // GetNextFileFullName is applied repeatedly until the path names no existing file, so
            // an earlier export is never opened again.
            while (System.IO.File.Exists(fullName))
            {
                fullName = GetNextFileFullName(fullName);
            }
            return fullName;
        }

        /// <summary>
        /// Writes one batch of records to the component's current writer: one per low-resolution
        /// group, one per high-resolution group, one for the waveform set and one for the energy
        /// set, after waiting for the data to be available.
        /// </summary>
        private void CreatePQDIFFile(double persOfProgress, string recordsTitle, ComponentMeasurementPoint compPoint, UInt32 feederNum,
               long startTime, long endTime, PQZTimeSpan PQZOffset, double waitForDatainHours, string taskSelectedTimeZone,
               Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> lowResParameters,
               Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters,
               HashSet<MeasurementParameterBase> waveformResParameters,
               HashSet<MeasurementParameterBase> energyResParameters,
               SystemElectricalMappingByTime systemElectricalMappingByTime,
               EventBase eventBase = null)
        {
            // The progress divisor counts dictionary entries, meaning resolution groups, for the
            // low and high sets, and individual parameters for the waveform and energy sets. It
            // stays 0 only when every set is empty, and then no record and no division occurs.
            double numOfParameters = 0;

            if (lowResParameters != null && lowResParameters.Count > 0)
            {
                numOfParameters += lowResParameters.Count();
            }
            if (highResParameters != null && highResParameters.Count > 0)
            {
                numOfParameters += highResParameters.Count();
            }
            if (waveformResParameters != null && waveformResParameters.Count > 0)
            {
                numOfParameters += waveformResParameters.Count();
            }
            if (energyResParameters != null && energyResParameters.Count > 0)
            {
                numOfParameters += energyResParameters.Count();
            }

            if (_stopTask)
            {
                return;
            }

            // The parameters from the resolution groups and the waveform set are gathered into one
            // set for the availability wait.
            HashSet<MeasurementParameterBase> allParams = new HashSet<MeasurementParameterBase>();
            if (lowResParameters != null && lowResParameters.Count > 0)
            {
                foreach (HashSet<MeasurementParameterBase> eachLowTarray in lowResParameters.Values)
                {
                    foreach (MeasurementParameterBase eachLowT in eachLowTarray)
                    {
                        allParams.Add(eachLowT);
                    }
                }
            }
            if (highResParameters != null && highResParameters.Count > 0)
            {
                foreach (HashSet<MeasurementParameterBase> eachHighTarray in highResParameters.Values)
                {
                    foreach (MeasurementParameterBase eachHighT in eachHighTarray)
                    {
                        allParams.Add(eachHighT);
                    }
                }
            }
            if (waveformResParameters != null && waveformResParameters.Count > 0)
            {
                foreach (MeasurementParameterBase wavT in waveformResParameters)
                {
                    allParams.Add(wavT);
                }
            }
            if (_stopTask)
            {
                return;
            }

            #region Wait for Data
            // WaitForData is announced before the call, so observers see the waiting state while
            // it blocks. RequestingData follows once it returns.
            _taskState.StateCode = TaskStateCode.WaitForData;
            TaskStateChanged(this, _taskStateChangeEventArgs);
            this.WaitForData(compPoint.SelectedCompID, allParams, new PQZDateTime(startTime), new PQZDateTime(endTime), MIN_PERS_AVAILABLE_DATA, waitForDatainHours);
            #endregion Wait for Data
            if (_stopTask)
            {
                return;
            }

            _taskState.StateCode = TaskStateCode.RequestingData;
            TaskStateChanged(this, _taskStateChangeEventArgs);

            #region Exporting Base Data
            if (_stopTask)
            {
                return;
            }

            if (lowResParameters != null && lowResParameters.Count > 0)
            {
                try
                {
                    foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> eachLowTarray in lowResParameters)
                    {
                        // The title takes the form "<title> - Low resolution parameters
                        // <resolution description>", one record per resolution group.
                        string eachRecordTitle = recordsTitle + " - " + LOW_PARAMS_TITLE + " " + FENROBEX.Translator.EnumHelper.Description(eachLowTarray.Key);
                        // Low-resolution and energy records pass false for isForceBinaryData,
                        // while high-resolution and waveform records pass true.
                        CreatePQDIFRecord(eachRecordTitle, compPoint, feederNum, startTime, endTime, PQZOffset, taskSelectedTimeZone, false, eachLowTarray.Value, systemElectricalMappingByTime, eventBase);

                        // Each record adds the set's share of the budget. For example, with one
                        // low group, one high group and two waveform parameters, the divisor is 4,
                        // and the steps are 25, 25 and 50 for a budget of 100.
                        double proggressStep = (lowResParameters.Count() / (double)numOfParameters) * persOfProgress;

                        HanldeEngineProgressChange(proggressStep);
                    }
                }
                catch (Exception ex)
                {
                    // The failure is rethrown as an ArgumentException carrying only the original
                    // message, and callers catch it.
                    throw new ArgumentException(ex.Message);
                }
            }
            if (_stopTask)
            {
                return;
            }

            if (highResParameters != null && highResParameters.Count > 0)
            {
                try
                {
                    foreach (KeyValuePair<ResolutionTypeData, HashSet<MeasurementParameterBase>> eachHighTarray in highResParameters)
                    {
                        string eachRecordTitle = recordsTitle + " - " + HIGH_PARAMS_TITLE + " " + FENROBEX.Translator.EnumHelper.Description(eachHighTarray.Key);

                        CreatePQDIFRecord(eachRecordTitle, compPoint, feederNum, startTime, endTime, PQZOffset, taskSelectedTimeZone, true, eachHighTarray.Value, systemElectricalMappingByTime,  eventBase);

                        double proggressStep = (highResParameters.Count() / (double)numOfParameters) * persOfProgress;

                        HanldeEngineProgressChange(proggressStep);
                    }
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(ex.Message);
                }
            }
            if (_stopTask)
            {
                return;
            }

            if (waveformResParameters != null && waveformResParameters.Count > 0)
            {
                try
                {
                    string eachRecordTitle = recordsTitle + " - " + WAVEFORM_PARAMS_TITLE;
                    CreatePQDIFRecord(eachRecordTitle, compPoint, feederNum, startTime, endTime, PQZOffset, taskSelectedTimeZone, true, waveformResParameters, systemElectricalMappingByTime, eventBase);
                    double proggressStep = (waveformResParameters.Count() / (double)numOfParameters) * persOfProgress;

                    HanldeEngineProgressChange(proggressStep);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(ex.Message);
                }
            }
            if (_stopTask)
            {
                return;
            }

            if (energyResParameters != null && energyResParameters.Count > 0)
            {
                try
                {
                    string eachRecordTitle = recordsTitle + " - " + ENERGY_PARAMS_TITLE;
                    CreatePQDIFRecord(eachRecordTitle, compPoint, feederNum, startTime, endTime, PQZOffset, taskSelectedTimeZone, false, energyResParameters, systemElectricalMappingByTime, eventBase);

                    double proggressStep = (energyResParameters.Count() / (double)numOfParameters) * persOfProgress;
                    HanldeEngineProgressChange(proggressStep);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(ex.Message);
                }
            }
            if (_stopTask)
            {
                return;
            }
            #endregion Exporting Base Data
        }

        private void CreatePQDIFFileOfEventSummary(double persOfProgress, string recordsTitle, ComponentMeasurementPoint compPoint, UInt32 feederNum,
              long startTime, long endTime, PQZTimeSpan PQZOffset, double waitForDatainHours, string taskSelectedTimeZone,
              SystemElectricalMappingByTime componentElectricalMap,
              EventBase eventBase = null,
              HashSet<EventBase> eventsToWrite = null,
              HashSet<EventClass> eventClassToExport = null)

        {
            if (_stopTask)
            {
                return;
            }

            _taskState.StateCode = TaskStateCode.RequestingData;
            TaskStateChanged(this, _taskStateChangeEventArgs);

            #region Exporting Base Data
            if (_stopTask)
            {
                return;
            }

            // A single event is used only when it is a PQEvent. Any other eventBase falls to the
            // second branch, which passes only the set and class arguments.
            if (eventBase != null && eventBase is PQEvent)
            {
                try
                {
                    CreatePQDIFRecordForEventSummary(recordsTitle, compPoint, feederNum, startTime, endTime, PQZOffset, taskSelectedTimeZone, componentElectricalMap, eventBase as PQEvent);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(ex.Message);
                }
            }
            else
            {
                try
                {

                    CreatePQDIFRecordForEventSummary(recordsTitle, compPoint, feederNum, startTime, endTime, PQZOffset, taskSelectedTimeZone, componentElectricalMap,
                                        eventsToWrite: eventsToWrite, eventsToExport: eventClassToExport);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(ex.Message);
                }
            }
            #endregion Exporting Base Data
        }

        /// <summary>
        /// Requests configuration and data from the server for one parameter set over the given
        /// window, converts them into a records container and hands it to the engine as a single
        /// titled record.
        /// </summary>
        private void CreatePQDIFRecord(string recordTitle, ComponentMeasurementPoint compPoint, UInt32 feederNum,
                                                                    long startTime, long endTime, PQZTimeSpan PQZOffset, string taskSelectedTimeZone, bool isForceBinaryData,
                                                                    HashSet<MeasurementParameterBase> parameters,
                                                                    SystemElectricalMappingByTime componentElectricalMap, EventBase eventBase = null)
        {

            if (_stopTask)
            {
                return;
            }
            // Feeder and network details are applied to the parameters before they are sorted by
            // type, so the requests built below use the adjusted parameters.
            SetNetworkAccordingToFeederToParameters(componentElectricalMap, feederNum, parameters);
            if (_stopTask)
            {
                return;
            }
            List<FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter> netMeausrementParameters = new List<FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter>();
            List<FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter> chanMeasurementParameters = new List<FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter>();
            List<CustomMeasurementParameter> customMeasurementParameters = new List<CustomMeasurementParameter>();

            // Parameters are split into channel, network-feeder and custom lists. A parameter of
            // any other type is left out of the request.
            foreach (MeasurementParameterBase eachParam in parameters)
            {
                ChannelMeasurementParameter chanParameter = eachParam as ChannelMeasurementParameter;
                if (chanParameter != null)
                {
                    chanMeasurementParameters.Add(chanParameter);
                    continue;
                }
                NetworkFeederMeasurementParameter networkParameter = eachParam as NetworkFeederMeasurementParameter;
                if (networkParameter != null)
                {
                    netMeausrementParameters.Add(networkParameter);
                    continue;
                }
                CustomMeasurementParameter customParameter = eachParam as CustomMeasurementParameter;
                if (customParameter != null)
                {
                    customMeasurementParameters.Add(customParameter);
                    continue;
                }
            }

            if (_stopTask)
            {
                return;
            }

            if (_stopTask)
            {
                return;
            }

            #region Exporting Base Data
            InstantConfigurationRecord instConfFromSrv;
            BaseDataRecord baseDataRecordFromSrv;
            try
            {
                // The sync interval of the first parameter stands for the whole set.
                // ValidateNumberOfPoints may shorten endTime, which is passed by ref, and the
                // shorter window is used for all later requests.
                SyncInterval selectedGeneralResolutionCalculatorDataGeneralPresentation = parameters.First().SyncInterval;
                ValidateNumberOfPoints(startTime, ref endTime, parameters.First());
                List<ConfigurationParameterBase> preConfigurationListForTask;
                List<MeasurementParameterBase> dataRawRequestParameters;
                int numberOfPointsPerValue;
                // The three lists are turned into the pre-configuration list, the raw request
                // parameters and the points-per-value count, which GetConfAndDataRecordsFromServer
                // needs together.
                SetServerRequestConfigurations(netMeausrementParameters, chanMeasurementParameters, customMeasurementParameters, startTime, endTime, selectedGeneralResolutionCalculatorDataGeneralPresentation, componentElectricalMap, out preConfigurationListForTask, out dataRawRequestParameters, out numberOfPointsPerValue);

                if (_stopTask)
                {
                    return;
                }
                GetConfAndDataRecordsFromServer(compPoint.SelectedCompID, startTime, endTime, isForceBinaryData, dataRawRequestParameters, preConfigurationListForTask, numberOfPointsPerValue, out instConfFromSrv, out baseDataRecordFromSrv);
                if (_stopTask)
                {
                    return; 
                }
                // The configuration and data records are combined into one container, using the
                // offset and time zone so the engine writes correct timestamps.
                FENROBEXRecordsContainer pqRecordsContainerData = CreateStreamToConvert(startTime, endTime, PQZOffset, taskSelectedTimeZone, componentElectricalMap, instConfFromSrv, baseDataRecordFromSrv);
                if (_stopTask)
                {
                    return;
                }
                // create PQDIF file
                string recordNameConfiguration = CreateRecordNameConfiguration( recordTitle);

                List<string> outputs = null;
                // The record name configuration carries the title and task name, and the event,
                // when given, is attached to the record.
                _pqdifEngine.CreatePQDIFFileFromPQZ(compPoint, recordNameConfiguration, pqRecordsContainerData, out outputs, eventBase);
            }
            catch (Exception ex)
            {
                baseDataRecordFromSrv = null;
                instConfFromSrv = null;
                throw new ArgumentException(ex.Message);
            }

            #endregion Exporting Base Data
        }

        /// <summary>
        /// Writes an event-summary record. Only the instant configuration is requested from the
        /// server, with an empty pre-configuration list and no data record. The engine receives
        /// either a single PQEvent or the event set with the classes to export.
        /// </summary>
        private void CreatePQDIFRecordForEventSummary(string recordTitle, ComponentMeasurementPoint compPoint, UInt32 feederNum,
         long startTime, long endTime, PQZTimeSpan PQZOffset, string taskSelectedTimeZone, SystemElectricalMappingByTime componentElectricalMap, PQEvent eventBase = null,
         HashSet<EventBase> eventsToWrite=null, HashSet<EventClass> eventsToExport=null
         )
        {

            if (_stopTask)
            {
                return;
            }

            if (_stopTask)
            {
                return;
            }

            #region Exporting Base Data
            try
            {
                List<ConfigurationParameterBase> preConfigurationListForTask = new List<ConfigurationParameterBase>();

                if (_stopTask)
                {
                    return;
                }
                InstantConfigurationRecord instConfFromSrv;
                GetConfAndDataRecordsFromServerForEventSummary(compPoint.SelectedCompID, startTime, endTime, preConfigurationListForTask, out instConfFromSrv);
                if (_stopTask)
                {
                    return;
                }
                FENROBEXRecordsContainer pqRecordsContainerData = CreateStreamToConvertForEventSummary(startTime, endTime, PQZOffset, taskSelectedTimeZone, componentElectricalMap, instConfFromSrv);
                // create PQDIF file
                string recordNameConfiguration = CreateRecordNameConfiguration(recordTitle);

                List<string> outputs = null;
                _pqdifEngine.CreatePQDIFFileFromPQZForEventSummary(compPoint, recordNameConfiguration, pqRecordsContainerData, out outputs, eventBase, eventsToWrite, eventsToExport);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(ex.Message);
            }

            #endregion Exporting Base Data
        }

        /// <summary>
        /// Packs the record title and the task name into a small configuration XML, which the
        /// engine receives as the record name.
        /// </summary>
        private string CreateRecordNameConfiguration(string recordTitle)
        {
            ConfigurationParameterAndValueContainer recordConfigurationData = new ConfigurationParameterAndValueContainer();
            recordConfigurationData.AddParamWithValue(StandardConfigurationEnum.RecordTitle, recordTitle);
            recordConfigurationData.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, _taskName);
            string recordNameConfiguration = PQZxmlWriter.WriteParameterAndValueContainer(recordConfigurationData);
            return recordNameConfiguration;
        }

        /// <summary>
        /// The events and both margins are read from the nested events-to-records container the
        /// wizard writes.
        /// </summary>
        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<FENROBEX.Data.Events.Enums.EventClass> eventsToRecordsList, out List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            ConfigurationParameterAndValueContainer eventsDetailsContainerConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventToRecordsParameters));
            // The selected-events string yields the standard event classes and the custom events,
            // each custom event being an (EventClass, uint) pair.
            EventXMLUtility.ReadEventsAndCustomEVents(eventsDetailsContainerConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS), out eventsToRecordsList, out customEvents);
            preMargin = eventsDetailsContainerConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent);
            postMargin = eventsDetailsContainerConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent);
        }

        /// <summary>
        /// Reads the high-resolution groups and the waveform set for event records, plus the
        /// waveform resolution type. Any byte value casts to ResolutionTypeData, because C# enum
        /// casts do not check range.
        /// </summary>
        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {


            string highResResolutionParametersForEventClasses = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskHighResForEvents);
            highResParameters = TaskXMLUtility.ReadTaskResolutionParameters(highResResolutionParametersForEventClasses);
            string waveFormParamtersForEventClasses = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskWaveForEvents);

            waveformResParameters = TaskXMLUtility.ReadTaskParameters(waveFormParamtersForEventClasses);
            byte resolutionOfWaveforms = taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskWaveEventsResType);
            waveformResParametersType = (ResolutionTypeData)resolutionOfWaveforms;
        }
        #endregion Private Methods
    }
}
