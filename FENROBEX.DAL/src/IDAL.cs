using System;
using System.Collections.Generic;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data;
using FENROBEX.DBFramework;

namespace FENROBEX.DAL
{
  /// <summary>
  /// Defines the common functionality that the DAL should have.
  /// </summary>
  public interface IDAL : IDatabaseMaintenance, IDisposable
  {
    #region Properties

    /// <summary>
    /// Gets the type of the data source.
    /// </summary>
    DataSourceType DataSourceType { get; }

    /// <summary>
    /// Gets the connection string of the storage.
    /// </summary>
    string ConnectionString { get; }

    /// <summary>
    /// Gets the name of the database.
    /// </summary>
    string DatabaseName { get; }

    /// <summary>
    /// Gets the name of the data source.
    /// </summary>
    string DataSourceName { get; }

    /// <summary>
    /// Gets the version of the provider, i.e. the executable assembly for
    /// this specific DAL.
    /// </summary>
    string DataProviderVersion { get; }

    /// <summary>
    /// Gets the version of the database.
    /// </summary>
    Version DatabaseVersion { get; }

    /// <summary>
    /// The length (time) of the data we store in the data store.
    /// </summary>
    TimeSpan? DataTimeInDatabase { get; }

    /// <summary>
    /// Refresh database status. It performs the following
    /// steps:
    /// 1. Check database connection + set DatabaseStatus property. 
    /// 2. If database connection OK, get database version and compare to DB Schema version.
    ///    If not the same - update database.
    /// 3. If database connection OK, check data integrity and set DatabaseStatus property (DatabaseCorrupt = true).
    /// </summary>
    void Refresh();

    #endregion

    #region Methods

    /// <summary>
    /// The size of data on the disk in MB. this size includes database files size and other configuration
    /// data the provider might save.
    /// </summary>
    double DatabaseSizeOnDisk { get; }

    /// <summary>
    ///  The size of data actually in the database.
    /// </summary>
    double DataSizeInDatabase { get; }

    /// <summary>
    /// Size ceiling used by TruncateData; data is truncated only when the database size exceeds it.
    /// </summary>
    double MaxDataSizeInDatabase { get; }

    /// <summary>
    /// When true, stored data is also limited by age, as reported by DataTimeInDatabase.
    /// </summary>
    bool LimitDataTimeInDatabase { get; }

    /// <summary>
    /// Nullable so that a failed or unsupported free-space check can be told apart from zero free
    /// space.
    /// </summary>
    int? DiskFreeSpace { get; }

    /// <summary>
    /// Gets last database status after connection and database check operations.
    /// </summary>
    DatabaseStatus LastDatabaseStatus { get; }

    /// <summary>
    /// Gets or sets last database status after connection and database check operations + used to set
    /// descriptions for Data Pack scenario 5 (NoRoomDBReadOnly, LowDiskSpaceLimitDB).
    /// </summary>
    DatabaseStatus LastDatabaseStatusImproved { get; set; }

    /// <summary>
    /// Gets the time of last good database connection. null - need to check DatabaseStatus (corrupt, 
    /// invalid version, etc., or there wasn't a successful connection).
    /// </summary>
    DateTime? TimeOfLastGoodDatabaseConnection { get; set; }

    /// <summary>
    /// Gets the time of last bad database connection. null - there was no bad connection.
    /// </summary>
    DateTime? TimeOfLastDatabaseConnectionError { get; set; }

    /// <summary>
    /// Gets the provider's configuration object.
    /// </summary>
    IConfiguration Configuration { get; }

    /// <summary>
    /// Gets the events in the database.
    /// </summary>
    IEvents Events { get; }

    /// <summary>
    /// Gets the scheduler jobs in the database.
    /// </summary>
    IScheduler Scheduler { get; }

    /// <summary>
    /// Gets the templates of the Events in the database.
    /// </summary>
    IEventsTemplates EventsTemplates { get; }

    /// <summary>
    /// Storage for pending events, event triggers, job details and triggered jobs.
    /// </summary>
    IEventTriggeredJobs EventTriggeredJobs { get; }

    /// <summary>
    /// Call before inserting; NotEnoughDiskSpace and ErrorCheckingCanInsert both mean the insert
    /// should not proceed.
    /// </summary>
    CanInsertStatus CheckCanInsert();

    /// <summary>
    /// Gets the number of rows in each table in the database.
    /// </summary>
    /// <returns>List of TableDataInfo.</returns>
    List<TableDataInfo> GetTableInfo();

    /// <summary>
    /// Returns data and metadata from the data source that matches the request.
    /// Catches exceptions.
    /// </summary>
    Package RequestData(DALRequestPackage prmRequestPackage);

    /// <summary>
    /// Gets data and metadata from the data source that matches the request object.
    /// </summary>
    Package RequestData(DALRequestPackage prmRequestPackage, out DALErrors prmErrors);

    /// <summary>
    /// Initializes the storage to have no records
    /// </summary>
    void InitializeDBState();

    /// <summary>
    /// When Database size > MaxDataSizeInDatabase, delete [Percent]% of the oldest data.
    /// </summary>
    void TruncateData(double Percent);

    /// <summary>
    /// When Database size > MaxDataSizeInDatabase, delete data that is older than [TimeToTruncate].
    /// </summary>
    void TruncateData(TimeSpan TimeToTruncate);

    /// <summary>
    /// Deletes data which is between StartTime and EndTime (UTC time).
    /// </summary>
    void DeleteData(long StartTime, long EndTime);

    /// <summary>
    /// Check database connection
    /// </summary>
    bool CheckDatabaseConnection();
    /// <summary>
    /// Compares the stored database version with the schema version, as in step 2 of Refresh.
    /// </summary>
    DatabaseVersionStatus ValidateDatabaseVersion();
    /// <summary>
    /// Checks the data for corruption, as in step 3 of Refresh; only meaningful once the connection
    /// check has passed.
    /// </summary>
    bool ValidateDataIntegrity();

    /// <summary>
    /// Sets the recovery model of the SQL Server data agent.
    /// </summary>
    void SetRecoveryMode(FENROBEX.DBFramework.SqlDataAgent.RecoveryModel Mode);

    #endregion

  }
}
