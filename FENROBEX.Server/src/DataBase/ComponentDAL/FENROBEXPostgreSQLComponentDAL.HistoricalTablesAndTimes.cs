/*
 * Keeps PostgreSQL historical storage for measurement parameters. Each index table holds time rows
 * (a serial TimeID with StartTime and EndTime in ticks), and data tables hold parameter values
 * keyed by the same TimeID. CreateAndAlterHistoricalTables builds these tables and writes the
 * IndexMappingTable and Historicaly_DataMapping rows that the readers use to find them.
 * InsertHistoricalData finds or adds a time row, then writes or updates the value rows. The
 * readers rebuild index table names as History_Index_ plus a stored index. They return the
 * earliest or latest time, or a row count. Each method opens its own data agent and adjusts
 * _connectionCounter around it.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.Data;
using TelroLor;
using Npgsql;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Collects every DDL and mapping statement into one list and sends them through a single
        /// ExecuteNonQuery call. The order is index tables, then new data tables, then added
        /// columns, then parameter mapping rows. timeToIndexMapping is paired by position with
        /// newHistoricalTableList, so the list needs at least as many names as the dictionary has
        /// entries.
        /// </summary>
        protected override void CreateAndAlterHistoricalTables(Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex> parameterMapping,
            Dictionary<string, IndexTableAndColumnsOfDataTable> newTableMapping, Dictionary<string, IndexTableAndColumnsOfDataTable> alterTableMapping,
            Dictionary<string, int> timeToIndexMapping, List<string> newHistoricalTableList)
        {
            string strQuery = null;
            ScriptQuery query;
            List<ScriptQuery> queryList = new List<ScriptQuery>();

            // Each appended row stores the dictionary key and its index. The readers below turn
            // that index back into History_Index_ plus the number, so this row is what makes a new
            // index table visible to them.
            string insertQuery = "INSERT INTO IndexMappingTable VALUES (@sync, @index); ";
            int counter = 0;

            foreach (KeyValuePair<string, int> item in timeToIndexMapping)
            {
                // counter walks the name list in step with the dictionary. For example, the second
                // dictionary entry gets newHistoricalTableList[1].
                string tableName = newHistoricalTableList[counter];
                // TimeID is serial here, so inserts that give only StartTime and EndTime get a
                // generated id. InsertHistoricalData reads that id back with lastval().
                strQuery = "CREATE TABLE " + tableName + " (TimeID serial PRIMARY KEY, StartTime bigint, EndTime bigint); ";
                // The composite index serves the exact StartTime/EndTime lookup in
                // InsertHistoricalData and the range filters in GetNumOfRowsOfIndexTable.
                string createIndex = "CREATE INDEX IX_" + tableName + " ON " + tableName + " (StartTime, EndTime); ";
                
                // The CREATE TABLE, CREATE INDEX and mapping INSERT go out as one script, so @sync
                // and @index bind to the INSERT within it.
                query = new ScriptQuery(strQuery + createIndex + insertQuery);
                query.AddParameter("sync", item.Key);
                query.AddParameter("index", item.Value);
                queryList.Add(query);
                counter++;
            }

            //creating new data tables
            foreach (var item in newTableMapping)
            {
                // Each column is appended with a leading comma after the TimeID column. For
                // example, columns A and B give "(TimeID integer PRIMARY KEY,A <type>,B <type>)".
                // The type text is the NpgsqlDbType member name returned by GetPostgreSQLType.
                List<DataTableColumn> list = item.Value.HistoricalDataColumnList;
                StringBuilder sbCreateColumns = new StringBuilder();
                string tableName = item.Key;

                foreach (var dtc in list)
                {
                    string columnName = dtc.ColumnName;
                    DBDataType colType = dtc.DBType;
                    NpgsqlTypes.NpgsqlDbType npgType = GetPostgreSQLType(colType);
                    sbCreateColumns.Append("," + columnName + " " + npgType.ToString());
                }

                // TimeID is a plain integer key here, not serial, because its values are copied
                // from the index table's generated TimeID. Being a primary key, it also allows at
                // most one value row per time, which the ON CONFLICT insert in
                // InsertHistoricalData relies on.
                strQuery = "CREATE TABLE " + tableName + " (TimeID integer PRIMARY KEY" + sbCreateColumns + ");";
                query = new ScriptQuery(strQuery);
                queryList.Add(query);
            }

            // Existing data tables get one ALTER TABLE statement per new column, not a single
            // combined statement.
            foreach (var item in alterTableMapping)
            {
                List<DataTableColumn> list = item.Value.HistoricalDataColumnList;
                string tableName = item.Key;

                foreach (var dtc in list)
                {
                    string columnName = dtc.ColumnName;
                    DBDataType colType = dtc.DBType;
                    NpgsqlTypes.NpgsqlDbType npgType = GetPostgreSQLType(colType);
                    strQuery = "ALTER TABLE " + tableName + " ADD " + columnName + " " + npgType.ToString() + "; ";
                    query = new ScriptQuery(strQuery);
                    queryList.Add(query);
                }
            }

            //updating historical data map
            strQuery = "INSERT INTO Historicaly_DataMapping VALUES (@param, @tableName, @columnName, @indexTable);";
            // One mapping row per parameter links the parameter code to its data table, its column
            // and its index table id. The RmsFun readers search these rows by ParameterName
            // pattern.
            foreach (KeyValuePair<MeasurementParameterBase, TableNameAndColumnNameAndIndex> item in parameterMapping)
            {
                string tableName = item.Value.TableNameAndColumnName.TableName;
                string columnName = item.Value.TableNameAndColumnName.ColumnName;
                int indexTableID = item.Value.HistoricalIndexTableID;

                query = new ScriptQuery(strQuery);
                query.AddParameter("param", item.Key.BuidCodeWithoutHarmonicFromParameter());
                query.AddParameter("tableName", tableName);
                query.AddParameter("columnName", columnName);
                query.AddParameter("indexTable", indexTableID);
                queryList.Add(query);
            }

            // Running the collected list starts only after every statement has been built, so an
            // error while building leaves the database untouched.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Returns the earliest StartTime across all index tables listed in IndexMappingTable. When
        /// there are no mappings, or every table is empty, the result stays PQZDateTime.MaxValue,
        /// and callers can test for that value.
        /// </summary>
        public override PQZDateTime GetHistoricalDataStartTime()
        {
            PQZDateTime minDate = PQZDateTime.MaxValue;

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                    // A HashSet keeps each table once even when several mapping rows share the
                    // same Index_ID, so no table is scanned twice.
                    HashSet<string> minMaxTableNames = new HashSet<string>();
                    SelectQuery query = new SelectQuery("SELECT Index_ID FROM IndexMappingTable");
                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            int indexID = reader.GetInt32(0);
                            minMaxTableNames.Add("History_Index_" + indexID);
                        }
                    }

                    foreach (var item in minMaxTableNames)
                    {
                        // MIN over an empty table returns one row holding NULL, not zero rows.
                        // That is why the reader loop checks for DBNull before reading ticks.
                        SelectQuery selectQuery = new SelectQuery("SELECT MIN(StartTime) FROM " + item.ToString());
                        using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                        {
                            while (reader.Read())
                            {
                                if (!DBNull.Value.Equals(reader[0]))
                                {
                                    long ticks = reader.GetInt64(0);
                                    PQZDateTime newDate = new PQZDateTime(ticks);
                                    
                                    // A running minimum. For example, tables with minimum starts
                                    // of 500 and 300 leave minDate at 300.
                                    if (minDate > newDate)
                                        minDate = newDate;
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

            return minDate;
        }

        /// <summary>
        /// Mirrors GetHistoricalDataStartTime, taking MAX(EndTime) per index table and starting
        /// from PQZDateTime.MinValue. MinValue comes back when no index table has rows.
        /// </summary>
        public override PQZDateTime GetHistoricalDataEndTime()
        {
            PQZDateTime maxDate = PQZDateTime.MinValue;

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                    HashSet<string> minMaxTableNames = new HashSet<string>();
                    SelectQuery query = new SelectQuery("SELECT Index_ID FROM IndexMappingTable".ToString());
                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            int indexID = reader.GetInt32(0);
                            minMaxTableNames.Add("History_Index_" + indexID);
                        }
                    }

                    foreach (var item in minMaxTableNames)
                    {
                        // MAX over an empty table also yields a NULL row, which the DBNull check
                        // below skips.
                        SelectQuery selectQuery = new SelectQuery("SELECT MAX(EndTime) FROM " + item);

                        using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                        {
                            while (reader.Read())
                            {
                                if (!DBNull.Value.Equals(reader[0]))
                                {
                                    long ticks = reader.GetInt64(0);
                                    PQZDateTime newDate = new PQZDateTime(ticks);

                                    // A running maximum. For example, table maxima of 800 and 1200
                                    // leave maxDate at 1200.
                                    if (maxDate < newDate)
                                        maxDate = newDate;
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

            return maxDate;
        }

        /// <summary>
        /// Tries the IS200MS interval first. Only when that gives no data, signalled by MaxValue,
        /// does it fall back to IS3SEC. If both are empty, MaxValue is returned.
        /// </summary>
        public override PQZDateTime GetHistoricalDataStartTimeFromRmsFunParameter(string paramName)
        {
            //try to get start time for 10/12 cycles sync            
            PQZDateTime minDate = GetStartTimeForPrmSync(paramName, IntervalSynchronized.IS200MS.ToString());
            if (minDate == PQZDateTime.MaxValue)
            {
                minDate = GetStartTimeForPrmSync(paramName, IntervalSynchronized.IS3SEC.ToString());
            }

            return minDate;
        }

        /// <summary>
        /// Finds the first nonzero Index_ID whose mapping name starts with STD_, then paramName,
        /// then sync. It then takes the minimum StartTime over only those time rows that have a
        /// value row in the parameter's data table, paramName_sync_1. MaxValue is returned when no
        /// mapping or no joined row exists.
        /// </summary>
        private PQZDateTime GetStartTimeForPrmSync(string paramName, string sync)
        {
            PQZDateTime minDate = PQZDateTime.MaxValue;

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                    string tableNameFound = "";
                    // Each \_ in the pattern is an escaped underscore under ESCAPE '\', so it
                    // matches a literal underscore and not any single character. For example,
                    // paramName V with sync IS3SEC gives the prefix STD_V_IS3SEC.
                    SelectQuery query = new SelectQuery("SELECT Index_ID FROM Historicaly_DataMapping WHERE ParameterName LIKE 'STD\\_"
                        + EscapeLiteralText(paramName) + "\\_" + EscapeLiteralText(sync) + "%' ESCAPE '\\'");

                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            int tableIndex = reader.GetInt32(0);
                            // Mapping rows with Index_ID 0 are skipped, and the first nonzero one
                            // decides the index table. Later matches are ignored.
                            if (tableIndex != 0)
                            {
                                tableNameFound = "History_Index_" + tableIndex;
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(tableNameFound))
                    {
                        // PostgreSQL stores a table created with an unquoted name in lower case.
                        // Quoting the lowercased name matches that stored name.
                        string dataTableName = QuoteFoldedIdentifier(paramName + "_" + sync + "_1");
                        // The inner join limits MIN(StartTime) to times for which this parameter
                        // actually has a row, not every time row in the shared index table.
                        query = new SelectQuery("SELECT MIN(StartTime) FROM " + tableNameFound +
                            " INNER JOIN " + dataTableName + " ON " + tableNameFound + ".TimeID = " + dataTableName + ".TimeID");

                        using (DbDataReader reader = dataAgent.ExecuteReader(query))
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    long ticks = reader.GetInt64(0);
                                    // A stored minimum of 0 is returned as 1 tick, so a zero start
                                    // never comes back as PQZDateTime(0).
                                    if (ticks == 0)
                                        ticks = 1;
                                    minDate = new PQZDateTime(ticks);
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

            return minDate;
        }

        /// <summary>
        /// Same lookup as GetStartTimeForPrmSync, but fixed to the IS1MIN interval and taking
        /// MAX(EndTime) through the join. MinValue is returned when no mapping or no joined row
        /// exists.
        /// </summary>
        public override PQZDateTime GetHistoricalDataEndTimeFromRmsFunParameter(string paramName)
        {
            PQZDateTime maxDate = PQZDateTime.MinValue;

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                    string tableNameFound = "";
                    // Only the STD_ plus paramName plus _IS1MIN prefix is searched. There is no
                    // fallback to other intervals as on the start-time side.
                    SelectQuery query = new SelectQuery("SELECT Index_ID FROM Historicaly_DataMapping WHERE ParameterName LIKE 'STD\\_"
                        + EscapeLiteralText(paramName) + "\\_IS1MIN%' ESCAPE'\\'");

                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            int tableIndex = reader.GetInt32(0);
                            if (tableIndex != 0)
                            {
                                tableNameFound = "History_Index_" + tableIndex;
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(tableNameFound))
                    {
                        // The data table name is built as paramName_IS1MIN_1, lowercased and
                        // quoted the same way as in GetStartTimeForPrmSync.
                        string dataTableName = QuoteFoldedIdentifier(paramName + "_IS1MIN_1");
                        query = new SelectQuery("SELECT MAX(EndTime)  FROM " + tableNameFound +
                            " INNER JOIN " + dataTableName + " ON " + tableNameFound + ".TimeID = " + dataTableName + ".TimeID");

                        using (DbDataReader reader = dataAgent.ExecuteReader(query))
                        {
                            while (reader.Read())
                            {
                                if (!DBNull.Value.Equals(reader[0]))
                                {
                                    long ticks = reader.GetInt64(0);
                                    // The offset is 60 * 1000 * 1000 * 1000 = 60,000,000,000
                                    // ticks. For example, a stored maximum EndTime of 1,000 gives
                                    // a result of 60,000,001,000 ticks.
                                    maxDate = new PQZDateTime(ticks + (60 * 1000 * 1000 * 1000L));//one min in ticks                                       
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

            return maxDate;
        }

        /// <summary>
        /// Doubles single quotes so the text can sit inside a single-quoted SQL literal. For
        /// example, O'x becomes O''x. A null input becomes an empty string.
        /// </summary>
        private static string EscapeLiteralText(string text)
        {
            return text == null ? "" : text.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a name in double quotes after lowercasing ASCII A–Z only and doubling any embedded
        /// double quote. For example, Va"b becomes "va""b". A null name gives an empty quoted
        /// identifier.
        /// </summary>
        private static string QuoteFoldedIdentifier(string name)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in name ?? "")
            {
                // Only A–Z are shifted by the 'a' minus 'A' distance. Other letters, digits and
                // underscores are copied unchanged.
                if (c >= 'A' && c <= 'Z')
                    sb.Append((char)(c + ('a' - 'A')));
                else if (c == '"')
                    sb.Append("\"\"");
                else
                    sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        /// <summary>
        /// Counts time rows that overlap the range on open bounds. Rows that only touch the range
        /// are left out: a row [10,20] is not counted for the range 20 to 30, because EndTime 20
        /// &gt; 20 is false.
        /// </summary>
        public override int GetNumOfRowsOfIndexTable(int indexTableNum, long startTimeInTicks, long endTimeInTicks)
        {
            int numOfRows = 0;

            string indexTableName = GetIndexTableName(indexTableNum);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                StringBuilder sqlQuery = new StringBuilder();
                // The condition StartTime < end AND EndTime > start is the standard
                // interval-overlap test.
                sqlQuery.Append("SELECT COUNT(*) FROM ").Append(indexTableName).Append(" WHERE StartTime < ").Append(endTimeInTicks).Append(" AND ").Append("EndTime > ").Append(startTimeInTicks);

                SelectQuery query = new SelectQuery(sqlQuery.ToString());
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
        /// Reports whether any mapping row's ParameterName contains the group's ToString text. The
        /// result comes from reader.HasRows, so the names themselves are never read.
        /// </summary>
        public override bool IsGroupExistsInHistoricalMapping(Group group)
        {
            // In LIKE, each unescaped _ matches exactly one character. The pattern therefore needs
            // the group text with at least one character before and after it.
            SelectQuery query = new SelectQuery("SELECT ParameterName FROM Historicaly_DataMapping WHERE ParameterName LIKE '%_" + group.ToString() + "_%'".ToString());
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            bool exists = false;
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    // HasRows is true as soon as the query returns one or more rows. Zero matches
                    // leaves exists false.
                    if (reader.HasRows)
                        exists = true;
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

            return exists;
        }

        /// <summary>
        /// Writes one time slot of values. The values are grouped by data table, the slot's TimeID
        /// is found or created in the index table, and then each data table gets an insert or an
        /// update for that TimeID. values[i] belongs to mapList[i], so the counts must match.
        /// </summary>
        protected override void InsertHistoricalData(long startTime, long endTime, List<float> values, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Values are matched to columns by position, so unequal counts are rejected before
            // anything is written.
            if (mapList.Count != values.Count)
                throw new Exception("Map list and values list count must be the same");

            string tableName, columnName, indexTableName;
            Dictionary<string, HistoryRegularDataTableColumnsAndValue> tableColumnsAndValueMap = new Dictionary<string, HistoryRegularDataTableColumnsAndValue>();
            indexTableName = null;
            HistoryRegularDataTableColumnsAndValue subList;

            int count = mapList.Count;
            for (int i = 0; i < count; i++)
            {
                var map = mapList[i];

                tableName = map.TableNameAndColumnName.TableName;
                columnName = map.TableNameAndColumnName.ColumnName;
                // The value is overwritten on every pass, so the index table of the last entry is
                // the one used for the time row. The entries are therefore expected to share one
                // index table.
                indexTableName = map.HistoricalIndexTableName;

                // Values for the same data table are gathered into one entry, so each table gets a
                // single INSERT or UPDATE rather than one per column.
                if(!tableColumnsAndValueMap.TryGetValue(tableName, out subList))
                {
                    subList = new HistoryRegularDataTableColumnsAndValue();
                    tableColumnsAndValueMap.Add(tableName, subList);
                }

                // Each column name is added with a leading comma. For example, A then B give
                // ",A,B", which follows TimeID in the INSERT column list.
                subList.InsertColumnNames.Append("," + columnName);
                subList.UpdateColumnNames.Add(columnName);
                subList.Values.Add(values[i]);
            }

            TimeIDInfo timeIDInfo = null;

            //getting the time ID or in case it does not exists, insert a new one to the index table
            _connectionCounter++;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    // An exact match on both StartTime and EndTime reuses an existing time row.
                    // This lookup is what the StartTime/EndTime index speeds up.
                    SelectQuery query = new SelectQuery("SELECT TimeID FROM " + indexTableName + " WHERE StartTime = " + startTime + " AND EndTime = " + endTime);
                    bool existingTime = false;
                    using (DbDataReader reader = dataAgent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            existingTime = true;
                            // WasExist true tells the later step to update existing value rows
                            // rather than only insert.
                            timeIDInfo = new TimeIDInfo(reader.GetInt32(0), true);
                        }
                    }

                    if (!existingTime)
                    {
                        // The insert lets the serial TimeID be generated. lastval() then returns
                        // the sequence value just produced in this session, which becomes the new
                        // TimeID.
                        query = new SelectQuery("INSERT INTO " + indexTableName + "(StartTime, EndTime) VALUES (" + startTime + "," + endTime + "); " +
                            "SELECT lastval(); ");
                        using (DbDataReader reader = dataAgent.ExecuteReader(query))
                        {
                            while (reader.Read())
                            {
                                timeIDInfo = new TimeIDInfo(reader.GetInt32(0), false);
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
                    dataAgent.CommitTransaction();
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }
            }


            //creating queries by all tables
            List<ScriptQuery> queryList = new List<ScriptQuery>();

            foreach (KeyValuePair<string, HistoryRegularDataTableColumnsAndValue> item in tableColumnsAndValueMap)
            {
                string columns = item.Value.InsertColumnNames.ToString();
                string insertValues, updateValues;

                item.Value.GetInsertValuesStringAndUpdateStringForRow(out insertValues, out updateValues);

                // A new time row cannot yet have value rows, so a plain INSERT is enough.
                if (!timeIDInfo.WasExist)
                {
                    ScriptQuery query = new ScriptQuery("INSERT INTO " + item.Key + " (TimeID" + columns + ") VALUES (" +
                    timeIDInfo.TimeID + insertValues + ")");

                    queryList.Add(query);
                }
                else
                {
                    // For an existing time, the UPDATE changes the row if the data table already
                    // has one for this TimeID.
                    ScriptQuery query = new ScriptQuery("UPDATE " + item.Key + " SET " + updateValues +
                        " WHERE TimeID = " + timeIDInfo.TimeID);
                    queryList.Add(query);

                    // The INSERT adds the row when the UPDATE found none. TimeID is the data
                    // table's primary key, so when the row exists the insert hits a conflict and
                    // does nothing. Together the two statements act as an upsert.
                    query = new ScriptQuery("INSERT INTO " + item.Key + " (TimeID" + columns + ") VALUES (" +
                        timeIDInfo.TimeID + insertValues + ") ON CONFLICT DO NOTHING");
                    queryList.Add(query);
                }
            }

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // The value statements run on a second agent, after the first agent's transaction
                // for the time row has been committed.
                dataAgent.ExecuteNonQuery(queryList);
            }
            _connectionCounter--;
        }
    }
}
