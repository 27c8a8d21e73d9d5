using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.DAL;
using FENROBEX.Node.MathTools;
using FENROBEX.PQZIP;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Node.DataCoordinator;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Logger;
namespace FENROBEX.Node.DataCoordinator
{
    public partial class DataCoordinator : BackgroundServiceHandler
    {
        // may be changed to setting value
        private const string LOCAL_PQZIP_DIRECTORY_SUFFIX = @"Data\Incoming";
        private const string LOCAL_PQZIP_BACKUP_DIRECTORY = @"Data\Backup";
        private const string LOCAL_PQZIP_BAD_FILES_DIRECTORY = @"Data\BadFiles";
        /// <summary>
        /// This is a percentage, on a 0–100 scale.
        /// </summary>
        private const int CLEANUP_PERCENTAGE_THRESHOLD_FOR_BACKUP_DIRECTORY = 95;
        private const int MAX_NUMBER_OF_ATTEMPTS_FOR_FILE_PARSING = 3;
        private const string RECALC_ALL_PARAMETERS = "[ALL_PARAMETERS]";
        private const int NUMBER_OF_INSERTED_FILES_UNTILL_REINDEX = 100;
        private const int NUMBER_OF_INSERTED_RECALCS_UNTILL_REINDEX = 1500;
        private const int NUMBER_OF_RECORDS_TO_PROCESS_AT_ONCE = 100;
        private const int NUMBER_OF_RECORDS_TO_RECALC_AT_ONCE = 150;
        private const double DATA_SIZE_TO_TRUNCATE_MARGIN = 25;
        /// <summary>
        /// This is a fraction rather than a percentage: 0.01 is 1%.
        /// </summary>
        private const double DATA_SIZE_PERCENT_CHUNK_TO_TRUNCATE = 0.01;
        private const double MAX_SECONDS_FOR_TWO_MERGED_PQBINARIES = 62;
        private const int MAX_TICKS_DIFFRENT_FO_FOLLOW_PQBINARIES = 250;
        private const int DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE = 128;
        private const int NUMBER_OF_BINARIES_TO_DELETE_RECALAC_RECORDS = 100;

        private readonly TimeSpan PERIODIC_TIME_PROCESS_FILE = TimeSpan.FromMinutes(5);
        private readonly TimeSpan PERIODIC_TIME_RECLAC_SUMMARIES = TimeSpan.FromMinutes(5);
        private readonly TimeSpan PERIODIC_TIME_DELETE_DATA = TimeSpan.FromMinutes(15);
        private readonly TimeSpan PERIODIC_TIME_DELETE_OLD_FILES_FROM_BACKUP_DIRECTORY = TimeSpan.FromMinutes(10);
        private readonly TimeSpan PERIODIC_TIME_COMPUTE_PQZIP_DIRECTORY_FILE_SIZE = TimeSpan.FromMinutes(10);
        private readonly TimeSpan PERIODIC_TIME_COMPUTE_BAD_FILE_DIRECTORY_FILE_SIZE = TimeSpan.FromMinutes(10);
        private readonly TimeSpan PERIODIC_TIME_COMPUTE_BACKUP_FIRECTORY_FILE_SIZE = TimeSpan.FromMinutes(30);
        private readonly TimeSpan PERIODIC_TIME_TRUNCATE_DATA = TimeSpan.FromMinutes(30);
        private readonly TimeSpan DATA_TIME_THRESHOLD_TO_TRUNCATE = TimeSpan.FromHours(12);
        private readonly TimeSpan DATA_TIME_CHUNK_TO_TRUNCATE = TimeSpan.FromHours(12);

        /// <summary>
        /// Ten minutes is 6,000,000,000 ticks, since one tick is 100 ns.
        /// </summary>
        private readonly long TEN_MINUTES_IN_TICKS = TimeSpan.FromMinutes(10).Ticks;
        private readonly long TWO_HOURS_IN_TICKS = TimeSpan.FromHours(2).Ticks;
        /// <summary>
        /// Ten milliseconds is 100,000 ticks.
        /// </summary>
        private readonly long BINARY_RQUEST_MARGIN = TimeSpan.FromMilliseconds(10).Ticks;

        public double FileProcessingPercentage = 0;

        private readonly INodeDAL _DAL;
        private readonly SolsaVelLog _Logger;
        private readonly string _DataRootDirectory;
        private FileSystemWatcher _FolderWatcher;
        private object _SyncFolderWatcher = new object();
        private readonly TimeSpan _Summary2BinDuration;
        private readonly TimeSpan _Summary3BinDuration;
        private readonly TimeSpan _Summary2HarmonicsBinDuration;
        private readonly TimeSpan _Summary3HarmonicsBinDuration;
        private DataCoordinatorStatus _DataCoordinatorCurrentStatus;
        private LastError _LastError;
        private long? _LastPQZIPDirectoryFileSize;
        private long? _LastBackupDirectoryFileSize;
        private long? _LastBadPQZipDirectoryFileSize;
        public DataCoordinatorPerformance _Performance;
        /// <summary>
        /// This is keyed by file path and counts parse attempts, checked against
        /// MAX_NUMBER_OF_ATTEMPTS_FOR_FILE_PARSING.
        /// </summary>
        private Dictionary<string, int> _PQZIPParsingAttempts;
        private Dictionary<EventCode, object> _SupportedEventsToExport;

        #region Delete Data

        private DateTime _DeleteData_Start;
        private DateTime _DeleteData_End;
        private bool _DeleteData_IsSet;

        #endregion Delete Data

        #region SwitchPhases

        private DateTime _SwitchPhases_Start;
        private DateTime _SwitchPhases_End;
        private BinaryParameter _SourceParam;
        private BinaryParameter _DestParam;
        private bool _SwitchPhases_IsSet;

        #endregion SwitchPhases

        #region UpdateFactorValues

        private DateTime _UpdateFactorValues_Start;
        private DateTime _UpdateFactorValues_End;
        /// <summary>
        /// This maps each parameter to the factor to apply over the requested range.
        /// </summary>
        private Dictionary<BinaryParameter, float> _UpdateFactorValuesParam;
        private bool _UpdateFactorValues_IsSet;

        #endregion UpdateFactorValues

        #region Delete Null Rows

        private List<string> _DeleteNullRows_TableList;
        private bool _DeleteNullRows_IsSet;

        #endregion Delete Null Rows

        private MathProcessor _MPFileBinaryProcess = null;
        public DataCoordinator(DataCoordinatorServiceArguments Args)
            : base(Args.PhysicalName + " - Data Coordinator Service", TimeSpan.FromSeconds(20))
        {
            if (Args == null)
                throw new ArgumentNullException("Args");
            this._DataRootDirectory = Args.DataRootDirectory;
            this._Logger = Args.Logger;
            this._DAL = Args.DAL;
            // Only these operations get periodic timers. Switch phases, factor updates and
            // null-row deletion run only when requested.
            this.SetPeriodicOperation((int)DataCoordinatorOperation.ProcessFile, PERIODIC_TIME_PROCESS_FILE, false);
            this.SetPeriodicOperation((int)DataCoordinatorOperation.CalculateSummaries, PERIODIC_TIME_RECLAC_SUMMARIES, false);
            this.SetPeriodicOperation((int)DataCoordinatorOperation.DeleteData, PERIODIC_TIME_DELETE_DATA, false);
            this.SetPeriodicOperation((int)DataCoordinatorOperation.TruncateData, PERIODIC_TIME_TRUNCATE_DATA, false);
            this.SetPeriodicOperation((int)DataCoordinatorOperation.DeleteOldFilesFromBackupDirectory, PERIODIC_TIME_DELETE_OLD_FILES_FROM_BACKUP_DIRECTORY, false);
            this.SetPeriodicOperation((int)DataCoordinatorOperation.ComputePQZipDirectoryFileSize, PERIODIC_TIME_COMPUTE_PQZIP_DIRECTORY_FILE_SIZE, false);
            this.SetPeriodicOperation((int)DataCoordinatorOperation.ComputeBadFilesDirectoryFileSize, PERIODIC_TIME_COMPUTE_BAD_FILE_DIRECTORY_FILE_SIZE, false);
            this.SetPeriodicOperation((int)DataCoordinatorOperation.ComputeBackupDirectoryFileSize, PERIODIC_TIME_COMPUTE_BACKUP_FIRECTORY_FILE_SIZE, false);

            this.FileBeingProcessed = string.Empty;
            this.LastBadFile = string.Empty;
            this.LastSuccessfullyProcessedFile = string.Empty;
            this._PQZIPParsingAttempts = new Dictionary<string, int>();
            this._LastError = LastError.NoError;
            this._DataCoordinatorCurrentStatus = DataCoordinatorStatus.Idle;
            this._Performance = new DataCoordinatorPerformance();

            this._Summary2BinDuration = Args.Summary2BinDuration;
            this._Summary3BinDuration = Args.Summary3BinDuration;
            this._Summary2HarmonicsBinDuration = Args.Summary2HarmonicsBinDuration;
            this._Summary3HarmonicsBinDuration = Args.Summary3HarmonicsBinDuration;

            // The lowest priority keeps this background work from competing with foreground work
            // on the node.
            this.ThreadPriority = ThreadPriority.Lowest;

            // DateTime.MinValue together with a false flag marks "no request pending" for each
            // data fix.
            this._DeleteData_Start = DateTime.MinValue;
            this._DeleteData_End = DateTime.MinValue;
            this._DeleteData_IsSet = false;
            this._SwitchPhases_Start = DateTime.MinValue;
            this._SwitchPhases_End = DateTime.MinValue;
            this._SwitchPhases_IsSet = false;
            this._UpdateFactorValues_Start = DateTime.MinValue;
            this._UpdateFactorValues_End = DateTime.MinValue;
            this._UpdateFactorValuesParam = null;
            this._UpdateFactorValues_IsSet = false;

            this._MPFileBinaryProcess = null;
        }

        /// <summary>
        /// A finalizer must not let an exception escape, because an unhandled exception on the
        /// finalizer thread ends the process. Any failure while stopping the watcher is therefore
        /// swallowed.
        /// </summary>
        ~DataCoordinator()
        {
            if (this._FolderWatcher != null)
            {
                try
                {
                    // Events are switched off before Dispose so the watcher raises no more
                    // callbacks into an object that is being finalized.
                    this._FolderWatcher.EnableRaisingEvents = false;
                    this._FolderWatcher.Dispose();
                }
                catch { }
            }
        }

        /// <summary>
        /// Sets the flag that enforces parsing of the pending pqZIP files as well as processing into DB
        /// </summary>
        /// <remarks>if operation is already waiting to run it will handle this request as well</remarks>
        public void ProcessFile()
        {
            // If this operation is already queued, this request merges with it rather than adding
            // a second run.
            this.Run(DataCoordinatorOperation.ProcessFile);
        }
        
        /// <summary>
        /// Sets the flag that enforces recalculation of summaries into DB
        /// </summary>
        /// <remarks>if operation is already waiting to run it will handle this request as well</remarks>
        public void RecalcSummaries()
        {
            this.Run(DataCoordinatorOperation.CalculateSummaries);
        }

        /// <summary>
        /// Sets the flag that enforces the cleanup of previously parsed and corrupted pqZIP files
        /// </summary>
        /// <remarks>if operation is already waiting to run it will handle this request as well</remarks>
        public void EmptyBadFiles()
        {
            this.Run(DataCoordinatorOperation.DeleteOldFilesFromBackupDirectory);
        }

        /// <summary>
        /// Inserts all recalc records in the DB based on the client request.
        /// </summary>
        public void AddRecalcRecords(DateTime StartTime, DateTime EndTime)
        {
            // Dates are formatted with the invariant culture so log lines read the same on any
            // node locale.
            this._Logger.Report(LogType.Info, "Adding recalc records from " + StartTime.ToString(CultureInfo.InvariantCulture) + " to " + EndTime.ToString(CultureInfo.InvariantCulture), SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.DataCoordinator), ComponentNames.SYSTEM);
            // The recalc records are inserted first. The operation is queued afterwards so that
            // the run finds the new records.
            this._DAL.Summaries.InsertRecalcRecordsBasedOnExistingRecords(StartTime, EndTime, SummaryResolution.Summary1);
            this.Run(DataCoordinatorOperation.CalculateSummaries);
        }

        /// <summary>
        /// Refreshes all data coordinator operations
        /// </summary>
        public void Refresh()
        {
            // This queues every operation at once, including those that otherwise wait for their
            // period. The request-only operations (switch, factor update, null-row delete) are not
            // included.
            this.Run(DataCoordinatorOperation.DeleteOldFilesFromBackupDirectory);
            this.Run(DataCoordinatorOperation.ComputeBackupDirectoryFileSize);
            this.Run(DataCoordinatorOperation.ComputeBadFilesDirectoryFileSize);
            this.Run(DataCoordinatorOperation.ComputePQZipDirectoryFileSize);
            this.Run(DataCoordinatorOperation.ProcessFile);
            this.Run(DataCoordinatorOperation.CalculateSummaries);
            this.Run(DataCoordinatorOperation.TruncateData);
            this.Run(DataCoordinatorOperation.DeleteData);
        }

        #region Properties

        /// <summary>
        /// Gets the current status of the data coordinator
        /// </summary>
        public DataCoordinatorStatus CurrentStatus
        {
            get
            {
                return this._DataCoordinatorCurrentStatus;
            }
        }

        #region Incomming PQZIP Directory

        /// <summary>
        /// Gets the current local parsing directory sub-directory path
        /// </summary>
        public string LocalPQZIPDirectory
        {
            get
            {
                return DataCoordinator.LOCAL_PQZIP_DIRECTORY_SUFFIX;
            }
        }

        /// <summary>
        /// Gets the current parsing full directory path
        /// </summary>
        public string FullPQZIPDirectory
        {
            get
            {
                // The path is relative to the data root. For example, a root of D:\Node gives
                // D:\Node\Data\Incoming.
                return Path.Combine(this._DataRootDirectory, this.LocalPQZIPDirectory);
            }
        }

        #region Incomming PQZIP Files

        /// <summary>
        /// Gets the total file size of all files within the parsing directory
        /// </summary>
        public long? LastPQZIPDirectoryFileSize
        {
            get
            {
                return this._LastPQZIPDirectoryFileSize;
            }
        }

        #endregion Incomming PQZIP Files

        #endregion Incomming PQZIP Directory

        #region Bad Files

        /// <summary>
        /// Gets the sub-directory path in which bad pqZIP files are stored after parsing
        /// </summary>
        public static string BadPQZIPsDirectory
        {
            get
            {
                return DataCoordinator.LOCAL_PQZIP_BAD_FILES_DIRECTORY;
            }
        }

        /// <summary>
        /// Gets the absolute path in which bad pqZIP files are stored after parsing
        /// </summary>
        public string FullBadPQZIPDirectory
        {
            get
            {
                return Path.Combine(this._DataRootDirectory, DataCoordinator.LOCAL_PQZIP_BAD_FILES_DIRECTORY);
            }
        }

        /// <summary>
        /// Gets a value that indicates weither the bad files directory size had exceeded the
        /// threshold and is no longer able to store more files
        /// </summary>
        /// <remarks>if this value is set to true no more bad files will be stored in bad files directory</remarks>
        public bool IsBadPQZIPDirectoryFull
        {
            get
            {
                // This getter has a side effect: it creates the bad files directory when it is
                // missing, so reading the property can touch the disk.
                if (!Directory.Exists(this.FullBadPQZIPDirectory))
                {
                    this._Logger.Report(LogType.Warning, "Creating Badfiles directory", SolsaVelLog.TagList(LogTag.DataCoordinator), ComponentNames.SYSTEM);
                    Directory.CreateDirectory(this.FullBadPQZIPDirectory);
                }
                
                // The limit is in MB and the size is in bytes, and 1048576 bytes is 1 MB. A 500 MB
                // limit gives 524,288,000 bytes. While the size has not been computed yet it is
                // null, and the lifted comparison with null is false, so an unknown size never
                // counts as full.
                if (this.BadPQZipDirectoryFileSize > 1048576L * this.BadPQZIPsDirectoryFileSizeLimitInMB)
                    return true;
                return false;

            }
        }

        /// <summary>
        /// Gets or sets the file size limit for bad files directory
        /// </summary>
        public int BadPQZIPsDirectoryFileSizeLimitInMB
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<int>(ConfigParams.BAD_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<int>(ConfigParams.BAD_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB, value);
            }
        }

        /// <summary>
        /// Gets the current directory size of all files in bad files directory
        /// </summary>
        public long? BadPQZipDirectoryFileSize
        {
            get
            {
                return this._LastBadPQZipDirectoryFileSize;
            }
        }

        /// <summary>
        /// Gets the remaining space in bytes on the bad files directory
        /// </summary>
        /// <remarks>
        /// if BadPQZipDirectoryFileSize is null
        /// then this property will be assigned with null value as well
        /// </remarks>
        /// <see cref="BadPQZipDirectoryFileSize"/>
        /// <see cref="BadPQZIPsDirectoryFileSizeLimitInMB"/>
        public long? AvailableSpaceOnBadPQZipDirectory
        {
            get
            {
                if (!this.BadPQZipDirectoryFileSize.HasValue)
                    return null;

                // Negative space is clamped to zero. For example, a 100 MB limit is 104,857,600
                // bytes; with 110,000,000 bytes stored the raw result is -5,142,400, so 0 is
                // returned.
                long result = (this.BadPQZIPsDirectoryFileSizeLimitInMB * 1024L * 1024L) - this.BadPQZipDirectoryFileSize.Value;
                if (result < 0)
                    result = 0;

                return result;
            }
        }

        #endregion Bad Files

        #region Backup Pqzip Directory

        /// <summary>
        /// Gets the subdirectory name containing the backup of parsed/merged pqBINARY files
        /// </summary>
        public static string BackupPQZIPsDirectory
        {
            get
            {
                return DataCoordinator.LOCAL_PQZIP_BACKUP_DIRECTORY;
            }
        }

        /// <summary>
        /// Gets the full directory path containing the backup of parsed/merged pqBINARY files
        /// </summary>
        public string FullPQZIPBackupDirectory
        {
            get
            {
                return Path.Combine(this._DataRootDirectory, DataCoordinator.LOCAL_PQZIP_BACKUP_DIRECTORY);
            }
        }

        /// <summary>
        /// Gets the last computed sum of files within the backup directory
        /// </summary>
        public long? BackupDirectoryFileSize
        {
            get
            {
                return this._LastBackupDirectoryFileSize;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether data coordinator is backing-up parsed pqZIP files
        /// </summary>
        public bool IsBackupPQZIPsEnabled
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_PQZIPS_BACKUP_ENABLED);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_PQZIPS_BACKUP_ENABLED, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum size of backup directory
        /// </summary>
        public int BackupPQZIPsDirectoryMaxSize
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<int>(ConfigParams.DATACOORDINATOR_PQZIPS_BACKUP_DIRECTORY_MAX_SIZE_mb);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<int>(ConfigParams.DATACOORDINATOR_PQZIPS_BACKUP_DIRECTORY_MAX_SIZE_mb, value);
            }
        }

        #endregion Backup Pqzip Directory

        /// <summary>
        /// Gets the full file path of pqZIP file that was last processed successfuly
        /// </summary>
        public string LastSuccessfullyProcessedFile { get; private set; }

        /// <summary>
        /// Gets the full file path of last processed pqZIP file that raised an error during parsing
        /// </summary>
        public string LastBadFile { get; private set; }

        /// <summary>
        /// Gets the full file path of the pqZIP file currently being processed
        /// </summary>
        public string FileBeingProcessed { get; private set; }

        /// <summary>
        /// Gets the total number of bytes pending for processing
        /// </summary>
        public long? PendingTotalBytesForProcessing
        {
            get
            {
                // The size is computed lazily, on this read, when it has never been computed or
                // holds a negative value. Otherwise the cached value is returned and may be up to
                // one compute period old.
                if (!this._LastPQZIPDirectoryFileSize.HasValue || this._LastPQZIPDirectoryFileSize.Value < 0)
                {
                    this.DoComputePQZipDirectoryFileSize();
                }

                return _LastPQZIPDirectoryFileSize;
            }
        }

        #region Truncating data

        /// <summary>
        /// Gets or sets the flag that enables the data base disk usage limitation
        /// treshold based on Gbytes
        /// </summary>
        public bool LimitDataSizeInDatabase
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_LIMIT_DATA_SIZE_IN_DATABASE);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_LIMIT_DATA_SIZE_IN_DATABASE, value);
                // Changing a limit queues a truncate, then file processing, then a summary
                // recalculation, so the new limit is applied without waiting for the periodic
                // timers.
                this.Run(DataCoordinatorOperation.TruncateData);
                this.Run(DataCoordinatorOperation.ProcessFile);
                this.Run(DataCoordinatorOperation.CalculateSummaries);
            }
        }

        /// <summary>
        /// Gets or sets the flag that enables the data base disk usage limitation
        /// treshold based on Days
        /// </summary>
        public bool LimitDataTimeInDatabase
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_LIMIT_DATA_TIME_IN_DATABASE);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_LIMIT_DATA_TIME_IN_DATABASE, value);
                this.Run(DataCoordinatorOperation.TruncateData);
                this.Run(DataCoordinatorOperation.ProcessFile);
                this.Run(DataCoordinatorOperation.CalculateSummaries);
            }
        }

        /// <summary>
        /// Gets or sets the max time of data the data coordinator can store in the DB (if enabled)
        /// </summary>
        public TimeSpan MaxDataTimeInDatabase
        {
            get
            {
                // The limit is stored as ticks in a long. For example, 30 days is
                // 25,920,000,000,000 ticks.
                long result = this._DAL.Configuration.GetConfiguration<long>(ConfigParams.DATACOORDINATOR_MAX_DATA_TIME_IN_DATABASE);
                return TimeSpan.FromTicks(result);
            }
            set
            {
                // The value is written as ticks, the same unit the getter reads back.
                long result = value.Ticks;
                this._DAL.Configuration.SetConfiguration<long>(ConfigParams.DATACOORDINATOR_MAX_DATA_TIME_IN_DATABASE, result);
                this.Run(DataCoordinatorOperation.TruncateData);
                this.Run(DataCoordinatorOperation.ProcessFile);
                this.Run(DataCoordinatorOperation.CalculateSummaries);
            }
        }

        /// <summary>
        /// Gets or sets the max size of data the data coordinator can store in the DB (if enabled)
        /// </summary>
        public double MaxDataSizeInDatabase
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<double>(ConfigParams.DATACOORDINATOR_MAX_DATA_SIZE_IN_DATABASE);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<double>(ConfigParams.DATACOORDINATOR_MAX_DATA_SIZE_IN_DATABASE, value);
                this.Run(DataCoordinatorOperation.TruncateData);
                this.Run(DataCoordinatorOperation.ProcessFile);
                this.Run(DataCoordinatorOperation.CalculateSummaries);
            }
        }

        /// <summary>
        /// Gets or sets whether truncating data in database is taking place constantly or only by request
        /// </summary>
        public bool IsTruncateDataAutomatically
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_TRUNCATE_DATA_AUTOMATICALY);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_TRUNCATE_DATA_AUTOMATICALY, value);

                // Only enabling queues a truncate. Disabling just stores the setting.
                if (value == true)
                    this.Run(DataCoordinatorOperation.TruncateData);
            }
        }

        #endregion Truncating data

        #endregion Properties

        #region Run Cycle 2.0

        /// <summary>
        /// Sets the flag that enforces the delete of data (data base) betwwn TWo different times
        /// </summary>
        /// <remarks>if operation is already waiting to run it will handle this request as well</remarks>
        public void DeleteData(DateTime Start, DateTime End)
        {
            // Start equal to End is accepted, and only a reversed range is rejected.
            if (End < Start)
            {
                throw new ArgumentException("End must come after Start");
            }

            // Only one delete range can be pending at a time. A second request throws rather than
            // overwriting the range that the queued operation will use.
            if (this._DeleteData_IsSet)
            {
                throw new InvalidOperationException("A delete operation request was already set, plz wait for operation to finish");
            }

            this._Logger.Report(
                LogType.Debug,
                "Setting Dates for deleting data, Start: " + Start.ToString(CultureInfo.InvariantCulture) + " to: " + End.ToString(CultureInfo.InvariantCulture),
                ComponentNames.SYSTEM);
            // The range is stored before the flag is raised and the operation is queued, so the
            // queued operation reads the new dates.
            this._DeleteData_Start = Start;
            this._DeleteData_End = End;
            this._DeleteData_IsSet = true;
            this.Run(DataCoordinatorOperation.DeleteData);
        }

        /// <summary>
        /// Sets the flag that enforces switch phase operations
        /// </summary>
        /// <remarks>if operation is already waiting to run it will handle this request as well</remarks>
        public void SwitchPhases(DateTime Start, DateTime End,
          BinaryParameter SourceParam, BinaryParameter DestParam)
        {
            if (End < Start)
            {
                throw new ArgumentException("End must come after Start");
            }

            // As with delete, only one switch request may be pending. Its range and parameters are
            // kept in fields until the operation reads them.
            if (this._SwitchPhases_IsSet)
            {
                throw new InvalidOperationException("Switch phase was already set, try again afte the opetation");
            }

            this._SwitchPhases_Start = Start;
            this._SwitchPhases_End = End;
            this._SourceParam = SourceParam;
            this._DestParam = DestParam;
            this._SwitchPhases_IsSet = true;

            this.Run(DataCoordinatorOperation.SwitchPhases);
        }

        public void UpdateFactorValues(DateTime Start, DateTime End,
            Dictionary<BinaryParameter, float> Values)
        {
            if (End < Start)
            {
                throw new ArgumentException("End must come after Start");
            }

            // A null dictionary is rejected. An empty dictionary passes and is queued as it is.
            if (Values == null)
            {
                throw new ArgumentException("Values must be initiate");
            }

            if (this._UpdateFactorValues_IsSet)
            {
                throw new InvalidOperationException("Update Factor Values was already set, try again afte the opetation");
            }

            this._UpdateFactorValues_Start = Start;
            this._UpdateFactorValues_End = End;
            // The caller's dictionary is stored, not copied, so changing it after this call
            // changes what the queued operation sees.
            this._UpdateFactorValuesParam = Values;
            this._UpdateFactorValues_IsSet = true;

            this.Run(DataCoordinatorOperation.UpdateFactorValues);
        }

        /// <summary>
        /// Sets the flag that enforces the delete null rows
        /// </summary>
        /// <remarks>if operation is already waiting to run it will handle this request as well</remarks>
        public void DeleteNullRows(List<string> TableList = null)
        {
            // A null list is allowed and is stored as null. This request has no pending check, so
            // a new call replaces the stored list.
            this._DeleteNullRows_TableList = TableList;
            this._DeleteNullRows_IsSet = true;
            this.Run(DataCoordinatorOperation.DeleteNullRows);
        }

        #endregion Run Cycle 2.0

        #region SupportedParameters Preferences

        /// <summary>
        /// Gets or sets the status of ITI voltage and current compute
        /// </summary>
        public bool ComputeCycleByCycle
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE, value);
                // The supported-parameter status is stored as an integer: 1 when enabled and 0
                // when disabled. The same mapping is used by every setter in this region.
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of ITI voltage and current WAVEFORM computes
        /// </summary>
        public bool ComputeCycleByCycleWaveform
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_WAVEFORM);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_WAVEFORM, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_WAVEFORM", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Cycle BY Cycle Freqeuncy (FND64) computes
        /// </summary>
        public bool ComputeCycleByCycleFrequency
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_FREQUENCY);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_FREQUENCY, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_FREQUENCY", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Cycle BY Cycle Harmonics RMS computes
        /// </summary>
        public bool ComputeCycleByCycleHarmonicsRMS
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_RMS);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_RMS, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_RMS", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Cycle BY Cycle Harmonics Power computes
        /// </summary>
        public bool ComputeCycleByCycleHarmonicsPower
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Cycle BY Cycle Power computes
        /// </summary>
        public bool ComputeCycleByCyclePower
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Cycle BY Cycle Power Harmonics computes
        /// </summary>
        public bool ComputeCycleByCyclePowerHarmonics
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_HARMONICS);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_HARMONICS, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_HARMONICS", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Cycle BY Cycle Power Fundamental computes
        /// </summary>
        public bool ComputeCycleByCyclePowerFundamental
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_FUNDAMENTAL);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_FUNDAMENTAL, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_FUNDAMENTAL", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Class A voltage only compute
        /// </summary>
        public bool ComputeClassA
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A, value);
                int status = 0;
                if (value)
                    status = 1;
                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_VOLTAGE", status);

                var Three_Seconds_Aggregation = this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                // When enabling, the 3-second entry is switched on only if 3-second aggregation is
                // enabled. When disabling, it is always switched off, whatever the aggregation
                // setting. With aggregation off and value true, the entry is left as it is.
                if (Three_Seconds_Aggregation || !value) 
                    this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_VOLTAGE", status);

                var Ten_Minutes_Aggregation = this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);
                // This follows the same rule as the 3-second entry. A 10-minute entry can be
                // enabled only when 10-minute aggregation is on, and it is always disabled when
                // Class A is turned off.
                if (Ten_Minutes_Aggregation || !value) 
                    this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_VOLTAGE", status);
            }
        }

        /// <summary>
        /// Gets or sets the status of Class A none standard parameters voltage only compute
        /// </summary>
        public bool ComputeClassANoneStandardParameters
        {
            get
            {
                return this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS);
            }
            set
            {
                this._DAL.Configuration.SetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS, value);
                int status = 0;
                if (value)
                    status = 1;

                // All three aggregation settings are read before any status is written, so every
                // entry below is decided against the same configuration snapshot.
                var Second_Aggregation = this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT);
                var Three_Seconds_Aggregation = this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                var Ten_Minutes_Aggregation = this._DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);

                this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS_VOLTAGE", status);

                // The current variants need one-second aggregation to be switched on. Turning the
                // option off always disables them, even when one-second aggregation is off.
                if (Second_Aggregation || !value) 
                    this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS_CURRENT", status);

                // The 3-second entries, voltage and current, are updated only while 3-second
                // aggregation is enabled. This also applies when value is false, so with that
                // aggregation off these entries keep their previous status.
                if (Three_Seconds_Aggregation)
                {
                    this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_NONE_STANDARD_PARAMETERS_VOLTAGE", status);
                    
                    if (Second_Aggregation || !value)
                    {
                        this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_NONE_STANDARD_PARAMETERS_CURRENT", status);
                    }
                }

                // The 10-minute entries follow the same rule. They are touched only while
                // 10-minute aggregation is enabled, both when enabling and when disabling.
                if (Ten_Minutes_Aggregation)
                {
                    this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_NONE_STANDARD_PARAMETERS_VOLTAGE", status);

                    if (Second_Aggregation || !value)
                        this._DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_NONE_STANDARD_PARAMETERS_CURRENT", status);
                }
            }
        }
        #endregion SupportedParameters Preferences
    }
}
