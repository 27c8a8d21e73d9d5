/*
 * Runs a multi-page wizard that creates or edits a report export task. Each Next press runs one
 * case of a state machine in MoveToNextPage, which saves the current page into the shared data
 * source, builds or removes later pages, and pushes the new state onto a stack that Back pops. The
 * trigger type decides the page sequence (event-based, single or schedule), and the records type
 * chosen later adds or removes an events page ahead of the compliance-parameter and notifications
 * pages. FillDataSourceWithConfigurations reads a saved task's values back into the data source,
 * and CreateWizardPagesOnEditMode then builds every page up front. The final step writes the data
 * source into configuration containers, sends them to the server and shows the result; closing
 * raises WizardStateChangedEvent with the task ID or a cancel. Subclasses supply how compliance
 * parameter selections are loaded and built, and may replace the compliance page or mark the
 * report as generic.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Events;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.PQZBinary;
using FENROBEX.Translator;
using FENROBEX.PQZxml;
using TelroLor;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports
{
    /// <summary>
    /// The wizard keeps two positions side by side: CurrentPage within Pages, and _wizardState with
    /// its history stack. Each step updates both, so the page index and the state have to move
    /// together for Back to land on the matching page.
    /// </summary>
    public abstract class ExportReportWizardViewModel : ExportWizardCommonViewModel
    {
        /// <summary>
        /// Position of the task-name page in Pages; MoveToTheFirstPage always returns to this
        /// index.
        /// </summary>
        private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
        /// <summary>
        /// Position of the trigger-type page. CreateTriggerConfigurations passes it to
        /// ClearOldWizardPages when the trigger changes, and otherwise steps to the page after it,
        /// index 2.
        /// </summary>
        private const int INDEX_OF_TASK_TRIGGER_PAGE = 1;

        /// <summary>
        /// Current step of the state machine, also read by IsOnLastPage and OnWizardClose. Every
        /// assignment in this class is paired with a push, or comes from Peek, so it matches the
        /// top of _wizardStateFlow.
        /// </summary>
        protected ExportReportWizardState _wizardState;

        /// <summary>
        /// Culture name written into the task as STD_TASK_LANGUAGE; it starts at DEFAULT_LANGUAGE
        /// and is replaced only by a non-empty language read from the initial configuration.
        /// </summary>
        private string _currentLanguage = DEFAULT_LANGUAGE;
        /// <summary>
        /// History of visited states: forward steps push, MoveToPrevoiusPage pops one and peeks the
        /// new top, and MoveToTheFirstPage clears it back to a single SelectTaskName entry. It is
        /// created by whichever of InitFirstPage or DoCreateFirstPage runs first.
        /// </summary>
        private Stack<ExportReportWizardState> _wizardStateFlow;        

        private const string DEFAULT_LANGUAGE = "en-US";

        /// <summary>
        /// Task type and version go to WriteCommonConfigurations, and the version again to
        /// WriteTaskConfigurations, when the task is created.
        /// </summary>
        private string _taskType;
        private string _taskVersion;

        /// <summary>
        /// Add-on code handed to WriteTaskConfigurations. _clientConfigurations keeps the raw
        /// initial configuration text, so its entries can be merged into the task when it is
        /// created.
        /// </summary>
        private string _taskAddOnCode;
        private string _clientConfigurations;

        private string _complianceCode;

        /// <summary>
        /// Compliance and chapter codes returned by the server for generic reports. A response that
        /// lacks them leaves the earlier value in place.
        /// </summary>
        private AvailableComplianceAndChapters _availableComplianceAndChapters;
        /// <summary>
        /// Records type chosen on the previous pass through the records page; it starts as
        /// StatisticRecords. Page creation and removal compare against it to tell whether an events
        /// page, or the compliance and notification pages, already exist.
        /// </summary>
        private ExportDataRecordsType _recordsTypePreviousSelection;

        /// <summary>
        /// When true, the components, records and events steps go straight to
        /// NotificationsConfigurations, and a non-generic report gets no compliance parameters
        /// page.
        /// </summary>
        public bool IsSkippedToSummary { get; set; }

        /// <summary>
        /// Subclass hooks that form a round trip. CreatePrmSelectionMap builds the selection that
        /// CreateNewTaskAsync stores as XML, and LoadPrmSelectionToDataSource puts the parsed
        /// selection back into the data source when a saved task is read.
        /// </summary>
        protected abstract void LoadPrmSelectionToDataSource(ComplianceParametersSelection complianceParametersSelection);
        protected abstract ComplianceParametersSelection CreatePrmSelectionMap();

        /// <summary>
        /// Raised by OnWizardClose, either with the created task ID and Finished, or with
        /// Guid.Empty and Cancel.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        public ExportReportWizardViewModel(string initialConf, string taskType, string taskVersion, string taskAddOnCode, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // A language read from the configuration string replaces the default only when it is
            // non-empty. The translation manager is set up with it before any translated text is
            // requested below.
            var language = GetLanguageSTRFromConf(initialConf);
            if (!string.IsNullOrEmpty(language))
            {
                _currentLanguage = language;

            }
            InitializeLanguageManager(_currentLanguage);
            _clientConfigurations = initialConf;
            _wizardDataSource = new ExportReportWizardDataSource();
            _wizardDataSource.IsEnabledMultipleEmails = true;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _isWizardRunningInEditMode = false;
            _recordsTypePreviousSelection = ExportDataRecordsType.StatisticRecords;
            _taskType = taskType;
            _taskVersion = taskVersion;
            _taskAddOnCode = taskAddOnCode;

            // Stays true when no initial configuration is given, so the first page is not flagged
            // with a configuration error. InitInitialConfiguration runs before the edit-mode test
            // below, so its result, and any change it makes to that flag, decide how the first
            // pages are built.
            bool confInitSuccessfully = true;

            if (string.IsNullOrEmpty(initialConf) == false)
            {
                confInitSuccessfully = InitInitialConfiguration(initialConf);
                if (confInitSuccessfully == true)
                {
                    VisualState = WizardVisualState.NotificationsHidden;
                    NotificationMessage = "";
                }
            }

            // The first pages are built here only outside edit mode. The flag is set to false
            // above, so this branch is taken unless InitInitialConfiguration changes it.
            if (_isWizardRunningInEditMode == false)
            {
                InitFirstPage(confInitSuccessfully);
            }

        }
        protected string GetAsseblyFolder()
        {
            // CodeBase gives a file URI for the assembly that holds ExportReportWizardDataSource;
            // Uri.LocalPath turns it into a file system path, and its directory is returned.
            string resultFolder = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportReportWizardDataSource)).CodeBase).LocalPath);
            return resultFolder;
        }
        protected override string TaskUIPath
        {
            get
            {
                return GetAsseblyFolder();
            }
        }
        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                // Translated message files are looked up in a Messages subfolder next to that
                // assembly.
                return Path.Combine(GetAsseblyFolder(), "Messages");
            }
        }
        /// <summary>
        /// Unlike InitFirstPage, this takes the error flag from _isConfigurationCorrectInEditMode.
        /// Any other page that was current is moved to AfterCurrent, so only the new page is marked
        /// Current.
        /// </summary>
        protected override void DoCreateFirstPage()
        {
            TaskInitialDataConfigurationViewModel taskInitialDataConfigurationViewModel = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !_isConfigurationCorrectInEditMode,
                _binaryRequest, _xmlRequest);
            Pages.Add(taskInitialDataConfigurationViewModel);
            taskInitialDataConfigurationViewModel.PageLocation = WizardPageLocation.Current;
            taskInitialDataConfigurationViewModel.PageType = PageStepType.First;
            if (CurrentPage != null && CurrentPage != taskInitialDataConfigurationViewModel)
            {
                CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
            }
            CurrentPage = taskInitialDataConfigurationViewModel;
            _wizardState = ExportReportWizardState.SelectTaskName;
            // The stack is created on demand, so this method works whether or not InitFirstPage
            // ran before it.
            if (_wizardStateFlow == null)
            {
                _wizardStateFlow = new Stack<ExportReportWizardState>();
            }
            _wizardStateFlow.Push(ExportReportWizardState.SelectTaskName);

        }
        /// <summary>
        /// Both branches end in MoveToTheFirstPage, which resets the state stack. In edit mode that
        /// throws away the states pushed while CreateWizardPagesOnEditMode built the pages, so the
        /// user starts again at the task name with every later page already in place.
        /// </summary>
        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            if (_isWizardRunningInEditMode == false)
            {
                CreateTriggerTypePage();
            }
            else
            {
                CreateWizardPagesOnEditMode();
            }

            MoveToTheFirstPage();
        }

        public override bool IsOnLastPage
        {
            get
            {
                // These four steps are never the last one, whatever the page count. For other
                // states the wizard is on its last page when the list is empty or the current
                // index is the final one: with six pages and index 5 it returns true.
                switch (_wizardState)
                {
                    case ExportReportWizardState.SelectTaskName:
                    case ExportReportWizardState.SelectTriggerType:
                    case ExportReportWizardState.SelectSpecialConfigurations:
                    case ExportReportWizardState.Summery:
                        {
                            return false;
                        }

                    default:
                        break;
                }

                if (Pages.Count <= 0 || CurrentPageIndex == Pages.Count - 1)
                {
                    return true;
                }

                return false;
            }
        }

        protected override async void MoveToNextPage()
        {

            // Hides any notice left by the previous step before the new step runs.
            VisualState = WizardVisualState.NotificationsHidden;
            try
            {
                // Each case saves the current page, builds or moves pages, then sets and pushes
                // the next state. An exception in any case lands in the catch below, which only
                // logs it, so state and page stay where they were when it was thrown.
                switch (_wizardState)
                {
                    case ExportReportWizardState.SelectTaskName:
                        {
                            TaskInitialDataConfigurationViewModel taskInitialDataConfigurationViewModel = CurrentPage as TaskInitialDataConfigurationViewModel;
                            if (taskInitialDataConfigurationViewModel != null)
                            {
                                taskInitialDataConfigurationViewModel.SaveData();
                            }
                            // Custom parameters are fetched after the task name page is saved and
                            // before the page moves on.
                            await InitCustomParametersFromServer();
                            MoveToNextPageInPagesArray();
                            _wizardState = ExportReportWizardState.SelectTriggerType;
                            _wizardStateFlow.Push(ExportReportWizardState.SelectTriggerType);
                            break;

                        }
                    case ExportReportWizardState.SelectTriggerType:
                        // CreateTriggerConfigurations moves the page and pushes the next state
                        // itself, so nothing else happens here.
                        CreateTriggerConfigurations();
                        break;

                    case ExportReportWizardState.TriggerConfiguration:
                        {
                            SingleConfigurationViewModel singleConfigurationViewModel = CurrentPage as SingleConfigurationViewModel;
                            if (singleConfigurationViewModel != null)
                            {
                                singleConfigurationViewModel.SaveData();
                            }
                            EventBaseConfigurationViewModel eventBaseConfigurationViewModel = CurrentPage as EventBaseConfigurationViewModel;
                            if (eventBaseConfigurationViewModel != null)
                            {
                                // The task-name, trigger, events and components pages make four
                                // pages, so a count of exactly four means the compliance and
                                // notification pages are not there yet; returning to this step
                                // later does not add them twice. The call comes before
                                // _recordsTypePreviousSelection is set to EventRecords, because
                                // that method returns early for any previous selection other than
                                // StatisticRecords.
                                if (Pages.Count == 4)
                                {
                                    CreateReportParametersAndNotificationsPages();
                                }
                                eventBaseConfigurationViewModel.SaveData();
                                // An event-based trigger always exports event records, so the
                                // records type is fixed here instead of being chosen on a records
                                // page.
                                _wizardDataSource.ExportDataOutputRecordsType = ExportDataRecordsType.EventRecords;
                                _recordsTypePreviousSelection = ExportDataRecordsType.EventRecords;                                
                            }

                            // Only the branch that already has a components tree advances the page
                            // here; a missing tree is loaded first, behind a loading notice.
                            if (_wizardDataSource.ComponentsTree == null)
                            {
                                VisualState = WizardVisualState.LoadingData;
                                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");
                                await InitializeComponentsTreeAsync();
                            }
                            else
                            {
                                MoveToNextPageInPagesArray();
                            }
                            _wizardState = ExportReportWizardState.ComponentsSelection;
                            _wizardStateFlow.Push(ExportReportWizardState.ComponentsSelection);
                            break;
                        }
                    case ExportReportWizardState.ScheduleTriggerConfiguration:
                        {
                            ScheduleConfigurationViewModel scheduleConfigurationViewModel = CurrentPage as ScheduleConfigurationViewModel;
                            if (scheduleConfigurationViewModel != null)
                            {
                                scheduleConfigurationViewModel.SaveData();
                            }
                            // FindNextExecutionForDataIntervalPage runs after the schedule is
                            // saved and before the interval page is shown.
                            FindNextExecutionForDataIntervalPage();
                            MoveToNextPageInPagesArray();
                            _wizardState = ExportReportWizardState.DataTimeIntervalConfiguration;
                            _wizardStateFlow.Push(ExportReportWizardState.DataTimeIntervalConfiguration);
                            break;

                        }
                    case ExportReportWizardState.DataTimeIntervalConfiguration:
                        {

                            DataIntervalConfigurationViewModel dataIntervalConfigurationViewModel = CurrentPage as DataIntervalConfigurationViewModel;

                            // The current page must be the interval page. Otherwise an
                            // ArgumentNullException with a translated message is thrown, caught
                            // below and logged, and the state stays DataTimeIntervalConfiguration.
                            if (dataIntervalConfigurationViewModel != null)
                            {
                                dataIntervalConfigurationViewModel.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }
                            // Outside edit mode the components tree is loaded at this step. In
                            // edit mode the components page already exists, so the flow just moves
                            // to it.
                            if (_isWizardRunningInEditMode == false)
                            {
                                await InitializeComponentsTreeAsync();
                            }
                            else
                            {
                                MoveToNextPageInPagesArray();
                            }

                            _wizardState = ExportReportWizardState.ComponentsSelection;
                            _wizardStateFlow.Push(ExportReportWizardState.ComponentsSelection);
                            break;

                        }
                    case ExportReportWizardState.ComponentsSelection:
                        {
                            SelectComponentsPageViewModel selectComponentsPageViewModel = (CurrentPage as SelectComponentsPageViewModel);
                            if (selectComponentsPageViewModel != null)
                            {
                                selectComponentsPageViewModel.SaveData();
                            }
                            // Event-based tasks have no records page, so they go to compliance
                            // parameters, or to notifications when IsSkippedToSummary is set.
                            // Other triggers continue to the records type page.
                            if (_wizardDataSource.TriggerType == TriggerType.EventBase)
                            {
                                //Skip to notification
                                if (IsSkippedToSummary)
                                {
                                    _wizardState = ExportReportWizardState.NotificationsConfigurations;
                                    _wizardStateFlow.Push(ExportReportWizardState.NotificationsConfigurations);
                                }
                                else
                                {
                                    _wizardState = ExportReportWizardState.SelectComplianceParams;
                                    _wizardStateFlow.Push(ExportReportWizardState.SelectComplianceParams);
                                }

                            }
                            else
                            {
                                _wizardState = ExportReportWizardState.RecordsTypesSelection;
                                _wizardStateFlow.Push(ExportReportWizardState.RecordsTypesSelection);
                            }
                            MoveToNextPageInPagesArray();
                            break;

                        }
                    case ExportReportWizardState.RecordsTypesSelection:
                        {

                            RecordsTypesSelectionViewModelData recordsTypesSelectionViewModelData = CurrentPage as RecordsTypesSelectionViewModelData;
                            if (recordsTypesSelectionViewModelData != null)
                            {
                                recordsTypesSelectionViewModelData.SaveData();
                                // Choosing event records adds the events page and makes it the
                                // next step. Any other choice removes an events page left by an
                                // earlier pass and goes on to compliance or notifications.
                                if (recordsTypesSelectionViewModelData.SelectedValue.Value == ExportDataRecordsType.EventRecords)
                                {
                                    CreateEventsRecordsPage();
                                    _wizardState = ExportReportWizardState.EventsRecordsSelection;
                                    _wizardStateFlow.Push(ExportReportWizardState.EventsRecordsSelection);
                                }
                                else
                                {
                                    //Will skip events selection page
                                    RemoveEventsRecordsPage();

                                    if(IsSkippedToSummary)
                                    {
                                        _wizardState = ExportReportWizardState.NotificationsConfigurations;
                                        _wizardStateFlow.Push(ExportReportWizardState.NotificationsConfigurations);
                                    }
                                    else {
                                        _wizardState = ExportReportWizardState.SelectComplianceParams;
                                        _wizardStateFlow.Push(ExportReportWizardState.SelectComplianceParams);
                                    }
                                }
                                // Called before _recordsTypePreviousSelection is updated, so its
                                // early return tests the selection from the previous pass. On the
                                // first pass that is StatisticRecords, and the compliance and
                                // notification pages are appended after any events page just
                                // added.
                                CreateReportParametersAndNotificationsPages();
                                // Stored so the next pass knows which optional pages exist, and
                                // copied into the data source that CreateNewTaskAsync writes out.
                                _recordsTypePreviousSelection = recordsTypesSelectionViewModelData.GetValue().Value;
                                _wizardDataSource.ExportDataOutputRecordsType = _recordsTypePreviousSelection;
                            }
                            MoveToNextPageInPagesArray();
                            break;

                        }
                    case ExportReportWizardState.EventsRecordsSelection:
                        {

                            // As in the interval step, a wrong page type throws and is only
                            // logged, and the state does not change.
                            EventsRecordsEventsViewModel eventsRecordsEventsViewModel = CurrentPage as EventsRecordsEventsViewModel;
                            if (eventsRecordsEventsViewModel != null)
                            {
                                eventsRecordsEventsViewModel.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }
                            MoveToNextPageInPagesArray();
                            if(IsSkippedToSummary)
                            {
                                _wizardState = ExportReportWizardState.NotificationsConfigurations;
                                _wizardStateFlow.Push(ExportReportWizardState.NotificationsConfigurations);
                            }
                            else
                            {
                                _wizardState = ExportReportWizardState.SelectComplianceParams;
                                _wizardStateFlow.Push(ExportReportWizardState.SelectComplianceParams);
                            }
                            break;
                        }

                    case ExportReportWizardState.SelectComplianceParams:
                        {
                            // The compliance page type depends on IsGenericReport and
                            // CreateSelectComplianceParametersPage, so it is saved through the
                            // base page type without a cast.
                            CurrentPage.SaveData();
                            MoveToNextPageInPagesArray();
                            _wizardState = ExportReportWizardState.NotificationsConfigurations;
                            _wizardStateFlow.Push(ExportReportWizardState.NotificationsConfigurations);
                            break;
                        }
                    case ExportReportWizardState.NotificationsConfigurations:
                        {
                            NotificationsWindowViewModel currentPage = CurrentPage as NotificationsWindowViewModel;
                            if (currentPage != null)
                            {
                                currentPage.SaveData();
                            }
                            // CreateNewTaskAsync is not awaited and catches its own failures. The
                            // state becomes NewTaskCreated only when the server reports OK, so
                            // after a failure the next Next press runs this case again and
                            // retries.
                            CreateNewTaskAsync();
                            break;
                        }

                    case ExportReportWizardState.NewTaskCreated:
                        // After a successful creation, the next Next press closes the wizard and
                        // reports Finished.
                        OnWizardClose();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from any step are only written to the log; this catch shows the user no
                // notification.
                WriteToLog(ex.Message, EventLogEntryType.Error);
            }
        }

        protected override void MoveToPrevoiusPage()
        {
            // Pop drops the current state, and Peek reads the one before it as the new current
            // state; Peek throws InvalidOperationException if Pop left the stack empty. The page
            // moves back by one index only when it is not already the first.
            if (CanMoveToPrevoiusPage == true)
            {
                VisualState = WizardVisualState.NotificationsHidden;
                _wizardStateFlow.Pop();
                _wizardState = _wizardStateFlow.Peek();
                if (CurrentPageIndex > 0)
                {
                    SelectComponentsPageViewModel componentsSelectionPage = CurrentPage as SelectComponentsPageViewModel;
                    if (componentsSelectionPage != null)
                    {
                        //In case of Move to prev was pressed in Components selection page;
                        //Need to remember the most updated selection, for the next pages
                        componentsSelectionPage.SaveData();
                    }

                    CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
                    CurrentPage = Pages[CurrentPageIndex - 1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;
                }
            }
        }

        /// <summary>
        /// Called when [wizard close].
        /// </summary>
        protected override void OnWizardClose()
        {

            // The wizard is closed before subscribers are told, and they are told only if any are
            // attached.
            CloseWizard();
            if (WizardStateChangedEvent != null)
            {
                var triggerType = TaskTriggerType.Instance;
                // Both None and the enum's zero value count as no trigger chosen and report
                // Instance. Any other value goes through the conversion, which throws for values
                // it does not list.
                if (_wizardDataSource.TriggerType != TriggerType.None && _wizardDataSource.TriggerType != 0)
                {
                    triggerType = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }
                // Only a task the server accepted reports Finished with its TaskID. Any other
                // state, including closing partway through, reports Cancel with an empty Guid.
                if (_wizardState == ExportReportWizardState.NewTaskCreated)
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Finished));
                }
                else
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Cancel));
                }
            }

        }

        /// <summary>
        /// Builds the task-name page, flagged with an error when the initial configuration failed
        /// to load, then the trigger-type page. It ends by making the task-name page current with a
        /// fresh state stack.
        /// </summary>
        private void InitFirstPage(bool confInitSuccessfully)
        {
            if (_wizardStateFlow == null)
            {
                _wizardStateFlow = new Stack<ExportReportWizardState>();
            }
            TaskInitialDataConfigurationViewModel taskInitialDataConfigurationViewModel = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !confInitSuccessfully,
                _binaryRequest, _xmlRequest);
            Pages.Add(taskInitialDataConfigurationViewModel);
            taskInitialDataConfigurationViewModel.PageLocation = WizardPageLocation.Current;
            taskInitialDataConfigurationViewModel.PageType = PageStepType.First;
            CurrentPage = taskInitialDataConfigurationViewModel;
            _wizardState = ExportReportWizardState.SelectTaskName;
            _wizardStateFlow.Push(ExportReportWizardState.SelectTaskName);

            if (_isWizardRunningInEditMode == false)
            {
                CreateTriggerTypePage();
            }
            else
            {
                CreateWizardPagesOnEditMode();
                //Environment is ready
                VisualState = WizardVisualState.NotificationsHidden;
                NotificationMessage = "";
            }
            MoveToTheFirstPage();

        }

        /// <summary>
        /// Edit mode builds every page up front from the loaded data source, in the order the
        /// forward flow visits them: trigger type, the trigger's configuration pages, components,
        /// records type, an events page when needed, then compliance and notifications.
        /// </summary>
        private void CreateWizardPagesOnEditMode()
        {
            CreateTriggerTypePage();
            _wizardState = ExportReportWizardState.SelectTriggerType;
            _wizardStateFlow.Push(ExportReportWizardState.SelectTriggerType);

            // Custom events are fetched before any trigger-specific page is built.
            GetCustomeEventsFromServer();

            // Each case adds its pages, moves CurrentPage and pushes its state. A trigger type not
            // listed here adds no trigger pages.
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.EventBase:
                    {
                        CreateEventBaseConfiguration();
                        break;
                    }
                case TriggerType.Single:
                    {
                        CreateInstanceBaseConfigurationFlow();
                        break;

                    }
                case TriggerType.Schedule:
                    {
                        CreateScheduleBaseConfigurationFlow();
                        break;

                    }
            }


            // An events page is added for saved event-record tasks that are not event-based; an
            // event-based task gets its events page from CreateEventBaseConfiguration.
            if (_wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventRecords && _wizardDataSource.TriggerType != TriggerType.EventBase)
            {
                EventsRecordsEventsViewModel eventsRecordsEventsViewModel =
                    new EventsRecordsEventsViewModel(_wizardDataSource, _isWizardRunningInEditMode);
                eventsRecordsEventsViewModel.InitData(_isWizardRunningInEditMode);
                eventsRecordsEventsViewModel.PageType = PageStepType.Middle;
                eventsRecordsEventsViewModel.PageLocation = WizardPageLocation.AfterCurrent;
                Pages.Add(eventsRecordsEventsViewModel);
            }
            // Passing true skips the early return on _recordsTypePreviousSelection. In edit mode
            // the loaded records type may be events or waveforms, and the pages must be built
            // anyway.
            CreateReportParametersAndNotificationsPages(true);
        }
        private void MoveToTheFirstPage()
        {
            // Resets the history to a single SelectTaskName entry, and needs at least one page in
            // Pages. The page that was current is moved to AfterCurrent, so only page 0 is marked
            // Current.
            _wizardStateFlow.Clear();
            _wizardState = ExportReportWizardState.SelectTaskName;
            _wizardStateFlow.Push(_wizardState);
            if (CurrentPage != null && CurrentPage != Pages[INDEX_OF_TASK_TAKSNAME_PAGE])
            {
                CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
            }
            CurrentPage = Pages[INDEX_OF_TASK_TAKSNAME_PAGE];
            CurrentPage.PageLocation = WizardPageLocation.Current;
        }

        /// <summary>
        /// Fills the data source with configurations.
        /// </summary>
        /// <param name="confContainer">The configuration container.</param>
        protected override void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {

            // Each failed read clears _isConfigurationCorrectInEditMode, but reading goes on, so
            // the optional values are still applied. Nothing here sets the flag back to true.
            if (ReadCommonExportTaskConfigurations(confContainer) == false)
            {
                _isConfigurationCorrectInEditMode = false;
            }

            string reportSettingsStr;
            ConfigurationParameterAndValueContainer reportSettings=new ConfigurationParameterAndValueContainer();
            // A missing report settings string leaves an empty container, so
            // ReadReportTaskConfigurations fails on its first key and the configuration is marked
            // invalid.
            if (confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out reportSettingsStr)==false)
            {
                _isConfigurationCorrectInEditMode = false;
            }
            else {
                reportSettings = PQZxmlReader.ReadConfigurationAndValueContainer(reportSettingsStr);
            }
            if (ReadReportTaskConfigurations(reportSettings) == false)
            {
                _isConfigurationCorrectInEditMode = false;
            }
            GetLocalizationSettingsOrSetDefault(reportSettings);

            bool taskMode = true;
            // A failed TryGet leaves the out value at false, so the default of true is set again
            // here: a saved task without this key runs only on the triggered component.
            if (reportSettings.TryGetConfigurationValue<bool>(new CustomConfiguration(CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(), FENROBEXType.BOOL), out taskMode) == false)
            {
                taskMode = true;
            }
            _wizardDataSource.RunOnlyOnTriggeredComponent = taskMode;

            // Export Disturbances Start Event
            StartEventTriggerType startEventSelectedValue = StartEventTriggerType.Threshold;
            byte val;
            // The stored byte is cast straight to StartEventTriggerType. Without the key the start
            // event stays Threshold.
            if (reportSettings.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out val))
            {
                startEventSelectedValue = (StartEventTriggerType)val;                
            }
            _wizardDataSource.StartEventSelectedValue = startEventSelectedValue;

            // The compliance summary settings are optional; when a key is missing, the data source
            // keeps the value it already had.
            bool createComplianceSummary;
            if (reportSettings.TryGetConfigurationValue<bool>(StandardConfigurationEnum.BOOL_MERGEFILESCHANNELS, out createComplianceSummary))
            {
                _wizardDataSource.CreateComplianceSummary = createComplianceSummary;
            }
            byte filePerComponent;
            if (reportSettings.TryGetConfigurationValue<byte>(StandardConfigurationEnum.FILE_PER_COMPONENT_SETTING, out filePerComponent))
            {
                _wizardDataSource.ComplianceSummaryFilePerComponent = (FilePerComponentSettingEnum)filePerComponent;
            }
            // This custom key name matches the one CreateNewTaskAsync writes, which lets the
            // landscape setting round-trip.
            var orientationCustomConfiguration = new CustomConfiguration("TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE", FENROBEXType.BOOL);
            bool createInLandscape;
            if (reportSettings.TryGetConfigurationValue<bool>(orientationCustomConfiguration, out createInLandscape))
            {
                _wizardDataSource.CreateComplianceSummaryInLandscape = createInLandscape;
            }
        }
        /// <summary>
        /// Reads the required report keys in a fixed order and returns false at the first one that
        /// is missing; values read before that point stay in the data source. The event selection
        /// is read only for event-record tasks. There, a missing CATSelectedEvents is not an error,
        /// but one that is present and incomplete is.
        /// </summary>
        private bool ReadReportTaskConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            Dictionary<Guid, SystemElectricalMappingByTime> selectedComponentsElectricalMapping = null;
            string selectedComponentsAsStr;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STR_EXPORT_REPORT_SELECTED_DATA_LOG, out selectedComponentsAsStr) == false)
            {
                return false;
            }
            // STR_EXPORT_REPORT_SELECTED_DATA_LOG holds the compliance parameter selection text. The same key
            // is written from GetXMLComplianceParametersStr when the task is created.
            ComplianceParametersSelection complianceParametersSelection = PowerQualityUtility.ParseSelectedComplianceParameters(selectedComponentsAsStr);
            LoadPrmSelectionToDataSource(complianceParametersSelection);

            double waitForDataInHours;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, out waitForDataInHours) == false)
            {
                return false;

            }
            _wizardDataSource.WaitForDataInHours = waitForDataInHours;

            byte tempByte;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.TaskInDataRecordsType, out tempByte) == false)
            {
                return false;
            }
            // The byte is cast to ExportDataRecordsType and mirrored into
            // _recordsTypePreviousSelection, so edit-mode page building treats the saved type as
            // the previous choice.
            _wizardDataSource.ExportDataOutputRecordsType = (ExportDataRecordsType)tempByte;
            _recordsTypePreviousSelection = _wizardDataSource.ExportDataOutputRecordsType;
            string xmlSelectedEvents;
            if (_wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventRecords)
            {
                if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.CATSelectedEvents, out xmlSelectedEvents))
                {
                    ConfigurationParameterAndValueContainer eventsContainer = PQZxmlReader.ReadConfigurationAndValueContainer(xmlSelectedEvents);
                    if (ReadTaskEvents(eventsContainer) == false)
                    {
                        return false;
                    }
                }
            }
            string componentsElectricalMapping;
            if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.TaskElectricalMapping, out componentsElectricalMapping) == false)
            {
                return false;
            }
            // The mapping text is parsed into a map from each component Guid to its time-based
            // electrical mapping.
            selectedComponentsElectricalMapping = TaskXMLUtility.ReadComponentsElectricalMap(componentsElectricalMapping);
            _wizardDataSource.SelectedComponentsElecricalMapping = selectedComponentsElectricalMapping;

            return true;
        }
        /// <summary>
        /// All three entries are required: pre-margin, post-margin and the selected events. A
        /// missing one returns false and leaves any margins already set in place. The selected
        /// events text is split into standard events and custom events, each custom one paired with
        /// a uint.
        /// </summary>
        private bool ReadTaskEvents(ConfigurationParameterAndValueContainer eventsContainer)
        {
            long tempLong;
            if (eventsContainer.TryGetConfigurationValue(StandardConfigurationEnum.PreMargin, out tempLong))
            {
                _wizardDataSource.EventRecordsSelectedEvents.PreEventMargin = new PQZTimeSpan(tempLong);
            }
            else
            {
                return false;
            }
            if (eventsContainer.TryGetConfigurationValue(StandardConfigurationEnum.PostMargin, out tempLong))
            {
                _wizardDataSource.EventRecordsSelectedEvents.PostEventMargin = new PQZTimeSpan(tempLong);
            }
            else
            {
                return false;
            }
            string xmlEventsAndCustomEvents;
            if (eventsContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, out xmlEventsAndCustomEvents))
            {
                List<EventClass> selectedEvents;
                List<Tuple<EventClass, uint>> selectedCustomEvents;
                EventXMLUtility.ReadEventsAndCustomEVents(xmlEventsAndCustomEvents, out selectedEvents, out selectedCustomEvents);
                _wizardDataSource.EventRecordsSelectedEvents.SelectedEvents = selectedEvents;
                _wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents = selectedCustomEvents;
            }
            else
            {
                return false;
            }

            return true;
        }

        #region Pages Create - For edit 

        /// <summary>
        /// Adds the schedule page as current, then the data interval, components and records type
        /// pages after it, in the order the schedule flow visits them.
        /// </summary>
        private void CreateScheduleBaseConfigurationFlow()
        {
            ScheduleConfigurationViewModel scheduleConfigurationViewModel =
                new ScheduleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);

            scheduleConfigurationViewModel.PageLocation = WizardPageLocation.Current;
            scheduleConfigurationViewModel.PageType = PageStepType.Middle;
            Pages.Add(scheduleConfigurationViewModel);
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = scheduleConfigurationViewModel;


            DataIntervalConfigurationViewModel dataIntervalConfigurationViewModel =
                new DataIntervalConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);

            dataIntervalConfigurationViewModel.PageType = PageStepType.Middle;
            dataIntervalConfigurationViewModel.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(dataIntervalConfigurationViewModel);



            // The state is pushed after all pages exist, so the next Next press saves the schedule
            // page first.
            CreateComponentsRecordsSelectionPages(true);
            _wizardState = ExportReportWizardState.ScheduleTriggerConfiguration;
            _wizardStateFlow.Push(ExportReportWizardState.ScheduleTriggerConfiguration);
        }


        private void CreateInstanceBaseConfigurationFlow()
        {

            // Index 1 is the trigger page, so at least two pages must be in the list. It is marked
            // BeforeCurrent here, and the current page gets the same mark again below before the
            // single configuration page takes over.
            Pages[1].PageLocation = WizardPageLocation.BeforeCurrent;//In case of edit
            SingleConfigurationViewModel singleConfigurationViewModel =
                new SingleConfigurationViewModel(_wizardDataSource,
                _isWizardRunningInEditMode, true, true);
            singleConfigurationViewModel.PageType = PageStepType.Middle;
            singleConfigurationViewModel.PageLocation = WizardPageLocation.Current;
            Pages.Add(singleConfigurationViewModel);
            CreateComponentsRecordsSelectionPages(true);
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = singleConfigurationViewModel;
            _wizardState = ExportReportWizardState.TriggerConfiguration;
            _wizardStateFlow.Push(ExportReportWizardState.TriggerConfiguration);
        }

        private void CreateEventBaseConfiguration()
        {
            // The loading notice is set before InitData and cleared after it, since InitData runs
            // synchronously in this call.
            VisualState = WizardVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            EventBaseEventsViewModel evetnsVm = new EventBaseEventsViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            evetnsVm.InitData(_isWizardRunningInEditMode);
            VisualState = WizardVisualState.NotificationsHidden;
            NotificationMessage = "";
            evetnsVm.PageLocation = WizardPageLocation.Current;
            evetnsVm.PageType = PageStepType.Middle;

            Pages.Add(evetnsVm);
            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            CurrentPage = evetnsVm;

            // No records type page is added for event-based triggers, because their output is
            // fixed to event records.
            CreateComponentsRecordsSelectionPages(false);
            _wizardState = ExportReportWizardState.TriggerConfiguration;
            _wizardStateFlow.Push(ExportReportWizardState.TriggerConfiguration);
        }

        #region Events Selection
        protected void CreateRecordsSelectionPages()
        {
            RecordsTypesSelectionViewModelData recordsSelectionPage = new RecordsTypesSelectionViewModelData(_wizardDataSource, _isWizardRunningInEditMode);
            recordsSelectionPage.PageType = PageStepType.Middle;
            recordsSelectionPage.PageLocation = WizardPageLocation.AfterCurrent;
            Pages.Add(recordsSelectionPage);
        }

        /// <summary>
        /// An events page sits right after the records page only when the previous pass chose event
        /// records. With the records page at index 4, for example, the events page at index 5 is
        /// removed. For any other previous choice nothing is removed.
        /// </summary>
        private void RemoveEventsRecordsPage()
        {
            if (_recordsTypePreviousSelection == ExportDataRecordsType.EventRecords)
            {
                Pages.RemoveAt(CurrentPageIndex + 1);
            }

        }
        /// <summary>
        /// With the previous choice waveform, the events page is inserted right after the current
        /// page, ahead of the pages that already exist. With statistics it is appended, or in edit
        /// mode inserted right after the current page, because the later pages already exist. With the
        /// previous choice already event records, the page exists and is not added again.
        /// </summary>
        private void CreateEventsRecordsPage()
        {
            EventsRecordsEventsViewModel eventsRecordsEventsViewModel =
                new EventsRecordsEventsViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            eventsRecordsEventsViewModel.InitData(_isWizardRunningInEditMode);
            eventsRecordsEventsViewModel.PageType = PageStepType.Middle;
            eventsRecordsEventsViewModel.PageLocation = WizardPageLocation.AfterCurrent;

            switch (_recordsTypePreviousSelection)
            {
                case ExportDataRecordsType.WaveformRecords:
                    {
                        InsertPageAtIndex(CurrentPageIndex + 1, eventsRecordsEventsViewModel);

                        break;
                    }
                case ExportDataRecordsType.StatisticRecords:
                    {
                        if (_isWizardRunningInEditMode == true)
                        {
                            InsertPageAtIndex(CurrentPageIndex + 1, eventsRecordsEventsViewModel);
                        }
                        else
                        {
                            Pages.Add(eventsRecordsEventsViewModel);
                        }

                        break;
                    }
                default:
                    break;
            }

        }
        #endregion

        #region ReportParameters & Notifications Selection
        /// <summary>
        /// Outside edit-mode setup, pages are added only while the previous records selection is
        /// StatisticRecords, the value it holds before any records page has been passed. Generic
        /// reports ask the server for the available compliance chapters and get the generic
        /// parameters page; other reports get the standard page unless IsSkippedToSummary is set.
        /// The notifications page is appended whenever the early return is not taken.
        /// </summary>
        private void CreateReportParametersAndNotificationsPages(bool isInitInEditMode = false)
        {
            if (_recordsTypePreviousSelection != ExportDataRecordsType.StatisticRecords && isInitInEditMode == false)
            {
                return;
            }

            if (IsGenericReport())
            {
                // The request carries the compliance code as COMPLIANCE_METHODNAME in a
                // GetComplianceChaptersCode operation. It is written to binary and sent
                // synchronously through _binaryRequest, and only the first record of the response
                // is read.
                string complianceCode = _wizardDataSource.ComplianceCode;
                BaseValue complianceCodeValue = ConfigurationParametersUtils.GetConfigurationValue(FENROBEXType.STRING, complianceCode);
                ConfigurationParameterAndValue complianceCodeParameter = new ConfigurationParameterAndValue(StandardConfigurationEnum.COMPLIANCE_METHODNAME, complianceCodeValue, null);
                ConfigurationParameterAndValueContainer requestConfigurations = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>() { complianceCodeParameter });
                OperationRequestRecord requestRecord = new OperationRequestRecord(null, OperationType.GetComplianceChaptersCode, requestConfigurations);
                FENROBEXRequest request = new FENROBEXRequest();
                request.AddRecord(requestRecord);
                byte[] requestBytes = PQZBinaryWriter.WriteMessage(request, null);
                FENROBEXResponse response = (FENROBEXResponse)PQZBinaryReader.ReadMessage(_binaryRequest(requestBytes), null, false);
                OperationResponseRecord responseRecord = response.GetRecord(0) as OperationResponseRecord;
                string compliancesAndChaptersCode;
                // When the response lacks the chapters key, the cached value from an earlier call,
                // or null, is passed to the page.
                if (responseRecord.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_CHAPTERS_AND_CODES, out compliancesAndChaptersCode))
                {
                    _availableComplianceAndChapters = PowerQualityUtility.ParseCompliancesAndChaptersCode(compliancesAndChaptersCode);
                }
                SelectGenericComplianceParamsViewModel genericPageViewModel = new SelectGenericComplianceParamsViewModel(_wizardDataSource, _availableComplianceAndChapters, _isWizardRunningInEditMode);
                genericPageViewModel.PageType = PageStepType.Middle;
                genericPageViewModel.PageLocation = WizardPageLocation.AfterCurrent;
                Pages.Add(genericPageViewModel);
            }
            else if (IsSkippedToSummary == false)
            {
                var pageViewModel = CreateSelectComplianceParametersPage(_wizardDataSource, _isWizardRunningInEditMode);
                pageViewModel.PageType = PageStepType.Middle;
                pageViewModel.PageLocation = WizardPageLocation.AfterCurrent;
                Pages.Add(pageViewModel);
            }

            CreateNotificationsPage(false);

        }

        private void CreateComponentsRecordsSelectionPages(bool isRecordSelectionNeeded)
        {
            CreateComponentsPage();
            if (isRecordSelectionNeeded)
            {
                CreateRecordsSelectionPages();
            }
        }

        /// <summary>
        /// Subclasses can override this to supply their own compliance parameters page.
        /// </summary>
        protected virtual SelectComplianceParamsViewModel CreateSelectComplianceParametersPage(ExportWizardDataSource wizardDataSource, bool isWizardRunningInEditMode)
        {
            return new SelectComplianceParamsViewModel(wizardDataSource, isWizardRunningInEditMode);
        }
        #endregion


        #endregion

        #region Trigger Configuration
        /// <summary>
        /// Reads the trigger chosen on the current page, which must be a SelectPageViewModel of
        /// TriggerType. Otherwise the InvalidCastException reaches MoveToNextPage's catch and is
        /// only logged.
        /// </summary>
        private void CreateTriggerConfigurations()
        {

            SelectPageViewModel<TriggerType> currentPage = CurrentPage as SelectPageViewModel<TriggerType>;
            if (currentPage == null)
            {

                throw new InvalidCastException("ExportComtradeWizardViewModel.CreateWizardPageAccordingToTaskTriggerTypeSelection:TaskTriggerType");
            }
            TriggerType triggerTypeSelection = currentPage.GetValue().Value;

            // A changed trigger rebuilds the trigger-specific pages, and each Create method moves
            // CurrentPage and pushes the next state itself. An unchanged trigger reuses the pages
            // already built and only steps to the page after the trigger page.
            if (triggerTypeSelection.Equals(_wizardDataSource.TriggerType) == false)
            {
                _wizardDataSource.TriggerType = currentPage.GetValue().Value;
                //when change trigger remove all pages
                ClearOldWizardPages(INDEX_OF_TASK_TRIGGER_PAGE);
                switch (_wizardDataSource.TriggerType)
                {
                    case TriggerType.EventBase:
                        var triggerTypeVm = currentPage as TriggerTypeSelectionViewModel;
                        if (triggerTypeVm != null)
                        {
                            // The event-based options are read from the trigger page on both
                            // paths, because they can change while the trigger type stays the
                            // same.
                            _wizardDataSource.RunOnlyOnTriggeredComponent = triggerTypeVm.RunOnlyOnTriggeredComponent;
                            _wizardDataSource.StartEventSelectedValue = triggerTypeVm.StartEventSelectedValue;
                        }
                        CreateEventBaseConfiguration();
                        break;

                    case TriggerType.Single:
                        // Switching to a single trigger resets the records type to statistics, so
                        // the records and compliance page logic starts from its first-pass
                        // selection.
                        _recordsTypePreviousSelection = ExportDataRecordsType.StatisticRecords;
                        _wizardDataSource.ExportDataOutputRecordsType = ExportDataRecordsType.StatisticRecords;
                        CreateInstanceBaseConfigurationFlow();
                        break;

                    case TriggerType.Schedule:
                        CreateScheduleBaseConfigurationFlow();
                        break;
                    default:
                        break;
                }

                return;
            }

            CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
            // Index 2 is the first trigger-specific page in every flow built above: the events
            // page, the single configuration page or the schedule page.
            CurrentPage = Pages[INDEX_OF_TASK_TRIGGER_PAGE + 1];
            CurrentPage.PageLocation = WizardPageLocation.Current;
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.EventBase:
                    var triggerTypeVm = currentPage as TriggerTypeSelectionViewModel;
                    if (triggerTypeVm != null)
                    {
                        _wizardDataSource.RunOnlyOnTriggeredComponent = triggerTypeVm.RunOnlyOnTriggeredComponent;
                        _wizardDataSource.StartEventSelectedValue = triggerTypeVm.StartEventSelectedValue;
                    }
                    _wizardState = ExportReportWizardState.TriggerConfiguration;
                    _wizardStateFlow.Push(ExportReportWizardState.TriggerConfiguration);
                    break;

                case TriggerType.Single:
                    _wizardState = ExportReportWizardState.TriggerConfiguration;
                    _wizardStateFlow.Push(ExportReportWizardState.TriggerConfiguration);
                    break;

                case TriggerType.Schedule:
                    _wizardState = ExportReportWizardState.ScheduleTriggerConfiguration;
                    _wizardStateFlow.Push(ExportReportWizardState.ScheduleTriggerConfiguration);
                    break;
                default:
                    break;
            }



        }

        #endregion
        #region Help Functions

        private ExportReportWizardDataSource GetDataSourceAsComtrade()
        {

            ExportReportWizardDataSource wizardDataSource = _wizardDataSource as ExportReportWizardDataSource;
            return wizardDataSource;
        }
        /// <summary>
        /// Runs after the notifications page is saved. It fills a common container and a report
        /// container from the data source, sends the common one to the server to create or update
        /// the task, and shows the outcome in the notification area.
        /// </summary>
        private async void CreateNewTaskAsync()
        {
            VisualState = WizardVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");
            try
            {
                FENROBEXRequest request = new FENROBEXRequest();
                ConfigurationParameterAndValueContainer taskCommonConfContainer = new ConfigurationParameterAndValueContainer();
                ConfigurationParameterAndValueContainer taskConfContainer = new ConfigurationParameterAndValueContainer();

                //Common task configurations;
                WriteCommonConfigurations(taskCommonConfContainer, taskConfContainer, _taskType, _taskVersion, _wizardDataSource.SendMultipleEmails);
                // The language is written to both containers.
                taskCommonConfContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, _currentLanguage);
                taskConfContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, _currentLanguage);


                byte exportDataRecordsType = (byte)_wizardDataSource.ExportDataOutputRecordsType;
                taskConfContainer.AddParamWithValue<byte>(StandardConfigurationEnum.TaskInDataRecordsType, exportDataRecordsType);
                if (_wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventRecords)
                {
                    // Selected events are written only for event-record tasks, the same condition
                    // under which ReadReportTaskConfigurations reads them back.
                    ExportWizardUtils.AddSelectedEvents(taskConfContainer, _wizardDataSource, ExportWizardUtils.ReportType.CommonReport);
                }
                //Common tasks with extension configurations;
                WriteTaskConfigurations(taskCommonConfContainer, _taskAddOnCode, _taskVersion); //Write configurations for task action manager
                taskConfContainer.AddParamWithValue(StandardConfigurationEnum.BOOL_MERGEFILESCHANNELS, _wizardDataSource.CreateComplianceSummary);
                taskConfContainer.AddParamWithValue(StandardConfigurationEnum.FILE_PER_COMPONENT_SETTING, (byte)_wizardDataSource.ComplianceSummaryFilePerComponent);
                var orientationCustomConfiguration = new CustomConfiguration("TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE", FENROBEXType.BOOL);
                taskConfContainer.AddParamWithValue(orientationCustomConfiguration, _wizardDataSource.CreateComplianceSummaryInLandscape);

                //Report Parameter
                ComplianceParametersSelection complianceParamteresSelection = CreatePrmSelectionMap();
                string paramSectionStr = PowerQualityUtility.GetXMLComplianceParametersStr(complianceParamteresSelection, true);

                taskConfContainer.AddParamWithValue(StandardConfigurationEnum.STR_EXPORT_REPORT_SELECTED_DATA_LOG, paramSectionStr);
                taskConfContainer.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_TYPE_CODE, complianceParamteresSelection.ComplianceType);

                //Other Configuration
                ConfigurationParameterAndValueContainer clientConf = PQZxmlReader.ReadConfigurationAndValueContainer(_clientConfigurations);
                // Common time settings are removed from the initial client configuration, and
                // date-time and culture settings are added, before the merge.
                ExportWizardUtils.RemoveCommonTimeConfiguration(clientConf);
                ExportWizardUtils.AddDateTimeCultureConfigurations(clientConf);
                ExportWizardUtils.AddCultureLanguageConfigurations(clientConf);

                // A client entry is added only when the report container has no value for that
                // parameter, so values set in the wizard take precedence over the initial
                // configuration.
                foreach (var conf in clientConf.GetAllConfigurationsParameterAndValues())
                {
                    if (taskConfContainer.Contains(conf.ConfigurationParameter) == false)
                    {
                        taskConfContainer.Add(conf);
                    }
                }
                ExportWizardUtils.WriteRunTimeConfigurations(_wizardDataSource, taskConfContainer, AddTaskOutputFolderConfigurations);
                ExportWizardUtils.WriteAddOnConfigurations(taskCommonConfContainer, taskConfContainer);

                // The edit flag and _editedTaskID decide whether the server creates a new task or
                // updates the edited one.
                var taskStatus = await ExportWizardUtils.CreateUpdateTaskAsync(_isWizardRunningInEditMode, taskCommonConfContainer, _xmlRequest, _editedTaskID);

                if (taskStatus == PQZStatus.OK)
                {
                    VisualState = WizardVisualState.SuccessfulFinish;
                    if (_isWizardRunningInEditMode)
                    {
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskUpdatedSuccessfully", "Task Updated Successfully");
                    }
                    else
                    {
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskAddedSuccessfully", "Task Added Successfully");
                    }

                    // Moving to NewTaskCreated and refreshing the caption and the command turns
                    // the next Next press into closing the wizard.
                    _wizardState = ExportReportWizardState.NewTaskCreated;
                    _wizardStateFlow.Push(ExportReportWizardState.NewTaskCreated);
                    RaisePropertyChanged("NextButtonCaption");
                    MoveNextCommand.Refresh();
                }
                else
                {
                    // On a non-OK status, or on an exception below, the state stays
                    // NotificationsConfigurations, and the status description or the exception
                    // message is shown.
                    VisualState = WizardVisualState.Fail;
                    NotificationMessage = taskStatus.Description();
                }
            }
            catch (Exception ex)
            {
                VisualState = WizardVisualState.Fail;
                NotificationMessage = ex.Message;
            }

        }

        /// <summary>
        /// Returns false here. A subclass that returns true makes
        /// CreateReportParametersAndNotificationsPages fetch compliance chapters from the server
        /// and use the generic parameters page.
        /// </summary>
        protected virtual bool IsGenericReport()
        {
            return false;
        }

        #endregion
        /// <summary>
        /// Maps the data source trigger to the add-on trigger reported on close. Single and None
        /// both map to Instance, and any value not listed throws NotSupportedException.
        /// </summary>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.EventBase:
                    return TaskTriggerType.EventBase;
                case TriggerType.Schedule:
                    return TaskTriggerType.Schedule;
                case TriggerType.Single:
                    return TaskTriggerType.Instance;
                case TriggerType.None:
                    return TaskTriggerType.Instance;

            }

            throw new NotSupportedException("Not supported Task Trigger");
        }
    }
}
