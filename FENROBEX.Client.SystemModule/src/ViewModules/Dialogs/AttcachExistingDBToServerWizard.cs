/*
 * Runs a two-page wizard that attaches a database that already exists on a DB server to a server
 * component. The first page collects the database type, server address and credentials. It
 * validates them through IDataErrorInfo, can test the connection, and can fetch a list of DB
 * server addresses to pick from. On that page, MoveToNextPage asks the configuration service for
 * existing databases, parses the XML reply and fills a list page. On the list page, it sends the
 * attach request with the chosen database Guid, then updates and reinitialises the cached server.
 * The settings entered on the first page are read again at attach time, so both steps depend on
 * that one page instance.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using System;
using FENROBEX.Translator;
using System.Collections.ObjectModel;
using FENROBEX.Data.Configurations;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using Component = FENROBEX.Client.Infrastructers.Data.Component;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Component;
using FENROBEXResultStatusPairStrings = FENROBEX.CommonUI.Data.FENROBEXResultStatusPair<string>
    ;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Commands;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    /// <summary>
    /// Attach exinsting server db into server DB.
    /// </summary>
    public class AttcachExistingServerDBToServerWizard : WizardViewModel
    {
        /// <summary>
        /// Server compILE crecedentials.
        /// </summary>
        private ServerCompositeKey _serverKey;

        /// <summary>
        /// Configuraiton Service
        /// </summary>
        private IConfigurationService _configurationService;

        /// <summary>
        /// Choose BDType, server, user name and password
        /// </summary>
        private ChooseDBTypeViewModule _chooseDBType;

        /// <summary>
        /// Select db v iew model
        /// </summary>
        private ListOfServerDBViewModel _selectDB;
        /// <summary>
        /// Used to reach the cached server component and reinitialise it after a successful attach;
        /// the same instance is handed to the first page for loading DB server addresses.
        /// </summary>
        private IDataService _dataService;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AttcachExistingServerDBToServerWizard(IConfigurationService configurationService, ServerCompositeKey serverKey, IDataService dataService)
        {
            _configurationService = configurationService;
            _serverKey = serverKey;
            _dataService = dataService;
            this.WizardName = TranslationManager.Instance.TranslateOrSetDefault("System_AttachExistingServerDBWizardCaption", "Attach existing server DB");
            this.VisualState = WizardVisualState.Ready;
            // The first page is created here and made current; until MoveToNextPage succeeds it is
            // the only page in Pages.
            ChooseDBTypeViewModule choose = new ChooseDBTypeViewModule(_dataService, _serverKey, _configurationService);
            _chooseDBType = choose;
            // Marked as the start step and as the selected page so the wizard header highlights it
            // from the beginning.
            choose.PageType = PageStepType.Start;
            choose.PageLocation = WizardPageLocation.Selected;
            this.Pages.Add(choose);
            this.CurrentPage = choose;
        }

        /// <summary>
        /// We try to navigate to next page
        /// </summary>
        protected async override void MoveToNextPage()
        {
            // Every failure in either branch, including parsing and a missing Guid, lands in the
            // catch below, so exceptions never escape this async void method.
            try
            {
                if (this.CurrentPage is ChooseDBTypeViewModule)
                {

                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AttachExistingServerDBWizardCaption", "Searching for existing DB");
                    // PROCESSING is set before the await so the wizard shows progress while the
                    // search request runs.
                    this.VisualState = WizardVisualState.PROCESSING;
                    // Falls back to the current page if the field was not assigned, so the
                    // settings below are always read from the page the user filled in.
                    if (_chooseDBType == null)
                    {
                        _chooseDBType = this.CurrentPage as ChooseDBTypeViewModule;
                    }
                    // Null user name or password are sent as empty strings; the Windows
                    // authentication flag is passed through, so the server can ignore the
                    // credentials when it is set.
                    FENROBEXResultStatusPairStrings result = await _configurationService.GetExistingDBServices(_serverKey, _chooseDBType.DBType, _chooseDBType.DBURL, _chooseDBType.DBUserServerName ?? string.Empty, _chooseDBType.DBServerPassword ?? string.Empty, _chooseDBType.UseWindowsAuth);
                    if (result.ResponseStatus == PQZStatus.OK)
                    {
                        // The reply is parsed as XML into database descriptions; a null or empty
                        // result counts as an error and the wizard stays on the first page.
                        var servers = ServerComponentInfoUtil.ParseServerInfoXML(result.Response);
                        if (servers == null || servers.Count() == 0)
                        {
                            this.VisualState = WizardVisualState.Error;
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AttachExistingServerDB_NoAvailableServers", "There is no available DB's");
                            return;
                        }
                        // The list page is built and appended on the first successful search only;
                        // after the user goes back and searches again, the same page is refilled
                        // with Init so Pages never holds two list pages.
                        if (_selectDB == null)
                        {
                            _selectDB = new ListOfServerDBViewModel(servers);
                            _selectDB.PageType = PageStepType.Middle;
                            this.Pages.Add(_selectDB);
                        }
                        else
                        {
                            _selectDB.Init(servers);
                        }
                        // Switches to the list page and updates both page locations so the header
                        // shows the list as selected.
                        this.CurrentPage = _selectDB;
                        _chooseDBType.PageLocation = WizardPageLocation.Next;
                        _selectDB.PageLocation = WizardPageLocation.Selected;
                        NotificationMessage = string.Empty;
                        this.VisualState = WizardVisualState.Ready;
                    }
                    else
                    {
                        this.VisualState = WizardVisualState.Error;
                        // A non-OK status keeps the wizard on the first page and shows the status
                        // description.
                        NotificationMessage = result.ResponseStatus.Description();                        
                    }
                }
                else
                {
                    // Any page other than the first is treated as the list page, so this branch
                    // sends the attach request with the chosen database.
                    this.VisualState = WizardVisualState.PROCESSING;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                        "Common_Msg_Sending_Request_To_Server",
                        "Sending request to server...");
                    // Assumes a database was picked on the list page; DBGuid.Value throws when
                    // none is set, and the exception is logged and shown as an error.
                    PQZStatus result = await _configurationService.AttachExistingServerDB(_serverKey,
                        _chooseDBType.DBType, _chooseDBType.DBURL, _chooseDBType.DBUserServerName ?? string.Empty,
                        _chooseDBType.DBServerPassword ?? string.Empty, _chooseDBType.UseWindowsAuth, _selectDB.DBGuid.Value);
                    // Only an OK status updates local state; any other status leaves the cached
                    // server untouched and shows the status description.
                    if (result == PQZStatus.OK)
                    {
                        // If the server is in the local cache, its ID is replaced with the
                        // attached database Guid before the server is reinitialised; a missing
                        // server simply skips the ID update.
                        Component c = _dataService.GetServer(_serverKey);
                        if (c != null)
                        {
                            c.ID = _selectDB.DBGuid.Value;
                        }
                        // Reinitialising is awaited before the wizard reports success, so a
                        // failure here goes to the catch block and the success message is not
                        // shown.
                        await _dataService.InitServerAsync(_serverKey);
                        this.VisualState = WizardVisualState.Completed;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded",
                                "Operation succeeded.");
                        // Disables the page and refreshes the Next caption and command so nothing
                        // can be sent twice before the wizard closes.
                        this.CurrentPage.IsEnabled = false;
                        this.RaisePropertyChanged("NextButtonCaption");
                        this.MoveNextCommand.Refresh();
                        this.CloseWizard();
                    }
                    else
                    {
                        this.VisualState = WizardVisualState.Error;
                        NotificationMessage = result.Description();
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception and shows its message in the wizard with the Error state,
                // leaving the user on the same page to retry.
                UILoggerUtils.LogException(e);
                this.VisualState = WizardVisualState.Error;
                NotificationMessage = e.Message;
            }
        }

        /// <summary>
        /// Module name.
        /// </summary>
        public override string ModuleName
        {
            get
            {
                // Fixed module name reported for this wizard.
                return "SystemModule";
            }
        }

        /// <summary>
        /// Is last wizard page.
        /// </summary>
        public override bool IsOnLastPage
        {
            get
            {
                // Forces false while the first page is current, because at that point the list
                // page may not be in Pages yet and the wizard must offer Next rather than finish;
                // later pages use the base rule.
                if (this.CurrentPage is ChooseDBTypeViewModule)
                {
                    return false;
                }
                else
                    return base.IsOnLastPage;
            }
        }
        /// <summary>
        /// Clean up method
        /// </summary>
        public override void CleanUp()
        {
        }
    }

    /// <summary>
    /// Choose DB , choose use windows auth, user name and password.
    /// </summary>
    public class ChooseDBTypeViewModule : BaseNamedViewModel, IWizardPage, IDataErrorInfo
    {
        /// <summary>
        /// Internal link
        /// </summary>
        private DataBaseType _dbType;

        /// <summary>
        /// Internal link
        /// </summary>
        private string _dbURL;

        /// <summary>
        /// Internal link
        /// </summary>
        private string _dbServerName;

        /// <summary>
        /// Internal link
        /// </summary>
        private string _dbServerPassword;

        /// <summary>
        /// Notification message
        /// </summary>
        private string _nMessage;

        /// <summary>
        /// Use windows auth.
        /// </summary>
        private bool _useWindowsAuth;

        /// <summary>
        /// Init state.
        /// </summary>
        private MessageWindowVisualState _vState;

        /// <summary>
        /// Data acess interface
        /// </summary>
        private IDataService _dataService;

        /// <summary>
        /// Serverl componsite key. User name password host
        /// </summary>
        private ServerCompositeKey _serverKey;

        /// <summary>
        /// Is enabled
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// Validatoin map.
        /// </summary>
        private Dictionary<string, Func<string>> _validationMap;

        /// <summary>
        /// Mandatory field message
        /// </summary>
        private const string MANDATORY_FIELD = "*";

        /// <summary>
        /// Location of this page in the wizard header, set by the wizard as it moves between pages.
        /// </summary>
        private WizardPageLocation _pageLocaton;

        /// <summary>
        /// Step type of this page; the wizard sets it to Start.
        /// </summary>
        private PageStepType _pageType;

        /// <summary>
        /// Configuraiton Service
        /// </summary>
        private IConfigurationService _configurationService;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChooseDBTypeViewModule(IDataService dataService, ServerCompositeKey serverKey, IConfigurationService configurationService)
            : base(TranslationManager.Instance.TranslateOrSetDefault("System_AttachExistingServerChooseDB", "Choose DB"))
        {
            this.AvailableDBServices = new ObservableCollection<string>();
            // The load command is enabled only while CanLoadDBServers allows it, and it is
            // re-queried explicitly wherever the state it depends on changes.
            this.LoadAvailableDBServicesCommand = new DelegateCommand(this.LoadServicesesAsync, this.CanLoadDBServers);
            this.CloseAvailableServicesCommand = new DelegateCommand(this.CloseListOfAvailableServices);
            this.OKChooseDBServerDBCommand = new DelegateCommand(this.ChooseDBServerFromListOfDBServers);
            _dataService = dataService;
            this.IsEnabled = true;
            _serverKey = serverKey;
            _configurationService = configurationService;
            // The keys are the bound property names the IDataErrorInfo indexer is asked about;
            // names without an entry never report an error.
            _validationMap = new Dictionary<string, Func<string>>();
            _validationMap["DBUserServerName"] = this.ValidateUserName;
            _validationMap["DBServerPassword"] = this.ValidatePassword;
            _validationMap["DBURL"] = this.ValidateDBServer;
            // DBType is set only after the load command exists, because its setter calls
            // CloseListOfAvailableServices and RaiseCanExecuteChanged on that command.
            this.DBType = DataBaseType.MSSqlServer;
            // The test command can run only when IsValidDBSettings holds.
            this.TestDBCommand = new RelayCommand(() => { this.TestDBSettings(); }, this.IsValidDBSettings);
        }

        /// <summary>
        /// Validate db servces
        /// </summary>
        private bool IsValidDBSettings()
        {
            // Because && binds tighter than ||, this requires an address plus either both user
            // name and password or Windows authentication; for example, address "srv" with an
            // empty user name and Windows authentication on gives true.
            return !string.IsNullOrEmpty(this.DBURL) &&
                   !string.IsNullOrEmpty(this.DBType.ToString()) &&
                   (!string.IsNullOrEmpty(this.DBUserServerName) &&
                   !string.IsNullOrEmpty(this.DBServerPassword) || this.UseWindowsAuth);
        }

        /// <summary>
        /// Validate user name.
        /// </summary>
        private string ValidateUserName()
        {
            // The user name is not required when Windows authentication is on.
            return this.TestDBSettingsField(this.DBUserServerName, this.UseWindowsAuth);
        }

        /// <summary>
        /// Validate password
        /// </summary>
        private string ValidatePassword()
        {
            // The password follows the same rule as the user name.
            return this.TestDBSettingsField(this.DBServerPassword, this.UseWindowsAuth);
        }

        /// <summary>
        /// Validate DB server.
        /// </summary>
        private string ValidateDBServer()
        {
            // The server address is never exempt, so any non-SQLite type needs it.
            return this.TestDBSettingsField(this.DBURL, false);
        }

        /// <summary>
        /// Test db setting fields.
        /// </summary>
        /// <param name="field">User name</param>
        /// <returns>Error message</returns>
        private string TestDBSettingsField(string field, bool ignoreValidationOfUserNameAndPass)
        {
            // Returns the "*" marker only when the type needs server settings, the field is not
            // exempt and the value is null or empty; null means no error.
            if (this.HasValidateDBSettings() && !ignoreValidationOfUserNameAndPass)
            {
                if (string.IsNullOrEmpty(field))
                {
                    return MANDATORY_FIELD;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Validate db settins.
        /// </summary>
        private bool HasValidateDBSettings()
        {
            // SQLite is file based, so it needs no server fields; every other type does.
            switch (this._dbType)
            {
                case DataBaseType.SQLite:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// User selects one of DB services.
        /// </summary>
        private void ChooseDBServerFromListOfDBServers()
        {
            // An empty selection keeps the current address; the list closes either way.
            if (!string.IsNullOrEmpty(this.SelectedDBServer))
            {
                this.DBURL = this.SelectedDBServer;
                // The DBURL setter raises no change notification, so it is raised here for the
                // bound field to show the chosen address.
                this.RaisePropertyChanged("DBURL");
            }
            this.CloseListOfAvailableServices();

        }

        /// <summary>
        /// Selected DB service
        /// </summary>
        public string SelectedDBServer { get; set; }

        /// <summary>
        /// Load available DB servers.
        /// </summary>
        public DelegateCommand LoadAvailableDBServicesCommand { get; private set; }

        /// <summary>
        /// Close available db services
        /// </summary>
        public DelegateCommand CloseAvailableServicesCommand { get; private set; }



        /// <summary>
        /// Ok choose DB server command -> This command is executed when user selects DB server from list and clicks OK button
        /// </summary>
        public DelegateCommand OKChooseDBServerDBCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// True if show server Settings
        /// </summary>
        public bool ShowDBServerSettings { get; set; }

        /// <summary>
        /// Can load DB servers.
        /// </summary>
        private bool CanLoadDBServers()
        {
            // Loading is blocked while a request runs, while the list is already open, for SQLite,
            // and once the page is Completed.
            if (this.VisualState == MessageWindowVisualState.Loading ||
                this.ShowAvailableServices ||
                this.DBType == DataBaseType.SQLite ||
                this.VisualState == MessageWindowVisualState.Completed)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Test db settings.
        /// </summary>
        private async void TestDBSettings()
        {
            // Loading is set before the await so the page shows progress during the connection
            // test.
            this.VisualState = MessageWindowVisualState.Loading;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "Setup_AddNewComponent_TryToConnectToDBServer",
                            "Trying to connect to db server...");
            DBSettings dbSetting = new DBSettings();
            dbSetting.ServerDBURL = DBURL;
            dbSetting.DBType = DBType.ToString();
            // A null user name is sent as an empty string.
            dbSetting.UserName = DBUserServerName ?? string.Empty;
            dbSetting.Password = DBServerPassword;
            dbSetting.UseWindowsAuth = UseWindowsAuth;
            PQZStatus result = await this._configurationService.TestDBSettings(this._serverKey, dbSetting);
            if (result == PQZStatus.OK)
            {
                this.VisualState = MessageWindowVisualState.Successfull;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded",
                        "Operation succeeded.");
                // Asks WPF to re-query CanExecute of commands that rely on CommandManager, since a
                // successful test can change which actions are available.
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                this.VisualState = MessageWindowVisualState.Error;
                NotificationMessage = result.Description();
            }
        }

        /// <summary>
        /// Use windows authentication.
        /// </summary>
        public bool UseWindowsAuth
        {
            get
            {
                return this._useWindowsAuth;
            }
            set
            {
                this._useWindowsAuth = value;
                // Windows authentication changes whether the user name and password are required,
                // so dependent bindings and the load command are re-evaluated.
                this.RaisePropertyChanged("UseWindowsAuth", "CanExecuteCreateDB");
                this.LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// True if is visible.
        /// </summary>
        public bool IsUseWindowsAuthVisible
        {
            get
            {
                // The Windows authentication option is hidden for SQLite, which has no server
                // login.
                if (this.DBType != DataBaseType.SQLite)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Load available DB services from the server.
        /// </summary>
        private async void LoadServicesesAsync()
        {
            // The old list is cleared first so a failed request never leaves addresses from an
            // earlier type on screen.
            this.AvailableDBServices.Clear();
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                        "Common_Msg_Sending_Request_To_Server",
                        "Sending request to server...");
            // Loading makes CanLoadDBServers return false, so the command is disabled while the
            // request is pending.
            this.VisualState = MessageWindowVisualState.Loading;
            this.LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
            this.RaisePropertyChanged("IsSelectionOfDBTypeEnabled", "CanExecuteCreateDB");
            // Asks the server for DB server addresses that match the currently selected type.
            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = await this._dataService.GetDBServersAsync(this._serverKey, this.DBType);
            if (result.ResponseStatus == PQZStatus.OK)
            {
                List<string> teml = new List<string>();
                ListValuesContainer<string> list;
                // A missing or null AvailableDBServers value leaves the list empty; the empty list
                // is still shown.
                if (result.Response.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.AvailableDBServers, out list) && list != null)
                {
                    teml.AddRange(list);
                    // Sorted with the default string comparer so addresses appear in a stable
                    // order.
                    teml.Sort();
                }
                // LoadDBServices resets the state to Idle, which re-enables loading once the list
                // is closed.
                this.LoadDBServices(teml);
                this.LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                this.RaisePropertyChanged("IsSelectionOfDBTypeEnabled", "ShowNotFileBasedFields");
            }
            else
            {
                // On failure the status description is shown and the list stays closed.
                this.VisualState = MessageWindowVisualState.Error;
                NotificationMessage = result.ResponseStatus.Description();
                this.LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                this.RaisePropertyChanged("IsSelectionOfDBTypeEnabled");
            }
        }

        /// <summary>
        /// Load availablse db services
        /// </summary>
        private void LoadDBServices(IEnumerable<string> values)
        {
            this.NotificationMessage = string.Empty;
            this.VisualState = MessageWindowVisualState.Idle;
            // A null sequence keeps the list hidden; any non-null sequence, even empty, opens it.
            if (values != null)
            {
                foreach (var v in values)
                {
                    this.AvailableDBServices.Add(v);
                }
                this.ShowAvailableServices = true;
                this.RaisePropertyChanged("ShowAvailableServices");
            }
            this.RaisePropertyChanged("IsSelectionOfDBTypeEnabled");
        }

        /// <summary>
        /// Available DB services.
        /// </summary>
        public ObservableCollection<string> AvailableDBServices { get; private set; }

        /// <summary>
        /// Notification message.
        /// </summary>
        public string NotificationMessage
        {
            get
            {
                return this._nMessage;
            }
            set
            {
                this._nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        /// <summary>
        /// Visual state.
        /// </summary>
        public MessageWindowVisualState VisualState
        {
            get
            {
                return this._vState;
            }
            set
            {
                // The setter only notifies VisualState, so callers must re-query any commands that
                // depend on it.
                this._vState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        /// <summary>
        /// True if the list of available services is shown.
        /// </summary>
        public bool ShowAvailableServices { get; set; }

        /// <summary>
        /// Selected DB type.
        /// </summary>
        public DataBaseType DBType
        {
            get
            {
                return this._dbType;
            }
            set
            {
                this._dbType = value;
                // Changing the type closes any open address list, because those addresses were
                // loaded for the previous type.
                this.CloseListOfAvailableServices();
                this.IsFileBaseDB = this._dbType == DataBaseType.SQLite;
                this.ShowDBServerSettings = this._dbType != DataBaseType.SQLite;
                this.LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                // Raising the credential property names makes bound fields query the indexer
                // again, so their "*" markers appear or clear for the new type.
                RaisePropertyChanged("IsDBSettingsEnabled", "ShowNotFileBasedFields", "DBUserServerName", "DBServerPassword", "DBURL", "ShowDBServerSettings", "IsUseWindowsAuthVisible");
            }
        }

        /// <summary>
        /// Test DB settings command.
        /// </summary>
        public ICommand TestDBCommand { get; set; }

        /// <summary>
        /// True if the DB is file based.
        /// </summary>
        public bool IsFileBaseDB { get; set; }

        /// <summary>
        /// Close list of available servers.
        /// </summary>
        private void CloseListOfAvailableServices()
        {
            // Closing the list shows the server fields again, because ShowNotFileBasedFields
            // depends on this flag.
            this.ShowAvailableServices = false;
            this.LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
            this.RaisePropertyChanged("ShowAvailableServices", "CanExecuteCreateDB", "ShowNotFileBasedFields");
        }

        /// <summary>
        /// Supported databases.
        /// </summary>
        public List<DataBaseType> SupportedDatabases
        {
            get
            {
                // A new list is built on each read and offers three types.
                return new List<DataBaseType>
                {
                    DataBaseType.MSSqlServer,
                    DataBaseType.SQLite,
                    DataBaseType.MySQLServer
                };
            }
        }

        /// <summary>
        /// DB server address.
        /// </summary>
        public string DBURL
        {
            get
            {
                return this._dbURL;
            }
            set
            {
                // No change notification is raised here; code that sets the address
                // programmatically raises it itself.
                this._dbURL = value;
            }
        }

        /// <summary>
        /// DB user name.
        /// </summary>
        public string DBUserServerName
        {
            get
            {
                return this._dbServerName;
            }
            set
            {
                this._dbServerName = value;
                this.RaisePropertyChanged("DBUserServerName");
            }
        }

        /// <summary>
        /// DB password.
        /// </summary>
        public string DBServerPassword
        {
            get
            {
                return this._dbServerPassword;
            }
            set
            {
                // Like DBURL, this setter raises no change notification.
                this._dbServerPassword = value;
            }
        }

        /// <summary>
        /// Is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Page location.
        /// </summary>
        public WizardPageLocation PageLocation
        {
            get
            {
                return this._pageLocaton;
            }
            set
            {
                this._pageLocaton = value;
                this.RaisePropertyChanged("PageLocation");
            }
        }

        /// <summary>
        /// True if is visible
        /// </summary>
        public bool ShowNotFileBasedFields
        {
            get
            {
                // Server fields show only for a non-file database while the address list is
                // closed.
                return !this.IsFileBaseDB && !this.ShowAvailableServices;
            }
        }

        /// <summary>
        /// Page type.
        /// </summary>
        public PageStepType PageType
        {
            get
            {
                return this._pageType;
            }
            set
            {
                this._pageType = value;
                this.RaisePropertyChanged("PageType");
            }
        }

        /// <summary>
        /// Gets the validation error message.
        /// </summary>
        public string Error
        {
            get
            {
                // No object-level error is reported; validation is per property through the
                // indexer.
                return null;
            }
        }

        /// <summary>
        /// Gets the validation message for a specified property.
        /// </summary>
        /// <param name="columnName">Column name</param>
        public string this[string columnName]
        {
            get
            {
                // Each validation query also notifies CanExecuteCreateDB, keeping bound enable
                // states in step with what was typed.
                this.RaisePropertyChanged("CanExecuteCreateDB");
                // When the whole page is valid, no field is marked. Otherwise the mapped check
                // runs: for MSSqlServer with address "srv", an empty user name and Windows
                // authentication off, "DBUserServerName" yields "*".
                if (IsValid())
                {
                    return null;
                }
                Func<string> f;
                if (_validationMap.TryGetValue(columnName, out f))
                {
                    return f();
                }
                return null;
            }
        }

        /// <summary>
        /// Clean up method.
        /// </summary>
        public void CleanUp()
        {
        }

        /// <summary>
        /// True if the page is valid.
        /// </summary>
        public bool IsValid()
        {
            // Types not listed in the switch leave res false, so they are never valid; SQLite is
            // always valid.
            bool res = false;
            switch (this.DBType)
            {
                case DataBaseType.MSSqlServer:
                case DataBaseType.MSSQLExpress:
                    res = IsCredentialsValid() && true;
                    break;
                case DataBaseType.SQLite:
                    res = true;
                    break;
                case DataBaseType.MySQLServer:
                    res = IsCredentialsValid() && true;
                    break;
            }
            return res;
        }

        /// <summary>
        /// True if the credentials are filled in.
        /// </summary>
        private bool IsCredentialsValid()
        {
            // Invalid when the address is empty, or when the user name or password is empty
            // without Windows authentication.
            if (string.IsNullOrEmpty(this.DBURL) ||
                ((string.IsNullOrEmpty(this.DBUserServerName) ||
                string.IsNullOrEmpty(this.DBServerPassword)) && !this.UseWindowsAuth))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save data.
        /// </summary>
        public void SaveData()
        {
        }
    }
}
