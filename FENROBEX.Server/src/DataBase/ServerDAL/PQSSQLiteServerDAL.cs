/*
 * Implements the scheduler's job-store database operations against SQLite. Each method fills a
 * ScriptQuery or SelectQuery from a StdAdoConstants SQL template, with the table prefix applied by
 * ReplaceTablePrefix, binds named parameters and runs it on a SQLiteDataAgent built from
 * ConnectionString. Reads open the connection themselves and close it in a finally block, while
 * non-query writes dispose the agent with using. Two row-lock methods retry a select-then-insert
 * or update-then-insert sequence with one-second pauses and raise LockException when their
 * attempts run out. Job writes serialize the JobDataMap to a blob before touching the database,
 * and recovery-trigger selection builds replacement triggers while reading, then attaches job data
 * maps after the reader is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Matchers;
using Quartz.Impl.Triggers;
using Quartz.Spi;
using Quartz.Util;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class PQSSQLiteServerDAL : FENROBEXServerDAL
    {
        private const int MAX_DELETE_ATTEMPTS = 6;
        private const int TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS = 2000;

        /// <summary>
        /// Forwards the connection string and server id to the base class together with the fixed
        /// value "QuartzScheduler"; this class keeps no state of its own beyond what the base
        /// holds.
        /// </summary>
        public PQSSQLiteServerDAL(string connectionString, Guid serverGuid) : base(connectionString, serverGuid, "QuartzScheduler")
        {
        }

        /// <summary>
        /// Returns a new agent on every call, so the caller owns it and must dispose or close it;
        /// the methods below build their agents directly instead of going through here.
        /// </summary>
        protected override DataAgent GetDataAgent()
        {
            return new SQLiteDataAgent(ConnectionString);
        }

        /// <summary>
        /// The result is the affected-row count reported by ExecuteNonQuery; the three states are
        /// bound as named parameters of the shared template.
        /// </summary>
        public override int UpdateTriggerStatesFromOtherStates(string newState, string oldState1, string oldState2)
        {
            var updateQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerStatesFromOtherStates));
            updateQuery.AddParameter("newState", newState);
            updateQuery.AddParameter("oldState1", oldState1);
            updateQuery.AddParameter("oldState2", oldState2);
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(updateQuery);
            }
        }

        /// <summary>
        /// Appends trigger keys to resultList until it holds count entries and returns true only if
        /// another row is still left after that. Example with count 2 and an empty list: with three
        /// matching rows, the first two are added and the third sets the flag, so the result is
        /// true; with exactly two rows the loop ends on Read and the result is false. Entries
        /// already in resultList count toward the limit.
        /// </summary>
        public override bool HasMisfiredTriggersInState(string state1, DateTimeOffset ts, int count, IList<TriggerKey> resultList)
        {
            var selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectHasMisfiredTriggersInState));
            selectQuery.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            selectQuery.AddParameter("state1", state1);
            // The agent is not in a using block; the connection is opened here and released in the
            // finally below, so it closes even if reading throws.
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            var hasReachedLimit = false;
            try
            {
                using (var rs = dataAgent.ExecuteReader(selectQuery))
                {
                    // Read runs before the flag test, so one row beyond the limit is consumed to
                    // detect that more exist.
                    while (rs.Read() && (hasReachedLimit == false))
                    {
                        if (resultList.Count == count)
                        {
                            hasReachedLimit = true;
                        }
                        else
                        {
                            string triggerName = rs.GetString("TRIGGER_NAME");
                            string groupName = rs.GetString("TRIGGER_GROUP");
                            resultList.Add(new TriggerKey(triggerName, groupName));
                        }
                    }
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            return hasReachedLimit;
        }

        /// <summary>
        /// Returns the first column of the first row, converted with the invariant culture; the
        /// return inside try still passes through the finally that closes the connection.
        /// </summary>
        public override int CountMisfiredTriggersInState(string state1, DateTimeOffset ts)
        {
            var selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlCountMisfiredTriggersInStates));
            selectQuery.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            selectQuery.AddParameter("state1", state1);
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (var rs = dataAgent.ExecuteReader(selectQuery))
                {
                    if (rs.Read())
                    {
                        return Convert.ToInt32(rs.GetValue(0), CultureInfo.InvariantCulture);
                    }
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            // Reached only when the reader returned no row at all.
            throw new Exception("No misfired trigger count returned.");
        }

        /// <summary>
        /// Times go through the base-class conversion helpers, the counterparts of the ones
        /// SelectSchedulerStateRecords uses to read them back.
        /// </summary>
        public override int InsertSchedulerState(string instanceName, DateTimeOffset checkInTime, TimeSpan interval)
        {
            var updateQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertSchedulerState));
            updateQuery.AddParameter("instanceName", instanceName);
            updateQuery.AddParameter("lastCheckinTime", GetDbDateTimeValue(checkInTime));
            updateQuery.AddParameter("checkinInterval", GetDbTimeSpanValue(interval));
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(updateQuery);
            }
        }

        /// <summary>
        /// Only the check-in time is rewritten; the interval stored by InsertSchedulerState is left
        /// as it was.
        /// </summary>
        public override int UpdateSchedulerState(string instanceName, DateTimeOffset checkInTime)
        {
            var updateQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateSchedulerState));
            updateQuery.AddParameter("lastCheckinTime", GetDbDateTimeValue(checkInTime));
            updateQuery.AddParameter("instanceName", instanceName);
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(updateQuery);
            }
        }

        /// <summary>
        /// A null instanceName selects the state rows of every instance; any other value uses the
        /// single-instance template with that name bound.
        /// </summary>
        public override IList<SchedulerStateRecord> SelectSchedulerStateRecords(string instanceName)
        {
            List<SchedulerStateRecord> list = new List<SchedulerStateRecord>();
            ScriptQuery selectQuery;
            if (instanceName != null)
            {
                selectQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSchedulerState));
                selectQuery.AddParameter("instanceName", instanceName);
            }
            else
            {
                selectQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSchedulerStates));
            }
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (var rs = dataAgent.ExecuteReader(selectQuery))
                {
                    while (rs.Read())
                    {
                        var rec = new SchedulerStateRecord();

                        rec.SchedulerInstanceId = rs.GetString("INSTANCE_NAME");
                        // When the helper yields null for the stored value, the record gets
                        // DateTimeOffset.MinValue; likewise the interval below falls back to
                        // TimeSpan.Zero.
                        rec.CheckinTimestamp = GetDateTimeFromDbValue(rs["LAST_CHECKIN_TIME"]) ?? DateTimeOffset.MinValue;
                        rec.CheckinInterval = GetTimeSpanFromDbValue(rs["CHECKIN_INTERVAL"]) ?? TimeSpan.Zero;
                        list.Add(rec);
                    }
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
            return list;
        }

        /// <summary>
        /// Makes at most three attempts: count rises at the top of each pass, and attempts one and
        /// two may sleep and continue, while a failure on the third throws. A passing attempt
        /// returns as soon as the lock row is found or inserted.
        /// </summary>
        public override void ExecuteSQLStdRowLock(string lockName, string expandedSQL, string expandedInsertSQL)
        {
            Exception initCause = null;

            // attempt lock up to three times (to work-around possible race conditions
            // in inserting the lock row the first time running)
            int count = 0;
            do
            {
                count++;
                try
                {
                    // check for the lock row first
                    var selectQ = new SelectQuery(expandedSQL);
                    selectQ.AddParameter("lockName", lockName);

                    using (var dataAgent = new SQLiteDataAgent(ConnectionString))
                    {
                        dataAgent.OpenConnection();
                        bool rs;
                        // Only whether a row exists matters; the reader is disposed before any
                        // insert is tried.
                        using (var selectReader = dataAgent.ExecuteReader(selectQ))
                        {
                            rs = selectReader.Read();
                        }

                        if (!rs)
                        {
                            var q = new ScriptQuery(expandedInsertSQL);
                            q.AddParameter("lockName", lockName);

                            int res;
                            // The insert runs on a second agent while the outer agent's connection
                            // is still open.
                            using (var ds = new SQLiteDataAgent(ConnectionString))
                            {
                                res = ds.ExecuteNonQuery(q);
                            }

                            // Any count other than exactly one inserted row is treated as a failed
                            // insert.
                            if (res != 1)
                            {
                                if (count < 3)
                                {
                                    // pause a bit to give another thread some time to commit the insert of the new lock row
                                    try
                                    {
                                        Thread.Sleep(TimeSpan.FromSeconds(1));
                                    }
                                    catch (ThreadInterruptedException)
                                    {
                                        // Re-interrupts the thread so the interrupt is not lost
                                        // and the next blocking call on this thread sees it.
                                        Thread.CurrentThread.Interrupt();
                                    }

                                    // try again ...
                                    continue;
                                }
                                // This throw is inside the try, so the catch below receives it and
                                // wraps it in a LockException.
                                throw new Exception(
                                    ReplaceTablePrefix("No row exists, and one could not be inserted in table  for lock named: " + lockName));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only the first failure is stored; the LockException thrown on the third
                    // attempt wraps the latest exception e instead.
                    if (initCause == null)
                    {
                        initCause = e;
                    }

                    if (count < 3)
                    {
                        // pause a bit to give another thread some time to commit the insert of the new lock row
                        try
                        {
                            Thread.Sleep(TimeSpan.FromSeconds(1));
                        }
                        catch (ThreadInterruptedException)
                        {
                            Thread.CurrentThread.Interrupt();
                        }

                        // try again ...
                        continue;
                    }
                    throw new LockException("Failure obtaining db row lock: " + e.Message, e);
                }

                return;
            } while (count < 4);

            throw new LockException("Failure obtaining db row lock, reached maximum number of attempts. Initial exception (if any) attached as root cause.",
                initCause);
        }


        /// <summary>
        /// Tries up to two times to take the lock by updating its row and, if no row was updated,
        /// inserting one. Any exception is stored, followed by a one-second pause and another pass.
        /// If both passes fail, a LockException wraps the last exception, since initCause is
        /// overwritten on each failure.
        /// </summary>
        public override void ExecuteSQLUpdateRowLock(string lockName, string expandedSQL, string expandedInsertSQL)
        {
            const int MAX_ATTEMPTS = 2;

            Exception initCause = null;

            for (int i = 0; i < MAX_ATTEMPTS; i++)
            {
                try
                {
                    // Update comes first so that the common case, an existing lock row, needs a
                    // single statement.
                    if (!LockViaUpdate(lockName, expandedSQL))
                    {
                        // no row was updated, insert the lock row
                        LockViaInsert(lockName, expandedInsertSQL);
                    }
                }
                catch (Exception sqle)
                {
                    initCause = sqle;

                    // pause a bit to give another thread some time to commit the insert of the new lock row
                    try
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                    catch (ThreadInterruptedException)
                    {
                        Thread.CurrentThread.Interrupt();
                    }

                    // try again ...
                    continue;
                }
                return;
            }

            if (initCause != null)
            {
                throw new LockException("Failure obtaining db row lock: " + initCause.Message, initCause);
            }
        }

        /// <summary>
        /// Throws DataException unless exactly one row was inserted; the {0} in the message goes
        /// through ReplaceTablePrefix just like the SQL templates.
        /// </summary>
        private void LockViaInsert(string lockName, string sql)
        {
            var q = new ScriptQuery(sql);
            q.AddParameter("lockName", lockName);
            using (var ds = new SQLiteDataAgent(ConnectionString))
            {
                if (ds.ExecuteNonQuery(q) != 1)
                {
                    throw new DataException(ReplaceTablePrefix("No row exists, and one could not be inserted in table {0}LOCKS for lock named: "
                                                               + lockName));
                }
            }
        }

        /// <summary>
        /// Returns true when one or more rows were updated; false tells the caller that the lock
        /// row is absent and must be inserted.
        /// </summary>
        private bool LockViaUpdate(string lockName, string sql)
        {
            var q = new ScriptQuery(sql);
            q.AddParameter("lockName", lockName);
            using (var ds = new SQLiteDataAgent(ConnectionString))
            {
                int res = ds.ExecuteNonQuery(q);
                return res >= 1;
            }
        }


        /// <summary>
        /// The map is serialized before the query is built, so a serialization failure ends the
        /// call before the database is touched. Returns the inserted-row count.
        /// </summary>
        public override int InsertJobDetail(IJobDetail job, bool canUseProperties)
        {
            byte[] baos = SerializeJobData(job.JobDataMap, canUseProperties);

            int insertResult;
            var insertJobDetailQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertJobDetail));
            insertJobDetailQuery.AddParameter("jobName", job.Key.Name);
            insertJobDetailQuery.AddParameter("jobGroup", job.Key.Group);
            insertJobDetailQuery.AddParameter("jobDescription", job.Description);
            insertJobDetailQuery.AddParameter("jobType", GetStorableJobTypeName(job.JobType));
            insertJobDetailQuery.AddParameter("jobDurable", job.Durable);
            // The jobVolatile and jobStateful parameters carry ConcurrentExecutionDisallowed and
            // PersistJobDataAfterExecution respectively.
            insertJobDetailQuery.AddParameter("jobVolatile", job.ConcurrentExecutionDisallowed);
            insertJobDetailQuery.AddParameter("jobStateful", job.PersistJobDataAfterExecution);
            insertJobDetailQuery.AddParameter("jobRequestsRecovery", job.RequestsRecovery);
            insertJobDetailQuery.AddParameter("jobDataMap", baos);
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                insertResult = dataAgent.ExecuteNonQuery(insertJobDetailQuery);
            }
            return insertResult;
        }

        /// <summary>
        /// Rewrites every stored column of the job matched by name and group, which are bound last;
        /// the result is the affected-row count, so 0 means no row matched.
        /// </summary>
        public override int UpdateJobDetail(IJobDetail job, bool canUseProperties)
        {
            byte[] baos = SerializeJobData(job.JobDataMap, canUseProperties);

            int updateResult;
            var updateJobDetailQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobDetail));
            updateJobDetailQuery.AddParameter("jobDescription", job.Description);
            updateJobDetailQuery.AddParameter("jobType", GetStorableJobTypeName(job.JobType));
            updateJobDetailQuery.AddParameter("jobDurable", job.Durable);
            updateJobDetailQuery.AddParameter("jobVolatile", job.ConcurrentExecutionDisallowed);
            updateJobDetailQuery.AddParameter("jobStateful", job.PersistJobDataAfterExecution);
            updateJobDetailQuery.AddParameter("jobRequestsRecovery", job.RequestsRecovery);
            updateJobDetailQuery.AddParameter("jobDataMap", baos);
            updateJobDetailQuery.AddParameter("jobName", job.Key.Name);
            updateJobDetailQuery.AddParameter("jobGroup", job.Key.Group);
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                updateResult = dataAgent.ExecuteNonQuery(updateJobDetailQuery);
            }
            return updateResult;
        }

        /// <summary>
        /// Replaces only the serialized data-map blob of the job with this key, leaving its other
        /// columns unchanged.
        /// </summary>
        public override int UpdateJobData(IJobDetail job, bool canUseProperties)
        {
            byte[] baos = SerializeJobData(job.JobDataMap, canUseProperties);

            int updateResult;

            var updateJobDataQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobData));
            updateJobDataQuery.AddParameter("jobDataMap", baos);
            updateJobDataQuery.AddParameter("jobName", job.Key.Name);
            updateJobDataQuery.AddParameter("jobGroup", job.Key.Group);
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                updateResult = dataAgent.ExecuteNonQuery(updateJobDataQuery);
            }
            return updateResult;
        }

        /// <summary>
        /// True when the query yields at least one row, false otherwise.
        /// </summary>
        public override bool JobExists(JobKey jobKey)
        {
            var selectJobExistenceQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobExistence));
            selectJobExistenceQuery.AddParameter("jobName", jobKey.Name);
            selectJobExistenceQuery.AddParameter("jobGroup", jobKey.Group);
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (var rs = dataAgent.ExecuteReader(selectJobExistenceQuery))
                {
                    return rs.Read();
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Returns null when no row matches the key. Otherwise it rebuilds the job from name,
        /// group, description, class name, durability, recovery flag and data map, with the class
        /// name resolved through loadHelper.
        /// </summary>
        public override IJobDetail SelectJobDetail(JobKey jobKey, ITypeLoadHelper loadHelper, bool canUseProperties)
        {
            var selectJobDetailQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobDetail));
            selectJobDetailQuery.AddParameter("jobName", jobKey.Name);
            selectJobDetailQuery.AddParameter("jobGroup", jobKey.Group);

            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (var rs = dataAgent.ExecuteReader(selectJobDetailQuery))
                {
                    JobDetailImpl job = null;
                    if (rs.Read())
                    {
                        job = new JobDetailImpl();
                        job.Name = rs.GetString("JOB_NAME");
                        job.Group = rs.GetString("JOB_GROUP");
                        job.Description = rs.GetString("DESCRIPTION");
                        job.JobType = loadHelper.LoadType(rs.GetString("JOB_CLASS_NAME"));
                        job.Durable = GetBooleanFromDbValue(rs["IS_DURABLE"]);
                        job.RequestsRecovery = GetBooleanFromDbValue(rs["REQUESTS_RECOVERY"]);
                        // Ordinal 6 is the position of the data-map column in the template's
                        // select list; reordering that list would break this read.
                        IDictionary map = canUseProperties
                            ? GetMapFromProperties(rs, 6, canUseProperties)
                            : GetObjectFromBlob<IDictionary>(rs, 6);

                        if (map != null)
                        {
                            // A map that is already a JobDataMap is used as is, and any other
                            // dictionary is wrapped; a null map leaves the job's own default in
                            // place.
                            job.JobDataMap = ((map as JobDataMap) ?? new JobDataMap(map));
                        }
                    }
                    return job;
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Returns a lighter job than SelectJobDetail, without description or data map, or null
        /// when the trigger key matches no row. With loadJobType false, JobType is left unset and
        /// no type loading happens.
        /// </summary>
        public override IJobDetail SelectJobForTrigger(TriggerKey triggerKey, ITypeLoadHelper loadHelper, bool loadJobType)
        {
            var selectJobForTriggerQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobForTrigger));
            selectJobForTriggerQuery.AddParameter("triggerName", triggerKey.Name);
            selectJobForTriggerQuery.AddParameter("triggerGroup", triggerKey.Group);
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (var rs = dataAgent.ExecuteReader(selectJobForTriggerQuery))
                {
                    if (rs.Read())
                    {
                        JobDetailImpl job = new JobDetailImpl();
                        job.Name = rs.GetString("JOB_NAME");
                        job.Group = rs.GetString("JOB_GROUP");
                        job.Durable = GetBooleanFromDbValue(rs["IS_DURABLE"]);
                        if (loadJobType)
                        {
                            job.JobType = loadHelper.LoadType(rs.GetString("JOB_CLASS_NAME"));
                        }

                        job.RequestsRecovery = GetBooleanFromDbValue(rs["REQUESTS_RECOVERY"]);

                        return job;
                    }
                    return null;
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// An equality matcher uses the exact-match template with ToSqlEqualsClause; every other
        /// operator uses the LIKE template with a pattern from ToSqlLikeClause. Columns 0 and 1 of
        /// each row give the job name and group, and the hash set drops duplicate keys.
        /// </summary>
        public override Quartz.Collection.ISet<JobKey> SelectJobsInGroup(GroupMatcher<JobKey> matcher)
        {
            string selectJobsInGroupSql;
            string matcherValue;
            if (IsMatcherEquals(matcher))
            {
                selectJobsInGroupSql = ReplaceTablePrefix(StdAdoConstants.SqlSelectJobsInGroup);
                matcherValue = ToSqlEqualsClause(matcher);
            }
            else
            {
                selectJobsInGroupSql = ReplaceTablePrefix(StdAdoConstants.SqlSelectJobsInGroupLike);
                matcherValue = ToSqlLikeClause(matcher);
            }
            var selectJobsInGroupQuery = new SelectQuery(selectJobsInGroupSql);
            selectJobsInGroupQuery.AddParameter("jobGroup", matcherValue);
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            
            try
            { 
                using (var rs = dataAgent.ExecuteReader(selectJobsInGroupQuery))
                {
                    Quartz.Collection.HashSet<JobKey> jobNames = new Quartz.Collection.HashSet<JobKey>();
                    while (rs.Read())
                    {
                        jobNames.Add(new JobKey(rs.GetString(0), rs.GetString(1)));
                    }
                    return jobNames;
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Turns the matcher into a LIKE pattern: for the value "abc", Contains gives "%abc%",
        /// EndsWith "%abc", StartsWith "abc%", and Equality passes "abc" through. Any other
        /// operator throws ArgumentOutOfRangeException.
        /// </summary>
        private string ToSqlLikeClause<T>(GroupMatcher<T> matcher) where T : Key<T>
        {
            string compareToValue;
            if (StringOperator.Equality.Equals(matcher.CompareWithOperator))
            {
                compareToValue = matcher.CompareToValue;
            }
            else if (StringOperator.Contains.Equals(matcher.CompareWithOperator))
            {
                compareToValue = '%' + matcher.CompareToValue + '%';
            }
            else if (StringOperator.EndsWith.Equals(matcher.CompareWithOperator))
            {
                compareToValue = '%' + matcher.CompareToValue;
            }
            else if (StringOperator.StartsWith.Equals(matcher.CompareWithOperator))
            {
                compareToValue = matcher.CompareToValue + '%';
            }
            else
            {
                throw new ArgumentOutOfRangeException("Don't know how to translate " + matcher.CompareWithOperator + " into SQL");
            }
            return compareToValue;
        }

        /// <summary>
        /// Collects column 0 of each row in the order the query returns them; the result is empty
        /// when no rows exist.
        /// </summary>
        public override IList<string> SelectJobGroups()
        {
            var selectJobGroupsQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobGroups));
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (var rs = dataAgent.ExecuteReader(selectJobGroupsQuery))
                {
                    IList<string> list = new List<string>();
                    while (rs.Read())
                    {
                        list.Add(rs.GetString(0));
                    }
                    return list;
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }



        /// <summary>
        /// Runs in two phases. The first reads the fired-trigger rows of instanceId that request
        /// recovery and builds a one-shot replacement trigger for each, recording the original key
        /// and times in lists kept parallel by index. The second, after the connection is closed,
        /// loads each original trigger's data map, adds the original identity and times, and
        /// attaches it to its replacement.
        /// </summary>
        public override IList<IOperableTrigger> SelectTriggersForRecoveringJobs(bool canUseProperties, string instanceId)
        {
            List<IOperableTrigger> list = new List<IOperableTrigger>();
            List<FiredTriggerRecord> firedTriggerRecs = new List<FiredTriggerRecord>();
            List<TriggerKey> firedTriggerKeys = new List<TriggerKey>();

            var selectInstancesRecoverableFiredTriggers = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectInstancesRecoverableFiredTriggers));
            selectInstancesRecoverableFiredTriggers.AddParameter("instanceName", instanceId);
            // Binding true restricts the rows to fired triggers whose jobs asked for recovery.
            selectInstancesRecoverableFiredTriggers.AddParameter("requestsRecovery", true);
            var dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (var rs = dataAgent.ExecuteReader(selectInstancesRecoverableFiredTriggers))
                {
                    // Seeded from the current UTC ticks and incremented once per row, so names
                    // within one call differ: for instance "node1" and a seed of 1000, the
                    // triggers are recover_node1_1000, recover_node1_1001 and so on.
                    long recoverIds = SystemTime.UtcNow().Ticks;

                    while (rs.Read())
                    {
                        string jobName = rs.GetString("JOB_NAME");
                        string jobGroup = rs.GetString("JOB_GROUP");
                        string trigName = rs.GetString("TRIGGER_NAME");
                        string trigGroup = rs.GetString("TRIGGER_GROUP");
                        int priority = Convert.ToInt32(rs["PRIORITY"], CultureInfo.InvariantCulture);
                        DateTimeOffset firedTime = GetDateTimeFromDbValue(rs["FIRED_TIME"]) ?? DateTimeOffset.MinValue;
                        DateTimeOffset scheduledTime = GetDateTimeFromDbValue(rs["SCHED_TIME"]) ?? DateTimeOffset.MinValue;

                        // The replacement starts at the original scheduled time and goes into the
                        // RECOVERING_JOBS group under the original job's name and group.
                        SimpleTriggerImpl rcvryTrig = new SimpleTriggerImpl("recover_" + instanceId + "_" + Convert.ToString(recoverIds++, CultureInfo.InvariantCulture), "RECOVERING_JOBS", scheduledTime);
                        rcvryTrig.JobName = jobName;
                        rcvryTrig.JobGroup = jobGroup;
                        rcvryTrig.Priority = priority;
                        // Ignoring misfire policy lets the trigger fire even though its start
                        // time, the original scheduled time, is already past.
                        rcvryTrig.MisfireInstruction = MisfireInstruction.IgnoreMisfirePolicy;

                        FiredTriggerRecord rec = new FiredTriggerRecord();

                        rec.ScheduleTimestamp = scheduledTime;
                        rec.FireTimestamp = firedTime;

                        firedTriggerRecs.Add(rec);

                        list.Add(rcvryTrig);
                        firedTriggerKeys.Add(new TriggerKey(trigName, trigGroup));
                    }
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            // Done after the reader is closed because SelectTriggerJobDataMap runs its own query;
            // index i picks matching entries because each row appended to all three lists at once.
            for (int i = 0; i < list.Count; ++i)
            {
                var trigger = list[i];
                var triggerKey = firedTriggerKeys[i];
                FiredTriggerRecord ftRec = firedTriggerRecs[i];
                var jd = SelectTriggerJobDataMap(triggerKey, canUseProperties);

                // These keys let the recovered job see which trigger originally fired it and when;
                // the timestamps are written as invariant-culture strings.
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_NAME",  triggerKey.Name);
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_GROUP", triggerKey.Group);
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_FIRETIME_AS_STRING", Convert.ToString(ftRec.FireTimestamp, CultureInfo.InvariantCulture));
                jd.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_SCHEDULED_FIRETIME_AS_STRING", Convert.ToString(ftRec.ScheduleTimestamp, CultureInfo.InvariantCulture));
                trigger.JobDataMap = jd;
            }
            return list;
        }
    }
}
