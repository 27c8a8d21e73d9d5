using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Data.Device;
using FENROBEX.Data.Events;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Implementation of component level database access object for a Local database of a PostgreSQL.
    /// </summary>
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Event

        /// <summary>
        /// It updates mask status of all sets of events. By setting the status to true event will be removed from the list.
        /// </summary>
        /// <param name="systemID">List of system index of the sets of events.</param>
        /// <param name="isMasked">Event mask. </param>
        public override void UpdateEventMask(List<long> systemID, bool isMasked)
        {
            // The multi-value parameters pair entries by position, so the mask list is made with
            // exactly one entry per ID. With IDs {5, 9} and true, it gives {true, true}.
            List<bool> masked = new List<bool>(Enumerable.Repeat(isMasked, systemID.Count));
            // Script query for updating sets of events in the database. Each column value is an array of properties values of all events to be updated.
            ScriptQuery insertQuery = new ScriptQuery("UPDATE Ev_Events SET IsMasked = @isMasked WHERE ID = @systemID");
            // Both parameters carry one value per event. The single script applies to each
            // position, so every listed ID gets the same mask value.
            insertQuery.AddMultiValueParameter("systemID", DBDataType.Long, 0, systemID);
            insertQuery.AddMultiValueParameter("isMasked", DBDataType.Boolean, 0, masked);
            
            //Add query for each values of set of events.
            List<ScriptQuery> queries = new List<ScriptQuery>();
            queries.Add(insertQuery);

            // The counter is raised before the agent is created and lowered after it is disposed.
            // If the execute throws, the decrement is skipped and the counter stays raised.
            _connectionCounter++;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queries);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// It updates attachment of all set of events.
        /// </summary>
        /// <param name="systemID">System Index of set of events.</param>
        /// <param name="attachment">List of attachment file paths.</param>
        public override void UpdateEventAttachment(long systemID, string attachment)
        {
            // The ID is numeric and is formatted straight into the SQL. Only the appended
            // attachment list is passed as a parameter.
            SelectQuery selectQuery = new SelectQuery("SELECT Attachments FROM Ev_Events WHERE ID = " + systemID.ToString());
            bool isEventFound = false;
            string attachments = null;

            _connectionCounter++;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // The read and the following update share one transaction, so the appended list is
                // built from the value read in that same transaction.
                dataAgent.OpenConnection(); dataAgent.BeginTransaction();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    // If no row matches, the flag stays false and nothing is written. The
                    // transaction is still committed.
                    while (reader.Read())
                    {
                        isEventFound = true;
                        // A NULL Attachments column is treated as empty.
                        attachments = reader[0].Equals(DBNull.Value) ? null : reader.GetString(0);
                    }
                }

                if (isEventFound)
                {
                    // Attachments are stored as one comma-joined string. "a.pdf" plus "b.png"
                    // gives "a.pdf,b.png". There is no duplicate check, so adding the same path
                    // twice stores it twice.
                    if (string.IsNullOrEmpty(attachments))
                        attachments = attachment;
                    else
                        attachments += "," + attachment;

                    // Script query for updating sets of events attachment into the database. 
                    ScriptQuery updateQuery = new ScriptQuery("UPDATE Ev_Events SET Attachments = @attachments WHERE ID = " + systemID.ToString());
                    updateQuery.AddParameter("attachments", attachments);

                    //Add query for each values of set of events.
                    dataAgent.ExecuteNonQuery(updateQuery);
                }

                dataAgent.CommitTransaction(); dataAgent.CloseConnection();
                dataAgent.Dispose();
            }

            _connectionCounter--;
        }

        /// <summary>
        /// It updates additional data of all set of events.
        /// </summary>
        /// <param name="systemID">System Index of set of events.</param>
        /// <param name="additionalData">List of additional data.</param>
        public override void UpdateEventAdditionalData(long systemID, string additionalData)
        {
            // A null or empty value is never written, so this method cannot clear stored
            // additional data.
            if (string.IsNullOrEmpty(additionalData))
                return;

            string tableName = SYSTEM_EVENT_TABLE;
            SelectQuery selectQuery = new SelectQuery("SELECT Additional_Data FROM " + tableName + " WHERE ID = " + systemID.ToString());
            bool isEventFound = false;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        isEventFound = true;

                        // The old value is read only to confirm the row exists; it is not used.
                        string oldData = reader[0].Equals(DBNull.Value) ? null : reader.GetString(0);
                    }
                }

                // The ID is looked up first in the system event table and then in the PQ event
                // table. The update targets the table where the row was last searched.
                if (!isEventFound)
                {
                    tableName = PQ_EVENT_TABLE;

                    // The ID is searched here only when the system event table had no row with it.
                    selectQuery = new SelectQuery("SELECT Additional_Data FROM " + tableName + " WHERE ID = " + systemID.ToString());
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            isEventFound = true;
                            string oldData = reader[0].Equals(DBNull.Value) ? null : reader.GetString(0);
                        }
                    }
                }

                // Script query for updating sets of events additional data into the database. 
                ScriptQuery updateQuery = new ScriptQuery("UPDATE " + tableName + " SET Additional_Data = @additionalData WHERE ID = " + systemID.ToString());
                // If neither table has the row, the update still runs against the PQ event table
                // and changes zero rows.
                updateQuery.AddParameter("additionalData", additionalData);

                //Add query for each values of set of events.
                dataAgent.ExecuteNonQuery(updateQuery);

                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
            }
        }

        /// <summary>
        /// Updates an event.
        /// </summary>
        /// <param name="systemID">System Index.</param>
        /// <param name="eventStatus">Status of an event.</param>
        /// <param name="generatedBy">Event generated by.</param>
        /// <param name="note">Event note.</param>
        /// <param name="attachment">List of event attachment.</param>
        public override void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment)
        {
            SelectQuery selectQuery = new SelectQuery("SELECT Attachments FROM Ev_Events WHERE ID = " + systemID.ToString());
            bool isEventFound = false;
            string attachments = null;

            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection(); dataAgent.BeginTransaction();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        isEventFound = true;
                        // As in UpdateEventAttachment, a NULL Attachments column is treated as
                        // empty.
                        attachments = reader[0].Equals(DBNull.Value) ? null : reader.GetString(0);
                    }
                }

                // Status, author and note are written only when the event row exists. The
                // attachment is appended to the list, never replacing it.
                if (isEventFound)
                {
                    if (string.IsNullOrEmpty(attachments))
                        attachments = attachment;
                    else
                        attachments += "," + attachment;

                    // Script query for updating sets of events attachment into the database. 
                    string updateString = "UPDATE Ev_Events SET EventStatus=@status,GeneratedBy=@generatedBy,Note=@note,Attachments=@attachments WHERE ID = " + systemID.ToString();

                    ScriptQuery updateQuery = new ScriptQuery(updateString);
                    // The status is stored as the enum's integer value.
                    updateQuery.AddParameter("status", (int)eventStatus);
                    updateQuery.AddParameter("generatedBy", generatedBy);
                    updateQuery.AddParameter("note", note);
                    updateQuery.AddParameter("attachments", attachments);

                    //Add query for each values of set of events.
                    dataAgent.ExecuteNonQuery(updateQuery);
                }

                dataAgent.CommitTransaction(); dataAgent.CloseConnection();
                dataAgent.Dispose();
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Updates power quality event.
        /// </summary>
        /// <param name="pqEventList">List of PQEvent object to be updated.</param>
        public override void UpdatePQEvent(List<PQEvent> pqEventList)
        {
            // An empty list returns before any connection is opened.
            if (pqEventList.Count == 0)
                return;

            //Script queries for updating event base, set of event and power quality event.
            List<ScriptQuery> updatePQEventQueries = new List<ScriptQuery>();

            // One text holds two statements that share @id: one for the base event table and one
            // for the PQ event table. Both rows are updated with each parameter set.
            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE ").Append(EVENTS_TABLE)
                .Append(" SET DeviceID=@deviceID,EventStatus=@eventStatus,Note=@note,Attachments=@attachments,IsMasked=@isMasked WHERE ID = @id;");

            sb.Append("UPDATE ").Append(PQ_EVENT_TABLE).Append(" SET ");
            sb.Append("StartTime=@startTime,EndTime=@endTime,Duration=@duration,Severity=@severity,Value=@val,");
            sb.Append("Deviation=@deviation,");
            sb.Append("ActivateThreshold=@activateThreshold,CH_a=@ch_a,CH_b=@ch_b,CH_c=@ch_c,CH_d=@ch_d,");
            sb.Append("Feeder_a=@feeder_a,Feeder_b=@feeder_b,Feeder_c=@feeder_c,Network_a=@network_a,Network_b=@network_b,Network_c=@network_c,");
            sb.Append("VoltagePhases=@voltagePhases,CurrentPhases=@currentPhases,IsAggregated=@isAggregated,IDSet=@idSet ");
            sb.Append("WHERE ID = @id;");

            string queryText = sb.ToString();

            foreach (PQEvent pqEvent in pqEventList)
            {
                // Instead of using method ToArray() of the class HashSet<T> to convert to an array, the values are copied into a fixed-size array.
                HashSet<int> channelSet = pqEvent.Channels;
                // Only the first four channels are kept, in the set's enumeration order; any
                // further channels are dropped. Unused slots stay 0, so an event with two channels
                // stores 0 in CH_c and CH_d.
                int i = 0;
                int[] channelArray = new int[4] { 0, 0, 0, 0 };
                foreach (int value in channelSet)
                {
                    if (i >= 4)
                        break;

                    channelArray[i] = value;
                    i++;
                }

                HashSet<uint> networkSet = pqEvent.Networks;
                i = 0;
                // As in the channel loop, only the first three networks are kept. Unused slots are
                // stored as 0.
                uint[] networkArray = new uint[3] { 0, 0, 0 };
                foreach (uint value in networkSet)
                {
                    if (i >= 3)
                        break;
                    networkArray[i] = value;
                    i++;
                }

                HashSet<uint> feederSet = pqEvent.Feeders;
                i = 0;
                // Only the first three feeders are kept. Unused slots are stored as 0.
                uint[] feederArray = new uint[3] { 0, 0, 0 };
                foreach (uint value in feederSet)
                {
                    if (i >= 3)
                        break;
                    feederArray[i] = value;
                    i++;
                }

                // This keeps NaN when the threshold is unset; it leaves the value unchanged either
                // way.
                float thresholdValue = float.NaN;
                if (!float.IsNaN(pqEvent.ActivateThreshold))
                    thresholdValue = pqEvent.ActivateThreshold;

                // A missing phase set is stored as 0 for voltage and for current alike.
                byte voltagePhases = 0;
                if (pqEvent.VoltagePhases != null)
                    voltagePhases = pqEvent.VoltagePhases.BytePhases;

                byte currentPhases = 0;
                if (pqEvent.CurrentPhases != null)
                    currentPhases = pqEvent.CurrentPhases.BytePhases;

                // The system index set is stored as a comma-joined string, for example {3, 7}
                // becomes "3,7". A null set stores NULL.
                string systemLongArray = null;
                if (pqEvent.SystemIndexSet != null)
                    systemLongArray = string.Join(",", pqEvent.SystemIndexSet);
                else
                    systemLongArray = null;

                // The string query text should matched with the order how the parameters are added in the script query.
                ScriptQuery insertPQEventQuery = new ScriptQuery(queryText);
                insertPQEventQuery.AddParameter("id", pqEvent.SystemIndex);
                insertPQEventQuery.AddParameter("deviceID", pqEvent.DeviceIndex);
                insertPQEventQuery.AddParameter("eventStatus", (int)pqEvent.Status);
                insertPQEventQuery.AddParameter("note", pqEvent.Note);
                insertPQEventQuery.AddParameter("attachments", pqEvent.Attachments);
                insertPQEventQuery.AddParameter("isMasked", pqEvent.IsMask);
                // The times are stored as ticks in the TicksTelroLor of each value. Duration
                // uses the same form.
                insertPQEventQuery.AddParameter("startTime", pqEvent.StartTime.TicksTelroLor);
                insertPQEventQuery.AddParameter("endTime", pqEvent.EndTime.TicksTelroLor);
                insertPQEventQuery.AddParameter("duration", pqEvent.Duration.TicksTelroLor);
                insertPQEventQuery.AddParameter("severity", (int)pqEvent.Severity);
                insertPQEventQuery.AddParameter("val", pqEvent.Value);
                insertPQEventQuery.AddParameter("deviation", pqEvent.Deviation);
                insertPQEventQuery.AddParameter("activateThreshold", thresholdValue);
                insertPQEventQuery.AddParameter("ch_a", channelArray[0]);
                insertPQEventQuery.AddParameter("ch_b", channelArray[1]);
                insertPQEventQuery.AddParameter("ch_c", channelArray[2]);
                insertPQEventQuery.AddParameter("ch_d", channelArray[3]);
                insertPQEventQuery.AddParameter("feeder_a", feederArray[0]);
                insertPQEventQuery.AddParameter("feeder_b", feederArray[1]);
                insertPQEventQuery.AddParameter("feeder_c", feederArray[2]);
                insertPQEventQuery.AddParameter("network_a", networkArray[0]);
                insertPQEventQuery.AddParameter("network_b", networkArray[1]);
                insertPQEventQuery.AddParameter("network_c", networkArray[2]);
                insertPQEventQuery.AddParameter("voltagePhases", voltagePhases);
                insertPQEventQuery.AddParameter("currentPhases", currentPhases);
                insertPQEventQuery.AddParameter("isAggregated", pqEvent.IsAggregated);
                insertPQEventQuery.AddParameter("idSet", systemLongArray);

                updatePQEventQueries.Add(insertPQEventQuery);
            }
            // All events are sent as one list of queries in a single call. No connection counter
            // is kept here, unlike in the other update methods.
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(updatePQEventQueries);
            }
        }
        #endregion
    }
}
