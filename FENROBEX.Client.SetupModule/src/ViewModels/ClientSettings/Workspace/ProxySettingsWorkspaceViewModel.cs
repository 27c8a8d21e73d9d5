/*
 * Backs the proxy section of the client settings: it copies the stored proxy settings from the
 * shared FENROBEXClientWorkspace singleton into bindable properties, checks user edits, and writes
 * them back. The constructor loads the stored values first and then subscribes to
 * ProxyChangedEvent, so CleanUp must run later to drop that subscription. Change detection
 * compares the current properties against the stored settings, and saving replaces those settings
 * and persists the workspace. Saving also resets WebRequest.DefaultWebProxy and publishes
 * ProxyChangedEvent tagged with this view model's source name. Per-field validation goes through
 * IDataErrorInfo, using a map from property names to validator methods.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace.Proxy;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents;
using FENROBEX.Client.Infrastructers.Events.ProxyEvents;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    /// <summary>
    /// Bound as a settings page; exposes radio-style proxy options, manual server fields and
    /// network credentials, and reports field errors through the IDataErrorInfo indexer.
    /// </summary>
    public class ProxySettingsWorkspaceViewModel : ClientSettingsWorkspaceViewModel, IDataErrorInfo
    {
        /// <summary>
        /// No-proxy list shown when the stored proxy is not a manual configuration, so the field is
        /// prefilled instead of empty.
        /// </summary>
        private const string DEFAULT_NOPROXY_FOR_URLS = "localhost, 127.0.0.1";
        // Fields...
        private ILoggerFacade _logger;
        /// <summary>
        /// Keys are property names and values are validators returning an error text or null; the
        /// indexer below looks columnName up here.
        /// </summary>
        private Dictionary<string, Func<string>> _validationMap;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Tag put on published ProxyChangedEvent arguments; OnCredentialsUpdated compares against
        /// it to skip events this instance raised itself.
        /// </summary>
        private string SOURCE_NAME = "ProxySettingsWorkspaceViewModel";
        /// <summary>
        /// Error text returned by every validator for a required field that is empty.
        /// </summary>
        private const string MANDATORY_FIELD = "*";
        private bool _isUseSystemCredentials;

        private bool _manualConfigurationOption;

        /// <summary>
        /// Read directly by IsValid and the credential validators, so a no-proxy choice turns off
        /// the credential requirement.
        /// </summary>
        private bool _noProxyOPtions;

        private bool _autoDetectOption;

        private bool _useSystemProxyOption;

        private bool _automaticProxyConfigurationOption;

        private string _proxyServer;

        private Int32? _port;

        private string _noProxyForSettings;

        private string _automaticProxySettings;

        private bool _bypassProxyServerForLocalAddresses;

        //Credentials
        private string _networkUserName;

        private string _password;

        private bool _setCredentials;

        // Constructors...
        public ProxySettingsWorkspaceViewModel(ILoggerFacade logger, IEventAggregator eventAggregator) : base(FENROBEX.Translator.EnumHelper.Description(ClientSettingsTreeItemType.ProxySettings))
        {
            _logger = logger;
            _eventAggregator = eventAggregator;
            // Entries use nameof, so they match the property names the indexer receives; a
            // property without an entry always validates as null.
            _validationMap = new Dictionary<string, Func<string>>();

            _validationMap[nameof(NetworkUserName)] = ValidateUsername;
            _validationMap[nameof(NetworkPassword)] = ValidatePassword;
            _validationMap[nameof(NoProxyForSettings)] = ValidateNoProxyURLS;
            _validationMap[nameof(ProxyServer)] = ValidateProxyServer;
            _validationMap[nameof(Port)] = ValidatePort;

            // Runs before the subscription below, so the property setters raise PropertyChanged
            // while the stored values are copied in.
            LoadConfigurationFromWorkspace();

            // Reloads credentials when another source publishes a proxy change; CleanUp removes
            // this handler.
            _eventAggregator.GetEvent<ProxyChangedEvent>().Subscribe(OnCredentialsUpdated);
        }

        // Properties...
        #region Public Properties...

        public bool NoProxyOption
        {
            get
            {
                return _noProxyOPtions;
            }
            set
            {
                _noProxyOPtions = value;
                // Also notifies NetworkUserName and NetworkPassword because their validators skip
                // the mandatory check while this option is set.
                this.RaisePropertyChanged(nameof(NoProxyOption), nameof(NetworkUserName), nameof(NetworkPassword));
            }
        }

        public bool AutoDetectOption
        {
            get
            {
                return _autoDetectOption;
            }
            set
            {
                _autoDetectOption = value;
                this.RaisePropertyChanged(nameof(AutoDetectOption));
            }
        }

        public bool UseSystemProxyOption
        {
            get
            {
                return _useSystemProxyOption;
            }
            set
            {
                _useSystemProxyOption = value;
                this.RaisePropertyChanged(nameof(UseSystemProxyOption));
            }
        }

        public bool ManualConfigurationOption
        {
            get
            {
                return _manualConfigurationOption;
            }
            set
            {
                _manualConfigurationOption = value;
                // Notifies ProxyServer and Port, not this property, so their validators run again;
                // those fields become mandatory only in manual mode.
                this.RaisePropertyChanged(nameof(ProxyServer), nameof(Port));
            }
        }

        public bool AutomaticProxyConfigurationOption
        {
            get
            {
                return _automaticProxyConfigurationOption;
            }
            set
            {
                _automaticProxyConfigurationOption = value;
                this.RaisePropertyChanged(nameof(AutomaticProxyConfigurationOption));
            }
        }

        public string ProxyServer
        {
            get
            {
                return _proxyServer;
            }
            set
            {
                _proxyServer = value;
                this.RaisePropertyChanged(nameof(ProxyServer));
            }
        }

        public Int32? Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
                this.RaisePropertyChanged(nameof(Port));
            }
        }

        public string NoProxyForSettings
        {
            get
            {
                return _noProxyForSettings;
            }
            set
            {
                _noProxyForSettings = value;
                this.RaisePropertyChanged(nameof(NoProxyForSettings));
            }
        }

        public string AutomaticProxySettings
        {
            get
            {
                return _automaticProxySettings;
            }
            set
            {
                _automaticProxySettings = value;
                this.RaisePropertyChanged(nameof(AutomaticProxySettings));
            }
        }

        public bool UseCredentialsSystemDefaults
        {
            get
            {
                return _isUseSystemCredentials;
            }
            set
            {
                _isUseSystemCredentials = value;
                // Notifies the credential fields so their mandatory markers are shown or cleared
                // when the system-credentials choice changes.
                this.RaisePropertyChanged(nameof(NetworkUserName), nameof(NetworkPassword));
            }
        }

        public bool BypassProxyServerForLocalAddresses
        {
            get
            {
                return _bypassProxyServerForLocalAddresses;
            }
            set
            {
                _bypassProxyServerForLocalAddresses = value;
                this.RaisePropertyChanged(nameof(BypassProxyServerForLocalAddresses));
            }
        }

        public string NetworkUserName
        {
            get
            {
                return _networkUserName;
            }
            set
            {
                _networkUserName = value;
                this.RaisePropertyChanged(nameof(NetworkUserName));
            }
        }

        public string NetworkPassword
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                this.RaisePropertyChanged(nameof(NetworkPassword));
            }
        }

        public bool SaveCredentials
        {
            get
            {
                return _setCredentials;
            }
            set
            {
                _setCredentials = value;
                this.RaisePropertyChanged(nameof(SaveCredentials));
            }
        }

        // Methods...
        protected override bool IsChangesExistImpl()
        {
            // A change counts as existing exactly when the page is in a savable state.
            return IsWorkspaceCanBeSaved();
        }

        /// <summary>
        /// Checks run in a fixed order and the first match decides. With no stored proxy it returns
        /// true even before validation. Invalid input returns false. Then it returns true for a
        /// changed bypass or system-credentials flag, changed credentials, a changed proxy type, or
        /// a changed manual server, port or no-proxy list.
        /// </summary>
        protected override bool IsWorkspaceCanBeSaved()
        {
            if (FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy == null)
            {
                return true;
            }

            if (!IsValid())
            {
                return false;
            }

            if (FENROBEXClientWorkspace.Instance.ProxySettings.BypassProxyServerForLocalAddresses != BypassProxyServerForLocalAddresses)
            {
                return true;
            }

            if (FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults != UseCredentialsSystemDefaults)
            {
                return true;
            }

            // Credentials are compared only when the stored settings do not use system defaults.
            if (!FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults)
            {
                if (FENROBEXClientWorkspace.Instance.ProxySettings.SaveCredentials != SaveCredentials)
                {
                    return true;
                }

                if (FENROBEXClientWorkspace.Instance.ProxySettings.Credentials != null)
                {
                    // Edited credentials count only when both are filled. For example, changing
                    // only the user name to an empty string does not report a change here.
                    if ((NetworkPassword != FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword ||
                        NetworkUserName != FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName) &&
                        AreCredentialsValid())
                    {
                        return true;
                    }
                }
                else
                {
                    // With no stored credentials, this branch returns directly, so the proxy-type
                    // checks below are not reached.
                    return AreCredentialsValid();
                }
            }

            // Derived from the option flags, so several options can map to one stored type.
            var configChanged = DefineCurrentProxyState();

            if (configChanged != FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy.ProxyType)
            {
                return true;
            }

            if (configChanged == ProxyType.ManualConfiguration)
            {
                // A stored proxy of another class gives null, and then the manual fields are not
                // compared.
                var man = FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy as ManualProxy;
                if (man != null)
                {
                    if (man.ProxyServer != null)
                    {
                        if (man.ProxyServer.ServerURL != ProxyServer || man.ProxyServer.Port != Port)
                        {
                            return true;
                        }
                    }

                    if (man.NoProxyFor != NoProxyForSettings)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool AreCredentialsValid()
        {
            // True only when both the user name and the password are non-empty.
            return !string.IsNullOrEmpty(NetworkUserName) && !string.IsNullOrEmpty(NetworkPassword);
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // Releases the subscription made in the constructor after the base cleanup.
            _eventAggregator.GetEvent<ProxyChangedEvent>().Unsubscribe(OnCredentialsUpdated);
        }

        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // Built outside the try block, so an exception from GetNewProxy is not caught and
            // logged here.
            var currentProxy = GetNewProxy();

            try
            {
                // Creates the settings object when none is stored, so the assignments below have a
                // target.
                if (FENROBEXClientWorkspace.Instance.ProxySettings == null)
                {
                    FENROBEXClientWorkspace.Instance.ProxySettings = new FENROBEX.Client.Infrastructers.Data.Workspace.Proxy.ProxySettings();
                }

                FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy = currentProxy;
                FENROBEXClientWorkspace.Instance.ProxySettings.BypassProxyServerForLocalAddresses = BypassProxyServerForLocalAddresses;
                FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults = UseCredentialsSystemDefaults;

                // Credentials are replaced with a new object only when system defaults are off;
                // otherwise the stored credentials and SaveCredentials flag stay as they were.
                if (!UseCredentialsSystemDefaults)
                {
                    FENROBEXClientWorkspace.Instance.ProxySettings.Credentials = new Client.Infrastructers.Data.Workspace.Proxy.Credentials();
                    FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword = NetworkPassword;
                    FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName = NetworkUserName;
                    FENROBEXClientWorkspace.Instance.ProxySettings.SaveCredentials = SaveCredentials;
                }
                
                // The workspace is persisted first, then the process-wide default web proxy is
                // rebuilt, then other subscribers are told; this instance ignores its own event
                // through SOURCE_NAME.
                FENROBEXClientWorkspace.Instance.Save();
                WebRequest.DefaultWebProxy = WebProxyUtils.GetWebProxy();
                _eventAggregator.GetEvent<ProxyChangedEvent>().Publish(new ClientSettingsChangedArgs(SOURCE_NAME));
            }

            catch (System.Exception ex)
            {
                // Failures are logged at low priority; Clear and the OK result below follow
                // whether or not the save succeeded.
                _logger.Log(ex.Message, Category.Exception, Priority.Low);
            }

            Clear();

            return new Tuple<PQZStatus, string>(PQZStatus.OK, "");
        }

        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            // Returns no data; SaveWorkspace reads the properties directly.
            return null;
        }

        private Client.Infrastructers.Data.Workspace.Proxy.Proxy GetNewProxy()
        {
            // Builds a new stored proxy object from the type derived from the option flags.
            var proxyType = DefineCurrentProxyState();

            Client.Infrastructers.Data.Workspace.Proxy.Proxy proxyWorkspace = null;

            switch (proxyType)
            {
                case ProxyType.NonConfigured:
                case ProxyType.NoProxy:
                case ProxyType.AutoDetectSettings:
                    // These types store only the type value and need no extra settings.
                    proxyWorkspace = new Client.Infrastructers.Data.Workspace.Proxy.Proxy();
                    proxyWorkspace.ProxyType = proxyType;
                    break;
                case ProxyType.AutomaticConfiguration:
                    proxyWorkspace = new AutomaticSettingsProxy() { URL = AutomaticProxySettings };
                    break;
                case ProxyType.ManualConfiguration:
                    var man = new ManualProxy();
                    proxyWorkspace = man;

                    // A server entry is created only when a server text exists; Port is copied
                    // as-is and may be null.
                    if (!string.IsNullOrEmpty(ProxyServer))
                    {
                        var proxyServ = new FENROBEX.Client.Infrastructers.Data.Workspace.Proxy.ProxyServer();
                        proxyServ.Port = Port;
                        proxyServ.ServerURL = ProxyServer;
                        man.ProxyServer = proxyServ;
                    }

                    man.NoProxyFor = NoProxyForSettings;

                    break;
                default:
                    throw new NotSupportedException();
            }

            return proxyWorkspace;
        }

        private ProxyType DefineCurrentProxyState()
        {
            // Options are checked by priority. For example, NoProxyOption and
            // ManualConfigurationOption both true gives NoProxy, and only
            // ManualConfigurationOption true gives ManualConfiguration.
            if (NoProxyOption)
            {
                return ProxyType.NoProxy;
            }
            else if (UseSystemProxyOption || AutoDetectOption || AutomaticProxyConfigurationOption)
            {
                // The system, auto-detect and automatic-configuration options all map to the same
                // type here.
                return ProxyType.AutoDetectSettings;
            }
            else if (ManualConfigurationOption)
            {
                return ProxyType.ManualConfiguration;
            }

            // Reached when no option flag is set.
            return ProxyType.NoProxy;
        }

        private void LoadConfigurationFromWorkspace()
        {
            // Ensures the settings object exists before its values are read below.
            if (FENROBEXClientWorkspace.Instance.ProxySettings == null)
            {
                FENROBEXClientWorkspace.Instance.ProxySettings = new Client.Infrastructers.Data.Workspace.Proxy.ProxySettings();
            }

            BypassProxyServerForLocalAddresses = FENROBEXClientWorkspace.Instance.ProxySettings.BypassProxyServerForLocalAddresses;
            // Loads the credential fields and flags; SetCredentials does not depend on the proxy
            // type.
            SetCredentials();

            var currentProxy = FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy;

            // The switch is on a nullable value; a null stored proxy matches no case and leaves
            // every option flag false.
            switch (currentProxy?.ProxyType)
            {
                case ProxyType.NoProxy:
                    NoProxyOption = true;
                    break;
                case ProxyType.AutomaticConfiguration:
                    AutomaticProxyConfigurationOption = true;
                    var automatic = currentProxy as AutomaticSettingsProxy;
                    if (automatic != null)
                    {
                        AutomaticProxySettings = automatic.URL;
                    }
                    break;
                case ProxyType.ManualConfiguration:
                    ManualConfigurationOption = true;
                    var manual = currentProxy as ManualProxy;

                    if (manual != null)
                    {
                        if (manual.ProxyServer != null)
                        {
                            ProxyServer = manual.ProxyServer.ServerURL;
                            Port = manual.ProxyServer.Port;
                            // Set only inside the server check, so a stored manual proxy without a
                            // server leaves the no-proxy list unset.
                            NoProxyForSettings = manual.NoProxyFor;
                        }
                    }
                    break;
                case ProxyType.AutoDetectSettings:
                case ProxyType.NonConfigured:
                    // Both types select the system-proxy option in the view.
                    UseSystemProxyOption = true;
                    break;
                    
            }

            // Manual configurations keep the loaded list; every other case, null included, gets
            // the default list.
            if (currentProxy?.ProxyType != ProxyType.ManualConfiguration)
            {
                NoProxyForSettings = DEFAULT_NOPROXY_FOR_URLS;
            }
        }

        private void SetCredentials()
        {
            try
            {
                // Copies the stored flags first, because the branch below reads
                // UseCredentialsSystemDefaults through its property.
                SaveCredentials = FENROBEXClientWorkspace.Instance.ProxySettings.SaveCredentials;
                UseCredentialsSystemDefaults = FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults;

                if (!UseCredentialsSystemDefaults)
                {
                    if (FENROBEXClientWorkspace.Instance.ProxySettings.Credentials != null)
                    {
                        // When no credentials are stored, the current field values are left
                        // unchanged.
                        NetworkPassword = FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword;
                        NetworkUserName = FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName;
                    }
                }
                else
                {
                    // With system defaults on, the fields are emptied rather than loaded.
                    NetworkPassword = string.Empty;
                    NetworkUserName = string.Empty;
                }

                // Raises all four names again after the load so bound fields and their validation
                // refresh together.
                this.RaisePropertyChanged(nameof(SaveCredentials), nameof(UseCredentialsSystemDefaults), nameof(NetworkPassword), nameof(NetworkUserName));
            }

            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed reload leaves the fields partly
                // updated.
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void OnCredentialsUpdated(ClientSettingsChangedArgs args)
        {
            // Only events from other sources trigger a reload; the reload runs through
            // Dispatcher.Invoke instead of directly on the publishing thread.
            if(args.Source != SOURCE_NAME)
            {
                Dispatcher.Invoke(SetCredentials);
            }
        }

        private bool IsValid()
        {
            // Mirrors the field validators; both credentials are required unless system
            // credentials or the no-proxy option is chosen.
            if (!UseCredentialsSystemDefaults && !_noProxyOPtions)
            {
                if (string.IsNullOrEmpty(NetworkPassword) || string.IsNullOrEmpty(NetworkUserName))
                {
                    return false;
                }
            }

            // In manual mode a server name and a port value are both required.
            if (ManualConfigurationOption)
            {
                if (string.IsNullOrEmpty(ProxyServer) || !Port.HasValue)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Dialogs Validation
        /// <summary>
        /// Same condition as IsValid, applied to the user name only, to mark the field in the view.
        /// </summary>
        private string ValidateUsername()
        {
            if (!UseCredentialsSystemDefaults && !_noProxyOPtions)
            {
                if (string.IsNullOrEmpty(NetworkUserName))
                {
                    return MANDATORY_FIELD;
                }
            }

            return null;
        }

        private string ValidatePassword()
        {
            if (!UseCredentialsSystemDefaults && !_noProxyOPtions)
            {
                if (string.IsNullOrEmpty(NetworkPassword))
                {
                    return MANDATORY_FIELD;
                }
            }

            return null;
        }

        /// <summary>
        /// Port is required only in manual mode; any present integer passes.
        /// </summary>
        private string ValidatePort()
        {
            if (ManualConfigurationOption)
            {
                if (!Port.HasValue)
                {
                    return MANDATORY_FIELD;
                }
            }

            return null;
        }

        /// <summary>
        /// The no-proxy list has no rule, so it always validates.
        /// </summary>
        private string ValidateNoProxyURLS()
        {
            return null;
        }

        private string ValidateProxyServer()
        {
            if (ManualConfigurationOption)
            {
                if (string.IsNullOrEmpty(ProxyServer))
                {
                    return MANDATORY_FIELD;
                }
            }

            return null;
        }


        #endregion

        public string Error
        {
            get
            {
                // Only per-property errors are reported; the object-level error is always null.
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Looks up the validator for the bound property and runs it; names without a
                // validator return null.
                Func<string> method;
                if (_validationMap.TryGetValue(columnName, out method))
                {
                    return method();
                }

                return null;
            }
        }
    }
}
