namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// This enum is created to maintain a list of custom configuartion keys, as implied in DeviceConfiguration table using gatewayid property and custom key pair value format (key:[value])
    /// The actual value of an enum may be used as the deviceConfiguration value, while the name of that enum is used as the key name
    /// </summary>
    public enum CustomConfigurationEnum
    {
        //used by Iec61850
        CONVERTER_TYPE, //used for PRM  -  V or I , EIP Gateway
        /// <summary>
        /// Member names are used as key names in the key:[value] format, so renaming any member
        /// breaks keys already stored in DeviceConfiguration.
        /// </summary>
        UNIT_TYPE, //UV_UNITS_PRIM_RMS_NOMINAL_VOLTAGE_L1,
        GATEWAY_CODE,//GATEWAY_ICD_MAP I:100, V:100
        FILE_GATEWAY_CODE, //Gateway ICD for file transfer "LLN0$FileTransfer"
        TaskSampleRate,//Some devices have single sample rate for all tasks
        ComtradeTaskRequestedSignals, //number of requested signals in comtrade task
        ComtradeTaskRequestedChannels,
        TASK_DIGITAL_EVENT_NOTIFICATION_INPUT,
        GATEWAY_ICD_MAP,//Normally it suffice GATEWAY_CODE but for example in upss we need GPIO config read phisycal address that is G2200 and look up in gateway icd map to find out simNet number fot lookup
        MODBUS_GATEWAY_MAPPING_CODES, //Address mapping for modbus applications
        MODBUS_NUM_BIT_FC4,
        MODBUS_NUM_BIT_FC3,
        MODBUS_IS_PHASES_ARE_DIFFRENTIOAL,
        BIG_ENDIAN,
        IS_HIGH_WORD_FIRST,
        G4_TIME_SOURCE,
        G4_PQZip_Recording,
        G4_DHCP1_ENABLED,
        G4_DHCP1_IP_ADDRESS,
        G4_DHCP1_SUBNET_MASK,
        G4_DHCP2_ENABLED,
        G4_DHCP2_IP_ADDRESS,
        G4_DHCP2_SUBNET_MASK,
        G4_TIME_SETTINGS_CLOCK_SOURCE,
        G4_TIME_SETTINGS_MAIN_SNTP,
        G4_TIME_SETTINGS_ALTERNATE_SNTP,
        G4_PQZIP_FILE_CAPACITY,
        G4_PQZIP_MODE,
        G4_PQZIP_VOLTAGE_THRESHOLD,
        G4_PQZIP_CURRENT_THRESHOLD,
        G4_PQZIP_CAPTURE_I_LEAKAGE,
        G4_PQZIP_CAPTURE_V_LEAKAGE,
        G4_PQZIP_MONTHLY_RATIO,
        G4_PQZIP_V_I_RATIO,
        G3_MODEL_CODE,
        G3_ALARM_STATUS,
        G3_RUN_TESTS,
        /// <summary>
        /// The stored value is the mode number from the trailing list, not the ordinal of this
        /// member.
        /// </summary>
        DEVICE_TIME_SYNC_MODE,      //0=SimNetMaster, 1=SNTP, 2=NTP, 3=Manual
        /// <summary>
        /// The channel 5 to 9 clamp keys follow one naming pattern per channel, so a new channel
        /// needs all five keys added together.
        /// </summary>
        PORTABLE_CLAMP_TYPE_CH_5,
        PORTABLE_CLAMP_SIMULATION_CH_5,
        PORTABLE_CLAMP_HW_RANGE_CH_5,
        PORTABLE_CLAMP_SIMULATION_OPTIONS_CH_5,
        PORTABLE_CLAMP_HW_RANGE_OPTIONS_CH_5,
        PORTABLE_CLAMP_TYPE_CH_6,
        PORTABLE_CLAMP_SIMULATION_CH_6,
        PORTABLE_CLAMP_HW_RANGE_CH_6,
        PORTABLE_CLAMP_SIMULATION_OPTIONS_CH_6,
        PORTABLE_CLAMP_HW_RANGE_OPTIONS_CH_6,
        PORTABLE_CLAMP_TYPE_CH_7,
        PORTABLE_CLAMP_SIMULATION_CH_7,
        PORTABLE_CLAMP_HW_RANGE_CH_7,
        PORTABLE_CLAMP_SIMULATION_OPTIONS_CH_7,
        PORTABLE_CLAMP_HW_RANGE_OPTIONS_CH_7,
        PORTABLE_CLAMP_TYPE_CH_8,
        PORTABLE_CLAMP_SIMULATION_CH_8,
        PORTABLE_CLAMP_HW_RANGE_CH_8,
        PORTABLE_CLAMP_SIMULATION_OPTIONS_CH_8,
        PORTABLE_CLAMP_HW_RANGE_OPTIONS_CH_8,
        PORTABLE_CLAMP_TYPE_CH_9,
        PORTABLE_CLAMP_SIMULATION_CH_9,
        PORTABLE_CLAMP_HW_RANGE_CH_9,
        PORTABLE_CLAMP_SIMULATION_OPTIONS_CH_9,
        PORTABLE_CLAMP_HW_RANGE_OPTIONS_CH_9,
        PRIREDOR_REPORT_COMPONENT_BEFORE_TURBINE, //Q392
        PRIREDOR_REPORT_COMPONENT_AFTER_TURBINE,  //Q393
        PRIREDOR_REPORT_START_TIME_BEFORE_TURBINE, // G2800
        PRIREDOR_REPORT_END_TIME_BEFORE_TURBINE,  //G2801
        PRIREDOR_REPORT_START_TIME_AFTER_TURBINE, // G2802
        PRIREDOR_REPORT_END_TIME_AFTER_TURBINE,  //G2803

        UNIT_MAINTENANCE_CERTIFICATE_DATA, //Q398
        UNIT_MAINTENANCE_CERTIFICATE_FILE_NAME, //Q399
        UNIT_MAINTENANCE_CERTIFICATE_PASSWORD, //Q400
        UNIT_MAINTENANCE_CA_DATA, //Q401
        UNIT_MAINTENANCE_CA_FILE_NAME, //Q402

        /// <summary>
        /// Ids are separated by commas; an empty value lists no events.
        /// </summary>
        BLACK_LIST, //A list of fenrobex events ids separated by ',' that should not be exported
        BASED_ON_TAMPLATE_EXPORT_DATA,
        BASED_ON_TAMPLATE_EXPORT_ANGLE_MODE,
        BASED_ON_TAMPLATE_EXPORT_FLAGGING_APPROACH,
        TASK_IS_RUN_ONLY_ON_EVENT_TRIGGER_COMPONENT,

        /// <summary>
        /// New keys should be appended at the end so the numeric values of earlier members stay
        /// unchanged.
        /// </summary>
        JALRINO_PORT,
        JALRINO_NETWORK_ID,
        Station,
        Company,
        Location,
        City,
        Street,
        /// <summary>
        /// Names the G4 device map (FENROBEX.G4.Json, G4JsonMap) uses.
        /// </summary>
        AbsoluteSymmetricalCalculation,
        BlockPQZipFileWriting,
        CT_PRI_IRMS,
        CT_SEC_IRMS,
        ChannelDevicePhase,
        ChannelDevicePod,
        ChannelWeight,
        ChannelYds7,
        ChannelYds8,
        ChannelYds9,
        ChannelYds10,
        ChannelYds11,
        ChannelYds12,
        ChannelYds13,
        ChannelYds14,
        ChannelYds15,
        ChannelYds16,
        Channel_FlickerFactor,
        Channel_Label1,
        Channel_Label1_Description,
        Channel_Label2,
        Channel_Label2_Description,
        Channel_Unit,
        DIF_DUR,
        DIF_THRESHOLD,
        EnableFrequencyControlOverride,
        EnablePFMeteringMode,
        FLUCT_BIN_HIGHTHR,
        FLUCT_BIN_LOWTHR,
        IMPULSE_NOM_F,
        IMPULSE_NOM_T,
        IMPULSE_NOM_V,
        Impling,
        IsDip1,
        LINK_FREQ,
        MAX_THRESH,
        MIN_THRESH,
        MIN_VRMS_THRESH,
        NETWORK_VTHD_THRESH,
        SARC_THRESH,
        START_SEVERITY_THR,
        SWELL_DUR,
        SWELL_THR,
        SplitMode,
        TransientLogicBlockingTimeMilliseconds,
        IsTriggeredComponetOnly,
        XMLRunOnlyOnTriggeredComponent,
        FENROBEXComUnit,
        GatewayType,
        Gatway_ConnectedComponents,
        Transport,
        ModbusTransport,
        GatewayURL,
        // Names the server and other parts use.
        ModbusGatewayMapping,
        GatewayCodeCR45xx6x,
        GatewayCodeCR411x5x,
        MappingConfigFileName,
        MappingConfigFileNameSecure,
        DataFileExtension,
        Gateway,
        ComponentSubType,
        ProtocolType,
        CGatewayDataFetch,
        CGatewayFileFetch,
        Measurement_XXMs,
        FileFetcher_XXMs,
        AddOnGatewayNames,
        SerialCommunicationPortName,
        FileFetchAppType,
        AddOnFactoryName,
        REPORT_PER_EVENT,
        COMPARE_CMP,
        SubstationStandardConfigsStationName,
        SubstationStandardConfigsCompanyName,
        PQZTASK_EXPORTOPTION,
        AddBlackListItem,
        COMPLIANCE_EVENT_START_TIME,
        COMPLIANCE_EVENT_END_TIME,
        COMPLIANCE_EVALUATION_START_TIME,
        COMPLIANCE_EVALUATION_END_TIME,
        PRIREDOR_COMPLIANCE_PREPROD_COMPONENT_ID,
        PRIREDOR_COMPLIANCE_PROD_COMPONENT_ID,
        JalrinoId,
        MODBUS_AMOUNT_OF_REGISTERS_PER_READ,
        MODBUS_AMOUNT_OF_REGISTERS_PER_WRITE,
        MODBUS_REGISTER_ADDRESSING_START_OFFSET,
        MODBUS_REGISTER_ADDRESSING_MIN_NUMBER_VALUE,
        MODBUS_REGISTER_TYPE,
        MODBUS_USE_LENNGTH_IN_QUERY,
        MAPPING_MODBUS_LIST,
        PCC,
        HV,
        MV,
        CertificateData,
        CAData,
        CertificateFilePath,
        CertificatePassword,
        CAFilePath,
        DeviceType,
        StationToUtilityTagGateWay,
        Username,
        BackupConfiguration,
        GatewayLocation,
        Export_Basedon_Template_IsRunOnlyOnTriggeredComponent,
        ExportBasedOnTemplate_BasedOnTemplates,
        ExportBasedOnTemplate_AngleMode,
        ExportBasedOnTemplate_FlaggingApproach,
        ConfigurationFileCode,
        ClientBlackList
    }
}
