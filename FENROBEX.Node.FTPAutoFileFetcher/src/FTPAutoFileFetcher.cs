/*
 * Polls a device over FTP and downloads needed PQZip files one at a time into the local
 * Data\Incoming folder, recording each result in the node database. The base handler drives four
 * operations keyed by FileFetcherOperation. DoDownloadFile is the main one, and it requests itself
 * again after a fresh listing or a successful download, so files come back to back until none is
 * needed. Between cycles, GetNextFileAndDirectory advances a walk over the device's directories.
 * The walk is held in the _Currently* fields and _MostRecentDirectory, and DoClearCache,
 * ResetServiceStatus and an IP change reset it. Each cycle is gated by schedule days, a UTC time
 * window, free disk space and an incoming-folder size limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FENROBEX.Node.DAL;
using FENROBEX.Server.Common.Network.FTP;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Server.Common.PQZIP;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Server.Common.Node.FTPAutoFileFetcher;
using System.Diagnostics;
using FENROBEX.DAL;
using FENROBEX.Server.Common.Node.PQZIP;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.DAL.Database;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.DAL.Database;


namespace FENROBEX.Node.FTPAutoFileFetcher
{
    /// <summary>
    /// Automatically fetches pqzip files from device via FTP connection
    /// </summary>
    public class FTPAutoFileFetcher : BackgroundServiceHandler
    {
        /// <summary>
        /// The int value of each member is the operation id handed to the base handler through
        /// SetPeriodicOperation, Run, GetOpName and AutoGenerateHandlers, and each member has a
        /// private Do-prefixed method of the same name in this class. ComputePQZipDirectoryFileSize
        /// is 0 and the others follow as 1, 2 and 3, so reordering the members changes those ids.
        /// </summary>
        private enum FileFetcherOperation
        {
            /// <summary>
            /// Manually invoke Pqzip size computation on the incoming directory
            /// </summary>
            ComputePQZipDirectoryFileSize = 0,

            /// <summary>
            /// RunNotImmediatelly, Manually resets stored informations about pqzip files
            /// </summary>
            ResetPQZIPDirectories,

            /// <summary>
            /// RunNotImmediatelly, Clears ALL caches.
            /// </summary>
            ClearCache,

            /// <summary>
            /// Manually invoke File Download
            /// </summary>
            DownloadFile,
        }
        #region Constants

        /// <summary>
        /// Default period in seconds to check for new files on the device
        /// </summary>
        readonly TimeSpan DEFAULT_PERIODIC_TIME_TO_GET_FILE = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Maximum period in seconds allowed to be settable from user to check for new files in the device
        /// </summary>
        readonly TimeSpan MAXIMUM_PERIODIC_TIME_TO_GET_FILE = TimeSpan.FromMinutes(90);

        /// <summary>
        /// Period in seconds to compute the file size of the incoming file folder
        /// </summary>
        readonly TimeSpan PERIODIC_TIME_COMPUTE_PQZIP_DIRECTORY_SIZE = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Period in seconds to clear ALL cache  Server cache 
        /// </summary>
        readonly TimeSpan PERIODIC_TIME_TO_CLEAR_ALL_CACHE = TimeSpan.FromDays(1);


        /// <summary>
        /// Maximum ammount of times that the server will try to download one PQZip file
        /// </summary>
        private const int MAX_DOWNLOAD_ATTEMPTS = 5;

        /// <summary>
        /// Directory where pqzipfiles with in PQDM with incoming files are located
        /// </summary>
        private const string INCOMING_DIRECTORY_SUFIX = @"Data\Incoming";

        /// <summary>
        /// Minimum free space in MB for download activation
        /// </summary>
        private const int MINIMUM_FREE_SPACE_ON_DISK_FOR_DOWNLOAD_IN_MB = 100;


        private const string FTP_PREFIX = @"ftp://";



        #endregion

        #region Attributes
        /// <summary>
        /// DAL
        /// </summary>
        private readonly INodeDAL _DAL;

        /// <summary>
        /// Logger 
        /// </summary>
        private readonly SolsaVelLog _Logger;

        /// <summary>
        /// Root directory path
        /// </summary>
        private readonly string _DataRootDirectory;

        /// <summary>
        /// Base FTP client.
        /// Doesnt maintain any selected ftp operation between requests 
        /// </summary>
        private FTPClient _FTPClient;

        /// <summary>
        /// List that contains counters for file downloads with errors.
        /// This is used to relocate files that have maney download attemps
        /// </summary>
        private Dictionary<string, int> _FilesDownloadAttempts;

        /// <summary>
        /// Stores the current status of the service
        /// </summary>
        private FileFetcherStatus _FileFetcherCurrentStatus;

        /// <summary>
        /// Last connection result enum 
        /// </summary>
        private ConnectionResult _LastConnectionResult;

        /// <summary>
        /// Stopwatch to count the time since the last new file check on the device
        /// </summary>
        private Stopwatch _LastNewFilesCheckAttempt;

        /// <summary>
        /// The time stamp of the las new downloaded file
        /// </summary>
        private DateTime? _LastFileDownloadedTimeStamp;

        /// <summary>
        /// Stopwatch to count the time since the last successful connection to the device
        /// </summary>
        private Stopwatch _LastSuccessfulConnection;

        /// <summary>
        /// The time spent on the last file download
        /// </summary>
        private TimeSpan _LastFileDownloadedDuration;

        /// <summary>
        /// Last downloaded file
        /// </summary>
        private volatile string _LastDownloadedFile;

        /// <summary>
        /// Last downloaded file that phrd or ftpclient got damaged
        /// </summary>
        private volatile string _LastBadDownloadedFile;

        /// <summary>
        /// The file size of the incoming directory, this is stored so that the cache is computed once every X minutes and the service doesnt overwhelm the device
        /// </summary>
        private long _LastPQZIPDirectoryFileSize;

        /// <summary>
        /// Directory being used on the device during each download cycle.
        ///   - To clear the status of _CurrentlyUsedDirectory, set back to instance of PQZIPFileRecord("/",0,DateTime.MinValue,true)
        /// </summary>
        private PQZIPFileRecord _CurrentlyUsedDirectory;
        /// <summary>
        /// Flag to see if the currently used directory is the last directory from the device that contains files.
        /// Used to keep on getting files from the current directory until it is finished.
        /// 
        /// After reaching the last directory, it will be relocaated only when a new directory is created on the device
        /// </summary>
        private bool _IsCurrentlyUsedDirectoryLast;
        /// <summary>
        /// Reference of the most recent PQZip directory in the last cache acquisition
        /// </summary>
        private PQZIPFileRecord _MostRecentDirectory;
        /// <summary>
        /// Reference of the list that contains the files from the currently used directory.
        /// If it empties and contains no more directories or files, ir will mean that the download schedule is finished
        /// </summary>
        private PQZIPFileRecordCollection _CurrentlyUsedFileList;


        #endregion


        #region Constructors
        /// <summary>
        /// Bundles the constructor inputs. DAL, Logger and DataRootDirectory are copied into
        /// readonly fields, while PhysicalName is only used to build the service name passed to the
        /// base handler.
        /// </summary>
        public sealed class FTPAutoFileFetcherServiceArguments2
        {
            public INodeDAL DAL;
            public SolsaVelLog Logger;
            public string PhysicalName;
            /// <summary>
            /// Root that Data\Incoming is combined with, for both IncomingDirectory and
            /// FullIncomingDirectory.
            /// </summary>
            public string DataRootDirectory;
        }

        /// <summary>
        /// The base handler receives the service name and a 20 second wait between jobs. The
        /// DownloadFile period set in this body is only the 10 minute default: OnBeforeThreadStart
        /// and Configuration_eConfigChanged later replace it with the configured number of seconds.
        /// </summary>
        public FTPAutoFileFetcher(FTPAutoFileFetcherServiceArguments2 Args)
            : base(Args.PhysicalName + " - FTP Auto File Fetcher service",
                    TimeSpan.FromSeconds(20) /*Wait between jobs*/
                   )
        {

            if (Args == null) throw new ArgumentNullException("Args");


            this._DAL = Args.DAL;
            this._DataRootDirectory = Args.DataRootDirectory;

            ThreadPriority = System.Threading.ThreadPriority.AboveNormal;



            //Set Periodic Tasks
            SetPeriodicOperation((int)FileFetcherOperation.DownloadFile, this.DEFAULT_PERIODIC_TIME_TO_GET_FILE, false);
            // Size recomputation runs every 15 minutes. In between, DownloadFile adds each
            // download's growth to _LastPQZIPDirectoryFileSize, so the full-folder check works on
            // that running estimate.
            SetPeriodicOperation((int)FileFetcherOperation.ComputePQZipDirectoryFileSize, PERIODIC_TIME_COMPUTE_PQZIP_DIRECTORY_SIZE, false);
            // Once a day DoClearCache drops the FTP client cache and the whole walk state, so the
            // next cycle lists from the configured root again.
            SetPeriodicOperation((int)FileFetcherOperation.ClearCache, PERIODIC_TIME_TO_CLEAR_ALL_CACHE, false);

            this._Logger = Args.Logger;

            // One client instance serves every listing and download. Its cache is cleared on IP or
            // path changes, on listing or download errors, and by DoClearCache.
            this._FTPClient = new FTPClient();

            // The argument is only the initial capacity, not a limit. Entries leave the dictionary
            // when a file is marked invalid or is downloaded successfully.
            this._FilesDownloadAttempts = new Dictionary<string, int>(MAX_DOWNLOAD_ATTEMPTS);
            this._LastPQZIPDirectoryFileSize = 0;

            this._LastNewFilesCheckAttempt = new Stopwatch();
            this._LastSuccessfulConnection = new Stopwatch();

            // A record named "/" is the no-directory sentinel. While it is current,
            // GetNextFileAndDirectory lists the configured device path itself instead of appending
            // a directory name.
            this._CurrentlyUsedDirectory = new PQZIPFileRecord("/", 0, DateTime.MinValue, true);
            this._CurrentlyUsedFileList = null;
            this._MostRecentDirectory = null;
            // Starting as true means an empty first listing is not reported as a finished
            // directory. Only stepping into an older directory sets it to false.
            this._IsCurrentlyUsedDirectoryLast = true;

            //Bind to configuration change events so that we clear caches and re-set scheduled tasks
            _DAL.Configuration.eConfigChanged += Configuration_eConfigChanged;

        }

        /// <summary>
        /// Only two parameters are handled here. The other setters below request their own download
        /// right after writing configuration.
        /// </summary>
        void Configuration_eConfigChanged(FENROBEX.DAL.Database.Configuration Sender, string ConfigParam, string NewValue)
        {

            // The delay is read back in seconds through PeriodicTimeGetFile, so a stored 600
            // reschedules DownloadFile every 10 minutes. A download is also requested right away.
            if (ConfigParam == ConfigParams.FTPAUTOFETCHER_PREIODIC_DELAY.ToString())
            {
                this.SetPeriodicOperation((int)FileFetcherOperation.DownloadFile, TimeSpan.FromSeconds(this.PeriodicTimeGetFile), false);
                this.Run(FileFetcherOperation.DownloadFile);
            }

            // A new device address makes the cached listing, walk position and last-download
            // statistics stale, so all are dropped. Resetting the stopwatch makes
            // DurationFromLastSuccessfulConnection return TimeSpan.MaxValue until a connection to
            // the new address succeeds.
            if (ConfigParam == ConfigParams.DEVICE_FTP_IP.ToString())
            {
                this.ResetServiceStatus();
                this._FTPClient.ClearCache();
                this._LastSuccessfulConnection.Reset();
                this.Run(FileFetcherOperation.DownloadFile);
            }


        }


        #endregion


        #region Handler Config properties
        /// <summary>
        /// Value is in seconds. The setter only writes configuration; the period takes effect when
        /// Configuration_eConfigChanged sees this parameter or when OnBeforeThreadStart runs.
        /// </summary>
        public int PeriodicTimeGetFile
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<int>(ConfigParams.FTPAUTOFETCHER_PREIODIC_DELAY);
            }
            set
            {
                // The cap is 90 minutes, that is 5400 seconds: 5400 is accepted and 5401 throws.
                if (value > MAXIMUM_PERIODIC_TIME_TO_GET_FILE.TotalSeconds)
                {
                    throw new ArgumentNullException("PeriodicTimeGetFile can't be larger than " + MAXIMUM_PERIODIC_TIME_TO_GET_FILE);
                }
                _DAL.Configuration.SetConfiguration<int>(ConfigParams.FTPAUTOFETCHER_PREIODIC_DELAY, value);
            }
        }
        /// <summary>
        /// Local DB pqzip incoming directory size
        /// </summary>
        public int IncomingDirectorySizeLimitInMB
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<int>(ConfigParams.LOCAL_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB);
            }
            set
            {
                // Zero is accepted. With a zero limit, CheckIfPQZIPDirecotoryIsFull reports full
                // as soon as the incoming folder holds a single byte.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("The local directory file size limit cannot have a negative value");
                }
                _DAL.Configuration.SetConfiguration<int>(ConfigParams.LOCAL_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB, value);
            }
        }
        /// <summary>
        /// Device(FTP Server) IP as a network object
        /// </summary>
        public string DeviceIP
        {
            get
            {
                // A null or empty value makes CheckAndUpdateStatusBeforeGettingFiles stop every
                // cycle with Error_NoIP.
                return _DAL.Configuration.GetConfiguration<string>(ConfigParams.DEVICE_FTP_IP);
            }
        }
        /// <summary>
        /// Stored as an int and cast back on read, so any stored int converts, even one that is not
        /// a defined DownloadMode member.
        /// </summary>
        public DownloadMode FileDownloadMode
        {
            get
            {
                return (DownloadMode)_DAL.Configuration.GetConfiguration<int>(ConfigParams.FTPAUTOFETCHER_FILE_DOWNLOAD_MODE);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<int>(ConfigParams.FTPAUTOFETCHER_FILE_DOWNLOAD_MODE, value.GetHashCode());
                // Calls RemoveAllDirectories on the same PQZipDirectories store whose
                // GetUnfinishedDirectories answer filters the device listing in
                // GetNextFileAndDirectory. A download is then requested under the new mode.
                _DAL.PQZipDirectories.RemoveAllDirectories();
                this.Run(FileFetcherOperation.DownloadFile);

            }
        }
        public FTPProtocolMode FTPProtocol
        {
            get
            {
                // FTPS is stored as true in FTP_IS_SECURE_PROTOCOL and any other mode as false.
                return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.FTP_IS_SECURE_PROTOCOL) ? FTPProtocolMode.FTPS : FTPProtocolMode.FTP;
            }
            set
            {
                bool isSecure = (value == FTPProtocolMode.FTPS) ? true : false;
                _DAL.Configuration.SetConfiguration<bool>(ConfigParams.FTP_IS_SECURE_PROTOCOL, isSecure);
                this.Run(FileFetcherOperation.DownloadFile);
            }
        }

        public bool FTPKeepAlive
        {
            get
            {
                // Passed as the keep-alive argument to every List and Download call on the FTP
                // client.
                bool val = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.FTPAUTOFETCHER_KEEP_ALIVE_FTP_bool);
                return val;
            }
            set
            {
                _DAL.Configuration.SetConfiguration<bool>(ConfigParams.FTPAUTOFETCHER_KEEP_ALIVE_FTP_bool, value);
            }
        }
        /// <summary>
        /// PQZip files directory path on device
        /// </summary>
        public string DevicePQZIPDirectoryPath
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<string>(ConfigParams.DEVICE_PQZIP_DIRECTORIES_PATH);

            }
            set
            {
                _DAL.Configuration.SetConfiguration<string>(ConfigParams.DEVICE_PQZIP_DIRECTORIES_PATH, value);

                //Run force get
                this.Run(FileFetcherOperation.DownloadFile);
                // The client cache is dropped because cached listings belong to the previous
                // device path.
                this._FTPClient.ClearCache();
            }
        }
        /// <summary>
        /// UserName for FTP access on device
        /// </summary>
        public string DeviceUserName
        {
            get
            {
                // Credentials are read from configuration on every List and Download call, so a
                // change applies to the next request without a restart.
                return _DAL.Configuration.GetConfiguration<string>(ConfigParams.DEVICE_FETCH_PQZIPS_USERNAME);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<string>(ConfigParams.DEVICE_FETCH_PQZIPS_USERNAME, value);

                //Run force get
                this.Run(FileFetcherOperation.DownloadFile);
            }
        }
        /// <summary>
        /// Password for FTP access on device
        /// </summary>
        public string DevicePassword
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<string>(ConfigParams.DEVICE_FETCH_PQZIPS_PASSWORD);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<string>(ConfigParams.DEVICE_FETCH_PQZIPS_PASSWORD, value);

                //Run force get
                this.Run(FileFetcherOperation.DownloadFile);
            }
        }
        /// <summary>
        /// UserName for FTP administrator access on device
        /// </summary>
        public string FTPAdminUserName
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<string>(ConfigParams.DEVICE_UPDATE_USERNAME);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<string>(ConfigParams.DEVICE_UPDATE_USERNAME, value);
                //Run force get
                this.Run(FileFetcherOperation.DownloadFile);
            }
        }

        /// <summary>
        /// Password for FTP administrator access on device
        /// </summary>
        public string FTPAdminPassword
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<string>(ConfigParams.DEVICE_UPDATE_PASSWORD);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<string>(ConfigParams.DEVICE_UPDATE_PASSWORD, value);
                //Run force get
                this.Run(FileFetcherOperation.DownloadFile);
            }
        }
        public DownloadDirectionType DownloadDirection
        {
            get
            {
                // Configuration holds "ASC" or "DESC". Any other text logs a warning on every read
                // and is treated as OldestFirst.
                switch (_DAL.Configuration.GetConfiguration<string>(ConfigParams.FTPAUTOFETCHER_DOWNLOAD_DIRECTION))
                {
                    case "ASC":
                        return DownloadDirectionType.OldestFirst;
                    case "DESC":
                        return DownloadDirectionType.NewestFirst;
                    default:
                        this._Logger.Report(LogType.Warning, "Wrong download direction paramater value, must be ASC or DESC. Assuming ASC", SolsaVelLog.TagList(LogTag.System));
                        return DownloadDirectionType.OldestFirst;
                }
            }
            set
            {
                // Nothing is written when the value matches the current reading. A stored invalid
                // text reads as OldestFirst, so assigning OldestFirst leaves that text in place.
                if (value != this.DownloadDirection)
                {
                    switch (value)
                    {
                        case DownloadDirectionType.OldestFirst:
                            _DAL.Configuration.SetConfiguration<string>(ConfigParams.FTPAUTOFETCHER_DOWNLOAD_DIRECTION, "ASC");

                            break;
                        case DownloadDirectionType.NewestFirst:
                            _DAL.Configuration.SetConfiguration<string>(ConfigParams.FTPAUTOFETCHER_DOWNLOAD_DIRECTION, "DESC");

                            break;
                        default:
                            // Only the two defined directions are accepted; any other enum value
                            // throws NotSupportedException.
                            throw new NotSupportedException();
                    }
                }
            }
        }
        public bool DownloadTimeRange_IsLimited
        {
            get
            {
                // When true, listings are filtered by DownloadTimeRange_Start and
                // DownloadTimeRange_End. The LastConnectionResult setter also stores "no needed
                // files" as Successful_NoNeededFilesInTimeRange, which DoDownloadFile treats as
                // the end of a cycle.
                bool val = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.FTPAUTOFETCHER_LIMIT_DOWNLOAD_RANGE);
                return val;
            }
            set
            {
                if (value != this.DownloadTimeRange_IsLimited)
                {
                    _DAL.Configuration.SetConfiguration<bool>(ConfigParams.FTPAUTOFETCHER_LIMIT_DOWNLOAD_RANGE, value);
                    this.Run(FileFetcherOperation.DownloadFile);

                }
            }
        }
        public DateTime DownloadTimeRange_Start
        {
            get
            {
                long val = _DAL.Configuration.GetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_START_TS_FOR_PQZIP_FETHCING);
                // Stored as DateTime ticks. The rebuilt value has DateTimeKind.Unspecified, and a
                // stored 0 gives DateTime.MinValue.
                return new DateTime(val);
            }
        }
        public DateTime DownloadTimeRange_End
        {
            get
            {
                long val = _DAL.Configuration.GetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_END_TS_FOR_PQZIP_FETHCING);
                return new DateTime(val);
            }
        }

        public void SetDownloadTimeRange(DateTime StartTime, DateTime EndTime)
        {
            // Both ends are compared with the stored values. A call with identical values writes
            // nothing and requests no download.
            bool changedDownloadScheduleRange = (StartTime != DownloadTimeRange_Start) || (EndTime != DownloadTimeRange_End);

            if (changedDownloadScheduleRange)
            {
                _DAL.Configuration.SetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_START_TS_FOR_PQZIP_FETHCING, StartTime.Ticks);
                _DAL.Configuration.SetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_END_TS_FOR_PQZIP_FETHCING, EndTime.Ticks);
                _Logger.Report(LogType.Debug, "Clearing device folder skip list", SolsaVelLog.TagList(LogTag.FTPFetcher, LogTag.System, LogTag.Configuration));
                // The stored directory records are dropped before the download request, so the
                // next listing is filtered against the new range without earlier directory records
                // from the same store that GetUnfinishedDirectories is asked.
                _DAL.PQZipDirectories.RemoveAllDirectories();
                this.Run(FileFetcherOperation.DownloadFile);

            }
        }

        /// <summary>
        /// A UTC time of day stored as ticks. CheckIfTimeIsInActivateDownloadTimeInterval uses only
        /// its Hours and Minutes, so seconds and any whole days in the value are ignored.
        /// </summary>
        public TimeSpan ActivateDownload_TimeStart
        {
            get
            {
                long val = _DAL.Configuration.GetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_OPERATION_START_TIME);
                return new TimeSpan(val);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_OPERATION_START_TIME, value.Ticks);
                this.Run(FileFetcherOperation.DownloadFile);

            }
        }
        /// <summary>
        /// Paired with ActivateDownload_TimeStart. Equal start and end minutes mean the window
        /// never opens.
        /// </summary>
        public TimeSpan ActivateDownload_TimeEnd
        {
            get
            {
                long val = _DAL.Configuration.GetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_OPERATION_END_TIME);
                return new TimeSpan(val);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<long>(ConfigParams.FTPAUTOFETCHER_OPERATION_END_TIME, value.Ticks);
                this.Run(FileFetcherOperation.DownloadFile);

            }
        }

        /// <summary>
        /// Bit n enables the day whose DayOfWeek value is n: 0x01 is Sunday through 0x40 Saturday,
        /// so 0x3E enables Monday to Friday. Higher bits are ignored by the day check.
        /// </summary>
        private int ActivateDownload_DaysBits
        {
            get
            {
                return _DAL.Configuration.GetConfiguration<int>(ConfigParams.FTPAUTOFETCHER_OPERATION_DAYS);
            }
            set
            {
                _DAL.Configuration.SetConfiguration<int>(ConfigParams.FTPAUTOFETCHER_OPERATION_DAYS, value);
                this.Run(FileFetcherOperation.DownloadFile);

            }
        }


        /// <summary>
        /// Index i matches (DayOfWeek)i, so index 0 is Sunday and index 6 Saturday. The getter
        /// rebuilds the array from the stored bits on every read.
        /// </summary>
        public bool[] ActivateDownload_Days
        {
            get
            {
                bool[] rv = new bool[7];

                for (int i = 0; i < rv.Length; i++)
                {
                    rv[i] = CheckIfDateIsInActivateDownloadTimeInterval((DayOfWeek)i);
                }
                return rv;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("DownloadDaysArray");
                if (value.Length != 7) throw new ArgumentException("DownloadDaysArray size must be 7");
                int newVal = 0;
                int shifterVal = 1; //For the first bit , we just need to add, in follwing  bits we shifts

                // Element i sets bit i. For example {true,false,true,false,false,false,false}
                // gives 1 | 4 = 5, which enables Sunday and Tuesday.
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i])
                    {
                        newVal |= (shifterVal << i);
                    }
                }
                // Writing through ActivateDownload_DaysBits already requests a download, and the
                // next line requests another.
                this.ActivateDownload_DaysBits = newVal;

                this.Run(FileFetcherOperation.DownloadFile);

            }
        }
        #endregion

        #region Service stats properties
        /// <summary>
        ///  The space in bytes still available in the incoming folder
        /// </summary>

        public long AvailableSpaceOnIncomingFolder
        {
            get
            {
                // The MB limit is converted to bytes in long arithmetic. With a 500 MB limit and
                // 400,000,000 bytes recorded, 524,288,000 - 400,000,000 = 124,288,000 bytes
                // remain. A recorded size above the limit is reported as 0, not as a negative
                // number.
                long availableSpaceInByte = ((this.IncomingDirectorySizeLimitInMB * 1024L * 1024L) - this._LastPQZIPDirectoryFileSize);
                if (availableSpaceInByte < 0L)
                    availableSpaceInByte = 0;

                return availableSpaceInByte;
            }
        }

        /// <summary>
        /// The current status of the file fetcher
        /// </summary>
        public FileFetcherStatus FileFetcherCurrentStatus
        {
            get { return _FileFetcherCurrentStatus; }
        }

        /// <summary>
        /// The result of last connection operation
        /// </summary>
        public ConnectionResult LastConnectionResult
        {
            get { return _LastConnectionResult; }
            private set
            {
                // Success kinds restart the _LastSuccessfulConnection stopwatch. Code that assigns
                // _LastConnectionResult directly, as CheckAndUpdateStatusBeforeGettingFiles and
                // one branch of GetNextFileAndDirectory do, bypasses this.
                switch (value)
                {
                    case ConnectionResult.Successful:
                    case ConnectionResult.Successful_FileWasDownloaded:
                        _LastSuccessfulConnection.Reset(); _LastSuccessfulConnection.Start();
                        _LastConnectionResult = value;
                        break;

                    // Both "no needed files" kinds collapse to the one matching the current range
                    // setting. With the range limited, Successful_NoNeededFiles is stored as
                    // Successful_NoNeededFilesInTimeRange; without it, the reverse happens.
                    case ConnectionResult.Successful_NoNeededFiles:
                    case ConnectionResult.Successful_NoNeededFilesInTimeRange:
                        _LastConnectionResult = (DownloadTimeRange_IsLimited ? ConnectionResult.Successful_NoNeededFilesInTimeRange : ConnectionResult.Successful_NoNeededFiles
                                               );
                        _LastSuccessfulConnection.Reset();
                        _LastSuccessfulConnection.Start();

                        break;

                    // Error kinds are stored as given and leave the stopwatch running, so
                    // DurationFromLastSuccessfulConnection keeps counting from the last success.
                    default:
                        _LastConnectionResult = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Time span since pqzip downloaded file and now.
        /// Returns null if there is no info
        /// </summary>
        public TimeSpan? DurationFromLastNewFileDownload
        {
            get
            {
                // Both sides are UTC. The timestamp is set only after a downloaded file is
                // recorded in the database, and ResetServiceStatus clears it.
                return (_LastFileDownloadedTimeStamp == null) ? (TimeSpan?)null : (DateTime.UtcNow - _LastFileDownloadedTimeStamp.Value);
            }
        }


        /// <summary>
        /// Time span since last new file check
        /// </summary>
        public TimeSpan DurationFromLastNewFilesCheckAttempt
        {
            get
            {
                // Stopwatch.Reset also stops the watch. After ResetServiceStatus this returns
                // TimeSpan.MaxValue until the next cycle passes the pre-checks and restarts it.
                return _LastNewFilesCheckAttempt.IsRunning ? _LastNewFilesCheckAttempt.Elapsed : TimeSpan.MaxValue;
            }
        }

        /// <summary>
        /// The time elapsed since the last successful connection to the device
        /// </summary>
        public TimeSpan DurationFromLastSuccessfulConnection
        {
            get
            {
                // TimeSpan.MaxValue is returned when no connection has succeeded since start-up or
                // since the device IP last changed.
                return _LastSuccessfulConnection.IsRunning ? _LastSuccessfulConnection.Elapsed : TimeSpan.MaxValue;
            }
        }

        /// <summary>
        /// Last file being downloaded
        /// </summary>
        public TimeSpan? LastFileDownloadedDuration { get; private set; }

        /// <summary>
        /// Estimated time for the next "CheckForFilesOnDevice"
        /// Null if service is not running
        /// </summary>
        public TimeSpan? EstimatedTimeForNextNewFileCheck
        {
            get
            {
                // Delegates to the base handler's estimate for the DownloadFile operation id.
                return this.GetEstimatedTimeForNextPeriodicOperationExecution((int)FileFetcherOperation.DownloadFile);
            }
        }

        /// <summary>
        /// Time left until the next download activation
        /// </summary>
        public TimeSpan? EstimatedTimeLeftForNextDownloadSchedule
        {
            // Returns null when today is enabled and the current UTC time is inside the window.
            // Otherwise it finds the next enabled day and adds ActivateDownload_TimeStart to that
            // day's midnight. Example: Wednesday 10:00 UTC, window 08:00 to 09:00, only Monday and
            // Wednesday enabled. The forward scan over Thursday to Saturday finds nothing and the
            // wrap scan finds Monday (1), so daysToAdd = 1 + 7 - 3 = 5 and the result is 4 days 22
            // hours.
            get
            {
                TimeSpan? rv = null;

                //Check if today is within the range
                DateTime dateTimeUTCNow = DateTime.UtcNow;

                // Today's bit is set, so the only question is whether the window opens later today
                // or on a later day.
                if (this.CheckIfDateIsInActivateDownloadTimeInterval(dateTimeUTCNow.DayOfWeek) == true)
                {
                    //OK so it rounds up today,so we just need to check time of day

                    if (this.CheckIfCurrentTimeIsInActivateDownloadTimeInterval() == false)
                    {
                        //Then we fit the hole today

                        if (ActivateDownload_TimeStart > dateTimeUTCNow.TimeOfDay)
                        {
                            // Start is still ahead today. For example, at 06:30 with a start of
                            // 08:00 this gives 1 hour 30 minutes.
                            rv = this.ActivateDownload_TimeStart - dateTimeUTCNow.TimeOfDay; //Should be today 
                        }
                        else
                        {
                            //View if tomorrow or other days fit in the range flags
                            int daysToAdd = 0;
                            bool found = false;

                            // Scans only the days after today, up to Saturday.
                            // ActivateDownload_Days is rebuilt from configuration on each access
                            // inside these loops.
                            for (int weekDay = (int)dateTimeUTCNow.DayOfWeek + 1; weekDay < this.ActivateDownload_Days.Length; weekDay++) //We check today in the end
                            {
                                if (this.ActivateDownload_Days[weekDay])
                                {
                                    daysToAdd = weekDay - (int)dateTimeUTCNow.DayOfWeek;
                                    found = true;
                                    break;
                                }
                            }

                            if (found == false)
                            {
                                // The wrap-around scan starts at Sunday and can land on today
                                // itself, giving a date exactly 7 days ahead. With only Wednesday
                                // enabled: 3 + 7 - 3 = 7.
                                for (int weekDay = 0; weekDay < this.ActivateDownload_Days.Length; weekDay++)
                                {
                                    if (ActivateDownload_Days[weekDay])
                                    {
                                        daysToAdd = weekDay + 7 - (int)dateTimeUTCNow.DayOfWeek;
                                        break;
                                    }
                                }
                            }

                            // DateTime(year, month, day) truncates to midnight with
                            // DateTimeKind.Unspecified. Subtracting the UTC now compares ticks
                            // only, so the difference is still the plain clock gap.
                            DateTime wantedDate = dateTimeUTCNow.AddDays(daysToAdd);
                            //Fill the day part to zero
                            DateTime wantedDayTimeStart = new DateTime(wantedDate.Year, wantedDate.Month, wantedDate.Day);
                            //ADD the scheduled time
                            wantedDayTimeStart = wantedDayTimeStart.Add(this.ActivateDownload_TimeStart);

                            rv = wantedDayTimeStart - dateTimeUTCNow;

                        }
                    }
                    //else leave in  null state
                }
                else
                {
                    // Today is not enabled, so the same two scans run without the later-today
                    // check. If no day bit is set at all, both scans find nothing, daysToAdd stays
                    // 0, and the result is today's start time minus now.
                    int daysToAdd = 0;
                    bool found = false;

                    for (int weekDay = (int)dateTimeUTCNow.DayOfWeek + 1; weekDay < this.ActivateDownload_Days.Length; weekDay++) //We check today in the end
                    {
                        if (this.ActivateDownload_Days[weekDay])
                        {
                            daysToAdd = weekDay - (int)dateTimeUTCNow.DayOfWeek;
                            found = true;
                            break;
                        }
                    }

                    if (found == false)
                    {
                        for (int weekDay = 0; weekDay < this.ActivateDownload_Days.Length; weekDay++)
                        {
                            if (ActivateDownload_Days[weekDay])
                            {
                                daysToAdd = weekDay + 7 - (int)dateTimeUTCNow.DayOfWeek;
                                break;
                            }
                        }
                    }

                    DateTime wantedDate = dateTimeUTCNow.AddDays(daysToAdd);
                    //Fill the day part to zero
                    DateTime wantedDayTimeStart = new DateTime(wantedDate.Year, wantedDate.Month, wantedDate.Day);
                    //ADD the scheduled time
                    wantedDayTimeStart = wantedDayTimeStart.Add(this.ActivateDownload_TimeStart);

                    rv = wantedDayTimeStart - dateTimeUTCNow;
                }
                return rv;
            }
        }

        public string IncomingDirectory
        {
            get
            {
                // Same value as the private FullIncomingDirectory: _DataRootDirectory combined
                // with Data\Incoming.
                return Path.Combine(_DataRootDirectory, INCOMING_DIRECTORY_SUFIX);
            }
        }

        /// <summary>
        /// Holds the device file name only while DownloadFile is inside its FTP call; the finally
        /// block there resets it to null.
        /// </summary>
        public string FileBeingDownloaded { get; private set; }

        public double FileBeingDownloadedComplitionPercentage
        {
            get
            {
                if (this._FTPClient == null)
                    return 0;
                // Reads the shared client's progress for the transfer in flight.
                return this._FTPClient.CurrentDownloadPercentage;
            }
        }


        public string LastDownloadedFile { get; private set; }

        public string LastBadDownloadedFile { get; private set; }

        public double DownloadPerformance
        {
            get
            {
                // Comes straight from the shared FTP client, which performs both listings and
                // downloads.
                return this._FTPClient.AvarageTransferRate;
            }

        }
        #endregion

        #region Service commands
        /// <summary>
        /// Requests one download cycle. DoDownloadFile itself requests further cycles while files
        /// keep arriving.
        /// </summary>
        public void GetFile()
        { Run(FileFetcherOperation.DownloadFile); }
        public void Refresh()
        {
            // The client cache is cleared here directly. Size recomputation, a download and the
            // full walk-state clear are then requested, in that order.
            this._FTPClient.ClearCache();
            this.Run(FileFetcherOperation.ComputePQZipDirectoryFileSize);
            this.Run(FileFetcherOperation.DownloadFile);
            this.Run(FileFetcherOperation.ClearCache);
        }
        public void ResetPQZIPDirectories()
        {
            // Requested in the order walk-state clear, directory record removal, download, so the
            // next listing runs without earlier walk state or directory records.
            _FTPClient.ClearCache();
            this.Run(FileFetcherOperation.ClearCache);
            this.Run(FileFetcherOperation.ResetPQZIPDirectories);
            this.Run(FileFetcherOperation.DownloadFile);
        }
        #endregion

        #region Operations

        #region Initial operations checks
        /// <summary>
        /// Checks run in a fixed order, and the first failure sets _FileFetcherCurrentStatus and
        /// returns false: database, device IP, schedule, free disk space, incoming folder size.
        /// Only the first two also set the connection result to Unavailable. They write the field
        /// directly, so the success stopwatch is not touched.
        /// </summary>
        private bool CheckAndUpdateStatusBeforeGettingFiles()
        {
            if (_DAL.CheckDatabaseConnection() == false)
            {
                this._FileFetcherCurrentStatus = FileFetcherStatus.Error_DatabaseError;
                this._LastConnectionResult = ConnectionResult.Unavailable;
                _Logger.Report(LogType.Error, "DAL is not online. Files will not be downloaded.", SolsaVelLog.TagList(LogTag.System));
                return false;
            }

            if (string.IsNullOrEmpty(this.DeviceIP))
            {
                this._FileFetcherCurrentStatus = FileFetcherStatus.Error_NoIP;
                this._LastConnectionResult = ConnectionResult.Unavailable;
                _Logger.Report(LogType.Error, "No Device IP is defined. Files will not be downloaded.", SolsaVelLog.TagList(LogTag.System));
                return false;
            }


            //Here we do not check for service paused cause it can be run forced
            if (CheckIfCurrentTimeIsInActivateDownloadTimeInterval() == false)
            {
                // Being outside the schedule is an idle state, not an error, so it is not logged
                // and the connection result is left as it was.
                this._FileFetcherCurrentStatus = FileFetcherStatus.Idle_OutOfSchdual;
                return false;
            }

            if (CheckIfThereIsEnoughFreeSpace() == false)
            {
                this._FileFetcherCurrentStatus = FileFetcherStatus.Error_NotEnoughDiskSpace;
                _Logger.Report(LogType.Error, "Not enough disk space. Files will not be downloaded.", SolsaVelLog.TagList(LogTag.System));
                return false;
            }

            if (CheckIfPQZIPDirecotoryIsFull() == true)
            {
                this._FileFetcherCurrentStatus = FileFetcherStatus.Error_IncomingDirectoryIsFull;
                _Logger.Report(LogType.Error, "Incoming directory is full. Files will not be downloaded.", SolsaVelLog.TagList(LogTag.System));
                // The stored size only grows between recomputations, so a recompute is requested
                // here. Once files are taken out of the folder, a later cycle can pass this check.
                this.Run(FileFetcherOperation.ComputePQZipDirectoryFileSize); //Recompute
                return false;
            }

            return true;
        }
        #endregion

        #region Main download operation
        /// <summary>
        /// One cycle runs pre-checks, picks the next file or directory step, downloads at most one
        /// file, then decides whether to request another cycle at once. Listing, database and
        /// download failures arrive as exceptions that clear the FTP client cache and reset the
        /// walk through ResetServiceStatus. The finally block returns the status to Idle for every
        /// exit after the pre-checks.
        /// </summary>
        private void DoDownloadFile()
        {
            this._FileFetcherCurrentStatus = FileFetcherStatus.GetFile_PreperingScanProcedure;

            // This return comes before the try block, so the status set by the failing check stays
            // visible instead of being replaced by Idle.
            if (CheckAndUpdateStatusBeforeGettingFiles() == false)
                return;

            try
            {

                // The check-attempt stopwatch restarts only when the pre-checks pass.
                this._LastNewFilesCheckAttempt.Reset();
                this._LastNewFilesCheckAttempt.Start();

                this._FileFetcherCurrentStatus = FileFetcherStatus.GetFile_GettingDirectoriesInfo;

                // The service status is checked before listing, before downloading and after
                // downloading. A stop therefore returns between steps without starting new FTP
                // work.
                if (this.ServiceStatus != BackgroundServiceHandler.BackgroundServiceStatus.Running)
                {
                    this._Logger.Report(LogType.Debug, "Canceling File download due to service stop.", SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                    return;
                }

                //Initialize variables
                PQZIPFileRecord fileToDownload = null;
                PQZIPFileRecord directoryToDownload = null;
                bool directoryFinished = false;

                this.GetNextFileAndDirectory(out fileToDownload, out directoryToDownload, out directoryFinished);
                // A finished directory is marked TRANSFERED in the database and the walk restarts
                // from the root sentinel. No file is downloaded in this cycle, and another cycle
                // is requested at once.
                if (directoryFinished && directoryToDownload != null)
                {
                    //RESET
                    this._CurrentlyUsedDirectory = new PQZIPFileRecord("/", 0, DateTime.MinValue, true);
                    //It did not download anything but the cache got reset due to a new directory finished
                    this._Logger.Report(LogType.Info, "Done with directory " + directoryToDownload.Name, SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                    _DAL.PQZipDirectories.UpdateDirectoryInfo(directoryToDownload.Name, PQZIPDirectoryStatus.TRANSFERED);
                    Run(FileFetcherOperation.DownloadFile);
                    return;
                }


                //Last connection results that do not have a file or past checks should just stop and return
                if (this._LastConnectionResult == ConnectionResult.Successful_NoNeededFilesInTimeRange)
                    return;

                // This is the result left by GetNextFileAndDirectory. When the cached list still
                // held files, no listing was made, so the value is whatever the previous cycle
                // left, such as Successful_FileWasDownloaded. A fresh listing sets Successful,
                // which requests another cycle and still falls through to the file check.
                if (this._LastConnectionResult == ConnectionResult.Successful)
                    Run(FileFetcherOperation.DownloadFile);

                // With the range limited, "no needed files" is stored as the InTimeRange kind and
                // already returned above; without it, it returns here. Either way no extra cycle
                // is requested, and the next attempt comes from the periodic schedule.
                if (this._LastConnectionResult == ConnectionResult.Successful_NoNeededFiles)
                    return;


                // No file, and no "nothing needed" result, means GetNextFileAndDirectory only
                // moved to another directory. Another cycle is requested to list it.
                if (fileToDownload == null)
                {
                    //No avaiable files
                    Run(FileFetcherOperation.DownloadFile);
                    return;
                }

                if (this.ServiceStatus != BackgroundServiceHandler.BackgroundServiceStatus.Running)
                {
                    this._Logger.Report(LogType.Debug, "Canceling File download due to service stop.", SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                    return;
                }

                this._FileFetcherCurrentStatus = FileFetcherStatus.GetFile_DownloadingFile;

                try
                {
                    this.DownloadFile(directoryToDownload, fileToDownload);
                }
                catch (Exception ex)
                {
                    // Logged and rethrown so the outer catch clears the FTP cache and resets the
                    // walk.
                    _Logger.Report(LogType.Error, "File " + fileToDownload.Name + " could not be downloaded.", SolsaVelLog.TagList(LogTag.System, LogTag.Database), ex);
                    throw;
                }

                // Only Successful_FileWasDownloaded requests the next cycle. A rename failure
                // inside DownloadFile leaves Error_CantWriteFile, so the cycle ends there.
                if (this.ServiceStatus != BackgroundServiceHandler.BackgroundServiceStatus.Running)
                {
                    this._Logger.Report(LogType.Debug, "Canceling File download due to service stop.", SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                    return;
                }
                //Force next file check
                if (this._LastConnectionResult == ConnectionResult.Successful_FileWasDownloaded) 
                    Run(FileFetcherOperation.DownloadFile);
                
                
                //Otherwise exit and program will be ran normaly


            }
            catch (Exception)
            {
                // Every exception from the cycle is swallowed here after the reset. The failure
                // shows only through the logs and LastConnectionResult.
                this._FTPClient.ClearCache();
                this.ResetServiceStatus();
            }
            finally
            {
                this._FileFetcherCurrentStatus = FileFetcherStatus.Idle;

            }


        }
        #endregion

        #region Sub operation controls
        /// <summary>
        /// Sums the lengths of the files directly in the incoming folder. Subfolders are not
        /// counted, because GetFiles() with no arguments lists the top level only. A missing folder
        /// or any failure while listing sets the size to 0, which lets the full-folder check pass
        /// until the next recompute.
        /// </summary>
        private void DoComputePQZipDirectoryFileSize()
        {
            try
            {
                if (Directory.Exists(FullIncomingDirectory) == false)
                {
                    this._LastPQZIPDirectoryFileSize = 0;
                    return;
                }

                //Retrieve files 
                DirectoryInfo dirInfo = new DirectoryInfo(FullIncomingDirectory);
                FileInfo[] files = dirInfo.GetFiles();

                long tempTotalSize = 0;
                for (int i = 0; i < files.Length; i++)
                {
                    try
                    {
                        // A file can vanish between the listing and this read. The existence check
                        // and the FileNotFoundException catch both skip such files instead of
                        // failing the whole sum.
                        if (File.Exists(files[i].FullName) == false)
                            continue;

                        tempTotalSize += files[i].Length;

                    }
                    catch (FileNotFoundException)
                    {
                        //Skip it, probably erased from another party while we were doing this operation
                    }
                }

                // The fresh total replaces any increments DownloadFile added since the last
                // recompute.
                this._LastPQZIPDirectoryFileSize = tempTotalSize;
            }
            catch
            {
                this._LastPQZIPDirectoryFileSize = 0;
            }
        }
        /// <summary>
        /// Drops the FTP client cache and every piece of walk state, including _MostRecentDirectory
        /// and the last-directory flag, which ResetServiceStatus leaves alone. The next
        /// GetNextFileAndDirectory call lists the configured root as if starting fresh.
        /// </summary>
        private void DoClearCache()
        {
            _FTPClient.ClearCache();
            this._CurrentlyUsedFileList = null;
            this._CurrentlyUsedDirectory = new PQZIPFileRecord("/", 0, DateTime.MinValue, true);
            // Reset to true so an empty listing right after the clear is not reported as a
            // finished directory.
            this._IsCurrentlyUsedDirectoryLast = true;
            this._MostRecentDirectory = null;
        }
        private void DoResetPQZIPDirectories()
        {
            _DAL.PQZipDirectories.RemoveAllDirectories();
        }

        #endregion

        #region New oepration controls
        /// <summary>
        /// Gets the next file to be downloaded.Also, sets the tru value flag if a directory was finished
        /// </summary>
        /// <param name="DirectoryFinished">If a directory was finished</param>
        /// <param name="NextFile">File record that needs to have downlaod done</param>
        /// <param name="NextDirectory">Directory record that will enn have the "finshed" status toggeled.</param>
        private void GetNextFileAndDirectory(out PQZIPFileRecord NextFile,out PQZIPFileRecord NextDirectory, out bool DirectoryFinished)
        {
            // All three outputs start empty, so every early return that assigns nothing means
            // there is nothing to do. A new listing is made only when there is no cached list or
            // it has no files left. Otherwise the cached list is reused and only re-filtered
            // against the database further down.
            DirectoryFinished = false;
            NextFile = null;
            NextDirectory = null;


            HashSet<string> unfinishedDirs = null;
            // Directories stay in the list after its files run out, so FileCount == 0 is what
            // triggers a new listing of _CurrentlyUsedDirectory. By then that may be a directory
            // chosen at the end of the previous call.
            if (this._CurrentlyUsedFileList == null || this._CurrentlyUsedFileList.FileCount == 0)
            {
                //New list started
                
                string targetDir = String.Empty;
                
                //Get DIRECTORIES FROM SERVER Used if "/" is being used AND SERVER is the one with pqzip files,meaning we need to step one folder for the selected version.
                if (this._CurrentlyUsedDirectory.Name == "/")
                {
                    // The root sentinel lists the configured path itself. In the branch below, the
                    // directory name is appended straight after the path with no separator added
                    // here, unlike GetNeededFilesInDirectory, which inserts one.
                    targetDir = FTP_PREFIX + DeviceIP+ DevicePQZIPDirectoryPath;
                    
                }
                else
                {
                    targetDir = FTP_PREFIX + DeviceIP + DevicePQZIPDirectoryPath + this._CurrentlyUsedDirectory.Name;

                }
                
                try
                {
                    this._Logger.Report(LogType.Debug, "Listing Directory " + this._CurrentlyUsedDirectory.Name + " on " + this.DeviceIP, SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher));

                    // The cache flag is false, so the client may answer from its cache. A fresh
                    // listing depends on DoClearCache and the other ClearCache calls.
                    this._CurrentlyUsedFileList = this._FTPClient.List(this.DeviceUserName, this.DevicePassword, targetDir, DevicePQZIPDirectoryPath, false, this.FTPKeepAlive);

                    // Setting Successful through the property restarts the success stopwatch, and
                    // DoDownloadFile treats this result as a reason to request another cycle.
                    this.LastConnectionResult = ConnectionResult.Successful ;
                }
                catch (FTPClient.FTPClientException ex)
                {
                    this._Logger.Report(LogType.Error, "FTPClientException was thrown while listing directories Exception : " + ex.Message, SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher), ex);
                    // The specific FTP error is recorded first. It is then replaced by a generic
                    // exception, which DoDownloadFile's outer catch handles by clearing the cache
                    // and resetting the walk.
                    this.SetLastConnectionResult(ex);

                    throw new Exception("Error listing directories");
                }
                catch (Exception ex)
                {
                    this._Logger.Report(LogType.Error, "Unknown Exception was thrown while listing directories: " + ex.Message, SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher), ex);
                    this.LastConnectionResult = ConnectionResult.Error_UnknownError;
                    throw new Exception("Error listing directories");
                }

                //Get last FTP directory
                this._CurrentlyUsedFileList.ExtractDirectoryWithLargestIndex();
                
                
                //Check for nothing 1
                if (this._CurrentlyUsedFileList.DirectoryCount == 0 && this._CurrentlyUsedFileList.FileCount == 0)
                {
                    // No files and no other directories remain after the extraction, yet a
                    // highest-index directory is set. The walk moves into that directory and
                    // reports it as NextDirectory, then continues through the filters below
                    // without choosing a file.
                    if (this._CurrentlyUsedFileList.DirectoryWithHighestIndex != null)
                    {
                        NextDirectory = this._CurrentlyUsedFileList.DirectoryWithHighestIndex;
                        this._CurrentlyUsedDirectory = NextDirectory;
                    }
                    else
                    {
                        /*No elements available, do nothng*/
                        this._Logger.Report(LogType.Debug, "No directories on device.", SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher));
                        // The device shows nothing at all. If the walk had stepped into an older
                        // directory, that directory is returned as finished so DoDownloadFile can
                        // mark it TRANSFERED.
                        this.LastConnectionResult = ConnectionResult.Successful_NoNeededFiles;
                        if (this._IsCurrentlyUsedDirectoryLast == false)
                        {
                            DirectoryFinished = true;
                            NextDirectory = this._CurrentlyUsedDirectory;
                        }
                            
                        // Only the FTP client cache is cleared here. The empty cached list stays,
                        // and its zero file count forces a new listing on the next call.
                        _FTPClient.ClearCache();
                        return;
                    }
                }
                //Filter by date 
                if (DownloadTimeRange_IsLimited == true)
                {
                    // The margin widens only the start of the range, scaled to the range length. A
                    // 6 hour range gets 15 minutes, so 08:00 to 14:00 keeps items from 07:45.
                    TimeSpan safeMargin = GetFileStartSafeMargin(DownloadTimeRange_End - DownloadTimeRange_Start);

                    this._Logger.Report(LogType.Debug, "Modified start time to include a safe margin of " + safeMargin.TotalMinutes.ToString() + " minutes.", SolsaVelLog.TagList(LogTag.System, LogTag.Database));

                    // Files and directories are filtered with the same widened start and the
                    // unchanged end.
                    this._CurrentlyUsedFileList.RemoveFileByDate(DownloadTimeRange_Start - safeMargin, DownloadTimeRange_End);
                    this._CurrentlyUsedFileList.RemoveDirectoryByDate(DownloadTimeRange_Start - safeMargin, DownloadTimeRange_End);
                }
                //Check for nothing2
                if (this._CurrentlyUsedFileList.DirectoryCount == 0 && this._CurrentlyUsedFileList.FileCount == 0 && this._CurrentlyUsedFileList.DirectoryWithHighestIndex == null)
                {
                    /*No elements available, do nothng*/
                    LastConnectionResult = ConnectionResult.Successful_NoNeededFiles;
                    this._Logger.Report(LogType.Debug, "No new directories on " + DeviceIP + " in specified time span.", SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher));
                    // If the walk was in an older directory, that directory is reported finished
                    // and the walk returns to the root sentinel. If the walk was on the newest
                    // directory, nothing is marked finished.
                    if (this._IsCurrentlyUsedDirectoryLast == false)
                    {

                        NextDirectory = this._CurrentlyUsedDirectory;
                        DirectoryFinished = true;
                        this._CurrentlyUsedDirectory = new PQZIPFileRecord("/", 0, DateTime.MinValue, true);
                    }
                    // The full walk state is cleared here, unlike the first empty case, which
                    // clears only the FTP client cache.
                    this.DoClearCache();                        
                    return;
                }

                //Check ig service went off,
                if (this.ServiceStatus != BackgroundServiceHandler.BackgroundServiceStatus.Running)
                {
                    NextFile = null;
                    NextDirectory = null;
                    this._Logger.Report(LogType.Debug, "Canceling File download due to service stop.", SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                    return;
                }
                //Filter directories by database
                unfinishedDirs = this._DAL.PQZipDirectories.GetUnfinishedDirectories(this._CurrentlyUsedFileList.DirectoryHashSetCache);
                // Only directories named in the GetUnfinishedDirectories answer survive. The query
                // is given the directory names from the listing.
                this._CurrentlyUsedFileList.RemoveAllDirectoriesExcept(unfinishedDirs);


                //Check for nothing
                if (this._CurrentlyUsedFileList.DirectoryCount == 0 && this._CurrentlyUsedFileList.FileCount == 0 && this._CurrentlyUsedFileList.DirectoryWithHighestIndex == null)
                {
                    /*No elements available, do nothng*/
                    LastConnectionResult = ConnectionResult.Successful_NoNeededFiles;
                    this._Logger.Report(LogType.Debug, "No new directories on device.", SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher));
                    // A named current directory is returned as NextDirectory, but
                    // DirectoryFinished is set only when it was not the last directory.
                    // DoDownloadFile marks a directory TRANSFERED only when both are set.
                    if (this._CurrentlyUsedDirectory.Name != "/")
                    {
                        NextDirectory = this._CurrentlyUsedDirectory;
                        if (this._IsCurrentlyUsedDirectoryLast == false)
                        {
                            DirectoryFinished = true;
                        }

                    }

                    this.DoClearCache();
                    return;

                }
            }
            //Lets start select which file or directory should be promted to download

            PQZIPFileRecordCollection reducedList = this._CurrentlyUsedFileList;

            // Captured from the first call that reaches here with it null, and kept until
            // DoClearCache nulls it. Later listings of subdirectories do not replace it.
            if (this._MostRecentDirectory == null)
                this._MostRecentDirectory = this._CurrentlyUsedFileList.DirectoryWithHighestIndex;
            //Check to see if i should remove the unavaiable files



                if (reducedList.FileCount > 0)
                {
                    try
                    {
                        // reducedList is the same object as _CurrentlyUsedFileList, so removing
                        // files here shrinks the cached list itself. This runs on every call,
                        // including reuse of a cached list without a new listing, so the database
                        // answer is applied again after each download.
                        var needed = _DAL.PQZipFiles.GetNeededFiles(reducedList.FileNameHashSet);

                        //Clear to the minumum requirement
                        reducedList.RemoveAllFilesExcept(needed);
                    }
                    catch (FENROBEX.Node.DAL.Database.PQZipFiles.GetNeededFilesException ex)
                    {
                        this._Logger.Report(LogType.Error, "Exception was thrown while getting needed files from database.", SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher), ex);
                        this._FileFetcherCurrentStatus = FileFetcherStatus.Error_DatabaseError;
                        // The database failure becomes a generic exception, which DoDownloadFile's
                        // outer catch handles.
                        throw new Exception("Database error");

                    }
                }


            //PRIMARYVERIFICATION CAUSE WE USE RECURSIVELY AFTER DIRECTORIES

                if (reducedList == null || reducedList.FileCount == 0)
                {
                    //No more files , lets use only directories now


                    if (this._CurrentlyUsedFileList.OldestDirectory != null)
                    {
                        // With no files left, the walk moves between directories instead of
                        // choosing a file. If the oldest remaining directory is not the newest one
                        // captured in _MostRecentDirectory, the walk enters it. When it also
                        // differs from the current highest-index directory, the walk flags itself
                        // as not on the last directory, so emptying it later reports it finished.
                        if (this._CurrentlyUsedFileList.OldestDirectory.Name != this._MostRecentDirectory.Name)
                        {
                            if (this._CurrentlyUsedFileList.DirectoryWithHighestIndex != null)
                            {
                                if (this._CurrentlyUsedFileList.OldestDirectory.Name != this._CurrentlyUsedFileList.DirectoryWithHighestIndex.Name)
                                {
                                    this._CurrentlyUsedDirectory = this._CurrentlyUsedFileList.OldestDirectory;
                                    this._IsCurrentlyUsedDirectoryLast = false;
                                }
                                else
                                {
                                    this._CurrentlyUsedDirectory = this._CurrentlyUsedFileList.OldestDirectory;
                                }
                            }
                        }
                        else
                        {
                            // The oldest remaining directory is the newest one captured, so the
                            // walk moves to the highest-index directory and flags itself as on the
                            // last directory.
                            if (this._CurrentlyUsedFileList.OldestDirectory.Name == this._MostRecentDirectory.Name)
                            {
                                this._CurrentlyUsedDirectory = this._CurrentlyUsedFileList.DirectoryWithHighestIndex;
                                this._IsCurrentlyUsedDirectoryLast = true;
                            }
                            else
                            {
                                this._CurrentlyUsedDirectory = this._CurrentlyUsedFileList.OldestDirectory;
                            }
                        }
                    }
                    else
                    {

                        // No older directories remain, so the walk enters the highest-index
                        // directory without changing the last-directory flag.
                        if (this._CurrentlyUsedFileList.DirectoryWithHighestIndex != null)
                        {
                            this._CurrentlyUsedDirectory = this._CurrentlyUsedFileList.DirectoryWithHighestIndex;
                        }
                        else
                        {
                            //No directory wiith highest index.Most probably is a weird directry , with no inverted date
                            if (this._CurrentlyUsedFileList.DirectoryWithHighestIndex == null)
                            {
                                //Check if even  use cache is turned on
                                if (this._IsCurrentlyUsedDirectoryLast == false)
                                {
                                    // No directory of either kind is left. An older directory the
                                    // walk was in is reported finished, and the walk restarts from
                                    // the root.
                                    NextDirectory = this._CurrentlyUsedDirectory;
                                    DirectoryFinished = true;

                                    //RESET
                                    this._CurrentlyUsedDirectory = new PQZIPFileRecord("/", 0, DateTime.MinValue, true);
                                    this.DoClearCache();
                                    return;
                                }
                                else
                                {
                                    //may be a weird file directory in the middle of the operation , that repeated on the devices , and we already deleted
                                    this._LastConnectionResult = ConnectionResult.Successful_NoNeededFiles;
                                    this.DoClearCache();
                                    return;

                                }
                            }

                        }



                    }

                }
                else
                {

                    // Files remain, so the oldest one is chosen together with the directory the
                    // walk is in. At the root sentinel that directory is the "/" record itself.
                    NextDirectory = this._CurrentlyUsedDirectory;

                    //Based on directory , we select the target file
                    NextFile = reducedList.OldestFile;


                }

        }
        
        
        
        /// <summary>
        /// Internal method that Connects to ftp and acquires the needed files
        /// </summary>
        /// <returns>FTPclientFile containing file info</returns>
        private PQZIPFileRecordCollection GetNeededFilesInDirectory(PQZIPFileRecord TargetDiretory, out bool DirectoryFinished)
        {
            // Lists one device directory, or the configured path itself when TargetDiretory is
            // null. It then keeps only files inside the download range that the database returns
            // as needed. A listing with no files is returned as is, before any filtering.
            PQZIPFileRecordCollection rv = null;
            DirectoryFinished = false;

            string targetDir = string.Empty;

            //Get DIRECTORIES FROM SERVER Used if "/" is being used AND SERVER is the one with pqzip files,meaning we need to step one folder for the selected version.
            if (TargetDiretory == null)
            {
                //PRECCESSING 1st (earliest) DIRECTORY
                targetDir = FTP_PREFIX + DeviceIP + DevicePQZIPDirectoryPath + @"/";
            }
            else
            {
                // A slash is inserted between the path and the directory name, and another is
                // appended when listing.
                targetDir = FTP_PREFIX + DeviceIP + DevicePQZIPDirectoryPath + @"/" + TargetDiretory.Name;
            }


            try
            {
                bool clearFTPCache = false;

                //We dont need to clear the cache if it will query the next directory which is the same value as the 
                if (this._CurrentlyUsedDirectory.Name != "/")
                {
                    // The client cache is bypassed only when a named directory is current and the
                    // target differs from it. At the root sentinel, or for the same directory,
                    // cached data may be used.
                    if (this._CurrentlyUsedDirectory.Name == TargetDiretory.Name)
                    {
                        clearFTPCache = false;
                    }
                    else
                    {
                        //A new directory
                        clearFTPCache = true;
                    }

                }


                if (clearFTPCache)
                {
                    string message = @"Cache suppressed. Target directory {0} does not exist in cache.";
                    message = string.Format(message, TargetDiretory.Name);

                    this._Logger.Report(LogType.Debug, message, SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher));
                }
                else
                {
                    string message = @"Cache used. Target directory {0} exists in cache.";
                    if (TargetDiretory == null)
                    {
                        message = string.Format(message, "//");
                    }
                    else
                    {
                        message = string.Format(message, TargetDiretory.Name);
                    }

                    this._Logger.Report(LogType.Debug, message, SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher));
                }

                //Get Files From Server
                rv = this._FTPClient.List(this.DeviceUserName, this.DevicePassword, targetDir + @"/", DevicePQZIPDirectoryPath, clearFTPCache, this.FTPKeepAlive);
                                                                    
                this.LastConnectionResult = ConnectionResult.Successful;


            }
            catch (FTPClient.FTPClientException ex)
            {
                this._Logger.Report(LogType.Error, "Exception was thrown while listing files.", SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher), ex);

                if (ex.ErrorStatus == FTPClient.FTPClientException.ErrorStatusType.CacheMissMatchDetected_NotFinished || ex.ErrorStatus == FTPClient.FTPClientException.ErrorStatusType.CacheMissMatchDetected_Finished)
                {
                    // A cache mismatch reported by the client clears its cache before the error is
                    // recorded, so the next listing starts fresh.
                    this._FTPClient.ClearCache();
                }
                this.SetLastConnectionResult(ex);

                throw ex;
            }

            //Now that we have DB and remote entires, lets remove from remote what is already on DB
            //In case there is nothing left, return empty
            if (rv.FileCount == 0)
            {
                return rv;
            }


            // No safe margin is applied to the start here, unlike the directory walk in
            // GetNextFileAndDirectory.
            if (DownloadTimeRange_IsLimited == true)
            {
                //Remove all files from file list that are out of the provided range
                rv.RemoveFileByDate(DownloadTimeRange_Start, DownloadTimeRange_End);
            }

            //Get from DB
            try
            {
                var temp = _DAL.PQZipFiles.GetNeededFiles(rv.FileNameHashSet);
                rv.RemoveAllFilesExcept(temp);
            }
            catch (FENROBEX.Node.DAL.Database.PQZipFiles.GetNeededFilesException ex)
            {
                this._Logger.Report(LogType.Error, "Exception was thrown while getting needed files from database.", SolsaVelLog.TagList(LogTag.System, LogTag.FTPFetcher), ex);
                this._FileFetcherCurrentStatus = FileFetcherStatus.Error_DatabaseError;
                throw new Exception("Database error");


            }


            //Return those files
            return rv;




        }

        /// <summary>
        /// Four bands with inclusive upper bounds: up to 10 minutes gives 1 minute, up to 3 hours
        /// gives 5 minutes, up to 12 hours gives 15 minutes, and anything longer gives 30 minutes.
        /// Exactly 3 hours gets 5 minutes, while 3 hours 1 minute gets 15. A negative range, with
        /// the end before the start, falls in the first band.
        /// </summary>
        private TimeSpan GetFileStartSafeMargin(TimeSpan timeRange)
        {
            if (timeRange <= TimeSpan.FromMinutes(10))
            {
                return TimeSpan.FromMinutes(1);
            }
            else if (timeRange > TimeSpan.FromMinutes(10) && timeRange <= TimeSpan.FromHours(3))
            {
                return TimeSpan.FromMinutes(5);
            }
            else if (timeRange > TimeSpan.FromHours(3) && timeRange <= TimeSpan.FromHours(12))
            {
                return TimeSpan.FromMinutes(15);
            }
            else
            {
                return TimeSpan.FromMinutes(30);
            }
        }

        /// <summary>
        /// Downloads one file into the incoming folder, renames the client's temporary file to its
        /// final name, and records the file as downloaded. On an FTP failure it maps the error to a
        /// connection result, updates the per-file failure counter and rethrows. The size of the
        /// _Downloading file before and after the call shows how many bytes the attempt added. That
        /// figure feeds the folder size estimate and also tells whether a failed attempt made
        /// progress.
        /// </summary>
        private void DownloadFile(PQZIPFileRecord DirectoryRecord, PQZIPFileRecord FileToDownload)
        {

            //Check incoming directory
            if (Directory.Exists(FullIncomingDirectory) == false)
            {
                // Throwing here lets DoDownloadFile's outer catch reset the walk. This class never
                // creates the folder.
                this._Logger.Report(LogType.Error, "Incoming directory does not exists.", SolsaVelLog.TagList(LogTag.System));
                this._FileFetcherCurrentStatus = FileFetcherStatus.Error_IncomingDirectoryNotExist;
                throw new Exception("Incoming directory does not exists");
            }


            string destFileName = null;
            string tempFileName = null;
            long tempFileSize = 0;
            // Partial-file name for this download, checked before and after the transfer.
            string tempFile = Path.Combine(FullIncomingDirectory, FileToDownload.Name + "_Downloading");
            long oldTempFileSize = 0;

            if (File.Exists(tempFile) == true)
            {
                // Size left by an earlier interrupted attempt. OnBeforeThreadStart deletes files
                // matching *.PQZip_Downloading at start-up, so after a restart a name ending in
                // .PQZip starts from 0 here.
                oldTempFileSize = new FileInfo(tempFile).Length;
            }
            else
            {
                oldTempFileSize = 0;
            }

            string path = FTP_PREFIX + DeviceIP + DevicePQZIPDirectoryPath;

            try
            {
                this._FileFetcherCurrentStatus = FileFetcherStatus.GetFile_DownloadingFile;

                this.FileBeingDownloaded = FileToDownload.Name;
                this._Logger.Report(LogType.Debug, "Downloading file " + FileToDownload + " From Device " + this.DeviceIP, SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                //Must pass the whole path for the file download

                this._FTPClient.Download(this.DeviceUserName, this.DevicePassword, path, DirectoryRecord, FileToDownload, this.FTPKeepAlive, this.FullIncomingDirectory, out destFileName, out tempFileName);

                this._Logger.Report(LogType.Info, "File " + FileToDownload + " was downloaded from device " + this.DeviceIP, SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                this._LastDownloadedFile = FileToDownload.Name;
            }
            catch (FTPClient.FTPClientException ex)
            {
                this._Logger.Report(LogType.Error, "Error downloading file " + FileToDownload + " From Device " + this.DeviceIP, SolsaVelLog.TagList(LogTag.System, LogTag.Database), ex);

                // The general mapping runs first, and the switch below overrides it for the kinds
                // it handles. Cache mismatch, verification and transfer failures keep the mapped
                // result.
                this.SetLastConnectionResult(ex);

                switch (ex.ErrorStatus)
                {
                    case FTPClient.FTPClientException.ErrorStatusType.CacheMissMatchDetected_NotFinished:
                    case FTPClient.FTPClientException.ErrorStatusType.CacheMissMatchDetected_Finished:
                    case FTPClient.FTPClientException.ErrorStatusType.VerificationError:
                        // A cache mismatch or failed verification drops the FTP cache and the
                        // whole walk, so the next cycle lists the device again from the root.
                        this.DoClearCache();
                        break;
                    case FTPClient.FTPClientException.ErrorStatusType.FileTransferationFailure:

                        // Counter trace when the partial file does not grow: failures one to five
                        // leave the count at 1, 2, 3, 4 and 5. The sixth failure finds 5 >=
                        // MAX_DOWNLOAD_ATTEMPTS, records the file as FILE_INVALID in the database
                        // and drops its counter.
                        this._LastBadDownloadedFile = FileToDownload.Name;
                        //Legacy file counter
                        if (this._FilesDownloadAttempts.ContainsKey(FileToDownload.Name) == true)
                        {
                            if (this._FilesDownloadAttempts[FileToDownload.Name] >= MAX_DOWNLOAD_ATTEMPTS)
                            {
                                // Recorded with the same directory name and creation date fields
                                // that a successful download writes.
                                PQZIPFileInfo fileInfo = new PQZIPFileInfo(FileToDownload.Name);
                                fileInfo.Status = PQZIPFileStatus.FILE_INVALID;
                                fileInfo.FileDirectory = DirectoryRecord.Name;
                                fileInfo.CreationDate = FileToDownload.CreationDate;

                                this._DAL.PQZipFiles.UpdateFileInfo(fileInfo);

                                this._FilesDownloadAttempts.Remove(FileToDownload.Name);
                            }
                            else
                            {
                                if (File.Exists(tempFile) == true)
                                {
                                    tempFileSize = new FileInfo(tempFile).Length;
                                }
                                // Progress is judged against the size seen before this attempt. A
                                // failed attempt that still added bytes resets the count to 1, so
                                // a link that keeps adding bytes never reaches the limit.
                                if (tempFileSize > oldTempFileSize)
                                {
                                    this._FilesDownloadAttempts[FileToDownload.Name] = 1;
                                }
                                else
                                {
                                    this._FilesDownloadAttempts[FileToDownload.Name] += 1;
                                }
                            }

                        }
                        else
                        {
                            this._FilesDownloadAttempts.Add(FileToDownload.Name, 1);
                        }

                        break;

                    case FTPClient.FTPClientException.ErrorStatusType.ConnectFailure:
                        // Connection and local-disk failures override the mapped result. The
                        // counter above applies only to transfer failures.
                        this.LastConnectionResult = ConnectionResult.Error_NoConnection;
                        break;
                    case FTPClient.FTPClientException.ErrorStatusType.ErrorWritingToLocalFile:
                    case FTPClient.FTPClientException.ErrorStatusType.LocalFileAccessDenied:
                    case FTPClient.FTPClientException.ErrorStatusType.NotEnoughLocalDiskSpace:
                        this.LastConnectionResult = ConnectionResult.Error_CantWriteFile;
                        break;
                    case FTPClient.FTPClientException.ErrorStatusType.InvalidLogin:
                        this.LastConnectionResult = ConnectionResult.Error_InvalidLogin;
                        break;

                    default:
                        this.LastConnectionResult = ConnectionResult.Error_NoConnection;
                        break;
                }
                // Rethrown so DoDownloadFile logs it and resets the walk.
                throw;
            }
            catch (Exception)
            {
                // Every non-FTP error is reported as Error_NoConnection.
                this.LastConnectionResult = ConnectionResult.Error_NoConnection;

                throw;
            }
            finally
            {
                this.FileBeingDownloaded = null;
                // Taken in finally, so the duration of a failed attempt is stored too.
                this._LastFileDownloadedDuration = _FTPClient.LastOperationDuration;
            }

            // A stop during the transfer returns here before the database record is written, so
            // the file is not recorded as downloaded.
            if (this.ServiceStatus != BackgroundServiceHandler.BackgroundServiceStatus.Running)
            {
                this._Logger.Report(LogType.Debug, "Canceling File download due to service stop.", SolsaVelLog.TagList(LogTag.System, LogTag.Database));
                return;
            }
            // Adds only the bytes this attempt added. For example, 3 MB before and 10 MB after
            // adds 7 MB, which keeps the estimate close until the next full recompute.
            if (File.Exists(tempFile) == true)
            {
                tempFileSize = new FileInfo(tempFile).Length;

                this._LastPQZIPDirectoryFileSize += (tempFileSize - oldTempFileSize);
            }


            // A success clears any earlier failure count for the file.
            if (this._FilesDownloadAttempts.ContainsKey(FileToDownload.Name) == true)
            {
                this._FilesDownloadAttempts.Remove(FileToDownload.Name);
            }

            //Set status as downloaded
            PQZIPFileInfo file = new PQZIPFileInfo(FileToDownload.Name);
            file.Status = PQZIPFileStatus.DownloadSuccessfully;
            file.FileDirectory = DirectoryRecord.Name;
            file.CreationDate = FileToDownload.CreationDate;
            file.DownloadDate = DateTime.UtcNow;

            // The database record is written after the rename. If the rename fails, the file is
            // not recorded as DOWNLOADED and is fetched again.

            if (!string.IsNullOrEmpty(tempFileName))
            {
                try
                {
                    // The client reports a temporary name and a final name. The move happens only
                    // when the temporary file exists, and an empty temporary name skips the rename
                    // entirely.
                    string tempFileNamePath = Path.Combine(this.FullIncomingDirectory, tempFileName);

                    if (File.Exists(tempFileNamePath) == true)
                    {
                        File.Move(tempFileNamePath, Path.Combine(this.FullIncomingDirectory, destFileName));
                    }
                }
                catch (Exception)
                {
                    this._Logger.Report(LogType.Error, "Error renaming downloaded file " + FileToDownload, new List<LogTag> { LogTag.System, LogTag.Database });
                    // Error_CantWriteFile replaces any earlier success result, so DoDownloadFile
                    // does not request another cycle right away.
                    this.LastConnectionResult = ConnectionResult.Error_CantWriteFile;

                    //Remove the file cause it not movable
                    try
                    {
                        this._Logger.Report(LogType.Debug, "Deleting File " + FileToDownload, new List<LogTag> { LogTag.System, LogTag.Database });
                        // The unmovable file is deleted so it is not left under its temporary
                        // name. A failed delete is only logged.
                        File.Delete(Path.Combine(this.FullIncomingDirectory, tempFileName));
                    }
                    catch
                    {
                        this._Logger.Report(LogType.Error, "Error deleting File " + FileToDownload, new List<LogTag> { LogTag.System, LogTag.Database });
                    }

                    return;

                }
            }


            // Reached only after a successful rename, or when there was nothing to rename.
            this._DAL.PQZipFiles.UpdateFileInfo(file);

            this._LastFileDownloadedTimeStamp = DateTime.UtcNow;

            // This result is what makes DoDownloadFile request the next cycle immediately.
            this.LastConnectionResult = ConnectionResult.Successful_FileWasDownloaded;


        }
        #endregion

        #region Status, FileMovment
        /// <summary>
        /// Maps the client's error kind to a ConnectionResult through the property setter.
        /// InvalidLogin, InternalError, AccessDeniedOnSecureChannel, OnInitialization and
        /// FileTransferationFailure all become Error_InvalidLogin. Both cache mismatch kinds share
        /// one value, and unlisted kinds become Error_UnknownError.
        /// </summary>
        private void SetLastConnectionResult(FTPClient.FTPClientException ex)
        {
            switch (ex.ErrorStatus)
            {
                case FTPClient.FTPClientException.ErrorStatusType.InvalidLogin:
                    this.LastConnectionResult = ConnectionResult.Error_InvalidLogin;
                    break;
                case FTPClient.FTPClientException.ErrorStatusType.InternalError:
                    this.LastConnectionResult = ConnectionResult.Error_InvalidLogin;
                    break;
                case FTPClient.FTPClientException.ErrorStatusType.AccessDeniedOnSecureChannel:
                    this.LastConnectionResult = ConnectionResult.Error_InvalidLogin;
                    break;
                case FTPClient.FTPClientException.ErrorStatusType.OnInitialization:
                    this.LastConnectionResult = ConnectionResult.Error_InvalidLogin;
                    break;
                case FTPClient.FTPClientException.ErrorStatusType.FileTransferationFailure:
                    this.LastConnectionResult = ConnectionResult.Error_InvalidLogin;
                    break;
                case FTPClient.FTPClientException.ErrorStatusType.DirectoryNotExists:
                    this.LastConnectionResult = ConnectionResult.Error_ListDirectoryFailed;
                    break;


                case FTPClient.FTPClientException.ErrorStatusType.CacheMissMatchDetected_Finished:
                    this.LastConnectionResult = ConnectionResult.FAILED_DEVICE_CACHE_CHANGED_DETAILS_WITHOUT_FINISHING;
                    break;
                case FTPClient.FTPClientException.ErrorStatusType.CacheMissMatchDetected_NotFinished:
                    this.LastConnectionResult = ConnectionResult.FAILED_DEVICE_CACHE_CHANGED_DETAILS_WITHOUT_FINISHING;
                    break;
                case FTPClient.FTPClientException.ErrorStatusType.ServerNotResponding:
                    this.LastConnectionResult = ConnectionResult.Error_Timeout;
                    break;
                    
                default:
                    this.LastConnectionResult = ConnectionResult.Error_UnknownError;
                    break;
            }
        }
        private string FullIncomingDirectory
        {
            get
            {
                // Used for every local file operation in this class.
                return Path.Combine(this._DataRootDirectory, FTPAutoFileFetcher.INCOMING_DIRECTORY_SUFIX);
            }
        }
        /// <summary>
        /// Clears the download statistics and the cached listing, and returns the walk to the root
        /// sentinel. _MostRecentDirectory, _IsCurrentlyUsedDirectoryLast and the failure counters
        /// are left as they are. The FTP client cache is cleared by the callers, not here.
        /// </summary>
        private void ResetServiceStatus()
        {
            this._FileFetcherCurrentStatus = FileFetcherStatus.Idle;
            _LastNewFilesCheckAttempt.Reset();

            _LastFileDownloadedTimeStamp = null;
            _LastFileDownloadedDuration = TimeSpan.Zero;
            _LastDownloadedFile = null;

            FileBeingDownloaded = null;


            this._CurrentlyUsedFileList = null;
            this._CurrentlyUsedDirectory = new PQZIPFileRecord("/", 0, DateTime.MinValue, true);

        }
        #endregion
        #region Auxiliar methods
        private bool CheckIfPQZIPDirecotoryIsFull()
        {
            // The comparison is strictly greater than, so a folder exactly at the limit is not
            // full. With a 100 MB limit, 104,857,600 bytes passes and 104,857,601 counts as full.
            if (_LastPQZIPDirectoryFileSize > (1024L * 1024L * IncomingDirectorySizeLimitInMB))
            {
                return true;
            }

            return false;
        }

        private bool CheckIfThereIsEnoughFreeSpace()
        {
            //Verify if there is enough free space where incoming folder is located
            DriveInfo driveInfo = new DriveInfo(this.FullIncomingDirectory);

            if (driveInfo.AvailableFreeSpace < ( MINIMUM_FREE_SPACE_ON_DISK_FOR_DOWNLOAD_IN_MB * 1048576))
            {
                return false;
            }

            return true;
        }

        private bool CheckIfCurrentTimeIsInActivateDownloadTimeInterval()
        {

            try
            {

                // Day and time are each read from DateTime.UtcNow, so the schedule is in UTC. Any
                // exception counts as inside the schedule, so a broken setting does not stop
                // downloads.
                if (this.CheckIfDateIsInActivateDownloadTimeInterval(DateTime.UtcNow.DayOfWeek) && this.CheckIfTimeIsInActivateDownloadTimeInterval(DateTime.UtcNow))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                this._Logger.Report(LogType.Error, "Exception while checking time and day", new List<LogTag> { LogTag.System });
                //Default is on
                return true;
            }

        }

        private bool CheckIfDateIsInActivateDownloadTimeInterval(DayOfWeek Day)
        {
            int daysBits = this.ActivateDownload_DaysBits;
            // Bits follow the layout described at ActivateDownload_DaysBits. A value outside the
            // seven days returns false.
            switch (Day)
            {
                case DayOfWeek.Sunday:
                    return ((daysBits & 0x01) > 0);
                case DayOfWeek.Monday:
                    return ((daysBits & 0x02) > 0);
                case DayOfWeek.Tuesday:
                    return ((daysBits & 0x04) > 0);
                case DayOfWeek.Wednesday:
                    return ((daysBits & 0x08) > 0);
                case DayOfWeek.Thursday:
                    return ((daysBits & 0x10) > 0);
                case DayOfWeek.Friday:
                    return ((daysBits & 0x20) > 0);
                case DayOfWeek.Saturday:
                    return ((daysBits & 0x40) > 0);
                default:
                    return false;
            }
        }

        private bool CheckIfTimeIsInActivateDownloadTimeInterval(DateTime TimeUTC)
        {
            try
            {
                // Compares minutes of the day and ignores seconds, and equal start and end never
                // match. Start before end is an inclusive same-day window: 08:00 to 17:00 matches
                // 08:00 and 17:00 but not 17:01. Start after end wraps past midnight: 22:00 to
                // 06:00 matches 23:30 and 03:00 but not 12:00. An exception counts as inside.
                TimeSpan startTime = this.ActivateDownload_TimeStart;
                TimeSpan endTime = this.ActivateDownload_TimeEnd;
                DateTime selectedTime = TimeUTC;
                int startTimeMinutes = startTime.Hours * 60 + startTime.Minutes;
                int endTimeMinutes = endTime.Hours * 60 + endTime.Minutes;

                int selectedTimeMinutes = selectedTime.Hour * 60 + selectedTime.Minute;

                if (startTimeMinutes == endTimeMinutes)
                {
                    return false;
                }
                else if (startTimeMinutes < endTimeMinutes && startTimeMinutes <= selectedTimeMinutes && endTimeMinutes >= selectedTimeMinutes)
                {
                    return true;
                }
                else if (startTimeMinutes > endTimeMinutes)
                {
                    if (startTimeMinutes <= selectedTimeMinutes || endTimeMinutes >= selectedTimeMinutes)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {

                _Logger.Report(LogType.Error, "Exception checking time", new List<LogTag> { LogTag.System });
                //Default is on
            }

            return true;
        }
        #endregion

        #endregion
        #region Background service handler

        protected override void OnBeforeThreadStart()
        {

            //Delete ReaderWrite File
            try
            {
                // Before the worker thread starts, leftover partial downloads are deleted so
                // DownloadFile's growth measurement starts from nothing. A size recomputation is
                // then requested, and the DownloadFile period switches from the constructor's 10
                // minute default to the configured seconds.
                if (Directory.Exists(this.FullIncomingDirectory) == true)
                {
                    // Only files ending in .PQZip_Downloading are removed. Each failed delete is
                    // logged and the loop continues with the rest.
                    string[] readerWriteFiles = Directory.GetFiles(FullIncomingDirectory, "*.PQZip_Downloading");
                    if (readerWriteFiles.Length > 0)
                    {
                        this._Logger.Report(LogType.Info, "Deleting all '*.PQZip_Downloading' files", new List<LogTag> { LogTag.System });
                        for (int i = 0; i < readerWriteFiles.Length; i++)
                        {
                            try
                            {
                                File.Delete(readerWriteFiles[i]);
                            }
                            catch (Exception ex)
                            {
                                this._Logger.Report(LogType.Error, "Could not delete file: " + Path.GetFileName(readerWriteFiles[i]), new List<LogTag> { LogTag.System }, ex);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                this._Logger.Report(LogType.Error, "Could not delete remaining files", new List<LogTag> { LogTag.System }, ex);            
            }

            //Ensure computation before starting running service corrextly
            this.Run(FileFetcherOperation.ComputePQZipDirectoryFileSize);
            this.SetPeriodicOperation((int)FileFetcherOperation.DownloadFile, TimeSpan.FromSeconds(this.PeriodicTimeGetFile), false);

        }

        protected override void OnStatusChanged(FENROBEX.Server.Common.Threading.BackgroundServiceHandler.BackgroundServiceStatus NewStatus, FENROBEX.Server.Common.Threading.BackgroundServiceHandler.BackgroundServiceStatus OldStatus)
        {
            // Any status change, in either direction, requests a size recomputation and a
            // download. DoDownloadFile returns before any FTP work when the service is not
            // Running.
            Run(FileFetcherOperation.ComputePQZipDirectoryFileSize);
            Run(FileFetcherOperation.DownloadFile);

        }

        protected override void OnException(int Op, Exception ex)
        {
            // Only the operation name is logged; the exception object is not passed to the logger.
            string opName = GetOpName(Op, typeof(FileFetcherOperation));

            _Logger.Report(LogType.Error, "FTP Auto File Fetcher could not execute operation " + opName, SolsaVelLog.TagList(LogTag.System));
            return;
        }

        private void Run(FileFetcherOperation Op)
        {
            try
            {
                // Wraps the base Run so a failure to request an operation is logged and never
                // reaches callers such as the property setters or the configuration event handler.
                base.Run((int)Op);
                return;
            }
            catch (Exception ex)
            {
                _Logger.Report(LogType.Error, "Could not run operation: " + Op.ToString(), SolsaVelLog.TagList(LogTag.System), ex);

            }

        }

        protected override BackgroundServiceHandler.HandlersCollection GetHandlers()
        {
            // The base handler is given the FileFetcherOperation type to build its handler table
            // from.
            return base.AutoGenerateHandlers(typeof(FileFetcherOperation));
        }

        #endregion
    }
}
