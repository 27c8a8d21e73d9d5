/*
 * Runs the wizard that creates or edits an export task whose output follows a template. The
 * constructor parses the initial configuration and then either builds the first page for a new
 * task, starts loading an existing task in edit mode, or shows an error. MoveToNextPage is a state
 * machine over _wizardState: each step saves the current page, advances the page array and pushes
 * the next state onto _wizardStateFlow, while the Create…ConfigurationFlow overrides append each
 * trigger type's page sequence. On finish, worker_DoWorkTryAddNewTask writes configuration
 * containers that include the template settings held in _basedOnTemplateDataContainer, and
 * FillDataSourceWithConfigurations reads those same values back when editing.
 */
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Utils;
using FENROBEX.Translator;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using System.Windows.Media;
using FENROBEX.PQZxml;
using System.Windows;
using FENROBEX.CommonUI.Enums;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;

#pragma warning disable 1591

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.ViewModels
{
    /// <summary>
    /// Export Based On Template Wizard View Model.
    /// </summary>
    internal class ExportBasedOnTemplateWizardViewModel : ExportDataWizardViewModel
    {
        #region --[Class Members]---------------------------------
        /// <summary>
        /// SetAddonCodeAndTaskCode copies these two values into _taskCode and _taskType. When a
        /// task is saved, _taskType goes to WriteCommonConfigurations and _taskCode goes to
        /// WriteTaskConfigurations.
        /// </summary>
        private const string TASK_CODE = "ExportBasedOnTemplate";
        private const string TASK_TYPE = "BasedOnTemplate";
        // used to translate specific messages in this class
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportBasedOnTemplateMessages.dll";
        /// <summary>
        /// Resource name inside the local messages assembly, returned unchanged by
        /// LocalDefaultLanguageResourcePath.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = @"FENROBEX.Tasks.ExportBasedOnTemplateMessages.Messages.ExportBasedOnTemplate.xml";
        // used to translate common messages from FENROBEX.CommonUI messages
        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = @"FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";

        /// <summary>
        /// Holds the template settings that the template page, the save path and edit-mode loading
        /// share. The template page receives the reference that exists when the page is built.
        /// Edit-mode parsing can replace this field through an out parameter, and a page built
        /// before that keeps the old object.
        /// </summary>
        private BasedOnTemplateDataContainer _basedOnTemplateDataContainer;

        #region Constructors

        /// <summary>
        /// The language is resolved and the language manager is initialised first, so that the
        /// translated messages used later in the constructor and in the pages are available.
        /// </summary>
        public ExportBasedOnTemplateWizardViewModel(string initialConf, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // A new task starts from a default container, and edit-mode loading may replace it.
            _basedOnTemplateDataContainer = new BasedOnTemplateDataContainer();

            // extract the language string from the configurations
            string confStrLanguage = GetLanguageSTRFromConf(initialConf);
            // A null or empty language in the configuration leaves the current _currentLanguage
            // value unchanged.
            if (!string.IsNullOrEmpty(confStrLanguage))
                _currentLanguage = confStrLanguage;
            InitializeLanguageManager(_currentLanguage);

            // The wizard counts as unsuccessful until worker_DoWorkTryAddNewTask sets this flag
            // from the create or update result.
            _wizardEndedSuccessfully = false;
            _wizardDataSource = new ExportDataWizardDataSource(false);

            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            // No task id exists yet, so this starts as Guid.Empty.
            _newTaskID = Guid.Empty;
            // This is a virtual call made from the constructor, so the override in this class runs
            // here. It fills _taskCode, _taskType and _taskVersion before the configuration is
            // parsed or any page is built.
            SetAddonCodeAndTaskCode();

            // WE DON'T WANT FEEDERS AND BUSES HERE !
            this.IgnoreFeeders = true;

            // guidID is read only in the edit case, where .Value relies on the parser having set
            // it for that status.
            Guid? guidID = null;
            ConfigurationParameterAndValueContainer globalConfigurations;
            // globalConfigurations and guidID are outputs of the parse, and the returned status
            // alone decides which startup path runs below.
            var parseConfParamStatus = ParseInitialConfiguration(initialConf, out globalConfigurations, out guidID);
            switch (parseConfParamStatus)
            {
                // New task with global settings: time and localization settings are applied before
                // the first pages are created.
                case ParseTaskConfigurationStatus.OK:
                    SetNewTimeAndLocalizationSettings(globalConfigurations);
                    this.CreateTaskInitialPages(true);
                    break;
                // The edit flag is set before the existing task is loaded, so that pages built
                // during loading see edit mode. The constructor does not await this call.
                case ParseTaskConfigurationStatus.OK_AND_RUNNING_IN_EDIT:
                    _isWizardRunningInEditMode = true;
                    this.InitExistingTaskInitialConfigurationAsync(guidID.Value, globalConfigurations);
                    break;


                // An empty configuration still starts a new task, but no global time or
                // localization settings are applied.
                case ParseTaskConfigurationStatus.Empty:
                    this.CreateTaskInitialPages(true);
                    break;

                //Misprinted, Incomplete
                case ParseTaskConfigurationStatus.MISPRINTED:
                // A misprinted or incomplete configuration builds no pages, and the wizard only
                // shows the error state with a translated message that has an English default. A
                // status that matches none of these cases does nothing.
                case ParseTaskConfigurationStatus.INCOMPLETE:
                    this.VisualState = WizardVisualState.Error;
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;
            }

        }
        #endregion


        /// <summary>
        /// Notifies the view when the state of the wizard has changed
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        #endregion

        #region --[Protected Methods]------------------------------
        /// <summary>
        /// Returns the folder of the assembly that contains this class. TaskUIPath,
        /// LocalDefaultLanguageAssemblyPath and TaskMessagesDirectoryPath all build on it.
        /// </summary>
        private string GetAssemblyFolder()
        {
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportBasedOnTemplateWizardViewModel)).CodeBase).LocalPath);

        }


        /// <summary>
        /// Task path
        /// </summary>
        protected override string TaskUIPath
        {
            // The folder is computed again on every access and is not cached.
            get { return GetAssemblyFolder(); }
        }
        /// <summary>
        /// Local assembly path which contains the default language
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                // For example, an assembly folder of C:\AddOns gives
                // C:\AddOns\FENROBEX.Tasks.ExportBasedOnTemplateMessages.dll.
                return System.IO.Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }
        /// <summary>
        /// Local default language resource path
        /// </summary>
        protected override string LocalDefaultLanguageResourcePath
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH; }
        }
        /// <summary>
        /// Return the path to the task messages file
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            // This is the Messages subfolder next to the assembly, for example C:\AddOns\Messages.
            get { return System.IO.Path.Combine(GetAssemblyFolder(), @"Messages"); }
        }
        #endregion

        #region --[Initialization Methods]-------------------------
        /// <summary>
        /// Build configuration page
        /// </summary>
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            // task initial data configurations
            TaskInitialDataConfigurationViewModel taskInitialDataConfVM =
                new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !confInitSuccessfully, _binaryRequest, _xmlRequest, false, false);
            // When the initial configuration failed to load, the page is still added, but the
            // wizard switches to the error state with an untranslated message.
            if (!confInitSuccessfully)
            {
                this.VisualState = WizardVisualState.Error;
                _notificationMessage = "Loading Task Error";
            }

            // This becomes the only first or entry page. It is made current, and its state starts
            // the _wizardStateFlow stack that MoveToNextPage keeps pushing onto.
            this.Pages.Add(taskInitialDataConfVM);
            taskInitialDataConfVM.PageLocation = WizardPageLocation.FirstPage;
            taskInitialDataConfVM.PageType = PageStepType.EntryPage;

            this.CurrentPage = taskInitialDataConfVM;
            _wizardState = ExportDataWizardState.TaskInitialDataConfiguration;
            _wizardStateFlow.Push(ExportDataWizardState.TaskInitialDataConfiguration);
        }

        /// <summary>
        /// Called when the wizard is closed
        /// </summary>
        protected override void OnWizardClose()
        {
            // stop the wizard and the host of the wizard
            base.CloseWizard();

            // Close the addon view
            if (WizardStateChangedEvent != null)
            {
                // PeriodicAndOnAlarm and None are reported as Schedule without calling the
                // converter. TriggerType.None has no case in
                // ConvertDataSourceTriggerTypeToAddOnTrigger and would reach its throwing default
                // branch.
                FENROBEX.AddOn.TaskUI.AddOnView.Enums.TaskTriggerType triggerType;
                if (_wizardDataSource.TriggerType != TriggerType.PeriodicAndOnAlarm && _wizardDataSource.TriggerType != TriggerType.None)
                {
                    triggerType = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }
                else
                {
                    triggerType = AddOn.TaskUI.AddOnView.Enums.TaskTriggerType.Schedule;
                }

                // Only the SelfClosingWizard state counts as finished and reports the task id.
                // Every other state reports Cancel with Guid.Empty. The event is raised only when
                // a handler is attached, and only after base.CloseWizard has run.
                if (_wizardState == ExportDataWizardState.SelfClosingWizard)
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, triggerType, AddOn.TaskUI.AddOnView.WizardState.Finished));
                }
                else
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, triggerType, AddOn.TaskUI.AddOnView.WizardState.Cancel));
                }
            }

        }

        #endregion

        #region --[Configurations & New Task Creation Methods]------
        /// <summary>
        /// Read all the configurations needed by base events period parameters of the task.<br/>
        /// The configurations are read from the given ConfigurationParameterAndValueContainer.<br/>
        /// </summary>
        /// <param name="taskConfigurations"></param>
        /// <returns></returns>
        protected override bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // Event-based tasks need only the waveform parameters, and any failure there returns
            // false to the caller.
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Read all the configurations needed by event only period parameters of the task.<br/>
        /// The configurations are read from the given ConfigurationParameterAndValueContainer.<br/>
        /// </summary>
        /// <param name="taskConfigurations"></param>
        /// <returns></returns>
        protected override bool ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {

            // Event-only tasks read the data events records configuration, and a failure returns
            // false.
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read all the configurations needed by periodic and events period parameters of the task.<br/>
        /// The configurations are read from the given ConfigurationParameterAndValueContainer.<br/>
        /// </summary>
        /// <param name="taskConfigurations"></param>
        /// <returns></returns>
        protected override bool ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // This uses the same reader as ReadEventOnlyParameters, so periodic-and-events tasks
            // read the same data events records configuration.
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations))
            {
                return false;
            }
            return true;
        }
        /// <summary>    
        /// Read all the configurations needed by periodic only period parameters of the task.<br/>
        /// The configurations are read from the given ConfigurationParameterAndValueContainer.<br/>
        /// </summary>
        /// <param name="taskConfigurations"></param>
        /// <returns></returns>
        protected override bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {

            // Periodic-only tasks read nothing extra here and always succeed.
            return true;
        }


        /// <summary>
        /// Save the data of the first page.<br/>
        /// (Not thread safe!)
        /// </summary>
        protected override void SaveDataOfFirstPage()
        {
            // save the page data
            TaskInitialDataConfigurationViewModel taskInitialDataConfVM = this.CurrentPage as TaskInitialDataConfigurationViewModel;
            // This does nothing unless the current page is the initial data configuration page.
            if (taskInitialDataConfVM != null)
            {
                taskInitialDataConfVM.SaveData();
            }


        }


        /// <summary>
        /// Sets the configuration container with additional custom configurations if needed 
        /// </summary>
        /// <param name="addOnTaskConfigurationContainer"></param>
        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // Passes false for all five options of the base helper.
            AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer, false, false, false, false, false);

        }
        /// <summary>
        /// Sets the addon code and other properties
        /// Must be overriden in order to set the following:
        /// _taskCode
        /// _taskType
        /// _taskVersion
        /// </summary>
        protected override void SetAddonCodeAndTaskCode()
        {
            // These values are stored with the task when WriteCommonConfigurations and
            // WriteTaskConfigurations run during saving.
            _taskCode = TASK_CODE;
            _taskType = TASK_TYPE;
            _taskVersion = "1.0.0.14";
        }



        #endregion

        #region --[Pages Creation methods]--------------------------

        /// <summary>
        /// Sets the Visual Elements in case PeriodicOnly is the specified State 
        /// </summary>
        protected override void SetCreatePeriodicOnlyStatePages()
        {
            // Uses the same five false options as SetAddPeriodicRecordsTypeToConfigurations.
            CreatePeriodicOnlyStatePages(false, false, false, false, false);
        }

        /// <summary>
        /// Called when the next button is clicked<br/>
        /// The configurations are: wizardState, clicked page .
        /// actions are executed related to the state and the clicked page.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            // Resets any error or message state left over from the previous step before this step
            // runs. Because the method is async void, any exception, including those rethrown
            // below, is raised on the captured synchronization context and is not returned to the
            // caller.
            this.VisualState = WizardVisualState.DEFAULT;

            try
            {
                switch (_wizardState)
                {
                    //Main configuration page
                    case ExportDataWizardState.TaskInitialDataConfiguration:

                        // The first page is saved before the server call is awaited. Only after
                        // that does the page array advance and the state move to
                        // TriggerConfiguration.
                        SaveDataOfFirstPage();
                        await InitCustomParametersFromServer();

                        // moving the pages array
                        MoveToNextPageInPagesArray();

                        _wizardState = ExportDataWizardState.TriggerConfiguration;
                        this._wizardStateFlow.Push(ExportDataWizardState.TriggerConfiguration);

                        break;
                    // Trigger page
                    case ExportDataWizardState.TriggerConfiguration:

                        // This case only builds the trigger-specific pages and does not set
                        // _wizardState here.
                        CreateTriggerConfigurations();
                        break;
                    // Both the instance flow and the event flow enter this state, so the current
                    // page is tried as each of the two page types.
                    case ExportDataWizardState.SingleConfiguration:
                        FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SingleConfigurationViewModel singleConfVM = this.CurrentPage as FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SingleConfigurationViewModel;
                        FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.EventBaseConfigurationViewModel eventBaseConfVM = this.CurrentPage as FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.EventBaseConfigurationViewModel;
                        if (singleConfVM != null)
                        {
                            // Records whether the user changed the times, and does so before
                            // SaveData stores the page.
                            _needToInitialParams = singleConfVM.GetIsTimesChanged();
                            singleConfVM.SaveData();
                        }
                        else if (eventBaseConfVM != null)
                        {
                            eventBaseConfVM.SaveData();
                        }
                        else
                        {
                            // A current page of any other type stops the step with a translated
                            // pages-flow error.
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        }

                        // A new task builds the components tree with default values. In edit mode
                        // the page array advances directly instead.
                        if (!_isWizardRunningInEditMode)
                        {
                            // initialize the components tree with default values
                            await InitializeComponentsTreeAsync(null);

                        }
                        else
                        {
                            // moving the pages array
                            MoveToNextPageInPagesArray();
                        }

                        // Both branches end in SelectComponents, whose case saves that page and
                        // moves to the template page.
                        _wizardState = ExportDataWizardState.SelectComponents;
                        this._wizardStateFlow.Push(ExportDataWizardState.SelectComponents);

                        break;

                    // The schedule page is saved by calling SaveData through its
                    // SelectPageViewModel<ScheduleTimePeriod> type.
                    case ExportDataWizardState.ScheduleConfigurations:
                        FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.ScheduleConfigurationViewModel scheduleConfVM = this.CurrentPage as FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.ScheduleConfigurationViewModel;
                        if (scheduleConfVM != null)
                        {
                            (scheduleConfVM as SelectPageViewModel<ScheduleTimePeriod>).SaveData();
                        }
                        else
                        {
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        }

                        // The next execution is computed after the schedule has been saved and
                        // before the data interval page becomes current.
                        FindNextExecutionForDataIntervalPage();
                        // moving the pages array
                        MoveToNextPageInPagesArray();

                        _wizardState = ExportDataWizardState.ScheduleDataSaveingPeriod;
                        this._wizardStateFlow.Push(ExportDataWizardState.ScheduleDataSaveingPeriod);

                        break;

                    // Second page of the schedule flow. After it is saved, the flow joins the same
                    // new-task and edit-mode branches used by SingleConfiguration.
                    case ExportDataWizardState.ScheduleDataSaveingPeriod:
                        FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.DataIntervalConfigurationViewModel dataSaveConfVM = this.CurrentPage as FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.DataIntervalConfigurationViewModel;
                        if (dataSaveConfVM != null)
                        {
                            dataSaveConfVM.SaveData();
                        }
                        else
                        {
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        }

                        if (!_isWizardRunningInEditMode)
                        {
                            // initialize the components tree with default values
                            await InitializeComponentsTreeAsync(null);

                        }
                        else
                        {
                            // moving the pages array
                            MoveToNextPageInPagesArray();
                        }

                        _wizardState = ExportDataWizardState.SelectComponents;
                        this._wizardStateFlow.Push(ExportDataWizardState.SelectComponents);

                        break;
                    // Here the state is pushed before the array moves. The move is from the select
                    // components page to the template configuration page.
                    case ExportDataWizardState.SelectComponents:

                        SelectComponentsPageViewModel selectComponentsVM = this.CurrentPage as SelectComponentsPageViewModel;
                        if (selectComponentsVM != null)
                        {
                            selectComponentsVM.SaveData();
                        }
                        else
                        {
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        }

                        _wizardState = ExportDataWizardState.CustomTaskConfiguration;
                        this._wizardStateFlow.Push(ExportDataWizardState.CustomTaskConfiguration);

                        // moving the pages array:
                        // from select componenet (last parameters page) -> template configuration page
                        MoveToNextPageInPagesArray();

                        break;

                    // Template configuration page
                    case ExportDataWizardState.CustomTaskConfiguration:

                        // Nothing is saved from the template page in this step. The template
                        // values written later are read from _basedOnTemplateDataContainer, the
                        // object this page was given.
                        _wizardState = ExportDataWizardState.Notifications;
                        this._wizardStateFlow.Push(ExportDataWizardState.Notifications);

                        // moving the pages array
                        MoveToNextPageInPagesArray();

                        break;

                    // This is the last page. After the notifications are saved, task creation
                    // starts and the call is not awaited.
                    case ExportDataWizardState.Notifications:

                        NotificationsWindowViewModel notificationsVM = this.CurrentPage as NotificationsWindowViewModel;

                        if (notificationsVM != null)
                        {
                            notificationsVM.SaveData();
                        }
                        else
                        {
                            throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                        }
                        // try add new task
                        this.CreateNewTaskAsync();


                        break;
                    // OnWizardClose reports Finished only for this state.
                    case ExportDataWizardState.SelfClosingWizard:
                        this.OnWizardClose();
                        break;

                }
            }
            catch
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Create base waveform configuration page.
        /// </summary>
        protected override void CreateInstanceBaseConfigurationFlow()
        {
            // Assumes Pages already holds at least two entries, and marks the one at index 1 as
            // NextPage.
            this.Pages[1].PageLocation = WizardPageLocation.NextPage;

            FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SingleConfigurationViewModel singleConfigurationConfVM = new SingleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, true, true);
            singleConfigurationConfVM.PageType = PageStepType.Configuration;

            // The edit flag decides whether this page is marked LastPage or FirstPage.
            if (_isWizardRunningInEditMode)
            {
                singleConfigurationConfVM.PageLocation = WizardPageLocation.LastPage;
            }
            else
            {
                singleConfigurationConfVM.PageLocation = WizardPageLocation.FirstPage;
            }
            // The pages are appended in this order: single configuration, select components,
            // template configuration, notifications.
            this.Pages.Add(singleConfigurationConfVM);

            // Select Components page
            CreateComponentsPage();

            // Template configuration page
            CreateTemplateCofigurationPage();

            // Notifications page
            CreateNotificationsPage(false, Visibility.Visible);

            // next page is last page, so set next button to finish
            this.CurrentPage.PageLocation = WizardPageLocation.NextPage;

            // set the current page
            CurrentPage = singleConfigurationConfVM;
            // Uses the SingleConfiguration state, so MoveToNextPage saves this page through its
            // SingleConfigurationViewModel branch.
            _wizardState = ExportDataWizardState.SingleConfiguration;
            this._wizardStateFlow.Push(ExportDataWizardState.SingleConfiguration);
        }

        /// <summary>
        /// Create base event waveform configuration page.
        /// </summary>
        protected override void CreateEventBaseConfigurationFlow()
        {
            // Sending request to get date and time info
            VisualState = WizardVisualState.Message;
            // The request message is shown only while InitData runs, and is then cleared along
            // with the visual state.
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");


            // InitData receives the edit flag, so an existing task can load its event settings
            // into the page.
            EventBaseEventsViewModel eventTimeConfVM = new EventBaseEventsViewModel(_wizardDataSource, false, true);
            eventTimeConfVM.InitData(_isWizardRunningInEditMode);

            VisualState = WizardVisualState.DEFAULT;
            NotificationMessage = "";
            // Add the page
            if (_isWizardRunningInEditMode)
            {
                eventTimeConfVM.PageLocation = WizardPageLocation.LastPage;
            }
            else
            {
                eventTimeConfVM.PageLocation = WizardPageLocation.FirstPage;
            }
            eventTimeConfVM.PageType = PageStepType.Configuration;
            // Unlike the instance flow, this page becomes current before the components, template
            // and notifications pages are appended. The outgoing page is marked NextPage first.
            this.Pages.Add(eventTimeConfVM);
            // next page is last page, so set next button to finish
            this.CurrentPage.PageLocation = WizardPageLocation.NextPage;

            // set the current page
            this.CurrentPage = eventTimeConfVM;

            // Select Components page
            CreateComponentsPage();

            // Template configuration page
            CreateTemplateCofigurationPage();

            // Notifications page
            CreateNotificationsPage(false, Visibility.Visible);

            // Uses the same SingleConfiguration state as the instance flow, so the same
            // MoveToNextPage case handles the next step.
            _wizardState = ExportDataWizardState.SingleConfiguration;
            this._wizardStateFlow.Push(ExportDataWizardState.SingleConfiguration);

        }
        /// <summary>
        /// Create base schedule configuration page.
        /// </summary>
        protected override void CreateScheduleBaseConfigurationFlow()
        {
            // Add the schedule time interval period page
            ScheduleConfigurationViewModel scheduleConfVM = new ScheduleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            // The schedule page's edit flag decides between LastPage and FirstPage, in the same
            // way as in the other flows.
            if (_isWizardRunningInEditMode)
            {
                scheduleConfVM.PageLocation = WizardPageLocation.LastPage;
            }
            else
            {
                scheduleConfVM.PageLocation = WizardPageLocation.FirstPage;
            }
            scheduleConfVM.PageType = PageStepType.Configuration;
            // The outgoing page is marked NextPage before the schedule page replaces it as the
            // current page.
            this.Pages.Add(scheduleConfVM);
            // next page is not the last one, so set next button to next
            this.CurrentPage.PageLocation = WizardPageLocation.NextPage;
            this.CurrentPage = scheduleConfVM;

            // Add the schedule data saveing interval page.
            FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.DataIntervalConfigurationViewModel dataSaveConfVM = new DataIntervalConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            dataSaveConfVM.PageType = PageStepType.Configuration;
            // The data interval page is always marked LastPage. The order of pages is schedule,
            // data interval, select components, template configuration, notifications.
            dataSaveConfVM.PageLocation = WizardPageLocation.LastPage;
            this.Pages.Add(dataSaveConfVM);

            // Select components
            CreateComponentsPage();

            // Template configuration page
            CreateTemplateCofigurationPage();

            // Notifications
            CreateNotificationsPage(false, Visibility.Visible);

            // Steps then run ScheduleConfigurations, ScheduleDataSaveingPeriod, SelectComponents,
            // CustomTaskConfiguration and Notifications, in that order.
            _wizardState = ExportDataWizardState.ScheduleConfigurations;
            this._wizardStateFlow.Push(ExportDataWizardState.ScheduleConfigurations);
        }
        #endregion

        #region --[Create New Task]--------------------------------
        /// <summary>
        /// The backgroundWorker DoWork method.<br/>
        /// Parse the pages result, save it in configurations in the database via the 
        /// task provider (parameters container) and after that call to the provider 
        /// method TryCrateNewTask, thats sends a request to binar protocol to try
        /// to create the task (all this in the client side).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void worker_DoWorkTryAddNewTask(object sender, DoWorkEventArgs e)
        {
            // Task.Delay(0) returns a task that is already complete, so the rest of the body runs
            // synchronously before the handler returns.
            await Task.Delay(0);
            try
            {
                // Two containers are filled: one for creating or updating the task and one for
                // running-time settings. The template values go into both.
                ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer = new ConfigurationParameterAndValueContainer();
                ConfigurationParameterAndValueContainer runningTimeTaskConfigurationContainer = new ConfigurationParameterAndValueContainer();

                // Write the common configurations
                WriteCommonConfigurations(addNewTaskConfigurationContainer, runningTimeTaskConfigurationContainer, _taskType, _taskVersion, false);

                // The writes run in this order: common, task, running-time, template-specific,
                // then add-on configurations.
                WriteTaskConfigurations(addNewTaskConfigurationContainer, _taskCode, _taskVersion);

                WriteRunningTimeConfigurations(runningTimeTaskConfigurationContainer);

                //configurations related solely to the ExportBasedOnTemplate Task here :
                WriteBaseOnTemplateConfigurations(addNewTaskConfigurationContainer, runningTimeTaskConfigurationContainer);

                // Write the Addon Configurations if needed
                ExportWizardUtils.WriteAddOnConfigurations(addNewTaskConfigurationContainer, runningTimeTaskConfigurationContainer);

                // work have been done sucessfully
                bool isTryCreateNewTaskSuccessfully = false;

                // The edit flag picks update or create, and only the add-new container is passed
                // to either call.
                if (!_isWizardRunningInEditMode)
                {
                    isTryCreateNewTaskSuccessfully = CreateANewTask(addNewTaskConfigurationContainer);
                }
                else
                {                    
                    // In edit mode the same container updates the task that was loaded in the
                    // constructor.
                    isTryCreateNewTaskSuccessfully = UpdateExistingTask(addNewTaskConfigurationContainer);
                }

                // work successed or failed
                _wizardEndedSuccessfully = isTryCreateNewTaskSuccessfully;

            }
            catch
            {
                // work failed
                _wizardEndedSuccessfully = false;
            }
        }


        #endregion

        #region --[Configurations Methods for Edit Mode]--------

        /// <summary>
        /// Invoked after reciving the local configuration from server in an async methos.
        /// The local configuration parameter and value are stored in the wizard data
        /// source ViewModel. In addition, each page loads the values setted in the wizard 
        /// and displays them.
        /// </summary>
        /// <param name="confContainer">container of global task configurations</param>
        protected override void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            // first read the common parameters
            if (!ReadCommonExportTaskConfigurations(confContainer))
            {
                // Failures here only clear _isConfigurationCorrectInEditMode and never set it
                // back. Reading continues, so each later check still runs.
                _isConfigurationCorrectInEditMode = false;
            }

            // get task configurations from container
            ConfigurationParameterAndValueContainer taskConfigurations = null;

            string localContainer = string.Empty;
            // STD_TASK_CONFIGURATIONS holds a nested container as an XML string. If it is missing,
            // taskConfigurations stays null and ReadDataTaskConfigurations receives null.
            if (!confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out localContainer))
            {
                _isConfigurationCorrectInEditMode = false;
            }
            else
            {
                taskConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(localContainer, null);
            }

            // The result of ReadDataTaskConfigurations affects only the correctness flag, which in
            // turn decides whether the custom values below are read.
            if (!ReadDataTaskConfigurations(taskConfigurations))
            {
                _isConfigurationCorrectInEditMode = false;
            }


            // Get custom tasks configurations
            ConfigurationParameterAndValueContainer usedConfigurations = confContainer;

            // A missing STD_TASK_CONFIGURATIONS has already cleared the flag, so
            // taskConfigurations has been assigned from the XML reader whenever this block runs.
            if (_isConfigurationCorrectInEditMode)
            {
                // Base on template configurations
                string basedOnTemplatePayload = string.Empty;
                if (taskConfigurations.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.CONF_Export_Based_OnTemplate_XML_PAYLOAD, FENROBEXType.String_Base64), out basedOnTemplatePayload))
                {
                    // The out argument replaces _basedOnTemplateDataContainer, and the settings
                    // read below are written into the new object. Item1 of the result is the
                    // success flag.
                    var parseResult = BasedOnTemplateXMLUtility.TryParseXML(basedOnTemplatePayload, out _basedOnTemplateDataContainer);

                    if (!parseResult.Item1)
                    {
                        // The whole result tuple is logged, so its text looks like "(False,
                        // <message>)".
                        WriteToLog("Error occured on parsing xml template: \n" + parseResult.ToString(), EventLogEntryType.Warning);
                    }

                }

                // POWER FACTOR DISPLAY MODE
                int powerFactorDisplayMode = 0;
                // The stored int is cast to PowerFactorDisplayModeEnum without any range check. A
                // missing value keeps the container's current mode and only logs a warning.
                if (taskConfigurations.TryGetConfigurationValue<int>(StandardConfigurationEnum.ExportBasedOnTemplate_PowerFactorMode, out powerFactorDisplayMode))
                {
                    _basedOnTemplateDataContainer.PowerFactorDisplayMode = (PowerFactorDisplayModeEnum)powerFactorDisplayMode;
                }
                else
                {
                    WriteToLog("Failed to get POWER FACTOR DISPLAY MODE configuration", EventLogEntryType.Warning);
                }

                // ANGLE MODE
                string angelModeString = null;
                // Angle mode is stored as text and parsed with Enum.TryParse, which accepts a
                // member name or a numeric string. If parsing fails, the current value is kept
                // without logging.
                if (taskConfigurations.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.CONF_ANGLE_MODE, FENROBEXType.String_Base64), out angelModeString))
                {
                    AngleModeEnum angelMode;
                    if (Enum.TryParse(angelModeString, out angelMode))
                    {
                        _basedOnTemplateDataContainer.AngelMode = angelMode;
                    }
                }
                else
                {
                    WriteToLog("Failed to get Angle Mode configuration", EventLogEntryType.Warning);
                }

                // FLAGGING APPROACH
                string flaggingApproachString = null;
                // Flagging approach is read in the same way as angle mode: a missing value logs a
                // warning, and text that does not parse is ignored.
                if (taskConfigurations.TryGetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.CONF_FLAGGING_APPROACH, FENROBEXType.String_Base64), out flaggingApproachString))
                {
                    FlaggingApproachEnum flaggingApproach;
                    if (Enum.TryParse(flaggingApproachString, out flaggingApproach))
                    {
                        _basedOnTemplateDataContainer.FlaggingApproach = flaggingApproach;
                    }
                }
                else
                {
                    WriteToLog("Failed to get Flagging Approach configuration", EventLogEntryType.Warning);
                }

                // triggered component
                bool runOnlyOnTriggeredComponent = true;
                // The default is set again on failure because the out argument has already
                // overwritten the initial true.
                if (!taskConfigurations.TryGetConfigurationValue<bool>(new CustomConfiguration(CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(), FENROBEXType.BOOL), out runOnlyOnTriggeredComponent))
                {
                    runOnlyOnTriggeredComponent = true; 
                }

                // Task trigger 
                _wizardDataSource.RunOnlyOnTriggeredComponent = runOnlyOnTriggeredComponent;
                // The trigger type defaults to TripFlagAndValue and is replaced only when a stored
                // byte is found, which is then cast to StartEventTriggerType.
                StartEventTriggerType eventTriggerType = StartEventTriggerType.TripFlagAndValue;
                byte localEventTriggerType;
                if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out localEventTriggerType))
                {
                    eventTriggerType = (StartEventTriggerType)localEventTriggerType;
                }
                _wizardDataSource.StartEventSelectedValue = eventTriggerType;

                // From here on, global entries are merged into the task container. When the flag
                // is false, usedConfigurations is confContainer itself, so the loop adds nothing.
                usedConfigurations = taskConfigurations;
            }


            // copy all Parameter value pair container's parameters into local conf container.
            foreach (var item in confContainer.GetAllConfigurationsParameterAndValues())
            {
                // Only parameters that are not already present are added, so a task-level value
                // wins over a global value for the same parameter.
                if (!usedConfigurations.Contains(item.ConfigurationParameter))
                {
                    usedConfigurations.Add(item);
                }
            }


            // set the language Settings
            GetLocalizationSettingsOrSetDefault(usedConfigurations);
        }

        #endregion

        #region --[Private Methods]--------------------------------

        /// <summary>
        /// Converts the data source trigger type to the add-on trigger type.
        /// </summary>
        /// <param name="triggerType"></param>
        /// <returns></returns>
        private FENROBEX.AddOn.TaskUI.AddOnView.Enums.TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(TriggerType triggerType)
        {
            // Maps the wizard's trigger type to the add-on view's trigger type. Both Periodic and
            // PeriodicAndOnAlarm become Schedule, and any other value throws
            // NotSupportedException.
            switch (triggerType)
            {
                case TriggerType.NoTrigger:
                    return AddOn.TaskUI.AddOnView.Enums.TaskTriggerType.None;
                case TriggerType.OnAlarm:
                    return AddOn.TaskUI.AddOnView.Enums.TaskTriggerType.EventBase;
                case TriggerType.Periodic:
                    return AddOn.TaskUI.AddOnView.Enums.TaskTriggerType.Schedule;
                case TriggerType.PeriodicAndOnAlarm:
                    return AddOn.TaskUI.AddOnView.Enums.TaskTriggerType.Schedule;
                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        /// <summary>
        /// Creates the template configuration page.
        /// </summary>
        private void CreateTemplateCofigurationPage()
        {
            // The page receives the current _basedOnTemplateDataContainer reference and is always
            // marked LastPage.
            TemplateConfigurationPageViewModel templatePage = new TemplateConfigurationPageViewModel(_basedOnTemplateDataContainer, _isWizardRunningInEditMode);
            templatePage.PageType = PageStepType.Configuration;
            templatePage.PageLocation = WizardPageLocation.LastPage;
            this.Pages.Add(templatePage);
        }

        /// <summary>
        /// Writes each template setting, with the same parameter and value, into both the add-new
        /// container and the running-time container.
        /// </summary>
        private void WriteBaseOnTemplateConfigurations(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer, ConfigurationParameterAndValueContainer runningTimeTaskConfigurationContainer)
        {
            // The XML payload is serialised once and the same string is written to both
            // containers. In edit mode, TryParseXML reads it back.
            string payload = _basedOnTemplateDataContainer.ToXmlStr();

            
            // power factor display mode
            addNewTaskConfigurationContainer.AddParamWithValue<int>(StandardConfigurationEnum.ExportBasedOnTemplate_PowerFactorMode, (int)_basedOnTemplateDataContainer.PowerFactorDisplayMode);
            // Power factor mode is written as an int, which matches the int read in
            // FillDataSourceWithConfigurations.
            runningTimeTaskConfigurationContainer.AddParamWithValue<int>(StandardConfigurationEnum.ExportBasedOnTemplate_PowerFactorMode, (int)_basedOnTemplateDataContainer.PowerFactorDisplayMode);

            // angle
            addNewTaskConfigurationContainer.AddParamWithValue<AngleModeEnum>(CustomConfigurationEnum.CONF_ANGLE_MODE.ToString(), FENROBEXType.String_Base64, _basedOnTemplateDataContainer.AngelMode);
            // The enum value is stored with type String_Base64, and edit mode reads it back as a
            // string and parses it with Enum.TryParse.
            runningTimeTaskConfigurationContainer.AddParamWithValue<AngleModeEnum>(CustomConfigurationEnum.CONF_ANGLE_MODE.ToString(), FENROBEXType.String_Base64, _basedOnTemplateDataContainer.AngelMode);

            // flagging approach
            addNewTaskConfigurationContainer.AddParamWithValue<FlaggingApproachEnum>(CustomConfigurationEnum.CONF_FLAGGING_APPROACH.ToString(), FENROBEXType.String_Base64, _basedOnTemplateDataContainer.FlaggingApproach);
            // Flagging approach is stored the same way as angle mode and is read back by the same
            // string-then-parse path.
            runningTimeTaskConfigurationContainer.AddParamWithValue<FlaggingApproachEnum>(CustomConfigurationEnum.CONF_FLAGGING_APPROACH.ToString(), FENROBEXType.String_Base64, _basedOnTemplateDataContainer.FlaggingApproach);

            // base on template payload
            addNewTaskConfigurationContainer.AddParamWithValue<string>(CustomConfigurationEnum.CONF_Export_Based_OnTemplate_XML_PAYLOAD.ToString(), FENROBEXType.String_Base64, payload);
            runningTimeTaskConfigurationContainer.AddParamWithValue<string>(CustomConfigurationEnum.CONF_Export_Based_OnTemplate_XML_PAYLOAD.ToString(), FENROBEXType.String_Base64, payload);
        }
        #endregion

    }
}
