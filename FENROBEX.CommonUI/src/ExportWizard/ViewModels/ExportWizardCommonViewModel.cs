/*
 * Drives the shared part of export-task wizards. It loads the server and component tree, trigger
 * options, tag maps, custom events and next-execution times by writing request records to XML,
 * passing them through _xmlRequest and reading the XML reply. It also turns stored task
 * configuration containers into _wizardDataSource values and back. A start goes through
 * InitInitialConfiguration or InitExistingTaskInitialConfigurationAsync, which fill the data
 * source, create the first page and start a tree load, either on the shared BackgroundWorker or as
 * a Task. On save, WriteCommonConfigurations, WriteTaskConfigurations and
 * AddTaskOutputFolderConfigurations write the data source into a new-task container and an add-on
 * container, turning trigger times into UTC and storing the offset so the read side can add it
 * back. _xmlRequest and _wizardDataSource must be set before any loading call, and UI state goes
 * to the dispatcher captured in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    /// <summary>
    /// Subclasses supply the language resource paths, the first page, the initial pages and the way
    /// a stored configuration fills the data source. The rest works on the protected fields, so a
    /// subclass must assign _wizardDataSource and the request delegates before it calls any loading
    /// method.
    /// </summary>
    public abstract class ExportWizardCommonViewModel : WizardViewModel
    {
        #region Const Fields

        /// <summary>
        /// Starting value of _currentLanguage. When nothing changes that field,
        /// WriteCommonConfigurations writes this value as STD_TASK_LANGUAGE into both containers.
        /// </summary>
        private const string DEFAULT_LANGUAGE = "en-US";
        /// <summary>
        /// Marker value in a stored STD_TASK_LANGUAGE. GetLanguageSTRFromConf replaces it with the
        /// current thread's culture name while it reads the configuration.
        /// </summary>
        private const string AUTO_LANGUAGE = "Auto";

        /// <summary>
        /// InitializeLanguageManager joins this file name to TaskUIPath to find the shared messages
        /// assembly. The resource name below is the default-language resource it looks up inside
        /// that assembly.
        /// </summary>
        private const string COMMON_ASSEMBLY_NAME = "FENROBEX.CommonMessages.dll";
        private const string COMMON_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonMessages.Messages.FENROBEXCommonMessages.xml";

        #endregion Const Fields

        /// <summary>
        /// Event source passed to EventLog.WriteEntry by WriteToLog for every entry this class
        /// logs, whatever the entry type.
        /// </summary>
        private String TASKS_EVENT_SOURCE = "Application";

        #region Constructor

        /// <summary>
        /// Dispatcher.CurrentDispatcher returns the dispatcher of the thread that runs the
        /// constructor, and every later Invoke and CheckAccess uses it. The view model therefore
        /// has to be created on the UI thread for page and state updates to reach the bound views.
        /// </summary>
        public ExportWizardCommonViewModel()
            : base()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Passed to each SelectComponentsTreeItemFactoryCUI that the tree loaders create, so it
        /// only affects trees built after it is set. InitializeComponentsTreeAsync keeps an
        /// existing tree, and that tree keeps the value that was in force when it was created.
        /// </summary>
        public bool IgnoreFeeders { get; set; }

        #endregion Public Properties

        #region Inherited Implementaion

        public override void CleanUp()
        {
        }

        public override string ModuleName { get { return string.Empty; } }

        #endregion Inherited Implementaion

        #region Protected Properties

        /// <summary>
        /// Shared by the edit-mode tree load and the next-execution request. Each operation
        /// attaches its DoWork and RunWorkerCompleted handlers just before RunWorkerAsync and
        /// removes them in its completion handler, so only one operation may use the worker at a
        /// time. RunWorkerAsync on a busy BackgroundWorker throws InvalidOperationException.
        /// </summary>
        protected BackgroundWorker _worker = new BackgroundWorker();

        /// <summary>
        /// Holds all wizard input shared with the pages and is read and written throughout this
        /// class. It is never created here, so a subclass assigns it before the first page is built
        /// or the first request is sent.
        /// </summary>
        protected ExportWizardDataSource _wizardDataSource;

        /// <summary>
        /// Starts true and is only read here. After FillDataSourceWithConfigurations it decides
        /// whether an edit start stops in the failed state, and it is later handed to
        /// CreateTaskInitialPages.
        /// </summary>
        protected bool _isConfigurationCorrectInEditMode = true;
        /// <summary>
        /// Set to true by both edit starts. It selects the edit branch of
        /// InitializeComponentsTreeAsync, changes how a missing date-time format mode is handled,
        /// and is passed to each page constructor.
        /// </summary>
        protected bool _isWizardRunningInEditMode;

        /// <summary>
        /// _binaryRequest is only handed to the tree item factory here. _xmlRequest takes one
        /// request XML string and returns the reply string. The synchronous methods call it
        /// directly on the current thread, and the async ones call it inside Task.Run.
        /// </summary>
        protected Func<byte[], byte[]> _binaryRequest;
        protected Func<string, string> _xmlRequest;
        protected readonly Dispatcher _dispatcher;

        protected PQZStatus _serverResponseStatus;

        /// <summary>
        /// Folder that InitializeLanguageManager combines with the common messages assembly file
        /// name before loading the default language.
        /// </summary>
        protected abstract string TaskUIPath { get; }

        /// <summary>
        /// These three feed TranslateUtils.LoadDefaultLanguage and the XMLTranslationProvider in
        /// InitializeLanguageManager: the task's own default-language assembly, the resource inside
        /// it, and the folder searched for message files.
        /// </summary>
        protected abstract string LocalDefaultLanguageAssemblyPath { get; }
        protected abstract string LocalDefaultLanguageResourcePath { get; }
        protected abstract string TaskMessagesDirectoryPath { get; }

        protected String _currentLanguage = DEFAULT_LANGUAGE;
        /// <summary>
        /// Set by CreateNotificationsPage to the page it created. If that method runs more than
        /// once, the field keeps the page created last.
        /// </summary>
        protected NotificationsWindowViewModel _notificationsWindow;

        protected Guid _newTaskID;
        /// <summary>
        /// Set when editing starts and written as STD_TASK_ID by UpdateExistingTask, which is how
        /// the update request names the task to change. It stays Guid.Empty for a new task.
        /// </summary>
        protected Guid _editedTaskID;

        protected bool _wizardEndedSuccessfully = false;

        #endregion Protected Properties

        #region Abstract Methods

        /// <summary>
        /// Called once the tree is loaded in edit mode, on the dispatcher thread, with
        /// _isConfigurationCorrectInEditMode. It runs after the stored components and tags have
        /// been reselected in the tree.
        /// </summary>
        protected abstract void CreateTaskInitialPages(bool confInitSuccessfully);

        /// <summary>
        /// Called in both edit starts after the stored configuration has filled the data source and
        /// before the tree load begins. The first page therefore exists while the loading state is
        /// shown.
        /// </summary>
        protected abstract void DoCreateFirstPage();

        /// <summary>
        /// Reads a stored task's configuration into _wizardDataSource during an edit start. The
        /// caller checks _isConfigurationCorrectInEditMode right after it, so an override reports a
        /// bad configuration through that field, not a return value.
        /// ReadCommonExportTaskConfigurations reads the keys shared by all export tasks.
        /// </summary>
        protected abstract void FillDataSourceWithConfigurations(ConfigurationParameterAndValueContainer confContainer);

        #endregion Abstract Methods

        #region Protected Methods

        /// <summary>
        /// LoadTaskTriggerTypes runs first and synchronously, including its server request.
        /// TriggerTypeOptions is therefore already updated when the page view model below is
        /// constructed.
        /// </summary>
        protected virtual void CreateTriggerTypePage()
        {
            LoadTaskTriggerTypes();

            // Pages are added on the dispatcher because the page collection is bound to the UI.
            var TriggerTypeSelection = new TriggerTypeSelectionViewModel(_wizardDataSource, _isWizardRunningInEditMode);

            // Middle marks a step between the first and last pages, and AfterCurrent places the
            // page after the one shown. CreateComponentsPage uses the same pair, and the
            // notifications page uses Last.
            TriggerTypeSelection.PageType = PageStepType.Middle;
            TriggerTypeSelection.PageLocation = WizardPageLocation.AfterCurrent;

            _dispatcher.Invoke(new Action(() =>
            {
                this.Pages.Add(TriggerTypeSelection);
            }));
        }

        /// <summary>
        /// Writes only the keys of the chosen output target into the add-on container, and
        /// TaskFolder writes nothing. ReadCommonExportTaskConfigurations depends on that: when
        /// neither a server path nor an FTP path key is stored, it restores TaskFolder.
        /// </summary>
        protected void AddTaskOutputFolderConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            switch (_wizardDataSource.TaskOutputPathType)
            {
                case TaskOutputPathTypeEnum.CUI:
                {
                    // A server custom path is written as STD_TASK_OUTPUT_PATH, the first key the
                    // read side looks for when it picks the output type.
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, _wizardDataSource.ServerCustomPath);
                    break;
                }
                case TaskOutputPathTypeEnum.FTPPath:
                {
                    // FTP writes path, username, password and passive flag as one group. On read,
                    // an FTP entry whose path is empty makes the whole group ignored.
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_PATH, _wizardDataSource.FTPCustomPath);
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_USERNAME, _wizardDataSource.FTPUsername);
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_PASSWORD, _wizardDataSource.FTPPassword);
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE, _wizardDataSource.IsUsingPassiveFTP);
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces TriggerTypeOptions with the trigger types the server allows, in the server's
        /// order, mapping the server's Immediate to the wizard's Single. Example: a reply holding
        /// the Schedule and Immediate bytes gives the options Schedule, Single. Any exception is
        /// logged and the previous options stay.
        /// </summary>
        protected void LoadTaskTriggerTypes()
        {
            try
            {
                // An investigation configuration already fixes a time range, so only a single run
                // is offered.
                if (_wizardDataSource.IsConfFromInvestigation)
                {
                    List<TriggerType> newTriggerTypeOptions = new List<TriggerType>();
                    newTriggerTypeOptions.Add(TriggerType.Single);

                    _wizardDataSource.TriggerTypeOptions = newTriggerTypeOptions;
                }
                else
                {
                    FENROBEXRequest FENROBEXRequest = new FENROBEXRequest();
                    // A single instant-configuration record asks only for TaskTriggerTypeOptions,
                    // and no object id is given for it.
                    GetInstantConfigurationRecord _getInstantConfObjectsRecord = new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>()
                        {
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TaskTriggerTypeOptions)
                        });

                    FENROBEXRequest.AddRecord(_getInstantConfObjectsRecord);

                    // If the response has no records or no usable options, TriggerTypeOptions is
                    // left unchanged.
                    String objcetsAndConfXmlStr = PQZxmlWriter.WriteMessage(FENROBEXRequest, true, null);

                    // The request is sent on the calling thread and blocks it until the reply
                    // arrives. CreateTriggerTypePage calls this before it touches the dispatcher.
                    FENROBEXResponse fenrobexResponse = PQZxmlReader.ReadMessage(_xmlRequest(objcetsAndConfXmlStr), null) as FENROBEXResponse;

                    if (fenrobexResponse != null && fenrobexResponse.RecordsCount > 0)
                    {
                        FENROBEXRecordBase fenrobexResponseRecord = fenrobexResponse.GetRecord(0);
                        ListValuesContainer<byte> triggerType;
                        if (fenrobexResponseRecord is InstantConfigurationRecord && (fenrobexResponseRecord as InstantConfigurationRecord).Configuration.TryGetConfigurationValue(StandardConfigurationEnum.TaskTriggerTypeOptions, out triggerType))
                        {
                            List<TriggerType> newTriggerTypeOptions = new List<TriggerType>();
                            foreach (byte type in triggerType)
                            {
                                // Unknown byte values from the server are ignored, and they do not
                                // appear as options.
                                switch ((TaskTriggerType)type)
                                {
                                    case TaskTriggerType.EventBase:
                                    {
                                        newTriggerTypeOptions.Add(TriggerType.EventBase);
                                        break;
                                    }
                                    case TaskTriggerType.Schedule:
                                    {
                                        newTriggerTypeOptions.Add(TriggerType.Schedule);
                                        break;
                                    }
                                    case TaskTriggerType.Immediate:
                                    {
                                        newTriggerTypeOptions.Add(TriggerType.Single);
                                        break;
                                    }
                                }
                            }

                            _wizardDataSource.TriggerTypeOptions = newTriggerTypeOptions;
                        }
                       
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Adds the page straight to Pages from the calling thread. CreateTriggerTypePage, by
        /// contrast, adds its page through _dispatcher.
        /// </summary>
        protected virtual void CreateComponentsPage()
        {
            SelectComponentsPageViewModel SelectComponentsPage = new SelectComponentsPageViewModel(_wizardDataSource, _isWizardRunningInEditMode, false);

            SelectComponentsPage.PageType = PageStepType.Middle;
            SelectComponentsPage.PageLocation = WizardPageLocation.AfterCurrent;

            this.Pages.Add(SelectComponentsPage);
        }

        /// <summary>
        /// Builds the final page and keeps it in _notificationsWindow. The sendEmailsVisibility
        /// argument is applied first, so for a local server the collapse below replaces it.
        /// </summary>
        protected void CreateNotificationsPage(bool includeParameters, Visibility sendEmailsVisibility = Visibility.Visible)
        {
            NotificationsWindowViewModel NotificationsPage = new NotificationsWindowViewModel(_wizardDataSource, _isWizardRunningInEditMode, includeParameters);
            NotificationsPage.SendEmailsVisibility = sendEmailsVisibility;
            NotificationsPage.PageType = PageStepType.Last;
            NotificationsPage.PageLocation = WizardPageLocation.AfterCurrent;

            // A local server has no notification delivery, so every notification option is hidden.
            if (_wizardDataSource.IsLocalServer)
            {
                NotificationsPage.NotificationsVisibility = Visibility.Collapsed;
                NotificationsPage.SendEmailsVisibility = Visibility.Collapsed;
                NotificationsPage.SendSMSTextVisibility = Visibility.Collapsed;
            }

            _notificationsWindow = NotificationsPage;
            this.Pages.Add(NotificationsPage);
        }

        /// <summary>
        /// All components and sub-servers of the server are added to the server tree item.
        /// </summary>
        protected async Task<Tuple<PQZStatus, ServerCUI>> CreateServerSubTreeRecursiveAsync(Guid serverID, ServerCUI parentServer, List<ConfigurationParameterBase> additionalConfigurations = null)
        {
            #region Configurations request strings

            // rootServer stays null until all three reply records are read. Each ErrorRecord
            // return below therefore hands back that record's status with no tree.
            ServerCUI rootServer = null;
            FENROBEXRequest objectsAndConfigurationsAndConfigurationRequest = new FENROBEXRequest();

            // Every component returned carries its name and modification time, plus any
            // additionalConfigurations, and this container becomes the ComponentCUI's
            // configuration. The same list goes to each recursive call, so components of
            // sub-servers carry the same parameters.
            List<ConfigurationParameterBase> configurationsForObjects = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase nameConfParam = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            ConfigurationParameterBase mTimeConfParam = new StandardConfiguration(StandardConfigurationEnum.ModificationTime, FENROBEXType.STRING);
            configurationsForObjects.Add(nameConfParam);
            configurationsForObjects.Add(mTimeConfParam);
            if (additionalConfigurations != null)
            {
                configurationsForObjects.AddRange(additionalConfigurations);
            }

            // For the server itself only the name is requested. After translation it becomes the
            // configuration of the ServerCUI built below.
            List<ConfigurationParameterBase> serverConfParams = new List<ConfigurationParameterBase>();
            serverConfParams.Add(nameConfParam);

            // The three records are added in a fixed order, and the reply is read back by index: 0
            // for directly connected remote servers, 1 for all components, 2 for the server's own
            // name.
            ObjectsRequestRecord serversReqRecord = new ObjectsRequestRecord(serverID, ObjectType.DirectlyConnectedRemoteServers, ObjectFilterType.ObjectAndSubObjects);
            objectsAndConfigurationsAndConfigurationRequest.AddRecord(serversReqRecord);
            ObjectsRequestRecord componentsReqRecord = new ObjectsRequestRecord(serverID, ObjectType.AllComponents, ObjectFilterType.NoFilter, null, configurationsForObjects);
            objectsAndConfigurationsAndConfigurationRequest.AddRecord(componentsReqRecord);
            GetInstantConfigurationRecord instantConfiguration = new GetInstantConfigurationRecord(serverID, serverConfParams);
            objectsAndConfigurationsAndConfigurationRequest.AddRecord(instantConfiguration);

            String requestXML = PQZxmlWriter.WriteMessage(objectsAndConfigurationsAndConfigurationRequest, true, null);
            #endregion

            // Both dictionaries start empty. A reply record that is not OK therefore leaves
            // nothing to iterate instead of leaving a null.
            Dictionary<Guid, ConfigurationParameterAndValueContainer> remoteServers = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();
            Dictionary<Guid, ConfigurationParameterAndValueContainer> localComponents = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();
            InstantConfigurationRecord rootServerVirtualName = null;

            try
            {
                // The blocking _xmlRequest call runs on a thread-pool thread through Task.Run.
                // Parsing and everything after the await continue in the caller's synchronization
                // context, or on the pool when there is none.
                FENROBEXResponse objectsAndConfigurationsAndConfigurationResponse = PQZxmlReader.ReadMessage(await Task.Run(() => 
                    {
                        return _xmlRequest(requestXML);
                    }), null) as FENROBEXResponse;

                if (objectsAndConfigurationsAndConfigurationResponse == null)
                {
                    // A null response or exception gives General_Failure with no tree. An
                    // ErrorRecord gives that record's status.
                    return new Tuple<PQZStatus, ServerCUI>(PQZStatus.GENERAL_ERROR, null);
                }
                                   
                // An ErrorRecord in any of the three positions stops the load for this server. The
                // record's status is logged with its description and returned.
                FENROBEXRecordBase fenrobexResponseRecord = objectsAndConfigurationsAndConfigurationResponse.GetRecord(0);
                if (fenrobexResponseRecord is ErrorRecord)
                {
                    ErrorRecord errorRecord = fenrobexResponseRecord as ErrorRecord;

                    WriteToLog(errorRecord.Status.Description(), EventLogEntryType.Error);

                    return new Tuple<PQZStatus, ServerCUI>(errorRecord.Status, rootServer);
                }
                else
                {
                    ObjectsResponseRecord objectsResponse = objectsAndConfigurationsAndConfigurationResponse.GetRecord(0) as ObjectsResponseRecord;

                    if (objectsResponse != null)
                    {
                        if (objectsResponse.Status == PQZStatus.OK)
                        {
                            // A non-OK objects record is only logged, and the sub-dictionary stays
                            // empty, so loading goes on.
                            remoteServers = objectsResponse.ObjectsAndConfigurations;
                        }
                        else
                        {
                            WriteToLog(objectsResponse.Status.Description(), EventLogEntryType.Error);
                        }
                    }
                }

                fenrobexResponseRecord = objectsAndConfigurationsAndConfigurationResponse.GetRecord(1);
                if (fenrobexResponseRecord is ErrorRecord)
                {
                    ErrorRecord errorRecord = fenrobexResponseRecord as ErrorRecord;

                    WriteToLog(errorRecord.Status.Description(), EventLogEntryType.Error);

                    return new Tuple<PQZStatus, ServerCUI>(errorRecord.Status, rootServer);
                }
                else
                {
                    ObjectsResponseRecord objectsResponse = objectsAndConfigurationsAndConfigurationResponse.GetRecord(1) as ObjectsResponseRecord;

                    if (objectsResponse != null)
                    {
                        if (objectsResponse.Status == PQZStatus.OK)
                        {
                            localComponents = objectsResponse.ObjectsAndConfigurations;
                        }
                        else
                        {
                            WriteToLog(objectsResponse.Status.Description(), EventLogEntryType.Error);
                        }
                    }
                }

                fenrobexResponseRecord = objectsAndConfigurationsAndConfigurationResponse.GetRecord(2);
                if (fenrobexResponseRecord is ErrorRecord)
                {
                    ErrorRecord errorRecord = fenrobexResponseRecord as ErrorRecord;

                    WriteToLog(errorRecord.Status.Description(), EventLogEntryType.Error);

                    return new Tuple<PQZStatus, ServerCUI>(errorRecord.Status, rootServer);
                }
                else
                {
                    InstantConfigurationRecord instantRecord = fenrobexResponseRecord as InstantConfigurationRecord;
                    if (instantRecord != null)
                    {
                        String parameterStringValue;
                        if (instantRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_NAME, out parameterStringValue))
                        {
                            // TranslateOrSetDefault uses the server name itself as both the key
                            // and the fallback text.
                            String virtualName = TranslationManager.Instance.TranslateOrSetDefault(parameterStringValue, parameterStringValue);
                            // The server name is replaced with its translation. An untranslated
                            // name stays as it is.
                            instantRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_NAME, virtualName);
                        }

                        // The record is kept even when it has no name value. The server is then
                        // created with the configuration exactly as received.
                        rootServerVirtualName = instantRecord;
                    }
                }

                // If record 2 is not an instant configuration record, rootServerVirtualName is
                // null, this line throws, and the method returns General_Failure.
                rootServer = new ServerCUI(serverID, String.Empty, new Credentials(), parentServer, rootServerVirtualName.Configuration);

                // IsComponentFiltered is asked about each component before a ComponentCUI is
                // created, so a filtered component never enters the tree.
                List<ComponentCUI> componentsList = new List<ComponentCUI>();
                foreach (KeyValuePair<Guid, ConfigurationParameterAndValueContainer> component in localComponents)
                {
                    if (IsComponentFiltered(component) == false)
                    {
                        ComponentCUI component2 = new ComponentCUI(component.Key, rootServer, component.Value);
                        componentsList.Add(component2);
                    }
                }

                // The server's own components are attached in one call, before any of its
                // sub-servers is requested.
                rootServer.AddDirectComponentRange(componentsList);

                foreach (KeyValuePair<Guid, ConfigurationParameterAndValueContainer> remoteServer in remoteServers)
                {
                     // Each remote server is requested separately and recursively, so each level
                     // of servers costs one round trip per server.
                     Tuple<PQZStatus, ServerCUI> serverTreeItemWithStatus = await CreateServerSubTreeRecursiveAsync(remoteServer.Key, rootServer, additionalConfigurations);
                     // A sub-server whose load does not return OK is left out. This server still
                     // returns OK with its other children.
                     if (serverTreeItemWithStatus.Item1 == PQZStatus.OK)
                     {
                         rootServer.AddDirectRemoteServer(serverTreeItemWithStatus.Item2);
                     }
                }
            }
            catch (Exception ex)
            {
                WriteToLog(ex.Message, EventLogEntryType.Error);

                return new Tuple<PQZStatus, ServerCUI>(PQZStatus.GENERAL_ERROR, null);
            }

            return new Tuple<PQZStatus, ServerCUI>(PQZStatus.OK, rootServer);
        }

        /// <summary>
        /// Hook used by both tree builders; the default hides nothing. An override sees each
        /// component's id and its requested configuration values.
        /// </summary>
        protected virtual bool IsComponentFiltered(KeyValuePair<Guid, ConfigurationParameterAndValueContainer> component)
        {
            return false;
        }

        /// <summary>
        /// All components and sub-servers of the server are added to the server tree item.
        /// </summary>
        protected ServerCUI CreateServerSubTreeRecursive(Guid serverID, ServerCUI parentServer)
        {
            #region Configurations request strings

            // Synchronous twin of CreateServerSubTreeRecursiveAsync, without
            // additionalConfigurations. A failing reply record throws a translated message inside
            // the try block, which sets the failed state and message. Each remote server then gets
            // its own recursive call with no status check, and every sub-server returned is added.
            FENROBEXRequest objectsAndConfigurationsAndConfigurationRequest = new FENROBEXRequest();

            List<ConfigurationParameterBase> configurationsForObjects = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase nameConfParam = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            ConfigurationParameterBase mTimeConfParam = new StandardConfiguration(StandardConfigurationEnum.ModificationTime, FENROBEXType.STRING);
            configurationsForObjects.Add(nameConfParam);
            configurationsForObjects.Add(mTimeConfParam);

            List<ConfigurationParameterBase> serverConfParams = new List<ConfigurationParameterBase>();
            serverConfParams.Add(nameConfParam);

            ObjectsRequestRecord serversReqRecord = new ObjectsRequestRecord(serverID, ObjectType.DirectlyConnectedRemoteServers, ObjectFilterType.ObjectAndSubObjects);
            objectsAndConfigurationsAndConfigurationRequest.AddRecord(serversReqRecord);
            ObjectsRequestRecord componentsReqRecord = new ObjectsRequestRecord(serverID, ObjectType.AllComponents, ObjectFilterType.NoFilter, null, configurationsForObjects);
            objectsAndConfigurationsAndConfigurationRequest.AddRecord(componentsReqRecord);
            GetInstantConfigurationRecord instantConfiguration = new GetInstantConfigurationRecord(serverID, serverConfParams);
            objectsAndConfigurationsAndConfigurationRequest.AddRecord(instantConfiguration);

            String requestXML = PQZxmlWriter.WriteMessage(objectsAndConfigurationsAndConfigurationRequest, true, null);
            #endregion

            Dictionary<Guid, ConfigurationParameterAndValueContainer> remoteServers = null;
            Dictionary<Guid, ConfigurationParameterAndValueContainer> localComponents = null;
            InstantConfigurationRecord rootServerVirtualName = null;

            try
            {
                FENROBEXResponse objectsAndConfigurationsAndConfigurationResponse = PQZxmlReader.ReadMessage(_xmlRequest(requestXML), null) as FENROBEXResponse;

                if (objectsAndConfigurationsAndConfigurationResponse == null)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoadTheResponseIsEmpty", "Failed to load: The response is empty"));
                }
                if (objectsAndConfigurationsAndConfigurationResponse.GetRecord(0) is ErrorRecord)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoad", "Failed to load"));
                }

                ObjectsResponseRecord servers = objectsAndConfigurationsAndConfigurationResponse.GetRecord(0) as ObjectsResponseRecord;
                if (servers == null)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load"));
                }
                if (objectsAndConfigurationsAndConfigurationResponse.GetRecord(1) is ErrorRecord)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoad", "Failed to load"));
                }

                ObjectsResponseRecord components = objectsAndConfigurationsAndConfigurationResponse.GetRecord(1) as ObjectsResponseRecord;
                if (components == null)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load"));
                }
                if (objectsAndConfigurationsAndConfigurationResponse.GetRecord(2) is ErrorRecord)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoad", "Failed to load"));
                }

                rootServerVirtualName = objectsAndConfigurationsAndConfigurationResponse.GetRecord(2) as InstantConfigurationRecord;
                if (rootServerVirtualName == null)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Inf_WorkspaceState_FailedToLoad", "Failed to load"));
                }
                String parameterStringValue;
                if (rootServerVirtualName.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_NAME, out parameterStringValue))
                {
                    String virtualName = TranslationManager.Instance.TranslateOrSetDefault(parameterStringValue, parameterStringValue);
                    rootServerVirtualName.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_NAME, virtualName);
                }

                remoteServers = servers.ObjectsAndConfigurations;
                localComponents = components.ObjectsAndConfigurations;
            }
            catch (Exception ex)
            {
                // The backing field is set instead of VisualState, so that property's setter is
                // skipped for this failure. The message is still set through its property.
                _wizardVisualState = WizardVisualState.Fail;
                NotificationMessage = ex.Message;
            }

            // After a failure these become empty, so the loops below add no components and request
            // no sub-servers.
            if (remoteServers == null) { remoteServers = new Dictionary<Guid, ConfigurationParameterAndValueContainer>(); }
            if (localComponents == null) { localComponents = new Dictionary<Guid, ConfigurationParameterAndValueContainer>(); }

            // After any earlier failure, rootServerVirtualName can be null here. A failure on
            // record 2 then throws outside the try block.
            ServerCUI rootComponentsAndServerTreeItem = new ServerCUI(serverID, String.Empty, new Credentials(), parentServer, rootServerVirtualName.Configuration);

            List<ComponentCUI> componentsList = new List<ComponentCUI>();
            foreach (KeyValuePair<Guid, ConfigurationParameterAndValueContainer> component in localComponents)
            {
                if (IsComponentFiltered(component) == false)
                {
                    ComponentCUI component2 = new ComponentCUI(component.Key, rootComponentsAndServerTreeItem, component.Value);
                    componentsList.Add(component2);
                }
            }

            rootComponentsAndServerTreeItem.AddDirectComponentRange(componentsList);

            foreach (KeyValuePair<Guid, ConfigurationParameterAndValueContainer> remoteServer in remoteServers)
            {
                ServerCUI serverTreeItem = CreateServerSubTreeRecursive(remoteServer.Key, rootComponentsAndServerTreeItem);
                rootComponentsAndServerTreeItem.AddDirectRemoteServer(serverTreeItem);
            }

            return rootComponentsAndServerTreeItem;
        }

        protected virtual async Task InitializeComponentsTreeAsync(List<ConfigurationParameterBase> additionalConfigurations = null)
        {
            // A new factory is built on every call but only used when no tree exists yet. An
            // existing ComponentsTree keeps the factory it was created with, and with it the
            // IgnoreFeeders value of that time.
            SelectComponentsTreeItemFactoryCUI treeItemFactory = new SelectComponentsTreeItemFactoryCUI(_binaryRequest, _xmlRequest, _wizardDataSource.SelectComponentsSelectedItemsDataSource, IgnoreFeeders);
            if (_wizardDataSource.ComponentsTree == null)
            {
                _wizardDataSource.ComponentsTree = new TreeViewModelCUI(treeItemFactory, _wizardDataSource.SelectComponentsSelectedItemsDataSource);
            }

            // Visual state is set on the dispatcher thread. This method can continue on a worker
            // thread after Task.Run, so Invoke is used when the current thread has no access.
            if (_dispatcher.CheckAccess())
            {
                VisualState = WizardVisualState.LoadingData;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            }
            else if (VisualState != WizardVisualState.LoadingData)
            {
                _dispatcher.Invoke(new Action(() =>
                {
                    VisualState = WizardVisualState.LoadingData;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                }));
            }

            // Guid.Empty requests the root server. The recursive load then awaits one reply per
            // server in the hierarchy.
            var serverWithStatus = await CreateServerSubTreeRecursiveAsync(Guid.Empty, null, additionalConfigurations);
            if (serverWithStatus.Item1 == PQZStatus.OK)
            {
                // RootServer is replaced only on success. On failure the previous value stays, and
                // the method returns before it loads tags, builds the tree or moves pages.
                _wizardDataSource.RootServer = serverWithStatus.Item2;
            }
            else
            {
                if (_dispatcher.CheckAccess())
                {
                    // The backing field is set instead of VisualState, so no property change is
                    // raised for the failure state. Only the message is updated.
                    _wizardVisualState = WizardVisualState.Fail;
                    NotificationMessage = serverWithStatus.Item1.Description();
                }
                else
                {
                    _dispatcher.Invoke(new Action(() =>
                    {
                        _wizardVisualState = WizardVisualState.Fail;
                        NotificationMessage = serverWithStatus.Item1.Description();
                    }));
                }

                return;
            }

            // The root server's tag map is loaded before InitData, so the tree is built with the
            // server's Tags already set. A failed load gives an empty TagMap, not an error.
            await GetRootServerTagMapAsync(_wizardDataSource.RootServer);

            List<ServerCUI> servers = new List<ServerCUI>();
            servers.Add(_wizardDataSource.RootServer);

            // The stored hierarchy order comes first. If there is none, the order read from the
            // initial configuration is used.
            List<ConfigurationParameterBase> tagsOrder = (_wizardDataSource.RequestedSelectedComponentsAndTags == null || _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy == null) ? null : _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy.SelectedTagsOrder;

            if (tagsOrder == null && _wizardDataSource.SelectedTagsOrder != null)
            {
                tagsOrder = _wizardDataSource.SelectedTagsOrder.GetTags().ToList();
            }

            if (_dispatcher.CheckAccess())
            {
                // InitData runs on the dispatcher thread, directly or through Invoke, with the
                // single root server, the data range, the display-tags flag and the chosen tag
                // order.
                _wizardDataSource.ComponentsTree.InitData(servers, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime, _wizardDataSource.DisplayTags, tagsOrder);

                // ApplyTagSelection uses the first root server. InitData is given exactly one
                // server.
                if (_wizardDataSource.DisplayTags)
                {
                    (_wizardDataSource.ComponentsTree.RootServers.First() as ServerTreeItemViewModelCUI).ApplyTagSelection(_wizardDataSource.SelectedTagsOrder, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime);
                }
            }
            else
            {
                _dispatcher.Invoke(new Action(() =>
                {
                    _wizardDataSource.ComponentsTree.InitData(servers, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime, _wizardDataSource.DisplayTags, tagsOrder);

                    if (_wizardDataSource.DisplayTags)
                    {
                        (_wizardDataSource.ComponentsTree.RootServers.First() as ServerTreeItemViewModelCUI).ApplyTagSelection(_wizardDataSource.SelectedTagsOrder, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime);
                    }
                }));
            }

            // from edit investigation
            if (_wizardDataSource.IsConfFromInvestigation)
            {
                // These calls run on whatever thread this method continues on, right after
                // InitData. The investigation's requested components and tags are therefore
                // selected before the page moves on.
                AddSelectedComponentsFromDataSource();
                AddSelectedTagsFromDataSource();
            }

            // In edit mode, restoring the selection and creating pages happen inside one Invoke.
            // Any exception from them is logged and shown as the failure message, so the wizard
            // does not stay in LoadingData.
            if (_isWizardRunningInEditMode)
            {
                _dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        AddSelectedComponentsFromDataSource();
                        AddSelectedTagsFromDataSource();

                        // Pages are created only after the selection is restored, so they start
                        // with the saved components and tags.
                        CreateTaskInitialPages(_isConfigurationCorrectInEditMode);
                        VisualState = WizardVisualState.NotificationsHidden;
                        NotificationMessage = "";
                    }
                    catch (Exception ex)
                    {
                        WriteToLog(ex.Message, EventLogEntryType.Error);
                        VisualState = WizardVisualState.Fail;
                        NotificationMessage = ex.Message;
                    }
                }));
            }
            else
            {
                // In new-task mode this runs without a dispatcher check and moves from the current
                // page to the components page.
                MoveToNextPageInPagesArray();
                // Initialize runs only when the page reached is the components page. Any other
                // page is left as it is.
                SelectComponentsPageViewModel currentPage = CurrentPage as SelectComponentsPageViewModel;
                if (currentPage != null)
                {
                    currentPage.Initialize(_isWizardRunningInEditMode);
                }
                VisualState = WizardVisualState.NotificationsHidden;
                NotificationMessage = "";
            }
        }

        /// <summary>
        /// Edit-mode tree load through the BackgroundWorker. DoWork builds the tree with the
        /// synchronous builder on a worker thread. The completion handler is raised through the
        /// synchronization context that RunWorkerAsync captured, and it loads tags, restores the
        /// selection and creates pages. Unlike InitializeComponentsTreeAsync, this always replaces
        /// the tree.
        /// </summary>
        protected void InitializeComponentsTreeOnEditMode()
        {
            SelectComponentsTreeItemFactoryCUI treeItemFactory = new SelectComponentsTreeItemFactoryCUI(_binaryRequest, _xmlRequest, _wizardDataSource.SelectComponentsSelectedItemsDataSource, IgnoreFeeders);
            _wizardDataSource.ComponentsTree = new TreeViewModelCUI(treeItemFactory, _wizardDataSource.SelectComponentsSelectedItemsDataSource);
            
            // The handlers are removed in the completed callback. Running this again before
            // completion attaches a second set to the shared worker.
            _worker.DoWork += new DoWorkEventHandler(worker_DoWorkGetRootServerAndSubTreeFromServer);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedGetRootServerAndSubTreeFromServerOnEditMode);
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// The fetch is awaited directly, with this object as sender and no event arguments, not
        /// through _worker. The callee catches its own errors, so the state always returns to
        /// NotificationsHidden with an empty message, even when no custom events were read.
        /// </summary>
        protected async Task InitCustomParametersFromServer()
        {
            VisualState = WizardVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            await worker_DoWorkGetCustomEventsFromServer(this, null);
            VisualState = WizardVisualState.NotificationsHidden;
            NotificationMessage = "";
        }

        /// <summary>
        /// Shows the loading state, then asks the server on the worker thread for the next
        /// execution of the current TaskTrigger. The completion handler decides the final visual
        /// state and message.
        /// </summary>
        protected void FindNextExecutionForDataIntervalPage()
        {
            VisualState = WizardVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            // These handlers must be detached after each run. Otherwise the next start of _worker
            // runs every handler that is still attached.
            _worker.DoWork += new DoWorkEventHandler(worker_DoWorkGetNextExeTimeFromServer);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedGetNextExeTimeFromServer);
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Returns false only when an edit configuration fails its check. A parseable STD_TASK_ID
        /// starts edit mode, and no task id applies the new-task time and localization settings. A
        /// task id that is present but not a Guid takes neither path and returns true with the data
        /// source unchanged.
        /// </summary>
        protected bool InitInitialConfiguration(String initConf)
        {
            ConfigurationParameterAndValueContainer returnedConfAndValues = PQZxmlReader.ReadConfigurationAndValueContainer(initConf, null);
            StandardConfiguration taskId = new StandardConfiguration(StandardConfigurationEnum.STD_TASK_ID, FENROBEXType.STRING);
            String taskIdValue;
            if (returnedConfAndValues.TryGetConfigurationValue(taskId, out taskIdValue))
            {
                Guid taskID;
                // A parseable task id means an existing task is being edited. Any other
                // configuration starts a new task.
                if (Guid.TryParse(taskIdValue, out taskID)) //conf from Edit Praxis task
                {
                    _editedTaskID = taskID;
                    VisualState = WizardVisualState.LoadingData;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Loading_Task_configurations", "Loading Task Configurations...");
                    _isWizardRunningInEditMode = true;

                    FillDataSourceWithConfigurations(returnedConfAndValues);
                    // FillDataSourceWithConfigurations sets _isConfigurationCorrectInEditMode to
                    // false when a required value is missing, and the wizard then stops in the
                    // failed state.
                    if (!_isConfigurationCorrectInEditMode)
                    {
                        VisualState = WizardVisualState.Fail;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed Due Configuration Missing...");
                        return false;
                    }
                    DoCreateFirstPage();
                    // The first page is created before the tree load starts on the worker, so the
                    // wizard has a page while LoadingData is shown.
                    InitializeComponentsTreeOnEditMode();
                }
            }
            else //conf from main new task
            {
                // Only this branch reads localization, tag order and the investigation scope here.
                // The edit branch does not call this method.
                SetNewTimeAndLocalizationSettings(returnedConfAndValues);
            }

            return true;
        }

        /// <summary>
        /// Edit start for a configuration that is already parsed. It sets the same state as the
        /// edit branch of InitInitialConfiguration, but loads the tree with
        /// InitializeComponentsTreeAsync on a thread-pool thread. That method's dispatcher checks
        /// then fail, and its UI updates go through _dispatcher.Invoke.
        /// </summary>
        protected virtual void InitExistingTaskInitialConfigurationAsync(Guid taskID, ConfigurationParameterAndValueContainer confContainer)
        {
            _editedTaskID = taskID;
            VisualState = WizardVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Loading_Task_configurations", "Loading Task Configurations...");
            _isWizardRunningInEditMode = true;

            FillDataSourceWithConfigurations(confContainer);
            if (!_isConfigurationCorrectInEditMode)
            {
                VisualState = WizardVisualState.Fail;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Failed_Due_Configuration_Missing", "Failed Due Configuration Missing...");
                return;
            }
            
            DoCreateFirstPage();

            // The tree load is started but not awaited. The method returns right away, and pages
            // are created later on the dispatcher.
            Task.Run(async () =>
            {
                await InitializeComponentsTreeAsync();
            });
            
            // This refresh runs right after the load is started, while the tree is still loading.
            MoveNextCommand.Refresh();
        }

        /// <summary>
        /// Resets IsConfFromInvestigation before reading, so only a configuration that carries a
        /// full investigation scope sets it again. Localization is applied first, then display-tags
        /// mode, then the stored tag order, then the time scope.
        /// </summary>
        protected void SetNewTimeAndLocalizationSettings(ConfigurationParameterAndValueContainer confContainer)
        {
            StandardConfiguration scopeStartInUTCTimeId = new StandardConfiguration(StandardConfigurationEnum.ScopeStart, FENROBEXType.PQZTIME);
            PQZDateTime dateTime, dateTimeUTC;
            Int64 ticks;
            PQZTimeSpan utcOffset;
            Boolean boolIsWorkingWithTag = false;

            _wizardDataSource.IsConfFromInvestigation = false;

            GetLocalizationSettingsOrSetDefault(confContainer);

            if (confContainer.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.STD_TAGS_DISPLAY_TAGS, out boolIsWorkingWithTag))
            {
                _wizardDataSource.DisplayTags = boolIsWorkingWithTag;
            }

            SortedTagMap sortedList;
            String taskSelectedTagsOrderXml;
            String modelTagsMap;
            if (confContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.TaskSelectedTagsOrder, out taskSelectedTagsOrderXml) &&
                confContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TAGS_MAP, out modelTagsMap))
            {                
                // Both the tag order and the model tag map must be present. The map is parsed, and
                // the order list is applied to it to form the SortedTagMap that replaces
                // SelectedTagsOrder. If either key is missing, the previous order stays.
                TagMap emptyTagMap = new TagMap(modelTagsMap, false);
                IEnumerable<ConfigurationParameterBase> tagsOrder = PQZxmlReader.ReadConfigurationList(taskSelectedTagsOrderXml, false);

                sortedList = new SortedTagMap(emptyTagMap, tagsOrder);

                _wizardDataSource.SelectedTagsOrder = sortedList;
            }

            // A scope start alone sets the initial start time. The range, its UTC copies and the
            // investigation flag are set only when a scope end and an offset are also stored.
            if (confContainer.TryGetConfigurationValue<PQZDateTime>(scopeStartInUTCTimeId, out dateTime))
            {
                _wizardDataSource.SetInitialStartTime(dateTime.TicksTelroLor);
                StandardConfiguration scopeEndId = new StandardConfiguration(StandardConfigurationEnum.ScopeEnd, FENROBEXType.PQZTIME);
                if (confContainer.TryGetConfigurationValue<PQZDateTime>(scopeEndId, out dateTimeUTC) &&
                    confContainer.TryGetConfigurationValue<Int64>(StandardConfigurationEnum.ItemCreationUTCTime, out ticks))
                {
                    // ItemCreationUTCTime is read here as an offset in ticks. The stored scope is
                    // UTC, and adding the offset gives the local times shown in the wizard.
                    // Example: a 08:00 UTC scope with +02:00 is shown as 10:00.
                    utcOffset = new PQZTimeSpan(ticks);
                    _wizardDataSource.DataStartTime = dateTime + utcOffset;
                    _wizardDataSource.DataEndTime = dateTimeUTC + utcOffset;
                    _wizardDataSource.DataStartTimeUTC = dateTime;
                    _wizardDataSource.DataEndTimeUTC = dateTimeUTC;
                    // Only a configuration that has a scope start, a scope end and an offset is
                    // treated as coming from an investigation. That restricts the trigger options
                    // to Single in LoadTaskTriggerTypes.
                    _wizardDataSource.IsConfFromInvestigation = true;
                    _wizardDataSource.IsInitialStartTimeGiven = false;

                    String requestedSelectedCompsAndTagsXml;
                    TaskSelectedComponentsAndTags requestedSelectedCompsAndTags = null;
                    // The requested components and tags are optional. When the key is missing,
                    // null is stored, which replaces any earlier request in the data source.
                    if (confContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, out requestedSelectedCompsAndTagsXml))
                    {
                        requestedSelectedCompsAndTags = TaskXMLUtility.ReadTaskComponentsAndTags(requestedSelectedCompsAndTagsXml);
                    }
                    _wizardDataSource.RequestedSelectedComponentsAndTags = requestedSelectedCompsAndTags;

                    // The scope start is read again and the same initial start time is set again.
                    // IsConfFromInvestigation is always true at this point.
                    if (confContainer.TryGetConfigurationValue<PQZDateTime>(scopeStartInUTCTimeId, out dateTime) && _wizardDataSource.IsConfFromInvestigation)
                    {
                        _wizardDataSource.SetInitialStartTime(dateTime.TicksTelroLor);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the keys shared by every export task and returns false at the first required one
        /// that is missing: task name, trigger type, trigger configurations, components and tags,
        /// then required notifications. Values read before a missing key are already in
        /// _wizardDataSource and stay there.
        /// </summary>
        protected virtual Boolean ReadCommonExportTaskConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            String taskName;
            if (!confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_NAME, out taskName))
            {
                return false;
            }
            _wizardDataSource.TaskName = taskName;

            Byte type;
            TriggerType triggerType = TriggerType.None;
            if (confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out type))
            {
                triggerType = (TriggerType)type;
                _wizardDataSource.TriggerType = triggerType;
            }
            else
            {
                return false;
            }


            String taskTriggerXml;
            IPQSTrigger triggerTime = null;
            if (confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out taskTriggerXml))
            {
                // This inner container carries the keys that WriteCommonConfigurations and
                // AddTaskOutputFolderConfigurations put into the add-on container: the trigger
                // XML, the stored offset and the output target.
                ConfigurationParameterAndValueContainer paramAndValueContainer = PQZxmlReader.ReadConfigurationAndValueContainer(taskTriggerXml);
                // GetConfigurationValue is used rather than TryGet, so a trigger container without
                // TaskTriggerXML makes this call fail instead of returning false.
                String triggerXMLStr = paramAndValueContainer.GetConfigurationValue<String>(StandardConfigurationEnum.TaskTriggerXML);
                long gmtOffset;
                // Older stored triggers may have no offset. A missing offset counts as zero, so
                // their times are used exactly as stored.
                if (!paramAndValueContainer.TryGetConfigurationValue<long>(StandardConfigurationEnum.ItemCreationUTCTime, out gmtOffset))
                {
                    gmtOffset = 0;
                }
                
                triggerTime = FENROBEXTriggerUtility.ParseXMLString(triggerXMLStr);

                // The stored offset is added back here, which turns the saved UTC trigger times
                // into local ones. Example: an immediate trigger saved with a 10:00 start and a
                // +02:00 offset shows a 12:00 start.
                UpdateTriggerTimesWithGMTOffset(triggerTime, new PQZTimeSpan(gmtOffset));
                
                String serverCustomPath;
                // The output target is chosen by which key is present: a server custom path first,
                // then FTP. If neither is present, the task folder is used.
                if (paramAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out serverCustomPath))
                {
                    _wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.CUI;
                    _wizardDataSource.ServerCustomPath = serverCustomPath;
                }
                else if (paramAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_PATH, out serverCustomPath))
                {
                    String FTPUsername;
                    paramAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_USERNAME, out FTPUsername);

                    String FTPPassword;
                    paramAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_PASSWORD, out FTPPassword);

                    Boolean isUsingPassiveFTP;
                    paramAndValueContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE, out isUsingPassiveFTP);

                    // An FTP entry with an empty path is ignored, and the previous output type
                    // stays in place.
                    if (!String.IsNullOrEmpty(serverCustomPath))
                    {
                        _wizardDataSource.IsUsingPassiveFTP = isUsingPassiveFTP;
                        _wizardDataSource.FTPCustomPath = serverCustomPath;
                        _wizardDataSource.FTPUsername = FTPUsername;
                        _wizardDataSource.FTPPassword = FTPPassword;
                        _wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.FTPPath;
                    }
                }
                else
                {
                    _wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.TaskFolder;
                }
            }
            else
            {
                return false;
            }


            // TaskTrigger is set before SetDataSourceAccordingToTriggerConf, which reads it to
            // fill the data range. The trigger's times are already local at this point.
            _wizardDataSource.TaskTrigger = triggerTime;

            SetDataSourceAccordingToTriggerConf(confContainer);

            String taskSelectedComponentsAndTagsXml = null;
            TaskSelectedComponentsAndTags taskSelectedComponentsAndTags = null;
            if (!confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, out taskSelectedComponentsAndTagsXml))
            {
                return false;
            }
            // Parsed and kept for later. The tree loaders reselect these components and tags once
            // the tree exists.
            taskSelectedComponentsAndTags = TaskXMLUtility.ReadTaskComponentsAndTags(taskSelectedComponentsAndTagsXml);
            _wizardDataSource.RequestedSelectedComponentsAndTags = taskSelectedComponentsAndTags;

            TaskRequiredNotifications taskRequiredNotifications = null;
            String taskRequiredNotificationsXml = null;
            if (!confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, out taskRequiredNotificationsXml))
            {
                return false;
            }
            taskRequiredNotifications = TaskXMLUtility.ReadTaskRequiredNotifications(taskRequiredNotificationsXml);
            // The popups flag is taken as stored. The email and SMS options are derived from
            // whether their stored lists are empty.
            _wizardDataSource.IsEnablePopups = taskRequiredNotifications.IsPopupNeeded;
            // A notification list is enabled only when it holds at least one entry. An empty list
            // turns the option off and keeps the previous addresses.
            if (taskRequiredNotifications.Emails.Count > 0)
            {
                _wizardDataSource.IsEnableEmails = true;
                _wizardDataSource.Emails = taskRequiredNotifications.Emails;
            }
            else
            {
                _wizardDataSource.IsEnableEmails = false;
            }
            if (taskRequiredNotifications.Phones.Count > 0)
            {
                _wizardDataSource.IsEnableSMSText = true;
                _wizardDataSource.Phones = taskRequiredNotifications.Phones;
            }
            else
            {
                _wizardDataSource.IsEnableSMSText = false;
            }
            // Optional key. When it is missing, SendMultipleEmails keeps its current value and the
            // method still returns true.
            Boolean sendMultipleEmails;
            if (confContainer.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.STD_TASK_SEND_MULTIPLE_EMAILS, out sendMultipleEmails))
            {
                _wizardDataSource.SendMultipleEmails = sendMultipleEmails;
            }

            return true;
        }

        /// <summary>
        /// Writes the keys shared by every export task into both containers. The new-task container
        /// gets the trigger XML under STD_TASK_TRIGGER_CONFIGURATIONS and the add-on container gets
        /// it under TaskTriggerXML, with further keys only it receives. UpdateTriggerTimesToUTCTime
        /// changes _wizardDataSource.TaskTrigger in place, so afterwards the data source holds UTC
        /// times and another call would subtract the offset again.
        /// </summary>
        protected void WriteCommonConfigurations(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer, ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer, String taskType, String taskVersion, Boolean sendMultipleEmails = false)
        {
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TYPE, taskType);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TYPE, taskType);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.IsFromEdit, false);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SEND_MULTIPLE_EMAILS, sendMultipleEmails);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_VERSION, taskVersion);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_VERSION, taskVersion);
            // Throws NotSupportedException for None or any unknown trigger type. The type, version
            // and edit flag keys above are already in the containers by then.
            Byte type = ConvertTriggerTypeToTaskTriggerType(_wizardDataSource.TriggerType);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, type);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, type);
            // This is stored as a custom key named after the enum member, not as a standard
            // parameter.
            addOnTaskConfigurationContainer.AddParamWithValue(CustomConfigurationEnum.XMLRunOnlyOnTriggeredComponent.ToString(), FENROBEXType.BOOL, _wizardDataSource.RunOnlyOnTriggeredComponent);
            // The selected start event is written as its byte value.
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, (Byte)_wizardDataSource.StartEventSelectedValue);
            // One serialized string is written to both containers, so the two always hold the same
            // selection.
            String taskSelectedComponentsAndTags = TaskXMLUtility.WriteTaskComponentsAndTags(GetTaskSelectedComponentsAndTags(), true);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, taskSelectedComponentsAndTags);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, taskSelectedComponentsAndTags);
            // Convert trigger time from local time to UTC time
            PQZTimeSpan gmtOffset = UpdateTriggerTimesToUTCTime(_wizardDataSource.TaskTrigger);

            // Serialized after the conversion above, so the stored trigger XML holds UTC times.
            String taskTriggerXml = FENROBEXTriggerUtility.GetXMLString(_wizardDataSource.TaskTrigger, true);
            long gmtOffsetTicks = gmtOffset.TicksTelroLor;
            // The offset is saved next to the trigger so ReadCommonExportTaskConfigurations can
            // add it back when the task is edited.
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.ItemCreationUTCTime, gmtOffsetTicks);

            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS, taskTriggerXml);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.TaskTriggerXML, taskTriggerXml);
            // The selected components' electrical mapping is serialized once and written to both
            // containers.
            String taskConfiguration = TaskXMLUtility.WriteComponentsElectricalMap(_wizardDataSource.SelectedComponentsElecricalMapping,false);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.TaskElectricalNetworkParameters, taskConfiguration);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.TaskElectricalNetworkParameters, taskConfiguration);

            // Automatic writes no format mode, so on reload a missing mode is treated as the
            // default. CULTURE stores the culture id, and Manual stores each part separately.
            switch (_wizardDataSource.DateTimeFormatMode)
            {
                case DateTimeFormatMode.CustomCulture:
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_FORMAT_MODE, (byte)DateTimeFormatMode.CustomCulture);
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.WorkstationCultureDateTimeFormat, LocalizationSettings.Instance.TimeFormatProvider.GetCultureID());
                    break;
                case DateTimeFormatMode.Manual:
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER, (byte)LocalizationSettings.Instance.TimeFormatProvider.GetDayMonthYearOrder());
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT, (byte)LocalizationSettings.Instance.TimeFormatProvider.GetTimeFormat());
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR, LocalizationSettings.Instance.TimeFormatProvider.GetDateSeparator());
                    addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR, LocalizationSettings.Instance.TimeFormatProvider.GetTimeSeparator());
                    break;
            }

            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, _currentLanguage);
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, _currentLanguage);

            AddLocalizationSettingsConfigurations(addNewTaskConfigurationContainer);
            AddLocalizationSettingsConfigurations(addOnTaskConfigurationContainer);
        }

        /// <summary>
        /// Copies three schedule settings from the current trigger into a new container: the shift
        /// from the next execution, the data duration value and its type as a byte.
        /// </summary>
        protected ConfigurationParameterAndValueContainer GetScheduleTriggerConfigurationForTaskConfiguration()
        {
            ConfigurationParameterAndValueContainer utcOffsetContainer = new ConfigurationParameterAndValueContainer();

            FENROBEXScheduleTrigger triggerTime = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;

            // TaskTrigger must be a schedule trigger here; any other trigger throws.
            utcOffsetContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SCHEDULE_SHIFT_FROM_EXECUTION, triggerTime.ShiftFromNextExecutionInHours);
            utcOffsetContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SCHEDULE_DATA_DURATION_ACCORDING_TO_TYPE, triggerTime.DataTimeDurationAccordingToType);
            utcOffsetContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_SCHEDULE_DATA_DURATION_TYPE, (Byte)triggerTime.DataDurationType);

            return utcOffsetContainer;
        }

        /// <summary>
        /// Serializes TaskTrigger as it is, without the UTC conversion done in
        /// WriteCommonConfigurations. The next-execution request sends this container.
        /// </summary>
        protected ConfigurationParameterAndValueContainer GetScheduleTriggerConfiguration()
        {
            ConfigurationParameterAndValueContainer containter = new ConfigurationParameterAndValueContainer();

            String taskTriggerXml = FENROBEXTriggerUtility.GetXMLString(_wizardDataSource.TaskTrigger, true);
            containter.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS, taskTriggerXml);

            return containter;
        }

        /// <summary>
        /// Writes name, code, version, wait-for-data hours and notifications into the new-task
        /// container only. Nothing here goes to the add-on container.
        /// </summary>
        protected virtual void WriteTaskConfigurations(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer, String taskAddOnCode, String taskAddOnVersion)
        {
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, _wizardDataSource.TaskName);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CODE, taskAddOnCode);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_VERSION, taskAddOnVersion);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, _wizardDataSource.WaitForDataInHours);
            WriteTaskOntofications(addNewTaskConfigurationContainer);
        }

        /// <summary>
        /// The popups flag always goes into the notification object. Emails and phones are added
        /// only when enabled and non-empty, so an enabled but empty list writes nothing. The result
        /// is stored under STD_TASK_RQUIRED_NOTIFICATIONS, the key
        /// ReadCommonExportTaskConfigurations reads back.
        /// </summary>
        protected void WriteTaskOntofications(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer)
        {
            TaskRequiredNotifications taskNotifications = new TaskRequiredNotifications(_wizardDataSource.IsEnablePopups);

            // Emails and Phones are cast to List<String>. Any other collection type becomes null
            // before it is passed on.
            if ((_wizardDataSource.IsEnableEmails) && (_wizardDataSource.Emails.Count() > 0))
            {
                taskNotifications.AddEmails(_wizardDataSource.Emails as List<String>);
            }

            if ((_wizardDataSource.IsEnableSMSText) && (_wizardDataSource.Phones.Count() > 0))
            {
                taskNotifications.AddPhosne(_wizardDataSource.Phones as List<String>);
            }

            String taskNotificationsXml = TaskXMLUtility.WriteTaskRequiredNotifications(taskNotifications, true);

            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, taskNotificationsXml);
        }

        /// <summary>
        /// Replaces the global TranslationManager provider, so every later TranslateOrSetDefault in
        /// the process uses the new language. If loading throws, the old provider stays and the
        /// failure is logged. A null currentLanguage is passed to the provider unchanged.
        /// </summary>
        protected void InitializeLanguageManager(String currentLanguage = null)
        {
            try
            {
                // Common messages are loaded from the task UI folder, and the task's own defaults
                // take precedence.
                String commonMessagesResourcePath = Path.Combine(TaskUIPath, COMMON_ASSEMBLY_NAME);

                XMLTranslationProvider translationProvider = new XMLTranslationProvider(
                TranslateUtils.LoadDefaultLanguage(LocalDefaultLanguageAssemblyPath, LocalDefaultLanguageResourcePath, commonMessagesResourcePath, COMMON_DEFAULT_LANGUAGE_RESOURCE_PATH),
                currentLanguage, TaskMessagesDirectoryPath);
                TranslationManager.Instance.TranslationProvider = translationProvider;
            }
            catch (Exception ex)
            {
                WriteToLog("Failed to load languages " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Returns null when the configuration cannot be read or has no STD_TASK_LANGUAGE;
        /// otherwise it returns the stored language. For "Auto", the culture name is taken when
        /// this method runs, not from the configuration.
        /// </summary>
        protected String GetLanguageSTRFromConf(String initialConf)
        {
            String lang = null; ;
            ConfigurationParameterAndValueContainer confContainer = PQZxmlReader.ReadConfigurationAndValueContainer(initialConf);
            if (confContainer != null)
            {
                if (confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, out lang))
                {
                    // "Auto" is replaced by the current thread culture name, for example "de-DE".
                    if (lang == AUTO_LANGUAGE)
                    {
                        lang = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                    }

                    return lang;
                }
            }
            return lang;
        }

        /// <summary>
        /// Applies the stored localization to both _wizardDataSource and the global
        /// LocalizationSettings: offset type, local-server flag, week start, UTC offset, date-time
        /// format, then power-factor mode. A missing or unknown offset or format falls back through
        /// SetDefault instead of stopping the method.
        /// </summary>
        protected void GetLocalizationSettingsOrSetDefault(ConfigurationParameterAndValueContainer confContainer)
        {
            // After the defaults are applied, execution still goes on with a null container, so
            // the TryGet calls below need a container.
            if (confContainer == null)
            {
                SetDefault(true, true);
            }

            //UTC time
            Byte utcOffsetTypeByte;
            // If no offset type is stored, the local time zone is set as the default. Processing
            // then continues, and utcOffsetTypeByte reads as 0 in the switch below.
            if (!confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_UTC_OFFSET_TYPE, out utcOffsetTypeByte))
            {
                SetDefault(true, false);
            }

            Boolean boolIsLocalServer = false;
            // CreateNotificationsPage reads this flag later to hide every notification option for
            // a local server.
            if (confContainer.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.STD_IS_LOCAL_SERVER, out boolIsLocalServer))
            {
                _wizardDataSource.IsLocalServer = boolIsLocalServer;
            }

            // Week start is always assigned to the global settings: the stored value when present,
            // otherwise Sunday. A previous process-wide value never survives this call.
            Byte weekStarts;
            WeekStartsAtEnum weekStartConfig = WeekStartsAtEnum.Sunday;
            if (confContainer.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_WEEK_STARTS_AT, out weekStarts))
            {
                weekStartConfig = (WeekStartsAtEnum)weekStarts;
            }
            LocalizationSettings.Instance.WeekStartsAt = weekStartConfig;

            // Week month
            UTCOffsetType utcOffsetType = (UTCOffsetType)utcOffsetTypeByte;
            switch (utcOffsetType)
            {
                case UTCOffsetType.CustomTimeZone:
                    String timeZoneId;
                    // If the time-zone id is missing, the local zone is set first and then
                    // replaced below with a null id. The settings that take effect are the ones
                    // made after this check.
                    if (!confContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_SELECTED_TIME_ZONE_ID, out timeZoneId))
                    {
                        SetDefault(true, false);
                    }
                    _wizardDataSource.UTCOffsetTypeTask = utcOffsetType;
                    _wizardDataSource.TimeZoneID = timeZoneId;
                    // The zone id goes to the global offset settings, which
                    // UpdateTriggerTimesToUTCTime and the next-execution result use for their
                    // conversions.
                    LocalizationSettings.Instance.UtcOffset = new TimeZoneUtcOffsetSettings(timeZoneId);
                    break;
                case UTCOffsetType.Specific:
                    float specificOffsetHours;
                    // If the specific offset is missing, specificOffsetHours is 0 here, so the
                    // task ends up with a UTC+0 manual offset.
                    if (!confContainer.TryGetConfigurationValue<float>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_MANUAL_UTC_OFFSET_VALUE, out specificOffsetHours))
                    {
                        SetDefault(true, false);
                    }
                    _wizardDataSource.UTCOffsetTypeTask = utcOffsetType;
                    _wizardDataSource.ManualUTCOffset = specificOffsetHours;
                    // Fractional hours are kept. Example: 5.5 becomes an offset of 5 hours 30
                    // minutes in ticks.
                    LocalizationSettings.Instance.UtcOffset = new ManualUtcOffsetSettings(PQZTimeSpan.FromHours((double)specificOffsetHours).TicksTelroLor);
                    break;
                default:
                    SetDefault(true, false);
                    break;
            }

            // date time format            
            Byte dateTimeModeIndex;
            if (!confContainer.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_FORMAT_MODE, out dateTimeModeIndex))
            {
                SetDefault(false, true);

                // In edit mode, a missing format mode is set to Automatic with
                // AutoCultureDateTimeFormat. This replaces the current-culture format set by
                // SetDefault.
                if (_isWizardRunningInEditMode)
                {
                    _wizardDataSource.DateTimeFormatMode = DateTimeFormatMode.AutoCulture;
                    LocalizationSettings.Instance.TimeFormatProvider = new AutoCultureDateTimeFormat();
                }
            }
            else
            {
                DateTimeFormatMode dateTimeModeEnum = (DateTimeFormatMode)dateTimeModeIndex;
                
                // The stored mode is written before the switch. A fallback inside the switch calls
                // SetDefault(false, true), which sets the mode to AutoCulture. Example: Manual
                // with a missing time separator ends with mode AutoCulture and the current
                // culture's format.
                _wizardDataSource.DateTimeFormatMode = dateTimeModeEnum;

                switch (dateTimeModeEnum)
                {
                    case DateTimeFormatMode.AutoCulture:
                        _wizardDataSource.DateTimeFormatMode = DateTimeFormatMode.AutoCulture;
                        LocalizationSettings.Instance.TimeFormatProvider = new AutoCultureDateTimeFormat();
                        break;
                    case DateTimeFormatMode.CustomCulture:
                        String cultureID;
                        if (!confContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.WorkstationCultureDateTimeFormat, out cultureID))
                        {
                            SetDefault(false, true);
                        }
                        else
                        {
                            // A stored culture id builds the provider directly, and the mode stays
                            // CustomCulture.
                            LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(cultureID);
                        }
                        break;
                    // The Manual format needs all four stored parts. The checks are nested, so the
                    // provider is built only when day-month order, time format and both separators
                    // are all present.
                    case DateTimeFormatMode.Manual:
                        Byte dayMonthOrder;
                        if (!confContainer.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER, out dayMonthOrder))
                        {
                            SetDefault(false, true);
                        }
                        else
                        {
                            Byte timeFormat;
                            if (!confContainer.TryGetConfigurationValue<Byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT, out timeFormat))
                            {
                                SetDefault(false, true);
                            }
                            else
                            {
                                String dateSeparator;
                                if (!confContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR, out dateSeparator))
                                {
                                    SetDefault(false, true);
                                }
                                else
                                {
                                    String timeSeparator;
                                    if (!confContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR, out timeSeparator))
                                    {
                                        SetDefault(false, true);
                                    }
                                    else
                                    {
                                        // The stored bytes are cast directly to the date-order and
                                        // time-format enums.
                                        LocalizationSettings.Instance.TimeFormatProvider = new ManualDateTimeFormat((DateOrderEnum)dayMonthOrder, (TimeFormatEnum)timeFormat, dateSeparator, timeSeparator);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        SetDefault(false, true);
                        break;
                }
            }

            // Runs last, on every path through this method.
            SetPowerFactorModeOrSetDefault(confContainer);
        }

        /// <summary>
        /// The stored integer is cast straight to the enum, so whatever value the configuration
        /// holds is kept as the display mode.
        /// </summary>
        protected void SetPowerFactorModeOrSetDefault(ConfigurationParameterAndValueContainer confContainer)
        {
            Int32 powerFactorMode;
            if (!confContainer.TryGetConfigurationValue<Int32>(StandardConfigurationEnum.STD_POWER_FACTOR_DISPLAY_MODE, out powerFactorMode))
            {
                // A missing power-factor mode defaults to 0, which is cast to the enum as-is.
                powerFactorMode = 0;
            }
            _wizardDataSource.PowerFactorDisplayMode = (PowerFactorDisplayModeEnum)powerFactorMode;
        }

        #endregion Protected Methods

        #region Private Methods
        /// <summary>
        /// setTimeZone applies the machine's local zone. setCulture applies the current culture's
        /// format but labels the mode Automatic.
        /// </summary>
        private void SetDefault(Boolean setTimeZone, Boolean setCulture)
        {
            // Uses the machine's local zone id for both the data source and the global offset
            // settings. The type is set to CustomTimeZone, so that zone id is what
            // AddLocalizationSettingsConfigurations saves later.
            if (setTimeZone)
            {
                _wizardDataSource.UTCOffsetTypeTask = UTCOffsetType.CustomTimeZone;
                _wizardDataSource.TimeZoneID = TimeZoneInfo.Local.Id;
                LocalizationSettings.Instance.UtcOffset = new TimeZoneUtcOffsetSettings(TimeZoneInfo.Local.Id);
            }

            if (setCulture)
            {
                LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(System.Globalization.CultureInfo.CurrentCulture.Name);
                _wizardDataSource.DateTimeFormatMode = DateTimeFormatMode.AutoCulture;
            }
        }

        /// <summary>
        /// Only Specific and TimeZone write an offset. Any other type writes only the date and time
        /// format fields. The format fields are always written from the current provider, even when
        /// DateTimeFormatMode.Manual has already added them.
        /// </summary>
        protected void AddLocalizationSettingsConfigurations(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            //utc time
            if (_wizardDataSource.UTCOffsetTypeTask == UTCOffsetType.Specific)
            {
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_UTC_OFFSET_TYPE, (Byte)UTCOffsetType.Specific);
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_MANUAL_UTC_OFFSET_VALUE, (Single)_wizardDataSource.ManualUTCOffset);
            }
            else if (_wizardDataSource.UTCOffsetTypeTask == UTCOffsetType.CustomTimeZone)
            {
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_UTC_OFFSET_TYPE, (Byte)UTCOffsetType.CustomTimeZone);
                addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_SELECTED_TIME_ZONE_ID, _wizardDataSource.TimeZoneID);
            }

            //date time
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER, (Byte)LocalizationSettings.Instance.TimeFormatProvider.GetDayMonthYearOrder());
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT, (Byte)LocalizationSettings.Instance.TimeFormatProvider.GetTimeFormat());
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR, LocalizationSettings.Instance.TimeFormatProvider.GetDateSeparator());
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR, LocalizationSettings.Instance.TimeFormatProvider.GetTimeSeparator());
        }

        /// <summary>
        /// Moves the current page forward by one in Pages, marking the old page as before and the
        /// new page as current.
        /// </summary>
        protected void MoveToNextPageInPagesArray()
        {
            try
            {
                CurrentPage.PageLocation = WizardPageLocation.BeforeCurrent;
                // At the last page the index is past the end. The exception is logged and the
                // current page does not change.
                CurrentPage = this.Pages[CurrentPageIndex + 1];
                CurrentPage.PageLocation = WizardPageLocation.Current;
            }
            catch (Exception)
            {
                WriteToLog("Fail to load task pages", EventLogEntryType.Error);
            }
        }


        /// <summary>
        /// Rebuilds the selected tags from stored paths by matching each path, position by
        /// position, against the sorted order. Example: with the order A, B, C, a path A, B, C
        /// gives tag C with parents A and B. A path A, C fails at position 1, where C is compared
        /// with B, and is dropped. Only the first stored value of each level is used.
        /// </summary>
        protected void SetSelectedTags(TaskSelectedComponentsAndTags tags, SortedTagMap sortedMap)
        {
            List<SelectedTag> selectedTags = new List<SelectedTag>();

            IEnumerable<ConfigurationParameterBase> key = sortedMap.GetTags();

            // Only a List result can be indexed. Another IEnumerable gives null here.
            var customOrder = key as List<ConfigurationParameterBase>;

            foreach (ConfigurationParametersAndValuesContainer tagAndCo in tags.Tags)
            {
                Boolean foundPath = true;

                IEnumerable<ConfigurationParameterBase> confParams = tagAndCo.GetConfigurationParameters();

                var pathEnum = confParams as List<ConfigurationParameterBase>;

                List<ConfigurationParameterAndValue> all = new List<ConfigurationParameterAndValue>();

                // Every element except the last is a parent level. The last element is the tag
                // itself and is checked after the loop.
                for (int i = 0; i < pathEnum.Count - 1 && foundPath; i++)
                {
                    // A tag is selected only if each level of its path matches customOrder at the
                    // same position. On the first mismatch the rest of the path is skipped and the
                    // tag is dropped. A path longer than customOrder causes an index error.
                    if (pathEnum[i].Equals(customOrder[i]))
                    {
                        ConfigurationParameterBase confParamkey1 = pathEnum[i];
                        BaseValue baseVal1 = tagAndCo.GetConfigurationParameterValues(pathEnum[i]).First();

                        ConfigurationParameterAndValue configParameterAndValue1 = new ConfigurationParameterAndValue(confParamkey1, baseVal1, PQZStatus.OK);

                        all.Add(configParameterAndValue1);
                    }
                    else
                    {
                        foundPath = false;
                    }
                }

                // An empty path gives -1 here, and the indexer below then throws.
                int last = pathEnum.Count - 1;

                ConfigurationParameterBase confParamkey = pathEnum[last];

                if (foundPath && confParamkey.Equals(customOrder[last]))
                {
                    BaseValue baseVal = tagAndCo.GetConfigurationParameterValues(confParamkey).First();

                    SelectedTag selectedTag = new SelectedTag(new ConfigurationParameterAndValue(confParamkey, baseVal, PQZStatus.OK), all);

                    selectedTags.Add(selectedTag);
                }
            }

            // The same list marks the tags on the selected server's tree item and fills the
            // selected-items data source.
            _wizardDataSource.ComponentsTree.SelectedServer.MarkTagsAsSelected(selectedTags);

            _wizardDataSource.SelectComponentsSelectedItemsDataSource.SetTagsData(selectedTags);
        }

        /// <summary>
        /// Fills the data range from the trigger just read. Event-based and single triggers are
        /// handled, and a schedule trigger leaves the range as it is.
        /// </summary>
        private void SetDataSourceAccordingToTriggerConf(ConfigurationParameterAndValueContainer confContainer)
        {
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.EventBase:
                {
                    // A trigger of another type leaves the event selection unchanged, while the
                    // one-minute range is still set.
                    FENROBEXEventTrigger triggerTime = _wizardDataSource.TaskTrigger as FENROBEXEventTrigger;
                    // Event triggers have no fixed range, so a placeholder range of one minute
                    // from now is used.
                    _wizardDataSource.DataStartTime = new PQZDateTime(DateTime.Now);
                    _wizardDataSource.DataStartTimeUTC = new PQZDateTime(DateTime.UtcNow);
                    _wizardDataSource.DataEndTime = new PQZDateTime(DateTime.Now.AddMinutes(1.0));
                    _wizardDataSource.DataEndTimeUTC = new PQZDateTime(DateTime.UtcNow.AddMinutes(1.0));

                    if (triggerTime != null)
                    {
                        // Margins are rebuilt from stored tick counts, and the selected standard
                        // and custom events are copied as they are.
                        _wizardDataSource.EventBaseSelectedEvents.PreEventMargin = new PQZTimeSpan(triggerTime.PreMarginPQZTimeSpanTicks);
                        _wizardDataSource.EventBaseSelectedEvents.PostEventMargin = new PQZTimeSpan(triggerTime.PostMarginPQZTimeSpanTicks);
                        _wizardDataSource.EventBaseSelectedEvents.SelectedEvents = triggerTime.SelectedEvents;
                        _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents = triggerTime.SelectedCustomEvents;
                    }
                    break;
                }
                case TriggerType.Single:
                {
                    // Example: a single trigger saved with a 10:00 start and a +02:00 offset was
                    // shifted to 12:00 when read. Here DataStartTime becomes 12:00 and
                    // DataStartTimeUTC goes back to 10:00. The offset is read again from the raw
                    // configuration because it is not kept anywhere else.
                    FENROBEXImmediateTrigger triggerTime = _wizardDataSource.TaskTrigger as FENROBEXImmediateTrigger;
                    // RunNow means no specific time is set. The UTC times take away the stored
                    // offset that was added when the trigger was read.
                    long gmtOffset = 0;
                    String taskTriggerXml;
                    if (confContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out taskTriggerXml))
                    {
                        PQZxmlReader.ReadConfigurationAndValueContainer(taskTriggerXml).TryGetConfigurationValue<long>(StandardConfigurationEnum.ItemCreationUTCTime, out gmtOffset);
                    }
                    // IsSpecificRunningTime is the reverse of the trigger's RunNow flag.
                    _wizardDataSource.IsSpecificRunningTime = !triggerTime.RunNow;
                    _wizardDataSource.RunningTime = new PQZDateTime(triggerTime.RunningTime);
                    _wizardDataSource.DataStartTime = new PQZDateTime(triggerTime.DataStartTime);
                    _wizardDataSource.DataEndTime = new PQZDateTime(triggerTime.DataEndTime);
                    _wizardDataSource.DataStartTimeUTC = new PQZDateTime(triggerTime.DataStartTime - gmtOffset);
                    _wizardDataSource.DataEndTimeUTC = new PQZDateTime(triggerTime.DataEndTime - gmtOffset);
                    break;
                }
            }
        }

        protected Byte ConvertTriggerTypeToTaskTriggerType(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.EventBase:
                {
                    return (Byte)TaskTriggerType.EventBase;
                }
                case TriggerType.Schedule:
                {
                    return (Byte)TaskTriggerType.Schedule;
                }
                case TriggerType.Single:
                {
                    return (Byte)TaskTriggerType.Immediate;
                }
                // None and unknown trigger types cannot be saved, and writing the configurations
                // throws.
                case TriggerType.None:
                default:
                {
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_TriggerTypeNotSupported", "TriggerType not supported"));
                }
            }
        }

        /// <summary>
        /// Sends the edited configuration as an UpdateReport operation and returns true on success.
        /// Any other reply throws with the translated edit failure, so the method never returns
        /// false.
        /// </summary>
        protected Boolean UpdateExistingTask(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer)
        {
            //update existing task
            FENROBEXRequest requestFENROBEXRecordsContainer = new FENROBEXRequest();

            // The edited task is identified by its id inside the configuration and not by the
            // record's object id.
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_ID, _editedTaskID.ToString());

            OperationRequestRecord modifyObjectRequest = new OperationRequestRecord(null, OperationType.UpdateReport, addNewTaskConfigurationContainer);

            requestFENROBEXRecordsContainer.AddRecord(modifyObjectRequest);

            String requestXML = PQZxmlWriter.WriteMessage(requestFENROBEXRecordsContainer, true, null);

            FENROBEXResponse modifyResponseRecordContainer = PQZxmlReader.ReadMessage(_xmlRequest(requestXML), null) as FENROBEXResponse;

            // A null response throws a NullReferenceException here instead of the translated edit
            // failure.
            if (modifyResponseRecordContainer.GetRecord(0) is ErrorRecord)
            {
                throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailToEditTask", "Fail to edit task"));
            }
            else
            {
                OperationResponseRecord operationResponseRecord = modifyResponseRecordContainer.GetRecord(0) as OperationResponseRecord;
                if (operationResponseRecord == null || operationResponseRecord.Status != PQZStatus.OK)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailToEditTask", "Fail to edit task"));
                }
            }
            return true;
        }
        protected void WriteToLog(String msg, EventLogEntryType logType)
        {
            // Entries go to the Application log with event id 555.
            EventLog.WriteEntry(TASKS_EVENT_SOURCE, msg, logType, 555, (short)0);
        }

        /// <summary>
        /// Synchronous twin of worker_DoWorkGetCustomEventsFromServer. It requests the custom event
        /// list with one blocking call and replaces CustomEventConfigIdNameAndClass only when the
        /// reply carries that key. Example: the entry "5&amp;MyEvent&amp;None&amp;x&amp;True"
        /// becomes (5, "MyEvent", EventClass.None, true). An entry with three fields, or with a
        /// non-numeric id, is skipped.
        /// </summary>
        protected void GetCustomeEventsFromServer()
        {
            try
            {
                // Get Custome Events
                FENROBEXRequest addRemoteServerRequest = new FENROBEXRequest();
                List<ConfigurationParameterBase> confArray = new List<ConfigurationParameterBase>();

                confArray.Add(new StandardConfiguration(StandardConfigurationEnum.ConfigCustomVavent, FENROBEXType.VSTRING));

                GetInstantConfigurationRecord customRecord = new GetInstantConfigurationRecord(null, confArray);

                addRemoteServerRequest.AddRecord(customRecord);

                String addRemoteServerRequestXML = PQZxmlWriter.WriteMessage(addRemoteServerRequest, true);

                // A null response throws inside the try block, and the catch turns that into no
                // change to the custom events.
                InstantConfigurationRecord customResponseRecord = (PQZxmlReader.ReadMessage(_xmlRequest(addRemoteServerRequestXML), null) as FENROBEXResponse).GetRecord(0) as InstantConfigurationRecord;

                if (customResponseRecord != null)
                {
                    ListValuesContainer<String> value;
                    if (customResponseRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.ConfigCustomVavent, out value))
                    {
                        // Put config values in a list of tuples
                        List<Tuple<UInt32, String, EventClass, Boolean>> configIdNameAndClass = new List<Tuple<UInt32, String, EventClass, Boolean>>();
                        foreach (String parstr in value)
                        {
                            try
                            {
                                String[] valuesArr = parstr.Split('&');

                                // Custom events are stored as five fields separated by '&'. The
                                // fourth field is not used, and the fifth is read as true or
                                // false. Bad entries are skipped one at a time.
                                if (valuesArr.Length == 5)
                                {
                                    UInt32 configId = UInt32.Parse(valuesArr[0]);
                                    String name = valuesArr[1];
                                    EventClass eventClass = EventClass.None;
                                    // An event class that cannot be parsed becomes the type's
                                    // default value; TryParse overwrites the None that was set
                                    // before.
                                    Enum.TryParse<EventClass>(valuesArr[2], out eventClass);

                                    Boolean isWavform;

                                    if (!Boolean.TryParse(valuesArr[4].ToLower(), out isWavform))
                                    {
                                        isWavform = false;
                                    }

                                    configIdNameAndClass.Add(new Tuple<UInt32, String, EventClass, Boolean>(configId, name, eventClass, isWavform));
                                }
                            }
                            catch { }
                        }

                        // The list is replaced, not merged, so entries from an earlier read are
                        // gone.
                        _wizardDataSource.CustomEventConfigIdNameAndClass = configIdNameAndClass;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Parses the same way as GetCustomeEventsFromServer, but the request runs through Task.Run
        /// and the rest resumes after the await. Both arguments are unused, and
        /// InitCustomParametersFromServer calls it directly.
        /// </summary>
        protected virtual async Task worker_DoWorkGetCustomEventsFromServer(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Get Custome Events
                FENROBEXRequest addRemoteServerRequest = new FENROBEXRequest();
                List<ConfigurationParameterBase> confArray = new List<ConfigurationParameterBase>();

                confArray.Add(new StandardConfiguration(StandardConfigurationEnum.ConfigCustomVavent, FENROBEXType.VSTRING)); 

                GetInstantConfigurationRecord customRecord = new GetInstantConfigurationRecord(null, confArray);

                addRemoteServerRequest.AddRecord(customRecord);

                String addRemoteServerRequestXML = PQZxmlWriter.WriteMessage(addRemoteServerRequest, true);

                InstantConfigurationRecord customResponseRecord = (PQZxmlReader.ReadMessage(await Task.Run(() => 
                {
                    return _xmlRequest(addRemoteServerRequestXML);
                }), null) as FENROBEXResponse).GetRecord(0) as InstantConfigurationRecord;

                if (customResponseRecord != null)
                {
                    ListValuesContainer<String> value;
                    if (customResponseRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.ConfigCustomVavent, out value))
                    {
                        // Put config values in a list of tuples
                        List<Tuple<UInt32, String, EventClass, Boolean>> configIdNameAndClass = new List<Tuple<UInt32, String, EventClass, Boolean>>();
                        foreach (String parstr in value)
                        {
                            try
                            {
                                String[] valuesArr = parstr.Split('&');

                                if (valuesArr.Length == 5)
                                {
                                    UInt32 configId = UInt32.Parse(valuesArr[0]);
                                    String name = valuesArr[1];
                                    EventClass eventClass = EventClass.None;
                                    Enum.TryParse<EventClass>(valuesArr[2], out eventClass);

                                    Boolean isWavform;

                                    if (!Boolean.TryParse(valuesArr[4].ToLower(), out isWavform))
                                    {
                                        isWavform = false;
                                    }

                                    configIdNameAndClass.Add(new Tuple<UInt32, String, EventClass, Boolean>(configId, name, eventClass, isWavform));
                                }
                            }
                            catch { }
                        }

                        _wizardDataSource.CustomEventConfigIdNameAndClass = configIdNameAndClass;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs on the worker thread. RootServer is written from there and read by the completion
        /// handler, which runs after DoWork has finished.
        /// </summary>
        private void worker_DoWorkGetRootServerAndSubTreeFromServer(object sender, DoWorkEventArgs e)
        {
            // Guid.Empty requests the root server and its whole subtree.
            _wizardDataSource.RootServer = CreateServerSubTreeRecursive(Guid.Empty, null);  // get all the root(0x0 - empty guid) server sub tree
        }

        private void worker_RunWorkerCompletedGetRootServerAndSubTreeFromServer(object sender, RunWorkerCompletedEventArgs e)
        {
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWorkGetRootServerAndSubTreeFromServer);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedGetRootServerAndSubTreeFromServer);

            GetRootServerTagMap(_wizardDataSource.RootServer);

            List<ServerCUI> servers = new List<ServerCUI>();
            servers.Add(_wizardDataSource.RootServer);

            // Unlike the edit-mode handler, this one has no null check on TagsTreeHierarchy.
            List<ConfigurationParameterBase> tagsOrder = (_wizardDataSource.RequestedSelectedComponentsAndTags == null) ? null : _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy.SelectedTagsOrder;
            
            _wizardDataSource.ComponentsTree.InitData(servers, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime, _wizardDataSource.DisplayTags, tagsOrder);
            
            AddSelectedComponentsFromDataSource();
            MoveToNextPageInPagesArray();
            SelectComponentsPageViewModel currentPage = CurrentPage as SelectComponentsPageViewModel;
            if (currentPage != null)
            {
                currentPage.Initialize(_isWizardRunningInEditMode);
            }
            VisualState = WizardVisualState.NotificationsHidden;
            NotificationMessage = "";
        }

        /// <summary>
        /// Detaches its own handlers first, so the next job on _worker does not run them. A DoWork
        /// exception or a missing root server ends in the failed state without changing the
        /// message. Otherwise the tag map is loaded with a blocking call, the tree is filled,
        /// stored selections are restored and the initial pages are created through the dispatcher.
        /// </summary>
        private void worker_RunWorkerCompletedGetRootServerAndSubTreeFromServerOnEditMode(object sender, RunWorkerCompletedEventArgs e)
        {
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWorkGetRootServerAndSubTreeFromServer);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedGetRootServerAndSubTreeFromServerOnEditMode);

            if (e.Error != null || _wizardDataSource.RootServer == null)
            {
                VisualState = WizardVisualState.Fail;
                return;
            }

            GetRootServerTagMap(_wizardDataSource.RootServer);

            List<ServerCUI> servers = new List<ServerCUI>();
            servers.Add(_wizardDataSource.RootServer);

            List<ConfigurationParameterBase> tagsOrder = (_wizardDataSource.RequestedSelectedComponentsAndTags == null || _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy == null) ? null : _wizardDataSource.RequestedSelectedComponentsAndTags.TagsTreeHierarchy.SelectedTagsOrder;
            if (tagsOrder == null && _wizardDataSource.SelectedTagsOrder != null)
            {
                tagsOrder = _wizardDataSource.SelectedTagsOrder.GetTags().ToList();
            }

            _wizardDataSource.ComponentsTree.InitData(servers, _wizardDataSource.DataStartTime, _wizardDataSource.DataEndTime, _wizardDataSource.DisplayTags, tagsOrder);

            AddSelectedComponentsFromDataSource();
            AddSelectedTagsFromDataSource();

            _dispatcher.Invoke(new Action(() =>
                {
                    CreateTaskInitialPages(_isConfigurationCorrectInEditMode);
                }));
        }

        /// <summary>
        /// Both flags are cleared first, so a previous request's result does not carry over. For
        /// each reply record, an ErrorRecord sets the general error, and a missing or failed
        /// operation sets the conflict flag. An OK record sets the next execution time and its
        /// validity. Any exception, including a missing result value, counts as a general error.
        /// </summary>
        private void worker_DoWorkGetNextExeTimeFromServer(object sender, DoWorkEventArgs e)
        {
            try
            {
                _wizardDataSource.IsGeneralErrorOccured = false;
                _wizardDataSource.IsExeTimeAndEndTimeError = false;

                FENROBEXRequest getSchedueNextExeTimeRequest = new FENROBEXRequest();
                ConfigurationParameterAndValueContainer taskTriggerConfiguration = GetScheduleTriggerConfiguration();

                // The trigger XML is sent under a GetReportNextExecuteTime operation, with no
                // object id.
                OperationRequestRecord calcNextExeRecord = new OperationRequestRecord(null, OperationType.GetReportNextExecuteTime, taskTriggerConfiguration);

                getSchedueNextExeTimeRequest.AddRecord(calcNextExeRecord);

                String getSchedueNextExeTimeRequestXML = PQZxmlWriter.WriteMessage(getSchedueNextExeTimeRequest, true);

                FENROBEXResponse getSchedueNextExeTimeResponse = PQZxmlReader.ReadMessage(_xmlRequest(getSchedueNextExeTimeRequestXML), null) as FENROBEXResponse;

                if (getSchedueNextExeTimeResponse == null)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoadTheResponseIsEmpty", "Failed to load: The response is empty"));
                }

                foreach (FENROBEXRecordBase fenrobexResponseRecord in getSchedueNextExeTimeResponse.GetRecords())
                {
                    if (fenrobexResponseRecord is ErrorRecord)
                    {
                        // An ErrorRecord marks a general error. A non-OK operation result marks a
                        // time conflict, which is handled separately on completion.
                        _wizardDataSource.IsGeneralErrorOccured = true;
                    }
                    else
                    {
                        OperationResponseRecord getSchedueNextExeTimeResponseRecord = fenrobexResponseRecord as OperationResponseRecord;

                        if (getSchedueNextExeTimeResponseRecord == null || getSchedueNextExeTimeResponseRecord.Status != PQZStatus.OK)
                        {
                            _wizardDataSource.IsExeTimeAndEndTimeError = true;
                        }
                        else
                        {
                            PQZDateTime resDateTime = getSchedueNextExeTimeResponseRecord.OperationConfigurationResult.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.TASK_NEXT_EXECUTIION_TIME);
                            Boolean validTime = getSchedueNextExeTimeResponseRecord.OperationConfigurationResult.GetConfigurationValue<Boolean>(StandardConfigurationEnum.TASK_IS_CONTINUOUS);
                            
                            // The server returns the next execution as UTC; the task's
                            // offset at that instant is added so the page shows local time.
                            // Example: a 10:00 UTC result with a +02:00 offset becomes 12:00.
                            resDateTime = resDateTime.AddDateTimeTicks(TimeSpan.FromMilliseconds(LocalizationSettings.Instance.UtcOffset.GetUtcOffset(resDateTime.DateTime).TotalMilliseconds).Ticks);
                            // NextExecutionTime is built from the shifted value's DateTime ticks.
                            // With several OK records, the last one's value is kept.
                            _wizardDataSource.NextExecutionTime = new DateTime(resDateTime.TicksDateTimeFormat);

                            _wizardDataSource.IsSelectedTimeValid = validTime;

                            // Only an invalid time reads TASK_TIME_TO_CANCEL. A valid one leaves
                            // TimeToChangeToGetValid as it was before.
                            if (!validTime)
                            {
                                PQZDateTime timeAndDirection = getSchedueNextExeTimeResponseRecord.OperationConfigurationResult.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.TASK_TIME_TO_CANCEL);

                                TimeSpan timeToChange = new TimeSpan(timeAndDirection.TicksTelroLor);
                                _wizardDataSource.TimeToChangeToGetValid = timeToChange;
                            }
                        }
                    }
                }
            }
            catch
            {
                _wizardDataSource.IsGeneralErrorOccured = true;
            }
        }

        /// <summary>
        /// Runs after DoWork on the captured context. Each data-interval page first gets the new
        /// time with its problem flag cleared. Then one outcome is chosen in this order: general
        /// error, conflict, invalid time, success.
        /// </summary>
        private void worker_RunWorkerCompletedGetNextExeTimeFromServer(object sender, RunWorkerCompletedEventArgs e)
        {
            VisualState = WizardVisualState.NotificationsHidden;
            NotificationMessage = "";

            foreach (IWizardPage page in this.Pages)
            {
                DataIntervalConfigurationViewModel dataPage = page as DataIntervalConfigurationViewModel;
                if (dataPage != null)
                {
                    dataPage.NextExeTime = _wizardDataSource.NextExecutionTime;
                    dataPage.IsThereProblemWithEndTimeAndNextExeTime = false;
                    dataPage.RaiseTimeChanged();
                }
            }

            // The handlers are detached so the next request through the shared worker does not
            // compute the next execution again.
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWorkGetNextExeTimeFromServer);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompletedGetNextExeTimeFromServer);

            if (_wizardDataSource.IsGeneralErrorOccured) // local error
            {
                foreach (IWizardPage page in this.Pages)
                {
                    DataIntervalConfigurationViewModel dataPage = page as DataIntervalConfigurationViewModel;
                    if (dataPage != null)
                    {
                        dataPage.IsThereProblemWithEndTimeAndNextExeTime = true;
                    }
                }
                // Every data-interval page is flagged, and the wizard stays on its current page
                // with the server error message.
                VisualState = WizardVisualState.Fail;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ServerErrorPleaseTryAgain", "Server error, please try again") + ".";
            }
            else if (_wizardDataSource.IsExeTimeAndEndTimeError)
            {
                foreach (IWizardPage page in this.Pages)
                {
                    DataIntervalConfigurationViewModel dataPage = page as DataIntervalConfigurationViewModel;
                    if (dataPage != null)
                    {
                        dataPage.IsThereProblemWithEndTimeAndNextExeTime = true;
                    }
                }
                // A conflict between the end time and the next execution sends the user back to
                // the previous page to fix it.
                MoveToPrevoiusPage();
                VisualState = WizardVisualState.Fail;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_BeforeContinuePleaseResolveConflict", "Before continue please resolve conflict between next execution time and task end time") + ".";
            }
            else if (!_wizardDataSource.IsSelectedTimeValid)
            {
                VisualState = WizardVisualState.Fail;
                // Positive means the time should be moved forward, zero or negative means
                // backward. Example: −1:30 gives "subtract 1 hours and 30 minutes". Days and
                // seconds are not shown.
                Boolean addTimeAction =( this._wizardDataSource.TimeToChangeToGetValid.Ticks > 0);
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_TheRequestedExecutionTimeMayCauseRunningNotOnTime", "The requested execution time may cause running not on time. To fix this, please") + " ";
                NotificationMessage += (addTimeAction) ? (TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_add","add") + " ") : (TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_subtract", "subtract")+" ");
                UInt32 hoursToChange = (UInt32)Math.Abs(_wizardDataSource.TimeToChangeToGetValid.Hours);
                UInt32 minutesToChange = (UInt32)Math.Abs(_wizardDataSource.TimeToChangeToGetValid.Minutes);

                if (hoursToChange > 0)
                {
                    NotificationMessage += hoursToChange.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Hours", "hours");
                }

                // "and" is added only when both parts are non-zero. Example: 2 hours 15 minutes
                // gives "add 2 hours and 15 minutes", and a change under one minute adds nothing
                // after the verb.
                if (minutesToChange > 0)
                {
                    if (hoursToChange > 0)
                    {
                        NotificationMessage += (" " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_and", "and ") );
                    }
                    NotificationMessage += minutesToChange.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_minutes", "minutes");
                }
            }
            else
            {
                VisualState = WizardVisualState.NotificationsHidden;
                NotificationMessage = "";
            }
        }


        /// <summary>
        /// Converts the trigger to UTC in place and returns the offset it used. Immediate triggers
        /// take the offset from GetUtcOffsetFromLocalTime on the data start, and schedule triggers
        /// take it from GetUtcOffset on the start time.
        /// </summary>
        private PQZTimeSpan UpdateTriggerTimesToUTCTime(IPQSTrigger FENROBEXTrigger)
        {
            PQZTimeSpan gmtOffset = PQZTimeSpan.Zero;

            FENROBEXImmediateTrigger immediateTrigger = FENROBEXTrigger as FENROBEXImmediateTrigger;
            if (immediateTrigger != null)
            {
                PQZDateTime timeTemp = new PQZDateTime(immediateTrigger.DataStartTime);
                // The offset comes from the data start time read as local time, and the same
                // offset is also applied to the end time. If the range crosses a daylight-saving
                // change, the end is shifted by the start's offset.
                gmtOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffsetFromLocalTime(new DateTime(timeTemp.TicksDateTimeFormat));
                PQZTimeSpan gmtOffsetTimeSpan = PQZTimeSpan.FromMilliseconds(gmtOffset.TotalMilliseconds);
                // Both ends are moved back by the offset to get UTC. Example: a local range of
                // 12:00–13:00 at +02:00 is sent as 10:00–11:00.
                immediateTrigger.DataStartTime -= gmtOffsetTimeSpan.TicksTelroLor;
                immediateTrigger.DataEndTime -= gmtOffsetTimeSpan.TicksTelroLor;
                
                // The offset is returned so the caller can store it as ItemCreationUTCTime. On
                // reload, UpdateTriggerTimesWithGMTOffset adds it back to restore the local times.
                return gmtOffset;
            }

            FENROBEXScheduleTrigger scheduleTrigger = FENROBEXTrigger as FENROBEXScheduleTrigger;
            if (scheduleTrigger != null)
            {
                gmtOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(scheduleTrigger.StartTime.TicksDateTimeFormat));
                PQZTimeSpan gmtOffsetTimeSpan = PQZTimeSpan.FromMilliseconds(gmtOffset.TotalMilliseconds);
                // The start time is moved back by the offset to get UTC. Example: a 09:00 local
                // start with a +03:00 offset is stored as 06:00.
                scheduleTrigger.StartTime = new PQZDateTime(scheduleTrigger.StartTime.TicksTelroLor - gmtOffsetTimeSpan.TicksTelroLor);

                return gmtOffset;
            }

            // A trigger that is neither immediate nor schedule, such as an event trigger, is left
            // unchanged, and a zero offset is stored for it.
            return gmtOffset;
        }

        /// <summary>
        /// This is the reverse of UpdateTriggerTimesToUTCTime. It adds the offset that was saved
        /// with the task so the stored UTC times show as local times in the wizard.
        /// </summary>
        public void UpdateTriggerTimesWithGMTOffset(IPQSTrigger FENROBEXTrigger, PQZTimeSpan GMTOffset)
        {
            // The immediate and schedule checks are independent, and a trigger of neither type is
            // left unchanged.
            FENROBEXImmediateTrigger immediateTrigger = FENROBEXTrigger as FENROBEXImmediateTrigger;
            if (immediateTrigger != null)
            {
                immediateTrigger.DataStartTime += GMTOffset.TicksTelroLor;
                immediateTrigger.DataEndTime += GMTOffset.TicksTelroLor;
            }

            FENROBEXScheduleTrigger scheduleTrigger = FENROBEXTrigger as FENROBEXScheduleTrigger;
            if (scheduleTrigger != null)
            {
                // A schedule start is shifted by whole seconds here, but immediate ranges are
                // shifted by ticks. Sub-second parts of the offset only affect immediate triggers.
                scheduleTrigger.StartTime = scheduleTrigger.StartTime.AddSeconds(GMTOffset.TotalSeconds);
            }
        }

        /// <summary>
        /// Returns an empty list when no selection was requested; otherwise it returns the stored
        /// components list itself.
        /// </summary>
        private List<ComponentMeasurementPoint> GetEditSelectedComponentsAndTagsFromDataSource(TaskSelectedComponentsAndTags taskComponentsAndTags)
        {
            List<ComponentMeasurementPoint> ret = new List<ComponentMeasurementPoint>();

            TaskSelectedComponentsAndTags temp = taskComponentsAndTags;

            if (temp != null)
            {
                // A non-List SelectedComponents gives null, and the caller's Count() then throws.
                ret = temp.SelectedComponents as List<ComponentMeasurementPoint>;
            }

            return ret;
        }

        /// <summary>
        /// Requests the STD_TAGS_MAP value with a null object id and sets it as the server's Tags.
        /// The blocking call runs through Task.Run, and everything after the await resumes in the
        /// caller's context.
        /// </summary>
        protected async Task GetRootServerTagMapAsync(ServerCUI server)
        {
            FENROBEXRequest requestFENROBEXRecordsContainer = new FENROBEXRequest();

            List<ConfigurationParameterBase> gettingTagMapConfigurations = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase tagMapConfig = new StandardConfiguration(StandardConfigurationEnum.STD_TAGS_MAP, FENROBEXType.STRING);
            gettingTagMapConfigurations.Add(tagMapConfig);

            GetInstantConfigurationRecord getTheParametersTagMap = new GetInstantConfigurationRecord(null, gettingTagMapConfigurations);

            requestFENROBEXRecordsContainer.AddRecord(getTheParametersTagMap);

            String requestXML = PQZxmlWriter.WriteMessage(requestFENROBEXRecordsContainer, true, null);

            TagMap rootServerTagMap = null;

            try
            {
                FENROBEXResponse getTagMapResponseContainer = PQZxmlReader.ReadMessage(await Task.Run(()=> 
                            {
                                return _xmlRequest(requestXML);
                            }), null) as FENROBEXResponse;

                // Any failure, including an error record, leaves the server with an empty tag map
                // instead of none.
                if (getTagMapResponseContainer.GetRecord(0) is ErrorRecord)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoadTagMap", "Failed to load tag map"));
                }

                InstantConfigurationRecord tagMapConfigurationResponse = getTagMapResponseContainer.GetRecord(0) as InstantConfigurationRecord;

                if (tagMapConfigurationResponse != null && tagMapConfigurationResponse.Configuration != null)
                {

                    ConfigurationParameterAndValue parameterAndValue;
                    if (tagMapConfigurationResponse.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TAGS_MAP), out parameterAndValue))
                    {
                        FENROBEXValue<String> tags = parameterAndValue.ConfigurationValue as FENROBEXValue<String>;

                        if (tags != null)
                        {
                            rootServerTagMap = new TagMap(tags.Value, false);
                        }
                    }
                }
            }
            catch 
            {
            }

            if (rootServerTagMap == null)
            {
                rootServerTagMap = new TagMap();
            }

            // A null server still gets the request sent, and the map is then discarded.
            if (server != null)
            {
                server.Tags = rootServerTagMap;
            }
        }

        /// <summary>
        /// Blocking twin of GetRootServerTagMapAsync, used by the BackgroundWorker completion
        /// handler. It sends the same request and sets an empty TagMap when the request or reply
        /// handling fails.
        /// </summary>
        private void GetRootServerTagMap(ServerCUI server)
        {
            FENROBEXRequest requestFENROBEXRecordsContainer = new FENROBEXRequest();

            List<ConfigurationParameterBase> gettingTagMapConfigurations = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase tagMapConfig = new StandardConfiguration(StandardConfigurationEnum.STD_TAGS_MAP, FENROBEXType.STRING);
            gettingTagMapConfigurations.Add(tagMapConfig);

            GetInstantConfigurationRecord getTheParametersTagMap = new GetInstantConfigurationRecord(null, gettingTagMapConfigurations);

            requestFENROBEXRecordsContainer.AddRecord(getTheParametersTagMap);

            String requestXML = PQZxmlWriter.WriteMessage(requestFENROBEXRecordsContainer, true, null);

            TagMap rootServerTagMap = null;

            try
            {
                FENROBEXResponse getTagMapResponseContainer = PQZxmlReader.ReadMessage(_xmlRequest(requestXML), null) as FENROBEXResponse;

                if (getTagMapResponseContainer.GetRecord(0) is ErrorRecord)
                {
                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_FailedToLoadTagMap", "Failed to load tag map"));
                }

                InstantConfigurationRecord tagMapConfigurationResponse = getTagMapResponseContainer.GetRecord(0) as InstantConfigurationRecord;

                if (tagMapConfigurationResponse != null && tagMapConfigurationResponse.Configuration != null)
                {

                    ConfigurationParameterAndValue parameterAndValue;
                    if (tagMapConfigurationResponse.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TAGS_MAP), out parameterAndValue))
                    {
                        FENROBEXValue<String> tags = parameterAndValue.ConfigurationValue as FENROBEXValue<String>;

                        if (tags != null)
                        {
                            rootServerTagMap = new TagMap(tags.Value, false);
                        }
                    }
                }
            }
            catch
            {
            }

            if (rootServerTagMap == null)
            {
                rootServerTagMap = new TagMap();
            }

            if (server != null)
            {
                server.Tags = rootServerTagMap;
            }
        }

        #region SetSelections
        /// <summary>
        /// Reselects stored tags only if every tag in the stored hierarchy exists on the selected
        /// server. The check runs through the whole order even after a miss, setting the same
        /// message and turning tag-selection mode off each time. With all tags present, the
        /// hierarchy is rebuilt and the tags are then selected. Exceptions are logged and leave any
        /// selection already made.
        /// </summary>
        protected void AddSelectedTagsFromDataSource()
        {
            try
            {
                TaskSelectedComponentsAndTags taskSelectedCompsAndTags = _wizardDataSource.RequestedSelectedComponentsAndTags;

                // A stored hierarchy with no selected tags does nothing here.
                if (taskSelectedCompsAndTags != null && taskSelectedCompsAndTags.Tags.Count > 0)
                {
                    // Only the tree's selected server is checked and used, not every root server.
                    TagMap tagMapForSelectedServer = _wizardDataSource.ComponentsTree.SelectedServer.GetServerAvailableTags();
                    Boolean isAllTagsExist = true;

                    // Check if all of the tags are existing
                    foreach (ConfigurationParameterBase tagCPB in taskSelectedCompsAndTags.TagsTreeHierarchy.SelectedTagsOrder)
                    {
                        if (tagMapForSelectedServer.IsTagExist(tagCPB) == false)
                        {
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_TagsSelectionCanceledDueOneOrMoreTagsMissing", "Tags selection canceled due to: one or more tags missing") + ".";
                            isAllTagsExist = false;
                            _wizardDataSource.DoWorkingInTagsSelectionMode = false;
                        }
                    }

                    if (isAllTagsExist)
                    {
                        // Generate a tag map according to the selected tags structure(Must be in same order!)
                        SortedTagMap selectedTagsHierarchyTagMap = SetTagsHierarchy(taskSelectedCompsAndTags, tagMapForSelectedServer);

                        // Set the selected tags according to the tag map
                        SetSelectedTags(taskSelectedCompsAndTags, selectedTagsHierarchyTagMap);
                    }
                }
            }
            catch(Exception ex)
            {
                WriteToLog(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Builds a SortedTagMap in the stored order, taking each tag's values and components from
        /// the server's tag map. It applies the map as the selected server's selection and makes it
        /// the data source's tag order.
        /// </summary>
        protected SortedTagMap SetTagsHierarchy(TaskSelectedComponentsAndTags tags, TagMap tagMap)
        {
            SortedTagMap newTree = new SortedTagMap();
            foreach (ConfigurationParameterBase tagCPB in tags.TagsTreeHierarchy.SelectedTagsOrder)
            {
                ConfigurationValuesAndComponents otherSelectedTagValues = tagMap.GetValuesAndComponents(tagCPB);

                newTree.AddTagConfiguration(tagCPB, otherSelectedTagValues);
            }

            // The server's selection and SelectedTagsOrder must follow the stored hierarchy in the
            // same order, because SetSelectedTags matches paths by position.
            _wizardDataSource.ComponentsTree.SelectedServer.SetSelection(newTree, true);

            _wizardDataSource.SelectedTagsOrder = newTree;

            _wizardDataSource.DoWorkingInTagsSelectionMode = true;

            return newTree;
        }

        /// <summary>
        /// Maps stored component keys back to tree items under every root server. A single-feeder
        /// component gives one entry, and a multi-feeder component gives one entry for its child
        /// with the stored FeederID. Stored components not found in the tree, or found as another
        /// item type, are dropped without notice. SetData runs whenever some components were
        /// stored, even if none were found.
        /// </summary>
        protected void AddSelectedComponentsFromDataSource()
        {
            List<ComponentMeasurementPoint> addedComponents = GetEditSelectedComponentsAndTagsFromDataSource(_wizardDataSource.RequestedSelectedComponentsAndTags);

            if (addedComponents.Count() > 0)
            {
                List<SelectedComponent> selectedComponents = new List<SelectedComponent>();
                foreach (TreeItemViewModelCUI server in _wizardDataSource.ComponentsTree.RootServers)
                {
                    ServerTreeItemViewModelCUI serverTreeItem = server as ServerTreeItemViewModelCUI;
                    if (serverTreeItem != null)
                    {
                        foreach (ComponentMeasurementPoint task in addedComponents)
                        {
                            ComponentTreeItemViewModelCUI foundComponent = serverTreeItem.FindComponent(serverTreeItem.ServerKey, task.SelectedCompID);

                            if (foundComponent != null)
                            {
                                SelectComponentsSingleFeederComponentTreeItemViewModelCUI foundComponentSingleFeeder = foundComponent as SelectComponentsSingleFeederComponentTreeItemViewModelCUI;

                                if (foundComponentSingleFeeder != null)
                                {
                                    // The display name, feeder id and unit type come from the
                                    // current tree item, not from the stored key.
                                    SelectedComponent newComponent = new SelectedComponent(foundComponentSingleFeeder.ParentServerKey, foundComponentSingleFeeder.RootServerKey, foundComponentSingleFeeder.ComponentKey, foundComponentSingleFeeder.DisplayName, foundComponentSingleFeeder.FeederID, foundComponentSingleFeeder.UnitType);
                                    selectedComponents.Add(newComponent);
                                }

                                SelectComponentsMultiFeedersComponentTreeItemViewModelCUI foundMultiFeederComponent = foundComponent as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;

                                if (foundMultiFeederComponent != null)
                                {
                                    foreach (TreeItemViewModelCUI feederItem in foundMultiFeederComponent.Children)
                                    {
                                        SelectComponentsComponentFeederTreeItemViewModelCUI singleFeeder = feederItem as SelectComponentsComponentFeederTreeItemViewModelCUI;
                                        // For a multi-feeder component, only the child feeder
                                        // whose id matches the stored one is selected. Its name is
                                        // the component name plus the feeder name.
                                        if (singleFeeder != null && singleFeeder.FeederID == task.FeederID)
                                        {
                                            SelectedComponent newMultiFeederComponent = new SelectedComponent(foundMultiFeederComponent.ParentServerKey, foundMultiFeederComponent.RootServerKey, foundMultiFeederComponent.ComponentKey,
                                                foundMultiFeederComponent.DisplayName + " " + singleFeeder.DisplayName, singleFeeder.FeederID, singleFeeder.UnitType);
                                            selectedComponents.Add(newMultiFeederComponent);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                _wizardDataSource.SelectComponentsSelectedItemsDataSource.SetData(selectedComponents);
            }
        }

        /// <summary>
        /// Converts the current selection into its stored form. Each selected tag becomes its own
        /// container holding only that tag's parameter and value, components become their composite
        /// keys, and the tag order is passed in as it is.
        /// </summary>
        protected TaskSelectedComponentsAndTags GetTaskSelectedComponentsAndTags()
        {
            // tags
            List<ConfigurationParametersAndValuesContainer> tagsParamAndValueContainers = new List<ConfigurationParametersAndValuesContainer>();
            foreach (SelectedTag tag in _wizardDataSource.SelectedTags)
            {
                ConfigurationParametersAndValuesContainer container = new ConfigurationParametersAndValuesContainer();
                List<BaseValue> valueArr = new List<BaseValue>();
                valueArr.Add(tag.TagParameterAndValue.ConfigurationValue);
                container.AddConfigurationParametersAndValues(tag.TagParameterAndValue.ConfigurationParameter, valueArr);

                tagsParamAndValueContainers.Add(container);
            }

            // components
            List<ComponentMeasurementPoint> selectedComponents = new List<ComponentMeasurementPoint>();
            foreach (SelectedComponent selectedComponent in _wizardDataSource.SelectedComponents)
            {
                // Only composite keys are saved. Names and unit types are rebuilt from the tree
                // when the task is loaded again.
                selectedComponents.Add(selectedComponent.ComponentCompositeKey);
            }

            // tagmap
            SortedTagMap selectedTagsOrder = _wizardDataSource.SelectedTagsOrder;

            return new TaskSelectedComponentsAndTags(tagsParamAndValueContainers, selectedComponents, selectedTagsOrder);
        }

        #endregion

        #endregion Private Methods
    }
}
