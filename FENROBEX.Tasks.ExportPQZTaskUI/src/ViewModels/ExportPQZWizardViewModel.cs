/*
 * Drives a multi-page wizard that creates or edits a PQZ export task on top of the shared
 * export-data wizard base class. The constructor picks the language and parses the initial
 * configuration, then builds the first page, loads an existing task in edit mode, or shows an
 * error. After that, each Next press runs MoveToNextPage, a state machine over _wizardState. Each
 * step saves the current page, appends pages that depend on the trigger type and records type,
 * advances CurrentPage and pushes the new state onto _wizardStateFlow. Export options chosen on
 * the PQZ page live in _exportOptions: they are written as configuration by
 * WriteRunningTimeConfigurations and restored by ReadDataTaskConfigurations. Closing raises
 * WizardStateChangedEvent with either the finished task's ID or a cancel notice.
 */
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Tasks.ExportPQZMessages;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.Tasks.ExportPQZTaskUI.Data;
using System.Windows;
using System.Runtime.CompilerServices;

namespace FENROBEX.Tasks.ExportPQZTaskUI.ViewModels
{
    /// <summary>
    /// Specializes the export-data wizard for the PQZ task. It supplies task codes and resource
    /// locations, ignores feeders, and uses a PQZDataSource so the PQZ include flags can be stored
    /// alongside the common task data.
    /// </summary>
    public class ExportPQZWizardViewModel : ExportDataWizardViewModel
    {

        #region constants

        /// <summary>
        /// Copied into the inherited _taskCode and _taskType fields by SetAddonCodeAndTaskCode,
        /// which the constructor calls before parsing the initial configuration.
        /// </summary>
        private const string TASK_CODE = "ExportPQZ";
        private const string TASK_TYPE = "PQZ";

        /// <summary>
        /// File name of the messages assembly, expected in the same folder as this assembly;
        /// LocalDefaultLanguageAssemblyPath combines the two.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportPQZMessages.dll";
        /// <summary>
        /// Manifest resource name inside that assembly, returned as is by
        /// LocalDefaultLanguageResourcePath.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportPQZMessages.Messages.ExportPQZ.xml";

        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";

        #endregion

        #region Fields


        /// <summary>
        /// Export option flags for the PQZ page. Each new PQZConfigurationPageViewModel is given
        /// this value. It is replaced by the page's value when CreatingNewTaskState is left, and it
        /// is stored as one byte under the custom "PQZTASK_EXPORTOPTION" parameter.
        /// </summary>
        private ExportDataOptions _exportOptions;


        #endregion

        #region Events

        /// <summary>
        /// Raised only from OnWizardClose, and only when something is subscribed; it tells the host
        /// the outcome and trigger type of the wizard.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
        #endregion


        #region Ctor
        /// <summary>
        /// The two request delegates are stored and later handed to the first page's view model.
        /// Order matters: the language is resolved and the language manager initialised before any
        /// translated message is produced, and the data source is replaced with a PQZDataSource
        /// before the configuration is parsed, so the later "as PQZDataSource" casts in this class
        /// find the PQZ type.
        /// </summary>
        public ExportPQZWizardViewModel(string initialConf, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest) : base()
        {

            //- Get the initial language from conf
            string language = GetLanguageSTRFromConf(initialConf);

            // A null or empty language from the configuration keeps whatever default
            // _currentLanguage already holds.
            if (!string.IsNullOrEmpty(language))
                _currentLanguage = language;

            InitializeLanguageManager(_currentLanguage);

            // Feeder pages are skipped in this wizard; the instance flow below adds no feeder
            // step, and a FileFeeder trigger is reported as None on close.
            IgnoreFeeders = true;
            _wizardEndedSuccessfully = false;

            _wizardDataSource = new PQZDataSource();

            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;

            // The new task ID starts empty, and the task code, version and type are filled in
            // before ParseInitialConfiguration runs.
            _newTaskID = Guid.Empty;
            SetAddonCodeAndTaskCode();

            //-
            //- Parse initial conf
            //-

            ParseTaskConfigurationStatus parseConfStatus = ParseInitialConfiguration(initialConf, out ConfigurationParameterAndValueContainer taskAddOnConfigurations, out Guid? taskId);

            // Exactly one branch runs per parse result; only the create and edit branches produce
            // pages, and statuses not listed leave the wizard with none.
            switch (parseConfStatus)
            {
                //-------------------------------
                //- Create new
                //-------------------------------

                case ParseTaskConfigurationStatus.CreateNew:

                    // A new task first gets the time and localization defaults from the add-on
                    // configuration, then the first page is built as successfully initialised.
                    SetNewTimeAndLocalizationSettings(taskAddOnConfigurations);

                    //- Build wizard pages
                    CreateTaskInitialPages(true);

                    break;

                //-------------------------------
                //- Editing task
                //-------------------------------

                case ParseTaskConfigurationStatus.EditTask:

                    // Edit mode is set before the existing configuration is loaded, so every page
                    // created from here on is placed with its edit-mode location. EditTask relies
                    // on taskId having a value; Nullable.Value throws InvalidOperationException
                    // when it is null.
                    _isWizardRunningInEditMode = true;                    

                    InitExistingTaskInitialConfigurationAsync(taskId.Value, taskAddOnConfigurations);            

                    break;

                //-------------------------------
                //- Create after Fail
                //-------------------------------

                case ParseTaskConfigurationStatus.CreateAfterFailedParseEmptyConfiguration:

                    //- Currently don't support custom configurations
                    CreateTaskInitialPages(true); 

                    // Builds the same first page as a new task but skips the time and localization
                    // defaults, since no usable add-on configuration was parsed.
                    break;

                //-------------------------------
                //- Fail
                //-------------------------------

                case ParseTaskConfigurationStatus.AddonConfigurationInvalidOrMissing:
                case ParseTaskConfigurationStatus.TaskTypeInvalidOrMissing:

                    // Both failure statuses only switch to the error overlay with a translated
                    // message, falling back to the given default text; no page is added, so there
                    // is nothing to navigate.
                    VisualState = WizardVisualState.ErrorMsg;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");

                    break;

                default:
                    break;
            }

            #endregion
        }

        #region Initialization

        /// <summary>
        /// Return the folder of the executing assembly. 
        /// </summary>
        /// <returns></returns>
        string GetAssemblyFolder()
        {
            // CodeBase is a file URI; LocalPath turns it into a filesystem path before the
            // directory part is taken.
            return Path.GetDirectoryName(new System.Uri(Assembly.GetAssembly(typeof(ExportPQZWizardViewModel)).CodeBase).LocalPath);
        }


        /// <summary>
        /// Resource file path - ignoring.
        /// </summary>
        protected override string TaskUIPath
        {
            // The task UI path is the folder of this assembly itself.
            get { return GetAssemblyFolder(); }
        }

        /// <summary>
        /// Return the Path of the local assembly containing the default language
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                // Absolute path of the messages assembly, assumed to sit next to this one.
                return Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }

        /// <summary>
        /// Return the resource path WITHIN the local assembly containing the default language.
        /// </summary>
        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        protected override string TaskMessagesDirectoryPath
        {
            // Translation files are looked up in a "Messages" subfolder of the assembly folder.
            get { return Path.Combine(GetAssemblyFolder(), "Messages"); }
        }

        #endregion

        /// <summary>
        /// CloseWizard runs before the host is notified, whether or not any handler is attached.
        /// </summary>
        protected override void OnWizardClose()
        {
            //- Close wizard         
            CloseWizard();

            if (WizardStateChangedEvent != null)
            {
                TaskTriggerType triggerType;

                // FileFeeder and NotDefinedYet are mapped to None here without calling the
                // converter, because the converter's default branch throws NotSupportedException
                // for NotDefinedYet.
                if ((_wizardDataSource.TriggerType != FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.FileFeeder)
                    && _wizardDataSource.TriggerType != FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.NotDefinedYet)
                {
                    triggerType = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }
                else
                {
                    triggerType = TaskTriggerType.None;
                }

                // Only the completed state reports the data source's task ID with Finished; any
                // other state, including an error or a mid-flow close, reports Guid.Empty with
                // Cancel. The trigger type is passed in both cases.
                if (_wizardState == ExportDataWizardState.WizardCompletedSuccessfully)
                {
                    //- Invoke and tell to dispose
                    WizardStateChangedEvent.Invoke(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Finished));
                }
                else
                {
                    WizardStateChangedEvent.Invoke(this, new WizardStateChangedEventArgs(Guid.Empty, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Cancel));
                }
            }
        }

        /// <summary>
        /// Page 1. Contain 1 level at the wizard
        /// If first parameter is true, that mean all initialize setting are ok, and can be move forward
        /// Otherwise the task will get error and could save only by the x button
        /// </summary>
        /// <param name="confInitSuccessfully"></param>
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            // The page receives the edit-mode flag, an error flag that is the inverse of
            // confInitSuccessfully, and both request delegates for talking to the server.
            TaskInitialDataConfigurationViewModel taskInitialDataConfigurationViewModel = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !confInitSuccessfully, _binaryRequest, _xmlRequest, false, false);

            if (!confInitSuccessfully)
            {
                VisualState = WizardVisualState.ErrorMsg;
                // On failure the text is written to the backing field directly, unlike the
                // constructor's error path, which sets the NotificationMessage property.
                _notificationMessage = @"Loading Task Error";
            }

            // The first page is appended, marked Start and NotNavigation, and made current. Its
            // state is then pushed onto _wizardStateFlow, the stack of visited states, so
            // MoveToNextPage enters its TaskInitialConfigurationState branch next.
            Pages.Add(taskInitialDataConfigurationViewModel);

            taskInitialDataConfigurationViewModel.PageLocation = WizardPageLocation.Start;
            taskInitialDataConfigurationViewModel.PageType = PageStepType.NotNavigation;
            CurrentPage = taskInitialDataConfigurationViewModel;
            _wizardState = ExportDataWizardState.TaskInitialConfigurationState;
            _wizardStateFlow.Push(ExportDataWizardState.TaskInitialConfigurationState);
        }

        /// <summary>
        /// Saves the data ot the first page.
        /// </summary>
        protected override void SaveDataOfFirstPage()
        {
            //- Set task initial configuration
            TaskInitialDataConfigurationViewModel taskInitialDataConfigurationViewModel = CurrentPage as TaskInitialDataConfigurationViewModel;

            // The "as" cast means nothing is saved, and nothing is reported, if the current page
            // is not the initial configuration page.
            if (taskInitialDataConfigurationViewModel != null)
                taskInitialDataConfigurationViewModel.SaveData();
        }

        /// <summary>
        /// Internal. Convert data source enum to AddonTaskTriggerType
        /// </summary>
        /// <param name="triggerType"></param>
        /// <returns></returns>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(FENROBEX.CommonUI.ExportWizard.Enums.TriggerType triggerType)
        {
            // Maps EventBase to EventBase, ScheduleBase to Schedule, NoTrigger to Instance and
            // FileFeeder to None; any other value, such as NotDefinedYet, throws
            // NotSupportedException.
            switch (triggerType)
            {
                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.EventBase:
                    {
                        return TaskTriggerType.EventBase;
                    }

                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.ScheduleBase:
                    {
                        return TaskTriggerType.Schedule;
                    }

                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.NoTrigger:
                    {
                        return TaskTriggerType.Instance;
                    }
                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.FileFeeder:
                    {
                        return TaskTriggerType.None;
                    }
                default:
                    {
                        throw new NotSupportedException("Not supported Task Trigger");
                    }
            }
        }

        protected override void SetAddonCodeAndTaskCode()
        {
            _taskCode = TASK_CODE;
            _taskVersion = "1.0.0.48"; //$Version$ //- Initialized from CI/CD pipeline , do not change!
            _taskType = TASK_TYPE;
        }


        /// <summary>
        /// Builds the instance-trigger pages. It requires at least two pages already in Pages,
        /// because the second page is re-marked Middle so its header and direction continue
        /// forward. It then adds a single-run schedule page, the components page and the records
        /// selection pages, and in edit mode the records-type pages as well.
        /// </summary>
        protected override void CreateInstanceBaseConfigurationFlow()
        {
            //Change the nav header and next page direction = forward
            Pages[1].PageLocation = WizardPageLocation.Middle;

            //- IGNORE FEEDERS

            //-  Add schedule configuration page
            SingleConfigurationViewModel scheduleConfigurationViewModel = new SingleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, true, true);
            scheduleConfigurationViewModel.PageType = PageStepType.Navigation;

            // Edit mode marks the schedule page End and creation marks it Start; the event and
            // schedule flows below follow the same rule.
            if (_isWizardRunningInEditMode)
            {
                scheduleConfigurationViewModel.PageLocation = WizardPageLocation.End;
            }
            else
            {
                scheduleConfigurationViewModel.PageLocation = WizardPageLocation.Start;
            }

            Pages.Add(scheduleConfigurationViewModel);

            //- Components

            CreateComponentsPage();

            //- Records
            CreateRecordsSelectionPages();

            // When editing, the records type is already known, so its pages are built now. When
            // creating, they are added later, as RecordsTypeSelectionState is left.
            if (_isWizardRunningInEditMode)
            {
                CreateDataRecordsTypePages();
            }

            #region Change the page after that to middle

            // The outgoing page is re-marked Middle before CurrentPage is replaced; reversing the
            // two lines would re-mark the new page instead.
            CurrentPage.PageLocation = WizardPageLocation.Middle;
            CurrentPage = scheduleConfigurationViewModel;

            #endregion

            // The instance flow reuses ScheduleConfigurationState, whose MoveToNextPage branch
            // accepts a SingleConfigurationViewModel and saves it.
            _wizardState = ExportDataWizardState.ScheduleConfigurationState;
            _wizardStateFlow.Push(ExportDataWizardState.ScheduleConfigurationState);
        }

        /// <summary>
        /// Appends pages for the records type already stored in the data source, then the PQZ
        /// options page and the notifications page. For example, AllRecordsMixed adds the periodic
        /// pages, then the event pages, then the PQZ page, then the notifications page.
        /// </summary>
        protected override void CreateDataRecordsTypePages()
        {
            try
            {
                switch (_wizardDataSource.ExportDataOutputRecordsType)
                {
                    case ExportDataRecordsType.AllRecordsMixed:
                        {
                            //- Generate all records parameter pages
                            SetCreatePeriodicOnlyStatePages(); //<- Don't need return value
                            CreateEventsOnlyStatePages();

                            break;
                        }
                    case ExportDataRecordsType.PeriodicRecordsOnly:
                        {
                            //- Generate all records parameter pages
                            SetCreatePeriodicOnlyStatePages();                            

                            break;
                        }
                    case ExportDataRecordsType.EventBaseRecordsOnly:
                        {
                            //- Events

                            CreateEventsOnlyStatePages();
                            break;
                        }

                    default:
                        // NotDefinedYet or any unlisted value throws here. The catch below
                        // swallows it, so neither the PQZ page nor the notifications page is added
                        // for such a type.
                        throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataRecordsTypeNotSupported", "Data Records type not supported"));
                }

                // The page receives the data source as PQZDataSource and the current
                // _exportOptions, so a task being edited shows its stored options.
                PQZConfigurationPageViewModel pqzConfigurationPageViewModel = new PQZConfigurationPageViewModel(this._wizardDataSource as PQZDataSource);
                pqzConfigurationPageViewModel.ExportOptions = _exportOptions;
                pqzConfigurationPageViewModel.PageType = PageStepType.Navigation;
                pqzConfigurationPageViewModel.PageLocation = WizardPageLocation.End;
                Pages.Add(pqzConfigurationPageViewModel);

                //- Notification wizard
                CreateNotificationsPage(true, Visibility.Visible);
            }
            catch (Exception e)
            {

            }
        }

        protected override void CreateEventsOnlyStatePages()
        {
            // Unlike the records-type branches in MoveToNextPage, which always pass false, the
            // PQDIF flag here comes from the task's export data type; it is assigned before
            // InitData runs.
            bool isPqdif = GetDataSourceAsData().TaskExportDataType == TaskExportDataType.InSE_StoragePQDIFExport;

            EventsRecordsEventsViewModel pqMainCounter = new EventsRecordsEventsViewModel(GetDataSourceAsData(), _isWizardRunningInEditMode, true);
            pqMainCounter.IsItPQDIFExport = isPqdif;
            pqMainCounter.InitData(_isWizardRunningInEditMode);

            pqMainCounter.PageType = PageStepType.Navigation;
            // Event pages are added marked End and as navigation steps, like every other page
            // appended after the first.
            pqMainCounter.PageLocation = WizardPageLocation.End;
            Pages.Add(pqMainCounter);
        }
    
        /// <summary>
        /// Builds the event-trigger pages: the event selection page, then components, the PQZ
        /// options page and the notifications page. No records-type pages are added, because
        /// MoveToNextPage jumps from the components step straight to CreatingNewTaskState when the
        /// trigger is EventBase.
        /// </summary>
        protected override void CreateEventBaseConfigurationFlow()
        {
            //-
            //- Wait window popup:
            //- Getting event parameters from server...
            //-

            VisualState = WizardVisualState.PleaseWaitLoadingData; //<-Triggers wait overlay popup
            // The wait overlay and its message stay set while InitData runs and are cleared right
            // after it returns.
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            //- Preload
            EventBaseEventsViewModel pqEventsSelectionPageViewModel = new EventBaseEventsViewModel(_wizardDataSource, false, false);
            pqEventsSelectionPageViewModel.InitData(_isWizardRunningInEditMode);

            //- Close wait popup
            VisualState = WizardVisualState.Normal;
            NotificationMessage = "";

            if (_isWizardRunningInEditMode)
            {
                pqEventsSelectionPageViewModel.PageLocation = WizardPageLocation.End;
            }
            else
            {
                pqEventsSelectionPageViewModel.PageLocation = WizardPageLocation.Start;
            }

            pqEventsSelectionPageViewModel.PageType = PageStepType.Navigation;

            Pages.Add(pqEventsSelectionPageViewModel);

            #region Change the page after that to middle

            // The outgoing page is re-marked Middle before the event page becomes current, the
            // same order as in the other flows.
            CurrentPage.PageLocation = WizardPageLocation.Middle;
            CurrentPage = pqEventsSelectionPageViewModel;

            #endregion

            //- Components

            CreateComponentsPage();

            //- PQZ

            PQZConfigurationPageViewModel pqzConfigurationPageViewModel = new PQZConfigurationPageViewModel(this._wizardDataSource as PQZDataSource);
            pqzConfigurationPageViewModel.ExportOptions = _exportOptions;
            pqzConfigurationPageViewModel.PageType = PageStepType.Navigation;
            pqzConfigurationPageViewModel.PageLocation = WizardPageLocation.End;
            Pages.Add(pqzConfigurationPageViewModel);

            //- Notification wizard
            CreateNotificationsPage(true, Visibility.Visible);

            // The event flow also pushes ScheduleConfigurationState; that branch saves the current
            // page only if it is a SingleConfigurationViewModel or an
            // EventBaseConfigurationViewModel, and throws otherwise.
            _wizardState = ExportDataWizardState.ScheduleConfigurationState;
            _wizardStateFlow.Push(ExportDataWizardState.ScheduleConfigurationState);
        }

        /// <summary>
        /// Builds the schedule-trigger pages in this order: the schedule page, the data interval
        /// page, components, records selection, and the records-type pages if a records type is
        /// already defined, as when editing.
        /// </summary>
        protected override void CreateScheduleBaseConfigurationFlow()
        {
            ScheduleConfigurationViewModel scheduleConfigurationViewModel = new ScheduleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);

            if (_isWizardRunningInEditMode)
            {
                scheduleConfigurationViewModel.PageLocation = WizardPageLocation.End;
            }
            else
            {
                scheduleConfigurationViewModel.PageLocation = WizardPageLocation.Start;
            }

            scheduleConfigurationViewModel.PageType = PageStepType.Navigation;
            Pages.Add(scheduleConfigurationViewModel);

            #region Change the page after that to middle

            CurrentPage.PageLocation = WizardPageLocation.Middle;
            CurrentPage = scheduleConfigurationViewModel;

            #endregion

            //- 2nd,Data Interval config
            DataIntervalConfigurationViewModel quarterlyConfigurationViewModel = new DataIntervalConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            quarterlyConfigurationViewModel.PageType = PageStepType.Navigation;
            quarterlyConfigurationViewModel.PageLocation = WizardPageLocation.End;
            Pages.Add(quarterlyConfigurationViewModel);

            CreateComponentsPage();

            CreateRecordsSelectionPages();

            // While creating, the records type is still NotDefinedYet at this point, so those
            // pages are appended later by the RecordsTypeSelectionState branch.
            if (GetDataSourceAsData().ExportDataOutputRecordsType != ExportDataRecordsType.NotDefinedYet)
                CreateDataRecordsTypePages();

            // The schedule page is handled by QuarterlyConfigurationState, which saves it and then
            // moves on to DataIntervalConfigurationState.
            _wizardState = ExportDataWizardState.QuarterlyConfigurationState;
            _wizardStateFlow.Push(ExportDataWizardState.QuarterlyConfigurationState);
        }

        /// <summary>
        /// Each state branch casts CurrentPage to the page type it expects, saves it, advances, and
        /// pushes the next state. A schedule task created with periodic records runs TaskInitial,
        /// TriggerTypeSelection, Quarterly, DataInterval, Components, RecordsTypeSelection,
        /// CreatingNewTask, ResultVisualization. A wrong page type throws ArgumentNullException
        /// with a translated message.
        /// </summary>
        protected async override void MoveToNextPage()
        {
            //-
            //- hide notification msg at any step
            //-
            VisualState = WizardVisualState.Normal;

            try
            {
                switch (_wizardState)
                {
                    //-*****************************************************************************************************
                    //-  Initial configuration screen      
                    //-*****************************************************************************************************
                    case ExportDataWizardState.TaskInitialConfigurationState:
                        //- Save initial configuration
                        SaveDataOfFirstPage();

                        //- Get params from server
                        //- Only at page 1 do that...
                        await InitCustomParametersFromServer();

                        //-Change pages
                        MoveToNextPageInPagesArray();

                        //- Set new state
                        _wizardState = ExportDataWizardState.TriggerTypeSelectionState;
                        _wizardStateFlow.Push(ExportDataWizardState.TriggerTypeSelectionState);

                        break;

                    //-*****************************************************************************************************
                    //-  Trigger screen     
                    //-*****************************************************************************************************
                    case ExportDataWizardState.TriggerTypeSelectionState:
                        // Unlike the other cases, this one neither saves a page nor pushes a state
                        // here; the Create...ConfigurationFlow overrides in this class push their
                        // own states.
                        CreateTriggerConfigurations();
                        break;
                    //-*****************************************************************************************************
                    //-  Select Schedule tab
                    //-*****************************************************************************************************
                    case ExportDataWizardState.ScheduleConfigurationState:
                        {
                            SingleConfigurationViewModel scheduleConfigurationViewModel = CurrentPage as SingleConfigurationViewModel;
                            EventBaseConfigurationViewModel eventsBaseConfigurationViewModel = CurrentPage as EventBaseConfigurationViewModel;

                            if (scheduleConfigurationViewModel != null)
                            {
                                // The change check runs before SaveData writes the page's values
                                // into the data source.
                                _needToInitialParams = scheduleConfigurationViewModel.GetIsTimesChanged();
                                scheduleConfigurationViewModel.SaveData();
                            }
                            else if (eventsBaseConfigurationViewModel != null)
                            {
                                eventsBaseConfigurationViewModel.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }

                            // In edit mode the components page already exists, so a plain move is
                            // enough. In creation mode the components tree is initialised instead,
                            // and this branch makes no explicit page move.
                            if (_isWizardRunningInEditMode)
                            {
                                MoveToNextPageInPagesArray();
                            }
                            else
                            {
                                //- The init create the first outline from container
                                //- Init render data to components and tasks
                                await InitializeComponentsTreeAsync();
                            }

                            //- Set new state
                            _wizardState = ExportDataWizardState.ComponentsConfigurationState;
                            _wizardStateFlow.Push(ExportDataWizardState.ComponentsConfigurationState);

                            break;
                        }

                    //-*****************************************************************************************************
                    //-  Schedule time period screen
                    //-*****************************************************************************************************
                    case ExportDataWizardState.QuarterlyConfigurationState:
                        {
                            ScheduleConfigurationViewModel scheduleTimeConfigurationViewModel = CurrentPage as ScheduleConfigurationViewModel;

                            if (scheduleTimeConfigurationViewModel != null)
                            {
                                scheduleTimeConfigurationViewModel.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }

                            // The next execution is computed from the saved schedule before the
                            // data interval page is shown.
                            FindNextExecutionForDataIntervalPage();
                            MoveToNextPageInPagesArray();

                            _wizardState = ExportDataWizardState.DataIntervalConfigurationState;
                            _wizardStateFlow.Push(ExportDataWizardState.DataIntervalConfigurationState);

                            break;
                        }

                    //-*****************************************************************************************************
                    //-  Data interval screen
                    //-*****************************************************************************************************
                    case ExportDataWizardState.DataIntervalConfigurationState:
                        {
                            DataIntervalConfigurationViewModel dataIntervalConfigurationViewModel = CurrentPage as DataIntervalConfigurationViewModel;

                            if (dataIntervalConfigurationViewModel != null)
                            {
                                dataIntervalConfigurationViewModel.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }

                            // Same split as in the schedule step: edit mode only moves, and
                            // creation mode initialises the components tree.
                            if (_isWizardRunningInEditMode)
                            {
                                MoveToNextPageInPagesArray();
                            }
                            else
                            {
                                await InitializeComponentsTreeAsync();
                            }

                            _wizardState = ExportDataWizardState.ComponentsConfigurationState;
                            _wizardStateFlow.Push(ExportDataWizardState.ComponentsConfigurationState);

                            break;
                        }

                    case ExportDataWizardState.ComponentsConfigurationState:
                        {
                            //- The selectComponenti could be the first page (same, fake next)
                            SelectComponentsPageViewModel selectComponentsPageViewModel = CurrentPage as SelectComponentsPageViewModel;

                            if (selectComponentsPageViewModel != null)
                            {
                                selectComponentsPageViewModel.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }

                            //-Change state - event based flow skips the records type steps
                            if (_wizardDataSource.TriggerType == TriggerType.EventBase)
                            {
                                _wizardState = ExportDataWizardState.CreatingNewTaskState;
                                _wizardStateFlow.Push(ExportDataWizardState.CreatingNewTaskState);
                            }
                            else
                            {
                                _wizardState = ExportDataWizardState.RecordsTypeSelectionState;
                                _wizardStateFlow.Push(ExportDataWizardState.RecordsTypeSelectionState);
                            }

                            MoveToNextPageInPagesArray();

                            break;
                        }

                    // Compares the selection with the stored records type. On the first visit,
                    // where the stored type is NotDefinedYet, the selection is stored and pages
                    // are appended. An unchanged revisit appends nothing and only moves. A changed
                    // selection clears the pages after the current one before appending new ones.
                    // GetValue().Value throws if nothing is selected.
                    case ExportDataWizardState.RecordsTypeSelectionState:
                        {
                            //- The first page for all periodic selector (next maybe not only the first page), remove all pages if the records type change!

                            SelectPageViewModel<ExportDataRecordsType> recordTypeSelectionPageViewModel = CurrentPage as SelectPageViewModel<ExportDataRecordsType>;

                            if (recordTypeSelectionPageViewModel == null)
                            {
                                throw new InvalidCastException("ExportDataWizardViewModel.CreatePagesAccordingToRecordsType:RecordType");
                            }

                            bool isPageChanged = false;

                            if (GetDataSourceAsData().ExportDataOutputRecordsType == ExportDataRecordsType.NotDefinedYet)
                            {
                                isPageChanged = true;
                                GetDataSourceAsData().ExportDataOutputRecordsType = recordTypeSelectionPageViewModel.GetValue().Value;
                            }
                            else if (!recordTypeSelectionPageViewModel.GetValue().Value.Equals(GetDataSourceAsData().ExportDataOutputRecordsType))
                            {
                                isPageChanged = true;
                                GetDataSourceAsData().ExportDataOutputRecordsType = recordTypeSelectionPageViewModel.GetValue().Value;

                                //- Remove pages 
                                ClearOldWizardPages(CurrentPageIndex);
                            }

                            //- Create data records pages
                            switch (_wizardDataSource.ExportDataOutputRecordsType)
                            {
                                #region PeriodicRecordsOnly

                                // Periodic-only adds no event page; the next page is the PQZ
                                // options page appended below when the type has changed.
                                case ExportDataRecordsType.PeriodicRecordsOnly:
                                    {
                                        //- Go to the export options page
                                        _wizardState = ExportDataWizardState.CreatingNewTaskState;
                                        _wizardStateFlow.Push(ExportDataWizardState.CreatingNewTaskState);
                                        break;
                                    }
                                #endregion

                                #region EventBaseRecordsOnly

                                // Event-only and mixed build the same events page with the PQDIF
                                // flag off, and both continue with EventConfigurationState.
                                case ExportDataRecordsType.EventBaseRecordsOnly:
                                    {
                                        //- Generate all records parameter pages
                                        if (isPageChanged)
                                        {
                                            //- Events page

                                            EventsRecordsEventsViewModel pqEventsSelectionPageViewModel = new EventsRecordsEventsViewModel(GetDataSourceAsData(), _isWizardRunningInEditMode, true);
                                            pqEventsSelectionPageViewModel.IsItPQDIFExport = false;
                                            pqEventsSelectionPageViewModel.InitData(_isWizardRunningInEditMode);
                                            pqEventsSelectionPageViewModel.PageType = PageStepType.Navigation;
                                            pqEventsSelectionPageViewModel.PageLocation = WizardPageLocation.End;
                                            Pages.Add(pqEventsSelectionPageViewModel);
                                        }

                                        _wizardState = ExportDataWizardState.EventConfigurationState;
                                        _wizardStateFlow.Push(ExportDataWizardState.EventConfigurationState);
                                        break;
                                    }
                                #endregion

                                #region Default Case

                                case ExportDataRecordsType.AllRecordsMixed:
                                    {
                                        if (isPageChanged)
                                        {
                                            EventsRecordsEventsViewModel pqEventsSelectionPageViewModel = new EventsRecordsEventsViewModel(GetDataSourceAsData(), _isWizardRunningInEditMode, true);
                                            pqEventsSelectionPageViewModel.IsItPQDIFExport = false;
                                            pqEventsSelectionPageViewModel.InitData(_isWizardRunningInEditMode);
                                            pqEventsSelectionPageViewModel.PageType = PageStepType.Navigation;
                                            pqEventsSelectionPageViewModel.PageLocation = WizardPageLocation.End;
                                            Pages.Add(pqEventsSelectionPageViewModel);
                                        }

                                        _wizardState = ExportDataWizardState.EventConfigurationState;
                                        _wizardStateFlow.Push(ExportDataWizardState.EventConfigurationState);
                                        break;
                                    }
                                #endregion

                                #region Not defined

                                default:
                                    // Any other value, including NotDefinedYet returned by the
                                    // page, throws ArgumentException.
                                    throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataRecordsTypeNotSupported", "Data Records type not supported"));
                                    #endregion
                            }

                            // Appended after any type-specific page, so the order runs events
                            // page, then the PQZ options page, then the notifications page.
                            if (isPageChanged)
                            {
                                PQZConfigurationPageViewModel pqzConfigurationPageViewModel = new PQZConfigurationPageViewModel(this._wizardDataSource as PQZDataSource);
                                pqzConfigurationPageViewModel.ExportOptions = _exportOptions;
                                pqzConfigurationPageViewModel.PageType = PageStepType.Navigation;
                                pqzConfigurationPageViewModel.PageLocation = WizardPageLocation.End;
                                Pages.Add(pqzConfigurationPageViewModel);

                                //- Notification wizard
                                CreateNotificationsPage(false, Visibility.Visible);
                            }

                            MoveToNextPageInPagesArray();

                            break;
                        }

                    // Saves the event selection and then points the flow at the PQZ options page.
                    case ExportDataWizardState.EventConfigurationState:
                        //- Get data from selection page
                        EventsRecordsEventsViewModel eventConfViewModel = CurrentPage as EventsRecordsEventsViewModel;

                        if (eventConfViewModel != null)
                        {
                            eventConfViewModel.SaveData();
                        }
                        else
                        {
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        }

                        MoveToNextPageInPagesArray();

                        _wizardState = ExportDataWizardState.CreatingNewTaskState;
                        _wizardStateFlow.Push(ExportDataWizardState.CreatingNewTaskState);

                        break;
                    //-*****************************************************************************************************
                    //-  Export options screen            
                    //-*****************************************************************************************************
                    case ExportDataWizardState.CreatingNewTaskState:
                        {
                            // A direct cast, so a different page here throws InvalidCastException
                            // rather than the ArgumentNullException used in other states.
                            PQZConfigurationPageViewModel pqzConfigurationPageViewModel = (PQZConfigurationPageViewModel)this.CurrentPage;

                            // The chosen options are kept in _exportOptions, where
                            // WriteRunningTimeConfigurations later reads them.
                            _exportOptions = pqzConfigurationPageViewModel.ExportOptions;

                            MoveToNextPageInPagesArray();

                            _wizardState = ExportDataWizardState.ResultVisualizationState;
                            _wizardStateFlow.Push(ExportDataWizardState.ResultVisualizationState);
                            break;
                        }
                    //-*****************************************************************************************************
                    //-  Result...            
                    //-*****************************************************************************************************
  
            case ExportDataWizardState.ResultVisualizationState:
                // Saves the notification settings and then starts task creation; this branch
                // pushes no new state.
                NotificationsWindowViewModel notificationsWindowViewModel = CurrentPage as NotificationsWindowViewModel;
                if (notificationsWindowViewModel != null)
                {
                    notificationsWindowViewModel.SaveData();
                }
                else
                {
                    throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                }

                //- Create new task
                CreateNewTaskAsync();
                break;
            // Once completion has been recorded, Next closes the wizard, and OnWizardClose reports
            // Finished with the task ID.
            case ExportDataWizardState.WizardCompletedSuccessfully:
                OnWizardClose();
                break;

                }
            }
            catch
            {
                throw;
            }
    }
    /// <summary>
    /// The base configuration is written first. The three include flags from the PQZ data source
    /// are added, then the export options as one UINT1 custom parameter; ReadDataTaskConfigurations
    /// reads these same four keys back.
    /// </summary>
    protected override void WriteRunningTimeConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
    {
        base.WriteRunningTimeConfigurations(addOnTaskConfigurationContainer);

        PQZDataSource _pqzWizardDataSource = this._wizardDataSource as PQZDataSource;

        if (_pqzWizardDataSource != null)
        {
            //- Export options
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_DATA, _pqzWizardDataSource.IncludeHistoricalData);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_INCLUDE_BINARY_DATA, _pqzWizardDataSource.IncludeBinary);

            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA, _pqzWizardDataSource.IncludeHistoricalHarmonicsData);

            // The enum is cast to byte to match the UINT1 type declared for the custom parameter.
            addOnTaskConfigurationContainer.Add(new CustomConfiguration("PQZTASK_EXPORTOPTION", FENROBEXType.UINT1), new FENROBEXValue<byte>((byte)_exportOptions, FENROBEXType.UINT1));
        }
    }

    /// <summary>
    /// Read data task export related configuration - export options enum
    /// </summary>
    /// <param name="taskConfigurations"></param>
    /// <returns></returns>
    protected override bool ReadDataTaskConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
    {
        // The PQZ keys are read only if the base read succeeded. The base result is returned
        // unchanged, so missing PQZ keys never fail the read.
        bool readSuccessfully = base.ReadDataTaskConfigurations(taskConfigurations);

        if (readSuccessfully)
        {

            bool binOpt = true;
            bool histOpt = true;
            bool histHarmOpt = false;

            // A missing or unreadable key falls back to the defaults: binary and historical data
            // on, historical harmonics off. The fallback assignments replace whatever the failed
            // TryGet wrote to the out variable.
            if (!taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_INCLUDE_BINARY_DATA, out binOpt)) binOpt = true;
            if (!taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_DATA, out histOpt)) histOpt = true;
            if (!taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA, out histHarmOpt)) histHarmOpt = false;

            byte tmpExportOptions;

            // The export options change only when the custom parameter is present; otherwise
            // _exportOptions keeps its current value.
            if (taskConfigurations.TryGetConfigurationValue(new CustomConfiguration("PQZTASK_EXPORTOPTION", FENROBEXType.UINT1), out tmpExportOptions))
            {
                _exportOptions = (ExportDataOptions)tmpExportOptions;
            }

            //--
            PQZDataSource _pqzWizardDataSource = this._wizardDataSource as PQZDataSource;

            // The flags are copied into the data source only when it is a PQZDataSource, which the
            // constructor sets.
            if (_pqzWizardDataSource != null)
            {
                _pqzWizardDataSource.IncludeBinary = binOpt;
                _pqzWizardDataSource.IncludeHistoricalData = histOpt;
                _pqzWizardDataSource.IncludeHistoricalHarmonicsData = histHarmOpt;
            }
        }

        return readSuccessfully;
    }

    #region Private helper methods

    /// <summary>
    /// Loads the named assembly from the executing assembly's folder, reads the given manifest
    /// resource as text, and parses it as XML into a key-to-text dictionary.
    /// </summary>
    private Dictionary<string, string> LoadLanguageFromResource(string assemblyName, string reasourcePath)
    {
        Dictionary<string, string> languageDictionary = null;

        try
        {
            // The folder comes from Location here, whereas GetAssemblyFolder uses CodeBase; the
            // name is appended with a backslash separator.
            var assembly = Assembly.LoadFrom(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + assemblyName);

            var fileContent = String.Empty;

            // Ex. FENROBEX_Tasks_ExportQDSTaskUI.Messages.ExportQDS.xml
            using (Stream stream = assembly.GetManifestResourceStream(reasourcePath))

            using (StreamReader reader = new StreamReader(stream))
            {
                fileContent = reader.ReadToEnd();
            }

            languageDictionary = TranslateUtils.LoadLanguageFromXMLString(fileContent);
        }
        catch
        {

        }

        // The dictionary stays null unless every step succeeded, since any exception leaves it
        // unassigned.
        return languageDictionary;
    }

    #endregion

    #region Read methods

    /// <summary>
    /// Read Periodic Ohly container. In this task nothing to read - no periodic task
    /// </summary>
    /// <param name="taskConfigurations"></param>
    /// <returns></returns>
    protected override bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
    {
        return true;
    }

    /// <summary>
    /// Event-only tasks read just the shared event records configuration and fail only if that read
    /// fails.
    /// </summary>
    protected override bool ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
    {
        if (!base.ReadDataEventsRecordsConfigurations(taskConfigurations))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Mixed tasks read the same event records configuration as event-only ones; their periodic
    /// part reads nothing, matching ReadPeriodicOnlyParameters.
    /// </summary>
    protected override bool ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations)
    {
        if (!base.ReadDataEventsRecordsConfigurations(taskConfigurations))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Event-triggered tasks read the waveform parameter configuration and fail only if that read
    /// fails.
    /// </summary>
    protected override bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
    {
        if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
        {
            return false;
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Writes the periodic records type with all five base options switched off.
    /// </summary>
    protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
    {
        base.AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer, false, false, false, false, false);
    }

    protected override void SetCreatePeriodicOnlyStatePages()
    {
        // Builds the periodic pages with the same five options off that
        // SetAddPeriodicRecordsTypeToConfigurations writes, keeping the pages and the saved
        // configuration consistent.
        CreatePeriodicOnlyStatePages(false, false, false, false, false);
    }
    }
}
