/*
 * Reads and deletes binary raw-data records in a PostgreSQL store. Binary_Index holds one row per
 * stored interval, with TimeID, StartTime, EndTime, IsValid, Quality and NumberOfCycles columns,
 * and per-channel data tables hold byte columns keyed by the same TimeID. Most queries pick
 * intervals that overlap a request with strict bounds (StartTime < end and EndTime > start), and
 * most skip rows whose IsValid is false. Every method creates its own PostgreSQLDataAgent, runs
 * SQL built by string concatenation, and releases the agent before returning; several also raise
 * and lower _connectionCounter around that work. The delete methods take data table names from
 * _tableNumberOfColumnsBinaryCache after calling LoadCache, and BuildHistoryDataCache fills the
 * historical mapping caches from two configuration tables.
 */
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Returns, for each requested table/column pair, one byte array per valid interval
        /// overlapping [startTime, endTime], ordered by StartTime. The out lists give the start and
        /// end tick of each interval at the same index as the byte arrays. An empty channel list
        /// yields an empty dictionary and empty time lists.
        /// </summary>
        protected override Dictionary<TableNameAndColumnName, List<byte[]>> GetBinary(long startTime, long endTime, List<TableNameAndColumnName> tableNameAndColumnNameList, out List<long> startTimeList, out List<long> endTimeList)
        {
            // Equal start and end times pass this check; only a reversed range is rejected.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            // Channels are grouped per table so each data table is read with a single query that
            // returns all of its requested columns.
            Dictionary<string, List<string>> TableNameToColumnDictionary = GetTableNameToColumnDictionary(tableNameAndColumnNameList);
            Dictionary<TableNameAndColumnName, List<byte[]>> ChannelToRawDataDictionary = new Dictionary<TableNameAndColumnName, List<byte[]>>(); //key = TableNameAndColumn, value = Raw data as byte[] for each time ID in startTimeList and endTimeList
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            // Despite its name, this becomes true once the time lists already hold entries, and
            // from then on it stops further tables from appending times again.
            bool isFirst = false;

            // This increment is paired with the decrement in the finally block, so the counter is
            // restored even when a query throws.
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            // The transaction only wraps reads; it is committed in the finally block whether or
            // not the reads succeed.
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

            try
            {
                foreach (KeyValuePair<string, List<string>> tableToColumn in TableNameToColumnDictionary)
                {
                    // Each column gets a leading comma so the list can follow "EndTime" directly
                    // in the SELECT clause; for columns A and B it yields ",A,B".
                    StringBuilder columns = new StringBuilder();
                    foreach (string col in tableToColumn.Value)
                    {
                        columns.Append("," + col);
                    }

                    // Example: the first table returns 5 rows and fills 5 start/end times, so
                    // every later table sees Count 5 and adds only its byte columns.
                    if (startTimeList.Count != 0)
                    {
                        isFirst = true;
                    }

                    // The inner query picks the valid overlapping intervals, and the LEFT OUTER
                    // JOIN keeps every one of them even when this table has no row for that
                    // TimeID. That keeps each column list the same length as the interval list.
                    // ORDER BY StartTime lines the rows up with the times taken from the first
                    // table.
                    SelectQuery binaryMetaDataQuery = new SelectQuery("SELECT StartTime, EndTime" + columns.ToString() + " FROM (SELECT StartTime, EndTime, TimeID FROM Binary_Index WHERE IsValid = true AND StartTime < " + endTime.ToString() + " AND EndTime > " + startTime.ToString() + ") AS O LEFT OUTER JOIN " + tableToColumn.Key + " ON (" + tableToColumn.Key + ".TimeID = O.TimeID) ORDER BY StartTime; ");

                    using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryMetaDataQuery))
                    {
                        while (dataReader.Read())
                        {
                            // Times come only from the first table that returned rows, since every
                            // table's query selects the same set of index rows.
                            if (!isFirst)
                            {
                                long strTime = PostgreSQLDataAgent.GetDataReaderValue<Int64>(dataReader, 0);
                                long endTime2 = PostgreSQLDataAgent.GetDataReaderValue<Int64>(dataReader, 1);
                                startTimeList.Add(strTime);
                                endTimeList.Add(endTime2);
                            }

                            // Ordinals 0 and 1 hold StartTime and EndTime, so the requested data
                            // columns start at ordinal 2 in the order they were appended to the
                            // SELECT.
                            int c = 2;
                            foreach (string column in tableToColumn.Value)
                            {
                                List<byte[]> rawDataList = null;
                                TableNameAndColumnName tableNameColumn = new TableNameAndColumnName(tableToColumn.Key, column);
                                byte[] rawData = PostgreSQLDataAgent.GetDataReaderValue<byte[]>(dataReader, c);
                                // The list for a channel is created the first time it is seen and
                                // is appended to for each later row, giving one entry per
                                // interval.
                                if (ChannelToRawDataDictionary.TryGetValue(tableNameColumn, out rawDataList))
                                {
                                    rawDataList.Add(rawData);
                                }
                                else
                                {
                                    rawDataList = new List<byte[]>();
                                    rawDataList.Add(rawData);
                                    ChannelToRawDataDictionary.Add(tableNameColumn, rawDataList);
                                }
                                c++;
                            }
                        }
                    }
                }
                return ChannelToRawDataDictionary;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Cleanup runs in this order on both success and failure: commit, close, dispose,
                // and then restore the connection counter.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Works like GetBinary but also returns the Quality string of each interval, at the same
        /// index as the times and the byte arrays.
        /// </summary>
        protected override Dictionary<TableNameAndColumnName, List<byte[]>> GetBinaryWithQuality(long startTime, long endTime, List<TableNameAndColumnName> tableNameAndColumnNameList, out List<long> startTimeList, out List<long> endTimeList, out List<string> qualityList)
        {
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<string, List<string>> TableNameToColumnDictionary = GetTableNameToColumnDictionary(tableNameAndColumnNameList);
            Dictionary<TableNameAndColumnName, List<byte[]>> ChannelToRawDataDictionary = new Dictionary<TableNameAndColumnName, List<byte[]>>(); //key = TableNameAndColumn, value = Raw data as byte[] for each time ID in startTimeList and endTimeList
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            qualityList = new List<string>();
            bool isFirst = false;

            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

            try
            {
                foreach (KeyValuePair<string, List<string>> tableToColumn in TableNameToColumnDictionary)
                {
                    StringBuilder columns = new StringBuilder();
                    foreach (string col in tableToColumn.Value)
                    {
                        columns.Append("," + col);
                    }

                    if (startTimeList.Count != 0)
                    {
                        isFirst = true;
                    }

                    // Quality is selected from Binary_Index in the inner query so it can be read
                    // alongside the times at ordinal 2.
                    SelectQuery binaryMetaDataQuery = new SelectQuery("SELECT StartTime, EndTime, Quality" + columns.ToString() + " FROM (SELECT StartTime, EndTime, TimeID, Quality FROM Binary_Index WHERE IsValid = true AND StartTime < " + endTime.ToString() + " AND EndTime > " + startTime.ToString() + ") AS O LEFT OUTER JOIN " + tableToColumn.Key + " ON (" + tableToColumn.Key + ".TimeID = O.TimeID) ORDER BY StartTime; ");

                    using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryMetaDataQuery))
                    {
                        while (dataReader.Read())
                        {
                            // Quality is collected under the same first-table rule as the times,
                            // so the three out lists always have equal lengths.
                            if (!isFirst)
                            {
                                long strTime = PostgreSQLDataAgent.GetDataReaderValue<Int64>(dataReader, 0);
                                long endTime2 = PostgreSQLDataAgent.GetDataReaderValue<Int64>(dataReader, 1);
                                string quality = PostgreSQLDataAgent.GetDataReaderValue<string>(dataReader, 2);
                                startTimeList.Add(strTime);
                                endTimeList.Add(endTime2);
                                qualityList.Add(quality);
                            }

                            // StartTime, EndTime and Quality occupy ordinals 0 to 2, so data
                            // columns start at 3.
                            int c = 3;
                            foreach (string column in tableToColumn.Value)
                            {
                                List<byte[]> rawDataList = null;
                                TableNameAndColumnName tableNameColumn = new TableNameAndColumnName(tableToColumn.Key, column);
                                byte[] rawData = PostgreSQLDataAgent.GetDataReaderValue<byte[]>(dataReader, c);
                                if (ChannelToRawDataDictionary.TryGetValue(tableNameColumn, out rawDataList))
                                {
                                    rawDataList.Add(rawData);
                                }
                                else
                                {
                                    rawDataList = new List<byte[]>();
                                    rawDataList.Add(rawData);
                                    ChannelToRawDataDictionary.Add(tableNameColumn, rawDataList);
                                }
                                c++;
                            }
                        }
                    }
                }
                return ChannelToRawDataDictionary;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The read-only transaction is committed and the connection released even if
                // reading failed.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Returns the smallest TimeID in Binary_Index, counting invalid rows as well. It returns
        /// -1 when the table is empty, because MIN then yields NULL.
        /// </summary>
        public override long GetLowestTimeIDInBinaryTable()
        {
            long timeID = -1;
            SelectQuery queryForMinTimeID = new SelectQuery("SELECT MIN(TimeID) FROM Binary_Index");
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(queryForMinTimeID))
                {
                    while (reader.Read())
                    {
                        // MIN over an empty table returns a single NULL row, so without this check
                        // GetInt64 would fail.
                        if (!reader.IsDBNull(0))
                        {
                            timeID = reader.GetInt64(0);
                        }
                    }
                }
            }
            return timeID;
        }

        /// <summary>
        /// Counts only valid index rows. COUNT(*) always returns exactly one row, so the loop
        /// assigns the value once, and 0 results only from an empty match.
        /// </summary>
        public override long GetTotalNumOfRecordsInBinaryIndex()
        {
            long totalNumberOfRecords = 0;
            SelectQuery queryForMinTimeID = new SelectQuery("SELECT COUNT(*) FROM Binary_Index WHERE IsValid = true");
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(queryForMinTimeID))
                {
                    while (reader.Read())
                    {
                        totalNumberOfRecords = reader.GetInt64(0);
                    }
                }
            }
            return totalNumberOfRecords;
        }

        /// <summary>
        /// Deletes index rows and their data rows inside [startTime, endTime].
        /// isDeleteOverlapBinaries chooses between overlap and full containment, and
        /// isDeleteOnlyValidBinaries limits the deletion to valid rows. All statements are gathered
        /// first and then handed to ExecuteNonQuery as one list.
        /// </summary>
        public override void RemoveBinariesData(long startTime, long endTime, bool isDeleteOverlapBinaries, bool isDeleteOnlyValidBinaries)
        {
            LoadCache();
            string queryStr = string.Empty;
            ScriptQuery query;
            List<ScriptQuery> queryScriptList = new List<ScriptQuery>();

            //Create a temperery id list table that will hold all the timeIDs of the inteveral
            queryStr = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            // DROP TABLE IF EXISTS runs before CREATE so that a TimeIDTableTEMP left over in the
            // same session does not make CREATE fail.
            query = new ScriptQuery(queryStr);
            queryScriptList.Add(query);

            // LoadCache above fills this cache, and its keys are the names of every binary data
            // table that rows are deleted from.
            List<string> tableNameList = _tableNumberOfColumnsBinaryCache.Keys.ToList<string>();

            // Example with range 100..200. An interval 120..180 is picked in every mode. An
            // interval 50..120 is picked only in the overlap modes. An interval 50..100 is picked
            // only in the overlap mode without the validity filter, because that branch uses <= on
            // EndTime.
            if (isDeleteOnlyValidBinaries)
            {
                if (isDeleteOverlapBinaries)
                {
                    queryStr = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE IsValid = true AND " + startTime.ToString() + " < EndTime AND " + endTime.ToString() + " > StartTime; ";
                }
                else
                {
                    queryStr = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE IsValid = true AND " + startTime.ToString() + " <= StartTime AND " + endTime.ToString() + " >= EndTime; ";
                }
            }
            else
            {
                if (isDeleteOverlapBinaries)
                {
                    // Unlike the valid-only overlap branch, this comparison is start <= EndTime,
                    // so an interval that ends exactly at startTime is also deleted.
                    queryStr = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE " + startTime.ToString() + " <= EndTime AND " + endTime.ToString() + " > StartTime; ";
                }
                else
                {
                    // Containment mode: an interval is deleted only when both of its ends lie
                    // inside the requested range, inclusive of both bounds.
                    queryStr = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE " + startTime.ToString() + " <= StartTime AND " + endTime.ToString() + " >= EndTime; ";
                }
            }

            query = new ScriptQuery(queryStr);
            queryScriptList.Add(query);

            //Delete raw data from all tables
            foreach (string tableName in tableNameList)
            {
                // The TimeIDs were captured into the temp table before any delete runs, so every
                // data table and Binary_Index are cleared for the same set of intervals.
                queryStr = "DELETE FROM " + tableName + " WHERE TimeID IN (SELECT * FROM TimeIDTableTEMP); ";
                query = new ScriptQuery(queryStr);
                queryScriptList.Add(query);
            }

            // Index rows are removed after the data rows. The temp table still holds their
            // TimeIDs, so this delete does not depend on the rows it removes.
            queryStr = "DELETE FROM Binary_Index WHERE TimeID IN (SELECT * FROM TimeIDTableTEMP); ";
            query = new ScriptQuery(queryStr);
            queryScriptList.Add(query);

            // The temp table is dropped last, once every delete that reads it has been queued.
            queryStr = "DROP TABLE TimeIDTableTEMP; ";
            query = new ScriptQuery(queryStr);
            queryScriptList.Add(query);

            _connectionCounter++;
            using (PostgreSQLDataAgent openedDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                openedDataAgent.ExecuteNonQuery(queryScriptList);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Removes every interval whose TimeID is at or below the given value, valid or not, from
        /// each binary data table and then from Binary_Index. Example: a value of 500 clears
        /// TimeIDs 1..500 and keeps 501 and above.
        /// </summary>
        public override void RemoveBinariesData(long maxTimeIDToDeleteFromBaseTable)
        {
            LoadCache();
            string queryStr = string.Empty;
            ScriptQuery query;
            List<ScriptQuery> queryScriptList = new List<ScriptQuery>();

            List<string> tableNameList = _tableNumberOfColumnsBinaryCache.Keys.ToList<string>();

            //Delete raw data from all tables
            foreach (string tableName in tableNameList)
            {
                // The table names come from the cache that LoadCache filled above, so a data table
                // missing from that cache keeps its rows.
                query = new ScriptQuery("DELETE FROM " + tableName + " WHERE TimeID <= " + maxTimeIDToDeleteFromBaseTable.ToString() + ";");
                queryScriptList.Add(query);
            }

            query = new ScriptQuery("DELETE FROM Binary_Index WHERE TimeID <= " + maxTimeIDToDeleteFromBaseTable.ToString() + ";");
            queryScriptList.Add(query);

            using (PostgreSQLDataAgent openedDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                openedDataAgent.ExecuteNonQuery(queryScriptList);
            }
        }

        /// <summary>
        /// Returns true when at least one valid interval strictly overlaps the range. An interval
        /// that only touches an end, such as one ending exactly at startTime, does not count.
        /// </summary>
        public override bool CheckIfDataExistInTimeRange(long startTime, long endTime)
        {
            bool dataExist = false;
            SelectQuery binaryQuery = new SelectQuery("SELECT IsValid FROM Binary_Index WHERE StartTime < " + endTime.ToString() + " AND EndTime > " + startTime.ToString() + " AND IsValid = true");

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryQuery))
                {
                    // Any row returned is enough; the loop only drains the reader.
                    while (dataReader.Read())
                    {
                        dataExist = true;
                    }
                }
            }
            _connectionCounter--;
            return dataExist;
        }

        /// <summary>
        /// For each entry, measures how many seconds of the requested range are covered by
        /// intervals that have a row in that entry's table, and writes the result to DurationInSec
        /// in place. IsValid is not filtered here.
        /// </summary>
        protected override void GetBinariesParametersDuration(ref List<DurationOfSelectedPrmInDataTable> durationOfSelectedPrmInDataTableList, long reqStartTimeTicks, long reqEndTimeTicks)
        {
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

            try
            {
                foreach (DurationOfSelectedPrmInDataTable prmDur in durationOfSelectedPrmInDataTableList)
                {
                    string tableName = prmDur.TableName;
                    // The INNER JOIN limits the result to intervals for which this parameter's
                    // table holds data.
                    SelectQuery binaryQuery = new SelectQuery("SELECT StartTime, EndTime FROM Binary_Index " +
                                                                "INNER JOIN " + tableName + " ON (Binary_Index.TimeID = " + tableName + ".TimeID) " +
                                                            "WHERE Binary_Index.StartTime < " + reqEndTimeTicks.ToString() + " AND Binary_Index.EndTime > " + reqStartTimeTicks.ToString());

                    using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryQuery))
                    {
                        int numOfInterval = 0;
                        long prmDurationInTicks = 0;
                        while (dataReader.Read())
                        {
                            long currentRecordStartTime = dataReader.GetInt64(0);
                            long currentRecordEndTime = dataReader.GetInt64(1);
                            // Partial intervals are clipped to the request and summed in ticks;
                            // example with a request of 1000..2000 ticks: a record 900..1300 adds
                            // 300 and a record 1800..2100 adds 200.
                            if (currentRecordStartTime < reqStartTimeTicks || currentRecordEndTime > reqEndTimeTicks) //part of the time interval is out of range of the request therefore we need to calculate it
                            {
                                // A record that spans the whole request assigns the full request
                                // length instead of adding to it.
                                if ((currentRecordStartTime < reqStartTimeTicks) && (currentRecordEndTime > reqEndTimeTicks))
                                {
                                    prmDurationInTicks = reqEndTimeTicks - reqStartTimeTicks;
                                }
                                else if (currentRecordStartTime < reqStartTimeTicks)
                                {
                                    prmDurationInTicks += (currentRecordEndTime - reqStartTimeTicks);
                                }
                                else if (currentRecordEndTime > reqEndTimeTicks)
                                {
                                    prmDurationInTicks += (reqEndTimeTicks - currentRecordStartTime);
                                }
                            }
                            else //record belongs to the request interval, add 60 sec IN THE END OF THE FUNCTION otherwise we will read the table numOfInterval times
                            {
                                // Example: 3 fully contained records plus 500 clipped ticks give 3
                                // * 60 seconds plus the seconds that 500 ticks convert to.
                                numOfInterval += 1;
                            }
                        }
                        // Clipped tick totals are converted to seconds through PQZTimeSpan before
                        // being added to the per-record seconds.
                        prmDur.DurationInSec = (double)numOfInterval * 60 + PQZTimeSpan.FromPQZTicks(prmDurationInTicks).TotalSeconds;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Commit and close run even if a query throws, and the connection counter is
                // restored.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Counts valid intervals that strictly overlap the range. COUNT returns a single row, so
        /// the loop reads it once.
        /// </summary>
        public override int GetNumOfBinaryRowsInTimeRange(long startTime, long endTime)
        {
            int numOfRows = 0;
            SelectQuery binaryQuery = new SelectQuery("SELECT COUNT(*) FROM Binary_Index WHERE StartTime < " + endTime.ToString() + " AND EndTime > " + startTime.ToString() + " AND IsValid = true");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryQuery))
                {
                    while (dataReader.Read())
                    {
                        numOfRows = dataReader.GetInt32(0);
                    }
                }
            }
            return numOfRows;
        }

        /// <summary>
        /// Sums NumberOfCycles over valid intervals that overlap the range. It returns 0 when none
        /// match, because SUM over no rows yields NULL.
        /// </summary>
        public override long GetNumberOfCyclesInTimeRange(long startTime, long endTime)
        {
            long numOfCycles = 0;
            SelectQuery binaryQuery = new SelectQuery("SELECT SUM(NumberOfCycles) FROM Binary_Index WHERE StartTime < " + endTime.ToString() + " AND EndTime > " + startTime.ToString() + " AND IsValid = true");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryQuery))
                {
                    while (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(0))
                        {
                            numOfCycles = dataReader.GetInt64(0);
                        }
                    }
                }
            }
            return numOfCycles;
        }

        /// <summary>
        /// Returns the raw (StartTime, EndTime) pair of each valid overlapping interval, ordered by
        /// StartTime, with Item1 as start and Item2 as end. Intervals are not clipped to the
        /// request.
        /// </summary>
        public override List<Tuple<long, long>> GetNumOfBinaryStartAndEndTimesInTimeRange(long startTime, long endTime)
        {
            List<Tuple<long, long>> endsAndStartsTimeTuplesList = new List<Tuple<long, long>>();
            SelectQuery binaryQuery = new SelectQuery("Select StartTime, Endtime FROM  Binary_Index WHERE Endtime > " + startTime.ToString() + " AND StartTime < " + endTime.ToString() + " AND IsValid = true ORDER BY StartTime");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryQuery))
                {
                    while (dataReader.Read())
                    {
                        long strTime = dataReader.GetInt64(0);
                        long endTmpTime = dataReader.GetInt64(1);
                        endsAndStartsTimeTuplesList.Add(new Tuple<long, long>(strTime, endTmpTime));
                    }
                }
            }
            return endsAndStartsTimeTuplesList;
        }

        /// <summary>
        /// Passes each valid overlapping interval, in StartTime order, to
        /// CreateTimeListsForRecalcSummary, which accumulates start and end values into two hash
        /// sets.
        /// </summary>
        public override void GetBinaryOverlpaedSyncedTimeRanges(long requestStartTime, long requestEndTime, out List<long> overlapedSyncedStartTimeList, out List<long> overlapedSyncedEndTimeList)
        {
            // Sets drop repeated times, and each set does so on its own, so the two output lists
            // need not pair up by index or have equal lengths.
            HashSet<long> overlapedSyncedStartTimeListTemp = new HashSet<long>();
            HashSet<long> overlapedSyncedEndTimeListTemp = new HashSet<long>();
            SelectQuery binaryQuery = new SelectQuery("SELECT StartTime, EndTime FROM Binary_Index WHERE StartTime < " + requestEndTime.ToString() + " AND EndTime > " + requestStartTime.ToString() + " AND IsValid = true ORDER BY StartTime");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(binaryQuery))
                {
                    while (dataReader.Read())
                    {
                        long strTime = dataReader.GetInt64(0);
                        long endTmpTime = dataReader.GetInt64(1);

                        CreateTimeListsForRecalcSummary(strTime, endTmpTime, ref overlapedSyncedStartTimeListTemp, ref overlapedSyncedEndTimeListTemp);
                    }
                }
            }
            overlapedSyncedStartTimeList = overlapedSyncedStartTimeListTemp.ToList<long>();
            overlapedSyncedEndTimeList = overlapedSyncedEndTimeListTemp.ToList<long>();
        }

        /// <summary>
        /// Resolves a TimeID range to ticks. The start is taken from the row with exactly
        /// minTimeID, and the end from the row with the largest TimeID not above maxTimeID. Either
        /// value stays -1 when no row matches. IsValid is ignored.
        /// </summary>
        public override void GetBinaryTimeInTicks(long minTimeID, long maxTimeID, out long startTimeInTicks, out long endTimeInTicks)
        {
            startTimeInTicks = -1;
            endTimeInTicks = -1;
            SelectQuery queryForMinTimeRange = new SelectQuery("SELECT StartTime FROM Binary_Index WHERE TimeID = " + minTimeID.ToString());
            // The subquery lets a maxTimeID that has no row of its own fall back to the nearest
            // lower TimeID; with rows 10 and 12 and maxTimeID 11, the EndTime of row 10 is
            // returned.
            SelectQuery queryForMaxTimeRange = new SelectQuery("SELECT EndTime FROM Binary_Index WHERE TimeID = (SELECT MAX(TimeID) FROM Binary_Index WHERE TimeID <= " + maxTimeID.ToString() + ")");

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(queryForMinTimeRange))
                {
                    while (reader.Read())
                    {
                        startTimeInTicks = reader.GetInt64(0);
                    }
                }
                using (DbDataReader reader = dataAgent.ExecuteReader(queryForMaxTimeRange))
                {
                    while (reader.Read())
                    {
                        endTimeInTicks = reader.GetInt64(0);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the earliest StartTime among valid intervals, or null when there are none,
        /// because MIN then yields NULL.
        /// </summary>
        public override PQZDateTime? GetBinaryDataStartTime()
        {
            PQZDateTime? dataStartTime = null;
            SelectQuery query = new SelectQuery("SELECT MIN(StartTime) FROM Binary_Index WHERE IsValid = true;".ToString());

            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        // This guards the single NULL row that MIN returns for an empty match;
                        // GetInt64 cannot read NULL.
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            long startTime = dataReader.GetInt64(0);
                            dataStartTime = new PQZDateTime(startTime);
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
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
            return dataStartTime;
        }

        /// <summary>
        /// Returns the latest EndTime among valid intervals, or null when there are none. The NULL
        /// check and cleanup work the same way as in GetBinaryDataStartTime.
        /// </summary>
        public override PQZDateTime? GetBinaryDataEndTime()
        {
            PQZDateTime? dataEndTime = null;
            ScriptQuery query = new ScriptQuery("SELECT MAX(EndTime) FROM Binary_Index WHERE IsValid = true;".ToString());

            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            long startTime = dataReader.GetInt64(0);
                            dataEndTime = new PQZDateTime(startTime);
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
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
            return dataEndTime;
        }

        /// <summary>
        /// Loads the historical parameter mapping and the index mapping on one connection.
        /// _historicalCache receives the table, column and index table for each parameter,
        /// _tableNumberOfColumnsHistoricalCache receives the mapped column count per table, and
        /// _indexMappingCache receives the TimeInSeconds-to-Index_ID pairs.
        /// </summary>
        protected override void BuildHistoryDataCache()
        {
            SelectQuery historyMappingCacheQuery = new SelectQuery("SELECT ParameterName, TableName, ColumnName, Index_ID FROM Historicaly_DataMapping".ToString());
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            int tableNumberOfColumns = 0;

            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(historyMappingCacheQuery))
                {
                    while (dataReader.Read())
                    {
                        // Columns are located by name rather than position, so the order of
                        // columns in the SELECT does not matter here.
                        int parameterNamePosition = dataReader.GetOrdinal("ParameterName");
                        int tableNameOrdinal = dataReader.GetOrdinal("TableName");
                        int columnNameOrdinal = dataReader.GetOrdinal("ColumnName");
                        int indexIDOrdinal = dataReader.GetOrdinal("Index_ID");
                        string prmName = dataReader.GetString(parameterNamePosition);
                        string tableName = dataReader.GetString(tableNameOrdinal);
                        string columnName = dataReader.GetString(columnNameOrdinal);
                        int indexID = dataReader.GetInt32(indexIDOrdinal);
                        string indexTableName = GetIndexTableName(indexID);

                        TableNameAndColumnNameAndIndex tableNameColumnNameAndindexID = new TableNameAndColumnNameAndIndex(tableName, columnName, indexTableName, indexID);
                        // Every mapped parameter is created with the REAL4 type, regardless of
                        // what the row describes.
                        MeasurementParameterBase prmDataMapping = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplitAndWithoutHarmonic(prmName, FENROBEXType.REAL4);
                        _historicalCache.Add(prmDataMapping, tableNameColumnNameAndindexID);

                        // Counts mapped columns per table; example: mapping rows for tables T1, T1
                        // and T2 leave T1 at 2 and T2 at 1.
                        if (_tableNumberOfColumnsHistoricalCache.TryGetValue(tableName, out tableNumberOfColumns))
                        {
                            _tableNumberOfColumnsHistoricalCache[tableName] += 1;
                        }
                        else
                        {
                            tableNumberOfColumns = 1;
                            _tableNumberOfColumnsHistoricalCache.Add(tableName, tableNumberOfColumns);
                        }
                    }
                }
                // The second query reuses the same open connection after the first reader has been
                // disposed.
                historyMappingCacheQuery = new SelectQuery("SELECT TimeInSeconds, Index_ID FROM IndexMappingTable".ToString());
                using (DbDataReader dataReader = dataAgent.ExecuteReader(historyMappingCacheQuery))
                {
                    while (dataReader.Read())
                    {
                        int timeInSecondsOrdinal = dataReader.GetOrdinal("TimeInSeconds");
                        int indexIDOrdinal = dataReader.GetOrdinal("Index_ID");

                        string timeInSeconds = dataReader.GetString(timeInSecondsOrdinal);
                        int indexID = dataReader.GetInt32(indexIDOrdinal);
                        // The key is the TimeInSeconds value read as a string, not a number.
                        _indexMappingCache.Add(timeInSeconds, indexID);
                    }
                }
            }
            catch
            {
                // A bare throw rethrows the original exception, and the finally block still
                // releases the connection and restores the counter.
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }
    }
}
