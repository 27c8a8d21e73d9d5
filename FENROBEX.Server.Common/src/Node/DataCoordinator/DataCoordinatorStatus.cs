using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Node.DataCoordinator
{
    /// <summary>
    /// Data Coordinator Operations.
    /// </summary>
    public enum DataCoordinatorOperation
    {
        /// <summary>
        /// Values are implicit, 0..10 in declaration order, so reordering members changes their
        /// numbers. Some names match DataCoordinatorStatus members, but the numbers differ. For
        /// example, UpdateFactorValues is 0 here and a much later member there. Map between the two
        /// enums by name, never by casting the number.
        /// </summary>
        UpdateFactorValues, DeleteOldFilesFromBackupDirectory, ComputePQZipDirectoryFileSize, ComputeBadFilesDirectoryFileSize, ComputeBackupDirectoryFileSize,
        /// <summary>
        /// SwitchPhases is 5, DeleteData 6, DeleteNullRows 7, TruncateData 8, ProcessFile 9 and
        /// CalculateSummaries 10. Several of these have no identically named status. DeleteData
        /// corresponds to DeletingData, and TruncateData to the TruncatingData_ByTime and
        /// TruncatingData_BySize pair. ProcessFile and CalculateSummaries correspond to the
        /// ProcessFile_ and RecalcSummaries_ status groups, whose members report the current step
        /// within that operation.
        /// </summary>
        SwitchPhases, DeleteData, DeleteNullRows, TruncateData, ProcessFile, CalculateSummaries
    }

    /// <summary>
    /// Data Coordinator Status.
    /// </summary>
    [DataContract(Name = "DataCoordinatorStatus")]
    public enum DataCoordinatorStatus
    {
        #region Idle states
        /// <summary>
        /// Data coordinator is idle, waiting for files to process.
        /// </summary>
        [EnumMember]
        Idle,

        /// <summary>
        /// Data coordinator is idle, database is full.
        /// </summary>
        [EnumMember]
        Idle_Databasefull,

        /// <summary>
        /// Data coordinator is idle, there is no enough database free disk space.
        /// </summary>
        [EnumMember]
        Idle_NotEnoughDatabseFreeDiskSpace,

        /// <summary>
        /// Data coordinator is idle, there is a database error.
        /// </summary>
        [EnumMember]
        Idle_DatabaseError,

        /// <summary>
        /// Data coordinator is idle, bad files folder is full.
        /// </summary>
        [EnumMember]
        Idle_BadFilesFolderIsFull,
        #endregion

        #region Operation Deleting files
        /// <summary>
        /// Deleting Old Files From Backup Directory.
        /// </summary>
        [EnumMember]
        DeleteOldFilesFromBackupDirectory,

        /// <summary>
        /// Computing PQZIPDirectory file size.
        /// </summary>
        [EnumMember]
        ComputePQZipDirectoryFileSize,

        /// <summary>
        /// Computing BadFilesDirectory file size.
        /// </summary>
        [EnumMember]
        ComputeBadFilesDirectoryFileSize,

        /// <summary>
        /// Computing BackupDirectory file size.
        /// </summary>
        [EnumMember]
        ComputeBackupDirectoryFileSize,
        #endregion

        #region Operation ProcessFile
        /// <summary>
        /// Data coordinator is checking for the next file to process.
        /// </summary>
        [EnumMember]
        ProcessFile_CheckingNextFileToProcess,

        /// <summary>
        /// Data coordinator is parsing the file.
        /// </summary>
        [EnumMember]
        ProcessFile_ParsingFile,

        /// <summary>
        /// Data coordinator is adding records to the recalc table.
        /// </summary>
        [EnumMember]
        ProcessFile_AddingRecordsToRecalc,

        /// <summary>
        /// Data coordinator is computing summaries.
        /// </summary>
        [EnumMember]
        ProcessFile_ComputeSummaries,

        /// <summary>
        /// Data coordinator is writing data to the database.
        /// </summary>
        [EnumMember]
        ProcessFile_WriteDataToDatabase,

        /// <summary>
        /// Data coordinator is adding events to event queue to be exported to PQSCADA Server.
        /// </summary>
        [EnumMember]
        ProcessFile_AddEventsToBeExported,
        #endregion

        #region Operation RecalcSummaries
        /// <summary>
        /// Data coordinator is checking for the next record to recalculate.
        /// </summary>
        [EnumMember]
        RecalcSummaries_CheckingNextRecordToRecalc,

        /// <summary>
        /// Data coordinator is getting the binary data from the database.
        /// </summary>
        [EnumMember]
        RecalcSummaries_GetBinaryData,

        /// <summary>
        /// Data coordinator is getting summary1 data from the database.
        /// </summary>
        [EnumMember]
        RecalcSummaries_GetSummary1Data,

        /// <summary>
        /// Data coordinator is computing summaries.
        /// </summary>
        [EnumMember]
        RecalcSummaries_ComputeSummaries,

        /// <summary>
        /// Data coordinator is writing data to the database.
        /// </summary>
        [EnumMember]
        RecalcSummaries_WriteDataToDatabase,

        /// <summary>
        /// Data coordinator is removing a record from the recalc table.
        /// </summary>
        [EnumMember]
        RecalcSummaries_RemoveRecalcRecord,
        #endregion

        #region Operation TruncatingData
        /// <summary>
        /// Data coordinator is truncating data by time.
        /// </summary>
        [EnumMember]
        TruncatingData_ByTime,

        /// <summary>
        /// Data coordinator is truncating data by size.
        /// </summary>
        [EnumMember]
        TruncatingData_BySize,
        #endregion

        /// <summary>
        /// Data coordinator is deleting selected data.
        /// </summary>
        [EnumMember]
        DeletingData,

        /// <summary>
        /// Data coordinator is switching phases.
        /// </summary>
        [EnumMember]
        SwitchPhases,

        /// <summary>
        /// Data coordinator is updatin the factor values.
        /// </summary>
        [EnumMember]
        UpdateFactorValues,

        /// <summary>
        /// Data coordinator is deleting null data rows.
        /// </summary>
        [EnumMember]
        DeleteNullRows
    }

    /// <summary>
    /// Parsing direction.
    /// </summary>
    [DataContract(Name = "ParsingDirectionType")]
    public enum ParsingDirectionType
    {
        /// <summary>
        /// Parsing from older files to newer ones.
        /// </summary>
        [EnumMember]
        Ascending,

        /// <summary>
        /// Parsing from newer files to older ones.
        /// </summary>
        [EnumMember]
        Descending
    }
}
