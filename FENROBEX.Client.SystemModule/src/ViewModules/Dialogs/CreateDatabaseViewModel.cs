/*
 * Runs a dialog that registers a database with a server. The user picks an engine and enters a
 * server plus a user name and password, or chooses Windows authentication. The user can test these
 * settings or fetch a list of servers to pick from, and then sends a create request. VisualState
 * acts as the shared state: Busy while a request runs, Ok after a successful create, and Error
 * after a failure. Most enabling properties read this state. Request callbacks apply their changes
 * through the dispatcher captured at construction. Field validation goes through the
 * IDataErrorInfo indexer, which also re-raises CanExecuteCreateDB so the create button follows the
 * fields.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.ViewModels;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel;
using FENROBEX.CommonUI;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class CreateDatabaseViewModel : NotificationObject, IDataErrorInfo, ICloseViewModel
    {
        #region Fields
        private readonly ServerCompositeKey _serverKey;
        private readonly IDataService _dataService;
        private readonly IConfigurationService _configurationService;

        private DataBaseType _selectedDBType;
        /// <summary>
        /// Maps a bound property name to its validator, which returns the mandatory marker or null.
        /// Property names absent from the map are never flagged.
        /// </summary>
        private Dictionary<string, Func<string>> _validationMap;
        /// <summary>
        /// The only error text the validators produce, returned for an empty required field.
        /// </summary>
        private const string MANDATORY_FIELD = "*";
        /// <summary>
        /// Captured in the constructor and used by the request callbacks to run state changes on
        /// that thread.
        /// </summary>
        private Dispatcher _dispatcher;
        private MessageWindowVisualState _vState;
        private string _nMessage;

        /// <summary>
        /// Set after a successful create, or when the server answers DataServerDBAlreadyAdded.
        /// While it is true, CanExecuteCreateDB is false for every engine except PostgreSQL. Only
        /// CreateDataBase clears it, when a new request starts.
        /// </summary>
        private bool _dBalreadyAdded;
        private bool _useWindowsAuthentication;

        #endregion

        #region Construction

        public CreateDatabaseViewModel(IDataService dataService, ServerCompositeKey serverKey, IConfigurationService configurationService)
        {
            _serverKey = serverKey;
            _dataService = dataService;
            // The keys must match the property names that the view validates, otherwise the
            // indexer returns null for them.
            _validationMap = new Dictionary<string, Func<string>>();
            _validationMap["Username"] = ValidateUserName;
            _validationMap["Password"] = ValidatePassword;
            _validationMap["DBServer"] = ValidateDBServer;
            // CurrentDispatcher belongs to the calling thread, so the view model has to be built
            // on the UI thread for the callbacks to marshal there.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _dBalreadyAdded = false;
            _configurationService = configurationService;

            LoadAvailableDBServicesCommand = new DelegateCommand(LoadServicesesAsync,CanLoadDBServers);

            CloseAvailableServicesCommand = new DelegateCommand(CloseListOfAvailableServices);

            CancelCommand = new DelegateCommand(Close, CanExecuteCancelCommand);
            CreateCloseDBCommand = new DelegateCommand(CreateDataBase);

            OKChooseDBServerDBCommand = new DelegateCommand(ChooseDBServerFromListOfDBServers);


            CancelCloseCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");

            AvailableDBServices = new ObservableCollection<string>();

            // Runs after the commands exist because the SelectedDBEngine setter calls
            // LoadAvailableDBServicesCommand.RaiseCanExecuteChanged, which would throw on a null
            // command.
            SetDefaults();

            TestDBCommand = new RelayCommand(() => TestDBSettings(), IsValidDBSettings);
        }

        /// <summary>
        /// Enables testing when DBServer is non-empty and either both credentials are filled or
        /// Windows authentication is on. For example, server "srv", user "sa", an empty password
        /// and Windows authentication off gives false.
        /// </summary>
        private bool IsValidDBSettings()
        {
            return !string.IsNullOrEmpty(DBServer) 
                && !string.IsNullOrEmpty(DBServer.ToString()) 
                && ((!string.IsNullOrEmpty(Username) 
                && !string.IsNullOrEmpty(Password)) || UseWindowsAuthentication);
        }

        /// <summary>
        /// Builds DBSettings from the current fields and awaits the configuration service, showing
        /// Busy and then Success or Error. The await resumes on the caller's synchronization
        /// context, so the properties are set directly here without _dispatcher. The state is never
        /// reset to Normal afterwards.
        /// </summary>
        private async void TestDBSettings()
        {
            VisualState = MessageWindowVisualState.Busy;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddNewComponent_TryToConnectToDBServer", "Trying to connect to db server...");

            var dbSetting = new Infrastructers.Data.Workspace.DBSettings();
            dbSetting.ServerDBURL = DBServer;
            // The engine is sent as its enum name text.
            dbSetting.DBType = SelectedDBEngine.ToString();
            dbSetting.UserName = Username;
            dbSetting.Password = Password;
            dbSetting.UseWindowsAuth = UseWindowsAuthentication;

            var result = await _configurationService.TestDBSettings(_serverKey, dbSetting);
            if (result == PQZStatus.OK)
            {
                VisualState = MessageWindowVisualState.Success;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded.");

                // Asks WPF to re-evaluate command availability now that the state has left Busy.
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                VisualState = MessageWindowVisualState.Error;
                NotificationMessage = EnumHelper.Description(result);
            }
        }

        /// <summary>
        /// Server lookup is allowed only while no request runs, no create has succeeded and the
        /// list is closed. It is also limited to the None or MSSqlServer engine, because PostgreSQL
        /// and MSSQLExpress are excluded.
        /// </summary>
        private bool CanLoadDBServers()
        {
            if (VisualState == MessageWindowVisualState.Busy || ShowAvailableServices || SelectedDBEngine == DataBaseType.PostgreSQL || SelectedDBEngine == DataBaseType.MSSQLExpress 
                || VisualState == MessageWindowVisualState.Ok)
                return false;

            return true;
        }

        /// <summary>
        /// Going through the SelectedDBEngine setter raises the dependent notifications. The other
        /// fields are plain auto-properties and raise nothing.
        /// </summary>
        private void SetDefaults()
        {
            SelectedDBEngine = DataBaseType.None;
            Username = String.Empty;
            Password = String.Empty;
            DBServer = String.Empty;
            UseWindowsAuthentication = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new list on each read. None is offered as a choice, while MSSqlServer is not,
        /// even though CanExecuteCreateDB handles it.
        /// </summary>
        public List<DataBaseType> SupportedDatabases
        {
            get
            {
                return new List<DataBaseType>() { DataBaseType.None, DataBaseType.PostgreSQL, DataBaseType.MSSQLExpress };
            }
        }

        public DataBaseType SelectedDBEngine
        {
            get
            {
                return _selectedDBType;
            }
            set
            {
                // Closing the list here keeps a server list fetched for one engine from staying
                // open after the engine changes.
                _selectedDBType = value;
                CloseListOfAvailableServices();

                ShowDBServerSettings = !(_selectedDBType == DataBaseType.PostgreSQL);
                LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                // Username, Password and DBServer are re-raised because their validation depends
                // on whether the engine is PostgreSQL.
                base.RaisePropertyChanged("IsDBSettingsEnabled", "Username", "Password", "DBServer", "ShowDBServerSettings", "IsUseWindowsAuthVisible");
            }
        }

        /// <summary>
        /// These raise no change notification themselves. Code that assigns DBServer raises it by
        /// hand, as ChooseDBServerFromListOfDBServers does.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public string DBServer { get; set; }

        public bool UseWindowsAuthentication 
        {
            get 
            { 
                return _useWindowsAuthentication; 
            }
            set 
            { 
                _useWindowsAuthentication = value;
                // CanExecuteCreateDB is re-raised because the user name and password validators
                // skip their check when this flag is on.
                base.RaisePropertyChanged("UseWindowsAuthentication", "CanExecuteCreateDB");
            } 
        }

        public bool IsDBSettingsEnabled
        {
            get
            {
                // Read again by the view only when the engine setter raises it.
                return _selectedDBType != DataBaseType.PostgreSQL && VisualState != MessageWindowVisualState.Busy && VisualState != MessageWindowVisualState.Ok;
            }
        }
        /// <summary>
        /// For None and the MSSQL engines, create needs an idle state, all three validators
        /// returning null, and no database already added. For example, MSSQLExpress with server
        /// "srv", Windows authentication on and an empty user name passes, since the credential
        /// checks are skipped. PostgreSQL needs only the idle state.
        /// </summary>
        public bool CanExecuteCreateDB
        {
            get
            {

                switch (_selectedDBType)
                {
                    case DataBaseType.None:
                    case DataBaseType.MSSQLExpress:
                    case DataBaseType.MSSqlServer:

                        if (VisualState == MessageWindowVisualState.Busy || VisualState == MessageWindowVisualState.Ok)
                            return false;

                        return string.IsNullOrEmpty(ValidateDBServer()) && string.IsNullOrEmpty(ValidatePassword()) && string.IsNullOrEmpty(ValidateUserName()) && !_dBalreadyAdded;

                    case DataBaseType.PostgreSQL:

                        if (VisualState == MessageWindowVisualState.Busy || VisualState == MessageWindowVisualState.Ok)
                            return false;

                        return true;

                    default:

                        return false;
                }

                
            }
        }

        public string NotificationMessage
        {
            get
            {
                return _nMessage;
            }
            set
            {
                _nMessage = value;
                RaisePropertyChanged("NotificationMessage");
            }
        }

        /// <summary>
        /// Raises only its own name, so callers raise the dependent properties themselves after
        /// changing it.
        /// </summary>
        public MessageWindowVisualState VisualState
        {
            get
            {
                return _vState;
            }
            set
            {
                _vState = value;
                RaisePropertyChanged("VisualState");
            }
        }

        /// <summary>
        /// Exposed as DelegateCommand rather than ICommand so that RaiseCanExecuteChanged can be
        /// called on it.
        /// </summary>
        public DelegateCommand LoadAvailableDBServicesCommand
        {
            get;
            private set;
        }

        public ICommand CloseAvailableServicesCommand
        {
            get;
            private set;
        }

        public ICommand CreateCloseDBCommand
        {
            get;
            private set;
        }

        public ICommand TestDBCommand { get; set; }

        /// <summary>
        /// Assigned only by the SelectedDBEngine setter, which also raises its change.
        /// </summary>
        public bool ShowDBServerSettings { get; set; }

        public DelegateCommand CancelCommand
        {
            get;
            private set;
        }

        public ICommand OKChooseDBServerDBCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The current pick in the server list. It reaches DBServer only through the OK command.
        /// </summary>
        public string SelectedDBServer
        {
            get;
            set;
        }

        public bool IsSelectionOfDBTypeEnabled
        {
            get
            {
                return VisualState != MessageWindowVisualState.Busy && VisualState != MessageWindowVisualState.Ok;
            }
        }

        public ObservableCollection<string> AvailableDBServices
        {
            get;
            private set;
        }

        /// <summary>
        /// A plain auto-property, so each writer raises its change by hand. While it is true,
        /// CanLoadDBServers returns false.
        /// </summary>
        public bool ShowAvailableServices
        {
            get;
            set;
        }

        public string CancelCloseCaption
        {
            get;
            set;
        }

        #endregion
        #region Error handling
        /// <summary>
        /// No object-level error is reported; only the per-property indexer gives errors.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// WPF calls this for each validated binding. Raising CanExecuteCreateDB here makes every
        /// field edit refresh the create button.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                RaisePropertyChanged("CanExecuteCreateDB");

                Func<string> validateFunc;
                if (_validationMap.TryGetValue(columnName, out validateFunc))
                    return validateFunc();

                return null;
            }
        }

        public bool IsUseWindowsAuthVisible
        {
            get
            {
                if (_selectedDBType == DataBaseType.PostgreSQL)
                    return false;

                return true;
            }
        }

        private string ValidateUserName()
        {
            return TestDBSettingsField(Username, UseWindowsAuthentication);
        }

        private string ValidatePassword()
        {            
            return TestDBSettingsField(Password, UseWindowsAuthentication);
        }

        private string ValidateDBServer()
        {
            return TestDBSettingsField(DBServer, false);
        }
        /// <summary>
        /// Returns "*" only when the engine is not PostgreSQL, the ignore flag is false and the
        /// field is empty. For example, engine None with DBServer "" gives "*", while with
        /// PostgreSQL every field passes.
        /// </summary>
        private string TestDBSettingsField(string field, bool ignoreValidationOfUserNameAndPass)
        {
            if (HasValidateDBSettings() && !ignoreValidationOfUserNameAndPass)
                return (string.IsNullOrEmpty(field) ? MANDATORY_FIELD : null);

            return null;
        }

        private bool HasValidateDBSettings()
        {
            if (_selectedDBType == DataBaseType.PostgreSQL)
                return false;

            return true;
        }

        #endregion

        #region Commands callbacks
        /// <summary>
        /// Also used by the engine setter and the OK command. It re-enables server lookup once the
        /// list closes.
        /// </summary>
        private void CloseListOfAvailableServices()
        {
            ShowAvailableServices = false;
            LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
            base.RaisePropertyChanged("ShowAvailableServices", "CanExecuteCreateDB");
        }

        /// <summary>
        /// Clears the old list and goes Busy, which disables lookup, type selection and create. It
        /// then starts the request. The state stays Busy until the callback runs.
        /// </summary>
        private void LoadServicesesAsync()
        {
            AvailableDBServices.Clear();
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            VisualState = MessageWindowVisualState.Busy;
            LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
            base.RaisePropertyChanged("IsSelectionOfDBTypeEnabled", "CanExecuteCreateDB");
            _dataService.GetDBServersAsync(_serverKey, SelectedDBEngine, LoadDBServicesCallbackThreadSafe);
        }

        /// <summary>
        /// On OK, copies the returned names into a new list, sorts it with the default string
        /// comparer and shows it on the UI thread. Any other status shows its translated text in
        /// the Error state. An exception is shown the same way and then logged.
        /// </summary>
        private void LoadDBServicesCallbackThreadSafe(PQZStatus pqzSt, ConfigurationParameterAndValueContainer servicesContainer)
        {
            try
            {
                if (pqzSt == PQZStatus.OK)
                {
                    List<string> dbs = new List<string>();
                    ListValuesContainer<string> lsRes;
                    // If the value is missing, dbs stays empty and an empty list is still shown.
                    if (servicesContainer.TryGetConfigurationValue(StandardConfigurationEnum.ServerAsDictValues, out lsRes) && lsRes != null)
                    {
                        dbs.AddRange(lsRes);
                        dbs.Sort();
                    }

                    // Invoke waits until LoadDBServices has finished, so the raises below follow
                    // the list update.
                    _dispatcher.Invoke(new Action<IEnumerable<string>>(LoadDBServices), dbs);
                    LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged("IsSelectionOfDBTypeEnabled");
                }
                else
                {
                    _dispatcher.Invoke(new Action<PQZStatus>(p =>
                    {
                        try
                        {
                            VisualState = MessageWindowVisualState.Error;
                            NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(p);
                            LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                            RaisePropertyChanged("IsSelectionOfDBTypeEnabled");
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }

                    }), pqzSt);               

                }

            }
            catch (Exception ex)
            {
                _dispatcher.Invoke(new Action<Exception>(p =>
                {
                    try
                    {
                        VisualState = MessageWindowVisualState.Error;
                        NotificationMessage = p.Message;
                        LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                        RaisePropertyChanged("IsSelectionOfDBTypeEnabled");
                    }
                    catch (Exception ex1)
                    {
                        UILoggerUtils.LogException(ex1, false);
                    }

                }), ex);

                UILoggerUtils.LogException(ex, false);
            }

        }

        /// <summary>
        /// Returns the dialog to Normal, which re-enables lookup and create. Its only caller passes
        /// a list, so the list panel opens even when that list is empty.
        /// </summary>
        private void LoadDBServices(IEnumerable<string> values)
        {
            NotificationMessage = string.Empty;
            VisualState = MessageWindowVisualState.Normal;

            if (values != null)
            {
                foreach (var value in values)
                    AvailableDBServices.Add(value);

                ShowAvailableServices = true;
                RaisePropertyChanged("ShowAvailableServices");
            }

            RaisePropertyChanged("IsSelectionOfDBTypeEnabled");
        }

        /// <summary>
        /// An empty selection leaves DBServer unchanged, but the list still closes.
        /// </summary>
        private void ChooseDBServerFromListOfDBServers()
        {
            if(!string.IsNullOrEmpty(SelectedDBServer))
            {
                DBServer = SelectedDBServer;
                RaisePropertyChanged("DBServer");
            }

            CloseListOfAvailableServices();
        }

        /// <summary>
        /// On success, the dialog enters Ok, which locks every input and create, and the cancel
        /// button becomes Close. On failure it shows Error, and DataServerDBAlreadyAdded also sets
        /// the flag that blocks create.
        /// </summary>
        private void OnEndSendingAddDBRequest(PQZStatus pqzStatus)
        {
            if (pqzStatus == PQZStatus.OK)
            {
                _dispatcher.Invoke(new Action<PQZStatus>(s =>
                {
                    try
                    {
                        _dBalreadyAdded = true;
                        VisualState = MessageWindowVisualState.Ok;
                        NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded");

                        CancelCommand.RaiseCanExecuteChanged();
                        LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                        CancelCloseCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                        RaisePropertyChanged("CancelCloseCaption", "IsSelectionOfDBTypeEnabled", "CanExecuteCreateDB");
                    }
                    catch(Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }


                }), pqzStatus);

            }
            else
            {
                _dispatcher.Invoke(new Action<PQZStatus>(s =>
                {
                    try
                    {
                        VisualState = MessageWindowVisualState.Error;
                        if (s == PQZStatus.DataServerDBAlreadyAdded)
                            _dBalreadyAdded = true;

                        NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(pqzStatus);
                        LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
                        RaisePropertyChanged("CancelCloseCaption", "IsSelectionOfDBTypeEnabled", "CanExecuteCreateDB");

                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }


                }), pqzStatus);
                
            }
        }

        /// <summary>
        /// Cancel is always executable; the Busy guard is in Cancel().
        /// </summary>
        private bool CanExecuteCancelCommand()
        {
            return true;
        }

        /// <summary>
        /// Does nothing when no one subscribes to RequestClose.
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
                RequestClose(this, new EventArgs());
        }

        /// <summary>
        /// Goes Busy before sending so that create, lookup and type selection are disabled while
        /// the request runs. Clearing _dBalreadyAdded lets create become available again after a
        /// failure with another status.
        /// </summary>
        private void CreateDataBase()
        {
            VisualState = MessageWindowVisualState.Busy;
            LoadAvailableDBServicesCommand.RaiseCanExecuteChanged();
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            RaisePropertyChanged("CancelCloseCaption", "IsSelectionOfDBTypeEnabled", "CanExecuteCreateDB");
            _dBalreadyAdded = false;

            // The user name and password are sent even when Windows authentication is on.
            _dataService.CreateServerDataBaseAsync(_serverKey, SelectedDBEngine, DBServer, Username, Password, UseWindowsAuthentication, OnEndSendingAddDBRequest);
        }
        #endregion

        #region `Events

        public event EventHandler RequestClose;
        #endregion

        #region ICloseViewModel

        /// <summary>
        /// Closing is blocked only while a request is in progress.
        /// </summary>
        public bool CanClose
        {
            get { return VisualState != MessageWindowVisualState.Busy; }
        }

        /// <summary>
        /// Ignored while Busy, matching CanClose.
        /// </summary>
        public void Cancel()
        {
            if (VisualState != MessageWindowVisualState.Busy)
                Close();
        }

        #endregion
    }
}
