/*
 * Wraps FtpWebRequest for four jobs: downloading a remote file into a resumable local file,
 * downloading it into memory, uploading a byte array, and listing a remote directory by parsing
 * Unix-style LIST lines. Every operation except the cached listing retries certain WebExceptions a
 * fixed number of times, sleeping between attempts. Other failures are turned into
 * FTPClientException, mostly through ConvertWebException. Calls on one instance share state: a
 * volatile abort flag polled inside transfer and listing loops, passive mode and timeout settings,
 * progress and rate statistics written while data is read, and a locked listing cache keyed by
 * URL.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using FENROBEX.Server.Common.IO;
using File = System.IO.File;
using FENROBEX.Server.Common.PQZIP;

namespace FENROBEX.Server.Common.Network.FTP
{
    /// <summary>
    /// performs various kind of requests to FTP server
    /// </summary>
    public class FTPClient
    {
        #region enums and structs

        /// <summary>
        /// Carries one ErrorStatusType so callers can branch on the kind of failure; the message is
        /// built from the status name, so TimeOut gives "FTP Client Exception: TimeOut".
        /// </summary>
        public class FTPClientException : Exception
        {
            public enum ErrorStatusType
            {
                InvalidUriFormat,
                UnknownIP,
                NoPermissionToAccessURI,
                ConnectFailure,
                ServerNotResponding,
                InvalidLogin,
                DirectoryNotExists,
                DistantFileNotAvailable,
                LocalFileCannotBeOpened,
                LocalFileCannotBeCreated,
                ErrorWritingToLocalFile,
                DataCannotBeRead,
                ServerDoesNotSupportResume,
                OperationManualyAborted,
                UnknownError,
                TimeOut,
                CacheMissMatchDetected_NotFinished,
                CacheMissMatchDetected_Finished,
                VerificationError,
                FileTransferationFailure,
                LocalFileAccessDenied,
                NotEnoughLocalDiskSpace,
                InternalError,
                AccessDeniedOnSecureChannel,
                OnInitialization
            };

            public ErrorStatusType ErrorStatus;

            public FTPClientException(ErrorStatusType Status, Exception InnerException)
                : base("FTP Client Exception: " + Status.ToString(), InnerException)
            {
                this.ErrorStatus = Status;
            }
        }

        #endregion

        #region contants

        /// <summary>
        /// Upper bound for each read from the response stream in both download methods; one read
        /// returns at most this many bytes.
        /// </summary>
        private const int BUFFER_SIZE = 8192;

        /// <summary>
        /// Enforced by the UserName setter, and MAX_PASSWORD_SIZE by the Password setter; a longer
        /// value throws instead of being truncated.
        /// </summary>
        private const int MAX_USERNAME_SIZE = 128; // see http://www.faqs.org/rfcs/rfc959.html
        private const int MAX_PASSWORD_SIZE = 128;

        /// <summary>
        /// Bytes written since the last flush before the file download flushes. With 8192-byte
        /// reads the count first exceeds it on the fifth full read (40960 &gt; 32768), so the file
        /// is flushed about every 40 KB.
        /// </summary>
        private const int FILE_STREAM_WRITE_FLUSH_THRESHOLD = 32768;

        /// <summary>
        /// Passed to the listing cache in the constructor together with
        /// MAX_LIFE_TIME_FOR_CACHED_RECORD.
        /// </summary>
        private const int CACHE_SIZE = 50;

        /// <summary>
        /// Appended to the local name while a file download runs. A file with this suffix is what
        /// the file download resumes from, and the finished file keeps the suffix: the method
        /// returns both names instead of renaming it.
        /// </summary>
        private const string DOWNLOADING_SUFFIX = "_Downloading";

        /// <summary>
        /// Retries allowed after a failed attempt. A counter starting at 0 retries while it is
        /// below 5, so an operation makes at most six attempts.
        /// </summary>
        private const int MAX_DOWNLOAD_REATTEMPTS = 5;
        private const int MAX_UPLOAD_REATTEMPTS = 5;
        private const int MAX_LIST_REATTEMPTS = 5;

        #endregion

        #region fields

        /// <summary>
        /// Set by Abort, possibly from another thread, and polled by the loops; volatile so each
        /// poll reads the latest value. Whichever check sees it set clears it before throwing
        /// OperationManualyAborted, so one Abort cancels at most one operation.
        /// </summary>
        private volatile bool _AbortFlag;

        /// <summary>
        /// Copied into every request this instance creates.
        /// </summary>
        private bool _UsePassive;
        private TimeSpan _Timeout;

        private string _UserName;
        private string _Password;

        /// <summary>
        /// NaN until the first chunk of a download has been read, then bytes per second as computed
        /// in the download loops.
        /// </summary>
        private double _AvarageTransferRate;
        private TimeSpan _LastOperationDuration;

        /// <summary>
        /// Listing cache keyed by URL; each access is wrapped in Monitor locking on this object so
        /// concurrent calls on one instance do not use it at the same time.
        /// </summary>
        private PQZIPFileRecordCache _Cache;

        /// <summary>
        /// A fraction from 0.0 to 1.0, not a percentage. Only the file download raises it, and
        /// every download attempt resets it to 0.0 in its finally block, so after a completed
        /// download it reads 0.
        /// </summary>
        private double _CurrentDownloadPercentage;

        /// <summary>
        /// Shared by both download methods and reset at the start of each call, so retries are
        /// counted per call. Failures while getting the response and while reading add to the same
        /// count.
        /// </summary>
        private int _CurrentDownloadFailureCounter;

        /// <summary>
        /// Bounds applied by the Timeout setter; the default is the value a new instance starts
        /// with.
        /// </summary>
        private readonly TimeSpan MAX_TIMEOUT = TimeSpan.FromMinutes(20.0);
        private readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromMinutes(3.0);
        private readonly TimeSpan MIN_TIMEOUT = TimeSpan.FromSeconds(5.0);

        private readonly TimeSpan MAX_LIFE_TIME_FOR_CACHED_RECORD = new TimeSpan(3, 0, 0);

        /// <summary>
        /// Sleep before each retry. With five retries a download can wait 15 seconds in total, and
        /// an upload or a retried listing 50 seconds.
        /// </summary>
        private readonly TimeSpan DOWNLOAD_REATTEMPT_TIMEOUT = TimeSpan.FromSeconds(3.0);
        private readonly TimeSpan UPLOAD_REATTEMPT_TIMEOUT = TimeSpan.FromSeconds(10.0);
        private readonly TimeSpan LIST_REATTEMPT_TIMEOUT = TimeSpan.FromSeconds(10.0);
        #endregion

        #region constructors

        /// <summary>
        /// Starts in passive mode with the three-minute timeout and empty credentials. The NaN rate
        /// means no transfer has been measured yet.
        /// </summary>
        public FTPClient()
        {
            this._AbortFlag = false;

            this._UsePassive = true;
            this._Timeout = DEFAULT_TIMEOUT;
            
            this._UserName = string.Empty;
            this._Password = string.Empty;

            this._LastOperationDuration = TimeSpan.Zero;
            this._AvarageTransferRate = double.NaN;

            this._Cache = new PQZIPFileRecordCache(CACHE_SIZE, MAX_LIFE_TIME_FOR_CACHED_RECORD);

            _CurrentDownloadPercentage = 0.0;

            _CurrentDownloadFailureCounter = 0;
        }

        #endregion

        #region methods

        /// <summary>
        /// Downloads Url\Folder.Name\FTPFile.Name into LocalPath under the file name plus
        /// DOWNLOADING_SUFFIX. An existing partial file is appended to, and the server is asked to
        /// start at its length. On a retryable failure the finally block closes everything and the
        /// next pass reopens the partial file, so a retry continues where the last one stopped. On
        /// success the out parameters carry the remote file name and the suffixed local name.
        /// </summary>
        public void Download(string UserName, string Password, string Url, PQZIPFileRecord Folder, PQZIPFileRecord FTPFile, bool KeepAlive, string LocalPath, out string OriginalFileName, out string DownloadedFileName)
        {
            bool ReAttempt = true;
            string OriginalFile = null;

            // Kept so that each attempt rebuilds the URL from the base instead of appending the
            // path a second time.
            string OriginalURL = Url;

            this._CurrentDownloadFailureCounter = 0;

            while (ReAttempt)
            {
                this._LastOperationDuration = TimeSpan.Zero;

                Stream ResponseStream = null;
                FileStream LocalFile = null;
                StreamReader ResponseStreamReader = null;
                FtpWebRequest Request = null;
                FtpWebResponse Response = null;

                // Cleared per attempt so that an exception, or the early return below, leaves both
                // out values null.
                OriginalFileName = null;
                DownloadedFileName = null;
                OriginalFile = null;

                Url = OriginalURL;

                bool ResumeDownload = false;
                // Reset at the start of each attempt, so an Abort issued before this call or
                // during a retry sleep has no effect. Only an Abort raised while the read loop
                // runs cancels the download.
                this._AbortFlag = false;
                try
                {
                    try
                    {
                        // The last segment of the resulting request URI becomes the local file
                        // name.
                        Url = Url + "\\" + Folder.Name + "\\" + FTPFile.Name;
                        Request = (FtpWebRequest)WebRequest.Create(Url);
                    }
                    catch (UriFormatException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.InvalidUriFormat, ex);
                    }
                    catch (ArgumentNullException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.InvalidUriFormat, ex);
                    }
                    catch (System.Security.SecurityException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.NoPermissionToAccessURI, ex);
                    }

                    Request.Credentials = new NetworkCredential(UserName, Password);
                    Request.Proxy = new WebProxy();
                    Request.KeepAlive = KeepAlive;

                    Request.UseBinary = true;
                    Request.UsePassive = this._UsePassive;
                    // A fixed 180000 ms, three minutes, regardless of the Timeout property, which
                    // only Upload and the listings apply.
                    Request.Timeout = 180000;

                    // Idle connections kept by the service point are closed after 20 seconds.
                    Request.ServicePoint.MaxIdleTime = 20000;

                    Request.Method = "RETR";

                    OriginalFile = Path.GetFileName(Request.RequestUri.AbsolutePath);

                    if (string.IsNullOrEmpty(OriginalFile))
                    {
                        ResponseStreamReader = new StreamReader(ResponseStream);
                        ResponseStreamReader.ReadToEnd();
                    }
                    else
                    {
                        // A finished file under the plain name means the download was already
                        // completed; the method returns with both out values null and sends no
                        // request.
                        if (File.Exists(LocalPath + "\\" + OriginalFile))
                            return;
                        // A suffixed file means an earlier attempt or call stopped midway. Opening
                        // it in Append mode places Position at its end.
                        if (File.Exists(LocalPath + "\\" + OriginalFile + DOWNLOADING_SUFFIX))
                        {
                            try
                            {
                                LocalFile = File.Open(LocalPath + "\\" + OriginalFile + DOWNLOADING_SUFFIX, FileMode.Append);
                            }
                            catch (Exception ex)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.LocalFileCannotBeOpened, ex);
                            }

                            // Example: a 40000-byte partial file of a 100000-byte remote file sets
                            // ContentOffset to 40000, so only the remaining 60000 bytes are
                            // requested, and progress starts at 0.4. With FTPFile.Size 0 the
                            // floating-point division gives infinity or NaN rather than throwing.
                            Request.ContentOffset = LocalFile.Position;
                            this._CurrentDownloadPercentage = (double)LocalFile.Position / (double)FTPFile.Size;

                            ResumeDownload = true;
                        }
                        else
                        {
                            try
                            {
                                LocalFile = File.Create(LocalPath + "\\" + OriginalFile + DOWNLOADING_SUFFIX);
                            }
                            catch (Exception ex)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.LocalFileCannotBeCreated, ex);
                            }
                        }

                        try
                        {
                            // ReAttempt is cleared as soon as the server answers. From here the
                            // loop ends unless a read failure sets it again.
                            Response = (FtpWebResponse)Request.GetResponse();
                            ReAttempt = false;
                        }
                        catch (WebException ex)
                        {
                            // After the sleep, continue still runs the finally block, closing the
                            // local file and aborting the request, before the next pass reopens
                            // the partial file. With the counter at 5 the WebException is
                            // converted and thrown instead.
                            if (this._CurrentDownloadFailureCounter < MAX_DOWNLOAD_REATTEMPTS)
                            {
                                Thread.Sleep(this.DOWNLOAD_REATTEMPT_TIMEOUT);
                                this._CurrentDownloadFailureCounter++;
                                ReAttempt = true;
                                continue;
                            }
                            else
                            {
                                throw ConvertWebException(ex);
                            }
                        }

                        try
                        {
                            ResponseStream = Response.GetResponseStream();
                        }
                        catch (InvalidOperationException ex)
                        {
                            // A failure on a transfer that asked for an offset is reported as
                            // missing resume support; on a fresh transfer it is
                            // ServerNotResponding.
                            if (ResumeDownload)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.ServerDoesNotSupportResume, ex);
                            }
                            else
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.ServerNotResponding, ex);
                            }
                        }

                        byte[] buffer = new byte[BUFFER_SIZE];
                        int ReadSize = 0;
                        // Counts bytes written since the last flush; BytesReadPerSecond is never
                        // reset in this loop, so it holds the total read in this attempt.
                        int SumReadSize = 0;
                        int BytesReadPerSecond = 0;

                        Stopwatch SW = new Stopwatch();
                        SW.Start();

                        while (true)
                        {
                            // Polled once per chunk, so an abort takes effect after at most one
                            // more 8192-byte read. The finally block keeps the partial file, so a
                            // later call can resume it.
                            if (this._AbortFlag)
                            {
                                this._AbortFlag = false;
                                throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
                            }

                            try
                            {
                                ReadSize = ResponseStream.Read(buffer, 0, buffer.Length);
                                BytesReadPerSecond += ReadSize;
                            }
                            catch (IOException ex)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.ServerNotResponding, ex);
                            }
                            catch (NotSupportedException ex)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.UnknownError, ex);
                            }
                            catch (WebException ex)
                            {
                                // break leaves the read loop with ReAttempt true. The finally
                                // block closes the file, and the outer loop resumes from the bytes
                                // already written.
                                if (this._CurrentDownloadFailureCounter < MAX_DOWNLOAD_REATTEMPTS)
                                {
                                    Thread.Sleep(this.DOWNLOAD_REATTEMPT_TIMEOUT);
                                    this._CurrentDownloadFailureCounter++;
                                    ReAttempt = true;
                                    break;
                                }
                                else
                                {
                                    throw ConvertWebException(ex);
                                }
                            }

                            // A zero-byte read is end of stream: the transfer is complete and
                            // ReAttempt stays false.
                            if (ReadSize == 0)
                                break;

                            try
                            {
                                LocalFile.Write(buffer, 0, ReadSize);
                                SumReadSize += ReadSize;
                                // Uses the file position, which includes bytes from earlier
                                // attempts and calls, so progress stays correct across resumes.
                                this._CurrentDownloadPercentage = (double)LocalFile.Position / (double)FTPFile.Size;

                                if (SumReadSize > FILE_STREAM_WRITE_FLUSH_THRESHOLD)
                                {
                                    LocalFile.Flush();
                                    SumReadSize = 0;
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.ErrorWritingToLocalFile, ex);
                            }

                            // Mean rate of this attempt: bytes read since the stream opened
                            // divided by elapsed seconds. For example, 81920 bytes after 2 seconds
                            // gives 40960 bytes per second. Bytes from a resumed prefix are not
                            // counted.
                            this._AvarageTransferRate = BytesReadPerSecond / SW.Elapsed.TotalSeconds;
                            ReadSize = 0;
                        }

                        SW.Stop();
                        this._LastOperationDuration = SW.Elapsed;
                    }
                }
                finally
                {
                    // Runs on success, failure, continue and abort. Each handle is closed only if
                    // it was assigned, and progress goes back to 0.0.
                    if (ResponseStreamReader != null)
                        ResponseStreamReader.Close();
                    if (ResponseStream != null)
                        ResponseStream.Close();
                    if (LocalFile != null)
                        LocalFile.Close();
                    if (Request != null)
                        Request.Abort();
                    if (Response != null)
                        Response.Close();

                    this._CurrentDownloadPercentage = 0.0;
                }
            }

            // Reached only after a pass ends with ReAttempt false. The suffixed file must exist
            // for the out names to be set; otherwise UnknownError is thrown with no inner
            // exception.
            if (File.Exists(LocalPath + "\\" + OriginalFile + DOWNLOADING_SUFFIX))
            {
                OriginalFileName = OriginalFile;
                DownloadedFileName = OriginalFile + DOWNLOADING_SUFFIX;
            }
            else
                throw new FTPClientException(FTPClientException.ErrorStatusType.UnknownError, null);
        }

        /// <summary>
        /// Reads Url/FolderName/FileName into memory and returns its bytes, with the same retry
        /// counts and sleeps as the file download. A retry cannot resume here: the collected bytes
        /// are cleared and the transfer starts again from byte zero. ResumeDownload stays false, so
        /// a stream failure is always ServerNotResponding. CurrentDownloadPercentage is only reset
        /// here, never raised.
        /// </summary>
        public byte[] Download(string UserName, string Password, string Url, string FolderName, string FileName, bool KeepAlive)
        {
            bool ReAttempt = true;

            string OriginalURL = Url;

            this._CurrentDownloadFailureCounter = 0;

            List<byte> Content = new List<byte>();

            while (ReAttempt)
            {
                Stream ResponseStream = null;
                FileStream LocalFile = null;
                StreamReader ResponseStreamReader = null;
                FtpWebRequest Request = null;
                FtpWebResponse Response = null;

                Url = OriginalURL;
                // Cleared per attempt because a retried RETR sends the file from its start;
                // keeping the old bytes would duplicate them.
                Content.Clear();

                bool ResumeDownload = false;
                this._AbortFlag = false;
                try
                {
                    try
                    {
                        // Joins with forward slashes, unlike the file download.
                        Url = Url + "/" + FolderName + "/" + FileName;
                        Request = (FtpWebRequest)WebRequest.Create(Url);
                    }
                    catch (UriFormatException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.InvalidUriFormat, ex);
                    }
                    catch (ArgumentNullException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.InvalidUriFormat, ex);
                    }
                    catch (System.Security.SecurityException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.NoPermissionToAccessURI, ex);
                    }

                    Request.Credentials = new NetworkCredential(UserName, Password);
                    Request.Proxy = new WebProxy();
                    Request.KeepAlive = KeepAlive;

                    Request.UseBinary = true;
                    Request.UsePassive = this._UsePassive;
                    Request.Timeout = 180000;

                    Request.ServicePoint.MaxIdleTime = 20000;

                    Request.Method = "RETR";

                    string LocalFileName = Path.GetFileName(Request.RequestUri.AbsolutePath);

                    if (string.IsNullOrEmpty(LocalFileName))
                    {
                        ResponseStreamReader = new StreamReader(ResponseStream);
                        ResponseStreamReader.ReadToEnd();
                    }
                    else
                    {
                        try
                        {
                            Response = (FtpWebResponse)Request.GetResponse();
                            ReAttempt = false;
                        }
                        catch (WebException ex)
                        {
                            if (this._CurrentDownloadFailureCounter < MAX_DOWNLOAD_REATTEMPTS)
                            {
                                Thread.Sleep(this.DOWNLOAD_REATTEMPT_TIMEOUT);
                                this._CurrentDownloadFailureCounter++;
                                ReAttempt = true;
                                continue;
                            }
                            else
                            {
                                throw ConvertWebException(ex);
                            }
                        }

                        try
                        {
                            ResponseStream = Response.GetResponseStream();
                        }
                        catch (InvalidOperationException ex)
                        {
                            if (ResumeDownload)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.ServerDoesNotSupportResume, ex);
                            }
                            else
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.ServerNotResponding, ex);
                            }
                        }

                        byte[] buffer = new byte[BUFFER_SIZE];
                        int ReadSize = 0;
                        int BytesReadPerSecond = 0;

                        Stopwatch SW = new Stopwatch();
                        SW.Start();

                        while (true)
                        {
                            if (this._AbortFlag)
                            {
                                this._AbortFlag = false;
                                throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
                            }

                            try
                            {
                                ReadSize = ResponseStream.Read(buffer, 0, buffer.Length);
                                if (ReadSize > 0)
                                {
                                    // The shared buffer is reused on each read and may be only
                                    // partly filled, so exactly ReadSize bytes are copied out. For
                                    // a 3000-byte final read, only those 3000 bytes are added, not
                                    // all 8192.
                                    byte[] TempCopy = new byte[ReadSize];
                                    Array.Copy(buffer, TempCopy, ReadSize);

                                    Content.AddRange(TempCopy);
                                }
                                BytesReadPerSecond += ReadSize;
                            }
                            catch (IOException ex)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.ServerNotResponding, ex);
                            }
                            catch (NotSupportedException ex)
                            {
                                throw new FTPClientException(FTPClientException.ErrorStatusType.UnknownError, ex);
                            }
                            catch (WebException ex)
                            {
                                if (this._CurrentDownloadFailureCounter < MAX_DOWNLOAD_REATTEMPTS)
                                {
                                    Thread.Sleep(this.DOWNLOAD_REATTEMPT_TIMEOUT);
                                    this._CurrentDownloadFailureCounter++;
                                    ReAttempt = true;
                                    break;
                                }
                                else
                                {
                                    throw ConvertWebException(ex);
                                }
                            }

                            if (ReadSize == 0)
                                break;

                            // BytesReadPerSecond is reset after each chunk, so this is the latest
                            // chunk's size divided by the whole time elapsed since the stream
                            // opened.
                            this._AvarageTransferRate = BytesReadPerSecond / SW.Elapsed.TotalSeconds;
                            BytesReadPerSecond = 0;
                        }

                        SW.Stop();
                        this._LastOperationDuration = SW.Elapsed;
                    }
                }
                finally
                {
                    if (ResponseStreamReader != null)
                        ResponseStreamReader.Close();
                    if (ResponseStream != null)
                        ResponseStream.Close();
                    if (LocalFile != null)
                        LocalFile.Close();
                    if (Request != null)
                        Request.Abort();
                    if (Response != null)
                        Response.Close();

                    this._CurrentDownloadPercentage = 0.0;
                }
            }
            // An empty remote file yields an empty array, since the first read returns zero.
            return Content.ToArray();
        }

        /// <summary>
        /// Stores buffer as Url/FolderName/FileName with STOR, writing the whole array in one call
        /// and treating reply ClosingData (226) as success. Any other final reply, or a
        /// WebException while opening the request stream or while writing and reading the reply, is
        /// retried after a 10-second sleep, up to five times. IOException and NotSupportedException
        /// fail at once. The abort flag is checked before the first attempt and before each write,
        /// not during the write.
        /// </summary>
        public void Upload(string UserName, string Password, string Url, string FolderName, string FileName, byte[] buffer, bool KeepAlive)
        {
            bool ReAttempt = true;
            // Local, unlike the download counter, so upload retries never show in shared state.
            int ReAttemptCounter = 0;

            // An Abort raised before the call cancels the upload here and is consumed.
            if (this._AbortFlag)
            {
                this._AbortFlag = false;
                throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
            }

            Stream stream = null;
            FtpWebRequest requestPath = null;
            FtpWebResponse response = null;
            Stopwatch SW;

            // Built once outside the loop, so every retry uses the same URL.
            Url = Url + "/" + FolderName + "/" + FileName;

            while (ReAttempt)
            {
                try
                {
                    requestPath = (FtpWebRequest)WebRequest.Create(Url);
                    requestPath.Proxy = new WebProxy();
                    requestPath.Method = "STOR";
                    requestPath.Credentials = new NetworkCredential(UserName, Password);
                    requestPath.UseBinary = true;
                    requestPath.KeepAlive = KeepAlive;
                    requestPath.UsePassive = this._UsePassive;
                    // Uses the Timeout property, which the setter keeps between 5 seconds and 20
                    // minutes.
                    requestPath.Timeout = (int)this._Timeout.TotalMilliseconds;
                    requestPath.ServicePoint.MaxIdleTime = 20000;
                    // Declares the exact byte count in advance; the single Write below sends all
                    // of it.
                    requestPath.ContentLength = buffer.Length;

                    try
                    {
                        stream = requestPath.GetRequestStream();
                    }
                    catch (WebException ex)
                    {
                        if (ReAttemptCounter < MAX_UPLOAD_REATTEMPTS)
                        {
                            Thread.Sleep(this.UPLOAD_REATTEMPT_TIMEOUT);
                            ReAttemptCounter++;
                            ReAttempt = true;
                            // continue passes through the finally block, which aborts this request
                            // before a new one is created.
                            continue;
                        }
                        else
                        {
                            throw ConvertWebException(ex);
                        }
                    }

                    SW = new Stopwatch();
                    SW.Start();

                    if (this._AbortFlag)
                    {
                        this._AbortFlag = false;
                        throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
                    }

                    try
                    {
                        stream.Write(buffer, 0, buffer.Length);
                        // Closing the request stream ends the data transfer; only then does
                        // GetResponse return the server's final reply.
                        stream.Close();

                        response = (FtpWebResponse)requestPath.GetResponse();
                        // 226 ClosingData means the server received the file; any other final
                        // status counts as a failed attempt.
                        if (response.StatusCode == FtpStatusCode.ClosingData)
                        {
                            ReAttempt = false;
                        }
                        else
                        {
                            if (ReAttemptCounter < MAX_UPLOAD_REATTEMPTS)
                            {
                                Thread.Sleep(this.UPLOAD_REATTEMPT_TIMEOUT);
                                ReAttemptCounter++;
                                ReAttempt = true;
                                continue;
                            }
                            else
                            {
                                // A WebException built from a message alone has status
                                // UnknownError, so the conversion yields UnknownError.
                                throw ConvertWebException(new WebException("Can't upload the file"));
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.ServerNotResponding, ex);
                    }
                    catch (NotSupportedException ex)
                    {
                        throw new FTPClientException(FTPClientException.ErrorStatusType.UnknownError, ex);
                    }
                    catch (WebException ex)
                    {
                        // There is no continue here: control falls through to the stopwatch lines,
                        // and the loop runs again because ReAttempt is true.
                        if (ReAttemptCounter < MAX_UPLOAD_REATTEMPTS)
                        {
                            Thread.Sleep(this.UPLOAD_REATTEMPT_TIMEOUT);
                            ReAttemptCounter++;
                            ReAttempt = true;
                        }
                        else
                        {
                            throw ConvertWebException(ex);
                        }
                    }

                    SW.Stop();
                    // Measures from opening the request stream to the reply, for the latest
                    // attempt that got this far.
                    this._LastOperationDuration = SW.Elapsed;
                }
                finally
                {
                    if (requestPath != null)
                        requestPath.Abort();
                    if (response != null)
                        response.Close();
                }
            }
        }

        /// <summary>
        /// Lists Url with LIST and returns its .PQZIP files and its subfolders as records. Unless
        /// SuppressCache is set, it reads from and fills a per-instance cache keyed by Url.
        /// Subfolder names become paths relative to RootPath through ExtractFileFTPPath, while file
        /// names stay bare. There is no retry: a WebException is converted and thrown at once, and
        /// a non-numeric size field makes long.Parse throw a FormatException that passes out
        /// unconverted.
        /// </summary>
        public PQZIPFileRecordCollection List(string UserName, string Password, string Url, string RootPath, bool SuppressCache, bool KeepAlive)
        {
            if (this._AbortFlag)
            {
                this._AbortFlag = false;
                throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
            }

            if (!SuppressCache)
            {
                PQZIPFileRecordCollection CachedResult;

                // Monitor.Enter with the ref flag sets LockWasTaken only when the lock is actually
                // acquired, so the finally block exits only a lock it holds.
                bool LockWasTaken = false;
                try
                {
                    PQZIPFileRecordCache temp = this._Cache;
                    System.Threading.Monitor.Enter(temp, ref LockWasTaken);
                    if (this._Cache.TryGet(Url, out CachedResult))
                    {
                        // A cache hit returns a clone and sends no request to the server.
                        return (PQZIPFileRecordCollection)CachedResult.Clone();
                    }
                }
                finally
                {
                    if (LockWasTaken)
                    {
                        System.Threading.Monitor.Exit(this._Cache);
                    }
                }
            }

            List<PQZIPFileRecord> Files = new List<PQZIPFileRecord>();
            StreamReader sreader = null;
            FtpWebResponse ftpResp = null;

            try
            {
                FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(Url);
                ftp.Proxy = new WebProxy();
                ftp.Method = "LIST";
                ftp.Credentials = new NetworkCredential(UserName, Password);
                ftp.KeepAlive = KeepAlive;
                ftp.UsePassive = this._UsePassive;
                ftp.Timeout = (int)this._Timeout.TotalMilliseconds;

                ftp.ServicePoint.MaxIdleTime = 20000;

                // All lines are read before parsing, so the response is closed before records are
                // built. The abort flag is polled after each line.
                List<string> Buffer = new List<string>();
                string s;

                using (ftpResp = (FtpWebResponse)ftp.GetResponse())
                    using (sreader = new StreamReader(ftpResp.GetResponseStream()))
                        while ((s = sreader.ReadLine()) != null)
                        {
                            Buffer.Add(s);

                            if (this._AbortFlag)
                            {
                                this._AbortFlag = false;
                                throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
                            }
                        }

                for (int i = 0; i < Buffer.Count; i++)
                {
                    // Splits a Unix-style listing line on runs of spaces. Token 0 is read as the
                    // permissions, 4 as the size and 8 as the name, as in permissions, links,
                    // owner, group, size, three date tokens, name. Lines with fewer than nine
                    // tokens, such as a total line, are skipped. A name containing spaces keeps
                    // only its first word.
                    string[] directoryData = Buffer[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (directoryData.Length >= 9)
                    {
                        if (directoryData[8] != "." && directoryData[8] != "..")
                        {
                            string FileName = "/" + directoryData[8];

                            // Sizes above int.MaxValue are capped; for example, 3000000000 becomes
                            // 2147483647.
                            int FileSize = (int)Math.Min(long.Parse(directoryData[4], System.Globalization.CultureInfo.InvariantCulture), int.MaxValue);
                            // A leading 'd' in the permission string marks a directory; every
                            // other entry, including links, is handled as a file.
                            char FileAccessRights = directoryData[0][0];
                            PQZIPFileRecord Record = null;
                            if (FileAccessRights == 'd')
                            {
                                FileName = ExtractFileFTPPath(Url, RootPath) + FileName;
                                // The listing's date tokens are not parsed; every record gets
                                // DateTime.MinValue.
                                Record = new PQZIPFileRecord(FileName, FileSize, DateTime.MinValue, true);
                            }
                            else
                            {
                                // Files drop the leading slash added above, and only names ending
                                // in .PQZIP, in any letter case, are kept.
                                FileName = FileName.Substring(1);

                                if (!FileName.ToUpperInvariant().EndsWith(".PQZIP"))
                                    continue;

                                Record = new PQZIPFileRecord(FileName, FileSize, DateTime.MinValue, false);
                            }

                            Files.Add(Record);
                        }
                    }
                }

                PQZIPFileRecordCollection Result = new PQZIPFileRecordCollection(Files);

                // Empty results are not cached, so a folder with no matching entries is fetched
                // again on every call. A clone is stored, so the returned Result and the cached
                // entry are separate objects.
                if (Files.Count != 0)
                {
                    bool LockWasTaken = false;
                    try
                    {
                        PQZIPFileRecordCache temp = this._Cache;
                        System.Threading.Monitor.Enter(temp, ref LockWasTaken);
                        this._Cache.Add(Url, (PQZIPFileRecordCollection)Result.Clone());
                    }
                    finally
                    {
                        if (LockWasTaken)
                        {
                            System.Threading.Monitor.Exit(this._Cache);
                        }
                    }
                }

                return Result;
            }
            catch (UriFormatException ex)
            {
                throw new FTPClientException(FTPClientException.ErrorStatusType.InvalidUriFormat, ex);
            }
            catch (WebException ex)
            {
                throw ConvertWebException(ex);
            }
        }

        /// <summary>
        /// Lists Url/FolderName and returns every entry, files of any name and folders alike, as
        /// bare names with sizes and a file or folder type. It uses the same token positions and
        /// size cap as the cached listing. There is no cache, and each WebException is retried
        /// after a 10-second sleep, up to five times.
        /// </summary>
        public List<FileMetadata> List(string UserName, string Password, string Url, string FolderName, bool KeepAlive)
        {
            bool ReAttempt = true;

            if (this._AbortFlag)
            {
                this._AbortFlag = false;
                throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
            }

            List<FileMetadata> Files = new List<FileMetadata>();
            StreamReader sreader = null;
            FtpWebResponse ftpResp = null;

            int ReAttemptCounter = 0;

            // The loop body is the try statement alone. ReAttempt is cleared only after a full
            // parse, and a WebException returns to the loop through continue.
            while (ReAttempt)
                try
                {
                    string NewUrl = string.Empty;

                    NewUrl = Url + "/" + FolderName;

                    FtpWebRequest ftp = (FtpWebRequest)FtpWebRequest.Create(NewUrl);
                    ftp.Proxy = new WebProxy();
                    ftp.Method = "LIST";
                    ftp.Credentials = new NetworkCredential(UserName, Password);
                    ftp.KeepAlive = KeepAlive;
                    ftp.UsePassive = this._UsePassive;
                    ftp.Timeout = (int)this._Timeout.TotalMilliseconds;

                    ftp.ServicePoint.MaxIdleTime = 20000;

                    List<string> Buffer = new List<string>();
                    string s;

                    using (ftpResp = (FtpWebResponse)ftp.GetResponse())
                        using (sreader = new StreamReader(ftpResp.GetResponseStream()))
                            while ((s = sreader.ReadLine()) != null)
                            {
                                Buffer.Add(s);

                                if (this._AbortFlag)
                                {
                                    this._AbortFlag = false;
                                    throw new FTPClientException(FTPClientException.ErrorStatusType.OperationManualyAborted, new OperationCanceledException());
                                }
                            }

                    foreach (string Data in Buffer)
                    {
                        string[] directoryData = Data.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (directoryData.Length >= 9)
                        {
                            if (directoryData[8] != "." && directoryData[8] != "..")
                            {
                                string FileName = directoryData[8];

                                int FileSize = (int)Math.Min(long.Parse(directoryData[4], System.Globalization.CultureInfo.InvariantCulture), int.MaxValue);
                                char FileAccessRights = directoryData[0][0];

                                FileType FileType;
                                // Only a leading 'd' in the permission string gives Folder.
                                if (FileAccessRights == 'd')
                                {
                                    FileType = FileType.Folder;
                                }
                                else
                                {
                                    FileType = FileType.File;
                                }

                                FileMetadata FileMetadata = new FileMetadata(FileName, FileSize, FileType);

                                Files.Add(FileMetadata);
                            }
                        }
                    }

                    ReAttempt = false;
                }
                catch (UriFormatException ex)
                {
                    // A malformed URL fails at once and is not retried.
                    throw new FTPClientException(FTPClientException.ErrorStatusType.InvalidUriFormat, ex);
                }
                catch (WebException ex)
                {
                    if (ReAttemptCounter < MAX_LIST_REATTEMPTS)
                    {
                        Thread.Sleep(this.LIST_REATTEMPT_TIMEOUT);
                        ReAttemptCounter++;
                        ReAttempt = true;
                        continue;
                    }
                    else
                    {
                        throw ConvertWebException(ex);
                    }
                }
            return Files;
        }

        #endregion

        #region properties

        /// <summary>
        /// Accepts up to 128 characters; null is rejected, while an empty string is allowed.
        /// </summary>
        public string UserName
        {
            get
            {
                return this._UserName;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("UserName");
                if (value.Length > MAX_USERNAME_SIZE)
                    throw new ArgumentOutOfRangeException("Username can't be larger than " + MAX_USERNAME_SIZE);

                this._UserName = value;
            }
        }

        public string Password
        {
            get
            {
                return this._Password;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Password");
                if (value.Length > MAX_PASSWORD_SIZE)
                    throw new ArgumentOutOfRangeException("Password can't be larger than " + MAX_PASSWORD_SIZE);

                this._Password = value;
            }
        }

        public bool UsePassive
        {
            get
            {
                return this._UsePassive;
            }
            set
            {
                this._UsePassive = value;
            }
        }

        /// <summary>
        /// Clamps instead of rejecting: 1 second becomes 5 seconds, 30 minutes becomes 20 minutes,
        /// and 2 minutes is kept as given.
        /// </summary>
        public TimeSpan Timeout
        {
            get
            {
                return this._Timeout;
            }
            set
            {
                if (value < this.MIN_TIMEOUT)
                {
                    this._Timeout = MIN_TIMEOUT;
                }
                else if (value > MAX_TIMEOUT)
                {
                    this._Timeout = MAX_TIMEOUT;
                }
                else
                    this._Timeout = value;
            }
        }

        /// <summary>
        /// Reads NaN until some download has read data.
        /// </summary>
        public double AvarageTransferRate
        {
            get
            {
                return this._AvarageTransferRate;
            }
        }

        /// <summary>
        /// A fraction, not a percentage; 0.0 whenever no file download is running.
        /// </summary>
        public double CurrentDownloadPercentage
        {
            get
            {
                return _CurrentDownloadPercentage;
            }
        }

        /// <summary>
        /// Written from the stopwatches of downloads and uploads; the file download also resets it
        /// to zero at the start of each attempt.
        /// </summary>
        public TimeSpan LastOperationDuration
        {
            get
            {
                return this._LastOperationDuration;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Empties the whole listing cache under the same lock the listing uses, so the next cached
        /// listing goes to the server.
        /// </summary>
        public void ClearCache()
        {
            bool LockWasTaken = false;
            try
            {
                PQZIPFileRecordCache temp = this._Cache;
                System.Threading.Monitor.Enter(temp, ref LockWasTaken);
                this._Cache.Clear();
            }
            finally
            {
                if (LockWasTaken)
                {
                    System.Threading.Monitor.Exit(this._Cache);
                }
            }
        }

        /// <summary>
        /// Removes only the entry stored under Url, the same string the cached listing used as its
        /// key.
        /// </summary>
        public void ClearCache(string Url)
        {
            bool LockWasTaken = false;
            try
            {
                PQZIPFileRecordCache temp = this._Cache;
                System.Threading.Monitor.Enter(temp, ref LockWasTaken);
                this._Cache.Remove(Url);
            }
            finally
            {
                if (LockWasTaken)
                {
                    System.Threading.Monitor.Exit(this._Cache);
                }
            }
        }

        /// <summary>
        /// Only sets the flag; the running operation notices it at its next poll, between chunks or
        /// lines. A download clears the flag at each attempt start, so calling this before a
        /// download has no effect. A flag left set makes the next Upload or listing fail at once.
        /// </summary>
        public void Abort()
        {
            this._AbortFlag = true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Maps a WebException to an FTPClientException by its Status and, for protocol errors, by
        /// the FTP reply code. It returns the exception instead of throwing it, so callers write
        /// throw ConvertWebException(ex). Examples: reply 530 gives InvalidLogin, 550 gives
        /// DistantFileNotAvailable, 501 gives DirectoryNotExists, and both 421 and 425 give
        /// ConnectFailure.
        /// </summary>
        private static Exception ConvertWebException(WebException ex)
        {
            switch (ex.Status)
            {
                case WebExceptionStatus.ReceiveFailure:
                    return new FTPClientException(FTPClientException.ErrorStatusType.ServerNotResponding, ex);

                case WebExceptionStatus.ProtocolError:
                    // A ProtocolError carries the server reply in ex.Response; it is cast to
                    // FtpWebResponse to read the reply code.
                    switch (((FtpWebResponse)ex.Response).StatusCode)
                    {
                        case FtpStatusCode.NotLoggedIn:
                            return new FTPClientException(FTPClientException.ErrorStatusType.InvalidLogin, ex);

                        case FtpStatusCode.ArgumentSyntaxError:
                            return new FTPClientException(FTPClientException.ErrorStatusType.DirectoryNotExists, ex);

                        case FtpStatusCode.ServiceNotAvailable:
                            return new FTPClientException(FTPClientException.ErrorStatusType.ConnectFailure, ex);

                        case FtpStatusCode.ActionNotTakenFileUnavailable:
                            return new FTPClientException(FTPClientException.ErrorStatusType.DistantFileNotAvailable, ex);

                        case FtpStatusCode.CantOpenData:
                            return new FTPClientException(FTPClientException.ErrorStatusType.ConnectFailure, ex);

                        default:
                            return new FTPClientException(FTPClientException.ErrorStatusType.UnknownError, ex);
                    }

                case WebExceptionStatus.ConnectFailure:
                    return new FTPClientException(FTPClientException.ErrorStatusType.ConnectFailure, ex);

                case WebExceptionStatus.ServerProtocolViolation:
                    return new FTPClientException(FTPClientException.ErrorStatusType.ConnectFailure, ex);

                case WebExceptionStatus.NameResolutionFailure:
                    return new FTPClientException(FTPClientException.ErrorStatusType.UnknownIP, ex);

                case WebExceptionStatus.Timeout:
                    return new FTPClientException(FTPClientException.ErrorStatusType.TimeOut, ex);

                default:
                    return new FTPClientException(FTPClientException.ErrorStatusType.UnknownError, ex);
            }
        }

        private string ExtractFileFTPPath(string URL, string Root)
        {
            char[] ForwardSlash = new char[] { '/' };
            Root = Root.Trim(ForwardSlash);

            string Path = URL.Substring("ftp://".Length);

            int FirstIndexOfForwardSlash = Path.IndexOfAny(ForwardSlash);

            Path = Path.Substring(FirstIndexOfForwardSlash + 1);

            // It will start from after removing #root.
            Path = Path.Remove(0, Root.Length);

            return Path;
        }

        #endregion
    }
}
