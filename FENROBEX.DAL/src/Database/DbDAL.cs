/*
 * Provides the abstract database access layer that concrete providers extend. Subclasses supply
 * InternalNewDataAgent, the event providers and the data-specific operations. This class routes
 * connections through NewDataAgent, tracks connection, version and integrity status, and runs
 * maintenance such as log truncation, reindexing and data deletion. Size, table, data-time and
 * free-disk figures are cached in VolatileData holders with one- to five-minute spans, and
 * InvalidateDALCachedInfo, reached through Refresh, makes the next read go back to the database.
 * Most operations open their own DataAgent in a using block and dispose it when done.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Configuration;
using FENROBEX.Server.Common.Data;
using FENROBEX.DBFramework; 
using FENROBEX.DAL.Request;
using Quartz;

namespace FENROBEX.DAL.Database
{
    public abstract class DbDAL : IDAL, IDatabaseMaintenance, IDisposable
        
    {
        #region inner classes
        /// <summary>
        /// NewDataAgent throws this when given a null or empty connection string, with the reason
        /// appended to the fixed message.
        /// </summary>
        public class CannotRetrieveDataAgentException : Exception
        {
            internal CannotRetrieveDataAgentException(string prmAdditionalInfo)
                : base(GetMessage(prmAdditionalInfo))
            {
            }

            /// <summary>
            /// Appends the extra text after a single space only when it is non-empty. For example,
            /// "No connection string specified" gives "Cannot retrieve DataAgent No connection
            /// string specified", while null gives just "Cannot retrieve DataAgent".
            /// </summary>
            static string GetMessage(string prmAdditionalInfo)
            {
                StringBuilder lMessage = new StringBuilder();

                lMessage.Append("Cannot retrieve DataAgent");
                if (!String.IsNullOrEmpty(prmAdditionalInfo))
                {
                    lMessage.Append(" ");
                    lMessage.Append(prmAdditionalInfo);
                }

                return lMessage.ToString();
            }
        }

        public class DatabaseConnectionException : Exception
        {
            public DatabaseConnectionException()
                : base()
            {
            }
        }
        #endregion inner classes



        /// <summary>
        /// CheckCanInsert compares free disk space against this with a strict less-than. 150 MB
        /// free reports NotEnoughDiskSpace, while exactly 200 MB passes.
        /// </summary>
        private const int CRITICAL_DISK_SPACE_THRESHOLD_mb = 200; // mb. minimum to insert.
        /// <summary>
        /// Used by the NewDataAgent overloads that take no timeout, and by DatabaseName and
        /// DataSourceName, so ordinary operations may run for up to a day.
        /// </summary>
        protected readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromDays(1);
        /// <summary>
        /// Used only by CheckDatabaseConnection, so that an unreachable server is reported within
        /// ten seconds rather than after DEFAULT_TIMEOUT.
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_CHECK_CONNECTION = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Validity span for the cached free disk space read by DiskFreeSpace.
        /// </summary>
        private readonly TimeSpan TIME_TO_CLEAR_FREE_DISK_SPACE = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Creates an instance of DAL
        /// </summary>
        /// <param name="DataSourceType">Database type - SQL, ORACLE, etc</param>
        /// <param name="ConnectionString">Connection string for the DailyDB</param>
        protected DbDAL(DataSourceType DataSourceType, string ConnectionString
            )
        {
            // The disk-space holder is built here with no value, so DiskFreeSpace can test IsValid
            // without a null check. The size, table and data-time holders are instead created on
            // first read and must be null-checked.
            _DiskFreeSpace = new VolatileData<int>(TIME_TO_CLEAR_FREE_DISK_SPACE);

            _LastDatabaseStatus = DatabaseStatus.Unknown;
            _LastDatabaseStatusImproved = DatabaseStatus.Unknown;
            _TimeOfLastGoodDatabaseConnection = null;
            _TimeOfLastDatabaseConnectionError = null;
            _MaxDataSizeInDatabase = double.NaN;
            _LimitDataTimeInDatabase=false;
            _DataSourceName = null;
            _DatabaseName = null;
            _DatabaseVersion = null;
            _DataProviderVersion = null;
            _DataSourceType = DataSourceType;

            _ConnectionString = ConnectionString;

                // These overridable calls run before any derived constructor body, so an override
                // cannot rely on fields that the derived class assigns in its own constructor.
                InitInnerDataObjects(out _Scheduler, out _EventTriggeredJobs);

            
            InitInnerDataObjects(out _Configuration);
            
            // Abstract overload, so every subclass must supply the IEvents and IEventsTemplates
            // providers.
            InitInnerDataObjects(out _Events, out _EventsTemplates);
        }

        /// <summary>
        /// The default wiring binds the scheduler and the event-triggered jobs to this DAL; a
        /// subclass overrides it to substitute its own implementations.
        /// </summary>
        protected virtual void InitInnerDataObjects(out IScheduler Scheduler, out IEventTriggeredJobs EventTriggeredJobs)
        {
            Scheduler = new Scheduler(this);
            EventTriggeredJobs = new EventTriggeredJobs(this);
        }
        protected virtual void InitInnerDataObjects(out IConfiguration Configuration)
        {
            
            Configuration = new Configuration(this);
        }

        /// <summary>
        /// _DALInfoLock serialises access to the cached size, table and data-time info and to
        /// InvalidateDALCachedInfo. The two status locks wrap reads and writes of the status
        /// properties respectively.
        /// </summary>
        private object _DALInfoLock = new object();
        private object _StatusGetLock = new object();
        private object _StatusSetLock = new object();

        #region statuses
        /// <summary>
        /// CheckDatabaseConnection, ValidateDatabaseVersion and ValidateDataIntegrity update this
        /// status by writing the backing field directly, not through the setter.
        /// </summary>
        public DatabaseStatus LastDatabaseStatus
        {
            get
            {
                lock (_StatusGetLock)
                {
                    return _LastDatabaseStatus;
                }
            }
            private set
            {
                lock (_StatusSetLock)
                {
                    _LastDatabaseStatus = value; ;
                }
            }
        }

        /// <summary>
        /// Publicly settable; this class itself only initialises it to Unknown in the constructor.
        /// </summary>
        public DatabaseStatus LastDatabaseStatusImproved
        {
            get
            {
                lock (_StatusGetLock)
                {
                    return _LastDatabaseStatusImproved;
                }
            }
            set
            {
                lock (_StatusSetLock)
                {
                    _LastDatabaseStatusImproved = value;
                }
            }
        }

        /// <summary>
        /// Maintained by callers; this class only initialises it to null.
        /// </summary>
        public DateTime? TimeOfLastGoodDatabaseConnection
        {
            get
            {
                lock (_StatusGetLock)
                {
                    return _TimeOfLastGoodDatabaseConnection;
                }
            }
            set
            {
                lock (_StatusSetLock)
                {
                    _TimeOfLastGoodDatabaseConnection = value;
                }
            }
        }

        /// <summary>
        /// Maintained by callers; this class only initialises it to null.
        /// </summary>
        public DateTime? TimeOfLastDatabaseConnectionError
        {
            get
            {
                lock (_StatusGetLock)
                {
                    return _TimeOfLastDatabaseConnectionError;
                }
            }
            set
            {
                lock (_StatusSetLock)
                {
                    _TimeOfLastDatabaseConnectionError = value;
                }
            }
        }
        #endregion statuses

        #region members
        FENROBEX.DBFramework.DatabaseStatus _LastDatabaseStatus;
        FENROBEX.DBFramework.DatabaseStatus _LastDatabaseStatusImproved;
        DateTime? _TimeOfLastGoodDatabaseConnection;
        DateTime? _TimeOfLastDatabaseConnectionError;
        /// <summary>
        /// The cache holders stay null until their first read, and InvalidateDALCachedInfo skips
        /// any that are still null.
        /// </summary>
        VolatileData<SqlDataAgent.DatabaseSizeInfo> _DatabaseSizeInfo;
        VolatileData<List<TableDataInfo>> _TablesDataInfo;
        VolatileData<TimeSpan?> _DataTimeInDatabase;
        double _MaxDataSizeInDatabase;
        bool _LimitDataTimeInDatabase;

        VolatileData<int> _DiskFreeSpace;
        string _ConnectionString;
        DataSourceType _DataSourceType;
        /// <summary>
        /// Nullable so that null means not yet queried; once set, it is kept for the life of the
        /// object.
        /// </summary>
        DataAgent.DatabaseProviderVersion? _DataProviderVersion;
        string _DataSourceName;
        string _DatabaseName;
        Version _DatabaseVersion;
        #endregion members

        #region data agent
        /// <summary>
        /// Subclasses build the provider-specific DataAgent here from the connection string, the
        /// pooling flag and the command timeout.
        /// </summary>
        protected internal abstract DataAgent InternalNewDataAgent(string prmConnectionString, bool prmUseConnectionPooling, TimeSpan Timeout);
        #endregion data agent

        #region providers
        #region configuration

        /// <summary>
        /// Protected rather than private so that subclasses can reach the configuration provider
        /// directly.
        /// </summary>
        protected IConfiguration _Configuration;

        #endregion configuration

        #region events

        private IEvents _Events;
        #endregion events

        #region event templates

        private IEventsTemplates _EventsTemplates;

        #endregion event templates

        #region scheduling

        private IScheduler _Scheduler;
        private IEventTriggeredJobs _EventTriggeredJobs;

        #endregion scheduling

        #endregion providers

        #region overrideables

        /// <summary>
        /// Called from the constructor, before the derived constructor body runs.
        /// </summary>
        protected abstract void InitInnerDataObjects(out IEvents Events, out IEventsTemplates EventsTemplates);

        protected abstract void ClearConnectionPool();
        protected abstract bool ValidateDataIntegrity(DataAgent DataAgent);
        protected abstract TimeSpan? GetDataTimeInDatabase_Internal(DataAgent DataAgent);
        #endregion overrideables

        /// <summary>
        /// Fetched once through a pooled agent with the default timeout and then kept.
        /// InvalidateDALCachedInfo does not reset it, so the name is never re-read.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                if (_DatabaseName == null)
                {
                    _DatabaseName = InternalNewDataAgent(ConnectionString, true, DEFAULT_TIMEOUT).DatabaseName;
                }
                return _DatabaseName;
            }
        }

        /// <summary>
        /// Same lazy, read-once pattern as DatabaseName.
        /// </summary>
        public string DataSourceName
        {
            get 
            {
                if (_DataSourceName == null)
                {
                    _DataSourceName = InternalNewDataAgent(ConnectionString, true, DEFAULT_TIMEOUT).DataSourceName; 
                }
                return _DataSourceName;
            }
        }

        public string ConnectionString
        {
            get { return _ConnectionString; }
        }

        public DataSourceType DataSourceType
        {
            get { return _DataSourceType; }
        }

        /// <summary>
        /// The specific version (MS SQL Server 2008, Oracle XE, etc)
        /// </summary>
        public string DataProviderVersion
        {
            // Returns the enum name of the cached provider version, or "Unknown" when it could not
            // be read.
            get { return GetDataProviderVersion().ToString(); }
        }

        /// <summary>
        /// Queries the provider version once and caches it. A
        /// CouldNotRetriveDatabaseProviderVersionException is cached as Unknown, and since the
        /// field is then non-null, the query is not repeated.
        /// </summary>
        protected DataAgent.DatabaseProviderVersion GetDataProviderVersion()
        {
            if (_DataProviderVersion == null)
            {
                using (DataAgent lDataAgent = NewDataAgent())
                {
                    try
                    {
                        _DataProviderVersion = lDataAgent.GetDataProviderVersion();
                    }
                    catch (DataAgent.CouldNotRetriveDatabaseProviderVersionException)
                    {
                        _DataProviderVersion = DataAgent.DatabaseProviderVersion.Unknown;
                    }
                }
            }

            return _DataProviderVersion.Value;
        }

        public IConfiguration Configuration
        {
            get { return _Configuration; }
        }

        public IEvents Events
        {
            get { return _Events; }
        }

        public IEventsTemplates EventsTemplates
        {
            get { return _EventsTemplates; }
        }

        public IScheduler Scheduler
        {
            get { return _Scheduler; }
        }

        public IEventTriggeredJobs EventTriggeredJobs
        {
            get { return _EventTriggeredJobs; }
        }

        /// <summary>
        /// Probes the server by opening and closing a short-lived pooled connection with the
        /// ten-second timeout. It returns true and sets DatabaseOnline on success, and returns
        /// false for an empty connection string or a failed open.
        /// </summary>
        public bool CheckDatabaseConnection()
        {
            if (String.IsNullOrEmpty(ConnectionString))
            {
                _LastDatabaseStatus = DatabaseStatus.BadConnectionString;
                return false;
            }

            using (DataAgent lDataAgent = NewDataAgent(ConnectionString, true, TIMEOUT_FOR_CHECK_CONNECTION))
            {
                DataAgent.DBStatus lDBStatus;
                try
                {
                    lDataAgent.OpenConnection();
                    try
                    {
                        lDataAgent.CloseConnection();
                    }
                    catch (DataAgent.CloseConnectionException)
                    {
                        //do nothing. just dont gather incoming data....
                    }

                    // Reached even when closing failed, because a successful open is enough to
                    // show the database is reachable.
                    _LastDatabaseStatus = DatabaseStatus.DatabaseOnline;
                    return true;
                }
                catch (DataAgent.OpenConnectionException)
                {
                    try
                    {
                        // After a failed open, the agent is asked for a finer status. The DBStatus
                        // value is cast to DatabaseStatus by its numeric value. If that lookup
                        // also fails, the status becomes Unknown.
                        lDBStatus = lDataAgent.GetDatabaseStatus();
                        _LastDatabaseStatus = (DatabaseStatus)lDBStatus;
                    }
                    catch (DataAgent.GetDatabaseStatusException)
                    {
                        _LastDatabaseStatus = DatabaseStatus.Unknown;
                    }

                    return false;
                }
            }
        }

        #region datasources
        /// <summary>
        /// Opens a new data agent instance
        /// </summary>
        /// <returns></returns>
        protected internal DataAgent NewDataAgent()
        {
            // Pooled connection, the configured connection string and the one-day default timeout.
            return NewDataAgent(ConnectionString, true, DEFAULT_TIMEOUT);
        }

        protected internal DataAgent NewDataAgent(TimeSpan Timeout)
        {
            return NewDataAgent(ConnectionString, true, Timeout);
        }

        protected DataAgent NewDataAgent(bool prmUseConnectionPooling)
        {
            return NewDataAgent(ConnectionString, prmUseConnectionPooling, DEFAULT_TIMEOUT);
        }


        protected DataAgent NewDataAgent(string prmConnectionString)
        {
            return NewDataAgent(prmConnectionString, true, DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// All the NewDataAgent overloads funnel through here. A null or empty connection string
        /// raises CannotRetrieveDataAgentException before the subclass factory is called.
        /// </summary>
        protected DataAgent NewDataAgent(string prmConnectionString, bool prmUseConnectionPooling, TimeSpan Timeout)
        {
            if (String.IsNullOrEmpty(prmConnectionString))
            {
                throw new CannotRetrieveDataAgentException("No connection string specified");
            }

            return InternalNewDataAgent(prmConnectionString, prmUseConnectionPooling, Timeout);
        }
        #endregion datasources


        /// <summary>
        /// Opens a default agent, delegates to the overridable overload and disposes the agent
        /// afterwards.
        /// </summary>
        public DatabaseVersionStatus ValidateDatabaseVersion()
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                return ValidateDatabaseVersion(lDataAgent);
            }
        }

        /// <summary>
        /// Compares the version stored in the database with FENROBEXGlobal.Version and returns the
        /// matching DatabaseVersionStatus, setting IncompatibleVersion on a mismatch.
        /// </summary>
        protected virtual DatabaseVersionStatus ValidateDatabaseVersion(DataAgent DataAgent)
        {
            Version lDatabaseVersion;
            try
            {
                lDatabaseVersion = DataAgent.GetDatabaseVersion();
            }
            catch (DataAgent.CouldNotRetriveDatabaseVersionException)
            {
                // the use case is if the DB is brand new, the version number hasn't been set yet
                return DatabaseVersionStatus.DatabaseVersionNotDefined;
            }

            
            // A null version is reported differently from a thrown
            // CouldNotRetriveDatabaseVersionException. Only this branch and the two mismatch
            // branches set LastDatabaseStatus to IncompatibleVersion; the DatabaseVersionNotDefined path leaves
            // the status untouched.
            if (lDatabaseVersion == null)
            {
                _LastDatabaseStatus = DatabaseStatus.IncompatibleVersion;
                return DatabaseVersionStatus.CannotRetriveDatabaseVersion;
            }

            Version lFENROBEXVersion = FENROBEXGlobal.Version;
            lFENROBEXVersion = new Version(lFENROBEXVersion.Major, lFENROBEXVersion.Minor, lFENROBEXVersion.Build, 0);
            lDatabaseVersion = new Version(lDatabaseVersion.Major, lDatabaseVersion.Minor, lDatabaseVersion.Build, 0);
            // The server's own version being greater than the stored one maps to DatabaseVersionNewer,
            // and being smaller maps to DatabaseVerisonOlder. Keep that mapping as it stands when
            // touching the comparisons.
            if (lFENROBEXVersion > lDatabaseVersion)
            {
                _LastDatabaseStatus = DatabaseStatus.IncompatibleVersion;
                return DatabaseVersionStatus.DatabaseVersionNewer;
            }

            if (lFENROBEXVersion < lDatabaseVersion)
            {
                _LastDatabaseStatus = DatabaseStatus.IncompatibleVersion;
                return DatabaseVersionStatus.DatabaseVerisonOlder;
            }

            return DatabaseVersionStatus.DatabaseVersionOK;
        }

        /// <summary>
        /// Returns the database version coded in the DB,
        /// null if it could not be retrieved
        /// </summary>
        public Version DatabaseVersion
        {
            get
            {
                // Read lazily over an unpooled connection with a ten-second timeout and cached
                // until InvalidateDALCachedInfo clears it.
                if (_DatabaseVersion == null)
                {
                    try
                    {
                        using (DataAgent lDataAgent = InternalNewDataAgent(ConnectionString, false, TimeSpan.FromSeconds(10)))
                        {
                            //in general do not want other sessions of FENROBEX to use a pooled connection from this 
                            //guy doing this very quick check.
                            //also, if connection pooling is used, gets odd errors such as login is invalid
                            //and then cannot connect to the database. (because no connection pooling is used,
                            //it is recovered few seconds afterwards...

                            _DatabaseVersion = lDataAgent.GetDatabaseVersion(); 
                       
                        }
                    }
                    catch
                    {
                        // Any exception is swallowed. The invalidation also resets
                        // _DatabaseVersion to null, so the getter returns null and the next read
                        // tries again.
                        InvalidateDALCachedInfo();
                    }
                }
                return _DatabaseVersion;
            }
        }

        /// <summary>
        /// Runs the subclass integrity check on a fresh agent. A failure sets CorruptDatabase,
        /// while success leaves the last status as it was.
        /// </summary>
        public bool ValidateDataIntegrity()
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                bool lIntegrityOK = ValidateDataIntegrity(lDataAgent);
                if (!lIntegrityOK)
                {
                    _LastDatabaseStatus = DatabaseStatus.CorruptDatabase;
                }
                return lIntegrityOK;
            }
        }
        

        #region IDisposable Members

        /// <summary>
        /// Disposing only clears the provider connection pool; the providers and caches held by
        /// this object are left as they are.
        /// </summary>
        public void Dispose()
        {
            ClearConnectionPool();
        }

        #endregion

        #region db size/data time

        /// <summary>
        /// Refreshes the table statistics when the holder is missing or expired. It copies each
        /// provider TableInfo field by field into a TableDataInfo, stores the list for two minutes
        /// and returns it.
        /// </summary>
        private List<TableDataInfo> GetAndConvertTableInfo()
        {
            List<TableDataInfo> lTablesDataInfo = new List<TableDataInfo>();

            if (_TablesDataInfo == null || !_TablesDataInfo.IsValid)
            {
                using (DataAgent lDataAgent = NewDataAgent())
                {
                    try
                    {
                        List<TableInfo> lDALTablesInfo = lDataAgent.GetTableInfo();
                        TableDataInfo lFENROBEXTableInfo;

                        foreach (TableInfo lDALTableInfo in lDALTablesInfo)
                        {
                            lFENROBEXTableInfo = new TableDataInfo();
                            lFENROBEXTableInfo.Name = lDALTableInfo.Name;
                            lFENROBEXTableInfo.Rows = lDALTableInfo.Rows;
                            lFENROBEXTableInfo.UsedDataSize = lDALTableInfo.UsedDataSize;
                            lFENROBEXTableInfo.IndexSize = lDALTableInfo.IndexSize;
                            lFENROBEXTableInfo.UnusedSize = lDALTableInfo.UnusedSize;
                            lFENROBEXTableInfo.ReservedSize = lDALTableInfo.ReservedSize;
                            lTablesDataInfo.Add(lFENROBEXTableInfo);
                        }
                    }
                    catch (DataAgent.UnableToOpenConnectionException)
                    {
                    }
                }

                // The first call creates the holder with its two-minute span; later refreshes
                // reuse the holder and replace only its value.
                if (_TablesDataInfo == null)
                {
                    _TablesDataInfo = new VolatileData<List<TableDataInfo>>(lTablesDataInfo, TimeSpan.FromMinutes(2));
                }
                else
                {
                    _TablesDataInfo.Value = lTablesDataInfo;
                }
            }



            // Returned through VolatileData's conversion to the list it holds.
            return _TablesDataInfo;
        }

        /// <summary>
        /// Returns the cached size when it is still valid. Otherwise it opens an agent and
        /// refreshes the cache through the overload below.
        /// </summary>
        private SqlDataAgent.DatabaseSizeInfo GetDatabaseSizeInfo()
        {
            lock (_DALInfoLock)
            {
                // Reuse the cached size, if valid
                if (_DatabaseSizeInfo != null && _DatabaseSizeInfo.IsValid)
                {
                    return _DatabaseSizeInfo;
                }

                using (DataAgent lDataAgent = NewDataAgent())
                {
                    return GetDatabaseSizeInfo(lDataAgent);
                }
            }
        }
        
        /// <summary>
        /// Runs under the same lock as its callers, which is safe because C# locks are re-entrant.
        /// The first call creates the two-minute holder from a direct SqlDataAgent query. Later
        /// calls re-query only once the holder has expired, and keep the previous value when that
        /// query throws GetDatabaseSizeException.
        /// </summary>
        private SqlDataAgent.DatabaseSizeInfo GetDatabaseSizeInfo(DataAgent DataAgent)
        {
            lock (_DALInfoLock)
            {
                if (_DatabaseSizeInfo == null)
                {
                    //initial 
                    SqlDataAgent.DatabaseSizeInfo lDatabaseSizeInfo = ((SqlDataAgent) DataAgent).GetDatabaseSize();
                    _DatabaseSizeInfo = new VolatileData<SqlDataAgent.DatabaseSizeInfo>(lDatabaseSizeInfo, TimeSpan.FromMinutes(2));          
                }
                
                if (!_DatabaseSizeInfo.IsValid)
                {
                    if (!(DataAgent is SqlDataAgent))
                    {
                        throw new NotSupportedException("DAL - No implementation was defined for getting database size of non SQL DataAgent");
                    }

                    try
                    {
                        SqlDataAgent.DatabaseSizeInfo lDatabaseSizeInfo = ((SqlDataAgent)DataAgent).GetDatabaseSize();

                        _DatabaseSizeInfo.Value = lDatabaseSizeInfo;

                    }
                    catch (DataAgent.GetDatabaseSizeException)
                    {
                    //use old data..
                  }
                }

                return _DatabaseSizeInfo;
            }
       }

       /// <summary>
       /// Marks every cache holder that exists as invalid and clears the cached database version.
       /// The provider version, database name and data source name are kept, because they are not
       /// expected to change.
       /// </summary>
       protected virtual void InvalidateDALCachedInfo()
        {
            lock (_DALInfoLock)
            {
                if (_DatabaseSizeInfo != null)
                {
                    _DatabaseSizeInfo.Invalidate();
                }
                if (_DataTimeInDatabase != null)
                {
                    _DataTimeInDatabase.Invalidate();
                }
                if (_DiskFreeSpace != null)
                {
                    _DiskFreeSpace.Invalidate();
                }
                if (_TablesDataInfo != null)
                {
                    _TablesDataInfo.Invalidate();
                }


                _DatabaseVersion = null;
            }
        }

        #region size

        /// <summary>
        /// Total size on disk as reported by the cached GetDatabaseSize result.
        /// </summary>
        public double DatabaseSizeOnDisk
        {
            get { return GetDatabaseSizeInfo().TotalDatabaseSize; }
        }

        /// <summary>
        /// Counts data plus index size. For example, 500 of data and 120 of index gives 620; unused
        /// and log space are left out.
        /// </summary>
        public double DataSizeInDatabase
        {
            get
            {
                SqlDataAgent.DatabaseSizeInfo lDatabaseSizeInfo = GetDatabaseSizeInfo();
                return lDatabaseSizeInfo.DataSize + lDatabaseSizeInfo.DataIndexSize;
            }
        }

        /// <summary>
        /// Refreshed at most once a minute from the database; CheckCanInsert treats the value as
        /// megabytes. A GetDiskFreeSpaceException returns null, while other exceptions propagate to
        /// the caller.
        /// </summary>
        public int? DiskFreeSpace
        {
            get
            {
                try
                {
                    if (!_DiskFreeSpace.IsValid)
                    {
                        using (DataAgent lDataAgent = NewDataAgent())
                        {
                            _DiskFreeSpace.Value = lDataAgent.GetDiskFreeSpace();
                        }
                    }

                    return _DiskFreeSpace;
                }
                catch(DataAgent.GetDiskFreeSpaceException e)
                {
                    return null;
                }                
            }
        }

        #endregion size

        #region Max Size

        public double MaxDataSizeInDatabase
        {
            get
            {
                return _MaxDataSizeInDatabase;
            }
        }

        public bool LimitDataTimeInDatabase
        {
            get
            {
                return _LimitDataTimeInDatabase;
            }
        }

        #endregion Max Size

        #region Data Time

        /// <summary>
        /// Returns the cached data time span while it is valid. Otherwise it opens an agent and
        /// recomputes the span through GetDataTimeInDatabase_Internal, with a five-minute validity.
        /// </summary>
        public TimeSpan? DataTimeInDatabase
        {
            get
            {
                lock (_DALInfoLock)
                {
                    if (_DataTimeInDatabase != null && _DataTimeInDatabase.IsValid)
                    {
                        return _DataTimeInDatabase;
                    }

                    using (DataAgent lDataAgent = NewDataAgent())
                    {
                        return GetDataTimeInDatabase(lDataAgent);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the five-minute holder on first use, then recomputes the value only after
        /// expiry. A null result from the subclass is cached like any other value.
        /// </summary>
        private TimeSpan? GetDataTimeInDatabase(DataAgent DataAgent)
        {
            lock (_DALInfoLock)
            {
                if (_DataTimeInDatabase == null )
                {
                    TimeSpan? lTimeSpan = GetDataTimeInDatabase_Internal(DataAgent);
                    _DataTimeInDatabase = new VolatileData<TimeSpan?>(
                        lTimeSpan,
                        TimeSpan.FromMinutes(5));
                }
                if (!_DataTimeInDatabase.IsValid)
                {
                    TimeSpan? lTimeSpan = GetDataTimeInDatabase_Internal(DataAgent);
                    _DataTimeInDatabase.Value = lTimeSpan;
                }

                return _DataTimeInDatabase;
            }
        }
        #endregion Data Time
        #endregion db size/data time

        #region MaintenanceMode/Mode

        /// <summary>
        /// Hook for subclasses that need to prepare the database state; the base implementation
        /// does nothing.
        /// </summary>
        public virtual void InitializeDBState()
        {
            //No implementation
                    }

        /// <summary>
        /// Changes the recovery model only when the cached provider version is SQL 2008, 2008 R2,
        /// 2012 or 2014. For any other provider, including Unknown, the call does nothing.
        /// </summary>
        public void SetRecoveryMode(SqlDataAgent.RecoveryModel Mode)
        {
            DataAgent.DatabaseProviderVersion lProvider = GetDataProviderVersion();

            if (lProvider == DataAgent.DatabaseProviderVersion.SQL2008 ||
                lProvider == DataAgent.DatabaseProviderVersion.SQL2008R2 || 
                lProvider == DataAgent.DatabaseProviderVersion.SQL2012 || 
                lProvider == DataAgent.DatabaseProviderVersion.SQL2014)
            {
                // The agent is cast with as, so this path depends on the factory returning a
                // SqlDataAgent for these providers.
                using (SqlDataAgent lDataAgent = (NewDataAgent() as SqlDataAgent))
                {
                    lDataAgent.SetRecoveryModel(Mode);
                }
            }
        }

        #endregion MaintenanceMode/Mode

        /// <summary>
        /// Get up-to-date usage information from slave db. Called initially when starting the service.
        /// Note this method does not call the db, but marks the current info as invalid. Data is fetched when get_TotalSize properties are called
        /// </summary>
       public void Refresh()
       {
            InvalidateDALCachedInfo();
        }

       #region request for data
       /// <summary>
       /// Convenience overload that drops the DALErrors output and returns only the package.
       /// </summary>
       public virtual Package RequestData(DALRequestPackage prmRequestPackage)
       {
           DALErrors lErrors;
           return RequestData(prmRequestPackage, out lErrors);
       }

       /// <summary>
       /// This is the most essential method of the reader. The package will be 
       /// synchronously pumped out of the dal.
       /// The time interval of the package is decided based on the latest data 
       /// and the set preferences.
       /// The package will be returned even if not fully filled.
       /// The operation never blocks.
       /// </summary>
       /// <returns></returns>
       public abstract Package RequestData(DALRequestPackage prmRequestPackage, out DALErrors prmErrors);
       #endregion request for data

        #region admin
        /// <summary>
        /// Reports whether new data may be inserted: NotEnoughDiskSpace below the free-space
        /// threshold, ErrorCheckingCanInsert on a connection failure, and NoProblemo otherwise.
        /// </summary>
        public CanInsertStatus CheckCanInsert()
        {
          using (DataAgent lDataAgent = NewDataAgent())
          {
            try
            {
              // Queries the size over this agent, refreshing the shared size cache. An
              // UnableToOpenConnectionException from here ends the check with
              // ErrorCheckingCanInsert.
              GetDatabaseSizeInfo(lDataAgent);

              // DiskFreeSpace opens its own agent. A null result, meaning the free-space read
              // failed, is treated as enough space and lets the insert proceed.
              int? lFreeDiskSpace_mb = DiskFreeSpace;
              if (lFreeDiskSpace_mb.HasValue && lFreeDiskSpace_mb < CRITICAL_DISK_SPACE_THRESHOLD_mb)
              {
                  return CanInsertStatus.NotEnoughDiskSpace;
              }
            }
            catch (DataAgent.UnableToOpenConnectionException)
            {
                return CanInsertStatus.ErrorCheckingCanInsert;
            }

            return CanInsertStatus.NoProblemo;
          }
      }

        /// <summary>
        /// Serves the cached table list while it is valid, otherwise rebuilds it under the same
        /// lock.
        /// </summary>
        public List<TableDataInfo> GetTableInfo()
        {
            lock (_DALInfoLock)
            {
                if (_TablesDataInfo != null && _TablesDataInfo.IsValid)
                {
                    return _TablesDataInfo;
                }

                return GetAndConvertTableInfo();
            }
        }

        public abstract void ShrinkLogger();

        /// <summary>
        /// Stored-procedure failures are swallowed here and are left for higher layers to handle.
        /// Any other exception from the agent propagates.
        /// </summary>
        public void TruncateDatabaseLog()
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                try
                {
                    lDataAgent.TruncateLog();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException)
                {
                    //log will be handled at upper logic.
                }
            }
        }

        public void ShrinkDatabaseLog()
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                try
                {
                    lDataAgent.ShrinkLog();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException)
                {
                    //log will be handled at upper logic.
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as TruncateDatabaseLog: a fresh agent, with
        /// CouldNotRunStoredProcedureException ignored.
        /// </summary>
        public void ReindexTablesIfNeeded()
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                try
                {
                    lDataAgent.ReindexIfNeeded();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException)
                {
                    //log will be handled at upper logic.
                }
            }
        }

        /// <summary>
        /// Rebuilds every index rather than only those the agent judges necessary, and ignores
        /// stored-procedure failures in the same way.
        /// </summary>
        public void RebuildAllIndexes()
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                try
                {
                    lDataAgent.RebuildAllIndexes();
                }
                catch (DataAgent.CouldNotRunStoredProcedureException)
                {
                    //log will be handled at upper logic.
                }
            }
        }

        /// <summary>
        /// Opens a default agent and delegates to the subclass implementation, which decides how
        /// the percentage maps to rows removed.
        /// </summary>
        public void TruncateData(double Percent)
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                TruncateData(Percent, lDataAgent);
            }
        }

        /// <summary>
        /// Same delegation as the percentage overload, but driven by a time span instead of a
        /// percentage.
        /// </summary>
        public void TruncateData(TimeSpan TimeToTruncate)
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                TruncateData(TimeToTruncate, lDataAgent);
            }
        }


        protected abstract void TruncateData(double Percent, DataAgent DataAgent);
        protected abstract void TruncateData(TimeSpan TimeToTruncate, DataAgent DataAgent);

        /// <summary>
        /// Deletes data between the two times through the subclass implementation. Database and
        /// data exceptions propagate to the caller unchanged.
        /// </summary>
        public void DeleteData(long StartTime, long EndTime)
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                try
                {
                    DeleteData(StartTime, EndTime, lDataAgent);
                }
                catch (DataAgent.DatabaseException)
                {
                    throw;
                }
                catch (DataException)
                {
                    throw;
                }
            }

        }
        protected abstract void DeleteData(long StartTime, long EndTime, DataAgent DataAgent);
     

        /// <summary>
        /// Unlike the log maintenance methods, a CouldNotRunStoredProcedureException from the
        /// shrink reaches the caller.
        /// </summary>
        public void ShrinkDatabase()
        {
            using (DataAgent lDataAgent = NewDataAgent())
            {
                try
                {
                    lDataAgent.ShrinkDatabase();
                    return;
                }
                catch (DataAgent.CouldNotRunStoredProcedureException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Remove all null rows. 
        /// </summary>
        public abstract void DeleteNullRows();
        #endregion admin
    }
}
