/*
 * States a file passes through while uploading, processing and downloading. Most members carry a
 * translation key and an English label.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// File status
    /// </summary>
    public enum FileStatus
    {
        /// <summary>
        /// Values are implicit and follow declaration order. Uploading is 0 and therefore the
        /// default, while None is 16, not 0.
        /// </summary>
        [LocalizedDescription("Inf_FileStatus_Uploading", "Uploading")]
        Uploading,
        [LocalizedDescription("Inf_FileStatus_Waiting", "Waiting")]
        Waiting,
        [LocalizedDescription("Inf_FileStatus_WaitingForProcess", "Waiting for process")]
        WaitingForProcess,
        /// <summary>
        /// This member uses the key Inf_FileStatus_Finished and the label "Finished". The separate
        /// Finished member further down has no description attribute.
        /// </summary>
        [LocalizedDescription("Inf_FileStatus_Finished", "Finished")]
        FinishedToUpload,
        [LocalizedDescription("Inf_FileStatus_FailedToUpload", "Failed to upload")]
        FailedToUpload,
        [LocalizedDescription("Inf_FileStatus_FailedToParse", "Failed to parse file")]
        FailedToParse,
        [LocalizedDescription("Inf_FileStatus_FailedToStore", "Failed to store file")]
        FailedToStore,
        /// <summary>
        /// Proccessing (7) and Processing (23) are distinct members, so code testing one does not
        /// match the other.
        /// </summary>
        [LocalizedDescription("Inf_FileStatus_Processing", "Processing")]
        Proccessing,
        [LocalizedDescription("Inf_FileStatus_FinishedToProcess", "Completed")]
        FinishedToProcess,
        [LocalizedDescription("Inf_FileStatus_Error", "Error")]
        Error,
        [LocalizedDescription("Inf_FileStatus_Cancel", "Canceled")]
        Canceled,
        [LocalizedDescription("Inf_FileStatus_ConnectionError", "Connection error")]
        ConnectionError,
        [LocalizedDescription("Inf_FileStatus_UnsupportedFileType", "Unsupported file type")]
        UnsupportedFileType,
        [LocalizedDescription("Inf_FileStatus_FileWasRemoved", "File was removed")]
        FileWasRemoved,
        [LocalizedDescription("Inf_FileStatus_Downloading", "Downloading")]
        Downloading,
        [LocalizedDescription("Inf_FileStatus_WaitingForDownload", "Wait for download")]
        WaitingForDownload,
        /// <summary>
        /// None has no description attribute, and neither do ComponentRemovedFromServer or any
        /// member after it.
        /// </summary>
        None,
        [LocalizedDescription("Inf_FileStatus_FailToDownload", "Failed to download")]
        FailToDownload,
        [LocalizedDescription("Inf_FileStatus_ProcessDisabled", "Process disabled")]
        ProcessDisabled,
        [LocalizedDescription("Inf_FileStatus_ProcessedAlready", "Already proccesed")]
        ProcessedAlready,
        ComponentRemovedFromServer,
        // Names the server and other parts use.
        Unsupported,
        WaitingToProcessing,
        Processing,
        Finished,
        AlreadyExist,
        DataCalculation,
        MalFormed,
        RunningWithMalformedInformation,
        BadEncrypted,
        New,
        InUpload,
        Uploaded
    }
}
