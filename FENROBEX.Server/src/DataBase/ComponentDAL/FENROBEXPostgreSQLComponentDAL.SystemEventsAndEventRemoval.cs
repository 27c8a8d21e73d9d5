/*
 * Reads system events from PostgreSQL, removes PQ and system events by several criteria, and
 * stores and toggles event configurations. Each method builds SQL text or a list of script
 * queries, opens a new PostgreSQLDataAgent on ConnectionString, runs the work and disposes the
 * agent, so no connection is kept between calls. Several methods increment the shared
 * _connectionCounter before opening an agent. The removal methods share one pattern: copy the
 * target IDs into the temporary table TimeIDTableTEMP, delete those IDs from the detail table
 * (Ev_PQEvents or Ev_SystemEvents) and then from Ev_Events, and drop the temp table, all sent as
 * one query list to a single agent. GetSystemEvents turns each row into a SystemEvent, decoding
 * its Additional_Data XML through PQZxmlReader.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Utility;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using TelroLor;
using FENROBEX.Data.Events.Enums;
using static FENROBEX.Data.Events.SortEvents;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Returns system events whose StartTime lies in [startTime, endTime], with both ends
        /// included because BETWEEN is inclusive, narrowed by the filter container and capped at
        /// maxAllowedEvents. numberOfEntireEvents reports how many events matched in total.
        /// limitType decides which IDs the LIMIT keeps: Ascending keeps the lowest and Descending
        /// the highest. Any other value adds no ORDER BY, so the database picks which rows survive
        /// the LIMIT. A non-empty userName further limits the rows by their GeneratedBy value.
        /// </summary>
        public override List<SystemEvent> GetSystemEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, FENROBEX.Data.Events.Enums.LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            string description = null;
            ConfigurationParameterAndValueContainer configurationAndValueContainer = null;

            // Equal start and end times are allowed and select events at exactly that tick; only a
            // start later than the end is rejected.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            List<SystemEvent> dataList = new List<SystemEvent>();

            // The filter fragment is appended straight after the time condition and before GROUP
            // BY, so it has to be empty or a piece that continues the WHERE clause.
            var sqlFilters = BuildSystemFiltersQuery(eventFilterContainer);
            var sqlStatistics = BuildSystemFiltersQuery(eventFilterContainer);

            //--> ORDER BY
            string orderByClause = string.Empty;
            numberOfEntireEvents = 0;
            switch (limitType)
            {
                case FENROBEX.Data.Events.Enums.LimitTypeEnum.Ascending:
                    orderByClause += " ORDER BY Ev_Events.ID ASC";
                    break;

                case FENROBEX.Data.Events.Enums.LimitTypeEnum.Descending:
                    orderByClause += " ORDER BY Ev_Events.ID DESC";
                    break;

                default:
                    break;
            }

            // LIMIT is added for every limitType. For example, maxAllowedEvents 500 gives " LIMIT
            // 500". With 0 the event query returns no rows, while the count query still reports
            // every match.
            orderByClause += " LIMIT " + maxAllowedEvents;
            //<-- ORDER BY

            string selectClause = "";
            string selectClause4Count = ";";

            string groupBy = " GROUP BY StartTime, Ev_Events.ID, Ev_SystemEvents.Severity, Ev_SystemEvents.Additional_Data"; //Ev_SystemEvents.Severity & additional data. It is added due to prevent error when using aggregation function
            // Because Ev_Events.ID is in the GROUP BY, the count query returns one row per
            // matching ID rather than a single total. The reader loop below adds those per-group
            // counts together, so three matching events give three rows of 1 and a total of 3.
            string groupBy4Count = " GROUP BY StartTime, Ev_Events.ID";
            if (string.IsNullOrEmpty(userName))
            {
                selectClause = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                    "WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + sqlFilters + groupBy + orderByClause;

                // The count query has no ORDER BY or LIMIT. So numberOfEntireEvents holds every
                // matching event, even when more than maxAllowedEvents exist.
                selectClause4Count = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                    "WHERE Ev_SystemEvents.StartTime BETWEEN " + startTime + " AND " + endTime + sqlFilters + groupBy4Count;
            }
            else
            {
                // Keeps events whose GeneratedBy contains "Device", equals 'PQServer' or equals
                // the given user name. Each single quote in the name is doubled so the name stays
                // inside its SQL string literal; a'b becomes 'a''b'. The trailing AND joins this
                // to the time condition.
                string generatedBy = $"(GeneratedBy LIKE '%Device%' OR GeneratedBy = 'PQServer' OR GeneratedBy = '{userName.Replace("'", "''")}') AND ";

                selectClause = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                    $"WHERE {generatedBy}Ev_SystemEvents.StartTime BETWEEN {startTime} AND {endTime}{sqlFilters}{groupBy}{orderByClause}";

                selectClause4Count = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                    $"WHERE {generatedBy}Ev_SystemEvents.StartTime BETWEEN {startTime} AND {endTime}{sqlFilters}{groupBy4Count}";
            }

            SelectQuery selectSystemEventQuery = new SelectQuery(selectClause);
            SelectQuery selectStatisticQuery = new SelectQuery(selectClause4Count);
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            SystemEvent systemEvent = null;
            // The connection is opened once here so that both readers below run on this one agent.
            // The finally block closes and disposes it.
            dataAgent.OpenConnection();
            // Errors from the count query are caught and not rethrown, so numberOfEntireEvents
            // keeps whatever had been added up to that point and the event query still runs.
            try
            {
                using (DbDataReader statisticReader = dataAgent.ExecuteReader(selectStatisticQuery))
                {
                    while (statisticReader.Read())
                    {
                        // COUNT yields a 64-bit integer in PostgreSQL, so the value is read as
                        // Int64 and then narrowed to uint.
                        numberOfEntireEvents += (uint)statisticReader.GetInt64(0);
                    }
                }
            }
            catch
            {
            }
            try
            {
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectSystemEventQuery))
                {
                    while (dataReader.Read())
                    {
                        var systemID = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                        long deviceID = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                        byte eventStatus = DataAgent.GetDataReaderValue<byte>(dataReader, "EventStatus");
                        string generatedBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                        string attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");

                        int eventClassValue = DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");
                        long startTimeTicks = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                        string additionalDataStr = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");
                        bool isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");

                        // description and the configuration container are declared outside the
                        // loop; this call overwrites them through its out parameters for every
                        // row.
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalDataStr, out description, out configurationAndValueContainer);

                        // Every returned event gets the same Guid, which comes from the last saved
                        // GUI system event configuration and not from the row. new Guid throws a
                        // FormatException if that stored string is not in Guid format, and the
                        // catch below rethrows it.
                        var systemEventConfigID = GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GuiLastSavedSystemEventConfig)).ConfigurationValue as FENROBEXValue<string>;
                        Guid curGuid = new Guid(systemEventConfigID.Value);

                        PQZDateTime eventStartTime = new PQZDateTime(startTimeTicks);
                        EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;

                        systemEvent = new SystemEvent(systemID, curGuid, (EventClass)eventClassValue, eventStartTime, severity,
                            description, configurationAndValueContainer, deviceID, isMasked, generatedBy, note, attachments, eventStatusEnum);

                        dataList.Add(systemEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether reading succeeded or threw, so the agent is always closed and
                // disposed and the counter is lowered again.
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            // The LIMIT chose events by ID; this sort then orders the kept events by start time in
            // the same direction. With Descending and LIMIT 2, the two highest IDs are kept and
            // returned with the latest start time first.
            switch (limitType)
            {
                case FENROBEX.Data.Events.Enums.LimitTypeEnum.Ascending:
                    SortAscStartTime sortAscStartTime = new SortAscStartTime();
                    dataList.Sort(sortAscStartTime);
                    break;
                case FENROBEX.Data.Events.Enums.LimitTypeEnum.Descending:
                    SortDescStartTime sortDescStartTime = new SortDescStartTime();
                    dataList.Sort(sortDescStartTime);
                    break;
                default:
                    break;
            }

            return dataList;
        }

        /// <summary>
        /// Empties both detail tables and then Ev_Events. All three statements go to one agent in
        /// this order, so Ev_Events, the table the detail rows join to by ID, is cleared last.
        /// </summary>
        public override void RemoveAllEvents()
        {
            List<ScriptQuery> queryList = new List<ScriptQuery>();
            ScriptQuery query;

            query = new ScriptQuery($"DELETE FROM Ev_SystemEvents");
            queryList.Add(query);

            query = new ScriptQuery($"DELETE FROM Ev_PQEvents");
            queryList.Add(query);

            query = new ScriptQuery($"DELETE FROM Ev_Events");
            queryList.Add(query);

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
            _connectionCounter--;
        }
        /// <summary>
        /// Builds one parameterised script per event. Each script deletes the event's PQ row and
        /// then its Ev_Events row, both matched on SystemIndex. An empty list still calls
        /// ExecuteNonQuery, with no scripts.
        /// </summary>
        public override void DeletePQEvent(List<PQEvent> pqEventList)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM ").Append(PQ_EVENT_TABLE).Append(" WHERE ID = @id;");
            sb.Append("DELETE FROM ").Append(EVENTS_TABLE).Append(" WHERE ID = @id;");
            string queryStr = sb.ToString();
            
            List<ScriptQuery> queryList = new List<ScriptQuery>();
            foreach (var pqEvent in pqEventList)
            {
                ScriptQuery scriptQuery = new ScriptQuery(queryStr);
                scriptQuery.AddParameter("id", pqEvent.SystemIndex);
                queryList.Add(scriptQuery);
            }

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
        }

        /// <summary>
        /// Takes no time range: it removes every PQ event whose IDSet is negative, together with
        /// the Ev_Events row that has the same ID.
        /// </summary>
        public override void RemoveAllSingleAggPQEventsInTimeRange()
        {
            ScriptQuery query;
            List<ScriptQuery> queryList = new List<ScriptQuery>();

            // DROP IF EXISTS clears any TimeIDTableTEMP left on the session before it is created
            // again. A PostgreSQL temp table lives only in its own session, so the three scripts
            // rely on running through the same agent as one list.
            ScriptQuery createTempTableScript = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ");
            queryList.Add(createTempTableScript);

            // The IDs are saved first so that both DELETE statements work on the same set. Once
            // the Ev_PQEvents rows are gone, the IDSet condition could no longer find the matching
            // Ev_Events IDs.
            query = new ScriptQuery("INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE IDSet < 0;");
            queryList.Add(query);

            query = new ScriptQuery(
                                    "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                                    "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                                    "DROP TABLE TimeIDTableTEMP;");
            queryList.Add(query);

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
        }

        /// <summary>
        /// PQ events in the range are always removed. System events are removed only when
        /// isDeleteSystemEvents is set, and for them isDeleteOverlapEvents has no effect because
        /// they use their own start-time rule.
        /// </summary>
        public override void RemoveAllEventsInTimeRange(long startTimeTicks, long endTimeTicks,
            bool isDeleteSystemEvents, bool isDeleteOverlapEvents)
        {
            RemoveAllPQEventsInTimeRange(startTimeTicks, endTimeTicks, isDeleteOverlapEvents);
            if (isDeleteSystemEvents)
            {
                RemoveAllSystemEventsInTimeRange(startTimeTicks, endTimeTicks);
            }
        }

        public override void RemoveAllPQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents)
        {
            ScriptQuery query;
            List<ScriptQuery> queryList = new List<ScriptQuery>();

            string filterQuery = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            ScriptQuery createTempTableScript = new ScriptQuery(filterQuery);
            queryList.Add(createTempTableScript);

            // Overlap mode selects any event whose span crosses the range, using strict
            // comparisons. For a range of 100–200, events 50–150 and 150–250 match, but 200–300
            // does not, because 200 > 200 is false. Containment mode needs StartTime >= start and
            // EndTime <= end, so 100–200 matches and 50–150 does not.
            if (isDeleteOverlapEvents)
            {
                filterQuery = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE "
                    + endTimeTicks.ToString() + " > StartTime AND " + startTimeTicks.ToString() + " < EndTime;";
            }
            else
            {
                filterQuery = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE " +
                    startTimeTicks.ToString() + " <= StartTime AND " + endTimeTicks.ToString() + " >= EndTime;";
            }
            query = new ScriptQuery(filterQuery);
            queryList.Add(query);
            filterQuery = "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            filterQuery += "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            filterQuery += "DROP TABLE TimeIDTableTEMP;";
            query = new ScriptQuery(filterQuery);
            queryList.Add(query);

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
        }


        /// <summary>
        /// Works like RemoveAllPQEventsInTimeRange, except that only events whose
        /// Event_Configuration_ID is in the list are removed. An empty list returns before any
        /// database work, so no IN () clause is ever built.
        /// </summary>
        public override void RemovePQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents, List<uint> eventConfigIDList)
        {
            if (eventConfigIDList.Count == 0) { return; }
            ScriptQuery query;
            List<ScriptQuery> queryList = new List<ScriptQuery>();

            StringBuilder stringBuilder = new StringBuilder();
            foreach (var eventConfigID in eventConfigIDList)
            {
                stringBuilder.Append(eventConfigID).Append(",");
            }
            // The loop leaves a trailing comma, which is dropped here: [3, 7] becomes "3,7," and
            // then "3,7".
            string eventConfigIDs = stringBuilder.ToString().Remove(stringBuilder.Length - 1);

            string filterQuery = "DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";
            ScriptQuery createTempTableScript = new ScriptQuery(filterQuery);
            queryList.Add(createTempTableScript);

            if (isDeleteOverlapEvents)
            {
                filterQuery = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE " + endTimeTicks.ToString()
                    + " > StartTime AND " + startTimeTicks.ToString() + " < EndTime AND Event_Configuration_ID IN (" + eventConfigIDs + ");";
            }
            else
            {
                filterQuery = "INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_PQEvents WHERE " +
                    startTimeTicks.ToString() + " <= StartTime AND " + endTimeTicks.ToString() + " >= EndTime AND Event_Configuration_ID IN (" + eventConfigIDs + ");";
            }
            query = new ScriptQuery(filterQuery);
            queryList.Add(query);

            filterQuery = "DELETE FROM Ev_PQEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            filterQuery += "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);";
            filterQuery += "DROP TABLE TimeIDTableTEMP;";
            query = new ScriptQuery(filterQuery);
            queryList.Add(query);

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
        }

        /// <summary>
        /// System events are matched on StartTime only, in the half-open range [start, end). For a
        /// range of 100–200, an event starting at 100 is removed and one starting at 200 is kept.
        /// </summary>
        public override void RemoveAllSystemEventsInTimeRange(long startTimeTicks, long endTimeTicks)
        {
            ScriptQuery query;
            List<ScriptQuery> queryList = new List<ScriptQuery>();

            ScriptQuery createTempTableScript = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ");
            queryList.Add(createTempTableScript);

            query = new ScriptQuery("INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM Ev_SystemEvents WHERE " +
                startTimeTicks.ToString() + " <= StartTime AND StartTime < " + endTimeTicks.ToString());
            queryList.Add(query);
            query = new ScriptQuery(
                                    "DELETE FROM Ev_SystemEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                                    "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                                    "DROP TABLE TimeIDTableTEMP;");
            queryList.Add(query);

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
        }

        /// <summary>
        /// Counts the system events. If the count exceeds maxRecordsInTable, it deletes the excess
        /// plus safeMargin rows, taking the lowest IDs first, in batches of at most
        /// MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK. Each batch runs on its own agent.
        /// </summary>
        public override void RemoveSystemEventRecordsAboveThreshold(int maxRecordsInTable, int safeMargin)
        {
            SelectQuery selectQuery = new SelectQuery("SELECT COUNT(*) FROM Ev_SystemEvents");

            int numOfRowsInTable = 0;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    if (dataReader.Read())
                    {
                        numOfRowsInTable = dataReader.GetInt32(0);
                    }
                }
            }

            int numOfRowsToDelete = numOfRowsInTable - maxRecordsInTable;
            // Nothing is deleted when the count is at or below the maximum; safeMargin alone never
            // starts a deletion.
            if (0 < numOfRowsToDelete)
            {
                int numOfRowsToDeleteIncludingSafeMargin = numOfRowsToDelete + safeMargin;
                // Example: 1200 rows, a maximum of 1000 and a margin of 50 give 250 rows to
                // delete. With a batch size of 100, the batches are 100, 100 and then 50, with the
                // last one trimmed by the check below.
                for (int i = 0; i < numOfRowsToDeleteIncludingSafeMargin; i += MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK)
                {
                    List<ScriptQuery> queryList = new List<ScriptQuery>();
                    int numOfRowsDelete4Bulk = MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK;
                    int numOfRowsDelete4BulkTemp = numOfRowsToDeleteIncludingSafeMargin - i;
                    if (numOfRowsDelete4BulkTemp < MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK)
                    {
                        numOfRowsDelete4Bulk = numOfRowsDelete4BulkTemp;
                    }

                    ScriptQuery createTempTableQuery1 = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP; CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ");
                    queryList.Add(createTempTableQuery1);

                    // Each batch takes the lowest IDs still in the table, because the rows picked
                    // by the previous batch have already been deleted.
                    ScriptQuery createTempTableQuery2 = new ScriptQuery(String.Format("INSERT INTO TimeIDTableTEMP(TimeID) SELECT ID FROM {0} ORDER BY ID LIMIT {1};", SYSTEM_EVENT_TABLE, numOfRowsDelete4Bulk));
                    queryList.Add(createTempTableQuery2);

                    ScriptQuery deleteQuery = new ScriptQuery(
                                        "DELETE FROM Ev_SystemEvents WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                                        "DELETE FROM Ev_Events WHERE ID IN (SELECT * FROM TimeIDTableTEMP);" +
                                        "DROP TABLE TimeIDTableTEMP;");
                    queryList.Add(deleteQuery);

                    using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
                    {
                        dataAgent.ExecuteNonQuery(queryList);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes PQ event rows that match the event's start time, the fixed end time from
        /// EventsDataUtility.StartEventEndTime(), the first feeder and both phase bytes. The
        /// statement targets only the PQ event table.
        /// </summary>
        public override void RemoveMatchingStartEvent(PQEvent pqEvent)
        {
            ScriptQuery deleteQuery;

            // The end time is taken from EventsDataUtility and not from pqEvent, so only rows
            // stored with that end time can match.
            long endTimeTicks = EventsDataUtility.StartEventEndTime().TicksTelroLor;

            // A missing or empty feeder set, or missing voltage or current phases, is compared as
            // 0 in the WHERE clause.
            uint firstFeederID = 0;
            if (pqEvent.Feeders != null && 0 < pqEvent.Feeders.Count)
            {
                firstFeederID = pqEvent.Feeders.First(); //First() - is Linq function, not collection function
            }

            byte voltagePhases = 0;
            if (pqEvent.VoltagePhases != null)
            {
                voltagePhases = pqEvent.VoltagePhases.BytePhases;
            }

            byte currentPhases = 0;
            if (pqEvent.CurrentPhases != null)
            {
                currentPhases = pqEvent.CurrentPhases.BytePhases;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM ").Append(PQ_EVENT_TABLE);
            sb.Append(" WHERE StartTime = ").Append(pqEvent.StartTime.TicksTelroLor).Append(" AND EndTime = ").Append(endTimeTicks);
            sb.Append(" AND Feeder_a = ").Append(firstFeederID).Append(" AND VoltagePhases = ").Append(voltagePhases).Append(" AND CurrentPhases = ").Append(currentPhases);
            deleteQuery = new ScriptQuery(sb.ToString());

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(deleteQuery);
            }
        }

        /// <summary>
        /// Returns the highest ID in Ev_Events, or -1 when the table is empty. MAX returns NULL in
        /// that case, and the DBNull check leaves the default in place.
        /// </summary>
        public override long GetLastEventID()
        {
            SelectQuery stringSelectQuery = new SelectQuery("SELECT MAX(ID) FROM Ev_Events");
            long id = -1;
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(stringSelectQuery))
                {
                    while (dataReader.Read())
                    {
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            id = dataReader.GetInt64(0);
                        }
                    }
                }
            }
            _connectionCounter--;
            return id;
        }


        public override void InsertEventConfiguration(string exploreEventConfiguration)
        {
            // The new configuration is always stored enabled. The XML is passed as a parameter,
            // not spliced into the SQL.
            ScriptQuery insertQuery = new ScriptQuery("INSERT INTO EventsConfiguration (XMLConfiguration,IsEnable) VALUES (@eventConf,true)");
            insertQuery.AddParameter("@eventConf", exploreEventConfiguration);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(insertQuery);
            }
        }

        /// <summary>
        /// Pairs the two lists by index. The loop runs over exploreEventConfList, so eventTypeList
        /// needs at least that many items or indexing it throws ArgumentOutOfRangeException. All
        /// inserts go to one agent as a single list.
        /// </summary>
        public override void InsertEventConfiguration(List<string> eventTypeList, List<string> exploreEventConfList)
        {
            List<ScriptQuery> queryList = new List<ScriptQuery>();
            for (int i = 0; i < exploreEventConfList.Count; i++)
            {
                ScriptQuery insertQuery = new ScriptQuery("INSERT INTO EventsConfiguration (eventType,XMLConfiguration,IsEnable) VALUES (@eventType,@eventConf,true)");
                insertQuery.AddParameter("@eventType", eventTypeList[i]);
                insertQuery.AddParameter("@eventConf", exploreEventConfList[i]);
                queryList.Add(insertQuery);
            }

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryList);
            }
        }

        public override void UpdateIsEnableEventConfiguration(int ID, bool isEnable)
        {
            bool dbIsEnable = isEnable;
            // bool.ToString() gives "True" or "False", which PostgreSQL reads as a boolean keyword
            // regardless of case. ID 5 and false produce: UPDATE EventsConfiguration SET IsEnable
            // = False WHERE ID = 5.
            ScriptQuery ScriptQuery = new ScriptQuery("UPDATE EventsConfiguration SET IsEnable = " + dbIsEnable.ToString() + " WHERE ID = " + ID.ToString());

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(ScriptQuery);
            }
        }

        public override void UpdateIsEnableEventConfiguration(string eventType, bool isEnable)
        {
            // Updates every configuration row with the given EventType, not just one.
            ScriptQuery scriptQuery = new ScriptQuery("UPDATE EventsConfiguration SET IsEnable = " + isEnable.ToString() + " WHERE EventType = @eventType");
            scriptQuery.AddParameter("@eventType", eventType);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        /// <summary>
        /// Returns all enabled configurations. Each row's XML is parsed into a configuration
        /// container and wrapped in an ExploreEventConfiguration, whose ConfigID is set from the
        /// row ID cast to uint.
        /// </summary>
        public override List<ExploreEventConfiguration> GetEnabledEventConfiguration()
        {
            List<ExploreEventConfiguration> configurationList = new List<ExploreEventConfiguration>();
            ScriptQuery selectQuery = new ScriptQuery("SELECT ID,XMLConfiguration FROM EventsConfiguration WHERE IsEnable = true");
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        int id = dataReader.GetInt32(0);
                        var xmlStr = dataReader.GetString(1);
                        var explorerConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlStr);
                        var exploreEventConf = new ExploreEventConfiguration(explorerConfiguration);
                        exploreEventConf.ConfigID = (uint)id;
                        configurationList.Add(exploreEventConf);
                    }
                }
            }
            return configurationList;
        }
    }
}
