/*
 * Persists Quartz scheduler trigger data and application events to SQL Server. Most trigger
 * methods take a statement from Quartz's StdAdoConstants, resolve its table prefix with
 * ReplaceTablePrefix, bind named parameters and run it on a new SqlDataAgent built from
 * ConnectionString, so each call gets its own connection. Writes return the affected row count
 * from ExecuteNonQuery. Reads open the connection explicitly and close it in a finally block, and
 * they throw InvalidOperationException when no row matches. InsertEvent sends one SQL batch that
 * inserts the base event row, captures its identity, inserts the subtype row under that id and
 * returns the id.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using System.Data;
using System.Data.Common;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Data.Events;
using FENROBEX.PQZxml;
using Quartz.Impl.AdoJobStore;
using Quartz;
using Quartz.Spi;
using Quartz.Util;
using FENROBEX.Data.Common.Mapping;

//ReSharper disable All

#pragma warning disable 618, 612, 169
namespace FENROBEX.ServerDAL
{
    /// <summary>
    /// This is the SqlServer implementation of the DAL 
    /// </summary>
    public partial class PQSSQLServerDAL : FENROBEXServerDAL
    {

        #region Quartz Database functions 

        /// <summary>
        /// Deletes the fired-trigger rows recorded for the given scheduler instance name and
        /// returns how many rows were removed.
        /// </summary>
        public override int DeleteFiredTriggers(string instanceName)
        {
            // ReplaceTablePrefix puts the configured table-name prefix into Quartz's statement
            // template before the text is run.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlDeleteInstancesFiredTriggers));
            query.AddParameter("instanceName", instanceName);
            // The using block disposes the agent and its connection even when ExecuteNonQuery
            // throws.
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Removes the scheduler-state row for the given instance name, following the same pattern
        /// as DeleteFiredTriggers. It returns the number of affected rows.
        /// </summary>
        public override int DeleteSchedulerState(string instanceName)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlDeleteSchedulerState));
            query.AddParameter("instanceName", instanceName);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Appends the keys of matching misfired triggers in state1 to resultList and returns true
        /// only when the list already holds count keys and at least one more row remains. Example
        /// with count 2 and three rows: rows one and two are added, row three is read, Count equals
        /// 2, and the method returns true. With exactly two rows it returns false. Count includes
        /// any keys already in the list. With count 0, any row makes it return true without adding
        /// a key.
        /// </summary>
        public override bool HasMisfiredTriggersInState(ConnectionAndTransactionHolder conn, string state1,
            DateTimeOffset ts, int count, IList<TriggerKey> resultList)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlSelectHasMisfiredTriggersInState));
            // GetDbDateTimeValue turns the offset into the value form stored in the database
            // before it is bound.
            query.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            query.AddParameter("state1", state1);
            // The agent is not in a using block, so the finally block below is what closes the
            // connection opened on the next line.
            SqlDataAgent da = new SqlDataAgent(ConnectionString);
            da.OpenConnection();
            try
            {
                using (IDataReader dr = da.ExecuteReader(query))
                {
                    bool hasReachedLimit = false;
                    // dr.Read() is evaluated before the limit check. The row that detects the
                    // limit is consumed but never added.
                    while (dr.Read() && (hasReachedLimit == false))
                    {
                        if (resultList.Count == count)
                        {
                            hasReachedLimit = true;
                        }
                        else
                        {
                            string triggerName = dr.GetString("TRIGGER_NAME");
                            string groupName = dr.GetString("TRIGGER_GROUP");
                            resultList.Add(new TriggerKey(triggerName, groupName));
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
                // Runs on success, when no row is found and after a rethrow, so the connection is
                // always closed.
                da.CloseConnection();
            }
        }
        /// <summary>
        /// Inserts the cron-specific row for a trigger. The cast throws InvalidCastException when
        /// the trigger is not an ICronTrigger.
        /// </summary>
        public override int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            var cronTrigger = (ICronTrigger) trigger;
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlInsertCronTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerCronExpression", cronTrigger.CronExpressionString);
            // The time zone is stored by its Id. LoadExtendedCronTriggerProperties resolves this
            // Id back with FindSystemTimeZoneById.
            query.AddParameter("triggerTimeZone", cronTrigger.TimeZone.Id);

            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rewrites the cron expression and time zone Id of the row matching the trigger's name and
        /// group. It returns the number of affected rows, which is 0 when no such row exists.
        /// </summary>
        public override int UpdateExtendedCronTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            var cronTrigger = (ICronTrigger) trigger;
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlUpdateCronTrigger));
            query.AddParameter("triggerCronExpression", cronTrigger.CronExpressionString);
            query.AddParameter("timeZoneId", cronTrigger.TimeZone.Id);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);

            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rebuilds a cron schedule builder from the stored expression and time zone of the first
        /// matching row. The bundle carries no extra state property names or values.
        /// </summary>
        public override TriggerPropertyBundle LoadExtendedCronTriggerProperties(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlSelectCronTriggers));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            SqlDataAgent da = new SqlDataAgent(ConnectionString);
            da.OpenConnection();
            try
            {
                using (IDataReader dr = da.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        string cronExpr = dr.GetString("CRON_EXPRESSION");
                        string tz = dr.GetString("TIME_ZONE_ID");
                        var cb = CronScheduleBuilder.CronSchedule(cronExpr);
                        // When the column yields null, no time zone is applied and the builder
                        // keeps its own default.
                        if (tz != null)
                        {
                            // FindSystemTimeZoneById throws when the stored Id is unknown on this
                            // machine, and the catch block below rethrows that exception.
                            cb.InTimeZone(TimeZoneInfo.FindSystemTimeZoneById(tz));
                        }
                        return new TriggerPropertyBundle(cb, null, null);
                    }
                }
                // Reached only when Read returns false. The reader has already been disposed by
                // its using block at this point.
                throw new InvalidOperationException("No record found for selection of Trigger with key: '" +
                                                    triggerKey + "' and statement: " +
                                                    ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlSelectCronTriggers));
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                da.CloseConnection();
            }
        }

        /// <summary>
        /// Deletes the cron row for the trigger key and returns the affected row count.
        /// </summary>
        public override int DeleteExtendedCronTriggerProperties(TriggerKey triggerKey)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlDeleteCronTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts the simple-trigger row with the repeat count, the repeat interval converted by
        /// GetDbTimeSpanValue and the times-triggered counter. The cast throws when the trigger is
        /// not an ISimpleTrigger.
        /// </summary>
        public override int InsertExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            var strigger = (ISimpleTrigger) trigger;
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlInsertSimpleTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerRepeatCount", strigger.RepeatCount);
            query.AddParameter("triggerRepeatInterval", GetDbTimeSpanValue(strigger.RepeatInterval));
            query.AddParameter("triggerTimesTriggered", strigger.TimesTriggered);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Updates the repeat settings and the fire counter of the simple-trigger row identified by
        /// name and group.
        /// </summary>
        public override int UpdateExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state,
            IJobDetail jobDetail)
        {
            var strigger = (ISimpleTrigger) trigger;
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlUpdateSimpleTrigger));
            query.AddParameter("triggerRepeatCount", strigger.RepeatCount);
            query.AddParameter("triggerRepeatInterval", GetDbTimeSpanValue(strigger.RepeatInterval));
            query.AddParameter("triggerTimesTriggered", strigger.TimesTriggered);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rebuilds a simple schedule builder from the first matching row. It also returns the
        /// stored times-triggered counter as a named state property, so the counter survives a
        /// reload.
        /// </summary>
        public override TriggerPropertyBundle LoadExtendedTriggerProperties(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlSelectSimpleTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            SqlDataAgent da = new SqlDataAgent(ConnectionString);
            da.OpenConnection();
            try
            {
                using (IDataReader dr = da.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        var repeatCount = dr.GetInt32("REPEAT_COUNT");
                        // GetTimeSpanFromDbValue returns a nullable value. A null result, such as
                        // a missing interval, becomes TimeSpan.Zero.
                        var repeatInterval = GetTimeSpanFromDbValue(dr["REPEAT_INTERVAL"]) ?? TimeSpan.Zero;
                        var timesTriggered = dr.GetInt32("TIMES_TRIGGERED");

                        var sb = SimpleScheduleBuilder.Create().WithRepeatCount(repeatCount).WithInterval(repeatInterval);
                        // The name and value arrays are parallel. Index 0 pairs the property name
                        // timesTriggered with the value read above.
                        return new TriggerPropertyBundle(sb, new[] { "timesTriggered" }, new object[] { timesTriggered });
                    }
                }
                throw new InvalidOperationException("No record found for selection of Trigger with key: '" +
                                                    triggerKey + "' and statement: " +
                                                    ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlSelectSimpleTrigger));
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                da.CloseConnection();
            }
        }

        /// <summary>
        /// Deletes the simple-trigger row for the key and returns the affected row count.
        /// </summary>
        public override int DeleteExtendedTriggerProperties(TriggerKey triggerKey)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlDeleteSimpleTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts a row of generic string, int, long, decimal and bool properties. Unlike the
        /// update and delete overloads, the query text is used as given and is not passed through
        /// ReplaceTablePrefix, so the caller must supply resolved table names.
        /// </summary>
        public override int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail,
           string query, SimplePropertiesTriggerProperties properties)
        {
            ScriptQuery tQuery = new ScriptQuery(query);
            tQuery.AddParameter("triggerName", trigger.Key.Name);
            tQuery.AddParameter("triggerGroup", trigger.Key.Group);
            tQuery.AddParameter("string1", properties.String1);
            tQuery.AddParameter("string2", properties.String2);
            tQuery.AddParameter("string3", properties.String3);
            tQuery.AddParameter("int1", properties.Int1);
            tQuery.AddParameter("int2", properties.Int2);
            tQuery.AddParameter("long1", properties.Long1);
            tQuery.AddParameter("long2", properties.Long2);
            tQuery.AddParameter("decimal1", properties.Decimal1);
            tQuery.AddParameter("decimal2", properties.Decimal2);
            tQuery.AddParameter("boolean1", properties.Boolean1);
            tQuery.AddParameter("boolean2", properties.Boolean2);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(tQuery);
            }
        }

        /// <summary>
        /// Updates the eleven generic property values of the row matching the trigger's name and
        /// group, after resolving the table prefix in the supplied statement.
        /// </summary>
        public override int UpdateExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail, string query, SimplePropertiesTriggerProperties properties)
        {
            ScriptQuery tQuery = new ScriptQuery(ReplaceTablePrefix(query));
            tQuery.AddParameter("string1", properties.String1);
            tQuery.AddParameter("string2", properties.String2);
            tQuery.AddParameter("string3", properties.String3);
            tQuery.AddParameter("int1", properties.Int1);
            tQuery.AddParameter("int2", properties.Int2);
            tQuery.AddParameter("long1", properties.Long1);
            tQuery.AddParameter("long2", properties.Long2);
            tQuery.AddParameter("decimal1", properties.Decimal1);
            tQuery.AddParameter("decimal2", properties.Decimal2);
            tQuery.AddParameter("boolean1", properties.Boolean1);
            tQuery.AddParameter("boolean2", properties.Boolean2);
            tQuery.AddParameter("triggerName", trigger.Key.Name);
            tQuery.AddParameter("triggerGroup", trigger.Key.Group);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(tQuery);
            }
        }

        /// <summary>
        /// Supplies the fixed column names STR_PROP_1 through BOOL_PROP_2 to the private overload,
        /// which reads them from the caller's query.
        /// </summary>
        public override SimplePropertiesTriggerProperties LoadExtendedTriggerProperties(TriggerKey triggerKey,
             string query)
        {
            return LoadExtendedTriggerProperties(triggerKey, query, "STR_PROP_1", "STR_PROP_2", "STR_PROP_3", "INT_PROP_1", "INT_PROP_2", "LONG_PROP_1", "LONG_PROP_2", "DEC_PROP_1", "DEC_PROP_2", "BOOL_PROP_1", "BOOL_PROP_2");
        }

        /// <summary>
        /// Reads one row of generic trigger properties, taking each column by the name passed in,
        /// and fills a new SimplePropertiesTriggerProperties. The query is used as given and is not
        /// passed through ReplaceTablePrefix.
        /// </summary>
        private SimplePropertiesTriggerProperties LoadExtendedTriggerProperties(TriggerKey triggerKey,
             string query, string str1,
            string str2, string str3, string int1, string int2, string long1, string long2, string dec1, string dec2,
            string bool1, string bool2)
        {
            SimplePropertiesTriggerProperties retValue = new SimplePropertiesTriggerProperties();
            SqlDataAgent da = new SqlDataAgent(ConnectionString);
            SelectQuery tQuery = new SelectQuery(query);
            tQuery.AddParameter("triggerName", triggerKey.Name);
            tQuery.AddParameter("triggerGroup", triggerKey.Group);
            da.OpenConnection();
            try
            {
                using (IDataReader dr = da.ExecuteReader(tQuery))
                {
                    if (dr.Read())
                    {
                        retValue.String1 = dr.GetString(str1);
                        retValue.String2 = dr.GetString(str2);
                        retValue.String3 = dr.GetString(str3);
                        retValue.Int1 = dr.GetInt32(int1);
                        retValue.Int2 = dr.GetInt32(int2);
                        // The long columns are read by ordinal, so each name is resolved with
                        // GetOrdinal first.
                        retValue.Long1 = dr.GetInt64(dr.GetOrdinal(long1));
                        retValue.Long2 = dr.GetInt64(dr.GetOrdinal(long2));
                        retValue.Decimal1 = dr.GetDecimal(dec1);
                        retValue.Decimal2 = dr.GetDecimal(dec2);
                        // The boolean columns are read as raw values and converted by
                        // GetBooleanFromDbValue rather than by a typed getter.
                        retValue.Boolean1 = GetBooleanFromDbValue(dr[bool1]);
                        retValue.Boolean2 = GetBooleanFromDbValue(dr[bool2]);
                        return retValue;
                    }
                }
                // Thrown when no row matches the key. Like the other reads, the exception passes
                // through the catch block and the connection is then closed.
                throw new InvalidOperationException("No record found for selection of Trigger with key: '" +
                                                    triggerKey + "' and statement: " +
                                                    ReplaceTablePrefix(Quartz.Impl.AdoJobStore.StdAdoConstants.SqlSelectSimpleTrigger));
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                da.CloseConnection();
            }

        }

        /// <summary>
        /// Deletes the generic-property row for the key, after resolving the table prefix in the
        /// supplied statement.
        /// </summary>
        public override int DeleteExtendedTriggerProperties(TriggerKey triggerKey, string query)
        {
            ScriptQuery tQuery =
                new ScriptQuery(ReplaceTablePrefix(query));
            tQuery.AddParameter("triggerName", triggerKey.Name);
            tQuery.AddParameter("triggerGroup", triggerKey.Group);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                return da.ExecuteNonQuery(tQuery);
            }
        }



        #endregion


        /// <summary>
        /// This function builds the query to select the next triggers depending on the batchSize value
        /// </summary>
        /// <param name="maxCount">Number of Row returned</param>
        /// <returns></returns>
        protected string GetSelectNextTriggerToAcquireSql(int maxCount)
        {
            // The first six characters are assumed to be the SELECT keyword. They are replaced by
            // "SELECT TOP n ", so the row limit applies to the whole query. Example: with maxCount
            // 5, "SELECT A FROM B" becomes "SELECT TOP 5  A FROM B", where the doubled space is
            // harmless. The table prefix is not resolved here.
            string retValue = Quartz.Impl.AdoJobStore.StdAdoConstants.SqlSelectNextTriggerToAcquire;
            retValue = "SELECT TOP " + maxCount + " " + retValue.Substring(6);
            return retValue;
        }

        #region PQScontrolPanel 
        /// <summary>
        /// Remove the complete Configuration's table
        /// </summary>
        public override void RemoveAllConfigurations()
        {
            // Deletes every row of Conf_Configurations without a filter and does not report how
            // many rows were removed.
            ScriptQuery Query = new ScriptQuery("DELETE FROM Conf_Configurations;".ToString());

            using (SqlDataAgent DA = new SqlDataAgent(ConnectionString))
            {
                DA.ExecuteNonQuery(Query);
            }

        }

        #endregion

        #region Event
        /// <summary>
        /// Inserts an event and returns its new identity. Every call writes an Ev_Events row. A
        /// SystemEvent or PQEvent also gets a subtype row keyed by the same id. For any other
        /// EventBase subtype, only the base row is written.
        /// </summary>
        public override long InsertEvent(EventBase eventBase, bool insertAdditionalData)
        {
            //ALWAYS insert EventBase

        if (eventBase == null)
            {
                // A null event is rejected before any SQL is built.
                throw new Exception("Event must not be NULL");
            }



            //============================= use sql ScriptQuery to insert the Event into the database to insert the EventBase
            System.Text.StringBuilder QueryBuilder = new System.Text.StringBuilder();

            SystemEvent SEvent = null;
            PQEvent PQ_Event = null;
            string EventAdditionalData = null;



            // @ID lives only inside this batch. It carries the new Ev_Events identity to the
            // subtype insert and to the final SELECT.
            QueryBuilder.Append("DECLARE @ID bigint;");

            QueryBuilder.Append("INSERT INTO Ev_Events (DeviceID,Class,EventStatus,GeneratedBy,Note,Attachments,IsMasked) VALUES (@index,@class,@status,@generateBy,@note,@attachment,@filtered)");

            // SCOPE_IDENTITY returns the identity created in this batch's scope, so an identity
            // generated by a trigger on Ev_Events would not replace it.
            QueryBuilder.Append("SET @ID = SCOPE_IDENTITY();");

            // Parameters are bound first, and the SQL text is attached at the end with
            // InsertQuery, once the branch below has decided which statements the batch holds.
            ScriptQuery query = new ScriptQuery();

            query.AddParameter("index", eventBase.DeviceIndex);
            query.AddParameter("class", (int)eventBase.Class);
            query.AddParameter("status", (int)eventBase.Status);
            query.AddParameter("generateBy", eventBase.GeneratedBy);
            query.AddParameter("note", eventBase.Note);
            query.AddParameter("attachment", eventBase.Attachments);
            query.AddParameter("filtered", eventBase.IsMask);

            //============ Insert additional data into the database
            if (eventBase is SystemEvent)
            {
                SEvent = eventBase as SystemEvent;

                // When insertAdditionalData is false, the additional data is never serialized and
                // the column receives null.
                if (insertAdditionalData)
                {
                    EventAdditionalData = FENROBEX.PQZxml.PQZxmlWriter.WriteEventAdditionalData(SEvent, false, (ProtocolMapping)null);
                }

                // This INSERT has no column list, so the values must match the table's column
                // order: the id, the start time, the severity and then the additional data.
                QueryBuilder.Append("INSERT INTO Ev_SystemEvents VALUES (@ID, @startTime, @severity, @additionalData)");
                // The start time is stored as the TicksTelroLor value of the event's StartTime
                // rather than as a date type.
                query.AddParameter("startTime", SEvent.StartTime.TicksTelroLor);
                query.AddParameter("severity", (int)SEvent.Severity);
                query.AddParameter("additionalData", EventAdditionalData);

            }
            else if (eventBase is PQEvent)
            {
                PQ_Event = eventBase as PQEvent;

                // Only the first four channels are kept, missing slots stay 0 and extra channels
                // are ignored. Example: Channels {3, 7} gives ch1=3, ch2=7, ch3=0 and ch4=0.
                int[] channels = { 0, 0, 0, 0 };
                int j = 0;

                foreach (var i in PQ_Event.Channels)
                {
                    if (j < 4)
                    {
                        channels[j] = i;
                        j++;
                    }
                    else
                    {
                        break;
                    }
                }

                // Networks are limited to three slots in the same way, with 0 in any unused slot.
                uint[] networks = { 0, 0, 0 };
                j = 0;

                foreach (var i in PQ_Event.Networks)
                {
                    if (j < 3)
                    {
                        networks[j] = i;
                        j++;
                    }
                    else
                    {
                        break;
                    }
                }

                // Feeders are likewise capped at three, and any unfilled slot stays 0.
                uint[] feeders = { 0, 0, 0 };
                j = 0;

                foreach (var i in PQ_Event.Feeders)
                {
                    if (j < 3)
                    {
                        feeders[j] = i;
                        j++;
                    }
                    else
                    {
                        break;
                    }
                }

                // A NaN deviation is stored as a database null, and any other value is widened to
                // double.
                double? deviation = null;
                if (float.IsNaN(PQ_Event.Deviation) == false)
                    deviation = (double)PQ_Event.Deviation;

                // A missing VoltagePhases object is stored as phase mask 0.
                byte phases = 0;
                if (PQ_Event.VoltagePhases != null)
                    phases = PQ_Event.VoltagePhases.BytePhases;

                if (insertAdditionalData)
                {
                    EventAdditionalData = PQ_Event.AdditionalData;
                }

                StringBuilder sqlQuery = new StringBuilder();
                // The table name comes from the PQ_EVENT_TABLE member, and the explicit column
                // list fixes the order in which the VALUES below are matched.
                sqlQuery.Append("INSERT INTO ").Append(PQ_EVENT_TABLE).Append("(ID, StartTime, EndTime, Duration, Event_Configuration_ID, UserTag, " +
                        "Severity, Value, Deviation, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, Phases, Additional_Data) " +
                        "VALUES (@ID, ");
                sqlQuery.Append("@startTime, @endTime, @duration, @confID, @userTag, @severity, @val, @deviation, @ch1, @ch2, @ch3, @ch4, @feeder1, @feeder2, @feeder3, " +
                    "@net1, @net2, @net3, @phase, @additionalData);");

                QueryBuilder.Append(sqlQuery.ToString());


                // Each cast to EventBase makes the read use the member as declared on EventBase.
                query.AddParameter("startTime", ((EventBase)PQ_Event).StartTime.TicksTelroLor);
                query.AddParameter("endTime", ((EventBase)PQ_Event).EndTime.TicksTelroLor);
                query.AddParameter("duration", ((EventBase)PQ_Event).Duration.TicksTelroLor);
                query.AddParameter("confID", PQ_Event.ConfigurationID);
                query.AddParameter("userTag", (int)PQ_Event.UserTag);
                query.AddParameter("severity", (int)((EventBase)PQ_Event).Severity);
                query.AddParameter("val", (double)PQ_Event.Value);
                query.AddParameter("deviation", deviation);
                query.AddParameter("ch1", channels[0]);
                query.AddParameter("ch2", channels[1]);
                query.AddParameter("ch3", channels[2]);
                query.AddParameter("ch4", channels[3]);
                // The unsigned feeder and network ids are widened to long, so their full range
                // fits a signed 64-bit parameter.
                query.AddParameter("feeder1", (long)feeders[0]);
                query.AddParameter("feeder2", (long)feeders[1]);
                query.AddParameter("feeder3", (long)feeders[2]);
                query.AddParameter("net1", (long)networks[0]);
                query.AddParameter("net2", (long)networks[1]);
                query.AddParameter("net3", (long)networks[2]);
                query.AddParameter("phase", (int)phases);
                query.AddParameter("additionalData", EventAdditionalData);
            }

            // The INSERT statements return no rows, so the id selected here is the row the reader
            // below receives.
            QueryBuilder.Append("SELECT @ID");

            query.InsertQuery(QueryBuilder.ToString());

            // long.MinValue is returned if the reader yields no row.
            long retValue = long.MinValue;
            //========== Send the schriptquery via da to the database
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {

                // The connection is opened before ExecuteReader. The using blocks dispose the
                // reader and then the agent.
                da.OpenConnection();
                using (DbDataReader dr = da.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        // The loop keeps the last value read. The batch ends with a single SELECT,
                        // so there is one row.
                        retValue = (long)dr.GetInt64(0);
                    }
                }
            }



            return retValue;
        }

        #endregion
    }
}
