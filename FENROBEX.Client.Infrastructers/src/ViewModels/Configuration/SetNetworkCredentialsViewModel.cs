/*
 * Holds the proxy credentials the user edits, compares them with the proxy settings stored in
 * FENROBEXClientWorkspace, and writes them back on request. The constructor makes sure proxy
 * settings exist and then copies the stored mode, save flag and, for manual mode, the user name
 * and password. CanSaveCredentials tells whether the current input is complete and differs from
 * the stored settings. SaveCredentialsToWorkspace writes the values, saves the workspace,
 * publishes a proxy change event and resets the default web proxy. Validation through
 * IDataErrorInfo marks an empty user name or password with an asterisk while manual credentials
 * are in use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents;
using FENROBEX.Client.Infrastructers.Events.ProxyEvents;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// ViewModel for network credentials.
    /// </summary>
    public class SetNetworkCredentialsViewModel : NotificationObject, IDataErrorInfo
    {
        private string _userName;
        private string _password;
        private bool _saveCredentials;
        private bool _useCredentialsSystemDefaults;

        private readonly IEventAggregator _eventAggregator;
        private const string SOURCE_NAME = "SetNetworkCredentialsViewModel";

        #region IDataErrorInfo

        /// <summary>
        /// Maps a bound property name to the check that returns its error text; the indexer looks
        /// names up here.
        /// </summary>
        private readonly Dictionary<string, Func<string>> _validationMap;
        private const string MANDATORY_FIELD = "*";

        #endregion IDataErrorInfo
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public SetNetworkCredentialsViewModel(IEventAggregator eventAggregator)
        {
            // Creates proxy settings when there are none, so later reads of the stored settings in
            // this class do not meet a null.
            if (FENROBEXClientWorkspace.Instance.ProxySettings == null)
            {
                FENROBEXClientWorkspace.Instance.ProxySettings = new Data.Workspace.Proxy.ProxySettings();
            }

            _eventAggregator = eventAggregator;

            _validationMap = new Dictionary<string, Func<string>>();
            _validationMap["NetworkUserName"] = ValidateUsername;
            _validationMap["NetworkPassword"] = ValidatePassword;

            // The mode is loaded first because it decides whether the stored user name and
            // password are copied into the fields.
            UseCredentialsSystemDefaults = FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults;
            

            SaveCredentials = FENROBEXClientWorkspace.Instance.ProxySettings.SaveCredentials;
            if(!UseCredentialsSystemDefaults && FENROBEXClientWorkspace.Instance.ProxySettings.Credentials != null)
            {
                NetworkPassword = FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword;
                NetworkUserName = FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName;
                
            }
            
        }

        /// <summary>
        /// Username of proxy.
        /// </summary>
        public string NetworkUserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                // CanSaveCredentials depends on this value, so a change notification is raised for
                // it as well.
                RaisePropertyChanged("NetworkUserName", "CanSaveCredentials");
            }
        }

        /// <summary>
        /// Password of proxy.
        /// </summary>
        public string NetworkPassword
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged("NetworkPassword", "CanSaveCredentials");
            }
        }

        /// <summary>
        /// Save credentials
        /// </summary>
        public bool SaveCredentials
        {
            get { return _saveCredentials; }
            set
            {
                _saveCredentials = value;
                RaisePropertyChanged("CanSaveCredentials");
            }
        }

        /// <summary>
        /// Determines whether use default windows credentials or not.
        /// </summary>
        public bool UseCredentialsSystemDefaults
        {
            get { return _useCredentialsSystemDefaults; }
            set
            {
                _useCredentialsSystemDefaults = value;
                // Changing the mode also re-raises the user name and password, so bindings read
                // their validation again: both fields are required only in manual mode.
                RaisePropertyChanged("UseCredentialsSystemDefaults", "NetworkUserName", "NetworkPassword", "CanSaveCredentials");
            }
        }

        /// <summary>
        /// Gets whether proxy credentials changed.
        /// </summary>
        public bool CanSaveCredentials
        {
            get
            {
                // Manual mode with an empty user name or password can never be saved.
                if (!UseCredentialsSystemDefaults && (String.IsNullOrEmpty(NetworkUserName) || String.IsNullOrEmpty(NetworkPassword)))
                {
                    return false;
                }
               
                // Any switch between system defaults and manual credentials counts as a change,
                // for example from manual to system defaults.
                if (FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults != UseCredentialsSystemDefaults)
                {
                    return true;
                }

                // When system defaults are stored and still chosen, there is nothing else to
                // compare, so the result is false.
                if (!FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults)
                {
                    if (FENROBEXClientWorkspace.Instance.ProxySettings.SaveCredentials != SaveCredentials)
                    {
                        return true;
                    }

                    if (FENROBEXClientWorkspace.Instance.ProxySettings.Credentials != null)
                    {
                        // With stored credentials, any difference in password or user name counts;
                        // for example, stored "a"/"b" with the password edited to "c" gives true.
                        return NetworkPassword != FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword ||
                               NetworkUserName != FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName;
                    }
                    // With no stored credentials, any entered text counts as a change.
                    if (!String.IsNullOrEmpty(NetworkUserName) || !String.IsNullOrEmpty(NetworkPassword))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Save credentials
        /// </summary>
        public void SaveCredentialsToWorkspace()
        {
            FENROBEXClientWorkspace.Instance.ProxySettings.UseCredentialsSystemDefaults = UseCredentialsSystemDefaults;

            // A "no proxy" setting is replaced by auto-detect, so the saved credentials have a
            // proxy setting to go with them.
            if (FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy.ProxyType == Enums.ProxyType.NoProxy)
            {
                FENROBEXClientWorkspace.Instance.ProxySettings.CurrentProxy = new Data.Workspace.Proxy.Proxy(Enums.ProxyType.AutoDetect);
            }

            // In system-default mode the stored credentials and save flag are left unchanged; in
            // manual mode a new credentials object replaces the old one.
            if (!UseCredentialsSystemDefaults)
            {
                FENROBEXClientWorkspace.Instance.ProxySettings.Credentials = new Data.Workspace.Proxy.Credentials();
                FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkPassword = NetworkPassword;
                FENROBEXClientWorkspace.Instance.ProxySettings.Credentials.NetworkUserName = NetworkUserName;
                FENROBEXClientWorkspace.Instance.ProxySettings.SaveCredentials = SaveCredentials;
            }

            // The workspace is saved first, then the change event is published, then the
            // process-wide default web proxy is rebuilt.
            FENROBEXClientWorkspace.Instance.Save();
            _eventAggregator.GetEvent<ProxyChangedEvent>().Publish(new ClientSettingsChangedArgs(SOURCE_NAME));
            System.Net.WebRequest.DefaultWebProxy = WebProxyUtils.GetWebProxy();
        }

        /// <summary>
        /// Implementation of IDataErrorInfo
        /// </summary>
        public string Error
        {
            // Always null; errors are reported per property through the indexer.
            get { return null; }
        }

        /// <summary>
        /// Implementation of IDataErrorInfo
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Func<string> errorFunc;
                // Property names without a check return null, which means no error.
                if (_validationMap.TryGetValue(columnName, out errorFunc))
                {
                    return errorFunc();
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the asterisk marker only in manual mode when the user name is empty.
        /// </summary>
        private string ValidateUsername()
        {
            if (!UseCredentialsSystemDefaults && String.IsNullOrEmpty(NetworkUserName))
            {
                return MANDATORY_FIELD;
            }

            return null;
        }

        /// <summary>
        /// Returns the asterisk marker only in manual mode when the password is empty.
        /// </summary>
        private string ValidatePassword()
        {
            if (!UseCredentialsSystemDefaults && String.IsNullOrEmpty(NetworkPassword))
            {
                return MANDATORY_FIELD;
            }

            return null;
        }
    }
}
