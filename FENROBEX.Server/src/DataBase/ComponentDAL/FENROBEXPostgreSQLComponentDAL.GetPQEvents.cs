/*
 * Reads power-quality events from PostgreSQL by joining Ev_PQEvents with Ev_Events on their shared
 * ID. GetPQEvents builds one WHERE clause from a time-overlap test, a canceled-event exclusion, an
 * optional aggregation condition and the filter container's conditions. It then runs a count query
 * and a limited select on one connection. Each row is turned into a PQEvent by
 * CreatePQEventFromReader, and GetPQEventByID reuses the same column list to fetch a single ID.
 * Both public methods stamp every event with the system GUID from the latest configuration, and
 * both raise _connectionCounter while a connection is in use and lower it in a finally block.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Shared SELECT prefix that already ends in WHERE, so callers append only conditions. The
        /// column names here must match the names read in CreatePQEventFromReader.
        /// </summary>
        private const string PQEventColumns =
            "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration,IsAggregated,IDSet, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases,CurrentPhases,ActivateThreshold, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE ";

        /// <summary>
        /// Returns at most maxAllowedEvents events whose time span overlaps startTime to endTime.
        /// The out numberOfEntireEvents receives the count of all matching rows, which can be
        /// larger than the number returned.
        /// </summary>
        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            // Equal start and end times are allowed, which queries a single instant.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            StringBuilder filtersQuery = BuildPQFiltersQuery(eventFilterContainer);
            BuildSystemFiltersQuery(eventFilterContainer);
            // Starts at zero so the count loop can add to it. If the count query fails, it stays
            // zero and the select still runs.
            numberOfEntireEvents = 0u;

            FENROBEXEventDetectionManager detectionManager = FENROBEXEventDetectionManager.Instance;
            // Drops rows whose StartTime equals the detection manager's canceled-event marker,
            // written as its tick value.
            string canceledEventCondition = " AND StartTime != " + detectionManager.CanceledEventStartTime().TicksTelroLor.ToString() + " ";
            string aggregationCondition = "";
            if (!isGetAlsoSingleAggregated)
            {
                // Without single aggregated events, only rows with no IDSet or with IDSet greater
                // than '0' are kept. IDSet is compared as text.
                aggregationCondition = " AND (IDSet IS NULL OR IDSet > '0') ";
            }

            // Length of the pure filter conditions, taken before GROUP BY, ORDER BY and LIMIT are
            // appended. The count query cuts the builder back to this length with ToString(0,
            // filtersLength).
            int filtersLength = filtersQuery.Length;
            filtersQuery.Append(" GROUP BY StartTime, Ev_Events.ID, Ev_PQEvents.ID");
            // First orders by ascending ID and Last by descending ID, so LIMIT keeps the lowest or
            // the highest IDs. None leaves the row order and the chosen subset to the database.
            switch (limitType)
            {
                case LimitTypeEnum.First:
                    filtersQuery.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.Last:
                    filtersQuery.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.None:
                    break;
            }
            // A maxAllowedEvents of 0 gives LIMIT 0, which returns no rows while the count is
            // still computed.
            filtersQuery.Append(" LIMIT " + maxAllowedEvents.ToString());

            // Overlap test: an event is kept if it starts no later than endTime and ends no
            // earlier than startTime. For a window of 100 to 200, an event from 50 to 150 is kept
            // and one from 210 to 300 is not.
            string timeCondition = "Ev_PQEvents.StartTime <= " + endTime.ToString() + " AND Ev_PQEvents.EndTime >= " + startTime.ToString();
            string conditions = timeCondition + canceledEventCondition + aggregationCondition + filtersQuery.ToString();

            SelectQuery selectQuery = new SelectQuery(PQEventColumns + conditions);
            // The count reuses the same filter conditions but without GROUP BY, ORDER BY and LIMIT,
            // so it reports the total number of matching events regardless of maxAllowedEvents.
            SelectQuery countQuery = new SelectQuery("SELECT COUNT(Ev_Events.ID) FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE " + timeCondition + canceledEventCondition + aggregationCondition + filtersQuery.ToString(0, filtersLength));

            // Incremented before the connection opens and decremented in the finally block below,
            // so it counts connections this class currently holds.
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            List<PQEvent> events = new List<PQEvent>();
            dataAgent.OpenConnection();
            try
            {
                // The count runs first on the same open connection. The empty catch means any
                // failure here is ignored.
                using (DbDataReader countReader = dataAgent.ExecuteReader(countQuery))
                {
                    while (countReader.Read())
                    {
                        // The 64-bit count is cast to uint.
                        numberOfEntireEvents += (uint)countReader.GetInt64(0);
                    }
                }
            }
            catch
            {
            }

            try
            {
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    // The server GUID is read once per call, before the row loop. If the stored
                    // text is not a valid GUID, new Guid throws, and the finally block still
                    // closes the connection.
                    ConfigurationParameterBase guidParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemGuid);
                    string guidText = (GetLastConfiguration(guidParameter).ConfigurationValue as FENROBEXValue<string>).Value;
                    Guid serverGuid = new Guid(guidText);

                    while (reader.Read())
                    {
                        string generatedBy;
                        int configurationId;
                        PQEvent pqEvent = CreatePQEventFromReader(reader, serverGuid, out generatedBy, out configurationId);

                        string description;
                        // Descriptions are looked up by configuration ID and applied only to rows
                        // generated by the system. Other rows keep whatever description the
                        // PQEvent constructor set.
                        if (generatedBy == GeneratedByEnum.System.ToString() && eventsDescription.TryGetValue((uint)configurationId, out description))
                        {
                            pqEvent.Description = description;
                        }
                        events.Add(pqEvent);
                    }
                }
            }
            finally
            {
                // Runs whether the select succeeds or throws.
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            // After LIMIT has chosen rows by ID, the kept rows are re-sorted with SortAscStartTime
            // for First and SortDescStartTime for Last. None keeps reader order.
            switch (limitType)
            {
                case LimitTypeEnum.First:
                    events.Sort(new SortAscStartTime());
                    break;
                case LimitTypeEnum.Last:
                    events.Sort(new SortDescStartTime());
                    break;
                case LimitTypeEnum.None:
                    break;
            }
            return events;
        }

        /// <summary>
        /// Returns the event with the given ID, or null when no row matches.
        /// </summary>
        public override PQEvent GetPQEventByID(uint id)
        {
            SelectQuery query = new SelectQuery(PQEventColumns + "Ev_Events.ID = " + id.ToString());
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            PQEvent pqEvent = null;

            ConfigurationParameterBase guidParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemGuid);
            string guidText = (GetLastConfiguration(guidParameter).ConfigurationValue as FENROBEXValue<string>).Value;
            Guid serverGuid = new Guid(guidText);

            dataAgent.OpenConnection();
            // The single read is wrapped in a read-committed transaction that is committed in
            // finally, even if the read throws.
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        string generatedBy;
                        int configurationId;
                        // The out values are discarded, so no description is applied here, unlike
                        // in GetPQEvents.
                        pqEvent = CreatePQEventFromReader(reader, serverGuid, out generatedBy, out configurationId);
                    }
                }
            }
            finally
            {
                dataAgent.CommitTransaction();
                dataAgent.Dispose();
                _connectionCounter--;
            }
            return pqEvent;
        }

        /// <summary>
        /// Maps the current reader row to a PQEvent. GeneratedBy and the configuration ID are also
        /// returned through out parameters, so GetPQEvents can choose a description without reading
        /// them back from the event.
        /// </summary>
        private static PQEvent CreatePQEventFromReader(DbDataReader reader, Guid serverGuid, out string generatedBy, out int configurationId)
        {
            int eventClass = DataAgent.GetDataReaderValue<int>(reader, "Class");
            long eventId = DataAgent.GetDataReaderValue<long>(reader, "ID");
            long deviceId = DataAgent.GetDataReaderValue<long>(reader, "DeviceID");
            byte eventStatus = DataAgent.GetDataReaderValue<byte>(reader, "EventStatus");
            generatedBy = DataAgent.GetDataReaderValue<string>(reader, "GeneratedBy");
            string note = DataAgent.GetDataReaderValue<string>(reader, "Note");
            string attachments = DataAgent.GetDataReaderValue<string>(reader, "Attachments");
            long start = DataAgent.GetDataReaderValue<long>(reader, "StartTime");
            long end = DataAgent.GetDataReaderValue<long>(reader, "EndTime");
            long duration = DataAgent.GetDataReaderValue<long>(reader, "Duration");
            configurationId = DataAgent.GetDataReaderValue<int>(reader, "Event_Configuration_ID");
            byte userTag = DataAgent.GetDataReaderValue<byte>(reader, "UserTag");
            byte severity = DataAgent.GetDataReaderValue<byte>(reader, "Severity");
            float value = DataAgent.GetDataReaderValue<float>(reader, "Value");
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
            float activateThreshold = DataAgent.GetDataReaderValue<float>(reader, "ActivateThreshold");
            bool isAggregated = DataAgent.GetDataReaderValue<bool>(reader, "IsAggregated");
            string idSet = DataAgent.GetDataReaderValue<string>(reader, "IDSet");
            string additionalData = DataAgent.GetDataReaderValue<string>(reader, "Additional_Data");
            bool isMasked = DataAgent.GetDataReaderValue<bool>(reader, "IsMasked");

            // A zero in any slot means unused and is skipped, and the HashSet drops repeats. For
            // example, CH_a=3, CH_b=0, CH_c=3, CH_d=5 gives {3, 5}. Feeders and networks below
            // follow the same rule.
            HashSet<int> channels = new HashSet<int>();
            foreach (int channel in new[] { channelA, channelB, channelC, channelD })
            {
                if (channel != 0)
                {
                    channels.Add(channel);
                }
            }

            HashSet<uint> feeders = new HashSet<uint>();
            foreach (uint feeder in new[] { feederA, feederB, feederC })
            {
                if (feeder != 0u)
                {
                    feeders.Add(feeder);
                }
            }

            HashSet<uint> networks = new HashSet<uint>();
            foreach (uint network in new[] { networkA, networkB, networkC })
            {
                if (network != 0u)
                {
                    networks.Add(network);
                }
            }

            // Arguments are positional, so their order must match the constructor. Voltage phases
            // go early and current phases late, and Class is narrowed to ushort before becoming
            // EventClass.
            return new PQEvent(
                eventId,
                serverGuid,
                (EventClass)(ushort)eventClass,
                new PQZDateTime(start),
                new PQZDateTime(end),
                new PQZTimeSpan(duration),
                configurationId,
                new EventPhases(voltagePhases),
                value,
                userTag,
                severity,
                deviation,
                channels,
                networks,
                feeders,
                additionalData,
                isMasked,
                deviceId,
                generatedBy,
                note,
                attachments,
                (EventStatusEnum)eventStatus,
                new EventPhases(currentPhases),
                activateThreshold,
                isAggregated,
                idSet);
        }
    }
}
