/*
 * Reads power-quality events and system events for a time range from the SQLite event tables and
 * returns them in one container, along with the total number of matching rows. GetEvents turns the
 * filter container into two WHERE fragments. It runs a count query and a row query for PQ events,
 * then the same pair for system events, all on one connection inside one read-committed
 * transaction. Each row query is capped at maxAllowedEvents rows, so the merged list can hold up
 * to twice that many. The list is then sorted by start time according to the limit type and cut
 * back to maxAllowedEvents.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Text;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Events.Filters;
    using static FENROBEX.Data.Events.SortEvents;
    using FENROBEX.PQZxml;
    using FENROBEX.Server.DataBase.DBFramework.DataAgents;
    using FENROBEX.Server.DataBase.DBFramework.Queries;
    using FENROBEX.Server.Managers.EventsDetection;
    using TelroLor;

    /// <summary>
    /// FENROBEX SQLite component db handler representation layer.
    /// </summary>
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Get events.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="eventFilterContainer">Event filter container</param>
        /// <param name="maxAllowedEvents">Maximmal allowed number of events.</param>
        /// <param name="eventsDescription">Events description table.</param>
        /// <param name="limitType">Limit type</param>
        /// <param name="numberOfEntireEvents">Out parameter: number of entire events in time range.</param>
        /// <param name="userName">User name</param>
        /// <returns>Events container.</returns>
        public override EventsContainer GetEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            // Reused as out targets for every system event row; each ReadSystemEventAdditionalData
            // call overwrites both before the values are passed to SystemEvent.
            string additionalData = null;
            ConfigurationParameterAndValueContainer configurations = null;
            // Both checks run before any query is built or connection opened, so bad input never
            // reaches the database. Equal start and end times are allowed.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            //// Get the conditions
            StringBuilder conditionPQ = this.BuildPQFiltersQuery(eventFilterContainer);
            StringBuilder conditionSystem = this.BuildSystemFiltersQuery(eventFilterContainer);

            // Plain copies are taken before ORDER BY and LIMIT are appended below. The count
            // queries use these copies so they count every match rather than at most
            // maxAllowedEvents.
            string conditionPQStr = conditionPQ.ToString();
            string conditionSystemStr = conditionSystem.ToString();

            var eventDetectionManager = FENROBEXEventDetectionManager.Instance;
            // Shared by the PQ row and count queries. A row is dropped when IDSet is non-null and
            // zero or less, or when its StartTime equals the tick value the detection manager
            // gives for cancelled events. That tick value is formatted straight into the SQL text,
            // not passed as a parameter.
            string additionalWhereConditionAggregation = string.Format(" AND (IDSet IS NULL OR IDSet > 0) AND StartTime != {0} ", eventDetectionManager.CanceledEventStartTime().TicksTelroLor);
            // Ordering is by database ID, not start time, so the LIMIT keeps the lowest IDs for
            // Beginning and the highest for End. The sort by start time happens only after both
            // tables are read. NoLimitation adds no ORDER BY, leaving row order to SQLite.
            switch (limitType)
            {
                case LimitTypeEnum.Beginning:
                    conditionPQ.Append(" ORDER BY Ev_Events.ID ASC");
                    conditionSystem.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.End:
                    conditionPQ.Append(" ORDER BY Ev_Events.ID DESC");
                    conditionSystem.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.NoLimitation:
                    break;
            }

            // The LIMIT is appended for every limit type, NoLimitation included, so each row query
            // returns at most maxAllowedEvents rows; a value of 0 returns none.
            conditionPQ.Append(" LIMIT " + maxAllowedEvents.ToString());
            conditionSystem.Append(" LIMIT " + maxAllowedEvents.ToString());

            //// Define the result
            string queryResult = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, ActivateThreshold, IsAggregated, IDSet, Additional_Data, IsMasked " +
                               "FROM Ev_PQEvents " +
                               "INNER JOIN Ev_Events " +
                               "ON Ev_PQEvents.ID = Ev_Events.ID " +

                               // Where clause:
                               "WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " +
                               additionalWhereConditionAggregation + // need to find only complete events, so not to have incomplete aggregated events card in quick view 
                               conditionPQ?.ToString(); // add pq filter conditions to query

            // The overlap test takes any event that touches the range, not just those starting in
            // it. For a range of 100 to 200, an event from 50 to 120 matches, while one ending at
            // 99 does not.
            string queryCount = "SELECT COUNT(Ev_Events.ID) " +
                                "FROM Ev_PQEvents " +
                                "INNER JOIN Ev_Events " +
                                "ON Ev_PQEvents.ID = Ev_Events.ID " +

                                // Where clause:
                                "WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " +
                                additionalWhereConditionAggregation + // need to find only complete events, so not to have incomplete aggregated events card in quick view 
                                conditionPQStr;

            // Create the count query
            SelectQuery selectQueryForCount = new SelectQuery(queryCount);
            // Only the time bounds are bound as parameters; the filter fragments and the
            // cancelled-event tick are part of the SQL text itself.
            selectQueryForCount.AddParameter("startTime", startTime);
            selectQueryForCount.AddParameter("endTime", endTime);
            SelectQuery selectQuery = new SelectQuery(queryResult);
            selectQuery.AddParameter("startTime", startTime);
            selectQuery.AddParameter("endTime", endTime);
            // Counts this handler's open connections; the finally block brings it back down once
            // the agent is disposed.
            this._connectionCounter++;
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString);
            PQEvent pqEvent = null;
            SystemEvent systemEvent = null;
            List<EventBase> items = new List<EventBase>();
            var standardConfigParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_GUID);
            // The device ID comes from the last stored STD_GUID configuration and must parse
            // as a Guid. Otherwise the constructor below throws before any connection is opened.
            string pqDeviceId = (GetLastConfiguration(standardConfigParam).ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value;
            // Every returned event gets this same Guid, while each row's own DeviceID column is
            // kept separately as dbDeviceId.
            Guid deviceId = new Guid(pqDeviceId);
            // Zeroed before the connection opens so the out parameter has a value even when a
            // count query fails. The PQ and system counts are then summed into it.
            numberOfEntireEvents = 0;
            dataAgent.OpenConnection();
            // All four queries share this one read-committed transaction. It is committed in the
            // finally block whether reading succeeds or throws; the code here only reads.
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
            // A failure of the PQ count query is swallowed, which leaves the PQ part out of the
            // total while the row query still runs.
            try
            {
                // Save number of entire events in the range
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQueryForCount))
                {
                    while (reader.Read())
                    {
                        // COUNT yields a single row, so this adds once; the Int64 result is cast
                        // to uint.
                        numberOfEntireEvents += (uint)reader.GetInt64(0);
                    }
                }
            }
            catch
            {
                // No operation
            }

            try
            {
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // Each PQ row is built inside its own try. A row whose columns cannot be
                        // read or converted, or whose construction throws, is skipped and the
                        // remaining rows still load.
                        try
                        {
                            // Columns are read by name through DataAgent.GetDataReaderValue, so
                            // their position in the SELECT list does not matter.
                            int eventClass = DataAgent.GetDataReaderValue<int>(reader, "Class");
                            long id = DataAgent.GetDataReaderValue<long>(reader, "ID");
                            long dbDeviceId = DataAgent.GetDataReaderValue<long>(reader, "DeviceID");
                            byte eventStatus = DataAgent.GetDataReaderValue<byte>(reader, "EventStatus");
                            string generatedBy = DataAgent.GetDataReaderValue<string>(reader, "GeneratedBy");
                            string note = DataAgent.GetDataReaderValue<string>(reader, "Note");
                            string attachments = DataAgent.GetDataReaderValue<string>(reader, "Attachments");
                            long startTimeTicks = DataAgent.GetDataReaderValue<long>(reader, "StartTime");
                            long endTimeTicks = DataAgent.GetDataReaderValue<long>(reader, "EndTime");
                            long duration = DataAgent.GetDataReaderValue<long>(reader, "Duration");
                            int configId = DataAgent.GetDataReaderValue<int>(reader, "Event_Configuration_ID");
                            byte userTag = DataAgent.GetDataReaderValue<byte>(reader, "UserTag");
                            byte serverity = DataAgent.GetDataReaderValue<byte>(reader, "Severity");
                            float pqEventValue = DataAgent.GetDataReaderValue<float>(reader, "Value");
                            float deviation = DataAgent.GetDataReaderValue<float>(reader, "Deviation");
                            int channelA = DataAgent.GetDataReaderValue<int>(reader, "CH_a");
                            int channelB = DataAgent.GetDataReaderValue<int>(reader, "CH_b");
                            int channelC = DataAgent.GetDataReaderValue<int>(reader, "CH_c");
                            int channelD = DataAgent.GetDataReaderValue<int>(reader, "CH_d");
                            uint feederA = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_a");
                            uint feederB = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_b");
                            uint feederC = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_c");
                            uint networkA = DataAgent.GetDataReaderValue<uint>(reader, "Network_a");
                            uint networkB = DataAgent.GetDataReaderValue<uint>(reader, "Network_b");
                            uint networkC = DataAgent.GetDataReaderValue<uint>(reader, "Network_c");
                            byte voltagePhases = DataAgent.GetDataReaderValue<byte>(reader, "VoltagePhases");
                            byte currentPhases = DataAgent.GetDataReaderValue<byte>(reader, "CurrentPhases");
                            bool isAggregated = DataAgent.GetDataReaderValue<bool>(reader, "IsAggregated");
                            string idSet = DataAgent.GetDataReaderValue<string>(reader, "IDSet");
                            float activateThreshold = DataAgent.GetDataReaderValue<float>(reader, "ActivateThreshold");
                            string additionalDataString = DataAgent.GetDataReaderValue<string>(reader, "Additional_Data");
                            bool isMasked = DataAgent.GetDataReaderValue<bool>(reader, "IsMasked");

                            PQZDateTime startTime2 = new PQZDateTime(startTimeTicks);
                            PQZDateTime endTime2 = new PQZDateTime(endTimeTicks);
                            // Zero marks an unused channel slot and is left out, and the set
                            // merges repeats. For example, CH_a 3, CH_b 3, CH_c 0 and CH_d 5 give
                            // the set {3, 5}. Feeders and networks below follow the same rule.
                            HashSet<int> channels = new HashSet<int>();
                            if (channelA != 0)
                            {
                                channels.Add(channelA);
                            }

                            if (channelB != 0)
                            {
                                channels.Add(channelB);
                            }

                            if (channelC != 0)
                            {
                                channels.Add(channelC);
                            }

                            if (channelD != 0)
                            {
                                channels.Add(channelD);
                            }

                            HashSet<uint> feeders = new HashSet<uint>();
                            if (feederA != 0)
                            {
                                feeders.Add(feederA);
                            }

                            if (feederB != 0)
                            {
                                feeders.Add(feederB);
                            }

                            if (feederC != 0)
                            {
                                feeders.Add(feederC);
                            }

                            HashSet<uint> networks = new HashSet<uint>();
                            if (networkA != 0)
                            {
                                networks.Add(networkA);
                            }

                            if (networkB != 0)
                            {
                                networks.Add(networkB);
                            }

                            if (networkC != 0)
                            {
                                networks.Add(networkC);
                            }

                            EventPhases voltagePhases2 = new EventPhases(voltagePhases);
                            EventPhases currentPhases2 = new EventPhases(currentPhases);
                            PQZTimeSpan duration2 = new PQZTimeSpan(duration);
                            // The stored byte is cast straight to the enum, with no range check.
                            EventStatusEnum eventStatus2 = (EventStatusEnum)eventStatus;
                            // Class is read as int and narrowed through ushort before becoming
                            // EventClass.
                            pqEvent = new PQEvent(id, deviceId, (EventClass)(ushort)eventClass, startTime2, endTime2, duration2, configId, voltagePhases2, pqEventValue, userTag, serverity, deviation, channels, networks, feeders, additionalDataString, isMasked, dbDeviceId, generatedBy, note, attachments, eventStatus2, currentPhases2, activateThreshold, isAggregated, idSet);
                            string value;
                            // Only user-generated events get a description, looked up by their
                            // configuration ID; the match compares GeneratedBy with the enum
                            // member's name. The short-circuit means the dictionary is not touched
                            // for any other row.
                            if ((generatedBy == GeneratedByEnum.User.ToString()) && eventsDescription.TryGetValue((uint)configId, out value))
                            {
                                pqEvent.Description = value;
                            }

                            items.Add(pqEvent);
                        }
                        catch
                        {
                            // No operation
                        }
                    }
                }

                // System Events.
                if (string.IsNullOrEmpty(userName))
                {
                    // Without a user name, every system event in the range is read. System events
                    // are matched by start time only, with BETWEEN including both ends: for 100 to
                    // 200, events starting at exactly 100 or 200 match.
                    queryResult = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked " +
                                  "FROM Ev_SystemEvents " +
                                  "INNER JOIN Ev_Events " +
                                  "ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                  "WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " +

                                  // Where clause:
                                   conditionSystem?.ToString();

                    queryCount = "SELECT COUNT(Ev_Events.ID) " +
                                 "FROM Ev_SystemEvents " +
                                 "INNER JOIN Ev_Events " +
                                 "ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                 "WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime" + conditionSystemStr;
                }
                else
                {
                    // With a user name, only system events whose GeneratedBy contains Device,
                    // equals PQServer, or equals that user are read. The user name is bound as a
                    // parameter, and the same condition goes into both the row and count queries.
                    string userNameCondition = "(GeneratedBy LIKE '%Device%' OR GeneratedBy = 'PQServer' OR GeneratedBy = @userName) AND ";

                    queryResult = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked " +
                                  "FROM Ev_SystemEvents " +
                                  "INNER JOIN Ev_Events " +
                                  "ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                  "WHERE " +

                                  // Where clause:
                                  userNameCondition +
                                  "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " +

                                  // Where clause:
                                   conditionSystem?.ToString();

                    queryCount = "SELECT COUNT(Ev_Events.ID) " +
                                 "FROM Ev_SystemEvents " +
                                 "INNER JOIN Ev_Events " +
                                 "ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                 "WHERE " +
                                 userNameCondition +
                                 "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + conditionSystemStr;
                }

                // Create query
                selectQueryForCount = new SelectQuery(queryCount);
                // New query objects replace the PQ ones, but the connection and transaction opened
                // earlier are reused.
                selectQueryForCount.AddParameter("startTime", startTime);
                selectQueryForCount.AddParameter("endTime", endTime);
                selectQuery = new SelectQuery(queryResult);
                selectQuery.AddParameter("startTime", startTime);
                selectQuery.AddParameter("endTime", endTime);
                // The userName parameter is added only in the branch whose SQL text contains
                // @userName.
                if (!string.IsNullOrEmpty(userName))
                {
                    selectQueryForCount.AddParameter("userName", userName);
                    selectQuery.AddParameter("userName", userName);
                }

                // As with PQ events, a failed count is swallowed and its part is missing from
                // numberOfEntireEvents.
                try
                {
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQueryForCount))
                    {
                        while (reader.Read())
                        {
                            numberOfEntireEvents += (uint)reader.GetInt64(0);
                        }
                    }
                }
                catch
                {
                    // No operation
                }

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    // Unlike PQ rows, system rows have no per-row try. One bad row ends the loop,
                    // and the exception leaves through the outer catch after the finally block
                    // commits and disposes.
                    while (reader.Read())
                    {
                        long id = DataAgent.GetDataReaderValue<long>(reader, "ID");
                        long dbDeviceId = DataAgent.GetDataReaderValue<long>(reader, "DeviceID");
                        int eventClass = DataAgent.GetDataReaderValue<int>(reader, "Class");
                        byte eventStatus = DataAgent.GetDataReaderValue<byte>(reader, "EventStatus");
                        string generatedBy = DataAgent.GetDataReaderValue<string>(reader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(reader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(reader, "Attachments");
                        byte severity = DataAgent.GetDataReaderValue<byte>(reader, "Severity");
                        long startTimeTicks = DataAgent.GetDataReaderValue<long>(reader, "StartTime");
                        string additionalDataString = DataAgent.GetDataReaderValue<string>(reader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(reader, "IsMasked");

                        // Additional_Data is parsed into a text part and configuration values,
                        // which SystemEvent takes in place of the raw string.
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalDataString, out additionalData, out configurations, null);
                        PQZDateTime eventStartTime = new PQZDateTime(startTimeTicks);

                        EventStatusEnum eventStatus2 = (EventStatusEnum)eventStatus;
                        systemEvent = new SystemEvent(id, deviceId, (EventClass)(ushort)eventClass, eventStartTime, severity, additionalData, configurations, dbDeviceId, isMasked, generatedBy, note, attachments, eventStatus2);
                        items.Add(systemEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the PQ row query or from any system query are rethrown to the
                // caller. Failed counts and PQ row conversion errors are handled earlier and never
                // reach here.
                throw ex;
            }
            finally
            {
                dataAgent.CommitTransaction();
                dataAgent.Dispose();
                this._connectionCounter--;
            }

            // Sorting uses start time across the merged list, so PQ and system events interleave.
            // With NoLimitation the list stays in read order: all PQ events first, then system
            // events.
            switch (limitType)
            {
                case LimitTypeEnum.Beginning:
                    SortAscStartTime ascComparer = new SortAscStartTime();
                    items.Sort(ascComparer);
                    break;
                case LimitTypeEnum.End:
                    SortDescStartTime descComparer = new SortDescStartTime();
                    items.Sort(descComparer);
                    break;
                case LimitTypeEnum.NoLimitation:
                    break;
            }

            List<EventBase> resultItems = items;
            // Each table gave up to maxAllowedEvents rows, so the merged list can hold twice that.
            // For example, with a maximum of 100, 100 PQ rows and 40 system rows give 140, which
            // are sorted and cut to the first 100. The int cast cannot overflow here, because
            // Count is an int that already exceeds the maximum.
            if (items.Count > maxAllowedEvents)
            {
                resultItems = items.GetRange(0, (int)maxAllowedEvents);
            }

            // numberOfEntireEvents is not reduced by this cut, so it can be larger than the number
            // of returned events.
            return new EventsContainer(resultItems);
        }
    }
}
