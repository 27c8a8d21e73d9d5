/*
 * Implements the PostgreSQL form of the server data-access layer: it overrides base DAL methods
 * that persist trigger states, scheduler check-ins, row locks and job details using Quartz's
 * StdAdoConstants SQL texts. Each public method takes one of those texts, rewrites it with
 * ReplaceTablePrefix, binds named parameters and runs it on a new PostgreSQLDataAgent built from
 * the inherited ConnectionString. Statements that only change rows run ExecuteNonQuery inside a
 * using block and return the affected row count. Reads open the connection explicitly, consume an
 * IDataReader, and close the connection in a finally block. The two row-lock methods wrap select,
 * update and insert steps in retry loops with one-second pauses and report failure as
 * LockException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using System.Globalization;

using Common.Logging;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;

using Quartz;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Matchers;
using Quartz.Collection;
using Quartz.Spi;
using Quartz.Impl.Triggers;
using Quartz.Impl;
using Quartz.Util;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        private const int MAX_DELETE_ATTEMPTS = 6;
        private const int TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS = 2000;

        public FENROBEXPostgreSQLServerDAL(string connectionString, Guid serverGuid)
            : base(connectionString, serverGuid, "QuartzScheduler")
        {
        }

        protected override DataAgent GetDataAgent()
        {
            // Each call yields a new agent bound to the inherited connection string; nothing is
            // cached, so disposing the returned agent is up to the caller.
            return new PostgreSQLDataAgent(this.ConnectionString);
        }

        public override int UpdateTriggerStatesFromOtherStates(string newState, string oldState1, string oldState2)
        {
            int rows = -1;
            // The SQL text is passed through ReplaceTablePrefix before use, as with every query
            // built here; the new state and the two old states are bound by name.
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateTriggerStatesFromOtherStates));
            scriptQuery.AddParameter("newState", newState);
            scriptQuery.AddParameter("oldState1", oldState1);
            scriptQuery.AddParameter("oldState2", oldState2);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                // The -1 initial value is never returned: either ExecuteNonQuery's row count
                // replaces it or the exception propagates out of the method.
                rows = dataAgent.ExecuteNonQuery(scriptQuery);
            }
            return rows;
        }
        
        public override bool HasMisfiredTriggersInState(string state1, DateTimeOffset ts, int count, IList<TriggerKey> resultList)
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectHasMisfiredTriggersInState));
            selectQuery.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            selectQuery.AddParameter("state1", state1);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            // The connection is opened explicitly and closed only in the finally block, so it
            // stays open while the reader is consumed and is closed on every exit path, including
            // exceptions.
            dataAgent.OpenConnection();

            bool hasReachedLimit = false;
            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // Reading stops at the first row that arrives once resultList already holds
                    // count keys; that row is not added. Example with count 2 and three matching
                    // rows: rows one and two are added, row three sets the flag and the method
                    // returns true; with exactly two rows it returns false.
                    while (dataReader.Read() && (hasReachedLimit == false))
                    {
                        // The test is equality against the list's total size, including any keys
                        // the caller added beforehand, so a list that already holds more than
                        // count entries never trips the limit and collects every row.
                        if (resultList.Count == count)
                        {
                            hasReachedLimit = true;
                        }
                        else
                        {
                            string triggerName = dataReader.GetString("TRIGGER_NAME");
                            string triggerGroup = dataReader.GetString("TRIGGER_GROUP");
                            resultList.Add(new TriggerKey(triggerName, triggerGroup));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            // True means at least one matching row was left out because the list was full; false
            // means every matching row was collected.
            return hasReachedLimit;
        }
        
        public override int CountMisfiredTriggersInState(string state1, DateTimeOffset ts)
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlCountMisfiredTriggersInStates));
            selectQuery.AddParameter("nextFireTime", GetDbDateTimeValue(ts));
            selectQuery.AddParameter("state1", state1);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    if (dataReader.Read())
                    {
                        // Only the first column of the first row is read; Convert.ToInt32 with the
                        // invariant culture turns whatever numeric type the provider returns into
                        // an int, and returning here still runs the finally block.
                        return Convert.ToInt32(dataReader.GetValue(0), CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            // Reached only when the query produced no row at all, after the finally block has
            // already closed the connection.
            throw new Exception("No misfired trigger count returned.");
        }
        
        public override int InsertSchedulerState(string instanceName, DateTimeOffset checkInTime, TimeSpan interval)
        {
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertSchedulerState));
            scriptQuery.AddParameter("instanceName", instanceName);
            scriptQuery.AddParameter("lastCheckinTime", GetDbDateTimeValue(checkInTime));
            // The interval is bound through GetDbTimeSpanValue and the time through
            // GetDbDateTimeValue; SelectSchedulerStateRecords reads these columns back with
            // GetTimeSpanFromDbValue and GetDateTimeFromDbValue.
            scriptQuery.AddParameter("checkinInterval", GetDbTimeSpanValue(interval));

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }
        
        public override int UpdateSchedulerState(string instanceName, DateTimeOffset checkInTime)
        {
            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateSchedulerState));
            scriptQuery.AddParameter("lastCheckinTime", GetDbDateTimeValue(checkInTime));
            scriptQuery.AddParameter("instanceName", instanceName);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        public override IList<SchedulerStateRecord> SelectSchedulerStateRecords(string instanceName)
        {
            List<SchedulerStateRecord> schedulerStates = new List<SchedulerStateRecord>();

            ScriptQuery scriptQuery;
            // A null instanceName selects every scheduler's state rows through the plural query
            // and binds no parameter; any other value filters to that one instance.
            if (instanceName != null)
            {
                scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSchedulerState));
                scriptQuery.AddParameter("instanceName", instanceName);
            }
            else
            {
                scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectSchedulerStates));
            }

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(scriptQuery))
                {
                    while (dataReader.Read())
                    {
                        SchedulerStateRecord record = new SchedulerStateRecord();

                        record.SchedulerInstanceId = dataReader.GetString("INSTANCE_NAME");
                        // NULL check-in time or interval columns fall back to
                        // DateTimeOffset.MinValue and TimeSpan.Zero, so every record carries
                        // non-null values.
                        record.CheckinTimestamp = GetDateTimeFromDbValue(dataReader["LAST_CHECKIN_TIME"]) ?? DateTimeOffset.MinValue;
                        record.CheckinInterval = GetTimeSpanFromDbValue(dataReader["CHECKIN_INTERVAL"]) ?? TimeSpan.Zero;

                        schedulerStates.Add(record);
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            return schedulerStates;
        }
        
        public override void ExecuteSQLStdRowLock(string lockName, string expandedSQL, string expandedInsertSQL)
        {
            Exception originalException = null;
            // n counts attempts and is incremented before any work, so the checks of n < 3 allow a
            // retry only after attempts one and two; the third failure ends the method.
            int n = 0;
            do
            {
                n++;
                try
                {
                    SelectQuery selectQuery = new SelectQuery(expandedSQL);
                    selectQuery.AddParameter("lockName", lockName);

                    using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                    {
                        // The select runs on this agent's connection while the insert below uses a
                        // separate agent, so the two statements do not share a connection.
                        dataAgent.OpenConnection();

                        bool found;
                        using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                        {
                            // Only whether a row exists matters; its contents are never read.
                            found = dataReader.Read();
                        }

                        if (!found)
                        {
                            // insert it
                            ScriptQuery scriptQuery = new ScriptQuery(expandedInsertSQL);
                            scriptQuery.AddParameter("lockName", lockName);

                            int rowsAffected;
                            using (PostgreSQLDataAgent subDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                            {
                                rowsAffected = subDataAgent.ExecuteNonQuery(scriptQuery);
                            }

                            // Anything other than exactly one inserted row counts as failure: on
                            // attempts one and two it sleeps a second and retries via continue,
                            // which jumps to the while test.
                            if (rowsAffected != 1)
                            {
                                if (n < 3)
                                {
                                    try
                                    {
                                        Thread.Sleep(TimeSpan.FromSeconds(1.0));
                                    }
                                    catch (ThreadInterruptedException)
                                    {
                                        // Re-raising the interrupt on the current thread keeps its
                                        // interrupted status, so a later blocking call still sees
                                        // it rather than it being swallowed here.
                                        Thread.CurrentThread.Interrupt();
                                    }

                                    continue;
                                }
                                // This exception is thrown inside the try, so the catch below
                                // receives it and, with n at 3, wraps it in a LockException.
                                throw new Exception(ReplaceTablePrefix("No row exists, and one could not be inserted in table  for lock named: " + lockName));
                            }
                        }
                    }
                }
                catch (Exception sqle)
                {
                    // Only the first failure is kept as originalException; on the third attempt
                    // the LockException wraps the current exception instead.
                    if (originalException == null)
                    {
                        originalException = sqle;
                    }

                    if (n < 3)
                    {
                        try
                        {
                            Thread.Sleep(TimeSpan.FromSeconds(1.0));
                        }
                        catch (ThreadInterruptedException)
                        {
                            Thread.CurrentThread.Interrupt();
                        }
                        continue;
                    }
                    throw new LockException("Failure obtaining db row lock: " + sqle.Message, sqle);
                }

                // Reached when the select found a row or the insert added one, ending the method
                // without further attempts.
                return;
            } while (n < 4);
            throw new LockException("Failure obtaining db row lock, reached maximum number of attempts. Initial exception (if any) attached as root cause.", originalException);
        }

        public override void ExecuteSQLUpdateRowLock(string lockName, string expandedSQL, string expandedInsertSQL)
        {
            // http://jira.terracotta.org/jira/browse/QTZ-183
            // This method as aheavy-handed implement of PESSIMISTIC ROW LOCKING.
            // As such it's easy to get into a deadlock situation when working with a
            // a Serializable Transaction Isolation, a Cluster, and multiple threads per
            // Quartz Instance
            int numberOfTimesToTry = 2;
            // Overwritten on each failure, so after two failed attempts the exception wrapped in
            // the LockException is the one from the second attempt.
            Exception originalException = null;

            for (int i = 0; i < numberOfTimesToTry; ++i)
            {
                try
                {
                    // An update that touches no row means the lock row is missing, so it is
                    // inserted; LockViaInsert throws unless exactly one row is added, which counts
                    // as a failed attempt.
                    if (LockViaUpdate(lockName, expandedSQL) == false)
                    {
                        LockViaInsert(lockName, expandedInsertSQL);
                    }
                }
                catch (Exception sqle)
                {
                    originalException = sqle;

                    try
                    {
                        // The one-second pause also runs after the final failed attempt, just
                        // before the loop ends and the LockException is thrown.
                        Thread.Sleep(TimeSpan.FromSeconds(1.0));
                    }
                    catch (ThreadInterruptedException)
                    {
                        Thread.CurrentThread.Interrupt();
                    }

                    continue;
                }
                // Success on either attempt returns at once, so the check below runs only after
                // both attempts failed.
                return;
            }
            if (originalException != null)
            {
                throw new LockException("Failure obtaining db row lock: " + originalException.Message, originalException);
            }
        }
        
        private void LockViaInsert(string lockName, string sql)
        {
            ScriptQuery scriptQuery = new ScriptQuery(sql);
            scriptQuery.AddParameter("lockName", lockName);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                int insertResult = dataAgent.ExecuteNonQuery(scriptQuery);
                if (insertResult != 1)
                {
                    // The message is passed through ReplaceTablePrefix, the same call applied to
                    // the SQL texts, after the lock name has been appended.
                    throw new DataException(ReplaceTablePrefix("No row exists, and one could not be inserted in table {0}LOCKS for lock named: " + lockName));
                }
            }
        }

        private bool LockViaUpdate(string lockName, string sql)
        {
            ScriptQuery scriptQuery = new ScriptQuery(sql);
            scriptQuery.AddParameter("lockName", lockName);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                // Any positive row count counts as success, so an update matching several rows
                // still returns true; zero tells ExecuteSQLUpdateRowLock to insert the row.
                return (dataAgent.ExecuteNonQuery(scriptQuery) >= 1);
            }
        }
        
        public override int InsertJobDetail(IJobDetail job, bool canUseProperties)
        {
            // The job data map is serialized first with SerializeJobData, passing canUseProperties
            // along, and the resulting bytes are bound as the jobDataMap parameter.
            byte[] buf = SerializeJobData(job.JobDataMap, canUseProperties);

            int rows;

            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertJobDetail));
            scriptQuery.AddParameter("jobName", job.Key.Name);
            scriptQuery.AddParameter("jobGroup", job.Key.Group);
            scriptQuery.AddParameter("jobDescription", job.Description);
            scriptQuery.AddParameter("jobType", GetStorableJobTypeName(job.JobType));
            scriptQuery.AddParameter("jobDurable", job.Durable);
            scriptQuery.AddParameter("jobVolatile", job.ConcurrentExecutionDisallowed);
            scriptQuery.AddParameter("jobStateful", job.PersistJobDataAfterExecution);
            scriptQuery.AddParameter("jobRequestsRecovery", job.RequestsRecovery);
            scriptQuery.AddParameter("jobDataMap", buf);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                rows = dataAgent.ExecuteNonQuery(scriptQuery);
            }

            return rows;
        }
        
        public override int UpdateJobDetail(IJobDetail job, bool canUseProperties)
        {
            byte[] buf = SerializeJobData(job.JobDataMap, canUseProperties);

            int rows;

            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobDetail));
            scriptQuery.AddParameter("jobDescription", job.Description);
            scriptQuery.AddParameter("jobType", GetStorableJobTypeName(job.JobType));
            scriptQuery.AddParameter("jobDurable", job.Durable);
            scriptQuery.AddParameter("jobVolatile", job.ConcurrentExecutionDisallowed);
            scriptQuery.AddParameter("jobStateful", job.PersistJobDataAfterExecution);
            scriptQuery.AddParameter("jobRequestsRecovery", job.RequestsRecovery);
            scriptQuery.AddParameter("jobDataMap", buf);
            scriptQuery.AddParameter("jobName", job.Key.Name);
            scriptQuery.AddParameter("jobGroup", job.Key.Group);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                rows = dataAgent.ExecuteNonQuery(scriptQuery);
            }

            return rows;
        }
        
        public override int UpdateJobData(IJobDetail job, bool canUseProperties)
        {
            // Binds only the serialized map and the job key, whereas UpdateJobDetail also binds
            // description, type and the flag values.
            byte[] buf = SerializeJobData(job.JobDataMap, canUseProperties);

            ScriptQuery scriptQuery = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobData));
            scriptQuery.AddParameter("jobDataMap", buf);
            scriptQuery.AddParameter("jobName", job.Key.Name);
            scriptQuery.AddParameter("jobGroup", job.Key.Group);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                return dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }
        
        public override bool JobExists(JobKey jobKey)
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobExistence));
            selectQuery.AddParameter("jobName", jobKey.Name);
            selectQuery.AddParameter("jobGroup", jobKey.Group);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // Existence is decided by whether the query returns any row; the row's values
                    // are never read, and the finally block still closes the connection after
                    // either return.
                    if (dataReader.Read())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }
        
        public override IJobDetail SelectJobDetail(JobKey jobKey, ITypeLoadHelper loadHelper, bool canUseProperties)
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobDetail));
            selectQuery.AddParameter("jobName", jobKey.Name);
            selectQuery.AddParameter("jobGroup", jobKey.Group);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // Stays null when no row matches, so an unknown key yields null rather than an
                    // exception.
                    JobDetailImpl job = null;
                    if (dataReader.Read())
                    {
                        job = new JobDetailImpl();
                        job.Name = dataReader.GetString("JOB_NAME");
                        job.Group = dataReader.GetString("JOB_GROUP");
                        job.Description = dataReader.GetString("DESCRIPTION");
                        // The stored class name is resolved to a Type through the supplied
                        // loadHelper.
                        job.JobType = loadHelper.LoadType(dataReader.GetString("JOB_CLASS_NAME"));
                        job.Durable = GetBooleanFromDbValue(dataReader["IS_DURABLE"]);
                        job.RequestsRecovery = GetBooleanFromDbValue(dataReader["REQUESTS_RECOVERY"]);

                        // Column ordinal 6 holds the job data; with canUseProperties it is read
                        // through GetMapFromProperties, otherwise it is deserialized from a blob
                        // with GetObjectFromBlob.
                        IDictionary map = canUseProperties ?
                            (IDictionary)GetMapFromProperties(dataReader, 6, canUseProperties) :
                            (IDictionary)GetObjectFromBlob<IDictionary>(dataReader, 6);

                        if (map != null)
                        {
                            // A map that is already a JobDataMap is used as is; any other
                            // dictionary is wrapped in a new JobDataMap, and a null map leaves the
                            // job's data map untouched.
                            job.JobDataMap = map as JobDataMap ?? new JobDataMap(map);
                        }
                    }
                    return job;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }
        
        public override IJobDetail SelectJobForTrigger(TriggerKey triggerKey, ITypeLoadHelper loadHelper, bool loadJobType)
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobForTrigger));
            selectQuery.AddParameter("triggerName", triggerKey.Name);
            selectQuery.AddParameter("triggerGroup", triggerKey.Group);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // Builds a lighter job than SelectJobDetail: no description or data map is
                    // read, and JobType stays unset when loadJobType is false, which skips the
                    // type load.
                    if (dataReader.Read())
                    {
                        JobDetailImpl job = new JobDetailImpl();

                        job.Name = dataReader.GetString("JOB_NAME");
                        job.Group = dataReader.GetString("JOB_GROUP");
                        job.Durable = GetBooleanFromDbValue(dataReader["IS_DURABLE"]);
                        if (loadJobType)
                        {
                            job.JobType = loadHelper.LoadType(dataReader.GetString("JOB_CLASS_NAME"));
                        }
                        job.RequestsRecovery = GetBooleanFromDbValue(dataReader["REQUESTS_RECOVERY"]);

                        return job;
                    }
                    else
                    {
                        // A trigger key with no matching job row yields null.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }
        
        public override Quartz.Collection.ISet<JobKey> SelectJobsInGroup(GroupMatcher<JobKey> matcher)
        {
            string sql;
            string select;
            // An equality matcher uses the exact-match query with ToSqlEqualsClause; every other
            // operator uses the LIKE query with a pattern from ToSqlLikeClause, both bound to the
            // same jobGroup parameter.
            if (this.IsMatcherEquals(matcher))
            {
                sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectJobsInGroup);
                select = ToSqlEqualsClause(matcher);
            }
            else
            {
                sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectJobsInGroupLike);
                select = ToSqlLikeClause(matcher);
            }


            SelectQuery selectQuery = new SelectQuery(sql);
            selectQuery.AddParameter("jobGroup", select);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // A set is returned, so duplicate name and group pairs collapse into one key;
                    // columns are read by ordinal, name first and group second.
                    Quartz.Collection.HashSet<JobKey> ret = new Quartz.Collection.HashSet<JobKey>();

                    while (dataReader.Read())
                    {
                        ret.Add(new JobKey(dataReader.GetString(0), dataReader.GetString(1)));
                    }

                    return ret;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        private string ToSqlLikeClause<T>(GroupMatcher<T> matcher)
            where T : Key<T>
        {
            string retValue;

            // Maps each string operator to a LIKE pattern by adding % wildcards. Example with
            // value "rep": Contains gives %rep%, EndsWith gives %rep, StartsWith gives rep%, and
            // Equality leaves rep unchanged so it is matched as written.
            if (StringOperator.Equality.Equals(matcher.CompareWithOperator))
            {
                retValue = matcher.CompareToValue;
            }
            else if (StringOperator.Contains.Equals(matcher.CompareWithOperator))
            {
                retValue = "%" + matcher.CompareToValue + "%";
            }
            else if (StringOperator.EndsWith.Equals(matcher.CompareWithOperator))
            {
                retValue = "%" + matcher.CompareToValue;
            }
            else if (StringOperator.StartsWith.Equals(matcher.CompareWithOperator))
            {
                retValue = matcher.CompareToValue + "%";
            }
            else
            {
                // Any other operator has no pattern translation here and raises
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException("Don't know how to translate " + matcher.CompareWithOperator + " into SQL");
            }

            return retValue;
        }
        
        public override IList<string> SelectJobGroups()
        {
            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectJobGroups));

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    var groupNames = new List<string>();
                    while (dataReader.Read())
                    {
                        // Group names come from the first column and keep the order in which the
                        // query returns them.
                        groupNames.Add(dataReader.GetString(0));
                    }

                    return groupNames;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }
        
        public override IList<IOperableTrigger> SelectTriggersForRecoveringJobs(bool canUseProperties, string instanceId)
        {
            List<IOperableTrigger> retValue = new List<IOperableTrigger>();
            List<FiredTriggerRecord> firedTriggerRecords = new List<FiredTriggerRecord>();
            // The three lists grow together, one entry per row, so index i in each refers to the
            // same fired trigger in the second loop below.
            List<TriggerKey> triggerKeys = new List<TriggerKey>();

            SelectQuery selectQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectInstancesRecoverableFiredTriggers));
            selectQuery.AddParameter("instanceName", instanceId);
            // Binds the instance name and a true requestsRecovery flag to the
            // recoverable-fired-triggers query.
            selectQuery.AddParameter("requestsRecovery", true);

            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();

            try
            {
                using (IDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    // Seeded with the current UTC tick count and incremented per row, so each
                    // recovery trigger in one call gets a distinct name. Example: with seed 1000
                    // and instance A, rows get recover_A_1000, then recover_A_1001.
                    long recoverIds = SystemTime.UtcNow().Ticks;
                    while (dataReader.Read())
                    {
                        var jobName = dataReader.GetString("JOB_NAME");
                        var jobGroup = dataReader.GetString("JOB_GROUP");
                        var trigName = dataReader.GetString("TRIGGER_NAME");
                        var trigGroup = dataReader.GetString("TRIGGER_GROUP");
                        int priority = Convert.ToInt32(dataReader["PRIORITY"], CultureInfo.InvariantCulture);
                        // NULL fire or scheduled times become DateTimeOffset.MinValue; the
                        // scheduled time also becomes the new trigger's start time.
                        DateTimeOffset firedTime = GetDateTimeFromDbValue(dataReader["FIRED_TIME"]) ?? DateTimeOffset.MinValue;
                        DateTimeOffset scheduledTime = GetDateTimeFromDbValue(dataReader["SCHED_TIME"]) ?? DateTimeOffset.MinValue;

                        SimpleTriggerImpl rcvryTrig = new SimpleTriggerImpl("recover_" + instanceId + "_" + Convert.ToString(recoverIds++, CultureInfo.InvariantCulture), SchedulerConstants.DefaultRecoveryGroup, scheduledTime);
                        rcvryTrig.JobName = jobName;
                        rcvryTrig.JobGroup = jobGroup;
                        rcvryTrig.Priority = priority;
                        // Each recovery trigger targets the original job, copies its priority and
                        // ignores misfire policy, so misfire handling does not alter it.
                        rcvryTrig.MisfireInstruction = MisfireInstruction.IgnoreMisfirePolicy;

                        FiredTriggerRecord firedTriggerRecord = new FiredTriggerRecord()
                        {
                            ScheduleTimestamp = scheduledTime,
                            FireTimestamp = firedTime
                        };
                        firedTriggerRecords.Add(firedTriggerRecord);
                        retValue.Add(rcvryTrig);
                        triggerKeys.Add(new TriggerKey(trigName, trigGroup));
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                dataAgent.CloseConnection();
            }

            // Runs after the reader is disposed and the connection closed, so the connection is
            // not held while SelectTriggerJobDataMap is called once per trigger.
            for (int i = 0; i < retValue.Count; i++)
            {
                IOperableTrigger trigger = retValue[i];
                TriggerKey key = triggerKeys[i];
                FiredTriggerRecord ftRec = firedTriggerRecords[i];
                // Starts from the original trigger's data map, then records the original trigger
                // name, group, fire time and scheduled time as invariant-culture strings under the
                // SchedulerConstants keys, so this information travels with the recovery trigger.
                JobDataMap jd = SelectTriggerJobDataMap(key, canUseProperties);
                jd.Put(SchedulerConstants.FailedJobOriginalTriggerName, key.Name);
                jd.Put(SchedulerConstants.FailedJobOriginalTriggerGroup, key.Group);
                jd.Put(SchedulerConstants.FailedJobOriginalTriggerFiretime, Convert.ToString(ftRec.FireTimestamp, CultureInfo.InvariantCulture));
                jd.Put(SchedulerConstants.FailedJobOriginalTriggerScheduledFiretime, Convert.ToString(ftRec.ScheduleTimestamp, CultureInfo.InvariantCulture));

                // The recovery trigger's data map is replaced wholesale by this enriched copy of
                // the original trigger's map.
                trigger.JobDataMap = jd;
            }

            return retValue;
        }
    }
}
