/*
 * Reads, updates and deletes trigger, fired-trigger and calendar rows for a Quartz job store by
 * overriding the base DAL methods. Each method builds a SelectQuery or ScriptQuery from a
 * StdAdoConstants SQL text passed through ReplaceTablePrefix, binds named parameters and runs it
 * on a new SqlDataAgent made from ConnectionString, so methods do not share an agent. Result rows
 * are mapped into Quartz types such as TriggerKey, JobKey, TriggerStatus and FiredTriggerRecord.
 * Calendars and blob triggers are stored as serialized bytes through SerializeObject and read back
 * with GetObjectFromBlob. SelectTriggersForCalendar first gathers keys and then reuses
 * SelectTrigger for each one.
 */
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.ServerDAL;
using Quartz;
using Quartz.Collection;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Matchers;
using Quartz.Spi;
using Quartz.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace FENROBEX.ServerDAL
{
    public partial class PQSSQLServerDAL : FENROBEX.Server.DataBase.ServerDAL.FENROBEXServerDAL
    {


        //GetTriggerStatus
        public override TriggerStatus SelectTriggerStatus(TriggerKey triggerKey)
        {
            // Returns the status of one trigger, or null when no row matches the key; the key is
            // copied from the argument onto the result rather than read back from the row.
            SelectQuery selectQuery = new SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerStatus));
            selectQuery.AddParameter("triggerName", triggerKey.Name);
            selectQuery.AddParameter("triggerGroup", triggerKey.Group);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                sqlAgent.OpenConnection();
                TriggerStatus triggerStatus = null;
                using (IDataReader reader = sqlAgent.ExecuteReader(selectQuery))
                {
                    // Each row read overwrites triggerStatus, so if the query returned more than
                    // one row the last one read would be the one returned.
                    while (reader.Read())
                    {
                        string state = reader.GetString("TRIGGER_STATE");
                        object nextFireTimeObject = reader["NEXT_FIRE_TIME"];
                        string jobName = reader.GetString("JOB_NAME");
                        string jobGroup = reader.GetString("JOB_GROUP");

                        // NEXT_FIRE_TIME is read as a raw object so that GetDateTimeFromDbValue
                        // can turn a database null into a null DateTimeOffset instead of a typed
                        // getter failing on it.
                        DateTimeOffset? nextFireTime = GetDateTimeFromDbValue(nextFireTimeObject);
                        triggerStatus = new TriggerStatus(state, nextFireTime);
                        triggerStatus.Key = triggerKey;
                        triggerStatus.JobKey = new JobKey(jobName, jobGroup);
                    }
                }
                return triggerStatus;
            }
        }


        //GetTriggerState
        public override string SelectTriggerState(TriggerKey triggerKey)
        {
            // Returns only the state text, and "DELETED" when no row exists for the key, so
            // callers see a missing trigger as a state rather than as null.
            SelectQuery selectQuery = new SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggerState));
            selectQuery.AddParameter("triggerName", triggerKey.Name);
            selectQuery.AddParameter("triggerGroup", triggerKey.Group);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                sqlAgent.OpenConnection();
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    if (rdr.Read())
                    {
                        // string.Intern returns the pooled instance for this text, so repeated
                        // reads of the same state share one string object.
                        return string.Intern(rdr.GetString("TRIGGER_STATE"));
                    }
                    else
                    {
                        return "DELETED";
                    }
                }
            }
        }


        //GetTrigger
        public override IOperableTrigger SelectTrigger(TriggerKey triggerKey, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            // Loads a full trigger in up to three queries on one agent: the main trigger row, then
            // either the blob row or, after the delegate call, possibly a re-check of the main
            // row. Returns null when no trigger row matches the key.
            SelectQuery selectQuery = new SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTrigger));
            selectQuery.AddParameter("triggerName", triggerKey.Name);
            selectQuery.AddParameter("triggerGroup", triggerKey.Group);

            IOperableTrigger trigger = null;
            string triggerType;

            // The agent is not in a using block here; the finally block below closes its
            // connection on every exit path, including the return null inside the catch.
            SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString);
            sqlAgent.OpenConnection();
            try
            {
                
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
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
                        // Column 11 holds the job data: with canUseProperties it is read as a
                        // property map, otherwise it is deserialized from a blob. Either way it
                        // may come back null, in which case UsingJobData below is skipped.
                        IDictionary map = canUseProperties ? GetMapFromProperties(rdr, 11, true) : GetObjectFromBlob<IDictionary>(rdr, 11);
                        DateTimeOffset? nextFireTime = GetDateTimeFromDbValue(rdr["NEXT_FIRE_TIME"]);
                        DateTimeOffset? prevFireTime = GetDateTimeFromDbValue(rdr["PREV_FIRE_TIME"]);
                        // A null START_TIME becomes DateTimeOffset.MinValue because StartAt needs
                        // a value, while the end and fire times stay nullable.
                        DateTimeOffset startTime = GetDateTimeFromDbValue(rdr["START_TIME"]) ?? DateTimeOffset.MinValue;
                        DateTimeOffset? endTime = GetDateTimeFromDbValue(rdr["END_TIME"]);
                        // All needed columns are copied into locals first and the reader is closed
                        // before the same agent runs another query, so this result set is finished
                        // when the blob or re-check query starts.
                        rdr.Close();

                        // "BLOB" triggers are stored whole as a serialized object in a separate
                        // table, so no builder or delegate is used; if that blob row is missing,
                        // trigger stays null and null is returned.
                        if (triggerType.Equals("BLOB"))
                        {
                            SelectQuery blobQuery = new SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectBlobTrigger));
                            blobQuery.AddParameter("triggerName", triggerKey.Name);
                            blobQuery.AddParameter("triggerGroup", triggerKey.Group);

                            using (IDataReader blobRdr = sqlAgent.ExecuteReader(blobQuery))
                            {
                                if (blobRdr.Read())
                                {
                                    trigger = GetObjectFromBlob<IOperableTrigger>(blobRdr, 0);
                                }
                            }
                        }
                        else
                        {
                            // Every other type is rebuilt through the delegate matching the
                            // TRIGGER_TYPE discriminator; when no delegate matches, loading stops
                            // with a JobPersistenceException naming the type.
                            ITriggerPersistenceDelegate tDel = FindTriggerPersistenceDelegate(triggerType, triggerPersistenceDelegates);
                            if (tDel == null)
                            {
                                throw new JobPersistenceException("No TriggerPersistenceDelegate for trigger discriminator type: " + triggerType);
                            }

                            TriggerPropertyBundle triggerPropertyBundle;
                  
                            try
                            {
                                triggerPropertyBundle = tDel.LoadExtendedTriggerProperties(triggerKey);
                                
                            }
                            catch (InvalidOperationException)
                            {

                                // When the delegate throws InvalidOperationException, the original
                                // trigger query runs again: if the row still exists the exception
                                // is rethrown, and if it is gone the trigger was removed in the
                                // meantime and null is returned instead of an error.
                                using (IDataReader rdr1 = sqlAgent.ExecuteReader(selectQuery))
                                {
                                    // Read the record and return...
                                    if (rdr1.Read()) throw;
                                    else return null;
                                }

                            }
                            
                                // The builder restores the stored fields; the schedule comes from
                                // the delegate's bundle, and EndAt takes the nullable endTime
                                // directly.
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
                                    // A map that already is a JobDataMap is used as it is; any
                                    // other IDictionary is wrapped in a new JobDataMap.
                                    tb.UsingJobData(map as JobDataMap ?? new JobDataMap(map));
                                }
                                trigger = (IOperableTrigger)tb.Build();

                                // Misfire instruction and fire times are set after Build since the
                                // builder chain does not take them; SetTriggerStateProperties then
                                // applies the remaining state from the bundle.
                                trigger.MisfireInstruction = misFireInstr;
                                trigger.SetNextFireTimeUtc(nextFireTime);
                                trigger.SetPreviousFireTimeUtc(prevFireTime);
                                this.SetTriggerStateProperties(trigger, triggerPropertyBundle);
                            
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
                sqlAgent.CloseConnection();
            }
            return trigger;

        }



        //SelectTriggerToAcquire
        public override IList<TriggerKey> SelectTriggerToAcquire(DateTimeOffset noLaterThan, DateTimeOffset noEarlierThan, int maxCount)
        {
            // Returns at most maxCount keys of WAITING triggers whose next fire time lies between
            // the two bounds. A maxCount of 0 or less is raised to 1, so a call with maxCount -5
            // still asks for one trigger.
            if (maxCount < 1)
            {
                maxCount = 1;
            }

            // maxCount is used twice: inside the SQL text built by
            // GetSelectNextTriggerToAcquireSql and as the limit of the read loop below.
            SelectQuery selectQuery = new SelectQuery(this.ReplaceTablePrefix(this.GetSelectNextTriggerToAcquireSql(maxCount)));
            selectQuery.AddParameter("state", "WAITING");
            selectQuery.AddParameter("noLaterThan", GetDbDateTimeValue(noLaterThan));
            selectQuery.AddParameter("noEarlierThan", GetDbDateTimeValue(noEarlierThan));

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                sqlAgent.OpenConnection();
                List<TriggerKey> nextTriggers = new List<TriggerKey>();
                
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    // The loop stops once maxCount keys are collected even if more rows come back;
                    // with maxCount 3 and five rows, three keys are returned, in the order the
                    // query delivered them.
                    while (rdr.Read() && nextTriggers.Count < maxCount)
                    {
                        nextTriggers.Add(new TriggerKey((string)rdr["TRIGGER_NAME"], (string)rdr["TRIGGER_GROUP"]));
                    }
                }
                return nextTriggers;

            }
        }


        //SelectInstancesFiredTriggerRecords
        public override IList<FiredTriggerRecord> SelectInstancesFiredTriggerRecords(string instanceName)
        {
            // Lists the fired-trigger rows recorded for one scheduler instance; an instance with
            // no rows gives an empty list, not null.
            IList<FiredTriggerRecord> lst = new List<FiredTriggerRecord>();
            SelectQuery selectQuery = new SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectInstancesFiredTriggers));
            selectQuery.AddParameter("instanceName", instanceName);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                sqlAgent.OpenConnection();
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    while (rdr.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();

                        rec.FireInstanceId = rdr.GetString("ENTRY_ID");
                        rec.FireInstanceState = rdr.GetString("STATE");
                        // A null fired or scheduled time becomes DateTimeOffset.MinValue because
                        // these record fields are not nullable.
                        rec.FireTimestamp = GetDateTimeFromDbValue(rdr["FIRED_TIME"]) ?? DateTimeOffset.MinValue;
                        rec.ScheduleTimestamp = GetDateTimeFromDbValue(rdr["SCHED_TIME"]) ?? DateTimeOffset.MinValue;
                        rec.SchedulerInstanceId = rdr.GetString("INSTANCE_NAME");
                        rec.TriggerKey = new TriggerKey(rdr.GetString("TRIGGER_NAME"), rdr.GetString("TRIGGER_GROUP"));
                        // Rows still in ACQUIRED state get no job details: the concurrency flag,
                        // the recovery flag and JobKey keep their defaults. Unlike
                        // SelectFiredTriggerRecords, PRIORITY is not read here.
                        if (!rec.FireInstanceState.Equals("ACQUIRED"))
                        {
                            rec.JobDisallowsConcurrentExecution = GetBooleanFromDbValue(rdr["IS_NONCONCURRENT"]);
                            rec.JobRequestsRecovery = GetBooleanFromDbValue(rdr["REQUESTS_RECOVERY"]);
                            rec.JobKey = new JobKey(rdr.GetString("JOB_NAME"), rdr.GetString("JOB_GROUP"));
                        }
                        lst.Add(rec);
                    }
                    return lst;
                }
            }
        }



        /// <summary>
        /// Sets the triggers of one job to state, filtered by oldState, and returns the affected
        /// row count from ExecuteNonQuery, so 0 means no row was changed.
        /// </summary>
        public override int UpdateTriggerStatesForJobFromOtherState(JobKey jobKey, string state, string oldState)
        {
            ScriptQuery scriptQuery = new ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateJobTriggerStatesFromOtherState));
            scriptQuery.AddParameter("state", state);
            scriptQuery.AddParameter("jobName", jobKey.Name);
            scriptQuery.AddParameter("jobGroup", jobKey.Group);
            scriptQuery.AddParameter("oldState", oldState);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }


        //GetTriggersInGroup
        public override Quartz.Collection.ISet<TriggerKey> SelectTriggersInGroup(GroupMatcher<TriggerKey> matcher)
        {
            
            string query;
            string groupToMatch;

            // An equality matcher uses the exact-match query with ToSqlEqualsClause; every other
            // matcher kind falls back to the LIKE query with a pattern from ToSqlLikeClause. Both
            // bind the result to the same triggerGroup parameter.
            if (this.IsMatcherEquals(matcher))
            {
                query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInGroup);
                groupToMatch = this.ToSqlEqualsClause(matcher);
            }
            else
            {
                query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersInGroupLike);
                groupToMatch = this.ToSqlLikeClause(matcher);
            }

            ScriptQuery scriptQuery = new ScriptQuery(query);
            scriptQuery.AddParameter("triggerGroup", groupToMatch);

            SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString);
            sqlAgent.OpenConnection();
            try
            {
                using (IDataReader rdr = sqlAgent.ExecuteReader(scriptQuery))
                {
                    // Columns are read by position, 0 as the trigger name and 1 as the group, so
                    // this depends on the column order of the SELECT; duplicate keys collapse in
                    // the set.
                    Quartz.Collection.HashSet<TriggerKey> keyNames = new Quartz.Collection.HashSet<TriggerKey>();
                    while (rdr.Read())
                    {
                        keyNames.Add(new TriggerKey(rdr.GetString(0), rdr.GetString(1)));
                    }
                    return keyNames;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlAgent.CloseConnection();
            }
        }


        //SelectFiredTriggerRecords
        public override IList<FiredTriggerRecord> SelectFiredTriggerRecords(string triggerName, string groupName)
        {
            IList<FiredTriggerRecord> lst = new List<FiredTriggerRecord>();
            SelectQuery selectQuery;
            // A null triggerName switches to the group-wide query, returning every fired record of
            // groupName; otherwise only the named trigger's records are selected.
            if (triggerName != null)
            {
                selectQuery = new SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTrigger));
                selectQuery.AddParameter("triggerName", triggerName);
                selectQuery.AddParameter("triggerGroup", groupName);
            }
            else
            {
                selectQuery = new SelectQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggerGroup));
                selectQuery.AddParameter("triggerGroup", groupName);
            }

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                sqlAgent.OpenConnection();
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    while (rdr.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();

                        rec.FireInstanceId = rdr.GetString("ENTRY_ID");
                        rec.FireInstanceState = rdr.GetString("STATE");
                        rec.FireTimestamp = GetDateTimeFromDbValue(rdr["FIRED_TIME"]) ?? DateTimeOffset.MinValue;
                        rec.ScheduleTimestamp = GetDateTimeFromDbValue(rdr["SCHED_TIME"]) ?? DateTimeOffset.MinValue;
                        // Convert.ToInt32 with the invariant culture accepts any convertible value
                        // the PRIORITY column yields, independent of the thread's current culture.
                        rec.Priority = Convert.ToInt32(rdr["PRIORITY"], CultureInfo.InvariantCulture);
                        rec.SchedulerInstanceId = rdr.GetString("INSTANCE_NAME");
                        rec.TriggerKey = new TriggerKey(rdr.GetString("TRIGGER_NAME"), rdr.GetString("TRIGGER_GROUP"));
                        // As in SelectInstancesFiredTriggerRecords, job fields are filled only for
                        // rows whose state is not ACQUIRED.
                        if (!rec.FireInstanceState.Equals("ACQUIRED"))
                        {
                            rec.JobDisallowsConcurrentExecution = GetBooleanFromDbValue(rdr["IS_NONCONCURRENT"]);
                            rec.JobRequestsRecovery = GetBooleanFromDbValue(rdr["REQUESTS_RECOVERY"]);
                            rec.JobKey = new JobKey(rdr.GetString("JOB_NAME"), rdr.GetString("JOB_GROUP"));
                        }
                        lst.Add(rec);
                    }
                }
            }     
            return lst;
        }


        //GetFiredTriggerInstanceNames
        public override Quartz.Collection.ISet<string> SelectFiredTriggerInstanceNames()
        {
            // Collects the distinct scheduler instance names found in fired-trigger rows; the set
            // drops repeats, so an instance with many rows appears once.
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectFiredTriggerInstanceNames);
            Quartz.Collection.HashSet<string> instanceNames = new Quartz.Collection.HashSet<string>();
            SelectQuery selectQuery = new SelectQuery(query);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                sqlAgent.OpenConnection();
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    while (rdr.Read())
                    {
                        instanceNames.Add(rdr.GetString("INSTANCE_NAME"));
                    }
                    return instanceNames;
                }
            }
        }

        //GetNumberOfTriggers
        public override int SelectNumTriggers()
        {
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectNumTriggers);
            ScriptQuery scriptQuery = new ScriptQuery(query);
            // num stays 0 when the query returns no row, so an empty result reads as zero
            // triggers.
            int num = 0;

            SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString);
            sqlAgent.OpenConnection();
            try
            {
                using (IDataReader rdr = sqlAgent.ExecuteReader(scriptQuery))
                {
                    if (rdr.Read())
                    {
                        // The count is taken from the first column by position and must be
                        // readable as an Int32.
                        num = rdr.GetInt32(0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlAgent.CloseConnection();
            }          
            return num;

        }


        //CalendarExists
        public override bool CalendarExists(string calendarName)
        {
            // Pure existence check: any returned row means true, an empty result means false, and
            // no column is read.
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectCalendarExistence);
            SelectQuery selectQuery = new SelectQuery(query);
            selectQuery.AddParameter("calendarName", calendarName);

            SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString);
            sqlAgent.OpenConnection();
            try
            {
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    if (rdr.Read())
                    {
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlAgent.CloseConnection();
            }        
        }

        //InsertCalendar
        public override int InsertCalendar(string calendarName, ICalendar calendar)
        {
            // The calendar is stored as the byte array from SerializeObject; SelectCalendar
            // reverses this with GetObjectFromBlob.
            byte[] buf = this.SerializeObject(calendar);
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlInsertCalendar);
            ScriptQuery scriptQuery = new ScriptQuery(query);
            scriptQuery.AddParameter("calendarName", calendarName);
            scriptQuery.AddParameter("calendar", buf);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                // Returns the row count reported by ExecuteNonQuery for the insert.
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        //UpdateCalendar
        public override int UpdateCalendar(string calendarName, ICalendar calendar)
        {
            // Uses the same serialization as InsertCalendar; the returned row count lets a caller
            // see whether any stored calendar was changed.
            byte[] buf = this.SerializeObject(calendar);
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlUpdateCalendar);
            ScriptQuery scriptQuery = new ScriptQuery(query);
            scriptQuery.AddParameter("calendar", buf);
            scriptQuery.AddParameter("calendarName", calendarName);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        //GetCalendar
        public override ICalendar SelectCalendar(string calendarName)
        {
            // Returns null when no calendar row has this name; otherwise column 0 is deserialized
            // back into an ICalendar.
            ICalendar calendar = null;
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectCalendar);
            SelectQuery selectQuery = new SelectQuery(query);
            selectQuery.AddParameter("calendarName", calendarName);

            SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString);
            sqlAgent.OpenConnection();
            try
            {
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    if (rdr.Read())
                    {
                        calendar = GetObjectFromBlob<ICalendar>(rdr, 0);
                    }
                    return calendar;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlAgent.CloseConnection();
            }        
        }

        //CalendarIsReferenced
        public override bool CalendarIsReferenced(string calendarName)
        {
            // True as soon as the query returns any row for the calendar name, false for an empty
            // result; no column value is read.
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectReferencedCalendar);
            SelectQuery selectQuery = new SelectQuery(query);
            selectQuery.AddParameter("calendarName", calendarName);

            SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString);
            sqlAgent.OpenConnection();
            try
            {
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    if (rdr.Read())
                    {
                        return true;
                    }
                    else return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlAgent.CloseConnection();
            }        
        }

        //GetTriggersForCalendar
        public override IList<IOperableTrigger> SelectTriggersForCalendar(string calName, 
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties)
        {
            // Works in two phases: it collects the trigger keys for the calendar and closes this
            // connection, then loads each trigger through SelectTrigger, which opens its own
            // agent. For three matching triggers that is one key query plus three SelectTrigger
            // calls.
            List<TriggerKey> trigs = new List<TriggerKey>();
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlSelectTriggersForCalendar);
            SelectQuery selectQuery = new SelectQuery(query);
            selectQuery.AddParameter("calendarName", calName);

            SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString);
            sqlAgent.OpenConnection();
            try
            {
                using (IDataReader rdr = sqlAgent.ExecuteReader(selectQuery))
                {
                    while (rdr.Read())
                    {
                        trigs.Add(new TriggerKey(rdr.GetString("TRIGGER_NAME"), rdr.GetString("TRIGGER_GROUP")));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlAgent.CloseConnection();
            }        

            // ToList runs all SelectTrigger calls right away, keeping the key order; since
            // SelectTrigger can return null for a trigger it cannot load, the list may contain
            // null entries.
            return trigs.Select(key=> this.SelectTrigger(key, triggerPersistenceDelegates, canUseProperties)).ToList();
        }

        //DeleteCalendar
        public override int DeleteCalendar(string calendarName)
        {
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteCalendar);
            ScriptQuery scriptQuery = new ScriptQuery(query);
            scriptQuery.AddParameter("calendarName", calendarName);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        //DeleteTrigger
        public override int DeleteTrigger(TriggerKey triggerKey, IList<ITriggerPersistenceDelegate> tDelist)
        {
            // Delegate-specific extension rows are removed through DeleteTriggerExtension before
            // the main trigger row; the returned count comes only from the main delete.
            this.DeleteTriggerExtension(triggerKey, tDelist);
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteTrigger);
            ScriptQuery scriptQuery = new ScriptQuery(query);
            scriptQuery.AddParameter("triggerName", triggerKey.Name);
            scriptQuery.AddParameter("triggerGroup", triggerKey.Group);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        //DeleteFiredTrigger
        public override int DeleteFiredTrigger(string entryId)
        {
            // Removes a single fired-trigger record by its entry id, the value the select methods
            // read from ENTRY_ID into FireInstanceId.
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteFiredTrigger);
            ScriptQuery scriptQuery = new ScriptQuery(query);
            scriptQuery.AddParameter("triggerEntryId", entryId);

            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        //DeleteBlobTrigger
        public override int DeleteBlobTrigger(TriggerKey triggerKey)
        {           
            // Removes the serialized row used for "BLOB" triggers, matched by trigger name and
            // group like the main trigger row.
            ScriptQuery scriptQuery = new ScriptQuery(this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteBlobTrigger));
            scriptQuery.AddParameter("triggerName", triggerKey.Name);
            scriptQuery.AddParameter("triggerGroup", triggerKey.Group);
            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        //DeleteFiredTriggers
        public override int DeleteFiredTriggers()
        {
            // No parameters are bound, so the query runs exactly as given and the method returns
            // the number of rows it removed.
            string query = this.ReplaceTablePrefix(StdAdoConstants.SqlDeleteFiredTriggers);          
            ScriptQuery scriptQuery = new ScriptQuery(query);
            using (SqlDataAgent sqlAgent = new SqlDataAgent(this.ConnectionString))
            {
                return sqlAgent.ExecuteNonQuery(scriptQuery);
            }
        }
    }
}
