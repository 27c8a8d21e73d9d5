using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Node.FTPAutoFileFetcher
{
    /// <summary>
    /// FTP Connection result.
    /// </summary>
    [DataContract(Name = "ConnectionResult")]
    public enum ConnectionResult
    {
        /// <summary>
        /// Connection status unavailable.
        /// </summary>
        [EnumMember]
        Unavailable,

        /// <summary>
        /// Successful connection.
        /// </summary>
        [EnumMember]
        Successful,
        
        /// <summary>
        /// Successful connection and at least one file has been downloaded.
        /// </summary>
        [EnumMember]
        Successful_FileWasDownloaded,

        /// <summary>
        /// Successful connection. The requested data does not include any new files.
        /// </summary>
        [EnumMember]
        Successful_NoNeededFiles,

        /// <summary>
        /// Successful connection to test device. No files found with valid name and date/time in range (inspection limits).
        /// </summary>
        [EnumMember]
        Successful_NoNeededFilesInTimeRange,

        /// <summary>
        /// Failed to download file (partially downloaded).
        /// </summary>
        [EnumMember]
        Error_DownloadFailed,

        /// <summary>
        /// Failed to retrieve directory listing.
        /// </summary>
        [EnumMember]
        Error_ListDirectoryFailed,

        /// <summary>
        /// Failed to write downloaded data to final file or temporary file.
        /// </summary>
        [EnumMember]
        Error_CantWriteFile,

        /// <summary>
        /// Failed to connect to device. Check internet connection, FTP device’s IP address and ports.
        /// </summary>
        [EnumMember]
        Error_NoConnection,

        /// <summary>
        /// IP address of FTP device is not valid or can't be resolved.
        /// </summary>
        [EnumMember]
        Error_InvalidIP,

        /// <summary>
        /// Failed to log in.
        /// </summary>
        [EnumMember]
        Error_InvalidLogin,

        /// <summary>
        /// No directories found on device.
        /// </summary>
        [EnumMember]
        Error_NoDirectoriesOnDevice,

        /// <summary>
        /// transaction with FTP device timed-out.
        /// </summary>
        [EnumMember]
        Error_Timeout,

        /// <summary>
        /// Unknown error.
        /// </summary>
        [EnumMember]
        Error_UnknownError,

        [EnumMember]
        FAILED_DEVICE_CACHE_CHANGED_DETAILS_WITHOUT_FINISHING
    }

    /// <summary>
    /// Direction types supported by the File fetcher.
    /// </summary>
    [DataContract(Name = "DownloadDirectionType")]
    public enum DownloadDirectionType
    {
        /// <summary>
        /// Download from the oldest file to the newest one.
        /// </summary>
        [EnumMember]
        OldestFirst,

        /// <summary>
        /// Download from the newest file to the oldest one.
        /// </summary>
        [EnumMember]
        NewestFirst
    }

    /// <summary>
    /// Download mode.
    /// </summary>
    [DataContract(Name = "DownloadMode")]
    public enum DownloadMode
    {
        /// <summary>
        /// Download all files.
        /// </summary>
        [EnumMember]
        All,

        /// <summary>
        /// Download only PQZIP LITE files.
        /// </summary>
        [EnumMember]
        PQZipLiteOnly
    }

    /// <summary>
    /// FTP protocol mode.
    /// </summary>
    [DataContract(Name = "FTPProtocolMode")]
    public enum FTPProtocolMode
    {
        /// <summary>
        /// Data connections are initiated by the device
        /// </summary>
        [EnumMember]
        Active,
        
        /// <summary>
        /// Data connections are initiated by the host
        /// </summary>
        [EnumMember]
        Passive,

        [EnumMember]
        FTP,

        [EnumMember]
        FTPS
    }

    /// <summary>
    /// File Fetcher Status.
    /// </summary>
    [DataContract(Name = "FileFetcherStatus")]
    public enum FileFetcherStatus
    {
        /// <summary>
        /// File Fetcher is not running. Waiting for the next download request.
        /// </summary>
        [EnumMember]
        Idle,

        /// <summary>
        /// File Fetcher is not downloading files since we are out of schdual.
        /// </summary>
        [EnumMember]
        Idle_OutOfSchdual,

        #region Operation GetFile
        /// <summary>
        /// File Fetcher is preparing the download procedure.
        /// </summary>
        [EnumMember]
        GetFile_PreperingScanProcedure,

        /// <summary>
        /// File Fetcher is getting directories info from device.
        /// </summary>
        [EnumMember]
        GetFile_GettingDirectoriesInfo,

        /// <summary>
        /// File Fetcher is getting directory files info from device.
        /// </summary>
        [EnumMember]
        GetFile_GettingFilesInfo,

        /// <summary>
        /// File Fetcher is downloading a file.
        /// </summary>
        [EnumMember]
        GetFile_DownloadingFile,
        #endregion

        #region Errors
        /// <summary>
        /// File Fetcher can’t connect to a test device without IP address.
        /// </summary>
        [EnumMember]
        Error_NoIP,

        /// <summary>
        /// File Fetcher can’t download files, incoming directory doesn’t exist.
        /// </summary>
        [EnumMember]
        Error_IncomingDirectoryNotExist,

        /// <summary>
        /// File Fetcher can’t download files, incoming directory is full.
        /// </summary>
        [EnumMember]
        Error_IncomingDirectoryIsFull,

        /// <summary>
        /// File Fetcher can’t download files, there is not enough disk space.
        /// </summary>
        [EnumMember]
        Error_NotEnoughDiskSpace,

        /// <summary>
        /// Can't save the file info to the database.
        /// </summary>
        [EnumMember]
        Error_DatabaseError
        #endregion
    }
}
