/*
 * Stores Quartz scheduler trigger data in PostgreSQL by overriding StdAdoDelegate operations, and
 * also writes configuration values. Each method builds a ScriptQuery (writes) or SelectQuery
 * (reads) from a Quartz SQL constant passed through ReplaceTablePrefix, or from caller-supplied
 * SQL, then binds named parameters from the trigger key and trigger properties. The statement runs
 * on a new PostgreSQLDataAgent made from ConnectionString, so each call has its own agent. Writes
 * return the ExecuteNonQuery count; reads open the agent's connection explicitly, map the first
 * row into Quartz objects and close it in finally. SetConfiguration checks _configurationCache
 * before writing and refreshes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using Quartz;
using Quartz.Impl.AdoJobStore;
using Quartz.Spi;
using Quartz.Util;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    /// <summary>
    ///     Server DAL with backends for PostgreSQL
    /// </summary>
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        #region Overrides of StdAdoDelegate

        /// <summary>
        /// Removes the fired-trigger row whose entry id matches entryId and returns the affected
        /// row count, so 0 means no row had that id.
        /// </summary>
        public override int DeleteFiredTrigger(string entryId)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteFiredTrigger));
            query.AddParameter("triggerEntryId", entryId);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Delete the blob trigger data from the database.
        /// </summary>
        /// <param name="triggerKey">the key of the trigger</param>
        /// <returns>
        ///     the number of rows deleted
        /// </returns>
        public override int DeleteBlobTrigger(TriggerKey triggerKey)
        {
            // Cron, simple and generic-property rows are removed by their own Delete methods
            // below; this one targets only the blob-trigger statement for the same name and group
            // pair.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteBlobTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        /// Runs the fired-trigger delete with no parameters bound, so its scope is whatever the
        /// unfiltered SqlDeleteFiredTriggers statement covers after the table prefix is replaced.
        /// </summary>
        public override int DeleteFiredTriggers()
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteFiredTriggers));
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        /// Deletes the scheduler-state row for one instance name and returns how many rows matched.
        /// </summary>
        public override int DeleteSchedulerState(string instanceName)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteSchedulerState));
            query.AddParameter("instanceName", instanceName);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        /// Overload of the parameterless delete that binds instanceName, so only fired-trigger rows
        /// recorded for that scheduler instance are removed.
        /// </summary>
        public override int DeleteFiredTriggers(string instanceName)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteInstancesFiredTriggers));
            query.AddParameter("instanceName", instanceName);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Find number of triggers that has misfired and their trigger keys.
        /// </summary>
        /// <param name="conn">the DB Connection</param>
        /// <param name="state1">the state to find</param>
        /// <param name="ts">the time stamp to find</param>
        /// <param name="count">
        ///     the max number of triggers whose keys should be returned (but
        ///     there still might be more misfired triggers)
        /// </param>
        /// <param name="resultList">
        ///     an output parameter, an array list that will be
        ///     cleared first and then be filled with <see cref="T:Quartz.TriggerKey" />
        ///     objects
        /// </param>
        /// <returns>
        ///     has more
        /// </returns>
        public override bool HasMisfiredTriggersInState(ConnectionAndTransactionHolder conn, string state1, DateTimeOffset ts, int count, IList<TriggerKey> resultList)
        {
            // The misfire cutoff is converted with GetDbDateTimeValue, so it is stored in the same
            // form as the next-fire-time column it is compared against.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectHasMisfiredTriggersInState));
            query.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            query.AddParameter("state1", state1);
            // The agent is not in a using block here; the connection is opened explicitly and
            // closed in finally, so the reader is disposed before CloseConnection runs.
            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    // The loop condition calls reader.Read() before it checks the flag, so after
                    // the flag is set one more row is read and then the loop exits.
                    bool hasMoreResults = false;
                    while (reader.Read() && !hasMoreResults)
                    {
                        // The count includes any keys already in resultList. Example: count 2, an
                        // empty list and three rows: rows one and two are added, row three sets
                        // the flag and the method returns true. With only two rows it returns
                        // false. With count 0, the first row sets the flag at once.
                        if (resultList.Count == count)
                        {
                            hasMoreResults = true;
                        }
                        else
                        {
                            string triggerName = reader.GetString("TRIGGER_NAME");
                            string triggerGroup = reader.GetString("TRIGGER_GROUP");
                            resultList.Add(new TriggerKey(triggerName, triggerGroup));
                        }
                    }
                    // True only when at least one matching row was left over after resultList
                    // reached count; false means every matching row was added.
                    return hasMoreResults;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Insert the cron trigger data.
        /// </summary>
        /// <param name="trigger">the trigger to insert</param>
        /// <param name="state">the state</param>
        /// <param name="jobDetail">the job detail</param>
        /// <returns></returns>
        public override int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            // The cast throws InvalidCastException for a trigger that is not an ICronTrigger, so
            // this override is only valid for cron triggers.
            ICronTrigger cronTrigger = (ICronTrigger)trigger;

            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertCronTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerCronExpression", cronTrigger.CronExpressionString);
            // Only the time zone Id string is stored; LoadExtendedCronTriggerProperties turns it
            // back into a zone with FindSystemTimeZoneById, so the Id must exist on the machine
            // that loads the trigger.
            query.AddParameter("triggerTimeZone", cronTrigger.TimeZone.Id);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Update the cron trigger data.
        /// </summary>
        /// <param name="trigger">the trigger to insert</param>
        /// <param name="state">the state</param>
        /// <param name="jobDetail">the job detail</param>
        /// <returns></returns>
        public override int UpdateExtendedCronTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            // Same cast rule as the cron insert: a non-cron trigger throws before any SQL is
            // built.
            ICronTrigger cronTrigger = (ICronTrigger)trigger;

            // The parameter names here (timeZoneId instead of triggerTimeZone) must match the
            // placeholders in SqlUpdateCronTrigger, not those of the insert statement.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateCronTrigger));
            query.AddParameter("triggerCronExpression", cronTrigger.CronExpressionString);
            query.AddParameter("timeZoneId", cronTrigger.TimeZone.Id);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Retrieve the Cron Trigger.
        /// </summary>
        /// <param name="triggerKey">The trigger key.</param>
        /// <returns></returns>
        public override TriggerPropertyBundle LoadExtendedCronTriggerProperties(TriggerKey triggerKey)
        {
            // Reads the cron row for one name and group pair; only the first row returned is used.
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectCronTriggers));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        string cronExpr = reader.GetString("CRON_EXPRESSION");
                        string tzId = reader.GetString("TIME_ZONE_ID");

                        // CronSchedule parses the stored expression, so a malformed expression in
                        // the database fails here rather than when the trigger fires.
                        CronScheduleBuilder cb = CronScheduleBuilder.CronSchedule(cronExpr);
                        // When the column yields null the builder keeps its default time zone;
                        // otherwise an unknown Id makes FindSystemTimeZoneById throw
                        // TimeZoneNotFoundException.
                        if (tzId != null)
                        {
                            cb.InTimeZone(TimeZoneInfo.FindSystemTimeZoneById(tzId));
                        }
                        // Cron triggers carry no extra state, so the state property names and
                        // values are passed as null.
                        return new TriggerPropertyBundle(cb, null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
            }

            // Reached only when the reader returned no row: the finally block has already closed
            // the connection, and the message holds the key and the prefixed SQL.
            throw new InvalidOperationException("No record found for selection of Trigger with key: '" + triggerKey + "' and statement: " + ReplaceTablePrefix(StdAdoConstants.SqlSelectCronTriggers));
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        /// Removes the cron-trigger row for the key and returns the number of rows deleted, 0 if
        /// none existed.
        /// </summary>
        public override int DeleteExtendedCronTriggerProperties(TriggerKey triggerKey)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteCronTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Insert the simple trigger data.
        /// </summary>
        /// <param name="trigger">The trigger to insert.</param>
        /// <param name="state">The state.</param>
        /// <param name="jobDetail">The job detail.</param>
        /// <returns>
        ///     The number of rows inserted.
        /// </returns>
        public override int InsertExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            // Throws InvalidCastException unless the trigger is an ISimpleTrigger.
            ISimpleTrigger simpleTrigger = (ISimpleTrigger)trigger;
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertSimpleTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerRepeatCount", simpleTrigger.RepeatCount);
            // The interval is converted by GetDbTimeSpanValue; LoadExtendedTriggerProperties
            // reverses it with GetTimeSpanFromDbValue, so the two helpers must stay paired.
            query.AddParameter("triggerRepeatInterval", GetDbTimeSpanValue(simpleTrigger.RepeatInterval));
            query.AddParameter("triggerTimesTriggered", simpleTrigger.TimesTriggered);

            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Update the simple trigger data.
        /// </summary>
        /// <param name="trigger">The trigger to insert.</param>
        /// <param name="state">The state.</param>
        /// <param name="jobDetail">The job detail.</param>
        /// <returns></returns>
        public override int UpdateExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail)
        {
            // In this update the key parameters are bound last, after the values; binding is by
            // name, so what matters is that each name matches a placeholder in
            // SqlUpdateSimpleTrigger.
            ISimpleTrigger simpleTrigger = (ISimpleTrigger)trigger;
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateSimpleTrigger));
            query.AddParameter("triggerRepeatCount", simpleTrigger.RepeatCount);
            query.AddParameter("triggerRepeatInterval", GetDbTimeSpanValue(simpleTrigger.RepeatInterval));
            query.AddParameter("triggerTimesTriggered", simpleTrigger.TimesTriggered);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);

            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        ///     Retrieve the properties of the simple trigger.
        /// </summary>
        /// <param name="triggerKey">The trigger key.</param>
        /// <returns></returns>
        public override TriggerPropertyBundle LoadExtendedTriggerProperties(TriggerKey triggerKey)
        {
            // Mirrors the cron loader but reads repeat count, interval and times-triggered from
            // the simple-trigger row.
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSimpleTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        int repeatCount = reader.GetInt32("REPEAT_COUNT");
                        // A null result from GetTimeSpanFromDbValue falls back to TimeSpan.Zero,
                        // so a missing interval loads as a zero interval instead of failing.
                        TimeSpan repeatInterval = GetTimeSpanFromDbValue(reader["REPEAT_INTERVAL"]) ?? TimeSpan.Zero;
                        int timesTriggered = reader.GetInt32("TIMES_TRIGGERED");

                        SimpleScheduleBuilder sb = SimpleScheduleBuilder.Create().WithRepeatCount(repeatCount).WithInterval(repeatInterval);
                        // The times-triggered count is not part of the schedule builder, so it is
                        // carried as a named state property ("timesTriggered") alongside the
                        // builder.
                        string[] statePropertyNames = { "timesTriggered" };
                        object[] statePropertyValues = { timesTriggered };
                        return new TriggerPropertyBundle(sb, statePropertyNames, statePropertyValues);
                    }
                }
                // Unlike the cron loader, the not-found exception is thrown inside try: the catch
                // rethrows it and finally still closes the connection.
                throw new InvalidOperationException("No record found for selection of Trigger with key: '" + triggerKey + "' and statement: " + ReplaceTablePrefix(StdAdoConstants.SqlSelectSimpleTrigger));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        /// Deletes the simple-trigger row for the key and returns the number of rows removed.
        /// </summary>
        public override int DeleteExtendedTriggerProperties(TriggerKey triggerKey)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteSimpleTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        public override int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail, string query, SimplePropertiesTriggerProperties properties)
        {
            // The caller's SQL is used exactly as passed, without ReplaceTablePrefix, and receives
            // the key plus all eleven generic property values as named parameters.
            ScriptQuery scriptQuery = new ScriptQuery(query);
            scriptQuery.AddParameter("triggerName", trigger.Key.Name);
            scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);
            scriptQuery.AddParameter("string1", properties.String1);
            scriptQuery.AddParameter("string2", properties.String2);
            scriptQuery.AddParameter("string3", properties.String3);
            scriptQuery.AddParameter("int1", properties.Int1);
            scriptQuery.AddParameter("int2", properties.Int2);
            scriptQuery.AddParameter("long1", properties.Long1);
            scriptQuery.AddParameter("long2", properties.Long2);
            scriptQuery.AddParameter("decimal1", properties.Decimal1);
            scriptQuery.AddParameter("decimal2", properties.Decimal2);
            scriptQuery.AddParameter("boolean1", properties.Boolean1);
            scriptQuery.AddParameter("boolean2", properties.Boolean2);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        /// Unlike the insert overload, the caller's SQL goes through ReplaceTablePrefix first; all
        /// eleven property values are bound, followed by the key parameters that select the row.
        /// </summary>
        public override int UpdateExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail, string query, SimplePropertiesTriggerProperties properties)
        {
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(query));
            scriptQuery.AddParameter("string1", properties.String1);
            scriptQuery.AddParameter("string2", properties.String2);
            scriptQuery.AddParameter("string3", properties.String3);
            scriptQuery.AddParameter("int1", properties.Int1);
            scriptQuery.AddParameter("int2", properties.Int2);
            scriptQuery.AddParameter("long1", properties.Long1);
            scriptQuery.AddParameter("long2", properties.Long2);
            scriptQuery.AddParameter("decimal1", properties.Decimal1);
            scriptQuery.AddParameter("decimal2", properties.Decimal2);
            scriptQuery.AddParameter("boolean1", properties.Boolean1);
            scriptQuery.AddParameter("boolean2", properties.Boolean2);
            scriptQuery.AddParameter("triggerName", trigger.Key.Name);
            scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        #endregion

        #region Overrides of StdAdoDelegate

        /// <summary>
        /// The caller's SQL is run without table-prefix replacement; the first row is mapped column
        /// by column into a new SimplePropertiesTriggerProperties.
        /// </summary>
        public override SimplePropertiesTriggerProperties LoadExtendedTriggerProperties(TriggerKey triggerKey, string query)
        {
            // These are the column names read from the result, so the caller's SELECT must return
            // columns with exactly these names.
            string string1 = "STR_PROP_1";
            string string2 = "STR_PROP_2";
            string string3 = "STR_PROP_3";
            string int1 = "INT_PROP_1";
            string int2 = "INT_PROP_2";
            string long1 = "LONG_PROP_1";
            string long2 = "LONG_PROP_2";
            string decimal1 = "DEC_PROP_1";
            string decimal2 = "DEC_PROP_2";
            string boolean1 = "BOOL_PROP_1";
            string boolean2 = "BOOL_PROP_2";
            SimplePropertiesTriggerProperties properties = new SimplePropertiesTriggerProperties();
            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            SelectQuery scriptQuery = new SelectQuery(query);
            scriptQuery.AddParameter("triggerName", triggerKey.Name);
            scriptQuery.AddParameter("triggerGroup", triggerKey.Group);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(scriptQuery))
                {
                    if (reader.Read())
                    {
                        properties.String1 = reader.GetString(string1);
                        properties.String2 = reader.GetString(string2);
                        properties.String3 = reader.GetString(string3);
                        properties.Int1 = reader.GetInt32(int1);
                        properties.Int2 = reader.GetInt32(int2);
                        // The long columns go through Convert.ToInt64 on the raw value instead of
                        // a typed getter, so any numeric type the provider returns is widened to
                        // long.
                        properties.Long1 = Convert.ToInt64(reader[long1]);
                        properties.Long2 = Convert.ToInt64(reader[long2]);
                        properties.Decimal1 = reader.GetDecimal(decimal1);
                        properties.Decimal2 = reader.GetDecimal(decimal2);
                        // The boolean columns are converted by GetBooleanFromDbValue instead of a
                        // typed getter.
                        properties.Boolean1 = GetBooleanFromDbValue(reader[boolean1]);
                        properties.Boolean2 = GetBooleanFromDbValue(reader[boolean2]);
                        return properties;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
            }

            // Thrown only when the query returned no row, after finally has closed the connection.
            throw new InvalidOperationException("No record found for selection of Trigger with key: '" + triggerKey + "' and statement: " + ReplaceTablePrefix(StdAdoConstants.SqlSelectSimpleTrigger));
        }

        #endregion

        #region Overrides of StdAdoDelegate

        public override int DeleteExtendedTriggerProperties(TriggerKey triggerKey, string query)
        {
            // The caller's statement goes through table-prefix replacement and is bound by the
            // trigger key.
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(query));
            scriptQuery.AddParameter("triggerName", triggerKey.Name);
            scriptQuery.AddParameter("triggerGroup", triggerKey.Group);
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Appends a row limit to the next-trigger-to-acquire statement; for example, maxCount 5
        /// yields the constant followed by " LIMIT 5".
        /// </summary>
        protected string GetSelectNextTriggerToAcquireSql(int maxCount)
        {
            return StdAdoConstants.SqlSelectNextTriggerToAcquire + " LIMIT " + maxCount;
        }

        #endregion

        #region Overrides of FENROBEXServerDAL


        /// <summary>
        /// Writes a new configuration value as a fresh valid row, after invalidating rows with the
        /// same or a later timestamp, and then records the value in _configurationCache.
        /// </summary>
        public override void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, long timeStamp)
        {
            long ts;
            BaseValue oldVal = null;
            List<ScriptQuery> queries = new List<ScriptQuery>();

            // Check if an update is mandatory
            _configurationCache.TryGetConfiguration(confName, out oldVal, out ts);

            // Writes when the cache has no earlier value, when the incoming timestamp is older
            // than the cached one, or when the value differs. Example: if 5 is cached at timestamp
            // 100, a call with 5 at 200 returns without writing, while 5 at 50 proceeds.
            if ((oldVal == null) || timeStamp < ts || !oldVal.Equals(value))
            {
                string cName = confName.ToString();
                string cType = confName.ParameterType.ToString();

                // A null value is accepted only for the UNKNOWN and VINT1 parameter types; for any
                // other type the method returns without touching the database or the cache.
                if (value == null &&
                    confName.ParameterType.ToString() != FENROBEXType.UNKNOWN.ToString()
                    && confName.ParameterType.ToString() != FENROBEXType.VINT1.ToString())
                {
                    return;
                }

                // Marks every row for this name and type with a timestamp at or after the new one
                // as invalid, so only the row inserted next is valid from this timestamp on.
                ScriptQuery q1 = new ScriptQuery("UPDATE Conf_Configurations SET IsValid = false WHERE ConfName = @confName AND ConfType = @confType AND TimeStamp >= @timeStamp;");
                q1.AddParameter("confName", cName);
                q1.AddParameter("confType", cType);
                q1.AddParameter("timeStamp", timeStamp);
                queries.Add(q1);

                // A non-null value is stored as its ToString() text; the null case below stores an
                // empty string literal instead of binding a parameter.
                if (value != null)
                {
                    ScriptQuery q2 = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, true);");
                    q2.AddParameter("confName", cName);
                    q2.AddParameter("confType", cType);
                    q2.AddParameter("val", value.ToString());
                    q2.AddParameter("timeStamp", timeStamp);
                    queries.Add(q2);
                }
                else
                {
                    ScriptQuery q2 = new ScriptQuery("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, '', @timeStamp, true);");
                    q2.AddParameter("confName", cName);
                    q2.AddParameter("confType", cType);
                    q2.AddParameter("timeStamp", timeStamp);
                    queries.Add(q2);
                }


                using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
                {
                    // The invalidate and insert statements are passed together in one list, in
                    // that order.
                    agent.ExecuteNonQuery(queries);
                }

                // The cache is updated only after ExecuteNonQuery returns, so an exception from
                // the database leaves the previously cached value and timestamp in place.
                _configurationCache.SetConfiguration(confName, value, timeStamp);
            }
        }

        #endregion
    }
}
