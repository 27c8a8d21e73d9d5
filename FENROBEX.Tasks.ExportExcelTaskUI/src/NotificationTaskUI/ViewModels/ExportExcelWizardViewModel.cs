/*
 * View model for the wizard that creates or edits an Excel export task, built on the shared
 * export-data wizard base. The constructor picks the UI language from the incoming configuration
 * and loads translations. It then parses the configuration and branches: a full configuration or
 * the defaults open the first pages, a task GUID switches to edit mode and loads that task
 * asynchronously, and a parse failure shows an error state. The base class drives the page flow
 * and calls the overrides here to read parameter groups, build the first page and save the task.
 * On close, WizardStateChangedEvent reports the outcome.
 */
using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;

namespace FENROBEX.Tasks.NotificationTaskUI.ViewModels
{
    /// <summary>
    /// Most fields written here, such as _wizardDataSource, _binaryRequest, _wizardState and
    /// _wizardStateFlow, belong to the base class; this type fills them in and supplies the
    /// task-specific constants and overrides.
    /// </summary>
    public class ExportExcelWizardViewModel : ExportDataWizardViewModel
    {
        // Task Parameters
        private const string TASK_CODE = "ExportExcel";

        // Task Type should to call task DLL's
        private const String TASK_TYPE = "Excel";

        // Assembly that contain a default language xml
        private const String LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportExcelMessages.dll";

        // Name of a resource include default lenguage xml
        private const String LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = @"FENROBEX.Tasks.ExportExcelMessages.Messages.ExportExcel.xml";

        /// <summary>
        /// Counterparts of the two local constants above, naming the shared common UI message
        /// assembly and its embedded message resource.
        /// </summary>
        private const String COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const String COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = @"FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";


        /// <summary>
        /// Raised only from OnWizardClose; UIElementWrapper subscribes to it and forwards it to the
        /// host.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;


        public ExportExcelWizardViewModel(string initialConf, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest )
        {
            // A language read from the configuration replaces _currentLanguage only when it is
            // non-empty; otherwise the base default stays in place.
            string language = GetLanguageSTRFromConf(initialConf);

            if (!string.IsNullOrEmpty(language))
            {
                this._currentLanguage = language;
            }

            // Translations must be loaded before the parse below, because the failure branch
            // translates its error message.
            InitializeLanguageManager(_currentLanguage);
          

            _wizardEndedSuccessfully = false;
            _wizardDataSource = new ExportDataWizardDataSource(false);
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _newTaskID = Guid.Empty;

            // Code, type and version must be set before parsing and page creation, because the
            // save path later passes _taskType, _taskCode and _taskVersion on.
            SetAddonCodeAndTaskCode();

            ConfigurationParameterAndValueContainer taskConfigurations;
            Guid? taskGuid;

            // The parse status decides how the wizard starts; taskGuid is only used in the guid_ok
            // branch.
            ParseTaskConfigurationStatus status = ParseInitialConfiguration(initialConf, out taskConfigurations, out taskGuid);
            switch (status)
            {
                case ParseTaskConfigurationStatus.config_ok:
                    // A full new configuration: apply its time and localization settings first,
                    // then build the first pages as successfully initialized.
                    SetNewTimeAndLocalizationSettings(taskConfigurations);
                    CreateTaskInitialPages(true);
                    break;

                case ParseTaskConfigurationStatus.guid_ok:
                    // A task GUID means an existing task is being edited. The flag must be set
                    // before the load so that worker_DoWorkTryAddNewTask later takes the
                    // UpdateExistingTask route. The load is not awaited, so the constructor
                    // returns before it finishes.
                    _isWizardRunningInEditMode = true;
                    InitExistingTaskInitialConfigurationAsync((Guid)taskGuid, taskConfigurations);
                    break;

                // No configuration to apply: open the first pages with default values.
                case ParseTaskConfigurationStatus.defult_conf:
                    CreateTaskInitialPages(true);
                    break;

                // Both failures fall through to the same handling: no pages are built, and a
                // translated error message is shown, with the given English text used when the key
                // is absent.
                case ParseTaskConfigurationStatus.config_failed:
                case ParseTaskConfigurationStatus.guid_failed:
                    base.VisualState = WizardVisualState.hasErrors;
                    base.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed due to missing configuration ...");
                    break;

                // Any other status leaves the wizard without pages and without an error message.
                default:
                    break;
            }
        }

        private string GetAssemblyFolder()
        {
            return Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ExportExcelWizardViewModel)).CodeBase).LocalPath);
        }


        /// <summary>
        /// The base class uses this and the next three properties to locate the task UI folder and
        /// its default messages; all but the resource name are resolved against this assembly's
        /// folder.
        /// </summary>
        protected override string TaskUIPath
        {
            get
            {
                return GetAssemblyFolder();
            }
        }


        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                // With an assembly folder of C:\Tasks this returns
                // C:\Tasks\FENROBEX.Tasks.ExportExcelMessages.dll.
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


        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                return Path.Combine(GetAssemblyFolder(), "Messages");
            }
        }



     

        /// <summary>
        /// Runs as a BackgroundWorker DoWork handler. It builds two containers: the add-on
        /// container for the application manager, and a task container that is serialized to PQZ
        /// XML and embedded in the add-on container under STD_TASK_CONFIGURATIONS. The outcome goes
        /// to _wizardEndedSuccessfully rather than e.Result, and any exception counts as failure.
        /// </summary>
        protected override void worker_DoWorkTryAddNewTask(object sender, DoWorkEventArgs e)
        {
            try
            {
                ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer = new ConfigurationParameterAndValueContainer();
                ConfigurationParameterAndValueContainer taskConfigurationContainer = new ConfigurationParameterAndValueContainer();

                // Write Default Configurations
                WriteCommonConfigurations(addOnTaskConfigurationContainer, taskConfigurationContainer, _taskType, _taskVersion, false);

                // IsCombineOutputFil Params
                bool isCombineOutputFile = _wizardDataSource.IsCombineOutputFile;
                // Each flag is written to both containers, so the add-on record and the embedded
                // task configuration carry the same values.
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, isCombineOutputFile);
                taskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_IS_COMBINE_OUTPUTS, isCombineOutputFile);

                // Is Scale Units
                bool scaleUnits = _wizardDataSource.IsScaleUnits;
                // The scale-units choice is stored under the format-values key in both containers.
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_IS_FORMAT_VALUES, scaleUnits);
                taskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_IS_FORMAT_VALUES, scaleUnits);

                // The task-specific settings are written only to the add-on container.
                this.WriteTaskConfigurations(addOnTaskConfigurationContainer, _taskCode,_taskVersion);
                
                 //Write Running Time Configuration
                WriteRunningTimeConfigurations(taskConfigurationContainer);
                // Write PQZ Document Configurations
                string pqZxmlConfStr = PQZxmlWriter.WriteParameterAndValueContainer(taskConfigurationContainer, false);
                // The task container, including its running-time settings, must be complete before
                // it is serialized above; anything added to it afterwards would not reach the
                // stored XML.
                addOnTaskConfigurationContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, pqZxmlConfStr);
                
                
                // Write Xml to Add On Configurations for the Application Manager

                bool isSuccessfull = false;
                // The edit-mode flag, set in the constructor only for the guid_ok case, chooses
                // between creating a task and updating one.
                if (!_isWizardRunningInEditMode)
                {
                    isSuccessfull = CreateANewTask(addOnTaskConfigurationContainer);
                }
                else
                {
                    isSuccessfull = UpdateExistingTask(addOnTaskConfigurationContainer);
                }

                _wizardEndedSuccessfully = isSuccessfull;
            }
            catch (Exception)
            {
                _wizardEndedSuccessfully = false;
               
            }
        }



        /// <summary>
        /// CloseWizard runs whether or not anyone listens. NotSupported and UnKnown become None
        /// without calling the converter, which would throw for UnKnown. Only the Done state
        /// reports Finished with the data source's task ID; every other state reports Cancel with
        /// Guid.Empty.
        /// </summary>
        protected override void OnWizardClose()
        {
            CloseWizard();

            if (this.WizardStateChangedEvent != null)
            {
                TaskTriggerType triggerType;
                if(this._wizardDataSource.TriggerType != FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.NotSupported &&
                    this._wizardDataSource.TriggerType != FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.UnKnown)
                    triggerType = ConvertDataSourceTriggerTypeToAddOnTrigger(this._wizardDataSource.TriggerType);
                else
                    triggerType = TaskTriggerType.None;

                if (this._wizardState == ExportDataWizardState.Done)
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(this._wizardDataSource.TaskID, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Finished));
                else
                    WizardStateChangedEvent(this, new WizardStateChangedEventArgs(Guid.Empty, triggerType, FENROBEX.AddOn.TaskUI.AddOnView.WizardState.Cancel));
            }
        }


      

        // Initial Configuration Page
        protected override void BuildInitialConfigurationPage(bool confInitSuccessfully)
        {
            // Builds the single first page and passes it the inverse of confInitSuccessfully. On
            // failure the wizard switches to the error state with a literal message instead of a
            // translated one.
            TaskInitialDataConfigurationViewModel initConfVM = new TaskInitialDataConfigurationViewModel(_wizardDataSource, _isWizardRunningInEditMode, !confInitSuccessfully,_binaryRequest, _xmlRequest, true, true);

            if (!confInitSuccessfully)
            {
                base.VisualState = WizardVisualState.hasErrors;
                _notificationMessage = "Loading Task Error";
            }

            // The page is added and made current. InitialConfigurationPage is both assigned as the
            // current state and pushed onto _wizardStateFlow.
            base.Pages.Add(initConfVM);
            initConfVM.PageLocation = WizardPageLocation.Top;
            initConfVM.PageType = PageStepType.Intermediary;
            base.CurrentPage = initConfVM;
            _wizardState = ExportDataWizardState.InitialConfigurationPage;
            _wizardStateFlow.Push(ExportDataWizardState.InitialConfigurationPage);

        }

        protected override void SaveDataOfFirstPage()
        {
            // Saves only when the current page is the initial configuration page; any other page
            // type is skipped silently.
            TaskInitialDataConfigurationViewModel page = base.CurrentPage as TaskInitialDataConfigurationViewModel;

            if (page != null)
                page.SaveData();
        }

 
        /// <summary>
        /// Periodic and PeriodicAndEvent both map to Schedule, so the add-on trigger cannot tell
        /// them apart. NotSupported maps to None. Any other value, such as UnKnown, throws
        /// NotSupportedException.
        /// </summary>
        private TaskTriggerType ConvertDataSourceTriggerTypeToAddOnTrigger(FENROBEX.CommonUI.ExportWizard.Enums.TriggerType triggerType)
        {
            switch (triggerType)
            {
               
                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.EventBase:
                    return TaskTriggerType.EventBase;
                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.Periodic:
                    return TaskTriggerType.Schedule;
                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.PeriodicAndEvent:
                    return TaskTriggerType.Schedule;
                case FENROBEX.CommonUI.ExportWizard.Enums.TriggerType.NotSupported:
                    return TaskTriggerType.None;

                default:
                    throw new NotSupportedException("Not supported Task Trigger");
            }
        }


        






        /**
         *  **************************  Init Task Specific Details  *****************************
         * 
         */
        #region *** Init Task Specific Details ***
        /// <summary>
        /// Set the TaskCode - Specific Task Code
        /// Set the TaskType -  this value will be called from the DLL  for tasks - AddOn uses it to know where to find the DLL of the task (for call to Windows Task Scheduler)
        /// Set the TaskVersion
        /// </summary>
        protected override void SetAddonCodeAndTaskCode()
        {
            _taskCode = TASK_CODE;
            _taskType = TASK_TYPE;
            // Same version string as the AddIn attribute on ExportExcelGetUIManager.
            _taskVersion = "1.0.0.72";
        }
        #endregion

        /**
         *  *****************************************************************************
         * 
         */

        protected override void SetCreatePeriodicOnlyStatePages()
        {
            // Passes true for each of the five options the base method takes; the record-type
            // writer below passes the same five flags.
            CreatePeriodicOnlyStatePages(true, true, true, true, true);
        }

        protected override void SetAddPeriodicRecordsTypeToConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            AddPeriodicRecordsTypeToConfigurations(addOnTaskConfigurationContainer, true, true, true, true, true);
        }


        /// <summary>
        /// Readers run in order, and the first one that returns false stops the sequence, so later
        /// groups are left unread and false is returned. Periodic-only tasks read the low, periodic
        /// high, periodic waveform, energy and event-log groups.
        /// </summary>
        protected override bool ReadPeriodicOnlyParameters(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer taskConfigurations)
        {
            if (!ReadLowParametersConfigurations(taskConfigurations))
                return false;

            //Periodic High
            if (!ReadPeriodBaseHighParametersConfigurations(taskConfigurations))
                return false;

            //Periodic Waveform
            if (!ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEnergyParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventLogEventsConfigurations(taskConfigurations))
                return false;

            return true;
        }

        /// <summary>
        /// Event-only tasks read the data-events group first, then the event-based high and
        /// waveform groups, stopping at the first failure.
        /// </summary>
        protected override bool ReadEventOnlyParameters(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer taskConfigurations)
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
        /// Reads every group of the two methods above, beginning with data events and ending with
        /// the event log; a failure at any step skips the rest.
        /// </summary>
        protected override bool ReadPeriodicAndEventsParameters(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer taskConfigurations)
        {
            if (!ReadDataEventsRecordsConfigurations(taskConfigurations))
                return false;

            if (!ReadLowParametersConfigurations(taskConfigurations))
                return false;

            //Periodic High
            if (!ReadPeriodBaseHighParametersConfigurations(taskConfigurations))
                return false;

            //Periodic Waveform
            if (!ReadPeriodBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEnergyParametersConfigurations(taskConfigurations))
                return false;

            //Event High
            if (!ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            //EventWaveform
            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventLogEventsConfigurations(taskConfigurations))
                return false;

           

            return true;
        }

        /// <summary>
        /// Event-based tasks read only the high and waveform groups, without the data-events group
        /// that ReadEventOnlyParameters reads first.
        /// </summary>
        protected override bool ReadEventBaseTaskParameters(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer taskConfigurations)
        {
            if (!ReadEventBaseHighParametersConfigurations(taskConfigurations))
                return false;

            if (!ReadEventBaseWaveformParametersConfigurations(taskConfigurations))
                return false;

            return true;
        }

       



    

        #region *** Load Translation ***
        /// <summary>
        /// Loads the named assembly, reads its embedded XML resource into a string and converts
        /// that into a dictionary. Any failure is swallowed and null is returned, so callers must
        /// handle null. For example, when the resource is absent, GetManifestResourceStream returns
        /// null and the StreamReader constructor throws.
        /// </summary>
        private Dictionary<string, string> LoadLanguageFromResource(string assemblyName, string reasourcePath)
        {
            Dictionary<string, string> messages = null;
            try
            {
                // Load assemlby with messages that language of task UI coordinate to
                Assembly asm = Assembly.LoadFrom(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + assemblyName);

                // Get XML string from resource
                string taskMessagesXmlString = string.Empty;
                using (Stream stream = asm.GetManifestResourceStream(reasourcePath))
                using (StreamReader reader = new StreamReader(stream))
                {
                    taskMessagesXmlString = reader.ReadToEnd();
                }

                // Load from XML to Dictionary
                messages = TranslateUtils.LoadLanguageFromXMLString(taskMessagesXmlString);
            }
            catch
            {
                // Do nothing
            }

            return messages;
        }

        #endregion



        /// <summary>
        /// Base cleanup runs first. Then the delegates are dropped, every page is cleaned and
        /// removed, and the component tree's root servers are cleared when the tree exists. An
        /// exception at any step skips the steps after it and is swallowed.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            try
            {
                _binaryRequest = null;
                _xmlRequest = null;

                // Dispose pages 
                foreach (IWizardPage page in Pages)
                {
                     page.CleanUp();
                }

                // Clearing after the loop rather than inside it avoids changing the collection
                // while it is being enumerated.
                Pages.Clear();

                if(_wizardDataSource.ComponentsTree != null)
                {
                    // The null check covers a data source whose components tree was never built.
                    _wizardDataSource.ComponentsTree.RootServers.Clear();
                }


            }
            catch (Exception)
            { }
        }
    }
}
