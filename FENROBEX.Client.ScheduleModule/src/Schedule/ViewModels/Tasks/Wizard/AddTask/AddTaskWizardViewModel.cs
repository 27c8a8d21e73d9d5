/*
 * Drives the add-task wizard through three steps held in _wizardState: picking a task group,
 * picking a task type, and running the task's own UI. The constructor asks the task service for
 * supported groups. When the passed configuration holds a parseable export task UID, it also
 * fetches that task's stored configuration. MoveToNextPage branches on the step. Group and type
 * replies are marshalled onto the dispatcher captured at construction before they touch Pages or
 * CurrentPage. The shared _wizardDataSource carries the chosen group, type and compliance between
 * the page view models, and the loaded UI is handed on as events published through the event
 * aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.Exceptions;
using InvalidXmlFormatException = FENROBEX.Client.Schedule.Exceptions.InvalidXmlFormatException;
using FENROBEX.Client.Schedule.ViewModels.Tasks.Emuns;
using FENROBEX.Client.Schedule.ViewModels.Tasks.Wizard.AddTask.Pages;
using FENROBEX.Client.ScheduleModule.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.TaskGetUIEvents;
using FENROBEX.Client.Infrastructers.Events.TaskUpdateEvent;

using Microsoft.Practices.Prism.Events;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using System.Xml;
using System.IO;
using FENROBEX.Data.Common.Compliance;
using System.Windows.Input;
using System.Windows.Threading;
using FENROBEX.PQZxml;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.AddOn.TaskUI;
using FENROBEX.AddOn.TaskUI.HostView;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;

using Microsoft.VisualBasic.FileIO;

namespace FENROBEX.Client.Schedule.ViewModels.Tasks.Wizard.AddTask
{
    /// <summary>
    /// This class is representing the add task wizard view model.
    /// </summary>
    public class AddTaskWizardViewModel : WizardViewModel
    {
        /// <summary>
        /// Position of the group page in Pages. The type page is expected at this index plus one,
        /// and pages after it are cleared when the group changes.
        /// </summary>
        private const int INDEX_OF_TASK_GROUP_PAGE = 0;
        private readonly ITaskService _tasksService;
        private readonly ServerCompositeKey _serverKey;

        /// <summary>
        /// Decides what Next does. It is set by the service callbacks, by the group selection
        /// handling and by MoveToPrevoiusPage.
        /// </summary>
        private AddTaskWizardState _wizardState;
        private AddTaskWizardDataSource _wizardDataSource;
        private readonly Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Configuration XML given at construction. GetTaskConfigurationsCallback replaces it with
        /// the server's copy, and LoadGetTaskUI parses it again to add a compliance code.
        /// </summary>
        public string Configuration { get; set; }

        public AddTaskWizardViewModel(ServerCompositeKey serverKey, ITaskService tasksService, IEventAggregator eventAggregator, string configuration)
        {
            _wizardDataSource = new AddTaskWizardDataSource();
            _serverKey = serverKey;
            _tasksService = tasksService;
            _eventAggregator = eventAggregator;
            
            WizardName = TranslationManager.Instance.TranslateOrSetDefault("Schedule_Tasks_AddTaskWizardCaption", "Add Task");
            // Taken from the constructing thread. The _ThreadSave callbacks and UploadUiCallback
            // use it to run their work on that thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            this.Configuration = configuration;

            TaskTitle = TranslationManager.Instance.TranslateOrSetDefault("Schedule_Tasks_AddTaskWizardTitle", "Task Wizard");

            // A null or empty configuration only loads the group page. A non-empty one that parses
            // to no entries skips both branches, so no group request is sent.
            if (!string.IsNullOrEmpty(configuration))
            {
                ConfigurationParameterAndValueContainer taskCon = PQZxmlReader.ReadConfigurationAndValueContainer(configuration);
                if(taskCon.Count>0)
                {
                    StandardConfiguration checkForExportTask = new StandardConfiguration(StandardConfigurationEnum.ExportTaskUID, FENROBEXType.None);
                    string exportUIDString;
                    Guid exportUIDGuid;
                    // The export task is fetched only if both the lookup and the Guid parse
                    // succeed. Either way, the group request below still goes out.
                    if (taskCon.TryGetConfigurationValue(checkForExportTask, out exportUIDString) &&
                        Guid.TryParse(exportUIDString, out exportUIDGuid))
                    {
                        base.VisualState = WizardVisualState.Working;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Schedule_AddTaskWizard_LoadingTaskUI", "Loading task wizard...");
                        // The reply arrives in GetTaskConfigurationsCallback, separately from the
                        // group reply requested by InitFirstPage.
                        tasksService.GetTaskConfigurations(serverKey, exportUIDGuid, taskCon, GetTaskConfigurationsCallback);//get spec export task
                    }
                    InitFirstPage();
                }
            }
            else
            {
                InitFirstPage();
            }
        }
        #region PropertiesSetAndGet

        /// <summary>
        /// Always false: the wizard ends when Next is pressed in the RunTaskUI state, not when a
        /// page position is reached.
        /// </summary>
        public override bool IsOnLastPage
        {
            get { return false; }
        }
        #endregion

        #region IView's Processed Methods
        public override void CleanUp()
        {
        }
        #endregion

        #region MEF Properties
        public override string ModuleName
        {
            get { return "ScheduleModel"; }
        }
        #endregion

     

        #region Methods Handling Navigational CommandBar Buttons
        /// <summary>
        /// Next moves group to type (by a server request or by reusing the existing page), type to
        /// loading the task UI, and task UI to closing. The visual state is reset to EnterData
        /// first, so an earlier Working or FailedToDoTask display is cleared before the step runs.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            base.VisualState = WizardVisualState.EnterData;
            try
            {

                switch (_wizardState)
                {
                    case AddTaskWizardState.SelectTaskGroup:
                        CreateWizardPageAccordingToTaskGroupSelection();
                        break;
                    case AddTaskWizardState.SelectTaskType:
                        await LoadGetTaskUI();
                        break;
                    case AddTaskWizardState.RunTaskUI:
                        OnWizardClose();
                        break;
                }
            }
            catch(Exception ex)
            {
                // Errors here are only logged, and the visual state stays at EnterData. One
                // example is the InvalidCastException thrown when the current page is not a string
                // select page.
                UILoggerUtils.LogError("ex in sche : "+ex.Message);
            }
        }

        /// <summary>
        /// Going back from index 1 lands on index 0 and returns the state to SelectTaskGroup.
        /// Landing on any later index sets SelectTaskType, so the following Next loads the task UI
        /// again.
        /// </summary>
        protected override void MoveToPrevoiusPage()
        {
            if (CanMoveToPrevoiusPage)
            {
                base.VisualState = WizardVisualState.EnterData;
                if (CurrentPageIndex > 0)
                {
                    // The page being left is marked AfterCurrent and the new one Current, so the
                    // page locations stay ordered around CurrentPage.
                    CurrentPage.PageLocation = WizardPageLocation.AfterCurrent;
                    CurrentPage = Pages[CurrentPageIndex - 1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;
                    if(CurrentPageIndex==0)
                    {
                        _wizardState = AddTaskWizardState.SelectTaskGroup;
                    }
                    else
                    {
                        _wizardState = AddTaskWizardState.SelectTaskType;
                    }
                }
            }
        }

        protected override void OnWizardClose()
        {
            CloseWizard();
        }

        #endregion
        private void InitFirstPage()
        {
            UILoggerUtils.Log("TaksWizard .Start init first page", LogLevel.Info, false);
            // The reply comes back through GetTaskGroupsCallback_ThreadSave.
            _tasksService.GetTaskGroupsSupported(_serverKey, GetTaskGroupsCallback_ThreadSave);
        }

        // ***The methods below will be called from none UI threads***
        private void GetTaskGroupsCallback_ThreadSave(PQZStatus status, List<string> taskGroups)
        {
            // Invoke runs GetTaskGroupsCallback on the captured dispatcher and blocks the service
            // thread until it returns.
            _dispatcher.Invoke(new Action<PQZStatus, List<string>>(GetTaskGroupsCallback), status, taskGroups);
        }

        private void GetTaskGroupsCallback(PQZStatus status, List<string> taskGroups)
        {
            try
            {

                UILoggerUtils.Log("Get taks groups status "+EnumHelper.Description(status), LogLevel.Info, false);
                if (status == PQZStatus.OK)
                {
                    // A null list is treated as empty, which yields a group page with no options
                    // and nothing selected.
                    if (taskGroups == null)
                    {
                        taskGroups = new List<string>();
                    }
                    _wizardDataSource.TaskGroups = taskGroups;
                    var tgPage = new TaskGroupSelectionPageViewModel(_wizardDataSource,taskGroups);
                    // The rest of the class expects this page at INDEX_OF_TASK_GROUP_PAGE, with
                    // the type page directly after it.
                    Pages.Add(tgPage);
                    tgPage.PageLocation = WizardPageLocation.Current;
                    tgPage.PageType = PageStepType.Mandatory;
                    CurrentPage = tgPage;
                    _wizardState = AddTaskWizardState.SelectTaskGroup;
                    UILoggerUtils.Log("Get taks groupspage added "+EnumHelper.Description(status), LogLevel.Info, false);
                }
                else
                {
                    // On a non-OK status no page is added, and the wizard shows the translated
                    // status text.
                    VisualState = WizardVisualState.FailedToDoTask;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                }
            }
            catch(Exception ex)
            {
                VisualState = WizardVisualState.FailedToDoTask;
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Reads the group page's current choice. A group that differs from the stored one is
        /// saved, the later pages are cleared and types are requested; the type page itself is
        /// added by GetTaskTypesCallback. The same group reuses the existing type page at index 1
        /// with no server call. Equals is called on the chosen value, so that value must not be
        /// null.
        /// </summary>
        private void CreateWizardPageAccordingToTaskGroupSelection()
        {
            var currentTaskGroupPage = CurrentPage as SelectPageViewModel<string>;
            if (currentTaskGroupPage == null)
            {
                throw new InvalidCastException("AddTaskWizardViewModel.CreateWizardPagesAccordingTaskGroupSelection:TaskGroup");
            }

            var choice = currentTaskGroupPage.GetValue();
            if (!choice.Value.Equals(_wizardDataSource.TaskGroup))
            {
                _wizardDataSource.TaskGroup = choice.Value;
                ClearOldWizardPages(INDEX_OF_TASK_GROUP_PAGE);
                GetTaskTypesAccordingToTaskGroup();
                // The state advances now, although the type page only appears once the server
                // reply is processed.
                _wizardState = AddTaskWizardState.SelectTaskType;
                //load task types from server
            }
            else
            {
                CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                CurrentPage = Pages[INDEX_OF_TASK_GROUP_PAGE + 1];
                CurrentPage.PageLocation = WizardPageLocation.Current;
                _wizardState = AddTaskWizardState.SelectTaskType;
            }

        }

        private void GetTaskTypesAccordingToTaskGroup()
        {
            // The Working state covers the round trip, and GetTaskTypesCallback sets EnterData
            // again on success.
            base.VisualState = WizardVisualState.Working;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
             _tasksService.GetTaskTypesSupported(_serverKey, _wizardDataSource.TaskGroup, GetTaskTypesCallback_ThreadSave);
        }
        #region New one

        /// <summary>
        /// Handles the export task configuration requested by the constructor. On OK it replaces
        /// Configuration and reads the required TaskUICode and the optional TaskUIVersion. It then
        /// fetches the task UI and passes everything to SetUIResult.
        /// </summary>
        private async void GetTaskConfigurationsCallback(PQZStatus status, string taskConfigurationXML)
        {
            if (status != PQZStatus.OK)
            {
                base.VisualState = WizardVisualState.FailedToDoTask;
                NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
            }
            else
            {
                Configuration = taskConfigurationXML;
                ConfigurationParameterAndValueContainer exportTask = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfigurationXML);
                string exportCode = exportTask.GetConfigurationValue<string>(StandardConfigurationEnum.TaskUICode);
                string exportVer = string.Empty;
                string exportCompCode = string.Empty;
                exportTask.TryGetConfigurationValue<string>(StandardConfigurationEnum.TaskUIVersion, out exportVer);
                //special for report generic
                if(exportCode=="ReportGeneric")
                {
                    // For ReportGeneric, the compliance code sits inside a nested configuration
                    // XML stored under TaskConfiguration. It is read from there and later used as
                    // the title text.
                    string reportConfiguration;
                    exportTask.TryGetConfigurationValue<string>(StandardConfigurationEnum.TaskConfiguration, out reportConfiguration);
                    ConfigurationParameterAndValueContainer reportConfigurationCon = PQZxmlReader.ReadConfigurationAndValueContainer(reportConfiguration);
                    reportConfigurationCon.TryGetConfigurationValue(StandardConfigurationEnum.CompCode, out exportCompCode);
                }
                // UploadUiCallback relays progress messages from the download into
                // NotificationMessage.
                var uiResult = await _tasksService.GetTaskUIAsync(exportCode,exportVer, _serverKey, UploadUiCallback);
                SetUIResult(taskConfigurationXML, uiResult, exportCode, exportVer, exportCompCode);
            }
        }


        /// <summary>
        /// On OK it builds the title from the translated task code and the version pattern, then
        /// publishes the UI factory with the configuration. It then closes the loading dialog and
        /// sets RunTaskUI, so the next Next closes the wizard. A non-empty customTitle replaces the
        /// code part: with code X, version 2, custom title C and no translations, the title is "C
        /// [Version: 2]" instead of "X [Version: 2]". On failure the dialog is also closed and the
        /// status description is shown.
        /// </summary>
        private void SetUIResult(string taskConfigurationXML, Tuple<PQZStatus, TaskUIFactory_HostView> res, string taskCode, string taskVersion, string customTitle = "")
        {
            if (res.Item1 == PQZStatus.OK)
            {
                string taskTitle = TranslationManager.Instance.TranslateOrSetDefault("Schedule_TaksTitlePattern", "[Version: {0}]");
                base.TaskTitle = TranslationManager.Instance.TranslateOrSetDefault(taskCode, taskCode) + " " + string.Format(taskTitle, taskVersion);
                if(!String.IsNullOrEmpty(customTitle))
                {
                    base.TaskTitle = TranslationManager.Instance.TranslateOrSetDefault(customTitle, customTitle) + " " + string.Format(taskTitle, taskVersion);
                }

                this.RaisePropertyChanged("TaskTitle");

                var gTaskUIArgs = new GetAddOnTaskUIEventArgs(res.Item2, taskConfigurationXML);
                _eventAggregator.GetEvent<GetAddOnTaskUIEvent>().Publish(gTaskUIArgs);
                _eventAggregator.GetEvent<CloseMessageLoadingTaskUIDialogWindowEvent>().Publish(new CloseMessageLoadingTaskUIDialogWindowEventArgs());
                _wizardState = AddTaskWizardState.RunTaskUI;
            }
            else
            {
                _eventAggregator.GetEvent<CloseMessageLoadingTaskUIDialogWindowEvent>().Publish(new CloseMessageLoadingTaskUIDialogWindowEventArgs());
                base.VisualState = WizardVisualState.FailedToDoTask;
                // Here the message is the enum description of the status, whereas the callbacks
                // use the translated parse.
                NotificationMessage = EnumHelper.Description(res.Item1);
            }
        }

        private void UploadUiCallback(string message)
        {
            // Written through the captured dispatcher, so the property changes on that thread
            // whichever thread reports progress.
            _dispatcher.Invoke(new Action<string>((string m) => { NotificationMessage = message; }), message);
        }
        #endregion

        // ***The methods below will be called from none UI threads***
        private void GetTaskTypesCallback_ThreadSave(PQZStatus status, List<string> taskTypes)
        {
            // Same marshalling as the group reply: the service thread waits until the type page is
            // built.
            _dispatcher.Invoke(new Action<PQZStatus, List<string>>(GetTaskTypesCallback), status, taskTypes);
        }
       
        /// <summary>
        /// On OK it converts the type XML, builds the type page (which preselects its first entry),
        /// appends it and moves CurrentPage from the group page to it. A parse error from the
        /// conversion reaches the catch, and its message is shown with the failed state.
        /// </summary>
        private void GetTaskTypesCallback(PQZStatus status, List<string> taskTypes)
        {
            try
            {
                if (status == PQZStatus.OK)
                {
                    _wizardDataSource.SupportedTasksProperties = ConvertTaskTypeXmlToProperties(taskTypes);
                    var ttPage = new TaskTypeSelectionPageViewModel(_wizardDataSource);
                    Pages.Add(ttPage);
                    ttPage.PageLocation = WizardPageLocation.Current;
                    ttPage.PageType = PageStepType.Optional;
                    ttPage.IsCurrentPage = true;

                    CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                    // Expects the page just added to sit directly after the group page, which
                    // holds when only the group page remained before it.
                    CurrentPage = Pages[INDEX_OF_TASK_GROUP_PAGE + 1];
                    CurrentPage.PageLocation = WizardPageLocation.Current;

                    Pages[0].PageLocation = WizardPageLocation.BeforeCurrent;

                    base.VisualState = WizardVisualState.EnterData;
                }
                else
                {
                    VisualState = WizardVisualState.FailedToDoTask;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                }

                // Asks WPF to re-evaluate command CanExecute, because the pages and state changed
                // outside any user input that would trigger it.
                CommandManager.InvalidateRequerySuggested();
            }
            catch(Exception ex)
            {
                base.VisualState = WizardVisualState.FailedToDoTask;
                NotificationMessage = ex.Message;
                UILoggerUtils.LogException(ex, false);
            }
        }


        /// <summary>
        /// Each string must hold a root element whose children come in a fixed order: Group, Code,
        /// Version, Type, Details, then an optional Compliances element. Group, Code, Version and
        /// Type must be non-empty, or InvalidXmlFormatException is thrown; Details may be empty. A
        /// null list gives an empty result. With Compliances, one entry is added per parsed
        /// compliance, so two compliances yield two entries sharing code and version, and none
        /// yield no entry for that type.
        /// </summary>
        private List<TaskTypeProperties> ConvertTaskTypeXmlToProperties(List<string> taskTypesXml)
        {
            if (taskTypesXml==null)
            {
                return new List<TaskTypeProperties>();
            }
            List<TaskTypeProperties> convertedTaskTypeProperties = new List<TaskTypeProperties>();
            foreach (var taskTypeXml in taskTypesXml)
            {
                using (XmlReader reader = System.Xml.XmlReader.Create(new StringReader(taskTypeXml)))
                {
                    if (String.IsNullOrEmpty(taskTypeXml) || reader == null)
                    {
                        throw new Exception("There is task type XML error");
                    }
                    // The first Read and MoveToContent reach the root element, and the second pair
                    // steps into its first child element.
                    reader.Read();
                    reader.MoveToContent();
                    reader.Read();
                    reader.MoveToContent();
                    // ReadElementString returns the text and moves past the end tag. The element
                    // names are the enum member names, so renaming a member changes the XML that
                    // is expected.
                    string taskGroup = reader.ReadElementString(TaskTypePropertiesXMLAttributes.Group.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(taskGroup))
                    {
                        throw new InvalidXmlFormatException("taskGroup element is missing");
                    }
                    string taskCode = reader.ReadElementString(TaskTypePropertiesXMLAttributes.Code.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(taskCode))
                    {
                        throw new InvalidXmlFormatException("taskCode element is missing");
                    }
                    string taskVersion = reader.ReadElementString(TaskTypePropertiesXMLAttributes.Version.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(taskVersion))
                    {
                        throw new InvalidXmlFormatException("taskVersion element is missing");
                    }
                    string taskType = reader.ReadElementString(TaskTypePropertiesXMLAttributes.Type.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(taskType))
                    {
                        throw new InvalidXmlFormatException("taskType element is missing");
                    }
                    string taskDetails = reader.ReadElementString(TaskTypePropertiesXMLAttributes.Details.ToString());
                    reader.MoveToContent();
                    // Only a following element named Compliances is consumed, and it is passed as
                    // its full outer XML to the compliance parser.
                    if (reader.Name == "Compliances")
                    {
                        var listComp = ComplianceUtils.ParseComplianceDesrcriptions(reader.ReadOuterXml());
                        foreach (var comp in listComp)
                        {
                            var tyt = new TaskTypeProperties(taskGroup, taskCode, taskVersion, taskType, taskDetails);
                            tyt.Compliance = comp;
                            convertedTaskTypeProperties.Add(tyt);
                        }
                    }
                    else
                    {
                        TaskTypeProperties typeProperties = new TaskTypeProperties(taskGroup, taskCode, taskVersion, taskType, taskDetails);
                        convertedTaskTypeProperties.Add(typeProperties);
                    }
                }
            }
            return convertedTaskTypeProperties;
        }

        /// <summary>
        /// Takes the code and version from the selected type and adds the selected compliance code
        /// to a fresh parse of Configuration. It serializes the result, opens the loading dialog
        /// and awaits the task UI. The compliance code, or an empty string, becomes SetUIResult's
        /// custom title. Exceptions are only logged.
        /// </summary>
        private async Task LoadGetTaskUI()
        {
            try
            {
                string complianceName = string.Empty;
                UILoggerUtils.LogError("Start load UI from server", false);
                string taskCode;
                string taskVersion;
                _wizardDataSource.GetTaskCodeAndVersionFromType(out taskCode, out taskVersion);
                ConfigurationParameterAndValueContainer taskCon = PQZxmlReader.ReadConfigurationAndValueContainer(Configuration);
                if (_wizardDataSource.ComplianceProperties != null)
                {
                    // Configuration itself is left as it was; only the serialized copy passed on
                    // carries the CompCode.
                    taskCon.AddParamWithValue(StandardConfigurationEnum.CompCode, _wizardDataSource.ComplianceProperties.ComplianceCode);
                    complianceName = _wizardDataSource.ComplianceProperties.ComplianceCode;
                }
                string confWithCompCode = PQZxmlWriter.WriteParameterAndValueContainer(taskCon, true, false);
           
                _eventAggregator.GetEvent<OpenMessageLoadingTaskUIDialogWindowEvent>().Publish(new OpenMessageLoadingTaskUIDialogWindowEventArgs());
                var uiResult = await _tasksService.GetTaskUIAsync(taskCode, taskVersion, _serverKey, UploadUiCallback);
                SetUIResult(confWithCompCode, uiResult, taskCode, taskVersion, complianceName);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Handles a task UI result given as a status, a configuration and a factory. For the
        /// Export group it sets the title to the task type directly followed by the version
        /// pattern: type X, version 3 and no translation give "XTask [Version: 3]". Other groups
        /// keep the current title. The rest matches SetUIResult, except that failures show the
        /// translated status.
        /// </summary>
        private void TaskUILoad_Callback(PQZStatus status,
            string configuration, TaskUIFactory_HostView uiFactory)
        {
            if (status == PQZStatus.OK)
            {
                if (_wizardDataSource.TaskGroup.Equals("Export"))
                {
                    string taskCode;
                    string taskVersion;
                    _wizardDataSource.GetTaskCodeAndVersionFromType(out taskCode, out taskVersion);
                    string taskTitle = TranslationManager.Instance.TranslateOrSetDefault("Schedule_TaksTitlePattern", "Task [Version: {0}]");
                    base.TaskTitle = _wizardDataSource.TaskType + string.Format(taskTitle, taskVersion);
                    this.RaisePropertyChanged("TaskTitle");
                }
                var gTaskUIArgs = new GetAddOnTaskUIEventArgs(uiFactory, configuration);
                _eventAggregator.GetEvent<GetAddOnTaskUIEvent>().Publish(gTaskUIArgs);
                _eventAggregator.GetEvent<CloseMessageLoadingTaskUIDialogWindowEvent>().Publish(new CloseMessageLoadingTaskUIDialogWindowEventArgs());
                _wizardState = AddTaskWizardState.RunTaskUI;
            }
            else
            {
                _eventAggregator.GetEvent<CloseMessageLoadingTaskUIDialogWindowEvent>().Publish(new CloseMessageLoadingTaskUIDialogWindowEventArgs());
                base.VisualState = WizardVisualState.FailedToDoTask;
                NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
            }
        }
    }
}
