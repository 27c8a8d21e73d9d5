/*
 * Names node commands sent as operation requests, grouped by prefixes such as FileFetcher_,
 * DataCoordinator_, EventManager_ and DAL_. Only the 28 members carrying EnumMember belong to the
 * data contract; DataContractSerializer cannot serialize the unmarked members that follow them.
 * All values are implicit ordinals, so inserting or reordering a member shifts every later number.
 * An enum with the same name lives in the Manager namespace, so code importing both namespaces
 * must qualify it.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Node
{
    [DataContract]
    public enum OperationRequestType
    {
        #region Commands
        /// <summary>
        /// Node_Start is 0; each later member adds one.
        /// </summary>
        [EnumMember]
        Node_Start,
        [EnumMember]
        Node_Stop,

        [EnumMember]
        FileFetcher_StartService,
        [EnumMember]
        FileFetcher_StopService,
        [EnumMember]
        FileFetcher_ConnectNow,
        [EnumMember]
        FileFetcher_Refresh,
        [EnumMember]
        FileFetcher_ResetPQZIPDirs,

        [EnumMember]
        DataCoordinator_StartService,
        [EnumMember]
        DataCoordinator_StopService,
        [EnumMember]
        DataCoordinator_ParseNow,
        [EnumMember]
        DataCoordinator_RecalculateRecords,
        [EnumMember]
        DataCoordinator_DeleteData,
        [EnumMember]
        DataCoordinator_Refresh,
        [EnumMember]
        DataCoordinator_SwitchPhases,
        [EnumMember]
        DataCoordinator_UpdateFactorValues,
        [EnumMember]
        DataCoordinator_DeleteNullRows,

        [EnumMember]
        PQZIPExporter_Export,

        [EnumMember]
        EventManager_StartService,
        [EnumMember]
        EventManager_StopService,
        [EnumMember]
        EventManager_Refresh,
        [EnumMember]
        PQZIPFile_Delete,



        /// <summary>
        /// The blank lines above skip no values: DAL_RebuildIndexes is 21.
        /// </summary>
        [EnumMember]
        DAL_RebuildIndexes,
        [EnumMember]
        DAL_Refresh,
        [EnumMember]
        DAL_GetFirstAvailableBinaryDataStartTime,
        [EnumMember]
        DAL_GetFirstAvailableEventStartTime,
        [EnumMember]
        DAL_GetFirstAvailableEventBasedDataStartTime,
        [EnumMember]
        DATABASE_UpdateLastDatabaseStatus,
        /// <summary>
        /// Last data contract member, with value 27.
        /// </summary>
        [EnumMember]
        DATABASE_GetDatabaseStatistics,
        // Names the server and other parts use.
        RebuildDBIndexes,
        /// <summary>
        /// RefreshEvents is 29, after RebuildDBIndexes at 28.
        /// </summary>
        RefreshEvents,
        DeleteData,
        RecalculateData,
        ActivateParseAttempt,
        RefreshParseService,
        StartDownloadService,
        StopDownloadService,
        StartParseService,
        StopParseService,
        StartEventManager,
        StopEventManager,
        SwitchPhases,
        RefreshEventManager,
        ActivateDownloadAttempt,
        RefreshDownloadService,
        ResetPQZIPFolders,
        ExportPQZIPFilters,
        ResetPQZIPFiles,
        GetDatabaseReport,
        RecalculateMissingDataRecords,
        ValidateMissingDataRecords,
        UpdateParentMissingDataRecords,
        DeleteDataFromTable,
        UpdateDatabaseStatus,
        ResetNodeRecovery,
        COMMAND_DATA_CLEANING,
        SwapPhases,
        AddFactorToBinaries,
        GetDatabaseStatistics,
        DALSignalDatabaseRefresh,
        RefreshFileFetcher,
        RefreshDataCoordinator,
        DataCoordinatorForceParse,
        FileFetcherClearPQZIP,
        FileFetcherForceConnection,
        /// <summary>
        /// Last member, with value 64.
        /// </summary>
        DeleteCachedPqzipfile
        #endregion Commands

    }
}
