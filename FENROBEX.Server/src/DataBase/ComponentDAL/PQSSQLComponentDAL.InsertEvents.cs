/*
 * Reads measurement parameter definitions from the local SQL database and stores PQ and system
 * events in it. GetAllComponentParameters maps each MeasurementParameters row to a
 * ParameterOfUnit. InsertEvent writes one event as a parent row plus a child row chosen by its
 * runtime type, all in one SQL batch that returns the new ID. InsertEventContainer first drops
 * events already present and hands the remaining ones to the event manager. It then inserts small
 * batches through InsertEventContainerForSmallNumOfEvents, and larger ones as parallel parameter
 * lists whose generated IDs are written back onto the events. Both insert methods do their work
 * while holding _insertEventLock.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.Managers.Events;

#endregion

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// <see cref="PQSSQLComponentDAL"/> is the Local database access layer,
    /// therefore it read and write from/to Microsoft SQl database.
    /// 
    /// More details of how the sub-parts of database are defined can be found in 
    /// <seealso cref="FENROBEXLocalDBDAL"/>
    /// </summary>
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// This method returns all the measurement parameters which are defined in local database
        /// </summary>
        /// <returns>The list of available parameters which are stored in database</returns>
        public override List<ParameterOfUnit> GetAllComponentParameters()
        {
            var retVal = new List<ParameterOfUnit>();
            // Rows are read by column position, so the indices 0 to 12 below must follow the
            // column order of this SELECT. Adding, removing or moving a column means renumbering
            // every read after it.
            var reader = new ScriptQuery("SELECT Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details FROM MeasurementParameters");
            DataAgent dataAgent = new SqlDataAgent(ConnectionString);
            // The connection is opened before the try block, so if opening fails there is nothing
            // for the finally block to close. Once it is open, the finally block closes it on both
            // normal return and failure.
            dataAgent.OpenConnection();
            try
            {
                using (var reads = dataAgent.ExecuteReader(reader))
                {
                    // One ParameterOfUnit is added per row, in the order the database returns the
                    // rows. The SELECT has no ORDER BY, so that order is not fixed, and an empty
                    // table yields an empty list.
                    while (reads.Read())
                    {
                        string param = reads.GetString(0);
                        //here inorder to match the return types of DataBaseReader functions
                        //and to have an unified approach,we use a byte read then cast it to 
                        //ParameterQuantity
                        byte quantityType = reads.GetByte(1);
                        string measInterval = reads.GetString(2);
                        byte instantSupport = reads.GetByte(3);
                        // Columns 4 and 5 are read into fetchingSupportType and fetchingFlag, but
                        // the constructor takes the FetchingMethodEnum argument first. The
                        // arguments below therefore appear in the opposite order to these reads,
                        // so keep each variable paired with its own enum cast when editing.
                        byte fetchingSupportType = reads.GetByte(4);
                        byte fetchingFlag = reads.GetByte(5);
                        float period = reads.GetFloat(6);
                        float historicalPerioed = reads.GetFloat(7);
                        bool resolution2 = reads.GetBoolean(8);
                        bool resolution3 = reads.GetBoolean(9);
                        byte supportChannelType = reads.GetByte(10);
                        byte fenrobexType = reads.GetByte(11);
                        string details = reads.GetString(12);
                        // Each byte is cast straight to its enum, and a C# cast does no range
                        // check, so a stored number with no matching member still becomes an enum
                        // value instead of failing. Note that details is passed before the
                        // FENROBEXType argument, matching the constructor's order.
                        ParameterOfUnit par = new ParameterOfUnit(param,
                                                                  quantityType,
                                                                  measInterval,
                                                                  (SupportInstantParameterEnum)instantSupport,
                                                                  (FetchingMethodEnum)fetchingFlag,
                                                                  (SupportFetchingMethodEnum)fetchingSupportType,
                                                                  period,
                                                                  historicalPerioed,
                                                                  resolution2,
                                                                  resolution3,
                                                                  (SupportChannelTypeEnum)supportChannelType,
                                                                  details,
                                                                  (FENROBEXType)fenrobexType);
                        retVal.Add(par);
                    }
                }
            }
            catch (Exception ex)
            {
                 // The failure propagates to the caller, but the finally block closes the
                 // connection first.
                 throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            return retVal;
        }

        /// <summary>
        /// Inserts an event to system and return its index in database
        /// </summary>
        /// <param name="eventBase">The event to be inserted</param>
        /// <param name="insertAdditionalData">indicates whether additional data must be inserted or not.</param>
        public override long InsertEvent(EventBase eventBase, bool insertAdditionalData)
        {
            // This check runs before the lock is taken, so a null event fails at once with a plain
            // Exception and never reaches the database.
            if (eventBase == null)
                throw new Exception("Event must not be NULL");

            // The out argument of IsEventAlreadyExist below always overwrites this value. If that
            // check reports false and the ID query then returns no row, the method returns
            // whatever value IsEventAlreadyExist left here.
            long eveIndex = long.MinValue;

            // The existence check and the insert run under the same lock. Another caller taking
            // _insertEventLock, InsertEventContainer included, therefore cannot insert the same
            // event between the check and the write. The database round trip also runs inside the
            // lock, so concurrent inserts wait for it.
            lock (_insertEventLock)
            {
                StringBuilder builder = new StringBuilder();

                SystemEvent systemEvent = null;
                PQEvent pqEvent = null;
                string additionlData = null;

                // When an existing row is found, the index reported by IsEventAlreadyExist is
                // returned and nothing is written.
                if (IsEventAlreadyExist(eventBase, out eveIndex))
                    return eveIndex;

                // The whole insert is one SQL batch. @ID is declared here, set from
                // SCOPE_IDENTITY() right after the parent insert, used as the key of the child
                // row, and finally selected so the reader receives the new ID. Sending these as
                // separate commands would lose the variable between them.
                builder.Append("DECLARE @ID bigint;");

                builder.Append("INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@index,@class,@status,@generateBy,@note,@attachment,@filtered)");
                builder.Append("SET @ID = SCOPE_IDENTITY();");
                
                // Parameters are collected first. The script text is only attached through
                // InsertQuery once every statement has been appended, so the type-specific
                // branches below can still extend it.
                ScriptQuery scriptQuery = new ScriptQuery();
                scriptQuery.AddParameter("index", eventBase.DeviceIndex);
                scriptQuery.AddParameter("class", (int)eventBase.Class);
                scriptQuery.AddParameter("status", (int)eventBase.Status);
                scriptQuery.AddParameter("generateBy", eventBase.GeneratedBy);
                scriptQuery.AddParameter("note", eventBase.Note);
                scriptQuery.AddParameter("attachment", eventBase.Attachments);
                scriptQuery.AddParameter("filtered", eventBase.IsMask);


                // Only the SystemEvent and PQEvent branches add a child row. An event of any other
                // type still gets its Ev_Events row, and that row's ID is returned.
                if (eventBase is SystemEvent)
                {
                    systemEvent = eventBase as SystemEvent;

                    // When insertAdditionalData is false, additionlData stays null and the
                    // additionalData parameter is given null.
                    if (insertAdditionalData)
                        additionlData = PQZxmlWriter.WriteEventAdditionalData(systemEvent, false);

                    // This VALUES clause names no columns, so the four values fill the table's
                    // columns in their defined order. Any change to the column order or count of
                    // Ev_SystemEvents breaks this insert.
                    builder.Append("INSERT INTO Ev_SystemEvents VALUES (@ID, @startTime, @severity, @additionalData)");
                    scriptQuery.AddParameter("startTime", systemEvent.StartTime.TicksTelroLor);
                    scriptQuery.AddParameter("severity", (int)systemEvent.Severity);
                    scriptQuery.AddParameter("additionalData", additionlData);
                }
                else if (eventBase is PQEvent)
                {
                    pqEvent = eventBase as PQEvent;
                    // Only the first four channels, in the set's enumeration order, are stored in
                    // CH_a to CH_d, and unused slots keep the int default of 0. Example: channels
                    // {2, 5} are stored as 2, 5, 0, 0, and a set of six channels drops two of
                    // them.
                    HashSet<int> channels = pqEvent.Channels;
                    int[] ch = new int[4];
                    int counter = 0;

                    foreach (int chh in channels)
                    {
                        if (counter < 4)
                        {
                            ch[counter] = chh;
                            counter++;
                        }
                    }

                    // Networks and feeders follow the same pattern with three slots each, so an
                    // empty set is stored as 0, 0, 0.
                    HashSet<uint> networks = pqEvent.Networks;
                    uint[] net = { 0, 0, 0 };
                    counter = 0;

                    foreach (uint networkElement in networks)
                    {
                        if (counter < 3)
                        {
                            net[counter] = networkElement;
                            counter++;
                        }
                    }

                    HashSet<uint> feeders = pqEvent.Feeders;
                    uint[] feed = { 0, 0, 0 };
                    counter = 0;

                    // Unlike the channel and network loops, this loop stops enumerating once three
                    // feeders are taken. The values stored are the same either way.
                    foreach (uint feederElement in feeders)
                    {
                        if (counter < 3)
                        {
                            feed[counter] = feederElement;
                            counter++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // NaN values are passed on as a database NULL (a null double reaches the
                    // agent as NaN, which it sends as DBNull). Otherwise the float value itself
                    // is passed.
                    double? activateThreshold = null;
                    if (!float.IsNaN(pqEvent.ActivateThreshold))
                        activateThreshold = pqEvent.ActivateThreshold;

                    double? deviation = null;
                    if (!float.IsNaN(pqEvent.Deviation))
                        deviation = pqEvent.Deviation;

                    // When SystemIndexSet is null, the idSet parameter carries the four-character
                    // text null rather than a null reference. Otherwise the IDs are joined with
                    // commas, so for example {3, 7} becomes "3,7".
                    string nodeIDs = "null";
                    if (pqEvent.SystemIndexSet != null)
                        nodeIDs = string.Join(",", pqEvent.SystemIndexSet);

                    // A missing phase object is stored as 0. Otherwise its BytePhases value is
                    // passed through unchanged, and the same applies to current phases below.
                    byte volphs = 0;
                    if (pqEvent.VoltagePhases != null)
                        volphs = pqEvent.VoltagePhases.BytePhases;

                    byte currentPhas = 0;
                    if (pqEvent.CurrentPhases != null)
                        currentPhas = pqEvent.CurrentPhases.BytePhases;

                    // PQ additional data is stored exactly as the event holds it, whereas a system
                    // event's data is serialized through PQZxmlWriter above.
                    if (insertAdditionalData)
                        additionlData = pqEvent.AdditionalData;

                    // The PQ child insert is appended after SET @ID, so its ID column receives the
                    // parent row's identity. Its 25 column names and 25 placeholders pair up by
                    // position, so they must stay in matching order.
                    StringBuilder builder1 = new StringBuilder();
                    builder1.Append("INSERT INTO ").Append(PQ_EVENT_TABLE).Append("(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (@ID, ");
                    builder1.Append("@startTime, @endTime, @duration, @confID, @userTag, @severity, @val, @deviation, @activateThreshold, @ch1, @ch2, @ch3, @ch4, @feeder1, @feeder2, @feeder3, @net1, @net2, @net3, @voltPhase, @currentPhase, @isAgg, @idSet, @additionalData);");
                    builder.Append(builder1);

                    // All three time fields are passed as their TicksTelroLor values.
                    scriptQuery.AddParameter("startTime", pqEvent.StartTime.TicksTelroLor);
                    scriptQuery.AddParameter("endTime", pqEvent.EndTime.TicksTelroLor);
                    scriptQuery.AddParameter("duration", pqEvent.Duration.TicksTelroLor);
                    scriptQuery.AddParameter("confID", pqEvent.ConfigurationID);
                    scriptQuery.AddParameter("userTag", (int)pqEvent.UserTag);
                    scriptQuery.AddParameter("severity", (int)pqEvent.Severity);
                    scriptQuery.AddParameter("val", pqEvent.Value);
                    scriptQuery.AddParameter("deviation", deviation);
                    scriptQuery.AddParameter("activateThreshold", activateThreshold);
                    scriptQuery.AddParameter("ch1", ch[0]);
                    scriptQuery.AddParameter("ch2", ch[1]);
                    scriptQuery.AddParameter("ch3", ch[2]);
                    scriptQuery.AddParameter("ch4", ch[3]);
                    scriptQuery.AddParameter("feeder1", feed[0]);
                    scriptQuery.AddParameter("feeder2", feed[1]);
                    scriptQuery.AddParameter("feeder3", feed[2]);
                    scriptQuery.AddParameter("net1", net[0]);
                    scriptQuery.AddParameter("net2", net[1]);
                    scriptQuery.AddParameter("net3", net[2]);
                    scriptQuery.AddParameter("voltPhase", volphs);
                    scriptQuery.AddParameter("currentPhase", currentPhas);
                    scriptQuery.AddParameter("isAgg", pqEvent.IsAggregated);
                    scriptQuery.AddParameter("idSet", nodeIDs);
                    scriptQuery.AddParameter("additionalData", additionlData);
                }

                // SELECT @ID is the last statement, and since the INSERT statements return no
                // result set, it is the only row the reader sees.
                builder.Append("SELECT @ID");

                scriptQuery.InsertQuery(builder.ToString());

                // A new agent and connection are created for each call and disposed by the using
                // block, even if execution throws.
                using (DataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();

                    using (DbDataReader reader = dataAgent.ExecuteReader(scriptQuery))
                    {
                        // The loop keeps the last value read, which with the batch above is the
                        // single @ID row.
                        while (reader.Read())
                        {
                            eveIndex = reader.GetInt64(0);
                        }
                    }
                }
            }

            return eveIndex;
        }

        /// <summary>
        /// Inserts the events of the container. In the large-batch path below, each inserted event
        /// receives its new database ID in SystemIndex. The container is passed by ref, so the
        /// caller sees whatever RemoveAlreadyExistingEventsFromContainer leaves in it.
        /// </summary>
        public override void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            if (eventsContainer == null)
                throw new Exception("Event container must not be NULL");

            // An empty container returns before the lock, the duplicate filtering or the event
            // manager are reached.
            if (eventsContainer.Count == 0)
                return;

            lock (_insertEventLock)
            {
                StringBuilder builder = new StringBuilder();

                SystemEvent systemEvent = null;
                PQEvent pqEvent = null;
                string additionlData = null;

                List<PQEvent> remainingEvents;
                // This runs under the lock, so the duplicate filtering and the inserts see the
                // same database state as InsertEvent's check does. The PQ events returned in
                // remainingEvents are passed to UpdatePQEvent, and every later step works only on
                // what is left in eventsContainer.
                RemoveAlreadyExistingEventsFromContainer(ref eventsContainer, out remainingEvents);
                UpdatePQEvent(remainingEvents);

                // Each remaining event has StoreEventToDB cleared before it is given to the event
                // manager, and this happens before any row is written. The manager therefore
                // receives events flagged as not to be stored, while this method does the storing
                // itself.
                foreach (EventBase eve in eventsContainer)
                {
                    eve.StoreEventToDB = false;
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(eve);
                }

                // The size test uses the count left after duplicates were removed. Example: 1200
                // events of which 300 already exist leave 900, which takes the small path; a
                // container left with none also goes there.
                if (eventsContainer.Count < 1000)
                {
                    InsertEventContainerForSmallNumOfEvents(ref eventsContainer);
                    return;
                }

                // Events are split by type into two containers whose order matches the parameter
                // lists filled below. The ID write-back at the end depends on that order.
                EventsContainer systemEventContainer = new EventsContainer();
                EventsContainer pqEventContainer = new EventsContainer();
                List<ScriptQuery> scriptQueries = new List<ScriptQuery>();

                #region Define Event Variables

                // These are parallel lists holding one entry per event at the same position. The
                // first group feeds the PQ script and the system group feeds the system script. A
                // value added to one list of a group must be added to all the others, or every
                // later event would be paired with the wrong values.
                List<long> index = new List<long>();
                List<int> eventClass = new List<int>();
                List<byte> status = new List<byte>();
                List<string> generateBy = new List<string>();
                List<string> note = new List<string>();
                List<string> attachment = new List<string>();
                List<byte> isMasked = new List<byte>();
                List<long> startTime = new List<long>();
                List<long> endTime = new List<long>();
                List<long> duration = new List<long>();
                List<int> confID = new List<int>();
                List<byte> userTag = new List<byte>();
                List<byte> severity = new List<byte>();
                List<float> val = new List<float>();
                List<object> deviation = new List<object>();
                List<object> activateThreshold = new List<object>();
                List<int> ch1 = new List<int>();
                List<int> ch2 = new List<int>();
                List<int> ch3 = new List<int>();
                List<int> ch4 = new List<int>();
                List<uint> feeder1 = new List<uint>();
                List<uint> feeder2 = new List<uint>();
                List<uint> feeder3 = new List<uint>();
                List<uint> net1 = new List<uint>();
                List<uint> net2 = new List<uint>();
                List<uint> net3 = new List<uint>();
                List<byte> volPhases = new List<byte>();
                List<byte> currentPhases = new List<byte>();
                List<byte> isAgg = new List<byte>();
                List<string> idSet = new List<string>();
                List<string> additionalData = new List<string>();

                List<long> systemIndex = new List<long>();
                List<int> systemEventClass = new List<int>();
                List<byte> systemStatus = new List<byte>();
                List<string> systemGenerateBy = new List<string>();
                List<string> systemNote = new List<string>();
                List<string> systemAttachment = new List<string>();
                List<byte> systemIsMasked = new List<byte>();
                List<string> systemAdditionalData = new List<string>();
                List<byte> systemSeverity = new List<byte>();
                List<long> systemStartTime = new List<long>();

                #endregion

                #region Extract Events in Container

                // This holds the total event count, which sets the TOP size of the ID query. The
                // variable is reused below as a position into the two containers.
                int eventIndex = eventsContainer.Count;

                for (int i = 0; i < eventIndex; i++)
                {
                    EventBase eve = eventsContainer[i];

                    if (eve is SystemEvent)
                    {
                        systemIndex.Add(eve.DeviceIndex);
                        systemEventClass.Add((int)eve.Class);
                        systemStatus.Add((byte)eve.Status);
                        systemGenerateBy.Add(eve.GeneratedBy);
                        systemNote.Add(eve.Note);
                        systemAttachment.Add(eve.Attachments);
                        systemEvent = eve as SystemEvent;
                        systemEventContainer.AddEvent(systemEvent);
                        systemStartTime.Add(systemEvent.StartTime.TicksTelroLor);
                        systemSeverity.Add(eve.Severity);
                        // Unlike InsertEvent, this path always serializes a system event's
                        // additional data; there is no flag to skip it.
                        additionlData = PQZxmlWriter.WriteEventAdditionalData(systemEvent, false);
                        systemAdditionalData.Add(additionlData);
                        // Booleans go into byte lists as 1 or 0, and the same is done for
                        // IsAggregated below.
                        systemIsMasked.Add((byte)(eve.IsMask ? 1 : 0));
                    }
                    else if (eve is PQEvent)
                    {
                        pqEvent = eve as PQEvent;
                        pqEventContainer.AddEvent(pqEvent);

                        // These use the same slot rules as InsertEvent: at most four channels and
                        // at most three networks and three feeders, with unused slots left at 0.
                        HashSet<int> channels = pqEvent.Channels;
                        int[] ch = new int[4];
                        int counter = 0;

                        foreach (int chh in channels)
                        {
                            if (counter < 4)
                            {
                                ch[counter] = chh;
                                counter++;
                            }
                        }

                        HashSet<uint> networks = pqEvent.Networks;
                        uint[] net = new uint[3];
                        counter = 0;

                        foreach (uint networkElement in networks)
                        {
                            if (counter < 3)
                            {
                                net[counter] = networkElement;
                                counter++;
                            }
                        }

                        HashSet<uint> feeders = pqEvent.Feeders;
                        uint[] feed = new uint[3];
                        counter = 0;

                        // This loop assigns before testing the count and stops at three. It
                        // therefore takes the same first three feeders as the other loops, and a
                        // set with fewer feeders leaves the rest at 0.
                        foreach (uint feederElement in feeders)
                        {
                            feed[counter] = feederElement;
                            counter++;
                            if (counter == 3)
                            {
                                break;
                            }
                        }

                        index.Add(eve.DeviceIndex);
                        eventClass.Add((int)eve.Class);
                        status.Add((byte)eve.Status);
                        generateBy.Add(eve.GeneratedBy);
                        note.Add(eve.Note);
                        attachment.Add(eve.Attachments);
                        isMasked.Add((byte)(eve.IsMask ? 1 : 0));
                        startTime.Add(eve.StartTime.TicksTelroLor);
                        endTime.Add(eve.EndTime.TicksTelroLor);
                        duration.Add(eve.Duration.TicksTelroLor);
                        confID.Add(pqEvent.ConfigurationID);
                        userTag.Add(pqEvent.UserTag);
                        severity.Add(eve.Severity);
                        val.Add(pqEvent.Value);
                        // NaN is added as DBNull.Value directly. That is why deviation and
                        // activateThreshold are object lists rather than float lists.
                        if (!float.IsNaN(pqEvent.Deviation))
                            deviation.Add(pqEvent.Deviation);
                        else
                            deviation.Add(DBNull.Value);
                        ch1.Add(ch[0]);
                        ch2.Add(ch[1]);
                        ch3.Add(ch[2]);
                        ch4.Add(ch[3]);
                        feeder1.Add(feed[0]);
                        feeder2.Add(feed[1]);
                        feeder3.Add(feed[2]);
                        net1.Add(net[0]);
                        net2.Add(net[1]);
                        net3.Add(net[2]);

                        if (!float.IsNaN(pqEvent.ActivateThreshold))
                        {
                            activateThreshold.Add(pqEvent.ActivateThreshold);
                        }
                        else
                        {
                            activateThreshold.Add(DBNull.Value);
                        }

                        byte volphs = 0;
                        if (pqEvent.VoltagePhases != null)
                            volphs = pqEvent.VoltagePhases.BytePhases;

                        byte currentPhas = 0;
                        if (pqEvent.CurrentPhases != null)
                            currentPhas = pqEvent.CurrentPhases.BytePhases;

                        volPhases.Add(volphs);
                        currentPhases.Add(currentPhas);
                        isAgg.Add((byte)(pqEvent.IsAggregated ? 1 : 0));

                        // A missing SystemIndexSet is stored as a null entry here, not as the text
                        // null that InsertEvent passes.
                        if (pqEvent.SystemIndexSet != null)
                            idSet.Add(string.Join(",", pqEvent.SystemIndexSet));
                        else
                            idSet.Add(null);

                        additionlData = pqEvent.AdditionalData;
                        additionalData.Add(additionlData);
                    }
                }

                #endregion

                #region Create Scripts

                // The PQ script reuses builder, which is still empty at this point. The system
                // script below starts a new builder, so the two scripts stay separate.
                if (0 < pqEventContainer.Count)
                {
                    builder.Append("DECLARE @ID bigint;");

                    builder.Append("INSERT INTO ").Append(EVENTS_TABLE).Append(" (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceIndex,@eventClass,@status,@generateBy,@note,@attachment,@isMasked);");
                    builder.Append("SET @ID = SCOPE_IDENTITY();");

                    builder.Append("INSERT INTO ").Append(PQ_EVENT_TABLE).Append("(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (@ID,")
                           .Append("@startTime, @endTime, @duration, @conf,@userTag,@severity,@value,@deviation,@activateThreshold,@channel1,@channel2,@channel3,@channel4,@feeder1,@feeder2,@feeder3,@net1,@net2,@net3,@voltPhases,@currentPhases,@isAgg,@idSet,@additionalData);");
                    var query = new ScriptQuery(builder.ToString());
                    // The query is added to scriptQueries before its parameters, but it is the
                    // same object, so the parameters added next still reach it. The PQ query must
                    // come first in scriptQueries, before the system query and the ID query,
                    // because the write-back loop assigns IDs to PQ events first.
                    scriptQueries.Add(query);

                    // Each name links its list to the @ placeholder of the same name in the script
                    // above. Renaming one side without the other breaks the link.
                    query.AddMultiValueParameter("deviceIndex", DBDataType.Long, 0, index);
                    query.AddMultiValueParameter("eventClass", DBDataType.Integer, 0, eventClass);
                    query.AddMultiValueParameter("status", DBDataType.Byte, 0, status);
                    query.AddMultiValueParameter("generateBy", DBDataType.String, 0, generateBy);
                    query.AddMultiValueParameter("note", DBDataType.String, 0, note);
                    query.AddMultiValueParameter("attachment", DBDataType.String, 0, attachment);
                    query.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, isMasked);
                    query.AddMultiValueParameter("startTime", DBDataType.Long, 0, startTime);
                    query.AddMultiValueParameter("endTime", DBDataType.Long, 0, endTime);
                    query.AddMultiValueParameter("duration", DBDataType.Long, 0, duration);
                    query.AddMultiValueParameter("conf", DBDataType.Integer, 0, confID);
                    query.AddMultiValueParameter("userTag", DBDataType.Byte, 0, userTag);
                    query.AddMultiValueParameter("severity", DBDataType.Byte, 0, severity);
                    query.AddMultiValueParameter("value", DBDataType.Real, 0, val);
                    query.AddMultiValueParameter("deviation", DBDataType.Real, 0, deviation);
                    query.AddMultiValueParameter("activateThreshold", DBDataType.Real, 0, activateThreshold);
                    query.AddMultiValueParameter("channel1", DBDataType.Integer, 0, ch1);
                    query.AddMultiValueParameter("channel2", DBDataType.Integer, 0, ch2);
                    query.AddMultiValueParameter("channel3", DBDataType.Integer, 0, ch3);
                    query.AddMultiValueParameter("channel4", DBDataType.Integer, 0, ch4);
                    query.AddMultiValueParameter("feeder1", DBDataType.Integer, 0, feeder1);
                    query.AddMultiValueParameter("feeder2", DBDataType.Integer, 0, feeder2);
                    query.AddMultiValueParameter("feeder3", DBDataType.Integer, 0, feeder3);
                    query.AddMultiValueParameter("net1", DBDataType.Integer, 0, net1);
                    query.AddMultiValueParameter("net2", DBDataType.Integer, 0, net2);
                    query.AddMultiValueParameter("net3", DBDataType.Integer, 0, net3);
                    query.AddMultiValueParameter("voltPhases", DBDataType.Byte, 0, volPhases);
                    query.AddMultiValueParameter("currentPhases", DBDataType.Byte, 0, currentPhases);
                    query.AddMultiValueParameter("isAgg", DBDataType.Byte, 0, isAgg);
                    query.AddMultiValueParameter("idSet", DBDataType.String, 0, idSet);
                    query.AddMultiValueParameter("additionalData", DBDataType.String, 0, additionalData);
                }
                if (0 < systemEventContainer.Count)
                {
                    builder = new StringBuilder();

                    builder.Append("DECLARE @ID bigint;");

                    builder.Append("INSERT INTO ").Append(EVENTS_TABLE).Append(" (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceIndex,@eventClass,@status,@generateBy,@note,@attachment,@isMasked);");
                    builder.Append("SET @ID = SCOPE_IDENTITY();");

                    // As in InsertEvent, this insert names no columns and relies on the system
                    // event table's column order.
                    builder.Append("INSERT INTO ").Append(SYSTEM_EVENT_TABLE).Append(" VALUES (@ID, @startTime, @severity, @additionalData)");

                    ScriptQuery query = new ScriptQuery(builder.ToString());
                    query.AddMultiValueParameter("deviceIndex", DBDataType.Long, 0, systemIndex);
                    query.AddMultiValueParameter("eventClass", DBDataType.Integer, 0, systemEventClass);
                    query.AddMultiValueParameter("status", DBDataType.Byte, 0, systemStatus);
                    query.AddMultiValueParameter("generateBy", DBDataType.String, 0, systemGenerateBy);
                    query.AddMultiValueParameter("note", DBDataType.String, 0, systemNote);
                    query.AddMultiValueParameter("attachment", DBDataType.String, 0, systemAttachment);
                    query.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, systemIsMasked);
                    query.AddMultiValueParameter("startTime", DBDataType.Long, 0, systemStartTime);
                    query.AddMultiValueParameter("severity", DBDataType.Byte, 0, systemSeverity);
                    query.AddMultiValueParameter("additionalData", DBDataType.String, 0, systemAdditionalData);
                    scriptQueries.Add(query);
                }

                // Fetches the IDs of the newest rows in Ev_Events, one per event in the container,
                // newest first. The loop below writes them back in insertion order, all PQ events
                // first and then all system events, starting from the last inserted event. This
                // only matches when no other writer adds rows in between. Rows from another
                // connection would shift every ID.
                var eventIndexQuery = new ScriptQuery("SELECT TOP (" + eventIndex + ") ID FROM Ev_Events ORDER BY ID DESC");
                // The ID query is added last, so it runs after both insert scripts on the same
                // connection and in the same transaction.
                scriptQueries.Add(eventIndexQuery);

                // Turns the count into the index of the last inserted event. Example: with 1500
                // events, the first ID read goes to the last inserted event and the last ID read to
                // the first inserted event.
                eventIndex = eventIndex - 1;
                #endregion

                using (DataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();
                    // All queries run in one transaction. CommitTransaction is reached only after
                    // every ID row has been read, so an exception during the inserts or the reads
                    // skips the commit.
                    dataAgent.BeginTransaction();
                    using (DbDataReader reader = dataAgent.ExecuteReader(scriptQueries))
                    {
                        while (reader.Read())
                        {
                            long eventIdx = reader.GetInt64(0);
                            // The reader returns IDs in descending order, so filling runs from the
                            // last inserted event to the first.
                            EventBase target = eventIndex < pqEventContainer.Count
                                ? pqEventContainer[eventIndex]
                                : systemEventContainer[eventIndex - pqEventContainer.Count];
                            // Example with two PQ events and one system event: eventIndex starts
                            // at 2. Since 2 is not below the PQ count of 2, the first and highest
                            // ID goes to systemEventContainer[0]. The next ID goes to
                            // pqEventContainer[1] and the last to pqEventContainer[0].
                            target.SystemIndex = eventIdx;
                            eventIndex--;
                        }
                    }
                    dataAgent.CommitTransaction();
                }
            }
        }
    }
}
