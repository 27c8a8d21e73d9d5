/*
 * Implements the SQLite side of event removal, diagnostic-log storage and database-size queries on
 * the shared partial component DAL. Every event-removal method follows the same sequence of
 * scripts. It recreates a temporary TimeIDTableTEMP, fills it with the IDs chosen by that method's
 * filter, then deletes those IDs from the specific event table and from Ev_Events, and finally
 * drops the temp table. Log methods write and read the Log_Record table, with optional detail rows
 * in Log_Data keyed by the same ID. The size methods combine the database file length, free drive
 * space, SQLite page statistics and the stored LimitSizeDB/LimitSize configuration values.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Log;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Data.Common;
using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using System.IO;
using FENROBEX.Data.Events.Enums;
using System.Text;
using TelroLor;
using System.Data.SQLite;
using System.Linq;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Takes no time range: it removes every PQ event whose IDSet is negative, together with
        /// its matching Ev_Events row.
        /// </summary>
        public override void RemoveAllSingleAggPQEventsInTimeRange()
        {
            ScriptQuery sc;
            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();

            // Dropping any leftover table first lets CREATE TEMP TABLE succeed even if an earlier
            // run stopped before its final DROP. SQLite temp tables are visible only to the
            // connection that created them, so all three scripts go to one data agent.
            ScriptQuery dropQuery = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ");
            scriptListToExecute.Add(dropQuery);

            //Fill TimeIDTableTEMP with the IDs of the events that have a negative IDSet
            sc = new ScriptQuery(
                "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE IDSet < 0;");
            scriptListToExecute.Add(sc);

            //Delete all the Event records means to delete the records with the IDs that we fetched earlier from TimeIDTableTEMP
            sc = new ScriptQuery(
                "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                "DROP TABLE TimeIDTableTEMP;");
            // Ev_PQEvents and Ev_Events rows share the same ID, so one ID list removes both. The
            // PQ row is deleted before the Ev_Events row.
            scriptListToExecute.Add(sc);

            _connectionCounter++;
            // A fresh agent is built from ConnectionString rather than through GetDataAgent(), and
            // the whole script list is run in one call.
            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.ExecuteNonQuery(scriptListToExecute);
            }
        }

        /// <summary>
        /// The PQ removal always runs; system events are removed only on request. Each step builds
        /// and runs its own data agent.
        /// </summary>
        public override void RemoveAllEventsInTimeRange(long startTimeTicks, long endTimeTicks,
                                                        bool isDeleteSystemEvents, bool isDeleteOverlapEvents)
        {
            // With the flag set, events that only partly overlap the range are removed as well as
            // those fully inside it.
            RemoveAllPQEventsInTimeRange(startTimeTicks, endTimeTicks, isDeleteOverlapEvents); //Delete all the Event records that matches the startTime/endTime

            if (isDeleteSystemEvents)
            {
                RemoveAllSystemEventsInTimeRange(startTimeTicks, endTimeTicks);
            }
        }

        /// <summary>
        /// Removes PQ events of every configuration in the tick range, plus their Ev_Events rows,
        /// using the shared temp-table sequence.
        /// </summary>
        public override void RemoveAllPQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents)
        {
            ScriptQuery sc;
            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();


            string updateQueryText = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            ScriptQuery dropQuery = new ScriptQuery(updateQueryText);
            scriptListToExecute.Add(dropQuery);


            //Fill TimeIDTableTEMP with the time IDs that matches the startTime/endTime
            if (isDeleteOverlapEvents)
            {
                // Overlap test: an event [StartTime, EndTime] is taken when it begins before the
                // range ends and ends after the range starts. For the range 100..200, an event
                // 150..250 matches here, since 200 > 150 and 100 < 250.
                updateQueryText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE @endTime > StartTime AND @startTime < EndTime;";
            }
            else
            {
                // Containment test with inclusive bounds. The same range 100..200 with event
                // 150..250 fails because 200 >= 250 is false. Event 100..200 matches.
                updateQueryText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE @startTime <= StartTime AND @endTime >= EndTime;";
            }

            sc = new ScriptQuery(updateQueryText);
            // Both branches use the same two named parameters, so they are added once after the
            // text is chosen.
            sc.AddParameter("startTime", startTimeTicks);
            sc.AddParameter("endTime", endTimeTicks);

            scriptListToExecute.Add(sc);

            //Delete all the Event records means to delete the records with the IDs that we fetched earlier from TimeIDTableTEMP

            updateQueryText = "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            // The statements are appended into one script so they run in order after the fill. The
            // temp table is dropped only after both deletes have read it.
            updateQueryText += "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            updateQueryText += "DROP TABLE TimeIDTableTEMP;";

            sc = new ScriptQuery(updateQueryText);
            scriptListToExecute.Add(sc);

            _connectionCounter++;
            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.ExecuteNonQuery(scriptListToExecute);
            }
        }

        /// <summary>
        /// Same as RemoveAllPQEventsInTimeRange, but only for events whose Event_Configuration_ID
        /// is in the given list.
        /// </summary>
        public override void RemovePQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents, List<uint> eventConfigIDList)
        {
            // An empty list deletes nothing. Returning here also avoids an empty "IN ()" clause
            // and calling Remove with index -1 below.
            if (eventConfigIDList.Count == 0)
            {
                return;
            }

            ScriptQuery sc;
            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();

            //Generate list of event IDs to delete - in braces (for example: (2,55,142,155))
            StringBuilder bld = new StringBuilder();
            foreach (uint eventConfigurationID in eventConfigIDList)
            {
                // For the list [2, 55, 142] the builder holds "2,55,142," before the trailing
                // comma is removed.
                bld.Append(eventConfigurationID).Append(",");
            }
            // Drops the last character, the trailing comma, giving "2,55,142". The IDs are uints,
            // so the text that is spliced into the SQL holds only digits and commas.
            String eventIDList = bld.ToString().Remove(bld.Length - 1);

            string updateQueryText = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            ScriptQuery dropQuery = new ScriptQuery(updateQueryText);
            scriptListToExecute.Add(dropQuery);


            //Fill TimeIDTableTEMP with the time IDs that matches the startTime/endTime
            if (isDeleteOverlapEvents)
            {
                // Overlap filter as in RemoveAllPQEventsInTimeRange, narrowed to the listed
                // configuration IDs. The times stay bound parameters while the ID list is inlined.
                updateQueryText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE @endTime > StartTime AND @startTime < EndTime"
                    + " AND Event_Configuration_ID IN (" + eventIDList + ");";
            }
            else
            {
                // Containment filter (event fully inside [startTime, endTime]) narrowed to the
                // listed configuration IDs.
                updateQueryText = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE @startTime <= StartTime AND @endTime >= EndTime"
                    + " AND Event_Configuration_ID IN (" + eventIDList + ");";
            }

            sc = new ScriptQuery(updateQueryText);
            sc.AddParameter("startTime", startTimeTicks);
            sc.AddParameter("endTime", endTimeTicks);

            scriptListToExecute.Add(sc);

            //Delete all the Event records means to delete the records with the IDs that we fetched earlier from TimeIDTableTEMP

            updateQueryText = "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            updateQueryText += "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            updateQueryText += "DROP TABLE TimeIDTableTEMP;";

            sc = new ScriptQuery(updateQueryText);
            scriptListToExecute.Add(sc);

            _connectionCounter++;
            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.ExecuteNonQuery(scriptListToExecute);
            }
        }

        /// <summary>
        /// Selects system events by start time only, in the half-open range [startTime, endTime).
        /// An event starting exactly at endTime is kept. EndTime is not tested.
        /// </summary>
        public override void RemoveAllSystemEventsInTimeRange(long startTimeTicks, long endTimeTicks)
        {
            ScriptQuery sc;
            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();

            ScriptQuery dropQuery = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ");
            scriptListToExecute.Add(dropQuery);

            //Fill TimeIDTableTEMP with the time IDs that matches the startTime/endTime
            sc = new ScriptQuery(
                "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_SystemEvents WHERE @startTime <= StartTime AND StartTime < @endTime;");
            sc.AddParameter("startTime", startTimeTicks);
            sc.AddParameter("endTime", endTimeTicks);
            scriptListToExecute.Add(sc);

            //Delete all the Event records means to delete the records with the IDs that we fetched earlier from TimeIDTableTEMP
            sc = new ScriptQuery(
                "DELETE FROM Ev_SystemEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                "DROP TABLE TimeIDTableTEMP;");
            scriptListToExecute.Add(sc);

            _connectionCounter++;
            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.ExecuteNonQuery(scriptListToExecute);
            }
        }


        /// <summary>
        /// Trims the system-event table when it holds more than maxRecordsInTable rows. It removes
        /// the excess plus safeMargin extra rows, so the next call is not triggered by a single new
        /// row.
        /// </summary>
        public override void RemoveSystemEventRecordsAboveThreshold(int maxRecordsInTable, int safeMargin)
        {
            SelectQuery sq = new SelectQuery(
                "SELECT COUNT(*) FROM Ev_SystemEvents");
            int numRows = 0;

            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.OpenConnection();
                // COUNT(*) always returns one row. numRows stays 0 only if the read fails to yield
                // it.
                using (DbDataReader dr = da.ExecuteReader(sq))
                {
                    if (dr.Read())
                    {
                        numRows = dr.GetInt32(0);
                    }
                }
            }

            // Example: 1200 rows with a maximum of 1000 gives 200. With safeMargin 50, the LIMIT
            // below becomes 250. At or below the maximum the value is zero or negative, and no
            // script runs.
            int rowsToRemoveFromSystem = numRows - maxRecordsInTable;

            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();

            if (0 < rowsToRemoveFromSystem)
            {
                ScriptQuery dropQuery = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ");
                scriptListToExecute.Add(dropQuery);

                //Fill TimeIDTableTEMP with the IDs of the oldest system events
                ScriptQuery sc = new ScriptQuery(
                    String.Format("INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM {0} ORDER BY ID LIMIT {1};",
                    SYSTEM_EVENT_TABLE, (rowsToRemoveFromSystem + safeMargin)));
                scriptListToExecute.Add(sc);

                //Delete all the Event records means to delete the records with the IDs that we fetched earlier from TimeIDTableTEMP
                sc = new ScriptQuery(
                    "DELETE FROM Ev_SystemEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                    "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                    "DROP TABLE TimeIDTableTEMP;");
                scriptListToExecute.Add(sc);


                using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
                {
                    da.ExecuteNonQuery(scriptListToExecute);
                }
            }
        }

        /// <summary>
        /// Writes one log entry. When the record carries detail data, a Log_Data row is added in
        /// the same script list.
        /// </summary>
        public override void InsertLogEventRecord(LogEventRecord logRecord)
        {
            ScriptQuery sc;
            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();

            //Insert
            if (logRecord.IsContainsLogData)
            {
                //Insert Record
                sc = new ScriptQuery(
                    "INSERT INTO Log_Record (LevelType,Message,KeyWordTag,Owner,LogTime) VALUES (@levelType,@message,@keywordTag,@owner,@logTime);");
                sc.AddParameter("levelType", (int)logRecord.LevelType);
                sc.AddParameter("keywordTag", (int)logRecord.KeywordTag);
                sc.AddParameter("message", logRecord.Message);
                sc.AddParameter("owner", logRecord.Owner);
                sc.AddParameter("logTime", logRecord.LogEventRecordTime);
                scriptListToExecute.Add(sc);

                //Insert Data
                sc = new ScriptQuery(
                    "INSERT INTO Log_Data VALUES (last_insert_rowid(),@traceData,@systemInfo,@exceptionType,@exceptionData);");
                sc.AddParameter("traceData", logRecord.TraceData);
                sc.AddParameter("systemInfo", logRecord.SystemInformation);
                sc.AddParameter("exceptionData", logRecord.ExceptionData);
                sc.AddParameter("exceptionType", logRecord.ExceptionType);
                scriptListToExecute.Add(sc);
            }
            else
            {
                //Insert Record
                sc = new ScriptQuery(
                    "INSERT INTO Log_Record (LevelType,Message,KeyWordTag,Owner,LogTime) VALUES (@levelType,@message,@tag,@owner,@logTime);");
                sc.AddParameter("levelType", (int)logRecord.LevelType);
                sc.AddParameter("tag", (int)logRecord.KeywordTag);
                sc.AddParameter("message", logRecord.Message);
                sc.AddParameter("owner", logRecord.Owner);
                sc.AddParameter("logTime", logRecord.LogEventRecordTime);
                scriptListToExecute.Add(sc);
            }

            _connectionCounter++;
            // Unlike the removal methods, this goes through GetDataAgent() instead of building an
            // SQLiteDataAgent.
            using (DataAgent da = GetDataAgent())
            {
                da.ExecuteNonQuery(scriptListToExecute);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Returns log entries at or above the given level. The filters are built from four cases:
        /// with or without an owner, and with or without a time range.
        /// </summary>
        public override List<LogEventRecord> GetLogEventRecords(
            String owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs)
        {
            // Limit remarks
            String maxNumRecordsParamStr = " LIMIT " + maxNumLogs.ToString();

            // Select str
            var selectQuery = new SelectQuery();
            SelectQuery selectQueryTime;
            // A null or empty owner applies no owner filter, so entries of every owner are
            // returned.
            if (string.IsNullOrEmpty(owner))
            {

                // Both bounds equal to the PQZDateTime minimum and maximum ticks mean "no time
                // range", so the LogTime clause is left out entirely.
                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    //If there is no parameter with end-time and start-end range because
                    //the default input is MinValue and MaxValue for the start and end
                    selectQueryTime = new SelectQuery("SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                        " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID" +
                        " WHERE LevelType >= @logEvType " + maxNumRecordsParamStr);
                    selectQueryTime.AddParameter("logEvType", (int)logEventEnum);
                }
                else
                {
                    // BETWEEN is inclusive at both ends, so entries logged exactly at startTime or
                    // endTime are included.
                    selectQueryTime = new SelectQuery("SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                        " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID" +
                        " WHERE LevelType >= @logEvType AND LogTime BETWEEN @startTime AND @endTime " + maxNumRecordsParamStr);
                    selectQueryTime.AddParameter("logEvType", (int)logEventEnum);
                    selectQueryTime.AddParameter("startTime", startTime);
                    selectQueryTime.AddParameter("endTime", endTime);
                }

            }
            else
            {
                string ownerStr;
                // The owner "system" sees only system entries. Any other owner sees its own
                // entries plus the system entries.
                if (owner.CompareTo("system") == 0)
                {
                    ownerStr = "Owner = 'system'";
                } else
                {
                    ownerStr = "(Owner = @owner OR Owner = 'system')";
                }


                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    //If there is no parameter with end-time and start-end range because
                    //the default input is MinValue and MaxValue for the start and end
                    selectQueryTime = new SelectQuery("SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                        " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID" +
                        " WHERE " + ownerStr + " AND LevelType >= @logEvType " + maxNumRecordsParamStr);
                    // The owner parameter is always bound, although the "system" filter text has
                    // no @owner placeholder.
                    selectQueryTime.AddParameter("owner", owner);
                    selectQueryTime.AddParameter("logEvType", (int)logEventEnum);
                }
                else
                {
                    selectQueryTime = new SelectQuery("SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                        " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID" +
                        " WHERE " + ownerStr + " AND LevelType >= @logEvType AND LogTime BETWEEN @startTime AND @endTime " + maxNumRecordsParamStr);
                    selectQueryTime.AddParameter("owner", owner);
                    selectQueryTime.AddParameter("logEvType", (int)logEventEnum);
                    selectQueryTime.AddParameter("startTime", startTime);
                    selectQueryTime.AddParameter("endTime", endTime);
                }
            }

            List<LogEventRecord> eventsList = new List<LogEventRecord>();

            _connectionCounter++;
            using (DataAgent da = GetDataAgent())
            {
                da.OpenConnection();
                using (DbDataReader dr = da.ExecuteReader(selectQueryTime))
                {
                    // Column indexes follow the SELECT list: 0 level, 1 message, 2 tag, 3 owner, 4
                    // time, 5 to 8 the Log_Data fields.
                    while (dr.Read())
                    {
                        // The level and keyword tag are read as bytes and cast back to their
                        // enums. The stored integers must fit in 0..255.
                        byte logEventLevelType = dr.GetByte(0);
                        String message = dr.GetString(1);
                        byte keyWordTag = dr.GetByte(2);
                        String ownerFetch = dr.GetString(3);
                        LogEventRecord logEventRecord = new LogEventRecord((LogEventLevelEnum)logEventLevelType, message, (KeywordTagEnum)keyWordTag, ownerFetch);
                        logEventRecord.LogEventRecordTime = dr.GetInt64(4);
                        // Because of the LEFT OUTER JOIN, entries without a Log_Data row return
                        // NULL in columns 5 to 8. IsContainsLogData becomes true if any one of
                        // them is non-null, mirroring the two-row insert.
                        if (!dr.IsDBNull(5))
                        {
                            logEventRecord.TraceData = dr.GetString(5);
                            logEventRecord.IsContainsLogData = true;
                        }
                        if (!dr.IsDBNull(6))
                        {
                            logEventRecord.SystemInformation = dr.GetString(6);
                            logEventRecord.IsContainsLogData = true;
                        }
                        if (!dr.IsDBNull(7))
                        {
                            logEventRecord.ExceptionType = dr.GetString(7);
                            logEventRecord.IsContainsLogData = true;
                        }
                        if (!dr.IsDBNull(8))
                        {
                            logEventRecord.ExceptionData = dr.GetString(8);
                            logEventRecord.IsContainsLogData = true;
                        }
                        eventsList.Add(logEventRecord);
                    }
                }
                _connectionCounter--;
            }

            return eventsList;
        }

       

        /// <summary>
        /// Clears the whole log. Log_Data is emptied before Log_Record, so no detail row is left
        /// without its record.
        /// </summary>
        public override void RemoveAllEventsRecords()
        {
            ScriptQuery sc;
            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();

            sc = new ScriptQuery("DELETE FROM Log_Data");
            scriptListToExecute.Add(sc);
            sc = new ScriptQuery("DELETE FROM Log_Record");
            scriptListToExecute.Add(sc);

            _connectionCounter++;
            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.ExecuteNonQuery(scriptListToExecute);
            }
            _connectionCounter--;
        }


        /// <summary>
        /// Reports the database file size in MB, taken from the file path in the connection string.
        /// For example, 52428800 bytes / 1048576 gives 50.0.
        /// </summary>
        public override void GetDBSize(out double DBSizeInMegaByte)
        {
            DBSizeInMegaByte = -1;
             
            SQLiteConnectionStringBuilder stringBuilder = new SQLiteConnectionStringBuilder(ConnectionString);
            string dbPath = stringBuilder.DataSource;
            FileInfo fileInfo = new FileInfo(dbPath);
            // The divisor is a double, so the division is floating point and keeps fractional
            // megabytes.
            DBSizeInMegaByte = fileInfo.Length / (1024.0 * 1024);
        }

        /// <summary>
        /// Always returns false in this SQLite implementation.
        /// </summary>
        public override Boolean IsNeedToUpdateDBNeedToDeleteSize()
        {
            return false;
        }

        /// <summary>
        /// Returns the enforced size limit in MB, or -1 when limiting is switched off. The -1 stays
        /// in place when LimitSizeDB is false or absent.
        /// </summary>
        public override void GetDBSizeLimit(out double dbSizeLimitInMegaByte)
        {
            dbSizeLimitInMegaByte = -1;
            bool limitSizeDB = false;
            Double limitSize = 0;
            bool limitSizeDBHasChanged = false;
            bool limitSizeHasChanged = false;

            StandardConfiguration configLimitSizeDB = new StandardConfiguration(StandardConfigurationEnum.LimitSizeDB, FENROBEXType.BOOL);
            StandardConfiguration configLimitSize = new StandardConfiguration(StandardConfigurationEnum.LimitSize, FENROBEXType.REAL8);
            // Each returned pair holds a configuration value and its time. A time of 0 is taken to
            // mean the value was never set, so the default-enabling step below runs.
            var lastConfigurations = GetLastConfigurationAndTime(new List<StandardConfiguration> { configLimitSizeDB, configLimitSize });
            foreach (KeyValuePair<ConfigurationParameterAndValue, long> confAndTime in lastConfigurations)
            {
                switch ((confAndTime.Key.ConfigurationParameter as StandardConfiguration).ParameterEnum)
                {
                    case StandardConfigurationEnum.LimitSizeDB:
                        // The value is cast with "as" to FENROBEXValue<Boolean>, so the stored
                        // type must match, or reading .Value fails.
                        limitSizeDB = (confAndTime.Key.ConfigurationValue as FENROBEXValue<Boolean>).Value;
                        if (confAndTime.Value == 0)
                        {
                            limitSizeDBHasChanged = false;
                        }
                        else
                        {
                            limitSizeDBHasChanged = true;
                        }
                        break;
                    case StandardConfigurationEnum.LimitSize:
                        limitSize = (confAndTime.Key.ConfigurationValue as FENROBEXValue<Double>).Value;
                        if (confAndTime.Value == 0)
                        {
                            limitSizeHasChanged = false;
                        }
                        else
                        {
                            limitSizeHasChanged = true;
                        }
                        break;
                }
            }
            // LimitSize is returned only when LimitSizeDB is enabled. Otherwise the result remains
            // -1 even if a size is stored.
            if (limitSizeDB)
            {
                dbSizeLimitInMegaByte = limitSize;
            }
            // When neither setting has ever been written, a database whose stored server version
            // is above LIMIT_DB_FROM_VERSION gets limiting turned on. Its limit is set to 10000
            // MB, both values are saved, and 10000 is returned.
            if (!limitSizeDBHasChanged && !limitSizeHasChanged)
            {
                StandardConfiguration configServerVersion = new StandardConfiguration(StandardConfigurationEnum.STD_SERVER_VERSION, FENROBEXType.STRING);
                var lastValues = GetConfigurationByTime(configServerVersion, 0, 1);
                if (0 < lastValues.Count)
                {
                    // The stored version string is parsed by System.Version and compared component
                    // by component, not as text. The string must be in a parsable form.
                    var databaseVersion = new Version((lastValues.First().Value as FENROBEXValue<string>).Value);
                    if (LIMIT_DB_FROM_VERSION < databaseVersion)
                    {
                        bool success;
                        SetConfiguration(configLimitSizeDB, new  FENROBEXValue<Boolean>(true, FENROBEXType.BOOL), out success);
                        SetConfiguration(configLimitSize, new  FENROBEXValue<Double>(10000d, FENROBEXType.REAL8), out success);
                        dbSizeLimitInMegaByte = 10000d;
                    }
                }
            }
        }

        /// <summary>
        /// Like GetDBSizeLimit, but returns the stored LimitSize whether or not limiting is
        /// enabled. With nothing stored and a qualifying version it writes and returns only the
        /// 10000 MB default.
        /// </summary>
        public override void GetDBDefinedSizeLimit(out double dbSizeLimitInMegaByte)
        {
            dbSizeLimitInMegaByte = -1;
            bool limitSizeHasChanged = false;

            StandardConfiguration configLimitSize = new StandardConfiguration(StandardConfigurationEnum.LimitSize, FENROBEXType.REAL8);
            var lastConfigurations = GetLastConfigurationAndTime(new List<StandardConfiguration> { configLimitSize });
            foreach (KeyValuePair<ConfigurationParameterAndValue, long> confAndTime in lastConfigurations)
            {
                switch ((confAndTime.Key.ConfigurationParameter as StandardConfiguration).ParameterEnum)
                {
                    case StandardConfigurationEnum.LimitSize:
                        dbSizeLimitInMegaByte = (confAndTime.Key.ConfigurationValue as FENROBEXValue<Double>).Value;
                        if (confAndTime.Value == 0)
                        {
                            limitSizeHasChanged = false;
                        }
                        else
                        {
                            limitSizeHasChanged = true;
                        }
                        break;
                }
            }
            if (!limitSizeHasChanged)
            {
                StandardConfiguration configServerVersion = new StandardConfiguration(StandardConfigurationEnum.STD_SERVER_VERSION, FENROBEXType.STRING);
                var lastValues = GetConfigurationByTime(configServerVersion, 0, 1);
                if (0 < lastValues.Count)
                {
                    var databaseVersion = new Version((lastValues.First().Value as FENROBEXValue<string>).Value);
                    if (LIMIT_DB_FROM_VERSION < databaseVersion)
                    {
                        bool success;
                        SetConfiguration(configLimitSize, new  FENROBEXValue<Double>(10000d, FENROBEXType.REAL8), out success);
                        dbSizeLimitInMegaByte = 10000d;
                    }
                }
            }
        }


        /// <summary>
        /// Computes the space inside the database file that is held by free pages: freelist_count
        /// times page_size. For example, 256 free pages of 4096 bytes give 1048576 bytes, which is
        /// 1.0 MB.
        /// </summary>
        public override void GetFreeSizeInDB(out double freeSizeInDBInMB)
        {
            freeSizeInDBInMB = -1;

            String strCustomerData= "PRAGMA freelist_count;";
            String strPageSizewww = "PRAGMA page_size;";

            double customerData = 0;
            double pageSize = 0;

            SelectQuery sqLimitedCustomerData = new SelectQuery(strCustomerData);
            SelectQuery sqLimitedPageSizewww = new SelectQuery(strPageSizewww);

            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.OpenConnection();
                using (DbDataReader drLimitedCustomerDataSampleVoltage = da.ExecuteReader(sqLimitedCustomerData))
                {
                    while (drLimitedCustomerDataSampleVoltage.Read())
                    {
                        customerData = drLimitedCustomerDataSampleVoltage.GetDouble(0);
                    }
                }
                using (DbDataReader drLimitedPageSize = da.ExecuteReader(sqLimitedPageSizewww))
                {
                    while (drLimitedPageSize.Read())
                    {
                        pageSize = drLimitedPageSize.GetDouble(0);
                    }
                }
            }
            freeSizeInDBInMB = customerData * pageSize / (1024 * 1024);
        }


        /// <summary>
        /// Returns the free space of the drive that holds the database file, in MB, or -1 when no
        /// drive matches.
        /// </summary>
        public override void GetDBFreeSpace(out double freeDBSizeInMegaByte)
        {
            freeDBSizeInMegaByte = -1;

            SQLiteConnectionStringBuilder stringBuilder = new SQLiteConnectionStringBuilder(ConnectionString);
            string dbPath = stringBuilder.DataSource;
            // The first three characters form a drive root such as "C:\", which matches
            // DriveInfo.Name. Substring requires the data source path to be at least three
            // characters long.
            string dbDrive = dbPath.Substring(0, 3);
            //Case: IP instead of drive (.\\)
            if (dbDrive.StartsWith("\\"))
            {
                freeDBSizeInMegaByte = 0;
                return;
            }
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {
                if (d.Name == dbDrive)
                {
                    // TotalFreeSpace counts all free bytes on the drive, not only those available
                    // to the current user.
                    freeDBSizeInMegaByte = d.TotalFreeSpace / (1024.0 * 1024);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Combines GetDBSize and GetDBFreeSpace in one call: it returns the file size and the free
        /// space of its drive in MB.
        /// </summary>
        public override void GetDBSizeAndLimitation(out double DBSizeInMegaByte, out double freeDBSizeInMegaByte)
        {
            DBSizeInMegaByte = -1;
            freeDBSizeInMegaByte = -1;

            SQLiteConnectionStringBuilder stringBuilder = new SQLiteConnectionStringBuilder(ConnectionString);
            string dbPath = stringBuilder.DataSource;
            FileInfo fileInfo = new FileInfo(dbPath);
            // The file length is read before the path check, so for a backslash path the size is
            // reported as 0 even though it has been measured.
            DBSizeInMegaByte = fileInfo.Length / (1024.0 * 1024);
            string dbDrive = dbPath.Substring(0, 3);
            //Case: IP instead of drive (.\\)
            if (dbDrive.StartsWith("\\"))
            {
                DBSizeInMegaByte = 0;
                freeDBSizeInMegaByte = 0;
                return;
            }
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {
                if (d.Name == dbDrive)
                {
                    freeDBSizeInMegaByte = d.TotalFreeSpace / (1024.0 * 1024);
                    return;
                }
            }
            // If no drive name matches, the file size is still returned while the free space stays
            // -1.
            return;
        }




        public override void ShrinkLogFile()
        {
            return; //In SQLite it is unnecessary
        }

        /// <summary>
        /// Upserts one compliance row per index of the parallel lists, keyed by name, start and end
        /// time, source, feeder and network.
        /// </summary>
        public override void InsertOrUpdateCompliance(
string complianceName,
List<long> startComplianceTimeTicksList, List<long> endComplianceTimeTicksList, UInt32 source, UInt32 feeder, UInt32 network,
List<string> XMLOnlyChapterSummaryList, List<Byte[]> complianceFullDataList)
        {
            ScriptQuery sc;
            List<ScriptQuery> scriptListToExecute = new List<ScriptQuery>();

            // The row count comes from XMLOnlyChapterSummaryList. The start, end and full-data
            // lists must hold at least as many items, since they are read at the same index. Empty
            // lists give an empty script list.
            int numRecordsToInsert = XMLOnlyChapterSummaryList.Count;
            // The UPDATE runs first and changes an existing row with the same six key values. The
            // INSERT OR IGNORE then adds a new row, and is skipped only when it would break a
            // constraint on Compliance.
            string updateQueryText = "UPDATE Compliance SET " + 
                "XMLFullSummary=@fullSummaryStr, XMLOnlyChapterSummary=@partialSummaryStr WHERE " +
                "ComplianceName=@complianceName AND StartTime=@startTime AND EndTime=@endTime AND " +
                "Source=@source AND Feeder=@feeder AND Network=@network;";
            // VALUES is positional, so the Compliance column order must be name, start, end,
            // source, feeder, network, chapter summary, full summary. The full summary is bound as
            // a byte array.
            updateQueryText += " INSERT OR IGNORE INTO Compliance VALUES (@complianceName,@startTime,@endTime,@source,@feeder,@network,@partialSummaryStr,@fullSummaryStr);";

            for (int i = 0; i < numRecordsToInsert; i++)
            {
                sc = new ScriptQuery(updateQueryText);
                sc.AddParameter("complianceName", complianceName);
                sc.AddParameter("fullSummaryStr", complianceFullDataList[i]);
                sc.AddParameter("partialSummaryStr", XMLOnlyChapterSummaryList[i]);
                sc.AddParameter("startTime", startComplianceTimeTicksList[i]);
                sc.AddParameter("endTime", endComplianceTimeTicksList[i]);
                // The UInt32 values are widened to long, so values above int.MaxValue are stored
                // as positive integers.
                sc.AddParameter("source", (long)source);
                sc.AddParameter("feeder", (long)feeder);
                sc.AddParameter("network", (long)network);
                scriptListToExecute.Add(sc);

            }

            _connectionCounter++;
            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString))
            {
                da.ExecuteNonQuery(scriptListToExecute);
            }
            _connectionCounter--;
        }
    }
}
