/*
 * Keeps the client's persisted settings as one XML-serialized singleton stored in a .wrs file
 * under the client folder. The static constructor loads that file, or creates and saves a default
 * object when the file is missing or cannot be read, and then Init decrypts the BinaryKeys string
 * into an in-memory dictionary of approved certificates. Settings are written back through Save,
 * which serializes the whole object under a lock; several callers run it on the thread pool. The
 * LocalizationSettings and LicenseSettings setters save themselves unless the call stack shows
 * XmlSerializer is filling them during load. The certificate whitelist exists in two forms that
 * AddAprovedThumbPrint and ClearCertificateWhiteList keep in step: the dictionary and the
 * encrypted, delimited BinaryKeys string.
 */
using DevExpress.Mvvm;
using FENROBEX.AddOn.TaskUI.HostView;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.Client.Infrastructers.Data.Workspace.License;
using FENROBEX.Client.Infrastructers.Data.Workspace.Proxy;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.System;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using FENROBEX.Client.Infrastructers.Data.Workspace.PQ;
using System.Reflection;
using FENROBEX.Client.Infrastructers.Data.Workspace.Overview;
using FENROBEX.Client.Infrastructers.Globals;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class FENROBEXClientWorkspace
    {
        /// <summary>
        /// Reads SCADA_ENV each time it is called: only the exact value "development" selects
        /// BaseDir\FENROBEX, and any other value or an unset variable selects the roaming
        /// AppData\FENROBEX folder.
        /// </summary>
        public static string FENROBEXClientPath
        {
            get
            {
                string environmentVariable = Environment.GetEnvironmentVariable("SCADA_ENV");
                if (!string.IsNullOrEmpty(environmentVariable) && environmentVariable == "development")
                {
                    string baseDir = FENROBEXClientGlobals.BaseDir;
                    return Path.Combine(baseDir,"FENROBEX");
                }
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"FENROBEX");
            }
        }

        /// <summary>
        /// Looks up the thumbprint as a key in the approved dictionary, which Init and
        /// AddAprovedThumbPrint fill.
        /// </summary>
        public bool HasAppropriateThumb(string thumprint)
        {
            return _binaryThumbprints.ContainsKey(thumprint);
        }

        /// <summary>
        /// Rejected thumbprints live only in a private set that XmlSerializer does not write, so
        /// they last only for the running process.
        /// </summary>
        public bool HasNonAppropriateThumb(string thumprint)
        {
            return _binaryNonAcceptedThumbprints.Contains(thumprint);
        }

        private static string _fenrobexClientWorkspaceFileName = "FENROBEXClient.wrs";
        /// <summary>
        /// The static initializer computes this once, before the static constructor body runs, so
        /// SCADA_ENV is read a single time at type initialization for the file path.
        /// </summary>
        private static string _fenrobexClientWorkspaceFilePath = Path.Combine(FENROBEXClientPath, _fenrobexClientWorkspaceFileName);
        private const int MaxNumberOfLastConnections = 3;
        /// <summary>
        /// Guards Save, because saves can run on thread-pool tasks while another thread is also
        /// saving.
        /// </summary>
        private object _lock = new object();
        private LocalizationSettings _localizationSettings = null;
        private LicenseSettings _licenseSettings = null;

        /// <summary>
        /// Maps thumbprint to certificate and mirrors the decrypted contents of BinaryKeys.
        /// </summary>
        private Dictionary<string, CertificateObj> _binaryThumbprints = new Dictionary<string,CertificateObj> ();
        private HashSet<string> _binaryNonAcceptedThumbprints = new HashSet<string>();
        /// <summary>
        /// Separates the per-certificate strings inside the decrypted BinaryKeys text.
        /// </summary>
        private static char DELIMITER = '%';
        #region static fields and properties
        private static FENROBEXClientWorkspace _instance = null;

        /// <summary>
        /// Handles three cases: a readable file is deserialized; an unreadable file is replaced by
        /// a new default object that is saved over it, while IsFileFound stays true; and a missing
        /// file produces a saved default. Init runs in every case so the certificate dictionary is
        /// built from whatever BinaryKeys ended up loaded.
        /// </summary>
        static FENROBEXClientWorkspace()
        {
            /************************************************************************/
            /* Load workspace data from .wrs file if exists                         */
            /************************************************************************/
            if (File.Exists(_fenrobexClientWorkspaceFilePath))
            {
                try
                {
                    IsFileFound = true;
                    _instance = XmlSerializationUtils.DeserializeFromFile<FENROBEXClientWorkspace>(_fenrobexClientWorkspaceFilePath);
                    if (FENROBEXClientGlobals.ApplicationType== FENROBEXApplicationType.LocalMonitoring)
                    {
                        // HideLocal is forced only in memory here; it reaches the file only when a
                        // later Save runs.
                        _instance.HideLocal = true;
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    //create a new instance and save the file if ..wrs file exists but with a corrupted data
                    _instance = new FENROBEXClientWorkspace();
                    _instance.Save();
                }
            }
            else
            {
                // save default file if file is does not exists
                IsFileFound = false;
                _instance = new FENROBEXClientWorkspace();
                _instance.Save();
            }
            _instance.Init();
        }

        /// <summary>
        /// Reads just the BinaryKeys element from the file on disk rather than deserializing the
        /// whole workspace. Init then adds or overwrites entries, so certificates already in memory
        /// remain even if they are no longer in the file. Errors from loading the XML are not
        /// caught here.
        /// </summary>
        public void ReloadBinaryKeys()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(_fenrobexClientWorkspaceFilePath);

            var binaryKeysList = doc.GetElementsByTagName("BinaryKeys");
            if (binaryKeysList != null && binaryKeysList.Count > 0)
            {
                UILoggerUtils.Log("Reload Workspace with binary key: " + binaryKeysList[0].InnerText, LogLevel.Important, false);
                this.BinaryKeys = binaryKeysList[0].InnerText;
                Init();
            }
        }

        public void AddNonAprovedThumbPrint(string thumbprint)
        {
            try
            {
                // HashSet.Add returns false for a thumbprint that is already present instead of
                // throwing.
                _binaryNonAcceptedThumbprints.Add(thumbprint);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Rebuilds the full plaintext list by appending each existing certificate string followed
        /// by '%', then the new one, and encrypts the result. For example, existing A and B plus
        /// new C give "A%B%C". The dictionary Add comes after encryption and throws on a duplicate
        /// thumbprint; that exception is logged, so BinaryKeys is left unchanged and nothing is
        /// saved.
        /// </summary>
        public void AddAprovedThumbPrint(string thumbprint, string name, string issuredBy, bool isSaveInSameThread = false)
        {
            try
            {
                string aux = string.Empty;
                CertificateObj cert = new CertificateObj(name, thumbprint, issuredBy);
                string auxStr = CertificateUtility.GetFullStrFromCertificate(cert);
                if (_binaryThumbprints.Count == 0)
                {
                    aux = Encryption.EncryptWithTripleDES(auxStr);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in _binaryThumbprints.Values)
                    {
                        sb.Append(CertificateUtility.GetFullStrFromCertificate(item));
                        sb.Append(DELIMITER);
                    }
                    sb.Append(auxStr);
                    aux = Encryption.EncryptWithTripleDES(sb.ToString());
                }
                _binaryThumbprints.Add(thumbprint, cert);
                BinaryKeys = aux;
                // By default the save runs on the thread pool and is not awaited; callers that
                // need the file written before continuing pass true.
                if (!isSaveInSameThread)
                {
                    Task.Run(() => { Save(); });
                }
                else
                {
                    Save();
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Decrypts BinaryKeys, splits it on '%' and parses each piece, storing it by thumbprint,
        /// so a later duplicate overwrites an earlier one. A failure while decrypting or parsing is
        /// logged, and any certificates parsed before the failure stay in the dictionary.
        /// </summary>
        private void Init()
        {
            if (!string.IsNullOrEmpty(BinaryKeys))
            {
                try
                {
                    string aux = Encryption.DecryptWithTripleDES(BinaryKeys);
                    if (!string.IsNullOrEmpty(aux))
                    {
                        var arr = aux.Split(DELIMITER);
                        foreach (var item in arr)
                        {
                            CertificateObj obj = CertificateUtility.GetCertificateFromFullString(item);
                            _binaryThumbprints[obj.Thumbprint] = obj;
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        public static FENROBEXClientWorkspace Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// True whenever the file existed at startup, even when it failed to deserialize and was
        /// replaced.
        /// </summary>
        public static bool IsFileFound { get; set; }
        #endregion
        #region Serialized fields
        /// <summary>
        /// Returns a copy, so callers can enumerate it while connections are added or removed.
        /// </summary>
        public IEnumerable<ConnectionAddress> GetLastConnections()
        {
            var l = new List<ConnectionAddress>(ConnectionAddresses.ConnectionAddress);
            return l;
        }

        [XmlElement]
        public ConnectionAddressses ConnectionAddresses { get; set; }

        [XmlElement]
        public NewVersionLinks NewVersionLinks { get; set; }

        [XmlElement]
        public MapProviders MapProviders { get; set; }

        [XmlElement]
        public LogLevel DebugLogLevel { get; set; }
        [XmlElement]
        public double AvailabilityTimePeriod { get; set; }

        [XmlElement]
        public ProtocolType ProtocolType { get; set; }

        [XmlElement]
        public SystemColumnSettings SystemColumnSettings { get; set; }

        [XmlElement]
        public bool UIDebug { get; set; }

        [XmlElement]
        public bool RunSingleReportForEachWindow { get; set; }

        /// <summary>
        /// Clamps the stored value to the range 1 to 1440. For example, 0 gives 1, 2000 gives 1440
        /// and 30 stays 30.
        /// </summary>
        public double GetAvailabilityRefreshTime()
        {
            double aux = AvailabilityTimePeriod;
            if (aux > 24 * 60)
            {
                return 24 * 60;
            }
            if (aux < 1)
            {
                return 1;
            }
            return aux;
        }

        /// <summary>
        /// Saves synchronously, and exceptions from Save reach the caller, unlike SaveConnection.
        /// </summary>
        public void SetSystemConfigurationSelection(string url, string configuration)
        {
            SystemColumnSettings.SetSettings(url, configuration);
            Save();
        }

        public bool TrySystemConfigurationSelection(string url, out string configuration)
        {
            return SystemColumnSettings.TryGetSettings(url, out configuration);
        }

        [XmlElement]
        public Data.Workspace.RT_parameters.ServerRTParameters RTParameters { get; set; }

        [XmlElement]
        public ProxySettings ProxySettings { get; set; }
        [XmlElement]
        public LocalizationSettings LocalizationSettings
        {
            get
            {
                return _localizationSettings;
            }
            set
            {
                _localizationSettings = value;
                // While XmlSerializer is filling this property during load, saving would serialize
                // a partly populated object into the file being read, so the stack check skips
                // Save then. Outside deserialization, failures from Save are swallowed.
                if (StackHasCallerType<XmlSerializer>())
                {
                    //ignore when deserialization
                }
                else
                {
                    try
                    {
                        Save();
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
        }

        [XmlElement]
        public OverviewSettings OverviewSettings { get; set; }
        [XmlElement]
        public PoweQualitySettings PowerQualitySettings { get; set; }

        [XmlElement]
        public AuthenticationType DefaultAuthenticationTypeSetting { get; set; }
        /// <summary>
        /// Uses the same deserialization check and silent save as LocalizationSettings.
        /// </summary>
        [XmlElement]
        public LicenseSettings LicenseSettings
        {
            get
            {
                return _licenseSettings;
            }
            set
            {
                _licenseSettings = value;
                if (StackHasCallerType<XmlSerializer>())
                {
                    //ignore when deserialization
                }
                else
                {
                    try
                    {
                        Save();
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
        }
        [XmlElement]
        public InvestigationSettings InvestigationSettings { get; set; }

        [XmlElement]
        public List<DBSettings> DBDefaultSettings { get; set; }
        [XmlElement]
        public bool LogRequests { get; set; }
        [XmlElement]
        public int MaxNumberOfLoggedFiles { get; set; }
        [XmlElement]
        public bool UseTagsSynchronization { get; set; }

        [XmlElement]
        public string Tags { get; set; }
        [XmlElement]
        public bool SynchronizePQModule { get; set; }
        /// <summary>
        /// Written as a named array element whose items are tagged EventClassObject;
        /// CompensationSystemsSelectedEvents below uses the same item tag.
        /// </summary>
        [XmlArray("FaultRecorderSelectedEventsArray")]
        [XmlArrayItem("EventClassObject")]
        public EventClass[] FaultRecorderSelectedEvents { get; set; }
        [XmlArray("CompensationSystemsSelectedEventsArray")]
        [XmlArrayItem("EventClassObject")]
        public EventClass[] CompensationSystemsSelectedEvents { get; set; }

        [XmlElement]
        public FaultLocationTimePeriod SelectedTimePeriod { get; set; }

        [XmlElement]
        public DataAvailabilityDurationEnum SystemDataAvailability { get; set; }

        [XmlElement]
        public bool DisablePopupComponentOnChangingStatus { get; set; }


        [XmlElement]
        public FaultLocationTimePeriod TimeToSearchForCompensationSystemEvents { get; set; }

        [XmlElement]
        public string DefaultColumnsToDisplayEventChart { get; set; }
        /// <summary>
        /// Holds TripleDES ciphertext of the '%'-joined certificate strings. Setting it directly
        /// does not update the dictionary until Init or ReloadBinaryKeys runs.
        /// </summary>
        [XmlElement]
        public string BinaryKeys { get; set; }
        [XmlElement]
        public bool HideLocal { get; set; }

        [XmlElement]
        public HashSet<int> DefaultEventsConfIDInUnipedeChart { get; set; }

        [XmlElement]
        public bool DisableIPAddressChangeForMultipleComponents { get; set; }

        [XmlElement]
        public bool ClientAnalytics { get; set; }
        [XmlElement]
        public string CustomAddonPath { get; set; }

        #endregion
        #region Instance methods
        /// <summary>
        /// Serializes every public serialized member to the workspace file; the lock only
        /// serializes writers within this process.
        /// </summary>
        public void Save()
        {
            lock (_lock)
            {
                XmlSerializationUtils.SerializeToFile(this, _fenrobexClientWorkspaceFilePath);
            }
        }
        /// <summary>
        /// Does not save, so the removal persists only when a later Save runs.
        /// </summary>
        public void RemoveConnection(ConnectionType connectionType, string url)
        {
            this.ConnectionAddresses.Remove(connectionType, url);
        }
        /// <summary>
        /// Save failures are swallowed, so the in-memory list can differ from the file.
        /// </summary>
        public void SaveConnection(ConnectionType connectionType, string url)
        {
            this.ConnectionAddresses.Add(new ConnectionAddress(connectionType, url));
            try
            {
                this.Save();
            }
            catch
            {
                //ignore
            }
        }


        /// <summary>
        /// Returns a clone of the first entry with a matching type, so edits by the caller do not
        /// change the stored settings until they are passed to SetDBSettings; returns null when no
        /// entry matches.
        /// </summary>
        public DBSettings GetDBSettings(string dbType)
        {
            foreach (var item in this.DBDefaultSettings)
            {
                if (item.DBType == dbType)
                {
                    return item.Clone();
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the last entry with the same DBType in place, copying only the URL, user name,
        /// password and Windows-auth flag; if no entry matches, appends a clone so the caller's
        /// object is not shared with the stored list.
        /// </summary>
        public void SetDBSettings(DBSettings settings)
        {
            DBSettings aux = DBDefaultSettings.FindLast(p=>p.DBType==settings.DBType);
            if (aux!=null)
            {
                aux.ServerDBURL = settings.ServerDBURL;
                aux.UserName = settings.UserName;
                aux.Password = settings.Password;
                aux.UseWindowsAuth =  settings.UseWindowsAuth;
            }
            else
            {
                this.DBDefaultSettings.Add(settings.Clone());
            }
            try
            {
                this.Save();
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Walks the current stack and returns true if any frame's reflected type is assignable
        /// from T, meaning it is T itself, a base class of T or an interface T implements. With
        /// XmlSerializer this matches frames inside XmlSerializer methods, which the setters above
        /// use to detect deserialization.
        /// </summary>
        private static bool StackHasCallerType<T>()
        {
            StackTrace stackTrace = new StackTrace();
            Type typeXmlSerializer = typeof(T);
            foreach (var item in stackTrace.GetFrames())
            {
                if (item.GetMethod().ReflectedType.IsAssignableFrom(typeXmlSerializer))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears both the dictionary and the encrypted string so they stay consistent, then saves
        /// on the thread pool without waiting; the rejected-thumbprint set is left as it is.
        /// </summary>
        public void ClearCertificateWhiteList()
        {
            _binaryThumbprints.Clear();
            BinaryKeys = string.Empty;
            Task.Run(() => { Save(); });
        }

        /// <summary>
        /// Returns a snapshot copy, so later changes to the whitelist do not affect the returned
        /// list.
        /// </summary>
        public IEnumerable<CertificateObj> GetWhiteListCertificates()
        {
            var l = new List<CertificateObj>(_binaryThumbprints.Values);
            return l;
        }

    }
    #endregion
}
