/*
 * Opens the schedule module's modal dialogs for deleting and running tasks, deleting task results,
 * adding a task through a wizard and viewing a task instance, and turns the user's choices into
 * calls on the task service. Each confirm-and-process flow packs its arguments into an object
 * array and hands it, with a private worker method, to a dialog (ProcessItemsDialog or
 * MessageWindow). That worker unpacks the array by position, calls the task service and reports a
 * status back to the dialog. Before the add-task wizard sees its starting configuration XML, the
 * client's local, color, date, time-zone and number settings are written into it. While the wizard
 * is open, a loading-message window can be raised on its own STA thread in response to an
 * aggregated event; because one shared instance is exported, that subscription is reset on each
 * add-task call.
 */
using System;
using System.Windows;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;

using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.TaskUpdateEvent;

using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.Client.ScheduleModule.Views.Tasks.Wizard;

using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.Dialogs;
using FENROBEX.Client.Schedule.ViewModels.Tasks.TasksWorkspace.TasksLog;
using FENROBEX.Client.Schedule.ViewModels.Tasks.Wizard;
using FENROBEX.Client.Schedule.ViewModels.Tasks.Wizard.AddTask;
using FENROBEX.Client.Schedule.Views.Tasks.TasksWorkspace.TasksLog.Dialogs;
using FENROBEX.Client.Schedule.Views.Tasks.Wizard;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.AddOn.TaskUI.HostView;

using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;

using TelroLor;
using FENROBEX.CommonUI.ParameterColorManager;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Schedule.Controllers
{
    /// <summary>
    /// Dialog controler for schedule module
    /// </summary>
    [Export(typeof(IScheduleDialogController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ScheduleDialogController : IScheduleDialogController
    {
        /// <summary>
        /// Supplies the server lookups that decide whether the add-task target is the local server,
        /// and is handed to the wrapper that builds the wizard's request delegates.
        /// </summary>
        private readonly IDataService _dataService;

        /// <summary>
        /// Read only in AddTask, to log exceptions from opening or closing the wizard; the other
        /// methods log through UILoggerUtils.
        /// </summary>
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// Carries the loading-message event that AddTask subscribes to, and is passed on to the
        /// wizard, its view model and the loading window.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Passed only to TaskDelegateWrapper in AddTask.
        /// </summary>
        private readonly ICommunicationService _communicationService;

        private readonly ILicenseService _licenseService;

        private readonly IConfigurationService _configurationService;

        /// <summary>
        /// Performs every server-side delete, run and result delete in this class, and is given to
        /// the add-task wizard view model.
        /// </summary>
        private readonly ITaskService _taskService;
        /// <summary>
        /// Construcor
        /// </summary>
        /// <param name="dataservice">data service</param>
        /// <param name="communicationService">communication server</param>
        /// <param name="logger">logger service</param>
        /// <param name="eventAggregator">event service</param>
        /// <param name="licenseService">license service</param>
        /// <param name="taskService">task service</param>
        [ImportingConstructor]
        public ScheduleDialogController(IDataService dataservice, ICommunicationService communicationService, ILoggerFacade logger, IEventAggregator eventAggregator, ILicenseService licenseService, IConfigurationService configurationService, ITaskService taskService)
        {
            _dataService = dataservice;
            _communicationService = communicationService;
            _logger = logger;
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            _configurationService = configurationService;
            _taskService = taskService;

            // The command properties are bound to private methods here. For
            // DeleteTaskResultCommand and DeleteTasksResultCommand, the compiler picks from the
            // two overloads of each name the one whose parameters and PQZStatus return match the
            // Func type, not the worker overloads that the message windows call.
            AddTaskCommand = AddTask;
            DeleteTaskResultCommand = DeleteTaskResult;
            DeleteTasksResultCommand = DeleteTasksResult;
        }

        #region IScheduleDialogController Members

        /// <summary>
        /// Use for open add task wizard dialog
        /// </summary>
        public Action<ServerCompositeKey, string> AddTaskCommand
        {
            // Assigned once in the constructor; the private setter keeps callers from replacing
            // the handler.
            get;
            private set;
        }

        /// <summary>
        /// Use for delete task result
        /// </summary>
        public Func<ServerCompositeKey, long, ScheduleTaskViewModel, Action<ScheduleTaskViewModel>, PQZStatus> DeleteTaskResultCommand { get; private set; }

        /// <summary>
        /// Use for delete task result
        /// </summary>
        public Func<ServerCompositeKey, IEnumerable<ScheduleTaskViewModel>, Action<ScheduleTaskViewModel>, PQZStatus> DeleteTasksResultCommand { get; private set; }

        /// <summary>
        /// Use for delete tasks command
        /// </summary>
        /// <param name="serverKey">server key</param>
        /// <param name="taskIDs">list of Task IDs</param>
        /// <returns>Operation status</returns>
        public PQZStatus DeleteTasksCommand(ServerCompositeKey serverKey, IEnumerable<TaskListData> taskIDs)
        {
            //Declare and set approvalMessage
            string approvalMessage = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskMessageApproval", "Are you sure you want to delete next tasks?");

            //Declare and set caption
            string deleteVerb = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskMessage", "Delete tasks");

            //Declare and set done verb
            string doneVerb = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeletingTaskMessage", "Delete tasks....");

            //Declare and set object name
            string objectName = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskCaption", "Task");

            //Create list of keys
            List<Guid> taskIDsToDelete = new List<Guid>();

            //Create list of tulpes
            List<Tuple<string, string>> items = new List<Tuple<string, string>>();

            //Go throw all keys
            foreach (TaskListData id in taskIDs)
            {
                // Ids and display rows are built in the same order. Each row keeps the Guid in its
                // ToString form, the same form DeleteTask uses when it reports per-task results.
                taskIDsToDelete.Add(id.TaskID);

                //Set item
                items.Add(new Tuple<string, string>(id.TaskName, id.TaskID.ToString()));
            }

            // DeleteTask reads this array by position, the server key at index 0 and the Guid list
            // at index 1, so order and types must stay in step with it.
            object[] userState = new object[2] { serverKey, taskIDsToDelete };

            ProcessItemsDialog itemsDialog = new ProcessItemsDialog();

            ProcessItemsViewModel viewModel = new ProcessItemsViewModel(deleteVerb, approvalMessage, doneVerb, objectName, items, DeleteTask, userState, false, false);

            itemsDialog.DataContext = viewModel;

            // ShowDialog blocks until the dialog is closed, and DeleteTask is reached only through
            // the dialog's view model.
            itemsDialog.ShowDialog();

            // This method does not read the deletion outcome, so OK is returned whatever the user
            // chose and whatever the deletes reported.
            return PQZStatus.OK;
        }

        /// <summary>
        /// Use for delete task
        /// </summary>
        /// <param name="data"></param>
        /// <param name="itemUpdatedCallback"></param>
        /// <param name="finalCallback"></param>
        /// <param name="cancelToken"></param>
        private void DeleteTask(Object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, CancellationToken cancelToken)
        {
            // Unpacking happens before the try, so a state that is not the two-item array built in
            // DeleteTasksCommand throws to the caller instead of reaching finalCallback.
            object[] items = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)items[0];

            List<Guid> taskIDs = (List<Guid>)items[1];

            try
            {
                // The outcome arrives through the lambda rather than a return value; the try
                // around this call covers only an exception thrown while making the request.
                _taskService.DeleteTasks(serverKey, taskIDs, (status, results) =>
                {
                    try
                    {
                        // Only an OK reply carries per-task results. Each Guid is turned into its
                        // string form, giving the same keys that DeleteTasksCommand listed; for
                        // example, one refused task yields its id string paired with the refusal
                        // status.
                        if (status == PQZStatus.OK)
                        {
                            List<Tuple<string, PQZStatus>> resulsToTuple = new List<Tuple<string, PQZStatus>>();

                            foreach (Tuple<Guid, PQZStatus> result in results)
                            {
                                resulsToTuple.Add(new Tuple<string, PQZStatus>(result.Item1.ToString(), result.Item2));
                            }
                            finalCallback(status, resulsToTuple);
                        }
                        else
                        {
                            // A failed request yields no per-task list, so finalCallback gets null
                            // results along with the status.
                            finalCallback(status, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here, including one thrown by finalCallback itself, is
                        // logged and not passed on; finalCallback is not called again.
                        UILoggerUtils.LogException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                // A failure thrown while making the request is still reported: it is logged and
                // finalCallback receives Failed with no results.
                UILoggerUtils.LogException(ex);
                finalCallback(PQZStatus.Failed, null);
            }
        }

        /// <summary>
        /// Delete task result handler
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cancelToken"></param>
        /// <param name="updateCallback"></param>
        private Tuple<PQZStatus, string> DeleteTaskResult(Object data, CancellationToken cancelToken, Action<String, Double> updateCallback)
        {
            // Indices follow the userData array built in the four-argument DeleteTaskResult
            // overload: key, result id, task, callback.
            object[] items = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)items[0];

            // Unboxing to long needs the boxed value to be exactly a long; the overload stores its
            // long parameter, so this holds.
            long taskResultID = (long)items[1];

            ScheduleTaskViewModel task = items[2] as ScheduleTaskViewModel;

            Action<ScheduleTaskViewModel> method = items[3] as Action<ScheduleTaskViewModel>;

            // The service call returns its status directly, so the delete has finished before this
            // worker returns.
            PQZStatus status = _taskService.DeleteTaskResult(serverKey, taskResultID);

            Tuple<PQZStatus, string> result = null;

            if (status == PQZStatus.OK)
            {
                // The callback runs only after an accepted delete and only when both the task and
                // the callback were supplied. A null in either skips it without changing the
                // returned status.
                if (method != null && task != null)
                {
                    method(task);
                    task = null;
                }
                // The status is paired with translated text for the caller; any non-OK status gets
                // the failure text.
                result = new Tuple<PQZStatus, string>(status, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationSucceded", "Operation succeeded"));
            }
            else
            {
                result = new Tuple<PQZStatus, string>(status, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationFailed", "Operation failed"));
            }

            return result;
        }

        /// <summary>
        /// Delete task result handler
        /// </summary>
        /// <param name="serverKey">Server key</param>
        /// <param name="taskResultID">Task result</param>
        /// <param name="task">Scheduling task</param>
        /// <param name="method">callback method</param>
        /// <returns>Operation status</returns>
        private PQZStatus DeleteTaskResult(ServerCompositeKey serverKey, long taskResultID, ScheduleTaskViewModel task, Action<ScheduleTaskViewModel> method)
        {
            try
            {
                string approvalMessage = string.Empty;

                MessageWindowButtonType confirmationType = MessageWindowButtonType.YesNo;

                MessageWindow messageWindow = null;

                approvalMessage = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskResultApprovalMessage", "Are you sure you want to delete task result?");
                confirmationType = MessageWindowButtonType.OKCancel;

                // Order must match the reads in the worker overload of DeleteTaskResult: server
                // key, result id, task, removal callback.
                object[] userData = new object[] { serverKey, taskResultID, task, method };

                // Passing DeleteTaskResult here selects the worker overload that takes object
                // data, a cancellation token and a progress callback, because that is the delegate
                // shape MessageWindow accepts. userData is the state that worker unpacks.
                messageWindow = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskResultTitle",
                                                       "Delete task result"), approvalMessage,
                                                        confirmationType, DeleteTaskResult, userData);

                messageWindow.ShowDialog();

                // A cancelled window returns OPERAION_CANCELED; otherwise the status held in the
                // window's Result is returned.
                if (messageWindow.IsCancelled == true)
                {
                    return PQZStatus.OPERAION_CANCELED;
                }

                return messageWindow.Result;
            }
            catch (Exception ex)
            {
                // Any exception from building or showing the window is logged and mapped to
                // FailedUnknown, so callers get a status rather than an exception.
                UILoggerUtils.LogException(ex);
                return PQZStatus.FailedUnknown;
            }
        }

        /// <summary>
        /// Delete tasks results handler
        /// </summary>
        /// <param name="serverKey">Server key</param>
        /// <param name="tasks">Scheduling task</param>
        /// <param name="method">callback method</param>
        /// <returns>Operation status</returns>
        private PQZStatus DeleteTasksResult(ServerCompositeKey serverKey, IEnumerable<ScheduleTaskViewModel> tasks, Action<ScheduleTaskViewModel> method)
        {
            try
            {
                string approvalMessage = string.Empty;

                MessageWindowButtonType confirmationType = MessageWindowButtonType.YesNo;

                MessageWindow messageWindow = null;

                approvalMessage = TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskResultApprovalMessage", "Are you sure you want to delete task result?");
                confirmationType = MessageWindowButtonType.OKCancel;

                // This array has three items, read by the worker overload of DeleteTasksResult as
                // key, task sequence and removal callback.
                object[] userData = new object[]{ serverKey, tasks, method };

                messageWindow = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Schedule_DeleteTaskResultTitle",
                                                       "Delete task result"), approvalMessage,
                                                        confirmationType, DeleteTasksResult, userData);

                 // The confirm flow is the same as for a single result: cancelling gives
                 // OPERAION_CANCELED, otherwise the window's Result is passed back.
                 messageWindow.ShowDialog();

                 if (messageWindow.IsCancelled == true)
                 {
                     return PQZStatus.OPERAION_CANCELED;
                 }

                 return messageWindow.Result;
             }
            catch (Exception ex)
            {
                // A failure to build or show the window becomes FailedUnknown after logging.
                UILoggerUtils.LogException(ex);
                return PQZStatus.FailedUnknown;
            }
        }

        /// <summary>
        /// Delete task result handler
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cancelToken"></param>
        /// <param name="updateCallback"></param>
        private Tuple<PQZStatus, string> DeleteTasksResult(Object data, CancellationToken cancelToken, Action<String, Double> updateCallback)
        {
            // The tasks sequence is enumerated here, inside the worker, so a lazily built sequence
            // is evaluated at delete time, not when the command was invoked.
            object[] items = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)items[0];

            IEnumerable<ScheduleTaskViewModel> tasks = (IEnumerable<ScheduleTaskViewModel>)items[1];

            Action<ScheduleTaskViewModel> method = items[2] as Action<ScheduleTaskViewModel>;

            Tuple<PQZStatus, string> result = null;

            try
            {
                // Results are deleted one at a time; as in the single-result handler, only a delete
                // the server accepts calls method and removes the task from the view. A refused
                // delete keeps its task, and the batch reports the last refused status.
                PQZStatus status = PQZStatus.OK;
                foreach (ScheduleTaskViewModel task in tasks)
                {
                    // Each task must carry its result id in TaskResult; Value is the id sent for
                    // deletion.
                    PQZStatus deleteStatus = _taskService.DeleteTaskResult(serverKey, task.TaskResult.Value);
                    if (deleteStatus != PQZStatus.OK)
                    {
                        status = deleteStatus;
                        continue;
                    }
                    // method is called without a null check, so callers must supply it; a null
                    // would throw into the catch below at the first accepted delete.
                    method(task);
                }

                // For example, three tasks where the second is refused with status S give (S,
                // failure text), and the first and third have already been removed through method.
                if (status == PQZStatus.OK)
                {
                    result = new Tuple<PQZStatus, string>(PQZStatus.OK, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationSucceded", "Operation succeeded"));
                }
                else
                {
                    result = new Tuple<PQZStatus, string>(status, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationFailed", "Operation failed"));
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop. Deletes already accepted, and their method calls,
                // are not undone, and the batch reports Failed.
                UILoggerUtils.LogException(ex);
                result = new Tuple<PQZStatus, string>(PQZStatus.Failed, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationFailed", "Operation failed"));
            }

            return result;
        }

        /// <summary>
        /// Add task command handler
        /// </summary>
        /// <param name="serverKey">Task server</param>
        /// <param name="configuration">Starting configuration</param>
        private void AddTask(ServerCompositeKey serverKey, string configuration)
        {
            // Declared outside the try so the catch can close a wizard that was created before the
            // failure.
            WizardDialog wizard = null;
            try
            {
                // The controller is a shared instance, so removing the handler before adding it
                // keeps repeated wizard openings from stacking subscriptions of the same handler.
                _eventAggregator.GetEvent<OpenMessageLoadingTaskUIDialogWindowEvent>().Unsubscribe(NewShowLoadingTaskUIMessageDialogHandler);
                _eventAggregator.GetEvent<OpenMessageLoadingTaskUIDialogWindowEvent>().Subscribe(NewShowLoadingTaskUIMessageDialogHandler);

                // The wrapper binds the data and communication services to this server key. Its
                // BinaryRequest and XMLRequest methods become the wizard's request delegates.
                TaskDelegateWrapper taskDelegateWrapper = new TaskDelegateWrapper(_dataService, _communicationService, serverKey);
                wizard  = new WizardDialog(serverKey, _eventAggregator, taskDelegateWrapper.BinaryRequest, taskDelegateWrapper.XMLRequest);

                Server serverToAddTask = _dataService.GetServer(serverKey);

                // The target counts as local only when GetServer's result equals GetLocalServer's
                // under the == operator.
                bool isLocal = (_dataService.GetLocalServer() == serverToAddTask);

                // The starting configuration is replaced by the enriched XML before the view model
                // sees it. A parse failure inside throws to the catch below, which closes the
                // wizard and logs.
                configuration = AddTimeSettingsConfigurations(configuration,isLocal);

                AddTaskWizardViewModel viewModel = new AddTaskWizardViewModel(serverKey, _taskService, _eventAggregator, configuration);

                wizard.ViewModel = viewModel;

                // ShowDialog blocks this thread until the wizard closes. The loading window
                // subscribed above runs on its own thread with its own dispatcher, so it is not
                // held up by this wait.
                wizard.ShowDialog();
            }
            catch (Exception ex)
            {
                // Closing is attempted in its own try, so a failure there is logged without hiding
                // the original exception, which is logged after it.
                try
                {
                    if (wizard != null)
                    {
                        wizard.Close();
                    }
                }
                catch (Exception exClose)
                {
                    _logger.Log("ScheduleDialogController.AddTask. " + exClose.Message, Category.Exception, Priority.Medium);
                }
                
                _logger.Log("ScheduleDialogController.AddTask. " + ex.Message, Category.Exception, Priority.Medium);
            }
        }

        /// <summary>
        /// Add time settings in wizard task
        /// </summary>
        /// <param name="configurationXML">Starting configuration</param>
        /// <param name="isLocal">is server local</param>
        /// <returns>configuration plus time settings</returns>
        private string AddTimeSettingsConfigurations(string configurationXML, bool isLocal)
        {
            // With a null or empty configuration the work starts from an empty container.
            // Otherwise the parameters are read from the given XML, and the client settings below
            // are added to them.
            ConfigurationParameterAndValueContainer container = null;
            
            if (!string.IsNullOrEmpty(configurationXML))
            {
                container = PQZxml.PQZxmlReader.ReadConfigurationAndValueContainer(configurationXML);
            }
            else
            {
                container = new ConfigurationParameterAndValueContainer();
            }

            //add container with IsLocal
            container.AddParamWithValue(StandardConfigurationEnum.AddTaskIsLocal, isLocal);

            //Add Phase colors
            string phaseColorsXML = ParameterColorManager.Instance.GetPhaseColorsAsXmlString();

            //Add Phase colors
            container.AddParamWithValue(StandardConfigurationEnum.VoltageCurrentPhaseColorPalette, phaseColorsXML);

            //Add Synchronize Server collect time setting
            container.AddParamWithValue(StandardConfigurationEnum.SynchronizeServerCollectTime, FENROBEXClientWorkspace.Instance.SynchronizePQModule);

            //Add Week starts at
            container.AddParamWithValue(StandardConfigurationEnum.WeekStartsAt, (Byte)LocalizationSettings.Instance.WeekStartsAt);

            //Add PowerFactorDisplayMode settings
            container.AddParamWithValue(StandardConfigurationEnum.STD_POWER_FACTOR_DISPLAY_MODE, (Int32)FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode);

            #region "Set Date Time settings by clien"

            // The client's date-time mode is sent as a byte code: AutoCulture 0, CustomCulture 1,
            // Manual 2. A mode not listed adds no date-time parameters.
            DateTimeFormatMode formatMode = FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat.DateTimeFormatMode;

            switch (formatMode)
            {
                case DateTimeFormatMode.AutoCulture:
                    container.AddParamWithValue(StandardConfigurationEnum.Business_DateTimeFormatMode, (Byte)0);
                    break;
                // The format object is cast with as to the custom-culture type. This branch
                // expects that type, since a null from the cast throws when CurrentCulture is
                // read.
                case DateTimeFormatMode.CustomCulture:
                    {
                        //set base configuration
                        container.AddParamWithValue(StandardConfigurationEnum.Business_DateTimeFormatMode, (Byte)1);

                        //read and set culture
                        string currentCultureName = (FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat as Client.Infrastructers.Data.Workspace.CustomCultureDateTimeFormat).CurrentCulture;
                        // The culture name is sent as text, alongside mode 1.
                        container.AddParamWithValue(StandardConfigurationEnum.Business_CurrentCulture, currentCultureName);
                        break;
                    }
                // As in the custom case, the format object must be a ManualDateTimeFormat, or
                // reading DateOrder throws.
                case DateTimeFormatMode.Manual:
                    {
                        //set base configuration
                        container.AddParamWithValue(StandardConfigurationEnum.Business_DateTimeFormatMode, (Byte)2);

                        //get format override
                        Client.Infrastructers.Data.Workspace.ManualDateTimeFormat manual = FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat as Client.Infrastructers.Data.Workspace.ManualDateTimeFormat;

                        //get date and time seperators
                        string dateSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator;
                        // Both separators come from the current thread's culture, not from the
                        // manual format object, which supplies only the date order and the time
                        // format.
                        string timeSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator;

                        //set manual date order
                        container.AddParamWithValue(StandardConfigurationEnum.Business_CurrentDateTimeFormatOverrideDateOrder, (Byte)manual.DateOrder);

                        //set manual time format
                        container.AddParamWithValue(StandardConfigurationEnum.Business_CurrentDateTimeFormatOverrideTimeFormat, (Byte)manual.TimeFormat);

                        //set manual date separator
                        container.AddParamWithValue(StandardConfigurationEnum.Business_CurrentDateTimeFormatOverrideDateSeparator, dateSeparator);

                        //set manual time separator
                        container.AddParamWithValue(StandardConfigurationEnum.Business_CurrentDateTimeFormatOverrideTimeSeparator, timeSeparator);

                        break;
                    }
            }

            #endregion "Set Date Time settings by clien"

            #region "UTC offset settings"

            if (container != null)
            {
                // The UTC offset is sent as type 2 with a Single hour count when set manually, or
                // as type 1 with a zone id when set by time zone. For example, a manual +5:30
                // gives TotalHours 5.5, and -3:00 gives -3. If the setting is neither type, no UTC
                // parameters are added.
                ManualUtcOffsetSettings manualSettings = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset as ManualUtcOffsetSettings;
                if (manualSettings != null)
                {
                    container.AddParamWithValue(StandardConfigurationEnum.Business_UtcOffsetType, (Byte)2);
                    container.AddParamWithValue(StandardConfigurationEnum.Business_UtcOffsetManual, (Single)manualSettings.GetUtcOffset().TotalHours);
                }
                TimeZoneUtcOffsetSettings timeZoneSettings = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset as TimeZoneUtcOffsetSettings;
                if (timeZoneSettings != null)
                {
                    container.AddParamWithValue(StandardConfigurationEnum.Business_UtcOffsetType, (Byte)1);
                    container.AddParamWithValue(StandardConfigurationEnum.Business_TimeZoneID, (String)timeZoneSettings.GetTimeZoneID());
                }
            }

            #endregion "UTC Offset settings"

            #region "Number format settings"

            // Language, decimal places and culture follow; the decimal-place counts are sent as
            // UInt32.
            if (container != null)
            {
                //Add Language format settings
                container.AddParamWithValue(StandardConfigurationEnum.LanguageSetting, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.CurrentLanguage.Language);

                //Add Numbers decimal places settings
                container.AddParamWithValue(StandardConfigurationEnum.NumbersDecimalPlaces, (UInt32)FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);

                //Add Percentage decimal paces
                container.AddParamWithValue(StandardConfigurationEnum.PrecentageDecimalPlaces, (UInt32)FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);

                //Add culture setting
                try
                {
                    // A failure to get the culture is swallowed, so the configuration is still
                    // produced, just without the culture parameter.
                    container.AddParamWithValue(StandardConfigurationEnum.LanguageSettingCulture, FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.GetCulture().Name);
                }
                catch (Exception)
                {
                    
                }
            }

            #endregion "Number format settings"

            if (container != null)
            {
                // The container is written back to XML, which replaces the input string, so even
                // an empty input comes back as a full configuration.
                configurationXML = PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(container);
            }
            
            return configurationXML;
        }

        /// <summary>
        /// Each event raised starts a separate thread with its own loading window. The thread is
        /// STA because WPF windows need that apartment, and it is a background thread so it does
        /// not keep the process alive at exit.
        /// </summary>
        private void NewShowLoadingTaskUIMessageDialogHandler(OpenMessageLoadingTaskUIDialogWindowEventArgs eventArgs)
        {
            Thread t = new Thread(new ThreadStart(ShowLoadingTaskUIMessageDialog));
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }

        private void ShowLoadingTaskUIMessageDialog()
        {
            DialogMessageLoadingTaskUIView wnd = new DialogMessageLoadingTaskUIView(_eventAggregator);
            wnd.Show();
            // Dispatcher.Run starts this thread's message loop, which draws the window and handles
            // its input because the window belongs to this thread. The call blocks until that
            // dispatcher is shut down, which then ends the thread.
            System.Windows.Threading.Dispatcher.Run();
        }

        /// <summary>
        /// Use for run tasks handler
        /// </summary>
        /// <param name="serverKey">selected server</param>
        /// <param name="list">selected tasks to run</param>
        public void RunTasksCommand(ServerCompositeKey serverKey, List<TaskListData> list)
        {
            // Only non-null tasks with an Immediate trigger are collected, and if none qualify no
            // dialog opens. Any exception from collecting or showing the dialog is caught at the
            // end and not rethrown.
            try
            {
                //Create list of keys
                List<Guid> taskIDs = new List<Guid>();

                //Create list of tulpes
                List<Tuple<string, string>> items = new List<Tuple<string, string>>();

                //Go throw all keys
                foreach (TaskListData taskLog in list)
                {
                    if ((taskLog != null) && (taskLog.TriggerType == TaskTriggerType.Immediate))
                    {
                        taskIDs.Add(taskLog.TaskID);

                        //Set item
                        items.Add(new Tuple<string, string>(taskLog.TaskName, taskLog.TaskID.ToString()));
                    }
                }

                if (taskIDs.Count > 0)
                {
                    //Declare and set approvalMessage
                    string approvalMessage = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunTaskMessageApproval", "Are you sure you want to run next tasks?");

                    //Declare and set caption
                    string visirbClaimVerb = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunTaskMessage", "Run tasks");

                    //Declare and set done verb
                    string doneVerb = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunningTaskMessage", "Running tasks....");

                    //Declare and set object name
                    string objectName = TranslationManager.Instance.TranslateOrSetDefault("Schedule_RunTaskCaption", "Task");

                    ProcessItemsDialog itemsDialog = new ProcessItemsDialog();

                    // RunTasks reads this array by position: server key at index 0, Guid list at
                    // index 1.
                    object[] userState = new object[2] { serverKey, taskIDs };

                    ProcessItemsViewModel viewModel = new ProcessItemsViewModel(visirbClaimVerb, approvalMessage, doneVerb, objectName, items, RunTasks, userState, false, false);

                    itemsDialog.DataContext = viewModel;

                    // This call blocks until the dialog is closed; RunTasks is invoked only
                    // through the dialog's view model.
                    itemsDialog.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Use for run task
        /// </summary>
        /// <param name="data"></param>
        /// <param name="itemUpdatedCallback"></param>
        /// <param name="finalCallback"></param>
        /// <param name="cancelToken"></param>
        private void RunTasks(Object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, CancellationToken cancelToken)
        {
            // Nothing here is inside a try, unlike DeleteTask, so a malformed state or an
            // exception thrown while making the run request reaches the caller, and finalCallback
            // is not called.
            object[] items = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)items[0];

            List<Guid> taskIDs = (List<Guid>)items[1];
            
            _taskService.RunTasks(serverKey, taskIDs, (status, results) =>
            {
                try
                {
                    // As with deletes, an OK reply carries per-task statuses keyed by Guid
                    // strings, and any other status passes null results.
                    if (status == PQZStatus.OK)
                    {
                        List<Tuple<string, PQZStatus>> resulsToTuple = new List<Tuple<string, PQZStatus>>();

                        foreach (Tuple<Guid, PQZStatus> result in results)
                        {
                            resulsToTuple.Add(new Tuple<string, PQZStatus>(result.Item1.ToString(), result.Item2));
                        }
                        finalCallback(status, resulsToTuple);
                    }
                    else
                    {
                        finalCallback(status, null);
                    }

                }
                catch (Exception ex)
                {
                    // An exception in the reply handling, including one from finalCallback, is
                    // only logged.
                    UILoggerUtils.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Open task instance dialog
        /// </summary>
        /// <param name="taskInstance">Task istance</param>
        public void OpenTaskInstance(ScheduleTaskViewModel taskInstance)
        {
            try
            {
                // The task is wrapped in a view model and shown modally. Any exception from
                // building or showing the view is logged, and nothing is reported back to the
                // caller.
                TaskInstanceViewModel viewModel = new TaskInstanceViewModel(taskInstance);

                InstanceView view = new InstanceView() { DataContext = viewModel };

                view.ShowDialog();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion
    }
}
