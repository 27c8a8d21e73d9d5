/*
 * Drives a dialog for adding a server connection, either a root server or a remote server under a
 * parent server. It can also scan the network for broadcasting services to fill in the address.
 * The user's URL is normalised by the URL setter and by GetPath into a ConnectionType prefix plus
 * a host part ending in "/FENROBEX5". AddServer validates the credentials, shows a loading state,
 * and runs the add on a thread-pool thread; the resulting status is marshalled back through the
 * dispatcher captured in the constructor to OnAddServerCallback. That callback either closes the
 * dialog through RequestClose or shows a failure message. While VisualState is LoadingData, the
 * Enter key, the scan command and the authentication selector are disabled, and Cancel cancels the
 * token instead of just closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.CertificateValidation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Network;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Security;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public class AddServerViewModel : NotificationObject, ICloseViewModel, IInvokeFormOnEnterKeyViewModel
    {
        private MessageWindowVisualState _vScanState;
        private string _nScanMessage;
        /// <summary>
        /// Backs SelectedBrodcast, the entry picked in the scan results list; null while nothing is
        /// picked or after a new scan starts.
        /// </summary>
        private ServerInfoViewModel _selectedBroadCast;
        private const string HTTP = @"http:\";
        private string _notificationMessage = string.Empty;

        private const string DEFAULT_ADRESS = "localhost";
        /// <summary>
        /// Null means the dialog adds a root server; otherwise it is the key of the parent under
        /// which a remote server is added.
        /// </summary>
        protected readonly ServerCompositeKey? _parentServerKey;
        private readonly IDataService _dataService;

        /// <summary>
        /// Created once per dialog; only the root-server add receives its token, so Cancel has no
        /// effect on an in-flight remote add.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private IConfigurationService _service;

        private AuthenticationType _selectedAuthentication;
        private ConnectionAddress _selectedConnectionAdress;
        protected string _url;
        private bool _isStayLoggedIn;
        private string _watermarkTextUserName;
        protected string _password;
        private MessageWindowVisualState _visualState;
        /// <summary>
        /// Captured in the constructor, so the view model must be built on the UI thread for the
        /// add-server callback to run there.
        /// </summary>
        private Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAgregater;
        private bool _isPushOnly;

        public DelegateCommand ScanServicesCommand { get; set; }

        public DelegateCommand SelectBroadcastCommand { get; set; }

        public DelegateCommand CloseScanServicesPopupCommand { get; set; }

        public string ScanNotificationMessage
        {
            get => _nScanMessage;
            set
            {
                _nScanMessage = value;
                RaisePropertyChanged(nameof(ScanNotificationMessage));
            }
        }

        public MessageWindowVisualState ScanVisualState
        {
            get => _vScanState;
            set
            {
                _vScanState = value;
                RaisePropertyChanged(nameof(ScanVisualState));
            }
        }

        public bool ShowListOfResolvedServices { get; set; }

        public bool IsScanServicesOpen { get; set; }

        public ObservableCollection<ServerInfoViewModel> ResolvedServices { get; set; }

        /// <summary>
        /// Setting this re-queries the commands, which is what enables SelectBroadcastCommand once
        /// an entry is picked.
        /// </summary>
        public ServerInfoViewModel SelectedBrodcast
        {
            get => _selectedBroadCast;
            set
            {
                _selectedBroadCast = value;
                InvalidateCommands();
            }
        }

        /// <summary>
        /// ScanServicesCommand is disabled while either a scan or an add is loading;
        /// SelectBroadcastCommand needs a picked entry.
        /// </summary>
        private void InitScanCommands()
        {
            ScanServicesCommand =
                new DelegateCommand(ScanServices,
                    () => ScanVisualState != MessageWindowVisualState.LoadingData && VisualState != MessageWindowVisualState.LoadingData);

            CloseScanServicesPopupCommand = new DelegateCommand(() =>
            {
                IsScanServicesOpen = false;
                RaisePropertyChanged(nameof(IsScanServicesOpen));
            });

            SelectBroadcastCommand = new DelegateCommand(SelectBroadcast, () => SelectedBrodcast != null);
        }

        /// <summary>
        /// Copies the picked service into the address fields, choosing https or http from the
        /// broadcast, then closes the scan popup.
        /// </summary>
        private void SelectBroadcast()
        {
            if (SelectedBrodcast != null)
            {
                URLPrefix = SelectedBrodcast.IsHttps ? ConnectionType.https : ConnectionType.http;
                URL = SelectedBrodcast.GetURLWithPort();
                IsScanServicesOpen = false;
                RaisePropertyChanged(nameof(IsScanServicesOpen));
            }
        }

        /// <summary>
        /// Any exception from re-querying command state is discarded, so it cannot break the scan
        /// or selection flow that calls this.
        /// </summary>
        private void InvalidateCommands()
        {
            try
            {
                SelectBroadcastCommand.RaiseCanExecuteChanged();
                ScanServicesCommand.RaiseCanExecuteChanged();
                CloseScanServicesPopupCommand.RaiseCanExecuteChanged();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Runs as async void from the command; exceptions are caught here and shown through
        /// VisualState and NotificationMessage, since nothing awaits this method.
        /// </summary>
        private async void ScanServices()
        {
            try
            {
                // Clearing the selection and old results first means SelectBroadcastCommand is
                // disabled while the new scan runs.
                SelectedBrodcast = null;
                ResolvedServices.Clear();
                ScanVisualState = MessageWindowVisualState.LoadingData;
                ScanNotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_ScanForServices", "Scan for services...");

                if (!IsScanServicesOpen)
                {
                    IsScanServicesOpen = true;
                    RaisePropertyChanged(nameof(IsScanServicesOpen));
                }

                ShowListOfResolvedServices = false;
                RaisePropertyChanged(nameof(ShowListOfResolvedServices));
                InvalidateCommands();

                // The network scan runs on the thread pool so the UI stays responsive; its errors
                // are logged rather than thrown.
                List<ServerBrodcastResponse> res = await Task.Run(() =>
                {
                    return NetworkUtils.ScanNetworks((msg) => { UILoggerUtils.LogError(msg, false); }, NetworkUtils.BROADCAST_RECIVE_PORT, 3000);
                });

                // Host names already used, under the parent for a remote add or overall for a root
                // add, are hidden from the results.
                HashSet<string> usedHostNames;
                if (_parentServerKey != null)
                {
                    usedHostNames = await _dataService.GetUsedHostNamesOfParentServer(_parentServerKey.Value);
                }
                else
                {
                    usedHostNames = _dataService.GetUsedHostNames();
                }

                foreach (ServerBrodcastResponse serverBroadcast in res)
                {
                    if (!string.IsNullOrEmpty(serverBroadcast.HostName))
                    {
                        // Names are compared in lower case, so the used-names set must hold
                        // lower-case names for the filter to match.
                        if (!usedHostNames.Contains(serverBroadcast.HostName.ToLower()))
                        {
                            ServerInfoViewModel serverInfoViewModel = new ServerInfoViewModel(serverBroadcast);
                            ResolvedServices.Add(serverInfoViewModel);
                        }
                    }
                    else
                    {
                        ServerInfoViewModel serverInfoViewModel = new ServerInfoViewModel(serverBroadcast);
                        ResolvedServices.Add(serverInfoViewModel);
                    }
                }

                ShowListOfResolvedServices = true;
                RaisePropertyChanged(nameof(ShowListOfResolvedServices));

                ScanVisualState = MessageWindowVisualState.NotificationsHidden;
                InvalidateCommands();
            }
            catch (Exception e)
            {
                VisualState = MessageWindowVisualState.Fail;
                NotificationMessage = e.Message;
                UILoggerUtils.LogException(e, false);
            }
        }


        /// <summary>
        /// Sets _url directly to bypass the URL setter's normalisation; URL starts as localhost
        /// over https and stay-logged-in defaults to true.
        /// </summary>
        public AddServerViewModel(IDataService dataService, IEventAggregator eventAgregater, IConfigurationService service, ServerCompositeKey? parentServerKey)
        {
            _parentServerKey = parentServerKey;
            _dataService = dataService;
            _service = service;
            _url = DEFAULT_ADRESS;
            URLPrefix = ConnectionType.https;

            IsStayLoggedIn = true;

            _watermarkTextUserName = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_UsernamePattern", "User name");
            // The SelectedAuthentication setter may overwrite the watermark assigned just above
            // and clear Password, depending on the default type.
            SelectedAuthentication = FENROBEXClientWorkspace.Instance.DefaultAuthenticationTypeSetting;

            _dispatcher = Dispatcher.CurrentDispatcher;

            _cancellationTokenSource = new CancellationTokenSource();

            _eventAgregater = eventAgregater;

            // IsRootServer also gates IsAuthoTypeEnable, so the authentication type can be changed
            // only for a root server.
            IsRootServer = parentServerKey == null;

            AddServerCommand = new DelegateCommand(AddServer);

            ResolvedServices = new ObservableCollection<ServerInfoViewModel>();
            // While an add is loading, cancel also signals the token; otherwise it just closes the
            // dialog.
            CancelCommand = new DelegateCommand(() =>
            {
                if(VisualState == MessageWindowVisualState.LoadingData)
                    Cancel();
                else
                    Close();
            });

            InitScanCommands();
        }
        /// <summary>
        /// Computed rather than stored, so callers raise its change notification by name after each
        /// change of VisualState.
        /// </summary>
        public bool IsAuthoTypeEnable
        {
            get { return VisualState != MessageWindowVisualState.LoadingData && IsRootServer == true; }
        }

        public string UserName { get; set; }
                                             
        public string WatermarkTextUserName
        {
            get { return _watermarkTextUserName; }
            set { _watermarkTextUserName = value; RaisePropertyChanged("WatermarkTextUserName"); }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; RaisePropertyChanged("Password"); }
        }

        public ConnectionType URLPrefix { get; set; }

        public bool IsRootServer { get; set; }

        /// <summary>
        /// Strips a known prefix and anything from the first '/' onward. Example: setting
        /// "server:8080/abc" stores "server:8080". The value must not be null, because
        /// RemovePrefixIfExists runs outside the try.
        /// </summary>
        public string URL
        {
            get { return _url; }
            set
            {
                _url = RemovePrefixIfExists(value);
                // Failures while cutting at the slash are ignored and leave the prefix-stripped
                // value in place.
                try
                {
                    _url = RemoveSlashIfExists(_url);
                }
                catch (Exception e)
                {
                }
                RaisePropertyChanged("URL");
            }
        }

        /// <summary>
        /// Called only from the URL setter after _url has already been set to the same text as url,
        /// which is why it can index _url.
        /// </summary>
        private string RemoveSlashIfExists(string url)
        {
            if (url.Contains('/'))
            {
                var charLocation = _url.IndexOf('/');
                url = url.Substring(0, charLocation);
                return url;
            }
            return _url;
        }

        public IEnumerable<ConnectionAddress> LastConnections
        {
            get { return FENROBEXClientWorkspace.Instance.GetLastConnections(); }
        }

        /// <summary>
        /// The prefix is assigned before URL so that the URL setter strips any prefix text from the
        /// stored address; only URLPrefix needs an explicit notification here.
        /// </summary>
        public ConnectionAddress SelectedConnection
        {
            get { return _selectedConnectionAdress; }
            set
            {
                _selectedConnectionAdress = value;
                URLPrefix = _selectedConnectionAdress.PrefixURL;
                URL = value.URL;
                RaisePropertyChanged("URLPrefix");
            }
        }

        public IEnumerable<ValueAndDescription> ConnectionTypes
        {
            get
            { return EnumHelper.GetAllValuesAndDescriptions<ConnectionType>(); }
        }


        /// <summary>
        /// Only DOMAIN and PqscadaUser update the user-name watermark and clear the password; any
        /// other type keeps both as they are.
        /// </summary>
        public AuthenticationType SelectedAuthentication
        {
            get
            {
                return _selectedAuthentication;
            }
            set
            {
                _selectedAuthentication = value;


                if (_selectedAuthentication== AuthenticationType.DOMAIN)
                {
                    string pattern = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_DomainPattern", "Domain\\User name");
                    WatermarkTextUserName = pattern;
                    Password = string.Empty;
                }
                else
                {
                    if (_selectedAuthentication == AuthenticationType.PqscadaUser)
                    {
                        string pattern = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_UsernamePattern", "User name");
                        WatermarkTextUserName = pattern;
                        Password = string.Empty;
                    }
                }
                RaisePropertyChanged(new string[] { "SelectedAuthentication", "WatermarkTextUserName" });
            }
        }

        public IEnumerable<ValueAndDescription> AuthenticationTypes
        {
            get
            { return EnumHelper.GetAllValuesAndDescriptions<AuthenticationType>(); }
        }

        public bool IsStayLoggedIn
        {
            get { return _isStayLoggedIn; }
            set { _isStayLoggedIn = value; RaisePropertyChanged("IsStayLoggedIn"); }
        }


        public string NotificationMessage
        {
            get { return _notificationMessage; }
            private set { _notificationMessage = value; RaisePropertyChanged("NotificationMessage"); }
        }


        public MessageWindowVisualState VisualState
        {
            get { return _visualState; }
            private set { _visualState = value; RaisePropertyChanged("VisualState"); }
        }


        public ICommand AddServerCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Validates first and returns with a failure message on bad input. It then normalises the
        /// address through GetPath, which may rewrite URL and URLPrefix. After showing the loading
        /// state and saving the address to the recent list, it runs the add on a thread-pool
        /// thread.
        /// </summary>
        public void AddServer()
        {
            if (!CheckUserNameAndPassword()) return;

            ConnectionAddress fullPathURL = GetPath();
            VisualState = MessageWindowVisualState.LoadingData;

            string connecting = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_ConnectingTo", "Connecting to");
            NotificationMessage = connecting + " " + GetHostName();
            RaisePropertyChanged("IsAuthoTypeEnable");
            // Runs after GetPath, so the saved address is already trimmed and its prefix has been
            // moved into URLPrefix.
            SaveConnectionAdress();
            ThreadPool.QueueUserWorkItem(async (object o) =>
            {
                FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> addResult;
                try
                {
                    // Credentials are encrypted with TripleDES before being placed in
                    // ServerSettings; the plain values stay only in UserName and Password.
                    string username = Encryption.EncryptWithTripleDES(UserName);
                    string password = Encryption.EncryptWithTripleDES(Password);

                    ServerSettings serverSettings = new ServerSettings(null, fullPathURL.ToString(), new Credentials(username, password), _parentServerKey, ConnectionState.DISCONNECTED, false, null);

                    if (_parentServerKey == null)
                    {
                        // The root add is the only call given the cancellation token and the
                        // stay-logged-in flag.
                        addResult = await _dataService.AddRootServer(serverSettings, _cancellationTokenSource.Token, false, _isStayLoggedIn);
                    }
                    else
                    {
                    addResult = await _dataService.AddRemoteServer(serverSettings);
                    // A remote add can fail validation because the parent does not yet trust the
                    // peer's certificate; in that case the response carries the full certificate
                    // string.
                    if (addResult.ResponseStatus == PQZStatus.VALIDATION_FAILED &&
                        addResult.Response != null && addResult.Response.TryGetConfigurationValue(
                            StandardConfigurationEnum.PEER_TO_PEER_CERTIFICATE,
                            out string fullCertificateStr))
                    {
                        CertificateObj certificateObj = CertificateUtility.GetCertificateFromFullString(fullCertificateStr);
                        CertificateValidationArgs args = new CertificateValidationArgs() {CertificateObj = certificateObj};
                        // Approved is read as soon as Publish returns, so a subscriber must decide
                        // before returning for the approval to take effect.
                        _eventAgregater.GetEvent<CertificateValidationEvent>().Publish(args);
                        if (args.Approved)
                        {
                                ConfigurationParameterAndValueContainer container =
                                    new ConfigurationParameterAndValueContainer();

                                container.AddParamWithValue(StandardConfigurationEnum.PEER_TO_PEER_CERTIFICATE, fullCertificateStr);

                                // After approval, the certificate is sent to the parent as a
                                // DATA_VALIDATION operation, and the add is retried only if the
                                // parent answers OK; otherwise that status becomes the result.
                                Tuple<PQZStatus, ConfigurationParameterAndValueContainer> res =
                                    await _service.SendOperation(_parentServerKey.Value, OperationType.DATA_VALIDATION,
                                        container);
                                if (res.Item1==PQZStatus.OK)
                                    addResult = await _dataService.AddRemoteServer(serverSettings);
                                else
                                    addResult = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(new ConfigurationParameterAndValueContainer(), res.Item1);
                        }
                    }

                    // The parent server is refreshed after every remote attempt, whether it
                    // succeeded or not.
                    await _dataService.InvokeServerRefreshAsync(_parentServerKey.Value);
                  }
                }
                catch (Exception e)
                {
                    // Any exception in the add path, including cancellation of the root add, is
                    // reported to the user as INVALID_URL.
                    addResult = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.INVALID_URL);
                }

                // Results are marshalled back to the dispatcher thread because the callback
                // changes bound properties and may close the window.
                _dispatcher.Invoke(new Action<PQZStatus>(OnAddServerCallback), addResult.ResponseStatus);
            });
        }

        /// <summary>
        /// Checks in order: user name present, password present, then format by type. A PqscadaUser
        /// name must not be a domain-style name, and every other type requires one. Each failure
        /// sets Fail plus a message and returns false without throwing.
        /// </summary>
        public bool CheckUserNameAndPassword()
        {
            bool isValid = true;

            if (string.IsNullOrEmpty(UserName))
            {
                VisualState = MessageWindowVisualState.Fail;
                NotificationMessage = EnumHelper.Description(PQZStatus.MISSING_USER_NAME);
                isValid = false;
            }
            else if (string.IsNullOrEmpty(Password))
            {
                VisualState = MessageWindowVisualState.Fail;
                NotificationMessage = EnumHelper.Description(PQZStatus.MISSING_PASSWORD);
                isValid = false;
            }
            else if (_selectedAuthentication == AuthenticationType.PqscadaUser)
            {
                if (PermissionUtils.IsDomainUserGroup(UserName))
                {
                    VisualState = MessageWindowVisualState.Fail;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_UsernamePattern_ContainsInvalidCharacters", "'User name' field contains invalid character") + ": '\\'";
                    isValid = false;
                }
            }
            else
            {
                if (!PermissionUtils.IsDomainUserGroup(UserName))
                {
                    VisualState = MessageWindowVisualState.Fail;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddServerDialog_DomainPattern_IncorrectUsernameFormat", "Incorrect User name format: 'Domain\\User name'");
                    isValid = false;
                }
            }

            return isValid;
        }


        /// <summary>
        /// Runs on the UI thread. OK hides notifications and closes the dialog; any other status
        /// shows Fail with the status description.
        /// </summary>
        private void OnAddServerCallback(PQZStatus status)
        {
            if (status == PQZStatus.OK)
            {
                VisualState = MessageWindowVisualState.NotificationsHidden;
                Close();
            }
            else
            {
                VisualState = MessageWindowVisualState.Fail;

                switch (status)
                {
                    case PQZStatus.INVALID_URL:
                        // Calls GetPath again to display the address that was tried, which
                        // re-normalises URL and URLPrefix as a side effect.
                        NotificationMessage = EnumHelper.Description(status) + " " + GetPath().ToString();
                        break;
                    case PQZStatus.PATH_NOT_SET:
                    case PQZStatus.INVALID_AUTHENTICATION_TYPE:
                    case PQZStatus.INVALID_SERVER_PATH:
                    case PQZStatus.SERVER_NOT_EXISTS:
                    case PQZStatus.SERVER_SERVICES_DISABLED: 
                    case PQZStatus.MISSING_USER_NAME:
                    case PQZStatus.MISSING_PASSWORD:
                        NotificationMessage = EnumHelper.Description(status);
                        break;
                    default:
                        NotificationMessage = EnumHelper.Description(status);
                        break;
                }

            }
            RaisePropertyChanged("IsAuthoTypeEnable");
        }

        /// <summary>
        /// Removes only the first occurrence of the first ConnectionType description found in the
        /// text, then stops, so at most one prefix is stripped.
        /// </summary>
        private string RemovePrefixIfExists(string urlWithPrefix)
        {
            string urlWithoutPrefix = urlWithPrefix;
            foreach (var item in EnumHelper.GetAllValuesAndDescriptions<ConnectionType>())
            {
                string currentDescription = item.Description;
                if (urlWithPrefix.Contains(currentDescription))
                {
                    urlWithoutPrefix = urlWithPrefix.Remove(urlWithPrefix.IndexOf(currentDescription), currentDescription.Length);
                    break;
                }
            }
            return urlWithoutPrefix;
        }

        /// <summary>
        /// Produces the host text shown in the "Connecting to" message by dropping prefix text
        /// still present in URL.
        /// </summary>
        private string GetHostName()
        {
            string urlWithoutPrefix = URL;
            if (urlWithoutPrefix.Contains(EnumHelper.Description(ConnectionType.http)))
            {
                urlWithoutPrefix = urlWithoutPrefix.Replace(EnumHelper.Description(ConnectionType.http), "");
            }
            else if (URL.Contains(EnumHelper.Description(ConnectionType.http)))
            {
                urlWithoutPrefix = urlWithoutPrefix.Replace(EnumHelper.Description(ConnectionType.https), "");
            }
            return urlWithoutPrefix;
        }

        /// <summary>
        /// Moves any prefix text found in URL into URLPrefix and trims spaces from URL. It then
        /// appends "/FENROBEX5" when it is absent. Example: URL "srv:443" with https gives an
        /// address of https plus "srv:443/FENROBEX5". It writes back to URL and URLPrefix, so each
        /// call changes the bound fields.
        /// </summary>
        protected ConnectionAddress GetPath()
        {
            // Computed before URLPrefix may be reassigned below and not used afterwards.
            string prefixURL = EnumHelper.Description(this.URLPrefix);
            if (URL.Contains(EnumHelper.Description(ConnectionType.http)))
            {
                URL = URL.Replace(EnumHelper.Description(ConnectionType.http), "");
                URLPrefix = ConnectionType.http;
            }
            else if (URL.Contains(EnumHelper.Description(ConnectionType.https)))
            {
                URL = URL.Replace(EnumHelper.Description(ConnectionType.https), "");
                URLPrefix = ConnectionType.https;
            }

            string completeURL = string.Empty;
            URL = URL.Trim(' ');
            if (!URL.Contains("/FENROBEX5"))
            {
                completeURL = URL + "/FENROBEX5";
            }

            return new ConnectionAddress(URLPrefix, completeURL);
        }

        /// <summary>
        /// Stores the current prefix and URL in the workspace's recent connections and notifies so
        /// the LastConnections list is re-read.
        /// </summary>
        private void SaveConnectionAdress()
        {
            FENROBEXClientWorkspace.Instance.SaveConnection(URLPrefix, URL);
            RaisePropertyChanged("LastConnections");
        }


        #region ICloseWindowViewModel


        /// <summary>
        /// Raised by Close with a null sender; the view is expected to close the window when it
        /// fires.
        /// </summary>
        public event EventHandler RequestClose;
        public bool CanClose 
        { get { return true; } }


        /// <summary>
        /// Signals the token before closing, so a pending root add sees cancellation; its result
        /// callback may still run after the dialog has closed.
        /// </summary>
        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
            Close();
        }

        protected void Close()
        {
            if (RequestClose != null) RequestClose.Invoke(null, EventArgs.Empty);
        }


        #endregion ICloseWindowViewModel


        #region IInvokeFormOnEnterKeyViewModel Members

        /// <summary>
        /// Blocks the Enter key from starting a second add while one is loading.
        /// </summary>
        public bool CanInvoke
        {
            get { return VisualState != MessageWindowVisualState.LoadingData; }
        }

        public void Invoke()
        {
            this.AddServer();
        }

        #endregion
    }
}
