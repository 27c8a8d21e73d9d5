// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL calls): the registry serves Quartz
// only from 3.x on, whose API differs. The types of the database job store that the FENROBEX data
// access layers fill and read: records, the trigger persistence contract, the column and state
// names, and the SQL statements over the QRTZ_ tables ({0} is the table prefix, {1} the quoted
// scheduler name). No ADO job store runs here; the schedulers keep their jobs in RAMJobStore or in
// a store the caller supplies.
using System;
using System.Data;

using Quartz.Spi;

namespace Quartz
{
    public static class SchedulerConstants
    {
        /// <summary>Group of the triggers that re-run jobs which asked for recovery.</summary>
        public const string DefaultRecoveryGroup = "RECOVERING_JOBS";
        public const string FailedJobOriginalTriggerName = "QRTZ_FAILED_JOB_ORIG_TRIGGER_NAME";
        public const string FailedJobOriginalTriggerGroup = "QRTZ_FAILED_JOB_ORIG_TRIGGER_GROUP";
        public const string FailedJobOriginalTriggerFiretime = "QRTZ_FAILED_JOB_ORIG_TRIGGER_FIRETIME_AS_STRING";
        public const string FailedJobOriginalTriggerScheduledFiretime = "QRTZ_FAILED_JOB_ORIG_TRIGGER_SCHEDULED_FIRETIME_AS_STRING";
    }

    /// <summary>The clock the scheduler code reads; replaceable for tests.</summary>
    public static class SystemTime
    {
        public static Func<DateTimeOffset> UtcNow = () => DateTimeOffset.UtcNow;
    }
}

namespace Quartz.Impl.AdoJobStore
{
    /// <summary>A trigger's state and next fire time as stored.</summary>
    public class TriggerStatus
    {
        private readonly string status;
        private readonly DateTime? nextFireTimeUtc;

        public TriggerStatus(string status, DateTime? nextFireTimeUtc)
        {
            this.status = status;
            this.nextFireTimeUtc = nextFireTimeUtc;
        }

        public TriggerStatus(string status, DateTimeOffset? nextFireTimeUtc)
            : this(status, nextFireTimeUtc.HasValue ? nextFireTimeUtc.Value.UtcDateTime : (DateTime?)null)
        {
        }

        public string Status
        {
            get { return status; }
        }

        public DateTime? NextFireTimeUtc
        {
            get { return nextFireTimeUtc; }
        }

        public TriggerKey Key { get; set; }

        public JobKey JobKey { get; set; }

        public override string ToString()
        {
            return "status: " + status + ", next Fire = " + nextFireTimeUtc;
        }
    }

    /// <summary>A database row lock (QRTZ_LOCKS) could not be obtained.</summary>
    [Serializable]
    public class LockException : JobPersistenceException
    {
        public LockException(string message) : base(message)
        {
        }

        public LockException(string message, Exception cause) : base(message, cause)
        {
        }
    }

    /// <summary>One row of the fired triggers.</summary>
    public class FiredTriggerRecord
    {
        public string FireInstanceId { get; set; }

        /// <summary>
        /// When the trigger fired: the ticks (long) a 1.x store writes, or the DateTimeOffset a 2.x
        /// store writes.
        /// </summary>
        public object FireTimestamp { get; set; }

        public DateTimeOffset ScheduleTimestamp { get; set; }

        public string SchedulerInstanceId { get; set; }

        public TriggerKey TriggerKey { get; set; }

        public string FireInstanceState { get; set; }

        public bool TriggerIsVolatile { get; set; }

        public JobKey JobKey { get; set; }

        public bool JobIsStateful { get; set; }

        public bool JobDisallowsConcurrentExecution { get; set; }

        public bool JobRequestsRecovery { get; set; }

        public int Priority { get; set; }
    }

    /// <summary>When a scheduler instance last checked in.</summary>
    public class SchedulerStateRecord
    {
        public string SchedulerInstanceId { get; set; }

        public DateTimeOffset CheckinTimestamp { get; set; }

        public TimeSpan CheckinInterval { get; set; }
    }

    /// <summary>The open connection and transaction a store call works in.</summary>
    public class ConnectionAndTransactionHolder
    {
        public ConnectionAndTransactionHolder(IDbConnection connection, IDbTransaction transaction)
        {
            Connection = connection;
            Transaction = transaction;
        }

        public IDbConnection Connection { get; private set; }

        public IDbTransaction Transaction { get; set; }
    }

    /// <summary>
    /// What is read back for one kind of trigger: the schedule to rebuild it with, and the values of
    /// its state properties by name.
    /// </summary>
    public class TriggerPropertyBundle
    {
        private readonly IScheduleBuilder scheduleBuilder;
        private readonly string[] statePropertyNames;
        private readonly object[] statePropertyValues;

        public TriggerPropertyBundle(IScheduleBuilder scheduleBuilder, string[] statePropertyNames, object[] statePropertyValues)
        {
            this.scheduleBuilder = scheduleBuilder;
            this.statePropertyNames = statePropertyNames;
            this.statePropertyValues = statePropertyValues;
        }

        public IScheduleBuilder ScheduleBuilder
        {
            get { return scheduleBuilder; }
        }

        public string[] StatePropertyNames
        {
            get { return statePropertyNames; }
        }

        public object[] StatePropertyValues
        {
            get { return statePropertyValues; }
        }
    }

    /// <summary>The generic property columns a trigger kind may keep its settings in.</summary>
    public class SimplePropertiesTriggerProperties
    {
        public string String1 { get; set; }
        public string String2 { get; set; }
        public string String3 { get; set; }
        public int Int1 { get; set; }
        public int Int2 { get; set; }
        public long Long1 { get; set; }
        public long Long2 { get; set; }
        public decimal Decimal1 { get; set; }
        public decimal Decimal2 { get; set; }
        public bool Boolean1 { get; set; }
        public bool Boolean2 { get; set; }
    }

    /// <summary>Stores and loads the settings of one kind of trigger, told apart by a discriminator.</summary>
    public interface ITriggerPersistenceDelegate
    {
        bool CanHandleTriggerType(IOperableTrigger trigger);
        string GetHandledTriggerTypeDiscriminator();
        int InsertExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail);
        int UpdateExtendedTriggerProperties(IOperableTrigger trigger, string state, IJobDetail jobDetail);
        int DeleteExtendedTriggerProperties(TriggerKey triggerKey);
        TriggerPropertyBundle LoadExtendedTriggerProperties(TriggerKey triggerKey);
    }

    /// <summary>Column names and trigger states of the QRTZ_ tables.</summary>
    public class AdoConstants
    {
        public const string ColumnJobName = "JOB_NAME";
        public const string ColumnJobGroup = "JOB_GROUP";
        public const string ColumnIsNonConcurrent = "IS_NONCONCURRENT";
        public const string ColumnRequestsRecovery = "REQUESTS_RECOVERY";
        public const string ColumnDescription = "DESCRIPTION";
        public const string ColumnTriggerName = "TRIGGER_NAME";
        public const string ColumnTriggerGroup = "TRIGGER_GROUP";
        public const string ColumnNextFireTime = "NEXT_FIRE_TIME";
        public const string ColumnPreviousFireTime = "PREV_FIRE_TIME";
        public const string ColumnTriggerState = "TRIGGER_STATE";
        public const string ColumnTriggerType = "TRIGGER_TYPE";
        public const string ColumnStartTime = "START_TIME";
        public const string ColumnEndTime = "END_TIME";
        public const string ColumnPriority = "PRIORITY";
        public const string ColumnMisfireInstruction = "MISFIRE_INSTR";
        public const string ColumnCalendarName = "CALENDAR_NAME";
        public const string ColumnEntryId = "ENTRY_ID";
        public const string ColumnEntryState = "STATE";
        public const string ColumnFiredTime = "FIRED_TIME";
        public const string ColumnScheduledTime = "SCHED_TIME";
        public const string ColumnInstanceName = "INSTANCE_NAME";

        public const string TTypeBlob = "BLOB";

        public const string StateWaiting = "WAITING";
        public const string StateAcquired = "ACQUIRED";
    }

    /// <summary>
    /// The statements over the QRTZ_ tables. Each is formatted with the table prefix ({0}) and the
    /// quoted scheduler name ({1}); values are @-parameters.
    /// </summary>
    public class StdAdoConstants : AdoConstants
    {
        private const string Sched = " WHERE SCHED_NAME = {1}";
        private const string TriggerKeyWhere = Sched + " AND TRIGGER_NAME = @triggerName AND TRIGGER_GROUP = @triggerGroup";
        private const string JobKeyWhere = Sched + " AND JOB_NAME = @jobName AND JOB_GROUP = @jobGroup";

        // job details
        public const string SqlInsertJobDetail = "INSERT INTO {0}JOB_DETAILS (SCHED_NAME, JOB_NAME, JOB_GROUP, DESCRIPTION, JOB_CLASS_NAME, IS_DURABLE, IS_NONCONCURRENT, IS_UPDATE_DATA, REQUESTS_RECOVERY, JOB_DATA) VALUES ({1}, @jobName, @jobGroup, @jobDescription, @jobType, @jobDurable, @jobVolatile, @jobStateful, @jobRequestsRecovery, @jobDataMap)";
        public const string SqlUpdateJobDetail = "UPDATE {0}JOB_DETAILS SET DESCRIPTION = @jobDescription, JOB_CLASS_NAME = @jobType, IS_DURABLE = @jobDurable, IS_NONCONCURRENT = @jobVolatile, IS_UPDATE_DATA = @jobStateful, REQUESTS_RECOVERY = @jobRequestsRecovery, JOB_DATA = @jobDataMap" + JobKeyWhere;
        public const string SqlUpdateJobData = "UPDATE {0}JOB_DETAILS SET JOB_DATA = @jobDataMap" + JobKeyWhere;
        public const string SqlSelectJobDetail = "SELECT * FROM {0}JOB_DETAILS" + JobKeyWhere;
        public const string SqlSelectJobExistence = "SELECT JOB_NAME FROM {0}JOB_DETAILS" + JobKeyWhere;
        public const string SqlSelectJobsInGroup = "SELECT JOB_NAME, JOB_GROUP FROM {0}JOB_DETAILS" + Sched + " AND JOB_GROUP = @jobGroup";
        public const string SqlSelectJobsInGroupLike = "SELECT JOB_NAME, JOB_GROUP FROM {0}JOB_DETAILS" + Sched + " AND JOB_GROUP LIKE @jobGroup";
        public const string SqlSelectJobForTrigger = "SELECT J.JOB_NAME, J.JOB_GROUP, J.IS_DURABLE, J.JOB_CLASS_NAME, J.REQUESTS_RECOVERY FROM {0}TRIGGERS T, {0}JOB_DETAILS J WHERE T.SCHED_NAME = {1} AND J.SCHED_NAME = {1} AND T.TRIGGER_NAME = @triggerName AND T.TRIGGER_GROUP = @triggerGroup AND T.JOB_NAME = J.JOB_NAME AND T.JOB_GROUP = J.JOB_GROUP";
        public const string SqlSelectJobGroups = "SELECT DISTINCT(JOB_GROUP) FROM {0}JOB_DETAILS" + Sched;
        public const string SqlSelectNumJobs = "SELECT COUNT(JOB_NAME) FROM {0}JOB_DETAILS" + Sched;
        public const string SqlDeleteJobDetail = "DELETE FROM {0}JOB_DETAILS" + JobKeyWhere;
        public const string SqlDeleteAllJobDetails = "DELETE FROM {0}JOB_DETAILS" + Sched;

        // triggers
        public const string SqlInsertTrigger = "INSERT INTO {0}TRIGGERS (SCHED_NAME, TRIGGER_NAME, TRIGGER_GROUP, JOB_NAME, JOB_GROUP, DESCRIPTION, NEXT_FIRE_TIME, PREV_FIRE_TIME, TRIGGER_STATE, TRIGGER_TYPE, START_TIME, END_TIME, CALENDAR_NAME, MISFIRE_INSTR, JOB_DATA, PRIORITY) VALUES ({1}, @triggerName, @triggerGroup, @triggerJobName, @triggerJobGroup, @triggerDescription, @triggerNextFireTime, @triggerPreviousFireTime, @triggerState, @triggerType, @triggerStartTime, @triggerEndTime, @triggerCalendarName, @triggerMisfireInstruction, @triggerJobJobDataMap, @triggerPriority)";
        public const string SqlUpdateTrigger = "UPDATE {0}TRIGGERS SET JOB_NAME = @triggerJobName, JOB_GROUP = @triggerJobGroup, DESCRIPTION = @triggerDescription, NEXT_FIRE_TIME = @triggerNextFireTime, PREV_FIRE_TIME = @triggerPreviousFireTime, TRIGGER_STATE = @triggerState, TRIGGER_TYPE = @triggerType, START_TIME = @triggerStartTime, END_TIME = @triggerEndTime, CALENDAR_NAME = @triggerCalendarName, MISFIRE_INSTR = @triggerMisfireInstruction, PRIORITY = @triggerPriority, JOB_DATA = @triggerJobJobDataMap" + TriggerKeyWhere;
        public const string SqlUpdateTriggerSkipData = "UPDATE {0}TRIGGERS SET JOB_NAME = @triggerJobName, JOB_GROUP = @triggerJobGroup, DESCRIPTION = @triggerDescription, NEXT_FIRE_TIME = @triggerNextFireTime, PREV_FIRE_TIME = @triggerPreviousFireTime, TRIGGER_STATE = @triggerState, TRIGGER_TYPE = @triggerType, START_TIME = @triggerStartTime, END_TIME = @triggerEndTime, CALENDAR_NAME = @triggerCalendarName, MISFIRE_INSTR = @triggerMisfireInstruction, PRIORITY = @triggerPriority" + TriggerKeyWhere;
        public const string SqlUpdateTriggerState = "UPDATE {0}TRIGGERS SET TRIGGER_STATE = @state" + TriggerKeyWhere;
        public const string SqlUpdateTriggerStateFromState = "UPDATE {0}TRIGGERS SET TRIGGER_STATE = @newState" + TriggerKeyWhere + " AND TRIGGER_STATE = @oldState";
        public const string SqlUpdateTriggerStatesFromOtherStates = "UPDATE {0}TRIGGERS SET TRIGGER_STATE = @newState" + Sched + " AND (TRIGGER_STATE = @oldState1 OR TRIGGER_STATE = @oldState2)";
        public const string SqlUpdateJobTriggerStates = "UPDATE {0}TRIGGERS SET TRIGGER_STATE = @state" + JobKeyWhere;
        public const string SqlUpdateJobTriggerStatesFromOtherState = "UPDATE {0}TRIGGERS SET TRIGGER_STATE = @state" + JobKeyWhere + " AND TRIGGER_STATE = @oldState";
        public const string SqlSelectTrigger = "SELECT * FROM {0}TRIGGERS" + TriggerKeyWhere;
        public const string SqlSelectTriggerData = "SELECT JOB_DATA FROM {0}TRIGGERS" + TriggerKeyWhere;
        public const string SqlSelectTriggerExistence = "SELECT TRIGGER_NAME FROM {0}TRIGGERS" + TriggerKeyWhere;
        public const string SqlSelectTriggerState = "SELECT TRIGGER_STATE FROM {0}TRIGGERS" + TriggerKeyWhere;
        public const string SqlSelectTriggerStatus = "SELECT TRIGGER_STATE, NEXT_FIRE_TIME, JOB_NAME, JOB_GROUP FROM {0}TRIGGERS" + TriggerKeyWhere;
        public const string SqlSelectTriggersForJob = "SELECT TRIGGER_NAME, TRIGGER_GROUP FROM {0}TRIGGERS" + JobKeyWhere;
        public const string SqlSelectTriggersForCalendar = "SELECT TRIGGER_NAME, TRIGGER_GROUP FROM {0}TRIGGERS" + Sched + " AND CALENDAR_NAME = @calendarName";
        public const string SqlSelectTriggersInGroup = "SELECT TRIGGER_NAME, TRIGGER_GROUP FROM {0}TRIGGERS" + Sched + " AND TRIGGER_GROUP = @triggerGroup";
        public const string SqlSelectTriggersInGroupLike = "SELECT TRIGGER_NAME, TRIGGER_GROUP FROM {0}TRIGGERS" + Sched + " AND TRIGGER_GROUP LIKE @triggerGroup";
        public const string SqlSelectTriggersInState = "SELECT TRIGGER_NAME, TRIGGER_GROUP FROM {0}TRIGGERS" + Sched + " AND TRIGGER_STATE = @state";
        public const string SqlSelectNumTriggers = "SELECT COUNT(TRIGGER_NAME) FROM {0}TRIGGERS" + Sched;
        public const string SqlSelectNumTriggersForJob = "SELECT COUNT(TRIGGER_NAME) FROM {0}TRIGGERS" + JobKeyWhere;
        public const string SqlSelectNextTriggerToAcquire = "SELECT TRIGGER_NAME, TRIGGER_GROUP, NEXT_FIRE_TIME, PRIORITY FROM {0}TRIGGERS" + Sched + " AND TRIGGER_STATE = @state AND NEXT_FIRE_TIME <= @noLaterThan AND (MISFIRE_INSTR = -1 OR (MISFIRE_INSTR <> -1 AND NEXT_FIRE_TIME >= @noEarlierThan)) ORDER BY NEXT_FIRE_TIME ASC, PRIORITY DESC";
        public const string SqlSelectHasMisfiredTriggersInState = "SELECT TRIGGER_NAME, TRIGGER_GROUP FROM {0}TRIGGERS" + Sched + " AND MISFIRE_INSTR <> -1 AND NEXT_FIRE_TIME < @nextFireTime AND TRIGGER_STATE = @state1 ORDER BY NEXT_FIRE_TIME ASC, PRIORITY DESC";
        public const string SqlCountMisfiredTriggersInStates = "SELECT COUNT(TRIGGER_NAME) FROM {0}TRIGGERS" + Sched + " AND MISFIRE_INSTR <> -1 AND NEXT_FIRE_TIME < @nextFireTime AND TRIGGER_STATE = @state1";
        public const string SqlDeleteTrigger = "DELETE FROM {0}TRIGGERS" + TriggerKeyWhere;
        public const string SqlDeleteAllTriggers = "DELETE FROM {0}TRIGGERS" + Sched;

        // trigger kinds
        public const string SqlInsertSimpleTrigger = "INSERT INTO {0}SIMPLE_TRIGGERS (SCHED_NAME, TRIGGER_NAME, TRIGGER_GROUP, REPEAT_COUNT, REPEAT_INTERVAL, TIMES_TRIGGERED) VALUES ({1}, @triggerName, @triggerGroup, @triggerRepeatCount, @triggerRepeatInterval, @triggerTimesTriggered)";
        public const string SqlUpdateSimpleTrigger = "UPDATE {0}SIMPLE_TRIGGERS SET REPEAT_COUNT = @triggerRepeatCount, REPEAT_INTERVAL = @triggerRepeatInterval, TIMES_TRIGGERED = @triggerTimesTriggered" + TriggerKeyWhere;
        public const string SqlSelectSimpleTrigger = "SELECT * FROM {0}SIMPLE_TRIGGERS" + TriggerKeyWhere;
        public const string SqlDeleteSimpleTrigger = "DELETE FROM {0}SIMPLE_TRIGGERS" + TriggerKeyWhere;
        public const string SqlDeleteAllSimpleTriggers = "DELETE FROM {0}SIMPLE_TRIGGERS" + Sched;
        public const string SqlInsertCronTrigger = "INSERT INTO {0}CRON_TRIGGERS (SCHED_NAME, TRIGGER_NAME, TRIGGER_GROUP, CRON_EXPRESSION, TIME_ZONE_ID) VALUES ({1}, @triggerName, @triggerGroup, @triggerCronExpression, @triggerTimeZone)";
        public const string SqlUpdateCronTrigger = "UPDATE {0}CRON_TRIGGERS SET CRON_EXPRESSION = @triggerCronExpression, TIME_ZONE_ID = @timeZoneId" + TriggerKeyWhere;
        public const string SqlSelectCronTriggers = "SELECT * FROM {0}CRON_TRIGGERS" + TriggerKeyWhere;
        public const string SqlDeleteCronTrigger = "DELETE FROM {0}CRON_TRIGGERS" + TriggerKeyWhere;
        public const string SqlDeleteAllCronTriggers = "DELETE FROM {0}CRON_TRIGGERS" + Sched;
        public const string SqlDeleteAllSimpropTriggers = "DELETE FROM {0}SIMPROP_TRIGGERS" + Sched;
        public const string SqlInsertBlobTrigger = "INSERT INTO {0}BLOB_TRIGGERS (SCHED_NAME, TRIGGER_NAME, TRIGGER_GROUP, BLOB_DATA) VALUES ({1}, @triggerName, @triggerGroup, @blob)";
        public const string SqlUpdateBlobTrigger = "UPDATE {0}BLOB_TRIGGERS SET BLOB_DATA = @blob" + TriggerKeyWhere;
        public const string SqlSelectBlobTrigger = "SELECT * FROM {0}BLOB_TRIGGERS" + TriggerKeyWhere;
        public const string SqlDeleteBlobTrigger = "DELETE FROM {0}BLOB_TRIGGERS" + TriggerKeyWhere;
        public const string SqlDeleteAllBlobTriggers = "DELETE FROM {0}BLOB_TRIGGERS" + Sched;

        // calendars and paused groups
        public const string SqlInsertCalendar = "INSERT INTO {0}CALENDARS (SCHED_NAME, CALENDAR_NAME, CALENDAR) VALUES ({1}, @calendarName, @calendar)";
        public const string SqlUpdateCalendar = "UPDATE {0}CALENDARS SET CALENDAR = @calendar" + Sched + " AND CALENDAR_NAME = @calendarName";
        public const string SqlSelectCalendar = "SELECT * FROM {0}CALENDARS" + Sched + " AND CALENDAR_NAME = @calendarName";
        public const string SqlSelectCalendarExistence = "SELECT CALENDAR_NAME FROM {0}CALENDARS" + Sched + " AND CALENDAR_NAME = @calendarName";
        public const string SqlSelectReferencedCalendar = "SELECT CALENDAR_NAME FROM {0}TRIGGERS" + Sched + " AND CALENDAR_NAME = @calendarName";
        public const string SqlDeleteCalendar = "DELETE FROM {0}CALENDARS" + Sched + " AND CALENDAR_NAME = @calendarName";
        public const string SqlDeleteAllCalendars = "DELETE FROM {0}CALENDARS" + Sched;
        public const string SqlInsertPausedTriggerGroup = "INSERT INTO {0}PAUSED_TRIGGER_GRPS (SCHED_NAME, TRIGGER_GROUP) VALUES ({1}, @triggerGroup)";
        public const string SqlSelectPausedTriggerGroup = "SELECT TRIGGER_GROUP FROM {0}PAUSED_TRIGGER_GRPS" + Sched + " AND TRIGGER_GROUP = @triggerGroup";
        public const string SqlDeleteAllPausedTriggerGrps = "DELETE FROM {0}PAUSED_TRIGGER_GRPS" + Sched;

        // fired triggers
        public const string SqlInsertFiredTrigger = "INSERT INTO {0}FIRED_TRIGGERS (SCHED_NAME, ENTRY_ID, TRIGGER_NAME, TRIGGER_GROUP, INSTANCE_NAME, FIRED_TIME, SCHED_TIME, STATE, JOB_NAME, JOB_GROUP, IS_NONCONCURRENT, REQUESTS_RECOVERY, PRIORITY) VALUES ({1}, @triggerEntryId, @triggerName, @triggerGroup, @triggerInstanceName, @triggerFireTime, @triggerScheduledTime, @triggerState, @triggerJobName, @triggerJobGroup, @triggerJobStateful, @triggerJobRequestsRecovery, @triggerPriority)";
        public const string SqlUpdateFiredTrigger = "UPDATE {0}FIRED_TRIGGERS SET INSTANCE_NAME = @instanceName, FIRED_TIME = @firedTime, SCHED_TIME = @scheduledTime, STATE = @entryState, JOB_NAME = @jobName, JOB_GROUP = @jobGroup, IS_NONCONCURRENT = @isNonConcurrent, REQUESTS_RECOVERY = @requestsRecover" + Sched + " AND ENTRY_ID = @entryId";
        public const string SqlSelectFiredTrigger = "SELECT * FROM {0}FIRED_TRIGGERS" + TriggerKeyWhere;
        public const string SqlSelectFiredTriggerGroup = "SELECT * FROM {0}FIRED_TRIGGERS" + Sched + " AND TRIGGER_GROUP = @triggerGroup";
        public const string SqlSelectFiredTriggersOfJob = "SELECT * FROM {0}FIRED_TRIGGERS" + JobKeyWhere;
        public const string SqlSelectFiredTriggersOfJobGroup = "SELECT * FROM {0}FIRED_TRIGGERS" + Sched + " AND JOB_GROUP = @jobGroup";
        public const string SqlSelectInstancesFiredTriggers = "SELECT * FROM {0}FIRED_TRIGGERS" + Sched + " AND INSTANCE_NAME = @instanceName";
        public const string SqlSelectInstancesRecoverableFiredTriggers = "SELECT * FROM {0}FIRED_TRIGGERS" + Sched + " AND INSTANCE_NAME = @instanceName AND REQUESTS_RECOVERY = @requestsRecovery";
        public const string SqlSelectFiredTriggerInstanceNames = "SELECT DISTINCT INSTANCE_NAME FROM {0}FIRED_TRIGGERS" + Sched;
        public const string SqlDeleteFiredTrigger = "DELETE FROM {0}FIRED_TRIGGERS" + Sched + " AND ENTRY_ID = @triggerEntryId";
        public const string SqlDeleteInstancesFiredTriggers = "DELETE FROM {0}FIRED_TRIGGERS" + Sched + " AND INSTANCE_NAME = @instanceName";
        public const string SqlDeleteFiredTriggers = "DELETE FROM {0}FIRED_TRIGGERS" + Sched;

        // scheduler state
        public const string SqlInsertSchedulerState = "INSERT INTO {0}SCHEDULER_STATE (SCHED_NAME, INSTANCE_NAME, LAST_CHECKIN_TIME, CHECKIN_INTERVAL) VALUES ({1}, @instanceName, @lastCheckinTime, @checkinInterval)";
        public const string SqlUpdateSchedulerState = "UPDATE {0}SCHEDULER_STATE SET LAST_CHECKIN_TIME = @lastCheckinTime" + Sched + " AND INSTANCE_NAME = @instanceName";
        public const string SqlSelectSchedulerState = "SELECT * FROM {0}SCHEDULER_STATE" + Sched + " AND INSTANCE_NAME = @instanceName";
        public const string SqlSelectSchedulerStates = "SELECT * FROM {0}SCHEDULER_STATE" + Sched;
        public const string SqlDeleteSchedulerState = "DELETE FROM {0}SCHEDULER_STATE" + Sched + " AND INSTANCE_NAME = @instanceName";
    }
}

namespace Quartz.Impl.Matchers
{
    /// <summary>How a matcher compares a group name with its value.</summary>
    [Serializable]
    public class StringOperator
    {
        public static readonly StringOperator Equality = new StringOperator("Equality", (v, c) => v == c);
        public static readonly StringOperator StartsWith = new StringOperator("StartsWith", (v, c) => v != null && v.StartsWith(c, StringComparison.Ordinal));
        public static readonly StringOperator EndsWith = new StringOperator("EndsWith", (v, c) => v != null && v.EndsWith(c, StringComparison.Ordinal));
        public static readonly StringOperator Contains = new StringOperator("Contains", (v, c) => v != null && v.Contains(c));
        public static readonly StringOperator Anything = new StringOperator("Anything", (v, c) => true);

        private readonly string name;
        private readonly Func<string, string, bool> evaluate;

        private StringOperator(string name, Func<string, string, bool> evaluate)
        {
            this.name = name;
            this.evaluate = evaluate;
        }

        public bool Evaluate(string value, string compareTo)
        {
            return evaluate(value, compareTo);
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>Matches the keys whose group compares to a value (equal, starts with ...).</summary>
    [Serializable]
    public class GroupMatcher<TKey> : IMatcher<TKey> where TKey : Util.Key<TKey>
    {
        private readonly string compareTo;
        private readonly StringOperator compareWith;

        protected GroupMatcher(string compareTo, StringOperator compareWith)
        {
            if (compareTo == null)
            {
                throw new ArgumentNullException("compareTo", "CompareTo value cannot be null!");
            }
            if (compareWith == null)
            {
                throw new ArgumentNullException("compareWith", "CompareWith operator cannot be null!");
            }
            this.compareTo = compareTo;
            this.compareWith = compareWith;
        }

        public static GroupMatcher<TKey> GroupEquals(string compareTo)
        {
            return new GroupMatcher<TKey>(compareTo, StringOperator.Equality);
        }

        public static GroupMatcher<TKey> GroupStartsWith(string compareTo)
        {
            return new GroupMatcher<TKey>(compareTo, StringOperator.StartsWith);
        }

        public static GroupMatcher<TKey> GroupEndsWith(string compareTo)
        {
            return new GroupMatcher<TKey>(compareTo, StringOperator.EndsWith);
        }

        public static GroupMatcher<TKey> GroupContains(string compareTo)
        {
            return new GroupMatcher<TKey>(compareTo, StringOperator.Contains);
        }

        public static GroupMatcher<TKey> AnyGroup()
        {
            return new GroupMatcher<TKey>("", StringOperator.Anything);
        }

        public string CompareToValue
        {
            get { return compareTo; }
        }

        public StringOperator CompareWithOperator
        {
            get { return compareWith; }
        }

        public bool IsMatch(TKey key)
        {
            return key != null && compareWith.Evaluate(key.Group, compareTo);
        }

        public override bool Equals(object obj)
        {
            GroupMatcher<TKey> other = obj as GroupMatcher<TKey>;
            return other != null && other.compareWith == compareWith && other.compareTo == compareTo;
        }

        public override int GetHashCode()
        {
            return compareTo.GetHashCode() ^ compareWith.GetHashCode();
        }
    }
}
