/*
 * Abstract base for a data access layer that declares the event, log and removal operations a
 * derived class implements, and supplies the shared helpers. The status map from mapping
 * parameters to table and column names is built lazily on first lookup, under a reader-writer
 * lock, by the derived class's BuildStatusCache. Lookups that miss can create a new entry, persist
 * it through InsertStatusItemIntoMapTable, and cache it. The exception logging overload formats
 * the inner-exception chain, stack frames and OS details into the record before passing it to the
 * abstract insert. Dispose releases the lock and the configuration cache, which this class never
 * assigns itself.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.DataBase.DAL
{
  public abstract class PQSDAL : IDisposable
  {
    /// <summary>
    /// Table-name constants offered to derived classes; nothing in this class reads them.
    /// </summary>
    protected const string EVENTS_TABLE = "Ev_Events";
    protected const string LOG_RECORD = "Log_Record";
    protected const string LOG_DATA = "Log_Data";

    /// <summary>
    /// Pairs a configuration value and timestamp with an integer ID. Ordering follows the wrapped
    /// ConfigurationValueAndTimes comparison, while equality looks only at the ID.
    /// </summary>
    protected class ConfigurationAndID : IComparable
    {
      private int _ID;
      private ConfigurationValueAndTimes<BaseValue> _configAndTime;

      public ConfigurationAndID(BaseValue configValue, long timestamp, int id)
      {
        this._configAndTime = new ConfigurationValueAndTimes<BaseValue>(configValue, timestamp);
        this._ID = id;
      }

      public int ID { get { return this._ID; } }
      public ConfigurationValueAndTimes<BaseValue> ConfigAndTime { get { return this._configAndTime; } }

      /// <summary>
      /// Sort order is delegated entirely to the wrapped value-and-time pair; the ID plays no part.
      /// </summary>
      public int CompareTo(object obj)
      {
        ConfigurationAndID configID = obj as ConfigurationAndID;
        return this._configAndTime.CompareTo(configID.ConfigAndTime);
      }

      /// <summary>
      /// Two instances with the same ID are equal even if their values or timestamps differ.
      /// </summary>
      public override bool Equals(object obj)
      {
        ConfigurationAndID configID = obj as ConfigurationAndID;
        return this._ID == configID._ID;
      }

      public override int GetHashCode()
      {
        return this._ID + this._configAndTime.GetHashCode();
      }

      public override string ToString()
      {
        // Returns only the ID, for example "42".
        return this._ID.ToString();
      }
    }

    protected string _connectionString;
    protected ConfigurationCacheBase _configurationCache;
    /// <summary>
    /// Maps each parameter to its table and column. It is replaced with a fresh dictionary when the
    /// lazy build runs.
    /// </summary>
    protected Dictionary<MappingParameterBase, TableNameAndColumnName> _statusCache;
    /// <summary>
    /// Per-table column counts, recreated empty alongside _statusCache at build time.
    /// </summary>
    protected Dictionary<string, int> _tableNumberOfColumnsStatusCache;
    /// <summary>
    /// Guards both caches: readers share the lock, while the build and cache inserts take it
    /// exclusively.
    /// </summary>
    protected System.Threading.ReaderWriterLockSlim _mappingStatusLock;
    /// <summary>
    /// Set once the cache has been built; nothing in this class clears it, so the build runs at
    /// most once after success.
    /// </summary>
    private bool _buildStatusCacheFlag;

    public PQSDAL(string connectionString)
    {
      _connectionString = connectionString;
      _mappingStatusLock = new System.Threading.ReaderWriterLockSlim();
      _buildStatusCacheFlag = false;
    }

    #region Events

    public abstract long InsertEvent(EventBase eventBase, bool insertAdditionalData = true);
    public abstract void InsertEventContainer(ref EventsContainer eventsContainer);
    public abstract void UpdateEventStatus(long systemID, EventStatusEnum eventStatus);
    public abstract void UpdateEventMask(long systemID, bool isMasked);
    public abstract void UpdateEventMask(List<long> systemID, bool isMasked);
    public abstract void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment);
    public abstract void UpdateEventAttachment(long systemID, string attachment);
    public abstract void UpdateEventAdditionalData(long systemID, string additionalData);
    public abstract EventsContainer GetEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "");
    public abstract List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsConfirations, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false);
    public abstract List<SystemEvent> GetSystemEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "");

    public abstract void RemoveAllEvents();
    public abstract void RemoveAllEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteSystemEvents, bool isDeleteOverlapEvents);
    public abstract void RemoveAllPQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents);
    public abstract void RemovePQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents, List<uint> eventConfigIDList);
    public abstract void RemoveAllSystemEventsInTimeRange(long startTimeTicks, long endTimeTicks);
    public abstract long GetLastEventID();

    #endregion Events

    #region Logging
    public abstract void InsertLogEventRecord(LogEventRecord logRecord);

    /// <summary>
    /// Convenience overload that wraps the arguments in a record with the default owner "system"
    /// and no exception details.
    /// </summary>
    public void InsertLogEventRecord(LogEventLevelEnum levelType, string message, KeywordTagEnum keywordTag, string owner = "system")
    {
      LogEventRecord lr = new LogEventRecord(levelType, message, keywordTag, owner);
      InsertLogEventRecord(lr);
    }

    /// <summary>
    /// Fills the exception fields from ex and its inner chain, then inserts the record through the
    /// abstract overload.
    /// </summary>
    public void InsertLogEventRecord(LogEventLevelEnum levelType, string message, KeywordTagEnum keywordTag, Exception ex, string owner = "system")
    {
      LogEventRecord lr = new LogEventRecord(levelType, message, keywordTag, owner);

      lr.ExceptionData = GetInnerExceptionMessage(ex);
      lr.TraceData = GetTraceInformation(ex);
      lr.SystemInformation = GetSystemInformation();
      lr.ExceptionType = ex.GetType().ToString();
      // Marks the record as carrying the extra exception, trace and system fields set above.
      lr.IsContainsLogData = true;

      InsertLogEventRecord(lr);
    }

    public abstract List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs);
    #endregion Logging

    public abstract void RemoveAllEventsRecords();

    public Dictionary<MappingParameterBase, TableNameAndColumnName> StatusCache
    {
      get { return _statusCache; }
      set { _statusCache = value; }
    }

    #region Data Base Parameter

    /// <summary>
    /// Get the table and column that related to the given parmaeter (usully configuration)
    /// </summary>
    /// <param name="param">The parameter that need to retrive the table and column values</param>
    /// <returns>Table and column name</returns>
    protected TableNameAndColumnName GetStatusParameterTableAndColumn(MappingParameterBase param)
    {
      // Double-checked build: the unlocked test skips locking once built, and the re-test inside
      // the write lock lets only one of several racing threads run the build.
      if(!_buildStatusCacheFlag)
      {
        _mappingStatusLock.EnterWriteLock();
        try
        {
          if (!_buildStatusCacheFlag)
          {
            _statusCache = new Dictionary<MappingParameterBase, TableNameAndColumnName>();
            _tableNumberOfColumnsStatusCache = new Dictionary<string, int>();
            // Runs with the write lock held, on freshly created empty dictionaries, so the derived
            // class fills them without interference.
            BuildStatusCache();
            // Set only after the build completes; if BuildStatusCache throws, the flag stays false
            // and the next call rebuilds from new empty dictionaries.
            _buildStatusCacheFlag = true;
          }
        }
        finally { _mappingStatusLock.ExitWriteLock(); }      
      }

      TableNameAndColumnName tableAndColumn = null;
      
      _mappingStatusLock.EnterReadLock();

      try
      {
        if (_statusCache.TryGetValue(param, out tableAndColumn))
        {
          return tableAndColumn;
        }
      }
      finally
      {
        _mappingStatusLock.ExitReadLock();
      }

      // Reached on a miss, so the caller receives null.
      return tableAndColumn;
    }

    /// <summary>
    /// Perform the following proceders:
    /// 1. Get the table anc column name that is relavent to the given MappingParameter type
    /// 2. If the table and column is not existed in the cache tabled, the method create new column in the status data table
    ///    and also store this new entry to the cache data structure
    /// </summary>
    /// <param name="param">The MappingParameter that holds all needed information the will help in the above procders</param>
    protected TableNameAndColumnName GetAndCreateStatusParameterTableAndColumn(MappingParameterBase param)
    {
      // Same lazy, double-checked cache build as in GetStatusParameterTableAndColumn.
      if (!_buildStatusCacheFlag)
      {
        _mappingStatusLock.EnterWriteLock();
        try
        {
          if (!_buildStatusCacheFlag)
          {
            _statusCache = new Dictionary<MappingParameterBase, TableNameAndColumnName>();
            _tableNumberOfColumnsStatusCache = new Dictionary<string, int>();
            BuildStatusCache();
            _buildStatusCacheFlag = true;
          }
        }
        finally { _mappingStatusLock.ExitWriteLock(); }
      }

      TableNameAndColumnName tableAndColumn = null;

      _mappingStatusLock.EnterReadLock();
      try
      {
        if (_statusCache.TryGetValue(param, out tableAndColumn))
        {
          return tableAndColumn;  // We already have this parameter inside the current cache
        }
      }
      finally
      {
        _mappingStatusLock.ExitReadLock();
      }

      // Miss path: derive the table and column, persist the mapping, then cache it. These steps
      // run outside the lock.
      tableAndColumn = CreateTableAndColumnForParameter(param);
      
      InsertStatusItemIntoMapTable(param, tableAndColumn);

      // The indexer assignment, rather than Add, means a thread storing a key already added by
      // another thread overwrites it instead of throwing.
      _mappingStatusLock.EnterWriteLock();

      try
      {
        _statusCache[param] = tableAndColumn;
      }
      finally
      {
        _mappingStatusLock.ExitWriteLock();
      }

      return tableAndColumn;
    }

    /// <summary>
    /// Only TableType.Status yields a result: the MappingStatusParameter's table name with an empty
    /// column name. Regular, Analysis and any other value return null, and the cast assumes every
    /// Status parameter is a MappingStatusParameter.
    /// </summary>
    protected TableNameAndColumnName CreateTableAndColumnForParameter(MappingParameterBase param)
    {
      TableNameAndColumnName tableAndColumn = null;

      switch (param.TableType)
      {
        case TableType.Status:
          tableAndColumn = new TableNameAndColumnName(((MappingStatusParameter)param).TableName, string.Empty);
          break;

        case TableType.Regular:
          break;

        case TableType.Analysis:
          break;
      }

      return tableAndColumn;
    }

    protected abstract void BuildStatusCache();
    /// <summary>
    /// Receives the result of CreateTableAndColumnForParameter, which can be null for non-Status
    /// parameters.
    /// </summary>
    protected abstract void InsertStatusItemIntoMapTable(MappingParameterBase param, TableNameAndColumnName tableNameAndColumnName);

    public string ConnectionString
    {
      get { return _connectionString; }
      protected set { _connectionString = value; }
    }


    #endregion Data Base Parameter

    #region Private Methods

    /// <summary>
    /// Produces the OS version string followed by " / Platform - " and the PlatformID name, for
    /// example "... / Platform - Win32NT".
    /// </summary>
    private string GetSystemInformation()
    {
      string ret = string.Empty;

      var os = Environment.OSVersion;
      ret += (string)os.VersionString;
      ret += " / Platform - " + os.Platform.ToString();

      return ret;
    }

    /// <summary>
    /// Walks from ex through each InnerException and numbers every level from 1. An outer
    /// InvalidOperationException wrapping an IOException gives "1 -
    /// System.InvalidOperationException", its message, then "2 - System.IO.IOException" and its
    /// message. A null ex gives an empty string.
    /// </summary>
    private string GetInnerExceptionMessage(Exception ex)
    {
      Exception currEx = ex;
      string exStr = string.Empty;
      int count = 1;

      while (currEx != null)
      {
        exStr += count.ToString() + " - ";
        exStr += currEx.GetType().ToString() + "\r\n";
        exStr += "--- Msg: " + currEx.Message;
        exStr += "\r\n";
        currEx = currEx.InnerException;
        count++;
      }

      return exStr;
    }
    /// <summary>
    /// Emits four lines per stack frame: file, method and line, then a blank line. File name and
    /// line number come out null and 0 when no debug symbols are available.
    /// </summary>
    private string GetTraceInformation(Exception ex)
    {
      string exStr = string.Empty;

      // This trace is used only for its frame count; file details come from the file-info trace
      // built inside the loop.
      System.Diagnostics.StackTrace currStakTrace = new System.Diagnostics.StackTrace(ex);

      for (int i = 0; i < currStakTrace.FrameCount; i++)
      {
        // The overload with true captures file names and line numbers, which the frame lookups
        // below read.
        System.Diagnostics.StackTrace tempStackTrace = new System.Diagnostics.StackTrace(ex, true);

        String fileName = tempStackTrace.GetFrame(i).GetFileName();
        // Keeps only the file name and drops the directory; Path.GetFileName passes null through
        // unchanged.
        fileName = System.IO.Path.GetFileName(fileName);

        int lineNumber = tempStackTrace.GetFrame(i).GetFileLineNumber();

        String methodName = tempStackTrace.GetFrame(i).GetMethod().Name;

        exStr += "Err: " + fileName + "\r\n";
        exStr += "--- Nme: " + methodName + "\r\n";
        exStr += "--- Lne: " + lineNumber.ToString() + "\r\n";
        exStr += "\r\n";
      }

      return exStr;
    }

    #endregion Private Methods

    /// <summary>
    /// Virtual so derived classes can release their own resources as well.
    /// </summary>
    public virtual void Dispose()
    {
      _mappingStatusLock.Dispose();
      _configurationCache.Dispose();
    }
  }
}
