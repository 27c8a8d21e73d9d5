/*
 * Writes batches of system and power-quality events to PostgreSQL and updates single fields of
 * stored events. InsertEventContainer first splits off events already in the database and updates
 * them. It then raises each remaining event through the event manager. Small batches go to
 * InsertEventContainerForSmallNumOfEvents; larger ones get two multi-row scripts, one per event
 * kind. In both paths each event becomes a general events row followed by a detail row keyed with
 * lastval(), and a final SELECT of the newest Ev_Events IDs, run in the same transaction, is
 * mapped backwards onto the events' SystemIndex. The remaining methods issue UPDATE statements for
 * event status, mask flag and cancelled PQ events; the two insert methods, UpdateEventStatus and
 * UpdateEventMask raise and lower _connectionCounter around their database work.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.EventsDetection;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Performs inserting of events from list into database.
        /// Events that already exist in database are removed from the container and updated instead.
        /// </summary>
        /// <param name="eventsContainer">EventContainer object which contains event objects to be written in database</param>
        public override void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            // A null container is rejected with a plain Exception rather than treated as empty, so
            // callers must pass an instance.
            if (eventsContainer == null)
            {
                throw new Exception("Event container must not be NULL");
            }

            // An empty container returns before the lock is taken, so no event is raised and no
            // connection is opened.
            if (eventsContainer.Count == 0)
            {
                return;
            }

            // The lock covers the existing-event check, the inserts and the ID readback together.
            // The readback takes the newest IDs in Ev_Events, so another call holding this lock
            // cannot add rows between this call's inserts and its read and shift IDs onto the
            // wrong events.
            lock (_insertEventLock)
            {
                //objects to be used in loop
                SystemEvent sysEv = null;
                // sysEv and pQev are reused across loop iterations; each branch reassigns them
                // before use.
                PQEvent pQev = null;
                ScriptQuery batchQuery;

                string sysAdditionalData = null;
                StringBuilder sbSql = new StringBuilder();

                List<PQEvent> pqEventsToUpdate;
                // Through the ref and out parameters, events that already exist are taken out of
                // the container and returned in pqEventsToUpdate, which UpdatePQEvent writes
                // before any insert. From here on eventsContainer holds only new events, so the
                // threshold check and numOfEv count only those.
                RemoveAlreadyExistingEventsFromContainer(ref eventsContainer, out pqEventsToUpdate);
                UpdatePQEvent(pqEventsToUpdate);

                //event containers
                EventsContainer sysEvContainer;
                EventsContainer pqEvContainer;

                //queries lists
                List<ScriptQuery> result;

                List<long> pqDeviceID;
                List<int> pqEventClass;
                List<byte> pqEventStatus;
                List<string> pqEventGeneratedBy;
                List<string> pqEventNote;
                List<string> pqEventAttachments;
                List<bool> pqEventIsMasked;

                List<long> pqEventStartTime;
                List<long> pqEventEndTime;
                List<long> pqEventDuration;
                List<int> pqEventConfigurationID;
                List<byte> pqEventUserTag;
                List<byte> pqEventSeverity;
                List<float> pqEventValue;
                List<float> pqEventDeviation;
                List<object> pqEventActivateThreshold;
                List<int> pqEventChannel1;
                List<int> pqEventChannel2;
                List<int> pqEventChannel3;
                List<int> pqEventChannel4;
                List<uint> pqEventFeeder1;
                List<uint> pqEventFeeder2;
                List<uint> pqEventFeeder3;
                List<uint> pqEventNetwork1;
                List<uint> pqEventNetwork2;
                List<uint> pqEventNetwork3;
                List<byte> pqEventVoltagePhases;
                List<byte> pqEventCurrentPhases;
                List<bool> pqEventIsAggregated;
                List<string> pqEventIDSet;
                List<string> pqEventAdditionalData;


                //System event queries variables
                List<long> sysDeviceID;
                List<int> sysEventClass;
                List<byte> sysEventStatus;
                List<string> sysEventGeneratedBy;
                List<string> sysEventNote;
                List<string> sysEventAttachments;
                List<bool> sysEventIsMasked;
                List<long> sysEventStartTime;
                List<byte> sysEventSeverity;
                List<string> sysEventAdditionalData;

                // Raising happens after existing events were removed and before the small/bulk
                // split, so both insert paths receive events already raised here. StoreEventToDB
                // is cleared on each event before it is passed to RaiseAndStoreEvent; the database
                // rows themselves are written below.
                foreach (EventBase evb in eventsContainer)
                {
                    evb.StoreEventToDB = false;
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evb);
                }

                // A container whose count equals MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK takes the bulk
                // path below, one event fewer takes the per-event path. The early return leaves
                // _connectionCounter alone here because the small path raises and lowers it
                // itself.
                if (eventsContainer.Count < MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK)
                {
                    InsertEventContainerForSmallNumOfEvents(ref eventsContainer);
                    return;
                }

                //initializes event containers
                sysEvContainer = new EventsContainer();
                pqEvContainer = new EventsContainer();

                //initializes query list
                result = new List<ScriptQuery>();

                //pq event query variables init
                pqDeviceID = new List<long>();
                pqEventClass = new List<int>();
                pqEventStatus = new List<byte>();
                pqEventGeneratedBy = new List<string>();
                pqEventNote = new List<string>();
                pqEventAttachments = new List<string>();
                pqEventIsMasked = new List<bool>();
                pqEventStartTime = new List<long>();
                pqEventEndTime = new List<long>();
                pqEventDuration = new List<long>();
                pqEventConfigurationID = new List<int>();
                pqEventUserTag = new List<byte>();
                pqEventSeverity = new List<byte>();
                pqEventValue = new List<float>();
                pqEventDeviation = new List<float>();
                pqEventActivateThreshold = new List<object>();
                pqEventChannel1 = new List<int>();
                pqEventChannel2 = new List<int>();
                pqEventChannel3 = new List<int>();
                pqEventChannel4 = new List<int>();
                pqEventFeeder1 = new List<uint>();
                pqEventFeeder2 = new List<uint>();
                pqEventFeeder3 = new List<uint>();
                pqEventNetwork1 = new List<uint>();
                pqEventNetwork2 = new List<uint>();
                pqEventNetwork3 = new List<uint>();
                pqEventVoltagePhases = new List<byte>();
                pqEventCurrentPhases = new List<byte>();
                pqEventIsAggregated = new List<bool>();
                pqEventIDSet = new List<string>();
                pqEventAdditionalData = new List<string>();

                //sys event init
                sysDeviceID = new List<long>();
                sysEventClass = new List<int>();
                sysEventStatus = new List<byte>();
                sysEventGeneratedBy = new List<string>();
                sysEventNote = new List<string>();
                sysEventAttachments = new List<string>();
                sysEventIsMasked = new List<bool>();
                sysEventStartTime = new List<long>();
                sysEventSeverity = new List<byte>();
                sysEventAdditionalData = new List<string>();


                // numOfEv counts the whole container and later sets both the LIMIT of the ID query
                // and the starting index of the readback.
                int numOfEv = eventsContainer.Count;

                for (int i = 0; i < numOfEv; i++)
                {
                    // Events that are neither SystemEvent nor PQEvent fall through both branches
                    // and get no list entries.
                    EventBase evn = eventsContainer[i];

                    //store each event in system or pq event container
                    if (evn is SystemEvent)
                    {
                        //sys ev parameters
                        sysDeviceID.Add(evn.DeviceIndex);
                        sysEventClass.Add((int)evn.Class);
                        sysEventStatus.Add((byte)evn.Status);
                        sysEventGeneratedBy.Add(evn.GeneratedBy);
                        sysEventNote.Add(evn.Note);
                        sysEventAttachments.Add(evn.Attachments);

                        sysEv = evn as SystemEvent;

                        sysEvContainer.AddEvent(sysEv);

                        // Only the start time is stored for system events, as a tick count from
                        // TicksTelroLor.
                        sysEventStartTime.Add(sysEv.StartTime.TicksTelroLor);
                        sysEventSeverity.Add(evn.Severity);
                        // System events carry their extra data as text produced by
                        // PQZxmlWriter.WriteEventAdditionalData with the flag false, while PQ
                        // events below store their AdditionalData string as it is.
                        sysAdditionalData = PQZxmlWriter.WriteEventAdditionalData(sysEv, false);
                        sysEventAdditionalData.Add(sysAdditionalData);

                        sysEventIsMasked.Add(evn.IsMask);
                    }
                    else if (evn is PQEvent)
                    {
                        // The PQ event is added to pqEvContainer before its column values, keeping
                        // its position equal to its index in the pq lists.
                        pQev = evn as PQEvent;

                        pqEvContainer.AddEvent(pQev);

                        //get chnnels
                        HashSet<int> chSet = pQev.Channels;
                        // Only the first four channels in the set's enumeration order are kept and
                        // unused slots stay 0; for example channels {2, 5} give CH_a=2, CH_b=5,
                        // CH_c=0, CH_d=0. The loop keeps iterating past four but copies nothing
                        // more.
                        int[] chArr = new int[4];
                        int add = 0;
                        foreach (int ch in chSet)
                        {
                            if (add < 4)
                            {
                                chArr[add] = ch;
                                add++;
                            }
                        }

                        //get network
                        HashSet<uint> netSet = pQev.Networks;
                        // Networks are cut to the first three in enumeration order by the break,
                        // leaving missing ones 0; a set of five networks stores three and drops
                        // two.
                        uint[] netArr = new uint[3];
                        add = 0;
                        foreach (uint net in netSet)
                        {
                            netArr[add] = net;
                            add++;
                            if (add == 3)
                            {
                                break;
                            }
                        }

                        //get feeders
                        HashSet<uint> feederSet = pQev.Feeders;
                        // Feeders follow the same rule as networks: at most three are copied and
                        // the rest stay 0.
                        uint[] feederArr = new uint[3];
                        add = 0;
                        foreach (uint feeder in feederSet)
                        {
                            feederArr[add] = feeder;
                            add++;
                            if (add == 3)
                            {
                                break;
                            }
                        }

                        pqDeviceID.Add(evn.DeviceIndex);
                        pqEventClass.Add((int)evn.Class);
                        pqEventStatus.Add((byte)evn.Status);
                        pqEventGeneratedBy.Add(evn.GeneratedBy);
                        pqEventNote.Add(evn.Note);
                        pqEventAttachments.Add(evn.Attachments);
                        pqEventIsMasked.Add(evn.IsMask);
                        // Start, end and duration are all stored as tick counts from TicksTelroLor
                        // into long columns.
                        pqEventStartTime.Add((evn.StartTime.TicksTelroLor));
                        pqEventEndTime.Add((evn.EndTime.TicksTelroLor));
                        pqEventDuration.Add((evn.Duration.TicksTelroLor));
                        pqEventConfigurationID.Add(pQev.ConfigurationID);
                        pqEventUserTag.Add(pQev.UserTag);
                        pqEventSeverity.Add(pQev.Severity);
                        pqEventValue.Add(pQev.Value);
                        pqEventDeviation.Add(pQev.Deviation);
                        pqEventChannel1.Add(chArr[0]);
                        pqEventChannel2.Add(chArr[1]);
                        pqEventChannel3.Add(chArr[2]);
                        pqEventChannel4.Add(chArr[3]);
                        pqEventFeeder1.Add(feederArr[0]);
                        pqEventFeeder2.Add(feederArr[1]);
                        pqEventFeeder3.Add(feederArr[2]);
                        pqEventNetwork1.Add(netArr[0]);
                        pqEventNetwork2.Add(netArr[1]);
                        pqEventNetwork3.Add(netArr[2]);
                        // A NaN threshold is stored as DBNull.Value so the column becomes SQL
                        // NULL, which is why this list is typed List<object> instead of
                        // List<float>.
                        float actThreshold = pQev.ActivateThreshold;
                        if (!float.IsNaN(pQev.ActivateThreshold))
                        {
                            pqEventActivateThreshold.Add(actThreshold);
                        }
                        else
                        {
                            pqEventActivateThreshold.Add(DBNull.Value);
                        }

                        // A missing phase object stores 0 instead of failing; otherwise its
                        // BytePhases byte is stored.
                        byte voltPhases = 0;
                        if (pQev.VoltagePhases != null)
                        {
                            voltPhases = pQev.VoltagePhases.BytePhases;
                        }

                        byte current = 0;
                        if (pQev.CurrentPhases != null)
                        {
                            current = pQev.CurrentPhases.BytePhases;
                        }
                        pqEventVoltagePhases.Add(voltPhases);
                        pqEventCurrentPhases.Add(current);
                        pqEventIsAggregated.Add(pQev.IsAggregated);

                        // Related system indexes are stored as one comma-joined string, so {12,
                        // 15} becomes "12,15"; a null set stores NULL.
                        if (pQev.SystemIndexSet != null)
                        {
                            pqEventIDSet.Add(string.Join(",", pQev.SystemIndexSet));
                        }
                        else
                        {
                            pqEventIDSet.Add(null);
                        }

                        sysAdditionalData = pQev.AdditionalData;
                        pqEventAdditionalData.Add(sysAdditionalData);
                    }
                }

                //insert pq events
                if (0 < pqEvContainer.Count)
                {
                    // The script inserts the general row first and the PQ detail row second.
                    // PostgreSQL's lastval() returns the value most recently generated by a
                    // sequence in this session, so the detail row takes the ID just produced by
                    // the general insert; swapping the two statements would break that link.
                    sbSql.Append("INSERT INTO ").Append(EVENTS_TABLE).Append(" (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceIndex,@eventClass,@status,@generateBy,@note,@attachment,@isMasked);");

                    sbSql.Append("INSERT INTO ").Append(PQ_EVENT_TABLE).Append("(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (lastval(),")
                        .Append("@startTime, @endTime, @duration, @conf,@userTag,@severity,@value,@deviation,@activateThreshold,@channel1,@channel2,@channel3,@channel4,@feeder1,@feeder2,@feeder3,@net1,@net2,@net3,@voltPhases,@currentPhases,@isAgg,@idSet,@additionalData);");

                    // The PQ script is added to result before the system script, so PQ rows get
                    // lower IDs than the system rows of the same call; the readback below depends
                    // on this order.
                    batchQuery = new ScriptQuery(sbSql.ToString());
                    result.Add(batchQuery);

                    // Each multi-value parameter is bound to one of the parallel lists under the
                    // name of a placeholder in the script, and all these lists hold one entry per
                    // PQ event.
                    batchQuery.AddMultiValueParameter("deviceIndex", DBDataType.Long, 0, pqDeviceID);
                    batchQuery.AddMultiValueParameter("eventClass", DBDataType.Integer, 0, pqEventClass);
                    batchQuery.AddMultiValueParameter("status", DBDataType.Byte, 0, pqEventStatus);
                    batchQuery.AddMultiValueParameter("generateBy", DBDataType.String, 0, pqEventGeneratedBy);
                    batchQuery.AddMultiValueParameter("note", DBDataType.String, 0, pqEventNote);
                    batchQuery.AddMultiValueParameter("attachment", DBDataType.String, 0, pqEventAttachments);
                    batchQuery.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, pqEventIsMasked);
                    batchQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, pqEventStartTime);
                    batchQuery.AddMultiValueParameter("endTime", DBDataType.Long, 0, pqEventEndTime);
                    batchQuery.AddMultiValueParameter("duration", DBDataType.Long, 0, pqEventDuration);
                    batchQuery.AddMultiValueParameter("conf", DBDataType.Integer, 0, pqEventConfigurationID);
                    batchQuery.AddMultiValueParameter("userTag", DBDataType.Byte, 0, pqEventUserTag);
                    batchQuery.AddMultiValueParameter("severity", DBDataType.Byte, 0, pqEventSeverity);
                    batchQuery.AddMultiValueParameter("value", DBDataType.Real, 0, pqEventValue);
                    batchQuery.AddMultiValueParameter("deviation", DBDataType.Real, 0, pqEventDeviation);
                    // activateThreshold is bound from List<object> so DBNull entries pass through
                    // alongside float values.
                    batchQuery.AddMultiValueParameter("activateThreshold", DBDataType.Real, 0, pqEventActivateThreshold);
                    batchQuery.AddMultiValueParameter("channel1", DBDataType.Integer, 0, pqEventChannel1);
                    batchQuery.AddMultiValueParameter("channel2", DBDataType.Integer, 0, pqEventChannel2);
                    batchQuery.AddMultiValueParameter("channel3", DBDataType.Integer, 0, pqEventChannel3);
                    batchQuery.AddMultiValueParameter("channel4", DBDataType.Integer, 0, pqEventChannel4);
                    batchQuery.AddMultiValueParameter("feeder1", DBDataType.Integer, 0, pqEventFeeder1);
                    batchQuery.AddMultiValueParameter("feeder2", DBDataType.Integer, 0, pqEventFeeder2);
                    batchQuery.AddMultiValueParameter("feeder3", DBDataType.Integer, 0, pqEventFeeder3);
                    batchQuery.AddMultiValueParameter("net1", DBDataType.Integer, 0, pqEventNetwork1);
                    batchQuery.AddMultiValueParameter("net2", DBDataType.Integer, 0, pqEventNetwork2);
                    batchQuery.AddMultiValueParameter("net3", DBDataType.Integer, 0, pqEventNetwork3);
                    batchQuery.AddMultiValueParameter("voltPhases", DBDataType.Byte, 0, pqEventVoltagePhases);
                    batchQuery.AddMultiValueParameter("currentPhases", DBDataType.Byte, 0, pqEventCurrentPhases);
                    batchQuery.AddMultiValueParameter("isAgg", DBDataType.Byte, 0, pqEventIsAggregated);
                    batchQuery.AddMultiValueParameter("idSet", DBDataType.String, 0, pqEventIDSet);
                    batchQuery.AddMultiValueParameter("additionalData", DBDataType.String, 0, pqEventAdditionalData);
                }

                if (0 < sysEvContainer.Count)
                {
                    // A fresh StringBuilder keeps the PQ statements built above out of the system
                    // script.
                    sbSql = new StringBuilder();
                    sbSql.Append("INSERT INTO ").Append(EVENTS_TABLE).Append(" (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceIndex,@eventClass,@status,@generateBy,@note,@attachment,@isMasked);");
                    // The system detail insert names no columns, so its values must follow the
                    // column order of SYSTEM_EVENT_TABLE: ID from lastval(), start time, severity,
                    // additional data.
                    sbSql.Append("INSERT INTO ").Append(SYSTEM_EVENT_TABLE).Append(" VALUES (lastval(), @startTime, @severity, @additionalData)");

                    batchQuery = new ScriptQuery(sbSql.ToString());
                    batchQuery.AddMultiValueParameter("deviceIndex", DBDataType.Long, 0, sysDeviceID);
                    batchQuery.AddMultiValueParameter("eventClass", DBDataType.Integer, 0, sysEventClass);
                    batchQuery.AddMultiValueParameter("status", DBDataType.Byte, 0, sysEventStatus);
                    batchQuery.AddMultiValueParameter("generateBy", DBDataType.String, 0, sysEventGeneratedBy);
                    batchQuery.AddMultiValueParameter("note", DBDataType.String, 0, sysEventNote);
                    batchQuery.AddMultiValueParameter("attachment", DBDataType.String, 0, sysEventAttachments);
                    batchQuery.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, sysEventIsMasked);
                    batchQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, sysEventStartTime);
                    batchQuery.AddMultiValueParameter("severity", DBDataType.Byte, 0, sysEventSeverity);
                    batchQuery.AddMultiValueParameter("additionalData", DBDataType.String, 0, sysEventAdditionalData);
                    // Added after the PQ script, so system events receive the highest IDs of the
                    // batch.
                    result.Add(batchQuery);
                }

                //adds command to get IDs
                ScriptQuery selectScriptQuery = new ScriptQuery("SELECT ID FROM Ev_Events ORDER BY ID DESC LIMIT " + numOfEv);
                result.Add(selectScriptQuery);


                // IDs are assigned from the last inserted event backwards. PQ events are inserted
                // before system events, so the highest ID goes to the last system event, and so on.
                int j = numOfEv - 1;

                // _connectionCounter is raised before the agent is created and lowered only after
                // the lock has been released.
                _connectionCounter++;
                //get event indexes
                using (PostgreSQLDataAgent agent2 = new PostgreSQLDataAgent(ConnectionString))
                {
                    // The inserts and the SELECT all run through ExecuteReader inside one
                    // transaction, which is committed only after every ID has been read; an
                    // exception before CommitTransaction leaves the transaction uncommitted.
                    agent2.OpenConnection();
                    agent2.BeginTransaction();
                    using (DbDataReader idReader = agent2.ExecuteReader(result))
                    {
                        while (idReader.Read())
                        {
                            long id = idReader.GetInt64(0);
                            // j indexes the combined order PQ-then-system: positions below
                            // pqEvContainer.Count are PQ events, the rest are system events offset
                            // by that count. With 3 PQ and 2 system events and new IDs 101 to 105,
                            // 105 goes to system event 1, 104 to system event 0, 103 to PQ event
                            // 2, down to 101 for PQ event 0.
                            if (j < pqEvContainer.Count)
                            {
                                pqEvContainer[j].SystemIndex = id;
                            }
                            else
                            {
                                sysEvContainer[j - pqEvContainer.Count].SystemIndex = id;
                            }
                            --j;
                        }
                    }
                    agent2.CommitTransaction();
                }
            }
            _connectionCounter--;
        }


        /// <summary>
        /// Batch insert of event objects in container in database.
        /// Used when the container holds fewer events than MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK.
        /// </summary>
        /// <param name="eventsContainer">EventContainer object which contains event objects to be written in database</param>
        public void InsertEventContainerForSmallNumOfEvents(ref EventsContainer eventsContainer)
        {
            SystemEvent sysEv = null;
            PQEvent pQev = null;
            ScriptQuery batchQuery;
            string sysAdditionalData;

            //queries
            string evQ = "INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceID,@eventClass,@status,@generateBy,@note,@attachment,@filtered);";
            // Both scripts start with the same general insert and then add the detail insert keyed
            // with lastval(), so each detail row takes the ID of the general row inserted just
            // before it. Here the table names are written literally rather than taken from the
            // table constants.
            string evSysQ = evQ + " INSERT INTO Ev_SystemEvents VALUES (lastval(), @start, @severity, @additionalData);";
            string evPqQ = evQ + " INSERT INTO Ev_PQEvents(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (lastval(),@startTime, @endTime, @duration, @conf,@userTag,@severity,@value,@deviation,@activateThreshold,@channel1,@channel2,@channel3,@channel4,@feeder1,@feeder2,@feeder3,@net1,@net2,@net3,@voltPhases,@currentPhases,@isAgg,@idSet,@additionalData);";

            //queries list
            List<ScriptQuery> result = new List<ScriptQuery>();

            int numOfEv = eventsContainer.Count;
            // insertedEvents records only the events that actually got a script, in insert order;
            // the ID query's LIMIT and the readback index both use its count rather than numOfEv,
            // so skipped events do not shift the IDs.
            List<EventBase> insertedEvents = new List<EventBase>();


            //inset values
            for (int i = 0; i < numOfEv; i++)
            {
                EventBase evn = eventsContainer[i];
                // Each event gets its own ScriptQuery: the general parameters are added first and
                // the SQL text is set afterwards with InsertQuery once the event kind is known. An
                // event of neither kind leaves this query unused and unrecorded.
                batchQuery = new ScriptQuery();
                //general event params
                batchQuery.AddParameter("deviceID", evn.DeviceIndex);
                batchQuery.AddParameter("eventClass", (int)evn.Class);
                batchQuery.AddParameter("status", (int)evn.Status);
                batchQuery.AddParameter("generateBy", evn.GeneratedBy);
                batchQuery.AddParameter("note", evn.Note);
                batchQuery.AddParameter("attachment", evn.Attachments);
                batchQuery.AddParameter("filtered", evn.IsMask);

                if (evn is SystemEvent)
                {
                    sysEv = evn as SystemEvent;
                    // System events store their extra data serialized by PQZxmlWriter, as in the
                    // bulk path; status and severity are passed as int here.
                    sysAdditionalData = PQZxmlWriter.WriteEventAdditionalData(sysEv, false);
                    batchQuery.AddParameter("start", sysEv.StartTime.TicksTelroLor);
                    batchQuery.AddParameter("severity", (int)sysEv.Severity);
                    batchQuery.AddParameter("additionalData", sysAdditionalData);

                    batchQuery.InsertQuery(evSysQ);
                    result.Add(batchQuery);
                    insertedEvents.Add(evn);
                }
                else if (evn is PQEvent)
                {
                    pQev = evn as PQEvent;

                    //get chnnels
                    HashSet<int> chSet = pQev.Channels;
                    int[] chArr = new int[4];
                    int add = 0;
                    // overflow marks a PQ event that is left out entirely: no script is added for
                    // it and it gets no SystemIndex.
                    sysAdditionalData = pQev.AdditionalData;
                    bool overflow = false;
                    foreach (int ch in chSet)
                    {
                        // Up to four non-negative channels are kept in enumeration order; a
                        // negative channel sets overflow and does not take a slot. For example {3,
                        // -1, 7} sets overflow, and the event is skipped even though 3 and 7 were
                        // copied.
                        if (add < 4)
                        {
                            if (ch < 0)
                            {
                                overflow = true;
                            } 
                            else
                            {
                                chArr[add] = ch;
                                add++;
                            }
                            
                        }
                    }

                    //get network
                    HashSet<uint> netSet = pQev.Networks;
                    uint[] netArr = new uint[3];
                    add = 0;
                    // Networks are limited to the first three; the loop does not break but stops
                    // copying once three are stored.
                    foreach (uint net in netSet)
                    {
                        if (net < 0)
                        {
                            overflow = true;
                        }
                        else if (add < 3)
                        {
                            netArr[add] = net;
                            add++;
                        }
                    }

                    //get feeders
                    HashSet<uint> feederSet = pQev.Feeders;
                    uint[] feederArr = new uint[3];
                    add = 0;
                    // Feeders use the same limit of three as networks.
                    foreach (uint feeder in feederSet)
                    {
                        if (feeder < 0)
                        {
                            overflow = true;
                        }
                        else if (add < 3)
                        {
                            feederArr[add] = feeder;
                            add++;
                        }
                    }

                    // Detail parameters are added only for kept events, so a skipped event's query
                    // is never added to result.
                    if (!overflow)
                    {
                        byte voltPhases = 0;
                        if (pQev.VoltagePhases != null)
                        {
                            voltPhases = pQev.VoltagePhases.BytePhases;
                        }

                        byte current = 0;
                        if (pQev.CurrentPhases != null)
                        {
                            current = pQev.CurrentPhases.BytePhases;
                        }


                        batchQuery.AddParameter("startTime", pQev.StartTime.TicksTelroLor);
                        batchQuery.AddParameter("endTime", pQev.EndTime.TicksTelroLor);
                        batchQuery.AddParameter("duration", pQev.Duration.TicksTelroLor);
                        batchQuery.AddParameter("conf", pQev.ConfigurationID);
                        batchQuery.AddParameter("userTag", (int)pQev.UserTag);
                        batchQuery.AddParameter("severity", (int)pQev.Severity);
                        batchQuery.AddParameter("value", (double)pQev.Value);
                        batchQuery.AddParameter("deviation", (double)pQev.Deviation);
                        // The threshold is passed as a double even when it is NaN, whereas the
                        // bulk path stores NULL for NaN.
                        batchQuery.AddParameter("activateThreshold", (double)pQev.ActivateThreshold);
                        batchQuery.AddParameter("channel1", chArr[0]);
                        batchQuery.AddParameter("channel2", chArr[1]);
                        batchQuery.AddParameter("channel3", chArr[2]);
                        batchQuery.AddParameter("channel4", chArr[3]);
                        // Feeder and network values are widened from uint to long, so values above
                        // int.MaxValue keep their value.
                        batchQuery.AddParameter("feeder1", (long)feederArr[0]);
                        batchQuery.AddParameter("feeder2", (long)feederArr[1]);
                        batchQuery.AddParameter("feeder3", (long)feederArr[2]);
                        batchQuery.AddParameter("net1", (long)netArr[0]);
                        batchQuery.AddParameter("net2", (long)netArr[1]);
                        batchQuery.AddParameter("net3", (long)netArr[2]);
                        batchQuery.AddParameter("voltPhases", (int)voltPhases);
                        batchQuery.AddParameter("currentPhases", (int)current);
                        batchQuery.AddParameter("isAgg", pQev.IsAggregated);
                        // A null SystemIndexSet stores NULL, otherwise the comma-joined indexes.
                        batchQuery.AddParameter("idSet", pQev.SystemIndexSet == null ? null : string.Join(",", pQev.SystemIndexSet));
                        batchQuery.AddParameter("additionalData", sysAdditionalData);

                        batchQuery.InsertQuery(evPqQ);
                        result.Add(batchQuery);
                        insertedEvents.Add(evn);
                    }
                }
            }

            //adds command to get IDs
            batchQuery = new ScriptQuery("SELECT ID FROM Ev_Events ORDER BY ID DESC LIMIT " + insertedEvents.Count);
            // Takes only as many IDs as scripts were added, newest first.
            result.Add(batchQuery);


            // IDs are again assigned from the last inserted event backwards, highest first.
            int j = insertedEvents.Count - 1;
            
            _connectionCounter++;
            //get event indexes
            using (PostgreSQLDataAgent agent2 = new PostgreSQLDataAgent(ConnectionString))
            {
                // Inserts and the ID read share one transaction, committed after the reader has
                // been read to the end.
                agent2.OpenConnection();
                agent2.BeginTransaction();
                using (DbDataReader idReader = agent2.ExecuteReader(result))
                {
                    while (idReader.Read())
                    {
                        long id = idReader.GetInt64(0);
                        // The highest ID goes to the last event in insertedEvents, counting down;
                        // with events A, B, C inserted and new IDs 40, 41, 42, C gets 42, B gets
                        // 41 and A gets 40.
                        insertedEvents[j].SystemIndex = id;
                        --j;
                    }
                }
                agent2.CommitTransaction();
            }
            
            _connectionCounter--;
        }

        public override void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
        {
            // The ID is appended as a number into the SQL text while the status is bound as a
            // parameter, cast from the enum to int.
            var sc = new ScriptQuery("UPDATE Ev_Events SET EventStatus = @status WHERE ID = " + systemID);
            sc.AddParameter("status", (int) eventStatus);
            _connectionCounter++;
            using (var agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(sc);
            }
            _connectionCounter--;
        }

        public override void UpdateToCancelPQEvent(List<uint> confsID)
        {
            List<ScriptQuery> queriesLst = new List<ScriptQuery>();
            StringBuilder sbUpdate = new StringBuilder();
            // Cancelled PQ events are marked by moving their StartTime to the value from
            // CanceledEventStartTime(), written into the SQL text as ticks; only the configuration
            // ID is a parameter, bound once per entry of confsID.
            sbUpdate.Append("UPDATE ").Append(PQ_EVENT_TABLE).Append(" SET StartTime=").Append(FENROBEXEventDetectionManager.Instance.CanceledEventStartTime().TicksTelroLor).Append(" WHERE Event_Configuration_ID = @confID; ");
            string sqlUpdate = sbUpdate.ToString();

            // Configuration IDs are cast from uint to int without a checked context, so a value
            // above int.MaxValue wraps; for example 4294967295 becomes -1.
            List<int> listOfConf = confsID.Select(i => (int)i).ToList();
            var updateQuery = new ScriptQuery(sqlUpdate);
            updateQuery.AddMultiValueParameter("confID", DBDataType.Integer, 0, listOfConf);
            queriesLst.Add(updateQuery);


            // This method and the next run without touching _connectionCounter.
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(queriesLst);
            }
        }

        public override void UpdateToCancelStartPQEvent(Int64 startTimeInTicks, uint confID, uint feederA, int chA, int chaB,
                                                        int chC)
        {
            List<ScriptQuery> queriesLst = new List<ScriptQuery>();
            StringBuilder sbUpdate = new StringBuilder();
            // Matches only rows with the given start time, zero duration, configuration and first
            // feeder whose first two channels are each one of the three given channels. With
            // chA=1, chB=2, chC=3, a row with CH_a=2 and CH_b=3 matches, while CH_a=1 and CH_b=4
            // does not.
            sbUpdate.Append("UPDATE ").Append(PQ_EVENT_TABLE).Append(" SET StartTime=").Append(FENROBEXEventDetectionManager.Instance.CanceledEventStartTime().TicksTelroLor).Append(" WHERE StartTime=@startTime AND Duration=0 AND Event_Configuration_ID = @confID AND Feeder_a = @feederA AND (CH_a = @chA OR CH_a = @chB OR CH_a = @chC) AND (CH_b = @chA OR CH_b = @chB OR CH_b = @chC); ");
            string sqlUpdate = sbUpdate.ToString();

            ScriptQuery updateScriptQuery = new ScriptQuery(sqlUpdate);
            updateScriptQuery.AddParameter("startTime", startTimeInTicks);
            // Unsigned values are widened to long before binding; chaB is bound under the name chB
            // used in the SQL.
            updateScriptQuery.AddParameter("confID", (long)confID);
            updateScriptQuery.AddParameter("feederA", (long)feederA);
            updateScriptQuery.AddParameter("chA", chA);
            updateScriptQuery.AddParameter("chB", chaB);
            updateScriptQuery.AddParameter("chC", chC);
            queriesLst.Add(updateScriptQuery);

            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(queriesLst);
            }
        }

        /// <summary>
        /// Updates Events filtered status in data base
        /// </summary>
        /// <param name="systemID">system id number of event that is updated</param>
        /// <param name="isMasked">the masked status to which the event will be updated</param>
        public override void UpdateEventMask(long systemID, bool isMasked)
        {
            // Same pattern as UpdateEventStatus: the ID goes into the text and the mask flag is
            // bound as a parameter for the IsMasked column.
            var sc = new ScriptQuery("UPDATE Ev_Events SET IsMasked = @status WHERE ID = " + systemID);
            sc.AddParameter("status", isMasked);
            _connectionCounter++;
            using (var agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(sc);
            }
            _connectionCounter--;
        }
    }
}
