/*
 * Hosts one WCF service object that manages a single local server and its SQL Server database.
 * Init resolves the base data directory and starts the database monitor. LoadConfig must then fill
 * _Config, which almost every member reads. CreateServiceHost and OpenServiceHost expose the
 * object over HTTP, HTTPS and named-pipe endpoints, and opening clears the loading flag. Creating,
 * attaching or removing a server first writes its physical name, connection string, data source
 * type and version into _Config and saves them; InitServer then builds FENROBEXServer from those
 * saved values and passes it to the monitor. Generic requests go to ManagerRequestManager, and
 * their failures come back as FaultException<FENROBEXFault>.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Data.SqlClient;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Threading;
using FENROBEX.DBFramework;
using FENROBEX.Logger;
using FENROBEX.Manager.Requests;
using FENROBEX.Server;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Configuration;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Network;
using FENROBEX.Server.Common.Network.Device;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Server.Common.Network.Database.SQL;
using FENROBEX.Server.DBScripts;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Manager;

namespace FENROBEX.Manager
{
    /// <summary>
    /// WCF requires InstanceContextMode.Single when a ready-made instance is passed to ServiceHost,
    /// as CreateServiceHost does with this. That one object serves every call.
    /// ConcurrencyMode.Multiple lets those calls run in parallel, so all fields below are shared
    /// across concurrent requests. UseSynchronizationContext = false keeps calls from being
    /// marshalled onto a captured context.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false,
        Namespace = "FENROBEXManager")]
    public class FENROBEXManager : IPQSProxyManager, IPQSManager
    {
        #region private members

        /// <summary>
        /// GenerateServerPhysicalName appends a dashless GUID to this prefix. The result serves as
        /// the server's physical name, its database name and its data subdirectory name.
        /// </summary>
        private const string SERVER_PHYSICAL_NAME_PREFIX = "ELSSRVR_";

        /// <summary>
        /// ManagerConfigFile and LoadConfig both join this file name to _BaseDataDirectory, so both
        /// resolve to the same file.
        /// </summary>
        private const string MANAGER_CONFIGURATION_FILE_NAME = "Manager.config";

        /// <summary>
        /// Init appends this folder to CommonApplicationData when the BaseDataDirectory app setting
        /// is missing, empty or unreadable.
        /// </summary>
        private const string BASE_DATA_DIRECTORY_POSTFIX = "FENROBEX";

        private const string HTTP_BASE_HOST_ADDRESS_URI = "http://localhost/FENROBEXManager";

        private const string SECURE_HTTP_HOST_ADDRESS_URI = "https://localhost/FENROBEXManager";

        private const string NAMED_PIPE_HOST_ADDRESS_URI = "net.pipe://localhost/FENROBEXManager";

        /// <summary>
        /// RequestManager handles all manager type requests
        /// </summary>
        private ManagerRequestManager _RequestManager;

        /// <summary>
        /// Only CreateServiceHost assigns this field. OpenServiceHost and CloseServiceHost
        /// dereference it, so CreateServiceHost must run first.
        /// </summary>
        private ServiceHost _ServiceHost;

        /// <summary>
        /// Holds the Server. It's two more likely to have one
        /// server per manager
        /// </summary>
        private FENROBEXServer _Server;

        /// <summary>
        /// LoadConfig assigns this field. Nearly every property and operation reads or saves
        /// through it, so LoadConfig must run before them.
        /// </summary>
        private FENROBEXManagerConfiguration _Config;

        /// <summary>
        /// A directory to where all manager data that could be lost on uninstall is saved
        /// </summary>
        private string _BaseDataDirectory;

        /// <summary>
        /// Holds _Logger instance
        /// </summary>
        private SolsaVelLog _Logger;

        /// <summary>
        /// The constructor sets this flag and OpenServiceHost clears it in a finally block, whether
        /// opening succeeds or fails. FindDevices refuses to run while the flag is set.
        /// </summary>
        private bool _IsLoading;

        /// <summary>
        /// Handles the monitoring of the database 
        /// Checks the database availability and verifying 
        /// that the server is loaded without the _Server._DB being null
        /// </summary>
        private FENROBEXDatabaseMonitorManager _DBMonitor;

        /// <summary>
        /// Holds the version of the executing assembly. IsVersionNewer compares it with
        /// _Config.ServerVersion, and the create and attach paths write it into that setting.
        /// </summary>
        private Version _Version;

        #endregion


        #region Properties

        /// <summary>
        /// Gets the running server 
        /// </summary>
        /// <value>The server.</value>
        public FENROBEXServer Server
        {
            get { return _Server; }
        }

        /// <summary>
        /// Returns whether the manager has an upgrade to the server
        /// </summary>
        public bool IsVersionNewer
        {
            get
            {
                return _Version < _Config.ServerVersion;
            }
        }

        /// <summary>
        /// Returns whether the manager has no database configured
        /// </summary>
        public bool IsDatabaseNeeded
        {
            get
            {
                // Checks the raw numeric value of the enum, so the result is true only when the
                // stored data source type equals -1. Every other stored value counts as
                // configured.
                return ((int)_Config.DataSourceType == -1);
            }
        }

        /// <summary>
        /// Returns false both when no server exists and when reading the server's IsUpgradeRequired
        /// throws. A caller therefore cannot tell "no upgrade" from "could not check".
        /// </summary>
        public bool IsUpgradeNeeded
        {
            get
            {
                if (_Server == null)
                {
                    return false;
                }
                else
                {
                    try
                    {

                        return _Server.IsUpgradeRequired;
                    }

                    catch
                    {
                        return false;
                    }
                }
            }
        }

        public bool IsServerRunning
        {
            get
            {
                // A missing server and any status other than Loaded both give false.
                // IsServerLoading below does the same check for the Loading status.
                return _Server != null && _Server.Status == SolsaVelStatus.Loaded;
            }
        }


        public bool IsServerLoading
        {
            get
            {
                return _Server != null && _Server.Status == SolsaVelStatus.Loading;
            }
        }


        /// <summary>
        /// Resolves the first IPv4 address of the manager's HTTP base address and of the server's
        /// SecurityServerURL setting, and reports whether they differ.
        /// </summary>
        public bool IsLocalMachineIPDifferentFromSecurityServerIP
        {
            get
            {
                // This lookup runs before the try block, so a failure resolving the manager's own
                // address reaches the caller instead of producing false.
                IPAddress LocalMachineIP = GetIPAddressOfMachine(_Config.HttpBaseHostAdressURI.ToString());
                if (Server == null)
                {
                    return false;
                }
                try
                {
                    string SecurityServerURL = Server.GetConfiguration<string>(ConfigParams.SecurityServerURL);
                    if (string.IsNullOrEmpty(SecurityServerURL))
                    {
                        // An empty or missing security server URL counts as "same machine".
                        return false;
                    }
                    Uri SecurityServerUri = new Uri(SecurityServerURL);
                    IPAddress SecurityServerIP = GetIPAddressOfMachine(SecurityServerUri.ToString());
                    bool IPSAreDifferent = (LocalMachineIP.ToString() != SecurityServerIP.ToString());
                    return IPSAreDifferent;
                }
                catch
                {
                    return false;
                }
            }
        }


        public bool IsManagerLoading
        {
            get
            {
                return _IsLoading;
            }
        }

        public string ManagerConfigFile
        {
            get
            {
                // Path.Combine throws if _BaseDataDirectory is still null, that is, before Init
                // has run.
                return Path.Combine(_BaseDataDirectory, MANAGER_CONFIGURATION_FILE_NAME);
            }
        }

        /// <summary>
        /// Full path to the root directory for the bd files
        /// </summary>
        private string FullComponentsDirectory
        {
            get
            {
                // If the configured ComponentsDirectory is an absolute path, Path.Combine returns
                // it unchanged and the base directory is ignored.
                return Path.Combine(_BaseDataDirectory, _Config.ComponentsDirectory);
            }
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXManager"/> class.
        /// </summary>
        public FENROBEXManager()
        {
            // The manager counts as loading from construction until OpenServiceHost runs.
            _IsLoading = true;
            Trace.WriteLine("FENROBEX - GC Server mode is " + GCSettings.IsServerGC.ToString());
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            // The version is published through FENROBEXGlobal as well, so CreateServer and
            // UpgradeServer read the same value from there.
            FENROBEXGlobal.Version = v;
            _Version = v;
            FENROBEXGlobal.SetApplicationAndManufaturerName();
            Trace.WriteLine("FENROBEX - Version: " + v.ToString());
            Trace.WriteLine("FENROBEX - App Name: " + FENROBEXGlobal.ApplicationName);
            try
            {
                // Drops the whole process to the Idle priority class. A failure here is only
                // traced. RemoveServer, CreateServer and FindSQLServerNetworkEngines later raise
                // their own thread to Highest for the length of their work.
                System.Diagnostics.Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Idle;
                Trace.WriteLine("FENROBEX - Base priority is Idle");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("FENROBEX - Couln't set base priority. ex:" + ex.Message);
            }

            // initialize the logger
            _Logger = SolsaVelLog.GetDummyLogInstance();

            // create the request manager
            _RequestManager = new ManagerRequestManager(this, _Logger);
        }


        #endregion


        #region IPQSProxyManager Implementation

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Init()
        {
            Trace.WriteLine("FENROBEX - Initializing Manager");

            // Clearing the field first means a failed read falls through to the default path in
            // the empty check below.
            _BaseDataDirectory = null;
            

            // Config the data directory
            try
            {
                // Reads the app setting. A missing key gives null rather than an exception, and
                // the null check below handles that case.
                _BaseDataDirectory = System.Configuration.ConfigurationManager.AppSettings["BaseDataDirectory"];
            }
            catch
            {
                Trace.WriteLine("FENROBEX - Error reading BaseDirectory from configuration file");
                string AppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                _BaseDataDirectory = Path.Combine(AppData, BASE_DATA_DIRECTORY_POSTFIX);
            }

            // The default is <CommonApplicationData>\FENROBEX.
            if (string.IsNullOrEmpty(BaseDataDirectory))
            {
                string AppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                _BaseDataDirectory = Path.Combine(AppData, BASE_DATA_DIRECTORY_POSTFIX);
            }

            // Publishes the resolved directory globally so other components share the same root.
            // Later changes made through the BaseDataDirectory setter do not update this global
            // value.
            FENROBEXGlobal.DataRootDirectory = BaseDataDirectory;
            Trace.WriteLine("FENROBEX - Base data directory is " + BaseDataDirectory);

            // On first start _Server is normally still null here. InitServer later hands the new
            // server to the monitor through its Server property, which is why Init must run before
            // InitServer.
            _DBMonitor = new FENROBEXDatabaseMonitorManager(_Logger, _Server);
            _DBMonitor.Start();
        }


        /// <summary>
        /// Pings this instance.
        /// </summary>
        public string Ping()
        {
            // Fixed reply used as a liveness check; it touches no state.
            return "Pong";
        }

        public void OpenServiceHost()
        {
            try
            {
                try
                {
                    // Only a host still in the Created state is opened. A host that is already
                    // opened, faulted or closed is left as it is and no error is raised.
                    if (_ServiceHost.State == CommunicationState.Created)
                    {
                        _ServiceHost.Open();
                    }
                }
                catch (AddressAlreadyInUseException)
                {
                    // AddressAlreadyInUseException usually means another process holds one of the
                    // endpoint addresses. It is traced separately and then rethrown unchanged.
                    Trace.WriteLine("FENROBEX - Manager: Error opening service host (already in use)");
                    Trace.WriteLine("FENROBEX - Currently, all communication bindings are not active.");
                    throw;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("FENROBEX - Manager: Error opening service host. ex: " + ex.Message);
                    Trace.WriteLine("FENROBEX - Currently, all communication bindings are not active.");
                    throw;
                }
            }
            finally
            {
                // The flag clears even when opening failed, so FindDevices becomes callable
                // although no endpoint is listening.
                _IsLoading = false;
            }

            Trace.WriteLine("FENROBEX - Manager: service host opened");

        }

        public void CloseServiceHost()
        {
            try
            {
                // Closing a faulted host throws. The failure is traced and rethrown to the caller.
                _ServiceHost.Close();
            }
            catch (Exception)
            {
                Trace.WriteLine("FENROBEX - Manager: Failed to stop server service host");
                throw;
            }
        }


        public string BaseDataDirectory
        {
            get
            {
                return _BaseDataDirectory;
            }
            set
            {
                // Overwrites only the field. Paths derived from it, such as ManagerConfigFile and
                // FullComponentsDirectory, follow the new value from then on.
                _BaseDataDirectory = value;
            }
        }

        #endregion

        #region IPQSManager Implementation
        /// <summary>
        /// Create a server and start it
        /// </summary>
        public void InitServer()
        {
            Trace.WriteLine("FENROBEX - Initializing Server");
            // Builds the server from the physical name and connection string stored in _Config, so
            // those must be saved first, as CreateServer and AttachServerToDB do. The server is
            // not started here. Any previous _Server is replaced without being disposed.
            _Server = new FENROBEXServer(_BaseDataDirectory, _Config.LocalServerPhysicalName, _Config.LocalServerConnectionString);
            Trace.WriteLine("FENROBEX - Server Created.");
            // Gives the database monitor the new instance so it watches the current server instead
            // of the old one.
            _DBMonitor.Server = _Server;
        }

        public void StartServer()
        {
            if (Server == null)
            {
                // With no server this is a silent no-op. StopServer below behaves the same way.
                return;
            }
            try
            {
                // Any exception from Start is swallowed. Callers must check IsServerRunning or
                // IsServerLoading to learn the outcome.
                Server.Start();
            }
            catch
            {
            }
        }

        public void StopServer()
        {
            if (Server == null)
            {
                return;
            }
            try
            {
                Server.Stop();
            }
            catch
            {
            }
        }

        public void RestartServer()
        {
            // StopServer swallows errors, but the Dispose call below has no null check, so
            // RestartServer needs an existing server. The new instance is built from whatever
            // _Config currently holds.
            StopServer();
            Server.Dispose();
            InitServer();
            StartServer();
        }

        public void DisposeServer()
        {
            // Drops only the reference. Neither Stop nor Dispose is called, and the monitor keeps
            // the reference it was given.
            _Server = null;
        }

        public void LoadConfig()
        {
            // Each call replaces _Config with a fresh instance read from the file. Unsaved changes
            // on the previous instance are lost.
            string configFile = System.IO.Path.Combine(_BaseDataDirectory, MANAGER_CONFIGURATION_FILE_NAME);
            _Config = new FENROBEXManagerConfiguration(configFile);
            _Config.Load();
        }

        public void DeleteConfigurationFile()
        {
            // Removes only the file on disk. The in-memory _Config keeps its values.
            if (File.Exists(ManagerConfigFile))
            {
                File.Delete(ManagerConfigFile);
            }
        }

        public void CreateServiceHost()
        {
            Trace.WriteLine("FENROBEX - Creating service host for manager");
            // Reads the enable switches from the executable's own .config file rather than from
            // Manager.config.
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // All three transports default to enabled. A missing key leaves its switch true,
            // because the null setting makes .Value throw and the catch keeps the default.
            bool isHttpEnabled = true;
            bool isHttpsEnabled = true;
            bool isNetPipeEnabled = true;
            string isHttpEnabledString;
            try
            {
                isHttpEnabledString = config.AppSettings.Settings["IsHttpEnabled"].Value;
                // bool.TryParse sets its out value to false when parsing fails. So "true" keeps
                // HTTP on, "yes" switches it off, and a missing key leaves it on.
                bool.TryParse(isHttpEnabledString, out isHttpEnabled);
            }
            catch (Exception)
            {
                Trace.WriteLine("Failed to parse Http enable string");
            }
            string isHttpsEnabledString;
            try
            {
                isHttpsEnabledString = config.AppSettings.Settings["IsHttpsEnabled"].Value;
                bool.TryParse(isHttpsEnabledString, out isHttpsEnabled);
            }
            catch (Exception)
            {
                Trace.WriteLine("Failed to parse Https enable string");
            }

            string isNetPipeEnabledString;
            try
            {
                isNetPipeEnabledString = config.AppSettings.Settings["IsNetPipeEnabled"].Value;
                bool.TryParse(isNetPipeEnabledString, out isNetPipeEnabled);
            }
            catch (Exception)
            {
                Trace.WriteLine("Failed to parse netpipe enable  string");
            }




            // Used only by the HTTPS branch to read certificate settings from the service behavior
            // configuration.
            ServiceModelSectionGroup serviceModelSectionGroup = ServiceModelSectionGroup.GetSectionGroup(config);
            try
            {
                // The host wraps this existing instance instead of a service type, which is why
                // the class is marked InstanceContextMode.Single.
                _ServiceHost = new ServiceHost(this);
                if (isHttpEnabled)
                {
                    Trace.WriteLine("FENROBEX - Creating service host for manager - basic http");

                    // The basic HTTP endpoint needs both the app setting and the
                    // EnableBasicHttpHost flag in Manager.config. HTTPS depends on the app setting
                    // alone.
                    if (_Config.EnableBasicHttpHost)
                    {
                        // The named binding configuration must exist in the .config file. If it
                        // does not, the constructor throws and the outer catch traces and
                        // rethrows.
                        Binding HttpBinding = new BasicHttpBinding("FENROBEXManagerBasicHttpBinding");
                        HttpBinding.Namespace = "FENROBEXManager";
                        _ServiceHost.AddServiceEndpoint(typeof(IPQSProxyManager), HttpBinding, _Config.HttpBaseHostAdressURI);
                        ServiceMetadataBehavior smb = _ServiceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                        // If not, add one
                        if (smb == null)
                        {
                            smb = new ServiceMetadataBehavior();
                            // Metadata is exported with WS-Policy 1.5 and, as set below, published
                            // over HTTP GET at the same address as the basic HTTP endpoint.
                            smb.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
                            _ServiceHost.Description.Behaviors.Add(smb);
                        }
                        // Enable metadata publishing.
                        if (HttpBinding != null)
                        {
                            smb.HttpGetEnabled = true;
                            smb.HttpGetUrl = _Config.HttpBaseHostAdressURI;
                        }
                        else
                        {
                            smb.HttpGetEnabled = false;
                        }
                    }
                }
                if (isHttpsEnabled)
                {
                    Trace.WriteLine("FENROBEX - Creating service host for manager - https");
                    WSHttpBinding HttpsBinding = new WSHttpBinding("FENROBEXManagerSecureHttpBinding");
                    HttpsBinding.Namespace = "FENROBEXManager";
                    _ServiceHost.AddServiceEndpoint(typeof(IPQSProxyManager), HttpsBinding, _Config.HttpsAddressURI);
                    try
                    {
                        // Reads certificate lookup details from the FENROBEXManagerServiceBehavior
                        // element and applies them to this host's credentials. Any failure,
                        // including a missing element, is logged and the HTTPS endpoint stays
                        // added without those settings.
                        ServiceBehaviorElement se = serviceModelSectionGroup.Behaviors.ServiceBehaviors["FENROBEXManagerServiceBehavior"];
                        System.Configuration.PropertyInformation pi = se.ElementInformation.Properties["serviceCredentials"];
                        ServiceCredentialsElement srvCred = pi.Value as ServiceCredentialsElement;
                        X509FindType x509findType = srvCred.ServiceCertificate.X509FindType;
                        StoreLocation storeLocation = srvCred.ServiceCertificate.StoreLocation;
                        StoreName storeName = srvCred.ServiceCertificate.StoreName;
                        string findValue = srvCred.ServiceCertificate.FindValue;
                        // The certificate and the peer validation mode are applied only when a
                        // find value is configured.
                        if (!string.IsNullOrEmpty(findValue))
                        {
                            _ServiceHost.Credentials.ServiceCertificate.SetCertificate(storeLocation, storeName, x509findType, findValue);
                            _ServiceHost.Credentials.Peer.PeerAuthentication.CertificateValidationMode = srvCred.Peer.PeerAuthentication.CertificateValidationMode;
                        }
                    }
                    catch (Exception  ex )
                    {
                        _Logger.Report(LogType.High, "Failed retrieve Authentication Info for SSL", SolsaVelLog.TagList(LogTag.BusinessFlow), ex);
                    }

                }
                if (isNetPipeEnabled)
                {
                    Trace.WriteLine("FENROBEX - Creating service host for manager - named pipe");
                    if (_Config.EnableNamedPipeHost)
                    {
                        Binding NetPipeBinding = new NetNamedPipeBinding("FENROBEXManagerNamedPipeBinding");
                        NetPipeBinding.Namespace = "FENROBEXManager";
                        _ServiceHost.AddServiceEndpoint(typeof(IPQSProxyManager), NetPipeBinding, _Config.NamedPipeHostAdressURI);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exceptiopn while executing CreateServiceHost for manager. ex: " + ex.Message);
                throw;
            }
        }

        public void SetDatabaseConfig(DataSourceType SourceType, string ConnectionString)
        {
            // Persists the new data source immediately. The running server is not touched.
            _Config.DataSourceType = SourceType;
            _Config.DataSourceConnectionString = ConnectionString;
            _Config.Save();
        }

        public void CreateServerDatabase(string ConnectionString, DataSourceType SourceType, Version Version)
        {
            DatabaseUtilities.CreateServerDB(ConnectionString, SourceType, Version);
        }

        public bool UpdateServerConnectionString(string DatabaseServerName, string DatabaseName,
            DataSourceType DataSourceType, string UserName, string Password)
        {
            // All four strings must be non-empty before anything is stopped or saved.
            if (string.IsNullOrEmpty(DatabaseServerName))
            {
                throw new ArgumentNullException("DatabaseServerName");
            }

            if (string.IsNullOrEmpty(DatabaseName))
            {
                throw new ArgumentNullException("DatabaseName");
            }

            if (string.IsNullOrEmpty(DatabaseServerName))
            {
                throw new ArgumentNullException("DatabaseServerName");
            }

            if (string.IsNullOrEmpty(UserName))
            {
                throw new ArgumentNullException("UserName");
            }

            if (string.IsNullOrEmpty(Password))
            {
                throw new ArgumentNullException("Password");
            }
            SolsaVelLog logger = SolsaVelLog.GetDummyLogInstance();

            // Server is dereferenced here, outside the try, so calling this with no server throws
            // instead of returning false.
            logger.Report(LogType.Debug, "Updating Server, " + Server.PhysicalName + ", connection string", SolsaVelLog.TagList(LogTag.Database));
            try
            {
                string DataDirectory = Server.DataRootDirectory;

                // The server's own host is closed and the server stopped and disposed before the
                // new string is built. It is not restarted here; the new string takes effect only
                // when InitServer next builds a server from _Config.
                Server.CloseServiceHost();
                Server.Stop();
                Server.Dispose();

                // Only SqlServer is supported. Any other type makes BuildConnectionString throw
                // NotSupportedException, which the catch turns into false after the server has
                // already been stopped.
                string queryConnectionString = BuildConnectionString(DatabaseName, DatabaseServerName, DataSourceType,
                                                                     UserName, Password);


                _Config.LocalServerPhysicalName = Server.PhysicalName;
                _Config.LocalServerConnectionString = queryConnectionString;

                _Config.Save();

                logger.Report(LogType.Normal, "The server " + Server.PhysicalName + " connection string was updated successfully", SolsaVelLog.TagList(LogTag.Database));
                return true;
            }
            catch
            {
                // Every failure comes back as false and nothing is logged.
                return false;
            }
        }

        /// <summary>
        /// Search For SQL Instances In Network. 
        /// Takes into account What Instances are already Loaded on the current server
        /// </summary>
        /// <param name="ServerName">The server on which to search</param>
        public List<DatabaseInfo> FindSQLServerDatabaseList(string ServerName, string UserName, string Password)
        {
            // The database list is then filtered against the current server's local components.
            List<DatabaseInfo> list = DatabaseUtilities.GetDatabaseList(ServerName, UserName, Password);
            List<DatabaseInfo> availableDatabases = new List<DatabaseInfo>();
            if (Server != null)
            {
                List<SolsaVelDescriptor> comps = Server.GetLocalComponents();
                HashSet<string> set = new HashSet<string>();
                foreach (SolsaVelDescriptor descriptor in comps)
                {
                    // Collects the physical names of local components. A database whose name
                    // matches one of them is taken to be in use.
                    set.Add(descriptor.PhysicalName);
                }

                foreach (DatabaseInfo inf in list)
                {
                    // Example: databases [Sales, ELSSRVR_ab12…] with a component named
                    // ELSSRVR_ab12… leave only [Sales].
                    if (!set.Contains(inf.DatabaseName))
                    {
                        availableDatabases.Add(inf);
                    }
                }
            }
            else
            {
                // With no server, the helper's list is returned as it is, without filtering.
                availableDatabases = list;
            }
            return availableDatabases;

        }

        public bool CheckSQLDatabaseConnection(string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            return SQLUtils.IsServiceRunning(DatabaseInstanceName, DatabaseName, UserName, Password);
        }

        /// <summary>
        /// Attach the loaded server to a new database
        /// </summary>
        public SolsaVelDescriptor CreateServerWithNewDB(DataSourceType DatabaseType,
            string DatabaseServerName, string DatabaseUserID, string DatabasePassword)
        {
            // CreateServer logs failures instead of throwing, except for empty arguments. Success
            // is therefore judged only by _Server being non-null afterwards.
            CreateServer(FullComponentsDirectory, DatabaseType, DatabaseServerName, DatabaseUserID, DatabasePassword);
            if (_Server != null)
            {
                // CreateServer does not store the data source type, so it is saved here together
                // with the version.
                _Config.DataSourceType = DatabaseType;
                _Config.ServerVersion = _Version;
                _Config.Save();
                return _Server.GetComponentDescriptor();
            }
            return null;
        }

        public SolsaVelDescriptor CreateServerWithExistingDB(DataSourceType DatabaseType,
            string PhysicalName, string DatabaseServerName, string DatabaseName,
            string DatabaseUserID, string DatabasePassword)
        {
            // AttachServerToDB lets its failures propagate. When it returns, a started server
            // exists and its descriptor is read below.
            AttachServerToDB(PhysicalName, FullComponentsDirectory, DatabaseType, DatabaseServerName,
                    DatabaseName, DatabaseUserID, DatabasePassword);
            return Server.GetComponentDescriptor();
        }

        public SolsaVelDescriptor GetServerDescriptor()
        {
            if (_Server != null)
            {
                // Returns null instead of throwing when no server exists.
                return _Server.GetComponentDescriptor();
            }
            return null;
        }

        public void RemoveServer(bool DeleteDatabase, bool DeleteBaseDirectory)
        {
            // The thread runs at Highest priority during removal, and the finally block restores
            // the caller's priority.
            ThreadPriority oldPriority = Thread.CurrentThread.Priority;
            try
            {
                if (_Server != null)
                {
                    _Logger.Report(LogType.Normal,
                        "Removing Server " + _Server.PhysicalName, SolsaVelLog.TagList(LogTag.Configuration));
                }
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
                try
                {
                    // A null _Server makes this call throw into the catch, so removal continues
                    // and still clears the configuration.
                    _Server.Stop();
                }
                catch
                {
                    _Logger.Report(LogType.High, "Failed to stop Server while trying to remove", SolsaVelLog.TagList(LogTag.BusinessFlow));
                }
                // The configuration is cleared and saved before shutdown and disposal. Even if
                // later steps fail, the saved settings no longer point at this server.
                _Config.LocalServerPhysicalName = string.Empty;
                _Config.LocalServerConnectionString = string.Empty;
                _Config.DataSourceType = DataSourceType.Unknown;
                // A default Version is 0.0, so IsVersionNewer becomes true for any configured
                // version above that.
                _Config.ServerVersion = new Version();
                _Config.Save();

                try
                {
                    // give the server some time to shutdown
                    _Server.StopSync(TimeSpan.FromSeconds(10));
                    // After a stop that may take up to ten seconds, this adds one more second
                    // before disposal.
                    Thread.Sleep(1000);
                }
                catch
                {
                    _Logger.Report(LogType.High, "Failed to execute stop Server while removing", SolsaVelLog.TagList(LogTag.Configuration));
                }
                if (_Server != null)
                {
                    // get the database details before disposing the server
                    DataSourceType datasourcetype = _Server.DataSourceType;
                    string connstring = _Server.DatabaseConnectionString;
                    string directory = _Server.DataRootDirectory;

                    _Server.Dispose();

                    if (DeleteDatabase)
                    {
                        _Logger.Report(LogType.Debug,
                            "Removing DB for Server " + _Server.PhysicalName, SolsaVelLog.TagList(LogTag.Configuration));

                        try
                        {
                            // A failed database drop is logged and removal still goes on.
                            // Unsupported data source types also end up here through
                            // NotSupportedException.
                            RemoveDatabase(datasourcetype, connstring);
                        }
                        catch (Exception ex)
                        {
                            _Logger.Report(LogType.High,
                                "Error removing DB for Server " + _Server.PhysicalName, SolsaVelLog.TagList(LogTag.Configuration), ex);
                        }
                    }
                }

                if (_Server != null)
                {
                    _Server.CloseServiceHost();

                    _Logger.Report(LogType.Normal,
                        "Server " + _Server.PhysicalName + " was removed", SolsaVelLog.TagList(LogTag.Configuration));
                }

                // The reference is cleared only when no exception escaped the steps above.
                _Server = null;
            }
            finally
            {
                Thread.CurrentThread.Priority = oldPriority;
            }
        }

        public void RemoveDatabase(DataSourceType DataSourceType, string DatabaseInstanceName, string DatabaseName, string UserName, string Password)
        {
            // All four values must be non-empty. The exception for DatabaseName carries the
            // parameter name "PhysicalName".
            if (string.IsNullOrEmpty(DatabaseName))
            {
                throw new ArgumentNullException("PhysicalName");
            }

            if (string.IsNullOrEmpty(DatabaseInstanceName))
            {
                throw new ArgumentNullException("DatabaseInstanceName");
            }

            if (string.IsNullOrEmpty(UserName))
            {
                throw new ArgumentNullException("UserName");
            }

            if (string.IsNullOrEmpty(Password))
            {
                throw new ArgumentNullException("Password");
            }


            string msg = "Removing Database " + DatabaseName;

            _Logger.Report(LogType.Debug, msg, SolsaVelLog.TagList(LogTag.Configuration));

            string connString;

            // Builds the connection string with SQLUtils, not with the private
            // BuildConnectionString, so the localhost rewrite done there does not apply.
            connString = SQLUtils.BuildConnectionString(DatabaseInstanceName, DatabaseName, UserName, Password);

            // Failures propagate, so the success message below is logged only after the drop
            // returns.
            RemoveDatabase(DataSourceType, connString);
            msg = "Database " + DatabaseName + " removed successfully";

            _Logger.Report(LogType.Normal, msg, SolsaVelLog.TagList(LogTag.Configuration));
        }

        /// <summary>
        /// Gets the local server physical name.
        /// </summary>
        /// <value>The local server physical name.</value>
        public string LocalServerPhysicalName
        {
            get
            {
                // Prefers the live server's name. Otherwise it falls back to the saved setting,
                // which is empty after RemoveServer.
                if (_Server != null)
                {
                    return _Server.PhysicalName;
                }
                else
                {
                    return _Config.LocalServerPhysicalName;
                }
            }
        }


        public void UpgradeServer(string PhysicalName)
        {
            // Accepts only the current server's physical name or the one fixed literal below.
            // _Server must exist, because it is dereferenced before any other check.
            if ((_Server.PhysicalName != PhysicalName)
                && (PhysicalName != "ELSSRVR_$$$$$$$$$$"))
            {
                throw new ArgumentException("The selected server is not supported!");
            }

            // A null database version is logged but does not stop the method.
            Version DBVer = _Server.DatabaseVersion;
            if (DBVer == null)
            {
                _Logger.Report(LogType.High, "Could not get component " + PhysicalName + " database version.", SolsaVelLog.TagList(LogTag.BusinessFlow));
            }

            // A null version fails this equality test and the greater-than test below, so the
            // upgrade is still attempted.
            if (DBVer == FENROBEXGlobal.Version)
            {
                _Logger.Report(LogType.Normal, "Component " + PhysicalName + " is already in current version", SolsaVelLog.TagList(LogTag.BusinessFlow));
                return;
            }
            if (DBVer > FENROBEXGlobal.Version)
            {
                _Logger.Report(LogType.Low, "Component " + PhysicalName + " is of higher version and cannot be upgraded", SolsaVelLog.TagList(LogTag.BusinessFlow));
                return;
            }

            _Logger.Report(LogType.Normal, "Upgrading component " + PhysicalName, SolsaVelLog.TagList(LogTag.BusinessFlow));
            try
            {
                // Upgrades the schema to the program version, reloads the server's state, then
                // starts the server if it is not already running. Any failure is logged, not
                // rethrown.
                DatabaseUtilities.UpgradeServer(FENROBEXGlobal.Version, _Server.DatabaseConnectionString, _Server.DataSourceType);
                _Server.Refresh();
                if (!_Server.IsRunning)
                {
                    _Server.Start();
                }
            }
            catch (Exception ex)
            {
                _Logger.Report(LogType.High, "Upgrade failed", SolsaVelLog.TagList(LogTag.BusinessFlow), ex);
            }

        }

        public bool CheckSQLInstanceRunning(string DatabaseEngine, DataSourceType DataSourceType, string UserName, string Password)
        {
            // Only the engine name and credentials reach the check. Passing null as the database
            // name tests the instance itself rather than one database.
            return SQLUtils.IsServiceRunning(DatabaseEngine, null, UserName, Password);
        }

        public List<DatabaseServerInfo> FindSQLServerNetworkEngines()
        {
            ThreadPriority oldPriority = Thread.CurrentThread.Priority;
            try
            {
                // Network discovery runs at Highest thread priority. The finally block restores
                // the previous priority even when discovery throws.
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
                return SQLServerDiscovery.GetNetworkServers();

            }
            finally
            {
                Thread.CurrentThread.Priority = oldPriority;
            }
        }

        public List<DatabaseServerInfo> FindSQLServerLocalEngines()
        {
            // Unlike the network search, this runs at the thread's current priority.
            return SQLServerDiscovery.GetLocalServers();
        }

        public Version GetVersion()
        {
            return _Version;
        }

        public FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request)
        {
            if (Request == null)
            {
                // A null request is rejected with a BadRequest fault before it reaches the request
                // manager.
                FENROBEXFault fault = new FENROBEXFault("Empty request", FENROBEXFaultCode.BadRequest);
                throw new FaultException<FENROBEXFault>(fault);
            }
            try
            {
                return _RequestManager.HandleRequest(Request);
            }
            catch (Exception ex)
            {
                // Any exception from the handler, including a fault it threw itself, is rewrapped
                // as a ServerError fault that carries only its message.
                FENROBEXFault fault = new FENROBEXFault(ex.Message, FENROBEXFaultCode.ServerError);
                throw new FaultException<FENROBEXFault>(fault);
            }
        }


        public List<DeviceInfo> FindDevices(TimeSpan Timeout)
        {
            // Device scanning is refused until OpenServiceHost has run and cleared the loading
            // flag.
            if (_IsLoading)
            {
                throw new InvalidOperationException("Manager is not running");
            }
            DeviceScanner scanner = new DeviceScanner();
            List<DeviceInfo> ret = scanner.ScanNetwork(Timeout);
            return ret;
        }
        #endregion

        #region private methods

        private IPAddress GetIPAddressOfMachine(string url)
        {
            IPAddress ipToUse = null;
            // The Uri constructor throws on a relative or malformed string, before any lookup
            // takes place.
            Uri machineUri = new Uri(url);
            List<IPAddress> IpAddresses = new List<IPAddress>();
            // if the url is localhost then use the addresses of this host
            if (url.ToLower().Contains("localhost") || url.ToLower().Contains("127.0.0.1"))
            {
                IpAddresses.AddRange(Dns.GetHostAddresses(Dns.GetHostName()));
            }
            else
            {
                IPAddress[] ipAddresses = Dns.GetHostAddresses(machineUri.DnsSafeHost);
                for (int i = 0; i < ipAddresses.Length; i++)
                {
                    IpAddresses.Add(ipAddresses[i]);
                }
            }

            // find the ifrst IpV4
            foreach (IPAddress IpAddress in IpAddresses)
            {
                if (IpAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipToUse = IpAddress;
                    break;
                }
            }


            return ipToUse;
        }
        private void CreateBaseDirectory()
        {
            if (!Directory.Exists(_BaseDataDirectory))
            {
                try
                {
                    Directory.CreateDirectory(_BaseDataDirectory);
                    Trace.WriteLine("FENROBEX - Base data directory didn't exist and was created.");
                }
                catch
                {
                    Trace.WriteLine("FENROBEX - Error creating Base data directory.");
                }
            }
        }


        private static string GenerateServerPhysicalName()
        {
            // Guid.ToString() gives 36 characters including four dashes. Removing the dashes
            // leaves 32 hex digits, so names are "ELSSRVR_" plus 32 characters, 40 in all.
            string physicalName = SERVER_PHYSICAL_NAME_PREFIX + Guid.NewGuid().ToString().Replace("-", string.Empty);
            return physicalName;
        }



        /// <summary>
        /// Creates the Server.
        /// </summary>
        /// <param name="BaseDirectory">The base directory.</param>
        /// <param name="DataSourceType">Type of the datasource.</param>
        /// <param name="DatabaseInstanceName">Name of the database instance.</param>
        /// <param name="UserName">Name of the user.</param>
        /// <param name="Password">The password.</param>
        /// <exception cref="ArgumentNullException">BaseDirectory - physical name/db name</exception>
        private void CreateServer(string BaseDirectory, DataSourceType DataSourceType, string DatabaseInstanceName, string UserName, string Password)
        {
            // Argument checks run outside the try, so empty values throw to the caller instead of
            // being logged.
            if (string.IsNullOrEmpty(BaseDirectory))
            {
                throw new ArgumentNullException("BaseDirectory");
            }

            if (string.IsNullOrEmpty(DatabaseInstanceName))
            {
                throw new ArgumentNullException("DatabaseInstanceName");
            }

            if (string.IsNullOrEmpty(UserName))
            {
                throw new ArgumentNullException("UserName");
            }

            if (string.IsNullOrEmpty(Password))
            {
                throw new ArgumentNullException("Password");
            }

            ThreadPriority oldPriority = Thread.CurrentThread.Priority;
            try
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;

                // create the physical name
                string physicalName = GenerateServerPhysicalName();

                // create the connection string
                string connectionString = SQLUtils.BuildConnectionString(DatabaseInstanceName, physicalName, UserName, Password);
                // the data directory is the same as the physical name
                string directory = Path.Combine(BaseDirectory, physicalName);
                // Only SqlServer is supported. Any other type throws NotSupportedException, which
                // the catch below logs.
                switch (DataSourceType)
                {
                    case DataSourceType.SqlServer:
                        // The database is created first and named after the physical name. A later
                        // failure leaves it in place, because nothing here undoes earlier steps.
                        DatabaseUtilities.CreateServerDB(connectionString, DataSourceType, FENROBEXGlobal.Version);
                        break;
                    default:
                        throw new NotSupportedException();
                }

                Directory.CreateDirectory(directory);

                // set the values in the config file
                _Config.LocalServerPhysicalName = physicalName;
                _Config.LocalServerConnectionString = connectionString;
                // Only the name, connection string and version are stored. The caller,
                // CreateServerWithNewDB, saves the data source type.
                _Config.ServerVersion = _Version;

                // save the config file
                _Config.Save();
                // create the server
                InitServer();

                // InitServer does not start the server, so it is started explicitly here.
                _Server.Start();
            }
            catch (Exception ex)
            {
                // Every failure after validation is logged and swallowed, and _Server may still be
                // null.
                _Logger.Report(LogType.High, "FENROBEX - Server failed creation", ex);
            }
            finally
            {
                Thread.CurrentThread.Priority = oldPriority;
            }
        }

        private void AttachServerToDB(string PhysicalName, string ComponentsBaseDirectory,
            DataSourceType DataSourceType, string DatabaseInstanceName,
            string DatabaseName, string UserName, string Password)
        {
            // These checks duplicate those of the overload it calls, but they catch an empty
            // database name that the connection string would otherwise hide.
            if (string.IsNullOrEmpty(PhysicalName))
            {
                throw new ArgumentNullException("PhysicalName");
            }

            if (string.IsNullOrEmpty(ComponentsBaseDirectory))
            {
                throw new ArgumentNullException("BaseDirectory");
            }

            if (string.IsNullOrEmpty(DatabaseInstanceName))
            {
                throw new ArgumentNullException("DatabaseInstanceName");
            }

            if (string.IsNullOrEmpty(DatabaseName))
            {
                throw new ArgumentNullException("DatabaseName");
            }

            if (string.IsNullOrEmpty(UserName))
            {
                throw new ArgumentNullException("UserName");
            }

            if (string.IsNullOrEmpty(Password))
            {
                throw new ArgumentNullException("Password");
            }

            // Builds the connection string from the parts and hands it to the overload below.
            string connectionString = SQLUtils.BuildConnectionString(DatabaseInstanceName, DatabaseName, UserName, Password);
            AttachServerToDB(PhysicalName, ComponentsBaseDirectory, DataSourceType, connectionString);
        }


        /// <summary>
        /// Saves the server identity to Manager.config, makes sure its data folders exist, then
        /// builds and starts the server. Failures propagate to the caller, and the configuration is
        /// already saved by then.
        /// </summary>
        private void AttachServerToDB(string PhysicalName, string componentsBaseDirectory,
            DataSourceType DataSourceType, string connectionString)
        {
            if (string.IsNullOrEmpty(PhysicalName))
            {
                throw new ArgumentNullException("PhysicalName");
            }

            if (string.IsNullOrEmpty(componentsBaseDirectory))
            {
                throw new ArgumentNullException("BaseDirectory");
            }

            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("ConnectionString");
            }

            // the data directory is the same as the physical name
            string directory = Path.Combine(componentsBaseDirectory, PhysicalName);

            // set the values in the config file

            _Config.LocalServerConnectionString = connectionString;
            _Config.LocalServerPhysicalName = PhysicalName;
            _Config.DataSourceType = DataSourceType;
            _Config.ServerVersion = _Version;

            // save the config file
            _Config.Save();

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // The Data\Outgoing subfolder is created here so the server finds it on start.
            // Directory.CreateDirectory would also create the parent, so the earlier check only
            // avoids a redundant call.
            if (!Directory.Exists(Path.Combine(directory, @"Data\Outgoing")))
            {
                Directory.CreateDirectory(Path.Combine(directory, @"Data\Outgoing"));
            }
            InitServer();

            _Server.Start();
        }

        /// <summary>
        /// Removes the DB.
        /// </summary>
        /// <param name="ConnectionString">The connection string.</param>
        private void RemoveDatabase(DataSourceType DataSourceType, string ConnectionString)
        {
            // Only SqlServer databases can be dropped. Other types throw NotSupportedException to
            // the caller.
            switch (DataSourceType)
            {
                case DataSourceType.SqlServer:
                    DatabaseUtilities.RemoveDB(ConnectionString, DataSourceType.SqlServer);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds the connection string (also used in the UI layer to
        /// create a preview of the connection string).
        /// </summary>
        /// <param name="DatabaseName">Name of the database.</param>
        /// <param name="DataSourceType">Type of the data source.</param>
        /// <param name="UserName">Name of the user.</param>
        /// <param name="Password">The password.</param>

        private string BuildConnectionString(string DatabaseName, string DatabaseInstanceName, DataSourceType DataSourceType, string UserName, string Password)
        {
            string connectionString = null;
            switch (DataSourceType)
            {
                case DataSourceType.SqlServer:
                    {
                        // Every occurrence of "localhost" in the instance name becomes "(local)".
                        // For example, "localhost\INST1" becomes "(local)\INST1". A null instance
                        // name throws here.
                        if (DatabaseInstanceName.Contains("localhost"))
                        {
                            DatabaseInstanceName = DatabaseInstanceName.Replace("localhost", "(local)");
                        }

                        SqlConnectionStringBuilder ConnBuilder = new SqlConnectionStringBuilder();
                        ConnBuilder.DataSource = DatabaseInstanceName;
                        ConnBuilder.InitialCatalog = DatabaseName;
                        ConnBuilder.UserID = UserName;
                        ConnBuilder.Password = Password;

                        // Produces SQL authentication text such as "Data
                        // Source=(local)\INST1;Initial Catalog=Db1;User ID=u;Password=p".
                        // Integrated security is never set.
                        connectionString = ConnBuilder.ToString();
                        break;
                    }
                default:
                    // Only SqlServer has a connection string format here. Other types throw before
                    // anything is returned.
                    throw new NotSupportedException();
            }

            return connectionString;
        }





        #endregion
    }
}
