/*
 * Reads, measures and deletes binary records listed in the Binary_Index table, and creates,
 * extends and queries the historical tables built around History_Index tables, all on SQLite
 * through SQLiteDataAgent. Data tables share a TimeID key with their index table, so every read
 * that returns data joins an index table, which holds StartTime and EndTime (and, for binaries,
 * IsValid and Quality), to a data table on TimeID. Historicaly_DataMapping ties a parameter code
 * to a table, a column and an Index_ID, and IndexMappingTable ties a time key to an Index_ID.
 * BuildHistoryDataCache loads both into in-memory caches, and CreateAndAlterHistoricalTables
 * writes new rows to both. Most methods open their own agent on ConnectionString and keep
 * _connectionCounter raised while it is in use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using TelroLor;
using Polly;
using Polly.Retry;
using FENROBEX.CommonTask;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Returns the binary values of every valid Binary_Index record that overlaps the range,
        /// for each requested table and column, in StartTime order. The out lists receive
        /// StartTime, EndTime and Quality of the same records, so position i in any value list
        /// matches position i in the three out lists.
        /// </summary>
        protected override Dictionary<TableNameAndColumnName, List<byte[]>> GetBinaryWithQuality(long startTime, long endTime, List<TableNameAndColumnName> tableNameAndColumnNameList,
            out List<long> startTimeList, out List<long> endTimeList, out List<string> qualityList)
        {
            // Equal start and end times pass this check, and the strict overlap test in the query
            // still returns records that span that single instant.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
            // Groups the requested pairs by table so that each data table is read with one query.
            // Keys are table names, and values are the column names to fetch from that table.
            var tableNameToColumn = GetTableNameToColumnDictionary(tableNameAndColumnNameList);
            var result = new Dictionary<TableNameAndColumnName, List<byte[]>>();
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            qualityList = new List<string>();
            // Becomes true once the out lists hold rows, so StartTime, EndTime and Quality are
            // collected only from the first table whose query returned rows. Later tables return
            // the same index rows and only add values.
            bool isReaded = false;
            // Counted up for the life of the agent and counted down in the finally block.
            _connectionCounter++;
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                foreach (var t in tableNameToColumn)
                {
                    StringBuilder columns = new StringBuilder();

                    foreach (var c in t.Value)
                    {
                        // Each column is prefixed with a comma so the list can follow Quality
                        // directly in the SELECT; columns A and B give ",A,B".
                        columns.Append("," + c);
                    }
                    // Checked once per table, before its query, so the first table that returns
                    // rows fills the lists completely before the flag flips.
                    if (startTimeList.Count != 0)
                    {
                        isReaded = true;
                    }
                    // The inner select keeps valid index rows that overlap the range. With range
                    // 15..30, a record 10..20 is kept, but a record 30..40 is dropped because 30 <
                    // 30 is false. The LEFT OUTER JOIN keeps an index row even when the data table
                    // has no row for its TimeID, so each table yields one row per selected index
                    // record.
                    var query = new SelectQuery($"SELECT StartTime, EndTime, Quality{columns.ToString()} FROM (SELECT StartTime, EndTime, TimeID, Quality FROM Binary_Index WHERE IsValid = 1 AND StartTime < @endTime AND EndTime > @startTime) AS O LEFT OUTER JOIN {t.Key} ON ({t.Key}.TimeID = O.TimeID) ORDER BY StartTime; ".ToString());

                    query.AddParameter("startTime", startTime);
                    query.AddParameter("endTime", endTime);
                    using (var reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            if (!isReaded)
                            {
                                // Values are read by ordinal, so the column order written in the
                                // SELECT string fixes these positions.
                                long sT = DataAgent.GetDataReaderValue<long>(reader, 0);
                                long eT = DataAgent.GetDataReaderValue<long>(reader, 1);
                                string q = DataAgent.GetDataReaderValue<string>(reader, 2);
                                startTimeList.Add(sT);
                                endTimeList.Add(eT);
                                qualityList.Add(q);
                            }

                            // Data columns start at ordinal 3, after StartTime, EndTime and
                            // Quality, in the same order they were appended to the SELECT.
                            int index = 3;
                            foreach (var tc in t.Value)
                            {
                                List<byte[]> binaryData;
                                TableNameAndColumnName key = new TableNameAndColumnName(t.Key, tc);
                                

                                var binary = DataAgent.GetDataReaderValue<byte[]>(reader, index);

                                // The first value for a pair creates its list and later rows
                                // append to it, so each list follows StartTime order.
                                if (result.TryGetValue(key, out binaryData))
                                {

                                    binaryData.Add(binary);
                                }
                                else
                                {
                                    binaryData = new List<byte[]>();
                                    binaryData.Add(binary);
                                    result.Add(key, binaryData);
                                }
                                index++;
                            }
                        }
                    }
                }
            }

            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Runs whether or not reading succeeded; it ends the read-committed transaction,
                // then closes and disposes the agent.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
            return result;

        }

        /// <summary>
        /// Returns the smallest TimeID across all Binary_Index rows, valid or not. On an empty
        /// table MIN yields NULL, the null check skips it, and -1 is returned.
        /// </summary>
        public override long GetLowestTimeIDInBinaryTable()
        {
            long lowest = -1;

            var query = new SelectQuery("SELECT MIN(TimeID) FROM Binary_Index");

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(query))
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                            lowest = reader.GetInt64(0);
                    }
            }
            return lowest;
        }
        public override long GetTotalNumOfRecordsInBinaryIndex()
        {
            long numOfRecords = 0;

            // Counts only rows with IsValid = 1. COUNT always returns one row, so an empty table
            // gives 0.
            var query = new SelectQuery("SELECT COUNT(*) FROM Binary_Index WHERE IsValid = 1");

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(query))
                    while (reader.Read())
                    {
                        numOfRecords = reader.GetInt64(0);
                    }
            }

            return numOfRecords;
        }

        /// <summary>
        /// Deletes the chosen binary records from every cached binary data table and then from
        /// Binary_Index. isDeleteOverlapBinaries chooses records that touch the range instead of
        /// records wholly inside it. isDeleteOnlyValidBinaries limits the choice to rows with
        /// IsValid = 1.
        /// </summary>
        public override void RemoveBinariesData(long startTime, long endTime, bool isDeleteOverlapBinaries, bool isDeleteOnlyValidBinaries)
        {
            // Called before the cache keys are read below; those keys name the binary data tables
            // to delete from.
            LoadCache();
            string sqlText = string.Empty;
            ScriptQuery query;

            List<ScriptQuery> list = new List<ScriptQuery>();

            // The matching TimeIDs are captured once into a temp table, so every later DELETE uses
            // the same set, even after the Binary_Index rows that selected them are gone. Dropping
            // the table first keeps CREATE from failing if one already exists.
            sqlText = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            query = new ScriptQuery(sqlText);
            list.Add(query);

            var tableNameList = _tableNumberOfColumnsBinaryCache.Keys.ToList();

            if (isDeleteOnlyValidBinaries)
            {
                if (isDeleteOverlapBinaries)
                {
                    // With range 100..200, records 150..250 and 50..150 are picked. Records
                    // 50..100 and 200..250 are not, because both comparisons are strict.
                    sqlText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE IsValid = 1 AND @startTime < EndTime AND @endTime > StartTime; ";
                }
                else
                {
                    // Picks only records wholly inside the range, with both ends inclusive. For
                    // range 100..200, records 100..200 and 120..180 match, but 150..250 does not.
                    sqlText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE IsValid = 1 AND @startTime <= StartTime AND @endTime >= EndTime; ";
                }
            }
            else
            {
                if (isDeleteOverlapBinaries)
                {
                    // Here the start comparison is inclusive, so with range 100..200 a record
                    // 50..100 that ends exactly at the range start is also picked. The end
                    // comparison stays strict, so 200..250 is still excluded.
                    sqlText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE @startTime <= EndTime AND @endTime > StartTime; ";
                }
                else
                {
                    // Same containment test as the valid-only branch, applied to every row
                    // whatever its IsValid value.
                    sqlText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT TimeID FROM Binary_Index WHERE @startTime <= StartTime AND @endTime >= EndTime; ";
                }
            }

            query = new ScriptQuery(sqlText);
            query.AddParameter("startTime", startTime);
            query.AddParameter("endTime", endTime);
            list.Add(query);

            foreach (var tableName in tableNameList)
            {
                // Each cached binary data table loses its rows for the captured TimeIDs.
                sqlText = "DELETE FROM " + tableName + " WHERE TimeID IN(SELECT * FROM TimeIDTableTEMP); ";
                query = new ScriptQuery(sqlText);
                list.Add(query);
            }

            // Removes the index rows themselves for the same captured TimeIDs.
            sqlText = "DELETE FROM Binary_Index WHERE TimeID IN (SELECT * FROM TimeIDTableTEMP); ";
            query = new ScriptQuery(sqlText);
            list.Add(query);

            sqlText = "DROP TABLE TimeIDTableTEMP; ";
            query = new ScriptQuery(sqlText);
            list.Add(query);
            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                // Passes every statement, from creating the temp table to dropping it, as one list
                // in the order built above.
                dataAgent.ExecuteNonQuery(list);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// For each entry, sets DurationInSec to how much of the requested range is covered by
        /// Binary_Index records that have a row in the entry's table. A record wholly inside the
        /// range adds 60 seconds as one whole minute. A record crossing either edge adds only its
        /// part inside the range, summed in PQZ ticks and converted to seconds at the end.
        /// </summary>
        protected override void GetBinariesParametersDuration(ref List<DurationOfSelectedPrmInDataTable> durationOfSelectedPrmInDataTableList, long reqStartTimeTicks, long reqEndTimeTicks)
        {
            _connectionCounter++;
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {


                foreach (var d in durationOfSelectedPrmInDataTableList)
                {
                    string tableName = d.TableName;
                    // The INNER JOIN keeps only index records that have data in this table.
                    // IsValid is not checked in this query.
                    var query = new SelectQuery($"SELECT StartTime, EndTime FROM Binary_Index INNER JOIN {tableName} ON (Binary_Index.TimeID = {tableName}.TimeID) WHERE Binary_Index.StartTime < @endTime AND Binary_Index.EndTime > @startTime;");
                    query.AddParameter("startTime", reqStartTimeTicks);
                    query.AddParameter("endTime", reqEndTimeTicks);

                    long sT, eT;
                    using (var reader = dataAgent.ExecuteReader(query))
                    {
                        // Both totals are reset for every table, so each entry gets its own
                        // duration.
                        int numOfCompleteMinute = 0;
                        long restTimeInPQZTicks = 0;
                        while (reader.Read())
                        {
                            sT = reader.GetInt64(0);
                            eT = reader.GetInt64(1);
                            if (sT < reqStartTimeTicks || reqEndTimeTicks < eT)
                            {
                                if (sT < reqStartTimeTicks && reqEndTimeTicks < eT)
                                {
                                    // A record covering the whole range sets the remainder to the
                                    // full range length instead of adding to it, so any partial
                                    // amounts summed earlier are replaced.
                                    restTimeInPQZTicks = reqEndTimeTicks - reqStartTimeTicks;
                                }
                                else if (sT < reqStartTimeTicks)
                                {
                                    // The record starts before the range, so only the part from
                                    // the range start to the record end counts. For example, range
                                    // 100..200 with record 80..130 adds 30 ticks.
                                    restTimeInPQZTicks += eT - reqStartTimeTicks;
                                }
                                else if (reqEndTimeTicks < eT)
                                {
                                    // The record ends after the range, so only the part from the
                                    // record start to the range end counts. For example, range
                                    // 100..200 with record 180..240 adds 20 ticks.
                                    restTimeInPQZTicks += reqEndTimeTicks - sT;
                                }
                            }
                            else
                            {
                                // The record lies wholly inside the range, including one touching
                                // its edges, and counts as one full minute whatever its actual
                                // length.
                                numOfCompleteMinute += 1;
                            }
                        }
                        // For example, three whole records plus partial ticks worth 30 seconds
                        // give 3 * 60 + 30 = 210.
                        d.DurationInSec = numOfCompleteMinute * 60 + PQZTimeSpan.FromPQZTicks(restTimeInPQZTicks).TotalSeconds;
                    }
                }

            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Ends the read-committed transaction and closes the connection whether or not
                // reading succeeded.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                _connectionCounter--;
            }
        }

        public override PQZDateTime? GetBinaryDataStartTime()
        {
            PQZDateTime? result = null;
            // Finds the earliest StartTime among valid records. When no valid record exists, MIN
            // yields one NULL row, the check below skips it, and the method returns null.
            var query = new SelectQuery($"SELECT MIN(StartTime) FROM Binary_Index WHERE IsValid = 1;".ToString());
            _connectionCounter++;
            var dataAgent = new SQLiteDataAgent(ConnectionString);

            dataAgent.OpenConnection();
            try
            {
                using (var reader = dataAgent.ExecuteReader(query))
                    while (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            long time = reader.GetInt64(0);
                            result = new PQZDateTime(time);
                        }
                    }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            return result;
        }

        public override PQZDateTime? GetBinaryDataEndTime()
        {
            PQZDateTime? result = null;
            // Finds the latest EndTime among valid records and returns null when there are none,
            // the same way GetBinaryDataStartTime does.
            var query = new ScriptQuery($"SELECT MAX(EndTime) FROM Binary_Index WHERE IsValid = 1;".ToString());
            _connectionCounter++;
            var dataAgent = new SQLiteDataAgent(ConnectionString);

            dataAgent.OpenConnection();
            try
            {
                using (var reader = dataAgent.ExecuteReader(query))
                    while (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            long time = reader.GetInt64(0);
                            result = new PQZDateTime(time);
                        }
                    }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            return result;

        }

        /// <summary>
        /// Builds Index Table and Column cache
        /// </summary>
        protected override void BuildHistoryDataCache()
        {
            /*contains <Param Name, <TableName, Column Name , Index_ID> >*/
            SelectQuery selectQuery = new SelectQuery($"SELECT ParameterName, TableName, ColumnName, Index_ID FROM Historicaly_DataMapping".ToString());

            // Raised for the duration of the agent and lowered in the finally block after both
            // cache reads.
            _connectionCounter++;
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            int numOfColumns = 0;
            try
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(selectQuery))
                    while (reader.Read())
                    {
                        int paramOrdinal = reader.GetOrdinal("ParameterName");
                        int tableOrdinal = reader.GetOrdinal("TableName");
                        int colOrdinal = reader.GetOrdinal("ColumnName");
                        int indexOrdinal = reader.GetOrdinal("Index_ID");
                        string paramName = reader.GetString(paramOrdinal);
                        string tableName = reader.GetString(tableOrdinal);
                        string columnName = reader.GetString(colOrdinal);
                        int index_ID = reader.GetInt32(indexOrdinal);

                        // The index table name comes from the mapping row's numeric Index_ID, and
                        // the cached entry carries both the name and the id.
                        string indexTableName = GetIndexTableName(index_ID);
                        TableNameAndColumnNameAndIndex tCI = new TableNameAndColumnNameAndIndex(tableName, columnName, indexTableName, index_ID);
                        // Each mapped parameter is rebuilt from its stored name with type REAL4,
                        // without split or harmonic, and used as the cache key.
                        MeasurementParameterBase param = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplitAndWithoutHarmonic(paramName, FENROBEXType.REAL4);
                        _historicalCache.Add(param, tCI);

                        // Counts mapped columns per data table: the first row for a table stores 1
                        // and each later row adds one, so three mapping rows for one table leave
                        // 3.
                        if (_tableNumberOfColumnsHistoricalCache.TryGetValue(tableName, out numOfColumns))
                        {
                            _tableNumberOfColumnsHistoricalCache[tableName]++;
                        }
                        else
                        {
                            numOfColumns = 1;
                            _tableNumberOfColumnsHistoricalCache.Add(tableName, numOfColumns);
                        }
                    }
                // Runs on the same open connection after the first reader has been disposed.
                selectQuery = new SelectQuery($"SELECT TimeInSeconds, Index_ID FROM IndexMappingTable".ToString());
                using (var reader = dataAgent.ExecuteReader(selectQuery))
                    while (reader.Read())
                    {
                        int timeOrdinal = reader.GetOrdinal("TimeInSeconds");
                        int indexOrdinal = reader.GetOrdinal("Index_ID");
                        // TimeInSeconds is read as text and becomes the key of the index mapping
                        // cache.
                        string time = reader.GetString(timeOrdinal);
                        int index_ID = reader.GetInt32(indexOrdinal);
                        _indexMappingCache.Add(time, index_ID);
                    }
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Collects every schema and mapping change into one list of statements and runs them with
        /// a single call at the end. The list holds new index tables with their IndexMappingTable
        /// rows, then new data tables, then added columns, then new Historicaly_DataMapping rows.
        /// </summary>
        protected override void CreateAndAlterHistoricalTables(Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex> parameterMapping,
            Dictionary<string, IndexTableAndColumnsOfDataTable> newTableMapping,
            Dictionary<string, IndexTableAndColumnsOfDataTable> alterTableMapping, Dictionary<string, int> timeToIndexMapping, List<string> newHistoricalTableList)
        {

            string sqlText = null;
            ScriptQuery query;
            List<ScriptQuery> list = new List<ScriptQuery>();

            var mappingTableInserQuery = "INSERT INTO IndexMappingTable VALUES (@sync, @index); ";


            int numOfMappingTableToCreate = 0;
            // Insert new Mapping index table 
            foreach (var t in timeToIndexMapping)
            {
                // Entries in timeToIndexMapping are paired with newHistoricalTableList by
                // position: the n-th entry, in dictionary enumeration order, uses the n-th name.
                // The list therefore needs at least as many names as the mapping has entries, or
                // the indexer throws.
                string tableName = newHistoricalTableList[numOfMappingTableToCreate];

                // Index tables get an autoincrementing TimeID, which data tables join on, and an
                // index on (StartTime, EndTime) for the range queries.
                sqlText = "CREATE TABLE " + tableName + " (TimeID integer PRIMARY KEY AUTOINCREMENT, " +
                    "StartTime bigint, EndTime bigint); ";
                string indexSQLText = "CREATE INDEX IX_" + tableName + " ON " + tableName + " (StartTime, EndTime); ";

                // Table creation, its index and the IndexMappingTable row travel in one script.
                // The insert gives no column list, so the time key fills the table's first column
                // and the Index_ID its second.
                query = new ScriptQuery(sqlText + indexSQLText + mappingTableInserQuery);
                query.AddParameter("sync", t.Key);
                query.AddParameter("index", t.Value);
                list.Add(query);

                numOfMappingTableToCreate++;
            }

            // Creata new tables

            foreach (var m in newTableMapping)
            {
                List<DataTableColumn> columnList = m.Value.HistoricalDataColumnList;

                StringBuilder columnNameAndType = new StringBuilder();

                string tableName = m.Key;

                foreach (var c in columnList)
                {
                    string columnName = c.ColumnName;
                    DBDataType dbType = c.DBType;

                    var type = GetSQLiteType(dbType);

                    // Each column becomes a comma, its name and its SQLite type, so it can follow
                    // the TimeID definition directly.
                    columnNameAndType.Append("," + columnName + " " + type.ToString());
                }

                // TimeID here is a plain INTEGER PRIMARY KEY without AUTOINCREMENT, so it can hold
                // the TimeID of the matching index row that reads join on.
                sqlText = "CREATE TABLE " + tableName + " (TimeID integer PRIMARY KEY" + columnNameAndType + ");";


                query = new ScriptQuery(sqlText);

                list.Add(query);

            }

            //Make changes to exsiting tables

            foreach (var a in alterTableMapping)
            {
                List<DataTableColumn> columnList = a.Value.HistoricalDataColumnList;
                string tableName = a.Key;

                foreach (var c in columnList)
                {
                    string columnName = c.ColumnName;
                    DBDataType dbType = c.DBType;

                    var type = GetSQLiteType(dbType);
                    // Uses one ALTER statement per column, since SQLite's ADD takes a single
                    // column per statement.
                    sqlText = "ALTER TABLE " + tableName + " ADD " + columnName + " " + type.ToString() + "; ";

                    query = new ScriptQuery(sqlText);

                    list.Add(query);

                }


            }

            //Update mapping in DB
            sqlText = "INSERT INTO Historicaly_DataMapping VALUES" +
                    " (@param, @tableName, @columnName, @indexTable);"; ;
            foreach (var mapping in parameterMapping)
            {
                string tableName = mapping.Value.TableNameAndColumnName.TableName;
                string columnName = mapping.Value.TableNameAndColumnName.ColumnName;
                int index_ID = mapping.Value.HistoricalIndexTableID;

                query = new ScriptQuery(sqlText);
                // Stores the parameter as its code without harmonic; BuildHistoryDataCache later
                // rebuilds a parameter object from this name.
                query.AddParameter("param", mapping.Key.BuidCodeWithoutHarmonicFromParameter());
                query.AddParameter("tableName", tableName);
                query.AddParameter("columnName", columnName);
                query.AddParameter("indexTable", index_ID);

                list.Add(query);
            }

            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(list);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Returns the earliest StartTime across every History_Index table named in
        /// IndexMappingTable. If there are no such tables, or all of them are empty, it returns
        /// PQZDateTime.MaxValue.
        /// </summary>
        public override PQZDateTime GetHistoricalDataStartTime()
        {
            //reads from index table
            PQZDateTime result = PQZDateTime.MaxValue;
            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                    /*List of queries to get the overall start time, to improve performance since it will contain one or few tables*/
                    HashSet<string> queryList = new HashSet<string>();
                    SelectQuery selectQuery = new SelectQuery("SELECT Index_ID FROM IndexMappingTable");
                    using (var reader = dataAgent.ExecuteReader(selectQuery))
                        while (reader.Read())
                        {
                            var indexID = reader.GetInt32(0);
                            // The HashSet keeps one query per distinct index table, even when
                            // several mapping rows share an Index_ID.
                            queryList.Add("History_Index_" + indexID);
                        }
                    foreach (var q in queryList)
                    {
                        selectQuery = new SelectQuery($"SELECT MIN(StartTime) FROM {q}".ToString());
                        using (var reader = dataAgent.ExecuteReader(selectQuery))
                            while (reader.Read())
                            {
                                // An empty index table gives a NULL minimum and is skipped,
                                // leaving the running result unchanged.
                                if (!DBNull.Value.Equals(reader[0]))
                                {
                                    long t = reader.GetInt64(0);
                                    PQZDateTime time = new PQZDateTime(t);
                                    if (result > time)
                                    {
                                        result = time;
                                    }
                                }
                            }
                    }
                    dataAgent.CommitTransaction();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                }
            }
            _connectionCounter--;
            return result;
        }


        /// <summary>
        /// Returns the latest EndTime across the same index tables. It starts from MinValue so any
        /// stored value replaces it, and returns MinValue when nothing is found.
        /// </summary>
        public override PQZDateTime GetHistoricalDataEndTime()
        {
            //reads from index table
            PQZDateTime result = PQZDateTime.MinValue;
            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);


                    /*List of queries to get the overall end time, to improve performance since it will contain one or few tables*/
                    HashSet<string> queryList = new HashSet<string>();
                    SelectQuery selectQuery = new SelectQuery($"SELECT Index_ID FROM IndexMappingTable".ToString());
                    using (var reader = dataAgent.ExecuteReader(selectQuery))
                        while (reader.Read())
                        {
                            var indexID = reader.GetInt32(0);
                            queryList.Add("History_Index_" + indexID);
                        }
                    foreach (var q in queryList)
                    {
                        selectQuery = new SelectQuery($"SELECT MAX(EndTime) FROM {q}");
                        using (var reader = dataAgent.ExecuteReader(selectQuery))
                            while (reader.Read())
                            {
                                if (!DBNull.Value.Equals(reader[0]))
                                {
                                    long t = reader.GetInt64(0);
                                    PQZDateTime time = new PQZDateTime(t);
                                    // Keeps the larger time, so after the loop the result is the
                                    // maximum over all index tables.
                                    if (result < time)
                                    {
                                        result = time;
                                    }
                                }
                            }
                    }
                    dataAgent.CommitTransaction();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();

                }
            }
            _connectionCounter--;
            return result;
        }


        /// <summary>
        /// Looks up T1-synchronized data first and falls back to T30 only when T1 yields no start
        /// time, which GetStartTimeForPrmSync signals by returning MaxValue.
        /// </summary>
        public override PQZDateTime GetHistoricalDataStartTimeFromRmsFunParameter(string paramName)
        {
            PQZDateTime time = GetStartTimeForPrmSync(paramName, IntervalSynchronized.T1.ToString());
            if (time == PQZDateTime.MaxValue)
            {
                time = GetStartTimeForPrmSync(paramName, IntervalSynchronized.T30.ToString());
            }
            return time;
        }

        /// <summary>
        /// Finds the index table of the first mapping row for the parameter and sync. It then
        /// returns the earliest StartTime among index rows that have data in the parameter's data
        /// table, or MaxValue when there is no such mapping or no data.
        /// </summary>
        private PQZDateTime GetStartTimeForPrmSync(string paramName, string sync)
        {
            PQZDateTime result = PQZDateTime.MaxValue;
            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                    string indexTable = "";
                    SelectQuery selectQuery = new SelectQuery($@"SELECT Index_ID FROM [Historicaly_DataMapping] WHERE [ParameterName] LIKE @prmName ESCAPE '\'");
                    // With ESCAPE '\' the escaped underscores match literally. For paramName V and
                    // sync T1 the pattern is STD\_V\_T1%, which matches codes beginning STD_V_T1.
                    selectQuery.AddParameter("prmName", @"STD\_" + paramName + @"\_" + sync + "%");
                    using (var reader = dataAgent.ExecuteReader(selectQuery))
                        while (reader.Read())
                        {
                            int indexID = reader.GetInt32(0);
                            // Rows with Index_ID 0 are passed over; the first nonzero id is used
                            // and ends the scan.
                            if (indexID != 0)
                            {
                                indexTable = "History_Index_" + indexID;
                                break;
                            }
                        }
                    if (!String.IsNullOrEmpty(indexTable))
                    {
                        // Wraps the data table name in double quotes and doubles any inner quotes,
                        // as SQL identifier quoting requires; V and T1 give "V_T1_1".
                        string dataTable = "\"" + (paramName + "_" + sync + "_1").Replace("\"", "\"\"") + "\"";
                        selectQuery = new SelectQuery($"SELECT MIN(StartTime) FROM {indexTable} INNER JOIN {dataTable} ON {indexTable}.[TimeID] = {dataTable}.[TimeID]");
                        using (var reader = dataAgent.ExecuteReader(selectQuery))
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    Int64 startTimeStamp = reader.GetInt64(0);
                                    // A stored start of 0 is returned as 1, so a zero timestamp
                                    // never reaches the PQZDateTime built here.
                                    if (startTimeStamp == 0)
                                        startTimeStamp = 1;
                                    result = new PQZDateTime(startTimeStamp);
                                }
                            }
                    }

                    dataAgent.CommitTransaction();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                }
            }
            _connectionCounter--;
            return result;
        }

        /// <summary>
        /// Does the same lookup as GetStartTimeForPrmSync, fixed to the IS1MIN code and its data
        /// table paramName_IS1MIN_1, and takes the maximum EndTime. It returns MinValue when there
        /// is no mapping row with a nonzero Index_ID or no joined row.
        /// </summary>
        public override PQZDateTime GetHistoricalDataEndTimeFromRmsFunParameter(string paramName)
        {
            PQZDateTime result = PQZDateTime.MinValue;
            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
                    string indexTable = "";
                    SelectQuery selectQuery = new SelectQuery(@"SELECT Index_ID FROM [Historicaly_DataMapping] WHERE [ParameterName] LIKE @paramName ESCAPE'\'");
                    selectQuery.AddParameter("paramName", @"STD\_" + paramName + @"\_IS1MIN%");
                    using (var reader = dataAgent.ExecuteReader(selectQuery))
                        while (reader.Read())
                        {
                            int indexID = reader.GetInt32(0);
                            if (indexID != 0)
                            {
                                indexTable = "History_Index_" + indexID;
                                break;
                            }
                        }
                    if (!String.IsNullOrEmpty(indexTable))
                    {
                        string dataTable = "\"" + (paramName + "_IS1MIN_1").Replace("\"", "\"\"") + "\"";
                        selectQuery = new SelectQuery($"SELECT MAX(EndTime)  FROM {indexTable} INNER JOIN {dataTable} ON {indexTable}.[TimeID] = {dataTable}.[TimeID]");
                        using (var reader = dataAgent.ExecuteReader(selectQuery))
                            while (reader.Read())
                            {
                                if (!DBNull.Value.Equals(reader[0]))
                                {
                                    Int64 endTimeStamp = reader.GetInt64(0);
                                    // The result is the stored maximum EndTime plus the constant 1
                                    // * 60 * 1000000000, so 60,000,000,000 is added to the raw
                                    // value before conversion.
                                    result = new PQZDateTime(endTimeStamp + 1 * 60 * 1000000000L);
                                }
                            }
                    }
                    dataAgent.CommitTransaction();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                }
            }
            _connectionCounter--;
            return result;
        }
    }
}
