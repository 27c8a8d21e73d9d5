/*
 * A multi-page wizard view model that builds or edits a unit maintenance task, which sends
 * configuration, upgrade, certificate and CA files to selected units. The constructor loads the
 * language, fixes the task code, and then either builds the page list or loads an existing task.
 * MoveToNextPage is a state machine that advances through the pages in this order: connection
 * settings, single configuration, unit type, components, action type, notifications. Before the
 * unit type page is shown, the direct components of the root server are scanned into a shared
 * per-component IP map. That map then filters the component tree and disables units with no IP. On
 * finish, a background worker packs the chosen files into a nested configuration container and
 * creates or updates the task.
 */
namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using Data;
    using Data.Common.Values;
    using Data.Component.Enum;
    using Data.Configurations;
    using Data.Configurations.Enums;
    using Microsoft.Practices.Prism.Commands;
    using Controllers;
    using FENROBEX.CommonUI.Controllers;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.CommonUI.ExportWizard.Enums;
    using ViewModels.Pages;
    using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
    using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
    using FENROBEX.CommonUI.ExportWizard.ViewModels;
    using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.CommonUI.ViewModels.ComponentsTree;
    using FENROBEX.CommonUI.ViewModels.Configuration;
    using FENROBEX.CommonUI.ViewModels.Wizard;
    using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
    using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
    using Translator;
    using FENROBEX.AddOn.TaskUI.AddOnView.Events;
    using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
    using FENROBEX.AddOn.TaskUI.AddOnView;
    using TelroLor;
    using FENROBEX.PQZxml;

    /// <summary>
    /// Extends the export data wizard, but it exports no measurement records. The record-specific
    /// overrides near the end are therefore no-ops.
    /// </summary>
    public class UnitMaintenanceWizardViewModel : ExportDataWizardViewModel
    {
        /// <summary>
        /// Dialog controller that the constructor creates and hands to the action type page.
        /// </summary>
        public IDialogController UnitMaintenanceDialogController { get; set; }

        #region Constants
        private const string TASK_CODE = "UnitMaintenance";
        private const string TASK_TYPE = "Control";
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.UnitMaintenanceMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.UnitMaintenanceMessages.Messages.FENROBEXUnitMaintenance.xml";
        private const string TASK_MESSAGES_DIRECTORY_NAME = "Messages";
        /// <summary>
        /// Largest file size, in bytes, that is embedded inline in the task configuration (204800 =
        /// 200 × 1024). A file at or above this size is sent separately instead.
        /// </summary>
        private const long MAX_SIZE_FOR_FILE_TO_SEND = 204800L;
        #endregion

        /// <summary>
        /// Per-component IP settings and unit type, keyed by component ID.
        /// UpdateUnitTypesPageAndUpdateConfigurations fills it, and IsComponentFiltered and
        /// DisableComponent read it. It is never cleared, so entries from earlier visits to the
        /// unit type page stay.
        /// </summary>
        private Dictionary<Guid, DeviceConfigurations> _compIdCOnfigurations;
        #region Constructors
        /// <summary>
        /// The binary and XML request delegates are kept and passed on to pages and to the tree
        /// item factory. Through them, those objects query the server.
        /// </summary>
        public UnitMaintenanceWizardViewModel(string initialConf, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // A language found in the initial configuration replaces the default. The language
            // manager is initialised before any page is built or any message is translated below.
            string language = GetLanguageSTRFromConf(initialConf);

            if (!string.IsNullOrEmpty(language))
                _currentLanguage = language;
            InitializeLanguageManager(_currentLanguage);

            IgnoreFeeders = true; //# Unit Maintenance does not support feeders 
            _wizardEndedSuccessfully = false;
            _wizardDataSource = new UnitMaintenanceWizardDataSource();
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _newTaskID = Guid.Empty;
            _compIdCOnfigurations = new Dictionary<Guid, DeviceConfigurations>();

            UnitMaintenanceDialogController = new DialogController();

            // Assigns the task code, type and version before the initial configuration is parsed
            // and before any task is written.
            SetAddonCodeAndTaskCode();

            ParseTaskConfigurationStatus status = ParseInitialConfiguration(initialConf,
                out ConfigurationParameterAndValueContainer confContainer, out Guid? taskId);

            // Any status not listed here leaves the wizard with no pages and no error state.
            switch (status)
            {
                case ParseTaskConfigurationStatus.RunningWithArgumentsForAddNewTask:
                    // When adding a task with arguments, the trigger is fixed as immediate. All
                    // three tick values come from the current time, so the task runs right away.
                    SetNewTimeAndLocalizationSettings(confContainer);
                                            
                    _wizardDataSource.TriggerType = TriggerType.ImmediateTrigger;
                    _wizardDataSource.RunningTime = PQZDateTime.NowTelroLor;
                    _wizardDataSource.TaskTrigger = new Data.Triggers.Immediate.FENROBEXImmediateTrigger(false,
                        PQZDateTime.NowTelroLor.TicksTelroLor,
                        PQZDateTime.NowTelroLor.TicksTelroLor,
                        PQZDateTime.NowTelroLor.TicksTelroLor);
                    CreateTaskInitialPages(true);
                    break;
                case ParseTaskConfigurationStatus.RunningWithArgumentsForEditTask:
                    // Edit mode loads the stored task asynchronously. Pages for an existing task
                    // are built from that load, not here.
                    InitExistingTaskInitialConfigurationAsync(taskId.Value, confContainer);
                    break;
                case ParseTaskConfigurationStatus.RunningWithNoArgumentsForAddNewTask:
                    CreateTaskInitialPages(true);
                    break;
                // Both missing-configuration statuses stop here in the error state and build no
                // pages, so the user sees only the message.
                case ParseTaskConfigurationStatus.ConfigurationIsMissingForFinding:
                case ParseTaskConfigurationStatus.ConfigurationIsMissingForNew:
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;
            }
        }

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        /// <summary>
        /// Typed view of the shared data source. It is null if the data source is not a
        /// UnitMaintenanceWizardDataSource.
        /// </summary>
        public UnitMaintenanceWizardDataSource UnitMaintenanceDataSource
        {
            get
            {
                return _wizardDataSource as UnitMaintenanceWizardDataSource;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Restores the wizard state of a stored task. The maintenance settings are held as an XML
        /// string under ConfigurationParameters inside the task container;
        /// worker_DoWorkTryAddNewTask writes that string in edit mode. If that entry is missing,
        /// edit mode is marked as incorrect and nothing further is read.
        /// </summary>
        protected override void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            base.FillDataSourceWithConfigurations(confContainer);
            //# Read the first page configurations
            ConfigurationParameterAndValueContainer configurationValues = null;

            if (!confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.ConfigurationParameters, out string configurations))
            {
                _isConfigurationCorrectInEditMode = false;
                return;
            }

            // The nested string is parsed into its own container. The unit type and file settings
            // are read from this container, while DisplayTags is read from the outer one.
            configurationValues = PQZxmlReader.ReadConfigurationAndValueContainer(configurations);

            UnitMaintenanceWizardDataSource dataSource = _wizardDataSource as UnitMaintenanceWizardDataSource;
            string unitType = string.Empty;
            string configurationFilePath = string.Empty;
            string upgradeFilePath  = string.Empty;
            string certificateFilePath = string.Empty;
            string certificatePassword = string.Empty;
            string cAFilePath = string.Empty;
            var displayTags = false;

            if (confContainer.TryGetConfigurationValue(StandardConfigurationEnum.DisplayTags, out displayTags))
            {
                _wizardDataSource.DisplayTags = displayTags;
            }

            if(configurationValues.TryGetConfigurationValue(StandardConfigurationEnum.STD_UNIT_TYPE, out unitType))
            {
                dataSource.UnitType = unitType;
            }

            // Each key that is present switches on its matching action flag along with the stored
            // path or password. A missing key leaves the data source's default for that action.
            if (configurationValues.TryGetConfigurationValue(StandardConfigurationEnum.ConfigurationFilePath, out configurationFilePath))
            {
                dataSource.IsConfigurationUnit = true;
                dataSource.ConfigurationSourceFilePath = configurationFilePath;
            }

            if(configurationValues.TryGetConfigurationValue(StandardConfigurationEnum.UpgradeFilePath, out upgradeFilePath))
            {
                dataSource.IsUpgradeUnit = true;
                dataSource.UpgradeSourceFilePath = upgradeFilePath;
            }

            if (configurationValues.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CertificateFilePath,
                FENROBEXType.STRING), out certificateFilePath))
            {
                dataSource.IsCertificateFile = true;
                dataSource.CertificateSourceFilePath = certificateFilePath;
            }

            if (configurationValues.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CertificatePassword,
                FENROBEXType.STRING), out certificatePassword))
            {
                dataSource.IsCertificatePassword = true;
                dataSource.CertificatePassword = certificatePassword;
            }

            if (configurationValues.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CAFilePath,
                FENROBEXType.STRING), out cAFilePath))
            {
                dataSource.IsCAFile = true;
                dataSource.CASourceFilePath = cAFilePath;
            }
        }

        /// <summary>
        /// Runs on a background worker and stores its outcome in _wizardEndedSuccessfully.
        /// Task-level settings and unit maintenance settings go into two separate containers. Files
        /// under MAX_SIZE_FOR_FILE_TO_SEND are embedded as byte lists with their paths. A larger
        /// configuration or upgrade file only sets an error flag, and the file is handled later by
        /// the create or update path. Any exception marks the wizard as failed.
        /// </summary>
        protected override void worker_DoWorkTryAddNewTask(object sender, DoWorkEventArgs e)
        {
            try
            {
                ConfigurationParameterAndValueContainer taskConfigurations = new ConfigurationParameterAndValueContainer();
                ConfigurationParameterAndValueContainer unitMaintenanceConfigurations = new ConfigurationParameterAndValueContainer();

                WriteCommonConfigurations(taskConfigurations, unitMaintenanceConfigurations, _taskType, _taskVersion);
                WriteTaskConfigurations(taskConfigurations, _taskCode, _taskVersion);
                WriteTaskConfigurations(unitMaintenanceConfigurations, _taskCode, _taskVersion);

                // Only the maintenance container gets the running time settings.
                WriteRunningTimeConfigurations(unitMaintenanceConfigurations);

                UnitMaintenanceWizardDataSource dataSource = _wizardDataSource as UnitMaintenanceWizardDataSource;
                unitMaintenanceConfigurations.AddParamWithValue(
                    StandardConfigurationEnum.STD_UNIT_TYPE,
                    dataSource.UnitType);

                var upgradeSendError = false;
                var configurationSendError = false;
                if (dataSource != null)
                {
                    //# Sending Configuration File To Server
                    if (dataSource.IsConfigurationUnit)
                    {
                        // Strict comparison, so a file of exactly 204800 bytes counts as too
                        // large. For example, a 250000-byte file sets configurationSendError and
                        // is not embedded.
                        if (dataSource.ConfigurationData.Length < MAX_SIZE_FOR_FILE_TO_SEND)
                        {
                            var sentData = new ListValuesContainer<byte>(dataSource.ConfigurationData);
                            unitMaintenanceConfigurations.AddParamWithValue(StandardConfigurationEnum.ConfigurationFile, sentData);
                            unitMaintenanceConfigurations.AddParamWithValue(StandardConfigurationEnum.ConfigurationFilePath, dataSource.ConfigurationSourceFilePath);
                        }
                        else
                        {
                            configurationSendError = true;
                        }
                    }
                    //# Sending Upgrade File To Server
                    if (dataSource.IsUpgradeUnit)
                    {
                        if (dataSource.UpgradeData.Length < MAX_SIZE_FOR_FILE_TO_SEND)
                        {
                            var sentData = new ListValuesContainer<byte>(dataSource.UpgradeData);
                            unitMaintenanceConfigurations.AddParamWithValue(StandardConfigurationEnum.UpgradeFile, sentData);
                            unitMaintenanceConfigurations.AddParamWithValue(StandardConfigurationEnum.UpgradeFilePath, dataSource.UpgradeSourceFilePath);
                        }
                        else
                        {
                            upgradeSendError = true;
                        }
                    }

                    //# set certificate file to unit maintenance configuration
                    if (dataSource.IsCertificateFile)
                    {
                        // Certificate and CA files are embedded with no size check, unlike the
                        // configuration and upgrade files.
                        ListValuesContainer<byte> certificateData = new ListValuesContainer<byte>(dataSource.CertificateData);
                        unitMaintenanceConfigurations.AddParamWithValue(
                            new CustomConfiguration(CustomConfigurationEnum.CertificateFile, FENROBEXType.BINARY),
                            certificateData);

                        unitMaintenanceConfigurations.AddParamWithValue(
                           new CustomConfiguration(CustomConfigurationEnum.CertificateFilePath, FENROBEXType.STRING),
                           dataSource.CertificateSourceFilePath);

                        // The password is written only together with a certificate file. A
                        // password set without a certificate file is not stored.
                        if (dataSource.IsCertificatePassword)
                        {
                            unitMaintenanceConfigurations.AddParamWithValue(
                                new CustomConfiguration(CustomConfigurationEnum.CertificatePassword, FENROBEXType.STRING),
                                dataSource.CertificatePassword);
                        }
                    }

                    //# set CA file to unit maintenance configuration
                    if (dataSource.IsCAFile)
                    {
                        ListValuesContainer<byte> certificateData = new ListValuesContainer<byte>(dataSource.CAData);
                        unitMaintenanceConfigurations.AddParamWithValue(
                            new CustomConfiguration(CustomConfigurationEnum.CAFile, FENROBEXType.BINARY),
                            certificateData);

                        unitMaintenanceConfigurations.AddParamWithValue(
                            new CustomConfiguration(CustomConfigurationEnum.CAFilePath, FENROBEXType.STRING),
                            dataSource.CASourceFilePath);
                    }
                }

                var res = false;
                if (!_isWizardRunningInEditMode)
                {
                    // For a new task, the raw data, paths and both oversize flags go to
                    // CreateANewTask. That method receives the maintenance container unserialized.
                    res = CreateANewTask(taskConfigurations, unitMaintenanceConfigurations,
                        dataSource.UpgradeData, dataSource.ConfigurationData, dataSource.CertificateData, dataSource.CAData,
                        dataSource.UpgradeSourceFilePath, dataSource.ConfigurationSourceFilePath,
                        dataSource.CertificateSourceFilePath, dataSource.CertificatePassword, dataSource.CASourceFilePath,
                        upgradeSendError, configurationSendError);
                }
                else
                {
                    // In edit mode, an oversized file is sent separately by SendData. The path
                    // that call returns is stored under the file path key, because the inline
                    // branch skipped that key for this file.
                    if (upgradeSendError)
                    {
                        string upgradeSendFilePath = SendData(dataSource.UpgradeData, dataSource.UpgradeSourceFilePath);
                        unitMaintenanceConfigurations.AddParamWithValue(
                            StandardConfigurationEnum.UpgradeFilePath,
                            upgradeSendFilePath);
                    }
                    if (configurationSendError)
                    {
                        string configSendFilePath = SendData(dataSource.ConfigurationData, dataSource.ConfigurationSourceFilePath);
                        unitMaintenanceConfigurations.AddParamWithValue(
                            StandardConfigurationEnum.ConfigurationFilePath,
                            configSendFilePath);
                    }

                    // The maintenance container is serialised to XML and nested under
                    // ConfigurationParameters. FillDataSourceWithConfigurations reads it back from
                    // that same entry.
                    var unitMaintentanceConfigurationsString = PQZxmlWriter.WriteParameterAndValueContainer(unitMaintenanceConfigurations);
                    taskConfigurations.AddParamWithValue(
                        StandardConfigurationEnum.ConfigurationParameters,
                        unitMaintentanceConfigurationsString);

                    res = UpdateExistingTask(taskConfigurations);
                }

                _wizardEndedSuccessfully = res;
            }
            catch
            {
                _wizardEndedSuccessfully = false;
            }
        }

        /// <summary>
        /// Each state first saves the current page. It then moves the page index, records the next
        /// state and pushes it onto _wizardStateFlow. A page of the wrong type for the current
        /// state throws a pages-flow error. The page list must be in the order
        /// BuildInitialConfigurationPage adds it, because moves go by array position.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            VisualState = WizardVisualState.Normal;
            try
            {
                switch (_wizardState)
                {
                    case ExportDataWizardState.SelectConnectionType:
                        SaveDataOfFirstPage();
                        // The component tree is loaded before the single configuration page, so
                        // that the next steps can work with the root server's components. In edit
                        // mode the page index is moved here as well.
                        await InitializeComponentsTree();
                        if (_isWizardRunningInEditMode)
                        {
                            MoveToNextPageInPagesArray();
                        }
                        _wizardState = ExportDataWizardState.SelectDataAndSendType;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectDataAndSendType);
                        RaisePropertyChanged(() => NextButtonCaption);
                        MoveNextCommand.Refresh();
                        break;
                    case ExportDataWizardState.SelectDataAndSendType:
                        var page = CurrentPage as SingleConfigurationViewModel;
                        if (page != null)
                            page.SaveData();
                        else
                            throw new ArgumentNullException(
                                TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                    "Pages flow error in wizard"));
                        // The index is moved before the unit type list is filled, because
                        // UpdateUnitTypesPageAndUpdateConfigurations reads the page at
                        // CurrentPageIndex.
                        MoveToNextPageInPagesArray();
                        UpdateUnitTypesPageAndUpdateConfigurations();
                        _wizardState = ExportDataWizardState.SelectUnitType;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectUnitType);
                        break;
                    case ExportDataWizardState.SelectUnitType:
                        var unitTypePage = CurrentPage as SelectUnitTypeViewModel;
                        if (unitTypePage != null)
                            unitTypePage.SaveData();
                        else
                            throw new
                                ArgumentNullException(
                                    TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                        "Pages flow error in wizard"));
                        if (unitTypePage != null)
                        {
                            // The tree is rebuilt in edit mode, when the chosen unit type differs
                            // from the stored one, or when none was stored and one is now chosen.
                            // Otherwise the wizard just advances. For example, if "PQSIII" was
                            // stored and "PQSVI" is chosen, the tree is rebuilt.
                            if (_isWizardRunningInEditMode ||
                                UnitMaintenanceDataSource.UnitType != unitTypePage.SelectedValue.Value ||
                                (string.IsNullOrEmpty(UnitMaintenanceDataSource.UnitType) && unitTypePage.SelectedValue.Value != null))
                            {
                                
                                // When the type has changed, the page after the unit type page is
                                // replaced with a new components page, and the earlier selections
                                // are dropped. Components chosen for the old type do not carry
                                // over.
                                if (UnitMaintenanceDataSource.UnitType != unitTypePage.SelectedValue.Value)
                                {
                                    var index = Pages.IndexOf(CurrentPage);
                                    if (index != -1)
                                    {
                                        UnitMaintenanceDataSource.SelectComponentsSelectedItemsDataSource =
                                            new SelectComponentsSelectedItemsDataSource(null, null);
                                        SelectComponentsPageViewModel page1 = new SelectComponentsPageViewModel(
                                            _wizardDataSource, _isWizardRunningInEditMode, false);
                                        page1.PageType = PageStepType.Normal;
                                        page1.PageLocation = WizardPageLocation.Normal;
                                        Pages[index + 1] = page1;
                                    }
                                }

                                // The new unit type is stored before the tree is rebuilt, because
                                // IsComponentFiltered compares each component against this value
                                // while the tree loads.
                                UnitMaintenanceDataSource.UnitType = unitTypePage.SelectedValue.Value;
                                
                                //# creat components tree
                                SelectComponentsTreeItemFactoryCUI factory =
                                    new SelectComponentsTreeItemFactoryCUI(_binaryRequest, _xmlRequest,
                                        _wizardDataSource.SelectComponentsSelectedItemsDataSource, IgnoreFeeders);
                                _wizardDataSource.ComponentsTree = new TreeViewModelCUI(factory,
                                    _wizardDataSource.SelectComponentsSelectedItemsDataSource);

                                await InitializeComponentsTree();
                                // Runs after the tree has loaded, so that components with no IP in
                                // the map are greyed out.
                                DisableComponent();
                            }
                            else
                            {
                                MoveToNextPageInPagesArray();
                            }
                        }
                        if (_isWizardRunningInEditMode)
                        {
                            MoveToNextPageInPagesArray();
                        }
                        _wizardState = ExportDataWizardState.SelectComponents;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectComponents);

                        break;
                    case ExportDataWizardState.SelectComponents:
                        var selectComponentsPage = CurrentPage as SelectComponentsPageViewModel;
                        if (selectComponentsPage != null)
                            selectComponentsPage.SaveData();
                        else
                            throw new
                                ArgumentNullException(
                                    TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                        "Pages flow error in wizard"));

                        _wizardState = ExportDataWizardState.SelectActionType;
                        _wizardStateFlow.Push(ExportDataWizardState.SelectActionType);
                        MoveToNextPageInPagesArray();
                        break;
                    case ExportDataWizardState.SelectActionType:
                        var selectActionTypePage = CurrentPage as UnitMaintenanceSelectActionPageViewModel;
                        if (selectActionTypePage != null)
                            selectActionTypePage.SaveData();
                        else
                            throw new
                                ArgumentNullException(
                                    TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                        "Pages flow error in wizard"));

                        _wizardState = ExportDataWizardState.Notifications;
                        _wizardStateFlow.Push(ExportDataWizardState.Notifications);
                        MoveToNextPageInPagesArray();
                        break;
                    case ExportDataWizardState.Notifications:
                        var notificationsPage = CurrentPage as NotificationsWindowViewModel;
                        if (notificationsPage != null)
                            notificationsPage.SaveData();
                        else
                            throw new
                                ArgumentNullException(
                                    TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_PagesFlowErrorInWizard",
                                        "Pages flow error in wizard"));

                        // After the notifications page is saved, task creation starts. The End
                        // state is handled on a later call.
                        CreateNewTaskAsync();
                        break;

                    // Reached once the wizard is at its end state. The next click closes the
                    // wizard and reports Finished.
                    case ExportDataWizardState.End:
                        OnWizardClose();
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
        /// The language assembly and the messages folder are looked up next to this assembly.
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get { return Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME); }
        }

        protected override string LocalDefaultLanguageResourcePath
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH; }
        }

        protected override string TaskMessagesDirectoryPath
        {
            get { return Path.Combine(GetAssemblyFolder(), TASK_MESSAGES_DIRECTORY_NAME); }
        }

        protected override string TaskUIPath
        {
            get { return GetAssemblyFolder(); }
        }

        /// <summary>
        /// In edit mode, pages are built only when there are fewer than six of them. This keeps a
        /// second call from adding the set again.
        /// </summary>
        protected override void CreateTaskInitialPages(bool confInitSuccessfully)
        {
            if (!_isWizardRunningInEditMode || Pages.Count < 6)
            {
                BuildInitialConfigurationPage(confInitSuccessfully);
                MoveToTheFirstPage();
            }
        }

        /// <summary>
        /// Adds the initial configuration page and then calls the page creators in the order that
        /// MoveToNextPage's states expect. The initial page is made current, and the state is set
        /// to SelectConnectionType. A failed configuration load leaves the wizard in the error
        /// state with the "Loading Task Error" message.
        /// </summary>
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            TaskInitialDataConfigurationViewModel initialConfigurationPage =
                new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode,
                !confInitSuccessfully, _binaryRequest, _xmlRequest, false, false);

            if (!confInitSuccessfully)
            {
                VisualState = WizardVisualState.Error;
                _notificationMessage = "Loading Task Error";
            }

            Pages.Add(initialConfigurationPage);

            CreateSingleConfigurationPage();
            CreateUnitTypesPage();
            CreateComponentsPage();
            CreateSelectActionTypePage();
            // Date and time values are turned off in the summary before the notifications page is
            // created.
            _wizardDataSource.IsIncludeDataTimesInSummary = false;
            CreateNotificationsPage(false);

            initialConfigurationPage.PageLocation = WizardPageLocation.First;
            initialConfigurationPage.PageType = PageStepType.First;
            CurrentPage = initialConfigurationPage;
            _wizardState = ExportDataWizardState.SelectConnectionType;
            _wizardStateFlow.Push(ExportDataWizardState.SelectConnectionType);

            VisualState = confInitSuccessfully ? WizardVisualState.Normal : WizardVisualState.Error;
            NotificationMessage = confInitSuccessfully ? "" : "Loading Task Error";
        }

        /// <summary>
        /// A failure is logged, and the page is left out of the list.
        /// </summary>
        private void CreateSingleConfigurationPage()
        {
            try
            {
                var singleConfigurationPage = new SingleConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode);

                singleConfigurationPage.PageType = PageStepType.Normal;
                singleConfigurationPage.PageLocation = WizardPageLocation.Normal;

                Pages.Add(singleConfigurationPage);
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }
        }

        /// <summary>
        /// Loads the tree with the three string-typed IP settings per component. These are the same
        /// three that UpdateUnitTypesPageAndUpdateConfigurations reads.
        /// </summary>
        private async Task InitializeComponentsTree()
        {
            List<ConfigurationParameterBase> signalsConfigurationNamesList = new List<ConfigurationParameterBase>
            {
                new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_IP, Data.Configurations.Enums.FENROBEXType.STRING),
                new StandardConfiguration(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_IP, Data.Configurations.Enums.FENROBEXType.STRING),
                new StandardConfiguration(StandardConfigurationEnum.UpdateConfigIP, Data.Configurations.Enums.FENROBEXType.STRING)
            };

            await InitializeComponentsTreeAsync(signalsConfigurationNamesList);
        }

        /// <summary>
        /// In edit mode, the page is pre-filled from the stored data source. The stored
        /// configuration path goes into the page's UpdateSourceFilePath.
        /// </summary>
        private void CreateSelectActionTypePage()
        {
            UnitMaintenanceSelectActionPageViewModel selectActionTypeStatsPage = new UnitMaintenanceSelectActionPageViewModel(_wizardDataSource as UnitMaintenanceWizardDataSource, UnitMaintenanceDialogController);

            selectActionTypeStatsPage.PageType = PageStepType.Normal;
            selectActionTypeStatsPage.PageLocation = WizardPageLocation.Normal;
            if (_isWizardRunningInEditMode)
            {
                if (selectActionTypeStatsPage != null)
                {
                    UnitMaintenanceWizardDataSource dataSource = _wizardDataSource as UnitMaintenanceWizardDataSource;
                    selectActionTypeStatsPage.IsConfigureUnit = dataSource.IsConfigurationUnit;
                    selectActionTypeStatsPage.IsUpgradeUnit = dataSource.IsUpgradeUnit;
                    selectActionTypeStatsPage.UpdateSourceFilePath = dataSource.ConfigurationSourceFilePath;
                    selectActionTypeStatsPage.UpgradeSourceFilePath = dataSource.UpgradeSourceFilePath;

                    // Certificate, password and CA values are copied only when the page shows
                    // those fields.
                    if (selectActionTypeStatsPage.ShowCertificateCA)
                    {
                        selectActionTypeStatsPage.IsCertificateFile = dataSource.IsCertificateFile;
                        selectActionTypeStatsPage.IsCertificatePassword = dataSource.IsCertificatePassword;
                        selectActionTypeStatsPage.IsCAFile = dataSource.IsCAFile;
                        selectActionTypeStatsPage.CertificateSourceFilePath = dataSource.CertificateSourceFilePath;
                        selectActionTypeStatsPage.CASourceFilePath = dataSource.CASourceFilePath;
                        selectActionTypeStatsPage.CertificatePassword = dataSource.CertificatePassword;
                    }
                }
            }
            Pages.Add(selectActionTypeStatsPage);
        }

        /// <summary>
        /// Resets the error state and message before adding the page. A failure is logged, and the
        /// page is left out.
        /// </summary>
        private void CreateUnitTypesPage()
        {
            try
            {
                VisualState = WizardVisualState.Normal;
                NotificationMessage = string.Empty;
                SelectUnitTypeViewModel unitTypesPage = new SelectUnitTypeViewModel();
                unitTypesPage.PageType = PageStepType.Normal;
                unitTypesPage.PageLocation = WizardPageLocation.Normal;

                Pages.Add(unitTypesPage);
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }
        }

        /// <summary>
        /// Create Task Wizard Has Been Closed By User
        /// </summary>
        protected override void OnWizardClose()
        {
            // The wizard is closed before the state-changed event is raised.
            CloseWizard();

            if (WizardStateChangedEvent != null)
            {
                TaskTriggerType addonTrigger;
                // Zero and None triggers map straight to None without calling the converter.
                if (_wizardDataSource.TriggerType != TriggerType.ZeroTrigger &&
                _wizardDataSource.TriggerType != TriggerType.None)
                {
                    addonTrigger = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }
                else
                {
                    addonTrigger = TaskTriggerType.None;
                }

                // Only the End state reports Finished with the task ID. Closing from any other
                // state reports Cancel with an empty ID.
                if (_wizardState == ExportDataWizardState.End)
                    WizardStateChangedEvent.Invoke(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, addonTrigger, WizardState.Finished));
                else
                    WizardStateChangedEvent.Invoke(this, new WizardStateChangedEventArgs(Guid.Empty, addonTrigger, WizardState.Cancel));
            }
        }

        protected override void SaveDataOfFirstPage()
        {
            TaskInitialDataConfigurationViewModel initialPage = CurrentPage as TaskInitialDataConfigurationViewModel;

            if (initialPage != null)
            {
                initialPage.SaveData();
            }
        }

        protected override void SetAddonCodeAndTaskCode()
        {
            _taskCode = TASK_CODE;
            _taskType = TASK_TYPE;
            _taskVersion = "1.0.0.25";
        }
        #endregion

        #region Filter Unit Types
        /// <summary>
        /// Fills the unit type page and the IP map from the root server's direct components. A
        /// component is kept only if its unit type string parses as one of four enum values. Its
        /// description becomes the display name, and the raw string becomes the option value. Any
        /// exception is logged, and the page keeps whatever was already added.
        /// </summary>
        private void UpdateUnitTypesPageAndUpdateConfigurations()
        {
            try
            {
                HashSet<Tuple<string, string>> distinctTypes = new HashSet<Tuple<string, string>>();

                // Works only if the current page is the unit type page; otherwise nothing is done.
                SelectUnitTypeViewModel unitTypesPage = Pages[CurrentPageIndex] as SelectUnitTypeViewModel;
                if (unitTypesPage != null)
                {
                    foreach (var component in _wizardDataSource.RootServer.GetDirectComponents().ToList())
                    {
                        DeviceConfigurations deviceConfigurations = new DeviceConfigurations();
                        string unitType = component.GetUnitType();
                        string unitTypeValue = unitType;

                        ComponentUnitTypeEnum unitTypeEnum;
                        if (Enum.TryParse(unitType, out unitTypeEnum))
                        {
                            unitTypeValue = unitTypeEnum.Description();
                            if (unitTypeEnum == ComponentUnitTypeEnum.PQSGPSClock ||
                                unitTypeEnum == ComponentUnitTypeEnum.PQSIII ||
                                unitTypeEnum == ComponentUnitTypeEnum.PQSIVn3 ||
                                unitTypeEnum == ComponentUnitTypeEnum.PQSVI)
                            {
                                distinctTypes.Add(new Tuple<string, string>(unitTypeValue, unitType));

                                deviceConfigurations.UnitType = unitType;

                                StandardConfiguration deviceIpStandardConfiguration =
                                    new StandardConfiguration(StandardConfigurationEnum.STD_DEVICE_IP,
                                    Data.Configurations.Enums.FENROBEXType.STRING);
                                StandardConfiguration upgradeIpStandardConfiguration =
                                    new StandardConfiguration(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_IP,
                                    Data.Configurations.Enums.FENROBEXType.STRING);
                                StandardConfiguration updateConfigurationStandardConfiguration =
                                    new StandardConfiguration(StandardConfigurationEnum.UpdateConfigIP,
                                    Data.Configurations.Enums.FENROBEXType.STRING);

                                ConfigurationParameterAndValue deviceIpStandardConfigurationValue =
                                    component.GetConfigurationValue(deviceIpStandardConfiguration);
                                ConfigurationParameterAndValue upgradeIpStandardConfigurationValue =
                                    component.GetConfigurationValue(upgradeIpStandardConfiguration);
                                ConfigurationParameterAndValue updateConfigurationStandardConfigurationValue =
                                    component.GetConfigurationValue(updateConfigurationStandardConfiguration);

                                // A NoValue entry gives an empty string. A value that is missing
                                // or not a string gives null. DisableComponent treats both as "no
                                // IP".
                                if (deviceIpStandardConfigurationValue?.ConfigurationValue is NoValue)
                                {
                                    deviceConfigurations.DeviceIP = string.Empty;
                                }
                                else
                                {
                                    deviceConfigurations.DeviceIP =
                                        (deviceIpStandardConfigurationValue?.ConfigurationValue as FENROBEXValue<string>)?.Value;
                                }

                                if (upgradeIpStandardConfigurationValue?.ConfigurationValue is NoValue)
                                {
                                    deviceConfigurations.UpgradeIP = string.Empty;
                                }
                                else
                                {
                                    deviceConfigurations.UpgradeIP =
                                        (upgradeIpStandardConfigurationValue?.ConfigurationValue as FENROBEXValue<string>)?.Value;
                                }

                                if (updateConfigurationStandardConfigurationValue?.ConfigurationValue is NoValue)
                                {
                                    deviceConfigurations.UpdateConfigIP = string.Empty;
                                }
                                else
                                {
                                    deviceConfigurations.UpdateConfigIP =
                                        (updateConfigurationStandardConfigurationValue?.ConfigurationValue as
                                            FENROBEXValue<string>)?.Value;
                                }

                                // If a component ID is already in the map, the first entry is kept
                                // and the new one is dropped.
                                if (!_compIdCOnfigurations.ContainsKey(component.ID))
                                {
                                    _compIdCOnfigurations.Add(component.ID, deviceConfigurations);
                                }
                            }
                        }
                    }

                    // The HashSet of (display, value) tuples removes duplicate types across
                    // components. The options are then sorted by display name.
                    List<OptionViewModel<string>> valuesForAdd = new List<OptionViewModel<string>>();
                    foreach (Tuple<string, string> distinctType in distinctTypes)
                    {
                        valuesForAdd.Add(new OptionViewModel<string>(distinctType.Item1, distinctType.Item2, isSelectionEnabled: true));
                    }
                    valuesForAdd.Sort((x, y) => x.DisplayName.CompareTo(y.DisplayName));
                    foreach (OptionViewModel<string> item in valuesForAdd)
                    {
                        // Options already on the page are not added again, so going back and forth
                        // does not duplicate them.
                        if (unitTypesPage.Values.Any(x => x.Value == item.Value) == false)
                            unitTypesPage.AddValue(item);
                    }
                    // In edit mode, the stored type is preselected. If that type is not among the
                    // options, the selection is null.
                    if (_isWizardRunningInEditMode)
                    {
                        var selectedValue = UnitMaintenanceDataSource.UnitType;

                        if (!string.IsNullOrEmpty(selectedValue))
                        {
                            unitTypesPage.SelectedValue = unitTypesPage.Values.Where(x => x.Value == selectedValue).FirstOrDefault();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                UILoggerUtils.LogException(exp);
            }
        }
        #endregion

        /// <summary>
        /// get assembly path and root directory of task project
        /// </summary>
        /// <returns></returns>
        private string GetAssemblyFolder()
        {
            return Path.GetDirectoryName(new System.Uri(Assembly.GetAssembly(typeof(UnitMaintenanceWizardViewModel)).CodeBase).LocalPath);
        }

        /// <summary>
        /// Maps the data source trigger to the add-on trigger: general events to EventBase, Modbus
        /// events to Schedule, immediate to Instance, and zero to None. Any other type throws
        /// NotSupportedException.
        /// </summary>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.GeneralEventsTrigger:
                    return TaskTriggerType.EventBase;
                case TriggerType.ModbusEventsTrigger:
                    return TaskTriggerType.Schedule;
                case TriggerType.ImmediateTrigger:
                    return TaskTriggerType.Instance;
                case TriggerType.ZeroTrigger:
                    return TaskTriggerType.None;
                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        // A unit maintenance task exports no measurement records: the record pages and parameters of the export
        // wizard base are not used (written as FENROBEX.Tasks.DataAvailabilityNotificationTaskUI's
        // DataAvailabilityNotificationWizardViewModel does for its unused ones).
        protected override bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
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

        protected override bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            return true;
        }

        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
        }

        protected override void SetCreatePeriodicOnlyStatePages()
        {
        }

        /// <summary>
        /// Returning true leaves a component out of the tree. With an empty map no component is
        /// excluded. Otherwise a component is kept only if it is in the map with a non-empty type
        /// equal to the chosen one. For example, with "PQSVI" chosen, a "PQSIII" unit or an
        /// unlisted ID returns true.
        /// </summary>
        protected override bool IsComponentFiltered(KeyValuePair<Guid, ConfigurationParameterAndValueContainer> component)
        {
            if (_compIdCOnfigurations.Count == 0)
            {
                return false;
            }

            if (_compIdCOnfigurations.TryGetValue(component.Key, out DeviceConfigurations deviceConfigurations))
            {
                if (string.IsNullOrEmpty(deviceConfigurations.UnitType) ||
                    deviceConfigurations.UnitType != UnitMaintenanceDataSource.UnitType)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only direct children of each root server are checked. A listed component whose three IPs
        /// are all null or empty is disabled and given a tooltip, but only if it is a single-feeder
        /// tree item.
        /// </summary>
        private void DisableComponent()
        {
            foreach (TreeItemViewModelCUI root in _wizardDataSource.ComponentsTree.RootServers)
            {
                foreach (TreeItemViewModelCUI child in root.Children)
                {
                    ComponentTreeItemViewModelCUI component = child as ComponentTreeItemViewModelCUI;

                    if (component != null && _compIdCOnfigurations.TryGetValue(component.ComponentKey, out DeviceConfigurations componentConfigurations))
                    {
                        if (string.IsNullOrEmpty(componentConfigurations.DeviceIP) &&
                            string.IsNullOrEmpty(componentConfigurations.UpgradeIP) &&
                            string.IsNullOrEmpty(componentConfigurations.UpdateConfigIP))
                        {
                            SelectComponentsSingleFeederComponentTreeItemViewModelCUI singleFeeder = component as SelectComponentsSingleFeederComponentTreeItemViewModelCUI;

                            if (singleFeeder != null)
                            {
                                singleFeeder.IsEnabled = false;
                                singleFeeder.ComponentToolTip =
                                    TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_UnitMaintenance_No_IP_Defined", "IP is not defined");
                            }
                        }
                    }
                }
            }
        }
    }
}
