/*
 * Runs a notification task for one stored event. Run reads the task's XML configuration and sends
 * one binary request for three things: the event, the component's electrical map and name, and the
 * event-name table. From these it builds an HTML e-mail and a plain-text SMS that describe the
 * event. HandleTaskNotifications reads the recipient lists, fetches the global SMTP and
 * serial-modem settings in a second request, and sends through SendMail and SendSMS. Progress and
 * outcome are reported by editing one shared NotificationTaskState and raising TaskStateChanged
 * with the same args object each time, while several export-related overrides inherited from
 * ExportDataBaseTask throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FENROBEX.AddOn.Views;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Notifications;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data;
using FENROBEX.Security;
using FENROBEX.Translator;
using FENROBEX.SMS;
using System.IO;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Events.Filters;
using FENROBEX.PQZxml;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Measurements;
using FENROBEX.PQZBinary;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using TelroLor;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;
using System.IO.Ports;
using System.Net.Mail;
using System.Net;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Tasks.NotificationTask.Data;
using IOperationStatus = FENROBEX.AddOn.Views.Tasks.IOperationStatus;
using Parity = System.IO.Ports.Parity;
using StopBits = System.IO.Ports.StopBits;
using BaudRate = FENROBEX.SMS.BaudRate;
using DataBits = FENROBEX.SMS.DataBits;
using FlowControl = FENROBEX.SMS.FlowControl;

namespace FENROBEX.Tasks.NotificationTask
{
    /// <summary>
    /// Implements ITask on top of ExportDataBaseTask. From the ITask surface, Run, RunAsync, Stop,
    /// Validate and GetOutput do real work. Suspend, Resume, both Notify overloads,
    /// GetProcessedComponents and both Request overloads throw NotSupportedException, and Dispose
    /// is empty.
    /// </summary>
    public class NotificationTask : ExportDataBaseTask, ITask, IDisposable
    {
        #region Constants

        /// <summary>
        /// Returned by GetTaskType and used as the fallback text for the task type line in
        /// CreateDefaultNotificationMessage.
        /// </summary>
        private const string TASK_TYPE = "Notification";
        /// <summary>
        /// Returned by GetTaskGroup and used as the fallback text for the task group line in
        /// CreateDefaultNotificationMessage.
        /// </summary>
        private const string TASK_GROUP = "Control";

        /// <summary>
        /// These two values reach the base class only through the LocalAssemblyName and
        /// LocalDefaultLanguageResourcePathInAssembly overrides below.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.NotificationMessage.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.NotificationMessage.Messages.FENROBEXClient.xml";
        /// <summary>
        /// SendMail uses this as the From address when the configured STD_EMAIL_FROM value is null
        /// or empty.
        /// </summary>
        private const string DEFAULT_MAIL_SENDER = "NOREPLY@MAILER.EXAMPLE";

        #endregion

        #region Properties
        #region Override Properties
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
        #endregion



        #endregion

        #region Members
        /// <summary>
        /// Created empty in the constructor. It is exposed by GetOutput, and SendMail attaches its
        /// entries when attachments are enabled in the settings.
        /// </summary>
        private List<NotificationOutput> _outputs;
        /// <summary>
        /// The single state object for the task. Every status change edits it in place and then
        /// raises TaskStateChanged.
        /// </summary>
        private NotificationTaskState _taskState;
        /// <summary>
        /// Built once around _taskState, so every raise passes the same args instance. Handlers see
        /// whatever the state fields hold at the moment they read them.
        /// </summary>
        private TaskStateChangendArgs _taskStateChangeEventArgs;
        /// <summary>
        /// Holds the culture name that Run reads from WorkstationCultureDateTimeFormat.
        /// GetValueWithUnit formats numbers with it and falls back to CultureInfo.CurrentCulture
        /// when it is empty.
        /// </summary>
        private string _culture;
        #endregion
        #region Constructors
        /// <summary>
        /// Stores the four server request delegates in base-class fields. Of these, this class
        /// itself calls only _binaryRequest, through RequestBinaryFromServer.
        /// </summary>
        public NotificationTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest,
    Func<string, string> xmlRequest, Guid taskID, string taskName)
        {
            this._binaryAsyncRequest = binaryAsyncRequest;
            this._xmlAsyncRequest = xmlAsyncRequest;
            this._binaryRequest = binaryRequest;
            this._xmlRequest = xmlRequest;
            this._taskId = taskID;
            this._taskName = taskName;
            // The state and its event args are created here and never replaced, so a subscriber
            // can keep a reference to the args object.
            this._taskState = new NotificationTaskState(taskID, taskName);
            this._taskStateChangeEventArgs = new TaskStateChangendArgs(this._taskState);
            this._outputs = new List<NotificationOutput>();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Throws NotSupportedException; this task does not derive measurement parameters from a
        /// configuration.
        /// </summary>
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();



        }

        /// <summary>
        /// Every server call in this class goes through this override, which routes to the
        /// synchronous binary path below.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return RequestBinaryFromServer(request);
        }

        /// <summary>
        /// The event-log selection is stored as a nested XML string under
        /// XMLTaskEventLogParameters. It is parsed into its own container and decoded by the base
        /// GetEventsLogFromContainer.
        /// </summary>
        protected override bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            // The out parameters are given empty lists and zero margins first, so they hold
            // defined values when the key is absent and the method returns false.
            preMargin = 0;
            postMargin = 0;

            eventsList = new List<EventClass>();
            customEvents = new List<Tuple<EventClass, uint>>();

            string eventlogConfiguration;
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventLogParameters, out eventlogConfiguration))
            {
                ConfigurationParameterAndValueContainer container = PQZxmlReader.ReadConfigurationAndValueContainer(eventlogConfiguration);
                return this.GetEventsLogFromContainer(container, out eventsList, out customEvents, out preMargin, out postMargin);
            }
            return false;
        }

        /// <summary>
        /// Marks the task FinishedWithErrors, prefixes the translated failure text to the message
        /// and raises TaskStateChanged at once. In Run's catch block the description is overwritten
        /// right after this call and the event is raised again, so subscribers get two
        /// notifications for one failure.
        /// </summary>
        protected override void HandleException(string exceptionMessage)
        {
            this._taskState.StateCode = TaskStateCode.FinishedWithErrors;
            this._taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToRunTask", "Fail to run task : ") + exceptionMessage;
            this.TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Adds the increment to the running progress and caps the total at 100. For example, 95
        /// plus 10 gives 105, which is stored as 100. There is no lower bound, so negative values
        /// pass through.
        /// </summary>
        protected override void HanldeEngineProgressChange(double engineProgress)
        {
            this._taskState.Progress += engineProgress;
            if (this._taskState.Progress > 100)
                this._taskState.Progress = 100;
            this.TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Throws NotSupportedException.
        /// </summary>
        protected override string GetAssemblyDirectoryName()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Builds a plain-text execution summary. Component names are numbered from zero, so a list
        /// of two names prints "0) A" and "1) B". A null or empty list skips that block. The group
        /// and type lines use the translation keys shown, with TASK_GROUP and TASK_TYPE as the
        /// default text.
        /// </summary>
        protected override string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName, string addonVersion, string taskTriggerType, string taskStatus)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
            sb.AppendLine("");

            if (componentsNames != null && componentsNames.Count > 0)
            {
                sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name: "));
                for (int i = 0; i < componentsNames.Count; i++)
                {
                    sb.AppendLine(i + ") " + componentsNames[i]);
                }
                sb.AppendLine("");

            }

            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name: ") + taskName);
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group: ") + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task Type: ") + TranslationManager.Instance.TranslateOrSetDefault("ExportComtradeTask_ExportComtradeTask_Comtrade", TASK_TYPE));
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddonVersion", "Add-On version: ") + addonVersion);
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type: ") + taskTriggerType);
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result: ") + taskStatus);
            sb.AppendLine("");
            sb.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this e-mail!") + " -");

            return sb.ToString();
        }
        /// <summary>
        /// No protocol mapping is passed either way. The request is serialized, sent synchronously
        /// through the binary delegate, and the reply is read back as an FENROBEXResponse. A reply
        /// of another type comes back as null.
        /// </summary>
        protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {
            ProtocolMapping mapping = null;
            try
            {
                byte[] array = PQZBinaryWriter.WriteMessage(request, mapping);
                return PQZBinaryReader.ReadMessage(this._binaryRequest(array), mapping, false) as FENROBEXResponse;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The three export run paths of the base class throw NotSupportedException in this task;
        /// Run does its own processing instead.
        /// </summary>
        protected override Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }

        protected override Dictionary<Guid, Tuple<string, List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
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
        /// Reads the waveform-resolution parameter list and the selected resolution. The resolution
        /// is stored as a byte and cast to ResolutionTypeData. ValidatePeriodicOnlyParameters
        /// checks that both keys are present. Only the parameter set and the resolution are passed
        /// on; the other constructor arguments are null.
        /// </summary>
        protected override PeriodOnlyOutputRecordsTypeData CreatePeriodOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            HashSet<MeasurementParameterBase> highResParameters = TaskXMLUtility.ReadTaskParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS));
            ResolutionTypeData resType = (ResolutionTypeData)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED);
            return new PeriodOnlyOutputRecordsTypeData(null, null, highResParameters, null, resType, null);

        }

        /// <summary>
        /// Combines the selected events and margins from GetEventsDataFromConfigurations with the
        /// parameter sets from GetEventsParametersFromConfigurations. In this class the second call
        /// always yields nulls, so the waveform parameters and their resolution type passed on are
        /// null. The highResParameters dictionary is not passed on.
        /// </summary>
        protected override EventsOnlyOutputRecordsTypeData CreateEventsOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            List<EventClass> eventsToRecordsList;
            List<Tuple<EventClass, uint>> customEvents;
            long preMargin;
            long postMargin;
            GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordsList, out customEvents, out preMargin, out postMargin);

            HashSet<MeasurementParameterBase> waveformResParameters;
            ResolutionTypeData? waveformResParametersType;
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters;
            GetEventsParametersFromConfigurations(taskConfiguration, out highResParameters, out waveformResParameters, out waveformResParametersType);
            return new EventsOnlyOutputRecordsTypeData(eventsToRecordsList, customEvents, preMargin, postMargin, null, waveformResParameters, waveformResParametersType);
        }

        /// <summary>
        /// Throws NotSupportedException.
        /// </summary>
        protected override PeriodicAndEventsOutputRecordsTypeData CreatePeriodicAndEventsOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Starts Run on a task created with LongRunning and returns at once; the Task object is
        /// not kept. The caller learns the outcome only through TaskStateChanged. An exception
        /// thrown outside Run's try block stays inside that discarded Task.
        /// </summary>
        public void RunAsync(string xmlConfiguration)
        {
            Task.Factory.StartNew(() => this.Run(xmlConfiguration), TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// Processes one notification request end to end. Parsing the configuration and setting the
        /// time format happen before the try block, so a failure there propagates with no state
        /// event. Every early exit inside the try sets progress to 100 and raises TaskStateChanged
        /// itself. The success, invalid-event and exception paths fall through to the single raise
        /// at the end. A handler must be attached before calling, because the event is invoked
        /// directly.
        /// </summary>
        public void Run(string xmlConfiguration)
        {
            ConfigurationParameterAndValueContainer taskConfigContainer = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
            // When the culture key is absent, the time format provider is left unchanged.
            if (taskConfigContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.WorkstationCultureDateTimeFormat, out _culture))
            {
                LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(_culture);
            }
            try
            {
                // This is the first of three cancellation checks: before any server work, after
                // the messages are built, and after they are sent.
                if (this._stopTask)
                {
                    HandleCancelled();
                    return;
                }

                // A component id that is not a valid Guid string makes new Guid throw. The catch
                // block then ends the task with FinishedWithErrors.
                long eventId = taskConfigContainer.GetConfigurationValue<long>(StandardConfigurationEnum.EVENT_ID);
                string compIdStr = taskConfigContainer.GetConfigurationValue<string>(StandardConfigurationEnum.EVENT_COMPONENT_ID);
                Guid compId = new Guid(compIdStr);

                // An id of 0 is treated as an event that is not stored in the database. The task
                // logs the id, component and local time, ends with FinishedWithErrors at progress
                // 100, and never contacts the server.
                if (eventId == 0)
                {
                    WriteLog(string.Format("Invalid ID {0} Source {1} Time {2}", eventId, compIdStr, DateTime.Now.ToLongTimeString()), System.Diagnostics.EventLogEntryType.Error);
                    this._taskState.StateCode = TaskStateCode.FinishedWithErrors;
                    this._taskState.Description = "Cannot run task on event that not stored in database";
                    this._taskState.Progress = 100;
                    this.TaskStateChanged(this, _taskStateChangeEventArgs);
                    return;
                }

                #region Request event and system configraations
                // One request carries three records, and the response is read back by position:
                // index 0 is the event, 1 the component's instant configuration and 2 the
                // operation result. If the order of the AddRecord calls below changes, the
                // GetRecord indexes must change to match.
                FENROBEXRequest request = new FENROBEXRequest();

                FiltersGroupContainer innerGroupsCont = new FiltersGroupContainer();

                // The filter group selects a single event by its system index, which is the id
                // read from the configuration.
                FiltersGroup innerFilterGroup = new FiltersGroup();
                SystemIndexFilter systemIndexFilter = new SystemIndexFilter();
                systemIndexFilter.AddSingleValue(eventId);
                innerFilterGroup.AddFilter(systemIndexFilter);
                innerGroupsCont.AddFilterGroup(innerFilterGroup);


                // The start and end bounds span the whole long range, so only the system-index
                // filter limits which event comes back.
                GetEventsRecord eventRecord = new GetEventsRecord(compId,
                    long.MinValue,
                    long.MaxValue,
                    EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE,
                    1,
                    LimitTypeEnum.None,
                    SegmentationTypeEnum.None,
                    innerGroupsCont);

                // Asks for the component's electrical map, which later turns feeder numbers into
                // names, and for its display name.
                GetInstantConfigurationRecord getSystemConfigRecord = new GetInstantConfigurationRecord(compId);
                getSystemConfigRecord.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP, FENROBEXType.STRING));
                getSystemConfigRecord.AddCnfiguration(new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING));

                ConfigurationParameterAndValueContainer emptyChildConfig = new ConfigurationParameterAndValueContainer();
                // The operation returns the table of event configuration ids and names that is
                // used below to label PQEvent notifications.
                OperationRequestRecord operationRecord = new OperationRequestRecord(compId, OperationType.GetEventNameAndConfigIDFromUnit, emptyChildConfig);

                request.AddRecord(eventRecord);
                request.AddRecord(getSystemConfigRecord);
                request.AddRecord(operationRecord);

                FENROBEXResponse response = RequestFromServer(request);

                // Records are cast with as. An unexpected record type therefore causes a
                // NullReferenceException on first use, which the catch block turns into
                // FinishedWithErrors.
                EventsRecord receivedEventRecord = response.GetRecord(0) as EventsRecord;

                // An empty container means the server returned no data for this id. The task logs
                // it and ends with FinishedWithErrors at progress 100.
                if (receivedEventRecord.GetEventsContainer().Count == 0)
                {
                    this._taskState.StateCode = TaskStateCode.FinishedWithErrors;
                    WriteLog(string.Format("Cannot run task on event with id {0} , no data arrived for this event", eventId), System.Diagnostics.EventLogEntryType.Error);
                    this._taskState.Description = string.Format("Cannot run task on event with id {0} , no data arrived for this event", eventId);
                    this._taskState.Progress = 100;
                    this.TaskStateChanged(this, _taskStateChangeEventArgs);
                    return;

                }

                // Only the first returned event is used.
                EventBase ev = receivedEventRecord.GetEventsContainer().First();
                InstantConfigurationRecord getSystemConfigResponse = response.GetRecord(1) as InstantConfigurationRecord;
                SystemElectricalMap electricalMap = new SystemElectricalMap(getSystemConfigResponse.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP));
                string compName = getSystemConfigResponse.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME);

                // The offset is computed from the event's original start time and then added to
                // both ends, so start and end shift by the same amount.
                PQZTimeSpan offsetFromConfiguration = this.GetOffsetFromConfigurations(taskConfigContainer, ev.StartTime);

                ev.StartTime = ev.StartTime + offsetFromConfiguration;
                ev.EndTime = ev.EndTime + offsetFromConfiguration;

                #endregion

                #region Create and send notification messages
                OperationResponseRecord operationResponse = response.GetRecord(2) as OperationResponseRecord;
                ListValuesContainer<string> eventsNameList;
                operationResponse.OperationConfigurationResult.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID_AND_NAME, out eventsNameList);
                //Create a dictionary for fast search event id to its display name
                IEnumerable<Tuple<int, string, EventClass, AggregationEnum, bool>> spaceDelimitedData = EventsDataUtility.ParseEventsCodeAndNames(eventsNameList);
                Dictionary<int, string> eventIdToName = new Dictionary<int, string>();
                foreach (var singleEvent in spaceDelimitedData)
                {
                    // Assigning through the indexer lets a later entry with the same id replace an
                    // earlier one instead of throwing, as Add would.
                    eventIdToName[singleEvent.Item1] = singleEvent.Item2;
                }

                // Only PQEvent instances get the time validity check below; events of any other
                // type keep isValid true.
                PQEvent pqEv = ev as PQEvent;
                bool isValid = true;

                if (pqEv != null) //Event is PQEvent type
                {
                    // Rejects an end before the start, and either time equal to the PQZDateTime
                    // minimum or maximum. The check runs after the offset has been added to both
                    // times. An event that fails gets no message and no state code from this
                    // method; only the final TaskStateChanged at the end of Run is raised.
                    if (pqEv.EndTime < pqEv.StartTime
                       || pqEv.EndTime == TelroLor.PQZDateTime.MinValue
                       || pqEv.EndTime == TelroLor.PQZDateTime.MaxValue
                       || pqEv.StartTime == TelroLor.PQZDateTime.MinValue
                       || pqEv.StartTime == TelroLor.PQZDateTime.MaxValue)
                    {
                        isValid = false;
                    }
                }


                if (isValid)
                {
                    // Both texts are built before the second cancellation check, so a stop
                    // requested during formatting is still honoured before anything is sent.
                    string msgEmailTemp = CreateEventNotificationMessageEmail(ev, compName, electricalMap, eventIdToName);
                    string msgSMSTemp = CreateEventNotificationMessageSMS(ev, compName, electricalMap, eventIdToName);

                    if (this._stopTask)
                    {
                        HandleCancelled();
                        return;
                    }

                    string notificationErrMsg;
                    // On false, the combined e-mail and SMS error text becomes the task
                    // description.
                    if (!HandleTaskNotifications(taskConfigContainer, msgEmailTemp, msgSMSTemp, out notificationErrMsg))
                    {
                        this._taskState.StateCode = TaskStateCode.FinishedWithErrors;
                        this._taskState.Description = notificationErrMsg;
                        this._taskState.Progress = 100;
                        this.TaskStateChanged(this, _taskStateChangeEventArgs);
                        return;
                    }

                    // A stop requested while sending reports Cancelled, even though the messages
                    // may already have gone out.
                    if (this._stopTask)
                    {
                        HandleCancelled();
                        return;
                    }
                    // Progress is not set to 100 on this path; it keeps the value accumulated
                    // through HanldeEngineProgressChange.
                    this._taskState.StateCode = TaskStateCode.FinishedSuccessfully;
                    this._taskState.Description = EnumHelper.Description(TaskStateCode.FinishedSuccessfully);

                }
                #endregion
            }
            catch (Exception exc)
            {
                HandleException(exc.Message);
                this._taskState.StateCode = TaskStateCode.FinishedWithErrors;
                this._taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedWithErrors", "Task finished with errors"); ;
            }

            // This single raise serves the success path, the invalid-event path and the exception
            // path.
            this.TaskStateChanged(this, _taskStateChangeEventArgs);

        }

        /// <summary>
        /// Only sets _stopTask and reports success at once. Run notices the flag at its next check,
        /// so a stop during a server request or a send takes effect after that call returns.
        /// </summary>
        public IOperationStatus Stop()
        {
            this._stopTask = true;
            return new OperationStatus("", OperationCode.Successfull);
        }

        public IOperationStatus Suspend()
        {
            throw new NotSupportedException();
        }

        public IOperationStatus Resume()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Parses the XML and delegates to the base ValidateCommonConfigurations. A non-empty
        /// result names what is missing and is returned with OperationCode.NotDefined; otherwise
        /// the status is Successfull with an empty message. Parse errors are not caught here.
        /// </summary>
        public IOperationStatus Validate(string xmlConfiguration)
        {
            ConfigurationParameterAndValueContainer config = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
            string missingConfigurations = ValidateCommonConfigurations(config);
            if (!string.IsNullOrEmpty(missingConfigurations))
            {
                return new OperationStatus(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Missing", "Missing : ") + missingConfigurations, OperationCode.NotDefined);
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
        /// Returns the live list rather than a copy, so callers see later changes to it.
        /// </summary>
        public IEnumerable<IOutput> GetOutput()
        {
            return this._outputs;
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

        #endregion

        #region Events
        /// <summary>
        /// Raised with the shared _taskStateChangeEventArgs on every state change.
        /// </summary>
        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;
        #endregion

        #region IDisposable Methods

        /// <summary>
        /// Empty; nothing is released here.
        /// </summary>
        public void Dispose()
        {

        }
        #endregion

        /// <summary>
        /// Marks the task Cancelled, sets progress to 100 and raises TaskStateChanged. Every caller
        /// returns right after this call.
        /// </summary>
        protected void HandleCancelled()
        {
            this._taskState.StateCode = TaskStateCode.Cancelled;
            this._taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
            this._taskState.Progress = 100;
            this.TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Returns the name of the first missing required key, or null when both are present. The
        /// selected resolution is checked before the parameter list.
        /// </summary>
        protected override string ValidatePeriodicOnlyParameters(ConfigurationParameterAndValueContainer configs)
        {
            if (!configs.Contains(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED))
                return StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED.ToString();
            if (!configs.Contains(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS))
                return StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS.ToString();

            return null;
        }

        /// <summary>
        /// Checks the three keys in the order shown and returns the name of the first missing one,
        /// or null when all are present.
        /// </summary>
        protected override string ValidateEventsOnlyParameters(ConfigurationParameterAndValueContainer configs)
        {
            if (!configs.Contains(StandardConfigurationEnum.XMLTaskEventToRecordsParameters))
                return StandardConfigurationEnum.XMLTaskEventToRecordsParameters.ToString();

            if (!configs.Contains(StandardConfigurationEnum.STD_NOTIFICATION_POST_MARGIN))
                return StandardConfigurationEnum.STD_NOTIFICATION_POST_MARGIN.ToString();

            if (!configs.Contains(StandardConfigurationEnum.STD_NOTIFICATION_PRE_MARGIN))
                return StandardConfigurationEnum.STD_NOTIFICATION_PRE_MARGIN.ToString();

            return null;
        }

        /// <summary>
        /// Event-based tasks require only XMLTaskEventLogParameters, which
        /// GetEventsToEventLogFromConfigurations parses.
        /// </summary>
        protected override string ValidateEventBaseParameters(ConfigurationParameterAndValueContainer configs)
        {
            if (!configs.Contains(StandardConfigurationEnum.XMLTaskEventLogParameters))
                return StandardConfigurationEnum.XMLTaskEventLogParameters.ToString();
            return null;
        }



        /// <summary>
        /// XMLTaskEventToRecordsParameters holds a nested XML configuration. It is parsed into its
        /// own container; EventXMLUtility decodes the selected and custom events from it, and the
        /// pre and post margins are read from it as longs.
        /// </summary>
        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
            out List<EventClass> eventsToRecordsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            ConfigurationParameterAndValueContainer eventStreamConfig = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.XMLTaskEventToRecordsParameters));
            EventXMLUtility.ReadEventsAndCustomEVents(eventStreamConfig.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS), out eventsToRecordsList, out customEvents);
            preMargin = eventStreamConfig.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent);
            postMargin = eventStreamConfig.GetConfigurationValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent);
        }

        /// <summary>
        /// Always sets all three outputs to null, so events-only output from this task carries no
        /// parameter sets.
        /// </summary>
        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
            out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
            highResParameters = null;
            waveformResParameters = null;
            waveformResParametersType = null;
        }

        /// <summary>
        /// Throws NotSupportedException.
        /// </summary>
        protected override Dictionary<Guid, SystemElectricalMappingByTime> GetElectricalMapFromServer(long startTime, long endTime, IEnumerable<Guid> comps)
        {
            throw new NotSupportedException();
        }
        #region Notification Methods
        /// <summary>
        /// Builds the e-mail text as the subject, a $ separator, then an HTML body. SendMail splits
        /// at the first $, so this order must be kept. Names and free-text values pass through
        /// WebUtility.HtmlEncode. For example, a PQEvent whose configuration id maps to "Sag L1"
        /// gives the subject "Event Notification : Sag L1" with the default translation.
        /// </summary>
        protected string CreateEventNotificationMessageEmail(EventBase ev, string compName, SystemElectricalMap electricalMap, Dictionary<int, string> eventIdToName)
        {
            string message = string.Empty;
            PQEvent pqEv = ev as PQEvent;
            // Starts from the event class description; for a PQEvent, the configured name replaces
            // it when one exists.
            string eventName = EnumHelper.Description(ev.Class);
            if (pqEv != null)
            {
                // TryGetValue sets eventName to null when the id is missing, which is why the
                // empty check below restores the class description.
                eventIdToName.TryGetValue(pqEv.ConfigurationID, out eventName);
                if (string.IsNullOrEmpty(eventName))
                {
                    eventName = EnumHelper.Description(ev.Class);
                }
            }

            message += TranslationManager.Instance.TranslateOrSetDefault("ExportNotification_EventNotification", "Event Notification") + " : " + eventName;
            message += "$";
            message += "<p DIR=\"LTR\">";

            if (pqEv != null)
            {
                message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_EventCaption_Name", "Event name") + ": </b>" + WebUtility.HtmlEncode(eventName) + "</div>";
            }
            message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_EventCaption_Type", "Event type") + ": </b>" + EnumHelper.Description(ev.Class) + "</div>";
            message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_StartTime", "Start time") + ": </b>" + ev.StartTime.ToString() + "</div>";
            // The end time and duration lines are left out when EndTime equals
            // PQZDateTime.MinValue.
            if (ev.EndTime != TelroLor.PQZDateTime.MinValue)
            {
                message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_EndTime", "End time") + ": </b>" + ev.EndTime.ToString() + "</div>";
                message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_DurationCaption", "Duration") + ": </b>" + ev.Duration.ToString() + "</div>";
            }
            message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name") + ": </b>" + WebUtility.HtmlEncode(compName) + "</div>";
            if (pqEv != null)
            {
                // The value line uses the unit-aware text from GetValueWithUnit, while the
                // deviation line uses the raw ToString.
                string valueStrToPrint = GetValueWithUnit(pqEv);
                message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_DeviationCaption", "Value (% from ref.)") + ": </b>" + pqEv.Deviation.ToString() + "</div>";
                message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_ValueCaption", "Value") + ": </b>" + WebUtility.HtmlEncode(valueStrToPrint) + "</div>";

                // Feeder numbers are mapped to names through the component's electrical map and
                // joined with commas. A comma follows every name and the last one is removed
                // afterwards: for feeders named A and C the loop builds "A,C," and Remove leaves
                // "A,C".
                if (pqEv.Feeders.Count > 0)
                {
                    string feedersStrToPrint = string.Empty;
                    foreach (int feeder in pqEv.Feeders)
                    {
                        string feederName = electricalMap.GetFeederName((uint)feeder);
                        feedersStrToPrint += feederName;
                        feedersStrToPrint += ",";
                    }
                    feedersStrToPrint = feedersStrToPrint.Remove(feedersStrToPrint.Length - 1);

                    message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_StandardConfiguration_STD_FEEDER", "Feeder") + ": </b>" + WebUtility.HtmlEncode(feedersStrToPrint) + "</div>";
                }

                // Voltage phase tags come before current phase tags, each written as its enum
                // description and joined with commas the same way as feeders.
                if (pqEv.VoltagePhases.NamePhases.Count > 0 || pqEv.CurrentPhases.NamePhases.Count > 0)
                {
                    string phasesStrToPrint = string.Empty;
                    foreach (TagConfigEnum phaseVoltage in pqEv.VoltagePhases.GetPhasesAsTags(isVoltage: true))
                    {
                        phasesStrToPrint += EnumHelper.Description(phaseVoltage);
                        phasesStrToPrint += ",";
                    }
                    foreach (TagConfigEnum phaseCurrent in pqEv.CurrentPhases.GetPhasesAsTags(isVoltage: false))
                    {
                        phasesStrToPrint += EnumHelper.Description(phaseCurrent);
                        phasesStrToPrint += ",";
                    }
                    phasesStrToPrint = phasesStrToPrint.Remove(phasesStrToPrint.Length - 1);

                    message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_PHASES", "Phases") + ": </b>" + WebUtility.HtmlEncode(phasesStrToPrint) + "</div>";
                }
                // A user tag of 0 is not printed.
                if (pqEv.UserTag != 0)
                {
                    message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_USER_TAG", "User Tag") + ": </b>" + pqEv.UserTag.ToString() + "</div>";
                }

            }
            string eventsrc;
            // GeneratedBy is shown as the GeneratedByEnum description when it parses as that enum,
            // and as the raw string otherwise. Enum.TryParse also accepts numeric text, so a
            // string of digits parses even when no named member has that value.
            if (Enum.TryParse<GeneratedByEnum>(ev.GeneratedBy, out GeneratedByEnum res))
            {
                eventsrc = EnumHelper.Description(res);
            }
            else
            {
                eventsrc = ev.GeneratedBy;
            }
            message += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventColumnType_EventSource", "Generated by") + ": </b>" + WebUtility.HtmlEncode(eventsrc) + "</div>";
            message += "<td>&nbsp;</td>";
            message += "<div><b>- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -</b></div>";
            message += "</p>";


            return message;
        }

        /// <summary>
        /// Builds the plain-text SMS from the same fields as the e-mail, one per line and without
        /// HTML encoding. Unlike the e-mail subject, the header line always uses the event class
        /// description. For a PQEvent, the configured event name appears on its own line.
        /// </summary>
        protected string CreateEventNotificationMessageSMS(EventBase ev, string compName, SystemElectricalMap electricalMap, Dictionary<int, string> eventIdToName)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("ExportNotification_EventNotification", "Event Notification") + " : " + EnumHelper.Description(ev.Class));
            sb.AppendLine("");
            PQEvent pqEv = ev as PQEvent;
            if (pqEv != null)
            {
                string eventName;
                // As in the e-mail builder, a missing id yields null and falls back to the class
                // description.
                eventIdToName.TryGetValue(pqEv.ConfigurationID, out eventName);
                if (String.IsNullOrEmpty(eventName))
                {
                    eventName = EnumHelper.Description(ev.Class);
                }

                sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_EventCaption_Name", "Event name") + ": " + eventName);
            }

            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_EventCaption_Type", "Event type") + ": " + EnumHelper.Description(ev.Class));
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_StartTime", "Start time") + ": " + ev.StartTime.ToString());
            if (ev.EndTime != TelroLor.PQZDateTime.MinValue)
            {
                sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TimeSelection_EndTime", "End time") + ": " + ev.EndTime.ToString());
                sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_DurationCaption", "Duration") + ": " + ev.Duration.ToString());
            }
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name") + ": " + compName);
            if (pqEv != null)
            {
                string valueStrToPrint = GetValueWithUnit(pqEv);
                sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_DeviationCaption", "Value (% from ref.)") + ": " + pqEv.Deviation.ToString());
                sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_ValueCaption", "Value") + ": " + valueStrToPrint);

                if (pqEv.Feeders.Count > 0)
                {
                    string feedersStrToPrint = string.Empty;
                    foreach (int feeder in pqEv.Feeders)
                    {
                        string feederName = electricalMap.GetFeederName((uint)feeder);
                        feedersStrToPrint += feederName;
                        feedersStrToPrint += ",";
                    }
                    feedersStrToPrint = feedersStrToPrint.Remove(feedersStrToPrint.Length - 1);
                    sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_StandardConfiguration_STD_FEEDER", "Feeder") + ": " + feedersStrToPrint);

                }

                if (pqEv.VoltagePhases.NamePhases.Count > 0 || pqEv.CurrentPhases.NamePhases.Count > 0)
                {
                    string phasesStrToPrint = string.Empty;
                    foreach (TagConfigEnum phaseVoltage in pqEv.VoltagePhases.GetPhasesAsTags(isVoltage: true))
                    {
                        phasesStrToPrint += EnumHelper.Description(phaseVoltage);
                        phasesStrToPrint += ",";
                    }
                    foreach (TagConfigEnum phaseCurrent in pqEv.CurrentPhases.GetPhasesAsTags(isVoltage: false))
                    {
                        phasesStrToPrint += EnumHelper.Description(phaseCurrent);
                        phasesStrToPrint += ",";
                    }
                    phasesStrToPrint = phasesStrToPrint.Remove(phasesStrToPrint.Length - 1);
                    sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_PHASES", "Phases") + ": " + phasesStrToPrint);
                }

                if (pqEv.UserTag != 0)
                {
                    sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_USER_TAG", "User Tag") + ": " + pqEv.UserTag.ToString());
                }

            }

            string eventsrc;
            if (Enum.TryParse<GeneratedByEnum>(ev.GeneratedBy, out GeneratedByEnum res))
            {
                eventsrc = EnumHelper.Description(res);
            }
            else
            {
                eventsrc = ev.GeneratedBy;
            }
            sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventColumnType_EventSource", "Generated by") + ": " + eventsrc);
            sb.AppendLine("");
            sb.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -");

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Chooses the formatting culture from _culture, or the current culture when that is empty.
        /// It then picks a unit by event class: volts for the first group of classes and degrees
        /// for the angle classes. Classes in neither group get pqEv.Value.ToString() with no unit.
        /// </summary>
        private string GetValueWithUnit(PQEvent pqEv)
        {
            CultureInfo culture;
            if (!String.IsNullOrEmpty(_culture))
                culture = CultureInfo.GetCultureInfo(_culture);
            else
                culture = CultureInfo.CurrentCulture;

            string unitToPrint = string.Empty;
            switch (pqEv.Class)
            {
                case EventClass.Magnitude:
                case EventClass.Flagging:
                case EventClass.Unbalance:
                case EventClass.HarmonicsEvent:
                case EventClass.InterHarmonicsEvent:
                case EventClass.SignallingEvent:
                case EventClass.TddEvent:
                case EventClass.VoltageFlickerEvent:
                case EventClass.StatisticsEvent:
                case EventClass.FundamentalMaxEvent:
                case EventClass.FundamentalMinEvent:
                case EventClass.FundamentalAvgEvent:
                case EventClass.InstantaneousEvent:
                case EventClass.NwayEvent:
                case EventClass.MinEvent:
                case EventClass.MaxEvent:
                case EventClass.AvgEvent:
                    {
                        unitToPrint = EnumHelper.Description(UnitsEnum.STD_VOLT);
                        break;
                    }

                case EventClass.PhaseAngleEvent:
                case EventClass.PhaseDisplacementAngleEvent:
                case EventClass.ToleranceAngleEvent:
                case EventClass.VoltageAngleEvent:
                case EventClass.CurrentAngleEvent:
                case EventClass.ModulationAngleEvent:
                    {
                        unitToPrint = EnumHelper.Description(UnitsEnum.Degree);
                        break;
                    }
            }

            // Computed first as the fallback for classes that have no unit.
            string valueToPrint = pqEv.Value.ToString();

            if (!String.IsNullOrEmpty(unitToPrint))
                valueToPrint = NumericFormatUtils.Format(pqEv.Value, unitToPrint, culture);
            return valueToPrint;
        }
        /// <summary>
        /// Reads the phone and e-mail lists from STD_TASK_RQUIRED_NOTIFICATIONS; if the key is
        /// absent, both lists stay empty. E-mail is attempted first and SMS second, whatever the
        /// e-mail result. Their error texts are joined with a newline, and any non-empty text makes
        /// the method return false.
        /// </summary>
        private bool HandleTaskNotifications(ConfigurationParameterAndValueContainer taskConfiguration, string emailMessage, string smsMessage, out string errMessage)
        {
            List<string> emailRecipient = new List<string>();
            List<string> smsPhoneNumbers = new List<string>();
            string notificationRequiredStr;
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, out notificationRequiredStr))
            {
                var ret = TaskXMLUtility.ReadTaskRequiredNotifications(notificationRequiredStr);
                smsPhoneNumbers = ret.Phones;
                emailRecipient = ret.Emails;
            }

            // This is a second server request. It is made on every call, even when both recipient
            // lists are empty, and its settings are shared by both senders.
            ConfigurationParameterAndValueContainer notificationConfiguraions = GetNotificationConfigurations();
            errMessage = string.Empty;
            string tempMessage;
            // An e-mail is sent only when the message is non-empty and at least one address is
            // configured.
            if (!string.IsNullOrEmpty(emailMessage) && emailRecipient.Count > 0)
            {
                if (!SendMail(notificationConfiguraions, emailRecipient, emailMessage, out tempMessage))
                {
                    errMessage += tempMessage;
                }
            }

            if (!string.IsNullOrEmpty(emailMessage) && smsPhoneNumbers.Count > 0)
            {
                if (!SendSMS(notificationConfiguraions, smsPhoneNumbers, smsMessage, out tempMessage))
                {
                    // The newline separates an e-mail error from an SMS error; for example "smtp
                    // failed" and "port busy" combine into "smtp failed\nport busy".
                    if (!string.IsNullOrEmpty(errMessage))
                    {
                        errMessage += "\n";
                    }
                    errMessage += tempMessage;
                }
            }
            if (!string.IsNullOrEmpty(errMessage))
                return false;
            return true;
        }
        /// <summary>
        /// Reads the modem's serial-port settings from the global notification configuration; any
        /// read or cast failure returns false with the InvalidConfigurationValue description. The
        /// message goes to each number in list order. The first send that throws stops the loop and
        /// returns its exception message, so later numbers are not tried.
        /// </summary>
        private bool SendSMS(ConfigurationParameterAndValueContainer notificationConfiguraions, List<string> smsRecipient, string smsMessage, out string errMessage)
        {
            errMessage = string.Empty;
            string comPort;
            BaudRate baudRate;
            DataBits dataBits;
            Parity parity;
            StopBits stopBits;
            FlowControl flowcontrol;
            try
            {
                comPort = notificationConfiguraions.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SMS_COM_PORT);
                baudRate = (BaudRate)notificationConfiguraions.GetConfigurationValue<BaudRate>(StandardConfigurationEnum.STD_SMS_BAUDRATE);
                dataBits = (DataBits)notificationConfiguraions.GetConfigurationValue<DataBits>(StandardConfigurationEnum.STD_SMS_DATABITS);
                parity = (Parity)notificationConfiguraions.GetConfigurationValue<Parity>(StandardConfigurationEnum.STD_SMS_PARITY);
                stopBits = (StopBits)notificationConfiguraions.GetConfigurationValue<StopBits>(StandardConfigurationEnum.STD_SMS_STOP_BITS);
                flowcontrol = (FlowControl)notificationConfiguraions.GetConfigurationValue<FlowControl>(StandardConfigurationEnum.STD_SMS_FLOW_CONTROL);
                notificationConfiguraions.GetConfigurationValue<int>(StandardConfigurationEnum.STD_NOTIFICATION_TIMEOUT);

            }
            catch
            {
                errMessage = EnumHelper.Description(PQZStatus.InvalidConfigurationValue);
                return false;
            }
            string errorMsg = string.Empty;

            MessagingModule sms = MessagingModule.Instance;

            bool needConfirmation = true;
            // One properties object is built and used for every recipient, with needConfirmation
            // passed as true.
            MessagingModuleProperties messagingModuleProperties = new MessagingModuleProperties(comPort, baudRate, dataBits, parity, stopBits, flowcontrol, needConfirmation);
            bool errorDuringSMS = false;
            foreach (string phoneNumber in smsRecipient)
            {
                string smsToSend = smsMessage;
                try
                {
                    // The port settings are passed with each Send call as the properties argument.
                    sms.Send(phoneNumber, smsToSend, isAlert: false, properties: messagingModuleProperties);

                }
                catch (Exception exc)
                {
                    errMessage = exc.Message;
                    return false;
                }
            }
            if (errorDuringSMS)
                return false;

            return true;
        }

        /// <summary>
        /// Reads the SMTP settings and builds one MailMessage addressed to every recipient that
        /// parses. It splits the subject from the body at the first $, optionally attaches output
        /// streams, and sends through SmtpClient. Configuration failures return the
        /// InvalidConfigurationValue description; send failures return the exception message.
        /// </summary>
        private bool SendMail(ConfigurationParameterAndValueContainer notificationConfiguraions, List<string> emailRecipient, string emailMessage, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool isAttachEvents;
            string senderMail = "";
            string smtpHost = "";
            int port;
            bool useSSL;
            string username = "";
            string pass = "";
            try
            {
                // A read in this block that throws, whether for a missing or a mistyped value,
                // ends in the outer catch with InvalidConfigurationValue.
                isAttachEvents = notificationConfiguraions.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_EMAIL_ALLOW_ATTACHMENTS);

                senderMail = notificationConfiguraions.GetConfigurationValue<string>(StandardConfigurationEnum.STD_EMAIL_FROM);
                smtpHost = notificationConfiguraions.GetConfigurationValue<string>(StandardConfigurationEnum.STD_EMAIL_SMTP_GATEWAY);
                port = notificationConfiguraions.GetConfigurationValue<int>(StandardConfigurationEnum.STD_EMAIL_SMTP_PORT);
                useSSL = notificationConfiguraions.GetConfigurationValue<bool>(StandardConfigurationEnum.STD_EMAIL_ENABLE_SSL);
                username = notificationConfiguraions.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME);
                // The stored password is first tried as TripleDES ciphertext; if decryption
                // throws, the stored string itself is used as the password.
                string passStr = notificationConfiguraions.GetConfigurationValue<string>(StandardConfigurationEnum.STD_EMAIL_PASSWORD);
                pass = null;
                try
                {
                    pass = Encryption.DecryptWithTripleDES(passStr);
                }
                catch
                {
                    pass = passStr;
                }
            }
            catch
            {
                errorMsg = EnumHelper.Description(PQZStatus.InvalidConfigurationValue);
                return false;
            }
            List<MailAddress> incorrectMailAdress = new List<MailAddress>();
            MailMessage e = new MailMessage();

            // A null or empty From setting falls back to DEFAULT_MAIL_SENDER. A From value that
            // MailAddress rejects throws on the next line, outside any try here, and Run's catch
            // block reports it.
            if (String.IsNullOrEmpty(senderMail))
            {
                senderMail = DEFAULT_MAIL_SENDER;
            }

            e.From = new MailAddress(senderMail);
            // Each recipient is parsed on its own, so one malformed address does not drop the
            // others; a list of one valid and one malformed address yields a single recipient.
            foreach (string mail in emailRecipient)
            {
                try
                {
                    e.To.Add(new MailAddress(mail));
                }
                catch (System.ArgumentException)
                {
                    // An address that the MailAddress constructor rejects is skipped.
                }
                catch (System.FormatException)
                {
                }
            }

            // This check runs before the invalid entries are removed, so it only covers the case
            // where no address could be parsed at all. It returns false with errorMsg set, so
            // HandleTaskNotifications reports the failure.
            if (e.To.Count == 0)
            {
                errorMsg = EnumHelper.Description(PQZStatus.InvalidConfigurationValue);
                return false;
            }

            foreach (var incorrectMail in incorrectMailAdress)
            {
                e.To.Remove(incorrectMail);
            }

            // The body is HTML, matching the markup built by CreateEventNotificationMessageEmail.
            e.IsBodyHtml = true;

            // Example: for "Event Notification : Sag$<p DIR=...>", IndexOf returns 24. The subject
            // is the 24 characters before the $ and the body is everything after it. A message
            // with no $ makes IndexOf return -1, and Substring then throws.
            e.Subject = emailMessage.Substring(0, emailMessage.IndexOf("$"));
            emailMessage = emailMessage.Substring(emailMessage.IndexOf("$") + 1, emailMessage.Length - emailMessage.IndexOf("$") - 1);


            e.Body = emailMessage;

            // Attachments are added only when they are enabled in the settings and outputs exist.
            // The loop stops at the first output whose stream is null, so outputs after it are not
            // attached even if they have streams. Each attachment is named after the file-name
            // part of OutputFullName.
            if (isAttachEvents && _outputs != null && _outputs.Count > 0)
            {
                foreach (NotificationOutput ou in _outputs)
                {
                    if (ou.OutputStream == null)
                        break;

                    string filename = new FileInfo(ou.OutputFullName).Name;
                    Attachment a = new Attachment(ou.OutputStream, filename);
                    e.Attachments.Add(a);
                }
            }

            SmtpClient smtp = null;
            smtp = new SmtpClient(smtpHost, port);
            smtp.EnableSsl = useSSL;
            // Credentials are set from the configured user name and password even when those are
            // empty strings.
            smtp.Credentials = new NetworkCredential(username, pass);

            try
            {
                // A successful Send returns true; any exception becomes the error text handed back
                // to HandleTaskNotifications.
                smtp.Send(e);
                return true;
            }
            catch (Exception exc)
            {
                errorMsg = exc.Message;
                return false;
            }

        }
        /// <summary>
        /// Requests the fourteen global e-mail, SMS and timeout settings listed below, with no
        /// component id. It merges the configuration of every InstantConfigurationRecord in the
        /// response into one container. A null or empty response yields an empty container, and
        /// SendMail and SendSMS then find none of their settings.
        /// </summary>
        private ConfigurationParameterAndValueContainer GetNotificationConfigurations()
        {
            FENROBEXRequest request = new FENROBEXRequest();

            List<ConfigurationParameterBase> configs = new List<ConfigurationParameterBase>();


            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EMAIL_SMTP_GATEWAY));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EMAIL_SMTP_PORT));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EMAIL_PASSWORD));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EMAIL_FROM));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EMAIL_ENABLE_SSL));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EMAIL_ALLOW_ATTACHMENTS));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SMS_COM_PORT));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SMS_BAUDRATE));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SMS_DATABITS));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SMS_PARITY));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SMS_STOP_BITS));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SMS_FLOW_CONTROL));
            configs.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_NOTIFICATION_TIMEOUT));

            GetInstantConfigurationRecord getInstantConfigurationRecord = new GetInstantConfigurationRecord(null, configs);
            request.AddRecord(getInstantConfigurationRecord);

            FENROBEXResponse response = RequestFromServer(request);
            ConfigurationParameterAndValueContainer retConfig = new ConfigurationParameterAndValueContainer();
            if (response != null && response.RecordsCount > 0)
            {
                // Records of any other type in the response are ignored.
                foreach (FENROBEXRecordBase record in response.GetRecords())
                {
                    InstantConfigurationRecord instConfig = record as InstantConfigurationRecord;
                    if (instConfig != null)
                    {
                        retConfig.AddRange(instConfig.Configuration);
                    }
                }
            }
            return retConfig;
        }
    }




}
