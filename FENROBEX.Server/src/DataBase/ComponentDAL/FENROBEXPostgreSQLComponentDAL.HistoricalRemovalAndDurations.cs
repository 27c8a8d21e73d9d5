/*
 * Removes historical measurement data and computes time ranges, durations and coverage for
 * historical parameters in PostgreSQL. Historical data lives in index tables whose rows hold
 * TimeID, StartTime and EndTime, and in data tables keyed by the same TimeID; most methods join
 * the two, or filter one by TimeIDs taken from the other. The removal methods first call
 * LoadHistoryCache and group the cached entries by index table. They then build SQL scripts that
 * clear the data tables before their index table, and send those scripts through ExecuteNonQuery.
 * The query methods open their own PostgreSQLDataAgent per call, some inside a ReadCommitted
 * transaction, and some raise and lower _connectionCounter around the work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using FENROBEX.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using TelroLor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
  public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
  {

    /// <summary>
    /// Returns true as soon as one MeasurementParameters row with FetchDataMethodFlag 4 is read. An
    /// empty result gives false, and so does any exception while opening or querying, because the
    /// catch swallows it.
    /// </summary>
    public override bool IsServerNeedsToCalculateParameters()
    {
      SelectQuery sqlQuery = new SelectQuery("SELECT Parameter FROM MeasurementParameters WHERE FetchDataMethodFlag = 4");
      using (PostgreSQLDataAgent _dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
      {
        try
        {
          _dataAgent.OpenConnection();

          using (DbDataReader dr = _dataAgent.ExecuteReader(sqlQuery))
          {
            if (dr.Read())
            {
              return true;
            }
          }
        }
        catch
        {
        }
      }
      return false;
    }
    #region <RemoveData>

    /// <summary>
    /// 0151 - Add Remove data functionality
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    /// <param name="isDeleteOverlapHistoricalData"></param>
    public override void RemoveHistoricalData(long startTime, long endTime, bool isDeleteOverlapHistoricalData)
    {
      // LoadHistoryCache must run first so that _historicalCache holds the entries used below to
      // find every index table and its data tables.
      LoadHistoryCache();
      string whereCondition = String.Empty;
      List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexValues = _historicalCache.Values.ToList();

      // Groups data tables under their index table. The HashSet keeps one entry per data table, so
      // a table with several cached columns gets one DELETE. Example: columns in tables A, A and
      // B, all on index table X, give X → {A, B}.
      Dictionary<string, HashSet<string>> indexTableToParamTableMap = new Dictionary<string, HashSet<string>>();
      foreach (TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex in tableNameAndColumnNameAndIndexValues)
      {
        string dataTableName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName;
        string indexTableName = tableNameAndColumnNameAndIndex.HistoricalIndexTableName;
        HashSet<string> tableNameHashSet;
        // Add TableName To Map
        if (!indexTableToParamTableMap.TryGetValue(indexTableName, out tableNameHashSet))
        {
          tableNameHashSet = new HashSet<string>();
          indexTableToParamTableMap.Add(indexTableName, tableNameHashSet);
        }
        tableNameHashSet.Add(dataTableName);
      }

      ScriptQuery scriptQuery;
      List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

      // Handle indexTables
      HashSet<string> tableNamesHashSet;
      foreach (KeyValuePair<string, HashSet<string>> indexTableNameAndTableNames in indexTableToParamTableMap)
      {
        string indexTableName = indexTableNameAndTableNames.Key;
        // The temp table is dropped and recreated for each index table, so TimeIDs gathered for
        // one index table never feed the deletes of another.
        string createTemporaryTables = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
        if (isDeleteOverlapHistoricalData)
        {
          // Overlap mode picks any interval that intersects the request. Example: start 100, end
          // 200 selects an interval 150..250, because 100 < 250 and 200 > 150.
          whereCondition = "SELECT TimeID FROM " + indexTableName + " WHERE " + startTime + " < EndTime AND " + endTime + " > StartTime; ";
        }
        else
        {
          // Without overlap, only intervals lying wholly inside the request are picked. With start
          // 100 and end 200, an interval 150..250 is rejected because 200 >= 250 fails, while
          // 120..180 is kept.
          whereCondition = "SELECT TimeID FROM " + indexTableName + " WHERE " + startTime + " <= StartTime AND " + endTime + " >= EndTime; ";
        }
        whereCondition = "INSERT INTO TimeIDTableTEMP(TimeID) " + whereCondition;
        scriptQuery = new ScriptQuery(createTemporaryTables + whereCondition);
        scriptQueryList.Add(scriptQuery);

        tableNamesHashSet = indexTableNameAndTableNames.Value;
        foreach (string tableName in tableNamesHashSet)
        {
          // Each data table on this index table is cleared by the TimeIDs in the temp table; the
          // index table's own rows are deleted after these statements.
          scriptQuery = new ScriptQuery("DELETE FROM " + tableName + " WHERE TimeID IN (SELECT * FROM TimeIDTableTEMP); ");
          scriptQueryList.Add(scriptQuery);
        }

        scriptQuery = new ScriptQuery("DELETE FROM " + indexTableName + " WHERE TimeID IN (SELECT * FROM TimeIDTableTEMP);");
        scriptQueryList.Add(scriptQuery);
      }

      // If the history cache is empty, no temp table is ever created, so this DROP allows its absence.
      scriptQuery = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP;");
      scriptQueryList.Add(scriptQuery);


      // Execute Script
      _connectionCounter++;
      // All statements go in one ExecuteNonQuery call, in the order they were added: per index
      // table, fill the temp table, clear data tables, clear the index table, then the final drop.
      using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
      {        
        dataAgent.ExecuteNonQuery(scriptQueryList);
      }
      _connectionCounter--;
    }

    public override void RemoveHistoricalData(long maxTimeIDToDeleteFromBaseTable)
    {
      // The cache gives the set of index tables to data tables; index tables absent from it are
      // skipped in the loop below.
      LoadHistoryCache();
      ScriptQuery scriptQuery;
      // -1 means no end time has been found yet. It gates the one-time MAX(EndTime) lookup, and
      // after the loop it decides whether the 15-minute extended table is trimmed.
      long endTimeWithMaxTimeIdLong = -1;

      List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexValues = _historicalCache.Values.ToList();
      Dictionary<string, HashSet<string>> indexTableToParamTableMap = new Dictionary<string, HashSet<string>>();

      // Build a map of index table to param table
      foreach (TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex in tableNameAndColumnNameAndIndexValues)
      {
        string dataTableName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName;
        string indexTableName = tableNameAndColumnNameAndIndex.HistoricalIndexTableName;
        // Add TableName To Map
        if (!indexTableToParamTableMap.TryGetValue(indexTableName, out var tableNameList))
        {
          tableNameList = new HashSet<string>();
          indexTableToParamTableMap.Add(indexTableName, tableNameList);
        }
        tableNameList.Add(dataTableName);
      }

      StringBuilder sb = new StringBuilder();
      List<ScriptQuery> queryList = new List<ScriptQuery>();
      // IMPORTANT NOTE: TimeIDs should not be deleted if maxTimeIDToDeleteFromBaseTable > TimeID (in other tables) otherwise there will be missing data.
      // So we need to find the correct TimeID that starts at maximum of 15 minutes interval that is bigger then the next maximum 15 minutes interval interval

      // Get BaseTable and not the base base table since the historical seeds belong to the base table
      var baseTableNameToIndexTableMappingCache = new Dictionary<string, int>(this._indexMappingCache);
      // The loop below enumerates a copy of _indexMappingCache made just above. The end-time
      // lookup is enabled only when that mapping has an "ISN" key.
      bool is15MinutesTableExist = baseTableNameToIndexTableMappingCache.Keys.Contains("ISN");
      // Iterate over the index tables to delete old TimeID
      foreach (KeyValuePair<string, int> indexTableNameToMapping in baseTableNameToIndexTableMappingCache)
      {
        string key = indexTableNameToMapping.Key;
        int value = indexTableNameToMapping.Value;
        // GetIndexTableName turns the mapping's integer into the index table name, which is then
        // matched against the names grouped from the history cache.
        string indexTableName = GetIndexTableName(value);
        // Only Time Intervals that in the historicalCache is relevant
        if (indexTableToParamTableMap.TryGetValue(indexTableName, out var tableNameList))
        {
          // Calculate the time range of the current index table interval
          SyncInterval syncInteval = null;
          // Continuous measurements has another kind of table name
          if (!key.StartsWith("ISX"))
          {
            // Keys without the "ISX" prefix must parse as an IntervalSynchronized name. A key that
            // fails to parse leaves syncInteval null, and that table is not trimmed.
            if (Enum.TryParse<IntervalSynchronized>(key, out IntervalSynchronized syncIntervalEnum))
            {
              syncInteval = new SyncInterval(syncIntervalEnum);
            }
          }
          else
          {
            // For "ISX" keys, the text after the three-character prefix is parsed as a float and
            // used to build the interval. Text that is not a number makes float.Parse throw.
            syncInteval = new SyncInterval(float.Parse(key.Remove(0, 3)));
          }
          // The Msrmnt15MinAggregationExtended table is left out here and trimmed separately after
          // the loop, using an end time instead of a scaled TimeID.
          if (syncInteval != null && key.Equals(IntervalSynchronized.Msrmnt15MinAggregationExtended.ToString()) == false)
          {
            // We need to round the numbers
            long adjustedRoundedMaxTimeIDToDelete = (long)((maxTimeIDToDeleteFromBaseTable) / (syncInteval.TimeIntervalInSec / 60d));
            // Only the first table reached while "ISN" exists that yields an end time fixes it. That table is
            // whichever one the dictionary enumerates first, and the 15-minute-extended table
            // below is trimmed up to that same end time.
            if (is15MinutesTableExist && endTimeWithMaxTimeIdLong == -1)
            {
              // Get the last timeID that has end time or endTime - 1
              scriptQuery = new ScriptQuery("SELECT MAX(EndTime) FROM " + indexTableName + " WHERE TimeID <= " + adjustedRoundedMaxTimeIDToDelete.ToString() + ";");
              // The lookup uses its own short-lived connection. The delete scripts are only
              // collected here and run at the end.
              using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
              {
                dataAgent.OpenConnection();
                using (DbDataReader dr = dataAgent.ExecuteReader(scriptQuery))
                {
                  if (dr.Read() && !dr.IsDBNull(0))
                  {
                    // A NULL MAX (no rows at or below the limit) leaves the value at -1.
                    endTimeWithMaxTimeIdLong = dr.GetInt64(0); //0 is the column index of MAX(EndTime)
                  }
                }
              }
            }
            // Iterate over all the tables that belong to the index table have been found.
            sb.Clear();
            // One script per index table: a DELETE for every data table, then one for the index
            // table, all bounded by the same scaled TimeID.
            foreach (string paramTableName in tableNameList)
            {
              sb.Append("DELETE FROM ").Append(paramTableName).Append(" WHERE TimeID <= ").Append(adjustedRoundedMaxTimeIDToDelete).Append(";");
            }
            // Then delete the index table
            sb.Append("DELETE FROM ").Append(indexTableName).Append(" WHERE TimeID <= ").Append(adjustedRoundedMaxTimeIDToDelete).Append(";");

            scriptQuery = new ScriptQuery(sb.ToString());
            queryList.Add(scriptQuery);
          }
        }
      }

      // Handle 15 Minutes String handle 15 minutes table
      if (endTimeWithMaxTimeIdLong != -1)
      {
        // Runs only when an end time was found above and the mapping contains the extended
        // 15-minute table, whose index table must also appear in the history cache.
        if (baseTableNameToIndexTableMappingCache.TryGetValue(IntervalSynchronized.Msrmnt15MinAggregationExtended.ToString(), out var intIntervalTable))
        {
          string intIntervalTableName = GetIndexTableName(intIntervalTable);
          if (indexTableToParamTableMap.TryGetValue(intIntervalTableName, out var dataTableName))
          {
            long intervalTimeID = -1;
            // Finds the largest extended TimeID whose interval ends at or before the recorded end
            // time. Example: with end time 5000, intervals ending at 4000 (TimeID 7) and 6000
            // (TimeID 8) give 7.
            scriptQuery = new ScriptQuery("SELECT MAX(TimeID) FROM " + intIntervalTableName + " WHERE EndTime <= " + endTimeWithMaxTimeIdLong.ToString() + ";");
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
              dataAgent.OpenConnection();
              using (DbDataReader dr = dataAgent.ExecuteReader(scriptQuery))
              {
                if (dr.Read() && !dr.IsDBNull(0))
                {
                  // If no extended interval ends at or before the end time, MAX returns NULL
                  // and the value stays -1.
                  intervalTimeID = dr.GetInt64(0); //0 is the column index of MAX(TimeID)
                }
              }
            }
            // A NULL result leaves -1, and the extended table is then not trimmed at all.
            if (intervalTimeID != -1)
            {
              sb.Clear();
              foreach (string paramTableName in dataTableName)
              {
                sb.Append("DELETE FROM ").Append(paramTableName).Append(" WHERE TimeID <= ").Append(intervalTimeID).Append(";");
              }
              // Then delete the index table
              sb.Append("DELETE FROM ").Append(intIntervalTableName).Append(" WHERE TimeID <= ").Append(intervalTimeID).Append(";");

              scriptQuery = new ScriptQuery(sb.ToString());
              queryList.Add(scriptQuery);
            }
          }
        }
      }
      // Execute Script
      using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
      {
        // All collected scripts are executed together, after every SELECT lookup has finished.
        dataAgent.ExecuteNonQuery(queryList);
      }
    }

    #endregion

    // Summary

    protected override Dictionary<MeasurementParameterBase, TimeRangeInTicks> GetHistoricalParameterTimeRange(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramMap)
    {
      // For each parameter, finds the earliest StartTime and latest EndTime among index rows whose
      // TimeID has a non-null value in the parameter's column.
      var resultDictionary = new Dictionary<MeasurementParameterBase, TimeRangeInTicks>();
      _connectionCounter++;
      PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
      dataAgent.OpenConnection();
      // Every per-parameter query shares this one connection inside a ReadCommitted transaction.
      dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

      try
      {
        foreach (var pair in paramMap)
        {
          string sqlString = "SELECT MAX(EndTime), MIN(StartTime) FROM " + pair.Key.HistoricalIndexTableName + " WHERE TimeID IN (SELECT TimeID FROM " + pair.Key.TableNameAndColumnName.TableName + " WHERE " + pair.Key.TableNameAndColumnName.ColumnName + " IS NOT NULL)";
          SelectQuery sqlQuery = new SelectQuery(sqlString);
          // These defaults survive when MIN and MAX return NULL because the column has no values.
          // The range then runs from long.MinValue to long.MaxValue.
          long minTime = long.MinValue;
          long maxTime = long.MaxValue;

          //Execute Query
          using (DbDataReader dr = dataAgent.ExecuteReader(sqlQuery))
          {
            while (dr.Read())
            {
              if (!DBNull.Value.Equals(dr[0]))
              {
                maxTime = dr.GetInt64(0);
              }
              if (!DBNull.Value.Equals(dr[1]))
              {
                minTime = dr.GetInt64(1);
              }
            }

            TimeRangeInTicks timeRange = new TimeRangeInTicks(minTime, maxTime);
            // Dictionary.Add throws if two map entries share the same parameter object, and that
            // exception propagates out of the method.
            resultDictionary.Add(pair.Value, timeRange);
          }
        }
      }
      catch (Exception e)
      {
        throw e;
      }
      finally
      {
        // In every outcome, the transaction is committed, the agent is closed and disposed, and
        // the counter is lowered to match the increment at entry.
        dataAgent.CommitTransaction();
        dataAgent.CloseConnection();
        dataAgent.Dispose();
        _connectionCounter--;
      }
      return resultDictionary;
    }

    public override List<Tuple<long, long>> GetNumOfMsrPrmStartAndEndTimesInTimeRange(long startTime, long endTime, TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex)
    {
      // Returns start and end tick pairs for intervals overlapping the request, ordered by
      // StartTime. Both bounds are strict: with a request 100..200, an interval 200..300 is
      // excluded because StartTime < 200 fails.
      var startAndEndTimeList = new List<Tuple<long, long>>();
      SelectQuery sqlQuery = new SelectQuery(string.Format("SELECT {0}, StartTime, EndTime FROM {1} I INNER JOIN {2} D ON I.TimeID = D.TimeID WHERE Endtime > {3} AND StartTime < {4} ORDER BY StartTime;", tableNameAndColumnNameAndIndex.TableNameAndColumnName.ColumnName, tableNameAndColumnNameAndIndex.HistoricalIndexTableName, tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName, startTime, endTime));

      using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
      {
        dataAgent.OpenConnection();

        using (DbDataReader dr = dataAgent.ExecuteReader(sqlQuery))
        {
          while (dr.Read())
          {
            // Column 0 is the parameter's value. It only filters out rows where it is null and is
            // not itself returned.
            if (!dr.IsDBNull(0))
            {
              long intervalStartTimeTicks = dr.GetInt64(1);
              long intervalEndTimeTicks = dr.GetInt64(2);
              startAndEndTimeList.Add(new Tuple<long, long>(intervalStartTimeTicks, intervalEndTimeTicks));
            }
          }
        }
      }
      return startAndEndTimeList;
    }

    /// <summary>
    /// Calculate duration for historical params.
    /// <para>Since there are 3 cases for intervals each case has a different sql query.</para>
    /// 1) 15/60 minutes interval.
    /// 2) continuous measurements interval.
    /// 3) Measurement start/stop time interval.
    /// </summary>
    /// <param name="paramMap">one MeasurementParameterMap or a list of.</param>
    protected override Dictionary<MeasurementParameterBase, PQZTimeSpan> GetHistoricalParameterDurationInTimeRange(long reqStartTimeTicks, long reqEndTimeTicks, Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramMap)
    {
      // One connection serves every parameter without a transaction; it is closed in the finally
      // block.
      var resultDictionary = new Dictionary<MeasurementParameterBase, PQZTimeSpan>();
      PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
      dataAgent.OpenConnection();
      try
      {
        foreach (var pair in paramMap)
        {
          MeasurementParameterBase param = pair.Value;
          // The index table name comes from HistoricalIndexTableID through GetIndexTableName, not
          // from the HistoricalIndexTableName property.
          string indexTableName = GetIndexTableName(pair.Key.HistoricalIndexTableID);

          // Base Mapping Aggregation 15/60 SQL Query
          if (param.SyncInterval.SyncIntervalEnum != IntervalSynchronized.Msrmnt15MinAggregationExtended)
          {
            // Calculate not null rows in table division interval of param.
            // (COUNT returns the number of non-null values in the expression.)
            // Calculate with time intervals - min and max.
            // Count all evaluations.

            StringBuilder stringBuilder = new StringBuilder();
            // One aggregate row comes back over all overlapping intervals: earliest start, latest
            // end, and the count of non-null values in the parameter's column.
            stringBuilder.Append("SELECT MIN(StartTime), MAX(EndTime), COUNT(").Append(pair.Key.TableNameAndColumnName.ColumnName).Append(") FROM ")
                .Append(pair.Key.TableNameAndColumnName.TableName).Append(" INNER JOIN ").Append(indexTableName).Append(" ON ")
                .Append(pair.Key.TableNameAndColumnName.TableName).Append(".TimeID").Append(" = ")
                .Append(indexTableName).Append(".TimeID").Append(" WHERE StartTime < ").Append(reqEndTimeTicks).Append(" AND ").Append(reqStartTimeTicks).Append(" < EndTime;");

            SelectQuery sqlQuery = new SelectQuery(stringBuilder.ToString());
            // When no interval overlaps, MIN is NULL and the row is skipped, so 0, 0, 0 are passed
            // on.
            long minimumStartTime = 0;
            long maximumEndTime = 0;
            long rowsCount = 0;

            using (DbDataReader dr = dataAgent.ExecuteReader(sqlQuery))
            {
              while (dr.Read())
              {
                if (!dr.IsDBNull(0))
                {
                  minimumStartTime = dr.GetInt64(0); // Start Time.
                  maximumEndTime = dr.GetInt64(1); // End Time.
                  rowsCount = dr.GetInt64(2); // Number of Rows.
                }
              }
            }

            // The count, the interval kind, the request bounds and the actual span are passed to
            // GetDurationFromNumOfRows, which turns them into the duration.
            PQZTimeSpan duration = GetDurationFromNumOfRows(rowsCount, param.SyncInterval.SyncIntervalEnum, reqStartTimeTicks, reqEndTimeTicks, minimumStartTime, maximumEndTime);
            resultDictionary.Add(pair.Value, duration);
          }
          // SQL Query for Continuous Measurements or combination of some number with 10^X synced parameters.
          else
          {
            // Select all time intervals divisions of the param.
            // If there was a value in param so add it to duration.
            StringBuilder stringBuilder = new StringBuilder();
            // Extended intervals have no fixed length, so each matching row's own span is read and
            // summed instead of counted.
            stringBuilder.Append("SELECT StartTime, EndTime FROM ").Append(pair.Key.TableNameAndColumnName.TableName).Append(" INNER JOIN ").Append(indexTableName)
                .Append(" ON ").Append(pair.Key.TableNameAndColumnName.TableName).Append(".TimeID").Append(" = ").Append(indexTableName).Append(".TimeID").Append(" WHERE ")
                .Append(pair.Key.TableNameAndColumnName.ColumnName).Append(" IS NOT NULL ").Append("AND StartTime < ").Append(reqEndTimeTicks).Append(" AND ").Append(reqStartTimeTicks).Append(" < EndTime;");

            SelectQuery sqlQuery = new SelectQuery(stringBuilder.ToString());
            long startTime = 0;
            long endTime = 0;
            long numberOfTicks = 0;

            using (DbDataReader dr = dataAgent.ExecuteReader(sqlQuery))
            {
              while (dr.Read())
              {
                startTime = dr.GetInt64(0); // Start Time.
                endTime = dr.GetInt64(1); // End Time.
                // Each full span is added without clipping to the request. With a request
                // 100..200, an interval 50..150 adds 100 ticks.
                numberOfTicks += (endTime - startTime);
              }
            }

            PQZTimeSpan result = PQZTimeSpan.Zero;
            // A total of zero or less leaves the result at PQZTimeSpan.Zero.
            if (numberOfTicks > 0)
            {
              result = PQZTimeSpan.FromPQZTicks(numberOfTicks);
            }
            resultDictionary.Add(pair.Value, result);
          }
        }
        return resultDictionary;
      }
      catch (Exception e)
      {
        throw e;
      }
      finally
      {
        dataAgent.CloseConnection();
      }
    }

    public override PQZTimeSpan GetDataPercentageInTimeRange(long reqStartTimeTicks, long reqEndTimeTicks, int indexTable, IntervalSynchronized interval)
    {
      // Same approach as the per-parameter duration, but reading only the index table. Every
      // overlapping interval counts, whatever values the data tables hold.
      string indexTableName = GetIndexTableName(indexTable);
      PQZTimeSpan result = PQZTimeSpan.Zero;

      using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
      {
        dataAgent.OpenConnection();

        // Base Mapping Aggregation 15/60 SQL Query
        if (interval != IntervalSynchronized.Msrmnt15MinAggregationExtended)
        {
          StringBuilder stringBuilder = new StringBuilder();
          // For MsrmntPeriod only the row count is queried, so the minimum start and maximum end
          // stay 0 when passed to GetDurationFromNumOfRows.
          if (interval != IntervalSynchronized.MsrmntPeriod)
          {
            stringBuilder.Append("SELECT MIN(StartTime), MAX(EndTime), COUNT(*) FROM ").Append(indexTableName).Append(" WHERE StartTime < ").Append(reqEndTimeTicks).Append(" AND ").Append(reqStartTimeTicks).Append(" < EndTime;");
          }
          else
          {
            stringBuilder.Append("SELECT COUNT(*) FROM ").Append(indexTableName).Append(" WHERE StartTime < ").Append(reqEndTimeTicks).Append(" AND ").Append(reqStartTimeTicks).Append(" < EndTime;");
          }
          SelectQuery sqlQuery = new SelectQuery(stringBuilder.ToString());
          long minimumStartTime = 0;
          long maximumEndTime = 0;
          long rowsCount = 0;
          if (interval != IntervalSynchronized.MsrmntPeriod)
          {
            using (DbDataReader dr = dataAgent.ExecuteReader(sqlQuery))
            {
              while (dr.Read())
              {
                if (!dr.IsDBNull(0))
                {
                  minimumStartTime = dr.GetInt64(0); // Start Time.
                  maximumEndTime = dr.GetInt64(1); // End Time.
                  rowsCount = dr.GetInt32(2); // Number of Rows.
                }
              }
            }
          }
          else
          {
            using (DbDataReader dr = dataAgent.ExecuteReader(sqlQuery))
            {
              while (dr.Read())
              {
                if (!dr.IsDBNull(0))
                {
                  rowsCount = dr.GetInt32(0); // Number of Rows.
                }
              }
            }
          }
          // Like the per-parameter version, GetDurationFromNumOfRows builds the result from the
          // count and span. When nothing overlaps, all three values are 0.
          result = GetDurationFromNumOfRows(rowsCount, interval, reqStartTimeTicks, reqEndTimeTicks, minimumStartTime, maximumEndTime);
        }
        // SQL Query for Continuous Measurements or combination of some number with 10^X synced parameters.
        else
        {
          // Select all time intervals divisions of the param.
          // If there was a value in param so add it to duration.
          StringBuilder stringBuilder = new StringBuilder();
          stringBuilder.Append("SELECT StartTime, EndTime FROM ").Append(indexTableName).Append(" WHERE ")
              .Append("StartTime < ").Append(reqEndTimeTicks).Append(" AND ").Append(reqStartTimeTicks).Append(" < EndTime;");

          SelectQuery sqlQuery = new SelectQuery(stringBuilder.ToString());
          long startTime = 0;
          long endTime = 0;
          long numberOfTicks = 0;

          using (DbDataReader dr = dataAgent.ExecuteReader(sqlQuery))
          {
            while (dr.Read())
            {
              startTime = dr.GetInt64(0); // Start Time.
              endTime = dr.GetInt64(1); // End Time.
              // Spans are summed whole, so intervals that cross a request bound add more than
              // their in-range share.
              numberOfTicks += (endTime - startTime);
            }
          }

          if (numberOfTicks > 0)
          {
            result = PQZTimeSpan.FromPQZTicks(numberOfTicks);
          }
        }
      }
      return result;
    }

    public override void GetSummaryOverlpaedSyncedTimeRanges(long requestStartTime, long requestEndTime, string indexTable, out List<long> overlapedSyncedStartTimeList, out List<long> overlapedSyncedEndTimeList)
    {
      // Sets collapse boundaries repeated across rows before they are turned into lists.
      HashSet<long> overlapedSyncedStartTimeSet = new HashSet<long>();
      HashSet<long> overlapedSyncedEndTimeSet = new HashSet<long>();

      // The time bounds are bound as parameters, while the table name is placed in the text.
      // Overlap is strict on both ends.
      SelectQuery scriptQuery = new SelectQuery("SELECT StartTime, EndTime FROM " + indexTable + " WHERE StartTime < @end AND EndTime > @start ORDER BY StartTime");
      scriptQuery.AddParameter("start", requestStartTime);
      scriptQuery.AddParameter("end", requestEndTime);
      {
        using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
        {
          dataAgent.OpenConnection();
          using (DbDataReader dr = dataAgent.ExecuteReader(scriptQuery))
          {
            while (dr.Read())
            {
              long startTimeInTicks = dr.GetInt64(0);
              long endTimeInTicks = dr.GetInt64(1);

              // Each overlapping interval is handed to CreateTimeListsForRecalcSummary, which
              // fills the two sets passed by ref.
              FENROBEXLocalComponentDAL.CreateTimeListsForRecalcSummary(startTimeInTicks, endTimeInTicks, ref overlapedSyncedStartTimeSet, ref overlapedSyncedEndTimeSet);
            }
          }
        }

        // The lists follow HashSet enumeration order, which is not guaranteed to match the
        // StartTime order of the query.
        overlapedSyncedStartTimeList = overlapedSyncedStartTimeSet.ToList<long>();
        overlapedSyncedEndTimeList = overlapedSyncedEndTimeSet.ToList<long>();
      }
    }

    protected override Dictionary<TableNameAndColumnNameAndIndex, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks, List<TableNameAndColumnNameAndIndex> msrPrmMapList)
    {
      // Parameters are grouped by data table through GetTableNameToPrmMap, so one query runs per
      // data table rather than per parameter.
      Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tableNameToListOfColumnsMap = this.GetTableNameToPrmMap(msrPrmMapList);

      Dictionary<TableNameAndColumnNameAndIndex, long> msrPrmMapToConstsecutiveValuesDurationMap = new Dictionary<TableNameAndColumnNameAndIndex, long>();
      PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
      dataAgent.OpenConnection();
      dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
      try
      {
        foreach (KeyValuePair<string, HistoryRegularDataColumnsAndIndexTable> tableNameToListOfColumns in tableNameToListOfColumnsMap)
        {
          StringBuilder sb = new StringBuilder();
          string indexTableName = tableNameToListOfColumns.Value.IndexTableName;
          var tableNameAndColumnNameAndIndexList = tableNameToListOfColumns.Value.tableNameAndColumnNameAndIndexList;
          long maxDurationLong = 0;
          string tableName = tableNameToListOfColumns.Key;

          // Longest EndTime - StartTime among overlapping intervals joined to this data table. The
          // column values are not checked, so rows where a parameter is null still count.
          SelectQuery cmd = new SelectQuery(sb.Append("SELECT MAX(EndTime - StartTime) FROM ")
                    .Append(tableName).Append(" INNER JOIN ").Append(indexTableName).Append(" ON ").Append(indexTableName).Append(".TimeID = ").Append(tableName).Append(".TimeID ")
                    .Append("WHERE StartTime < ").Append(endTimeTicks).Append(" AND ").Append(startTimeTicks).Append(" < EndTime; ")
                    .ToString().ToString());
          using (DbDataReader dr = dataAgent.ExecuteReader(cmd))
          {
            while (dr.Read())
            {
              if (!dr.IsDBNull(0))
              {
                maxDurationLong = dr.GetInt64(0);
              }
              else
              {
                // A NULL maximum, meaning no overlapping interval, is recorded as 0.
                maxDurationLong = 0;
              }
            }
          }

          // Push all msrPrms into the map, because different msrPrms that from the same table 
          // and different msrPrms that from different tables can contain the same consecutive data.
          foreach (TableNameAndColumnNameAndIndex msrPrmMap in tableNameAndColumnNameAndIndexList)
          {
            // Every parameter of the table gets the same maximum. The indexer overwrites, rather
            // than throws, if a key shows up again under another table.
            msrPrmMapToConstsecutiveValuesDurationMap[msrPrmMap] = maxDurationLong;
          }
        }
      }
      catch (Exception e)
      {
        throw e;
      }
      finally
      {
        dataAgent.CommitTransaction();
        dataAgent.CloseConnection();
      }
      return msrPrmMapToConstsecutiveValuesDurationMap;
    }

    protected override void GetHistoricalParametersDuration(ref Dictionary<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> indexTableToListOfStatisticInDataTables, long reqStartTimeTicks, long reqEndTimeTicks)
    {
      // The counter is raised here and lowered in the finally block. All tables share one
      // ReadCommitted transaction on this connection.
      _connectionCounter++;
      PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
      dataAgent.OpenConnection();
      dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

      try
      {
        foreach (KeyValuePair<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> indexTableNameToListOfStatisticInDataTable in indexTableToListOfStatisticInDataTables)
        {
          string indexTableName = indexTableNameToListOfStatisticInDataTable.Key.IndexTableName;
          SyncInterval syncInterval = indexTableNameToListOfStatisticInDataTable.Key.PrmSync;
          // Handle all tables related to the index table.
          foreach (DurationOfSelectedPrmInDataTable statisticInDataTable in indexTableNameToListOfStatisticInDataTable.Value)
          {
            string tableName = statisticInDataTable.TableName;
            // Selects every interval of this index table joined to the data table that overlaps
            // the request, with strict bounds.
            SelectQuery cmd = new SelectQuery("SELECT StartTime, EndTime FROM " + indexTableName + " INNER JOIN " + tableName + " ON (" + indexTableName + ".TimeID = " + tableName +
                  ".TimeID) WHERE " + indexTableName + ".StartTime < " + reqEndTimeTicks + " AND " + indexTableName + ".EndTime > " + reqStartTimeTicks);

            using (DbDataReader dr = dataAgent.ExecuteReader(cmd))
            {
              long startTime;
              long endTime;
              if (syncInterval.SyncIntervalEnum != IntervalSynchronized.Msrmnt15MinAggregationExtended)
              {
                int columnsCount = 0;
                long trimmedDuration = 0;
                while (dr.Read())
                {
                  startTime = dr.GetInt64(0);
                  endTime = dr.GetInt64(1);

                  // An interval wholly inside the request counts once and contributes a full
                  // nominal interval length, TimeIntervalInSec, rather than its measured span.
                  if (startTime >= reqStartTimeTicks && endTime <= reqEndTimeTicks) // Represent the request
                  {
                    columnsCount++;
                  }
                  else // Not represent the request
                  {
                    // An interval covering the whole request replaces the trimmed total with the
                    // request length, by assignment rather than addition. A start before the
                    // request adds only the part after reqStartTimeTicks, and an end after it adds
                    // only the part before reqEndTimeTicks.
                    if (startTime < reqStartTimeTicks && endTime > reqEndTimeTicks) // It is a big interval
                      trimmedDuration = reqEndTimeTicks - reqStartTimeTicks;
                    else if (startTime < reqStartTimeTicks)
                      trimmedDuration += endTime - reqStartTimeTicks;
                    else if (endTime > reqEndTimeTicks)
                      trimmedDuration += reqEndTimeTicks - startTime;
                  }
                }
                // Example: a request of 1000..5000 ticks with rows 500..1500, 1500..2500 and
                // 4500..5500 gives one counted interval plus 500 + 500 = 1000 trimmed ticks,
                // converted to seconds and added.
                statisticInDataTable.DurationInSec = (columnsCount * syncInterval.TimeIntervalInSec) + PQZTimeSpan.FromPQZTicks(trimmedDuration).TotalSeconds;
              }
              else
              {
                // Extended intervals vary in length, so inside rows add their real tick span. Edge
                // rows are trimmed with the same rules as above.
                long numberOfTicks = 0;
                // Go over all rows
                while (dr.Read())
                {
                  startTime = dr.GetInt64(0);
                  endTime = dr.GetInt64(1);

                  if (startTime >= reqStartTimeTicks && endTime <= reqEndTimeTicks) // Represent the request
                  {
                    numberOfTicks += endTime - startTime;
                  }
                  else // Not represent the request
                  {
                    if (startTime < reqStartTimeTicks && endTime > reqEndTimeTicks) // It is a big interval
                      numberOfTicks = reqEndTimeTicks - reqStartTimeTicks;
                    else if (startTime < reqStartTimeTicks)
                      numberOfTicks += endTime - reqStartTimeTicks;
                    else if (endTime > reqEndTimeTicks)
                      numberOfTicks += reqEndTimeTicks - startTime;
                  }
                }
                // The tick total is converted through PQZTimeSpan and stored as seconds on the
                // entry passed in.
                statisticInDataTable.DurationInSec = PQZTimeSpan.FromPQZTicks(numberOfTicks).TotalSeconds;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        throw e;
      }
      finally
      {
        // The transaction is committed and the connection closed in every outcome. The counter
        // decrement balances the increment at entry.
        dataAgent.CommitTransaction();
        dataAgent.CloseConnection();
        _connectionCounter--;
      }
    }
  }
}
