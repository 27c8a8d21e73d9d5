/*
 * Watches data availability for a set of components and sends SMS and e-mail alarms when it drops.
 * Run parses the XML configuration and resolves component IDs from explicit selections and tag
 * groups. It then sends one init request that returns the SMS and e-mail settings, the required
 * phone numbers and addresses, and each component's name and summary flag. It starts one polling
 * loop per component and waits for all of them. Each loop runs two checks: availability percentage
 * below a threshold, and a last-saved-data time that did not advance between polls. Stop sets
 * _stopTask and cancels the shared token; HandleCancelled reports cancellation at most once.
 */
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Tasks.DataAvailabilityNotificationTask.Data;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.SMS;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using StopBits = System.IO.Ports.StopBits;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Configurations = FENROBEX.Data.Configurations;
using Events = FENROBEX.Data.Events;
using LocalizationSettings = FENROBEX.Data.LocalizationSettings;
using Notifications = FENROBEX.Data.Configurations.Notifications;
using RecordsContainer = FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTask
{
	/// <summary>
	/// Host-driven task behind ITask and IDisposable. The export-generation overrides of
	/// ExportDataBaseTask throw NotSupportedException, so this class uses only its own polling and
	/// notification path.
	/// </summary>
	public class DataAvailabilityNotificationTask : ExportDataBaseTask, ITask, IDisposable
	{
		/// <summary>
		/// Returned by GetTaskType and used as the default text for the task type line in
		/// CreateDefaultNotificationMessage.
		/// </summary>
		private const string TASK_TYPE = "DataAvailabilityNotification"; 
		private const string TASK_GROUP = "Control"; // should be control

		/// <summary>
		/// Used instead of the configured poll delay whenever either server reply in an iteration
		/// is not the expected record type.
		/// </summary>
		private const int SLEEP_DURATION_LOST_CONNECTION = 300000; // sleep for 300 seccond = 5 minutes

		/// <summary>
		/// Sender address SendEmail uses when the configured sender is null or empty. SendEmail
		/// writes it back into the shared EmailProperties, so every later send from any component
		/// sees it already set.
		/// </summary>
		private const string DEFAULT_MAIL_SENDER = "FENROBEX@NOREPLY.EXAMPLE";

		/// <summary>
		/// Returned as-is by GetOutput; the constructor creates it empty.
		/// </summary>
		private List<DataAvailabilityNotifcationOutput> _outputs;

		/// <summary>
		/// The one state object for this task. It is mutated in place and reported through the same
		/// event args instance, so subscribers read the current values each time TaskStateChanged
		/// fires.
		/// </summary>
		private DataAvailabilityNotificationTaskState _taskState;

		/// <summary>
		/// Wraps _taskState once in the constructor and is passed unchanged to every
		/// TaskStateChanged invocation.
		/// </summary>
		private TaskStateChangendArgs _taskStateChangeEventArgs;

		/// <summary>
		/// Shared by every per-component loop and by the wait in Run. Cancelling it ends each
		/// loop's Task.Delay and the Task.WaitAll in Run.
		/// </summary>
		CancellationTokenSource _cSource = new CancellationTokenSource();
		private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.DataAvailabilityNotificationMessages.dll";
		private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.DataAvailabilityNotificationMessages.Messages.FENROBEXClient.xml";
		private object _taskStatusLock;
		/// <summary>
		/// Starts at 0, and the first HandleCancelled call sets it to 1 with
		/// Interlocked.CompareExchange. Nothing resets it, so cancellation is reported at most once
		/// per instance, even when several component loops stop together.
		/// </summary>
		private int _stopping;
		/// <summary>
		/// Resource assembly name and embedded default-language message path, returned as constants
		/// from the two overridden properties.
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
		/// Stores the injected request delegates and identity. Only _binaryRequest is called by
		/// this class, through RequestBinaryFromServer. The state object and its event args are
		/// created here once and reused for every state report.
		/// </summary>
		public DataAvailabilityNotificationTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest, Guid taskID, string taskName)
		{
			_binaryAsyncRequest = binaryAsyncRequest;
			_xmlAsyncRequest = xmlAsyncRequest;
			_binaryRequest = binaryRequest;
			_xmlRequest = xmlRequest;
			_taskId = taskID;
			_taskName = taskName;

			_taskState = new DataAvailabilityNotificationTaskState(taskID, taskName);
			_taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);

			_outputs = new List<DataAvailabilityNotifcationOutput>();
			_taskStatusLock = new object();
		}

		#region BaseTask

		/// <summary>
		/// This task derives no measurement parameters, so this hook and the other export hooks
		/// below refuse with NotSupportedException.
		/// </summary>
		protected override HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase> GetTaskParametersFromConfigurations(FENROBEX.Data.Tasks.Enums.TaskTriggerType triggerType, Configurations.ConfigurationParameterAndValueContainer taskConfiguration)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Every server call in this class goes through here, so all traffic is synchronous and
		/// binary. Exceptions from encoding, the delegate or decoding reach the caller.
		/// </summary>
		protected override RecordsContainer.FENROBEXResponse RequestFromServer(FENROBEXRequest request)
		{
			// right now we will support only binary....
			return RequestBinaryFromServer(request);
		}

		/// <summary>
		/// The out values are set to empty lists and zero margins before anything else. They are
		/// defined even when the configuration has no XMLTaskEventLogParameters entry and the
		/// method returns false.
		/// </summary>
		protected override bool GetEventsToEventLogFromConfigurations(Configurations.ConfigurationParameterAndValueContainer taskConfiguration, out List<Events.Enums.EventClass> eventsList, out List<Tuple<Events.Enums.EventClass, uint>> customEvents, out long preMargin, out long postMargin)
		{
			eventsList = new List<EventClass>();
			customEvents = new List<Tuple<EventClass, uint>>();
			preMargin = 0;
			postMargin = 0;

			string compIDToFlagSummaryDataStringStd;
			// The value is itself an XML configuration container. It is parsed here and handed to
			// the base GetEventsLogFromContainer, whose result becomes the return value.
			if (taskConfiguration.TryGetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.XMLTaskEventLogParameters, out compIDToFlagSummaryDataStringStd))
			{
				ConfigurationParameterAndValueContainer compIDToFlagSummaryDataContainer = PQZxmlReader.ReadConfigurationAndValueContainer(compIDToFlagSummaryDataStringStd);
				return GetEventsLogFromContainer(compIDToFlagSummaryDataContainer, out eventsList, out customEvents, out preMargin, out postMargin);
			}

			return false;
		}

		/// <summary>
		/// Reports Error with the translated prefix plus the message. In Run's inner catch the
		/// state is then overwritten to FinishedWithErrors, and the event at the end of Run reports
		/// that. Subscribers therefore see Error first and then FinishedWithErrors.
		/// </summary>
		protected override void HandleException(string exceptionMessage)
		{
			_taskState.StateCode = TaskStateCode.Error;
			_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToRunTask", "Fail to run task : ") + exceptionMessage;
			TaskStateChanged(this, _taskStateChangeEventArgs);
		}

		/// <summary>
		/// Adds the reported delta to the running progress and clamps the total at 100. For
		/// example, 95 plus 10 gives 105, which is stored as 100.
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

		protected override string GetAssemblyDirectoryName()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Builds a plain-text execution summary. The component section is left out when the list
		/// is null or empty.
		/// </summary>
		protected override string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName, string addonVersion, string taskTriggerType, string taskStatus)
		{
			StringBuilder messageStringBuilder = new StringBuilder();
			messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
			messageStringBuilder.AppendLine("");

			// component name
			if (componentsNames != null && componentsNames.Count > 0)
			{
				messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name: "));
				// Components are numbered from zero, so two names A and B produce the lines "0) A"
				// and "1) B".
				for (int i = 0; i < componentsNames.Count; i++)
				{
					messageStringBuilder.AppendLine(i + ") " + componentsNames[i]);
				}
				messageStringBuilder.AppendLine("");
			}
			messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name: ") + taskName);
			messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group: ") + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
			messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task Type: ") + TranslationManager.Instance.TranslateOrSetDefault("ExportComtradeTask_ExportComtradeTask_Comtrade", TASK_TYPE));
			messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddonVersion", "Add-On version: ") + addonVersion);
			messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type: ") + taskTriggerType);
			messageStringBuilder.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result: ") + taskStatus);
			messageStringBuilder.AppendLine("");
			messageStringBuilder.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this e-mail!") + " -");

			return messageStringBuilder.ToString();
		}

		/// <summary>
		/// Encodes the request, blocks on the injected binary delegate, and decodes the reply.
		/// Because of the as-cast, a decoded message that is not a FENROBEXResponse comes back as
		/// null.
		/// </summary>
		protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
		{
			try
			{
				byte[] messageToSend = PQZBinaryWriter.WriteMessage(request);
				return PQZBinaryReader.ReadMessage(_binaryRequest(messageToSend)) as FENROBEXResponse;
			}
			catch
			{
				throw;
			}
		}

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

		protected override PeriodOnlyOutputRecordsTypeData CreatePeriodOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
		{
			throw new NotSupportedException();
		}

		protected override EventsOnlyOutputRecordsTypeData CreateEventsOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
		{
			throw new NotSupportedException();
		}

		protected override PeriodicAndEventsOutputRecordsTypeData CreatePeriodicAndEventsOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
		{
			throw new NotSupportedException();
		}



		#endregion


		#region ITask



		/// <summary>
		/// Returns at once. LongRunning hints the scheduler to give Run its own thread, because Run
		/// blocks until every component loop has ended.
		/// </summary>
		public void RunAsync(string xmlConfiguration)
		{
			Task.Factory.StartNew(() => { Run(xmlConfiguration); }, TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// Drives the whole task. It parses the configuration, resolves components, reads settings
		/// from one init reply, starts one loop per component, and waits for them. The outcome is
		/// reported only through TaskStateChanged.
		/// </summary>
		public void Run(string xmlConfiguration)
		{
			// TaskStateChanged is invoked directly, so a handler must be attached before Run
			// starts.
			_taskState.StateCode = TaskStateCode.Starting;
			TaskStateChanged(this, _taskStateChangeEventArgs);

			WriteLog("1.Start run", System.Diagnostics.EventLogEntryType.Information);
			try
			{
				ConfigurationParameterAndValueContainer taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);

				// pass all data from configuration
				string localeLanguageSTD;
				// A language entry is optional; without it the time format provider is left
				// untouched.
				if (taskConfiguration.TryGetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_TASK_LANGUAGE, out localeLanguageSTD))
				{
					try
					{
						// A provider that is already set is kept. If building one from the
						// configured language throws, the current thread culture is tried, and a
						// second failure leaves the provider as it was. Every message builder
						// below reads TimeFormatProvider.
						if (LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider == null)
						{
							LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider = new LocalizationSettings.CustomCultureDateTimeFormat(localeLanguageSTD);
						}
					}
					catch (Exception)
					{
						try
						{
							string culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
							LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider = new LocalizationSettings.CustomCultureDateTimeFormat(culture);
						}
						catch (Exception)
						{

						}
					}
				}
				WriteLog($"1.0.1.After init", System.Diagnostics.EventLogEntryType.Information);

				try
				{
					// A Stop that arrives before parsing begins ends the task here. The return
					// also skips the final state report at the end of Run, so HandleCancelled
					// gives the only report.
					if (_stopTask)
					{
						HandleCancelled();
						return;
					}
					
					//task parameters
					long durationToCheckInSec = taskConfiguration.GetConfigurationValue<long>(Configurations.Enums.StandardConfigurationEnum.AVAILABLE_TIME_IN_Second);
					// The threshold is a percentage compared against the rounded availability each
					// poll, so a threshold of 95 with a reading of 94.99 raises the alarm.
					float threshold = taskConfiguration.GetConfigurationValue<float>(Configurations.Enums.StandardConfigurationEnum.STD_DA_THRESHOLD);
					int delayInSec = taskConfiguration.GetConfigurationValue<int>(Configurations.Enums.StandardConfigurationEnum.STD_DA_DELAY_BETWEEN_CHECKS_IN_SEC);
					// Converts the poll delay to milliseconds, for example 60 seconds to 60000.
					// The same value sets the look-back window of the last-data event query.
					long delayInMilisec = delayInSec * 1000;
					WriteLog($"1.0.2.durationToCheckInSec {durationToCheckInSec} threshold {threshold} delayInSec {delayInSec}", System.Diagnostics.EventLogEntryType.Information);
					
					string componentsAndTagsXML = taskConfiguration.GetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS);
					WriteLog("1.0.3.componentsAndTagsXML " + componentsAndTagsXML, System.Diagnostics.EventLogEntryType.Information);
					// The components-and-tags value is nested XML inside the task configuration.
					TaskSelectedComponentsAndTags componentsAndTags = TaskXMLUtility.ReadTaskComponentsAndTags(componentsAndTagsXML);
					// First() throws InvalidOperationException when no component is explicitly
					// selected. The inner catch below handles it, and the task ends as
					// FinishedWithErrors.
					Guid theSelectedComponentInTheGenernalCondif = componentsAndTags.SelectedComponents.First().SelectedCompID;
					// Makes its own server request for the tag map before the init request is
					// sent.
					HashSet<Guid> componentsIDs = GetComponentsIDs(componentsAndTags);

					WriteLog($"1.1.Read configurations Number of comps {componentsIDs.Count}", System.Diagnostics.EventLogEntryType.Information);
					// One request carries the global SMS and e-mail settings, the
					// required-notifications operation, and a name and summary-flag query for each
					// component.
					FENROBEXRequest initRequest = BuildInitRequest(componentsIDs);
					FENROBEXResponse response = RequestFromServer(initRequest);

					// Component ID mapped to its name and its summary flag. Only components whose
					// configuration came back successfully appear here, and only those get a
					// polling loop.
					Dictionary<Guid, Tuple<string, bool>> compIDToNameAndFlagSummary = new Dictionary<Guid, Tuple<string, bool>>();
					// Both containers start empty, so if the init reply cannot be read the task
					// continues with empty settings instead of failing.
					ConfigurationParameterAndValueContainer configContainer = new ConfigurationParameterAndValueContainer();
					ConfigurationParameterAndValueContainer configCommSetting = new ConfigurationParameterAndValueContainer();
					WriteLog($"2.Read configurations", System.Diagnostics.EventLogEntryType.Information);
					try
					{
						// Replies are told apart by ObjectID and record type, not by their
						// position in the response.
						foreach (FENROBEXRecordBase res in response.GetRecords())
						{
							// Records without an object ID belong to the two global queries in
							// BuildInitRequest: the operation reply holds the required
							// notifications, and the configuration reply holds the SMS and e-mail
							// settings.
							if (res.ObjectID == null)
							{
								OperationResponseRecord op = res as OperationResponseRecord;
								if (op != null)
								{
									configCommSetting = op.OperationConfigurationResult;
								}
								else
								{
									// A null-ID record of any other type makes the as-cast null,
									// and reading Configuration throws. The catch after the loop
									// logs this, and records after it are not read.
									configContainer = (res as InstantConfigurationRecord).Configuration;
								}
							}
							else
							{
								// Per-component failures are logged and skipped, so one bad
								// component does not stop the others from being registered.
								try
								{
									WriteLog($"2.0.1 Read comp configurations {res.ObjectID}", System.Diagnostics.EventLogEntryType.Information);
									InstantConfigurationRecord instantConfigurationRecord = res as InstantConfigurationRecord;
									if (instantConfigurationRecord != null)
									{
										string compName = instantConfigurationRecord.Configuration.GetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_NAME);
										bool compFlag = instantConfigurationRecord.Configuration.GetConfigurationValue<bool>(Configurations.Enums.StandardConfigurationEnum.COMP_USE_SUMMARY_FLAG);
										// Assigning through the indexer means a repeated ID in the
										// reply overwrites the earlier entry instead of throwing.
										compIDToNameAndFlagSummary[instantConfigurationRecord.ObjectID.Value] = new Tuple<string, bool>(compName, compFlag);
									}
									else
									{

										// Error records and unexpected record types are only
										// logged, and that component is left out of the
										// dictionary.
										ErrorRecord errorRecord = res as ErrorRecord;
										if (errorRecord != null)
										{
											WriteLog($"2.0.2 Error record {res.ObjectID} error {EnumHelper.Description(errorRecord.Status)}", System.Diagnostics.EventLogEntryType.Error);
										}
										else
										{
											WriteLog($"2.0.2 Error record {res.ObjectID} error {res.GetType()}", System.Diagnostics.EventLogEntryType.Error);
										}
									}
								}
								catch (Exception e)
								{
									WriteLog($"2.0. Read configurations  {res.ObjectID} error {e}", System.Diagnostics.EventLogEntryType.Error);
								}

							}
						}
					}
					catch (Exception e)
					{
						WriteLog($"2.1 Fail to read init response {e}", System.Diagnostics.EventLogEntryType.Error);
					}


					// comm settings
					byte flowControl = configContainer.GetConfigurationValue<byte>(Configurations.Enums.StandardConfigurationEnum.STD_SMS_FLOW_CONTROL);
					// The SMS serial settings are stored as numbers. Each is cast to its enum by
					// underlying value, so the stored numbers must match the enum values.
					int parity = configContainer.GetConfigurationValue<int>(Configurations.Enums.StandardConfigurationEnum.STD_SMS_PARITY);
					string port = configContainer.GetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_SMS_COM_PORT);
					Notifications.BaudRate baudRate = (Notifications.BaudRate)configContainer.GetConfigurationValue<int>(Configurations.Enums.StandardConfigurationEnum.STD_SMS_BAUDRATE);
					Notifications.DataBits dataBits = (Notifications.DataBits)configContainer.GetConfigurationValue<int>(Configurations.Enums.StandardConfigurationEnum.STD_SMS_DATABITS);
					FENROBEX.Data.Configurations.Notifications.FlowControl flowControlEnum = (FENROBEX.Data.Configurations.Notifications.FlowControl)flowControl;
					System.IO.Ports.Parity parityEnm = (System.IO.Ports.Parity)parity;
					// The stop bits are stored as a real number and cast through the enum's
					// integer value, so 2.0 becomes StopBits.Two.
					StopBits stopBits = (StopBits)configContainer.GetConfigurationValue<double>(Configurations.Enums.StandardConfigurationEnum.STD_SMS_STOP_BITS);
					int totalByteToRead = configContainer.GetConfigurationValue<int>(Configurations.Enums.StandardConfigurationEnum.STD_SER_BYTES_TO_READ);

					// email settings
					EmailProperties emailConfigs = new EmailProperties();
					// One EmailProperties instance is built here and shared by every component
					// loop and every notification task started from them.
					emailConfigs.EmailAllowAttachments = configContainer.GetConfigurationValue<bool>(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_ALLOW_ATTACHMENTS);
					emailConfigs.EmailDefaultServerFromEmail = configContainer.GetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_FROM);
					emailConfigs.EmailSTMPGateway = configContainer.GetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_SMTP_GATEWAY);
					emailConfigs.EmailSTMPPort = configContainer.GetConfigurationValue<int>(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_SMTP_PORT);
					emailConfigs.EmailEnableSSL = configContainer.GetConfigurationValue<bool>(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_ENABLE_SSL);
					emailConfigs.EmailUserName = configContainer.GetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_USERNAME);
					emailConfigs.EmailPassword = configContainer.GetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_PASSWORD);

					// get phone numobers
					GetPhoneNumbersForSMSAndMailAdress(configCommSetting, out List<string> phoneNumbersStrings, out List<string> emailsStrings);
					// Converts each settings enum to the messaging library's enum of the same name
					// by underlying value. The result is shared by all SMS sends.
					var messagingProperties = new MessagingModuleProperties(port, (BaudRate)baudRate, (DataBits)dataBits, parityEnm, stopBits, (FlowControl)flowControlEnum, true);
					WriteLog($"3.Get telephone", System.Diagnostics.EventLogEntryType.Information);
					TaskFactory taskFactory = new TaskFactory();
					// Every loop receives the same token, so a single Stop cancels all of them at
					// once.
					var token = _cSource.Token;
					WriteLog($"3.1 Number of components to rub {compIDToNameAndFlagSummary.Count}", System.Diagnostics.EventLogEntryType.Information);
					List<System.Threading.Tasks.Task> tasks = new List<System.Threading.Tasks.Task>();
					// A foreach variable is fresh on each iteration in C#, so each lambda captures
					// its own component ID, name and flag.
					foreach (var compIDToNameAndFlagSummaryData in compIDToNameAndFlagSummary)
					{
						WriteLog("4.Run tasks" + compIDToNameAndFlagSummaryData.Value.Item1, System.Diagnostics.EventLogEntryType.Information);
						// Each component runs on its own thread-pool task. The phone and e-mail
						// lists are shared, not copied per loop.
						System.Threading.Tasks.Task runTask = System.Threading.Tasks.Task.Run(async () => await RunTaskForOneComp(compIDToNameAndFlagSummaryData.Key, compIDToNameAndFlagSummaryData.Value.Item1, compIDToNameAndFlagSummaryData.Value.Item2, durationToCheckInSec, threshold, delayInMilisec, phoneNumbersStrings, messagingProperties, emailConfigs, emailsStrings, token));
						tasks.Add(runTask);
					}

					// With no registered components there is nothing to wait for, and the task is
					// reported finished right away.
					if (tasks.Count>0)
					{
						try
						{
							// Returns when every loop has ended, or throws
							// OperationCanceledException as soon as Stop cancels the token; the
							// catch below absorbs that.
							System.Threading.Tasks.Task.WaitAll(tasks.ToArray(), token);
						}
						catch (Exception)
						{
							// this cencel main thread
						}
					}

					// A loop that ends on its own, such as after an invalid-object error, does not
					// set _stopTask. If every loop ends that way, the task is reported as finished
					// successfully.
					if (_stopTask)
					{
						_taskState.StateCode = TaskStateCode.Cancelled;
					}
					else
					{
						_taskState.StateCode = TaskStateCode.FinishedSuccessfully;
						_taskState.Progress = 100;
					}
					// The event at the end of Run fires as well, so a normal finish is reported
					// twice with the same state.
					TaskStateChanged(this, _taskStateChangeEventArgs);

				}
				catch (Exception e)
				{
					// Any failure after parsing, including the First() on an empty selection, is
					// reported as Error here. The two lines after it then replace that with
					// FinishedWithErrors and a new description.
					HandleException(e.ToString());
					_taskState.StateCode = TaskStateCode.FinishedWithErrors;
					_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedWithErrors", "Task finished with errors");
				}
			}

			catch (Exception e)
			{

				// This catch is reached by failures outside the inner try, such as an unparsable
				// configuration. The raw configuration text is written to the log.
				WriteLog($"Failed to run the tak {e} ", System.Diagnostics.EventLogEntryType.Error);
				WriteLog("Configuration " + xmlConfiguration + " ", System.Diagnostics.EventLogEntryType.Information);
				_taskState.StateCode = TaskStateCode.FinishedWithErrors;
			}
			// Reports whichever final state the branches above left in _taskState.
			TaskStateChanged(this, _taskStateChangeEventArgs);
		}

		/// <summary>
		/// Polls one component until Stop, until the token is cancelled, or until the server
		/// rejects the component ID. Each pass runs the percentage check and the stale-last-data
		/// check, and each check has its own set of sent events and its own notified flag. The two
		/// requests are built once and reused on every pass.
		/// </summary>
		private async System.Threading.Tasks.Task RunTaskForOneComp(Guid compID, string compName, bool isUseSummaryData, long durationToCheckInSec, float threshold, long delayInMilisec, List<string> phoneNumbersStrings, MessagingModuleProperties messagingProperties, EmailProperties emailConfigs, List<string> recipientEmails, CancellationToken token)
		{
			try
			{
				FENROBEXRequest requestPercentageData = BuildRequestPercentageData(compID, durationToCheckInSec);
				FENROBEXRequest requestLastData = BuildRequestLastData(compID);

				// SystemIndex values of events already sent, one set per check. They grow for the
				// life of the loop, so an event is listed at most once per check, but it can
				// appear in both kinds of alarm.
				HashSet<long> sentEventsIDPercentData = new HashSet<long>();
				HashSet<long> sentEventsIDLastBinaryData = new HashSet<long>();
				// The last end time seen by each check. Both start at 0, so the first real end
				// time always counts as new.
				long lastEndTimeTask2 = 0;
				long lastEndTimeTask1 = 0;
				double lastPercentage = 0;
				// These flags suppress repeat alarms for the same data. They are reset when the
				// data changes as described at each check below.
				bool isAlreadyNotifiedTask1 = false;
				bool isAlreadyNotifiedTask2 = false;

				WriteLog($"Start running task:  {compID} ", System.Diagnostics.EventLogEntryType.Information);
				// Besides this condition, the loop also ends on the invalid-object return further
				// down, or when a cancelled delay throws into the outer catch.
				while (!_stopTask && !token.IsCancellationRequested) // goes off when other thread call the token.cancell
				{
					// Any unexpected reply type in this pass clears the flag, which selects the
					// long wait at the bottom of the loop.
					bool isConnectionMode = true;
					try
					{
						FENROBEXResponse response = RequestFromServer(requestPercentageData);

						// Only the first record of the reply is examined.
						FENROBEXRecordBase percentBase = response.GetRecord(0);
						OperationResponseRecord percentageRecord = percentBase as OperationResponseRecord;
						if (percentageRecord != null)
						{
							// Rounded to two decimals before it is logged and compared, so 97.456
							// becomes 97.46.
							double resPercentage = percentageRecord.OperationConfigurationResult.GetConfigurationValue<double>(Configurations.Enums.StandardConfigurationEnum.DATA_AVALABILITY);
							resPercentage = Math.Round(resPercentage, 2);
							WriteLog($"Data availability {compID} .Getting percantage:  {resPercentage} ", System.Diagnostics.EventLogEntryType.Information);

							// get events
							PQZDateTime endTimeOfData;
							if (isUseSummaryData)
							{
								endTimeOfData = percentageRecord.OperationConfigurationResult.GetConfigurationValue<PQZDateTime>(Configurations.Enums.StandardConfigurationEnum.END_TIME);
							}
							else
							{
								endTimeOfData = percentageRecord.OperationConfigurationResult.GetConfigurationValue<PQZDateTime>(Configurations.Enums.StandardConfigurationEnum.END_TIME);
							}

							// An alarm needs both a percentage below the threshold and an end time
							// later than PQZDateTime.MinValue.
							if (resPercentage < threshold && endTimeOfData > PQZDateTime.MinValue)
							{
								// we have to calculte all the duration in the availabality not just this call duration
								PQZDateTime startTimeToCheckData = percentageRecord.OperationConfigurationResult.GetConfigurationValue<PQZDateTime>(Configurations.Enums.StandardConfigurationEnum.START_TIME);
								// The reply's own start and end times define the period reported
								// in the alarm.
								WriteLog($"Data availability .Getting Events:  {compID} Start {startTimeToCheckData} End {endTimeOfData}", System.Diagnostics.EventLogEntryType.Information);
								EventsRecord recEventsFromScada;
								EventsRecord recEventsFromDevice;
								// The whole start-to-end span is passed as the delay argument, so
								// GetEventsRecord looks back twice that span from now and from the
								// end time.
								PQZTimeSpan durationForPercentage = endTimeOfData - startTimeToCheckData;
								GetEventsRecord((long)(durationForPercentage.TotalMilliseconds), compID, isUseSummaryData, endTimeOfData, out recEventsFromScada, out recEventsFromDevice);

								// Only events not sent before for this check are collected, and
								// their IDs are recorded at once, so a later pass never lists them
								// again.
								List<EventBase> eventsToSend = new List<EventBase>();
								if (recEventsFromScada != null)
								{
									foreach (EventBase ev in recEventsFromScada.GetEventsContainer().GetAllEvents())
									{
										if (!sentEventsIDPercentData.Contains(ev.SystemIndex))
										{
											eventsToSend.Add(ev);
											sentEventsIDPercentData.Add(ev.SystemIndex);
										}
									}
								}
								if (recEventsFromDevice != null)
								{
									foreach (EventBase ev in recEventsFromDevice.GetEventsContainer().GetAllEvents())
									{
										if (!sentEventsIDPercentData.Contains(ev.SystemIndex))
										{
											eventsToSend.Add(ev);
											sentEventsIDPercentData.Add(ev.SystemIndex);
										}
									}
								}

								// if we have new events of higher precentage - reset the flag 
								if (endTimeOfData.TicksTelroLor > lastEndTimeTask1 || lastPercentage > resPercentage)
								{
									// The flag is cleared when the end time advanced or the
									// percentage fell below the last recorded value. For example,
									// if the end time stays at T and the value goes 90 then 90,
									// only the first pass alerts. A later reading of 88 at T
									// clears the flag and alerts again.
									isAlreadyNotifiedTask1 = false;
									lastEndTimeTask1 = endTimeOfData.TicksTelroLor;
									lastPercentage = resPercentage;
								}

								// fire notification only if we not fire notification for the same last data	
								if (!isAlreadyNotifiedTask1 || eventsToSend.Count > 0)
								{
									// New events force an alarm even when the same data was
									// already reported.
									isAlreadyNotifiedTask1 = true;
									TaskFactory taskFactory = new TaskFactory();
									// The alarm runs on a separate task that is not awaited, so
									// slow SMTP or serial sends do not delay the next poll. The
									// list and values captured here are fresh on every pass.
									taskFactory.StartNew(() => { NotifyDataAvilabePercentageByEmailAndSMS(compName, compID, startTimeToCheckData, endTimeOfData, (float)resPercentage, eventsToSend, phoneNumbersStrings, messagingProperties, emailConfigs, recipientEmails); });
								}

							}
						}
						else
						{
							ErrorRecord errrorRecord = percentBase as ErrorRecord;
							// An invalid-object error, or status 261, ends polling for this
							// component for good. Any other reply selects the long wait, but the
							// last-data check below still runs in the same pass.
							if (errrorRecord != null && (errrorRecord.Status == FENROBEX.Data.Common.PQZStatus.ERROR_OBJECT_ID_INVALID || (int)errrorRecord.Status == 261))
							{
								WriteLog($"Data availability {errrorRecord.Status}:  {compID} ", System.Diagnostics.EventLogEntryType.Error);
								return;
							}
							else
							{
								isConnectionMode = false;
							}
						}

						// ask for the last data
						FENROBEXResponse responseLastData = RequestFromServer(requestLastData);

						// Same handling as above: any reply other than an operation record selects
						// the long wait.
						OperationResponseRecord lastDataRecord = responseLastData.GetRecord(0) as OperationResponseRecord;
						if (lastDataRecord != null)
						{
							// This check alarms when the last saved data stopped advancing between
							// two polls.
							PQZDateTime endTimeData = lastDataRecord.OperationConfigurationResult.GetConfigurationValue<PQZDateTime>(Configurations.Enums.StandardConfigurationEnum.END_TIME);

							// if is the same execution and the flag of fire notification self is not update - fire notification
							if (endTimeData.TicksTelroLor == lastEndTimeTask2 && !isAlreadyNotifiedTask2 && endTimeData > PQZDateTime.MinValue)
							{

								// if the difference is visable... get the last event and send notification
								// get last data history events
								EventsRecord recEventsFromScada;
								// Trace with end times T, T, T, U, U: pass 1 stores T; pass 2 sees
								// T again, alarms and marks notified; pass 3 stays quiet; pass 4
								// sees U, clears the flag and stores it; pass 5 alarms. So the
								// first alarm comes one poll delay after data stops.
								EventsRecord recEventsFromDevice;
								// Here the poll delay sets the look-back, so both event queries
								// cover two poll intervals.
								GetEventsRecord(delayInMilisec, compID, isUseSummaryData, endTimeData, out recEventsFromScada, out recEventsFromDevice);

								List<EventBase> eventsToSend = new List<EventBase>();
								if (recEventsFromScada != null)
								{
									foreach (EventBase ev in recEventsFromScada.GetEventsContainer().GetAllEvents())
									{
										if (!sentEventsIDLastBinaryData.Contains(ev.SystemIndex))
										{
											eventsToSend.Add(ev);
											sentEventsIDLastBinaryData.Add(ev.SystemIndex);
										}
									}
								}
								if (recEventsFromDevice != null)
								{
									foreach (EventBase ev in recEventsFromDevice.GetEventsContainer().GetAllEvents())
									{
										if (!sentEventsIDLastBinaryData.Contains(ev.SystemIndex))
										{
											eventsToSend.Add(ev);
											sentEventsIDLastBinaryData.Add(ev.SystemIndex);
										}
									}
								}

								TaskFactory taskFactory = new TaskFactory();
								// Sent without being awaited; NotifyLastAvialbleDataByEmailAndSMS
								// catches and logs its own failures.
								taskFactory.StartNew(() => { NotifyLastAvialbleDataByEmailAndSMS(compName, compID, endTimeData, eventsToSend, phoneNumbersStrings, messagingProperties, emailConfigs, recipientEmails); });

								isAlreadyNotifiedTask2 = true;
							}
							else if (endTimeData.TicksTelroLor != lastEndTimeTask2)
							{
								//if curr !== last itteration -> allow notification 
								isAlreadyNotifiedTask2 = false;
							}
							// Stored on every pass, including ones that alarmed, so the next pass
							// compares against this poll's value.
							lastEndTimeTask2 = (long)endTimeData.TicksTelroLor;
						}
						else
						{
							isConnectionMode = false;
						}
					}
					catch (Exception e)
					{
						// A failed request leaves isConnectionMode unchanged. An exception before
						// any unexpected reply type was seen therefore still takes the normal poll
						// delay, not the long wait.
						WriteLog($"Data availability error.RunTaskForOneComp:  {compID} error {e}", System.Diagnostics.EventLogEntryType.Error);
					}

					if (isConnectionMode)
					{

						WriteLog($"Data availability .Getting Events:  {compID} Wait for next itteration", System.Diagnostics.EventLogEntryType.Information);
						// Passing the token makes Stop end the wait at once. The resulting
						// TaskCanceledException leaves the loop through the outer catch.
						await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delayInMilisec), token);
						
					}
					else
					{
						WriteLog("sleep mode of lost connection", System.Diagnostics.EventLogEntryType.Information);
						await System.Threading.Tasks.Task.Delay(SLEEP_DURATION_LOST_CONNECTION, token);
					}
				}


			}
			catch (Exception e)
			{
				// A cancelled delay ends up here as well, and is logged at information level
				// together with the exception text.
				WriteLog($"Data availability : Stop run on {compID} error {e}", System.Diagnostics.EventLogEntryType.Information);
			}
			// Every loop that sees the stop flag calls this, and _stopping makes sure only the
			// first call reports anything.
			if (_stopTask)
			{
				HandleCancelled();
			}
		}

			/// <summary>
			/// Returns the union of explicitly selected components and those matched by the tag
			/// groups; the HashSet removes duplicates. A null argument gives an empty set without
			/// any server call.
			/// </summary>
			private HashSet<Guid> GetComponentsIDs(FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags tagsAndComps)
		{
			HashSet<Guid> componentsIDs = new HashSet<Guid>();
			if (tagsAndComps != null)
			{
				// negative - get the tag maps
				FENROBEXRequest request = new FENROBEXRequest();
				List<FENROBEX.Data.Configurations.ConfigurationParameterBase> configs = new List<FENROBEX.Data.Configurations.ConfigurationParameterBase>();
				// A global query (null object ID) for the tag map as a string.
				FENROBEX.Data.Configurations.ConfigurationParameterBase tagMapParameter = new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_TAGS_MAP, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
				configs.Add(tagMapParameter);
				GetInstantConfigurationRecord configRecord = new GetInstantConfigurationRecord(null, configs);
				request.AddRecord(configRecord);
				FENROBEX.Data.Configurations.Tag.TagMap tagMap = null;

				FENROBEXResponse response = RequestFromServer(request);

				// An error reply for the tag map fails the whole run; Run's inner catch reports
				// it.
				if (response.GetRecord(0) is ErrorRecord)
				{
					throw new Exception("Failed to load tag map");
				}
				InstantConfigurationRecord configResponse = response.GetRecord(0) as InstantConfigurationRecord;

				FENROBEX.Data.Configurations.ConfigurationParameterAndValue parameterAndValue;
				// The value is used only when it is present and typed as a string. Otherwise the
				// map stays null and is replaced by an empty one below, so tag groups then match
				// no components.
				if (configResponse != null && configResponse.Configuration != null && configResponse.Configuration.TryGetValue(Configurations.StandardConfigurationMapping.Instance.GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_TAGS_MAP), out parameterAndValue))
				{
					FENROBEX.Data.Common.Values.FENROBEXValue<string> strValue = parameterAndValue.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>;
					if (strValue != null)
						tagMap = new FENROBEX.Data.Configurations.Tag.TagMap(strValue.Value);
				}

				if (tagMap == null)
					tagMap = new FENROBEX.Data.Configurations.Tag.TagMap();

				foreach (var tagGroup in tagsAndComps.Tags)
				{
					// Each tag group is resolved to the components carrying those tags, and then
					// mapped to selection entries through the base GetCompsKeysFromCompsIDs.
					IEnumerable<Guid> components = tagMap.GetComponentsWithTags(tagGroup);

					foreach (var comp in GetCompsKeysFromCompsIDs(components))
					{
						componentsIDs.Add(comp.SelectedCompID);
					}
				}

				foreach (var comp in tagsAndComps.SelectedComponents)
				{
					componentsIDs.Add(comp.SelectedCompID);
				}
			}
			return componentsIDs;
		}
		/// <summary>
		/// Runs two event queries. The first covers from now back by twice the delay. The second
		/// covers from the data end time back by twice the delay. A reply that is not an
		/// EventsRecord becomes null through the as-cast, and callers skip null results.
		/// </summary>
		private void GetEventsRecord(long delayInMilisec, Guid compID, bool isSummary, PQZDateTime endTimeOfData, out EventsRecord recEventsFromScada, out EventsRecord recEventsFromDevice)
		{
			// get history events
			PQZDateTime currTime = PQZDateTime.UtcNowTelroLor;
			// The delay in milliseconds is multiplied by 1000000 to get TicksTelroLor units. A
			// 60000 ms delay subtracts 2 × 60000 × 1000000 = 120,000,000,000 ticks.
			PQZDateTime startTimeToCheck = new PQZDateTime(currTime.TicksTelroLor - 2 * delayInMilisec * 1000000);

			// get from db
			FENROBEXRequest requestEventFromScada = GetEventsRequestFromScada(compID, startTimeToCheck, currTime, isSummary);
			FENROBEXResponse responseEvents = RequestFromServer(requestEventFromScada);
			FENROBEXRecordBase rec = responseEvents.GetRecord(0);
			recEventsFromScada = rec as EventsRecord;

			// get history events 
			long endTimeTicks = (long)endTimeOfData.TicksTelroLor - 2 * delayInMilisec * 1000000;
			// When the end time is too early for the window, the start would be negative. The
			// second query is skipped and its out value is null.
			if (endTimeTicks < 0)
			{
				recEventsFromDevice = null;
				return;
			}
			PQZDateTime startTimePlusMargine = new PQZDateTime(endTimeTicks);

			// get from device
			FENROBEXRequest requestEventFromDevice = GetEventsRequestFromDevice(compID, startTimePlusMargine, endTimeOfData, isSummary);
			FENROBEXResponse responseEventsDevice = RequestFromServer(requestEventFromDevice);
			FENROBEXRecordBase recDevice = responseEventsDevice.GetRecord(0);
			recEventsFromDevice = recDevice as EventsRecord;
		}

		/// <summary>
		/// Asks for connection, device status, time synchronization, input change, device
		/// replacement, criterion and database notification events. It returns at most 10000
		/// events, not from cache, for the given window.
		/// </summary>
		private static FENROBEXRequest GetEventsRequestFromDevice(Guid compID, PQZDateTime startTimeToCheck, PQZDateTime endTimeToCheck, bool isSummary)
		{
			FiltersGroupContainer filterContainer = new FiltersGroupContainer();
			FiltersGroup group1 = new FiltersGroup();
			ClassFilter eventTypeFilter = new ClassFilter();
			List<EventClass> eventClassList = new List<EventClass>();
			eventClassList.Add(EventClass.Disconnection);
			eventClassList.Add(EventClass.Connection);
			eventClassList.Add(EventClass.DSPStatus);
			eventClassList.Add(EventClass.TimeSynchronization);
			eventClassList.Add(EventClass.ExternalInputChange);
			eventClassList.Add(EventClass.TimeDifferencesStatus);
			eventClassList.Add(EventClass.DeviceWasReplaced);
			eventClassList.Add(EventClass.OrCriterion);
			eventClassList.Add(EventClass.DatabaseManipulationNotification);
			eventTypeFilter.AddListOfValues(eventClassList);

			group1.AddFilter(eventTypeFilter);
			filterContainer.AddFilterGroup(group1);

			// Start and end are passed as raw TicksTelroLor values, matching the tick arithmetic
			// in GetEventsRecord.
			GetEventsRecord getEventsRecord = new GetEventsRecord(compID, startTimeToCheck.TicksTelroLor, endTimeToCheck.TicksTelroLor,
				EventRequestTypeEnum.NotFromCache, 10000, LimitTypeEnum.FixLimitInconclusive, SegmentationTypeEnum.None, filterContainer);

			FENROBEXRequest request = new FENROBEXRequest();
			request.AddRecord(getEventsRecord);
			return request;
		}

		/// <summary>
		/// Asks for calculation-incomplete, archive-start, data-gap and connection-related events.
		/// It adds the summary gap and summary archive classes only when the component uses summary
		/// data.
		/// </summary>
		private static FENROBEXRequest GetEventsRequestFromScada(Guid compID, PQZDateTime startTimeToCheck, PQZDateTime endTimeToCheck, bool isSummary)
		{
			FiltersGroupContainer filterContainer = new FiltersGroupContainer();
			FiltersGroup group1 = new FiltersGroup();
			ClassFilter eventTypeFilter = new ClassFilter();
			List<EventClass> eventClassList = new List<EventClass>();
			eventClassList.Add(EventClass.IncompleteTwaCalculation);
			eventClassList.Add(EventClass.IncompleteDFRCalculation);
			eventClassList.Add(EventClass.WaitingForStorageUpload);
			eventClassList.Add(EventClass.IncompleteRMSCalculation);
			eventClassList.Add(EventClass.DisableRecordingByRequest);
			eventClassList.Add(EventClass.IncompleteClockSyncParameters);
			eventClassList.Add(EventClass.IncompleteDigitalInputCalculation);
			eventClassList.Add(EventClass.IncompleteRMSCalculation);
			eventClassList.Add(EventClass.IncompleteTwaCalculation);
			eventClassList.Add(EventClass.IncompleteDFRCalculation);
			eventClassList.Add(EventClass.WaitingForStorageUpload);
			eventClassList.Add(EventClass.StartCompArchive);
			eventClassList.Add(EventClass.StartDefaultArchive);
			eventClassList.Add(EventClass.DataGapInParameter);
			if (isSummary)
			{
				eventClassList.Add(EventClass.DataGapInSummaryParameter);
				eventClassList.Add(EventClass.StartSummaryArchive);
			}
			eventClassList.Add(EventClass.Disconnection);
			eventClassList.Add(EventClass.Connection);
			eventClassList.Add(EventClass.DSPStatus);
			eventClassList.Add(EventClass.TimeSynchronization);
			eventClassList.Add(EventClass.ExternalInputChange);
			eventClassList.Add(EventClass.TimeDifferencesStatus);
			eventTypeFilter.AddListOfValues(eventClassList);

			group1.AddFilter(eventTypeFilter);
			filterContainer.AddFilterGroup(group1);

			GetEventsRecord getEventsRecord = new GetEventsRecord(compID, startTimeToCheck.TicksTelroLor, endTimeToCheck.TicksTelroLor,
				EventRequestTypeEnum.NotFromCache, 10000, LimitTypeEnum.FixLimitInconclusive, SegmentationTypeEnum.None, filterContainer);

			FENROBEXRequest request = new FENROBEXRequest();
			request.AddRecord(getEventsRecord);
			return request;
		}

		/// <summary>
		/// Builds the init request in this order: one global settings record, then the
		/// required-notifications operation, then one name and summary-flag record per component.
		/// Run matches replies by object ID and type, not by this order.
		/// </summary>
		private FENROBEXRequest BuildInitRequest(HashSet<Guid> componentsID)
		{
			FENROBEXRequest request = new FENROBEXRequest();
			List<FENROBEX.Data.Measurements.MeasurementParameterBase> parameters = new List<FENROBEX.Data.Measurements.MeasurementParameterBase>();
			GetInstantConfigurationRecord basicInfoRecords = new GetInstantConfigurationRecord(null);
			// The requested wire types match how Run reads the values back: UINT1 as byte, INT4 as
			// int, REAL8 as double, BOOL as bool.
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_SMS_FLOW_CONTROL, FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT1));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_SMS_PARITY, FENROBEX.Data.Configurations.Enums.FENROBEXType.INT4));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_SMS_COM_PORT, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_SMS_BAUDRATE, FENROBEX.Data.Configurations.Enums.FENROBEXType.INT4));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_SMS_DATABITS, FENROBEX.Data.Configurations.Enums.FENROBEXType.INT4));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_SMS_STOP_BITS, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_SER_BYTES_TO_READ, FENROBEX.Data.Configurations.Enums.FENROBEXType.INT4));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_ALLOW_ATTACHMENTS, FENROBEX.Data.Configurations.Enums.FENROBEXType.BOOL));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_FROM, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_SMTP_GATEWAY, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_SMTP_PORT, FENROBEX.Data.Configurations.Enums.FENROBEXType.INT4));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_ENABLE_SSL, FENROBEX.Data.Configurations.Enums.FENROBEXType.BOOL));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_USERNAME, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING));
			basicInfoRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_EMAIL_PASSWORD, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING));
			request.AddRecord(basicInfoRecords);

			ConfigurationParameterAndValueContainer get = new ConfigurationParameterAndValueContainer();
			// The required-notifications operation is keyed by this task's own ID as a string.
			get.Add(new StandardConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.STD_TASK_ID, FENROBEXType.STRING), new FENROBEX.Data.Common.Values.FENROBEXValue<string>(_taskId.ToString(), FENROBEXType.STRING));
			OperationRequestRecord op = new OperationRequestRecord(null, FENROBEX.Data.RecordsContainer.OperationType.GetReportRequiredNotifications, get);
			request.AddRecord(op);
			foreach (Guid compID in componentsID)
			{
				GetInstantConfigurationRecord basicConfigRecords = new GetInstantConfigurationRecord(compID);
				basicConfigRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_NAME, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING));
				basicConfigRecords.AddCnfiguration(new StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.COMP_USE_SUMMARY_FLAG, FENROBEX.Data.Configurations.Enums.FENROBEXType.BOOL));
				request.AddRecord(basicConfigRecords);
			}
			return request;

		}

		/// <summary>
		/// Both out lists start empty and stay empty when the key is absent or the XML fails to
		/// parse; each case is logged. The resulting lists are shared by every component loop.
		/// </summary>
		private void GetPhoneNumbersForSMSAndMailAdress(ConfigurationParameterAndValueContainer operationConfigurationResult, out List<String> phoneNumbers, out List<string> emails)
		{
 			phoneNumbers = new List<string>();
			emails = new List<string>();
			string requiredNotificationsXML;
			if (operationConfigurationResult.TryGetConfigurationValue<string>(Configurations.Enums.StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, out requiredNotificationsXML))
			{
				try
				{
					WriteLog("3.GetPhoneNumbersForSMSAndMailAdress requiredNotificationsXML:" + requiredNotificationsXML, System.Diagnostics.EventLogEntryType.Information);
					TaskRequiredNotifications reuiredNotifications = TaskXMLUtility.ReadTaskRequiredNotifications(requiredNotificationsXML);
					phoneNumbers = reuiredNotifications.Phones;
					emails = reuiredNotifications.Emails;
				}
				catch (Exception e)
				{
					WriteLog($"3.GetPhoneNumbersForSMSAndMailAdress :{e}", System.Diagnostics.EventLogEntryType.Error);
				}
			}
			else
			{
				WriteLog("3.GetPhoneNumbersForSMSAndMailAdress : STD_TASK_RQUIRED_NOTIFICATIONS is null or empty", System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// The availability window is sent as an unsigned 8-byte value. The loop reads
		/// DATA_AVALABILITY, START_TIME and END_TIME from the reply.
		/// </summary>
		private FENROBEXRequest BuildRequestPercentageData(Guid compID, long durationInsec)
		{
			FENROBEXRequest percentageRequest = new FENROBEXRequest();

			ConfigurationParameterAndValueContainer argsContainer = new ConfigurationParameterAndValueContainer();
			argsContainer.Add(StandardConfigurationEnum.AVAILABLE_TIME_IN_Second, new FENROBEX.Data.Common.Values.FENROBEXValue<long>(durationInsec, FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT8));

			OperationRequestRecord opReq = new OperationRequestRecord(compID, FENROBEX.Data.RecordsContainer.OperationType.GET_DATA_AVAILABILITY_ACCORDING_TO_TIME_IN_DB, argsContainer);
			percentageRequest.AddRecord(opReq);

			return percentageRequest;
		}

		private FENROBEXRequest BuildRequestLastData(Guid compID)
		{
			FENROBEXRequest lastRequest = new FENROBEXRequest();

			// This operation takes no arguments, so an empty container is sent; the loop reads
			// only END_TIME from the reply.
			OperationRequestRecord opllReq = new OperationRequestRecord(compID, FENROBEX.Data.RecordsContainer.OperationType.GetLastSavedDataForDataAvailability, new ConfigurationParameterAndValueContainer());
			lastRequest.AddRecord(opllReq);

			return lastRequest;
		}

		/// <summary>
		/// Sends the stale-data alarm. The SMS is text only, while the e-mail also lists the
		/// events. Exceptions are logged here because the caller does not await this work.
		/// </summary>
		private void NotifyLastAvialbleDataByEmailAndSMS(string compName, Guid compID, PQZDateTime lastDataArivedTime, List<Events.EventBase> eventsList, List<string> phoneNumbersStrings, MessagingModuleProperties messagingProperties, EmailProperties emailConfigs, List<string> recipientEmails)
		{
			try
			{
				List<string> messagesSMS = new List<string>();

				// Empty recipient lists skip building that channel's message entirely.
				if (phoneNumbersStrings.Count > 0)
				{
					string message2SMS = CreateMessageNotificationSMSDataNotArrivedCase(compName, compID, _taskName, "1.0.0.8", lastDataArivedTime);
					messagesSMS.Add(message2SMS);
					SendSMSMessages(compName, phoneNumbersStrings, messagingProperties, messagesSMS);
				}

				// send emails
				if (recipientEmails.Count > 0)
				{
					string email2 = CreateMessageNotificationEmailDataNotArrivedCase(compName, compID, _taskName, "1.0.0.8", lastDataArivedTime, eventsList);
					SendEmail(emailConfigs, recipientEmails, email2);
				}
			}
			catch (Exception e)
			{
				WriteLog($"Data availability.NotifyLastAvialbleDataByEmailAndSMS error:  {compID} error {e}", System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Sends the low-percentage alarm through each channel that has recipients. Unlike the
		/// stale-data path, this method has no catch of its own.
		/// </summary>
		private void NotifyDataAvilabePercentageByEmailAndSMS(string compName, Guid compGuid, PQZDateTime startTime, PQZDateTime endTime, float dataPercentage, List<Events.EventBase> eventsList, List<string> phoneNumbersStrings, MessagingModuleProperties messagingProperties, EmailProperties emailConfigs, List<string> recipientEmails)
		{
			if (phoneNumbersStrings.Count > 0)
			{
				List<string> messagesSMS = new List<string>();

				string smsMessage1 = CreateMessageNotificationSMSPercentageDataCase(compName, compGuid, _taskName, "1.0.0.8", startTime, endTime, dataPercentage, eventsList);
				messagesSMS.Add(smsMessage1);
				SendSMSMessages(compName, phoneNumbersStrings, messagingProperties, messagesSMS);
			}
			if (recipientEmails.Count > 0)
			{
				string message1 = CreateMessageNotificationEmailPercentOfDataCase(compName, compGuid, _taskName, "1.0.0.8", startTime, endTime, dataPercentage, eventsList);
				SendEmail(emailConfigs, recipientEmails, message1);
			}
		}

		/// <summary>
		/// Returns the subject, a "$" separator, then the HTML body. SendEmail splits at the first
		/// "$", so a component name that contains "$" would move part of the subject into the body.
		/// </summary>
		private string CreateMessageNotificationEmailPercentOfDataCase(string componentName, Guid compGuid, string taskName, string addonVersion, PQZDateTime startTime, PQZDateTime endTime, float dataPercentage, List<Events.EventBase> eventsList)
		{
			// Every builder asks the shared time format provider for the same format option, so
			// Run must have set the provider before any alarm is built.
			string dateTimeFormat = LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat((LocalizationSettings.Enums.DateTimeFormatOptionEnum)4, true);
			string messageStringBuilder = String.Empty;
			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_EmailSubject1", "Data availability alarm on") + " ";
			messageStringBuilder += componentName + " ";
			messageStringBuilder += compGuid.ToString();
			messageStringBuilder += "$";

			messageStringBuilder += "<p DIR=\"LTR\">";
			messageStringBuilder += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": </b>" + taskName + "</div>";
			messageStringBuilder += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": </b>" + addonVersion + "</div></p>";

			messageStringBuilder += "<br>";

			messageStringBuilder += "<p DIR=\"LTR\">";
			// Event and period times are sent in UTC and converted with the configured offset
			// before formatting.
			PQZDateTime startTimeInComponentTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
			PQZDateTime endTimeInComponentTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTime);

			// Keeps two decimals by truncating, not rounding: 97.5 becomes 9750 after scaling,
			// stays 9750, and is formatted as "97.50". string.Format here uses the current
			// culture's decimal separator.
			dataPercentage = (float)Math.Truncate(100 * dataPercentage) / 100;
			string dataPercentageStr = string.Format("{0:0.00}", dataPercentage);
			var args = new string[] { startTimeInComponentTime.ToString(dateTimeFormat), endTimeInComponentTime.ToString(dateTimeFormat), dataPercentageStr };
			// The arguments fill {0} start, {1} end and {2} percentage in the translated or
			// default sentence.
			messageStringBuilder += "<div>" + TranslationManager.Instance.TranslateWithArgs("ExportNotificationTask_DataAvailability_MailBody1", "PQSCADA Sapphire detect that the data availability from: {0} to: {1} is {2}%", args);
			messageStringBuilder += "<br>";

			if (eventsList.Count > 0)
			{
				messageStringBuilder += "<div>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailBody3", "PQSCADA Sapphire detected the following events that can be the cause for the data gaps:") + ":</div>";
			}

			messageStringBuilder += "</p>";
			messageStringBuilder += "<br>"; 
			if (eventsList.Count > 0)
			{
				messageStringBuilder += "<p DIR=\"LTR\">";
				messageStringBuilder += "<table border =\"1\"  style= \"width: 100 %\" cellpadding=\"3\">";
				messageStringBuilder += "<tr>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableHeaderID", "ID") + "</th>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableHeaderType", "Type") + "</th>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableStartTime", "Start time") + "</th>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableHeaderGeneratedBy", "Generated by") + "</th>";
				messageStringBuilder += "</tr>";

				foreach (var eventOccurence in eventsList)
				{
					messageStringBuilder += "<tr>";
					messageStringBuilder += "<th>" + eventOccurence.SystemIndex.ToString() + "</th>";
					messageStringBuilder += "<th>" + EnumHelper.Description(eventOccurence.Class) + "</th>";
					PQZDateTime startTimeEvent = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(eventOccurence.StartTime);
					messageStringBuilder += "<th>" + startTimeEvent.ToString(dateTimeFormat) + "</th>";
					messageStringBuilder += "<th>" + eventOccurence.GeneratedBy + "</th>";
					messageStringBuilder += "</tr>";
				}
				messageStringBuilder += "</table>";
				messageStringBuilder += "</p>";
			}

			messageStringBuilder += "<p DIR=\"LTR\">";
			messageStringBuilder += "<td>&nbsp;</td>";
			messageStringBuilder += "<div><b>- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -</b></div>";
			messageStringBuilder += "</p>";
			return messageStringBuilder;
		}


		/// <summary>
		/// Same subject-"$"-body layout as the percentage e-mail. Here the subject names the
		/// component and the time of the last available data.
		/// </summary>
		private string CreateMessageNotificationEmailDataNotArrivedCase(string componentName, Guid compGuid, string taskName, string addonVersion, PQZDateTime startTime, List<Events.EventBase> eventsList)
		{
			string dateTimeFormat = LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat((LocalizationSettings.Enums.DateTimeFormatOptionEnum)4, true);
			string messageStringBuilder = String.Empty;
			// The time passed in is the last data end time, converted from UTC for display.
			PQZDateTime startTimeInComponentTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);

			messageStringBuilder += componentName + " - ";
			messageStringBuilder += compGuid.ToString() + " ";
			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_EmailSubject2", "doesn’t download data since") + " ";
			messageStringBuilder += startTimeInComponentTime.ToString(dateTimeFormat);
			messageStringBuilder += "$";

			messageStringBuilder += "<p DIR=\"LTR\">";
			messageStringBuilder += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": </b>" + taskName + "</div>";
			messageStringBuilder += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": </b>" + addonVersion + "</div></p>";

			messageStringBuilder += "<br>";

			messageStringBuilder += "<p DIR=\"LTR\">";
			messageStringBuilder += "<div>" + componentName + " - " + compGuid.ToString();
			messageStringBuilder += " " + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_EmailSubject2", "The latest available data is:") + " ";
			messageStringBuilder += startTimeInComponentTime.ToString(dateTimeFormat) + ".</div>";

			messageStringBuilder += "<br>";

			if (eventsList.Count > 0)
			{
				messageStringBuilder += "<div>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailBody3", "PQSCADA Sapphire detected the following events that can be the cause for the data gaps:") + ":";
				messageStringBuilder += "</div>";
			}

			messageStringBuilder += "</p>";

			if (eventsList.Count > 0)
			{
				messageStringBuilder += "<br>";
				messageStringBuilder += "<p DIR=\"LTR\">";
				messageStringBuilder += "<table border=\"1\"  style= \"width: 100 %\" cellpadding=\"3\">";
				messageStringBuilder += "<tr>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableHeaderID", "ID") + "</th>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableHeaderType", "Type") + "</th>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableStartTime", "Start time") + "</th>";
				messageStringBuilder += "<th>" + TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_MailTableHeaderGeneratedBy", "Generated by") + "</th>";
				messageStringBuilder += "</tr>";
				foreach (var eventOccurence in eventsList)
				{
					messageStringBuilder += "<tr>";
					messageStringBuilder += "<th>" + eventOccurence.SystemIndex.ToString() + "</th>";
					messageStringBuilder += "<th>" + EnumHelper.Description(eventOccurence.Class) + "</th>";
					PQZDateTime startTimeEvent = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(eventOccurence.StartTime);
					messageStringBuilder += "<th>" + startTimeEvent.ToString(dateTimeFormat) + "</th>";
					messageStringBuilder += "<th>" + eventOccurence.GeneratedBy + "</th>";
					messageStringBuilder += "</tr>";
				}
				messageStringBuilder += "</table>";
				messageStringBuilder += "</p>";
			}


			messageStringBuilder += "<p DIR=\"LTR\">";
			messageStringBuilder += "<td>&nbsp;</td>";
			messageStringBuilder += "<div><b>- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -</b></div>";
			messageStringBuilder += "</p>";
			return messageStringBuilder;
		}

		/// <summary>
		/// Plain-text SMS with newline-separated lines and no event list. It uses the same
		/// truncation and format sentence as the percentage e-mail.
		/// </summary>
		private string CreateMessageNotificationSMSPercentageDataCase(string componentName, Guid compGuid, string taskName, string addonVersion, PQZDateTime startTime, PQZDateTime endTime, float dataPercentage, List<Events.EventBase> eventsList)
		{
			string dateTimeFormat = LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat((LocalizationSettings.Enums.DateTimeFormatOptionEnum)4, true);
			string messageStringBuilder = String.Empty;

			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": " + taskName + "\n";
			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": " + addonVersion +  "\n";

			PQZDateTime startTimeInComponentTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
			PQZDateTime endTimeInComponentTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTime);

			dataPercentage = (float)Math.Truncate(100 * dataPercentage) / 100;
			string dataPercentageStr = string.Format("{0:0.00}", dataPercentage);

			var args = new string[] { startTimeInComponentTime.ToString(dateTimeFormat), endTimeInComponentTime.ToString(dateTimeFormat), dataPercentageStr.ToString() };
			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_EmailSubject1", "Data availability alarm on") + " ";
			messageStringBuilder += componentName + " ";
			messageStringBuilder += compGuid.ToString() + ".\n";
			messageStringBuilder += TranslationManager.Instance.TranslateWithArgs("ExportNotificationTask_DataAvailability_MailBody1", "PQSCADA Sapphire detect that the data availability from: {0} to: {1} is {2}%", args) + ".\n";

			return messageStringBuilder;
		}

		/// <summary>
		/// Plain-text SMS giving the component and the time of its last available data, converted
		/// from UTC.
		/// </summary>
		private string CreateMessageNotificationSMSDataNotArrivedCase(string componentName, Guid compGuid, string taskName, string addonVersion, PQZDateTime startTime)
		{
			string dateTimeFormat = LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat((LocalizationSettings.Enums.DateTimeFormatOptionEnum)4, true);
			string messageStringBuilder = String.Empty;
			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": " + taskName + "\n";
			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": " + addonVersion + "\n";

			messageStringBuilder += componentName + " - ";

			messageStringBuilder += compGuid.ToString() + " \n";
			messageStringBuilder += TranslationManager.Instance.TranslateOrSetDefault("ExportNotificationTask_DataAvailability_EmailSubject2", "The latest available data is:") + " ";

			PQZDateTime startTimeInComponentTime = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
			messageStringBuilder += startTimeInComponentTime.ToString(dateTimeFormat);

			return messageStringBuilder;
		}

		/// <summary>
		/// Sends one HTML e-mail to all valid recipients. Sending failures are logged and not
		/// rethrown. An invalid sender address throws from the MailAddress constructor to the
		/// caller.
		/// </summary>
		private void SendEmail(EmailProperties emailConfigs, List<string> recipientEmails, string emailMessage)
		{
			//--------------------------------------------------------------------------------
			//      Create and send e-mail
			//--------------------------------------------------------------------------------
			List<MailAddress> wrongEmails = new List<MailAddress>();

			MailMessage mMailMessage = new MailMessage();//Represents an email message that can be sent using the SmtpClient class

			if (string.IsNullOrEmpty(emailConfigs.EmailDefaultServerFromEmail))
			{
				emailConfigs.EmailDefaultServerFromEmail = DEFAULT_MAIL_SENDER;
			}
			// The configured sender is used unless null or empty. The default is then stored back
			// into the shared settings object.
			mMailMessage.From = new MailAddress(emailConfigs.EmailDefaultServerFromEmail);

			string emails = "";
			// Every recipient is added to the log string before validation, so the log can list
			// addresses that were rejected.
			foreach (var recipient in recipientEmails)
			{
				try
				{
					emails += recipient + ", ";
					// MailAddress throws ArgumentException for null or empty input and
					// FormatException for a malformed address; both are caught, and only that
					// recipient is skipped.
					mMailMessage.To.Add(new MailAddress(recipient));
				}
				catch (ArgumentException)
				{

				}
				catch (System.FormatException)
				{

				}

			}

			// there is no valid mail to sens as
			if (mMailMessage.To.Count == 0)
			{
				// With no valid recipient, nothing is sent and nothing is logged.
				return;
			}

			// get wrong formats
			foreach (var item in wrongEmails)
			{
				mMailMessage.To.Remove(item);
			}

			mMailMessage.IsBodyHtml = true;
			// The message must contain "$". Everything before the first one becomes the subject,
			// and everything after it becomes the HTML body. For "Alarm X$<p>..." the subject is
			// "Alarm X".
			mMailMessage.Subject = emailMessage.Substring(0, emailMessage.IndexOf("$"));
			emailMessage = emailMessage.Substring(emailMessage.IndexOf("$") + 1, emailMessage.Length - emailMessage.IndexOf("$") - 1);
			mMailMessage.Body = emailMessage;

			SmtpClient mSmtpClient = null;

			mSmtpClient = new System.Net.Mail.SmtpClient(emailConfigs.EmailSTMPGateway, emailConfigs.EmailSTMPPort);
			mSmtpClient.EnableSsl = emailConfigs.EmailEnableSSL;
			// Credentials are always attached, even when the user name and password are empty.
			mSmtpClient.Credentials = new System.Net.NetworkCredential(emailConfigs.EmailUserName, emailConfigs.EmailPassword);
			try
			{
				WriteLog("Send email to: " + emails + "\n Mail Content: " + mMailMessage.Body, System.Diagnostics.EventLogEntryType.Information);
				// Send blocks this notification task until the SMTP exchange ends.
				mSmtpClient.Send(mMailMessage);
			}
			catch (Exception e)
			{
				WriteLog(e.ToString(), System.Diagnostics.EventLogEntryType.Error);
			}

		}

		/// <summary>
		/// Every message is logged first, then sent to every number through the shared messaging
		/// module. One try covers all sends, so with three numbers a failure on the second stops
		/// the third.
		/// </summary>
		private void SendSMSMessages(string compName, List<string> phoneNumbersStrings, MessagingModuleProperties messagingProperties, List<string> messages)
		{
			try
			{
				foreach (var message in messages)
				{
					WriteLog("Send SMS: " + message, System.Diagnostics.EventLogEntryType.Information);
				}
				// Every message is sent to every number.
				foreach (var phoneNumber in phoneNumbersStrings)
					foreach (var message in messages)
						MessagingModule.Instance.Send(phoneNumber, message, false, messagingProperties);
			}
			catch (Exception e)
			{
				WriteLog(e.ToString(), System.Diagnostics.EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// Sets the flag before cancelling. A loop woken by the cancellation therefore already sees
		/// _stopTask and calls HandleCancelled. Returns success without waiting for the loops to
		/// end.
		/// </summary>
		public IOperationStatus Stop()
		{
			_stopTask = true;
			_cSource.Cancel();

			return new OperationStatus("", OperationCode.Successfull);
		}

		/// <summary>
		/// Both the Interlocked guard and the state check must pass before Cancelled is reported.
		/// Progress is forced to 100 with the cancelled description.
		/// </summary>
		protected void HandleCancelled()
		{
			// update status to canceled
			if (Interlocked.CompareExchange(ref _stopping, 1, 0) == 0)
			{
				// Also skips the report when Cancelled was already set some other way.
				if (_taskState.StateCode != TaskStateCode.Cancelled)
				{
					_taskState.StateCode = TaskStateCode.Cancelled;
					_taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
					_taskState.Progress = 100;
					TaskStateChanged(this, _taskStateChangeEventArgs);
				}
			}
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
		/// Parses the configuration and runs the base common checks. A non-empty result names the
		/// missing item and yields Failed with the translated "Missing : " prefix. Parse or check
		/// exceptions become Failed with the exception text.
		/// </summary>
		public IOperationStatus Validate(string xmlConfiguration)
		{
			try
			{
				WriteLog("DA task : Start validate:"+ xmlConfiguration, System.Diagnostics.EventLogEntryType.Information);
				ConfigurationParameterAndValueContainer taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);

				string rc = ValidateCommonConfigurations(taskConfiguration);
				if (!string.IsNullOrEmpty(rc))
				{
					return new OperationStatus(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Missing", "Missing : ") + rc, OperationCode.Failed);
				}

				WriteLog("DA task : End validate:" , System.Diagnostics.EventLogEntryType.Information);
				return new OperationStatus("", OperationCode.Successfull);
			}
			catch (Exception e)
			{
				return new OperationStatus(e.ToString(), OperationCode.Failed);
			}
		}

		/// <summary>
		/// Returns the enum name of the missing item, or null when the maximum event file duration
		/// entry is present.
		/// </summary>
		protected override string ValidateEventBaseParameters(ConfigurationParameterAndValueContainer configs)
		{
			if (!configs.Contains(StandardConfigurationEnum.STD_MAX_EVENT_FILE_DURATION))
			{
				return StandardConfigurationEnum.STD_MAX_EVENT_FILE_DURATION.ToString();
			}

			return null;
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
		/// Returns the live list itself, not a copy.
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

		/// <summary>
		/// Invoked directly at each state change without a null check, so a subscriber must be
		/// attached before the task runs.
		/// </summary>
		public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

		#endregion

		#region IDisposable

		/// <summary>
		/// Releases nothing. A running task keeps polling until Stop is called.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion


		#region ITask

		/// <summary>
		/// These event-configuration hooks are not used by this task and refuse with
		/// NotSupportedException.
		/// </summary>
		protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, 
			out List<FENROBEX.Data.Events.Enums.EventClass> eventsToRecordsList, out List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> customEvents, out long preMargin, out long postMargin)
		{
			throw new NotSupportedException();
		}

		protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>> highResParameters,
			out HashSet< FENROBEX.Data.Measurements.MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
