namespace FENROBEX.Data.RecordsContainer
{
    /// <summary>
    /// Wire codes for requests sent to a server, gateway or device. The underlying type is uint, so
    /// values above int.MaxValue are allowed. Many members are chained as "previous + 1", so
    /// inserting or reordering a chained member shifts the value of every member after it in that
    /// chain.
    /// </summary>
    public enum OperationType : uint
    {
        #region Server

        STOP_SERVER = 1,
        RESET_SERVER = STOP_SERVER + 1, 
        ADD_NEW_COMPONENT = RESET_SERVER + 1,
        ADD_EXISTING_COMPONENT = ADD_NEW_COMPONENT + 1,
        ADD_COMPONENT_FROM_EXISTING_DB = ADD_EXISTING_COMPONENT + 1,
        ADD_NEW_REMOTE_SERVER = ADD_COMPONENT_FROM_EXISTING_DB + 1,
        CREATE_SERVER_DATA_BASE = ADD_NEW_REMOTE_SERVER + 1,
        DELETE_SERVER_DATA_BASE = CREATE_SERVER_DATA_BASE + 1,
        DELETE_COMPONENT = DELETE_SERVER_DATA_BASE + 1,
        DELETE_ALL_COMPONENTS_FROM_SERVER = DELETE_COMPONENT + 1,
        DELETE_REMOTE_SERVERS = DELETE_ALL_COMPONENTS_FROM_SERVER + 1,
        DELETE_SEVER_AND_COMPONENTS = DELETE_REMOTE_SERVERS + 1,      
        /// <summary>
        /// This adds 2 rather than 1, so 13 is skipped and this member is 14. The chain then
        /// continues to ADD_EXISTING_SERVER = 18.
        /// </summary>
        GET_SERVER_SECRET_CODE = DELETE_SEVER_AND_COMPONENTS + 2,
        SET_SERVER_LICENSE = GET_SERVER_SECRET_CODE + 1,
        GET_LICENSE_FROM_SERVER = SET_SERVER_LICENSE + 1,
        CANCEL_ADD_COMPONENT_FROM_EXISTING_DB = GET_LICENSE_FROM_SERVER + 1,
        ADD_EXISTING_SERVER = CANCEL_ADD_COMPONENT_FROM_EXISTING_DB + 1,                

        /// <summary>
        /// This member and the next are fixed literals, so 19–25 and 27 are unused. The chain that
        /// follows runs from 29 up to 39.
        /// </summary>
        GET_DB_SERVICES = 26,
        GET_REMOTE_SERVER_STATUS = 28,
        GET_EXISTING_COMPONENTS = GET_REMOTE_SERVER_STATUS + 1,
        GET_EXISTING_COMPONENTS_NOT_CONNECTED_SERVER = GET_EXISTING_COMPONENTS + 1,
        DELETE_COMP_FROM_VIRTUAL_COMP = GET_EXISTING_COMPONENTS_NOT_CONNECTED_SERVER + 1,
        ADD_COMP_TO_VIRTUAL_COMP = DELETE_COMP_FROM_VIRTUAL_COMP + 1,
        GET_G4_DEVICE_NAME = ADD_COMP_TO_VIRTUAL_COMP + 1,
        GET_EXISTING_SERVERS = GET_G4_DEVICE_NAME + 1,
        GET_G5_DEVICE_NAME = GET_EXISTING_SERVERS + 1,
        ADD_SERVER_CERTIFICATE = GET_G5_DEVICE_NAME + 1,
        DELETE_SERVER_CERTIFICATES = ADD_SERVER_CERTIFICATE + 1,
        OPEN_SESSION_ON_DEVICE = DELETE_SERVER_CERTIFICATES + 1,
        GET_SERVER_SECRET_CODE_FROM_FILE_OR_NEW = OPEN_SESSION_ON_DEVICE + 1,
        #endregion

        #region LicenseService
        /// <summary>
        /// The chain runs 57–75, ending just below UPDATE_BLACK_LIST = 76. Adding a member to this
        /// chain would collide with 76.
        /// </summary>
        LICENSE_SERVICE_CREATE_LICENSE = 57,
        LICENSE_SERVICE_ACTIVATE_LICENSE = LICENSE_SERVICE_CREATE_LICENSE + 1,
        LICENSE_SERVICE_GET_SERVER_LICENSE = LICENSE_SERVICE_ACTIVATE_LICENSE + 1,
        LICENSE_SERVICE_GET_ALL_ACTIVATIONS_INFO = LICENSE_SERVICE_GET_SERVER_LICENSE + 1,
        LICENSE_SERVICE_RUN_SERVICE_SETUP = LICENSE_SERVICE_GET_ALL_ACTIVATIONS_INFO + 1,
        LICENSE_SERVICE_IS_LICENSE_IS_VALID = LICENSE_SERVICE_RUN_SERVICE_SETUP + 1,
        LICENSE_SERVICE_UPDATE_LICENSE = LICENSE_SERVICE_IS_LICENSE_IS_VALID + 1,
        LICENSE_SERVICE_GET_LICENSE_SUMMARY = LICENSE_SERVICE_UPDATE_LICENSE + 1,
        LICENSE_SERVICE_GET_LICENSE_ACTIVATIONS = LICENSE_SERVICE_GET_LICENSE_SUMMARY + 1,
        LICENSE_SERVICE_GET_LICENSE_FILE = LICENSE_SERVICE_GET_LICENSE_ACTIVATIONS + 1,
        LICENSE_SERVICE_REMOVE_ACTIVATION = LICENSE_SERVICE_GET_LICENSE_FILE + 1,
        LICENSE_SERVICE_SET_LICENSE_FILE = LICENSE_SERVICE_REMOVE_ACTIVATION + 1,
        LICENSE_SERVICE_DELETE_LICENSE = LICENSE_SERVICE_SET_LICENSE_FILE + 1,
        LICENSE_SERVICE_DEATCTIVATE_LICENSE = LICENSE_SERVICE_DELETE_LICENSE + 1,
        LICENSE_SERVICE_UPDATE_IF_NEEDED = LICENSE_SERVICE_DEATCTIVATE_LICENSE + 1,
        /// <summary>
        /// There is no "+ 1" here, so this member has the same value (71) as
        /// LICENSE_SERVICE_UPDATE_IF_NEEDED. A switch cannot have a case for both names, and
        /// ToString may return either one. The members after it continue from 72.
        /// </summary>
        LICENSE_SERVICE_GET_LICENSE_STATUS = LICENSE_SERVICE_UPDATE_IF_NEEDED,
        LICENSE_SERVICE_IS_SERVER_CAN_WRITE_LICENSE = LICENSE_SERVICE_GET_LICENSE_STATUS + 1,
        LICENSE_SERVICE_CREATE_PROFESSIONAL_TRIAL = LICENSE_SERVICE_IS_SERVER_CAN_WRITE_LICENSE + 1,
        LICENSE_SERVICE_GET_LICENSE_CERTIFICATE = LICENSE_SERVICE_CREATE_PROFESSIONAL_TRIAL + 1,
        LICENSE_SERVICE_SEND_LICENSE_UPDATED_NOTIFICATION = LICENSE_SERVICE_GET_LICENSE_CERTIFICATE + 1,
        #endregion

        #region Blacklist
        UPDATE_BLACK_LIST = 76,
        #endregion

        #region Configurations

        /// <summary>
        /// From here on, each region uses fixed literals, so adding a member does not shift any
        /// other value.
        /// </summary>
        GET_UNIT_GROUPS = 100,
        GET_UNIT_GROUPS_MANDATORY_ON_CREATION = 101,
        GET_UNIT_CONFIGURATIONS_BY_GROUP = 102,
        GET_UNIT_CONFIGURATIONS_BY_GROUP_MANDATORY_ON_CREATION = 103,
        GET_COMPONENTS_GROUPS = 104,
        GET_COMPONENT_CONFIGURATIONS_BY_GROUP = 105,
        GET_CONFIGURATIONS_COMPONENTS_VALUES = 106,
        ADD_CUSTOM_CONFIGURATIONS = 107,
        UPDATE_CUSTOM_CONFIGURATIONS = 108,
        REMOVE_CUSTOM_CONFIGURATIONS = 109,
        GET_ICON_BY_UNIT_TYPE = 110,
        UPDATE_UNIT_TYPE_CONFIGURATION = 111,
        GET_MAP_ICON_BY_UNIT_TYPE = 112,
        GET_UNIT_CLAMP_CONFIG = 113,
        SET_CLAMP_BEHAVIOR_SIMULATION_CONFIG = 114,
        GET_UNIT_HHEADERS_BY_GROUP = 115,
        GET_COMPONENT_CONFIGURATIONS_BY_GROUP_AND_HEADER = 116,
        GET_COMPONENT_CONFIGURATIONS_PARAMETERS_BY_GROUP_AND_HEADER = 117,
        GET_COMPONENT_CONFIGURATIONS_AND_CONDITIONAL_CONFIGURATIONS_BY_GROUP = 118,
        GET_CONFIGURATIONS_DEFAULT_VALUES_BY_UNIT_TYPE = 119,
        #endregion

        #region Parameters

        GET_ALL_SUPPORTED_PARAMETERS = 180,
        GET_ALL_INSTANT_SUPPORTED_PARAMETERS = 181,
        GET_ALL_REPORT_PARAMETERS = 182,
        GET_PARAMETERS_FOR_SYNC_INTERVALS = 183,
        GET_ALL_CUSTOM_PARAMETERS = 184,
        GET_ALL_INSTANT_SUPPORTED_PARAMETERS_REAL_TIME = 185,
        GET_ALL_AUTO_FETCH_PARAMETERS = 186,
        GET_ALL_PARAMETERS_FOR_PMU = 187,

        #endregion

        #region Tasks

        ADD_NEW_TASK = 200,
        UPDATE_TASK = 201,
        DELETE_TASK = 202,
        GET_TASK_UI = 203,
        GET_ALL_TASKS_LOG_DATA = 204,
        GET_TASKS_LIST = 205,
        GET_TASK_LIST = 206,
        GET_TASK_LOG_DATA = 207,
        RUN_TASK = 208,
        STOP_TASK = 209,
        GET_TASK_CONFIGURATIONS = 210,       
        TASK_GET_NEXT_EXECUTION = 211,
        TASK_GET_ATTACHMENT_SIZE = 212,
        TASK_DOWNLOAD_ATTACHMENT = 213,
        GET_TASK_AVAILABLE_DATA_IN_PERCENTS = 214,
        GET_TASK_FROM_SERVER = 215,
        GET_TASKS_BY_GROUP = 216,
        DELETE_RESULT_TASK = 217,
        TEST_FTP_CONNECTION_TASK = 218,
        GET_TASK_REQUIRED_NOTIFICATIONS = 219,
        GET_TASK_COMPLIANCE_BY_TASK_ID = 220,
        #endregion

        #region Gateway

        GATEWAY_GET_REALTIME_WAVEFORM = 240,
        GATEWAY_REALTIME_WAVEFORM_CLEANUP = 241,
        GATEWAY_UPDATE_DATA_ACQUISITION_STATUS = 242,
        GATEWAY_GET_PARAMETERS = 250,
        GATEWAY_UPDATE_PARAMETERS = 251,
        UPDATE_TIME_BETWEEN_REPORTS = 252,
        INSTANT_DATA_FLAG_CHANGED = 253,
        IS_REPORT_ENABLED = 254,
        GATEWAY_DIRECTORY_LIST = 255,
        GATEWAY_FILE_DOWNLOAD = 256,
        GATEWAY_UPDATE_CONNECTION_STATUS = 257,
        GATEWAY_CHECK_SUPPORTED_PARAMETER = 258,
        GATEWAY_SET_KEYBORD_BUTTON = 259,
        GATEWAY_INIT_REAL_TIME_DATA = 260,
        GATEWAY_STOP_OPERATION = 261,
        REALTIME_GET_PARAMETERS = 262,
        GATEWAY_GET_ALL_DEVICE_CONFIGURATIONS = 263,
        REALTIME_STOP_SESSION = 264,

        GATEWAY_GET_AVAILABLE_MAPPINGS = 265,
        GATEWAY_GET_DATE_AND_TIME = 266,
        GATEWAY_SET_DATE_AND_TIME = 267,
        GATEWAY_GET_PARAMETERS_FOR_RESET_CONNECTION = 268,
        GATEWAY_GET_AVAILABLE_CHANNELS = 269,
        GATEWAY_PERFORM_GROUP_TEST_REPORT = 270,
        /// <summary>
        /// 271 is not assigned in this region.
        /// </summary>
        GATEWAY_GET_INSTANT_CONFIGURATION = 272,
        GATEWAY_G3_PERFORM_LCM_TEST = 273,
        GATEWAY_SET_AVAILABLE_MAPPINGS = 274,
        GET_USER_TAGS_ACCORDING_TO_PERMISSION = 275,
        GET_LOGGED_USERS = 276,
        VALIDATE_WRITE_PERMISSION_PATH = 277,
        GATEWAY_GET_PARAMETERS_OF_UNIT = 278,
        GATEWAY_SET_PARAMETERS_OF_UNIT = 279,
        ADD_LIST_OF_FILES_TO_DB = 280,
        GET_LIST_NOT_DOWNLOADED_FILES = 281, 

        #endregion

        #region AddOn

        INSTALL_ADD_ON = 350,
        UNINSTALL_ADD_ON = 351,
        ADDONS_REFRESH_ADDONS_ON_UNINSTALL = 352,
        ADDONS_REFRESH_ADDONS_ON_INSTALL = 353,        
        #endregion

        #region PQMonitor
        POWER_QUALITY_RUN_COMPLIANCE = 450,
        POWER_QUALITY_GET_SUMMARY_IN_TIME_RANGE = 451,
        GET_ALL_PARAMETERS_THAT_HAVE_DATA = 452,
        POWER_QUALITY_GET_EVALUATION_PERIOD = 453,
        POWER_QUALITY_RECALC_COMPLIANCE = 454,
        POWER_QUALITY_GET_LAST_COMPLIANCE_RESULT = 455,
        POWER_QUALITY_GET_GENERAL_COMPLIANCE_CONFIGURATIONS = 456,
        POWER_QUALITY_GET_FULL_SUMMARY_IN_TIME_RANGE = 457,
        POWER_QUALITY_GET_COMPLIANCE_DEFINITION = 458,
        POWER_QUALITY_GET_PRMS_DESC_MAP = 459,
        POWER_QUALITY_GET_CHAPTERS_CODE = 460,
        POWER_QUALITY_GET_FULL_PRIREDOR_SUMMARY = 461,
        #endregion

        #region RPF
        GET_TOPOLOGY_OF_FEEDER = 480,
        GET_NETWORK_NOMINAL_OF_FEEDER = 481,
        GET_CURRENT_NOMINAL = 482,
        #endregion

        #region IDataRecalculating
        RECALCULATE_DATA = 550,
        CLEAR_ALL_RECALCULATE_RECORDS = 551,
        UPDATE_COMPONENT_PARAMETERS = 552,
        UPDATE_COMPONENT_PARAMETERS_THAT_CALCULATE_TO_PARAMETER_THAT_AUTO_FETCH = 553,
        #endregion
        
        #region IDBMaintenance
        CREATING_DB_TEST = 575,
        UPGRADE_COMPONENT_DB = 576,
        UPGRADE_ALL_OUTDATED_COMPONENT_DB = 577,
        UPGRADE_SERVER_DB = 578,
        DELETE_DB_DATA_IN_TIME_RANGE = 579,
        #endregion

        #region IFileTransfer

        TRANSFER_FILES_TO_INCOMING_FOLDER = 650,
        TRANSFER_FILE_TO_INCOMING_FOLDER = 651,
        CANCEL_FILE_TRANSFER = 652,
        GET_FILE_PROCESS_STATUS = 653,
        GET_FILES_PROCESS_STATUS = 654,
        VALIDATE_CONNECTION = 655,
        FILE_FETCHER_FORCE_SCAN = 656,
        FILE_FETCHER_DELETE_FILES_AND_FOLDERS_FROM_DB = 657,
        FILE_TRANSFER_GET_FILE_SIZE_FROM_EVENT = 658,
        FILE_TRANSFER_DOWNLOAD_FILE_FROM_EVENT = 659,
        TRANSFER_FILE_TO_SERVER_TEMP_FOLDER = 660,
        LIST_DIRECTORY = 661,        
        GET_BASE_PQZIP_FILES = 662,
        VALIDATE_UPGRADE_FTP_CONNECTION = 663,
        #endregion
  
        #region IEvents

        UPDATE_EVENT_STATUS = 700,
        UPDATE_EVENT_ATTACHMENT = 701,
        UPDATE_EVENT_PARAMS = 702,
        SUBSCRIBE_ON_EVENTS = 703,
        UNSUBSCRIBE_ON_EVENTS = 704,
        UPDATE_EVENT_ADDITIONALDATA = 705,
        GET_EVENT_NAME_FROM_EVENT_CONFIG_ID = 706,
        MASK_UNMASK_EVENTS = 707,
        INSERT_EVENT = 708,
        UPDATE_EVENT_EVENT_SOURCE = 709,

        #endregion

        #region IUserManagement

        ADD_NEW_USER = 730,
        REMOVE_USERS = 731,
        UPDATE_USER = 732,
        ADD_NEW_GROUP = 733,
        UPDATE_GROUP = 734,
        REMOVE_GROUPS = 735,
        GET_USER_EXTERNAL_PQSCADA_GROUPS = 736,
        GET_GROUP_EXTERNAL_PQSCADA_USERS = 737,
        GET_USER_PERMISSIONS = 738,
        CHECK_MASTER_ADMIN_PASSWORD = 739,
        UPDATE_PASSWORD = 740,
        #endregion

        #region IMapProvider

        ADD_MAP_PROVIDER = 780,        
        UPDATE_MAP_PROVIDER = 781,
        REMOVE_MAP_PROVIDER = 782,
        GET_MAP_PROVIDER_LICENSE = 783,

        #endregion

        #region ITags

        ADD_TAGS = 800,
        REMOVE_TAGS = 801,
        CREATE_TAG = 802,
        REMOVE_CUSTOM_TAG = 803,
        UPDATE_CUSTOM_TAG = 804,
        #endregion

        #region IClientConnection

        OPEN_SESSION = 840,
        CLOSE_SESSION = 841,
        SUBSCRIBE_TO_CHANGES = 842,
        CLOSE_SESSION_BY_ADMIN = 843,
        #endregion

        #region IPQInvestigation
        CREATE_INVESTIGATION_PROCESS = 860,
        DOWNLOAD_FILES_FROM_FTP = 861,
        #endregion

        #region EventServices
        EVENT_CREATE_NEW = 1000,
        EVENT_EDIT = 1001,
        EVENT_DELETE = 1002,
        EVENT_EDIT_OR_CREATE_NEW_FROM_FILE = 1003,
        EVENT_GET_EVENT_CONFIGURATION = 1004,
        EVENT_CREATE_NEW_AGG = 1005,
        #endregion

        /// <summary>
        /// Members outside a region are grouped by thousands: 2000s configuration and mapping,
        /// 3000s tests, 4000s external DB and diagrams, 5000s configuration files.
        /// </summary>
        COMP_UTC_OFFSET = 1200,

        GET_CONFIGURATION_DETAILS = 2000,
        SCAN_NETWORK_FOR_DEVICES = 2001,
        GET_DATA_AVAILABILITY = 2002,
        GET_DATA_AVAILABILITY_ACCORDING_TO_TIME_IN_DB = 2003,
        GET_LAST_SAVED_DATA = 2004,
        PARSE_PRESET_COMTRADE_DATA = 2005,
        GET_CSV_MAPS = 2006,
        ADD_CSV_MAP = 2007,
        GET_PMU_MAPS = 2008,
        ADD_PMU_MAP = 2009,
        GET_PMU_MAPPINGFILE = 2010,
        GET_CSV_MAP_CONTENTS = 2011,
        

        TEST_EMAIL = 3000,
        TEST_SMS = 3001,
        TEST_BINARY_DATA_FOR_CALULCATIONS = 3002,
        
        EXTERNAL_DB_DEVICE_MAP = 4000,
        EXTERNAL_DB_NAMES = 4001,
        EXTERNAL_DB_MSR_PRM_SYNC_MAP = 4002,
        EXTERNAL_DB_MSR_PRM_SYNC_AND_BASE_CALC_MAP = 4003,
        EXTERNAL_DB_RAW_DATA_PERCENT = 4004,
        EXTERNAL_DB_HISTORICAL_DATA_PERCENT = 4005,
        EXTERNAL_DB_PQZ_REQUEST = 4006,
        
        LINE_DIAGRAM_UPLOAD = 4051,
        LINE_DIAGRAM_REQUEST = 4052,
        LINE_DIAGRAMS_REQUEST = 4053,
        LINE_DIAGRAM_DELETE = 4054,

        ELECTRIC_DIAGRAM_UPLOAD = 4061,
        ELECTRIC_DIAGRAM_REQUEST = 4062,
        ELECTRIC_DIAGRAMS_REQUEST = 4063,
        ELECTRIC_DIAGRAM_DELETE = 4064,

        VIRTUAL_COMPONENT_IS_FREQUENCY_EXISTS = 4080,
        
        RELOAD_CONF_FILE=5200,

        UPLOAD_DEVICE_CONF_FILE = 5400,
        /// <summary>
        /// The trailing numbers repeat the computed values and must be updated by hand if the chain
        /// changes.
        /// </summary>
        GET_ALL_DEVICE_CONFS = UPLOAD_DEVICE_CONF_FILE + 1,//5401
        GET_DEVICE_FILE = GET_ALL_DEVICE_CONFS + 1,//5402
        DELETE_DEVICE_FILE = GET_DEVICE_FILE + 1,//5403
        UPLOAD_CONF_FILE_TO_DEVICE = DELETE_DEVICE_FILE + 1,//5404
        SET_G5_PASSWORDS = UPLOAD_CONF_FILE_TO_DEVICE + 1,//5405


        /// <summary>
        /// This chain runs 6000–6008.
        /// </summary>
        PQZ_TYPE_OPERATION_LINUX_COMMAND = 6000,
        GET_DEVICE_NETWORK_CONFIG = PQZ_TYPE_OPERATION_LINUX_COMMAND + 1,
        SET_DEVICE_NETWORK_CONFIG = GET_DEVICE_NETWORK_CONFIG + 1,
        UPLOAD_CERTIFICATE_FILE = SET_DEVICE_NETWORK_CONFIG + 1,
        CONTROL_CA_FILE = UPLOAD_CERTIFICATE_FILE + 1,
        GET_DEVICE_VERSION = CONTROL_CA_FILE + 1,
        EXPORT_PQZ_FILES_BY_TIME = GET_DEVICE_VERSION + 1,
        RESET_ENERGY_COUNTERS = EXPORT_PQZ_FILES_BY_TIME + 1,
        PQZ_NOTIFY_TEST = RESET_ENERGY_COUNTERS + 1,
        /// <summary>
        /// This is a separate literal, not part of the 6000 chain. The chain after it runs
        /// 60009–60013 and stays below the 60101 block.
        /// </summary>
        REBOOT_DEVICE = 60009,
        UPDATE_DEVICE_CONFIG = REBOOT_DEVICE + 1,
        SMTP_TEST = UPDATE_DEVICE_CONFIG + 1,
        UPLOAD_MODBUS_REGISTERS_FILE = SMTP_TEST + 1,
        CHECK_G5_CARDS = UPLOAD_MODBUS_REGISTERS_FILE + 1,

        #region PQZ Type Operations
        /// <summary>
        /// The chain runs 60101–60110. The trailing comments must match the computed values.
        /// </summary>
        PQZ_TYPE_OPERATION_SSH_UNBLOCK_IP = 60101,
        CHANGE_SUMMARY_RESOLUTION_LIST = PQZ_TYPE_OPERATION_SSH_UNBLOCK_IP + 1,//60102
        GET_SUMMARY_RESOLUTION_LIST = CHANGE_SUMMARY_RESOLUTION_LIST + 1, //60103
        DOWNLOAD_XML_CONFIGURATION = GET_SUMMARY_RESOLUTION_LIST + 1,  //60104
        UPLOAD_CALIBRATION_FILE = DOWNLOAD_XML_CONFIGURATION + 1,  //60105
        DOWNLOAD_CALIBRATION_FILE = UPLOAD_CALIBRATION_FILE + 1,  //60106
        DOWNLOAD_PQZ_FILE = DOWNLOAD_CALIBRATION_FILE + 1,  //60107
        APPLY_FILE = DOWNLOAD_PQZ_FILE + 1,  //60108
        DELETE_FILE = APPLY_FILE + 1, //60109
        SET_ANALOG_VIRTUAL_CHANNELS  = DELETE_FILE + 1,  //60110
        #endregion

        /// <summary>
        /// Declaration order has no effect on value, so NOP (99999) sorts after TEST (10000).
        /// </summary>
        NOP = 99999,
        TEST = 10000,



        /// <summary>
        /// REMOVE_TOU_CONFIGURATION is 100001. SEND_PMU_COMMAND uses the next literal, 100002.
        /// </summary>
        ADD_TOU_CONFIGURATION = 100000,
        REMOVE_TOU_CONFIGURATION = ADD_TOU_CONFIGURATION + 1,
        SEND_PMU_COMMAND = 100002,
        OperationWithConfigurationPair = 100003,
        GetRecordsAvailableParameters,
        ConfigurationDeviceReboot,
        PerformConnectionTest,
        TestFirmwareBackupFolder,
        DATA_VALIDATION,
        // Names the server and other parts use.
        SyncLicense,
        RefreshUninstallerAddon,
        RefreshUninstaller,
        REQUEST_OPERATION_GATEWAY_CONNECTION_STATUS,
        AboutDevice,
        IdentifyDevice,
        Ping,
        StartDeviceToHostRealTime,
        StopDeviceToHostRealTime,
        AddOnWrapperConfigurationParameterUpdate,
        SetKeyboardButtons,
        GetGatewayParameters,
        GetGatewayParametersForResetConnection,
        DeleteAddons,
        ParseComtrade,
        GetModbusMapping,
        GetAllParameterDetails,
        AddComponent,
        SCAN_TELBETEC_NETWORK,
        RunPosCommand,
        FileFetcher,
        DeviceConfigurationSetting,
        Operation255,
        HttpListDirectory,
        REQUEST_MACRO_OVERRIDE_TYPE,
        STD_MULTI_PQZ_FILES_DOWNLOAD_REQ_RECORD,
        STD_PQZ_FILE_DOWNLOAD_REQ_RECORD,
        PushFile,
        PushCompresedFile,
        ShowComponentOnMap,
        RemoveComponentOnMap,
        UpdateComponetLocationOnMap,
        UpdateComponentColorIconOnMap,
        None,
        RestoreFactoryDefaultConfiguraitons,
        DeleteLicense,
        EVENT_UPDATE_STATUS_RESPONSE,
        EVENT_UPDATE_ATTACHMENT_RESPONSE,
        EVENT_UPDATE_RESPONSE,
        AddUser,
        AddGroup,
        GetAllParametersWithData,
        ResponseUpdateSuccessfully,
        UpdateComponentParameterWithParameterThatFetched,
        RequestDataFileListFromUnitAccordingToReportList,
        ResponseConfigurationUpdateSuccessfully,
        ResponseFinishedDataFileTransferToIncomingFolder,
        GetHotLineVoltageExist,
        GetInstantSetup,
        UPLOAD_FILE,
        CANCEL_UPLOAD_FILE,
        GET_UPLOAD_FILE_PROCESSING_STATUS,
        FileFetcherRemoveDirectoriesAndFiles,
        DownloadAndUploadFTPFiles,
        ComplianceOnComponentOperationMethod,
        ComplianceSummaryOnComponentOperationMethod,
        ComplianceFullSummaryOnComponentOperationMethod,
        GetPriredorComplianceFullSummaryOnComponentOperationMethod,
        GetPercentageOfAvailableData,
        COMPLIANCE_DEFINITION_RESPONSE,
        COMPLIANCE_DEFINITIONPRM_DESC_RESPONSE,
        GET_COMPLIANCE_GENERAL_CONFIGURATION_AND_ID_RESPONSE,
        GET_COMPLIANCE_EVALUATIONPERIOD_RESPONSE,
        RECALC_COMPLIANCE_AND_STORE_RESPONSE,
        COMPLIANCE_CHAPTERS_AND_CODES_REPLY,
        SetConfigurationAsyncForReport,
        SetConfigurationAsyncForMe,
        SetConfigurationsAsyncForMeInstantFetch,
        GetXmlFromDevice,
        GetCurrentSettingFromDeviceAsXML,
        GetNominalNetworkOfFeeder,
        Recalculate_Operation_Successful_Response,
        Recalculate_Clear_Operation_Successful_Response,
        Operation_Successful_Response,
        Upgrade_DB_Successful_Response,
        CommissionaRequestGetConfigurationParam,
        OPERATION_UPDATE_DB_REQUEST,
        OPERATION_DELETE_DATA_IN_REQUEST,
        OPERATION_GET_COMP_UTC_OFFSET,
        APP_SND_RSPNS,
        APP_RQST_RFRSH_ADDONS,
        GetDataAvalibaltyOfRemoteDB,
        AddParametersRequest,
        StopRealTimeParameters,
        IsFrequencyExists,
        TestComponent,
        GetFENROBEXDevices,
        FlickerDataExplorer,
        SearchEvents,
        DataPlotsCalculationsRequest,
        APLotsCalculationsRequest,
        HistogramCalculationsRequest,
        BinningCalculationRequest,
        LimitCalculationRequest,
        CalculationHarmonicsRequest,
        ExportComponentData,
        CalculationMetricsRequest,
        DebugBinaryData,
        ResetComponent,
        AnalysisDataReport,
        CalcScatterPlots,
        GetServerStatistics,
        GetComponentInfo,
        ClientLogIn,
        ServicesActivationSet,
        ClientLogOut,
        SyncComponents,
        IsParamSupportedInGateway,
        GetIntervalListForParamList,
        GetParamListForInterval,
        ComponentDelete,
        GetServerStatus,
        EventsUpdateStatus,
        EventsUpdateAttachment,
        EventsUpdateOtherData,
        EventUpdate,
        EventsSubscribeOnGenearion,
        EventsUnsubscribeOnGenearion,
        SessionOpen,
        SessionClose,
        IsMasterAdmin,
        PARSE_COMTRADE,
        CFG_RESPONSE,
        CFG_REQUEST,
        NET_SCAN_RESPONSE,
        DBAllocation,
        BN,
        BT,
        DeleteFENROBEXServer,
        AddFENROBEXServer,
        UpgradeServer,
        StopRealTimeSession,
        ExecuteDeviceOperationResponse,
        UpdateCustomParameters,
        RemoveCustomParameter,
        AddComponentTag,
        RemoveFENROBEXTag,
        GetSecretCode,
        SetG5License,
        GetG5License,
        RunServiceSetup,
        DeactivateServerLicense,
        UpdateLicenseIfNeeded,
        CheckIfServerCanEditLicense,
        LogoutWithoutClosingSession,
        LogoutWithoutClosingSessionByAdmin,
        AddServer,
        DeleteServer,
        AddExisitingComponent,
        AddComponentFromDB,
        CancelComponentInstallation,
        GetExisitingICDs,
        GetExisitingComponentsNotConnectedToServer,
        GetExisitingServers,
        RemoveAllComponents,
        DeleteComponentFromVirtualComp,
        AddComponentToVirtualComp,
        UpdateComponentsConfigurations,
        UpdateUnitConfigurationFromComponent,
        GetDeviceNetworkConfiguration,
        SetDeviceNetworkConfiguration,
        UpdateDeviceConfigurations,
        GetUnitMandatoryOnCreationGroups,
        GetUnitHeaderByGroup,
        GetUnitMandatoryOnConfigurationConfigurationsByGroup,
        GetIconPerComponent,
        GetMapIconPerComponent,
        GetComponentGroups,
        AddRemoteServer,
        AddRemotePublicKey,
        RemoveRemotePublicKeys,
        GetEventNameAndConfigIDFromUnit,
        MaskUnmaskEventFromUnit,
        CreateTagConfigurations,
        RemoveCustomTagConfigurations,
        GetWorkOrderCompliances,
        AddNewReport,
        UpdateReport,
        DeleteReport,
        DeleteReportResult,
        RunReport,
        StopRunningReport,
        GetReportConfigurations,
        GetReportsGroups,
        GetReportUI,
        GetReportNextExecuteTime,
        GetReportsLogDataByTime,
        GetReportsList,
        GetReport,
        GetReportLogData,
        GetReportAttachmentSizeInBytes,
        DownloadReportAttachment,
        GetReportAvailableDataInPercents,
        TestReportFTP,
        GetReportRequiredNotifications,
        UpdateConnectionStatus,
        SetKeybordButton,
        InitGatewayRealTimeData,
        StopOperationInGateway,
        GetRealTimeParameters,
        ReplaceNewParameters,
        GetAllSelectedParameters,
        GetGatewayMobileConfigurationParamters,
        GetGatewayMobilePasswordParamters,
        GetGatewayMobileTagsParamters,
        GetGatewayMobileGatewayInformationParamters,
        GetEbistormMobileDAQParamters,
        GetRealtimeWaveformToDevice,
        StopGetRealtimeWaveformToDevice,
        GetData,
        SendFileInfo,
        GetSavedFilesPath,
        GetRemoteSession,
        GetUserPermission,
        UpdateUserPassword,
        GetInstantaneousMetersParameters,
        GetCustomParameters,
        GetAllSelectedAndUnitsPercentageParameters,
        TransferFilesToIncoming,
        TransferFileToIncoming,
        GetUploadedFileProcessingStatus,
        GetUploadedFilesProcessingStatus,
        ValidateUpgradableConnection,
        GetFileSizeFromEvent,
        DownloadFileFromEvent,
        RunComplianceOnUnitMeasurments,
        GetComplianceEvaluationPeriod,
        GetComplianceSummary,
        GetComplianceFullSummary,
        RecalcAndSaveComplianceToDB,
        GetComplianceDefinition,
        GetCompliancePrmDescMap,
        GetComplianceConfigurationsAndEventsID,
        GetComplianceChaptersCode,
        GetPriredorComplianceFullSummary,
        GetCurrentByFeederNominal,
        AddNewEvent,
        AddNewAggregationLogicEvent,
        EditEvent,
        DeleteEvent,
        AddMultipleEvents,
        GetEventConfigurations,
        ClearRecalculateData,
        CreateDBTest,
        DeleteDataFromDBInTimeRange,
        GetDataAvailabilityAcoordingToTimeInDB,
        GetLastSavedDataForDataAvailability,
        GetTagsAndValuesFromCompDB,
        GetCompUTCOffset,
        GetHistoricalDataOfSyncInterval,
        TestUnit,
        DebugBinaryDataUnit,
        GetExternalDeviceFeederMap,
        GetExternalDBNames,
        TestMail,
        UploadLineDiagram,
        DownloadLineDiagram,
        DownloadLineDiagrams,
        DeleteLineDiagram,
        UploadElectricDiagramData,
        DownloadElectricDiagram,
        DownloadElectricDiagramData,
        DeleteElectricDiagramData,
        ReloadConfigurationFile,
        AddTOUConfig,
        RemoveTOUConfig,
        SetGroupExternalPqscadaUsers,
        GetLicenseParameters,
        LogOut,
        OT_DeleteComponent,
        OT_RemoveAllComponents,
        OT_DeleteComponentFromVirtual,
        OT_AddComponentToVirtual,
        OT_GetConfigurationDetails,
        GetUnitMandatoryOnCreationConfigurationsByGroup,
        GetSupportedParameters,
        StartRealTime,
        StopRealTime,
        GetComponentConfigurationResult,
        BackupSystemCompliance,
        GET_INFORMATION,
        CalcCompliance,
        GetCompliance,
        PrepareHistoricalPeriodicAggregationResult,
        GetManyCompliance,
        SetConfigValue,
        TestConnection,
        GetAllConfigurations,
        GetParameterIsSupporting,
        StartRealTimeData,
        StopRealTimeData,
        Set,
        GetDefaults,
        GetDefaults_NET,
        ValidateMeasurementParameters,
        GetAllSupportedCodes,
        ChangePasswordRequest,
        BurstEnd,
        BurstOpen,
        BurstConfiguration,
        InstantConfigurationResponse,
        ListRequest,
        DownloadRequest,
        GetParameterRequest,
        FetchingDataStatus,
        GET_DEVICE_SETTINGS,
        MODBUS_GET_PARAMETERS_FROM_FENROBEX,
        INIT_REALTIME_FETCHING_PROCESS,
        STOP_REALTIME_FETCHING_PROCESS,
        GET_AVAILABLE_MAP_NAMES,
        DEVICE_COMMAND,
        GET_ALL_DEVICE_PARAMETERS,
        JsonMappingList,
        GetUnitMapping,
        GetListAllParameters,
        StartRTMeasurmentBySchema,
        UnknownOperation,
        StopMeasurment,
        OPERATION_TYPE_SET_CONFIGURATION_PARAMETER


    }
}
