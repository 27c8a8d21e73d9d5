/*
 * Reads, counts and deletes power-quality and system events stored in PostgreSQL, keeps a
 * last-event ID per remote source GUID, and writes log records. The two read methods check the
 * time window and get a filter fragment from BuildPQFiltersQuery or BuildSystemFiltersQuery. They
 * append it to a COUNT query for the total and to an ordered, limited SELECT for the rows, running
 * both on one PostgreSQLDataAgent connection. Each row is mapped to a PQEvent or SystemEvent, and
 * the list is re-sorted by start time. Ev_Events holds the shared ID and columns, joined
 * one-to-one by ID with Ev_PQEvents or Ev_SystemEvents, and the delete methods clear the subtype
 * rows before the Ev_Events rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.DataBase.DBFramework;
using TelroLor;
using FENROBEX.PQZxml;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.PowerQuality;
using FENROBEX.PQZIP;
using FENROBEX.Data.Events.Log;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    /// <summary>
    /// Represents a FENROBEX server DAL of PostgreSQL database.
    /// </summary>
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Returns all PQEvents that are exist between startTime and endTime timestamp.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="eventFilterContainer">Event filter container.</param>
        /// <param name="maxAllowedEvents">Max allowed event.</param>
        /// <param name="eventsDescription">events Description</param>
        /// <param name="limitType">Entire filter limit type.</param>
        /// <param name="numberOfEntireEvents">Number of entire events between start and end time.</param>
        /// <param name="isGetAlsoSingleAggregated">Is also get single aggregated events.</param>
        /// <param name="isGetStartedEvents">Is also get the first event in each time object.</param>
        /// <returns>Events list.</returns>
        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            // Equal start and end times are accepted; only a window whose start is strictly later
            // than its end is rejected.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            // The fragment is concatenated straight after the time condition in both the count and
            // row queries, so its text must continue that WHERE clause on its own.
            StringBuilder eventsBuilder = BuildPQFiltersQuery(eventFilterContainer);
            StringBuilder systemEventsBuilder = BuildSystemFiltersQuery(eventFilterContainer);

            // Get number of entire events
            numberOfEntireEvents = 0;

            // The filter text is captured before ORDER BY and LIMIT are appended to the same
            // StringBuilder, so the count query gets the filters without ordering or a row cap.
            string pqFiltersScript = eventsBuilder.ToString();

            // Get pq events
            switch (limitType)
            {
                // Ordering is by event ID, not by time: Top keeps the lowest IDs and Last the
                // highest, and the LIMIT below cuts that ordered set.
                case LimitTypeEnum.Top:
                    eventsBuilder.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.Last:
                    eventsBuilder.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                // With no ORDER BY, PostgreSQL decides which rows the LIMIT keeps and in what
                // order.
                case LimitTypeEnum.None:
                    // Just leave the order
                    break;
            }
            // maxAllowedEvents is unsigned, so the clause is always a non-negative number; 0
            // returns no rows while the count is still computed.
            eventsBuilder.Append(" LIMIT " + maxAllowedEvents);
            // An event is kept when it overlaps the window, including events that only touch its
            // edges. For the window 100–200, an event at 50–120 or 200–300 is included and one at
            // 201–300 is not.
            string getPQEventsScript = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= " + endTime + " AND Ev_PQEvents.EndTime >= " + startTime + eventsBuilder;

            // Get number of entire events
            string getNumberOfEntireEventsScript = "SELECT COUNT(Ev_Events.ID) FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= " + endTime + " AND Ev_PQEvents.EndTime >= " + startTime + pqFiltersScript;

            SelectQuery readPQEventsQuery = new SelectQuery(getPQEventsScript);
            SelectQuery readCountQuery = new SelectQuery(getNumberOfEntireEventsScript);
            // One agent serves both queries; the count reader is disposed before the event reader
            // is opened on the same connection.
            PostgreSQLDataAgent readPQEventsDA = new PostgreSQLDataAgent(ConnectionString);

            PQEvent pqEvent = null;
            List<PQEvent> retVal = new List<PQEvent>();
            try
            {
                readPQEventsDA.OpenConnection();

                // Get number of entire events
                try
                {
                    // COUNT yields a single row, so the loop adds the one bigint value, cast to
                    // uint, to the out parameter that was set to zero above.
                    using (DbDataReader eventCountReader = readPQEventsDA.ExecuteReader(readCountQuery))
                    {
                        while (eventCountReader.Read())
                        {
                            numberOfEntireEvents += (uint)eventCountReader.GetInt64(0);
                        }
                    }                    
                }
                catch(Exception ex)
                {

                }

                // Columns are fetched by name, so every name read below must appear in the SELECT
                // list built above.
                using (DbDataReader eventReader = readPQEventsDA.ExecuteReader(readPQEventsQuery))
                {
                    while (eventReader.Read())
                    {
                        // Class is read as int and later narrowed to ushort before the cast to
                        // EventClass.
                        int eventClassValue = DataAgent.GetDataReaderValue<int>(eventReader, "Class");
                        long eventID = DataAgent.GetDataReaderValue<long>(eventReader, "ID");

                        long eventDeviceID = DataAgent.GetDataReaderValue<long>(eventReader, "DeviceID");
                        byte statusValue = DataAgent.GetDataReaderValue<byte>(eventReader, "EventStatus");
                        string generatedBy = DataAgent.GetDataReaderValue<string>(eventReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(eventReader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(eventReader, "Attachments");
                        long startTimeLong = DataAgent.GetDataReaderValue<long>(eventReader, "StartTime");
                        long endTimeLong = DataAgent.GetDataReaderValue<long>(eventReader, "EndTime");
                        long durationLong = DataAgent.GetDataReaderValue<long>(eventReader, "Duration");
                        int eventConfigurationID = DataAgent.GetDataReaderValue<int>(eventReader, "Event_Configuration_ID");
                        byte userTag = DataAgent.GetDataReaderValue<byte>(eventReader, "UserTag");
                        byte severity = DataAgent.GetDataReaderValue<byte>(eventReader, "Severity");
                        float value = DataAgent.GetDataReaderValue<float>(eventReader, "Value");
                        float deviation = DataAgent.GetDataReaderValue<float>(eventReader, "Deviation");
                        int CH_a = DataAgent.GetDataReaderValue<int>(eventReader, "CH_a");
                        int CH_b = DataAgent.GetDataReaderValue<int>(eventReader, "CH_b");
                        int CH_c = DataAgent.GetDataReaderValue<int>(eventReader, "CH_c");
                        int CH_d = DataAgent.GetDataReaderValue<int>(eventReader, "CH_d");
                        uint Feeder_a = DataAgent.GetDataReaderValue<uint>(eventReader, "Feeder_a");
                        uint Feeder_b = DataAgent.GetDataReaderValue<uint>(eventReader, "Feeder_b");
                        uint Feeder_c = DataAgent.GetDataReaderValue<uint>(eventReader, "Feeder_c");
                        uint Network_a = DataAgent.GetDataReaderValue<uint>(eventReader, "Network_a");
                        uint Network_b = DataAgent.GetDataReaderValue<uint>(eventReader, "Network_b");
                        uint Network_c = DataAgent.GetDataReaderValue<uint>(eventReader, "Network_c");
                        byte phasesByte = DataAgent.GetDataReaderValue<byte>(eventReader, "Phases");
                        string additionalData = DataAgent.GetDataReaderValue<string>(eventReader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(eventReader, "IsMasked");

                        // Build event
                        PQZDateTime startDateTime = new PQZDateTime(startTimeLong);
                        PQZDateTime endDateTime = new PQZDateTime(endTimeLong);
                        // Channels, feeders and networks are collected into sets, so repeated
                        // values collapse. For example, CH_a=1, CH_b=1, CH_c=2, CH_d=0 gives the
                        // three-element set {1, 2, 0}.
                        HashSet<int> CH = new HashSet<int>();
                        CH.Add(CH_a);
                        CH.Add(CH_b);
                        CH.Add(CH_c);
                        CH.Add(CH_d);
                        HashSet<uint> feeder = new HashSet<uint>();
                        feeder.Add(Feeder_a);
                        feeder.Add(Feeder_b);
                        feeder.Add(Feeder_c);
                        HashSet<uint> network = new HashSet<uint>();
                        network.Add(Network_a);
                        network.Add(Network_b);
                        network.Add(Network_c);
                        // The raw Phases byte is handed to EventPhases unchanged.
                        EventPhases phases = new EventPhases(phasesByte);
                        PQZTimeSpan duration = new PQZTimeSpan(durationLong);
                        // An enum cast does not check its range, so a stored status byte with no
                        // named member stays as its plain numeric value.
                        EventStatusEnum curStatus = (EventStatusEnum)statusValue;

                        // Each event is stamped with this server's ServerGuid, and the last two
                        // arguments are always null and float.NaN in this method.
                        pqEvent = new PQEvent(eventID,
                            ServerGuid,
                            (EventClass)(ushort)eventClassValue,
                            startDateTime,
                            endDateTime,
                            duration,
                            eventConfigurationID,
                            phases,
                            value,
                            userTag,
                            severity,
                            deviation,
                            CH,
                            network,
                            feeder,
                            additionalData,
                            isMasked,
                            eventDeviceID,
                            generatedBy,
                            note,
                            attachments, curStatus, null, float.NaN);

                        retVal.Add(pqEvent);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Disposing in finally releases the connection whether the reads complete or
                // throw.
                readPQEventsDA.Dispose();
            }

            // Sort in specific way
            switch (limitType)
            {
                // The database picked rows by ID, and the list is re-sorted here by start time.
                // With IDs 5 (start 300) and 6 (start 100), Top returns 6 before 5 and Last
                // returns 5 before 6.
                case LimitTypeEnum.Top:
                    SortEvents.SortAscStartTime comparer = new SortEvents.SortAscStartTime();
                    retVal.Sort(comparer);
                    break;
                case LimitTypeEnum.Last:
                    SortEvents.SortDescStartTime comparer2 = new SortEvents.SortDescStartTime();
                    retVal.Sort(comparer2);
                    break;
                // None keeps the rows in the order the reader returned them.
                case LimitTypeEnum.None:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns all system events between startTime and endTime timestamp.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="eventFilterContainer">Event filter container.</param>
        /// <param name="maxAllowedEvents">Max allowed event.</param> 
        /// <param name="limitType">Entire filter limit type.</param>
        /// <param name="numberOfEntireEvents">Number of entire events between start and end time.</param>
        /// <param name="userName">user Name</param>
        /// <returns>Events list.</returns>
        public override List<SystemEvent> GetSystemEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            // As with PQ events, equal start and end times pass and only a reversed window throws.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            List<SystemEvent> retVal = new List<SystemEvent>();

            // The two builders come from the same container. ORDER BY and LIMIT are appended only
            // to the first, so the second stays a plain filter for the count query.
            StringBuilder systemEventsBuilder = BuildSystemFiltersQuery(eventFilterContainer);
            StringBuilder systemBuilder = BuildSystemFiltersQuery(eventFilterContainer);

            // Get number of entire events
            numberOfEntireEvents = 0;

            // Get system events
            switch (limitType)
            {
                case LimitTypeEnum.Top:
                    systemEventsBuilder.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.Last:
                    systemEventsBuilder.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.None:
                    // Just leave the order
                    break;
            }
            // The cap is unsigned, so 0 yields an empty list while the count is still filled.
            systemEventsBuilder.Append(" LIMIT " + maxAllowedEvents);

            // Build query script
            string getSystemEventsScript = "";
            string getNumberOfEntireEvents = "";
            // With a null or empty user name, events are not restricted by who generated them.
            if (string.IsNullOrEmpty(userName))
            {
                // System events have only a start time, and BETWEEN is inclusive at both ends, so
                // an event starting exactly at startTime or endTime is returned.
                getSystemEventsScript = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemEventsBuilder;
                getNumberOfEntireEvents = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemBuilder;
            }
            else
            {
                // This limits results to events generated by PQServer or by this user, and the
                // trailing AND joins the time condition. Replace doubles each single quote,
                // turning a'b into a''b, so the name remains one SQL string literal.
                string generatedBy = "(GeneratedBy = 'PQServer' OR GeneratedBy = '" + userName.Replace("'", "''") +"') AND ";

                getSystemEventsScript = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " + generatedBy + "Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemEventsBuilder;
                getNumberOfEntireEvents = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " + generatedBy + "Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemBuilder;
            }            

            // Initialize query
            SelectQuery readSystemEventsQuery = new SelectQuery(getSystemEventsScript);
            SelectQuery readSystemEventsCount = new SelectQuery(getNumberOfEntireEvents);
            PostgreSQLDataAgent readSystemEventsDA = new PostgreSQLDataAgent(ConnectionString);

            // These locals are declared once and reassigned on every row; lineFrequency and
            // container are overwritten by the out parameters of the XML reader on each iteration.
            long statusValue;
            string lineFrequency = null;
            long systemEventStartTime, deviceID;
            int systemEventClassValue;
            byte severity;
            bool isMasked;

            SystemEvent systemEvent = null;
            PQZDateTime systemEventStartTimeDataTime;
            ConfigurationParameterAndValueContainer container = null;

            try
            {
                // Both readers run one after the other on this single opened connection.
                readSystemEventsDA.OpenConnection();

                // Get number of entire events
                using (DbDataReader eventCountReader = readSystemEventsDA.ExecuteReader(readSystemEventsCount))
                {
                    // The single COUNT row adds its bigint value, cast to uint, to the
                    // zero-initialised total.
                    while (eventCountReader.Read())
                    {
                        numberOfEntireEvents += (uint)eventCountReader.GetInt64(0);
                    }
                }

                using (DbDataReader eventReader = readSystemEventsDA.ExecuteReader(readSystemEventsQuery))
                {
                    while (eventReader.Read())
                    {
                        long eventID = DataAgent.GetDataReaderValue<long>(eventReader, "ID");
                        deviceID = DataAgent.GetDataReaderValue<long>(eventReader, "DeviceID");
                        // EventStatus is read as a byte and widened into a long before the enum
                        // cast below.
                        statusValue = DataAgent.GetDataReaderValue<byte>(eventReader, "EventStatus");
                        string GeneratedBy = DataAgent.GetDataReaderValue<string>(eventReader, "GeneratedBy");
                        string Note = DataAgent.GetDataReaderValue<string>(eventReader, "Note");
                        string Attachments = DataAgent.GetDataReaderValue<string>(eventReader, "Attachments");
                        systemEventClassValue = DataAgent.GetDataReaderValue<int>(eventReader, "Class");
                        severity = DataAgent.GetDataReaderValue<byte>(eventReader, "Severity");
                        systemEventStartTime = DataAgent.GetDataReaderValue<long>(eventReader, "StartTime");
                        string SystemEventsAdditionalData = DataAgent.GetDataReaderValue<string>(eventReader, "Additional_Data");
                        isMasked = DataAgent.GetDataReaderValue<bool>(eventReader, "IsMasked");

                        // Build event
                        PQZxmlReader.ReadSystemEventAdditionalData(SystemEventsAdditionalData, out lineFrequency, out container);

                        systemEventStartTimeDataTime = new PQZDateTime(systemEventStartTime);
                        EventStatusEnum currentStatus = (EventStatusEnum)statusValue;

                        systemEvent = new SystemEvent(eventID,
                        ServerGuid,
                        (EventClass)(ushort)systemEventClassValue,
                        systemEventStartTimeDataTime,
                        severity,
                        lineFrequency,
                        container, deviceID, isMasked, GeneratedBy, Note, Attachments, currentStatus);

                        retVal.Add(systemEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                // The bare throw passes any failure to the caller with its original stack trace,
                // after the finally block disposes the agent.
                throw;
            }
            finally
            {
                readSystemEventsDA.Dispose();
            }

            // Sort in specific way
            switch (limitType)
            {
                // As with PQ events, rows selected by ID order are re-sorted by start time for Top
                // and Last.
                case LimitTypeEnum.Top:
                    SortEvents.SortAscStartTime comparer = new SortEvents.SortAscStartTime();
                    retVal.Sort(comparer);
                    break;
                case LimitTypeEnum.Last:
                    SortEvents.SortDescStartTime comparer2 = new SortEvents.SortDescStartTime();
                    retVal.Sort(comparer2);
                    break;
                case LimitTypeEnum.None:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the last event id.
        /// If there are no events, returns -1.
        /// </summary>
        /// <returns>The last event id.</returns>
        public override long GetLastEventID()
        {
            // On an empty table, MAX returns one row holding NULL rather than no row.
            SelectQuery selectLastEventID = new SelectQuery("SELECT MAX(ID) FROM Ev_Events");
            long lastEventId = -1;
            // The using block disposes the agent, and with it the connection, whether the read
            // completes or throws.
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader eventIdReader = dataAgent.ExecuteReader(selectLastEventID))
                {
                    while (eventIdReader.Read())
                    {
                        // Skipping the NULL that MAX yields on an empty table leaves the result at
                        // -1.
                        if (!eventIdReader[0].Equals(DBNull.Value))
                        {
                            lastEventId = (long)eventIdReader.GetInt64(0);
                        }
                    }
                }
            }
            return lastEventId;
        }

        /// <summary>
        /// Insert the remote event id.
        /// </summary>
        /// <param name="sourceGuid">Source Guid</param>
        /// <param name="eventID">Last Underlaying Event ID</param>
        public override void InsertRemoteEvent(Guid sourceGuid, long eventID)
        {
            // The method writes an insert-or-update by first checking for a row with this GUID,
            // then issuing either UPDATE or INSERT.
            bool isRecordFound = false;

            string script = "SELECT LastEventID FROM Remote_Events WHERE Guid = '" + sourceGuid.ToString() + "'"; 

            SelectQuery selectQuery = new SelectQuery(script);
            PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString);

            postgreSQLDataAgent.OpenConnection();
            // The transaction starts before the SELECT, so the existence check and the write run
            // inside it on one connection.
            postgreSQLDataAgent.BeginTransaction();

            try
            {
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(selectQuery))
                {
                    // Any returned row sets the flag; how many rows match does not change the
                    // outcome.
                    while (reader.Read())
                    {
                        isRecordFound = true;
                    }
                }

                if (isRecordFound)
                {
                    script = "UPDATE Remote_Events SET LastEventID = " + eventID.ToString() + " WHERE Guid = '" + sourceGuid.ToString() + "'";
                }
                else
                {
                    // The INSERT lists no columns, so it depends on the table's column order being
                    // GUID then last event ID.
                    script = "INSERT INTO Remote_Events VALUES ('" + sourceGuid.ToString() +
                        "', " + eventID.ToString() +
                        ")";
                }

                ScriptQuery scriptQuery1 = new ScriptQuery(script);

                postgreSQLDataAgent.ExecuteNonQuery(scriptQuery1);

                return;
            }
            catch (Exception e)
            {
                // The caller receives a new Exception whose message carries only the original
                // exception's message text.
                throw new Exception("Faild to insert the user. exception : " + e.Message);
            }
            finally
            {
                // Because this is a finally block, it also runs after the return in the try block,
                // committing and closing on that path.
                postgreSQLDataAgent.CommitTransaction();
                postgreSQLDataAgent.CloseConnection();
            }            
        }

        /// <summary>
        /// Returns the last event id stored for the remote source.
        /// If there is no record, returns -1.
        /// </summary>
        /// <param name="sourceGuid">Source Guid</param>
        /// <returns>The last event id.</returns>
        public override long GetRemoteEvent(Guid sourceGuid)
        {
            // The GUID is written as a quoted string literal in the WHERE clause.
            SelectQuery selectLastEventID = new SelectQuery("SELECT LastEventID FROM Remote_Events WHERE Guid = '" + sourceGuid.ToString() + "'");
            // If no row matches, the loop never runs and -1 is returned.
            long lastEventID = -1;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader eventIdReader = dataAgent.ExecuteReader(selectLastEventID))
                {
                    while (eventIdReader.Read())
                    {
                        // If several rows match, each replaces the last, so the value from the
                        // final row read is returned.
                        lastEventID = (long)eventIdReader.GetInt64(0);
                    }
                }
            }
            return lastEventID;
        }

        /// <summary>
        /// Remove all events.
        /// </summary>
        public override void RemoveAllEvents()
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            // Delete system events
            scriptQuery = new ScriptQuery("DELETE FROM Ev_SystemEvents");
            // Ev_SystemEvents and Ev_PQEvents are cleared before Ev_Events, the table whose IDs
            // they join to.
            scriptQueryList.Add(scriptQuery);

            // Delete PQ events
            scriptQuery = new ScriptQuery("DELETE FROM Ev_PQEvents");
            scriptQueryList.Add(scriptQuery);

            // Delete event key
            scriptQuery = new ScriptQuery("DELETE FROM Ev_Events");
            scriptQueryList.Add(scriptQuery);

            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // The three statements are handed to the agent together, in the order they were
                // added.
                postgreSQLDataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Remove all system events and PQ events between specific time range.
        /// </summary>
        /// <param name="startTimeTicks">Start Time.</param>
        /// <param name="endTimeTicks">End Time.</param>
        /// <param name="isDeleteSystemEvents">Delete system event flag.</param>
        /// <param name="isDeleteOverlapEvents">Delete overlap events.</param>
        public override void RemoveAllEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteSystemEvents, bool isDeleteOverlapEvents)
        {
            // PQ events are always removed; system events are removed only when
            // isDeleteSystemEvents is set.
            RemoveAllPQEventsInTimeRange(startTimeTicks, endTimeTicks, isDeleteOverlapEvents);

            if (isDeleteSystemEvents)
            {
                RemoveAllSystemEventsInTimeRange(startTimeTicks, endTimeTicks);
            }
        }

        /// <summary>
        /// Remove all PQ events between specific time range.
        /// </summary>
        /// <param name="startTimeTicks">Start Time.</param>
        /// <param name="endTimeTicks">End Time.</param>
        /// <param name="isDeleteOverlapEvents">Delete overlap events.</param>
        public override void RemoveAllPQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents)
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            // Drop TimeID table temp if exist.
            string script = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            // The temporary table holds the chosen IDs so both DELETE statements act on the same
            // set. Any copy left in this session is dropped before it is recreated.
            ScriptQuery scriptQuery1 = new ScriptQuery(script);
            scriptQueryList.Add(scriptQuery1);

            // Insert PQEvents ID's to delete in TEMP table.
            if (isDeleteOverlapEvents)
            {
                // In overlap mode the bounds are strict. For the range 100–200, an event at 50–150
                // is removed, while events at 90–100 or 200–250 only touch the edges and are kept.
                script = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE " + endTimeTicks + " > StartTime AND " + startTimeTicks + " < EndTime;";
            }
            else
            {
                // In containment mode, only events lying wholly inside the range, bounds included,
                // are removed. For 100–200, an event at 100–200 goes while one at 50–150 stays.
                script = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE " + startTimeTicks + " <= StartTime AND " + endTimeTicks + " >= EndTime;";
            }
            scriptQuery = new ScriptQuery(script);
            scriptQueryList.Add(scriptQuery);

            // Build to delete all PQ events
            script = "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            // The PQ rows are deleted before the Ev_Events rows that share their IDs, and the
            // temporary table is then dropped.
            script += "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            script += "DROP TABLE TimeIDTableTEMP;";
            scriptQuery = new ScriptQuery(script);
            scriptQueryList.Add(scriptQuery);

            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // The statements run in list order, which the temporary table needs: create, fill,
                // delete, drop.
                postgreSQLDataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Remove all system events between specific time range.
        /// </summary>
        /// <param name="startTimeTicks">Start Time.</param>
        /// <param name="endTimeTicks">End Time.</param>
        public override void RemoveAllSystemEventsInTimeRange(long startTimeTicks, long endTimeTicks)
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            // Drop TimeID table temp if exist.
            string script = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            ScriptQuery scriptQuery1 = new ScriptQuery(script);
            scriptQueryList.Add(scriptQuery1);

            // Insert SystemEvents ID's to delete in TEMP table.
            script = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_SystemEvents WHERE " + startTimeTicks + " <= StartTime AND StartTime < " + endTimeTicks;
            // The range is half-open on start time. For 100–200, an event starting at 100 is
            // removed and one starting at 200 is kept, unlike GetSystemEvents, which includes both
            // ends.
            scriptQuery = new ScriptQuery(script);
            scriptQueryList.Add(scriptQuery);

            // Build to delete all system events
            script = "DELETE FROM Ev_SystemEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                "DROP TABLE TimeIDTableTEMP;";
            // System rows are deleted before their Ev_Events rows, and the temporary table is
            // dropped at the end.
            scriptQuery = new ScriptQuery(script);
            scriptQueryList.Add(scriptQuery);

            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Insert log event record to Log Tables.
        /// </summary>
        /// <param name="logRecord">Log Record.</param>
        public override void InsertLogEventRecord(LogEventRecord logRecord)
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            // A record with log data produces two inserts, one into Log_Record and one into
            // Log_Data; otherwise only the Log_Record insert is built.
            if (logRecord.IsContainsLogData)
            {
                // LevelType and KeywordTag are written as byte numbers and the time is written as
                // inline text, while Message and Owner go through named parameters.
                scriptQuery = new ScriptQuery("INSERT INTO Log_Record (LevelType," +
                    "Message,KeyWordTag,Owner,LogTime) VALUES (" +
                    ((byte)logRecord.LevelType).ToString() + "," +
                    "@message," +
                    ((byte)logRecord.KeywordTag).ToString() + "," +
                    "@owner," +
                    logRecord.LogEventRecordTime.ToString() +
                    ");");

                scriptQuery.AddParameter("message", logRecord.Message);
                scriptQuery.AddParameter("owner", logRecord.Owner);

                scriptQueryList.Add(scriptQuery);

                // PostgreSQL's lastval() returns the most recent sequence value generated in this
                // session. This row therefore takes the ID the preceding Log_Record insert just
                // produced, which holds only if both statements run in this order on one
                // connection.
                scriptQuery = new ScriptQuery("INSERT INTO Log_Data VALUES (lastval(),@traceData,@systemInfo," +
                   "@exceptionType," +
                   "@exceptionData" +
                   ");");

                scriptQuery.AddParameter("traceData", logRecord.TraceData);
                scriptQuery.AddParameter("systemInfo", logRecord.SystemInformation);
                // Concatenating with an empty string turns ExceptionType into text, and a null
                // value becomes an empty string rather than null.
                scriptQuery.AddParameter("exceptionType", "" + logRecord.ExceptionType);
                scriptQuery.AddParameter("exceptionData", logRecord.ExceptionData);

                scriptQueryList.Add(scriptQuery);
            }
            else
            {
                // This branch uses the same Log_Record insert as above, with no Log_Data row
                // following it.
                scriptQuery = new ScriptQuery("INSERT INTO Log_Record (LevelType," +
                   "Message,KeyWordTag,Owner,LogTime) VALUES (" +
                   ((byte)logRecord.LevelType).ToString() + ", " +
                   "@message," +
                   ((byte)logRecord.KeywordTag).ToString() + "," +
                   "@owner," +
                   logRecord.LogEventRecordTime.ToString() +
                   ");");

                scriptQuery.AddParameter("message", logRecord.Message);
                scriptQuery.AddParameter("owner", logRecord.Owner);

                scriptQueryList.Add(scriptQuery);
            }

            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // The one or two statements are sent together in list order, so the Log_Data
                // insert always follows the Log_Record insert it depends on.
                postgreSQLDataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }
    }
}
