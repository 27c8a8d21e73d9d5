/*
 * Keeps the client's one process-wide registry of servers: a dictionary of connection settings and
 * a dictionary of live SolsaVelRepository objects. Both are keyed by server physical name, or by
 * URL text until a server reports its name. Settings are read from and written to a Servers.config
 * file placed beside the per-user application config; passwords pass through EncryptDataWithDES on
 * write and DecryptDataWithDES on read, and stay plain in memory. InitRepositories builds
 * repositories only from settings already loaded, and StartRepositories starts only what was
 * built, so those calls go in that order. Child repository events arrive at the rep_ handlers,
 * which either rearrange the two dictionaries or re-raise them as this class's events. Connection
 * probes and database queries use a manager proxy built for each call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml;

using FENROBEX.DBFramework;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Network.Database;
using FENROBEX.Server.Common.Network.Device;
using FENROBEX.Server.Common.Network.SolsaVel;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Xml;

namespace FENROBEX.Client.Winform.Utils
{
    /// <summary>
    /// The private constructor and the static _Instance field make one shared object, so both
    /// dictionaries are application-wide state. A change made through any caller is seen by every
    /// other caller, and the same event handlers fire no matter which screen triggered the change.
    /// </summary>
    public class FENROBEXRepository
    {
        #region --- Private Declarations ---
        /// <summary>
        /// The type's static initializer creates this field once, before the class is first used.
        /// Instance therefore never returns null, and the private constructor runs exactly once per
        /// process.
        /// </summary>
        private static readonly FENROBEXRepository _Instance = new FENROBEXRepository();

        /// <summary>
        /// This is only a file name. The constructor joins it to the directory of the per-user
        /// config file, and every load, save and delete in this class uses the resulting full path.
        /// </summary>
        private const string SERVERS_CONFIG = "Servers.config";

        /// <summary>
        /// Holds one live repository per server. The key is the physical name, or the URL text
        /// while a repository is still waiting for its server to report a name (see
        /// CreateServerWithExistingDB and rep_eServerLoaded). The keys are meant to match those of
        /// _ServersConfigurations.
        /// </summary>
        private Dictionary<string, SolsaVelRepository> _ServersRepositories;
        /// <summary>
        /// Holds the connection settings written to Servers.config, with the same keys as the
        /// repositories. Passwords here are plain text: loading decrypts them, and
        /// SaveServersConfigurations encrypts them only for the moment of writing.
        /// </summary>
        private Dictionary<string, ServerConfigDetails> _ServersConfigurations;

        /// <summary>
        /// This container is serialized as a whole by the plural SaveServersConfigurations and
        /// LoadServersConfigurations. A save refills its list from _ServersConfigurations, and a
        /// load replaces the whole object with the one read from disk.
        /// </summary>
        private ConfigurationWrapper _ConfigurationWrapper;
        /// <summary>
        /// Full path of Servers.config. It is set once in the constructor and never reassigned, so
        /// every file method here acts on the same file.
        /// </summary>
        private FileInfo _LocalUserConfigurationFilePath;
        private readonly Version _DefaultVersion = new Version(4, 1, 0);
        /// <summary>
        /// Many methods that change or walk the two dictionaries lock this object. Monitor locks
        /// are re-entrant on the same thread, so nested calls do not block. Examples are
        /// CleanDuplicateServerConfigurationsAndRepositories calling rep_eRemoveRepository, and
        /// CreateServer calling SaveServersConfigurations.
        /// </summary>
        private object _RepositoryLock = new object();

        #endregion

        #region --- Constructor ---

        /// <summary>
        /// Creates empty dictionaries and works out the file path, but reads nothing from disk.
        /// LoadServersConfiguration or LoadServersConfigurations must run before any settings
        /// exist.
        /// </summary>
        private FENROBEXRepository()
        {
            _ServersConfigurations = new Dictionary<string, ServerConfigDetails>();
            _ConfigurationWrapper = new ConfigurationWrapper();
            _ServersRepositories = new Dictionary<string, SolsaVelRepository>();

            // initialize the user config file parameters
            string executionFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            // OpenExeConfiguration with PerUserRoamingAndLocal yields the path of the user's local
            // user.config file. Only its directory is kept, so Servers.config sits in that
            // per-user, per-application folder. The path is computed even when neither file exists
            // yet.
            FileInfo file = new FileInfo(executionFile);
            _LocalUserConfigurationFilePath = new FileInfo(Path.Combine(file.DirectoryName, SERVERS_CONFIG));
        }

        #endregion

        #region --- GetAServer ---

        /// <summary>
        /// Returns the server record of the first repository, in dictionary order, that has one.
        /// Along the way it collects the keys of repositories whose server record is absent, and
        /// removes them only if a later repository does have a record.
        /// </summary>
        private SolsaVelServerRecord GetAServer()
        {
            List<string> serversToRemove = new List<string>();

            ICollection<string> keys = _ServersRepositories.Keys;
            foreach (string key in keys)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    // GetServer looks up the record each repository stores under the server's own
                    // name. A null result means that repository has no loaded server record.
                    SolsaVelServerRecord server = GetServer(key);
                    if (server == null)
                    {
                        serversToRemove.Add(key);
                        continue;
                    }

                    // communication has restored
                    foreach (string serverToRemove in serversToRemove)
                    {
                        // Each key is passed as both the server and the component. That makes
                        // RemoveComponentFromRepository drop the whole repository and its
                        // settings, save the file and raise eDisconnectedFromServer. The method
                        // returns right after these removals, so the loop over keys is not resumed
                        // over the changed dictionary.
                        RemoveComponentFromRepository(serverToRemove, serverToRemove);
                    }

                    return server;
                }
            }

            // Reached when there are no repositories or none has a server record. In that case the
            // keys collected above are left in place and nothing is removed.
            return null;
        }
        #endregion

        #region --- GetManagerProxy ---

        /// <summary>
        /// Builds a manager proxy with the global security mode and the global SSL-error setting.
        /// The proxy's SSL policy callbacks are routed through Proxy_eSslPolicyErrors to this
        /// class's eSslPolicyErrors event. The caller owns and disposes the proxy, as GetServer and
        /// CheckConnection do with using blocks.
        /// </summary>
        private FENROBEXManagerProxy GetManagerProxy(Uri url, FENROBEXProxyFactory.Bindings binding)
        {
            FENROBEXManagerProxy managerProxy = new FENROBEXManagerProxy(url, binding, Globals.SecurityMode, Globals.IgnoreSSLErrors);
            managerProxy.eSslPolicyErrors += new FENROBEXManagerProxy.NotifySslPolicyErrors__delegate(Proxy_eSslPolicyErrors);
            return managerProxy;
        }
        #endregion

        #region --- PRIVATE DECL ---

        #region --- eRepositoryChanged ---

        public event NotifyRepositoryChanged__delegate eRepositoryChanged;
        /// <summary>
        /// Like every Notify helper in this region, this raises its event only when at least one
        /// handler is attached. The null check keeps an unsubscribed event from throwing
        /// NullReferenceException.
        /// </summary>
        private void NotifyRepositoryChanged()
        {
            if (eRepositoryChanged != null)
                eRepositoryChanged();
        }
        #endregion

        #region --- eItemRepositoryChanged ---

        public event NotifyItemRepositoryChanged__delegate eItemRepositoryChanged;
        /// <summary>
        /// Raised directly by RemoveComponentFromRepository, and forwarded from child repositories
        /// by rep_eItemRepositoryChanged. Handlers may therefore see either this object or a
        /// SolsaVelRepository as sender.
        /// </summary>
        private void NotifyItemRepositoryChanged(object sender, RepositoryItemEventArgs e)
        {
            if (eItemRepositoryChanged != null)
                eItemRepositoryChanged(sender, e);
        }
        #endregion

        #region --- eServerLoaded ---

        public event NotifyServerLoaded__delegate eServerLoaded;
        private void NotifyServerLoaded(object sender, RepositoryItemEventArgs e)
        {
            if (eServerLoaded != null)
                eServerLoaded(sender, e);
        }
        #endregion

        #region --- eLoginRequired ---

        public event NotifyLoginRequired__delegate eLoginRequired;
        /// <summary>
        /// Fired through rep_eLoginRequired when a child repository reports that its server needs a
        /// login. The argument is the name the repository passed on.
        /// </summary>
        private void NotifyLoginRequired(string serverPhysicalName)
        {
            if (eLoginRequired != null)
                eLoginRequired(serverPhysicalName);
        }
        #endregion

        #region --- eNoMoreUpgradedComponentes ---

        public event NotifyNoMoreUpgradedComponents__delegate eNoMoreUpgradedComponents;
        private void NotifyNoMoreUpgradedComponentes(string serverPhysicalName)
        {
            if (eNoMoreUpgradedComponents != null)
                eNoMoreUpgradedComponents(serverPhysicalName);
        }

        #endregion

        #region --- eRemoveRepository ---

        public event NotifyRemoveRepository__delegate eRemoveRepository;
        private void NotifyRemoveRepository(string serverPhysicalName)
        {
            if (eRemoveRepository != null)
                eRemoveRepository(serverPhysicalName);
        }

        #endregion

        #region --- eLocalMachineIPAndServerIPAreDifferent ---

        public event NotifyLocalMachineIPAndServerIPAreDifferent__delegate eLocalMachineIPAndServerIPAreDifferent;
        /// <summary>
        /// Forwarded unchanged from a child repository by
        /// rep_eLocalMachineIPAndServerIPAreDifferent. This class takes no action of its own on it.
        /// </summary>
        private void NotifyLocalMachineIPAndServerIPAreDifferent(string serverPhysicalName)
        {
            if (eLocalMachineIPAndServerIPAreDifferent != null)
                eLocalMachineIPAndServerIPAreDifferent(serverPhysicalName);
        }

        #endregion

        #region --- eSecurityEnabledWithoutSSL ---

        public event NotifySecurityEnabledWithoutSSL__delegate eSecurityEnabledWithoutSSL;
        /// <summary>
        /// Forwarded unchanged from a child repository by rep_eSecurityEnabledWithoutSSL, together
        /// with the binding that repository reported.
        /// </summary>
        private void NotifySecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            if (eSecurityEnabledWithoutSSL != null)
                eSecurityEnabledWithoutSSL(serverPhysicalName, binding);
        }
        #endregion

        #region --- eProblemSavingConfiguration ---

        public event NotifyProblemSavingConfiguration__delegate eProblemSavingConfiguration;
        /// <summary>
        /// Raised by SaveServersConfigurations in three cases: the folder cannot be created, a
        /// SecurityException occurs, or an unexpected exception occurs. A
        /// DirectoryNotFoundException or IOException while serializing shows a message box instead
        /// of raising this event. The argument is the full path of Servers.config.
        /// </summary>
        private void NotifyProblemSavingConfiguration(string filePath)
        {
            if (eProblemSavingConfiguration != null)
                eProblemSavingConfiguration(filePath);
        }
        #endregion

        #region --- eProblemLoadingConfiguration ---

        public event NotifyProblemLoadingConfiguration__delegate eProblemLoadingConfiguration;
        /// <summary>
        /// Raised by LoadServersConfigurations only when reading a non-empty file fails. A failure
        /// on an empty file stays silent.
        /// </summary>
        private void NotifyProblemLoadingConfiguration(string filePath)
        {
            if (eProblemLoadingConfiguration != null)
                eProblemLoadingConfiguration(filePath);
        }
        #endregion

        #region --- eDisconnectedFromServer ---

        public event NotifyDisconnectedFromServer__delegate eDisconnectedFromServer;
        /// <summary>
        /// Raised by RemoveComponentFromRepository after a server's repository and settings have
        /// been removed and the file has been saved.
        /// </summary>
        private void NotifyDisconnectedFromServer(string serverPhysicalName)
        {
            if (eDisconnectedFromServer != null)
                eDisconnectedFromServer(serverPhysicalName);
        }
        #endregion

        #region --- eRepositoriesEmpty ---

        public event NotifyRepositoriesEmpty__delegate eRepositoriesEmpty;
        /// <summary>
        /// Raised when an operation finds no repositories: StartRepositories, StartRepository,
        /// CleanAndRefreshAll and RefreshAll. It is also raised after RemoveComponentFromRepository
        /// drops the last server.
        /// </summary>
        private void NotifyRepositoriesEmpty()
        {
            if (eRepositoriesEmpty != null)
                eRepositoriesEmpty();
        }
        #endregion

        #region --- eSslPolicyErrors ---

        public event NotifySslPolicyErrors__delegate eSslPolicyErrors;
        /// <summary>
        /// Two sources report here: child repositories through rep_eSslPolicyErrors, and the
        /// short-lived manager proxies from GetManagerProxy through Proxy_eSslPolicyErrors. One
        /// handler therefore sees both repository traffic and one-off connection probes.
        /// </summary>
        private void NotifySslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            if (eSslPolicyErrors != null)
                eSslPolicyErrors(serverUri, policyErrors);
        }
        #endregion

        #region --- eServerAlreadyExists ---

        public event NotifyServerAlreadyExists__delegate eServerAlreadyExists;
        /// <summary>
        /// Raised by both AddServer overloads when a loaded server already has the same host and
        /// path. AddServer still returns true in that case.
        /// </summary>
        private void NotifyServerAlreadyExists(Uri serverUri)
        {
            if (eServerAlreadyExists != null)
                eServerAlreadyExists(serverUri);
        }
        #endregion

        #endregion

        #region --- PUBLIC DECL ---


        #region --- Instance ---

        public static FENROBEXRepository Instance
        {
            get { return _Instance; }
        }
        #endregion

        #region --- IsRepositoryEmpty ---

        /// <summary>
        /// Counts live repositories only. Settings that are loaded but not yet turned into
        /// repositories by InitRepositories still leave this true.
        /// </summary>
        public bool IsRepositoryEmpty
        {
            get { return (_ServersRepositories.Count == 0); }
        }
        #endregion

        #region --- ConfigurationFile ---

        public string ConfigurationFile
        {
            get { return _LocalUserConfigurationFilePath.FullName; }
        }
        #endregion

        #region --- ServerConfigurations ---

        /// <summary>
        /// Returns the live dictionary, not a copy. Callers that add or remove entries change what
        /// the next save writes and what InitRepositories builds.
        /// </summary>
        public Dictionary<string, ServerConfigDetails> ServerConfigurations
        {
            get { return _ServersConfigurations; }
            private set { _ServersConfigurations = value; }
        }
        #endregion

        #region --- Delegates ---

        /// <summary>
        /// Signatures of this class's public events. Most match the same-named delegates on
        /// SolsaVelRepository, so the rep_ handlers can pass arguments straight through.
        /// </summary>
        public delegate void NotifyRepositoryChanged__delegate();
        public delegate void NotifyItemRepositoryChanged__delegate(object sender, RepositoryItemEventArgs e);
        public delegate void NotifyServerLoaded__delegate(object sender, RepositoryItemEventArgs e);
        public delegate void NotifyLoginRequired__delegate(string serverPhysicalName);
        public delegate void NotifyNoMoreUpgradedComponents__delegate(string serverPhysicalName);
        public delegate void NotifyRemoveRepository__delegate(string serverPhysicalName);

        public delegate void NotifyLocalMachineIPAndServerIPAreDifferent__delegate(string serverPhysicalName);
        public delegate void NotifySecurityEnabledWithoutSSL__delegate(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding);
        public delegate void NotifyProblemSavingConfiguration__delegate(string filePath);
        public delegate void NotifyProblemLoadingConfiguration__delegate(string filePath);
        public delegate void NotifyDisconnectedFromServer__delegate(string serverPhysicalName);
        public delegate void NotifyRepositoriesEmpty__delegate();
        public delegate void NotifySslPolicyErrors__delegate(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors);
        public delegate void NotifyServerAlreadyExists__delegate(Uri serverUri);

        #endregion 

        #region --- Intialization Methods ---

        #region --- LoadServersConfiguration ---

        /// <summary>
        /// Streaming reader for the element-per-field layout that SaveServersConfiguration writes.
        /// It clears the settings first, so when the file does not exist the settings end up empty
        /// after an error box is shown.
        /// </summary>
        public void LoadServersConfiguration()
        {
            if (string.IsNullOrEmpty(_LocalUserConfigurationFilePath.FullName))
                return;

            _ServersConfigurations.Clear();

            if (!File.Exists(_LocalUserConfigurationFilePath.FullName))
            {
                MessageBox.Show(null, "the ocnfiguration file path cannot be witten to.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            XmlTextReader reader = null;
            try
            {
                // DTD processing is prohibited and no resolver is set, so the reader never loads a
                // DTD or an external entity referenced by the file.
                reader = new XmlTextReader(_LocalUserConfigurationFilePath.FullName);
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                // The entry currently being filled. It is replaced whenever a ServerConfig node is
                // read, start tag and end tag alike, because the switch looks only at the node
                // name.
                ServerConfigDetails serverConfigDetails = new ServerConfigDetails();
                while (reader.Read())
                {
                    // If the reader sits on an attribute, this moves it back to the owning
                    // element, so Name below is an element name.
                    reader.MoveToElement();

                    switch (reader.Name)
                    {
                        case "ServerConfig":
                            {
                                serverConfigDetails = new ServerConfigDetails();
                                break;
                            }
                        case "ServerURL":
                            {
                                string serverUrlstr = reader.ReadElementString();
                                // new Uri throws on text that is not a valid absolute URI. That
                                // exception lands in the empty catch below and ends the whole
                                // load; only entries added before it are kept.
                                serverConfigDetails.ServerURL = new Uri(serverUrlstr);
                                Globals.Log.Report(LogType.Debug, "Loading remote server " + serverUrlstr, "system");
                                break;
                            }
                        case "DefaultNetworkBinding":
                            {
                                // These three strings are the ones SaveServersConfiguration
                                // writes. Any other text leaves Binding at the default that
                                // ServerConfigDetails starts with.
                                string defaultNetworkBinding = reader.ReadElementString();
                                if (defaultNetworkBinding == "HTTP")
                                    serverConfigDetails.Binding = FENROBEXProxyFactory.Bindings.BasicHttp;
                                else if (defaultNetworkBinding == "HTTPS")
                                    serverConfigDetails.Binding = FENROBEXProxyFactory.Bindings.Https;
                                else if (defaultNetworkBinding == "NETPIPE")
                                    serverConfigDetails.Binding = FENROBEXProxyFactory.Bindings.NamedPipes;
                                break;
                            }
                        case "LoginPassword":
                            {
                                string loginPassword = reader.ReadElementString();
                                // An empty password is stored as it is; only non-empty text goes
                                // through DecryptDataWithDES.
                                if (!string.IsNullOrEmpty(loginPassword))
                                    loginPassword = Encryption.DecryptDataWithDES(loginPassword);
                                serverConfigDetails.Password = loginPassword;
                                // An entry is committed only here, so within each ServerConfig the
                                // LoginPassword element must follow the name, URL, binding and
                                // user name. The writer emits it last. Dictionary.Add throws on a
                                // repeated physical name, and that exception also ends the load.
                                _ServersConfigurations.Add(serverConfigDetails.PhysicalName, serverConfigDetails);
                                break;
                            }
                        case "LoginUserName":
                            {
                                serverConfigDetails.UserName = reader.ReadElementString();
                                break;
                            }
                        case "ServerPhysicalName":
                            {
                                serverConfigDetails.PhysicalName = reader.ReadElementString();
                                break;
                            }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
        #endregion

        #region --- SaveServersConfiguration ---

        /// <summary>
        /// Overwrites the file with the element layout LoadServersConfiguration reads. Unlike
        /// SaveServersConfigurations, it lets exceptions reach the caller. It also runs
        /// EncryptDataWithDES on every password, empty ones included, writing the result to the
        /// file without changing the in-memory values.
        /// </summary>
        public void SaveServersConfiguration()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(_LocalUserConfigurationFilePath.FullName, settings))
            {
                writer.WriteStartElement("ServersConfiguration");
                foreach (ServerConfigDetails configDetails in _ServersConfigurations.Values)
                {
                    writer.WriteStartElement("ServerConfig");
                    // Any binding other than these three writes no DefaultNetworkBinding element.
                    // LoadServersConfiguration then leaves that entry's binding at its default.
                    if (configDetails.Binding == FENROBEXProxyFactory.Bindings.BasicHttp)
                        writer.WriteElementString("DefaultNetworkBinding", "HTTP");
                    else if (configDetails.Binding == FENROBEXProxyFactory.Bindings.Https)
                        writer.WriteElementString("DefaultNetworkBinding", "HTTPS");
                    else if (configDetails.Binding == FENROBEXProxyFactory.Bindings.NamedPipes)
                        writer.WriteElementString("DefaultNetworkBinding", "NETPIPE");

                    writer.WriteElementString("ServerURL", configDetails.ServerURL.ToString());
                    writer.WriteElementString("ServerPhysicalName", configDetails.PhysicalName);
                    writer.WriteElementString("LoginUserName", configDetails.UserName);
                    string passd = Encryption.EncryptDataWithDES(configDetails.Password);
                    writer.WriteElementString("LoginPassword", passd);

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.Flush();
            }
        }
        #endregion

        #region --- SaveServersConfigurations ---
        /// <summary>
        /// Saves the settings through the XML serializer in five steps. It deletes the old file,
        /// makes sure the folder exists, swaps each password for its encrypted form, serializes the
        /// wrapper, and then puts the plain passwords back. After that the in-memory settings can
        /// still be used for logins.
        /// </summary>
        public void SaveServersConfigurations()
        {
            // The old file is deleted first, so if serialization fails below, no earlier copy of
            // Servers.config remains.
            DeleteServersConfigurationFile();

            string directory = string.Empty;

            // The wrapper list is rebuilt from _ServersConfigurations on every save. Entries
            // removed from the dictionary therefore drop out of the file.
            _ConfigurationWrapper.ServersConfigurations.Clear();

            //trying to save configurations with no localappdata directory
            //creating the directory first
            if (!_LocalUserConfigurationFilePath.Directory.Exists)
            {
                FileStream fs = null;
                try
                {
                    _LocalUserConfigurationFilePath.Directory.Create();

                    // A sibling folder named like the config folder with the suffix _bak is
                    // created here. The end of this method tries to delete it again.
                    directory = _LocalUserConfigurationFilePath.Directory.FullName + "_bak";
                    Directory.CreateDirectory(directory);

                    // FileInfo.Create makes an empty file and returns an open stream. The finally
                    // block closes that stream so the serializer can open the path afterwards.
                    fs = _LocalUserConfigurationFilePath.Create();
                }
                catch (IOException e)
                {
                    NotifyProblemSavingConfiguration(_LocalUserConfigurationFilePath.FullName);
                    Globals.Log.Report(LogType.Error, "Failed to create directory + " + _LocalUserConfigurationFilePath.Directory.FullName, e, "system");
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }

            // Pairs each settings object with its plain password. The wrapper holds these same
            // objects, so the serializer sees the in-place encryption, and this list is what
            // reverses it.
            List<KeyValuePair<ServerConfigDetails, string>> plainPasswords = new List<KeyValuePair<ServerConfigDetails, string>>();
            foreach (ServerConfigDetails configDetails in _ServersConfigurations.Values)
            {
                plainPasswords.Add(new KeyValuePair<ServerConfigDetails, string>(configDetails, configDetails.Password));
                // An empty password is written as it is. Only non-empty passwords are replaced by
                // their EncryptDataWithDES form.
                if (!string.IsNullOrEmpty(configDetails.Password))
                    configDetails.Password = Encryption.EncryptDataWithDES(configDetails.Password);
                _ConfigurationWrapper.ServersConfigurations.Add(configDetails);
            }

            try
            {
                // Every exception is caught by one of the handlers below, since the last one takes
                // Exception. Execution therefore always reaches the password-restore loop.
                XmlSerializationUtils.SerializeToFile(_ConfigurationWrapper, _LocalUserConfigurationFilePath.FullName);
            }
            catch (DirectoryNotFoundException e)
            {
                MessageBox.Show(null, e.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                string msg = string.Format(LanguagePack.Instance.Translate("General_DirectoryNotFoundError"), _LocalUserConfigurationFilePath.Directory.FullName);
                Globals.Log.Report(LogType.Error, msg, e, "system");
            }
            catch (IOException e)
            {
                MessageBox.Show(null, LanguagePack.Instance.Translate("General_ConfigurationFileIOError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Globals.Log.Report(LogType.Error, "There was a problem writing the configuration file.", e, "system");
            }
            catch (System.Security.SecurityException e)
            {
                NotifyProblemSavingConfiguration(_LocalUserConfigurationFilePath.FullName);
                string msg = string.Format(LanguagePack.Instance.Translate("General_UserPermissionsFileError"), _LocalUserConfigurationFilePath.Directory.FullName);
                Globals.Log.Report(LogType.Error, msg, e, "system");
            }
            catch (Exception e)
            {
                NotifyProblemSavingConfiguration(_LocalUserConfigurationFilePath.FullName);
                Globals.Log.Report(LogType.Fatal, "There was a problem saving the servers' configuration file.", e, "system");
            }

            // This loop must run after serialization on every path. Without it, the dictionary
            // would keep encrypted text, logins would send that text, and the next save would
            // encrypt it a second time.
            foreach (KeyValuePair<ServerConfigDetails, string> plainPassword in plainPasswords)
                plainPassword.Key.Password = plainPassword.Value;

            //delete baks
            try
            {
                // Directory.Delete without the recursive flag removes only an empty folder. Any
                // failure here is ignored, so the _bak folder can stay behind.
                if (Directory.Exists(directory))
                    Directory.Delete(directory);
            }
            catch
            {
            }
        }
        #endregion

        #region --- LoadServersConfigurations ---

        /// <summary>
        /// Reads the serializer-format file into _ServersConfigurations and replaces
        /// _ConfigurationWrapper with what was read. When the file does not exist, the settings are
        /// left empty and no error is reported.
        /// </summary>
        public void LoadServersConfigurations()
        {
            if (string.IsNullOrEmpty(_LocalUserConfigurationFilePath.FullName))
                return;

            _ServersConfigurations.Clear();
            
            if (!File.Exists(_LocalUserConfigurationFilePath.FullName))
            {
                return;
            }

            try
            {
                _ConfigurationWrapper = XmlSerializationUtils.DeserializeFromFile<ConfigurationWrapper>(_LocalUserConfigurationFilePath.FullName);

                foreach (ServerConfigDetails configDetails in _ConfigurationWrapper.ServersConfigurations)
                {
                    // An entry whose physical name was already added is skipped, so among
                    // duplicates the first one in the file wins.
                    if (!_ServersConfigurations.ContainsKey(configDetails.PhysicalName))
                    {
                        // Decrypts non-empty passwords so that memory holds plain text, matching
                        // what SaveServersConfigurations restores after each write.
                        if (!string.IsNullOrEmpty(configDetails.Password))
                        {
                            string decCredentials = Encryption.DecryptDataWithDES(configDetails.Password);
                            configDetails.Password = decCredentials;
                        }
                        _ServersConfigurations.Add(configDetails.PhysicalName, configDetails);
                    }
                }
            }
            catch (Exception e)
            {
                // If the load fails on an empty file, for example one that
                // SaveServersConfigurations created before serializing, nothing is reported. Only
                // failures on a file with content raise eProblemLoadingConfiguration and log a
                // fatal entry.
                if (_LocalUserConfigurationFilePath.Length > 0)
                {
                    NotifyProblemLoadingConfiguration(_LocalUserConfigurationFilePath.FullName);
                    Globals.Log.Report(LogType.Fatal, "There was a problem loading the servers' configuration file.", e, "system");
                }
            }
        }
        #endregion

        #region --- UpdateServersConfiguration ---

        /// <summary>
        /// For each repository that has a settings entry under the same key, copies the
        /// repository's URL, physical name and binding into that entry. The file is not saved here;
        /// CreateServerWithExistingDB calls SaveServersConfigurations right after this.
        /// </summary>
        public void UpdateServersConfiguration()
        {
            lock (_RepositoryLock)
            {
                foreach (var item in _ServersRepositories)
                {
                    ServerConfigDetails config;
                    if (!_ServersConfigurations.TryGetValue(item.Key, out config))
                        config = new ServerConfigDetails();

                    config.ServerURL = new Uri(item.Value.ServerURL);
                    config.PhysicalName = item.Value.ServerPhysicalName;
                    config.Binding = item.Value.ServerBinding;
                }
            }
        }

        /// <summary>
        /// Sets a new user name and password for a known server and saves at once; an unknown name
        /// is ignored. The password is assigned in plain form because SaveServersConfigurations
        /// encrypts it while writing.
        /// </summary>
        public void UpdateServerConfiguration(string serverPhysicalName, string username, string password)
        {
            if (!_ServersConfigurations.ContainsKey(serverPhysicalName))
                return;

            ServerConfigDetails details = _ServersConfigurations[serverPhysicalName];
            details.UserName = username;
            string encCredentials = Encryption.EncryptDataWithDES(password);
            details.Password = password;

            SaveServersConfigurations();
        }

        public void UpdateServerConfiguration(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            if (!_ServersConfigurations.ContainsKey(serverPhysicalName))
                return;

            ServerConfigDetails details = _ServersConfigurations[serverPhysicalName];

            string newUriString = details.ServerURL.ToString();
            string newScheme = string.Empty;
            switch (binding)
            {
                case FENROBEXProxyFactory.Bindings.BasicHttp:
                    newScheme = "http";
                    break;

                case FENROBEXProxyFactory.Bindings.NamedPipes:
                    newScheme = "net.pipe";
                    break;

                case FENROBEXProxyFactory.Bindings.Https:
                    newScheme = "https";
                    break;
            }

            switch (details.Binding)
            {
                case FENROBEXProxyFactory.Bindings.BasicHttp:
                    newUriString = newUriString.Replace("http", newScheme);
                    break;

                case FENROBEXProxyFactory.Bindings.NamedPipes:
                    newUriString = newUriString.Replace("net.pipe", newScheme);
                    break;

                case FENROBEXProxyFactory.Bindings.Https:
                    newUriString = newUriString.Replace("https", newScheme);
                    break;
            }

            details.ServerURL = new Uri(newUriString);
            details.Binding = binding;
            SaveServersConfigurations();
        }
        #endregion

        #region --- GetClientToServerBinding ---

        /// <summary>
        /// The result is nullable so that callers can tell an empty or unknown name (null) apart
        /// from a stored binding.
        /// </summary>
        public FENROBEXProxyFactory.Bindings? GetClientToServerBinding(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return null;

            if (!_ServersConfigurations.ContainsKey(serverPhysicalName))
                return null;

            return _ServersConfigurations[serverPhysicalName].Binding;
        }
        #endregion

        #region --- DeleteServersConfigurationFile ---

        /// <summary>
        /// Any deletion failure, such as a locked file or a lack of rights, is ignored. Callers
        /// cannot rely on the file being gone afterwards.
        /// </summary>
        public void DeleteServersConfigurationFile()
        {
            if (File.Exists(ConfigurationFile))
            {
                try
                {
                    File.Delete(ConfigurationFile);
                }
                catch
                {
                }
            }
        }
        #endregion

        #region --- DeleteManagerConfigurationFile ---

        /// <summary>
        /// GetManager can return null here. Any exception from the call, including the one a null
        /// manager causes, is swallowed, so this method never reports failure.
        /// </summary>
        public void DeleteManagerConfigurationFile(string serverPhysicalName)
        {
            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            SolsaVelManagerRecord manager = GetManager(serverPhysicalName);
            try
            {
                manager.DeleteManagerConfigurationFile();
            }
            catch
            {
            }
        }
        #endregion

        #region --- CleanDuplicateServerConfigurationsAndRepositories ---

        public void CleanDuplicateServerConfigurationsAndRepositories()
        {
            Dictionary<string, string> physicalNameURIMapping = new Dictionary<string, string>();
            Dictionary<string, int> urlPhysicalNamePath = new Dictionary<string, int>();

            foreach (var configDetails in _ServersConfigurations.Values)
            {
                // Settings keys are unique physical names, so this builds a map from each server
                // to its URL text without overwriting anything.
                physicalNameURIMapping[configDetails.PhysicalName] = configDetails.UriString;

                // Counts how many servers share each URL text. Equal URLs are matched only when
                // their text is identical.
                if (!urlPhysicalNamePath.ContainsKey(configDetails.UriString))
                {
                    urlPhysicalNamePath[configDetails.UriString] = 1;
                }
                else
                {
                    var t = urlPhysicalNamePath[configDetails.UriString];
                    urlPhysicalNamePath[configDetails.UriString] = t + 1;
                }
            }

            foreach (var map in physicalNameURIMapping)
            {
                var key = map.Key;
                var value = map.Value;

                // While a URL's count is still above one, the server currently visited is removed
                // and the count drops by one. Exactly one server per URL survives, and which one
                // depends on the dictionary's enumeration order.
                if (urlPhysicalNamePath[value] > 1)
                {
                    urlPhysicalNamePath[value] = urlPhysicalNamePath[value] - 1;
                    lock (_RepositoryLock)
                    {
                        // A server with a live repository goes through rep_eRemoveRepository,
                        // which also stops it and drops its settings. A server with settings only
                        // loses just its settings.
                        if (_ServersRepositories.ContainsKey(key))
                            rep_eRemoveRepository(key);
                        else
                            _ServersConfigurations.Remove(key);
                    }
                }
            }

            // The save and the full refresh run even when nothing was removed.
            SaveServersConfigurations();
            CleanAndRefreshAll();
        }
        #endregion 

        #region --- GetServerConfiguration ---

        /// <summary>
        /// Returns the live settings object, so changes to it show up in the next save. Returns
        /// null for an unknown name.
        /// </summary>
        public ServerConfigDetails GetServerConfiguration(string serverPhysicalName)
        {
            if (!_ServersConfigurations.ContainsKey(serverPhysicalName))
                return null;

            return _ServersConfigurations[serverPhysicalName];
        }
        #endregion 

        #region --- RemoveServerFromRepository ---

        /// <summary>
        /// Drops both entries but neither stops the repository nor saves the file.
        /// rep_eServerPhysicalNameChanged relies on the AddServer call that follows it to save.
        /// </summary>
        public void RemoveServerFromConfigurationAndRepository(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return;

            if (_ServersConfigurations.ContainsKey(serverPhysicalName))
                _ServersConfigurations.Remove(serverPhysicalName);

            if (_ServersRepositories.ContainsKey(serverPhysicalName))
                _ServersRepositories.Remove(serverPhysicalName);
        }
        #endregion

        #region --- InitRepositories ---

        /// <summary>
        /// Builds one repository per settings entry and attaches the same eleven handlers used
        /// wherever this class creates a repository; a new child event has to be wired in each of
        /// those places. Dictionary.Add throws if a repository already exists under a settings key,
        /// so a second call without ClearRepositories fails on the first repeated server.
        /// </summary>
        public void InitRepositories()
        {
            SolsaVelRepository repository;

            lock (_RepositoryLock)
            {
                foreach (KeyValuePair<string, ServerConfigDetails> item in _ServersConfigurations)
                {
                    repository = new SolsaVelRepository();

                    repository.ServerPhysicalName = item.Key;
                    // The single stored binding is applied to both the server binding and the
                    // manager binding of the new repository.
                    repository.ServerURL = item.Value.ServerURL.ToString();
                    repository.ManagerBinding = item.Value.Binding;
                    repository.ServerBinding = item.Value.Binding;
                    repository.UserName = item.Value.UserName;
                    repository.Password = item.Value.Password;

                    repository.eRepositoryChanged += new SolsaVelRepository.NotifyRepositoryChanged__delegate(rep_eRepositoryChanged);
                    repository.eItemRepositoryChanged += new SolsaVelRepository.NotifyItemRepositoryChanged__delegate(rep_eItemRepositoryChanged);
                    repository.eRemoveRepository += new SolsaVelRepository.NotifyRemoveRepository__delegate
                        (rep_eRemoveRepository);
                    repository.eLoginRequired += new SolsaVelRepository.NotifyLoginRequired__delegate(rep_eLoginRequired);
                    repository.eLoggedIn += new SolsaVelRepository.NotifyLoggedIn__delegate(rep_eLoggedIn);

                    repository.eLocalMachineIPAndServerIPAreDifferent += new SolsaVelRepository.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(rep_eLocalMachineIPAndServerIPAreDifferent);
                    repository.eSecurityEnabledWithoutSSL += new
                        SolsaVelRepository.NotifySecurityEnabledWithoutSSL__delegate(rep_eSecurityEnabledWithoutSSL);
                    repository.eServerLoaded += new SolsaVelRepository.NotifyServerLoaded__delegate(rep_eServerLoaded);
                    repository.eSslPolicyErrors += new SolsaVelRepository.NotifySslPolicyErrors__delegate(rep_eSslPolicyErrors);
                    repository.eNoMoreUpgradedComponents += new SolsaVelRepository.NotifyNoMoreUpgradedComponents__delegate(rep_eNoMoreUpgradedComponents);
                    repository.eServerPhysicalNameChanged += new SolsaVelRepository.NotifyServerPhysicalNameChanged__delegate(rep_eServerPhysicalNameChanged);

                    _ServersRepositories.Add(item.Key, repository);
                }
            }
        }
        #endregion 

        #region --- UpdateRepository ---

        /// <summary>
        /// Copies a server's stored URL and binding into its live repository and has it clean and
        /// refresh. This lets a change made by UpdateServerConfiguration reach the running
        /// repository. Both a settings entry and a repository must exist; otherwise nothing
        /// happens.
        /// </summary>
        public void UpdateRepository(string serverPhysicalName)
        {
            if (!_ServersConfigurations.ContainsKey(serverPhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            ServerConfigDetails config = _ServersConfigurations[serverPhysicalName];
            _ServersRepositories[serverPhysicalName].ServerURL = config.ServerURL.ToString();
            _ServersRepositories[serverPhysicalName].ServerBinding = config.Binding;
            _ServersRepositories[serverPhysicalName].ManagerBinding = config.Binding;
            _ServersRepositories[serverPhysicalName].CleanAndRefreshAll();
        }

        #endregion

        #endregion

        #region --- Threading Methods ---

        #region --- StartRepositories ---

        /// <summary>
        /// Starts each repository, then asks it to refresh its server and its components. With no
        /// repositories, only eRepositoriesEmpty is raised. The work runs under the lock, so a
        /// concurrent add or remove waits until every repository has been started.
        /// </summary>
        public void StartRepositories()
        {
            lock (_RepositoryLock)
            {
                if (_ServersRepositories.Count == 0)
                {
                    NotifyRepositoriesEmpty();
                    return;
                }

                foreach (KeyValuePair<string, SolsaVelRepository> repositories in _ServersRepositories)
                {
                    repositories.Value.Start();
                    repositories.Value.RefreshServer();
                    repositories.Value.RefreshComponents();
                }
            }
        }
        #endregion

        #region --- StartRepository ---

        /// <summary>
        /// Same start-and-refresh sequence as StartRepositories, for one server. An empty or
        /// unknown name does nothing.
        /// </summary>
        public void StartRepository(string PhysicalName)
        {
            if (string.IsNullOrEmpty(PhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(PhysicalName))
                return;

            lock (_RepositoryLock)
            {
                if (_ServersRepositories.Count == 0)
                {
                    NotifyRepositoriesEmpty();
                    return;
                }

                _ServersRepositories[PhysicalName].Start();
                _ServersRepositories[PhysicalName].RefreshServer();
                _ServersRepositories[PhysicalName].RefreshComponents();
            }
        }
        #endregion

        #region --- StopRepositories ---

        /// <summary>
        /// Calls Stop on each repository. StopSyncRepositories is the variant that passes a timeout
        /// to each repository's StopSync.
        /// </summary>
        public void StopRepositories()
        {
            lock (_RepositoryLock)
            {
                foreach (KeyValuePair<string, SolsaVelRepository> repositories in _ServersRepositories)
                {
                    repositories.Value.Stop();
                }
            }
        }
        #endregion

        #region --- StopSyncRepositories ---

        /// <summary>
        /// StopSync runs for one repository after another, under the lock, with the same timeout
        /// value for each.
        /// </summary>
        public void StopSyncRepositories(TimeSpan Timeout)
        {
            lock (_RepositoryLock)
            {
                foreach (KeyValuePair<string, SolsaVelRepository> repositories in _ServersRepositories)
                {
                    repositories.Value.StopSync(Timeout);
                }
            }
        }
        #endregion 

        #region --- ClearRepositories ---

        /// <summary>
        /// Only drops the references; Stop is not called on the repositories here. Run
        /// StopRepositories or StopSyncRepositories first if they were started.
        /// </summary>
        public void ClearRepositories()
        {
            lock (_RepositoryLock)
            {
                _ServersRepositories.Clear();
            }
        }
        #endregion 

        #endregion

        #region --- User Interaction Methods ---

        #region --- GetUserCredentialsFromConfiguration ---

        /// <summary>
        /// Returns the plain password held in memory, since loading decrypts it. An unknown name
        /// yields two empty strings rather than nulls.
        /// </summary>
        public void GetUserCredentialsFromConfiguration(string serverPhysicalName,
                                                        out string username, out string password)
        {
            username = string.Empty;
            password = string.Empty;

            if (!_ServersConfigurations.ContainsKey(serverPhysicalName))
                return;

            username = _ServersConfigurations[serverPhysicalName].UserName;
            password = _ServersConfigurations[serverPhysicalName].Password;
        }
        #endregion 

        #region --- GetServerLoggedInUsername ---

        /// <summary>
        /// Reads the user name from the live repository, not from the settings. Returns null for an
        /// empty or unknown name.
        /// </summary>
        public string GetServerLoggedInUsername(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return null;

            SolsaVelRepository repository;
            if (_ServersRepositories.TryGetValue(serverPhysicalName, out repository))
            {
                return repository.UserName;
            }
            return null;
        }

        #endregion

        #region --- GetUserCredentialsForServer ---

        /// <summary>
        /// Hands out the repository's stored credentials only when its server record is loaded and
        /// IsLoginRequired is null or false. In every other case both outputs stay empty strings.
        /// </summary>
        public void GetUserCredentialsForServer(string serverPhysicalName,
                                                        out string username, out string password)
        {
            username = string.Empty;
            password = string.Empty;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            SolsaVelServerRecord server = GetServer(serverPhysicalName);
            if (server != null && (server.IsLoginRequired == null || server.IsLoginRequired.Value == false))
            {
                username = _ServersRepositories[serverPhysicalName].UserName;
                password = _ServersRepositories[serverPhysicalName].Password;
            }
        }
        #endregion

        #endregion 

        #region --- Network and Communication Methods ---

        #region --- ResetServer ---

        /// <summary>
        /// Stops a server's repository and forgets it and its settings, without saving the file. If
        /// no save follows, the next load from disk brings the server back.
        /// </summary>
        public void ResetServer(string serverPhysicalName)
        {
            lock (_RepositoryLock)
            {
                if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                    return;

                Globals.Log.Report(LogType.Informative, "Reseting server " + _ServersRepositories[serverPhysicalName].ServerURL, "system");
                _ServersRepositories[serverPhysicalName].Stop();
                _ServersRepositories.Remove(serverPhysicalName);
                _ServersConfigurations.Remove(serverPhysicalName);
            }
        }
        #endregion 

        #region --- GetManager ---

        /// <summary>
        /// Returns the manager record of a known repository. If there is none and the name contains
        /// the local http endpoint text, the name is parsed as a URL and every manager is searched
        /// for one with an equal ServerURL.
        /// </summary>
        public SolsaVelManagerRecord GetManager(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return null;

            SolsaVelManagerRecord manager = null;
            if (_ServersRepositories.ContainsKey(serverPhysicalName))
                manager = _ServersRepositories[serverPhysicalName].Manager;

            if (manager == null)
            {
                try
                {
                    // Only names containing this endpoint text are treated as URLs. A parse error
                    // or any failure during the search is swallowed, leaving the null result.
                    if (serverPhysicalName.Contains("http://localhost/fenrobex"))
                    {
                        Uri url = new Uri(serverPhysicalName);
                        List<SolsaVelManagerRecord> managers = GetAllManagers();
                        foreach (SolsaVelManagerRecord m in managers)
                        {
                            if (m != null && m.ServerURL == url)
                                return m;
                        }
                    }
                }
                catch
                {
                }
            }

            return manager;
        }
        #endregion

        #region --- GetAllManagers ---

        /// <summary>
        /// Reads the record each repository stores under its own key and casts it with as. An entry
        /// is therefore null whenever that record is not a manager record, which is why GetManager
        /// skips nulls. A repository without such a record adds nothing.
        /// </summary>
        public List<SolsaVelManagerRecord> GetAllManagers()
        {
            List<SolsaVelManagerRecord> managers = new List<SolsaVelManagerRecord>();
            SolsaVelRecord component;
            SolsaVelManagerRecord manager;

            lock (_RepositoryLock)
            {
                foreach (KeyValuePair<string, SolsaVelRepository> repo in _ServersRepositories)
                {
                    component = repo.Value.GetComponent(repo.Key);
                    if (component != null)
                    {
                        manager = component as SolsaVelManagerRecord;
                        managers.Add(manager);
                    }
                }
            }

            return managers;
        }
        #endregion 

        #region --- GetManagerURL ---

        /// <summary>
        /// If the name is not a dictionary key, repositories are searched by their
        /// ServerPhysicalName property instead, and that repository's manager URL is returned.
        /// </summary>
        public String GetManagerURL(string serverPhysicalName)
        {
            if (String.IsNullOrEmpty(serverPhysicalName))
                return null;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
            {
                SolsaVelRepository repo = FindRepositoryAccordingToServerPhysicalName(serverPhysicalName);
                if (repo == null)
                    return null;

                // use this, possibly new url
                return repo.ManagerURL;
            }

            return _ServersRepositories[serverPhysicalName].ManagerURL;
        }
        #endregion 

        #region --- FindRepositoryAccordingToServerPhysicalName ---

        /// <summary>
        /// Linear search under the lock; the first repository whose ServerPhysicalName equals the
        /// argument is returned.
        /// </summary>
        private SolsaVelRepository FindRepositoryAccordingToServerPhysicalName(string serverPhysicalName)
        {
            lock (_RepositoryLock)
            {
                foreach (SolsaVelRepository repo in _ServersRepositories.Values)
                {
                    if (repo.ServerPhysicalName == serverPhysicalName)
                        return repo;
                }
            }

            return null;
        }
        #endregion 

        #region --- TryGetComponent ---

        /// <summary>
        /// The out value is set to null first so it is defined on every return path. Returns false
        /// for an empty name or an unknown server.
        /// </summary>
        public bool TryGetComponent(string ServerPhysicalName, string CompPhysicalName, out SolsaVelRecord Component)
        {
            Component = null;

            if (string.IsNullOrEmpty(ServerPhysicalName) || String.IsNullOrEmpty(CompPhysicalName))
                return false;

            if (_ServersRepositories.ContainsKey(ServerPhysicalName))
                return _ServersRepositories[ServerPhysicalName].TryGetComponent(CompPhysicalName, out Component);

            return false;
        }
        #endregion

        #region --- GetComponent ---

        /// <summary>
        /// Returns null for an empty or unknown server name. Otherwise the result is whatever the
        /// repository's GetComponent gives for the component name.
        /// </summary>
        public SolsaVelRecord GetComponent(string serverPhysicalName, string compPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return null;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return null;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            return repository.GetComponent(compPhysicalName);
        }

        /// <summary>
        /// Searches repositories in dictionary order and stops at the first hit. A component name
        /// present on two servers resolves to whichever repository is enumerated first.
        /// </summary>
        public bool TryGetComponent(string compPhysicalName, out SolsaVelRecord component)
        {
            component = null;
            bool hasFound = false;
            lock (_RepositoryLock)
            {
                foreach (KeyValuePair<string, SolsaVelRepository> repository in _ServersRepositories)
                {
                    if (repository.Value.TryGetComponent(compPhysicalName, out component))
                    {
                        hasFound = true;
                        break;
                    }
                }
            }
            return hasFound;
        }
        #endregion

        #region --- TryGetParentComponents ---

        /// <summary>
        /// Copies the repository's parent map into a new dictionary that is independent of the
        /// repository's own map. Any exception during the copy returns false, with whatever was
        /// copied up to that point.
        /// </summary>
        public bool TryGetParentComponents(string ServerPhysicalName, out Dictionary<string, string> parentComponents)
        {
            parentComponents = new Dictionary<string, string>();
            bool hasFound = false;

            if (!_ServersRepositories.ContainsKey(ServerPhysicalName))
                return hasFound;

            try
            {
                SolsaVelRepository repository = _ServersRepositories[ServerPhysicalName];

                foreach (KeyValuePair<string, string> child in repository.ParentComponents)
                {
                    parentComponents[child.Key] = child.Value;
                }

                hasFound = true;
            }
            catch { }

            return hasFound;
        }
        #endregion

        #region --- TryGetComponent ---

        /// <summary>
        /// Same first-hit search as the public overload, and also reports which repository key
        /// matched. serverPhysicalname stays an empty string when nothing is found.
        /// </summary>
        private bool TryGetComponent(string compPhysicalName, out SolsaVelRecord component, out string serverPhysicalname)
        {
            component = null;
            serverPhysicalname = string.Empty;
            bool hasFound = false;

            lock (_RepositoryLock)
            {
                foreach (KeyValuePair<string, SolsaVelRepository> repository in _ServersRepositories)
                {
                    if (repository.Value.TryGetComponent(compPhysicalName, out component))
                    {
                        hasFound = true;
                        serverPhysicalname = repository.Key;
                        break;
                    }
                }
            }

            return hasFound;
        }
        #endregion 

        #region --- IsComponentExists ---

        /// <summary>
        /// checks for the component in the repository of every server
        /// </summary>
        public bool IsComponentExists(string compPhysicalName)
        {
            SolsaVelRecord component;
            bool isComponentExists = false;

            lock (_RepositoryLock)
            {
                foreach (KeyValuePair<string, SolsaVelRepository> repository in _ServersRepositories)
                {
                    if (repository.Value.TryGetComponent(compPhysicalName, out component))
                    {
                        isComponentExists = true;
                        break;
                    }
                }
            }
            return isComponentExists;
        }

        /// <summary>
        /// Checks if the component exists in the Repository of the given server
        /// </summary>
        public bool IsComponentExists(string serverPhysicalName, string compPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;

            bool isComponentExists = false;
            SolsaVelRecord component;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            if (repository.TryGetComponent(compPhysicalName, out component))
            {
                isComponentExists = true;
            }

            return isComponentExists;
        }
        #endregion

        #region --- GetAllServers ---

        /// <summary>
        /// Unlike GetAllManagers, this does not take the lock. Each entry is the record stored
        /// under the repository's own key, cast with as, so it is null if that record is not a
        /// server record.
        /// </summary>
        public List<SolsaVelServerRecord> GetAllServers()
        {
            List<SolsaVelServerRecord> servers = new List<SolsaVelServerRecord>();
            SolsaVelRecord component;
            SolsaVelServerRecord server;
            foreach (KeyValuePair<string, SolsaVelRepository> repo in _ServersRepositories)
            {
                component = repo.Value.GetComponent(repo.Key);
                if (component != null)
                {
                    server = component as SolsaVelServerRecord;
                    servers.Add(server);
                }
            }

            return servers;
        }
        #endregion

        #region --- GetServer ---

        /// <summary>
        /// A repository stores its own server record under the server's physical name, so that name
        /// is both the repository key and the component key. The explicit cast keeps a null result
        /// null but throws if the stored record is of another type.
        /// </summary>
        public SolsaVelServerRecord GetServer(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return null;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return null;

            SolsaVelRecord server;
            _ServersRepositories[serverPhysicalName].TryGetComponent(serverPhysicalName, out server);
            return (SolsaVelServerRecord)server;
        }

        /// <summary>
        /// Probes a URL without registering anything. It picks a binding from the scheme, pings the
        /// manager endpoint and builds a server record from the descriptor the manager returns. Any
        /// failure yields null; an unsupported action or an absent endpoint also shows a message
        /// box.
        /// </summary>
        public SolsaVelServerRecord GetServer(Uri url, out FENROBEXProxyFactory.Bindings binding)
        {
            binding = FENROBEXProxyFactory.Bindings.BasicHttp;
            if (url == null)
                return null;

            try
            {
                string u = url.ToString();
                // The scheme test ignores case. Any scheme other than https or net.pipe keeps the
                // BasicHttp default set above, so binding is defined even when the method returns
                // null.
                if (u.ToLowerInvariant().StartsWith("https"))
                {
                    binding = FENROBEXProxyFactory.Bindings.Https;
                }
                else if (u.ToLowerInvariant().StartsWith("net.pipe"))
                {
                    binding = FENROBEXProxyFactory.Bindings.NamedPipes;
                }

                //manager url
                if (!u.Contains("Manager"))
                {
                    u += "Manager";
                }

                // The reply is compared in upper case, so "pong" in any letter case passes. Any
                // other reply means the method returns null before the descriptor is requested.
                using (FENROBEXManagerProxy proxy = GetManagerProxy(new Uri(u), binding))
                {
                    // checking for the connection
                    string ping = proxy.Ping();

                    // connection is bad
                    if (ping.ToUpper() != "PONG")
                        return null;

                    // fetching the server descriptor from the manager
                    SolsaVelDescriptor serverDescriptor = proxy.GetServerDescriptor();

                    SolsaVelServerRecord server = null;
                    // A manager that returns no descriptor still yields a bare record built from
                    // the URL alone.
                    if (serverDescriptor == null)
                        server = new SolsaVelServerRecord(url);
                    else
                        // creating the server record from the server descriptor
                        server = new SolsaVelServerRecord(serverDescriptor, url);

                    return server;
                }
            }
            catch (ActionNotSupportedException)
            {
                MessageBox.Show(null, LanguagePack.Instance.Translate("General_Msg_OperationError2"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Globals.Log.Report(LogType.Error, "The remote server does not support this action.", "system");
                return null;
            }
            catch (EndpointNotFoundException)
            {
                string msg = string.Format(LanguagePack.Instance.Translate("General_Msg_OperationError3"), url);
                MessageBox.Show(null, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Globals.Log.Report(LogType.Error, "There was no endpoint at the specified url [" + url + "].", "system");
                return null;
            }
            catch
            {
                Globals.Log.Report(LogType.Error, "Error while searching for available servers.", "system");
                return null;
            }
        }
        #endregion

        #region --- CheckConnection ---

        /// <summary>
        /// Uses the same binding choice, Manager suffix and ping as GetServer(Uri), but only
        /// reports whether the ping succeeded.
        /// </summary>
        public bool CheckConnection(Uri url)
        {
            if (url == null)
                return false;

            FENROBEXProxyFactory.Bindings binding = FENROBEXProxyFactory.Bindings.BasicHttp;
            try
            {
                string u = url.ToString();
                if (u.ToLowerInvariant().StartsWith("https"))
                {
                    binding = FENROBEXProxyFactory.Bindings.Https;
                }
                else if (u.ToLowerInvariant().StartsWith("net.pipe"))
                {
                    binding = FENROBEXProxyFactory.Bindings.NamedPipes;
                }

                //manager url
                if (!u.Contains("Manager"))
                {
                    u += "Manager";
                }
                using (FENROBEXManagerProxy proxy = GetManagerProxy(new Uri(u), binding))
                {
                    // checking for the connection
                    string ping = proxy.Ping();

                    // connection is bad
                    if (ping.ToUpper() != "PONG")
                        return false;

                    return true;
                }
            }
            catch (ActionNotSupportedException)
            {
                MessageBox.Show(null, LanguagePack.Instance.Translate("General_Msg_OperationError2"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Globals.Log.Report(LogType.Error, "The remote server does not support this action.", "system");
                return false;
            }
            catch (EndpointNotFoundException)
            {
                string msg = string.Format(LanguagePack.Instance.Translate("General_Msg_OperationError3"), url);
                MessageBox.Show(null, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Globals.Log.Report(LogType.Error, "There was no endpoint at the specified url [" + url + "].", "system");
                return false;
            }
            catch
            {
                // When Globals.IgnoreSSLErrors is set, any failure other than the two handled
                // above counts as a successful connection. Otherwise it counts as a failure.
                if (Globals.IgnoreSSLErrors)
                    return true;

                Globals.Log.Report(LogType.Error, "Error while checking connection.", "system");
                return false;
            }
        }

        #endregion 

        #region --- GetComponentSiteRelation ---

        /// <summary>
        /// Asks the repository for the key of the site linked to the component and returns the
        /// record under that key cast to a site record. The cast throws if that record is of
        /// another type.
        /// </summary>
        public SolsaVelSiteRecord GetComponentSiteRelation(string serverPhysicalName, string compPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName) || string.IsNullOrEmpty(compPhysicalName))
                return null;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return null;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            string key = repository.GetComponentSiteRelation(compPhysicalName);
            return (SolsaVelSiteRecord)repository[key];
        }
        #endregion

        #region --- IsAtleastOneServerHasChildren ---
       
        /// <summary>
        /// Checks LocalComponents on each server record from GetAllServers and stops at the first
        /// non-empty one. Returns false when there are no servers.
        /// </summary>
        public bool IsAtleastOneServerHasChildren()
        {
            bool isAtleastOneServerHasChildren = false;
            List<SolsaVelServerRecord> servers = GetAllServers();
            foreach (SolsaVelServerRecord server in servers)
            {
                if (server.LocalComponents.Count > 0)
                {
                    isAtleastOneServerHasChildren = true;
                    break;
                }
            }
            return isAtleastOneServerHasChildren;
        }
        #endregion 

        #endregion 

        #region --- Job Submition Methods ---

        #region --- CreateNode ---

        /// <summary>
        /// Hands the job to the named server's repository. An empty or unknown server name does
        /// nothing and reports nothing back to the caller.
        /// </summary>
        public void CreateNode(string Username, string Password, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            if (string.IsNullOrEmpty(ServerPhysicalName))
                return;

            // creating the new job in the specific server repository.
            if (!_ServersRepositories.ContainsKey(ServerPhysicalName))
            {
                return;
            }

            SolsaVelRepository repository = _ServersRepositories[ServerPhysicalName];
            repository.CreateNode(Username, Password, DatabaseType, ServerPhysicalName, CreationData);
        }
        #endregion

        #region --- CreateNodeWithExistingDB ---

        /// <summary>
        /// Same routing as CreateNode, for the existing-database variant. The system credentials go
        /// to the repository unchanged.
        /// </summary>
        public void CreateNodeWithExistingDB(string SystemUserName, string SystemPassword, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            if (string.IsNullOrEmpty(ServerPhysicalName))
                return;

            // creating the new job in the specific server repository.
            if (!_ServersRepositories.ContainsKey(ServerPhysicalName))
            {
                return;
            }

            SolsaVelRepository repository = _ServersRepositories[ServerPhysicalName];
            repository.CreateNodeWithExistingDB(SystemUserName, SystemPassword, DatabaseType, ServerPhysicalName, CreationData);
        }
        #endregion 

        #region --- CreateSite ---

        /// <summary>
        /// Same routing as CreateNode. ActionID and the system credentials are passed to the
        /// repository unchanged.
        /// </summary>
        public void CreateSite(string SystemUserName, string SystemPassword, FENROBEX.Server.Common.Server.ServerOperation ActionID, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            string serverPhysicalName = ServerPhysicalName;
            if (string.IsNullOrEmpty(serverPhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
            {
                return;
            }

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            repository.CreateSite(SystemUserName, SystemPassword, ActionID, DatabaseType, serverPhysicalName, CreationData);
        }
        #endregion

        #region --- CreateSiteWithExistingDB ---

        /// <summary>
        /// Same routing as CreateSite, for the existing-database variant.
        /// </summary>
        public void CreateSiteWithExistingDB(string SystemUserName, string SystemPassword, FENROBEX.Server.Common.Server.ServerOperation ActionID, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            if (string.IsNullOrEmpty(ServerPhysicalName))
                return;

            // creating the new job in the specific server repository.
            if (!_ServersRepositories.ContainsKey(ServerPhysicalName))
            {
                return;
            }

            SolsaVelRepository repository = _ServersRepositories[ServerPhysicalName];
            repository.CreateSiteWithExistingDB(SystemUserName, SystemPassword, ActionID, DatabaseType, ServerPhysicalName, CreationData);
        }
        #endregion 

        #region --- CreateServer ---

        /// <summary>
        /// Has a repository create the server, then registers the server under the name the
        /// repository returns. If a repository already exists under ServerPhysicalName, that one
        /// does the creation and is then replaced by a new repository keyed by the returned name;
        /// otherwise a new repository does it. An empty returned name ends the call before any
        /// settings change. On success the settings entry is added and saved, and the repository is
        /// started.
        /// </summary>
        public void CreateServer(Uri URL, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            if (string.IsNullOrEmpty(ServerPhysicalName))
                return;

            string Name = string.Empty;
            string newUri;

            lock (_RepositoryLock)
            {
                FENROBEXProxyFactory.Bindings? binding;
                // A null binding falls back to BasicHttp, both for the repository and for the
                // settings entry added below.
                binding = Globals.ExtractBindingFromUrl(URL, out newUri);

                SolsaVelRepository repo = null;
                if (_ServersRepositories.ContainsKey(ServerPhysicalName))
                {
                    repo = _ServersRepositories[ServerPhysicalName];
                    Name = repo.CreateServer(URL, DatabaseType, ServerPhysicalName, CreationData);
                    if (string.IsNullOrEmpty(Name))
                    {
                        return;
                    }
                    //dictionary
                    _ServersConfigurations.Remove(ServerPhysicalName);

                    // The old settings entry is dropped just above, so the later Add under Name
                    // cannot collide when Name equals ServerPhysicalName. Here the old repository
                    // is given up to five seconds to stop before it is removed and replaced.
                    if (_ServersRepositories.ContainsKey(ServerPhysicalName))
                    {
                        _ServersRepositories[ServerPhysicalName].StopSync(TimeSpan.FromSeconds(5));
                    }
                    _ServersRepositories.Remove(ServerPhysicalName);
                    repo = new SolsaVelRepository();

                    if (binding.HasValue)
                    {
                        repo.ServerBinding = binding.Value;
                        repo.ManagerBinding = binding.Value;
                    }
                    else
                    {
                        repo.ServerBinding = FENROBEXProxyFactory.Bindings.BasicHttp;
                        repo.ManagerBinding = FENROBEXProxyFactory.Bindings.BasicHttp;
                    }

                    repo.eRepositoryChanged += new SolsaVelRepository.NotifyRepositoryChanged__delegate(rep_eRepositoryChanged);
                    repo.eRemoveRepository += new SolsaVelRepository.NotifyRemoveRepository__delegate(rep_eRemoveRepository);
                    repo.eItemRepositoryChanged += new SolsaVelRepository.NotifyItemRepositoryChanged__delegate(rep_eItemRepositoryChanged);
                    repo.eLoginRequired += new SolsaVelRepository.NotifyLoginRequired__delegate(rep_eLoginRequired);
                    repo.eLoggedIn += new SolsaVelRepository.NotifyLoggedIn__delegate(rep_eLoggedIn);
                    repo.eLocalMachineIPAndServerIPAreDifferent += new SolsaVelRepository.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(rep_eLocalMachineIPAndServerIPAreDifferent);
                    repo.eSecurityEnabledWithoutSSL += new SolsaVelRepository.NotifySecurityEnabledWithoutSSL__delegate(rep_eSecurityEnabledWithoutSSL);
                    repo.eServerLoaded += new SolsaVelRepository.NotifyServerLoaded__delegate(rep_eServerLoaded);
                    repo.eSslPolicyErrors += new SolsaVelRepository.NotifySslPolicyErrors__delegate(rep_eSslPolicyErrors);
                    repo.eNoMoreUpgradedComponents += new SolsaVelRepository.NotifyNoMoreUpgradedComponents__delegate(rep_eNoMoreUpgradedComponents);
                    repo.eServerPhysicalNameChanged += new SolsaVelRepository.NotifyServerPhysicalNameChanged__delegate(rep_eServerPhysicalNameChanged);

                    repo.ServerURL = URL.ToString();
                    repo.ServerPhysicalName = Name;

                    _ServersRepositories.Add(Name, repo);
                }
                else
                {
                    repo = new SolsaVelRepository();

                    repo.ServerURL = URL.ToString();

                    if (binding.HasValue)
                    {
                        repo.ServerBinding = binding.Value;
                        repo.ManagerBinding = binding.Value;
                    }
                    else
                    {
                        repo.ServerBinding = FENROBEXProxyFactory.Bindings.BasicHttp;
                        repo.ManagerBinding = FENROBEXProxyFactory.Bindings.BasicHttp;
                    }

                    repo.eRemoveRepository += new SolsaVelRepository.NotifyRemoveRepository__delegate(rep_eRemoveRepository);
                    repo.eRepositoryChanged += new SolsaVelRepository.NotifyRepositoryChanged__delegate(rep_eRepositoryChanged);
                    repo.eItemRepositoryChanged += new SolsaVelRepository.NotifyItemRepositoryChanged__delegate(rep_eItemRepositoryChanged);
                    repo.eLoginRequired += new SolsaVelRepository.NotifyLoginRequired__delegate(rep_eLoginRequired);
                    repo.eLoggedIn += new SolsaVelRepository.NotifyLoggedIn__delegate(rep_eLoggedIn);
                    repo.eLocalMachineIPAndServerIPAreDifferent += new SolsaVelRepository.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(rep_eLocalMachineIPAndServerIPAreDifferent);
                    repo.eSecurityEnabledWithoutSSL += new SolsaVelRepository.NotifySecurityEnabledWithoutSSL__delegate(rep_eSecurityEnabledWithoutSSL);
                    repo.eServerLoaded += new SolsaVelRepository.NotifyServerLoaded__delegate(rep_eServerLoaded);
                    repo.eSslPolicyErrors += new SolsaVelRepository.NotifySslPolicyErrors__delegate(rep_eSslPolicyErrors);
                    repo.eNoMoreUpgradedComponents += new SolsaVelRepository.NotifyNoMoreUpgradedComponents__delegate(rep_eNoMoreUpgradedComponents);
                    repo.eServerPhysicalNameChanged += new SolsaVelRepository.NotifyServerPhysicalNameChanged__delegate(rep_eServerPhysicalNameChanged);

                    // Handlers are attached before CreateServer runs in this branch, so events
                    // raised during creation are already forwarded.
                    Name = repo.CreateServer(URL, DatabaseType, ServerPhysicalName, CreationData);
                    if (string.IsNullOrEmpty(Name))
                    {
                        return;
                    }
                    
                    repo.ServerPhysicalName = Name;
                    _ServersRepositories.Add(Name, repo);
                }

                if (string.IsNullOrEmpty(Name))
                {
                    return;
                }

                ServerConfigDetails details = new ServerConfigDetails();
                details.PhysicalName = Name;
                details.ServerURL = URL;

                if (binding.HasValue)
                {
                    details.Binding = binding.Value;
                }
                else
                {
                    details.Binding = FENROBEXProxyFactory.Bindings.BasicHttp;
                }

                _ServersConfigurations.Add(Name, details);

                // The save runs before the repository starts, so the new server is on disk even if
                // starting throws.
                SaveServersConfigurations();
                repo.Start();
                repo.RefreshComponents();
            }
        }
        #endregion

        #region --- CreateServerWithExistingDB ---

        /// <summary>
        /// Runs existing-database creation on the repository found under ServerPhysicalName or,
        /// failing that, under the URL text. In the second case the repository and its settings are
        /// moved to the ServerPhysicalName key, refreshed from the live repositories and saved,
        /// before the creation call. The repository is then started and fully refreshed. A server
        /// under neither key is ignored.
        /// </summary>
        public void CreateServerWithExistingDB(Uri URL, DataSourceType DatabaseType, string ServerPhysicalName, NodeCreationData CreationData)
        {
            if (string.IsNullOrEmpty(ServerPhysicalName))
                return;

            bool isTemp = false;
            string keyToUse = ServerPhysicalName;
            if (!_ServersRepositories.ContainsKey(ServerPhysicalName))
            {
                if (!_ServersRepositories.ContainsKey(URL.ToString()))
                {
                    return;
                }
                keyToUse = URL.ToString();
                isTemp = true;
            }

            lock (_ServersRepositories)
            {
                SolsaVelRepository repo = _ServersRepositories[keyToUse];

                ServerConfigDetails details = null;
                if (_ServersConfigurations.ContainsKey(keyToUse))
                {
                    details = _ServersConfigurations[keyToUse];
                }

                // Re-keying happens before CreateServerWithExistingDB, so events raised during
                // creation already find the repository under its physical name.
                if (isTemp)
                {
                    //remove the old repo, and the old config
                    _ServersRepositories.Remove(keyToUse);
                    _ServersRepositories.Add(ServerPhysicalName, repo);
                    repo.ServerPhysicalName = ServerPhysicalName;

                    _ServersConfigurations.Remove(keyToUse);
                    details.PhysicalName = ServerPhysicalName;
                    _ServersConfigurations.Add(ServerPhysicalName, details);

                    UpdateServersConfiguration();
                    SaveServersConfigurations();
                }

                repo.CreateServerWithExistingDB(URL, DatabaseType, ServerPhysicalName, CreationData);
                repo.Start();
                repo.CleanAndRefreshAll();
            }
        }
        #endregion 

        #region --- AddServer ---

        private bool CheckIfServerAlreadyExists(Uri url)
        {
            List<SolsaVelServerRecord> serversPhysicalName = GetAllServers();
            foreach (SolsaVelServerRecord server in serversPhysicalName)
            {
                if (server.ServerURL.Host.Equals(url.Host) && server.ServerURL.LocalPath.Equals(url.LocalPath))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// should be used only if we are certain that we hav'nt added this server before.
        /// </summary>
        public bool AddServer(Uri url)
        {
            if (url == null)
                return false;

            // A host-and-path match raises eServerAlreadyExists and counts as success. The caller
            // gets true although nothing was added.
            if (CheckIfServerAlreadyExists(url))
            {
                NotifyServerAlreadyExists(url);
                return true;
            }
            
            FENROBEXProxyFactory.Bindings binding;
            // Contacts the server. An unreachable server or a failed ping ends the call here with
            // false, after any message box GetServer has shown.
            SolsaVelServerRecord serverRecord = GetServer(url, out binding);
            if (serverRecord == null)
                return false;

            ServerConfigDetails details;
            // If the server is already registered under the name it reports and at the same URL,
            // there is nothing to do. The same name at a different URL falls through to the throw
            // below.
            if (_ServersConfigurations.TryGetValue(serverRecord.PhysicalName, out details)&& url==details.ServerURL)
            {
                return true;
            }

            //server does not exist
            ServerConfigDetails config = new ServerConfigDetails
                                             {
                                                 Binding = binding,
                                                 ServerURL = url,
                                                 PhysicalName = serverRecord.PhysicalName
                                             };
            SolsaVelRepository repository = new SolsaVelRepository();
            repository.ServerPhysicalName = serverRecord.PhysicalName;
            repository.ServerBinding = binding;
            repository.ServerURL = url.ToString();

            // the binding passed here it is the suggested once, the one that will be used for communicating with the
            // server, and if we find that the proxy should be secured, then we will change the binding of the pipe.
            repository.ManagerBinding = binding;

            string managerURL = repository.ManagerURL;

            lock (_RepositoryLock)
            {
                // Checked again under the lock, so a concurrent add of the same name throws
                // instead of overwriting its settings.
                if (_ServersConfigurations.ContainsKey(serverRecord.PhysicalName))
                    throw new InvalidOperationException("Server already exists in configuration");
                // adding the server configuration to the list
                _ServersConfigurations[serverRecord.PhysicalName] = config;

                repository.eRemoveRepository += new SolsaVelRepository.NotifyRemoveRepository__delegate(rep_eRemoveRepository);
                repository.eRepositoryChanged += new SolsaVelRepository.NotifyRepositoryChanged__delegate(rep_eRepositoryChanged);
                repository.eItemRepositoryChanged += new SolsaVelRepository.NotifyItemRepositoryChanged__delegate(rep_eItemRepositoryChanged);
                repository.eLoginRequired += new SolsaVelRepository.NotifyLoginRequired__delegate(rep_eLoginRequired);
                repository.eLoggedIn += new SolsaVelRepository.NotifyLoggedIn__delegate(rep_eLoggedIn);
                repository.eLocalMachineIPAndServerIPAreDifferent += new SolsaVelRepository.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(rep_eLocalMachineIPAndServerIPAreDifferent);
                repository.eSecurityEnabledWithoutSSL += new SolsaVelRepository.NotifySecurityEnabledWithoutSSL__delegate(rep_eSecurityEnabledWithoutSSL);
                repository.eServerLoaded += new SolsaVelRepository.NotifyServerLoaded__delegate(rep_eServerLoaded);
                repository.eSslPolicyErrors += new SolsaVelRepository.NotifySslPolicyErrors__delegate(rep_eSslPolicyErrors);
                repository.eNoMoreUpgradedComponents += new SolsaVelRepository.NotifyNoMoreUpgradedComponents__delegate(rep_eNoMoreUpgradedComponents);
                repository.eServerPhysicalNameChanged += new SolsaVelRepository.NotifyServerPhysicalNameChanged__delegate(rep_eServerPhysicalNameChanged);

                // adding the repository if not added
                _ServersRepositories[serverRecord.PhysicalName] = repository;

                // The save happens while the lock is still held; then the repository is started
                // and fully refreshed. The four-argument overload below stops after the save and
                // leaves starting to its caller.
                SaveServersConfigurations();

                repository.Start();
                repository.CleanAndRefreshAll();                
            }

            return true;
        }
        /// <summary>
        /// should be used only if we are certain that we hav'nt added this server before.
        /// </summary>
        public bool AddServer(Uri url, string physicalName, FENROBEXProxyFactory.Bindings binding, bool ignoreConnectionCheck)
        {
            if (url == null)
                return false;

            // ignoreConnectionCheck only skips this host-and-path test. This overload never pings
            // the server either way.
            if (CheckIfServerAlreadyExists(url) && !ignoreConnectionCheck)
            {
                NotifyServerAlreadyExists(url);
                return true;
            }
            
            ServerConfigDetails details;
            // The key is the given physical name, or the URL text when none is given.
            // rep_eServerLoaded can later move a URL-text key to the name the server reports.
            string key = url.ToString();
            if (!string.IsNullOrEmpty(physicalName))
                key = physicalName;

            SolsaVelRepository repository;
            // When the same key and URL are already registered, the server is kept and its manager
            // binding is reset to the server binding: BasicHttp, Https, or NamedPipes for anything
            // else.
            if (_ServersConfigurations.TryGetValue(key, out details) && url == details.ServerURL)
            {
                if (_ServersRepositories.TryGetValue(key, out repository))
                {
                    if (repository.ServerBinding == FENROBEXProxyFactory.Bindings.BasicHttp)
                        repository.ManagerBinding = FENROBEXProxyFactory.Bindings.BasicHttp;
                    else if (repository.ServerBinding == FENROBEXProxyFactory.Bindings.Https)
                        repository.ManagerBinding = FENROBEXProxyFactory.Bindings.Https;
                    else
                        repository.ManagerBinding = FENROBEXProxyFactory.Bindings.NamedPipes;
                }
                return true;
            }

            //server does not exist
            ServerConfigDetails config = new ServerConfigDetails
            {
                Binding = binding,
                ServerURL = url,
                PhysicalName = key
            };

            repository = new SolsaVelRepository();
            repository.ServerPhysicalName = key;
            repository.ServerBinding = binding;
            repository.ServerURL = url.ToString();

            // the binding passed here it is the suggested once, the one that will be used for communicating with the
            // server, and if we find that the proxy should be secured, then we will change the binding of the pipe.
            repository.ManagerBinding = binding;

            lock (_RepositoryLock)
            {
                if (_ServersConfigurations.ContainsKey(key))
                    throw new InvalidOperationException("Server already exists in configuration");
                // adding the server configuration to the list
                _ServersConfigurations[key] = config;

                repository.eRemoveRepository += new SolsaVelRepository.NotifyRemoveRepository__delegate(rep_eRemoveRepository);
                repository.eRepositoryChanged += new SolsaVelRepository.NotifyRepositoryChanged__delegate(rep_eRepositoryChanged);
                repository.eItemRepositoryChanged += new SolsaVelRepository.NotifyItemRepositoryChanged__delegate(rep_eItemRepositoryChanged);
                repository.eLoginRequired += new SolsaVelRepository.NotifyLoginRequired__delegate(rep_eLoginRequired);
                repository.eLoggedIn += new SolsaVelRepository.NotifyLoggedIn__delegate(rep_eLoggedIn);
                repository.eLocalMachineIPAndServerIPAreDifferent += new SolsaVelRepository.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(rep_eLocalMachineIPAndServerIPAreDifferent);
                repository.eSecurityEnabledWithoutSSL += new SolsaVelRepository.NotifySecurityEnabledWithoutSSL__delegate(rep_eSecurityEnabledWithoutSSL);
                repository.eServerLoaded += new SolsaVelRepository.NotifyServerLoaded__delegate(rep_eServerLoaded);
                repository.eSslPolicyErrors += new SolsaVelRepository.NotifySslPolicyErrors__delegate(rep_eSslPolicyErrors);
                repository.eNoMoreUpgradedComponents += new SolsaVelRepository.NotifyNoMoreUpgradedComponents__delegate(rep_eNoMoreUpgradedComponents);
                repository.eServerPhysicalNameChanged += new SolsaVelRepository.NotifyServerPhysicalNameChanged__delegate(rep_eServerPhysicalNameChanged);
                
                // The repository is not started here; rep_eServerPhysicalNameChanged calls
                // StartRepository after this returns.
                _ServersRepositories[key] = repository;

                SaveServersConfigurations();
            }

            return true;
        }
        #endregion

        #region --- DoesServerNeedUpgrade ---

        /// <summary>
        /// Reads the upgrade flag of a known server's repository. Returns false for an empty or
        /// unknown name.
        /// </summary>
        public bool DoesServerNeedUpgrade(string serverPhysicalName)
        {

            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            return repository.IsServerNeedsUpgrade;
        }
        #endregion

        #region --- UpgradeDatabase ---

        /// <summary>
        /// Passes the target to a known server's repository and returns that repository's result.
        /// Returns false for an empty or unknown name.
        /// </summary>
        public bool UpgradeDatabase(string serverPhysicalName, string TargetPhysicalName)
        {

            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            return repository.UpgradeDatabase(TargetPhysicalName);
        }
        #endregion

        #region --- UpgradeAllComponents ---

        /// <summary>
        /// Returns true once the request has been handed to a known server's repository, whatever
        /// the upgrade's outcome. Returns false only for an empty or unknown name.
        /// </summary>
        public bool UpgradeAllComponents(string serverPhysicalName)
        {

            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            repository.UpgradeAllComponents(serverPhysicalName);
            return true;
        }
        #endregion

        #region --- RemoveComponentFromRepository ---

        /// <summary>
        /// Removes a component from a server's repository and raises eItemRepositoryChanged for it.
        /// Passing the server's own name as the component removes the server itself. Its repository
        /// is stopped with up to ten seconds of waiting, both entries are dropped and the file is
        /// saved. Then eDisconnectedFromServer is raised, plus eRepositoriesEmpty if that was the
        /// last server.
        /// </summary>
        public void RemoveComponentFromRepository(string serverPhysicalName, string ComponentToRemove)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            SolsaVelRepository repository;
            lock (_ServersRepositories)
            {

                repository = _ServersRepositories[serverPhysicalName];
                repository.RemoveComponentFromRepository(ComponentToRemove);

                if (ComponentToRemove == serverPhysicalName)
                {
                    _ServersRepositories[serverPhysicalName].StopSync(TimeSpan.FromSeconds(10));
                    _ServersRepositories.Remove(serverPhysicalName);
                    _ServersConfigurations.Remove(serverPhysicalName);
                    SaveServersConfigurations();
                    NotifyDisconnectedFromServer(serverPhysicalName);
                    if (IsRepositoryEmpty)
                        NotifyRepositoriesEmpty();
                }

                NotifyItemRepositoryChanged(this, new RepositoryItemEventArgs(ComponentToRemove, false, true));
            }
        }
        #endregion

        #region --- FindDevices ---

        /// <summary>
        /// Delegates device discovery to the first server with a loaded record, found through
        /// GetAServer. That lookup can also remove repositories without a record. With no servers,
        /// or no server record at all, an empty list is returned.
        /// </summary>
        public List<DeviceInfo> FindDevices(TimeSpan timespan)
        {
            if (_ServersRepositories.Count == 0)
                return new List<DeviceInfo>();

            SolsaVelServerRecord server = GetAServer();
            if (server == null)
                return new List<DeviceInfo>();

            return server.FindDevices(timespan);
        }
        #endregion

        #region --- ChangeComponentLogicalParent ---

        /// <summary>
        /// Passes the reparenting request to a known server's repository and returns its result.
        /// Returns false for an empty or unknown server name.
        /// </summary>
        public bool ChangeComponentLogicalParent(string serverPhysicalName, string TargetPhysicalName, string SiteTargetPhysicalName, FENROBEXSiteComponentData ComponentToAttach)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            return repository.ChangeComponentLogicalParent(TargetPhysicalName, SiteTargetPhysicalName, ComponentToAttach);
        }
        #endregion

        #region --- AttachComponent ---

        /// <summary>
        /// Passes the attach request to a known server's repository and returns its result. Returns
        /// false for an empty or unknown server name.
        /// </summary>
        public bool AttachComponent(string serverPhysicalName, string TargetPhysicalName, string SourceParentPhysicalName, FENROBEXSiteComponentData ComponentToAttach)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            return repository.AttachComponent(TargetPhysicalName, SourceParentPhysicalName, ComponentToAttach);
        }
        #endregion

        #region --- MoveComponentToRemoteNode ---

        /// <summary>
        /// Moves a dragged component to a node on another server. It copies the component's data to
        /// the target server, deletes it from the source only if the copy was accepted, attaches it
        /// under the target parent, sets its logical parent to the drop target and refreshes both
        /// servers. Returns true when an attach or reparent step failed, with the text in
        /// ProgressData.Message; otherwise returns false.
        /// </summary>
        public bool MoveComponentToRemoteNode(OperationWithProgress.ProgressData ProgressData, DNDObject dndObject)
        {
            string sserverPhysicalname = dndObject.SourceServerPhysicalName;
            string sourceParentPhysicalname = dndObject.SourceParentPhysicalName;
            string serverPhysicalname = dndObject.TargetServerPhysicalName;
            string parentPhysicalname = dndObject.TargetParentPhysicalName;
            string compPhysicalname = dndObject.SourcePhysicalName;
            string insertionPhysicalname = dndObject.TargetPhysicalName;
            int progress = dndObject.Progress;
            FENROBEXSiteComponentData SiteComponentData = dndObject.ComponentData;

            bool hasError = false;

            SolsaVelServerRecord sourceServer = GetServer(sserverPhysicalname);
            SolsaVelServerRecord destServer = GetServer(serverPhysicalname);

            // Both servers need loaded records; otherwise false is returned before any step runs.
            if (sourceServer == null)
                return false;

            if (destServer == null)
                return false;

            // Attaching the component on the local repository in case we are moving it inside the same server
            if (!string.IsNullOrEmpty(sourceParentPhysicalname))
            {
                // When there is a source parent, the component is first attached within the source
                // server, from that parent to the server's own entry. A failure is recorded, but
                // the move goes on.
                if (!Instance.AttachComponent(sserverPhysicalname, sserverPhysicalname, sourceParentPhysicalname, SiteComponentData))
                {
                    ProgressData.Message = LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                    hasError = true;
                }
            }

            // Progress goes to 10, then 20 here, then 65 after the copy and delete, and 75 and 85
            // further down.
            progress = 10;
            ProgressData.Progress = progress;
            progress += 10;
            ProgressData.Progress = progress;

            Dictionary<string,string> componentData = sourceServer.GetComponentData(compPhysicalname);
            if (destServer.AddComponentToServer( componentData))
            {
                // The source copy is deleted only after the target accepted the data, so a refused
                // copy leaves the component where it was. The later steps still run in that case.
                sourceServer.RemoveComponent(compPhysicalname, false, false);
                ProgressData.Progress = 65;
            }

            if (!Instance.AttachComponent(destServer.PhysicalName, parentPhysicalname, sourceParentPhysicalname, SiteComponentData))
            {
                ProgressData.Message = LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                hasError = true;
            }

            ProgressData.Progress = 75;
            SiteComponentData.LogicalParent = insertionPhysicalname;
            if (!Instance.ChangeComponentLogicalParent(destServer.PhysicalName, insertionPhysicalname, parentPhysicalname, SiteComponentData))
            {
                ProgressData.Message = LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                hasError = true;
            }

            ProgressData.Progress = 85;
            Instance.ServerAllRefresh(destServer.PhysicalName);
            Instance.ServerAllRefresh(sourceServer.PhysicalName);

            // A site target queues the drop target as well. Server-type requests make
            // AddComponentToRepositoryRefreshQueue refresh all of that server's components instead
            // of queueing one item. The target parent is queued once or twice, depending on the
            // branch below.
            if (dndObject.targetType == SolsaVelType.Site)
                Instance.AddComponentToRepositoryRefreshQueue(destServer.PhysicalName, insertionPhysicalname,
                                                              SolsaVelInfo.ComponentType.FENROBEXSite);
            if (string.IsNullOrEmpty(sourceParentPhysicalname))
            {
                sourceParentPhysicalname = sourceServer.PhysicalName;
                Instance.AddComponentToRepositoryRefreshQueue(sourceServer.PhysicalName, sourceParentPhysicalname,
                                                          SolsaVelInfo.ComponentType.FENROBEXServer);
            }else{    
            Instance.AddComponentToRepositoryRefreshQueue(destServer.PhysicalName, parentPhysicalname,
                                                          SolsaVelInfo.ComponentType.FENROBEXSite);
            Instance.AddComponentToRepositoryRefreshQueue(sourceServer.PhysicalName, sourceServer.PhysicalName,
                                                          SolsaVelInfo.ComponentType.FENROBEXServer);
            }
            Instance.AddComponentToRepositoryRefreshQueue(destServer.PhysicalName, parentPhysicalname,
                                                          SolsaVelInfo.ComponentType.FENROBEXSite);

            return hasError;
        }
        #endregion 

        #region --- MoveComponentToRemoteSite ---

        /// <summary>
        /// Variant for a site target. It copies the component to the target server, deletes it from
        /// the source if the copy was accepted, attaches it under the drop target and refreshes
        /// both servers' components. There is no logical-parent step, and the result is true only
        /// if the attach failed.
        /// </summary>
        public bool MoveComponentToRemoteSite(OperationWithProgress.ProgressData ProgressData, DNDObject dndObject)
        {
            string sserverPhysicalname = dndObject.SourceServerPhysicalName;
            string sourceParentPhysicalname = dndObject.SourceParentPhysicalName;
            string serverPhysicalname = dndObject.TargetServerPhysicalName;
            string parentPhysicalname = dndObject.TargetParentPhysicalName;
            string compPhysicalname = dndObject.SourcePhysicalName;
            string insertionPhysicalname = dndObject.TargetPhysicalName;
            int progress = dndObject.Progress;
            FENROBEXSiteComponentData SiteComponentData = dndObject.ComponentData;

            bool hasError = false;

            SolsaVelServerRecord sourceServer = GetServer(sserverPhysicalname);
            SolsaVelServerRecord destServer = GetServer(serverPhysicalname);

            // Progress starts from the value carried by dndObject plus 10, then moves to 55, 65
            // and 75.
            progress += 10;
            ProgressData.Progress = progress;
                  
            Dictionary<string,string> sourceComponentData = sourceServer.GetComponentData(compPhysicalname);            
            
            if (destServer.AddComponentToServer(sourceComponentData))
            {
                ProgressData.Progress = 55;
                sourceServer.RemoveComponent(compPhysicalname, false, false);
                ProgressData.Progress = 65;
            }

            if (!Instance.AttachComponent(destServer.PhysicalName, insertionPhysicalname, sourceParentPhysicalname, SiteComponentData))
            {
                ProgressData.Message = LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                hasError = true;
            }

            ProgressData.Progress = 75;
            Instance.AddComponentToRepositoryRefreshQueue(destServer.PhysicalName, destServer.PhysicalName,
                                                        SolsaVelInfo.ComponentType.FENROBEXServer);

            Instance.AddComponentToRepositoryRefreshQueue(sourceServer.PhysicalName, sourceServer.PhysicalName,
                                                          SolsaVelInfo.ComponentType.FENROBEXServer);

            return hasError;
        }
        #endregion

        #region --- MoveComponentToRemoteServer ---

        /// <summary>
        /// Variant for a server target. It only copies and deletes, and refreshes both servers when
        /// the target accepted the data. Nothing sets hasError, so the result is false on every
        /// path.
        /// </summary>
        public bool MoveComponentToRemoteServer(OperationWithProgress.ProgressData ProgressData, DNDObject dndObject)
        {
            string sserverPhysicalname = dndObject.SourceServerPhysicalName;
            string sourceParentPhysicalname = dndObject.SourceParentPhysicalName;
            string serverPhysicalname = dndObject.TargetServerPhysicalName;
            string parentPhysicalname = dndObject.TargetParentPhysicalName;
            string compPhysicalname = dndObject.SourcePhysicalName;
            string insertionPhysicalname = dndObject.TargetPhysicalName;
            int progress = dndObject.Progress;
            FENROBEXSiteComponentData SiteComponentData = dndObject.ComponentData;

            bool hasError = false;

            SolsaVelServerRecord sourceServer = GetServer(sserverPhysicalname);
            SolsaVelServerRecord destServer = GetServer(serverPhysicalname);


            Dictionary<string, string> sourceComponentData = sourceServer.GetComponentData(compPhysicalname);
            if (destServer.AddComponentToServer(sourceComponentData))
            {
                ProgressData.Progress = 55;
                sourceServer.RemoveComponent(compPhysicalname, false, false);
                ProgressData.Progress = 75;

                Instance.AddComponentToRepositoryRefreshQueue(destServer.PhysicalName, destServer.PhysicalName,
                                                          SolsaVelInfo.ComponentType.FENROBEXServer);

                Instance.AddComponentToRepositoryRefreshQueue(sourceServer.PhysicalName, sourceServer.PhysicalName,
                                                              SolsaVelInfo.ComponentType.FENROBEXServer);
            }

            return hasError;
        }
        #endregion 

        #region --- IsServerHasComponentsWithErrors ---

        /// <summary>
        /// Passes the question to a known server's repository. Returns false for an empty or
        /// unknown name.
        /// </summary>
        public bool ServerHasComponentsWithErrors(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            return repository.ServerHasComponentsWithErrors();
        }
        #endregion

        #region --- GetComponentVirtualName ---

        /// <summary>
        /// Reads VirtualName through the parameter enum that matches the record's type: node, site
        /// or server. Any other record type, an unknown component or an unknown server yields an
        /// empty string.
        /// </summary>
        public string GetComponentVirtualName(string serverPhysicalName, string componentPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return string.Empty;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return string.Empty;

            string virtualName = string.Empty;
            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            SolsaVelRecord component;
            if (repository.TryGetComponent(componentPhysicalName, out component))
            {
                if (component is SolsaVelNodeRecord)
                    virtualName = (string)((SolsaVelNodeRecord)component)[FENROBEX.Server.Common.Node.NodeParameter.VirtualName];
                else if (component is SolsaVelSiteRecord)
                    virtualName = (string)((SolsaVelSiteRecord)component)[FENROBEX.Server.Common.Site.SiteParameter.VirtualName];
                else if (component is SolsaVelServerRecord)
                    virtualName = (string)((SolsaVelServerRecord)component)[FENROBEX.Server.Common.Server.ServerParameter.VirtualName];
            }
            return virtualName;
        }
        #endregion 

        #region --- ClearServerComponents ---

        /// <summary>
        /// Asks a known server's repository to clean its components. An empty or unknown name does
        /// nothing.
        /// </summary>
        public void ClearServerComponents(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            _ServersRepositories[serverPhysicalName].CleanServerComponents();
        }
        #endregion

        #region --- CleanAndRefreshAll ---

        /// <summary>
        /// Asks every repository to clean and refresh. An exception from any repository is
        /// swallowed, and since it ends the loop, the repositories after it are skipped.
        /// </summary>
        public void CleanAndRefreshAll()
        {
            object semLock = _RepositoryLock;
            lock (semLock)
            {
                try
                {
                    if (_ServersRepositories.Count == 0)
                    {
                        NotifyRepositoriesEmpty();
                        return;
                    }

                    foreach (KeyValuePair<string, SolsaVelRepository> repository in _ServersRepositories)
                    {
                        repository.Value.CleanAndRefreshAll();
                    }
                }
                catch
                {

                }
            }
        }
        #endregion 

        #region --- RefreshAll

        /// <summary>
        /// Refresh without the cleaning step. Unlike CleanAndRefreshAll, an exception from a
        /// repository reaches the caller.
        /// </summary>
        public void RefreshAll()
        {
            lock (_RepositoryLock)
            {
                if (_ServersRepositories.Count == 0)
                {
                    NotifyRepositoriesEmpty();
                    return;
                }

                foreach (KeyValuePair<string, SolsaVelRepository> repository in _ServersRepositories)
                {
                    repository.Value.RefreshAll();
                }
            }
        }
        #endregion 

        #region --- ServerAllRefresh ---

        /// <summary>
        /// Refreshes a single known server without taking the lock. An empty or unknown name does
        /// nothing.
        /// </summary>
        public void ServerAllRefresh(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            _ServersRepositories[serverPhysicalName].RefreshAll();
        }
        #endregion 

        #region --- ServerCleanAndRefreshAll ---

        /// <summary>
        /// Cleans and refreshes a single known server without taking the lock. An empty or unknown
        /// name does nothing.
        /// </summary>
        public void ServerCleanAndRefreshAll(String serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            _ServersRepositories[serverPhysicalName].CleanAndRefreshAll();
        }
        #endregion

        #region --- AddComponentToRepositoryRefreshQueue ---

        /// <summary>
        /// Server-type requests refresh the whole repository's components at once; every other type
        /// queues only the named component. An empty name or an unknown server is ignored.
        /// </summary>
        public void AddComponentToRepositoryRefreshQueue(string serverPhysicalName, string physicalName, SolsaVelInfo.ComponentType compType)
        {
            if (string.IsNullOrEmpty(serverPhysicalName) || string.IsNullOrEmpty(physicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            if (compType != SolsaVelInfo.ComponentType.FENROBEXServer)
            {  
                repository.AddComponentToRefreshQueue(physicalName, compType);
            }
            else
            {
                repository.RefreshComponents();
            }
        }
        #endregion

        #region --- IsRefreshInProgress ---

        /// <summary>
        /// Reads the refresh flag of a known server's repository. Returns false for an empty or
        /// unknown name.
        /// </summary>
        public bool IsRefreshInProgress(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return false;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return false;
            
            SolsaVelRepository repository = _ServersRepositories[serverPhysicalName];
            return repository.IsRefreshInProgress;
        }
        #endregion

        #region --- CheckSQLEngineRunning ---

        /// <summary>
        /// Asks the manager at ManagerURL, through a proxy built for this call, whether the named
        /// database engine is running. Only the two server-side exception types are logged and
        /// turned into false; any other exception reaches the caller.
        /// </summary>
        public bool CheckSQLEngineRunning(Uri ManagerURL, FENROBEXProxyFactory.Bindings ManagerBinding, string DatabaseEngine, DataSourceType DataSourceType, string UserName, string Password)
        {
            if (string.IsNullOrEmpty(DatabaseEngine))
                return false;

            try
            {
                using (FENROBEXManagerProxy Proxy = new FENROBEXManagerProxy(ManagerURL, ManagerBinding, Globals.SecurityMode,Globals.IgnoreSSLErrors))
                {
                    bool service = Proxy.CheckSQLInstanceRunning(DatabaseEngine, DataSourceType, UserName, Password);

                    return service;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to check if SQL server engine is running.", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to check if SQL server engine is running.", "system");
                return false;
            }
        }
        #endregion

        #region --- CheckSQLDatabaseConnection ---

        /// <summary>
        /// Asks the manager to test a database login, through a proxy built for this call. Only
        /// communication and server errors are logged and turned into false; any other exception
        /// reaches the caller.
        /// </summary>
        public bool CheckSQLDatabaseConnection(Uri ManagerURL, FENROBEXProxyFactory.Bindings ManagerBinding, string DatabaseServerName, string DatabaseName, string DatabaseUsername, string DatabasePassword)
        {
            try
            {
                using (FENROBEXManagerProxy Proxy = new FENROBEXManagerProxy(ManagerURL, ManagerBinding, Globals.SecurityMode,Globals.IgnoreSSLErrors))
                {
                    bool service = Proxy.CheckSQLDatabaseConnection(DatabaseServerName, DatabaseName, DatabaseUsername, DatabasePassword);

                    return service;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to check database connectivity.", "system");
                return false;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to check database connectivity.", "system");
                return false;
            }
        }
        #endregion

        #region --- FindSQLServerLocalEngines ---

        /// <summary>
        /// Any failure of the query returns an empty list. The proxy is built outside the try, so a
        /// failure while building it reaches the caller.
        /// </summary>
        public List<DatabaseServerInfo> FindSQLServerLocalEngines(Uri managerURL, FENROBEXProxyFactory.Bindings binding)
        {
            using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(managerURL, binding, Globals.SecurityMode,Globals.IgnoreSSLErrors))
            {
                try
                {
                    return proxy.FindSQLServerLocalEngines();
                }
                catch
                {
                    Globals.Log.Report(LogType.Error, "Error while searching for available local database servers.", "system");
                    return new List<DatabaseServerInfo>();
                }
            }
        }
        #endregion

        #region --- FindSQLServerNetworkEngines ---

        /// <summary>
        /// Same pattern as FindSQLServerLocalEngines: a failed query returns an empty list, while a
        /// failure while building the proxy reaches the caller.
        /// </summary>
        public List<DatabaseServerInfo> FindSQLServerNetworkEngines(Uri managerURL, FENROBEXProxyFactory.Bindings binding)
        {
            using (FENROBEXManagerProxy proxy = new FENROBEXManagerProxy(managerURL, binding, Globals.SecurityMode,Globals.IgnoreSSLErrors))
            {
                try
                {
                    return proxy.FindSQLServerNetworkEngines();
                }
                catch
                {
                    Globals.Log.Report(LogType.Error, "Error while searching for available network database servers.", "system");
                    return new List<DatabaseServerInfo>();
                }
            }
        }
        #endregion 

        #region --- FindSQLServerDatabaseList ---

        /// <summary>
        /// After a communication or server error this returns null, not an empty collection, so
        /// callers need to check for null before enumerating.
        /// </summary>
        public System.Collections.Generic.ICollection<FENROBEX.DBFramework.DatabaseInfo> FindSQLServerDatabaseList(Uri ManagerURL, FENROBEXProxyFactory.Bindings ManagerBinding, string ServerName, string UserName, string Password)
        {
            try
            {
                using (FENROBEXManagerProxy Proxy = new FENROBEXManagerProxy(ManagerURL, ManagerBinding, Globals.SecurityMode, Globals.IgnoreSSLErrors))
                {
                    ICollection<FENROBEX.DBFramework.DatabaseInfo> DBList = Proxy.FindSQLServerDatabaseList(ServerName, UserName, Password);

                    return DBList;
                }
            }
            catch (FENROBEX.Server.Common.CommunicationException)
            {
                Globals.Log.Report(LogType.Error, "A server communication error occurred while trying to retrieve SQL Server database list.", "system");
                return null;
            }
            catch (FENROBEX.Server.Common.ServerException)
            {
                Globals.Log.Report(LogType.Error, "A server error occurred while trying to retrieve SQL Server database list.", "system");
                return null;
            }
        }
        #endregion

        #endregion

        #endregion

        #region --- PRIVATE STUFF ---

        #region --- Inner Repository Event Capture ---

        /// <summary>
        /// Runs when a child repository reports that its server's name changed. The entries under
        /// oldName are dropped, the server is re-added under physicalName with the duplicate host
        /// check skipped, and the new repository is started. AddServer saves the file along the
        /// way.
        /// </summary>
        void rep_eServerPhysicalNameChanged(Uri serverUri, string physicalName, FENROBEXProxyFactory.Bindings binding, string oldName, string newName)
        {
            RemoveServerFromConfigurationAndRepository(oldName);
            AddServer(serverUri, physicalName, binding, true);
            StartRepository(physicalName);
        }

        /// <summary>
        /// When a repository reports that no components are left to upgrade, it is cleaned and
        /// refreshed under the lock. The event is not re-raised to this class's subscribers.
        /// </summary>
        void rep_eNoMoreUpgradedComponents(string serverPhysicalName)
        {
            if (string.IsNullOrEmpty(serverPhysicalName))
                return;

            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            lock (_RepositoryLock)
            {
                SolsaVelRepository repo = _ServersRepositories[serverPhysicalName];
                repo.CleanAndRefreshAll();
            }
        }

        void rep_eSslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            NotifySslPolicyErrors(serverUri, policyErrors);
        }

        void Proxy_eSslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            NotifySslPolicyErrors(serverUri, policyErrors);
        }

        /// <summary>
        /// Stops a repository at its own request and forgets it and its settings; the file is not
        /// saved here. The indexer throws if the name is not a key, so the name raised must be the
        /// repository's dictionary key.
        /// </summary>
        void rep_eRemoveRepository(string serverPhysicalName)
        {
            lock (_RepositoryLock)
            {
                Globals.Log.Report(LogType.Informative, "Removing server " + _ServersRepositories[serverPhysicalName].ServerURL, "system");
                _ServersRepositories[serverPhysicalName].Stop();
                _ServersRepositories.Remove(serverPhysicalName);
                _ServersConfigurations.Remove(serverPhysicalName);
            }
        }

        void rep_eServerLoaded(object sender, RepositoryItemEventArgs e)
        {
            if (!(sender is SolsaVelRepository))
                return;
            SolsaVelRepository repository = sender as SolsaVelRepository;
            var componentId = e.ItemID;

            SolsaVelServerRecord server = repository.Server;
            if (server == null)
                return;

            string oldKey = server.ServerURL.ToString();
            if (oldKey == server.PhysicalName)
                return;

            if (!_ServersRepositories.ContainsKey(oldKey) && !_ServersConfigurations.ContainsKey(oldKey))
                return;

            lock (_RepositoryLock)
            {
                if (_ServersRepositories.ContainsKey(oldKey))
                {
                    _ServersRepositories.Remove(oldKey);
                    _ServersRepositories[server.PhysicalName] = repository;
                }

                ServerConfigDetails config;
                if (_ServersConfigurations.TryGetValue(oldKey, out config))
                {
                    _ServersConfigurations.Remove(oldKey);
                    config.PhysicalName = server.PhysicalName;
                    // If settings already exist under the new name, they are kept and the
                    // URL-keyed settings are simply dropped.
                    if (!_ServersConfigurations.ContainsKey(server.PhysicalName))
                        _ServersConfigurations.Add(server.PhysicalName, config);
                    SaveServersConfigurations();
                }
            }
        }

        void rep_eSecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            NotifySecurityEnabledWithoutSSL(serverPhysicalName, binding);
        }

        void rep_eLocalMachineIPAndServerIPAreDifferent(string serverPhysicalName)
        {
            NotifyLocalMachineIPAndServerIPAreDifferent(serverPhysicalName);
        }

        void rep_eRepositoryChanged()
        {
            NotifyRepositoryChanged();
        }

        void rep_eLoginRequired(string serverPhysicalName)
        {
            NotifyLoginRequired(serverPhysicalName);
        }

        /// <summary>
        /// After a successful login, the repository runs its startup initialization. Unknown names
        /// are ignored.
        /// </summary>
        void rep_eLoggedIn(string serverPhysicalName)
        {
            if (!_ServersRepositories.ContainsKey(serverPhysicalName))
                return;

            _ServersRepositories[serverPhysicalName].InitializeOnStartup();
        }

        void rep_eItemRepositoryChanged(object sender, RepositoryItemEventArgs e)
        {
            NotifyItemRepositoryChanged(sender, e);
        }
        #endregion

        #endregion
    }
}
