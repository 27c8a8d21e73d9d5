/*
 * Stores and reads power-quality and system events in PostgreSQL through PostgreSQLDataAgent. Each
 * event has a common row in Ev_Events plus a row in Ev_PQEvents or Ev_SystemEvents that shares its
 * ID, so inserts write the common row first and take its generated key with lastval(). The update
 * methods change only the common row, except UpdateEventAdditionalData, which writes
 * Additional_Data in the table named by SYSTEM_EVENT_TABLE. GetEvents runs a count and a select
 * for each subtype in one transaction, merges both results, sorts them for the chosen limit type
 * and trims the list to the requested size.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.Data.PowerQuality;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Writes every event of the container in one transaction, then stores the database ID of
        /// each event back into its SystemIndex, so the container items are changed in place.
        /// </summary>
        public override void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            // A null container is rejected before any connection opens. An empty one still runs
            // the lock and a LIMIT 0 select, which returns no rows.
            if (eventsContainer == null) { throw new Exception("Event container must not be NULL"); }

            SystemEvent systemEvent = null;
            PQEvent pqEvent = null;

            string query;
            ScriptQuery insertQuery;
            string additionalData = null;
            List<ScriptQuery> queries = new List<ScriptQuery>();
            // The count is read once and used both for the loop and for the LIMIT of the final ID
            // query, so the container must not change while this method runs.
            int numberOfEvents = eventsContainer.Count;
            // Blocks other inserts into Ev_Events until commit, so this batch's rows stay the newest.
            queries.Add(new ScriptQuery("LOCK TABLE Ev_Events IN EXCLUSIVE MODE"));

            for (int i = 0; i < numberOfEvents; i++)
            {
                EventBase tmpEvent = eventsContainer[i];
                // Device index and class are numbers written into the SQL text, while the text
                // fields go in as parameters. This row must be inserted before its subtype row,
                // because the subtype insert takes its ID from lastval(), the key this session has
                // just produced.
                query = "INSERT INTO Ev_Events " +
                        "(DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments) " +
                        "VALUES (" + tmpEvent.DeviceIndex.ToString() + "," +
                        ((int)tmpEvent.Class).ToString() + ",@status,@generateBy,@note,@attachment)";
                insertQuery = new ScriptQuery(query);
                insertQuery.AddParameter("status", ((int)tmpEvent.Status));
                insertQuery.AddParameter("generateBy", tmpEvent.GeneratedBy);
                insertQuery.AddParameter("note", tmpEvent.Note);
                insertQuery.AddParameter("attachment", tmpEvent.Attachments);
                queries.Add(insertQuery);

                if (tmpEvent is SystemEvent)
                {
                    systemEvent = tmpEvent as SystemEvent;
                    // System events keep their extra data as text built by PQZxmlWriter. PQ
                    // events, below, use the AdditionalData string they already carry.
                    additionalData = PQZxmlWriter.WriteEventAdditionalData(systemEvent, false, null);

                    // lastval() returns the ID generated by the Ev_Events insert just before,
                    // which ties both rows to one key.
                    query = "INSERT INTO Ev_SystemEvents VALUES (lastval(), " +
                            systemEvent.StartTime.TicksTelroLor.ToString() + ", " +
                            systemEvent.Severity.ToString() + ", @additionalData)";
                }
                else if (tmpEvent is PQEvent)
                {
                    pqEvent = tmpEvent as PQEvent;
                    HashSet<int> channelSet = pqEvent.Channels;
                    // The table has four channel columns. Set members fill the slots in the set's
                    // enumeration order, and unused slots stay 0. Example: channels {2, 5} are
                    // stored as 2, 5, 0, 0.
                    int[] channels = new int[4] { 0, 0, 0, 0 };

                    int index = 0;
                    foreach (int channel in channelSet)
                    {
                        channels[index] = channel;
                        index++;
                    }
                    additionalData = pqEvent.AdditionalData;

                    HashSet<uint> networkSet = pqEvent.Networks;
                    // Networks and feeders each have three columns and are packed the same way,
                    // with 0 in empty slots.
                    uint[] networks = new uint[3] { 0, 0, 0 };
                    index = 0;
                    foreach (uint network in networkSet)
                    {
                        networks[index] = network;
                        index++;
                    }

                    HashSet<uint> feedersSet = pqEvent.Feeders;
                    uint[] feeders = new uint[3] { 0, 0, 0 };
                    index = 0;
                    foreach (uint feeder in feedersSet)
                    {
                        feeders[index] = feeder;
                        index++;
                    }

                    // Value and Deviation are formatted with the invariant culture, so the decimal
                    // separator is always a dot in the SQL text. A NaN deviation is written as SQL
                    // null. Times and the duration go in as their TicksTelroLor values, which
                    // GetEvents turns back into PQZDateTime and PQZTimeSpan.
                    query = "INSERT INTO Ev_PQEvents" +
                            "(ID, StartTime, EndTime, Duration, " +
                            "Event_Configuration_ID, UserTag, Severity, Value, Deviation, " +
                            "CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, " +
                            "Network_a, Network_b, Network_c, Phases, Additional_Data) " +
                            "VALUES (lastval(), " +
                            pqEvent.StartTime.TicksTelroLor.ToString() + ", " +
                            pqEvent.EndTime.TicksTelroLor.ToString() + ", " +
                            pqEvent.Duration.TicksTelroLor.ToString() + ", " +
                            pqEvent.ConfigurationID.ToString() + ", " +
                            pqEvent.UserTag.ToString() + ", " + pqEvent.Severity.ToString() + ", " +
                            pqEvent.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + (float.IsNaN(pqEvent.Deviation) ? "null" : pqEvent.Deviation.ToString(System.Globalization.CultureInfo.InvariantCulture)) + ", " +
                            channels[0].ToString() + ", " + channels[1].ToString() + ", " +
                            channels[2].ToString() + ", " + channels[3].ToString() + ", " +
                            feeders[0].ToString() + ", " + feeders[1].ToString() + ", " +
                            feeders[2].ToString() + ", " + networks[0].ToString() + ", " +
                            networks[1].ToString() + ", " + networks[2].ToString() + ", " +
                            pqEvent.VoltagePhases.BytePhases.ToString() + ", @additionalData); ";
                }

                // One parameterised query object serves both subtypes, because both SQL texts use
                // the same @additionalData parameter name.
                insertQuery = new ScriptQuery(query);
                insertQuery.AddParameter("additionalData", additionalData);
                queries.Add(insertQuery);
            }

            // The newest numberOfEvents IDs, returned highest first, are the ones this batch
            // inserted.
            query = "SELECT ID FROM Ev_Events ORDER BY ID DESC LIMIT " + numberOfEvents;
            insertQuery = new ScriptQuery(query);
            queries.Add(insertQuery);

            // IDs arrive in descending order, so they are assigned from the last container item
            // backwards. Example: three events given IDs 10, 11 and 12 are read as 12, 11, 10 and
            // set on items 2, 1 and 0.
            int index1 = numberOfEvents - 1;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                // All queued statements, from the lock to the final select, are handed to the
                // agent as one list inside the open transaction. Only the final select yields rows
                // to read here.
                using (DbDataReader dataReader = dataAgent.ExecuteReader(queries))
                {

                    while (dataReader.Read())
                    {
                        long systemID = dataReader.GetInt64(0);
                        eventsContainer[index1].SystemIndex = systemID;
                        index1--;
                    }
                }

                // Committing also releases the table lock taken by the first statement.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }
        }
        
        /// <summary>
        /// Sets the status column of one event row by ID, storing the enum as its integer value.
        /// The number of affected rows is not checked, so an unknown ID changes nothing.
        /// </summary>
        public override void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
        {
            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events SET EventStatus = @status" +
                " WHERE ID = " + systemID.ToString());
            query.AddParameter("status", (int)eventStatus);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Sets or clears the IsMasked flag of one event row by ID.
        /// </summary>
        public override void UpdateEventMask(long systemID, bool isMasked)
        {
            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events SET IsMasked = @status" +
                " WHERE ID = " + systemID.ToString());
            query.AddParameter("status", isMasked);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Masks or unmasks many events with one statement that has multi-value parameters.
        /// isMaskedList repeats the same flag once per ID, so both value lists have equal length
        /// and pair up by position.
        /// </summary>
        public override void UpdateEventMask(List<long> systemID, bool isMasked)
        {
            List<bool> isMaskedList = new List<bool>(Enumerable.Repeat(isMasked, systemID.Count));
            var query = new ScriptQuery("UPDATE Ev_Events SET IsMasked = @isMasked" +
                            " WHERE ID = @systemID");

            query.AddMultiValueParameter("systemID", DBDataType.Long, 0, systemID);
            query.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, isMaskedList);

            List<ScriptQuery> queryList = new List<ScriptQuery>();
            queryList.Add(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
        }

        /// <summary>
        /// Appends one attachment name to the comma-separated Attachments text of an event. The
        /// read and the update share one transaction, so the list is extended from its current
        /// value. Example: "a.pdf" plus "b.png" becomes "a.pdf,b.png", and an empty or null column
        /// simply becomes "b.png".
        /// </summary>
        public override void UpdateEventAttachment(long systemID, string attachment)
        {
            SelectQuery query = new SelectQuery("SELECT Attachments FROM Ev_Events WHERE ID = " +
                systemID.ToString());

            bool hasData = false;
            string attachments = null;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    // ID selects a single row by key. A null column is read as null, which the
                    // check below treats like empty.
                    while(dataReader.Read())
                    {
                        hasData = true;
                        attachments = System.DBNull.Value.Equals(dataReader[0]) ? null : dataReader.GetString(0);
                    }
                }

                // When no row has the ID, nothing is written and the transaction is still
                // committed.
                if(hasData)
                {
                    if(string.IsNullOrEmpty(attachments))
                    {
                        attachments = attachment;
                    }
                    else
                    {
                        attachments = attachments + "," + attachment;
                    }

                    ScriptQuery query1 = new ScriptQuery("UPDATE Ev_Events SET Attachments = @attachments" +
                        " WHERE ID = " + systemID.ToString());
                    query1.AddParameter("attachments", attachments);
                    dataAgent.ExecuteNonQuery(query1);
                }

                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// An empty or null value returns at once, so this method cannot clear the column.
        /// </summary>
        public override void UpdateEventAdditionalData(long systemID, string additionalData)
        {
            if(string.IsNullOrEmpty(additionalData))
            {
                return;
            }

            // Only the table named by SYSTEM_EVENT_TABLE is written here.
            string table = SYSTEM_EVENT_TABLE;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                ScriptQuery query = new ScriptQuery("UPDATE " + table +
                    " SET Additional_Data = @additionalData WHERE ID = " + systemID.ToString());
                query.AddParameter("additionalData", additionalData);
                dataAgent.ExecuteNonQuery(query);
                
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
            }
        }

        /// <summary>
        /// Sets the status, author and note of one event and appends one attachment, using the same
        /// read-then-append steps as UpdateEventAttachment within a single transaction. If the ID
        /// is not found, no field changes, including status and note.
        /// </summary>
        public override void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment)
        {
            SelectQuery query = new SelectQuery("SELECT Attachments FROM Ev_Events WHERE ID = " +
                systemID.ToString());

            bool hasData = false;
            string attachments = null;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                using (DbDataReader dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        hasData = true;
                        attachments = System.DBNull.Value.Equals(dataReader[0]) ? null : dataReader.GetString(0);
                    }
                }

                if (hasData)
                {
                    if (string.IsNullOrEmpty(attachments))
                    {
                        attachments = attachment;
                    }
                    else
                    {
                        attachments = attachments + "," + attachment;
                    }

                    // All four columns change in one statement. generatedBy and note replace the
                    // stored values; only attachments are appended.
                    ScriptQuery query1 = new ScriptQuery("UPDATE Ev_Events SET EventStatus=@status," +
                        "GeneratedBy=@generatedBy,Note=@note,Attachments=@attachments" + 
                        " WHERE ID = " + systemID.ToString());
                    query1.AddParameter("status", (int)eventStatus);
                    query1.AddParameter("generatedBy", generatedBy);
                    query1.AddParameter("note", note);
                    query1.AddParameter("attachments", attachments);
                    dataAgent.ExecuteNonQuery(query1);
                }

                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }
        }
        
        /// <summary>
        /// Returns PQ and system events in the time window that pass the filters. Each of the two
        /// queries is limited to maxAllowedEvents, and the merged list is cut to that size again.
        /// numberOfEntireEvents reports the totals gathered by the count queries.
        /// </summary>
        public override EventsContainer GetEvents(long startTime,
            long endTime,
            FiltersGroupContainer eventFilterContainer,
            uint maxAllowedEvents, 
            Dictionary<uint, string> eventsDescription,
            LimitTypeEnum limitType,
            out uint numberOfEntireEvents, string userName = "")
        {
            string description = null;
            ConfigurationParameterAndValueContainer configurationParameters = null;

            if (startTime > endTime) { throw new Exception("End time must be bigger than start time"); }
            if (eventFilterContainer == null) { throw new Exception("Event filter must not be NULL"); }

            // Filter text for PQ events and for system events is built from the same filter
            // container. It is built twice because criteria gets GROUP BY, ORDER BY and LIMIT
            // appended, while the count query needs the bare filter text.
            StringBuilder criteria = BuildPQFiltersQuery(eventFilterContainer);
            StringBuilder criteria2 = BuildSystemFiltersQuery(eventFilterContainer);

            var alotOfSQLP = BuildPQFiltersQuery(eventFilterContainer);
            var alotOfSQLS = BuildSystemFiltersQuery(eventFilterContainer);
            
            // The GROUP BY, sort and limit go only on the PQ select. SecondeQueryEnd collects the
            // same sort and limit for the system-event select, whose own GROUP BY is added later.
            criteria.Append(" GROUP BY StartTime, Ev_PQEvents.ID, Ev_Events.ID");
            string SecondeQueryEnd = string.Empty;
            // Random adds no ORDER BY, so the LIMIT keeps whichever rows the database returns
            // first.
            switch (limitType)
            {
                case LimitTypeEnum.AscFirst:
                    criteria.Append(" ORDER BY Ev_Events.ID ASC");
                    SecondeQueryEnd += " ORDER BY Ev_Events.ID ASC";
                    break;
                case LimitTypeEnum.DescLast:
                    criteria.Append(" ORDER BY Ev_Events.ID DESC");
                    SecondeQueryEnd += " ORDER BY Ev_Events.ID DESC";
                    break;
                case LimitTypeEnum.Random:
                default:
                    break;
            }
            criteria.Append(" LIMIT " + maxAllowedEvents.ToString());
            SecondeQueryEnd += " LIMIT " + maxAllowedEvents.ToString();

            // A PQ event is selected when its span overlaps the window: it starts no later than
            // endTime and ends no earlier than startTime. Example: with a window of 100 to 200, an
            // event from 50 to 150 is included and one from 210 to 300 is not.
            string query = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, " +
                            "StartTime, EndTime, Duration, Event_Configuration_ID," +
                            " UserTag, Severity, Value, Deviation, CH_a, CH_b, " +
                            "CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c," +
                            " Network_a, Network_b, Network_c, Phases, Additional_Data, IsMasked" +
                            " FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID" +
                            " WHERE Ev_PQEvents.StartTime <= " +
                endTime.ToString() + " AND Ev_PQEvents.EndTime >= " +
                startTime.ToString() + (criteria != null ? criteria.ToString() : "");

            string counterString = "SELECT COUNT(Ev_Events.ID) FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID" + 
                            " WHERE Ev_PQEvents.StartTime <= " +
                            endTime.ToString() + " AND Ev_PQEvents.EndTime >= " +
                            startTime.ToString() + (alotOfSQLP != null ? alotOfSQLP.ToString() : "");

            SelectQuery selectQuery = new SelectQuery(query);
            SelectQuery countQuery = new SelectQuery(counterString);

            // This agent is not in a using block. The finally below commits and closes its
            // connection.
            var dataAgent = new PostgreSQLDataAgent(ConnectionString);

            PQEvent pqEvent = null;
            SystemEvent systemEvent = null;
            List<EventBase> events = new List<EventBase>();
            numberOfEntireEvents = 0;

            // open connection
            dataAgent.OpenConnection();

            dataAgent.BeginTransaction();

            // A failing count query is caught and ignored, which leaves numberOfEntireEvents
            // without that count while the select still runs.
            try
            {
                using (DbDataReader dataReader = dataAgent.ExecuteReader(countQuery))
                {
                    while (dataReader.Read())
                    {
                        numberOfEntireEvents += (uint)dataReader.GetInt64(0);
                    }
                }
            }
            catch
            {

            }
            try
            {
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        // Columns are read by name, so the order of the select list does not
                        // matter to this loop.
                        long systemIndex = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                        long deviceIndex = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                        ushort eventType = (ushort)DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                        byte status = DataAgent.GetDataReaderValue<byte>(dataReader, "EventStatus");
                        string generateBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");
                        long startTicks = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                        long endTicks = DataAgent.GetDataReaderValue<long>(dataReader, "EndTime");
                        long duration = DataAgent.GetDataReaderValue<long>(dataReader, "Duration");
                        int configurationID = DataAgent.GetDataReaderValue<int>(dataReader, "Event_Configuration_ID");
                        byte userTag = DataAgent.GetDataReaderValue<byte>(dataReader, "UserTag");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");
                        float value = DataAgent.GetDataReaderValue<float>(dataReader, "Value");
                        float deviation = DataAgent.GetDataReaderValue<float>(dataReader, "Deviation");
                        int chA = DataAgent.GetDataReaderValue<int>(dataReader, "CH_a");
                        int chB = DataAgent.GetDataReaderValue<int>(dataReader, "CH_b");
                        int chC = DataAgent.GetDataReaderValue<int>(dataReader, "CH_c");
                        int chD = DataAgent.GetDataReaderValue<int>(dataReader, "CH_d");
                        uint feederA = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_a");
                        uint feederB = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_b");
                        uint feederC = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_c");
                        uint networkA = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_a");
                        uint networkB = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_b");
                        uint networkC = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_c");
                        byte phase = DataAgent.GetDataReaderValue<byte>(dataReader, "Phases");
                        string additionalData = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");
                        TelroLor.PQZDateTime startDateTime = new TelroLor.PQZDateTime(startTicks);
                        TelroLor.PQZDateTime endDateTime = new TelroLor.PQZDateTime(endTicks);

                        // Channels, feeders and networks go back into sets, which drop duplicates,
                        // so the 0 values of unused slots appear only once. Example: stored
                        // channels 2, 5, 0, 0 give the set {2, 5, 0}.
                        HashSet<int> channels = new HashSet<int>();
                        channels.Add(chA);
                        channels.Add(chB);
                        channels.Add(chC);
                        channels.Add(chD);

                        HashSet<uint> feeders = new HashSet<uint>();
                        feeders.Add(feederA);
                        feeders.Add(feederB);
                        feeders.Add(feederC);

                        HashSet<uint> networks = new HashSet<uint>();
                        networks.Add(networkA);
                        networks.Add(networkB);
                        networks.Add(networkC);

                        EventPhases phases = new EventPhases(phase);
                        TelroLor.PQZTimeSpan timeSpanDuration = new TelroLor.PQZTimeSpan(duration);
                        EventStatusEnum tmpStatus = (EventStatusEnum)status;

                        // Each event gets ServerGuid along with its row values. The class number
                        // is cast back to EventClass and the status byte to EventStatusEnum.
                        pqEvent = new PQEvent(systemIndex,
                            ServerGuid,
                            (EventClass)eventType,
                            startDateTime,
                            endDateTime,
                            timeSpanDuration,
                            configurationID,
                            phases,
                            value,
                            userTag,
                            severity,
                            deviation,
                            channels,
                            networks,
                            feeders,
                            additionalData,
                            isMasked, deviceIndex, generateBy, note, attachments, tmpStatus);

                        events.Add(pqEvent);
                    }
                }

                // The system select gets its own GROUP BY, followed by the shared ORDER BY and
                // LIMIT held in SecondeQueryEnd.
                string closingString = @" GROUP BY StartTime, Ev_Events.ID, Ev_SystemEvents.Severity, Ev_SystemEvents.Additional_Data";

                // System events are matched with an inclusive BETWEEN on StartTime alone. Example:
                // a window of 100 to 200 includes events at exactly 100 and at 200.
                if (string.IsNullOrEmpty(userName))
                {
                    query = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, " +
                        "StartTime, Severity, Additional_Data, IsMasked" +
                        " FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID" +
                        " WHERE Ev_SystemEvents.StartTime BETWEEN " +
                        startTime.ToString() + " AND " +
                        endTime.ToString() + (criteria2 != null ? criteria2.ToString() : "") +
                        closingString + SecondeQueryEnd;                

                    counterString = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID" +
                       " WHERE Ev_SystemEvents.StartTime BETWEEN " +
                       startTime.ToString() + " AND " +
                       endTime.ToString() + (criteria2 != null ? criteria2.ToString() : "");
                }
                else
                {
                    // With a user name, only system events generated by 'PQServer' or by that user
                    // are returned and counted. Single quotes in the name are doubled so the
                    // literal stays closed, for example ab'c becomes 'ab''c'.
                    string where = @"(GeneratedBy = 'PQServer' OR GeneratedBy = '" + userName.Replace("'", "''") + "') AND ";
                    query = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, " +
                        "StartTime, Severity, Additional_Data, IsMasked" +
                        " FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID" +
                        " WHERE " + where + "Ev_SystemEvents.StartTime BETWEEN " +
                        startTime.ToString() + " AND " +
                        endTime.ToString() + (criteria2 != null ? criteria2.ToString() : "") +
                        closingString + SecondeQueryEnd;
                    counterString = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID" +
                       " WHERE " + where + "Ev_SystemEvents.StartTime BETWEEN " +
                       startTime.ToString() + " AND " +
                       endTime.ToString() + (criteria2 != null ? criteria2.ToString() : "");
                }
                // Both variables are reused for the system queries, since the PQ queries have
                // already run.
                selectQuery = new SelectQuery(query);
                countQuery = new SelectQuery(counterString);

                try
                {
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(countQuery))
                    {
                        while (dataReader.Read())
                        {
                            // The system count is added to the PQ count, so the out value is the
                            // total of both kinds matching the filters, before any limit.
                            numberOfEntireEvents += (uint)dataReader.GetInt64(0);
                        }
                    }
                }
                catch
                {

                }

                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        long systemIndex = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                        long deviceIndex = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                        ushort eventType = (ushort)DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                        byte status = DataAgent.GetDataReaderValue<byte>(dataReader, "EventStatus");
                        string generateBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");
                        long startTicks = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                        string additionalData = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");
                        // The description and configuration parameters are parsed out of each
                        // row's stored extra-data text. The two variables declared at the top are
                        // overwritten for every row.
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalData, out description, out configurationParameters, null);
                        TelroLor.PQZDateTime timeStamp = new TelroLor.PQZDateTime(startTicks);

                        EventStatusEnum tmpStatus = (EventStatusEnum)status;
                        systemEvent = new SystemEvent(systemIndex,
                            ServerGuid,
                            (EventClass)eventType,
                            timeStamp,
                            severity,
                            description,
                            configurationParameters,
                            deviceIndex, isMasked, generateBy, note, attachments, tmpStatus);

                        events.Add(systemEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown, and the finally block still commits and closes the
                // connection.
                throw ex;
            }
            finally
            {
                // The transaction only reads, so it is committed both on success and after an
                // error.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }
            
            // Each select was limited on its own, so the merged list may hold up to twice
            // maxAllowedEvents and comes in PQ-then-system order. SortAscStartTime or
            // SortDescStartTime reorders the two kinds together before the cut.
            switch (limitType)
            {
                case LimitTypeEnum.AscFirst:
                    SortAscStartTime comparerAsc = new SortAscStartTime();
                    events.Sort(comparerAsc);
                    break;
                case LimitTypeEnum.DescLast:
                    SortDescStartTime comparerDesc = new SortDescStartTime();
                    events.Sort(comparerDesc);
                    break;
                case LimitTypeEnum.Random:
                    break;
                default:
                    break;
            }

            List<EventBase> cutList = events;
            // Example: with maxAllowedEvents 100, 100 PQ and 40 system events merge to 140, and
            // only the first 100 after sorting are returned, while numberOfEntireEvents still
            // holds the full counts. With Random the list stays unsorted, so the PQ rows are kept
            // first.
            if (events.Count > maxAllowedEvents)
            {
                cutList = events.GetRange(0, (int)maxAllowedEvents);
            }
            return new EventsContainer(cutList);
        }
    }
}
