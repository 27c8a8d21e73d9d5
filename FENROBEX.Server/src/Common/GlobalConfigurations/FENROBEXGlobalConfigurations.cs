/*
 * Holds the server's process-wide settings in one lazily created instance and keeps them in an XML
 * file. Initiate must run first. It assigns a fresh server Guid and derives the version, server
 * type and folder paths from the executing assembly and the environment. It then reads the file,
 * writing one with defaults if none exists, and finally starts analytics with the loaded flag.
 * Local and enterprise modes differ in data folder, file name and which elements they read or
 * write. Most property setters write the whole file back at once, so they depend on the Guid and
 * file path set during Initiate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using FENROBEX.Data.Common.Log;
using System.Reflection;
using FENROBEX.Data.Common.Attributes;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FENROBEX.Server.Common.Utils;
using FENROBEX.Data;
using FENROBEX.Security;
using System.Security.AccessControl;
using System.Security;
using FENROBEX.Data.Common;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.Network.Certificate.Enums;
using FENROBEX.Data.License;
using FENROBEX.MyAnalytics;

namespace FENROBEX.Server.Common.GlobalConfigurations
{
    public class FENROBEXGlobalConfigurations
    {
        #region Private Property
        /// <summary>
        /// The filder of FENROBEX that located the ProgramData filder will be {ProgramData}/FENROBEX
        /// </summary>
        private const string BASE_DATA_DIRECTORY_POSTFIX = "FENROBEX";

        /// <summary>
        /// The manager configation file name
        /// </summary>
        private const string MANAGER_CONFIGURATION_FILE_NAME = "FENROBEX.config";

        /// <summary>
        /// The local manager configation file name
        /// </summary>
        private const string LOCAL_MANAGER_CONFIGURATION_FILE_NAME = "FENROBEXLocal.config";

        private const int GEOCLASS_NATION = 16;


        FENROBEXLicenseType _LicenseType;

        /// <summary>
        /// Built-in blacklist entries. Both loaders union any stored list onto these, so editing
        /// the file cannot remove them from a freshly loaded instance.
        /// </summary>
        private static readonly List<string> BLACK_LIST_UNITS_SERIAL = new List<string>
        {
            "00:60:35:2D:E5:57",
            "00:60:35:2D:E5:17",
            "00:60:35:2D:E4:06",
            "00:60:35:2D:E4:03",
            "00:60:35:2D:E3:FD"
        };

        /// <summary>
        /// Use for singletone
        /// </summary>
        private static readonly object _Lock = new object();
        /// <summary>
        /// Volatile so that a thread skipping the lock in Instance sees a fully constructed object
        /// once the field is non-null.
        /// </summary>
        private static volatile FENROBEXGlobalConfigurations _Instance;

        /// <summary>
        /// the configations file name that will be located in base directory
        /// </summary>
        private string _fullConfigurationFileName;

        /// <summary>
        /// The database type of the server
        /// </summary>
        private DataBaseType _dataBaseType;

        /// <summary>
        /// The connection string for the server
        /// </summary>
        private string _dataSourceConnectionString;

        /// <summary>
        /// The server Guid
        /// </summary>
        private Guid _serverGuid;

        /// <summary>
        /// The server is Local Machine Server
        /// </summary>
        private bool _isLocalMachineServer;
        #endregion


        #region port
        /// <summary>
        /// Stores the service http port
        /// </summary>
        private int _serviceHttpPort;

        /// <summary>
        /// Stores the service https port
        /// </summary>
        private int _serviceHttpsPort;

        /// <summary>
        /// Stores the the https is enable for the service
        /// </summary>
        private bool _isHttpsEnable;

        /// <summary>
        /// Filled from the AnalyticsEnabled element and handed to ScadaAnalytics at the end of
        /// Initiate.
        /// </summary>
        private bool _isAnalyticsEnabled;
        #endregion

        /// <summary>
        /// Stored the thumbpirnt
        /// </summary>
        private string _thumbprint;

        /// <summary>
        /// the Log Level of the server
        /// </summary>
        private LogLevel _logLevel;

        /// <summary>
        /// is the server was on as admin or user
        /// </summary>
        private bool? _isAdministrator;

        /// <summary>
        /// Stored the use of the intel mkl Calculation
        /// </summary>
        private bool _useIntelMKL;

        /// <summary>
        /// Stored the Blacklist serial nuber of machine that we dont want the ineterpret read the serial nubmer as a real sernal nubmer of unit
        /// </summary>
        private List<string> _blackList;

        /// <summary>
        /// Stored the value of communication Whitelist Entries
        /// </summary>
        private Dictionary<string, HashSet<string>> _whiteList;

        /// <summary>
        /// Starts at G5_FETCH_VERSION and is replaced from the file. Any unparseable stored value
        /// falls back to that default.
        /// </summary>
        private Version _G5FetchVersion;

        /// <summary>
        /// Native Windows call. GetLocationID wraps it so that a failure yields 0 instead of an
        /// exception.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetUserGeoID(int geoId);

        /// <summary>
        /// Default for _G5FetchVersion, also restored whenever the stored text cannot be parsed as
        /// a Version.
        /// </summary>
        private readonly Version G5_FETCH_VERSION = new Version(2, 0, 0, 0);

        #region Ctor
        /// <summary>
        /// Private class ctor
        /// </summary>
        private FENROBEXGlobalConfigurations()
        {
            // -1 marks a port as unset. SaveEnterpriseConfigurationFile leaves out each port
            // element while its value is still -1.
            _serviceHttpPort = -1;
            _serviceHttpsPort = -1;
            _isHttpsEnable = false;
            _isAnalyticsEnabled = false;
            _thumbprint = string.Empty;
            _useIntelMKL = false;
            _logLevel = LogLevel.Info;

            // Holds the built-in list itself (the same reference) until loading or the BlackList
            // setter replaces it.
            _blackList = BLACK_LIST_UNITS_SERIAL;
            _G5FetchVersion = G5_FETCH_VERSION;
            // Default cap. Only the local configuration file's MaxNumberOfPoints element overrides
            // it.
            MaxNumberOfPoints = 10000000;
        }
        #endregion

        #region Singletone
        /// <summary>
        /// Gets the instance of <see cref="FENROBEXGlobalConfigurations"/>
        /// </summary>
        public static FENROBEXGlobalConfigurations Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the first test from each
                // building one.
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXGlobalConfigurations();
                        }
                    }
                }

                return _Instance;
            }
        }
        #endregion

        #region server Properties

        /// <summary>
        /// Must run once before any setter that saves. The order matters: the paths depend on the
        /// local flag, the file name comes from LoadInternalConfigurations, and analytics needs the
        /// flag read from the file.
        /// </summary>
        public void Initiate(bool isLocalMachineServer)
        {
            // A fresh Guid means later saves never hit the empty-Guid check. If an existing file
            // has a ServerGuid element, loading replaces this value with it.
            _serverGuid = Guid.NewGuid();

            _isLocalMachineServer = isLocalMachineServer;

            LoadInternalConfigurations();

            LoadConfigurationFile();

            // Analytics starts with whatever AnalyticsEnabled value loading produced, or the
            // constructor's false when no file was read.
            if (isLocalMachineServer)
            {
                ScadaAnalytics.InitiateAnalytics("YOUR-LOCAL-ANALYTICS-APP-ID", _isAnalyticsEnabled);
            }
            else
            {
                ScadaAnalytics.InitiateAnalytics("YOUR-SERVER-ANALYTICS-APP-ID", _isAnalyticsEnabled);
            }
        }

        /// <summary>
        /// Stores the server configuration type
        /// </summary>
        public FENROBEXApplicationType ServerType { get; private set; }

        /// <summary>
        /// Gest and set the type of the database
        /// </summary>
        public DataBaseType DataBaseType
        {
            get => _dataBaseType;
            // Each assignment rewrites the whole configuration file, not just this element. The
            // same holds for every other setter that calls SaveConfigurationFile.
            set
            {
                _dataBaseType = value;

                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets and set the connection string to the database
        /// </summary>
        public string DataSourceConnectionString
        {
            get => _dataSourceConnectionString;
            set
            {
                _dataSourceConnectionString = value;

                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets and sets the Guid of the server
        /// </summary>
        public Guid ServerGuid
        {
            get => _serverGuid;
            set
            {
                _serverGuid = value;

                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets and sets https is enable for the service
        /// </summary>
        public bool IsHttpsEnable
        {
            get => _isHttpsEnable;
            set
            {
                _isHttpsEnable = value;

                SaveConfigurationFile();
            }
        }

        public bool IsAnalyticsEnabled
        {
            get => _isAnalyticsEnabled;
            set
            {
                _isAnalyticsEnabled = value;
                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets and set http port for the service
        /// </summary>
        public int ServiceHttpPort
        {
            get => _serviceHttpPort;
            set
            {
                _serviceHttpPort = value;

                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets and set https port for the service
        /// </summary>
        public int ServiceHttpsPort
        {
            get => _serviceHttpsPort;
            set
            {
                _serviceHttpsPort = value;

                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets and sets the server thumb print (for the https)
        /// </summary>
        public string Thumbprint
        {
            get => _thumbprint;
            set
            {
                _thumbprint = value;

                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets the flage that indicates if we want to use the dedaicated Intel MKL
        /// </summary>
        public bool UseIntelMKL => _useIntelMKL;

        /// <summary>
        /// Gets and sets the blacklist machine serialnummebrs to not allow diffirentiate them as valid serila nummbers
        /// </summary>
        public List<string> BlackList
        {
            get => _blackList;
            set
            {
                _blackList = value;

                SaveConfigurationFile();
            }
        }

        /// <summary>
        /// Gets and sets the whitelists of the comunication entries
        /// </summary>
        /// 
        public Dictionary<string, HashSet<string>> WhiteList
        {
            get => _whiteList;
            // Unlike the neighbouring setters, this one does not call SaveConfigurationFile, and
            // neither save method writes the whitelist, so it lives only in memory.
            set => _whiteList = value;
        }

        public Version G5FetchVersion
        {
            // Read-only from outside. Only the G5FetchVersion element changes it, during loading.
            get => _G5FetchVersion;
        }

        /// <summary>
        /// Gets the local machine name
        /// </summary>
        public string LocalMachineName { get; private set; }

        /// <summary>
        /// Get the server version
        /// </summary>
        public Version ServerVersion { get; private set; }

        public int ServerUpdateVersion { get; private set; }

        public Version UpdateNumber { get; private set; }

        public Version ServerShortVersion => new Version(ServerVersion.Major, ServerVersion.Minor);

        /// <summary>
        /// Gets the path to the data directory
        /// </summary>
        public string BaseAppDataDirectory { get; private set; }

        /// <summary>
        /// Gets the same path as BaseAppDataDirectory.
        /// </summary>
        public string BaseCommonAppDataDirectory { get; private set; }

        /// <summary>
        /// In development mode this is the FENROBEX subfolder of the solution's bin folder.
        /// Otherwise it is the machine-wide common application data FENROBEX folder, even for a
        /// local server.
        /// </summary>
        public string LicenseDirectory { get; private set; }
        /// <summary>
        /// Set from outside and false until then. Here only IsServerIsLocalOrLicenseIsValid reads
        /// it.
        /// </summary>
        public bool IsLicenseInstalled { get; set; }


        /// <summary>
        /// Stores the server configuration type
        /// </summary>
        public bool IsLocalMachineServer => _isLocalMachineServer;

        /// <summary>
        /// Gets the path of the the current bin folder
        /// </summary>
        public string CurrentDirectory => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Gets the flag which says is the server is on as admin or user
        /// </summary>
        public bool IsAdminOnMachine
        {
            get
            {
                // The first access asks CommonNetworkUtils.IsAdministrator and caches the answer
                // in the nullable field. Later accesses return the cached value without checking
                // again.
                if (_isAdministrator == null)
                {
                    _isAdministrator = CommonNetworkUtils.IsAdministrator();
                }

                return _isAdministrator.Value;
            }
        }

        public LogLevel LogLevelType
        {
            get => _logLevel;
            private set => _logLevel = value;
        }

        /// <summary>
        /// Fixed value, independent of the assembly version.
        /// </summary>
        public DateTime ReleaseTime => new DateTime(2021, 5, 15);

        #endregion

        public int GetLocationID()
        {
            // Asks Windows for the user's geographic ID using GEOCLASS_NATION. Any exception,
            // including failure to resolve the native entry point, yields 0.
            try
            {
                return GetUserGeoID(GEOCLASS_NATION);
            }
            catch { return 0; }
        }

        /// <summary>
        /// Assigning it does not save the file. Only SaveLocalConfigurationFile writes it, so a new
        /// value persists only for a local server, at its next save.
        /// </summary>
        public int MaxNumberOfPoints
        {
            get;
            set;
        }

        /// <summary>
        /// A local server passes unconditionally. Otherwise the result is IsLicenseInstalled.
        /// </summary>
        public bool IsServerIsLocalOrLicenseIsValid()
        {
            if (IsLocalMachineServer)
                return true;

            return IsLicenseInstalled;
        }

        /// <summary>
        /// Fills version, update number, server type, machine name and every folder path from the
        /// assembly and environment. It needs _isLocalMachineServer already set and must run before
        /// any load or save, because those use _fullConfigurationFileName.
        /// </summary>
        private void LoadInternalConfigurations()
        {
            // Get the server version for later use 
            ServerVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // Requires the executing assembly to carry an UpdateNumberAttribute. Without one,
            // indexing [0] throws and Initiate fails.
            object[] customServerTypeAttribute1 =
                Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(UpdateNumberAttribute), false);
            var x = (UpdateNumberAttribute)customServerTypeAttribute1[0];
            UpdateNumber = x.Version();
                    
            // Find from wich server type are we running
            var customServerTypeAttribute =
                Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ServerTypeAttribute), false)[0] as ServerTypeAttribute;
            // The as-cast only guards against a wrong type. Indexing [0] still requires a
            // ServerTypeAttribute, and ServerType keeps its default when the cast yields null.
            if (customServerTypeAttribute != null)
                   ServerType = customServerTypeAttribute.Type;

            // Get the current machine name
            LocalMachineName = Environment.MachineName;

            string baseDataDirectory;

            string enviromentPath = Environment.GetEnvironmentVariable("SCADA_ENV");

            // SCADA_ENV set to exactly "development" moves both the data folder and the license
            // folder under the solution's bin folder.
            if (!string.IsNullOrEmpty(enviromentPath) && enviromentPath == "development")
            {
                // TryGetSolutionDirectoryInfo returns null when no folder above the working
                // directory holds a .sln file, and FullName then throws. Development mode
                // therefore needs a working directory inside the solution tree.
                baseDataDirectory = Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin");

                LicenseDirectory = Path.Combine(baseDataDirectory, BASE_DATA_DIRECTORY_POSTFIX);
            }
            else
            {
                // A local server uses the per-user application data folder. An enterprise server
                // uses the machine-wide one.
                if (_isLocalMachineServer)
                {
                    baseDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }
                else
                {
                    baseDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }

                LicenseDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BASE_DATA_DIRECTORY_POSTFIX);
            }

            // Both base-directory properties end up as {base}\FENROBEX. The configuration file
            // lives in that folder.
            BaseCommonAppDataDirectory = Path.Combine(baseDataDirectory, BASE_DATA_DIRECTORY_POSTFIX);

            // Find the base directory of the sever  
            var basePath = Path.Combine(baseDataDirectory, BASE_DATA_DIRECTORY_POSTFIX);

            BaseAppDataDirectory = basePath;

            // Get the congiguration file full name
            if (_isLocalMachineServer)
            {
                // Example: a local server outside development mode uses
                // ApplicationData\FENROBEX\FENROBEXLocal.config, and an enterprise server uses
                // CommonApplicationData\FENROBEX\FENROBEX.config.
                _fullConfigurationFileName = Path.Combine(basePath, LOCAL_MANAGER_CONFIGURATION_FILE_NAME);
            }
            else
            {
                _fullConfigurationFileName = Path.Combine(basePath, MANAGER_CONFIGURATION_FILE_NAME);
            }
        }

        /// <summary>
        /// Can be called again after Initiate to re-read the file. Values whose elements are
        /// missing keep their current in-memory state, and a version mismatch still triggers a
        /// rewrite.
        /// </summary>
        public void LoadConfigurationFile()
        {
            if (IsLocalMachineServer)
            {
                LoadLocalConfigurationFile();
            }
            else
            {
                LoadEnterpriseConfigurationFile();
            }
        }

        /// <summary>
        /// Chooses the writer by IsLocalMachineServer, so the mode given to Initiate also decides
        /// which set of elements is written.
        /// </summary>
        private void SaveConfigurationFile()
        {
            if (IsLocalMachineServer)
            {
                SaveLocalConfigurationFile();
            }
            else
            {
                SaveEnterpriseConfigurationFile();
            }
        }

        #region LoadLocalConfigurationFile
        /// <summary>
        /// Load the local server configation file and if the local sever configation does not exist the function create new one with defult values
        /// </summary>
        /// 
        private void LoadLocalConfigurationFile()
        {
            // If the file is missing, defaults are written only when the FENROBEX folder already
            // exists. This method never creates the folder, so otherwise nothing is saved and the
            // defaults stay in memory.
            if (!File.Exists(_fullConfigurationFileName))
            {
                if (Directory.Exists(Path.GetDirectoryName(_fullConfigurationFileName)))
                {
                    SaveLocalConfigurationFile();
                }
            }
            else
            {
                var serverVersionString = string.Empty;

                var serverPreviousVersionString = string.Empty;

                // Stays 0.0 when the file has no UpdateNumber element. It then differs from the
                // assembly's value, unless that is also 0.0, and forces a rewrite below.
                var updateNumer = new Version();

                XmlTextReader xmlReader = null;

                try
                {
                    xmlReader = new XmlTextReader(_fullConfigurationFileName);

                    // Walks every node, but the switch reacts only to element names it knows.
                    // ReadElementString returns an element's text and moves the reader past its
                    // end tag.
                    while (xmlReader.Read())
                    {
                        // Returns the reader from any attribute to its owning element, so Name
                        // reports the element name.
                        xmlReader.MoveToElement();

                        switch (xmlReader.Name)
                        {
                            case "DataSourceType":
                                var dataBaseTypeString = xmlReader.ReadElementString();
                                // Enum.Parse matches member names case-sensitively here. An
                                // unknown or empty name becomes DataBaseType.Unknown instead of
                                // aborting the load.
                                try
                                {
                                    _dataBaseType = (DataBaseType)Enum.Parse(typeof(DataBaseType), dataBaseTypeString);
                                }
                                catch
                                {
                                    _dataBaseType = DataBaseType.Unknown;
                                }

                                break;

                            case "DataSourceConnectionString":
                                _dataSourceConnectionString = xmlReader.ReadElementString();
                                break;

                            case "ServerGuid":
                                // An empty element keeps the Guid from Initiate. Malformed text
                                // throws from the Guid constructor, and the outer catch then ends
                                // the read, so later elements are not applied.
                                var stringGuid = xmlReader.ReadElementString();
                                if (string.IsNullOrEmpty(stringGuid))
                                    break;
                                _serverGuid = new Guid(stringGuid);
                                break;
                            case "LogLevel":
                                // Local mode falls back to Info for an unrecognised level. The
                                // enterprise loader falls back to Error instead.
                                _logLevel = LogLevel.Info;
                                if (Enum.TryParse(xmlReader.ReadElementString(), out LogLevel level))
                                    _logLevel = level;
                                break;

                            case "ServerVersion":
                                // Kept only so it can be compared with the running assembly
                                // version after the reader is closed.
                                serverVersionString = xmlReader.ReadElementString();
                                break;

                            case "ServerPreviousVersion":
                                serverPreviousVersionString = xmlReader.ReadElementString();
                                break;
                            case "AnalyticsEnabled":
                                // Unparseable text switches analytics off here. The enterprise
                                // loader switches it on instead.
                                if (bool.TryParse(xmlReader.ReadElementString(), out var enabled))
                                    _isAnalyticsEnabled = enabled;
                                else
                                    _isAnalyticsEnabled = false;
                                break;
                            
                            case "UseIntelMKL":
                                // bool.Parse accepts only true or false in any letter case.
                                // Anything else throws and, through the outer catch, stops the
                                // remaining elements from being read.
                                _useIntelMKL = bool.Parse(xmlReader.ReadElementString());
                                break;
                            case "UpdateNumber":
                                // Used only below, to decide whether the file must be rewritten.
                                updateNumer = FENROBEX.Data.Common.Utils.ParseUpdateVersion(xmlReader.ReadElementString());
                                break;

                            case "G5FetchVersion":
                                try
                                {
                                    // TryParse sets the out field to null on failure, so the
                                    // default has to be restored explicitly.
                                    if (!Version.TryParse(xmlReader.ReadElementString(), out _G5FetchVersion))
                                    {
                                        _G5FetchVersion = G5_FETCH_VERSION;
                                    }
                                }
                                catch
                                {
                                    _G5FetchVersion = G5_FETCH_VERSION;
                                }
                                break;

                            case "LoggerPath":
                                try
                                {

                                    string input = xmlReader.ReadElementString();
                                    // This element holds the blacklist joined with '$' and
                                    // TripleDES-encrypted. The decrypted parts are unioned after
                                    // the built-in entries, e.g. "A$B" yields the built-ins
                                    // followed by A and B, with duplicates dropped. Any decryption
                                    // error leaves the current list untouched.
                                    var arr = FENROBEX.Security.Encryption.DecryptWithTripleDES(input).Split('$');
                                    _blackList = BLACK_LIST_UNITS_SERIAL.Union(arr.ToList()).ToList();
                                }
                                catch { }
                                break;
                            case "MaxNumberOfPoints":
                                {
                                    if (int.TryParse(xmlReader.ReadElementString(), out int num))
                                    {
                                        // Values under 100 are replaced, e.g. 50 becomes
                                        // 1,000,000. Non-numeric text leaves the current value,
                                        // which starts at 10,000,000.
                                        if (num < 100)
                                            num = 1000000;

                                        MaxNumberOfPoints = num;
                                    }
                                }
                                break;
                        }
                    }
                }
                catch (Exception) { }
                finally
                {
                    // Closing in finally releases the file before any rewrite below opens it for
                    // writing.
                    if (xmlReader != null)
                        xmlReader.Close();
                }

                if (!string.IsNullOrEmpty(serverVersionString))
                {
                    var serverVersion = new Version(serverVersionString);

                    if (serverVersion != ServerVersion)
                    {
                        // Resave the configration file with the new version
                        SaveLocalConfigurationFile();
                    }
                }

                // Version's != compares component values, so any difference in update number
                // rewrites the file.
                if (updateNumer != UpdateNumber)
                {
                    SaveLocalConfigurationFile();
                }
            }
        }

        /// <summary>
        /// Save the local server configation
        /// </summary>
        /// 
        private void SaveLocalConfigurationFile()
        {
            // Rebuilds the whole file from the in-memory fields. XmlWriter.Create replaces any
            // existing file at that path.
            var xmlWriterSettings = new XmlWriterSettings
            {
                Indent = true
            };

            using (var xmlWriter = XmlWriter.Create(_fullConfigurationFileName, xmlWriterSettings))
            {
                xmlWriter.WriteStartElement("FENROBEXConfiguration");

                xmlWriter.WriteElementString("DataSourceType", _dataBaseType.ToString());

                // A null or empty connection string is written as an empty element, which reads
                // back as an empty string.
                if (string.IsNullOrEmpty(_dataSourceConnectionString))
                {
                    xmlWriter.WriteElementString("DataSourceConnectionString", string.Empty);
                }
                else
                {
                    xmlWriter.WriteElementString("DataSourceConnectionString", _dataSourceConnectionString);
                }


                // Throws if the server Guid was never set or was assigned Guid.Empty, so saving
                // before Initiate fails here.
                if (_serverGuid == Guid.Empty)
                {
                    throw new Exception("No Server Guid");
                }

                xmlWriter.WriteElementString("ServerGuid", _serverGuid.ToString());

                xmlWriter.WriteElementString("LogLevel", _logLevel.ToString());

                // Records the running assembly version, which the next load compares against to
                // decide on a rewrite.
                xmlWriter.WriteElementString("ServerVersion", ServerVersion.ToString());

                // Written with Version.ToString, while the enterprise writer goes through
                // ConvertUpdateVersionToString. Both loaders read it back with ParseUpdateVersion.
                xmlWriter.WriteElementString("UpdateNumber", UpdateNumber.ToString());

                xmlWriter.WriteElementString("UseIntelMKL", _useIntelMKL.ToString());

                xmlWriter.WriteElementString("G5FetchVersion", _G5FetchVersion.ToString());

                xmlWriter.WriteElementString("AnalyticsEnabled", _isAnalyticsEnabled.ToString());

                xmlWriter.WriteElementString("MaxNumberOfPoints", MaxNumberOfPoints.ToString());

                try
                {
                    // The blacklist is joined with '$', TripleDES-encrypted and stored under
                    // LoggerPath. If joining or encryption throws, that element is skipped and the
                    // rest of the file is still written.
                    string realPath = string.Join("$", BlackList);
                    realPath = FENROBEX.Security.Encryption.EncryptWithTripleDES(realPath);
                    xmlWriter.WriteElementString("LoggerPath", realPath);
                }
                catch
                {

                }

                xmlWriter.WriteEndElement();

                xmlWriter.Flush();
            }
        }
        #endregion

        #region LoadEnterpriseConfigurationFile
        /// <summary>
        /// Load the Enterprise (WCF VERSION OF PQZ) server configation file and if the Enterprise sever configation does not exist the function create new one with defult values
        /// </summary>
        private void LoadEnterpriseConfigurationFile()
        {
            // On a first run with an existing folder, the loader tries to obtain a server
            // certificate through CertificateUtility. When one comes back, it turns HTTPS on and
            // keeps the certificate's thumbprint.
            if (!File.Exists(_fullConfigurationFileName))
            {
                if (Directory.Exists(Path.GetDirectoryName(_fullConfigurationFileName)))
                {
                    if (!_isHttpsEnable)
                    {
                        try
                        {
                            X509Certificate2 serverCert = CertificateUtility.BuildCertificateIfNotExist();
                            if (serverCert != null)
                            {
                                _isHttpsEnable = true;
                                _thumbprint = serverCert.Thumbprint;
                            }
                            // Returning still runs the finally block, so the defaults are saved
                            // exactly once on this path.
                            return;
                        }
                        catch(Exception ex)
                        {
                            // The finally block saves first. Then the failure propagates wrapped
                            // in a message prefixed with the certificate call's name.
                            throw new Exception("BuildCertificateIfNotExist: "+ex?.ToString());
                        }
                        finally
                        {
                            SaveEnterpriseConfigurationFile();
                        }
                    }
                                        
                    // Reached only when HTTPS was already enabled before loading, because the
                    // branch above always returns or throws.
                    SaveEnterpriseConfigurationFile();
                }
            }
            else
            {
                var serverVersionString = string.Empty;

                var serverPreviousVersionString = string.Empty;

                XmlTextReader xmlReader = null;

                Version updateNumber = new Version();
                try
                {
                    xmlReader = new XmlTextReader(_fullConfigurationFileName);

                    while (xmlReader.Read())
                    {
                        xmlReader.MoveToElement();

                        switch (xmlReader.Name)
                        {
                            case "DataSourceType":
                                var dataBaseTypeString = xmlReader.ReadElementString();
                                try
                                {
                                    _dataBaseType = (DataBaseType)Enum.Parse(typeof(DataBaseType), dataBaseTypeString);
                                }
                                catch
                                {
                                    _dataBaseType = DataBaseType.Unknown;
                                }
                                break;

                            case "DataSourceConnectionString":
                                _dataSourceConnectionString = xmlReader.ReadElementString();
                                break;

                            case "ServerGuid":
                                var stringGuid = xmlReader.ReadElementString();
                                // Same handling as the local loader: empty keeps the Initiate
                                // Guid, malformed text ends the read.
                                if (!string.IsNullOrEmpty(stringGuid))
                                {
                                    _serverGuid = new Guid(stringGuid);
                                }
                                break;

                            case "ServiceHttpPort":
                                // int.TryParse writes 0 into the field on failure. A non-numeric
                                // port therefore becomes 0 rather than the unset marker -1, and
                                // the next save writes 0.
                                int.TryParse(xmlReader.ReadElementString(), out _serviceHttpPort);
                                break;

                            case "ServiceHttpsPort":
                                int.TryParse(xmlReader.ReadElementString(), out _serviceHttpsPort);
                                break;

                            case "LogLevel":
                                // Unrecognised levels fall back to Error in enterprise mode.
                                _logLevel = LogLevel.Error;

                                if (Enum.TryParse(xmlReader.ReadElementString(), out LogLevel level))
                                    _logLevel = level;
                                break;

                            case "ServerVersion":
                                serverVersionString = xmlReader.ReadElementString();
                                break;

                            case "ServerPreviousVersion":
                                serverPreviousVersionString = xmlReader.ReadElementString();
                                break;

                            // nameof yields the member name, which matches the tag that
                            // ConfsEnum.IsHttpsEnable.ToString() writes in the saver.
                            case nameof(ConfsEnum.IsHttpsEnable):
                                var isHttpsEnableString = xmlReader.ReadElementString();
                                // Empty text keeps the current flag. Non-boolean text throws from
                                // bool.Parse and ends the read.
                                if (!string.IsNullOrEmpty(isHttpsEnableString))
                                {
                                    _isHttpsEnable = bool.Parse(isHttpsEnableString);
                                }
                                break;

                            case nameof(ConfsEnum.Thumbprint):
                                _thumbprint = xmlReader.ReadElementString();
                                break;
                            case "UseIntelMKL":
                                _useIntelMKL = bool.Parse(xmlReader.ReadElementString());
                                break;
                            case "UpdateNumber":
                                updateNumber = FENROBEX.Data.Common.Utils.ParseUpdateVersion(xmlReader.ReadElementString());
                                break;
                            case "AnalyticsEnabled":
                                if (bool.TryParse(xmlReader.ReadElementString(), out var enabled))
                                    _isAnalyticsEnabled = enabled;
                                else
                                    _isAnalyticsEnabled = true;
                                break;
                            case "G5FetchVersion":
                                try
                                {
                                    // A failed TryParse nulls the out field, hence the explicit
                                    // reset to the default.
                                    if (!Version.TryParse(xmlReader.ReadElementString(), out _G5FetchVersion))
                                    {
                                        _G5FetchVersion = G5_FETCH_VERSION;
                                    }
                                }
                                catch
                                {
                                    _G5FetchVersion = G5_FETCH_VERSION;
                                }
                                break;

                            case "LoggerPath":
                                try
                                {
                                    string input = xmlReader.ReadElementString();
                                    // Same decryption and union with the built-in entries as the
                                    // local loader. Errors keep the current list.
                                    var arr = FENROBEX.Security.Encryption.DecryptWithTripleDES(input).Split('$');
                                    _blackList = BLACK_LIST_UNITS_SERIAL.Union(arr.ToList()).ToList(); 
                                }
                                catch { }
                                break;
                        }
                    }
                }
                catch (Exception) 
                { 
                }
                finally
                {
                    if (xmlReader != null)
                        xmlReader.Close();
                }

                if (!string.IsNullOrEmpty(serverVersionString))
                {
                    // A version that differs from the running assembly's triggers a full rewrite
                    // with the current values.
                    var serverVersion = new Version(serverVersionString);

                    if (serverVersion != ServerVersion)
                    {
                        // Resave the configration file with the new version
                        SaveEnterpriseConfigurationFile();
                    }
                }

                // The element's absence leaves 0.0 here, which usually differs and forces a
                // rewrite.
                if (updateNumber != UpdateNumber)
                {
                    SaveEnterpriseConfigurationFile();
                }
            }
        }

        /// <summary>
        /// Save the Enterprise sever configation
        /// </summary>
        private void SaveEnterpriseConfigurationFile()
        {
            // Unlike the local writer, the ports and the thumbprint are written only when set, and
            // MaxNumberOfPoints is not written at all.
            var xmlWriterSettings = new XmlWriterSettings
            {
                Indent = true
            };

            using (var xmlWriter = XmlWriter.Create(_fullConfigurationFileName, xmlWriterSettings))
            {
                xmlWriter.WriteStartElement("FENROBEXConfiguration");

                xmlWriter.WriteElementString("DataSourceType", _dataBaseType.ToString());

                if (string.IsNullOrEmpty(_dataSourceConnectionString))
                {
                    xmlWriter.WriteElementString("DataSourceConnectionString", string.Empty);
                }
                else
                {
                    xmlWriter.WriteElementString("DataSourceConnectionString", _dataSourceConnectionString);
                }


                if (_serverGuid == Guid.Empty)
                {
                   throw new Exception("No Server Guid");
                }

                xmlWriter.WriteElementString("ServerGuid", _serverGuid.ToString());

                // Ports still at -1 are left out, so a reload keeps the -1 default for them.
                if (_serviceHttpPort != -1)
                {
                    xmlWriter.WriteElementString("ServiceHttpPort", _serviceHttpPort.ToString());
                }

                if (_serviceHttpsPort != -1)
                {
                    xmlWriter.WriteElementString("ServiceHttpsPort", _serviceHttpsPort.ToString());
                }

                // Enum ToString gives the member name, so the loader's nameof case finds this
                // element.
                xmlWriter.WriteElementString(ConfsEnum.IsHttpsEnable.ToString(), _isHttpsEnable.ToString());

                // An empty thumbprint is omitted. Reloading then keeps the constructor's empty
                // string.
                if (!string.IsNullOrEmpty(_thumbprint))
                {
                    xmlWriter.WriteElementString(ConfsEnum.Thumbprint.ToString(), _thumbprint);
                }

                xmlWriter.WriteElementString("LogLevel", _logLevel.ToString());

                xmlWriter.WriteElementString("ServerVersion", ServerVersion.ToString());

                xmlWriter.WriteElementString("AnalyticsEnabled", _isAnalyticsEnabled.ToString());


                // Converted through the shared Utils helper rather than Version.ToString.
                xmlWriter.WriteElementString("UpdateNumber", FENROBEX.Data.Common.Utils.ConvertUpdateVersionToString(UpdateNumber));

                xmlWriter.WriteElementString("UseIntelMKL", _useIntelMKL.ToString());

                xmlWriter.WriteElementString("G5FetchVersion", _G5FetchVersion.ToString());

                try
                {
                    // The blacklist is stored the same way as in the local file. A join or
                    // encryption failure omits only this element.
                    string realPath = string.Join("$", BlackList);
                    realPath = FENROBEX.Security.Encryption.EncryptWithTripleDES(realPath);
                    xmlWriter.WriteElementString("LoggerPath", realPath);
                }
                catch
                {

                }

                xmlWriter.WriteEndElement();

                xmlWriter.Flush();
            }
        }
        #endregion  LoadEnterpriseConfigurationFile

        /// <summary>
        /// Starts at currentPath, or at the working directory when it is null, and climbs parent
        /// folders until one contains a *.sln file. It returns null after passing the root without
        /// a match. Example: from C:\repo\src\bin with the .sln in C:\repo, it checks bin, then
        /// src, then returns C:\repo.
        /// </summary>
        public static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory;
        }

    }
}
