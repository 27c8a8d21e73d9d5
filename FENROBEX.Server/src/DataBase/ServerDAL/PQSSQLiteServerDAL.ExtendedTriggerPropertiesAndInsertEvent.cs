/*
 * Persists Quartz scheduler trigger data and application events to a SQLite database for the
 * server data-access layer. Each scheduler method builds a ScriptQuery or SelectQuery from a
 * StdAdoConstants statement or a caller-supplied one. It then binds named parameters from the
 * trigger key or trigger properties and runs the query on a new SQLiteDataAgent created from
 * ConnectionString, so calls share no connection or transaction. Methods that read open the
 * connection explicitly and close it in a finally block, and the Load methods throw
 * InvalidOperationException when no row matches. InsertEvent writes a base Ev_Events row and a
 * subtype row in one transaction, links them through last_insert_rowid(), and returns the new id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.PQZxml;
using Quartz;
using Quartz.Impl.AdoJobStore;
using Quartz.Spi;
using Quartz.Util;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class PQSSQLiteServerDAL :FENROBEXServerDAL
    {
        #region Delegate Serialization Methods
        /// <summary>
        /// Removes the fired-trigger row whose entry id is bound to triggerEntryId.
        /// ReplaceTablePrefix turns the shared Quartz statement into one that names this database's
        /// tables. Returns the affected row count from ExecuteNonQuery, which is 0 when no row
        /// matched.
        /// </summary>
        public override int DeleteFiredTrigger(string entryId)
        {
            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlDeleteFiredTrigger));
            query.AddParameter("triggerEntryId", entryId);

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Deletes the blob-trigger row that matches the key's name and group. The using block
        /// disposes the agent as soon as the count is returned.
        /// </summary>
        public override int DeleteBlobTrigger(TriggerKey triggerKey)
        {
            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlDeleteBlobTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// This overload has no instance name, so the statement takes no parameters and runs as is;
        /// it returns how many rows it removed.
        /// </summary>
        public override int DeleteFiredTriggers()
        {
            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlDeleteFiredTriggers));
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Removes the scheduler-state row for instanceName and returns the affected row count.
        /// </summary>
        public override int DeleteSchedulerState(string instanceName)
        {
            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlDeleteSchedulerState));
            query.AddParameter("instanceName", instanceName);

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Deletes the fired-trigger rows recorded for one scheduler instance, which is bound
        /// through instanceName.
        /// </summary>
        public override int DeleteFiredTriggers(string instanceName)
        {
            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlDeleteInstancesFiredTriggers));
            query.AddParameter("instanceName", instanceName);

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Runs the misfire statement with ts as nextFireTime and state1 as the state. It adds keys
        /// to resultList until the list holds count entries, and returns true only if another row
        /// was still waiting beyond that limit.
        /// </summary>
        public override bool HasMisfiredTriggersInState(ConnectionAndTransactionHolder conn, string state1, DateTimeOffset ts, int count, IList<TriggerKey> resultList)
        {
            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlSelectHasMisfiredTriggersInState));
            query.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            query.AddParameter("state1", state1);
            // The agent is not in a using block; the connection opened here is closed in the
            // finally below, on return and on exceptions.
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    bool hasReachedLimit = false;
                    // Read() is evaluated before the flag, so once the flag is set the loop
                    // consumes one more row and then stops.
                    while (reader.Read() && (hasReachedLimit == false))
                    {
                        // The limit is compared with the list's total size, including any entries
                        // it already held. Example: count 2, an empty list and three matching
                        // rows; rows one and two are added, the third sets hasReachedLimit, and
                        // the method returns true. With exactly two rows it returns false.
                        if (resultList.Count == count)
                        {
                            hasReachedLimit = true;
                        }
                        else
                        {
                            String triggerName = reader.GetString("TRIGGER_NAME");
                            String triggerGroup = reader.GetString("TRIGGER_GROUP");

                            resultList.Add(new TriggerKey(triggerName, triggerGroup));
                        }
                    }

                    return hasReachedLimit;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Stores the cron-specific columns for a trigger. The cast throws InvalidCastException for
        /// a trigger that is not an ICronTrigger. The time zone is saved by its Id so that
        /// LoadExtendedCronTriggerProperties can look it up again.
        /// </summary>
        public override int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            ICronTrigger cronTrigger = (ICronTrigger)trigger;

            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlInsertCronTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerCronExpression", cronTrigger.CronExpressionString);
            query.AddParameter("triggerTimeZone", cronTrigger.TimeZone.Id);

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        public override int UpdateExtendedCronTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            ICronTrigger cronTrigger = (ICronTrigger)trigger;
            // Binds the new expression and time zone, and uses the key to select the row. Returns
            // the affected row count, which is 0 if the trigger has no cron row.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateCronTrigger));
            
            query.AddParameter("triggerCronExpression", cronTrigger.CronExpressionString);
            query.AddParameter("timeZoneId", cronTrigger.TimeZone.Id);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rebuilds a CronScheduleBuilder from the stored expression and time zone id. Returning
        /// from inside the try still runs the finally, so the connection gets closed. If no row
        /// matches, control leaves the try and reaches the InvalidOperationException below.
        /// </summary>
        public override TriggerPropertyBundle LoadExtendedCronTriggerProperties(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectCronTriggers));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        String cronExpression = reader.GetString("CRON_EXPRESSION");
                        String timeZoneId = reader.GetString("TIME_ZONE_ID");

                        CronScheduleBuilder cb = CronScheduleBuilder.CronSchedule(cronExpression);
                        if(timeZoneId != null)
                        {
                            // FindSystemTimeZoneById throws TimeZoneNotFoundException when the
                            // stored id is not known on this machine.
                            cb.InTimeZone(TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
                        }
                        // Cron triggers carry no extra state properties, so both state arrays are
                        // null.
                        return new TriggerPropertyBundle(cb, null, null);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            // The message includes the key and the statement after prefix replacement.
            throw new InvalidOperationException("No record found for selection of Trigger with key: '" + triggerKey +
                    "' and statement: " + ReplaceTablePrefix(StdAdoConstants.SqlSelectCronTriggers));
        }

        /// <summary>
        /// Removes the cron row for the key and returns the affected row count.
        /// </summary>
        public override int DeleteExtendedCronTriggerProperties(TriggerKey triggerKey)
        {
            ScriptQuery query = new ScriptQuery(base.ReplaceTablePrefix(StdAdoConstants.SqlDeleteCronTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Writes the simple-trigger row: the repeat count, the repeat interval converted by
        /// GetDbTimeSpanValue, and the number of times the trigger has fired so far. The cast
        /// requires an ISimpleTrigger.
        /// </summary>
        public override int InsertExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {

            ISimpleTrigger simpleTrigger = (ISimpleTrigger)trigger;

            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertSimpleTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerRepeatCount", simpleTrigger.RepeatCount);
            query.AddParameter("triggerRepeatInterval", GetDbTimeSpanValue(simpleTrigger.RepeatInterval));
            query.AddParameter("triggerTimesTriggered", simpleTrigger.TimesTriggered);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        public override int UpdateExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            ISimpleTrigger simpleTrigger = (ISimpleTrigger)trigger;
            // Binds the same values as the insert, with the key last to pick the row. The interval
            // uses the same GetDbTimeSpanValue conversion, so LoadExtendedTriggerProperties can
            // read it back.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateSimpleTrigger));
            query.AddParameter("triggerRepeatCount", simpleTrigger.RepeatCount);
            query.AddParameter("triggerRepeatInterval", GetDbTimeSpanValue(simpleTrigger.RepeatInterval));
            query.AddParameter("triggerTimesTriggered", simpleTrigger.TimesTriggered);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Loads the simple-trigger row for the key into a SimpleScheduleBuilder plus state values.
        /// Here the not-found exception is thrown inside the try, so it passes through the catch
        /// and the finally before it reaches the caller.
        /// </summary>
        public override TriggerPropertyBundle LoadExtendedTriggerProperties(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSimpleTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        int repeatCount = reader.GetInt32("REPEAT_COUNT");
                        // When GetTimeSpanFromDbValue returns null for REPEAT_INTERVAL, the
                        // interval becomes TimeSpan.Zero.
                        TimeSpan repeatInterval = GetTimeSpanFromDbValue(reader["REPEAT_INTERVAL"]) ?? TimeSpan.Zero;
                        int timesTriggered = reader.GetInt32("TIMES_TRIGGERED");

                        SimpleScheduleBuilder sb = SimpleScheduleBuilder.Create()
                                .WithRepeatCount(repeatCount)
                                .WithInterval(repeatInterval);

                        // timesTriggered is not part of the schedule builder, so it travels as a
                        // named state property. Its value sits at the same index in the parallel
                        // values array.
                        String[] statePropertyNames = { "timesTriggered" };
                        Object[] statePropertyValues = { timesTriggered };

                        return new TriggerPropertyBundle(sb, statePropertyNames, statePropertyValues);
                    }
                }

                throw new InvalidOperationException("No record found for selection of Trigger with key: '" + triggerKey +
                                                    "' and statement: " + ReplaceTablePrefix(StdAdoConstants.SqlSelectSimpleTrigger));
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Removes the simple-trigger row for the key and returns the affected row count.
        /// </summary>
        public override int DeleteExtendedTriggerProperties(TriggerKey triggerKey)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteSimpleTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Generic variant for triggers whose extra data fits SimplePropertiesTriggerProperties:
        /// three strings, two ints, two longs, two decimals and two booleans. Each is bound under a
        /// fixed name that the supplied query must use. The query text is used as given, without
        /// ReplaceTablePrefix, so it must already name the real tables.
        /// </summary>
        public override int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state,
            IJobDetail jobDetail, string query, SimplePropertiesTriggerProperties properties)
        {
            ScriptQuery sqliteQuery = new ScriptQuery(query);
            sqliteQuery.AddParameter("triggerName", trigger.Key.Name);
            sqliteQuery.AddParameter("triggerGroup", trigger.Key.Group);
            // Into string
            sqliteQuery.AddParameter("string1", properties.String1);
            sqliteQuery.AddParameter("string2", properties.String2);
            sqliteQuery.AddParameter("string3", properties.String3);
            // Into int
            sqliteQuery.AddParameter("int1", properties.Int1);
            sqliteQuery.AddParameter("int2", properties.Int2);
            // Into long
            sqliteQuery.AddParameter("long1", properties.Long1);
            sqliteQuery.AddParameter("long2", properties.Long2);

            // Decimal and boolean values are bound directly, with no conversion helper in between.
            sqliteQuery.AddParameter("decimal1", properties.Decimal1);
            sqliteQuery.AddParameter("decimal2", properties.Decimal2);

            sqliteQuery.AddParameter("boolean1", properties.Boolean1);
            sqliteQuery.AddParameter("boolean2", properties.Boolean2);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(sqliteQuery);
            }
        }

        public override int UpdateExtendedTriggerProperties(IOperableTrigger trigger, string state,
                                                     IJobDetail jobDetail, string query, SimplePropertiesTriggerProperties properties)
        {
            // Unlike the insert, the supplied statement goes through ReplaceTablePrefix here. The
            // property values are bound first and the key last.
            ScriptQuery sqliteQuery = new ScriptQuery(ReplaceTablePrefix(query));
            // Into string
            sqliteQuery.AddParameter("string1", properties.String1);
            sqliteQuery.AddParameter("string2", properties.String2);
            sqliteQuery.AddParameter("string3", properties.String3);
            // Into int
            sqliteQuery.AddParameter("int1", properties.Int1);
            sqliteQuery.AddParameter("int2", properties.Int2);
            // Into long
            sqliteQuery.AddParameter("long1", properties.Long1);
            sqliteQuery.AddParameter("long2", properties.Long2);

            sqliteQuery.AddParameter("decimal1", properties.Decimal1);
            sqliteQuery.AddParameter("decimal2", properties.Decimal2);

            sqliteQuery.AddParameter("boolean1", properties.Boolean1);
            sqliteQuery.AddParameter("boolean2", properties.Boolean2);
            sqliteQuery.AddParameter("triggerName", trigger.Key.Name);
            sqliteQuery.AddParameter("triggerGroup", trigger.Key.Group);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(sqliteQuery);
            }
        }

        /// <summary>
        /// Reads one row from the supplied query, used without ReplaceTablePrefix, into a new
        /// SimplePropertiesTriggerProperties by fixed column names. If no row is found, the method
        /// throws InvalidOperationException after the finally has closed the connection.
        /// </summary>
        public override SimplePropertiesTriggerProperties LoadExtendedTriggerProperties(TriggerKey triggerKey, string query)
        {
            // These are the column names the supplied query must return; each maps to one property
            // of the result.
            string string1 = "STR_PROP_1";
            string string2 = "STR_PROP_2";
            string string3 = "STR_PROP_3";
            string int1 = "INT_PROP_1";
            string int2 = "INT_PROP_2";
            string long1 = "LONG_PROP_1";
            string long2 = "LONG_PROP_2";
            string dec1 = "DEC_PROP_1";
            string dec2 = "DEC_PROP_2";
            string bool1 = "BOOL_PROP_1";
            string bool2 = "BOOL_PROP_2";

            SimplePropertiesTriggerProperties simpleProps = new SimplePropertiesTriggerProperties();
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            SelectQuery sqliteQery = new SelectQuery(query);
            sqliteQery.AddParameter("triggerName", triggerKey.Name);
            sqliteQery.AddParameter("triggerGroup", triggerKey.Group);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(sqliteQery))
                {
                    if (reader.Read())
                    {
                        simpleProps.String1 = reader.GetString(string1);
                        simpleProps.String2 = reader.GetString(string2);
                        simpleProps.String3 = reader.GetString(string3);
                        simpleProps.Int1 = reader.GetInt32(int1);
                        simpleProps.Int2 = reader.GetInt32(int2);
                        // The longs are read through GetOrdinal and the positional GetInt64 of
                        // IDataReader. Strings, ints and decimals use name-based overloads
                        // instead.
                        simpleProps.Long1 = reader.GetInt64(reader.GetOrdinal(long1));
                        simpleProps.Long2 = reader.GetInt64(reader.GetOrdinal(long2));
                        simpleProps.Decimal1 = reader.GetDecimal(dec1);
                        simpleProps.Decimal2 = reader.GetDecimal(dec2);
                        // Booleans are passed to GetBooleanFromDbValue as the raw column object
                        // rather than read with a typed getter.
                        simpleProps.Boolean1 = GetBooleanFromDbValue(reader[bool1]);
                        simpleProps.Boolean2 = GetBooleanFromDbValue(reader[bool2]);
                        return simpleProps;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            throw new InvalidOperationException("No record found for selection of Trigger with key: '" + triggerKey + "' and statement: " +
                                                ReplaceTablePrefix(StdAdoConstants.SqlSelectSimpleTrigger));
        }

        /// <summary>
        /// Deletes the generic-property row for the key, running the supplied statement after
        /// ReplaceTablePrefix.
        /// </summary>
        public override int DeleteExtendedTriggerProperties(TriggerKey triggerKey, string query)
        {
            ScriptQuery sqliteQuery = new ScriptQuery(ReplaceTablePrefix(query));
            sqliteQuery.AddParameter("triggerName", triggerKey.Name);
            sqliteQuery.AddParameter("triggerGroup", triggerKey.Group);
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(sqliteQuery);
            }
        }


        /// <summary>
        /// Appends a LIMIT clause to the next-trigger statement; for example, maxCount 5 gives the
        /// statement followed by " LIMIT 5". The constant is returned without ReplaceTablePrefix.
        /// </summary>
        protected String GetSelectNextTriggerToAcquireSql(int maxCount)
        {
            return StdAdoConstants.SqlSelectNextTriggerToAcquire + " LIMIT " + maxCount;
        }
        #endregion
        /// <summary>
        /// Deletes every row of Conf_Configurations; the affected count from ExecuteNonQuery is
        /// discarded.
        /// </summary>
        public override void RemoveAllConfigurations()
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM Conf_Configurations;".ToString());
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts an event as a base Ev_Events row plus a subtype row and returns the new row id.
        /// A null event throws before any SQL is built.
        /// </summary>
        public override long InsertEvent(EventBase eventBase, bool insertAdditionalData)
        {
            if (eventBase == null)
            {
                throw new Exception("Event must not be NULL");
            }

            string additionalData = null;
            SystemEvent systemEvent = null;
            PQEvent pqEvent = null;

            string queryString;
            ScriptQuery query;
            List<ScriptQuery> scriptsToRun = new List<ScriptQuery>();

            // DeviceIndex and the numeric Class are concatenated into the SQL text. Status,
            // generator, note and attachments are passed as parameters.
            queryString = "INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments)" +
                          " VALUES (" + eventBase.DeviceIndex + "," + (int)eventBase.Class + ",@status,@generateBy,@note,@attachment)";
            query = new ScriptQuery(queryString);
            query.AddParameter("status", (int)eventBase.Status);
            query.AddParameter("generateBy", eventBase.GeneratedBy);
            query.AddParameter("note", eventBase.Note);
            query.AddParameter("attachment", eventBase.Attachments);

            scriptsToRun.Add(query);

            // Reads back the id of the row just inserted; ExecuteReaderInMiddle below reads its
            // result set.
            queryString = "SELECT last_insert_rowid()";
            query = new ScriptQuery(queryString);
            scriptsToRun.Add(query);

            // A SystemEvent gets XML additional data only when insertAdditionalData is true;
            // otherwise @additionalData is bound to null.
            if (eventBase is SystemEvent)
            {
                systemEvent = eventBase as SystemEvent;

                if (insertAdditionalData)
                {
                    additionalData = PQZxmlWriter.WriteEventAdditionalData(systemEvent, false, null);
                }

                // There is no column list, so the values must follow the column order of
                // Ev_SystemEvents: id, start time, severity, additional data. last_insert_rowid()
                // still refers to the Ev_Events row because the select in between inserts nothing.
                queryString = "INSERT INTO Ev_SystemEvents " +
                              "VALUES (last_insert_rowid(), " + systemEvent.StartTime.TicksTelroLor + ", "
                              + systemEvent.Severity + ", @additionalData)";
            }
            else if (eventBase is PQEvent)
            {
                // The channel, network and feeder sets are copied into fixed arrays of 4, 3 and 3
                // slots, in the sets' enumeration order. Unused slots stay 0. A set with more
                // entries than slots makes the indexing throw IndexOutOfRangeException.
                pqEvent = eventBase as PQEvent;

                HashSet<int> hsDevices = pqEvent.Channels;
                int[] channels = new int[4];
                int i = 0;

                // additionalData is taken from the event here, whatever the value of
                // insertAdditionalData.
                additionalData = pqEvent.AdditionalData;

                foreach (int channel in hsDevices)
                {
                    channels[i] = channel;
                    i++;
                }

                HashSet<uint> hsFeeders2 = pqEvent.Networks;
                uint[] networks = new uint[3];
                i = 0;
                foreach (uint network in hsFeeders2)
                {
                    networks[i] = network;
                    i++;
                }

                HashSet<uint> hsFeeders1 = pqEvent.Feeders;
                uint[] feeders = new uint[3];
                i = 0;
                foreach (uint network in hsFeeders1)
                {
                    feeders[i] = network;
                    i++;
                }

                if (insertAdditionalData)
                {
                    additionalData = pqEvent.AdditionalData;
                }

                // Value and Deviation are formatted with the invariant culture, so 230.5 is
                // written with a dot and not with a comma that would split the VALUES list. A NaN
                // deviation is written as SQL null.
                queryString = "INSERT INTO Ev_PQEvents" +
                              "(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, " +
                              "Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data) " +
                              "VALUES (last_insert_rowid(), " + pqEvent.StartTime.TicksTelroLor + ", " + pqEvent.EndTime.TicksTelroLor + ", " + pqEvent.Duration.TicksTelroLor + ", " +
                              "" + pqEvent.ConfigurationID + ", " + pqEvent.UserTag + ", " + pqEvent.Severity + ", " +
                              "" + pqEvent.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + (float.IsNaN(pqEvent.Deviation) ? "null" : pqEvent.Deviation.ToString(System.Globalization.CultureInfo.InvariantCulture)) + ", " + channels[0] + ", " + channels[1] + ", " + channels[2] + ", " + channels[3] + ", " +
                              "" + feeders[0] + ", " + feeders[1] + ", " + feeders[2] + ", " + networks[0] + ", " + networks[1] + ", " + networks[2] + ", " +
                              "" + pqEvent.VoltagePhases.BytePhases + ", " +
                              "@additionalData); ";
            }

            // For an event that is neither a SystemEvent nor a PQEvent, queryString still holds
            // the last_insert_rowid select. That select is then added a second time and no subtype
            // row is written.
            query = new ScriptQuery(queryString);

            query.AddParameter("additionalData", additionalData);

            scriptsToRun.Add(query);

            // long.MinValue is returned only if no result row is read.
            long insertEventId = long.MinValue;
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // All scripts run on one connection inside one transaction. This keeps the base
                // row and subtype row together and keeps last_insert_rowid() tied to this
                // connection's insert.
                dataAgent.BeginTransaction();
                using (DbDataReader eventIdSet = dataAgent.ExecuteReaderInMiddle(scriptsToRun))
                {
                    // Each row read overwrites insertEventId, so the method returns the last
                    // column-0 value read.
                    while (eventIdSet.Read())
                    {
                        insertEventId = eventIdSet.GetInt64(0);
                    }
                }
                // The commit runs only after the reader is disposed; an exception thrown earlier
                // skips it.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }
            return insertEventId;
        }
    }
}
