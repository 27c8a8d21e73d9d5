/*
 * Holds the state of one physical measuring unit that the server reads from and collects files
 * for. The constructor fixes the unit's identity flags and time limits, and creates the parameter
 * maps. Initiate then loads stored configuration to build the device and file-fetch gateways,
 * choose the converter kind and reset all scan, download, binary, historical, instant and event
 * bookkeeping. Most per-fetch state lives in dictionaries keyed by FetchParametersInfo, and these
 * are created in Initiate rather than the constructor. Setting FileFetcherStatus or
 * FetchingDataStatus always calls UpdateDeviceConnection. Last-loaded file positions are saved in
 * the configuration as one flat list of alternating name and position strings.
 */
using FENROBEX.AddOn.HostView;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.FTP;
using FTPErrorEnum = FENROBEX.FTP.Common.FTPErrorEnum;
using FENROBEX.PowerQuality;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.FileProcess;
using FENROBEX.Service;
using TelroLor;
using Common.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Common;
using FENROBEX.Server.Common;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        /// <summary>
        /// Initiate matches these names against the CONVERTER_TYPE setting with Contains, not
        /// equality, so a value such as "PQDIF_V2" still selects the PQDIF branch.
        /// </summary>
        private const string COMTRADE_CONVERTER_NAME = "COMTRADE";
        private const string PQDIF_CONVERTER_NAME = "PQDIF";
        private const string NOT_SPECIFY_CONVERTER_NAME = "NOT_SPECIFY";
        private const string UPLOADING_FORMAT = ".Uploading_";
        internal TransferDataStatus TransferDataStatus { get; set; }
        public Guid RealTimeSessionID { get; private set; }
        // to hold settings from the DB
        private bool _isDirectDevice;
        private Guid _remoteComponentId;
        private Guid _remoteServerId;
        /// <summary>
        /// Set once in the constructor, in ticks, from the global binary maximum duration.
        /// </summary>
        private readonly long DURATION_TO_TEST_FOR_BINARY_REQUEST;
        /// <summary>
        /// One day in ticks; a longer availability range has to be split into queries no longer
        /// than this.
        /// </summary>
        private readonly long MAX_DURATION_FOR_1_QUERY_IN_DATA_AVILABILITY;
        private const int MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_DATA_FETCH_REQUEST = 1000;
        /// <summary>
        /// Used together with _lastCaloibrationInfoRequest and _lastCalibrationResult, declared at
        /// the end of the class.
        /// </summary>
        private readonly TimeSpan MAX_TIME_TO_ASK_FOR_CALIBRATION;
        private ReportPrmStatusEnum _reportPrmStatusType;
        private List<string> _reportDisabledPrmsList;
        /// <summary>
        /// A physical unit over its own database. isInnerBrand and isInvestigation are fixed for the
        /// unit's life; the rest of the state is loaded by Initiate.
        /// </summary>
        public FENROBEXPhysicalComponent(Guid guid, FENROBEX.Server.DataBase.ComponentDAL.FENROBEXLocalComponentDAL dal, bool isInnerBrand, string unitType, bool isInvestigation)
            : base(guid, unitType, dal)
        {
            IsInnerBrand = isInnerBrand;
            IsInvestigation = isInvestigation;
            // Binary requests longer than the maximum binary duration are logged as large.
            DURATION_TO_TEST_FOR_BINARY_REQUEST = FENROBEX.Data.Configurations.GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor;
            // Data availability is queried one day at a time.
            MAX_DURATION_FOR_1_QUERY_IN_DATA_AVILABILITY = PQZTimeSpan.FromDays(1).TicksTelroLor;
            // The device is asked for its calibration info at most every 10 minutes.
            MAX_TIME_TO_ASK_FOR_CALIBRATION = TimeSpan.FromMinutes(10);
            // These four collections are created here rather than in Initiate, so they exist as
            // soon as the object is built and are not replaced when Initiate runs again.
            _reportDisabledPrmsList = new List<string>();
            RequestedParamToSupportedParam = new Dictionary<MeasurementParameterBase, List<MeasurementParameterBase>>();
            NotSupportedParametersForInstanceData = new HashSet<MeasurementParameterBase>();
            // A concurrent dictionary, unlike the two maps above, so it can be updated from
            // several threads without an outside lock.
            ConvertedParamsToOriginalsMap = new ConcurrentDictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>>();
        }

        #region Fetch Configurations

        /// <summary>
        /// Calls the base Initiate first, then loads this unit's settings; the order of the steps
        /// below matters only where a later step reads a flag or gateway set by an earlier one.
        /// </summary>
        public override void Initiate()
        {
            base.Initiate();
            GetLastConfiguration<byte>(StandardConfigurationEnum.DevicesType);
            // The gateway is built only when a GATEWAY_CODE is stored; if the
            // FENROBEXDeviceGateway constructor throws for any reason, the error is swallowed and
            // DeviceGateway stays null, so code using it must allow for null.
            if (TryGetLastConfiguration(new CustomConfiguration(CustomConfigurationEnum.GATEWAY_CODE, FENROBEXType.STRING), out string appType))
            {
                try
                {
                    DeviceGateway = new FENROBEXDeviceGateway(_compID, appType);
                }
                catch
                {
                    DeviceGateway = null;
                }
            }
            else
            {
                DeviceGateway = null;
            }
            // Built the same way as DeviceGateway but from FILE_GATEWAY_CODE, and independently of
            // it: either gateway can exist without the other.
            if (TryGetLastConfiguration(new CustomConfiguration(CustomConfigurationEnum.FILE_GATEWAY_CODE, FENROBEXType.STRING), out string FileFetechAppName))
            {
                try
                {
                    FileFetchGateway = new FENROBEXDeviceGateway(_compID, FileFetechAppName);
                }
                catch
                {
                    FileFetchGateway = null;
                }
            }
            else
            {
                FileFetchGateway = null;
            }

            // check if this is the external DB component
            TryGetLastConfiguration(StandardConfigurationEnum.STD_IS_EXTERNAL_DB, out _isExternalDB);
            // PQZDateTime.MinValue marks "never done yet" for each of the last-time fields reset
            // here and below.
            IsComponentScanning = false;
            IsComponentDownloading = false;
            LastScanningTime = PQZDateTime.MinValue;
            LastDownloadingTime = PQZDateTime.MinValue;
            // The converter checks run in a fixed order and only ever set a flag to true. A value
            // containing both "COMTRADE" and "PQDIF" therefore counts as COMTRADE only, and a
            // missing or empty value leaves all three flags unchanged.
            if (TryGetLastConfiguration(new CustomConfiguration(CustomConfigurationEnum.CONVERTER_TYPE, FENROBEXType.STRING), out string type))
            {
                if (!string.IsNullOrEmpty(type))
                {
                    if (type.Contains(COMTRADE_CONVERTER_NAME)) IsComtradeComponent = true;
                    else if (type.Contains(PQDIF_CONVERTER_NAME))
                    {
                        IsPQDIFComponent = true;
                        // A PQDIF converter also turns on DoSetParameters; the other converter
                        // kinds leave it as it is.
                        DoSetParameters = true;
                    }
                    else if (type.Contains(NOT_SPECIFY_CONVERTER_NAME)) IsNotSpecifyConverterComponent = true;
                }
            }
            IsComponentProcessingFile = false;
            IsSearchingFilesInIncoming = false;
            // Progress tracking and the queue of files to process are replaced with empty
            // instances, dropping anything left from an earlier run.
            _filesProgress = new Dictionary<string, FileProgress>();
            _filesPathAndProcessAttempts = new ConcurrentQueue<FilePathAndProcessAttempts>();
            _numberOfRunningTasks = 0;
            NumberOfProcessedFilesInIteration = 0;
            bool res;
            // A missing DoBackupFiles setting means no backups.
            if (!TryGetLastConfiguration(StandardConfigurationEnum.DoBackupFiles, out res)) res = false;
            DoBackupFiles = res;

            _downloadFilesProgressCollection = new Dictionary<string, UploadDownloadFileProgress>();

            IsComponentFetchingConfiguration = false;
            LastTimeFetchingConfigurations = PQZDateTime.MinValue;
            LastResponseTimeOfFetchConfigurations = PQZDateTime.MinValue;
            LastTimeOfFetchInstantConfigurations = PQZDateTime.MinValue;

            // A missing DoesDeviceSupportFileListing setting is taken as true. Only the false case
            // changes FileFetcherStatus, to NotSupporting, which goes through its setter and so
            // also calls UpdateDeviceConnection; otherwise the status is left as it was.
            bool doesSupportFetching = true;
            if (!TryGetLastConfiguration(StandardConfigurationEnum.DoesDeviceSupportFileListing, out doesSupportFetching))
            {
                doesSupportFetching = true;
            }
            if (!doesSupportFetching)
            {
                FileFetcherStatus = FileFetcherStatusEnum.NotSupporting;
            }
            IsComponentFetchingBinaryData = false;
            LastBinaryFetchingTime = PQZDateTime.MinValue;
            LastBinaryEndTime = 0;

            // Historical fetch, refetch and instant fetch flags, times and end ticks are all kept
            // per FetchParametersInfo, so several fetch configurations can run and be tracked
            // separately.
            IsComponentFetchingHistoricalData = new Dictionary<FetchParametersInfo, bool>();
            LastHistoricalDataFetchingTime = new Dictionary<FetchParametersInfo, PQZDateTime>();
            LastHistoricalDataEndTime = new Dictionary<FetchParametersInfo, long>();
            LastTimeHistoricalDataMsrPrmRefresh = PQZDateTime.MinValue;

            IsComponentRefetchingHistoricalData = new Dictionary<FetchParametersInfo, bool>();
            LastHistoricalRefetchDataEndTime = new Dictionary<FetchParametersInfo, long>();
            LastHistoricalDataRefetchingTime = new Dictionary<FetchParametersInfo, PQZDateTime>();

            IsComponentFetchingInstanceData = new Dictionary<FetchParametersInfo, bool>();
            LastInstanceDataFetchingTime = new Dictionary<FetchParametersInfo, PQZDateTime>();

            // For each fetch configuration this maps every parameter to its latest value and the
            // time range that value covers.
            FetchInfoToPrmDataAndTimeMap = new Dictionary<FetchParametersInfo, Dictionary<MeasurementParameterBase, Tuple<TimeRangeInTicks, BaseValue>>>();
            InstantDataParamSet = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();


            IsFetchingInstantDataUsingSyncUtil = false;
            LastTimeInstantDataMsrPrmRefresh = PQZDateTime.MinValue;
            // A new lock is created on each Initiate call; it guards the instant fetch
            // dictionaries declared in the Instant Calculation region.
            InstantFetchInfoLock = new ReaderWriterLockSlim();

            IsComponentFetchingEvents = false;
            LastTimeFetchingEvents = PQZDateTime.MinValue;
            LastResponseTimeOfFetchEvents = PQZDateTime.MinValue;
            
            // Clearing both binary bounds means no binary request range is pending after
            // initialisation.
            _binaryStartTime = null;
            _binaryEndTime = null;

            IsServerNeedsToCalculateParameters = _DAL.IsServerNeedsToCalculateParameters();

            string configName = string.Empty;

            bool isConfigUpdatedBefore = TryGetLastConfiguration(StandardConfigurationEnum.LastVersionUpdatedFrom, out configName);

            Version fetchedVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (!isConfigUpdatedBefore || new Version(configName) < fetchedVersion)
            {
                // if not previously configured or is an earlier configured version,
                // set the latest version of fetching
                this.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.LastVersionUpdatedFrom, new FENROBEXValue<string>(fetchedVersion.ToString(), FENROBEXType.STRING), null),
                    PQZDateTime.UtcNowTelroLor, "");
            }

            // The unit type's parameter list is used only to decide whether the unit has real-time
            // parameters.
            List<Data.Measurements.ParameterOfUnit.ParameterOfUnit> parameterDetailsList = FENROBEXConfigurationManager.Instance.GetParameterDetailsList(
                this.UnitType);

            // Investigation unit types never support instant parameters. Other types support them
            // as soon as one parameter has DoesSupportRT; if none does, IsSupportInstatntParams is
            // left unchanged here rather than being set to false.
            if (FENROBEXConfigurationManager.Instance.IsUnitInvestigation(this.UnitType))
            {
                IsSupportInstatntParams = false;
            }
            else
            {
                foreach (var prmOfUnit in parameterDetailsList)
                {
                    if (prmOfUnit.DoesSupportRT)
                    {
                        IsSupportInstatntParams = true;
                        break;
                    }
                }
            }

            // Remote-component settings are loaded only when this server runs as a remote server.
            if (FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.REMOTE_SERVER)
            {
                SetFENROBEXRemoteComponent();
            }

            bool connectDevice = false;
            if (!TryGetLastConfiguration(StandardConfigurationEnum.ConnectDeviceOnStartup, out connectDevice))
            {
                connectDevice = false;
            }
            // The connection is opened on a background task and Initiate returns without waiting
            // for it or seeing its result.
            if (connectDevice)
            {
                Task.Run(() => DeviceGateway.TryOpenConnection());
            }

            bool connectFileFetchDevice = false;

            // Both conditions must hold: the setting must exist and be true. The null-conditional
            // call does nothing when no file-fetch gateway was built.
            if (TryGetLastConfiguration(StandardConfigurationEnum.ConnectFileFetchingDeviceOnStartup, out connectFileFetchDevice) && connectFileFetchDevice)
            {
                Task.Run(() => FileFetchGateway?.TryOpenConnection());
            }
        }

        public override void InitiateDB()
        {
            // Initialises the data layer as a process-data-manager component, passing true as the
            // second argument.
            _DAL.Init(ComponentType.COMPONENT_CTD_100_PROCESS_DATA_MANAGER_BASE, true);
        }
        public override void InitiateUnitType()
        {
            // Reads the unit type name directly from the data layer's last stored configuration.
            UnitType = _DAL.GetLastConfiguration<string>(StandardConfigurationEnum.UnitTypeName);
        }

        #endregion Set and Get Data from Config

        #region Set and Get Data


        #region Calculation
        /// <summary>
        /// Maps a requested parameter to the device-supported parameters that stand in for it.
        /// </summary>
        public Dictionary<MeasurementParameterBase, List<MeasurementParameterBase>> RequestedParamToSupportedParam { get; set; }
        public HashSet<MeasurementParameterBase> NotSupportedParametersForInstanceData { get; set; }
        public ConcurrentDictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> ConvertedParamsToOriginalsMap
        {
            get;set;
        }
        #endregion Calculation

        #region Scanning
        public bool IsComponentScanning { get; set; }

        public bool IsComponentDownloading { get; set; }
       
        public bool IsSearchingFilesInIncoming { get; set; }
        public int NumberOfScannedFiles { get; set; }
        public PQZDateTime LastScanningTime { get; set; }
        public PQZDateTime LastScanningTimeForLog { get; set; }
        public PQZDateTime LastDownloadingTime { get; set; }
        public PQZDateTime LastDownloadingTimeForLog { get; set; }
        public PQZTimeSpan RemainingTimeForScanning { get; set; }
        private FileFetcherStatusEnum _fileFetcherStatus;

        /// <summary>
        /// Control File Fetching from Folder
        /// </summary>
        public FileFetcherStatusEnum FileFetcherStatus
        {
            get { return _fileFetcherStatus; }
            set
            {
                _fileFetcherStatus = value;
                UpdateDeviceConnection();
            }
        }
        public FTPErrorEnum FTPError { get; set; }
        public string LastDownloadedFileName { get; set; }
        public Dictionary<string, string> HighestIndexFile { get; set; }
        public Dictionary<string, string> CurrentHighestIndexFile { get; set; }
        private ConcurrentDictionary<string, long> _currentDownloadFilesOffset;
        /// <summary>
        /// Read-only from outside; callers change the dictionary's contents, not the reference.
        /// </summary>
        public ConcurrentDictionary<string, long> CurrentDownloadFilesOffset
        {
            get { return _currentDownloadFilesOffset; }
        }
        #endregion Scanning

        #region Configurations

        public bool IsComponentFetchingConfiguration { get; set; }
        public PQZDateTime LastTimeFetchingConfigurations { get; set; }
        public PQZDateTime LastResponseTimeOfFetchConfigurations { get; set; }
        public PQZDateTime LastTimeOfFetchInstantConfigurations { get; set; }

        //for channels
        public HashSet<uint> EnabledChannelSet { get; set; }
        //for waveformParams        
        public HashSet<uint> EnabledNetSet { get; set; }
        public HashSet<uint> EnabledFeederSet { get; set; }

        #endregion Configurations

        #region Binary

        public bool IsComponentFetchingBinaryData { get; set; }
        public PQZDateTime LastBinaryFetchingTime { get; set; }
        public long LastBinaryEndTime { get; set; }
        private PQZDateTime? _binaryStartTime;
        private PQZDateTime? _binaryEndTime;
        #endregion Binary

        #region Historical Calculation

        public Dictionary<FetchParametersInfo, bool> IsComponentFetchingHistoricalData { get; set; }
        public Dictionary<FetchParametersInfo, bool> IsComponentRefetchingHistoricalData { get; set; }
        // this is used for sending fetching to historical to sync with network
        public long SendFetchingToHistoricalLastTime { get; set; }
        public Dictionary<FetchParametersInfo, PQZDateTime> LastHistoricalDataFetchingTime { get; set; }
        public Dictionary<FetchParametersInfo, PQZDateTime> LastHistoricalDataRefetchingTime { get; set; }
        public Dictionary<FetchParametersInfo, long> LastHistoricalDataEndTime { get; set; }
        public Dictionary<FetchParametersInfo, long> LastHistoricalRefetchDataEndTime { get; set; }
        public DataRefetchHistoricalInfo DataFetchInfo { get; set; }
        public long LastDataTimeUpdateFetchToStartHistoricalCalc { get; set; }
        public PQZDateTime LastTimeTryingToInsertCalcBinaryCase { get; set; }
        public PQZDateTime LastTimeTryingToInsertCalcGeneralCase { get; set; }
        public long LastMinSummaryDataTimeForSyncInFetch { get; set; }
        public Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> HistoricalRefetchDataParams { get; set; }
        public bool IsPrmsUpdated { get; set; }
        public bool IsNeedToClearRefetchInfo { get; set; }
        public PQZDateTime LastTimeHistoricalDataMsrPrmRefresh { get; set; }
        public bool IsInsertingHistoricalPrmsToInit { get; set; }
        public bool IsNeedToUpdatePrmsDueToConfigurationChange { get; set; }
        public long ChangeConfTimeInTicks { get; set; }
        /// <summary>
        /// it's the config update time of extra electrical cfg in gateway
        /// </summary>
        public long LocalChangeConfTimeInTicks { get; set; }
        public bool IsChanginghElectrricalMapConf { get; set; }
        public List<long> ElectricalConfsChangedTime { get; set; }
        public List<long> ElectricalConfsChangedTimeForRefetch { get; set; }

        #endregion Historical Calculation

        #region Instant Calculation
        public bool IsInsertingInstPrmsToInit { get; set; }

        /// <summary>
        /// Guards the instant fetch state below; Initiate replaces it with a fresh lock.
        /// </summary>
        public ReaderWriterLockSlim InstantFetchInfoLock { get; set; }
        public Dictionary<FetchParametersInfo, bool> IsComponentFetchingInstanceData { get; set; }
        public Dictionary<FetchParametersInfo, PQZDateTime> LastInstanceDataFetchingTime { get; set; }
        public PQZDateTime LastTimeInstantDataMsrPrmRefresh { get; set; }
        public Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> InstantDataParamSet { get; set; }
        public bool IsFetchingInstantDataUsingSyncUtil { get; set; }
        public Dictionary<FetchParametersInfo, Dictionary<MeasurementParameterBase, Tuple<TimeRangeInTicks, BaseValue>>> FetchInfoToPrmDataAndTimeMap { get; set; }
        #endregion Instant Calculation

        #region Events
        public bool IsComponentFetchingEvents { get; set; }
        public PQZDateTime LastTimeFetchingEvents { get; set; }
        public PQZDateTime LastResponseTimeOfFetchEvents { get; set; }

        #endregion Events

        #region FetchingDatat

        /// <summary>
        /// Control the File Fetching from Measurement System 
        /// </summary>
        public FetchingDataStatusEnum FetchingDataStatus
        {
            get { return _fetchingDataStatus; }
            set
            {
                _fetchingDataStatus = value;
                UpdateDeviceConnection();
            }
        }

        #endregion FetchingData
        #endregion Set and Get Data

        #region Processing
        public override bool IsComponentFileProcessEnable
        {
            // Read from the configuration on every access rather than cached, so a change to the
            // setting takes effect at once.
            get { return GetLastConfiguration<bool>(StandardConfigurationEnum.IsFileProcessEnable); }
        }
        public override bool IsComponentProcessingFile { get; set; }

        public string ProcessingFileName { get; set; }

        /// <summary>
        /// Looks up the progress of the file named by ProcessingFileName and returns -1 when there
        /// is no entry. ProcessingFileName must not be null, because a Dictionary lookup throws on
        /// a null key.
        /// </summary>
        public double GetCurrentProcessingFileProgress()
        {
            FileProgress fileProgress = null;
            FilesProgress.TryGetValue(ProcessingFileName, out fileProgress);
            if (fileProgress != null)
            {
                return fileProgress.FileProcessProgress;
            }

            return -1;
        }

        public bool DoBackupFiles { get; set; }
        public int NumberOfProcessedFilesInIteration { get; set; }
        #endregion Processing

        #region LastLoadedFile

        /// <summary>
        /// Rebuilds the file-to-position map from the flat stored list by reading it two items at a
        /// time, name then position. For example, ["a.pqd","120","b.pqd","x"] yields {a.pqd: 120},
        /// because a position that does not parse as a long drops its pair. A repeated name keeps
        /// the last parsed position.
        /// </summary>
        public Dictionary<string, long> GetFileNameToPosition()
        {
            Dictionary<string, long> fileNameToPosition = new Dictionary<string, long>();
            FENROBEXValue<ListValuesContainer<string>> fileNameToPositionFENROBEXValue = this
                .GetLastConfiguration(StandardConfigurationEnum.Convert2PQDIFLastLoadedFile)
                .ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;

            // A missing or differently typed stored value is treated as an empty list, so the
            // result is an empty map.
            if (fileNameToPositionFENROBEXValue == null)
            {
                fileNameToPositionFENROBEXValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(),
                    FENROBEXType.VSTRING);
            }

            for (int i = 0; i < fileNameToPositionFENROBEXValue.Value.Count; i = i + 2)
            {
                long val;
                if (long.TryParse(fileNameToPositionFENROBEXValue.Value[i + 1], out val))
                {
                    fileNameToPosition[fileNameToPositionFENROBEXValue.Value[i]] = val;
                }
            }
            return fileNameToPosition;
        }

        /// <summary>
        /// The inverse of GetFileNameToPosition: it flattens the map into alternating name and
        /// position strings and stores them under Convert2PQDIFLastLoadedFile, stamped with the
        /// current UTC ticks. Any exception is logged as an error and not rethrown, and the two
        /// result flags from the data layer are ignored.
        /// </summary>
        public void UpdateFileNameToPosition(Dictionary<string, long> fileNameToPosition)
        {
            try
            {
                var aStringContainer = new ListValuesContainer<string>();
                foreach (var item in fileNameToPosition)
                {
                    aStringContainer.Add(item.Key);
                    aStringContainer.Add(item.Value.ToString());
                }
                var paramAndValue = new ConfigurationParameterAndValueContainer();
                paramAndValue.AddParamWithValue(StandardConfigurationEnum.Convert2PQDIFLastLoadedFile, aStringContainer);

                bool configValueNotSet;
                bool updated;
                this._DAL.SetConfigurationByUpdatingToNewValue(paramAndValue,
                    PQZDateTime.UtcNowTelroLor.TicksTelroLor, out configValueNotSet, out updated);
            }
            catch (Exception exx)
            {
                WriteLog(exx.ToString(), EventLogEntryType.Error);
            }
        }
        #endregion LastLoadedFile


        public bool IsServerNeedsToCalculateParameters { get; set; }
        #region device gateway
        public FENROBEXDeviceGateway DeviceGateway { get; set; }
        public FENROBEXDeviceGateway FileFetchGateway { get; set; }

        internal DeviceConnectionStatusEnum DeviceConnection { get; set; }

        /// <summary>
        /// Exposes the stored direct-device flag without checking the gateway.
        /// </summary>
        public bool IsComponentDirectedToDevice
        {
            get { return _isDirectDevice; }
        }
        #endregion device gateway

        #region Uploading

        private double _totalDownloadTime;
        private long _totalBytesDownloaded;
        private double _averageDownloadPerSecond;
        public double AverageDownloadTime { get { return _averageDownloadPerSecond; } }
        private double _downloadFileProgress;
        public double DownloadFileProgress { get { return _downloadFileProgress; } set { _downloadFileProgress = value; } }
        private Dictionary<string, FileProgress> _filesProgress;
        public Dictionary<string, FileProgress> FilesProgress { get { return _filesProgress; } }
        private double _filesProcessProgress;
        /// <summary>
        /// A stored value of exactly 0 is reported as -1, so callers cannot tell "no progress yet"
        /// from "not started".
        /// </summary>
        public double FilesProcessProgress
        {
            get
            {
                if (_filesProcessProgress == 0)
                {
                    return -1;
                }
                return _filesProcessProgress;
            }
            set { _filesProcessProgress = value; }
        }
        public int NumberOfFilesToProcess { get; set; }

        private ConcurrentQueue<FilePathAndProcessAttempts> _filesPathAndProcessAttempts;

        private Dictionary<string, UploadDownloadFileProgress> _downloadFilesProgressCollection;

        public Dictionary<string, UploadDownloadFileProgress> DownloadFilesProgressCollection
        {
            get { return _downloadFilesProgressCollection; }
            set { _downloadFilesProgressCollection = value; }
        }

        private int _numberOfRunningTasks;

        public int NumberOfRunningTasks
        {
            get { return _numberOfRunningTasks; }
            set { _numberOfRunningTasks = value; }
        }

        public ConcurrentQueue<FilePathAndProcessAttempts> FilesPathAndProcessAttempts
        {
            get { return _filesPathAndProcessAttempts; }
        }

        public int NumberOfFilesInQueue
        {
            // A live count of the concurrent queue, so it can change between reading it and acting
            // on it.
            get { return _filesPathAndProcessAttempts.Count; }
        }

        public int TotalNumberOfFilesToProcess { get; set; }

        private double _allFilesProcessProgress;
        public double AllFilesProcessProgress
        {
            get { return _allFilesProcessProgress; }
            set
            {
                _allFilesProcessProgress = value;
                if (_allFilesProcessProgress > 150)
                {
                    Console.WriteLine("oo");
                }
            }
        }

        /// <summary>
        /// Read from the data layer on every access; when the setting has never been stored,
        /// syncing to the unit is on by default.
        /// </summary>
        public bool SyncConfigurationsToUnit
        {
            get
            {
                bool val;

                if (!_DAL.TryGetLastConfiguration(StandardConfigurationEnum.SyncConfigurationsToUnit, out val))
                {
                    val = true;
                }

                return val;
            }
        }

        #endregion Uploading

        /// <summary>
        /// These three converter flags can be set only inside this class, and the code shown sets
        /// them only in Initiate.
        /// </summary>
        public bool IsComtradeComponent { get; private set; }
        public bool IsNotSpecifyConverterComponent { get; private set; }
        public bool IsPQDIFComponent { get; private set; }
        //for pqdif=file and setparam case: if false , it's the case with missing in content  
        public bool DoSetParameters { get; set; }

        /// <summary>
        /// Created with the object, not in Initiate, so it lasts for the component's whole life.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim prmsInGatewayMapLock = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Starts at DateTime.MinValue and is measured against MAX_TIME_TO_ASK_FOR_CALIBRATION;
        /// _lastCalibrationResult holds the answer from the most recent calibration request.
        /// </summary>
        private DateTime _lastCaloibrationInfoRequest = DateTime.MinValue;
        private ConfigurationParameterAndValue _lastCalibrationResult;
        private FetchingDataStatusEnum _fetchingDataStatus;
    }
}
