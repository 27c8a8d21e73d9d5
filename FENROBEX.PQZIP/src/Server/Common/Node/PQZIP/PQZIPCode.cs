/*
 * Defines two code sets: reasons for closing a PQZIP file and status outcomes for handling such a
 * file. Both are plain enums whose explicit values leave gaps between bands.
 */
namespace FENROBEX.Server.Common.Node.PQZIP
{
    public enum PQZIPFileCloseReason
    {
        Normal = 0,
        PowerDown = 1,
        ByUser = 2,
        LostTimeSynchronization = 3,
        TimeSynchronizeAgain = 4,
        NormalCloseDueToFileSizeWithBadSynchronization = 5,
        NormalCloseDueToDataRecordsCountWithBadSynchronization = 6,
        TimeSourceChange = 7,    
        DataMiss = 8,
        /// <summary>
        /// Reason9 to Reason16 take implicit values 9 to 16 after DataMiss = 8. The explicit 255
        /// leaves 17 to 254 unnamed.
        /// </summary>
        Reason9,
        Reason10,
        Reason11,
        Reason12,
        Reason13,
        Reason14,
        Reason15,
        Reason16,
        PQSCADAExportedFile = 255
    }

    public enum PQZIPFileStatus
    {
        FileInsertedSuccessfully = 0,
        DownloadSuccessfully = 5,
        DownloadFailed = 10,
        InsertFailed_DBError = 50,
        InsertFailed_TimeOverlap = 51,
        InsertFailed_MissingData = 52,
        PasringFailed_Unknown = 70,
        PasringFailed_BadFileFormat = 71,
        PasringFailed_DriftTooBig =72,
        PasringFailed_BadTiming =  73,
        PasringFailed_MissingCriticalSignal = 74,
        InternalIgnore = 254,
        FileNotExists = 255
    }
}
