using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.Managers.EventsDetection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.PQZxml;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Data access for events stored in SQL Server. Each event is a row in Ev_Events plus one row
    /// in either Ev_PQEvents or Ev_SystemEvents, and both rows share the same ID.
    /// </summary>
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {


        /// <summary>
        /// Pass ref - in the best case we use the pass of ref, instead of return value.
        /// Return value consume much resource. Also the events container is big container.
        /// </summary>
        /// <param name="eventsContainer"></param>
        public void InsertEventContainerForSmallNumOfEvents(ref EventsContainer eventsContainer)
        {
            StringBuilder scriptBuilder = new StringBuilder();

            SystemEvent sysEvent;
            PQEvent pqEve;
            string additionalData = null;

            //If the insertion will be by network we can use the more general event insertion query.
            scriptBuilder.Append("DECLARE @ID bigint;"); //Variable will be local exist only in the rigth context.

            //Events insert query
            scriptBuilder.Append(" INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceID,@eventClass,@status,@generateBy,@note,@attachment,@filtered);");
            
            // SCOPE_IDENTITY gives the ID created by the Ev_Events insert just above. The detail
            // insert that follows uses it as its key, so this statement must stay between the two
            // inserts.
            scriptBuilder.Append(" SET @ID = SCOPE_IDENTITY();"); //Get the last IDEvent (pq or sys)


            //QUeryes for the particular situations

            //System event insert query
            string sysEventQuery = scriptBuilder.ToString() + " INSERT INTO Ev_SystemEvents VALUES (@ID, @start, @severity, @additionalData);"; ;

            //PQEvent insert query
            string pqEventQuery = scriptBuilder.ToString() + " INSERT INTO Ev_PQEvents(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (@ID,@startTime, @endTime, @duration, @conf,@userTag,@severity,@value,@deviation,@activateThreshold,@channel1,@channel2,@channel3,@channel4,@feeder1,@feeder2,@feeder3,@net1,@net2,@net3,@voltPhases,@currentPhases,@isAgg,@idSet,@additionalData);";

            // eventInd is the container size, not the number of scripts built. insertedEvents
            // holds the events that got a script; it sets how many IDs are read back.
            int eventInd = eventsContainer.Count;
            List<EventBase> insertedEvents = new List<EventBase>();
            ScriptQuery currentScript;
            List<ScriptQuery> allScripts = new List<ScriptQuery>();
            for (int i = 0; i < eventInd; i++)
            {
                EventBase current = eventsContainer[i];
                currentScript = new ScriptQuery();
                currentScript.AddParameter("deviceID", current.DeviceIndex);
                currentScript.AddParameter("eventClass", (int)current.Class);
                currentScript.AddParameter("status", (int)current.Status);
                currentScript.AddParameter("generateBy", current.GeneratedBy);
                currentScript.AddParameter("note", current.Note);
                currentScript.AddParameter("attachment", current.Attachments);
                currentScript.AddParameter("filtered", current.IsMask);
                if (current is SystemEvent)
                {
                    sysEvent = current as SystemEvent;

                    //SystemEvent can be delivered from the server or devices
                    additionalData = PQZxmlWriter.WriteEventAdditionalData(sysEvent, false);
                    currentScript.AddParameter("start", sysEvent.StartTime.TicksTelroLor);
                    currentScript.AddParameter("severity", (int)sysEvent.Severity);
                    currentScript.AddParameter("additionalData", additionalData);
                    currentScript.InsertQuery(sysEventQuery);
                    allScripts.Add(currentScript);
                    insertedEvents.Add(current);
                }
                else if (current is PQEvent)
                {
                    pqEve = current as PQEvent;
                    additionalData = pqEve.AdditionalData;

                    //sort channels and remove invalid and duplicate
                    HashSet<int> channels = pqEve.Channels;
                    // Four fixed slots map to CH_a..CH_d. Slots left unfilled stay 0, and on
                    // reading 0 is treated as "no channel". For example, channels {3, 7} are
                    // stored as 3, 7, 0, 0.
                    int[] sortedChannels = new int[4];
                    int channelsExecIndex = 0;
                    bool containInvalidData = false; // This data is not related with some device and we don't want to insert it

                    foreach (int chan in channels)
                    {
                        // Only the first four channels the HashSet yields are kept. Any beyond
                        // that are ignored, and a negative value among them is not even looked at.
                        if (channelsExecIndex < 4)
                        {
                            // A negative channel marks the event as not tied to a device. Such a
                            // PQ event gets no script at all.
                            if (chan < 0) { containInvalidData = true; }
                            else
                            {
                                sortedChannels[channelsExecIndex] = chan;
                                channelsExecIndex++;
                            }
                        }
                    }

                    //sort networks - remove invalid and duplicate
                    HashSet<uint> networks = pqEve.Networks;
                    // Three slots map to Network_a..c. As with channels, unused slots stay 0 and
                    // any networks past the third are dropped.
                    uint[] sortedNetworks = new uint[3];
                    channelsExecIndex = 0;
                    foreach (uint netw in networks)
                    {
                        if (netw < 0) { containInvalidData = true; }
                        else if (channelsExecIndex < 3)
                        {
                            sortedNetworks[channelsExecIndex] = netw;
                            channelsExecIndex++;
                        }
                    }

                    //sort feeders - remove invalid and duplicate
                    HashSet<uint> feeders = pqEve.Feeders;
                    // Three slots map to Feeder_a..c, filled the same way as the networks.
                    uint[] sortedFeeders = new uint[3];
                    channelsExecIndex = 0;
                    foreach (uint feed in feeders)
                    {
                        if (feed < 0) { containInvalidData = true; }
                        else if (channelsExecIndex < 3)
                        {
                            sortedFeeders[channelsExecIndex] = feed;
                            channelsExecIndex++;
                        }
                    }

                    //If the event have data who don't relate with some device we don't want to insert them
                    if (!containInvalidData)
                    {
                        //Convert EventPhases in databade available type
                        //Here we have to insert also the EventPhases .. because Voltage phase can be reflect how many voltage
                        // channels we have... also how to reload...loader need the same background
                        //The new event phases implementation is single byte structure, filled with 1 and 0  (from lowest to highest bit):
                        //index 0 represents tells if current event phase is tracked or not
                        //index 1 represents tells if the A phase is tracked or not
                        //index 2 represents tells if the B phase is tracked or not
                        //index 3 represents tells if the C phase is tracked or not

                        byte voltagePhases = 0;
                        // A missing phase set is stored as 0, meaning no phase bits are set.
                        if (pqEve.VoltagePhases != null)
                        {
                            voltagePhases = pqEve.VoltagePhases.BytePhases;
                        }

                        byte currentPhases = 0;
                        if (pqEve.CurrentPhases != null)
                        {
                            currentPhases = pqEve.CurrentPhases.BytePhases;
                        }

                        currentScript.AddParameter("startTime", pqEve.StartTime.TicksTelroLor);
                        currentScript.AddParameter("endTime", pqEve.EndTime.TicksTelroLor);
                        currentScript.AddParameter("duration", pqEve.Duration.TicksTelroLor);
                        currentScript.AddParameter("conf", pqEve.ConfigurationID);
                        currentScript.AddParameter("userTag", (int)pqEve.UserTag);
                        currentScript.AddParameter("severity", (int)pqEve.Severity);
                        currentScript.AddParameter("value", pqEve.Value);
                        currentScript.AddParameter("deviation", pqEve.Deviation);
                        currentScript.AddParameter("activateThreshold", pqEve.ActivateThreshold);
                        currentScript.AddParameter("channel1", sortedChannels[0]);
                        currentScript.AddParameter("channel2", sortedChannels[1]);
                        currentScript.AddParameter("channel3", sortedChannels[2]);
                        currentScript.AddParameter("channel4", sortedChannels[3]);
                        currentScript.AddParameter("feeder1", sortedFeeders[0]);
                        currentScript.AddParameter("feeder2", sortedFeeders[1]);
                        currentScript.AddParameter("feeder3", sortedFeeders[2]);
                        currentScript.AddParameter("net1", sortedNetworks[0]);
                        currentScript.AddParameter("net2", sortedNetworks[1]);
                        currentScript.AddParameter("net3", sortedNetworks[2]);
                        currentScript.AddParameter("voltPhases", (int)voltagePhases);
                        currentScript.AddParameter("currentPhases", (int)currentPhases);
                        currentScript.AddParameter("isAgg", pqEve.IsAggregated);
                        // IDSet is stored as comma-joined indexes, or as NULL when there is no
                        // set. GetEvents treats an IDSet containing '-' as a generated event and
                        // skips it.
                        currentScript.AddParameter("idSet", pqEve.SystemIndexSet == null ? null : string.Join(",", pqEve.SystemIndexSet));
                        currentScript.AddParameter("additionalData", additionalData);


                        currentScript.InsertQuery(pqEventQuery);
                        allScripts.Add(currentScript);
                        insertedEvents.Add(current);
                    }
                }
            }

            //Get inserted event's SystemIndex
            StringBuilder idQuery = new StringBuilder();
            // Fetches one newest ID per inserted event in descending order, so the first row read
            // is the highest ID.
            ScriptQuery selectSystemIndex = new ScriptQuery(idQuery.Append("SELECT TOP (")
                .Append(insertedEvents.Count)
                .Append(") ID FROM ")
                .Append(EVENTS_TABLE)
                .Append(" ORDER BY ID DESC;")
                .ToString()
                .ToString());
            allScripts.Add(selectSystemIndex);

            // IDs are assigned from the last inserted event backwards: the highest ID goes to the
            // last one. This pairing holds only while no other writer inserted rows in between.
            int eventIndex = insertedEvents.Count - 1;
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                // All inserts and the final SELECT run through one reader. Only the SELECT returns
                // rows, so the loop sees only IDs.
                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(allScripts))
                {
                    while (dataReader.Read())
                    {
                        long sysIndex = dataReader.GetInt64(0);
                        insertedEvents[eventIndex].SystemIndex = sysIndex;
                        eventIndex--;
                    }
                }
                // The commit happens only after all IDs are read. An exception before this point
                // leaves the transaction uncommitted.
                dataAgent.CommitTransaction();
            }
        }

        /// <summary>
        /// Returns PQ and system events in the time window, merged into one container.
        /// numberOfEntireEvents is the sum of both count queries, ignoring maxAllowedEvents. If a
        /// count query fails, it holds whatever had been added before the failure.
        /// </summary>
        public override EventsContainer GetEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents,
            Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, String userName = "")
        {
            string description = null;
            ConfigurationParameterAndValueContainer settingGridContainer = null;
            // Equal start and end times are allowed, giving a single instant.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (eventFilterContainer == null)
            {
                throw new Exception("Event filter must not be NULL");
            }

            StringBuilder pqEventFilters = BuildPQFiltersQuery(eventFilterContainer);
            StringBuilder sysEventFilters = BuildSystemFiltersQuery(eventFilterContainer);
            // The filter strings are captured before ORDER BY is appended below. The count queries
            // use these copies because COUNT does not take an ORDER BY here.
            string eventFilter = pqEventFilters.ToString();
            string sysFilter = sysEventFilters.ToString();

            //Instance of the fenrobexDetection - we filter event generated from the device - previosly detected event (this event are not important for us - therewhy
            //we have to filter them and show them individually on other grid)
            FENROBEXEventDetectionManager fenrobexDetManager = FENROBEXEventDetectionManager.Instance;

            // l have to skip events that have generated event as a last event
            string generatedContainsFilter = " AND (IDSet IS NULL OR IDSet NOT LIKE '%-%') ";
            //Skip the only event - of someone is disable calculation - there will be inf length event - need to skip it
            generatedContainsFilter += "AND StartTime != " + fenrobexDetManager.CanceledEventStartTime().TicksTelroLor.ToString() + " ";

            // The ORDER BY chosen here decides which rows TOP keeps in each table: the lowest IDs
            // for FirstXEvents, the highest for LastXEvents. For AllRecords there is no ORDER BY,
            // so which rows TOP returns is up to the server.
            switch (limitType)
            {
                case LimitTypeEnum.FirstXEvents:
                    String orderByPQFilter = " ORDER BY Ev_Events.ID ASC";
                    String orderBySysEventFilter = " ORDER BY Ev_Events.ID ASC";
                    pqEventFilters.Append(orderByPQFilter);
                    sysEventFilters.Append(orderBySysEventFilter);
                    break;
                case LimitTypeEnum.LastXEvents:
                    String orderBy = " ORDER BY Ev_Events.ID DESC";
                    String orderBySys = " ORDER BY Ev_Events.ID DESC";
                    pqEventFilters.Append(orderBy);
                    sysEventFilters.Append(orderBySys);
                    break;
                case LimitTypeEnum.AllRecords:
                    break;
            }

            // The PQ window test is an overlap test. An event that started before startTime but
            // ended inside the window is included. For example, with a window of 100..200, an
            // event spanning 50..120 matches.
            string selectQuery = "SELECT TOP " + maxAllowedEvents.ToString() + " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, EndTime, Duration, IsAggregated,IDSet, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, ActivateThreshold, Additional_Data, IsMasked FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                  "WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " + generatedContainsFilter + pqEventFilters;

            //Count all entire events
            string countQuery = "SELECT COUNT (Ev_Events.ID) FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.StartTime <= @endTime AND Ev_PQEvents.EndTime >= @startTime " + generatedContainsFilter + eventFilter;
            SelectQuery countEvents = new SelectQuery(countQuery);
            countEvents.AddParameter("startTime", startTime);
            countEvents.AddParameter("endTime", endTime);



            //Get results of the query
            SelectQuery pqQuery = new SelectQuery(selectQuery);
            pqQuery.AddParameter("startTime", startTime);
            pqQuery.AddParameter("endTime", endTime);

            // One connection is shared by both count queries and both selects. It is closed in the
            // finally block.
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);

            PQEvent pqEvent = null;
            SystemEvent sysEvent = null;
            List<EventBase> resultEvent = new List<EventBase>();

            ConfigurationParameterBase configParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LastConfigurationGUID);
            // Every returned event is stamped with the latest configuration GUID, not the one in
            // force when it was recorded. This throws if the stored value is not a GUID string.
            string configurationGUID = ((GetLastConfiguration(configParam)).ConfigurationValue as FENROBEXValue<string>).Value;
            Guid actualConfigGuid = new Guid(configurationGUID);

            numberOfEntireEvents = 0;
            List<EventBase> result;
            try
            {
                dataAgent.OpenConnection();

                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(countEvents))
                {
                    while (dataReader.Read())
                    {
                        // COUNT returns an int, which is read as Int32 and then cast to uint.
                        numberOfEntireEvents += (uint)dataReader.GetInt32(0);
                    }
                }

                // The status flips to Connect only when the PQ count succeeds. An open failure
                // sets Disconnect and rethrows.
                _connectionStatus = FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected;
            }
            catch (DataAgent.OpenConnectionException)
            {
                _connectionStatus = FENROBEX.Data.Common.Statuses.DataBaseStatus.NotConnected;
                throw;
            }
            catch
            {
                // Do not handle ....
                // Now we don't have rights for event managing get only top records - example network participants
            }


            try
            {
                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(pqQuery))
                {
                    while (dataReader.Read())
                    {
                        int ce = DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                        //Primary key - we can not use the 
                        long systemIndex = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                        //Get all members of the pq class
                        long deviceIndex = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                        byte eventStatus = DataAgent.GetDataReaderValue<byte>(dataReader, "EventStatus");
                        string generateBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                        string attachment = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");
                        long eventStr = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                        long eventEnd = DataAgent.GetDataReaderValue<long>(dataReader, "EndTime");
                        long eventDuration = DataAgent.GetDataReaderValue<long>(dataReader, "Duration");
                        int configurationID = DataAgent.GetDataReaderValue<int>(dataReader, "Event_Configuration_ID");
                        byte userTagValue = DataAgent.GetDataReaderValue<byte>(dataReader, "UserTag");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");
                        float value = DataAgent.GetDataReaderValue<float>(dataReader, "Value");
                        float deviation = DataAgent.GetDataReaderValue<float>(dataReader, "Deviation");
                        int channel_a = DataAgent.GetDataReaderValue<int>(dataReader, "CH_a");
                        int channel_b = DataAgent.GetDataReaderValue<int>(dataReader, "CH_b");
                        int channel_c = DataAgent.GetDataReaderValue<int>(dataReader, "CH_c");
                        int channel_d = DataAgent.GetDataReaderValue<int>(dataReader, "CH_d");
                        uint feeder_a = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_a");
                        uint feeder_b = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_b");
                        uint feeder_c = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_c");
                        uint net_a = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_a");
                        uint net_b = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_b");
                        uint net_c = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_c");
                        byte voltagePhases = DataAgent.GetDataReaderValue<byte>(dataReader, "VoltagePhases");
                        byte currentPhases = DataAgent.GetDataReaderValue<byte>(dataReader, "CurrentPhases");
                        float activationThres = DataAgent.GetDataReaderValue<float>(dataReader, "ActivateThreshold");
                        bool isAggregated = DataAgent.GetDataReaderValue<bool>(dataReader, "IsAggregated");
                        string idSet = DataAgent.GetDataReaderValue<string>(dataReader, "IDSet");
                        string additionalData = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");
                        bool isMask = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");

                        TelroLor.PQZDateTime pqEventStart = new TelroLor.PQZDateTime(eventStr);
                        TelroLor.PQZDateTime pqEventEnd = new TelroLor.PQZDateTime(eventEnd);

                        // A zero in a column means an empty slot. Since the values go into a
                        // HashSet, a repeated non-zero value comes back only once.
                        HashSet<int> channels = new HashSet<int>();
                        if (channel_a != 0) { channels.Add(channel_a); }
                        if (channel_b != 0) { channels.Add(channel_b); }
                        if (channel_c != 0) { channels.Add(channel_c); }
                        if (channel_d != 0) { channels.Add(channel_d); }

                        HashSet<uint> feeders = new HashSet<uint>();
                        if (feeder_a != 0) { feeders.Add(feeder_a); }
                        if (feeder_b != 0) { feeders.Add(feeder_b); }
                        if (feeder_c != 0) { feeders.Add(feeder_c); }

                        HashSet<uint> nets = new HashSet<uint>();
                        if (net_a != 0) { nets.Add(net_a); }
                        if (net_b != 0) { nets.Add(net_b); }
                        if (net_c != 0) { nets.Add(net_c); }

                        //Convert the database value to EventPhases 
                        //The new event phases implementation is single byte structure, filled with 1 and 0  (from lowest to highest bit):
                        //index 0 represents tells if current event phase is tracked or not
                        //index 1 represents tells if the A phase is tracked or not
                        //index 2 represents tells if the B phase is tracked or not
                        //index 3 represents tells if the C phase is tracked or not

                        //Index of the latest neutral voltage in any event means, that event hass been computed in some of the Wye or Wye-Delta
                        //connection type
                        //In the WYE-DELTA connection type - we have to responsing for it
                        EventPhases convertedCurrPhasesValues = new EventPhases(currentPhases);
                        EventPhases convertedVoltPhasesValues = new EventPhases(voltagePhases);

                        TelroLor.PQZTimeSpan pqDurationValue = new TelroLor.PQZTimeSpan(eventDuration);
                        EventStatusEnum eStatus = (EventStatusEnum)eventStatus;

                        pqEvent = new PQEvent(systemIndex, actualConfigGuid ,(EventClass)ce, pqEventStart, pqEventEnd, pqDurationValue, configurationID, convertedVoltPhasesValues,
                            value, userTagValue, severity, deviation, channels, nets,feeders, additionalData, isMask, deviceIndex, generateBy, note, attachment, eStatus, convertedCurrPhasesValues, activationThres, isAggregated, idSet);

                        resultEvent.Add(pqEvent);

                        // Only device-generated events get a description, looked up by
                        // configuration ID. Events with no entry keep their own description.
                        if (generateBy == GeneratedByEnum.Device.ToString() && eventsDescription.TryGetValue((uint)configurationID, out string desc))
                        {
                            pqEvent.Description = desc;
                        }
                    }
                }

                //QUERIES FOR SYSTEM EVENTS
                string additionalSystemEventFilter = "";
                //This filter allow get system events only via authentication and interpreter. Other systems events we want to get only if the 
                //manager don't refresh events specificaly for some device
                if (String.IsNullOrEmpty(userName))
                {
                    selectQuery = "SELECT TOP " + maxAllowedEvents.ToString() + " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                              "WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + sysEventFilters;
                    countQuery = "SELECT COUNT (Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                 "WHERE Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + sysFilter;
                }
                else
                {
                    // The user name is bound as a parameter. The other two generators are
                    // literals, and '%Device%' matches any GeneratedBy that contains that text.
                    additionalSystemEventFilter = "(GeneratedBy LIKE '%Device%' OR GeneratedBy = 'PQServer' OR GeneratedBy = @userName) AND ";
                    selectQuery = "SELECT TOP " + maxAllowedEvents.ToString() + " Ev_Events.ID, DeviceID, Class,EventStatus,GeneratedBy,Note,Attachments, StartTime, Severity, Additional_Data, IsMasked FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                 "WHERE " + additionalSystemEventFilter + "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + sysEventFilters;
                    countQuery = "SELECT COUNT (Ev_Events.ID) FROM Ev_SystemEvents INNER JOIN Ev_Events ON Ev_SystemEvents.ID = Ev_Events.ID " +
                                 "WHERE " + additionalSystemEventFilter + "Ev_SystemEvents.StartTime BETWEEN @startTime AND @endTime " + sysFilter;
                }

                countEvents = new SelectQuery(countQuery);
                countEvents.AddParameter("startTime", startTime);
                countEvents.AddParameter("endTime", endTime);
                //Other get system events
                pqQuery = new SelectQuery(selectQuery);
                pqQuery.AddParameter("startTime", startTime);
                pqQuery.AddParameter("endTime", endTime);

                // @userName is added only when the query text references it.
                if (!String.IsNullOrEmpty(userName))
                {
                    countEvents.AddParameter("userName", userName);
                    pqQuery.AddParameter("userName", userName);
                }

                try
                {
                    //Count the number of event
                    using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(countEvents))
                    {
                        while (dataReader.Read())
                        {
                            numberOfEntireEvents += (uint)dataReader.GetInt32(0);
                        }
                    }
                }
                catch
                {
                    // Do not handle ....
                    // Now we don't have rights for event managing get only top records - example network participants
                }

                //Get all system events
                using (System.Data.Common.DbDataReader dataReader = dataAgent.ExecuteReader(pqQuery))
                {
                    while (dataReader.Read())
                    {
                        //Get all members of the system class
                        long systemIndex = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                        long deviceIndex = DataAgent.GetDataReaderValue<long>(dataReader, "DeviceID");
                        int ce = DataAgent.GetDataReaderValue<int>(dataReader, "Class");
                        byte eventStatus = DataAgent.GetDataReaderValue<byte>(dataReader, "EventStatus");
                        string generateBy = DataAgent.GetDataReaderValue<string>(dataReader, "GeneratedBy");
                        string note = DataAgent.GetDataReaderValue<string>(dataReader, "Note");
                        string attachment = DataAgent.GetDataReaderValue<string>(dataReader, "Attachments");
                        byte severity = DataAgent.GetDataReaderValue<byte>(dataReader, "Severity");
                        long eventStr = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                        string additionalData = DataAgent.GetDataReaderValue<string>(dataReader, "Additional_Data");
                        bool isMask = DataAgent.GetDataReaderValue<bool>(dataReader, "IsMasked");


                        //Read additional data in each specific case
                        PQZxmlReader.ReadSystemEventAdditionalData(additionalData, out description, out settingGridContainer, null);

                        TelroLor.PQZDateTime sysEventStart = new TelroLor.PQZDateTime(eventStr);

                        EventStatusEnum genBy = (EventStatusEnum)eventStatus;
                        sysEvent = new SystemEvent(systemIndex, actualConfigGuid ,(EventClass)ce, sysEventStart, severity, description, settingGridContainer,
                            deviceIndex, isMask, generateBy, note, attachment, genBy);
                        resultEvent.Add(sysEvent);
                    }
                }


                // Each table was cut to maxAllowedEvents separately, so up to twice that many can
                // arrive here. Sorting by start time, then trimming, mixes the two kinds. For
                // example, with max 100, 100 PQ rows and 100 system rows are sorted, and only the
                // first 100 are kept.
                switch (limitType)
                {
                    case LimitTypeEnum.FirstXEvents:
                        SortAscStartTime asc = new SortAscStartTime();
                        resultEvent.Sort(asc);
                        break;
                    case LimitTypeEnum.LastXEvents:
                        SortDescStartTime desc = new SortDescStartTime();
                        resultEvent.Sort(desc);
                        break;
                    case LimitTypeEnum.AllRecords:
                        //You can skip this part of the code as the insertion to the container is done from the beginning
                        break;
                }

                result = resultEvent;
                // This trim is needed because the per-table TOP limits do not bound the merged
                // total.
                if (resultEvent.Count > maxAllowedEvents)
                {
                    result = resultEvent.GetRange(0, (int)maxAllowedEvents);
                }
            }
            catch (Exception ex)
            {
                // Rethrowing this way replaces the exception's original stack trace with this
                // method's.
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            return new EventsContainer(result);
        }
    }
}
