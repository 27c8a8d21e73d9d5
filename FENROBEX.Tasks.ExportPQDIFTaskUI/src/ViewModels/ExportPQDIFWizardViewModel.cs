/*
 * Drives the PQDIF export wizard on top of the shared export-data wizard base. The constructor
 * picks the language, parses the initial configuration, and then builds the start page, loads an
 * existing task for editing, or shows a failure notice. After the first page,
 * SetPagesAccordingToRecordsTypeSelection appends the resolution, events and notifications pages
 * that fit the chosen records type. MoveToNextPage then walks those pages and pushes each new
 * state onto _wizardStateFlow. Closing the wizard raises WizardStateChangedEvent with the task ID
 * and trigger on success, or a cancel with an empty ID otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using System.Windows.Threading;
using FENROBEX.Translator;
using FENROBEX.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Configurations;

using FENROBEX.CommonUI.ViewModels.Wizard;

using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using System.Windows;
using FENROBEX.CommonUI;

using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;

using FENROBEX.Tasks.ExportPQDIFTaskUI.ViewModels.WizardPages;

namespace FENROBEX.Tasks.ExportPQDIFTaskUI.ViewModels
{
    public class ExportPQDIFWizardViewModel : ExportDataWizardViewModel
    {

        #region Private fields

        /// <summary>
        /// SetAddonCodeAndTaskCode copies these two values into the base class fields.
        /// </summary>
        private const string TASK_CODE = "ExportPQDIF";
        private const string TASK_TYPE = "PQDIF";


        /// <summary>
        /// LocalDefaultLanguageAssemblyPath joins this assembly name to this assembly's folder, and
        /// LocalDefaultLanguageResourcePath returns the resource path unchanged.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportPQDIFMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportPQDIFMessages.Messages.ExportPQDIF.xml";


        #endregion

        #region Public events
        /// <summary>
        /// Raised only from OnWizardClose; UIElementWrapper forwards it to the host.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
        #endregion

        #region Constractor

        public ExportPQDIFWizardViewModel(String initialConf, Func<Byte[], Byte[]> binaryRequest, Func<String, String> xmlRequest)
        {
            // A non-empty language from the configuration replaces the base's current language;
            // otherwise the existing value is kept.
            String languageSTR = GetLanguageSTRFromConf(initialConf);
            if (!string.IsNullOrEmpty(languageSTR))
            {
                _currentLanguage = languageSTR;
            }

            // The translation manager is set up here, before the failure branch below asks it for
            // a translated notice.
            InitializeLanguageManager(_currentLanguage);

            _wizardEndedSuccessfully = false;
            _wizardDataSource = new ExportDataWizardDataSource(false);

            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;

            _newTaskID = Guid.Empty;

            // Runs before the configuration is parsed, so the task code, type and version fields
            // are already filled when parsing starts.
            SetAddonCodeAndTaskCode();


            ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer;
            Guid? taskIDForConfiguration;
            // Returns which of the cases below applies, and hands back the parameter container and
            // an optional task ID through out parameters.
            ParseTaskConfigurationStatus confStatus = ParseInitialConfiguration(initialConf, out addOnTaskConfigurationContainer, out taskIDForConfiguration);

            switch (confStatus)
            {
                case ParseTaskConfigurationStatus.NewTask:
                    //New Task
                    SetNewTimeAndLocalizationSettings(addOnTaskConfigurationContainer);
                    CreateTaskInitialPages(true);
                    break;
                case ParseTaskConfigurationStatus.ExistingTask:
                    //Edit Task ()
                    _isWizardRunningInEditMode = true;
                    // Edit mode is set before loading, because the page constructors later receive
                    // _isWizardRunningInEditMode. This case reads taskIDForConfiguration.Value, so
                    // an ExistingTask status with a null ID throws InvalidOperationException.
                    InitExistingTaskInitialConfigurationAsync(taskIDForConfiguration.Value, addOnTaskConfigurationContainer);
                    break;
                // A null configuration builds the start page as for a new task, but skips
                // SetNewTimeAndLocalizationSettings.
                case ParseTaskConfigurationStatus.NULL_CONFIGURATION:
                    //Reset Configuration
                    CreateTaskInitialPages(true);
                    break;
                // Both failure statuses create no pages here; they put the wizard in the waiting
                // state and show a translated notice, using the default English text when no
                // translation exists.
                case ParseTaskConfigurationStatus.INVALID_CONFIGURATION:
                case ParseTaskConfigurationStatus.CONFIGURATION_MISSING:
                    //Failed
                    VisualState = WizardVisualState.WAITING_STATE;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;
                default:
                    break;
            }
        }

        private string GetAssemblyFolder()
        {
            String folder = Path.GetDirectoryName((new Uri(Assembly.GetAssembly(typeof(ExportPQDIFWizardViewModel)).CodeBase)).LocalPath);
            return folder;
        }

        #endregion

        #region Abstract Implementation

        /// <summary>
        /// Returns this assembly location
        /// </summary>
        protected override String TaskUIPath
        {
            get { return GetAssemblyFolder(); }
        }

        protected override String LocalDefaultLanguageAssemblyPath
        {
            get { return Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME); }
        }

        protected override String LocalDefaultLanguageResourcePath
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH; }
        }

        protected override String TaskMessagesDirectoryPath
        {
            get { return Path.Combine(GetAssemblyFolder(), "Messages"); }
        }

        /// <summary>
        /// Configuration When the wizard is closed
        /// </summary>
        protected override void OnWizardClose()
        {
            // The wizard is closed before the host is told, and no notification is built at all
            // when there are no subscribers.
            CloseWizard(); //Close Wizard

            if (WizardStateChangedEvent != null)
            {
                //
                // Here we flip the trigger to translate to the respective tasks
                //
                TaskTriggerType addOnTrigger;
                // INVALID_TRIGGER and DISPATCHER_MANUAL become None here without calling the
                // converter; every other trigger goes through
                // ConvertDataSourceTriggerTypeToAddOnTrigger.
                if (_wizardDataSource.TriggerType != TriggerType.INVALID_TRIGGER && _wizardDataSource.TriggerType != TriggerType.DISPATCHER_MANUAL)
                {
                    addOnTrigger = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }
                else
                {
                    addOnTrigger = TaskTriggerType.None;
                }

                // Only a wizard that reached FinalNotifications counts as finished and reports the
                // data source's TaskID. Any other state is reported as Cancel with Guid.Empty.
                if (_wizardState == ExportDataWizardState.FinalNotifications) //Operation was success?
                {
                    WizardStateChangedEvent.Invoke(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, addOnTrigger, WizardState.Finished, null));
                }
                else
                {
                    WizardStateChangedEvent.Invoke(this, new WizardStateChangedEventArgs(Guid.Empty, addOnTrigger, WizardState.Cancel, null));
                }

            }
        }

        /// <summary>
        /// Builds the initial configuration page
        /// </summary>
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            // The third argument is the negation of confInitSuccessfully, so a failed
            // initialisation passes true.
            CommonUI.ExportWizard.ViewModels.Pages.TaskInitialDataConfigurationViewModel initialConfigurationPage =
                 new CommonUI.ExportWizard.ViewModels.Pages.TaskInitialDataConfigurationViewModel(_wizardDataSource,
                                                                            _isWizardRunningInEditMode,
                                                                            !confInitSuccessfully,
                                                                            _binaryRequest,
                                                                            _xmlRequest,
                                                                             false,
                                                                             false);

            // The page is added to Pages before it becomes CurrentPage. InitialComfiguration is
            // then both set as the current state and pushed onto _wizardStateFlow.
            base.Pages.Add(initialConfigurationPage);
            initialConfigurationPage.PageLocation = WizardPageLocation.Start;
            initialConfigurationPage.PageType = PageStepType.Regular;

            base.CurrentPage = initialConfigurationPage;
            _wizardState = ExportDataWizardState.InitialComfiguration;
            _wizardStateFlow.Push(ExportDataWizardState.InitialComfiguration);
        }

        protected override void SaveDataOfFirstPage()
        {
            //
            //If action was to create new task then save trigger data
            //if action was to update existing task then update it
            //
            CommonUI. ExportWizard.ViewModels.Pages.TaskInitialDataConfigurationViewModel wizardFirstPage = this.CurrentPage as CommonUI. ExportWizard.ViewModels.Pages.TaskInitialDataConfigurationViewModel;
            // Saves only when the current page is the initial configuration page; on any other
            // page this method saves nothing.
            if (wizardFirstPage != null)
            {
                wizardFirstPage.SaveData();
            }
        }

        /// <summary>
        /// Maps DISPATCHER_AUTOMATIC to EventBase, both PQM_MANUAL and SCHEDULER_TASK to Instance,
        /// and INVALID_TRIGGER to None. Any other value, for example DISPATCHER_MANUAL, throws
        /// NotSupportedException.
        /// </summary>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.DISPATCHER_AUTOMATIC: //DISPATCHER_AUTOMATIC is translated to AddOnView.Enums.TaskTriggerType.AUTOMATIC
                    return TaskTriggerType.EventBase;
                case TriggerType.PQM_MANUAL: //PQM_MANUAL is translated to AddOnView.Enums.TaskTriggerType.SYSTEM
                    return TaskTriggerType.Instance;
                case TriggerType.SCHEDULER_TASK: ////SCHEDULER_TASK is translated to AddOnView.Enums.TaskTriggerType.MANUAL
                    return TaskTriggerType.Instance;
                case TriggerType.INVALID_TRIGGER: //INVALID_TRIGGER is translated to AddOnView.Enums.TaskTriggerType.INVALID
                    return TaskTriggerType.None;
                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        /// <summary>
        /// Sets the custom and common configurations used by the ExportPQDIF task
        /// </summary>
        protected override void SetAddonCodeAndTaskCode()
        {
            
            // The same version string as the AddIn attribute on ExportPQDIFGetUIManager.
            _taskCode = TASK_CODE;
            _taskVersion = "1.0.0.49";
            _taskType = TASK_TYPE;
        }

        #endregion

        #region Pages Creation

        protected override void SetCreatePeriodicOnlyStatePages()
        {
            // The event-log flag is false, so CreatePeriodicOnlyStatePages adds the PQDIF export
            // events page after the waveform page whenever the records type is Periodic.
            CreatePeriodicOnlyStatePages( true,  //creats low res param selection
                                         true, //creats high res param selection
                                         true, //creats wave res param selection
                                         false, // no energy pages
                                         false);  // no event log page 

        }

        protected override void CreatePeriodicOnlyStatePages(bool doCreateLowRes, bool doCreateHighRes, bool doCreateWaveRes, bool doCreateEnergyRes, bool doCreateEventLog)
        {

            // Periodic high and waveform pages take their settings from TaskSettings;
            // CreateEventsOnlyStatePages uses EventsRecordConfiguration for its own copies.
            ResolutionPageSource resPageSource = ResolutionPageSource.TaskSettings;


            // Pages are created in call order (low, high, waveform, energy, then events), and the
            // index-based moves through Pages follow that order.
            if (doCreateLowRes == true)
                CreateLowResolutionPage();
      
            if (doCreateHighRes == true)
                CreateHighResolutionPage(resPageSource);
            if (doCreateWaveRes == true)
                CreateWaveformResolutionPage(resPageSource);
            if (doCreateEnergyRes == true)
                CreateEnergyResolutionPage();

            // The event log page and the PQDIF export events page are alternatives. The export
            // events page is added only for Periodic records, so with the flags used here a
            // PeriodicAndEvents wizard gets neither from this method.
            if (doCreateEventLog == true)
            {
                CreateEventsLogSelectionPage();
            }
            else if (_wizardDataSource.ExportDataOutputRecordsType == ExportDataRecordsType.Periodic)
            {
                CreateExportEventsPage();
            }

        }

        private void CreateExportEventsPage()
        {
            var wizardPage = new ExportEventsPQDIFViewModel(_wizardDataSource, _isWizardRunningInEditMode);
    
            // InitData runs with the edit-mode flag before the page is added to Pages.
            wizardPage.InitData(_isWizardRunningInEditMode);

            // Switches the wizard to the working state and clears any previous notice.
            VisualState = WizardVisualState.WORKING_STATE;
            NotificationMessage = "";

            if (_isWizardRunningInEditMode)
                wizardPage.PageLocation = WizardPageLocation.Quickwizard;
            else
                wizardPage.PageLocation = WizardPageLocation.Start;

            wizardPage.PageType = PageStepType.EventsSelection;

            wizardPage.PageLocation = WizardPageLocation.Quickwizard;

            // Pages is changed through _dispatcher.Invoke, which runs the add on the dispatcher's
            // thread and finishes before this method returns.
            _dispatcher.Invoke(new Action(() => this.Pages.Add(wizardPage)));
        }

        protected override void CreateEventsOnlyStatePages()
        {

            // The data type check is stored on the events records page before InitData runs, so
            // the page already has the flag while initialising.
            bool isItPQDIFExport = GetDataSourceAsData().TaskExportDataType == TaskExportDataType.PQDIF;

            // The data source is cast to ExportWizardDataSource, so GetDataSourceAsData must
            // return that type or an InvalidCastException is thrown.
            var eventRecordsConf = new EventsRecordsEventsViewModel((ExportWizardDataSource)GetDataSourceAsData(), _isWizardRunningInEditMode, false);
            eventRecordsConf.IsItPQDIFExport = isItPQDIFExport;
            eventRecordsConf.InitData(_isWizardRunningInEditMode);
            eventRecordsConf.PageType = PageStepType.EventsSelection;
            eventRecordsConf.PageLocation = WizardPageLocation.Quickwizard;
            // Unlike the export events page, this page is added to Pages directly, not through the
            // dispatcher.
            this.Pages.Add(eventRecordsConf);


            ResolutionPageSource resPageSource = ResolutionPageSource.EventsRecordConfiguration;

            // The high and waveform pages come after the events records page and read
            // EventsRecordConfiguration. In PeriodicAndEvents mode they follow the periodic pages,
            // so Pages then holds two high and two waveform pages.
            CreateHighResolutionPage(resPageSource);
            CreateWaveformResolutionPage(resPageSource);
        }

        #endregion

        #region ParseTaskInternalConfiguration

        /// <summary>
        /// Configure paramters for view model start (creation mode)
        /// </summary>
        /// <param name="addOnTaskConfigurationContainer"></param>
        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // Passes true for all five flags of the base helper.
            AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer, true, true, true, true, true);
        }

        /// <summary>
        /// Create specialized configurations . read configurations for each 
        /// viewmodel from DB , (reading from DB ) while filling configuration dictionary
        /// </summary>
        /// <returns></returns>  
        protected override Boolean ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // Configure default value for All configuration parameters
            // for Events Record viewmodel
            base.ReadEventLogEventsConfigurations(taskConfigurations);
            // for low viewmodel
            if (!base.ReadLowParametersConfigurations(taskConfigurations))
                return false;

            // for high viewmodel
            if (!base.ReadPeriodBaseHighParametersConfigurations(taskConfigurations))
                return false;

            // for waveform viewmodel
            if (!base.ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;
            // for Energy viewmodel
            if (!base.ReadEnergyParametersConfigurations(taskConfigurations))
                return false;

            // Reached only when every checked read above succeeded. The event-log read runs first
            // and is not used as a condition, while the low, high, waveform and energy reads end
            // the method with false at the first failure.
            return true;
        }


        /// <summary>
        /// Reads data events records, then event-based high and waveform settings. It returns false
        /// at the first read that fails and true only when all three succeed.
        /// </summary>
        protected override Boolean ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // for data Events Records  viewmodel
            if (!base.ReadDataEventsRecordsConfigurations(taskConfigurations))
                return false;

            // for high  event base viewmodel
            if (!base.ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            // for  Waveform event base  viewmodel
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;
            return true;
        }

        /// <summary>
        /// Reads both sets in order: data events records, low, periodic high, periodic waveform,
        /// energy, then event-based high and waveform, stopping with false at the first failure.
        /// Unlike ReadPeriodicOnlyParameters, it does not read the event-log events configuration.
        /// </summary>
        protected override Boolean ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // FOR  Data Events Records viewModel
            if (!base.ReadDataEventsRecordsConfigurations(taskConfigurations))
                return false;

            // for low viewmodel
            if (!base.ReadLowParametersConfigurations(taskConfigurations))
                return false;

            // for high viewmodel
            if (!base.ReadPeriodBaseHighParametersConfigurations(taskConfigurations))
                return false;

            // for waveform viewmodel
            if (!base.ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;
            // for Energy viewmodel
            if (!base.ReadEnergyParametersConfigurations(taskConfigurations))
                return false;

            // for event base view model
            // for High 

            if (!base.ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            // for  Waveform event base  viewmodel
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            return true;
        }

        /// <summary>
        /// Reads only the event-based high and waveform settings; false from either read makes the
        /// method return false.
        /// </summary>
        protected override Boolean ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // for event base view model
            if (!base.ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            // for  Waveform event base  viewmodel
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            return true;
        }

        protected override void  SetPagesAccordingToRecordsTypeSelection()
        {
            // Nothing is built when the trigger is DISPATCHER_AUTOMATIC. For any other trigger,
            // the pages for the selected records type are appended after the initial page.
            if (_wizardDataSource.TriggerType != TriggerType.DISPATCHER_AUTOMATIC)
            {
                switch (((ExportWizardDataSource)GetDataSourceAsData()).ExportDataOutputRecordsType)//SET CONFIGURATIONS READ TO PARAM
                {
                    case ExportDataRecordsType.PeriodicAndEvents: //NEED TO CREATE WIZARD ACCORDING TO SELECTION
                        SetCreatePeriodicOnlyStatePages();
                        CreateEventsOnlyStatePages();
                        
                        
                        // The move at the end of this method has not happened yet, so
                        // CurrentPageIndex still points to the initial page and index + 1 is the
                        // first page just appended. Init runs on it only when it is a
                        // SelectLowParametersPageViewModelData.
                        SelectLowParametersPageViewModelData tmpLowParamPageData567 = Pages[CurrentPageIndex + 1] as SelectLowParametersPageViewModelData;
                        if (tmpLowParamPageData567 != null)
                        {
                            tmpLowParamPageData567.Init(_isWizardRunningInEditMode);
                        }

                        // Each branch sets its starting state and pushes it onto _wizardStateFlow.
                        // Both periodic cases start at low parameters; Events starts at
                        // event-based high parameters.
                        _wizardState = ExportDataWizardState.SelectPeriodicParams_Low;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectPeriodicParams_Low);
                        break;
                    case ExportDataRecordsType.Periodic:
                        SetCreatePeriodicOnlyStatePages();
                        _wizardState = ExportDataWizardState.SelectPeriodicParams_Low;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectPeriodicParams_Low);
                        break;

                    case ExportDataRecordsType.Events:
                        CreateEventsOnlyStatePages();
                        _wizardState = ExportDataWizardState.SelectEventBaseParams_High;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectEventBaseParams_High);
                        break;

                    // Invalid_Parameter and any unknown value throw ArgumentException with a
                    // translated message, before the notifications page is added.
                    case ExportDataRecordsType.Invalid_Parameter:
                    default:
                        throw new ArgumentException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataRecordsTypeNotSupported", "Data Records type not supported"));
                }

                // The notifications page is added after every branch's pages. The move then leaves
                // the initial page for the first page appended above.
                CreateNotificationsPage(true, Visibility.Visible);
                MoveToNextPageInPagesArray();// skip Initial page schema pages

            }
        }

        #endregion

        /// <summary>
        /// Being async void, this method returns to its caller at the first await and cannot be
        /// awaited. Exceptions raised after that await surface on the synchronization context, not
        /// at the caller. WORKING_STATE is set before any state is handled.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            VisualState = WizardVisualState.WORKING_STATE;
            try
            {
                switch (_wizardState)
                {

                    case ExportDataWizardState.InitialExport: //SensorsAndMeasurementsTypes

                        // Loads the available parameters; _wizardState is not changed in this
                        // case.
                        await InitialAvailableParameters(true);

                        break;
                    // The current page is cast with as and used at once, so it must be an
                    // ExportEventsPQDIFViewModel; any other page causes a NullReferenceException.
                    case ExportDataWizardState.SelectEventsPQDIF:/// Events selction
                        //Save relevant treeView events
                        (CurrentPage as ExportPQDIFTaskUI.ViewModels.WizardPages.ExportEventsPQDIFViewModel).SaveData();

                        base.MoveToNextPageInPagesArray();
                        // After the export events page, the flow goes on to the waveform
                        // resolution state.
                        _wizardState = ExportDataWizardState.SelectWaveformResoultion;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectWaveformResoultion);
                        break;

                    case ExportDataWizardState.SelectWaveformParams_High:

                        //Save relevant data in current page for next pages stage
                        SelectWaveformParametersPageViewModelData currParamPage7 = CurrentPage as SelectWaveformParametersPageViewModelData;
                        // A current page of another type counts as a flow error and throws with a
                        // translated message instead of saving.
                        if (currParamPage7 != null)
                        {
                            currParamPage7.SaveData();
                        }
                        else { throw new ArgumentNullException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard")); }


                        MoveToNextPageInPagesArray();

                        // The next state depends on the page just reached. In PeriodicAndEvents
                        // mode, an EventBaseConfigurationViewModel page starts the event-based
                        // part. In Periodic mode, the next page is the PQDIF export events page
                        // appended after the waveform page. Otherwise the waveform resolution
                        // state follows.
                        if (((ExportWizardDataSource)GetDataSourceAsData()).ExportDataOutputRecordsType == ExportDataRecordsType.PeriodicAndEvents && Pages[CurrentPageIndex] is EventBaseConfigurationViewModel) //Skips the period pages because they were handled in the "Left part"
                        {
                            _wizardState = ExportDataWizardState.SelectEventBaseParams_High;
                            _wizardStateFlow.Push(ExportDataWizardState.SelectEventBaseParams_High);

                        }
                        else if (((ExportWizardDataSource)GetDataSourceAsData()).ExportDataOutputRecordsType == ExportDataRecordsType.Periodic) //If the wizard is with export type of Periodic only
                        {
                            _wizardState = ExportDataWizardState.SelectEventsPQDIF;
                            _wizardStateFlow.Push(ExportDataWizardState.SelectEventsPQDIF);

                        }
                        else
                        {
                            _wizardState = ExportDataWizardState.SelectWaveformResoultion;
                            _wizardStateFlow.Push(ExportDataWizardState.SelectWaveformResoultion);
                        }
                        break;
                    // Every other state, such as low parameter selection, is handled by the base
                    // class.
                    default:
                        base.MoveToNextPage();
                        break;
                }
            }
            catch 
            {
                throw;
            }
        }

        private Dictionary<string, string> LoadLanguageFromResource(string assemblyName, string reasourcePath)
        {
            Dictionary<string, string> defaultLanguage = null;
            try
            {
#pragma warning disable CA1416
                Assembly myDLL = Assembly.LoadFrom(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + assemblyName);
#pragma warning restore CA1416

                String resultString = String.Empty;
                using (Stream stream = myDLL.GetManifestResourceStream(reasourcePath))
                using (StreamReader reader = new StreamReader(stream))
                {
                    resultString = reader.ReadToEnd();
                }

                defaultLanguage = TranslateUtils.LoadLanguageFromXMLString(resultString);
            }
            catch
            { }

            return defaultLanguage;
        }
    }
}
