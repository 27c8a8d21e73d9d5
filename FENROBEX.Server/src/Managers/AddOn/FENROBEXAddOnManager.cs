using FENROBEX.AddOn.HostView.Converter;
using FENROBEX.AddOn.HostView.Gateway;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.License;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using TelroLor;
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Diagnostics;
using FENROBEX.Server.Common.Scheduler;
using System.Management;


namespace FENROBEX.Server.Managers.AddOn
{
    /// <summary>
    /// Add-On Management is processing and responsible to load the supported Add-Ons.
    /// Add-Ons are able to process the protocols like Modbus and Resours.
    ///
    /// There are situations when FENROBEX server needs to process different formats and / or parameters for the different protocols are being communicated with the end devices.
    /// To resolve this task, Add-On concept was implemented in FENROBEX server.
    /// </summary>
    public class FENROBEXAddOnManager : FENROBEXService
    {
        /// <summary>
        /// Folder names are combined under _baseFolderName: AddOns\Pipeline is the pipeline root,
        /// AddOns\Gateway, AddOns\Converters and AddOns\Tasks hold the add-ins of each kind, and
        /// AddOnsUI\Tasks holds the UI content of tasks.
        /// </summary>
        private const string PIPELINE_FOLDER = "Pipeline";
        private const string ADDONS_FOLDER = "AddOns";
        private const string ADDONS_UI_FOLDER = "AddOnsUI";
        private const string GATEWAY_FOLDER = "Gateway";
        private const string TASK_FOLDER = "Tasks";
        private const string CONFIGURATION_FOLDER = "Configurations";
        private const string MAPPINGS_FOLDER = "Mappings";
        /// <summary>
        /// Used by CreateCommonConfigurationPath, giving for example
        /// Gateway\&lt;code&gt;\Configurations\CommonConfiguration.xml under the add-ons folder.
        /// </summary>
        private const string GATEWAY_COMMON_CONFIGURATION_FILE_NAME = "CommonConfiguration.xml";
        private const string CONVERTERS_FOLDER = "Converters";
        /// <summary>
        /// The zip entry that InstallAddOn requires; its XML decides the add-on type, name and
        /// version used by every install path.
        /// </summary>
        private const string ADD_ON_CONFIGURATION_FILE_NAME = "AddOnConfigurations.xml";
        /// <summary>
        /// InstallTask extracts a task zip into Tasks\Temp and expects Logic and UI subfolders in
        /// it, plus an optional Compliance subfolder; the three names below are those subfolders.
        /// </summary>
        private const string ADD_ON_TASK_TEMP_FOLDER_NAME = "Temp";
        private const string ADD_ON_TASK_LOGIC_FOLDER_NAME = "Logic";
        private const string ADD_ON_TASK_UI_FOLDER_NAME = "UI";
        private const string ADD_ON_TASK_COMPLIANCE_FOLDER_NAME = "Compliance";
        private const string GATEWAY_PQZ_FOLDER_NAME = "PQZ";
        /// <summary>
        /// Public code of the built-in gateway: InitPQZGateway registers it directly, gateway scans
        /// skip tokens with this name, and InitAndStartGateways gives it the protocol mapping
        /// folder.
        /// </summary>
        public const string GATEWAY_PQZ_CODE = "PQZ";
        /// <summary>
        /// When a gateway under this key is initialized, InitAndStartGateways asks it for its
        /// mapping and publishes it as a custom configuration parameter.
        /// </summary>
        private const string GATEWAY_MODBUS_CODE = "Modbus";
        private const string GATEWAY_JALRINO_CODE = "Jalrino";
        /// <summary>
        /// Attribute name looked up in a token's AddIn qualification data by IsLicenceAdded.
        /// </summary>
        private const string ADD_ON_CODE = "AddOnCode";
        private const string SERVICE_NET_PIPE_URL = "net.pipe://localhost/FENROBEX5";
        private const string LOCALSERVICE_APP_NAME = "FENROBEX.LocalService";
        private const string SERVICE_LOCAL_NOTIFY_NET_PIPE_URL = "net.pipe://localhost/FENROBEX5LocalListenOnChange";
        /// <summary>
        /// CopyAndExctractMKlFilesIfNeeded copies the zip from the entry assembly's folder and
        /// treats the presence of the dll as a sign that extraction already happened.
        /// </summary>
        private const string MKL_ZIP_FILE_NAME = "mkl.zip";
        private const string MKL_FILE_NAME = "mkl_custom.dll";
        
        /// <summary>
        /// Holds the singleton; volatile makes sure a thread that sees a non-null reference also
        /// sees a fully constructed instance in the double-checked lock below.
        /// </summary>
        private static volatile FENROBEXAddOnManager _Instance = null;
        private static readonly object _Lock = new object();

        /// <summary>
        /// Set once in the constructor from the global configuration; every folder getter combines
        /// its path under this root.
        /// </summary>
        private string _baseFolderName = null;
        /// <summary>
        /// Gateways keyed by the code the wrapper reports; scans write from Parallel.ForEach
        /// threads, so writes are made under _gatewayLock.
        /// </summary>
        private Dictionary<string, GatewayWrapper> _gatewayMap;
        /// <summary>
        /// Tasks keyed by the wrapper's add-on code; inserts use Dictionary.Add, so a second
        /// wrapper with the same code throws ArgumentException.
        /// </summary>
        private Dictionary<string, TaskWrapper> _tasksMap;
        /// <summary>
        /// Converters keyed by token.Name instead of a wrapper-reported code; ParseComtrade relies
        /// on that key being "COMTRADE".
        /// </summary>
        private Dictionary<string, ConverterWrapper> _converterMap;
        /// <summary>
        /// Set by BuildPQZProtocolMapping; it stays null when the mapping folder is missing or no
        /// file in it parses.
        /// </summary>
        private ProtocolMapping _PQZPtotocolMapping;

        /// <summary>
        /// This is a constructor
        /// </summary>
        private FENROBEXAddOnManager() : base(FENROBEXServiceType.AddOnManager.ToString())
        {
            // Must be set before BuildPQZProtocolMapping and before any folder getter runs, since
            // all of them build on it.
            _baseFolderName = FENROBEXGlobalConfigurations.Instance.BaseCommonAppDataDirectory;
            _gatewayMap = new Dictionary<string, GatewayWrapper>();
            _tasksMap = new Dictionary<string, TaskWrapper>();
            _converterMap = new Dictionary<string, ConverterWrapper>();
            // Stays false until StartUpTasks has scanned and initialized the tasks.
            IsTasksLoaded = false;
            // _initLock is declared at the bottom of the class, but instance field initializers
            // run before the constructor body, so it is already non-null here.
            lock (_initLock)
            {
                BuildPQZProtocolMapping();
            }
        }

        #region public properties

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each building a manager.
        /// </summary>
        public static FENROBEXAddOnManager Instance
        {

            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXAddOnManager();

                        }
                    }
                }

                return _Instance;

            }
        }
        /// <summary>
        /// Assigned by the host. RequestXML and RequestBinary call it for every request an add-in
        /// sends back to the server, so it must be set before any add-in is initialized and starts
        /// calling back.
        /// </summary>
        public Func<FENROBEXRequest, FENROBEXResponse> Request { get; set; }
        /// <summary>
        /// Lets this manager run without a license; Init still sets the status to PauseLicense when
        /// the server is not local and the license is invalid.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region public methids

        /// <summary>
        /// Refreshes the add-in pipeline store, then starts gateway, task and converter loading as
        /// three tasks on the add-on loading scheduler. It waits for the ones it tracks and finally
        /// sets the run status from the license check. A missing pipeline folder or any load
        /// failure is logged and raised as a system event rather than thrown.
        /// </summary>
        public override void Init()
        {

            string pipelinePath = GetAddOnsPipelineFolder();
            if (Directory.Exists(pipelinePath))
            {
                try
                {

                    // Rebuilds the store's pipeline cache for the root; the per-kind UpdateAddIns
                    // calls in the scans depend on the pipeline segments being registered here.
                    AddInStore.Update(pipelinePath);
                    List<Task> tasks = new List<Task>();

                    // All three loads go through the scheduler exposed by PQTaskScheduler, so how
                    // many run at once is decided by that scheduler.
                    TaskFactory taskFactory = new TaskFactory(PQTaskScheduler.LoadingAddOnInstance);

                    // The path is passed as the task's state object and cast back inside, so each
                    // lambda tests it for null or empty and does nothing in that case.
                    Task loadGatewaysTask = taskFactory.StartNew((path) =>
                    {
                        string newPath = path as string;
                        if (!string.IsNullOrEmpty(newPath))
                        {
                            try
                            {
                                StartUpGateways(newPath);

                            }
                            catch (Exception ex)
                            {
                                // The exception faults the task; Task.WaitAll below gathers faults
                                // into an AggregateException that the outer catch logs.
                                throw ex;
                            }

                        }

                    }, pipelinePath);

                    tasks.Add(loadGatewaysTask);

                    // Task loading is always started, but the task is waited on only when the
                    // server is not a local machine server; otherwise Init can return while tasks
                    // are still loading, and IsTasksLoaded shows when they are done.
                    Task loadTasks = taskFactory.StartNew((path) =>
                    {
                        string newPath = path as string;
                        if (!string.IsNullOrEmpty(newPath))
                        {
                            try
                            {

                                StartUpTasks(newPath);
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }

                        }

                    }, pipelinePath);

                    // On a local machine server a fault in task loading is not seen by WaitAll, so
                    // it never reaches the catch below.
                    if (!FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                    {
                        tasks.Add(loadTasks);
                    }

                    Task loadConverts = taskFactory.StartNew((path) =>
                    {
                        string newPath = path as string;
                        if (!string.IsNullOrEmpty(newPath))
                        {
                            try
                            {

                                StartUpConverters(newPath);

                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }

                        }

                    }, pipelinePath);

                    tasks.Add(loadConverts);

                    // Blocks until every tracked load ends; if any of them faulted, it throws one
                    // AggregateException after all have finished, so one failing kind does not cut
                    // the others short.
                    Task.WaitAll(tasks.ToArray());
                }
                catch (Exception ex)
                {
                    WriteMessageLog("Fail to load Add-Ons. ex: " + ex.Message, EventLogEntryType.Error);
                    // The event parameters are an empty name followed by the message; the
                    // per-folder scans put the add-in or folder name first in the same slot.
                    List<string> lst = new List<string>();
                    lst.Add("");
                    lst.Add(ex.Message);
                    SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnsThatAppearsInFolder,
                        TelroLor.PQZDateTime.UtcNowTelroLor, lst, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
                    
                }
            }
            else
            {
                // Reached when AddOns\Pipeline does not exist; no add-in of any kind is loaded and
                // the missing path is reported in the event.
                WriteMessageLog("Fail to load Add-Ons", EventLogEntryType.Error);
                SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnFolderDoesnotExist,
                        TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { pipelinePath }, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
                
            }
            // Runs whether or not loading succeeded, so the status always ends as PauseLicense or
            // Run.
            if (FENROBEXGlobalConfigurations.Instance.IsServerIsLocalOrLicenseIsValid() == false)
            {
                _serviceStatus = FENROBEXServiceStatusEnum.PauseLicense;
            }
            else
            {
                _serviceStatus = FENROBEXServiceStatusEnum.Run;
            }
        }

        public bool IsTasksLoaded { get; private set; }

        /// <summary>
        /// Reloads one add-on by name and version after it changes on disk. Enum values other than
        /// Converter, Gateway and Task do nothing. Every exception from the refresh is logged, and
        /// OK is returned in all cases, so callers cannot tell from the result whether the refresh
        /// worked.
        /// </summary>
        internal PQZStatus RefreshAddons(AddOnTypeEnum addonType, string addonName, string addonVersion)
        {
            PQZStatus status = PQZStatus.OK;
            try
            {
                switch (addonType)
                {
                    case AddOnTypeEnum.Converter:
                        RefreshConverters(addonName, addonVersion);
                        break;
                    case AddOnTypeEnum.Gateway:
                        RefreshGateways(addonName, addonVersion);
                        break;
                    case AddOnTypeEnum.Task:
                        RefreshTask(addonName, addonVersion);
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to load Add-Ons " + ex.Message, EventLogEntryType.Error);
            }

            return status;
        }

        /// <summary>
        /// number of Gateway that are currently supported
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetGatewaysCodes()
        {
            // Only add-ons whose license is valid are listed; unlicensed gateways stay in the map
            // and can still be fetched through GetGatewayByName.
            List<string> supportedGatways = new List<string>();

            foreach (KeyValuePair<string, GatewayWrapper> keyValue in _gatewayMap)
            {
                if (keyValue.Value.AddOnDetails.IsLicenseValid)
                {
                    supportedGatways.Add(keyValue.Key);
                }
            }

            return supportedGatways;
        }

        /// <summary>
        /// Get Gateway by name
        /// </summary>
        /// <param name="gatewayCode"></param>
        /// <returns></returns>
        public GatewayWrapper GetGatewayByName(string gatewayCode)
        {
            GatewayWrapper gateway;
            // Returns the wrapper whether or not its license is valid; Dictionary.TryGetValue
            // throws ArgumentNullException for a null code.
            if (_gatewayMap.TryGetValue(gatewayCode, out gateway))
            {
                return gateway;
            }

            return null;
        }

        /// <summary>
        /// Set the Software key on device after validation.
        /// </summary>
        /// <param name="gatewayCode"></param>
        /// <returns></returns>
        public FENROBEXRecordsContainer SetKeybordButton(string gatewayCode, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            // Returns null when the code is unknown or its license is not valid. Otherwise it
            // sends a single SetKeyboardButtons record with no object ID and returns the gateway's
            // parsed reply.
            GatewayWrapper newGateway;
            if (_gatewayMap.TryGetValue(gatewayCode, out newGateway) && newGateway.AddOnDetails.IsLicenseValid)
            {
                FENROBEXRecordsContainer request = new FENROBEXRequest();
                OperationRequestRecord operationRequestRecord = new OperationRequestRecord(null, OperationType.SetKeyboardButtons, operationConfiguration);
                request.AddRecord(operationRequestRecord);

                // The gateway works on the binary form: the request is written to bytes, the
                // wrapper's Request returns bytes, and those are read back into a records
                // container.
                byte[] xmlData = PQZBinaryWriter.WriteMessage(request, null);
                return PQZBinaryReader.ReadMessage(newGateway.Request(xmlData), null);
            }

            return null;
        }

        /// <summary>
        /// Get gateway parameter based on gateway code and serverID
        /// </summary>
        /// <param name="gatewayCode"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public FENROBEXRecordsContainer GetGatewayParameters(string gatewayCode, Guid? objectId = null)
        {
            GatewayWrapper newGateway;
            // Same round trip as SetKeybordButton; objectId defaults to null, which the record
            // then carries as having no object.
            if (_gatewayMap.TryGetValue(gatewayCode, out newGateway) && newGateway.AddOnDetails.IsLicenseValid)
            {
                FENROBEXRecordsContainer request = new FENROBEXRequest();
                OperationRequestRecord operationRequestRecord = new OperationRequestRecord(objectId, OperationType.GetGatewayParameters, new ConfigurationParameterAndValueContainer());
                request.AddRecord(operationRequestRecord);

                byte[] xmlData = PQZBinaryWriter.WriteMessage(request, null);
                return PQZBinaryReader.ReadMessage(newGateway.Request(xmlData), null);
            }
            return null;
        }

        /// <summary>
        /// Return ibc gateway parameters
        /// </summary>
        /// <param name="gatewayCode"></param>
        /// <returns></returns>
        public ConfigurationParameterAndValueContainer GetGatewayParametersContainer(string gatewayCode)
        {
            GatewayWrapper newGateway;
            // Has three outcomes that callers must tell apart: an empty container for an unknown
            // or unlicensed gateway, null when the reply's first record is not an
            // OperationResponseRecord (such as an error record), or the returned configuration.
            if (_gatewayMap.TryGetValue(gatewayCode, out newGateway) && newGateway.AddOnDetails.IsLicenseValid)
            {
                FENROBEXRecordsContainer request = new FENROBEXRequest();
                OperationRequestRecord operationRequestRecord = new OperationRequestRecord(null, OperationType.GetGatewayParameters, new ConfigurationParameterAndValueContainer());
                request.AddRecord(operationRequestRecord);

                byte[] xmlData = PQZBinaryWriter.WriteMessage(request, null);
                // Only the first record of the reply is read; any further records are ignored.
                OperationResponseRecord responseRecord = PQZBinaryReader.ReadMessage(newGateway.Request(xmlData), null).GetRecord(0) as OperationResponseRecord;
                if (responseRecord == null)
                {
                    return null;
                }
                return responseRecord.OperationConfigurationResult;
            }
            return new ConfigurationParameterAndValueContainer();
        }

        /// <summary>
        /// Return ibc gateway parameters
        /// </summary>
        /// <param name="gatewayCode"></param>
        /// <returns></returns>
        public ConfigurationParameterAndValueContainer GetGatewayParametersForResetConnectionContainer(string gatewayCode)
        {
            GatewayWrapper newGateway;
            // Same three outcomes as GetGatewayParametersContainer, but asks for the parameters
            // needed to reset a connection.
            if (_gatewayMap.TryGetValue(gatewayCode, out newGateway) && newGateway.AddOnDetails.IsLicenseValid)
            {
                FENROBEXRecordsContainer request = new FENROBEXRequest();
                OperationRequestRecord operationRequestRecord = new OperationRequestRecord(null, OperationType.GetGatewayParametersForResetConnection, new ConfigurationParameterAndValueContainer());
                request.AddRecord(operationRequestRecord);

                byte[] xmlData = PQZBinaryWriter.WriteMessage(request, null);
                OperationResponseRecord responseRecord = PQZBinaryReader.ReadMessage(newGateway.Request(xmlData), null).GetRecord(0) as OperationResponseRecord;
                if (responseRecord == null)
                {
                    return null;
                }
                return responseRecord.OperationConfigurationResult;
            }
            return new ConfigurationParameterAndValueContainer();
        }

        /// <summary>
        /// Return converter based on code
        /// </summary>
        /// <param name="converterCode"></param>
        /// <returns></returns>
        public IConverter GetConverterByName(string converterCode)
        {
            ConverterWrapper converter;
            // Unlike GetConvertersCodes, this does not check the license, so an unlicensed
            // converter is still returned.
            if (_converterMap.TryGetValue(converterCode, out converter))
            {
                return converter;
            }

            return null;
        }

        /// <summary>
        /// Return converters
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetConvertersCodes()
        {
            List<string> supportedConverters = new List<string>();

            // Filters on each converter's license, so the list can be shorter than _converterMap.
            foreach (KeyValuePair<string, ConverterWrapper> keyValue in _converterMap)
            {
                if (keyValue.Value.AddOnDetails.IsLicenseValid)
                {
                    supportedConverters.Add(keyValue.Key);
                }
            }

            return supportedConverters;
        }


        /// <summary>
        /// Return task groups
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllGroups()
        {
            // The HashSet drops duplicate group names and license is not checked, so a group whose
            // tasks are all unlicensed is listed but GetTasksByGroup returns an empty list for it.
            HashSet<string> groups = new HashSet<string>();

            foreach (TaskWrapper task in _tasksMap.Values)
            {
                groups.Add(task.TaskGroup);
            }
            return groups;
        }

        /// <summary>
        /// Return tasks per group
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetTasksByGroup(string group)
        {

            List<string> lst = new List<string>();

            // Matches the group by exact, case-sensitive string equality and keeps only licensed
            // tasks.
            foreach (TaskWrapper task in _tasksMap.Values)
            {
                if (task.TaskGroup == group && task.AddOnDetails.IsLicenseValid)
                {
                    // The task with code ReportGeneric is described with the compliance runs from
                    // the compliance manager passed to its ToString; every other task uses the
                    // plain ToString.
                    if (task.AddOnDetails.AddOnCode == "ReportGeneric")
                    {
                        var ret = FENROBEXComplianceManager.Instance.GetComplianceRunByGenericReport();
                        lst.Add(task.ToString(ret));
                    }
                    else
                    {
                        lst.Add(task.ToString());
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// Get task
        /// </summary>
        /// <param name="taskCode"></param>
        /// <returns></returns>
        public ITaskFactory GetTaskFactory(string taskCode)
        {

            TaskWrapper task;
            // Returns the task wrapper as its factory interface without checking the license.
            if (_tasksMap.TryGetValue(taskCode, out task))
            {
                return task;
            }

            return null;
        }

        /// <summary>
        /// On a miss it returns false and leaves taskGroup as an empty string, never null.
        /// </summary>
        public bool TryGetTaskGroup(string taskCode, out string taskGroup)
        {
            taskGroup = string.Empty;

            TaskWrapper task;
            if (_tasksMap.TryGetValue(taskCode, out task))
            {
                taskGroup = task.TaskGroup;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Return the compressed UI data to server UI manager
        /// </summary>
        /// <param name="addOnCode"></param>
        /// <returns></returns>
        public byte[] GetAddOnUICompressFolder(string addOnCode)
        {
            //Get UI folder (UI folder is stored in the same folder as task's install folder)
            string taskUIFolder = GetTaskUIFolder();
            // The task UI folder holds one subfolder per add-on code, and that subfolder is zipped
            // whole.
            string addOnUIFolderPath = Path.Combine(taskUIFolder, addOnCode);
            // A code with relative parts that resolve outside the UI folder is rejected with the
            // same error as a missing folder, so only subfolders of AddOnsUI\Tasks can be zipped.
            if (!IsPathInsideFolder(taskUIFolder, addOnUIFolderPath) || !Directory.Exists(addOnUIFolderPath))
            {
                throw new ErrorException(PQZStatus.GeneralError_AddOnDllLoadFailed, "Add-On UI doesn't exist");
            }
            try
            {
                return FilesCompressor.CompressFolderToZipByteArray(addOnUIFolderPath);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Upload add-on installation file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="compressData"></param>
        /// <param name="Offset"></param>
        /// <param name="fileSize"></param>
        /// <param name="clientMD5Hash"></param>
        /// <param name="addOnInstalationData"></param>
        /// <returns></returns>
        public bool UploadAddOnInstalation(string fileName, byte[] compressData, long Offset, long fileSize, string clientMD5Hash, out byte[] addOnInstalationData)
        {
            addOnInstalationData = null;
            try
            {
                // Each chunk arrives Snappy-compressed; Offset and fileSize count decompressed
                // bytes, since the written length and the completion test use the decompressed
                // array.
                byte[] dataByteArray = Compressor.DeCompressBytesToBytes(compressData, CompressionAlgorithm.Snappy);
                //Define Temp files path
                string tempFolderPath = SolsaVelsManager.Instance.GetTempFolderPath();
                string WindowsAddInFolderPath = Path.Combine(tempFolderPath, fileName);
                // Rejects names that resolve outside the temp folder; an empty name resolves to
                // the folder itself and fails too, because the check requires a trailing
                // separator.
                if (!IsPathInsideFolder(tempFolderPath, WindowsAddInFolderPath))
                {
                    throw new ErrorException(PQZStatus.GeneralError_AddOnDllLoadFailed, "invalid file name");
                }
                //Create Temp file
                if (Offset == 0)
                {
                    // The first chunk creates or truncates the file, so a restarted upload does
                    // not inherit stale bytes; Close releases the handle before the FileStream
                    // below opens it again.
                    File.Create(WindowsAddInFolderPath).Close();
                }
                //Write date to temp file
                using (FileStream sourceStream = new FileStream(WindowsAddInFolderPath,
                    FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    // Chunks are placed by Offset, not appended; seeking past the current end and
                    // writing extends the file.
                    sourceStream.Seek(Offset, SeekOrigin.Begin);
                    sourceStream.Write(dataByteArray, 0, dataByteArray.Length);
                }
                //check if file upload finished, by compare the total file size
                if (Offset + dataByteArray.Length == fileSize)
                {
                    // A missing client hash fails only at completion; the temp file then stays on
                    // disk until an upload at offset 0 recreates it.
                    if (string.IsNullOrEmpty(clientMD5Hash))
                    {
                        throw new ErrorException(PQZStatus.GeneralError_AddOnDllLoadFailed, "fail to get MD5 hash");
                    }
                    //Get MD5 hash file from temp file
                    string serverMD5Hash = FileUtil.GetFileMD5Hash(WindowsAddInFolderPath);
                    //verify MD5 hash
                    if (clientMD5Hash != serverMD5Hash)
                    {
                        throw new ErrorException(PQZStatus.GeneralError_AddOnDllLoadFailed, "fail to validate MD5 hash");
                    }
                    //Read file to output byte array
                    FileStream fstrmSource = new FileStream(WindowsAddInFolderPath, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fstrmSource);
                    long FileSize = fstrmSource.Length;
                    // The cast to int limits uploads to files that fit in an int-sized byte array.
                    addOnInstalationData = br.ReadBytes((int)FileSize);
                    //Close streams and delete temp file
                    br.Close();
                    fstrmSource.Close();
                    // The temp file is removed only on success, after its bytes have been copied
                    // into the output array.
                    File.Delete(WindowsAddInFolderPath);

                    return true;
                 }

                
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Add manager will install the add-on. Except the configuration file, all others files will be compressed.
        /// This method will crate a new folder under the AddOn's folder, and copy all the files their. All files will be unCompressed.
        /// </summary>
        /// <param name="addOnData">add-on zip data</param>
        public AddOnConfiguration InstallAddOn(byte[] addOnData, bool addAddonToAddonMap)
        {
            this.WriteMessageLog("Add On Manager - Install Add-On", EventLogEntryType.Information);

            // Extracts the zip into memory, mapped from entry name to content; only the
            // configuration entry is read at this point.
            var addOnZip = FilesCompressor.ExtractZipData(addOnData);
            if (addOnZip.TryGetValue(ADD_ON_CONFIGURATION_FILE_NAME, out var configXmlFile) == false)
                throw new Exception("no configuration file");
            
            AddOnConfiguration configurations = AddOnConfigurationUtils.GetAddOnConfiguration(configXmlFile);
            
            switch (configurations.AddOnType)
            {
                case AddOnTypeEnum.Task:
                    InstallTask(addOnData, configurations, addAddonToAddonMap);
                    break;
                case AddOnTypeEnum.Gateway:
                    InstallGateway(addOnData, configurations, addAddonToAddonMap);
                    break;
                case AddOnTypeEnum.Converter:
                    InstallConverter(addOnData, configurations, addAddonToAddonMap);
                    break;
                default:
                    break;
            }

            return configurations;
        }

        /// <summary>
        /// uninstall add-on
        /// </summary>
        /// <param name="addonToUninstall"></param>
        public PQZStatus UninstallAddon(AddOnDetails addonToUninstall, bool includeAddonFolder = true)
        {
            PQZStatus status = PQZStatus.OK;
            switch (addonToUninstall.AddOnType)
            {
                case AddOnTypeEnum.Converter:
                    status =  UninstallConverter(addonToUninstall, includeAddonFolder);
                    break;
                case AddOnTypeEnum.Gateway:
                    status = UninstallGateway(addonToUninstall, true);
                    break;
                case AddOnTypeEnum.Task:
                    status = UninstallTask(addonToUninstall, includeAddonFolder);
                    break;
                default:
                    throw new NotImplementedException(addonToUninstall.AddOnType.ToString());
            }
            return status;
        }
        /// <summary>
        /// Both paths are made absolute with GetFullPath, and the folder gets exactly one trailing
        /// separator before a case-insensitive prefix test. For example, folder C:\Temp becomes
        /// C:\Temp\, so C:\Temp\a.zip passes while C:\Temp2\a.zip and C:\Temp itself fail.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Does nothing if the dll is already in destPath. Otherwise it copies the zip next to the
        /// entry assembly into destPath unless it is already there, then writes every zip entry
        /// into destPath, overwriting files of the same name. The zip is kept afterwards, so a
        /// later call skips the copy.
        /// </summary>
        private void CopyAndExctractMKlFilesIfNeeded(string destPath)
        {
            if (!File.Exists(Path.Combine(destPath, MKL_FILE_NAME)))
            {
                var destZip = Path.Combine(destPath, MKL_ZIP_FILE_NAME);
                if (!File.Exists(destZip))
                {
                    File.Copy(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), MKL_ZIP_FILE_NAME), destZip);
                }
                foreach (var data in FilesCompressor.ExtractZipData(File.ReadAllBytes(destZip)))
                {
                    var path = Path.Combine(destPath, data.Key);
                    if (File.Exists(path)) File.Delete(path);
                    File.WriteAllBytes(path, data.Value);
                }
            }

        }
        private string GetProcessOwnerByID(int processId)
        {
            // Uses WMI to ask for the Win32_Process instance with this ID; at most one process
            // matches a given ID.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ProcessID = " + processId);
            foreach (ManagementObject mo in searcher.Get())
            {
                String[] ret = new String[2] { String.Empty, string.Empty };

                // The GetOwner method fills the array with user and domain, and a return value of
                // 0 means success; only the user part is returned, and an empty string means no
                // match or failure.
                if (Convert.ToInt32(mo.InvokeMethod("GetOwner", ret)) == 0)
                    return ret[0];
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a DeleteAddons request that carries the add-on's string form as the single item
        /// of the AddonsToBeDeleted list, with a fresh request ID and no object ID.
        /// </summary>
        static FENROBEXRequest CreateNotifyRequest(AddOnDetails addonToUninstall)
        {
            var list = new ListValuesContainer<string>();
            list.Add(addonToUninstall.ToString());
            var cp = new ConfigurationParameterAndValueContainer();
            cp.Add(StandardConfigurationEnum.Addons_AddonsToBeDeleted, new FENROBEXValue<ListValuesContainer<string>>(list, FENROBEX.Data.Configurations.Enums.FENROBEXType.VSTRING));
            var req = new OperationRequestRecord(null, OperationType.DeleteAddons, cp);
            var ret = new FENROBEXRequest { ID = Guid.NewGuid() };
            ret.AddRecord(req);
            return ret;
        }

        /// <summary>
        /// Removes the converter from the map under the lock, shuts it down, and then optionally
        /// deletes Converters\&lt;code&gt;. It returns AddOnIsNotSupported when the code is not
        /// mapped. Before deleting, the folder is copied into a new GUID-named temp folder so a
        /// failed delete can be undone.
        /// </summary>
        private PQZStatus UninstallConverter(AddOnDetails addonToUninstall, bool includeAddonFolder = true)
        {
            if (!IsConverterValidForUninstall(addonToUninstall))
            {
                return PQZStatus.GeneralError_AddOnWrongProtocol;
            }
            ConverterWrapper converter = null;
            PQZStatus Status = PQZStatus.OK;

            lock (_converterLock)
            {
                if (this._converterMap.ContainsKey(addonToUninstall.AddOnCode))
                {
                    converter = this._converterMap[addonToUninstall.AddOnCode];
                    this._converterMap.Remove(addonToUninstall.AddOnCode);
                }
            }

            if (converter == null)
            {
                return PQZStatus.GeneralError_AddOnIsNotSupported;
            }

            converter.ShutdownAddon();

            // With includeAddonFolder false the converter is stopped and unmapped but its files
            // stay, so the next scan or refresh can load it again.
            if (!includeAddonFolder)
                return PQZStatus.OK;

            var _converterFolder = GetConverterFolder();
            string addonDirectory = Path.Combine(_converterFolder, addonToUninstall.AddOnCode);
            base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Start to uninstall Converter: " + addonToUninstall.AddOnCode, EventLogEntryType.Information);

            // remove addon folder
            try
            {
                if (Directory.Exists(addonDirectory))
                {
                    string tempDir = System.IO.Path.GetTempPath();
                    Guid tempFolderName = Guid.NewGuid();
                    string addonDirectoryInTempFolder = Path.Combine(tempDir, tempFolderName.ToString());
                    if (!Directory.Exists(addonDirectoryInTempFolder))
                    {
                        Directory.CreateDirectory(addonDirectoryInTempFolder);
                    }
                    // Copies to a unique temp folder first, so a partial recursive delete can be
                    // restored from the copy.
                    new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(addonDirectory, addonDirectoryInTempFolder);
                    try
                    {
                        Directory.Delete(addonDirectory, true);
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Finished to uninstall Converter: " + addonToUninstall.AddOnCode, EventLogEntryType.Information);

                        // Try To remove the temp directory
                        try
                        {
                            Directory.Delete(addonDirectoryInTempFolder, true);
                        }
                        catch
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to uninstall Converter: " + addonToUninstall.AddOnCode + ". Exception: " + ex.Message, EventLogEntryType.Error);

                        // Copy the folder back to  addon directory
                        try
                        {
                            // Rollback: the copy is restored, the converter restarted and put back
                            // in the map; in this path the status stays OK and only the log
                            // records the failure.
                            new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(addonDirectoryInTempFolder, addonDirectory);

                        }
                        catch
                        { }

                        converter.Start();
                        _converterMap[addonToUninstall.AddOnCode] = converter;

                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner delete, such as the temp copy itself, lead to
                // AddOnFailedToDelete.
                Status = PQZStatus.GeneralError_AddOnFailedToDelete;
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to uninstall Converter: " + addonToUninstall.AddOnCode + ". Exception: " + ex.Message, EventLogEntryType.Error);
            }

            try
            {
                // Refreshes the store after the folder changed so later FindAddIns calls no longer
                // return the removed token; a failure is only logged.
                AddInStore.UpdateAddIns(_converterFolder);
            }
            catch
            {
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to update converter add ins", EventLogEntryType.Error);
            }
            return Status;

        }
        /// <summary>
        /// Get the currently running version of a task
        /// </summary>
        /// <param name="taskCode"></param>
        /// <returns></returns>
        internal string GetTasVersion(string taskCode)
        {
            TaskWrapper task;
            if (_tasksMap.TryGetValue(taskCode, out task))
            {
                return task.Version.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true for every input, so UninstallConverter goes ahead for any add-on.
        /// </summary>
        private bool IsConverterValidForUninstall(AddOnDetails addonToUninstall)
        {
            return true;
        }

        /// <summary>
        /// Follows the same remove, stop, copy-to-temp, delete and restore steps as
        /// UninstallConverter, but disposes the wrapper instead of shutting it down. The folder is
        /// found by the wrapper's name, not by the add-on code. On rollback the temp copy is also
        /// deleted.
        /// </summary>
        private PQZStatus UninstallGateway(AddOnDetails addonToUninstall, bool includeAddonFolder = true)
        {
            if (!IsGateWayValidForUninstall(addonToUninstall))
            {
                return PQZStatus.GeneralError_AddOnWrongProtocol;
            }

            GatewayWrapper gateWay = null;
            PQZStatus Status = PQZStatus.OK;


            lock (_gatewayLock)
            {
                if (_gatewayMap.ContainsKey(addonToUninstall.AddOnCode))
                {
                    gateWay = _gatewayMap[addonToUninstall.AddOnCode];
                    _gatewayMap.Remove(addonToUninstall.AddOnCode);
                }
            }

            if (gateWay == null)
            {
                return PQZStatus.GeneralError_AddOnIsNotSupported;
            }

            // The folder path is taken from the wrapper's name after unmapping, so it matches the
            // folder the gateway was loaded from.
            var _gatewayFolder = GetGatewayFolder();
            string addonFolder = Path.Combine(_gatewayFolder, gateWay.GetName());

            if (gateWay != null)
            {
                gateWay.Dispose();
            }

            if (!includeAddonFolder)
                return PQZStatus.OK;

            try
            {
                if (Directory.Exists(addonFolder))
                {
                    string tempDir = System.IO.Path.GetTempPath();
                    Guid tempFolderName = Guid.NewGuid();
                    string addonDirectoryInTempFolder = Path.Combine(tempDir, tempFolderName.ToString());
                    if (!Directory.Exists(addonDirectoryInTempFolder))
                    {
                        Directory.CreateDirectory(addonDirectoryInTempFolder);
                    }
                    new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(addonFolder, addonDirectoryInTempFolder);
                    try
                    {
                        Directory.Delete(addonFolder, true);
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Finished to uninstall gateway: " + addonToUninstall.AddOnCode, EventLogEntryType.Information);

                        // Try To remove the temp directory
                        try
                        {
                            Directory.Delete(addonDirectoryInTempFolder, true);
                        }
                        catch
                        { }
                    }
                    catch (Exception ex)
                    {
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to uninstall gateway: " + addonToUninstall.AddOnCode + ". Exception: " + ex.Message, EventLogEntryType.Error);

                        // Copy the folder back to  addon directory
                        try
                        {
                            new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(addonDirectoryInTempFolder, addonFolder);

                        }
                        catch (Exception ex1)
                        {
                            base.WriteMessageLog($"FENROBEX 5 - Add-On Manager : Fail to copy gateway from temp: {addonToUninstall.AddOnCode}. Exception: {ex1}.", EventLogEntryType.Error);
                        }

                        try
                        {
                            Directory.Delete(addonDirectoryInTempFolder, true);
                        }
                        catch
                        { }
                        // Rollback restarts the disposed wrapper and maps it again under the
                        // add-on code; the status stays OK in this path.
                        gateWay.Start();
                        _gatewayMap[addonToUninstall.AddOnCode] = gateWay;
                    }
                }
            }
            catch (Exception)
            {
                // Set when the temp copy or the existence check throws; nothing is logged in this
                // case.
                Status = PQZStatus.GeneralError_AddOnFailedToDelete;
            }

            try
            {
                AddInStore.UpdateAddIns(_gatewayFolder);
            }
            catch
            {
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to update converter add ins", EventLogEntryType.Error);
            }

            return Status;
        }

        /// <summary>
        /// Returns true for every input, so UninstallGateway never returns AddOnWrongProtocol.
        /// </summary>
        private bool IsGateWayValidForUninstall(AddOnDetails addonToUninstall)
        {
            return true;
        }

        /// <summary>
        /// Unmaps and shuts down the task, then deletes Tasks\&lt;name&gt; using the temp-copy
        /// rollback and after that AddOnsUI\Tasks\&lt;name&gt;. Unlike converters and gateways, a
        /// rolled-back delete returns AddOnFailedToDelete directly. The log messages record the
        /// value of the folder flag.
        /// </summary>
        private PQZStatus UninstallTask(AddOnDetails addonToUninstall, bool includeAddonFoders = true)
        {
            if (!IsTaskValidForUninstall(addonToUninstall))
            {

                return PQZStatus.GeneralError_AddOnWrongProtocol;
            }

            TaskWrapper task = null;
            PQZStatus Status = PQZStatus.OK;
            WriteMessageLog("FENROBEX 5 - Add-On Manager : start to delete addon : " + includeAddonFoders.ToString(), EventLogEntryType.Information);
            lock (_taskLock)
            {

                if (_tasksMap.ContainsKey(addonToUninstall.AddOnCode))
                {
                    task = _tasksMap[addonToUninstall.AddOnCode];
                    _tasksMap.Remove(addonToUninstall.AddOnCode);
                }
            }

            if (task == null)
            {
                return PQZStatus.GeneralError_AddOnIsNotSupported;
            }

            if (task != null)
            {
                WriteMessageLog("FENROBEX 5 - Add-On Manager : uninstall - start shutdown addon : " + includeAddonFoders.ToString(), EventLogEntryType.Information);

                // Shutdown happens before any file is touched, so the task's assemblies are no
                // longer running when its folder is deleted.
                task.ShutdownAddon();
                WriteMessageLog("FENROBEX 5 - Add-On Manager : uninstall - end shutdown addon : " + includeAddonFoders.ToString(), EventLogEntryType.Information);

            }

            if (!includeAddonFoders)
                return PQZStatus.OK;


            var _taskFolder = GetTaskFolder();
            var _taskUIFolder = GetTaskUIFolder();
            string uninstallFolder = Path.Combine(_taskFolder, task.GetName());
            string uninstallUIFolder = Path.Combine(_taskUIFolder, task.GetName());

            // remove addon folder
            try
            {
                if (Directory.Exists(uninstallFolder))
                {
                    string tempDir = System.IO.Path.GetTempPath();
                    Guid tempFolderName = Guid.NewGuid();
                    string tempUninstallFolder = Path.Combine(tempDir, tempFolderName.ToString());
                    if (!Directory.Exists(tempUninstallFolder))
                    {
                        Directory.CreateDirectory(tempUninstallFolder);
                    }
                    new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(uninstallFolder, tempUninstallFolder);
                    try
                    {
                        Directory.Delete(uninstallFolder, true);
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : dll's removed : ", EventLogEntryType.Information);

                        // Try To remove the temp directory
                        try
                        {
                            Directory.Delete(tempUninstallFolder, true);
                        }
                        catch
                        { }
                    }
                    catch (Exception ex)
                    {
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to delete folder : " + uninstallFolder + " error: " + ex.Message, EventLogEntryType.Error);
                        // Copy the folder back to  addon directory
                        try
                        {
                            new Microsoft.VisualBasic.Devices.Computer().FileSystem.CopyDirectory(tempUninstallFolder, uninstallFolder);
                        }
                        catch
                        { }
                        // add the addon back to the container
                        base.WriteMessageLog("Roll back uinstall : ", EventLogEntryType.Information);

                        // Rollback restarts the task and maps it again; the UI folder and the
                        // store are left untouched in this path.
                        task.Start();
                        _tasksMap[addonToUninstall.AddOnCode] = task;
                        return PQZStatus.GeneralError_AddOnFailedToDelete;
                    }
                }
            }
            catch (Exception ex)
            {
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to delete folder : " + uninstallFolder + " error: " + ex.Message, EventLogEntryType.Error);
                return PQZStatus.GeneralError_AddOnFailedToDelete;
            }
            try
            {
                // The UI folder is deleted only after the logic folder is gone or was never there.
                if (Directory.Exists(uninstallUIFolder))
                {
                    Directory.Delete(uninstallUIFolder, true);
                }
                try
                {
                    // Placed after the UI delete in the same try block, so a failing UI delete
                    // skips this store update and sets AddOnFailedToDelete.
                    AddInStore.UpdateAddIns(_taskFolder);
                }
                catch
                {
                    base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to update tasks add ins", EventLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to delete folder : " + uninstallUIFolder + " error: " + ex.Message, EventLogEntryType.Error);
                Status = PQZStatus.GeneralError_AddOnFailedToDelete;

            }
            return Status;
        }

        /// <summary>
        /// Sends the configuration to the converter registered under the exact key COMTRADE as an
        /// XML ParseComtrade request and returns the first record of the reply. It returns an
        /// ErrorRecord with ConvertionError for an empty reply or a general failure, with the
        /// exception's own status for an ErrorException, and with AddOnIsNotSupported when no such
        /// converter is loaded. The license is not checked.
        /// </summary>
        internal FENROBEXRecordBase ParseComtrade(ConfigurationParameterAndValueContainer operationConfiguration)
        {
            PQZStatus status;
            if (_converterMap.TryGetValue("COMTRADE", out ConverterWrapper newConvert))
            {
                try
                {
                    FENROBEXRecordsContainer request = new FENROBEXRequest();
                    var operationRequestRecord = new OperationRequestRecord(null, OperationType.ParseComtrade, operationConfiguration);
                    request.AddRecord(operationRequestRecord);
                    // Converters work on the XML form: the request is written as a string, the
                    // converter returns a string, and that is read back; a reply that is not a
                    // FENROBEXResponse makes the cast yield null, which the catch below maps to
                    // ConvertionError.
                    var responseMessage = PQZxmlReader.ReadMessage(newConvert.Request(PQZxmlWriter.WriteMessage(request, true)), null) as FENROBEXResponse;
                    if (responseMessage.RecordsCount > 0)
                    {
                        return responseMessage.GetRecord(0);
                    }
                    return new ErrorRecord(null, PQZStatus.ConvertionError);

                }
                catch (ErrorException ex)
                {
                    status = ex.ErrorStatus;
                }
                catch (Exception)
                {
                    status = PQZStatus.ConvertionError;
                }
            }
            else
            {
                status = PQZStatus.AddOnIsNotSupported;
            }
            return new ErrorRecord(null, status);
        }

        /// <summary>
        /// Returns true for every input, so UninstallTask never returns AddOnWrongProtocol.
        /// </summary>
        private bool IsTaskValidForUninstall(AddOnDetails addonToUninstall)
        {
            return true;
        }

        /// <summary>
        /// mapName is not used; there is a single mapping, built once in the constructor and
        /// possibly null.
        /// </summary>
        public ProtocolMapping GetPQZProtocolMapping(string mapName)
        {
            return _PQZPtotocolMapping;
        }

        /// <summary>
        /// Lists converters, then gateways, then tasks, licensed or not, each as its AddOnDetails
        /// string.
        /// </summary>
        public List<string> GetAddOnsDetails()
        {
            List<string> ret = new List<string>();
            foreach (var addOn in this._converterMap.Values)
            {
                ret.Add(addOn.AddOnDetails.ToString());
            }

            foreach (var addOn in this._gatewayMap.Values)
            {
                ret.Add(addOn.AddOnDetails.ToString());
            }

            foreach (var addOn in this._tasksMap.Values)
            {
                ret.Add(addOn.AddOnDetails.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Hands out the same single mapping as GetPQZProtocolMapping, through an out parameter.
        /// </summary>
        public void GetServerMapping(out ProtocolMapping protocolMapping)
        {

            protocolMapping = _PQZPtotocolMapping;

        }

        #endregion

        #region private methods

        /// <summary>
        /// Return AddOns folder, all others folders will be built based on it.
        /// </summary>
        /// <returns>root AddOn Folder</returns>
        private string GetAddOnsPipelineFolder()
        {
            // addOnsLocation is on FENROBEX 5 location
            string addOnsLocation = Path.Combine(_baseFolderName, ADDONS_FOLDER, PIPELINE_FOLDER);
            // Passed as the pipeline root to every FindAddIns call, while the per-kind folders are
            // passed as the add-in folder.
            return addOnsLocation;
        }

        private string GetAddOnsUIPipelineFolder()
        {
            // addOnsLocation is on FENROBEX 5 location
            string addOnsLocation = Path.Combine(_baseFolderName, ADDONS_UI_FOLDER, PIPELINE_FOLDER);
            // Built the same way as the logic pipeline path, but under AddOnsUI.
            return addOnsLocation;
        }

        private string CreateCommonConfigurationPath(GatewayWrapper gateway)
        {
            // Uses the code the wrapper reports, so the path follows the code rather than the
            // add-in's name.
            string gatewayCode = gateway.GetAddOnCode();
            return Path.Combine(GetGatewayFolder(), gatewayCode, CONFIGURATION_FOLDER, GATEWAY_COMMON_CONFIGURATION_FILE_NAME);
        }

        /// <summary>
        /// Callback handed to every gateway, task and converter at Initialize. It reads the
        /// add-in's XML request (the cast throws if the message is not a request), replaces its
        /// session ID with the add-on session from the security manager, runs it through Request,
        /// and returns the response as XML. Add-in requests therefore always run under the add-on
        /// session, whatever ID they carried.
        /// </summary>
        private string RequestXML(string request)
        {
            var xmlReq = (FENROBEXRequest)PQZxmlReader.ReadMessage(request, null);
            xmlReq.SessionID = FENROBEXSecurityManager.Instance.AddOnSession.SessionID;
            return PQZxmlWriter.WriteMessage(Request(xmlReq), true);
        }

        /// <summary>
        /// Binary counterpart of RequestXML: the bytes are wrapped in a MemoryStream for the
        /// reader, the session is replaced in the same way, and the response is written back to
        /// bytes.
        /// </summary>
        private byte[] RequestBinary(byte[] request)
        {
            var xmlReq = (FENROBEXRequest)PQZBinaryReader.ReadMessage(new MemoryStream(request), null);
            xmlReq.SessionID = FENROBEXSecurityManager.Instance.AddOnSession.SessionID;
            return PQZBinaryWriter.WriteMessage(Request(xmlReq), null);
        }

        /// <summary>
        /// scan for gateways that exist in the pipeline folder
        /// </summary>
        private void StartUpGateways(string pipelineRoot)
        {

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            this.ScanForGateWays(pipelineRoot, GetGatewayFolder());

            stopwatch.Stop();
            Console.WriteLine("Scan Gateways " + stopwatch.ElapsedMilliseconds + " ms");
            stopwatch.Reset();
            stopwatch.Start();
            this.InitAndStartGateways();
            
            stopwatch.Stop();
            Console.WriteLine("Start Gateways " + stopwatch.ElapsedMilliseconds + " ms");

        }

        private string GetGatewayFolder()
        {
            string gatewayFolderPath = Path.Combine(_baseFolderName, ADDONS_FOLDER, GATEWAY_FOLDER);
            return gatewayFolderPath;
        }

        /// <summary>
        /// Registers the built-in PQZ gateway first, even when the gateway folder is missing. It
        /// then refreshes the store for the folder and builds a wrapper for each token in parallel.
        /// Tokens named PQZ or with an empty name are skipped, and unlicensed ones are still mapped
        /// with their license marked invalid. A failing token raises an event with its name and the
        /// message, and the scan goes on with the other tokens.
        /// </summary>
        private void ScanForGateWays(string root, string gatewayFolder)
        {
            InitPQZGateway();
            if (Directory.Exists(gatewayFolder))
            {
                try
                {
                    try
                    {
                        // A failed store update is only logged; FindAddIns then works on whatever
                        // the store already holds.
                        AddInStore.UpdateAddIns(gatewayFolder);
                    }
                    catch
                    {
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to update gateway add ins", EventLogEntryType.Error);
                    }
                    Parallel.ForEach(AddInStore.FindAddIns(typeof(IGateway), root, gatewayFolder), (token) =>
                    {
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Init gateway : " + token.Name, EventLogEntryType.Information);
                        try
                        {
                            GatewayWrapper wrapper = null;

                            bool isValid = IsLicenceAdded(token);
                            if (token.Name != GATEWAY_PQZ_CODE && token.Name != "")
                            {
                                {
                                    //create a new wrapper
                                    wrapper = new GatewayWrapper(token, isValid, false);
                                    if (!isValid)
                                    {
                                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to add license for " + token.Name, EventLogEntryType.Error);
                                    }

                                    // The Parallel.ForEach body runs on several threads at once,
                                    // so the map is written only under the lock.
                                    lock (_gatewayLock)
                                    {
                                        this._gatewayMap[wrapper.GetAddOnCode()] = wrapper;
                                    }
                                }

                               
                            }
                        }
                        catch (Exception ex)
                        {
                            List<string> lst = new List<string>();
                            lst.Add(token.Name);
                            lst.Add(ex.Message);
                            SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnsThatAppearsInFolder,
                             TelroLor.PQZDateTime.UtcNowTelroLor, lst, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
                            base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Gateway Addons. ex : " + ex.Message, EventLogEntryType.Error);
                        }
                    });
                }
                catch (Exception ex)
                {
                    List<string> lst = new List<string>();
                    lst.Add("Gateways");
                    lst.Add(ex.Message);
                    SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnsThatAppearsInFolder,
                        TelroLor.PQZDateTime.UtcNowTelroLor, lst, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
                    base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Gateway Addons. ex: " + ex.Message, EventLogEntryType.Error);
                }
            }
            else
            {
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Gateway Addons", EventLogEntryType.Error);
                SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnFolderDoesnotExist,
                        TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { gatewayFolder }, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
            }
        }

        /// <summary>
        /// Creates a new built-in gateway wrapper, maps it under its own code (replacing any
        /// previous one), initializes it with an empty configuration and the two request callbacks,
        /// and opens it. Scans and refreshes both call it, so each of them leaves a fresh instance
        /// in the map.
        /// </summary>
        private void InitPQZGateway()
        {
            var PQZGateway = new PQZGatewayWrapper(false, true);

            _gatewayMap[PQZGateway.GetAddOnCode()] = PQZGateway;

            PQZGateway.Initialize("", null, null, RequestBinary, RequestXML);
            PQZGateway.Open();
        }

        /// <summary>
        /// Asks the license manager whether the license covers this code at this exact version.
        /// </summary>
        private static bool IsAddonLicensed(string addonCode, Version version)
        {
            return FENROBEXLicenseManager.Instance.IsSupportAddOn(new FENROBEXAddOnLicense(addonCode, version));

        }

        /// <summary>
        /// Initializes and opens every mapped gateway, licensed or not, with the request callbacks.
        /// The PQZ gateway gets a configuration that holds the protocol mapping folder; the others
        /// get an empty string. A failure raises a FailedToInitializeAddons event and the loop
        /// moves on to the next gateway.
        /// </summary>
        private void InitAndStartGateways()
        {

            foreach (KeyValuePair<string, GatewayWrapper> gatewayPair in _gatewayMap)
            {
                try
                {
                    string strConfiguration = string.Empty;
                    if (gatewayPair.Key == GATEWAY_PQZ_CODE)
                    {
                        ConfigurationParameterAndValueContainer configPair = new ConfigurationParameterAndValueContainer();
                        configPair.AddParamWithValue(StandardConfigurationEnum.ProtocolMappingFolderPath, FENROBEXConfigurationManager.Instance.ProtocolMappingFolder);
                        strConfiguration = PQZxmlWriter.WriteParameterAndValueContainer(configPair, false, false);
                        gatewayPair.Value.Initialize(strConfiguration, null, null, RequestBinary, RequestXML);
                        gatewayPair.Value.Open();
                    }
                    gatewayPair.Value.Initialize(strConfiguration, null, null, RequestBinary, RequestXML);
                    gatewayPair.Value.Open();
                    // Runs only if Initialize succeeded; the Modbus gateway is asked for its
                    // mapping and the reply's value is read as one comma-separated string.
                    if (gatewayPair.Key == GATEWAY_MODBUS_CODE && gatewayPair.Value.IsInitialized)
                    {
                        OperationRequestRecord requestRecord = new OperationRequestRecord(null, OperationType.GetModbusMapping, null);
                        FENROBEXRequest mappingRequest = new FENROBEXRequest();
                        mappingRequest.AddRecord(requestRecord);

                        // Any missing piece in the reply chain (response, first record,
                        // configuration value) throws, and the catch below turns that into an
                        // event.
                        string[] modbusGateWayMapping = (((gatewayPair.Value.RequestGateway(mappingRequest) as FENROBEXResponse).GetRecord(0) as OperationResponseRecord)
                            .OperationConfigurationResult.GetConfigurationValue(new CustomConfiguration(CustomConfigurationEnum.ModbusGatewayMapping,
                            FENROBEXType.STRING)).ConfigurationValue as FENROBEXValue<string>).Value.Split(',');

                        CustomConfiguration conf = new CustomConfiguration(CustomConfigurationEnum.ModbusGatewayMapping, FENROBEXType.STRING);

                        ConfigurationParameterDetails det = new ConfigurationParameterDetails();
                        det.Description = "Modus gateway mapping";
                        det.IsDeviceParameter = false;
                        det.IsAdminCanEdit = false;
                        det.IsValuesExtendable = false;
                        det.Values = new List<BaseValue>();
                        conf.Details = det;
                        // Each comma-separated item becomes one allowed value: a reply of "A,B,C"
                        // yields three string values A, B and C, and an empty reply yields a
                        // single empty value.
                        foreach (string deviceMapping in modbusGateWayMapping)
                        {
                            det.Values.Add(new FENROBEXValue<string>(deviceMapping, FENROBEXType.STRING));
                        }

                        // Publishes the mapping as a custom parameter that administrators cannot
                        // edit or extend.
                        FENROBEXConfigurationManager.Instance.AddOrUpdateCustomParameters(new List<ConfigurationParameterBase>() {conf});

                    }


                }
                catch (Exception ex)
                {
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailedToInitializeAddons,
                        TelroLor.PQZDateTime.UtcNowTelroLor, (byte)120, ex.Message, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                }
            }
        }

        private void RefreshGateways(string gatewayName, string gatewayVersion)
        {
            InitPQZGateway();
            var _gatewayFolder = GetGatewayFolder();
            AddInStore.UpdateAddIns(_gatewayFolder);

            Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(IGateway), GetAddOnsPipelineFolder(), _gatewayFolder);
            foreach (AddInToken token in tokens)
            {
                if (token.Name.Equals(gatewayName) && token.Version.Equals(gatewayVersion))
                {
                    bool isLicenceValid = IsLicenceAdded(token);
                    if (token.Name != GATEWAY_PQZ_CODE)
                    {
                        GatewayWrapper wrapper = new GatewayWrapper(token, isLicenceValid, false);

                        // The new wrapper replaces any entry already mapped under the same code.
                        lock (_gatewayLock)
                        {
                            this._gatewayMap[wrapper.GetAddOnCode()] = wrapper;
                        }
                        if (isLicenceValid)
                        {
                            wrapper.Initialize("", null, null, RequestBinary, RequestXML);
                            wrapper.Open();

                            FENROBEXConfigurationManager.Instance.UpdateGatewayTypes();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Uninstalls any gateway mapped under the configuration's name, including its folder, then
        /// recreates Gateway\&lt;name&gt; from the zip and refreshes the store. When
        /// loadTaskToAddonMap is true it maps the matching token, and opens it only when licensed.
        /// If no token matches, nothing is mapped and no error is raised.
        /// </summary>
        private void InstallGateway(byte[] addOnData, AddOnConfiguration configurations, bool loadTaskToAddonMap)
        {

            GatewayWrapper gateWay;
            if (_gatewayMap.TryGetValue(configurations.AddOnName, out gateWay))
            {
                this.WriteMessageLog("Add On Manager - addon exists - uninstall add-on ", EventLogEntryType.Information);

                UninstallAddon(gateWay.AddOnDetails);
            }

            var _gatewayfolder = GetGatewayFolder();
            //create new addon folder
            string dllFolderName = configurations.AddOnName;
            string newAddOnfolder = Path.Combine(_gatewayfolder, dllFolderName);
            // Removes files left behind, for instance when the gateway was mapped under a
            // different key, so the extracted zip is the only content.
            if (Directory.Exists(newAddOnfolder))
            {
                Directory.Delete(newAddOnfolder, true);
            }

            //crate configuration file
            FilesCompressor.ExtractZipDataAndCreateFile(addOnData, newAddOnfolder);


            // Unlike InstallConverter, the store is refreshed even when the add-on is not loaded
            // now, so the next scan can find it.
            AddInStore.UpdateAddIns(_gatewayfolder);

            if (loadTaskToAddonMap)
            {
                Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(IGateway), GetAddOnsPipelineFolder(), _gatewayfolder);
                foreach (AddInToken token in tokens)
                {
                    if (token.Name.Equals(configurations.AddOnName) && token.Version.Equals(configurations.AddOnVersion.ToString()))
                    {
                        bool isLicenceValid = IsLicenceAdded(token);

                        //create a new wrapper
                        if (token.Name != GATEWAY_PQZ_CODE)
                        {
                            GatewayWrapper wrapper = new GatewayWrapper(token, isLicenceValid, false);
                            lock (_gatewayLock)
                            {
                                this._gatewayMap[wrapper.GetAddOnCode()] = wrapper;
                            }
                            if (isLicenceValid)
                            {
                                wrapper.Initialize("", null, null, RequestBinary, RequestXML);
                                wrapper.Open();
                                FENROBEXConfigurationManager.Instance.UpdateGatewayTypes();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converters are only scanned and mapped at startup; no Initialize or Open is called on
        /// them here.
        /// </summary>
        private void StartUpConverters(string pipelineRoot)
        {

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            this.ScanForConverters(pipelineRoot, GetConverterFolder());

            stopwatch.Stop();
            Console.WriteLine("Scan Converters " + stopwatch.ElapsedMilliseconds + " ms");

        }

        private string GetConverterFolder()
        {
            string converterFolderPath = Path.Combine(_baseFolderName, ADDONS_FOLDER, CONVERTERS_FOLDER);
            return converterFolderPath;
        }

        /// <summary>
        /// Same shape as ScanForGateWays, but without the built-in PQZ entry or the name filter,
        /// and keyed by token.Name. Every token is mapped whatever its license, and a failing token
        /// raises an event carrying its name.
        /// </summary>
        private void ScanForConverters(string pipelineRoot, string convertersFolder)
        {

            if (Directory.Exists(convertersFolder))
            {
                try
                {
                    try
                    {
                        AddInStore.UpdateAddIns(convertersFolder);
                    }
                    catch
                    {
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to update converter add ins", EventLogEntryType.Error);
                    }
                    Parallel.ForEach(AddInStore.FindAddIns(typeof(IConverter), pipelineRoot, convertersFolder), (token) =>
                    {
                        try
                        {

                            ConverterWrapper wrapper = null;
                            bool isValid = IsLicenceAdded(token);
                            wrapper = new ConverterWrapper(token, isValid, false);
                            if (!isValid)
                            {
                                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to add license for " + token.Name, EventLogEntryType.Error);
                            }
                            // The log write sits inside the lock, so the message order matches the
                            // order in which converters enter the map.
                            lock (_converterLock)
                            {
                                this.WriteMessageLog("FENROBEX 5 - Add-On Manager : Converter added " + token.Name, EventLogEntryType.Information);
                                this._converterMap[token.Name] = wrapper;
                            }
                        }
                        catch (Exception ex)
                        {
                            List<string> lst = new List<string>();
                            lst.Add(token.Name);
                            lst.Add(ex.Message);
                            SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnsThatAppearsInFolder,
                            TelroLor.PQZDateTime.UtcNowTelroLor, lst, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
                            base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Converter Addons ex: " + ex.Message, EventLogEntryType.Error);
                        }

                    });
                }
                catch (Exception ex)
                {
                    List<string> lst = new List<string>();
                    lst.Add(CONVERTERS_FOLDER);
                    lst.Add(ex.Message);
                    SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnsThatAppearsInFolder,
                        TelroLor.PQZDateTime.UtcNowTelroLor, lst, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
                    base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Converter Addons. ex: " + ex.Message, EventLogEntryType.Error);
                }

            }
            else
            {
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Converter Addons", EventLogEntryType.Error);
                SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnFolderDoesnotExist,
                        TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { convertersFolder }, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
            }
        }

        /// <summary>
        /// Uninstalls any converter mapped under the configuration's name, then recreates
        /// Converters\&lt;name&gt; from the zip. When loadTaskToAddonMap is true it refreshes the
        /// store, maps every token whose name and version match and updates the converter types. It
        /// throws an ErrorException with AddOnProtocolLoadFailed if no token matched. The new
        /// wrapper is not initialized here, unlike in RefreshConverters.
        /// </summary>
        private void InstallConverter(byte[] addOnData, AddOnConfiguration configurations, bool loadTaskToAddonMap)
        {

            ConverterWrapper converter;
            if (_converterMap.TryGetValue(configurations.AddOnName, out converter))
            {
                this.WriteMessageLog("Add On Manager - addon exist - uninstall addon", EventLogEntryType.Information);

                UninstallAddon(converter.AddOnDetails);
            }

            var _converterFolder = GetConverterFolder();

            //create new addon folder
            string dllFolderName = configurations.AddOnName;
            string newAddOnfolder = Path.Combine(_converterFolder, dllFolderName);
            if (Directory.Exists(newAddOnfolder))
            {
                Directory.Delete(newAddOnfolder, true);
            }

            //crate configuration file
            FilesCompressor.ExtractZipDataAndCreateFile(addOnData, newAddOnfolder);

            if (loadTaskToAddonMap)
            {
                // The store is refreshed only when loading, so an install without loading leaves
                // the store unchanged until the next scan or refresh.
                AddInStore.UpdateAddIns(_converterFolder);

                Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(IConverter), GetAddOnsPipelineFolder(), _converterFolder);
                bool status = false;
                foreach (AddInToken token in tokens)
                {
                    if (token.Name.Equals(configurations.AddOnName) && token.Version.Equals(configurations.AddOnVersion.ToString()))
                    {
                        bool isLicenceValid = IsLicenceAdded(token);

                        //create a new wrapper
                        ConverterWrapper wrapper = new ConverterWrapper(token, isLicenceValid, false);
                        status = true;
                        lock (_converterLock)
                        {
                            this._converterMap[token.Name] = wrapper;
                        }
                        FENROBEXConfigurationManager.Instance.UpdateConvertersTypes();
                    }
                }
                this.WriteMessageLog("Add On Manager - Finished to install converter :" + configurations.AddOnName, EventLogEntryType.Information);

                if (!status)
                {
                    this.WriteMessageLog("Add-On " + configurations.AddOnName + " Version : " + configurations.AddOnVersion + " was not found", EventLogEntryType.Error);
                    throw new ErrorException(PQZStatus.GeneralError_AddOnProtocolLoadFailed, "");
                }

            }
        }

        /// <summary>
        /// scan for tasks that exist in the pipeline folder
        /// </summary>
        private void StartUpTasks(string pipelineRoot)
        {

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            this.ScanForTasks(pipelineRoot, GetTaskFolder());

            stopwatch.Stop();
            Console.WriteLine("Scan Tasks " + stopwatch.ElapsedMilliseconds + " ms");
            stopwatch.Reset();
            stopwatch.Start();
            this.InitTasks();

            stopwatch.Stop();
            Console.WriteLine("Start Tasks " + stopwatch.ElapsedMilliseconds + " ms");

            IsTasksLoaded = true;
        }

        private string GetTaskFolder()
        {
            string taskFolderPath = Path.Combine(_baseFolderName, ADDONS_FOLDER, TASK_FOLDER);
            return taskFolderPath;
        }

        /// <summary>
        /// The same folder is read by GetAddOnUICompressFolder and written by InstallTask, so the
        /// three must agree on AddOnsUI\Tasks\&lt;name&gt;.
        /// </summary>
        private string GetTaskUIFolder()
        {
            string taskUIFolderPath = Path.Combine(_baseFolderName, ADDONS_UI_FOLDER, TASK_FOLDER);
            return taskUIFolderPath;
        }

        /// <summary>
        /// Refreshes the store and lists task tokens on this thread, then handles each token in
        /// parallel. A task already mapped under the token's name is replaced only when its license
        /// has just become valid. On a local machine server, tasks that cannot run locally are
        /// removed from the map again. The shared dll zip is extracted for tasks that ask for it,
        /// and a failing token raises an event and does not stop the others.
        /// </summary>
        private void ScanForTasks(string pipelineRoot, string taskFolder)
        {
            if (Directory.Exists(taskFolder))
            {
                try
                {
                    base.WriteMessageLog("FENROBEX 5 - Add-On Manager :Start scanning for tasks", EventLogEntryType.Information);
                    try
                    {
                        AddInStore.UpdateAddIns(taskFolder);
                    }
                    catch
                    {
                        base.WriteMessageLog("FENROBEX 5 - Add-On Manager : fail to update task add ins", EventLogEntryType.Error);
                    }

                    Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(ITaskFactory), pipelineRoot, taskFolder);

                    base.WriteMessageLog("FENROBEX 5 - Add-On Manager :Finished scanning for tasks", EventLogEntryType.Information);

                    Parallel.ForEach(tokens, (token) =>
                    {
                        try
                        {
                            bool isLicenceValid = IsLicenceAdded(token);
                            base.WriteMessageLog("FENROBEX 5 - Add-On Manager :Start loading task: " + token.Name, EventLogEntryType.Information);
                            TaskWrapper wrapper;

                            // An existing wrapper with an invalid license is kept when the new
                            // check is still invalid; an existing valid one is always kept.
                            if (_tasksMap.TryGetValue(token.Name, out wrapper))
                            {
                                //in case license have been deleted remove existing wrapper from map and load again
                                if (isLicenceValid && !wrapper.AddOnDetails.IsLicenseValid)
                                {
                                    lock (_taskLock)
                                    {
                                        this._tasksMap.Remove(wrapper.GetAddOnCode());
                                        wrapper.Dispose();
                                    }

                                    AddTaskWrapper(token, isLicenceValid, out wrapper);
                                }
                            }
                            else
                            {
                                AddTaskWrapper(token, isLicenceValid, out wrapper);
                            }

                            try
                            {
                                //a task that does not run on local is removed when this is a local machine server
                                if (!wrapper.IsRunOnLocal && FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                                {
                                    lock (_taskLock)
                                    {
                                        this._tasksMap.Remove(wrapper.GetAddOnCode());
                                    }
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // Extracts into Tasks\<token name>, the folder the token was
                                // loaded from; failures here are ignored and do not stop the task
                                // from loading.
                                if (wrapper.DoCopyIntelDLL)
                                {
                                    string taskPath = Path.Combine(taskFolder, token.Name);
                                    CopyAndExctractMKlFilesIfNeeded(taskPath);
                                }
                            }
                            catch
                            {
                            }

                            base.WriteMessageLog("FENROBEX 5 - Add-On Manager :Finished loading task: " + token.Name, EventLogEntryType.Information);

                        }
                        catch (Exception ex)
                        {
                            List<string> lst = new List<string>();
                            lst.Add(token.Name);
                            lst.Add(ex.Message);
                            SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnsThatAppearsInFolder,
                            TelroLor.PQZDateTime.UtcNowTelroLor, lst, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);

                            base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Task Addons. ex: " + ex.Message, EventLogEntryType.Error);
                        }
                    });
                }
                catch (Exception ex)
                {
                    List<string> lst = new List<string>();
                    lst.Add(TASK_FOLDER);
                    lst.Add(ex.Message);
                    SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnsThatAppearsInFolder,
                        TelroLor.PQZDateTime.UtcNowTelroLor, lst, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
                    base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Task Addons. ex : " + ex.Message, EventLogEntryType.Error);
                }

            }
            else
            {
                base.WriteMessageLog("FENROBEX 5 - Add-On Manager : Fail to load Task Addons", EventLogEntryType.Error);
                SystemEvent stNotification = (new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailToLoadAddOnFolderDoesnotExist,
                        TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { taskFolder }, (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(stNotification);
            }
        }

        /// <summary>
        /// The out parameter is assigned before the map insert. Dictionary.Add throws
        /// ArgumentException if the code is already mapped, so two tokens that report the same code
        /// leave only the first mapped, and the second fails into the per-token catch.
        /// </summary>
        private void AddTaskWrapper(AddInToken token, bool isLicenseValid, out TaskWrapper wraper)
        {
            wraper = CreateTaskWraper(token, isLicenseValid, false);

            lock (_taskLock)
            {
                this._tasksMap.Add(wraper.GetAddOnCode(), wraper);
            }
        }

        /// <summary>
        /// Runs after the parallel scan has finished and initializes every mapped task, licensed or
        /// not, with an empty configuration and the two request callbacks. A failure raises a
        /// FailedToInitializeTaskAddons event and the loop continues.
        /// </summary>
        private void InitTasks()
        {
            foreach (TaskWrapper task in _tasksMap.Values)
            {
                try
                {
                    task.Initialize("", null, null, RequestBinary, RequestXML);
                }
                catch (Exception ex)
                {
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FailedToInitializeTaskAddons,
                    TelroLor.PQZDateTime.UtcNowTelroLor, (byte)120, ex.Message, string.Empty, string.Empty, string.Empty, EventStatusEnum.Start));
                }
            }
        }

        /// <summary>
        /// Every task wrapper in this class is built with an empty string as its second argument.
        /// </summary>
        private TaskWrapper CreateTaskWraper(AddInToken token, bool isLicenceValid, bool isEmbedded)
        {
            return new TaskWrapper(token, "", isLicenceValid, isEmbedded);
        }

        /// <summary>
        /// Refresh running instances based on updated versions
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="taskVersion"></param>
        private void RefreshTask(string taskName, string taskVersion)
        {
            var _taskFolder = GetTaskFolder();
            AddInStore.UpdateAddIns(_taskFolder);

            Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(ITaskFactory), GetAddOnsPipelineFolder(), _taskFolder);
            foreach (AddInToken token in tokens)
            {
                if (token.Name.Equals(taskName) && token.Version.Equals(taskVersion))
                {
                    bool isLicenceValid = IsLicenceAdded(token);

                    TaskWrapper wrapper = CreateTaskWraper(token, isLicenceValid, false);
                    wrapper.Initialize("", null, null, RequestBinary, RequestXML);
                    lock (_taskLock)
                    {
                        this._tasksMap.Add(wrapper.GetAddOnCode(), wrapper);
                    }

                }
            }

        }
        /// <summary>
        /// Refresh running instances based on updated versions
        /// </summary>
        /// <param name="addonName"></param>
        /// <param name="addonVersion"></param>
        private void RefreshConverters(string addonName, string addonVersion)
        {
            var _convertersFolder = GetConverterFolder();
            AddInStore.UpdateAddIns(_convertersFolder);

            Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(IConverter), GetAddOnsPipelineFolder(),
                _convertersFolder);
            foreach (AddInToken token in tokens)
            {
                if (token.Name.Equals(addonName) && token.Version.Equals(addonVersion))
                {
                    bool isLicenceValid = IsLicenceAdded(token);

                    ConverterWrapper wrapper = new ConverterWrapper(token, isLicenceValid, false);
                    wrapper.Initialize("", null, null, RequestBinary, RequestXML);
                    lock (_converterLock)
                    {
                        this._converterMap[token.Name] = wrapper;
                    }

                }
            }

        }


        /// <summary>
        /// Uninstalls any task mapped under the configuration's name, including its folders, and
        /// then clears the old folders. It extracts the zip into Tasks\Temp, moves Logic to
        /// Tasks\&lt;name&gt; and UI to AddOnsUI\Tasks\&lt;name&gt;, and installs an optional
        /// compliance file. When loadTaskToAddonMap is true it initializes and maps the matching
        /// token. Any failure is logged and rethrown, leaving Temp in place.
        /// </summary>
        private void InstallTask(byte[] addOnData, AddOnConfiguration configurations, bool loadTaskToAddonMap)
        {
            this.WriteMessageLog("Add On Manager - Install Task", EventLogEntryType.Information);

            TaskWrapper task;
            if (_tasksMap.TryGetValue(configurations.AddOnName, out task))
            {
                this.WriteMessageLog("Add On Manager - Task add-on exists - uninstall task", EventLogEntryType.Error);
                UninstallAddon(task.AddOnDetails);
            }

            try
            {
                var _taskFolder = GetTaskFolder();
                var _taskUIFolder = GetTaskUIFolder();
                if (!Directory.Exists(_taskFolder))
                {
                    Directory.CreateDirectory(_taskFolder);
                }

                if (!Directory.Exists(_taskUIFolder))
                {
                    Directory.CreateDirectory(_taskUIFolder);
                }

                string tempFolderPath = Path.Combine(_taskFolder, ADD_ON_TASK_TEMP_FOLDER_NAME);
                string logicTempFolderPath = Path.Combine(tempFolderPath, ADD_ON_TASK_LOGIC_FOLDER_NAME);
                string uiTempFolderPath = Path.Combine(tempFolderPath, ADD_ON_TASK_UI_FOLDER_NAME);
                string complianceTempFolderPath = Path.Combine(tempFolderPath, ADD_ON_TASK_COMPLIANCE_FOLDER_NAME);
                string addOnLogicfolderPath = Path.Combine(_taskFolder, configurations.AddOnName);
                string addOnUIfolderPath = Path.Combine(_taskUIFolder, configurations.AddOnName);

                // Deleting Temp recursively also removes its Logic, UI and Compliance subfolders,
                // so the three checks that follow only act if this delete was skipped.
                if (Directory.Exists(tempFolderPath))
                {
                    Directory.Delete(tempFolderPath, true);
                }

                if (Directory.Exists(logicTempFolderPath))
                {
                    Directory.Delete(logicTempFolderPath, true);
                }

                if (Directory.Exists(uiTempFolderPath))
                {
                    Directory.Delete(uiTempFolderPath, true);
                }

                if (Directory.Exists(complianceTempFolderPath))
                {
                    Directory.Delete(complianceTempFolderPath, true);
                }
                
                // Failing to remove the old folders (for example when files are in use) becomes a
                // GeneralError_AddOnFailedToOverwrite error instead of the raw IO exception.
                try
                {
                    //delete sources
                    if (Directory.Exists(addOnLogicfolderPath))
                        Directory.Delete(addOnLogicfolderPath, true);
                    if (Directory.Exists(addOnUIfolderPath))
                        Directory.Delete(addOnUIfolderPath, true);
                }
                catch (Exception ex)
                {
                    WriteMessageLog(ex.Message, EventLogEntryType.Error);
                    throw new ErrorException(PQZStatus.GeneralError_AddOnFailedToOverwrite, "");
                }

                FilesCompressor.ExtractZipDataAndCreateFile(addOnData, tempFolderPath);

                // The zip must contain both Logic and UI at its root; if either is missing,
                // Directory.Move throws and the install fails through the catch below.
                Directory.Move(logicTempFolderPath, addOnLogicfolderPath);
                Directory.Move(uiTempFolderPath, addOnUIfolderPath);

                // The decision comes from the configuration, while ScanForTasks decides the same
                // thing from the wrapper's flag.
                if (configurations.CopyIntelDlls)
                {
                    CopyAndExctractMKlFilesIfNeeded(addOnLogicfolderPath);
                }

                bool status = false;
                bool isThereCompliances = false;
                string compliancesFilePath = "";

                if (Directory.Exists(complianceTempFolderPath))
                {
                    isThereCompliances = true;
                    string[] files = Directory.GetFiles(complianceTempFolderPath);
                    // Only the first file of the Compliance folder is used; Directory.GetFiles
                    // returns full paths, so Path.Combine with that rooted second argument gives
                    // back files[0] unchanged.
                    if (files.Length > 0)
                    {
                        string complianceFilePath = Path.Combine(complianceTempFolderPath, files[0]);
                        FileInfo fileInfo = new FileInfo(complianceFilePath);
                        // The file keeps its name and replaces any file of that name in the
                        // service compliance standards folder; the new path is stored on the
                        // configuration that InstallAddOn returns.
                        compliancesFilePath = Path.Combine(FENROBEXConfigurationManager.Instance.ServiceComplianceStandardsFolder, fileInfo.Name);
                        if (File.Exists(compliancesFilePath))
                        {
                            File.Delete(compliancesFilePath);
                        }

                        File.Move(complianceFilePath, compliancesFilePath);
                        configurations.CompliancePath = compliancesFilePath;
                    }
                }

                if (loadTaskToAddonMap)
                {
                    AddInStore.UpdateAddIns(_taskFolder);
                    Collection<AddInToken> tokens = AddInStore.FindAddIns(typeof(ITaskFactory), GetAddOnsPipelineFolder(), _taskFolder);
                    foreach (var token in tokens)
                    {
                        if (token.Name.Equals(configurations.AddOnName) && token.Version.Equals(configurations.AddOnVersion.ToString()))
                        {
                            bool isLicenceValid = IsLicenceAdded(token);

                            TaskWrapper wrapper = CreateTaskWraper(token, isLicenceValid, false);
                            wrapper.Initialize("", null, null, RequestBinary, RequestXML);
                            status = true;
                            lock (_taskLock)
                            {
                                // Uses Add, so a code that is still mapped throws
                                // ArgumentException into the catch below after the wrapper was
                                // initialized.
                                _tasksMap.Add(wrapper.GetAddOnCode(), wrapper);
                            }
                        }
                    }

                    // Compliance is loaded only when the add-on is loaded into the map, not for an
                    // install that only copies files.
                    if (isThereCompliances)
                    {
                        FENROBEXComplianceManager.Instance.LoadComplianceFromFile(compliancesFilePath);
                    }

                    // A missing token is only logged here, whereas InstallConverter throws in the
                    // same case.
                    if (!status)
                    {
                        this.WriteMessageLog("Add-On " + configurations.AddOnName + " Version : " + configurations.AddOnVersion + " was not found", EventLogEntryType.Error);

                    }
                }

                this.WriteMessageLog("Add On Manager - Finished to install task :" + configurations.AddOnName, EventLogEntryType.Information);

                // Temp is removed only on success; a failed install leaves it, and the next
                // install deletes it first.
                if (Directory.Exists(tempFolderPath))
                {
                    Directory.Delete(tempFolderPath, true);
                }
            }
            catch (Exception ex)
            {
                this.WriteMessageLog("Add On Manager - Fail to install Add-On : " + ex.Message, EventLogEntryType.Error);
                throw ex;
            }
        }

        /// <summary>
        /// Reads the token's AddIn qualification data. It returns false unless both
        /// IsLicenceRequired and a non-empty AddOnCode are present. If IsLicenceRequired parses as
        /// true, the token's version must parse and be licensed for that code; any other value,
        /// including text that does not parse, counts as not required and returns true. For
        /// example, IsLicenceRequired "False" with code X gives true, "True" with version 2.0 asks
        /// the license manager for X 2.0, and "True" with an unparsable version gives false.
        /// </summary>
        private static bool IsLicenceAdded(AddInToken token)
        {
            IDictionary<string, string> addinAttributes;
            if (token.QualificationData.TryGetValue(AddInSegmentType.AddIn, out addinAttributes))
            {
                string isLicenceRequired = string.Empty;
                if (addinAttributes.TryGetValue("IsLicenceRequired", out isLicenceRequired))
                {
                    string addOnCode = string.Empty;
                    if (addinAttributes.TryGetValue(ADD_ON_CODE, out addOnCode))
                    {
                        if (!String.IsNullOrEmpty(addOnCode))
                        {
                            bool isLicenceUsed = false;
                            Boolean.TryParse(isLicenceRequired, out isLicenceUsed);
                            if (isLicenceUsed)
                            {
                                Version addOnVersion;
                                if (Version.TryParse(token.Version, out addOnVersion))
                                {
                                    return IsAddonLicensed(addOnCode, addOnVersion);
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Resets the mapping, then parses every file in the protocol mapping folder, skipping
        /// files that fail. Each success overwrites the previous one, so the last parsed file wins;
        /// Directory.GetFiles does not promise any order. A missing folder leaves the mapping null.
        /// </summary>
        private void BuildPQZProtocolMapping()
        {
            this._PQZPtotocolMapping = null;
            string mapFolder = FENROBEXConfigurationManager.Instance.ProtocolMappingFolder;
            try
            {
                string[] files = Directory.GetFiles(mapFolder);
                foreach (string mapFile in files)
                {

                    try
                    {
                        using (FileStream fileStream = new FileStream(mapFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {

                            this._PQZPtotocolMapping = PQZxmlReader.BuildProtocolMapping(fileStream);
                        }
                    }
                    catch
                    {
                    }
                }

            }
            catch
            {
                //do nothing
            }
        }

        /// <summary>
        /// Gives Gateway\PQZ\Configurations\Mappings under the add-ons folder.
        /// </summary>
        private string CreatePQZMappingFolderPath()
        {
            string gatewayFolder = GetGatewayFolder();

            return Path.Combine(gatewayFolder, GATEWAY_PQZ_FOLDER_NAME, CONFIGURATION_FOLDER,
                MAPPINGS_FOLDER);
        }

        #endregion

        /// <summary>
        /// One lock per map (gateways, tasks, converters); _initLock is used only around building
        /// the protocol mapping in the constructor.
        /// </summary>
        private object _gatewayLock = new object();
        private object _taskLock = new object();
        private object _converterLock = new object();
        private object _initLock = new object();
    }
}
