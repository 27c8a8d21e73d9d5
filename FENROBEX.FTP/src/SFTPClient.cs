/*
 * Wraps WinSCP sessions for SFTP work: listing a remote folder into FileRecord entries,
 * downloading one file to a local folder under a "_Downloading" suffix, uploading a stream through
 * a temporary file, and probing a connection or the server's host key. Session options come from
 * CreateSFTPSettings, which either pins a host key fingerprint or accepts any key when useSSH is
 * false. List and Download take the session by ref, open one when it is null, reopen it on each
 * retry, and leave the open session with the caller. Failures become FTPClientException codes
 * picked from WinSCP message text, or PQZStatus results, while a scanned fingerprint travels back
 * inside an ErrorException.
 */
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using FENROBEX.FTP.Common;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using WinSCP;

namespace FENROBEX.FTP
{
    /// <summary>
    /// Holds no state of its own; every call builds its own options, and a reused session lives
    /// only in the caller's ref argument.
    /// </summary>
    public static class SFTPClient
    {
        #region Constants

        private const Int32 BUFFER_SIZE = 8192;
        private const Int32 MAX_TIMEOUT_IN_MINUTES = 20;
        /// <summary>
        /// Ten minutes. Download and ValidateConnection always use it, while List and Upload only
        /// take it as the default for timeOutInSeconds.
        /// </summary>
        private const Int32 DEFAULT_TIMEOUT_IN_SECONDS = 10 * 60; //10min
        private const Int32 MIN_TIMEOUT_IN_SECONDS = 5;
        private const Int32 MAX_USERNAME_SIZE = 128;
        private const Int32 MAX_PASSWORD_SIZE = 128;
        private const Int32 FILE_STREAM_WRITE_FLUSH_THRESHOLD = 1 << 15; // force  a file stream write flush when we have buffered this amount of unflushed bytes
        /// <summary>
        /// Appended to the local copy's name, so downloading report.csv into C:\in produces
        /// C:\in\report.csv_Downloading, and the caller receives the suffixed name.
        /// </summary>
        private const string DOWNLOADING_SUFFIX = "_Downloading";
        /// <summary>
        /// Extra tries after the first in Download, so a failing transfer is attempted four times
        /// in all before its error is mapped.
        /// </summary>
        private const Int32 MAX_DOWNLOAD_REATTEMPTS = 3;
        private const Int32 MAX_UPLOAD_REATTEMPTS = 2;
        /// <summary>
        /// Extra tries after the first in List, so with 2 the listing is attempted three times
        /// before the last error is rethrown.
        /// </summary>
        private const Int32 MAX_LIST_REATTEMPTS = 2;
        private const Int32 DOWNLOAD_REATTEMPT_TIMEOUT_IN_SECONDS = 2;
        private const Int32 UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS = 10;
        private const Int32 LIST_REATTEMPT_TIMEOUT_IN_SECONDS = 10;
        /// <summary>
        /// Standard SSH port, used whenever a caller passes port 0.
        /// </summary>
        private const Int32 DEFAULT_PORT = 22;

        #endregion Constants

        #region Methods

        /// <summary>
        /// Fill file list from SFTP server.
        /// </summary>
        public static List<FileRecord> List(string UserName, string Password, string url, int port,
            string currentPath, string rootPath, List<string> fileExtensionList, string sshFingerPrints,
            ScanOrder scanOrder, ref Session session, out List<string> errors, Boolean useSSH = true, int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS)
        {
            var retFileRecords = new List<FileRecord>();
            var timeOutPeriod = TimeSpan.FromSeconds(timeOutInSeconds);
            // errors always starts as a fresh list; it collects per-entry failures that don't stop
            // the listing.
            errors = new List<string>();

            //make sure current path starts with the root path
            if (!currentPath.Contains(rootPath))
            {
                // The root is prefixed only when currentPath doesn't contain it anywhere, and a
                // slash is added only if missing: root "/data" with "logs" gives "/data/logs", and
                // root "/data/" gives the same.
                if (!rootPath.EndsWith("/"))
                {
                    currentPath = rootPath + "/" + currentPath;
                }
                else
                {
                    currentPath = rootPath + currentPath;
                }
            }

            if (port == 0)
            {
                port = DEFAULT_PORT;
            }

            // counter counts failed passes; the first pass uses the existing session and each
            // later pass rebuilds it.
            Int32 counter = 0;
            Boolean addedSuccessfully = false;

            // A session is opened only when the caller has none; this open sits outside the retry
            // loop, so a failure here is not retried.
            if (session == null)
            {

                SessionOptions sessionOptions = CreateSFTPSettings(UserName, Password, url, port, sshFingerPrints, useSSH, timeOutPeriod);

                session = new Session();
                session.Open(sessionOptions);
            }

            while (!addedSuccessfully)
            {
                try
                {
                    // On a retry the old session is disposed and a fresh one opened with rebuilt
                    // options, and the ref argument hands that new session back to the caller.
                    if (0 < counter)
                    {
                        session?.Dispose();
                        SessionOptions newSessionOptions = CreateSFTPSettings(UserName, Password, url, port, sshFingerPrints, useSSH, timeOutPeriod);
                        session = new Session();
                        session.Open(newSessionOptions);
                    }

                    foreach (RemoteFileInfo fileInfo in session.ListDirectory(currentPath).Files)
                    {

                        // Skips any entry whose full name ends in '.', which covers the '.' and
                        // '..' links so a folder doesn't list itself or its parent.
                        if (fileInfo.FullName.EndsWith("."))
                        {
                            continue;
                        }

                        // A failure on one entry is recorded in errors and the loop moves on to
                        // the next entry.
                        try
                        {
                            // The last write time is converted to UTC before it is wrapped for the
                            // records that keep a date.
                            PQZDateTime pqzDateTime = new PQZDateTime(fileInfo.LastWriteTime.ToUniversalTime());

                            // Folders pass regardless of the extension filter and are stored
                            // relative to rootPath; Descending or Maxmid ordering stores no date,
                            // and any other order stores the entry's date.
                            if (fileInfo.IsDirectory)
                            {
                                String folder = RemoveFolderName(fileInfo.FullName, rootPath);

                                if (scanOrder == ScanOrder.Descending || scanOrder == ScanOrder.Maxmid)
                                {
                                    retFileRecords.Add(new FileRecord(folder, true));
                                }
                                else
                                {
                                    retFileRecords.Add(new FileRecord(folder, true, pqzDateTime));
                                }
                                continue;
                            }
                            else //we only collect the file extension client wants
                            {
                                // Only the file side is upper-cased before the EndsWith test, so
                                // whitelist entries must be upper case: ".CSV" matches
                                // "/data/a.csv" while ".csv" matches nothing. An empty list drops
                                // every file.
                                String uppercaseUri = fileInfo.FullName.ToUpperInvariant();

                                // check if file name matches one of the whitelist
                                bool isUriInWhitelist = false;
                                foreach (string whitelistString in fileExtensionList)
                                {
                                    if (uppercaseUri.EndsWith(whitelistString))
                                    {
                                        isUriInWhitelist = true;
                                        break;
                                    }
                                }

                                if (!isUriInWhitelist)
                                {
                                    continue;
                                }


                                if (scanOrder == ScanOrder.Descending || scanOrder == ScanOrder.Maxmid)
                                {
                                    // Files keep their full remote path, unlike folders, which are
                                    // made relative to the root.
                                    retFileRecords.Add(new FileRecord(fileInfo.FullName, false));
                                }
                                else
                                {
                                    retFileRecords.Add(new FileRecord(fileInfo.FullName, false, pqzDateTime));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            errors.Add($"SFTP.List(): fail to parse {fileInfo.FullName} , error {ex.ToString()}");
                        }
                    }

                    addedSuccessfully = true;
                }
                catch (Exception ex)
                {
                    // Failures below the limit only bump counter and loop again; once
                    // MAX_LIST_REATTEMPTS retries have failed, the last exception is rethrown to
                    // the caller.
                    if (counter < MAX_LIST_REATTEMPTS)
                    {
                        counter++;
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            return retFileRecords;
        }

        /// <summary>
        /// Builds SFTP options shared by List, Download and Upload. With useSSH false any host key
        /// is accepted without a fingerprint; otherwise the given fingerprint is pinned and must be
        /// non-empty.
        /// </summary>
        private static SessionOptions CreateSFTPSettings(string UserName, string Password, string url, int port, string sshFingerPrints,
            Boolean useSSH, TimeSpan timeOut)
        {
            if (!useSSH)
            {
                return new SessionOptions
                {
                    Protocol = WinSCP.Protocol.Sftp,
                    HostName = url,
                    PortNumber = port,
                    UserName = UserName,
                    Password = Password,
                    Timeout = timeOut,
                    GiveUpSecurityAndAcceptAnySshHostKey = true,
                };
            }
            else
            {
                // An empty fingerprint with useSSH set throws ErrorException marked
                // SSHFingerPrintNotVerified and tagged with the host, before any connection is
                // tried.
                if (String.IsNullOrEmpty(sshFingerPrints))
                {
                    throw new ErrorException(PQZStatus.SSHFingerPrintNotVerified, "") { URI = url };
                }
                else
                {
                    return new SessionOptions
                    {
                        Protocol = WinSCP.Protocol.Sftp,
                        HostName = url,
                        PortNumber = port,
                        UserName = UserName,
                        Password = Password,
                        Timeout = timeOut,
                        SshHostKeyFingerprint = sshFingerPrints,
                    };
                }
            }
        }

        /// <summary>
        /// Download the entire file
        /// </summary>
        public static Int32 Download(string UserName, string Password, string url, int port, string path,
            String LocalPath, out string DownloadedFileName, String sshFingerPrints, ref Session session,
            Boolean useSSH = true)
        {
            // Path.GetFileName keeps the part after the last separator; a path ending in a
            // separator yields an empty name, so no transfer runs and the outcome rests on the
            // existence check after the try.
            string file = Path.GetFileName(path);
            Int32 bytesCount = 0;
            Int32 counter = 0;
            Boolean addedSuccessfully = false;

            if (port == 0)
            {
                port = DEFAULT_PORT;
            }

            DownloadedFileName = null;

            // Options are built before the session check, so useSSH with no fingerprint throws
            // even when the caller passes an open session; the same options serve every retry.
            TimeSpan timeOutPeriod = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_IN_SECONDS);
            SessionOptions sessionOptions = CreateSFTPSettings(UserName, Password, url, port, sshFingerPrints, useSSH, timeOutPeriod);

            // As in List, a missing session is opened once here, outside the try, so a failure of
            // this open escapes without being mapped.
            if (session == null)
            {
                session = new Session();
                session.Open(sessionOptions);
            }

            try
            {
                if (!String.IsNullOrEmpty(file))
                {
                    //get file name
                    String fileName = LocalPath + @"\" + file + DOWNLOADING_SUFFIX;

                    // A leftover partial file from an earlier run is deleted first; if that fails,
                    // the call stops with ErrorWritingToLocalFile.
                    if (File.Exists(fileName))
                    {
                        //delete the file
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception ex)
                        {
                            throw new FTPClientException(FTPErrorEnum.ErrorWritingToLocalFile, ex);
                        }
                    }

                    while (!addedSuccessfully)
                    {
                        try
                        {
                            // Retries dispose the current session and reopen it with the same
                            // options, so the caller's ref ends up holding the latest session.
                            if (0 < counter)
                            {
                                session?.Dispose();
                                session = new Session();
                                session.Open(sessionOptions);
                            }

                            // Binary mode copies the bytes unchanged, remove is false so the
                            // remote file stays, and Check turns a failed transfer result into an
                            // exception that drives the retry.
                            TransferOptions transferOptions = new TransferOptions();
                            transferOptions.TransferMode = TransferMode.Binary;
                            session.GetFiles(path, fileName, false, transferOptions).Check();

                            addedSuccessfully = true;
                        }
                        catch (Exception ex)
                        {
                            // Four attempts in all (counter 0 to 3), and only the last error is
                            // mapped: a remote "No such file or directory" becomes
                            // DistantFileNotAvailable, any other remote error becomes TimeOut, and
                            // anything else is rethrown as is.
                            if (counter < MAX_DOWNLOAD_REATTEMPTS)
                            {
                                counter++;
                            }
                            else
                            {
                                var sessionEx = ex as SessionRemoteException;
                                if (sessionEx != null && !String.IsNullOrEmpty(sessionEx.Message) && sessionEx.Message.Contains("No such file or directory"))
                                {
                                    throw new FTPClientException(FTPErrorEnum.DistantFileNotAvailable, ex);
                                }
                                if (sessionEx != null)
                                {
                                    throw new FTPClientException(FTPErrorEnum.TimeOut, ex);
                                }
                                else
                                {
                                    throw ex;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // FTPClientException passes through unchanged; remaining SessionRemoteException
                // errors, thrown directly or wrapped as InnerException, go through
                // ThrowSessionRemoteException.
                if (ex is FTPClientException)
                {
                    throw ex;
                }

                if (ex is SessionRemoteException)
                {
                    // ThrowSessionRemoteException always throws, so this branch never falls
                    // through to the result code below.
                    ThrowSessionRemoteException(ex as SessionRemoteException);
                }
                else
                {
                    if (ex.InnerException is SessionRemoteException)
                    {
                        ThrowSessionRemoteException(ex.InnerException as SessionRemoteException);
                    }

                    throw ex;
                }
            }

            // Success is judged by the suffixed local file existing. Its length becomes the return
            // value, and only the file name, without the folder, goes to DownloadedFileName.
            if (File.Exists(LocalPath + @"\" + file + DOWNLOADING_SUFFIX))
            {
                DownloadedFileName = file + DOWNLOADING_SUFFIX;
                FileInfo fileInfo = new FileInfo(LocalPath + @"\" + file + DOWNLOADING_SUFFIX);
                bytesCount = (Int32)fileInfo.Length;
            }
            else
            {
                throw new FTPClientException(FTPErrorEnum.UnknownError, null);
            }


            return bytesCount;
        }

        /// <summary>
        /// Maps a WinSCP remote error by its message text and always throws: "No such file or
        /// directory" gives DistantFileNotAvailable, and anything else, including an empty message,
        /// gives TimeOut.
        /// </summary>
        private static void ThrowSessionRemoteException(SessionRemoteException sessionEx)
        {
            String message = sessionEx.Message;
            if (!String.IsNullOrEmpty(message))
            {
                if (message.Contains("No such file or directory"))
                {
                    throw new FTPClientException(FTPErrorEnum.DistantFileNotAvailable, sessionEx);
                }

                throw new FTPClientException(FTPErrorEnum.TimeOut, sessionEx);
            }
            else
            {
                throw new FTPClientException(FTPErrorEnum.TimeOut, sessionEx);
            }
        }

        /// <summary>
        /// This function uploads the file via sftp to the remote site
        /// </summary>
        public static void Upload(string UserName, string Password, string url, int port, string folderName,
            string fileName, System.IO.Stream stream, Boolean KeepAlive, Boolean usePassive, string sshFingerPrints, Boolean useSSH = true, int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS)
        {
            if (port == 0)
            {
                port = DEFAULT_PORT;
            }

            TimeSpan timeOutPeriod = TimeSpan.FromSeconds(timeOutInSeconds);
            string fullFileName = string.Empty;
            SessionOptions sessionOptions = CreateSFTPSettings(UserName, Password, url, port, sshFingerPrints, useSSH, timeOutPeriod);

            // winscp file transfer only accepts path
            // so we write the stream to a temp file, upload the file and delete the file (for the time being)
            string tempFilePath = System.IO.Path.GetTempFileName();
            // The stream is copied from its current position into the temp file, and the file is
            // closed before WinSCP reads it.
            using (FileStream fs = new FileStream(tempFilePath, FileMode.Create))
            {
                stream.CopyTo(fs);
            }

            try
            {
                // A fresh session is opened for each upload and disposed on leaving, so no session
                // is shared with List or Download.
                using (Session session = new Session())
                {
                    session.Open(sessionOptions);

                    var transferOptions = new TransferOptions();
                    transferOptions.TransferMode = TransferMode.Binary;
                    fullFileName = Path.Combine(folderName, fileName);
                    // The remote target is folderName joined with fileName; remove is false, so
                    // the local temp file stays for the finally block to delete.
                    session.PutFiles(tempFilePath, fullFileName, false, transferOptions).Check();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The temp file is deleted whether or not the upload succeeded.
                File.Delete(tempFilePath);
            }
        }
        #endregion Methods

        #region Helpers

        /// <summary>
        /// Strips everything up to and including rootPath and the separator after it:
        /// "/data/logs/2020" with root "/data" loses 6 characters and gives "logs/2020"; with root
        /// "/data/" the slash is already counted and the result is the same. A path without
        /// rootPath is returned whole.
        /// </summary>
        private static String RemoveFolderName(String folderPath, String rootPath)
        {
            Int32 indexOfFolderName = folderPath.IndexOf(rootPath);

            if (indexOfFolderName == -1)
            {
                return folderPath;
            }

            Int32 plusOnePosition = 1;

            if (rootPath.EndsWith("/"))
            {
                plusOnePosition = 0;
            }

            return folderPath.Remove(0, indexOfFolderName + rootPath.Length + plusOnePosition);
        }



        /// <summary>
        /// A helper function for validating the connection
        /// </summary>
        public static PQZStatus ValidateConnection(string UserName, string Password, string url, int port,
            String currentPath, string thumbPrints, out string exceptionStr, bool ignoreCertErrors = false)
        {
            // Connection errors are reported as a status rather than thrown; only a scanned host
            // key escapes, as an ErrorException from TryGetSSHFingerPrint.
            TimeSpan timeOutPeriod = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_IN_SECONDS);
            exceptionStr = string.Empty;

            if (port == 0)
            {
                port = DEFAULT_PORT;
            }

            SessionOptions sessionOptions = null;
            // There are three option sets. ignoreCertErrors accepts any host key, a missing
            // thumbprint makes the server's key get scanned first, and otherwise the given
            // thumbprint is pinned.
            if (ignoreCertErrors)
            {
                sessionOptions = new SessionOptions
                {
                    Protocol = WinSCP.Protocol.Sftp,
                    HostName = url,
                    PortNumber = port,
                    UserName = UserName,
                    Password = Password,
                    Timeout = timeOutPeriod,
                    GiveUpSecurityAndAcceptAnySshHostKey = true,
                };
            }
            else if (String.IsNullOrEmpty(thumbPrints))
            {
                sessionOptions = new SessionOptions
                {
                    Protocol = WinSCP.Protocol.Sftp,
                    HostName = url,
                    PortNumber = port,
                    UserName = UserName,
                    Password = Password,
                    Timeout = timeOutPeriod,
                    GiveUpSecurityAndAcceptAnySshHostKey = false,
                };

                // This runs outside the try below, so a successful scan ends the call with an
                // ErrorException carrying the fingerprint; the connect attempt runs only when both
                // scans fail.
                TryGetSSHFingerPrint(url, sessionOptions);
            }
            else
            {
                sessionOptions = new SessionOptions
                {
                    Protocol = WinSCP.Protocol.Sftp,
                    HostName = url,
                    PortNumber = port,
                    UserName = UserName,
                    Password = Password,
                    Timeout = timeOutPeriod,
                    SshHostKeyFingerprint = thumbPrints,
                };
            }

            try
            {
                // The session is opened and disposed at once; reaching the return means the login
                // and host key checks passed.
                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);
                }
                return PQZStatus.OK;
            }
            catch (SessionRemoteException sessionRemoteException)
            {
                // exceptionStr receives the message text in each failure branch.
                exceptionStr = sessionRemoteException.Message;

                // The message text decides the status: "Access denied." means bad credentials, and
                // any other remote error is FAILED_TO_CONNECT.
                if (sessionRemoteException.Message.Contains("Access denied."))
                {
                    return PQZStatus.INVALID_USERNAME_OR_PASSWORD; //invalid login
                }

                // On a host key mismatch the server's current key is scanned. An ErrorException
                // thrown inside this catch leaves the method rather than reaching the catches
                // below, so FAILED_TO_CONNECT is returned only when both scans fail.
                if (sessionRemoteException.Message.Contains("Host key does not match configured key"))
                {
                    TryGetSSHFingerPrint(url, sessionOptions);
                }

                return PQZStatus.FAILED_TO_CONNECT;
            }
            catch (SessionException sessionException)
            {
                exceptionStr = sessionException.Message;

                // Local session errors are checked for "Authentication failed" to report bad
                // credentials.
                if (sessionException.Message.Contains(@"Authentication failed"))
                {
                    return PQZStatus.INVALID_USERNAME_OR_PASSWORD; //invalid login
                }

                return PQZStatus.FAILED_TO_CONNECT;
            }
            catch (Exception ex)
            {
                // Any other failure counts as FAILED_TO_CONNECT.
                exceptionStr = ex.Message;
                return PQZStatus.FAILED_TO_CONNECT;
            }
        }

        /// <summary>
        ///  Scans the server's host key fingerprint (SHA-256, else MD5)
        ///  and throws it inside an ErrorException when one was found.
        /// </summary>
        public static void TryGetSSHFingerPrint(string url, SessionOptions sessionOptions)
        {
            // The exception is built inside the try but thrown after it, so the catch blocks don't
            // swallow it. SHA-256 is tried first, any failure falls back to an MD5 scan in a fresh
            // session, and if that also fails the method returns without throwing.
            ErrorException exception = null;
            try
            {
                using (Session session = new Session())
                {
                    string sshHostKeyFingerprint = session.ScanFingerprint(sessionOptions, "SHA-256");
                    exception = new ErrorException(PQZStatus.SSHFingerPrintNotVerified, "")
                    {
                        SFTPFingerPrint = sshHostKeyFingerprint,
                        URI = url
                    };
                }
            }
            catch (Exception)
            {
                try
                {
                    using (Session session = new Session())
                    {
                        string sshHostKeyFingerprint = session.ScanFingerprint(sessionOptions, "MD5");
                        exception = new ErrorException(PQZStatus.SSHFingerPrintNotVerified, "")
                        {
                            SFTPFingerPrint = sshHostKeyFingerprint,
                            URI = url
                        };
                    }
                }
                catch (Exception) { }
            }

            if (exception != null)
            {
                throw exception;
            }

        }

        /// <summary>
        /// convert web exception to client ftp exception
        /// </summary>
        private static Exception ConvertWebException(WebException ex)
        {
            // Maps the WebException status to FTPErrorEnum, falling to UnknownError for any status
            // not listed.
            switch (ex.Status)
            {
                //The data connection could not be opened. 
                case WebExceptionStatus.ReceiveFailure:
                    return new FTPClientException(FTPErrorEnum.ServerNotResponding, ex);

                case WebExceptionStatus.ProtocolError:
                    // For protocol errors the response is cast to FtpWebResponse and its reply
                    // code picks the value: a 530 NotLoggedIn gives InvalidLogin, and a 550
                    // ActionNotTakenFileUnavailable gives DistantFileNotAvailable.
                    switch (((FtpWebResponse)ex.Response).StatusCode)
                    {
                        case FtpStatusCode.NotLoggedIn:
                            return new FTPClientException(FTPErrorEnum.InvalidLogin, ex);
                        case FtpStatusCode.ArgumentSyntaxError:
                            return new FTPClientException(FTPErrorEnum.DirectoryNotExists, ex);
                        case FtpStatusCode.ServiceNotAvailable:
                            return new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                        case FtpStatusCode.ActionNotTakenFileUnavailable:
                            return new FTPClientException(FTPErrorEnum.DistantFileNotAvailable, ex);
                        case FtpStatusCode.CantOpenData:
                            //Only one usage of each socket address (protocol/network address/port) is normally permitted
                            return new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                        default:
                            return new FTPClientException(FTPErrorEnum.UnknownError, ex);
                    }
                case WebExceptionStatus.ConnectFailure:
                    return new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                case WebExceptionStatus.ServerProtocolViolation:
                    //NOTE: The FTP site is allowed to require a username and password. 
                    //The Web request sets both a username and password, but the client name 
                    //used to make the call is not valid. 
                    return new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                case WebExceptionStatus.NameResolutionFailure:
                    return new FTPClientException(FTPErrorEnum.UnknownIP, ex);

                case WebExceptionStatus.Timeout:
                    return new FTPClientException(FTPErrorEnum.TimeOut, ex);

                default:
                    break;
            }
            //regroup all other cases into generic unknow exception
            return new FTPClientException(FTPErrorEnum.UnknownError, ex);
        }
        #endregion Helpers

        #region SubClasses
        #endregion SubClasses
    }
}
