using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers
{
    /// <summary>
    /// The standard configurations the client's editors and presets name, grouped by the module
    /// that owns them. Each one is a StandardConfigurationEnum value, so it can be used as a case
    /// label and passed to StandardConfigurationMapping.
    /// </summary>
    public static class StandardConfigurationEnumMapper
    {
        public static class Callback
        {
            public static class Enum
            {
                public const StandardConfigurationEnum Callback_DeliveredPercent = StandardConfigurationEnum.Callback_DeliveredPercent;
                public const StandardConfigurationEnum Callback_ReportAlarmHV = StandardConfigurationEnum.Callback_ReportAlarmHV;
                public const StandardConfigurationEnum Callback_ReportAlarmLV = StandardConfigurationEnum.Callback_ReportAlarmLV;
                public const StandardConfigurationEnum Callback_ReportAlarmMV = StandardConfigurationEnum.Callback_ReportAlarmMV;
                public const StandardConfigurationEnum Callback_ReportAll = StandardConfigurationEnum.Callback_ReportAll;
                public const StandardConfigurationEnum Callback_ReportCaptureHV = StandardConfigurationEnum.Callback_ReportCaptureHV;
                public const StandardConfigurationEnum Callback_ReportCaptureLV = StandardConfigurationEnum.Callback_ReportCaptureLV;
                public const StandardConfigurationEnum Callback_ReportCaptureMV = StandardConfigurationEnum.Callback_ReportCaptureMV;
                public const StandardConfigurationEnum Callback_ReportDisturbanceHV = StandardConfigurationEnum.Callback_ReportDisturbanceHV;
                public const StandardConfigurationEnum Callback_ReportDisturbanceLV = StandardConfigurationEnum.Callback_ReportDisturbanceLV;
                public const StandardConfigurationEnum Callback_ReportDisturbanceMV = StandardConfigurationEnum.Callback_ReportDisturbanceMV;
                public const StandardConfigurationEnum Callback_ReportPeriodic = StandardConfigurationEnum.Callback_ReportPeriodic;
            }
        }
        public static class DB
        {
            public const StandardConfigurationEnum ConnectionString = StandardConfigurationEnum.DB_ConnectionString;
            public const StandardConfigurationEnum DbType = StandardConfigurationEnum.STD_DB_TYPE;
        }
        public static class External
        {
            public const StandardConfigurationEnum ExternalDb_ConnectionString = StandardConfigurationEnum.ExternalDb_ConnectionString;
        }
        public static class Firmware
        {
            public const StandardConfigurationEnum Component_DownloadMode = StandardConfigurationEnum.STD_COMPONENT_DOWNLOAD_MODE;
        }
        public static class G3_PQeventsTool
        {
            public const StandardConfigurationEnum PMU_CommandType = StandardConfigurationEnum.STD_PMU_COMMAND_TYPE;
        }
        public static class G4_PQZIP_Translator
        {
            public const StandardConfigurationEnum ChannelConfiguration = StandardConfigurationEnum.G4_PQZIP_Translator_ChannelConfiguration;
        }
        public static class G4_PQeventsTool
        {
            public const StandardConfigurationEnum ILCalcType = StandardConfigurationEnum.STD_IL_CALC_TYPE;
        }
        public static class Gateway
        {
            public const StandardConfigurationEnum G4Component_ListeningPort = StandardConfigurationEnum.G4Component_ListeningPort;
        }
        public static class PQZ_Client
        {
            public const StandardConfigurationEnum Activ_timeout_in_sec_Add = StandardConfigurationEnum.Activ_timeout_in_sec_Add;
            public const StandardConfigurationEnum Activ_timeout_in_sec_Monitor = StandardConfigurationEnum.Activ_timeout_in_sec_Monitor;
            public const StandardConfigurationEnum Activ_timeout_in_sec_Parallel = StandardConfigurationEnum.Activ_timeout_in_sec_Parallel;
            public const StandardConfigurationEnum Activ_timeout_in_sec_Serial = StandardConfigurationEnum.Activ_timeout_in_sec_Serial;
            public static class Alarm_Notification
            {
                public const StandardConfigurationEnum NotificationFilter = StandardConfigurationEnum.Alarm_Notification_NotificationFilter;
            }
            public const StandardConfigurationEnum EnergyCell_integral_period = StandardConfigurationEnum.EnergyCell_integral_period;
            public const StandardConfigurationEnum Energy_integration_interval_1 = StandardConfigurationEnum.Energy_integration_interval_1;
            public const StandardConfigurationEnum Energy_integration_interval_2_3Phase = StandardConfigurationEnum.Energy_integration_interval_2_3Phase;
            public const StandardConfigurationEnum Energy_integration_time_1 = StandardConfigurationEnum.Energy_integration_time_1;
            public const StandardConfigurationEnum Energy_integration_time_1_1Phase = StandardConfigurationEnum.Energy_integration_time_1_1Phase;
            public const StandardConfigurationEnum Energy_integration_time_2_1Phase = StandardConfigurationEnum.Energy_integration_time_2_1Phase;
            public const StandardConfigurationEnum Energy_integration_time_2_3Phase = StandardConfigurationEnum.Energy_integration_time_2_3Phase;
            public const StandardConfigurationEnum Energy_integration_time_3_1Phase = StandardConfigurationEnum.Energy_integration_time_3_1Phase;
            public const StandardConfigurationEnum Energy_integration_time_3_3Phase = StandardConfigurationEnum.Energy_integration_time_3_3Phase;
            public const StandardConfigurationEnum G4_PQZIP_Translator_MeasurementUnit = StandardConfigurationEnum.G4_PQZIP_Translator_MeasurementUnit;
            public const StandardConfigurationEnum Number_of_days_included_in_the_DB = StandardConfigurationEnum.Number_of_days_included_in_the_DB;
        }
        public static class Retransmission
        {
            public static class AditionalParams
            {
                public const StandardConfigurationEnum NumberOfConnectionAttempts = StandardConfigurationEnum.Retransmission_NumberOfConnectionAttempts;
                public const StandardConfigurationEnum PQMeasurementMask = StandardConfigurationEnum.Retransmission_PQMeasurementMask;
                public const StandardConfigurationEnum SourcePort = StandardConfigurationEnum.Retransmission_SourcePort;
            }
            public const StandardConfigurationEnum DestinationPort = StandardConfigurationEnum.Retransmission_DestinationPort;
            public const StandardConfigurationEnum IPAddress = StandardConfigurationEnum.Retransmission_IPAddress;
            public const StandardConfigurationEnum Interval = StandardConfigurationEnum.Retransmission_Interval;
        }
        public static class System
        {
            public const StandardConfigurationEnum DeviceIp = StandardConfigurationEnum.STD_DEVICE_IP;
            public const StandardConfigurationEnum G3_SelectedDevices = StandardConfigurationEnum.G3_SelectedDevices;
            public const StandardConfigurationEnum G4Component_ModbusParity = StandardConfigurationEnum.G4Component_ModbusParity;
            public const StandardConfigurationEnum G4Station_CommunicationBaudRate = StandardConfigurationEnum.G4Station_CommunicationBaudRate;
            public const StandardConfigurationEnum G4Station_CommunicationDataBits = StandardConfigurationEnum.G4Station_CommunicationDataBits;
            public const StandardConfigurationEnum G4Station_CommunicationEnterpriseProtocolType = StandardConfigurationEnum.G4Station_CommunicationEnterpriseProtocolType;
            public const StandardConfigurationEnum G4Station_CommunicationFlowProtocol = StandardConfigurationEnum.G4Station_CommunicationFlowProtocol;
            public const StandardConfigurationEnum G4Station_CommunicationParity = StandardConfigurationEnum.G4Station_CommunicationParity;
            public const StandardConfigurationEnum G4Station_CommunicationPortName = StandardConfigurationEnum.G4Station_CommunicationPortName;
            public const StandardConfigurationEnum G4Station_CommunicationProtocol = StandardConfigurationEnum.G4Station_CommunicationProtocol;
            public const StandardConfigurationEnum G4Station_CommunicationStopBits = StandardConfigurationEnum.G4Station_CommunicationStopBits;
            public const StandardConfigurationEnum G4Station_ModbusConnectionType = StandardConfigurationEnum.G4Station_ModbusConnectionType;
            public const StandardConfigurationEnum G4Station_ModbusServerAddress = StandardConfigurationEnum.G4Station_ModbusServerAddress;
            public const StandardConfigurationEnum G4Station_Port = StandardConfigurationEnum.G4Station_Port;
            public const StandardConfigurationEnum PQZIP_Port = StandardConfigurationEnum.PQZIP_Port;
            public const StandardConfigurationEnum TimeZone = StandardConfigurationEnum.STD_COMPONENT_TIME_ZONE;
            public const StandardConfigurationEnum UTCOffsetType = StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_UTC_OFFSET_TYPE;
        }
        public static class Timesync
        {
            public const StandardConfigurationEnum TimeshiftThresholdMs = StandardConfigurationEnum.TimeshiftThresholdMs;
        }
    }
}
