using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Events.Log;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using TelroLor;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// The implementation of <see cref="FENROBEXLocalComponentDAL"/>
    /// for SQL Server databases.
    /// </summary>
    /// <remarks>
    /// This class handles the database interactions that are
    /// specific to SQL Server databases.
    /// </remarks>
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {

        #region Public Methods

        /// <summary>
        /// Removes all Single aggregation PQ events in the database.
        /// </summary>
        public override void RemoveAllSingleAggPQEventsInTimeRange()
        {
            // Deletes all PQ events recorded by the system
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("DECLARE @TimeIDTable TABLE (TimeID int); ");
            // Single aggregation events are recognised by a negative IDSet. The time range is not
            // used here: every such event is deleted in one statement, not in batches.
            stringBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM " + PQ_EVENT_TABLE + " WHERE IDSet < 0;");

            // Rows are deleted from the PQ event table before the events table, using the same
            // captured IDs, so both tables lose the same events.
            stringBuilder.Append("DELETE FROM " + PQ_EVENT_TABLE + " WHERE ID IN (SELECT * FROM @TimeIDTable);");
            stringBuilder.Append("DELETE FROM " + EVENTS_TABLE + " WHERE ID IN (SELECT * FROM @TimeIDTable);");

            ScriptQuery deleteQuery = new ScriptQuery(stringBuilder.ToString());

            // Execute the update
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(deleteQuery);
            }
        }

        /// <summary>
        /// Removes all recorded events, both PQ events and system events recorded in the database, 
        /// by the given time range.
        /// </summary>
        /// <param name="startTimeTicks">Start time in ticks.</param>
        /// <param name="endTimeTicks">End time in ticks.</param>
        /// <param name="isDeleteSystemEvents">True if delete system events.</param>
        /// <param name="isDeleteOverlapEvents">True if delete overlap events.</param>
        public override void RemoveAllEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteSystemEvents, bool isDeleteOverlapEvents)
        {
            RemoveAllPQEventsInTimeRange(startTimeTicks, endTimeTicks, isDeleteOverlapEvents);

            // In some cases, only PQ events should be removed
            // and the system events should remain in database.
            if (isDeleteSystemEvents)
                RemoveAllSystemEventsInTimeRange(startTimeTicks, endTimeTicks);
        }

        /// <summary>
        /// Removes all recorded PQ events in the database, by the given time range.
        /// </summary>
        /// <param name="startTimeTicks">Start time in ticks.</param>
        /// <param name="endTimeTicks">End time in ticks.</param>
        /// <param name="isDeleteOverlapEvents">True if delete overlap events.</param>
        public override void RemoveAllPQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents)
        {
            // Deletes all PQ events recorded by the system
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("DECLARE @TimeIDTable TABLE (TimeID int); ");
            // With overlap deletion, any event whose StartTime to EndTime span intersects the
            // range is taken. For example, an event from 90 to 110 matches the range 100 to 200.
            // Without overlap deletion, only events lying fully inside the range are taken, so
            // that event is kept.
            if(isDeleteOverlapEvents)
                stringBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM " + PQ_EVENT_TABLE + " " +
                    " WHERE @endTime > StartTime AND @startTime < EndTime;");
            else
                stringBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM " + PQ_EVENT_TABLE + " WHERE @startTime <= StartTime AND @endTime >= EndTime;");

            // The loop first tests @@ROWCOUNT left by the INSERT, so nothing is deleted when no
            // event matched. Each pass deletes up to MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK IDs from
            // the PQ event table and the events table, then removes that many rows from
            // @TimeIDTable, whose row count decides the next pass. With 2500 IDs and a bulk size
            // of 1000, the passes remove 1000, 1000 and 500, and a fourth pass removes 0 and ends
            // the loop.
            stringBuilder.Append(
               " WHILE (@@ROWCOUNT > 0) " +
               " BEGIN " +
               "DELETE FROM " + PQ_EVENT_TABLE + " WHERE ID IN (SELECT TOP(" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") TimeID FROM @TimeIDTable);" +
               "DELETE FROM " + EVENTS_TABLE + " WHERE ID IN (SELECT TOP(" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") TimeID FROM @TimeIDTable);" +
               "DELETE TOP (" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") FROM @TimeIDTable; " +
               " END; ");

            ScriptQuery deleteQuery = new ScriptQuery(
                stringBuilder.ToString());
            deleteQuery.AddParameter("startTime", startTimeTicks);
            deleteQuery.AddParameter("endTime", endTimeTicks);

            // Execute the update
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                // This uses the path without a transaction, so the batched deletes are not wrapped
                // in one transaction. If the script fails partway, batches that already ran can
                // stay deleted.
                dataAgent.ExecuteNonQueryWithoutTransaction(deleteQuery);
            }    
        }

        /// <summary>
        /// Removes all recorded event of the given PQ Event Configuration id 
        /// that are recorded in the database by the given time range.
        /// </summary>
        /// <param name="startTimeTicks">Start time in ticks.</param>
        /// <param name="endTimeTicks">End time in ticks.</param>
        /// <param name="isDeleteOverlapEvents">True if delete overlap events.</param>
        /// <param name="eventConfigIDList">The list of PQ Event config ID list to delete.</param>
        public override void RemovePQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents, List<uint> eventConfigIDList)
        {
            // An empty list returns at once. Going on would leave nothing in idListString, and its
            // length minus one would be -1.
            if (eventConfigIDList.Count == 0)
                return;

            // Deletes all PQ events recorded by the system
            StringBuilder stringBuilder = new StringBuilder();
            StringBuilder idListString = new StringBuilder();
            foreach (uint configId in eventConfigIDList)
            {
                idListString.Append(configId).Append(",");
            }
            // This drops the trailing comma. For example, the IDs 3 and 7 build "3,7," and become
            // "3,7". The values are uints, so only digits and commas reach the IN list.
            string idListStringCommaSeparated = idListString.ToString().Remove(idListString.Length - 1);

            stringBuilder.Append("DECLARE @TimeIDTable TABLE (TimeID int); ");
            if (isDeleteOverlapEvents)
                stringBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM " + PQ_EVENT_TABLE + " " +
                    "WHERE @endTime > StartTime AND @startTime < EndTime AND Event_Configuration_ID IN (" + idListStringCommaSeparated + ");");
            else
                stringBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM " + PQ_EVENT_TABLE + " WHERE @startTime <= StartTime AND @endTime >= EndTime AND Event_Configuration_ID IN (" + idListStringCommaSeparated + ");");

            // This is the same batched loop as in RemoveAllPQEventsInTimeRange. The order matters:
            // both data tables are cleared before the same TOP rows are dropped from @TimeIDTable.
            stringBuilder.Append(
               " WHILE (@@ROWCOUNT > 0) " +
               " BEGIN " +
               "DELETE FROM " + PQ_EVENT_TABLE + " WHERE ID IN (SELECT TOP(" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") TimeID FROM @TimeIDTable);" +
               "DELETE FROM " + EVENTS_TABLE + " WHERE ID IN (SELECT TOP(" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") TimeID FROM @TimeIDTable);" +
               "DELETE TOP (" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") FROM @TimeIDTable; " +
               " END; ");

            ScriptQuery deleteQuery = new ScriptQuery(
                stringBuilder.ToString());
            deleteQuery.AddParameter("startTime", startTimeTicks);
            deleteQuery.AddParameter("endTime", endTimeTicks);

            // Execute the update
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQueryWithoutTransaction(deleteQuery);
            }
        }

        /// <summary>
        /// Removes all recorded system events in the database, by the given time range.
        /// </summary>
        /// <param name="startTimeTicks">Start time in ticks.</param>
        /// <param name="endTimeTicks">End time in ticks.</param>
        public override void RemoveAllSystemEventsInTimeRange(long startTimeTicks, long endTimeTicks)
        {
            // Deletes all system events recorded in the system
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("DECLARE @TimeIDTable TABLE (TimeID int); ");
            // System events are matched on StartTime alone, with the start bound inclusive and the
            // end bound exclusive. An event starting exactly at @endTime is kept.
            stringBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM " + SYSTEM_EVENT_TABLE + " WHERE @startTime <= StartTime AND StartTime < @endTime;");

            stringBuilder.Append(
               " WHILE (@@ROWCOUNT > 0) " +
               " BEGIN " +
               "DELETE FROM " + SYSTEM_EVENT_TABLE + " WHERE ID IN (SELECT TOP(" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") TimeID FROM @TimeIDTable);" +
               "DELETE FROM " + EVENTS_TABLE + " WHERE ID IN (SELECT TOP(" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") TimeID FROM @TimeIDTable);" +
               "DELETE TOP (" + MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK + ") FROM @TimeIDTable; " +
               " END; ");

            ScriptQuery deleteQuery = new ScriptQuery(
                stringBuilder.ToString());
            deleteQuery.AddParameter("startTime", startTimeTicks);
            deleteQuery.AddParameter("endTime", endTimeTicks);
            // This call comes from another component, so the counter is raised here.
            _connectionCounter += 1; // this call made from different component and therefore we have to inc.

            // Execute the update
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQueryWithoutTransaction(deleteQuery);
            }
        }

        /// <summary>
        /// Trims the system event table back under maxRecordsInTable. It also removes safeMargin
        /// extra rows so the next insertions do not cross the threshold again at once.
        /// </summary>
        public override void RemoveSystemEventRecordsAboveThreshold(int maxRecordsInTable, int safeMargin)
        {
            SelectQuery numSystemEventQuery = new SelectQuery("SELECT COUNT(*) FROM " + SYSTEM_EVENT_TABLE);

            int numSystemEvents = 0;
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(numSystemEventQuery))
                {
                    if (reader.Read())
                    {
                        numSystemEvents = reader.GetInt32(0);
                    }
                }
            }

            // Example: 5200 rows, a maximum of 5000 and a margin of 100 give 300 rows to remove.
            // Nothing happens when the count is at or below the maximum.
            int numToRemove = numSystemEvents - maxRecordsInTable;
            if (numToRemove > 0)
            {
                int numToRemoveWithMargin = numToRemove + safeMargin;
                // Each pass runs as its own script and connection. With 300 rows and a bulk size
                // of 1000, one pass removes 300. With 2500 rows it removes 1000, 1000 and then
                // 500.
                for (int i = 0; i < numToRemoveWithMargin; i += MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK)
                {
                    StringBuilder stringBuilder = new StringBuilder();

                    int numToProcess = MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK;
                    int numOfLeft = numToRemoveWithMargin - i;
                    if (numOfLeft < MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK)
                        numToProcess = numOfLeft;

                    stringBuilder.Append("DECLARE @TimeIDTableTEMP TABLE (TimeID int); ");
                    // ORDER BY ID takes the lowest IDs first, so the oldest inserted system events
                    // are removed first.
                    stringBuilder.Append(string.Format("INSERT INTO @TimeIDTableTEMP(TimeID) SELECT TOP {0} ID FROM {1} ORDER BY ID; ", numToProcess, SYSTEM_EVENT_TABLE));
                    // The same IDs are removed from the events table as well, so no events row is
                    // left without its system event row.
                    stringBuilder.Append("DELETE FROM " + SYSTEM_EVENT_TABLE + " WHERE ID IN (SELECT * FROM @TimeIDTableTEMP); ");
                    stringBuilder.Append("DELETE FROM " + EVENTS_TABLE + " WHERE ID IN (SELECT * FROM @TimeIDTableTEMP); ");

                    ScriptQuery deleteQueryRadio = new ScriptQuery(stringBuilder.ToString());

                    using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                    {
                        dataAgent.ExecuteNonQuery(deleteQueryRadio);
                    }
                }

                // This only runs when rows were actually removed.
                ShrinkLogFile();
            }
        }

        /// <summary>
        /// Insert a log record into the database,
        /// </summary>
        /// <param name="logRecord">The log record to write</param>
        /// <remarks>ReferenceDevice is not saved at the database</remarks>
        public override void InsertLogEventRecord(LogEventRecord logRecord)
        {
            ScriptQuery insertLogRecordMainQuery;
            List<ScriptQuery> logQueries = new List<ScriptQuery>();

            // The main insert and the Log_Data insert go in one list. @ID is declared in the first
            // script and SCOPE_IDENTITY() in the second one reads the Log_Record identity. This
            // depends on both scripts running in the same batch scope, so they must stay together
            // and in this order.
            if (logRecord.IsContainsLogData)
            {
                insertLogRecordMainQuery = new ScriptQuery(
                    "DECLARE @ID bigint; " +
                    "INSERT INTO Log_Record (LevelType,Message,KeyWordTag,Owner,LogTime) VALUES (@levelType,@message,@keywordTag,@owner,@logTime);");
                insertLogRecordMainQuery.AddParameter("levelType", (int)logRecord.LevelType);
                insertLogRecordMainQuery.AddParameter("keywordTag", (int)logRecord.KeywordTag);
                insertLogRecordMainQuery.AddParameter("message", logRecord.Message);
                insertLogRecordMainQuery.AddParameter("owner", logRecord.Owner);
                insertLogRecordMainQuery.AddParameter("logTime", logRecord.LogEventRecordTime);
                logQueries.Add(insertLogRecordMainQuery);

                // Insert a new logData record
                ScriptQuery insertLogDataQuery = new ScriptQuery(
                    "SET @ID = SCOPE_IDENTITY(); " +
                    "INSERT INTO Log_Data VALUES (@ID,@traceData,@systemInfo,@exceptionType,@exceptionData);");
                insertLogDataQuery.AddParameter("traceData", logRecord.TraceData);
                insertLogDataQuery.AddParameter("systemInfo", logRecord.SystemInformation);
                insertLogDataQuery.AddParameter("exceptionData", logRecord.ExceptionData);
                insertLogDataQuery.AddParameter("exceptionType", logRecord.ExceptionType);

                logQueries.Add(insertLogDataQuery);
            }
            else
            {
                // Records without log data write only Log_Record, so the Log_Data columns read
                // back as NULL through the left join.
                insertLogRecordMainQuery = new ScriptQuery(
                    "INSERT INTO Log_Record (LevelType,Message,KeyWordTag,Owner,LogTime) VALUES (@levelType,@message,@tag,@owner,@logTime);");
                insertLogRecordMainQuery.AddParameter("levelType", (int)logRecord.LevelType);
                insertLogRecordMainQuery.AddParameter("tag", (int)logRecord.KeywordTag);
                insertLogRecordMainQuery.AddParameter("message", logRecord.Message);
                insertLogRecordMainQuery.AddParameter("owner", logRecord.Owner);
                insertLogRecordMainQuery.AddParameter("logTime", logRecord.LogEventRecordTime);

                logQueries.Add(insertLogRecordMainQuery);
            }

            // The counter is raised before the call and lowered after it. If ExecuteNonQuery
            // throws, the decrement is skipped.
            _connectionCounter += 1; // this call made from different component and therefore we have to inc.
            // Insert a new event row
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(logQueries);
            }

            _connectionCounter -= 1;
        }

        /// <summary>
        /// Gets log event records from database.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="LogEventRecord.Owner"/> which the log belongs to or null for records of all owners.
        /// If the owner is non null ,the system log records will also be retrieved.
        /// </param>
        /// <param name="logEventEnum">
        /// The log level enum. Log records with higher log level will also be retrieved.
        /// </param>
        /// <param name="startTime">
        /// Start time in ticks of the time range for log records.
        /// </param>
        /// <param name="endTime">
        /// End time in ticks of the time range for log records.
        /// </param>
        /// <param name="maxNumLogs">Maximum number of log records to retrieve.</param>
        /// <returns>The log records.</returns>
        public override List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs)
        {
            // For example, maxNumLogs 50 gives "TOP 50". The value is an int, so only a number is
            // put into the SQL text.
            string topLogRecordsString = "TOP " + maxNumLogs.ToString();

              SelectQuery selectQueryMainDB = new SelectQuery();
            if (String.IsNullOrEmpty(owner))
            {
                // Select top n log records
                // regardless to time, and regardless to owner

                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    selectQueryMainDB = new SelectQuery(
                        "SELECT " + topLogRecordsString + " LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE LevelType >= @logEvType;");
                    
                    // The level filter uses >=, so asking for one level also returns every level
                    // with a higher numeric value.
                    selectQueryMainDB.AddParameter("logEvType", (int)logEventEnum);
                }
                else
                {
                    selectQueryMainDB = new SelectQuery(
                        "SELECT " + topLogRecordsString + " LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE LevelType >= @logEvType AND LogTime BETWEEN @startTime AND @endTime;");

                    selectQueryMainDB.AddParameter("logEvType", (int)logEventEnum);
                    selectQueryMainDB.AddParameter("startTime", startTime);
                    selectQueryMainDB.AddParameter("endTime", endTime);
                }
            }
            else
            {
                string whereOwner;
                // Asking for the system owner returns only system records. Any other owner gets
                // its own records plus the system records. The owner itself is always passed as a
                // parameter.
                if (owner.CompareTo(LogEventRecord.SYSTEM_LOG_RECORD) == 0)
                {
                    whereOwner = "Owner = '" + LogEventRecord.SYSTEM_LOG_RECORD + "'";
                }
                else
                {
                    whereOwner = "(Owner = " + "@owner" + " OR Owner = '" + LogEventRecord.SYSTEM_LOG_RECORD + "')";
                }


                // Select top n log records
                // from the given owner.
                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    selectQueryMainDB = new SelectQuery(
                        "SELECT " + topLogRecordsString + " LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + whereOwner + " AND LevelType >= @logEvType;");

                    // The "owner" parameter is added even when whereOwner does not reference
                    // @owner. The unused parameter is harmless to the query.
                    selectQueryMainDB.AddParameter("owner", owner);
                    selectQueryMainDB.AddParameter("logEvType", (int)logEventEnum);
                }
                else
                {
                    selectQueryMainDB = new SelectQuery(
                        "SELECT " + topLogRecordsString + " LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + whereOwner + " AND LevelType >= @logEvType AND LogTime BETWEEN @startTime AND @endTime;");

                    selectQueryMainDB.AddParameter("owner", owner);
                    selectQueryMainDB.AddParameter("logEvType", (int)logEventEnum);
                    selectQueryMainDB.AddParameter("startTime", startTime);
                    selectQueryMainDB.AddParameter("endTime", endTime);
                }

            }

            List<LogEventRecord> logEventRecords = new List<LogEventRecord>();
            _connectionCounter += 1; // this call made from different component and therefore we have to inc.
            // Execute the select and build the list of logs
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQueryMainDB))
                {
                    while (reader.Read())
                    {
                            // Create a log event record with the fields
                            // LevelType , Message, KeywordTag, Owner
                            byte levelType = reader.GetByte(0);
                            // Column order follows the SELECT list. LevelType and KeyWordTag are
                            // read as bytes and LogTime as a 64-bit value. Message and Owner are
                            // read without a null check, so they are expected to be non-null.
                            string message = reader.GetString(1);
                            byte tag = reader.GetByte(2);
                            string _owner = reader.GetString(3);
                            long logTime = reader.GetInt64(4);

                            // logTime is read here and passed into the record.
                            LogEventRecord logEventRecord = new LogEventRecord((LogEventLevelEnum)levelType, message, (KeywordTagEnum)tag, _owner);
                            logEventRecord.LogEventRecordTime = logTime;

                            // Columns 5 to 8 come from Log_Data through a LEFT OUTER JOIN and are
                            // NULL when no Log_Data row exists. Any non-null one marks the record
                            // as containing log data.
                            if (!reader.IsDBNull(5))
                            {
                                logEventRecord.TraceData = reader.GetString(5);
                                logEventRecord.IsContainsLogData = true;
                            }
                            if (!reader.IsDBNull(6))
                            {
                                logEventRecord.SystemInformation = reader.GetString(6);
                                logEventRecord.IsContainsLogData = true;
                            }
                            if (!reader.IsDBNull(7))
                            {
                                logEventRecord.ExceptionType = reader.GetString(7);
                                logEventRecord.IsContainsLogData = true;
                            }
                            if (!reader.IsDBNull(8))
                            {
                                logEventRecord.ExceptionData = reader.GetString(8);
                                logEventRecord.IsContainsLogData = true;
                            }

                            // Add log event record to list
                            logEventRecords.Add(logEventRecord);
                    }
                }
            }
            _connectionCounter -= 1;

            return logEventRecords;
        }

        /// <summary>
        /// This function removes all log records and their log data.
        /// </summary>
        public override void RemoveAllEventsRecords()
        {
            // Deletes all log data and logs 
            StringBuilder stringBuilder = new StringBuilder();
            // Log_Data is deleted before Log_Record, so the data rows go before the records they
            // point to.
            stringBuilder.Append("DELETE FROM Log_Data;");
            stringBuilder.Append("DELETE FROM Log_Record;");
             ScriptQuery deleteQuery = new ScriptQuery(
                stringBuilder.ToString());

            // Execute the update
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(deleteQuery);
            }
        }

        /// <summary>
        /// Size in MB of the database.
        /// </summary>
        /// <param name="DBSizeInMegaByte">The size of database</param>
        /// <remarks>
        /// Implementation is specific for MsSQL
        /// 
        /// If the database is empty, method return -1
        /// The "size" column contains the number of 8-KB pages 
        /// allocated for the database file. same as object in TSQL "size * 8.0 / 1024"
        ///  http://msdn.microsoft.com/en-us/library/ms175876.aspx
        ///  
        /// </remarks>
        public override void GetDBSize(out Double DBSizeInMegaByte)
        {
            DBSizeInMegaByte = -1;

            // size is counted in 8-KB pages, and 128 pages make 1 MB. For example, 12800 pages
            // give 100 MB. Every file is summed, the log file included.
            SelectQuery selectQuery = new SelectQuery("SELECT cast(size / 128.0 as float) " + "FROM sys.database_files;");
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        DBSizeInMegaByte += reader.GetDouble(0);
                    }
                }
            }
        }

        /// <summary>
        /// Ascertain if DBMS limit defines the max DB file Size
        /// </summary>
        /// <remarks>
        /// SQL 2005 express edition can use more than 1GB of memory.
        /// In case that a single deletion time-range in Data-Auto-Cleanup
        /// fails due to exceeding maximum DB size - we should do dataauto cleanup check.
        /// 
        /// </remarks>
        public override bool IsNeedToUpdateDBNeedToDeleteSize()
        {
            // This always returns false, so callers never trigger the extra cleanup check from
            // here.
            return false;
        }

        /// <summary>
        /// Size in MB of the database limitation defined by the DBMS.
        /// </summary>
        /// <param name="dbSizeLimitInMegaByte">The size limit of the database, or -1 if there is none.</param>
        /// <remarks>
        /// Implementation is specific for MsSQL
        /// If cannot retrieve a DB limitation return -1.
        /// </remarks>
        public override void GetDBSizeLimit(out Double dbSizeLimitInMegaByte)
        {
            dbSizeLimitInMegaByte = -1;

            string filename = null;
            int dbMaxSizeInPages = -1;
            int dbMaxSizeInMBFromDBMS = -1; //-1 means the max size was not defined

            // The fourth column is a MB cap tied to the engine edition and product version. It is
            // -1 for editions outside (1, 4). max_size is -1 when the file has no size limit.
            const String query =
                "SELECT " +
                "type, " +
                "max_size, " +
                "physical_name, " +
                "case when serverproperty('EngineEdition') in (1, 4) then " + 
                "case " + 
                "when cast(serverproperty('ProductVersion') as nvarchar(128)) like '8.%' then 2048 " + 
                "when cast(serverproperty('ProductVersion') as nvarchar(128)) like '9.%' then 4096 " + 
                "when cast(serverproperty('ProductVersion') as nvarchar(128)) like '10.0%' then 4096 " + 
                "else 10240 end " + 
                "else -1 end " + 
                "FROM sys.database_files a";

            // databaseName is read here but not used in the query.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
            String databaseName = connectionStringBuilder.InitialCatalog;

            SelectQuery selectQuery = new SelectQuery(query);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // Type 1 is the log file and is skipped. With several data files, the last
                        // one read sets all three values.
                        if (reader.GetByte(0) != 1) //1 is a log
                        {
                            dbMaxSizeInPages = reader.GetInt32(1);
                            filename = reader.GetString(2);
                            dbMaxSizeInMBFromDBMS = reader.GetInt32(3);
                            filename = filename.ToLower();
                        }
                    }
                }
            }

            // Both settings start as "disabled" and 0 and keep those values if no stored
            // configuration is returned.
            bool enableMaxDBFileSize = false;
            Double maxMDBFileSizeInMegaByte = 0;

            //Get the DBMS memory and local memory parameters limitations
            StandardConfiguration enableMaxDBFileSizeConfig = new StandardConfiguration(StandardConfigurationEnum.RemoveDataMaxDBFileSizeEnable, FENROBEXType.BOOL);
            StandardConfiguration maxDBFileSizeMegabyteConfig = new StandardConfiguration(StandardConfigurationEnum.RemoveDataMaxAllocatedDBFileSizeMegabyte, FENROBEXType.REAL8);

            List<StandardConfiguration> setStandardConfigs = new List<StandardConfiguration>();
            setStandardConfigs.Add(enableMaxDBFileSizeConfig);
            setStandardConfigs.Add(maxDBFileSizeMegabyteConfig);

            Dictionary<ConfigurationParameterAndValue, long> configurationAndTime = GetLastConfigurationAndTime(setStandardConfigs);

            foreach (var keyValuePair in configurationAndTime)
            {
                switch ((keyValuePair.Key.ConfigurationParameter as StandardConfiguration).ParameterEnum)
                {
                    case StandardConfigurationEnum.RemoveDataMaxDBFileSizeEnable:
                        enableMaxDBFileSize = (keyValuePair.Key.ConfigurationValue as FENROBEXValue<bool>).Value;
                        break;
                    case StandardConfigurationEnum.RemoveDataMaxAllocatedDBFileSizeMegabyte:
                        maxMDBFileSizeInMegaByte = (keyValuePair.Key.ConfigurationValue as FENROBEXValue<double>).Value;
                        break;
                    default:
                        break;
                }
            }
            //end get all configuration

            if (filename == null)
            {
                dbSizeLimitInMegaByte = -1; //no db and no db size limit
                return;
            }

            //Get the SQL limitation
            if (dbMaxSizeInPages == -1) //no DB limit
            {
                if (enableMaxDBFileSize)
                {
                    if (dbMaxSizeInMBFromDBMS == -1) //no DB limit with sql express edition
                    {
                        dbSizeLimitInMegaByte = maxMDBFileSizeInMegaByte;//MB //return maximum value allowed by FENROBEX
                        return;
                    }
                    else
                    {
                        // The limit is the smaller of the configured limit and the edition cap.
                        // For example, a configured 8000 MB against a 4096 MB cap gives 4096.
                        dbSizeLimitInMegaByte = maxMDBFileSizeInMegaByte > dbMaxSizeInMBFromDBMS ? dbMaxSizeInMBFromDBMS : maxMDBFileSizeInMegaByte;//MB
                        return;
                    }
                }
                else
                {
                    if (dbMaxSizeInMBFromDBMS == -1) //no DB limit with sql express edition
                    {
                        // With the configured limit off and no edition cap, -1 reports "no limit".
                        dbSizeLimitInMegaByte = -1;//MB //no restriction
                        return;
                    }
                    else
                    {
                        dbSizeLimitInMegaByte = dbMaxSizeInMBFromDBMS;//MB
                        return;
                    }
                }
            }
            else
            {
                // For example, 12800 pages divided by 128 gives 100 MB.
                Double dbMaxSizeInMB = dbMaxSizeInPages/128.0;
                if (enableMaxDBFileSize)
                {
                    if (dbMaxSizeInMBFromDBMS == -1) //no DB limit with sql express edition
                    {
                        dbSizeLimitInMegaByte = dbMaxSizeInMB > maxMDBFileSizeInMegaByte ? maxMDBFileSizeInMegaByte : dbMaxSizeInMB;
                        return;
                    }
                    else
                    {
                        // This is the smallest of three limits: the file max size, the configured
                        // limit and the edition cap.
                        dbSizeLimitInMegaByte = dbMaxSizeInMB > maxMDBFileSizeInMegaByte ? maxMDBFileSizeInMegaByte : dbMaxSizeInMB;
                        dbSizeLimitInMegaByte = dbSizeLimitInMegaByte > dbMaxSizeInMBFromDBMS ? dbMaxSizeInMBFromDBMS : dbSizeLimitInMegaByte;
                        return;
                    }
                }
                else
                {
                    if (dbMaxSizeInMBFromDBMS == -1) //no DB limit with sql express edition
                    {
                        dbSizeLimitInMegaByte = dbMaxSizeInMB;
                        return;
                    }
                    else
                    {
                        dbSizeLimitInMegaByte = dbMaxSizeInMB > dbMaxSizeInMBFromDBMS ? dbMaxSizeInMBFromDBMS : dbMaxSizeInMB;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Size in MB of the database defined limitation.
        /// </summary>
        /// <param name="dbSizeLimitInMegaByte">The configured size limit of the database.</param>
        public override void GetDBDefinedSizeLimit(out Double dbSizeLimitInMegaByte)
        {
            // The value comes only from stored configuration. It is not compared with any DBMS
            // limit here.
            TryGetLastConfiguration<Double>(StandardConfigurationEnum.RemoveDataMaxAllocatedDBFileSizeMegabyte, out dbSizeLimitInMegaByte);
        }

        /// <summary>
        /// Size in MB from allocated space that is free in the database 
        /// </summary>
        /// <param name="freeSizeInDBInMB">The free allocated space in the database.</param>
        public override void GetFreeSizeInDB(out Double freeSizeInDBInMB)
        {
            freeSizeInDBInMB = -1;

            // Free space per file is allocated MB minus used MB, both in 8-KB pages divided by
            // 128. The results of all files are added to the starting value.
            SelectQuery selectQuery = new SelectQuery("SELECT " + "size/128.0 - CAST(FILEPROPERTY(name, 'SpaceUsed') AS float)/128.0 AS FreeSpaceMB FROM sys.database_files;");
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        freeSizeInDBInMB += reader.GetDouble(0);
                    }
                }
            }
        }

        /// <summary>
        /// Size in MB that is free disk space in the path of the current DB limitations - has no meaning in SQL Express
        /// </summary>
        /// <param name="freeDBSizeInMegaByte">The free disk space.</param>
        public override void GetDBFreeSpace(out Double freeDBSizeInMegaByte)
        {
            freeDBSizeInMegaByte = -1;

            StringBuilder sb = new StringBuilder();
            sb.Append(" DECLARE @disk_free_space TABLE (");
            sb.Append(" DriveLetter char(1) NOT NULL,");
            sb.Append(" FreeMB int NOT NULL)");
            sb.Append(" INSERT INTO @disk_free_space");
            // xp_fixeddrives returns a drive letter and its free MB. Each file is joined on the
            // first character of its path, and SUM(distinct) counts each free value only once when
            // several files share a drive.
            sb.Append(" EXEC master..xp_fixeddrives");
            sb.Append(" SELECT SUM(distinct FreeMB)");
            sb.Append(" FROM sysfiles");
            sb.Append(" INNER JOIN @disk_free_space ON SUBSTRING(filename,1,1) = DriveLetter");

            SelectQuery selectQuery = new SelectQuery(sb.ToString());
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // Only one row is expected. If several are returned, the last one wins.
                        freeDBSizeInMegaByte = reader.GetInt32(0);
                    }
                }
            }
        }
        /// <summary>
        /// Size in MB in the database.
        /// </summary>
        /// <param name="DBSizeInMegaByte">The size of the database.</param>
        /// <param name="freeDBSizeInMegaByte">The free disk space.</param>
        /// <remarks>
        /// Implementation is specific for MsSQL
        /// If the database is empty, the sizes are -1.
        ///
        /// </remarks>
        public override void GetDBSizeAndLimitation(out Double DBSizeInMegaByte, out Double freeDBSizeInMegaByte)
        {
            DBSizeInMegaByte = -1;
            freeDBSizeInMegaByte = -1;

            //Get size in MB of the database
            StringBuilder sb = new StringBuilder();
            sb.Append(@"SELECT name AS FileName,");
            sb.Append(@" CASE WHEN groupid = 0 THEN 'LOG' ");
            sb.Append(@"ELSE 'DATA' END AS FileType,");
            // Sizes are converted to BIGINT before multiplying by 8192 bytes per page, so large
            // files do not overflow int.
            sb.Append(@"convert(BIGINT,size)* 8192  AS Size_Bytes,");
            sb.Append(@"CASE WHEN maxsize=-1 THEN NULL");
            sb.Append(@" ELSE convert(BIGINT, maxsize)* 8192 END AS MaxSize_Bytes,");
            // The 0x100000 status bit marks percent growth. In that case growth is a percentage,
            // not pages.
            sb.Append(@"CASE WHEN status & 0x100000 = 0 THEN convert(BIGINT,growth)* 8192");
            sb.Append(@" ELSE growth END AS Growth_Bytes,");
            sb.Append(@" CASE WHEN status & 0x100000 = 0 THEN 'Bytes'");
            sb.Append(@" ELSE 'Percent' END AS GrowthType");
            sb.Append(@" FROM dbo.sysfiles");

            // enableMaxDBFileSize is read from configuration but does not affect the sizes
            // returned here.
            bool enableMaxDBFileSize = false;

            //Get the DBMS memory and local memory parameters limitations
            StandardConfiguration enableMaxDBFileSizeConfig = new StandardConfiguration(StandardConfigurationEnum.RemoveDataMaxDBFileSizeEnable, FENROBEXType.BOOL);
            StandardConfiguration maxDBFileSizeMegabyteConfig = new StandardConfiguration(StandardConfigurationEnum.RemoveDataMaxAllocatedDBFileSizeMegabyte, FENROBEXType.REAL8);

            List<StandardConfiguration> setStandardConfigs = new List<StandardConfiguration>();
            setStandardConfigs.Add(enableMaxDBFileSizeConfig);
            setStandardConfigs.Add(maxDBFileSizeMegabyteConfig);

            Dictionary<ConfigurationParameterAndValue, long> configurationAndTime = GetLastConfigurationAndTime(setStandardConfigs);

            foreach (var keyValuePair in configurationAndTime)
            {
                switch ((keyValuePair.Key.ConfigurationParameter as StandardConfiguration).ParameterEnum)
                {
                    case StandardConfigurationEnum.RemoveDataMaxDBFileSizeEnable:
                        enableMaxDBFileSize = (keyValuePair.Key.ConfigurationValue as FENROBEXValue<bool>).Value;
                        break;
                    default:
                        break;
                }
            }
            //end get all configuration

            SelectQuery selectQuery = new SelectQuery(sb.ToString());
            //Get the free disk space in DB frame
            StringBuilder sb2 = new StringBuilder();
            sb2.Append(" DECLARE @disk_free_space TABLE (");
            sb2.Append(" DriveLetter char(1) NOT NULL,");
            sb2.Append(" FreeMB int NOT NULL)");
            sb2.Append(" INSERT INTO @disk_free_space");
            sb2.Append(" EXEC master..xp_fixeddrives");
            sb2.Append(" SELECT SUM(distinct FreeMB)");
            sb2.Append(" FROM sysfiles");
            sb2.Append(" INNER JOIN @disk_free_space ON SUBSTRING(filename,1,1) = DriveLetter");

            SelectQuery selectQuery2 = new SelectQuery(sb2.ToString());

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // Bytes are converted to MB. For example, 104857600 bytes become 100 MB.
                        // Every file is summed, data and log alike.
                        DBSizeInMegaByte += reader.GetInt64(2) / (1024.0 * 1024);
                    }
                }

                // Both readers use one open connection, one after the other. The first reader is
                // disposed before the second starts.
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery2))
                {
                    while (reader.Read())
                    {
                        freeDBSizeInMegaByte = reader.GetInt32(0);
                    }
                }
            }
        }

        #endregion

    }
}
