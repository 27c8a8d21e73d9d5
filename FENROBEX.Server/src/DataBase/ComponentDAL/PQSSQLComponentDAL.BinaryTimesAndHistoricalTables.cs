/*
 * Runs SQL Server queries and scripts against the binary index table and the historical index,
 * data and mapping tables. The binary methods read aggregates from Binary_Index, sum duration per
 * data table for a request window, and delete binaries in a time window through session temp
 * tables refilled and drained by batched delete loops. The historical methods fill
 * _historicalCache, _tableNumberOfColumnsHistoricalCache and _indexMappingCache from the mapping
 * tables, create or alter tables together with their mapping rows, and find the earliest or latest
 * stored time across History_Index_<id> tables or for one parameter. RemoveBinariesData calls
 * LoadCache before it reads the keys of _tableNumberOfColumnsBinaryCache, and some methods raise
 * and lower _connectionCounter around their database work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using TelroLor;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Binary Methods

        /// <summary>
        /// Returns the smallest TimeID in Binary_Index, counting invalid rows too, or -1 when the
        /// table is empty.
        /// </summary>
        public override long GetLowestTimeIDInBinaryTable()
        {
            long lowestTimeID = -1;

            SelectQuery readQuery = new SelectQuery("SELECT MIN(TimeID) FROM Binary_Index");

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();

                using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (reader.Read())
                    {
                        // MIN over an empty table still yields one row holding NULL, so this check
                        // is what keeps the -1 result for an empty table.
                        if (!reader.IsDBNull(0))
                        {
                            // TimeID is read as a 32-bit int and widened to long on assignment.
                            lowestTimeID = reader.GetInt32(0);
                        }
                    }
                }
            }

            return lowestTimeID;
        }

        /// <summary>
        /// Counts only rows with IsValid = 1; COUNT(*) always returns exactly one row, so an empty
        /// or all-invalid table gives 0.
        /// </summary>
        public override long GetTotalNumOfRecordsInBinaryIndex()
        {
            long totalNumOfRecords = 0;

            SelectQuery readQuery = new SelectQuery("SELECT COUNT(*) FROM Binary_Index WHERE IsValid = 1");

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();

                using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (reader.Read())
                    {
                        totalNumOfRecords = reader.GetInt32(0);
                    }
                }
            }

            return totalNumOfRecords;
        }

        /// <summary>
        /// Collects the TimeIDs of the binaries to remove into a temp index table, deletes their
        /// rows from every cached binary data table, then deletes the index rows themselves and
        /// drops both temp tables.
        /// </summary>
        public override void RemoveBinariesData(long startTime, long endTime, bool isDeleteOverlapBinaries, bool isDeleteOnlyValidBinaries)
        {
            // The data table names come from the keys of _tableNumberOfColumnsBinaryCache, which
            // is read only after this call.
            LoadCache();

            string scriptText = string.Empty;
            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptList = new List<ScriptQuery>();

            // Both temp tables are dropped first if they already exist, so that CREATE TABLE does
            // not fail when an earlier script in the same session left them behind.
            scriptText = "IF OBJECT_ID('tempdb.dbo.#TimeIDTableTEMPData', 'U') IS NOT NULL DROP TABLE #TimeIDTableTEMPData; CREATE TABLE #TimeIDTableTEMPData(TimeID int); " +
                         "IF OBJECT_ID('tempdb.dbo.#TimeIDTableTEMPIndex', 'U') IS NOT NULL DROP TABLE #TimeIDTableTEMPIndex; CREATE TABLE #TimeIDTableTEMPIndex(TimeID int); ";

            scriptQuery = new ScriptQuery(scriptText);

            // The scripts that follow refer to these '#' tables, which exist only for the session
            // that created them, so the whole list relies on running on one connection.
            scriptList.Add(scriptQuery);

            List<string> tableNameList = _tableNumberOfColumnsBinaryCache.Keys.ToList();

            // Overlap mode picks any binary that intersects the window; otherwise only binaries
            // fully inside it are picked. With window 100..200, a binary from 150 to 250 is picked
            // in overlap mode (100 < 250 and 200 > 150) but not in containment mode (200 >= 250
            // fails).
            if (isDeleteOnlyValidBinaries)
            {
                if (isDeleteOverlapBinaries)
                {
                    scriptText = "INSERT INTO #TimeIDTableTEMPIndex(TimeID) SELECT TimeID FROM Binary_Index WHERE IsValid = 1 AND @startTime < EndTime AND @endTime > StartTime; ";
                }
                else
                {
                    scriptText = "INSERT INTO #TimeIDTableTEMPIndex(TimeID) SELECT TimeID FROM Binary_Index WHERE IsValid = 1 AND @startTime <= StartTime AND @endTime >= EndTime; ";
                }
            }
            else
            {
                if (isDeleteOverlapBinaries)
                {
                    // Unlike the valid-only overlap query, this one uses @startTime <= EndTime, so
                    // a binary ending exactly at startTime is also picked.
                    scriptText = "INSERT INTO #TimeIDTableTEMPIndex(TimeID) SELECT TimeID FROM Binary_Index WHERE @startTime <= EndTime AND @endTime > StartTime; ";
                }
                else
                {
                    scriptText = "INSERT INTO #TimeIDTableTEMPIndex(TimeID) SELECT TimeID FROM Binary_Index  WHERE @startTime <= StartTime AND @endTime >= EndTime;";
                }
            }

            scriptQuery = new ScriptQuery(scriptText);
            scriptQuery.AddParameter("startTime", startTime);
            scriptQuery.AddParameter("endTime", endTime);

            scriptList.Add(scriptQuery);

            // The delete loop empties the temp table it reads from, so #TimeIDTableTEMPData is
            // refilled from #TimeIDTableTEMPIndex before each data table is processed.
            foreach (string tableName in tableNameList)
            {
                scriptQuery = new ScriptQuery("INSERT INTO #TimeIDTableTEMPData(TimeID) SELECT TimeID FROM #TimeIDTableTEMPIndex;");
                scriptList.Add(scriptQuery);

                scriptText = CreateDeletDataQuery(tableName, "#TimeIDTableTEMPData", MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK);
                scriptQuery = new ScriptQuery(scriptText);
                scriptList.Add(scriptQuery);
            }

            // The index rows are removed last, after every data table has been cleared, and this
            // loop drains #TimeIDTableTEMPIndex itself.
            scriptText = CreateDeletDataQuery(BINARY_INDEX, "#TimeIDTableTEMPIndex", MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK);
            scriptQuery = new ScriptQuery(scriptText);
            scriptList.Add(scriptQuery);

            scriptText = "DROP TABLE #TimeIDTableTEMPIndex; DROP TABLE #TimeIDTableTEMPData; ";
            scriptQuery = new ScriptQuery(scriptText);
            scriptList.Add(scriptQuery);

            _connectionCounter++;
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                // The list runs through the non-transactional path, so each bulk delete commits as
                // it goes rather than all together.
                sqlDataAgent.ExecuteNonQueryWithoutTransaction(scriptList);
            }
            _connectionCounter--;
        }

        private static string CreateDeletDataQuery(string tableNameToDeletFrom, string timeTable, int numberOfRowsToDeleteIn1Query)
        {
            return "DECLARE @VAR_ROWS INT = 1; " + LoopUntilFinishDelete(tableNameToDeletFrom, timeTable, numberOfRowsToDeleteIn1Query);
        }

        private static string LoopUntilFinishDelete(string tableNameToDeletFrom, string timeTable, int numberOfRowsToDeleteIn1Query)
        {
            // Table names are concatenated into the SQL text, so they must be valid identifiers.
            return "WHILE (@VAR_ROWS > 0) BEGIN DELETE FROM " + tableNameToDeletFrom + " WHERE TimeID IN (SELECT TOP (" + numberOfRowsToDeleteIn1Query.ToString() + ") TimeID FROM " + timeTable + "); DELETE TOP (" + numberOfRowsToDeleteIn1Query.ToString() + ") FROM " + timeTable + "; SET @VAR_ROWS = @@ROWCOUNT; END; ";
        }

        /// <summary>
        /// For each requested data table, joins its rows to Binary_Index for binaries intersecting
        /// the request window. A binary lying entirely inside the window counts as 60 seconds, and
        /// a binary crossing an edge adds only the ticks that fall inside the window. The sum is
        /// written back into the entry's DurationInSec.
        /// </summary>
        protected override void GetBinariesParametersDuration(ref List<DurationOfSelectedPrmInDataTable> durationOfSelectedPrmInDataTableList, long reqStartTimeTicks, long reqEndTimeTicks)
        {
            _connectionCounter++;

            SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString);

            sqlDataAgent.OpenConnection();
            // The reads run inside a transaction that the finally block commits, whether or not
            // the loop succeeded.
            sqlDataAgent.BeginTransaction();

            try
            {
                foreach (DurationOfSelectedPrmInDataTable durationOfSelectedPrmInDataTable in durationOfSelectedPrmInDataTableList)
                {
                    string tableName = durationOfSelectedPrmInDataTable.TableName;
                    // The table name and both tick values are concatenated into the SQL text
                    // rather than passed as parameters.
                    SelectQuery selectQuery = new SelectQuery((string.Concat("SELECT StartTime, EndTime FROM Binary_Index INNER JOIN ", tableName," ON (Binary_Index.TimeID = ", tableName,".TimeID) WHERE Binary_Index.StartTime < ", reqEndTimeTicks," AND Binary_Index.EndTime > ", reqStartTimeTicks)));
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // Both counters are reset for each table, so every entry gets its own
                        // total.
                        int numberOfMinuteSamples = 0;
                        long numberOfTimeUnitToDelete = 0;

                        long startTimeOfOneMinute, endTimeOfOneMinute;

                        while (reader.Read())
                        {
                            startTimeOfOneMinute = reader.GetInt64(0);
                            endTimeOfOneMinute = reader.GetInt64(1);

                            // A row reaching here already intersects the window, so this test
                            // separates rows that stick out of it from rows fully inside.
                            if (startTimeOfOneMinute < reqStartTimeTicks || reqEndTimeTicks < endTimeOfOneMinute)
                            {
                                if (startTimeOfOneMinute < reqStartTimeTicks && reqEndTimeTicks < endTimeOfOneMinute)//inner
                                {
                                    // A binary spanning the whole window sets the partial total to
                                    // the window length. This is an assignment, so any partial
                                    // ticks counted earlier for this table are replaced.
                                    numberOfTimeUnitToDelete = reqEndTimeTicks - reqStartTimeTicks;
                                }
                                else if (startTimeOfOneMinute < reqStartTimeTicks)//left
                                {
                                    // Clips at the window start. For example, with reqStart = 1000
                                    // and a binary ending at 1300, 300 ticks are added.
                                    numberOfTimeUnitToDelete = numberOfTimeUnitToDelete + (endTimeOfOneMinute - reqStartTimeTicks);
                                }
                                else if (reqEndTimeTicks < endTimeOfOneMinute)//right
                                {
                                    numberOfTimeUnitToDelete = numberOfTimeUnitToDelete + (reqEndTimeTicks - startTimeOfOneMinute);
                                }
                            }
                            else
                            {
                                numberOfMinuteSamples++;
                            }
                        }

                        // For example, 3 fully contained binaries plus partial ticks worth 20
                        // seconds give 3 * 60 + 20 = 200 seconds.
                        durationOfSelectedPrmInDataTable.DurationInSec = (double)numberOfMinuteSamples * 60 + PQZTimeSpan.FromPQZTicks(numberOfTimeUnitToDelete).TotalSeconds;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The commit also runs after an exception has been rethrown from the catch block.
                sqlDataAgent.CommitTransaction();
                sqlDataAgent.CloseConnection();

                // The counter is lowered in finally, so it is balanced on both success and
                // failure.
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Sums NumberOfCycles over valid binaries that strictly overlap the range, and returns 0
        /// when no row matches.
        /// </summary>
        public override long GetNumberOfCyclesInTimeRange(long startTime, long endTime)
        {
            long numberOfSamples = 0;

            // Each value is converted to bigint before SUM, so the total is computed in 64 bits
            // rather than in the column's own type.
            SelectQuery selectQuery = new SelectQuery("SELECT SUM(CONVERT(bigint,NumberOfCycles)) FROM Binary_Index WHERE StartTime < @endTime AND EndTime > @startTime AND IsValid = 1");
            selectQuery.AddParameter("startTime", startTime);
            selectQuery.AddParameter("endTime", endTime);

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();

                using (DbDataReader reader = sqlDataAgent.ExecuteReader(selectQuery))
                {

                    while (reader.Read())
                    {
                        // SUM over no rows returns NULL, which leaves the result at 0.
                        if (!reader.IsDBNull(0))
                        {
                            numberOfSamples = reader.GetInt64(0);
                        }
                    }
                }
            }

            return numberOfSamples;
        }

        /// <summary>
        /// Returns the earliest StartTime among valid binaries, or null when there are none.
        /// </summary>
        public override PQZDateTime? GetBinaryDataStartTime()
        {
            PQZDateTime? dateTime = null;

            SelectQuery selectQuery = new SelectQuery("SELECT MIN(StartTime) FROM Binary_Index WHERE IsValid = 1;");

            SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString);
            sqlDataAgent.OpenConnection();
            try
            {
                using (DbDataReader reader = sqlDataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // MIN over no valid rows gives NULL, which keeps the null result.
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            long startTime = reader.GetInt64(0);

                            dateTime = new PQZDateTime(startTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlDataAgent.CloseConnection();
            }

            return dateTime;
        }

        /// <summary>
        /// Returns the latest EndTime among valid binaries, or null when there are none. The local
        /// named startTime actually holds that EndTime value.
        /// </summary>
        public override PQZDateTime? GetBinaryDataEndTime()
        {
            PQZDateTime? dateTime = null;

            ScriptQuery scriptQuery = new ScriptQuery("SELECT MAX(EndTime) FROM Binary_Index WHERE IsValid = 1;");

            SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString);
            sqlDataAgent.OpenConnection();
            try
            {
                using (DbDataReader reader = sqlDataAgent.ExecuteReader(scriptQuery))
                {
                    while (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            long startTime = reader.GetInt64(0);

                            dateTime = new PQZDateTime(startTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlDataAgent.CloseConnection();
            }

            return dateTime;
        }

        #endregion

        #region Historical Methods

        /// <summary>
        /// Reads every row of Historicaly_DataMapping into _historicalCache, keyed by a REAL4
        /// measurement parameter built from the stored name, and counts the columns per data table.
        /// It then loads IndexMappingTable into _indexMappingCache, keyed by the TimeInSeconds
        /// string.
        /// </summary>
        protected override void BuildHistoryDataCache()
        {
            SelectQuery readQuery = new SelectQuery("SELECT ParameterName, TableName, ColumnName, Index_ID FROM Historicaly_DataMapping");

            var sqlDataAgent = new SqlDataAgent(ConnectionString);

            int numberOfColumns = 0;

            try
            {
                sqlDataAgent.OpenConnection();

                using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (reader.Read())
                    {
                        int parameterNameIndex = reader.GetOrdinal("ParameterName");
                        int tableNameIndex = reader.GetOrdinal("TableName");
                        int columnNameIndex = reader.GetOrdinal("ColumnName");
                        int indexTableIndex = reader.GetOrdinal("Index_ID");

                        string parameterName = reader.GetString(parameterNameIndex);
                        string tableName = reader.GetString(tableNameIndex);
                        string columnName = reader.GetString(columnNameIndex);
                        int indexOfTable = reader.GetInt32(indexTableIndex);

                        // The index table name is resolved from the Index_ID and stored alongside
                        // that ID in the cache entry.
                        string indexTableName = GetIndexTableName(indexOfTable);

                        MeasurementParameterBase measurementParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplitAndWithoutHarmonic(parameterName, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4, null);
                        TableNameAndColumnNameAndIndex tableNameAndColumnNameAndTable = new TableNameAndColumnNameAndIndex(tableName, columnName, indexTableName, indexOfTable, null);

                        _historicalCache.Add(measurementParameter, tableNameAndColumnNameAndTable);

                        // Counts the mapped columns per data table. Three rows naming the same
                        // table give 1 on the first row, then increment it to 2 and 3.
                        if (_tableNumberOfColumnsHistoricalCache.TryGetValue(tableName, out numberOfColumns))
                        {
                            _tableNumberOfColumnsHistoricalCache[tableName]++;
                        }
                        else
                        {
                            numberOfColumns = 1;
                            _tableNumberOfColumnsHistoricalCache.Add(tableName, numberOfColumns);
                        }
                    }
                }

                // The second query reuses the connection opened above; it runs only after the
                // first reader has been disposed.
                readQuery = new SelectQuery("SELECT TimeInSeconds, Index_ID FROM IndexMappingTable");
                using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (reader.Read())
                    {
                        int timeInSecondsIndex = reader.GetOrdinal("TimeInSeconds");
                        int index_ID = reader.GetOrdinal("Index_ID");

                        // TimeInSeconds is read as a string, so the cache key is that text, not a
                        // number.
                        string timeInSeconds = reader.GetString(timeInSecondsIndex);
                        int indexOfTable = reader.GetInt32(index_ID);

                        _indexMappingCache.Add(timeInSeconds, indexOfTable);
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection is closed in finally, so a failure in either query still releases
                // it.
                sqlDataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Builds a list of scripts, in order: new index tables with their IndexMappingTable rows,
        /// one script creating all new data tables, one script altering existing tables, and one
        /// mapping insert per parameter. The whole list is then run in a single ExecuteNonQuery
        /// call.
        /// </summary>
        protected override void CreateAndAlterHistoricalTables(Dictionary<FENROBEX.Data.Measurements.MeasurementParameterBase, FENROBEX.Server.DataBase.Data.TableNameAndColumnNameAndIndex> parameterMapping, Dictionary<string, FENROBEX.Server.DataBase.Data.IndexTableAndColumnsOfDataTable> newTableMapping, Dictionary<string, FENROBEX.Server.DataBase.Data.IndexTableAndColumnsOfDataTable> alterTableMapping, Dictionary<string, int> timeToIndexMapping, List<string> newHistoricalTableList)
        {
            StringBuilder script = new StringBuilder();
            ScriptQuery scriptQuery;

            List<ScriptQuery> scriptList = new List<ScriptQuery>();

            // new Index table
            int i = 0;
            string indexTableName;
            // The i-th dictionary entry is paired with newHistoricalTableList[i], so the list
            // needs at least as many names as timeToIndexMapping has entries. The pairing follows
            // the dictionary's enumeration order.
            foreach (var item in timeToIndexMapping)
            {
                script.Clear();

                indexTableName = newHistoricalTableList[i];
                // TimeID is an identity starting at 1 and is the primary key, so inserted rows
                // receive increasing TimeIDs.
                script.Append("CREATE TABLE ").Append(indexTableName)
                    .Append(" (TimeID int IDENTITY(1,1), StartTime bigint, EndTime bigint, CONSTRAINT ")
                    .Append("PK_").Append(indexTableName)
                    .Append(" PRIMARY KEY (TimeID)); ");

                // The nonclustered index on (StartTime, EndTime), with TimeID included, serves
                // time-range lookups without touching the base table.
                script.Append("CREATE NONCLUSTERED INDEX ")
                    .Append("IX_").Append(indexTableName)
                    .Append(" ON ").Append(indexTableName)
                    .Append(" (StartTime, EndTime) INCLUDE (TimeID); ");

                // VALUES gives no column list, so @sync and @index must match the column order of
                // the mapping table.
                script.Append("INSERT INTO ").Append(INDEX_MAP_TABLE).Append(" VALUES (@sync, @index); ");

                scriptQuery = new ScriptQuery(script.ToString());

                scriptQuery.AddParameter("sync", item.Key);
                scriptQuery.AddParameter("index", item.Value);

                scriptList.Add(scriptQuery);

                i++;
            }

            // new data tables
            StringBuilder column = new StringBuilder();
            script.Clear();

            foreach (var table in newTableMapping)
            {
                List<DataTableColumn> columns = table.Value.HistoricalDataColumnList;

                // A fresh builder is created per table so that columns do not carry over between
                // tables.
                column = new StringBuilder();
                string dataTableName = table.Key;
                indexTableName = table.Value.IndexTable;
                foreach (DataTableColumn item in columns)
                {
                    string columnName = item.ColumnName;
                    DBDataType dataType = item.DBType;
                    SqlDbType sqlDbType = GetMSSQLType(dataType);

                    string mssqlType;
                    // VarBinary needs a length in a column definition, so it gets (MAX); every
                    // other type uses its enum name as is.
                    if (sqlDbType.Equals(SqlDbType.VarBinary))
                    {
                        mssqlType = sqlDbType.ToString() + "(MAX)";
                    }
                    else
                    {
                        mssqlType = sqlDbType.ToString();
                    }

                    // Each column gets a leading comma so that it follows 'TimeID int'. For
                    // example, columns A and B produce ',A Real,B Real' when their type maps to
                    // Real.
                    column.Append("," + columnName + " " + mssqlType);
                }

                // All CREATE TABLE statements are concatenated into a single script.
                script.Append("CREATE TABLE ").Append(dataTableName)
                    .Append(" (TimeID int").Append(column)
                    .Append(", CONSTRAINT ")
                    .Append("PK_").Append(dataTableName)
                    .Append(" PRIMARY KEY (TimeID)); ");
            }

            // The script is added only when there was something to create, so an empty script is
            // never queued.
            if (newTableMapping.Count > 0)
            {
                scriptQuery = new ScriptQuery(script.ToString());
                scriptList.Add(scriptQuery);
            }

            // alter tables
            script.Clear();

            foreach (var table in alterTableMapping)
            {
                List<DataTableColumn> columns = table.Value.HistoricalDataColumnList;

                column = new StringBuilder();
                string dataTableName = table.Key;
                foreach (DataTableColumn item in columns)
                {
                    string columnName = item.ColumnName;
                    DBDataType dataType = item.DBType;
                    SqlDbType sqlDbType = GetMSSQLType(dataType);

                    string mssqlType;
                    if (sqlDbType.Equals(SqlDbType.VarBinary))
                    {
                        mssqlType = sqlDbType.ToString() + "(MAX)";
                    }
                    else
                    {
                        mssqlType = sqlDbType.ToString();
                    }

                    // Here each column ends with a comma instead, and the last comma is trimmed
                    // below.
                    column.Append(columnName + " " + mssqlType + ",");
                }

                string columnAndDatatype = column.ToString();
                // Turns 'A Real,B Real,' into 'A Real,B Real'. An entry with an empty column list
                // would make Substring throw ArgumentOutOfRangeException.
                columnAndDatatype = columnAndDatatype.Substring(0, columnAndDatatype.Length - 1);

                script.Append("ALTER TABLE ")
                      .Append(dataTableName)
                      .Append(" ADD ")
                      .Append(columnAndDatatype).Append("; ");
            }

            if (alterTableMapping.Count > 0)
            {
                scriptQuery = new ScriptQuery(script.ToString());
                scriptList.Add(scriptQuery);
            }

            // Historicaly DataMapping
            script.Clear();

            // The same parameterized INSERT text is reused, and each parameter gets its own
            // ScriptQuery with its own values.
            script.Append("INSERT INTO ").Append(HISTORY_MAP_TABLE)
                  .Append(" VALUES (@param, @tableName, @columnName, @indexTable);");

            foreach (var item in parameterMapping)
            {
                string dataTableName = item.Value.TableNameAndColumnName.TableName;
                string columnName = item.Value.TableNameAndColumnName.ColumnName;
                int indexTable = item.Value.HistoricalIndexTableID;

                scriptQuery = new ScriptQuery(script.ToString());
                // The stored ParameterName is the code built without harmonic, which is the form
                // BuildHistoryDataCache later reads back.
                scriptQuery.AddParameter("param", item.Key.BuidCodeWithoutHarmonicFromParameter());
                scriptQuery.AddParameter("tableName", dataTableName);
                scriptQuery.AddParameter("columnName", columnName);
                scriptQuery.AddParameter("indexTable", indexTable);

                scriptList.Add(scriptQuery);
            }

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.ExecuteNonQuery(scriptList);
            }
        }

        /// <summary>
        /// Returns the earliest StartTime across every History_Index_&lt;id&gt; table listed in
        /// IndexMappingTable, or PQZDateTime.MaxValue when there is none.
        /// </summary>
        public override PQZDateTime GetHistoricalDataStartTime()
        {
            PQZDateTime startTime = PQZDateTime.MaxValue;

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();

                // A set is used so that an Index_ID listed more than once is queried only once.
                HashSet<string> tableNames = new HashSet<string>();
                SelectQuery readQuery = new SelectQuery("SELECT Index_ID FROM IndexMappingTable");
                using (DbDataReader indexReader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (indexReader.Read())
                    {
                        int index_ID = indexReader.GetInt32(0);

                        tableNames.Add("History_Index_" + index_ID);
                    }
                }

                foreach (var tableName in tableNames)
                {
                    // The table name is built from the integer ID and concatenated into the query.
                    readQuery = new SelectQuery("SELECT MIN(StartTime) FROM " + tableName);
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                    {
                        while (reader.Read())
                        {
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long timeID = reader.GetInt64(0);

                                PQZDateTime dateTime = new PQZDateTime(timeID);

                                // Keeps the smallest value seen. With table minima at 500 and 300,
                                // the result becomes 300.
                                if (startTime > dateTime)
                                {
                                    startTime = dateTime;
                                }
                            }
                        }
                    }
                }
            }

            return startTime;
        }

        /// <summary>
        /// Returns the latest EndTime across all index tables listed in IndexMappingTable, or
        /// PQZDateTime.MinValue when there is none.
        /// </summary>
        public override PQZDateTime GetHistoricalDataEndTime()
        {
            PQZDateTime endTime = PQZDateTime.MinValue;

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();

                HashSet<string> tableNames = new HashSet<string>();
                SelectQuery readQuery = new SelectQuery("SELECT Index_ID FROM IndexMappingTable");
                using (DbDataReader indexReader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (indexReader.Read())
                    {
                        int index_ID = indexReader.GetInt32(0);

                        tableNames.Add("History_Index_" + index_ID);
                    }
                }

                foreach (var tableName in tableNames)
                {
                    readQuery = new SelectQuery("SELECT MAX(EndTime) FROM " + tableName);
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                    {
                        while (reader.Read())
                        {
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long timeID = reader.GetInt64(0);

                                PQZDateTime dateTime = new PQZDateTime(timeID);

                                // Keeps the largest value seen. With table maxima at 500 and 800,
                                // the result becomes 800.
                                if (endTime < dateTime)
                                {
                                    endTime = dateTime;
                                }
                            }
                        }
                    }
                }
            }

            return endTime;
        }

        /// <summary>
        /// Tries the one-minute synchronized data first and falls back to one-second data only when
        /// no start time was found.
        /// </summary>
        public override PQZDateTime GetHistoricalDataStartTimeFromRmsFunParameter(string paramName)
        {
            PQZDateTime startTime = GetStartTimeForPrmSync(paramName, IntervalSynchronized.IS1MIN.ToString());
            // MaxValue is the not-found sentinel returned by GetStartTimeForPrmSync.
            if (startTime == PQZDateTime.MaxValue)
            {
                startTime = GetStartTimeForPrmSync(paramName, IntervalSynchronized.IS1SEC.ToString());
            }

            return startTime;
        }

        /// <summary>
        /// Finds the first nonzero Index_ID mapped to the parameter and sync interval, then takes
        /// the MIN StartTime over index rows joined to the table named
        /// &lt;paramName&gt;_&lt;sync&gt;_1. It returns MaxValue when there is no mapping or no
        /// data.
        /// </summary>
        private PQZDateTime GetStartTimeForPrmSync(string paramName, string sync)
        {
            PQZDateTime startTime = PQZDateTime.MaxValue;

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();

                string indexTableName = "";
                SelectQuery readQuery = new SelectQuery("SELECT Index_ID FROM [Historicaly_DataMapping] WHERE [ParameterName] LIKE @paramName;");
                // In LIKE, a bare _ matches any single character, so [_] forces a literal
                // underscore. For example, paramName 'V' with sync 'IS1MIN' gives the pattern
                // 'STD%[_]V[_]IS1MIN%'.
                readQuery.AddParameter("paramName", "STD%[_]" + paramName + "[_]" + sync + "%");

                using (DbDataReader indexReader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (indexReader.Read())
                    {
                        int index_ID = indexReader.GetInt32(0);

                        // Rows with Index_ID 0 are skipped, and the first nonzero ID wins.
                        if (index_ID != 0)
                        {
                            indexTableName = "History_Index_" + index_ID;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(indexTableName))
                {
                    // Doubling ] keeps the name inside its bracket quoting, and a null name
                    // becomes an empty string.
                    string escapedParamName = (paramName ?? string.Empty).Replace("]", "]]");
                    readQuery = new SelectQuery("SELECT MIN(StartTime) " +
                                                "FROM " + indexTableName + " INNER JOIN [" + escapedParamName + "_" + sync + "_1] ON " +
                                                indexTableName + ".[TimeID] = [" + escapedParamName + "_" + sync + "_1].[TimeID]");
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                    {
                        while (reader.Read())
                        {
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long timeID = reader.GetInt64(0);
                                // A stored minimum of 0 is turned into 1 before the PQZDateTime is
                                // built.
                                if (timeID == 0)
                                {
                                    timeID = 1;
                                }

                                startTime = new PQZDateTime(timeID);
                            }
                        }
                    }
                }
            }

            return startTime;
        }

        /// <summary>
        /// Mirrors the start-time lookup for MAX(EndTime), but only for one-minute data, with no
        /// one-second fallback. It returns MinValue when no mapping or no data is found.
        /// </summary>
        public override PQZDateTime GetHistoricalDataEndTimeFromRmsFunParameter(string paramName)
        {
            PQZDateTime endTime = PQZDateTime.MinValue;

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();

                string indexTableName = "";
                SelectQuery readQuery = new SelectQuery("SELECT Index_ID FROM [Historicaly_DataMapping] WHERE [ParameterName] LIKE @paramName;");
                // The pattern ends in 'IS1MI%', which matches the IS1MIN interval name by prefix.
                readQuery.AddParameter("paramName", "STD%[_]" + paramName + "[_]IS1MI%");

                using (DbDataReader indexReader = sqlDataAgent.ExecuteReader(readQuery))
                {
                    while (indexReader.Read())
                    {
                        int index_ID = indexReader.GetInt32(0);

                        if (index_ID != 0)
                        {
                            indexTableName = "History_Index_" + index_ID;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(indexTableName))
                {
                    string escapedParamName = (paramName ?? string.Empty).Replace("]", "]]");
                    // The joined data table name is fixed to <paramName>_IS1MIN_1.
                    readQuery = new SelectQuery("SELECT MAX(EndTime) " +
                                                "FROM " + indexTableName + " INNER JOIN [" + escapedParamName + "_IS1MIN_1] ON " +
                                                indexTableName + ".[TimeID] = [" + escapedParamName + "_IS1MIN_1].[TimeID]");

                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(readQuery))
                    {
                        while (reader.Read())
                        {
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long timeID = reader.GetInt64(0);

                                endTime = new PQZDateTime(timeID);
                            }
                        }
                    }
                }
            }

            return endTime;
        }

        #endregion
    }
}
