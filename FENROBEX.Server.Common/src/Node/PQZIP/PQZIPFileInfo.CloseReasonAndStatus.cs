using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Node.PQZIP
{
    /// <summary>
    /// Close reason codes.
    /// </summary>
    [DataContract(Name = "PQZIPFileCloseReason")]
    public enum PQZIPFileCloseReason
    {
        /// <summary>
        /// Close reasons carry explicit numbers, 0..16 plus 255. Keep these numbers fixed if a
        /// reason is stored or compared as a number. Only Normal marks a file as part of a complete
        /// set.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// The file belongs to a complete set.
        /// </summary>
        Normal = 0,

        [EnumMember]
        /// <summary>
        /// Insufficient source voltage detected. Could indicate an outage or undervoltage condition.
        /// </summary>
        PowerDown = 1,

        [EnumMember]
        /// <summary>
        /// User manually stopped the recording.
        /// </summary>
        ByUser = 2,

        /// <summary>
        /// This reason and the next form a pair: losing synchronization closes one file, and
        /// regaining it closes the next.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// Time synchronization stops.
        /// </summary>
        LostTimeSynchronization = 3,

        [EnumMember]
        /// <summary>
        /// Time synchronization started again.
        /// </summary>
        TimeSynchronizeAgain = 4,

        /// <summary>
        /// Codes 5 and 6 are size-limit and record-limit closes that would otherwise be normal.
        /// They are separate from Normal because time synchronization was poor while the file was
        /// written.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// The file size limit has been exceeded during a period with poor time synchronization.
        /// </summary>
        NormalCloseDueToFileSizeWithBadSynchronization = 5,

        [EnumMember]
        /// <summary>
        /// The record count limit has been exceeded during a period with poor time synchronization.
        /// </summary>
        NormalCloseDueToDataRecordsCountWithBadSynchronization = 6,

        /// <summary>
        /// A change of time source closes the file even when synchronization is kept.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// The time source has switched from one source to another.
        /// </summary>
        TimeSourceChange = 7,

        /// <summary>
        /// DataMiss is the fallback reason. It applies only when a time gap between consecutive
        /// cycles matches none of the other reasons.
        /// </summary>
        [EnumMember]
        /// <summary>
        /// A time gap is detected between two consecutive cycles, and the gap is not attributed to any other cause.
        /// </summary>
        DataMiss = 8,

        /// <summary>
        /// Reason9
        /// </summary>
        [EnumMember] Reason9 = 9,

        /// <summary>
        /// Reason10
        /// </summary>
        [EnumMember] Reason10 = 10,

        /// <summary>
        /// Reason11
        /// </summary>
        [EnumMember] Reason11 = 11,

        /// <summary>
        /// Reason12
        /// </summary>
        [EnumMember] Reason12 = 12,

        /// <summary>
        /// Reason13
        /// </summary>
        [EnumMember] Reason13 = 13,

        /// <summary>
        /// Reason14
        /// </summary>
        [EnumMember] Reason14 = 14,

        /// <summary>
        /// Reason15
        /// </summary>
        [EnumMember] Reason15 = 15,

        /// <summary>
        /// Reason16
        /// </summary>
        [EnumMember] Reason16 = 16,

        /// <summary>
        /// The file was exported by PQSCADA.
        /// </summary>
        [EnumMember] PQSCADAExportedFile = 0xff
    }

    /// <summary>
    /// Parsing/inserting file status codes.
    /// </summary>
    [DataContract(Name = "PQZIPFileStatus")]
    public enum PQZIPFileStatus
    {
        // #### post-download local statuses (exists in the PQZIPLite instances) ####

        /// <summary>
        /// The file was downloaded and inserted (parsed and inserted into the database) successfully.
        /// </summary>
        [EnumMember]
        FileInsertedSuccessfully = 0x00,

        /// <summary>
        /// The file was downloaded successfully, parsing/inserting process isn't done yet.
        /// </summary>
        [EnumMember]
        DownloadSuccessfully = 0x05,
        
        /// <summary>
        /// Download failed and now is on a retry mode.
        /// </summary>
        [EnumMember]
        DownloadFailed = 0x0a,
        
        /// <summary>
        /// A database error occurred at insertion time.
        /// </summary>
        [EnumMember]
        InsertFailed_DBError = 0x32,

        /// <summary>
        /// Insertion process failed due to time overlap between the newly downloaded file and an existing file.
        /// </summary>
        [EnumMember]
        InsertFailed_TimeOverlap = 0x33,

        /// <summary>
        /// Failed to insert the file due to old file.
        /// </summary>
        [EnumMember]
        InsertFailed_MissingData = 0x34,

        /// <summary>
        /// The file hasn't been inspected yet.
        /// </summary>
        [EnumMember]
        PasringFailed_Unknown = 0x46,

        /// <summary>
        /// The file has a bad file format.
        /// </summary>
        [EnumMember]
        PasringFailed_BadFileFormat = 0x47,

        /// <summary>
        /// The drift is too big (out of dead band).
        /// </summary>
        [EnumMember]
        PasringFailed_DriftTooBig = 0x48,

        /// <summary>
        /// Bad timing (out of synchronization loss).
        /// </summary>
        [EnumMember]
        PasringFailed_BadTiming = 0x49,

        /// <summary>
        /// Missing critical signal (e.g. voltage).
        /// </summary>
        [EnumMember]
        PasringFailed_MissingCriticalSignal = 0x4a,


        // #### pre-download local statuses (exists in the PQZIPLite instances) ####

        /// <summary>
        /// The file will be ignored by this PQZIPLite milestone.
        /// </summary>
        [EnumMember]
        InternalIgnore = 0xfe,

        /// <summary>
        /// Indicates that the file doesn't exists.
        /// </summary>
        [EnumMember]
        FileNotExists = 0xff,

        [EnumMember]
        FILE_INVALID
    }
}
