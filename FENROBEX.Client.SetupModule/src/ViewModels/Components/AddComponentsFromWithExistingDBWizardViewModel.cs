/*
 * Runs a wizard that adds components backed by databases that already exist. The first page
 * collects database settings into a data source whose change events drive the page list. From
 * there, Next either creates one component from a chosen file or loads the server's detached
 * databases into a selection page and adds the selected ones. The _state field records the
 * wizard's step; IsOnLastPage, MoveToNextPage, Cancel and the progress callback all branch on it.
 * Server calls report progress through a shared callback, and can be cancelled through a token
 * source that each operation replaces.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Enums;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;


namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    /// <summary>
    /// Wizard view model whose step is tracked in _state (ChooseDBType, then
    /// SelectDBFromExistingComponents or straight to ComponentAdded), separately from the page
    /// index held by the base wizard.
    /// </summary>
    public class AddComponentsFromWithExistingDBWizardViewModel : WizardViewModel
    {
        #region Members
        /// <summary>
        /// Current wizard step; MoveToNextPage, IsOnLastPage, OnConfigurationChanged, CanCancel and
        /// Cancel all branch on it.
        /// </summary>
        AddComponentWithExistingDBState _state;
        /// <summary>
        /// Dispatcher of the thread that constructed the view model, used by
        /// AddComponentBasedOnFileCallback to run list-page updates on that thread.
        /// </summary>
        readonly System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// Holds the "DataBase" settings group built in LoadFirstPage; it is shared with both pages
        /// and raises ConfigurationChanged when the user edits settings.
        /// </summary>
        AddComponentDataSource _source;
        IConfigurationService _configurationService;      
        ServerCompositeKey _serverKey;   
        ISetupDialogController _setupDialogController;
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Created on the first successful detached-database load and reused afterwards, so going
        /// Back and Next again only reloads its list.
        /// </summary>
        ListOfDetachedComponentsPage _listOfAttachedDB;
        ISecurityService _securityServer;
        /// <summary>
        /// Replaced at the start of each server operation and set to null by Cancel once it has
        /// been cancelled.
        /// </summary>
        CancellationTokenSource _cancelationTokenSource;

        ChooseDBTypePage _firstPage;
        #endregion

        public AddComponentsFromWithExistingDBWizardViewModel(ServerCompositeKey serverKey, ISetupDialogController setupDialogController, IConfigurationService configurationService)
        {
            // The second argument is the fallback caption used when the translation key yields
            // nothing.
            WizardName = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddCompopnentWithExistingDBWizardCaption", "Add component");
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _securityServer = ServiceLocator.Current.GetInstance<ISecurityService>();
            // The services and server key are stored before Init because LoadFirstPage reads
            // _securityServer and _serverKey.
            _state = AddComponentWithExistingDBState.ChooseDBType;
            _serverKey = serverKey;
            _configurationService = configurationService;
            _setupDialogController = setupDialogController;
            // Captures the dispatcher of the constructing thread; callbacks later marshal list
            // updates back onto it.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            Init();
        }
         

        #region Overrides
        /// <summary>
        /// Decides whether Next finishes the wizard rather than moving to another page; the base
        /// class and the Next caption depend on it.
        /// </summary>
        public override bool IsOnLastPage
        {
            get
            {
                // Stays false until LoadFirstPage has created the data source.
                if (_source == null)
                    return false;

                switch (_state)
                {
                    case AddComponentWithExistingDBState.ChooseDBType:
                        // On the first step, the wizard finishes here only for a file-based type
                        // in custom-directory mode with a non-empty file path, because Next then
                        // creates the component directly from that file.
                        return _source.IsFileBasedDBTypeChoosen && _source.FileBasedSelectMode == FileBasedState.CustomDirectory &&
                            !string.IsNullOrEmpty(_source.FilePath);
                    case AddComponentWithExistingDBState.SelectDBFromExistingComponents:
                        // The detached-database list is the final page; Next there adds the
                        // selected components.
                        return true;
                    case AddComponentWithExistingDBState.ComponentAdded:
                    default:
                        // After a component has been added, this falls back to whether the current
                        // page is the last one in Pages.
                        return CurrentPageIndex == Pages.Count - 1;
                }
            }
        }
        #endregion

        #region Private Method

        void Init()
        {
            LoadFirstPage();
        }

        /// <summary>
        /// Builds the database settings container, wraps it in a data source and installs the
        /// type-selection page as the first and current page.
        /// </summary>
        void LoadFirstPage()
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterBase dbTypeParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseType);
            // When only SQLite is allowed for this server, the type parameter's allowed values are
            // cut down to SQLite and SQLite is preselected, so no server, port or name fields are
            // added.
            if (_securityServer.OnlySQLLITEAllowed(_serverKey))
            {
                FENROBEXValue<string> sqliteValue = new FENROBEXValue<string>(DataBaseType.SQLite.ToString(), FENROBEXType.STRING);
                dbTypeParameter.Details.Values = new List<BaseValue>() { sqliteValue };
                container.AddParamWithValue(dbTypeParameter, sqliteValue);
            }
            else
            {
                // Otherwise the type starts unset, and the server, port and name parameters follow
                // with no value. The Windows-authentication, SSL and save-as-default flags all
                // start at false.
                container.AddParamWithValue<string>(dbTypeParameter, null);
                container.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseServer)));
                container.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBasePort)));
                container.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseName)));
                container.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseUseWindowsAuthentication), new FENROBEXValue<bool>(false, FENROBEXType.BOOL)));
                container.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseUseSSL), new FENROBEXValue<bool>(false, FENROBEXType.BOOL)));
                container.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseSaveAsDefault), new FENROBEXValue<bool>(false, FENROBEXType.BOOL)));
            }

            Dictionary<string, ConfigurationParameterAndValueContainer> configurations = new Dictionary<string, ConfigurationParameterAndValueContainer>();
            // The "DataBase" key is the group name that ChooseDBTypePage is given and that
            // GetDBSettings reads back.
            configurations["DataBase"] = container;
            _source = new AddComponentDataSource(configurations);
            // Subscribing here lets each settings edit reshape the page list through
            // OnConfigurationChanged.
            _source.ConfigurationChanged += OnConfigurationChanged;
      
            ChooseDBTypePage page = new ChooseDBTypePage("DataBase", _serverKey, _source, _setupDialogController);
            // The page calls back into this view model to test the entered connection settings.
            page.TestDBSettings = TestDBSettings;
            this.Pages.Add(page);
            this.CurrentPage = page;
            // Page 0 is always the type-selection page; later pages are added after it by
            // LoadDetachedDB.
            this.Pages[0].PageLocation = WizardPageLocation.First;
            page.PageType = PageStepType.First;
            _state = AddComponentWithExistingDBState.ChooseDBType;
        }
     

        /// <summary>
        /// Reacts to settings edits only on the first step, clearing any earlier error or success
        /// message. It always raises property changes, so the view rereads the current page and the
        /// Next caption, whose text depends on IsOnLastPage.
        /// </summary>
        void OnConfigurationChanged(object sender, EventArgs e)
        {
            switch (_state)
            {
                case AddComponentWithExistingDBState.ChooseDBType:
                    {
                        NotificationMessage = string.Empty;
                        VisualState = WizardVisualState.Normal;
                        if (_source.IsFileBasedDBTypeChoosen == true)
                        {
                            // Custom-directory mode finishes on the first page, so any list page
                            // added before is dropped and the current page is marked as the first
                            // step again.
                            if (_source.FileBasedSelectMode == FileBasedState.CustomDirectory)
                            {
                                CleanPagesIfNeeded();
                                CurrentPage.PageType = PageStepType.First;
                            }
                            else
                            {
                                AddSelectDBFromListPageIfNeeded();
                            }
                        }                        
                      
                       
                    }
                    break;
                case AddComponentWithExistingDBState.SelectDBFromExistingComponents:
                    break;
                case AddComponentWithExistingDBState.ComponentAdded:
                    break;
                default:
                    break;
            }
            this.RaisePropertyChanged("CurrentPage");
            this.RaisePropertyChanged("NextButtonCaption");
        }


        #region Manage Pages
        void AddSelectDBFromListPageIfNeeded()
        {
            int pos = Pages.Count;
        }

        /// <summary>
        /// Removes every page after the first.
        /// </summary>
        void CleanPagesIfNeeded()
        {
            if (Pages.Count > 1)
            {
                // The increment step runs i-- then i++, so i stays at 1 and each pass removes the
                // page at index 1. For example, with 3 pages the pages at index 1 are removed
                // twice, leaving Count at 1, and the loop condition 1 < 1 ends it.
                for (int i = 1; i < Pages.Count; i --, i++)
                {
                    Pages.RemoveAt(i);
                }
            }
        }
        #endregion

        protected override void MoveToPrevoiusPage()
        {            
            if (CanMoveToPrevoiusPage == true)
            {
                // Leaving a later page drops the wizard back to the first step. The page being
                // left is marked Removed and the previous page becomes current.
                if (CurrentPageIndex > 0)
                {
                    CurrentPage.PageLocation = WizardPageLocation.Removed;
                    _state = AddComponentWithExistingDBState.ChooseDBType;
                    CurrentPage = Pages[CurrentPageIndex - 1];
                    CurrentPage.PageLocation = WizardPageLocation.First;
                }
                else if (CurrentPageIndex == 0)
                {
                    // On the first page, Back only re-marks that same page as First.
                    CurrentPage.PageLocation = WizardPageLocation.Removed;
                    CurrentPage = Pages[0];
                    CurrentPage.PageLocation = WizardPageLocation.First;
                }
            }
        }

        /// <summary>
        /// Runs the action for the current step: create from a file, load the detached list, add
        /// the selected components, or close. The method is async void, so the catch block is where
        /// failures from the awaited file creation are reported. TryToAddComponents and
        /// LoadDetachedDB are not awaited and report their own errors.
        /// </summary>
        protected override async void MoveToNextPage()
        {
            try
            {
                switch (_state)
                {
                    case AddComponentWithExistingDBState.ChooseDBType:
                        // IsOnLastPage being true on this step means file-based, custom-directory
                        // mode with a file path chosen.
                        if (IsOnLastPage == true)
                        {
                            string customDirectory = null;
                            {
                                BaseValue value;
                                // The target directory is passed on only when the settings hold a
                                // non-empty DyIpTARGETDBDATA string; otherwise null is passed.
                                if (_source.GetUpdatedValue(new StandardConfiguration(StandardConfigurationEnum.DyIpTARGETDBDATA, FENROBEXType.STRING), out value))
                                {
                                    FENROBEXValue<string> val = value as FENROBEXValue<string>;
                                    if (val != null && string.IsNullOrEmpty(val.Value) == false)
                                    {
                                        customDirectory = val.Value;
                                    }

                                }
                            }

                            await CreateComponentFromSelectedFile(customDirectory);
                        }
                        else
                        {
                            if (CanMoveToNextPage == true)
                            {
                                // Any other first-step case fetches detached databases and moves
                                // on to the list page.
                                LoadDetachedDB();
                            }
                        }
                        break;
                    case AddComponentWithExistingDBState.SelectDBFromExistingComponents:
                        TryToAddComponents();
                        break;
                    case AddComponentWithExistingDBState.ComponentAdded:
                        // After success, Next closes the wizard.
                        OnWizardClose();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                CurrentPage.IsEnabled = true;
                VisualState = WizardVisualState.Error;
                NotificationMessage = ex.Message;
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Sends the selected detached databases, together with the current database settings, to
        /// the server and reports the outcome in the wizard's status.
        /// </summary>
        async void TryToAddComponents()
        {
            try
            {
                // Where and Select are deferred, so the selection is read when the service
                // enumerates the sequence, not at this line.
                IEnumerable<ComponentInfo> comonents = _listOfAttachedDB.DetachedDatabases.Where(c => c.IsSelected == true).Select(c => c.ComponentInfo);
                VisualState = WizardVisualState.Loading;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                ConfigurationParameterAndValueContainer config = GetDBSettings();
                // The page is disabled while the request runs. It is enabled again only on the
                // failure paths, so after success the page stays disabled.
                CurrentPage.IsEnabled = false;
                _cancelationTokenSource = new CancellationTokenSource();
                FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = await _configurationService.AddComponentsWithExistingDataBases(_serverKey, comonents, config,
                    _cancelationTokenSource.Token, AddComponentBasedOnFileCallback);
                // A license-limited success counts as success; only the final message differs.
                if (result.ResponseStatus == PQZStatus.OK || result.ResponseStatus == PQZStatus.Success_LicenseLimiationApplied)
                {
                    // The server refresh runs on the thread pool and is awaited. Its exceptions
                    // are only logged, so a refresh failure does not turn a successful add into an
                    // error.
                    await System.Threading.Tasks.Task.Run(() => { try { _configurationService.InvokeRefreshOfServer(_serverKey); } catch (Exception ex) { UILoggerUtils.LogException(ex, false); } });

                    // The entered settings are stored as workspace defaults only when the
                    // save-as-default flag was set on the first page.
                    if (_source.SaveDBSettingsAsDefault == true)
                    {
                        SaveDefaultSettingsToWorkspace();
                    }
                    VisualState = WizardVisualState.Completed;
                    // Moving to ComponentAdded makes the next Next call close the wizard.
                    _state = AddComponentWithExistingDBState.ComponentAdded;
                    if (result.ResponseStatus == PQZStatus.Success_LicenseLimiationApplied)
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddComponent_Warning_CompmponentAddedButDownloadDisabled", "The component was added successfully but download/fetching data was disabled due to license limitations.");
                    else
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
                }
                else
                {
                    CurrentPage.IsEnabled = true;
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(result.ResponseStatus);
                }
            }
            catch (Exception ex)
            {
                CurrentPage.IsEnabled = true;
                VisualState = WizardVisualState.Error;
                NotificationMessage = ex.Message;
            }

        }
        /// <summary>
        /// Asks the server for detached databases that match the entered settings, then shows them
        /// on the list page.
        /// </summary>
        async void LoadDetachedDB()
        {
            try
            {
                VisualState = WizardVisualState.Loading;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                ConfigurationParameterAndValueContainer container = GetDBSettings();
                // For the custom-folder listing mode, the chosen folder is sent as
                // DyIpTARGETDBDATA along with the settings.
                if (_source.FileBasedSelectMode == FileBasedState.SelectFromExistDetachedDataBasesInCustomFolder)
                {
                    container.AddParamWithValue(StandardConfigurationEnum.DyIpTARGETDBDATA, _source.CustomDirectory);
                }
                var result = await _configurationService.GetDetachedDatabasesFromServer(_serverKey, container);
                // Any status other than OK keeps the wizard on the first step and shows the
                // translated status.
                if (result.ResponseStatus != PQZStatus.OK)
                {
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(result.ResponseStatus);
                }
                else
                {
                    VisualState = WizardVisualState.Normal;
                    NotificationMessage = string.Empty;
                    if (_listOfAttachedDB == null)
                    {
                        _listOfAttachedDB = new ListOfDetachedComponentsPage(_source, result.Response);
                    }
                    else
                    {
                        _listOfAttachedDB.LoadDatabases(result.Response);
                        _listOfAttachedDB.PageLocation = WizardPageLocation.First;
                    }

                    // The list page is appended only while Pages holds just the first page, so
                    // repeated Back and Next cycles do not add it twice.
                    if (Pages.Count == 1)
                        Pages.Add(_listOfAttachedDB);
                    _state = AddComponentWithExistingDBState.SelectDBFromExistingComponents;
                    // The first page is marked Previous before the list page becomes current.
                    CurrentPage.PageLocation = WizardPageLocation.Previous;
                    CurrentPage = _listOfAttachedDB;                    
                }

            }
            catch (Exception ex)
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = ex.Message;
                UILoggerUtils.LogException(ex, false);
            }
        }

      

        /// <summary>
        /// Copies each parameter and value of the "DataBase" group into a new container, so
        /// requests carry the user's current values.
        /// </summary>
        ConfigurationParameterAndValueContainer GetDBSettings()
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            foreach (IClientConfigurationParameterAndValue item in _source.GetConfigurationPropertiesByGroup("DataBase"))
            {
                container.Add(new ConfigurationParameterAndValue(item.ConfigurationParameter, item.ConfigurationValue));
            }
            return container;
        }
        /// <summary>
        /// Creates one component from _source.FilePath on the server, passing destinationPath
        /// along. It has no try block of its own: exceptions go to the catch in MoveToNextPage.
        /// </summary>
        async Task CreateComponentFromSelectedFile(string destinationPath)
        {
            Guid id;
            CurrentPage.IsEnabled = false;
            VisualState = WizardVisualState.Loading;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            _cancelationTokenSource = new CancellationTokenSource();
            var response = await _configurationService.CreateComponentBasedOnExistingDB(_serverKey, _source.FilePath, _cancelationTokenSource.Token, 
                AddComponentBasedOnFileCallback, destinationPath);
            if (response.ResponseStatus == PQZStatus.OK || response.ResponseStatus == PQZStatus.Success_LicenseLimiationApplied)
            {
                string idStr;
                // The new component is selected in the UI only when the response holds a
                // ComponentID that parses as a Guid. Without one, the wizard still reports
                // completion, but no selection event is published.
                if (response.Response.TryGetConfigurationValue(StandardConfigurationEnum.ComponentID, out idStr))
                {
                    if (Guid.TryParse(idStr, out id))
                    {
                        // The refresh and the selection event run together on the thread pool; an
                        // exception is logged and does not affect the completed state set below.
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            try
                            {
                                _configurationService.InvokeRefreshOfServer(_serverKey);
                                _eventAggregator.GetEvent<SelectComponentBaseEvent>().Publish(
                                    new SelectComponentArgs(_serverKey, id));
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }

                        });
                    }
                }
                VisualState = WizardVisualState.Completed;
                _state = AddComponentWithExistingDBState.ComponentAdded;
                // The page stays disabled after success because the only remaining action is Next,
                // which closes the wizard.
                CurrentPage.IsEnabled = false;
                if (response.ResponseStatus == PQZStatus.Success_LicenseLimiationApplied)
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddComponent_Warning_CompmponentAddedButDownloadDisabled", "The component was added successfully but download/fetching data was disabled due to license limitations.");
                else
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
            }
            else
            {
                CurrentPage.IsEnabled = true;
                VisualState = WizardVisualState.Error;
                NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(response.ResponseStatus);
            }

        }

         /// <summary>
         /// Progress callback passed to both server operations. The branch is chosen from the
         /// current settings through IsAddingExistingDBFromServer, not from the operation that
         /// started it.
         /// </summary>
         void AddComponentBasedOnFileCallback(Guid componentID, PQZStatus status, double percentage, AddComponentOnBasedOnExistingDBState state)
        {
            if (IsAddingExistingDBFromServer() == true)
            {
                // In the list mode, the list page's row status and the progress message are
                // updated through the dispatcher captured in the constructor. Any exception is
                // logged rather than passed back to the caller.
                _dispatcher.Invoke(() =>
                {
                    try
                    {
                        _listOfAttachedDB.SetStatusOfComponent(componentID, status);
                        // Percentage is rounded to two places, so 33.3333 is shown as 33.33.
                        NotificationMessage = string.Format(
                        TranslationManager.Instance.TranslateOrSetDefault("Setup_AddComponent_Msg_ProcessProgress", "Creating components {0}% of task processed"),
                        Math.Round(percentage, 2));
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                });
            }
            else if (status == PQZStatus.OK)
            {
                // In the file mode, progress is shown only for OK statuses. Uploading shows the
                // percentage, creating shows a fixed message, and any other state leaves the
                // message as it was.
                switch (state)
                {
                    case AddComponentOnBasedOnExistingDBState.UploadingComponentFile:
                        NotificationMessage = string.Format(
                          TranslationManager.Instance.TranslateOrSetDefault("Setup_AddComponent_Msg_UploadingProgress", "Creating components {0}% of task processed"),
                          (double)percentage);
                        break;

                    case AddComponentOnBasedOnExistingDBState.CreatingComponent:
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddComponent_Msg_CreatingComponent", "Creating component");
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// True when the chosen database type is not file-based, or it is file-based in
        /// default-folder mode. Custom-directory and custom-folder modes give false.
        /// </summary>
        bool IsAddingExistingDBFromServer()
        {
            if (_source.IsFileBasedDBTypeChoosen == false || _source.FileBasedSelectMode == FileBasedState.SelectFromExistDetachedDataBasesInDefaultFolder)
                return true;
            return false;
        }
        #endregion

        #region IPQSPage Region
        public override void CleanUp()
        {
           
        }

        public override string ModuleName
        {
            get { return "SetupModule"; }
        }
        #endregion

        /// <summary>
        /// Writes the data source's database settings into the client workspace; a failure is
        /// logged and does not stop the wizard.
        /// </summary>
        public void SaveDefaultSettingsToWorkspace()
        {
            try
            {
                FENROBEXClientWorkspace.Instance.SetDBSettings(_source.GetDBSettings());
            }catch(Exception ex)
            { UILoggerUtils.LogException(ex, false); }
        }

        /// <summary>
        /// Tests the entered settings against the server. On success it marks the state Valid and
        /// asks WPF to re-query commands, so buttons that depend on a tested connection can enable.
        /// </summary>
        private async void TestDBSettings()
        {
            VisualState = WizardVisualState.Loading;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddNewComponent_TryToConnectToDBServer", "Trying to connect to db server...");
            var response = await _configurationService.TestDBSettings(_serverKey, _source.GetDBSettings());
            if (response == PQZStatus.OK)
            {
                VisualState = WizardVisualState.Valid;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                VisualState = WizardVisualState.Error;
                // On failure the message comes from the status enum's description, not from the
                // translated status helper used elsewhere.
                NotificationMessage = EnumHelper.Description(response);
            }

        }
        /// <summary>
        /// Cancel is also allowed while a file-based first-step operation is loading; every other
        /// case defers to the base wizard.
        /// </summary>
        protected override bool CanCancel()
        {
            if (_state == AddComponentWithExistingDBState.ChooseDBType && _source.IsFileBasedDBTypeChoosen == true 
                && this.VisualState == WizardVisualState.Loading)
                return true;
            return base.CanCancel();
        }
        /// <summary>
        /// In that file-based first-step case, cancelling signals the running operation's token and
        /// clears the source. A second Cancel therefore finds no token and falls through to
        /// base.Cancel.
        /// </summary>
        public override void Cancel()
        {
            if(_state == AddComponentWithExistingDBState.ChooseDBType && _source.IsFileBasedDBTypeChoosen == true &&
                _cancelationTokenSource != null)
            {
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_Msg_Canceling", "Canceling operation...");
                _cancelationTokenSource.Cancel();
                _cancelationTokenSource = null;
            }else
                base.Cancel();
                
        }
    }
}
