/*
 * Drives a wizard that creates or edits a Comtrade export task. It builds pages for the chosen
 * trigger type and records type, moves through them as a state machine, and then serialises the
 * collected settings to create or update the task. _wizardStateComtrade holds the current step and
 * _wizardStateFlowComtrade holds the history that Back pops. MoveToNextPage switches on the step:
 * it saves the page being left, builds or shows the following pages and pushes the next step,
 * while RunWorkerCompleted handlers finish the steps that wait on server work. Closing raises
 * WizardStateChangedEvent with Finished and the task ID only after a successful save, and with
 * Cancel otherwise.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Tasks.ExportComtradeTaskUI.Enums;
using FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels.Pages;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels
{
    /// <summary>
    /// Export Data Wizard ViewModel
    /// </summary>
    public class ExportComtradeWizardViewModel : CommonUI.ExportWizard.ExportDataWizard.ViewModels.ExportDataWizardViewModel
    {
        #region Constants
        /// <summary>
        /// Fixed positions in Pages: the task-name page built by BuildInitialConfigurationPage sits
        /// at 0 and the trigger-type page at 1. CreateTriggerConfigurations clears from the trigger
        /// index and, when the trigger is unchanged, jumps to the page at index 2.
        /// </summary>
        private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
        private const int INDEX_OF_TASK_TRIGGER_PAGE = 1;

        /// <summary>
        /// Task code and type that SetAddonCodeAndTaskCode copies into the fields passed to
        /// WriteCommonConfigurations and WriteTaskConfigurations.
        /// </summary>
        private const string TASK_CODE = "ExportComtrade";
        private const string TASK_TYPE = "Comtrade";

        /// <summary>
        /// The message assembly name is joined to the assembly folder in
        /// LocalDefaultLanguageAssemblyPath; the resource path is returned unchanged by
        /// LocalDefaultLanguageResourcePath.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportComtradeMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportComtradeMessages.Messages.ExportComtrade.xml";


        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";


        private const string DEFAULT_LANGUAGE = "en-US";
        #endregion

        #region Members
        /// <summary>
        /// Current step of the wizard; MoveToNextPage switches on it and IsOnLastPage checks it.
        /// </summary>
        ExportComtradeWizardState _wizardStateComtrade;
        /// <summary>
        /// History of steps, newest on top. Forward moves push the new step, MoveToPrevoiusPage
        /// pops one and peeks the step below, and MoveToTheFirstPage clears it back to a single
        /// SelectTaskName entry.
        /// </summary>
        Stack<ExportComtradeWizardState> _wizardStateFlowComtrade;
        /// <summary>
        /// Set to true once worker_RunWorkerCompletedInitialAvailableParametersFromServer has run
        /// to its end.
        /// </summary>
        bool _isParametersInitilized = false;
        #endregion

        #region Interface Implementation
        /// <summary>
        /// Raised only from OnWizardClose, after CloseWizard, to report a finished or cancelled
        /// outcome.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
        #endregion
        #region C'Tor

        /// <summary>
        /// Starts as en-US and is replaced by the language read from the initial configuration when
        /// that value is non-empty.
        /// </summary>
        string _currentLanguage = DEFAULT_LANGUAGE;
        /// <summary>
        /// Create New Export Data Wizard 
        /// </summary>
        public ExportComtradeWizardViewModel(string initialConf, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // The language is resolved and the language manager set up before any page is built or
            // any message in this constructor is translated.
            string language = GetLanguageSTRFromConf(initialConf);
            if (!string.IsNullOrEmpty(language))
                _currentLanguage = language;

            InitializeLanguageManager(_currentLanguage);

            // Base-class fields start a fresh run: no successful save yet, a Comtrade data source,
            // the two request delegates for later server calls, and an empty new-task ID.
            _wizardEndedSuccessfully = false;
            _wizardDataSource = new ExportComtradeWizardDataSource();
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _newTaskID = Guid.Empty;

            // The step stack must exist before any page builder runs, since the flow builders in
            // this class push onto it.
            _wizardStateFlowComtrade = new Stack<ExportComtradeWizardState>();

            // Sets _taskCode, _taskVersion and _taskType before the initial configuration is
            // parsed and any page is created.
            SetAddonCodeAndTaskCode();

            ConfigurationParameterAndValueContainer initialTaskConfigurations;
            Guid? taskID;
            // The parse status picks the start. An existing task switches to edit mode and loads
            // its settings by task ID. A new task first applies time and localization settings
            // from the parsed container and then builds the first pages, and the plain scenario
            // builds pages without them. A missing container or a failed required retrieval shows
            // a notification instead, and any other status leaves the wizard untouched.
            ParseTaskConfigurationStatus res = ParseInitialConfiguration(initialConf, out initialTaskConfigurations, out taskID);
            switch (res)
            {
                case ParseTaskConfigurationStatus.UpdateExistTask:
                    _isWizardRunningInEditMode = true;
                    InitExistingTaskInitialConfigurationAsync(taskID.Value, initialTaskConfigurations);
                    break;
                case ParseTaskConfigurationStatus.AddNewTask:
                    SetNewTimeAndLocalizationSettings(initialTaskConfigurations);
                    CreateTaskInitialPages(true);
                    break;
                case ParseTaskConfigurationStatus.NotExistScenario:
                    CreateTaskInitialPages(true);
                    break;
                case ParseTaskConfigurationStatus.MissingInitialConfigurationContainer:
                case ParseTaskConfigurationStatus.RequiredConfigurationRetrivalFailure:
                    // No page is created in this case; only the translated notification is shown.
                    VisualState = WizardVisualState.Notification;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Protected Abstract Properties Override
        /// <summary>
        /// Returns the folder of the assembly that holds ExportComtradeWizardDataSource by turning
        /// its CodeBase URI into a local path; the path properties below all build on it.
        /// </summary>
        string GetAssemblyFolder()
        {
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportComtradeWizardDataSource)).CodeBase).LocalPath);
        }

        protected override string TaskUIPath
        {
            get
            {
                return GetAssemblyFolder();
            }
        }
        /// <summary>
        /// For an assembly folder &lt;folder&gt; this yields
        /// &lt;folder&gt;\FENROBEX.Tasks.ExportComtradeMessages.dll, joined with the platform
        /// separator.
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                return Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }
        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        /// <summary>
        /// The Messages subfolder beside the assembly, for example &lt;folder&gt;\Messages.
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                return Path.Combine(GetAssemblyFolder(), "Messages");
            }
        }
        public override bool IsOnLastPage
        {
            get
            {
                // These steps report false even when the current page is the last one in Pages. On
                // RecordsTypeSelection the following pages are added only after the choice is
                // read, on NotificationsConfigurations Next still has to create the task, and on
                // NewTaskCreated Next closes the wizard.
                switch (_wizardStateComtrade)
                {
                    case ExportComtradeWizardState.NotificationsConfigurations:
                    case ExportComtradeWizardState.NewTaskCreated:
                    case ExportComtradeWizardState.RecordsTypeSelection:
                        return false;
                }
                // On every other step the last page is the final index; with 6 pages that is index
                // 5.
                return CurrentPageIndex == Pages.Count - 1;
            }
        }
        #endregion


        #region Protected Abstract Methods Override

        protected override void OnWizardClose()
        {
            CloseWizard();
            if (WizardStateChangedEvent != null)
            {
                TaskTriggerType taskTriggerType;
                // Manual and OnTaskAdded are both reported as Instance. Schedule, Instance and
                // Event go through ConvertDataSourceTriggerTypeToAddOnTrigger, which throws
                // NotSupportedException for any other value, so an unmapped trigger type makes the
                // close throw before the event is raised.
                if (_wizardDataSource.TriggerType != TriggerType.Manual && _wizardDataSource.TriggerType != TriggerType.OnTaskAdded)
                    taskTriggerType = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                else
                    taskTriggerType = TaskTriggerType.Instance;

                // Only a wizard that reached NewTaskCreated reports Finished with the data
                // source's TaskID. Every other close, including one after a failed save, reports
                // Cancel with Guid.Empty.
                if (_wizardStateComtrade == ExportComtradeWizardState.NewTaskCreated)
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, taskTriggerType, WizardState.Finished, null));
                }
                else
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, taskTriggerType, WizardState.Cancel, null));
            }
        }
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {

            // The page receives the edit-mode flag and the inverse of the success flag. On failure
            // the wizard also switches to a notification with a fixed, untranslated text.
            TaskInitialDataConfigurationViewModel taskinitialDataCongigurationVM = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !confInitSuccessfully, _binaryRequest, _xmlRequest, false, false);
            if (!confInitSuccessfully)
            {
                this.VisualState = WizardVisualState.Notification;
                this._notificationMessage = "Loading Task Error";
            }
            // This page is expected to be the first entry of Pages, as MoveToTheFirstPage and
            // INDEX_OF_TASK_TAKSNAME_PAGE assume index 0. SelectTaskName becomes the bottom entry
            // of the step stack.
            Pages.Add(taskinitialDataCongigurationVM);
            taskinitialDataCongigurationVM.PageLocation = WizardPageLocation.Start;
            taskinitialDataCongigurationVM.PageType = PageStepType.FirstStep;
            CurrentPage = taskinitialDataCongigurationVM;
            _wizardStateComtrade = ExportComtradeWizardState.SelectTaskName;
            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.SelectTaskName);
        }

        /// <summary>
        /// Saves only when the current page is the task-name page; on any other page it does
        /// nothing.
        /// </summary>
        protected override void SaveDataOfFirstPage()
        {
            var currentPage = CurrentPage as TaskInitialDataConfigurationViewModel;
            if (currentPage != null)
            {
                currentPage.SaveData();
            }
        }

        /// <summary>
        /// Maps the wizard trigger type to the add-on trigger type: Event becomes EventBase, Manual
        /// becomes Instance, and Schedule and Instance keep their names.
        /// </summary>
        private FENROBEX.AddOn.TaskUI.AddOnView.Enums.TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(CommonUI.ExportWizard.Enums.TriggerType triggerType)
        {
            switch (triggerType)
            {
                case CommonUI.ExportWizard.Enums.TriggerType.Schedule:
                    return TaskTriggerType.Schedule;
                case CommonUI.ExportWizard.Enums.TriggerType.Instance:
                    return TaskTriggerType.Instance;
                case CommonUI.ExportWizard.Enums.TriggerType.Event:
                    return TaskTriggerType.EventBase;
                case CommonUI.ExportWizard.Enums.TriggerType.Manual:
                    return TaskTriggerType.Instance;
                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        /// <summary>
        /// These three values are passed to WriteCommonConfigurations and WriteTaskConfigurations
        /// when the task is saved in worker_DoWorkTryAddNewTask.
        /// </summary>
        protected override void SetAddonCodeAndTaskCode()
        {
            _taskCode = TASK_CODE;
            _taskVersion = "1.0.0.53"; //$TaskVersion$
            _taskType = TASK_TYPE;
        }

        protected override void MoveToPrevoiusPage()
        {
            if (CanMoveToPrevoiusPage)
            {
                VisualState = WizardVisualState.Normal;
                // Pop drops the current step and Peek reads the one below without removing it.
                // Peek on an empty stack throws InvalidOperationException, so this needs at least
                // two entries, such as SelectTaskName plus one later step.
                _wizardStateFlowComtrade.Pop();
                _wizardStateComtrade = _wizardStateFlowComtrade.Peek();
                // The page moves back one index while the step moves back one entry, so page and
                // step stay matched only when each forward page move pushed exactly one step. The
                // page being left saves its data first, and the page reached receives OnMoveBack.
                if (CurrentPageIndex > 0)
                {
                    WizardPageBase currentPage = CurrentPage as WizardPageBase;
                    if (currentPage != null)
                        currentPage.SaveData();
                    CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
                    CurrentPage = Pages[CurrentPageIndex - 1];
                    CurrentPage.PageLocation = WizardPageLocation.Start;
                    currentPage = CurrentPage as WizardPageBase;
                    if (currentPage != null)
                        currentPage.OnMoveBack();
                }
            }
        }
        /// <summary>
        /// Dispatches on the current step: each case saves the page being left, builds or shows the
        /// next page and pushes the next step. Because the method is async void, callers cannot
        /// await it, and steps that await server work (InitCustomParametersFromServer,
        /// InitializeComponentsTreeAsync, InitialAvailableParameters) finish after the caller has
        /// returned.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            VisualState = WizardVisualState.Normal;
            try
            {
                switch (_wizardStateComtrade)
                {
                    case ExportComtradeWizardState.SelectTaskName:
                        // The task-name page saves before the custom parameters are fetched, and
                        // the page advances only after the fetch completes.
                        SaveDataOfFirstPage();
                        await InitCustomParametersFromServer();
                        MoveToNextPageInPagesArray();
                        _wizardStateComtrade = ExportComtradeWizardState.SelectTriggerType;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.SelectTriggerType);
                        break;
                    case ExportComtradeWizardState.SelectTriggerType:
                        // CreateTriggerConfigurations sets CurrentPage and pushes the next step
                        // itself, so this case does not call MoveToNextPageInPagesArray.
                        CreateTriggerConfigurations();
                        await InitCustomParametersFromServer();
                        break;
                    case ExportComtradeWizardState.SingleEventTriggerConfiguration:
                        // Instance flows show a SingleConfigurationViewModel and event flows an
                        // EventBaseConfigurationViewModel. For the single page, its changed-times
                        // answer is read before SaveData and decides whether parameter pages are
                        // re-initialised later. Any other page type throws.
                        var currentPageInstaneBase = CurrentPage as SingleConfigurationViewModel;
                        var currentPageEventBase = CurrentPage as EventBaseConfigurationViewModel;
                        if (currentPageInstaneBase != null)
                        {
                            _needToInitialParams = currentPageInstaneBase.GetIsTimesChanged();
                            currentPageInstaneBase.SaveData();

                        }
                        else if (currentPageEventBase != null)
                        {
                            currentPageEventBase.SaveData();
                        }
                        else
                        {
                            throw new ArgumentNullException(
                                TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        }
                        // A new task goes through InitializeComponentsTreeAsync. In edit mode the
                        // next page already in Pages is shown directly.
                        if (!_isWizardRunningInEditMode)
                            await InitializeComponentsTreeAsync(null);
                        else
                        {
                            MoveToNextPageInPagesArray();
                        }
                        _wizardStateComtrade = ExportComtradeWizardState.ComponentsSelection;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.ComponentsSelection);

                        break;
                    case ExportComtradeWizardState.ScheduleTriggerConfiguration:
                        ScheduleConfigurationViewModel currentPageScheduleConfigurationViewModel = CurrentPage as ScheduleConfigurationViewModel;
                        if (currentPageScheduleConfigurationViewModel != null)
                            currentPageScheduleConfigurationViewModel.SaveData();
                        else
                        {
                            throw new ArgumentNullException("Pages flow error in wizard");
                        }
                        // FindNextExecutionForDataIntervalPage runs after the schedule is saved
                        // and before the data-interval page is shown.
                        FindNextExecutionForDataIntervalPage();
                        MoveToNextPageInPagesArray();
                        _wizardStateComtrade = ExportComtradeWizardState.DataTimeIntervalConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.DataTimeIntervalConfiguration);

                        break;

                    case ExportComtradeWizardState.DataTimeIntervalConfiguration:
                        DataIntervalConfigurationViewModel currentPageDataIntervalConfigurationViewModel = CurrentPage as DataIntervalConfigurationViewModel;
                        if (currentPageDataIntervalConfigurationViewModel != null)
                            currentPageDataIntervalConfigurationViewModel.SaveData();
                        else
                        {
                            throw new ArgumentNullException("Pages flow error in wizard");
                        }
                        // Same split as the single-trigger case: new tasks go through
                        // InitializeComponentsTreeAsync, and edit mode only advances the page.
                        if (!_isWizardRunningInEditMode)
                            await InitializeComponentsTreeAsync(null);
                        else
                        {
                            MoveToNextPageInPagesArray();
                        }
                        _wizardStateComtrade = ExportComtradeWizardState.ComponentsSelection;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.ComponentsSelection);
                        break;
                    case ExportComtradeWizardState.ComponentsSelection:
                        SelectComponentsPageViewModel currentPageComponents = CurrentPage as SelectComponentsPageViewModel;
                        if (currentPageComponents != null)
                            currentPageComponents.SaveData();
                        else
                        {
                            throw new ArgumentNullException("Pages flow error in wizard");
                        }
                        // Event triggers have no records-type page; the event parameters page
                        // follows the components page. This branch does not move the page itself,
                        // because worker_RunWorkerCompletedInitialAvailableParametersFromServer
                        // ends with MoveToNextPageInPagesArray. When the parameters request
                        // failed, the step stays ComponentsSelection, so the next Next runs this
                        // case again.
                        if (_wizardDataSource.TriggerType == CommonUI.ExportWizard.Enums.TriggerType.Event)
                        {
                            await InitialAvailableParameters(false);
                            if (_availableParametersRequestFailed)
                            {
                                break;
                            }
                            _wizardStateComtrade = ExportComtradeWizardState.WaveformParametersEventBaseConfiguration;
                            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.WaveformParametersEventBaseConfiguration);
                        }

                        else
                        {
                            // Other triggers go to the records-type page that
                            // CreateRecordsSelectionPages placed after the components page.
                            _wizardStateComtrade = ExportComtradeWizardState.RecordsTypeSelection;
                            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.RecordsTypeSelection);
                            MoveToNextPageInPagesArray();
                        }
                        // Set after any component selection so the completion handler calls Init
                        // again on every parameter page.
                        _needToInitialParams = true;
                        break;
                    case ExportComtradeWizardState.RecordsTypeSelection:
                        // The page and step change happen in
                        // worker_RunWorkerCompletedInitialAvailableParametersFromServer, which
                        // reads the records type from this page while it is still current.
                        await InitialAvailableParameters(true);
                        break;
                    case ExportComtradeWizardState.WaveformParametersEventBaseConfiguration:
                        // If the records-type page is still showing under this step, the step is
                        // corrected to RecordsTypeSelection and MoveToNextPage runs again for that
                        // case. The inner call is not awaited, so its server request continues
                        // after this call returns.
                        if (CurrentPage is RecordsTypesSelectionViewModelData)
                        {
                            _wizardStateComtrade = ExportComtradeWizardState.RecordsTypeSelection;
                            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.RecordsTypeSelection);
                            MoveToNextPage();
                            break;
                        }
                        SelectEventParametersPageViewModelComtrade currentPageEventParameters = CurrentPage as SelectEventParametersPageViewModelComtrade;
                        if (currentPageEventParameters != null)
                            currentPageEventParameters.SaveData();
                        else
                        {
                            throw new ArgumentNullException("Pages flow error in wizard");
                        }
                        // After the event parameters page comes the notifications page built by
                        // CreateNotificationsPage.
                        MoveToNextPageInPagesArray();
                        _wizardStateComtrade = ExportComtradeWizardState.NotificationsConfigurations;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.NotificationsConfigurations);
                        break;

                    case ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration:
                        SelectPeriodicParametersPageViewModelComtrade currentPagePeriodicParameters = CurrentPage as SelectPeriodicParametersPageViewModelComtrade;
                        if (currentPagePeriodicParameters != null)
                            currentPagePeriodicParameters.SaveData();
                        else
                        {
                            throw new ArgumentNullException("Pages flow error in wizard");
                        }
                        MoveToNextPageInPagesArray();
                        // For EventsAndPeriodic, SetPagesAccordingToRecordsTypeSelection builds
                        // periodic parameters, events records, event parameters and then
                        // notifications, so the page reached here is the events records page. The
                        // type test on that page decides whether the events-records step follows;
                        // otherwise the flow goes straight to notifications.
                        if (_wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventsAndPeriodic && Pages[CurrentPageIndex] is EventBaseConfigurationViewModel)
                        {
                            _wizardStateComtrade = ExportComtradeWizardState.EventRecordsSelection;
                            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.EventRecordsSelection);
                            break;
                        }
                        _wizardStateComtrade = ExportComtradeWizardState.NotificationsConfigurations;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.NotificationsConfigurations);
                        break;

                    case ExportComtradeWizardState.EventRecordsSelection:
                        EventsRecordsEventsViewModel currentPageEventsRecords = CurrentPage as EventsRecordsEventsViewModel;
                        if (currentPageEventsRecords != null)
                            currentPageEventsRecords.SaveData();
                        else
                        {
                            throw new ArgumentNullException("Pages flow error in wizard");
                        }
                        // The events records page is followed by the event parameters page that
                        // CreateParametersPage(Events) added.
                        MoveToNextPageInPagesArray();
                        _wizardStateComtrade = ExportComtradeWizardState.WaveformParametersEventBaseConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.WaveformParametersEventBaseConfiguration);
                        break;

                    case ExportComtradeWizardState.NotificationsConfigurations:
                        // Notification settings are saved if that page is shown.
                        // CreateNewTaskAsync is not awaited, and the step changes only in
                        // worker_RunWorkerCompletedTryAddNewTask.
                        NotificationsWindowViewModel currentPageNotification = CurrentPage as NotificationsWindowViewModel;
                        if (currentPageNotification != null)
                            currentPageNotification.SaveData();
                        CreateNewTaskAsync();
                        break;
                    case ExportComtradeWizardState.NewTaskCreated:
                        // Next on the success summary closes the wizard and reports Finished.
                        OnWizardClose();
                        break;
                    // Summery and any unlisted step do nothing.
                    case ExportComtradeWizardState.Summery:
                    default:
                        break;
                }
            }
            catch
            {
                // The bare rethrow keeps the stack trace; in an async void method the exception is
                // raised on the captured synchronization context instead of reaching the caller.
                throw;
            }
        }

        protected override void worker_RunWorkerCompletedInitialAvailableParametersFromServer(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_wizardDataSource.TriggerType != CommonUI.ExportWizard.Enums.TriggerType.Event)
            {
                // Must run while the records-type page is still current, because
                // CreatePagesAccordingToRecordsTypeFlow casts CurrentPage to that page; the page
                // advance comes only at the end of this method.
                CreatePagesAccordingToRecordsTypeFlow();

                // Events leads to the events-records step and any other records type to the
                // periodic parameters step. The guards skip the push when that step is already
                // current, so this move adds one stack entry. Example: choosing PeriodicOnly for a
                // new task pushes WaveformParametersPeriodicBaseConfiguration in
                // CreatePagesAccordingToRecordsTypeFlow, and the guard here finds it current and
                // pushes nothing more.
                if (_wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.Events)
                {

                    if (_wizardStateComtrade != ExportComtradeWizardState.EventRecordsSelection)
                    {
                        _wizardStateComtrade = ExportComtradeWizardState.EventRecordsSelection;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.EventRecordsSelection);
                    }
                }
                else
                {
                    if (_wizardStateComtrade != ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration)
                    {
                        _wizardStateComtrade = ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration);
                    }
                }
            }
            // When a component or times change asked for it, Init runs again with the edit-mode
            // flag on each event and periodic parameter page in Pages; other page types are
            // skipped.
            if (_needToInitialParams == true)
            {
                foreach (IWizardPage page in Pages)
                {
                    var pageAsSelectEventParametersPageViewModel = page as SelectEventParametersPageViewModelComtrade;
                    if (pageAsSelectEventParametersPageViewModel != null)
                    {
                        pageAsSelectEventParametersPageViewModel.Init(_isWizardRunningInEditMode);
                    }
                    var pageAsSelectPeriodicParametersPageViewModel = page as SelectPeriodicParametersPageViewModelComtrade;
                    if (pageAsSelectPeriodicParametersPageViewModel != null)
                    {
                        pageAsSelectPeriodicParametersPageViewModel.Init(_isWizardRunningInEditMode);
                    }
                }
            }
            // Advances one page, clears the re-init request, marks the parameters as initialised,
            // and returns the view from its busy or notification state to normal with an empty
            // message.
            MoveToNextPageInPagesArray();
            _needToInitialParams = false;
            _isParametersInitilized = true;

            VisualState = WizardVisualState.Normal;
            NotificationMessage = "";
        }

        /// <summary>
        /// Runs as the worker's DoWork handler, off the UI thread. The outcome goes back through
        /// _wizardEndedSuccessfully rather than e.Result, and any exception while building or
        /// sending the configuration counts as failure.
        /// </summary>
        protected override void worker_DoWorkTryAddNewTask(object sender, DoWorkEventArgs e)
        {
            try
            {
                ConfigurationParameterAndValueContainer commonTaskConfigurations = new ConfigurationParameterAndValueContainer();
                ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer = new ConfigurationParameterAndValueContainer();


                WriteCommonConfigurations(commonTaskConfigurations, addOnTaskConfigurationContainer, _taskType, _taskVersion, false);


                // WriteTaskConfigurations receives the task code and version for the common
                // container, and WriteRunningTimeConfigurations fills the add-on container from
                // the data source.
                WriteTaskConfigurations(commonTaskConfigurations, _taskCode, _taskVersion);
                WriteRunningTimeConfigurations(addOnTaskConfigurationContainer);
                // WriteRunningTimeConfigurations must run before this line. The add-on container
                // is serialised to XML and stored as a single value inside the common container
                // under STD_TASK_CONFIGURATIONS.
                string addOnTaskConfigurationXML = PQZxmlWriter.WriteParameterAndValueContainer(addOnTaskConfigurationContainer, false, false, null);
                commonTaskConfigurations.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, addOnTaskConfigurationXML);
                bool confSuccess = false; ;
                // Edit mode updates the task loaded at start and a new wizard creates one; the
                // bool result of either call becomes the outcome.
                if (!_isWizardRunningInEditMode)
                {
                    confSuccess = CreateANewTask(commonTaskConfigurations);
                }
                else
                {
                    confSuccess = UpdateExistingTask(commonTaskConfigurations);
                }

                _wizardEndedSuccessfully = confSuccess;
            }
            catch
            {
                _wizardEndedSuccessfully = false;
            }
        }
        protected override void worker_RunWorkerCompletedTryAddNewTask(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching both handlers lets the shared _worker be wired again for a later attempt
            // without these handlers running twice.
            _worker.DoWork -= this.worker_DoWorkTryAddNewTask;
            _worker.RunWorkerCompleted -= this.worker_RunWorkerCompletedTryAddNewTask;
            // Success shows the summary with an added or updated message and moves to
            // NewTaskCreated. Failure shows a notification and leaves the step at
            // NotificationsConfigurations.
            if (_wizardEndedSuccessfully)
            {
                this.VisualState = WizardVisualState.Summery;
                if (_isWizardRunningInEditMode)
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskUpdatedSuccessfully", "Task Updated Successfully");
                else
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskAddedSuccessfully", "Task Added Successfully");
                _wizardStateComtrade = ExportComtradeWizardState.NewTaskCreated;
                _wizardStateFlowComtrade.Push(ExportComtradeWizardState.NewTaskCreated);
            }
            else
            {
                this.VisualState = WizardVisualState.Notification;
                // Each failure text serves as both the translation key and the default text.
                if (_isWizardRunningInEditMode)
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Failed to Edit task", "Failed to Edit task");
                else
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Failed to Add task", "Failed to Add task");
            }
            // Only a successful save reaches NewTaskCreated, so the next press of Next goes to
            // OnWizardClose; after a failure Next sends the task again.
            if (_wizardEndedSuccessfully)
            {
                _wizardStateComtrade = ExportComtradeWizardState.NewTaskCreated;
                _wizardStateFlowComtrade.Push(ExportComtradeWizardState.NewTaskCreated);
            }


            // The Next caption and command state are refreshed because the step that IsOnLastPage
            // reads may have just changed.
            RaisePropertyChanged("NextButtonCaption");
            MoveNextCommand.Refresh();
        }

        /// <summary>
        /// Fills the add-on container in a fixed order: records type, wait-for-data hours, output
        /// folder, trigger-specific parameters, and finally the component mapping.
        /// </summary>
        protected override void WriteRunningTimeConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            AddExportDataOutputFileRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, _wizardDataSource.WaitForDataInHours);

            AddTaskOutputFolderConfigurations(addOnTaskConfigurationContainer);

            // Event triggers write only the event-based sample rate and parameter list. Other
            // triggers write by records type: EventsAndPeriodic writes the periodic keys and then
            // the events keys, PeriodicOnly writes only periodic keys, and Events writes only
            // events keys. Unknown or any other value writes neither.
            if (GetDataSourceAsComtrade().TriggerType == CommonUI.ExportWizard.Enums.TriggerType.Event)
            {
                AddEventBaseParametersToConfigurations(addOnTaskConfigurationContainer);
            }

            else
            {
                switch (_wizardDataSource.ExportDataOutputRecordsType)
                {
                    case ExportDataRecordsType.EventsAndPeriodic:
                        SetAddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        AddEventsRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        break;
                    case ExportDataRecordsType.PeriodicOnly:
                        SetAddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        break;
                    case ExportDataRecordsType.Events:
                        AddEventsRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
                        break;
                    default:
                        break;
                }
            }
            // The component mapping is written as XML for every trigger and records type.
            string selectedComponentsMappingAsXml = TaskXMLUtility.WriteComponentsElectricalMap(_wizardDataSource.SelectedComponentsElecricalMapping, false);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.SelectedComponentsMapping, selectedComponentsMappingAsXml);
        }

        protected override void AddEventBaseParametersToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // Writes the event-based sample rate and the event parameter list as XML;
            // ReadEventBaseWaveformParametersConfigurations reads the same two keys back.
            int sampleRateHz = GetDataSourceAsComtrade().EventBasedSampleRate;
            string paramListForEventsResulution = TaskXMLUtility.WriteTaskParameters(GetDataSourceAsComtrade().EventBasedSelectedParameters, true);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE, sampleRateHz);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.EventsParamsList, paramListForEventsResulution);
        }
        /// <summary>
        /// Forwards to AddPeriodicRecordsTypeToConfigurations, which writes the periodic sample
        /// rate and the periodic parameter list that ReadPeriodBaseWaveformParametersConfigurations
        /// reads back.
        /// </summary>
        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer);
        }
        void AddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            int sampleRateHz = GetDataSourceAsComtrade().PeriodicSampleRate;
            string paramListForPeriodicResulution = TaskXMLUtility.WriteTaskParameters(GetDataSourceAsComtrade().PeriodicSelectedParameters, true);

            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE, sampleRateHz);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS, paramListForPeriodicResulution);

        }
        protected override void AddEventsRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // Writes the event-records container (selected events and margins) as XML under
            // XMLTaskEventToRecordsParameters, then the same event sample rate and parameter keys
            // that AddEventBaseParametersToConfigurations writes, so an Events or
            // EventsAndPeriodic task carries both.
            string paramListForEventsToRecords = PQZxmlWriter.WriteParameterAndValueContainer(GetEventsToRecordsToDataFile(), false, false, null);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.XMLTaskEventToRecordsParameters, paramListForEventsToRecords);
            int sampleRateHz = GetDataSourceAsComtrade().EventBasedSampleRate;
            string paramListForEventsResulution = TaskXMLUtility.WriteTaskParameters(GetDataSourceAsComtrade().EventBasedSelectedParameters, true);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE, sampleRateHz);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.EventsParamsList, paramListForEventsResulution);
        }
        #endregion

        /// <summary>
        /// Reads the records type from the current page, which must be the records-type selection
        /// page or InvalidCastException is thrown. A different choice is stored,
        /// ClearOldWizardPages runs from the current index, the pages are rebuilt, and parameter
        /// pages are marked for re-init. The same choice keeps the pages; for a new task it pushes
        /// only the matching step, and in edit mode it pushes nothing, leaving that to the
        /// completion handler.
        /// </summary>
        protected override void CreatePagesAccordingToRecordsTypeFlow()
        {
            var recordTypeSelectionViewModel = CurrentPage as SelectPageViewModel<ExportDataRecordsType>;
            if (recordTypeSelectionViewModel == null)
            {
                throw new InvalidCastException("ExportDataWizardViewModel.CreatePagesAccordingToRecordsType:RecordType");
            }
            ExportDataRecordsType newRecordsType = recordTypeSelectionViewModel.GetValue().Value;

            if (!newRecordsType.Equals(_wizardDataSource.ExportDataOutputRecordsType))
            {
                // Example: with PeriodicOnly stored, choosing Events builds the events records and
                // event parameters pages plus notifications, and pushes EventRecordsSelection.
                _wizardDataSource.ExportDataOutputRecordsType = recordTypeSelectionViewModel.GetValue().Value;

                //clean pages in wizard
                this.ClearOldWizardPages(CurrentPageIndex);

                //set new pages after selection
                SetPagesAccordingToRecordsTypeSelection();
                _needToInitialParams = true;
            }
            else if (!_isWizardRunningInEditMode)
            {
                // Open resolution page or events page
                switch (_wizardDataSource.ExportDataOutputRecordsType)
                {
                    case ExportDataRecordsType.EventsAndPeriodic:
                    case ExportDataRecordsType.PeriodicOnly:
                        _wizardStateComtrade = ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration);
                        break;
                    case ExportDataRecordsType.Events:
                        _wizardStateComtrade = ExportComtradeWizardState.EventRecordsSelection;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.EventRecordsSelection);
                        break;
                    default:
                        throw new ArgumentException("Unsupported ExportDataRecordsType");
                }
            }
        }
        /// <summary>
        /// Builds pages only for non-event triggers. EventsAndPeriodic gives periodic parameters,
        /// events records and event parameters; PeriodicOnly gives periodic parameters; Events
        /// gives events records and event parameters. Each list ends with notifications, and
        /// Unknown throws ArgumentException.
        /// </summary>
        protected override void SetPagesAccordingToRecordsTypeSelection()
        {
            if (_wizardDataSource.TriggerType != CommonUI.ExportWizard.Enums.TriggerType.Event)
            {

                switch (_wizardDataSource.ExportDataOutputRecordsType)
                {
                    case ExportDataRecordsType.EventsAndPeriodic:
                        SetCreatePeriodicOnlyStatePages();
                        CreateEventsOnlyStatePages();

                        _wizardStateComtrade = ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration);

                        break;
                    case ExportDataRecordsType.PeriodicOnly:
                        SetCreatePeriodicOnlyStatePages();

                        _wizardStateComtrade = ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.WaveformParametersPeriodicBaseConfiguration);

                        break;
                    case ExportDataRecordsType.Events:
                        CreateEventsOnlyStatePages();

                        _wizardStateComtrade = ExportComtradeWizardState.EventRecordsSelection;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.EventRecordsSelection);

                        break;
                    default:
                        throw new ArgumentException("Unsupported ExportDataRecordsType");
                }
                CreateNotificationsPage(true);
            }
        }

        /// <summary>
        /// Appends one parameters page after the current one, with a translated title and Init
        /// called with the edit-mode flag; a ResolutionPageSource other than Events or Periodic
        /// adds nothing.
        /// </summary>
        void CreateParametersPage(ResolutionPageSource resPageSource)
        {
            switch (resPageSource)
            {
                case ResolutionPageSource.Events:
                    SelectEventParametersPageViewModelComtrade eventParametersPage = new SelectEventParametersPageViewModelComtrade(
                        GetDataSourceAsComtrade(),
                        TranslationManager.Instance.TranslateOrSetDefault("Common_Task_EventParameters", "Event Parameters"));

                    eventParametersPage.Init(_isWizardRunningInEditMode);
                    eventParametersPage.PageType = PageStepType.BetweenStartAndEnd;
                    eventParametersPage.PageLocation = WizardPageLocation.AfterCurrent;
                    Pages.Add(eventParametersPage);
                    break;

                case ResolutionPageSource.Periodic:
                    SelectPeriodicParametersPageViewModelComtrade periodicParametersPage = new SelectPeriodicParametersPageViewModelComtrade(
                        GetDataSourceAsComtrade(),
                        TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PeriodicParameters", "Periodic Parameters"));

                    periodicParametersPage.Init(_isWizardRunningInEditMode);
                    periodicParametersPage.PageType = PageStepType.BetweenStartAndEnd;
                    periodicParametersPage.PageLocation = WizardPageLocation.AfterCurrent;
                    Pages.Add(periodicParametersPage);
                    break;
            }
        }
        /// <summary>
        /// Periodic-only tasks need just the periodic parameter list and the periodic sample rate.
        /// </summary>
        protected override bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //read resolution configuration
            if (!ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;
            return true;
        }
        /// <summary>
        /// Each reader returns false at the first missing key, and the following readers are
        /// skipped.
        /// </summary>
        protected override bool ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //read resolution configuration
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations))
                return false;
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;
            return true;
        }
        /// <summary>
        /// Combined tasks need event records, periodic parameters and event parameters; the first
        /// failing read stops the chain.
        /// </summary>
        protected override bool ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //read resolution configuration
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations))
                return false;
            if (!ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;
            return true;
        }
        /// <summary>
        /// Event-trigger tasks store only the event parameters and sample rate, matching
        /// AddEventBaseParametersToConfigurations.
        /// </summary>
        protected override bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            //read resolution configuration
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            return true;
        }

        #region Trigger Pages

        protected override void CreateEventBaseConfigurationFlow()
        {
            // The busy state and request message cover only the synchronous InitData call and are
            // reset as soon as it returns.
            VisualState = WizardVisualState.Busy;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            var currentPage = new EventBaseEventsViewModel(_wizardDataSource, false, false);
            currentPage.InitData(_isWizardRunningInEditMode);
            VisualState = WizardVisualState.Normal;
            NotificationMessage = "";
            if (_isWizardRunningInEditMode)
                currentPage.PageLocation = WizardPageLocation.AfterCurrent;
            else
                currentPage.PageLocation = WizardPageLocation.Start;
            currentPage.PageType = PageStepType.BetweenStartAndEnd;
            Pages.Add(currentPage);
            // The page shown so far is marked as before the current one. The new page then becomes
            // current, and the components, event parameters and notifications pages are appended
            // after it.
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = currentPage;
            CreateEventBaseComponentsWaveConfigurationNotificationsPagesOnEventsTriggerTypeFlow();

            // Records the step in the base class's _wizardState and _wizardStateFlow;
            // _wizardStateComtrade and its stack are left as they were.
            _wizardState = ExportDataWizardState.EventsConfiguration;
            _wizardStateFlow.Push(ExportDataWizardState.EventsConfiguration);
        }
        /// <summary>
        /// Pages appended after the event page, in order: components, event parameters,
        /// notifications.
        /// </summary>
        protected void CreateEventBaseComponentsWaveConfigurationNotificationsPagesOnEventsTriggerTypeFlow()
        {
            CreateComponentsPage();
            ResolutionPageSource resPageSource = ResolutionPageSource.Events;
            CreateWaveformPage(resPageSource);
            this.CreateNotificationsPage(true);
        }
        /// <summary>
        /// Appends an event parameters page with a null title, initialised with the edit-mode flag.
        /// </summary>
        void CreateWaveformPage(ResolutionPageSource resPageSource)
        {
            SelectEventParametersPageViewModelComtrade eventParametersPage = new SelectEventParametersPageViewModelComtrade(
                _wizardDataSource as ExportComtradeWizardDataSource,
                null);

            eventParametersPage.Init(_isWizardRunningInEditMode);
            eventParametersPage.PageType = PageStepType.BetweenStartAndEnd;
            eventParametersPage.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(eventParametersPage);
        }

        #endregion Trigger Pages
        /// <summary>
        /// Rebuilds the pages for an existing task: the trigger page and its SelectTriggerType
        /// step, then the flow for the stored trigger. Manual and other triggers add nothing past
        /// the trigger page.
        /// </summary>
        void CreateWizardPagesOnEditMode()
        {
            this.CreateTriggerTypePage();
            _wizardStateComtrade = ExportComtradeWizardState.SelectTriggerType;
            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.SelectTriggerType);

            switch (_wizardDataSource.TriggerType)
            {

                case CommonUI.ExportWizard.Enums.TriggerType.Event:
                    CreateEventBaseConfiguration();
                    break;
                case CommonUI.ExportWizard.Enums.TriggerType.Instance:
                    CreateInstanceBaseConfigurationFlow();
                    break;
                case CommonUI.ExportWizard.Enums.TriggerType.Schedule:
                    CreateScheduleBaseConfigurationFlow();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the chosen trigger from the current page, which must be the trigger-type selection
        /// page or InvalidCastException is thrown, and either rebuilds the pages after it or reuses
        /// them.
        /// </summary>
        void CreateTriggerConfigurations()
        {
            SelectPageViewModel<CommonUI.ExportWizard.Enums.TriggerType> triggerTypeSelectionViewModel = CurrentPage as SelectPageViewModel<CommonUI.ExportWizard.Enums.TriggerType>;
            if (triggerTypeSelectionViewModel == null)
            {
                throw new InvalidCastException("ExportComtradeWizardViewModel.CreateWizardPageAccordingToTaskTriggerTypeSelection:TaskTriggerType");
            }
            CommonUI.ExportWizard.Enums.TriggerType newTriggerType = triggerTypeSelectionViewModel.GetValue().Value;
            if (!newTriggerType.Equals(_wizardDataSource.TriggerType))
            {
                _wizardDataSource.TriggerType = triggerTypeSelectionViewModel.GetValue().Value;

                //clean pages in wizard
                ClearOldWizardPages(INDEX_OF_TASK_TRIGGER_PAGE);

                // Resetting the records type forces the next records-type choice to count as a
                // change. Example: after switching from Schedule to Instance, an earlier
                // PeriodicOnly becomes Unknown, so choosing PeriodicOnly again makes
                // CreatePagesAccordingToRecordsTypeFlow rebuild the pages.
                _wizardDataSource.ExportDataOutputRecordsType = ExportDataRecordsType.Unknown;
                //set new pages after selection
                switch (_wizardDataSource.TriggerType)
                {

                    case CommonUI.ExportWizard.Enums.TriggerType.Event:
                        // Only for Event triggers, and only when the page is a
                        // TriggerTypeSelectionViewModel, are the run-only-on-triggered-component
                        // and start-event choices copied before the event page is built.
                        var pageAsTriggerTypeSelectionViewModel = triggerTypeSelectionViewModel as TriggerTypeSelectionViewModel;
                        if (pageAsTriggerTypeSelectionViewModel != null)
                        {
                            _wizardDataSource.RunOnlyOnTriggeredComponent = pageAsTriggerTypeSelectionViewModel.RunOnlyOnTriggeredComponent;
                            _wizardDataSource.StartEventSelectedValue = pageAsTriggerTypeSelectionViewModel.StartEventSelectedValue;
                        }
                        CreateEventBaseConfiguration();
                        break;
                    case CommonUI.ExportWizard.Enums.TriggerType.Instance:
                        CreateInstanceBaseConfigurationFlow();
                        break;
                    case CommonUI.ExportWizard.Enums.TriggerType.Schedule:
                        CreateScheduleBaseConfigurationFlow();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // With an unchanged trigger the built pages are kept and the wizard jumps to index
                // 2, the first page of the existing flow, pushing the step that matches it.
                // Instance and Event both use SingleEventTriggerConfiguration because
                // MoveToNextPage handles SingleConfigurationViewModel and
                // EventBaseConfigurationViewModel under that step.
                CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                CurrentPage = Pages[INDEX_OF_TASK_TRIGGER_PAGE + 1];
                CurrentPage.PageLocation = WizardPageLocation.Start;

                switch (_wizardDataSource.TriggerType)
                {
                    case CommonUI.ExportWizard.Enums.TriggerType.Event:
                        var pageAsTriggerTypeSelectionViewModel = triggerTypeSelectionViewModel as TriggerTypeSelectionViewModel;
                        if (pageAsTriggerTypeSelectionViewModel != null)
                        {
                            _wizardDataSource.RunOnlyOnTriggeredComponent = pageAsTriggerTypeSelectionViewModel.RunOnlyOnTriggeredComponent;
                            _wizardDataSource.StartEventSelectedValue = pageAsTriggerTypeSelectionViewModel.StartEventSelectedValue;
                        }
                        _wizardStateComtrade = ExportComtradeWizardState.SingleEventTriggerConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.SingleEventTriggerConfiguration);
                        break;
                    case CommonUI.ExportWizard.Enums.TriggerType.Instance:
                        _wizardStateComtrade = ExportComtradeWizardState.SingleEventTriggerConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.SingleEventTriggerConfiguration);
                        break;
                    case CommonUI.ExportWizard.Enums.TriggerType.Schedule:
                        _wizardStateComtrade = ExportComtradeWizardState.ScheduleTriggerConfiguration;
                        _wizardStateFlowComtrade.Push(ExportComtradeWizardState.ScheduleTriggerConfiguration);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Builds the event-trigger flow: the event page is shown now, and the components, event
        /// parameters and notifications pages follow. It passes the edit-mode flag to the page
        /// constructor and records the step in _wizardStateComtrade.
        /// </summary>
        void CreateEventBaseConfiguration()
        {
            //create labels page
            VisualState = WizardVisualState.Busy;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            var triggerTypeHierarcicalViewModel = new EventBaseEventsViewModel(_wizardDataSource, _isWizardRunningInEditMode, false);
            triggerTypeHierarcicalViewModel.InitData(_isWizardRunningInEditMode);
            VisualState = WizardVisualState.Normal;
            NotificationMessage = "";
            triggerTypeHierarcicalViewModel.PageLocation = WizardPageLocation.Start;
            triggerTypeHierarcicalViewModel.PageType = PageStepType.BetweenStartAndEnd;
            Pages.Add(triggerTypeHierarcicalViewModel);
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = triggerTypeHierarcicalViewModel;
            CreateComponentsParametersNotificationsPages();

            _wizardStateComtrade = ExportComtradeWizardState.SingleEventTriggerConfiguration;
            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.SingleEventTriggerConfiguration);
        }
        /// <summary>
        /// Builds the single-configuration, components and records-type pages in that order; the
        /// pages after records type come only once a records type is chosen. In edit mode the new
        /// page's location starts as AfterCurrent, otherwise as Start.
        /// </summary>
        void CreateInstanceBaseConfigurationFlow()
        {
            Pages[INDEX_OF_TASK_TRIGGER_PAGE].PageLocation = WizardPageLocation.BeforeCurrent;
            var triggerTypeUnHierarcicalViewModel = new SingleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, true, true);
            triggerTypeUnHierarcicalViewModel.PageType = PageStepType.BetweenStartAndEnd;
            if (_isWizardRunningInEditMode)
                triggerTypeUnHierarcicalViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            else
                triggerTypeUnHierarcicalViewModel.PageLocation = WizardPageLocation.Start;
            Pages.Add(triggerTypeUnHierarcicalViewModel);

            CreateComponentsRecordsTypePages();
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = triggerTypeUnHierarcicalViewModel;
            _wizardStateComtrade = ExportComtradeWizardState.SingleEventTriggerConfiguration;
            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.SingleEventTriggerConfiguration);
        }
        /// <summary>
        /// Builds the schedule, data-interval, components and records-type pages; the schedule page
        /// is shown at once and the others follow in that order.
        /// </summary>
        void CreateScheduleBaseConfigurationFlow()
        {
            //install schedule and date pages
            ScheduleConfigurationViewModel scheduleTimePeriodPage = new ScheduleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            scheduleTimePeriodPage.PageLocation = WizardPageLocation.Start;
            scheduleTimePeriodPage.PageType = PageStepType.BetweenStartAndEnd;
            Pages.Add(scheduleTimePeriodPage);

            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = scheduleTimePeriodPage;
            DataIntervalConfigurationViewModel dataIntervalTimePeriodPage = new DataIntervalConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            dataIntervalTimePeriodPage.PageType = PageStepType.BetweenStartAndEnd;
            dataIntervalTimePeriodPage.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(dataIntervalTimePeriodPage);

            CreateComponentsRecordsTypePages();


            _wizardStateComtrade = ExportComtradeWizardState.ScheduleTriggerConfiguration;
            _wizardStateFlowComtrade.Push(ExportComtradeWizardState.ScheduleTriggerConfiguration);
        }

        /// <summary>
        /// Appends the components page and then the records-type page.
        /// </summary>
        void CreateComponentsRecordsTypePages()
        {
            this.CreateComponentsPage();
            this.CreateRecordsSelectionPages();
        }

        /// <summary>
        /// Used by the event-trigger flow: components, then an event parameters page initialised
        /// with false whatever the mode, then notifications.
        /// </summary>
        void CreateComponentsParametersNotificationsPages()
        {
            this.CreateComponentsPage();

            Tasks.ExportComtradeTaskUI.ViewModels.Pages.SelectEventParametersPageViewModelComtrade eventParametersPage =
                new ViewModels.Pages.SelectEventParametersPageViewModelComtrade(GetDataSourceAsComtrade(),
                                                                                TranslationManager.Instance.TranslateOrSetDefault("Common_Task_EventParameters", "Event Parameters"));
            eventParametersPage.Init(false);

            eventParametersPage.PageType = PageStepType.BetweenStartAndEnd;
            eventParametersPage.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(eventParametersPage);

            this.CreateNotificationsPage(true);
        }

        /// <summary>
        /// The records-type page ends the list until its choice is read in
        /// CreatePagesAccordingToRecordsTypeFlow, which is why IsOnLastPage ignores the index on
        /// this step.
        /// </summary>
        void CreateRecordsSelectionPages()
        {
            //create records page

            var recordsTypesPageViewModel = new RecordsTypesSelectionViewModelData(GetDataSourceAsComtrade(), _isWizardRunningInEditMode, true); ;
            recordsTypesPageViewModel.PageType = PageStepType.BetweenStartAndEnd;
            recordsTypesPageViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(recordsTypesPageViewModel);

        }

        /// <summary>
        /// Appends the events records page, with IsItPQDIFExport false and its data initialised for
        /// the current mode, and then the event parameters page.
        /// </summary>
        protected override void CreateEventsOnlyStatePages()
        {
            bool isItPQDIFExport = false;
            EventsRecordsEventsViewModel eventsRecordsEventsViewModel = new EventsRecordsEventsViewModel(GetDataSourceAsComtrade(), _isWizardRunningInEditMode, false);
            eventsRecordsEventsViewModel.IsItPQDIFExport = isItPQDIFExport;
            eventsRecordsEventsViewModel.InitData(_isWizardRunningInEditMode);
            eventsRecordsEventsViewModel.PageType = PageStepType.BetweenStartAndEnd;
            eventsRecordsEventsViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(eventsRecordsEventsViewModel);

            ResolutionPageSource resPageSource = ResolutionPageSource.Events;
            CreateParametersPage(resPageSource);
        }
        protected override void SetCreatePeriodicOnlyStatePages()
        {
            CreatePeriodicOnlyStatePages();
        }
        /// <summary>
        /// Periodic records need only the periodic parameters page; the events pages come from
        /// CreateEventsOnlyStatePages when required.
        /// </summary>
        void CreatePeriodicOnlyStatePages()
        {

            ResolutionPageSource resPageSource = ResolutionPageSource.Periodic;
            CreateParametersPage(resPageSource);
        }

        /// <summary>
        /// Resets the step history to a single SelectTaskName entry and shows the page at index 0;
        /// the pages after it are kept.
        /// </summary>
        void MoveToTheFirstPage()
        {
            _wizardStateFlowComtrade.Clear();
            _wizardStateComtrade = ExportComtradeWizardState.SelectTaskName;
            _wizardStateFlowComtrade.Push(_wizardStateComtrade);
            CurrentPage = Pages[INDEX_OF_TASK_TAKSNAME_PAGE];
            CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
            CurrentPage.PageLocation = WizardPageLocation.Start;

        }
        #region Utilities
        /// <summary>
        /// Returns null if the data source is not an ExportComtradeWizardDataSource; the
        /// constructor assigns that type, and the callers here use the result without a null check.
        /// </summary>
        ExportComtradeWizardDataSource GetDataSourceAsComtrade()
        {
            return _wizardDataSource as ExportComtradeWizardDataSource;
        }

        /// <summary>
        /// Builds the container that AddEventsRecordsTypeToConfigurations serialises: selected
        /// events and custom events as XML, and the pre-event and post-event margins as long tick
        /// values. ReadEventsDataRecords reads the same three keys back.
        /// </summary>
        ConfigurationParameterAndValueContainer GetEventsToRecordsToDataFile()
        {
            ConfigurationParameterAndValueContainer myToRecordsCodes = new ConfigurationParameterAndValueContainer();

            string listEvent = EventXMLUtility.WriteEventsAndCustomEvents(GetDataSourceAsComtrade().EventRecordsSelectedEvents.SelectedEvents, GetDataSourceAsComtrade().EventRecordsSelectedEvents.SelectedCustomEVents, true);
            myToRecordsCodes.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, listEvent);


            // The margins are stored through TicksTelroLor as longs, and ReadEventsDataRecords
            // turns them back into PQZTimeSpan values with the tick constructor.
            myToRecordsCodes.AddParamWithValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent, GetDataSourceAsComtrade().EventRecordsSelectedEvents.PreEventMargin.TicksTelroLor);

            myToRecordsCodes.AddParamWithValue<long>(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent, GetDataSourceAsComtrade().EventRecordsSelectedEvents.PostEventMargin.TicksTelroLor);

            return myToRecordsCodes;
        }
        /// <summary>
        /// Reads the event parameter list and then the event sample rate. If the list is present
        /// but the rate is missing, the list is already stored in the data source when false is
        /// returned.
        /// </summary>
        protected override bool ReadEventBaseWaveformParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            string xmlPQParameterList = null;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsParamsList, out xmlPQParameterList))
            {
                GetDataSourceAsComtrade().EventBasedSelectedParameters = TaskXMLUtility.ReadTaskParameters(xmlPQParameterList);
            }
            else
                return false;

            int sampleRate;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_EVENT_BASED_SAMPLE_RATE_COMTRADE, out sampleRate))
            {
                GetDataSourceAsComtrade().EventBasedSampleRate = sampleRate;
            }
            else
                return false;
            return true;

        }

        /// <summary>
        /// Same pattern for periodic data: the parameter list is stored before the sample rate is
        /// checked, so a missing rate still leaves the list assigned.
        /// </summary>
        bool ReadPeriodBaseWaveformParametersConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            string xmlPQParameterList = null;
            if ( taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS, out xmlPQParameterList))
            {
                GetDataSourceAsComtrade().PeriodicSelectedParameters = TaskXMLUtility.ReadTaskParameters(xmlPQParameterList);
            }
            else
                return false;

            int sampleRate;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE, out sampleRate))
            {
                GetDataSourceAsComtrade().PeriodicSampleRate = sampleRate;
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// Parses the event-records XML stored under XMLTaskEventToRecordsParameters into a
        /// container and loads it with ReadEventsDataRecords; a missing key or a failed inner read
        /// returns false.
        /// </summary>
        bool ReadComtradeEventsRecordsConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            string eventsToRecords;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventToRecordsParameters, out eventsToRecords))
            {
                // Events to write to record
                ConfigurationParameterAndValueContainer eventsConf = PQZxmlReader.ReadConfigurationAndValueContainer(eventsToRecords, null);
                if (!ReadEventsDataRecords(eventsConf))
                {
                    return false;
                }
            }
            else
                return false;

            return true;
        }
        /// <summary>
        /// Reads the pre-event margin, the post-event margin and the selected events in that order,
        /// returning false at the first missing key; values read before that stay assigned.
        /// </summary>
        private bool ReadEventsDataRecords(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer eventsToRecords)
        {

            long pretrigerMargin_pqzTicks;


            if ( eventsToRecords.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPreEvent, out pretrigerMargin_pqzTicks))
                GetDataSourceAsComtrade().EventRecordsSelectedEvents.PreEventMargin = new TelroLor.PQZTimeSpan(pretrigerMargin_pqzTicks);
            else
                return false;

            long postTriggerMargin_pqzTicks;

            if ( eventsToRecords.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventRecordPrePostMarginPostEvent, out postTriggerMargin_pqzTicks))
                GetDataSourceAsComtrade().EventRecordsSelectedEvents.PostEventMargin = new TelroLor.PQZTimeSpan(postTriggerMargin_pqzTicks);
            else
                return false;


            string  eventsList;
            if ( eventsToRecords.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, out eventsList))
            {

                List<EventClass> eventClassesList;
                List<Tuple<EventClass, uint>> customEventsList;
                // The events XML splits into plain event classes and custom events paired with a
                // uint, stored in the two lists of EventRecordsSelectedEvents.
                FENROBEX.Data.Events.EventXMLUtility.ReadEventsAndCustomEVents(eventsList, out eventClassesList, out customEventsList);
                GetDataSourceAsComtrade().EventRecordsSelectedEvents.SelectedEvents = eventClassesList;
                GetDataSourceAsComtrade().EventRecordsSelectedEvents.SelectedCustomEVents = customEventsList;
            }
            else
                return false;

            return true;
        }

        #endregion
    }
}
