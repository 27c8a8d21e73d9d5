/*
 * Exports measurement records and event lists for one or more components into CSV files, and
 * reports progress and results through one task-state event. Run parses the XML configuration,
 * reads the CSV flags and may skip an event-triggered run. It then takes the component-to-files
 * dictionary built by the schedule, single or event-based override, each of which sets its time
 * windows and calls CreateCSVFiles. CreateCSVFiles clones parameters per component, waits for
 * data, and writes one file per resolution sheet through CreateCSVFileWithData and
 * WriteDataToCSVFile, plus an events log file. One state object, its reused event args and the
 * _stopTask flag are shared by every step, and _outputNameToEventID links event files back to
 * their event index.
 */
namespace FENROBEX.Tasks.ExportCSVTask {
	using FENROBEX.AddOn.Views.Tasks.Events;
	using FENROBEX.CommonTask;
	using FENROBEX.CSVEngine.Writer;
	using FENROBEX.Data.Common.Enums;
	using FENROBEX.Data.Common.Values;
	using FENROBEX.Data.Configurations;
	using FENROBEX.Data.Configurations.Enums;
	using FENROBEX.Data.Configurations.SystemElectricalMapping;
	using FENROBEX.Data.Events;
	using FENROBEX.Data.Events.Enums;
	using FENROBEX.Data.Events.Utility;
	using FENROBEX.Data.Exceptions;
	using FENROBEX.Data.Measurements;
	using FENROBEX.Data.Measurements.CustomParameter;
	using FENROBEX.Data.Measurements.Enums;
	using FENROBEX.Data.Measurements.StandardParameter;
	using FENROBEX.Data.RecordsContainer;
	using FENROBEX.Data.RecordsContainer.Records;
	using FENROBEX.Data.Tasks;
	using FENROBEX.Data.Tasks.ExportDataTask;
	using FENROBEX.Data.Tasks.ExportDataTask.Data;
	using FENROBEX.Data.Tasks.ExportDataTask.Enums;
	using FENROBEX.Data.Tasks.Enums;
	using FENROBEX.Data.Triggers;
	using FENROBEX.Data.Triggers.Event;
	using FENROBEX.PQZBinary;
	using FENROBEX.PQZxml;
	using TelroLor;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Threading.Tasks;
	using System.Text;
	using System.IO;
	using FENROBEX.Translator;
	using TaskStateCode = AddOn.Views.Tasks.TaskStateCode;

	/// <summary>
	/// Implements the Export CSV Task
	/// </summary>
	public class ExportCSVTask : ExportDataBaseTask, AddOn.Views.Tasks.ITask, IDisposable {
		/// <summary>
		/// Holds the name of the task.
		/// </summary>
		private const string TASK_TYPE = "CSV";
		/// <summary>
		/// Holds the group of the task.
		/// </summary>
		private const string TASK_GROUP = "Export";

		/// <summary>
		/// minimum of presentage data we need to get in order to send request to server
		/// </summary>
		private const float MIN_PERS_AVAILABLE_DATA = 90.0f;

		/// <summary>
		/// the freqency channel number at PQZ files
		/// </summary>
		private const int FRQUENCY_CHANNEL_NUM = 192;

		/// <summary>
		/// the default value of frequency
		/// </summary>
		private const double DEFAULT_FREQUENCY_VALUE = 50;

		/// <summary>
		/// The Attachment folder
		/// </summary>
		private const string TEMP_FOLDER = @"Temp";

		/// <summary>
		/// minmimum PQZ ticks for event margin to be allowed
		/// </summary>
		private const long MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN = 50000000L;

		/// <summary>
		/// Extension handed to BuildFileName by both BuildPeriodicOutput and BuildEventOutput, so
		/// every file this task names gets it, the events log page included.
		/// </summary>
		private const string EXTENSION = "csv";

		/// <summary>
		/// gets the number of milli seconds to add and remove when requesting pqz files
		/// </summary>
		private const int NUMBER_OF_MILLI_SECS_MARGIN_IN_REQUEST = 50;

		/// <summary>
		/// the precentage the progress of the configuration sheet when running the task
		/// </summary>
		private const double CONFIGURATION_SHEET_PROGRESS_PERCENTAGE = 0.05;

		/// <summary>
		/// The default separator of the csv files.
		/// </summary>
		private const string DEFAULT_SEPARATOR = ",";

		/// <summary>
		/// Separates the component ids in the output list of a task.
		/// </summary>
		private const string DOLLAR = "$";

		/// <summary>
		/// The name of the local assembly used by the task.
		/// </summary>
		private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportCSVMessages.dll";
		/// <summary>
		/// The path of the default language resource in the assembly.
		/// </summary>
		private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportCSVMessages.Messages.ExportCSV.xml";

		#region Private Fields

		/// <summary>
		/// The Outputs
		/// </summary>
		private List<Data.CSVOutput> _outputs;

		/// <summary>
		/// The task state
		/// </summary>
		private Data.CSVTaskState _taskState;

		/// <summary>
		/// The task state change event args
		/// </summary>
		private TaskStateChangendArgs _taskStateChangeEventArgs;

		/// <summary>
		/// holds the flag of write status.
		/// </summary>
		private bool _writeStatus;

		/// <summary>
		/// holds the task separator.
		/// </summary>
		private string _taskSeparator;

		/// <summary>
		/// holds the iso8601 time format flag.
		/// </summary>
		private bool _isUseISO8601;

		/// <summary>
		/// holds the utc time flag.
		/// </summary>
		private bool _isUseUTC;

		#endregion Private Fields

		/// <summary>
		/// Gets the name of the local assembly used by the task.
		/// </summary>
		protected override string LocalAssemblyName {
			get { return LOCAL_ASSEMBLY_NAME; }
		}

		/// <summary>
		/// Gets the path of the default language resource in the assembly.
		/// </summary>
		protected override string LocalDefaultLanguageResourcePathInAssembly {
			get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; }
		}


		/// <summary>
		/// These five titles are translated once, when the instance is built, with the English text
		/// as the fallback. They are later passed as the postFix that BuildFileName puts into each
		/// output name, so changing a title changes the file names. The low and high titles also
		/// get the resolution description appended, which gives one distinct name per resolution
		/// key.
		/// </summary>
		readonly string LOW_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_LOW_PARAMS_TITLE", "Low resolution parameters");

		readonly string HIGH_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_HIGH_PARAMS_TITLE", "High resolution parameters");

		readonly string WAVEFORM_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_WAVEFORM_PARAMS_TITLE", "Waveform parameters");

		readonly string ENERGY_PARAMS_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ENERGY_PARAMS_TITLE", "Energy parameters");

		/// <summary>
		/// Used only by CreateEventsLogPage, as the postfix of the events log file. That file is
		/// written on every CreateCSVFiles call that is not stopped.
		/// </summary>
		readonly string EVENTS_LOG_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_EVENTS_LOG_TITLE", "Events log");


		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="ExportCSVTask"/> class.
		/// </summary>
		public ExportCSVTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<String, Action<String>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<String, String> xmlRequest,
			Guid taskID, string taskName) {
			// The four delegates are the task's only route to the server; of them,
			// RequestBinaryFromServer in this class calls the synchronous binary one.
			_binaryAsyncRequest = binaryAsyncRequest;
			_xmlAsyncRequest = xmlAsyncRequest;
			_binaryRequest = binaryRequest;
			_xmlRequest = xmlRequest;
			_taskId = taskID;
			_taskName = taskName;
			_taskSeparator = DEFAULT_SEPARATOR;
			// The state object and its event args are created once and reused. Every
			// TaskStateChanged raise therefore hands subscribers the same live object, and later
			// changes to progress or description show through any reference a subscriber kept.
			_taskState = new Data.CSVTaskState(taskID, taskName);
			_taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);
			// Filled only near the end of a Run that produced outputs, and returned by GetOutput;
			// the list is not reset between runs on the same instance.
			_outputs = new List<Data.CSVOutput>();
			// Both time flags start off. Run switches them only when the matching custom keys are
			// present, and it reads the UTC flag only when ISO 8601 is on.
			_isUseISO8601 = false;
			_isUseUTC = false;
		}

		#endregion Ctor

		/// <summary>
		/// Gets the task parameters from configurations.
		/// </summary>
		/// <param name="triggerType">Type of the trigger.</param>
		/// <param name="taskConfiguration">The task configuration.</param>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType,
			ConfigurationParameterAndValueContainer taskConfiguration) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Requests from server.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request) {
			// Every synchronous request made through this override goes through the binary
			// protocol; no XML path is used here.
			return RequestBinaryFromServer(request);
		}

		/// <summary>
		/// Gets the events to event log from configurations.
		/// </summary>
		/// <param name="eventsList">The events list.</param>
		/// <param name="customEvents">The custom events.</param>
		/// <param name="preMargin">The pre margin.</param>
		/// <param name="postMargin">The post margin.</param>
		/// <param name="taskConfiguration">The task configuration.</param>
		/// <returns></returns>
		protected override bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsList, out List<Tuple<EventClass, uint>> customEvents, out Int64 preMargin, out Int64 postMargin) {
			// The outputs are set before the lookup, so a false return still leaves callers with
			// empty, non-null lists and zero margins.
			eventsList = new List<EventClass>();
			customEvents = new List<Tuple<EventClass, uint>>();
			preMargin = 0;
			postMargin = 0;
			String eventerLogEventConfiguration;
			// The event log settings are a whole XML document stored as one string value. They are
			// parsed into their own container before the inherited reader extracts classes and
			// margins from it.
			if (taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.XMLTaskEventLogParameters, out eventerLogEventConfiguration)) {
				var eventLogConfContainer = PQZxmlReader.ReadConfigurationAndValueContainer(eventerLogEventConfiguration,null);
				return GetEventsLogFromContainer(eventLogConfContainer, out eventsList, out customEvents, out preMargin, out postMargin);
			}
			// Returned when the key is absent. Every caller in RunSingleInstanceTask turns false
			// into an ArgumentNullException, so period and periodic-and-events runs need this key.
			return false;
		}

		/// <summary>
		/// Gets the ?task group?.
		/// </summary>
		/// <returns></returns>
		protected override string GetTaskGroup() {
			// The same constant is the fallback text for the task group in the notification
			// message, and Run passes it to the notification builder.
			return TASK_GROUP;
		}

		/// <summary>
		/// Gets the ?task type?.
		/// </summary>
		/// <returns></returns>
		protected override string GetTaskType() {
			return TASK_TYPE;
		}

		/// <summary>
		/// Requests from binary server.
		/// </summary>
		/// <param name="request">The request to server.</param>
		/// <returns></returns>
		protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request) {
			// The request is serialized with PQZBinaryWriter, sent through the synchronous
			// delegate given to the constructor, and the reply bytes are read back. The as cast
			// yields null rather than throwing when the reply is some other message type. Any
			// exception from these steps reaches the caller.
			try {
				// Serialize our obejct 
				byte[] binaryRequest = PQZBinaryWriter.WriteMessage(request);
				object obj = PQZBinaryReader.ReadMessage(_binaryRequest(binaryRequest));
				return obj as FENROBEXResponse;
			} catch {
				throw;
			}
		}

		/// <summary>
		/// Handles the exception.
		/// </summary>
		/// <param name="exceptionMessage">The exception message.</param>
		protected override void HandleException(String exceptionMessage) {
			// Sets Error with a translated parse-failure prefix and raises the event at once.
			// Run's own catch calls this and then overwrites the code and the description.
			// Subscribers therefore first see Error, and then FinishedWithErrors from the final
			// raise in Run. RunAsync reports exceptions that escape Run through this method alone.
			_taskState.StateCode = TaskStateCode.Error;
			_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToParseConfiguration", "Fail to parse configuration") + ": " + exceptionMessage;
			TaskStateChanged(this, _taskStateChangeEventArgs);
		}

		/// <summary>
		/// Handles task cancelled.
		/// </summary>
		protected void HandleCancelled() {
			// Progress is forced to 100, so a stopped task shows a full bar with the Stopped code.
			// Run calls this when _stopTask is set before the export or right after it.
			_taskState.StateCode = TaskStateCode.Stopped;
			_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
			_taskState.Progress = 100;
			TaskStateChanged(this, _taskStateChangeEventArgs);
		}

		/// <summary>
		/// Handles the engine state change.
		/// </summary>
		/// <param name="engineProgress">The engine progress.</param>
		protected override void HanldeEngineProgressChange(double engineProgress) {
			// Progress accumulates: each call adds a delta rather than setting a level, and the
			// sum is clamped at 100. For example, at 97, adding 5 gives 102, which is stored as
			// 100. Callers split their budget into slices that add up to the CSVProgress handed to
			// CreateCSVFiles.
			_taskState.Progress += engineProgress;
			if (_taskState.Progress > 100) {
				_taskState.Progress = 100;
			}
			TaskStateChanged(this, _taskStateChangeEventArgs);
		}

		/// <summary>
		///  Returns the assembly path
		/// </summary>
		/// <returns>The directory name of assembly</returns>
		protected override string GetAssemblyDirectoryName() {
			// CodeBase is a URI, so it goes through Uri.LocalPath to become a file system path
			// before the directory part is taken.
			return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportCSVTask)).CodeBase).LocalPath);
		}

		#region BaseTask overrides

		/// <summary>
		/// creates a default notification message
		/// </summary>
		/// <returns></returns>
		protected override string CreateDefaultNotificationMessage(List<String> componentsNames, string taskName, string addonVersion, string taskTriggerType, string taskStatus) {
			// Builds a plain text summary line by line: a title, an optional numbered list of
			// components, the task details, the result and a closing do-not-reply line, with blank
			// lines between the blocks.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("ExportCSVTask_ExportCSVTask_TaskExecutionSummary", "Task execution summary"));
			sb.AppendLine(); //emptyline
			if (componentsNames != null && componentsNames.Count > 0) {
				sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name") + ": ");
				for (int i = 0; i < componentsNames.Count; i++) {
					// Components are numbered from zero, giving lines such as 0) followed by the
					// first name.
					sb.AppendLine(i.ToString() + ") " + componentsNames[i]);
				}
				sb.AppendLine(); //emptyline
			}
			sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": " + taskName);
			// Group and type are translated under their own keys, with the constants as fallbacks,
			// so the printed labels can differ from the raw TASK_GROUP and TASK_TYPE values.
			sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
			sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": " + TranslationManager.Instance.TranslateOrSetDefault("ExportCSVTask_ExportCSVTask_CSV", TASK_TYPE));
			sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": " + addonVersion);
			sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type") + ": " + taskTriggerType);
			sb.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result") + ": " + taskStatus);
			sb.AppendLine(); //emptyline
			sb.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -");
			return sb.ToString();
		}

		/// <summary>
		/// Runs the event base export task.
		/// </summary>
		/// <param name="taskConfiguration">The task configuration.</param>
		/// <returns></returns>
		protected override Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration) {
			// Null is returned whenever _stopTask is seen. Run checks _stopTask itself after the
			// export and reports cancellation in that case.
			if (_stopTask) return null;
			Int64 dataStartTimeStamp = 0, dataEndTimeStamp = 0;
			PQZTimeSpan GMTOffset = default(PQZTimeSpan);
			double waitForDataInHours = 0;
			Dictionary<Guid, SystemElectricalMappingByTime> componentElectricalMap = null;
			Dictionary<ComponentMeasurementPoint, string> compPointAndOutputName = null;
			
			// Both event values are read with the non-Try getter. Guid.TryParse leaves eventCompID
			// as Guid.Empty when the string is not a GUID, and that value is passed on to
			// GetCommonConfigurations.
			Int64 eventSystemIdx = taskConfiguration.GetConfigurationValue<Int64>(StandardConfigurationEnum.EVENT_ID);
			String eventCompIdStr = taskConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.EVENT_COMPONENT_ID);
			Guid eventCompID = Guid.Empty;
			Guid.TryParse(eventCompIdStr, out eventCompID);


			String taskSeparator;
			// When present, the separator replaces the comma default on the instance. Every
			// CSVWriter created later in this run, and in later runs on the same instance, uses
			// it.
			if (taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_EXPORT_CSV_SEPARATOR, out taskSeparator)) {
				_taskSeparator = taskSeparator;
			}

			// for task name of event base task we need to send the following parameters
			// event system index
			// event component id
			var defaultTaskValuesContainer = new ConfigurationParameterAndValueContainer();
			// The event id and the component id string are kept in a small container whose XML
			// form becomes _taskState.AdditionalData below. Run may later replace that data with
			// the events index.
			defaultTaskValuesContainer.AddParamWithValue(StandardConfigurationEnum.EVENT_ID, eventSystemIdx);
			defaultTaskValuesContainer.AddParamWithValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, eventCompIdStr);
			// 
			bool isSingleReport = false;
			// Without the combine flag, each component gets its own file set. With it, all
			// components share one set of files, kept under Guid.Empty.
			if (!taskConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, out isSingleReport)) {
				isSingleReport = false;
			}
			// parsing event value for increasing startTime to set End Of Day
			Boolean isReportPerEvent = true;
            // REPORT_PER_EVENT is a custom boolean key that defaults to true when it is absent or
            // unreadable. It goes with eventCompID into GetCommonConfigurations, which decides the
            // data window.
            if(!taskConfiguration.TryGetConfigurationValue<Boolean>(new CustomConfiguration(
			   CustomConfigurationEnum.REPORT_PER_EVENT.ToString(), FENROBEXType.BOOL), out isReportPerEvent))
            {
				isReportPerEvent = true;
            }
            


			// Fills in the data window, the GMT offset, the data wait time, each component's
			// electrical mapping and the point-to-output-name map, all from the configuration.
			base.GetCommonConfigurations(taskConfiguration, out dataStartTimeStamp, out dataEndTimeStamp, out GMTOffset, 
				out waitForDataInHours, out componentElectricalMap, out compPointAndOutputName, isReportPerEvent, eventCompID);



			// No components gives an empty, non-null dictionary. An event-triggered run is never
			// treated as events-only, so Run then raises its file creation error for this empty
			// result.
			if (compPointAndOutputName == null || compPointAndOutputName.Keys.Count == 0) {
				return new Dictionary<Guid, Tuple<string, List<string>>>();
			}

			if (_stopTask) return null;
			List<Guid> compIDs = new List<Guid>();
			List<string> compVirtualNames = new List<string>();
			List<uint> feederNumbers = new List<uint>();
			List<SystemElectricalMappingByTime> componentElectricalMapList = new List<SystemElectricalMappingByTime>();
		
			string componentsToPostfix = string.Empty;
			// One pass builds parallel lists in the dictionary's key order, so index i in the ids,
			// names, feeders and mappings always refers to the same point. The mapping lookup
			// throws KeyNotFoundException if a selected component has no electrical mapping.
			foreach (ComponentMeasurementPoint compPoint in compPointAndOutputName.Keys) {
				compIDs.Add(compPoint.SelectedCompID);
				compVirtualNames.Add(compPointAndOutputName[compPoint]);
				feederNumbers.Add(compPoint.FeederID);
				componentElectricalMapList.Add(componentElectricalMap[compPoint.SelectedCompID]);
				componentsToPostfix += compPoint.SelectedCompID.ToString() + DOLLAR;
			}
			// Drops the trailing dollar sign: ids A and B give A$B$, which becomes A$B. The string
			// is never empty here, because the check above guaranteed at least one point.
			componentsToPostfix = componentsToPostfix.Remove(componentsToPostfix.Length - 1, 1);

			// The Guid.Empty entry carries the joined ids and the filesNames list. Only the
			// combined branch fills that list; the per-component branch collects files in the
			// lists that GetOutputs returns.
			Dictionary<Guid, Tuple<string, List<string>>> allCompsFileNames = new Dictionary<Guid, Tuple<string, List<string>>>();
			List<string> filesNames = new List<string>();
			allCompsFileNames.Add(Guid.Empty, new Tuple<string, List<string>>(componentsToPostfix, filesNames));

		
			String configToWrite = PQZxmlWriter.WriteParameterAndValueContainer(defaultTaskValuesContainer);
			_taskState.AdditionalData = configToWrite;
			if (_stopTask) return null;

			// The event-specific parameter sets and the waveform resolution are read with the
			// non-Try getter, and the stored byte is cast straight to ResolutionTypeData.
			Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters = TaskXMLUtility.ReadTaskResolutionParameters(taskConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.XMLTaskHighResForEvents));
			HashSet<MeasurementParameterBase> waveformParameters = TaskXMLUtility.ReadTaskParameters(taskConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.XMLTaskWaveForEvents));
			ResolutionTypeData waveResType = (ResolutionTypeData)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskWaveEventsResType);
		
			if (_stopTask) return null;


			if (!isSingleReport) {
				foreach (ComponentMeasurementPoint compPoint in compPointAndOutputName.Keys) {
					// compRelatedOutput is the list this point's files are appended to once
					// CreateCSVFiles succeeds.
					List<string> compRelatedOutput = ExportDataBaseTask.GetOutputs(allCompsFileNames, compPoint, compPointAndOutputName[compPoint]);					if (_stopTask) break;

					// The stamps go through PQZDateTime to get TicksTelroLor values. An inverted
					// window is collapsed to zero length by setting end equal to start, and
					// WriteDataToCSVFile's section loop then runs no iterations.
					PQZDateTime  dataStartTime = new PQZDateTime(dataStartTimeStamp);
					long dataStartTimeStampToPQZ =dataStartTime.TicksTelroLor;
					PQZDateTime dataEndTime = new PQZDateTime(dataEndTimeStamp);
					long dataEndTimeStampToPQZ = dataEndTime.TicksTelroLor;

					if (dataStartTimeStampToPQZ >= dataEndTimeStampToPQZ) {
						dataEndTimeStampToPQZ = dataStartTimeStampToPQZ;
					}
					if (_stopTask) return null;

					List<HashSet<EventBase>> eventsToLog = new List<HashSet<EventBase>>();
					string eventsToEventLogStr;
					// Events for the log page are fetched only when the key is present. The XML is
					// parsed as a trigger and cast to FENROBEXEventTrigger, so any other trigger
					// type throws InvalidCastException. Without the key, eventsToLog stays an
					// empty list, which still counts as a sheet and still yields an events log
					// file.
					if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS_TO_EVENT_LOG, out eventsToEventLogStr)) {
						FENROBEXEventTrigger requestedEvents = (FENROBEXEventTrigger)FENROBEXTriggerUtility.ParseXMLString(eventsToEventLogStr);
						var eventsToLogB = GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStampToPQZ, dataEndTimeStampToPQZ, requestedEvents.SelectedEvents, requestedEvents.SelectedCustomEvents);
						eventsToLog.Add(eventsToLogB);
					}




					// One component per call. Low resolution and energy inputs are null, so only
					// the high resolution, waveform and events log sheets are written. The
					// progress budget is 100, and eventSystemIdx gives every file an event-style
					// name.
					List<string> fileNames = CreateCSVFiles(new List<Guid>() { compPoint.SelectedCompID }, new List<string>() { compPointAndOutputName[compPoint] }, new List<uint>() { compPoint.FeederID }, dataStartTimeStampToPQZ , dataEndTimeStampToPQZ , GMTOffset, waitForDataInHours,
						null, highResParameters, waveformParameters, waveResType, null, null, new List<SystemElectricalMappingByTime>() { componentElectricalMap[compPoint.SelectedCompID] }, 100, eventsToLog, eventSystemIdx);

					// A null or empty list raises the translated creation error, which Run's catch
					// turns into FinishedWithErrors.
					if (fileNames == null || fileNames.Count == 0) {
						throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files") + ".");
					}
					if (_stopTask) return null;
					compRelatedOutput.AddRange(fileNames); // add curren file name to outputList
				}
			} else {

				PQZDateTime dataStartTime = new PQZDateTime(dataStartTimeStamp);
				long dataStartTimeStampToPQZ = dataStartTime.TicksTelroLor;
				PQZDateTime dataEndTime = new PQZDateTime(dataEndTimeStamp);
				long dataEndTimeStampToPQZ = dataEndTime.TicksTelroLor;

				if (dataStartTimeStampToPQZ >= dataEndTimeStampToPQZ) {
					dataEndTimeStampToPQZ = dataStartTimeStampToPQZ;
				}
				if (_stopTask) return null;

				// getting events to event-log
				List<HashSet<EventBase>> eventsToLog = new List<HashSet<EventBase>>();
				string eventsToEventLogStr;
				if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS_TO_EVENT_LOG, out eventsToEventLogStr)) {

					// The trigger is parsed once, and the same requested classes are queried for
					// each component. This gives one event set per component, in the same order as
					// compIDs and compVirtualNames, which are passed along with the sets.
					FENROBEXEventTrigger requestedEvents = (FENROBEXEventTrigger)FENROBEXTriggerUtility.ParseXMLString(eventsToEventLogStr);
					foreach (ComponentMeasurementPoint compPoint in compPointAndOutputName.Keys) {
						var eventsToLogB = GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStampToPQZ, dataEndTimeStampToPQZ, requestedEvents.SelectedEvents, requestedEvents.SelectedCustomEvents);
						eventsToLog.Add(eventsToLogB);
					}
				}

				// creating cvs files
				{
					// All components go into one call, so each sheet holds the columns of every
					// component and the events log page receives every component's set.
					List<string> fileNames = CreateCSVFiles(compIDs, compVirtualNames, feederNumbers, dataStartTimeStampToPQZ, dataEndTimeStampToPQZ, GMTOffset, waitForDataInHours,
						null, highResParameters, waveformParameters, waveResType, null, null, componentElectricalMapList, 100, eventsToLog, eventSystemIdx); // also write events to event-log page
					if (fileNames == null || fileNames.Count == 0) {
						throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files") + ".");
					}
					if (_stopTask) return null;
					filesNames.AddRange(fileNames); // add curren file name to outputList
				}
			}
			// In the per-component branch, the entries added through GetOutputs carry the files;
			// in the combined branch, only the Guid.Empty entry does.
			return allCompsFileNames;
		}

		/// <summary>
		/// Runs the schedule base export task.
		/// </summary>
		/// <param name="taskConfiguration">The task configuration.</param>
		/// <returns>Dictionary with Compenent id as key ,tupole with filePath as path and list of files names as value</returns>
		protected override Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration) {
			// Schedule-triggered and single runs share RunSingleInstanceTask, so they produce
			// their files the same way.
			return RunSingleInstanceTask(taskConfiguration);
		}

		/// <summary>
		/// Runs the single base export task.
		/// </summary>
		/// <param name="taskConfiguration">The task configuration.</param>
		/// <returns>Dictionary with Compenent id as key ,tupole with filePath as path and list of files names as value</returns>
		protected override Dictionary<Guid, Tuple<string, List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration) {
			return RunSingleInstanceTask(taskConfiguration);
		}
		
		/// <summary>
		/// Builds the events-only description from two overrides below. The event classes and
		/// margins come from the nested event-records XML, and the high resolution and waveform
		/// sets come from the event parameter keys.
		/// </summary>
		protected override EventsOnlyOutputRecordsTypeData CreateEventsOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
		{

			List<EventClass> requestedClasses;
			List<Tuple<EventClass, uint>> requestedCustomClasses;
			long preMargin, postMargin;
			GetEventsDataFromConfigurations(taskConfiguration, out requestedClasses, out requestedCustomClasses, out preMargin, out postMargin);

			Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> hiResEventsParameters;
			HashSet<MeasurementParameterBase> waveEventsParameters;
			ResolutionTypeData? waveEventsParametersResType;
			GetEventsParametersFromConfigurations(taskConfiguration, out hiResEventsParameters, out waveEventsParameters, out waveEventsParametersResType);

			EventsOnlyOutputRecordsTypeData eventsOnlyRecords = new EventsOnlyOutputRecordsTypeData(requestedClasses, requestedCustomClasses, preMargin, postMargin, hiResEventsParameters, waveEventsParameters, waveEventsParametersResType);
			return eventsOnlyRecords;
		}


		public void RunAsync(string xmlConfiguration) {
			// Run executes on a long-running task, and nothing is returned to await, so the caller
			// learns the outcome only through TaskStateChanged. An exception that escapes Run,
			// such as a configuration that fails to parse, reaches HandleException.
			Task.Factory.StartNew(() => {
				try {
					Run(xmlConfiguration);
				} catch (Exception e) {
					HandleException(e.Message);
				}
			}, TaskCreationOptions.LongRunning);
		}

		public void Run(string xmlConfiguration) {

			Dictionary<Guid, Tuple<string, List<string>>> _outputDictionary = null;
			// The whole run is driven by this parsed container. A parse failure here happens
			// before the try block and so escapes Run.
			var taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration, null);
			// The directory returned here is the destination for moved files, and it becomes
			// _outputDirectory once the outputs are processed.
			string materDirectory = SetOutputDirectory(taskConfiguration);
			// Reset on each run. The event loops in RunSingleInstanceTask map each event file name
			// to its event system index, and the grouping step below reads that map.
			_outputNameToEventID = new Dictionary<string, long>();

			BaseValue obj;

			// The custom flags are read as BaseValue and cast. A missing key, or a value of
			// another type, leaves the field unchanged, so a value set by an earlier run on this
			// instance carries over.
			if (taskConfiguration.TryGetConfigurationValue(new CustomConfiguration("CSV_WRITE_STATUS", FENROBEXType.BOOL), out obj)) {
				var param = obj as FENROBEXValue<bool>;
				if (param != null) {
					_writeStatus = param.Value;
				}
			}
			BaseValue iSOOBJ;
			if (taskConfiguration.TryGetConfigurationValue(new CustomConfiguration("USE_ISO8601", FENROBEXType.BOOL), out iSOOBJ)) {
				var param = iSOOBJ as FENROBEXValue<bool>;
				if (param != null) {
					_isUseISO8601 = param.Value;
				}
			}

			BaseValue utcOBJ;
			// The UTC key is read only when ISO 8601 output is enabled, so on its own it has no
			// effect.
			if (_isUseISO8601 && taskConfiguration.TryGetConfigurationValue(new CustomConfiguration("USE_ISO8601_UTC_TIME", FENROBEXType.BOOL), out utcOBJ)) {
				var param = utcOBJ as FENROBEXValue<bool>;
				if (param != null) {
					_isUseUTC = param.Value;
				}
			}
			// Computed before the try block, so an exception raised while deciding this escapes
			// Run instead of becoming FinishedWithErrors.
			var eventsOnly = IsEventsOnlyRunning(taskConfiguration);

			try {
				if (_stopTask) {
					HandleCancelled();
					return;
				}
				
				#region Check Event Time Span if needed
				// if task is trigger by event and we need to check that it's the end course of event
				Guid eventCompID = Guid.Empty;
				long systemIdx;
				// Without EVENT_ID, the index is set to -1, a sentinel that rules out the skip
				// check below. An absent or unparsable component id leaves eventCompID empty,
				// which also rules it out.
				if (taskConfiguration.TryGetConfigurationValue<Int64>(StandardConfigurationEnum.EVENT_ID, out systemIdx)) {
					String componentIDString;
					if (taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out componentIDString)) {
						Guid.TryParse(componentIDString, out eventCompID);
					}
				} else {
					systemIdx = -1;
				}
				// The trigger type defaults to Immediate when the key is missing, which also rules
				// out the skip check.
				var taskTriggerType = TaskTriggerType.Immediate;
				byte taskTriggerTypeValue;
				if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out taskTriggerTypeValue)) {
					taskTriggerType = (TaskTriggerType)taskTriggerTypeValue;
				}

				if (taskTriggerType == TaskTriggerType.EventBase && systemIdx != -1 && eventCompID != Guid.Empty) {
					// getting event object
					var triggerEvent = GetEventFromEventID(eventCompID, systemIdx);
					// The skip check needs the triggering event; if it cannot be found, the export
					// simply runs.
					if (triggerEvent != null) {
						// The trigger point defaults to End when it is not configured.
						StartEventTriggerType triggerByEvent = StartEventTriggerType.End;
						byte triggerByEventValue;
						if (taskConfiguration.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out triggerByEventValue)) {
							triggerByEvent = (StartEventTriggerType)triggerByEventValue;
						}
						string taskRunningStateDescription;
						// The run is skipped when the event kind does not match the configured
						// trigger point: a start event while the task waits for End, or any other
						// event while it waits for Start. The skip reports SkipTaskResult with the
						// success text and full progress, and returns without exporting.
						if ((EventsDataUtility.IsStartEvent(triggerEvent) && triggerByEvent == StartEventTriggerType.End) ||
							(!EventsDataUtility.IsStartEvent(triggerEvent) && triggerByEvent == StartEventTriggerType.Start)) {

							taskRunningStateDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully"); ;
							_taskState.Progress = 100;
							HandleEngineStateChange(TaskStateCode.SkipTaskResult, taskRunningStateDescription);
							return;
						}
					}
				}
				#endregion
				// RunExportTask is inherited. It returns the component-to-files dictionary in the
				// shape built by the Run*ExportTask overrides in this class.
				_outputDictionary = RunExportTask(taskConfiguration);
				if (_stopTask) {
					HandleCancelled();
					return;
				}
				// A null result, or an empty dictionary for any run that is not events-only, is
				// treated as a failure. An events-only run may find no events and end with no
				// files.
				if (_outputDictionary == null || (!eventsOnly && _outputDictionary.Count == 0)) {
					throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_ErrorWhileCreatingFiles", "Error while creating files") + ".");
				}
				


				// Handle FTP output parameters
				// The output is handle in here as to need to be inserted separetely to each data records 
				bool isFinishedSuccefully = true;
				// Delivery goes to FTP when an FTP path is configured, and to a custom path
				// otherwise. Any exception here is absorbed: the state becomes
				// FinishedSuccessfullyFailToWriteOutput, and the flag stops the success block
				// below from overwriting it.
				try {
					// Check to see if task needed to send output to FTP server
					if (taskConfiguration.Contains(StandardConfigurationEnum.STD_TASK_FTP_PATH)) {
						HandleFTPOutputRequests(taskConfiguration, _outputDictionary);
					} else {
						HandleMoveFilesToCustomPath(taskConfiguration, _outputDictionary);
					}
				} catch (Exception) {
					_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyFailToSaveOutputs", "Task finished successfully fail to save the outputs");
					_taskState.StateCode = TaskStateCode.FinishedSuccessfullyFailToWriteOutput;
					isFinishedSuccefully = false;
				}
				List<EventToOutputs> outputsDividedByDataGroups = new List<EventToOutputs>();
				if (_outputDictionary.Count > 0) {
					foreach (var component in _outputDictionary) {

						// Files are grouped by event index within each component. A file whose
						// name is not in _outputNameToEventID, such as a periodic sheet, belongs
						// to no group.
						Dictionary<long, EventToOutputs> eventsInOutputs = new Dictionary<long, EventToOutputs>();
						var outputList = component.Value.Item2;

						for (int i = 0; i < outputList.Count; i++) {
							EventToOutputs eventOutput = null;

							long eventId;
							// The event lookup uses the original temp name, before any move below
							// renames the entry. The first file of an event creates its group; for
							// later files, the second TryGetValue finds the existing group and
							// sets eventOutput to it.
							if (_outputNameToEventID.TryGetValue(outputList[i], out eventId) && !eventsInOutputs.TryGetValue(eventId, out eventOutput)) {
								eventOutput = new EventToOutputs(component.Key, eventId, new List<string>());
								eventsInOutputs.Add(eventId, eventOutput);
							}
							// move from tempFolder to new output folder
							String isFtpDefaultOutputPathStr;
							// When no output path is configured, each file is moved from the temp
							// folder to the master directory and its list entry is overwritten
							// with the new path. Both the event groups and _outputs then record
							// the final location.
							if (!taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out isFtpDefaultOutputPathStr)) {
								// Move each output from Temp to default output directory 
								outputList[i] = MoveOutputFilesToDefaultFolder(materDirectory, outputList[i]);
							}

							if (eventOutput != null) {
								eventOutput.OutputPath.Add(outputList[i]);
							}
						}
						if (eventsInOutputs.Count > 0) {
							outputsDividedByDataGroups.AddRange(eventsInOutputs.Values.ToList());
						}

					}
					// From here on, the instance's output directory is the master directory.
					_outputDirectory = materDirectory;

					foreach (KeyValuePair<Guid, Tuple<string, List<string>>> pair in _outputDictionary) {
						foreach (string outputPath in pair.Value.Item2) {
							// One output entry per file, tagged with its dictionary key, so the
							// files of the combined entry are tagged Guid.Empty.
							this._outputs.Add(new Data.CSVOutput(pair.Key) { OutputFullName = outputPath});
						}
					}
					if (outputsDividedByDataGroups.Count > 0) {
						// The events index replaces any AdditionalData set earlier, such as the
						// event id XML written by RunEventBaseExportTask.
						_taskState.AdditionalData = base.WriteEventsIndexToOutpus(outputsDividedByDataGroups);
					}
				}
				string notificationMessage = "";
				string notificationMessageSMS = "";
				// Component names for the notification are read again from the configuration, not
				// taken from the outputs.
				Dictionary<ComponentMeasurementPoint, string> componentsVirtualNames = base.GetTaskComponents(taskConfiguration);
				List<String> compsNames = new List<String>();
				foreach (ComponentMeasurementPoint componentMeasurementPoint in componentsVirtualNames.Keys) {
					compsNames.Add(componentsVirtualNames[componentMeasurementPoint]);
				}

				// Read with the non-Try getter, unlike the earlier trigger lookup, which defaulted
				// to Immediate.
				var taskTrigger = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
				// The state is set to success only when delivery did not fail; otherwise the
				// partial-success code set above is kept.
				if (isFinishedSuccefully) {
					_taskState.Progress = 100;
					_taskState.StateCode = TaskStateCode.FinishedSuccessfully;
					// An events-only run with no files reports the without-outputs text instead of
					// the plain success text.
					if (eventsOnly && _outputDictionary.Count == 0) {
						_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyWithoutOutputs", "Task finished successfully without outputs");
					} else {
						_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
					}
				}
				// find relevant event to show on notification
				EventBase requestedEvent = null;
				string requestedEventMessage = string.Empty;
				PQZTimeSpan? addToNotificationTime = null;
				Int64 eventSystemIdx;
				String eventComponentIDStr;
				HashSet<EventBase> reqEvents = null;
				if( taskConfiguration.TryGetConfigurationValue<Int64>(StandardConfigurationEnum.EVENT_ID, out eventSystemIdx) && taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out eventComponentIDStr)) {
					// Unlike the earlier TryParse, the Guid constructor throws FormatException on
					// a bad string, and the outer catch turns that into FinishedWithErrors.
					var eventComponentID = new Guid(eventComponentIDStr);

					// The event fetched by system index supplies both the event message and the
					// time from which the configured notification offset is computed.
					GetEventBySystemIndex(eventComponentID, eventSystemIdx, out reqEvents, out requestedEventMessage);  // get event by event system id from header

					if (reqEvents != null && reqEvents.Count > 0) {
						// Only the first event of the returned set is shown; when several match,
						// HashSet order decides which one that is.
						requestedEvent = reqEvents.First();

						addToNotificationTime = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(requestedEvent.StartTime.TicksTelroLor));   // add offset 

					}
				}
			
				// The inherited builder receives the current state description, so this call has
				// to come after the success or failure description is final.
				GetEmailSMSNotificationMessage(compsNames, _taskName, "1.0.0.53", taskTrigger, _taskState.Description, TASK_GROUP, TASK_TYPE, out notificationMessage,
					out notificationMessageSMS, requestedEvent, requestedEventMessage, addToNotificationTime);
				_taskState.EmailNotificationMessage = notificationMessage;
				_taskState.SMSNotificationMessage = notificationMessageSMS;
			} catch (Exception e) {
				// HandleException first raises an Error event carrying the message. The code and
				// the description are then replaced, and the raise below reports
				// FinishedWithErrors.
				HandleException(e.Message);
				_taskState.StateCode = TaskStateCode.FinishedWithErrors;
				_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedWithErrors", "Task finished with errors");

			}
			// Reached on every path except the early returns, which raise the event themselves.
			TaskStateChanged(this, _taskStateChangeEventArgs);
		}

		/// <summary>
		/// Sets the code and the description and raises the event in one step; Run's skip path uses
		/// it.
		/// </summary>
		private void HandleEngineStateChange(TaskStateCode taskStateCode, string stateDescription) {
			_taskState.StateCode = taskStateCode;
			_taskState.Description = stateDescription;
			TaskStateChanged(this, _taskStateChangeEventArgs);
		}

		/// <summary>
		/// Stop the task
		/// </summary>
		/// <returns></returns>
		public FENROBEX.AddOn.Views.Tasks.IOperationStatus Stop() {
			// Stop only sets the flag and always reports success. Work ends at the next _stopTask
			// check, and those checks sit between steps and before each section request, so a
			// request already in flight finishes first.
			this._stopTask = true;
			return new OperationStatus("", AddOn.Views.Tasks.OperationCode.Successfull);
		}

		/// <summary>
		/// Suspends this instance.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		public FENROBEX.AddOn.Views.Tasks.IOperationStatus Suspend() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Resumes this instance.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		public FENROBEX.AddOn.Views.Tasks.IOperationStatus Resume() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Validates the specified xml configuration.
		/// </summary>
		/// <param name="xmlConfiguration">The xml configuration.</param>
		/// <returns></returns>
		public FENROBEX.AddOn.Views.Tasks.IOperationStatus Validate(String xmlConfiguration) {
			// Parsing and the check of common keys are inherited. A non-empty list of missing keys
			// yields Failed with a translated prefix; anything else yields success.
			var taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration, null);
			var missingConfs = base.ValidateCommonConfigurations(taskConfiguration);
			if (!string.IsNullOrEmpty(missingConfs)) {
				return new OperationStatus(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Missing", "Missing") + ": " + missingConfs, AddOn.Views.Tasks.OperationCode.Failed);
			}
			return new OperationStatus("", AddOn.Views.Tasks.OperationCode.Successfull);
		}

		/// <summary>
		/// Notifies the specified request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		public FENROBEX.AddOn.Views.Tasks.IOperationStatus Notify(string request) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Notifies the specified request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		/// <exception cref="NotImplementedException"></exception>
		public FENROBEX.AddOn.Views.Tasks.IOperationStatus Notify(byte[] request) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Get the output of the task 
		/// </summary>
		/// <returns></returns>
		public IEnumerable<AddOn.Views.Tasks.IOutput> GetOutput() {
			// Returns the live list, not a copy, so entries added by a later run also appear to a
			// caller that kept the reference.
			return _outputs;
		}

		/// <summary>
		/// Gets the processed components.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		public IEnumerable<Guid> GetProcessedComponents() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Request the specified request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		/// <exception cref="System.NotImplementedException"></exception>
		public string Request(string request) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Request the specified request in bytes.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		/// <exception cref="NotImplementedException"></exception>
		public byte[] Request(byte[] request) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Occurs when [task state changed].
		/// </summary>
		public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

		/// <summary>
		/// Method for disposing of resources.
		/// </summary>
		public void Dispose() {

		}


		/// <summary>
		/// Event-triggered runs are never events-only. Any other run counts as events-only only
		/// when its output records data is an EventsOnlyOutputRecordsTypeData; null and the other
		/// kinds give false.
		/// </summary>
		private bool IsEventsOnlyRunning(ConfigurationParameterAndValueContainer taskConfiguration) {
			var taskTriggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
			if (taskTriggerType == TaskTriggerType.EventBase) {
				return false;
			}

			var outputRecordsData = GetOutputRecordsData(taskConfiguration);
			if (outputRecordsData == null) {
				return false;
			}
			if (!(outputRecordsData is EventsOnlyOutputRecordsTypeData)) {
				return false;
			}

			return true;
		}




		#endregion

		#region private helper functions

		/// <summary>
		/// calculates how many sections there is in a requested period for export task
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		/// <param name="componentElectricalMap"></param>
		/// <param name="sync"></param>
		/// <param name="componentID"></param>
		/// <param name="componentParams"></param>
		/// <returns></returns>
		private int CalculateNumberOfSectionsInPeriod(long startTime, long endTime,
			SystemElectricalMappingByTime componentElectricalMap, SyncInterval sync,
			Guid componentID, List<MeasurementParameterBase> componentParams) {
			long timeIntervalInSeconds;
			// Taks is trigger by schedule or event
			// We need to bring a constant number of requests per configurable period of time
			var interval = CalculateTimeIntervalInSeconds(startTime, endTime, componentID, sync);
			if (interval.HasValue) {
				timeIntervalInSeconds = interval.Value;
			} else {
				timeIntervalInSeconds = CalculateTimeIntervalFromCalcBase(startTime, endTime, componentID, componentParams);
			}

			// can't have more sections than the time period 
			if (endTime - startTime < timeIntervalInSeconds) {
				return 1;
			}
			return (int)Math.Ceiling(((endTime - startTime)) / ((double)timeIntervalInSeconds));
		}

		/// <summary>
		/// calculates how many points there is in a requested period for export task
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		/// <param name="componentElectricalMap"></param>
		/// <param name="sync"></param>
		/// <param name="componentID"></param>
		/// <param name="componentParams"></param>
		/// <returns></returns>
		private int CalculateNumberOfPoints(long startTime, long endTime,
			SystemElectricalMappingByTime componentElectricalMap, SyncInterval sync,
			Guid componentID, List<MeasurementParameterBase> componentParams) {
			long timeIntervalInSeconds;
			// Taks is trigger by schedule or event
			// We need to bring a constant number of requests per configurable period of time
			var interval = CalculateTimeIntervalInSeconds(startTime, endTime, componentID, sync);
			if (interval.HasValue) {
				timeIntervalInSeconds = interval.Value;
			} else {
				timeIntervalInSeconds = CalculateTimeIntervalFromCalcBase(startTime, endTime, componentID, componentParams);
			}

			// can't have more sections than the time period 
			if (endTime - startTime < timeIntervalInSeconds) {
				return 1;
			}
			return (int)Math.Ceiling(((endTime - startTime)) / ((double)timeIntervalInSeconds));
		}

		/// <summary>
		/// Method Creates CSV files with all the data records and parameters
		/// </summary>
		/// <param name="compID">component ids</param>
		/// <param name="compVirtualName">components virtual names</param>
		/// <param name="feederNum">Feeder numbers</param>
		/// <param name="startTime">the start time of the whole report</param>
		/// <param name="endTime">the end time of the who report</param>
		/// <param name="GMTOffset">time zone</param>
		/// <param name="waitForDatainHours">time to wait for available data </param>
		/// <param name="lowResParameters">parameters that need to be in low resolution</param>
		/// <param name="highResParameters">parameters that need to be in high resolution</param>
		/// <param name="waveformResParameters">parameters that need to be in waveform resolution</param>
		/// <param name="waveResType">waveform resoultion</param>
		/// <param name="energyResParameters">parameters that need to be in energy resolution</param>
		/// <param name="energyResType">energy resoultion</param>
		/// <param name="componentElectricalMap">electrical mapping per component</param>
		/// <param name="CSVProgress">the progress this method needs to hit when done</param>
		/// <param name="eventsToLog">events to write to the events log page</param>
		/// <param name="eventID">the related event system index</param>
		private List<string> CreateCSVFiles(List<Guid> compID, List<string> compVirtualName,
			List<uint> feederNum, long startTime, long endTime, PQZTimeSpan GMTOffset, double waitForDatainHours,
			Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> lowResParameters, Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters,
			HashSet<MeasurementParameterBase> waveformResParameters, ResolutionTypeData? waveResType,
			HashSet<MeasurementParameterBase> energyResParameters, EnergyResolutionTypeData? energyResType,
			List<SystemElectricalMappingByTime> componentElectricalMap,
			double CSVProgress,
			List<HashSet<EventBase>> eventsToLog = null, long? eventID = null) {
			// create low and high resolution dictionary for components.
			Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>> compsLowResParams = new Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>>();
			// Each resolution key maps to a list holding one parameter set per component, in
			// component order. Waveform and energy use plain lists, because they have no key.
			Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>> compsHighResParams = new Dictionary<ResolutionTypeData, List<HashSet<MeasurementParameterBase>>>();
			// create waveform parameters parameter per component
			List<HashSet<MeasurementParameterBase>> compsWaveformResParams = new List<HashSet<MeasurementParameterBase>>();
			List<HashSet<MeasurementParameterBase>> compsEnergyResParams = new List<HashSet<MeasurementParameterBase>>();
			List<string> outputListNames = new List<string>();
			List<HashSet<MeasurementParameterBase>> parameterWithoutNetwork = new List<HashSet<MeasurementParameterBase>>();
			// Creates a list of single parameter in each Hashset which is per component 
			for (int compNum = 0; compNum < compID.Count; compNum++) {
				// Every component gets fresh clones of all requested parameters, so feeder and
				// network changes for one component never touch the caller's sets or another
				// component's copy. singleCompParameters gathers all the clones of the component
				// for WaitForData.
				HashSet<MeasurementParameterBase> singleCompParameters = new HashSet<MeasurementParameterBase>();
				parameterWithoutNetwork.Add(singleCompParameters);
				#region parse to dictionary or save compWaveformResParams or compEnergyResParams
				if (lowResParameters != null && lowResParameters.Count > 0) {
					foreach (var lowResParSet in lowResParameters) {
						HashSet<MeasurementParameterBase> allWithoutNetworkSigantures = new HashSet<MeasurementParameterBase>();
						List<HashSet<MeasurementParameterBase>> lowResList;
						// The first component creates the list for a key, and later components
						// append to it. Every component walks the same dictionary, so for every
						// key the list position equals the component index.
						if (!compsLowResParams.TryGetValue(lowResParSet.Key, out lowResList)) {
							lowResList = new List<HashSet<MeasurementParameterBase>>();
							compsLowResParams.Add(lowResParSet.Key, lowResList);
						}
						// Once we add a key to the dictinary we can add it the list
						lowResList.Add(allWithoutNetworkSigantures);
						// after we added the hashset to the list we can copy the parameters 
						foreach (var item in lowResParSet.Value) {
							var itemCopy = item.Clone() as MeasurementParameterBase;
							// Adding a clone so we don't change data in other tasks if running in parallel
							allWithoutNetworkSigantures.Add(itemCopy);
							singleCompParameters.Add(itemCopy);
						}
						// The inherited helper adjusts the clones for this component's electrical
						// mapping and feeder. compID, feederNum and componentElectricalMap must be
						// parallel lists of equal length.
						SetNetworkAccordingToFeederToParameters(componentElectricalMap[compNum], feederNum[compNum], allWithoutNetworkSigantures);
					}
				}
				#endregion
				#region parse to dictionary focus
				if (highResParameters != null && highResParameters.Count > 0) {
					foreach (var highResParSet in highResParameters) {
						List<HashSet<MeasurementParameterBase>> highResList;
						HashSet<MeasurementParameterBase> allWithoutNetworkSigantures = new HashSet<MeasurementParameterBase>();
						if (!compsHighResParams.TryGetValue(highResParSet.Key, out highResList)) {
							highResList = new List<HashSet<MeasurementParameterBase>>();
							compsHighResParams.Add(highResParSet.Key, highResList);
						}
						highResList.Add(allWithoutNetworkSigantures);
						foreach (var item in highResParSet.Value) {
							var itemCopy = item.Clone() as MeasurementParameterBase;
							allWithoutNetworkSigantures.Add(itemCopy);
							singleCompParameters.Add(itemCopy);
						}
						SetNetworkAccordingToFeederToParameters(componentElectricalMap[compNum], feederNum[compNum], allWithoutNetworkSigantures);
					}
				}
				#endregion
				#region waveform and/or energy part
				// Waveform and energy sets get the same clone and feeder treatment, but each adds
				// just one set per component to its list.
				if (waveformResParameters != null && waveformResParameters.Count > 0) {
					HashSet<MeasurementParameterBase> allWithoutNetworkSigantures = new HashSet<MeasurementParameterBase>();
					foreach (var item in waveformResParameters) {
						var itemCopy = item.Clone() as MeasurementParameterBase;
						allWithoutNetworkSigantures.Add(itemCopy);
						singleCompParameters.Add(itemCopy);
					}
					//copy waverform parameters for this particular component ove and update feeders
					SetNetworkAccordingToFeederToParameters(componentElectricalMap[compNum], feederNum[compNum], allWithoutNetworkSigantures);
					// after we update the feeders we can add it to the list
					compsWaveformResParams.Add(allWithoutNetworkSigantures);
				}
				if (energyResParameters != null && energyResParameters.Count > 0) {
					HashSet<MeasurementParameterBase> allWithoutNetworkSigantures = new HashSet<MeasurementParameterBase>();
					foreach (var item in energyResParameters) {
						var itemCopy = item.Clone() as MeasurementParameterBase;
						allWithoutNetworkSigantures.Add(itemCopy);
						singleCompParameters.Add(itemCopy);
					}
					//copy energy parameters for this particular component ove and update feeders
					SetNetworkAccordingToFeederToParameters(componentElectricalMap[compNum], feederNum[compNum], allWithoutNetworkSigantures);
					// after we update the feeders we can add it to the list
					compsEnergyResParams.Add(allWithoutNetworkSigantures);
				}
				#endregion

			}

			#region server request part
			// wait to get available data 
			if (_stopTask) return null;

			// now we diverge from the regular states
			_taskState.StateCode = TaskStateCode.WaitForData;
			// Subscribers see WaitForData before the per-component waits, which run one after
			// another. Each wait uses the same availability percentage and the same maximum wait
			// in hours.
			TaskStateChanged(this, _taskStateChangeEventArgs);
			for (int compNumber = 0; compNumber < compID.Count; compNumber++) {
				WaitForData(compID[compNumber], parameterWithoutNetwork[compNumber], new PQZDateTime(startTime),
							new PQZDateTime(endTime), MIN_PERS_AVAILABLE_DATA, waitForDatainHours);
				if (_stopTask) return null;
			}
			// when this method finishes we need to return to the "do your task state"
			_taskState.StateCode = TaskStateCode.RequestingData;
			// RequestingData is raised once all waits are done and before any file is written.
			TaskStateChanged(this, _taskStateChangeEventArgs);

			// Each low or high resolution key is one sheet, waveform and energy are one each, and
			// the events log is one whenever eventsToLog is not null, even if it is empty. For
			// example, two low keys, one high key, waveform sets and an events list give 2 + 1 + 1
			// + 0 + 1 = 5 sheets.
			Int32 numberOfTypes = 0
				+ (lowResParameters != null && lowResParameters.Count > 0 ? lowResParameters.Count : 0)
				+ (highResParameters != null && highResParameters.Count > 0 ? highResParameters.Count : 0)
				+ (waveformResParameters != null && waveformResParameters.Count > 0 ? 1 : 0)
				+ (energyResParameters != null && energyResParameters.Count > 0 ? 1 : 0)
				+ (eventsToLog != null ? 1 : 0); // sum up number of sheets for output
			double currentFilesProgress = 0;
			// The configuration share is 5 percent of the budget, and the rest is split across the
			// sheets. With a budget of 100 and five sheets, 5 is added at once and each sheet adds
			// 95 / 5 = 19, for 100 in total.
			double progressPerConfigurationSheetas = CONFIGURATION_SHEET_PROGRESS_PERCENTAGE * CSVProgress;
            if (numberOfTypes != 0 )
            {
				currentFilesProgress = CSVProgress * (1 - CONFIGURATION_SHEET_PROGRESS_PERCENTAGE) / numberOfTypes;
			}
            else
            {
				// With no sheets counted, the per-sheet share is the whole remaining 95 percent of
				// the budget.
				currentFilesProgress = CSVProgress * (1 - CONFIGURATION_SHEET_PROGRESS_PERCENTAGE);
			}
			


			if (waveformResParameters == null || waveformResParameters.Count == 0) {
				waveResType = null;
			}
			if (energyResParameters == null || energyResParameters.Count == 0) {
				energyResType = null;
			}

			// now export all the rest of the data
			HanldeEngineProgressChange(progressPerConfigurationSheetas);
			#endregion

			#region write the cvs files for low and high resolution
			// create the required cvs files . first for low resolution
			if (_stopTask) return null;
			if (_stopTask) return null;
			if (compsLowResParams != null && compsLowResParams.Count > 0) {
				try {
					// One file per low resolution key, titled with the translated low title and
					// the resolution's description. Low resolution data is requested without
					// forcing binary data, unlike high resolution and waveform data. Any failure
					// is rethrown as an ArgumentException that carries only the message.
					foreach (var zippedResolutionTypeData in compsLowResParams) {
						string jsonProp = LOW_PARAMS_TITLE + " " + EnumHelper.Description(zippedResolutionTypeData.Key);
						string outputFileName = CreateCSVFileWithData(jsonProp, compID, compVirtualName,
							zippedResolutionTypeData.Value,
							startTime, endTime, GMTOffset, false,
							componentElectricalMap, currentFilesProgress, eventID);
						// An empty name means a stop was seen further down, so nothing is
						// recorded.
						if (!string.IsNullOrEmpty(outputFileName)) {
							outputListNames.Add(outputFileName);
						}
					}
				} catch (Exception ex) {
					throw new ArgumentException(ex.Message);
				}
			}
			// now for high resolution
			if (compsHighResParams != null && compsHighResParams.Count > 0) {
				try {
					foreach (var zippedResolutionTypeData in compsHighResParams) {
						// High resolution files follow the same pattern, but request with
						// isForceBinaryData set to true.
						string jsonProp = HIGH_PARAMS_TITLE + " " + EnumHelper.Description(zippedResolutionTypeData.Key);
						string outputFileName = CreateCSVFileWithData(jsonProp, compID, compVirtualName,
								zippedResolutionTypeData.Value,
								startTime, endTime, GMTOffset, true,
								componentElectricalMap, currentFilesProgress, eventID);
							if (!string.IsNullOrEmpty(outputFileName)) {
								outputListNames.Add(outputFileName);
							}
						}
				} catch (Exception ex) {
					throw new ArgumentException(ex.Message);
				}
			}
			// now for Waveform parameters if exists
			if (compsWaveformResParams != null && compsWaveformResParams.Count > 0) {
				try {
					// All components' waveform sets go into one file with the waveform title. The
					// energy block below does the same, with binary data not forced.
					string outputFileName = CreateCSVFileWithData(WAVEFORM_PARAMS_TITLE, compID, compVirtualName,
							compsWaveformResParams, startTime, endTime, GMTOffset, true,
							componentElectricalMap, currentFilesProgress, eventID);
					// add curren file name to outputList
					if (!string.IsNullOrEmpty(outputFileName)) {
						outputListNames.Add(outputFileName);
					}
				} catch (Exception ex) {
					throw new ArgumentException(ex.Message);
				}
			}
			// now for Energy parameters if exists
			if (compsEnergyResParams != null && compsEnergyResParams.Count > 0) {
				try {
					string outputFileName = CreateCSVFileWithData(ENERGY_PARAMS_TITLE, compID, compVirtualName,
							compsEnergyResParams, startTime, endTime, GMTOffset, false,
							componentElectricalMap, currentFilesProgress, eventID);
					// add curren file name to outputList
					if (!string.IsNullOrEmpty(outputFileName)) {
						outputListNames.Add(outputFileName);
					}
				} catch (Exception ex) {
					throw new ArgumentException(ex.Message);
				}
			}

			// Each component's events are sorted ascending by event index. When eventsToLog is
			// null or empty, this list stays empty, yet the events log page is still created
			// below.
			List<SortedSet<EventBase>> disregardedEventsToEventLog = new List<SortedSet<EventBase>>();
			if (eventsToLog != null && eventsToLog.Count > 0) {
				for (int i = 0; i < eventsToLog.Count; i++) {
					// add all events to a sort set
					var eventsToLogSorted = new SortedSet<EventBase>(eventsToLog[i], EventBase.EventIndexAscending());
					disregardedEventsToEventLog.Add(eventsToLogSorted);
				}
			}

			// The events log page is written on every call that was not stopped, and it advances
			// progress by one sheet share.
			string eventsLogPageFile = CreateEventsLogPage(compID, disregardedEventsToEventLog, currentFilesProgress, startTime, GMTOffset, compVirtualName, eventID);

			if (!string.IsNullOrEmpty(eventsLogPageFile)) {
				outputListNames.Add(eventsLogPageFile);
			}
			#endregion
			// if there is no output at all we need to create an empty csv file
			if ((lowResParameters == null || lowResParameters.Count == 0) && (highResParameters == null || highResParameters.Count == 0)
					&& (waveformResParameters == null || waveformResParameters.Count == 0) && (energyResParameters == null || energyResParameters.Count == 0)) {
				// When no parameters were requested at all, this runs for the first component and
				// advances progress by one sheet share.
				CreateEmptyCSVReport(compID.First(), startTime, endTime, GMTOffset, currentFilesProgress);
			}

			return outputListNames;
		}

		private string CreateEventsLogPage( List<Guid> compID, List<SortedSet<EventBase>> eventsToEventLog, double sheetProgress, long stratTime, PQZTimeSpan GMTOffset, List<string> virtualName, long? eventID) {

			// A stopped run gets no events log file, and the caller's emptiness check then adds
			// nothing.
			if (_stopTask) return string.Empty;

			string fileName = string.Empty;
			// Naming follows the data files: event-style names when an event index is given, and
			// periodic names otherwise. When several components share the file, the name is built
			// from Guid.Empty and an empty component name. The start time is shifted by the GMT
			// offset before it goes into the name.
			if (eventID != null) {
				if (compID.Count > 1) {
					fileName = BuildEventOutput(Guid.Empty, string.Empty, stratTime + GMTOffset.TicksTelroLor, eventID.Value, EVENTS_LOG_TITLE);
				} else {
					fileName = BuildEventOutput(compID.First(), virtualName.First(), stratTime + GMTOffset.TicksTelroLor, eventID.Value, EVENTS_LOG_TITLE);
				}
			} else {
				if (compID.Count > 1) {
					fileName = BuildPeriodicOutput(Guid.Empty, string.Empty, stratTime + GMTOffset.TicksTelroLor, EVENTS_LOG_TITLE);
				} else {
					fileName = BuildPeriodicOutput(compID.First(), virtualName.First(), stratTime + GMTOffset.TicksTelroLor, EVENTS_LOG_TITLE);
				}
			}
			// A new writer using the task separator writes all the sorted sets, together with the
			// component names, the offset and the ISO 8601 and UTC choices.
			var csvWriter = new CSVWriter(fileName, _taskSeparator);
			csvWriter.WriteNewFileEventsLog(eventsToEventLog, virtualName, GMTOffset, _isUseISO8601, _isUseUTC);
			HanldeEngineProgressChange(sheetProgress);
			return fileName;
		}

		/// <summary>
		/// Get frequency value 
		/// </summary>
		/// <param name="compID"></param>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		/// <param name="componentElectricalMap"></param>
		private void GetFrequencyValue(Guid compID, long startTime, long endTime, SystemElectricalMappingByTime componentElectricalMap) {
			uint freqChannel = 0;
			if (componentElectricalMap != null) {
				freqChannel = GetFreqChannelFromSystemElectricalMapping(startTime, endTime, componentElectricalMap);
			}
			if (freqChannel == 0) {
				freqChannel = FRQUENCY_CHANNEL_NUM;
			}

			double freqValue = DEFAULT_FREQUENCY_VALUE;
			base.TryGetFrequencyValueFromServer(startTime, endTime, compID, out freqValue);
			
		}

		private void CreateEmptyCSVReport(Guid compID, long startTime, long endTime, PQZTimeSpan PQZOffset, double sheetProgress) {
			// Progress advances once per empty report, by one sheet share.
			CreateEmptyCSVSheet(compID, startTime, endTime, PQZOffset); // create empty Data sheet 
			HanldeEngineProgressChange(sheetProgress); // we do it one time so we can call this method
		}

		private string CreateCSVFileWithData(string postFix, List<Guid> componentID, List<string> compVirtualName,
			List<HashSet<MeasurementParameterBase>> parametersOfAllComponents, long startTime, long endTime, PQZTimeSpan pqzOffset, bool isForceBinaryData,
			List<SystemElectricalMappingByTime> componentElectricalMap, double progress, long? eventID) {
			// Only continue if there is one or more parameters
			if (parametersOfAllComponents == null || parametersOfAllComponents.Count == 0) {
				// A sheet needs at least one component set; every caller here calls this only when
				// its list is non-empty.
				throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("ExportCSVTask_CannotCreateSheetWithoutParameters", "Cannot create sheet without parameters") + ".");
			}
			// An empty name tells the callers' IsNullOrEmpty checks to record nothing for this
			// sheet.
			if (_stopTask) return string.Empty;
			List<List<NetworkFeederMeasurementParameter>> componentNetworkSignals = new List<List<NetworkFeederMeasurementParameter>>();
			List<List<ChannelMeasurementParameter>> channelParameters = new List<List<ChannelMeasurementParameter>>();
			List<List<CustomMeasurementParameter>> customParameters = new List<List<CustomMeasurementParameter>>();
			// Each component's parameters are split by runtime type into three lists, so the three
			// outer lists stay parallel to the component lists. Channel is tested first, then
			// network feeder, then custom, and a parameter of none of these types is left out.
			foreach (var parameters in parametersOfAllComponents) {
				// Server gets a list of all signals to response. in this case this is whit all the parameters of all components
				// and server will cross reference this list to the subscription of each component
				List<NetworkFeederMeasurementParameter> networkSignals = new List<NetworkFeederMeasurementParameter>();
				List<ChannelMeasurementParameter> channels = new List<ChannelMeasurementParameter>();
				List<CustomMeasurementParameter> customs = new List<CustomMeasurementParameter>();
				componentNetworkSignals.Add(networkSignals);
				channelParameters.Add(channels);
				customParameters.Add(customs);

				// Fills up the request with the relevant signals
				foreach (var measurementParameter in parameters) {
					// We need to know if the signal is custom/channel/network to write to different SetSignals
					var chParam = measurementParameter as ChannelMeasurementParameter;
					if (chParam != null) {
						channels.Add(chParam);
					} else {
						var netSig = measurementParameter as NetworkFeederMeasurementParameter;
						if (netSig != null) {
							networkSignals.Add(netSig);
						} else {
							var customParam = measurementParameter as CustomMeasurementParameter;
							if (customParam != null) {
								customs.Add(customParam);
							}
						}
					}
				}
				// A component's network signals may name only one network; the inherited check
				// rejects a mix with a translated message.
				if (networkSignals.Count > 0 && !CheckOnlyOneNetworkInList(networkSignals)) {
					throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_CannotBeMoreThanOneNetworkFeeder", "Cannot be more than one network feeder") + ".");
				}
			}
			// The sheet's sync interval is read from the first element of the first component's
			// set, so all parameters of one sheet are taken to share it. An empty first set makes
			// First throw here, outside the try below.
			SyncInterval sync = parametersOfAllComponents.First().First().SyncInterval;

			try {
				if (_stopTask) return string.Empty;
                return WriteDataToCSVFile(postFix,componentID, compVirtualName, 
					componentNetworkSignals, channelParameters, customParameters, startTime, endTime, pqzOffset,
					isForceBinaryData, sync, componentElectricalMap, progress, eventID);
			}  catch (Exception ex) {
				throw new ArgumentException(ex.Message);
			}
		}

		/// <summary>
		/// determine the format to write the data in the cvs
		/// </summary>
		/// <param name="postFix"></param>
		/// <param name="compIDs"></param>
		/// <param name="compNames"></param>
		/// <param name="componentNetworkSignals"></param>
		/// <param name="channelParameters"></param>
		/// <param name="customParameters"></param>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		/// <param name="pqzOffset"></param>
		/// <param name="isForceBinaryData"></param>
		/// <param name="sync"></param>
		/// <param name="componentElectricalMap"></param>
		/// <param name="progress"></param>
		/// <param name="eventID"></param>
		/// <returns></returns>
		private string WriteDataToCSVFile(string postFix, List<Guid> compIDs, List<string> compNames, List<List<NetworkFeederMeasurementParameter>> componentNetworkSignals,
			List<List<ChannelMeasurementParameter>> channelParameters, List<List<CustomMeasurementParameter>> customParameters,
			long startTime, long endTime, PQZTimeSpan pqzOffset, bool isForceBinaryData, SyncInterval sync,
			List<SystemElectricalMappingByTime> componentElectricalMap, double progress,
			long? eventID) {
			// The out variables below are refilled for every section inside the loop.
			List<InstantConfigurationRecord> confs = null; //this is filled in the GetConfAndDataRecordsFromServerForMultiComponents method
			List<BaseDataRecord> data = null;// this is filled in the GetConfAndDataRecordsFromServerForMultiComponents method
			List<List<ConfigurationParameterBase>> streamInputParameterPerComponent = null;// this is filled in the SetServerRequestConfigurationsForMultiComponents method
			List<List<MeasurementParameterBase>> paramInStramRequest = null;// this is filled in the SetServerRequestConfigurationsForMultiComponents method
			int totalParamInStreamRequest = 0;// this is filled in the SetServerRequestConfigurationsForMultiComponents method
			List<string> extraHeaderLines = null;

			#region set sync according to requested parameters

			// With several components, period and 200 ms syncs are replaced by a fixed interval
			// taken from a samples-per-second rate, so every component is requested on a common
			// grid. A single component keeps its own sync.
			if (compIDs.Count > 1) {
				switch (sync.SyncIntervalEnum) {
					case (IntervalSynchronized.Period):
						// The calculation base comes from the first network, channel or custom
						// parameter of the first component, in that order, with B10MIN when all
						// three are empty. The new interval is the reciprocal of the rate: 0.5
						// samples per second gives 2.
						CalculationBase calcBaseMin = CalculationBase.B10MIN;
						if (componentNetworkSignals.Count > 0 && componentNetworkSignals.First().Count > 0)
							calcBaseMin = componentNetworkSignals.First().First().CalcultionBase;
						else if (channelParameters.Count > 0 && channelParameters.First().Count > 0)
							calcBaseMin = channelParameters.First().First().CalcultionBase;
						else if (customParameters.Count > 0 && customParameters.First().Count > 0)
							calcBaseMin = customParameters.First().First().CalcultionBase;
						double numberOfSamplesInSecond = CalculateNumberOfSamplesInSecondFromCalcBase(startTime, endTime,
							compIDs.First(), calcBaseMin);
						sync = new SyncInterval(1 / numberOfSamplesInSecond);
						break;
					case IntervalSynchronized.IS200MS:
					case IntervalSynchronized.Millisecond200:
						// The dynamic rate is read with .Value, so a null result throws
						// InvalidOperationException.
						double? dynamicNumberOfSamplesInSecond = CalculateNumberOfSamplesPerSecond(sync, startTime, endTime, compIDs.First());
						sync = new SyncInterval(1 / dynamicNumberOfSamplesInSecond.Value);
						break;
					default:
						// do nothing
						break;
				}
			}
			#endregion

			#region get and write data to csv file
			// start by dividing the requested data according to the calculated intervals
			long tempStartTime = startTime;
			if (_stopTask) return string.Empty;
			// The section length comes from the sync when possible, and otherwise from the
			// calculation base of the first component's parameters. Sections are the window
			// divided by that length, rounded up: a window of 10,000 with a length of 3,000 gives
			// ceil(3.33) = 4 sections, each worth a quarter of this sheet's progress share.
			long? dynamicTimeIntervalToSend = CalculateTimeIntervalInSeconds(startTime, endTime, compIDs.First(), sync);
			long timeIntervalToSend;
			if (dynamicTimeIntervalToSend.HasValue) {
				timeIntervalToSend = dynamicTimeIntervalToSend.Value;
			} else {
				List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
				parameters.AddRange(componentNetworkSignals.First());
				parameters.AddRange(channelParameters.First());
				parameters.AddRange(customParameters.First());
				timeIntervalToSend = CalculateTimeIntervalFromCalcBase(startTime, endTime, compIDs.First(), parameters);
			}
			bool firstTimePass = true;
			int sections = (int)Math.Ceiling(((endTime - startTime)) / ((double)timeIntervalToSend)); // number of sections
			double calculatedProgress = progress / sections;
			PQZDateTime? pqzPrevFileEndTime = null;
			string filewName = string.Empty;
			// The start time in the name is shifted by the offset, and a file shared by several
			// components uses Guid.Empty and no component name.
			if (eventID != null) {
				if (compIDs.Count > 1) {
					filewName = BuildEventOutput(Guid.Empty, string.Empty, startTime + pqzOffset.TicksTelroLor, eventID.Value, postFix);
				} else {
					filewName = BuildEventOutput(compIDs.First(), compNames.First(), startTime + pqzOffset.TicksTelroLor, eventID.Value, postFix);
				}
			} else {
				if (compIDs.Count > 1) {
					filewName = BuildPeriodicOutput(Guid.Empty, string.Empty, startTime + pqzOffset.TicksTelroLor, postFix);
				} else {
					filewName = BuildPeriodicOutput(compIDs.First(), compNames.First(), startTime + pqzOffset.TicksTelroLor, postFix);
				}
			}
			// One writer serves every section, so all sections append to the same file.
			var csvWriter = new CSVWriter(filewName, _taskSeparator);
			double frequency;
			// The frequency is fetched once for the whole window and reused for every section
			// request.
			base.TryGetFrequencyValueFromServer(startTime, endTime, compIDs.First(), out frequency);
			while (tempStartTime < endTime) {
				if (_stopTask) return string.Empty;
				long tempEndTime;
				// Dont want to go over tempEndTime
                if (timeIntervalToSend == 0)//  timeIntervalToSend == 0 means socket timeout gretter than 1 min. we neeed equal intervals
                {
					// A zero length sends the whole remaining window in one request; otherwise,
					// the last section is clipped to endTime.
					tempEndTime = endTime;
				}
				else if (tempStartTime + timeIntervalToSend > endTime) {
					tempEndTime = endTime;
				} else {
					tempEndTime = tempStartTime + timeIntervalToSend;
				}

				try {
					// The stream request is prepared for the section before the margin below is
					// applied.
					base.SetServerRequestConfigurationsForMultiComponents(componentNetworkSignals, channelParameters, customParameters, tempStartTime,
						tempEndTime, sync, componentElectricalMap, out streamInputParameterPerComponent, out paramInStramRequest, out totalParamInStreamRequest);
					if (_stopTask) return string.Empty;
					// With several sections, the request is widened on both sides by
					// PQZTimeSpan.FromMilliseconds(DEFAULT_FREQUENCY_VALUE).
					// CutValuesThatAlredyWritenToFile then drops values already written up to the
					// previous section's last stamp, so overlapping data is not written twice.
					if (sections > 1) {
						tempStartTime -= (PQZTimeSpan.FromMilliseconds(DEFAULT_FREQUENCY_VALUE).TicksTelroLor);//repeat call to server for section >0 or recalculated section 0
						tempEndTime += (PQZTimeSpan.FromMilliseconds(DEFAULT_FREQUENCY_VALUE).TicksTelroLor);
					}
					if (_stopTask) return string.Empty;
					// confs and data come back with one entry per component, in compIDs order, and
					// the loops below index them directly.
					base.GetConfAndDataRecordsFromServerForMultiComponents(compIDs, tempStartTime, tempEndTime, isForceBinaryData,
						paramInStramRequest, streamInputParameterPerComponent, totalParamInStreamRequest, frequency, out confs, out data);
					if (_stopTask) return null;
					FENROBEXRecordsContainer records = new FENROBEXRecordsContainer();
					// Each component's data is trimmed against the previous section, converted
					// with that component's own mapping and configuration, and merged into one
					// records container, so a single write call covers all components.
					for (int i = 0; i < compIDs.Count; i++) {
						BaseDataRecord dataB = data[i];
						base.CutValuesThatAlredyWritenToFile(ref dataB, pqzPrevFileEndTime);
						FENROBEXRecordsContainer convertedRecords = base.CreateStreamToConvert(tempStartTime, tempEndTime, pqzOffset, string.Empty /*propertyScriptToConvert*/,
							componentElectricalMap[i], confs[i], dataB);
						if (convertedRecords != null) {
							records.AddRecords(convertedRecords.GetRecords());
						}
					}

					// The loop overwrites the marker, so the last component in list order that
					// returned any timestamps decides where the next section's trim starts.
					for (int i = 0; i < compIDs.Count; i++) {
						BaseDataRecord dataB = data[i];
						if (data != null && dataB.DataTimeStamps.Count > 0) {
							pqzPrevFileEndTime = dataB.DataTimeStamps.Last();
						}
					}
					// Each component's parameter list is reordered so that min columns come before
					// the max columns of the same parameter; headers and data use the same order.
					List<List<MeasurementParameterBase>> ungruppedParams = new List<List<MeasurementParameterBase>>(paramInStramRequest.Count);
					foreach (var paramList in paramInStramRequest) {
						ungruppedParams.Add(OrderParameters(paramList));
					}

					// Headers are written only for the first section, from that section's
					// parameter lists.
					if (firstTimePass) {
						// take the the first time pass to write headers. 
						csvWriter.WriteHeadersToFile(ungruppedParams, compNames, out extraHeaderLines, _writeStatus);
					}
					if (records != null) {
						List<string> tmp = null;
						// The ISO 8601, UTC and status choices read in Run shape every row written
						// here.
						csvWriter.WriteDataToFile(records, ungruppedParams, compIDs, pqzOffset, _isUseISO8601, _isUseUTC, out tmp, null, _writeStatus); // params with duplication, so that we can write same param for diffrent components
					}
					//trying to release memmory :)
					firstTimePass = false;
					// Progress advances by this sheet's share divided by the number of sections.
					HanldeEngineProgressChange(calculatedProgress);
					data = null;
					confs = null;
					records = null;
				} catch (Exception ex) {
					// The references are cleared before the failure is rethrown as an
					// ArgumentException carrying only the message.
					data = null;
					confs = null;
					throw new ArgumentException(ex.Message);

				}
				// In the zero-length case, setting the start to the end ends the loop after one
				// request; otherwise, the start advances by the interval.
				if (timeIntervalToSend == 0)
				{
					tempStartTime = tempEndTime;//recalculate tempStarTime execpt for time value that already used.  so now it is equal to tempEndTime
				}
				else
				{
					tempStartTime += timeIntervalToSend;
				}
					
			}
			#endregion
			return filewName;
		}

		/// <summary>
		/// Orders the parameters.
		/// </summary>
		/// <param name="parameterList">The parameter list.</param>
		/// <returns></returns>
		private List<MeasurementParameterBase> OrderParameters(List<MeasurementParameterBase> parameterList) {


			// OrderBy is a stable sort and ToList makes a new list, so the caller's list keeps its
			// order, and parameters with equal group codes keep their relative order.
			parameterList = parameterList.OrderBy(p => p.GroupCode).ToList();



			for (int index = 0; index < parameterList.Count - 1; index++) {
				// Clones with the quantity forced to average are compared, so two neighbours that
				// differ only in quantity compare equal under the type's == operator. A max
				// directly followed by its matching min is swapped: [X max, X min] becomes [X min,
				// X max]. The pass runs once and looks only at adjacent pairs.
				MeasurementParameterBase minClone = parameterList[index].Clone() as MeasurementParameterBase;

				MeasurementParameterBase maxClone = parameterList[index + 1].Clone() as MeasurementParameterBase;
				minClone.Quantity = QuantityEnum.QAVG; maxClone.Quantity = QuantityEnum.QAVG;
				if (minClone == maxClone && parameterList[index].Quantity == QuantityEnum.QMAX && parameterList[index + 1].Quantity == QuantityEnum.QMIN) {
					var savedMinParameter = parameterList[index];
					parameterList[index] = parameterList[index + 1];
					parameterList[index + 1] = savedMinParameter;
				}
			}
			return parameterList;
		}

		/// <summary>
		/// Creates the empty CSV Sheet.
		/// </summary>
		/// <param name="compID">The component identifier.</param>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		/// <param name="PQZOffset">The offset.</param>
		private void CreateEmptyCSVSheet(Guid compID, long startTime, long endTime,PQZTimeSpan PQZOffset) {
		}

		/// <summary>
		/// Produces the component-to-files dictionary for schedule and single runs. The configured
		/// output records data is tested for three kinds: period only, events only, and periodic
		/// with events. Each kind that matches writes its files, either per component or combined
		/// for all components.
		/// </summary>
		private Dictionary<Guid, Tuple<string, List<string >>> RunSingleInstanceTask(ConfigurationParameterAndValueContainer taskConfiguration) {

			if (_stopTask) return null;

			Int64 dataStartTimeStamp = 0, dataEndTimeStamp = 0;
			PQZTimeSpan GMTOffset = default(PQZTimeSpan);
			double waitForDataInHours = 0;
			Dictionary<Guid, SystemElectricalMappingByTime> componentElectricalMap = null;
			Dictionary<ComponentMeasurementPoint, string> compPointAndOutputName = null;
			// The event-trigger arguments are false and null here, unlike in the event-based run.
			base.GetCommonConfigurations(taskConfiguration, out dataStartTimeStamp, out dataEndTimeStamp, out GMTOffset, out waitForDataInHours,
				out componentElectricalMap, out compPointAndOutputName, false, null);
			string taskSeparator;
			// The separator is read after GetCommonConfigurations but before any writer is
			// created.
			if (taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_EXPORT_CSV_SEPARATOR, out taskSeparator)) {
				_taskSeparator = taskSeparator;
			}
			if (compPointAndOutputName == null || compPointAndOutputName.Keys.Count == 0) {
				return new Dictionary<Guid, Tuple<string, List<string>>>();
			}

			// A failed mapping check gives the same empty result as having no components.
			if (!ValidateMappingPerEachComp(compPointAndOutputName, componentElectricalMap)) {
				return new Dictionary<Guid, Tuple<string, List<string>>>();
			}

			// get the data according to output task type
			bool isSingleReport = false;
			if (!taskConfiguration.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, out isSingleReport)) {
				isSingleReport = false;
			}
			// The kind of output records data decides which of the three blocks below produce
			// files.
			OutputRecordsTypeData outputTypeData = GetOutputRecordsData(taskConfiguration);
			Dictionary<Guid, Tuple<string, List<string>>> allCompsOutputDictionary = new Dictionary<Guid, Tuple<string, List<string>>>();

			if (_stopTask) return null;

			// iterate and run through every file in different manner
			if (!isSingleReport) {
				foreach (ComponentMeasurementPoint compPoint in compPointAndOutputName.Keys) {
					if (_stopTask) return null;
					// This point's files go to the list that GetOutputs returns for it.
					List<string> compRelatedOutput = ExportDataBaseTask.GetOutputs(allCompsOutputDictionary, compPoint, compPointAndOutputName[compPoint]);

					#region Task Period Specific
					PeriodOnlyOutputRecordsTypeData periodOnlyOutputRecordsTypeData = outputTypeData as PeriodOnlyOutputRecordsTypeData;
					if (periodOnlyOutputRecordsTypeData != null) {
						try {
							#region EventLog
							long premargin = 0, postmargin = 0;
							List<EventClass> requestedClasses;
							List<Tuple<EventClass, uint>> requestedCustomClasses;

							// Event log settings are required here. Without them, the run fails
							// with an ArgumentNullException, which the catch rewraps as an
							// ArgumentException.
							if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out requestedClasses, out requestedCustomClasses, out premargin, out postmargin)) {
								throw new ArgumentNullException("Event-log configurations Not found");
							}
							// The event log window is widened by both margins. The pre margin
							// shifts the start earlier, and the post margin is added to the
							// end.
							HashSet<EventBase> returnedEvent = base.GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStamp - premargin, dataEndTimeStamp + postmargin, requestedClasses, requestedCustomClasses);
							#endregion
							// The period sheets and the events log page for one component use the
							// full progress budget of 100.
							List<string> fileNames = CreateCSVFiles(new List<Guid>() { compPoint.SelectedCompID }, new List<string>() { compPointAndOutputName[compPoint] }, new List<uint>() { compPoint.FeederID }, dataStartTimeStamp, dataEndTimeStamp, GMTOffset,
								waitForDataInHours, periodOnlyOutputRecordsTypeData.LowResolutionParameters,
								periodOnlyOutputRecordsTypeData.HighResolutionParameters, periodOnlyOutputRecordsTypeData.WaveformResolutionParameters, periodOnlyOutputRecordsTypeData.WaveformResolutionParametersType,
								periodOnlyOutputRecordsTypeData.EnergyResolutionParameters, periodOnlyOutputRecordsTypeData.EnergyResolutionParametersType, new List<SystemElectricalMappingByTime>() { componentElectricalMap[compPoint.SelectedCompID] }, 100, new List<HashSet<EventBase>>() { returnedEvent }); // also write events to event-log page
							compRelatedOutput.AddRange(fileNames); // add curren file name to outputList
						} catch (Exception ex) {
							throw new ArgumentException(ex.Message);
						}
					}
					#endregion

					// Run events task
					EventsOnlyOutputRecordsTypeData eventOnlyOutputRecordsTypeData = outputTypeData as EventsOnlyOutputRecordsTypeData;
					if (eventOnlyOutputRecordsTypeData != null) {
						List<EventBase> events = new List<EventBase>(base.GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStamp, dataEndTimeStamp, eventOnlyOutputRecordsTypeData.RequestedEventsRecords, eventOnlyOutputRecordsTypeData.RequestedCustomEvents));
						// Get the number of items to advance the progress bar
						double progressPerEvent = ((double)100) / events.Count;
						if (events.Count > 0) {
							for (int j = 0; j < events.Count; j++) {
								// Margins below MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN are
								// raised to it and written back to the shared output records
								// object, so the raised values persist for later events and
								// components.
								if (eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
									eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
								}
								if (eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
									eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
								}
								// The window is [start - pre, end + post], and an event with no
								// end time (MinValue) is measured from its start. For start T, end
								// T + E, pre P and post Q, the window is [T - P, T + E + Q]. If
								// the window is still inverted, the end is set to start plus the
								// pre margin.
								long tempDataStartTimeStamp = new PQZDateTime(events[j].StartTime.TicksTelroLor - eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks).TicksTelroLor;
								long tempDataEndTimeStamp;
								if (events[j].EndTime == PQZDateTime.MinValue) {
									tempDataEndTimeStamp = new PQZDateTime(events[j].StartTime.TicksTelroLor + eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks).TicksTelroLor;
								} else {
									tempDataEndTimeStamp = new PQZDateTime(events[j].EndTime.TicksTelroLor + eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks).TicksTelroLor;
								}
								if (tempDataStartTimeStamp >= tempDataEndTimeStamp) {
									tempDataEndTimeStamp = tempDataStartTimeStamp + eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks;
								}
								// Each call's events log page holds just this event.
								List<HashSet<EventBase>> eventsToWrite = new List<HashSet<EventBase>>() { new HashSet<EventBase>() { events[j] } };
								try {
									// Only high resolution and waveform sheets are written, and
									// passing the event index gives them event-style names.
									List<string> fileNames = CreateCSVFiles(new List<Guid>() { compPoint.SelectedCompID },
										new List<string>() { compPointAndOutputName[compPoint] }, new List<uint>() { compPoint.FeederID }, tempDataStartTimeStamp, tempDataEndTimeStamp,
										GMTOffset, waitForDataInHours,
										null, eventOnlyOutputRecordsTypeData.HighResolutionParameters, eventOnlyOutputRecordsTypeData.WaveformResolutionParameters,
										eventOnlyOutputRecordsTypeData.WaveformResolutionParametersType, null, null, new List<SystemElectricalMappingByTime>() { componentElectricalMap[compPoint.SelectedCompID] }, progressPerEvent, eventsToWrite, events[j].SystemIndex);
									compRelatedOutput.AddRange(fileNames);
									foreach (string fileName in fileNames) {
										// Every file of this event is mapped to its index for the
										// grouping in Run; Dictionary.Add throws an
										// ArgumentException if a name is already present.
										_outputNameToEventID.Add(fileName, events[j].SystemIndex);
									}
								} catch (Exception ex) {
									throw new ArgumentException(ex.Message);
								}
							}
						}
					}

					// Periodic with events splits the budget: 40 goes to the periodic sheets and
					// the events log page, and 60 is shared by the event files, so three events
					// get 20 each.
					PeriodicAndEventsOutputRecordsTypeData periodicAndEventsOutputRecordsType = outputTypeData as PeriodicAndEventsOutputRecordsTypeData;
					if (periodicAndEventsOutputRecordsType != null) {
						// Periodic parameters
						try {
							#region EventLog
							// Get Events to return according to request configuration
							long premargin, postmargin;
							List<EventClass> requestedClasses;
							List<Tuple<EventClass, uint>> requestedCustomClasses;

							// As in the period-only block, the event log settings are required.
							if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out requestedClasses, out requestedCustomClasses, out premargin, out postmargin)) {
								throw new ArgumentNullException("Event-log configurations Not found");
							}
							HashSet<EventBase> returedEvent = base.GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStamp - premargin, dataEndTimeStamp + postmargin, requestedClasses, requestedCustomClasses);
							#endregion
							List<string> fileNames = CreateCSVFiles(new List<Guid>() { compPoint.SelectedCompID },
								new List<string>() { compPointAndOutputName[compPoint] }, new List<uint>() { compPoint.FeederID },
								dataStartTimeStamp, dataEndTimeStamp, GMTOffset, waitForDataInHours,
								periodicAndEventsOutputRecordsType.PeriodicPart.LowResolutionParameters, periodicAndEventsOutputRecordsType.PeriodicPart.HighResolutionParameters,
								periodicAndEventsOutputRecordsType.PeriodicPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsType.PeriodicPart.WaveformResolutionParametersType,
								periodicAndEventsOutputRecordsType.PeriodicPart.EnergyResolutionParameters, periodicAndEventsOutputRecordsType.PeriodicPart.EnergyResolutionParametersType,
								new List<SystemElectricalMappingByTime>() { componentElectricalMap[compPoint.SelectedCompID] }, 40, new List<HashSet<EventBase>>() { returedEvent });
							compRelatedOutput.AddRange(fileNames);
						} catch (Exception ex) {
							throw new ArgumentException(ex.Message);
						}

						// Event based parameters
						List<EventBase> recordsEvents = new List<EventBase>(base.GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStamp, dataEndTimeStamp, periodicAndEventsOutputRecordsType.EventsPart.RequestedEventsRecords, periodicAndEventsOutputRecordsType.EventsPart.RequestedCustomEvents));
						// With no events, the quotient is infinite but unused, because the loop
						// does not run.
						double progressPerEvent = ((double)60) / recordsEvents.Count;
						for (int j = 0; j < recordsEvents.Count; j++) {
							// Margins are raised and windows are built as in the events-only
							// block, using the EventsPart settings.
							if (periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
								periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
							}
							if (periodicAndEventsOutputRecordsType.EventsPart.PostEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
								periodicAndEventsOutputRecordsType.EventsPart.PostEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
							}
							long tempDataStartTimeStamp = new PQZDateTime(recordsEvents[j].StartTime.TicksTelroLor - periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks).TicksTelroLor;
							long tempDataEndTimeStamp;
							if (recordsEvents[j].EndTime == PQZDateTime.MinValue) {
								tempDataEndTimeStamp = new PQZDateTime(recordsEvents[j].StartTime.TicksTelroLor + periodicAndEventsOutputRecordsType.EventsPart.PostEventMarginPQZTicks).TicksTelroLor;
							} else {
								tempDataEndTimeStamp = new PQZDateTime(recordsEvents[j].EndTime.TicksTelroLor + periodicAndEventsOutputRecordsType.EventsPart.PostEventMarginPQZTicks).TicksTelroLor;
							}
							if (tempDataStartTimeStamp >= tempDataEndTimeStamp) {
								tempDataEndTimeStamp = tempDataStartTimeStamp + periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks;
							}
							List<HashSet<EventBase>> eventsToWrite = new List<HashSet<EventBase>>() { { new HashSet<EventBase>() { recordsEvents[j] } } };
							try {
								List<string> fileNames = CreateCSVFiles(new List<Guid>() { compPoint.SelectedCompID },
									new List<string>() { compPointAndOutputName[compPoint] }, new List<uint>() { compPoint.FeederID }, tempDataStartTimeStamp, tempDataEndTimeStamp, GMTOffset, waitForDataInHours,
									null, periodicAndEventsOutputRecordsType.EventsPart.HighResolutionParameters,
									periodicAndEventsOutputRecordsType.EventsPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsType.EventsPart.WaveformResolutionParametersType,
									null, null, new List<SystemElectricalMappingByTime>() { componentElectricalMap[compPoint.SelectedCompID] }, progressPerEvent, eventsToWrite, recordsEvents[j].SystemIndex); // also write events to event-log page

								compRelatedOutput.AddRange(fileNames);
								foreach (string fileName in fileNames) {
									_outputNameToEventID.Add(fileName, recordsEvents[j].SystemIndex);
								}
							} catch (Exception ex) {
								throw new ArgumentException(ex.Message);
							}
						}
					}
				}
			} else //run one csv report for all components
			  {
				// creating lists again. this time so we can write all components to the same files
				List<Guid> compIDs = new List<Guid>();
				// Parallel lists are built in key order, as in the event-based run, so all
				// components land in the same files.
				List<string> compVirtualNames = new List<string>();
				List<uint> feederNumbers = new List<uint>();
				List<SystemElectricalMappingByTime> componentElectricalMapList = new List<SystemElectricalMappingByTime>();

				string componentPostfix = string.Empty;
				foreach (ComponentMeasurementPoint compId in compPointAndOutputName.Keys) {
					compIDs.Add(compId.SelectedCompID);
					compVirtualNames.Add(compPointAndOutputName[compId]);
					feederNumbers.Add(compId.FeederID);
					componentElectricalMapList.Add(componentElectricalMap[compId.SelectedCompID]);
					componentPostfix += compId.SelectedCompID.ToString() + DOLLAR;
				}
				// The trailing dollar sign is dropped; at least one point exists here, so the
				// string is not empty.
				componentPostfix = (componentPostfix).Remove(componentPostfix.Length - 1, 1);

				List<string> finaleOutputList = new List<string>();
				// All combined files are gathered under Guid.Empty, together with the joined
				// component ids.
				allCompsOutputDictionary.Add(Guid.Empty, new Tuple<string, List<string>>(componentPostfix, finaleOutputList));

				PeriodOnlyOutputRecordsTypeData periodOnlyOutputRecordsTypeData = outputTypeData as PeriodOnlyOutputRecordsTypeData;
				if (periodOnlyOutputRecordsTypeData != null) {
					try {
						long premargin, postmargin;
						List<EventClass> requestedClasses;
						List<Tuple<EventClass, uint>> requestedCustomClasses;
						if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out requestedClasses, out requestedCustomClasses, out premargin, out postmargin)) {
							throw new ArgumentNullException("Event-log configurations Not found");
						}
						//write events to the single report file as well
						List<HashSet<EventBase>> eventsToLog = new List<HashSet<EventBase>>();
						foreach (ComponentMeasurementPoint compId in compPointAndOutputName.Keys) {
							// One event set per component, over the window widened by both
							// margins, in the same order as the component lists.
							var eventsToLogB = base.GetEventsFromComponent(compId.SelectedCompID, dataStartTimeStamp - premargin, dataEndTimeStamp + postmargin, requestedClasses, requestedCustomClasses);
							eventsToLog.Add(eventsToLogB);
						}
						{
							// The combined period sheets and events log page use a budget of 100.
							List<string> fileNames = CreateCSVFiles(compIDs, compVirtualNames, feederNumbers, dataStartTimeStamp, dataEndTimeStamp, GMTOffset,
								waitForDataInHours, periodOnlyOutputRecordsTypeData.LowResolutionParameters, periodOnlyOutputRecordsTypeData.HighResolutionParameters, periodOnlyOutputRecordsTypeData.WaveformResolutionParameters,
								periodOnlyOutputRecordsTypeData.WaveformResolutionParametersType, periodOnlyOutputRecordsTypeData.EnergyResolutionParameters, periodOnlyOutputRecordsTypeData.EnergyResolutionParametersType,
								componentElectricalMapList, 100, eventsToLog); // also write events to event-log page
							finaleOutputList.AddRange(fileNames);
						}
					} catch (Exception ex) {
						throw new ArgumentException(ex.Message);
					}
				}

				EventsOnlyOutputRecordsTypeData eventOnlyOutputRecordsTypeData = outputTypeData as EventsOnlyOutputRecordsTypeData;
				foreach (ComponentMeasurementPoint compPoint in compPointAndOutputName.Keys) {
					// Each point's list also receives the combined event files derived from that
					// point's own events.
					List<string> compRelatedOutput = ExportDataBaseTask.GetOutputs(allCompsOutputDictionary, compPoint, compPointAndOutputName[compPoint]);
					if (eventOnlyOutputRecordsTypeData != null) {
						// Events are taken per component, but each event's files hold the data of
						// every component. eventsToLog is null in these calls, so their events log
						// page is empty.
						List<EventBase> events = new List<EventBase>(base.GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStamp, dataEndTimeStamp, eventOnlyOutputRecordsTypeData.RequestedEventsRecords, eventOnlyOutputRecordsTypeData.RequestedCustomEvents));
						double progressPerEvent = ((double)100) / events.Count;
						if (events.Count > 0) {
							for (int j = 0; j < events.Count; j++) {
								if (eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
									eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
								}
								if (eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
									eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
								}
								long tempDataStartTimeStamp = new PQZDateTime(events[j].StartTime.TicksTelroLor - eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks).TicksTelroLor;
								// An event with no end time (MinValue) is measured from its start
								// time, as in the per-component path.
								long tempDataEndTimeStamp = new PQZDateTime((events[j].EndTime == PQZDateTime.MinValue ? events[j].StartTime : events[j].EndTime).TicksTelroLor + eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks).TicksTelroLor;
								// If start is still not before end, the end becomes start plus the
								// pre margin.
								if (tempDataStartTimeStamp >= tempDataEndTimeStamp) {
									tempDataEndTimeStamp = tempDataStartTimeStamp + eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks;
								}
								try {
									List<string> fileNames = CreateCSVFiles(compIDs, compVirtualNames, feederNumbers, tempDataStartTimeStamp, tempDataEndTimeStamp, GMTOffset,
										waitForDataInHours, null, eventOnlyOutputRecordsTypeData.HighResolutionParameters, eventOnlyOutputRecordsTypeData.WaveformResolutionParameters,
										eventOnlyOutputRecordsTypeData.WaveformResolutionParametersType, null, null,
										componentElectricalMapList, progressPerEvent, null, events[j].SystemIndex);
									// The same files are added to the combined list and to this
									// point's list, and the file-to-event map is filled as well.
									finaleOutputList.AddRange(fileNames);
									compRelatedOutput.AddRange(fileNames);
									foreach (string fileName in fileNames) {
										_outputNameToEventID.Add(fileName, events[j].SystemIndex);
									}
								} catch (Exception ex) {
									throw new ArgumentException(ex.Message);
								}
							}
						}
					}
				}

				PeriodicAndEventsOutputRecordsTypeData periodicAndEventsOutputRecordsType = outputTypeData as PeriodicAndEventsOutputRecordsTypeData;
				if (periodicAndEventsOutputRecordsType != null) {
					try {
						long premargin, postmargin;
						List<EventClass> requestedClasses;
						List<Tuple<EventClass, uint>> requestedCustomClasses;
						if (!GetEventsToEventLogFromConfigurations(taskConfiguration, out requestedClasses, out requestedCustomClasses, out premargin, out postmargin)) {
							throw new ArgumentNullException("Event-log configurations Not found");
						}
						List<HashSet<EventBase>> eventsToLog = new List<HashSet<EventBase>>();
						foreach (ComponentMeasurementPoint compId in compPointAndOutputName.Keys) {
							var eventsToLogB = base.GetEventsFromComponent(compId.SelectedCompID, dataStartTimeStamp - premargin, dataEndTimeStamp + postmargin, requestedClasses, requestedCustomClasses);
							eventsToLog.Add(eventsToLogB);
						}
						{
							// The periodic part uses 40 of the budget, with every component's
							// event set on the log page.
							List<string> fileNames = CreateCSVFiles(compIDs, compVirtualNames, feederNumbers, dataStartTimeStamp, dataEndTimeStamp, GMTOffset, waitForDataInHours,
								periodicAndEventsOutputRecordsType.PeriodicPart.LowResolutionParameters, periodicAndEventsOutputRecordsType.PeriodicPart.HighResolutionParameters,
								periodicAndEventsOutputRecordsType.PeriodicPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsType.PeriodicPart.WaveformResolutionParametersType,
								periodicAndEventsOutputRecordsType.PeriodicPart.EnergyResolutionParameters, periodicAndEventsOutputRecordsType.PeriodicPart.EnergyResolutionParametersType,
								componentElectricalMapList, 40, eventsToLog);
							finaleOutputList.AddRange(fileNames);
						}
					} catch (Exception ex) {
						throw new ArgumentException(ex.Message);
					}
					foreach (ComponentMeasurementPoint compPoint in compPointAndOutputName.Keys) {
						List<string> compRelatedOutput = ExportDataBaseTask.GetOutputs(allCompsOutputDictionary, compPoint, compPointAndOutputName[compPoint]);
						// Each component's events again produce files for all components, with an
						// empty events log page, and share 60 of the budget across that
						// component's events.
						List<EventBase> recordsEvents = new List<EventBase>(base.GetEventsFromComponent(compPoint.SelectedCompID, dataStartTimeStamp, dataEndTimeStamp, periodicAndEventsOutputRecordsType.EventsPart.RequestedEventsRecords, periodicAndEventsOutputRecordsType.EventsPart.RequestedCustomEvents));
						double progressPerEvent = ((double)60) / recordsEvents.Count;
						for (int j = 0; j < recordsEvents.Count; j++) {
							if (periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
								periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
							}
							if (periodicAndEventsOutputRecordsType.EventsPart.PostEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN) {
								periodicAndEventsOutputRecordsType.EventsPart.PostEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;
							}
							long tempDataStartTimeStamp = new PQZDateTime(recordsEvents[j].StartTime.TicksTelroLor - periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks).TicksTelroLor;
							long tempDataEndTimeStamp = new PQZDateTime((recordsEvents[j].EndTime == PQZDateTime.MinValue ? recordsEvents[j].StartTime : recordsEvents[j].EndTime).TicksTelroLor + periodicAndEventsOutputRecordsType.EventsPart.PostEventMarginPQZTicks).TicksTelroLor;
							if (tempDataStartTimeStamp >= tempDataEndTimeStamp) {
								tempDataEndTimeStamp = tempDataStartTimeStamp + periodicAndEventsOutputRecordsType.EventsPart.PreEventMarginPQZTicks;
							}
							try {
								List<string> fileNames = CreateCSVFiles(compIDs, compVirtualNames, feederNumbers, tempDataStartTimeStamp, tempDataEndTimeStamp, GMTOffset, waitForDataInHours,
									null, periodicAndEventsOutputRecordsType.EventsPart.HighResolutionParameters,
									periodicAndEventsOutputRecordsType.EventsPart.WaveformResolutionParameters, periodicAndEventsOutputRecordsType.EventsPart.WaveformResolutionParametersType,
									null, null, componentElectricalMapList, progressPerEvent, null, recordsEvents[j].SystemIndex);
								finaleOutputList.AddRange(fileNames);
								compRelatedOutput.AddRange(fileNames);
								foreach (string fileName in fileNames) {
									_outputNameToEventID.Add(fileName, recordsEvents[j].SystemIndex);
								}
							} catch (Exception ex) {
								throw new ArgumentException(ex.Message);
							}
						}
					}
				}
			}

			return allCompsOutputDictionary;
		}

        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsToRecordsList, out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
			// The event-records settings are a nested XML document. The selected events string
			// inside it is split into standard and custom classes, and both margins are read from
			// it.
			var eventParams = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.XMLTaskEventToRecordsParameters), null);

			EventXMLUtility.ReadEventsAndCustomEVents(eventParams.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS), out eventsToRecordsList, out customEvents);
			preMargin = eventParams.GetConfigurationValue<Int64>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent);
			postMargin = eventParams.GetConfigurationValue<Int64>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent);
		}
        
		protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
			// The high resolution and waveform sets are stored as XML strings, and the waveform
			// resolution is a byte cast to ResolutionTypeData.
			var eventsOnlyHiResParams = taskConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.XMLTaskHighResForEvents);
			highResParameters = TaskXMLUtility.ReadTaskResolutionParameters(eventsOnlyHiResParams);

			var eventsOnlyWvParams = taskConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.XMLTaskWaveForEvents);
			waveformResParameters = TaskXMLUtility.ReadTaskParameters(eventsOnlyWvParams);

			var eventsResType = taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.XMLTaskWaveEventsResType);
			waveformResParametersType = (ResolutionTypeData)eventsResType;
		}
        #endregion private helper functions

        #region build file


        /// <summary>
        /// Build the output name if noot event related task
        /// </summary>
        /// <param name="compID"></param>
        /// <param name="compVN"></param>
        /// <param name="dataStartTimeTicks"></param>
        /// <param name="postFix"></param>
        /// <returns></returns>
        private string BuildPeriodicOutput(Guid compID, string compVN, long dataStartTimeTicks, string postFix) {
			// The inherited name builder gets a null event id. Characters in
			// _specialCharNotAllowed become underscores, apostrophes are removed, and the name is
			// placed in _outputDirectory. While a file of that name exists, GetNextFileFullName
			// proposes another, so an existing file is not reused.
			string name = this.BuildFileName(compID, _taskName, compVN, dataStartTimeTicks, EXTENSION, null, postFix);
			foreach (Char ch in _specialCharNotAllowed) {
				name = name.Replace(ch, '_');
			}
			name = name.Replace("'", string.Empty);
			var fullName = Path.Combine(_outputDirectory, name);
			while (File.Exists(fullName)) {
				fullName = GetNextFileFullName(fullName);
			}
			return fullName;
		}

		/// <summary>
		/// Build output for event related output
		/// </summary>
		/// <param name="compID"></param>
		/// <param name="compVN"></param>
		/// <param name="dataStartTimeTicks"></param>
		/// <param name="eventID"></param>
		/// <param name="postFix"></param>
		/// <returns></returns>
		private string BuildEventOutput(Guid compID, string compVN, long dataStartTimeTicks, long eventID, string postFix) {
			// Works like BuildPeriodicOutput, except that the event system index is passed into
			// the name.
			string name = this.BuildFileName(compID, _taskName, compVN, dataStartTimeTicks, EXTENSION, eventID, postFix);
			foreach (Char ch in _specialCharNotAllowed) {
				name = name.Replace(ch, '_');
			}
			name = name.Replace("'", string.Empty);
			var fullName = Path.Combine(_outputDirectory, name);
			while (File.Exists(fullName)) {
				fullName = GetNextFileFullName(fullName);
			}
			return fullName;
		}


		#endregion

	}
}
