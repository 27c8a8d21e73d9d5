/*
 * Stores event containers in SQL Server and reads them back by time window. InsertEventContainer
 * builds one T-SQL script that inserts a common Ev_Events row for each event plus a row in
 * Ev_SystemEvents or Ev_PQEvents. It collects the generated ids in a table variable and writes
 * them back into the container. GetEvents runs a count query and a row query for PQ events, then
 * the same pair for system events, all over one connection. It merges both result sets into one
 * list, sorts that list by the limit type and trims it to the maximum. Filter clauses from
 * BuildPQFiltersQuery and BuildSystemFiltersQuery are appended after each time condition.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using TelroLor;

namespace FENROBEX.ServerDAL
{
    public partial class PQSSQLServerDAL : FENROBEXServerDAL
    {
   
        /// <summary>
        /// Inserts every event of the container in one batch and assigns each event the Ev_Events
        /// id it received by setting SystemIndex. The container object is changed in place. Every
        /// element must be a SystemEvent or a PQEvent; otherwise no additional-data entry is added
        /// for it, and positions in additionalDataAsStringList stop matching container positions.
        /// </summary>
        public override void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            // A null container is rejected before any SQL is built. An empty container still
            // produces a script whose final SELECT uses TOP (0), so no ids are read back.
            if (eventsContainer == null)
                throw new Exception("Event container must not be NULL");

            StringBuilder insertQuery = new StringBuilder();

            SystemEvent systemEvent = null;
            PQEvent eventPQ = null;

            string additionalDataAsString = null;
            // @IDs records the ids in insert order through its Seq identity column, and @ID
            // carries each event's new id into the insert for its subtype row.
            insertQuery.Append("DECLARE @ID bigint; DECLARE @IDs TABLE (Seq int IDENTITY(1,1), ID bigint);");
            List<string> additionalDataAsStringList = new List<string>();
            // Create insert query for events that have this event index
            int eventCountInsert = eventsContainer.Count;
            for (int i = 0; i < eventCountInsert; i++)
            {
                EventBase eventObj = eventsContainer[i];

                // Values are positional, so they follow the column order of Ev_Events. DeviceIndex
                // and Class are written as literals, while status, creator, note and attachments
                // go through parameters suffixed with the loop index; for example, event 2 uses
                // @status2 and @note2.
                insertQuery.Append("INSERT INTO Ev_Events VALUES (" + eventObj.DeviceIndex + "," + (int)eventObj.Class + ",@status" + i + ",@generateBy" + i + ",@note" + i + ",@attachment" + i + ");");
                // SCOPE_IDENTITY takes the id just generated by the Ev_Events insert, and that id
                // must be stored before the subtype insert below reuses @ID.
                insertQuery.Append("SET @ID = SCOPE_IDENTITY(); INSERT INTO @IDs (ID) VALUES (@ID);");
                if (eventObj is SystemEvent)
                {
                    systemEvent = eventObj as SystemEvent;
                    // System events have their additional data serialized here. PQ events already
                    // carry it as a string, which is read at the PQEvent branch.
                    additionalDataAsString = PQZxmlWriter.WriteEventAdditionalData(systemEvent, false);
                    // The list index matches the loop index i, which the parameter loop relies on
                    // when it binds @additionalData + i.
                    additionalDataAsStringList.Add(additionalDataAsString);

                    insertQuery.Append("INSERT INTO Ev_SystemEvents VALUES (@ID, " +
                        systemEvent.StartTime.TicksTelroLor + ", " + systemEvent.Severity + ", @additionalData" + i + ")");
                }
                else if (eventObj is PQEvent)
                {
                    eventPQ = eventObj as PQEvent;

                    // Channels
                    var channelsSet = (eventPQ as PQEvent).Channels;
                    // The PQ table has four channel columns, and unused slots stay 0. Each channel
                    // is written into the next slot in enumeration order, so a set with more than
                    // four channels throws IndexOutOfRangeException.
                    int[] channels = new int[4] { 0, 0, 0, 0 };
                    int phasesToInsert = 0;
                    foreach (int channelIndex in channelsSet)
                    {
                        channels[phasesToInsert] = channelIndex;
                        phasesToInsert++;
                    }

                    // Networks
                    var networkSet = (eventPQ as PQEvent).Networks;
                    // Three network columns are available, and any slot not filled stays 0; the
                    // slot counter is reset and reused for this set.
                    uint[] networks = new uint[3] { 0, 0, 0 };
                    phasesToInsert = 0;
                    foreach (uint network in networkSet)
                    {
                        networks[phasesToInsert] = network;
                        phasesToInsert++;
                    }

                    // Feeders
                    var feederSet = (eventPQ as PQEvent).Feeders;
                    // Feeders follow the same scheme: up to three values, with 0 filling each
                    // unused slot.
                    uint[] feeders = new uint[3] { 0, 0, 0 };
                    phasesToInsert = 0;
                    foreach (uint feeder in feederSet)
                    {
                        feeders[phasesToInsert] = feeder;
                        phasesToInsert++;
                    }

                    additionalDataAsString = (eventPQ as PQEvent).AdditionalData;

                    additionalDataAsStringList.Add(additionalDataAsString);

                    // Deviation NaN is stored as SQL null. Value and Deviation are formatted with
                    // the invariant culture so the decimal separator in the literal is always a
                    // dot.
                    insertQuery.Append(
                        "INSERT INTO Ev_PQEvents(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data) " +
                        "VALUES (@ID, " + eventPQ.StartTime.TicksTelroLor + ", " + eventPQ.EndTime.TicksTelroLor + ", " + eventPQ.Duration.TicksTelroLor + ", " +
                        eventPQ.ConfigurationID + ", " + eventPQ.UserTag + ", " + eventPQ.Severity + ", " + eventPQ.Value.ToString(CultureInfo.InvariantCulture) + ", " + (float.IsNaN(eventPQ.Deviation) ? "null" : eventPQ.Deviation.ToString(CultureInfo.InvariantCulture)) + ", " + channels[0] + ", " + channels[1] + ", " + channels[2] + ", " + channels[3] + ", " + feeders[0] + ", " + feeders[1] + ", " + feeders[2] +
                        ", " + networks[0] + ", " + networks[1] + ", " + networks[2] + ", " + (eventPQ as PQEvent).VoltagePhases.BytePhases + ", @additionalData" + i + "); ");
                }
            }
            // This returns the ids this batch inserted into Ev_Events, last inserted first. Example:
            // for three events that got ids 50, 51 and 52, the reader yields 52, 51, 50.
            insertQuery.Append("SELECT TOP (" + eventCountInsert + ") ID FROM @IDs ORDER BY Seq DESC");
            // The whole script is sent as one command, so every insert and the final id SELECT run
            // as one batch.
            ScriptQuery insertCommand = new ScriptQuery(insertQuery.ToString());
            // Binds the parameters that the script references by index. Each name must match its
            // placeholder exactly, for example @note3 for event 3.
            for (int i = 0; i < eventCountInsert; i++)
            {
                EventBase eventObj = eventsContainer[i];

                additionalDataAsString = additionalDataAsStringList[i];
                insertCommand.AddParameter("additionalData" + i, additionalDataAsString);
                insertCommand.AddParameter("status" + i, (int)eventObj.Status);
                insertCommand.AddParameter("generateBy" + i, eventObj.GeneratedBy);
                insertCommand.AddParameter("note" + i, eventObj.Note);
                insertCommand.AddParameter("attachment" + i, eventObj.Attachments);

            }

            // The ids come back newest first, so the write-back starts at the last container slot
            // and walks backward.
            int index = eventCountInsert - 1;
            using (var sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                using (DbDataReader reader = sqlDataAgent.ExecuteReader(insertCommand))
                {
                    // With three events that got ids 50, 51 and 52, index goes 2, 1, 0 and
                    // receives 52, 51, 50 in turn, so each event gets the id from its own insert.
                    while (reader.Read())
                    {
                        long id = reader.GetInt64(0);
                        eventsContainer[index].SystemIndex = id;
                        index--;
                    }
                }
            }

        }

        /// <summary>
        /// Returns PQ and system events in the time window that pass the filters.
        /// numberOfEntireEvents is set to the total match count of both count queries, regardless
        /// of maxAllowedEvents. A non-empty userName restricts only the system events, to those
        /// generated by 'PQServer' or by that user.
        /// </summary>
        public override EventsContainer GetEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            string systemEventDescription = null;
            ConfigurationParameterAndValueContainer configurationParameters = null;

            // Equal start and end times are allowed and select a single instant.
            if (startTime > endTime)
                throw new Exception("End time must be bigger than start time");

            if (eventFilterContainer == null)
                throw new Exception("Event filter must not be NULL");

            StringBuilder selectPQEventsWithFiltersBase = BuildPQFiltersQuery(eventFilterContainer);

            StringBuilder selectSystemEventsWithFiltersBase = BuildSystemFiltersQuery(eventFilterContainer);

            // replicate same filter to the count query
            string pqFilterNormal = selectPQEventsWithFiltersBase.ToString();
            string systemFilterNormal = selectSystemEventsWithFiltersBase.ToString();


            // The ORDER BY only decides which rows TOP keeps from each table. The merged list is
            // sorted again by start time further down. LimitTypeEnum.None adds no ORDER BY, so TOP
            // keeps rows in whatever order the server returns.
            switch (limitType)
            {
                case LimitTypeEnum.NewestToOldest:
                    selectPQEventsWithFiltersBase.Append(" ORDER BY Ev_Events.ID ASC");
                    selectSystemEventsWithFiltersBase.Append(" ORDER BY Ev_Events.ID ASC");
                    break;

                case (LimitTypeEnum.OldestToNewest):
                    selectPQEventsWithFiltersBase.Append(" ORDER BY Ev_Events.ID DESC");
                    selectSystemEventsWithFiltersBase.Append(" ORDER BY Ev_Events.ID DESC");
                    break;

                case LimitTypeEnum.None:
                    break;
            }

            // Create the query
            string followPQEventsQuery = "SELECT TOP " +
                                         maxAllowedEvents +
                                         " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data, IsMasked " +
                                         "FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                         "WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " +
                                         selectPQEventsWithFiltersBase;

            // Without TOP, this query counts every match. That count can exceed the number of rows
            // actually returned.
            string followPQEventsCountQuery = "SELECT COUNT (Ev_Events.ID) " +
                                         "FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                         "WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " +
                                         pqFilterNormal;


            // select 
            SelectQuery eventsPQSelectCmd = new SelectQuery(followPQEventsQuery);
            eventsPQSelectCmd.AddParameter("startTime", startTime);
            eventsPQSelectCmd.AddParameter("endTime", endTime);

            SelectQuery eventsPQSelectCountCmd = new SelectQuery(followPQEventsCountQuery);
            eventsPQSelectCountCmd.AddParameter("startTime", startTime);
            eventsPQSelectCountCmd.AddParameter("endTime", endTime);

            // A single connection serves all four readers. Each reader is disposed before the next
            // command runs on it.
            SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString);
            PQEvent pqEvent = null;
            SystemEvent systemEvent = null;

            List<EventBase> allEvents = new List<EventBase>();
            // The count starts at zero here and is increased by the PQ count and then by the
            // system count.
            numberOfEntireEvents = 0;
            sqlDataAgent.OpenConnection();
            try
            {
                // If the count query throws, the exception is discarded and the total keeps
                // whatever was added before.
                using (DbDataReader reader = sqlDataAgent.ExecuteReader(eventsPQSelectCountCmd))
                {
                    while (reader.Read())
                    {
                        numberOfEntireEvents = numberOfEntireEvents + (uint)reader.GetInt32(0);
                    }

                }
            }
            catch (Exception e)
            {
            }
            try
            {
                using (DbDataReader reader = sqlDataAgent.ExecuteReader(eventsPQSelectCmd))
                {
                    while (reader.Read())
                    {
                        int type = DataAgent.GetDataReaderValue<int>(reader, "Class");

                        // Get ID for sorting
                        long id = DataAgent.GetDataReaderValue<long>(reader, "ID");

                        // Common event fields
                        long deviceIndex = DataAgent.GetDataReaderValue<long>(reader, "DeviceID");
                        byte status = DataAgent.GetDataReaderValue<byte>(reader, "EventStatus");
                        string generateBy = DataAgent.GetDataReaderValue<string>(reader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(reader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(reader, "Attachments");


                        // Common to both system event and PQ events
                        long startTimeValue = DataAgent.GetDataReaderValue<long>(reader, "StartTime");
                        long endTimeValue = DataAgent.GetDataReaderValue<long>(reader, "EndTime");
                        long durationValue = DataAgent.GetDataReaderValue<long>(reader, "Duration");

                        // Other
                        int eventConfigurationId = DataAgent.GetDataReaderValue<int>(reader, "Event_Configuration_ID");
                        byte userTag = DataAgent.GetDataReaderValue<byte>(reader, "UserTag");
                        byte severity = DataAgent.GetDataReaderValue<byte>(reader, "Severity");
                        float valueValue = DataAgent.GetDataReaderValue<float>(reader, "Value");
                        float deviation = DataAgent.GetDataReaderValue<float>(reader, "Deviation");

                        // Now create channels set for event
                        int ch1 = DataAgent.GetDataReaderValue<int>(reader, "CH_a");
                        int ch2 = DataAgent.GetDataReaderValue<int>(reader, "CH_b");
                        int ch3 = DataAgent.GetDataReaderValue<int>(reader, "CH_c");
                        int ch4 = DataAgent.GetDataReaderValue<int>(reader, "CH_d");
                        // A HashSet collapses repeated values, including the 0 padding written at
                        // insert. Stored channels 1, 2, 0, 0 read back as {1, 2, 0}, and 0, 0, 0,
                        // 0 reads back as {0}.
                        HashSet<int> chennels = new HashSet<int>();
                        chennels.Add(ch1);
                        chennels.Add(ch2);
                        chennels.Add(ch3);
                        chennels.Add(ch4);

                        // Now create feeders set for event
                        uint feeder1 = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_a");
                        uint feeder2 = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_b");
                        uint feeder3 = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_c");
                        HashSet<uint> feeders = new HashSet<uint>();
                        feeders.Add(feeder1);
                        feeders.Add(feeder2);
                        feeders.Add(feeder3);

                        // Now create Networks set for event
                        uint network1 = DataAgent.GetDataReaderValue<uint>(reader, "Network_a");
                        uint network2 = DataAgent.GetDataReaderValue<uint>(reader, "Network_b");
                        uint network3 = DataAgent.GetDataReaderValue<uint>(reader, "Network_c");
                        HashSet<uint> networks = new HashSet<uint>();
                        networks.Add(network1);
                        networks.Add(network2);
                        networks.Add(network3);

                        // get voltage phases
                        byte phases = DataAgent.GetDataReaderValue<byte>(reader, "Phases");



                        string additionalDataString = DataAgent.GetDataReaderValue<string>(reader, "Additional_Data");

                        bool isMasked = DataAgent.GetDataReaderValue<bool>(reader, "IsMasked");

                        // The tick values written at insert through TicksTelroLor are turned back
                        // into PQZDateTime and PQZTimeSpan objects.
                        PQZDateTime eventStartTime = new PQZDateTime(startTimeValue);
                        PQZDateTime eventEndTime = new PQZDateTime(endTimeValue);

                        EventPhases voltagePhases = new EventPhases(phases);
                        PQZTimeSpan duration = new PQZTimeSpan(durationValue);

                        // The byte column is cast straight to the enum, so a stored value with no
                        // enum member still produces an enum value without an error.
                        EventStatusEnum castedStatus = (EventStatusEnum)status;

                        pqEvent = new PQEvent(id, ServerGuid, (EventClass)type, eventStartTime, eventEndTime, duration, eventConfigurationId, voltagePhases, valueValue,
                                              userTag, severity, deviation, chennels, networks, feeders, additionalDataString, isMasked, deviceIndex, generateBy, note, attachments, castedStatus);

                        // PQ events are added first. System events are appended after them, and
                        // the final sort interleaves the two by start time.
                        allEvents.Add(pqEvent);
                    }

                }

                // Now select system events.
                if (string.IsNullOrEmpty(userName))
                {
                    // With no user name, the time bounds are embedded as numeric literals. The
                    // startTime and endTime parameters are still added below, even though this
                    // text does not reference them.
                    followPQEventsQuery = "SELECT TOP " +
                                              maxAllowedEvents +
                                              " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked " +
                                              "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                              "WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime +
                                              selectSystemEventsWithFiltersBase;

                    followPQEventsCountQuery = "SELECT COUNT (Ev_Events.ID) " +
                                              "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                              "WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + systemFilterNormal;

                }
                else
                {
                    // Limits system events to those generated by 'PQServer' or by the requesting
                    // user. The user name is bound as a parameter.
                    string userNameToSelectText = "(GeneratedBy = 'PQServer' OR GeneratedBy = @userName) AND ";
                    followPQEventsQuery = "SELECT TOP " +
                                              maxAllowedEvents +
                                              " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked " +
                                              "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                              "WHERE " + userNameToSelectText +
                                              "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " +
                                              selectSystemEventsWithFiltersBase;


                    followPQEventsCountQuery = "SELECT COUNT (Ev_Events.ID) " +
                                              "FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                              "WHERE " + userNameToSelectText + "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + systemFilterNormal;
                }

                // select 
                eventsPQSelectCmd = new SelectQuery(followPQEventsQuery);
                eventsPQSelectCmd.AddParameter("startTime", startTime);
                eventsPQSelectCmd.AddParameter("endTime", endTime);

                eventsPQSelectCountCmd = new SelectQuery(followPQEventsCountQuery);
                eventsPQSelectCountCmd.AddParameter("startTime", startTime);
                eventsPQSelectCountCmd.AddParameter("endTime", endTime);

                // @userName is bound only when the query text contains it, that is, when a user
                // name was given.
                if (!string.IsNullOrEmpty(userName))
                {
                    eventsPQSelectCmd.AddParameter("userName", userName);
                    eventsPQSelectCountCmd.AddParameter("userName", userName);
                }
                try
                {
                    // As with the PQ count, a failure here is swallowed. numberOfEntireEvents then
                    // holds only the PQ total.
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(eventsPQSelectCountCmd))
                    {
                        while (reader.Read())
                        {
                            numberOfEntireEvents = numberOfEntireEvents + (uint)reader.GetInt32(0);
                        }

                    }
                }
                catch (Exception e)
                {
                }
                using (DbDataReader reader = sqlDataAgent.ExecuteReader(eventsPQSelectCmd))
                {
                    while (reader.Read())
                    {
                        // Get ID for sorting
                        long id = DataAgent.GetDataReaderValue<long>(reader, "ID");

                        // Common event fields
                        long deviceIndex = DataAgent.GetDataReaderValue<long>(reader, "DeviceID");
                        int type = DataAgent.GetDataReaderValue<int>(reader, "Class");
                        byte status = DataAgent.GetDataReaderValue<byte>(reader, "EventStatus");
                        string generateBy = DataAgent.GetDataReaderValue<string>(reader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(reader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(reader, "Attachments");

                        // Other
                        byte severity = DataAgent.GetDataReaderValue<byte>(reader, "Severity");

                        // Common to both system event and PQ events
                        long startTimeValue = DataAgent.GetDataReaderValue<long>(reader, "StartTime");

                        string additionalDataAsString = DataAgent.GetDataReaderValue<string>(reader, "Additional_Data");

                        bool isMasked = DataAgent.GetDataReaderValue<bool>(reader, "IsMasked");

                        // Parses the stored additional data into a description and configuration
                        // parameters. Both values are passed into the SystemEvent constructor.
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalDataAsString, out systemEventDescription, out configurationParameters, null);
                        PQZDateTime eventStartTime = new PQZDateTime(startTimeValue);
                        EventStatusEnum castedStatus = (EventStatusEnum)status;

                        systemEvent = new SystemEvent(id, ServerGuid, (EventClass)type, eventStartTime, severity, systemEventDescription, configurationParameters, deviceIndex, isMasked, generateBy, note, attachments, castedStatus);

                        allEvents.Add(systemEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the row queries reach the caller. The finally block closes the
                // connection first.
                throw ex;
            }
            finally
            {
                sqlDataAgent.CloseConnection();
            }

            // Select events according to limit given.
            switch (limitType)
            {
                // Sorting is needed because up to maxAllowedEvents rows come from each table
                // separately. NewestToOldest sorts the merged list with SortAscStartTime, and
                // OldestToNewest sorts it with SortDescStartTime.
                case LimitTypeEnum.NewestToOldest:
                    SortAscStartTime sort = new SortAscStartTime();
                    allEvents.Sort(sort);
                    break;

                case LimitTypeEnum.OldestToNewest:
                    SortDescStartTime sortS = new SortDescStartTime();
                    allEvents.Sort(sortS);
                    break;

                case LimitTypeEnum.None:
                    break;
            }

            // Each table contributed up to maxAllowedEvents rows, so the merged list can hold
            // twice that. With a maximum of 100, 100 PQ rows and 60 system rows give 160, and
            // after sorting the first 100 are kept.
            if (allEvents.Count > maxAllowedEvents)
            {
                // GetRange returns a new list with the first maxAllowedEvents entries in sorted
                // order. With LimitTypeEnum.None, the kept entries are simply the first ones in
                // the merged order, PQ events first.
                allEvents = allEvents.GetRange(0, (int)maxAllowedEvents);
            }

            // Wraps the merged, sorted and trimmed list in a new container. The returned container
            // can be empty when no rows match.
            return new EventsContainer(allEvents);
        }

    }
}
