/*
 * Defines plain enums that classify events by code, group, source, standard, type and keyword tag;
 * none has behaviour, so any meaning lies in the code that reads them. EventCode is built in
 * blocks: consecutive implicit values 0 to 450 for the G4K codes, then explicit restarts at
 * 1000000, 2000000, 3000000, 4000000 and 5000000 for later families. Each family keeps its own
 * numeric range. Changing an existing value changes which member any number produced earlier maps
 * back to.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    public enum EventCode
    {
        /// <summary>
        /// G4K_ENERGY_MEASUREMENT is implicitly 0, and the explicit 1 to 4 only restate the
        /// implicit count. From G4K_START_SHUTDOWN_POWER_LOSS (5) through G4K_DEBUG_450, each
        /// member takes the previous value plus one, so declaration order alone fixes these
        /// numbers.
        /// </summary>
        G4K_ENERGY_MEASUREMENT, G4K_STARTUP = 1, G4K_POWER_LOSS = 2, G4K_POWER_UP = 3, G4K_UNDER_3V=4,
        G4K_START_SHUTDOWN_POWER_LOSS, G4K_START_SHUTDOWN_SYSTEM_ERROR, G4K_START_SHUTDOWN_BY_USER, G4K_END_SHUTDOWN, G4K_WD_RESET, G4K_PQZIP_ENABLED, G4K_PQZIP_DISABLED, G4K_PQZIP_FLUSH, G4K_PQZIP_FAIL_TO_START, G4K_SYSTEM_PARAMETER_CHANGE,
        G4K_FIRMWARE_UPDATE_START, G4K_FIRMWARE_UPDATE_SUCCEEDED, G4K_FIRMWARE_UPDATE_FAILED, G4K_HPI_LOST_CYCLES, G4K_PQZIP_LOST_CYCLES,
        G4K_DEBUG_MODE_ENABLED, G4K_DEBUG_MODE_DISABLED, G4K_DSP_NOT_FOUND, G4K_EXTERNAL_CF_PLUGGED_IN, G4K_EXTERNAL_CF_UNPLUGGED,
        G4K_ETHERNET_LINK_CONNECTED, G4K_ETHERNET_LINK_DISCONNECTED, G4K_RS485_LINK_CONNECTED, G4K_RS485_LINK_DISCONNECTED, G4K_EVENTS_LOG_CLEARED,
        G4K_PRM_BLOCK_CORRUPTED, G4K_SYSTEM_OUT_OF_MEMORY, G4K_TIME_SYNC, G4K_GENERIC, G4K_DBG_HPM_TOO_MUCH_DATA_BLOCKS,
        G4K_DBG_HPM_ERR_REQ_LEN, G4K_DBG_HPM_ERR_UNDEFINED_COMMAND, G4K_DBG_HPM_NEW_QUEUE_FULL, G4K_DBG_HPM_DEBUG_QUEUE_FULL, G4K_DBG_HPM_SINGLE_QUEUE_FULL,
        G4K_DBG_HPM_REPEAT_QUEUE_FULL, G4K_DBG_HPM_REPEAT_RETURN_QUEUE_FULL, G4K_DBG_HPM_ERR_REQ_DEFINITION, G4K_DBG_HPM_SYNCH_TIMEOUT, G4K_DBG_HPM_TASK_TIMEOUT,
        G4K_DBG_HPM_REQ_UNKNOWN, G4K_DBG_HPM_INT_TIMEOUT, G4K_DBG_HPM_EVENT_FAILED, G4K_DBG_HPM_RESUME_TASK, G4K_DBG_HPM_TASK_NOT_SUSPENDED,
        G4K_DBG_HPM_TASK_NOT_FOUND, G4K_DBG_HPM_REQUEST_IS_NOT_SENT, G4K_DBG_HPM_CANT_SUSPEND_REQ, G4K_HTTP_CONNECTED, G4K_TCPIP_CONNECTED,
        G4K_OPC_CONNECTED, G4K_SERIAL_CONNECTED, G4K_RESET_GOLDUSER, G4K_SET_GOLDUSER, G4K_DBG_PQZIP_CLOSE_FILE,
        G4K_DBG_PQZIP_FILE_SYSTEM_ERR, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_WRITE, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_CLOSE, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_OPEN, G4K_CONNECTION_CLOSED,
        G4K_PQZIP_ERR_SWITCH_BUFFER, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_RENAME, G4K_CPU_USE_OVER_LIMIT, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_MKDIR, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_RMDIR,
        G4K_DBG_HPM_SUPERVISOR_CHECK_FAILED, G4K_DBG_STOPPING_WD, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_READ_FOLDER, G4K_DBG_PQZIP_FILE_SYSTEM_ERR_OPEN_FOLDER, G4K_DBG_PQZIP_FILE_SYSTEM_DEL_FOLDER,
        G4K_DBG_PQZIP_FILE_SYSTEM_ERR_DEL_FOLDER, G4K_DBG_FILE_SYSTEM_ERR_READ_INFO, G4K_GENERIC_WEB,
        G4K_SNTP_SERVER_SWITCH_TO_ALTERNATIVE, G4K_SNTP_SERVER_SWITCH_TO_MAIN, G4K_LOGIN_VIA_TELNET, G4K_LOGIN_VIA_FTP,
        G4K_DSP_RESTART, G4K_DSP_FAIL2RECOVER, G4K_INIT_FAIL_CF, G4K_INIT_FAIL_DSP, G4K_INIT_FAIL_WEB, G4K_INIT_FAIL_LCD,
        G4K_INIT_FAIL_PQZIP, G4K_INIT_FAIL_IOEXT, G4K_INIT_FAIL_DSP_BOARD, G4K_INIT_FAIL_PSU_BOARD, G4K_INIT_FAIL_ETC,
        G4K_INIT_FAIL_FIRST_TIME, G4K_INIT_FAIL_AVG, G4K_INIT_FAIL_FLICKERING, G4K_INIT_FAIL_LONGHPM, G4K_INIT_FAIL_SUPERVISOR,
        G4K_INIT_FAIL_TIMESYNC, G4K_INIT_FAIL_DSP_RESPOND, G4K_INIT_DSP_RESPOND, G4K_DBG_INIT_STATUS, G4K_IP_CHANGED,
        G4K_DBG_PQZIP_BIAS_CHANGED, G4K_DBG_WEB, G4K_FIRST_TIME_INITIALIZATION, G4K_DBG_SET2DEFAULT, G4K_FIRMWARE_RUNNING,
        G4K_PRMFLASH_WRITE_FAIL, G4K_EVENT_UNKNOWN, G4K_CF_FORMAT, G4K_CF_FORMAT_FAIL, G4K_DBG_HPM_MISS_CALC,
        G4K_START_SHUTDOWN, G4K_ETC_RECONFIGURE, G4K_PQZIP_CLEAR_DATA, G4K_AUDIT_PQ_EVALUATION_START, G4K_AUDIT_PQ_EVALUATION_STOP,
        G4K_AUDIT_PQ_EVALUATION_CHANGE_STATE, G4K_DROPPED_EVENTS, G4K_PQZIP_DROPPED_EVENTS, G4K_POWER_CONFIGURATION_CHANGED, G4K_SYSNET_TASK_RESTART,
        G4K_NETWORK2DEFAULT, G4K_INIT_FAIL_GPS, G4K_INIT_FAIL_FWU, G4K_EMAIL_SENDING_FAIL, G4K_INIT_FAIL_EMAILS,
        G4K_START_VOLTAGE_DROPDOWN, G4K_INIT_FAIL_PQEVENTS, G4K_PRODUCTTYPE_FAILURE, G4K_LOGGER_FAILURE, G4K_TXT_FILE_REPORT,
        G4K_GENERIC_INIT, G4K_CALIBRATION_DONE, G4K_RAMTEST, G4K_PQZIP_CONFIGURATION_CHANGED, G4K_ENERGY_RESET,
        G4K_CONFIGURATION_CHANGED, G4K_METER_LOG_EOF, G4K_ETC_BACK_AFTER_POWER_UP, G4K_VIOLA_RESET,

        /// <summary>
        /// Counting on from 5, G4K_VIOLA_RESET lands on 141, so G4K_SYS_142 really is 142. The
        /// numeric suffix of every placeholder name here and in the PQ, INIT and DEBUG runs below
        /// equals its value. Inserting or deleting any member above breaks that match and renumbers
        /// everything after it up to G4K_DEBUG_450.
        /// </summary>
        G4K_SYS_142, G4K_SYS_143, G4K_SYS_144, G4K_SYS_145, G4K_SYS_146, G4K_SYS_147, G4K_SYS_148, G4K_SYS_149, G4K_SYS_150, G4K_SYS_151,
        G4K_SYS_152, G4K_SYS_153, G4K_SYS_154, G4K_SYS_155, G4K_SYS_156, G4K_SYS_157, G4K_SYS_158, G4K_SYS_159, G4K_SYS_160, G4K_SYS_161,
        G4K_SYS_162, G4K_SYS_163, G4K_SYS_164, G4K_SYS_165, G4K_SYS_166, G4K_SYS_167, G4K_SYS_168, G4K_SYS_169, G4K_SYS_170, G4K_SYS_171,
        G4K_SYS_172, G4K_SYS_173, G4K_SYS_174, G4K_SYS_175, G4K_SYS_176, G4K_SYS_177, G4K_SYS_178, G4K_SYS_179, G4K_SYS_180, G4K_SYS_181,
        G4K_SYS_182, G4K_SYS_183, G4K_SYS_184, G4K_SYS_185, G4K_SYS_186, G4K_SYS_187, G4K_SYS_188, G4K_SYS_189, G4K_SYS_190, G4K_SYS_191,
        G4K_SYS_192, G4K_SYS_193, G4K_SYS_194, G4K_SYS_195, G4K_SYS_196, G4K_SYS_197, G4K_SYS_198, G4K_SYS_199, G4K_SYS_200,

        /// <summary>
        /// The 32 user-defined slots take 201 to 232, directly after G4K_SYS_200.
        /// </summary>
        G4K_PQ_USERDEFINED_1, G4K_PQ_USERDEFINED_2, G4K_PQ_USERDEFINED_3, G4K_PQ_USERDEFINED_4, G4K_PQ_USERDEFINED_5, G4K_PQ_USERDEFINED_6, G4K_PQ_USERDEFINED_7, G4K_PQ_USERDEFINED_8,
        G4K_PQ_USERDEFINED_9, G4K_PQ_USERDEFINED_10, G4K_PQ_USERDEFINED_11, G4K_PQ_USERDEFINED_12, G4K_PQ_USERDEFINED_13, G4K_PQ_USERDEFINED_14, G4K_PQ_USERDEFINED_15, G4K_PQ_USERDEFINED_16,
        G4K_PQ_USERDEFINED_17, G4K_PQ_USERDEFINED_18, G4K_PQ_USERDEFINED_19, G4K_PQ_USERDEFINED_20, G4K_PQ_USERDEFINED_21, G4K_PQ_USERDEFINED_22, G4K_PQ_USERDEFINED_23, G4K_PQ_USERDEFINED_24,
        G4K_PQ_USERDEFINED_25, G4K_PQ_USERDEFINED_26, G4K_PQ_USERDEFINED_27, G4K_PQ_USERDEFINED_28, G4K_PQ_USERDEFINED_29, G4K_PQ_USERDEFINED_30, G4K_PQ_USERDEFINED_31, G4K_PQ_USERDEFINED_32,
        /// <summary>
        /// The named codes run from G4K_PQ_FREQ = 233 to G4K_PQ_VOLT_IMPULSE = 246, which is why
        /// the numbered placeholders resume at G4K_PQ_247.
        /// </summary>
        G4K_PQ_FREQ, G4K_PQ_VOLT_VARIATION, G4K_PQ_VOLT_DIP, G4K_PQ_VOLT_SHORT_INTERUPTION, G4K_PQ_OVER_VOLT, G4K_PQ_VOLT_TRANSIENT, G4K_PQ_VOLT_UNBALANCE, G4K_PQ_VOLT_HARMONICS, G4K_PQ_VOLT_INTER_HARMONICS, G4K_PQ_VOLT_FLICKERING,
        G4K_PQ_VOLT_MAIN_SIGNALING, G4K_PQ_RAPID_VOLT_CHANGES, G4K_PQ_VOLT_LONG_INTERUPTION, G4K_PQ_VOLT_IMPULSE, G4K_PQ_247, G4K_PQ_248, G4K_PQ_249, G4K_PQ_250, G4K_PQ_251, G4K_PQ_252,
        G4K_PQ_253, G4K_PQ_254, G4K_PQ_255, G4K_PQ_256, G4K_PQ_257, G4K_PQ_258, G4K_PQ_259, G4K_PQ_260, G4K_PQ_261, G4K_PQ_262,
        G4K_PQ_263, G4K_PQ_264, G4K_PQ_265, G4K_PQ_266, G4K_PQ_267, G4K_PQ_268, G4K_PQ_269, G4K_PQ_270, G4K_PQ_271, G4K_PQ_272,
        G4K_PQ_273, G4K_PQ_274, G4K_PQ_275, G4K_PQ_276, G4K_PQ_277, G4K_PQ_278, G4K_PQ_279, G4K_PQ_280, G4K_PQ_281, G4K_PQ_282,
        G4K_PQ_283, G4K_PQ_284, G4K_PQ_285, G4K_PQ_286, G4K_PQ_287, G4K_PQ_288, G4K_PQ_289, G4K_PQ_290, G4K_PQ_291, G4K_PQ_292,
        G4K_PQ_293, G4K_PQ_294, G4K_PQ_295, G4K_PQ_296, G4K_PQ_297, G4K_PQ_298, G4K_PQ_299,
        /// <summary>
        /// G4K_INIT_300 to 350 (51 members) and G4K_DEBUG_351 to 450 (100 members) continue the
        /// same count without a gap. G4K_DEBUG_450 is the highest implicit value.
        /// </summary>
        G4K_INIT_300, G4K_INIT_301, G4K_INIT_302, G4K_INIT_303, G4K_INIT_304, G4K_INIT_305, G4K_INIT_306, G4K_INIT_307, G4K_INIT_308, G4K_INIT_309,
        G4K_INIT_310, G4K_INIT_311, G4K_INIT_312, G4K_INIT_313, G4K_INIT_314, G4K_INIT_315, G4K_INIT_316, G4K_INIT_317, G4K_INIT_318, G4K_INIT_319,
        G4K_INIT_320, G4K_INIT_321, G4K_INIT_322, G4K_INIT_323, G4K_INIT_324, G4K_INIT_325, G4K_INIT_326, G4K_INIT_327, G4K_INIT_328, G4K_INIT_329,
        G4K_INIT_330, G4K_INIT_331, G4K_INIT_332, G4K_INIT_333, G4K_INIT_334, G4K_INIT_335, G4K_INIT_336, G4K_INIT_337, G4K_INIT_338, G4K_INIT_339,
        G4K_INIT_340, G4K_INIT_341, G4K_INIT_342, G4K_INIT_343, G4K_INIT_344, G4K_INIT_345, G4K_INIT_346, G4K_INIT_347, G4K_INIT_348, G4K_INIT_349,
        G4K_INIT_350,
        G4K_DEBUG_351, G4K_DEBUG_352, G4K_DEBUG_353, G4K_DEBUG_354, G4K_DEBUG_355, G4K_DEBUG_356, G4K_DEBUG_357, G4K_DEBUG_358, G4K_DEBUG_359, G4K_DEBUG_360,
        G4K_DEBUG_361, G4K_DEBUG_362, G4K_DEBUG_363, G4K_DEBUG_364, G4K_DEBUG_365, G4K_DEBUG_366, G4K_DEBUG_367, G4K_DEBUG_368, G4K_DEBUG_369, G4K_DEBUG_370,
        G4K_DEBUG_371, G4K_DEBUG_372, G4K_DEBUG_373, G4K_DEBUG_374, G4K_DEBUG_375, G4K_DEBUG_376, G4K_DEBUG_377, G4K_DEBUG_378, G4K_DEBUG_379, G4K_DEBUG_380,
        G4K_DEBUG_381, G4K_DEBUG_382, G4K_DEBUG_383, G4K_DEBUG_384, G4K_DEBUG_385, G4K_DEBUG_386, G4K_DEBUG_387, G4K_DEBUG_388, G4K_DEBUG_389, G4K_DEBUG_390,
        G4K_DEBUG_391, G4K_DEBUG_392, G4K_DEBUG_393, G4K_DEBUG_394, G4K_DEBUG_395, G4K_DEBUG_396, G4K_DEBUG_397, G4K_DEBUG_398, G4K_DEBUG_399, G4K_DEBUG_400,
        G4K_DEBUG_401, G4K_DEBUG_402, G4K_DEBUG_403, G4K_DEBUG_404, G4K_DEBUG_405, G4K_DEBUG_406, G4K_DEBUG_407, G4K_DEBUG_408, G4K_DEBUG_409, G4K_DEBUG_410,
        G4K_DEBUG_411, G4K_DEBUG_412, G4K_DEBUG_413, G4K_DEBUG_414, G4K_DEBUG_415, G4K_DEBUG_416, G4K_DEBUG_417, G4K_DEBUG_418, G4K_DEBUG_419, G4K_DEBUG_420,
        G4K_DEBUG_421, G4K_DEBUG_422, G4K_DEBUG_423, G4K_DEBUG_424, G4K_DEBUG_425, G4K_DEBUG_426, G4K_DEBUG_427, G4K_DEBUG_428, G4K_DEBUG_429, G4K_DEBUG_430,
        G4K_DEBUG_431, G4K_DEBUG_432, G4K_DEBUG_433, G4K_DEBUG_434, G4K_DEBUG_435, G4K_DEBUG_436, G4K_DEBUG_437, G4K_DEBUG_438, G4K_DEBUG_439, G4K_DEBUG_440,
        G4K_DEBUG_441, G4K_DEBUG_442, G4K_DEBUG_443, G4K_DEBUG_444, G4K_DEBUG_445, G4K_DEBUG_446, G4K_DEBUG_447, G4K_DEBUG_448, G4K_DEBUG_449, G4K_DEBUG_450,

        /// <summary>
        /// The explicit 1000000 restarts numbering far above 450, so the next four members become
        /// 1000001 to 1000004. A member appended to a block simply takes the next number and stays
        /// clear of the following block.
        /// </summary>
        PNODE_START = 1000000,
        PNODE_PAUSE,
        PNODE_STOP,
        PNODE_FILE_DOWNLOADED,
        PNODE_FILE_PARSED,

        /// <summary>
        /// SITE_PAUSE and SITE_STOP become 2000001 and 2000002, and FENROBEX_MANUAL_GENERATED
        /// stands alone at 3000000.
        /// </summary>
        SITE_START = 2000000,
        SITE_PAUSE,
        SITE_STOP,

        FENROBEX_MANUAL_GENERATED = 3000000,

        JOB_START = 4000000,
        JOB_END,
        JOB_INTERRUPTED,
        JOB_NO_DATA,
        /// <summary>
        /// JOB_WRITE_FILE skips to 4000010, leaving 4000004 to 4000009 unassigned. JOB_ERROR then
        /// jumps to 4100000, so the five error members after it become 4100001 to 4100005.
        /// </summary>
        JOB_WRITE_FILE = 4000010,
        JOB_ERROR = 4100000,
        JOB_ERROR_COMPONENT_NOT_AVAILABLE,
        JOB_ERROR_GET_DATA_FROM_COMPONENT,
        JOB_ERROR_DATA_MISSING_IN_COMPONENT,
        JOB_ERROR_CONFIGURATION_ERROR,
        JOB_ERROR_OUT_OF_MEMORY,

        
        /// <summary>
        /// Opens the 5000000 block; the members below give consecutive values explicitly, ending at
        /// 5000019.
        /// </summary>
        FENROBEX_CONSOLE_DEFAULT = 5000000,
        // Names the server and other parts use.
        RAPID_VOLTAGE_CHANGE = 5000001,
        /// <summary>
        /// Every member in this block has an explicit value, so reordering these lines changes
        /// nothing. Two members given the same number, though, would become aliases that compare
        /// equal.
        /// </summary>
        ImpulseTHD = 5000002,
        WholeTimePeriod = 5000003,
        UnderVoltage = 5000004,
        Under_CurrentWithoutVoltage = 5000005,
        OverVoltageWithoutCurrent = 5000006,
        UnderVoltageWithCurrent = 5000007,
        Interruption_LongLasting = 5000008,
        Over_CurrentfullVoltage = 5000009,
        OverVoltageWithCurrent = 5000010,
        Over_CurrentWithVoltage = 5000011,
        System_File_Detected_In_Folder = 5000012,
        Information_Task_End_With_Result = 5000013,
        Information_Module_Prepare_Result_Success = 5000014,
        Error_Task_Prepare_Failed = 5000015,
        Error_Task_Begin_Aborted = 5000016,
        Error_Task_Start_Failed = 5000017,
        Error_Task_Cancel_Failed = 5000018,
        Information_Task_End_With_ManualSuccess = 5000019,
    }

    /// <summary>
    /// G4KGeneral to G4KUserDefined take implicit values 0 to 3, and G4KGeneral is also the value
    /// of default(EventGroup). The FENROBEX groups use spaced explicit values from 50 to 250.
    /// </summary>
    public enum EventGroup
    {
        G4KGeneral,
        G4KPowerQuality,
        G4KSystem,
        G4KUserDefined,

        FENROBEXNodeSystem = 50,
        FENROBEXSiteSystem = 150,
        
        FENROBEXGeneral = 200,
        FENROBEXJob = 250,
        /// <summary>
        /// FENROBEXConsole is listed last, but its value of 100 sits between FENROBEXNodeSystem (50) and
        /// FENROBEXSiteSystem (150). Code relying on declaration order and code relying on numeric order
        /// see different sequences.
        /// </summary>
        FENROBEXConsole  = 100
    }

    /// <summary>
    /// Numbering starts at 1, so an unassigned field of this type holds 0, which matches no named
    /// member.
    /// </summary>
    public enum EventSourceComponentType
    {
        Server = 1,
        Site = 2, 
        Node = 3,
        Device = 4,
    }

    /// <summary>
    /// Values step by 10 from 10, and 0 again matches no member.
    /// </summary>
    public enum EventSourceType
    {
        G4K = 10,
        PNode = 20, 
        VNode = 30,
        Site = 40,
    }

    /// <summary>
    /// UNDEFINED is 1, not 0, so an unassigned field of this type reads as 0 rather than UNDEFINED.
    /// </summary>
    public enum EventStandard
    {
        UNDEFINED = 1,
        DEVICE = 2,
        PQSCADA_EN50160 = 3,
        PQSCADA_GOST = 4,
        PQSCADA_NRS048 = 5
    }

    /// <summary>
    /// Unlike the enums around it, this one starts at 0, so an unassigned EventType reads as
    /// G4K_SYSTEM. MeteringCompliance = 7 is the highest value.
    /// </summary>
    public enum EventType
    {
        G4K_SYSTEM = 0,
        G4K_PQ = 1,
        User = 2,
        Initialization = 3,
        MeteringEnergy = 4,
        MeteringFlickering = 5,
        MeteringTemperature = 6,
        MeteringCompliance =7
    }
    /// <summary>
    /// Starts at 1, so 0 names no tag; values run consecutively to Maintenance = 15.
    /// </summary>
    public enum KeywordTag
    {
        FTPFetcher = 1,
        Downloading = 2,
        DeviceFolder = 3,
        DataCoordinator = 4,
        FileParsing = 5,
        SummariesProcess = 6,
        Notifications = 7,
        Task = 8,
        StartupAndShutdown = 9,
        Request = 10,
        Configuration = 11,
        Database = 12,
        MathProcessor = 13,
        Security= 14,
        Maintenance = 15
    }
}
