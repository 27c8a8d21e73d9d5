/*
 * Drives a multi-page wizard that creates or edits a notification task, on top of the export-data
 * wizard base class. The constructor chooses a UI language, prepares a fresh wizard data source
 * and parses the initial configuration string. The result either builds new-task pages, loads an
 * existing task for editing, or shows an error. Forward and back navigation keep `_wizardState`
 * and the `_wizardStateFlow` stack in step with the index into `Pages`, and each step saves the
 * page it leaves. Closing the wizard reports the task ID, trigger and outcome through
 * `WizardStateChangedEvent`. The remaining overrides supply this task's codes and choose which
 * parameter groups are read or written for each trigger type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

using FENROBEX.Translator;

using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.AddOn.TaskUI.AddOnView;

using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;

namespace FENROBEX.Tasks.NotificationTaskUI.ViewModels
{
    /// <summary>
    /// Relies on fields and helpers of ExportDataWizardViewModel, such as `_wizardDataSource`,
    /// `_wizardState`, `_wizardStateFlow`, `Pages`, `CurrentPage` and `_dispatcher`. This class
    /// only chooses the page order and the state transitions.
    /// </summary>
    public class NotificationWizardViewModel : ExportDataWizardViewModel
    {

        #region Constants

        /// <summary>
        /// Code and type share one value; both are copied into the base fields by
        /// SetAddonCodeAndTaskCode.
        /// </summary>
        private const string TASK_CODE = "Notification";
        private const string TASK_TYPE = "Notification";

        /// <summary>
        /// File name of the assembly that holds the task's default messages, joined to this
        /// assembly's folder by LocalDefaultLanguageAssemblyPath.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.NotificationMessage.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.NotificationMessage.Messages.FENROBEXClient.xml";

        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";
        /// <summary>
        /// Fallback culture used when the initial configuration carries no language.
        /// </summary>
        private const string DEFAULT_LANGUAGE = "en-US";

        #endregion Constants

        /// <summary>
        /// Raised only from OnWizardClose, and only when something has subscribed.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        private string _currentLanguage;

        #region Methods

        #region constructor

        /// <summary>
        /// The two request delegates are stored and later handed to every page and to the
        /// components tree factory, which use them for server calls.
        /// </summary>
        public NotificationWizardViewModel(string initialConf, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _currentLanguage = DEFAULT_LANGUAGE;


            // A null or empty language from the configuration leaves the en-US default in place.
            string lang = GetLanguageSTRFromConf(initialConf);
            if (!String.IsNullOrEmpty(lang))
            {
                _currentLanguage = lang;
            }

            // Runs before any TranslateOrSetDefault call below, so every message this constructor
            // sets uses the chosen language.
            InitializeLanguageManager(_currentLanguage);

            // Passed later to SelectComponentsTreeItemFactoryCUI when the components tree is
            // built.
            IgnoreFeeders = true;

            _wizardEndedSuccessfully = false;


            #region Wizard initialization
            // Marks the new data source as needing notification settings.
            _wizardDataSource = new ExportDataWizardDataSource(false);
            _wizardDataSource.NotificationRequiered = true;

            this._binaryRequest = binaryRequest;
            this._xmlRequest = xmlRequest;
            this._newTaskID = Guid.Empty;

            // Default trigger for a new task, set before any configuration has been read.
            this._wizardDataSource.TriggerType = TriggerType.PeriodicAndEvents;
            #endregion Wizard initialization

            // Sets `_taskCode`, `_taskType` and `_taskVersion` before the configuration is parsed.
            SetAddonCodeAndTaskCode();

            // Parse and fill initial configurations
            ParseTaskConfigurationStatus parsingResult =
                ParseInitialConfiguration(initialConf,
                out FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer confContainer,
                out Guid? taskID);
            // ParseSuccessfully applies the parsed time and localization settings and then builds
            // new-task pages. TaskIdMissing builds the same pages without applying those settings.
            // ParseSuccessfullyWithTaskIdAndEditDetails opens the existing task. The two failure
            // cases show an error and build no pages at all.
            switch (parsingResult)
            {
                case ParseTaskConfigurationStatus.ParseSuccessfully:
                    // initial configurations
                    SetNewTimeAndLocalizationSettings(confContainer);
                    CreateTaskInitialPages(true);
                    break;

                case ParseTaskConfigurationStatus.ParseSuccessfullyWithTaskIdAndEditDetails:

                    _isWizardRunningInEditMode = true;
                    // Despite its name, this call runs synchronously up to the point where it
                    // starts the background tree load.
                    InitExistingNotificationsTaskInitialConfigurationAsync((Guid)taskID, confContainer);
                    break;

                case ParseTaskConfigurationStatus.TaskIdMissing:
                    CreateTaskInitialPages(true);
                    break;

                case ParseTaskConfigurationStatus.TaskIdWithoutConfiguration:
                case ParseTaskConfigurationStatus.ParseFailed:

                    VisualState = WizardVisualState.Error;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;

                default:
                    break;

            }
        }


        #endregion constructor


        /// <summary>
        /// Converts this assembly's CodeBase URI to a local path and takes its directory.
        /// TaskUIPath and the language and message paths below are all derived from it.
        /// </summary>
        private string GetAssemblyFolder()
        {
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(NotificationWizardViewModel)).CodeBase).LocalPath);
        }



        protected override string TaskUIPath
        {
            get { return GetAssemblyFolder(); }
        }

        protected override string LocalDefaultLanguageAssemblyPath
        {
            // NotificationMessage.dll
            get { return Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME); }
        }

        protected override string LocalDefaultLanguageResourcePath
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH; }
        }
        /// <summary>
        /// For example, an assembly folder of C:\Tasks yields C:\Tasks\Messages.
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            get { return Path.Combine(GetAssemblyFolder(), "Messages"); }
        }

        #region Commands

        /// <summary>
        /// CloseWizard runs first. The event then carries the task ID and Finished only when the
        /// state is WizardEndWithSuccess; any other state reports Guid.Empty and Cancel.
        /// </summary>
        protected override void OnWizardClose()
        {
            CloseWizard();

            if (WizardStateChangedEvent != null)
            {
                TaskTriggerType taskTrigger;

                // None must be handled here, because ConvertDataSourceTriggerTypeToAddOnTrigger
                // has no case for it and would throw NotSupportedException.
                if (_wizardDataSource.TriggerType == TriggerType.None
                    || _wizardDataSource.TriggerType == TriggerType.DontExport)
                {
                    taskTrigger = TaskTriggerType.None;
                }
                else
                {
                    taskTrigger = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }

                if (_wizardState == ExportDataWizardState.WizardEndWithSuccess)
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, taskTrigger, WizardState.Finished));
                }
                else
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, taskTrigger, WizardState.Cancel));
                }
            }
            
        }
        #endregion Commands

        #region Pages Builders

        /// <summary>
        /// The method builds the first task wizard pages that relevant for creation wizard task
        /// </summary>
        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            // Custom events are requested from the server before any page, the event page
            // included, is built.
            GetCustomeEventsFromServer();

            // Configuration Update wizard
            BuildInitialConfigurationPage(confInitSuccessfully);
            MoveToTheFirstPage();
        }

        /// <summary>
        /// Adds four pages in a fixed order: initial settings, components, events and
        /// notifications. Back navigation uses `Pages[CurrentPageIndex - 1]`, so this order must
        /// match the order of states in MoveToNextPage.
        /// </summary>
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            // Prepare Task initial dialog
            TaskInitialDataConfigurationViewModel initialConfigurationVM =
                new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !confInitSuccessfully, _binaryRequest, _xmlRequest, false, false);

            initialConfigurationVM.ExpanderVisibility = Visibility.Collapsed;

            if (confInitSuccessfully == false)
            {
                VisualState = WizardVisualState.Error;
                _notificationMessage = "Loading Task Error";
            }

            Pages.Add(initialConfigurationVM);

            // Prepare select components page
            CreateComponentsPage();

            //EventPage
            CreateEventPage();

            // Prepare messages configuration 
            CreateNotificationsPage(false);

            // The first page's location and step type are set only after the later pages have been
            // added.
            initialConfigurationVM.PageLocation = WizardPageLocation.First;
            initialConfigurationVM.PageType = PageStepType.TaskSettings;

            CurrentPage = initialConfigurationVM;

            // The state stack starts with SelectExportTask. After MoveToPrevoiusPage pops back
            // from the second state, this bottom entry is what it peeks.
            _wizardState = ExportDataWizardState.SelectExportTask;
            _wizardStateFlow.Push(ExportDataWizardState.SelectExportTask);
            VisualState = WizardVisualState.Main;
            NotificationMessage = "";

        }


        /// <summary>
        /// Edit-mode entry point. It fills the data source from the parsed container and builds
        /// only the initial page at once. The components, event and notification pages are built
        /// later by InitializeExistingComponentsTreeAsync, once the server tree has loaded.
        /// </summary>
        protected void InitExistingNotificationsTaskInitialConfigurationAsync(Guid taskID, ConfigurationParameterAndValueContainer confContainer)
        {

            StandardConfiguration StandardConfigurationProgram = new StandardConfiguration(StandardConfigurationEnum.Notification, FENROBEX.Data.Configurations.Enums.FENROBEXType.Log);


            _editedTaskID = taskID;

            VisualState = WizardVisualState.Loading;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Loading_Task_configurations", "Loading Task Configurations...");


            _isWizardRunningInEditMode = true;


            // This call sets `_isConfigurationCorrectInEditMode`, which is read immediately
            // afterwards.
            FillDataSourceWithConfigurations(confContainer);


            // On a bad configuration the method stops here, so no page is added and no tree load
            // starts.
            if (!_isConfigurationCorrectInEditMode)
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed Due Configuration Missing...");
                return;

            }
            // Prepare Task initial dialog
            TaskInitialDataConfigurationViewModel initialConfigurationVM =
                new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !_isConfigurationCorrectInEditMode, _binaryRequest, _xmlRequest, false, false);

            initialConfigurationVM.ShowAdvancedSettings = false;

            if (_isConfigurationCorrectInEditMode == false)
            {
                VisualState = WizardVisualState.Error;
                _notificationMessage = "Loading Task Error";
            }

            Pages.Add(initialConfigurationVM);

            initialConfigurationVM.PageLocation = WizardPageLocation.First;
            initialConfigurationVM.PageType = PageStepType.TaskSettings;

            CurrentPage = initialConfigurationVM;
            _wizardState = ExportDataWizardState.SelectExportTask;
            _wizardStateFlow.Push(ExportDataWizardState.SelectExportTask);

            // Load Additional Server Info Task in new thread
            Task.Run(async () =>
            {
                // Runs on a thread-pool thread, so every UI change inside the awaited method goes
                // through `_dispatcher`.
                await InitializeExistingComponentsTreeAsync();
            });
            // Runs right after the background load starts, not after it finishes, so the Next
            // button's state is refreshed while the other pages do not exist yet.
            MoveNextCommand.Refresh();

        }


        /// <summary>
        /// Loads the server hierarchy and, on the dispatcher thread, fills the components tree and
        /// restores the saved selections. It then builds the remaining edit-mode pages. A non-OK
        /// server status stops it before any page is built.
        /// </summary>
        protected virtual async Task InitializeExistingComponentsTreeAsync()
        {



            SelectComponentsTreeItemFactoryCUI treeFactory =
              new SelectComponentsTreeItemFactoryCUI(_binaryRequest, _xmlRequest, _wizardDataSource.SelectComponentsSelectedItemsDataSource, IgnoreFeeders);


            // The tree view model is created only once; an existing tree is reused and simply
            // re-initialized below.
            if (_wizardDataSource.ComponentsTree == null)
            {

                _wizardDataSource.ComponentsTree = new TreeViewModelCUI(treeFactory, _wizardDataSource.SelectComponentsSelectedItemsDataSource);
            }

            // Updates the UI directly when the caller owns the dispatcher; otherwise it marshals
            // through Invoke. On the Task.Run path the caller is a pool thread.
            if (_dispatcher.CheckAccess())
            {
                VisualState = WizardVisualState.Loading;
                NotificationMessage =
                    TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            }
            else
            {
                _dispatcher.Invoke(new Action(() =>
                {
                    VisualState = WizardVisualState.Loading;
                    NotificationMessage =
                        TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                }));
            }

            // Starts at the root, given as Guid.Empty. Item1 is the status and Item2 is the root
            // server used below.
            var tuple = await CreateServerSubTreeRecursiveAsync(Guid.Empty, null, null);

            if (tuple.Item1 != FENROBEX.Data.Common.PQZStatus.OK)
            {
                if (_dispatcher.CheckAccess())
                {
                    _wizardVisualState = WizardVisualState.Error;
                    NotificationMessage = EnumHelper.Description(tuple.Item1);
                }
                else
                {
                    _dispatcher.Invoke(new Action(() =>
                    {
                        _wizardVisualState = WizardVisualState.Error;
                        NotificationMessage = EnumHelper.Description(tuple.Item1);
                    }));
                }

                return;
            }


            _wizardDataSource.RootServer = tuple.Item2;

            // The root server's tag map is awaited before the tree is initialized with that
            // server.
            await GetRootServerTagMapAsync(_wizardDataSource.RootServer);

            List<ServerCUI> servers = new List<ServerCUI>();

            servers.Add(_wizardDataSource.RootServer);

            // Tree initialization and page creation both change `Pages` and bound properties, so
            // they run inside this dispatcher call.
            _dispatcher.Invoke(new Action(() =>
            {
                // Falls back to null when there is no requested selection or no tag hierarchy;
                // otherwise it uses the saved tag order.
                List<ConfigurationParameterBase> selectedTagsOrder =
                    _wizardDataSource.RequestedSelectedComponentsAndTags == null
                    || _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy == null
                        ? null
                        : _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy.SelectedTagsOrder;

                _wizardDataSource.ComponentsTree.InitData(servers, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime, _wizardDataSource.DisplayTags,
                    selectedTagsOrder);

                try
                {
                    // Saved components and tags are applied to the tree before the components page
                    // is created from it.
                    AddSelectedComponentsFromDataSource();

                    AddSelectedTagsFromDataSource();

                    CreateComponentsPage();
                    GetCustomeEventsFromServer();

                    CreateEventPage();

                    // Prepare messages configuration 
                    CreateNotificationsPage(false);

                    VisualState = WizardVisualState.Main;
                    NotificationMessage = "";
                    MoveNextCommand.Refresh();
                }
                catch (Exception ex)
                {
                    // A failure while building pages is logged and shown as an error, while the
                    // initial page already added stays in `Pages`.
                    WriteToLog(ex.Message, EventLogEntryType.Error);
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = ex.Message;
                }
            }));
        }

        #endregion Pages Builders

        #region private methods

        /// <summary>
        /// Leaves VisualState set to Loading; both callers set it back to Main after their last
        /// page is built.
        /// </summary>
        protected void CreateEventPage()
        {
            VisualState = WizardVisualState.Loading;
            NotificationMessage =
                TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            EventBaseEventsViewModel eventsVM = new EventBaseEventsViewModel(_wizardDataSource, false, false);

            eventsVM.DoDisplayEventsMargins = false;
            eventsVM.PageType = PageStepType.Event;
            eventsVM.PageLocation = WizardPageLocation.Middle;


            // The edit-mode flag tells the events page whether it is starting from an existing
            // task.
            eventsVM.InitData(_isWizardRunningInEditMode);
            Pages.Add(eventsVM);
        }

        /// <summary>
        /// Pops the current state and makes the new top of the stack current. When a previous page
        /// exists, it saves the page being left, shows the page one index lower, marks it First and
        /// calls OnMoveBack on it.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            if (this.CanMoveToPrevoiusPage)
            {
                VisualState = WizardVisualState.Main;

                // Back to previous page
                _wizardStateFlow.Pop();
                _wizardState = _wizardStateFlow.Peek();

                if (CurrentPageIndex > 0)
                {
                    WizardPageBase currentPageNullable = CurrentPage as WizardPageBase;
                    if (currentPageNullable != null)
                    {
                        currentPageNullable.SaveData();
                    }

                    CurrentPage.PageLocation = WizardPageLocation.Middle;
                    CurrentPage = Pages[CurrentPageIndex - 1];
                    CurrentPage.PageLocation = WizardPageLocation.First;

                    currentPageNullable = CurrentPage as WizardPageBase;
                    if (currentPageNullable != null)
                    {
                        currentPageNullable.OnMoveBack();
                    }
                }
            }
        }

        /// <summary>
        /// Each state first saves the page it expects to be current. If the current page has
        /// another type, an ArgumentNullException with a translated message is thrown. It then
        /// pushes the next state and moves forward one page, so the state order is
        /// SelectExportTask, SelectComponents, ShowEvents, NotificationSettings.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            VisualState = WizardVisualState.Main;

            try
            {
                switch (_wizardState)
                {
                    case ExportDataWizardState.SelectExportTask:
                        SaveDataOfFirstPage();

                        // In new-task mode, the components tree and the later pages are built here
                        // by InitializeComponentsTreeAsync. In edit mode they already exist, so
                        // the wizard just moves to the next index.
                        if (_isWizardRunningInEditMode == false)
                        {
                            await InitializeComponentsTreeAsync(null);
                        }
                        else
                        {
                            MoveToNextPageInPagesArray();
                        }

                        _wizardState = ExportDataWizardState.SelectComponents;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectComponents);

                        break;

                    case ExportDataWizardState.SelectComponents:
                        SelectComponentsPageViewModel selectComponentsPageVM = CurrentPage as SelectComponentsPageViewModel;
                        if (selectComponentsPageVM != null)
                        {
                            selectComponentsPageVM.SaveData();
                        }
                        else
                        {
                            throw new System.ArgumentNullException(
                                TranslationManager.Instance.TranslateOrSetDefault(
                                    "Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                    "Pages flow error in wizard"));
                        }

                        // Move Next
                        _wizardState = ExportDataWizardState.ShowEvents;
                        _wizardStateFlow.Push(ExportDataWizardState.ShowEvents);
                        MoveToNextPageInPagesArray();
                        break;

                    case ExportDataWizardState.ShowEvents:
                        EventBaseEventsViewModel eventsVMNullable = CurrentPage as EventBaseEventsViewModel;
                        if (eventsVMNullable != null)
                        {
                            eventsVMNullable.SaveData();
                        }
                        else
                        {
                            throw new System.ArgumentNullException(
                                TranslationManager.Instance.TranslateOrSetDefault(
                                    "Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                    "Pages flow error in wizard"));

                        }

                        _wizardState = ExportDataWizardState.NotificationSettings;
                        _wizardStateFlow.Push(ExportDataWizardState.NotificationSettings);
                        MoveToNextPageInPagesArray();
                        break;

                    case ExportDataWizardState.NotificationSettings:
                        NotificationsWindowViewModel messagesConfigurationVMNullable = CurrentPage as NotificationsWindowViewModel;
                        if (messagesConfigurationVMNullable != null)
                            messagesConfigurationVMNullable.SaveData();
                        else
                            throw new System.ArgumentNullException(
                                TranslationManager.Instance.TranslateOrSetDefault(
                                    "Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                    "Pages flow error in wizard"));

                        // Not awaited, so MoveToNextPage returns while task creation is still
                        // running.
                        CreateNewTaskAsync();
                        break;

                    case ExportDataWizardState.WizardEndWithSuccess:
                        OnWizardClose();
                        break;

                    case ExportDataWizardState.WizardEndWithFailure:
                        break;

                    default:
                        break;
                }
            }
            catch
            {
                throw;
            }
        }





        /// <summary>
        /// Does nothing when the current page is not the initial configuration page.
        /// </summary>
        protected override void SaveDataOfFirstPage()
        {
            TaskInitialDataConfigurationViewModel taskInitialData = CurrentPage as TaskInitialDataConfigurationViewModel;
            if (taskInitialData != null)
                taskInitialData.SaveData();
        }

        /// <summary>
        /// Both PeriodicOnly and PeriodicAndEvents map to Schedule, and EventsOnly maps to
        /// EventBase. None and any other unlisted value throw NotSupportedException.
        /// </summary>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.PeriodicOnly:
                    return TaskTriggerType.Schedule;

                case TriggerType.EventsOnly:
                    return TaskTriggerType.EventBase;

                case TriggerType.PeriodicAndEvents:
                    return TaskTriggerType.Schedule;

                case TriggerType.DontExport:
                    return TaskTriggerType.None;

                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        #endregion private methods

        #region External Actions implementation

        /// <summary>
        /// Supplies the base class with this task's code, type and version.
        /// </summary>
        protected override void SetAddonCodeAndTaskCode()
        {
            _taskCode = TASK_CODE;
            _taskType = TASK_TYPE;
            _taskVersion = "1.0.0.23";
        }

        protected override void SetCreatePeriodicOnlyStatePages()
        {
            CreatePeriodicOnlyStatePages(true, true, true, false, true);
        }

        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer,
                true,
                true,
                true,
                true,
                true);

        }

        /// <summary>
        /// Reads the periodic groups in turn: low, periodic high, periodic waveform, energy and
        /// event-log events. It returns false at the first group that fails, leaving the later
        /// groups unread.
        /// </summary>
        protected override bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            if (!ReadLowParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadPeriodBaseHighParametersConfigurations(taskConfigurations))
                return false;


            if (!ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;


            if (!ReadEnergyParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventLogEventsConfigurations(taskConfigurations))
                return false;

            return true;
        }

        /// <summary>
        /// Event-only tasks read data-event records and then the event-based high and waveform
        /// groups, stopping at the first failure.
        /// </summary>
        protected override bool ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations))
                return false;

            if (!ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;


            return true;
        }

        /// <summary>
        /// Reads the union of the periodic and event groups, with data-event records first and
        /// event-log events last. The first failure ends the read with false.
        /// </summary>
        protected override bool ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations))
                return false;

            if (!ReadLowParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadPeriodBaseHighParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEnergyParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventLogEventsConfigurations(taskConfigurations))
                return false;

            return true;
        }

        /// <summary>
        /// Reads only the event-based high and waveform groups, not the data-event records that
        /// ReadEventOnlyParameters reads.
        /// </summary>
        protected override bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            if (!ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;


            return true;
        }

        /// <summary>
        /// The base running-time settings are written first, then this task's notification settings
        /// are added to the same container.
        /// </summary>
        protected override void WriteRunningTimeConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {

            base.WriteRunningTimeConfigurations(addOnTaskConfigurationContainer);
            WriteTaskOntofications(addOnTaskConfigurationContainer);
        }



        #region Localization And Globalization

        #region Language Utils

        /// <summary>
        /// Loads the named assembly from the executing assembly's directory and reads the embedded
        /// resource as text. It then parses that text as XML into a key-to-text dictionary. Any
        /// exception is swallowed and null is returned.
        /// </summary>
        private Dictionary<string, string> LoadLanguageFromResource(string assemblyName, string reasourcePath)
        {
            Dictionary<string, string> languageDictionary = null;
            try
            {
                Assembly localAssembly = Assembly.LoadFrom(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + assemblyName);
                String s = string.Empty;
                // A missing resource name makes GetManifestResourceStream return null.
                // StreamReader then throws ArgumentNullException, which the empty catch turns into
                // a null result.
                using (Stream stream = localAssembly.GetManifestResourceStream(reasourcePath))
                {
                    using (StreamReader streamReader = new System.IO.StreamReader(stream))
                    {
                        s = streamReader.ReadToEnd();
                    }
                }

                languageDictionary = TranslateUtils.LoadLanguageFromXMLString(s);
            }
            catch { }

            return languageDictionary;
        }
        #endregion Language Utils
        #endregion Localization And Globalization


        #endregion External Actions implementation
        #endregion Methods
    }
}
