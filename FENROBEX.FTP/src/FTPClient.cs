/*
 * Lists, downloads and uploads files and creates folders on FTP servers through FtpWebRequest, and
 * tests whether a server and path can be reached. Each public operation builds its own request
 * with credentials, an empty WebProxy, its own timeouts and the SSL flag, then maps WebException
 * failures to FTPClientException codes through ConvertWebException. Folder trees are walked by
 * TreeScan or TreeScanRecursive, which call the extension-filtering List overload once per folder
 * and raise the static FolderListingEvent and FilesListingEvent as they go. Downloads write to a
 * suffixed local file that a later call resumes from, and several operations retry after a fixed
 * Thread.Sleep on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Diagnostics;
using FENROBEX.Data.File;
using FENROBEX.FTP.Common;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Common;
using System.Globalization;
using System.Threading.Tasks;
using System.Threading;
using TelroLor;

namespace FENROBEX.FTP
{
    /// <summary>
    /// All members are static and the only shared state is the two static events; every retry
    /// backoff blocks the calling thread with Thread.Sleep, so a failing call can hold its thread
    /// for tens of seconds.
    /// </summary>
    public static class FTPClient
    {
        /// <summary>
        /// A 24 KiB (24,576-byte) chunk used by both downloads and by the upload loop; a single
        /// Read may return fewer bytes than this.
        /// </summary>
        const int BUFFER_SIZE = 1024 * 24;
        /// <summary>
        /// Default request timeout for listing, upload and folder creation, converted to
        /// milliseconds before it is assigned.
        /// </summary>
        const int DEFAULT_TIMEOUT_IN_SECONDS = 30;
        /// <summary>
        /// Shorter timeout used only by ValidateConnection, so a connection test gives up after 15
        /// seconds.
        /// </summary>
        const int DEFAULT_TIMEOUT_FOR_TEST_IN_SECONDS = 15;
        /// <summary>
        /// Download flushes the local file once more than 32,768 bytes have been written since the
        /// last flush; with full 24,576-byte reads that happens after every second read (49,152
        /// &gt; 32,768), and the counter then resets to zero.
        /// </summary>
        const int FILE_STREAM_WRITE_FLUSH_THRESHOLD = 1024 * 32;
        /// <summary>
        /// Appended to the local file name while downloading; the disk-writing Download leaves the
        /// data under this name, and an existing file with the suffix is taken as a partial
        /// download to resume.
        /// </summary>
        const string DOWNLOADING_SUFFIX = "_Downloading";
        /// <summary>
        /// Limit for retries after a WebException while reading the download stream; it shares its
        /// counter with the connect retries, so a read retry happens only if no earlier retry was
        /// used in the same call.
        /// </summary>
        const int MAX_DOWNLOAD_REATTEMPTS = 1;
        /// <summary>
        /// An upload is tried at most four times: the first attempt plus three retries, each after
        /// a 10-second sleep.
        /// </summary>
        const int MAX_UPLOAD_REATTEMPTS = 3;
        const int MAX_LIST_REATTEMPTS = 3;
        /// <summary>
        /// Sleep before each download retry, so one retry adds three seconds of blocking.
        /// </summary>
        const int DOWNLOAD_REATTEMPT_TIMEOUT_IN_SECONDS = 3;
        const int UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS = 10;
        const int LIST_REATTEMPT_TIMEOUT_IN_SECONDS = 10;


        /// <summary>
        /// Writes the text to the Windows Application event log with the prefix "FTPClient: ",
        /// event id 1000 and category 1.
        /// </summary>
        public static void WriteError(string error)
        {
            // Any exception from the event log write is swallowed, so logging never interrupts the
            // listing that calls it.
            try
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "FTPClient: " + error, System.Diagnostics.EventLogEntryType.Error, 1000, 1);
            }
            catch
            {
            }
        }

        public static async Task<Tuple<PQZStatus, IEnumerable<string>>> ListFTPFilesAndFoldersAsync(string ftpUrl, string ftpUserName, string ftpPassword,
            IEnumerable<string> filesAndFolders, CancellationToken cancellationToken, bool isSSLEnable, int maxFilesToList = 0, bool raiseFolderListingEvent = false,
            bool raiseFilesListingEvent = false)
        {
            // Runs the synchronous walk on a thread-pool thread; the token is read only between
            // folders inside TreeScan, so it neither cancels the Task nor stops an FTP request
            // already in progress.
            return await Task.Run(() => ListFTPFilesAndFolders(ftpUrl, ftpUserName, ftpPassword, filesAndFolders, cancellationToken, isSSLEnable, maxFilesToList,
                raiseFolderListingEvent, raiseFilesListingEvent));
        }
        /// <summary>
        /// Returns FTPListingFail with a null list when the walk throws, otherwise OK with every
        /// file URL collected; requested files are passed through and requested folders are scanned
        /// recursively.
        /// </summary>
        public static Tuple<PQZStatus, IEnumerable<string>> ListFTPFilesAndFolders(string ftpUrl, string ftpUserName, string ftpPassword,
            IEnumerable<string> filesAndFolders, CancellationToken cancellationToken, bool isSSLEnable, int maxFilesToList = 0, bool raiseFolderListingEvent = false,
            bool raiseFilesListingEvent = false)
        {
            List<string> listingFiles = new List<string>();
            List<string> forderList = new List<string>();
            var ftpList = filesAndFolders;
            // Entries are split into files to return directly and folders to scan; the two lists
            // are kept apart so only folders reach the server.
            foreach (var folderOrFileIter in ftpList)
            {
                string fullDirUrl = "ftp://" + ftpUrl + folderOrFileIter;
                // An entry whose last segment has an extension is taken as a file and returned as
                // is without asking the server whether it exists; a folder whose last segment
                // contains a dot, such as "v1.2", is taken as a file too and never listed.
                if (System.IO.Path.HasExtension(fullDirUrl))
                {
                    listingFiles.Add(fullDirUrl);
                }
                else
                {
                    forderList.Add(fullDirUrl);
                }
            }
            try
            {
                // Any exception from the walk, including a plain WebException that
                // ConvertWebException passed through unchanged, becomes FTPListingFail with a null
                // list, and the files gathered so far are dropped.
                TreeScan(forderList, ftpUserName, ftpPassword, listingFiles, cancellationToken, isSSLEnable, maxFilesToList, raiseFolderListingEvent, raiseFilesListingEvent);
            }
            catch
            {
                return new Tuple<PQZStatus, IEnumerable<string>>(PQZStatus.FTPListingFail, null);
            }
            // OK is also returned when the walk stopped early on cancellation or on
            // maxFilesToList, so the list may be partial.
            return new Tuple<PQZStatus, IEnumerable<string>>(PQZStatus.OK, listingFiles);
        }
        /// <summary>
        /// Walks the folder tree depth first with an explicit stack, so deep trees do not grow the
        /// call stack. Folders come off the stack in reverse of the order they went on, so the last
        /// folder of forderList and the last subfolder of each listing are scanned first. File URLs
        /// are appended to listingFiles, which belongs to the caller and is read after the walk.
        /// </summary>
        private static void TreeScan(List<string> forderList, string userName, string password, List<string> listingFiles, CancellationToken cancellationToken, bool isSSLEnable,
            int maxFilesToList = 0, bool raiseFolderListingEvent = false, bool raiseFilesListingEvent = false)
        {
            List<FileRecord> ftpFiles = null;
            Stack<string> dirStack = new Stack<string>(forderList);
            while (dirStack.Count != 0)
            {
                // The limit is checked only before the next folder is listed, so one folder can
                // push the count past it: with a limit of 10, 8 files found and a next folder
                // holding 5, the result has 13. Zero means no limit.
                if (maxFilesToList != 0 && maxFilesToList <= listingFiles.Count)
                {
                    return;
                }
                var currDir = dirStack.Pop();
                if (raiseFolderListingEvent)
                {
                    // The event gets the folder URL before it is listed, so a handler sees folders
                    // that later fail or are skipped.
                    RaiseFolderListingEvent(currDir);
                }
                try
                {
                    // Uses the List overload with null extensions, so every file is kept; passive
                    // mode and keep-alive are always on here, with the 30-second default timeout.
                    ftpFiles = List(userName, password, currDir, true, true, null, null, isSSLEnable, DEFAULT_TIMEOUT_IN_SECONDS);
                }
                catch (FTPClientException ex)
                {
                    // Connection-level, missing-directory and unknown errors abort the whole walk;
                    // any other code, such as InvalidLogin, DistantFileNotAvailable or TimeOut on
                    // one folder, skips that folder and moves on to the next one on the stack.
                    switch (ex.ErrorStatus)
                    {
                        case FTPErrorEnum.InvalidUriFormat:
                        case FTPErrorEnum.UnknownIP:
                        case FTPErrorEnum.ConnectFailure:
                        case FTPErrorEnum.ServerNotResponding:
                        case FTPErrorEnum.DirectoryNotExists:
                        case FTPErrorEnum.UnknownError:
                            throw ex;
                        default:
                            // Inside the catch this continue goes to the next pass of the while
                            // loop, not out of the switch.
                            continue;
                    }
                }
                // Checked only after a folder has been listed, so the current request always
                // finishes; the files of that folder are then not added and its subfolders are not
                // pushed.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                var currFtpFiles = FileFetcherUtility.GetAllFileType(ftpFiles);
                if (raiseFilesListingEvent)
                {
                    // The event gets only the names with an extension, filtered inside
                    // RaiseFilesListingEvent, before they are added to the result.
                    RaiseFilesListingEvent(currFtpFiles);
                }
                foreach (FileRecord fileIter in currFtpFiles)
                {
                    // Only names with an extension are kept, so a file listed as "README" is left
                    // out of the result.
                    if (System.IO.Path.HasExtension(fileIter.FullName))
                    {
                        listingFiles.Add(fileIter.FullName);
                    }
                }
                var folderList = FileFetcherUtility.GetAllFolderType(ftpFiles);
                foreach (FileRecord folderIter in folderList)
                {
                    // Full names here are the listed folder URL plus "/name", so each pushed entry
                    // is a complete URL that can be listed directly.
                    dirStack.Push(folderIter.FullName);
                }
            }
        }

        /// <summary>
        /// Download a file from a Server using FTP.
        /// </summary>
        /// <param name="UserName">User Name to login the the FTP server</param>
        /// <param name="Password">Password for the FTP server</param>
        /// <param name="Url">Name or address of the FTP server</param>
        /// <param name="path">Path to location from the root to the file</param>
        /// <param name="KeepAlive"></param>
        /// <param name="LocalPath">Local path where the file will be saved</param>
        /// <returns>return the bytes that was download on success, else throw exception</returns>
        public static int Download(string UserName, string Password, string Url, string path, bool KeepAlive, string LocalPath, bool usePassive, bool isSSLEnable, bool validateCertificateErrors = false, int maxAttampts = 1)
        {
            string fileFullPath = Url + path;
            return Download(UserName, Password, fileFullPath, KeepAlive, LocalPath, usePassive, isSSLEnable, DOWNLOADING_SUFFIX, validateCertificateErrors, maxAttampts);
        }

        /// <summary>
        /// Download a file from a Server using FTP.
        /// </summary>
        /// <param name="UserName">User Name to login the the FTP server</param>
        /// <param name="Password">Password for the FTP server</param>
        /// <param name="Url">Full address of the file on the FTP server</param>
        /// <param name="KeepAlive"></param>
        /// <param name="LocalPath">Local path where the file will be saved</param>
        /// <param name="downloadSuffix">suffix appended to the local file name while downloading</param>
        /// <returns>return the bytes that was download on success, else throw exception</returns>
        public static int Download(string UserName, string Password, string Url, bool KeepAlive, string LocalPath, bool usePassive, bool isSSLEnable, string downloadSuffix = DOWNLOADING_SUFFIX, bool validateCertificateErrors = false, int maxAttampts = 1)
        {
            // The retry flag starts true so the loop runs at least once; each pass is one attempt,
            // and the flag is cleared once the server accepts the download.
            bool isInReattemptMode = true;
            // One counter for both connect retries and mid-transfer retries; the bytes count keeps
            // growing across attempts, so the return value is the bytes received in this call, not
            // the final file size when an earlier call left a partial file.
            int reattemptIterator = 0;
            string fileName = null;
            int totalBytesReceived = 0;

            // Declared outside the loop so the finally block can close whatever the current
            // attempt opened; response keeps its value from an earlier attempt until it is
            // replaced.
            StreamReader sr = null;
            FtpWebRequest req = null;
            FtpWebResponse response = null;
            FileStream outputStream = null;

            while (isInReattemptMode)
            {
                try
                {
                    TimeSpan timeout = TimeSpan.Zero;
                    Stream ftpStream = null;
                    bool fileResume = false;
                    try
                    {
                        req = (FtpWebRequest)WebRequest.Create(Url);
                    }
                    catch (UriFormatException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
                    catch (ArgumentNullException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
                    catch (System.Security.SecurityException ex) { throw new FTPClientException(FTPErrorEnum.NoPermissionToAccessURI, ex); }

                    // A new WebProxy with no address sends the request directly instead of through
                    // a system proxy; binary mode keeps the bytes unchanged.
                    req.Credentials = new NetworkCredential(UserName, Password);
                    req.Proxy = new WebProxy();
                    req.KeepAlive = KeepAlive;
                    req.UseBinary = true;
                    req.UsePassive = usePassive;
                    // The 30-second timeout covers getting the response; reads from the data
                    // stream have their own 5-second limit set further down.
                    req.Timeout = 30 * 1000;
                    // Lets a kept-alive connection to this service point be closed after 20
                    // seconds without use.
                    req.ServicePoint.MaxIdleTime = 20000;
                    req.Method = WebRequestMethods.Ftp.DownloadFile;
                    req.EnableSsl = isSSLEnable;
                    fileName = Path.GetFileName(req.RequestUri.OriginalString);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        sr = new StreamReader(ftpStream);
                        sr.ReadToEnd();
                    }
                    else
                    {
                        // An existing suffixed file marks an earlier interrupted download. Append
                        // mode leaves Position at its length, and ContentOffset asks the server to
                        // start from that byte, so a 1,000-byte partial file resumes at offset
                        // 1,000 with new bytes added to its end.
                        if (File.Exists(LocalPath + "\\" + fileName + downloadSuffix))
                        {
                            try
                            {
                                outputStream = File.Open(LocalPath + "\\" + fileName + downloadSuffix, FileMode.Append);
                            }
                            catch (Exception ex) { throw new FTPClientException(FTPErrorEnum.LocalFileCannotBeOpened, ex); }
                            // Must be set before GetResponse, since the offset is sent when the
                            // request starts.
                            req.ContentOffset = outputStream.Position;
                            fileResume = true;
                        }
                        else
                        {
                            try
                            {
                                // No partial file exists, so a new empty one is created; failure
                                // to create it maps to LocalFileCannotBeCreated before any network
                                // call is made.
                                outputStream = File.Create(LocalPath + "\\" + fileName + downloadSuffix);
                            }
                            catch (Exception ex) { throw new FTPClientException(FTPErrorEnum.LocalFileCannotBeCreated, ex); }
                        }

                        try
                        {
                            // Reaching here clears the retry flag; a WebException during the read
                            // can set it again.
                            response = req.GetResponse() as FtpWebResponse;
                            isInReattemptMode = false;
                        }
                        catch (WebException ex)
                        {
                            // Connect failures are retried up to maxAttampts times, default 1,
                            // after a 3-second sleep; the local file is closed first so the next
                            // attempt reopens it in append mode.
                            if (reattemptIterator < maxAttampts)
                            {
                                outputStream.Dispose();
                                Thread.Sleep(DOWNLOAD_REATTEMPT_TIMEOUT_IN_SECONDS * 1000);
                                reattemptIterator++;
                                isInReattemptMode = true;
                                continue;
                            }

                            // With retries used up, the suffixed file is deleted, including data
                            // kept from an earlier interrupted call, before the converted error is
                            // thrown.
                            string fileToDelete = LocalPath + "\\" + fileName + downloadSuffix;
                            outputStream.Dispose();
                            if (File.Exists(fileToDelete))
                            {
                                File.Delete(fileToDelete);
                            }

                            throw ConvertWebException(ex);
                        }
                        catch (Exception ex)
                        {
                            // Any other failure while connecting maps to ConnectFailure with no
                            // retry, and the partial file stays on disk for a later resume.
                            throw new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                        }

                        try
                        {
                            ftpStream = response.GetResponseStream();
                        }
                        catch (InvalidOperationException ex)
                        {
                            // When resuming, a failure to open the data stream is reported as
                            // ServerDoesNotSupportResume; a fresh download gets
                            // ServerNotResponding instead.
                            if (fileResume)
                            {
                                throw new FTPClientException(FTPErrorEnum.ServerDoesNotSupportResume, ex);
                            }
                            throw new FTPClientException(FTPErrorEnum.ServerNotResponding, ex);
                        }


                        byte[] buffer = new byte[BUFFER_SIZE];
                        int readCount = 0;
                        int dataSinceFlush = 0;

                        Stopwatch stw = new Stopwatch();
                        stw.Start();

                        // Each Read waits at most 5 seconds for data.
                        ftpStream.ReadTimeout = 5 * 1000; // 5 seconds read timeout

                        while (true)
                        {
                            try
                            {
                                // A Read returning 0 marks the end of the file; IOException maps
                                // to ServerNotResponding and NotSupportedException to
                                // UnknownError, both without retry and keeping the partial file.
                                readCount = ftpStream.Read(buffer, 0, buffer.Length);
                                totalBytesReceived += readCount;
                            }
                            catch (IOException ex) { throw new FTPClientException(FTPErrorEnum.ServerNotResponding, ex); }
                            catch (NotSupportedException ex) { throw new FTPClientException(FTPErrorEnum.UnknownError, ex); }
                            catch (WebException ex)
                            {
                                // A WebException mid-transfer retries only while the shared
                                // counter is below MAX_DOWNLOAD_REATTEMPTS, so after a connect
                                // retry none is left. The break leaves the read loop with the flag
                                // set, the finally closes the file, and the next pass reopens it
                                // in append mode to resume from its current length.
                                if (reattemptIterator < MAX_DOWNLOAD_REATTEMPTS)
                                {
                                    Thread.Sleep(DOWNLOAD_REATTEMPT_TIMEOUT_IN_SECONDS * 1000);
                                    reattemptIterator++;
                                    isInReattemptMode = true;
                                    break; // from while loop
                                }

                                // No retry left: the partial file is removed so no later call
                                // resumes from it, then the converted error is thrown.
                                string fileToDelete = LocalPath + "\\" + fileName + downloadSuffix;
                                outputStream.Dispose();
                                if (File.Exists(fileToDelete))
                                {
                                    File.Delete(fileToDelete);
                                }

                                throw ConvertWebException(ex);
                            }

                            if (readCount == 0)
                            {
                                break;
                            }
                            try
                            {
                                // Writes only the bytes just read, since the buffer is reused and
                                // its tail may hold data from an earlier read.
                                outputStream.Write(buffer, 0, readCount);
                                dataSinceFlush += readCount;
                                // Flushing after every 32 KiB or so keeps the file on disk close
                                // to what was received, so a resume after a crash starts near the
                                // true offset.
                                if (dataSinceFlush > FILE_STREAM_WRITE_FLUSH_THRESHOLD)
                                {
                                    outputStream.Flush();
                                    dataSinceFlush = 0;
                                }
                            }
                            catch (Exception ex) { throw new FTPClientException(FTPErrorEnum.ErrorWritingToLocalFile, ex); }

                            readCount = 0;
                        }

                        stw.Stop();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Runs after every pass, including continue and break, so each attempt closes
                    // its local file and aborts its request before the next one starts.
                    if (sr != null) sr.Close();
                    if (outputStream != null) outputStream.Close();
                    if (req != null) req.Abort();
                    if (response != null) response.Close();
                }
            }

            // The data stays under the suffixed name; this method does not rename it, and it
            // returns only after checking that the suffixed file exists.
            if (!File.Exists(LocalPath + "\\" + fileName + downloadSuffix))
            {
                throw new FTPClientException(FTPErrorEnum.UnknownError, null);
            }

            // If everything is ok file should be downloaded
            // If not error should already be thrown
            return totalBytesReceived;
        }

        /// <summary>
        /// Download a file from a Server using FTP.
        /// </summary>
        /// <param name="UserName">User Name to login the the FTP server</param>
        /// <param name="Password">Password for the FTP server</param>
        /// <param name="Url">Name or address of the FTP server</param>
        /// <param name="FolderName">Folder of the file</param>
        /// <param name="FileName">Name of the file</param>
        /// <param name="KeepAlive"></param>
        /// <returns>returnt the bytes that was download on success, else throw exception</returns>
        public static byte[] Download(string UserName, string Password, string Url, string FolderName, string FileName, bool KeepAlive, bool usePassive, bool isSSLEnable)
        {
            // Reads the whole file into memory instead of to disk and has no resume: each attempt
            // starts from byte zero, and only one retry is allowed in total, shared between the
            // connect and read steps.
            bool isInReattemptMode = true;
            int reattemptIterator = 0;

            // Declared outside the loop so the bytes outlive the attempt that read them; it is
            // cleared at the start of each read so a retry does not keep bytes from the failed
            // attempt.
            List<byte> readBuffer = new List<byte>();
            while (isInReattemptMode)
            {
                Stream stream = null;
                FileStream outputStream = null;
                StreamReader sr = null;
                FtpWebRequest req = null;
                FtpWebResponse response = null;
                bool fileResume = false;
                try
                {

                    try
                    {
                        req = (FtpWebRequest)WebRequest.Create(Url + "/" + FolderName + "/" + FileName);
                    }
                    catch (UriFormatException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
                    catch (ArgumentNullException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
                    catch (System.Security.SecurityException ex) { throw new FTPClientException(FTPErrorEnum.NoPermissionToAccessURI, ex); }

                    req.Credentials = new NetworkCredential(UserName, Password);
                    req.Proxy = new WebProxy();
                    req.KeepAlive = KeepAlive;
                    req.UseBinary = true;
                    req.UsePassive = usePassive;
                    // This request waits up to 180 seconds for the response, six times the disk
                    // download's limit.
                    req.Timeout = 30 * 1000 * 6;
                    req.ServicePoint.MaxIdleTime = 20000;
                    req.Method = WebRequestMethods.Ftp.DownloadFile;
                    req.EnableSsl = isSSLEnable;
                    var fileName = Path.GetFileName(req.RequestUri.AbsolutePath);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        sr = new StreamReader(stream);
                        sr.ReadToEnd();
                        continue;
                    }

                    try
                    {
                        // Clearing the flag here ends the loop after this pass unless a read
                        // failure sets it again.
                        response = (FtpWebResponse)req.GetResponse();
                        isInReattemptMode = false;
                    }
                    catch (WebException ex)
                    {
                        // A single retry after a 3-second sleep; a second failure throws the
                        // converted WebException.
                        if (reattemptIterator < 1)
                        {
                            Thread.Sleep(DOWNLOAD_REATTEMPT_TIMEOUT_IN_SECONDS * 1000);
                            reattemptIterator++;
                            isInReattemptMode = true;
                            continue;
                        }

                        throw ConvertWebException(ex);
                    }

                    try
                    {
                        stream = response.GetResponseStream();
                    }
                    catch (InvalidOperationException ex)
                    {
                        if (fileResume)
                        {
                            throw new FTPClientException(FTPErrorEnum.ServerDoesNotSupportResume, ex);
                        }
                        throw new FTPClientException(FTPErrorEnum.ServerNotResponding, ex);
                    }


                    byte[] buffer = new byte[BUFFER_SIZE];
                    int readCount = 0;
                    Stopwatch stw = new Stopwatch();
                    stw.Start();
                    int readBufferCount = 0;
                    // Clearing the list here makes a retry start over, so the result never mixes
                    // bytes from two attempts.
                    readBuffer.Clear();
                    while (true)
                    {
                        try
                        {
                            readBufferCount = stream.Read(buffer, 0, buffer.Length);
                            if (readBufferCount > 0)
                            {
                                // Copies only the bytes returned by this Read, because the 24 KiB
                                // buffer is reused on every pass.
                                var readCopy = new byte[readBufferCount];
                                Array.Copy(buffer, readCopy, readBufferCount);
                                readBuffer.AddRange(readCopy);
                            }

                            readCount += readBufferCount;
                        }
                        catch (IOException ex) { throw new FTPClientException(FTPErrorEnum.ServerNotResponding, ex); }
                        catch (NotSupportedException ex) { throw new FTPClientException(FTPErrorEnum.UnknownError, ex); }
                        catch (WebException ex)
                        {
                            // Same one-retry rule as the connect step; the counter is shared, so
                            // if the connect step already retried, a read failure throws at once.
                            if (reattemptIterator < 1)
                            {
                                Thread.Sleep(DOWNLOAD_REATTEMPT_TIMEOUT_IN_SECONDS * 1000);
                                reattemptIterator++;
                                isInReattemptMode = true;
                                break; // from while loop
                            }

                            throw ConvertWebException(ex);
                        }


                        if (readBufferCount == 0)
                        {
                            break;
                        }

                        readCount = 0;
                    }
                    stw.Stop();
                }
                finally
                {
                    // Closes the stream, response and request of this attempt; the bytes already
                    // copied into readBuffer are not affected.
                    if (sr != null) sr.Close();
                    if (stream != null) stream.Close();
                    if (outputStream != null) outputStream.Close();
                    if (req != null) req.Abort();
                    if (response != null) response.Close();
                }
            }
            // Returns all bytes of the last attempt; an empty remote file gives an empty array.
            return readBuffer.ToArray();
        }


        /// <summary>
        /// Upload file
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="url"></param>
        /// <param name="folderName"></param>
        /// <param name="fileName"></param>
        /// <param name="stream"></param>
        /// <param name="keepAlive"></param>
        /// <param name="usePassive"></param>
        /// <param name="isSSLEnable"></param>
        /// <param name="timeOutInSeconds"></param>
        public static void Upload(string userName, string password, string url, string folderName, string fileName, Stream stream, bool keepAlive, bool usePassive, bool isSSLEnable, int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS)
        {
            // Uploads stream from its current position to url + folderName + "/" + fileName,
            // creating the folder first and retrying failed attempts.
            bool isInReattemptMode = true;
            int reattemptIterator = 0;

            Stream ftpStream = null;
            FtpWebRequest req = null;
            FtpWebResponse response = null;
            TimeSpan timeout = TimeSpan.FromSeconds(timeOutInSeconds);

            // Create the new folder in case the directory is not exists on the Ftp.
            if (!string.IsNullOrEmpty(folderName))
            {
                Exception exception;
                if (!CreateDirectory(userName, password, usePassive, url, folderName, isSSLEnable, out exception))
                {
                    if (exception != null && exception is WebException)
                    {
                        throw ConvertWebException(exception as WebException);
                    }

                    // A failure that is not a WebException is reported through a new WebException
                    // whose status is UnknownError, which ConvertWebException returns unchanged.
                    throw ConvertWebException(new WebException("Fail to connect"));
                }
            }

            url += folderName;
            if (!folderName.EndsWith("/")) url += "/";
            url += fileName;
            // Records where the data begins so each retry rewinds the source to the same point;
            // the stream must support seeking and Length.
            long startPosition = stream.Position;

            while (isInReattemptMode)
            {
                try
                {
                    req = (FtpWebRequest)WebRequest.Create(url);
                    req.Proxy = new WebProxy();

                    req.Method = WebRequestMethods.Ftp.UploadFile;
                    req.Credentials = new NetworkCredential(userName, password);
                    req.UseBinary = true;
                    req.KeepAlive = keepAlive;
                    req.UsePassive = true;
                    req.Timeout = (int)timeout.TotalMilliseconds;
                    req.ServicePoint.MaxIdleTime = 20000;
                    // Length is taken from the whole stream, so the declared size counts bytes
                    // before the start position too.
                    req.ContentLength = stream.Length;
                    req.EnableSsl = isSSLEnable;

                    try
                    {
                        // Failing to open the data channel is retried up to three times, 10
                        // seconds apart, before the converted error is thrown.
                        ftpStream = req.GetRequestStream();
                    }
                    catch (WebException ex)
                    {
                        if (reattemptIterator < MAX_UPLOAD_REATTEMPTS)
                        {
                            Thread.Sleep(UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS * 1000);
                            reattemptIterator++;
                            isInReattemptMode = true;
                            continue;
                        }

                        throw ConvertWebException(ex);
                    }



                    Stopwatch stw = new Stopwatch();
                    stw.Start();

                    try
                    {
                        byte[] buffer = new byte[BUFFER_SIZE];
                        int readCount;

                        // Reads at most the bytes still expected: a 50,000-byte stream is sent as
                        // 24,576, 24,576 and 848 bytes; the loop also stops if the source returns
                        // 0 before Length is reached.
                        long remainingBytes = stream.Length;
                        stream.Position = startPosition;

                        do
                        {
                            readCount = stream.Read(buffer, 0, (int)Math.Min(remainingBytes, BUFFER_SIZE));
                            ftpStream.Write(buffer, 0, readCount);
                            remainingBytes -= readCount;
                        }
                        while (remainingBytes > 0 && readCount > 0);

                        // Closing the request stream ends the transfer; only then does GetResponse
                        // return the server's final reply.
                        ftpStream.Close();

                        try
                        {
                            response = req.GetResponse() as FtpWebResponse;
                            // Only a ClosingData (226) reply counts as success; any other status
                            // sleeps and starts a new attempt while retries remain.
                            if (response.StatusCode == FtpStatusCode.ClosingData)
                                isInReattemptMode = false;
                            else
                            {
                                if (reattemptIterator < MAX_UPLOAD_REATTEMPTS)
                                {
                                    Thread.Sleep(UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS * 1000);
                                    reattemptIterator++;
                                    isInReattemptMode = true;
                                    continue;
                                }
                                // After the last retry this WebException is caught just below and,
                                // as it is not a protocol error, passes on to the outer catch,
                                // which then throws it.
                                throw ConvertWebException(new WebException("Can't upload the file"));
                            }
                        }
                        catch (WebException ex)
                        {
                            // Under SSL a ProtocolError at this step ends the retry loop as a
                            // completed upload; any other WebException is rethrown to the outer
                            // catch, which retries it.
                            if (isSSLEnable && ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                // With secure ftp, when attempting to upload the foruth, or sixth file, etc. an exception is returned.
                                // The upload was successful - thus end the process
                                break;
                            }
                            // straggled node
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                    catch (IOException ex) { throw new FTPClientException(FTPErrorEnum.ServerNotResponding, ex); }
                    catch (NotSupportedException ex) { throw new FTPClientException(FTPErrorEnum.UnknownError, ex); }
                    catch (WebException ex)
                    {
                        // Handles WebExceptions from the transfer or rethrown by the response
                        // step, using the same counter as the request-stream retries; IOException
                        // and NotSupportedException map to error codes without retry.
                        if (reattemptIterator < MAX_UPLOAD_REATTEMPTS)
                        {
                            Thread.Sleep(UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS * 1000);
                            reattemptIterator++;
                            isInReattemptMode = true;
                        }
                        else
                        {
                            throw ConvertWebException(ex);
                        }
                    }
                    stw.Stop();
                }
                finally
                {
                    // Each attempt aborts its request and closes its response before the next one,
                    // so retries do not keep old connections open.
                    if (req != null) req.Abort();
                    if (response != null) response.Close();
                }
            }
        }

        /// <summary>
        /// Builds a FileRecord from one Unix-style LIST line split on spaces: token 0 holds the
        /// type and permissions, 4 the size, 5 to 7 the date, and 8 onward the name. Directories
        /// are always returned; files only when their name ends with one of the extensions,
        /// otherwise null. Any parse failure throws, and the calling List drops that line.
        /// </summary>
        private static FileRecord ParseRecord(string[] FileData, bool addSlashIfNotExists, string URL, string Root, List<string> fileExtensionList, bool updateCreationTime)
        {
            FileRecord fileRecord = null;
            // Name tokens are rejoined with one space, so "my  file.txt" with two spaces becomes
            // "/my file.txt"; runs of spaces in names are lost.
            var FileName = '/' + FileData[8];
            for (int i = 9; i < FileData.Length; i++)
            {
                FileName = FileName + " " + FileData[i];
            }

            var MainurlProperFile = string.Empty;
            // A size column that is not a number throws here, which drops the whole line.
            long size = long.Parse(FileData[4], CultureInfo.InvariantCulture);

            // A leading 'd' in the permissions column, as in "drwxr-xr-x", marks a directory.
            char dir = FileData[0][0];
            if (dir == 'd')
            {
                // The path below the root comes from ExtractFileFTPPath; a result starting "//"
                // loses one slash, so "/" + "/in" gives "/in".
                FileName = ExtractFileFTPPath(URL, Root) + FileName;
                if (FileName.StartsWith("//"))
                {
                    FileName = FileName.Remove(0, 1);
                }

                if (addSlashIfNotExists && !FileName.EndsWith("/"))
                {
                    FileName = FileName + "/";
                }

                fileRecord = new FileRecord(FileName, true);
            }
            else
            {
                // The full record name is the path below the root plus "/name", while the bare
                // name without its leading slash is kept for the extension test.
                MainurlProperFile = ExtractFileFTPPath(URL, Root) + FileName;

                FileName = FileName.Substring(1);
                if (MainurlProperFile.StartsWith("//"))
                {
                    MainurlProperFile = MainurlProperFile.Remove(0, 1);
                }

                // The name is upper-cased but the extensions are not, so entries must be upper
                // case: ".CSV" matches "data.csv", while ".csv" matches nothing.
                string UpperCaseFileName = FileName.ToUpperInvariant();
                bool fileExtractFound = false;
                foreach (var iter in fileExtensionList)
                {
                    if (UpperCaseFileName.EndsWith(iter))
                    {
                        fileExtractFound = true;
                        break;
                    }
                }

                if (fileExtractFound == false)
                    return null;

                if (updateCreationTime)
                {
                    // Tokens 5, 6 and 7 go to GetLastModify; when it throws, the record is not
                    // built and the line is skipped.
                    PQZDateTime lastModify = GetLastModify(FileData[5], FileData[6], FileData[7]);
                    fileRecord = new FileRecord(MainurlProperFile, false, lastModify);
                }
                else
                {
                    fileRecord = new FileRecord(MainurlProperFile, false);
                }
            }

            return fileRecord;
        }

        /// <summary>
        /// This function return all the file in spscific folder on the user ftp
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="url"></param>
        /// <param name="rootPath"></param>
        /// <param name="keepAlive"></param>
        /// <param name="usePassive"></param>
        /// <param name="fileExtensionList"></param>
        /// <param name="addSlashIfNotExists"></param>
        /// <param name="isSSLEnable"></param>
        /// <param name="timeOutInSeconds"></param>
        /// <param name="updateCreationTime"></param>
        /// <returns></returns>
        public static List<FileRecord> List(string userName, string password, string url, string rootPath, bool keepAlive, bool usePassive, List<string> fileExtensionList, bool isSSLEnable, out List<string> errors,
            bool addSlashIfNotExists = false, int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS, bool updateCreationTime = false)
        {
            // Lists one folder with LIST and turns each usable line into a FileRecord through
            // ParseRecord; directories are always kept, files only when they match
            // fileExtensionList.
            var MainUrl = url;
            List<FileRecord> fileList = new List<FileRecord>();
            StreamReader fileNameStream = null;
            FtpWebResponse fileNameResponse = null;
            FtpWebRequest fileNameRequest = null;
            // errors is assigned on entry so it is never null for the caller, even when the method
            // throws.
            errors = new List<string>();

            TimeSpan timeout = TimeSpan.FromSeconds(timeOutInSeconds);
            // IOException and other failures map to ConnectFailure, URI errors to
            // InvalidUriFormat, TLS authentication failures to CertificateError, and WebException
            // goes through ConvertWebException.
            try
            {
                fileNameRequest = (FtpWebRequest)WebRequest.Create(MainUrl);
                fileNameRequest.Proxy = new WebProxy();
                fileNameRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                fileNameRequest.Credentials = new NetworkCredential(userName, password);
                fileNameRequest.KeepAlive = keepAlive;
                fileNameRequest.UsePassive = usePassive;
                fileNameRequest.Timeout = (int)timeout.TotalMilliseconds;
                fileNameRequest.ServicePoint.MaxIdleTime = 20000;
                fileNameRequest.EnableSsl = isSSLEnable;

                List<string> lines = new List<string>();
                fileNameResponse = (FtpWebResponse)fileNameRequest.GetResponse();

                // The listing is decoded as UTF-8, so non-ASCII names from servers that send UTF-8
                // are read correctly.
                fileNameStream = new StreamReader(fileNameResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                // Each read of the listing waits at most 5 seconds, separate from the request
                // timeout.
                fileNameStream.BaseStream.ReadTimeout = 5 * 1000; // 5 seconds read timeout
                string line;
                while ((line = fileNameStream.ReadLine()) != null)
                {
                    lines.Add(line);
                }

                if (0 < lines.Count)
                {
                    for (int index = 0; index < lines.Count; index++)
                    {
                        // A failure on one line, such as a size that is not a number or a bad
                        // date, is swallowed so the rest of the listing is still returned.
                        try
                        {
                            // Splitting on spaces with empty entries removed turns "-rw-r--r-- 1 u
                            // g 1024 Jan 05 10:30 a.txt" into nine tokens with the name at index
                            // 8.
                            string[] FileData = lines[index].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            // Lines with fewer than nine tokens, such as the "total 12" header of
                            // a Unix listing, are skipped.
                            if (FileData.Length >= 9 && IfFTPDirectoryOrFile(FileData))
                            {
                                var fileRecord = ParseRecord(FileData, addSlashIfNotExists, url, rootPath, fileExtensionList, updateCreationTime);
                                if (fileRecord != null)
                                    fileList.Add(fileRecord);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (IOException ex) { throw new FTPClientException(FTPErrorEnum.ConnectFailure, ex); }
            catch (UriFormatException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
            catch (WebException ex) { throw ConvertWebException(ex); }
            catch (System.Security.Authentication.AuthenticationException ex) { throw new FTPClientException(FTPErrorEnum.CertificateError, ex); }
            catch (Exception ex) { throw new FTPClientException(FTPErrorEnum.ConnectFailure, ex); }
            finally
            {
                if (fileNameStream != null)
                {
                    fileNameStream.Dispose();
                }
                if (fileNameResponse != null)
                {
                    fileNameResponse.Dispose();
                }
                if (fileNameRequest != null)
                {
                    // The request is aborted even after success, releasing its connection rather
                    // than leaving it for reuse.
                    fileNameRequest.Abort();
                }
            }

            return fileList;
        }

        /// <summary>
        /// Returns false for the "." and ".." entries, the listing's own folder and its parent; the
        /// caller must already have checked that index 8 exists.
        /// </summary>
        private static bool IfFTPDirectoryOrFile(string[] FileData)
        {
            return FileData[8] != "." && FileData[8] != "..";
        }

        /// <summary>
        /// Lists one folder with LIST for the tree walks; records are named Url + "/name" so they
        /// are complete URLs, and files are filtered only when fileExtension is not null.
        /// </summary>
        public static List<FileRecord> List(string UserName, string Password, string Url, bool KeepAlive, bool usePassive, string fileExtension, string fileExtension2, bool isSSLEnable, int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS)
        {
            List<FileRecord> FilesList = new List<FileRecord>();

            StreamReader fileNameStream = null;
            FtpWebResponse fileNameResponse = null;
            TimeSpan timeout = TimeSpan.FromSeconds(timeOutInSeconds);

            try
            {
                FtpWebRequest fileNameRequest = (FtpWebRequest)WebRequest.Create(Url);
                fileNameRequest.Proxy = new WebProxy();
                fileNameRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                fileNameRequest.Credentials = new NetworkCredential(UserName, Password);
                fileNameRequest.KeepAlive = KeepAlive;
                fileNameRequest.UsePassive = usePassive;
                fileNameRequest.Timeout = (int)timeout.TotalMilliseconds;
                fileNameRequest.ServicePoint.MaxIdleTime = 20000;
                fileNameRequest.EnableSsl = isSSLEnable;

                List<string> lines = new List<string>();
                fileNameResponse = (FtpWebResponse)fileNameRequest.GetResponse();
                fileNameStream = new StreamReader(fileNameResponse.GetResponseStream());
                fileNameStream.BaseStream.ReadTimeout = 5 * 1000; // 5 seconds read timeout
                string line;
                while ((line = fileNameStream.ReadLine()) != null)
                {
                    lines.Add(line);
                }

                for (int index = 0; index < lines.Count; index++)
                {
                    try
                    {
                        string[] FileData = lines[index].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Same line rules as ParseRecord: at least nine tokens and no "." or ".."
                        // entry.
                        if (FileData.Length >= 9 && FileData[8] != "." && FileData[8] != "..")
                        {
                            var FileName = "/" + FileData[8];
                            for (int i = 9; i < FileData.Length; i++)
                            {
                                FileName = FileName + " " + FileData[i];
                            }

                            var MainurlProperFile = string.Empty;
                            // A size column that is not a number throws here and lands in the
                            // logging catch below.
                            long size = long.Parse(FileData[4], CultureInfo.InvariantCulture);

                            char dir = FileData[0][0];
                            FileRecord fr = null;
                            if (dir == 'd')
                            {
                                // A directory record is the listed URL plus "/name", which
                                // TreeScan can push and list as is.
                                FileName = Url + FileName;
                                fr = new FileRecord(FileName, true);
                            }
                            else
                            {
                                MainurlProperFile = Url + FileName;
                                // With a null fileExtension every file is kept; otherwise the
                                // upper-cased name must end with fileExtension or, when given,
                                // fileExtension2, both expected in upper case.
                                if (fileExtension != null)
                                {
                                    FileName = FileName.Substring(1);
                                    string UpperCaseFileName = FileName.ToUpperInvariant();
                                    if (!(UpperCaseFileName.EndsWith(fileExtension) || (fileExtension2 != null && UpperCaseFileName.EndsWith(fileExtension2))))
                                        continue;
                                }

                                fr = new FileRecord(MainurlProperFile, false);
                            }

                            FilesList.Add(fr);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A line that fails to parse is written to the event log and skipped, so
                        // one bad entry does not fail the folder.
                        WriteError("List: fail to list " + lines[index] + " , error " + ex.ToString());
                        continue;
                    }
                }
            }
            catch (UriFormatException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
            catch (WebException ex) { throw ConvertWebException(ex); }
            finally
            {
                if (fileNameStream != null)
                {
                    fileNameStream.Dispose();
                }
                if (fileNameResponse != null)
                {
                    fileNameResponse.Dispose();
                }
            }

            return FilesList;
        }

        /// <summary>
        /// Lists bare names with NLST, one per line, with no size, type or date; only the response
        /// is awaited, and the lines are read synchronously.
        /// </summary>
        public async static Task<List<string>> ListAsync(string UserName, string Password, string Url, bool KeepAlive, bool usePassive, bool isSSLEnable, int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS)
        {
            List<FileRecord> fileList = new List<FileRecord>();
            TimeSpan timeout = TimeSpan.FromSeconds(timeOutInSeconds);
            List<string> fileList2 = new List<string>();
            try
            {
                FtpWebRequest fileNameRequest = (FtpWebRequest)WebRequest.Create(Url);
                fileNameRequest.Proxy = new WebProxy();
                fileNameRequest.Method = WebRequestMethods.Ftp.ListDirectory; // "NLST";
                fileNameRequest.Credentials = new NetworkCredential(UserName, Password);
                fileNameRequest.KeepAlive = KeepAlive;
                fileNameRequest.UsePassive = usePassive;
                fileNameRequest.Timeout = (int)timeout.TotalMilliseconds;
                fileNameRequest.ServicePoint.MaxIdleTime = 20000;
                fileNameRequest.EnableSsl = isSSLEnable;

                using (FtpWebResponse fileNameResponse = await fileNameRequest.GetResponseAsync() as FtpWebResponse)
                {
                    //read from the streams
                    using (StreamReader fileNameStream = new StreamReader(fileNameResponse.GetResponseStream()))
                    {
                        fileNameStream.BaseStream.ReadTimeout = 5 * 1000; // 5 seconds read timeout
                        string line;
                        while ((line = fileNameStream.ReadLine()) != null)
                        {
                            // Each line is returned exactly as the server sent it, folders and
                            // files alike.
                            fileList2.Add(line);
                        }

                    }
                }
            }
            catch (UriFormatException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
            catch (WebException ex) { throw ConvertWebException(ex); }

            return fileList2;
        }

        /// <summary>
        /// This is the main List function.
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        /// <param name="Url"></param>
        /// <param name="FolderName"></param>
        /// <param name="KeepAlive"></param>
        /// <returns>returns a list of files and directories (with properties of name, size)</returns>
        public static List<FileMetadata> List(string UserName, string Password, string Url, string FolderName, bool KeepAlive, bool usePassive, bool isSSLEnable, int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS)
        {
            // Lists one folder into FileMetadata with name, size and type, retrying WebExceptions
            // up to three times 10 seconds apart before throwing the converted error.
            bool isInReattemptMode = true;
            int reattemptIterator = 0;
            List<FileMetadata> fileList = new List<FileMetadata>();
            StreamReader fileNameStream = null;
            FtpWebResponse fileNameResponse = null;
            TimeSpan timeout = TimeSpan.FromSeconds(timeOutInSeconds);
            while (isInReattemptMode)
            {
                try
                {
                    string data = string.Empty;
                    FtpWebRequest fileNameRequest = (FtpWebRequest)WebRequest.Create(Url + "/" + FolderName);
                    fileNameRequest.Proxy = new WebProxy();
                    fileNameRequest.Method = "LIST";
                    fileNameRequest.Credentials = new NetworkCredential(UserName, Password);
                    fileNameRequest.KeepAlive = KeepAlive;
                    fileNameRequest.UsePassive = usePassive;
                    fileNameRequest.Timeout = (int)timeout.TotalMilliseconds;
                    fileNameRequest.ServicePoint.MaxIdleTime = 20000;
                    fileNameRequest.EnableSsl = isSSLEnable;

                    // All lines are read before any is parsed, so a WebException always comes
                    // before anything is added to fileList and a retry does not duplicate entries.
                    List<string> lines = new List<string>();
                    using (FtpWebResponse response = (FtpWebResponse)fileNameRequest.GetResponse())
                    using (fileNameStream = new StreamReader(response.GetResponseStream()))
                    {
                        string line;
                        while ((line = fileNameStream.ReadLine()) != null)
                        {
                            lines.Add(line);
                        }
                    }

                    foreach (var lineIter in lines)
                    {
                        string[] FileData = lineIter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (FileData.Length < 9 || FileData[8] == "." || FileData[8] == "..")
                            continue;
                        // Only token 8 is used, so a name with spaces is cut at its first space.
                        var FileName = FileData[8];

                        // Parsed as int, so a size over int.MaxValue throws OverflowException; no
                        // catch here handles it, so it reaches the caller without retry.
                        int fileSize = int.Parse(FileData[4], CultureInfo.InvariantCulture);
                        FileType fileType;
                        char dir = FileData[0][0];
                        if (dir == 'd')
                        {
                            fileType = FileType.Folder;
                        }
                        else
                        {
                            fileType = FileType.File;
                        }

                        FileMetadata fileDetails = new FileMetadata(FileName, fileSize, fileType);
                        fileList.Add(fileDetails);
                    }
                    isInReattemptMode = false;
                }
                catch (UriFormatException ex) { throw new FTPClientException(FTPErrorEnum.InvalidUriFormat, ex); }
                catch (WebException ex)
                {
                    // Only WebExceptions are retried; after the third retry the converted
                    // exception is thrown.
                    if (reattemptIterator < 3)
                    {
                        Thread.Sleep(10 * 1000);    // waits 10 sec to retry
                        reattemptIterator++;
                        isInReattemptMode = true;
                        continue;
                    }

                    throw ConvertWebException(ex);
                }
            }
            return fileList;
        }

        /// <summary>
        /// Tests login and path access by sending NLST to url + basicFolderString and maps the
        /// result to a PQZStatus; only a TLS authentication failure throws, and a missing path can
        /// be created on request.
        /// </summary>
        public static PQZStatus ValidateConnection(string FTPUserName, string FTPPassword, bool usePassive, string url, string basicFolderString, bool doCreateDirectoryIfNotExists, bool isSSLEnable, bool validateCertificateErrors)
        {
            if (string.IsNullOrEmpty(url))
            {
                return PQZStatus.INVALID_URL;
            }

            TimeSpan timeout = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_FOR_TEST_IN_SECONDS);
            string mainUrl = string.Empty;
            // The parts are joined without a separator, so basicFolderString needs its own leading
            // slash when url has no trailing one.
            mainUrl = url + basicFolderString;

            FtpWebRequest validateRequest = null;
            FtpWebResponse woResponse = null;

            try
            {
                validateRequest = (FtpWebRequest)WebRequest.Create(mainUrl);
                validateRequest.Proxy = new WebProxy();
                validateRequest.Method = "NLST";
                validateRequest.Credentials = new NetworkCredential(FTPUserName, FTPPassword);
                validateRequest.UsePassive = usePassive;
                validateRequest.Timeout = (int)timeout.TotalMilliseconds;
                validateRequest.ServicePoint.MaxIdleTime = 20000;
                // Keep-alive is off so the test does not leave a pooled connection to the server
                // behind.
                validateRequest.KeepAlive = false;
                validateRequest.EnableSsl = isSSLEnable;

                // Getting the response is the whole test; it is disposed at once without reading
                // the listing.
                using (woResponse = (FtpWebResponse)validateRequest.GetResponse())
                {
                }

                return PQZStatus.OK;
            }
            catch (TimeoutException)
            {
                return PQZStatus.TIME_OUT;
            }
            catch (UriFormatException)
            {
                return PQZStatus.INVALID_URL;
            }
            catch (WebException ex)
            {
                // Response is null when no FTP reply arrived, such as on a DNS or socket failure,
                // which reports FAILED_TO_CONNECT.
                FtpWebResponse response = (FtpWebResponse)ex.Response;
                if (response == null)
                {
                    return PQZStatus.FAILED_TO_CONNECT;
                }
                // A 550 reply means the path is missing; with doCreateDirectoryIfNotExists it is
                // created and OK is returned, otherwise PATH_NOT_EXISTS.
                if (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    Exception ex2;
                    if (doCreateDirectoryIfNotExists && CreateDirectory(FTPUserName, FTPPassword, usePassive, url, basicFolderString, isSSLEnable, out ex2))
                    {
                        return PQZStatus.OK;
                    }

                    return PQZStatus.PATH_NOT_EXISTS;
                }

                // A status of zero means the reply had no usable code and counts as a connection
                // failure.
                if ((int)response.StatusCode == 0)
                {
                    return PQZStatus.FAILED_TO_CONNECT;
                }
                if (response.StatusCode == FtpStatusCode.ArgumentSyntaxError)
                {
                    return PQZStatus.PATH_NOT_EXISTS;
                }
                if (response.StatusCode == FtpStatusCode.ServiceNotAvailable)
                {
                    // Only this exact reply text gives LIMIT_HAS_REACHED; any other 421 text is
                    // FAILED_TO_CONNECT.
                    if (response.StatusDescription == "421 Session limit reached, closing control connection")
                    {
                        return PQZStatus.LIMIT_HAS_REACHED;
                    }

                    return PQZStatus.FAILED_TO_CONNECT;
                }
                if (response.StatusCode == FtpStatusCode.ServerWantsSecureSession)
                {
                    return PQZStatus.FAILED_TO_CONNECT;
                }
                // A 530 reply means the server refused the login.
                if (response.StatusCode == FtpStatusCode.NotLoggedIn)
                {
                    return PQZStatus.INVALID_USERNAME_OR_PASSWORD;
                }

                return PQZStatus.FAILED_TO_CONNECT;
            }
            catch (System.Security.Authentication.AuthenticationException)
            {
                // Certificate failures are thrown rather than returned, carrying the url so the
                // caller can report which server failed.
                throw new ErrorException(PQZStatus.CERTIFICATE_ERROR, "") { URI = url };
            }
            catch (Exception)
            {
                return PQZStatus.FAILED_TO_CONNECT;
            }
            finally
            {
                if (woResponse != null)
                {
                    woResponse.Dispose();
                }
                if (validateRequest != null)
                {
                    validateRequest.Abort();
                }
            }
        }

        /// <summary>
        /// Creates one folder with MKD and returns true on success or on a 550 reply; false
        /// otherwise, with the exception left in exOut.
        /// </summary>
        public static bool CreateDirectory(string FTPUserName, string FTPPassword, bool usePassive, string url, string basicFolderString, bool isSSLEnable, out Exception exOut)
        {
            TimeSpan timeout = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_IN_SECONDS);
            string MainUrl = string.Empty;
            exOut = null;
            if (url.EndsWith("/"))
            {
                url = url.Remove(url.Length - 1, 1);
            }
            if (!basicFolderString.StartsWith("/"))
            {
                MainUrl = url + "/" + basicFolderString;
            }
            else
            {
                MainUrl = url + basicFolderString;
            }

            try
            {
                FtpWebRequest createDirrequest = (FtpWebRequest)WebRequest.Create(MainUrl);
                createDirrequest.Proxy = new WebProxy();
                createDirrequest.Method = WebRequestMethods.Ftp.MakeDirectory; //"MKD";
                createDirrequest.Credentials = new NetworkCredential(FTPUserName, FTPPassword);
                // Keep-alive is on here, unlike ValidateConnection, so the connection can be
                // reused by the upload that usually follows.
                createDirrequest.KeepAlive = true;
                createDirrequest.UsePassive = usePassive;
                createDirrequest.Timeout = (int)timeout.TotalMilliseconds;
                createDirrequest.ServicePoint.MaxIdleTime = 20000;
                createDirrequest.EnableSsl = isSSLEnable;

                using (FtpWebResponse createDirresponse = (FtpWebResponse)createDirrequest.GetResponse())
                {
                }

                return true;
            }
            catch (WebException ex)
            {
                exOut = ex;
                FtpWebResponse response = (FtpWebResponse)ex.Response;
                // A 550 reply, which servers also send for a folder that already exists, counts as
                // success; exOut still holds the exception.
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any non-web failure returns false with the exception in exOut, so callers such
                // as Upload decide what to throw.
                exOut = ex;
                return false;
            }
        }

        /// <summary>
        /// Maps a WebException to an FTPClientException code by its status and, for protocol
        /// errors, by the FTP reply code; cases it does not know return the original WebException,
        /// so callers that throw the result may throw a plain WebException.
        /// </summary>
        private static Exception ConvertWebException(WebException ex)
        {
            switch (ex.Status)
            {
                case WebExceptionStatus.ReceiveFailure:
                    return new FTPClientException(FTPErrorEnum.ServerNotResponding, ex);
                case WebExceptionStatus.ProtocolError:
                    // Protocol errors carry an FTP reply: 530 gives InvalidLogin, 501
                    // DirectoryNotExists, 421 and 425 ConnectFailure, and 550
                    // DistantFileNotAvailable.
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
                            return new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                        default:
                            return ex;
                    }
                case WebExceptionStatus.ConnectFailure:
                    return new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                case WebExceptionStatus.ServerProtocolViolation:
                    return new FTPClientException(FTPErrorEnum.ConnectFailure, ex);
                case WebExceptionStatus.NameResolutionFailure:
                    return new FTPClientException(FTPErrorEnum.UnknownIP, ex);
                case WebExceptionStatus.Timeout:
                    return new FTPClientException(FTPErrorEnum.TimeOut, ex);
                default:
                    return ex;
            }
        }

        private static string ExtractFileFTPPath(string URL, string Root)
        {
            char[] trimChar = { '/' };
            Root = Root.Trim(trimChar);
            var Url2 = URL.Substring(6);
            var index = Url2.IndexOfAny(trimChar, 0);
            if (index == -1)
                return Root;
            var len = Url2.Length;
            Url2 = Url2.Substring(index + 1);
            // Removes as many characters as Root has without checking that the path starts with
            // it, so Root must be the start of the path for the result to be right.
            Url2 = Url2.Remove(0, Root.Length);
            return Url2;
        }

        public delegate void FolderListingEvenDelegate(string folderName);
        /// <summary>
        /// Static, so one subscription receives folder names from every walk in the process,
        /// including walks running at the same time on other threads.
        /// </summary>
        public static event FolderListingEvenDelegate FolderListingEvent;
        private static void RaiseFolderListingEvent(string folderName)
        {
            // Copying the delegate first keeps the null check and the call on the same set of
            // handlers if a handler unsubscribes in between.
            FolderListingEvenDelegate handler = FolderListingEvent;
            if (null != handler)
            {
                handler(folderName);
            }
        }
        public delegate void FilesListingEvenDelegate(List<string> files);
        /// <summary>
        /// Static like FolderListingEvent; handlers get a new list of file URLs for each folder.
        /// </summary>
        public static event FilesListingEvenDelegate FilesListingEvent;
        private static void RaiseFilesListingEvent(List<FileRecord> files)
        {
            // Only names with an extension are passed on, the same rule the walks use for their
            // results.
            List<string> filesSimple = new List<string>();
            foreach (FileRecord file in files)
            {
                if (System.IO.Path.HasExtension(file.FullName))
                {
                    filesSimple.Add(file.FullName);
                }
            }
            FilesListingEvenDelegate handler = FilesListingEvent;
            if (null != handler)
            {
                handler(filesSimple);
            }
        }

        /// <summary>
        /// Recursive form of the tree walk: lists sDir, adds its files with an extension, then
        /// descends into each subfolder. Fatal error codes abort the walk and other codes skip the
        /// folder, as in TreeScan. The folder event is raised for each subfolder before it is
        /// scanned, but not for sDir itself.
        /// </summary>
        private static void TreeScanRecursive(string sDir, string userName, string password, List<string> listingFiles, CancellationToken cancellationToken, int maxFilesToList, bool isSSLEnable)
        {
            List<FileRecord> ftpFiles = null;
            try
            {
                ftpFiles = List(userName, password, sDir, true, true, null, null, isSSLEnable, DEFAULT_TIMEOUT_IN_SECONDS);
            }
            catch (FTPClientException ex)
            {
                switch (ex.ErrorStatus)
                {
                    case FTPErrorEnum.InvalidUriFormat:
                    case FTPErrorEnum.UnknownIP:
                    case FTPErrorEnum.ConnectFailure:
                    case FTPErrorEnum.ServerNotResponding:
                    case FTPErrorEnum.DirectoryNotExists:
                    case FTPErrorEnum.UnknownError:
                        throw ex;
                    default:
                        return;
                }
            }
            // Cancellation skips the files and subfolders of the folder just listed, and each
            // level of the recursion returns in turn.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            var folderList = FileFetcherUtility.GetAllFolderType(ftpFiles);

            foreach (FileRecord fileIter in FileFetcherUtility.GetAllFileType(ftpFiles))
            {
                if (System.IO.Path.HasExtension(fileIter.FullName))
                {
                    listingFiles.Add(fileIter.FullName);
                }
            }
            foreach (FileRecord folderIter in folderList)
            {
                // The limit is checked before each subfolder, so a subfolder can still push the
                // count past it; zero means no limit.
                if (maxFilesToList == 0 || maxFilesToList > listingFiles.Count)
                {
                    RaiseFolderListingEvent(folderIter.FullName);
                    TreeScanRecursive(folderIter.FullName, userName, password, listingFiles, cancellationToken, maxFilesToList, isSSLEnable);
                }
            }
        }

        /// <summary>
        /// Returns false if the name does not match, the chain has errors or no certificate was
        /// sent; since those are the three SslPolicyErrors flags, the result is true only when
        /// sslPolicyErrors is None.
        /// </summary>
        public static bool ServicePointManager_ServerCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate
               certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            bool isServerAuthenticated = true;

            if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
            {
                if ((sslPolicyErrors &
                     System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) ==
                    System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)
                {
                    isServerAuthenticated = false;
                }
                if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) ==
                    System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
                {
                    isServerAuthenticated = false;
                }

                if ((sslPolicyErrors &
                     System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) ==
                    System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)
                {
                    isServerAuthenticated = false;
                }
            }

            return isServerAuthenticated;
        }
        public static bool ServicePointManager_ServerCertificateValidationCallback_AlwysTrue(object sender, System.Security.Cryptography.X509Certificates.X509Certificate
               certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }
        /// <summary>
        /// This function receives the month, year/day and hour:minute strings of a listing line and returns the last modification time
        /// </summary>
        /// <param name="monthStr"></param>
        /// <returns></returns>
        private static PQZDateTime GetLastModify(string monthStr, string yearDay, string hourMinut)
        {
            int month = 1;
            switch (monthStr)
            {
                case "Jan":
                    month = 1;
                    break;
                case "Feb":
                    month = 2;
                    break;
                case "Mar":
                    month = 3;
                    break;
                case "Apr":
                    month = 4;
                    break;
                case "May":
                    month = 5;
                    break;
                case "Jun":
                    month = 6;
                    break;
                case "Jul":
                    month = 7;
                    break;
                case "Aug":
                    month = 8;
                    break;
                case "Sep":
                    month = 9;
                    break;
                case "Oct":
                    month = 10;
                    break;
                case "Nov":
                    month = 11;
                    break;
                case "Dec":
                    month = 12;
                    break;
                // An unknown month name leaves month at 1 instead of failing.
                default:
                    break;
            }

            // Any token too short or not numeric throws here; ParseRecord does not catch it, so in
            // the listing that line is skipped.
            int year = 2000 + int.Parse(yearDay.Substring(0, 2));
            int day = int.Parse(yearDay.Substring(2, 2));
            int hour = int.Parse(hourMinut.Substring(0, 2));
            int minute = int.Parse(hourMinut.Substring(3, 2));

            PQZDateTime lastModify = new PQZDateTime(year, month, day, hour, minute, 0);
            return lastModify;
        }

    }
}
