/*
 * Reads power-quality events and system events from SQL Server tables, each joined to Ev_Events on
 * ID, turns the rows into PQEvent and SystemEvent objects, and can empty all three event tables.
 * The two list methods follow the same path. They check the time range and filter container, build
 * filter SQL from the container, and run a COUNT query and then a TOP-limited SELECT on one data
 * agent connection. They stamp every event with the device GUID from the latest DeviceGUID
 * configuration, then sort the list in memory by start time according to limitType. GetPQEventByID
 * maps a single row with the same column-to-object mapping as GetPQEvents. Both list methods
 * increment the shared _connectionCounter once per call.
 */
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.Data.Network;
using FENROBEX.Data.Triggers;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    using FENROBEX.Data.Common;
    using System.ServiceModel.Configuration;

    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Get Event
        /// <summary>
        /// Returns at most maxAllowedEvents PQ events whose interval overlaps the window, and sets
        /// numberOfEntireEvents to the count of all matching rows regardless of that limit. Overlap
        /// means StartTime &lt;= endTime and EndTime &gt;= startTime, so for a window of 10..20 an
        /// event spanning 5..15 matches and one spanning 21..30 does not. eventsDescription is
        /// consulted only for events generated by BinningConditionFilter.
        /// </summary>
        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            // Equal start and end times pass this check, so a zero-length window is allowed; only
            // a start after the end throws.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            // The container must exist because BuildPQFiltersQuery reads it to produce the extra
            // WHERE conditions.
            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            System.Text.StringBuilder queryData = BuildPQFiltersQuery(eventFilterContainer);
            // The filter text is copied before any ORDER BY is appended, so the COUNT query gets
            // the filters alone while queryData goes on to carry the ordering for the SELECT.
            string filterQuery = queryData.ToString();

            numberOfEntireEvents = 0;
            var eventManager = FENROBEXEventDetectionManager.Instance;

            // Both queries drop rows whose StartTime equals the TicksTelroLor value of the event
            // manager's CanceledEventStartTime, so such rows are neither returned nor counted.
            string deleteStartedEventsFilter = " AND StartTime != " + eventManager.CanceledEventStartTime().TicksTelroLor.ToString() + " ";

            string singleAggregatedFilter = "";
            // Unless the caller asks for them, rows with a non-positive IDSet are excluded from
            // both the list and the count. Rows with a NULL IDSet are always kept.
            if (!isGetAlsoSingleAggregated)
            {
                singleAggregatedFilter = " AND (IDSet IS NULL OR IDSet > 0) ";
            }

            // The ORDER BY on ID decides which rows TOP keeps: Down keeps the highest IDs and Up
            // keeps the lowest. With Nothing, SQL Server gives no guarantee which matching rows
            // survive the limit.
            switch (limitType)
            {
                case LimitTypeEnum.Down:
                    queryData.Append(" ORDER BY Ev_Events.ID DESC");
                    break;

                case LimitTypeEnum.Up:
                    queryData.Append(" ORDER BY Ev_Events.ID ASC");
                    break;

                case LimitTypeEnum.Nothing:
                    break;
            }

            // maxAllowedEvents is written straight into the TOP clause. Each column named here
            // must match a name read through GetDataReaderValue in the loop below, or that read
            // fails.
            string queryString = "SELECT TOP " + maxAllowedEvents + " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration,IsAggregated,IDSet, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases,CurrentPhases,ActivateThreshold, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " + deleteStartedEventsFilter + singleAggregatedFilter + queryData?.ToString();

            // The COUNT query has the same WHERE clause but no TOP and no ORDER BY. With 500
            // matching rows and maxAllowedEvents of 100, the method returns 100 events and reports
            // 500.
            string queryDataAccessUnits = "SELECT COUNT(Ev_Events.ID) FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " + deleteStartedEventsFilter + singleAggregatedFilter + filterQuery;

            List<PQEvent> events = new List<PQEvent>();

            // Times are passed as parameters rather than concatenated, and each query needs its
            // own copy of both parameters.
            SelectQuery selectQuery = new SelectQuery(queryString);
            selectQuery.AddParameter("startTime", startTime);
            selectQuery.AddParameter("endTime", endTime);

            SelectQuery dataAccessUnitsQuery = new SelectQuery(queryDataAccessUnits);
            dataAccessUnitsQuery.AddParameter("startTime", startTime);
            dataAccessUnitsQuery.AddParameter("endTime", endTime);

            // This shared counter goes up once per call, before the connection is obtained.
            _connectionCounter++;
            // One agent and one open connection serve both queries. The count reader is disposed
            // before the select reader opens, so the two never run at the same time.
            using (var dataAgent = GetDataAgent())
            {

                PQEvent pqEvent = null;

                dataAgent.OpenConnection();
                // If the count query throws, the exception is dropped and the select still runs.
                // numberOfEntireEvents then keeps whatever it had summed so far, which is 0 if the
                // failure came before the first read.
                try
                {
                using (DbDataReader dataReaderDataAccessUnits = dataAgent.ExecuteReader(dataAccessUnitsQuery))
                {
                    while (dataReaderDataAccessUnits.Read())
                    {
                        // COUNT yields a single row, so this loop adds its value once to the zero
                        // set earlier.
                        numberOfEntireEvents = numberOfEntireEvents + (uint)dataReaderDataAccessUnits.GetInt32(0);
                    }
                }
                }
                catch
                {
                }

                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // The device GUID is read once per call, from the latest DeviceGUID
                    // configuration value, and the same Guid is given to every event built below.
                    // new Guid throws FormatException if the stored string is not in a GUID
                    // format.
                    var guidConfigurationPrameter = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceGUID);
                    var guidTmp = GetLastConfiguration(guidConfigurationPrameter);
                    string guidString = (guidTmp.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value;
                    Guid guid = new Guid(guidString);

                    while (dataReader.Read())
                    {
                        // Class is read as int, then narrowed to ushort and cast to EventClass
                        // when the event is constructed.
                        int classTmp = (int)DataAgent.GetDataReaderValue<int>(dataReader, "Class");

                            var id = DataAgent.GetDataReaderValue<long>(dataReader, "ID");

                            var deviceID = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                            var eventStatus = DataAgent.GetDataReaderValue<Byte>(dataReader, "EventStatus");
                        var generatedBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                            var note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                            var attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");

                            // StartTime, EndTime and Duration are long tick-style values, wrapped
                            // below in PQZDateTime and PQZTimeSpan.
                            var eventStartTime = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                            var eventEndTime = DataAgent.GetDataReaderValue<long>(dataReader, "EndTime");
                            var duration = DataAgent.GetDataReaderValue<long>(dataReader, "Duration");

                            var eventConfigurationID = (int)DataAgent.GetDataReaderValue<int>(dataReader, "Event_Configuration_ID");
                            var userTag = DataAgent.GetDataReaderValue<byte>(dataReader, "UserTag");

                            var severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");

                            var value = DataAgent.GetDataReaderValue<float>(dataReader, "Value");
                            var deviation = DataAgent.GetDataReaderValue<float>(dataReader, "Deviation");
                            var activateThreshold = DataAgent.GetDataReaderValue<float>(dataReader, "ActivateThreshold");

                            var channel1 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_a");
                            var channel2 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_b");
                            var channel3 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_c");
                            var channel4 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_d");

                            var indicatingFeeder1 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_a");
                            var indicatingFeeder2 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_b");
                            var indicatingFeeder3 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_c");

                            var indicatingNetwork1 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Network_a");
                            var indicatingNetwork2 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Network_b");
                            var indicatingNetwork3 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Network_c");

                            var voltagePhases = (byte)DataAgent.GetDataReaderValue<byte>(dataReader, "VoltagePhases");
                            var currentPhases = (byte)DataAgent.GetDataReaderValue<byte>(dataReader, "CurrentPhases");

                            var isAggregated = (bool)DataAgent.GetDataReaderValue<bool>(dataReader, "IsAggregated");
                            var itemSets = (string)DataAgent.GetDataReaderValue<string>(dataReader, "IDSet");
                            var additionalData = (string)DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");

                            var isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");
                            PQZDateTime sDataTimeTmp = new PQZDateTime(eventStartTime);

                            PQZDateTime endDataTimeTmp = new PQZDateTime(eventEndTime);

                            // A zero in a channel column marks an unused slot and is skipped. The
                            // set also merges repeats: CH_a=1, CH_b=0, CH_c=1, CH_d=3 gives {1,
                            // 3}.
                            var channelsValues = new HashSet<int>();
                            if (channel1 != 0)
                            {
                                channelsValues.Add(channel1);
                            }

                            if (channel2 != 0)
                            {
                                channelsValues.Add(channel2);
                            }

                            if (channel3 != 0)
                            {
                                channelsValues.Add(channel3);
                            }

                            if (channel4 != 0)
                            {
                                channelsValues.Add(channel4);
                            }

                            // Feeder columns get the same treatment: zero slots are skipped and
                            // duplicate feeder numbers are merged.
                            var indicatingFeederValues = new HashSet<uint>();
                            if (indicatingFeeder1 != 0)
                            {
                                indicatingFeederValues.Add(indicatingFeeder1);
                            }

                            if (indicatingFeeder2 != 0)
                            {
                                indicatingFeederValues.Add(indicatingFeeder2);
                            }

                            if (indicatingFeeder3 != 0)
                            {
                                indicatingFeederValues.Add(indicatingFeeder3);
                            }

                            // Network columns follow the same zero-skip and de-duplication rule as
                            // channels and feeders.
                            var indicatingNetworkValues = new HashSet<uint>();
                            if (indicatingNetwork1 != 0)
                            {
                                indicatingNetworkValues.Add(indicatingNetwork1);
                            }

                            if (indicatingNetwork2 != 0)
                            {
                                indicatingNetworkValues.Add(indicatingNetwork2);
                            }

                            if (indicatingNetwork3 != 0)
                            {
                                indicatingNetworkValues.Add(indicatingNetwork3);
                            }

                            // The raw phase bytes for voltage and current are each handed
                            // unchanged to EventPhases.
                            var indicatingVoltagePhaseValues = new EventPhases(voltagePhases);
                            var indicatingCurrentPhaseValues = new EventPhases(currentPhases);

                            var eventDurationTmp = new PQZTimeSpan(duration);
                            // The stored status byte is cast to EventStatusEnum without a range
                            // check, so any byte value passes through.
                            var eventStatusTmp = (EventStatusEnum)eventStatus;


                            // The argument order here must match the PQEvent constructor.
                            // GetPQEventByID builds its event with the same argument list.
                            pqEvent = new PQEvent(id, guid, (EventClass)((ushort)classTmp), sDataTimeTmp, endDataTimeTmp, eventDurationTmp, eventConfigurationID, indicatingVoltagePhaseValues, value, userTag, severity, deviation, channelsValues, indicatingNetworkValues, indicatingFeederValues, additionalData, isMasked, deviceID, generatedBy, note, attachments, eventStatusTmp, indicatingCurrentPhaseValues, activateThreshold, isAggregated, itemSets);

                        var generatedByTmp = generatedBy;
                        string description = null;

                        // Only events whose GeneratedBy text equals the BinningConditionFilter
                        // enum name get a description, and only when their configuration ID is a
                        // key in eventsDescription. Every other event keeps the Description the
                        // constructor gave it.
                        if (generatedByTmp == GeneratedByEnum.BinningConditionFilter.ToString())
                        {
                            if (eventsDescription.TryGetValue((uint)eventConfigurationID, out description))
                            {
                                pqEvent.Description = description;
                            }
                        }
                        events.Add(pqEvent);
                    }
                }
            }
            // The SQL chose rows by ID, but the final list is sorted by start time: Down uses
            // SortDescStartTime and Up uses SortAscStartTime. With Nothing, rows stay in reader
            // order.
            switch (limitType)
            {
                case LimitTypeEnum.Down:
                    var eventsSortingTmp = new SortDescStartTime();
                    events.Sort(eventsSortingTmp);
                    break;

                case LimitTypeEnum.Up:
                    var eventsSortingTmpA = new SortAscStartTime();
                    events.Sort(eventsSortingTmpA);
                    break;

                case LimitTypeEnum.Nothing:
                    break;
            }

            return events;
        }
        #endregion

        #region Get Device Event
        /// <summary>
        /// Returns at most maxAllowedEvents system events whose StartTime falls inside the window,
        /// inclusive at both ends through BETWEEN. numberOfEntireEvents gets the unlimited count. A
        /// non-empty userName narrows both queries by the GeneratedBy column.
        /// </summary>
        public override List<FENROBEX.Data.Events.SystemEvent> GetSystemEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            // As in GetPQEvents, the filter text is copied before ORDER BY is appended, so the
            // COUNT query never carries an ordering clause.
            System.Text.StringBuilder queryData = BuildSystemFiltersQuery(eventFilterContainer);
            string filterQuery = queryData.ToString();

            numberOfEntireEvents = 0;

            switch (limitType)
            {
                case LimitTypeEnum.Down:
                    queryData.Append(" ORDER BY Ev_Events.ID DESC");
                    break;

                case LimitTypeEnum.Up:
                    queryData.Append(" ORDER BY Ev_Events.ID ASC");
                    break;

                case LimitTypeEnum.Nothing:
                    break;
            }

            // System events are matched on StartTime alone, with no end-time overlap. The
            // canceled-start and IDSet filters used for PQ events are not applied here.
            string queryString = "SELECT TOP " + maxAllowedEvents + " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + queryData?.ToString();
            string queryDataAccessUnits = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + filterQuery;

            // With a user name, both queries are rebuilt so the GeneratedBy condition comes first
            // and is joined by AND to the time predicate. Rows are kept when GeneratedBy contains
            // "Device", equals "PQServer", or equals the given name.
            if (!String.IsNullOrEmpty(userName))
            {
                // Each single quote in the name is doubled before it goes inside the SQL literal,
                // so a name such as a'b is written as 'a''b'.
                string userNameFilter = "(GeneratedBy LIKE '%Device%' OR GeneratedBy = 'PQServer' OR GeneratedBy = '" + userName.Replace("'", "''") + "') AND ";
                queryString = "SELECT TOP " + maxAllowedEvents + " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " + userNameFilter + "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + queryData?.ToString();
                queryDataAccessUnits = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " + userNameFilter + "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + filterQuery;
            }

            List<SystemEvent> systemEvents = new List<SystemEvent>();

            SelectQuery selectQuery = new SelectQuery(queryString);
            selectQuery.AddParameter("startTime", startTime);
            selectQuery.AddParameter("endTime", endTime);

            SelectQuery dataAccessUnitsQuery = new SelectQuery(queryDataAccessUnits);
            dataAccessUnitsQuery.AddParameter("startTime", startTime);
            dataAccessUnitsQuery.AddParameter("endTime", endTime);

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                // These two out targets are declared once and overwritten for every row by
                // ReadSystemEventAdditionalData.
                string systemEventAdditionalDataTmp;
                FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer configurationParameterAndValueContainerTmp;

                SystemEvent systemEvent = null;

                dataAgent.OpenConnection();
                // Count failures are swallowed here too; the select query below still runs on the
                // same connection.
                try
                {
                using (DbDataReader dataReaderDataAccessUnits = dataAgent.ExecuteReader(dataAccessUnitsQuery))
                {
                    while (dataReaderDataAccessUnits.Read())
                    {
                        numberOfEntireEvents = numberOfEntireEvents + (uint)dataReaderDataAccessUnits.GetInt32(0);
                    }
                }
                }
                catch
                {
                }

                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // As in GetPQEvents, one device GUID from the latest configuration is shared
                    // by every system event in the result.
                    var guidConfigurationPrameter = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceGUID);
                    var guidTmp = GetLastConfiguration(guidConfigurationPrameter);
                    string guidString = (guidTmp.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value;
                    Guid guid = new Guid(guidString);

                    while (dataReader.Read())
                    {
                            var id = DataAgent.GetDataReaderValue<long>(dataReader, "ID");

                            var deviceID = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");

                            var eventStatus = DataAgent.GetDataReaderValue<Byte>(dataReader, "EventStatus");
                        var generatedBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                            var note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                            var attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");
                            var classTmp = (int)DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                            var severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");

                            var eventStartTime = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                            var additionalData = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");

                            var isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");
                            // The Additional_Data text is split into a plain string and a
                            // configuration parameter/value container, and both go into the
                            // SystemEvent.
                            PQZxmlReader.ReadSystemEventAdditionalData(additionalData, out systemEventAdditionalDataTmp, out configurationParameterAndValueContainerTmp);
                            PQZDateTime sDataTimeTmp = new PQZDateTime(eventStartTime);

                            var severeityEventTmp = severity;

                            var eventStatusTmp = (EventStatusEnum)eventStatus;
                            // The argument order must match the SystemEvent constructor. Severity
                            // and status are passed as read, with no range check.
                            systemEvent = new SystemEvent(id, guid, (EventClass)((ushort)classTmp), sDataTimeTmp, severeityEventTmp, systemEventAdditionalDataTmp, configurationParameterAndValueContainerTmp, deviceID, isMasked, generatedBy, note, attachments, eventStatusTmp);

                        systemEvents.Add(systemEvent);
                    }
                }
            }
            // The same start-time sort as for PQ events is applied after the TOP selection by ID.
            switch (limitType)
            {
                case LimitTypeEnum.Down:
                    var eventsSortingTmp = new SortDescStartTime();
                    systemEvents.Sort(eventsSortingTmp);
                    break;

                case LimitTypeEnum.Up:
                    var eventsSortingTmpA = new SortAscStartTime();
                    systemEvents.Sort(eventsSortingTmpA);
                    break;

                case LimitTypeEnum.Nothing:
                    break;
            }

            return systemEvents;
        }
        #endregion

        /// <summary>
        /// Looks up one PQ event by ID and returns null when no row matches. The uint id is widened
        /// to long for the parameter. Unlike the list methods, it creates a SqlDataAgent directly
        /// from ConnectionString and does not touch _connectionCounter.
        /// </summary>
        public override PQEvent GetPQEventByID(uint id)
        {
            string queryString = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration,IsAggregated,IDSet, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, ActivateThreshold, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.ID = @id;";

            SelectQuery selectQuery = new SelectQuery(queryString);
            selectQuery.AddParameter("id", (long)id);

            PQEvent pqEvent = null;

            using (var dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();

                // The device GUID is resolved before the query runs, so it is read even when the
                // ID turns out not to exist.
                var guidConfigurationPrameter = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceGUID);
                var guidTmp = GetLastConfiguration(guidConfigurationPrameter);
                string guidString = (guidTmp.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value;
                Guid guid = new Guid(guidString);
                uint numberOfEntireEvents = 0;

                using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // Only the first row is read, since ID is the join key and at most one event
                    // is expected.
                    if (dataReader.Read())
                    {
                        int classTmp = (int)DataAgent.GetDataReaderValue<int>(dataReader, "Class");

                            var id1 = DataAgent.GetDataReaderValue<long>(dataReader, "ID");

                            var deviceID = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                            var eventStatus = DataAgent.GetDataReaderValue<Byte>(dataReader, "EventStatus");
                        var generatedBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                            var note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                            var attachments = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");

                            var startTime = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                            var endTime = DataAgent.GetDataReaderValue<long>(dataReader, "EndTime");
                            var duration = DataAgent.GetDataReaderValue<long>(dataReader, "Duration");

                            var eventConfigurationID = (int)DataAgent.GetDataReaderValue<int>(dataReader, "Event_Configuration_ID");
                            var userTag = DataAgent.GetDataReaderValue<byte>(dataReader, "UserTag");

                            var severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");

                            var value = DataAgent.GetDataReaderValue<float>(dataReader, "Value");
                            var deviation = DataAgent.GetDataReaderValue<float>(dataReader, "Deviation");
                            var activateThreshold = DataAgent.GetDataReaderValue<float>(dataReader, "ActivateThreshold");

                            var channel1 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_a");
                            var channel2 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_b");
                            var channel3 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_c");
                            var channel4 = (int)DataAgent.GetDataReaderValue<int>(dataReader, "CH_d");

                            var indicatingFeeder1 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_a");
                            var indicatingFeeder2 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_b");
                            var indicatingFeeder3 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_c");

                            var indicatingNetwork1 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Network_a");
                            var indicatingNetwork2 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Network_b");
                            var indicatingNetwork3 = (uint)DataAgent.GetDataReaderValue<uint>(dataReader, "Network_c");

                            var voltagePhases = (byte)DataAgent.GetDataReaderValue<byte>(dataReader, "VoltagePhases");
                            var currentPhases = (byte)DataAgent.GetDataReaderValue<byte>(dataReader, "CurrentPhases");

                            var isAggregated = (bool)DataAgent.GetDataReaderValue<bool>(dataReader, "IsAggregated");
                            var itemSets = (string)DataAgent.GetDataReaderValue<string>(dataReader, "IDSet");
                            var additionalData = (string)DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");

                            var isMasked = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");
                            PQZDateTime sDataTimeTmp = new PQZDateTime(startTime);

                            PQZDateTime endDataTimeTmp = new PQZDateTime(endTime);

                            // Channels, feeders and networks get the same zero-skip and
                            // de-duplication rule as in GetPQEvents.
                            var channelsValues = new HashSet<int>();
                            if (channel1 != 0)
                            {
                                channelsValues.Add(channel1);
                            }

                            if (channel2 != 0)
                            {
                                channelsValues.Add(channel2);
                            }

                            if (channel3 != 0)
                            {
                                channelsValues.Add(channel3);
                            }

                            if (channel4 != 0)
                            {
                                channelsValues.Add(channel4);
                            }

                            var indicatingFeederValues = new HashSet<uint>();
                            if (indicatingFeeder1 != 0)
                            {
                                indicatingFeederValues.Add(indicatingFeeder1);
                            }

                            if (indicatingFeeder2 != 0)
                            {
                                indicatingFeederValues.Add(indicatingFeeder2);
                            }

                            if (indicatingFeeder3 != 0)
                            {
                                indicatingFeederValues.Add(indicatingFeeder3);
                            }

                            var indicatingNetworkValues = new HashSet<uint>();
                            if (indicatingNetwork1 != 0)
                            {
                                indicatingNetworkValues.Add(indicatingNetwork1);
                            }

                            if (indicatingNetwork2 != 0)
                            {
                                indicatingNetworkValues.Add(indicatingNetwork2);
                            }

                            if (indicatingNetwork3 != 0)
                            {
                                indicatingNetworkValues.Add(indicatingNetwork3);
                            }

                            var indicatingVoltagePhaseValues = new EventPhases(voltagePhases);
                            var indicatingCurrentPhaseValues = new EventPhases(currentPhases);

                            var eventDurationTmp = new PQZTimeSpan(duration);
                            var eventStatusTmp = (EventStatusEnum)eventStatus;


                            // The constructor call matches the one in GetPQEvents, so both paths
                            // build an identical PQEvent from the same row.
                            pqEvent = new PQEvent(id1, guid, (EventClass)((ushort)classTmp), sDataTimeTmp, endDataTimeTmp, eventDurationTmp, eventConfigurationID, indicatingVoltagePhaseValues, value, userTag, severity, deviation, channelsValues, indicatingNetworkValues, indicatingFeederValues, additionalData, isMasked, deviceID, generatedBy, note, attachments, eventStatusTmp, indicatingCurrentPhaseValues, activateThreshold, isAggregated, itemSets);
                        numberOfEntireEvents++;
                    }
                }
            }
            return pqEvent;
        }

        /// <summary>
        /// Empties Ev_SystemEvents, Ev_PQEvents and Ev_Events in a single script, clearing the two
        /// detail tables before Ev_Events, the table both join to by ID. TRUNCATE removes whole
        /// tables, so no filter or time range applies.
        /// </summary>
        public override void RemoveAllEvents()
        {
            var queryToExecute = "TRUNCATE TABLE Ev_SystemEvents;" + "TRUNCATE TABLE Ev_PQEvents;" + "TRUNCATE TABLE Ev_Events;";


            var scriptQuery = new ScriptQuery(queryToExecute);
            using (var connectionManager = new SqlDataAgent(this.ConnectionString))
            {
                connectionManager.ExecuteNonQuery(scriptQuery);
            }
        }
    }
}
