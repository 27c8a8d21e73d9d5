namespace FENROBEX.FTP.Common
{
    /// <summary>
    /// Indicate why the FTPClient if failed.
    /// </summary>
    public enum FTPErrorEnum : byte
    {
        /// <summary>The specified URI was ill-formed and could not be parsed.</summary>
        InvalidUriFormat,

        /// <summary>The IP address (host part in URI) couldn't be resolved.</summary>
        UnknownIP,

        /// <summary>The user have no permission to access the URI.</summary>
        NoPermissionToAccessURI,

        /// <summary>The server could not connect, server rejects.</summary>
        ConnectFailure,

        /// <summary>The server could not be found.</summary>
        ServerNotResponding,

        /// <summary>User Name or Password is invalid. ConnectFailure w/ StatusDesc = "530-Username or Password incorrect.\r\n"</summary>
        InvalidLogin,

        /// <summary>The Particular directory Not exist. WebException: ProtocolError w/ StatusCode=ArgumentSyntaxError, StatusDesc = "550 /.\r\n"</summary>
        DirectoryNotExists,

        /// <summary>The particular requested file doesn't exist  w/ StatusCode = ActionNotTakenFileUnavailable StatusDesc = "550.\r\n"</summary>
        DistantFileNotAvailable,

        /// <summary>The local file coudn't be opened.</summary>
        LocalFileCannotBeOpened,

        /// <summary>The local file doesn't exist and couldn't be created.</summary>
        LocalFileCannotBeCreated,

        /// <summary>New data couldn't been written to the file.</summary>
        ErrorWritingToLocalFile,

        /// <summary>Data could not be downloaded and there is no connection avaiable</summary>
        DataCannotBeRead,

        /// <summary>server doesn't support resume</summary>
        ServerDoesNotSupportResume,

        /// <summary>operation was manualy aborted</summary>
        OperationManualyAborted,

        /// <summary>Unexpected error.</summary>
        UnknownError,

        ///<summary>timeout reached and client gave up</summary>
        TimeOut,

        ///<summary>certificate error. Can indicate self signed certificate</summary>
        CertificateError,

        ///<summary>no error</summary>
        NoError = 0xff,
        // Names the server and other parts use.
        CouldntAccessBackupFTPServer = 17,
        /// <summary>
        /// These values have to be written out. An implicit value after NoError = 0xff would be
        /// 256, which does not fit the byte base type. They carry on from CertificateError, which
        /// is 16 by position. Inserting a member among the implicit ones above shifts every later
        /// implicit value, and CertificateError would then collide with 17.
        /// </summary>
        FolderDoesntExist = 18,
        CouldNotAccessFTPServer = 19,
        FolderIsEmpty = 20,
        OperationCancelled = 21,
        ConfigurationError = 22,
        NoPermissionsToListFileDirectory = 23,
        E_CONNECTION_FAILED = 24,
        INVALID_PATH = 25,
        E_UNKNOWN = 26,
        E_LOGIN_FAILED = 27,
        DOWNLOAD_FAILED = 28,
        FOLDER_DOWNLOAD_FAILED = 29,
        E_ACCESS_DENIED = 30,
        E_CERTIFICATE_REJECTED = 31,
        FILE_NOT_EXIST = 32,
        FILE_LOCKED = 33,
        SERVER_CONNECTION_ERROR = 34,
        LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED = 35,
        TRANSFER_TIME_OUT = 36,
        IO_ERROR = 37,
        PROGRAM_ERROR = 38,
        CREDENTIALS_FAILED_TO_CONNECT_REMOTE_FILE_FETCHER = 39,
        /// <summary>
        /// None (40) is a different value from NoError (0xff), so a test against one never matches
        /// the other.
        /// </summary>
        None = 40,
        InvalidDeviceType = 41,
        DeviceError = 42,
        FirmwareDataOutOfDate = 43,
        FirmwareMajorVerDifferent = 44,
        FirmwarMinorVerDifferent = 45,
        FirmwareParseFailed = 46,
        SPEC_File_Error = 47,
        /// <summary>
        /// Unknown (48) is likewise distinct from UnknownError (14).
        /// </summary>
        Unknown = 48
    }
}
