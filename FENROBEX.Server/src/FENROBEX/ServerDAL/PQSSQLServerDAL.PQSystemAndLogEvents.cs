/*
 * Reads, writes and deletes rows in the SQL Server event and log tables. Each method builds SQL
 * text with named parameters and wraps it in a SelectQuery or ScriptQuery. It runs that query on a
 * new SqlDataAgent opened from ConnectionString and disposed at the end. PQ and system events
 * share the Ev_Events table, with their detail rows in Ev_PQEvents or Ev_SystemEvents matched by
 * ID, so reads join the two tables and deletes remove from both. Log entries live in Log_Record,
 * with optional Log_Data rows keyed by the same ID. Event reads run a count query and then a
 * TOP-limited select on one connection, and sort the result by start time.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Transactions;
using TelroLor;
using FENROBEX.PQZxml;
using System.Data;
using FENROBEX.PQZIP;

namespace FENROBEX.ServerDAL
{
    public partial class PQSSQLServerDAL : Server.DataBase.ServerDAL.FENROBEXServerDAL
    {
        /// <summary>
        /// Returns at most maxAllowedEvents PQ events whose time span overlaps [startTime, endTime]
        /// and that pass the filter container. It also sets numberOfEntireEvents to how many
        /// matching events exist in total without the TOP limit, so a caller can compare the two to
        /// see whether the list was cut short.
        /// </summary>
        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            // Equal start and end times are allowed; they select events that span that single
            // instant.
            if (startTime > endTime)
                throw new Exception("End time must be bigger than start time");

            if (eventFilterContainer == null)
                throw new Exception("Event filter must not be NULL");

            var resultList = new List<PQEvent>();
            // The filter builder's text is appended to the WHERE clause. It is turned into a
            // string here, before the ORDER BY below is added, so the count query gets the filters
            // without ordering. SQL Server rejects an aggregate query that orders by a
            // non-aggregated column.
            var filtersSpecificPart = BuildPQFiltersQuery(eventFilterContainer);
            var filtersSpecificPartString = filtersSpecificPart.ToString();
            PQEvent pqEvent = null;


            numberOfEntireEvents = 0;

            // Ordering by ID decides which rows TOP keeps: FirstEvents keeps the lowest IDs and
            // LastEvents the highest. Any other limitType value appends no ORDER BY.
            switch (limitType)
            {
                case LimitTypeEnum.FirstEvents:
                    filtersSpecificPart.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.LastEvents:
                    filtersSpecificPart.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
            }
            // maxAllowedEvents is an unsigned integer written into the text, so 0 gives TOP 0 and
            // an empty list while the count is still filled. The WHERE clause is an overlap test:
            // for a window of 100 to 200, an event from 50 to 150 or from 150 to 250 matches, but
            // one from 250 to 300 does not.
            var selectQueryString = "SELECT TOP " + maxAllowedEvents +
                                    " Ev_Events.ID," +
                                    "DeviceID," +
                                    "Class," +
                                    "EventStatus," +
                                    "GeneratedBy," +
                                    "Note," +
                                    "Attachments," +
                                    "StartTime," +
                                    "EndTime," +
                                    "Duration," +
                                    "Event_Configuration_ID," +
                                    "UserTag," +
                                    "Severity," +
                                    "Value," +
                                    "Deviation," +
                                    "CH_a,CH_b,CH_c,CH_d," +
                                    "Feeder_a,Feeder_b,Feeder_c," +
                                    "Network_a,Network_b,Network_c," +
                                    "Phases," +
                                    "Additional_Data," +
                                    "IsMasked" +
                                    " FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID" +
                                    " WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " +
                                    filtersSpecificPart;

            // Uses the same join and time condition as the select, so the count describes exactly
            // the set from which TOP takes its rows.
            var numberOfEventsSelectQueryString = "SELECT COUNT (Ev_Events.ID" +
                                                  ") FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID" +
                                                  " WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " +
                                                  filtersSpecificPartString;



            // Each query gets its own parameter set under the same names; the times are bound as
            // parameters rather than written into the text.
            var selectQuery = new SelectQuery(selectQueryString);
            selectQuery.AddParameter("startTime", startTime);
            selectQuery.AddParameter("endTime", endTime);

            var numberOfEventsSelectQuery = new SelectQuery(numberOfEventsSelectQueryString);
            numberOfEventsSelectQuery.AddParameter("startTime", startTime);
            numberOfEventsSelectQuery.AddParameter("endTime", endTime);

            // get all needed PQ events
            var sqlDataAgent = new SqlDataAgent(ConnectionString);
            try
            {
                // One connection serves both readers in turn; each reader is disposed by its using
                // block before the next one runs.
                sqlDataAgent.OpenConnection();

                //Get number of events
                try
                {
                    // If this count query throws, the exception is caught here and
                    // numberOfEntireEvents keeps whatever was summed so far. The event select
                    // still runs afterwards.
                    using (var reader = sqlDataAgent.ExecuteReader(numberOfEventsSelectQuery))
                    {
                        while(reader.Read())
                        {
                            // COUNT returns a single row, so the loop adds one value, cast from
                            // int to uint.
                            numberOfEntireEvents += (uint)reader.GetInt32(0);
                        }
 
                    }
                }
                catch
                {
                }

                using (var reader = sqlDataAgent.ExecuteReader(selectQuery))
                {


                    while (reader.Read())
                    {
                        // Columns are read by name, so their order in the select list does not
                        // matter here, but every name read must appear in it.
                        var eventClass      = DataAgent.GetDataReaderValue<int>(reader, "Class");
                        var id              = DataAgent.GetDataReaderValue<long>(reader, "ID");

                        // get PQ event props
                        var deviceID        = DataAgent.GetDataReaderValue<long>(reader, "DeviceID");
                        var eventStatusByte = DataAgent.GetDataReaderValue<byte>(reader, "EventStatus");
                        var generatedBy     = DataAgent.GetDataReaderValue<string>(reader, "GeneratedBy");
                        var note            = DataAgent.GetDataReaderValue<string>(reader, "Note");
                        var attachments     = DataAgent.GetDataReaderValue<string>(reader, "Attachments");
                        var startTicks      = DataAgent.GetDataReaderValue<Int64>(reader, "StartTime");
                        var endTicks        = DataAgent.GetDataReaderValue<Int64>(reader, "EndTime");
                        var durationTicks   = DataAgent.GetDataReaderValue<Int64>(reader, "Duration");
                        var eventConfigID   = DataAgent.GetDataReaderValue<int>(reader, "Event_Configuration_ID");
                        var userTag         = DataAgent.GetDataReaderValue<byte>(reader, "UserTag");
                        var severity        = DataAgent.GetDataReaderValue<byte>(reader, "Severity");
                        var value           = DataAgent.GetDataReaderValue<float>(reader, "Value");
                        var deviaiton       = DataAgent.GetDataReaderValue<float>(reader, "Deviation");
                        var Ch_a            = DataAgent.GetDataReaderValue<int>(reader, "CH_a");
                        var Ch_b            = DataAgent.GetDataReaderValue<int>(reader, "CH_b");
                        var Ch_c            = DataAgent.GetDataReaderValue<int>(reader, "CH_c");
                        var Ch_d            = DataAgent.GetDataReaderValue<int>(reader, "CH_d");
                        var Feeder_a        = DataAgent.GetDataReaderValue<UInt32>(reader, "Feeder_a");
                        var Feeder_b        = DataAgent.GetDataReaderValue<UInt32>(reader, "Feeder_b");
                        var Feeder_c        = DataAgent.GetDataReaderValue<UInt32>(reader, "Feeder_c");
                        var network_a       = DataAgent.GetDataReaderValue<UInt32>(reader, "Network_a");
                        var network_b       = DataAgent.GetDataReaderValue<UInt32>(reader, "Network_b");
                        var network_c       = DataAgent.GetDataReaderValue<UInt32>(reader, "Network_c");
                        var phasesByte      = DataAgent.GetDataReaderValue<byte>(reader, "Phases");
                        var additionalData  = DataAgent.GetDataReaderValue<string>(reader, "Additional_Data");
                        var isMasked        = DataAgent.GetDataReaderValue<bool>(reader, "IsMasked");

                        // Stored ticks and byte codes are turned back into the domain types; the
                        // status byte is cast straight to EventStatusEnum.
                        var startStruct  = new PQZDateTime(startTicks);
                        var endStruct    = new PQZDateTime(endTicks);
                        // The channel, feeder and network columns are put into sets, so repeated
                        // values collapse: channels 1, 1, 2, 2 give the set {1, 2}.
                        var aggrCh       = new HashSet<int> { Ch_a, Ch_b, Ch_c, Ch_d };
                        var fe           = new HashSet<uint> { Feeder_a, Feeder_b, Feeder_c };
                        var nw           = new HashSet<uint> { network_a, network_b, network_c };
                        var phases       = new EventPhases(phasesByte);
                        var duration     = new PQZTimeSpan(durationTicks);
                        var eventStatus  = (EventStatusEnum)eventStatusByte;

                        // Each event is tagged with this server's ServerGuid along with the row
                        // values.
                        pqEvent = new PQEvent(id, this.ServerGuid, (EventClass)eventClass, startStruct, endStruct, duration, eventConfigID, phases, value, userTag, severity, deviaiton, aggrCh, nw, fe, additionalData,isMasked,deviceID,generatedBy,note,attachments, eventStatus);
                        resultList.Add(pqEvent);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs whether or not reading threw. Exceptions from opening the connection or
                // reading events are caught by the empty outer catch, so the method returns the
                // events read up to that point, possibly none.
                sqlDataAgent.Dispose();
            }



            // SQL ordered by ID only to choose which rows to keep; the kept rows are then
            // re-sorted by start time, ascending for FirstEvents and descending for LastEvents.
            // For example, IDs 7 and 8 with start times 300 and 200 come back as 8 then 7 under
            // FirstEvents.
            switch (limitType)
            {
                case LimitTypeEnum.FirstEvents:
                    var sortAsc = new SortAscStartTime();
                    resultList.Sort(sortAsc);
                    break;
                case LimitTypeEnum.LastEvents:
                    var sortDesc = new SortDescStartTime();
                    resultList.Sort(sortDesc);
                    break;
            }
            return resultList;
        }

        /// <summary>
        /// Returns at most maxAllowedEvents system events whose start time lies in [startTime,
        /// endTime], and sets numberOfEntireEvents to the full match count. A non-empty userName
        /// limits results to events generated by 'PQServer' or by that user; a null or empty
        /// userName adds no such limit.
        /// </summary>
        public override List<SystemEvent> GetSystemEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            if (startTime > endTime)
                throw new Exception("End time must be bigger than start time");

            if (eventFilterContainer == null)
                throw new Exception("Event filter must not be NULL");

            var systemEvents = new List<SystemEvent>();
            // As in GetPQEvents, the string is taken before ORDER BY is appended, so only the
            // select query is ordered.
            var filtersSpecificPart = BuildSystemFiltersQuery(eventFilterContainer);
            var filtersSpecificPartString = filtersSpecificPart.ToString();

            numberOfEntireEvents = 0;

            switch (limitType)
            {
                case LimitTypeEnum.FirstEvents:
                    filtersSpecificPart.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.LastEvents:
                    filtersSpecificPart.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
            }

            var selectQueryString = string.Empty;
            var selectCountQueryString =string.Empty;

            if(string.IsNullOrEmpty(userName))
            {
                // BETWEEN includes both ends, so an event that starts exactly at endTime is
                // returned.
                selectQueryString = "SELECT TOP " + maxAllowedEvents +
                                " Ev_Events.ID,DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,StartTime,Severity,Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events" +
                                " ON Ev_SystemEvents.ID = Ev_Events.ID" +
                                " WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + filtersSpecificPart;

                selectCountQueryString = "SELECT COUNT (Ev_Events.ID" +
                                                     ") FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID" +
                                                     " WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime "
                                                     + filtersSpecificPartString;
            }
            else
            {
                 // This is a plain string placed right after WHERE and ending in AND, so the time
                 // condition can follow it. The user name goes in through the @userName parameter;
                 // only 'PQServer' is written as a literal.
                 var sbuilder = "(GeneratedBy = 'PQServer' OR GeneratedBy = @userName) AND ";

                selectQueryString = "SELECT TOP " + maxAllowedEvents +
                                " Ev_Events.ID,DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,StartTime,Severity,Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events" +
                                " ON Ev_SystemEvents.ID = Ev_Events.ID" +
                                $" WHERE {sbuilder}" +
                                "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + filtersSpecificPart;

                selectCountQueryString = "SELECT COUNT (Ev_Events.ID" +
                                                     ") FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID" +
                                                     $" WHERE {sbuilder}Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime "
                                                     + filtersSpecificPartString;

            }

            var selectQuery = new SelectQuery(selectQueryString);
            selectQuery.AddParameter("startTime", startTime);
            selectQuery.AddParameter("endTime", endTime);

            var selectCountQuery = new SelectQuery(selectCountQueryString);
            selectCountQuery.AddParameter("startTime", startTime);
            selectCountQuery.AddParameter("endTime", endTime);

            // The parameter is bound only on the branch whose SQL text refers to @userName, which
            // keeps each query's parameters matched to its text.
            if (!string.IsNullOrEmpty(userName))
            {
                selectQuery.AddParameter("userName", userName);
                selectCountQuery.AddParameter("userName", userName);
            }

            // get all needed system events
            var sqlDataAgent = new SqlDataAgent(ConnectionString);
            // These are declared once outside the loop and overwritten on every row by the out
            // parameters of the additional-data parser.
            SystemEvent systemEvent = null;
            ConfigurationParameterAndValueContainer cContainer = default(ConfigurationParameterAndValueContainer);
            string typeEvnSys = default(string);

            try
            {
                sqlDataAgent.OpenConnection();

                //Get number of events
                try
                {
                    using (var reader = sqlDataAgent.ExecuteReader(selectCountQuery))
                    {
                        while(reader.Read())
                        {
                            numberOfEntireEvents += (uint)reader.GetInt32(0);
                        }
                    }
                }
                catch
                {
                }

                // Uses the same connection as the count query. A failure here is caught by the
                // outer catch and ends the read with the events collected so far.
                using (var reader = sqlDataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        var id              = DataAgent.GetDataReaderValue<long>(reader, "ID");
                        var deviceID        = DataAgent.GetDataReaderValue<long>(reader, "DeviceID");
                        var eventStatusByte = DataAgent.GetDataReaderValue<byte>(reader, "EventStatus");
                        var generatedBy     = DataAgent.GetDataReaderValue<string>(reader, "GeneratedBy");
                        var note            = DataAgent.GetDataReaderValue<string>(reader, "Note");
                        var attachments     = DataAgent.GetDataReaderValue<string>(reader, "Attachments");
                        var eventClass      = DataAgent.GetDataReaderValue<int>(reader, "Class");
                        var severity        = DataAgent.GetDataReaderValue<byte>(reader, "Severity");
                        var startTicks      = DataAgent.GetDataReaderValue<Int64>(reader, "StartTime");
                        var additionalData  = DataAgent.GetDataReaderValue<string>(reader, "Additional_Data");
                        var isMasked        = DataAgent.GetDataReaderValue<bool>(reader, "IsMasked");

                        // parse additional data
                        FENROBEX.PQZxml.PQZxmlReader.ReadSystemEventAdditionalData(additionalData, out typeEvnSys, out cContainer);

                        // The event type and configuration values come from the Additional_Data
                        // parsed above; the other fields map straight from columns.
                        var startStruct  = new PQZDateTime(startTicks);
                        var eventStatus  = (EventStatusEnum)eventStatusByte;

                        systemEvent = new SystemEvent(id, this.ServerGuid, (EventClass)eventClass, startStruct, severity, typeEvnSys, cContainer, deviceID, isMasked, generatedBy, note, attachments, eventStatus);
                        systemEvents.Add(systemEvent);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                sqlDataAgent.Dispose();
            }


            // The same re-sort as in GetPQEvents: ID order picked the rows, and start time orders
            // the returned list.
            switch (limitType)
            {
                case LimitTypeEnum.FirstEvents:
                    var sortAsc = new SortAscStartTime();
                    systemEvents.Sort(sortAsc);
                    break;
                case LimitTypeEnum.LastEvents:
                    var sortDesc = new SortDescStartTime();
                    systemEvents.Sort(sortDesc);
                    break;
            }
            return systemEvents;
        }

        public override void InsertRemoteEvent(Guid sourceGuid, long eventID)
        {
            // The INSERT gives no column list, so it depends on Remote_Events having exactly two
            // columns in the order Guid, LastEventID.
            var updateQuery = "UPDATE Remote_Events" +
                              " SET LastEventID = @eventID" +
                              " WHERE Guid = @sourceGuid" +
                              " IF @@ROWCOUNT = 0 BEGIN INSERT INTO Remote_Events" +
                              " VALUES (@sourceGuid, @eventID) END";

            var scriptQuery = new ScriptQuery(updateQuery);
            scriptQuery.AddParameter("eventID", eventID);
            // The Guid is bound in its string form, so the Guid column is compared against that
            // text.
            scriptQuery.AddParameter("sourceGuid", sourceGuid.ToString());

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
                sqlDataAgent.ExecuteNonQuery(scriptQuery);
        }

        /// <summary>
        /// Empties the PQ and system detail tables and then the shared Ev_Events table in one
        /// script. TRUNCATE removes every row with no WHERE clause, and the log tables are not
        /// touched.
        /// </summary>
        public override void RemoveAllEvents()
        {
            var query = "TRUNCATE TABLE Ev_SystemEvents; " +
                                   "TRUNCATE TABLE Ev_PQEvents; " +
                                   "TRUNCATE TABLE Ev_Events; ";
            var scriptQuery = new ScriptQuery(query);

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
                sqlDataAgent.ExecuteNonQuery(scriptQuery);
        }

        /// <summary>
        /// Deletes PQ events by time from both the detail table and the shared table. With
        /// isDeleteOverlapEvents, any event that overlaps the open window is deleted; otherwise
        /// only events lying fully inside the closed window are deleted.
        /// </summary>
        public override void RemoveAllPQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents)
        {
            var queryBuilder = new StringBuilder();
            // IDs are collected first because the time columns exist only in Ev_PQEvents. Once
            // those rows are deleted, the matching Ev_Events rows could no longer be found by
            // time.
            queryBuilder.Append("DECLARE @TimeIDTable TABLE (TimeID int); ");

            // Overlap mode uses strict comparisons: for a window of 100 to 200, events from 200 to
            // 250 or from 50 to 100 are kept, and one from 150 to 250 is deleted. Contained mode
            // is inclusive: an event from 100 to 200 is deleted, and one from 90 to 150 is kept.
            if (isDeleteOverlapEvents)
                queryBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM Ev_PQEvents" +
                                    " WHERE @endTime > StartTime AND @startTime < EndTime;");
            else
                queryBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM Ev_PQEvents" +
                                    " WHERE @startTime <= StartTime AND @endTime >= EndTime;");

            // Detail rows are deleted before the shared Ev_Events rows, and both deletes use the
            // same ID list.
            queryBuilder.Append("DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM @TimeIDTable);");
            queryBuilder.Append("DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM @TimeIDTable);");



            var scriptQuery = new ScriptQuery(queryBuilder.ToString());
            scriptQuery.AddParameter("startTime", startTimeTicks);
            scriptQuery.AddParameter("endTime", endTimeTicks);

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
                sqlDataAgent.ExecuteNonQuery(scriptQuery);
        }

        /// <summary>
        /// Removes system events whose start time is at or after startTimeTicks and before
        /// endTimeTicks, collecting IDs first and then deleting, as the PQ variant does. An event
        /// starting exactly at endTimeTicks is kept, although GetSystemEvents with the same range
        /// would return it because it uses BETWEEN.
        /// </summary>
        public override void RemoveAllSystemEventsInTimeRange(long startTimeTicks, long endTimeTicks)
        {
            var queryBuilder = new StringBuilder();
            queryBuilder.Append("DECLARE @TimeIDTable TABLE (TimeID int); ");

            queryBuilder.Append("INSERT INTO @TimeIDTable(TimeID) SELECT ID FROM Ev_SystemEvents" +
                                " WHERE @startTime <= StartTime AND StartTime < @endTime;");


            queryBuilder.Append("DELETE FROM Ev_SystemEvents WHERE ID IN (SELECT * FROM @TimeIDTable);");
            queryBuilder.Append("DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM @TimeIDTable);");


            var scriptQuery = new ScriptQuery(queryBuilder.ToString());
            scriptQuery.AddParameter("startTime", startTimeTicks);
            scriptQuery.AddParameter("endTime", endTimeTicks);

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
                sqlDataAgent.ExecuteNonQuery(scriptQuery);
        }

        /// <summary>
        /// Writes one log record, plus a Log_Data row when IsContainsLogData is set, in a single
        /// script run on one connection.
        /// </summary>
        public override void InsertLogEventRecord(LogEventRecord logRecord)
        {
            var queryBuilder = new StringBuilder();
            ScriptQuery scriptQuery;

            if (logRecord.IsContainsLogData)
            {
                // SCOPE_IDENTITY gives the identity value just created by the Log_Record insert in
                // this scope, so the Log_Data row is keyed to that exact record. Neither INSERT
                // gives a column list, so each relies on its table's column order matching the
                // VALUES.
                queryBuilder.Append("DECLARE @ID bigint;");
                queryBuilder.Append("INSERT INTO Log_Record VALUES (@levelType,@message,@keywordTag,@owner,@logEventTime); ");
                queryBuilder.Append("SET @ID = SCOPE_IDENTITY();");
                queryBuilder.Append("INSERT INTO Log_Data VALUES (@ID,@traceData,@systemInfo,@exceptionType,@exceptionData); ");

                scriptQuery = new ScriptQuery(queryBuilder.ToString());
                // Enums are bound as integers; GetLogEventRecords reads LevelType and KeyWordTag
                // back with GetByte and casts them to the enums.
                scriptQuery.AddParameter("levelType", (int)logRecord.LevelType);
                scriptQuery.AddParameter("message", logRecord.Message);
                scriptQuery.AddParameter("keywordTag", (int)logRecord.KeywordTag);
                scriptQuery.AddParameter("owner", logRecord.Owner);
                scriptQuery.AddParameter("logEventTime", logRecord.LogEventRecordTime);
                scriptQuery.AddParameter("traceData", logRecord.TraceData);
                scriptQuery.AddParameter("systemInfo", logRecord.SystemInformation);
                scriptQuery.AddParameter("exceptionType", logRecord.ExceptionType);
                scriptQuery.AddParameter("exceptionData", logRecord.ExceptionData);
            }
            else
            {
                // Without log data only Log_Record is written, and GetLogEventRecords then sees
                // nulls in the Log_Data columns through its outer join.
                queryBuilder.Append("INSERT INTO Log_Record VALUES (@levelType,@message,@keywordTag,@owner,@logEventTime); ");

                scriptQuery = new ScriptQuery(queryBuilder.ToString());
                scriptQuery.AddParameter("levelType", (int)logRecord.LevelType);
                scriptQuery.AddParameter("message", logRecord.Message);
                scriptQuery.AddParameter("keywordTag", (int)logRecord.KeywordTag);
                scriptQuery.AddParameter("owner", logRecord.Owner);
                scriptQuery.AddParameter("logEventTime", logRecord.LogEventRecordTime);
            }

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
                sqlDataAgent.ExecuteNonQuery(scriptQuery);
        }

        /// <summary>
        /// Returns up to maxNumLogs log records at or above the level of logEventEnum, optionally
        /// limited by owner and by LogTime. An empty owner means all owners, 'system' means system
        /// rows only, and any other owner gets its own rows plus the system rows.
        /// </summary>
        public override List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs)
        {
            string queryBaseString;
            // maxNumLogs is written into the text, so a value of 0 returns no rows.
            var topEvents = "TOP " + maxNumLogs;
            // The query object starts empty so that parameters can be added while the WHERE clause
            // is chosen; its text is set later by InsertQuery.
            var selectQuery = new SelectQuery();

            if (string.IsNullOrEmpty(owner))
            {
                // Only the exact pair of PQZDateTime minimum and maximum ticks skips the time
                // filter. Any other pair, even a very wide one, adds an inclusive BETWEEN on
                // LogTime.
                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    queryBaseString = $"SELECT {topEvents} LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE LevelType >= @logEvent;";
                    selectQuery.AddParameter("logEvent", (int)logEventEnum);
                }
                else
                {
                    queryBaseString = $"SELECT {topEvents} LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE LevelType >= @logEvent AND LogTime BETWEEN @startTime AND @endTime;";
                    selectQuery.AddParameter("logEvent", (int)logEventEnum);
                    selectQuery.AddParameter("startTime", startTime);
                    selectQuery.AddParameter("endTime", endTime);
                }
            }
            else
            {
                // owner is reused to hold the WHERE fragment. Only the value 'system' selects the
                // system-only fragment; any other name is bound as @owner and combined with the
                // system rows.
                if (owner.CompareTo("system") == 0)
                    owner = "Owner = 'system'";
                else
                {
                    selectQuery.AddParameter("owner", owner);
                    owner = "(Owner = @owner OR Owner = 'system')";
                }

                if (startTime == PQZDateTime.MinValue.TicksTelroLor && endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    queryBaseString = $"SELECT {topEvents} LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + owner + " AND LevelType >= @logEvent;";
                    selectQuery.AddParameter("logEvent", (int)logEventEnum);
                }
                else
                {
                    queryBaseString = $"SELECT {topEvents} LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + owner + " AND LevelType >= @logEvent AND LogTime BETWEEN @startTime AND @endTime;";
                    selectQuery.AddParameter("logEvent", (int)logEventEnum);
                    selectQuery.AddParameter("startTime", startTime);
                    selectQuery.AddParameter("endTime", endTime);
                }
            }

            // The text is set after all parameters are added; each branch above binds exactly the
            // parameters its text uses.
            selectQuery.InsertQuery(queryBaseString);

            List<LogEventRecord> records = new List<LogEventRecord>();
            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                // Columns are read by position, so ordinals 0 to 8 must follow the select list
                // order. LevelType and KeyWordTag must also be single-byte columns for GetByte to
                // work.
                using (DbDataReader dataReader = sqlDataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        var levelTypeByte = dataReader.GetByte(0);
                        var message = dataReader.GetString(1);
                        var keywordTagByte = dataReader.GetByte(2);
                        var owner_ = dataReader.GetString(3);
                        // LogTime is read and set on the record below.
                        var logEventRecordTime = dataReader.GetInt64(4);

                        var logEventRecord = new LogEventRecord((LogEventLevelEnum)levelTypeByte, message,
                            (KeywordTagEnum)keywordTagByte, owner_);
                        logEventRecord.LogEventRecordTime = logEventRecordTime;

                        // Columns 5 to 8 come from Log_Data through the LEFT OUTER JOIN and are
                        // null for records without a Log_Data row. IsContainsLogData is set to
                        // true once any of them holds a value, so a record with only ExceptionType
                        // still counts as having log data.
                        if (!dataReader.IsDBNull(5))
                        {
                            logEventRecord.TraceData = dataReader.GetString(5);
                            logEventRecord.IsContainsLogData = true;
                        }

                        if (!dataReader.IsDBNull(6))
                        {
                            logEventRecord.SystemInformation = dataReader.GetString(6);
                            logEventRecord.IsContainsLogData = true;
                        }

                        if (!dataReader.IsDBNull(7))
                        {
                            logEventRecord.ExceptionType = dataReader.GetString(7);
                            logEventRecord.IsContainsLogData = true;
                        }

                        if (!dataReader.IsDBNull(8))
                        {
                            logEventRecord.ExceptionData = dataReader.GetString(8);
                            logEventRecord.IsContainsLogData = true;
                        }

                        records.Add(logEventRecord);
                    }
                }
            }

            return records;
        }

        /// <summary>
        /// Empties both log tables, Log_Data before Log_Record, and leaves the event tables as they
        /// are.
        /// </summary>
        public override void RemoveAllEventsRecords()
        {
            var queryBuilder = new StringBuilder();
            queryBuilder.Append("TRUNCATE TABLE Log_Data;");
            queryBuilder.Append("TRUNCATE TABLE Log_Record;");
            var scriptQuery = new ScriptQuery(queryBuilder.ToString());

            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
                sqlDataAgent.ExecuteNonQuery(scriptQuery);
        }
    }
}
