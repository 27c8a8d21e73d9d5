/*
 * Runs a maintenance job over a set of selected components: it can upload a firmware image, push a
 * configuration file and install a certificate and CA on each one, then writes a PDF report and
 * the email and SMS summaries. Run reads the task XML, asks the server once for fingerprints, then
 * starts one Task per component. Each task fetches that component's connection settings from the
 * server, works through the firmware, configuration and certificate steps, and records outcomes in
 * _deviceConfigurationResult under _reultLock. Server requests go through the injected binary
 * delegate; device requests are PQZ XML posted over HTTP or HTTPS inside a session from
 * GetSessionID, and NCU and DECU units are also read back over FTP. Stop sets _stopTask and
 * signals every per-task ManualResetEvent so waits end early, and after Task.WaitAll the results
 * feed the report, file moves, optional FTP delivery, the final state code and the notification
 * texts, with TaskStateChanged raised along the way.
 */
#region Usings

using DevExpress.XtraReports.UI;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Network;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.FTP;
using FENROBEX.FTP.Common;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Security;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Tasks.UnitMaintenanceTask.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

#endregion Usings

namespace FENROBEX.Tasks.UnitMaintenanceTask
{
    public partial class UnitMaintenanceTask : ExportDataBaseTask, ITask, IDisposable
    {
        #region Properties

        /// <summary>
        /// Type label written into both notification texts and returned by GetTaskType;
        /// CreateDefaultNotificationMessage also passes it as the fallback text for a translation
        /// lookup.
        /// </summary>
        private const string TASK_TYPE = "Unit Maintenance";
        /// <summary>
        /// Group label written into both notification texts and returned by GetTaskGroup; also the
        /// fallback text for the group translation in CreateDefaultNotificationMessage.
        /// </summary>
        private const string TASK_GROUP = "Control";
        /// <summary>
        /// Returned through the LocalAssemblyName override, together with the resource path below,
        /// so the base class can find this task's message assembly.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.UnitMaintenanceMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.UnitMaintenanceMessages.Messages.FENROBEXUnitMaintenance.xml";

        //In Url writer
        private const string FTP_PREFIX = "ftp://";

        /// <summary>
        /// Folder, relative to the FTP root of an NCU or DECU unit, that GetLastConfiguration lists
        /// and downloads the newest configuration file from.
        /// </summary>
        private const string G4_CONFIGURATION_DIRECTORY = "CF_UPMB/configuration/";
        /// <summary>
        /// Forty seconds; each web client in the device request methods is given this first, then
        /// its Timeout is replaced with one minute just before the upload call, so the one-minute
        /// value is the one in force.
        /// </summary>
        private static readonly TimeSpan REQUEST_TIMEOUT = TimeSpan.FromSeconds(40);

        /// <summary>
        /// A TimeSpan despite the suffix: the longest pause between firmware version polls after an
        /// upload. The pause is a WaitOne on the component's event, so Stop ends it at once; with
        /// eight attempts one component can wait up to sixteen minutes.
        /// </summary>
        private TimeSpan TIME_TO_WAIT_FOR_UPGRADE_TO_FINISH_MS = TimeSpan.FromMinutes(2);
        /// <summary>
        /// One-minute pause before an NCU or DECU configuration is read back, and before each
        /// configuration retry after an exception; Stop also ends this pause early.
        /// </summary>
        private TimeSpan TIME_TO_WAIT_FOR_NEXT_UPDATE_ATTEMPT_MS = TimeSpan.FromMinutes(1);

        //temp folder names
        private const string TEMP_FOLDER = "Temp";

        /// <summary>
        /// Upper bound on version polls after a firmware upload; both a version mismatch and an
        /// exception during a poll count as one attempt.
        /// </summary>
        private const int MAX_ATTEMPTS_TO_UPGRADE_FIRMWARE = 8;
        /// <summary>
        /// Configuration upload and verify passes per component; the status turns Fail only when
        /// the attempt counter reaches this value inside the exception handler.
        /// </summary>
        private const int MAX_ATTEMPT_TO_UDATE_CONFIGURATION = 2;
        /// <summary>
        /// Loop bound in the request-object SendRequestToDevice overload, where an error record
        /// such as an unopened session causes one re-send with a new session.
        /// </summary>
        private const int MAX_ATTEMPT_TO_OPEN_SESSION = 2;

        /// <summary>
        /// Compared against a parameter status cast to int in ParseUploadFileOperation; a parameter
        /// with this status marks the certificate result Fail but, unlike other non-OK statuses,
        /// sets no message and does not stop the scan.
        /// </summary>
        private const int DEVICE_PROBLEM_CONVERTING_CA_PAIR_STATUS = 254;

        //path fields
        private const string BASE_DATA_DIRECTORY_POSTFIX = "FENROBEX";

        /// <summary>
        /// With the two names below, forms the relative path &lt;data
        /// root&gt;\FENROBEX\Configurations\ProtocolMapping searched by LoadPQZMap; the first file
        /// found there is used as the map.
        /// </summary>
        private const string CONFIGURATIONS_DIRECTORY = "Configurations";
        private const string MAP_DIRECTORY = "ProtocolMapping";
        private const string REQUEST_BINARY_URL_PATTERN = "http://{0}/rpqz/bin";
        private const string REQUEST_BINARY_URL_PATTERN_SECURE = "https://{0}/rpqz/bin";
        private const string XML_URL_PATTERN_HTTPS = "https://{0}/rpqz/xml";
        private const string XML_URL_PATTERN_HTTP = "http://{0}/rpqz/xml";

        /// <summary>
        /// Value a component's stored settings may hold instead of a real IP or port; the
        /// per-component code treats a port or IP equal to it as unset.
        /// </summary>
        private static string NO_VALUE = "NoValue";

        /// <summary>
        /// Parsed task configuration kept from Run so the report can later be moved by
        /// HandleReportMoveFilesToCustomPath.
        /// </summary>
        protected ConfigurationParameterAndValueContainer _confAndValContainer;
        /// <summary>
        /// Outputs returned by GetOutput; Run adds at most one report to it.
        /// </summary>
        private List<UnitMaintenanceOutput> _outputs;
        /// <summary>
        /// Live task state; every TaskStateChanged event carries it, so progress, state code and
        /// description are all read from here by subscribers.
        /// </summary>
        private UnitMaintenanceTaskState _taskState;
        /// <summary>
        /// One args object reused for every TaskStateChanged raise, wrapping _taskState, so
        /// handlers see the state as it is when they run.
        /// </summary>
        private TaskStateChangendArgs _taskStateChangeEventArgs;
        /// <summary>
        /// Per-component outcome keyed by component ID; written from the concurrent component tasks
        /// under _reultLock, then read after Task.WaitAll by the report, the error count and the
        /// notification texts.
        /// </summary>
        private Dictionary<Guid, UpgradeAndUpdateReportObject> _deviceConfigurationResult;
        /// <summary>
        /// One ManualResetEvent per component task; the tasks use them as interruptible sleeps and
        /// Stop sets them all so those sleeps end immediately.
        /// </summary>
        private List<ManualResetEvent> _waitForFileToBeLoadList;
        /// <summary>
        /// PQZ protocol map, loaded lazily by LoadPQZMap on first device use and then reused for
        /// every XML request and response.
        /// </summary>
        private ProtocolMapping _protocolMap;
        /// <summary>
        /// Guards _deviceConfigurationResult and _waitForFileToBeLoadList, which are shared by all
        /// component tasks and by Stop.
        /// </summary>
        private object _reultLock = new object();
        /// <summary>
        /// Serializes reading the firmware and configuration payload files so concurrent component
        /// tasks do not open them at the same moment.
        /// </summary>
        private object _streamLock = new object();

        protected override string LocalAssemblyName
        {
            get
            {
                return LOCAL_ASSEMBLY_NAME;
            }
        }

        protected override string LocalDefaultLanguageResourcePathInAssembly
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;
            }
        }

        /// <summary>
        /// Raised with the shared _taskStateChangeEventArgs on every state or progress change,
        /// including the start, each progress step, cancellation, exceptions and the final result.
        /// </summary>
        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

        #endregion Properties

        #region C'tor

        /// <summary>
        /// Stores the four request delegates in base fields: the binary synchronous one is what
        /// RequestFromServer uses for all server traffic here, and the XML synchronous one is used
        /// by GetReportConfigurations.
        /// </summary>
        public UnitMaintenanceTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest, Guid taskID, string taskName)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _taskId = taskID;
            _taskName = taskName;

            // State and args are created once per instance and mutated afterwards, so a second Run
            // on the same instance starts from the previous run's progress value.
            _taskState = new UnitMaintenanceTaskState(taskID, taskName);
            _taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);

            _outputs = new List<Data.UnitMaintenanceOutput>();
            // ServicePointManager settings are process-wide, so this TLS choice applies to every
            // ServicePointManager-based connection in the process, not only this task's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
        }

        #endregion C'tor

        #region ITask

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns the live list; it is empty until Run has built and registered the report.
        /// </summary>
        public IEnumerable<IOutput> GetOutput()
        {
            return _outputs;
        }

        #endregion ITask

        #region Run

        /// <summary>
        /// main run function fired from the server.
        /// </summary>
        /// <param name="xmlConfiguration">Xml String of the task configuration.</param>

        public void Run(string xmlConfiguration)
        {

            // The Starting state is published before the configuration is parsed, so listeners see
            // the task begin even if parsing throws.
            _taskState.StateCode = TaskStateCode.Starting;
            TaskStateChanged(this, _taskStateChangeEventArgs);

            // Reads the task XML without a protocol map; the result feeds every parameter lookup
            // below and is kept in _confAndValContainer for the later custom path move.
            ConfigurationParameterAndValueContainer taskConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration, null);
            if (taskConfigurations != null)
            {
                _confAndValContainer = taskConfigurations;
            }
            string timeFormat;
            // When the configuration carries a time format it is installed on the
            // LocalizationSettings singleton, which affects every time string formatted through it
            // afterwards, not just this task's report.
            if (taskConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.TIME_FORMAT, out timeFormat))
            {
                LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(timeFormat);
            }

            // Base-class step that fixes _outputDirectory, where CreateOutput writes the PDF
            // before it is moved.
            SetOutputDirectory(taskConfigurations);

            try
            {
                // Created before any component task exists so Stop can iterate it even if it is
                // called during parameter parsing.
                _waitForFileToBeLoadList = new List<ManualResetEvent>();

                #region Validate Task Can Run

                // A Stop that arrived before this point cancels the run before any server or
                // device traffic.
                if (_stopTask)
                {
                    HandleCancelled();
                    return;
                }

                #region GetParameters

                byte[] firmwaredata = null;
                byte[] configurationData = null;

                // Collects header values for the PDF report; every component task writes the same
                // unit type into it later.
                ReportInfo reportInfo = new ReportInfo();
                reportInfo.RunDate = DateTime.Now.ToString();

                string taskVersion;
                // Task version and name are only copied into the report header; a missing value
                // leaves the ReportInfo default.
                if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.Version, out taskVersion))
                {
                    reportInfo.TaskVersion = taskVersion;
                }

                string taskName;
                if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_NAME, out taskName))
                {
                    reportInfo.TaskName = taskName;
                }

                ListValuesContainer<byte> binaryValue;

                //Task Parameters
                if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_DATA, out binaryValue))
                {
                    firmwaredata = binaryValue.ToArray<byte>();
                }

                // Inline configuration bytes likewise replace reading ConfigurationFilePath inside
                // the configuration update step.
                if (taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_DATA, out binaryValue))
                {
                    configurationData = binaryValue.ToArray<byte>();
                }

                string upgradeFileName = string.Empty;
                string upgradeFilePath = string.Empty;
                // Whether a firmware upgrade runs depends only on the UpgradeFilePath key being
                // present, not on whether inline bytes exist; the path is reduced to its file name
                // for the report and later for the uploaded file name.
                bool isFirmwareUpgradeNeeded = taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.UpgradeFilePath, out upgradeFilePath);
                if (!string.IsNullOrEmpty(upgradeFilePath))
                {
                    FileInfo fileInfo = new FileInfo(upgradeFilePath);
                    upgradeFileName = fileInfo.Name;
                }
                reportInfo.UpgradeFileName = upgradeFileName;

                string configurationFileName = string.Empty;
                string configurationFilePath = string.Empty;
                // Same rule for configuration: the presence of ConfigurationFilePath decides the
                // update step, and its bare file name becomes both the report entry and the name
                // used when uploading over FTP, SFTP or LOCAL.
                bool isConfigurationUpdateNeeded = taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.ConfigurationFilePath, out configurationFilePath);
                if (!string.IsNullOrEmpty(configurationFilePath))
                {
                    FileInfo fileInfo = new FileInfo(configurationFilePath);
                    configurationFileName = fileInfo.Name;
                }
                reportInfo.UpdateFileName = configurationFileName;


                // Empty arrays rather than null, so the certificate and CA length checks further
                // down see length zero when nothing was supplied.
                byte[] certificateData = new byte[0];
                byte[] caData = new byte[0];

                
                //Custom Parameters
                if (taskConfigurations.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CertificateData, FENROBEXType.VBINARY), out binaryValue))
                {
                    certificateData = binaryValue.ToArray<byte>();
                }

                if (taskConfigurations.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CAData, FENROBEXType.VBINARY), out binaryValue))
                {
                    caData = binaryValue.ToArray<byte>();
                }

                string CertificatePath = string.Empty;
                // Presence of the certificate path turns on the certificate step; the path itself
                // is cut to its file name and used only in the report.
                bool isCertificateNeeded = taskConfigurations.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CertificateFilePath, FENROBEXType.STRING), out CertificatePath);
                if (!string.IsNullOrEmpty(CertificatePath))
                {
                    FileInfo fileInfo = new FileInfo(CertificatePath);
                    CertificatePath = fileInfo.Name;
                }
                reportInfo.CertificateFileName = CertificatePath;

                string certificatePassword = string.Empty;

                // isCertificatePassword records whether a password key exists, which later decides
                // whether an encrypted password or an empty string is sent.
                bool isCertificatePassword = taskConfigurations.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CertificatePassword, FENROBEXType.STRING), out certificatePassword);



                string CAPath = string.Empty;
                // Presence of the CA path turns on the CA part of the certificate step; only its
                // file name reaches the report.
                bool isCANeeded = taskConfigurations.TryGetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.CAFilePath, FENROBEXType.STRING), out CAPath);
                if (!string.IsNullOrEmpty(CAPath))
                {
                    FileInfo fileInfo = new FileInfo(CAPath);
                    CAPath = fileInfo.Name;
                }
                reportInfo.CAFileName = CAPath;

                // Base-class parse of the selected components; each entry becomes one concurrent
                // task below.
                TaskSelectedComponentsAndTags taskSelectedComponentsAndTags = GetSelectedComponentsAndTagsFromConfigurations(taskConfigurations);

                string unitType = string.Empty;
                // Raw unit type text; every task parses it into ComponentUnitTypeEnum and falls
                // back to DEFAULT when it does not parse.
                taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE, out unitType);

                if (taskSelectedComponentsAndTags != null)
                {
                    // Pre-sized to the number of selected components; each task adds exactly one
                    // entry keyed by its component ID.
                    _deviceConfigurationResult = new Dictionary<Guid, UpgradeAndUpdateReportObject>(taskSelectedComponentsAndTags.SelectedComponents.Count());
                    _waitForFileToBeLoadList = new List<ManualResetEvent>();
                }

                // Ninety percent of the progress bar is split evenly across components and the
                // last ten is added once the report exists; for example three components get 30
                // each, so 3 × 30 + 10 reaches 100.
                double progressForEachComponent = 90.0 / taskSelectedComponentsAndTags.SelectedComponents.Count();

                #endregion GetParameters

                #region Create Tasks 

                List<System.Threading.Tasks.Task> tasks = new List<System.Threading.Tasks.Task>();

                #region Fingerprints
                // Fingerprints are asked from the server once, before any task starts, and the
                // same string is passed to every SFTP upload of firmware or configuration.
                List<ConfigurationParameterBase> fingerprintsParameters = new List<ConfigurationParameterBase>
                {
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FingerPrints)
                };

                FENROBEX.Data.RecordsContainer.Records.GetInstantConfigurationRecord confRecord0 = new FENROBEX.Data.RecordsContainer.Records.GetInstantConfigurationRecord(null, fingerprintsParameters);
                FENROBEXRequest pqzRequest0 = new FENROBEXRequest();
                pqzRequest0.AddRecord(confRecord0);

                // Server round trip through the injected binary delegate; if the first record is
                // not an InstantConfigurationRecord the fingerprints stay empty.
                FENROBEXResponse pqzResponse0 = RequestFromServer(pqzRequest0);

                string fingerprints = string.Empty;
                InstantConfigurationRecord instantConfigurationRecord0 = pqzResponse0.GetRecord(0) as InstantConfigurationRecord;
                if(instantConfigurationRecord0 != null)
                {
                    instantConfigurationRecord0.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.FingerPrints, out fingerprints);
                }
                #endregion

                // One Task per selected component; all of them share the parameters gathered above
                // through the lambda's captured variables.
                foreach (ComponentMeasurementPoint comp in taskSelectedComponentsAndTags.SelectedComponents)
                {
                    // The task is created here but only started after construction, so the list of
                    // tasks matches the component list one to one.
                    Task t = new Task(new Action(() =>
                    {
                        // Starts unsignalled so WaitOne below blocks for its full timeout unless
                        // Stop sets it; it is registered under the lock because Stop iterates the
                        // same list.
                        ManualResetEvent manualResetEvent = new ManualResetEvent(false);
                        lock (_reultLock)
                        {
                            _waitForFileToBeLoadList.Add(manualResetEvent);
                        }

                        ComponentUnitTypeEnum unitTypeEnum;
                        FetchTypeEnum upgradeFetchType = FetchTypeEnum.FTPS;
                        // Every task repeats this parse of the shared unitType; when it succeeds
                        // the text is written into the shared report header, always with the same
                        // value.
                        if (!Enum.TryParse(unitType, out unitTypeEnum))
                        {
                            unitTypeEnum = ComponentUnitTypeEnum.DEFAULT;
                        }
                        else
                        {
                            reportInfo.UnitType = unitType;
                        }

                        double firmwareProgress = 0.0;
                        double configurationProgress = 0.0;
                        double certificateProgress = 0.0;

                        // Only the case where firmware, configuration and certificate are all
                        // requested splits the share in three; for any other mix the first true
                        // flag in the order firmware, configuration, certificate takes the whole
                        // share and the others report zero. With a share of 30 and all three
                        // requested, each part gets 10.
                        if (isFirmwareUpgradeNeeded && isConfigurationUpdateNeeded && isCertificateNeeded)
                        {
                            firmwareProgress = progressForEachComponent / 3.0;
                            configurationProgress = progressForEachComponent / 3.0;
                            certificateProgress = progressForEachComponent / 3.0;
                        }
                        else if(isFirmwareUpgradeNeeded)
                        {
                            firmwareProgress = progressForEachComponent;
                        }
                        else if(isConfigurationUpdateNeeded)
                        {
                            configurationProgress = progressForEachComponent;
                        }
                        else if(isCertificateNeeded)
                        {
                            certificateProgress = progressForEachComponent;
                        }

                        #region Get Component meta data

                        // Everything this component's steps need is read in one request: upgrade
                        // and configuration connection settings, device addresses and ports,
                        // credentials, secure communication flag, Pure enablement, versions and
                        // unit type.
                        List<ConfigurationParameterBase> componentMetadataParameters = new List<ConfigurationParameterBase>
                        {
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_CONNECTION_TYPE),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_IP),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_PORT),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_PATH),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_USER_NAME),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_PASSWORD),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_IP),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_PORT),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_PATH),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IP),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PurePortNumber),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PureIPAddress),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PortNumber),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_NAME),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SecureCommunication),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PureEnablement),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_DEVICE_USER_NAME),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_DEVICE_PASSWORD),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FingerPrints),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UpgradeVersion),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ConfigurationVersion),
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE)
                        };

                        // The request names this component's ID, so the server answers with that
                        // component's stored settings.
                        GetInstantConfigurationRecord confRecord1 = new GetInstantConfigurationRecord(comp.SelectedCompID, componentMetadataParameters);
                        FENROBEXRequest pqzRequest1 = new FENROBEXRequest();
                        pqzRequest1.AddRecord(confRecord1);

                        FENROBEXResponse pqzResponse1 = RequestFromServer(pqzRequest1);

                        string upgradeProtocolNumber = string.Empty;
                        string upgradeIp = string.Empty;
                        string upgradePortNumber = string.Empty;
                        string upgradeFileDir = string.Empty;
                        string upgradeUserName = string.Empty;
                        string upgradePassword = string.Empty;

                        string configurationProtocolNumber = string.Empty;
                        string configurationIp = string.Empty;
                        string configurationPortNumber = string.Empty;
                        string configurationFileDir = string.Empty;
                        string configurationUserName = string.Empty;
                        string configurationPassword = string.Empty;

                        string currentIp = string.Empty;
                        string componentName = string.Empty;
                        string componentUserName = string.Empty;
                        string componentPassword = string.Empty;
                        string secureCommunication = string.Empty;
                        string upgradePureEnablment = string.Empty;
                        string upgradePureNumber = string.Empty;
                        string upgradePureIP = string.Empty;
                        string componentPortNumber = string.Empty;
                        // If the server answers with anything other than an
                        // InstantConfigurationRecord, every value below stays an empty string and
                        // the later steps fall back or fail on parsing.
                        InstantConfigurationRecord instantConfigurationRecord = pqzResponse1.GetRecord(0) as InstantConfigurationRecord;

                        if (instantConfigurationRecord != null)
                        {
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_CONNECTION_TYPE, out upgradeProtocolNumber);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_IP, out upgradeIp);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_PORT, out upgradePortNumber);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_PATH, out upgradeFileDir);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_USER_NAME, out upgradeUserName);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_UPGRADE_PASSWORD, out upgradePassword);

                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE, out configurationProtocolNumber);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_IP, out configurationIp);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_PORT, out configurationPortNumber);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_PATH, out configurationFileDir);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME, out configurationUserName);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD, out configurationPassword);

                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.IP, out currentIp);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_NAME, out componentName);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.SecureCommunication, out secureCommunication);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_DEVICE_USER_NAME, out componentUserName);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_DEVICE_PASSWORD, out componentPassword);

                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PurePortNumber, out upgradePureNumber);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PureIPAddress, out upgradePureIP);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PortNumber, out componentPortNumber);
                            instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PureEnablement, out upgradePureEnablment);
                        }

                        // Upgrade and configuration credentials fall back to the component's own
                        // device credentials when they are not set separately.
                        if (string.IsNullOrEmpty(upgradeUserName))
                            upgradeUserName = componentUserName;
                        if (string.IsNullOrEmpty(upgradePassword))
                            upgradePassword = componentPassword;

                        if (string.IsNullOrEmpty(configurationUserName))
                            configurationUserName = componentUserName;
                        if (string.IsNullOrEmpty(configurationPassword))
                            configurationPassword = componentPassword;

                        // A stored NO_VALUE port becomes empty so the address builders below do
                        // not append ":NoValue".
                        if (upgradePortNumber == NO_VALUE)
                            upgradePortNumber = string.Empty;
                        if (configurationPortNumber == NO_VALUE)
                            configurationPortNumber = string.Empty;

                        // Each component gets an entry defaulting to NotNeeded for upgrade and
                        // configuration; Dictionary.Add throws on a repeated component ID, and
                        // since this code is outside any try, that exception ends the task and
                        // surfaces at Task.WaitAll.
                        lock (_reultLock)
                        {
                            _deviceConfigurationResult.Add(comp.SelectedCompID, new UpgradeAndUpdateReportObject());
                            _deviceConfigurationResult[comp.SelectedCompID].CompID = comp.SelectedCompID;
                            _deviceConfigurationResult[comp.SelectedCompID].CompName = componentName;
                            _deviceConfigurationResult[comp.SelectedCompID].IP = currentIp;
                            _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatus = MaintenanceStatus.NotNeeded;
                            _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatus = MaintenanceStatus.NotNeeded;
                        }


                        // Set true only when a post-upload poll confirms the new firmware version;
                        // the Pure block at the end of this task runs only when it is true.
                        bool finish = false;
                        #endregion Get Component meta data

                        #region Upgrade Firmware

                        if (isFirmwareUpgradeNeeded)
                        {
                            try
                            {
                                // When no upgrade connection type is stored, the Pure enablement
                                // value is used as the fetch type text instead.
                                if (string.IsNullOrEmpty(upgradeProtocolNumber))
                                {
                                    upgradeProtocolNumber = upgradePureEnablment;
                                }

                                // Upgrade IP falls back to the component's current IP when empty
                                // or NO_VALUE.
                                if (string.IsNullOrEmpty(upgradeIp) || upgradeIp == NO_VALUE)
                                {
                                    upgradeIp = currentIp;
                                }

                                // An unparsable fetch type throws an ErrorException, which the
                                // general catch below turns into an upgrade Fail carrying that
                                // message.
                                if (!Enum.TryParse(upgradeProtocolNumber, out upgradeFetchType))
                                {
                                    throw new ErrorException(PQZStatus.INVALID_VALUE, "Failed to get upgrade fetching type");
                                }

                                #region get file data and defined file name to write

                                // The file is read under _streamLock into the captured
                                // firmwaredata array, so tasks that check it after the assignment
                                // reuse the same bytes instead of reading the file again.
                                if (firmwaredata == null)
                                {
                                    lock (_streamLock)
                                    {
                                        using (FileStream fileStream = new FileStream(upgradeFilePath, FileMode.Open))
                                        {
                                            firmwaredata = new byte[fileStream.Length];
                                            fileStream.Read(firmwaredata, 0, firmwaredata.Length);
                                        }
                                    }
                                }

                                //Need to get new fw version
                                Guid sessionID = new Guid();

                                // The expected version is derived from the payload (NCU, DECU) or
                                // from the file name (the E types); other unit types get an empty
                                // Version.
                                Version newFirmwareVersion = GetNewFirmwareVersion(unitTypeEnum, firmwaredata, upgradeFileName);
                                // For NCU and DECU the version now running is read from the newest
                                // configuration file on the unit's FTP server, at host or
                                // host:port.
                                if (unitTypeEnum == ComponentUnitTypeEnum.NCU || unitTypeEnum == ComponentUnitTypeEnum.DECU)
                                {
                                    string upgradeAddress = upgradeIp;

                                    // The port falls back to the Pure port number when no upgrade
                                    // port is stored.
                                    if (string.IsNullOrEmpty(upgradePortNumber) && !string.IsNullOrEmpty(upgradePureNumber))
                                    {
                                        upgradePortNumber = upgradePureNumber;
                                    } 

                                    if (!string.IsNullOrEmpty(upgradePortNumber))
                                    {
                                        upgradeAddress = upgradeAddress + ":" + upgradePortNumber;
                                    }

                                    // A ".bin" name is rewritten to end in "fw" for these units,
                                    // e.g. "image.bin" becomes "image.fw"; the new name is what
                                    // gets uploaded below.
                                    if (upgradeFileName.ToLower().EndsWith(".bin"))
                                    {
                                        upgradeFileName = upgradeFileName.Substring(0, upgradeFileName.Length - 3);
                                        upgradeFileName += "fw";
                                    }

                                    lock (_reultLock)
                                    {
                                        // An FTPClientException raised here is outside the polling
                                        // loop and reaches the FTPClientException handler below,
                                        // which maps login and connection failures to translated
                                        // messages.
                                        _deviceConfigurationResult[comp.SelectedCompID].PreviousVersion = GetComponentVersion(upgradeAddress, upgradeUserName, upgradePassword, upgradeFetchType);
                                    }
                                }

                                // For the E unit types the running version comes from a PQZ
                                // request to the device itself, using the current IP rather than
                                // the upgrade IP.
                                switch (unitTypeEnum)
                                {
                                    case ComponentUnitTypeEnum.EDECU:
                                    case ComponentUnitTypeEnum.ESNIFFER:
                                    case ComponentUnitTypeEnum.EFlorence92:
                                    case ComponentUnitTypeEnum.EFlorence92LV:
                                        string ip = currentIp;

                                        // When no upgrade port is set, the Pure port is used if a
                                        // Pure IP exists, otherwise the component's own port
                                        // number.
                                        if (string.IsNullOrEmpty(upgradePortNumber))
                                        {
                                            if (!string.IsNullOrEmpty(upgradePureIP))
                                            {
                                                upgradePortNumber = upgradePureNumber;
                                            }
                                            else if (!string.IsNullOrEmpty(componentPortNumber))
                                            {
                                                upgradePortNumber = componentPortNumber;
                                            }
                                        } 

                                        if (!string.IsNullOrEmpty(upgradePortNumber))
                                        {
                                            ip = ip + ":" + upgradePortNumber;
                                        }
                                        // The protocol map must be loaded before any PQZ XML is
                                        // written or read for the device.
                                        LoadPQZMap();

                                        // Communication is treated as secure only when the stored
                                        // SecureCommunication value is exactly the text of
                                        // FetchTypeEnum.Https.
                                        bool isSecureCommunication = secureCommunication == FetchTypeEnum.Https.ToString();

                                        sessionID = GetSessionID(ip, componentUserName, componentPassword, isSecureCommunication);

                                        bool isNeedToEnableSecureCommunication;
                                        // GetConfigurationVersionPQZ reports whether the device
                                        // only answered over HTTPS; that is used to switch the
                                        // component's stored setting to Https.
                                        _deviceConfigurationResult[comp.SelectedCompID].PreviousVersion = GetConfigurationVersionPQZ(ip, componentUserName, componentPassword, isSecureCommunication, ref sessionID, out isNeedToEnableSecureCommunication);
                                        if (isNeedToEnableSecureCommunication)
                                        {
                                            isSecureCommunication = true;
                                            // Stores Https on the server for this component so
                                            // later requests to it use HTTPS.
                                            ChangeSecureCommunicationInComponent(comp);
                                        }
                                        break;
                                }
                                #endregion

                                bool done = false;
                                // Version's == operator compares the four components, so a unit
                                // already on the new version is marked NotNeeded and nothing is
                                // uploaded; a null previous version never matches.
                                if (_deviceConfigurationResult[comp.SelectedCompID].PreviousVersion == newFirmwareVersion)
                                {
                                    lock (_reultLock)
                                    {
                                        _deviceConfigurationResult[comp.SelectedCompID].CurrentVersion = newFirmwareVersion;
                                        _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatus = MaintenanceStatus.NotNeeded;
                                    }
                                    done = true;
                                }

                                if (!done)
                                {
                                    // The image is sent over the unit's configured channel; Https
                                    // uploads nothing here and goes straight to version polling,
                                    // while Http, eTiger and any other value throw
                                    // NotSupportedException.
                                    switch (upgradeFetchType)
                                    {
                                        case FetchTypeEnum.FTP:
                                        case FetchTypeEnum.FTPS:
                                            string upgradeAddress = upgradeIp;
                                            if (string.IsNullOrEmpty(upgradePortNumber) && !string.IsNullOrEmpty(upgradePureNumber))
                                            {
                                                upgradePortNumber = upgradePureNumber;
                                            }

                                            MemoryStream memoryStream = new MemoryStream(firmwaredata);
                                            if (!string.IsNullOrEmpty(upgradePortNumber))
                                            {
                                                upgradeAddress = upgradeAddress + ":" + upgradePortNumber;
                                            }
                                            FTPClient.Upload(upgradeUserName, upgradePassword, (FTP_PREFIX + upgradeAddress), upgradeFileDir, upgradeFileName, memoryStream, true, true, upgradeFetchType == FetchTypeEnum.FTPS, 30);
                                            break;

                                        case FetchTypeEnum.SFTP:
                                            if (string.IsNullOrEmpty(upgradePortNumber) && !string.IsNullOrEmpty(upgradePureNumber))
                                            {
                                                upgradePortNumber = upgradePureNumber;
                                            }

                                            MemoryStream memoryStreamS = new MemoryStream(firmwaredata);
                                            int portNumber;
                                            // A port that does not parse leaves portNumber at
                                            // zero, which is what SFTPClient.Upload receives.
                                            int.TryParse(upgradePortNumber, out portNumber);

                                            SFTPClient.Upload(upgradeUserName, upgradePassword, upgradeIp, portNumber, upgradeFileDir, upgradeFileName,
                                                memoryStreamS, true, true, fingerprints, true, 600);
                                            break;
                                        case FetchTypeEnum.LOCAL:
                                            // LOCAL writes the image into the upgrade directory as
                                            // a plain file on this machine's file system.
                                            File.WriteAllBytes(Path.Combine(upgradeFileDir, upgradeFileName), firmwaredata);
                                            break;
                                        case FetchTypeEnum.Https:
                                            break;
                                        case FetchTypeEnum.Http:
                                        case FetchTypeEnum.eTiger:
                                        default:
                                            throw new NotSupportedException();
                                    }

                                    int counterAttempt = 0;
                                    Version currFirmwareVersion = null;
                                    string error = string.Empty;
                                    // Thirty percent of this component's firmware share is
                                    // reported once the upload step has finished.
                                    HanldeEngineProgressChange(firmwareProgress * 0.3);
                                    // Polls the running version until it matches the new one or
                                    // eight attempts are used up, pausing before each poll to give
                                    // the unit time to install.
                                    while (!finish && counterAttempt < MAX_ATTEMPTS_TO_UPGRADE_FIRMWARE)
                                    {
                                        try
                                        {
                                            // Acts as a two-minute sleep that Stop can cut short
                                            // by setting the event.
                                            manualResetEvent.WaitOne(TIME_TO_WAIT_FOR_UPGRADE_TO_FINISH_MS);
           
                                            if (_stopTask)
                                            {
                                                HandleCancelled();
                                                // Returning ends only this component's task; other
                                                // tasks notice _stopTask at their own checks.
                                                return;
                                            }

                                            // The poll repeats the same address building and
                                            // version read as the pre-upload check, so the same
                                            // unit type decides FTP or PQZ.
                                            if (unitTypeEnum == ComponentUnitTypeEnum.NCU || unitTypeEnum == ComponentUnitTypeEnum.DECU)
                                            {
                                                string upgradeAddress = upgradeIp;
                                                if (string.IsNullOrEmpty(upgradePortNumber) && !string.IsNullOrEmpty(upgradePureNumber))
                                                {
                                                    upgradePortNumber = upgradePureNumber;
                                                }

                                                if (!string.IsNullOrEmpty(upgradePortNumber))
                                                {
                                                    upgradeAddress = upgradeAddress + ":" + upgradePortNumber;
                                                }
                                                currFirmwareVersion = GetComponentVersion(upgradeAddress, upgradeUserName, upgradePassword, upgradeFetchType);
                                            }
                                            else
                                            {
                                                switch (unitTypeEnum)
                                                {
                                                    case ComponentUnitTypeEnum.EDECU:
                                                    case ComponentUnitTypeEnum.ESNIFFER:
                                                    case ComponentUnitTypeEnum.EFlorence92:
                                                    case ComponentUnitTypeEnum.EFlorence92LV:
                                                        string componentAddress = currentIp;

                                                        if (string.IsNullOrEmpty(upgradePortNumber))
                                                        {
                                                            if (!string.IsNullOrEmpty(upgradePureIP))
                                                            {
                                                                upgradePortNumber = upgradePureNumber;
                                                            }
                                                            else if (!string.IsNullOrEmpty(componentPortNumber))
                                                            {
                                                                upgradePortNumber = componentPortNumber;
                                                            }
                                                        } 

                                                        if (!string.IsNullOrEmpty(upgradePortNumber))
                                                        {
                                                            componentAddress = componentAddress + ":" + upgradePortNumber;
                                                        }

                                                        bool isSecureCommunication = secureCommunication == FetchTypeEnum.Https.ToString();

                                                        sessionID = GetSessionID(componentAddress, componentUserName, componentPassword, isSecureCommunication);

                                                        bool isNeedToEnableSecureCommunication;
                                                        currFirmwareVersion = GetConfigurationVersionPQZ(componentAddress, componentUserName, componentPassword, isSecureCommunication, ref sessionID, out isNeedToEnableSecureCommunication);
                                                        if (isNeedToEnableSecureCommunication)
                                                        {
                                                            isSecureCommunication = true;
                                                            ChangeSecureCommunicationInComponent(comp);
                                                        }
                                                        break;
                                                }
                                            }

                                            // A matching version completes the upgrade as Success
                                            // and ends polling; a mismatch, or a null version for
                                            // unit types with no version reader, counts as one
                                            // failed attempt.
                                            if (currFirmwareVersion == newFirmwareVersion)
                                            {
                                                lock (_reultLock)
                                                {
                                                    _deviceConfigurationResult[comp.SelectedCompID].CurrentVersion = currFirmwareVersion;
                                                    _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatus = MaintenanceStatus.Success;
                                                }
                                                finish = true;
                                            }
                                            else
                                            {
                                                counterAttempt++;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Exceptions also consume an attempt; only the
                                            // exception from the last attempt is kept as the error
                                            // text, reduced by GetExceptionMessage to its
                                            // innermost message.
                                            counterAttempt++;
                                            if (counterAttempt == MAX_ATTEMPTS_TO_UPGRADE_FIRMWARE)
                                            {
                                                error = GetExceptionMessage(ex);
                                            }
                                        }
                                    }

                                    // After eight failed polls the last version seen is reported
                                    // with Fail, using the last exception's message if there was
                                    // one, else e.g. "Failed to upgrade firmware after 8
                                    // attempts".
                                    if (!finish)
                                    {
                                        lock (_reultLock)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].CurrentVersion = currFirmwareVersion;
                                            _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatus = MaintenanceStatus.Fail;
                                            if (!string.IsNullOrEmpty(error))
                                            {
                                                _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatusString = error;
                                            }
                                            else
                                            {
                                                _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatusString = string.Format("Failed to upgrade firmware after {0} attempts", counterAttempt);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (FTPClientException fTPClientException)
                            {
                                _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatus = MaintenanceStatus.Fail;
                                lock (_reultLock)
                                {
                                    switch (fTPClientException.ErrorStatus)
                                    {
                                        case FTPErrorEnum.InvalidLogin:
                                            // An invalid login produces "Fail to connect the
                                            // device: " followed by the translated wrong
                                            // credentials text.
                                            _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatusString = TranslationManager.Instance.TranslateOrSetDefault("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CONNECT_DEVICE", "Fail to connect the device") + ": ";
                                            _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatusString += TranslationManager.Instance.TranslateOrSetDefault("Common_PQZStatus_USER_NAME_OR_PASSWORD_NOT_VALID", "User name or password is incorrect");
                                            break;
                                        case FTPErrorEnum.ConnectFailure:
                                            _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatusString = TranslationManager.Instance.TranslateOrSetDefault("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CONNECT_DEVICE", "Fail to connect the device");
                                            break;
                                        default:
                                            _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatusString = fTPClientException.Message;
                                            break;
                                    }
                                }
                            }
                            catch (Exception exe)
                            {
                                // Any other exception in the upgrade step, including the
                                // unparsable fetch type and file errors, marks the upgrade Fail
                                // with the innermost exception message.
                                lock (_reultLock)
                                {
                                    _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatus = MaintenanceStatus.Fail;
                                    _deviceConfigurationResult[comp.SelectedCompID].UpgradeStatusString = GetExceptionMessage(exe);
                                }
                            }
                        }

                        #endregion Upgrade Firmware

                        // The remaining seventy percent of the firmware share is reported whether
                        // or not the upgrade ran or succeeded, so the two parts add up to the full
                        // share.
                        HanldeEngineProgressChange(firmwareProgress * 0.7);

                        #region Configuration Update

                        if (isConfigurationUpdateNeeded)
                        {
                            bool done = false;
                            int counterAttempt = 0;

                            // Each pass uploads or pushes the configuration and verifies it; the
                            // loop ends on success or after two counted attempts.
                            while (!done && counterAttempt < MAX_ATTEMPT_TO_UDATE_CONFIGURATION)
                            {
                                if (_stopTask)
                                {
                                    HandleCancelled();
                                    return;
                                }
                                try
                                {
                                    // Configuration IP falls back to the current IP when empty or
                                    // NO_VALUE.
                                    if (string.IsNullOrEmpty(configurationIp) || configurationIp == NO_VALUE)
                                    {
                                        configurationIp = currentIp;
                                    }
                                    // The configuration connection type is parsed into the same
                                    // upgradeFetchType variable the firmware step used.
                                    if (!Enum.TryParse(configurationProtocolNumber, out upgradeFetchType))
                                    {
                                        throw new ErrorException(PQZStatus.INVALID_VALUE, "Failed to get update fetching type");
                                    }
                                    // Inline configuration bytes are wrapped in a MemoryStream;
                                    // otherwise the file is opened, copied into the captured
                                    // configurationData so later passes and tasks use the bytes,
                                    // and rewound to position 0 so the upload starts at the
                                    // beginning.
                                    Stream localFileStream;

                                    lock (_streamLock)
                                    {
                                        if (configurationData != null)
                                        {
                                            localFileStream = new MemoryStream(configurationData);
                                        }
                                        else
                                        {
                                            localFileStream = new FileStream(configurationFilePath, FileMode.Open);
                                            configurationData = new byte[localFileStream.Length];
                                            localFileStream.Read(configurationData, 0, (int)localFileStream.Length);
                                            localFileStream.Position = 0;
                                        }
                                    }
                                    // E unit types get no file upload here; their configuration is
                                    // pushed as PQZ XML further down.
                                    switch (unitTypeEnum)
                                    {
                                        case ComponentUnitTypeEnum.EDECU:
                                        case ComponentUnitTypeEnum.ESNIFFER:
                                        case ComponentUnitTypeEnum.EFlorence92:
                                        case ComponentUnitTypeEnum.EFlorence92LV:
                                            break;
                                        default:
                                            if (string.IsNullOrEmpty(configurationProtocolNumber))
                                            {
                                                configurationProtocolNumber = secureCommunication;
                                            }

                                            switch (upgradeFetchType)
                                            {
                                                // FTP and FTPS upload under the bare configuration
                                                // file name, with the port falling back to the Pure
                                                // port number when none is stored.
                                                case FetchTypeEnum.FTP:
                                                case FetchTypeEnum.FTPS:

                                                    string configurationAddress = configurationIp;
                                                    if (string.IsNullOrEmpty(configurationPortNumber) && !string.IsNullOrEmpty(upgradePureNumber))
                                                    {
                                                        configurationPortNumber = upgradePureNumber;
                                                    }

                                                    if (!string.IsNullOrEmpty(configurationPortNumber))
                                                    {
                                                        configurationAddress = configurationAddress + ":" + configurationPortNumber;
                                                    }
                                                    FTPClient.Upload(configurationUserName, configurationPassword, (FTP_PREFIX + configurationAddress), configurationFileDir, configurationFileName, localFileStream, true, true, upgradeFetchType == FetchTypeEnum.FTPS, 30);

                                                    break;

                                                case FetchTypeEnum.SFTP:
                                                    if (string.IsNullOrEmpty(configurationPortNumber) && !string.IsNullOrEmpty(upgradePureNumber))
                                                    {
                                                        configurationPortNumber = upgradePureNumber;
                                                    }

                                                    int intPort;
                                                    // A port that does not parse leaves intPort at zero.
                                                    int.TryParse(configurationPortNumber, out intPort);

                                                    SFTPClient.Upload(configurationUserName, configurationPassword, configurationIp, intPort, configurationFileDir, configurationFileName,
                                                                                       localFileStream, true, true, fingerprints, true, 600);
                                                    break;
                                                case FetchTypeEnum.LOCAL:
                                                    // LOCAL writes the configuration bytes into the
                                                    // configuration directory on this machine.
                                                    File.WriteAllBytes(Path.Combine(configurationFileDir, configurationFileName), configurationData);
                                                    break;

                                                case FetchTypeEnum.Https:
                                                    break;
                                                case FetchTypeEnum.Http:
                                                case FetchTypeEnum.eTiger:
                                                default:
                                                    throw new NotSupportedException();
                                            }
                                            break;
                                    }


                                    // NCU and DECU uploads are verified by reading the unit's
                                    // newest configuration back over FTP and comparing it with the
                                    // payload.
                                    if (unitTypeEnum == ComponentUnitTypeEnum.NCU || unitTypeEnum == ComponentUnitTypeEnum.DECU)
                                    {
                                        if (string.IsNullOrEmpty(configurationProtocolNumber))
                                        {
                                            configurationProtocolNumber = upgradePureEnablment;
                                        }

                                        //Waiting for the device to finish to install the firmware
                                        manualResetEvent.WaitOne(TIME_TO_WAIT_FOR_NEXT_UPDATE_ATTEMPT_MS);
                                        // A Stop during the wait marks the configuration step
                                        // Skipped before ending this task.
                                        if (_stopTask)
                                        {
                                            lock (_reultLock)
                                            {
                                                _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatus = MaintenanceStatus.Skipped;
                                            }
                                            HandleCancelled();
                                            return;
                                        }

                                        string configurationAddress = configurationIp;
                                        if (string.IsNullOrEmpty(configurationPortNumber) && !string.IsNullOrEmpty(upgradePureNumber))
                                        {
                                            configurationPortNumber = upgradePureNumber;
                                        }

                                        if (!string.IsNullOrEmpty(configurationPortNumber))
                                        {
                                            configurationAddress = configurationAddress + ":" + configurationPortNumber;
                                        }

                                        // The FTP address is rebuilt with the port fallback, and
                                        // the FTPS flag follows the configuration fetch type.
                                        XmlDocument xmlDocument = GetLastConfiguration(configurationUserName, configurationPassword, configurationAddress, upgradeFetchType == FetchTypeEnum.FTPS);

                                        XmlDocument g5FileContent = new XmlDocument();
                                        // The payload is decoded as UTF-8 XML for the comparison.
                                        g5FileContent.LoadXml(Encoding.UTF8.GetString(configurationData));

                                        XmlComparer xmlComparer = new XmlComparer(g5FileContent, xmlDocument);

                                        // The differences document is stored on the component's
                                        // entry for the report even when the files match.
                                        XmlDocument xmlDoc = xmlComparer.CompareG4KConfigurationFile();

                                        lock (_reultLock)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].ChangesXml = xmlDoc;
                                        }

                                        // Equal files finish the step with Success; a difference
                                        // consumes an attempt and the loop uploads again.
                                        if (xmlComparer.IsEqual)
                                        {
                                            lock (_reultLock)
                                            {
                                                _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatus = MaintenanceStatus.Success;
                                            }
                                            done = true;
                                        }
                                        else
                                        {
                                            counterAttempt++;
                                        }
                                    }

                                    // For the E unit types the configuration file is sent to the
                                    // device itself as a PQZ XML request.
                                    switch (unitTypeEnum)
                                    {
                                        case ComponentUnitTypeEnum.EDECU:
                                        case ComponentUnitTypeEnum.ESNIFFER:
                                        case ComponentUnitTypeEnum.EFlorence92:
                                        case ComponentUnitTypeEnum.EFlorence92LV:

                                            if (string.IsNullOrEmpty(configurationPortNumber))
                                            {
                                                if (!string.IsNullOrEmpty(upgradePureIP))
                                                {
                                                    configurationPortNumber = upgradePureNumber;
                                                }
                                                else if (!string.IsNullOrEmpty(componentPortNumber))
                                                {
                                                    configurationPortNumber = componentPortNumber;
                                                }
                                            } 

                                            // The port is appended only if currentIp does not
                                            // already end with it, because currentIp is reused on
                                            // retries and later by the certificate step; for
                                            // example "host" with port 443 becomes "host:443"
                                            // once.
                                            if (!string.IsNullOrEmpty(configurationPortNumber) && !currentIp.EndsWith(":" + configurationPortNumber))
                                            {
                                                currentIp = currentIp + ":" + configurationPortNumber;
                                            }
                                            //Load to _protocolMap the PQZ configuration map
                                            LoadPQZMap();

                                            bool isSecureCommunication = secureCommunication == FetchTypeEnum.Https.ToString();

                                            // A new session is opened for each push;
                                            // UpdateConfigurationToDevice writes its ID into the
                                            // XML.
                                            Guid sessionID = GetSessionID(currentIp, componentUserName, componentPassword, isSecureCommunication);

                                            // Here the bytes are decoded with the system default
                                            // encoding, unlike the UTF-8 decode used for NCU and
                                            // DECU.
                                            string fileData = Encoding.Default.GetString(configurationData);

                                            bool isNeedToEnableSecureCommunication;
                                            UpdateConfigurationToDevice(fileData, comp.SelectedCompID, currentIp, ref sessionID, componentUserName, componentPassword, isSecureCommunication, out isNeedToEnableSecureCommunication);
                                            if (isNeedToEnableSecureCommunication)
                                            {
                                                isSecureCommunication = true;
                                                ChangeSecureCommunicationInComponent(comp);
                                            }
                                            // One push ends the loop for these units; whether it
                                            // succeeded is recorded by UpdateConfigurationToDevice
                                            // from the device's answer.
                                            done = true;
                                            break;
                                    }

                                }
                                catch (Exception ex)
                                {
                                    //Waiting for the device to finish to install the firmware
                                    manualResetEvent.WaitOne(TIME_TO_WAIT_FOR_NEXT_UPDATE_ATTEMPT_MS);
                                    if (_stopTask)
                                    {
                                        lock (_reultLock)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatus = MaintenanceStatus.Skipped;
                                        }
                                        HandleCancelled();
                                        return;
                                    }

                                    counterAttempt++;
                                    // Only the attempt that reaches the limit records Fail, using
                                    // that attempt's exception message.
                                    if (counterAttempt == MAX_ATTEMPT_TO_UDATE_CONFIGURATION)
                                    {
                                        lock (_reultLock)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatus = MaintenanceStatus.Fail;
                                            _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatusString = ex.Message;
                                        }
                                    }
                                }
                            }
                        }

                        #endregion Configuration Update

                        // The configuration share is reported after the step, regardless of
                        // outcome.
                        HanldeEngineProgressChange(configurationProgress);

                        #region Certificate and CA Update

                        // Certificate and CA work run when either file is requested; when neither
                        // is, the Pure check below may run instead.
                        if (isCertificateNeeded || isCANeeded)
                        {
                            try
                            {

                                bool isNeedToEnableSecureCommunication;
                                bool isSecureCommunication = secureCommunication == FetchTypeEnum.Https.ToString();

                                // A session is opened on the current IP (with any port appended by
                                // the configuration step) and the device's PQ version is read
                                // first.
                                Guid sessionID = GetSessionID(currentIp, componentUserName, componentPassword, isSecureCommunication);
                                Version currentVersion = GetConfigurationVersionPQZ(currentIp, componentUserName, componentPassword, isSecureCommunication, ref sessionID, out isNeedToEnableSecureCommunication);
                                if (isNeedToEnableSecureCommunication)
                                {
                                    isSecureCommunication = true;
                                    ChangeSecureCommunicationInComponent(comp);
                                }

                                if (currentVersion < new Version(1, 0, 4, 0))
                                {
                                    lock (_reultLock)
                                    {
                                        _deviceConfigurationResult[comp.SelectedCompID].CertificateStatus = MaintenanceStatus.Fail;
                                        _deviceConfigurationResult[comp.SelectedCompID].CertificateStatusString = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_NOT_SUPPORT_VERSION", "Supported only in 1.0.4.0 and greater");
                                    }
                                }
                                else
                                {
                                    #region Upload Certificate and CA
                                    // All upload operation records are collected into this one
                                    // request and sent to the device together.
                                    FENROBEXRequest pqzRequest = new FENROBEXRequest();
                                    FENROBEXRecordsContainer pqzResponse;

                                    #region Create Upload Operation Record

                                    //Build CA record if needed
                                    if (isCANeeded)
                                    {
                                        if (caData != null && caData.Length > 0)
                                        {
                                            if (caData != null && caData.Length > 0)
                                            {
                                                ConfigurationParameterAndValueContainer configs = new ConfigurationParameterAndValueContainer();
                                                // The CA file travels as a Base64 string in the
                                                // CAData parameter of a CONTROL_CA_FILE operation.
                                                string caB64 = Convert.ToBase64String(caData);
                                                configs.AddParamWithValue(StandardConfigurationEnum.CAData, caB64);

                                                OperationRequestRecord record = new OperationRequestRecord(comp.SelectedCompID, OperationType.CONTROL_CA_FILE, configs);
                                                pqzRequest.AddRecord(record);
                                            }
                                            else
                                            {
                                                lock (_reultLock)
                                                {
                                                    _deviceConfigurationResult[comp.SelectedCompID].CAStatus = MaintenanceStatus.Fail;
                                                    _deviceConfigurationResult[comp.SelectedCompID].CAStatusString = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CAEmptyFile", "CA certificate file is empty");
                                                }
                                                isCertificateNeeded = false;
                                            }
                                        }

                                        if (certificateData != null && certificateData.Length > 0)
                                        {
                                            if (caData != null && caData.Length > 0)
                                            {
                                                ConfigurationParameterAndValueContainer configs = new ConfigurationParameterAndValueContainer();
                                                string caB64 = Convert.ToBase64String(caData);
                                                configs.AddParamWithValue(StandardConfigurationEnum.CAData, caB64);

                                                //External Pair
                                                OperationRequestRecord record = new OperationRequestRecord(comp.SelectedCompID, OperationType.CONTROL_CA_FILE, configs);
                                                pqzRequest.AddRecord(record);
                                            }
                                            else
                                            {
                                                lock (_reultLock)
                                                {
                                                    _deviceConfigurationResult[comp.SelectedCompID].CAStatus = MaintenanceStatus.Fail;
                                                    _deviceConfigurationResult[comp.SelectedCompID].CAStatusString = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CAEmptyFile", "CA certificate file is empty");
                                                }
                                                isCertificateNeeded = false;
                                            }
                                        }

                                        if (certificateData != null && certificateData.Length > 0)
                                        {
                                            //Internal Pair
                                            ConfigurationParameterAndValueContainer configs = new ConfigurationParameterAndValueContainer();
                                            string certificateB64 = Convert.ToBase64String(certificateData);
                                            configs.AddParamWithValue(StandardConfigurationEnum.CertificateData, certificateB64);
                                            if (isCertificatePassword)
                                            {
                                                Encryption.EncryptWithTripleDES(certificatePassword);
                                                configs.AddParamWithValue(StandardConfigurationEnum.CertificatePassword, certificatePassword);
                                            }

                                            OperationRequestRecord record = new OperationRequestRecord(comp.SelectedCompID, OperationType.UPLOAD_CERTIFICATE_FILE, configs);



                                            //External Pair
                                            certificateB64 = Convert.ToBase64String(certificateData);
                                            configs.AddParamWithValue(StandardConfigurationEnum.CertificateData, certificateB64);
                                            if (isCertificatePassword)
                                            {
                                                Encryption.EncryptWithTripleDES(certificatePassword);
                                                configs.AddParamWithValue(StandardConfigurationEnum.CertificatePassword, certificatePassword);
                                            }

                                            record = new OperationRequestRecord(comp.SelectedCompID, OperationType.UPLOAD_CERTIFICATE_FILE, configs);

                                            //External Pair
                                            string caB64 = Convert.ToBase64String(caData);
                                            configs.AddParamWithValue(StandardConfigurationEnum.CAData, caB64);

                                            record = new OperationRequestRecord(comp.SelectedCompID, OperationType.CONTROL_CA_FILE, configs);

                                            pqzRequest.AddRecord(record);
                                        }
                                        else
                                        {
                                            lock (_reultLock)
                                            {
                                                _deviceConfigurationResult[comp.SelectedCompID].CAStatus = MaintenanceStatus.Fail;
                                                _deviceConfigurationResult[comp.SelectedCompID].CAStatusString = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CAEmptyFile", "CA certificate file is empty");
                                            }
                                            isCertificateNeeded = false;
                                        }
                                    }

                                    // The certificate goes as a Base64 string in an
                                    // UPLOAD_CERTIFICATE_FILE operation.
                                    if (certificateData != null && certificateData.Length > 0)
                                    {
                                        ConfigurationParameterAndValueContainer configs = new ConfigurationParameterAndValueContainer();
                                        string certificateB64 = Convert.ToBase64String(certificateData);
                                        configs.AddParamWithValue(StandardConfigurationEnum.CertificateData, certificateB64);
                                        string certificatePasswordEncrypted = string.Empty;
                                        // When a password key was configured it is sent
                                        // AES-encrypted via EncryptWithOpenSSLAES; otherwise an
                                        // empty password value is sent.
                                        if (isCertificatePassword)
                                        {
                                            certificatePasswordEncrypted = Encryption.EncryptWithOpenSSLAES(certificatePassword);
                                        }
                                        else
                                        {
                                            certificatePassword = string.Empty;
                                        }
                                        configs.AddParamWithValue(StandardConfigurationEnum.CertificatePassword, certificatePasswordEncrypted);
                                        OperationRequestRecord record = new OperationRequestRecord(comp.SelectedCompID, OperationType.UPLOAD_CERTIFICATE_FILE, configs);

                                        pqzRequest.AddRecord(record);
                                    }
                                    else
                                    {
                                        // An empty certificate marks the certificate Fail with a
                                        // translated message and clears isCertificateNeeded, so no
                                        // certificate response record is read below.
                                        lock (_reultLock)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].CertificateStatus = MaintenanceStatus.Fail;
                                            _deviceConfigurationResult[comp.SelectedCompID].CertificateStatusString = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CertificateEmptyFile", "Certificate file is empty");
                                        }
                                        isCertificateNeeded = false;
                                    }

                                    #endregion

                                    HanldeEngineProgressChange(certificateProgress * 0.5);
                                    // A new session is opened for the batch, and the
                                    // three-argument SendRequestToDevice posts it once and returns
                                    // the whole response container.
                                    pqzRequest.SessionID = GetSessionID(currentIp, componentUserName, componentPassword, isSecureCommunication);
                                    pqzResponse = SendRequestToDevice(pqzRequest, currentIp, isSecureCommunication);

                                    // Progress reaches eighty percent of the certificate share
                                    // once the device has answered.
                                    HanldeEngineProgressChange(certificateProgress * 0.8);

                                    FENROBEXRecordBase recordCertificate = null, recordCA = null;

                                    #region Responses Case

                                    // Response records are read by position: with both parts the
                                    // certificate result is read from record 0 and the CA result
                                    // from record 1; with one part it is record 0.
                                    if (isCertificateNeeded && isCANeeded)
                                    {
                                        recordCertificate = pqzResponse.GetRecord(0);
                                        recordCA = pqzResponse.GetRecord(1);
                                    }
                                    else if (isCertificateNeeded)
                                    {
                                        recordCertificate = pqzResponse.GetRecord(0);
                                    }
                                    else if (isCANeeded)
                                    {
                                        recordCA = pqzResponse.GetRecord(0);
                                    }

                                    #endregion

                                    if (isCertificateNeeded)
                                    {
                                        // ParseUploadFileOperation turns each record into a status
                                        // and message, checking per-parameter statuses as well.
                                        Tuple<MaintenanceStatus, string> resultStatus = ParseUploadFileOperation(recordCertificate, true);
                                        lock (_reultLock)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].CertificateStatus = resultStatus.Item1;
                                            _deviceConfigurationResult[comp.SelectedCompID].CertificateStatusString = resultStatus.Item2;
                                        }
                                    }

                                    if (isCANeeded)
                                    {
                                        Tuple<MaintenanceStatus, string> resultStatus = ParseUploadFileOperation(recordCA, true);
                                        lock (_reultLock)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].CAStatus = resultStatus.Item1;
                                            _deviceConfigurationResult[comp.SelectedCompID].CAStatusString = resultStatus.Item2;

                                        }
                                    }

                                    #endregion
                                }
                            }
                            catch (Exception ex)
                            {
                                // On any exception the certificate status takes the inner
                                // exception's message when there is one, while the CA status takes
                                // the outer message.
                                if (isCertificateNeeded)
                                {
                                    lock (_reultLock)
                                    {
                                        _deviceConfigurationResult[comp.SelectedCompID].CertificateStatus = MaintenanceStatus.Fail;
                                        if (ex.InnerException != null)
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].CertificateStatusString = ex.InnerException.Message;
                                        }
                                        else
                                        {
                                            _deviceConfigurationResult[comp.SelectedCompID].CertificateStatusString = ex.Message;
                                        }
                                    }
                                }

                                if (isCANeeded)
                                {
                                    lock (_reultLock)
                                    {
                                        _deviceConfigurationResult[comp.SelectedCompID].CAStatus = MaintenanceStatus.Fail;
                                        _deviceConfigurationResult[comp.SelectedCompID].CAStatusString = ex.Message;
                                    }
                                }
                            }

                            // The full certificate share is reported after the try, so progress
                            // advances even when the step failed.
                            HanldeEngineProgressChange(certificateProgress);
                        }

                        #endregion

                        #region Pure

                        else if (isFirmwareUpgradeNeeded && finish)
                        {
                            try
                            {
                                FetchTypeEnum upgradeType;
                                // Applies to EDECU units whose Pure enablement parses to SFTP; the
                                // component's configuration record from the metadata request is
                                // sent to the server for a VALIDATE_SECURE_COMM check.
                                if ((unitTypeEnum == ComponentUnitTypeEnum.EDECU) && Enum.TryParse(upgradePureEnablment, out upgradeType) && upgradeType == FetchTypeEnum.SFTP)
                                {
                                    FENROBEXResponse pqzResponse;
                                    BaseTask.WriteLog("Pure upgrade has finished. fetching type is SFTP", EventLogEntryType.Warning);
                                    pqzResponse = ValidateConnectionRequest(instantConfigurationRecord.Configuration);
                                    BaseTask.WriteLog("Validating pure connection...", EventLogEntryType.Warning);

                                    if (pqzResponse != null && pqzResponse.RecordsCount > 0)
                                    {
                                        OperationResponseRecord operationRecord = pqzResponse.GetRecord(0) as OperationResponseRecord;
                                        // Only the NO_MATCHING_CERTIFICATE_FOUND_ON_DEVICE answer
                                        // triggers the certificate enforcement; any other answer
                                        // leaves the results as they are.
                                        if (operationRecord != null && operationRecord.Status == PQZStatus.NO_MATCHING_CERTIFICATE_FOUND_ON_DEVICE)
                                        {
                                            BaseTask.WriteLog("pure connection: " + EnumHelper.Description(operationRecord.Status), EventLogEntryType.Warning);

                                            #region Adding appropiate certificates and CA to component - pqz operation request

                                            FENROBEXRequest pqzRequest = new FENROBEXRequest();
                                            string fingerprintsValue;
                                            ConfigurationParameterAndValueContainer enforceConfigurations = new ConfigurationParameterAndValueContainer();
                                            // The client certificate fingerprints from the
                                            // validation answer are preferred; the general
                                            // FingerPrints value is used only when they are
                                            // absent.
                                            if (operationRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.ClientCertificateFingerPrints, out fingerprintsValue))
                                            {
                                                enforceConfigurations.AddParamWithValue(StandardConfigurationEnum.ClientCertificateFingerPrints, fingerprintsValue);
                                            }
                                            else if (operationRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.FingerPrints, out fingerprintsValue))
                                            {
                                                enforceConfigurations.AddParamWithValue(StandardConfigurationEnum.FingerPrints, fingerprintsValue);
                                            }

                                            // The ENFORCE_CERTIFICATE operation is addressed to
                                            // the server (null component ID) and carries the
                                            // chosen fingerprints.
                                            OperationRequestRecord record = new OperationRequestRecord(null, OperationType.ENFORCE_CERTIFICATE, enforceConfigurations);
                                            pqzRequest.AddRecord(record);

                                            FENROBEXResponse pqzResposne = RequestFromServer(pqzRequest);

                                            BaseTask.WriteLog("Adding appropriate certificate to component..", EventLogEntryType.Warning);

                                            if (pqzResposne != null)
                                            {
                                                //Checking pure connection again
                                                pqzResponse = ValidateConnectionRequest(instantConfigurationRecord.Configuration);
                                                BaseTask.WriteLog("Validating pure connection...", EventLogEntryType.Warning);
                                                if (pqzResponse != null && pqzResponse.RecordsCount > 0)
                                                {
                                                    OperationResponseRecord operationRecord2 = pqzResponse.GetRecord(0) as OperationResponseRecord;
                                                    if (operationRecord2 != null)
                                                    {
                                                        BaseTask.WriteLog("Pure connection status " + EnumHelper.Description(operationRecord2.Status), EventLogEntryType.Warning);
                                                        if (operationRecord2.Status != PQZStatus.OK)
                                                        {
                                                            lock (_reultLock)
                                                            {
                                                                _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatus = MaintenanceStatus.Fail;
                                                                _deviceConfigurationResult[comp.SelectedCompID].ConfigurationUpdateStatusString = EnumHelper.Description(operationRecord2.Status);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            #endregion 
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Rethrowing lets the exception escape the task; Task.WaitAll then
                                // throws an AggregateException and Run's outer catch ends the
                                // whole run with errors.
                                throw;
                            }
                        }

                        #endregion
                    }));
                    // Tasks start one after another in this loop and run concurrently on the
                    // thread pool.
                    t.Start();
                    tasks.Add(t);
                }
                #endregion Create Tasks

                // Blocks until every component task ends; an exception that escaped any task is
                // rethrown here as AggregateException.
                Task.WaitAll(tasks.ToArray());

                #endregion Validate Task Can Run

                // A Stop seen after the tasks ends the run before any report is written.
                if (_stopTask)
                {
                    #region HandleCancelled
                    HandleCancelled();
                    return;
                    #endregion HandleCancelled
                }

                #region Prparing Results

                // CreateLayout is set without its own event; listeners see it with the progress
                // event raised right after the report is created.
                _taskState.StateCode = TaskStateCode.CreateLayout;
                // Builds the PDF from _deviceConfigurationResult; a report failure is swallowed
                // inside CreateOutput and returns null, which skips the output block.
                UnitMaintenanceOutput unitMaintenanceOutput = CreateOutput(reportInfo);
                // The last ten percent of the progress bar.
                HanldeEngineProgressChange(10.0);

                #endregion Prparing Results

                #region Handle Output - Report

                #region Create Output

                if (unitMaintenanceOutput != null)
                {
                    string xmlSaveFilesPath = taskConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.BaseDirectoryForOutputFiles);
                    string archiveCompressFilesPath;
                    // Without a custom output path the PDF is moved from the base output directory
                    // into the default folder and the output's path is updated to match.
                    if (!taskConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.OutputCustomPath, out archiveCompressFilesPath))
                    {
                        string outputFullPath = MoveOutputFilesToDefaultFolder(xmlSaveFilesPath, unitMaintenanceOutput.OutputFullName);
                        unitMaintenanceOutput.OutputFullName = outputFullPath;
                    }

                    _outputs.Add(unitMaintenanceOutput);

                    #region Handle option to move file to custom path

                    Guid tempCompPhysicalName = Guid.Empty;
                    uint tempFeeder = 0;
                    // Path codes in a custom output path are resolved against the first selected
                    // component and its feeder; with no components they get Guid.Empty and feeder
                    // 0.
                    if (taskSelectedComponentsAndTags != null && taskSelectedComponentsAndTags.SelectedComponents != null && taskSelectedComponentsAndTags.SelectedComponents.Count() > 0)
                    {
                        tempCompPhysicalName = taskSelectedComponentsAndTags.SelectedComponents.First().SelectedCompID;
                        tempFeeder = taskSelectedComponentsAndTags.SelectedComponents.First().FeederID;
                    }
                    HandleReportMoveFilesToCustomPath(_confAndValContainer, unitMaintenanceOutput, tempCompPhysicalName, string.Empty, tempFeeder);

                    #endregion
                }
                #endregion Create Output

                #region FTP Handling

                try
                {
                    // When FTP destinations are configured the single report file is handed to the
                    // base FTP handler under a random key with an empty name.
                    if (taskConfigurations.Contains(StandardConfigurationEnum.FtpDestinationsArr))
                    {
                        Dictionary<Guid, Tuple<string, List<string>>> result = new Dictionary<Guid, Tuple<string, List<string>>>();
                        result.Add(Guid.NewGuid(), new Tuple<string, List<string>>("", new List<string> { unitMaintenanceOutput.OutputFullName }));
                        HandleFTPOutputRequests(taskConfigurations, result);
                    }
                }
                catch (Exception)
                {
                    // A failure while sending outputs is reported as finished successfully but
                    // failed to save the outputs.
                    _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedSuccessfulyFailToSaveOutputs", "Task finished successfuly fail to save the outputs");
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfullyFailToWriteOutput;
                }

                #endregion FTP Handling

                #endregion Handle Output - Report

                if (_stopTask)
                {
                    #region HandleCancelled
                    HandleCancelled();
                    return;
                    #endregion HandleCancelled
                }

                #region Checking if there are errors in the results

                string errorString = string.Empty; 
                int numOfErrors = 0;

                // Counts failures, Fail or FailToConnect, only for the steps this run requested,
                // collecting each status string on its own line for the task description.
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    if (isFirmwareUpgradeNeeded)
                    {
                        if(item.Value.UpgradeStatus == MaintenanceStatus.FailToConnect || item.Value.UpgradeStatus == MaintenanceStatus.Fail)
                        {
                            numOfErrors++;
                            errorString = errorString + item.Value.UpgradeStatusString + Environment.NewLine;
                        }
                    }
                    if (isConfigurationUpdateNeeded)
                    {
                        if(item.Value.ConfigurationUpdateStatus == MaintenanceStatus.FailToConnect || item.Value.ConfigurationUpdateStatus == MaintenanceStatus.Fail)
                        {
                            numOfErrors++;
                            errorString = errorString + item.Value.ConfigurationUpdateStatusString + Environment.NewLine;
                        }
                    }
                    // Only upgrade, configuration and certificate statuses are counted; CA
                    // statuses do not change the final state.
                    if (isCertificateNeeded)
                    {
                        if(item.Value.CertificateStatus == MaintenanceStatus.FailToConnect || item.Value.CertificateStatus == MaintenanceStatus.Fail)
                        {
                            numOfErrors++;
                            errorString = errorString + item.Value.CertificateStatusString + Environment.NewLine;
                        }
                    }
                }

                #endregion Checking if there are errors in the results

                #region Notifications Mesaage

                // Any counted failure gives FinishedWithErrors with the collected messages as the
                // description; otherwise FinishedSuccessfully.
                if (numOfErrors > 0)
                {
                    _taskState.StateCode = TaskStateCode.FinishedWithErrors;
                    _taskState.Description = errorString;
                }
                else
                {
                    _taskState.StateCode = TaskStateCode.FinishedSuccessfully;
                }

                // Both texts are built from the final state code and _deviceConfigurationResult,
                // so they must be created after the state is decided.
                string notificationsMessageEmail = CreateNotificationMessageEmail(_taskName, "1.0.0.25", TaskTriggerType.Immediate, EnumHelper.Description(_taskState.StateCode), TASK_GROUP, TASK_TYPE, isFirmwareUpgradeNeeded, isConfigurationUpdateNeeded, isCertificateNeeded, isCANeeded);
                string notificationsMessageSMS = CreateNotificationMessageSMS(_taskName, "1.0.0.25", TaskTriggerType.Immediate, EnumHelper.Description(_taskState.StateCode), TASK_GROUP, TASK_TYPE, isFirmwareUpgradeNeeded, isConfigurationUpdateNeeded, isCertificateNeeded, isCANeeded);

                _taskState.EmailNotificationMessage = notificationsMessageEmail;
                _taskState.SMSNotificationMessage = notificationsMessageSMS;

                ConfigurationParameterAndValueContainer paramsContainer = new ConfigurationParameterAndValueContainer();

                string createdTaskResult = string.Empty;
                // Builds "id%value" pairs joined by '@': a failed upgrade contributes its message,
                // every other component its status name, e.g. "<id1>%NotNeeded@<id2>%Failed to
                // upgrade firmware after 8 attempts".
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    if (item.Value.UpgradeStatus == MaintenanceStatus.Fail)
                    {
                        createdTaskResult += item.Key.ToString() + "%" + item.Value.UpgradeStatusString;
                    }
                    else
                    {
                        createdTaskResult += item.Key.ToString() + "%" + item.Value.UpgradeStatus.ToString();
                    }

                    createdTaskResult += "@";
                }

                if (!string.IsNullOrEmpty(createdTaskResult))
                {
                    // Drops the trailing '@'; with no components nothing is added to the
                    // container.
                    createdTaskResult = createdTaskResult.Remove(createdTaskResult.Length - 1, 1);
                    paramsContainer.AddParamWithValue(StandardConfigurationEnum.UnitMaintenanceResult, createdTaskResult);
                }

                // The result string travels to listeners in AdditionalData as serialized PQZ XML.
                _taskState.AdditionalData = PQZxmlWriter.WriteParameterAndValueContainer(paramsContainer, false, true, null);

                #endregion Notifications Mesaage

                // A late Stop still reports Cancelled, replacing the computed result.
                if (_stopTask)
                {
                    #region HandleCancelled
                    HandleCancelled();
                    return;
                    #endregion HandleCancelled
                }
            }
            catch (Exception exc)
            {
                #region Handle Exception

                // HandleException publishes "Fail to run task : " plus the message, then the
                // description is replaced with the generic text that the final event below
                // carries.
                HandleException(exc.Message);
                _taskState.StateCode = TaskStateCode.FinishedWithErrors;
                _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedWithErrors", "Task finished with errors");

                #endregion Handle Exception
            }
            // The closing event is raised on the success and error paths; every cancelled path
            // returns earlier after HandleCancelled raised its own event.
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Moves the report file from _tempDirectory into the configured custom output path, if
        /// any, and updates report.OutputFullName so later steps see the new location; without a
        /// custom path it does nothing.
        /// </summary>
        protected void HandleReportMoveFilesToCustomPath(ConfigurationParameterAndValueContainer taskConfiguration, UnitMaintenanceOutput report, Guid compPhysicalName, string componentVirtualName, uint feederID = 0)
        {
            #region Override Path If Needed
            string customOutputPath = null;
            if (taskConfiguration != null && taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.OutputCustomPath, out customOutputPath))
            {
                // A path containing the base class's path code separator is expanded per component
                // by BuildSpecialPath before the move.
                if (customOutputPath.Contains(PATH_CODE_SEPERATOR_CHARACTER))
                {
                    #region In case custom path contains path codes build special path and move file to new location
                    
                    string customComponentVirtualName = string.IsNullOrEmpty(componentVirtualName) ? string.Empty : componentVirtualName;

                    //Creates file data directory and move the file (overrides existing)
                    string reportFileName = Path.GetFileName(report.OutputFullName);

                    // The physical name comes from the argument, or from the first related
                    // component when the argument is Guid.Empty.
                    Guid componentPhysicalName = compPhysicalName != Guid.Empty ? compPhysicalName : report.RelatedComponents.FirstOrDefault();
                    string unitType;
                    string feederName;
                    // Run always passes an empty virtual name, so the component's name, unit type
                    // and feeder name are always fetched from the server in that case.
                    if(compPhysicalName == Guid.Empty || string.IsNullOrEmpty(componentVirtualName))
                    {
                        GetReportConfigurations(componentPhysicalName, feederID, out customComponentVirtualName, out unitType, out feederName);
                    }
                    // BuildSpecialPath turns the coded path into a real directory using the
                    // component ID and virtual name.
                    string reportFileDataDirectory = BuildSpecialPath(customOutputPath, componentPhysicalName.ToString(), customComponentVirtualName, "\\", false);

                    //Make sure the directory was created and if not create just the data directory
                    if (!Directory.Exists(reportFileDataDirectory))
                    {
                        Directory.CreateDirectory(reportFileDataDirectory);
                    }

                    //Get full path/workspace
                    reportFileDataDirectory = Path.Combine(reportFileDataDirectory, reportFileName);

                    //Adjust new report file name to latest name (Prevent overrdie files)
                    reportFileDataDirectory = GetNextFileFullName(reportFileDataDirectory);

                    //Move the file to the new custom path
                    File.Move(Path.Combine(_tempDirectory, reportFileName), reportFileDataDirectory);

                    //Make sure the output full path matches the new path creates.
                    report.OutputFullName = reportFileDataDirectory;
                    #endregion
                }
                else
                {
                    #region In case should save to custom location move the file from temp folder to the custom path of report and update the Output Full Name.

                    // A plain custom path is created if needed and the file is moved into it under
                    // the next free name.
                    if (!Directory.Exists(customOutputPath))
                    {
                        Directory.CreateDirectory(customOutputPath);
                    }

                    string reportFileName = Path.GetFileName(report.OutputFullName);
                    string reportFileDataDirectory = customOutputPath;

                    //Get full path/workspace
                    reportFileDataDirectory = Path.Combine(reportFileDataDirectory, reportFileName);

                    //Adjust new report file name to latest name (Prevent overrdie files)
                    reportFileDataDirectory = GetNextFileFullName(reportFileDataDirectory);

                    //Move the file to the new custom path
                    File.Move(Path.Combine(_tempDirectory, reportFileName), reportFileDataDirectory);

                    //Make sure the output full path matches the new path creates.
                    report.OutputFullName = reportFileDataDirectory;

                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// Reads a component's name, unit type and feeder name through the synchronous XML
        /// delegate, which is a separate route from the binary path RequestFromServer uses.
        /// </summary>
        protected void GetReportConfigurations(Guid componentPhysicalName, uint feederID, out string componentVirualName, out string componentUnitType, out string feederName)
        {
            //Get component virtual name
            List<ConfigurationParameterBase> list = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase configuration = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            list.Add(configuration);
            configuration = new StandardConfiguration(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE, FENROBEXType.STRING);
            list.Add(configuration);
            // The feeder name parameter is tied to the given feeder ID; the same object is used
            // again for the lookup at the end.
            configuration = new NetworkFeederConfiguration(StandardConfigurationEnum.FeederName, FENROBEXType.STRING, feederID, false);
            list.Add(configuration);
            GetInstantConfigurationRecord confRecord = new GetInstantConfigurationRecord(componentPhysicalName, list);
            FENROBEXRequest pqzRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            pqzRequest.AddRecord(confRecord);
            string xmlRequest = PQZxmlWriter.WriteMessage(pqzRequest, true, null);
            
            InstantConfigurationRecord instantConfigurationRecord = PQZxmlReader.ReadMessage(_xmlRequest(xmlRequest), null).GetRecord(0) as InstantConfigurationRecord;

            // Name and unit type use GetConfigurationValue, while the feeder name falls back to
            // the feeder ID as text, e.g. feeder 3 becomes "3".
            componentVirualName = instantConfigurationRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME);
            componentUnitType = instantConfigurationRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE);
            if (!instantConfigurationRecord.Configuration.TryGetConfigurationValue(configuration, out feederName))
            {
                feederName = feederID.ToString();
            }
        }

        #endregion Run
        
        #region Help Methods
        /// <summary>
        /// Walks down to the innermost exception and returns its message; a DNS failure text ("The
        /// remote name could not be resolved") is replaced by the translated "Fail to connect the
        /// device".
        /// </summary>
        private string GetExceptionMessage(Exception ex)
        {
            if (ex.InnerException == null)
            {
                if(ex.Message.Contains("The remote name could not be resolved"))
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CONNECT_DEVICE", "Fail to connect the device");
                }
                else
                {
                    return ex.Message;
                }
            }   
            else
            {
                return GetExceptionMessage(ex.InnerException);
            }
        }

        /// <summary>
        /// Writes SecureCommunication = "Https" for the component on the server via a
        /// SetInstantConfigurationRecord; the caller updates its own local flag separately.
        /// </summary>
        private void ChangeSecureCommunicationInComponent(ComponentMeasurementPoint comp)
        {
            Guid guid = comp.SelectedCompID;
            ConfigurationParameterAndValueContainer paramsContainer = new ConfigurationParameterAndValueContainer();
            paramsContainer.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.SecureCommunication, new FENROBEXValue<string>(FetchTypeEnum.Https.ToString(), FENROBEXType.STRING)));
            SetInstantConfigurationRecord setInstantConfigurationRecord = new SetInstantConfigurationRecord(guid, paramsContainer);
            FENROBEXRequest pqzRequest = new FENROBEXRequest();
            pqzRequest.AddRecord(setInstantConfigurationRecord);

            RequestFromServer(pqzRequest);
        }

        /// <summary>
        /// Turns one device response record into a status and message: an ErrorRecord fails with
        /// its status description; an OperationResponseRecord fails unless its status is OK; any
        /// other record type fails with an empty message and a log entry.
        /// </summary>
        private Tuple<MaintenanceStatus, string> ParseUploadFileOperation(FENROBEXRecordBase rec, bool isCertificate = false)
        {
            string retMsg = string.Empty;
            MaintenanceStatus status = MaintenanceStatus.Success;

            if (rec is ErrorRecord)
            {
                status = MaintenanceStatus.Fail;
                retMsg = EnumHelper.Description((rec as ErrorRecord).Status);
            }
            else if (rec is OperationResponseRecord)
            {
                OperationResponseRecord operationRecord = (rec as OperationResponseRecord);
                if (operationRecord.Status == PQZStatus.OK)
                {
                    status = MaintenanceStatus.Success;

                    // With isCertificate true, an OK operation still fails if any parameter status
                    // is not OK; the first such status other than the converting-pair code sets
                    // the message ("Unit problem" for NEED_TO_CHECK_UNIT_WHETHER_EXIST) and stops
                    // the scan.
                    if (isCertificate)
                    { 
                        foreach (ConfigurationParameterAndValue conf in operationRecord.OperationConfigurationResult)
                        {
                            if ((int)conf.Status == DEVICE_PROBLEM_CONVERTING_CA_PAIR_STATUS)
                            {
                                status = MaintenanceStatus.Fail;                              
                            }

                            if(conf.Status != PQZStatus.OK && (int)conf.Status != DEVICE_PROBLEM_CONVERTING_CA_PAIR_STATUS)
                            {                            
                                status = MaintenanceStatus.Fail;
                                if(conf.Status == PQZStatus.NEED_TO_CHECK_UNIT_WHETHER_EXIST)
                                {
                                    retMsg = "Unit problem";
                                    break;
                                }
                                else
                                {
                                    retMsg = EnumHelper.Description(conf.Status);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    status = MaintenanceStatus.Fail;
                    retMsg = EnumHelper.Description(operationRecord.Status);
                }
            }
            else
            {
                status = MaintenanceStatus.Fail;
                BaseTask.WriteLog(String.Format("Invalid record type: Expected Operation record , arrived {0}", rec.GetType()), EventLogEntryType.Error);
            }

            return new Tuple<MaintenanceStatus, string>(status, retMsg);
        }
        #endregion 

        #region Start/ Stop/ Suspend

        /// <summary>
        /// Runs the whole task on a LongRunning task so the caller is not blocked; exceptions from
        /// Run are not observed by the caller.
        /// </summary>
        public void RunAsync(string xmlConfiguration)
        {
            Task.Factory.StartNew(() => 
            { 
                Run(xmlConfiguration); 
                return;
                
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Sets the stop flag first, then wakes every sleeping component task so each one sees the
        /// flag at its next check instead of waiting out its timeout.
        /// </summary>
        public IOperationStatus Stop()
        {
            _stopTask = true;

            // The lock matches the one each task takes when it adds its event, so no event is
            // added while the list is being walked.
            lock (_reultLock)
            {
                foreach(ManualResetEvent mre in _waitForFileToBeLoadList)
                {
                    mre.Set();
                }
            }

            return new OperationStatus("", OperationCode.Successfull);
        }

        /// <summary>
        /// Checks that FormatType, ComponentsSelected and ComponentsSorted are present; each
        /// missing key overwrites the previous one, so with FormatType and ComponentsSorted both
        /// missing the message names only ComponentsSorted.
        /// </summary>
        public IOperationStatus Validate(string xmlConfiguration)
        {
            ConfigurationParameterAndValueContainer taskConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration, null);
            string errorSring = string.Empty;
            if (!taskConfigurations.Contains(StandardConfigurationEnum.FormatType))
            {
                errorSring = StandardConfigurationEnum.FormatType.ToString();
            }
            if (!taskConfigurations.Contains(StandardConfigurationEnum.ComponentsSelected))
            {
                errorSring = StandardConfigurationEnum.ComponentsSelected.ToString();
            }
            if (!taskConfigurations.Contains(StandardConfigurationEnum.ComponentsSorted))
            {
                errorSring = StandardConfigurationEnum.ComponentsSorted.ToString();
            }
            if (!string.IsNullOrEmpty(errorSring))
            {
                return new OperationStatus((TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Missing", "Missing : ") + errorSring), OperationCode.Failed);
            }
            return new OperationStatus("", OperationCode.Successfull);
        }
        #endregion

        #region Helper methods

        #region Notifications and email

        /// <summary>
        /// Plain-text summary for the base class; components are numbered from 0, e.g. "0) first"
        /// then "1) second".
        /// </summary>
        protected override string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName,
            string addonVersion, string taskTriggerType, string taskStatus)
        {
            StringBuilder notificationMessage = new StringBuilder();
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
            notificationMessage.AppendLine("");
            if (componentsNames != null && componentsNames.Count > 0)
            {
                notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName", "Component name: "));
                for (int i = 0; i < componentsNames.Count; i++)
                {
                    notificationMessage.AppendLine(i + ") " + componentsNames[i]);
                }
                notificationMessage.AppendLine("");
            }
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name: ") + taskName);
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group: ") + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_Export", TASK_GROUP));
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task Type: ") + TranslationManager.Instance.TranslateOrSetDefault("ExportComtradeTask_ExportComtradeTask_Comtrade", TASK_TYPE));
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddonVersion", "Add-On version: ") + addonVersion);
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type: ") + taskTriggerType);
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result: ") + taskStatus);
            notificationMessage.AppendLine("");

            return notificationMessage.ToString();
        }

        /// <summary>
        /// HTML email body: the translated summary title, a '$', then a left-to-right paragraph
        /// with task details and one block per requested step listing each component's status
        /// description.
        /// </summary>
        private string CreateNotificationMessageEmail(string taskName, string addonVersion, TaskTriggerType taskTriggerType, string taskStatus, string taskGroup, string taskType, bool isUpgradeNeeded, bool isConfUpdateNeeded, bool isCertificateUploadNeeded, bool isCAUploadNeeded)
        {
            string mailMessage = string.Empty;            
            mailMessage += TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary");
            mailMessage += "$";
            mailMessage += "<p DIR=\"LTR\">";

            mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": </b>" + taskName + "</div>";
            mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": </b>" + taskGroup + "</div>";
            mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": </b>" + taskType + "</div>";
            mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": </b>" + addonVersion + "</div>";
            mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type") + ": </b>" + EnumHelper.Description(taskTriggerType) + "</div>";
            mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result") + ": </b>" + taskStatus + "</div>";


            mailMessage += "<td>&nbsp;</td>";

            // Each section lists every component from _deviceConfigurationResult, including ones
            // where the step was not needed or not reached.
            if (isUpgradeNeeded)
            {
                mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_FIRMWARE_UPGRADE_RESULT", "Firmware Upgrade Result") + ":</b></div>";
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    mailMessage += "<div>" + item.Value.CompName + " - " + EnumHelper.Description(item.Value.UpgradeStatus) + "</div>";
                }

                mailMessage += "<td>&nbsp;</td>";
            }

            if (isConfUpdateNeeded)
            {
                mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_CONFIGURATION_UPDATE_RESULT", "Configuration update Result") + ":</b></div>";
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                   mailMessage += "<div>" + item.Value.CompName + " - " + EnumHelper.Description(item.Value.ConfigurationUpdateStatus) + "</div>";
                }

                mailMessage += "<td>&nbsp;</td>";
            }

            if (isCertificateUploadNeeded)
            {
                mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_CERTIFICATE_UPLOAD_RESULT", "Certificate Upload Result") + ":</b></div>";
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    mailMessage += "<div>" + item.Value.CompName + " - " + EnumHelper.Description(item.Value.CertificateStatus) + "</div>";
                }

                mailMessage += "<td>&nbsp;</td>";
            }

            if (isCAUploadNeeded)
            {
                mailMessage += "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_CA_UPLOAD_RESULT", "CA Certificate Upload Result") + ":</b></div>";
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    mailMessage += "<div>" + item.Value.CompName + " - " + EnumHelper.Description(item.Value.CAStatus) + "</div>";
                }

                mailMessage += "<td>&nbsp;</td>";
            }

            mailMessage += "<div><b>- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -</b></div>";
            mailMessage += "</p>";
            return mailMessage;
        }

        /// <summary>
        /// Plain-text variant of the email content with the same sections and order, plus a blank
        /// line after every component entry.
        /// </summary>
        private string CreateNotificationMessageSMS(string taskName, string addonVersion, TaskTriggerType taskTriggerType, string taskStatus, string taskGroup, string taskType, bool isUpgradeNeeded, bool isConfUpdateNeeded, bool isCertificateUploadNeeded, bool isCAUploadNeeded)
        {
            StringBuilder notificationMessage = new StringBuilder();

            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
            notificationMessage.AppendLine("");

            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName", "Task name") + ": " + taskName);
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": " + taskGroup);
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": " + taskType);
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": " + addonVersion);
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TriggerType", "Trigger type") + ": " + EnumHelper.Description(taskTriggerType));
            notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskResult", "Task result") + ": " + taskStatus);
            notificationMessage.AppendLine("");

            if (isUpgradeNeeded)
            {
                notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_FIRMWARE_UPGRADE_RESULT", "Firmware Upgrade Result") + ":");
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    notificationMessage.AppendLine(item.Value.CompName + " - " + EnumHelper.Description(item.Value.UpgradeStatus));
                    notificationMessage.AppendLine("");
                }
                notificationMessage.AppendLine("");
            }

            if (isConfUpdateNeeded)
            {
                notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_CONFIGURATION_UPDATE_RESULT", "Configuration update Result") + ":");
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    notificationMessage.AppendLine(item.Value.CompName + " - " + EnumHelper.Description(item.Value.ConfigurationUpdateStatus));
                    notificationMessage.AppendLine("");

                }
                notificationMessage.AppendLine("");
            }

            if (isCertificateUploadNeeded)
            {
                notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_CERTIFICATE_UPLOAD_RESULT", "Certificate Upload Result") + ":");
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    notificationMessage.AppendLine(item.Value.CompName + " - " + EnumHelper.Description(item.Value.CertificateStatus));
                    notificationMessage.AppendLine("");
                }
                notificationMessage.AppendLine("");
            }

            if (isCAUploadNeeded)
            {
                notificationMessage.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_CA_UPLOAD_RESULT", "CA Certificate Upload Result") + ":");
                foreach (KeyValuePair<Guid, UpgradeAndUpdateReportObject> item in _deviceConfigurationResult)
                {
                    notificationMessage.AppendLine(item.Value.CompName + " - " + EnumHelper.Description(item.Value.CAStatus));
                    notificationMessage.AppendLine("");
                }
                notificationMessage.AppendLine("");
            }

            notificationMessage.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -");

            return notificationMessage.ToString();
        }
        #endregion
        
        #region G4 Methods

        /// <summary>
        /// Get G4 device (NUC or DECU) configuration file via FTP based on Name, UserName and Password
        /// </summary>
        /// <param name="UserName">The user name</param>
        /// <param name="Password">The password</param>
        /// <param name="URL">The URL</param>
        /// <param name="enableSSL">Indicator if to do SSL encrytpion</param>
        /// <returns>The latest configuration file as an XML document</returns>
        private XmlDocument GetLastConfiguration(string UserName, string Password, string URL, bool enableSSL)
        {
            // Lists G4_CONFIGURATION_DIRECTORY over FTP or FTPS and returns the file with the
            // highest numeric suffix as XML; a listing failure propagates unchanged because it
            // happens before the try.
            URL = (FTP_PREFIX + URL);
            List<FileMetadata> folderList = FTPClient.List(UserName, Password, URL, G4_CONFIGURATION_DIRECTORY, true, true, enableSSL, 30);
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                string wantedFile = "";
                int wantedIndex = -1;
                foreach (FileMetadata file in folderList)
                {
                    if (file.FileType == FileType.File)
                    {
                        // Only ".cnfg" and "._cnfg" files count; for example "unit_12.cnfg" yields
                        // index 12, and "unit_7._cnfg" first loses the underscore after the dot to
                        // become "unit_7.cnfg", yielding 7.
                        if (file.FileName.ToLower().EndsWith(".cnfg") 
                            || file.FileName.ToLower().EndsWith("._cnfg"))
                        {
                            string fileToCheck = file.FileName.ToLower();
                            if (fileToCheck.Contains("._cnfg"))
                            {
                                fileToCheck = fileToCheck.Remove(fileToCheck.IndexOf("._cnfg") + 1 , 1);
                            }
                            string[] splitedString = fileToCheck.Split('_');
                            string lastPartOfString = splitedString[splitedString.Length - 1];
                            int nextCharIndex = lastPartOfString.IndexOf(".");
                            int indexNumber;
                            // A suffix that is not an integer, such as "unit.cnfg" with no
                            // underscore, is skipped; on equal indexes the first file listed wins.
                            if (int.TryParse(lastPartOfString.Substring(0, nextCharIndex), out indexNumber))
                            {
                                if (indexNumber > wantedIndex)
                                {
                                    wantedFile = file.FileName;
                                    wantedIndex = indexNumber;
                                }
                            }
                        }
                    }
                }

                byte[] fileData = null;
                if (!wantedFile.Equals(""))
                {
                    fileData = FTPClient.Download(UserName, Password, URL, G4_CONFIGURATION_DIRECTORY, wantedFile, true, true, enableSSL);
                }

                // If no file qualified, fileData is null and GetString throws; that and any
                // download or XML error are all reported as "Fail to read G4 configuration file".
                string dataString = Encoding.UTF8.GetString(fileData);

                xmlDocument.LoadXml(dataString);
            }
            catch (Exception)
            {
                throw new Exception("Fail to read G4 configuration file");
            }

            return xmlDocument;
        }

        #endregion

        #region Events Methods

        /// <summary>
        /// Sends a VALIDATE_SECURE_COMM operation with the component's configuration to the server,
        /// not the device, and returns the server's response.
        /// </summary>
        FENROBEXResponse ValidateConnectionRequest(ConfigurationParameterAndValueContainer configurations)
        {
            FENROBEXRequest pqzRequest = new FENROBEXRequest();

            OperationType type = OperationType.VALIDATE_SECURE_COMM;
            OperationRequestRecord operationRecord = new OperationRequestRecord(null, type, configurations);
            pqzRequest.AddRecord(operationRecord);
            FENROBEXResponse pqzResponse = RequestFromServer(pqzRequest);

            return pqzResponse;
        }

        #endregion



        #region EventsData Default Use Required Functions

        protected override string GetTaskGroup()
        {
            return TASK_GROUP;
        }

        protected override string GetTaskType()
        {
            return TASK_TYPE;
        }

        /// <summary>
        /// Publishes FinishedWithErrors with "Fail to run task : " plus the message; callers may
        /// overwrite the description afterwards.
        /// </summary>
        protected override void HandleException(string exceptionMessage)
        {
            _taskState.StateCode = TaskStateCode.FinishedWithErrors;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FailToRunTask", "Fail to run task : ") + exceptionMessage;

            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Progress is cumulative: each call adds its amount and the total is clamped at 100, e.g.
        /// 95 plus 10 is stored as 100.
        /// </summary>
        protected override void HanldeEngineProgressChange(double engineProgress)
        {
            _taskState.Progress += engineProgress;
            if (_taskState.Progress > 100.0)
            {
                _taskState.Progress = 100.0;
            }
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        ///  Request BINARY stuff
        /// </summary>
        protected override FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {
            // Serializes the request with the binary writer, sends it through the injected binary
            // delegate and parses the reply; a reply that is not a FENROBEXResponse comes back as
            // null.
            try
            {
                byte[] dataToSend = PQZBinaryWriter.WriteMessage(request, null);
                byte[] response = _binaryRequest(dataToSend);
                return PQZBinaryReader.ReadMessage(response, null) as FENROBEXResponse;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Every server request in this class goes through the binary path.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return RequestBinaryFromServer(request);
        }
        #endregion

        #region CreateOutput

        /// <summary>
        /// Cancellation fills the progress bar to 100 so listeners see the task as ended.
        /// </summary>
        protected void HandleCancelled()
        {
            _taskState.StateCode = TaskStateCode.Cancelled;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
            _taskState.Progress = 100.0;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Writes the PDF report into _outputDirectory and returns its output, or null if building
        /// or exporting the report throws.
        /// </summary>
        private UnitMaintenanceOutput CreateOutput(ReportInfo reportInfo)
        {
            UnitMaintenanceOutput reportOutput = null;
            // The name is the task name plus a local time stamp in dd_MM_yy__HH_mm_ss form and
            // ".pdf"; disallowed characters become '_' and apostrophes are removed.
            string reportFileName = _taskName + "_" + DateTime.Now.ToString("dd_MM_yy__HH_mm_ss") + ".pdf";
            foreach (char specialChar in _specialCharNotAllowed)
            {
                reportFileName = reportFileName.Replace(specialChar, '_');
            }
            reportFileName = reportFileName.Replace("'", String.Empty);
            string reportFullName = Path.Combine(_outputDirectory, reportFileName);
            // Steps to the next candidate name until no file of that name exists.
            while (File.Exists(reportFullName))
            {
                reportFullName = GetNextFileFullName(reportFullName);
            }

            try
            {
                var report = CreateReport(reportInfo);
                var output = new UnitMaintenanceOutput(Guid.Empty, reportFullName, "pdf");

                report.ExportToPdf(output.OutputFullName);
                reportOutput = output;
            }
            catch (Exception ex)
            {
                // The exception goes to an ErrorReport and the method returns null, so Run skips
                // adding an output.
                ErrorReport errorReport = new ErrorReport();
                errorReport.SetError(ex);
            }

            return reportOutput;
        }

        private XtraReport CreateReport(ReportInfo reportInfo)
        {
            return new UnitMaintenanceXtraReport(_deviceConfigurationResult, reportInfo);
        }

        /// <summary>
        /// Picks where the expected version comes from: the image bytes for NCU and DECU, the file
        /// name for the E unit types, and an empty Version for every other type.
        /// </summary>
        private Version GetNewFirmwareVersion(ComponentUnitTypeEnum unitType, byte[] upgradeData, string fileName)
        {
            Version version = new Version();
            switch (unitType)
            {
                case ComponentUnitTypeEnum.NCU:
                case ComponentUnitTypeEnum.DECU:
                    {
                        return GetVersionFromG4Firmware(upgradeData);
                    }
                case ComponentUnitTypeEnum.EDECU:
                case ComponentUnitTypeEnum.ESNIFFER:
                case ComponentUnitTypeEnum.EFlorence92:
                case ComponentUnitTypeEnum.EFlorence92LV:
                    {
                        return GetVersionFromG5Firmware(upgradeData, fileName);
                    }
                default:
                    {
                        return version;
                    }
            }
        }

        /// <summary>
        /// Widens each byte to a char, finds the marker text and reads the ten characters that
        /// start eight positions after it as a version; a trailing '\0' as the tenth character is
        /// dropped.
        /// </summary>
        private Version GetVersionFromG4Firmware(byte[] upgradeData)
        {
            Version version = new Version();
            try
            {
                string dataString = BitConverter.ToString(upgradeData);

                char[] charArray = new char[upgradeData.Length];
                Array.Copy(upgradeData, charArray, charArray.Length);
                string content = new string(charArray);

                int index = content.IndexOf("PQ4xx");
                string upgradeVersion = content.Substring(index + 8, 10);
                if (upgradeVersion[9] == 0)
                {
                    upgradeVersion = upgradeVersion.Substring(0, 9);
                }

                version = new Version(upgradeVersion);
            }
            catch (Exception ex)
            {
                // A failed parse publishes FinishedWithErrors through HandleException and returns
                // an empty Version, which never equals a running version, so the upgrade proceeds
                // and polling will not confirm it.
                HandleException(ex.Message);
                _taskState.StateCode = TaskStateCode.FinishedWithErrors;
                _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedWithErrors", "Task finished with errors");
            }

            return version;
        }

        /// <summary>
        /// Reads the version from the file name: for "card_U1.2.3.bin" the text between "_U" and
        /// the extension gives 1.2.3; without "_U" the last underscore part of the name minus its
        /// extension is used, e.g. "card_1.2.3.bin" also gives 1.2.3.
        /// </summary>
        private Version GetVersionFromG5Firmware(byte[] fileData, string fileName)
        {
            Dictionary<string, byte[]> zipTable = new Dictionary<string, byte[]>();


            FileInfo fileInfo = new FileInfo(fileName);
            string name = fileInfo.Name;

            int indexOfUVersion = name.IndexOf("_U");

            if (indexOfUVersion != -1)
            {
                int indexOfExtention = name.IndexOf(fileInfo.Extension);
                return new Version(name.Substring(indexOfUVersion + 2, indexOfExtention - indexOfUVersion - 2));
            }
            else
            {
                string[] names = fileName.Split('_');
                string cardFwName = names[names.Length - 1];
                int indextension = cardFwName.IndexOf(fileInfo.Extension);
                if (indextension != -1)
                {
                    cardFwName = cardFwName.Remove(indextension, cardFwName.Length - indextension);
                }

                return new Version(cardFwName);
            }
        }

        /// <summary>
        /// Get component version according UPGRADE IP, UPGRADE UserName & UPGRADE Password
        /// </summary>
        /// <param name="upgradeIp">The upgrade IP of the component</param>
        /// <param name="upgradeUserName">The upgrade user name</param>
        /// <param name="upgradePassword">The upgrade password</param>
        /// <param name="fetchingType">Fetching type</param>
        /// <returns>The component version</returns>
        private Version GetComponentVersion(string upgradeIp, string upgradeUserName, string upgradePassword, FetchTypeEnum fetchingType)
        {
            XmlDocument fileConfiguration = GetLastConfiguration(upgradeUserName, upgradePassword, upgradeIp, fetchingType == FetchTypeEnum.FTPS);
            return GetConfigurationVersion(fileConfiguration);
        }

        /// <summary>
        /// Gets the configuration version
        /// </summary>
        /// <param name="Configuration">XML Document of the configuration.</param>
        /// <returns>The configuration version</returns>
        private Version GetConfigurationVersion(XmlDocument Configuration)
        {
            XmlReader xmlReader = XmlReader.Create(new System.IO.StringReader(Configuration.InnerXml));
            string version = string.Empty;
            bool gotVersion = false;
            while (xmlReader.Read() && !gotVersion)
            {
                string attribute = xmlReader.GetAttribute("NID");
                if (!string.IsNullOrEmpty(attribute) && attribute.Equals("17"))
                {
                    xmlReader.Read();
                    version = xmlReader.Value;
                    gotVersion = true;
                }
            }
            return new Version(version);
        }

        /// <summary>
        /// Asks the device for PQVersion inside the given session; a reply that is not an
        /// InstantConfigurationRecord throws, while a missing or unparsable value returns 1.0.0.0.
        /// </summary>
        private Version GetConfigurationVersionPQZ(string IP, string userName, string passowrd, bool isSecureCommunication, ref Guid sessionID, out bool isNeedToEnableSecureCommunication)
        {
            FENROBEXRequest pqzRequest = new FENROBEXRequest(Guid.NewGuid(), sessionID);
            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>();
            confList.Add(new StandardConfiguration(StandardConfigurationEnum.PQVersion, FENROBEXType.STRING));
            GetInstantConfigurationRecord confRecord = new GetInstantConfigurationRecord(null, confList);
            pqzRequest.AddRecord(confRecord);

            // The session ID is passed by reference, so an expired session renewed inside
            // SendRequestToDevice is visible to the caller afterwards.
            InstantConfigurationRecord instantConfigurationRecord = SendRequestToDevice(pqzRequest, IP, userName, passowrd, isSecureCommunication, ref sessionID, out isNeedToEnableSecureCommunication) as InstantConfigurationRecord;
            if (instantConfigurationRecord == null)
            {
                throw new Exception("Fail to get version from device");
            }
            else
            {
                string confValue;
                try
                {
                    instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PQVersion, out confValue);
                    return new Version(confValue);
                }
                catch (Exception)
                {
                    return new Version(1, 0, 0, 0);
                }
            }
        }
        #endregion

        #region Device related methods

        /// <summary>
        /// Posts raw request XML to the device and returns the response text: the preferred scheme
        /// first, HTTPS again if the answer is empty, and on an exception the opposite scheme; if
        /// the fallback also fails the first exception is rethrown wrapped.
        /// </summary>
        private string SendRequestToDevice(string requestXML, string IP, string userName, string password, bool isSecureCommunication, ref Guid sessionID, out bool isNeedToEnableSecureCommunication)
        {
            isNeedToEnableSecureCommunication = false;
            if (_protocolMap == null)
            {
                LoadPQZMap();
            }
            int counter = 0;

            bool stillNeedToSendRequest = true;
            string response = string.Empty;
            while (stillNeedToSendRequest && counter < MAX_ATTEMPT_TO_OPEN_SESSION)
            {
                try
                {

                    using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                    {
                        // The forty-second timeout is set first and then replaced by one minute
                        // before the upload.
                        webCl.Timeout = REQUEST_TIMEOUT;
                        // These ServicePointManager values are process-wide and are set again on
                        // every request.
                        ServicePointManager.Expect100Continue = false;
                        ServicePointManager.DefaultConnectionLimit = 100;
                        ServicePointManager.MaxServicePointIdleTime = 5000;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        webCl.Headers["Content-Type"] = "text/plain";
                        webCl.Encoding = Encoding.UTF8;

                        string urlPattern = string.Empty;
                        if (isSecureCommunication)
                        {
                            urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                        }
                        else
                        {
                            urlPattern = string.Format(XML_URL_PATTERN_HTTP, IP);
                        }
                        Uri uri = new Uri(urlPattern);
                        webCl.Timeout = TimeSpan.FromMinutes(1);
                        response = webCl.UploadString(uri, requestXML);
                    }

                    if (string.IsNullOrEmpty(response))
                    {
                        using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                        {
                            webCl.Timeout = REQUEST_TIMEOUT;
                            ServicePointManager.Expect100Continue = false;
                            ServicePointManager.DefaultConnectionLimit = 100;
                            ServicePointManager.MaxServicePointIdleTime = 5000;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            webCl.Headers["Content-Type"] = "text/plain";
                            webCl.Encoding = Encoding.UTF8;

                            string urlPattern = string.Empty;
                            urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                            Uri uri = new Uri(urlPattern);
                            webCl.Timeout = TimeSpan.FromMinutes(1);
                            response = webCl.UploadString(uri, requestXML);

                            // Getting an answer only over HTTPS tells the caller to switch the
                            // component to secure communication.
                            isNeedToEnableSecureCommunication = true;
                        }
                    }
                    stillNeedToSendRequest = false;
                }
                catch (Exception ex)
                {
                    //retry with https
                    try
                    {
                        using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                        {
                            webCl.Timeout = REQUEST_TIMEOUT;
                            ServicePointManager.Expect100Continue = false;
                            ServicePointManager.DefaultConnectionLimit = 100;
                            ServicePointManager.MaxServicePointIdleTime = 5000;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            webCl.Headers["Content-Type"] = "text/plain";
                            webCl.Encoding = Encoding.UTF8;

                            string urlPattern = string.Empty;
                            if (!isSecureCommunication)
                            {
                                urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                            }
                            else
                            {
                                urlPattern = string.Format(XML_URL_PATTERN_HTTP, IP);
                            }
                            Uri uri = new Uri(urlPattern);
                            webCl.Timeout = TimeSpan.FromMinutes(1);
                            response = webCl.UploadString(uri, requestXML);

                            // The flag is raised only when the fallback moved from HTTP to HTTPS;
                            // falling back from HTTPS to HTTP leaves it false.
                            if (!isSecureCommunication)
                            {
                                isNeedToEnableSecureCommunication = true;
                            }
                        }
                        stillNeedToSendRequest = false;
                    }
                    catch (Exception)
                    {
                        throw new Exception("WebClient Exception. ", ex);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Same transport and fallback as the string overload, then parses the first response
        /// record; an unopened session triggers a new GetSessionID and one re-send, any other error
        /// record uses up an attempt, and after two attempts the last error record is returned.
        /// </summary>
        private FENROBEXRecordBase SendRequestToDevice(FENROBEXRequest request, string IP, string userName, string password, bool isSecureCommunication, ref Guid sessionID, out bool isNeedToEnableSecureCommunication)
        {
            isNeedToEnableSecureCommunication = false;

            if (_protocolMap == null)
            {
                LoadPQZMap();
            }

            FENROBEXRecordBase response = null;

            int counter = 0;

            bool stillNeedToView = true;
            while (stillNeedToView && counter < MAX_ATTEMPT_TO_OPEN_SESSION)
            {
                string outPut;
                try
                {
                    // The request is serialized inside the loop so a session ID replaced on the
                    // previous pass is written into the re-sent XML.
                    string requestXML = PQZxmlWriter.WriteMessage(request, false, _protocolMap);

                    using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                    {
                        webCl.Timeout = REQUEST_TIMEOUT;
                        ServicePointManager.Expect100Continue = false;
                        ServicePointManager.DefaultConnectionLimit = 100;
                        ServicePointManager.MaxServicePointIdleTime = 5000;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        webCl.Headers["Content-Type"] = "text/plain";
                        webCl.Encoding = Encoding.UTF8;

                        string urlPattern = string.Empty;
                        if (isSecureCommunication)
                        {
                            urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                        }
                        else
                        {
                            urlPattern = string.Format(XML_URL_PATTERN_HTTP, IP);
                        }
                        Uri uri = new Uri(urlPattern);
                        webCl.Timeout = TimeSpan.FromMinutes(1);
                        outPut = webCl.UploadString(uri, requestXML);
                    }

                    if (string.IsNullOrEmpty(outPut))
                    {
                        using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                        {
                            webCl.Timeout = REQUEST_TIMEOUT;
                            ServicePointManager.Expect100Continue = false;
                            ServicePointManager.DefaultConnectionLimit = 100;
                            ServicePointManager.MaxServicePointIdleTime = 5000;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            webCl.Headers["Content-Type"] = "text/plain";
                            webCl.Encoding = Encoding.UTF8;

                            string urlPattern = string.Empty;
                            urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                            Uri uri = new Uri(urlPattern);
                            webCl.Timeout = TimeSpan.FromMinutes(1);
                            outPut = webCl.UploadString(uri, requestXML);

                            isNeedToEnableSecureCommunication = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    //retry with https
                    try
                    {
                        string requestXML = PQZxmlWriter.WriteMessage(request, false, _protocolMap);

                        using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                        {
                            webCl.Timeout = REQUEST_TIMEOUT;
                            ServicePointManager.Expect100Continue = false;
                            ServicePointManager.DefaultConnectionLimit = 100;
                            ServicePointManager.MaxServicePointIdleTime = 5000;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            webCl.Headers["Content-Type"] = "text/plain";
                            webCl.Encoding = Encoding.UTF8;

                            string urlPattern = string.Empty;
                            if (!isSecureCommunication)
                            {
                                urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                            }
                            else
                            {
                                urlPattern = string.Format(XML_URL_PATTERN_HTTP, IP);
                            }
                            Uri uri = new Uri(urlPattern);
                            webCl.Timeout = TimeSpan.FromMinutes(1);
                            outPut = webCl.UploadString(uri, requestXML);

                            if (!isSecureCommunication)
                            {
                                isNeedToEnableSecureCommunication = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("WebClient Exception. ", ex);
                    }
                }
                try
                {
                    response = PQZxmlReader.ReadMessage(outPut, _protocolMap).GetRecord(0);
                    
                    ErrorRecord errorRecord = response as ErrorRecord;
                    if (errorRecord != null)
                    {
                        // The new session ID is written both into the ref parameter and into the
                        // request before the next pass.
                        if (errorRecord.Status == PQZStatus.SESSION_ID_HAVE_NOT_OPEN)
                        {
                            //open session
                            sessionID = GetSessionID(IP, userName, password, isSecureCommunication);
                            request.SessionID = sessionID;
                        }

                        counter++;
                    }
                    else
                    {
                        stillNeedToView = false;
                    }
                }
                catch (Exception ex)
                {
                    counter++;
                    throw new Exception("PQZ Binary Reader Exception. ", ex);
                }
            }
            return response;
        }

        /// <summary>
        /// Single-attempt variant that returns the whole parsed response container; used for the
        /// certificate and CA batch so every record can be read by position.
        /// </summary>
        private FENROBEXRecordsContainer SendRequestToDevice(FENROBEXRequest request, string IP, bool isSecureCommunication)
        {
            if (_protocolMap == null)
            {
                LoadPQZMap();
            }

            FENROBEXRecordsContainer response = null;

            string aux = string.Empty;
            try
            {
                string requestXML = PQZxmlWriter.WriteMessage(request, false, _protocolMap);

                using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                {
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    string urlPattern = string.Empty;
                    if (isSecureCommunication)
                    {
                        urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                    }
                    else
                    {
                        urlPattern = string.Format(XML_URL_PATTERN_HTTP, IP);
                    }
                    Uri uri = new Uri(urlPattern);
                    webCl.Timeout = TimeSpan.FromMinutes(1);
                    byte[] dataFromDevice = Encoding.UTF8.GetBytes(requestXML);
                    aux = webCl.UploadString(uri, requestXML);
                }

                // An empty answer is re-sent over HTTPS, but unlike the other overloads no
                // secure-communication flag is reported.
                if (string.IsNullOrEmpty(aux))
                {
                    using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                    {
                        ServicePointManager.Expect100Continue = false;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        string urlPattern = string.Empty;
                        urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                        Uri uri = new Uri(urlPattern);

                        webCl.Timeout = TimeSpan.FromMinutes(1);
                        byte[] dataFromDevice = Encoding.UTF8.GetBytes(requestXML);
                        aux = webCl.UploadString(uri, requestXML);
                    }
                }
            }
            catch (Exception)
            {
                //retry with https
                try
                {
                    string requestXML = PQZxmlWriter.WriteMessage(request, false, _protocolMap);

                    using (TimeoutSupportedWebClient webCl = new TimeoutSupportedWebClient())
                    {
                        ServicePointManager.Expect100Continue = false;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        string urlPattern = string.Empty;
                        if (!isSecureCommunication)
                        {
                            urlPattern = string.Format(XML_URL_PATTERN_HTTPS, IP);
                        }
                        else
                        {
                            urlPattern = string.Format(XML_URL_PATTERN_HTTP, IP);
                        }
                        Uri uri = new Uri(urlPattern);
                        webCl.Timeout = TimeSpan.FromMinutes(1);
                        byte[] dataFromDevice = Encoding.UTF8.GetBytes(requestXML);
                        aux = webCl.UploadString(uri, requestXML);
                    }
                }
                catch (Exception ex2)
                {
                    throw new Exception("WebClient Exception. ", ex2);
                }
            }
            try
            {
                response = PQZxmlReader.ReadMessage(aux, _protocolMap);
            }
            catch (Exception ex)
            {
                throw new Exception("PQZ Binary Reader Exception. ", ex);
            }

            return response;
        }
        
        /// <summary>
        /// Opens a device session with the given credentials (KeepSessionAlive false) and returns
        /// its ID; any failure is rethrown wrapped as "WebClient Exception.".
        /// </summary>
        private Guid GetSessionID(string IP, string userName, string password, bool isSecureCommunication)
        {
            ConfigurationParameterAndValueContainer paramsContainer = new ConfigurationParameterAndValueContainer();
            paramsContainer.AddParamWithValue(StandardConfigurationEnum.KeepSessionAlive, false);
            paramsContainer.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, userName);
            paramsContainer.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);

            OperationRequestRecord record = new OperationRequestRecord(null, OperationType.OPEN_SESSION, paramsContainer);

            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(record);

            if (_protocolMap == null)
            {
                LoadPQZMap();
            }
            string sid;
            try
            {
                // The open-session request is written without the protocol map and sent through
                // the static HttpClient helper, which tries HTTPS before HTTP regardless of the
                // isSecureCommunication argument.
                string xmlRequest = PQZxmlWriter.WriteMessage(request, false, null);
                string response = SendRequestToDevice(IP, xmlRequest);
                if (string.IsNullOrEmpty(response))
                {
                    throw new Exception("Fail to open session,response is empty");
                }
                FENROBEXRecordsContainer pqzRquest = PQZxmlReader.ReadMessage(response, _protocolMap);
                FENROBEXRecordBase recordBase = pqzRquest.GetRecord(0);
                // An error record from the device becomes an exception naming its status
                // description.
                if (recordBase is ErrorRecord)
                {
                    ErrorRecord errorRecord = recordBase as ErrorRecord;
                    throw new Exception("Failed to open session " + EnumHelper.Description(errorRecord.Status));
                }
                if (!(pqzRquest.GetRecord(0) as OperationResponseRecord).OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.STD_SESSION_ID, out sid))
                {
                    throw new Exception("Fail to open session,response is empty");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WebClient Exception. ", ex);
            }

            Guid retGuid;
            // A session ID that is not a GUID is reported as a failure to open the session.
            if (!Guid.TryParse(sid, out retGuid))
            {
                throw new Exception("Fail to open session,response is empty");
            }
            return retGuid;
        }

        /// <summary>
        /// Posts XML with HttpClient, HTTPS first; any exception switches to HTTP, a non-success
        /// status leaves the body empty, and an empty body triggers one more HTTPS post. Exceptions
        /// in the HTTP fallback or the final post are not caught here.
        /// </summary>
        private static string SendRequestToDevice(string ip, string requestXMl, TimeSpan? timeout = null)
        {
            string responseBody = string.Empty;
            string urlPattern = string.Format(XML_URL_PATTERN_HTTPS, ip);
            using (HttpClient client = new HttpClient())
            {
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                if (timeout != null)
                {
                    client.Timeout = timeout.Value;
                }

                string urlPatternHttp = string.Format(XML_URL_PATTERN_HTTP, ip);

                try
                {
                    Uri uri = new Uri(urlPattern);
                    client.DefaultRequestHeaders.Accept.Clear();
                    // Blocking on .Result wraps failures in an AggregateException, which the catch
                    // below handles like any other failure.
                    using (HttpResponseMessage response = client.PostAsync(urlPattern, new StringContent(requestXMl)).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (HttpContent httpContent = response.Content)
                            {
                                responseBody = httpContent.ReadAsStringAsync().Result;
                            }
                        }
                    }
                }
                catch
                {
                    Uri uri = new Uri(urlPatternHttp);
                    client.DefaultRequestHeaders.Accept.Clear();
                    using (HttpResponseMessage response = client.PostAsync(urlPatternHttp, new StringContent(requestXMl)).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (HttpContent httpContent = response.Content)
                            {
                                responseBody = httpContent.ReadAsStringAsync().Result;
                            }
                        }
                    }
                }


                if (string.IsNullOrEmpty(responseBody))
                {
                    Uri uri = new Uri(urlPattern);
                    client.DefaultRequestHeaders.Accept.Clear();
                    using (HttpResponseMessage response = client.PostAsync(urlPattern, new StringContent(requestXMl)).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (HttpContent httpContent = response.Content)
                            {

                                responseBody = httpContent.ReadAsStringAsync().Result;
                            }
                        }
                    }
                }
            }
            return responseBody;
        }

        /// <summary>
        /// Pushes configuration XML to a device and records the outcome on the component's entry;
        /// it starts as Success and only an error or non-OK reply changes it.
        /// </summary>
        private void UpdateConfigurationToDevice(string requestXML, Guid compID, string IP, ref Guid sessionID, string userName, string password, bool isSecureCommunication, out bool isNeedToEnableSecureCommunication)
        {
            _deviceConfigurationResult[compID].ConfigurationUpdateStatus = MaintenanceStatus.Success;

            // Parameter names are swapped for protocol codes and the current session ID is written
            // into the XML before sending.
            requestXML = ReplaceParameterNameWithCode(requestXML, _protocolMap);
            requestXML = InsertOrReplaceSessionID(requestXML, sessionID);

            string response = SendRequestToDevice(requestXML, IP, userName, password, isSecureCommunication, ref sessionID, out isNeedToEnableSecureCommunication);

            // A reply containing "ERROR_RECORD" is a Fail, with the first error record's status
            // description when the reply parses as a response.
            if (response.Contains("ERROR_RECORD"))
            {
                _deviceConfigurationResult[compID].ConfigurationUpdateStatus = MaintenanceStatus.Fail;
                FENROBEXResponse pqzResponse = (PQZxmlReader.ReadMessage(response, _protocolMap) as FENROBEXResponse);
                if (pqzResponse != null)
                {
                    ErrorRecord errorRecord = (pqzResponse.GetRecord(0) as ErrorRecord);
                    if (errorRecord != null)
                    {
                        _deviceConfigurationResult[compID].ConfigurationUpdateStatusString = EnumHelper.Description(errorRecord.Status);
                    }
                }
            }
            else if (string.IsNullOrEmpty(response))
            {
                throw new Exception("Fail to get version from device");
            }
            else if (!CheckIfResponseIsOK(response))
            {
                _deviceConfigurationResult[compID].ConfigurationUpdateStatus = MaintenanceStatus.Fail;
                _deviceConfigurationResult[compID].ConfigurationUpdateStatusString = response;
            }
        }

        /// <summary>
        /// Loads the protocol map once: from the solution's bin folder when SCADA_ENV is
        /// "development", otherwise from the user's application data folder, falling back to the
        /// common application data folder if that fails.
        /// </summary>
        private void LoadPQZMap()
        {
            if (_protocolMap == null)
            {
                //Check if development or from installation

                string environment = Environment.GetEnvironmentVariable("SCADA_ENV");
                string mapPath = !string.IsNullOrEmpty(environment) && environment == "development" ? Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin") : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                try
                {
                    // Directory.GetFiles(...)[0] takes the first file in the ProtocolMapping
                    // folder; an empty or absent folder throws and moves to the fallback location.
                    using (FileStream fileStream = new FileStream(Directory.GetFiles(Path.Combine(mapPath, BASE_DATA_DIRECTORY_POSTFIX, CONFIGURATIONS_DIRECTORY, MAP_DIRECTORY))[0], FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        _protocolMap = PQZxmlReader.BuildProtocolMapping(fileStream);
                    }
                }
                catch
                {
                    try
                    {
                        using (FileStream fileStream = new FileStream(Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BASE_DATA_DIRECTORY_POSTFIX, CONFIGURATIONS_DIRECTORY, MAP_DIRECTORY))[0], FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            _protocolMap = PQZxmlReader.BuildProtocolMapping(fileStream);
                        }
                    }
                    catch (Exception ex)
                    {
                        // When both locations fail, the second failure is wrapped and thrown,
                        // which ends the current device step.
                        throw new Exception("Error in loading PQZ map exception ", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from the given or current directory until a folder holding a .sln file is
        /// found; returns null if the file-system root is passed without finding one.
        /// </summary>
        public static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            DirectoryInfo directory = new DirectoryInfo(
                currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }

            return directory;
        }

        private bool ValidateRemoteCertificate(
            object sender,
            X509Certificate cert,
            X509Chain chain,
            SslPolicyErrors error)
        {
            return true;
        }

        #endregion
        /// <summary>
        /// Puts a &lt;SessionID&gt; element into request XML: an existing one is removed and the
        /// new one goes in its place; otherwise it goes right after the first &lt;/ID&gt;, or right
        /// after &lt;Req&gt; when there is no &lt;/ID&gt;.
        /// </summary>
        private static string InsertOrReplaceSessionID(string request, Guid newSessionID)
        {
            //delete old SessionID record if found
            int indexOfInsert = 0;
            int sessiodIDIndex = request.IndexOf("<SessionID>");
            if (sessiodIDIndex != -1)
            {
                int sessionIDEndIndex = request.IndexOf("</SessionID>");
                indexOfInsert = sessiodIDIndex;
                request = request.Remove(indexOfInsert, sessionIDEndIndex + "</SessionID>".Length - indexOfInsert);
            }
            else
            {
                int indexOfID = request.IndexOf("</ID>");
                if (indexOfID != -1)
                {
                    // Five is the length of "</ID>" (and of "<Req>" below), so the insert lands
                    // just after the tag.
                    indexOfInsert = indexOfID + 5;
                }
                else
                {
                    int reqIndex = request.IndexOf("<Req>");
                    indexOfInsert = reqIndex + 5;
                }
            }

            request = request.Insert(indexOfInsert, "<SessionID>" + newSessionID.ToString() + "</SessionID>");
            return request;
        }

        /// <summary>
        /// Replaces each &lt;Name&gt;x&lt;/Name&gt; with &lt;Code&gt;n&lt;/Code&gt; using the
        /// protocol map, e.g. a name the map codes as 12 becomes &lt;Code&gt;12&lt;/Code&gt;; names
        /// the map rejects stay as they are.
        /// </summary>
        private string ReplaceParameterNameWithCode(string request, FENROBEX.Data.Common.Mapping.ProtocolMapping mapping)
        {
            string[] splitedString = request.Split(new string[] { "</Name>" }, StringSplitOptions.None);
            for (int i = 0; i < splitedString.Length - 1; i++)
            {
                int startIndex = splitedString[i].LastIndexOf("<Name>");
                if (startIndex != -1)
                {
                    string name = splitedString[i].Substring(startIndex + 6, splitedString[i].Length - startIndex - 6);
                    try
                    {
                        uint protocom = mapping.GetConfiguraionCode(name);
                        // String.Replace changes every occurrence of the same name at once, so
                        // repeated names are converted on their first match.
                        request = request.Replace("<Name>" + name + "</Name>", "<Code>" + protocom.ToString() + "</Code>");
                    }
                    catch
                    {
                        //configration name not found
                    }
                }
            }
            return request;
        }

        /// <summary>
        /// Returns true only if every Status element reads OK, in any letter case; a reply with no
        /// Status elements counts as OK and one that is not XML throws.
        /// </summary>
        private bool CheckIfResponseIsOK(string response)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(response);
            XmlNodeList list = xml.GetElementsByTagName("Status");
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].InnerText.ToUpper() != "OK")
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
