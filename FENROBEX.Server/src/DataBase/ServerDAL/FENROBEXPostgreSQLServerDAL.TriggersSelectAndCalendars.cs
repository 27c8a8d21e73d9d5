/*
 * Reads and writes Quartz trigger, fired-trigger and calendar rows in PostgreSQL, using the
 * StdAdoConstants SQL after ReplaceTablePrefix has filled in the table prefix. Each method builds
 * a query with named parameters, creates its own PostgreSQLDataAgent on ConnectionString, reads
 * rows through an IDataReader, and releases the agent in a finally block or a using block.
 * SelectTriggersForJob and SelectTriggersForCalendar first collect trigger keys and close their
 * connection, then call SelectTrigger once per key, and each of those calls opens a connection of
 * its own. SelectTrigger rebuilds a trigger either by deserializing a blob row or through
 * TriggerBuilder and a matching persistence delegate. Calendars are stored with SerializeObject
 * and read back with GetObjectFromBlob.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using Quartz;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Matchers;
using Quartz.Spi;
using Quartz.Util;
using static Quartz.Impl.AdoJobStore.AdoConstants;
namespace FENROBEX.Server.DataBase.ServerDAL
{
    /// <summary>
    /// FENROBEXPostgreSQLServerDAL:
    /// This class handle quartz related DAO activities using Npgsql library 
    /// </summary>
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Loads every trigger that points at the given job. The keys are read in full and the
        /// connection is closed before any trigger is loaded, so only one connection is held at a
        /// time. A key whose trigger can no longer be loaded (SelectTrigger returns null) is left
        /// out of the result.
        /// </summary>
        public override IList<IOperableTrigger> SelectTriggersForJob(JobKey jobKey, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForJob));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);

            List<IOperableTrigger> result = new List<IOperableTrigger>();
            List<TriggerKey> keyList = new List<TriggerKey>();

            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    while (rdr.Read())
                    {
                        // Reads by ordinal: column 0 is taken as the trigger name and column 1 as
                        // the group, following the column order of SqlSelectTriggersForJob.
                        keyList.Add(new TriggerKey(rdr.GetString(0), rdr.GetString(1)));
                    }
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }

            // Each SelectTrigger call runs its own query on a new connection, so a job with N
            // triggers costs N + 1 round trips.
            foreach (TriggerKey triggerKey in keyList)
            {
                IOperableTrigger trigger = SelectTrigger(triggerKey, triggerPersistenceDelegates, canUseProperties);
                if (trigger != null)
                {
                    result.Add(trigger);
                }
            }

            return result;
        }
        /// <summary>
        /// Returns null when no row matches the key. If several rows came back, each one replaces
        /// the previous status, so the last row wins.
        /// </summary>
        public override TriggerStatus SelectTriggerStatus(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerStatus));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                dataDGA.OpenConnection();
                TriggerStatus status = null;
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    while (rdr.Read())
                    {
                        var triggerState = rdr.GetString("TRIGGER_STATE");
                        var nextFireTime = rdr["NEXT_FIRE_TIME"];
                        var jobName = rdr.GetString("JOB_NAME");
                        var jobGroup = rdr.GetString("JOB_GROUP");
                        // A NULL NEXT_FIRE_TIME is passed to GetDateTimeFromDbValue, which yields
                        // the nullable DateTimeOffset stored on the status.
                        DateTimeOffset? jobNextFireTime = GetDateTimeFromDbValue(nextFireTime);
                        status = new TriggerStatus(triggerState, jobNextFireTime);
                        // The key passed in is stored on the status as it stands, and the job key
                        // is rebuilt from the row's JOB_NAME and JOB_GROUP.
                        status.Key = triggerKey;
                        status.JobKey = new JobKey(jobName, jobGroup);
                    }
                }
                return status;
            }
        }
        /// <summary>
        /// Reads only the TRIGGER_STATE column. A missing row is reported as the state "DELETED"
        /// rather than as null, so callers always receive a string.
        /// </summary>
        public override string SelectTriggerState(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerState));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                dataDGA.OpenConnection();
                string state;
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        state = rdr.GetString("TRIGGER_STATE");
                    }
                    else
                    {
                        state = "DELETED";
                    }
                }
                // string.Intern returns the shared pooled instance for the text, so equal state
                // strings read from separate rows share one reference.
                return string.Intern(state);
            }
        }
        /// <summary>
        /// Rebuilds a single trigger from its main row. Returns null when the row is missing, and
        /// also when the delegate lookup fails because the trigger vanished between the two reads.
        /// The whole method runs on one agent, and the connection is closed in finally on every
        /// path, including the early null return.
        /// </summary>
        public override IOperableTrigger SelectTrigger(TriggerKey triggerKey, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            IOperableTrigger trigger = null;
            string triggerType;

            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        string jobName = rdr.GetString("JOB_NAME");
                        string jobGroup = rdr.GetString("JOB_GROUP");
                        string description = rdr.GetString("DESCRIPTION");
                        triggerType = rdr.GetString("TRIGGER_TYPE");
                        string calendarName = rdr.GetString("CALENDAR_NAME");
                        int misFireInstr = rdr.GetInt32("MISFIRE_INSTR");
                        int priority = rdr.GetInt32("PRIORITY");
                        // Column ordinal 11 holds the job data. With canUseProperties it is parsed
                        // by GetMapFromProperties; otherwise it is deserialized as an IDictionary
                        // blob. Either path may yield null, which the map != null check further
                        // down handles.
                        IDictionary map = canUseProperties ? GetMapFromProperties(rdr, 11, true) : GetObjectFromBlob<IDictionary>(rdr, 11);
                        var nextFireTime = GetDateTimeFromDbValue(rdr["NEXT_FIRE_TIME"]);
                        var prevFireTime = GetDateTimeFromDbValue(rdr["PREV_FIRE_TIME"]);
                        // A NULL START_TIME falls back to DateTimeOffset.MinValue because StartAt
                        // needs a non-null value. END_TIME stays nullable so that EndAt can
                        // receive null.
                        DateTimeOffset startTime = GetDateTimeFromDbValue(rdr["START_TIME"]) ?? DateTimeOffset.MinValue;
                        DateTimeOffset? endTime = GetDateTimeFromDbValue(rdr["END_TIME"]);           
                        // The first reader is closed before the follow-up queries below run on the
                        // same agent. Every column the method needs has already been copied into
                        // locals above.
                        rdr.Close();
                        // When the discriminator is "BLOB", the whole trigger object is
                        // deserialized from column 0 of the blob-trigger table. The row fields
                        // read above are not applied to it. If no blob row exists, the method
                        // returns null.
                        if (triggerType.Equals("BLOB"))
                        {
                            SelectQuery blobTriggerQuery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectBlobTrigger));
                            blobTriggerQuery.AddParameter("triggerName", triggerKey.Name);
                            blobTriggerQuery.AddParameter("triggerGroup", triggerKey.Group);

                            using (System.Data.IDataReader reader = dataDGA.ExecuteReader(blobTriggerQuery))
                            {
                                if (reader.Read())
                                {
                                    trigger = GetObjectFromBlob<IOperableTrigger>(reader, 0);
                                }
                            }
                        }
                        else
                        {
                            // The delegate is chosen by matching the stored TRIGGER_TYPE
                            // discriminator against the supplied delegates. If no delegate
                            // matches, a JobPersistenceException is thrown instead of returning a
                            // partial trigger.
                            ITriggerPersistenceDelegate del = FindTriggerPersistenceDelegate(triggerType, triggerPersistenceDelegates);
                            if (del == null)
                            {
                                throw new JobPersistenceException("No TriggerPersistenceDelegate for trigger discriminator type: " + triggerType);
                            }

                            TriggerPropertyBundle triggerPropertyBundle;
                            try
                            {
                                triggerPropertyBundle = del.LoadExtendedTriggerProperties(triggerKey);
                            }
                            catch (InvalidOperationException)
                            {
                                using (System.Data.IDataReader reader = dataDGA.ExecuteReader(query))
                                {
                                    if (reader.Read())
                                    {
                                        throw;
                                    }
                                    return null;
                                }
                            }

                            // The builder combines the base-row fields with the delegate's
                            // ScheduleBuilder. The schedule therefore comes from the extension
                            // table, while identity, job, calendar, priority and time window come
                            // from the main row.
                            TriggerBuilder tb = TriggerBuilder.Create()
                                .WithDescription(description)
                                .WithPriority(priority)
                                .StartAt(startTime)
                                .EndAt(endTime)
                                .WithIdentity(triggerKey)
                                .ModifiedByCalendar(calendarName)
                                .WithSchedule(triggerPropertyBundle.ScheduleBuilder)
                                .ForJob(new JobKey(jobName, jobGroup));

                            if (map != null)
                            {
                                // An existing JobDataMap is used as it stands. Any other
                                // IDictionary is wrapped in a new JobDataMap.
                                tb.UsingJobData(map as JobDataMap ?? new JobDataMap(map));
                            }
                            trigger = (IOperableTrigger)tb.Build();
                            // Misfire instruction and the stored fire times are set after Build,
                            // so the built trigger carries the persisted values instead of ones
                            // computed fresh by the builder.
                            trigger.MisfireInstruction = misFireInstr;
                            trigger.SetNextFireTimeUtc(nextFireTime);
                            trigger.SetPreviousFireTimeUtc(prevFireTime);
                            // Applies whatever state the delegate loaded with the extended
                            // properties to the newly built trigger.
                            SetTriggerStateProperties(trigger, triggerPropertyBundle);
                        }
                    }
                }
            }catch(Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }
            
            return trigger;
        }
        /// <summary>
        /// Returns the keys of triggers in the waiting state whose fire window lies between
        /// noEarlierThan and noLaterThan. The SQL text is built for maxCount, and the read loop
        /// stops at the same count.
        /// </summary>
        public override IList<TriggerKey> SelectTriggerToAcquire(DateTimeOffset noLaterThan, DateTimeOffset noEarlierThan, int maxCount)
        {
            // Any value below 1 is raised to 1. For example, maxCount = 0 or -5 becomes 1, so
            // exactly one row at most is taken.
            if (maxCount < 1)
            {
                maxCount = 1;
            }
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(GetSelectNextTriggerToAcquireSql(maxCount)));
            query.AddParameter("state", StateWaiting);
            query.AddParameter("noLaterThan", GetDbDateTimeValue(noLaterThan));
            query.AddParameter("noEarlierThan", GetDbDateTimeValue(noEarlierThan));
            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                dataDGA.OpenConnection();
                List<TriggerKey> nextTriggers = new List<TriggerKey>();
                using (System.Data.IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    // The count check runs after rdr.Read, so with maxCount = 3 and five rows
                    // returned, the loop stops after adding the third key.
                    while (rdr.Read() && nextTriggers.Count < maxCount)
                    {
                        // These columns are read with direct casts, so a NULL TRIGGER_NAME or
                        // TRIGGER_GROUP would throw an InvalidCastException.
                        nextTriggers.Add(new TriggerKey((string)rdr["TRIGGER_NAME"], (string)rdr["TRIGGER_GROUP"]));
                    }
                }
                return nextTriggers;
            }
        }
        /// <summary>
        /// Lists the fired-trigger rows recorded for one scheduler instance. Null FIRED_TIME and
        /// SCHED_TIME values become DateTimeOffset.MinValue. Priority is not read in this method.
        /// </summary>
        public override IList<FiredTriggerRecord> SelectInstancesFiredTriggerRecords(string instanceName)
        {
            IList<FiredTriggerRecord> list = new List<FiredTriggerRecord>();

            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectInstancesFiredTriggers));
            query.AddParameter("instanceName", instanceName);

            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                dataDGA.OpenConnection();

                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    while (rdr.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();
                        rec.FireInstanceId = rdr.GetString("ENTRY_ID");
                        rec.FireInstanceState = rdr.GetString("STATE");
                        DateTimeOffset? firedTime = GetDateTimeFromDbValue(rdr["FIRED_TIME"]);
                        rec.FireTimestamp = firedTime ?? DateTimeOffset.MinValue;
                        DateTimeOffset? scheduleTime = GetDateTimeFromDbValue(rdr["SCHED_TIME"]);
                        rec.ScheduleTimestamp = scheduleTime ?? DateTimeOffset.MinValue;
                        rec.SchedulerInstanceId = rdr.GetString("INSTANCE_NAME");
                        rec.TriggerKey = new TriggerKey(rdr.GetString("TRIGGER_NAME"), rdr.GetString("TRIGGER_GROUP"));
                        // Job columns are read only when the entry is not in the acquired state.
                        // An acquired record therefore keeps the default JobKey and flag values.
                        if (!rec.FireInstanceState.Equals(StateAcquired))
                        {
                            rec.JobDisallowsConcurrentExecution = GetBooleanFromDbValue(rdr["IS_NONCONCURRENT"]);
                            rec.JobRequestsRecovery = GetBooleanFromDbValue(rdr["REQUESTS_RECOVERY"]);
                            rec.JobKey = new JobKey(rdr.GetString("JOB_NAME"), rdr.GetString("JOB_GROUP"));
                        }
                        list.Add(rec);
                    }
                }
                return list;
            }
        }
        /// <summary>
        /// With a trigger name, the fired rows for that one trigger are selected. With a null name,
        /// every fired row in the group is selected. The record fields are filled the same way as
        /// in SelectInstancesFiredTriggerRecords, with PRIORITY added.
        /// </summary>
        public override IList<FiredTriggerRecord> SelectFiredTriggerRecords(string triggerName, string groupName)
        {
            IList<FiredTriggerRecord> list = new List<FiredTriggerRecord>();

            SelectQuery query;
            if (triggerName != null)
            {
                query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTrigger));
                query.AddParameter("triggerName", triggerName);
                query.AddParameter("triggerGroup", groupName);
            }
            else
            {
                query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggerGroup));
                query.AddParameter("triggerGroup", groupName);
            }
            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                dataDGA.OpenConnection();
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    while (rdr.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();
                        rec.FireInstanceId = rdr.GetString("ENTRY_ID");
                        rec.FireInstanceState = rdr.GetString("STATE");
                        DateTimeOffset? firedTime = GetDateTimeFromDbValue(rdr["FIRED_TIME"]);
                        rec.FireTimestamp = firedTime ?? DateTimeOffset.MinValue;
                        DateTimeOffset? scheduleTime = GetDateTimeFromDbValue(rdr["SCHED_TIME"]);
                        rec.ScheduleTimestamp = scheduleTime?? DateTimeOffset.MinValue;
                        // PRIORITY is converted with InvariantCulture so that the result does not
                        // depend on the server's culture settings.
                        rec.Priority = Convert.ToInt32(rdr["PRIORITY"], System.Globalization.CultureInfo.InvariantCulture);
                        rec.SchedulerInstanceId = rdr.GetString("INSTANCE_NAME");
                        rec.TriggerKey = new TriggerKey(rdr.GetString("TRIGGER_NAME"), rdr.GetString("TRIGGER_GROUP"));
                        // As above, job details stay unset for entries that are still in the
                        // acquired state.
                        if (!rec.FireInstanceState.Equals(StateAcquired))
                        {
                            rec.JobDisallowsConcurrentExecution = GetBooleanFromDbValue(rdr["IS_NONCONCURRENT"]);
                            rec.JobRequestsRecovery = GetBooleanFromDbValue(rdr["REQUESTS_RECOVERY"]);
                            rec.JobKey = new JobKey(rdr.GetString("JOB_NAME"), rdr.GetString("JOB_GROUP"));
                        }
                        list.Add(rec);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Moves every trigger of the job that is currently in oldState into state, and returns the
        /// affected row count. A return of 0 means no trigger of that job was in oldState.
        /// </summary>
        public override int UpdateTriggerStatesForJobFromOtherState(JobKey jobKey, string state, string oldState)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobTriggerStatesFromOtherState));
            query.AddParameter("state", state);
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            query.AddParameter("oldState", oldState);
            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataDGA.ExecuteNonQuery(query);
            }
        }
        /// <summary>
        /// An exact group matcher uses the equality query. Every other matcher uses the LIKE query,
        /// with the pattern produced by ToSqlLikeClause. The result is a set, so keys returned
        /// twice appear only once.
        /// </summary>
        public override Quartz.Collection.ISet<TriggerKey> SelectTriggersInGroup(GroupMatcher<TriggerKey> matcher)
        {
            string sqlString;
            string paramText;
            if (IsMatcherEquals(matcher))
            {
                sqlString = ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInGroup);
                paramText = ToSqlEqualsClause(matcher);
            }
            else
            {
                sqlString = ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInGroupLike);
                paramText = ToSqlLikeClause(matcher);
            }
            ScriptQuery query = new ScriptQuery(sqlString);
            query.AddParameter("triggerGroup", paramText);
            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    Quartz.Collection.HashSet<TriggerKey> keys = new Quartz.Collection.HashSet<TriggerKey>();
                    while (rdr.Read())
                    {
                        // Column 0 is read as the trigger name and column 1 as the group,
                        // following the select's column order.
                        keys.Add(new TriggerKey(rdr.GetString(0), rdr.GetString(1)));
                    }
                    return keys;
                }

            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }
        }

        /// <summary>
        /// Collects the distinct scheduler instance names that currently have fired-trigger rows.
        /// The hash set removes duplicates even if the SQL does not.
        /// </summary>
        public override Quartz.Collection.ISet<string> SelectFiredTriggerInstanceNames()
        {
            string sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggerInstanceNames);
            Quartz.Collection.HashSet<string> instanceNames = new Quartz.Collection.HashSet<string>();
            SelectQuery query = new SelectQuery(sql);

            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                dataDGA.OpenConnection();
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    while (rdr.Read())
                    {
                        instanceNames.Add(rdr.GetString("INSTANCE_NAME"));
                    }
                    return instanceNames;
                }
            }
        }
        /// <summary>
        /// Returns 0 when the count query yields no row. Otherwise it returns the integer in column
        /// 0.
        /// </summary>
        public override int SelectNumTriggers()
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectNumTriggers));
            int count = 0;
            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        count = rdr.GetInt32(0);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }
            return count;
        }
        /// <summary>
        /// True as soon as the existence query returns any row. The column values are not
        /// inspected.
        /// </summary>
        public override bool CalendarExists(string calendarName)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectCalendarExistence));
            query.AddParameter("calendarName", calendarName);

            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }

        }
        /// <summary>
        /// Serializes the calendar to a byte payload and stores it under the name. The return value
        /// is the number of rows inserted.
        /// </summary>
        public override int InsertCalendar(string calendarName, ICalendar calendar)
        {
            var baos = SerializeObject(calendar);

            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertCalendar));
            query.AddParameter("calendarName", calendarName);
            query.AddParameter("calendar", baos);

            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataDGA.ExecuteNonQuery(query);
            }
        }
        /// <summary>
        /// Replaces the stored payload of an existing calendar with the newly serialized one. A
        /// return of 0 means no calendar with that name was stored.
        /// </summary>
        public override int UpdateCalendar(string calendarName, ICalendar calendar)
        {
            var baos = SerializeObject(calendar);
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateCalendar));
            query.AddParameter("calendar", baos);
            query.AddParameter("calendarName", calendarName);
            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataDGA.ExecuteNonQuery(query);
            }

        }
        /// <summary>
        /// Deserializes the calendar from column 0. Returns null when no row exists for the name.
        /// </summary>
        public override ICalendar SelectCalendar(string calendarName)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectCalendar));
            query.AddParameter("calendarName", calendarName);
            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    ICalendar calendar = null;
                    if (rdr.Read())
                    {
                        calendar = GetObjectFromBlob<ICalendar>(rdr, 0);
                    }
                    return calendar;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }
        }

        /// <summary>
        /// True when the query finds at least one row that refers to the calendar. A calendar in
        /// use can therefore be detected before it is deleted.
        /// </summary>
        public override bool CalendarIsReferenced(string calendarName)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectReferencedCalendar));
            query.AddParameter("calendarName", calendarName);

            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    if (rdr.Read())
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }
        }
        /// <summary>
        /// Unlike SelectTriggersForJob, this method does not filter out nulls, so a key whose
        /// trigger has since vanished shows up as a null entry in the returned list.
        /// </summary>
        public override IList<IOperableTrigger> SelectTriggersForCalendar(string calName, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            List<TriggerKey> _list = new List<TriggerKey>();

            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForCalendar));
            query.AddParameter("calendarName", calName);

            PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString);
            dataDGA.OpenConnection();
            try
            {
                using (IDataReader rdr = dataDGA.ExecuteReader(query))
                {
                    while (rdr.Read())
                    {
                        _list.Add(new TriggerKey(rdr.GetString("TRIGGER_NAME"), rdr.GetString("TRIGGER_GROUP")));
                    }
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                dataDGA.CloseConnection();
            }

            // The keys are collected and the connection is closed first. The Select projection
            // then calls SelectTrigger per key, each on its own connection. ToList runs the
            // projection at once, so all loads finish before the method returns.
            return _list.Select(key => SelectTrigger(key, triggerPersistenceDelegates, canUseProperties)).ToList();
        }
        /// <summary>
        /// Removes the calendar row by name and returns the number of rows deleted.
        /// </summary>
        public override int DeleteCalendar(string calendarName)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteCalendar));
            query.AddParameter("calendarName", calendarName);
            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataDGA.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Extended-property rows go first, through DeleteTriggerExtension, and then the main
        /// trigger row is deleted. The returned count covers only the main trigger delete.
        /// </summary>
        public override int DeleteTrigger(TriggerKey triggerKey, IList<Quartz.Impl.AdoJobStore.ITriggerPersistenceDelegate> tDelist)
        {
            DeleteTriggerExtension(triggerKey, tDelist);

            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);
            using (PostgreSQLDataAgent dataDGA = new PostgreSQLDataAgent(ConnectionString))
            {
                return dataDGA.ExecuteNonQuery(query);
            }
        }

    }
}
