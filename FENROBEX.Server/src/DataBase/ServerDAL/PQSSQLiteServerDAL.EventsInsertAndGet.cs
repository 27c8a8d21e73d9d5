/*
 * Writes events to the SQLite store and reads them back for a time window. InsertEventContainer
 * queues, for each event, a parameterized insert into Ev_Events followed by a subtype insert into
 * Ev_SystemEvents or Ev_PQEvents keyed by last_insert_rowid(). It runs them in one transaction
 * with a final select of the newest IDs, which it writes back into the container. GetEvents counts
 * and reads PQ events, then system events, on one connection and transaction, adding both counts
 * into numberOfEntireEvents. It then sorts the merged list by start time and trims it to
 * maxAllowedEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PQZxml;
using System.Data.Common;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Common;
using TelroLor;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    /// <summary>
    /// FENROBEX SQLite server DAL
    /// </summary>
    public partial class PQSSQLiteServerDAL : FENROBEXServerDAL
    {
        ///<Summary>
        /// Insert the given event container into database
        /// - Throw exception on error
        /// </Summary>
        /// <param name="eventsContainer">Given events container</param>
        public override void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            // A null container is rejected before anything is built; an empty container still
            // runs, but its final select is "LIMIT 0", so no IDs are read or written back.
            if (eventsContainer == null)
            {
                throw new Exception("Event container must not be NULL");
            }

            // These hold the current event after the type test and are reassigned on each pass of
            // the loop.
            SystemEvent currentSystemEvent = null;
            PQEvent currentPQEvent = null;
            int length = eventsContainer.Count;
            int i;
            string queryString;
            ScriptQuery query;
            string additionalData = null;
            // Every statement for the whole container is collected here and sent in a single
            // ExecuteReader call inside one transaction.
            List<ScriptQuery> queries = new List<ScriptQuery>();
            for (int j = 0; j < length; j++)
            {
                EventBase eventBase = eventsContainer[j];

                // DeviceIndex and the Class enum (cast to its numeric value) are concatenated into
                // the SQL text, while the four text-like fields are bound as parameters.
                queryString = "INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments) VALUES (" +
                    eventBase.DeviceIndex + "," +
                    (int)(eventBase.Class) + ",@status,@generateBy,@note,@attachment)";
                query = new ScriptQuery(queryString);

                //Status
                query.AddParameter("status", (int)(eventBase.Status));
                //Generate By
                query.AddParameter("generateBy", eventBase.GeneratedBy);
                //Note
                query.AddParameter("note", eventBase.Note);
                //Attachments
                query.AddParameter("attachment", eventBase.Attachments);
                // The base row must be queued before its subtype row, because the subtype insert
                // takes its ID from last_insert_rowid().
                queries.Add(query);


                if (eventBase is SystemEvent)
                {
                    currentSystemEvent = (eventBase as SystemEvent);
                    // System event extra data is serialized to a string by PQZxmlWriter and bound
                    // as the additionalData parameter below.
                    additionalData = PQZxmlWriter.WriteEventAdditionalData(currentSystemEvent, false, null);

                    // last_insert_rowid() yields the Ev_Events row inserted by the statement
                    // queued just before this one, so the two inserts share one ID.
                    queryString = "INSERT INTO Ev_SystemEvents VALUES (last_insert_rowid(), " +
                                  currentSystemEvent.StartTime.TicksTelroLor + ", " +
                                  currentSystemEvent.Severity + ", @additionalData)";
                }
                else
                    if (eventBase is PQEvent)
                    {
                        currentPQEvent = (eventBase as PQEvent);

                        // Each set is copied into fixed slots in iteration order, and unused slots
                        // stay 0; for example, channels {2, 5} are stored as CH_a..CH_d = 2, 5, 0,
                        // 0. Networks and feeders get three slots each.
                        int[] channels = new int[4]; int cnt = 0;
                        HashSet<int> s = currentPQEvent.Channels;
                        foreach (int val in s) { channels[cnt] = val; cnt++; }
                        uint[] networks = new uint[3]; cnt = 0;
                        HashSet<uint> n = currentPQEvent.Networks;
                        foreach (uint val in n) { networks[cnt] = val; cnt++; }
                        uint[] feeders = new uint[3]; cnt = 0;
                        HashSet<uint> f = currentPQEvent.Feeders;
                        foreach (uint val in f) { feeders[cnt] = val; cnt++; }

                        // Unlike system events, PQ additional data is stored as the string already
                        // held on the event, without going through the writer.
                        additionalData = currentPQEvent.AdditionalData;
                        // Value and Deviation are formatted with the invariant culture so the
                        // decimal separator is always "."; a NaN deviation is written as SQL null
                        // rather than as text.
                        queryString = "INSERT INTO Ev_PQEvents(ID, StartTime, EndTime, Duration, Event_Configuration_ID, " +
                                      "UserTag, Severity, Value, Deviation, " +
                                      "CH_a, CH_b, CH_c, CH_d, " +
                                      "Feeder_a, Feeder_b, Feeder_c, " +
                                      "Network_a, Network_b, Network_c, " +
                                      "Phases, Additional_Data) " +
                                      "VALUES (last_insert_rowid(), " +
                                      "" + currentPQEvent.StartTime.TicksTelroLor + ", " +
                                      "" + currentPQEvent.EndTime.TicksTelroLor + ", " +
                                      "" + currentPQEvent.Duration.TicksTelroLor + ", " +
                                      "" + currentPQEvent.ConfigurationID + ", " +
                                      "" + currentPQEvent.UserTag + ", " +
                                      "" + currentPQEvent.Severity + ", " +
                                      "" + currentPQEvent.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                      "" + (float.IsNaN(currentPQEvent.Deviation) ? "null" : currentPQEvent.Deviation.ToString(System.Globalization.CultureInfo.InvariantCulture)) + ", " +
                                      "" + channels[0] + ", " +
                                      "" + channels[1] + ", " +
                                      "" + channels[2] + ", " +
                                      "" + channels[3] + ", " +
                                      "" + feeders[0] + ", " +
                                      "" + feeders[1] + ", " +
                                      "" + feeders[2] + ", " +
                                      "" + networks[0] + ", " +
                                      "" + networks[1] + ", " +
                                      "" + networks[2] + ", " +
                                      "" + currentPQEvent.VoltagePhases.BytePhases + ", " +
                                      "@additionalData" +
                                      "); ";

                    }
                // Both subtype branches bind their extra data under the same parameter name, so
                // one parameterized query serves either table.
                query = new ScriptQuery(queryString);
                //Additional data
                query.AddParameter("additionalData", additionalData);

                queries.Add(query);
            }

            // After all inserts, this select returns the newest length IDs in descending order.
            // For example, with three events given IDs 10, 11 and 12, it yields 12, 11, 10.
            queryString = "SELECT ID FROM Ev_Events ORDER BY ID DESC LIMIT " + length;
            query = new ScriptQuery(queryString);
            queries.Add(query);

            // The index starts at the last event and counts down, matching the descending IDs:
            // event[2]=12, event[1]=11, event[0]=10.
            i = length - 1;
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // The inserts and the ID select share one transaction, so the rows are committed
                // together after the IDs are read.
                dataAgent.BeginTransaction();

                using (DbDataReader dataReader = dataAgent.ExecuteReader(queries))
                {
                    while (dataReader.Read())
                    {
                        long pkID = dataReader.GetInt64(0);
                        // The generated primary key is written into the caller's events through
                        // the container indexer.
                        eventsContainer[i].SystemIndex = pkID;
                        i--;
                    }
                }

                // Commit happens only after every ID is copied back. An exception before this
                // point skips the commit, and the using block disposes the agent.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }
        }

        ///<Summary>
        /// Return the events from the database where StartTime and EndTime between the given values.
        ///If no events occured between the given times, return empty events container
        /// - Throw exception on error
        /// </Summary>
        /// <param name="startTime">Start time to get</param>
        /// <param name="endTime">End time to get</param>
        /// <param name="eventFilterContainer">EventFilter structure for filtering the events</param>
        /// <param name="maxAllowedEvents">Number of events that will be sent in one packet</param>
        /// <param name="eventsDescription">Event descriptions from the device</param>
        /// <param name="numberOfEntireEvents">Return the number of events from DB are in the range</param>
        /// <param name="limitType">LimitType FirstOccured/LastOccured</param>
        /// <param name="userName">User for filtering query string</param>
        /// <returns>Events container</returns>
        public override EventsContainer GetEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            string txtAdditionalData = null;
            ConfigurationParameterAndValueContainer configurations = null;

            // Equal start and end times pass this check, giving a single-instant window.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            // Separate filter clauses are built for the PQ and system queries, since each filters
            // a different joined table.
            StringBuilder eventsFilter = BuildPQFiltersQuery(eventFilterContainer);
            StringBuilder systemsFilter = BuildSystemFiltersQuery(eventFilterContainer);

            // Snapshots are taken before ORDER BY and LIMIT are appended, so the count queries
            // count every match, not just one page.
            string filtersStringForNumOfAllEvents = eventsFilter.ToString();
            string systemFiltersStringForNumOfAllEvents = systemsFilter.ToString();

            // Ordering by Ev_Events.ID makes LIMIT pick the earliest or latest inserted rows;
            // UNLIMITED adds no ordering.
            switch (limitType)
            {
                case LimitTypeEnum.FIRST_OCCURED:
                    eventsFilter.Append(" ORDER BY Ev_Events.ID ASC");
                    systemsFilter.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.LAST_OCCURED:
                    eventsFilter.Append(" ORDER BY Ev_Events.ID DESC");
                    systemsFilter.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.UNLIMITED:
                    break;
                default:
                    break;
            }

            //maximum number of elements that will be sent in one time
            eventsFilter.Append(" LIMIT " + maxAllowedEvents);
            // The limit is appended for every limit type, UNLIMITED included, and it applies to
            // each table separately, so up to twice maxAllowedEvents rows can be merged before the
            // final trim.
            systemsFilter.Append(" LIMIT " + maxAllowedEvents);

            // This is an overlap test: an event is included when it starts no later than endTime
            // and ends no earlier than startTime. For a window of 100–200, an event spanning
            // 150–250 is included, but one spanning 50–99 is not.
            string queryString = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data, IsMasked " +
                                 "FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                 "WHERE Ev_PQEvents.StartTime <= " + endTime +
                                 " AND Ev_PQEvents.EndTime >= " + startTime +
                                 eventsFilter;

            // The count query uses the same join and time window with the unordered, unlimited
            // filter snapshot.
            string countString = "SELECT COUNT(Ev_Events.ID) " +
                                 "FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                 "WHERE Ev_PQEvents.StartTime <= " + endTime +
                                 " AND Ev_PQEvents.EndTime >= " + startTime +
                                 filtersStringForNumOfAllEvents;

            SelectQuery query = new SelectQuery(queryString);
            SelectQuery countQuery = new SelectQuery(countString);
            // The agent is not in a using block; the finally below commits and closes it.
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            PQEvent pqEvent = null;
            SystemEvent currentSystemEvent = null;
            List<EventBase> events = new List<EventBase>();
            // The out value is set before any query runs, so it has a value even if both count
            // queries fail.
            numberOfEntireEvents = 0;

            dataAgent.OpenConnection();
            dataAgent.BeginTransaction();

            // Failures in the count query are swallowed, so numberOfEntireEvents keeps its value
            // and the event queries still run.
            try
            {
                //Get number of all events - has this sql querie
                using (DbDataReader dataReader = dataAgent.ExecuteReader(countQuery))
                {
                    while (dataReader.Read())
                    {
                        // Counts are added rather than assigned, because the system event count is
                        // added to this same total later.
                        numberOfEntireEvents += (uint)(dataReader.GetInt64(0));
                    }
                }

            }
            catch
            {
            }

            try
            {
                //Get PQ events
                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        // Columns are read by name through DataAgent.GetDataReaderValue, so the
                        // order of the SELECT list does not matter here.
                        int deviceClass = DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                        long pkID = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                        long devId = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                        byte status = DataAgent.GetDataReaderValue<byte>(dataReader, "EventStatus");
                        string generatedBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");
                        Int64 start = DataAgent.GetDataReaderValue<Int64>(dataReader, "StartTime");
                        Int64 end = DataAgent.GetDataReaderValue<Int64>(dataReader, "EndTime");
                        Int64 durrString = DataAgent.GetDataReaderValue<Int64>(dataReader, "Duration");
                        int confID = DataAgent.GetDataReaderValue<int>(dataReader, "Event_Configuration_ID");
                        byte userTag = DataAgent.GetDataReaderValue<byte>(dataReader, "UserTag");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");
                        float value = DataAgent.GetDataReaderValue<float>(dataReader, "Value");
                        float deviation = DataAgent.GetDataReaderValue<float>(dataReader, "Deviation");
                        int ch_a = DataAgent.GetDataReaderValue<int>(dataReader, "CH_a");
                        int ch_b = DataAgent.GetDataReaderValue<int>(dataReader, "CH_b");
                        int ch_c = DataAgent.GetDataReaderValue<int>(dataReader, "CH_c");
                        int ch_d = DataAgent.GetDataReaderValue<int>(dataReader, "CH_d");
                        uint feed_a = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_a");
                        uint feed_b = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_b");
                        uint feed_c = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_c");
                        uint net_a = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_a");
                        uint net_b = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_b");
                        uint net_c = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_c");
                        byte bytePhases = DataAgent.GetDataReaderValue<byte>(dataReader, "Phases");
                        string addData = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");


                        PQZDateTime st = new PQZDateTime(start);
                        PQZDateTime en = new PQZDateTime(end);
                        // Stored slots are turned back into sets, so repeated zero fillers
                        // collapse into one. For example, stored channels 2, 5, 0, 0 come back as
                        // {2, 5, 0}.
                        HashSet<int> ch = new HashSet<int>();
                        ch.Add(ch_a);
                        ch.Add(ch_b);
                        ch.Add(ch_c);
                        ch.Add(ch_d);
                        HashSet<uint> fs = new HashSet<uint>();
                        fs.Add(feed_a);
                        fs.Add(feed_b);
                        fs.Add(feed_c);
                        HashSet<uint> ns = new HashSet<uint>();
                        ns.Add(net_a);
                        ns.Add(net_b);
                        ns.Add(net_c);
                        EventPhases ph = new EventPhases(bytePhases);
                        PQZTimeSpan dur = new PQZTimeSpan(durrString);
                        FENROBEX.Data.Events.Enums.EventStatusEnum eventStatus = (FENROBEX.Data.Events.Enums.EventStatusEnum)status;

                        // Each event is tagged with this server's ServerGuid, and the trailing
                        // constructor arguments are always null, NaN, false and null for events
                        // read here.
                        pqEvent = new PQEvent(pkID, ServerGuid, (EventClass)(ushort)deviceClass, st, en, dur, confID, ph, value,
                                                userTag, severity, deviation, ch, ns, fs, addData, isMasked, devId, generatedBy,
                                                note, attachments, eventStatus, null, float.NaN, false, null);
                        events.Add(pqEvent);
                    }
                }


                // With no user name, every matching system event is read. Otherwise only rows
                // generated by 'PQServer' or by the given user are read.
                if (string.IsNullOrEmpty(userName))
                {
                    //Events from device
                    queryString = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked " +
                                  "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                  "WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemsFilter;

                    countString = "SELECT COUNT(Ev_Events.ID) " +
                                  "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " +
                                  "Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemFiltersStringForNumOfAllEvents;
                }
                else
                {
                    //Events from the server and from the given user
                    string userNameString = "(GeneratedBy = 'PQServer' OR GeneratedBy = '" + userName.Replace("'", "''") + "') AND ";
                    queryString = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked " +
                                  "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " +
                                  userNameString + "Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemsFilter;
                    countString = "SELECT COUNT(Ev_Events.ID) " +
                                  "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " +
                                  userNameString + "Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemFiltersStringForNumOfAllEvents;
                }

                query = new SelectQuery(queryString);
                countQuery = new SelectQuery(countString);


               
                // As with the PQ count, errors here are ignored, and the result is added to the PQ
                // total.
                try
                {
                    //Get number of all events
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(countQuery))
                    {
                        while (dataReader.Read())
                        {
                            numberOfEntireEvents += (uint)(dataReader.GetInt64(0));
                        }
                    }

                }
                catch
                {
                }

                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {                 
                        long pkID = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                        long devId = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                        int uw = DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                        byte status = DataAgent.GetDataReaderValue<byte>(dataReader, "EventStatus");
                        string generatedBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");
                        long ticks = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                        string additionalData = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");

                        // The stored extra data string is parsed into text and a configuration
                        // container; the two outer variables are overwritten for each row.
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalData, out txtAdditionalData, out configurations, null);

                        //read int data
                        PQZDateTime startTimeDT = new PQZDateTime(ticks);
                        FENROBEX.Data.Events.Enums.EventStatusEnum s = (EventStatusEnum)status;

                        // The raw Class integer is narrowed to ushort before the cast to
                        // EventClass, the same way as for PQ events.
                        currentSystemEvent = new SystemEvent(pkID, ServerGuid, (EventClass)(ushort)uw, startTimeDT, severity, txtAdditionalData, configurations,
                                                                devId, isMasked, generatedBy, note, attachments, s);
                        events.Add(currentSystemEvent);
                    }
                }

           
            }
            catch (Exception err)
            {
                // The error is rethrown to the caller, and the finally block still commits and
                // closes the connection.
                throw err;
            }
            finally
            {
                // This runs on success and on failure, so the read transaction is always ended and
                // the connection closed.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();

            }

            // The two result sets were each ordered by ID, so the merged list is re-sorted here by
            // start time, ascending or descending to match the limit type.
            switch (limitType)
            {
                case LimitTypeEnum.FIRST_OCCURED:
                    SortEvents.SortAscStartTime sortAscStartTime = new SortEvents.SortAscStartTime();
                    events.Sort(sortAscStartTime);
                    break;
                case LimitTypeEnum.LAST_OCCURED:
                    SortEvents.SortDescStartTime sortDescStartTime = new SortEvents.SortDescStartTime();
                    events.Sort(sortDescStartTime);
                    break;
                case LimitTypeEnum.UNLIMITED:
                    break;
                default:
                    break;
            }

            List<EventBase> listBaseEvents = events;

            // The merged list is cut to maxAllowedEvents. For example, with a limit of 100, 100 PQ
            // events plus 40 system events give 140 sorted entries, and the first 100 are kept.
            if (events.Count > maxAllowedEvents)
                listBaseEvents = events.GetRange(0, (int)maxAllowedEvents);

            // The container is built from the trimmed list. When no event matched, the list is
            // empty, so an empty container is returned.
            return new EventsContainer(listBaseEvents);
        }
    }
}
