/*
 * Writes batches of PQ and system events into the SQLite event tables and copies each new
 * Ev_Events row ID back onto its event's SystemIndex. InsertEventContainer holds _insertEventLock
 * while it works. It first drops events that already exist, updates the PQ events handed back for
 * update, and raises every remaining event through the event manager. It then picks a path by
 * size: fewer than 1000 events go to InsertEventContainerForSmallNumOfEvents, which builds one
 * parameterised script per event, while larger batches are turned into per-column value lists
 * bound to one script per event kind. Both paths insert a shared Ev_Events row followed by a
 * kind-specific row keyed by last_insert_rowid(), then read the newest IDs back in the same
 * transaction and assign them from the last inserted event backwards.
 */
using FENROBEX.Data.Events;
using FENROBEX.PQZxml;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;


namespace FENROBEX.Server.DataBase.ComponentDAL {

  public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL {

    /// <summary>
    /// Throws on a null container and returns at once on an empty one, before taking the lock or
    /// touching the database. The container is passed by ref because the removal step below takes
    /// it by ref; every later step works on the container as that call leaves it.
    /// </summary>
    public override void InsertEventContainer(ref EventsContainer eventsContainer) {
      if (eventsContainer == null) {
        throw new Exception("Event container must not be NULL");
      }
      if (eventsContainer.Count == 0) {
        return;
      }
      // The lock spans duplicate removal, updates, raising, inserts and the ID read-back, so calls
      // that share _insertEventLock cannot interleave their rows between insert and read-back.
      lock (_insertEventLock) {
        // Despite the names, these hold the same event objects cast to their subtype; an as cast
        // makes no copy, so setting SystemIndex on them sets it on the events themselves.
        SystemEvent systemEventClone = null;
        PQEvent pqEventClone = null;
        ScriptQuery queryRetrieveID;
        string additionalData = null;
        StringBuilder builder = new StringBuilder();

        List<PQEvent> eventsToUpdate;
        // Runs before anything else, so events already in the database are out of the container
        // before raising, inserting and ID assignment; the PQ events handed back in eventsToUpdate
        // are updated rather than inserted.
        this.RemoveAlreadyExistingEventsFromContainer(ref eventsContainer, out eventsToUpdate);

        //Update PQ events before any processing.
        this.UpdatePQEvent(eventsToUpdate);

        // Events are raised before any insert happens, so at that point this method has not yet
        // set their SystemIndex. StoreEventToDB is cleared on each event first.
        foreach (EventBase evt in eventsContainer) {
          evt.StoreEventToDB = false;
          Managers.Events.FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt);
        }

        // Batches below 1000 events, e.g. 999, take the per-event path and return; 1000 or more
        // fall through to the column-list build below. Either way the work stays inside the lock.
        if (eventsContainer.Count < 1000)
        {
          this.InsertEventContainerForSmallNumOfEvents(ref eventsContainer);
          return;
        }

        // Events are split by kind into two containers whose order matches the row order of the
        // two insert scripts; the ID read-back indexes into them.
        EventsContainer systemEventContainer = new EventsContainer();
        EventsContainer pqEventContainer = new EventsContainer();
        // Entry k of every _PQ list belongs to the k-th PQ event and entry k of every _SYS list to
        // the k-th system event, so each branch of the loop below must add exactly one value to
        // every list of its kind.
        List<ScriptQuery> queries = new List<ScriptQuery>();
        //DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked
        List<long> deviceIndex_PQ = new List<long>();
        List<int> eventClass_PQ = new List<int>();
        List<byte> status_PQ = new List<byte>();
        List<string> generateBy_PQ = new List<string>();
        List<string> note_PQ = new List<string>();
        List<string> attachment_PQ = new List<string>();
        List<byte> isMasked_PQ = new List<byte>();
        //StartTime,EndTime,Duration,Event_Configuration_ID,UserTag,Severity,Value,Deviation,ActivateThreshold,CH_a,CH_b,CH_c,CH_d,Feeder_a,Feeder_b,Feeder_c,Network_a,Network_b,Network_c,VoltagePhases,CurrentPhases,IsAggregated,IDSet,Additional_Data
        List<long> startTime_PQ = new List<long>();
        List<long> endTime_PQ = new List<long>();
        List<long> duration_PQ = new List<long>();
        List<int> confID_PQ = new List<int>();
        List<byte> userTag_PQ = new List<byte>();
        List<byte> severity_PQ = new List<byte>();
        List<float> value_PQ = new List<float>();
        List<float> deviation_PQ = new List<float>();
        // Typed as object so an entry can hold DBNull.Value in place of a float.
        List<object> activateThreshold_PQ = new List<object>();
        List<int> chn1_PQ = new List<int>(), chn2_PQ = new List<int>(), chn3_PQ = new List<int>(), chn4_PQ = new List<int>();
        List<uint> feeder1_PQ = new List<uint>(), feeder2_PQ = new List<uint>(), feeder3_PQ = new List<uint>();
        List<uint> net1_PQ = new List<uint>(), net2_PQ = new List<uint>(), net3_PQ = new List<uint>();
        List<byte> voltPhase_PQ = new List<byte>();
        List<byte> currentPhase_PQ = new List<byte>();
        List<byte> isAgg_PQ = new List<byte>();
        List<string> idSet_PQ = new List<string>();
        List<string> additionalData_PQ = new List<string>();

        //DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked
        List<long> deviceIndex_SYS = new List<long>();
        List<int> eventClass_SYS = new List<int>();
        List<byte> status_SYS = new List<byte>();
        List<string> generateBy_SYS = new List<string>();
        List<string> note_SYS = new List<string>();
        List<string> attachment_SYS = new List<string>();
        List<byte> isMasked_SYS = new List<byte>();

        //StartTime,Severity,Additional_Data
        List<long> startTime_SYS = new List<long>();
        List<byte> severity_SYS = new List<byte>();
        List<string> additionalData_SYS = new List<string>();
        int lenght = eventsContainer.Count;

        for (int i = 0; i < lenght; i++) {
          EventBase e = eventsContainer[i];
          // Events that are neither SystemEvent nor PQEvent add nothing to any list or container.
          if(e is SystemEvent) {
            deviceIndex_SYS.Add(e.DeviceIndex);
            eventClass_SYS.Add((int)e.Class);
            status_SYS.Add((byte)e.Status);
            generateBy_SYS.Add(e.GeneratedBy);
            note_SYS.Add(e.Note);
            attachment_SYS.Add(e.Attachments);
            systemEventClone = e as SystemEvent;
            systemEventContainer.AddEvent(systemEventClone);
            startTime_SYS.Add(systemEventClone.StartTime.TicksTelroLor);
            severity_SYS.Add(e.Severity);
            // The system event's additional data is serialised to a string by PQZxmlWriter here,
            // whereas PQ events store their AdditionalData string as it is.
            additionalData = PQZxmlWriter.WriteEventAdditionalData(systemEventClone, false, null);
            additionalData_SYS.Add(additionalData);
            // Booleans are stored as bytes, 1 for masked and 0 otherwise.
            isMasked_SYS.Add((byte)(e.IsMask ? 1 : 0));
          }
          else if(e is PQEvent) {
            pqEventClone = e as PQEvent;
            pqEventContainer.AddEvent(pqEventClone);
            // Only the first four channels in the set's enumeration order are kept, and slots with
            // no channel stay 0. E.g. channels enumerated as 7 then 2 give CH_a to CH_d values 7,
            // 2, 0, 0.
            HashSet<int> setChn = pqEventClone.Channels;
            int[] value = new int[4];
            int add = 0;
            foreach(int chn in setChn) {
              if(add<4) {
                value[add] = chn;
                add++;
              }
            }
            HashSet<uint> setNet = pqEventClone.Networks;
            uint[] valueNet = new uint[3];
            add = 0;
            // Networks and feeders keep at most three entries each, stopping as soon as the third
            // is stored; an empty set leaves all three slots at 0.
            foreach (uint net in setNet) {
              valueNet[add] = net;
              add++;
              if(add==3) {
                break;
              }
            }
            HashSet<uint> setFeeder = pqEventClone.Feeders;
            uint[] valueFeeder = new uint[3];
            add = 0;
            foreach (uint feeder in setFeeder) {
              valueFeeder[add] = feeder;
              add++;
              if(add==3) {
                break;
              }
            }
            deviceIndex_PQ.Add(e.DeviceIndex);
            eventClass_PQ.Add((int)e.Class);
            status_PQ.Add((byte)e.Status);
            generateBy_PQ.Add(e.GeneratedBy);
            note_PQ.Add(e.Note);
            attachment_PQ.Add(e.Attachments);
            isMasked_PQ.Add((byte)(e.IsMask ? 1 : 0));
            startTime_PQ.Add(e.StartTime.TicksTelroLor);
            endTime_PQ.Add(e.EndTime.TicksTelroLor);
            duration_PQ.Add(e.Duration.TicksTelroLor);
            confID_PQ.Add(pqEventClone.ConfigurationID);
            userTag_PQ.Add(pqEventClone.UserTag);
            severity_PQ.Add(pqEventClone.Severity);
            value_PQ.Add(pqEventClone.Value);
            deviation_PQ.Add(pqEventClone.Deviation);
            chn1_PQ.Add(value[0]);
            chn2_PQ.Add(value[1]);
            chn3_PQ.Add(value[2]);
            chn4_PQ.Add(value[3]);
            feeder1_PQ.Add(valueFeeder[0]);
            feeder2_PQ.Add(valueFeeder[1]);
            feeder3_PQ.Add(valueFeeder[2]);
            net1_PQ.Add(valueNet[0]);
            net2_PQ.Add(valueNet[1]);
            net3_PQ.Add(valueNet[2]);
            float activationThreshold = pqEventClone.ActivateThreshold;
            // A NaN threshold is written as DBNull.Value, i.e. SQL NULL; any other value goes in
            // as the float.
            if (float.IsNaN(pqEventClone.ActivateThreshold)) {
              activateThreshold_PQ.Add(DBNull.Value);
            }
            else {
              activateThreshold_PQ.Add(activationThreshold);
            }
            // A null phase object stores 0; otherwise its BytePhases byte is stored. The same
            // applies to current phases.
            byte volts = 0;
            if(pqEventClone.VoltagePhases != null) {
              volts = pqEventClone.VoltagePhases.BytePhases;
            }
            byte currs = 0;
            if (pqEventClone.CurrentPhases != null) {
              currs = pqEventClone.CurrentPhases.BytePhases;
            }
            voltPhase_PQ.Add(volts);
            currentPhase_PQ.Add(currs);
            isAgg_PQ.Add((byte)(pqEventClone.IsAggregated ? 1 : 0));
            // A null SystemIndexSet stores null; otherwise its members are joined with commas,
            // e.g. a set holding 12 and 15 becomes "12,15".
            if(pqEventClone.SystemIndexSet == null) {
              idSet_PQ.Add(null);
            }
            else {
              idSet_PQ.Add(String.Join(",", pqEventClone.SystemIndexSet));
            }
            additionalData = pqEventClone.AdditionalData;
            additionalData_PQ.Add(additionalData);
          }
        }

        
        // All PQ event rows are queued before all system event rows. Mixed containers therefore
        // get Ev_Events IDs grouped by kind rather than in container order, which the ID
        // read-back that follows takes into account.
        if (pqEventContainer.Count > 0) {
          // The script pairs an Ev_Events insert with a PQ row whose ID is last_insert_rowid(),
          // the ID just made by the first statement, so the two statements must stay in this order
          // with nothing between them. Every parameter is bound to a whole column list, one value
          // per PQ event.
          builder = new StringBuilder();
          builder.Append("INSERT INTO ").Append(EVENTS_TABLE).Append(" (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceIndex,@eventClass,@status,@generateBy,@note,@attachment,@isMasked);");
          builder.Append("INSERT INTO ").Append(PQ_EVENT_TABLE).Append("(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (last_insert_rowid(),")
            .Append("@startTime, @endTime, @duration, @conf,@userTag,@severity,@value,@deviation,@activateThreshold,@channel1,@channel2,@channel3,@channel4,@feeder1,@feeder2,@feeder3,@net1,@net2,@net3,@voltPhases,@currentPhases,@isAgg,@idSet,@additionalData);");
          ScriptQuery queryPQEvents = new ScriptQuery(builder.ToString());
          queries.Add(queryPQEvents);
          // Parameter names must match the @-names in the script text; the system script reuses
          // the same names with its own lists.
          queryPQEvents.AddMultiValueParameter("deviceIndex",DBDataType.Long, 0, deviceIndex_PQ);
          queryPQEvents.AddMultiValueParameter("eventClass", DBDataType.Integer, 0, eventClass_PQ);
          queryPQEvents.AddMultiValueParameter("status", DBDataType.Byte, 0, status_PQ);
          queryPQEvents.AddMultiValueParameter("generateBy", DBDataType.String, 0, generateBy_PQ);
          queryPQEvents.AddMultiValueParameter("note", DBDataType.String, 0, note_PQ);
          queryPQEvents.AddMultiValueParameter("attachment", DBDataType.String, 0, attachment_PQ);
          queryPQEvents.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, isMasked_PQ);
          queryPQEvents.AddMultiValueParameter("startTime", DBDataType.Long, 0, startTime_PQ);
          queryPQEvents.AddMultiValueParameter("endTime", DBDataType.Long, 0, endTime_PQ);
          queryPQEvents.AddMultiValueParameter("duration", DBDataType.Long, 0, duration_PQ);
          queryPQEvents.AddMultiValueParameter("conf", DBDataType.Integer, 0, confID_PQ);
          queryPQEvents.AddMultiValueParameter("userTag", DBDataType.Byte, 0, userTag_PQ);
          queryPQEvents.AddMultiValueParameter("severity", DBDataType.Byte, 0, severity_PQ);
          queryPQEvents.AddMultiValueParameter("value", DBDataType.Real, 0, value_PQ);
          queryPQEvents.AddMultiValueParameter("deviation", DBDataType.Real, 0, deviation_PQ);
          queryPQEvents.AddMultiValueParameter("activateThreshold", DBDataType.Real, 0, activateThreshold_PQ);
          queryPQEvents.AddMultiValueParameter("channel1", DBDataType.Integer, 0, chn1_PQ);
          queryPQEvents.AddMultiValueParameter("channel2", DBDataType.Integer, 0, chn2_PQ);
          queryPQEvents.AddMultiValueParameter("channel3", DBDataType.Integer, 0, chn3_PQ);
          queryPQEvents.AddMultiValueParameter("channel4", DBDataType.Integer, 0, chn4_PQ);
          queryPQEvents.AddMultiValueParameter("feeder1", DBDataType.Integer, 0, feeder1_PQ);
          queryPQEvents.AddMultiValueParameter("feeder2", DBDataType.Integer, 0, feeder2_PQ);
          queryPQEvents.AddMultiValueParameter("feeder3", DBDataType.Integer, 0, feeder3_PQ);
          queryPQEvents.AddMultiValueParameter("net1", DBDataType.Integer, 0, net1_PQ);
          queryPQEvents.AddMultiValueParameter("net2", DBDataType.Integer, 0, net2_PQ);
          queryPQEvents.AddMultiValueParameter("net3", DBDataType.Integer, 0, net3_PQ);
          queryPQEvents.AddMultiValueParameter("voltPhases", DBDataType.Byte, 0, voltPhase_PQ);
          queryPQEvents.AddMultiValueParameter("currentPhases", DBDataType.Byte, 0, currentPhase_PQ);
          queryPQEvents.AddMultiValueParameter("isAgg", DBDataType.Byte, 0, isAgg_PQ);
          queryPQEvents.AddMultiValueParameter("idSet", DBDataType.String, 0, idSet_PQ);
          queryPQEvents.AddMultiValueParameter("additionalData", DBDataType.String, 0, additionalData_PQ);
        }
        if(systemEventContainer.Count > 0) {
          builder = new StringBuilder();
          builder.Append("INSERT INTO ").Append(EVENTS_TABLE).Append(" (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceIndex,@eventClass,@status,@generateBy,@note,@attachment,@isMasked);");
          // This insert gives no column list, so the values go in by position and the system
          // table's columns must be ID, start time, severity and additional data in that order.
          builder.Append("INSERT INTO ").Append(SYSTEM_EVENT_TABLE).Append(" VALUES (last_insert_rowid(), @startTime, @severity, @additionalData)");
          ScriptQuery query_SELECT = new ScriptQuery(builder.ToString());
          query_SELECT.AddMultiValueParameter("deviceIndex", DBDataType.Long, 0, deviceIndex_SYS);
          query_SELECT.AddMultiValueParameter("eventClass", DBDataType.Integer, 0, eventClass_SYS);
          query_SELECT.AddMultiValueParameter("status", DBDataType.Byte, 0, status_SYS);
          query_SELECT.AddMultiValueParameter("generateBy", DBDataType.String, 0, generateBy_SYS);
          query_SELECT.AddMultiValueParameter("note", DBDataType.String, 0, note_SYS);
          query_SELECT.AddMultiValueParameter("attachment", DBDataType.String, 0, attachment_SYS);
          query_SELECT.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, isMasked_SYS);
          query_SELECT.AddMultiValueParameter("startTime", DBDataType.Long, 0, startTime_SYS);
          query_SELECT.AddMultiValueParameter("severity", DBDataType.Byte, 0, severity_SYS);
          query_SELECT.AddMultiValueParameter("additionalData", DBDataType.String, 0, additionalData_SYS);
          // Queued after the PQ script, which is why system events get the higher IDs in a mixed
          // batch.
          queries.Add(query_SELECT);
        }

        // IDs are read back by taking the newest `lenght` rows of Ev_Events, highest first, and
        // assigning them from the last inserted event backwards: all PQ events, then all system
        // events. This relies on every event producing exactly one Ev_Events row, inside this
        // transaction, with no other writer adding rows in between.
        queryRetrieveID = new ScriptQuery($"SELECT ID FROM Ev_Events ORDER BY ID DESC LIMIT {lenght}");
        queries.Add(queryRetrieveID);
        // index starts at the last position of the combined order, PQ events first and system
        // events after them.
        int index = lenght - 1;
        // _connectionCounter is raised while the connection is open and lowered after the agent is
        // disposed.
        _connectionCounter++;
        using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString)) {
          da.OpenConnection();
          // Inserts and the ID read-back run in one transaction; the commit follows once the
          // reader has been disposed.
          da.BeginTransaction();
          using (DbDataReader reader = da.ExecuteReader(queries)) {
            while (reader.Read()) {
              long temp = reader.GetInt64(0);
              // The reader yields IDs in descending order, so the first ID read belongs to the
              // last inserted event; index counts down to keep that pairing.
              EventBase target = index < pqEventContainer.Count ? pqEventContainer[index] : systemEventContainer[index - pqEventContainer.Count];
              target.SystemIndex = temp;
              index--;
            }
          }
          da.CommitTransaction();
        }
        _connectionCounter--;
      }
    }

    /// <summary>
    /// Builds one script per event, each with its own parameter values, and runs all of them plus
    /// the ID read-back in one transaction. It takes no lock of its own; InsertEventContainer calls
    /// it while holding _insertEventLock, after duplicates are removed and events are raised.
    /// </summary>
    public void InsertEventContainerForSmallNumOfEvents(ref EventsContainer eventsContainer) {
      SystemEvent systemEventClone = null;
      PQEvent pqEventClone = null;
      ScriptQuery insertSysEventQuery, queryRetrieveID;
      string additionalData = null;

      // The Ev_Events statement shared by both kinds, where @filtered binds IsMask. querySys and
      // queryPQ append the kind-specific insert keyed on last_insert_rowid(), the row this
      // statement just created.
      string queryEvents = "INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@deviceID,@eventClass,@status,@generateBy,@note,@attachment,@filtered);";
      string querySys = queryEvents + " INSERT INTO Ev_SystemEvents VALUES (last_insert_rowid(), @start, @severity, @additionalData);";
      string queryPQ = queryEvents + " INSERT INTO Ev_PQEvents(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, ActivateThreshold, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases, IsAggregated, IDSet, Additional_Data) VALUES (last_insert_rowid(),@startTime, @endTime, @duration, @conf,@userTag,@severity,@value,@deviation,@activateThreshold,@channel1,@channel2,@channel3,@channel4,@feeder1,@feeder2,@feeder3,@net1,@net2,@net3,@voltPhases,@currentPhases,@isAgg,@idSet,@additionalData);";

      List<ScriptQuery> queries = new List<ScriptQuery>();

      int length = eventsContainer.Count;
      // insertedEvents records only the events whose script was queued, in queue order; its count
      // sets the read-back LIMIT and its positions receive the IDs.
      List<EventBase> insertedEvents = new List<EventBase>();
      for (int i = 0; i < length; i++) {
        EventBase e = eventsContainer[i];
        // The common Ev_Events values are bound first for every event, and the SQL text is
        // attached later with InsertQuery once the kind is known.
        insertSysEventQuery = new ScriptQuery();
        insertSysEventQuery.AddParameter("deviceID", e.DeviceIndex);
        insertSysEventQuery.AddParameter("eventClass", (int)e.Class);
        insertSysEventQuery.AddParameter("status", (int)e.Status);
        insertSysEventQuery.AddParameter("generateBy", e.GeneratedBy);
        insertSysEventQuery.AddParameter("note", e.Note);
        insertSysEventQuery.AddParameter("attachment", e.Attachments);
        insertSysEventQuery.AddParameter("filtered", e.IsMask);
        // Events of neither subtype queue no script and are not added to insertedEvents, so they
        // get no ID.
        if (e is SystemEvent) {
          systemEventClone = e as SystemEvent;
          additionalData = PQZxmlWriter.WriteEventAdditionalData(systemEventClone, false, null);
          insertSysEventQuery.AddParameter("start", systemEventClone.StartTime.TicksTelroLor);
          insertSysEventQuery.AddParameter("severity", (int)systemEventClone.Severity);
          insertSysEventQuery.AddParameter("additionalData", additionalData);
          insertSysEventQuery.InsertQuery(querySys);
          queries.Add(insertSysEventQuery);
          insertedEvents.Add(e);
        }
        else if (e is PQEvent) {
          pqEventClone = e as PQEvent;
          //chn
          HashSet<int> setChn = pqEventClone.Channels;
          int[] value = new int[4];
          int add = 0;
          additionalData = pqEventClone.AdditionalData;
          // hasError marks the PQ event to be skipped. A negative channel sets it, but channels
          // are checked only until four non-negative ones have been stored.
          bool hasError = false;
          foreach (int chn in setChn) {
            if (add < 4) {
              if (chn < 0) {
                hasError = true;
              }
              else {
                value[add] = chn;
                add++;
              }

            }
          }
          //Network
          HashSet<uint> setNet = pqEventClone.Networks;
          uint[] valueNet = new uint[3];
          add = 0;
          // At most three networks are stored, in enumeration order; later ones are passed over.
          // Feeders below follow the same rule.
          foreach (uint net in setNet) {
            if (net < 0) {
              hasError = true;
            }
            else {
              if (add < 3) {
                valueNet[add] = net;
                add++;
              }
            }

          }
          //feeder
          HashSet<uint> setFeeder = pqEventClone.Feeders;
          uint[] valueFeeder = new uint[3];
          add = 0;
          foreach (uint feeder in setFeeder) {
            if (feeder < 0) {
              hasError = true;
            }
            else {
              if (add < 3) {
                valueFeeder[add] = feeder;
                add++;
              }
            }
          }
          // A skipped event writes no row, so it gets no ID from the read-back.
          if (!hasError) {
            byte volts = 0;
            if (pqEventClone.VoltagePhases != null) {
              volts = pqEventClone.VoltagePhases.BytePhases;
            }
            byte currs = 0;
            if (pqEventClone.CurrentPhases != null) {
              currs = pqEventClone.CurrentPhases.BytePhases;
            }
            insertSysEventQuery.AddParameter("startTime", pqEventClone.StartTime.TicksTelroLor);
            insertSysEventQuery.AddParameter("endTime", pqEventClone.EndTime.TicksTelroLor);
            insertSysEventQuery.AddParameter("duration", pqEventClone.Duration.TicksTelroLor);
            insertSysEventQuery.AddParameter("conf", pqEventClone.ConfigurationID);
            // Byte and float values are widened to int and double before binding.
            insertSysEventQuery.AddParameter("userTag", (int)pqEventClone.UserTag);
            insertSysEventQuery.AddParameter("severity", (int)pqEventClone.Severity);
            insertSysEventQuery.AddParameter("value", (double)pqEventClone.Value);
            insertSysEventQuery.AddParameter("deviation", (double)pqEventClone.Deviation);
            insertSysEventQuery.AddParameter("activateThreshold", (double)pqEventClone.ActivateThreshold);
            insertSysEventQuery.AddParameter("channel1", value[0]);
            insertSysEventQuery.AddParameter("channel2", value[1]);
            insertSysEventQuery.AddParameter("channel3", value[2]);
            insertSysEventQuery.AddParameter("channel4", value[3]);
            // Feeder and network IDs are uint and are bound as long, so values above int.MaxValue
            // stay positive.
            insertSysEventQuery.AddParameter("feeder1", (long)valueFeeder[0]);
            insertSysEventQuery.AddParameter("feeder2", (long)valueFeeder[1]);
            insertSysEventQuery.AddParameter("feeder3", (long)valueFeeder[2]);
            insertSysEventQuery.AddParameter("net1", (long)valueNet[0]);
            insertSysEventQuery.AddParameter("net2", (long)valueNet[1]);
            insertSysEventQuery.AddParameter("net3", (long)valueNet[2]);
            insertSysEventQuery.AddParameter("voltPhases", (int)volts);
            insertSysEventQuery.AddParameter("currentPhases", (int)currs);
            insertSysEventQuery.AddParameter("isAgg", pqEventClone.IsAggregated);
            // A null SystemIndexSet binds null; otherwise its members are comma-joined, as in the
            // bulk path.
            insertSysEventQuery.AddParameter("idSet", pqEventClone.SystemIndexSet == null ? null : String.Join(",", pqEventClone.SystemIndexSet));
            insertSysEventQuery.AddParameter("additionalData", additionalData);
            insertSysEventQuery.InsertQuery(queryPQ);
            queries.Add(insertSysEventQuery);
            insertedEvents.Add(e);
          }
        }
      }
      // Reads back one newest ID per inserted event, in descending order, to pair them from the
      // last inserted event backwards, as in the bulk path.
      queryRetrieveID = new ScriptQuery("SELECT ID FROM Ev_Events ORDER BY ID DESC LIMIT " + insertedEvents.Count.ToString());
      queries.Add(queryRetrieveID);
      // index starts at the last queued event, which receives the first and highest ID read. E.g.
      // two system events queued and one PQ event skipped: LIMIT 2, highest ID to
      // insertedEvents[1], the next to insertedEvents[0].
      int index = insertedEvents.Count - 1;
      // The same connection counting and single transaction as in the bulk path, with the commit
      // after the reader is disposed.
      _connectionCounter++;
      using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString)) {
        da.OpenConnection();
        da.BeginTransaction();
        using (DbDataReader reader = da.ExecuteReader(queries)) {
          while (reader.Read()) {
            long temp = reader.GetInt64(0);
            insertedEvents[index].SystemIndex = temp;
            index--;
          }
        }
        da.CommitTransaction();
      }
      _connectionCounter--;
    }
  }

}
