/*
 * Answers time-range questions about the Binary_Index table and the history index tables, and
 * deletes or nulls out stored rows. Most methods share one pattern: build a SelectQuery with named
 * parameters, take a DataAgent from GetDataAgent, open it, and read the result into a local that
 * starts at a fallback value (0, -1, false or an empty list), so a query that matches no rows
 * returns that fallback. History index tables are found by sync name through _indexMappingCache
 * and turned into table names with GetIndexTableName. Some methods call LoadHistoryCache or
 * LoadCache first to fill those caches. Deletes and updates are collected as ScriptQuery lists and
 * passed to ExecuteNonQuery in one call.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {

        /// <summary>
        /// Builds the mapping parameter object that matches the table type. Only the historical and
        /// data kinds use attribute and channel together. Status uses just the name, and channel
        /// mapping uses just the channel.
        /// </summary>
        private MappingParameterBase GetParameter(TableType type, ParameterAttribute attribute, string parameterName, Int16 channel)
        {
            MappingParameterBase parameter = null;

            switch (type)
            {
                // Historical and Data share one parameter class, and the type is passed on so the
                // object can tell them apart.
                case TableType.Historical:
                case TableType.Data:
                    parameter = new MappingHistoricalParameter(parameterName, channel, attribute, type);
                    break;
                case TableType.Status:
                    parameter = new MappingStatusParameter(parameterName);
                    break;
                case TableType.ChannelMapping:
                    parameter = new MappingChannelParameter(channel);
                    break;
                // Index has no mapping parameter, and any enum value not listed above also ends
                // here and throws.
                case TableType.Index:
                default:
                    throw new NotSupportedException();
            }
            return parameter;
        }

        /// <summary>
        /// Both bounds of the overlap test are strict, so a row that only touches the range does
        /// not count. For example, a row spanning 100 to 200 is not found for a request from 200 to
        /// 300, because 200 &gt; 200 is false. Only rows with IsValid = 1 are considered.
        /// </summary>
        public virtual bool CheckIfDataExistInTimeRange(long startTime, long endTime)
        {
            bool binaryRowsExist = false;

            SelectQuery query = new SelectQuery(@"SELECT IsValid FROM Binary_Index WHERE StartTime < @endTime AND EndTime > @startTime AND IsValid = 1");
            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);

            // _connectionCounter is raised for as long as the agent is in use and lowered after it
            // has been disposed.
            _connectionCounter++;
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    // The loop only needs one row; any returned row turns the result true.
                    while (reader.Read())
                    {
                        binaryRowsExist = true;
                    }
                }
            }
            _connectionCounter--;

            return binaryRowsExist;
        }

        /// <summary>
        /// Uses the same strict overlap and IsValid filter as CheckIfDataExistInTimeRange, but
        /// returns how many rows match instead of whether any match.
        /// </summary>
        public virtual int GetNumOfBinaryRowsInTimeRange(long startTime, long endTime)
        {
            Int32 count = 0;

            SelectQuery query = new SelectQuery(@"SELECT COUNT(*) FROM Binary_Index WHERE StartTime < @endTime AND EndTime > @startTime AND IsValid = 1");
            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        count = reader.GetInt32(0);
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Adds up NumberOfCycles over the valid Binary_Index rows that overlap the range.
        /// </summary>
        public virtual long GetNumberOfCyclesInTimeRange(long startTime, long endTime)
        {
            long count = 0;

            SelectQuery query = new SelectQuery(@"SELECT SUM(NumberOfCycles) FROM Binary_Index WHERE StartTime < @endTime AND EndTime > @startTime AND IsValid = 1");
            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        // SUM gives NULL, not 0, when no row matches, so the check keeps the
                        // result at 0 in that case.
                        if (!reader.IsDBNull(0))
                        {
                            count = reader.GetInt64(0);
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the full StartTime and EndTime of each valid row that overlaps the request,
        /// ordered by StartTime. The spans are not clipped, so the first pair may start before
        /// startTime and the last pair may end after endTime.
        /// </summary>
        public virtual List<Tuple<long, long>> GetNumOfBinaryStartAndEndTimesInTimeRange(long startTime, long endTime)
        {
            List<Tuple<long, long>> infos = new List<Tuple<long, long>>();

            SelectQuery query = new SelectQuery(@"Select StartTime, Endtime FROM  Binary_Index WHERE Endtime > @startTime AND StartTime < @endTime AND IsValid = 1 ORDER BY StartTime");
            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        long startTimeOfRow = reader.GetInt64(0);
                        long endTimeOfRow = reader.GetInt64(1);
                        infos.Add(new Tuple<long, long>(startTimeOfRow, endTimeOfRow));
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// Passes each overlapping valid Binary_Index row to CreateTimeListsForRecalcSummary, which
        /// adds its times to the two sets. Because sets are used, a time reported by several rows
        /// appears only once.
        /// </summary>
        public virtual void GetBinaryOverlpaedSyncedTimeRanges(long requestStartTime, long requestEndTime,
            out List<long> overlapedSyncedStartTimeList, out List<long> overlapedSyncedEndTimeList)
        {
            HashSet<long> allowedStartTimeHashset = new HashSet<long>();
            HashSet<long> allowedEndTimeHashset = new HashSet<long>();

            SelectQuery query = new SelectQuery(@"SELECT StartTime, EndTime FROM Binary_Index WHERE StartTime < @endTime AND EndTime > @startTime AND IsValid = 1 ORDER BY StartTime");
            query.AddParameter("startTime", requestStartTime);
            query.AddParameter("endTime", requestEndTime);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        long baseIndexTableStartTime = reader.GetInt64(0);
                        long baseIndexTableEndTime = reader.GetInt64(1);
                        CreateTimeListsForRecalcSummary(baseIndexTableStartTime, baseIndexTableEndTime, ref allowedStartTimeHashset, ref allowedEndTimeHashset);

                    }
                }
            }
            // A HashSet does not promise any order, and the two sets are filled independently.
            // Nothing here lines up the start and end lists by index, and their lengths can
            // differ.
            overlapedSyncedStartTimeList = allowedStartTimeHashset.ToList();
            overlapedSyncedEndTimeList = allowedEndTimeHashset.ToList();
        }

        /// <summary>
        /// Looks up the StartTime of the Binary_Index row with exactly this TimeID. The result
        /// stays -1 when no such row exists.
        /// </summary>
        public virtual void GetBinaryTimeInTicks(long minTimeID, out long startTimeInTicks)
        {
            startTimeInTicks = -1;

            SelectQuery startTimeQuery = new SelectQuery(@"SELECT StartTime FROM Binary_Index WHERE TimeID = @minTimeID;");
            startTimeQuery.AddParameter("minTimeID", minTimeID);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(startTimeQuery))
                {
                    while (reader.Read())
                    {
                        startTimeInTicks = reader.GetInt64(0);
                    }
                }
            }
        }

        /// <summary>
        /// The start time needs an exact TimeID match, but the end time comes from the highest
        /// existing TimeID that is not above maxTimeID. For example, with TimeIDs 5, 7 and 9 and
        /// maxTimeID 8, the EndTime of row 7 is returned. A missing row leaves its output at -1.
        /// </summary>
        public virtual void GetBinaryTimeInTicks(long minTimeID, long maxTimeID, out long startTimeInTicks, out long endTimeInTicks)
        {
            startTimeInTicks = -1;
            endTimeInTicks = -1;

            SelectQuery startTimeQuery = new SelectQuery(@"SELECT StartTime FROM Binary_Index WHERE TimeID = @minTimeID;");
            startTimeQuery.AddParameter("minTimeID", minTimeID);

            SelectQuery endTimeQuery = new SelectQuery(@"SELECT EndTime FROM Binary_Index WHERE TimeID = (SELECT MAX(TimeID) FROM Binary_Index WHERE TimeID <= @maxTimeID)");
            endTimeQuery.AddParameter("maxTimeID", maxTimeID);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(startTimeQuery))
                {
                    while (reader.Read())
                    {
                        startTimeInTicks = reader.GetInt64(0);
                    }
                }
                // Both queries run on the same open connection one after the other; the first
                // reader is disposed before the second query runs.
                using (DbDataReader reader = dataAgent.ExecuteReader(endTimeQuery))
                {
                    while (reader.Read())
                    {
                        endTimeInTicks = reader.GetInt64(0);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every row with TimeID up to and including the limit, first from each binary data
        /// table and then from Binary_Index. All the deletes are sent as one list.
        /// </summary>
        public virtual void RemoveBinariesData(long maxTimeIDToDeleteFromBaseTable)
        {
            // LoadCache fills _tableNumberOfColumnsBinaryCache, whose keys are the binary data
            // table names that the loop deletes from.
            this.LoadCache();
            string sqlCommandText = string.Empty;
            ScriptQuery scriptQuery;

            List<ScriptQuery> scriptCommandList = new List<ScriptQuery>();

            // The keys are copied with ToList, so the loop walks a snapshot and not the live key
            // collection.
            foreach (String binaryTableName in _tableNumberOfColumnsBinaryCache.Keys.ToList())
            {
                scriptQuery = new ScriptQuery(@"DELETE FROM " + binaryTableName + " WHERE TimeID <= @maxTimeID;");
                scriptQuery.AddParameter("maxTimeID", maxTimeIDToDeleteFromBaseTable);
                scriptCommandList.Add(scriptQuery);
            }

            // The index delete is added last, so the index rows are removed after the data rows
            // they describe.
            scriptQuery = new ScriptQuery(@"DELETE FROM Binary_Index WHERE TimeID <= @maxTimeID;");
            scriptQuery.AddParameter("maxTimeID", maxTimeIDToDeleteFromBaseTable);
            scriptCommandList.Add(scriptQuery);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptCommandList);
            }
        }
        /// <summary>
        /// Finds the index table mapped to the given sync name and reads the StartTime of the row
        /// with this exact TimeID. It reads _indexMappingCache as it is and does not load it, so
        /// the cache must already be filled. If the sync name is unknown, no query runs and the
        /// result stays -1.
        /// </summary>
        public virtual void GetTimeInTicks(long minTimeID, string sync, out long startTimeInTicks)
        {
            startTimeInTicks = -1;

            Int32 indexOfTable;

            if (_indexMappingCache.TryGetValue(sync, out indexOfTable))
            {
                string historyTableName = this.GetIndexTableName(indexOfTable);

                SelectQuery startTimeQuery = new SelectQuery(@"SELECT StartTime FROM " + historyTableName + " WHERE TimeID = @minTimeID;");
                startTimeQuery.AddParameter("minTimeID", minTimeID);

                using (DataAgent dataAgent = GetDataAgent())
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(startTimeQuery))
                    {
                        while (reader.Read())
                        {
                            startTimeInTicks = reader.GetInt64(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same start and end lookup as the Binary_Index overload, but always against the index
        /// table mapped to IS1MIN. The end time comes from the highest TimeID at or below
        /// maxTimeID. Both outputs stay -1 when IS1MIN is not in the cache.
        /// </summary>
        public virtual void GetTimeInTicks(long minTimeID, long maxTimeID, out long startTimeInTicks, out long endTimeInTicks)
        {
            startTimeInTicks = -1;
            endTimeInTicks = -1;

            int indexOfTable;

            if (_indexMappingCache.TryGetValue("IS1MIN", out indexOfTable))
            {
                string historyTableName = this.GetIndexTableName(indexOfTable);

                SelectQuery startTimeQuery = new SelectQuery(@"SELECT StartTime FROM " + historyTableName + " WHERE TimeID = @minTimeID");
                startTimeQuery.AddParameter("minTimeID", minTimeID);

                SelectQuery endTimeQuery = new SelectQuery(@"SELECT EndTime FROM " + historyTableName + " WHERE TimeID = (SELECT MAX(TimeID) FROM " + historyTableName + " WHERE TimeID <= @maxTimeID)");
                endTimeQuery.AddParameter("maxTimeID", maxTimeID);

                using (DataAgent dataAgent = GetDataAgent())
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(startTimeQuery))
                    {
                        while (reader.Read())
                        {
                            startTimeInTicks = reader.GetInt64(0);
                        }
                    }
                    using (DbDataReader reader = dataAgent.ExecuteReader(endTimeQuery))
                    {
                        while (reader.Read())
                        {
                            endTimeInTicks = reader.GetInt64(0);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Counts Historicaly_DataMapping rows whose ParameterName matches a LIKE pattern. When
        /// isPreNeeded is true the name may appear anywhere ("V" becomes "%V%"); otherwise the
        /// parameter name must start with it ("V" becomes "V%").
        /// </summary>
        public virtual bool IsMsrPrmExistsInSummary(string msrPrm, bool isPreNeeded)
        {
            SelectQuery query = new SelectQuery("SELECT COUNT(*) FROM Historicaly_DataMapping WHERE ParameterName LIKE @msrPrm");
            if (isPreNeeded)
            {
                query.AddParameter("msrPrm", "%" + msrPrm + "%");
            }
            else
            {
                query.AddParameter("msrPrm", msrPrm + "%");
            }

            int count = 0;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {

                    while (reader.Read())
                    {
                        count = reader.GetInt32(0);
                    }
                }
            }

            if (count > 0) return true;

            else return false;
        }

        /// <summary>
        /// Counts the rows of the numbered index table whose span overlaps the range, using the
        /// same strict bounds as the Binary_Index queries. Unlike those queries, this one does not
        /// filter on IsValid.
        /// </summary>
        public virtual int GetNumOfRowsOfIndexTable(int indexTableNum, long startTimeInTicks, long endTimeInTicks)
        {
            int numOfRows = 0;

            string indexTableName = this.GetIndexTableName(indexTableNum);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();

                StringBuilder builder = new StringBuilder();
                builder.Append("SELECT COUNT(*) FROM ").Append(indexTableName)
                    .Append(" WHERE StartTime < @endTime AND EndTime > @startTime");
                SelectQuery query = new SelectQuery(builder.ToString());
                query.AddParameter("startTime", startTimeInTicks);
                query.AddParameter("endTime", endTimeInTicks);

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        numOfRows = reader.GetInt32(0);
                    }
                }
            }

            return numOfRows;
        }

        /// <summary>
        /// Builds a LIKE prefix from the group name: harmonic groups (according to
        /// AttributeHelper.IsHarmonic) get "MULTI_STD_", others get "STD_". The method then reports
        /// whether any mapping row's ParameterName starts with that prefix.
        /// </summary>
        public virtual bool IsGroupExistsInHistoricalMapping(Group group)
        {
            string str;
            if (AttributeHelper.IsHarmonic(group))
            {
                str = "MULTI_STD_" + group.ToString() + "%";
            }
            else
            {
                str = "STD_" + group.ToString() + "%";
            }

            string query = @"SELECT ParameterName FROM Historicaly_DataMapping WHERE ParameterName LIKE @group";
            bool exists = false;

            SelectQuery command = new SelectQuery(query.ToString());
            command.AddParameter("group", str);

            // This method opens a SqlDataAgent on ConnectionString directly instead of taking an
            // agent from GetDataAgent.
            using (SqlDataAgent agent = new SqlDataAgent(this.ConnectionString))
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(command))
                {
                    // The loop breaks after the first row, because one matching name is enough to
                    // answer the question.
                    while (reader.Read())
                    {
                        string parameterName = reader.GetString(0);
                        exists = true;
                        break;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Tries the base history index tables in a fixed order: IS1MIN, then ISN, then the first
        /// cached sync whose name starts with "ISX". It returns the lowest TimeID of the first of
        /// these tables that exists and has rows, together with that sync name. If none qualify, it
        /// returns -1 and an empty string.
        /// </summary>
        public virtual Tuple<long, string> GetLowestTimeIDInBaseHistoryIndexTable()
        {
            // LoadHistoryCache fills _indexMappingCache, which every lookup below depends on.
            this.LoadHistoryCache();
            Int32 indexOfIndexTable;

            long minTimeId = -1;
            string intervalSync = string.Empty;

            List<string> intervalOptions = new List<string>() { "IS1MIN", "ISN", "ISX" };

            for (int i = 0; i < intervalOptions.Count; i++)
            {
                if (intervalOptions[i] != "ISX")
                {
                    if (_indexMappingCache.TryGetValue(intervalOptions[i], out indexOfIndexTable))
                    {
                        // The current minTimeId is passed as the fallback value. The loop only
                        // moves on while it is still -1, so an empty table yields -1 here. For
                        // example, an empty IS1MIN table sends the search on to ISN.
                        minTimeId = GetMinTimeID(indexOfIndexTable, minTimeId);
                        if (minTimeId == -1)
                        {
                            continue;
                        }
                        intervalSync = intervalOptions[i];
                        break;
                    }
                }
                else
                {
                    // Several keys may start with "ISX". Only the first one in the dictionary's
                    // enumeration order is checked, and it is looked up again by its full key.
                    IEnumerable<string> xFormattedSyncs = _indexMappingCache.Keys.Where(x => x.StartsWith("ISX"));
                    if (xFormattedSyncs != null && 0 < xFormattedSyncs.Count())
                    {
                        string formattedSync = xFormattedSyncs.First();
                        if (_indexMappingCache.TryGetValue(formattedSync, out indexOfIndexTable))
                        {
                            minTimeId = GetMinTimeID(indexOfIndexTable, minTimeId);
                            if (minTimeId == -1)
                            {
                                continue;
                            }
                            intervalSync = formattedSync;
                            break;
                        }
                    }
                }
            }

            return new Tuple<long, string>(minTimeId, intervalSync);
        }

        /// <summary>
        /// Returns MIN(TimeID) of the numbered index table. When the table is empty, MIN gives
        /// NULL, and the caller's minTimeID is returned unchanged.
        /// </summary>
        protected long GetMinTimeID(int indexOfTable, long minTimeID)
        {
            string historyIndexTable = this.GetIndexTableName(indexOfTable);

            SelectQuery query = new SelectQuery(@"SELECT MIN(TimeID) FROM " + historyIndexTable);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            minTimeID = reader.GetInt64(0);
                        }
                    }
                }
            }
            return minTimeID;
        }

        /// <summary>
        /// Counts every row of the IS1MIN index table. The result is 0 when IS1MIN is not mapped or
        /// the table is empty.
        /// </summary>
        public virtual long GetTotalNumOfRecordsInBaseHistoryIndex()
        {
            this.LoadHistoryCache();
            int indexOfIndexTable;

            long totalNumRecords = 0;

            if (_indexMappingCache.TryGetValue("IS1MIN", out indexOfIndexTable))
            {
                string historyIndexTable = this.GetIndexTableName(indexOfIndexTable);

                SelectQuery query = new SelectQuery(@"SELECT COUNT(*) FROM " + historyIndexTable);

                using (DataAgent dataAgent = GetDataAgent())
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            totalNumRecords = reader.GetInt64(0);
                        }
                    }
                }
            }
            return totalNumRecords;
        }

        /// <summary>
        /// Walks the sync names in the caller's order and returns the first total duration that is
        /// not zero. ISN tables add up their row spans. Other tables multiply the row count by the
        /// sync's interval through GetDurationFromNumOfRows. If every table is missing or empty,
        /// the result is PQZTimeSpan.Zero.
        /// </summary>
        public virtual PQZTimeSpan GetTotalDurationBaseHistoryIndex(List<string> intervalOptions)
        {
            PQZTimeSpan totalDuration = PQZTimeSpan.Zero;
            this.LoadHistoryCache();
            Int32 indexOfIndexTable;
            for (int i = 0; i < intervalOptions.Count; i++)
            {
                if (intervalOptions[i] != "ISX")
                {
                    if (_indexMappingCache.TryGetValue(intervalOptions[i], out indexOfIndexTable))
                    {
                        string historyIndexTable = this.GetIndexTableName(indexOfIndexTable);
                        if (intervalOptions[i] != "ISN")
                        {
                            totalDuration = GetTotalDurationForSync(historyIndexTable, intervalOptions[i]);
                            if (totalDuration != PQZTimeSpan.Zero)
                            {
                                return totalDuration;
                            }
                        }
                        else
                        {
                            totalDuration = GetTotalDurationForISNSync(historyIndexTable);
                            if (totalDuration != PQZTimeSpan.Zero)
                            {
                                return totalDuration;
                            }
                        }
                    }
                }
                else
                {
                    // As in GetLowestTimeIDInBaseHistoryIndexTable, only the first cached key
                    // starting with "ISX" is used.
                    IEnumerable<string> xFormattedSyncs = _indexMappingCache.Keys.Where(x => x.StartsWith("ISX"));
                    if (xFormattedSyncs != null && 0 < xFormattedSyncs.Count())
                    {
                        string formattedSync = xFormattedSyncs.First();
                        if (_indexMappingCache.TryGetValue(formattedSync, out indexOfIndexTable))
                        {
                            string historyIndexTable = this.GetIndexTableName(indexOfIndexTable);
                            // The option string itself ("ISX"), not the full cache key, is passed
                            // as the interval to parse into IntervalSynchronized.
                            totalDuration = GetTotalDurationForSync(historyIndexTable, intervalOptions[i]);
                            if (totalDuration != PQZTimeSpan.Zero)
                            {
                                return totalDuration;
                            }
                        }
                    }
                }
            }
            return totalDuration;
        }

        /// <summary>
        /// Turns a row count into a duration. The interval name is parsed into
        /// IntervalSynchronized, and the count and interval go to GetDurationFromNumOfRows. An
        /// empty table returns Zero without parsing anything.
        /// </summary>
        protected PQZTimeSpan GetTotalDurationForSync(string indexTableName, string interval)
        {
            long totalNumRecords = 0;

            SelectQuery getCount = new SelectQuery(@"SELECT COUNT(*) FROM " + indexTableName);
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(getCount))
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            totalNumRecords = reader.GetInt64(0);
                        }
                    }
                }
            }
            if (totalNumRecords != 0)
            {
                IntervalSynchronized syncConstant;
                // If interval names no IntervalSynchronized member, TryParse leaves syncConstant
                // at the enum's default value, and that value is passed on.
                Enum.TryParse(interval, out syncConstant);
                return GetDurationFromNumOfRows(totalNumRecords, syncConstant);
            }
            else
            {
                return PQZTimeSpan.Zero;
            }
        }

        /// <summary>
        /// ISN rows can have different lengths, so a duration cannot come from a row count.
        /// Instead, EndTime minus StartTime is added up over every row in PQZ ticks. For example,
        /// rows 0 to 600 and 1000 to 1300 give 900. Gaps between rows are not counted, and
        /// overlapping rows are each counted in full.
        /// </summary>
        protected PQZTimeSpan GetTotalDurationForISNSync(string indexTableName)
        {
            long totalNumRecords = 0;
            long startTimeInTicks = 0;
            long endTimeInTicks = 0;
            long duration = 0;

            SelectQuery getCount = new SelectQuery(@"SELECT StartTime, EndTime FROM " + indexTableName);
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(getCount))
                {
                    while (reader.Read())
                    {
                        startTimeInTicks = reader.GetInt64(0);
                        endTimeInTicks = reader.GetInt64(1);
                        duration += endTimeInTicks - startTimeInTicks;
                    }
                }
            }

            PQZTimeSpan totalduration = PQZTimeSpan.Zero;
            // Only a positive total is converted; zero or a negative sum returns Zero.
            if (0 < duration)
            {
                totalduration = PQZTimeSpan.FromPQZTicks(duration);
            }

            return totalduration;
        }

        /// <summary>
        /// Sets the listed columns to null for every data row whose index row overlaps the range.
        /// It then deletes, from each affected data table, any row in which every column named by
        /// GetAllTableColumns is null. That delete is not limited to the time range. All statements
        /// run as one list of scripts.
        /// </summary>
        public virtual void HistoricalDataNoneAndDelete(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList)
        {
            // Historical Data
            this.LoadHistoryCache();

            string query = string.Empty;

            string script = string.Empty;

            // Groups the requested columns first by index table and then by data table, so each
            // data table gets one UPDATE per index table no matter how many of its columns are
            // listed.
            Dictionary<string, Dictionary<string, HistoryDataTableColumnsAndValue>> distinctIndexColumns =
                new Dictionary<string, Dictionary<string, HistoryDataTableColumnsAndValue>>();
            HistoryDataTableColumnsAndValue columnsAndValue;
            Dictionary<string, HistoryDataTableColumnsAndValue> distinctDataColumns;

            foreach (TableNameAndColumnNameAndIndex tableNameAndColumnIndex in tableNameAndColumnNameAndIndexList)
            {
                string dataTableName = tableNameAndColumnIndex.TableNameAndColumnName.TableName;
                string dataColumnName = tableNameAndColumnIndex.TableNameAndColumnName.ColumnName;
                string historicalIndexTableName = tableNameAndColumnIndex.HistoricalIndexTableName;

                // A new index table gets a new inner dictionary and an entry for its data table. A
                // known index table only gets an entry when the data table is new. In every branch
                // columnsAndValue ends up as the entry for this data table.
                if (!distinctIndexColumns.TryGetValue(historicalIndexTableName, out distinctDataColumns))
                {
                    distinctDataColumns = new Dictionary<string, HistoryDataTableColumnsAndValue>();
                    distinctIndexColumns.Add(historicalIndexTableName, distinctDataColumns);

                    columnsAndValue = new HistoryDataTableColumnsAndValue();
                    distinctDataColumns.Add(dataTableName, columnsAndValue);
                }
                else if (!distinctDataColumns.TryGetValue(dataTableName, out columnsAndValue))
                {
                    columnsAndValue = new HistoryDataTableColumnsAndValue();
                    distinctDataColumns.Add(dataTableName, columnsAndValue);
                }
                // Each column adds "name=null," to the builder, so columns A and B give
                // "A=null,B=null," and the trailing comma is removed later.
                columnsAndValue.InsertColumnNames.Append(dataColumnName).Append("=").Append("null,");
            }

            List<ScriptQuery> scripts = new List<ScriptQuery>();
            ScriptQuery command;

            foreach (KeyValuePair<string, Dictionary<string, HistoryDataTableColumnsAndValue>> kvp in distinctIndexColumns)
            {
                string indexTableName = kvp.Key;
                Dictionary<string, HistoryDataTableColumnsAndValue> dictTableNameColumns = kvp.Value;

                string queryOfTimeId;

                // The range bounds are written into the SQL as number literals. The test uses the
                // same strict overlap as the parameterised queries: EndTime > startTime and
                // StartTime < endTime.
                queryOfTimeId = "SELECT TimeID FROM " + indexTableName + " WHERE " + endTime.ToString() + " > StartTime AND " +
                    startTime.ToString() + " < EndTime";

                foreach (KeyValuePair<string, HistoryDataTableColumnsAndValue> kvpColumn in dictTableNameColumns)
                {
                    string tableName = kvpColumn.Key;
                    columnsAndValue = kvpColumn.Value;

                    // Drops the trailing comma left by the last "=null," entry. Each builder is
                    // trimmed once, because each data table appears only once under an index
                    // table.
                    columnsAndValue.InsertColumnNames.Remove(columnsAndValue.InsertColumnNames.Length - 1, 1);

                    query = "UPDATE " + tableName + " SET " + columnsAndValue.InsertColumnNames?.ToString() + " WHERE TimeID IN (" +
                        queryOfTimeId + ");";

                    string allColumnNames = this.GetAllTableColumns(tableName);

                    // COALESCE returns NULL only when all its arguments are NULL, so this removes
                    // rows left with no values after the update.
                    query += "DELETE FROM " + tableName + " WHERE TimeID IN (SELECT TimeID FROM " + tableName + " WHERE " +
                                "(COALESCE(" + allColumnNames + ") IS NULL));";

                    command = new ScriptQuery(query);
                    scripts.Add(command);
                }
            }

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scripts);
            }
        }

        /// <summary>
        /// Joins the index table to one data table on TimeID and returns the StartTime and EndTime
        /// of overlapping rows, ordered by StartTime, but only rows where the chosen column is not
        /// NULL. Columns nulled by HistoricalDataNoneAndDelete therefore stop appearing here.
        /// </summary>
        public virtual List<Tuple<long, long>> GetNumOfMsrPrmStartAndEndTimesInTimeRange(long startTime, long endTime,
            TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex)
        {
            List<Tuple<long, long>> infos = new List<Tuple<long, long>>();

            SelectQuery query = new SelectQuery("SELECT " + tableNameAndColumnNameAndIndex.TableNameAndColumnName.ColumnName +
                ", StartTime, EndTime FROM " + tableNameAndColumnNameAndIndex.HistoricalIndexTableName + " I INNER JOIN " + tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName +
                " D ON I.TimeID = D.TimeID WHERE Endtime > @startTime AND StartTime < @endTime ORDER BY StartTime;");
            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        // Column 0 is the measured value and is read only to skip NULLs; the
                        // returned times come from columns 1 and 2.
                        if (!reader.IsDBNull(0))
                        {
                            long startTimeOfRow = reader.GetInt64(1);
                            long endTimeOfRow = reader.GetInt64(2);
                            infos.Add(new Tuple<long, long>(startTimeOfRow, endTimeOfRow));
                        }
                    }
                }
            }
            return infos;
        }
    }
}
