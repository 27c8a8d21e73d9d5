/*
 * Hosts the server's core services: it builds an ordered list of singleton managers, then
 * initializes, starts and stops them as a group, gating each by the license manager unless that
 * manager can run without a license. The constructor prepares global configurations and the event
 * log source, and wires the host's delegates into the request manager. In local-machine mode it
 * also starts the request and license managers at once and arms a one-shot idle timer. Incoming
 * requests refresh a timestamp that this timer checks, and a long idle period stops everything and
 * raises CloseHostApplication. Init then Start must follow construction. Init seeds missing
 * configuration folders from the default files beside the assembly, and extracts the bundled math
 * library.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.License;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Server.Managers.FileProcess;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Requests;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.PushData;
using FENROBEX.Server.Managers.Tag;
using FENROBEX.Server.Managers.Test;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Server.Managers.Notifications;
using FENROBEX.Service;
using FENROBEX.Server.Managers.InstantData;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Server.Managers.RealTimeData;
using TelroLor;
using Microsoft.Deployment.WindowsInstaller;
using FENROBEX.Data.Common.Log;

namespace FENROBEX.Server.Managers
{
    /// <summary>
    /// Description : Manager for all Core services.
    /// </summary>
    public class FENROBEXManager
    {
        #region Variables

        /// <summary>
        /// Event log source used when not running as a local-machine server; the constructor
        /// creates it under the SERVICE_PRODUCT_NAME log if it does not exist yet.
        /// </summary>
        private const string EVENT_SOURCE_Service = "FENROBEX_Sapphire_Service";
        /// <summary>
        /// Source name passed to EventLog.WriteEntry in local-machine mode, so no source is created
        /// in that case.
        /// </summary>
        private const string EVENT_SOURCE_LOCAL = "Application";
        /// <summary>
        /// Folder and file names below the app-data directory. They are combined with the same
        /// names under DEFAULT_DIRECTORY_NAME when seeding missing configuration data.
        /// </summary>
        private const string ADD_ONS_POSTFIX = "AddOns";
        private const string ADD_ONS_UI_POSTFIX = "AddOnsUI";
        private const string CONFIGURATIONS_POSTFIX = "Configurations";
        private const string COMPLIANCE_POSTFIX = "Compliance";
        private const string EVENTS_POSTFIX = "Events";
        private const string ICONS_POSTFIX = "Icons";
        private const string LABLES_POSTFIX = "Labels";
        private const string PROTOCOL_MAPPING_POSTFIX = "ProtocolMapping";
        private const string TAGS_POSTFIX = "Tags";
        private const string FILTERS_POSTFIX = "Filters";
        private const string TIME_ZONE_MAP_POSTFIX = "TimeZoneMap";
        private const string UNIT_PARAMETERS_POSTFIX = "UnitParameters";
        private const string UNIT_CONFIGURATIONS_POSTFIX = "UnitsConfiguration";

        private const string CUSTOM_CONFIGURATIONS_FILE = "CustomConfiguration.xml";

        private const string SERVICE_PRODUCT_NAME = "FENROBEX Sapphire Service";
        private const string SERVICE_PATH = "FENROBEXSapphireService";

        public const string ROOT_DIRECTORY_NAME = "FENROBEX";
        public const string DEFAULT_DIRECTORY_NAME = "FENROBEX_Default_Files";
        /// <summary>
        /// Prefixes for installation folder names; DeleteInstalationDirectory appends a
        /// "Major.Build.Revision" version string such as "3.12.5".
        /// </summary>
        private const string CLIENT_INSTALATION_DIRECTORY = "FENROBEX Sapphire ";
        private const string SERVICE_INSTALATION_DIRECTORY = "FENROBEX Sapphire Service ";

        /// <summary>
        /// ExctractMKlFiles unpacks this archive beside the assembly only while MKL_FILE_NAME is
        /// still absent there.
        /// </summary>
        private const string MKL_ZIP_FILE_NAME = "mkl.zip";
        private const string MKL_FILE_NAME = "mkl_custom.dll";

        /// <summary>
        /// Ordered list filled by CreateServices; Init, Start, Stop and OnLicenseExpired all walk
        /// it in this order. The license manager is not in it and is handled separately.
        /// </summary>
        private List<FENROBEXService> _managers;
        private RunningStatus _status;

        /// <summary>
        /// 10 minutes, i.e. 600,000 ms. It is used as the due time of a one-shot timer that
        /// CheckLastRequestTime re-arms after each check.
        /// </summary>
        private readonly long PERIODIC_TIME_TO_CHECK_LAST_REQUSET = (long)PQZTimeSpan.FromMinutes(10).TotalMilliseconds;

        /// <summary>
        /// Idle limit: when more than one hour passes with no Request, RequestAsync or
        /// IdentifyRequest call, the timer stops the services.
        /// </summary>
        private readonly PQZTimeSpan MAX_TIME_TO_NOT_GET_REQUEST = PQZTimeSpan.FromHours(1);

        private Timer _checkforLastRequestTimer;

        /// <summary>
        /// Set at construction and refreshed by every request entry point; read on the timer thread
        /// by CheckLastRequestTime.
        /// </summary>
        private PQZDateTime _lastRequestTime;

        /// <summary>
        /// Host-supplied callbacks that CreateServices hands to the request manager; they are
        /// stored here only until then.
        /// </summary>
        private Func<FENROBEXRequest, PQZStatus> _noifyChangesDelegate;
        private Func<bool> _hasEnterpisesService;
        private string _eventSource;

        private Func<FENROBEXRequest, PQZStatus> _notifyLocalServicesDelegate;

        private string _regionName;
        private string _cultureName;

        /// <summary>
        /// Registers the certificate callback once per AppDomain, before any instance exists.
        /// Because ServicePointManager is process-wide, it affects every HTTPS connection the
        /// process makes.
        /// </summary>
        static FENROBEXManager()
        {
            ServicePointManager.ServerCertificateValidationCallback += ServicePointManager_ServerCertificateValidationCallback;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters here. InitManager creates the manager list and initiates global
        /// configurations before CreateServices fills the list. The later IsLocalMachineServer
        /// check reads the configurations that were just initiated. Init and Start are not called
        /// here.
        /// </summary>
        public FENROBEXManager(bool isLocalMachineServer, string regionName, string cultureName, Func<FENROBEXRequest, PQZStatus> noifyChangesDelegate, Func<bool> hasEnterpisesService, Func<FENROBEXRequest, PQZStatus> notifyLocalServicesDelegate)
        {
            this._regionName = regionName;
            this._cultureName = cultureName;
            _noifyChangesDelegate = noifyChangesDelegate;
            _hasEnterpisesService = hasEnterpisesService;
            if (isLocalMachineServer)
            {
                _eventSource = EVENT_SOURCE_LOCAL;
            }
            else
            {
                _eventSource = EVENT_SOURCE_Service;
                // Creating a source needs the source not to exist yet, so the check keeps repeated
                // construction from failing.
                if (!EventLog.SourceExists(EVENT_SOURCE_Service))
                {
                    EventLog.CreateEventSource(EVENT_SOURCE_Service, SERVICE_PRODUCT_NAME);
                }
            }
            _status = RunningStatus.Initializing;
            _lastRequestTime = PQZDateTime.UtcNowTelroLor;
            _notifyLocalServicesDelegate = notifyLocalServicesDelegate;
            InitManager(isLocalMachineServer);
            CreateServices();

            // In local-machine mode, requests can be served before Init and Start run. The timer
            // fires once after 10 minutes (period -1 means no repeat).
            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
            {
                InitAndStartRequestAndLicenseManagers();
                _checkforLastRequestTimer = new System.Threading.Timer(CheckLastRequestTime, null, PERIODIC_TIME_TO_CHECK_LAST_REQUSET, -1);
            }
            // Removing an old installation folder is best effort; any failure is ignored, so
            // construction still completes.
            try
            {
                DeleteInstalationDirectory();
            }
            catch { }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Moves through Initializing (constructor and Init), Running or HostNotInitiated (Start),
        /// and Stopping then Stopped (Stop). IdentifyRequest passes it to the request manager.
        /// </summary>
        public RunningStatus Status
        {
            get
            {
                return _status;
            }
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Resets the manager list to empty, so CreateServices must run afterwards to populate it
        /// again.
        /// </summary>
        public void InitManager(bool isLocalMachineServer)
        {
            this._managers = new List<FENROBEXService>();
            this.InitFENROBEXGlobalConfigurations(isLocalMachineServer);
        }

        /// <summary>
        /// Seeds configuration folders and extracts the math library before any manager
        /// initializes, then initializes the license manager so CanStartManager can be asked.
        /// Handlers are removed before being added, so repeated Init calls from ResetServers or
        /// UpdateLicense do not attach WriteLog twice.
        /// </summary>
        public void Init()
        {
            Console.WriteLine("******************INIT*************");
            this._status = RunningStatus.Initializing;
            Stopwatch stopWatch = new Stopwatch();
            this.InitFENROBEXFolder();
            this.ExctractMKlFiles();

            FENROBEXLicenseManager.Instance.Init();
            FENROBEXLicenseManager.Instance.OnLogHandler -= this.WriteLog;
            FENROBEXLicenseManager.Instance.OnLogHandler += this.WriteLog;

            foreach (FENROBEXService manager in this._managers)
            {
                // A manager that is neither license-free nor allowed by the license is skipped.
                // Start applies the same test, so it is not started either.
                if (manager.IsManagerCanRunWithoutLicense || FENROBEXLicenseManager.Instance.CanStartManager())
                {
                    manager.OnLogHandler -= this.WriteLog;
                    manager.OnLogHandler += this.WriteLog;
                    stopWatch.Start();
                    manager.Init();
                    stopWatch.Stop();
                    stopWatch.Reset();
                }
            }
        }

        /// <summary>
        /// Delegates every server certificate decision for this process to the security manager.
        /// </summary>
        private static bool ServicePointManager_ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return FENROBEXSecurityManager.Instance.ServerCertificateValidationCallback(sender, certificate, chain, sslPolicyErrors);
        }

        /// <summary>
        /// Starts the license manager first, so the CanStartManager answers below reflect the
        /// started license state. The start time of the license manager is printed to the console.
        /// </summary>
        public void Start()
        {
            Console.WriteLine("******************START*************");
            Stopwatch stopWatch = new Stopwatch();

            stopWatch.Start();
            FENROBEXLicenseManager.Instance.Start();
            stopWatch.Stop();
            Console.WriteLine(FENROBEXLicenseManager.Instance.Name + " start time: " + stopWatch.Elapsed.TotalMilliseconds + " ms");
            stopWatch.Reset();

            foreach (FENROBEXService manager in this._managers)
            {
                // While SolsaVelsManager reports LocalProductNotInitiated, only the manager whose
                // Name equals "RequestManager" is started; every other manager is skipped.
                if (SolsaVelsManager.Instance.Status == FENROBEXServiceStatusEnum.LocalProductNotInitiated && manager.Name != FENROBEXServiceType.RequestManager.ToString())
                {
                    continue;
                }

                if (manager.IsManagerCanRunWithoutLicense || FENROBEXLicenseManager.Instance.CanStartManager())
                {
                    stopWatch.Start();
                    manager.Start();
                    stopWatch.Stop();
                    stopWatch.Reset();
                }
            }

            // The product state is read again after all starts, so a manager started in the loop
            // can change which status is chosen.
            if (SolsaVelsManager.Instance.Status == FENROBEXServiceStatusEnum.LocalProductNotInitiated)
                this._status = RunningStatus.HostNotInitiated;
            else
                this._status = RunningStatus.Running;
        }

        /// <summary>
        /// Stops the license manager, then every listed manager in list order. An exception from
        /// any of them ends the loop and is swallowed, and the status still ends as Stopped.
        /// </summary>
        public void Stop()
        {
            try
            {
                WriteLog("FENROBEX Manager Stop Serviceses!!!!!!!!!!!", EventLogEntryType.Information);
                this._status = RunningStatus.Stopping;
                FENROBEXLicenseManager.Instance.Stop();
                foreach (FENROBEXService manager in this._managers)
                {
                    manager.Stop();
                }
            }
            catch
            {
            }
            this._status = RunningStatus.Stopped;
        }

        /// <summary>
        /// Runs a full cycle in this order, so managers are stopped before they are initialized and
        /// started again.
        /// </summary>
        public void ResetServers()
        {
            WriteLog("Reset Serviceses!!!!!!!!!!!", EventLogEntryType.Information);
            this.Stop();
            this.Init();
            this.Start();
        }

        /// <summary>
        /// Failures are logged to the event log rather than thrown, so construction continues even
        /// when the configurations cannot be initiated.
        /// </summary>
        public void InitFENROBEXGlobalConfigurations(bool isLocalMachineServer)
        {
            try
            {
                FENROBEXGlobalConfigurations.Instance.Initiate(isLocalMachineServer);
            }
            catch (Exception ex)
            {
                WriteLog(string.Format("InitFENROBEXGlobalConfigurations: {0}", ex), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Every request entry point refreshes _lastRequestTime before delegating, which keeps
        /// CheckLastRequestTime from stopping an active host.
        /// </summary>
        public FENROBEXResponse Request(FENROBEXRequest Request)
        {
            _lastRequestTime = PQZDateTime.UtcNowTelroLor;
            return FENROBEXRequestManager.Instance.Request(Request);
        }
        public async Task<FENROBEXResponse> RequestAsync(FENROBEXRequest Request)
        {
            _lastRequestTime = PQZDateTime.UtcNowTelroLor;
            return await FENROBEXRequestManager.Instance.RequestAsync(Request);
        }

        /// <summary>
        /// Also counts as activity for the idle timer; the current lifecycle status is passed along
        /// with the request.
        /// </summary>
        public IdentifyResponse IdentifyRequest()
        {
            _lastRequestTime = PQZDateTime.UtcNowTelroLor;
            return FENROBEXRequestManager.Instance.IdentifyRequest(this._status);
        }

        /// <summary>
        /// Re-runs Init and Start without stopping first, so managers newly allowed by the license
        /// start. It then records a ProductUpdate system event carrying the license type as text.
        /// </summary>
        public void UpdateLicense()
        {
            this.Init();
            this.Start();
            SystemEvent systemEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.ProductUpdate, PQZDateTime.UtcNowTelroLor, new List<string> { FENROBEXLicenseManager.Instance.FileLicenseType.ToString() }, (byte)EventSeverity.Info, string.Empty, "", "", "", EventStatusEnum.Open);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
        }

        /// <summary>
        /// Looks through Windows Installer components for a client product named
        /// SERVICE_PRODUCT_NAME whose component path contains SERVICE_PATH. If one is found, it
        /// launches msiexec to remove that product. Every exception is swallowed.
        /// </summary>
        public void UninstallLicense()
        {
            try
            {
                string productCode = String.Empty;
                bool found = false;
                Stopwatch watch = new Stopwatch();
                watch.Start();
                foreach (ComponentInstallation component in ComponentInstallation.AllComponents)
                {
                    foreach (ProductInstallation product in component.ClientProducts)
                    {
                        if (product.ProductName != null && product.ProductName == SERVICE_PRODUCT_NAME && component.Path != null && component.Path.Contains(SERVICE_PATH))
                        {
                            productCode = product.ProductCode;
                            found = true;
                        }
                    }
                    // The search ends at the first component with a match, or after the first
                    // component examined once 7 seconds have passed. If time runs out with no
                    // match, productCode stays empty and nothing is launched.
                    if (found || watch.ElapsedMilliseconds > 7000)
                    {
                        break;
                    }
                }
                if(!string.IsNullOrEmpty(productCode))
                {
                    // msiexec "/x" removes the product with the given code, and "/qb" shows only a
                    // basic progress UI. The process is started and not waited on.
                    string uninstallArguments = "/x {0} /qb";
                    Process process = new System.Diagnostics.Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    process.StartInfo = startInfo;
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardError = true;
                    startInfo.Verb = "runas";
                    startInfo.FileName = "msiexec.exe";
                    startInfo.Arguments = string.Format(uninstallArguments, productCode);
                    process.Start();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Delegates directly to the add-on manager, which fills the out parameter.
        /// </summary>
        public void BuildPQZProtocolMapping(out ProtocolMapping protocolMapping)
        {
            FENROBEXAddOnManager.Instance.GetServerMapping(out protocolMapping);
        }

        public FENROBEXLicenseType ServerType { get { return FENROBEXLicenseManager.Instance.ServerType; } }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs only in local-machine mode. When the whole Configurations folder is missing, the
        /// full default tree is copied. Otherwise only missing subfolders and
        /// CustomConfiguration.xml are copied, so existing user data is never overwritten. Events
        /// and Compliance are checked in both cases.
        /// </summary>
        private void InitFENROBEXFolder()
        {
            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
            {
                string appDataDirectory = FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory;
                string defaultDirectory = string.Empty;
                // Default files are expected in a FENROBEX_Default_Files folder beside the
                // executing assembly.
                defaultDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DEFAULT_DIRECTORY_NAME);
                string configurationProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX);
                if (!Directory.Exists(configurationProgramDataDirectory))
                {
                    try
                    {
                        WriteLog("Copy folder : Configurations", EventLogEntryType.Information);
                        string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX);

                        CopyDirectory(sourceDirectory, configurationProgramDataDirectory);
                    }
                    catch
                    {
                        WriteLog("Fail to copy folder : Configurations", EventLogEntryType.Error);
                    }
                }
                else
                {
                    // Each subfolder below is checked on its own, so a folder added to the
                    // defaults later is still seeded into an existing installation. Each copy
                    // failure is logged and does not stop the remaining checks.
                    string iconsProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, ICONS_POSTFIX);
                    if (!Directory.Exists(iconsProgramDataDirectory))
                    {
                        try
                        {
                            WriteLog("Copy folder : Icons", EventLogEntryType.Information);
                            string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, ICONS_POSTFIX);

                            CopyDirectory(sourceDirectory, iconsProgramDataDirectory);
                        }
                        catch
                        {
                            WriteLog("Fail to copy folder : Icons", EventLogEntryType.Error);
                        }
                    }
                    string labelsProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, LABLES_POSTFIX);
                    if (!Directory.Exists(labelsProgramDataDirectory))
                    {
                        try
                        {
                            WriteLog("Copy folder : Labels", EventLogEntryType.Information);
                            string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, LABLES_POSTFIX);

                            CopyDirectory(sourceDirectory, labelsProgramDataDirectory);
                        }
                        catch
                        {
                            WriteLog("Fail to copy folder : Labels", EventLogEntryType.Error);
                        }
                    }

                    string protocolMappingProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, PROTOCOL_MAPPING_POSTFIX);
                    if (!Directory.Exists(protocolMappingProgramDataDirectory))
                    {
                        try
                        {
                            WriteLog("Copy folder : ProtocolMapping", EventLogEntryType.Information);
                            string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, PROTOCOL_MAPPING_POSTFIX);

                            CopyDirectory(sourceDirectory, protocolMappingProgramDataDirectory);
                        }
                        catch
                        {
                            WriteLog("Fail to copy folder : ProtocolMapping", EventLogEntryType.Error);
                        }
                    }

                    string tagsProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, TAGS_POSTFIX);
                    if (!Directory.Exists(tagsProgramDataDirectory))
                    {
                        try
                        {
                            WriteLog("Copy folder : Tags", EventLogEntryType.Information);
                            string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, TAGS_POSTFIX);

                            CopyDirectory(sourceDirectory, tagsProgramDataDirectory);
                        }
                        catch
                        {
                            WriteLog("Fail to copy folder : Tags", EventLogEntryType.Error);
                        }
                    }

                    string filtersProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, FILTERS_POSTFIX);
                    if (!Directory.Exists(filtersProgramDataDirectory))
                    {
                        try
                        {
                            WriteLog("Copy folder : Filters", EventLogEntryType.Information);
                            string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, FILTERS_POSTFIX);

                            CopyDirectory(sourceDirectory, filtersProgramDataDirectory);
                        }
                        catch
                        {
                            WriteLog("Fail to copy folder : Filters", EventLogEntryType.Error);
                        }
                    }

                    string unitParametersProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, UNIT_PARAMETERS_POSTFIX);
                    if (!Directory.Exists(unitParametersProgramDataDirectory))
                    {
                        try
                        {
                            WriteLog("Copy folder : UnitParameters", EventLogEntryType.Information);
                            string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, UNIT_PARAMETERS_POSTFIX);

                            CopyDirectory(sourceDirectory, unitParametersProgramDataDirectory);
                        }
                        catch
                        {
                            WriteLog("Fail to copy folder : UnitParameters", EventLogEntryType.Error);
                        }
                    }

                    string unitsConfigProgramDataDirectory = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, UNIT_CONFIGURATIONS_POSTFIX);
                    if (!Directory.Exists(unitsConfigProgramDataDirectory))
                    {
                        try
                        {
                            WriteLog("Copy folder : UnitsConfiguration", EventLogEntryType.Information);
                            string sourceDirectory = Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, UNIT_CONFIGURATIONS_POSTFIX);

                            CopyDirectory(sourceDirectory, unitsConfigProgramDataDirectory);
                        }
                        catch
                        {
                            WriteLog("Fail to copy folder : UnitsConfiguration", EventLogEntryType.Error);
                        }
                    }

                    // A single file, copied with File.Copy, which is only reached when the target
                    // does not exist.
                    string customConfigurationFile = Path.Combine(appDataDirectory, CONFIGURATIONS_POSTFIX, CUSTOM_CONFIGURATIONS_FILE);
                    if (!File.Exists(customConfigurationFile))
                    {
                        try
                        {
                            WriteLog("Copy file : CustomConfiguration.xml", EventLogEntryType.Information);
                            File.Copy(Path.Combine(defaultDirectory, CONFIGURATIONS_POSTFIX, CUSTOM_CONFIGURATIONS_FILE), customConfigurationFile);
                        }
                        catch
                        {
                            WriteLog("Fail to copy file : CustomConfiguration.xml", EventLogEntryType.Error);
                        }
                    }
                }

                string eventsProgramDataDirectory = Path.Combine(appDataDirectory, EVENTS_POSTFIX);
                if (!Directory.Exists(eventsProgramDataDirectory))
                {
                    try
                    {
                        WriteLog("Copy folder : Events", EventLogEntryType.Information);
                        string sourceDirectory = Path.Combine(defaultDirectory, EVENTS_POSTFIX);

                        CopyDirectory(sourceDirectory, eventsProgramDataDirectory);
                    }
                    catch
                    {
                        WriteLog("Fail to copy folder : Events", EventLogEntryType.Error);
                    }
                }

                string complianceProgramDataDirectory = Path.Combine(appDataDirectory, COMPLIANCE_POSTFIX);
                if (!Directory.Exists(complianceProgramDataDirectory))
                {
                    try
                    {
                        WriteLog("Copy folder : Compliance", EventLogEntryType.Information);
                        string sourceDirectory = Path.Combine(defaultDirectory, COMPLIANCE_POSTFIX);

                        CopyDirectory(sourceDirectory, complianceProgramDataDirectory);
                    }
                    catch
                    {
                        WriteLog("Fail to copy folder : Compliance", EventLogEntryType.Error);
                    }
                }

            }

        }

        /// <summary>
        /// CodeBase is a URI, so the path is unescaped, for example "%20" becomes a space, before
        /// taking its directory. Extraction happens only while the zip exists and mkl_custom.dll
        /// does not. After that first extraction, later Init calls skip this step.
        /// </summary>
        private void ExctractMKlFiles()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            path = Path.GetDirectoryName(path);
            string zipMklPath = Path.Combine(path, MKL_ZIP_FILE_NAME);
            string newMklPath = Path.Combine(path, MKL_FILE_NAME);
            if (File.Exists(zipMklPath) && !File.Exists(newMklPath))
            {
                // Each entry's Key is used as a file name relative to the assembly folder and its
                // Value as the file bytes. An existing file with that name is deleted first, so
                // the archive content replaces it.
                var files = FilesCompressor.ExtractZipData(File.ReadAllBytes(zipMklPath));
                foreach (var item in files)
                {
                    string path1 = Path.Combine(path, item.Key);
                    if (File.Exists(path1))
                    {
                        File.Delete(path1);
                    }
                    File.WriteAllBytes(path1, item.Value);
                }
            }
        }

        /// <summary>
        /// The delegates are assigned to the request manager before it is listed and before
        /// InitiateWithFENROBEXManager is called. The list order fixes the Init, Start and Stop
        /// order, with the request manager first. The add-on manager sends its requests through the
        /// request manager's Request method.
        /// </summary>
        private void CreateServices()
        {
            FENROBEXRequestManager.Instance.NoifyChangesDelegateToEnterprisesService = this._noifyChangesDelegate;
            FENROBEXRequestManager.Instance.HasEnterprisesInstalledOnLocalMachine = this._hasEnterpisesService;
            FENROBEXRequestManager.Instance.NotifyChangesDelegateToLocalServices = this._notifyLocalServicesDelegate;
            this._managers.Add(FENROBEXRequestManager.Instance);
            this._managers.Add(FENROBEXConfigurationManager.Instance);
            this._managers.Add(FENROBEXAddOnManager.Instance);
            this._managers.Add(SolsaVelsManager.Instance);
            this._managers.Add(FENROBEXDataBaseManager.Instance);
            this._managers.Add(FENROBEXFileFetcherManager.Instance);
            this._managers.Add(FENROBEXEventManager.Instance);
            this._managers.Add(FENROBEXFileProcessManager.Instance);
            this._managers.Add(FENROBEXDataManager.Instance);
            this._managers.Add(FENROBEXTestManager.Instance);
            this._managers.Add(FENROBEXDataFetcherManager.Instance);
            this._managers.Add(FENROBEXSecurityManager.Instance);
            this._managers.Add(FENROBEXTagManager.Instance);
            this._managers.Add(FENROBEXTaskManager.Instance);
            this._managers.Add(FENROBEXPushDataManager.Instance);
            this._managers.Add(FENROBEXHistoryCalcManager.Instance);
            this._managers.Add(FENROBEXInstantDataManager.Instance);
            this._managers.Add(FENROBEXRealTimeDataManager.Instance);
            this._managers.Add(FENROBEXEventDetectionManager.Instance);
            this._managers.Add(FENROBEXComplianceManager.Instance);
            this._managers.Add(FENROBEXNotificationManager.Instance);

            FENROBEXRequestManager.Instance.InitiateWithFENROBEXManager(this);
            SolsaVelsManager.Instance.InitiateWithFENROBEXManager(this);
            FENROBEXLicenseManager.Instance.InitiateServerType();
            FENROBEXTaskManager.Instance.InitiateWithFENROBEXManager(this);
            FENROBEXLicenseManager.Instance.Culture = this._cultureName;
            // Subscribed here only; CreateServices runs once per instance from the constructor.
            FENROBEXLicenseManager.Instance.LicenseExpired += new EventHandler(this.OnLicenseExpired);
            FENROBEXAddOnManager.Instance.Request = FENROBEXRequestManager.Instance.Request;
            FENROBEXComplianceManager.Instance.RegionName = _regionName;
        }

        /// <summary>
        /// Outside local-machine mode, every listed manager except the request manager is stopped,
        /// so requests can still be answered. In local-machine mode, a full Stop then Start lets
        /// Start's license check decide what runs. Errors are logged with their message only.
        /// </summary>
        private void OnLicenseExpired(object sender, EventArgs e)
        {
            try
            {
                if (!FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                {
                    foreach (FENROBEXService manager in this._managers)
                    {
                        if (!(manager is FENROBEXRequestManager))
                        {
                            manager.Stop();
                        }
                    }
                }
                else
                {
                    this.Stop();
                    this.Start();
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Writes only when the configured level reaches the level tied to the entry type. For
        /// example, a Warning entry is dropped when LogLevelType is below LogLevel.Warning. Error
        /// maps to Error, Information to Info, SuccessAudit to Debug, and FailureAudit to Unknown.
        /// The values 101 and 1 are passed as the event ID and category.
        /// </summary>
        public void WriteLog(string msg, EventLogEntryType type)
        {
            switch (type)
            {
                case EventLogEntryType.Error:
                    {
                        if (FENROBEXGlobalConfigurations.Instance.LogLevelType < LogLevel.Error) return;
                        break;
                    }
                case EventLogEntryType.Warning:
                    {
                        if (FENROBEXGlobalConfigurations.Instance.LogLevelType < LogLevel.Warning) return;
                        break;
                    }
                case EventLogEntryType.Information:
                    {
                        if (FENROBEXGlobalConfigurations.Instance.LogLevelType < LogLevel.Info) return;
                        break;
                    }
                case EventLogEntryType.SuccessAudit:
                    {
                        if (FENROBEXGlobalConfigurations.Instance.LogLevelType < LogLevel.Debug) return;
                        break;
                    }
                case EventLogEntryType.FailureAudit:
                    {
                        if (FENROBEXGlobalConfigurations.Instance.LogLevelType < LogLevel.Unknown) return;
                        break;
                    }
            }
            EventLog.WriteEntry(_eventSource, msg, type, 101, 1);
        }

        /// <summary>
        /// Runs on a thread-pool thread. For example, if the last request came 5 minutes after
        /// start, the checks at 10, 20, … 60 minutes see at most 55 idle minutes and re-arm. The
        /// check at 70 minutes sees 65 minutes and stops. After stopping, the timer is not
        /// re-armed.
        /// </summary>
        private void CheckLastRequestTime(object state)
        {
            if (PQZDateTime.UtcNowTelroLor - this._lastRequestTime > this.MAX_TIME_TO_NOT_GET_REQUEST)
            {
                try
                {
                    WriteLog("check last time - Stop Serviceses!!!!!!!!!!!", EventLogEntryType.Information);
                    this.Stop();
                }
                finally
                {
                    FireCloseHostEvent();
                }
            }
            else
            {
                _checkforLastRequestTimer.Change(PERIODIC_TIME_TO_CHECK_LAST_REQUSET, -1);
            }
        }

        /// <summary>
        /// Uses the Visual Basic file system helper, which copies the whole tree including
        /// subfolders. Callers reach it only when the target folder does not exist.
        /// </summary>
        private void CopyDirectory(string sourceDirectory, string targetDirectory)
        {
            new Computer().FileSystem.CopyDirectory(sourceDirectory, targetDirectory);
        }

        /// <summary>
        /// Copies only top-level files whose names are absent from the destination; subfolders are
        /// not visited, and existing files are left as they are.
        /// </summary>
        private void CopyFilesThatNotExists(string sourceDiretory, string destDirectory)
        {
            DirectoryInfo sourceDirectoty = new DirectoryInfo(sourceDiretory);
            DirectoryInfo destDirectoty = new DirectoryInfo(destDirectory);
            FileInfo[] sourceFiles = sourceDirectoty.GetFiles();
            List<FileInfo> destFiles = destDirectoty.GetFiles().ToList<FileInfo>();

            foreach (FileInfo sourceFile in sourceFiles)
            {
                if (!destFiles.Exists(p => p.Name == sourceFile.Name))
                {
                    String filePath = Path.Combine(destDirectory, sourceFile.Name);
                    File.Copy(sourceFile.FullName, filePath);
                }
            }
        }

        /// <summary>
        /// Makes the request and license managers usable from construction onward in local-machine
        /// mode; Init and Start later run them again as part of the normal cycle.
        /// </summary>
        private void InitAndStartRequestAndLicenseManagers()
        {
            FENROBEXRequestManager.Instance.Init();
            FENROBEXRequestManager.Instance.Start();

            FENROBEXLicenseManager.Instance.Init();
            FENROBEXLicenseManager.Instance.Start();
        }

        private void DeleteInstalationDirectory()
        {
            string version = new Version(Assembly.GetExecutingAssembly().GetName().Version.ToString()).Major.ToString() +
                "." +
                new Version(Assembly.GetExecutingAssembly().GetName().Version.ToString()).Build.ToString() +
                "." +
                new Version(Assembly.GetExecutingAssembly().GetName().Version.ToString()).Revision.ToString();

            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
            {
                string clientInstallationDirectory = CLIENT_INSTALATION_DIRECTORY + version;
                clientInstallationDirectory = Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory, clientInstallationDirectory);
                if (Directory.Exists(clientInstallationDirectory))
                {
                    Directory.Delete(clientInstallationDirectory, true);
                }
            }
            else
            {
                // Splits on both separator kinds. For "A\B\C\D\E", path has 5 parts; the loop runs
                // for i = 1 only, giving parentDirectory "A\B". path[3] "D" and path[4] "E" are
                // reused below.
                string[] path = FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory.Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar });

                string parentDirectory = path[0];
                for (int i = 1; i < path.Length - 3; i++)
                {
                    parentDirectory += "\\" + path[i];
                }

                // Every immediate subdirectory of the parent is probed, and each match found is
                // deleted with all its contents.
                string[] directories = Directory.GetDirectories(parentDirectory);
                string serviceInstallationDirectory = SERVICE_INSTALATION_DIRECTORY + version;
                foreach (var item in directories)
                {
                    // Directory.GetDirectories returns full paths, so Path.Combine keeps the
                    // rooted item and drops parentDirectory. Continuing the example, a child
                    // "A\B\X" is probed as "A\B\X\D\E\FENROBEX\FENROBEX Sapphire Service 3.12.5".
                    string serviceInstallationPath = Path.Combine(Path.Combine(parentDirectory, item, path[path.Length - 2], path[path.Length - 1], ROOT_DIRECTORY_NAME), serviceInstallationDirectory);
                    if (Directory.Exists(serviceInstallationPath))
                    {
                        Directory.Delete(serviceInstallationPath, true);
                    }
                }
            }


        }

        #endregion Private Methods

        #region Events

        /// <summary>
        /// Raised by CheckLastRequestTime after the idle limit; handlers are expected to shut the
        /// hosting application.
        /// </summary>
        public event EventHandler CloseHostApplication;

        public event EventHandler ResetHostService;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void FireCloseHostEvent()
        {
            if (CloseHostApplication != null)
                CloseHostApplication(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises ResetHostService; like FireCloseHostEvent, it does nothing when no handler is
        /// attached.
        /// </summary>
        public void FireResetHostService()
        {
            if (ResetHostService != null)
                ResetHostService(this, EventArgs.Empty);
        }

        #endregion

        #endregion

    }
}
