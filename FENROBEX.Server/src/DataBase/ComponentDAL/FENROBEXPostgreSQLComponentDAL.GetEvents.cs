/*
 * Reads power-quality (PQ) events and system events that fall in a time window from PostgreSQL and
 * returns them as one capped, optionally sorted list. Filter clauses come from the filter
 * container. Each event kind gets a COUNT query and a row query, and all four run on one
 * connection inside a single ReadCommitted transaction. The counts are summed into the out
 * parameter, while the rows become PQEvent and SystemEvent objects. The SQL LIMIT is applied to
 * each kind separately, so the merged list is sorted by start time and trimmed again at the end.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Server.DataBase.DBFramework.DataAgents;
    using FENROBEX.Server.DataBase.DBFramework.Queries;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.PQZxml;
    using FENROBEX.Data.Events;
    using TelroLor;
    using FENROBEX.Server.Managers.EventsDetection;
    using FENROBEX.Data.Events.Filters;


    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// numberOfEntireEvents is the number of matching rows before any limit is applied, while
        /// the returned container holds at most maxAllowedEvents events. When userName is
        /// non-empty, it narrows only the system events. eventsDescription supplies descriptions
        /// for trigger-generated PQ events, keyed by event configuration id.
        /// </summary>
        public override FENROBEX.Data.Events.EventsContainer GetEvents(long startTime, long endTime, FENROBEX.Data.Events.Filters.FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, FENROBEX.Data.Events.Enums.LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            // These two variables are the out targets of ReadSystemEventAdditionalData, so each
            // system-event row overwrites them before building its event.
            string description = null;
            FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer thresholds = null;
            // Equal start and end times are accepted and select a single instant; only a reversed
            // window is rejected.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            // Each filter builder is created twice because the row-query copies get ORDER BY and
            // LIMIT appended below. A COUNT query needs the bare clause, so the counter copies are
            // kept untouched.
            StringBuilder pqFiltersQuery = BuildPQFiltersQuery(eventFilterContainer);
            StringBuilder systemFiltersQuery = BuildSystemFiltersQuery(eventFilterContainer);

            StringBuilder pqFiltersQueryCounter = BuildPQFiltersQuery(eventFilterContainer);
            StringBuilder systemFiltersQueryCounter = BuildSystemFiltersQuery(eventFilterContainer);

            FENROBEXEventDetectionManager eventDetectionManager = FENROBEXEventDetectionManager.Instance;

            // Applies only to the PQ queries. It keeps rows whose IDSet is NULL or compares above
            // the text '0', and drops rows whose StartTime equals the tick value from
            // CanceledEventStartTime.
            string eventsNotInProcessCondition = $" AND (IDSet IS NULL OR IDSet > '0') AND StartTime != {eventDetectionManager.CanceledEventStartTime().TicksTelroLor} ";

            // The SQL order here is by event ID, and it decides which rows survive the LIMIT. The
            // final order by start time is applied after both kinds are merged. Exact adds no
            // ORDER BY, so the database picks which rows are kept.
            switch (limitType)
            {
                case LimitTypeEnum.First:
                    pqFiltersQuery.Append(" ORDER BY Ev_Events.ID ASC");
                    systemFiltersQuery.Append(" ORDER BY Ev_Events.ID ASC");
                    break;

                case LimitTypeEnum.Last:
                    pqFiltersQuery.Append(" ORDER BY Ev_Events.ID DESC");
                    systemFiltersQuery.Append(" ORDER BY Ev_Events.ID DESC");
                    break;

                case LimitTypeEnum.Exact:
                    break;
            }           

            // The limit is added to each kind separately, so up to twice maxAllowedEvents rows can
            // be read, for example 100 PQ plus 100 system events when the limit is 100. A limit of
            // 0 returns no rows.
            pqFiltersQuery.Append($" LIMIT {maxAllowedEvents.ToString()}");
            systemFiltersQuery.Append($" LIMIT {maxAllowedEvents.ToString()}");

            // PQ events are selected when they overlap the window rather than start inside it.
            // With a window of 100 to 200, an event spanning 50 to 150 matches because 50 <= 200
            // and 150 >= 100.
            string pqEventsQuery = $"SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, ActivateThreshold, IsAggregated, IDSet, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= {endTime} AND Ev_PQEvents.EndTime >= {startTime}" + eventsNotInProcessCondition + $"{pqFiltersQuery}";
            string pqNumberOfEventsQuery = $"SELECT COUNT(Ev_Events.ID) FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= {endTime} AND Ev_PQEvents.EndTime >= {startTime}" + eventsNotInProcessCondition + $"{pqFiltersQueryCounter}";
            SelectQuery pqNumberOfEventsQueryQueryObject = new SelectQuery(pqNumberOfEventsQuery);
            SelectQuery pqEventsQueryObject = new SelectQuery(pqEventsQuery);

            // This counter is taken here and released in the finally block after the queries.
            ++_connectionCounter;
            PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString);

            PQEvent pqEvent = null;
            SystemEvent systemEvent = null;

            List<EventBase> events = new List<EventBase>();

            // The database GUID is read from the latest stored configuration and stamped onto
            // every event built below.
            FENROBEX.Data.Configurations.ConfigurationParameterBase guidParameterBase = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_GUID);
            FENROBEX.Data.Configurations.ConfigurationParameterAndValue guidParameterAndValue = GetLastConfiguration(guidParameterBase);
            FENROBEX.Data.Common.Values.FENROBEXValue<string> guidValueString = guidParameterAndValue.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>;

            // When the GUID lookup reports a status other than OK, the configuration cache is
            // emptied. The method still goes on to use the returned value.
            if (guidParameterAndValue.Status != FENROBEX.Data.Common.PQZStatus.OK)
            {
                _configurationCache.ClearCache();
            }

            string databaseGuidStr = guidValueString.Value;
            // The Guid constructor throws a FormatException for text that is not a valid GUID, and
            // this happens before any connection is opened.
            Guid databaseGuid = new Guid(databaseGuidStr);

            // The out parameter must be assigned before the connection attempt, because that
            // attempt may rethrow.
            numberOfEntireEvents = 0;
            try
            {
                // Only the connection status is updated on failure; the OpenConnectionException
                // itself is rethrown to the caller.
                postgreSQLDataAgent.OpenConnection();
                _connectionStatus = FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected;
            }
            catch (DataAgent.OpenConnectionException)
            {
                _connectionStatus = FENROBEX.Data.Common.Statuses.DataBaseStatus.NotConnected;
                throw;
            }

            // A single transaction spans the PQ and system queries, so the counts and rows are
            // read under one ReadCommitted transaction.
            postgreSQLDataAgent.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

            try
            {
                //Number of Events
                using (DbDataReader dbDataReader = postgreSQLDataAgent.ExecuteReader(pqNumberOfEventsQueryQueryObject))
                {
                    // COUNT returns one row. The value is added rather than assigned because the
                    // system-event count is added to the same total later. Any exception from this
                    // count query is caught and discarded, leaving the total at what was added
                    // before.
                    while (dbDataReader.Read())
                    {
                        numberOfEntireEvents += (uint)dbDataReader.GetInt64(0); //Count
                    }
                }
            }
            catch
            { }

            try
            {
                //PQ Events
                using (DbDataReader dbDataReader = postgreSQLDataAgent.ExecuteReader(pqEventsQueryObject))
                {
                    while (dbDataReader.Read())
                    {
                        // Each PQ row is read inside its own try block. A row that fails to read
                        // or convert is skipped, and the remaining rows are still processed.
                        try
                        {

                            // Class is read as an int and narrowed to UInt16 before the enum cast.
                            EventClass @class = (EventClass)(UInt16)DataAgent.GetDataReaderValue<int>(dbDataReader, "Class");
                            long id = DataAgent.GetDataReaderValue<long>(dbDataReader, "ID");
                            long deviceId = DataAgent.GetDataReaderValue<long>(dbDataReader, "DeviceID");
                            byte eventStatus = DataAgent.GetDataReaderValue<byte>(dbDataReader, "EventStatus");
                            string generatedBy = DataAgent.GetDataReaderValue<string>(dbDataReader, "GeneratedBy");
                            string note = DataAgent.GetDataReaderValue<string>(dbDataReader, "Note");
                            string attachments = DataAgent.GetDataReaderValue<string>(dbDataReader, "Attachments");
                            long startTimeDouble = DataAgent.GetDataReaderValue<long>(dbDataReader, "StartTime");
                            long endTimeDouble = DataAgent.GetDataReaderValue<long>(dbDataReader, "EndTime");
                            long durationDouble = DataAgent.GetDataReaderValue<long>(dbDataReader, "Duration");
                            int eventConfigurationId = DataAgent.GetDataReaderValue<int>(dbDataReader, "Event_Configuration_ID");
                            byte userTag = DataAgent.GetDataReaderValue<byte>(dbDataReader, "UserTag");
                            byte severity = DataAgent.GetDataReaderValue<byte>(dbDataReader, "Severity");
                            float value = DataAgent.GetDataReaderValue<float>(dbDataReader, "Value");
                            float deviation = DataAgent.GetDataReaderValue<float>(dbDataReader, "Deviation");
                            int ch_a = DataAgent.GetDataReaderValue<int>(dbDataReader, "CH_a");
                            int ch_b = DataAgent.GetDataReaderValue<int>(dbDataReader, "CH_b");
                            int ch_c = DataAgent.GetDataReaderValue<int>(dbDataReader, "CH_c");
                            int ch_d = DataAgent.GetDataReaderValue<int>(dbDataReader, "CH_d");
                            uint feeder_a = DataAgent.GetDataReaderValue<uint>(dbDataReader, "Feeder_a");
                            uint feeder_b = DataAgent.GetDataReaderValue<uint>(dbDataReader, "Feeder_b");
                            uint feeder_c = DataAgent.GetDataReaderValue<uint>(dbDataReader, "Feeder_c");
                            uint network_a = DataAgent.GetDataReaderValue<uint>(dbDataReader, "Network_a");
                            uint network_b = DataAgent.GetDataReaderValue<uint>(dbDataReader, "Network_b");
                            uint network_c = DataAgent.GetDataReaderValue<uint>(dbDataReader, "Network_c");
                            byte voltagePhases = DataAgent.GetDataReaderValue<byte>(dbDataReader, "VoltagePhases");
                            byte currentPhases = DataAgent.GetDataReaderValue<byte>(dbDataReader, "CurrentPhases");
                            bool isAggregated = DataAgent.GetDataReaderValue<bool>(dbDataReader, "IsAggregated");
                            string IDSet = DataAgent.GetDataReaderValue<string>(dbDataReader, "IDSet");
                            float activateThreshold = DataAgent.GetDataReaderValue<float>(dbDataReader, "ActivateThreshold");
                            string additionalData = DataAgent.GetDataReaderValue<string>(dbDataReader, "Additional_Data");
                            bool isMasked = DataAgent.GetDataReaderValue<bool>(dbDataReader, "IsMasked");

                            // StartTime, EndTime and Duration are stored as long tick values and
                            // wrapped in the PQZ time types, despite the "Double" suffix on the
                            // local names.
                            PQZDateTime eventStartTime = new PQZDateTime(startTimeDouble);
                            PQZDateTime eventEndTime = new PQZDateTime(endTimeDouble);

                            // A zero in a channel, feeder or network column means an empty slot
                            // and is skipped. Because HashSet merges repeats, ch_a = 3, ch_b = 3,
                            // ch_c = 0, ch_d = 5 gives {3, 5}.
                            HashSet<int> channels = new HashSet<int>();
                            if (ch_a != 0)
                            {
                                channels.Add(ch_a);
                            }
                            if (ch_b != 0)
                            {
                                channels.Add(ch_b);
                            }
                            if (ch_c != 0)
                            {
                                channels.Add(ch_c);
                            }
                            if (ch_d != 0)
                            {
                                channels.Add(ch_d);
                            }

                            HashSet<uint> feeders = new HashSet<uint>();
                            if (feeder_a != 0)
                            {
                                feeders.Add(feeder_a);
                            }
                            if (feeder_b != 0)
                            {
                                feeders.Add(feeder_b);
                            }
                            if (feeder_c != 0)
                            {
                                feeders.Add(feeder_c);
                            }

                            HashSet<uint> networks = new HashSet<uint>();
                            if (network_a != 0)
                            {
                                networks.Add(network_a);
                            }
                            if (network_b != 0)
                            {
                                networks.Add(network_b);
                            }
                            if (network_c != 0)
                            {
                                networks.Add(network_c);
                            }

                            // The phase bytes are passed straight to EventPhases, which interprets
                            // them.
                            FENROBEX.Data.Common.EventPhases voltagePhasesObj = new FENROBEX.Data.Common.EventPhases(voltagePhases);
                            FENROBEX.Data.Common.EventPhases currentPhasesObj = new FENROBEX.Data.Common.EventPhases(currentPhases);
                            PQZTimeSpan duration = new PQZTimeSpan(durationDouble);

                            EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;

                            pqEvent = new FENROBEX.Data.Events.PQEvent(id, databaseGuid, @class, eventStartTime, eventEndTime, duration, eventConfigurationId, voltagePhasesObj, value, userTag, severity, deviation, channels, networks, feeders, additionalData, isMasked, deviceId, generatedBy, note, attachments, eventStatusEnum, currentPhasesObj, activateThreshold, isAggregated, IDSet);                            
                            string triggerDescription;
                            // A description is attached only when GeneratedBy holds the text of
                            // GeneratedByEnum.Trigger and the dictionary has an entry for the
                            // event's configuration id. All other PQ events keep the default
                            // description.
                            if (generatedBy == GeneratedByEnum.Trigger.ToString() && eventsDescription.TryGetValue((uint)eventConfigurationId, out triggerDescription) == true)
                            {
                                pqEvent.Description = triggerDescription;
                            }
                            events.Add(pqEvent);
                        }
                        catch 
                        {
                            
                        }
                    }
                }

                //System Event
                string systemEventQuery;
                // System events are matched by StartTime BETWEEN the bounds, which includes both
                // ends, instead of by overlap. They also skip eventsNotInProcessCondition. The
                // pqEventsQuery and pqNumberOfEventsQuery variables are reused here to hold the
                // system-event SQL.
                if (string.IsNullOrEmpty(userName) == true)
                {
                    systemEventQuery = $"SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN {startTime} AND {endTime}";
                    pqNumberOfEventsQuery = $"SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN {startTime} AND {endTime}";

                    pqEventsQuery = systemEventQuery + systemFiltersQuery;
                    pqNumberOfEventsQuery = pqNumberOfEventsQuery + systemFiltersQueryCounter;
                }
                else
                {
                    // The user name is embedded as a SQL string literal, so single quotes are
                    // doubled: a'b becomes a''b. With a user name given, only system events whose
                    // GeneratedBy contains "Device", equals "PQServer", or equals that name are
                    // returned.
                    string escapedUserName = userName.Replace("'", "''");
                    string userNameQuery = $"(GeneratedBy LIKE '%Device%' OR GeneratedBy = 'PQServer' OR GeneratedBy = '{escapedUserName}') AND ";
                    systemEventQuery = $"SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE {userNameQuery}Ev_SystemEvents.StartTime BETWEEN {startTime} AND {endTime}";
                    pqNumberOfEventsQuery = $"SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE {userNameQuery}Ev_SystemEvents.StartTime BETWEEN {startTime} AND {endTime}";

                    pqEventsQuery = systemEventQuery + systemFiltersQuery;
                    pqNumberOfEventsQuery = pqNumberOfEventsQuery + systemFiltersQueryCounter;
                }


                // New SelectQuery objects are built because the earlier ones still wrap the PQ SQL
                // text.
                pqNumberOfEventsQueryQueryObject = new SelectQuery(pqNumberOfEventsQuery);
                pqEventsQueryObject = new SelectQuery(pqEventsQuery);

                try
                {
                    // The system-event count is added to the PQ count already in
                    // numberOfEntireEvents. As with the PQ count, an exception here is caught and
                    // discarded.
                    using (DbDataReader dbDataReader = postgreSQLDataAgent.ExecuteReader(pqNumberOfEventsQueryQueryObject))
                    {
                        while (dbDataReader.Read())
                        {
                            numberOfEntireEvents += (uint)dbDataReader.GetInt64(0); //Count
                        }
                    }
                }
                catch { }

                // Unlike the PQ loop, these rows have no per-row catch. An exception here stops
                // reading and leaves this method through the outer catch.
                using (DbDataReader dbDataReader = postgreSQLDataAgent.ExecuteReader(pqEventsQueryObject))
                {
                    while (dbDataReader.Read())
                    {
                        long eventId = DataAgent.GetDataReaderValue<long>(dbDataReader, "ID");
                        long deviceId = DataAgent.GetDataReaderValue<long>(dbDataReader, "DeviceID");
                        EventClass @class = (EventClass)(UInt16)DataAgent.GetDataReaderValue<int>(dbDataReader, "Class");
                        byte eventStatus = DataAgent.GetDataReaderValue<byte>(dbDataReader, "EventStatus");
                        string generatedBy = DataAgent.GetDataReaderValue<string>(dbDataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dbDataReader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(dbDataReader, "Attachments");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dbDataReader, "Severity");
                        long timeDouble = DataAgent.GetDataReaderValue<long>(dbDataReader, "StartTime");
                        string additionalData = DataAgent.GetDataReaderValue<string>(dbDataReader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(dbDataReader, "IsMasked");
                        // The Additional_Data text is parsed into the event's description and
                        // thresholds, with no protocol mapping supplied.
                        FENROBEX.PQZxml.PQZxmlReader.ReadSystemEventAdditionalData(additionalData, out description, out thresholds, (FENROBEX.Data.Common.Mapping.ProtocolMapping)null);
                        PQZDateTime time = new PQZDateTime(timeDouble);
                        EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;

                        systemEvent = new FENROBEX.Data.Events.SystemEvent(eventId, databaseGuid, @class, time, severity, description, thresholds, deviceId, isMasked, generatedBy, note, attachments, eventStatusEnum);
                        events.Add(systemEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The finally block runs after success and after an exception, so the transaction
                // is committed and the agent disposed in both cases.
                postgreSQLDataAgent.CommitTransaction();
                postgreSQLDataAgent.Dispose();
                --_connectionCounter;
            }

            // The PQ and system rows arrive as two separately ordered blocks. Sorting by start
            // time merges them: ascending for First, descending for Last. Exact leaves the PQ
            // events first, followed by the system events, in the order the database returned
            // them.
            switch (limitType)
            {
                case FENROBEX.Data.Events.Enums.LimitTypeEnum.First:
                    FENROBEX.Data.Events.SortEvents.SortAscStartTime sortAscStartTime = new FENROBEX.Data.Events.SortEvents.SortAscStartTime();
                    events.Sort(sortAscStartTime);
                    break;
                case FENROBEX.Data.Events.Enums.LimitTypeEnum.Last:
                    FENROBEX.Data.Events.SortEvents.SortDescStartTime sortDescStartTime = new FENROBEX.Data.Events.SortEvents.SortDescStartTime();
                    events.Sort(sortDescStartTime);
                    break;
                case FENROBEX.Data.Events.Enums.LimitTypeEnum.Exact:
                    break;
            }
            List<FENROBEX.Data.Events.EventBase> limitedList = events;

            //This is for some edge cases for which the limit in SQL query in not working
            if (events.Count > maxAllowedEvents)
            {
                // With both kinds limited separately, the combined list can exceed the limit.
                // After sorting, only the first maxAllowedEvents entries are kept. For example,
                // 100 PQ plus 60 system events with a limit of 100 keeps the 100 with the earliest
                // start times under First.
                limitedList = events.GetRange(0, (int)maxAllowedEvents);
            }
            return new FENROBEX.Data.Events.EventsContainer(limitedList);
        }
    }
}
