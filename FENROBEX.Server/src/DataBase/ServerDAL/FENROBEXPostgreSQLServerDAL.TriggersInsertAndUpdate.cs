/*
 * Reads and writes Quartz scheduler trigger, fired-trigger and job rows in PostgreSQL for an
 * ADO-style job store. Each method takes a standard Quartz SQL text, swaps in the table prefix
 * through ReplaceTablePrefix, binds named parameters on a SelectQuery or ScriptQuery, and runs it
 * through a new PostgreSQLDataAgent built from ConnectionString. Read methods open the connection
 * explicitly and close it in a finally block, while write methods scope the agent in a using
 * block. Each method creates its own agent, so no connection is shared between calls.
 * InsertTrigger and UpdateTrigger write the main trigger row first and then the extended row,
 * either a serialized blob or one written by a persistence delegate.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using Quartz;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Triggers;
using Quartz.Spi;
using Quartz.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Loads the job data stored on one trigger row and never returns null. With
        /// canUseProperties the first column is read as a property map; otherwise it is
        /// deserialized as an IDictionary. If there is no row, or decoding yields null, an empty
        /// JobDataMap is returned.
        /// </summary>
        public override JobDataMap SelectTriggerJobDataMap(TriggerKey triggerKey, bool canUseProperties)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerData));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            // The reader needs an open connection. The using block inside the try disposes the
            // reader before the finally block closes the connection, and the close also runs when
            // reading throws.
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        IDictionary result;
                        if (canUseProperties)
                            result = this.GetMapFromProperties(reader, 0, true);
                        else
                            result = GetObjectFromBlob<IDictionary>(reader, 0);
                        // A map that was stored as a JobDataMap is returned as it is. Any other
                        // IDictionary, such as a property map, is wrapped in a new JobDataMap
                        // holding the same entries.
                        if (result != null)
                            return result as JobDataMap ?? new JobDataMap(result);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            // Reached when the query returns no row or the decoded map is null.
            return new JobDataMap();
        }

        /// <summary>
        /// Returns the job count from the first column of the single result row, read as a 32-bit
        /// integer. The count stays 0 when no row comes back.
        /// </summary>
        public override int SelectNumJobs()
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectNumJobs));
            int result = 0;

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                        result = reader.GetInt32(0);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            return result;
        }

        /// <summary>
        /// Counts the triggers that point at the given job name and group.
        /// </summary>
        public override int SelectNumTriggersForJob(JobKey jobKey)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectNumTriggersForJob));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                        return Convert.ToInt32(reader.GetValue(0), (IFormatProvider)CultureInfo.InvariantCulture);
                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Lists the keys of every trigger whose state column equals the given state. Columns are
        /// read by position: 0 is the name and 1 is the group, so the SQL text must keep that
        /// column order. No match gives an empty list.
        /// </summary>
        public override IList<TriggerKey> SelectTriggersInState(string state)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInState));
            query.AddParameter("state", state);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    List<TriggerKey> result = new List<TriggerKey>();
                    while (reader.Read())
                        result.Add(new TriggerKey(reader.GetString(0), reader.GetString(1)));
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Deletes the job row for the key and returns the affected-row count, which is 0 when no
        /// job matched. The agent is disposed when the using block ends.
        /// </summary>
        public override int DeleteJobDetail(JobKey jobKey)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteJobDetail));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Wipes all scheduler data by sending eight delete statements to one ExecuteNonQuery call.
        /// The order matters: the per-type trigger tables (simple, simprop, cron, blob) go first,
        /// then triggers, then job details. That way rows that refer to a trigger or job are
        /// removed before the row they refer to. Calendars and paused groups come last.
        /// </summary>
        public override void ClearData()
        {
            var queries = new List<ScriptQuery>();

            ScriptQuery query;
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllSimpleTriggers));
            queries.Add(query);
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllSimpropTriggers));
            queries.Add(query);
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllCronTriggers));
            queries.Add(query);
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllBlobTriggers));
            queries.Add(query);
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllTriggers));
            queries.Add(query);
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllJobDetails));
            queries.Add(query);
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllCalendars));
            queries.Add(query);
            query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllPausedTriggerGrps));
            queries.Add(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queries);
            }
        }

        /// <summary>
        /// Records a trigger group as paused and returns the number of rows inserted.
        /// </summary>
        public override int InsertPausedTriggerGroup(string groupName)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlInsertPausedTriggerGroup));
            query.AddParameter("triggerGroup", groupName);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Existence is decided only by whether any row comes back. The column values are never
        /// read.
        /// </summary>
        public override bool TriggerExists(TriggerKey triggerKey)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerExistence));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                        return true;
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// A group counts as paused when at least one matching row exists.
        /// </summary>
        public override bool IsTriggerGroupPaused(string groupName)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectPausedTriggerGroup));
            query.AddParameter("triggerGroup", groupName);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    return reader.Read();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Builds fired-trigger records for one job, or for a whole job group when jobName is null.
        /// For example, (null, "reports") selects every fired entry whose job group is "reports".
        /// ("nightly", "reports") binds both the name and the group.
        /// </summary>
        public override IList<FiredTriggerRecord> SelectFiredTriggerRecordsByJob(string jobName, string groupName)
        {
            IList<FiredTriggerRecord> list = (IList<FiredTriggerRecord>)new List<FiredTriggerRecord>();
            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery query;
            if (jobName != null)
            {
                query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggersOfJob));
                query.AddParameter("jobName", jobName);
                query.AddParameter("jobGroup", groupName);
            }
            else
            {
                query = new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggersOfJobGroup));
                query.AddParameter("jobGroup", groupName);
            }

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                // The returned list is empty, not null, when nothing matches.
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        FiredTriggerRecord record = new FiredTriggerRecord();
                        record.FireInstanceId = reader.GetString("ENTRY_ID");
                        record.FireInstanceState = reader.GetString("STATE");
                        // Null fired or scheduled times become DateTimeOffset.MinValue, so both
                        // timestamps on a record always hold a value.
                        record.FireTimestamp = this.GetDateTimeFromDbValue(reader["FIRED_TIME"]) ?? DateTimeOffset.MinValue;
                        record.ScheduleTimestamp = this.GetDateTimeFromDbValue(reader["SCHED_TIME"]) ?? DateTimeOffset.MinValue;
                        record.Priority = Convert.ToInt32(reader["PRIORITY"], (IFormatProvider)CultureInfo.InvariantCulture);
                        record.SchedulerInstanceId = reader.GetString("INSTANCE_NAME");
                        record.TriggerKey = new TriggerKey(reader.GetString("TRIGGER_NAME"), reader.GetString("TRIGGER_GROUP"));
                        // Job columns are read only for entries that are not in the ACQUIRED
                        // state. For ACQUIRED entries JobKey stays null and both job flags keep
                        // their defaults. InsertFiredTrigger writes null job names when no job is
                        // passed, and GetString would fail on those nulls.
                        if (!record.FireInstanceState.Equals("ACQUIRED"))
                        {
                            record.JobDisallowsConcurrentExecution = this.GetBooleanFromDbValue(reader["IS_NONCONCURRENT"]);
                            record.JobRequestsRecovery = this.GetBooleanFromDbValue(reader["REQUESTS_RECOVERY"]);
                            record.JobKey = new JobKey(reader.GetString("JOB_NAME"), reader.GetString("JOB_GROUP"));
                        }
                        list.Add(record);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            return list;
        }

        /// <summary>
        /// Inserts the main trigger row, then the blob or delegate-specific row, and returns only
        /// the main insert's row count.
        /// </summary>
        public override int InsertTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            // An empty JobDataMap is stored as a null column, not as a serialized empty map.
            byte[] data = (byte[])null;
            if (trigger.JobDataMap.Count > 0)
                data = this.SerializeJobData(trigger.JobDataMap, canUseProperties);
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlInsertTrigger));

            DateTimeOffset? nextFireTimeUtc = trigger.GetNextFireTimeUtc();
            // Triggers other than SimpleTriggerImpl are moved forward past fire times already in
            // the past. Each Triggered call with no calendar advances the trigger once. The loop
            // stops when the next fire time is now or later, or when none remains. For example, an
            // hourly trigger whose next fire was three hours ago advances until the next fire is
            // the upcoming hour. The trigger object passed in is changed, and simple triggers are
            // stored with their time as given.
            if (!(trigger is SimpleTriggerImpl))
            {
                while (nextFireTimeUtc.HasValue && nextFireTimeUtc.Value.UtcDateTime < DateTime.UtcNow)
                {
                    trigger.Triggered((ICalendar)null);
                    nextFireTimeUtc = trigger.GetNextFireTimeUtc();
                }
            }
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerJobName", trigger.JobKey.Name);
            query.AddParameter("triggerJobGroup", trigger.JobKey.Group);
            query.AddParameter("triggerDescription", trigger.Description);
            // Uses the next fire time as adjusted by the loop above, not the one the trigger had
            // on entry.
            query.AddParameter("triggerNextFireTime", this.GetDbDateTimeValue(nextFireTimeUtc));
            query.AddParameter("triggerPreviousFireTime", this.GetDbDateTimeValue(trigger.GetPreviousFireTimeUtc()));
            query.AddParameter("triggerState", state);

            // This variable holds a parameter name, not a type. It names the type column here and
            // is reused later for the job-data parameter.
            string triggerType = "triggerType";
            ITriggerPersistenceDelegate triggerPersistenceDelegate = this.FindTriggerPersistenceDelegate(trigger, triggerPersistenceDelegates);
            // "BLOB" marks triggers with no matching persistence delegate. Otherwise the
            // delegate's discriminator is stored, and the same delegate later writes the extended
            // row.
            string str = "BLOB";
            if (triggerPersistenceDelegate != null)
                str = triggerPersistenceDelegate.GetHandledTriggerTypeDiscriminator();
            query.AddParameter(triggerType, str);

            query.AddParameter("triggerStartTime", this.GetDbDateTimeValue(new DateTimeOffset?(trigger.StartTimeUtc)));
            query.AddParameter("triggerEndTime", this.GetDbDateTimeValue(trigger.EndTimeUtc));
            query.AddParameter("triggerCalendarName", trigger.CalendarName);
            query.AddParameter("triggerMisfireInstruction", (int?)trigger.MisfireInstruction);
            triggerType = "triggerJobJobDataMap";
            byte[] numArray = data;
            query.AddParameter(triggerType, numArray);
            query.AddParameter("triggerPriority", (int?)trigger.Priority);

            int num;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                num = dataAgent.ExecuteNonQuery(query);
            }
            // The extended row is written only after the main row, through a separate agent. With
            // no delegate the whole trigger is serialized into the blob table by
            // InsertBlobTrigger.
            if (triggerPersistenceDelegate == null)
                this.InsertBlobTrigger(trigger);
            else
                triggerPersistenceDelegate.InsertExtendedTriggerProperties(trigger, state, jobDetail);
            return num;
        }

        /// <summary>
        /// Inserts a fired-trigger entry keyed by the trigger's FireInstanceId and returns the
        /// inserted-row count. The fire time is the current UTC time, and the scheduled time is the
        /// trigger's next fire time at the moment of the call.
        /// </summary>
        public override int InsertFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job, string instanceId)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlInsertFiredTrigger));
            query.AddParameter("triggerEntryId", trigger.FireInstanceId);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerInstanceName", instanceId);
            query.AddParameter("triggerFireTime", this.GetDbDateTimeValue(new DateTimeOffset?(SystemTime.UtcNow())));
            query.AddParameter("triggerScheduledTime", this.GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            query.AddParameter("triggerState", state);

            // With a job, the job name and group come from trigger.JobKey, and the two flags come
            // from the job detail. Without a job, name and group are null and both flags are
            // false. SelectFiredTriggerRecordsByJob skips reading those columns for ACQUIRED
            // entries.
            if (job != null)
            {
                query.AddParameter("triggerJobName", trigger.JobKey.Name);
                query.AddParameter("triggerJobGroup", trigger.JobKey.Group);
                query.AddParameter("triggerJobStateful", (bool?)job.ConcurrentExecutionDisallowed);
                query.AddParameter("triggerJobRequestsRecovery", (bool?)job.RequestsRecovery);
            }
            else
            {
                query.AddParameter("triggerJobName", (string)null);
                query.AddParameter("triggerJobGroup", (string)null);
                query.AddParameter("triggerJobStateful", (bool?)false);
                query.AddParameter("triggerJobRequestsRecovery", (bool?)false);
            }

            query.AddParameter("triggerPriority", (int?)trigger.Priority);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rewrites a trigger row, then its blob or delegate row, and returns the main update's row
        /// count. Unlike InsertTrigger, fire times are stored as they are, with no advancing.
        /// </summary>
        public override int UpdateTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            // The map's Dirty flag picks the SQL. A dirty map uses the statement that also writes
            // the data column, while a clean map uses the one that leaves the stored data
            // untouched. A dirty but empty map writes null, which clears the stored data.
            bool dirty = trigger.JobDataMap.Dirty;
            byte[] data = (byte[])null;
            if (dirty && trigger.JobDataMap.Count > 0)
                data = this.SerializeJobData(trigger.JobDataMap, canUseProperties);

            string query;
            if (dirty)
                query = this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateTrigger);
            else
                query = this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerSkipData);

            var query1 = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(query);
            query1.AddParameter("triggerJobName", trigger.JobKey.Name);
            query1.AddParameter("triggerJobGroup", trigger.JobKey.Group);
            query1.AddParameter("triggerDescription", trigger.Description);
            query1.AddParameter("triggerNextFireTime", this.GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            query1.AddParameter("triggerPreviousFireTime", this.GetDbDateTimeValue(trigger.GetPreviousFireTimeUtc()));
            query1.AddParameter("triggerState", state);

            ITriggerPersistenceDelegate triggerPersistenceDelegate = this.FindTriggerPersistenceDelegate(trigger, triggerPersistenceDelegates);
            string str = "BLOB";
            if (triggerPersistenceDelegate != null)
                str = triggerPersistenceDelegate.GetHandledTriggerTypeDiscriminator();

            query1.AddParameter("triggerType", str);
            query1.AddParameter("triggerStartTime", this.GetDbDateTimeValue(new DateTimeOffset?(trigger.StartTimeUtc)));
            query1.AddParameter("triggerEndTime", this.GetDbDateTimeValue(trigger.EndTimeUtc));
            query1.AddParameter("triggerCalendarName", trigger.CalendarName);
            query1.AddParameter("triggerMisfireInstruction", (int?)trigger.MisfireInstruction);

            query1.AddParameter("triggerPriority", (int?)trigger.Priority);
            // Both branches end by binding the trigger name and group, the key that picks the row
            // to update. Only the dirty branch adds the job-data parameter.
            if (dirty)
            {
                query1.AddParameter("triggerJobJobDataMap", data);
                query1.AddParameter("triggerName", trigger.Key.Name);
                query1.AddParameter("triggerGroup", trigger.Key.Group);
            }
            else
            {
                query1.AddParameter("triggerName", trigger.Key.Name);
                query1.AddParameter("triggerGroup", trigger.Key.Group);
            }
            int num;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                num = dataAgent.ExecuteNonQuery(query1);
            }
            // Mirrors InsertTrigger: the blob row is reserialized from the current trigger, or the
            // delegate updates its own row.
            if (triggerPersistenceDelegate == null)
                this.UpdateBlobTrigger(trigger);
            else
                triggerPersistenceDelegate.UpdateExtendedTriggerProperties(trigger, state, jobDetail);
            return num;
        }

        /// <summary>
        /// Sets the state regardless of the current value. It returns 0 when no trigger has this
        /// key.
        /// </summary>
        public override int UpdateTriggerState(TriggerKey triggerKey, string state)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerState));
            query.AddParameter("state", state);
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Sets the same state on every trigger of the job. The affected-row count is discarded.
        /// </summary>
        public override void UpdateTriggerStatesForJob(JobKey jobKey, string state)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobTriggerStates));
            query.AddParameter("state", state);
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rewrites the fired-trigger entry found by the trigger's FireInstanceId and returns the
        /// affected-row count. The fired time is reset to the current UTC time and the scheduled
        /// time to the trigger's next fire time. Job fields follow the same null-job rule as
        /// InsertFiredTrigger.
        /// </summary>
        public override int UpdateFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job, string instanceId)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateFiredTrigger));
            query.AddParameter("instanceName", instanceId);
            query.AddParameter("firedTime", this.GetDbDateTimeValue(new DateTimeOffset?(SystemTime.UtcNow())));
            query.AddParameter("scheduledTime", this.GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            query.AddParameter("entryState", state);

            if (job != null)
            {
                query.AddParameter("jobName", trigger.JobKey.Name);
                query.AddParameter("jobGroup", trigger.JobKey.Group);
                query.AddParameter("isNonConcurrent", (bool?)job.ConcurrentExecutionDisallowed);
                query.AddParameter("requestsRecover", (bool?)job.RequestsRecovery);
            }
            else
            {
                query.AddParameter("jobName", (string)null);
                query.AddParameter("JobGroup", (string)null);
                query.AddParameter("isNonConcurrent", (bool?)false);
                query.AddParameter("requestsRecover", (bool?)false);
            }

            query.AddParameter("entryId", trigger.FireInstanceId);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Changes the state only if the trigger is currently in oldState, a conditional update.
        /// For example, (key, "PAUSED", "WAITING") returns 1 for a waiting trigger. It returns 0 if
        /// the trigger is in another state or does not exist, so callers can tell whether the
        /// change took place.
        /// </summary>
        public override int UpdateTriggerStateFromOtherState(TriggerKey triggerKey, string newState, string oldState)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerStateFromState));
            query.AddParameter("newState", newState);
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            query.AddParameter("oldState", oldState);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Serializes the whole trigger object and stores it as the blob row under the trigger's
        /// key. InsertTrigger uses this when no persistence delegate handles the trigger.
        /// </summary>
        public override int InsertBlobTrigger(IOperableTrigger trigger)
        {
            byte[] objectData = this.SerializeObject((object)trigger);

            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlInsertBlobTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("blob", objectData);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Replaces the stored blob with a fresh serialization of the trigger's current state. It
        /// returns 0 when no blob row exists for the key.
        /// </summary>
        public override int UpdateBlobTrigger(IOperableTrigger trigger)
        {
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateBlobTrigger);
            byte[] objectData = this.SerializeObject((object)trigger);

            var query1 = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(query);
            query1.AddParameter("blob", objectData);
            query1.AddParameter("triggerName", trigger.Key.Name);
            query1.AddParameter("triggerGroup", trigger.Key.Group);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query1);
            }
        }

        /// <summary>
        /// Returns the keys of all triggers for a job, reading the name and group columns by name.
        /// This method runs on its own agent built from ConnectionString.
        /// </summary>
        public override IList<TriggerKey> SelectTriggerNamesForJob(ConnectionAndTransactionHolder conn, JobKey jobKey)
        {
            var query = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForJob));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader reader = dataAgent.ExecuteReader(query))
                {
                    // The capacity of 10 is only a starting size. The list grows for jobs with
                    // more triggers and is empty when the job has none.
                    List<TriggerKey> result = new List<TriggerKey>(10);
                    while (reader.Read())
                    {
                        string triggerName = reader.GetString("TRIGGER_NAME");
                        string triggerGroup = reader.GetString("TRIGGER_GROUP");
                        result.Add(new TriggerKey(triggerName, triggerGroup));
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }
    }
}
