/*
 * Loads, edits and reports the server communication settings: the HTTP or HTTPS connection with
 * its ports and certificate, the whitelist of certificates accepted for remote connections, and
 * the stored SSH fingerprints. LoadConfigurationImpl fetches the values through
 * ConfigurationService, and ParseResponse writes them into both the current fields and the
 * matching _old fields. StartRefresh repeats that parse every 15 seconds. Edits change only the
 * current fields, while a collection handler records certificates added to or removed from
 * ServerCertificates. IsConfigurationChanged and GetUpdatedValues compare current values with the
 * baseline, and ApplyNewValues makes the current values the new baseline after a save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.License;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Translator;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Services;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// Settings group view model that also carries per-property validation messages through
    /// IDataErrorInfo for the two port text boxes.
    /// </summary>
    public class ServerCommunicationViewModule : DynamicLoadedConfigurationGroupBase, IDataErrorInfo
    {
        public ServerCommunicationViewModule(BaseDataSourceConfiguration configuration, Dispatcher dispatcher)
            : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_Title_Communication", "Server communication"), dispatcher)
        {
            // The tracking sets and collections are created before the try block. The collection
            // handler and later methods can then rely on them even if the service lookups below
            // throw.
            _deletedCertificates = new HashSet<CertificateObj>();
            _addedCertificates = new HashSet<CertificateObj>();
            AvailableCertificates = new List<CertificateViewModel>();
            // Turns off the base class refresh on selection for this group; periodic updates come
            // from StartRefresh instead.
            base.SupportRefreshOnSelection = false;
            CleanSSHFingerprints = false;
            ServerCertificates = new System.Collections.ObjectModel.ObservableCollection<CertificateObj>();
            // Subscribed before any load, so every later Add or Remove on ServerCertificates is
            // tracked unless _inLoad is set.
            ServerCertificates.CollectionChanged += RemoteCertificates_CollectionChanged;
            SSHCertificates = new System.Collections.ObjectModel.ObservableCollection<string>();

            try 
            {
                var dc = ServiceLocator.Current.GetInstance<IDialogController>();
                _dialog = dc;
                var s = ConfigurationService.GetServer(configuration.ServerKey);
                // HTTP settings are offered only when the server's license type is CLIENT_SERVER.
                SupportHttp = s.LicenseType == FENROBEXLicenseType.CLIENT_SERVER;
                if (s.GetVersion().Build > 2)
                {
                    SupportFtpCertificate = true;
                }
                // Lets the user pick a .cer or .pem file. A file larger than MAX_CERT_SIZE (10240
                // bytes) is rejected with a message, and otherwise FTPCertificateName is raised so
                // bindings re-read it.
                ChooseCertificateCommand = new DelegateCommand(() =>
                {
                    try 
                    {
                        var fs = new System.Collections.Generic.List<string>() { "cer", "pem" };
                        var result = dc.SelectFile(fs, TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfiguration_FTP_Client_Certificate_File_Type", "Certificates and private key files"));
                        if (!string.IsNullOrEmpty(result))
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(result);
                            if (fi.Length > MAX_CERT_SIZE)
                            {
                                dc.ShowMessage("Cerificate", "The file is too big");
                            }
                            else
                            {
                                base.RaisePropertyChanged("FTPCertificateName");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e);
                    }
                });

                // Removing the item raises a Remove event, and
                // RemoteCertificates_CollectionChanged records it as a deletion and marks the
                // certificates as changed.
                DeleteCertificateCommand = new DelegateCommand<CertificateObj>((a) =>
                {
                    try 
                    {
                        ServerCertificates.Remove(a);

                    }
                    catch (Exception ex)
                    {
                    }
                });

                // A null result from AddCertificateObject is ignored. A non-null certificate is
                // added to the collection, and the Add event records it in _addedCertificates.
                AddCertificateCommand = new DelegateCommand(() => {
                    try
                    {
                        CertificateObj c = ServiceLocator.Current.GetInstance<ISystemController>().AddCertificateObject();
                        if (c != null)
                        {
                            ServerCertificates.Add(c);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                });

                ClearWhiteListCommand = new DelegateCommand(() =>
                {
                    try
                    {
                        // Clear raises a Reset action, which the collection handler does not
                        // record, so the cleared items are added to the deleted set and the flag
                        // is set here.
                        _deletedCertificates.UnionWith(ServerCertificates);
                        ServerCertificates.Clear();
                        _certificatesChanged = true;
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e);
                    }
                });
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Records edits to the whitelist so GetUpdatedValues can send only the additions and
        /// deletions. Events raised while _inLoad is true are ignored, so certificates filled in
        /// from the server are not counted as new.
        /// </summary>
        private void RemoteCertificates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_inLoad)
                return;
            try 
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            // Only the first new item is read. This matches the single-item Add
                            // calls used in this class.
                            _addedCertificates.Add(e.NewItems[0] as CertificateObj);
                            _certificatesChanged = true;
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            _certificatesChanged = true;
                            // Every removed item is recorded, because a Remove event may carry
                            // more than one old item.
                            foreach (var i in e.OldItems)
                            {
                                _deletedCertificates.Add(i as CertificateObj);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        public ICommand DeleteCertificateCommand { get; private set; }

        public ICommand ClearWhiteListCommand { get; private set; }

        public ICommand AddCertificateCommand { get; private set; }

        public bool SupportFtpCertificate { get; set; }

        public bool SupportHttp { get; set; }

        /// <summary>
        /// Numeric port currently in effect for HTTP. It follows _httpPortStr only when that text
        /// parses to a positive number.
        /// </summary>
        private int _httpPort;

        private int _httpsPort;

        /// <summary>
        /// Raw text bound to the port box. Validation and HasInvalidValues read it separately from
        /// the numeric field.
        /// </summary>
        private string _httpPortStr;

        private string _httpsPortStr;

        /// <summary>
        /// Current connection type. ParseResponse resets it to http and then sets it to https when
        /// the server reports SSL.
        /// </summary>
        private ConnectionType _cType;

        private CertificateViewModel _selectedCertificate;

        // If we change properties.
        private int _oldhttpPort;

        /// <summary>
        /// Baseline values for the HTTPS port, connection type and certificate. IsConnectionChanged
        /// compares them with the current fields, and GetUpdatedValues sends them as the values to
        /// restore.
        /// </summary>
        private int _oldhttpsPort;

        /// <summary>
        /// Set by certificate Add or Remove events and by ClearWhiteListCommand. Cleared only by
        /// ApplyNewValues.
        /// </summary>
        private bool _certificatesChanged;

        private bool _cleanSSHFingerprints;

        private ConnectionType _oldcType;

        /// <summary>
        /// True while the loader fills ServerCertificates on the dispatcher, so the collection
        /// handler skips those events.
        /// </summary>
        private bool _inLoad;

        private CertificateViewModel _oldselectedCertificate;

        private IDialogController _dialog;

        /// <summary>
        /// Upper file size limit in bytes (10 * 1024 = 10240) for a certificate picked with
        /// ChooseCertificateCommand.
        /// </summary>
        private const int MAX_CERT_SIZE = 10 * 1024;

        /// <summary>
        /// Highest port number accepted by validation and by HasInvalidValues.
        /// </summary>
        private const int MAX_VALID_PORT = 65535;

        /// <summary>
        /// Certificates removed since the last ApplyNewValues. GetUpdatedValues sends them as
        /// DeletedCertificates. Being a HashSet, a certificate removed twice is listed once.
        /// </summary>
        private HashSet<CertificateObj> _deletedCertificates;

        /// <summary>
        /// Certificates added since the last ApplyNewValues, sent as NewCertificates.
        /// </summary>
        private HashSet<CertificateObj> _addedCertificates;

        public int HttpPort 
        {
            get { return _httpPort; }
            set
            {
                _httpPort = value;
            }
        }

        public int HttpsPort 
        {
            get { return _httpsPort; }
            set
            {
                _httpsPort = value;
            }
        }

        /// <summary>
        /// Stores the text as typed, but updates _httpPort only when it parses to a number above
        /// zero. For example, "8080" sets the port to 8080, while "0" or "abc" leave the previous
        /// port in place. "70000" is stored as 70000, which HasInvalidValues then rejects.
        /// </summary>
        public string HttpPortStr
        {
            get { return _httpPortStr; }
            set 
            {
                _httpPortStr = value;
                int newValue = 0;
                if (int.TryParse(_httpPortStr, out newValue))
                {
                    if (newValue > 0)
                    {
                        _httpPort = newValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as HttpPortStr, applied to the HTTPS port.
        /// </summary>
        public string HttpsPortStr
        {
            get { return _httpsPortStr; }
            set 
            {
                _httpsPortStr = value;
                int newValue = 0;
                if (int.TryParse(_httpsPortStr, out newValue))
                {
                    if (newValue > 0)
                    {
                        _httpsPort = newValue;
                    }
                }
            }
        }

        public ObservableCollection<CertificateObj> ServerCertificates { get; set; }

        public ObservableCollection<string> SSHCertificates { get; set; }

        public DelegateCommand ChooseCertificateCommand { get; set; }

        public ConnectionType Connection 
        {
            get { return _cType; }
            set 
            {
                _cType = value;
            }
        }

        /// <summary>
        /// A new list holding the two selectable types is built on each read.
        /// </summary>
        public IEnumerable<ConnectionType> AvailableConnections 
        {
            get 
            { 
                return new List<ConnectionType>() 
                { 
                    ConnectionType.http, 
                    ConnectionType.https 
                }; 
            }
        }

        /// <summary>
        /// Filled by ParseResponse from the server's AVAILABLE_CERTIFICATES value. It is a plain
        /// List, so bindings see changes only through the property notifications raised there.
        /// </summary>
        public List<CertificateViewModel> AvailableCertificates { get; set; }

        public CertificateViewModel SelectedCertificate
        {
            get { return _selectedCertificate; }
            set 
            {
                _selectedCertificate = value;
            }
        }


        /// <summary>
        /// Setting this to true alone is enough for IsConfigurationChanged to report a change.
        /// GetUpdatedValues then sends an empty STD_SSH_FINGERPRINTS value.
        /// </summary>
        public bool CleanSSHFingerprints 
        {
            get { return _cleanSSHFingerprints; }
            set 
            {
                _cleanSSHFingerprints = value;
                base.RaisePropertyChanged("CleanSSHFingerprints");
            }
        }

        /// <summary>
        /// Object-level error text for IDataErrorInfo. Null means only per-property errors are
        /// reported.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// IDataErrorInfo lookup that returns a translated message for the two port text
        /// properties, or null when the text is accepted or the property is not one of them. The
        /// text is parsed here rather than read from the numeric field, so the message reflects
        /// what the user typed.
        /// </summary>
        public string this[string columnName]
        {
            get 
            {
                string result = null;
                switch (columnName)
                {
                    case "HttpsPortStr":
                        {
                            if (string.IsNullOrEmpty(_httpsPortStr))
                            {
                                result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                            }
                            int httpsPort = 0;
                            if (!int.TryParse(_httpsPortStr, out httpsPort))
                            {
                                result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                            }
                            else
                            {
                                if (httpsPort < 0)
                                {
                                    result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                                }
                                else if (httpsPort < 0 || httpsPort > MAX_VALID_PORT)
                                {
                                    result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange", "Value isn't in the valid range");
                                }
                            }
                            break;
                        }
                    case "HttpPortStr":
                        {
                            if (string.IsNullOrEmpty(_httpPortStr))
                            {
                                result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                            }
                            int httpPort = 0;
                            if (!int.TryParse(_httpPortStr, out httpPort))
                            {
                                result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                            }
                            else
                            {
                                if (httpPort < 0)
                                {
                                    result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than 0");
                                }
                                else if (httpPort < 0 || httpPort > MAX_VALID_PORT)
                                {
                                    result = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueIsNotInRange", "Value isn't in the valid range");
                                }
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                return result;
            }
        }

        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            Server server = ConfigurationService.GetServer(dsConf.ServerKey);
            if (server != null)
            {
                if (server.GetVersion() > new Version(1, 0, 4, 29))
                {
                    // Both values are requested in one call using their standard parameter
                    // definitions.
                    var res = await ConfigurationService.GetInstantConfigurations(base.Configuration.ServerKey, new List<ConfigurationParameterBase>() 
                    { 
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.REMOTE_CONNECTION_WHITELIST_CERTIFICATES), 
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SSH_FINGERPRINTS) 
                    });
                    if (res.ResponseStatus == PQZStatus.OK)
                    {
                        try
                        {
                            if (res.Response != null)
                            {
                                List<CertificateObj> certs = new List<CertificateObj>();

                                ListValuesContainer<string> allowedCertificates = null;
                                if (res.Response.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.REMOTE_CONNECTION_WHITELIST_CERTIFICATES, out allowedCertificates))
                                {
                                    // Each whitelist entry is parsed on its own. An entry that
                                    // throws while parsing is skipped, so the rest still load.
                                    foreach (string item in allowedCertificates)
                                    {
                                        try
                                        {
                                            CertificateObj c = CertificateUtility.GetCertificateFromFullString(item);
                                            certs.Add(c);
                                        }
                                        catch (Exception e)
                                        {

                                        }
                                    }
                                }

                                string fps = string.Empty;
                                List<string> fingerprints = new List<string>();
                                if (res.Response.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_SSH_FINGERPRINTS, out fps) && !string.IsNullOrEmpty(fps)) 
                                {
                                    try 
                                    {
                                        // The fingerprints are stored as one string separated by
                                        // ';', and each part becomes one entry. For example, "a;b"
                                        // gives two entries.
                                        string[] parts = fps.Split(new char[] { ';' });
                                        if (parts != null && parts.Count() > 0)
                                        {
                                            foreach (var s in parts)
                                            {
                                                fingerprints.Add(s);
                                            }
                                        }
                                    }
                                    catch (Exception ex) 
                                    {
                                    }
                                }

                                // The observable collections are changed on the dispatcher's
                                // thread. _inLoad is raised around the changes so the collection
                                // handler does not count loaded certificates as user additions.
                                base.Dispatcher.Invoke(() => 
                                {
                                    try
                                    {
                                        _inLoad = true;
                                        // ServerCertificates is replaced only when at least one
                                        // certificate was parsed. An empty result leaves the
                                        // current list as it is.
                                        if (certs.Count > 0) 
                                        {
                                            ServerCertificates.Clear();
                                            foreach (var item in certs)
                                            {
                                                ServerCertificates.Add(item);
                                            }
                                        }

                                        if (fingerprints.Count > 0) 
                                        {
                                            // Fingerprints are appended to SSHCertificates without
                                            // clearing it first.
                                            foreach (var item in fingerprints)
                                            {
                                                SSHCertificates.Add(item);
                                            }
                                        }
                                        _inLoad = false;
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }

            var configurations = await ConfigurationService.GetConfiguration(dsConf);
            if (configurations.ResponseStatus == PQZStatus.OK)
            {
                this.ParseResponse(configurations);
            }
            else
            {
                // A failed fetch puts the group into the error state and shows the status
                // description.
                base.VisualState = WizardVisualState.ERROR;
                base.NotificationMessage = configurations.ResponseStatus.Description();
            }
        }

        /// <summary>
        /// Copies the server's communication settings into the view model. Each value found is
        /// written to both the current field and its _old baseline, so right after a parse
        /// IsConnectionChanged reports no change. All of this, including ports and certificates,
        /// happens only when REMOTE_CONNECTION_SSL is present in the response.
        /// </summary>
        private void ParseResponse(FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>> res) 
        {
            var configurationValues = res.Response;
            // The response items are gathered into a container so each setting can be looked up by
            // its standard key.
            ConfigurationParameterAndValueContainer c = new ConfigurationParameterAndValueContainer();
            _cType = ConnectionType.http;
            foreach (var notUpdatedValue in configurationValues)
            {
                c.Add(notUpdatedValue.ConfigurationParameter, notUpdatedValue.ConfigurationValue);
            }

            bool secure = false;
            if (c.TryGetConfigurationValue<bool>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL, out secure)) 
            {
                if (secure)
                {
                    _cType = ConnectionType.https;
                    // _oldcType is written only for the SSL case. When SSL is false, the baseline
                    // keeps its previous value, which is http until set otherwise.
                    _oldcType = ConnectionType.https;
                }

                int outHttpPort = 0;
                if (c.TryGetConfigurationValue<int>(StandardConfigurationEnum.REMOTE_CONNECTION_PORT, out outHttpPort)) 
                {
                    _httpPort = outHttpPort;
                    _oldhttpPort = outHttpPort;
                    _httpPortStr = _httpPort.ToString();
                }

                int httpsPort = 0;
                if (c.TryGetConfigurationValue<int>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL_PORT, out httpsPort))
                {
                    _httpsPort = httpsPort;
                    _oldhttpsPort = httpsPort;
                    _httpsPortStr = _httpsPort.ToString();
                }

                CertificateObj selectedCertificate = null;
                string recentlySelectedCertificate = null;
                if (c.TryGetConfigurationValue<String>(StandardConfigurationEnum.RECENTLY_SELECTED_CERTIFICATE, out recentlySelectedCertificate))
                {
                    // The recently selected certificate is parsed so its thumbprint can be matched
                    // against the available list below.
                    selectedCertificate = CertificateUtility.GetCertificateFromString(recentlySelectedCertificate);
                }

                // AvailableCertificates is cleared and filled through the dispatcher so the bound
                // list changes on the dispatcher's thread.
                base.Dispatcher.Invoke(() =>
                {
                    AvailableCertificates.Clear();
                });

                ListValuesContainer<String> certificates;
                if (c.TryGetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationEnum.AVAILABLE_CERTIFICATES, out certificates))
                {
                    foreach (string item in certificates)
                    {
                        var cert = CertificateUtility.GetCertificateFromString(item);
                        if (cert != null)
                        {
                            
                            CertificateViewModel vm = new CertificateViewModel(cert.Name, cert.Thumbprint);
                            base.Dispatcher.Invoke(() => 
                            {
                                AvailableCertificates.Add(vm);   
                            });

                            if (selectedCertificate != null)
                            {
                                // The matching entry becomes both the current and the baseline
                                // selection. This happens only when a recently selected
                                // certificate was stored.
                                if (vm.Code == selectedCertificate.Thumbprint)
                                {
                                    _selectedCertificate = vm;
                                    _oldselectedCertificate = vm;
                                }
                            }
                        }
                    }
                }

                // A single call notifies all the bound properties whose backing fields were set
                // directly above.
                this.RaisePropertyChanged("HttpsPortStr", "HttpPortStr", "Connection", "SelectedCertificate", "FTPCertificateName");
            }
        }

        /// <summary>
        /// Polls the general communication settings every 15 seconds until cancelled. Each
        /// successful response goes through ParseResponse, which overwrites both the current and
        /// the baseline fields.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                await Task.Delay(15000);

                // Cancellation is checked after the delay and again after the request returns, so
                // a response that arrives after cancellation is not applied. The delay itself does
                // not observe the token, so stopping can take up to 15 seconds.
                if (ct.IsCancellationRequested)
                    break;
                try
                {
                    var res = await ConfigurationService.GetConfiguration(this.Configuration);
                    if (ct.IsCancellationRequested)
                        break;

                    if (res.ResponseStatus == PQZStatus.OK)
                    {
                        this.ParseResponse(res);
                    }
                    else
                    {
                        base.VisualState = WizardVisualState.ERROR;
                        base.NotificationMessage = res.ResponseStatus.Description();
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
                
            }
        }

        /// <summary>
        /// Certificate edits and a pending fingerprint clean are checked first. Only when neither
        /// is set are the connection settings compared.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            if (_certificatesChanged)
                return true;
            if (_cleanSSHFingerprints)
                return true;
            return this.IsConnectionChanged();
        }

        /// <summary>
        /// Compares current connection values with the baseline, using the current type to decide
        /// which port matters. For example, with type http, changing only the HTTPS port does not
        /// count. With https, the certificate is compared by Code only when both the old and new
        /// selections are set.
        /// </summary>
        private bool IsConnectionChanged()
        {
            switch (Connection)
            {
                case ConnectionType.http:
                    {

                        if (_httpPort != _oldhttpPort)
                        {
                            return true;
                        }
                        if (_oldcType != _cType)
                        {
                            return true;
                        }
                        break;
                    }
                case ConnectionType.https:
                    {
                        if (_oldhttpsPort != _httpsPort)
                        {
                            return true;
                        }
                        if (_oldcType != _cType)
                        {
                            return true;
                        }
                        if (_oldselectedCertificate != null && _selectedCertificate != null)
                        {
                            return _oldselectedCertificate.Code != _selectedCertificate.Code;
                        }
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Builds the change set for the save. OldConfigurations holds the baseline port, SSL port
        /// and SSL flag so the caller can restore them. UpdatedValues holds the new values for the
        /// current type. The certificate lists carry the recorded additions and deletions.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            var res = new ServerCommunicationChangedConfiguration() { ServerKey = base.Configuration.ServerKey, Group = ServerConfigurationGroup.ServerCommunication };
            ConfigurationParameterAndValueContainer generalCont = new ConfigurationParameterAndValueContainer();
            if (_cleanSSHFingerprints)
            {
                // An empty fingerprint string is the value sent to clear the stored SSH
                // fingerprints.
                generalCont.AddParamWithValue<string>(StandardConfigurationEnum.STD_SSH_FINGERPRINTS, string.Empty);
            }

            if (IsConnectionChanged())
            {
                res.ConnectionChanged = true;
                ConfigurationParameterAndValueContainer restoreCont = new ConfigurationParameterAndValueContainer();
                // Both baseline ports are always included in the restore set, whichever type is
                // active.
                restoreCont.AddParamWithValue<int>(StandardConfigurationEnum.REMOTE_CONNECTION_PORT, _oldhttpPort);
                restoreCont.AddParamWithValue<int>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL_PORT, _oldhttpsPort);


                switch (_oldcType)
                {
                    case ConnectionType.http:
                        {
                            restoreCont.AddParamWithValue<bool>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL, false);
                            break;
                        }
                    case ConnectionType.https:
                        {
                            restoreCont.AddParamWithValue<bool>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL, true);
                            break;
                        }
                }

                res.OldConfigurations = restoreCont;

                switch (_cType)
                {
                    case ConnectionType.http:
                        {
                            // For http, only the plain port and SSL=false are sent. For https, the
                            // SSL port, SSL=true and, when one is selected, the certificate
                            // rebuilt from the selected entry's Name and Code are sent.
                            generalCont.AddParamWithValue<int>(StandardConfigurationEnum.REMOTE_CONNECTION_PORT, _httpPort);
                            generalCont.AddParamWithValue<bool>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL, false);
                            break;
                        }
                    case ConnectionType.https:
                        {
                            generalCont.AddParamWithValue<int>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL_PORT, _httpsPort);
                            generalCont.AddParamWithValue<bool>(StandardConfigurationEnum.REMOTE_CONNECTION_SSL, true);
                            if (_selectedCertificate != null)
                            {
                                generalCont.AddParamWithValue<String>(StandardConfigurationEnum.RECENTLY_SELECTED_CERTIFICATE, CertificateUtility.GetStrFromCertificate(new CertificateObj(_selectedCertificate.Name, _selectedCertificate.Code)));
                            }
                            break;
                        }
                }


                res.UpdatedValues = generalCont;
            }

            // Each recorded certificate is sent in its full string form.
            if (_certificatesChanged)
            {
                res.NewCertificates = new List<string>();
                foreach (var item in _addedCertificates)
                {
                    res.NewCertificates.Add(CertificateUtility.GetFullStrFromCertificate(item));
                }

                res.DeletedCertificates = new List<string>();
                foreach (var item in _deletedCertificates)
                {
                    res.DeletedCertificates.Add(CertificateUtility.GetFullStrFromCertificate(item));
                }
            }

            // When the connection is unchanged but the fingerprint clean was requested,
            // generalCont still holds that one value and is sent on its own. For example,
            // CleanSSHFingerprints=true with no port edits gives UpdatedValues with just
            // STD_SSH_FINGERPRINTS.
            if (res.UpdatedValues == null)
            {
                if (generalCont != null && generalCont.Count > 0)
                {
                    res.UpdatedValues = generalCont;
                }
            }      
            return res;
        }

        /// <summary>
        /// Checks only the settings of the current connection type. Both the numeric field and the
        /// raw text must be acceptable. For example, text "0" fails the "&lt;= 0" test even though
        /// the numeric field still holds the last positive port. For https, a selected certificate
        /// is also required.
        /// </summary>
        public override bool HasInvalidValues()
        {
            switch (_cType)
            {
                case ConnectionType.http:
                    {
                        if (_httpPort < 0 || _httpPort > MAX_VALID_PORT) 
                        {
                            return true;
                        }
                        int outHttpPort = 0;
                        if (!int.TryParse(_httpPortStr, out outHttpPort))
                        {
                            return true;
                        }
                        if (outHttpPort <= 0)
                            return true;
                        break;
                    }
                case ConnectionType.https:
                    {


                        if (string.IsNullOrEmpty(_httpsPortStr) || _httpsPort < 0 || _httpsPort > MAX_VALID_PORT)
                        {
                            return true;
                        }
                        int outHttpsPort = 0;
                        if (!int.TryParse(_httpsPortStr, out outHttpsPort))
                        {
                            return true;
                        }
                        if (outHttpsPort <= 0)
                            return true;
                        if (this.SelectedCertificate == null)
                            return true;
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Called after the values were saved. It makes the current values the new baseline and
        /// starts fresh tracking sets, so IsConfigurationChanged returns false until the next edit.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            try
            {
                _oldhttpPort = _httpPort;
                _oldcType = _cType;
                _oldhttpsPort = _httpsPort;
                _oldselectedCertificate = _selectedCertificate;
                _deletedCertificates = new HashSet<CertificateObj>();
                _addedCertificates = new HashSet<CertificateObj>();
                _certificatesChanged = false;
                // Set through the property rather than the field so the bound check box is
                // notified of the reset.
                CleanSSHFingerprints = false;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }
}
