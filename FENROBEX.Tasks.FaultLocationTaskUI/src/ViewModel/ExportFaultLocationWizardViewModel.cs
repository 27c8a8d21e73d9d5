/*
 * Drives a step-by-step wizard that configures a fault location export task. It then sends the
 * task to the server as a new task or as an update. The wizard keeps an ordered Pages list and a
 * state machine: MoveToNextPage switches on _wizardState, saves the current page, appends or
 * reuses pages, and pushes the next state onto _wizardStateFlow, while MoveToPrevoiusPage pops it.
 * Pages after the trigger page depend on the trigger type (Event, Instance or Schedule). In edit
 * mode a stored configuration is read back into the data source and into one shared
 * FaultDataContainer. CreateNewTaskAsync serializes both into configuration containers when the
 * wizard finishes.
 */
#region

using FENROBEX.CommonUI.ExportWizard.Data;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages;
using FENROBEX.CommonUI.Enums;

using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroup;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Translator;
using TelroLor;
using Impedance = FENROBEX.Tasks.ExportFaultLocationCommon.Data.Impedance;
using StandardConfigurations = FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum;
using FENROBEX.Data.Configurations;

#endregion

namespace FENROBEX.Tasks.FaultLocationTaskUI.ViewModel
{
    /// <summary>
    /// Builds on ExportWizardCommonViewModel, whose fields (_wizardDataSource, _binaryRequest,
    /// _xmlRequest, _currentLanguage, _isWizardRunningInEditMode, _notificationsWindow,
    /// _dispatcher) hold the state that the page-building methods here share.
    /// </summary>
    public class ExportFaultLocationWizardViewModel : ExportWizardCommonViewModel
    {
        private const string DEFAULT_LANGUAGE = "en-US";
        /// <summary>
        /// Pages[0] is always the task-name page, because it is the first page added by
        /// InitFirstPage or DoCreateFirstPage.
        /// </summary>
        private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
        /// <summary>
        /// The trigger-type page is appended right after the task-name page, so it sits at index 1;
        /// the first trigger-specific page is expected at index 2.
        /// </summary>
        private const int INDEX_OF_TASK_TRIGGER_PAGE = 1;
        /// <summary>
        /// Joined with GetAsseblyFolder() to form LocalDefaultLanguageAssemblyPath.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.FaultLocationMessages.dll";
        /// <summary>
        /// Returned as-is by LocalDefaultLanguageResourcePath.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.FaultLocationMessages.Messages.FaultLocation.xml";

        #region fields

        /// <summary>
        /// The step MoveToNextPage acts on next. IsOnLastPage also reads it, and OnWizardClose
        /// checks it to tell success from cancel.
        /// </summary>
        protected ExportReportWizardState _wizardState;

        /// <summary>
        /// History of the states reached, with ExportTaskName at the bottom. MoveToPrevoiusPage
        /// pops the top and peeks the new top. Stack.Peek throws InvalidOperationException when the
        /// stack is empty, so going back relies on that bottom entry.
        /// </summary>
        private Stack<ExportReportWizardState> _wizardStateFlow;

        /// <summary>
        /// _taskType, _taskVersion and _taskAddOnCode are only stored by the constructor and later
        /// written into the request by CreateNewTaskAsync.
        /// </summary>
        private string _taskType;
        private string _taskVersion;
        private string _taskAddOnCode;

        /// <summary>
        /// Kept so that the ExportReportAndNotificationsConfiguration step can replace the
        /// components page's CurrentWorkspace to suit the chosen algorithm.
        /// </summary>
        private SelectComponentsPageViewModel _componentsVM;
        /// <summary>
        /// Built once and reused. CreateEventsRecordsPage checks whether this instance is already
        /// in Pages before adding it again.
        /// </summary>
        private EventsRecordsEventsViewModel _eventsRecordsVM;
        /// <summary>
        /// Set each time CreateSelectFaultLocationMethodPage builds a configuration page.
        /// </summary>
        private FaultLocationConfigurationViewModel _selectVM;
        #endregion

        /// <summary>
        /// One instance shared by reference: the fault location configuration page edits it,
        /// ReadReportTaskConfigurations fills it from a stored configuration, and
        /// FillFaultConfigurations writes it out. Code here that calls LineImpedances.First()
        /// relies on the list holding at least one impedance.
        /// </summary>
        private FENROBEX.Tasks.ExportFaultLocationCommon.Data.FaultDataContainer _faultConfigurationContainer = new FENROBEX.Tasks.ExportFaultLocationCommon.Data.FaultDataContainer();

        #region ctor

        /// <summary>
        /// Order matters: the language is settled first because InitializeLanguageManager uses
        /// _currentLanguage, and the data source must exist before InitInitialConfiguration fills
        /// it. An empty initialConf skips configuration reading and counts as a successful start.
        /// </summary>
        public ExportFaultLocationWizardViewModel(string initialConf, string taskType, string taskVersion, string taskAddOnCode, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // If the configuration names no language, the inherited _currentLanguage value is
            // kept.
            string languageSTR = GetLanguageSTRFromConf(initialConf);
            if (!String.IsNullOrEmpty(languageSTR))
            {
                this._currentLanguage = languageSTR;
            }

            // initialize language manager singleton.
            this.InitializeLanguageManager(this._currentLanguage);

            this._wizardDataSource = new ExportReportWizardDataSource();
            // Waveform records is the default output type. ReadReportTaskConfigurations replaces
            // it with the stored ExportDataTypes value in edit mode.
            this._wizardDataSource.ExportDataOutputRecordsType = ExportDataRecordsType.WaveformRecords;
            this._binaryRequest = binaryRequest;
            this._xmlRequest = xmlRequest;
            this._isWizardRunningInEditMode = false;
            this._taskType = taskType;
            this._taskVersion = taskVersion;
            this._taskAddOnCode = taskAddOnCode;
            // Starts true so that a wizard opened without any configuration is treated as
            // correctly initialized; TaskInitialDataConfigurationViewModel receives the inverse as
            // its error flag.
            bool settingsInitSuccessfully = true;
            if (!String.IsNullOrEmpty(initialConf))
            {
                settingsInitSuccessfully = this.InitInitialConfiguration(initialConf);
                if (settingsInitSuccessfully)
                {
                    this.VisualState = WizardVisualState.Normal;
                    this.NotificationMessage = "";
                }
            }
            // InitFirstPage runs only while _isWizardRunningInEditMode is still false at this
            // point.
            if (!this._isWizardRunningInEditMode)
            {
                this.InitFirstPage(settingsInitSuccessfully);
            }
        }

        /// <summary>
        /// Builds the task-name page and the trigger page for a new task, then rewinds to page 0.
        /// In the edit-mode branch, states pushed while building are discarded by
        /// MoveToTheFirstPage, which clears the stack back to a single ExportTaskName entry.
        /// </summary>
        private void InitFirstPage(bool confInitSuccessfully)
        {

            // The stack is created lazily because DoCreateFirstPage may also create it, and either
            // path can come first.
            if (this._wizardStateFlow == null)
            {
                this._wizardStateFlow = new Stack<ExportReportWizardState>();
            }
            // The third argument is the inverse of the success flag, so a failed configuration
            // read makes the page start in its error form.
            TaskInitialDataConfigurationViewModel tdcvm = new TaskInitialDataConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, !confInitSuccessfully, this._binaryRequest, this._xmlRequest, false, false);
            this.Pages.Add(tdcvm);
            tdcvm.PageLocation = WizardPageLocation.CurrentPage;
            tdcvm.PageType = PageStepType.None;//not counted in the wizard steps.
            this.CurrentPage = tdcvm;

            // The task-name state is pushed here and pushed again by MoveToTheFirstPage after a
            // Clear, so the stack ends with exactly one ExportTaskName entry.
            this._wizardState = ExportReportWizardState.ExportTaskName;
            this._wizardStateFlow.Push(ExportReportWizardState.ExportTaskName);

            if (!this._isWizardRunningInEditMode)
            {
                this.CreateTriggerTypePage();
            }
            else
            {
                this.CreateWizardPagesOnEditMode();
                this.VisualState = WizardVisualState.Normal;
                this.NotificationMessage = "";
            }

            this.MoveToTheFirstPage();
        }

        /// <summary>
        /// Appends the trigger-type page at index 1 as the next page. The add goes through
        /// _dispatcher.Invoke so that the Pages collection is changed on the dispatcher's thread.
        /// </summary>
        protected override void CreateTriggerTypePage()
        {
            this.LoadTaskTriggerTypes();
            TriggerTypeSelectionViewModel TriggerTypeSelection = new TriggerTypeSelectionViewModel(_wizardDataSource, _isWizardRunningInEditMode);
            // Hides the run-only-on-event-triggered-component option, so this task does not offer
            // it.
            TriggerTypeSelection.IsRunOnlyOnEventTriggeredComponentVisible = false;
            TriggerTypeSelection.PageType = PageStepType.Configuration;
            TriggerTypeSelection.PageLocation = WizardPageLocation.NextPage;
            this._dispatcher.Invoke(new Action(() => this.Pages.Add(TriggerTypeSelection)));
        }

        /// <summary>
        /// Resets navigation to the task-name page: the state stack shrinks to [ExportTaskName],
        /// and any other current page is moved back to NextPage so that it shows as ahead of the
        /// user.
        /// </summary>
        private void MoveToTheFirstPage()
        {
            this._wizardStateFlow.Clear();
            this._wizardState = ExportReportWizardState.ExportTaskName;
            this._wizardStateFlow.Push(this._wizardState);
            if (this.CurrentPage != null && this.CurrentPage != this.Pages[0])
            {
                this.CurrentPage.PageLocation = WizardPageLocation.NextPage;
            }
            this.CurrentPage = this.Pages[ExportFaultLocationWizardViewModel.INDEX_OF_TASK_TAKSNAME_PAGE];
            this.CurrentPage.PageLocation = WizardPageLocation.CurrentPage;
        }

        /// <summary>
        /// Event flow: adds the events page as the current page, followed by the fault method and
        /// components pages and no records-type page. Resulting order: [name, trigger, events,
        /// fault method, components], with notifications appended later by the caller.
        /// </summary>
        private void CreateEventBaseConfiguration()
        {
            // Busy is shown around InitData because that call sends a request to the server and
            // runs before the page is shown.
            this.VisualState = WizardVisualState.Busy;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            EventBaseEventsViewModel EventBaseEvents = new EventBaseEventsViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, false);
            EventBaseEvents.InitData(this._isWizardRunningInEditMode);
            this.VisualState = WizardVisualState.Normal;
            this.NotificationMessage = "";

            EventBaseEvents.PageLocation = WizardPageLocation.CurrentPage;
            EventBaseEvents.PageType = PageStepType.Configuration;

            this.Pages.Add(EventBaseEvents);

            //update current page.
            this.CurrentPage.PageLocation = WizardPageLocation.OldPage;
            this.CurrentPage = EventBaseEvents;

            // false leaves out the records-type selection page, so the Event flow goes from
            // components straight to notifications.
            this.CreateComponentsParametersReportAndRecordSelectionPages(false);
            // The state is pushed after the pages exist, so the next Next press saves the events
            // page under ExportConfigurationPage.
            this._wizardState = ExportReportWizardState.ExportConfigurationPage;
            this._wizardStateFlow.Push(ExportReportWizardState.ExportConfigurationPage);
        }

        /// <summary>
        /// Keeps the created page in _componentsVM so its workspace can be replaced after the fault
        /// location method is chosen.
        /// </summary>
        protected override void CreateComponentsPage()
        {
            SelectComponentsPageViewModel selectComponentsVM = new SelectComponentsPageViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, false);
            selectComponentsVM.PageType = PageStepType.Configuration;
            selectComponentsVM.PageLocation = WizardPageLocation.NextPage;
            this.Pages.Add(selectComponentsVM);

            this._componentsVM = selectComponentsVM;
        }

        /// <summary>
        /// Order matters: the fault method page comes before the components page, because the
        /// components workspace depends on the chosen algorithm. The records-type page is added
        /// only for the Instance and Schedule flows.
        /// </summary>
        private void CreateComponentsParametersReportAndRecordSelectionPages(bool createRecordSelection = true)
        {
            this.CreateSelectFaultLocationMethodPage();
            this.CreateComponentsPage();

            if (createRecordSelection)
            {
                this.CreateRecordsSelectionPages();
            }
        }

        private void CreateSelectFaultLocationMethodPage()
        {
            // Passes the shared _faultConfigurationContainer, so the page's edits reach
            // FillFaultConfigurations directly. The second argument is true only for a new task.
            FaultLocationConfigurationViewModel waveformConfigurationVM = new FaultLocationConfigurationViewModel(_faultConfigurationContainer, !this._isWizardRunningInEditMode, this._wizardDataSource);
            _selectVM = waveformConfigurationVM;
            waveformConfigurationVM.PageType = PageStepType.Configuration;
            waveformConfigurationVM.PageLocation = WizardPageLocation.NextPage;
            this.Pages.Add(waveformConfigurationVM);
        }

        /// <summary>
        /// The ExportRecordsType step reads this page's SelectedValue to set
        /// ExportDataOutputRecordsType.
        /// </summary>
        protected void CreateRecordsSelectionPages()
        {
            RecordsTypesSelectionViewModelData recordsTypesSelectionVM =
                new RecordsTypesSelectionViewModelData(this._wizardDataSource, _isWizardRunningInEditMode, false);
            recordsTypesSelectionVM.PageType = PageStepType.Configuration;
            recordsTypesSelectionVM.PageLocation = WizardPageLocation.NextPage;
            this.Pages.Add(recordsTypesSelectionVM);

        }
        #endregion

        #region configuration methods

        /// <summary>
        /// Instance flow: marks the trigger page at index 1 as passed, then makes a
        /// single-configuration page current. Resulting order: [name, trigger, single
        /// configuration, fault method, components, records type].
        /// </summary>
        private void CreateInstanceBaseConfigurationFlow()
        {
            this.Pages[1].PageLocation = WizardPageLocation.OldPage;
            SingleConfigurationViewModel instanceBasedConfiguration = new SingleConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, true, true);
            instanceBasedConfiguration.PageType = PageStepType.Configuration;
            instanceBasedConfiguration.PageLocation = WizardPageLocation.CurrentPage;
            this.Pages.Add(instanceBasedConfiguration);

            // Pages are appended before CurrentPage is switched, so the trigger page is still the
            // current one while the rest of the flow is built.
            this.CreateComponentsParametersReportAndRecordSelectionPages(true);

            this.CurrentPage.PageLocation = WizardPageLocation.OldPage;
            this.CurrentPage = instanceBasedConfiguration;

            this._wizardState = ExportReportWizardState.ExportConfigurationPage;
            this._wizardStateFlow.Push(ExportReportWizardState.ExportConfigurationPage);
        }

        /// <summary>
        /// Schedule flow: the schedule page becomes current, followed by the data-interval page and
        /// then the fault method, components and records-type pages. The state pushed is
        /// ExportScheduleConfiguration, not ExportConfigurationPage.
        /// </summary>
        private void CreateScheduleBaseConfigurationFlow()
        {
            ScheduleConfigurationViewModel scheduleConfiguration = new ScheduleConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode);
            scheduleConfiguration.PageLocation = WizardPageLocation.CurrentPage;
            scheduleConfiguration.PageType = PageStepType.Configuration;
            this.Pages.Add(scheduleConfiguration);

            this.CurrentPage.PageLocation = WizardPageLocation.OldPage;
            this.CurrentPage = scheduleConfiguration;

            DataIntervalConfigurationViewModel dataInterval = new DataIntervalConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode);
            dataInterval.PageType = PageStepType.Configuration;
            dataInterval.PageLocation = WizardPageLocation.NextPage;
            this.Pages.Add(dataInterval);

            this.CreateComponentsParametersReportAndRecordSelectionPages(true);

            this._wizardState = ExportReportWizardState.ExportScheduleConfiguration;
            this._wizardStateFlow.Push(ExportReportWizardState.ExportScheduleConfiguration);
        }

        /// <summary>
        /// Rebuilds every page for a stored task from the trigger type already read into the data
        /// source. A Dependency or unknown trigger adds only the trigger page and the closing
        /// pages. An events-records page is added when the stored output type is EventsRecords, and
        /// the notifications page comes last.
        /// </summary>
        private void CreateWizardPagesOnEditMode()
        {
            this.CreateTriggerTypePage();

            this._wizardState = ExportReportWizardState.ExportTaskTriggerType;
            this._wizardStateFlow.Push(ExportReportWizardState.ExportTaskTriggerType);

            // events should be loaded from server because to create the next page.
            this.GetCustomeEventsFromServer();

            // The data source already holds the stored trigger type, so the matching flow is built
            // at once rather than after the user presses Next.
            switch (this._wizardDataSource.TriggerType)
            {
                case TriggerType.Event:
                    this.CreateEventBaseConfiguration();
                    break;
                case TriggerType.Instance:
                    this.CreateInstanceBaseConfigurationFlow();
                    break;
                case TriggerType.Schedule:
                    this.CreateScheduleBaseConfigurationFlow();
                    break;
            }
            
            if (this._wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventsRecords)
            {
                this._eventsRecordsVM = new EventsRecordsEventsViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, false);
                this._eventsRecordsVM.InitData(this._isWizardRunningInEditMode);
                this._eventsRecordsVM.PageType = PageStepType.Configuration;
                this._eventsRecordsVM.PageLocation = WizardPageLocation.NextPage;
                this.Pages.Add(this._eventsRecordsVM);
            }
            this.CreateReportParametersAndNotificationsPages(true);
        }
        /// <summary>
        /// Points at the message assembly file inside the folder returned by GetAsseblyFolder.
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                return System.IO.Path.Combine(this.GetAsseblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }

        /// <summary>
        /// Takes the CodeBase of the assembly that defines ExportReportWizardDataSource, turns the
        /// file URI into a local path, and returns its directory. The folder is therefore that
        /// assembly's folder, not necessarily this one's.
        /// </summary>
        protected string GetAsseblyFolder()
        {
            return System.IO.Path.GetDirectoryName((new Uri(Assembly.GetAssembly(typeof(ExportReportWizardDataSource)).CodeBase)).LocalPath);
        }

        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        /// <summary>
        /// The Messages subfolder next to that same assembly.
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            get { return Path.Combine(this.GetAsseblyFolder(), "Messages"); }
        }

        protected override string TaskUIPath
        {
            get { return this.GetAsseblyFolder(); }
        }

        /// <summary>
        /// Second half of the first-page setup, called after DoCreateFirstPage has added page 0. It
        /// ends with MoveToTheFirstPage, so any states pushed while building edit-mode pages are
        /// cleared and navigation starts at the task-name page.
        /// </summary>
        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            if (!this._isWizardRunningInEditMode)
            {
                this.CreateTriggerTypePage();
            }
            else
            {
                this.CreateWizardPagesOnEditMode();
            }

            this.MoveToTheFirstPage();
        }

        /// <summary>
        /// Adds the task-name page as current and seeds the state stack with ExportTaskName. Unlike
        /// InitFirstPage, its error flag comes from _isConfigurationCorrectInEditMode, which
        /// FillDataSourceWithConfigurations sets.
        /// </summary>
        protected override void DoCreateFirstPage()
        {
            TaskInitialDataConfigurationViewModel tdcvm = new TaskInitialDataConfigurationViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, !this._isConfigurationCorrectInEditMode, this._binaryRequest, this._xmlRequest, false, false);
            this.Pages.Add(tdcvm);
            tdcvm.PageLocation = WizardPageLocation.CurrentPage;
            tdcvm.PageType = PageStepType.None;//not counted in the wizard steps.

            // A previously current page is moved back to NextPage so that only the new task-name
            // page is marked current.
            if (this.CurrentPage != null && this.CurrentPage != tdcvm)
            {
                this.CurrentPage.PageLocation = WizardPageLocation.NextPage;
            }
            this.CurrentPage = tdcvm;

            this._wizardState = ExportReportWizardState.ExportTaskName;
            if (this._wizardStateFlow == null)
            {
                this._wizardStateFlow = new Stack<ExportReportWizardState>();
            }
            this._wizardStateFlow.Push(ExportReportWizardState.ExportTaskName);
        }
        /// <summary>
        /// Reads a stored task back into the wizard. It first reads the common export settings,
        /// then the task-specific block, which is stored as a single XML string and parsed into its
        /// own container. Every read is attempted even after an earlier one fails; any failure just
        /// clears _isConfigurationCorrectInEditMode.
        /// </summary>
        protected override void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            // Set first, so that each failed read below leaves it false.
            this._isConfigurationCorrectInEditMode = true;

            if (!this.ReadCommonExportTaskConfigurations(confContainer))
            {
                this._isConfigurationCorrectInEditMode = false;
            }

            string reportParamsInOneString;
            ConfigurationParameterAndValueContainer taskConfigurations = null;
            if (!confContainer.TryGetConfigurationValue<string>(StandardConfigurations.STD_TASK_CONFIGURATIONS, out reportParamsInOneString))
            {
                this._isConfigurationCorrectInEditMode = false;
            }
            else
            {
                // The task settings are nested inside STD_TASK_CONFIGURATIONS as one string, so
                // they are parsed into a second container before the report, localization and
                // start-event values are read from it.
                taskConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(reportParamsInOneString);
            }

            if (!this.ReadReportTaskConfigurations(taskConfigurations))
            {
                this._isConfigurationCorrectInEditMode = false;
            }

            this.GetLocalizationSettingsOrSetDefault(taskConfigurations);

            // The start-event trigger is stored as a byte and cast back to StartEventTriggerType.
            // When the key is absent, the default All is used.
            byte startEventTriggerType;
            StartEventTriggerType eventStartTriggerType = StartEventTriggerType.All;
            if (taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurations.STD_TASK_START_EVENT_TRIGGER_TYPE, out startEventTriggerType))
            {
                eventStartTriggerType = (StartEventTriggerType)startEventTriggerType;
            }
            this._wizardDataSource.StartEventSelectedValue = eventStartTriggerType;

        }




        /// <summary>
        /// Reads the events-records settings from a nested container. The pre margin, post margin
        /// and selected events are all required; the first one missing returns false, and values
        /// read before it stay written into EventRecordsSelectedEvents.
        /// </summary>
        private bool ReadTaskEvents(ConfigurationParameterAndValueContainer eventsContainer)
        {
            long eventPreMarginValMicroSeconds;
            if (eventsContainer.TryGetConfigurationValue<long>(StandardConfigurations.PreMargin, out eventPreMarginValMicroSeconds))
            {
                // The stored long is passed straight to PQZTimeSpan with no conversion here.
                this._wizardDataSource.EventRecordsSelectedEvents.PreEventMargin = new PQZTimeSpan(eventPreMarginValMicroSeconds);
            }
            else
            {
                return false;
            }

            long eventPostMarginValMicroSeconds;
            if (eventsContainer.TryGetConfigurationValue<long>(StandardConfigurations.PostMargin, out eventPostMarginValMicroSeconds))
            {
                this._wizardDataSource.EventRecordsSelectedEvents.PostEventMargin = new PQZTimeSpan(eventPostMarginValMicroSeconds);
            }
            else
            {
                return false;
            }

            string selectedEventsInOneString;
            if (eventsContainer.TryGetConfigurationValue<string>(StandardConfigurations.STD_TASK_SELECTED_EVENTS, out selectedEventsInOneString))
            {
                List<FENROBEX.Data.Events.Enums.EventClass> standardEvents;
                List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> customEvents;
                // The stored string holds both standard event classes and custom events, which
                // come back as (EventClass, uint) pairs.
                FENROBEX.Data.Events.EventXMLUtility.ReadEventsAndCustomEVents(selectedEventsInOneString, out standardEvents, out customEvents);
                this._wizardDataSource.EventRecordsSelectedEvents.SelectedEvents = standardEvents;
                this._wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents = customEvents;
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the task-specific block into the data source and into
        /// _faultConfigurationContainer. ExportDataTypes, wait time and electrical mapping are
        /// required, and a missing one returns false. The fault-location keys are read only when an
        /// algorithm code is stored; without one they are skipped.
        /// </summary>
        private bool ReadReportTaskConfigurations(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            
            Dictionary<Guid, SystemElectricalMappingByTime> elementsElectricalMap = null;

            byte exportRecordType;
            if (!taskConfigurations.TryGetConfigurationValue<byte>(StandardConfigurations.ExportDataTypes, out exportRecordType))
            {
                return false;
            }
            this._wizardDataSource.ExportDataOutputRecordsType = (ExportDataRecordsType)exportRecordType;

            if (this._wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventsRecords)
            {
                string eventsParamInOneString;
                // A missing CATSelectedEvents key is accepted. Only a present but incomplete
                // events block makes the read fail.
                if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurations.CATSelectedEvents, out eventsParamInOneString))
                {
                    ConfigurationParameterAndValueContainer eventsFromXML = PQZxmlReader.ReadConfigurationAndValueContainer(eventsParamInOneString);
                    if (!this.ReadTaskEvents(eventsFromXML))
                    {
                        return false;
                    }
                }
            }


            bool bres;
            byte bbres;

            // bres works as "no algorithm code found": it turns false only when the code is read,
            // and the whole fault-location block below runs only in that case.
            bres = true;
            if (taskConfigurations.TryGetConfigurationValue<byte>(
                new CustomConfiguration("FAULT_LOCATION_ALGORITHM_CODE_ID", FENROBEXType.UINT1),
                out bbres))
            {
                bres = false;
                _faultConfigurationContainer.AlgorithType = (AlgorithmType)bbres;

            }

            if (!bres)
            {

                double dres;
                if (taskConfigurations.TryGetConfigurationValue<double>(new CustomConfiguration("FAULT_LOCATION_LINE_LENGTH_ID", FENROBEXType.REAL8), out dres))
                {
                    // The line length goes both to Line_Length and to the first section's
                    // SectionLength, when a first section exists.
                    _faultConfigurationContainer.Line_Length = dres;
                    if (_faultConfigurationContainer.LineImpedances != null && _faultConfigurationContainer.LineImpedances.Count > 0)
                    {
                        _faultConfigurationContainer.LineImpedances.First().SectionLength = dres;
                    }
                }
                if (taskConfigurations.TryGetConfigurationValue<double>(new CustomConfiguration("FAULT_LOCATION_LOCAL_CORRECTION", FENROBEXType.REAL8), out dres))
                {
                    _faultConfigurationContainer.LocationCorrection = dres;
                }

                if (taskConfigurations.TryGetConfigurationValue<double>(new CustomConfiguration("FAULT_LOCATION_LINE_CURRENT_NOMINAL", FENROBEXType.REAL8), out dres))
                {
                    _faultConfigurationContainer.CurrentNominal = dres;
                }



                bool bres2;

                int nLinessection;

                // Reads the measurement points for the chosen algorithm. The four single-source
                // types read one S1 component: a missing ID string stops before the feeder is
                // read, while an unparsable GUID leaves the ID unchanged and still reads the
                // feeder. SIMPLEREACTANCE, COSTA and SWING pass the container and an empty ix
                // string to ParseUtils.ParseDualMeasurementPoints.
                switch (_faultConfigurationContainer.AlgorithType)
                {
                    case AlgorithmType.TWOVOLTAGESOURCES:
                    case AlgorithmType.SINGLEENDSIMPEDANCE:
                    case AlgorithmType.SINGLEENDLUMPEDIMPEDANCE:
                    case AlgorithmType.IMPEDANCEBASED:
                        {
                            string valStr = string.Empty;
                            if (!taskConfigurations.TryGetConfigurationValue<string>(new CustomConfiguration("FAULT_LOCATION_S1_COMPONENT_ID", FENROBEXType.STRING), out valStr))
                            {
                                break;
                            }
                            Guid componentIDValue;
                            if (Guid.TryParse(valStr, out componentIDValue))
                            {
                                _faultConfigurationContainer.SourceMeasurementPoint.ID = componentIDValue;
                            }

                            uint feederVal;
                            if (!taskConfigurations.TryGetConfigurationValue<uint>(new CustomConfiguration("FAULT_LOCATION_S1_COMPONEN_FEEDER_ID", FENROBEXType.UINT4), out feederVal))
                            {
                                break;
                            }
                            _faultConfigurationContainer.SourceMeasurementPoint.Feeder = (uint)feederVal;
                            break;
                        }
                    case AlgorithmType.SIMPLEREACTANCE:
                        {
                            string ix = string.Empty;
                            ParseUtils.ParseDualMeasurementPoints(taskConfigurations, _faultConfigurationContainer, ref ix);
                            break;
                        }
                    case AlgorithmType.COSTA:
                        {
                            string ix = string.Empty;
                            ParseUtils.ParseDualMeasurementPoints(taskConfigurations, _faultConfigurationContainer, ref ix);
                            break;
                        }
                    case AlgorithmType.SWING:
                        {
                            string ix = string.Empty;
                            ParseUtils.ParseDualMeasurementPoints(taskConfigurations, _faultConfigurationContainer, ref ix);
                            break;
                        }
                }


                byte resByte;

                // Fault type and input mode are optional. The input mode applies to the first line
                // section only.
                if (taskConfigurations.TryGetConfigurationValue<byte>(new CustomConfiguration("FAULT_LOCATION_FAULT_TYPE_ID", FENROBEXType.UINT1), out resByte))
                {                    
                    _faultConfigurationContainer.FaultType = (FaultType)resByte;
                }
                
                if (taskConfigurations.TryGetConfigurationValue<byte>(new CustomConfiguration("FAULT_LOCATION_INPUT_MODE", FENROBEXType.UINT1), out resByte))
                {
                    _faultConfigurationContainer.LineImpedances.First().InputMethod = (FaultLocationInputMode)resByte;
                }


                #region read Impedances

                // The first section uses the unsuffixed codes. Its result is checked only after
                // the extra sections are read, so the extra sections are attempted even if this
                // one fails.
                bres2 = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.LineImpedance, taskConfigurations, _faultConfigurationContainer.LineImpedances.First());



                // The section count defaults to 1 when absent. With 1 or less, only the first
                // section read above is used.
                nLinessection = 1;
                if (!taskConfigurations.TryGetConfigurationValue<int>(new CustomConfiguration("FAULT_LOCATION_NUMBER_OF_LINE_SECTIONS", FENROBEXType.INT4), out nLinessection))
                {
                    nLinessection = 1;
                }

                if (nLinessection > 1)
                {
                    R_X_ParametersCodes rx = R_X_ParametersCodes.LineImpedance;


                    // Each extra section i reads keys made from the base codes plus "_i". For
                    // example, with a stored count of 3, sections _1 and _2 are read and appended
                    // after the first one. A section whose impedance or length is missing makes
                    // the whole read return false.
                    for (int i = 1; i < nLinessection; i++)
                    {
                        // The five codes are passed in the order input mode, R1, R0, X1, X0, each
                        // with the same suffix, e.g. R1_CODE + "_2" for i = 2.
                        R_X_ParametersCodes x = new R_X_ParametersCodes(rx.INPUT_MODE + "_" + i, rx.R1_CODE + "_" + i, rx.R0_CODE + "_" + i, rx.X1_CODE + "_" + i, rx.X0_CODE + "_" + i);

                        Impedance impd = new Impedance();

                        bool bresaaa = ParseUtils.Parse_R1R0X1X0_Configurations(x, taskConfigurations, impd);

                        if (bresaaa)
                        {
                            double doubleRes;
                            // Each extra section needs its own length key,
                            // "FAULT_LOCATION_LINE_LENGTH_ID_" plus the index.
                            if (!taskConfigurations.TryGetConfigurationValue<double>(new CustomConfiguration("FAULT_LOCATION_LINE_LENGTH_ID" + "_" + i, FENROBEXType.REAL8), out doubleRes))
                            {
                                return false;
                            }
                            impd.SectionLength = doubleRes;
                            _faultConfigurationContainer.LineImpedances.Add(impd);

                        }
                        else
                        {
                            return false;
                        }
                    }


                }

                if (!bres2)
                {
                    return false;
                }

                // Reads the source-side (S) and remote-side (R) impedances. For
                // SINGLEENDSIMPEDANCE, SINGLEENDLUMPEDIMPEDANCE and COSTA, both are required and
                // either failure returns false. For the other four algorithms, R is read only if S
                // succeeded, and the outcome is not returned, so the read goes on to the wait time
                // and mapping either way.
                switch (_faultConfigurationContainer.AlgorithType)
                {
                    case AlgorithmType.SINGLEENDSIMPEDANCE:
                    case AlgorithmType.SINGLEENDLUMPEDIMPEDANCE:
                    case AlgorithmType.COSTA:

                        bres2 = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.SImpedance, taskConfigurations, _faultConfigurationContainer.SImpedance);
                        if (!bres2)
                        {
                            return false;
                        }

                        bres2 = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.RImpedance, taskConfigurations, _faultConfigurationContainer.RImpedance);
                        if (!bres2)
                        {
                            return false;
                        }

                        break;
                    case AlgorithmType.TWOVOLTAGESOURCES:
                    case AlgorithmType.IMPEDANCEBASED:
                    case AlgorithmType.SIMPLEREACTANCE:
                    case AlgorithmType.SWING:


                        bres2 = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.SImpedance, taskConfigurations, _faultConfigurationContainer.SImpedance);
                        if (bres2)
                        {

                            bres2 = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.RImpedance, taskConfigurations, _faultConfigurationContainer.RImpedance);
                        }

                        break;
                }

                #endregion



            }

            double waitTimeInHoursVal;
            // The wait-for-data time is stored in hours as a double and is required for every
            // task.
            if (!taskConfigurations.TryGetConfigurationValue<double>(StandardConfigurations.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, out waitTimeInHoursVal))
            {
                return false;
            }
            this._wizardDataSource.WaitForDataInHours = waitTimeInHoursVal;



            string mappinginOneString;

            if (!taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurations.TaskElectricalMapping, out mappinginOneString))
            {
                return false;
            }
            else
            {
                // The electrical mapping string becomes a dictionary keyed by component Guid and
                // is stored in SelectedComponentsElecricalMapping.
                elementsElectricalMap = TaskXMLUtility.ReadComponentsElectricalMap(mappinginOneString);
            }

            this._wizardDataSource.SelectedComponentsElecricalMapping = elementsElectricalMap;

            return true;
        }

        #endregion

        #region EXPORT_REPORT_LOGIC

        /// <summary>
        /// Raised only by OnWizardClose, with Finished and the task ID after a successful save, or
        /// Cancel and Guid.Empty otherwise.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        /// <summary>
        /// State machine behind the Next button. Each case saves the current page, moves forward,
        /// and pushes the next state. For an Instance task the states run: TaskName, TriggerType,
        /// ConfigurationPage, ReportAndNotificationsConfiguration (fault method page),
        /// ComponentsAndParameters, RecordsType, then Done, which sends the task, and Succeeded,
        /// which closes. Any exception from a step ends it at the empty catch, and state already
        /// pushed stays pushed.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            if (this.VisualState != WizardVisualState.Normal)
            {
                this.VisualState = WizardVisualState.Normal;
            }
            try
            {
                switch (this._wizardState)
                {
                    case ExportReportWizardState.ExportTaskName:
                        {
                            TaskInitialDataConfigurationViewModel tdcvm = this.CurrentPage as TaskInitialDataConfigurationViewModel;
                            if (tdcvm != null)
                            {
                                tdcvm.SaveData();
                            }

                            // Custom parameters are loaded from the server before leaving the
                            // task-name page, so the trigger page is reached only after that
                            // request completes.
                            await this.InitCustomParametersFromServer();
                            this.MoveToNextPageInPagesArray();
                            this._wizardState = ExportReportWizardState.ExportTaskTriggerType;
                            this._wizardStateFlow.Push(ExportReportWizardState.ExportTaskTriggerType);
                            break;
                        }
                    // CreateTriggerConfigurations builds or reuses the pages for the selected
                    // trigger and pushes the following state itself.
                    case ExportReportWizardState.ExportTaskTriggerType:
                        {
                            this.CreateTriggerConfigurations();
                            break;
                        }
                    case ExportReportWizardState.ExportConfigurationPage:
                        {
                            SingleConfigurationViewModel sic = this.CurrentPage as SingleConfigurationViewModel;
                            if (sic != null)
                            {
                                sic.SaveData();
                            }

                            EventBaseConfigurationViewModel eic = this.CurrentPage as EventBaseConfigurationViewModel;
                            if (eic != null)
                            {
                                eic.SaveData();
                            }

                            // A null ComponentsTree means this is the first pass, so the tree is
                            // built from server data. On later passes, the existing tree is kept
                            // and the wizard just moves to the next page.
                            if (this._wizardDataSource.ComponentsTree == null)
                            {
                                // first time the list is empty and will be initialize according to data retrieved from server
                                this.VisualState = WizardVisualState.Busy;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");

                                await this.InitializeComponentsTreeAsync();
                            }
                            else
                            {
                                this.MoveToNextPageInPagesArray();
                            }
                            // The next page here is the fault method page, which the following
                            // step saves under this state name.
                            this._wizardState = ExportReportWizardState.ExportReportAndNotificationsConfiguration;
                            this._wizardStateFlow.Push(ExportReportWizardState.ExportReportAndNotificationsConfiguration);
                            break;
                        }
                    case ExportReportWizardState.ExportScheduleConfiguration:
                        {
                            ScheduleConfigurationViewModel sc = this.CurrentPage as ScheduleConfigurationViewModel;
                            if (sc != null)
                            {
                                sc.SaveData();
                            }
                            // The next execution time is worked out from the saved schedule before
                            // the data-interval page is shown.
                            this.FindNextExecutionForDataIntervalPage();
                            this.MoveToNextPageInPagesArray();
                            this._wizardState = ExportReportWizardState.ExportIncludedDataIntervalConfiguration;
                            this._wizardStateFlow.Push(ExportReportWizardState.ExportIncludedDataIntervalConfiguration);
                            break;
                        }
                    case ExportReportWizardState.ExportIncludedDataIntervalConfiguration:
                        {
                            DataIntervalConfigurationViewModel dc = this.CurrentPage as DataIntervalConfigurationViewModel;
                            if (dc != null)
                            {
                                dc.SaveData();
                            }

                            this.VisualState = WizardVisualState.Busy;
                            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TryingCreateNewTask", "Trying to create a task...");
                            await this.InitializeComponentsTreeAsync();
                            this._wizardState = ExportReportWizardState.ExportComponentsAndParameters;
                            this._wizardStateFlow.Push(ExportReportWizardState.ExportComponentsAndParameters);
                            break;
                        }
                    case ExportReportWizardState.ExportComponentsAndParameters:
                        {
                            SelectComponentsPageViewModel scvm = this.CurrentPage as SelectComponentsPageViewModel;
                            if (scvm != null)
                            {
                                scvm.SaveData();
                            }

                            this.MoveToNextPageInPagesArray();
                            // Only the Instance flow continues to the records-type page; the other
                            // triggers go straight to the final Done state.
                            if (this._wizardDataSource.TriggerType == TriggerType.Instance)
                            {
                                this._wizardState = ExportReportWizardState.ExportRecordsType;
                                this._wizardStateFlow.Push(ExportReportWizardState.ExportRecordsType);
                            }
                            else
                            {
                                this._wizardState = ExportReportWizardState.ExportReportAndNotificationsConfigurationDone;
                                this._wizardStateFlow.Push(ExportReportWizardState.ExportReportAndNotificationsConfigurationDone);
                            }
                            break;
                        }
                    case ExportReportWizardState.ExportRecordsType:
                        {
                            RecordsTypesSelectionViewModelData SelectRecordsSelectedForExportVM =
                                this.CurrentPage as RecordsTypesSelectionViewModelData;
                            if (SelectRecordsSelectedForExportVM != null)
                            {
                                SelectRecordsSelectedForExportVM.SaveData();
                                // The chosen output type is stored right away, so
                                // CreateEventsRecordsPage and RemoveEventsRecordsPage below see
                                // the new value.
                                this._wizardDataSource.ExportDataOutputRecordsType = SelectRecordsSelectedForExportVM.SelectedValue.Value;
                                if (SelectRecordsSelectedForExportVM.SelectedValue.Value == ExportDataRecordsType.EventsRecords)
                                {
                                    this.CreateEventsRecordsPage();
                                    this._wizardState = ExportReportWizardState.ExportEventRecordtsConfiguration;
                                    this._wizardStateFlow.Push(ExportReportWizardState.ExportEventRecordtsConfiguration);
                                }
                                else
                                {
                                    this.RemoveEventsRecordsPage();
                                    this._wizardState = ExportReportWizardState.ExportReportAndNotificationsConfigurationDone;
                                    this._wizardStateFlow.Push(ExportReportWizardState.ExportReportAndNotificationsConfigurationDone);
                                }
                                // Does nothing when the notifications page already exists, so
                                // repeated passes through this step do not add it twice.
                                this.CreateReportParametersAndNotificationsPages();
                            }
                            this.MoveToNextPageInPagesArray();
                            break;
                        }
                    case ExportReportWizardState.ExportReportAndNotificationsConfiguration:
                        {
                            // Saves the fault method page, so the algorithm chosen there is in
                            // _faultConfigurationContainer before the switch below reads it.
                            this.CurrentPage.SaveData();

                            // Swaps the components workspace to suit the algorithm, copying its
                            // SelectedTags so the user's selection survives the swap.
                            // TWOVOLTAGESOURCES gets a plain ComponentsGroupViewModel;
                            // SINGLEENDSIMPEDANCE gets a FaultComponentsGroupViewModel bound to
                            // the shared container. Other algorithms keep the current workspace.
                            switch (_faultConfigurationContainer.AlgorithType)
                            {
                                case AlgorithmType.TWOVOLTAGESOURCES:
                                    {
                                        HashSet<TagViewModel> selectedTags = new HashSet<TagViewModel>((this._componentsVM.CurrentWorkspace as FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroupViewModel).SelectedTags);
                                        if (!(this._componentsVM.CurrentWorkspace is FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroupViewModel))
                                        {
                                            this._componentsVM.CurrentWorkspace = new FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroupViewModel(
                                                this._wizardDataSource.SelectComponentsSelectedItemsDataSource,
                                                selectedTags,
                                                this._componentsVM.SaveComponentsGroup,
                                                this._componentsVM.LoadComponentsGroup
                                                );
                                        }
                                    }
                                    break;
                                case AlgorithmType.SINGLEENDSIMPEDANCE:
                                    {
                                        HashSet<TagViewModel> selectedTags = new HashSet<TagViewModel>((this._componentsVM.CurrentWorkspace as FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.ComponentsGroupViewModel).SelectedTags);
                                        if (!(this._componentsVM.CurrentWorkspace is FaultComponentsGroupViewModel))
                                        {
                                            this._componentsVM.CurrentWorkspace = new FaultComponentsGroupViewModel(
                                                this._wizardDataSource.SelectComponentsSelectedItemsDataSource,
                                                selectedTags, this._componentsVM.SaveComponentsGroup,
                                                this._componentsVM.LoadComponentsGroup,
                                            this._faultConfigurationContainer);
                                        }
                                    }
                                    break;
                            }

                            this.MoveToNextPageInPagesArray();
                            this._wizardState = ExportReportWizardState.ExportComponentsAndParameters;
                            this._wizardStateFlow.Push(ExportReportWizardState.ExportComponentsAndParameters);
                            break;
                        }
                    case ExportReportWizardState.ExportEventRecordtsConfiguration:
                        {
                            // Reaching this state on any page other than the events-records page
                            // means the page order and state stack disagree, so the step throws
                            // instead of saving.
                            EventsRecordsEventsViewModel count = this.CurrentPage as EventsRecordsEventsViewModel;
                            if (count != null)
                            {
                                count.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }
                            this.MoveToNextPageInPagesArray();
                            this._wizardState = ExportReportWizardState.ExportReportAndNotificationsConfigurationDone;
                            this._wizardStateFlow.Push(ExportReportWizardState.ExportReportAndNotificationsConfigurationDone);

                            break;
                        }
                    case ExportReportWizardState.ExportTaskNotifications:
                        {
                            this.CurrentPage.SaveData();
                            this.MoveToNextPageInPagesArray();
                            this._wizardState = ExportReportWizardState.ExportReportAndNotificationsConfigurationDone;
                            this._wizardStateFlow.Push(ExportReportWizardState.ExportReportAndNotificationsConfigurationDone);
                            break;
                        }
                    // Saves the notifications page if that is the current page, then starts the
                    // asynchronous save. On success, CreateNewTaskAsync pushes
                    // ExportReportSucceeded.
                    case ExportReportWizardState.ExportReportAndNotificationsConfigurationDone:
                        {
                            NotificationsWindowViewModel nvm = this.CurrentPage as NotificationsWindowViewModel;
                            if (nvm != null)
                            {
                                nvm.SaveData();
                            }
                            this.CreateNewTaskAsync();
                            break;
                        }
                    // After a successful save, the next press of Next closes the wizard.
                    case ExportReportWizardState.ExportReportSucceeded:
                        {
                            this.OnWizardClose();
                            break;
                        }
                }
            }
            catch
            {

            }

        }



        /// <summary>
        /// Adds the notifications page only once: a non-null _notificationsWindow means it is
        /// already in Pages.
        /// </summary>
        private void CreateReportParametersAndNotificationsPages(bool isInitInEditMode = false)
        {
            if (this._notificationsWindow != null)
            {
                return;
            }

            this.CreateNotificationsPage(false, Visibility.Visible);
        }

        /// <summary>
        /// Removes the page right after the current one when the data source's records type is
        /// EventsRecords.
        /// </summary>
        private void RemoveEventsRecordsPage()
        {
            if (this._wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventsRecords)
            {
                this.Pages.RemoveAt(this.CurrentPageIndex + 1);
            }
        }

        /// <summary>
        /// Adds the events-records page only when the output type is EventsRecords and the page is
        /// not already in Pages, creating it the first time. If notifications is the last page, the
        /// events page goes just before it, e.g. [..., records type, notifications] becomes [...,
        /// records type, events records, notifications], so notifications stays last.
        /// </summary>
        private void CreateEventsRecordsPage()
        {
            if (this._wizardDataSource.ExportDataOutputRecordsType != ExportDataRecordsType.EventsRecords)
            {
                return;
            }

            //check if page is initialized at least once.
            if (this._eventsRecordsVM != null && this.Pages.Contains(this._eventsRecordsVM))
            {
                return;
            }

            if (this._eventsRecordsVM == null)
            {
                this._eventsRecordsVM = new EventsRecordsEventsViewModel(this._wizardDataSource, this._isWizardRunningInEditMode, false);
                this._eventsRecordsVM.InitData(this._isWizardRunningInEditMode);
                this._eventsRecordsVM.PageType = PageStepType.Configuration;
                this._eventsRecordsVM.PageLocation = WizardPageLocation.NextPage;
            }

            if (this.Pages.Last() == this._notificationsWindow)
            {
                this.Pages.Insert(this.Pages.Count - 1, this._eventsRecordsVM);
            }
            else
            {
                this.Pages.Add(this._eventsRecordsVM);
            }
        }

        /// <summary>
        /// Pops the current state and takes the one beneath as the new state, then steps the page
        /// index back by one. Pages ahead stay in Pages marked NextPage, so moving forward again
        /// reuses them with their data. The state pop happens even when the page index is already
        /// 0.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            if (this.CanMoveToPrevoiusPage)
            {
                this.VisualState = WizardVisualState.Normal;
                this._wizardStateFlow.Pop();
                this._wizardState = this._wizardStateFlow.Peek();
                if (this.CurrentPageIndex > 0)
                {
                    this.CurrentPage.PageLocation = WizardPageLocation.NextPage;
                    this.CurrentPage = this.Pages[this.CurrentPageIndex - 1];
                    this.CurrentPage.PageLocation = WizardPageLocation.CurrentPage;
                }
            }
        }


        public override bool IsOnLastPage
        {
            get
            {
                // The task-name and trigger steps are never last. For example, a new wizard starts
                // with Pages = [name, trigger], yet the trigger page must still lead on to the
                // pages built from its selection.
                switch (this._wizardState)
                {
                    case ExportReportWizardState.ExportTaskName:
                    case ExportReportWizardState.ExportTaskTriggerType:
                        return false;
                    default:
                        // Otherwise it is the last page when the current index is the final index,
                        // or when Pages is empty.
                        return this.Pages.Count <= 0 || this.CurrentPageIndex == this.Pages.Count - 1;
                }
            }
        }

        /// <summary>
        /// Closes the wizard first, then reports the outcome to any subscriber. A Dependency
        /// trigger or the default TriggerType value is reported as EventBase without going through
        /// the converter.
        /// </summary>
        protected override void OnWizardClose()
        {
            this.CloseWizard();

            if (this.WizardStateChangedEvent != null)
            {
                TaskTriggerType triggerType;
                if (this._wizardDataSource.TriggerType != TriggerType.Dependency && this._wizardDataSource.TriggerType != default(TriggerType))
                {
                    triggerType = this.ConvertDataSourceTriggerTypeToAddOnTrigger(this._wizardDataSource.TriggerType);
                }
                else
                {
                    triggerType = TaskTriggerType.EventBase;
                }

                if (this._wizardState == ExportReportWizardState.ExportReportSucceeded)
                {
                    this.WizardStateChangedEvent(this, new WizardStateChangedEventArgs(this._wizardDataSource.TaskID, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Finished));
                }
                else
                {
                    this.WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Cancel));
                }
            }
        }

        /// <summary>
        /// Maps the data source trigger onto the add-on trigger enum. Dependency maps to EventBase;
        /// any value without a case throws NotSupportedException.
        /// </summary>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.Event:
                    return TaskTriggerType.EventBase;
                case TriggerType.Schedule:
                    return TaskTriggerType.Schedule;
                case TriggerType.Instance:
                    return TaskTriggerType.Instance;
                case TriggerType.Dependency:
                    return TaskTriggerType.EventBase;
                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        /// <summary>
        /// Runs when leaving the trigger page. A changed trigger type clears the pages after the
        /// trigger page and builds the new flow plus notifications. An unchanged one reuses the
        /// existing pages, jumping to Pages[2], and only pushes the matching state. For Event, the
        /// start-event choice is copied from the page in both branches, so changing only that
        /// option is still stored.
        /// </summary>
        private void CreateTriggerConfigurations()
        {
            // The current page must be a trigger selection page; any other page means the flow is
            // out of step, and the method throws.
            SelectPageViewModel<TriggerType> TriggerTypeSelection = this.CurrentPage as SelectPageViewModel<TriggerType>;
            if (TriggerTypeSelection == null)
            {
                throw new InvalidCastException("ExportComtradeWizardViewModel.CreateWizardPageAccordingToTaskTriggerTypeSelection:TaskTriggerType");
            }
            TriggerType selectedTriggerType = TriggerTypeSelection.GetValue().Value;
            // clear exiting pages if trigger has changed.
            if (!selectedTriggerType.Equals(this._wizardDataSource.TriggerType))
            {
                this._wizardDataSource.TriggerType = TriggerTypeSelection.GetValue().Value;
                // Pages from index 1 onward are handled by the base ClearOldWizardPages before the
                // new trigger flow is appended.
                this.ClearOldWizardPages((int)ExportFaultLocationWizardViewModel.INDEX_OF_TASK_TRIGGER_PAGE);
                switch (this._wizardDataSource.TriggerType)
                {
                    case TriggerType.Event:
                        TriggerTypeSelectionViewModel specificTriggerTypeSelection = TriggerTypeSelection as TriggerTypeSelectionViewModel;
                        if (specificTriggerTypeSelection != null)
                        {
                            this._wizardDataSource.StartEventSelectedValue = specificTriggerTypeSelection.StartEventSelectedValue;
                        }
                        this.CreateEventBaseConfiguration();
                        break;
                    case TriggerType.Instance:
                        this.CreateInstanceBaseConfigurationFlow();
                        break;
                    case TriggerType.Schedule:
                        this.CreateScheduleBaseConfigurationFlow();
                        break;
                }
                this.CreateReportParametersAndNotificationsPages();
            }
            else
            {
                this.CurrentPage.PageLocation = WizardPageLocation.OldPage;
                // Index 2 is the first page after the trigger page, which each trigger flow made
                // current when it was built.
                this.CurrentPage = this.Pages[ExportFaultLocationWizardViewModel.INDEX_OF_TASK_TRIGGER_PAGE + 1];
                this.CurrentPage.PageLocation = WizardPageLocation.CurrentPage;
                switch (this._wizardDataSource.TriggerType)
                {
                    case TriggerType.Event:
                        TriggerTypeSelectionViewModel specificTriggerTypeSelection = TriggerTypeSelection as TriggerTypeSelectionViewModel;
                        if (specificTriggerTypeSelection != null)
                        {
                            this._wizardDataSource.StartEventSelectedValue = specificTriggerTypeSelection.StartEventSelectedValue;
                        }
                        this._wizardState = ExportReportWizardState.ExportConfigurationPage;
                        this._wizardStateFlow.Push(ExportReportWizardState.ExportConfigurationPage);
                        break;
                    case TriggerType.Instance:
                        this._wizardState = ExportReportWizardState.ExportConfigurationPage;
                        this._wizardStateFlow.Push(ExportReportWizardState.ExportConfigurationPage);
                        break;
                    case TriggerType.Schedule:
                        this._wizardState = ExportReportWizardState.ExportScheduleConfiguration;
                        this._wizardStateFlow.Push(ExportReportWizardState.ExportScheduleConfiguration);
                        break;
                }
            }

        }


        /// <summary>
        /// Builds and sends the task. Two containers are filled: the additional container for the
        /// request itself, and the task container for the task-specific settings. A status of OK
        /// marks success and arms the close step. Any other status shows its description and leaves
        /// the state as it was, so pressing Next again retries. An exception shows its message.
        /// </summary>
        private async void CreateNewTaskAsync()
        {
            this.VisualState = WizardVisualState.Busy;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_TryingToCreateANewTask", "Trying to create a new task...");
            try
            {
                FENROBEXRequest newTaskRequest = new FENROBEXRequest();
                ConfigurationParameterAndValueContainer addtionalConfigurationContainer = new ConfigurationParameterAndValueContainer();
                ConfigurationParameterAndValueContainer taskConfigurationContainer = new ConfigurationParameterAndValueContainer();

                this.WriteCommonConfigurations(addtionalConfigurationContainer, taskConfigurationContainer, this._taskType, this._taskVersion);
                // The language is written into both containers, so it is stored at both levels of
                // the saved task.
                addtionalConfigurationContainer.AddParamWithValue<string>(StandardConfigurations.STD_TASK_LANGUAGE, this._currentLanguage);
                taskConfigurationContainer.AddParamWithValue<string>(StandardConfigurations.STD_TASK_LANGUAGE, this._currentLanguage);
                this.WriteTaskConfigurations(addtionalConfigurationContainer, this._taskAddOnCode, this._taskVersion);

                // The output records type is written as a byte, the form
                // ReadReportTaskConfigurations reads back.
                byte exportTaskOutputType = (byte)this._wizardDataSource.ExportDataOutputRecordsType;
                taskConfigurationContainer.AddParamWithValue<byte>(StandardConfigurations.ExportDataTypes, exportTaskOutputType);
                if (this._wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.EventsRecords)
                {
                    ExportWizardUtils.AddSelectedEvents(taskConfigurationContainer, _wizardDataSource, ExportWizardUtils.ReportType.PQZip);
                }

                ExportWizardUtils.WriteRunTimeConfigurations(this._wizardDataSource, taskConfigurationContainer, this.AddTaskOutputFolderConfigurations);

                // The fault keys are added to the task container before it is passed to
                // WriteAddOnConfigurations together with the additional container.
                FillFaultConfigurations(taskConfigurationContainer);
                //fills add on connfigurations
                ExportWizardUtils.WriteAddOnConfigurations(addtionalConfigurationContainer, taskConfigurationContainer);

                PQZStatus res;
                // Edit mode updates the task identified by _editedTaskID; otherwise a new task is
                // created.
                if (!this._isWizardRunningInEditMode)
                {
                    res = await ExportWizardUtils.CreateANewTaskAsync(addtionalConfigurationContainer, this._xmlRequest);
                }
                else
                {
                    res = await ExportWizardUtils.UpdateExistingReportAsync(addtionalConfigurationContainer, this._xmlRequest, this._editedTaskID);
                }

                if (res == PQZStatus.OK)
                {
                    this.VisualState = WizardVisualState.Successful;
                    if (this._isWizardRunningInEditMode)
                    {
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskUpdatedSuccessfully", "Task Updated Successfully");
                    }
                    else
                    {
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskAddedSuccessfully", "Task Added Successfully");
                    }
                    this._wizardState = ExportReportWizardState.ExportReportSucceeded;
                    this._wizardStateFlow.Push(ExportReportWizardState.ExportReportSucceeded);
                    // The caption and command are refreshed because the state is now
                    // ExportReportSucceeded, which makes the next Next press close the wizard.
                    this.RaisePropertyChanged("NextButtonCaption");
                    this.MoveNextCommand.Refresh();
                }
                else
                {
                    this.VisualState = WizardVisualState.WithErrors;
                    this.NotificationMessage = res.Description();
                }
            }
            catch (Exception ex)
            {
                this.VisualState = WizardVisualState.WithErrors;
                this.NotificationMessage = ex.Message;
            }
        }
        /// <summary>
        /// Writes the shared fault container as custom keys, using the same key names that
        /// ReadReportTaskConfigurations reads. An exception partway through is caught here, so the
        /// keys already added stay, the rest are left out, and CreateNewTaskAsync still sends the
        /// request.
        /// </summary>
        private void FillFaultConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            try
            {
                #region ORIGINAL

                CustomConfiguration algorithmConfig = new CustomConfiguration("FAULT_LOCATION_ALGORITHM_CODE_ID", FENROBEXType.UINT1);
                // The value is tagged UINT while the key is UINT1. It is still read back as a byte.
                addOnTaskConfigurationContainer.Add(algorithmConfig, new FENROBEXValue<byte>((byte)_faultConfigurationContainer.AlgorithType, FENROBEXType.UINT4));

                CustomConfiguration faultTypeConfig = new CustomConfiguration("FAULT_LOCATION_FAULT_TYPE_ID", FENROBEXType.UINT1);
                addOnTaskConfigurationContainer.Add(faultTypeConfig, new FENROBEXValue<byte>((byte)_faultConfigurationContainer.FaultType, FENROBEXType.UINT1));

                CustomConfiguration inputModeConfig = new CustomConfiguration("FAULT_LOCATION_INPUT_MODE", FENROBEXType.UINT1);
                // Only the first section's input mode is written, matching the reader, which
                // applies this key to the first impedance only.
                addOnTaskConfigurationContainer.Add(inputModeConfig, new FENROBEXValue<byte>((byte)_faultConfigurationContainer.LineImpedances.First().InputMethod, FENROBEXType.UINT1));

                // Measurement points: six algorithms take the component ID and feeder of the first
                // selected component. SIMPLEREACTANCE writes S1 and S2 from the container's source
                // and remote measurement points instead. The GUID is written as a string, which
                // the reader turns back with Guid.TryParse.
                switch (_faultConfigurationContainer.AlgorithType)
                {
                    case AlgorithmType.TWOVOLTAGESOURCES:
                    case AlgorithmType.SINGLEENDSIMPEDANCE:
                    case AlgorithmType.SINGLEENDLUMPEDIMPEDANCE:
                    case AlgorithmType.IMPEDANCEBASED:
                    case AlgorithmType.COSTA:
                    case AlgorithmType.SWING:
                        {
                            Guid componentID = _wizardDataSource.SelectedComponents.First().ComponentID;
                            CustomConfiguration config = new CustomConfiguration("FAULT_LOCATION_S1_COMPONENT_ID", FENROBEXType.STRING);
                            addOnTaskConfigurationContainer.Add(config, new FENROBEXValue<string>(componentID.ToString(), FENROBEXType.STRING));

                            uint ferderIDValue = _wizardDataSource.SelectedComponents.First().FeederID;

                            config = new CustomConfiguration("FAULT_LOCATION_S1_COMPONEN_FEEDER_ID", FENROBEXType.UINT4);
                            addOnTaskConfigurationContainer.Add(config, new FENROBEXValue<uint>(ferderIDValue, FENROBEXType.UINT4));

                            break;
                        }
                    case AlgorithmType.SIMPLEREACTANCE:
                        {
                            CustomConfiguration config = new CustomConfiguration("FAULT_LOCATION_S1_COMPONENT_ID", FENROBEXType.STRING);
                            
                            addOnTaskConfigurationContainer.Add(config, new FENROBEXValue<string>(_faultConfigurationContainer.SourceMeasurementPoint.ID.ToString(), FENROBEXType.STRING));

                            uint ferderIDValue = _faultConfigurationContainer.SourceMeasurementPoint.Feeder;

                            config = new CustomConfiguration("FAULT_LOCATION_S1_COMPONEN_FEEDER_ID", FENROBEXType.UINT4);
                            addOnTaskConfigurationContainer.Add(config, new FENROBEXValue<uint>(_faultConfigurationContainer.SourceMeasurementPoint.Feeder, FENROBEXType.UINT4));

                            config = new CustomConfiguration("FAULT_LOCATION_S2_COMPONENT_ID", FENROBEXType.STRING);
                            addOnTaskConfigurationContainer.Add(config, new FENROBEXValue<string>(_faultConfigurationContainer.RMeasurementPoint.ID.ToString(), FENROBEXType.STRING));

                            config = new CustomConfiguration("FAULT_LOCATION_S2_COMPONEN_FEEDER_ID", FENROBEXType.UINT4);
                            addOnTaskConfigurationContainer.Add(config, new FENROBEXValue<uint>(_faultConfigurationContainer.RMeasurementPoint.Feeder, FENROBEXType.UINT4));

                            break;
                        }
                }

                #region Input Validated Data

                // All line sections are written through InputUtils.Fill_Line_K_Z_Values with the
                // line-impedance codes.
                InputUtils.Fill_Line_K_Z_Values(addOnTaskConfigurationContainer, _faultConfigurationContainer.LineImpedances, R_X_ParametersCodes.LineImpedance);
                #endregion

                CustomConfiguration sectionNumber = new CustomConfiguration("FAULT_LOCATION_NUMBER_OF_LINE_SECTIONS", FENROBEXType.INT4);
                // The section count is the number of impedances. For example, 3 sections are
                // written as 3, and the reader then looks for the suffixed keys _1 and _2.
                addOnTaskConfigurationContainer.Add(sectionNumber, new FENROBEXValue<int>(_faultConfigurationContainer.LineImpedances.Count, FENROBEXType.INT4));
                
                    // The nominal current key is always written: a real value only when it is
                    // present and not NaN, otherwise a REAL8 NoValue marker.
                    if (_faultConfigurationContainer.CurrentNominal.HasValue)
                    {
                    if (!Double.IsNaN(_faultConfigurationContainer.CurrentNominal.Value))
                    {
                        addOnTaskConfigurationContainer.Add(new CustomConfiguration("FAULT_LOCATION_LINE_CURRENT_NOMINAL", FENROBEXType.REAL8), new FENROBEXValue<double>(_faultConfigurationContainer.CurrentNominal.Value, FENROBEXType.REAL8));
                        }
                        else
                        {
                        addOnTaskConfigurationContainer.Add(new CustomConfiguration("FAULT_LOCATION_LINE_CURRENT_NOMINAL", FENROBEXType.REAL8), new NoValue(FENROBEXType.REAL8));
                    }
                }
                else
                {                    
                    addOnTaskConfigurationContainer.Add(new CustomConfiguration("FAULT_LOCATION_LINE_CURRENT_NOMINAL", FENROBEXType.REAL8), new NoValue(FENROBEXType.REAL8));
                
                }
                   
                // Every listed algorithm writes both source and remote impedances. The location
                // correction is written only for TWOVOLTAGESOURCES.
                switch (_faultConfigurationContainer.AlgorithType)
                {
                    case AlgorithmType.TWOVOLTAGESOURCES:
                        InputUtils.Fill_K_Z_Values(addOnTaskConfigurationContainer, _faultConfigurationContainer.SImpedance, R_X_ParametersCodes.SImpedance);
                        InputUtils.Fill_K_Z_Values(addOnTaskConfigurationContainer, _faultConfigurationContainer.RImpedance, R_X_ParametersCodes.RImpedance);
                        addOnTaskConfigurationContainer.Add(new CustomConfiguration("FAULT_LOCATION_LOCAL_CORRECTION", FENROBEXType.REAL8), new FENROBEXValue<double>(this._faultConfigurationContainer.LocationCorrection, FENROBEXType.REAL8));
                        break;
                    case AlgorithmType.SINGLEENDSIMPEDANCE:
                    case AlgorithmType.SINGLEENDLUMPEDIMPEDANCE:
                    case AlgorithmType.IMPEDANCEBASED:
                    case AlgorithmType.SIMPLEREACTANCE:
                    case AlgorithmType.COSTA:
                    case AlgorithmType.SWING:
                        InputUtils.Fill_K_Z_Values(addOnTaskConfigurationContainer, _faultConfigurationContainer.SImpedance, R_X_ParametersCodes.SImpedance);
                        InputUtils.Fill_K_Z_Values(addOnTaskConfigurationContainer, _faultConfigurationContainer.RImpedance, R_X_ParametersCodes.RImpedance);
                        break;
                }

                #endregion
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
