/*
 * Status and fault codes reported for a system or device, many with a resource key and English
 * text for display. The values are implicit and sequential, running from FailedToParseFile (0) to
 * Ok (33). Because FailedToParseFile is 0, a field of this type that was never assigned reads as
 * that fault, not as None (2) or NoErrors (3). Inserting a member shifts every later number, which
 * matters wherever the numeric value is stored or exchanged.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums.Overview
{
    public enum SystemFaultStatusType
    {
        [LocalizedDescription("Inf_SystemStatus_FailedToParseFile", "Failed to parse a file")]
        FailedToParseFile,
        [LocalizedDescription("Inf_SystemStatus_FailedToConnectToDevice", "Failed to connect to a device")]
        FailedToConnectToDevice,
        [LocalizedDescription("Inf_SystemStatus_None", "None")]
        None,
        [LocalizedDescription("Inf_SystemStatus_NoErros", "OK")]
        NoErrors,
        [LocalizedDescription("Inf_SystemStatus_NoDatabase", "Database is not connected")]
        NoDatabase,
        /// <summary>
        /// The FTP_ group runs from FTP_InvalidLogin (5) to FTP_InvalidURL (12), with each text
        /// prefixed "FTP :".
        /// </summary>
        [LocalizedDescription("Inf_SystemStatus_FTP_InvalidLogin", "FTP : Invalid Login")]
        FTP_InvalidLogin,
        [LocalizedDescription("Inf_SystemStatus_FTP_DirectoryNotExist", "FTP : Directory not exist")]
        FTP_DirectoryNotExist,
        [LocalizedDescription("Inf_SystemStatus_FTP_DataCannotBeRead", "FTP : Data cannot be read")]
        FTP_DataCannotBeRead,
        [LocalizedDescription("Inf_SystemStatus_FTP_OperationMannuallyAborted", "FTP : Operation mannually aborted")]
        FTP_OperationMannuallyAborted,
        [LocalizedDescription("Inf_SystemStatus_FTP_Timeout", "FTP : Timeout")]
        FTP_Timeout,
        [LocalizedDescription("Inf_SystemStatus_FTP_UnknownIP", "FTP : Unknown IP")]
        FTP_UnknownIP,
        [LocalizedDescription("Inf_SystemStatus_FTP_NoPermissionsToAccess", "FTP : No permissions to access")]
        FTP_NoPermissionsToAccess,
        [LocalizedDescription("Inf_SystemStatus_FTP_InvalidURL", "FTP : Invalid URL")]
        FTP_InvalidURL,
        [LocalizedDescription("Inf_SystemStatus_FailedToReadData", "Failed to read data")]
        FailedToReadData,
        [LocalizedDescription("Inf_SystemStatus_FailedToDownloadFile", "Failed to download file")]
        FailedToDownloadFile,
        /// <summary>
        /// This description key comes from the Common_ key group rather than the Inf_ keys used
        /// above, so it is looked up under that name.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_COUNT_ABOVE_THREASHOLD", "Number of events exceeded the maximum")]
        EventCountAboveThreshold,
        // Names the server and other parts use.
        FTPStatusUnknown,
        /// <summary>
        /// From FTPStatusUnknown (16) onward the members carry no description attribute, so no
        /// resource key is attached to them.
        /// </summary>
        WrogineMasterMakerIP,
        FrameLoss,
        D30IncompleteDatRecord,
        DiskFull,
        LowVnominal,
        FTPconnectionError,
        FirmwareNotValid,
        OldMCUSoftwareVersion,
        OldFPGASoftwareVersion,
        ScriptNotValid,
        SPECFileError,
        NoTimeSynchronization,
        D30InvalidObservationStart,
        FileSystemError,
        NORMAL,
        Invalid,
        Ok
    }
}
