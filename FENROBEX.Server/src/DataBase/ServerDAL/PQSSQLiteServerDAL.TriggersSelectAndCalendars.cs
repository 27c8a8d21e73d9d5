/*
 * Implements Quartz ADO job-store operations against SQLite: reading triggers, trigger states and
 * fired-trigger records, counting triggers, and storing, reading, checking and deleting calendars.
 * Each method takes a Quartz standard SQL constant, rewrites its table prefix with
 * ReplaceTablePrefix, binds named parameters, and runs it on a new SQLiteDataAgent created for
 * that call. Methods that return full triggers first collect keys and close their connection, then
 * call SelectTrigger for each key. SelectTrigger rebuilds a trigger either from a serialized blob
 * or through the matching persistence delegate and a TriggerBuilder. Calendars are written as
 * serialized byte arrays and read back with GetObjectFromBlob.
 */
using Quartz.Impl.AdoJobStore;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Quartz.Impl.Matchers;
using Quartz.Collection;
using Quartz;
using System;
using System.Linq;
using Quartz.Spi;
using Quartz.Util;
using static Quartz.Impl.AdoJobStore.AdoConstants;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class PQSSQLiteServerDAL : FENROBEXServerDAL
    {
        public override IList<IOperableTrigger> SelectTriggersForJob(JobKey jobKey,
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            // Loads every trigger of a job in two phases. First it reads only the name and group
            // of each trigger, then it loads each trigger in full.
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForJob));
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            List<IOperableTrigger> triggerList = new List<IOperableTrigger>();

            // Keys are buffered so this connection is closed before SelectTrigger opens its own,
            // which keeps only one connection open at a time.
            List<TriggerKey> keys = new List<TriggerKey>();
            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();

            try
            {
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        // Ordinal 0 is the trigger name and ordinal 1 is the group, matching the
                        // column order of the job-trigger select.
                        keys.Add(new TriggerKey(dr.GetString(0), dr.GetString(1)));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the agent's connection never outlives this
                // lookup.
                sqlagent.CloseConnection();
            }

            foreach (var key in keys)
            {
                IOperableTrigger trigger = SelectTrigger(key, triggerPersistenceDelegates, canUseProperties);
                // A trigger that SelectTrigger can no longer find or build comes back as null and
                // is left out. The list can therefore be shorter than the key count.
                if (trigger != null)
                {
                    triggerList.Add(trigger);
                }
            }

            return triggerList;
        }

        /// <summary>
        /// Returns the state, next fire time, trigger key and owning job key of one trigger, or
        /// null when no row matches.
        /// </summary>
        public override TriggerStatus SelectTriggerStatus(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerStatus));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                sqlagent.OpenConnection();
                TriggerStatus status = null;
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    // If several rows came back, each one replaces the last, so the final row
                    // wins. With no rows, status stays null.
                    while (dr.Read())
                    {
                        string state = dr.GetString(ColumnTriggerState);
                        object nft = dr[ColumnNextFireTime];
                        string jobName = dr.GetString(ColumnJobName);
                        string jobGroup = dr.GetString(ColumnJobGroup);

                        // The raw column value is passed through GetDateTimeFromDbValue, so the
                        // next fire time can be null when the column holds no time.
                        DateTimeOffset? nfd = GetDateTimeFromDbValue(nft);

                        status = new TriggerStatus(state, nfd);
                        status.Key = triggerKey;
                        status.JobKey = new JobKey(jobName, jobGroup);
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Returns only the state string of one trigger.
        /// </summary>
        public override string SelectTriggerState(TriggerKey triggerKey)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerState));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                sqlagent.OpenConnection();

                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        // Interning makes repeated reads of the same state share one string
                        // instance.
                        return String.Intern(dr.GetString(ColumnTriggerState));
                    }
                    // A missing row is reported as the state "DELETED", not as null, so callers
                    // can compare states without a null check.
                    return "DELETED"; // if it does not exist then the "state" is "DELETED
                }
            }
        }

        /// <summary>
        /// Rebuilds one trigger from its row, or returns null when no row matches. The connection
        /// is closed in finally on every path, including the early return of null.
        /// </summary>
        public override IOperableTrigger SelectTrigger(TriggerKey triggerKey, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            IOperableTrigger trigger = null;
            string triggerType;
            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();
            try
            {

                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        string jobName = dr.GetString(ColumnJobName);
                        string jobGroup = dr.GetString(ColumnJobGroup);
                        string description = dr.GetString(ColumnDescription);
                        triggerType = dr.GetString(ColumnTriggerType);
                        string calendarName = dr.GetString(ColumnCalendarName);
                        int misFireInstr = dr.GetInt32(ColumnMisfireInstruction);
                        int priority = dr.GetInt32(ColumnPriority);
                        // Ordinal 11 holds the job data: it is parsed as properties when
                        // canUseProperties is true, and otherwise deserialized as a blob
                        // dictionary.
                        IDictionary map = canUseProperties ? GetMapFromProperties(dr, 11, true) : GetObjectFromBlob<IDictionary>(dr, 11);
                        DateTimeOffset? nextFireTime = GetDateTimeFromDbValue(dr[ColumnNextFireTime]);
                        DateTimeOffset? previousFireTime = GetDateTimeFromDbValue(dr[ColumnPreviousFireTime]);
                        // Start time is not nullable on the builder, so a missing value becomes
                        // DateTimeOffset.MinValue. The other three times stay nullable.
                        DateTimeOffset startTime = GetDateTimeFromDbValue(dr[ColumnStartTime]) ?? DateTimeOffset.MinValue;
                        DateTimeOffset? endTime = GetDateTimeFromDbValue(dr[ColumnEndTime]);
                        // The reader is closed before any second query runs on the same agent,
                        // because the blob and retry queries below reuse this connection.
                        dr.Close();

                        // Blob-type triggers are stored whole as a serialized object. In that case
                        // the trigger comes entirely from the blob table, and the columns read
                        // above are not applied to it.
                        if (triggerType.Equals(TTypeBlob))
                        {
                            SelectQuery blobquery = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectBlobTrigger));
                            blobquery.AddParameter("triggerName", triggerKey.Name);
                            blobquery.AddParameter("triggerGroup", triggerKey.Group);

                            using (IDataReader bdr = sqlagent.ExecuteReader(blobquery))
                            {
                                // If the blob row is missing, trigger stays null and null is
                                // returned.
                                if (bdr.Read())
                                {
                                    trigger = GetObjectFromBlob<IOperableTrigger>(bdr, 0);
                                }
                            }
                        }
                        else
                        {
                            // Every other type is rebuilt through the delegate registered for its
                            // type discriminator. An unknown type cannot be rebuilt and raises
                            // JobPersistenceException.
                            ITriggerPersistenceDelegate tDel = FindTriggerPersistenceDelegate(triggerType, triggerPersistenceDelegates);

                            if (tDel == null)
                            {
                                throw new JobPersistenceException(
                                    "No TriggerPersistenceDelegate for trigger discriminator type: " + triggerType);
                            }

                            TriggerPropertyBundle triggerProps;
                            try
                            {
                                triggerProps = tDel.LoadExtendedTriggerProperties(triggerKey);
                            }
                            catch (InvalidOperationException)
                            {
                                using (IDataReader rs = sqlagent.ExecuteReader(query))
                                {
                                    if (rs.Read())
                                    {
                                        throw;
                                    }
                                    return null;
                                }
                            }

                            // The builder takes the common columns and the schedule from the
                            // delegate's property bundle. The job key comes from the job name and
                            // group columns.
                            TriggerBuilder tb = TriggerBuilder.Create()
                                .WithDescription(description)
                                .WithPriority(priority)
                                .StartAt(startTime)
                                .EndAt(endTime)
                                .WithIdentity(triggerKey)
                                .ModifiedByCalendar(calendarName)
                                .WithSchedule(triggerProps.ScheduleBuilder)
                                .ForJob(new JobKey(jobName, jobGroup));

                            if (map != null)
                            {
                                // An existing JobDataMap is used as it is, and any other
                                // dictionary is wrapped in a new JobDataMap.
                                tb.UsingJobData((map as JobDataMap) ?? new JobDataMap(map));
                            }

                            trigger = (IOperableTrigger)tb.Build();
                            // The misfire instruction and the next and previous fire times are set
                            // after Build because the builder does not take them. Setting them
                            // here keeps the stored values.
                            trigger.MisfireInstruction = misFireInstr;
                            trigger.SetNextFireTimeUtc(nextFireTime);
                            trigger.SetPreviousFireTimeUtc(previousFireTime);

                            // Applies the state held in the delegate's property bundle to the
                            // built trigger.
                            SetTriggerStateProperties(trigger, triggerProps);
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
                sqlagent.CloseConnection();
            }
            return trigger;
        }

        /// <summary>
        /// Returns the keys of waiting triggers whose fire times lie between noEarlierThan and
        /// noLaterThan, capped at maxCount.
        /// </summary>
        public override IList<TriggerKey> SelectTriggerToAcquire(DateTimeOffset noLaterThan, DateTimeOffset noEarlierThan, int maxCount)
        {
            // Counts below 1 are raised to 1. For example, maxCount 0 or -5 both fetch at most one
            // key.
            if (maxCount < 1)
            {
                maxCount = 1;
            }

            // The SQL text is produced for the given count, so the statement itself can limit how
            // many rows it returns.
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(GetSelectNextTriggerToAcquireSql(maxCount)));
            query.AddParameter("state", StateWaiting);
            query.AddParameter("noLaterThan", GetDbDateTimeValue(noLaterThan));
            query.AddParameter("noEarlierThan", GetDbDateTimeValue(noEarlierThan));

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                sqlagent.OpenConnection();

                List<TriggerKey> triggers = new List<TriggerKey>();
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    // The count check also stops reading once maxCount keys are collected, even if
                    // the reader still has rows.
                    while (dr.Read() && triggers.Count < maxCount) {
                        triggers.Add(new TriggerKey((string)dr[ColumnTriggerName], (string)dr[ColumnTriggerGroup]));
                    }
                }
                return triggers;
            }
        }

        /// <summary>
        /// Lists the fired-trigger records owned by one scheduler instance name. Unlike
        /// SelectFiredTriggerRecords, this method does not fill Priority.
        /// </summary>
        public override IList<FiredTriggerRecord> SelectInstancesFiredTriggerRecords(string instanceName)
        {
            IList<FiredTriggerRecord> lst = new List<FiredTriggerRecord>();
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectInstancesFiredTriggers));
            query.AddParameter("instanceName", instanceName);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                sqlagent.OpenConnection();
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();
                        rec.FireInstanceId = (dr.GetString(ColumnEntryId));
                        rec.FireInstanceState = (dr.GetString(ColumnEntryState));
                        // A missing fired or scheduled time becomes DateTimeOffset.MinValue, so
                        // both timestamps are never null.
                        rec.FireTimestamp = (GetDateTimeFromDbValue(dr[ColumnFiredTime]) ?? DateTimeOffset.MinValue);
                        rec.ScheduleTimestamp = (GetDateTimeFromDbValue(dr[ColumnScheduledTime]) ?? DateTimeOffset.MinValue);
                        rec.SchedulerInstanceId = (dr.GetString(ColumnInstanceName));
                        rec.TriggerKey = new TriggerKey(dr.GetString(ColumnTriggerName), dr.GetString(ColumnTriggerGroup));
                        // Job details are filled only for entries that are not in the acquired
                        // state. Acquired entries keep the default JobKey and flags.
                        if (!rec.FireInstanceState.Equals(StateAcquired))
                        {
                            rec.JobDisallowsConcurrentExecution = (GetBooleanFromDbValue(dr[ColumnIsNonConcurrent]));
                            rec.JobRequestsRecovery = (GetBooleanFromDbValue(dr[ColumnRequestsRecovery]));
                            rec.JobKey = new JobKey(dr.GetString(ColumnJobName), dr.GetString(ColumnJobGroup));
                        }
                        lst.Add(rec);
                    }
                }
                return lst;
            }
        }

        /// <summary>
        /// A null triggerName switches to the group-wide query, which returns every fired record in
        /// groupName. Otherwise only the named trigger in that group is matched.
        /// </summary>
        public override IList<FiredTriggerRecord> SelectFiredTriggerRecords(string triggerName, string groupName)
        {
            IList<FiredTriggerRecord> lst = new List<FiredTriggerRecord>();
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

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                sqlagent.OpenConnection();
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();
                        rec.FireInstanceId = (dr.GetString(ColumnEntryId));
                        rec.FireInstanceState = (dr.GetString(ColumnEntryState));
                        rec.FireTimestamp = (GetDateTimeFromDbValue(dr[ColumnFiredTime]) ?? DateTimeOffset.MinValue);
                        rec.ScheduleTimestamp = (GetDateTimeFromDbValue(dr[ColumnScheduledTime]) ?? DateTimeOffset.MinValue);
                        // Priority is converted with the invariant culture, so the result does not
                        // depend on the server's locale.
                        rec.Priority = Convert.ToInt32(dr[ColumnPriority], System.Globalization.CultureInfo.InvariantCulture);
                        rec.SchedulerInstanceId = (dr.GetString(ColumnInstanceName));
                        rec.TriggerKey = new TriggerKey(dr.GetString(ColumnTriggerName), dr.GetString(ColumnTriggerGroup));
                        // As above, acquired entries are left without job key and job flags.
                        if (!rec.FireInstanceState.Equals(StateAcquired))
                        {
                            rec.JobDisallowsConcurrentExecution = (GetBooleanFromDbValue(dr[ColumnIsNonConcurrent]));
                            rec.JobRequestsRecovery = (GetBooleanFromDbValue(dr[ColumnRequestsRecovery]));
                            rec.JobKey = new JobKey(dr.GetString(ColumnJobName), dr.GetString(ColumnJobGroup));
                        }
                        lst.Add(rec);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Changes the state of the job's triggers to state, passing oldState as the state they
        /// must currently be in. Returns the row count reported by ExecuteNonQuery.
        /// </summary>
        public override int UpdateTriggerStatesForJobFromOtherState(JobKey jobKey, string state, string oldState)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobTriggerStatesFromOtherState));
            query.AddParameter("state", state);
            query.AddParameter("jobName", jobKey.Name);
            query.AddParameter("jobGroup", jobKey.Group);
            query.AddParameter("oldState", oldState);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                return sqlagent.ExecuteNonQuery(query);
            }
        }

        public override Quartz.Collection.ISet<TriggerKey> SelectTriggersInGroup(GroupMatcher<TriggerKey> matcher)
        {
            string sql;
            string cond;
            // An equality matcher uses the exact-group query. Any other operator uses the LIKE
            // query, with the pattern built by ToSqlLikeClause.
            if (this.IsMatcherEquals(matcher))
            {
                sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInGroup);
                cond = this.ToSqlEqualsClause(matcher);
            }
            else
            {
                sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInGroupLike);
                cond = this.ToSqlLikeClause(matcher);
            }
            ScriptQuery query = new ScriptQuery(sql);
            // The computed equality value or LIKE pattern is bound as the triggerGroup parameter
            // in both branches.
            query.AddParameter("triggerGroup", cond);

            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();
            try
            {
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    // A hash set is used, so a key returned twice appears once in the result.
                    var result = new Quartz.Collection.HashSet<TriggerKey>();
                    while (dr.Read())
                    {
                        result.Add(new TriggerKey(dr.GetString(0), dr.GetString(1)));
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
                sqlagent.CloseConnection();
            }
        }

        /// <summary>
        /// Returns the distinct scheduler instance names found among fired-trigger rows. The set
        /// removes repeated names.
        /// </summary>
        public override Quartz.Collection.ISet<string> SelectFiredTriggerInstanceNames()
        {
            string sql = ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggerInstanceNames);

            var result = new Quartz.Collection.HashSet<string>();
            SelectQuery query = new SelectQuery(sql);
            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                sqlagent.OpenConnection();
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        result.Add(dr.GetString(ColumnInstanceName));
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns the count from the first column of the first row, or 0 when the query returns no
        /// row.
        /// </summary>
        public override int SelectNumTriggers()
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectNumTriggers));
            var result = 0;

            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();
            try
            {
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    if (dr.Read())
                    {
                        result = dr.GetInt32(0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlagent.CloseConnection();
            }
            return result;
        }

        /// <summary>
        /// A calendar exists when the existence query returns at least one row. The row's content
        /// is not inspected.
        /// </summary>
        public override bool CalendarExists(string calendarName)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectCalendarExistence));
            query.AddParameter("calendarName", calendarName);

            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();
            try
            {
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    if (dr.Read())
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
                sqlagent.CloseConnection();
            }
        }

        /// <summary>
        /// Stores the calendar as a serialized byte array under its name. SelectCalendar reads it
        /// back from the first column.
        /// </summary>
        public override int InsertCalendar(string calendarName, ICalendar calendar)
        {
            // Serialization happens before the query is built, so an object that cannot be
            // serialized fails without touching the database.
            byte[] buf = SerializeObject(calendar);

            var query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlInsertCalendar));
            query.AddParameter("calendarName", calendarName);
            query.AddParameter("calendar", buf);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                return sqlagent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Replaces the stored bytes of a named calendar and returns the affected row count. A
        /// count of 0 means no calendar had that name.
        /// </summary>
        public override int UpdateCalendar(string calendarName, ICalendar calendar)
        {
            byte[] buf = SerializeObject(calendar);

            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlUpdateCalendar));
            query.AddParameter("calendar", buf);
            query.AddParameter("calendarName", calendarName);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                return sqlagent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Deserializes the calendar from column 0, or returns null when no calendar has that name.
        /// </summary>
        public override ICalendar SelectCalendar(string calendarName)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectCalendar));
            query.AddParameter("calendarName", calendarName);

            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();
            try
            {
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    ICalendar cal = null;
                    if (dr.Read())
                    {
                        cal = GetObjectFromBlob<ICalendar>(dr, 0);
                    }
                    return cal;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlagent.CloseConnection();
            }
        }

        /// <summary>
        /// Returns true when the referenced-calendar query finds any row for this name.
        /// </summary>
        public override bool CalendarIsReferenced(string calendarName)
        {
            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectReferencedCalendar));
            query.AddParameter("calendarName", calendarName);

            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();
            try
            {
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    if (dr.Read())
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
                sqlagent.CloseConnection();
            }
        }

        /// <summary>
        /// Loads every trigger tied to a calendar. Keys are collected and the connection is closed
        /// first, then each trigger is loaded with SelectTrigger.
        /// </summary>
        public override IList<IOperableTrigger> SelectTriggersForCalendar(string calName,
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            var keys = new List<TriggerKey>();

            SelectQuery query = new SelectQuery(ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForCalendar));
            query.AddParameter("calendarName", calName);

            SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString);
            sqlagent.OpenConnection();
            try
            {
                using (IDataReader dr = sqlagent.ExecuteReader(query))
                {
                    while (dr.Read())
                    {
                        keys.Add(new TriggerKey(dr.GetString(ColumnTriggerName), dr.GetString(ColumnTriggerGroup)));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlagent.CloseConnection();
            }

            // Unlike SelectTriggersForJob, results are not filtered. A key whose trigger
            // SelectTrigger cannot find appears as a null entry, so the list length equals the key
            // count.
            return keys.Select(key => SelectTrigger(key, triggerPersistenceDelegates, canUseProperties)).ToList();
        }

        /// <summary>
        /// Removes the named calendar and returns the number of rows deleted.
        /// </summary>
        public override int DeleteCalendar(string calendarName)
        {
            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteCalendar));
            query.AddParameter("calendarName", calendarName);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                return sqlagent.ExecuteNonQuery(query);
            }
        }

        public override int DeleteTrigger(TriggerKey triggerKey, IList<ITriggerPersistenceDelegate> tDelist)
        {
            // The delegate-specific data is removed before the main trigger row. If that step
            // throws, the main row is never deleted.
            DeleteTriggerExtension(triggerKey, tDelist);

            ScriptQuery query = new ScriptQuery(ReplaceTablePrefix(StdAdoConstants.SqlDeleteTrigger));
            query.AddParameter("triggerName", triggerKey.Name);
            query.AddParameter("triggerGroup", triggerKey.Group);

            using (SQLiteDataAgent sqlagent = new SQLiteDataAgent(ConnectionString))
            {
                // Returns the count of main trigger rows deleted: 0 if no trigger had this key.
                return sqlagent.ExecuteNonQuery(query);
            }
        }
    }

}
