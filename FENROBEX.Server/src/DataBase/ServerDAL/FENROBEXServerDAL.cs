using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Map;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Security;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.Managers.Security.Data.Users;
using FENROBEX.Server.Managers.Security.Data.Groups;
using TelroLor;
using Quartz;
using Quartz.Impl.Matchers;
using Quartz.Impl;
using Quartz.Impl.AdoJobStore;
using Quartz.Spi;
using Quartz.Simpl;


namespace FENROBEX.Server.DataBase.ServerDAL
{
    /// <summary>
    /// Subclasses supply the database-specific agent and all job-store SQL. This base class
    /// supplies the shared server tables and overrides the event members it inherits from PQSDAL.
    /// </summary>
    public abstract class FENROBEXServerDAL : PQSDAL
    {
        #region Constatnt
        /// <summary>
        /// Names of the event tables. Shown queries mostly write Ev_Events literally;
        /// SYSTEM_EVENT_TABLE is used by UpdateEventAdditionalData.
        /// </summary>
        protected const string EVENTS_TABLE = "Ev_Events";
        protected const string PQ_EVENT_TABLE = "Ev_PQEvents";
        protected const string SYSTEM_EVENT_TABLE = "Ev_SystemEvents";

        /// <summary>
        /// Table keyed by source Guid that holds the last event ID taken from that source;
        /// GetRemoteEvent reads it.
        /// </summary>
        protected const string REMOTE_EVENT_TABLE = "Remote_Events";

        protected const string MAP_PROVIDERS_TABLE = "Map_Providers";

        /// <summary>
        /// Default Quartz table prefix - all AdoJob Quartz tables starts with QRTZ_.
        /// </summary>
        protected const string QUARTZ_TABLE_PREFIX = "QRTZ_";
        #endregion

        #region Fields
        /// <summary>
        /// Quartz scheduler name that ReplaceTablePrefix inserts, quoted, as the {1} placeholder of
        /// job-store query templates.
        /// </summary>
        protected String SchedulerName;

        #endregion

        #region Properties

        /// <summary>
        /// Identity of this server, given at construction; the setter is protected, so only this
        /// class and subclasses can change it.
        /// </summary>
        public Guid ServerGuid { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The connection string goes to the base class. The scheduler name defaults to
        /// "QuartzScheduler" and ends up quoted in every template expanded by ReplaceTablePrefix.
        /// </summary>
        public FENROBEXServerDAL(string connectionSTring, Guid serverGuid, string scheduler = "QuartzScheduler")
            : base(connectionSTring)
        {
            SchedulerName = scheduler;
            ServerGuid = serverGuid;
            // Each DAL instance gets its own cache object, so values cached through one instance
            // are not seen by another instance over the same database.
            _configurationCache = new ConfigurationCacheBase();
        }
        #endregion
        #region abstract methods

        /// <summary>
        /// Every concrete method below asks for a new agent here and disposes it when done; the
        /// subclass decides which database client the agent wraps.
        /// </summary>
        protected abstract DataAgent GetDataAgent();

        #region SchedulerStateTable

        /// <summary>
        /// The abstract members from here on are the job-store persistence operations, keyed by
        /// Quartz JobKey, TriggerKey and calendar names. A database-specific subclass writes their
        /// SQL; this class offers ReplaceTablePrefix and the conversion helpers near the end for
        /// that purpose.
        /// </summary>
        public abstract int UpdateTriggerStatesFromOtherStates(string newState, string oldState1, string oldState2);

        public abstract bool HasMisfiredTriggersInState(string state1, DateTimeOffset ts, int count,
                    IList<TriggerKey> resultList);

        public abstract int CountMisfiredTriggersInState(string state1, DateTimeOffset ts);

        public abstract int InsertSchedulerState(string instanceName, DateTimeOffset checkInTime, TimeSpan interval);

        public abstract int UpdateSchedulerState(String instanceName, DateTimeOffset checkInTime);

        public abstract IList<SchedulerStateRecord> SelectSchedulerStateRecords(string instanceName);

        public abstract void ExecuteSQLStdRowLock(string lockName, string expandedSQL, string expandedInsertSQL);

        public abstract void ExecuteSQLUpdateRowLock(string lockName, string expandedSQL, string expandedInsertSQL);

        #endregion

        #region JobDetailTable

        /// <summary>
        /// canUseProperties picks how the job data map is stored. SerializeJobData below writes a
        /// string-only property collection when it is true and serializes the whole map when it is
        /// false.
        /// </summary>
        public abstract int InsertJobDetail(IJobDetail job, bool canUseProperties);

        public abstract int UpdateJobDetail(IJobDetail job, bool canUseProperties);

        public abstract int UpdateJobData(IJobDetail job, bool canUseProperties);

        public abstract bool JobExists(JobKey jobKey);

        public abstract IJobDetail SelectJobDetail(JobKey jobKey, ITypeLoadHelper loadHelper, bool canUseProperties);

        public abstract Quartz.Collection.ISet<JobKey> SelectJobsInGroup(GroupMatcher<JobKey> matcher);

        public abstract IJobDetail SelectJobForTrigger(TriggerKey triggerKey, ITypeLoadHelper loadHelper, bool loadJobType);

        public abstract int SelectNumJobs();

        public abstract IList<String> SelectJobGroups();

        #endregion

        #region TriggerTable

        public abstract IList<IOperableTrigger> SelectTriggersForRecoveringJobs(bool canUseProperties, string instanceId);

        public abstract JobDataMap SelectTriggerJobDataMap(TriggerKey triggerKey, bool canUseProperties);

        public abstract int SelectNumTriggersForJob(JobKey jobKey);

        public abstract Quartz.Collection.ISet<TriggerKey> SelectTriggersInGroup(GroupMatcher<TriggerKey> matcher);

        public abstract IList<TriggerKey> SelectTriggersInState(String state);

        public abstract int DeleteJobDetail(JobKey jobKey);

        public abstract void ClearData();

        public abstract int InsertPausedTriggerGroup(String groupName);

        public abstract bool TriggerExists(TriggerKey triggerKey);

        public abstract bool IsTriggerGroupPaused(String groupName);

        public abstract IList<FiredTriggerRecord> SelectFiredTriggerRecordsByJob(string jobName, string groupName);

        /// <summary>
        /// The persistence delegate list is matched to a trigger by FindTriggerPersistenceDelegate
        /// near the end of the class.
        /// </summary>
        public abstract int InsertTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail,
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties);

        public abstract int InsertFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job,
            string instanceId);

        public abstract int UpdateTrigger(IOperableTrigger trigger, string state, IJobDetail jobDetail,
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties);

        public abstract int UpdateTriggerState(TriggerKey triggerKey, string state);

        public abstract void UpdateTriggerStatesForJob(JobKey jobKey, string state);

        public abstract int UpdateFiredTrigger(IOperableTrigger trigger, string state, IJobDetail job, string instanceId);

        public abstract int UpdateTriggerStateFromOtherState(TriggerKey triggerKey,
            string newState, string oldState);

        public abstract int InsertBlobTrigger(IOperableTrigger trigger);

        public abstract int UpdateBlobTrigger(IOperableTrigger trigger);

        public abstract IOperableTrigger SelectTrigger(TriggerKey triggerKey,
            IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties);

        public abstract TriggerStatus SelectTriggerStatus(TriggerKey triggerKey);

        public abstract IList<TriggerKey> SelectTriggerToAcquire(DateTimeOffset noLaterThan,
            DateTimeOffset noEarlierThan, int maxCount);

        public abstract int UpdateTriggerStatesForJobFromOtherState(
            JobKey jobKey, string state, string oldState);

        public abstract IList<FiredTriggerRecord> SelectInstancesFiredTriggerRecords(string instanceName);

        public abstract Quartz.Collection.ISet<String> SelectFiredTriggerInstanceNames();

        public abstract IList<FiredTriggerRecord> SelectFiredTriggerRecords(string triggerName, string groupName);

        public abstract int SelectNumTriggers();

        public abstract IList<TriggerKey> SelectTriggerNamesForJob(ConnectionAndTransactionHolder conn, JobKey jobKey);

        public abstract IList<IOperableTrigger> SelectTriggersForJob(
            JobKey jobKey, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties);

        public abstract string SelectTriggerState(TriggerKey triggerKey);

        /// <summary>
        /// DeleteTriggerExtension below gives the delegate-first removal of a trigger's extended
        /// properties, with the blob row as the fallback.
        /// </summary>
        public abstract int DeleteTrigger(TriggerKey triggerKey,
            IList<ITriggerPersistenceDelegate> tDelist);

        public abstract int DeleteFiredTrigger(string entryId);
        #endregion

        #region CalandarTable
        public abstract bool CalendarExists(string calendarName);
        public abstract int InsertCalendar(string calendarName, ICalendar calendar);
        public abstract int UpdateCalendar(string calendarName, ICalendar calendar);
        public abstract ICalendar SelectCalendar(string calendarName);
        public abstract bool CalendarIsReferenced(string calendarName);
        public abstract IList<IOperableTrigger> SelectTriggersForCalendar(string calName, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates, bool canUseProperties);
        public abstract int DeleteCalendar(string calendarName);
        #endregion

        public abstract int DeleteBlobTrigger(TriggerKey triggerKey);

        public abstract int DeleteFiredTriggers();

        public abstract int DeleteSchedulerState(string instanceName);

        public abstract int DeleteFiredTriggers(string instanceName);

        #endregion

        /// <summary>
        /// Same check as the overload above, but it receives the caller's
        /// ConnectionAndTransactionHolder.
        /// </summary>
        public abstract bool HasMisfiredTriggersInState(ConnectionAndTransactionHolder conn, string state1, DateTimeOffset ts, int count,
                                                        IList<TriggerKey> resultList);

        #region ExtendedCronProperties

        public abstract int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail);

        public abstract int UpdateExtendedCronTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail);

        public abstract TriggerPropertyBundle LoadExtendedCronTriggerProperties(TriggerKey triggerKey);

        public abstract int DeleteExtendedCronTriggerProperties(TriggerKey triggerKey);

        #endregion

        #region ExtendedSimpleProperties

        public abstract int InsertExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail);

        public abstract int UpdateExtendedSimpleTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail);

        public abstract TriggerPropertyBundle LoadExtendedTriggerProperties(TriggerKey triggerKey);

        public abstract int DeleteExtendedTriggerProperties(TriggerKey triggerKey);

        #endregion

        #region SimpleProperties

        /// <summary>
        /// These overloads receive the SQL text and a SimplePropertiesTriggerProperties bundle from
        /// the caller instead of fixing the statement themselves.
        /// </summary>
        public abstract int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail, string query, SimplePropertiesTriggerProperties properties);
        public abstract int UpdateExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail, string query, SimplePropertiesTriggerProperties properties);
        public abstract SimplePropertiesTriggerProperties LoadExtendedTriggerProperties(TriggerKey triggerKey, string query);

        public abstract int DeleteExtendedTriggerProperties(TriggerKey triggerKey, string query);
        #endregion

        #region FENROBEXData

        /// <summary>
        /// Server-specific writes whose SQL is left to the subclass.
        /// </summary>
        public abstract void RemoveAllConfigurations();

        public abstract void InsertRemoteEvent(Guid sourceGuid, long eventID);

        public abstract void AddTagConfiguration(ConfigurationParameterBase configuration);

        public abstract void DeleteServerDataBase();

        public abstract void InsertUser(User user);

        public abstract User GetUser(string userName, bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool isGroupPermissionsNeeded);

        public abstract void InsertGroup(Group group);

        public abstract void InsertUserGroups(User user);

        public abstract void InsertGroupUsers(Group group);

        /// <summary>
        /// Insert-or-update counterpart of UpdateTOU further down, which only updates an existing
        /// ID.
        /// </summary>
        public abstract void InsertOrUpdateTOU(string guid, string touInfoStr);

        public abstract long InsertTaskResult(FENROBEXTaskResult taskResult, IEnumerable<TaskAttachment> attachments);

        public abstract void InsertOrUpdateDiagramImage(Guid guidID, string imageName, string imageType, string imagePath);

        public abstract void InsertOrUpdateElectricDiagram(Guid guidID, string diagramName, string diagramType, string diagramPath);

        #endregion

        #region FENROBEX

        #region Configurations


        /// <summary>
        /// Writes one configuration value at the given timestamp unless the cache already holds an
        /// equal value whose timestamp is not later. Example: with 5 cached at 200, writing 5 at
        /// 300 is skipped, but writing 5 at 100 goes through, because an older timestamp changes
        /// the history.
        /// </summary>
        public virtual void SetConfiguration(ConfigurationParameterBase confName, BaseValue value, long timeStamp)
        {
            long cachedTimestamp;
            BaseValue cachedVal = null;

            _configurationCache.TryGetConfiguration(confName, out cachedVal, out cachedTimestamp);

            // A null cached value counts as absent, so a null stored in the cache also forces a
            // write.
            if (cachedVal == null || timeStamp < cachedTimestamp || !cachedVal.Equals(value))
            {
                // Null may only be written for UINT1 and STRING parameters. For any other type a
                // null value returns silently, and neither the table nor the cache changes.
                if ((value == null) && !((confName.ParameterType.ToString() == FENROBEXType.UINT1.ToString()) ||
                                        (confName.ParameterType.ToString() == FENROBEXType.STRING.ToString())))
                {
                    return;
                }

                StringBuilder str = new StringBuilder();
                string confNameString = confName.ToString();
                string confTypeString = confName.ParameterType.ToString();

                // Invalidating every row at or after the new timestamp keeps the new row the
                // newest valid one. Example: with valid rows at 100 and 200, a write at 150 marks
                // the 200 row IsValid = 0, keeps the 100 row, and inserts the 150 row, so the
                // later history is dropped rather than left above the new value.
                str.Append("UPDATE Conf_Configurations" +
                   " SET IsValid = 0 " +
                   "WHERE ConfName = @confName " +
                   "AND ConfType = @confType " +
                   "AND TimeStamp >= @timeStamp;");
                // The invalidating UPDATE and the INSERT share one ScriptQuery, so they go to the
                // database in a single ExecuteNonQuery call.
                ScriptQuery query = new ScriptQuery();

                if (value != null)
                {
                    str.Append("INSERT INTO Conf_Configurations" +
                    " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1); ");
                    query.AddParameter("val", value.ToString());
                }
                else // null is allowed only for string config or tag config
                {
                    str.Append("INSERT INTO Conf_Configurations" +
                    " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1); ");
                    // A null value is stored as an empty string. GetLastConfiguration treats an
                    // empty stored value as missing, except for UINT1.
                    query.AddParameter("val", "");
                }


                query.InsertQuery(str.ToString());

                query.AddParameter("confName", confNameString);
                query.AddParameter("confType", confTypeString);
                query.AddParameter("timeStamp", timeStamp);
                using (DataAgent agent = GetDataAgent())
                {
                    agent.ExecuteNonQuery(query);
                }
                // The cache is updated only after the database call returns, so a failed write
                // leaves it unchanged; a null value is cached as null.
                _configurationCache.SetConfiguration(confName, value, timeStamp);
            }
        }

        /// <summary>
        /// Uses PQZDateTime.UtcNowTelroLor.TicksTelroLor as the timestamp, the same clock that the
        /// container overload uses.
        /// </summary>
        public void SetConfiguration(ConfigurationParameterBase confName, BaseValue val)
        {
            SetConfiguration(confName, val, PQZDateTime.UtcNowTelroLor.TicksTelroLor);
        }

        /// <summary>
        /// Only the parameter and the value are forwarded. Any status or timestamp carried by the
        /// pair is ignored, and the write is stamped with the current time.
        /// </summary>
        public void SetConfiguration(ConfigurationParameterAndValue confAndvalue)
        {
            SetConfiguration(confAndvalue.ConfigurationParameter, confAndvalue.ConfigurationValue);
        }

        /// <summary>
        /// Unlike the single-pair overload, this path honours each entry's own Timestamp and
        /// Status; see SetConfigurationAllTogether.
        /// </summary>
        public void SetConfiguration(ConfigurationParameterAndValueContainer confAndvalues)
        {
            SetConfigurationAllTogether(confAndvalues, PQZDateTime.UtcNowTelroLor.TicksTelroLor);
        }

        /// <summary>
        /// Writes a batch of configuration values with one read and one write round trip. Entries
        /// are filtered against the cache, the newest valid stored row of each remaining entry is
        /// read, statements are built per entry, all statements run in one ExecuteNonQuery call,
        /// and the cache is refreshed. Each entry uses its own Timestamp when set, otherwise
        /// timeStamp.
        /// </summary>
        public virtual void SetConfigurationAllTogether(ConfigurationParameterAndValueContainer confAndValues, long timeStamp)
        {
            if ((confAndValues == null) || (confAndValues.Count == 0))
            {
                // A null or empty batch is an error here, unlike GetConfigurationByTime, which
                // returns an empty result for an empty list.
                throw new Exception("Given container is null or empty");
            }



            // Collects every statement so that all writes go out together after the comparison
            // with stored rows is finished.
            List<ScriptQuery> scriptesList = new List<ScriptQuery>();
            StringBuilder whereSB = new StringBuilder();
            // Select all container
            var containerForInsert = new ConfigurationParameterAndValueContainer();
            // Ends up holding every entry that was either matched to a stored row or inserted as
            // new; only these entries reach the cache at the end.
            var containerInserted = new ConfigurationParameterAndValueContainer();
            // Starts with all given entries. Entries are removed when they are dropped, when the
            // cache shows them up to date, or when they are matched to a stored row, so after the
            // read it holds only entries that have no stored valid row.
            var containerForSelet = new ConfigurationParameterAndValueContainer(confAndValues);

            BaseValue cachedVal;
            long timestamp;
            long timeOfEntry = timeStamp;
            ScriptQuery query;
            foreach (var confAndvalue in confAndValues)
            {
                // Only entries with status OK are written. Any other status drops the entry
                // entirely, so it is neither stored nor cached.
                if (confAndvalue.Status != PQZStatus.OK
                                        || confAndvalue.Status == PQZStatus.IEC61000_FAIL)
                {
                    containerForSelet.Remove(confAndvalue.ConfigurationParameter);
                    continue;
                }

                // Each entry's effective time is recomputed the same way at every later stage.
                timeOfEntry = confAndvalue.Timestamp ?? timeStamp;

                cachedVal = null;
                _configurationCache.TryGetConfiguration(confAndvalue.ConfigurationParameter,
                                                        out cachedVal,out timestamp);

                // Same cache test as SetConfiguration: a null cached value, an entry older than
                // the cached time, or a different value means the entry must be compared with the
                // database.
                if (cachedVal == null || timeOfEntry < timestamp || !cachedVal.Equals(confAndvalue.ConfigurationValue))
                {
                    if ((confAndvalue.ConfigurationValue == null) &&
                            !((confAndvalue.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.UINT1.ToString()) ||
                            (confAndvalue.ConfigurationParameter.ParameterType.ToString() == FENROBEXType.STRING.ToString())))
                    {
                        containerForSelet.Remove(confAndvalue.ConfigurationParameter);
                        continue;
                    }

                    // Build where query
                    whereSB.Append("(ConfName = '" + confAndvalue.ConfigurationParameter.ToString().Replace("'", "''") +
                        "' AND ConfType = '" + confAndvalue.ConfigurationParameter.ParameterType.ToString().Replace("'", "''") + "') OR ");
                }
                else
                {
                    // The cache already holds this value at an equal or earlier time, so the entry
                    // leaves the write set.
                    containerForSelet.Remove(confAndvalue.ConfigurationParameter);
                }
            }

            // Each needed entry added "(ConfName = 'n' AND ConfType = 't') OR ". The last four
            // characters, the trailing " OR ", are cut and the whole clause is wrapped in
            // brackets. Example for two entries: ((ConfName = 'a' AND ConfType = 'x') OR (ConfName
            // = 'b' AND ConfType = 'y')). Single quotes in names are doubled, so they stay inside
            // the literals.
            if (whereSB.Length > 0)
            {
                whereSB.Remove(whereSB.Length - 4, 4);
                whereSB.Insert(0, "(");
                whereSB.Append(")");
            }
            else
            {
                // All up to date noting to update
                return;
            }

            // Get all tuple
            string confName;
            string confType;
            string strVal;
            long entryTimeStamp;

            // For each requested name and type, selects the valid row with the greatest timestamp.
            // Names with no valid row return nothing and stay in containerForSelet, which sends
            // them to plain insertion.
            SelectQuery selectQuery = new SelectQuery("SELECT C1.ConfName,ConfType,ConfValue,TimeStamp" +
               " FROM Conf_Configurations C1 INNER JOIN " +
               "(SELECT ConfName,MAX(TimeStamp)" +
               " AS MaxTimeStamp FROM Conf_Configurations" +
               " WHERE " + whereSB.ToString() + " AND IsValid = 1" +
               " GROUP BY ConfName, ConfType) C2" +
               " ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName" +
               " WHERE IsValid = 1");
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // Reset for each row so that a NULL value is not confused with the
                        // previous row's value.
                        strVal = null;
                        confName = reader.GetString(0);
                        confType = reader.GetString(1);
                        // A NULL ConfValue stays a null string.
                        if (!System.DBNull.Value.Equals(reader[2]))
                        {
                            strVal = reader.GetString(2);
                        }

                        entryTimeStamp = reader.GetInt64(3);

                        // The row is turned back into a parameter object so that it can be looked
                        // up in containerForSelet.
                        ConfigurationParameterBase configurationParameter
                            = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);
                        BaseValue configurationValueFromDB
                            = ConfigurationParametersUtils.GetConfigurationValue(confType, strVal);

                        ConfigurationParameterAndValue cpav;
                        // A row whose parameter is no longer in the write set is ignored. This
                        // happens, for instance, with a second row that shares the newest
                        // timestamp after the first row already removed the entry.
                        if (containerForSelet.TryGetValue(configurationParameter, out cpav))
                        {
                            // Get time of entry
                            timeOfEntry = cpav.Timestamp ?? timeStamp;

                            // A matched entry leaves the insert set and is cached later, whether
                            // or not a statement is written for it.
                            containerInserted.Add(cpav);
                            containerForSelet.Remove(configurationParameter);

                            // The stored row is older than the entry, so a new row is inserted
                            // only if the value differs, and repeated equal values do not grow the
                            // history. Example: with 5 stored at 100, an entry of 5 at 200 writes
                            // nothing, while an entry of 7 at 200 adds the row (7, 200).
                            if (entryTimeStamp < timeOfEntry)
                            {
                                // A null entry is written as an empty string, and only when the
                                // stored value is not already empty.
                                if (cpav.ConfigurationValue == null)
                                {
                                    if (!String.IsNullOrEmpty(strVal))
                                    {
                                        query = new ScriptQuery("INSERT INTO Conf_Configurations" +
                                        " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1);");
                                        query.AddParameter("confName", confName.ToString());
                                        query.AddParameter("confType", confType);
                                        query.AddParameter("val", "");
                                        query.AddParameter("timeStamp", timeOfEntry);
                                        scriptesList.Add(query);
                                        containerForInsert.Add(cpav.ConfigurationParameter, cpav.ConfigurationValue);
                                    }
                                    else
                                    {
                                        // Noting to do, it's already up to date
                                    }
                                }
                                else if (!cpav.ConfigurationValue.Equals(configurationValueFromDB))
                                {
                                    query = new ScriptQuery("INSERT INTO Conf_Configurations" +
                                    " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1);");
                                    query.AddParameter("confName", confName.ToString());
                                    query.AddParameter("confType", confType);
                                    query.AddParameter("val", cpav.ConfigurationValue.ToString());
                                    query.AddParameter("timeStamp", timeOfEntry);
                                    scriptesList.Add(query);
                                    containerForInsert.Add(cpav.ConfigurationParameter, cpav.ConfigurationValue);
                                }
                                else
                                {
                                    // Noting to do, it's already up to date
                                }
                            }
                            else if (entryTimeStamp == timeOfEntry) // Existing value is with same
                            {
                                // Update specific configuration
                                if (cpav.ConfigurationValue == null)
                                {
                                    if (!String.IsNullOrEmpty(strVal))
                                    {
                                        // Same timestamp: the existing row is rewritten in place
                                        // instead of adding a second row with an equal time.
                                        query = new ScriptQuery("UPDATE Conf_Configurations" +
                                        " SET ConfValue = @val" +
                                        " WHERE ConfName = @confName AND ConfType = @confType AND TimeStamp = @timeStamp AND IsValid = 1;");
                                        query.AddParameter("confName", confName.ToString());
                                        query.AddParameter("confType", confType);
                                        query.AddParameter("val", "");
                                        query.AddParameter("timeStamp", entryTimeStamp);
                                        scriptesList.Add(query);
                                        containerForInsert.Add(cpav.ConfigurationParameter, cpav.ConfigurationValue);
                                    }
                                    else
                                    {
                                        // Noting to do, it's already up to date
                                    }
                                }
                                else if (!cpav.ConfigurationValue.Equals(configurationValueFromDB))
                                {
                                    query = new ScriptQuery("UPDATE Conf_Configurations" +
                                    " SET ConfValue = @val" +
                                    " WHERE ConfName = @confName AND ConfType = @confType AND TimeStamp = @timeStamp AND IsValid = 1;");
                                    query.AddParameter("confName", confName.ToString());
                                    query.AddParameter("confType", confType);
                                    query.AddParameter("val", cpav.ConfigurationValue.ToString());
                                    query.AddParameter("timeStamp", entryTimeStamp);
                                    scriptesList.Add(query);
                                    containerForInsert.Add(cpav.ConfigurationParameter, cpav.ConfigurationValue);
                                }
                                else
                                {
                                    // Noting to do, it's already up to date
                                }
                            }
                            else// entryTimeStamp > timeOfEntry
                            {
                                // Update old value to be outOfDate
                                // add new specific value
                                if (cpav.ConfigurationValue == null)
                                {
                                    // The stored row is newer than the entry. Rows at or after the
                                    // entry time are invalidated and the entry is inserted, even
                                    // when its value equals the stored one, so the entry's time
                                    // wins over the later history. Example: with 5 stored at 300,
                                    // an entry of 5 at 200 marks the 300 row invalid and adds a
                                    // valid row (5, 200).
                                    query = new ScriptQuery("UPDATE Conf_Configurations" +
                                    " SET IsValid = 0" +
                                    " WHERE ConfName = @confName" +
                                    " AND ConfType = @confType " +
                                    " AND TimeStamp >= @timeStamp;");
                                    query.AddParameter("confName", confName.ToString());
                                    query.AddParameter("confType", confType);
                                    query.AddParameter("timeStamp", timeOfEntry);
                                    scriptesList.Add(query);

                                    query = new ScriptQuery("INSERT INTO Conf_Configurations" +
                                    " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1);");
                                    query.AddParameter("confName", confName.ToString());
                                    query.AddParameter("confType", confType);
                                    query.AddParameter("val", "");
                                    query.AddParameter("timeStamp", timeOfEntry);
                                    scriptesList.Add(query);
                                }
                                else
                                {
                                    // Same invalidate-then-insert pair as the null branch, this
                                    // time carrying the value text.
                                    query = new ScriptQuery("UPDATE Conf_Configurations" +
                                    " SET IsValid = 0" +
                                    " WHERE ConfName = @confName" +
                                    " AND ConfType = @confType " +
                                    " AND TimeStamp >= @timeStamp;");
                                    query.AddParameter("confName", confName.ToString());
                                    query.AddParameter("confType", confType);
                                    query.AddParameter("timeStamp", timeOfEntry);
                                    scriptesList.Add(query);

                                    query = new ScriptQuery("INSERT INTO Conf_Configurations" +
                                    " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1);");
                                    query.AddParameter("confName", confName);
                                    query.AddParameter("confType", confType);
                                    query.AddParameter("val", cpav.ConfigurationValue.ToString());
                                    query.AddParameter("timeStamp", timeOfEntry);
                                    scriptesList.Add(query);
                                }
                                containerForInsert.Add(cpav.ConfigurationParameter, cpav.ConfigurationValue);
                                // Now noting to do, it's already updated with the highest value
                            }
                        }
                    }
                }
            }

            // Insert all with constant TIMESTAMP
            foreach (var cpvconf in containerForSelet)
            {
                // Entries left here had no valid stored row, so they are inserted without
                // invalidating anything.
                timeOfEntry = cpvconf.Timestamp ?? timeStamp;

                confName = cpvconf.ConfigurationParameter.ToString();
                confType = cpvconf.ConfigurationParameter.ParameterType.ToString();
                var val = cpvconf.ConfigurationValue;

                if (val == null)
                {
                    // Insert empty value
                    query = new ScriptQuery("INSERT INTO Conf_Configurations" +
                        " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1);");
                    query.AddParameter("confName", confName);
                    query.AddParameter("confType", confType);
                    query.AddParameter("val", "");
                    query.AddParameter("timeStamp", timeOfEntry);
                    scriptesList.Add(query);
                }
                else
                {
                    query = new ScriptQuery("INSERT INTO Conf_Configurations" +
                        " (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES (@confName, @confType, @val, @timeStamp, 1);");
                    query.AddParameter("confName", confName);
                    query.AddParameter("confType", confType);
                    query.AddParameter("val", val.ToString());
                    query.AddParameter("timeStamp", timeOfEntry);
                    scriptesList.Add(query);
                }
                // Added so that the cache also learns the newly inserted values.
                containerInserted.Add(cpvconf);
                containerForInsert.Add(cpvconf.ConfigurationParameter, cpvconf.ConfigurationValue);
            }

            // Write all changes
            if (scriptesList.Count > 0)
            {
                // All statements are handed to the agent in one call, after every entry has been
                // compared with its stored row.
                using (DataAgent agent = GetDataAgent())
                {
                    agent.ExecuteNonQuery(scriptesList);
                }
            }

            // Set values to configuration cache
            foreach (var cpv in containerInserted)
            {
                timeOfEntry = cpv.Timestamp ?? timeStamp;
                // Entries whose stored value already matched are cached too, under the entry's
                // time rather than the stored row's time. Example: with 5 stored at 100, an entry
                // of 5 at 200 writes nothing to the table, but the cache gets (5, 200).
                _configurationCache.SetConfiguration(cpv.ConfigurationParameter, cpv.ConfigurationValue, timeOfEntry);
            }

        }

        /// <summary>
        /// Returns the newest valid value for a parameter, from the cache when present. A cache hit
        /// returns a null timestamp, and its status is OK even when the cached value is
        /// null.
        /// </summary>
        public virtual ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confName)
        {
            BaseValue baseValue = null;
            long cachedValueTimestamp = 0;
            if (_configurationCache.TryGetConfiguration(confName, out baseValue, out cachedValueTimestamp))
            {
                return new ConfigurationParameterAndValue(confName, baseValue, PQZStatus.OK, null);
            }

            // Finds the row with the greatest timestamp among the valid rows for this name and
            // type.
            SelectQuery query = new SelectQuery("SELECT ConfValue, TimeStamp FROM Conf_Configurations C1 " +
                    "INNER JOIN (SELECT ConfName, MAX(TimeStamp) AS MaxTimeStamp FROM Conf_Configurations " +
                    "WHERE ConfName = @confName " +
                    " AND ConfType = @confType " +
                    " AND IsValid = 1 GROUP BY ConfName, ConfType)" +
                    " C2 ON C1.TimeStamp = C2.MaxTimeStamp AND C1.ConfName = C2.ConfName" +
                    " WHERE IsValid = 1".ToString());

            query.AddParameter("confName", confName.ToString());
            query.AddParameter("confType", confName.ParameterType.ToString());
            // Stays 0 when no row is found.
            long timestamp = 0;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    string strVal = string.Empty;
                    if (reader.Read())
                    {
                        if (!System.DBNull.Value.Equals(reader[0]))
                        {
                            strVal = reader.GetString(0);
                        }
                        if (!System.DBNull.Value.Equals(reader[1]))
                        {
                            timestamp = reader.GetInt64(1);
                        }
                    }
                    
                    // An empty or missing value counts as not existing, except for UINT1, which is
                    // parsed from the empty string; if no row exists, it is cached with timestamp
                    // 0. Example: a STRING parameter stored as '' returns CONFIGURATION_NOT_EXISTS
                    // and nothing is cached.
                    if (!String.IsNullOrEmpty(strVal) || (confName.ParameterType == FENROBEXType.UINT1))
                    {
                        baseValue = ConfigurationParametersUtils.GetConfigurationValue(confName.ParameterType, strVal);
                    }
                    else
                    {
                        return new ConfigurationParameterAndValue(confName, PQZStatus.CONFIGURATION_NOT_EXISTS, null);
                    }
                }
            }
            // Only found values reach the cache, so a missing configuration is queried again on
            // every call.
            _configurationCache.SetConfiguration(confName, baseValue, timestamp);

            return new ConfigurationParameterAndValue(confName, baseValue, PQZStatus.OK, null);
        }

        /// <summary>
        /// For each parameter, returns the valid values whose timestamp is at or before end,
        /// trimmed so that the list starts with the last value set at or before start. Parameters
        /// with no valid row up to end are absent from the result.
        /// </summary>
        public virtual Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>
            GetConfigurationByTime(List<ConfigurationParameterBase> paramList, long start, long end)
        {
            // start equal to end is allowed.
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>
                resultDict = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();

            if ((paramList == null) || (paramList.Count == 0))
            {
                return resultDict;
            }

            BaseValue baseValue = null;

            #region Update query query
            StringBuilder whereSB = new StringBuilder();

            foreach (var param in paramList)
            {
                // Build where query
                whereSB.Append("(ConfName = '" + param.ToString().Replace("'", "''") + "' AND ConfType = '" + param.ParameterType.ToString().Replace("'", "''") + "') OR ");
            }
            // Drops the trailing " OR " and wraps the clause, as in SetConfigurationAllTogether;
            // paramList is known to be non-empty here, so the cut always has four characters to
            // remove.
            whereSB.Remove(whereSB.Length - 4, 4);
            whereSB.Insert(0, "(");
            whereSB.Append(")");
            #endregion

            #region Query

            // Get all tuple
            SelectQuery query = new SelectQuery(("SELECT ConfName,ConfType,ConfValue,TimeStamp" +
               " FROM Conf_Configurations" +
               " WHERE " + whereSB.ToString() +
               " AND TimeStamp <= @timeStamp" +
               " AND IsValid = 1;").ToString());
            // Only the upper time bound goes to SQL; rows before start are fetched so that the
            // value in force at start can be kept.
            query.AddParameter("timeStamp", end);

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        var confName = reader.GetString(0);
                        var confType = reader.GetString(1);
                        string strVal = null;
                        if (!System.DBNull.Value.Equals(reader[2]))
                        {
                            strVal = reader.GetString(2);
                        }

                        var timestamp = reader.GetInt64(3);


                        var configParam = ConfigurationParametersUtils.GetConfigurationBase(confName, confType);

                        if (strVal != null)
                        {
                            baseValue = ConfigurationParametersUtils.GetConfigurationValue(confType, strVal);
                        }
                        else
                        {
                            // A NULL stored value becomes a NoValue of the row's type instead of
                            // being skipped, so it still appears in the timeline.
                            baseValue = new NoValue(confType);
                        }

                        List<ConfigurationValueAndTimes<BaseValue>> valList; 
                        ConfigurationValueAndTimes<BaseValue> configVal = new ConfigurationValueAndTimes<BaseValue>(baseValue, timestamp);

                        // Rows are grouped under the parameter rebuilt from their name and type.
                        if (!resultDict.TryGetValue(configParam, out valList))
                        {
                            valList = new List<ConfigurationValueAndTimes<BaseValue>>();
                            resultDict.Add(configParam, valList);
                        }

                        valList.Add(configVal);
                    }
                }

                #endregion
            }

            #region Compact

            // Sort and compact 
            foreach (var pair in resultDict)
            {
                List<ConfigurationValueAndTimes<BaseValue>> valList = pair.Value;
                // Sort uses the element type's own ordering; the trimming below reads StartTime
                // from the front of the list.
                valList.Sort();

                // Counts the leading entries with StartTime at or before start, then subtracts one
                // so that the last of them survives. Example: with times 10, 20, 30, 40 and start
                // 25, the count reaches 2 and becomes 1, and only the entry at 10 is removed,
                // leaving 20, 30, 40, because 20 was in force at 25. With only 10 before start,
                // the count becomes 0 and nothing is removed.
                int lastOutOfTimeIndex = 0;

                foreach (var val in valList)
                {
                    if (val.StartTime > start)
                        break;

                    lastOutOfTimeIndex++;
                }

                lastOutOfTimeIndex--;

                if (lastOutOfTimeIndex > 0)
                {
                    valList.RemoveRange(0, lastOutOfTimeIndex);
                }
            }
            #endregion

            return resultDict;
        }

        /// <summary>
        /// Returns, for each name and type, the row with the greatest InsertIndex, without checking
        /// IsValid. The configuration cache is neither read nor updated.
        /// </summary>
        public virtual ConfigurationParameterAndValueContainer GetAllConfiguration()
        {
            ConfigurationParameterAndValueContainer conCont = new ConfigurationParameterAndValueContainer();

            SelectQuery query = new SelectQuery("SELECT C1.ConfName, C1.ConfType, C1.ConfValue" +
                " FROM Conf_Configurations C1 INNER JOIN " +
                "(SELECT ConfName, ConfType, MAX(InsertIndex) AS InsertIndex" +
                " FROM Conf_Configurations GROUP BY ConfName, ConfType) C2" +
                " ON  C1.InsertIndex = C2.InsertIndex" +
                " AND C1.ConfName = C2.ConfName" +
                " AND C1.ConfType = C2.ConfType;".ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        try
                        {
                            string confName = reader.GetString(0);
                            string confType = reader.GetString(1);
                            string strVal = reader.GetString(2);

                            FENROBEXType confTypeEnum;
                            // An unknown type name raises NotSupportedException and ends the whole
                            // read; the catch below rethrows it unchanged.
                            if (!Enum.TryParse(confType, out confTypeEnum))
                            {
                                throw new NotSupportedException("Not Supported Type : " + confTypeEnum);
                            }

                            ConfigurationParameterBase param = ConfigurationParametersUtils.GetConfigurationBase(confTypeEnum, confName);
                            BaseValue val = ConfigurationParametersUtils.GetConfigurationValue(confTypeEnum, strVal);

                            conCont.Add(param, val);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
            }

            return conCont;
        }

        /// <summary>
        /// Returns default(T) when the value is missing or is not a FENROBEXValue&lt;T&gt;, so a type
        /// mismatch cannot be told apart from an absent value.
        /// </summary>
        public T GetLastConfiguration<T>(StandardConfigurationEnum confName)
        {
            // Maps the standard enum to its parameter through StandardConfigurationMapping, then
            // uses the cached lookup above.
            var conf = StandardConfigurationMapping.Instance.GetParameterBase(confName);
            FENROBEXValue<T> val = GetLastConfiguration(conf).ConfigurationValue as FENROBEXValue<T>;
            if (val == null)
            {
                return default(T);
            }

            return val.Value;
        }

        /// <summary>
        /// Deletes the whole history for this name and type, valid and invalid rows alike.
        /// </summary>
        public virtual void RemoveConfiguration(ConfigurationParameterBase confName)
        {
            string confNameString = confName.ToString();
            string confTypeString = confName.ParameterType.ToString();
            ScriptQuery query = new ScriptQuery("DELETE FROM Conf_Configurations WHERE " +
                                      "ConfName = @confName AND ConfType = @confType;".ToString());
            query.AddParameter("confName", confNameString);
            query.AddParameter("confType", confTypeString);
            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Prunes the rows that the configuration writers marked IsValid = 0; the valid rows that
        /// readers use are untouched.
        /// </summary>
        public virtual void RemoveAllNotValidConfigurations()
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM Conf_Configurations WHERE IsValid = 0;".ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        #endregion

        #region Event

        #region Insert / Update

        /// <summary>
        /// The status is stored as its integer enum value.
        /// </summary>
        public override void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
        {
            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events" +
                                      " SET EventStatus = @status" +
                                      " WHERE ID = @systemID;");

            query.AddParameter("status", (int)eventStatus);
            query.AddParameter("systemID", systemID);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        public override void UpdateEventMask(long systemID, bool isMasked)
        {
            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events" +
                                      " SET IsMasked = @status" +
                                      " WHERE ID = @systemID;");

            query.AddParameter("status", isMasked);
            query.AddParameter("systemID", systemID);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        public override void UpdateEventMask(List<long> systemID, bool isMasked)
        {
            ScriptQuery query = new ScriptQuery("UPDATE Ev_Events SET IsMasked = @isMasked " +
                                      "WHERE ID = @systemID");
            query.AddParameter("isMasked", isMasked);
            query.AddMultiValueParameter("systemID", DBDataType.Long, 0, systemID);

            List<ScriptQuery> queries = new List<ScriptQuery>();

            queries.Add(query);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(queries);
            }
        }

        /// <summary>
        /// Appends one name to the event's comma-separated Attachments column; if the event row
        /// does not exist, nothing is written. Example: a stored "a.pdf" plus "b.pdf" gives
        /// "a.pdf,b.pdf", and a NULL or empty column becomes just "b.pdf".
        /// </summary>
        public override void UpdateEventAttachment(long systemID, string attachment)
        {
            SelectQuery query = new SelectQuery("SELECT Attachments" +
                                " FROM Ev_Events" +
                                " WHERE ID = @systemID;");

            query.AddParameter("systemID", systemID);
            bool isExists = false;
            string attachments = null;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        isExists = true;
                        attachments = System.DBNull.Value.Equals(reader[0]) ? null : reader.GetString(0);
                    }
                }
                // The update runs on the same agent after the reader has been disposed.
                if (isExists)
                {

                    if (string.IsNullOrEmpty(attachments))
                    {
                        attachments = attachment;
                    }
                    else
                    {
                        attachments = attachments + "," + attachment;
                    }

                    // systemID is a long, so concatenating it adds only digits and an optional
                    // minus sign to the SQL.
                    ScriptQuery updateQuery = new ScriptQuery("UPDATE Ev_Events " +
                                              "SET Attachments = @attachments " +
                                              "WHERE ID = " + systemID.ToString());
                    updateQuery.AddParameter("attachments", attachments);
                    agent.ExecuteNonQuery(updateQuery);
                }
            }
        }

        /// <summary>
        /// Writes to the system-event table Ev_SystemEvents, not Ev_Events. A null or empty value
        /// returns without touching the database.
        /// </summary>
        public override void UpdateEventAdditionalData(long systemID, string additionalData)
        {
            if (String.IsNullOrEmpty(additionalData))
            {
                return;
            }

            string tableName = SYSTEM_EVENT_TABLE;

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();

                ScriptQuery updateQuery = new ScriptQuery("UPDATE " + tableName +
                                          " SET Additional_Data = @additionalData" +
                                          " WHERE ID = @systemID;");
                updateQuery.AddParameter("additionalData", additionalData);
                updateQuery.AddParameter("systemID", systemID);
                agent.ExecuteNonQuery(updateQuery);
            }
        }

        /// <summary>
        /// Sets status, originator and note and appends one attachment, with the same
        /// read-then-append rule and the same behaviour for a missing row as UpdateEventAttachment.
        /// </summary>
        public override void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment)
        {
            SelectQuery query = new SelectQuery("SELECT Attachments" +
                                                " FROM Ev_Events" +
                                                " WHERE ID = @systemID;");

            query.AddParameter("systemID", systemID);
            bool isExists = false;
            string attachments = null;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        isExists = true;
                        attachments = System.DBNull.Value.Equals(reader[0]) ? null : reader.GetString(0);
                    }
                }
                if (isExists)
                {
                    if (string.IsNullOrEmpty(attachments))
                    {
                        attachments = attachment;
                    }
                    else
                    {
                        attachments = attachments + "," + attachment;
                    }

                    ScriptQuery updateQuery = new ScriptQuery("UPDATE Ev_Events " +
                                             "SET EventStatus=@status,GeneratedBy=@generatedBy,Note=@note,Attachments=@attachments " +
                                             "WHERE ID = @systemID;");

                    updateQuery.AddParameter("status", (int)eventStatus);
                    updateQuery.AddParameter("generatedBy", generatedBy);
                    updateQuery.AddParameter("note", note);
                    updateQuery.AddParameter("attachments", attachments);
                    updateQuery.AddParameter("systemID", systemID);

                    agent.ExecuteNonQuery(updateQuery);
                }
            }
        }
        #endregion

        #region Select

        /// <summary>
        /// Returns -1 when Ev_Events is empty, because MAX over no rows yields NULL.
        /// </summary>
        public override long GetLastEventID()
        {
            SelectQuery query = new SelectQuery("SELECT MAX(ID) FROM Ev_Events");

            long result = -1;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        if (!System.DBNull.Value.Equals(reader[0]))
                        {
                            result = reader.GetInt64(0);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns -1 for an unknown source, and if several rows match, the last one read wins.
        /// Unlike the other methods, this one builds a SqlDataAgent directly from the connection
        /// string instead of calling GetDataAgent.
        /// </summary>
        public virtual long GetRemoteEvent(Guid sourceGuid)
        {
            SelectQuery query = new SelectQuery("SELECT LastEventID FROM " + REMOTE_EVENT_TABLE
                                                + " WHERE" +
                                                " Guid = @sourceGuid;");
            query.AddParameter("sourceGuid", sourceGuid.ToString());
            long result = -1;
            using (DataAgent agent = new SqlDataAgent(this.ConnectionString))
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        result = reader.GetInt64(0);
                    }
                }
            }

            return result;
        }
        #endregion

        #region Delete

        /// <summary>
        /// PQ events are always removed; system events are removed only when isDeleteSystemEvents
        /// is set.
        /// </summary>
        public override void RemoveAllEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteSystemEvents, bool isDeleteOverlapEvents)
        {
            RemoveAllPQEventsInTimeRange(startTimeTicks, endTimeTicks, isDeleteOverlapEvents);

            if (isDeleteSystemEvents)
            {
                RemoveAllSystemEventsInTimeRange(startTimeTicks, endTimeTicks);
            }
        }

        /// <summary>
        /// Removes the PQ events of the given event configurations in the time range, with the same
        /// overlap rule as RemoveAllPQEventsInTimeRange. The IDs are read first: once the
        /// Ev_PQEvents rows are gone, the Ev_Events rows could no longer be found by time.
        /// </summary>
        public override void RemovePQEventsInTimeRange(long startTimeTicks, long endTimeTicks, bool isDeleteOverlapEvents, List<uint> eventConfigIDList)
        {
            // An empty ID list returns before any SQL is built, which also avoids an empty IN
            // list.
            if (eventConfigIDList.Count == 0) { return; }

            StringBuilder selectSB = new StringBuilder("SELECT ID FROM Ev_PQEvents WHERE ");
            // Overlap mode selects events that intersect the range; otherwise an event must lie
            // wholly inside it. Example: for the range 100–200 and an event from 150 to 250,
            // overlap mode deletes it (200 > 150 and 100 < 250), while containment mode keeps it
            // (200 >= 250 fails).
            selectSB.Append(isDeleteOverlapEvents ? "@endTime > StartTime AND @startTime < EndTime" : "@startTime <= StartTime AND @endTime >= EndTime");
            // Each config ID gets its own parameter, @configID0, @configID1 and so on, and the
            // values are bound as longs.
            selectSB.Append(" AND Event_Configuration_ID IN (" + string.Join(",", eventConfigIDList.Select((id, i) => "@configID" + i)) + ")");
            SelectQuery selectQuery = new SelectQuery(selectSB.ToString());
            selectQuery.AddParameter("startTime", startTimeTicks);
            selectQuery.AddParameter("endTime", endTimeTicks);
            for (int i = 0; i < eventConfigIDList.Count; i++)
            {
                selectQuery.AddParameter("configID" + i, (long)eventConfigIDList[i]);
            }

            List<long> eventIDs = new List<long>();
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                try
                {
                    using (DbDataReader reader = agent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            // Convert.ToInt64 accepts whichever numeric type the driver returns
                            // for ID.
                            eventIDs.Add(Convert.ToInt64(reader.GetValue(0)));
                        }
                    }
                }
                finally
                {
                    // The connection is closed after the read; the deletes below run on the same
                    // agent.
                    agent.CloseConnection();
                }

                if (eventIDs.Count == 0) { return; }

                ScriptQuery deletePQEvents = new ScriptQuery("DELETE FROM Ev_PQEvents WHERE ID = @eventID");
                deletePQEvents.AddMultiValueParameter("eventID", DBDataType.Long, 0, eventIDs);
                ScriptQuery deleteEvents = new ScriptQuery("DELETE FROM Ev_Events WHERE ID = @eventID");
                deleteEvents.AddMultiValueParameter("eventID", DBDataType.Long, 0, eventIDs);
                // The Ev_PQEvents delete is listed first, then the Ev_Events delete for the same
                // IDs, both sent in one call.
                agent.ExecuteNonQuery(new List<ScriptQuery>() { deletePQEvents, deleteEvents });
            }
        }
        #endregion

        #region Status mapping

        /// <summary>
        /// The status map tables (StatusMapTable and the item tables it names) live in the
        /// component databases only, so the server's status cache stays empty.
        /// </summary>
        protected override void BuildStatusCache()
        {
        }

        /// <summary>
        /// Consistent with the empty status cache above, any attempt to add a status mapping
        /// through the server DAL fails.
        /// </summary>
        protected override void InsertStatusItemIntoMapTable(MappingParameterBase param, TableNameAndColumnName tableNameAndColumnName)
        {
            throw new NotSupportedException("The server database keeps no status map tables");
        }
        #endregion
        #region Filters


        /// <summary>
        /// Builds the WHERE tail for PQ events: each filter group becomes one bracketed AND chain,
        /// and the groups are joined with OR. Example: one group with Severity 3 and another with
        /// Class 1 give " AND (((Severity IN (3))) OR ((Class IN (1))))". An empty result means no
        /// filter at all.
        /// </summary>
        protected StringBuilder BuildPQFiltersQuery(FiltersGroupContainer eventFilterContainer)
        {
            StringBuilder PQEventFilterQuery = new StringBuilder();

            foreach (var fg in eventFilterContainer.FilterGroups)
            {
                StringBuilder filterGroupStrBulder = new StringBuilder();
                ChannelsFilter channelsFilter = fg.GetFilter(FilterTypeEnum.Channel) as ChannelsFilter;

                if (channelsFilter != null)
                {
                    // Every selected channel must appear in at least one of the four channel
                    // columns, because the tests for the separate channels are joined with AND.
                    // Channel values enter the SQL through their ToString.
                    var channelList = channelsFilter.GetChannels();

                    // Stays null when the channel list is empty; appending null adds nothing, so
                    // the group gets no channel clause.
                    string channelsAsStr = null;

                    foreach (var channel in channelList)
                    {
                        channelsAsStr =
                            channelsAsStr + " AND (CH_a =" + channel.ToString() + " OR CH_b =" +
                            channel.ToString() + " OR CH_c =" + channel.ToString() + " OR CH_d =" + channel.ToString() +
                            ") ";
                    }

                    filterGroupStrBulder.Append(channelsAsStr);
                }

                DeviationFilter deviationFilter = fg.GetFilter(FilterTypeEnum.DEVIATION) as DeviationFilter;
                if (deviationFilter != null)
                {
                    var minMaxValueList = deviationFilter.MinMaxValueList;
                    var valueList = deviationFilter.ValueList;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    AddFilterQuery<float>(filterGroupStrBulder, "Deviation", minMaxValueList, valueList, filterValuesCounter);
                }

                DurationFilter durationFilter = fg.GetFilter(FilterTypeEnum.DURATION) as DurationFilter;
                if (durationFilter != null)
                {
                    var minMaxValueList = durationFilter.MinMaxValueList;
                    var valueList = durationFilter.ValueList;


                    int eventFilterCounter = minMaxValueList.Count + valueList.Count; //Count the number of filter objects that are in the list         
                    int currentIndexNumOfDurationFilters = 0; //Save index current number of duration filter object being processed

                    // Same bracket pattern as AddFilterQuery, but values are written as Duration =
                    // v terms, and bounds and values use TicksTelroLor. Example: one range and one
                    // value give " AND (Duration BETWEEN a AND b OR Duration = c)".
                    if (eventFilterCounter > 0)
                    {
                        filterGroupStrBulder.Append(" AND (");
                    }

                    foreach (var minMax in minMaxValueList)
                    {
                        filterGroupStrBulder.Append("Duration BETWEEN " +
                                                    minMax.MinValue.TicksTelroLor.ToString() + " AND " +
                                                    minMax.MaxValue.TicksTelroLor.ToString());
                        currentIndexNumOfDurationFilters++;
                        if (currentIndexNumOfDurationFilters < eventFilterCounter)
                        {
                            filterGroupStrBulder.Append(" OR ");
                        }
                        else
                        {
                            filterGroupStrBulder.Append(")");
                        }
                    }

                    foreach (var value in valueList)
                    {
                        filterGroupStrBulder.Append("Duration = " + value.TicksTelroLor.ToString());
                        currentIndexNumOfDurationFilters++;
                        if (currentIndexNumOfDurationFilters < eventFilterCounter)
                        {
                            filterGroupStrBulder.Append(" OR ");
                        }
                        else
                        {
                            filterGroupStrBulder.Append(")");
                        }
                    }
                }

                ConfigIDFilter configIDFilter = fg.GetFilter(FilterTypeEnum.CONFIG_ID) as ConfigIDFilter;
                if (configIDFilter != null)
                {
                    var minMaxValueList = configIDFilter.MinMaxValueList;
                    var valueList = configIDFilter.ValueList;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    AddFilterQuery<int>(filterGroupStrBulder, "Event_Configuration_ID", minMaxValueList, valueList,
                                        filterValuesCounter);
                }

                PhasesFilter phaseFilter = fg.GetFilter(FilterTypeEnum.PHASES) as PhasesFilter;
                if (phaseFilter != null)
                {
                    // Phases must match the stored byte exactly; there is no range or set form.
                    byte bytePhase = phaseFilter.Phases.BytePhases;
                    filterGroupStrBulder.Append(" AND Phases = " + bytePhase.ToString());
                }
                
                UserTagFilter userTagFilter = fg.GetFilter(FilterTypeEnum.USER_TAG) as UserTagFilter;
                if (userTagFilter != null)
                {
                    var minMaxValueList = userTagFilter.MinMaxValueList;
                    var valueList = userTagFilter.ValueList;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count; 

                    AddFilterQuery<byte>(filterGroupStrBulder, "UserTag", minMaxValueList, valueList, filterValuesCounter);
                }

                FeederFilter feederFilter = fg.GetFilter(FilterTypeEnum.Feeder) as FeederFilter;
                if (feederFilter != null)
                {
                    var minMaxValueList = feederFilter.FeedersMinMaxRanges;
                    var valueList = feederFilter.FeedersSet;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    // Feeder and network filters test all three per-phase columns; see
                    // AddFeederOrNetworkFilter.
                    string feederAName = "Feeder_a";
                    string feederBName = "Feeder_b";
                    string feederCName = "Feeder_c";

                    AddFeederOrNetworkFilter(filterGroupStrBulder, minMaxValueList, valueList, feederAName, feederBName, feederCName, filterValuesCounter);
                }

                NetworkFilter netwokrFilter = fg.GetFilter(FilterTypeEnum.Network) as NetworkFilter;
                if (netwokrFilter != null)
                {
                    var minMaxValueList = netwokrFilter.NetworkMinMaxRanges;
                    var valueList = netwokrFilter.NetworkSet;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    string feederAName = "Network_a";
                    string feederBName = "Network_b";
                    string feederCName = "Network_c";

                    AddFeederOrNetworkFilter(filterGroupStrBulder, minMaxValueList, valueList, feederAName, feederBName, feederCName, filterValuesCounter);
                }

                // Filters shared with system events are appended last, inside the same group.
                AddCommonFiltersQuery(filterGroupStrBulder, fg);

                if (filterGroupStrBulder.Length > 0)
                {
                    // Every appender starts its text with " AND ", so replacing the first five
                    // characters with "(" opens the group, and ") OR " closes it and links it to
                    // the next group.
                    filterGroupStrBulder.Replace(" AND ", "(", 0, 5);
                    filterGroupStrBulder.Append(") OR ");
                    PQEventFilterQuery.Append(filterGroupStrBulder);
                }
            }

            if (PQEventFilterQuery.Length > 0)
            {
                // The trailing " OR " of the last group, its final four characters, becomes the
                // closing bracket for the outer " AND (" added here.
                PQEventFilterQuery.Insert(0, " AND (");
                PQEventFilterQuery.Replace(" OR ", ")", PQEventFilterQuery.Length - 4, 4);
            }

            return PQEventFilterQuery;
        }

        /// <summary>
        /// Same grouping as BuildPQFiltersQuery, using only the common filters. Groups that
        /// contribute nothing are skipped rather than adding an empty bracket.
        /// </summary>
        protected StringBuilder BuildSystemFiltersQuery(FiltersGroupContainer eventFilterContainer)
        {
            StringBuilder systemFilterQuery = new StringBuilder();

            foreach (var fg in eventFilterContainer.FilterGroups)
            {
                StringBuilder filterGroupStrBulder = new StringBuilder();
                AddCommonFiltersQuery(filterGroupStrBulder, fg);

                if (filterGroupStrBulder.Length > 0)
                {
                    filterGroupStrBulder.Replace(" AND ", "(", 0, 5);
                    filterGroupStrBulder.Append(") OR ");
                    systemFilterQuery.Append(filterGroupStrBulder);
                }

            }


            if (systemFilterQuery.Length > 0)
            {
                systemFilterQuery.Insert(0, " AND (");
                systemFilterQuery.Replace(" OR ", ")", systemFilterQuery.Length - 4, 4);
            }
            return systemFilterQuery;
        }

        /// <summary>
        /// Appends the filters that PQ and system events share: class, severity, system index,
        /// device index, status and originator. Each one adds " AND (...)" or nothing.
        /// </summary>
        protected void AddCommonFiltersQuery(StringBuilder filterQuery, FiltersGroup filterGroup)
        {
            ClassFilter classFilter = filterGroup.GetFilter(FilterTypeEnum.CLASS) as ClassFilter;
            if (classFilter != null)
            {
                var minMaxValueList = classFilter.MinMaxValueList;
                var valueList = classFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<UInt16>(filterQuery, "Class", minMaxValueList, valueList, filterValuesCounter);
            }

            SeverityFilter severityFilter = filterGroup.GetFilter(FilterTypeEnum.SEVERITY) as SeverityFilter;
            if (severityFilter != null)
            {
                var minMaxValueList = severityFilter.MinMaxValueList;
                var valueList = severityFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<byte>(filterQuery, "Severity", minMaxValueList, valueList, filterValuesCounter);
            }

            SystemIndexFilter sysIndexFilter = filterGroup.GetFilter(FilterTypeEnum.SYSTEM_INDEX) as SystemIndexFilter;
            if (sysIndexFilter != null)
            {
                var minMaxValueList = sysIndexFilter.MinMaxValueList;
                var valueList = sysIndexFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<long>(filterQuery, "Ev_Events.ID", minMaxValueList, valueList, filterValuesCounter);
            }

            DeviceIndexFilter deviceIndexFilter = filterGroup.GetFilter(FilterTypeEnum.DEVICE_INDEX) as DeviceIndexFilter;
            if (deviceIndexFilter != null)
            {
                var minMaxValueList = deviceIndexFilter.MinMaxValueList;
                var valueList = deviceIndexFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<long>(filterQuery, "Ev_Events.DeviceID", minMaxValueList, valueList, filterValuesCounter);
            }

            EventStatusFilter eventStatusFilter = filterGroup.GetFilter(FilterTypeEnum.EVENT_STATUS) as EventStatusFilter;
            if (eventStatusFilter != null)
            {
                var minMaxValueList = eventStatusFilter.MinMaxValueList;
                var valueList = eventStatusFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                AddFilterQuery<byte>(filterQuery, "EventStatus", minMaxValueList, valueList, filterValuesCounter);
            }

            GeneratedByFilter generatedByFilter = filterGroup.GetFilter(FilterTypeEnum.GENERATED_BY) as GeneratedByFilter;
            if (generatedByFilter != null)
            {
                var valueList = generatedByFilter.ValueList;
                var filterValuesCounter = valueList.Count;
                var valueAppendedCounter = 0;

                // Originator values become quoted string literals with single quotes doubled, and
                // a null value becomes an empty literal. Example: "op" and "O'Neil" give " AND
                // (GeneratedBy IN ('op','O''Neil'))". Ranges do not apply to this filter.
                if (filterValuesCounter > 0)
                {
                    filterQuery.Append(" AND (");
                    filterQuery.Append("GeneratedBy IN ('");

                    foreach (var value in valueList)
                    {
                        filterQuery.Append(value == null ? null : value.Replace("'", "''"));
                        valueAppendedCounter++;

                        if (valueAppendedCounter < filterValuesCounter)
                        {
                            filterQuery.Append("','");
                        }
                        else
                        {
                            filterQuery.Append("'))");
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// Appends " AND (name BETWEEN lo AND hi OR ... OR name IN (v1,v2))" for one filter.
        /// filterValuesCounter must equal minMaxValueList.Count + valueList.Count, because the
        /// closing brackets are written when the running index reaches it; with 0, nothing is
        /// appended. Example: the range 1–5 and the values 7 and 9 give " AND (X BETWEEN 1 AND 5 OR
        /// X IN (7,9))". Numbers use the invariant culture, so 0.5 is written with a dot in any
        /// locale.
        /// </summary>
        protected void AddFilterQuery<T>(StringBuilder filterQuery, string filterName, 
                                         List<MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            int currentIndexOfValuesInFilter = 0;
            if (filterValuesCounter > 0)
            {
                filterQuery.Append(" AND (");
            }

            foreach (var minMax in minMaxValueList)
            {
                filterQuery.Append(filterName + " BETWEEN " + Convert.ToString(minMax.MinValue, CultureInfo.InvariantCulture) + " AND " + Convert.ToString(minMax.MaxValue, CultureInfo.InvariantCulture));
                currentIndexOfValuesInFilter++;
                if (currentIndexOfValuesInFilter < filterValuesCounter)
                {
                    filterQuery.Append(" OR ");
                }
                else
                {
                    filterQuery.Append(")");
                }
            }

            // Opens the IN list only when values remain after the ranges; with ranges only, the
            // last range already closed the bracket.
            if (currentIndexOfValuesInFilter < filterValuesCounter)
            {
                filterQuery.Append(filterName + " IN (");
            }

            foreach (var value in valueList)
            {
                filterQuery.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                currentIndexOfValuesInFilter++;
                if (currentIndexOfValuesInFilter < filterValuesCounter)
                {
                    filterQuery.Append(",");
                }
                else
                {
                    filterQuery.Append("))");
                }
            }
        }

        /// <summary>
        /// Like AddFilterQuery, but each range and the value set are tested against all three phase
        /// columns, and a match in any one passes. Example: the range 1–2 and the value 5 on the
        /// Feeder columns give " AND (Feeder_a BETWEEN 1 AND 2 OR Feeder_b BETWEEN 1 AND 2 OR
        /// Feeder_c BETWEEN 1 AND 2 OR Feeder_a IN (5) OR Feeder_b IN (5) OR Feeder_c IN (5))".
        /// Bounds and values use their default ToString, not the invariant culture.
        /// </summary>
        protected void AddFeederOrNetworkFilter<T>(StringBuilder filterQuery,
                                         List<MinMaxPair<T>> minMaxValueList, HashSet<T> valueList,
                                         string filterAName, string filterBName, string filterCName, int filterValuesCounter)
        {
            int currentIndexOfValuesInFilter = 0;
            if (filterValuesCounter > 0)
            {
                filterQuery.Append(" AND (");
            }

            foreach (var minMax in minMaxValueList)
            {
                filterQuery.Append(filterAName + " BETWEEN " + minMax.MinValue + " AND " + minMax.MaxValue);
                filterQuery.Append(" OR ");
                filterQuery.Append(filterBName + " BETWEEN " + minMax.MinValue + " AND " + minMax.MaxValue);
                filterQuery.Append(" OR ");
                filterQuery.Append(filterCName + " BETWEEN " + minMax.MinValue + " AND " + minMax.MaxValue);

                currentIndexOfValuesInFilter++;
                if (currentIndexOfValuesInFilter < filterValuesCounter)
                {
                    filterQuery.Append(" OR ");
                }
                else
                {
                    filterQuery.Append(")");
                }
            }

            // The three IN builders exist only when values remain. They stay null when there are
            // only ranges, which is why the final append checks feederA.
            StringBuilder feederA = null,feederB = null,feederC = null;
            if (currentIndexOfValuesInFilter < filterValuesCounter)
            {
                feederA = new StringBuilder();
                feederB = new StringBuilder();
                feederC = new StringBuilder();

                feederA.Append(filterAName + " IN (");
                feederB.Append(filterBName + " IN (");
                feederC.Append(filterCName + " IN (");
            }

            foreach (var value in valueList)
            {
                feederA.Append(value);
                feederB.Append(value);
                feederC.Append(value);

                currentIndexOfValuesInFilter++;
                if (currentIndexOfValuesInFilter < filterValuesCounter)
                {
                    feederA.Append(",");
                    feederB.Append(",");
                    feederC.Append(",");
                }
                else
                {
                    feederA.Append(")");
                    feederB.Append(")");
                    feederC.Append(")");
                }
            }


            if (feederA != null)
            {
                // The last value has already closed each IN list, so this ")" closes the filter's
                // opening bracket.
                filterQuery.Append(feederA + " OR " + feederB + " OR " + feederC + ")");
            }

        }

        /// <summary>
        /// Writes the same terms to two builders at once, one for the PQ query and one for the
        /// system query. Values become name = v terms joined by OR, with the same counter rule as
        /// AddFilterQuery.
        /// </summary>
        protected void AddPQAndSystemFilterQuery<T>(StringBuilder PQFilterQuery, StringBuilder systemFilterQuery, string filterName,
                                         List<MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            int currentIndexOfValuesInFilter = 0;
            if (filterValuesCounter > 0)
            {
                PQFilterQuery.Append(" AND (");
                systemFilterQuery.Append(" AND (");
            }

            foreach (var minMax in minMaxValueList)
            {
                PQFilterQuery.Append(filterName + " BETWEEN " + minMax.MinValue + " AND " + minMax.MaxValue);
                systemFilterQuery.Append(filterName + " BETWEEN " + minMax.MinValue + " AND " + minMax.MaxValue);
                currentIndexOfValuesInFilter++;
                if (currentIndexOfValuesInFilter < filterValuesCounter)
                {
                    PQFilterQuery.Append(" OR ");
                    systemFilterQuery.Append(" OR ");
                }
                else
                {
                    PQFilterQuery.Append(")");
                    systemFilterQuery.Append(")");
                }
            }

            foreach (var value in valueList)
            {
                PQFilterQuery.Append(filterName + " = " + value);
                systemFilterQuery.Append(filterName + " = " + value);
                currentIndexOfValuesInFilter++;
                if (currentIndexOfValuesInFilter < filterValuesCounter)
                {
                    PQFilterQuery.Append(" OR ");
                    systemFilterQuery.Append(" OR ");
                }
                else
                {
                    PQFilterQuery.Append(")");
                    systemFilterQuery.Append(")");
                }
            }
        }
        #endregion
        #endregion

        #region Components

        /// <summary>
        /// Stores a component row with its connection string passed through
        /// Encryption.EncryptWithTripleDES; the readers below reverse it with DecryptWithTripleDES.
        /// A failure is rethrown as a plain Exception that keeps only the original message text.
        /// </summary>
        public virtual void AddLocalComponent(Guid compGuid, DataBaseType dbType, string connectionString)
        {

            string sqlCmd = "INSERT INTO Local_Components (GUID, DBType, ConnectionString) VALUES (@id, @dbType,@connectionString);";

            string encryptedConnectionString = Encryption.EncryptWithTripleDES(connectionString);

            ScriptQuery query = new ScriptQuery(sqlCmd);
            query.AddParameter("id", compGuid.ToString());
            query.AddParameter("dbType", dbType.ToString());
            query.AddParameter("connectionString", encryptedConnectionString);

            try
            {
                using (DataAgent agent = GetDataAgent())
                {
                    agent.ExecuteNonQuery(query);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Faild to insert the local component. exception : " + ex.Message);
            }
        }

        public virtual void UpdateLocalComponent(Guid compGuid, DataBaseType dbType, string connectionString)
        {
            string sqlCmd = "UPDATE Local_Components SET DBType = @dbType," +
                            "ConnectionString = @connectionString WHERE GUID = @id";

            string encryptedConnectionString = Encryption.EncryptWithTripleDES(connectionString);

            ScriptQuery query = new ScriptQuery(sqlCmd);
            query.AddParameter("id", compGuid.ToString());
            query.AddParameter("dbType", dbType.ToString());
            query.AddParameter("connectionString", encryptedConnectionString);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Both outputs stay null when no row matches, and if several rows match, the last one read
        /// wins. A stored value that fails to decrypt is returned as stored.
        /// </summary>
        public virtual void GetComponentConnectionStrAndDBType(Guid compGuid, out string connectionStr, out string dbType)
        {
            connectionStr = null;
            dbType = null;

            SelectQuery query = new SelectQuery("SELECT DBType, ConnectionString FROM " +
                                                "Local_Components WHERE GUID = @compGuid;".ToString());
            query.AddParameter("compGuid", compGuid.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        dbType = reader.GetString(0);
                        string encConnStr = reader.GetString(1);
                        try
                        {
                            connectionStr = Encryption.DecryptWithTripleDES(encConnStr);
                        }
                        catch 
                        {
                            connectionStr = encConnStr;
                        }
                        
                    }
                }
            }
        }


        /// <summary>
        /// Returns one tuple per stored component in the list; GUIDs with no row are simply absent.
        /// An unparseable DBType leaves the enum's default value, and a connection string that
        /// fails to decrypt is kept as stored.
        /// </summary>
        public virtual List<Tuple<Guid, string, DataBaseType>> GetComponentConnectionStrAndDBType(List<Guid> compGuidList)
        {
            List<Tuple<Guid, string, DataBaseType>> resultList = new List<Tuple<Guid, string, DataBaseType>>();

            if (compGuidList.Count == 0)
                return resultList;
            
            StringBuilder inStr = new StringBuilder();
            foreach (var guid in compGuidList)
            {
                // Guid text holds only hex digits and dashes, so it is quoted straight into the IN
                // list, and the trailing comma is removed next. Example: two GUIDs give 'g1','g2'.
                inStr.Append("'").Append(guid).Append("',");
            }

            var innerCompGuidListString = inStr.Remove(inStr.Length - 1, 1).ToString();

            SelectQuery query = new SelectQuery(("SELECT GUID, DBType, ConnectionString FROM " +
                                                "Local_Components WHERE GUID IN (" + innerCompGuidListString + ");").ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        var guidAsStr = reader.GetString(0);
                        var dbTypeAsStr = reader.GetString(1);
                        var encConnStr = reader.GetString(2);
                        
                        string connectionStr = encConnStr;

                        try
                        {
                            connectionStr = Encryption.DecryptWithTripleDES(encConnStr);
                        }
                        catch (Exception)
                        {
                            
                        }
                        

                        // new Guid throws on malformed GUID text, which ends the whole read.
                        Guid compGuid = new Guid(guidAsStr);
                        DataBaseType dbType;
                        Enum.TryParse(dbTypeAsStr, out dbType);

                        var resultTuple = new Tuple<Guid, string, DataBaseType>(compGuid,connectionStr, dbType);

                        resultList.Add(resultTuple);
                        
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Reads every component row by column position: GUID, DBType, ConnectionString. Unlike the
        /// overloads above, decryption failures are not caught here, so one row that cannot be
        /// decrypted ends the whole read.
        /// </summary>
        public virtual List<Tuple<Guid, string, DataBaseType>> GetPhysicalAndVirtualComponents()
        {
            List<Tuple<Guid, string, DataBaseType>> resultList = new List<Tuple<Guid, string, DataBaseType>>();

            SelectQuery query = new SelectQuery(("SELECT * FROM Local_Components".ToString()));

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        var guidAsStr = reader.GetString(0);
                        var dbTypeAsStr = reader.GetString(1);
                        var connStr = Encryption.DecryptWithTripleDES(reader.GetString(2));
                        Guid compGuid = new Guid(guidAsStr);
                        DataBaseType dbType;
                        Enum.TryParse(dbTypeAsStr, out dbType);

                        var resultTuple = new Tuple<Guid, string, DataBaseType>(compGuid, connStr, dbType);

                        resultList.Add(resultTuple);
                    }
                }
            }

            return resultList;
        }

        public virtual void DeleteComponent(Guid compGuid)
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM Local_Components " +
                                                    "WHERE GUID = @compGuid;");

            query.AddParameter("compGuid", compGuid.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Removes every Tags row for this name and type.
        /// </summary>
        public virtual void RemoveTagConfiguration(ConfigurationParameterBase configuration)
        {
            string confName = configuration.ToString();
            string confType = configuration.ParameterType.ToString();

            ScriptQuery query = new ScriptQuery("DELETE FROM Tags " +
                                      "WHERE ConfigurationName = @confName" +
                                      " AND ConfigurationType = @confType;".ToString());
            query.AddParameter("confName", confName);
            query.AddParameter("confType", confType);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Tag rows are returned as a set, so duplicate rows collapse under the parameter type's
        /// equality. An unknown type name raises NotSupportedException.
        /// </summary>
        public virtual HashSet<ConfigurationParameterBase> GetTagConfiguration()
        {
            HashSet<ConfigurationParameterBase> tagList = new HashSet<ConfigurationParameterBase>();

            SelectQuery query = new SelectQuery("SELECT ConfigurationName, ConfigurationType FROM Tags");

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        try
                        {
                            string confName = reader.GetString(0);
                            string confType = reader.GetString(1);

                            FENROBEXType confTypeEnum;
                            if (!Enum.TryParse(confType, out confTypeEnum))
                            {
                                throw new NotSupportedException("Not Supported Type : " + confTypeEnum);
                            }

                            ConfigurationParameterBase tagParam = ConfigurationParametersUtils.GetConfigurationBase(confTypeEnum, confName);
                            tagList.Add(tagParam);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
            }

            return tagList;
        }
        #endregion

        #region RemoteServers

        /// <summary>
        /// Stores the password exactly as passed. Failures are rethrown as a plain Exception that
        /// keeps only the original message.
        /// </summary>
        public virtual void AddRemoteServer(Guid guid, string URI, string userName, string password)
        {
            ScriptQuery query = new ScriptQuery("INSERT INTO Remote_Servers (GUID, URI, UserName, Password) " +
                            "VALUES (@guid, @URI, @userName, @password)");
            query.AddParameter("guid", guid.ToString());
            query.AddParameter("URI", URI);
            query.AddParameter("userName", userName);
            query.AddParameter("password", password);
            
            try
            {
                using (DataAgent agent = GetDataAgent())
                {
                    agent.ExecuteNonQuery(query);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to insert the remote server. exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces the address and credentials of a stored remote server; stored as passed, as in
        /// AddRemoteServer.
        /// </summary>
        public virtual void UpdateRemoteServer(Guid guid, string URI, string userName, string password)
        {
            ScriptQuery query = new ScriptQuery("UPDATE Remote_Servers SET URI = @URI, UserName = @userName, Password = @password " +
                            "WHERE GUID = @guid");
            query.AddParameter("guid", guid.ToString());
            query.AddParameter("URI", URI);
            query.AddParameter("userName", userName);
            query.AddParameter("password", password);

            try
            {
                using (DataAgent agent = GetDataAgent())
                {
                    agent.ExecuteNonQuery(query);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to update the remote server. exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds one DELETE per GUID, with the GUID text quoted into each statement, and sends
        /// them as a single list. Count() walks the sequence once before the loop walks it again.
        /// </summary>
        public virtual void DeleteRemoteServers(IEnumerable<Guid> remoteServerList)
        {
            if (remoteServerList.Count() == 0)
            {
                return;
            }

            string initialStr = @" DELETE FROM Remote_Servers WHERE GUID = ";

            List<ScriptQuery> queries = new List<ScriptQuery>();
            foreach (var guid in remoteServerList)
            {
                ScriptQuery query = new ScriptQuery(initialStr + @"'" + guid.ToString() + "';");
                queries.Add(query);
            }

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(queries);
            }
        }

        /// <summary>
        /// Connectivity probe that opens and disposes an agent; any exception reaches the caller
        /// unchanged.
        /// </summary>
        public virtual void TryToOpenConnection()
        {
            try
            {
                using (DataAgent agent = GetDataAgent())
                {
                    agent.OpenConnection();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads rows by column position: GUID, URI, UserName, Password.
        /// </summary>
        public virtual List<Tuple<Guid, string, string, string>> GetRemoteServers()
        {
            List<Tuple<Guid, string, string, string>> resultList = new List<Tuple<Guid, string, string, string>>();

            SelectQuery query = new SelectQuery(("SELECT * FROM Remote_Servers".ToString()));

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        var guidAsStr = reader.GetString(0);
                        var URI = reader.GetString(1);
                        var userName = reader.GetString(2);
                        var password = reader.GetString(3);

                        Guid compGuid = new Guid(guidAsStr);
                        var resultTuple = new Tuple<Guid, string, string, string>(compGuid, URI, userName, password);
                        resultList.Add(resultTuple);
                    }
                }
            }

            return resultList;
        }

        #endregion

        #region Users/Groups
        #region users

        /// <summary>
        /// Returns null for an unknown ID. Columns are read by position: ID, user name, password,
        /// salt, permissions, mail, priority. A NULL mail becomes empty and a NULL priority becomes
        /// 10, and groups are loaded only after the reader is closed.
        /// </summary>
        public virtual User GetUser(Guid userID, bool isUserPermissionsNeeded, bool isUserGroupsNeeded, bool isGroupPermissionsNeeded)
        {
            User user = null;

            SelectQuery query = new SelectQuery("SELECT * FROM Security_Users WHERE ID = @userID;".ToString());
            query.AddParameter("userID", userID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    // Only the first matching row is used.
                    if (reader.HasRows && reader.Read())
                    {
                        string id = reader.GetString(0);
                        string unicodeUsername = reader.GetString(1);
                        string encryptedPassword = reader.GetString(2);
                        string saltString = reader.GetString(3);
                        string permissions = reader.GetString(4);
                        string mail = string.Empty;
                        if (!reader.IsDBNull(5))
                        {
                            mail = reader.GetString(5);
                        }
                        int priority = 10;
                        if (!reader.IsDBNull(6))
                        {
                            priority = reader.GetInt32(6);
                        }

                        user = new User();
                        user.Mail = mail;
                        user.ID = Guid.Parse(id);
                        user.Priority = priority;
                        user.Credentials = new Credentials(unicodeUsername,
                                                                        encryptedPassword,
                                                                        saltString);
                        // Without the flag, Permissions is not set here.
                        if (isUserPermissionsNeeded)
                        {
                            user.Permissions = new Permission(permissions);
                        }
                    }
                }
            }

            if (isUserGroupsNeeded && user != null)
            {
                user.Groups = GetUserGroups(user.ID, isGroupPermissionsNeeded);
            }
            
            return user;
        }

        /// <summary>
        /// Uses the same row mapping as GetUser for every user. Groups, when requested, are always
        /// loaded without their permissions, through one GetUserGroups call per user.
        /// </summary>
        public virtual List<User> GetUsers(bool isUserPermissionsNeeded, bool isUserGroupsNeeded)
        {
            List<User> users = new List<User>();

            SelectQuery query = new SelectQuery(("SELECT * FROM Security_Users".ToString()));

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string id = reader.GetString(0);
                        string unicodeUsername = reader.GetString(1);
                        string encryptedPassword = reader.GetString(2);
                        string saltString = reader.GetString(3);
                        string permissions = reader.GetString(4);
                        string mail = string.Empty;
                        if (!reader.IsDBNull(5))
                        {
                            mail = reader.GetString(5);
                        }

                        int priority = 10;
                        if (!reader.IsDBNull(6))
                        {
                            priority = reader.GetInt32(6);
                        }

                        User user = new User();
                        user.Mail = mail;
                        user.ID = new Guid(id);
                        user.Credentials = new Credentials(unicodeUsername,
                                                                        encryptedPassword,
                                                                        saltString);
                        user.Priority = priority;

                        if (isUserPermissionsNeeded)
                        {
                            user.Permissions = new Permission(permissions);
                        }

                        users.Add(user);
                    }
                }
            }

            if (isUserGroupsNeeded)
            {
                foreach (User user in users)
                {
                    user.Groups = GetUserGroups(user.ID, false);
                }
            }

            return users;
        }

        /// <summary>
        /// Membership rows are deleted before the user row, in two separate calls.
        /// </summary>
        public virtual void DeleteUser(Guid userID)
        {
            DeleteUsersGroupsByUserID(userID);
            ScriptQuery query = new ScriptQuery("DELETE FROM Security_Users " +
                                      "WHERE ID = @userID;");
            query.AddParameter("userID", userID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        #endregion
        #region Groups

        /// <summary>
        /// Returns null for an unknown ID. Permissions stays null unless requested, and the
        /// priority defaults to 10. Users are loaded after the reader closes, without their
        /// permissions or groups.
        /// </summary>
        public virtual Group GetGroup(Guid groupID, bool isGroupPermissionsNeeded, bool isGroupUsersNeeded)
        {
            Group group = null;

            SelectQuery query = new SelectQuery("SELECT * FROM Security_Groups WHERE ID = @groupID;");
            query.AddParameter("groupID", groupID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        string id = reader.GetString(0);
                        string name = reader.GetString(1);
                        string permissions = reader.GetString(2);
                        int priority = 10;
                        if (!reader.IsDBNull(3))
                        {
                            priority = reader.GetInt32(3);
                        }

                        Permission grpPermissions = null;
                        if (isGroupPermissionsNeeded)
                        {
                            grpPermissions = new Permission(permissions);
                        }

                        group = new Group();
                        group.ID = Guid.Parse(id);
                        group.Name = name;
                        group.Permissions = grpPermissions;
                        group.Priority = priority;
                    }
                }
            }

            if (isGroupUsersNeeded && group != null)
            {
                group.Users = GetGroupUsers(group.ID);
            }

            return group;
        }

        /// <summary>
        /// Uses the same row mapping as GetGroup for all groups. Users, when requested, come from
        /// one GetGroupUsers call per group.
        /// </summary>
        public virtual List<Group> GetGroups(bool isGroupPermissionsNeeded, bool isGroupUsersNeeded)
        {
            List<Group> groups = new List<Group>();

            SelectQuery query = new SelectQuery(("SELECT * FROM Security_Groups".ToString()));

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string id = reader.GetString(0);
                        string name = reader.GetString(1);
                        string permissions = reader.GetString(2);
                        int priority = 10;
                        if (!reader.IsDBNull(3))
                        {
                            priority = reader.GetInt32(3);
                        }

                        Group and = new Group();
                        and.ID = new Guid(id);
                        and.Name = name;
                        and.Priority = priority;
                        if (isGroupPermissionsNeeded)
                        {
                            and.Permissions = new Permission(permissions);
                        }

                        groups.Add(and);
                    }
                }
            }

            if (isGroupUsersNeeded)
            {
                foreach (Group group in groups)
                {
                    group.Users = GetGroupUsers(group.ID);
                }
            }

            return groups;
        }

        /// <summary>
        /// Removes the memberships first, then the group, in the same order as DeleteUser.
        /// </summary>
        public virtual void DeleteGroup(Guid groupID)
        {
            DeleteUsersGroupsByGroupID(groupID);
            ScriptQuery query = new ScriptQuery("DELETE FROM Security_Groups " +
                                      "WHERE ID = @groupID;");
            query.AddParameter("groupID", groupID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }
        #endregion
        #region User-Groups

        /// <summary>
        /// Collects the group IDs first and loads each group only after the reader is closed,
        /// because every GetGroup call opens its own agent. IDs that have no group row are skipped.
        /// </summary>
        public virtual List<Group> GetUserGroups(Guid userID, bool isGroupPermissionsNeeded)
        {
            List<Guid> userGroupsIDs = new List<Guid>();
            List<Group> userGroups = new List<Group>();
            Group grp = null;

            SelectQuery query = new SelectQuery("SELECT GroupID FROM Security_UsersGroups WHERE UserID = @userID;".ToString());
            query.AddParameter("userID", userID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Guid.Parse throws on malformed ID text, which ends the call.
                            Guid grpID = Guid.Parse(reader.GetString(0));
                            userGroupsIDs.Add(grpID);
                        }
                    }
                }
            }

            foreach (Guid grpID in userGroupsIDs)
            {
                grp = GetGroup(grpID, isGroupPermissionsNeeded, false);
                if (grp != null)
                {
                    userGroups.Add(grp);
                }
            }

            return userGroups;
        }

        /// <summary>
        /// Same two-phase pattern as GetUserGroups; each member is loaded without permissions or
        /// groups.
        /// </summary>
        public virtual List<User> GetGroupUsers(Guid groupID)
        {
            List<Guid> groupUsersIDs = new List<Guid>();
            List<User> groupUsers = new List<User>();
            User user = null;

            SelectQuery query = new SelectQuery("SELECT UserID FROM Security_UsersGroups WHERE GroupID = @groupID;".ToString());
            query.AddParameter("groupID", groupID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            Guid userID = Guid.Parse(reader.GetString(0));
                            groupUsersIDs.Add(userID);
                        }
                    }
                }
            }

            foreach (Guid userID in groupUsersIDs)
            {
                user = GetUser(userID, false, false, false);
                if (user != null)
                {
                    groupUsers.Add(user);
                }
            }

            return groupUsers;
        }

        public virtual void DeleteUsersGroupsByUserID(Guid userID)
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM Security_UsersGroups " +
                                      "WHERE UserID = @userID;");
            query.AddParameter("userID", userID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        public virtual void DeleteUsersGroupsByGroupID(Guid groupID)
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM Security_UsersGroups " +
                                      "WHERE GroupID = @groupID;");
            query.AddParameter("groupID", groupID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }
        #endregion
        #endregion

        #region TOU
        /// <summary>
        /// Updates an existing row only; a new ID needs InsertOrUpdateTOU.
        /// </summary>
        public virtual void UpdateTOU(string guid, string touInfoStr)
        {
            ScriptQuery query = new ScriptQuery("UPDATE TOU SET TOUInfo = @tou " +
                                                    "WHERE ID = @id;");
            query.AddParameter("id", guid);
            query.AddParameter("tou", touInfoStr);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Returns null when the ID has no row.
        /// </summary>
        public virtual string GetTOU(string guid)
        {
            string result = null;

            ScriptQuery query = new ScriptQuery("SELECT TOUInfo FROM TOU WHERE ID = @id;");
            query.AddParameter("id", guid);

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        result = reader.GetString(0);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Dictionary.Add throws if two rows share an ID.
        /// </summary>
        public virtual Dictionary<string, string> GetAllTOU()
        {
            Dictionary<string, string> tous = new Dictionary<string, string>();

            ScriptQuery query = new ScriptQuery("SELECT ID,TOUInfo FROM TOU;");

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string id = reader.GetString(0);
                        string tou = reader.GetString(1);
                        tous.Add(id, tou);
                    }
                }
            }

            return tous;
        }

        public virtual void DeleteTOU(string guid)
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM TOU " +
                                  "WHERE ID = @id");
            query.AddParameter("id", guid);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }
        #endregion

        #region Tasks

        /// <summary>
        /// The INSERT has no column list, so the values must follow the Tasks column order: ID,
        /// Name, Task_Code, Task_Version, Trigger_Type, Trigger_Conf, Components_Conf,
        /// RequiredNotifications, Task_Conf, Task_Type, Last_Status, Is_Inner_Task. GetAllTasks
        /// reads SELECT * in the same order. Selected components and required notifications are
        /// stored as XML text produced by TaskXMLUtility.
        /// </summary>
        public virtual void InsertTask(FENROBEXTask task)
        {
            string guidStr = task.ID.ToString();
            string taskName = task.Name;
            string taskCode = task.TaskCode;
            string taskVersion = task.TaskVersion.ToString();
            string triggerType = task.TriggerType.ToString();
            string triggerConf = task.TriggerConfiguration;
            string componentConf = TaskXMLUtility.WriteTaskComponentsAndTags(task.TaskComponentsAndTags, true);
            string requiredNotificationsXML = TaskXMLUtility.WriteTaskRequiredNotifications(task.TaskRequiredNotifications, true);
            string taskConfiguration = task.TaskConfiguration;
            string taskType = task.TaskType;
            string lastStatus = task.LastStatus.ToString();
            // The inner-task flag is stored as 1 or 0.
            byte isInnerTask = (byte)(task.IsInnerTask ? 1 : 0);
            ScriptQuery query = new ScriptQuery("INSERT INTO Tasks " +
                        "VALUES (@guidStr, @taskName, @taskCode, @taskVersion, @triggerType, @triggerConf,@componentConf,@requiredNotificationsXML,@taskConfiguration, @taskType, @lastStatus, @isInnerTask)");
            query.AddParameter("guidStr", guidStr);
            query.AddParameter("taskName", taskName);
            query.AddParameter("taskCode", taskCode);
            query.AddParameter("taskVersion", taskVersion);
            query.AddParameter("triggerType", triggerType);
            query.AddParameter("triggerConf", triggerConf);
            query.AddParameter("componentConf", componentConf);
            query.AddParameter("requiredNotificationsXML", requiredNotificationsXML);
            query.AddParameter("taskConfiguration", taskConfiguration);
            query.AddParameter("taskType", taskType);
            query.AddParameter("lastStatus", lastStatus);
            query.AddParameter("isInnerTask", (int)isInnerTask);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rewrites every column of the task row with this ID, using the same encodings as
        /// InsertTask.
        /// </summary>
        public virtual void UpdateTask(FENROBEXTask task)
        {
            string guidStr = task.ID.ToString();
            string taskName = task.Name;
            string taskCode = task.TaskCode;
            string taskVersion = task.TaskVersion.ToString();
            string triggerType = task.TriggerType.ToString();
            string triggerConf = task.TriggerConfiguration;
            string componentConf = TaskXMLUtility.WriteTaskComponentsAndTags(task.TaskComponentsAndTags, true);
            string requiredNotificationsXML = TaskXMLUtility.WriteTaskRequiredNotifications(task.TaskRequiredNotifications, true);
            string taskConfiguration = task.TaskConfiguration;
            string taskType = task.TaskType;
            string lastStatus = task.LastStatus.ToString();
            byte isInnerTask = (byte)(task.IsInnerTask ? 1 : 0);

            ScriptQuery query = new ScriptQuery("UPDATE Tasks SET Name = @taskName, Task_Code = @taskCode, " +
                "Task_Version = @taskVersion, Trigger_Type = @triggerType, Trigger_Conf = @triggerConf, "
                            + "Components_Conf = @componentConf, RequiredNotifications = @requiredNotificationsXML, Task_Conf = @taskConfiguration, " +
                "Task_Type = @taskType , Last_Status = @lastStatus, Is_Inner_Task = @isInnerTask " +
                "WHERE ID = @guidStr;");
            query.AddParameter("taskName", taskName);
            query.AddParameter("taskCode", taskCode);
            query.AddParameter("taskVersion", taskVersion);
            query.AddParameter("triggerType", triggerType);
            query.AddParameter("triggerConf", triggerConf);
            query.AddParameter("componentConf", componentConf);
            query.AddParameter("requiredNotificationsXML", requiredNotificationsXML);
            query.AddParameter("taskConfiguration", taskConfiguration);
            query.AddParameter("taskType", taskType);
            query.AddParameter("lastStatus", lastStatus);
            query.AddParameter("isInnerTask", (int)isInnerTask);
            query.AddParameter("guidStr", guidStr);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Rebuilds one task from its row, choosing the class by Trigger_Type. Returns null when no
        /// row exists or when the trigger type is not Event, Scheduled or Immediate.
        /// </summary>
        public virtual FENROBEXTask GetTask(string taskID)
        {
            string _taskID = taskID;
            string taskName, taskCode, taskVersion, triggerType, triggerConf, componentConf,
                requiredNotificationsXML,taskConfiguration, taskType, lastStatus;

            bool isInnerTask;

            FENROBEXTask task = null;

            string query = "SELECT Name,Task_Code, Task_Version,Trigger_Type,Trigger_Conf, Components_Conf, RequiredNotifications, Task_Conf, Task_Type, Last_Status, Is_Inner_Task FROM Tasks " +
                "WHERE ID = @taskID;";

            SelectQuery select = new SelectQuery(query);
            select.AddParameter("taskID", taskID);

            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader dr = agent.ExecuteReader(select))
                    {
                        while (dr.Read())
                        {
                            taskName = dr.GetString(0);
                            taskCode = dr.GetString(1);
                            taskVersion = dr.GetString(2);
                            triggerType = dr.GetString(3);
                            triggerConf = dr.GetString(4);
                            componentConf = dr.GetString(5);
                            requiredNotificationsXML = dr.GetString(6);
                            taskConfiguration = dr.GetString(7);
                            taskType = dr.GetString(8);
                            lastStatus = dr.GetString(9);

                            isInnerTask = dr.GetBoolean(10);

                            Guid id = new Guid(_taskID);
                            TaskTriggerType trigType;
                            // If the stored text does not parse, TryParse leaves the enum's
                            // default value, and the switch below handles that value.
                            Enum.TryParse(triggerType, out trigType);
                            TaskSelectedComponentsAndTags taskSelectedComponentsAndTags 
                                = TaskXMLUtility.ReadTaskComponentsAndTags(componentConf);
                            TaskRequiredNotifications taskRequiredNotifications 
                                = TaskXMLUtility.ReadTaskRequiredNotifications(requiredNotificationsXML);
                            
                            // Version parsing throws on malformed text, and the exception reaches
                            // the caller through the catch below.
                            Version TaskVer = new Version(taskVersion);

                            // create the correct query 
                            switch (trigType)
                            {
                                case TaskTriggerType.Event:
                                    task = new FENROBEXEventBaseTask(taskName, id, taskType, taskCode,
                                                                TaskVer, taskConfiguration, triggerConf,
                                                                taskSelectedComponentsAndTags, taskRequiredNotifications, isInnerTask);
                                    break;
                                case TaskTriggerType.Scheduled:
                                    task = new FENROBEXScheduledTask(taskName, id, taskType, taskCode, 
                                                                TaskVer, taskConfiguration, triggerConf, 
                                                                taskSelectedComponentsAndTags, taskRequiredNotifications, false, isInnerTask);
                                    break;
                                case TaskTriggerType.Immediate:
                                    task = new FENROBEXImmediateTask(taskName, id, taskType, taskCode,
                                                                TaskVer, taskConfiguration, triggerConf,
                                                                taskSelectedComponentsAndTags, taskRequiredNotifications, isInnerTask);
                                    break;
                                case TaskTriggerType.Undifined:
                                default:
                                    // Task Doesn't match return null and try again
                                    break;
                            }


                            TaskStatus taskStatus;
                            // An unparseable Last_Status leaves the default TaskStatus value.
                            Enum.TryParse(lastStatus, out taskStatus);
                            if (task != null)
                            {
                                task.LastStatus = taskStatus;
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
                    // The connection is closed here on both success and failure.
                    agent.CloseConnection();
                }
            }

            return task;
        }

        /// <summary>
        /// Lists every result of a task with its static parameters read from AdditionalData;
        /// attachments are not read here. An unknown Result name makes Enum.Parse throw.
        /// </summary>
        public virtual IEnumerable<FENROBEXTaskResult> GetTaskResult(string taskID)
        {
            string query =
                "SELECT ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AdditionalData FROM " +
                "Tasks_Results WHERE TaskID = @taskID;";


            List<FENROBEXTaskResult> resultList = new List<FENROBEXTaskResult>();

            TaskStatus result;
            long resultID, exeutionTime, executionEndTime;
            string strResult;
            FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer staticParameters;

            Guid id = new Guid(taskID);

            // Query to execute and sql Res
            SelectQuery q = new SelectQuery(query);
            q.AddParameter("taskID", taskID);

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(q))
                    {
                        while (reader.Read())
                        {
                            resultID = reader.GetInt64(0);
                            result = (TaskStatus)Enum.Parse(typeof(TaskStatus), reader.GetString(1));
                            string sComponentConf = reader.GetString(2);
                            exeutionTime = reader.GetInt64(3);
                            executionEndTime = reader.GetInt64(4);
                            strResult = reader.GetString(5);

                            TaskSelectedComponentsAndTags cmp = TaskXMLUtility.ReadTaskComponentsAndTags(sComponentConf);

                            // Column 6 is AdditionalData here, because this query selects no
                            // attachment column.
                            staticParameters = ReadResultParameters(reader, 6);

                            FENROBEXTaskResult res = new FENROBEXTaskResult(resultID,id, result, strResult, exeutionTime, executionEndTime, cmp, staticParameters);

                            resultList.Add(res);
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


                return resultList;
            }

        }

        /// <summary>
        /// Loads only the result with the greatest ResultID for the task. The LEFT JOIN yields one
        /// row per attachment, or one row with a NULL name when there is none; the result is built
        /// from the first row, and each row's attachment is added to it. Returns null when the task
        /// has no results.
        /// </summary>
        public virtual FENROBEXTaskResult GetLastTaskResult(string taskID)
        {
            string query =
                "SELECT A.ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AttachFullName,AdditionalData FROM " +
                "Tasks_Results A LEFT JOIN Tasks_Results_Attach B ON A.ResultID = B.ResultID WHERE A.ResultID = (SELECT MAX(ResultID) FROM Tasks_Results WHERE TaskID = @taskID) " +
                "AND TaskID = @taskID; ";

            FENROBEXTaskResult result = null;

            long resultID;
            TaskStatus taskResult;
            long exeutionTime, executionEndTime;
            string strResult;

            Guid id = new Guid(taskID);
            string strAttachFullName = string.Empty;
            
            // Query to execute and sql Res
            SelectQuery q = new SelectQuery(query);
            q.AddParameter("taskID", taskID);

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(q))
                    {
                        while (reader.Read())
                        {
                            resultID = reader.GetInt64(0);
                            taskResult = (TaskStatus)Enum.Parse(typeof(TaskStatus), reader.GetString(1));
                            string sComponentConf = reader.GetString(2);
                            exeutionTime = reader.GetInt64(3);
                            executionEndTime = reader.GetInt64(4);
                            strResult = reader.GetString(5);

                            if (!reader.IsDBNull(6))
                            {
                                strAttachFullName = reader.GetString(6);
                            }



                            TaskSelectedComponentsAndTags cmp = TaskXMLUtility.ReadTaskComponentsAndTags(sComponentConf);



                            FENROBEXResultAttachment fenrobexResultAttach = null;

                            if (!String.IsNullOrEmpty(strAttachFullName))
                            {
                                fenrobexResultAttach = new FENROBEXResultAttachment(strAttachFullName, null);
                            }

                            // Column 7 is AdditionalData in this query because AttachFullName
                            // takes column 6.
                            if (result == null)
                            {
                                // Only first must read this
                                FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer staticParameters = ReadResultParameters(reader, 7);

                                result = new FENROBEXTaskResult(resultID, id, taskResult, strResult, exeutionTime, executionEndTime, cmp, staticParameters);
                            }

                            if (fenrobexResultAttach != null)
                            {
                                result.AddAttachment(fenrobexResultAttach);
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
                    agent.CloseConnection();
                }


                return result;
            }
        }

        /// <summary>
        /// Returns the results whose run overlaps the window: started before endTime and ended
        /// after startTime. Example: the window 100–200 keeps a run from 150 to 250 and drops one
        /// from 200 to 300. Attachment rows are merged per ResultID through the dictionary, whose
        /// enumeration order is not specified.
        /// </summary>
        public virtual IEnumerable<FENROBEXTaskResult> GetTaskResultInTime(string taskID, long startTime, long endTime)
        {
            string query =
                "SELECT A.ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, "
                + "AttachFullName,AdditionalData " +
                "FROM Tasks_Results A LEFT OUTER JOIN Tasks_Results_Attach B ON " +
                "A.ResultID = B.ResultID WHERE " +
                "TaskID = @taskID AND " +
                "TaskStartTime < @endTime AND " +
                "TaskEndTime > @startTime;";

            Dictionary<long, FENROBEXTaskResult> resultList = new Dictionary<long, FENROBEXTaskResult>();

            long resultID;
            TaskStatus result;
            long exeutionTime, executionEndTime;
            string strResult;
            string strAttachFullName = string.Empty;

            Guid id = new Guid(taskID);


            // Query to execute and sql Res
            SelectQuery q = new SelectQuery(query);
            q.AddParameter("taskID", taskID);
            // Both bounds are bound as text rather than as numbers.
            q.AddParameter("startTime", startTime.ToString());
            q.AddParameter("endTime", endTime.ToString());

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(q))
                    {
                        while (reader.Read())
                        {
                            resultID = reader.GetInt64(0);
                            result = (TaskStatus)Enum.Parse(typeof(TaskStatus), reader.GetString(1));
                            string sComponentConf = reader.GetString(2);
                            exeutionTime = reader.GetInt64(3);
                            executionEndTime = reader.GetInt64(4);
                            strResult = reader.GetString(5);
                            // Reset for each row so that an attachment name from an earlier row is
                            // not reused.
                            strAttachFullName = string.Empty;
                            FENROBEXResultAttachment fenrobexResultAttach = null;

                            if (!reader.IsDBNull(6))
                            {
                                strAttachFullName = reader.GetString(6);
                            }

                            TaskSelectedComponentsAndTags cmp = TaskXMLUtility.ReadTaskComponentsAndTags(sComponentConf);


                            if (!String.IsNullOrEmpty(strAttachFullName))
                            {
                                fenrobexResultAttach = new FENROBEXResultAttachment(strAttachFullName, null);
                            }

                            FENROBEXTaskResult taskRes;
                            // TryGetValue decides whether this row starts a new result or only
                            // adds an attachment to a result already built.
                            if (!resultList.TryGetValue(resultID, out taskRes))
                            {
                                // Only first must read this
                                FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer staticParameters = ReadResultParameters(reader, 7);

                                taskRes = new FENROBEXTaskResult(resultID, id, result, strResult, exeutionTime, executionEndTime, cmp, staticParameters);
                                resultList.Add(resultID, taskRes);

                            }

                            if (fenrobexResultAttach != null)
                            {
                                taskRes.AddAttachment(fenrobexResultAttach);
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
                    agent.CloseConnection();
                }


                return resultList.Values;
            }
        }

        /// <summary>
        /// Loads one result with all its attachments. The query does not read TaskID, so the
        /// returned result carries Guid.Empty as its task ID. Returns null when no row exists.
        /// </summary>
        public virtual FENROBEXTaskResult GetTaskResultByID(long resultID)
        {
            string query =
                "SELECT A.ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, "
                + "AttachFullName,AdditionalData " +
                "FROM " +
                "Tasks_Results A LEFT JOIN Tasks_Results_Attach B ON " +
                "A.ResultID = B.ResultID WHERE " +
                "A.ResultID  = @resultID;";



            FENROBEXTaskResult result = null;

            TaskStatus taskResult;
            long exeutionTime, executionEndTime;
            string strResult;
            string strAttachFullName = string.Empty;

            Guid taskID = Guid.Empty;

            // Query to execute and sql Res
            SelectQuery q = new SelectQuery(query);
            q.AddParameter("resultID", resultID);

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(q))
                    {
                        while (reader.Read())
                        {
                            resultID = reader.GetInt64(0);
                            taskResult = (TaskStatus)Enum.Parse(typeof(TaskStatus), reader.GetString(1));
                            string sComponentConf = reader.GetString(2);
                            exeutionTime = reader.GetInt64(3);
                            executionEndTime = reader.GetInt64(4);
                            strResult = reader.GetString(5);
                            if (!reader.IsDBNull(6))
                            {
                                strAttachFullName = reader.GetString(6);
                            }

                            TaskSelectedComponentsAndTags cmp = TaskXMLUtility.ReadTaskComponentsAndTags(sComponentConf);


                            FENROBEXResultAttachment fenrobexResultAttach = null;

                            if (!String.IsNullOrEmpty(strAttachFullName))
                            {
                                fenrobexResultAttach = new FENROBEXResultAttachment(strAttachFullName, null);
                            }

                            if (result == null)
                            {
                                // Only first must read this
                                FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer staticParameters = ReadResultParameters(reader, 7);

                                result = new FENROBEXTaskResult(resultID, taskID, taskResult, strResult, exeutionTime, executionEndTime, cmp, staticParameters);
                            }

                            if (fenrobexResultAttach != null)
                            {
                                result.AddAttachment(fenrobexResultAttach);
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
                    agent.CloseConnection();
                }


                return result;
            }

        }

        /// <summary>
        /// Returns Task_Conf of the task, or null when the task does not exist; if several rows
        /// match, the last one read wins.
        /// </summary>
        public virtual string GetTaskAddOnConfiguration(Guid taskID)
        {
            string query = "SELECT Task_Conf FROM Tasks WHERE ID = @taskID;";

            string result = null;

            SelectQuery s = new SelectQuery(query);
            s.AddParameter("taskID", taskID.ToString());

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(s))
                    {
                        while (reader.Read())
                        {
                            result = reader.GetString(0);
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
            }

            return result;

        }

        /// <summary>
        /// Deletes a task together with its results and their attachments inside one transaction.
        /// resultID only tells whether any result exists; -1 means none, and then only the Tasks
        /// row is deleted.
        /// </summary>
        public virtual void RemoveTask(Guid taskID)
        {
            long resultID = -1;
            string query = "SELECT ResultID FROM Tasks_Results WHERE TaskID = @taskID;";
            ScriptQuery idQuery = new ScriptQuery(query);
            idQuery.AddParameter("taskID", taskID.ToString());

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                agent.BeginTransaction();
                using (DbDataReader reader = agent.ExecuteReader(idQuery))
                {
                    while (reader.Read())
                    {
                        resultID = reader.GetInt64(0);
                    }
                }

                query = string.Empty;
                ScriptQuery deleteQuery = new ScriptQuery();
                if (resultID != -1)
                {
                    // Attachments go first because their delete finds ResultIDs through a subquery
                    // on Tasks_Results, which would find nothing once those rows were gone.
                    query = "DELETE FROM Tasks_Results_Attach WHERE ResultID IN (SELECT ResultID FROM Tasks_Results WHERE TaskID = @taskID); ";
                    query += "DELETE FROM Tasks_Results WHERE TaskID = @taskID;";
                }

                query += "DELETE FROM Tasks WHERE ID = @taskID;";
                deleteQuery.InsertQuery(query);
                deleteQuery.AddParameter("taskID", taskID.ToString());
                agent.ExecuteNonQuery(deleteQuery);
                agent.CommitTransaction();
            }
        }

        /// <summary>
        /// True when Tasks_Results has at least one row for the task.
        /// </summary>
        public virtual bool IsTaskHasResults(Guid taskID)
        {
            string query = "SELECT COUNT(TaskID) FROM Tasks_Results WHERE TaskID = @taskID;";

            int count = 0;

            SelectQuery s = new SelectQuery(query);
            s.AddParameter("taskID", taskID.ToString());

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(s))
                    {
                        while (reader.Read())
                        {
                            count = reader.GetInt32(0);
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
            }

            return count > 0;
        }

        /// <summary>
        /// Loads all tasks, leaving out those whose Last_Status is 'Deleted' unless includeDeleted
        /// is set. Columns are read by position, in the order InsertTask writes them. A row that
        /// fails to parse, or whose trigger type is not one of the three handled, is skipped, while
        /// a database failure still reaches the caller.
        /// </summary>
        public virtual IEnumerable<FENROBEXTask> GetAllTasks(bool includeDeleted)
        {
            // Create Query

            string query = "SELECT * FROM Tasks";

            if (!includeDeleted)
            {
                query += " WHERE Last_STatus != 'Deleted'";
            }

            string _taskID, taskName, taskCode, taskVersion, triggerType, triggerConf, componentConf, requiredNotificationsXML, taskConfiguration, taskType, lastStatus;
            bool isInnerTask;
            FENROBEXTask task = null;

            List<FENROBEXTask> resultList = new List<FENROBEXTask>();


            SelectQuery select = new SelectQuery(query);

            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader dr = agent.ExecuteReader(select))
                    {
                        while (dr.Read())
                        {
                            try
                            {
                                _taskID = dr.GetString(0);
                                taskName = dr.GetString(1);
                                taskCode = dr.GetString(2);
                                taskVersion = dr.GetString(3);
                                triggerType = dr.GetString(4);
                                triggerConf = dr.GetString(5);
                                componentConf = dr.GetString(6);
                                requiredNotificationsXML = dr.GetString(7);
                                taskConfiguration = dr.GetString(8);
                                taskType = dr.GetString(9);
                                lastStatus = dr.GetString(10);
                                isInnerTask = dr.GetBoolean(11);
                                Guid id = new Guid(_taskID);
                                TaskTriggerType trigType;
                                Enum.TryParse(triggerType, out trigType);
                                TaskSelectedComponentsAndTags taskSelectedComponentsAndTags = TaskXMLUtility.ReadTaskComponentsAndTags(componentConf);
                                TaskRequiredNotifications taskRequiredNotifications = TaskXMLUtility.ReadTaskRequiredNotifications(requiredNotificationsXML);
                                Version taskVer = new Version(taskVersion);
                                // Reset for each row, so a row that builds no task cannot add the
                                // previous row's task again.
                                task = null;
                                // create the correct query 
                                switch (trigType)
                                {
                                    case TaskTriggerType.Event:
                                        task = new FENROBEXEventBaseTask(taskName, id, taskType, taskCode,
                                                                    taskVer, taskConfiguration, triggerConf,
                                                                    taskSelectedComponentsAndTags, taskRequiredNotifications, isInnerTask);
                                        break;
                                    case TaskTriggerType.Scheduled:
                                        task = new FENROBEXScheduledTask(taskName, id, taskType, taskCode,
                                                                    taskVer, taskConfiguration, triggerConf,
                                                                    taskSelectedComponentsAndTags, taskRequiredNotifications, false, isInnerTask);
                                        break;
                                    case TaskTriggerType.Immediate:
                                        task = new FENROBEXImmediateTask(taskName, id, taskType, taskCode,
                                                                    taskVer, taskConfiguration, triggerConf,
                                                                    taskSelectedComponentsAndTags, taskRequiredNotifications, isInnerTask);
                                        break;
                                    case TaskTriggerType.Undifined:
                                    default:
                                        // Task Doesn't match return null and try again
                                        break;
                                }


                                TaskStatus taskStatus;
                                // An unparseable Last_Status leaves the default TaskStatus value
                                // rather than skipping the task.
                                Enum.TryParse(lastStatus, out taskStatus);
                                if (task == null)
                                {
                                    continue;
                                }
                                task.LastStatus = taskStatus;
                                resultList.Add(task);
                            }
                            catch
                            {
                                // Task may corrupt - skip it
                                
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
                    agent.CloseConnection();
                }
            }

            return resultList;
        }

        /// <summary>
        /// Deletes one result and its attachment rows in a single transaction. Both statements
        /// select by ResultID directly, so their order does not matter.
        /// </summary>
        public virtual void RemoveTaskResult(long taskResultID)
        {
            string query = "DELETE FROM Tasks_Results WHERE ResultID = @taskResID; ";
            query += "DELETE FROM Tasks_Results_Attach WHERE ResultID = @taskResID; ";
            ScriptQuery s = new ScriptQuery(query);
            s.AddParameter("taskResID", taskResultID);

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                agent.BeginTransaction();
                agent.ExecuteNonQuery(s);
                agent.CommitTransaction();
            }
        }

        /// <summary>
        /// Returns an empty container when the column is NULL or empty, or when the text fails to
        /// parse as a configuration container.
        /// </summary>
        protected static FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer ReadResultParameters(DbDataReader reader, int index)
        {
            FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer staticParameters = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();

            if (reader.IsDBNull(index))
            {
                return staticParameters;
            }

            try
            {
                string staticcParamStr = reader.GetString(index);

                if (!String.IsNullOrEmpty(staticcParamStr))
                {
                    staticParameters = PQZxmlReader.ReadConfigurationAndValueContainer(staticcParamStr);
                }
            }
            catch (Exception)
            {
                // static parameter is not mandatory return empty 
            }

            return staticParameters;
        }
        #endregion

        #region Line_Diagrams

        /// <summary>
        /// Fills three parallel lists; index i in each list belongs to the same diagram row.
        /// </summary>
        public virtual void GetAllDiagramDetails(out List<string> guidIDList, out List<string> imageNameList, out List<string> imageTypeList)
        {
            guidIDList = new List<string>();
            imageNameList = new List<string>();
            imageTypeList = new List<string>();

            SelectQuery query = new SelectQuery(("SELECT ID,Name,Type FROM Line_Diagrams".ToString()));

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string id = reader.GetString(0);
                        string name = reader.GetString(1);
                        string type = reader.GetString(2);

                        guidIDList.Add(id);
                        imageNameList.Add(name);
                        imageTypeList.Add(type);

                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored file path, or null when no row matches; if several rows match, the
        /// last one read wins.
        /// </summary>
        public virtual string GetDiagramPath(Guid guidID)
        {
            string guidIDStr = guidID.ToString();

            SelectQuery query = new SelectQuery(("SELECT FilePath FROM Line_Diagrams WHERE ID = @id".ToString()));
            query.AddParameter("ID", guidIDStr);

            string path = null;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        path = reader.GetString(0);
                    }
                }
            }
            return path;
        }

        public virtual void DeleteDiagramImage(Guid guidID)
        {
            string guidIDStr = guidID.ToString();

            ScriptQuery query = new ScriptQuery("DELETE FROM Line_Diagrams WHERE ID = @id;");
            query.AddParameter("id", guidIDStr);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }

        }
        #endregion
        #region Electric_Diagrams
        /// <summary>
        /// Same parallel-list layout as GetAllDiagramDetails, read from Electric_Diagrams.
        /// </summary>
        public virtual void GetAllElectricDiagramsDetails(out List<string> guidIDList, out List<string> diagramNamesList, out List<string> diagramTypesList)
        {
            guidIDList = new List<string>();
            diagramNamesList = new List<string>();
            diagramTypesList = new List<string>();


            SelectQuery query = new SelectQuery(("SELECT ID,Name,Type FROM Electric_Diagrams".ToString()));

            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string id = reader.GetString(0);
                        string name = reader.GetString(1);
                        string type = reader.GetString(2);

                        guidIDList.Add(id);
                        diagramNamesList.Add(name);
                        diagramTypesList.Add(type);
                    }
                }
            }
        }

        public virtual string GetElectricDiagramPath(Guid guidID)
        {
            string guidIDStr = guidID.ToString();

            SelectQuery query = new SelectQuery(("SELECT FilePath FROM Electric_Diagrams WHERE ID = @id;".ToString()));
            query.AddParameter("id", guidIDStr);

            string path = null;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        path = reader.GetString(0);
                    }
                }
            }
            return path;
        }

        public virtual void DeleteElectricDiagram(Guid guidID)
        {
            string guidIDStr = guidID.ToString();

            ScriptQuery query = new ScriptQuery("DELETE FROM Electric_Diagrams WHERE ID = @id;");
            query.AddParameter("id", guidIDStr);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }

        }
        #endregion
        #region Map_Providers

        /// <summary>
        /// Positional INSERT in table order Map_Code, Status, License.
        /// </summary>
        public virtual void InsertMapProvider(MapProvider mapProvider)
        {
            string mapCode = mapProvider.MapCode;
            // Convert.ToByte on a bool gives 1 for true and 0 for false.
            byte status = Convert.ToByte((mapProvider.IsEnabled));
            string license = mapProvider.License;
            ScriptQuery query = new ScriptQuery("INSERT INTO Map_Providers " +
                                                "VALUES (@mapCode, @status, @license)");
            query.AddParameter("mapCode", mapCode);
            query.AddParameter("status", (int)status);
            query.AddParameter("license",license);
            
            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts all providers with one statement whose three multi-value parameters take
        /// parallel lists; index i in each list belongs to provider i.
        /// </summary>
        public virtual void LoadMapProviders(List<MapProvider> mapProviderList)
        {
            int amountMapProviders = mapProviderList.Count;
            List<string> mapProvidersMapCodeList = new List<string>();
            List<byte> mapProvidersIsEnabledList = new List<byte>();
            List<string> mapProvidersLicenseList = new List<string>();

            for (int i = 0; i < amountMapProviders; i++)
            {
                string mapCode = mapProviderList[i].MapCode;
                byte status = Convert.ToByte((mapProviderList[i].IsEnabled));
                string license = mapProviderList[i].License;

                mapProvidersMapCodeList.Add(mapCode);
                mapProvidersIsEnabledList.Add(status);
                mapProvidersLicenseList.Add(license);
            }

            string sqlCmd = "INSERT INTO Map_Providers VALUES (@mapCode, @status, @license);";

            List<ScriptQuery> queries = new List<ScriptQuery>();
            ScriptQuery query;
            query = new ScriptQuery(sqlCmd);
            queries.Add(query);
            query.AddMultiValueParameter("mapCode", DBDataType.String, 0, mapProvidersMapCodeList);
            query.AddMultiValueParameter("status", DBDataType.Byte, 0, mapProvidersIsEnabledList);
            query.AddMultiValueParameter("license", DBDataType.String, 0, mapProvidersLicenseList);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(queries);
            }
        }

        public virtual void UpdateMapProvider(MapProvider mapProvider)
        {
            string mapCode = mapProvider.MapCode;
            byte status = Convert.ToByte((mapProvider.IsEnabled));
            string license = mapProvider.License;

            ScriptQuery query = new ScriptQuery("UPDATE Map_Providers SET " +
                "Status = @status, License = @license WHERE Map_Code = @mapCode;");
            query.AddParameter("license", license);
            query.AddParameter("status", (int)status);
            query.AddParameter("mapCode", mapCode);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Returns null when the code is unknown; a NULL License becomes null.
        /// </summary>
        public virtual MapProvider GetMapProvider(string mapCode)
        {
            string query = "SELECT Status,License FROM Map_Providers WHERE Map_Code = @mapCode;";

            bool isEnabled = false;
            string license = null;
            MapProvider mapProvider = null;

            SelectQuery q = new SelectQuery(query);
            q.AddParameter("mapCode", mapCode);

            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader dr = agent.ExecuteReader(q))
                    {
                        while (dr.Read())
                        {
                            // Status is read as a boolean, the reverse of the 1 or 0 written by
                            // the insert methods.
                            isEnabled = dr.GetBoolean(0);
                            if (!System.DBNull.Value.Equals(dr[1]))
                            {
                                license = dr.GetString(1);
                            }
                            mapProvider = new MapProvider(mapCode, isEnabled, license);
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
            }

            return mapProvider;
        }

        public virtual List<MapProvider> GetMapProviders(bool isOnlyEnable)
        {
            string query;
            if (isOnlyEnable)
            {
                // 1 is the stored value for an enabled provider, as written by the insert methods.
                query = "SELECT Map_Code,Status,License FROM Map_Providers WHERE Status = " + 1.ToString();
            }
            else
            {
                query = "SELECT Map_Code,Status,License FROM Map_Providers";
            }

            string mapCode;
            bool status;
            string license;
            MapProvider mapProviderToList;
            List<MapProvider> mapProviderList = new List<MapProvider>();

            // Query to execute and sql Res
            SelectQuery q = new SelectQuery(query);

            // Execute and create strList
            using (DataAgent agent = GetDataAgent())
            {
                try
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(q))
                    {
                        while (reader.Read())
                        {
                            mapCode = reader.GetString(0);
                            status = reader.GetBoolean(1);
                            if (!System.DBNull.Value.Equals(reader[2]))
                                license = reader.GetString(2);
                            else
                                license = null;

                            mapProviderToList = new MapProvider(mapCode, status, license);
                            mapProviderList.Add(mapProviderToList);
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
                return mapProviderList;
            }
        }

        public virtual void RemoveMapProvider(string mapCode)
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM Map_Providers " +
                                      "WHERE Map_Code = @mapCode;");
            query.AddParameter("mapCode", mapCode);

            using (DataAgent agent = GetDataAgent())
            {
                agent.ExecuteNonQuery(query);
            }
        }
        #endregion

        /// <summary>
        /// Expands a job-store query template with string.Format: {0} becomes QRTZ_ and {1} becomes
        /// the quoted scheduler name. Example: "SELECT * FROM {0}TRIGGERS WHERE SCHED_NAME = {1}"
        /// with the default scheduler gives "SELECT * FROM QRTZ_TRIGGERS WHERE SCHED_NAME =
        /// 'QuartzScheduler'". Literal braces in a template must be doubled.
        /// </summary>
        protected string ReplaceTablePrefix(string query)
        {
            return
                string.Format(CultureInfo.InvariantCulture, query, QUARTZ_TABLE_PREFIX, "'" + SchedulerName + "'");
        }

        /// <summary>
        /// Keeps the assembly-qualified name up to its second comma, which is the type name plus
        /// the assembly name, and drops version, culture and key. Example: "Ns.MyJob, MyLib,
        /// Version=..., Culture=neutral, PublicKeyToken=null" becomes "Ns.MyJob, MyLib".
        /// </summary>
        protected string GetStorableJobTypeName(Type jobType)
        {
            if (jobType.AssemblyQualifiedName == null)
            {
                throw new ArgumentException("Cannot determine job type name when type's AssemblyQualifiedName is null");
            }

            int pos = jobType.AssemblyQualifiedName.IndexOf(',');
            pos = jobType.AssemblyQualifiedName.IndexOf(',', pos + 1);
            return jobType.AssemblyQualifiedName.Substring(0, pos);
        }

        /// <summary>
        /// Converts the job data map to a string-only NameValueCollection before serializing it; a
        /// null map gives null bytes.
        /// </summary>
        private byte[] SerializeProperties(JobDataMap data)
        {
            byte[] bytes = null;

            if (data != null)
            {
                NameValueCollection properties = ConvertToProperty((IDictionary<string, object>)data.WrappedMap);
                bytes = SerializeObject(properties);
            }

            return bytes;
        }

        /// <summary>
        /// With canUseProperties, the map must hold only strings and is stored as a property
        /// collection; otherwise the whole map is serialized. On a SerializationException, the
        /// rethrown message names the first key whose value fails to serialize on its own.
        /// </summary>
        protected byte[] SerializeJobData(JobDataMap data, bool canUseProperties)
        {
            if (canUseProperties)
            {
                return SerializeProperties(data);
            }
            try
            {
                return SerializeObject(data);
            }
            catch (SerializationException ex)
            {
                throw new SerializationException("Unable to serialize JobDataMap for insertion into " +
                        "database because the value of property '" +
                        GetKeyOfNonSerializableValue(data) +
                        "' is not serializable: " + ex.Message);
            }
        }

        /// <summary>
        /// Null values become empty strings, and any non-string value throws an IOException that
        /// names its key.
        /// </summary>
        protected NameValueCollection ConvertToProperty(IDictionary<string,object> data)
        {
            var properties = new NameValueCollection();
            foreach (var entry in data)
            {
                object keyObj = entry.Key;
                object val = entry.Value ?? string.Empty;

                if (!(keyObj is string))
                {
                    throw new IOException("JobDataMap keys/values must be Strings " +
                                          "when the 'useProperties' property is set. " +
                                          " offending Key: " + keyObj);
                }

                if (!(val is string))
                {
                    throw new IOException("JobDataMap values must be Strings " +
                                          "when the 'useProperties' property is set. " +
                                          " Key of offending value: " + keyObj);
                }

                properties[(string) keyObj] = (string) val;
            }
            return properties;
        }

        /// <summary>
        /// Reverse of SerializeProperties: reads the blob as a NameValueCollection and returns it
        /// as a string dictionary, or null when the column holds nothing.
        /// </summary>
        protected IDictionary GetMapFromProperties(IDataReader rs, int idx, bool canUseProperties)
        {
            var properties = GetJobDataFromBlob<NameValueCollection>(rs, idx, canUseProperties);
            if (properties == null)
            {
                return null;
            }

            return ConvertFromProperty(properties);
        }

        /// <summary>
        /// In properties mode, a NULL column returns null before any read. Otherwise the read goes
        /// straight to GetObjectFromBlob, which also yields null for NULL or empty data.
        /// </summary>
        protected virtual T GetJobDataFromBlob<T>(IDataReader rs, int colIndex, bool canUseProperties) where T : class 
        {
            if (canUseProperties)
            {
                if (!rs.IsDBNull(colIndex))
                {
                    return GetObjectFromBlob<T>(rs, colIndex);
                }

                return null;
            }
            return GetObjectFromBlob<T>(rs, colIndex);
        }

        /// <summary>
        /// Null or zero-length data gives null. Otherwise the deserialized object is cast to T,
        /// which throws InvalidCastException if the stored type differs.
        /// </summary>
        protected T GetObjectFromBlob<T>(IDataReader rs, int colIndex) where T : class
        {
            T obj = null;
            
            byte[] data = ReadBytesFromBlob(rs, colIndex);

            if (data != null && data.Length > 0)
            {
                obj = (T)SerializationUtils.DeserializeObject(data);
            }

            return obj;
        }

        /// <summary>
        /// The first GetBytes call, with a null buffer, returns the field length, which sizes the
        /// array; the second call fills the array from offset 0.
        /// </summary>
        protected byte[] ReadBytesFromBlob(IDataReader dr, int colIndex)
        {            
            if (dr.IsDBNull(colIndex))
            {
                return null;
            }

            var bytes = new byte[dr.GetBytes(colIndex, 0, null, 0, int.MaxValue)];
            dr.GetBytes(colIndex, 0, bytes, 0, bytes.Length);

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(bytes, 0, bytes.Length);
            }

            return bytes;
        }

        /// <summary>
        /// Copies each key and its value into a string dictionary. For a key holding several
        /// values, the NameValueCollection indexer returns them joined with commas.
        /// </summary>
        protected IDictionary ConvertFromProperty(NameValueCollection properties)
        {
            IDictionary<string,string> data = new Dictionary<string, string>();
            foreach (string key in properties.AllKeys)
            {
                data[key] = properties[key];
            }
            return (IDictionary)data;
        }

        protected byte[] SerializeObject(object data)
        {
            byte[] bytes = null;

            if (data != null)
            {
                bytes = SerializationUtils.SerializeObject(data);
            }
          
            return bytes;
        }

        /// <summary>
        /// Serializes each value on its own and returns the first key that fails, or null if all
        /// succeed. In this class it is used only to name that key in SerializeJobData's message.
        /// </summary>
        protected object GetKeyOfNonSerializableValue(IDictionary data)
        {
            foreach (DictionaryEntry entry in data)
            {
                try
                {
                    SerializeObject(entry.Value);
                }
                catch (Exception)
                {
                    return entry.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the bundle's state properties onto the trigger by property name through Quartz's
        /// ObjectUtils; a bundle with no names leaves the trigger unchanged.
        /// </summary>
        protected void SetTriggerStateProperties(IOperableTrigger trigger, TriggerPropertyBundle props)
        {
            if (props.StatePropertyNames == null)
            {
                return;
            }

            Quartz.Util.ObjectUtils.SetObjectProperties(trigger, props.StatePropertyNames,
                    props.StatePropertyValues);
        }

        /// <summary>
        /// The column value is passed to the DateTimeOffset constructor that takes ticks, at offset
        /// zero. This matches GetDbDateTimeValue, which stores UtcTicks, so despite the variable
        /// name the value is not a millisecond count. Zero, negative, NULL or null give null.
        /// </summary>
        protected DateTimeOffset? GetDateTimeFromDbValue(object columnValue)
        {
            if (columnValue != null && columnValue != DBNull.Value)
            {
                var millis = Convert.ToInt64(columnValue, CultureInfo.CurrentCulture);

                if (millis > 0)
                {
                    return new DateTimeOffset(millis, TimeSpan.Zero);
                }
            }

            return null;
        }

        /// <summary>
        /// Booleans go to the database as the strings "1" and "0".
        /// </summary>
        protected object GetDbBooleanValue(bool booleanValue)
        {
            if (!booleanValue)
            {
                return "0";
            }

            return "1";
        }

        /// <summary>
        /// Unlike the date and time readers, a NULL here is an error and raises ArgumentException.
        /// </summary>
        protected Boolean GetBooleanFromDbValue(object columnValue)
        {
            if (columnValue != null && columnValue != DBNull.Value)
            {
                return Convert.ToBoolean(columnValue);
            }

            throw new ArgumentException("Value must be non-null.");
        }

        /// <summary>
        /// Offers the deletion to each persistence delegate in turn and stops at the first one that
        /// removes a row; when none does, the trigger's blob row is deleted instead.
        /// </summary>
        protected void DeleteTriggerExtension(TriggerKey triggerKey,
            IList<ITriggerPersistenceDelegate> tDelist)
        {
            foreach (ITriggerPersistenceDelegate del in tDelist)
            {
                if (del.DeleteExtendedTriggerProperties(triggerKey) > 0)
                {
                    // as soon as one affects a row, we're done.
                    return;
                }
            }

            DeleteBlobTrigger(triggerKey);
        }

        /// <summary>
        /// True only when the matcher's operator is StringOperator.Equality.
        /// </summary>
        protected bool IsMatcherEquals<T>(GroupMatcher<T> matcher) where T : Quartz.Util.Key<T>
        {
            return matcher.CompareWithOperator.Equals(StringOperator.Equality);
        }

        /// <summary>
        /// Returns the matcher's compare value unchanged. It fits equality matchers, which
        /// IsMatcherEquals detects.
        /// </summary>
        protected string ToSqlEqualsClause<T>(GroupMatcher<T> matcher) where T : Quartz.Util.Key<T>
        {
            return matcher.CompareToValue;
        }

        /// <summary>
        /// Returns the first delegate that can handle the trigger, or null when none can.
        /// </summary>
        protected ITriggerPersistenceDelegate FindTriggerPersistenceDelegate(IOperableTrigger trigger, IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates)
        {
            return triggerPersistenceDelegates.FirstOrDefault(del => del.CanHandleTriggerType(trigger));
        }

        /// <summary>
        /// Looks up a delegate by the trigger-type discriminator stored with a trigger; returns
        /// null when none matches.
        /// </summary>
        public ITriggerPersistenceDelegate FindTriggerPersistenceDelegate(string discriminator
            , IList<ITriggerPersistenceDelegate> triggerPersistenceDelegates)
        {
            return triggerPersistenceDelegates.FirstOrDefault(del => del.GetHandledTriggerTypeDiscriminator() == discriminator);
        }

        /// <summary>
        /// Reads durations stored as milliseconds; zero, negative or NULL give null. Example: 1500
        /// gives 1.5 seconds.
        /// </summary>
        protected virtual TimeSpan? GetTimeSpanFromDbValue(object columnValue)
        {
            if (columnValue != null && columnValue != DBNull.Value)
            {
                var millis = Convert.ToInt64(columnValue, CultureInfo.CurrentCulture);
                if (millis > 0)
                {
                    return TimeSpan.FromMilliseconds(millis);
                }
            }

            return null;
        }

        /// <summary>
        /// Writes UtcTicks, the form that GetDateTimeFromDbValue reads back at offset zero; null
        /// stays null.
        /// </summary>
        protected long? GetDbDateTimeValue(DateTimeOffset? dateTimeValue)
        {
            
            long? value = null;

            if (dateTimeValue != null)
            {
                value = dateTimeValue.Value.UtcTicks;
            }

            return value;
        }

        /// <summary>
        /// Stores whole milliseconds, and the cast drops any fraction. Example: 1.5 seconds is
        /// stored as 1500, while 0.4 ms becomes 0, which GetTimeSpanFromDbValue reads back as null.
        /// </summary>
        protected long? GetDbTimeSpanValue(TimeSpan? timeSpanValue)
        {
            if (timeSpanValue == null)
            {
                return null;
            }

           return (long)timeSpanValue.Value.TotalMilliseconds;
        }
        #endregion
    }
}
