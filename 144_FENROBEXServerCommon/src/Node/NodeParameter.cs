using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Node
{
    /// <summary>
    /// Keys for node settings and status values read or written by clients. Numbering is
    /// positional, so inserting a member shifts every later value.
    /// </summary>
    [DataContract]
    public enum NodeParameter
    {
        [EnumMember]
        Gen_PhysicalName,
        [EnumMember]
        Gen_VirtualName,
        [EnumMember]
        Gen_Description,
        [EnumMember]
        Gen_Version,
        [EnumMember]
        Gen_Status,
        [EnumMember]
        Gen_Type,
        /// <summary>
        /// Offset from GMT used by the node when it handles times.
        /// </summary>
        [EnumMember]
        GMT_Offset,
        [EnumMember]
        IncomingFolderFullPath,

        [EnumMember]
        DAL_DatabaseName,
        [EnumMember]
        DAL_DataSourceName,
        [EnumMember]
        DAL_LastDatabaseStatus,
        [EnumMember]
        DAL_DataSizeInDatabase,
        [EnumMember]
        DAL_DataTimeInDatabase,
        [EnumMember]
        DAL_AvailableDiskSpace,
        /// <summary>
        /// First and last binary data times bound the span of binary data held in the database.
        /// </summary>
        [EnumMember]
        DAL_FirstBinaryDateTime,
        [EnumMember]
        DAL_LastBinaryDateTime,
        [EnumMember]
        DAL_DatabaseVersion,

        [EnumMember]
        DATABASE_TimeOfLastGoodDatabaseConnection,
        [EnumMember]
        DATABASE_TimeOfLastDatabaseConnectionError,
        [EnumMember]
        DATABASE_LastDatabaseStatus,

        [EnumMember]
        DataCoordinator_ServiceStatus,
        [EnumMember]
        DataCoordinator_OperationStatus,
        [EnumMember]
        DataCoordinator_LastSuccessfullyParsedFile,
        /// <summary>
        /// Member names are part of the contract and are used as spelled, so renaming one breaks
        /// clients that match on the name.
        /// </summary>
        [EnumMember]
        DataCoordinator_FileBeingProsecced,
        [EnumMember]
        DataCoordinator_LastBadFile,
        [EnumMember]
        DataCoordinator_PendingTotalBytesForProcessing,
        [EnumMember]
        DataCoordinator_PQZIPDirectory,
        [EnumMember]
        DataCoordinator_PQZIPBackupDirectory,
        [EnumMember]
        DataCoordinator_PQZIPBadFilesDirectory,
        /// <summary>
        /// Flags whether the bad-files folder has reached its limit. The free space and file size
        /// limit members that follow hold the figures behind it.
        /// </summary>
        [EnumMember]
        DataCoordinator_IsPQZIPBadFilesDirectoryFull,
        [EnumMember]
        DataCoordinator_BadFilesFolderFreeDiskSpace,
        [EnumMember]
        DataCoordinator_BadFilesFolderFileSizeLimit,
        [EnumMember]
        DataCoordinator_ParsingPerformance,
        [EnumMember]
        DataCoordinator_ParsingPercentage,
        [EnumMember]
        DataCoordinator_ParsingPerformanceBySize,
        [EnumMember]
        DataCoordinator_RecalculatePerformance,
        [EnumMember]
        DataCoordinator_EstimatedRemeiningTime,
        [EnumMember]
        DataCoordinator_RecalcRemaining,
        [EnumMember]
        DataCoordinator_ParsingDirection,
        [EnumMember]
        DataCoordinator_IsBackupPQZIPsEnabled,
        [EnumMember]
        DataCoordinator_BackupPQZIPsDirectoryMaxSize,
        /// <summary>
        /// The truncate flag works together with the two limit flags and the maximum size and time
        /// values around it.
        /// </summary>
        [EnumMember]
        DataCoordinator_TruncateDataAutomaticaly,
        [EnumMember]
        DataCoordinator_DataMaxSizeInDatabase,
        [EnumMember]
        DataCoordinator_DataMaxTimeInDatabase,
        [EnumMember]
        DataCoordinator_LimitDataSizeInDatabase,
        [EnumMember]
        DataCoordinator_LimitDataTimeInDatabase,
        /// <summary>
        /// Switches for cycle-by-cycle computation, one per measured quantity.
        /// </summary>
        [EnumMember]
        DataCoordinator_ComputeCycleByCycle,
        [EnumMember]
        DataCoordinator_ComputeCycleByCycleWaveform,
        [EnumMember]
        DataCoordinator_ComputeCycleByCycleFrequency,
        [EnumMember]
        DataCoordinator_ComputeCycleByCycleHarmonicsRMS,
        [EnumMember]
        DataCoordinator_ComputeCycleByCycleHarmonicsPower,
        [EnumMember]
        DataCoordinator_ComputeCycleByCyclePower,
        [EnumMember]
        DataCoordinator_ComputeCycleByCyclePowerHarmonics,
        [EnumMember]
        DataCoordinator_ComputeCycleByCyclePowerFundamental,
        /// <summary>
        /// Switches for Class A computation, including the 3-second and 10-minute aggregations.
        /// </summary>
        [EnumMember]
        DataCoordinator_ComputeClassA,
        [EnumMember]
        DataCoordinator_ComputeClassANoneStandardParameters,
        [EnumMember]
        DataCoordinator_ComputeClassACurrent,
        [EnumMember]
        DataCoordinator_ComputeClassAHarmonics,
        [EnumMember]
        DataCoordinator_ComputeClassAInterHarmonics,
        [EnumMember]
        DataCoordinator_ComputeClassA3SecondsAggregation,
        [EnumMember]
        DataCoordinator_ComputeClassA10MinutesAggregation,
        [EnumMember]
        DataCoordinator_ComputeClassAPower,
        [EnumMember]
        DataCoordinator_ComputeClassAPowerHarmonics,
        [EnumMember]
        DataCoordinator_ComputeClassAPowerFundamental,
        [EnumMember]
        DataCoordinator_EnableStatistics,
        [EnumMember]
        DataCoordinator_ComputeFrequencyCycleByCycleStatistics,
        [EnumMember]
        DataCoordinator_ComputeClassAInterHarmonicsAngle,

        [EnumMember]
        FileFetcher_ServiceStatus,
        [EnumMember]
        FileFetcher_LastConnectionResult,
        [EnumMember]
        FileFetcher_FileFetcherCurrentStatus,
        [EnumMember]
        FileFetcher_DeviceIP,
        [EnumMember]
        FileFetcher_DeviceUserName,
        /// <summary>
        /// Device and FTP credentials are passed as ordinary parameters through this contract.
        /// </summary>
        [EnumMember]
        FileFetcher_DeviceFTPPassword,
        [EnumMember]
        FileFetcher_DeviceModbusIP,
        [EnumMember]
        FileFetcher_LastDownloadedFile,
        [EnumMember]
        FileFetcher_AvailableSpaceOnLocalPQZIPFolder,
        [EnumMember]
        FileFetcher_LocalDirectoryFileSizeLimit,
        [EnumMember]
        FileFetcher_FileBeingDownloaded,
        [EnumMember]
        FileFetcher_FileBeingDownloadedComplitionPercentage,
        [EnumMember]
        FileFetcher_AverageDownloadSpeed,
        [EnumMember]
        FileFetcher_IncomingDirectorySizeLimitInMB,
        [EnumMember]
        FileFetcher_EstimatedTimeForNextNewFileCheck,
        [EnumMember]
        FileFetcher_DurationFromLastSuccessfulConnection,
        [EnumMember]
        FileFetcher_FileDownloadMode,
        [EnumMember]
        FileFetcher_DevicePQZIPDirectoryPath,
        [EnumMember]
        FileFetcher_DefaultPQZIPDirectory,
        /// <summary>
        /// Start, end and active flag together describe one download time window.
        /// </summary>
        [EnumMember]
        FileFetcher_DownloadTimeRange_Start,
        [EnumMember]
        FileFetcher_DownloadTimeRange_End,
        [EnumMember]
        FileFetcher_DownloadTimeRange_Active,
        /// <summary>
        /// Days and start and end times describe when downloads are activated.
        /// </summary>
        [EnumMember]
        FileFetcher_ActivateDownload_Days,
        [EnumMember]
        FileFetcher_ActivateDownload_TimeStart,
        [EnumMember]
        FileFetcher_ActivateDownload_TimeEnd,
        [EnumMember]
        FileFetcher_DownloadDirection,
        [EnumMember]
        FileFetcher_PeriodicTimeGetFile,
        [EnumMember]
        FileFetcher_FTPProtocol,
        [EnumMember]
        FileFetcher_FTPKeepAlive,
        [EnumMember]
        FileFetcher_EstimatedTimeLeftForNextDownloadSchedule,
        [EnumMember]
        FileFetcher_FTPAdminUserName,
        [EnumMember]
        FileFetcher_FTPAdminPassword,

        [EnumMember]
        Device_Upload_Path,
        [EnumMember]
        Device_Configuration_Path,

        /// <summary>
        /// Tree entries and extended parameters close the list, so members added at the end leave
        /// the earlier values unchanged.
        /// </summary>
        [EnumMember]
        ParameterTreeID,
        [EnumMember]
        ParameterTree,
        [EnumMember]
        ExtendedParameters,
        // Names the server and other parts use.
        NodeInfo_FriendlyName,
        NodeInfo_MaxConnections,
        NodeInfo_FTPFetcher_IncomingDirectorySizeLimitInMB,
        NodeInfo_IncomingDirectoryPath,
        NodeInfo_DataCoordinator_LimitationStatus_InFile,
        NodeInfo_DataCoordinator_LimitationStatus_InDatabase,
        Configuration_Alarms_AreAlarmsEnabled,
        Configuration_AlarmSource_MainDriver,
        Configuration_AlarmSource_OutputDriver,
        Configuration_FTPFetcher_IncomingDirectoryPath
    }
}
