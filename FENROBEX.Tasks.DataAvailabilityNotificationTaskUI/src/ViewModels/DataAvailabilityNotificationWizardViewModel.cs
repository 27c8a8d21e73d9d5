/*
 * Runs a multi-page wizard that creates or edits a data availability notification task. The pages
 * are initial settings, component selection, data availability settings and notifications. The
 * constructor picks a language, parses the incoming configuration and either builds every page at
 * once (new task) or adds only the first page and loads the server tree on a background task
 * before appending the rest (edit). Moving forward or back follows `_wizardState` and the
 * `_wizardStateFlow` stack, whose top always matches the current state. Writing the task converts
 * hour values to seconds, and reading an existing task converts them back.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTaskUI.ViewModels
{
    /// <summary>
    /// Specializes the shared export-data wizard by supplying this task's codes, page set, trigger
    /// mapping and the three data availability parameters, while the base class owns the state
    /// fields, page list and commands.
    /// </summary>
    public class DataAvailabilityNotificationWizardViewModel : ExportDataWizardViewModel
    {
        #region Constants

        private const string TASK_CODE = "DataAvailabilityNotification";
        private const string TASK_TYPE = "DataAvailabilitytNotification";


        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.DataAvailabilityNotificationMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.DataAvailabilityNotificationMessages.Messages.FENROBEXClient.xml";

        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";

        private const string DEFAULT_LANGUAGE = "en-US";

        #endregion

        #region Properties

        /// <summary>
        /// Chosen in the constructor: the language read from the initial configuration, or "en-US"
        /// when that value is null or empty.
        /// </summary>
        string _currentLanguage;
        /// <summary>
        /// Starts true, so the first pass through component selection always initializes the data
        /// availability page. After that pass it becomes true again only when the selected
        /// component IDs change.
        /// </summary>
        private bool _isAnotherComponentSelected;

        #endregion

        #region Ctor
        /// <summary>
        /// `binaryRequest` and `xmlRequest` are kept as fields and passed to every page and tree
        /// factory that talks to the server. The outcome of parsing `initialConf` decides whether
        /// pages are built here, loading starts in edit mode, or the wizard stops in the failed
        /// state.
        /// </summary>
        public DataAvailabilityNotificationWizardViewModel(
    string initialConf,
    Func<byte[], byte[]> binaryRequest,
    Func<string, string> xmlRequest)
        {
            _currentLanguage = DEFAULT_LANGUAGE;
            var language = GetLanguageSTRFromConf(initialConf);
            if (!string.IsNullOrEmpty(language))
            {
                _currentLanguage = language;
            }

            // Runs before the configuration is parsed, so the messages set in the switch below
            // come after the language manager is set up.
            InitializeLanguageManager(_currentLanguage);

            // Passed later to the component tree item factory in
            // InitializeExistingComponentsTreeAsync.
            IgnoreFeeders = true;

            _wizardEndedSuccessfully = false;
            // The data source is this task's notification subtype. Later code casts
            // `_wizardDataSource` back to it to reach the duration and threshold properties.
            _wizardDataSource = new ExportDANotificationsWizardDataSource();
            (_wizardDataSource as ExportDANotificationsWizardDataSource).NotificationRequiered = true;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _newTaskID = Guid.Empty;
            // Default trigger for a new task. OnWizardClose maps Periodic to
            // TaskTriggerType.Schedule.
            _wizardDataSource.TriggerType = TriggerType.Periodic;
            _isAnotherComponentSelected = true;
            // Fills `_taskCode`, `_taskType` and `_taskVersion` before the configuration is
            // parsed.
            SetAddonCodeAndTaskCode();
            ConfigurationParameterAndValueContainer initialConfigurations;
            Guid? taskID;

            switch (this.ParseInitialConfiguration(initialConf, out initialConfigurations, out taskID))
            {
                // New task with settings: time and localization values from the configuration are
                // applied first, then all pages are created.
                case ParseTaskConfigurationStatus.NewTaskWithSettings:
                    SetNewTimeAndLocalizationSettings(initialConfigurations);
                    CreateTaskInitialPages(true);
                    break;

                // Edit mode: `taskID` is read with `.Value` only in this branch.
                case ParseTaskConfigurationStatus.EditExistingTaskWithSettings:
                    _isWizardRunningInEditMode = true;
                    InitExistingNotificationsTaskInitialConfigurationAsync(taskID.Value, initialConfigurations);
                    break;

                case ParseTaskConfigurationStatus.NewTaskWithoutSettings:
                    CreateTaskInitialPages(true);
                    break;

                // Editing without settings falls through to the same failure as an invalid
                // parameter. No pages are created, so the wizard only shows the failure message.
                case ParseTaskConfigurationStatus.EditExistingTaskWithoutSettings:
                case ParseTaskConfigurationStatus.InvalidParameter:
                    VisualState = WizardVisualState.Failed;
                    this.NotificationMessage = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Raised only from OnWizardClose. It carries the task ID with Finished when the wizard
        /// completed, or Guid.Empty with Cancel otherwise.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        /// <summary>
        /// New-task path: BuildInitialConfigurationPage appends all four pages, then
        /// MoveToTheFirstPage shows the first one.
        /// </summary>
        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            this.BuildInitialConfigurationPage(confInitSuccessfully);
            MoveToTheFirstPage();
        }

        /// <summary>
        /// Edit-mode setup. It adds only the initial settings page and starts the server tree load
        /// on a thread-pool task. That task appends the component, data availability and
        /// notification pages, so the Pages order matches the new-task path.
        /// </summary>
        protected void InitExistingNotificationsTaskInitialConfigurationAsync(Guid taskID, ConfigurationParameterAndValueContainer confContainer)
        {
            var managementClient = new StandardConfiguration(StandardConfigurationEnum.FENROBEXManagementService, FENROBEXType.System);
            _editedTaskID = taskID;
            VisualState = WizardVisualState.InProgress;
            this.NotificationMessage = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Loading_Task_configurations", "Loading Task Configurations...");


            _isWizardRunningInEditMode = true;

            // `_isConfigurationCorrectInEditMode` is read only after the data source has been
            // filled from the container.
            this.FillDataSourceWithConfigurations(confContainer);

            if (!_isConfigurationCorrectInEditMode)
            {
                VisualState = WizardVisualState.Failed;
                this.NotificationMessage = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed Due Configuration Missing...");
                return;
            }
            // The third argument is true when the configuration is incorrect; here it is always
            // false because of the early return above.
            var responsePage = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !_isConfigurationCorrectInEditMode,
                _binaryRequest, _xmlRequest, false, false);
            responsePage.ShowAdvancedSettings = false;//in role mode we dont need it - IsRoleMode

            if (!_isConfigurationCorrectInEditMode)
            {

                VisualState = WizardVisualState.Failed;
                _notificationMessage = "Loading Task Error";
            }

            this.Pages.Add(responsePage);

            responsePage.PageLocation = WizardPageLocation.FirstPage;
            responsePage.PageType = PageStepType.InitialSettingsStep;
            this.CurrentPage = responsePage;

            // Seeds the state stack with InitialConfiguration so that MoveToPrevoiusPage can later
            // Peek back to it.
            _wizardState = ExportDataWizardState.InitialConfiguration;
            _wizardStateFlow.Push(ExportDataWizardState.InitialConfiguration);
            // The tree load runs away from the UI thread. This is why
            // InitializeExistingComponentsTreeAsync marshals its UI property updates through
            // `_dispatcher`.
            Task.Run(async () => { await InitializeExistingComponentsTreeAsync(); });
            // Re-evaluates whether Next can run now that the first page is current.
            MoveNextCommand.Refresh();

        }
        /// <summary>
        /// Advances the state machine one step: it saves the current page, pushes the next state
        /// and moves to the next page in Pages. From the notifications page it creates the task,
        /// and in TaskCanBeCreated it closes the wizard.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            VisualState = WizardVisualState.Valid;   //closes message box
            try
            {
                switch (_wizardState)
                {
                    //initialConf page
                    case ExportDataWizardState.InitialConfiguration:
                        {
                            this.SaveDataOfFirstPage();
                            // A new task loads the server tree only now. In edit mode the tree was
                            // already requested from the constructor, so the wizard just advances
                            // to the existing components page.
                            if (!_isWizardRunningInEditMode)
                                await InitializeComponentsTreeAsync();
                            else
                                MoveToNextPageInPagesArray();
                            _wizardState = ExportDataWizardState.ComponentSelection;
                            _wizardStateFlow.Push(ExportDataWizardState.ComponentSelection);
                            break;
                        }

                    //Component Selection Page
                    case ExportDataWizardState.ComponentSelection:
                        {
                            var selectComponentsPageVm = this.CurrentPage as SelectComponentsPageViewModel;

                            // Compares all previously selected components with those now selected
                            // in the tree. Any added, removed or changed component sets the flag.
                            var previousComponentIds = _wizardDataSource.SelectedComponents.Select(c => c.ComponentID).ToList();
                            // Both lists hold component IDs: the saved selection from the last
                            // pass, and the items currently ticked in the tree.
                            var currentComponentIds = _wizardDataSource.SelectComponentsSelectedItemsDataSource.
                                GetSelectedComponents().Select(c => c.ComponentID).ToList();
                            if (previousComponentIds.Count != currentComponentIds.Count || previousComponentIds.Except(currentComponentIds).Any())
                            {
                                _isAnotherComponentSelected = true;
                            }

                            // If the current page is not the component selection page, the flow is
                            // out of order and an exception with a translated message is thrown.
                            if (selectComponentsPageVm != null)
                            {
                                selectComponentsPageVm.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }

                            // The state is pushed and the page advanced before the cast below, so
                            // CurrentPage is already the data availability page when it is
                            // initialized.
                            _wizardState = ExportDataWizardState.ExportDataConfiguration;
                            _wizardStateFlow.Push(ExportDataWizardState.ExportDataConfiguration);
                            MoveToNextPageInPagesArray();

                            var exportDataConfigPageVM = this.CurrentPage as DataAvialbilityConfigsViewModel;
                            if (exportDataConfigPageVM != null && _isAnotherComponentSelected)
                            {
                                // InitData runs only when the selection changed. This keeps the
                                // user's entries on that page when they step back and forward
                                // without changing components.
                                exportDataConfigPageVM.InitData(_isWizardRunningInEditMode, this._xmlRequest);
                            }

                            // Cleared after every pass, so a later round trip that keeps the same
                            // components keeps the page's data.
                            _isAnotherComponentSelected = false;
                            break;
                        }
                    case ExportDataWizardState.ExportDataConfiguration:
                        {
                            var exportDataConfigPageVM = this.CurrentPage as DataAvialbilityConfigsViewModel;

                            if (exportDataConfigPageVM != null)
                            {
                                exportDataConfigPageVM.SaveData();
                            }
                            else
                            {
                                throw new ArgumentNullException(Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }

                            // The data availability page is saved before moving, so its values are
                            // in the data source when the task configuration is written later.
                            _wizardState = ExportDataWizardState.NotificationsConfigurationWindow;
                            _wizardStateFlow.Push(ExportDataWizardState.NotificationsConfigurationWindow);
                            MoveToNextPageInPagesArray();
                            break;
                        }

                    case ExportDataWizardState.NotificationsConfigurationWindow:
                        {
                            var responsePage = this.CurrentPage as NotificationsWindowViewModel;
                            if (responsePage != null)
                            {
                                responsePage.SaveData();
                            }

                            else
                            {
                                throw new ArgumentNullException(Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard", "Pages flow error in wizard"));
                            }

                            // Task creation starts only after the notifications page has saved its
                            // data.
                            CreateNewTaskAsync();
                            break;
                        }
                    // Reached once the task can be created. Pressing Next again closes the wizard,
                    // and OnWizardClose then reports Finished.
                    case ExportDataWizardState.TaskCanBeCreated:
                        {
                            OnWizardClose();
                            break;
                        }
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
        /// Pop removes the current state and Peek restores the previous one without removing it,
        /// which keeps the stack top equal to `_wizardState`. This needs at least two entries on
        /// the stack, and relies on the CanMoveToPrevoiusPage check before it.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            if (this.CanMoveToPrevoiusPage)
            {
                VisualState = WizardVisualState.Valid;
                _wizardStateFlow.Pop();
                _wizardState = _wizardStateFlow.Peek();

                if (this.CurrentPageIndex > 0)
                {
                    //save current page data before moving
                    var saveCurrentPage = this.CurrentPage as WizardPageBase;
                    // Saves the page being left, so its entries survive when the user moves
                    // forward again.
                    if (saveCurrentPage != null) saveCurrentPage.SaveData();

                    this.CurrentPage.PageLocation = WizardPageLocation.NotFirstOrLastPage;
                    this.CurrentPage = Pages[this.CurrentPageIndex - 1];
                    this.CurrentPage.PageLocation = WizardPageLocation.FirstPage;

                    //notify page before showing
                    var notifyCurrentPage = this.CurrentPage as WizardPageBase;
                    // Lets the page shown again react to being returned to.
                    if (notifyCurrentPage != null) notifyCurrentPage.OnMoveBack();
                }
            }
        }

        
        #endregion

        #region Private Functions

        /// <summary>
        /// Loads the server tree in three steps: the recursive server and component tree, the tags
        /// for every server, then the component tree view model and the remaining pages built on
        /// the UI thread. It returns early with a failure message if the server request does not
        /// return OK.
        /// </summary>
        protected virtual async Task InitializeExistingComponentsTreeAsync()
        {
            var selectComponentsTreeItemFactoryCUI = new SelectComponentsTreeItemFactoryCUI(_binaryRequest, _xmlRequest,
             _wizardDataSource.SelectComponentsSelectedItemsDataSource, IgnoreFeeders);

            // The tree view model is created only once, so a second call reuses the existing
            // instance.
            if (_wizardDataSource.ComponentsTree == null)
            {
                _wizardDataSource.ComponentsTree = new TreeViewModelCUI(selectComponentsTreeItemFactoryCUI, _wizardDataSource.SelectComponentsSelectedItemsDataSource);
            }

            // Status properties are set directly when already on the dispatcher thread. Otherwise
            // they are set through `_dispatcher.Invoke`, because this method is started with
            // Task.Run from edit-mode setup.
            if (_dispatcher.CheckAccess())
            {

                VisualState = WizardVisualState.InProgress;
                NotificationMessage = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            }
            else
            {
                _dispatcher.Invoke(() =>
                {
                    VisualState = WizardVisualState.InProgress;
                    NotificationMessage = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                });
            }

            #region Step 1: Create (recursively) Sub-Server Tree with Components + Modules:
            // Starts the recursive build at the root, with Guid.Empty and no parent. Item1 is the
            // status and Item2 is the built server.
            var serverWithStatus = await CreateServerSubTreeRecursiveAsync(Guid.Empty, null);
            if (serverWithStatus.Item1 == PQZStatus.OK)
            {
                _wizardDataSource.RootServer = serverWithStatus.Item2;
            }
            else
            {
                if (_dispatcher.CheckAccess())
                {
                    // On failure the visual state is written to the backing field here, while the
                    // message goes through the NotificationMessage property.
                    _wizardVisualState = WizardVisualState.Failed;
                    NotificationMessage = Translator.EnumHelper.Description(serverWithStatus.Item1);
                }
                else
                {
                    _dispatcher.Invoke(() =>
                    {
                        _wizardVisualState = WizardVisualState.Failed;
                        NotificationMessage = Translator.EnumHelper.Description(serverWithStatus.Item1);
                    });

                }
                // Stops before Step 2, so no tags are read and no further pages are added after a
                // failed server request.
                return;
            }
            #endregion

            #region Step 2: Get (recursively) Server Tags:

            await GetRootServerTagMapAsync(_wizardDataSource.RootServer);

            #endregion

            #region Step 3: Create Components Tree from Server Tree + Create Tree + link between Components Nodes and Actual Components
            var roots = new List<ServerCUI>();
            // Build one root tree
            roots.Add(_wizardDataSource.RootServer);


            // Tree initialization and page creation run on the UI thread because they create and
            // change view models shown by the wizard.
            _dispatcher.Invoke(() =>
            {
                // Null when either the requested selection or its tag hierarchy is missing.
                // Otherwise it is the saved tag order used to pre-fill the tree.
                var prePopulatedComponents = _wizardDataSource.RequestedSelectedComponentsAndTags == null ||
                _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy == null
                ? null : _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy.SelectedTagsOrder;
                _wizardDataSource.ComponentsTree.InitData(roots, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime, _wizardDataSource.DisplayTags, prePopulatedComponents);

                try
                {
                    // Both Add calls depend on the tree nodes that InitData has just created.
                    AddSelectedComponentsFromDataSource(); //after init tree is done

                    AddSelectedTagsFromDataSource(); // after init tree is done

                    #region ComponentTree Page - First Screen for user
                    // Pages are appended in navigation order (components, data availability,
                    // notifications), since MoveToNextPage steps through Pages by index.
                    CreateComponentsPage();
                    #endregion

                    #region LaunchBySettings 

                    CreateInputTaskConfigurationPage();
                    #endregion

                    #region Event Notifications Page - OutPut Task Page
                    CreateNotificationsPage(false);

                    #endregion

                    // Clears the busy state that CreateInputTaskConfigurationPage left behind.
                    VisualState = WizardVisualState.Valid;

                    #region hide notifiation load 
                    NotificationMessage = "";
                    #endregion


                    MoveNextCommand.Refresh();
                }
                catch (Exception ex)
                {
                    WriteToLog(ex.Message, EventLogEntryType.Error);
                    VisualState = WizardVisualState.Failed;
                    NotificationMessage = ex.Message;
                }
            });

            #endregion
        }

        /// <summary>
        /// Create Input Task Configuration Page
        /// </summary>
        protected void CreateInputTaskConfigurationPage()
        {
            // This leaves the wizard in InProgress. Both callers set VisualState back to Valid
            // after all pages have been added.
            VisualState = WizardVisualState.InProgress;
            NotificationMessage = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            var exportDataPageVM = new DataAvialbilityConfigsViewModel(_wizardDataSource,false,"Data availability configuration");
            exportDataPageVM.PageType = PageStepType.GeneralSettingsInput;
            exportDataPageVM.PageLocation = WizardPageLocation.NotFirstOrLastPage;
            Pages.Add(exportDataPageVM);
        }

        private void ChannelEventsWindowVM_ChannelErrorMessage_Occured(object sender, EventArgs e)
        {

        }

        #endregion

        #region Override properties and functions

        /// <summary>
        /// The default-language message assembly is expected next to this task's own assembly.
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                return System.IO.Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }

        private string GetAssemblyFolder()
        {
            // Converts the assembly's CodeBase URI into a local file path and returns its
            // directory.
            return System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetAssembly(typeof(DataAvailabilityNotificationWizardViewModel)).CodeBase).LocalPath);
        }

        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                // Task message files are read from a Messages subfolder next to the assembly.
                return System.IO.Path.Combine(GetAssemblyFolder(), "Messages");
            }
        }

        protected override string TaskUIPath
        {
            get
            {
                return GetAssemblyFolder();
            }
        }

        /// <summary>
        /// Appends the initial settings, component, data availability and notification pages in
        /// that order, then makes the first one current. When `confInitSuccessfully` is false, the
        /// first page is built in its error mode and the wizard is marked failed, but the remaining
        /// pages are still added.
        /// </summary>
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            var taskInitialDataConfigurationViewModel = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !confInitSuccessfully,
                _binaryRequest, _xmlRequest, false, false);
            taskInitialDataConfigurationViewModel.ExpanderVisibility = Visibility.Hidden;

            if (!confInitSuccessfully)
            {

                VisualState = WizardVisualState.Failed;
                _notificationMessage = "Loading Task Error";
            }

            this.Pages.Add(taskInitialDataConfigurationViewModel);

            #region Create Pages For Export Task

            CreateComponentsPage();

            #region LaunchBySettings 
            CreateInputTaskConfigurationPage();
            #endregion

            #region Event Notifications Page - OutPut Task Page
            CreateNotificationsPage(false);
            #endregion

            #endregion

            taskInitialDataConfigurationViewModel.PageLocation = WizardPageLocation.FirstPage;
            taskInitialDataConfigurationViewModel.PageType = PageStepType.InitialSettingsStep;
            this.CurrentPage = taskInitialDataConfigurationViewModel;

            // Seeds the state stack with the first state, as the edit-mode path does.
            _wizardState = ExportDataWizardState.InitialConfiguration;
            _wizardStateFlow.Push(ExportDataWizardState.InitialConfiguration);

            // Replaces the InProgress state left by CreateInputTaskConfigurationPage, so the first
            // page opens ready for input.
            VisualState = WizardVisualState.Valid;

            NotificationMessage = "";
        }

        /// <summary>
        /// Closes the wizard first, then notifies the subscriber if there is one, with an outcome
        /// based on whether the flow reached TaskCanBeCreated.
        /// </summary>
        protected override void OnWizardClose()
        {
            CloseWizard();
            if (WizardStateChangedEvent != null)
            {
                TaskTriggerType taskTriggerType;
                // Manual triggers skip the conversion. OnManual has no case there and would reach
                // the throwing default.
                if (_wizardDataSource.TriggerType != TriggerType.OnBinaryWrittenManual &&
                    _wizardDataSource.TriggerType != TriggerType.OnManual)
                {
                    taskTriggerType = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }
                else
                {
                    taskTriggerType = TaskTriggerType.Instance; // actually there are not used
                }

                // Only a finished wizard reports the data source's TaskID. A cancel always reports
                // Guid.Empty.
                if (_wizardState == ExportDataWizardState.TaskCanBeCreated)
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, taskTriggerType,
                         WizardState.Finished, null));
                }
                else
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, taskTriggerType,
                        WizardState.Cancel, null));
                }
            }
        }

        /// <summary>
        /// Maps OnBinaryWrittenAuto to EventBase and Periodic to Schedule. OnRequest and
        /// OnBinaryWrittenManual both map to Instance. Any other trigger, such as OnManual, throws
        /// NotSupportedException.
        /// </summary>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.OnBinaryWrittenAuto:
                    return TaskTriggerType.EventBase;

                case TriggerType.Periodic:
                    return TaskTriggerType.Schedule;

                case TriggerType.OnRequest:
                    return TaskTriggerType.Instance;

                case TriggerType.OnBinaryWrittenManual:
                    return TaskTriggerType.Instance;

                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        /// <summary>
        /// This and the next three trigger-specific read hooks read nothing and report success. The
        /// values this task needs are read in ReadCommonExportTaskConfigurations.
        /// </summary>
        protected override bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            return true;
        }

        protected override bool ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            return true;
        }

        protected override bool ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            return true;
        }

        protected override bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            return true;
        }

        protected override void SaveDataOfFirstPage()
        {
            // Does nothing when the current page is not the initial settings page.
            var saveCurrentPage = this.CurrentPage as TaskInitialDataConfigurationViewModel;
            if (saveCurrentPage != null) saveCurrentPage.SaveData();
        }

        protected override void SetAddonCodeAndTaskCode()
        {

            _taskCode = TASK_CODE;
            _taskType = TASK_TYPE;
            _taskVersion = "1.0.0.8";
        }

        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            base.AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer, true, true, true, true, true);
        }

        // Create those pages just in PeriodicOnly and PeriodicAndEvent trigger
        protected override void SetCreatePeriodicOnlyStatePages()
        {
            CreatePeriodicOnlyStatePages(true, true, true, false, true);
        }

        /// <summary>
        /// Writes the three data availability parameters, converting hour values from the data
        /// source into seconds. ReadCommonExportTaskConfigurations reverses these conversions.
        /// </summary>
        private void AddDataAvailabilityConfigsNotificationsToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            var dataAvailabilityDataSource = _wizardDataSource as ExportDANotificationsWizardDataSource;

            // Hours to whole seconds: a duration of 2 hours is stored as 7200.
            addOnTaskConfigurationContainer.AddParamWithValue<long>(StandardConfigurationEnum.AVAILABLE_TIME_IN_Second.ToString(), FENROBEXType.INT8, (long)(dataAvailabilityDataSource.DurationToCheckOfDataInHourse * 60 * 60));
            addOnTaskConfigurationContainer.AddParamWithValue<float>(StandardConfigurationEnum.STD_DA_THRESHOLD.ToString(), FENROBEXType.REAL4, dataAvailabilityDataSource.ThresholdOfBinaryInDB);
            // Rounded up to whole seconds: 0.25 hours gives 900, and 0.0001 hours (0.36 s) gives
            // 1.
            addOnTaskConfigurationContainer.AddParamWithValue<float>(StandardConfigurationEnum.STD_DA_DELAY_BETWEEN_CHECKS_IN_SEC.ToString(), FENROBEXType.INT4, (int)Math.Ceiling(dataAvailabilityDataSource.DurationToCheckLastBinaryTimeInHourse * 60 * 60));

        }
        /// <summary>
        /// Writes output-file record types, the wait-for-data hours, output folder settings, the
        /// data availability parameters and the serialized electrical mapping into the task
        /// configuration container, in that order.
        /// </summary>
        protected override void WriteRunningTimeConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            AddExportDataOutputFileRecordsTypeToConfigurations(addOnTaskConfigurationContainer);

            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, _wizardDataSource.WaitForDataInHours);
            AddTaskOutputFolderConfigurations(addOnTaskConfigurationContainer);

            AddDataAvailabilityConfigsNotificationsToConfigurations(addOnTaskConfigurationContainer);

            // The selected components' electrical mapping is serialized to an XML string and
            // stored as a single configuration value.
            var componentsElectricalMapMLString = TaskXMLUtility.WriteComponentsElectricalMap(_wizardDataSource.SelectedComponentsElecricalMapping, false);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.ExportComponentElectricalInfoConfigurations, componentsElectricalMapMLString);
        }
        /// <summary>
        /// Returns false when the container has no STD_TASK_CONFIGURATIONS entry. Otherwise it
        /// parses that nested XML, converts the seconds back to hours on the data source and then
        /// returns the base class's result.
        /// </summary>
        protected override bool ReadCommonExportTaskConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            string readConfigString;

            if (!confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out readConfigString))
            {
                return false;
            }

            // The stored value is itself an XML configuration container, so it is parsed into its
            // own container before values are read.
            var exportDataTaskConfigs = PQZxmlReader.ReadConfigurationAndValueContainer(readConfigString);
            var durationToCheckOfDataInHourse = exportDataTaskConfigs.GetConfigurationValue<long>(StandardConfigurationEnum.AVAILABLE_TIME_IN_Second);
            var thresholdOfBinaryInDB = exportDataTaskConfigs.GetConfigurationValue<float>(StandardConfigurationEnum.STD_DA_THRESHOLD);
            var durationToCheckLastBinaryTimeInHourse = exportDataTaskConfigs.GetConfigurationValue<int>(StandardConfigurationEnum.STD_DA_DELAY_BETWEEN_CHECKS_IN_SEC);

            var dataAvailabilityDataSource = _wizardDataSource as ExportDANotificationsWizardDataSource;

            // Float division: 1800 seconds becomes 0.5 hours.
            dataAvailabilityDataSource.DurationToCheckLastBinaryTimeInHourse = durationToCheckLastBinaryTimeInHourse / 3600f;
            // The stored value is a long, so this is integer division: 7200 seconds becomes 2
            // hours, and any remainder below a full hour is dropped.
            dataAvailabilityDataSource.DurationToCheckOfDataInHourse = durationToCheckOfDataInHourse / 3600;
            dataAvailabilityDataSource.ThresholdOfBinaryInDB = thresholdOfBinaryInDB;

            // The task-specific values are set first, and the base class's common export settings
            // decide the final result.
            return base.ReadCommonExportTaskConfigurations(confContainer);
        }

        #endregion
    }
}
