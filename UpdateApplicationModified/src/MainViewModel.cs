/*
 * Updates an installed client and Windows service in place and reports progress and status to a
 * bound view through INotifyPropertyChanged. Init runs on a worker thread and checks two things:
 * whether the process can write to Program Files, and whether each installed FENROBEX.Server.dll
 * is at VERSION_TO_UPDATE with an update number lower than this assembly's UpdateNumberAttribute.
 * Run relaunches the program elevated when that is needed, sorts the embedded resources into
 * per-target lists and hands off to Update. Update closes the client, stops the service, moves
 * each file it replaces into a TEMP_UPDATE folder, writes the embedded copy and merges selected
 * configuration files; on failure it moves the backups back. The resource lists, the common-file
 * map and the need flags are shared instance state, so SplitResourcesFiles and MapCommonFiles must
 * run before the progress calculation and the copy methods.
 */
using CommonFilesMap;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml;
using UpdateApplicationModified.Data;

namespace UpdateApplicationModified
{
    /// <summary>
    /// Holds the updater's shared state. The flags set by IsClientOrServerUpdateNeeded decide which
    /// passes Update runs, and the resource lists filled by SplitResourcesFiles feed every copy
    /// method. Public properties raise PropertyChanged on whichever thread sets them, including the
    /// worker threads started by Init and Run.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        private const string FENROBEX_DIRECTORY_NAME = "FENROBEX";
        private const string SERVER_CONFIGURATION_FILE_NAME = "FENROBEX.config";
        /// <summary>
        /// An installation qualifies only when its FENROBEX.Server.dll assembly version equals this
        /// value in all four parts. Both update checks compare with ==, so any other build is left
        /// alone even when its update number is lower.
        /// </summary>
        private readonly Version VERSION_TO_UPDATE = new Version(1, 0, 5, 22);
        private const string EVENT_SOURCE = "Application";
        /// <summary>
        /// Used as a folder name, both as the registry key suffix and in the roaming default path,
        /// and also as the service name given to every ServiceController in this class.
        /// </summary>
        private const string MAIN_APP_DIRECTORY = "FENROBEX Sapphire";
        private const string CLIENT_STRING = "Client";
        private const string SERVICE_STRING = "Service";
        private const string ADDONES_STRING = "AddOns";
        private const string ADDONESUI_STRING = "AddOnsUI";
        private const string TASK_STRING = "Task";
        private const string APP_FOLDERS = "AppFolders";
        private const string COMMON_FILES_FOLDER = "CommonFiles";
        private const string CONF_TO_MERGE_FOLDER = "ConfigurationsToMerge";
        private const string ADDONES_CONVERTERS_STRING = "AddOns.Converters";
        private const string ADDONES_GATEWAY_STRING = "AddOns.Gateway";
        private const string ADDONES_TASKS_STRING = "AddOns.Tasks";
        private const string ADDONES_TASKSUI_STRING = "AddOnsUI.Tasks";
        private const string CLIENT_AND_SERVICE_STRING = "ClientAndService";
        private const string APP_FOLDERS_STRING = "AppFolders";
        private const string MODULES_STRING = "Modules";
        private const string MESSAGES_STRING = "Messages";
        private const string LOCAL_SERVER_CONFIGURATION_FILE_NAME = "FENROBEXLocal.config";
        private const string UPDATE_NUMBER_STRING = "UpdateNumber";
        private const string PROJECT_NAME_STRING = "UpdateApplicationModified";
        private const string CUSTOM_CONFIGURATION_FILE_NAME = "CustomConfiguration.xml";
        private const string FILTERS_FOLDER_NAME = "Filters";
        private const string TAGS_FOLDER_NAME = "Tags";
        private const string PROTOCOL_MAPPING_FOLDER_NAME = "ProtocolMapping";
        private const string UNIT_PARAMETERS_FOLDER_NAME = "UnitParameters";
        private const string UNIT_CONFIGURATION_FOLDER_NAME = "UnitsConfiguration";
        private const string TEMPLATES_FOLDER_NAME = "Templates";
        private const string CONFIGURATION_STRING = "Configurations";
        /// <summary>
        /// Prefix of every embedded resource name in this assembly. SplitResourcesFiles sorts
        /// resources by the folder word right after it, and the copy methods strip it, plus that
        /// folder word and its dot, to get a relative path.
        /// </summary>
        private readonly string ASSEMBLY_HEADER = $"{PROJECT_NAME_STRING}.Resources.";
        private const string COMMON_MAPPING_FILE = "CommonFiles.xml";
        /// <summary>
        /// Name of the staging subfolder created inside a temp directory. New or merged files are
        /// written there first and then moved or copied to their destination.
        /// </summary>
        private const string READY_FOR_COPYING_FILES_STRING = "Ready_for_copy_files";
        private const string INSTALLATIONS_FOLDER_NAME = "Installations";
        /// <summary>
        /// Seconds StopService waits for the service to reach Stopped before it logs a timeout.
        /// </summary>
        private const int WAIT_FOR_STATUS_SECS_DELAY = 90;
        /// <summary>
        /// When true, Init calls Run as soon as its checks end, so no button press is needed.
        /// </summary>
        public static bool StartUpdateAutomaticly { get; set; }
        /// <summary>
        /// Preset client folder; GetClientInstallationFolder prefers it over the current
        /// ClientInstallationPath and over the registry.
        /// </summary>
        public static string InstallationPath { get; set; }
        /// <summary>
        /// When true, Update ends the process with exit code 1 once a run reaches its end without
        /// an escaping exception.
        /// </summary>
        public static bool DoCloseAfterFinish { get; set; }
        /// <summary>
        /// Dispatcher of the thread that built this object; only the progress ticker in
        /// UpdateService marshals through it.
        /// </summary>
        private Dispatcher _dispatcher;

        /// <summary>
        /// Set by CloseClient when it found a running client; CloseApplication relaunches the
        /// client only in that case.
        /// </summary>
        private bool _isClientWasOpen;
        /// <summary>
        /// Set by Update when the service was running at the start; UpdateService starts the
        /// service again only in that case.
        /// </summary>
        private bool _isServiceWasOpen;
        private double _progess;
        private string _message;
        private StatusEnum _status;
        /// <summary>
        /// The need flags are written by IsClientOrServerUpdateNeeded and read by IsUpdateNeeded,
        /// IsAdminIconNeeded, ClaculateProgressFor1File and Update to choose which passes run.
        /// </summary>
        private bool _isServerUpdateNeeded;
        private bool _isClientUpdateNeeded;
        /// <summary>
        /// Only ever set to true in this class; when set, the client pass also installs the add-on
        /// files into the roaming data folder.
        /// </summary>
        private bool _isClientAddonsUpdateNeeded;
        /// <summary>
        /// Result of the Program Files write probe. It also lets TryGetPathFromRegistry search
        /// other users' hives.
        /// </summary>
        private bool _isProcessHasAdminRights;
        /// <summary>
        /// Lists filled by SplitResourcesFiles. They hold full manifest resource names that still
        /// carry ASSEMBLY_HEADER.
        /// </summary>
        private List<string> _clientFiles;
        private List<string> _serviceFiles;
        private List<string> _clientAndService;
        /// <summary>
        /// Each pair is a full resource name and the relative target path built by
        /// GetAddonFilePath, for example AddOns.Tasks\X.dll.
        /// </summary>
        private List<Tuple<string, string>> _addonesFiles;
        private List<string> _appFoldersFiles = new List<string>();
        private List<string> _commonFolderFiles = new List<string>();
        private List<string> _confToMergeFolderFiles = new List<string>();
        private List<string> _installationFiles = new List<string>();
        /// <summary>
        /// Folder expected to hold FENROBEX.Client.exe and the client's own FENROBEX.Server.dll.
        /// </summary>
        private string _clientInstallationPath;
        /// <summary>
        /// Directory of the service executable found through WMI. An empty string means the service
        /// was not found, which skips the server check and, when no client exists either, makes Run
        /// stop.
        /// </summary>
        private string _serviceInstallationPath;
        /// <summary>
        /// This updater's own update number, read from its UpdateNumberAttribute in the
        /// constructor. An installed copy qualifies only when its number is lower.
        /// </summary>
        private Version UpdateNumber;
        private bool _isAdditionInstallationsNeeded;
        /// <summary>
        /// File names, without extension, of UnitParameters files that CopyAppFolders replaces
        /// outright instead of merging. The match is exact and case-sensitive.
        /// </summary>
        private static HashSet<string> _exceptionFiles = new HashSet<string> { "Modbus" };
        private string _runButtonCaption = string.Empty;
        /// <summary>
        /// Maps a common-file resource name, with ASSEMBLY_HEADER and the CommonFiles folder word
        /// stripped, to the relative target paths it is copied to. MapCommonFiles fills it at the
        /// start of Update.
        /// </summary>
        private Dictionary<string, HashSet<string>> _commonFileNameAndPaths = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Starts in Init status with an UPDATE caption. The executing assembly must carry an
        /// UpdateNumberAttribute; with none, indexing [0] throws and construction fails.
        /// </summary>
        public MainViewModel()
        {
            _isClientWasOpen = false;
            _isServiceWasOpen = false;
            Status = StatusEnum.Init;
            _isServerUpdateNeeded = false;
            _isClientUpdateNeeded = false;
            _isProcessHasAdminRights = false;
            _clientFiles = new List<string>();
            _serviceFiles = new List<string>();
            _clientAndService = new List<string>();
            _addonesFiles = new  List<Tuple<string, string>>();
            _appFoldersFiles = new List<string>();
            _clientInstallationPath = string.Empty;
            _serviceInstallationPath = string.Empty;
            _runButtonCaption = "UPDATE";
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Only the first UpdateNumberAttribute is used. Its Version() result is the number
            // compared against installed copies.
            var attribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(UpdateNumberAttribute), false)[0] as UpdateNumberAttribute; 
            UpdateNumber = attribute.Version();
        }

        public string RunButtonCaption
        {
            get
            {
                return _runButtonCaption;
            }
            set
            {
                _runButtonCaption = value;
                RaisePropertyChange(nameof(RunButtonCaption));
            }
        }

        public double Progress
        {
            get
            {
                return _progess;
            }
            set
            {
                _progess = value;
                RaisePropertyChange(nameof(Progress));
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                RaisePropertyChange(nameof(Message));
            }
        }

        public StatusEnum Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                RaisePropertyChange(nameof(Status));
            }
        }

        public string ClientInstallationPath
        {
            get
            {
                return _clientInstallationPath;
            }
            set
            {
                _clientInstallationPath = value;
                // When the new path holds no FENROBEX.Client.exe, any earlier Message is cleared.
                // A null value makes Path.Combine throw before the change is announced.
                if (!File.Exists(Path.Combine(ClientInstallationPath, "FENROBEX.Client.exe")))
                {
                    Message = string.Empty;
                }
                RaisePropertyChange(nameof(ClientInstallationPath));
            }
        }


        /// <summary>
        /// True when either check found an installed copy at VERSION_TO_UPDATE with a lower update
        /// number.
        /// </summary>
        public bool IsUpdateNeeded => _isServerUpdateNeeded || _isClientUpdateNeeded;
        /// <summary>
        /// Elevation is needed when the process cannot write to Program Files and either the
        /// service needs updating, or the client does and its folder lies outside the roaming
        /// AppData folder. Run relaunches elevated whenever this is true.
        /// </summary>
        public bool IsAdminIconNeeded => !_isProcessHasAdminRights && (_isServerUpdateNeeded || (_isClientUpdateNeeded && !ClientInstallationPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))));      
        /// <summary>
        /// Disabled while initializing, while an update runs and while the elevated relaunch
        /// starts. Every other status enables the button, including the failure statuses and
        /// Finished.
        /// </summary>
        public bool IsRunEnabled => _status != StatusEnum.Init && _status != StatusEnum.Running && _status != StatusEnum.OpeningAppAsAdmin;
        public string UpdateTitle => "Update " + UpdateNumber.ConvertUpdateVersionToString();
        /// <summary>
        /// Pairs this updater's update number with the exact target version it applies to.
        /// </summary>
        public string UpdateHeader => "Update " + UpdateNumber.ConvertUpdateVersionToString() + " for Sapphire " + VERSION_TO_UPDATE?.ToString();
        public string ReleaseNotes => "We have added support to push files. \nWe have added percentile values option. \nOther fixes and improvements. \n";

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged once per name, in the given order; with no subscriber nothing
        /// happens.
        /// </summary>
        public void RaisePropertyChange(params string[] propertyName)
        {
            foreach (var p in propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
            }
        }

        #endregion

        /// <summary>
        /// Sets Init status on the calling thread, then runs the elevation and update-need checks
        /// on a thread pool worker, so every property change from the checks is raised on that
        /// worker. An exception in the checks leaves Status at Init and shows its message, but the
        /// branches below still run and may overwrite both.
        /// </summary>
        public void Init()
        {
            Status = StatusEnum.Init;
            Message = "Initializing ...";
            Task.Run(() => {
              try
                {
                    _isProcessHasAdminRights = IsProcessRunAsAdmin();
                    // Fills _serviceInstallationPath, ClientInstallationPath and the need flags
                    // that the branches below test.
                    IsClientOrServerUpdateNeeded(_isProcessHasAdminRights); 
                    Status = StatusEnum.InitFinished;
                }
                catch (Exception ex)
                {
                    Message = ex.Message;
                    EventLog.WriteEntry(EVENT_SOURCE, "Fail in checking update needed " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                }
                // Without admin rights the messages suggest running as administrator; the admin
                // branch only suggests choosing a path. Both branches treat the installation as
                // missing when there is neither a client executable nor a service folder.
                if (! _isProcessHasAdminRights)
                {
                    if (!File.Exists(Path.Combine(ClientInstallationPath, "FENROBEX.Client.exe")) && string.IsNullOrEmpty(_serviceInstallationPath))
                    {
                        Message = "PQSSCADA Sapphire is not found! You can whether try to run the update as administrator \nto find the installation path or select installation path manually";
                        Status = StatusEnum.SapphireIsNotFound;
                    }
                    else if (!File.Exists(Path.Combine(ClientInstallationPath, "FENROBEX.Client.exe")) && _isServerUpdateNeeded)
                    {
                        Message = "No client installation was found! You can whether try to run the update as administrator \n" +
                            " to find the installation path, select client installation manually or update only the service...";
                    }
                    else if (!IsUpdateNeeded)
                    {
                        // Nothing to update: Finished status together with a Close caption ends
                        // the flow.
                        Status = StatusEnum.Finished;
                        Message = "Update is not needed";
                        RunButtonCaption = "Close";
                    }
                    else
                    {
                        Message = "";
                    }
                }
                else
                {
                    if (!File.Exists(Path.Combine(ClientInstallationPath, "FENROBEX.Client.exe")) && string.IsNullOrEmpty(_serviceInstallationPath))
                    {
                        Message = "PQSSCADA Sapphire is not found! If the application is installed, please select the path manually";
                        Status = StatusEnum.SapphireIsNotFound;
                    }
                    else if (!IsUpdateNeeded)
                    {
                        Status = StatusEnum.Finished;
                        Message = "Update is not needed";
                        RunButtonCaption = "Close";
                    }
                    else
                    {
                        Message = "";
                    }
                }
                // IsRunEnabled and IsAdminIconNeeded are computed properties, so their changes are
                // announced explicitly once Status and the flags have settled.
                RaisePropertyChange(nameof(IsRunEnabled));
                RaisePropertyChange(nameof(IsAdminIconNeeded));
                // The automatic start runs even after SapphireIsNotFound or Finished. Run stops
                // early when nothing is installed, and with no need flags set Update finishes
                // without copying anything.
                if (StartUpdateAutomaticly)
                {
                    Run();
                }
            });
        }

        /// <summary>
        /// Resets both main flags and recomputes them. The server check reads FENROBEX.Server.dll
        /// from the service folder and the client check reads the copy in the client folder. Each
        /// counts only when the assembly version equals VERSION_TO_UPDATE and its update number is
        /// lower than UpdateNumber. For example, installed 3.0 against UpdateNumber 4.1 qualifies,
        /// while 4.1 against 4.1 does not. Failures are logged as warnings and leave that flag
        /// false.
        /// </summary>
        public void IsClientOrServerUpdateNeeded(bool isAdministrator)
        {
            _isServerUpdateNeeded = false;
            _isClientUpdateNeeded = false;
            // An empty service path means the FENROBEX5Service service was not found; the service check
            // is then skipped.
            _serviceInstallationPath = GetServiceInstalationFolder();
            if (!string.IsNullOrEmpty(_serviceInstallationPath))
            {
                try
                {
                    // LoadFrom loads the installed assembly into this process only to read its
                    // version and attributes. Loaded assemblies are not unloaded from the process.
                    var assembly = Assembly.LoadFrom(Path.Combine(_serviceInstallationPath, "FENROBEX.Server.dll"));
                    var programDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FENROBEX_DIRECTORY_NAME);
                    var serviceConfigurationFilePath = Path.Combine(programDataDir, SERVER_CONFIGURATION_FILE_NAME);

                    if (TryGetVersionAndUpdateNumber(assembly, out Version version, out Version serverNumber))
                    {
                        if (VERSION_TO_UPDATE == version && serverNumber < UpdateNumber)
                        {
                            _isServerUpdateNeeded = true;
                        }
                    }
                    // When TryGetVersionAndUpdateNumber fails, serverNumber is 0.0, so the log
                    // shows version 0.0 with update not needed.
                    EventLog.WriteEntry(EVENT_SOURCE, $"Server update ver {serverNumber.Major}.{serverNumber.Minor}, update is needed : {_isServerUpdateNeeded}", EventLogEntryType.Warning, 3000, 1);

                }
                catch(Exception ex)
                {
                    EventLog.WriteEntry(EVENT_SOURCE, "Fail in checking if service update is needed " + ex.ToString(), EventLogEntryType.Warning, 3000, 1);
                    _isServerUpdateNeeded = false;
                }
            }
            try
            {
                // Setting through the property can clear Message. An empty folder turns the path
                // below into a relative file name, which LoadFile rejects, so the catch leaves the
                // client flag false.
                ClientInstallationPath = GetClientInstallationFolder();

                // The client version is read from the FENROBEX.Server.dll shipped in the client folder.
                if (TryGetVersionAndUpdateNumber(Assembly.LoadFile(Path.Combine(ClientInstallationPath, "FENROBEX.Server.dll")), out Version version, out Version clientNumber))
                {
                    if (VERSION_TO_UPDATE == version && clientNumber < UpdateNumber)
                    {
                        _isClientUpdateNeeded = true;
                    }
                }

                EventLog.WriteEntry(EVENT_SOURCE, $"Client update ver: {_isClientUpdateNeeded}", EventLogEntryType.Warning, 3000, 1);
                // Client add-ons are updated only when the roaming FENROBEX folder already has an
                // AddOns folder.
                if (_isClientUpdateNeeded && Directory.Exists(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME), ADDONES_STRING)))
                {
                    _isClientAddonsUpdateNeeded = true;
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail in checking if client update is needed " + ex.ToString(), EventLogEntryType.Warning, 3000, 1);
                _isClientUpdateNeeded = false;
            }
        }

        /// <summary>
        /// Checks one user's roaming folder by reading ServerVersion and UpdateNumber from its
        /// FENROBEXLocal.config and applying the same rule as the main check. A missing file gives
        /// false. An unreadable or unparsable version gives 0.0 or null, which fails the equality
        /// test and also gives false.
        /// </summary>
        public bool IsClientOfSpecificUserNeedUpdate(string fenrobexPath)
        {
            string configurationFilePath = Path.Combine(fenrobexPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);

            if (!File.Exists(configurationFilePath))
                return false;

            GetServerVersionAndUpdateNumber(configurationFilePath, out Version version, out Version clientNumber);
            if (VERSION_TO_UPDATE == version && clientNumber < UpdateNumber)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Probes for elevation by creating and deleting a small file in Program Files (x86).
        /// Access denied means the process is not elevated; any other failure is logged and also
        /// counts as not elevated.
        /// </summary>
        public bool IsProcessRunAsAdmin()
        {
            try
            {
                var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "text.txt");
                File.WriteAllText(filePath, @"test");
                File.Delete(filePath);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to write to program files " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                return false;
            }
        }

        /// <summary>
        /// Relaunches this executable through the shell with the runas verb, which brings up the
        /// elevation prompt, and passes update plus the current client path as arguments. It then
        /// ends this process with exit code 1 whether or not the launch worked. _status is set
        /// directly, so only IsRunEnabled is announced.
        /// </summary>
        public void RunThisApplicationAsAdmin()
        {
            EventLog.WriteEntry(EVENT_SOURCE, "run as admin", EventLogEntryType.Warning, 3000, 1);
            try
            {
                var startInfo = new ProcessStartInfo();
                _status = StatusEnum.OpeningAppAsAdmin;
                Message = "Opening application with admin rights...";
                RaisePropertyChange(nameof(IsRunEnabled));

                startInfo.FileName = Process.GetCurrentProcess().MainModule.FileName;
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                startInfo.Arguments = "update " + ClientInstallationPath;

                var myProcess = new Process();
                myProcess.StartInfo = startInfo;
                myProcess.Start();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to run as admin " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
            }
            Environment.Exit(1);
        }

        public List<string> GetAllUserFENROBEXDirectories()
        {
            List<string> users = new List<string>();

            try
            {
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var directory = new DirectoryInfo(folder);
                var name = directory.Parent.Name;
                var c = directory.Name;
                var rootDic = new DirectoryInfo(folder).Parent.Parent.Parent;
                foreach (var d in rootDic.GetDirectories())
                {
                    users.Add(Path.Combine(d.FullName, name, c, FENROBEX_DIRECTORY_NAME));
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to get users FENROBEX " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
            }
            return users;
        }

        /// <summary>
        /// Entry point for the update button. It stops when there is neither a client executable
        /// nor a service folder, and relaunches elevated when IsAdminIconNeeded. Otherwise it sorts
        /// the embedded resources on the calling thread and starts Update on the thread pool
        /// without awaiting it.
        /// </summary>
        public void Run()
        {
            if (!File.Exists(Path.Combine(ClientInstallationPath, "FENROBEX.Client.exe")) && string.IsNullOrEmpty(_serviceInstallationPath))
            {
                Message = "PQSSCADA Sapphire is not installed";
                Status = StatusEnum.FailToUpdateClient;
                RunButtonCaption = "Close";
                RaisePropertyChange(nameof(IsRunEnabled));
                return;
            }

            if (IsAdminIconNeeded)
            {
                RunThisApplicationAsAdmin();
                return;
            }


            // SplitResourcesFiles appends to the shared lists, so it must run before Update, whose
            // progress math and copy loops read them.
            var assembly = Assembly.GetExecutingAssembly();
            SplitResourcesFiles(assembly);

            Task.Run(async () =>
            {
                await Update();
            });
        }

        /// <summary>
        /// Starts the given installer hidden with /quiet and waits for it to exit. The method
        /// contains no await, so it runs synchronously and blocks the caller's thread until the
        /// installer ends.
        /// </summary>
        private static async Task InstallSilently(string installFile)
        {
            System.Console.WriteLine("Starting to install application");
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = installFile,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = "/quiet"
                }
            };
            process.Start();
            process.WaitForExit();
        }


        /// <summary>
        /// Runs the client pass and then the service pass, and sets Finished only if Status is
        /// still Running afterwards. A failure in the client pass changes Status, and that skips
        /// the service pass. Progress grows by the per-file share from ClaculateProgressFor1File
        /// and is set to 100 after the passes.
        /// </summary>
        public async Task Update()
        {
            Message = "update is starting...";
            Status = StatusEnum.Running;
            RaisePropertyChange(nameof(IsRunEnabled));

            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                double progress = 100;

                // If the service is running now, 10 of the 100 progress points are held back for
                // its restart, and _isServiceWasOpen makes UpdateService start it again. The
                // service is looked up by MAIN_APP_DIRECTORY; a missing service throws into the
                // outer catch.
                if (_isServerUpdateNeeded && new ServiceController(MAIN_APP_DIRECTORY).Status == ServiceControllerStatus.Running)
                {
                    progress = progress - 10;
                    _isServiceWasOpen = true;
                }

                // Must run before ClaculateProgressFor1File, which counts the mapped common-file
                // targets.
                _commonFileNameAndPaths = MapCommonFiles(assembly);

                // Turns the remaining budget into the amount added for each copied file.
                progress = ClaculateProgressFor1File(progress);

                Progress = 0;

                if (_isClientUpdateNeeded)
                {
                    try
                    {
                        // A client folder that has vanished since Init counts as a client failure.
                        // Status leaves Running, so the service pass is skipped too.
                        if (!Directory.Exists(ClientInstallationPath))
                        {
                            Message = "Directory " + ClientInstallationPath + " Not exists";
                            Status = StatusEnum.FailToUpdateClient;
                            EventLog.WriteEntry(EVENT_SOURCE, "Directory " + ClientInstallationPath + " Not exists", EventLogEntryType.Error, 3000, 1);
                        }
                        else
                        {
                            // Kills running client processes before their files are overwritten.
                            await CloseClient();

                            Message = "Updating client files...";
                            UpdateClient(progress, assembly, ASSEMBLY_HEADER, ClientInstallationPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLog.WriteEntry(EVENT_SOURCE, "Fail to update client " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                        Message = "Fail to update client";
                        Status = StatusEnum.FailToUpdateClient;
                    }
                }
                // The Status test keeps a failed client pass from going on to the service.
                if (_isServerUpdateNeeded && Status == StatusEnum.Running)
                {
                    try
                    {
                        await UpdateService(progress, assembly, ASSEMBLY_HEADER);
                    }
                    catch (Exception ex)
                    {
                        EventLog.WriteEntry(EVENT_SOURCE, "Fail to update service.  ex: " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                        Message = "Fail to update service";
                        Status = StatusEnum.FailToUpdateServer;
                    }
                }
                if (Status == StatusEnum.Running)
                {
                    Message = "Finished";
                    Status = StatusEnum.Finished;
                }
                // Progress is set to 100 and the caption becomes Close even after a failure
                // status.
                Progress = 100;
                RunButtonCaption = "Close";
                // Every Environment.Exit call in this class passes 1.
                if (DoCloseAfterFinish)
                {
                    Environment.Exit(1);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only the message changes here; Status is left as the passes set it.
                Message = "Administrator rights are needed!";
                EventLog.WriteEntry(EVENT_SOURCE, "Unauthorized Access.  ex: " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to update.  ex: " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
            }
            finally
            {
                // Announces IsRunEnabled again on every exit path, after success or failure.
                RaisePropertyChange(nameof(IsRunEnabled));
            }
        }

        /// <summary>
        /// Finds the first common-folder resource whose name contains CommonFiles.xml and parses it
        /// into the name-to-paths map. It returns an empty map when no such resource was sorted
        /// out, for example when SplitResourcesFiles has not run yet.
        /// </summary>
        private Dictionary<string, HashSet<string>> MapCommonFiles(Assembly assembly)
        {
            Dictionary<string, HashSet<string>> commonFileNameAndPaths = new Dictionary<string, HashSet<string>>();
            string mapperFilePath = _commonFolderFiles.FirstOrDefault(x => x.Contains(COMMON_MAPPING_FILE));

            if (string.IsNullOrEmpty(mapperFilePath))
            {
                return commonFileNameAndPaths;
            }

            using (Stream stream = assembly.GetManifestResourceStream(mapperFilePath))
            {
                commonFileNameAndPaths = CommonFilesMap.CommonFilesMap.GetMappingFiles(stream);
            }

            return commonFileNameAndPaths;
        }

        /// <summary>
        /// Sorts every embedded resource into one list by the folder word after ASSEMBLY_HEADER.
        /// The order of tests matters because Contains is a substring test. ClientAndService is
        /// tried before Client, since a ClientAndService name also contains the header plus Client.
        /// The AddOns test also catches AddOnsUI names, so UI add-ons end up in _addonesFiles as
        /// well. The last two tests look for their folder word anywhere in the name, and a name
        /// that matches no test is ignored.
        /// </summary>
        private void SplitResourcesFiles(Assembly assembly)
        {
            foreach (var file in assembly.GetManifestResourceNames())
            {
                if (file.Contains(ASSEMBLY_HEADER + CLIENT_AND_SERVICE_STRING))
                {
                    _clientAndService.Add(file);
                }
                else if (file.Contains(ASSEMBLY_HEADER + CLIENT_STRING))
                {
                    _clientFiles.Add(file);
                }
                else if (file.Contains(ASSEMBLY_HEADER + SERVICE_STRING))
                {
                    _serviceFiles.Add(file);
                }
                else if (file.Contains(ASSEMBLY_HEADER + ADDONES_STRING))
                {
                    // The relative target path is stored next to the resource name so the copy
                    // passes don't rebuild it.
                    var assemblyFilePath = GetAddonFilePath(file);
                    _addonesFiles.Add(new Tuple<string, string>(file, assemblyFilePath));
                }
                else if (file.Contains(ASSEMBLY_HEADER + APP_FOLDERS))
                {
                    _appFoldersFiles.Add(file);
                }
                else if (file.Contains(ASSEMBLY_HEADER + COMMON_FILES_FOLDER))
                {
                    _commonFolderFiles.Add(file);
                }
                else if (file.Contains(CONF_TO_MERGE_FOLDER))
                {
                    _confToMergeFolderFiles.Add(file);
                }
                else if (file.Contains(INSTALLATIONS_FOLDER_NAME))
                {
                    _installationFiles.Add(file);
                }
            }
        }

        /// <summary>
        /// Strips ASSEMBLY_HEADER and turns each __. marker into a directory separator. For
        /// example, UpdateApplicationModified.Resources.AddOns.Tasks__.Sub__.X.dll becomes
        /// AddOns.Tasks\Sub\X.dll. Dots without a preceding __ stay, so the first folder keeps its
        /// dotted name.
        /// </summary>
        private string GetAddonFilePath(string filePath)
        {
            return filePath.Remove(0, ASSEMBLY_HEADER.Length).Replace("__.", @"\");
        }

        /// <summary>
        /// Performs the same __. to separator conversion without stripping a prefix, because
        /// callers pass names that are already stripped. For example, Messages__.en_US.xml becomes
        /// Messages\en_US.xml.
        /// </summary>
        private string GetConfFilePath(string filePath)
        {
            return filePath.Replace("__.", @"\");
        }

        /// <summary>
        /// Divides the progress budget by the number of file copies the enabled passes will make.
        /// The server pass counts service, shared, add-on and app-folder files; the client pass
        /// counts client, shared and app-folder files; the client add-on pass counts the add-ons
        /// again. Each mapped common-file target adds one for each pass that uses it. For example,
        /// a budget of 90 with 20 service, 5 shared, 10 add-on and 5 app-folder files and no mapped
        /// targets gives 90 / 40 = 2.25 per file.
        /// </summary>
        private double ClaculateProgressFor1File(double progress)
        {
            double numberOfFiles = 0;
            if (_isServerUpdateNeeded)
            {
                numberOfFiles = numberOfFiles + _serviceFiles.Count + _clientAndService.Count + _addonesFiles.Count + _appFoldersFiles.Count;
            }

            if (_isClientUpdateNeeded)
            {
                numberOfFiles = numberOfFiles + _clientFiles.Count + _clientAndService.Count + _appFoldersFiles.Count;
            }

            if (_isClientAddonsUpdateNeeded)
            {
                numberOfFiles = numberOfFiles + _addonesFiles.Count;
            }

            // Mapped targets under AddOns or ClientAndService are counted once for each enabled
            // pass that handles them; any other target is counted once.
            foreach (var files in _commonFileNameAndPaths.Values.SelectMany(x => x))
            {
                if (files.Contains(ADDONES_STRING))
                {
                    if (_isClientAddonsUpdateNeeded)
                    {
                        numberOfFiles = numberOfFiles + 1;
                    }
                    if (_isServerUpdateNeeded)
                    {
                        numberOfFiles = numberOfFiles + 1;
                    }
                }
                else if (files.Contains(CLIENT_AND_SERVICE_STRING))
                {
                    if (_isClientAddonsUpdateNeeded)
                    {
                        numberOfFiles = numberOfFiles + 1;
                    }
                    if (_isServerUpdateNeeded)
                    {
                        numberOfFiles = numberOfFiles + 1;
                    }
                }
                else
                {
                    numberOfFiles = numberOfFiles + 1;
                }
            }
            // Guards the division: zero files would give infinity, so the budget comes back
            // unchanged instead.
            if (numberOfFiles > 0)
            {
                progress = progress / numberOfFiles;
            }
            return progress;
        }

        /// <summary>
        /// Replaces client files in installDirectory and, when flagged, add-ons in the roaming
        /// FENROBEX folder. Each existing file is first moved into TEMPDir (add-ons into
        /// TEMPAddOnesDir) under the same relative path, so a failure can move the old files back.
        /// Both temp folders are cleared first and deleted at the end whatever the outcome. The
        /// local config receives the new update number only if Status is still Running, which any
        /// failure here prevents.
        /// </summary>
        public void UpdateClient(double progress, Assembly assembly, string assemblyHeader, string installDirectory)
        {
            string appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            // The temp folder names carry the update number, so a leftover folder from an earlier
            // run of the same update is deleted and recreated below.
            string TEMPDir = Path.Combine(installDirectory, "TEMP_UPDATE_" + UpdateNumber.ConvertUpdateVersionToString());
            string TEMPAddOnesDir = Path.Combine(appPath, "TEMP_ADDONES_UPDATE_" + UpdateNumber.ConvertUpdateVersionToString());

            DeleteFolder(TEMPDir);
            Directory.CreateDirectory(TEMPDir);

            if (_isClientAddonsUpdateNeeded)
            {
                DeleteFolder(TEMPAddOnesDir);
                Directory.CreateDirectory(TEMPAddOnesDir);
            }


            try
            {
                // App-folder common files and app folders go into the roaming FENROBEX data folder, not
                // into the client install directory.
                CopyCommonFiles(progress, assembly, TEMPDir, appPath, APP_FOLDERS_STRING);

                // isClientUpdate set to true lets missing Templates files be added to the roaming
                // folder.
                CopyAppFolders(progress, assembly, assemblyHeader, TEMPDir, appPath, isClientUpdate: true);

                foreach (var file in _clientAndService)
                {
                    // Strips ASSEMBLY_HEADER, then ClientAndService and its dot, which leaves a
                    // dotted relative name such as Sub__.X.dll for the conversion below.
                    string assemblyFilePath = file.Remove(0, assemblyHeader.Length);
                    Progress = Progress + progress;
                    assemblyFilePath = assemblyFilePath.Remove(0, CLIENT_AND_SERVICE_STRING.Length + 1);

                    using (Stream stream = assembly.GetManifestResourceStream(file))
                    {
                        assemblyFilePath = GetConfFilePath(assemblyFilePath);

                        // Paths that mention Messages get every underscore turned into a hyphen.
                        // For example, Messages\en_US.xml becomes Messages\en-US.xml, and
                        // underscores in folder names change as well.
                        if (assemblyFilePath.Contains(MESSAGES_STRING))
                        {
                            assemblyFilePath = assemblyFilePath.Replace("_", "-");
                        }

                        string newFilePath = Path.Combine(installDirectory, assemblyFilePath);
                        if (File.Exists(newFilePath))
                        {

                            //replace old with new

                            var tempFilePath = Path.Combine(TEMPDir, assemblyFilePath);
                            // An existing file is moved aside rather than deleted, because the
                            // temp copy is what rollback restores. A stale temp copy of the same
                            // path is removed first, since File.Move fails when its target exists.
                            if (File.Exists(tempFilePath))
                            {
                                File.Delete(tempFilePath);
                            }
                            var tempDirName = Path.GetDirectoryName(tempFilePath);
                            if (!Directory.Exists(tempDirName))
                            {
                                Directory.CreateDirectory(tempDirName);
                            }
                            File.Move(newFilePath, tempFilePath);
                        }

                        string dirName = Path.GetDirectoryName(newFilePath);
                        if (!Directory.Exists(dirName))
                        {

                            Directory.CreateDirectory(dirName);
                        }
                        // FileMode.Create writes the embedded bytes whether the target was just
                        // moved away or never existed.
                        using (var newFileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            stream.CopyTo(newFileStream);
                        }
                    }
                }

                // Common files mapped to the ClientAndService folder go straight into
                // installDirectory; CopyCommonFiles strips that folder prefix from their mapped
                // paths.
                CopyCommonFiles(progress, assembly, TEMPDir, installDirectory, CLIENT_AND_SERVICE_STRING);
                foreach (var file in _clientFiles)
                {
                    string assemblyFilePath = file.Remove(0, assemblyHeader.Length);
                    Progress = Progress + progress;
                    assemblyFilePath = assemblyFilePath.Remove(0, CLIENT_STRING.Length + 1);
                    using (Stream stream = assembly.GetManifestResourceStream(file))
                    {
                        string newFilePath = Path.Combine(installDirectory, assemblyFilePath);
                        // Names with __. markers become nested paths. Flat names go through
                        // GetConfFilePath, which leaves them as they are, and then get the
                        // Messages underscore rule.
                        if (assemblyFilePath.Contains("__."))
                        {
                            assemblyFilePath = assemblyFilePath.Replace("__.", @"\");
                            newFilePath = Path.Combine(installDirectory, assemblyFilePath);
                        }
                        else
                        {
                            assemblyFilePath = GetConfFilePath(assemblyFilePath);

                            if (assemblyFilePath.Contains(MESSAGES_STRING))
                            {
                                assemblyFilePath = assemblyFilePath.Replace("_", "-");
                            }

                            newFilePath = Path.Combine(installDirectory, assemblyFilePath);
                        }

                        // Any _2020 in the target path loses its underscore, so X_2020.dll is
                        // written as X2020.dll. The backup in TEMPDir still uses the relative path
                        // before this rename.
                        if (newFilePath.Contains("_2020"))
                        {
                            newFilePath = newFilePath.Replace("_2020", "2020");
                        }

                        if (File.Exists(newFilePath))
                        {

                            //replace old with new

                            var tempFilePath = Path.Combine(TEMPDir, assemblyFilePath);
                            if (File.Exists(tempFilePath))
                            {
                                File.Delete(tempFilePath);
                            }
                            var tempDirName = Path.GetDirectoryName(tempFilePath);
                            if (!Directory.Exists(tempDirName))
                            {
                                Directory.CreateDirectory(tempDirName);
                            }
                            File.Move(newFilePath, tempFilePath);
                        }

                        string dirName = Path.GetDirectoryName(newFilePath);
                        if (!Directory.Exists(dirName))
                        {

                            Directory.CreateDirectory(dirName);
                        }
                         using (var newFileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            stream.CopyTo(newFileStream);
                        }
                    }
                }
                // Client common files are staged in the same Ready_for_copy_files folder, so a
                // relative path already written by the ClientAndService call above is skipped
                // here.
                CopyCommonFiles(progress, assembly, TEMPDir, installDirectory, CLIENT_STRING);

                if (_isClientAddonsUpdateNeeded)
                {
                    // Each add-on goes to its relative path under the roaming FENROBEX folder, and
                    // the old file is backed up in TEMPAddOnesDir.
                    foreach (var assemblyAndFileNme in _addonesFiles)
                    {
                        ReplaceAddonsFiles(assembly, appPath, TEMPAddOnesDir, assemblyAndFileNme);
                        Progress = Progress + progress;
                    }

                    // Add-on common files use TEMPAddOnesDir as their own staging root, apart from
                    // TEMPDir.
                    CopyCommonFiles(progress, assembly, TEMPAddOnesDir, appPath, ADDONES_STRING);
                    CopyCommonFiles(progress, assembly, TEMPAddOnesDir, appPath, ADDONESUI_STRING);
                }
            }
            catch (Exception ex)
            {
                // Rollback: every file left in TEMPDir goes back to the same relative path under
                // installDirectory and replaces whatever was written there. Add-on backups go back
                // by swapping the temp folder prefix for appPath. Failures during rollback are
                // only logged.
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to write assebly dll " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                Status = StatusEnum.FailToUpdateClient;
                Message = "Fail to upgrade client - start rollback";
                try
                {
                    foreach (var file in Directory.GetFiles(TEMPDir, "*.*", SearchOption.AllDirectories))
                    {
                        // The relative path is the part after TEMPDir and its separator.
                        var assemblyFilePath = file.Remove(0, TEMPDir.Length + 1);

                        string newFilePath = Path.Combine(installDirectory, assemblyFilePath);
                        if (File.Exists(newFilePath))
                        {
                            File.Delete(newFilePath);
                        }
                        File.Move(file, newFilePath);
                    }
                    foreach (var file in Directory.GetFiles(TEMPAddOnesDir, "*.*", SearchOption.AllDirectories))
                    {
                        string newFilePath = file.Replace(TEMPAddOnesDir, appPath);
                        if (File.Exists(newFilePath))
                        {
                            File.Delete(newFilePath);
                        }
                        File.Move(file, newFilePath);
                    }
                }
                catch (Exception ex2)
                {
                    EventLog.WriteEntry(EVENT_SOURCE, "Fail to rollback server ex: " + ex2.ToString(), EventLogEntryType.Error, 3000, 1);
                }
                Message = "Fail to upgrade client";
            }
            try
            {
                // Cleanup runs after success and after rollback. DeleteFolder logs its own
                // failures and returns false instead of throwing.
                DeleteFolder(TEMPDir);
                DeleteFolder(TEMPAddOnesDir);
            }
            catch (Exception ex2)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to delete directory " + TEMPDir + " server ex: " + ex2.ToString(), EventLogEntryType.Error, 3000, 1);
            }

            string LocalConfigurationFilePath = Path.Combine(appPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
            try
            {
                // The update number in FENROBEXLocal.config, which
                // IsClientOfSpecificUserNeedUpdate reads, is written only after a pass that kept
                // Status at Running.
                if (File.Exists(LocalConfigurationFilePath) && Status == StatusEnum.Running)
                    UpdateConfigXMLUpdtaeNumber(LocalConfigurationFilePath, UpdateNumber);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to update local server config file " + LocalConfigurationFilePath + " ex " + ex.ToString(), EventLogEntryType.Error, 3000, 1);

            }
        }

        /// <summary>
        /// Writes one embedded add-on to fenrobexPath plus its relative path. An existing file is
        /// first moved to the same relative path under the temp folder, replacing any older backup
        /// there; otherwise the target directory is created. Item1 is the resource name and Item2
        /// the relative path from GetAddonFilePath.
        /// </summary>
        private void ReplaceAddonsFiles(Assembly assembly, string fenrobexPath, string TeMPAddOnesDir, Tuple<string, string> resourceAndFileName)
        {
            string newFilePath = GetConfFilePath(resourceAndFileName.Item2);
            string serverAddOnesPath = Path.Combine(fenrobexPath, resourceAndFileName.Item2);
            using (Stream stream = assembly.GetManifestResourceStream(resourceAndFileName.Item1))
            {
                if (File.Exists(serverAddOnesPath))
                {
                    var tempFilePath = Path.Combine(TeMPAddOnesDir, resourceAndFileName.Item2);
                    FileInfo fileInfo = new FileInfo(tempFilePath);
                    if (!fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();
                    }
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                    File.Move(serverAddOnesPath, tempFilePath);
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(serverAddOnesPath);
                    if (!fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();

                    }
                }

                string dirName = Path.GetDirectoryName(serverAddOnesPath);
                if (!Directory.Exists(dirName))
                {

                    Directory.CreateDirectory(dirName);
                }
                // Opening with Create makes a moved-away path and a brand-new path both end up
                // holding the embedded bytes.
                using (var newFileStream = new FileStream(serverAddOnesPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    stream.CopyTo(newFileStream);
                }
            }
        }

        /// <summary>
        /// Deletes a folder and everything under it. It returns true when the folder is gone or
        /// never existed, and false after a logged failure, which lets UpdateService retry in a
        /// loop.
        /// </summary>
        private static bool DeleteFolder(string folder)
        {
            bool isFolderDeleted = false;

            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                isFolderDeleted = true;
            }
            catch (Exception ex2)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to delete directory  " + folder + " server ex: " + ex2.ToString(), EventLogEntryType.Error, 3000, 1);
            }

            return isFolderDeleted;
        }

        /// <summary>
        /// Installs AppFolders resources under appPath, merging rather than overwriting several
        /// kinds of existing configuration. Each existing target is copied, not moved, into TEMPDir
        /// for rollback. New or merged content is staged in Ready_for_copy_files under the bare
        /// file name; then the original is deleted and the staged file is moved into place. An
        /// existing file in any other folder is left untouched.
        /// </summary>
        private void CopyAppFolders(double progress, Assembly assembly, string assemblyHeader, string TEMPDir, string appPath, bool isClientUpdate)
        {
            if (!Directory.Exists(TEMPDir))
                Directory.CreateDirectory(TEMPDir);

            string readyForCopyFilesDirPath = Path.Combine(TEMPDir, READY_FOR_COPYING_FILES_STRING);

            if (!Directory.Exists(readyForCopyFilesDirPath))
            {
                Directory.CreateDirectory(readyForCopyFilesDirPath);
            }

            foreach (var appFolderRes in _appFoldersFiles)
            {
                // Progress advances for every resource, including those that end up skipped.
                Progress += progress;
                // Strips ASSEMBLY_HEADER, then AppFolders and its dot, then converts __. markers.
                // For example, AppFolders.Filters__.F.xml gives Filters\F.xml.
                string resourcePath = appFolderRes.Remove(0, assemblyHeader.Length);
                resourcePath = resourcePath.Remove(0, APP_FOLDERS_STRING.Length + 1);

                string filePath = GetConfFilePath(resourcePath);

                bool isFileManuallyCopied = false;
                using (var stream = assembly.GetManifestResourceStream(appFolderRes))
                {
                    string sourcePath = Path.Combine(appPath, filePath);
                    // Staging uses only the file name, so resources with the same name in
                    // different folders share one staging path. Each staged file is moved out
                    // before the next resource is handled.
                    string readyForCopyFilePath = Path.Combine(readyForCopyFilesDirPath, Path.GetFileName(filePath));

                    if (File.Exists(sourcePath))
                    {
                        //replace old with new

                        var tempFilePath = Path.Combine(TEMPDir, filePath);
                        var tempDirName = Path.GetDirectoryName(tempFilePath);
                        if (!Directory.Exists(tempDirName))
                        {
                            Directory.CreateDirectory(tempDirName);
                        }

                        if (File.Exists(tempFilePath))
                        {
                            File.Delete(tempFilePath);
                        }
                        // A copy, not a move, because the merge below still reads sourcePath.
                        File.Copy(sourcePath, tempFilePath);

                        // CustomConfiguration.xml and any file under a folder whose path contains
                        // Filters or Tags are merged as parameter lists. The folder tests are
                        // substring matches on the whole directory part.
                        if ((Path.GetFileName(filePath).Contains(CUSTOM_CONFIGURATION_FILE_NAME) ||
                            Path.GetDirectoryName(filePath).Contains(FILTERS_FOLDER_NAME) ||
                            Path.GetDirectoryName(filePath).Contains(TAGS_FOLDER_NAME)))
                        {
                            using (var originalFileStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                isFileManuallyCopied = MergeConfigurationFiles(Path.GetFileNameWithoutExtension(tempFilePath), originalFileStream, stream, readyForCopyFilePath);
                            }
                        }
                        else if (Path.GetDirectoryName(filePath).Contains(PROTOCOL_MAPPING_FOLDER_NAME))
                        {
                            using (var newFileStream = new FileStream(readyForCopyFilePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                stream.CopyTo(newFileStream);
                            }
                            isFileManuallyCopied = true;
                        }
                        else if (Path.GetDirectoryName(filePath).Contains(UNIT_PARAMETERS_FOLDER_NAME))
                        {
                            // UnitParameters files named in _exceptionFiles, or with
                            // Investigate_PQZ in their path, are replaced outright; the rest are
                            // merged.
                            if (filePath.Contains("Investigate_PQZ") || IsInException(filePath))
                            {
                                using (var newFileStream = new FileStream(readyForCopyFilePath, FileMode.Create, FileAccess.ReadWrite))
                                {
                                    stream.CopyTo(newFileStream);
                                }
                                isFileManuallyCopied = true;
                            }
                            else
                            {
                                isFileManuallyCopied = MergeUnitParameters(stream, sourcePath, readyForCopyFilePath);
                            }
                        }
                        else if (Path.GetDirectoryName(filePath).Contains(UNIT_CONFIGURATION_FOLDER_NAME))
                        {
                            isFileManuallyCopied = MergeUnitConfigurations(stream, sourcePath, readyForCopyFilePath);
                        }
                        else
                        {
                            // Any other existing file is kept as it is; continue also skips the
                            // move below.
                            continue;
                        }

                        // A merge that changed nothing returns false, so the original stays and
                        // nothing is moved.
                        if (File.Exists(sourcePath) && isFileManuallyCopied)
                        {
                            File.Delete(sourcePath);
                        }
                    }
                    else
                    {
                        // A missing file is always added, except Templates files during the
                        // service pass.
                        if (Path.GetDirectoryName(filePath).Contains(TEMPLATES_FOLDER_NAME) && !isClientUpdate)
                        {
                            continue;
                        }
                        using (var newFileStream = new FileStream(readyForCopyFilePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            stream.CopyTo(newFileStream);
                        }
                        isFileManuallyCopied = true;
                    }

                    string dirName = Path.GetDirectoryName(sourcePath);
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }

                    if (isFileManuallyCopied)
                    {
                        // File.Move needs a free target: sourcePath was either deleted above or
                        // never existed.
                        File.Move(readyForCopyFilePath, sourcePath);
                    }
                }
            }
        }

        /// <summary>
        /// Matches the file name without extension exactly and case-sensitively, so ...\Modbus.xml
        /// is in the list and ...\modbus.xml is not.
        /// </summary>
        private bool IsInException(string fileNamePath)
        {
            string fileName = Path.GetFileNameWithoutExtension(fileNamePath);
            var isInException = _exceptionFiles.Contains(fileName);
            return isInException;
        }

        private bool MergeUnitConfigurations(Stream stream, string sourceFile, string readyForCopyFilePath)
        {
            bool isMerged = false;

            string fileName = "UnitsConfiguration." + Path.GetFileNameWithoutExtension(sourceFile);
            string confToRemoveFilePath = _confToMergeFolderFiles.FirstOrDefault(x => x.Contains(fileName));

            var assembly = Assembly.GetExecutingAssembly();
            List <string> confsToRemove = new List<string>();
            if (!string.IsNullOrEmpty(confToRemoveFilePath)
            && assembly != null)
            {
                using (Stream confToRemoveStream = assembly.GetManifestResourceStream(confToRemoveFilePath))
                {
                    using (StreamReader reader = new StreamReader(confToRemoveStream))
                    {
                        while (!reader.EndOfStream)
                        {
                            confsToRemove.Add(reader.ReadLine());
                        }
                    }
                }
            }
            using (FileStream originalFileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                string meterName = string.Empty;
                // Both files are parsed with PQZxmlReader; the original stays open read-only until
                // the merged output has been written.
                List<ConfigurationOfUnit> configurationOfUnits = PQZxmlReader.BuildUnitConfiguration(originalFileStream, out meterName);

                List<ConfigurationOfUnit> newConfigurationOfUnits = PQZxmlReader.BuildUnitConfiguration(stream, out meterName);

                // Removal runs before adding. A listed code that the embedded file also contains
                // is dropped from the old list and then added back from the new one, because
                // List.Contains no longer finds it.
                if (configurationOfUnits.RemoveAll(p => confsToRemove.Contains(p.configurationAndValue.ConfigurationParameter.ParameterCode)) > 0)
                {
                    isMerged = true;
                }

                foreach (var configurationOfUnit in newConfigurationOfUnits)
                {
                    if (!configurationOfUnits.Contains(configurationOfUnit))
                    {
                        configurationOfUnits.Add(configurationOfUnit);
                        isMerged = true;
                    }
                }
                if (isMerged)
                {
                    using (var newFileStream = new FileStream(readyForCopyFilePath, FileMode.Create, FileAccess.Write))
                    {
                        PQZxmlWriter.WriteUnitConfigurations(configurationOfUnits, newFileStream);
                    }
                }
            }
            return isMerged;
        }

        /// <summary>
        /// Runs the same merge as MergeUnitConfigurations for unit parameter files, but with a
        /// comma-separated removal list. Field 0 is the parameter name, 1 the quantity and 2 the
        /// sync interval, each trimmed; further fields are ignored. For example, a line A, B, C
        /// removes an existing parameter named A with quantity text B and sync interval C, compared
        /// through ParametersData equality. Lines with an empty name are skipped, and a line with
        /// fewer fields leaves the missing properties unset.
        /// </summary>
        private bool MergeUnitParameters(Stream newFileStream, string sourceFile, string readyForCopyFilePath)
        {
            bool isMerged = false;
            string fileName = "UnitParameters." + Path.GetFileNameWithoutExtension(sourceFile);
            string confToRemoveFilePath = _confToMergeFolderFiles.FirstOrDefault(x => x.Contains(fileName));

            var assembly = Assembly.GetExecutingAssembly();
            List<ParametersData> confsToRemove = new List<ParametersData>();
            if (!string.IsNullOrEmpty(confToRemoveFilePath)
            && assembly != null)
            {
                using (Stream confToRemoveStream = assembly.GetManifestResourceStream(confToRemoveFilePath))
                {
                    using (StreamReader reader = new StreamReader(confToRemoveStream))
                    {
                        while (!reader.EndOfStream)
                        {
                            var confSplited = reader.ReadLine().Split(',');
                            ParametersData confToAdd = new ParametersData();
                            for (int i = 0; i < confSplited.Length; i++)
                            {
                                var string1 = confSplited[i];
                                switch (i)
                                {
                                    case 0:
                                        confToAdd.ParameterName = string1.Trim();
                                        break;
                                    case 1:
                                        confToAdd.Quantity = string1.Trim();
                                        break;
                                    case 2:
                                        confToAdd.SyncInterval = string1.Trim();
                                        break;

                                }
                            }
                            if (!string.IsNullOrEmpty(confToAdd.ParameterName))
                            {
                                confsToRemove.Add(confToAdd);
                            }
                        }
                    }
                }
            }

            using (FileStream originalFileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                List<ParameterOfUnit> parameterOfUnits = ParameterOfUnitUtils.ReadParameterOfUnits(originalFileStream);

                List<ParameterOfUnit> newConfigurationOfUnits = ParameterOfUnitUtils.ReadParameterOfUnits(newFileStream);

                // Quantity is converted to text so it can be compared with the text read from the
                // removal list.
                if (parameterOfUnits.RemoveAll(p => confsToRemove.Contains(new ParametersData(p.ParameterName, p.Quantity.ToString(), p.SyncInterval))) > 0)
                {
                    isMerged = true;
                }
                List<ParameterOfUnit> removedParameters = new List<ParameterOfUnit>();
                List<ParameterOfUnit> addedParameters = new List<ParameterOfUnit>();
                foreach (var parameterOfUnit in newConfigurationOfUnits)
                {
                    if (!parameterOfUnits.Contains(parameterOfUnit))
                    {
                        parameterOfUnits.Add(parameterOfUnit);
                        isMerged = true;
                    }
                }
                if (isMerged)
                {
                    using (var outputFileStream = new FileStream(readyForCopyFilePath, FileMode.Create, FileAccess.Write))
                    {
                        ParameterOfUnitUtils.WriteParammeterOfUnits(parameterOfUnits, outputFileStream);
                    }
                }
            }

            return isMerged;
        }

        /// <summary>
        /// Merges parameter-list files such as CustomConfiguration.xml and the Filters and Tags
        /// files. The removal list is the first ConfigurationsToMerge resource whose name contains
        /// the file name without extension, with one parameter code per line. Existing parameters
        /// with a listed code are dropped and embedded parameters not already present are appended.
        /// The result is written to outputPath only when something changed, and the return value
        /// tells whether it was written.
        /// </summary>
        private bool MergeConfigurationFiles(string fileName, Stream sourceFile, Stream newFile, string outputPath)
        {
            string filePath = _confToMergeFolderFiles.FirstOrDefault(x => x.Contains(fileName));

            var assembly = Assembly.GetExecutingAssembly();
            bool isMerged = false;
            List<string> confsToRemove = new List<string>();
            if (!string.IsNullOrEmpty(filePath)
                && assembly != null)
            {
                using (Stream stream = assembly.GetManifestResourceStream(filePath))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        while (!reader.EndOfStream)
                        {
                            confsToRemove.Add(reader.ReadLine());
                        }
                    }
                }
            }

            // Both streams are read in full here: sourceFile is the original on disk and newFile
            // the embedded resource.
            List<ConfigurationParameterBase> originalParamtersList = new List<ConfigurationParameterBase>(PQZxmlReader.ReadConfigurationList(sourceFile));
            List<ConfigurationParameterBase> removedParameters = new List<ConfigurationParameterBase>();
            List<ConfigurationParameterBase> unUpdatedParameters = new List<ConfigurationParameterBase>(PQZxmlReader.ReadConfigurationList(newFile));

            if (originalParamtersList.RemoveAll(p => confsToRemove.Contains(p.ParameterCode)) > 0)
            {
                isMerged = true;
            }

            foreach (var parameter in unUpdatedParameters)
            {
                if (!originalParamtersList.Contains(parameter))
                {
                    originalParamtersList.Add(parameter);
                    isMerged = true;
                }
            }
            if (isMerged)
            {
                using (var newFileStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    PQZxmlWriter.WriteConfigurationParametersListToStream(originalParamtersList, newFileStream, false, true, false);
                }
            }
            return isMerged;
        }

        /// <summary>
        /// Copies the shared files the map assigns to resourceFolder into destFolder. For each
        /// CommonFiles resource with a map entry, every mapped path that names resourceFolder as a
        /// folder is staged once in tempDir's Ready_for_copy_files folder. It is then copied to
        /// destFolder, after the existing destination file has been moved into tempDir for
        /// rollback. A relative path already staged in the same tempDir is skipped, so when several
        /// calls share a tempDir, the first call that stages a path decides its content.
        /// </summary>
        private void CopyCommonFiles(double progress, Assembly assembly, string tempDir, string destFolder, string resourceFolder)
        {
            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);

            string readyForCopyFilesDirPath = Path.Combine(tempDir, READY_FOR_COPYING_FILES_STRING);
            if (!Directory.Exists(readyForCopyFilesDirPath))
            {
                Directory.CreateDirectory(readyForCopyFilesDirPath);
            }

            foreach (var file in _commonFolderFiles)
            {
                // The map key is the resource name without ASSEMBLY_HEADER and without CommonFiles
                // plus its dot.
                string assemblyFilePath = file.Remove(0, ASSEMBLY_HEADER.Length);
                assemblyFilePath = assemblyFilePath.Remove(0, COMMON_FILES_FOLDER.Length + 1);

                if (_commonFileNameAndPaths.ContainsKey(assemblyFilePath))
                {
                    foreach (var path in _commonFileNameAndPaths[assemblyFilePath])
                    {
                        // Mapped paths lose their __ markers and are tested with a leading
                        // separator, so a folder at the very start still matches. For example,
                        // resourceFolder Client with path Client\X.dll gives normalPath
                        // \Client\X.dll, which matches, and relativePath X.dll.
                        var relativePath = path.Replace("__", "");
                        var normalPath = relativePath;
                        if (!normalPath.StartsWith("\\"))
                        {
                            normalPath = "\\" + normalPath;
                        }
                        // The folder must appear between separators, so a ClientAndService\ path
                        // does not match a Client call.
                        if (normalPath.Contains("\\" + resourceFolder + "\\"))
                        {
                            // Paths under AddOns keep their folder prefix, because the add-on
                            // calls pass the FENROBEX data root as destFolder. AddOnsUI paths also
                            // contain AddOns, so they keep theirs too.
                            if (!relativePath.Contains(ADDONES_STRING))
                            {
                                relativePath = relativePath.Replace(resourceFolder + "\\", "");
                            }
                            var dirName = Path.GetDirectoryName(relativePath);
                            var dirPath = Path.Combine(readyForCopyFilesDirPath, dirName);
               
                            using (Stream stream = assembly.GetManifestResourceStream(file))
                            {
                                string readyForCopyFilePath = Path.Combine(readyForCopyFilesDirPath, relativePath);
                                string newFilePath = Path.Combine(destFolder, relativePath);

                                // Already staged by an earlier call with this tempDir: the path is
                                // skipped and destFolder is left alone.
                                if (File.Exists(readyForCopyFilePath))
                                {
                                    continue;
                                }

                                if (File.Exists(newFilePath))
                                {
                                    //replace old with new

                                    var tempFilePath = Path.Combine(tempDir, relativePath);
                                    string dirName2 = Path.GetDirectoryName(tempFilePath);
                                    if (!Directory.Exists(dirName2))
                                    {
                                        Directory.CreateDirectory(dirName2);
                                    }
                                    if (File.Exists(tempFilePath))
                                    {
                                        File.Delete(tempFilePath);
                                    }
                                    // Moving the old file away frees newFilePath, so the File.Copy
                                    // below, which doesn't overwrite, can succeed.
                                    File.Move(newFilePath, tempFilePath);
                                }

                                if (!File.Exists(readyForCopyFilePath))
                                {

                                    // The staging and destination directories are created only
                                    // when this call stages the file.
                                    var newFileInfo = new FileInfo(readyForCopyFilePath);
                                    if (!Directory.Exists(newFileInfo.DirectoryName))
                                    {
                                        Directory.CreateDirectory(newFileInfo.DirectoryName);
                                    }
                                    using (var newFileStream = new FileStream(readyForCopyFilePath, FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        stream.CopyTo(newFileStream);
                                    }
                                    var destFFileInfo = new FileInfo(newFilePath);
                                    if (!Directory.Exists(destFFileInfo.DirectoryName))
                                    {
                                        Directory.CreateDirectory(destFFileInfo.DirectoryName);
                                    }
                                }


                                // A copy rather than a move keeps the staged file in place, which
                                // is how later calls detect it.
                                File.Copy(readyForCopyFilePath, newFilePath);

                                // One progress share is added for each target path actually
                                // written.
                                Progress = Progress + progress;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the set of shared assembly names a resource needs, chosen by substring tests on
        /// its name after the __ markers are removed. Several tests can hit one name, and their
        /// lists are combined. An AddOnsUI.Tasks name also contains AddOnsUI, and an
        /// AddOns.Tasks.Report name also contains AddOns.Tasks. ClientAndService is tested before
        /// Client with else-if because a ClientAndService name also contains Client. The HashSet
        /// drops names that repeat within or across the lists.
        /// </summary>
        private HashSet<string> GetCommonFileNameToCopy(string resourceName)
        {
            List<string> commonFilesToCopy = new List<string>();
            resourceName = resourceName.Replace("__", "");
            if (resourceName.Contains(ADDONES_TASKS_STRING))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonMessages",
                    "FENROBEX.CommonTask",
                    "FENROBEX.Compression",
                    "FENROBEX.Data",
                    "FENROBEX.PQZ_XML",
                    "FENROBEX.PQZBinary",
                    "FENROBEX.Translator",
                    "TelroLor",
                    "TimeZoneMap"
                });
            }
            if (resourceName.Contains(ADDONESUI_STRING))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonMessages",
                });
            }
            if (resourceName.Contains(ADDONES_TASKSUI_STRING))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonTask",
                    "FENROBEX.Compression",
                    "FENROBEX.Data",
                    "FENROBEX.Excel",
                    "FENROBEX.PowerQuality",
                    "FENROBEX.PQZ_XML",
                    "FENROBEX.PQZBinary",
                    "FENROBEX.Translator",
                    "FENROBEX.Translator.UI",
                    "TelroLor",
                    "FENROBEX.CommonUI",
                    "TimeZoneMap"
                });
            }
            if (resourceName.Contains(ADDONES_CONVERTERS_STRING))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonTask",
                    "FENROBEX.Compression",
                    "FENROBEX.Data",
                    "FENROBEX.PQZ_XML",
                    "FENROBEX.PQZBinary",
                    "FENROBEX.Translator",
                    "TelroLor",
                    "FENROBEX.CommonMessages",
                    "TimeZoneMap"
                });
            }

            if (resourceName.Contains(ADDONES_GATEWAY_STRING))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonMessages",
                    "FENROBEX.Compression",
                    "FENROBEX.Data",
                    "FENROBEX.PQZ_XML",
                    "FENROBEX.PQZBinary",
                    "FENROBEX.Translator",
                    "TelroLor",
                    "TimeZoneMap"
                });
            }


            if (resourceName.Contains(CLIENT_AND_SERVICE_STRING))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonUI",
                    "FENROBEX.PowerQuality",
                    "FENROBEX.CommonMessages",
                    "FENROBEX.CommonTask",
                    "FENROBEX.Compression",
                    "FENROBEX.Data",
                    "FENROBEX.Excel",
                    "FENROBEX.PowerQuality",
                    "FENROBEX.PQZ_XML",
                    "FENROBEX.PQZBinary",
                    "FENROBEX.PQDIFEngine",
                    "FENROBEX.Translator",
                    "TelroLor",
                    "TimeZoneMap"
                });
            }
            else if (resourceName.Contains(CLIENT_STRING))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.Translator.UI",
                    
                });
            }

            if (resourceName.Contains(ADDONES_TASKS_STRING + ".Report"))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonUI",
                    "FENROBEX.PowerQuality",
                    "FENROBEX.Excel",
                    "FENROBEX.CommonReport"
                });
            }
            if (resourceName.Contains("ReportExportBasedOnTemplate"))
            {
                commonFilesToCopy.AddRange(new List<string>
                {
                    "FENROBEX.CommonUI",
                    "FENROBEX.PowerQuality",
                });
            }

            return new HashSet<string>(commonFilesToCopy);
        }

        /// <summary>
        /// Stops the service, then, only while Status is still Running, replaces service files and
        /// shared files in the service folder and app folders and add-ons under ProgramData.
        /// Backups go into two temp folders under the service folder. On failure it restores the
        /// backups and keeps the failure status. In either case it then writes the update number
        /// (only on success), restarts the service if it had been running, and waits for the temp
        /// folders to be deleted.
        /// </summary>
        public async Task UpdateService(double progress, Assembly assembly, string assemblyHeader)
        {
            Message = "Stopping service...";

            // StopService sets FailToUpdateServer when the service binaries cannot be renamed,
            // which makes the rest of this method do nothing.
            await StopService(_serviceInstallationPath);

            EventLog.WriteEntry(EVENT_SOURCE, Message, EventLogEntryType.Warning, 3000, 1);
        
            if (Status == StatusEnum.Running)
            {
                
                Message = "Updating service files...";
                EventLog.WriteEntry(EVENT_SOURCE, Message, EventLogEntryType.Warning, 3000, 1);

                string programDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                programDataDir = Path.Combine(programDataDir, FENROBEX_DIRECTORY_NAME);


                // Both temp folders live under the service folder, including the add-on one, whose
                // backups come from ProgramData.
                var TEMPDir = Path.Combine(_serviceInstallationPath, "TEMP_UPDATE_" + UpdateNumber.ConvertUpdateVersionToString());
                DeleteFolder(TEMPDir);
                Directory.CreateDirectory(TEMPDir);

                string TEMPAddonsDir = Path.Combine(_serviceInstallationPath, "TEMP_ADDONES_UPDATE_" + UpdateNumber.ConvertUpdateVersionToString());
                DeleteFolder(TEMPAddonsDir);
                Directory.CreateDirectory(TEMPAddonsDir);
                try
                {

                    // Service app folders go into the ProgramData FENROBEX folder; for the service,
                    // Templates files that are missing are not added.
                    CopyAppFolders(progress, assembly, assemblyHeader, TEMPDir, programDataDir, isClientUpdate: false);

                    // Service resources are written under their name after Service and its dot,
                    // without __. conversion, straight into the service folder.
                    foreach (var file in _serviceFiles)
                    {
                        string assemblyFilePath = file.Remove(0, assemblyHeader.Length);
                        Progress = Progress + progress;
                        assemblyFilePath = assemblyFilePath.Remove(0, SERVICE_STRING.Length + 1);

                        using (Stream stream = assembly.GetManifestResourceStream(file))
                        {
                            string newFilePath = Path.Combine(_serviceInstallationPath, assemblyFilePath);
                            if (File.Exists(newFilePath))
                            {

                                //replace old with new

                                var tempFilePath = Path.Combine(TEMPDir, assemblyFilePath);
                                if (File.Exists(tempFilePath))
                                {
                                    File.Delete(tempFilePath);
                                }
                                File.Move(newFilePath, tempFilePath);
                            }

                            using (var newFileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                stream.CopyTo(newFileStream);
                            }

                            Progress = Progress + progress;
                        }
                    }

                    CopyCommonFiles(progress, assembly, TEMPDir, _serviceInstallationPath, SERVICE_STRING);

                    foreach (var file in _clientAndService)
                    {
                        string assemblyFilePath = file.Remove(0, assemblyHeader.Length);
                        Progress = Progress + progress;
                        assemblyFilePath = assemblyFilePath.Remove(0, CLIENT_AND_SERVICE_STRING.Length + 1);
                        using (Stream stream = assembly.GetManifestResourceStream(file))
                        {
                            assemblyFilePath = GetConfFilePath(assemblyFilePath);

                            // Messages paths get the same underscore-to-hyphen rule as in the
                            // client pass.
                            if (assemblyFilePath.Contains(MESSAGES_STRING))
                            {
                                assemblyFilePath = assemblyFilePath.Replace("_", "-");
                            }

                            string newFilePath = Path.Combine(_serviceInstallationPath, assemblyFilePath);
                            // The old file is moved into TEMPDir for rollback, replacing any stale
                            // backup of the same path first.
                            if (File.Exists(newFilePath))
                            {
                                //replace old with new

                                var tempFilePath = Path.Combine(TEMPDir, assemblyFilePath);
                                if (File.Exists(tempFilePath))
                                {
                                    File.Delete(tempFilePath);
                                }
                                var tempDirName = Path.GetDirectoryName(tempFilePath);
                                if (!Directory.Exists(tempDirName))
                                {
                                    Directory.CreateDirectory(tempDirName);
                                }
                                File.Move(newFilePath, tempFilePath);
                            }

                            string dirName = Path.GetDirectoryName(newFilePath);
                            if (!Directory.Exists(dirName))
                            {

                                Directory.CreateDirectory(dirName);
                            }
                            using (var newFileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                stream.CopyTo(newFileStream);
                            }

                            Progress = Progress + progress;
                        }
                    }

                    

                    CopyCommonFiles(progress, assembly, TEMPDir, _serviceInstallationPath, CLIENT_AND_SERVICE_STRING);

                    // Add-ons go under ProgramData rather than into the service folder, and their
                    // backups go into TEMPAddonsDir.
                    foreach (var assemblyAndFileNme in _addonesFiles)
                    {
                        ReplaceAddonsFiles(assembly, programDataDir, TEMPAddonsDir, assemblyAndFileNme);
                        Progress = Progress + progress;
                    }

                    // App-folder common files reuse TEMPDir's staging folder, so paths already
                    // staged by the Service or ClientAndService calls are skipped.
                    CopyCommonFiles(progress, assembly, TEMPDir, programDataDir, APP_FOLDERS_STRING);
                    CopyCommonFiles(progress, assembly, TEMPAddonsDir, programDataDir, ADDONES_STRING);
                    CopyCommonFiles(progress, assembly, TEMPAddonsDir, programDataDir, ADDONESUI_STRING);
                }
                catch (Exception ex)
                {
                    // Rollback moves TEMPDir backups into the service folder and add-on backups
                    // into ProgramData, replacing the files just written. Errors during rollback
                    // are only logged.
                    Message = "Fail to upgrade service - start rollback";
                    Status = StatusEnum.FailToUpdateServer;
                    EventLog.WriteEntry(EVENT_SOURCE, "Fail to write assebly dll " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                    try
                    {
                        if (Directory.Exists(TEMPDir))
                        {
                            EventLog.WriteEntry(EVENT_SOURCE, "satrt rollback", EventLogEntryType.Error, 3000, 1);
                            foreach (var file in Directory.GetFiles(TEMPDir, "*.*", SearchOption.AllDirectories))
                            {
                                FileInfo fileInfo = new FileInfo(file);

                                string newFilePath = Path.Combine(_serviceInstallationPath, fileInfo.Name);
                                if (File.Exists(newFilePath))
                                {
                                    File.Delete(newFilePath);
                                }
                                File.Move(file, newFilePath);
                            }
                        }

                        if (Directory.Exists(TEMPAddonsDir))
                        {
                            foreach (var file in Directory.GetFiles(TEMPAddonsDir, "*.*", SearchOption.AllDirectories))
                            {
                                string newFilePath = file.Replace(TEMPAddonsDir, programDataDir);
                                if (File.Exists(newFilePath))
                                {
                                    File.Delete(newFilePath);
                                }
                                File.Move(file, newFilePath);
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        EventLog.WriteEntry(EVENT_SOURCE, "Fail to rollback server ex: " + ex2.ToString(), EventLogEntryType.Error, 3000, 1);
                    }
                    Message = "Fail to upgrade service";
                }

                // Moves the bar toward 99 while the service restarts and the temp folders are
                // removed. The gap to 99 is split into 300 one-second steps; from 60, each tick
                // adds 0.13 and reaches 99 after about five minutes. The ticker runs until
                // cancelSource is cancelled at the end.
                double timeToSleep = (99 - Progress) / (double)300;
                var cancelSource = new CancellationTokenSource();
                _ = Task.Run(async () =>
                  { while (!cancelSource.Token.IsCancellationRequested)
                    {
                        _dispatcher.Invoke(() => Progress = Progress + timeToSleep);
                        await Task.Delay(1000);
                    }
                  });
                var deleteFolderTasks = new List<Task>();
                // Each temp folder gets up to 6 deletion attempts 10 seconds apart, about one
                // minute in all, and the method waits for both tasks before it returns.
                var t = Task.Run(async () =>
                {
                    //check each 10 secs to delete the tmp directory - since service restartrs can take a while
                    int i = 0;
                    while (i < 6)
                    {
                        if (DeleteFolder(TEMPDir))
                        {
                            break;
                        }
                        await Task.Delay(TimeSpan.FromSeconds(10));
                        i++;
                    }
                });
                deleteFolderTasks.Add(t);
                var tAdderones = Task.Run(async () =>
                {
                    int i = 0;
                    while (i < 6)
                    {
                        if (DeleteFolder(TEMPAddonsDir))
                        {
                            break;
                        }
                        await Task.Delay(TimeSpan.FromSeconds(10));
                        i++;
                    }
                });
                deleteFolderTasks.Add(tAdderones);

                // FENROBEX.config in ProgramData receives the new update number only after a clean
                // pass. If that file is missing, XmlDocument.Load throws out of this method.
                if (Status == StatusEnum.Running)
                    UpdateConfigXMLUpdtaeNumber(Path.Combine(programDataDir, SERVER_CONFIGURATION_FILE_NAME), UpdateNumber);

                if (_isServiceWasOpen)
                {
                    // The failure text is saved before the Starting service message and restored
                    // afterwards.
                    var failToUpdateServerMessage = string.Empty;
                    if (Status == StatusEnum.FailToUpdateServer)
                    {
                        failToUpdateServerMessage = Message;
                    }
                    Message = "Starting service...";

                    // StartService can wait up to five minutes, so it runs on the thread pool. A
                    // non-timeout error from it escapes to Update's catch.
                    await Task.Run(() => StartService());

                    if (Status == StatusEnum.FailToUpdateServer)
                    {
                        Message = failToUpdateServerMessage;
                    }
                    Progress = 100;
                    failToUpdateServerMessage = null;
                }

                await Task.WhenAll(deleteFolderTasks.ToArray());

                // The ticker stops only here, after both folder deletions have finished.
                cancelSource.Cancel();
            }
        }

        /// <summary>
        /// Kills every FENROBEX.Client process. _isClientWasOpen is set before each Kill, so a
        /// process that could not be killed still counts. When any client was found, it also kills
        /// the FENROBEX.LocalService processes and waits 10 seconds before returning.
        /// </summary>
        public async Task CloseClient()
        {
            foreach (var process in Process.GetProcessesByName("FENROBEX.Client"))
            {
                try
                {
                    _isClientWasOpen = true;
                    process.Kill();
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry(EVENT_SOURCE, "Fail to close client " + ex.ToString(), EventLogEntryType.Error, 3001, 1);
                }
            }

            if (_isClientWasOpen)
            {
                Message = "Closing client...";

                // FENROBEX.LocalService is killed only when a client was found running.
                foreach (var process in Process.GetProcessesByName("FENROBEX.LocalService"))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception ex)
                    {
                        EventLog.WriteEntry(EVENT_SOURCE, "Fail to close client " + ex.ToString(), EventLogEntryType.Error, 3001, 1);
                    }
                }
                await Task.Delay(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Starts the client executable through the shell if it exists in ClientInstallationPath;
        /// otherwise nothing happens.
        /// </summary>
        public void StartClient()
        {
            string clientPath = Path.Combine(ClientInstallationPath, "FENROBEX.Client.exe");
            if (File.Exists(clientPath))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = clientPath;
                startInfo.UseShellExecute = true;

                Process myProcess = new Process();
                myProcess.StartInfo = startInfo;
                myProcess.Start();
            }
        }

        /// <summary>
        /// Stops the service and checks that its binaries are released before any file is replaced.
        /// Only a timeout from Stop or WaitForStatus is caught; any other ServiceController error,
        /// such as a missing service, escapes to the caller.
        /// </summary>
        public async Task StopService(string installDirectory)
        {
            bool isFileWasRenameSeccessfuly = false;
            using (var service = new ServiceController(MAIN_APP_DIRECTORY))
            {
                try
                {
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        // A timeout is only logged; the rename probe below then runs only if the
                        // service has reached Stopped.
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(WAIT_FOR_STATUS_SECS_DELAY));
                    }
                }
                catch (System.ServiceProcess.TimeoutException e)
                {
                    EventLog.WriteEntry(EVENT_SOURCE, $"Fail stop service with following exception: {e}", EventLogEntryType.Error, 3000, 1);
                }
                string fileName = Path.Combine(installDirectory, "FENROBEX.Server.dll");
                string newFileName = Path.Combine(installDirectory, "FENROBEX.Server_Test.dll");

                if (File.Exists(fileName) && service.Status == ServiceControllerStatus.Stopped)
                {
                    // Renaming FENROBEX.Server.dll aside and back only succeeds once no process still
                    // holds the file open, so it tests whether the stopped service has really
                    // released its binaries. There are up to 20 attempts. A failed attempt waits
                    // 15 s, so the probe can take roughly five minutes before it gives up.
                    for (int counter = 0; !isFileWasRenameSeccessfuly && counter < 20; counter++)
                    {
                        try
                        {
                            if (File.Exists(newFileName))
                            {
                                File.Delete(newFileName);
                            }
                            File.Move(fileName, newFileName);
                            await Task.Delay(TimeSpan.FromSeconds(2));
                            File.Move(newFileName, fileName);

                            isFileWasRenameSeccessfuly = true;
                        }
                        catch (Exception ex)
                        {
                            EventLog.WriteEntry(EVENT_SOURCE, $"Failed to copy server with: {ex}", EventLogEntryType.Error, 3000, 1);
                            await Task.Delay(TimeSpan.FromSeconds(15));
                        }
                    }
                }
            }

            // This flag alone decides whether UpdateService goes on. It is also false when
            // FENROBEX.Server.dll is missing from the install directory.
            if (!isFileWasRenameSeccessfuly)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to rename FENROBEX.Server.dll file location : " + installDirectory, EventLogEntryType.Error, 3000, 1);
                Message = "Fail to write service installation directory : " + installDirectory;

                Status = StatusEnum.FailToUpdateServer;
            }
            else
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Successfully renamed FENROBEX.Server.dll file location : " + installDirectory, EventLogEntryType.Information, 3000, 1);
            }
        }

        /// <summary>
        /// Starts the service and waits up to five minutes for Running. A timeout is logged; other
        /// errors, such as the service already running, propagate.
        /// </summary>
        public void StartService()
        {
            using (var service = new ServiceController(MAIN_APP_DIRECTORY))
            {
                try
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                }
                catch (System.ServiceProcess.TimeoutException e)
                {
                    EventLog.WriteEntry(EVENT_SOURCE, $"Fail start service with following exception: {e}", EventLogEntryType.Error, 3000, 1);
                }
            }
        }

        /// <summary>
        /// Reads the service's executable path from WMI Win32_Service for FENROBEX5Service, strips
        /// one surrounding pair of quotes and returns its directory. For example, "C:\Svc\Host.exe"
        /// becomes C:\Svc. Any failure, including a service that doesn't exist, is logged and gives
        /// an empty string.
        /// </summary>
        public string GetServiceInstalationFolder()
        {
            string filePath = string.Empty;
            try
            {
                string serviceName = "FENROBEX5Service";
                using (var query = new ManagementObject(@"Win32_Service.Name='" + serviceName + "'"))
                {
                    query.Get();
                    query["PathName"].ToString();
                    filePath = query["PathName"].ToString();
                    if (filePath[0] == '\"')
                    {
                        filePath = filePath.Remove(0, 1);
                    }
                    if (filePath[filePath.Length - 1] == '\"')
                    {
                        filePath = filePath.Remove(filePath.Length - 1, 1);
                    }

                    filePath = new FileInfo(filePath).DirectoryName;
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Service not found " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
            }
            return filePath;
        }

        /// <summary>
        /// Picks the client folder in this order: InstallationPath, then the current
        /// ClientInstallationPath, then the registry Path value with MAIN_APP_DIRECTORY appended,
        /// and otherwise an empty string.
        /// </summary>
        private string GetClientInstallationFolder()
        {
            string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, MAIN_APP_DIRECTORY);
            string path = InstallationPath;
            if (string.IsNullOrEmpty(path))
            {
                path = ClientInstallationPath;
            }

            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    // The client is taken to live in the MAIN_APP_DIRECTORY subfolder of the
                    // registry Path.
                    if (TryGetPathFromRegistry(MAIN_APP_DIRECTORY, out path, out Version version))
                    {
                        path = Path.Combine(path, MAIN_APP_DIRECTORY);
                    }
                    else
                    {
                        path = "";
                    }
                }

                return path;
            }
            catch (Exception)
            {
                // An exception falls back to a path under roaming FENROBEX.
                return Path.Combine(defaultPath, MAIN_APP_DIRECTORY);
            }
        }

        /// <summary>
        /// Relaunches the client only when this run updated it, it had been open and no service
        /// update was needed, then ends the process with exit code 1.
        /// </summary>
        public void CloseApplication()
        {
            if (_isClientUpdateNeeded && _isClientWasOpen && !_isServerUpdateNeeded)
            {
                StartClient();
            }
            Environment.Exit(1);
        }

        /// <summary>
        /// Scans a config XML for ServerVersion and UpdateNumber elements at any depth and returns
        /// their values. Both outputs start as 0.0, so a missing file or element leaves that
        /// default. A read error is swallowed and keeps whatever was read before it. ServerVersion
        /// text that Version.TryParse rejects yields null.
        /// </summary>
        private static void GetServerVersionAndUpdateNumber(string configurationFilePath, out Version serverVersion, out Version updateNumber)
        {
            serverVersion = new Version();
            updateNumber = new Version();

            if (File.Exists(configurationFilePath))
            {
                string readString = string.Empty;
                XmlTextReader reader = null;
                try
                {
                    reader = new XmlTextReader(configurationFilePath);
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        reader.MoveToElement();
                        switch (reader.Name)
                        {
                            case "ServerVersion":
                                readString = reader.ReadElementString();
                                Version.TryParse(readString, out serverVersion);
                                break;
                            case UPDATE_NUMBER_STRING:
                                readString = reader.ReadElementString();
                                updateNumber = readString.ParseUpdateVersion();
                                break;
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if(reader != null)
                        reader.Close();
                }
            }

        }

        /// <summary>
        /// Reads an assembly's version and its update number from an attribute matched by full type
        /// name, taking the UpdateNumber property as the major part and UpdateSubVersion as the
        /// minor part. Matching by name also finds the attribute when its type comes from a
        /// separately loaded copy of FENROBEX.Data. Without the attribute the update number is 0.0
        /// and the method still returns true; only an exception gives false. For example,
        /// UpdateNumber 4 and UpdateSubVersion 1 give 4.1.
        /// </summary>
        private static bool TryGetVersionAndUpdateNumber(Assembly assembly, out Version version, out Version updateNumber)
        {
            version = new Version();
            updateNumber = new Version();
            try
            {

                version = assembly.GetName().Version;

                updateNumber = new Version();
                var updateMajorVersion = 0;
                var updateMinorVersion = 0;
                foreach (var attribute in assembly.GetCustomAttributes(true))
                {
                    Console.WriteLine($"{attribute.GetType()}");
                    if (attribute.GetType().ToString() == "FENROBEX.Data.Common.Attributes.UpdateNumberAttribute")
                    {
                        foreach (var property in attribute.GetType().GetProperties())
                        {
                            if (property.Name == UPDATE_NUMBER_STRING)
                            {
                                // Both properties must be int; any other type makes the cast throw
                                // and the method return false.
                                updateMajorVersion = (int)property.GetValue(attribute);
                            }
                            else if (property.Name == "UpdateSubVersion")
                            {
                                updateMinorVersion = (int)property.GetValue(attribute);
                            }
                        }
                        break;
                    }
                }
                updateNumber = new Version(updateMajorVersion, updateMinorVersion);
                return true;
            }
            catch(Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, "Fail to get " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                return false;
            }
        }



        /// <summary>
        /// Removes the first UpdateNumber element, appends a new one holding Major.Minor, for
        /// example 4.1, to the end of the root, and saves the file in place. The found element must
        /// be a direct child of the root, or RemoveChild throws; a missing file makes Load throw to
        /// the caller.
        /// </summary>
        private static void UpdateConfigXMLUpdtaeNumber(string configurationFilePath, Version updateNumber)
        {
            XmlDocument document = new XmlDocument();
            document.Load(configurationFilePath);
            var rootNode = document.DocumentElement;
            var updateNumberNode = document.GetElementsByTagName(UPDATE_NUMBER_STRING);
            if (updateNumberNode != null && updateNumberNode.Count > 0)
            {
                rootNode.RemoveChild(updateNumberNode.Item(0));
            }
            var newUpdateNumberNode = document.CreateElement(UPDATE_NUMBER_STRING);
            newUpdateNumberNode.InnerText = updateNumber.Major + "." + updateNumber.Minor;
            rootNode.AppendChild(newUpdateNumberNode);
            document.Save(configurationFilePath);
        }

        /// <summary>
        /// Looks for the install Path in this order: the plain and Wow6432Node keys under HKLM, the
        /// same two under HKCU, and, with admin rights, each hive under HKEY_USERS. The first key
        /// that exists wins. In the per-user hives, a path containing appdata in any letter case is
        /// passed over. Errors are logged and give false.
        /// </summary>
        private bool TryGetPathFromRegistry(string softwareName, out string path, out Version version)
        {
            path = string.Empty;
            version = null;
            try
            {
                var prefix = $"SOFTWARE\\{FENROBEX_DIRECTORY_NAME}\\";
                var plainKeyPath = prefix + softwareName;
                var wowNodePrefix = $"SOFTWARE\\Wow6432Node\\{FENROBEX_DIRECTORY_NAME}\\";
                var wowNodeKeyPath = wowNodePrefix + softwareName;


                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(plainKeyPath))
                {
                    if (TryGetPathFromRegistryKey(key, out path, out version))
                    {
                        return true;
                    }
                }

                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(wowNodeKeyPath))
                {
                    if (TryGetPathFromRegistryKey(key, out path, out version))
                    {
                        return true;
                    }
                }

                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(plainKeyPath))
                {
                    if (TryGetPathFromRegistryKey(key, out path, out version))
                    {
                        return true;
                    }
                }
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(wowNodeKeyPath))
                {
                    if (TryGetPathFromRegistryKey(key, out path, out version))
                    {
                        return true;
                    }
                }

                if (_isProcessHasAdminRights)
                {
                    //If have admin rights try find the regirty in other user (for client)
                    using (var registryKey = Microsoft.Win32.Registry.Users)
                    {
                        if (registryKey != null)
                        {
                            string[] keyNames = registryKey.GetSubKeyNames();

                            // Each child hive is opened only when the loop reaches it.
                            foreach (var childKey in keyNames.Select((keyName) => registryKey.OpenSubKey(keyName)))
                            {
                                //get plain folder key
                                using (var key = childKey.OpenSubKey(plainKeyPath))
                                {
                                    if (TryGetPathFromRegistryKey(key, out path, out version))
                                    {
                                        if (!path.ToLower().Contains("appdata"))
                                        {
                                            return true;
                                        }
                                    }
                                }

                                //get wow folder key
                                using (var key = childKey.OpenSubKey(wowNodeKeyPath))
                                {
                                    if (TryGetPathFromRegistryKey(key, out path, out version))
                                    {
                                        if (!path.ToLower().Contains("appdata"))
                                        {
                                            return true;
                                        }
                                    }
                                }
                                childKey.Close();
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, $"administration rights is needed to access the registry" + ex.ToString(), EventLogEntryType.Error, 3000, 1);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EVENT_SOURCE, $"Fail to get path and version from registry for {softwareName}" + ex.ToString(), EventLogEntryType.Error, 3000, 1);
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever the key exists, even without a string Path value, in which case
        /// path is null. A Version value that isn't valid version text makes new Version throw to
        /// the caller, whose catch logs it.
        /// </summary>
        private bool TryGetPathFromRegistryKey(Microsoft.Win32.RegistryKey key, out string path, out Version version)
        {
            path = null;
            version = null;
            if (key != null)
            {
                path = key.GetValue("Path") as string;
                string readVersion = key.GetValue("Version") as string;
                if (!string.IsNullOrWhiteSpace(readVersion))
                {
                    version = new Version(readVersion);
                }
                return true;
            }

            return false;
        }
    }
}
