/*
 * Reads power-quality and system events from the SQLite event tables, rebuilds them as PQEvent and
 * SystemEvent objects, and can also delete every stored event. The two list readers follow the
 * same path: check the time range and the filter, turn the filter container into a SQL fragment,
 * run a COUNT query with that fragment to get the full match total, run the row query with the
 * same fragment plus ORDER BY and LIMIT, and then re-sort the limited rows by start time. Every
 * event built here gets the device GUID from the latest DeviceGUID configuration, not from its
 * row. Each public method raises _connectionCounter before it uses the database and lowers it when
 * done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;

using TelroLor;

using FENROBEX.PQZIP;
using FENROBEX.Server.Managers.EventsDetection;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        #region IComponentDAL Members
        /// <summary>
        /// Get PQ events according to the start and end time and according to the event filter. Not allow to get canceled events.
        /// If isGetAlsoSingleAggregated = true, then also get also single aggregared. 
        /// </summary>
        public override List<PQEvent> GetPQEvents(Int64 startTime, Int64 endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            // Equal times are allowed and give a zero-width window. Only a reversed range is
            // rejected, and that happens before any SQL is built.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
                        
            // The filter container is required because BuildPQFiltersQuery reads it directly. To
            // ask for no extra filtering, pass an empty container rather than null.
            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            // The builder returns a SQL fragment that is appended after the fixed WHERE
            // conditions. It is expected to start with its own AND or to be empty.
            StringBuilder filterQuery = BuildPQFiltersQuery(eventFilterContainer);

            // This snapshot is taken before ORDER BY and LIMIT are appended to filterQuery. The
            // COUNT query therefore counts every matching row, not just the limited page. Example:
            // 5000 matches with maxAllowedEvents 100 give numberOfEntireEvents 5000 and 100 events
            // returned.
            string eventFilter = filterQuery.ToString();

            // The out value must be set on every path. It stays 0 if the count query yields no row
            // or throws.
            numberOfEntireEvents = 0;

            // Events whose StartTime equals the detection manager's canceled-event marker are
            // dropped from both the row query and the count query. The marker is embedded as a
            // number literal, not as a parameter.
            FENROBEXEventDetectionManager eventDetectionManager = FENROBEXEventDetectionManager.Instance;
            /// Cancel events are removing
            string cancelEventsFilter = " AND StartTime != " + eventDetectionManager.CanceledEventStartTime().TicksTelroLor + " ";
            // By default, rows whose IDSet is zero or negative are excluded, while rows with a
            // NULL or positive IDSet are kept. Setting isGetAlsoSingleAggregated leaves this
            // string empty, so those rows come back too.
            string singleAggregatedFilter = "";
            if (!isGetAlsoSingleAggregated)
            {
                singleAggregatedFilter = " AND (IDSet IS NULL OR IDSet > 0) ";
            }

            // The ORDER BY chosen here decides which rows survive the LIMIT. LastEvents keeps the
            // smallest IDs, and FirstEvents keeps the largest. EntireEvents adds no ORDER BY, so
            // which rows fill the limit is left to SQLite.
            switch (limitType)
            {
                case LimitTypeEnum.LastEvents:
                    /// Sort by ascending
                    filterQuery.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.FirstEvents:
                    /// Sort by descending
                    filterQuery.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.EntireEvents:
                    break;
            }
            /// Read only the limited number of events.
            filterQuery.Append(" LIMIT " + maxAllowedEvents.ToString());

            // A row is selected when the event interval overlaps the requested window, not only
            // when it starts inside it. Example: a window of 100..200 includes an event from 50 to
            // 120 (50 <= 200 and 120 >= 100) and excludes an event from 210 to 300.
            string pqEventQueryString = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration,IsAggregated,IDSet, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases,CurrentPhases,ActivateThreshold, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " + cancelEventsFilter + singleAggregatedFilter + filterQuery;

            // This uses the same WHERE clause as the row query but the pre-ORDER/LIMIT filter
            // text. The two queries must stay in step, or the total will not describe the returned
            // rows.
            string pqEventCountQueryString = "SELECT COUNT(Ev_Events.ID) FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " + cancelEventsFilter + singleAggregatedFilter + eventFilter;


            List<PQEvent> events = new List<PQEvent>();
                       
            // The time bounds are passed as named parameters, while the filter, cancel and IDSet
            // parts are already spliced into the text. Both queries need their own copy of each
            // parameter.
            SelectQuery pqEventQuery = new SelectQuery(pqEventQueryString);
            pqEventQuery.AddParameter("startTime", startTime);
            pqEventQuery.AddParameter("endTime", endTime);

            SelectQuery pqEventCountQuery = new SelectQuery(pqEventCountQueryString);
            pqEventCountQuery.AddParameter("startTime", startTime);
            pqEventCountQuery.AddParameter("endTime", endTime);

            // The counter is raised before the agent is created and lowered only after sorting,
            // just before return.
            this._connectionCounter++;
            using (DataAgent SQLiteAgent = GetDataAgent())
            {
                PQEvent pqEvent = null;
                // One connection serves both the count reader and the row reader, one after the
                // other. Each reader is disposed before the next one opens.
                SQLiteAgent.OpenConnection();

                // Any failure in the count query is swallowed, so numberOfEntireEvents stays at
                // its current value (0 or a partial sum) while the row query still runs.
                try
                {
                    using (DbDataReader waveformTableReader = SQLiteAgent.ExecuteReader(pqEventCountQuery))
                    {
                        while (waveformTableReader.Read())
                        {
                            // COUNT returns a single row. The value is cast from Int64 to uint, so
                            // a count above uint.MaxValue would wrap.
                            numberOfEntireEvents += (uint)waveformTableReader.GetInt64(0);
                        }
                    }
                }
                catch (Exception)
                {

                }
                // The row query runs outside any try block, so errors from it, or from building an
                // event, propagate to the caller.
                using (DbDataReader waveformTableReader = SQLiteAgent.ExecuteReader(pqEventQuery))
                {
                    long eventId;
                    int eventClass;
                    long deviceID;

                    string generatedBy;
                    string note;
                    string attachments;
                    long startTimeLong;
                    long endTimeLong;
                    long durationLong;
                    int configId;
                    byte userTag;
                    byte severity;
                    float value;
                    float deviation;
                    int chA;
                    int chB;
                    int chC;
                    int chD;
                    uint feederA;
                    uint feederB;
                    uint feederC;
                    uint networkA;
                    uint networkB;
                    uint networkC;
                    byte voltagePhases;
                    byte currentPhases;
                    Single activateThreshold;
                    bool isAggregated;
                    string idSetString;
                    string additionalData;
                    bool isMasked;
                    byte eventStatus;
                    // The device GUID is read once per call from the latest DeviceGUID
                    // configuration and stamped on every event. If that value is not a
                    // FENROBEXValue<string>, the "as" cast yields null and .Value throws.
                    StandardConfigurationEnum standardConfigurationEnum = StandardConfigurationEnum.DeviceGUID;
                    // The configuration lookup runs once per call, before the first row is read,
                    // even when the reader has no rows.
                    ConfigurationParameterBase configurationParameterBase = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnum);
                    string guidString = (GetLastConfiguration(configurationParameterBase).ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value;
                    Guid deviceGUID = new Guid(guidString);

                    // Columns are read by name through DataAgent.GetDataReaderValue, so the column
                    // order in the SELECT list does not matter. A column name that is missing from
                    // the SELECT would fail here.
                    while (waveformTableReader.Read())
                    {
                        eventClass = DataAgent.GetDataReaderValue<int>(waveformTableReader, "Class");
                        eventId = DataAgent.GetDataReaderValue<long>(waveformTableReader, "ID");
                        deviceID = DataAgent.GetDataReaderValue<long>(waveformTableReader, "DeviceID");
                        eventStatus = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "EventStatus");
                        generatedBy = DataAgent.GetDataReaderValue<string>(waveformTableReader, "GeneratedBy");
                        note = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Note");
                        attachments = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Attachments");
                        startTimeLong = DataAgent.GetDataReaderValue<long>(waveformTableReader, "StartTime");
                        endTimeLong = DataAgent.GetDataReaderValue<long>(waveformTableReader, "EndTime");
                        durationLong = DataAgent.GetDataReaderValue<long>(waveformTableReader, "Duration");
                        configId = DataAgent.GetDataReaderValue<int>(waveformTableReader, "Event_Configuration_ID");
                        userTag = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "UserTag");
                        severity = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "Severity");
                        value = DataAgent.GetDataReaderValue<float>(waveformTableReader, "Value");
                        deviation = DataAgent.GetDataReaderValue<float>(waveformTableReader, "Deviation");
                        chA = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_a");
                        chB = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_b");
                        chC = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_c");
                        chD = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_d");
                        feederA = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Feeder_a");
                        feederB = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Feeder_b");
                        feederC = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Feeder_c");
                        networkA = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Network_a");
                        networkB = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Network_b");
                        networkC = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Network_c");
                        voltagePhases = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "VoltagePhases");
                        currentPhases = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "CurrentPhases");
                        activateThreshold = DataAgent.GetDataReaderValue<float>(waveformTableReader, "ActivateThreshold");

                        // IDSet is read as a string even though the SQL filter compares it
                        // numerically. It is passed through unchanged as idSetString.
                        isAggregated = DataAgent.GetDataReaderValue<bool>(waveformTableReader, "IsAggregated");
                        idSetString = DataAgent.GetDataReaderValue<string>(waveformTableReader, "IDSet");

                        additionalData = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Additional_Data");
                        isMasked = DataAgent.GetDataReaderValue<bool>(waveformTableReader, "IsMasked");

                        // StartTime and EndTime are stored as raw long tick values and are wrapped
                        // in PQZDateTime with no conversion here.
                        PQZDateTime eventStartTime = new PQZDateTime(startTimeLong);
                        PQZDateTime eventEndTime = new PQZDateTime(endTimeLong);                                                
                        
                        // Zero marks an unused channel slot and is skipped. The HashSet also
                        // merges repeated channels. Example: CH_a=3, CH_b=0, CH_c=3, CH_d=5 gives
                        // {3, 5}.
                        HashSet<int> chSet = new HashSet<int>();
                        if (chA != 0)
                        {
                            chSet.Add(chA);
                        }
                        if (chB != 0)
                        {
                            chSet.Add(chB);
                        }
                        if (chC != 0)
                        {
                            chSet.Add(chC);
                        }
                        if (chD != 0)
                        {
                            chSet.Add(chD);
                        }

                        // Feeder slots use the same rule as channels: zero is skipped and
                        // duplicates collapse. There are three slots here rather than four.
                        HashSet<uint> feederSet = new HashSet<uint>();
                        if (feederA != 0)
                        {
                            feederSet.Add(feederA);
                        }
                        if (feederB != 0)
                        {
                            feederSet.Add(feederB);
                        }
                        if (feederC != 0)
                        {
                            feederSet.Add(feederC);
                        }

                        // Network slots follow the same zero-skip, duplicate-merge rule as the
                        // feeder slots.
                        HashSet<uint> networkSet = new HashSet<uint>();
                        if (networkA != 0)
                        {
                            networkSet.Add(networkA);
                        }
                        if (networkB != 0)
                        {
                            networkSet.Add(networkB);
                        }
                        if (networkC != 0)
                        {
                            networkSet.Add(networkC);
                        }

                        // Voltage and current phases each come from a single stored byte and are
                        // wrapped separately.
                        EventPhases voltagePhasesClass = new EventPhases(voltagePhases);
                        EventPhases currentPhasesClass = new EventPhases(currentPhases);
                        PQZTimeSpan pqzTimeSpan = new PQZTimeSpan(durationLong);
                        // The cast does not check the value, so a stored byte that matches no
                        // EventStatusEnum member still becomes an enum value with that number.
                        EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;

                        // Arguments are positional, and networkSet comes before feederSet even
                        // though the feeders are built first. Keep this order when editing.
                        pqEvent = new PQEvent(
                                       eventId,
                                       deviceGUID,
                                       (EventClass)eventClass,
                                       eventStartTime,
                                       eventEndTime,
                                       pqzTimeSpan,
                                       configId,
                                       voltagePhasesClass,
                                       value,
                                       userTag,
                                       severity,
                                       deviation,
                                       chSet,
                                       networkSet,
                                       feederSet,
                                       additionalData,
                                       isMasked,
                                       deviceID,
                                       generatedBy,
                                       note,
                                       attachments,
                                       eventStatusEnum,
                                       currentPhasesClass,
                                       activateThreshold,
                                       isAggregated,
                                       idSetString);

                        // A description is attached only when GeneratedBy exactly matches the
                        // Software enum name and the dictionary has the configuration ID cast to
                        // uint. eventsDescription must not be null if any returned row meets the
                        // first condition.
                        if (generatedBy == GeneratedByEnum.Software.ToString() && eventsDescription.TryGetValue((uint)configId, out string description))
                        {
                            pqEvent.Description = description;
                        }
                        // Rows are appended in reader order. Any final order comes only from the
                        // sort that follows.
                        events.Add(pqEvent);
                    }
                }
            }
            // The limited rows are re-sorted by start time. LastEvents ends up ascending and
            // FirstEvents descending, while EntireEvents keeps the order the reader produced.
            switch (limitType)
            {
                case LimitTypeEnum.LastEvents:
                    /// Sort by ascending
                    SortAscStartTime sortAscStartTime = new SortAscStartTime();
                    events.Sort(sortAscStartTime);
                    break;
                case LimitTypeEnum.FirstEvents:
                    /// Sort by descending
                    SortDescStartTime sortDescStartTime = new SortDescStartTime();
                    events.Sort(sortDescStartTime);
                    break;
                case LimitTypeEnum.EntireEvents:
                    break;
            }

            // This is reached only when no exception escaped from the reader block.
            this._connectionCounter--;
            return events;
        }

        

        /// <summary>
        /// Get system events according to the start and end time and according to the event filter
        /// </summary>
        public override List<SystemEvent> GetSystemEvents(Int64 startTime, Int64 endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName = "")
        {
            // This is the same range check as in GetPQEvents. A window where start equals end is
            // still accepted.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }
            List<SystemEvent> systemEvents = new List<SystemEvent>();

            // System events have their own filter builder, so PQ-specific filters do not apply to
            // these tables.
            StringBuilder filterQuery = BuildSystemFiltersQuery(eventFilterContainer);

            // The snapshot is taken before ORDER BY and LIMIT, so the count query gets the unpaged
            // filter, as in GetPQEvents.
            string eventFilter = filterQuery.ToString();

            numberOfEntireEvents = 0;

            // As in GetPQEvents, this ordering decides which rows fit under the LIMIT before the
            // in-memory sort by start time.
            switch (limitType)
            {
                case LimitTypeEnum.LastEvents:
                    /// Sort by ascending
                    filterQuery.Append(" ORDER BY Ev_Events.ID ASC");
                    break;
                case LimitTypeEnum.FirstEvents:
                    /// Sort by descending
                    filterQuery.Append(" ORDER BY Ev_Events.ID DESC");
                    break;
                case LimitTypeEnum.EntireEvents:
                    break;
            }
            /// Read only the limited number of events.
            filterQuery.Append(" LIMIT " + maxAllowedEvents.ToString());
            // Both strings are replaced in every branch below, so these starting values are never
            // run.
            string systemEventQueryString = "";
            string systemEventCountQueryString = ";";
            // With no user name, all system events in the window are candidates. BETWEEN is
            // inclusive at both ends and tests only StartTime, because system events here have no
            // end time.
            if (string.IsNullOrEmpty(userName))
            {
                systemEventQueryString = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + filterQuery;
                systemEventCountQueryString = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + eventFilter;
            }
            else
            {
                //taking only system events of the current user
                string usernameCondition = "(GeneratedBy LIKE '%Device%' OR GeneratedBy = 'PQServer' OR GeneratedBy = '" + userName.Replace("'", "''") + "') AND ";
                // The user condition keeps rows whose GeneratedBy contains "Device", equals
                // "PQServer", or equals the given name. Single quotes in the name are doubled, so
                // a'b becomes the SQL literal 'a''b'. The same condition goes into both the row
                // query and the count query.
                systemEventQueryString = "SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " + usernameCondition + "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + filterQuery;
                systemEventCountQueryString = "SELECT COUNT(Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID WHERE " + usernameCondition + "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + eventFilter;
            }

            // Only the time bounds are bound as parameters. The user name and the filters are
            // already in the SQL text.
            SelectQuery systemEventQuery = new SelectQuery(systemEventQueryString);
            systemEventQuery.AddParameter("startTime", startTime);
            systemEventQuery.AddParameter("endTime", endTime);
            SelectQuery systemEventCountQuery = new SelectQuery(systemEventCountQueryString);
            systemEventCountQuery.AddParameter("startTime", startTime);
            systemEventCountQuery.AddParameter("endTime", endTime);

            // The counter brackets the whole read-and-sort sequence, as in GetPQEvents.
            this._connectionCounter++;
            using (DataAgent SQLiteAgent = GetDataAgent())
            {
                SystemEvent systemEvent = null;
                SQLiteAgent.OpenConnection();

                // A failing count is ignored and leaves the total unchanged, and the row query
                // then runs anyway.
                try
                {
                    using (DbDataReader waveformTableReader = SQLiteAgent.ExecuteReader(systemEventCountQuery))
                    {
                        while (waveformTableReader.Read())
                        {
                            numberOfEntireEvents += (uint)waveformTableReader.GetInt64(0);
                        }
                    }
                }
                catch (Exception)
                {

                }
                // The row reader opens only after the count reader has been disposed, on the same
                // connection.
                using (DbDataReader waveformTableReader = SQLiteAgent.ExecuteReader(systemEventQuery))
                {
                    long eventId;
                    long deviceID;
                    string generatedBy;
                    string note;
                    string attachments;
                    int eventClass;
                    byte severity;
                    long startTimeLong;
                    byte eventStatus;
                    // The message and its container are filled anew for each row by the out
                    // arguments of the XML reader call below. The default values are never used as
                    // results.
                    string message = default;
                    ConfigurationParameterAndValueContainer messageContainer = default;
                    string additionalData;
                    bool isMasked;
                    
                    // The device GUID is looked up once per call and shared by every system event
                    // returned.
                    StandardConfigurationEnum standardConfigurationEnum = StandardConfigurationEnum.DeviceGUID;
                    ConfigurationParameterBase configurationParameterBase = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnum);
                    string guidString = (GetLastConfiguration(configurationParameterBase).ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value;
                    Guid deviceGUID = new Guid(guidString);

                    while (waveformTableReader.Read())
                    {
                        eventId = DataAgent.GetDataReaderValue<long>(waveformTableReader, "ID");
                        deviceID = DataAgent.GetDataReaderValue<long>(waveformTableReader, "DeviceID");
                        eventStatus = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "EventStatus");
                        generatedBy = DataAgent.GetDataReaderValue<string>(waveformTableReader, "GeneratedBy");
                        note = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Note");
                        attachments = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Attachments");
                        
                        eventClass = DataAgent.GetDataReaderValue<int>(waveformTableReader, "Class");
                        severity = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "Severity");
                        startTimeLong = DataAgent.GetDataReaderValue<long>(waveformTableReader, "StartTime");
                        additionalData = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Additional_Data");
                        isMasked = DataAgent.GetDataReaderValue<bool>(waveformTableReader, "IsMasked");

                        // Read the system event message
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalData, out message, out messageContainer, null);
                        
                        // Only a start time is built, because system events carry a single
                        // timestamp.
                        PQZDateTime eventStartTime = new PQZDateTime(startTimeLong);

                        EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;
                        // The message and messageContainer come from parsing Additional_Data. The
                        // raw additionalData string itself is not passed to SystemEvent.
                        systemEvent = new SystemEvent(
                                     eventId,
                                     deviceGUID,
                                     (EventClass)eventClass,
                                     eventStartTime,
                                     severity,
                                     message,
                                     messageContainer,
                                     deviceID,
                                     isMasked,
                                     generatedBy,
                                     note,
                                     attachments,
                                     eventStatusEnum);

                        systemEvents.Add(systemEvent);
                    }
                }
            }

            // The start-time sort here matches the one in GetPQEvents, using the same comparer
            // classes from SortEvents.
            switch (limitType)
            {
                case LimitTypeEnum.LastEvents:
                    /// Sort by ascending
                    SortAscStartTime sortAscStartTime = new SortAscStartTime();
                    systemEvents.Sort(sortAscStartTime);
                    break;
                case LimitTypeEnum.FirstEvents:
                    /// Sort by descending
                    SortDescStartTime sortDescStartTime = new SortDescStartTime();
                    systemEvents.Sort(sortDescStartTime);
                    break;
                case LimitTypeEnum.EntireEvents:
                    break;
            }
            // As in GetPQEvents, the counter is lowered only after the read and sort complete
            // without an exception.
            this._connectionCounter--;
            return systemEvents;
        }

        /// <summary>
        /// Get PQevent by the Additional ID.
        /// </summary>
        /// <param name="id">The Additional ID.</param>
        /// <returns>The event from the database as PQEvent.</returns>
        public override PQEvent GetPQEventByID(uint id)
        {
            // This selects the same columns as GetPQEvents but applies no time, cancel, IDSet or
            // filter conditions. A canceled event can therefore still be fetched by ID.
            SelectQuery pqEventQuery = new SelectQuery("SELECT Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration,IsAggregated,IDSet, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases,CurrentPhases,ActivateThreshold, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_Events.ID = @id;");
            pqEventQuery.AddParameter("id", id);

            // The finally block below lowers the counter, so it is balanced whether the read
            // succeeds or throws.
            this._connectionCounter++;
            // A SQLiteDataAgent is built directly from ConnectionString here rather than through
            // GetDataAgent.
            using (SQLiteDataAgent SQLiteAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                PQEvent pqEvent = null;
                // The GUID lookup runs before the connection opens, so a missing or malformed
                // DeviceGUID fails before any database work.
                StandardConfigurationEnum standardConfigurationEnum = StandardConfigurationEnum.DeviceGUID;
                ConfigurationParameterBase configurationParameterBase = StandardConfigurationMapping.Instance.GetParameterBase(standardConfigurationEnum);
                string guidString = (GetLastConfiguration(configurationParameterBase).ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>).Value;

                Guid deviceGUID = new Guid(guidString);

                // The connection opens first, and then a ReadCommitted transaction wraps the
                // single read.
                SQLiteAgent.OpenConnection();
                // The transaction is committed in the finally block whether the read succeeds or
                // throws.
                SQLiteAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                try
                {
                    using (DbDataReader waveformTableReader = SQLiteAgent.ExecuteReader(pqEventQuery))
                    {
                        // IDs are expected to be unique, so at most one row is read. When no row
                        // matches, pqEvent stays null and null is returned.
                        if (waveformTableReader.Read())
                        {
                            int eventClass = DataAgent.GetDataReaderValue<int>(waveformTableReader, "Class");
                            long eventId = DataAgent.GetDataReaderValue<long>(waveformTableReader, "ID");
                            long deviceID = DataAgent.GetDataReaderValue<long>(waveformTableReader, "DeviceID");
                            byte eventStatus = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "EventStatus");
                            string generatedBy = DataAgent.GetDataReaderValue<string>(waveformTableReader, "GeneratedBy");
                            string note = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Note");
                            string attachments = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Attachments");
                            long startTimeLong = DataAgent.GetDataReaderValue<long>(waveformTableReader, "StartTime");
                            long endTimeLong = DataAgent.GetDataReaderValue<long>(waveformTableReader, "EndTime");
                            long durationLong = DataAgent.GetDataReaderValue<long>(waveformTableReader, "Duration");
                            int configId = DataAgent.GetDataReaderValue<int>(waveformTableReader, "Event_Configuration_ID");
                            byte userTag = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "UserTag");
                            byte severity = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "Severity");
                            float value = DataAgent.GetDataReaderValue<float>(waveformTableReader, "Value");
                            float deviation = DataAgent.GetDataReaderValue<float>(waveformTableReader, "Deviation");
                            int chA = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_a");
                            int chB = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_b");
                            int chC = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_c");
                            int chD = DataAgent.GetDataReaderValue<int>(waveformTableReader, "CH_d");
                            uint feederA = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Feeder_a");
                            uint feederB = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Feeder_b");
                            uint feederC = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Feeder_c");
                            uint networkA = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Network_a");
                            uint networkB = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Network_b");
                            uint networkC = DataAgent.GetDataReaderValue<uint>(waveformTableReader, "Network_c");
                            byte voltagePhases = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "VoltagePhases");
                            byte currentPhases = DataAgent.GetDataReaderValue<byte>(waveformTableReader, "CurrentPhases");
                            Single activateThreshold = DataAgent.GetDataReaderValue<float>(waveformTableReader, "ActivateThreshold");

                            bool isAggregated = DataAgent.GetDataReaderValue<bool>(waveformTableReader, "IsAggregated");
                            string idSetString = DataAgent.GetDataReaderValue<string>(waveformTableReader, "IDSet");

                            string additionalData = DataAgent.GetDataReaderValue<string>(waveformTableReader, "Additional_Data");
                            bool isMasked = DataAgent.GetDataReaderValue<bool>(waveformTableReader, "IsMasked");

                            PQZDateTime startTime = new PQZDateTime(startTimeLong);
                            PQZDateTime endTime = new PQZDateTime(endTimeLong);

                            // Zero slots are dropped and duplicates merge, exactly as in
                            // GetPQEvents. Example: CH_a=2, CH_b=2, CH_c=0, CH_d=0 gives {2}.
                            HashSet<int> chSet = new HashSet<int>();
                            if (chA != 0)
                            {
                                chSet.Add(chA);
                            }
                            if (chB != 0)
                            {
                                chSet.Add(chB);
                            }
                            if (chC != 0)
                            {
                                chSet.Add(chC);
                            }
                            if (chD != 0)
                            {
                                chSet.Add(chD);
                            }

                            HashSet<uint> networkSet = new HashSet<uint>();
                            if (networkA != 0)
                            {
                                networkSet.Add(networkA);
                            }
                            if (networkB != 0)
                            {
                                networkSet.Add(networkB);
                            }
                            if (networkC != 0)
                            {
                                networkSet.Add(networkC);
                            }

                            HashSet<uint> feederSet = new HashSet<uint>();
                            if (feederA != 0)
                            {
                                feederSet.Add(feederA);
                            }
                            if (feederB != 0)
                            {
                                feederSet.Add(feederB);
                            }
                            if (feederC != 0)
                            {
                                feederSet.Add(feederC);
                            }

                            EventPhases voltagePhasesClass = new EventPhases(voltagePhases);
                            EventPhases currentPhasesClass = new EventPhases(currentPhases);
                            PQZTimeSpan pqzTimeSpan = new PQZTimeSpan(durationLong);
                            EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;
                         
                            // The argument order is the same as in GetPQEvents. Unlike that
                            // method, no Description is attached, because no description
                            // dictionary is given.
                            pqEvent = new PQEvent(
                                          eventId,
                                          deviceGUID,
                                          (EventClass)eventClass,
                                          startTime,
                                          endTime,
                                          pqzTimeSpan,
                                          configId,
                                          voltagePhasesClass,
                                          value,
                                          userTag,
                                          severity,
                                          deviation,
                                          chSet,
                                          networkSet,
                                          feederSet,
                                          additionalData,
                                          isMasked,
                                          deviceID,
                                          generatedBy,
                                          note,
                                          attachments,
                                          eventStatusEnum,
                                          currentPhasesClass,
                                          activateThreshold,
                                          isAggregated,
                                          idSetString);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The commit runs after the reader has been disposed. The counter decrement
                    // here matches the increment made before the using block.
                    SQLiteAgent.CommitTransaction();
                    SQLiteAgent.Dispose();
                    this._connectionCounter--;
                }

                // The result is null when no Ev_Events row with this ID joins to Ev_PQEvents.
                return pqEvent;
            }

        }

        /// <summary>
        /// Remove all events from the database.
        /// </summary>
        public override void RemoveAllEvents()
        {
            // Create delete request.
            ScriptQuery scriptQuery;
            // The three DELETE statements are gathered into one list and handed to the agent in a
            // single call.
            List<ScriptQuery> scriptQueries = new List<ScriptQuery>();

            // The two detail tables are emptied before Ev_Events. Their rows are keyed by the
            // Ev_Events ID, so none is left referring to a removed parent row.
            scriptQuery = new ScriptQuery("DELETE FROM Ev_SystemEvents");
            scriptQueries.Add(scriptQuery);

            scriptQuery = new ScriptQuery("DELETE FROM Ev_PQEvents");
            scriptQueries.Add(scriptQuery);

            // The shared Ev_Events table is cleared last, after both detail tables.
            scriptQuery = new ScriptQuery("DELETE FROM Ev_Events");
            scriptQueries.Add(scriptQuery);

            // The counter brackets the delete call. An exception from the agent propagates to the
            // caller.
            this._connectionCounter++;
            using (SQLiteDataAgent SQLiteAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                // The statements are passed in list order: system events, then PQ events, then the
                // shared event rows.
                SQLiteAgent.ExecuteNonQuery(scriptQueries);
            }
            this._connectionCounter--;
        }
        #endregion
    }
}
