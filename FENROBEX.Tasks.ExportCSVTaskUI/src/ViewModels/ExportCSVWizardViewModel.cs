/*
 * Drives the CSV export task wizard on top of the shared export-data wizard base, supplying the
 * CSV first page and the CSV-specific reading and writing of configuration. The constructor picks
 * a language, sets the task identity, then parses the incoming configuration to build the first
 * page, load an existing task for editing, or show an invalid-configuration state. On save,
 * worker_DoWorkTryAddNewTask writes the separator, value-status flag, time format and shared flags
 * into a full task container, serializes it into a common container and creates or updates the
 * task. ParseCSVAdditionalConfigurations reads those same keys back, and OnWizardClose reports the
 * outcome and trigger type through WizardStateChangedEvent.
 */
using DevExpress.Xpf.Core;
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FENROBEX.Tasks.ExportCSVTaskUI.ViewModels
{
    /// <summary>
    /// In charge of export wizard view model for csv. It is derived from the general export data wizard view model
    /// </summary>
    public class ExportCSVWizardViewModel : ExportDataWizardViewModel
    {
        #region Constants

        /// <summary>
        /// Task identity values copied into the base fields by SetAddonCodeAndTaskCode; the type is
        /// also what the save path passes to WriteCommonConfigurations.
        /// </summary>
        private const string TASK_CODE = "ExportCSV";
        private const string TASK_TYPE = "CSV";
        /// <summary>
        /// File name of the messages assembly, joined with the folder of this assembly to form
        /// LocalDefaultLanguageAssemblyPath.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportCSVMessages.dll";
        /// <summary>
        /// Manifest resource name inside that assembly holding the default message XML, returned as
        /// LocalDefaultLanguageResourcePath.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportCSVMessages.Messages.ExportCSV.xml";
        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";

        #endregion Constants

        #region Events

        /// <summary>
        /// Event that raised when the state of the wizard is changed
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportCSVWizardViewModel"/> class.
        /// </summary>
        /// <param name="initialConf">The initial conf.</param>
        /// <param name="binaryRequest">The binary request.</param>
        /// <param name="xmlRequest">The XML request.</param>
        public ExportCSVWizardViewModel(string initialConf, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // A non-empty language read from the initial configuration replaces the default
            // already held in _currentLanguage; a null or empty result keeps that default.
            string lLanguage = GetLanguageSTRFromConf(initialConf);
            if (!String.IsNullOrEmpty(lLanguage))
            {
                _currentLanguage = lLanguage;
            }

            // The language manager is set up before pages or messages are created, so the
            // translated failure message below and every page built later resolve text in the
            // chosen language.
            InitializeLanguageManager(_currentLanguage);

            _wizardEndedSuccessfully = false;
            _wizardDataSource = new ExportDataWizardDataSource(false);
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _newTaskID = Guid.Empty;

            // The task code, version and type are set before the configuration is parsed and
            // before any save path reads them.
            SetAddonCodeAndTaskCode();
            ConfigurationParameterAndValueContainer taskConfigurations;
            Guid? taskIDGuid;

            // The parse result decides the start mode; a status with no case below leaves the
            // wizard with no pages and no message.
            switch (ParseInitialConfiguration(initialConf, out taskConfigurations, out taskIDGuid))
            {
                case ParseTaskConfigurationStatus.Success:
                    // A new task with a valid configuration reads the CSV settings first, then
                    // time and localization settings, and only then builds the first page, so the
                    // page opens with those values already in the data source.
                    ParseCSVAdditionalConfigurations(taskConfigurations);
                    SetNewTimeAndLocalizationSettings(taskConfigurations);
                    CreateTaskInitialPages(true);
                    break;

                case ParseTaskConfigurationStatus.WizardRunningInEditMode:
                    ParseCSVAdditionalConfigurations(taskConfigurations);
                    // The edit flag is set before the asynchronous load so the save path later
                    // calls UpdateExistingTask instead of CreateANewTask; taskIDGuid.Value throws
                    // InvalidOperationException if the parser returned no ID for this status.
                    _isWizardRunningInEditMode = true;
                    InitExistingTaskInitialConfigurationAsync(taskIDGuid.Value, taskConfigurations);
                    break;

                case ParseTaskConfigurationStatus.ConfigurationFoundInvalid:
                    // An invalid configuration still opens the wizard, but CSV settings are not
                    // read, so the data source keeps the defaults it got in the constructor.
                    CreateTaskInitialPages(true);
                    break;

                case ParseTaskConfigurationStatus.EmptyOrMissingConfigurations:
                case ParseTaskConfigurationStatus.Error_WhileParsingConfigurations:
                    // Missing or unparsable configuration builds no pages; the wizard shows the
                    // invalid-configuration state with a translated message, the second argument
                    // being the text used when no translation is found.
                    VisualState = CommonUI.Enums.WizardVisualState.InvalidInitialConfiguration;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Action after we click the OK button in the screen
        /// </summary>
        protected override void OnWizardClose()
        {
            // The wizard is closed before listeners are notified, so handlers run after it is
            // already closed.
            CloseWizard();

            //Notify that we are finished to create/edit a task and we want to close the screen.            
            if (WizardStateChangedEvent != null)
            {
                TaskTriggerType lTaskTriggerType;

                //Assign a default type for UIRequestManual type & undefined type
                if (_wizardDataSource.TriggerType == TriggerType.UIRequestManual || _wizardDataSource.TriggerType == TriggerType.None)
                {
                    lTaskTriggerType = TaskTriggerType.Instance;
                }
                else
                {
                    lTaskTriggerType = ConvertDataSourceTriggerTypeToAddOnTrigger(_wizardDataSource.TriggerType);
                }
                // Only a run whose state is RunEndedSuccessfully reports Finished with the real
                // task ID; every other state, such as closing part way through, reports Cancel
                // with Guid.Empty.
                if (_wizardState == ExportDataWizardState.RunEndedSuccessfully)
                {
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(_wizardDataSource.TaskID, lTaskTriggerType, AddOn.TaskUI.AddOnView.WizardState.Finished, null));
                }
                else
                {
                    WizardStateChangedEvent.Invoke(this, new WizardStateChangedEventArgs(Guid.Empty, lTaskTriggerType, AddOn.TaskUI.AddOnView.WizardState.Cancel, null));
                }
            }
        }

        /// <summary>
        /// Builds the configuration page.
        /// </summary>
        /// <param name="confInitSuccessfully">The conf init successfully.</param>
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            // The third argument is the inverse of confInitSuccessfully, so a failed initial
            // configuration reaches the page as true; the edit flag and both request delegates are
            // passed through unchanged.
            TaskInitialDataCSVConfigurationViewModel lTaskInitialDataCSVConfViewModel = new TaskInitialDataCSVConfigurationViewModel(GetDataSourceAsCSV(), _isWizardRunningInEditMode, !confInitSuccessfully, _binaryRequest, _xmlRequest);
            Pages.Add(lTaskInitialDataCSVConfViewModel);
            lTaskInitialDataCSVConfViewModel.PageLocation = WizardPageLocation.Top;
            // The new page is placed at the top, marked as the first step and then made the
            // current page.
            lTaskInitialDataCSVConfViewModel.PageType = PageStepType.FirstStep;
            CurrentPage = lTaskInitialDataCSVConfViewModel;
            // The current state and the state history in _wizardStateFlow both record the initial
            // configuration page as the starting point.
            _wizardState = ExportDataWizardState.TaskInitialConfigurationTypePage;
            _wizardStateFlow.Push(ExportDataWizardState.TaskInitialConfigurationTypePage);
        }

        /// <summary>
        /// Saves the data of first page.
        /// </summary>
        protected override void SaveDataOfFirstPage()
        {
            // Data is saved only when the current page is the CSV configuration page; on any other
            // page the call does nothing.
            TaskInitialDataCSVConfigurationViewModel lTaskInitialDataCSVConfViewModel = CurrentPage as TaskInitialDataCSVConfigurationViewModel;
            if (lTaskInitialDataCSVConfViewModel != null)
            {
                lTaskInitialDataCSVConfViewModel.SaveData();
            }
        }

        /// <summary>
        /// Converts the trigger type.
        /// </summary>
        /// <param name="triggerType">Type of the trigger.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException">Not supported Task Trigger</exception>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(CommonUI.ExportWizard.Enums.TriggerType triggerType)
        {
            // Event and EventBasedPeriodicData both map to EventBase, Periodic to Schedule and
            // UIRequestManual to Instance; any other value, None included, throws
            // NotSupportedException.
            switch (triggerType)
            {
                case CommonUI.ExportWizard.Enums.TriggerType.Event:
                    return TaskTriggerType.EventBase;
                case CommonUI.ExportWizard.Enums.TriggerType.EventBasedPeriodicData:
                    return TaskTriggerType.EventBase;
                case CommonUI.ExportWizard.Enums.TriggerType.Periodic:
                    return TaskTriggerType.Schedule;
                case CommonUI.ExportWizard.Enums.TriggerType.UIRequestManual:
                    return TaskTriggerType.Instance;
                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }

        #endregion Methods

        #region PerformWizardTasks Methods

        /// <summary>
        /// Sets the name task code and task type.
        /// </summary>
        protected override void SetAddonCodeAndTaskCode()
        {
            // These three values are later passed to WriteCommonConfigurations and
            // WriteTaskConfigurations when the task is saved.
            _taskCode = TASK_CODE;
            _taskVersion = "1.0.0.53";
            _taskType = TASK_TYPE;
        }

        /// <summary>
        /// Sets the create periodic only state pages.
        /// </summary>
        protected override void SetCreatePeriodicOnlyStatePages()
        {
            // Passes true for each of the five flags of the base page builder for periodic-only
            // tasks.
            CreatePeriodicOnlyStatePages(true, true, true, true, true);
        }

        /// <summary>
        /// Sets the add periodic records type to configurations.
        /// </summary>
        /// <param name="addOnTaskConfigurationContainer">The add on task configuration container.</param>
        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // Uses the same five true flags as SetCreatePeriodicOnlyStatePages when adding
            // periodic record types to the configuration.
            AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer, true, true, true, true, true);
        }

        /// <summary>
        /// Reads the periodic only parameters.
        /// </summary>
        /// <param name="taskConfigurations">The task configurations.</param>
        protected override bool ReadPeriodicOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // The || chain short-circuits, so reading stops at the first section that returns
            // false and the later sections are not read.
            if (!ReadLowParametersConfigurations(taskConfigurations)
            || !ReadPeriodBaseHighParametersConfigurations(taskConfigurations)
            || !ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations)
            )
            {
                return false;
            }
            // The energy read's result is not checked here, so a false from it does not fail this
            // method, unlike in ReadPeriodicAndEventsParameters.
            ReadEnergyParametersConfigurations(taskConfigurations);

            //Read the log record
            if (!ReadEventLogEventsConfigurations(taskConfigurations))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the event only parameters.
        /// </summary>
        /// <param name="taskConfigurations">The task configurations.</param>
        protected override bool ReadEventOnlyParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // Event-only tasks read data event records before the event-based high and waveform
            // sections; the first false ends the read.
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations)
            || !ReadEventBaseHighParametersConfigurations(taskConfigurations)
            || !ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the task parameters for the event task.
        /// </summary>
        /// <param name="taskConfigurations">The task configurations.</param>
        protected override bool ReadEventBaseTaskParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // Same sections as ReadEventOnlyParameters except the data event records, which are
            // not read here.
            if (!ReadEventBaseHighParametersConfigurations(taskConfigurations)
            || !ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the periodic and events parameters.
        /// </summary>
        /// <param name="taskConfigurations">The task configurations.</param>
        protected override bool ReadPeriodicAndEventsParameters(ConfigurationParameterAndValueContainer taskConfigurations)
        {
            // Combines the event and periodic sections; here the energy read is part of the
            // short-circuit chain, so its false result fails the whole read.
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations)
            || !ReadLowParametersConfigurations(taskConfigurations)
            || !ReadPeriodBaseHighParametersConfigurations(taskConfigurations)
            || !ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations)
            || !ReadEnergyParametersConfigurations(taskConfigurations)
            || !ReadEventBaseHighParametersConfigurations(taskConfigurations)
            || !ReadEventBaseWaveformParametersConfigurations(taskConfigurations)
            )
            {
                return false;
            }

            //Read the log record
            if (!ReadEventLogEventsConfigurations(taskConfigurations))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the language from resource.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="reasourcePath">The reasource path.</param>
        private Dictionary<string, string> LoadLanguageFromResource(string assemblyName, string reasourcePath)
        {
            Dictionary<string, string> lResult = null;

            try
            {
                // The target assembly is expected in the same folder as the executing assembly,
                // joined with a backslash separator.
                string lAssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + assemblyName;
                Assembly lAssembly = Assembly.LoadFrom(lAssemblyLocation);

                string lXml = string.Empty;
                // A missing resource yields a null stream, and the StreamReader constructor then
                // throws ArgumentNullException, which the catch below turns into a null result.
                using (Stream lStream = lAssembly.GetManifestResourceStream(reasourcePath))
                {
                    using (StreamReader reader = new StreamReader(lStream))
                    {
                        lXml = reader.ReadToEnd();
                    }
                }

                // The whole resource text is read before parsing, so parsing works on a complete
                // XML string.
                lResult = TranslateUtils.LoadLanguageFromXMLString(lXml);
            }

            catch
            {
            }

            // Returns null on any failure in loading, reading or parsing, so callers must handle a
            // null dictionary.
            return lResult;
        }

        /// <summary>
        /// Gets the assembly folder.
        /// </summary>
        private string GetAssemblyFolder()
        {
            // Converts the assembly's CodeBase URI to a local file path and takes its directory;
            // the path properties below are all built from this folder.
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportCSVWizardViewModel)).CodeBase).LocalPath);
        }

        /// <summary>
        /// Gets the task UI path.
        /// </summary>
        protected override string TaskUIPath
        {
            get
            {
                // The task UI path is the assembly folder itself.
                return GetAssemblyFolder();
            }
        }

        /// <summary>
        /// Gets the local default language assembly path.
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                // Recomputed on each read by joining the assembly folder with the messages
                // assembly name.
                return Path.Combine(GetAssemblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }

        /// <summary>
        /// Gets the local default language resource path.
        /// </summary>
        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        /// <summary>
        /// Subfolder named Messages under this assembly's folder, rebuilt on each read.
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                return Path.Combine(GetAssemblyFolder(), "Messages");
            }
        }

        /// <summary>
        /// Does the try add new task.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        protected override void worker_DoWorkTryAddNewTask(object sender, DoWorkEventArgs e)
        {
            // Any exception while building or sending the configuration sets
            // _wizardEndedSuccessfully to false instead of leaving the background worker.
            try
            {
                //Extract the common configuration - which is known for any kind of export task type
                ConfigurationParameterAndValueContainer lCommonConfContainer = new ConfigurationParameterAndValueContainer();
                // The common container is what gets sent to create or update the task; the task
                // container is serialized into it further down under STD_TASK_CONFIGURATIONS.
                ConfigurationParameterAndValueContainer lTaskConfContainer = new ConfigurationParameterAndValueContainer(); // The full task confs include the common + task specific confs

                // The separator is stored only in the task container, which is where
                // ParseCSVAdditionalConfigurations reads it back.
                lTaskConfContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_EXPORT_CSV_SEPARATOR, GetDataSourceAsCSV().SelectedCSVChar);

                bool lIsCombineOutputFile = _wizardDataSource.IsCombineOutputFile;
                // The combine-outputs flag is written to both containers, so it exists at the
                // common level and inside the serialized task configuration.
                lCommonConfContainer.AddParamWithValue<bool>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, lIsCombineOutputFile);
                lTaskConfContainer.AddParamWithValue<bool>(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, lIsCombineOutputFile);

                // Gets the value of "Write value status" from the data source and sets it in task configurations container
                ExportDataWizardDataSource lDataSource = _wizardDataSource as ExportDataWizardDataSource;
                // CSV_WRITE_STATUS is written only when true; when false the key is absent, and
                // reading then leaves WriteValueStatus as it was.
                if (lDataSource.WriteValueStatus)
                {
                    lTaskConfContainer.Add(new CustomConfiguration("CSV_WRITE_STATUS", FENROBEXType.BOOL), new FENROBEXValue<bool>(lDataSource.WriteValueStatus, FENROBEXType.BOOL));
                }

                // The time format is stored as two flags: FENROBEXStandard writes USE_ISO8601
                // false and UTC false, ISO8601Local_time writes true and true,
                // ISO8601Without_Local_Time writes true and false; any other value writes neither
                // key.
                switch (_wizardDataSource.TimeFormat)
                {
                    case TimeFormats.FENROBEXStandard:
                        lTaskConfContainer.Add(new CustomConfiguration("USE_ISO8601", FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                        lTaskConfContainer.Add(new CustomConfiguration("USE_ISO8601_UTC_TIME", FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                        break;

                    case TimeFormats.ISO8601Local_time:
                        lTaskConfContainer.Add(new CustomConfiguration("USE_ISO8601", FENROBEXType.BOOL), new FENROBEXValue<bool>(true, FENROBEXType.BOOL));
                        lTaskConfContainer.Add(new CustomConfiguration("USE_ISO8601_UTC_TIME", FENROBEXType.BOOL), new FENROBEXValue<bool>(true, FENROBEXType.BOOL));
                        break;

                    case TimeFormats.ISO8601Without_Local_Time:
                        lTaskConfContainer.Add(new CustomConfiguration("USE_ISO8601", FENROBEXType.BOOL), new FENROBEXValue<bool>(true, FENROBEXType.BOOL));
                        lTaskConfContainer.Add(new CustomConfiguration("USE_ISO8601_UTC_TIME", FENROBEXType.BOOL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL));
                        break;
                }

                bool lIsScaleUnits = _wizardDataSource.IsScaleUnits;
                // The scale-units choice is stored as STD_TASK_IS_FORMAT_VALUES in both
                // containers.
                lCommonConfContainer.AddParamWithValue<bool>(StandardConfigurationEnum.STD_TASK_IS_FORMAT_VALUES, lIsScaleUnits);
                lTaskConfContainer.AddParamWithValue<bool>(StandardConfigurationEnum.STD_TASK_IS_FORMAT_VALUES, lIsScaleUnits);

                // Shared settings are written with both containers plus the task type and version
                // from SetAddonCodeAndTaskCode.
                WriteCommonConfigurations(lCommonConfContainer, lTaskConfContainer, _taskType, _taskVersion);

                // WriteTaskConfigurations receives only the common container, while running-time
                // settings go only into the task container.
                WriteTaskConfigurations(lCommonConfContainer, _taskCode, _taskVersion);
                WriteRunningTimeConfigurations(lTaskConfContainer);

                // Serialization comes after every write to the task container; anything added to
                // it afterwards would not reach the saved XML.
                string lAllConfigurations = PQZxmlWriter.WriteParameterAndValueContainer(lTaskConfContainer);
                lCommonConfContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, lAllConfigurations);

                bool lResult = false;
                // Edit mode updates the existing task, otherwise a new task is created; the
                // boolean result becomes the wizard's success flag.
                if (!_isWizardRunningInEditMode)
                {
                    lResult = CreateANewTask(lCommonConfContainer);
                }
                else
                {
                    lResult = UpdateExistingTask(lCommonConfContainer);
                }
                _wizardEndedSuccessfully = lResult;
            }
            catch (Exception)
            {
                _wizardEndedSuccessfully = false;
            }
        }

        /// <summary>
        /// Parses the CSV additional configurations.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        private void ParseCSVAdditionalConfigurations(ConfigurationParameterAndValueContainer configuration)
        {
            string lAllConfigurations;

            // Without STD_TASK_CONFIGURATIONS nothing is read, and all CSV settings keep their
            // current values.
            if (configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out lAllConfigurations))
            {
                // Ger all the configurations for the task (common + task specific configurations)
                ConfigurationParameterAndValueContainer taskConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(lAllConfigurations);

                #region Read csv task configurations

                // Read the separator char configuration if exist, and set the value in the data source
                string csvSeparatorChar;
                // A missing separator key keeps the separator already in the data source.
                if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_EXPORT_CSV_SEPARATOR, out csvSeparatorChar))
                {
                    GetDataSourceAsCSV().SelectedCSVChar = csvSeparatorChar;
                }

                #endregion

                #region Read csv values if it was selected by the user when he started the task creation/modification

                BaseValue lWriteValueStatusBaseValue;
                if (taskConfigurations.TryGetConfigurationValue(new CustomConfiguration("CSV_WRITE_STATUS", FENROBEXType.BOOL), out lWriteValueStatusBaseValue))
                {
                    // The status is applied only when stored as FENROBEXValue<bool>; a value of
                    // any other type is ignored.
                    FENROBEXValue<bool> lStatus = lWriteValueStatusBaseValue as FENROBEXValue<bool>;
                    if (lStatus != null)
                    {
                        GetDataSourceAsCSV().WriteValueStatus = lStatus.Value;
                    }
                }

                bool lUseIso8601UTC, lUseIso8601;

                taskConfigurations.TryGetConfigurationValue(new CustomConfiguration("USE_ISO8601_UTC_TIME", FENROBEXType.BOOL), out lUseIso8601UTC);
                taskConfigurations.TryGetConfigurationValue(new CustomConfiguration("USE_ISO8601", FENROBEXType.BOOL), out lUseIso8601);

                // Decoding mirrors the save mapping with the UTC flag checked first: UTC true
                // gives ISO8601Local_time whatever USE_ISO8601 says, USE_ISO8601 true with UTC
                // false gives ISO8601Without_Local_Time, and both false gives FENROBEXStandard.
                if (lUseIso8601UTC)
                {
                    ((CommonUI.ExportWizard.ViewModels.ExportWizardDataSource)GetDataSourceAsCSV()).TimeFormat = TimeFormats.ISO8601Local_time;
                }
                else if (lUseIso8601)
                {
                    ((CommonUI.ExportWizard.ViewModels.ExportWizardDataSource)GetDataSourceAsCSV()).TimeFormat = TimeFormats.ISO8601Without_Local_Time;
                }
                else
                {
                    ((CommonUI.ExportWizard.ViewModels.ExportWizardDataSource)GetDataSourceAsCSV()).TimeFormat = TimeFormats.FENROBEXStandard;
                }

                #endregion
            }
        }

        /// <summary>
        /// Returns the data source as task CSV data source.
        /// </summary>
        private ExportDataWizardDataSource GetDataSourceAsCSV()
        {
            // An as-cast, so the result is null when the data source is not an
            // ExportDataWizardDataSource.
            return _wizardDataSource as ExportDataWizardDataSource;
        }

        #endregion //PerformWizardTasks Methods
    }
}
