/*
 * Measures how much historical data covers a requested time window, and reads and updates the
 * bookkeeping rows in the HistoricalCalc and HistoricalRecalcPrms tables plus the
 * LastTimeReceivedDataForInterval table. Each method builds its SQL text and binds its values,
 * gets a fresh DataAgent from GetDataAgent, runs one query or one multi-statement script, and
 * disposes the agent before returning. Reads open the connection explicitly with OpenConnection,
 * while most writes call ExecuteNonQuery directly. Some methods bracket their work with increments
 * and decrements of the shared _connectionCounter field. Coverage results go through
 * GetDurationFromNumOfRows for synchronized intervals, and through a summed row duration for ISN.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using TelroLor;
using System.Linq;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        #region Public methods

        #endregion // Public methods

        # region Virtual methods

        # region Public virtual methods

        /// <summary>
        /// Builds one duration per parameter in paramMap for the window [reqStartTimeTicks,
        /// reqEndTimeTicks). Each key names a data table, a column and a historical index table,
        /// and the two tables are joined on TimeID. Synchronized intervals are measured from the
        /// row count and the actual time bounds. ISN parameters are measured by summing row
        /// durations. All queries share one open connection.
        /// </summary>
        protected virtual Dictionary<MeasurementParameterBase, PQZTimeSpan> GetHistoricalParameterDurationInTimeRange(long reqStartTimeTicks,
            long reqEndTimeTicks, 
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramMap)
        {
            // Keyed by the parameter objects in paramMap's values. If the same parameter appears
            // under two keys, the later Add throws ArgumentException.
            Dictionary<MeasurementParameterBase, PQZTimeSpan> paramDurationMap = new Dictionary<MeasurementParameterBase, PQZTimeSpan>();
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                foreach (KeyValuePair<TableNameAndColumnNameAndIndex, MeasurementParameterBase> param_kvp in paramMap)
                {
                    MeasurementParameterBase param = param_kvp.Value;
                    // The key's HistoricalIndexTableID is turned into a table name. That table
                    // supplies the StartTime and EndTime columns used by the join and the time
                    // filter.
                    string indexTable = GetIndexTableName(param_kvp.Key.HistoricalIndexTableID);
                    // Synchronized intervals store rows at a fixed cadence, so a count plus the
                    // first and last times is enough to derive coverage. ISN rows can differ in
                    // length, so they are summed one by one below.
                    if (param.SyncInterval.SyncIntervalEnum != IntervalSynchronized.ISN)
                    {
                        StringBuilder reqQuerySb = new StringBuilder();
                        // COUNT(column) counts only the rows whose value in this parameter's
                        // column is not NULL. MIN and MAX still span every joined row in the
                        // window. The overlap filter StartTime < @endTime AND @startTime < EndTime
                        // keeps a row that touches the window only at a boundary out. For example,
                        // with window [100,200), a row [50,100) is excluded and a row [190,250) is
                        // included.
                        reqQuerySb.Append("SELECT MIN(StartTime), MAX(EndTime), COUNT(").Append(param_kvp.Key.TableNameAndColumnName.ColumnName).Append(") ")
                            .Append("FROM ").Append(param_kvp.Key.TableNameAndColumnName.TableName)
                            .Append(" INNER JOIN ").Append(indexTable).Append(" ON ")
                            .Append(param_kvp.Key.TableNameAndColumnName.TableName).Append(".TimeID").Append(" = ").Append(indexTable).Append(".TimeID")
                            .Append(" WHERE StartTime < @endTime AND @startTime < EndTime;");
                        SelectQuery reqQuery = new SelectQuery(reqQuerySb.ToString());
                        reqQuery.AddParameter("startTime", reqStartTimeTicks);
                        reqQuery.AddParameter("endTime", reqEndTimeTicks);
                        // These stay 0 when no row overlaps the window, and the zeros are what
                        // GetDurationFromNumOfRows then receives.
                        long actualStartTimeTicks = 0, actualEndTimeTicks = 0, numOfRows = 0;
                        using (DbDataReader dbReader = dataAgent.ExecuteReader(reqQuery))
                        {
                            while (dbReader.Read())
                            {
                                // An aggregate query always returns one row, but MIN is NULL when
                                // nothing matched. Reading the columns without this check would
                                // throw on the NULL.
                                if (!dbReader.IsDBNull(0))
                                {
                                    actualStartTimeTicks = dbReader.GetInt64(0);
                                    actualEndTimeTicks = dbReader.GetInt64(1);
                                    numOfRows = dbReader.GetInt32(2);
                                }
                            }
                        }

                        // The requested bounds, the actual bounds and the row count all go to
                        // GetDurationFromNumOfRows, together with the parameter's interval, which
                        // decides how the count is converted to time.
                        PQZTimeSpan paramDuration = GetDurationFromNumOfRows(numOfRows, param.SyncInterval.SyncIntervalEnum, reqStartTimeTicks, reqEndTimeTicks, actualStartTimeTicks, actualEndTimeTicks);
                        paramDurationMap.Add(param_kvp.Value, paramDuration);
                    }
                    else
                    {
                        StringBuilder reqQuerySb = new StringBuilder();
                        // Here the NULL filter is in the WHERE clause, so only rows that hold a
                        // value for this parameter contribute time.
                        reqQuerySb.Append("SELECT StartTime, EndTime FROM ").Append(param_kvp.Key.TableNameAndColumnName.TableName)
                            .Append(" INNER JOIN ").Append(indexTable).Append(" ON ")
                            .Append(param_kvp.Key.TableNameAndColumnName.TableName).Append(".TimeID").Append(" = ").Append(indexTable).Append(".TimeID")
                            .Append(" WHERE ").Append(param_kvp.Key.TableNameAndColumnName.ColumnName).Append(" IS NOT NULL ")
                            .Append("AND StartTime < @endTime AND @startTime < EndTime;");
                        SelectQuery reqQuery = new SelectQuery(reqQuerySb.ToString());
                        reqQuery.AddParameter("startTime", reqStartTimeTicks);
                        reqQuery.AddParameter("endTime", reqEndTimeTicks);
                        long timeListStartTimeTicks, timeListEndTimeTicks, totalTimeTicks = 0;
                        using (DbDataReader dbReader = dataAgent.ExecuteReader(reqQuery))
                        {
                            while (dbReader.Read())
                            {
                                timeListStartTimeTicks = dbReader.GetInt64(0);
                                timeListEndTimeTicks = dbReader.GetInt64(1);
                                // Each row adds its whole length, not just the part inside the
                                // request window. For example, with window [100,200) and rows
                                // [50,150) and [180,260), the total is 100 + 80 = 180 ticks.
                                totalTimeTicks += timeListEndTimeTicks - timeListStartTimeTicks;
                            }
                        }

                        PQZTimeSpan numOfTime = PQZTimeSpan.Zero;
                        // With no matching rows the total stays 0 and the parameter is mapped to
                        // PQZTimeSpan.Zero.
                        if(totalTimeTicks > 0)
                        {
                            numOfTime = PQZTimeSpan.FromPQZTicks(totalTimeTicks);
                        }
                        paramDurationMap.Add(param_kvp.Value, numOfTime);
                    }
                }
            }
            return paramDurationMap;
        }

        /// <summary>
        /// Measures coverage for one index table, without a per-column filter, over the window
        /// [reqStartTimeTicks, reqEndTimeTicks). It uses the same three strategies as the
        /// per-parameter method: count with actual bounds for most synchronized intervals, count
        /// only for TenPulses, and summed row durations for ISN. The result is PQZTimeSpan.Zero
        /// when nothing overlaps.
        /// </summary>
        public virtual PQZTimeSpan GetDataPercentageInTimeRange(long reqStartTimeTicks, long reqEndTimeTicks, int indexTable, IntervalSynchronized interval)
        {
            string indexTableName = GetIndexTableName(indexTable);
            PQZTimeSpan numOfProccesedData = PQZTimeSpan.Zero;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                if (interval != IntervalSynchronized.ISN)
                {
                    StringBuilder reqQuerySb = new StringBuilder();
                    // TenPulses asks only for COUNT(*). Its actual start and end remain 0 when
                    // they are passed to GetDurationFromNumOfRows.
                    if (interval != IntervalSynchronized.TenPulses)
                    {
                        reqQuerySb.Append("SELECT MIN(StartTime), MAX(EndTime), COUNT(*) FROM ").Append(indexTableName)
                            .Append(" WHERE StartTime < @endTime AND @startTime < EndTime;");
                    }
                    else
                    {
                        reqQuerySb.Append("SELECT COUNT(*) FROM ").Append(indexTableName)
                            .Append(" WHERE StartTime < @endTime AND @startTime < EndTime;");
                    }
                    SelectQuery reqQuery = new SelectQuery(reqQuerySb.ToString());
                    reqQuery.AddParameter("startTime", reqStartTimeTicks);
                    reqQuery.AddParameter("endTime", reqEndTimeTicks);
                    long actualStartTimeTicks = 0, actualEndTimeTicks = 0, numOfRows = 0;

                    // The reader branch has to match the SELECT built above: three columns for
                    // regular intervals, and one column for TenPulses.
                    if (interval != IntervalSynchronized.TenPulses)
                    {
                        using (DbDataReader dbReader = dataAgent.ExecuteReader(reqQuery))
                        {
                            while (dbReader.Read())
                            {
                                if (!dbReader.IsDBNull(0))
                                {
                                    actualStartTimeTicks = dbReader.GetInt64(0);
                                    actualEndTimeTicks = dbReader.GetInt64(1);
                                    numOfRows = dbReader.GetInt32(2);
                                }
                            }
                        }
                    }
                    else
                    {
                        using (DbDataReader dbReader = dataAgent.ExecuteReader(reqQuery))
                        {
                            while (dbReader.Read())
                            {
                                // COUNT(*) is never NULL, so this check always passes for
                                // TenPulses and the single row's count is read.
                                if (!dbReader.IsDBNull(0))
                                {
                                    numOfRows = dbReader.GetInt32(0);
                                }
                            }
                        }
                    }

                    // For TenPulses, actualStartTimeTicks and actualEndTimeTicks are still 0 at
                    // this point. Only numOfRows comes from the query.
                    numOfProccesedData = GetDurationFromNumOfRows(numOfRows, interval, reqStartTimeTicks, reqEndTimeTicks, actualStartTimeTicks, actualEndTimeTicks);
                }
                else
                {
                    StringBuilder reqQuerySb = new StringBuilder();
                    // Every index row that overlaps the window is fetched, and its full EndTime −
                    // StartTime is added below. Portions outside the window are not trimmed.
                    reqQuerySb.Append("SELECT StartTime, EndTime FROM ").Append(indexTableName)
                        .Append(" WHERE ")
                        .Append("StartTime < @endTime AND @startTime < EndTime;");
                    SelectQuery reqQuery = new SelectQuery(reqQuerySb.ToString());
                    reqQuery.AddParameter("startTime", reqStartTimeTicks);
                    reqQuery.AddParameter("endTime", reqEndTimeTicks);
                    long timeListStartTimeTicks, timeListEndTimeTicks, totalTimeTicks = 0;
                    using (DbDataReader dbReader = dataAgent.ExecuteReader(reqQuery))
                    {
                        while (dbReader.Read())
                        {
                            timeListStartTimeTicks = dbReader.GetInt64(0);
                            timeListEndTimeTicks = dbReader.GetInt64(1);
                            totalTimeTicks += timeListEndTimeTicks - timeListStartTimeTicks;
                        }
                    }

                    // An empty result leaves the total at 0 and the method returns the initial
                    // PQZTimeSpan.Zero.
                    if (totalTimeTicks > 0)
                    {
                        numOfProccesedData = PQZTimeSpan.FromPQZTicks(totalTimeTicks);
                    }
                }
            }
            return numOfProccesedData;
        }

        /// <summary>
        /// Streams every row of indexTable that overlaps the window (start, end) in StartTime
        /// order. Each row's start and end are handed to CreateTimeListsForRecalcSummary, which
        /// fills the two sets. The sets are then copied into the output lists.
        /// </summary>
        public virtual void GetSummaryOverlpaedSyncedTimeRanges(long requestStartTime, long requestEndTime, string indexTable, out List<long> overlapedSyncedStartTimeList, out List<long> overlapedSyncedEndTimeList)
        {
            // Sets, so a time added more than once is kept only once. Because the two sets are
            // separate, the start and end lists can end up with different lengths.
            HashSet<long> overlapedSyncedStartTimeHashSet = new HashSet<long>();
            HashSet<long> overlapedSyncedEndTimeHashSet = new HashSet<long>();

            // The table name is concatenated into the SQL, and only the time bounds are bound as
            // parameters.
            SelectQuery qustion1 = new SelectQuery("SELECT StartTime, EndTime FROM " + indexTable + " WHERE StartTime < @end AND EndTime > @start ORDER BY StartTime");
            qustion1.AddParameter("start", requestStartTime);
            qustion1.AddParameter("end", requestEndTime);
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                long startTime;
                long endTime;

                using (DbDataReader reader = agent.ExecuteReader(qustion1))
                {
                    while (reader.Read())
                    {
                        startTime = reader.GetInt64(0);
                        endTime = reader.GetInt64(1);
                        
                        // Both sets are passed by ref, so whatever CreateTimeListsForRecalcSummary
                        // adds builds up across all rows of the reader.
                        CreateTimeListsForRecalcSummary(startTime, endTime, ref overlapedSyncedStartTimeHashSet, ref overlapedSyncedEndTimeHashSet);
                    }
                }
            }
            // List order follows HashSet enumeration, not the ORDER BY of the query.
            overlapedSyncedStartTimeList = overlapedSyncedStartTimeHashSet.ToList();
            overlapedSyncedEndTimeList = overlapedSyncedEndTimeHashSet.ToList();
        }

        /// <summary>
        /// Looks up the stored EndTime for one interval length and fetch type in
        /// LastTimeReceivedDataForInterval.
        /// </summary>
        public virtual PQZDateTime GetHistoricalDataLastTimeInInterval(float timeInterval, FetchTypeEnum fetchingType)
        {
            // Returned unchanged when no row matches or the stored EndTime is NULL. Callers can
            // test for MaxValue to detect "nothing recorded".
            PQZDateTime lastTimeReceivedInMirror = PQZDateTime.MaxValue;
            ScriptQuery scriptQueryHistoricalIntervalData = new ScriptQuery("SELECT EndTime FROM LastTimeReceivedDataForInterval "
                + "WHERE TimeInterval = @timeInterval AND FetchType = @fetchingType");
            // The float interval is widened to double before it is bound. The fetch type is bound
            // as the decimal text of its byte value.
            scriptQueryHistoricalIntervalData.AddParameter("timeInterval", (double)timeInterval);
            scriptQueryHistoricalIntervalData.AddParameter("fetchingType", ((byte)fetchingType).ToString());
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                long lastDateRequested;
                using (DbDataReader reader = dataAgent.ExecuteReader(scriptQueryHistoricalIntervalData))
                {
                    while (reader.Read())
                    {
                        // If several rows match, each non-NULL EndTime overwrites the previous
                        // one, so the last row read wins.
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            lastDateRequested = reader.GetInt64(0);
                            lastTimeReceivedInMirror = new PQZDateTime(lastDateRequested);
                        }
                    }
                }
            }
            return lastTimeReceivedInMirror;
        }

        /// <summary>
        /// Deletes every LastTimeReceivedDataForInterval row whose FetchType is numerically greater
        /// than the given one. Rows with the same or a lower fetch type are kept.
        /// </summary>
        public virtual void RemoveAllIntervalsAboveFetchType(FetchTypeEnum fetchingType)
        {
            ScriptQuery deleteQueryRemoveAllIntervalsAboveFetchType = new ScriptQuery("DELETE FROM LastTimeReceivedDataForInterval WHERE FetchType > @fetchingType;");
            // The enum is converted to its byte value and bound as an int, so the > comparison is
            // numeric.
            deleteQueryRemoveAllIntervalsAboveFetchType.AddParameter("fetchingType", (int)((byte)fetchingType));
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(deleteQueryRemoveAllIntervalsAboveFetchType);
            }
            _connectionCounter--;
        }
        
        #endregion // Public virtual methods

        #region Protected virtual methods

        /// <summary>
        /// Counts the HistoricalCalc rows that match the resolution, the status and the recalc
        /// group. The count is passed to UpdateRcordsForCalculation before it is returned, so every
        /// call has that side effect too.
        /// </summary>
        public virtual int GetNumberOfRecordForCalculation(int resolution, byte recalcGroupNum, CalcEnum calcEnum)
        {
            ScriptQuery sqString;
            List<ScriptQuery> scriptList = new List<ScriptQuery>();

            // The table name comes from the HISTORICAL_CALC constant. The status is bound as the
            // enum's integer value.
            sqString = new ScriptQuery("SELECT COUNT(*) FROM " + HISTORICAL_CALC + " WHERE Resolution = @resolution AND Status = @calcEnum AND " + "RecalcGroup = @recalcGroupNum;");
            sqString.AddParameter("resolution", resolution);
            sqString.AddParameter("calcEnum", (int)calcEnum);
            sqString.AddParameter("recalcGroupNum", (int)recalcGroupNum);

            scriptList.Add(sqString);
            int recordNumber = 0;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbReader = dataAgent.ExecuteReader(scriptList))
                {
                    // COUNT(*) yields exactly one row, so this loop runs once and the result is 0
                    // when nothing matches.
                    while (dbReader.Read())
                    {
                        recordNumber = dbReader.GetInt32(0);
                    }
                }
            }
            // Runs after the connection is disposed, with the count just read.
            UpdateRcordsForCalculation(resolution, recordNumber);
            return recordNumber;
        }

        /// <summary>
        /// Reads GroupConfiguration from the HISTORICAL_RECALC_PRMS table for a recalc group and
        /// resolution. The result is null if there is no such row or the stored value is NULL. Only
        /// recalcGroup and resolution are bound into the query.
        /// </summary>
        public virtual string GetConfiguratioForRecalcGroup(int recalcGroup, int resolution, CalcEnum calcEnum)
        {            
            ScriptQuery sqString;
            List<ScriptQuery> scriptList = new List<ScriptQuery>();

            sqString = new ScriptQuery("SELECT GroupConfiguration FROM " + HISTORICAL_RECALC_PRMS + " WHERE Resolution = @resolution AND " + "RecalcGroup = @recalcGroup;");
            sqString.AddParameter("resolution", resolution);
            sqString.AddParameter("recalcGroup", recalcGroup);

            scriptList.Add(sqString);
            string configuration = null;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbReader = dataAgent.ExecuteReader(scriptList))
                {
                    while (dbReader.Read())
                    {
                        // NULL values are skipped. If more than one row matches, the last non-NULL
                        // one read is returned.
                        if (!dbReader.IsDBNull(0))
                        {
                            configuration = dbReader.GetString(0);
                        }
                    }
                }
            }            
            return configuration;
        }

        /// <summary>
        /// Reports whether any HistoricalCalc row of the given group has the given resolution. All
        /// of the group's rows are fetched and compared one at a time, and the method stops at the
        /// first match.
        /// </summary>
        public virtual bool IsResolutionExistsInGroup(int resolution, int calcGroup)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT Resolution FROM ").Append(HISTORICAL_CALC).Append(" WHERE RecalcGroup = @calcGroup");

            ScriptQuery scriptQuery = new ScriptQuery(sb.ToString());
            scriptQuery.AddParameter("calcGroup", calcGroup);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbReader = dataAgent.ExecuteReader(scriptQuery))
                {
                   while (dbReader.Read())
                    {
                        // The column is read as a 16-bit integer and widened to int for the
                        // comparison with resolution.
                        if (dbReader.GetInt16(0) == resolution)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when at least one row of the group overlaps (startTimeInTicks, endTimeInTicks).
        /// Rows that only touch either bound do not count. For example, for (100,200), a row
        /// [200,300) gives false.
        /// </summary>
        public virtual bool IsRecordsExistsInGroupAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT COUNT(*) FROM ").Append(HISTORICAL_CALC)
                .Append(" WHERE RecalcGroup = @calcGroup AND StartTime < @endTime AND EndTime > @startTime");

            ScriptQuery sQuery = new ScriptQuery(sb.ToString());
            sQuery.AddParameter("calcGroup", calcGroup);
            sQuery.AddParameter("startTime", startTimeInTicks);
            sQuery.AddParameter("endTime", endTimeInTicks);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbReader = dataAgent.ExecuteReader(sQuery))
                {
                    // COUNT(*) always returns one row, so a single Read is enough.
                    if (dbReader.Read())
                    {
                        int count = dbReader.GetInt32(0);
                        if (count > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as the reader yields any row for the group and resolution. The columns
        /// themselves are never read.
        /// </summary>
        public virtual bool IsExistsInRecalcTable(int resolution, int recalcGroup)
        {
            bool isItExists = false;
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT * FROM ").Append(HISTORICAL_RECALC_PRMS).Append(" WHERE RecalcGroup = @recalcGroup AND Resolution = @resolution; ");
            SelectQuery sQuery = new SelectQuery(sb.ToString());
            sQuery.AddParameter("recalcGroup", recalcGroup);
            sQuery.AddParameter("resolution", resolution);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbReader = dataAgent.ExecuteReader(sQuery))
                {
                    if (dbReader.Read())
                    {
                        isItExists = true;
                    }
                }
            }
            return isItExists;
        }

        /// <summary>
        /// Update the calcualtor status to InCalc.
        /// </summary>
        public virtual void UpdateRecordForCalculation(long startTime, long endTime, byte recalcGroupNum)
        { 
            // startTime and endTime are passed by ref, so the WHERE clause matches the values as
            // adjusted by FindTheCompleteMinute, not the caller's originals.
            FindTheCompleteMinute(ref startTime, ref endTime);
            // The InCalc status is inlined as an integer literal. Only the times and group are
            // bound as parameters.
            ScriptQuery sqString = new ScriptQuery("UPDATE HistoricalCalc SET Status = " + (int)CalcEnum.InCalc + " "
                + "WHERE StartTime = @startTime AND EndTime = @endTime AND RecalcGroup = @recalcGroupNum;");
            // Only rows whose StartTime and EndTime equal these values exactly, in the given
            // group, are updated.
            sqString.AddParameter("startTime", startTime);
            sqString.AddParameter("endTime", endTime);
            sqString.AddParameter("recalcGroupNum", (int)recalcGroupNum);

            // The counter is raised for the duration of the update and lowered after the agent is
            // disposed.
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(sqString);
            }
            _connectionCounter--;

        }

        /// <summary>
        /// Moves every row of oldGroup to newCalcGroup in both the HistoricalCalc and the
        /// HistoricalRecalcPrms tables. Both UPDATE statements go in one script, so a single
        /// ExecuteNonQuery carries both.
        /// </summary>
        public virtual void UpdateRecordGroup(int oldGroup, int newCalcGroup)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET RecalcGroup = @newCalcGroup WHERE RecalcGroup = @oldGroup; ");
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET RecalcGroup = @newCalcGroup WHERE RecalcGroup = @oldGroup; ");

            ScriptQuery sq = new ScriptQuery(sb.ToString());
            sq.AddParameter("newCalcGroup", newCalcGroup);
            sq.AddParameter("oldGroup", oldGroup);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(sq);
            }
        }
        /// <summary>
        /// Overwrites GroupConfiguration for the single group and resolution pair in the
        /// HISTORICAL_RECALC_PRMS table. If no row matches, nothing is changed and no row is
        /// created.
        /// </summary>
        public virtual void UpdateRecordConf(int calcGroup, int resolution, string groupConf)
        {
           
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(
                " SET GroupConfiguration = @groupConf WHERE RecalcGroup = @calcGroup AND Resolution = @resolution;");

            ScriptQuery sq = new ScriptQuery(sb.ToString());
            sq.AddParameter("groupConf", groupConf);
            sq.AddParameter("calcGroup", calcGroup);
            sq.AddParameter("resolution", resolution);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(sq);
            }
            
        }

        /// <summary>
        /// Renames a resolution in two steps on separate agents: first in HistoricalRecalcPrms,
        /// matched by oldResolutionForRecalcPrms, then in HistoricalCalc, matched by oldResolution.
        /// The two old values can differ. The return value is whatever ExecuteNonQuery reports for
        /// the HistoricalCalc update only.
        /// </summary>
        public virtual int UpdateRecordResolution(int oldResolution, int newResolution, int calcGroup, int oldResolutionForRecalcPrms)
        {
            int no = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET Resolution = @newResolution ")
            .Append("WHERE Resolution = @oldResolution AND RecalcGroup = @calcGroup; ");

            ScriptQuery sq = new ScriptQuery(sb.ToString());
            sq.AddParameter("newResolution", newResolution);
            sq.AddParameter("oldResolution", oldResolutionForRecalcPrms);
            sq.AddParameter("calcGroup", calcGroup);

            using (DataAgent dataAgent = GetDataAgent())
            {
                try
                {
                    dataAgent.ExecuteNonQuery(sq);
                }
                catch (Exception ex)
                {
                    // A failure whose message contains "conflict" is treated as the new resolution
                    // row already existing, and the old HistoricalRecalcPrms row is deleted
                    // instead of renamed. Any other exception is rethrown, and then the
                    // HistoricalCalc update below never runs.
                    if (ex.Message.Contains("conflict"))
                    {
                        sq = new ScriptQuery("DELETE FROM HistoricalRecalcPrms WHERE Resolution = @oldResolution " +
                        "AND RecalcGroup = @calcGroup;");
                        sq.AddParameter("oldResolution", oldResolutionForRecalcPrms);
                        sq.AddParameter("calcGroup", calcGroup);
                        dataAgent.ExecuteNonQuery(sq);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            // The builder is reused, so it is cleared before the second statement. Without the
            // Clear, the first UPDATE would be sent again ahead of it.
            sb.Clear();
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = @newResolution ")
           .Append("WHERE Resolution = @oldResolution AND RecalcGroup = @calcGroup;");

            sq = new ScriptQuery(sb.ToString());
            sq.AddParameter("newResolution", newResolution);
            sq.AddParameter("oldResolution", oldResolution);
            sq.AddParameter("calcGroup", calcGroup);

            using (DataAgent dataAgent = GetDataAgent())
            {
                // Only this second statement's result is returned, so a deleted or renamed
                // parameters row has no effect on the returned number.
                no = dataAgent.ExecuteNonQuery(sq);
            }
            return no;
        }


        /// <summary>
        /// Gives every HistoricalCalc row with oldResolution in the group the new resolution and
        /// the same new StartTime and EndTime, then renames the matching HistoricalRecalcPrms row.
        /// Both statements run as one script.
        /// </summary>
        public virtual void UpdateRecordTimeRangeAndResolution(int oldResolution, int newResolution, long newStartTimeinTicks, long newEndTimeInTicks, int calcGroup)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = @newResolution, StartTime = @startTime, EndTime = @endTime ")
            .Append("WHERE Resolution = @oldResolution AND RecalcGroup = @calcGroup; ");

            // This statement still filters on oldResolution. It is unaffected by the first
            // statement, because that one changes a different table.
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET Resolution = @newResolution ")
            .Append("WHERE Resolution = @oldResolution AND RecalcGroup = @calcGroup;");
            
            ScriptQuery sq = new ScriptQuery(sb.ToString());
            sq.AddParameter("newResolution", newResolution);
            sq.AddParameter("startTime", newStartTimeinTicks);
            sq.AddParameter("endTime", newEndTimeInTicks);
            sq.AddParameter("oldResolution", oldResolution);
            sq.AddParameter("calcGroup", calcGroup);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(sq);
            }
        }


        /// <summary>
        /// Changes oldResolution to newResolution for the group's HistoricalCalc rows up to
        /// endTimeInTicks. Depending on the flag, it can first delete rows of one fixed resolution
        /// that share a StartTime with rows of another. It returns ExecuteNonQuery's result for the
        /// whole script.
        /// </summary>
        public virtual int UpdateRecordResolutionInTimeRange(int oldResolution, int newResolution, int calcGroup
            , long endTimeInTicks, bool isRelatedToStart, bool isRemoveDuplicateStatus)
        {
            // The two fixed resolution values used by the optional DELETE. They are always bound,
            // even when no DELETE is added.
            int resOfFetchPrms = 1300;
            int resOfFetchPrmsReady = 1400;

            StringBuilder sb = new StringBuilder();
            // isRelatedToStart picks the time test. If true, rows with StartTime < endTime are
            // included; if false, rows with EndTime <= endTime are. For example, with endTime
            // 1000, a row [900,1100) is updated only in the first case.
            if (isRelatedToStart)
            {
                if (isRemoveDuplicateStatus)
                {
                    // Deletes the group's rows with resolution resOfFetchPrmsReady when a row with
                    // resolution resOfFetchPrms in the same group has the same StartTime, limited
                    // to StartTime < @endTime. The delete is placed before the UPDATE in the
                    // script.
                    sb.Append("DELETE from HistoricalCalc as A where exists (SELECT * FROM HistoricalCalc B WHERE A.StartTime = B.StartTime and A.Resolution = @resOfFetchPrmsReady ");
                    sb.Append("AND B.Resolution = @resOfFetchPrms AND A.RecalcGroup = @calcGroup AND B.RecalcGroup = @calcGroup) AND A.Resolution = @resOfFetchPrmsReady AND A.StartTime < @endTime;");
                }

                // The leading space keeps this statement apart from the DELETE text that may come
                // before it.
                sb.Append(" UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = @newResolution ")
                .Append("WHERE Resolution = @oldResolution AND RecalcGroup = @calcGroup AND StartTime < @endTime");
            }
            else
            {
                if (isRemoveDuplicateStatus)
                {
                    sb.Append("DELETE from HistoricalCalc as A where exists (SELECT * FROM HistoricalCalc B WHERE A.StartTime = B.StartTime and A.Resolution = @resOfFetchPrmsReady ");
                    // The EXISTS clause already requires A.Resolution = @resOfFetchPrmsReady, so
                    // here too only rows of that resolution are deleted, limited to EndTime <=
                    // @endTime.
                    sb.Append("AND B.Resolution = @resOfFetchPrms and A.RecalcGroup = @calcGroup AND B.RecalcGroup = @calcGroup) AND A.EndTime <= @endTime;");
                }

                sb.Append(" UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = @newResolution ")
                .Append("WHERE Resolution = @oldResolution AND RecalcGroup = @calcGroup AND EndTime <= @endTime;");
            }

            ScriptQuery sq = new ScriptQuery(sb.ToString());
            sq.AddParameter("resOfFetchPrmsReady", resOfFetchPrmsReady);
            sq.AddParameter("resOfFetchPrms", resOfFetchPrms);
            sq.AddParameter("calcGroup", calcGroup);
            sq.AddParameter("endTime", endTimeInTicks);
            sq.AddParameter("oldResolution", oldResolution);
            sq.AddParameter("newResolution", newResolution);

            using (DataAgent dataAgent = GetDataAgent())
            {
                // The returned number covers the whole script, which may include the DELETE as
                // well as the UPDATE.
                return dataAgent.ExecuteNonQuery(sq);
            }
        }
        
        /// <summary>
        /// Updates the group number and resolution in the Hitorical Calc and hostircalRecalcPrms tables for the specific group number and resolution
        /// </summary>
        public virtual void UpdateRecordGroupAndResolution(int oldResolution, int newResolution, int oldGroup, int newCalcGroup)
        {
            StringBuilder sb = new StringBuilder();
            
            // The resolution changes while the rows still carry oldGroup. If the group were moved
            // first, this WHERE would match nothing.
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Resolution = @newResolution WHERE Resolution = @oldResolution AND RecalcGroup = @oldGroup;");
            
            // Moves every row of oldGroup, of any resolution, not only those just renamed.
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET RecalcGroup = @newCalcGroup WHERE RecalcGroup = @oldGroup; ");

            // This statement filters on oldGroup, so it must also run before the group is moved.
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET Resolution = @newResolution WHERE Resolution = @oldResolution AND RecalcGroup = @oldGroup; ");
            sb.Append("UPDATE ").Append(HISTORICAL_RECALC_PRMS).Append(" SET RecalcGroup = @newCalcGroup WHERE RecalcGroup = @oldGroup; ");

            ScriptQuery sq = new ScriptQuery(sb.ToString());

            sq.AddParameter("newResolution", newResolution);
            sq.AddParameter("oldResolution", oldResolution);
            sq.AddParameter("oldGroup", oldGroup);
            sq.AddParameter("newCalcGroup", newCalcGroup);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(sq);
            }
        }

        /// <summary>
        /// Has no WHERE clause, so every HistoricalCalc row gets this status.
        /// </summary>
        public virtual void UpdateAllRecordStatusForCalculation(CalcEnum calcEnum)
        {
            ScriptQuery sqString = new ScriptQuery("UPDATE HistoricalCalc SET Status = @calcEnum;");
            sqString.AddParameter("calcEnum", (int)calcEnum);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(sqString);
            }
        }

        /// <summary>
        /// Sets one StartTime on every HistoricalCalc row of the given resolution in the group.
        /// EndTime is left as it is.
        /// </summary>
        public virtual void UpdateRecordStartTimeForCalculation(long startTime, int resolution, byte recalcGroupNum)
        {
                 ScriptQuery sqString = new ScriptQuery("UPDATE HistoricalCalc SET StartTime = @startTime " + 
                    "WHERE Resolution = @resolution AND RecalcGroup = @recalcGroupNum;");
                
                sqString.AddParameter("startTime", startTime);
                sqString.AddParameter("resolution", resolution);
                sqString.AddParameter("recalcGroupNum", (int)recalcGroupNum);
                         
                using (DataAgent dataAgent = GetDataAgent())
                {
                    dataAgent.ExecuteNonQuery(sqString);
                }
        }

        #endregion // Protected virtual methods

        #endregion // Virtual methods
    }
}
