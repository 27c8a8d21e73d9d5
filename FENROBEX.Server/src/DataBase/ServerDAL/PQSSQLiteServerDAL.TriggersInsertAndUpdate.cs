/*
 * Stores and reads Quartz scheduler trigger, job and fired-trigger data in SQLite for the job
 * store, using the SQL texts from StdAdoConstants after passing them through ReplaceTablePrefix.
 * Each method builds its query, binds named parameters, and opens its own SQLiteDataAgent on
 * ConnectionString, so no connection or transaction is shared between calls. Read methods open the
 * connection explicitly and close it in a finally block once the reader is done; write methods
 * dispose the agent with using and return the affected row count. Writing a trigger takes two
 * steps: first the common trigger row, then either a serialized blob row or the extended
 * properties of the matching persistence delegate. SerializeJobData and the job data reader must
 * agree on the canUseProperties flag for a stored map to read back correctly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using Quartz;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Triggers;
using Quartz.Spi;
using Quartz.Util;

namespace FENROBEX.Server.DataBase.ServerDAL  
{
    /// <summary>
    /// SQLite ADO.NET implementation of common job store adapter.
    /// </summary>
    public partial class PQSSQLiteServerDAL : FENROBEXServerDAL
    {
        public override JobDataMap SelectTriggerJobDataMap(TriggerKey triggerKey, bool canUseProperties)
        {
            // Looks up the stored job data of a single trigger by its name and group.
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerData));
            selectQuery.AddParameter("triggerName", triggerKey.Name);
            selectQuery.AddParameter("triggerGroup", triggerKey.Group);
            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader dr = agent.ExecuteReader(selectQuery))
                {
                    // A missing trigger and a stored null map both fall through to the empty
                    // JobDataMap at the end, so callers never get null.
                    if (dr.Read())
                    {
                        IDictionary map;
                        // The flag must match the one used when the map was written: the
                        // properties form and the serialized-object form are decoded differently.
                        if (canUseProperties)
                        {
                            map = GetMapFromProperties(dr, 0, true);
                        }
                        else
                        {
                            map = GetObjectFromBlob<IDictionary>(dr, 0);
                        }
                        if (map != null)
                        {
                            // Keeps the deserialized instance when it is already a JobDataMap, and
                            // otherwise wraps the plain dictionary in a new one.
                            return map as JobDataMap ?? new JobDataMap(map);
                        }
                    }
                }
                return new JobDataMap();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closing here also runs after the early return inside the reader block, so every
                // path releases the connection.
                agent.CloseConnection();
            }
        }

        public override int SelectNumJobs()
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectNumJobs));
            int count = 0;

            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader dr = agent.ExecuteReader(selectQuery))
                {
                    // A count query yields one row; the zero default only applies if no row comes
                    // back.
                    if (dr.Read())
                    {
                        count = dr.GetInt32(0);
                    }
                    return count;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                agent.CloseConnection();
            }
        }

        public override int SelectNumTriggersForJob(JobKey jobKey)
        {

            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectNumTriggersForJob));
            selectQuery.AddParameter("jobName", jobKey.Name);
            selectQuery.AddParameter("jobGroup", jobKey.Group);

            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader dr = agent.ExecuteReader(selectQuery))
                {
                    if (dr.Read())
                    {
                        // Convert accepts whatever numeric type the provider hands back for the
                        // count, such as a 64-bit integer, where GetInt32 would expect an exact
                        // type.
                        return Convert.ToInt32(dr.GetValue(0), CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                agent.CloseConnection();
            }

        }

        public override IList<TriggerKey> SelectTriggersInState(string state)
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInState));
            selectQuery.AddParameter("state", state);

            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader dr = agent.ExecuteReader(selectQuery))
                {
                    List<TriggerKey> list = new List<TriggerKey>();
                    while (dr.Read())
                    {
                        // Column 0 holds the trigger name and column 1 the group, in the order the
                        // state query selects them.
                        list.Add(new TriggerKey(dr.GetString(0), dr.GetString(1)));
                    }
                    return list;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                agent.CloseConnection();
            }
        }

        public override int DeleteJobDetail(JobKey jobKey)
        {

            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteJobDetail));
            scriptQuery.AddParameter("jobName", jobKey.Name);
            scriptQuery.AddParameter("jobGroup", jobKey.Group);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                // Returns the number of deleted rows, so 0 means no job had that name and group.
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override void ClearData()
        {
            // The deletes are collected in order and passed to the agent together, so the list
            // order is the execution order.
            List<ScriptQuery> commands = new List<ScriptQuery>();

            // delete from the children first, so we don't get constraint violations
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllSimpleTriggers));
            commands.Add(query);

            query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllSimpropTriggers));
            commands.Add(query);

            query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllCronTriggers));
            commands.Add(query);

            query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllBlobTriggers));
            commands.Add(query);

            // Trigger rows go after every per-type child table and before job details, because
            // each trigger row carries the job name and group it belongs to.
            query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllTriggers));
            commands.Add(query);

            query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllJobDetails));
            commands.Add(query);

            // Calendars and paused groups are not referenced by the rows deleted above, so they
            // come last.
            query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllCalendars));
            commands.Add(query);

            query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteAllPausedTriggerGrps));
            commands.Add(query);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(commands);
            }
        }

        public override int InsertPausedTriggerGroup(string groupName)
        {
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertPausedTriggerGroup));
            scriptQuery.AddParameter("triggerGroup", groupName);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                // Records the group as paused by inserting a row; IsTriggerGroupPaused later
                // treats the presence of that row as the paused flag.
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override bool TriggerExists(TriggerKey triggerKey)
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerExistence));
            selectQuery.AddParameter("triggerName", triggerKey.Name);
            selectQuery.AddParameter("triggerGroup", triggerKey.Group);

            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader dr = agent.ExecuteReader(selectQuery))
                {
                    // Existence is simply whether the query returns any row; the row's contents
                    // are not read.
                    if (dr.Read())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                agent.CloseConnection();
            }
        }

        public override bool IsTriggerGroupPaused(string groupName)
        {
            SelectQuery scriptQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectPausedTriggerGroup));
            scriptQuery.AddParameter("triggerGroup", groupName);

            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader dr = agent.ExecuteReader(scriptQuery))
                {
                    // True when at least one paused-group row matches the group name.
                    return dr.Read();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                agent.CloseConnection();
            }
        }

        public override IList<FiredTriggerRecord> SelectFiredTriggerRecordsByJob(string jobName, string groupName)
        {
            IList<FiredTriggerRecord> lst = new List<FiredTriggerRecord>();

            SelectQuery selectQuery;

            // A null job name switches to the query that returns fired records for every job in
            // the group, and only the group parameter is bound.
            if (jobName != null)
            {
                selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggersOfJob));
                selectQuery.AddParameter("jobName", jobName);
                selectQuery.AddParameter("jobGroup", groupName);
            }
            else
            {
                selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggersOfJobGroup));
                selectQuery.AddParameter("jobGroup", groupName);
            }

            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (IDataReader dr = agent.ExecuteReader(selectQuery))
                {
                    while (dr.Read())
                    {
                        // Null fire or schedule times in the row become DateTimeOffset.MinValue,
                        // so the record never holds a null timestamp.
                        FiredTriggerRecord rec = new FiredTriggerRecord
                        {
                            FireInstanceId = dr.GetString("ENTRY_ID"),
                            FireInstanceState = dr.GetString("STATE"),
                            FireTimestamp = GetDateTimeFromDbValue(dr["FIRED_TIME"]) ?? DateTimeOffset.MinValue,
                            ScheduleTimestamp = GetDateTimeFromDbValue(dr["SCHED_TIME"]) ?? DateTimeOffset.MinValue,
                            Priority = Convert.ToInt32(dr["PRIORITY"], CultureInfo.InvariantCulture),
                            SchedulerInstanceId = dr.GetString("INSTANCE_NAME"),
                            TriggerKey = new TriggerKey(dr.GetString("TRIGGER_NAME"), dr.GetString("TRIGGER_GROUP"))
                        };
                        // Records still in the ACQUIRED state skip the job columns, so their
                        // JobKey and job flags keep their defaults; every other state fills them
                        // in.
                        if (!rec.FireInstanceState.Equals("ACQUIRED"))
                        {
                            rec.JobDisallowsConcurrentExecution = GetBooleanFromDbValue(dr["IS_NONCONCURRENT"]);
                            rec.JobRequestsRecovery = GetBooleanFromDbValue(dr["REQUESTS_RECOVERY"]);
                            rec.JobKey = new JobKey(dr.GetString("JOB_NAME"), dr.GetString("JOB_GROUP"));
                        }
                        lst.Add(rec);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                agent.CloseConnection();
            }
            return lst;
        }

        public override int InsertTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail,
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            byte[] data = null;
            // An empty map is stored as a null column, not as a serialized empty map.
            if (trigger.JobDataMap.Count > 0)
            {
                data = SerializeJobData(trigger.JobDataMap, canUseProperties);
            }

            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertTrigger));
            DateTimeOffset? nextFireTimeUtc = trigger.GetNextFireTimeUtc();
            // Triggers other than SimpleTriggerImpl whose next fire time has already passed are
            // moved forward before storing. Example: an hourly trigger due at 09:00, inserted at
            // 11:30, is advanced to 10:00, then 11:00, then 12:00, and 12:00 is stored as the next
            // fire time.
            if (!(trigger is SimpleTriggerImpl))
            {
                while (nextFireTimeUtc.HasValue && nextFireTimeUtc.Value.UtcDateTime < DateTime.UtcNow)
                {
                    // Triggered is called with a null calendar, so calendar exclusions are not
                    // checked while advancing; the loop ends once the next fire time is no longer
                    // in the past, or is null.
                    trigger.Triggered(null);
                    nextFireTimeUtc = trigger.GetNextFireTimeUtc();
                }
            }
            scriptQuery.AddParameter("triggerName", trigger.Key.Name);
            scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);
            scriptQuery.AddParameter("triggerJobName", trigger.JobKey.Name);
            scriptQuery.AddParameter("triggerJobGroup", trigger.JobKey.Group);
            scriptQuery.AddParameter("triggerDescription", trigger.Description);
            scriptQuery.AddParameter("triggerNextFireTime", GetDbDateTimeValue(nextFireTimeUtc));
            // The previous fire time is read after the loop, so it reflects any advancing done
            // there.
            scriptQuery.AddParameter("triggerPreviousFireTime", GetDbDateTimeValue(trigger.GetPreviousFireTimeUtc()));
            scriptQuery.AddParameter("triggerState", state);
            const string paramType = "triggerType";
            // A delegate that handles this trigger type supplies the type discriminator; without
            // one the trigger is stored as the literal type BLOB.
            ITriggerPersistenceDelegate tDel = FindTriggerPersistenceDelegate(trigger, triggerPersistenceDelegates);
            string typeValue = "BLOB";
            if (tDel != null)
            {
                typeValue = tDel.GetHandledTriggerTypeDiscriminator();
            }
            scriptQuery.AddParameter(paramType, typeValue);

            scriptQuery.AddParameter("triggerStartTime", GetDbDateTimeValue(trigger.StartTimeUtc));
            scriptQuery.AddParameter("triggerEndTime", GetDbDateTimeValue(trigger.EndTimeUtc));
            scriptQuery.AddParameter("triggerCalendarName", trigger.CalendarName);
            scriptQuery.AddParameter("triggerMisfireInstruction", trigger.MisfireInstruction);
            scriptQuery.AddParameter("triggerJobJobDataMap", data);
            scriptQuery.AddParameter("triggerPriority", trigger.Priority);

            int insertResult;
            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                // The common trigger row is written before any child row, in line with ClearData
                // removing child rows before trigger rows.
                insertResult = agent.ExecuteNonQuery(scriptQuery);
            }

            // Without a delegate the whole trigger object is serialized into the blob table; with
            // one, the delegate writes its own type-specific row.
            if (tDel == null)
            {
                InsertBlobTrigger(trigger);
            }
            else
            {
                tDel.InsertExtendedTriggerProperties(trigger, state, jobDetail);
            }
            // Only the count from the main trigger row is returned; the row count of the child
            // insert is discarded.
            return insertResult;
        }

        public override int InsertFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job, string instanceId)
        {
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertFiredTrigger));
            scriptQuery.AddParameter("triggerEntryId", trigger.FireInstanceId);
            scriptQuery.AddParameter("triggerName", trigger.Key.Name);
            scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);
            scriptQuery.AddParameter("triggerInstanceName", instanceId);
            // The fire time is the current clock, and the scheduled time is whatever next fire
            // time the trigger reports at the moment of the call.
            scriptQuery.AddParameter("triggerFireTime", GetDbDateTimeValue(SystemTime.UtcNow()));
            scriptQuery.AddParameter("triggerScheduledTime", GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            scriptQuery.AddParameter("triggerState", state);
            // A null job leaves the job name and group null and writes both job flags as false.
            if (job != null)
            {
                scriptQuery.AddParameter("triggerJobName", trigger.JobKey.Name);
                scriptQuery.AddParameter("triggerJobGroup", trigger.JobKey.Group);
                scriptQuery.AddParameter("triggerJobStateful", job.ConcurrentExecutionDisallowed);
                scriptQuery.AddParameter("triggerJobRequestsRecovery", job.RequestsRecovery);
            }
            else
            {
                string n = null;
                scriptQuery.AddParameter("triggerJobName", n);
                scriptQuery.AddParameter("triggerJobGroup", n);
                scriptQuery.AddParameter("triggerJobStateful", false);
                scriptQuery.AddParameter("triggerJobRequestsRecovery", false);
            }
            scriptQuery.AddParameter("triggerPriority", trigger.Priority);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override int UpdateTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail,
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            // The map's Dirty flag selects between the query that rewrites the stored job data and
            // the one that leaves that column untouched.
            bool updateJobData = trigger.JobDataMap.Dirty;
            byte[] data = null;
            // A dirty but empty map binds null, which clears the stored data instead of keeping
            // the old value.
            if (updateJobData && trigger.JobDataMap.Count > 0)
            {
                data = SerializeJobData(trigger.JobDataMap, canUseProperties);
            }

            string addendum;
            if (updateJobData)
            {
                addendum = ReplaceTablePrefix(StdAdoConstants.SqlUpdateTrigger);
            }
            else
            {
                addendum = ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerSkipData);
            }

            ScriptQuery scriptQuery = new ScriptQuery(addendum);
            scriptQuery.AddParameter("triggerJobName", trigger.JobKey.Name);
            scriptQuery.AddParameter("triggerJobGroup", trigger.JobKey.Group);
            scriptQuery.AddParameter("triggerDescription", trigger.Description);
            scriptQuery.AddParameter("triggerNextFireTime", GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            scriptQuery.AddParameter("triggerPreviousFireTime", GetDbDateTimeValue(trigger.GetPreviousFireTimeUtc()));
            scriptQuery.AddParameter("triggerState", state);
            // The type discriminator is chosen as in InsertTrigger, so an update can change which
            // child table is expected for the trigger.
            ITriggerPersistenceDelegate tDel = FindTriggerPersistenceDelegate(trigger, triggerPersistenceDelegates);
            string typeValue = "BLOB";
            if (tDel != null)
            {
                typeValue = tDel.GetHandledTriggerTypeDiscriminator();
            }
            scriptQuery.AddParameter("triggerType", typeValue);
            scriptQuery.AddParameter("triggerStartTime", GetDbDateTimeValue(trigger.StartTimeUtc));
            scriptQuery.AddParameter("triggerEndTime", GetDbDateTimeValue(trigger.EndTimeUtc));
            scriptQuery.AddParameter("triggerCalendarName", trigger.CalendarName);
            scriptQuery.AddParameter("triggerMisfireInstruction", trigger.MisfireInstruction);
            scriptQuery.AddParameter("triggerPriority", trigger.Priority);
            // Both branches bind the trigger name and group last; these identify the row being
            // updated, and only the dirty branch also binds the job data.
            if (updateJobData)
            {
                scriptQuery.AddParameter("triggerJobJobDataMap", data);
                scriptQuery.AddParameter("triggerName", trigger.Key.Name);
                scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);
            }
            else
            {
                scriptQuery.AddParameter("triggerName", trigger.Key.Name);
                scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);
            }

            int insertResult;
            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                insertResult = agent.ExecuteNonQuery(scriptQuery);
            }

            // After the main row, either the blob row is rewritten or the delegate updates its own
            // row, as in InsertTrigger.
            if (tDel == null)
            {
                UpdateBlobTrigger(trigger);
            }
            else
            {
                tDel.UpdateExtendedTriggerProperties(trigger, state, jobDetail);
            }
            // Returns only the affected row count of the main trigger update.
            return insertResult;
        }

        public override int UpdateTriggerState(TriggerKey triggerKey, string state)
        {
            // Sets the state unconditionally, whatever the trigger's current state; the returned
            // count is 0 when no trigger has that key.
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerState));
            scriptQuery.AddParameter("state", state);
            scriptQuery.AddParameter("triggerName", triggerKey.Name);
            scriptQuery.AddParameter("triggerGroup", triggerKey.Group);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override void UpdateTriggerStatesForJob(JobKey jobKey, string state)
        {
            // Changes the state of every trigger that points at the job; the number of affected
            // rows is not returned.
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobTriggerStates));
            scriptQuery.AddParameter("state", state);
            scriptQuery.AddParameter("jobName", jobKey.Name);
            scriptQuery.AddParameter("jobGroup", jobKey.Group);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override int UpdateFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job, string instanceId)
        {
            // The record to update is found by the trigger's FireInstanceId, bound last as
            // entryId; the fired time is reset to the current clock.
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateFiredTrigger));
            scriptQuery.AddParameter("instanceName", instanceId);
            scriptQuery.AddParameter("firedTime", GetDbDateTimeValue(SystemTime.UtcNow()));
            scriptQuery.AddParameter("scheduledTime", GetDbDateTimeValue(trigger.GetNextFireTimeUtc()));
            scriptQuery.AddParameter("entryState", state);
            // A null job writes null job name and group and false for both flags, as in
            // InsertFiredTrigger.
            if (job != null)
            {
                scriptQuery.AddParameter("jobName", trigger.JobKey.Name);
                scriptQuery.AddParameter("jobGroup", trigger.JobKey.Group);
                scriptQuery.AddParameter("isNonConcurrent", job.ConcurrentExecutionDisallowed);
                scriptQuery.AddParameter("requestsRecover", job.RequestsRecovery);
            }
            else
            {
                string n = null;
                scriptQuery.AddParameter("jobName", n);
                scriptQuery.AddParameter("JobGroup", n);
                scriptQuery.AddParameter("isNonConcurrent", false);
                scriptQuery.AddParameter("requestsRecover", false);
            }
            scriptQuery.AddParameter("entryId", trigger.FireInstanceId);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override int UpdateTriggerStateFromOtherState(TriggerKey triggerKey, string newState, string oldState)
        {
            // The state only changes while the trigger is still in oldState, so a result of 0
            // means the trigger is missing or has already moved to another state.
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerStateFromState));
            scriptQuery.AddParameter("newState", newState);
            scriptQuery.AddParameter("triggerName", triggerKey.Name);
            scriptQuery.AddParameter("triggerGroup", triggerKey.Group);
            scriptQuery.AddParameter("oldState", oldState);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override int InsertBlobTrigger(IOperableTrigger trigger)
        {
            // Serializes the whole trigger object, so the blob row captures the trigger's full
            // state as it is at this call.
            byte[] data = SerializeObject(trigger);
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertBlobTrigger));
            scriptQuery.AddParameter("triggerName", trigger.Key.Name);
            scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);
            scriptQuery.AddParameter("blob", data);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override int UpdateBlobTrigger(IOperableTrigger trigger)
        {
            // Rewrites the blob of an existing row keyed by trigger name and group; it returns 0
            // when no blob row exists for that key.
            String updateBlobTriggerSql = ReplaceTablePrefix(StdAdoConstants.SqlUpdateBlobTrigger);
            byte[] data = SerializeObject(trigger);
            ScriptQuery scriptQuery = new ScriptQuery(updateBlobTriggerSql);
            scriptQuery.AddParameter("blob", data);
            scriptQuery.AddParameter("triggerName", trigger.Key.Name);
            scriptQuery.AddParameter("triggerGroup", trigger.Key.Group);

            using (SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString))
            {
                return agent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override IList<TriggerKey> SelectTriggerNamesForJob(ConnectionAndTransactionHolder conn, JobKey jobKey)
        {
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForJob));
            scriptQuery.AddParameter("jobName", jobKey.Name);
            scriptQuery.AddParameter("jobGroup", jobKey.Group);

            SQLiteDataAgent agent = new SQLiteDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                // Rows are read by column name via the StdAdoConstants names, not by position.
                using (IDataReader dr = agent.ExecuteReader(scriptQuery))
                {
                    // The capacity of 10 is only a starting size; the list grows to hold every
                    // matching trigger.
                    var list = new List<TriggerKey>(10);
                    while (dr.Read())
                    {
                        string triggerName = dr.GetString(StdAdoConstants.ColumnTriggerName);
                        string triggerGroup = dr.GetString(StdAdoConstants.ColumnTriggerGroup);
                        list.Add(new TriggerKey(triggerName, triggerGroup));
                    }
                    return list;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                agent.CloseConnection();
            }
        }
    }
}
