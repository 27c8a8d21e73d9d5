/*
 * A WCF client for the manager service that forwards only GetVersion and GetServerDescriptor over
 * the channel; every other interface member throws NotSupportedException. The constructor gets a
 * binding from a static cache shared by all instances, then hooks a process-wide
 * server-certificate callback on ServicePointManager. That callback applies this proxy's security
 * mode only to requests sent to this proxy's scheme, host and port, and raises eSslPolicyErrors
 * under Medium and on a failed High check. Dispose unhooks the callback and closes an open
 * channel.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;
using System.ServiceModel.Configuration;
using System.ServiceModel.Channels;
using FENROBEX.Server.Common.Security;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Network.Device;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Proxy;
using SecurityMode = FENROBEX.Server.Common.Security.SecurityMode;

namespace FENROBEX.Server.Common.Proxy
{
    public class FENROBEXProxyVersion : ClientBase<IPQSProxyManager>, IPQSProxyManager, IDisposable
    {
        /// <summary>
        /// Signature for subscribers that want to see certificate problems found for this proxy's
        /// server.
        /// </summary>
        public delegate void NotifySslPolicyErrors__delegate(Uri serverUri, SslPolicyErrors policyErrors);
        /// <summary>
        /// Raised from inside the certificate callback, so a handler runs during the TLS handshake
        /// of the request being validated.
        /// </summary>
        public event NotifySslPolicyErrors__delegate eSslPolicyErrors;

		// Bindings defaults
		private static WSHttpBinding _DefaultHttpsBinding;
		/// <summary>
		/// These cached bindings are created once and reused by every instance; BindingSync guards
		/// their creation and reset.
		/// </summary>
		private static BasicHttpBinding _DefaultHttpBinding;
		private static NetNamedPipeBinding _DefaultNetNamedPipeBinding;
		private static Object BindingSync = new Object();

        /// <summary>
        /// These three values are read later by the certificate callback, not by the binding.
        /// </summary>
        private SecurityMode _SecurityMode;
        private Uri _ServerUri;
        private bool _IgnoreSSLErrors;

        /// <summary>
        /// The base constructor calls GetDefaultBinding before this body runs, so the binding cache
        /// is filled before the callback is hooked.
        /// </summary>
        public FENROBEXProxyVersion(Uri ManagerURL, FENROBEXProxyFactory.Bindings binding, SecurityMode SecurityMode, bool IgnoreSSLErrors = false)
            : base(GetDefaultBinding(binding), new EndpointAddress(ManagerURL))
        {
            _SecurityMode = SecurityMode;
            _ServerUri = ManagerURL;
            _IgnoreSSLErrors = IgnoreSSLErrors;

            // Only a delegate whose target is a FENROBEXManagerProxy counts as already registered;
            // a callback added by another FENROBEXProxyVersion does not match, so each new
            // instance adds its own unless such a FENROBEXManagerProxy callback is present.
            bool SslDelegateAdded = false;
            if (ServicePointManager.ServerCertificateValidationCallback != null)
            {
                foreach (Delegate SingleRemoteCertCallback in ServicePointManager.ServerCertificateValidationCallback.GetInvocationList())
                {
                    if (SingleRemoteCertCallback.Target is FENROBEXManagerProxy)
                    {
                        SslDelegateAdded = true;
                        break;
                    }
                }
            }
            if (SslDelegateAdded == false)
            {
                // This registration is process-wide and affects every HttpWebRequest in the
                // process, not only calls made through this proxy.
                ServicePointManager.ServerCertificateValidationCallback +=
                    ValidateRemoteCertificate;
            }
        }

        /// <summary>
        /// Forwards to the service; any failure is passed through
        /// ClientExceptions.TranslateException and the translated exception is thrown in its place.
        /// </summary>
        public Version GetVersion()
        {
            try
            {
                return Channel.GetVersion();
            }
            catch (Exception exp)
            {
                throw ClientExceptions.TranslateException(exp);
            }
        }

        /// <summary>
        /// The executable's configuration is opened on every call, even for bindings that do not
        /// use it. Each binding kind is built once under BindingSync and then shared. An unknown
        /// kind throws NotSupportedException.
        /// </summary>
        private static Binding GetDefaultBinding(FENROBEXProxyFactory.Bindings Bind)
        {
            Binding RetVal = null;

            System.Configuration.Configuration FENROBEXConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ServiceModelSectionGroup ServiceModelGroup = ServiceModelSectionGroup.GetSectionGroup(FENROBEXConfiguration);

            switch (Bind)
            {
                case FENROBEXProxyFactory.Bindings.BasicHttp:
                    {
                        lock (BindingSync)
                        {
                            if (FENROBEXProxyVersion._DefaultHttpBinding == null)
                            {
                                // 67108864 is 64 × 1024 × 1024, so messages, buffers and reader
                                // quotas are capped at 64 MiB, with five-minute send and receive
                                // timeouts.
                                _DefaultHttpBinding = new BasicHttpBinding
                                    {
                                        Name = "FENROBEXManager",
                                        HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                                        UseDefaultWebProxy = true,
                                        BypassProxyOnLocal = true,
                                        SendTimeout = new TimeSpan(0, 5, 0),
                                        MaxReceivedMessageSize = 67108864,
                                        MaxBufferSize = 67108864,
                                        MaxBufferPoolSize = 67108864,
                                        ReceiveTimeout = new TimeSpan(0, 5, 0)
                                    };
                                // No message or transport security, so this binding is for plain
                                // HTTP addresses.
                                _DefaultHttpBinding.Security.Mode = BasicHttpSecurityMode.None;
                                _DefaultHttpBinding.ReaderQuotas.MaxStringContentLength = 67108864;
                                _DefaultHttpBinding.ReaderQuotas.MaxArrayLength = 67108864;
                                _DefaultHttpBinding.ReaderQuotas.MaxBytesPerRead = 67108864;
                            }
                        }

                        RetVal = _DefaultHttpBinding;
                        break;
                    }

                case FENROBEXProxyFactory.Bindings.NamedPipes:
                    {
                        lock (BindingSync)
                        {
                            if (_DefaultNetNamedPipeBinding == null)
                            {
                                // 33554432 is 32 MiB, half the HTTP limit.
                                _DefaultNetNamedPipeBinding = new NetNamedPipeBinding()
                                {
                                    Name = "FENROBEXManager",
                                    HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                                    SendTimeout = new TimeSpan(0, 5, 0),
                                    MaxReceivedMessageSize = 33554432,
                                    MaxBufferSize = 33554432,
                                    ReceiveTimeout = new TimeSpan(0, 5, 0)
                                };
                                _DefaultNetNamedPipeBinding.Security.Mode = NetNamedPipeSecurityMode.None;
                                _DefaultNetNamedPipeBinding.ReaderQuotas.MaxStringContentLength = 33554432;
                                _DefaultNetNamedPipeBinding.ReaderQuotas.MaxArrayLength = 33554432;
                            }
                        }

                        RetVal = _DefaultNetNamedPipeBinding;
                        break;
                    }

                case FENROBEXProxyFactory.Bindings.Https:
                    {
                        lock (BindingSync)
                        {
                            // The named element must exist in the configuration the first time
                            // Https is requested; if it is missing, reading its properties throws.
                            // The lookup runs on every Https call, even after the binding is
                            // cached.
                            WSHttpBindingElement GeneratedHttpBinding =
                                ServiceModelGroup.Bindings.WSHttpBinding.Bindings["FENROBEXManagerSecureHttpBinding"];

                            // Create programmatic binding based on configuration defaults
                            if (_DefaultHttpsBinding == null)
                            {
                                _DefaultHttpsBinding = new WSHttpBinding()
                                {
                                    Name = GeneratedHttpBinding.Name,
                                    HostNameComparisonMode = GeneratedHttpBinding.HostNameComparisonMode,
                                    UseDefaultWebProxy = GeneratedHttpBinding.UseDefaultWebProxy,
                                    BypassProxyOnLocal = GeneratedHttpBinding.BypassProxyOnLocal,
                                    SendTimeout = GeneratedHttpBinding.SendTimeout,
                                    MaxReceivedMessageSize = GeneratedHttpBinding.MaxReceivedMessageSize,
                                    MaxBufferPoolSize = GeneratedHttpBinding.MaxBufferPoolSize,
                                    ReceiveTimeout = GeneratedHttpBinding.ReceiveTimeout,
                                    MessageEncoding = GeneratedHttpBinding.MessageEncoding
                                };

                                // Security mode and transport credential type are copied from
                                // configuration, so whether certificates or credentials are
                                // required depends on the config file.
                                _DefaultHttpsBinding.Security.Mode = GeneratedHttpBinding.Security.Mode;
                                _DefaultHttpsBinding.Security.Transport.ClientCredentialType =
                                    GeneratedHttpBinding.Security.Transport.ClientCredentialType;

                                _DefaultHttpsBinding.ReaderQuotas.MaxStringContentLength =
                                    GeneratedHttpBinding.ReaderQuotas.MaxStringContentLength;
                                _DefaultHttpsBinding.ReaderQuotas.MaxArrayLength =
                                    GeneratedHttpBinding.ReaderQuotas.MaxArrayLength;
                                _DefaultHttpsBinding.ReaderQuotas.MaxBytesPerRead =
                                    GeneratedHttpBinding.ReaderQuotas.MaxBytesPerRead;

                                // Reset the http / named pipe default objects
                                _DefaultHttpBinding = null;
                                // Building the Https binding clears the other two caches, so the
                                // next BasicHttp or NamedPipes request builds fresh instances;
                                // proxies already created keep their old binding objects.
                                _DefaultNetNamedPipeBinding = null;
                            }
                        }

                        RetVal = _DefaultHttpsBinding;
                        break;
                    }

                default:
                    throw new NotSupportedException("Binding not supported");
            }

            return RetVal;
        }

        /// <summary>
        /// Returns whether the TLS handshake may continue. Senders that are not an HttpWebRequest
        /// are rejected outright.
        /// </summary>
        private bool ValidateRemoteCertificate(object sender, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors policyErrors)
        {
            HttpWebRequest castedSender = sender as HttpWebRequest;
            if (castedSender == null)
            {
                return false;
            }

            if (_ServerUri == null || castedSender.RequestUri == null ||
                Uri.Compare(castedSender.RequestUri, _ServerUri, UriComponents.SchemeAndServer,
                    UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return policyErrors == SslPolicyErrors.None;
            }

            switch (_SecurityMode)
            {
                // Low accepts any certificate from the matching server without raising the event.
                case SecurityMode.Low:
                    return true;

                // Medium raises the event on every handshake, even with no errors, then accepts a
                // clean certificate, or a faulty one only when IgnoreSSLErrors was set.
                case SecurityMode.Medium:

                    NotifySslPolicyErrors(_ServerUri, policyErrors);

                    if (policyErrors == SslPolicyErrors.None)
                    {
                        return true;
                    }

                    if (_IgnoreSSLErrors == true)
                    {
                        return true;
                    }
                    return false;

                // High raises the event only on failure, and then rejects the certificate.
                case SecurityMode.High:
                    // If there are policy errors, that means that the cert isn't valid! - Don't allow connection 
                    if (policyErrors != SslPolicyErrors.None)
                    {
                        NotifySslPolicyErrors(_ServerUri, policyErrors);        
                        return false;
                    }

                    // Reached only when there are no policy errors, so this returns true.
                    return policyErrors == SslPolicyErrors.None;  
	
                default:
                    // An unrecognised security mode rejects the certificate.
                    return false;
            };
        }

        /// <summary>
        /// Same forwarding and exception translation as GetVersion.
        /// </summary>
        public SolsaVelDescriptor GetServerDescriptor()
        {
            try
            {
                return Channel.GetServerDescriptor();
            }
            catch (Exception exp)
            {
                throw ClientExceptions.TranslateException(exp);
            }
        }

        // IPQSManager
        #region IPQSManager Members

        public string BaseDataDirectory
        {
            // This and every member below throw NotSupportedException; this client serves only the
            // version and descriptor calls.
            get { throw new NotSupportedException(); }
        }

        public string ManagerConfigFile
        {
            get { throw new NotSupportedException(); }
        }

        public string Ping()
        {
            throw new NotSupportedException();
        }

        public void InitServer()
        {
            throw new NotSupportedException();
        }

        public void DisposeServer()
        {
            throw new NotSupportedException();
        }

        public void LoadConfig()
        {
            throw new NotSupportedException();
        }

        public bool IsDatabaseNeeded
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsUpgradeNeeded
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsVersionNewer
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsServerRunning
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsServerLoading
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsManagerLoading
        {
            get { throw new NotSupportedException(); }
        }

        public String LocalServerPhysicalName
        {
            get { throw new NotSupportedException(); }
        }

        public void SetDatabaseConfig(DataSourceType SourceType, String ConnectionString)
        {
            throw new NotSupportedException();
        }

        public void CreateServerDatabase(String ConnectionString, DataSourceType SourceType, Version Version)
        {
            throw new NotSupportedException();
        }

        public SolsaVelDescriptor CreateServerWithNewDB(DataSourceType DatabaseType,
            String DatabaseServerName, String DatabaseUserID, String DatabasePassword)
        {
            throw new NotSupportedException();
        }

        public SolsaVelDescriptor CreateServerWithExistingDB(DataSourceType DatabaseType,
            String PhysicalName, String DatabaseServerName, String DatabaseName, String DatabaseUserID, String DatabasePassword)
        {
            throw new NotSupportedException();
        }

        public void RemoveServer(bool DeleteDatabase, bool DeleteBaseDirectory)
        {
            throw new NotSupportedException();
        }

        public void UpgradeServer(string PhysicalName)
        {
            throw new NotSupportedException();
        }

        public bool CheckSQLInstanceRunning(string DatabaseEngine, DataSourceType DataSourceType,
            string UserName, string Password)
        {
            throw new NotSupportedException();
        }

        public bool CheckSQLDatabaseConnection(string DatabaseInstanceName, string DatabaseName,
            string UserName, string Password)
        {
            throw new NotSupportedException();
        }

        public List<DatabaseServerInfo> FindSQLServerNetworkEngines()
        {
            throw new NotSupportedException();
        }

        public List<DatabaseServerInfo> FindSQLServerLocalEngines()
        {
            throw new NotSupportedException();
        }

        public List<DatabaseInfo> FindSQLServerDatabaseList(String ServerName, String UserName, String Password)
        {
            throw new NotSupportedException();
        }

        public FENROBEXResponse FENROBEXRequest(FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest Request)
        {
            throw new NotSupportedException();
        }

        public List<DeviceInfo> FindDevices(TimeSpan Timeout)
        {
            throw new NotSupportedException();
        }

        public void StopServer()
        {
            throw new NotSupportedException();
        }

        public void StartServer()
        {
            throw new NotSupportedException();
        }

        public void RestartServer()
        {
            throw new NotSupportedException();
        }

        public void DeleteConfigurationFile()
        {
            throw new NotSupportedException();
        }

        public bool UpdateServerConnectionString(String DatabaseServerName, String DatabaseName,
            DataSourceType DataSourceType, String UserName, String Password)
        {
            throw new NotSupportedException();
        }

        public Boolean IsLocalMachineIPDifferentFromSecurityServerIP
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifySslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            if (eSslPolicyErrors != null)
                eSslPolicyErrors(serverUri, policyErrors);
        }

        /// <summary>
        /// Delegate removal matches this instance's own method and target, so other instances'
        /// callbacks stay hooked; if this instance never added one, removal does nothing.
        /// </summary>
        public void Dispose()
        {
            ServicePointManager.ServerCertificateValidationCallback -= ValidateRemoteCertificate;
            // Only an opened channel is closed; a channel in any other state is left as it is.
            if(State == CommunicationState.Opened)
            {
                this.Close();
            }
        }
    }
}
