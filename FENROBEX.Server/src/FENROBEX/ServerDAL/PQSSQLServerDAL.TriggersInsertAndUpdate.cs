/*
 * Reads and writes Quartz scheduler trigger rows in SQL Server for the partial PQSSQLServerDAL
 * class, overriding members of FENROBEXServerDAL. Each method takes a Quartz StdAdoConstants SQL
 * text, passes it through ReplaceTablePrefix, and wraps it in a SelectQuery or ScriptQuery. It
 * binds named parameters taken from trigger, job or group keys and runs the query on a new
 * SqlDataAgent built from the base connection string. Reading methods open the connection
 * themselves and close it in a finally block, while writing methods wrap the agent in a using
 * block and usually return the ExecuteNonQuery row count. InsertTrigger and UpdateTrigger write
 * the main trigger row first and then either a serialized blob row or delegate-specific extended
 * properties, and the type discriminator they store names the path taken.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using Quartz;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Triggers;
using Quartz.Spi;
using Quartz.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace FENROBEX.ServerDAL
{
    public partial class PQSSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Loads the job data map stored with one trigger from column 0 of the first row. When
        /// canUseProperties is true the value is read as a property-style map, otherwise it is
        /// deserialized as an IDictionary blob. Callers always get a non-null map: an empty
        /// JobDataMap is returned when no row exists or the stored value is null.
        /// </summary>
        public override JobDataMap SelectTriggerJobDataMap(TriggerKey triggerKey, bool canUseProperties)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerData));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        IDictionary map;
                        if (canUseProperties)
                        {
                            map = GetMapFromProperties(reader, 0, true);
                        }
                        else
                        {
                            map = GetObjectFromBlob<IDictionary>(reader, 0);
                        }
                        if (map != null)
                        {
                            // A stored value that is already a JobDataMap is returned as it is;
                            // any other dictionary is wrapped in a new JobDataMap so callers
                            // always receive that type.
                            return map as JobDataMap ?? new JobDataMap(map);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This finally runs on every path, including the return inside the using block, so
                // the connection is closed after the value to return has been computed.
                agent.CloseConnection();
            }
            // Reached when the query yields no row or the stored map is null.
            return new JobDataMap();
        }

        /// <summary>
        /// Counts the triggers that reference the job by reading column 0 of the first row.
        /// Convert.ToInt32 with the invariant culture turns whatever numeric type the provider
        /// returns, such as int, long or decimal, into an int. Returns 0 when no row comes back.
        /// </summary>
        public override int SelectNumTriggersForJob(JobKey jobKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectNumTriggersForJob));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        return Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture);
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
            return 0;
        }

        /// <summary>
        /// Collects the key of each trigger whose state column equals the given state. Column 0 is
        /// read as the name and column 1 as the group, so the SELECT must list them in that order.
        /// The list is empty when nothing matches.
        /// </summary>
        public override IList<TriggerKey> SelectTriggersInState(string state)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInState));
            query.AddParameter("state", state);
            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    List<TriggerKey> list = new List<TriggerKey>();
                    while (reader.Read())
                    {
                        list.Add(new TriggerKey(reader.GetString(0), reader.GetString(1)));
                    }
                    return list;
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

        /// <summary>
        /// Deletes only the job detail row for the key and returns the affected row count, which is
        /// 0 when no such job exists.
        /// </summary>
        public override int DeleteJobDetail(JobKey jobKey)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteJobDetail));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Appends all delete statements into one script that runs in a single ExecuteNonQuery
        /// call. The order matters for the Quartz schema: the per-type trigger tables (simple,
        /// simprop, cron, blob) are cleared before the main triggers table, and triggers are
        /// cleared before job details, so rows are removed before the rows they reference.
        /// Calendars and paused groups come last.
        /// </summary>
        public override void ClearData()
        {
            StringBuilder script = new StringBuilder();
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllSimpleTriggers));
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllSimpropTriggers));
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllCronTriggers));
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllBlobTriggers));
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllTriggers));
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllJobDetails));
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllCalendars));
            script.Append(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllPausedTriggerGrps));
            ScriptQuery query = new ScriptQuery(script.ToString());
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Adds the row that marks a trigger group as paused. IsTriggerGroupPaused reports a group
        /// as paused exactly when such a row exists.
        /// </summary>
        public override int InsertPausedTriggerGroup(string groupName)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertPausedTriggerGroup));
            query.AddParameter("triggerGroup", groupName);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Returns true as soon as the existence query yields any row; the reader is not read past
        /// the first row.
        /// </summary>
        public override bool TriggerExists(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerExistence));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        return true;
                    }
                    return false;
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

        /// <summary>
        /// The result of reader.Read() is the answer: any returned row means the group is paused.
        /// </summary>
        public override bool IsTriggerGroupPaused(string groupName)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectPausedTriggerGroup));
            query.AddParameter("triggerGroup", groupName);
            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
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
                agent.CloseConnection();
            }
        }

        /// <summary>
        /// Writes a new trigger. The main trigger row comes first, then either the blob row or the
        /// delegate's extended properties, and the method returns only the main row's count.
        /// </summary>
        public override int InsertTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            // array stays null when the trigger's job data map is empty, so the data column
            // receives null instead of a serialized empty map.
            byte[] array = null;
            if (trigger.JobDataMap.Count > 0)
            {
                array = SerializeJobData(trigger.JobDataMap, canUseProperties);
            }
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertTrigger));
            // For every trigger except a SimpleTriggerImpl, this calls Triggered(null) repeatedly
            // until the next fire time is no longer in the past or becomes null. For example, an
            // hourly cron trigger inserted at 11:30 with a next fire time of 09:00 steps
            // 09:00→10:00→11:00→12:00 in three calls and stores 12:00. Triggered also moves the
            // previous fire time forward, so the stored previous time is the last skipped firing.
            // No calendar is passed, so calendar exclusions play no part in this advance. Simple
            // triggers keep their past next fire time as it is.
            for (DateTimeOffset? nullable = trigger.GetNextFireTimeUtc(); !(trigger is SimpleTriggerImpl) && nullable.HasValue && nullable.Value.UtcDateTime < DateTime.UtcNow; nullable = trigger.GetNextFireTimeUtc())
            {
                trigger.Triggered(null);
            }
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerJobName", trigger.JobKey.Name);
            query.AddParameter("triggerJobGroup", trigger.JobKey.Group);
            query.AddParameter("triggerDescription", trigger.Description);
            query.AddParameter("triggerNextFireTime", GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            query.AddParameter("triggerPreviousFireTime", GetDbDateTimeValue(trigger.GetPreviousFireTimeUtc()));
            query.AddParameter("triggerState", state);
            string parameterName = "triggerType";
            ITriggerPersistenceDelegate triggerPersistenceDelegate = FindTriggerPersistenceDelegate(trigger, triggerPersistenceDelegates);
            // "BLOB" is stored as the type when no delegate handles this trigger class. It matches
            // the branch below that writes the serialized trigger with InsertBlobTrigger.
            string discriminator = "BLOB";
            if (triggerPersistenceDelegate != null)
            {
                discriminator = triggerPersistenceDelegate.GetHandledTriggerTypeDiscriminator();
            }
            query.AddParameter(parameterName, discriminator);
            query.AddParameter("triggerStartTime", GetDbDateTimeValue(trigger.StartTimeUtc));
            query.AddParameter("triggerEndTime", GetDbDateTimeValue(trigger.EndTimeUtc));
            query.AddParameter("triggerCalendarName", trigger.CalendarName);
            query.AddParameter("triggerMisfireInstruction", trigger.MisfireInstruction);
            parameterName = "triggerJobJobDataMap";
            query.AddParameter(parameterName, array);
            query.AddParameter("triggerPriority", trigger.Priority);
            // nsRows holds only the count from the main trigger row; the row counts from the blob
            // or extended-property writes are not added to it.
            int nsRows;
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                nsRows = agent.ExecuteNonQuery(query);
            }
            // The main row and the secondary row are written by separate calls, each on its own
            // SqlDataAgent, in this order.
            if (triggerPersistenceDelegate == null)
            {
                InsertBlobTrigger(trigger);
            }
            else
            {
                triggerPersistenceDelegate.InsertExtendedTriggerProperties(trigger, state, jobDetail);
            }
            return nsRows;
        }

        /// <summary>
        /// Records one firing of a trigger under its FireInstanceId. The fired time is the current
        /// UTC time from SystemTime, and the scheduled time is the trigger's next fire time as it
        /// stands when this is called.
        /// </summary>
        public override int InsertFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job, string instanceId)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertFiredTrigger));
            query.AddParameter("triggerEntryId", trigger.FireInstanceId);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("triggerInstanceName", instanceId);
            query.AddParameter("triggerFireTime", GetDbDateTimeValue(SystemTime.UtcNow()));
            query.AddParameter("triggerScheduledTime", GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            query.AddParameter("triggerState", state);
            // Job columns are filled only when a job is given; otherwise the job name and group
            // are null and both flags are false. SelectFiredTriggerRecordsByJob does not read
            // those columns for entries in the ACQUIRED state.
            if (job != null)
            {
                query.AddParameter("triggerJobName", trigger.JobKey.Name);
                query.AddParameter("triggerJobGroup", trigger.JobKey.Group);
                query.AddParameter("triggerJobStateful", job.ConcurrentExecutionDisallowed);
                query.AddParameter("triggerJobRequestsRecovery", job.RequestsRecovery);
            }
            else
            {
                string jobName = null;
                query.AddParameter("triggerJobName", jobName);
                query.AddParameter("triggerJobGroup", jobName);
                query.AddParameter("triggerJobStateful", false);
                query.AddParameter("triggerJobRequestsRecovery", false);
            }
            query.AddParameter("triggerPriority", trigger.Priority);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rewrites an existing trigger row. The job data column is written only when the map
        /// reports Dirty; otherwise the SqlUpdateTriggerSkipData text is used and the stored data
        /// is left untouched.
        /// </summary>
        public override int UpdateTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            bool dirty = trigger.JobDataMap.Dirty;
            byte[] array = null;
            // If the map is dirty but empty, array stays null and the data column is overwritten
            // with null.
            if (dirty && trigger.JobDataMap.Count > 0)
            {
                array = SerializeJobData(trigger.JobDataMap, canUseProperties);
            }
            string q;
            if (dirty)
            {
                q = ReplaceTablePrefix(StdAdoConstants.SqlUpdateTrigger);
            }
            else
            {
                q = ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerSkipData);
            }
            ScriptQuery query = new ScriptQuery(q);
            query.AddParameter("triggerJobName", trigger.JobKey.Name);
            query.AddParameter("triggerJobGroup", trigger.JobKey.Group);
            query.AddParameter("triggerDescription", trigger.Description);
            query.AddParameter("triggerNextFireTime", GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            query.AddParameter("triggerPreviousFireTime", GetDbDateTimeValue(trigger.GetPreviousFireTimeUtc()));
            query.AddParameter("triggerState", state);
            ITriggerPersistenceDelegate triggerPersistenceDelegate = FindTriggerPersistenceDelegate(trigger, triggerPersistenceDelegates);
            string discriminator = "BLOB";
            if (triggerPersistenceDelegate != null)
            {
                discriminator = triggerPersistenceDelegate.GetHandledTriggerTypeDiscriminator();
            }
            query.AddParameter("triggerType", discriminator);
            query.AddParameter("triggerStartTime", GetDbDateTimeValue(trigger.StartTimeUtc));
            query.AddParameter("triggerEndTime", GetDbDateTimeValue(trigger.EndTimeUtc));
            query.AddParameter("triggerCalendarName", trigger.CalendarName);
            query.AddParameter("triggerMisfireInstruction", trigger.MisfireInstruction);
            query.AddParameter("triggerPriority", trigger.Priority);
            // The two branches differ only in the triggerJobJobDataMap parameter, which the
            // skip-data statement does not contain. Both branches bind the trigger name and group
            // last.
            if (dirty)
            {
                query.AddParameter("triggerJobJobDataMap", array);
                query.AddParameter("triggerName", trigger.Key.Name);
                query.AddParameter("triggerGroup", trigger.Key.Group);
            }
            else
            {
                query.AddParameter("triggerName", trigger.Key.Name);
                query.AddParameter("triggerGroup", trigger.Key.Group);
            }
            int nsRows;
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                nsRows = agent.ExecuteNonQuery(query);
            }
            // Same split as InsertTrigger: with no delegate the serialized blob row is rewritten,
            // otherwise the delegate updates its own extended properties.
            if (triggerPersistenceDelegate == null)
            {
                UpdateBlobTrigger(trigger);
            }
            else
            {
                triggerPersistenceDelegate.UpdateExtendedTriggerProperties(trigger, state, jobDetail);
            }
            return nsRows;
        }

        /// <summary>
        /// Sets the state no matter what the current state is and returns the affected row count,
        /// which is 0 when the trigger does not exist.
        /// </summary>
        public override int UpdateTriggerState(TriggerKey triggerKey, string state)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerState));
            query.AddParameter("state", state);
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Sets the state of every trigger belonging to the job in one statement; the affected row
        /// count is discarded.
        /// </summary>
        public override void UpdateTriggerStatesForJob(JobKey jobKey, string state)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobTriggerStates));
            query.AddParameter("state", state);
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Updates the fired-trigger entry found by trigger.FireInstanceId, refreshing its
        /// instance, times, state and job columns. Its parameter names differ from those in
        /// InsertFiredTrigger, because they must match the names used in the SqlUpdateFiredTrigger
        /// text.
        /// </summary>
        public override int UpdateFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job, string instanceId)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateFiredTrigger));
            query.AddParameter("instanceName", instanceId);
            query.AddParameter("firedTime", GetDbDateTimeValue(SystemTime.UtcNow()));
            query.AddParameter("scheduledTime", GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            query.AddParameter("entryState", state);
            // With no job given, the job name and group are set to null and both flags to false,
            // the same way InsertFiredTrigger fills them.
            if (job != null)
            {
                query.AddParameter("jobName", trigger.JobKey.Name);
                query.AddParameter("jobGroup", trigger.JobKey.Group);
                query.AddParameter("isNonConcurrent", job.ConcurrentExecutionDisallowed);
                query.AddParameter("requestsRecover", job.RequestsRecovery);
            }
            else
            {
                string jobName = null;
                query.AddParameter("jobName", jobName);
                query.AddParameter("jobGroup", jobName);
                query.AddParameter("isNonConcurrent", false);
                query.AddParameter("requestsRecover", false);
            }
            query.AddParameter("entryId", trigger.FireInstanceId);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Changes the state only when the row's current state equals oldState. A result of 0 means
        /// either the state was different or the trigger does not exist, and this method cannot
        /// tell which.
        /// </summary>
        public override int UpdateTriggerStateFromOtherState(TriggerKey triggerKey, string newState, string oldState)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerStateFromState));
            query.AddParameter("newState", newState);
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            query.AddParameter("oldState", oldState);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Serializes the whole trigger object into a blob row keyed by trigger name and group.
        /// InsertTrigger uses this for triggers that no persistence delegate handles.
        /// </summary>
        public override int InsertBlobTrigger(IOperableTrigger trigger)
        {
            byte[] blobData = SerializeObject(trigger);
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertBlobTrigger));
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            query.AddParameter("blob", blobData);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Replaces the blob with a fresh serialization of the trigger and returns 0 when no blob
        /// row exists for the key.
        /// </summary>
        public override int UpdateBlobTrigger(IOperableTrigger trigger)
        {
            string q = ReplaceTablePrefix(StdAdoConstants.SqlUpdateBlobTrigger);
            byte[] blobData = SerializeObject(trigger);
            ScriptQuery query = new ScriptQuery(q);
            query.AddParameter("blob", blobData);
            query.AddParameter("triggerName", trigger.Key.Name);
            query.AddParameter("triggerGroup", trigger.Key.Group);
            using (SqlDataAgent agent = new SqlDataAgent(base.ConnectionString))
            {
                return agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Lists the fired-trigger entries for one job, or for a whole job group when jobName is
        /// null. In that case only groupName is bound and the group-level query is used.
        /// </summary>
        public override IList<FiredTriggerRecord> SelectFiredTriggerRecordsByJob(string jobName, string groupName)
        {
            IList<FiredTriggerRecord> lst = new List<FiredTriggerRecord>();
            SelectQuery query;

            if (jobName != null)
            {
                query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggersOfJob));
                query.AddParameter("jobName", jobName);
                query.AddParameter("jobGroup", groupName);
            }
            else
            {
                query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggersOfJobGroup));
                query.AddParameter("jobGroup", groupName);
            }

            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();
                        rec.FireInstanceId = reader.GetString("ENTRY_ID");
                        rec.FireInstanceState = reader.GetString("STATE");
                        // A null fired or scheduled time becomes DateTimeOffset.MinValue, so the
                        // record always holds a value.
                        rec.FireTimestamp = GetDateTimeFromDbValue(reader["FIRED_TIME"]) ?? DateTimeOffset.MinValue;
                        rec.ScheduleTimestamp = GetDateTimeFromDbValue(reader["SCHED_TIME"]) ?? DateTimeOffset.MinValue;
                        // PRIORITY is converted with the invariant culture, so it works whichever
                        // numeric type the provider returns.
                        rec.Priority = Convert.ToInt32(reader["PRIORITY"], CultureInfo.InvariantCulture);
                        rec.SchedulerInstanceId = reader.GetString("INSTANCE_NAME");
                        rec.TriggerKey = new TriggerKey(reader.GetString("TRIGGER_NAME"), reader.GetString("TRIGGER_GROUP"));
                        // Entries in the ACQUIRED state skip the job columns, so their JobKey
                        // stays null and both job flags keep their default values.
                        if (!rec.FireInstanceState.Equals("ACQUIRED"))
                        {
                            rec.JobDisallowsConcurrentExecution = GetBooleanFromDbValue(reader["IS_NONCONCURRENT"]);
                            rec.JobRequestsRecovery = GetBooleanFromDbValue(reader["REQUESTS_RECOVERY"]);
                            rec.JobKey = new JobKey(reader.GetString("JOB_NAME"), reader.GetString("JOB_GROUP"));
                        }
                        lst.Add(rec);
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
            return lst;
        }

        /// <summary>
        /// Returns the key of each trigger attached to the job, reading the columns by name. The
        /// query runs on a new SqlDataAgent opened and closed inside this method.
        /// </summary>
        public override IList<TriggerKey> SelectTriggerNamesForJob(ConnectionAndTransactionHolder conn, JobKey jobKey)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForJob));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    // The initial capacity of 10 is only a starting size; the list grows for jobs
                    // with more triggers.
                    List<TriggerKey> list = new List<TriggerKey>(10);
                    while (reader.Read())
                    {
                        string name = reader.GetString("TRIGGER_NAME");
                        string group = reader.GetString("TRIGGER_GROUP");
                        list.Add(new TriggerKey(name, group));
                    }
                    return list;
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

        /// <summary>
        /// Loads the full trigger objects for a job in two phases. First it reads all the keys and
        /// closes the connection, then it loads each trigger with SelectTrigger, so this method
        /// never holds its reader open while those nested loads run. Keys for which SelectTrigger
        /// returns null are skipped, so the result can be shorter than the key list.
        /// </summary>
        public override IList<IOperableTrigger> SelectTriggersForJob(JobKey jobKey, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForJob));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            List<IOperableTrigger> triggers = new List<IOperableTrigger>();
            List<TriggerKey> triggerKeys = new List<TriggerKey>();
            SqlDataAgent agent = new SqlDataAgent(base.ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        // Columns are read by position here (0 is name, 1 is group), while
                        // SelectTriggerNamesForJob reads the same query by column name.
                        triggerKeys.Add(new TriggerKey(reader.GetString(0), reader.GetString(1)));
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
            // Each key causes a separate SelectTrigger call, so a job with n triggers costs one
            // key query plus n trigger loads.
            foreach (TriggerKey item in triggerKeys)
            {
                IOperableTrigger trigger = SelectTrigger(item, triggerPersistenceDelegates, canUseProperties);
                if (trigger != null)
                {
                    triggers.Add(trigger);
                }
            }
            return triggers;
        }
    }
}
