/*
 * Implements the scheduler's persistence operations against SQL Server for a Quartz job store.
 * Each override takes a StdAdoConstants SQL template, passes it through ReplaceTablePrefix, binds
 * named parameters and runs it on a new SqlDataAgent built from ConnectionString, so no connection
 * is kept between calls. Writes use a ScriptQuery with ExecuteNonQuery inside a using block and
 * return the affected-row count. Reads use a SelectQuery, open the connection explicitly, map
 * IDataReader rows into Quartz objects, and close the connection in a finally block. The two
 * row-lock routines retry with one-second pauses and report failure as LockException, and trigger
 * recovery makes a second lookup per row after the first reader's connection is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;
using Quartz;
using Quartz.Collection;
using Quartz.Impl;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Matchers;
using Quartz.Impl.Triggers;
using Quartz.Spi;
using Quartz.Util;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;


namespace FENROBEX.ServerDAL
{
    public partial class PQSSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Passes the connection string and server Guid to FENROBEXServerDAL together with the
        /// fixed name "QuartzScheduler"; the class declares no fields of its own, so every method
        /// reads ConnectionString from the base.
        /// </summary>
        public PQSSQLServerDAL(string connectionString, Guid serverGuid)
            : base(connectionString, serverGuid, "QuartzScheduler")
        {
        }

        /// <summary>
        /// Returns a fresh SqlDataAgent on every call rather than a shared one, so each caller gets
        /// its own agent bound to ConnectionString.
        /// </summary>
        protected override DataAgent GetDataAgent()
        {
            return new SqlDataAgent(ConnectionString);
        }

        public override int UpdateTriggerStatesFromOtherStates(string newState, string oldState1,
                                                               string oldState2)
        {
            int numberOfAffectedRows;

            // The three states are bound by name, so the order of the AddParameter calls does not
            // have to follow their order in the SQL text.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerStatesFromOtherStates));
            query.AddParameter("newState", newState);
            query.AddParameter("oldState1", oldState1);
            query.AddParameter("oldState2", oldState2);

            // The using block disposes the agent even when ExecuteNonQuery throws; the count is
            // kept in a local and returned after disposal.
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                numberOfAffectedRows = dataAgent.ExecuteNonQuery(query);
            }

            return numberOfAffectedRows;
        }

        /// <summary>
        /// Appends misfired trigger keys to the caller's resultList until it holds count entries,
        /// and returns true only when at least one more row existed beyond that limit. Example with
        /// an empty list and count 2: three rows add the first two keys, the third read finds Count
        /// == 2 and returns true without adding it; with exactly two rows the result is false.
        /// </summary>
        public override bool HasMisfiredTriggersInState(string state1, DateTimeOffset ts, int count, IList<TriggerKey> resultList)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectHasMisfiredTriggersInState));
            // The cutoff is bound as ts.UtcTicks, the raw tick count of the UTC instant, not
            // through GetDbDateTimeValue as CountMisfiredTriggersInState does.
            query.AddParameter("nextFireTime", ts.UtcTicks);
            query.AddParameter("state1", state1);

            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            // The connection is opened by hand because the reader needs it to stay open while rows
            // are read; the finally block below closes it on every path.
            dataAgent.OpenConnection();

            bool hasReachedLimit = false;
            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    while (dr.Read() && (hasReachedLimit == false))
                    {
                        // The limit is compared with the list's total size, so entries already in
                        // resultList count toward it; if the list already holds more than count
                        // entries the equality never holds and every row is appended.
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
                }
            }
            catch (Exception e)
            {
                // The exception is passed on to the caller; the finally block still closes the
                // connection as it leaves.
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            return hasReachedLimit;
        }

        /// <summary>
        /// Get the number of triggers in the given states that have
        /// misfired - according to the given timestamp.
        /// </summary>
        public override int CountMisfiredTriggersInState(
            string state1, DateTimeOffset ts)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlCountMisfiredTriggersInStates));
            // Here the timestamp is converted by GetDbDateTimeValue, unlike the raw tick value
            // bound in HasMisfiredTriggersInState.
            query.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            query.AddParameter("state1", state1);

            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            int retValue;
            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        // Convert.ToInt32 with the invariant culture accepts whatever numeric type
                        // the driver returns for the count; a value outside the int range raises
                        // OverflowException.
                        retValue = Convert.ToInt32(dr.GetValue(0), CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // An empty result is treated as an error rather than a count of zero, and
                        // this exception travels through the catch below like any other.
                        throw new Exception("No misfired trigger count returned.");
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
            return retValue;
        }


        /// <summary>
        /// Adds a check-in row for the instance; the check-in time and interval go through the base
        /// class converters GetDbDateTimeValue and GetDbTimeSpanValue before binding.
        /// </summary>
        public override int InsertSchedulerState(string instanceName, DateTimeOffset checkInTime, TimeSpan interval)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertSchedulerState));
            query.AddParameter("instanceName", instanceName);
            query.AddParameter("lastCheckinTime", GetDbDateTimeValue(checkInTime));
            query.AddParameter("checkinInterval", GetDbTimeSpanValue(interval));

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Only the last check-in time is bound besides the instance name, so the stored interval
        /// is left as it is.
        /// </summary>
        public override int UpdateSchedulerState(string instanceName, DateTimeOffset checkInTime)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateSchedulerState));
            query.AddParameter("lastCheckinTime", GetDbDateTimeValue(checkInTime));
            query.AddParameter("instanceName", instanceName);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// A null instanceName selects with the all-instances template and no parameter; any other
        /// value selects with the single-instance template. The list is empty when no rows come
        /// back.
        /// </summary>
        public override IList<SchedulerStateRecord> SelectSchedulerStateRecords(string instanceName)
        {
            List<SchedulerStateRecord> schedulerRecord = new List<SchedulerStateRecord>();
            SelectQuery query;
            if (instanceName != null)
            {
                query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSchedulerState));
                query.AddParameter("instanceName", instanceName);
            }
            else
                query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSchedulerStates));


            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        SchedulerStateRecord rec = new SchedulerStateRecord();
                        rec.SchedulerInstanceId = dr.GetString("INSTANCE_NAME");
                        // Null database values become DateTimeOffset.MinValue and TimeSpan.Zero,
                        // so callers always receive non-null timestamp and interval fields.
                        rec.CheckinTimestamp = GetDateTimeFromDbValue(dr["LAST_CHECKIN_TIME"]) ?? DateTimeOffset.MinValue;
                        rec.CheckinInterval = GetTimeSpanFromDbValue(dr["CHECKIN_INTERVAL"]) ?? TimeSpan.Zero;

                        schedulerRecord.Add(rec);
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
            return schedulerRecord;
        }

        /// <summary>
        /// Makes up to three attempts: select the lock row, and if none is found insert it.
        /// Attempts one and two sleep one second after a failure and retry; a failure on attempt
        /// three throws LockException from the catch block. A successful select, or an insert
        /// returning one row, returns at once.
        /// </summary>
        public override void ExecuteSQLStdRowLock(string lockName, string expandedSQL, string expandedInsertSQL)
        {
            Exception lastFailure = null;
            int i = 0;
            do
            {
                // The counter rises at the top of each pass, so a retry through either continue is
                // counted the same way, and the do-while test sees the updated value.
                i++;
                try
                {
                    SelectQuery query = new SelectQuery(expandedSQL);
                    query.AddParameter("lockName", lockName);
                    using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                    {
                        dataAgent.OpenConnection();

                        bool found;
                        using (IDataReader dr = dataAgent.ExecuteReader(query))
                        {
                            found = dr.Read();
                        }
                        // With no row for the lock name, the insert runs through a second agent
                        // with its own connection while the first agent's connection is still
                        // open.
                        if (found == false)
                        {
                            // insert the row
                            ScriptQuery insertQuery = new ScriptQuery(expandedInsertSQL);
                            insertQuery.AddParameter("lockName", lockName);

                            int res;
                            using (SqlDataAgent dataAgent2 = new SqlDataAgent(ConnectionString))
                            {
                                res = dataAgent2.ExecuteNonQuery(insertQuery);
                            }

                            // Any result other than exactly one inserted row counts as a failed
                            // attempt; this path does not set lastFailure, which only records
                            // thrown exceptions.
                            if (res != 1)
                            {
                                if (i < 3)
                                {
                                    try
                                    {
                                        Thread.Sleep(TimeSpan.FromSeconds(1));
                                    }
                                    catch (ThreadInterruptedException)
                                    {
                                        // Re-interrupts the current thread so the next blocking
                                        // call on it still observes the interruption that was
                                        // caught here.
                                        Thread.CurrentThread.Interrupt();
                                    }
                                    continue;
                                }
                                // Thrown inside the try, so on the third attempt this exception is
                                // caught by the handler below and wrapped in a LockException.
                                throw new Exception(
                                        ReplaceTablePrefix(
                                        "No row exists, and one could not be inserted in table  for lock named: " +
                                        lockName));
                            }
                        }
                    }
                    return;
                }
                catch (Exception sqle)
                {
                    // Keeps only the first exception seen; the LockException thrown on the third
                    // attempt wraps the current exception sqle instead.
                    if (lastFailure == null)
                    {
                        lastFailure = sqle;
                    }
                    if (i < 3)
                    {
                        try
                        {
                            Thread.Sleep(TimeSpan.FromSeconds(1));
                        }
                        catch (ThreadInterruptedException)
                        {
                            Thread.CurrentThread.Interrupt();
                        }
                        continue;
                    }
                    throw new LockException("Failure obtaining db row lock: " + sqle.Message, sqle);
                }
            } while (i < 4);

            throw new LockException(
                "Failure obtaining db row lock, reached maximum number of attempts. Initial exception (if any) attached as root cause.",
                lastFailure);
        }

        /// <summary>
        /// Makes up to two attempts, each an update of the lock row followed by an insert when the
        /// update changed nothing. Any exception from either step is recorded, followed by a
        /// one-second pause and another try.
        /// </summary>
        public override void ExecuteSQLUpdateRowLock(string lockName, string expandedSQL, string expandedInsertSQL)
        {
            int maxTryCount = 2;
            Exception lastHit = null;
            for (int tryCount = 0; tryCount < maxTryCount; tryCount++)
            {
                try
                {
                    // A false result means the update changed no row, which this code treats as
                    // the lock row not existing yet.
                    if (!LockViaUpdate(lockName, expandedSQL))
                    {
                        LockViaInsert(lockName, expandedInsertSQL);
                    }

                }
                catch (Exception e)
                {
                    lastHit = e;
                    // The pause also follows the final failed attempt, so a call that fails twice
                    // waits at least two seconds before throwing.
                    try
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                    catch (ThreadInterruptedException)
                    {
                        Thread.CurrentThread.Interrupt();
                    }
                    continue;
                }
                return;
            }

            // The loop only ends without returning after both attempts threw, so lastHit holds the
            // second failure here.
            if (lastHit != null)
            {
                throw new LockException("Failure obtaining db row lock: " + lastHit.Message, lastHit);
            }
        }

        /// <summary>
        /// Runs the prepared insert for the lock name and throws DataException unless exactly one
        /// row was inserted.
        /// </summary>
        private void LockViaInsert(string lockName, string sql)
        {
            ScriptQuery query = new ScriptQuery(sql);
            query.AddParameter("lockName", lockName);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                int res = dataAgent.ExecuteNonQuery(query);
                if (res != 1)
                {
                    // The message text contains a {0} placeholder in front of LOCKS and is passed
                    // to ReplaceTablePrefix together with the appended lock name.
                    throw new DataException(
                        ReplaceTablePrefix(
                            "No row exists, and one could not be inserted in table {0}LOCKS for lock named: " +
                            lockName));
                }
            }
        }

        /// <summary>
        /// Returns true when the update reported at least one changed row, and false on zero, which
        /// makes the caller fall back to LockViaInsert.
        /// </summary>
        private bool LockViaUpdate(string lockName, string sql)
        {
            ScriptQuery query = new ScriptQuery(sql);
            query.AddParameter("lockName", lockName);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                int res = dataAgent.ExecuteNonQuery(query);
                return res >= 1;
            }
        }

        public override int InsertJobDetail(IJobDetail job, bool canUseProperties)
        {
            // The data map is serialized before the query is built, so a serialization failure
            // stops the call before any database work.
            byte[] data = SerializeJobData(job.JobDataMap, canUseProperties);

            int insertResult;
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertJobDetail));
            query.AddParameter("jobName", job.Key.Name);
            query.AddParameter("jobGroup", job.Key.Group);
            query.AddParameter("jobDescription", job.Description);
            query.AddParameter("jobType", GetStorableJobTypeName(job.JobType));
            query.AddParameter("jobDurable", job.Durable);
            // The parameter named jobVolatile carries ConcurrentExecutionDisallowed and
            // jobStateful carries PersistJobDataAfterExecution; these pairings also appear in
            // UpdateJobDetail and must stay matched.
            query.AddParameter("jobVolatile", job.ConcurrentExecutionDisallowed);
            query.AddParameter("jobStateful", job.PersistJobDataAfterExecution);
            query.AddParameter("jobRequestsRecovery", job.RequestsRecovery);
            query.AddParameter("jobDataMap", data);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                insertResult = dataAgent.ExecuteNonQuery(query);
            }
            return insertResult;
        }

        public override int UpdateJobDetail(IJobDetail job, bool canUseProperties)
        {
            byte[] data = SerializeJobData(job.JobDataMap, canUseProperties);

            int insertResult;

            // Binds the same fields as InsertJobDetail; the job name and group are bound last and
            // select the row to change.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobDetail));
            query.AddParameter("jobDescription", job.Description);
            query.AddParameter("jobType", GetStorableJobTypeName(job.JobType));
            query.AddParameter("jobDurable", job.Durable);
            query.AddParameter("jobVolatile", job.ConcurrentExecutionDisallowed);
            query.AddParameter("jobStateful", job.PersistJobDataAfterExecution);
            query.AddParameter("jobRequestsRecovery", job.RequestsRecovery);
            query.AddParameter("jobDataMap", data);
            query.AddParameter("jobName", job.Key.Name);
            query.AddParameter("jobGroup", job.Key.Group);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                insertResult = dataAgent.ExecuteNonQuery(query);
            }

            return insertResult;
        }

        /// <summary>
        /// Rewrites only the serialized data map of the job matching the key, leaving its other
        /// columns alone, and returns the affected-row count.
        /// </summary>
        public override int UpdateJobData(IJobDetail job, bool canUseProperties)
        {
            byte[] data = SerializeJobData(job.JobDataMap, canUseProperties);

            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobData));
            query.AddParameter("jobDataMap", data);
            query.AddParameter("jobName", job.Key.Name);
            query.AddParameter("jobGroup", job.Key.Group);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Returns true if the query yields any row at all; the row's contents are never read.
        /// </summary>
        public override bool JobExists(JobKey jobKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobExistence));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);

            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        return true;
                    }
                    return false;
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
        /// Returns null when no row matches the key; otherwise builds a JobDetailImpl from the row,
        /// loading the job type through loadHelper by its stored class name.
        /// </summary>
        public override IJobDetail SelectJobDetail(JobKey jobKey, ITypeLoadHelper loadHelper, bool canUseProperties)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobDetail));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);

            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    JobDetailImpl job = null;
                    if (dr.Read())
                    {
                        job = new JobDetailImpl();

                        job.Name = dr.GetString("JOB_NAME");
                        job.Group = dr.GetString("JOB_GROUP");
                        job.Description = dr.GetString("DESCRIPTION");
                        job.JobType = loadHelper.LoadType(dr.GetString("JOB_CLASS_NAME"));
                        job.Durable = GetBooleanFromDbValue(dr["IS_DURABLE"]);
                        job.RequestsRecovery = GetBooleanFromDbValue(dr["REQUESTS_RECOVERY"]);

                        // Column ordinal 6 holds the job data; canUseProperties chooses between
                        // reading it as properties and deserializing it from a blob.
                        IDictionary map = canUseProperties ?
                            GetMapFromProperties(dr, 6, canUseProperties) :
                            GetObjectFromBlob<IDictionary>(dr, 6);

                        if (map != null)
                        {
                            // A JobDataMap is used as it is and any other dictionary is copied
                            // into a new JobDataMap; when map is null the job keeps the data map
                            // it was created with.
                            job.JobDataMap = (map as JobDataMap) ?? new JobDataMap(map);
                        }
                    }

                    return job;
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

        public override int SelectNumJobs()
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectNumJobs));

            int count = 0;
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        // GetInt32 reads the first column directly, so the query must yield a
                        // 32-bit integer; with no row the count stays 0.
                        count = dr.GetInt32(0);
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
            return count;
        }

        /// <summary>
        /// Builds a partial job for the trigger: name, group, durability and recovery flag only,
        /// with no description or data map. The type is loaded only when loadJobType is true.
        /// Returns null when the trigger has no row.
        /// </summary>
        public override IJobDetail SelectJobForTrigger(TriggerKey triggerKey, ITypeLoadHelper loadHelper, bool loadJobType)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobForTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        JobDetailImpl job = new JobDetailImpl();

                        job.Name = dr.GetString("JOB_NAME");
                        job.Group = dr.GetString("JOB_GROUP");
                        job.Durable = GetBooleanFromDbValue(dr["IS_DURABLE"]);
                        if (loadJobType)
                        {
                            job.JobType = loadHelper.LoadType(dr.GetString("JOB_CLASS_NAME"));
                        }
                        job.RequestsRecovery = GetBooleanFromDbValue(dr["REQUESTS_RECOVERY"]);
                        return job;
                    }
                    return null;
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
        /// Builds one recovery trigger per fired-trigger row of this instance that requests
        /// recovery, in two phases. First every row is read into three parallel lists while the
        /// reader is open. Then, after the connection is closed, each trigger's data map is loaded
        /// by its original trigger key and stamped with the original trigger's details.
        /// </summary>
        public override IList<IOperableTrigger> SelectTriggersForRecoveringJobs(bool canUseProperties, string instanceId)
        {
            List<IOperableTrigger> list = new List<IOperableTrigger>();
            List<FiredTriggerRecord> firedList = new List<FiredTriggerRecord>();
            List<TriggerKey> triggerKeyList = new List<TriggerKey>();

            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectInstancesRecoverableFiredTriggers));
            query.AddParameter("instanceName", instanceId);
            query.AddParameter("requestsRecovery", true);

            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    // Seeds a counter from the current UTC ticks and increments it per row to give
                    // unique names within the call: with instance "A" and ticks T, the rows get
                    // recover_A_T, recover_A_T+1 and so on, all in group RECOVERING_JOBS.
                    long dumId = SystemTime.UtcNow().Ticks;
                    while (dr.Read())
                    {
                        string jobName = dr.GetString("JOB_NAME");
                        string jobGroup = dr.GetString("JOB_GROUP");

                        string trigName = dr.GetString("TRIGGER_NAME");
                        string trigGroup = dr.GetString("TRIGGER_GROUP");

                        int priority = Convert.ToInt32(dr["PRIORITY"], CultureInfo.InvariantCulture);
                        // Null fired or scheduled times become DateTimeOffset.MinValue; the
                        // scheduled time is also the recovery trigger's start time.
                        DateTimeOffset firedTime = GetDateTimeFromDbValue(dr["FIRED_TIME"]) ?? DateTimeOffset.MinValue;
                        DateTimeOffset scheduledTime = GetDateTimeFromDbValue(dr["SCHED_TIME"]) ?? DateTimeOffset.MinValue;

                        SimpleTriggerImpl rcvryTrig =
                            new SimpleTriggerImpl(
                                "recover_" + instanceId + "_" + Convert.ToString(dumId++, CultureInfo.InvariantCulture),
                                "RECOVERING_JOBS", scheduledTime);
                        rcvryTrig.JobName = jobName;
                        rcvryTrig.JobGroup = jobGroup;
                        rcvryTrig.Priority = priority;
                        // IgnoreMisfirePolicy keeps the scheduler's misfire handling from changing
                        // the trigger when its start time, the original scheduled time, is already
                        // in the past.
                        rcvryTrig.MisfireInstruction = MisfireInstruction.IgnoreMisfirePolicy;

                        FiredTriggerRecord ftRec = new FiredTriggerRecord();
                        ftRec.FireTimestamp = firedTime;
                        ftRec.ScheduleTimestamp = scheduledTime;

                        // All three lists are appended together, so index i in each refers to the
                        // same fired row in the second phase.
                        firedList.Add(ftRec);
                        list.Add(rcvryTrig);
                        triggerKeyList.Add(new TriggerKey(trigName, trigGroup));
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


            for (int i = 0; i < list.Count; i++)
            {
                IOperableTrigger trigger = list[i];
                TriggerKey key = triggerKeyList[i];
                FiredTriggerRecord ftRec = firedList[i];

                // Each SelectTriggerJobDataMap call makes its own lookup by the original trigger
                // key; it runs after the reader's connection has been closed.
                JobDataMap jd = SelectTriggerJobDataMap(key, canUseProperties);
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_NAME", key.Name);
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_GROUP", key.Group);
                // Both timestamps are written as invariant-culture strings, so a null database
                // time shows up as the text of DateTimeOffset.MinValue.
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_FIRETIME_AS_STRING", Convert.ToString(ftRec.FireTimestamp, CultureInfo.InvariantCulture));
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_SCHEDULED_FIRETIME_AS_STRING", Convert.ToString(ftRec.ScheduleTimestamp, CultureInfo.InvariantCulture));

                trigger.JobDataMap = jd;
            }

            return list;
        }

        public override Quartz.Collection.ISet<JobKey> SelectJobsInGroup(GroupMatcher<JobKey> matcher)
        {
            string sql;
            string groupName;

            // An equality matcher uses the exact-match template with ToSqlEqualsClause; every
            // other operator uses the LIKE template with a pattern from ToSqlLikeClause.
            if (IsMatcherEquals(matcher))
            {
                sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectJobsInGroup);
                groupName = ToSqlEqualsClause(matcher);
            }
            else
            {
                sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectJobsInGroupLike);
                groupName = ToSqlLikeClause(matcher);
            }

            var query = new SelectQuery(sql);
            query.AddParameter("jobGroup", groupName);
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);

            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    Quartz.Collection.HashSet<JobKey> set = new Quartz.Collection.HashSet<JobKey>();
                    while (dr.Read())
                    {
                        // Column 0 is read as the job name and column 1 as the group; the set
                        // drops duplicate keys and is empty when nothing matches.
                        set.Add(new JobKey(dr.GetString(0), dr.GetString(1)));
                    }
                    return set;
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
        /// Turns the matcher into a LIKE pattern: Equality passes the value unchanged, Contains
        /// "abc" gives "%abc%", EndsWith gives "%abc" and StartsWith gives "abc%". The value is not
        /// escaped, so any % or _ inside it keeps its wildcard meaning.
        /// </summary>
        private string ToSqlLikeClause<T>(GroupMatcher<T> matcher) where T : Key<T>
        {
            string pattern;

            if (StringOperator.Equality.Equals(matcher.CompareWithOperator))
            {
                pattern = matcher.CompareToValue;
            }
            else if (StringOperator.Contains.Equals(matcher.CompareWithOperator))
            {
                pattern = "%" + matcher.CompareToValue + "%";
            }
            else if (StringOperator.EndsWith.Equals(matcher.CompareWithOperator))
            {
                pattern = "%" + matcher.CompareToValue;
            }
            else if (StringOperator.StartsWith.Equals(matcher.CompareWithOperator))
            {
                pattern = matcher.CompareToValue + "%";
            }
            else
            {
                // Any other operator fails here before a query is built.
                throw new ArgumentOutOfRangeException("Don't know how to translate " + matcher.CompareWithOperator + " into SQL");
            }

            return pattern;
        }

        /// <summary>
        /// Select all of the distinct job groups that are stored in the
        /// Scheduler.
        /// </summary>
        /// <returns> An array of <see cref="string" /> group names</returns>
        public override IList<string> SelectJobGroups()
        {
            // Returns one string per row from column 0 in reader order, or an empty list when the
            // table has no jobs.
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobGroups));
            SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (IDataReader dr = dataAgent.ExecuteReader(query))
                {
                    List<string> list = new List<string>();
                    while (dr.Read())
                    {
                        list.Add(dr.GetString(0));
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
                dataAgent.CloseConnection();
            }
        }
    }
}
