/*
 * Reads and deletes the server's event records in SQLite, and writes and reads log records, as one
 * part of the partial SQLite server data-access class. Event reads build a WHERE clause from the
 * filter builders and run an uncapped COUNT query and a capped SELECT on one connection. They map
 * each row to an event object and then sort by start time. Deletions first collect matching IDs
 * into a temporary table, so the detail table and Ev_Events lose the same rows. Log writes pair a
 * Log_Record row with an optional Log_Data row under the same ID, which the log read joins back
 * together.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.PQZxml;
using TelroLor;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    /// <summary>
    /// Provides the FENROBEX server connector for a SQLite database provider
    /// </summary>
    public partial class PQSSQLiteServerDAL : FENROBEXServerDAL
    {

        /// <summary>
        /// Returns PQ events whose time span overlaps [startTime, endTime], capped at
        /// maxAllowedEvents. numberOfEntireEvents reports how many events match without the cap.
        /// limitType chooses which end of the ID order the cap keeps and how the result is sorted
        /// afterward.
        /// </summary>
        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint,string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            // Equal start and end times are allowed; only a reversed range throws, as does a null
            // filter, before any SQL is built.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }
            StringBuilder filterQuerySb = BuildPQFiltersQuery(eventFilterContainer);
            // The filter text is copied before ORDER BY and LIMIT are appended, so the count query
            // built from filterQuery counts every match. With 250 matching rows and
            // maxAllowedEvents of 100, numberOfEntireEvents is 250 while the list holds at most
            // 100 events.
            string filterQuery = filterQuerySb.ToString();
            numberOfEntireEvents = 0;
            // Before keeps the highest IDs under the LIMIT and After keeps the lowest. None adds
            // no ORDER BY, so the query does not fix which rows the LIMIT keeps.
            switch (limitType)
            {
                case LimitTypeEnum.Before:
                    filterQuerySb.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.After:
                    filterQuerySb.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.None:
                    break;
            }
            // A maxAllowedEvents of 0 gives LIMIT 0, which returns no rows while the count query
            // still runs.
            filterQuerySb.Append(" LIMIT " + maxAllowedEvents.ToString());

            // The overlap test is inclusive at both ends. For a window of 100 to 200, an event
            // from 50 to 120 matches, and so does one from 200 to 300; an event starting at 201
            // does not.
            var queryStr = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data, IsMasked"
                + " FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID"
                + " WHERE Ev_PQEvents.StartTime <= " + endTime + " AND Ev_PQEvents.EndTime >= " + startTime + filterQuerySb;

            string queryCountStr = "SELECT COUNT(Ev_Events.ID)"
                + " FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID"
                + " WHERE Ev_PQEvents.StartTime <= " + endTime + " AND Ev_PQEvents.EndTime >= " + startTime + filterQuery;

            SelectQuery sqQuery = new SelectQuery(queryStr);
            SelectQuery sqQueryCount = new SelectQuery(queryCountStr);
            // One agent and connection serve both the count query and the main query. The agent is
            // disposed in the finally block whatever happens.
            SQLiteDataAgent sqda = new SQLiteDataAgent(ConnectionString);
            PQEvent pqEvent = null;
            var result = new List<PQEvent>();
            try
            {
                sqda.OpenConnection();
                //Count query
                try
                {
                    // The count runs in its own try block, so a failure there leaves
                    // numberOfEntireEvents at 0 and the main query still runs.
                    using (DbDataReader dr = sqda.ExecuteReader(sqQueryCount))
                    {
                        while (dr.Read())
                        {
                            // COUNT yields a single row, so the sum equals that count; the Int64
                            // value is narrowed to uint.
                            numberOfEntireEvents += (uint)dr.GetInt64(0);
                        }
                    }
                }
                catch { }

                // Any exception while opening or reading is caught by the outer catch, so the
                // caller receives the events read so far, possibly none, instead of an error.
                using (DbDataReader dr = sqda.ExecuteReader(sqQuery))
                {
                    while (dr.Read())
                    {
                        //read the event elements from the database
                        int eventClassValue = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int32>(dr, "Class");
                        long id = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "ID");
                        long deviceId = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "DeviceID");
                        byte eventStatusValue = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<byte>(dr, "EventStatus");
                        string generatedBy = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "GeneratedBy");
                        string note = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "Note");
                        string attachments = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "Attachments");
                        // StartTime, EndTime and Duration are stored as raw tick counts and are
                        // wrapped in PQZDateTime and PQZTimeSpan below.
                        long startTimeTicksPQZ = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "StartTime");
                        long endTimeTicksPQZ = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "EndTime");
                        long durationTicks = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "Duration");
                        int eventConfigurationId = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int32>(dr, "Event_Configuration_ID");
                        byte userTag = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<byte>(dr, "UserTag");
                        byte severity = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<byte>(dr, "Severity");
                        float value = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<float>(dr, "Value");
                        float deviation = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<float>(dr, "Deviation");
                        int channelA = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int32>(dr, "CH_a");
                        int channelB = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int32>(dr, "CH_b");
                        int channelC = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int32>(dr, "CH_c");
                        int channelD = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int32>(dr, "CH_d");
                        uint feederA = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<UInt32>(dr, "Feeder_a");
                        uint feederB = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<UInt32>(dr, "Feeder_b");
                        uint feederC = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<UInt32>(dr, "Feeder_c");
                        uint networkA = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<UInt32>(dr, "Network_a");
                        uint networkB = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<UInt32>(dr, "Network_b");
                        uint networkC = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<UInt32>(dr, "Network_c");
                        byte phasesValue = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<byte>(dr, "Phases");
                        string additionalDataXml = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "Additional_Data");
                        bool isMasked = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<bool>(dr, "IsMasked");

                        PQZDateTime startTimePQZ = new PQZDateTime(startTimeTicksPQZ);
                        PQZDateTime endTimePQZ = new PQZDateTime(endTimeTicksPQZ);

                        // The four channel columns, the three feeder columns and the three network
                        // columns go into sets, so repeated values collapse. Channels 1, 1, 0, 0
                        // give the set {1, 0}.
                        var channels = new HashSet<int>();
                        channels.Add(channelA);
                        channels.Add(channelB);
                        channels.Add(channelC);
                        channels.Add(channelD);

                        var feeders = new HashSet<uint>();
                        feeders.Add(feederA);
                        feeders.Add(feederB);
                        feeders.Add(feederC);

                        var networks = new HashSet<uint>();
                        networks.Add(networkA);
                        networks.Add(networkB);
                        networks.Add(networkC);

                        // Phases, EventStatus and Class are stored as small integers and turned
                        // back into their types here. Class is narrowed to ushort before the cast
                        // to EventClass.
                        EventPhases phases = new EventPhases(phasesValue);
                        PQZTimeSpan duration = new PQZTimeSpan(durationTicks);
                        EventStatusEnum status = (EventStatusEnum)eventStatusValue;

                        // ServerGuid tags each event with this server's identity instead of a
                        // value taken from the row.
                        pqEvent = new PQEvent(id, ServerGuid, (EventClass)((ushort)eventClassValue),
                                              startTimePQZ, endTimePQZ, duration, eventConfigurationId, phases,
                                              value, userTag, severity, deviation, channels, networks, feeders,
                                              additionalDataXml, isMasked, deviceId, generatedBy, note, attachments, status,
                                              null, float.NaN, false, null);
                        result.Add(pqEvent);
                    }
                }
            }
            catch { }
            finally
            {
                sqda.Dispose();
            }
            //Sort result
            switch (limitType)
            {
                // The SQL ordered rows by ID; here the capped list is re-sorted by start time.
                // Before sorts descending, After sorts ascending, and None leaves the list in
                // reader order.
                case LimitTypeEnum.Before:
                    SortDescStartTime descSortEvents = new SortDescStartTime();
                    result.Sort(descSortEvents);
                    break;
                case LimitTypeEnum.After:
                    SortAscStartTime ascSortEvents = new SortAscStartTime();
                    result.Sort(ascSortEvents);
                    break;
                case LimitTypeEnum.None:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns system events whose start time lies in [startTime, endTime], capped at
        /// maxAllowedEvents, and puts the uncapped match count in numberOfEntireEvents. A non-empty
        /// userName restricts rows to those generated by 'PQServer' or by that user.
        /// </summary>
        public override List<SystemEvent> GetSystemEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer,
                                                 uint maxAllowedEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, String userName = "")
        {
            // As in GetPQEvents, equal start and end times are allowed, and a reversed range or
            // null filter throws before any SQL is built.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }
            var result = new List<SystemEvent>();
            StringBuilder filterQuerySb = BuildSystemFiltersQuery(eventFilterContainer);
            string filterQuery = filterQuerySb.ToString(); // to be used for query for number of events
            numberOfEntireEvents = 0;
            // Trim question to limit

            switch (limitType)
            {
                case LimitTypeEnum.Before:
                    filterQuerySb.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.After:
                    filterQuerySb.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.None:
                    break;
            }
            // As for PQ events, LIMIT follows any ORDER BY, and filterQuery, taken before both,
            // keeps the count uncapped.
            filterQuerySb.Append(" LIMIT " + maxAllowedEvents.ToString());


            string queryStr = "", queryCountStr = "";
            if (String.IsNullOrEmpty(userName))
            {
                // System events carry a single time, so the range test is BETWEEN, which is
                // inclusive at both ends. StartTime 100 and StartTime 200 both match a window of
                // 100 to 200.
                queryStr = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked"
                + " FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID"
                + " WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime.ToString() + " AND " + endTime.ToString() + filterQuerySb;

                queryCountStr = "SELECT COUNT(Ev_Events.ID)"
                    + " FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID"
                    + " WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime.ToString() + " AND " + endTime.ToString() + filterQuery;
            }
            else
            {
                // Single quotes in the name are doubled so it stays one SQL string literal: a'b
                // becomes 'a''b'. The OR is in parentheses so it does not split the AND chain that
                // follows it.
                var userNameFilter = "(GeneratedBy = 'PQServer' OR GeneratedBy = '" + userName.Replace("'", "''") + "') AND ";
                queryStr = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked"
               + " FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID"
               + " WHERE " + userNameFilter + "Ev_SystemEvents.StartTime BETWEEN " + startTime.ToString() + " AND " + endTime.ToString() + filterQuerySb;

                queryCountStr = "SELECT COUNT(Ev_Events.ID)"
                    + " FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID"
                    + " WHERE " + userNameFilter + "Ev_SystemEvents.StartTime BETWEEN " + startTime.ToString() + " AND " + endTime.ToString() + filterQuery;
            }

            SelectQuery sqQuery = new SelectQuery(queryStr);
            SelectQuery sqQueryCount = new SelectQuery(queryCountStr);
            SQLiteDataAgent sqda = new SQLiteDataAgent(ConnectionString);
            SystemEvent systemEvent = null;
            try
            {
                sqda.OpenConnection();
                //Count query
                try
                {
                    // As in GetPQEvents, a failing count is handled in its own try block, and the
                    // outer catch returns whatever rows were read before an error.
                    using (DbDataReader dr = sqda.ExecuteReader(sqQueryCount))
                    {
                        while (dr.Read())
                        {
                            numberOfEntireEvents += (uint)dr.GetInt64(0);
                        }
                    }
                }
                catch { }

                using (DbDataReader dr = sqda.ExecuteReader(sqQuery))
                {
                    // These locals are reused across rows. additionalData and paramAndValue are
                    // refilled on every row through the out parameters of
                    // ReadSystemEventAdditionalData.
                    long id;
                    long deviceId;
                    byte eventStatusValue;
                    Int32 systemEventClassValue;
                    string generatedBy;
                    string note;
                    string attachments;
                    long startTimeTicksPQZ;
                    Byte severity;
                    string additionalDataXml;
                    string additionalData = null;
                    ConfigurationParameterAndValueContainer paramAndValue = null;
                    bool isMasked;
                    while (dr.Read())
                    {
                        //read the event elements from the database
                        id = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "ID");
                        deviceId = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "DeviceID");
                        eventStatusValue = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<byte>(dr, "EventStatus");
                        generatedBy = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "GeneratedBy");
                        note = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "Note");
                        attachments = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "Attachments");
                        systemEventClassValue = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int32>(dr, "Class");
                        severity = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<byte>(dr, "Severity");
                        startTimeTicksPQZ = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<Int64>(dr, "StartTime");
                        additionalDataXml = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<String>(dr, "Additional_Data");
                        isMasked = DataBase.DBFramework.DataAgents.DataAgent.GetDataReaderValue<bool>(dr, "IsMasked");
                        // The Additional_Data XML is split into a text part and a configuration
                        // parameter container, and both are handed to the SystemEvent constructor.
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalDataXml, out additionalData, out paramAndValue, null);
                        PQZDateTime startTimePQZ = new PQZDateTime(startTimeTicksPQZ);

                        EventStatusEnum status = (EventStatusEnum)eventStatusValue;
                        systemEvent = new SystemEvent(id, ServerGuid, (EventClass)((ushort)systemEventClassValue),
                                                      startTimePQZ,
                                                      severity, additionalData, paramAndValue, deviceId,isMasked,
                                                      generatedBy, note, attachments, status);
                        result.Add(systemEvent);
                    }

                }
            }
            catch { }
            finally
            {
                sqda.Dispose();
            }
            //Sort result
            switch (limitType)
            {
                // Applies the same re-sort by start time as for PQ events, and leaves reader order
                // for None.
                case LimitTypeEnum.Before:
                    SortDescStartTime descSortEvents = new SortDescStartTime();
                    result.Sort(descSortEvents);
                    break;
                case LimitTypeEnum.After:
                    SortAscStartTime ascSortEvents = new SortAscStartTime();
                    result.Sort(ascSortEvents);
                    break;
                case LimitTypeEnum.None:
                    break;
            }

            return result;

        }

        #region MasterSlaveOverSeer Operations

        /// <summary>
        /// Records the last event ID received for each remote source Guid, updating the existing
        /// Remote_Events row or inserting a new one. The lookup and the write share one transaction
        /// on one connection.
        /// </summary>
        public override void InsertRemoteEvent(Guid sourceGuid, long eventID)
        {
            bool exist = false;
            // Guid.ToString() gives the hyphenated lowercase form. Because the match is a text
            // comparison, rows must be written in that same form, as this method's INSERT does.
            String sqlCmd = "SELECT LastEventID FROM Remote_Events WHERE Guid = '" + sourceGuid.ToString() + "'";
            SelectQuery sqGetLastRemoteEvent = new SelectQuery(sqlCmd);
            SQLiteDataAgent sqda = new SQLiteDataAgent(ConnectionString);
            sqda.OpenConnection();
            sqda.BeginTransaction();
            try
            {
                using (DbDataReader dr = sqda.ExecuteReader(sqGetLastRemoteEvent))
                {
                    // Any returned row marks the Guid as present; the stored value itself is not
                    // read.
                    while (dr.Read())
                    {
                        exist = true;
                    }
                }
                if (exist)
                {
                    sqlCmd = "UPDATE Remote_Events SET LastEventID = " + eventID.ToString() + " WHERE Guid = '" + sourceGuid.ToString() + "'";
                }
                else
                {
                    // The INSERT lists no columns, so its values go in table column order: the
                    // Guid first, then the event ID that the SELECT and UPDATE call LastEventID.
                    sqlCmd = "INSERT INTO Remote_Events VALUES ('" + sourceGuid.ToString() + "', " + eventID.ToString() + ")";
                }
                var SqInsert = new ScriptQuery(sqlCmd);
                sqda.ExecuteNonQuery(SqInsert);
                // Returning here still runs the finally block, which commits and closes the
                // connection.
                return;

            }
            catch (Exception ex)
            {
                // The error is rethrown as a new Exception that carries only the original message
                // text.
                throw new Exception("Faild to insert the user. exception : " + ex.Message);
            }
            finally
            {
                // Commit and close run in finally, after either the write or the rethrow.
                sqda.CommitTransaction();
                sqda.CloseConnection();
            }
        }

        #endregion

        /// <summary>
        /// Remove all Events of OverSeer
        /// </summary>
        public override void RemoveAllEvents()
        {
            ScriptQuery sqDeleteQuery;
            List<ScriptQuery> sqScripts = new List<ScriptQuery>();

            // The detail tables Ev_SystemEvents and Ev_PQEvents, which the event queries join to
            // Ev_Events by ID, are emptied before Ev_Events itself. All three statements are
            // passed to one ExecuteNonQuery call.
            sqDeleteQuery = new ScriptQuery("DELETE FROM Ev_SystemEvents");
            sqScripts.Add(sqDeleteQuery);
            sqDeleteQuery = new ScriptQuery("DELETE FROM Ev_PQEvents");
            sqScripts.Add(sqDeleteQuery);
            sqDeleteQuery = new ScriptQuery("DELETE FROM Ev_Events");
            sqScripts.Add(sqDeleteQuery);

            // The using block disposes the agent once the scripts finish or throw; errors are not
            // caught here.
            using (SQLiteDataAgent sqda = new SQLiteDataAgent(ConnectionString))
            {
                sqda.ExecuteNonQuery(sqScripts);
            }
        }

        /// <summary>
        /// Removing all events by time
        /// </summary>
        public override void RemoveAllPQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents)
        {
            ScriptQuery sqDeleteQuery;
            List<ScriptQuery> sqScripts = new List<ScriptQuery>();
            // IDs are gathered into a temp table first because the time columns live in
            // Ev_PQEvents, and once those rows are deleted the matching Ev_Events rows could no
            // longer be found by time. DROP IF EXISTS clears any table left on the connection so
            // the CREATE does not fail.
            string strRemoveQuery = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            ScriptQuery sqSelectTimeIDQuery = new ScriptQuery(strRemoveQuery);
            sqScripts.Add(sqSelectTimeIDQuery);
            // With isDeleteOverlapEvents, any event that overlaps the window is removed, using
            // strict comparisons: for a window of 100 to 200, an event from 50 to 120 goes but one
            // from 50 to 100 stays. Otherwise only events fully inside the window go, with
            // inclusive bounds: 100 to 200 goes, 90 to 150 stays.
            if (isDeleteOverlapEvents)
            {
                strRemoveQuery = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE " +
                         endTimeTicks + " > StartTime AND " +
                         startTimeTicks + " < EndTime;";
            }
            else
            {
                strRemoveQuery = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE " +
                         startTimeTicks + " <= StartTime AND " +
                         endTimeTicks + " >= EndTime;";
            }
            sqSelectTimeIDQuery = new ScriptQuery(strRemoveQuery);
            sqScripts.Add(sqSelectTimeIDQuery);
            // Both deletes use the same ID set, so an Ev_Events row is removed exactly when its
            // Ev_PQEvents row is. The temp table is dropped at the end.
            strRemoveQuery = "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            strRemoveQuery += "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            strRemoveQuery += "DROP TABLE TimeIDTableTEMP;";
            sqDeleteQuery = new ScriptQuery(strRemoveQuery);
            sqScripts.Add(sqDeleteQuery);
            // SQLite temp tables are visible only on the connection that created them, so the
            // three scripts must run on one connection, in list order.
            using (SQLiteDataAgent sqda = new SQLiteDataAgent(ConnectionString))
            {
                sqda.ExecuteNonQuery(sqScripts);
            }
        }

        /// <summary>
        /// Removes  all system events between THE start and end time 
        /// </summary>
        /// <param name="startTimeTicks"></param>
        /// <param name="endTimeTicks"></param>
        public override void RemoveAllSystemEventsInTimeRange(long startTimeTicks, long endTimeTicks)
        {
            ScriptQuery sqDeleteQuery;
            List<ScriptQuery> sqScripts = new List<ScriptQuery>();
            // Follows the same temp-table steps as the PQ deletion, keyed on Ev_SystemEvents.
            ScriptQuery sqSelectTimeIDQuery = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ");
            sqScripts.Add(sqSelectTimeIDQuery);
            // The window is half-open. For a window of 100 to 200, StartTime 100 is deleted and
            // StartTime 200 is kept, unlike the inclusive BETWEEN that GetSystemEvents uses when
            // reading.
            sqSelectTimeIDQuery = new ScriptQuery("INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_SystemEvents WHERE " +
                    startTimeTicks + " <= StartTime AND StartTime < " + endTimeTicks);
            sqScripts.Add(sqSelectTimeIDQuery);
            sqDeleteQuery = new ScriptQuery(
                  "DELETE FROM Ev_SystemEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                  "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                  "DROP TABLE TimeIDTableTEMP;");
            sqScripts.Add(sqDeleteQuery);
            using (SQLiteDataAgent sqda = new SQLiteDataAgent(ConnectionString))
            {
                sqda.ExecuteNonQuery(sqScripts);
            }
        }

        #region Log

        /// <summary>
        /// Writes one log record. When IsContainsLogData is set, a second row with trace, system
        /// information and exception details goes to Log_Data under the same ID.
        /// </summary>
        public override void InsertLogEventRecord(LogEventRecord logRecord)
        {
            ScriptQuery sqInsertQuery;
            List<ScriptQuery> sqScripts = new List<ScriptQuery>();
            if (logRecord.IsContainsLogData)
            {
                // Level, keyword and time are numbers placed into the SQL text. Message and owner
                // go in as parameters, so their text needs no quoting.
                sqInsertQuery = new ScriptQuery(
                    "INSERT INTO Log_Record (LevelType,Message,KeyWordTag,Owner,LogTime) VALUES (" + ((byte)logRecord.LevelType).ToString() + ",@message," +
                    ((byte)logRecord.KeywordTag).ToString() + ",@owner," + logRecord.LogEventRecordTime.ToString() +");");
                sqInsertQuery.AddParameter("message", logRecord.Message);
                sqInsertQuery.AddParameter("owner", logRecord.Owner);
                sqScripts.Add(sqInsertQuery);

                // last_insert_rowid() takes the rowid of the Log_Record row just inserted on this
                // connection as the Log_Data key. The two scripts must therefore run in this order
                // on one connection, with no other insert between them.
                sqInsertQuery = new ScriptQuery(
                  "INSERT INTO Log_Data VALUES (last_insert_rowid(),@traceData,@systemInfo,@exceptionType,@exceptionData);");
                sqInsertQuery.AddParameter("traceData", logRecord.TraceData);
                sqInsertQuery.AddParameter("systemInfo", logRecord.SystemInformation);
                // A null ExceptionType is stored as an empty string, so this column is never NULL
                // for records written with log data. Reading such records back sets
                // IsContainsLogData even when the other three fields are null.
                sqInsertQuery.AddParameter("exceptionType", logRecord.ExceptionType ?? string.Empty);
                sqInsertQuery.AddParameter("exceptionData", logRecord.ExceptionData);
                sqScripts.Add(sqInsertQuery);
            }
            else
            {
                // Without log data no Log_Data row is written, so the read's LEFT OUTER JOIN
                // returns NULL for the four detail columns.
                sqInsertQuery = new ScriptQuery(
                    "INSERT INTO Log_Record (LevelType,Message,KeyWordTag,Owner,LogTime) VALUES (" + ((byte)logRecord.LevelType).ToString() + ", @message," +
                    ((byte)logRecord.KeywordTag).ToString() + ",@owner," + logRecord.LogEventRecordTime.ToString() + ");");
                sqInsertQuery.AddParameter("message", logRecord.Message);
                sqInsertQuery.AddParameter("owner", logRecord.Owner);
                sqScripts.Add(sqInsertQuery);
            }

            using (SQLiteDataAgent sqda = new SQLiteDataAgent(ConnectionString))
            {
                sqda.ExecuteNonQuery(sqScripts);
            }
        }

        /// <summary>
        /// Returns up to maxNumLogs log records at or above the given level, optionally limited by
        /// owner and by an inclusive LogTime range. Log_Data details are joined in when present.
        /// </summary>
        public override List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime,
                                                       long endTime, int maxNumLogs)
        {
            string sqlQuery;
            // No ORDER BY is added, so the query does not fix which rows the LIMIT keeps.
            string limitQueryStr = " LIMIT " + maxNumLogs.ToString();
            if (string.IsNullOrEmpty(owner))
            {
                // The time condition is left out only when the range is exactly
                // PQZDateTime.MinValue to MaxValue in TicksTelroLor; any other pair filters with
                // BETWEEN.
                if (startTime == PQZDateTime.MinValue.TicksTelroLor &&
                    endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    // LevelType >= level keeps that level and every numerically higher one.
                    sqlQuery = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                               " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE LevelType >= " +
                               ((byte)logEventEnum).ToString() + limitQueryStr;
                }
                else
                {
                    sqlQuery = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                               " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " +
                               "LevelType >= " +
                               ((byte)logEventEnum).ToString() + " AND LogTime BETWEEN " + startTime +
                               " AND " + endTime + limitQueryStr;
                }
            }
            else
            {
                // owner is reused to hold a SQL condition. The name 'system' matches only system
                // rows, while any other name matches that owner's rows plus the system rows, with
                // quotes doubled as in GetSystemEvents.
                if (owner.CompareTo("system") == 0)
                    owner = "Owner = 'system'";
                else
                    owner = "(Owner = '" + owner.Replace("'", "''") + "' OR Owner = 'system')";

                if (startTime == PQZDateTime.MinValue.TicksTelroLor &&
                    endTime == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    sqlQuery = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                               " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + owner + " AND " +
                               "LevelType >= " +
                               ((byte)logEventEnum).ToString() + limitQueryStr;
                }
                else
                {
                    sqlQuery = "SELECT LevelType, Message, KeyWordTag, Owner, LogTime, TraceData, SystemInfo, ExceptionType,ExceptionData FROM Log_Record" +
                               " LEFT OUTER JOIN Log_Data ON Log_Data.ID = Log_Record.ID WHERE " + owner +
                               " AND " +
                               "LevelType >= " +
                               ((byte)logEventEnum).ToString() + " AND LogTime BETWEEN " + startTime +
                               " AND " + endTime + limitQueryStr;
                }
            }

            var logEventRecords = new List<LogEventRecord>();
            var sqQuery = new SelectQuery(sqlQuery);
            // The using block disposes the agent after reading. Unlike the event reads, errors
            // here are not caught and reach the caller.
            using (var sqda = new SQLiteDataAgent(ConnectionString))
            {
                sqda.OpenConnection();
                using (DbDataReader dr = sqda.ExecuteReader(sqQuery))
                {
                    while (dr.Read())
                    {
                        // Columns are read by position, so the SELECT list order must hold:
                        // LevelType, Message, KeyWordTag, Owner, LogTime, then the four Log_Data
                        // columns.
                        var levelType = dr.GetByte(0);
                        var message = dr.GetString(1);
                        var keyword = dr.GetByte(2);
                        var owner2 = dr.GetString(3);
                        var logTime = dr.GetInt64(4);

                        var logEventRecord = new LogEventRecord((LogEventLevelEnum)levelType, message, (KeywordTagEnum)keyword, owner2);
                        logEventRecord.LogEventRecordTime = logTime;
                        // Each non-NULL Log_Data column is copied and marks the record as carrying
                        // log data. Rows with no Log_Data match leave all four columns NULL.
                        if (dr.IsDBNull(5) == false)
                        {
                            logEventRecord.TraceData = dr.GetString(5);
                            logEventRecord.IsContainsLogData = true;
                        }
                        if (dr.IsDBNull(6) == false)
                        {
                            logEventRecord.SystemInformation = dr.GetString(6);
                            logEventRecord.IsContainsLogData = true;
                        }
                        if (dr.IsDBNull(7) == false)
                        {
                            logEventRecord.ExceptionType = dr.GetString(7);
                            logEventRecord.IsContainsLogData = true;
                        }
                        if (dr.IsDBNull(8) == false)
                        {
                            logEventRecord.ExceptionData = dr.GetString(8);
                            logEventRecord.IsContainsLogData = true;
                        }
                        logEventRecords.Add(logEventRecord);
                    }
                }
            }
            return logEventRecords;
        }

        #endregion

    }
}
