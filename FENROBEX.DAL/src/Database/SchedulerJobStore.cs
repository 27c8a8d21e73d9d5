using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Quartz;
using Quartz.Collection;
using Quartz.Core;
using Quartz.Impl.AdoJobStore;
using Quartz.Spi;
using Quartz.Util;

using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common;


using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DAL.DalComponents.Shared;
using Trigger = Quartz.Trigger;

namespace FENROBEX.DAL.Database
{
    /// <summary>
    /// Job store that persists the scheduler data in the database.
    /// </summary>
    public class SchedulerJobStore : DbDALComponent, IJobStore
    {
        #region States

        /// <summary>
        /// Stored in Scd_Triggers.TriggerState for a trigger that may be acquired.
        /// DB_SelectTriggerToAcquire selects only rows in this state, and both misfire queries
        /// search for it as well.
        /// </summary>
        public const string STATE_WAITING = "WAITING";

        /// <summary>
        /// Nothing in this class writes this state. It is only searched for, together with WAITING,
        /// by DB_SelectMisfiredTriggersInStates and DB_CountMisfiredTriggersInStates.
        /// </summary>
        public const string STATE_MISFIRED = "MISFIRED";

        /// <summary>
        /// Sentinel group name. PauseAll inserts it into Scd_PausedTriggerGroups and ResumeAll
        /// deletes it. While the row exists, StoreTrigger also inserts a new trigger's own group as
        /// paused and stores the trigger as PAUSED.
        /// </summary>
        public const string ALL_GROUPS_PAUSED = "_$_ALL_GROUPS_PAUSED_$_";

        /// <summary>
        /// Set by AcquireNextTrigger when it claims a WAITING trigger. TriggerFired returns null
        /// unless the trigger is still in this state. ReleaseAcquiredTrigger moves it back to
        /// WAITING, and RecoverJobs resets it to WAITING at startup.
        /// </summary>
        public const string STATE_ACQUIRED = "ACQUIRED";

        /// <summary>
        /// Written by the pause methods and by StoreTrigger when the trigger's group is paused.
        /// Only the resume methods move a trigger out of it, and only through a conditional update
        /// from this exact state.
        /// </summary>
        public const string STATE_PAUSED = "PAUSED";

        /// <summary>
        /// Written when a trigger has no next fire time after firing or misfire handling, or by the
        /// SetTriggerComplete instructions. RecoverJobs deletes every trigger in this state at
        /// startup.
        /// </summary>
        public const string STATE_COMPLETE = "COMPLETE";

        /// <summary>
        /// Only read by GetTriggerState, which reports it as TriggerState.None. Nothing in this
        /// class writes it.
        /// </summary>
        public const string STATE_DELETED = "DELETED";

        /// <summary>
        /// A paused trigger whose stateful job is executing. Resuming moves it to BLOCKED or
        /// WAITING, depending on CheckBlockedState. RecoverJobs turns it into PAUSED at startup.
        /// </summary>
        public const string STATE_PAUSED_BLOCKED = "PAUSED_BLOCKED";

        /// <summary>
        /// Given to the other WAITING or ACQUIRED triggers of a stateful job while one of its
        /// triggers runs. TriggeredJobComplete turns them back to WAITING, and RecoverJobs does the
        /// same at startup.
        /// </summary>
        public const string STATE_BLOCKED = "BLOCKED";

        /// <summary>
        /// Written when the job of a fired trigger cannot be loaded, or by the SetTriggerError and
        /// SetAllJobTriggersError instructions. No method here moves a trigger out of it.
        /// </summary>
        public const string STATE_ERROR = "ERROR";

        /// <summary>
        /// Used only as the State of Scd_FiredTriggers rows written by TriggerFired. It is never
        /// written to Scd_Triggers.
        /// </summary>
        public const string STATE_EXECUTING = "EXECUTING";

        /// <summary>
        /// Chosen only for a SimpleTrigger without additional properties. The details then live in
        /// Scd_Triggers_Simple, and DB_SelectTrigger reads that table when the TriggerType column
        /// holds this value.
        /// </summary>
        public const string TRIGGER_TYPE_SIMPLE = "SIMPLE";

        /// <summary>
        /// Chosen only for a CronTrigger without additional properties. The cron expression and
        /// time zone id then live in Scd_Triggers_Cron.
        /// </summary>
        public const string TRIGGER_TYPE_CRON = "CRON";

        /// <summary>
        /// Used for every other trigger, including simple or cron triggers that carry additional
        /// properties. The whole object is then serialized into Scd_Triggers_Blob.
        /// </summary>
        public const string TRIGGER_TYPE_BLOB = "BLOB";

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by Initialize and used to resolve stored JobClassName strings into Types when job
        /// details are read. It stays null until Initialize runs.
        /// </summary>
        private ITypeLoadHelper _TypeLoadHelper;

        /// <summary>
        /// Set by Initialize. It notifies the scheduler of scheduling changes and reports misfires
        /// to listeners, and it stays null until Initialize runs.
        /// </summary>
        private ISchedulerSignaler _Signaler;

        /// <summary>
        /// Created and started only in SchedulerStarted. Shutdown checks it for null, so shutting
        /// down a store that never started does nothing.
        /// </summary>
        private MisfireHandler _MisfireHandler;

        /// <summary>
        /// Name-keyed calendar cache. RetrieveCalendar and StoreCalendar fill it, and
        /// RemoveCalendar removes entries. It is used both by the scheduler's calls and by the
        /// misfire thread through DoUpdateOfMisfiredTrigger.
        /// </summary>
        protected Dictionary<string, ICalendar> _CalendarCache = new Dictionary<string, ICalendar>();

        /// <summary>
        /// Written into the InstanceName column of every fired-trigger row and used as the prefix
        /// of fire instance ids. Recovery selects fired rows that match it.
        /// </summary>
        protected string _InstanceID;

        /// <summary>
        /// Only used to build the misfire handler thread's name.
        /// </summary>
        protected string _InstanceName;

        /// <summary>
        /// Copied into the misfire handler thread's IsBackground flag when the handler is
        /// constructed.
        /// </summary>
        private bool _MakeThreadsDaemons;

        /// <summary>
        /// When true, DoRecoverMisfires first counts misfired triggers and skips the recovery
        /// transaction if the count is zero. When false, it uses int.MaxValue as the count and
        /// always runs recovery.
        /// </summary>
        private bool _DoubleCheckLockMisfireHandler = true;

        /// <summary>
        /// Defaults to one minute. It sets how far past its next fire time a trigger must be before
        /// it counts as misfired, and it is also the misfire handler's normal sleep period.
        /// </summary>
        private TimeSpan _MisfireThreshold = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Defaults to ten seconds. After a failed pass, the misfire handler sleeps for at least
        /// this long.
        /// </summary>
        private TimeSpan _DBRetryInterval = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Cap on how many misfired triggers one handler pass processes. Startup recovery ignores
        /// it by passing -1.
        /// </summary>
        protected int _MaxToRecoverAtATime = 20;

        #endregion

        #region Constructor


        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerJobStore"/> class.
        /// </summary>
        /// <param name="Parent">DAL Parent</param>
        public SchedulerJobStore(DbDAL Parent)
            : base(Parent)
        {
        }

        #endregion

        #region Non Private Fields

        /// <summary>
        /// Overridable accessor that every job-detail read goes through, except RetrieveBasicJob,
        /// which uses Type.GetType.
        /// </summary>
        protected virtual ITypeLoadHelper TypeLoadHelper
        {
            get { return _TypeLoadHelper; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read once, in the MisfireHandler constructor. A change made after SchedulerStarted does
        /// not reach the thread that is already running.
        /// </summary>
        public bool MakeThreadsDaemons
        {
            get { return _MakeThreadsDaemons; }
            set { _MakeThreadsDaemons = value; }
        }

        /// <summary>
        /// ID of this scheduler instance
        /// </summary>
        public virtual string InstanceID
        {
            get { return _InstanceID; }
            set { _InstanceID = value; }
        }

        /// <summary>
        /// Name of this scheduler instance
        /// </summary>
        public virtual string InstanceName
        {
            get { return _InstanceName; }
            set { _InstanceName = value; }
        }

        /// <summary>
        /// Read on every pass of DoRecoverMisfires, so a change takes effect on the handler's next
        /// pass.
        /// </summary>
        public bool DoubleCheckLockMisfireHandler
        {
            get { return _DoubleCheckLockMisfireHandler; }
            set { _DoubleCheckLockMisfireHandler = value; }
        }

        /// <summary>
        /// Marks the value to be read as milliseconds when it is set from configuration.
        /// </summary>
        [TimeSpanParseRule(TimeSpanParseRule.Milliseconds)]
        public virtual TimeSpan MisfireThreshold
        {
            get { return _MisfireThreshold; }
            set
            {
                // Rejects anything below one millisecond, including zero and negative spans.
                // Because of this, and the one-minute default, the threshold is always positive
                // when MisfireTime reads it.
                if (value.TotalMilliseconds < 1)
                {
                    throw new ArgumentException("MisfireThreshold must be larger than 0");
                }
                _MisfireThreshold = value;
            }
        }

        /// <summary>
        /// Cutoff below which a trigger's NextFireTime counts as misfired. Example: at 12:00:00 UTC
        /// with the 60 s default, the cutoff is 11:59:00, so a trigger due at 11:58:30 is left for
        /// misfire handling and one due at 11:59:30 can still be acquired.
        /// </summary>
        protected virtual DateTime MisfireTime
        {
            get
            {
                DateTime misfireTime = DateTime.UtcNow;
                if (MisfireThreshold > TimeSpan.Zero)
                {
                    // Subtracts the threshold by adding its negated total milliseconds.
                    misfireTime = misfireTime.AddMilliseconds(-1*MisfireThreshold.TotalMilliseconds);
                }
                return misfireTime;
            }
        }

        /// <summary>
        /// The DB Retry interval.
        /// </summary>
        [TimeSpanParseRule(TimeSpanParseRule.Milliseconds)]
        public virtual TimeSpan DBRetryInterval
        {
            // Used only by the misfire handler, as the lower bound of its sleep after a failed
            // pass.
            get { return _DBRetryInterval; }
            set { _DBRetryInterval = value; }
        }

        /// <summary>
        /// Get or set the maximum number of misfired triggers this job store should recover at one time.
        /// </summary>
        public virtual int MaxMisfiresToHandleAtATime
        {
            // Passed as the row limit to DB_SelectMisfiredTriggersInStates. A negative value means
            // no limit. With 0, any misfired row makes the scan report more work while processing
            // none.
            get { return _MaxToRecoverAtATime; }
            set { _MaxToRecoverAtATime = value; }
        }

        /// <summary>
        /// Tells whether this store supports persistence.
        /// </summary>
        public bool SupportsPersistence
        {
            // Always true, because every object is kept in database tables.
            get { return true; }
        }

        #endregion

        #region IJobStore methods

        /// <summary>
        /// Must run before SchedulerStarted, because recovery reads job types through the helper
        /// and notifies through the signaler.
        /// </summary>
        public void Initialize(ITypeLoadHelper LoadHelper, ISchedulerSignaler Signaler)
        {
            _TypeLoadHelper = LoadHelper;
            _Signaler = Signaler;
        }

        /// <summary>
        /// Runs startup recovery first, then starts the misfire thread. A recovery failure of
        /// SchedulerException type, which includes JobPersistenceException, is swallowed so the
        /// handler still starts.
        /// </summary>
        public void SchedulerStarted()
        {
            try
            {
                RecoverJobs();
            }
            catch (SchedulerException)
            {
            }

            // The handler is created only here. Its constructor reads InstanceName, InstanceID and
            // MakeThreadsDaemons, so those must be set before the scheduler starts.
            _MisfireHandler = new MisfireHandler(this);
            _MisfireHandler.Initialize();
        }

        /// <summary>
        /// Stops the misfire handler.
        /// </summary>
        public void Shutdown()
        {
            // A store whose scheduler never started has no handler, so this check makes Shutdown a
            // no-op in that case.
            if (_MisfireHandler != null)
            {
                _MisfireHandler.Shutdown();
            }
        }

        /// <summary>
        /// Clean up all volatile trigger and jobs
        /// </summary>
        protected virtual void CleanVolatileTriggerAndJobs()
        {
            // Removes every trigger and job flagged IsVolatile, then deletes the volatile
            // fired-trigger rows. Both key lists are read before anything is deleted.
            using (DataAgent DataAgent = NewDataAgent())
            {
                try
                {
                    Key[] volatileTriggers = DB_SelectVolatileTriggers(DataAgent);
                    Key[] volatileJobs = DB_SelectVolatileJobs(DataAgent);

                    for (int i = 0; i < volatileTriggers.Length; i++)
                    {
                        // Triggers go first, so RemoveTrigger's orphan check can already drop
                        // non-durable jobs. Each call runs its own transaction on the shared
                        // agent.
                        RemoveTrigger(DataAgent, volatileTriggers[i].Name, volatileTriggers[i].Group);
                    }
                    for (int i = 0; i < volatileJobs.Length; i++)
                    {
                        // RemoveJob also deletes any triggers still pointing at the job. It is
                        // called even for jobs that the trigger pass has already removed.
                        RemoveJob(DataAgent, volatileJobs[i].Name, volatileJobs[i].Group);
                    }

                    DB_DeleteVolatileFiredTriggers(DataAgent);
                }
                catch (Exception Ex)
                {
                    // Any failure stops the cleanup part way. Rows removed by earlier
                    // RemoveTrigger or RemoveJob calls stay removed, since each of those committed
                    // on its own.
                    throw new JobPersistenceException("Couldn't clean volatile data: " + Ex.Message, Ex);
                }
            }
        }

        /// <summary>
        /// Entry point for adding a new job together with its first trigger. Both are written
        /// through one agent in one transaction.
        /// </summary>
        public void StoreJobAndTrigger(SchedulingContext Ctx, JobDetail NewJob, Trigger NewTrigger)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                StoreJobAndTrigger(DataAgent, NewJob, NewTrigger);
            }
        }

        protected void StoreJobAndTrigger(DataAgent DataAgent, JobDetail NewJob, Trigger NewTrigger)
        {
            // Checked before any connection is opened. Error code 100 identifies this mismatch to
            // callers.
            if (NewJob.Volatile && !NewTrigger.Volatile)
            {
                JobPersistenceException Ex = new JobPersistenceException("Cannot associate non-volatile trigger with a volatile job!");
                Ex.ErrorCode = 100;
                throw Ex;
            }

            // Job and trigger are written in one transaction. With ReplaceExisting false for both,
            // an existing job or trigger aborts the whole operation and rolls back.
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                // The job is written first because the trigger row refers to it by JobName and
                // JobGroup. StoreTrigger is given this JobDetail, so it does not look the job up
                // again.
                StoreJob(DataAgent, NewJob, false);
                StoreTrigger(DataAgent, NewTrigger, NewJob, false, STATE_WAITING, false, false);
                DataAgent.CommitTransaction();
            }
            catch
            {
                // The original exception is rethrown unchanged after the rollback.
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Not supported by this store.
        /// </summary>
        /// <param name="ctxt"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool IsJobGroupPaused(SchedulingContext ctxt, string groupName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported by this store.
        /// </summary>
        /// <param name="ctxt"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool IsTriggerGroupPaused(SchedulingContext ctxt, string groupName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Public form that opens a fresh agent. Insert-or-update logic lives in the overload
        /// below.
        /// </summary>
        public void StoreJob(SchedulingContext Ctx, JobDetail NewJob, bool ReplaceExisting)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                StoreJob(DataAgent, NewJob, ReplaceExisting);
            }
        }

        /// <summary>
        /// Chooses between update and insert after an existence check. It begins no transaction
        /// itself; DB_InsertJobDetail and DB_UpdateJobDetail each begin their own.
        /// </summary>
        protected void StoreJob(DataAgent DataAgent, JobDetail NewJob, bool ReplaceExisting)
        {
            DataAgent.OpenConnection();
            try
            {
                bool existingJob = JobExists(DataAgent, NewJob.Name, NewJob.Group);
                if (existingJob)
                {
                    if (!ReplaceExisting)
                    {
                        // This exception is raised inside the try, so the catch below wraps it
                        // into a JobPersistenceException with the "Couldn't store job" message.
                        throw new ObjectAlreadyExistsException(NewJob);
                    }
                    DB_UpdateJobDetail(DataAgent, NewJob);
                }
                else
                {
                    DB_InsertJobDetail(DataAgent, NewJob);
                }
            }
            catch (IOException ioe)
            {
                throw new JobPersistenceException("Couldn't store job: " + ioe.Message, ioe);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't store job: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Remove (delete) the <see cref="IJob"/> with the given
        /// name, and any <see cref="Trigger" /> s that reference
        /// it.
        /// 
        /// <para>
        /// If removal of the <see cref="IJob" /> results in an empty group, the
        /// group should be removed from the <see cref="IJobStore" />'s list of
        /// known group names.
        /// </para>
        /// </summary>
        /// <returns>
        /// <code>true</code> if a <see cref="IJob" /> with the given name &amp;
        /// group was found and removed from the store.
        /// </returns>
        public bool RemoveJob(SchedulingContext Ctx, string JobName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // The job's triggers, its listeners and the job row are removed through this one
                // agent.
                return RemoveJob(DataAgent, JobName, GroupName);
            }
        }

        /// <summary> <para>
        /// Delete a job and its listeners.
        /// </para>
        /// </summary>
        /// <returns> whether the job(s) existed and were removed </returns>
        bool RemoveJob(DataAgent DataAgent, string JobName, string GroupName)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                // All trigger keys are read into an array before any delete, so the reader is
                // closed before the delete commands run.
                Key[] triggerKeys = DB_SelectTriggerNamesForJob(DataAgent, JobName, GroupName);
                int i;
                for (i = 0; i < triggerKeys.Length; i++)
                {
                    DeleteTriggerAndChildren(DataAgent, triggerKeys[i].Name, triggerKeys[i].Group);
                }
                // The job is deleted last, after every trigger that refers to it is gone.
                bool bDeleteJob = DeleteJobAndChildren(DataAgent, JobName, GroupName);
                DataAgent.CommitTransaction();
                return bDeleteJob;
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                // Any failure, including one inside the nested helpers, rolls back and is wrapped
                // with the "Couldn't remove job" message.
                throw new JobPersistenceException("Couldn't remove job: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Deletes the listener rows first, then the job row together with its parameters through
        /// DB_DeleteJobDetail. The result is true when that call returns a positive number.
        /// </summary>
        private bool DeleteJobAndChildren(DataAgent DataAgent, string JobName, string GroupName)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                DB_DeleteJobListeners(DataAgent, JobName, GroupName);
                bool bDeleteJob = (DB_DeleteJobDetail(DataAgent, JobName, GroupName) > 0);
                DataAgent.CommitTransaction();
                return bDeleteJob;
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// A trigger's detail row lives in exactly one of three type tables, then its listener
        /// rows, then the Scd_Triggers row. Children are deleted before the parent row. The result
        /// is true when the Scd_Triggers delete removed a row.
        /// </summary>
        private bool DeleteTriggerAndChildren(DataAgent DataAgent, string TriggerName, string TriggerGroupName)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                // The && short-circuits: the cron table is tried only if the simple delete removed
                // nothing, and the blob table only if both removed nothing. Example: for a cron
                // trigger, the simple delete returns 0, the cron delete returns 1, and the blob
                // delete is skipped.
                if (DB_DeleteSimpleTrigger(DataAgent, TriggerName, TriggerGroupName) == 0 && DB_DeleteCronTrigger(DataAgent, TriggerName, TriggerGroupName) == 0)
                {
                    DB_DeleteBlobTrigger(DataAgent, TriggerName, TriggerGroupName);
                }
                DB_DeleteTriggerListeners(DataAgent, TriggerName, TriggerGroupName);
                bool bDeleteTrigger = (DB_DeleteTrigger(DataAgent, TriggerName, TriggerGroupName) > 0);
                DataAgent.CommitTransaction();
                return bDeleteTrigger;
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Retrieve the <see cref="IJob"/> for the given
        /// <see cref="IJob" />.
        /// </summary>
        /// <returns>
        /// The desired <see cref="IJob" />, or null if there is no match.
        /// </returns>
        public JobDetail RetrieveJob(SchedulingContext Ctx, string JobName, string GroupName)
        {
            // Loads the full job, including its JobParameters entry and listener names.
            using (DataAgent DataAgent = NewDataAgent())
            {
                return RetrieveJob(DataAgent, JobName, GroupName);
            }
        }

        /// <summary>
        /// Loads the job row, then adds each stored listener name to it. If no job row exists,
        /// DB_SelectJobDetail returns null; with no listener rows for that key, the loop adds
        /// nothing and null is returned.
        /// </summary>
        protected JobDetail RetrieveJob(DataAgent DataAgent, string JobName, string GroupName)
        {

            DataAgent.OpenConnection();
            try
            {
                JobDetail job = DB_SelectJobDetail(DataAgent, JobName, GroupName, TypeLoadHelper);
                string[] jobListeners = DB_SelectJobListeners(DataAgent, JobName, GroupName);
                for (int i = 0; i < jobListeners.Length; i++)
                {
                    job.AddJobListener(jobListeners[i]);
                }
                return job;
            }
            catch (IOException ioe)
            {
                throw new JobPersistenceException(
                    "Couldn't retrieve job because the BLOB couldn't be deserialized: " + ioe.Message, ioe,
                    410);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't retrieve job: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Same as RetrieveJob, but the JobParameters entry is limited to the parameter names in
        /// JobParameters. A null or empty list loads all parameters.
        /// </summary>
        public JobDetail RetrieveJob(string JobName, string GroupName, List<string> JobParameters)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return RetrieveJob(DataAgent, JobName, GroupName, JobParameters);
            }
        }

        /// <summary>
        /// Differs from the overload above only in which DB_SelectJobDetail variant it calls. See
        /// that variant for how the parameter filter is applied.
        /// </summary>
        protected JobDetail RetrieveJob(DataAgent DataAgent, string JobName, string GroupName, List<string> JobParameters)
        {
            DataAgent.OpenConnection();
            try
            {
                JobDetail job = DB_SelectJobDetail(DataAgent, JobName, GroupName, JobParameters, TypeLoadHelper);
                string[] jobListeners = DB_SelectJobListeners(DataAgent, JobName, GroupName);
                for (int i = 0; i < jobListeners.Length; ++i)
                {
                    job.AddJobListener(jobListeners[i]);
                }
                return job;
            }
            catch (IOException ioe)
            {
                throw new JobPersistenceException(
                    "Couldn't retrieve job because the BLOB couldn't be deserialized: " + ioe.Message, ioe,
                    410);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't retrieve job: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }


        /// <summary>
        /// Loads a job without adding a JobParameters entry to its JobDataMap.
        /// </summary>
        public JobDetail RetrieveBasicJob(string JobName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return RetrieveBasicJob(DataAgent, JobName, GroupName);
            }
        }

        /// <summary>
        /// Uses DB_SelectJobBasicDetail, which resolves the job type with Type.GetType instead of
        /// the type load helper and skips the parameter table. Listener names are still added.
        /// </summary>
        protected JobDetail RetrieveBasicJob(DataAgent DataAgent, string JobName, string GroupName)
        {
            DataAgent.OpenConnection();
            try
            {
                JobDetail job = DB_SelectJobBasicDetail(DataAgent, JobName, GroupName, TypeLoadHelper);
                string[] jobListeners = DB_SelectJobListeners(DataAgent, JobName, GroupName);
                for (int i = 0; i < jobListeners.Length; ++i)
                {
                    job.AddJobListener(jobListeners[i]);
                }
                return job;
            }
            catch (IOException ioe)
            {
                throw new JobPersistenceException(
                    "Couldn't retrieve job because the BLOB couldn't be deserialized: " + ioe.Message, ioe,
                    410);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't retrieve job: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }


        /// <summary>
        /// Looks up the job through the trigger's JobName and JobGroup and requests WAITING as the
        /// starting state. StoreTrigger may change that state to PAUSED, BLOCKED or PAUSED_BLOCKED.
        /// </summary>
        public void StoreTrigger(SchedulingContext Ctx, Trigger NewTrigger, bool ReplaceExisting)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                StoreTrigger(DataAgent, NewTrigger, null, ReplaceExisting, STATE_WAITING, false, false);
            }
        }

        /// <summary>
        /// Storing a trigger.
        /// </summary>
        /// <param name="NewTrigger">The newTrigger.</param>
        /// <param name="Job">The job.</param>
        /// <param name="ReplaceExisting">if set to <c>true</c>.</param>
        /// <param name="State">The STATE.</param>
        /// <param name="ForceState">if set to <c>true</c>.</param>
        /// <param name="Recovering">if set to <c>true</c>.</param>
        /// <remarks>
        /// If existing job, hence no job on param list
        /// </remarks>
        protected virtual void StoreTrigger(DataAgent DataAgent, Trigger NewTrigger, JobDetail Job, bool ReplaceExisting, string State, bool ForceState, bool Recovering)
        {
            DataAgent.OpenConnection();
            try
            {
                // Checked before the transaction begins. An ObjectAlreadyExistsException thrown
                // here is outside the inner try, so it reaches the caller unwrapped after the
                // connection closes.
                bool existingTrigger = TriggerExists(DataAgent, NewTrigger.Name, NewTrigger.Group);
                if (existingTrigger && !ReplaceExisting)
                {
                    throw new ObjectAlreadyExistsException(NewTrigger);
                }

                DataAgent.BeginTransaction();
                try
                {
                    if (!ForceState)
                    {
                        // A trigger in an explicitly paused group starts paused.
                        bool shouldBepaused = DB_IsTriggerGroupPaused(DataAgent, NewTrigger.Group);

                        if (!shouldBepaused)
                        {
                            // When PauseAll's sentinel row exists, the trigger's own group is
                            // recorded as paused as well. Example: after PauseAll, storing a
                            // trigger in group "reports" inserts a "reports" row and stores the
                            // trigger as PAUSED.
                            shouldBepaused = DB_IsTriggerGroupPaused(DataAgent, ALL_GROUPS_PAUSED);

                            if (shouldBepaused)
                            {
                                DB_InsertPausedTriggerGroup(DataAgent, NewTrigger.Group);
                            }
                        }

                        // Only WAITING or ACQUIRED becomes PAUSED. Requested states such as
                        // COMPLETE or BLOCKED are kept.
                        if (shouldBepaused && (State.Equals(STATE_WAITING) || State.Equals(STATE_ACQUIRED)))
                        {
                            State = STATE_PAUSED;
                        }
                    }

                    // Callers that already hold the job pass it in. Otherwise it is loaded here
                    // with its parameters, inside the open transaction.
                    if (Job == null)
                    {
                        Job = DB_SelectJobDetail(DataAgent, NewTrigger.JobName, NewTrigger.JobGroup, TypeLoadHelper);
                    }
                    // Raised inside the inner try, so the rollback runs and the message is wrapped
                    // once more with the trigger and job names.
                    if (Job == null)
                    {
                        throw new JobPersistenceException("The job (" + NewTrigger.FullJobName + ") referenced by the trigger does not exist.");
                    }
                    // Same rule that StoreJobAndTrigger checks up front, applied here to every
                    // stored trigger.
                    if (Job.Volatile && !NewTrigger.Volatile)
                    {
                        throw new JobPersistenceException("It does not make sense to associate a non-volatile Trigger with a volatile Job!");
                    }

                    // Recovery stores skip this check. Otherwise a WAITING or PAUSED trigger
                    // becomes BLOCKED or PAUSED_BLOCKED while a stateful fired record exists for
                    // the job.
                    if (Job.Stateful && !Recovering)
                    {
                        State = CheckBlockedState(DataAgent, Job.Name, Job.Group, State);
                    }

                    if (existingTrigger)
                    {
                        // These type tests must match those in DB_UpdateTrigger and
                        // DB_InsertTrigger, so the TriggerType column always names the table that
                        // holds the detail row.
                        if (NewTrigger is SimpleTrigger && !NewTrigger.HasAdditionalProperties)
                        {
                            DB_UpdateSimpleTrigger(DataAgent, (SimpleTrigger)NewTrigger);
                        }
                        else if (NewTrigger is CronTrigger && !NewTrigger.HasAdditionalProperties)
                        {
                            DB_UpdateCronTrigger(DataAgent, (CronTrigger)NewTrigger);
                        }
                        else
                        {
                            DB_UpdateBlobTrigger(DataAgent, NewTrigger);
                        }
                        // On update, the detail row is written first and the main row after it.
                        // DB_UpdateTrigger also replaces the listener rows.
                        DB_UpdateTrigger(DataAgent, NewTrigger, State, Job);
                    }
                    else
                    {
                        // On insert, the main row comes first, so the detail row that follows
                        // refers to a trigger that already exists.
                        DB_InsertTrigger(DataAgent, NewTrigger, State, Job);

                        if (NewTrigger is SimpleTrigger && !NewTrigger.HasAdditionalProperties)
                        {
                            DB_InsertSimpleTrigger(DataAgent, (SimpleTrigger)NewTrigger);
                        }
                        else if (NewTrigger is CronTrigger && !NewTrigger.HasAdditionalProperties)
                        {
                            DB_InsertCronTrigger(DataAgent, (CronTrigger)NewTrigger);
                        }
                        else
                        {
                            DB_InsertBlobTrigger(DataAgent, NewTrigger);
                        }

                    }

                    DataAgent.CommitTransaction();
                }
                catch (Exception ex)
                {
                    DataAgent.RollbackTransaction();
                    // The message is formatted with the invariant culture and names both the
                    // trigger and its job. The original exception is kept as the inner exception.
                    string message = String.Format(CultureInfo.InvariantCulture, "Couldn't store trigger '{0}' for '{1}' job: {2}", NewTrigger.Name, NewTrigger.JobName, ex.Message);
                    throw new JobPersistenceException(message, ex);
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary> 
        /// Remove (delete) the <see cref="Trigger" /> with the
        /// given name.
        /// 
        /// <para>
        /// If removal of the <see cref="Trigger" /> results in an empty group, the
        /// group should be removed from the <see cref="IJobStore" />'s list of
        /// known group names.
        /// </para>
        /// 
        /// <para>
        /// If removal of the <see cref="Trigger" /> results in an 'orphaned' <see cref="IJob" />
        /// that is not 'durable', then the <see cref="IJob" /> should be deleted
        /// also.
        /// </para>
        /// </summary>
        /// <returns>
        /// <code>true</code> if a <see cref="Trigger" /> with the given
        /// name &amp; group was found and removed from the store.
        /// </returns>
        public bool RemoveTrigger(SchedulingContext Ctx, string TriggerName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Deletes the trigger and, if that leaves a non-durable job with no triggers, the
                // job as well.
                return RemoveTrigger(DataAgent, TriggerName, GroupName);
            }
        }

        /// <summary>
        /// The job is read through a join on the trigger row, so it has to be fetched while that
        /// row still exists.
        /// </summary>
        protected bool RemoveTrigger(DataAgent DataAgent, string TriggerName, string GroupName)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            bool bRemovedTrigger;

            try
            {
                // this must be called before we delete the trigger, obviously
                JobDetail JobDetail = DB_SelectJobForTrigger(DataAgent, TriggerName, GroupName, TypeLoadHelper);

                // The result reflects only whether the Scd_Triggers row was deleted. Whether the
                // job was also removed is not reported.
                bRemovedTrigger = DeleteTriggerAndChildren(DataAgent, TriggerName, GroupName);

                // Orphan cleanup applies to non-durable jobs only. Example: a non-durable job with
                // triggers A and B keeps running after A is removed, since one trigger is left;
                // removing B leaves 0, so the job and its listeners are deleted.
                if (JobDetail != null && !JobDetail.Durable)
                {
                    int nLeft = DB_SelectNumTriggersForJob(DataAgent, JobDetail.Name, JobDetail.Group);
                    if (nLeft == 0)
                    {
                        DeleteJobAndChildren(DataAgent, JobDetail.Name, JobDetail.Group);
                    }
                }

                DataAgent.CommitTransaction();
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                // Any failure, including one from a nested helper, rolls back everything this
                // method did.
                throw new JobPersistenceException("Couldn't remove trigger: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }

            // Returned after the finally block has closed the connection.
            return bRemovedTrigger;
        }

        /// <summary> <para>
        /// Remove (delete) the <see cref="Trigger" /> with the
        /// given name, and store the new given one - which must
        /// be associated with the same job.
        /// </para></summary>
        /// <param name="Ctx"></param>
        /// <param name="TriggerName">The name of the <see cref="Trigger" /> to be removed.</param>
        /// <param name="GroupName">The group name of the <see cref="Trigger" /> to be removed.</param>
        /// <param name="NewTrigger">The new <see cref="Trigger" /> to be stored.</param>
        /// <returns>
        /// <code>true</code> if a <see cref="Trigger" /> with the given
        /// name &amp; group was found and removed from the store.
        /// </returns>
        public bool ReplaceTrigger(SchedulingContext Ctx, string TriggerName, string GroupName, Trigger NewTrigger)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Swaps one trigger for another on the same job through one agent.
                return ReplaceTrigger(DataAgent, TriggerName, GroupName, NewTrigger);
            }
        }

        /// <summary>
        /// If the old trigger exists, its job must match the new trigger's JobName and JobGroup,
        /// and the old trigger is deleted before the new one is stored. If it does not exist, the
        /// new trigger's job is looked up instead.
        /// </summary>
        protected bool ReplaceTrigger(DataAgent DataAgent, string TriggerName, string GroupName, Trigger NewTrigger)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                // this must be called before we delete the trigger, obviously
                JobDetail JobDetail = DB_SelectJobForTrigger(DataAgent, TriggerName, GroupName, TypeLoadHelper);

                bool bRemovedTrigger;

                if (JobDetail != null)
                {
                    // A mismatch throws inside the try, so the catch rolls back and wraps the
                    // error.
                    if (!NewTrigger.JobName.Equals(JobDetail.Name) || !NewTrigger.JobGroup.Equals(JobDetail.Group))
                        throw new JobPersistenceException("New trigger is not related to the same job as the old trigger.");

                    bRemovedTrigger = DeleteTriggerAndChildren(DataAgent, TriggerName, GroupName);
                }
                else 
                {
                    JobDetail = DB_SelectJobDetail(DataAgent, NewTrigger.JobName, NewTrigger.JobGroup, TypeLoadHelper);
                    if (JobDetail == null) 
                    {
                        // Neither the old trigger nor the new trigger's job exists. Nothing was
                        // written, and the method returns false after committing.
                        DataAgent.CommitTransaction();
                        return false;
                    } 
                    else 
                    {
                        // No old trigger was removed on this path, but the new trigger is still
                        // stored, and the method reports true.
                        bRemovedTrigger = true;
                    }
                }

                // The job is passed in, so StoreTrigger does not load it again. ReplaceExisting is
                // false, so a new trigger whose key is already taken makes the whole swap fail and
                // roll back.
                StoreTrigger(DataAgent, NewTrigger, JobDetail, false, STATE_WAITING, false, false);
                DataAgent.CommitTransaction();
                return bRemovedTrigger;
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't remove trigger: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Retrieve the given <see cref="Trigger" />.
        /// </summary>
        /// <returns>
        /// The desired <see cref="Trigger" />, or null if there is no
        /// match.
        /// </returns>
        public Trigger RetrieveTrigger(SchedulingContext Ctx, string TriggerName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Loads the trigger together with its stored listener names.
                return RetrieveTrigger(DataAgent, TriggerName, GroupName);
            }
        }

        /// <summary>
        /// Rebuilds the trigger from its rows, then replaces its listener names with those in
        /// Scd_TriggerListeners, so the result carries exactly the stored names. Null comes back
        /// when DB_SelectTrigger returns null.
        /// </summary>
        protected Trigger RetrieveTrigger(DataAgent DataAgent, string TriggerName, string GroupName)
        {
            DataAgent.OpenConnection();
            try
            {
                Trigger Trigger = DB_SelectTrigger(DataAgent, TriggerName, GroupName);
                if (Trigger == null)
                {
                    return null;
                }

                // Cleared first because a blob trigger is deserialized with whatever listener
                // names it had when it was serialized.
                Trigger.ClearAllTriggerListeners();
                string[] TriggerListeners = DB_SelectTriggerListeners(DataAgent, TriggerName, GroupName);
                for (int i = 0; i < TriggerListeners.Length; ++i)
                {
                    Trigger.AddTriggerListener(TriggerListeners[i]);
                }
                return Trigger;
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't retrieve trigger: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void StoreCalendar(SchedulingContext Ctx, string CalName, ICalendar Calendar, bool ReplaceExisting, bool UpdateTriggers)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Public entry. The overload below is also public and takes an existing agent.
                StoreCalendar(DataAgent, CalName, Calendar, ReplaceExisting, UpdateTriggers);
            }
        }

        /// <summary>
        /// Store the given <see cref="ICalendar"/>.
        /// </summary>
        /// <param name="DataAgent">The data agent</param>
        /// <param name="CalName">The name.</param>
        /// <param name="Calendar">The calendar.</param>
        /// <param name="ReplaceExisting">If true, any <see cref="ICalendar"/> existing
        ///           in the <see cref="IJobStore"/> with the same name will be
        ///           replaced.</param>
        /// <param name="UpdateTriggers">If true, any <see cref="Trigger"/>s existing
        /// in the <see cref="IJobStore"/> that reference an existing
        /// Calendar with the same name with have their next fire time
        /// re-computed with the new <see cref="ICalendar"/>.</param>
        public void StoreCalendar(DataAgent DataAgent, string CalName, ICalendar Calendar, bool ReplaceExisting, bool UpdateTriggers)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();
            try
            {
                bool existingCal = CalendarExists(DataAgent, CalName);
                if (existingCal && !ReplaceExisting)
                {
                    // Thrown inside the try, so the catch below wraps it into a
                    // JobPersistenceException and rolls back.
                    throw new ObjectAlreadyExistsException("Calendar with name '" + CalName + "' already exists.");
                }
                if (existingCal)
                {
                    // An update that touches no row counts as a failure.
                    if (DB_UpdateCalendar(DataAgent, CalName, Calendar) < 1)
                    {
                        throw new JobPersistenceException("Couldn't store calendar.  Update failed.");
                    }
                    if (UpdateTriggers)
                    {
                        // Each trigger that refers to this calendar recomputes its next fire time
                        // against the new calendar, using the misfire threshold. It is then stored
                        // again with replace true and WAITING requested, so the pause rules in
                        // StoreTrigger apply again.
                        Trigger[] triggers = DB_SelectTriggersForCalendar(DataAgent, CalName);
                        for (int i = 0; i < triggers.Length; i++)
                        {
                            triggers[i].UpdateWithNewCalendar(Calendar, MisfireThreshold);
                            StoreTrigger(DataAgent, triggers[i], null, true, STATE_WAITING, false, false);
                        }
                    }
                }
                else
                {
                    // An insert that adds no row counts as a failure.
                    if (DB_InsertCalendar(DataAgent, CalName, Calendar) < 1)
                    {
                        throw new JobPersistenceException("Couldn't store calendar.  Insert failed.");
                    }
                }
                // The cache entry is overwritten whether the calendar was inserted or replaced, so
                // RetrieveCalendar returns this instance without reading it back.
                _CalendarCache[CalName] = Calendar;
                // lazy caching
                DataAgent.CommitTransaction();
            }
            catch (IOException e)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't store calendar because the BLOB couldn't be serialized: " + e.Message, e);
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't store calendar: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Turns any database failure into a JobPersistenceException that names the calendar.
        /// </summary>
        protected virtual bool CalendarExists(DataAgent DataAgent, string CalName)
        {
            try
            {
                return DB_CalendarExists(DataAgent, CalName);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't determine calendar existence (" + CalName + "): " + e.Message, e);
            }
        }

        /// <summary> 
        /// Remove (delete) the <see cref="ICalendar" /> with the
        /// given name.
        /// 
        /// <para>
        /// If removal of the <see cref="ICalendar" /> would result in
        /// <see cref="Trigger" />s pointing to non-existent calendars, then a
        /// <see cref="JobPersistenceException" /> will be thrown.</para>
        /// </summary>
        /// <returns>
        /// <code>true</code> if a <see cref="ICalendar" /> with the given name
        /// was found and removed from the store.
        /// </returns>
        /// <param name="Ctx">Scheduling context</param>
        /// <param name="CalName"></param>
        public bool RemoveCalendar(SchedulingContext Ctx, string CalName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Removes the calendar only when no trigger refers to it.
                return RemoveCalendar(DataAgent, CalName);
            }
        }

        /// <summary>
        /// Refuses if any trigger row names the calendar. Otherwise it drops the cache entry and
        /// deletes the row, and returns true when a row was deleted. No transaction is started
        /// here.
        /// </summary>
        protected bool RemoveCalendar(DataAgent DataAgent, string CalName)
        {
            try
            {
                if (DB_CalendarIsReferenced(DataAgent, CalName))
                {
                    // Thrown inside the try, so it reaches callers wrapped once more with the
                    // "Couldn't remove calendar" message.
                    throw new JobPersistenceException("Calender cannot be removed if it referenced by a trigger!");
                }
                _CalendarCache.Remove(CalName);
                return (DB_DeleteCalendar(DataAgent, CalName) > 0);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't remove calendar: " + e.Message, e);
            }
        }

        /// <summary> 
        /// Retrieve the given <see cref="ICalendar" />.
        /// </summary>
        /// <returns>
        /// The desired <see cref="ICalendar" />, or null if there is no
        /// match.
        /// </returns>
        /// <param name="CalName">The name of the <see cref="ICalendar" /> to be retrieved.</param>
        public ICalendar RetrieveCalendar(SchedulingContext Ctx, string CalName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Served from the cache when possible.
                return RetrieveCalendar(DataAgent, CalName);
            }
        }

        /// <summary>
        /// A cached non-null calendar is returned without any query. On a miss, the row is read and
        /// whatever comes back, even null, is stored under the name. A cached null never counts as
        /// a hit, so a missing calendar is queried again on each call.
        /// </summary>
        protected ICalendar RetrieveCalendar(DataAgent DataAgent, string CalName)
        {
            ICalendar cal;
            if (_CalendarCache.TryGetValue(CalName, out cal) && cal != null)
            {
                return cal;
            }
            try
            {
                cal = DB_SelectCalendar(DataAgent, CalName);
                _CalendarCache[CalName] = cal;
                // lazy caching
                return cal;
            }
            catch (IOException ioe)
            {
                throw new JobPersistenceException("Couldn't retrieve calendar because the BLOB couldn't be deserialized: " + ioe.Message, ioe);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't retrieve calendar: " + e.Message, e);
            }
        }

        /// <summary> 
        /// Get the number of <see cref="IJob" />s that are
        /// stored in the <see cref="IJobStore" />.
        /// </summary>
        /// <param name="Ctx">Scheduling context</param>
        public int GetNumberOfJobs(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Counts rows in Scd_JobDetails.
                return GetNumberOfJobs(DataAgent);
            }
        }

        /// <summary>
        /// Runs a single COUNT query and wraps any failure.
        /// </summary>
        protected int GetNumberOfJobs(DataAgent DataAgent)
        {
            try
            {
                return DB_SelectNumJobs(DataAgent);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain number of jobs: " + e.Message, e);
            }
        }

        /// <summary> 
        /// Get the number of <see cref="Trigger" />s that are
        /// stored in the <see cref="IJobStore" />.
        /// </summary>
        public int GetNumberOfTriggers(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetNumberOfTriggers(DataAgent);
            }
        }

        /// <summary>
        /// Runs a single COUNT query over Scd_Triggers and wraps any failure.
        /// </summary>
        protected int GetNumberOfTriggers(DataAgent DataAgent)
        {
            try
            {
                return DB_SelectNumTriggers(DataAgent);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain number of triggers: " + e.Message, e);
            }
        }

        /// <summary>
        /// Get the number of <see cref="ICalendar" /> s that are
        /// stored in the <see cref="IJobStore" />.
        /// </summary>        
        public int GetNumberOfCalendars(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetNumberOfCalendars(DataAgent);
            }
        }

        /// <summary>
        /// Runs a single COUNT query over Scd_Calendars and wraps any failure.
        /// </summary>
        protected int GetNumberOfCalendars(DataAgent DataAgent)
        {
            try
            {
                return DB_SelectNumCalendars(DataAgent);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain number of calendars: " + e.Message, e);
            }
        }


        /// <summary> 
        /// Get the names of all of the <see cref="IJob" /> s that
        /// have the given group name.
        /// 
        /// <para>
        /// If there are no jobs in the given group name, the result should be a
        /// zero-length array (not <see langword="null" />).
        /// </para>
        /// </summary>        
        public string[] GetJobNames(SchedulingContext Ctx, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetJobNames(DataAgent, GroupName);
            }
        }

        /// <summary>
        /// The helper builds its result from a list, so an empty group yields a zero-length array,
        /// never null.
        /// </summary>
        protected string[] GetJobNames(DataAgent DataAgent, string GroupName)
        {
            try
            {
                return DB_SelectJobsInGroup(DataAgent, GroupName);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain job names: " + e.Message, e);
            }
        }


        /// <summary> 
        /// Get the names of all of the <see cref="Trigger" /> s
        /// that have the given group name.
        /// 
        /// If there are no triggers in the given group name, the result should be a
        /// zero-length array (not <see langword="null" />).
        /// </summary>
        public string[] GetTriggerNames(SchedulingContext Ctx, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetTriggerNames(DataAgent, GroupName);
            }
        }

        /// <summary>
        /// Lists trigger names by group only. Names in other groups are not included even when they
        /// are equal.
        /// </summary>
        protected string[] GetTriggerNames(DataAgent DataAgent, string GroupName)
        {
            try
            {
                return DB_SelectTriggersInGroup(DataAgent, GroupName);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain trigger names: " + e.Message, e);
            }
        }

        /// <summary> 
        /// Get the names of all of the <see cref="IJob" />
        /// groups.
        /// 
        /// <para>
        /// If there are no known group names, the result should be a zero-length
        /// array (not <see langword="null" />).
        /// </para>
        /// </summary>
        public string[] GetJobGroupNames(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetJobGroupNames(DataAgent);
            }
        }

        /// <summary>
        /// Groups are derived with DISTINCT from existing job rows, so a group is listed only while
        /// at least one job is in it.
        /// </summary>
        protected string[] GetJobGroupNames(DataAgent DataAgent)
        {
            try
            {
                return DB_SelectJobGroups(DataAgent);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain job groups: " + e.Message, e);
            }
        }

        /// <summary> 
        /// Get the names of all of the <see cref="Trigger" />
        /// groups.
        /// 
        /// <para>
        /// If there are no known group names, the result should be a zero-length
        /// array (not <see langword="null" />).
        /// </para>
        /// </summary>
        public string[] GetTriggerGroupNames(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetTriggerGroupNames(DataAgent);
            }
        }

        /// <summary>
        /// Groups come from existing trigger rows. PauseAll and ResumeAll walk this list, so groups
        /// with no triggers are never visited by them.
        /// </summary>
        protected string[] GetTriggerGroupNames(DataAgent DataAgent)
        {
            try
            {
                return DB_SelectTriggerGroups(DataAgent);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain trigger groups: " + e.Message, e);
            }
        }

        /// <summary> 
        /// Get the names of all of the <see cref="ICalendar" /> s
        /// in the <see cref="IJobStore" />.
        /// 
        /// <para>
        /// If there are no Calendars in the given group name, the result should be
        /// a zero-length array (not <see langword="null" />).
        /// </para>
        /// </summary>        
        public string[] GetCalendarNames(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetCalendarNames(DataAgent);
            }
        }

        /// <summary>
        /// Reads every calendar name. A zero-length array means no calendars.
        /// </summary>
        protected string[] GetCalendarNames(DataAgent DataAgent)
        {
            try
            {
                return DB_SelectCalendars(DataAgent);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain trigger groups: " + e.Message, e);
            }
        }

        /// <summary> <para>
        /// Get all of the Triggers that are associated to the given Job.
        /// </para>
        /// 
        /// <para>
        /// If there are no matches, a zero-length array should be returned.
        /// </para>
        /// </summary>
        public Trigger[] GetTriggersForJob(SchedulingContext Ctx, string JobName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetTriggersForJob(DataAgent, JobName, GroupName);
            }
        }

        /// <summary>
        /// Triggers whose type-specific row cannot be loaded are left out of the result by the
        /// helper.
        /// </summary>
        protected Trigger[] GetTriggersForJob(DataAgent DataAgent, string JobName, string GroupName)
        {
            try
            {
                return DB_SelectTriggersForJob(DataAgent, JobName, GroupName);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't obtain triggers for job: " + e.Message, e);
            }
        }

        /// <summary>
        /// Get the current state of the identified <see cref="Trigger" />.
        /// </summary>
        /// <seealso cref="TriggerState.Normal"/>
        /// <seealso cref="TriggerState.Paused"/>
        /// <seealso cref="TriggerState.Complete"/>
        /// <seealso cref="TriggerState.None"/>
        public TriggerState GetTriggerState(SchedulingContext Ctx, string TriggerName, string TriggerGroup)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetTriggerState(DataAgent, TriggerName, TriggerGroup);
            }
        }

        /// <summary>
        /// Maps stored state strings to TriggerState. Null and DELETED become None; BLOCKED and
        /// PAUSED_BLOCKED both become Blocked; WAITING, ACQUIRED and any other string become
        /// Normal.
        /// </summary>
        protected TriggerState GetTriggerState(DataAgent DataAgent, string TriggerName, string TriggerGroup)
        {
            try
            {
                string ts = DB_SelectTriggerState(DataAgent, TriggerName, TriggerGroup);

                if (ts == null)
                {
                    return TriggerState.None;
                }
                if (ts.Equals(STATE_DELETED))
                {
                    return TriggerState.None;
                }
                if (ts.Equals(STATE_COMPLETE))
                {
                    return TriggerState.Complete;
                }
                if (ts.Equals(STATE_PAUSED))
                {
                    return TriggerState.Paused;
                }
                if (ts.Equals(STATE_PAUSED_BLOCKED))
                {
                    return TriggerState.Blocked;
                }
                if (ts.Equals(STATE_ERROR))
                {
                    return TriggerState.Error;
                }
                if (ts.Equals(STATE_BLOCKED))
                {
                    return TriggerState.Blocked;
                }

                return TriggerState.Normal;
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't determine state of trigger (" + TriggerGroup + "." + TriggerName + "): " + e.Message, e);
            }
        }

        public void PauseTrigger(SchedulingContext Ctx, string TriggerName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Pauses one trigger through a fresh agent.
                PauseTrigger(DataAgent, TriggerName, GroupName);
            }
        }

        /// <summary>
        /// Opens, begins and commits nothing itself. Called from PauseJob or PauseJobGroup, it runs
        /// inside that method's transaction on the same agent.
        /// </summary>
        protected void PauseTrigger(DataAgent DataAgent, string TriggerName, string GroupName)
        {

            try
            {
                string ts = DB_SelectTriggerState(DataAgent, TriggerName, GroupName);

                // WAITING or ACQUIRED becomes PAUSED, and BLOCKED becomes PAUSED_BLOCKED.
                // COMPLETE, ERROR and the paused states are left unchanged.
                if (ts.Equals(STATE_WAITING) || ts.Equals(STATE_ACQUIRED))
                {
                    DB_UpdateTriggerState(DataAgent, TriggerName, GroupName, STATE_PAUSED);
                }
                else if (ts.Equals(STATE_BLOCKED))
                {
                    DB_UpdateTriggerState(DataAgent, TriggerName, GroupName, STATE_PAUSED_BLOCKED);
                }
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't pause trigger '" + GroupName + "." + TriggerName + "': " + e.Message, e);
            }
        }

        public void PauseTriggerGroup(SchedulingContext Ctx, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                PauseTriggerGroup(DataAgent, GroupName);
            }
        }

        /// <summary>
        /// Pauses every trigger in the group and records the group in Scd_PausedTriggerGroups, so
        /// triggers stored in the group later start paused.
        /// </summary>
        public void PauseTriggerGroup(DataAgent DataAgent, string GroupName)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                // The helper takes three old states, so WAITING is passed twice: ACQUIRED and
                // WAITING triggers both become PAUSED.
                DB_UpdateTriggerGroupStateFromOtherStates(DataAgent, GroupName, STATE_PAUSED, STATE_ACQUIRED, STATE_WAITING, STATE_WAITING);
                DB_UpdateTriggerGroupStateFromOtherState(DataAgent, GroupName, STATE_PAUSED_BLOCKED, STATE_BLOCKED);

                // The group row is inserted only once, however many times the group is paused.
                if (!DB_IsTriggerGroupPaused(DataAgent, GroupName))
                {
                    DB_InsertPausedTriggerGroup(DataAgent, GroupName);
                }
                DataAgent.CommitTransaction();
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't pause trigger group '" + GroupName + "': " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void PauseJob(SchedulingContext Ctx, string JobName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                PauseJob(DataAgent, JobName, GroupName);
            }
        }

        /// <summary>
        /// Pauses each trigger of the job one by one, in one transaction. No group is recorded as
        /// paused, so a trigger added to the job later starts normally.
        /// </summary>
        protected void PauseJob(DataAgent DataAgent, string JobName, string GroupName)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                Trigger[] Triggers = GetTriggersForJob(DataAgent, JobName, GroupName);

                for (int j = 0; j < Triggers.Length; ++j)
                {
                    PauseTrigger(DataAgent, Triggers[j].Name, Triggers[j].Group);
                }

                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void PauseJobGroup(SchedulingContext Ctx, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                PauseJobGroup(DataAgent, GroupName);
            }
        }

        /// <summary>
        /// The group is treated as a job group. Triggers are found per job by job name and this
        /// group name. Nothing records the job group as paused, so jobs added to it later are not
        /// paused.
        /// </summary>
        protected void PauseJobGroup(DataAgent DataAgent, string GroupName)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                string[] Jobs = GetJobNames(DataAgent, GroupName);

                for (int i = 0; i < Jobs.Length; ++i)
                {
                    Trigger[] Triggers = GetTriggersForJob(DataAgent, Jobs[i], GroupName);

                    for (int j = 0; j < Triggers.Length; ++j)
                    {
                        PauseTrigger(DataAgent, Triggers[j].Name, Triggers[j].Group);
                    }
                }

                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void ResumeTrigger(SchedulingContext Ctx, string TriggerName, string GroupName)
        {
            // Resumes one trigger through a fresh agent.
            using (DataAgent DataAgent = NewDataAgent())
            {
                ResumeTrigger(DataAgent, TriggerName, GroupName);
            }
        }

        /// <summary>
        /// Reads the trigger's status, picks WAITING or BLOCKED as its new state, applies misfire
        /// handling if its next fire time has passed, and otherwise moves it out of PAUSED or
        /// PAUSED_BLOCKED. All of this happens in one transaction.
        /// </summary>
        protected void ResumeTrigger(DataAgent DataAgent, string TriggerName, string GroupName)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                TriggerStatus TriggerStatus = DB_SelectTriggerStatus(DataAgent, TriggerName, GroupName);
                if (TriggerStatus == null || !TriggerStatus.NextFireTimeUtc.HasValue || TriggerStatus.NextFireTimeUtc == DateTime.MinValue)
                {
                    DataAgent.CommitTransaction();
                    return; // can't resume a trigger that doesn't exist
                }

                bool bBlocked = false;
                // Remembered so the conditional update below matches the exact paused state the
                // trigger is in.
                if (STATE_PAUSED_BLOCKED.Equals(TriggerStatus.Status))
                {
                    bBlocked = true;
                }

                // WAITING is requested, and it becomes BLOCKED when a stateful fired record exists
                // for the trigger's job.
                string NewState = CheckBlockedState(DataAgent, TriggerStatus.JobKey.Name, TriggerStatus.JobKey.Group, STATE_WAITING);

                bool misfired = false;

                // Only an overdue trigger gets the misfire check. UpdateMisfiredTrigger still
                // returns false when it is within the threshold. Example: a trigger due 30 s ago
                // with the 60 s default is not treated as misfired and just returns to WAITING.
                if (TriggerStatus.NextFireTimeUtc.Value < DateTime.UtcNow)
                {
                    // ForceState is true, so the stored state is not turned back into PAUSED by
                    // the paused-group check while the misfire update is written.
                    misfired = UpdateMisfiredTrigger(DataAgent, TriggerName, GroupName, NewState, true);
                }

                if (!(misfired))
                {
                    if (bBlocked)
                    {
                        // The update matches only on the old paused state, so a trigger that is
                        // not actually paused is left unchanged.
                        DB_UpdateTriggerStateFromOtherState(DataAgent, TriggerName, GroupName, NewState, STATE_PAUSED_BLOCKED);
                    }
                    else
                    {
                        DB_UpdateTriggerStateFromOtherState(DataAgent, TriggerName, GroupName, NewState, STATE_PAUSED);
                    }
                }
                DataAgent.CommitTransaction();
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't resume trigger '" + GroupName + "." + TriggerName + "': " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void ResumeTriggerGroup(SchedulingContext Ctx, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                ResumeTriggerGroup(DataAgent, GroupName);
            }
        }

        /// <summary>
        /// Removes the group's paused row first, so triggers stored from now on are no longer
        /// paused by it. Then every trigger in the group is resumed by name.
        /// </summary>
        protected void ResumeTriggerGroup(DataAgent DataAgent, string GroupName)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                DB_DeletePausedTriggerGroup(DataAgent, GroupName);

                // Trigger names are listed by trigger group, and each ResumeTrigger call runs
                // inside this method's transaction.
                string[] Triggers = DB_SelectTriggersInGroup(DataAgent, GroupName);

                for (int j = 0; j < Triggers.Length; ++j)
                {
                    ResumeTrigger(DataAgent, Triggers[j], GroupName);
                }
                DataAgent.CommitTransaction();
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't pause trigger group '" + GroupName + "': " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Lists paused trigger groups through a fresh agent.
        /// </summary>
        public ISet GetPausedTriggerGroups(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetPausedTriggerGroups(DataAgent);
            }
        }

        /// <summary>
        /// Returns every row of Scd_PausedTriggerGroups, so PauseAll's sentinel name is included
        /// while it is in effect.
        /// </summary>
        protected ISet GetPausedTriggerGroups(DataAgent DataAgent)
        {
            try
            {
                return DB_SelectPausedTriggerGroups(DataAgent);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't determine paused trigger groups: " + e.Message, e);
            }
        }

        public void ResumeJob(SchedulingContext Ctx, string JobName, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                ResumeJob(DataAgent, JobName, GroupName);
            }
        }

        /// <summary>
        /// Resumes each trigger of the job one by one in one transaction, mirroring PauseJob.
        /// </summary>
        protected void ResumeJob(DataAgent DataAgent, string JobName, string GroupName)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                Trigger[] Triggers = GetTriggersForJob(DataAgent, JobName, GroupName);

                for (int j = 0; j < Triggers.Length; ++j)
                {
                    ResumeTrigger(DataAgent, Triggers[j].Name, Triggers[j].Group);
                }
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void ResumeJobGroup(SchedulingContext Ctx, string GroupName)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                ResumeJobGroup(DataAgent, GroupName);
            }
        }

        /// <summary>
        /// Mirrors PauseJobGroup: jobs are listed by job group, and each job's triggers are resumed
        /// individually.
        /// </summary>
        protected void ResumeJobGroup(DataAgent DataAgent, string GroupName)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                string[] Jobs = GetJobNames(DataAgent, GroupName);

                for (int i = 0; i < Jobs.Length; ++i)
                {
                    Trigger[] Triggers = GetTriggersForJob(DataAgent, Jobs[i], GroupName);

                    for (int j = 0; j < Triggers.Length; ++j)
                    {
                        ResumeTrigger(DataAgent, Triggers[j].Name, Triggers[j].Group);
                    }
                }
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void PauseAll(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                PauseAll(DataAgent);
            }
        }

        /// <summary>
        /// Pauses every trigger group that currently has triggers, then inserts the sentinel row,
        /// so triggers stored later in any group start paused.
        /// </summary>
        protected void PauseAll(DataAgent DataAgent)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                string[] TriggerGroups = GetTriggerGroupNames(DataAgent);

                for (int i = 0; i < TriggerGroups.Length; ++i)
                {
                    PauseTriggerGroup(DataAgent, TriggerGroups[i]);
                }

                try
                {
                    // The sentinel is inserted only once.
                    if (!DB_IsTriggerGroupPaused(DataAgent, ALL_GROUPS_PAUSED))
                    {
                        DB_InsertPausedTriggerGroup(DataAgent, ALL_GROUPS_PAUSED);
                    }
                }
                catch (Exception e)
                {
                    throw new JobPersistenceException("Couldn't pause all trigger groups: " + e.Message, e);
                }
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void ResumeAll(SchedulingContext Ctx)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                ResumeAll(DataAgent);
            }
        }

        /// <summary>
        /// Resumes every group that currently has triggers, then deletes the sentinel row.
        /// Paused-group rows for groups that have no triggers are not touched.
        /// </summary>
        public void ResumeAll(DataAgent DataAgent)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                string[] TriggerGroups = GetTriggerGroupNames(DataAgent);

                for (int i = 0; i < TriggerGroups.Length; ++i)
                {
                    ResumeTriggerGroup(DataAgent, TriggerGroups[i]);
                }

                try
                {
                    DB_DeletePausedTriggerGroup(DataAgent, ALL_GROUPS_PAUSED);
                }
                catch (Exception e)
                {
                    throw new JobPersistenceException("Couldn't resume all trigger groups: " + e.Message, e);
                }
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Gets the next trigger.
        /// </summary>
        /// <param name="Ctx">The Scheduling context</param>
        /// <param name="NoLaterThan">The no later than.</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>
        /// Note that this method
        /// will not actually acquire the next trigger for execution.
        /// Someone may come along and take it out from under the
        /// job store.  For that reason you must always call
        /// <see cref="ReleaseAcquiredTrigger(SchedulingContext, Trigger)" /> when you're through
        /// with the trigger as well.
        /// </para>        
        /// </remarks>
        public Trigger AcquireNextTrigger(SchedulingContext Ctx, DateTime NoLaterThan)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Returns the claimed trigger or null. The caller must either fire it through
                // TriggerFired or give it back through ReleaseAcquiredTrigger.
                return AcquireNextTrigger(DataAgent, NoLaterThan);
            }
        }

        /// <summary>
        /// Claims the earliest eligible WAITING trigger by moving it to ACQUIRED with a conditional
        /// update, stamps a fire instance id on it, and writes an ACQUIRED fired row. Everything
        /// commits in one transaction.
        /// </summary>
        protected Trigger AcquireNextTrigger(DataAgent DataAgent, DateTime NoLaterThan)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                // The loop repeats only through continue. Any exception rolls back and ends it
                // with a JobPersistenceException.
                while (true)
                {
                    try
                    {

                        // The MisfireTime lower bound leaves triggers overdue by more than the
                        // threshold to the misfire handler. Example: with the 60 s default at
                        // 12:00:00, a trigger due at 11:58:30 is skipped and one due at 11:59:30
                        // can be chosen.
                        Key triggerKey = DB_SelectTriggerToAcquire(DataAgent, NoLaterThan, MisfireTime);

                        // No trigger is ready to fire yet.
                        if (triggerKey == null)
                        {
                            DataAgent.CommitTransaction();
                            return null;
                        }

                        // We need to update based on name and group only, not the full key,
                        // since a trigger could unfortunately change data and we shouldn't
                        // rely on that.
                        int rowsAffected = DB_UpdateTriggerStateFromOtherState(DataAgent, triggerKey.Name, triggerKey.Group, STATE_ACQUIRED, STATE_WAITING);

                        // If our trigger is no longer available, try a new one.
                        if (rowsAffected <= 0)
                        {
                            continue;
                            // next trigger
                        }

                        Trigger nextTrigger = RetrieveTrigger(DataAgent, triggerKey.Name, triggerKey.Group);

                        // If our trigger is no longer available, try a new one.
                        if (nextTrigger == null)
                        {
                            continue;
                            // next trigger
                        }

                        // Each claim gets a new id from the shared counter. The same id later
                        // links TriggerFired and TriggeredJobComplete to this fired row.
                        nextTrigger.FireInstanceId = FiredTriggerRecordId;

                        // Written without job details. CheckBlockedState ignores job data on
                        // ACQUIRED fired rows.
                        DB_InsertFiredTrigger(DataAgent, nextTrigger, STATE_ACQUIRED, null);

                        DataAgent.CommitTransaction();

                        return nextTrigger;
                    }
                    catch (Exception e)
                    {
                        DataAgent.RollbackTransaction();
                        throw new JobPersistenceException("Couldn't acquire next trigger: " + e.Message, e);
                    }
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Builds the id as InstanceID followed by the decimal value of the static counter after it
        /// is incremented. Every store in the process shares that counter.
        /// </summary>
        protected virtual string FiredTriggerRecordId
        {
            get
            {
                Interlocked.Increment(ref ftrCtr);
                return InstanceID + ftrCtr;
            }
        }

        /// <summary>
        /// Inform the <see cref="IJobStore" /> that the scheduler no longer plans to
        /// fire the given <see cref="Trigger" />, that it had previously acquired
        /// (reserved).
        /// </summary>
        /// <param name="Ctx">The Scheduling context</param>
        /// <param name="Trigger">The trigger.</param>
        public void ReleaseAcquiredTrigger(SchedulingContext Ctx, Trigger Trigger)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Gives back a trigger claimed by AcquireNextTrigger that will not be fired.
                ReleaseAcquiredTrigger(DataAgent, Trigger);
            }
        }

        /// <summary>
        /// Reverts the trigger to WAITING only if it is still ACQUIRED, and deletes the fired row
        /// that has its fire instance id. Both happen in one transaction.
        /// </summary>
        protected void ReleaseAcquiredTrigger(DataAgent DataAgent, Trigger Trigger)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                DB_UpdateTriggerStateFromOtherState(DataAgent, Trigger.Name, Trigger.Group, STATE_WAITING, STATE_ACQUIRED);
                DB_DeleteFiredTrigger(DataAgent, Trigger.FireInstanceId);
                DataAgent.CommitTransaction();
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't release acquired trigger: " + e.Message, e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public TriggerFiredBundle TriggerFired(SchedulingContext Ctx, Trigger Trigger)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Returns null when the trigger should not run after all.
                return TriggerFired(DataAgent, Trigger);
            }
        }

        /// <summary>
        /// Checks that the trigger is still ACQUIRED, loads its job and calendar, and replaces the
        /// ACQUIRED fired row with an EXECUTING one. It then advances the trigger, blocks the
        /// stateful job's siblings and stores the trigger's new state. Each early return commits
        /// what has been done so far.
        /// </summary>
        protected TriggerFiredBundle TriggerFired(DataAgent DataAgent, Trigger Trigger)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                JobDetail JobDetail;
                ICalendar Calendar = null;

                // check if the trigger is still acquired.
                string state;
                try
                {
                    state = DB_SelectTriggerState(DataAgent, Trigger.Name, Trigger.Group);
                    // Anything other than ACQUIRED means the claim was released or taken over, so
                    // the trigger is not fired.
                    if (!state.Equals(STATE_ACQUIRED))
                    {
                        DataAgent.CommitTransaction();
                        return null;
                    }
                }
                catch (Exception e)
                {
                    throw new JobPersistenceException("Couldn't select trigger state: " + e.Message, e);
                }

                try
                {
                    // RetrieveJob wraps every failure, including a missing job row that has
                    // listener rows, into a JobPersistenceException, which the catch below
                    // handles.
                    JobDetail = RetrieveJob(DataAgent, Trigger.JobName, Trigger.JobGroup);
                    if (JobDetail == null)
                    {
                        DataAgent.CommitTransaction();
                        return null;
                    }
                }
                catch (JobPersistenceException)
                {
                    // Marking the trigger ERROR is best effort. A failure here is ignored, so the
                    // original exception is the one rethrown.
                    try
                    {
                        DB_UpdateTriggerState(DataAgent, Trigger.Name, Trigger.Group, STATE_ERROR);
                    }
                    catch (Exception)
                    {
                    }
                    throw;
                }

                // A trigger that names a calendar which can no longer be found is not fired.
                if (Trigger.CalendarName != null)
                {
                    Calendar = RetrieveCalendar(DataAgent, Trigger.CalendarName);
                    if (Calendar == null)
                    {
                        DataAgent.CommitTransaction();
                        return null;
                    }
                }

                try
                {
                    // The same fire instance id is reused, so the EXECUTING row takes the ACQUIRED
                    // row's place. It now carries the job's name, group, stateful flag and
                    // recovery flag.
                    DB_DeleteFiredTrigger(DataAgent, Trigger.FireInstanceId);
                    // Written before Triggered, because DB_InsertFiredTrigger stores the trigger's
                    // next fire time as FiredTime. Here that is still the time being fired now.
                    DB_InsertFiredTrigger(DataAgent, Trigger, STATE_EXECUTING, JobDetail);
                }
                catch (Exception e)
                {
                    throw new JobPersistenceException("Couldn't insert fired trigger: " + e.Message, e);
                }

                // Captured before Triggered advances the trigger's times. The bundle reports it as
                // the previous fire time.
                DateTime? prevFireTime = Trigger.GetPreviousFireTimeUtc();

                Trigger.Triggered(Calendar);

                string state2 = STATE_WAITING;
                bool force = true;

                // For a stateful job, this trigger is stored as BLOCKED without ForceState.
                // StoreTrigger keeps BLOCKED as is, and CheckBlockedState returns it unchanged.
                if (JobDetail.Stateful)
                {
                    state2 = STATE_BLOCKED;
                    force = false;
                    try
                    {
                        // ACQUIRED siblings are blocked too, so a sibling that was already claimed
                        // fails TriggerFired's ACQUIRED check.
                        DB_UpdateTriggerStatesForJobFromOtherState(DataAgent, JobDetail.Name, JobDetail.Group, STATE_BLOCKED, STATE_WAITING);
                        DB_UpdateTriggerStatesForJobFromOtherState(DataAgent, JobDetail.Name, JobDetail.Group, STATE_BLOCKED, STATE_ACQUIRED);
                        // Paused siblings become PAUSED_BLOCKED, so resuming them later still
                        // respects the running job.
                        DB_UpdateTriggerStatesForJobFromOtherState(DataAgent, JobDetail.Name, JobDetail.Group, STATE_PAUSED_BLOCKED, STATE_PAUSED);
                    }
                    catch (Exception e)
                    {
                        throw new JobPersistenceException("Couldn't update states of blocked triggers: " + e.Message, e);
                    }
                }

                // A trigger with no next fire time is stored as COMPLETE with ForceState, whether
                // or not the job is stateful.
                if (!Trigger.GetNextFireTimeUtc().HasValue)
                {
                    state2 = STATE_COMPLETE;
                    force = true;
                }

                // For a non-stateful job, WAITING is forced, so the paused-group check is skipped
                // and the trigger returns to WAITING even in a paused group.
                StoreTrigger(DataAgent, Trigger, JobDetail, true, state2, force, false);

                // Cleared after the store, so TriggeredJobComplete writes job data back only if
                // the job itself changes the map during execution.
                JobDetail.JobDataMap.ClearDirtyFlag();

                DataAgent.CommitTransaction();
                // The recovering flag is true for triggers in the "RECOVERING_JOBS" group, which
                // DB_SelectTriggersForRecoveringJobs creates. The trigger's previous fire time,
                // now the time just fired, is passed as the scheduled time, and prevFireTime as
                // the previous one.
                return new TriggerFiredBundle(JobDetail, Trigger, Calendar, Trigger.Group.Equals("RECOVERING_JOBS"), DateTime.UtcNow, Trigger.GetPreviousFireTimeUtc(), prevFireTime, Trigger.GetNextFireTimeUtc());
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw ;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Called by the QuartzScheduler to inform the <see cref="IJobStore" /> that
        /// the <see cref="Trigger" /> has completed firing and it's <see cref="IJob" />
        /// can be released from the store.
        /// </summary>
        /// <param name="Ctx">the scheduling context</param>
        /// <param name="Trigger">The Trigger to be completed and removed.</param>
        /// <param name="JobDetail">The <see cref="IJob" /> that was executed. </param>
        /// <param name="TriggerInstCode">A code indicating how the trigger instruction was
        /// dealt with</param>
        public void TriggeredJobComplete(SchedulingContext Ctx, Trigger Trigger, JobDetail JobDetail, SchedulerInstruction TriggerInstCode)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // Records the outcome of a finished job run through a fresh agent.
                TriggeredJobComplete(DataAgent, Trigger, JobDetail, TriggerInstCode);
            }
        }

        /// <summary>
        /// Applies the scheduler instruction to the trigger or to all of the job's triggers, and
        /// unblocks a stateful job's siblings while saving its dirty job data. Finally it deletes
        /// the fired row, all in one transaction.
        /// </summary>
        protected void TriggeredJobComplete(DataAgent DataAgent, Trigger Trigger, JobDetail JobDetail, SchedulerInstruction TriggerInstCode)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                try
                {
                    // Instructions not handled in this chain leave trigger states unchanged; the
                    // stateful unblocking and the fired-row delete still run.
                    if (TriggerInstCode == SchedulerInstruction.DeleteTrigger)
                    {
                        // Deleting triggers
                        DateTime? nextFireTime = Trigger.GetNextFireTimeUtc();

                        if (!nextFireTime.HasValue)
                        {
                            // double check for possible reschedule within job execution, which would cancel the need to delete

                            TriggerStatus status = DB_SelectTriggerStatus(DataAgent, Trigger.Name, Trigger.Group);
                            // A trigger already gone from the table is not touched. One whose
                            // stored next fire time is set was rescheduled and is kept.
                            if (status != null)
                            {
                                DateTime? NextfireTimeUtc = status.NextFireTimeUtc;

                                if (!NextfireTimeUtc.HasValue)
                                {
                                    RemoveTrigger(DataAgent, Trigger.Name, Trigger.Group);
                                }
                            }
                        }
                        else
                        {
                            // A trigger that still has a next fire time is removed immediately and
                            // the scheduler is signalled.
                            RemoveTrigger(DataAgent, Trigger.Name, Trigger.Group);
                            _Signaler.SignalSchedulingChange(null);
                        }
                    }
                    else if (TriggerInstCode == SchedulerInstruction.SetTriggerComplete)
                    {
                        DB_UpdateTriggerState(DataAgent, Trigger.Name, Trigger.Group, STATE_COMPLETE);
                        _Signaler.SignalSchedulingChange(null);
                    }
                    else if (TriggerInstCode == SchedulerInstruction.SetTriggerError)
                    {
                        DB_UpdateTriggerState(DataAgent, Trigger.Name, Trigger.Group, STATE_ERROR);
                        _Signaler.SignalSchedulingChange(null);
                    }
                    else if (TriggerInstCode == SchedulerInstruction.SetAllJobTriggersComplete)
                    {
                        // Sets every trigger of the trigger's job to COMPLETE, not only the one
                        // that fired.
                        DB_UpdateTriggerStatesForJob(DataAgent, Trigger.JobName, Trigger.JobGroup, STATE_COMPLETE);
                        _Signaler.SignalSchedulingChange(null);
                    }
                    else if (TriggerInstCode == SchedulerInstruction.SetAllJobTriggersError)
                    {
                        DB_UpdateTriggerStatesForJob(DataAgent, Trigger.JobName, Trigger.JobGroup, STATE_ERROR);
                        _Signaler.SignalSchedulingChange(null);
                    }
                    // Reverses TriggerFired's blocking: BLOCKED siblings go back to WAITING and
                    // PAUSED_BLOCKED ones to PAUSED.
                    if (JobDetail.Stateful)
                    {
                        DB_UpdateTriggerStatesForJobFromOtherState(DataAgent, JobDetail.Name, JobDetail.Group, STATE_WAITING, STATE_BLOCKED);
                        DB_UpdateTriggerStatesForJobFromOtherState(DataAgent, JobDetail.Name, JobDetail.Group, STATE_PAUSED, STATE_PAUSED_BLOCKED);
                        _Signaler.SignalSchedulingChange(null);
                        try
                        {
                            // Only a map changed during execution is written. DB_UpdateJobData
                            // also rewrites the job's parameter rows.
                            if (JobDetail.JobDataMap.Dirty)
                            {
                                DB_UpdateJobData(DataAgent, JobDetail);
                            }
                        }
                        catch (IOException ioe)
                        {
                            throw new JobPersistenceException("Couldn't serialize job data: " + ioe.Message, ioe);
                        }
                        catch (Exception e)
                        {
                            throw new JobPersistenceException("Couldn't update job data: " + e.Message, e);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure in this block, including the JobPersistenceExceptions thrown
                    // just above, is wrapped once more with the trigger-state message.
                    throw new JobPersistenceException("Couldn't update trigger state(s): " + e.Message, e);
                }

                try
                {
                    // The fired row is deleted last. Once this commits, CheckBlockedState no
                    // longer sees the job as running.
                    DB_DeleteFiredTrigger(DataAgent, Trigger.FireInstanceId);
                }
                catch (Exception e)
                {
                    throw new JobPersistenceException("Couldn't delete fired trigger: " + e.Message, e);
                }
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw ;
            }
            finally
            {                
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Startup recovery in one transaction. Claimed and blocked triggers are reset, every
        /// misfire is handled without a cap, interrupted recoverable jobs are re-queued, and
        /// completed triggers and all fired rows are cleared.
        /// </summary>
        protected virtual void RecoverJobs()
        {

            using (DataAgent DataAgent = NewDataAgent())
            {
                DataAgent.OpenConnection();
                DataAgent.BeginTransaction();

                try
                {
                    // update inconsistent job states
                    int rows = DB_UpdateTriggerStatesFromOtherStates(DataAgent, STATE_WAITING, STATE_ACQUIRED, STATE_BLOCKED);

                    // The helper takes two old states, so PAUSED_BLOCKED is passed twice to turn
                    // every PAUSED_BLOCKED trigger into PAUSED.
                    rows += DB_UpdateTriggerStatesFromOtherStates(DataAgent, STATE_PAUSED, STATE_PAUSED_BLOCKED, STATE_PAUSED_BLOCKED);

                    // recover jobs marked for recovery that were not fully executed
                    RecoverMisfiredJobs(DataAgent, true);

                    // Must run before DB_DeleteFiredTriggers further down, since it builds the
                    // recovery triggers from this instance's fired rows.
                    Trigger[] RecoveringJobsTriggers = DB_SelectTriggersForRecoveringJobs(DataAgent);

                    for (int i = 0; i < RecoveringJobsTriggers.Length; i++)
                    {
                        // Recovery triggers are stored only for jobs that still exist.
                        if (JobExists(DataAgent, RecoveringJobsTriggers[i].JobName, RecoveringJobsTriggers[i].JobGroup))
                        {
                            // Called without a calendar. The trigger is then stored with
                            // Recovering true, so CheckBlockedState is skipped and a stateful job
                            // cannot block its own recovery run.
                            RecoveringJobsTriggers[i].ComputeFirstFireTimeUtc(null);
                            StoreTrigger(DataAgent, RecoveringJobsTriggers[i], null, false, STATE_WAITING, false, true);
                        }
                    }

                    Key[] CompletedTriggerKeys = DB_SelectTriggersInState(DataAgent, STATE_COMPLETE);
                    
                    // Each completed trigger is removed through RemoveTrigger, so its non-durable
                    // job also goes when no triggers are left.
                    for (int i = 0; CompletedTriggerKeys != null && i < CompletedTriggerKeys.Length; i++)
                    {
                        RemoveTrigger(DataAgent, CompletedTriggerKeys[i].Name, CompletedTriggerKeys[i].Group);
                    }

                    // Deletes every row in Scd_FiredTriggers, not only those of this instance.
                    DB_DeleteFiredTriggers(DataAgent);

                    DataAgent.CommitTransaction();
                }
                catch (JobPersistenceException)
                {
                    DataAgent.RollbackTransaction();
                    throw;
                }
                catch (Exception Ex)
                {
                    DataAgent.RollbackTransaction();
                    throw new JobPersistenceException("Couldn't recover jobs: " + Ex.Message, Ex);
                }
                finally
                {
                    DataAgent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Loads up to the limit of misfired WAITING or MISFIRED trigger keys, applies each
        /// trigger's misfire instruction, and tracks the earliest new next fire time. It reports
        /// whether more remain.
        /// </summary>
        protected virtual RecoverMisfiredJobsResult RecoverMisfiredJobs(DataAgent DataAgent, bool Recovering)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                // Startup recovery passes -1, which the limit check never equals, so every
                // misfired trigger is handled. The handler passes MaxMisfiresToHandleAtATime.
                int maxMisfiresToHandleAtATime = (Recovering) ? -1 : MaxMisfiresToHandleAtATime;

                List<Key> resultList; // pass an out arg for trigger keys
                DateTime earliestNewTime = DateTime.MaxValue;

                // We must still look for the MISFIRED state in case triggers were left 
                // in this state when upgrading to this version that does not support it. 
                bool hasMoreMisfiredTriggers = DB_SelectMisfiredTriggersInStates(
                    DataAgent,
                    STATE_MISFIRED, STATE_WAITING, MisfireTime,
                    maxMisfiresToHandleAtATime, out resultList);

                // Example with a limit of 20 and 25 misfired rows: 20 keys are loaded and the flag
                // is true. The handler then sleeps only 50 ms, and its next pass finds the 5 left
                // over, because the first 20 now have new fire times.
                if (hasMoreMisfiredTriggers || resultList.Count > 0)
                {
                    foreach (Key triggerKey in resultList)
                    {
                        Trigger trig = RetrieveTrigger(DataAgent, triggerKey.Name, triggerKey.Group);

                        // Only recover triggers that still exist.
                        if (trig != null)
                        {
                            // ForceState is false, so a misfired trigger in a paused group is
                            // stored as PAUSED instead of WAITING.
                            DoUpdateOfMisfiredTrigger(DataAgent, trig, false, STATE_WAITING, Recovering);

                            DateTime? d = trig.GetNextFireTimeUtc();
                            // Only triggers that still have a next fire time can lower the
                            // earliest time.
                            if (d.HasValue && (d.Value < earliestNewTime))
                            {
                                earliestNewTime = d.Value;
                            }

                            _Signaler.NotifyTriggerListenersMisfired(trig);
                        }
                    }
                }
                DataAgent.CommitTransaction();
                // The count includes keys whose trigger had disappeared. The earliest time stays
                // DateTime.MaxValue when no trigger got a next fire time.
                return new RecoverMisfiredJobsResult(hasMoreMisfiredTriggers, resultList.Count, earliestNewTime);
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Loads the trigger's calendar if it names one, lets the trigger apply its misfire
        /// instruction, and stores it with replace true. The new state is COMPLETE when no next
        /// fire time remains, and NewStateIfNotComplete otherwise.
        /// </summary>
        private void DoUpdateOfMisfiredTrigger(DataAgent DataAgent, Trigger Trig, bool ForceState, string NewStateIfNotComplete, bool Recovering)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                ICalendar cal = null;
                if (Trig.CalendarName != null)
                {
                    cal = RetrieveCalendar(DataAgent, Trig.CalendarName);
                }

                _Signaler.NotifyTriggerListenersMisfired(Trig);

                // Quartz's trigger computes its new next fire time here, based on its
                // MisfireInstruction and the calendar.
                Trig.UpdateAfterMisfire(cal);

                if (!Trig.GetNextFireTimeUtc().HasValue)
                {
                    // Only the COMPLETE path passes Recovering through. CheckBlockedState leaves
                    // COMPLETE unchanged either way.
                    StoreTrigger(
                        DataAgent,
                        Trig, null, true, STATE_COMPLETE, ForceState, Recovering);
                }
                else
                {
                    // Recovering is always false here, so a stateful job's running instance can
                    // still turn the state into BLOCKED or PAUSED_BLOCKED.
                    StoreTrigger(
                        DataAgent,
                        Trig, null, true, NewStateIfNotComplete, ForceState, false);
                }
                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Wraps failures in a message that names the trigger as group.name.
        /// </summary>
        protected virtual bool TriggerExists(DataAgent DataAgent, string TriggerName, string GroupName)
        {
            try
            {
                return (DB_TriggerExists(DataAgent, TriggerName, GroupName));
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't determine trigger existence (" + GroupName + "." + TriggerName + "): " + e.Message, e);
            }
        }

        /// <summary>
        /// Check if the trigger should be in a blocked state.
        /// </summary>
        /// <param name="JobName">Name of the job.</param>
        /// <param name="JobGroupName">Name of the job group.</param>
        /// <param name="CurrentState">State of the current.</param>
        /// <returns></returns>
        protected virtual string CheckBlockedState(DataAgent DataAgent, string JobName, string JobGroupName, string CurrentState)
        {
            // State can only transition to BLOCKED from PAUSED or WAITING.
            if (!CurrentState.Equals(STATE_WAITING) && !CurrentState.Equals(STATE_PAUSED))
            {
                return CurrentState;
            }

            try
            {
                // Only the first returned row is inspected. ACQUIRED rows leave JobIsStateful
                // false, so a job that is only claimed, not yet running, does not block.
                List<FiredTriggerRecord> lst = DB_SelectFiredTriggerRecordsByJob(DataAgent, JobName, JobGroupName);

                if (lst.Count > 0)
                {
                    FiredTriggerRecord rec = lst[0];
                    if (rec.JobIsStateful)
                    {
                        // Example: a stateful job is executing and a new trigger is stored as
                        // WAITING, so it becomes BLOCKED; a paused one becomes PAUSED_BLOCKED.
                        return STATE_PAUSED.Equals(CurrentState) ? STATE_PAUSED_BLOCKED : STATE_BLOCKED;
                    }
                }

                return CurrentState;
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't determine if trigger should be in a blocked state '" + JobGroupName + "." + JobName + "': " + e.Message, e);
            }
        }

        /// <summary>
        /// Determines whether a Job exists in the database.
        /// </summary>
        /// <param name="DataAgent">The current db data agent</param>
        /// <param name="JobName">Name of the job.</param>
        /// <param name="GroupName">Group of the job.</param>
        /// <returns></returns>
        protected virtual bool JobExists(DataAgent DataAgent, string JobName, string GroupName)
        {
            try
            {
                return DB_JobExists(DataAgent, JobName, GroupName);
            }
            catch (Exception e)
            {
                throw new JobPersistenceException("Couldn't determine job existence (" + GroupName + "." + JobName + "): " + e.Message, e);
            }
        }

        /// <summary>
        /// This is for triggers that have missed their fire time.
        /// </summary>
        /// <param name="TriggerName">The name of the trigger</param>
        /// <param name="GroupName">The group the trigger is in.</param>
        /// <param name="NewStateIfNotComplete">the new state if not complete.</param>
        /// <param name="ForceState">if set we will override the state in storage.</param>
        /// <returns></returns>
        protected virtual bool UpdateMisfiredTrigger(DataAgent DataAgent, string TriggerName, string GroupName, string NewStateIfNotComplete, bool ForceState)
        {

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                Trigger Trigger = DB_SelectTrigger(DataAgent, TriggerName, GroupName);

                // Same cutoff as the MisfireTime property, computed here into a local variable
                // with the same name.
                DateTime MisfireTime = DateTime.UtcNow;
                if (MisfireThreshold > TimeSpan.Zero)
                {
                    MisfireTime = MisfireTime.AddMilliseconds(-1 * MisfireThreshold.TotalMilliseconds);
                }

                // if trigger's next firetime is in the future, ignore it
                if (Trigger.GetNextFireTimeUtc().Value > MisfireTime)
                {
                    // Nothing changed, so the caller applies its ordinary state update instead.
                    DataAgent.CommitTransaction();
                    return false;
                }

                // Recovering is false, so a stateful job's running instance can still block the
                // resumed trigger.
                DoUpdateOfMisfiredTrigger(DataAgent, Trigger, ForceState, NewStateIfNotComplete, false);

                _Signaler.NotifySchedulerListenersFinalized(Trigger);

                DataAgent.CommitTransaction();

                return true;
            }
            catch (Exception e)
            {
                DataAgent.RollbackTransaction();

                // The message names the trigger as group.name.
                throw new JobPersistenceException(String.Format("Couldn't update misfired trigger '{0}.{1}': {2}", GroupName, TriggerName, e.Message), e);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// One pass of the misfire handler. It optionally counts misfired triggers first and runs
        /// RecoverMisfiredJobs with the batch limit only when there may be work. Otherwise it
        /// returns NoOp.
        /// </summary>
        protected RecoverMisfiredJobsResult DoRecoverMisfires()
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                DataAgent.OpenConnection();

                try
                {
                    RecoverMisfiredJobsResult Result = RecoverMisfiredJobsResult.NoOp;

                    // Example: with the count check on and no misfired rows, the count is 0, no
                    // recovery transaction starts, and NoOp is returned.
                    int Count = DoubleCheckLockMisfireHandler ? DB_CountMisfiredTriggersInStates(DataAgent, STATE_MISFIRED, STATE_WAITING, MisfireTime) : int.MaxValue;

                    if (Count > 0)
                    {
                        Result = RecoverMisfiredJobs(DataAgent, false);
                    }

                    return Result;
                }
                catch (JobPersistenceException)
                {
                    throw ;
                }
                catch (Exception e)
                {
                    // JobPersistenceExceptions pass through unchanged. Anything else is wrapped,
                    // and the handler counts either one as a failed pass.
                    throw new JobPersistenceException("Database error recovering from misfires.", e);
                }
                finally
                {
                    DataAgent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Overridable hook the misfire handler uses to pass the earliest new fire time to the
        /// scheduler.
        /// </summary>
        protected virtual void SignalSchedulingChange(DateTime? CandidateNewNextFireTimeUtc)
        {
            _Signaler.SignalSchedulingChange(CandidateNewNextFireTimeUtc);
        }

        /// <summary>
        /// Background thread that calls DoRecoverMisfires repeatedly. Between passes it sleeps for
        /// the misfire threshold, shortened when more work is waiting and lengthened after
        /// failures, until Shutdown is called.
        /// </summary>
        internal class MisfireHandler : QuartzThread
        {
            private FENROBEX.Server.Common.WeakReference<SchedulerJobStore> _JobStore;

            /// <summary>
            /// Set by Shutdown. The loop checks it at the top of each pass and again before
            /// sleeping.
            /// </summary>
            private bool _Shutdown;

            /// <summary>
            /// Counts consecutive failed passes. Manage resets it after a successful pass, and
            /// while it is nonzero, Run sleeps at least DBRetryInterval.
            /// </summary>
            private int _NumFails;

            internal MisfireHandler(SchedulerJobStore JobStore)
            {
                // The store is held through the explicit conversion to
                // FENROBEX.Server.Common.WeakReference, and the JobStore property converts it back
                // on every access.
                _JobStore = (FENROBEX.Server.Common.WeakReference<SchedulerJobStore>) JobStore;
                // The thread name combines the store's instance name and id, formatted with the
                // invariant culture.
                Name = string.Format(CultureInfo.InvariantCulture, "QuartzScheduler_{0}-{1}_MisfireHandler", JobStore.InstanceName, JobStore.InstanceID);
                // Whether the thread runs in the background is fixed at construction from
                // MakeThreadsDaemons.
                IsBackground = JobStore.MakeThreadsDaemons;
            }

            private SchedulerJobStore JobStore
            {
                get { return (SchedulerJobStore)_JobStore; }
            }

            /// <summary>
            /// Starts the thread, which runs Run.
            /// </summary>
            public virtual void Initialize()
            {
                base.Start();
            }

            /// <summary>
            /// Interrupt wakes the thread from Thread.Sleep, so it sees the flag at once instead of
            /// after a full sleep.
            /// </summary>
            public virtual void Shutdown()
            {
                _Shutdown = true;

                Interrupt();
            }

            /// <summary>
            /// Never throws. A failed pass increments _NumFails and returns NoOp, so Run takes the
            /// longer sleep path.
            /// </summary>
            private RecoverMisfiredJobsResult Manage()
            {
                try
                {
                    RecoverMisfiredJobsResult Result = JobStore.DoRecoverMisfires();

                    _NumFails = 0;
                    return Result;
                }
                catch (Exception)
                {
                    _NumFails++;
                }
                return RecoverMisfiredJobsResult.NoOp;
            }

            /// <summary>
            /// Each pass recovers misfires, signals the scheduler if any were processed, and
            /// sleeps. Example: with the 60 s threshold, a 2 s pass sleeps 58 s. A 65 s pass leaves
            /// a negative span, so it sleeps 50 ms, or 10 s if the pass failed.
            /// </summary>
            public override void Run()
            {
                while (!_Shutdown)
                {
                    DateTime sTime = DateTime.UtcNow;

                    RecoverMisfiredJobsResult Result = Manage();

                    // The scheduler is signalled only when misfired triggers were processed, with
                    // the earliest new fire time among them.
                    if (Result.ProcessedMisfiredTriggerCount > 0)
                    {
                        JobStore.SignalSchedulingChange(Result.EarliestNewTime);
                    }

                    if (!_Shutdown)
                    {
                        TimeSpan TimeSpan = TimeSpan.FromMilliseconds(50); // At least a short pause to help balance threads

                        // When the batch limit was hit, the 50 ms pause is kept even after
                        // failures, so the rest of the backlog is handled quickly.
                        if (!Result.HasMoreMisfiredTriggers)
                        {
                            TimeSpan = JobStore.MisfireThreshold - (DateTime.UtcNow - sTime);

                            if (TimeSpan <= TimeSpan.Zero)
                            {
                                TimeSpan = TimeSpan.FromMilliseconds(50);
                            }

                            if (_NumFails > 0)
                            {
                                // The longer of the remaining threshold time and the retry
                                // interval is used after a failure.
                                TimeSpan = (JobStore.DBRetryInterval > TimeSpan) ? JobStore.DBRetryInterval : TimeSpan;
                            }
                        }

                        try
                        {
                            // An interruption from Shutdown is swallowed, and the loop then checks
                            // the flag.
                            Thread.Sleep(TimeSpan);
                        }
                        catch (ThreadInterruptedException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Result of a call to <see cref="RecoverMisfiredJobs" />.
        /// </summary>
        public class RecoverMisfiredJobsResult
        {
            /// <summary>
            /// The three fields are set once by the constructor and never change.
            /// </summary>
            private readonly bool _HasMoreMisfiredTriggers;
            private readonly int _ProcessedMisfiredTriggerCount;
            private readonly DateTime _EarliestNewTimeUtc;

            /// <summary>
            /// Built by RecoverMisfiredJobs from its limit flag, the number of keys loaded and the
            /// earliest new fire time.
            /// </summary>
            public RecoverMisfiredJobsResult(bool HasMoreMisfiredTriggers, int ProcessedMisfiredTriggerCount, DateTime EarliestNewTimeUtc)
            {
                _HasMoreMisfiredTriggers = HasMoreMisfiredTriggers;
                _ProcessedMisfiredTriggerCount = ProcessedMisfiredTriggerCount;
                _EarliestNewTimeUtc = EarliestNewTimeUtc;
            }

            /// <summary>
            /// True when the misfire scan stopped at its limit with rows still unread. Run then
            /// pauses only briefly.
            /// </summary>
            public bool HasMoreMisfiredTriggers
            {
                get { return _HasMoreMisfiredTriggers; }
            }

            /// <summary>
            /// Number of misfired trigger keys loaded in the pass. Run signals the scheduler only
            /// when this is positive.
            /// </summary>
            public int ProcessedMisfiredTriggerCount
            {
                get { return _ProcessedMisfiredTriggerCount; }
            }

            /// <summary>
            /// DateTime.MaxValue means no handled trigger got a next fire time.
            /// </summary>
            public DateTime EarliestNewTime
            {
                get { return _EarliestNewTimeUtc; }
            }

            /// <summary>
            /// Shared instance for passes that did nothing or failed: no more work, nothing
            /// processed, no new time.
            /// </summary>
            public static readonly RecoverMisfiredJobsResult NoOp = new RecoverMisfiredJobsResult(false, 0, DateTime.MaxValue);
        }

        #endregion

        #region DataBase Calls

        #region Volatile Cleaning

        /// <summary>
        /// All keys are read into a list before returning, so the reader is closed before the
        /// caller runs its deletes.
        /// </summary>
        private Key[] DB_SelectVolatileTriggers(DataAgent DataAgent)
        {
            string query = "SELECT TriggerName, TriggerGroup FROM Scd_Triggers WHERE IsVolatile = @IsVolatile";
            SelectQuery SelectQuery = new SelectQuery(query);

            // Only triggers flagged volatile are returned.
            SelectQuery.AddParameter("IsVolatile", true);

            List<Key> result = new List<Key>();
            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                while (DataReader.Read())
                {
                    string triggerName = DataAgent.GetDataReaderValue<string>(DataReader, "TriggerName");
                    string groupName = DataAgent.GetDataReaderValue<string>(DataReader, "TriggerGroup");

                    result.Add(new Key(triggerName, groupName));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Same pattern as the trigger variant, for job rows flagged volatile.
        /// </summary>
        private Key[] DB_SelectVolatileJobs(DataAgent DataAgent)
        {
            string query = "SELECT JobName, JobGroup FROM Scd_JobDetails WHERE IsVolatile = @IsVolatile";

            SelectQuery SelectQuery = new SelectQuery(query);

            SelectQuery.AddParameter("IsVolatile", true);

            List<Key> result = new List<Key>();
            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                while (DataReader.Read())
                {
                    string jobName = DataAgent.GetDataReaderValue<string>(DataReader, "JobName");
                    string groupName = DataAgent.GetDataReaderValue<string>(DataReader, "JobGroup");

                    result.Add(new Key(jobName, groupName));
                }
            }

            return result.ToArray();
        }

        #endregion

        #region Jobs and Triggers

        /// <summary>
        /// Finds the job that a trigger row points to, through a join on JobName and JobGroup. It
        /// fills only name, group, durability, type and recovery flag, then adds the JobParameters
        /// entry. Null when the trigger row or its job is missing.
        /// </summary>
        private JobDetail DB_SelectJobForTrigger(DataAgent DataAgent, string triggerName, string groupName, ITypeLoadHelper loadHelper)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT J.JobName, J.JobGroup, J.IsDurable, J.JobClassName, J.RequestsRecovery ");
            query.Append("FROM Scd_JobDetails J INNER JOIN Scd_Triggers T ON J.JobName = T.JobName AND J.JobGroup = T.JobGroup ");
            query.Append("WHERE T.TriggerName = @TriggerName AND T.TriggerGroup = @TriggerGroup ");

            SelectQuery SelectQuery = new SelectQuery(query.ToString());

            SelectQuery.AddParameter("TriggerName", triggerName);
            SelectQuery.AddParameter("TriggerGroup", groupName);

            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                if (DataReader.Read())
                {
                    JobDetail job = new JobDetail();

                    // The columns are read by ordinal, so this order must match the SELECT list
                    // above.
                    job.Name = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                    job.Group = DataAgent.GetDataReaderValue<string>(DataReader, 1);
                    job.Durable = DataAgent.GetDataReaderValue<bool>(DataReader, 2);
                    // The stored type name is resolved through the helper that Initialize
                    // supplied.
                    job.JobType = loadHelper.LoadType(DataAgent.GetDataReaderValue<string>(DataReader, 3));
                    job.RequestsRecovery = DataAgent.GetDataReaderValue<bool>(DataReader, 4);

                    // GetJobParameters reads through an agent of its own, not the agent passed in.
                    // The job's type is passed as the string from Type.ToString.
                    job.JobDataMap.Add("JobParameters", GetJobParameters(job.Name, job.JobType.ToString()));

                    return job;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the number of rows deleted. DeleteTriggerAndChildren uses it to tell which type
        /// table held the trigger.
        /// </summary>
        private int DB_DeleteSimpleTrigger(DataAgent DataAgent, string triggerName, string groupName)
        {
            string query = "DELETE FROM Scd_Triggers_Simple WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("TriggerName", triggerName);
            ScriptQuery.AddParameter("TriggerGroup", groupName);

            // A zero result means this table did not hold the trigger.
            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        private int DB_DeleteCronTrigger(DataAgent DataAgent, string triggerName, string groupName)
        {
            string query = "DELETE FROM Scd_Triggers_Cron WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("TriggerName", triggerName);
            ScriptQuery.AddParameter("TriggerGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Reached only when neither the simple nor the cron table held the trigger.
        /// </summary>
        private int DB_DeleteBlobTrigger(DataAgent DataAgent, string triggerName, string groupName)
        {
            string query = "DELETE FROM Scd_Triggers_Blob WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("TriggerName", triggerName);
            ScriptQuery.AddParameter("TriggerGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Removes every listener row of the trigger. DB_UpdateTrigger calls it before re-inserting
        /// the current listener names.
        /// </summary>
        private int DB_DeleteTriggerListeners(DataAgent DataAgent, string triggerName, string groupName)
        {
            string query = "DELETE FROM Scd_TriggerListeners WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("TriggerName", triggerName);
            ScriptQuery.AddParameter("TriggerGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// One row per listener name.
        /// </summary>
        private int DB_InsertTriggerListener(DataAgent DataAgent, Trigger trigger, string listener)
        {
            InsertQuery InsertQuery = new InsertQuery("Scd_TriggerListeners");

            InsertQuery.AddParameter("TriggerName", trigger.Name);
            InsertQuery.AddParameter("TriggerGroup", trigger.Group);
            InsertQuery.AddParameter("TriggerListener", listener);

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// Deletes the main Scd_Triggers row. The result tells callers whether the trigger existed.
        /// </summary>
        private int DB_DeleteTrigger(DataAgent DataAgent, string triggerName, string groupName)
        {
            string query = "DELETE FROM Scd_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("TriggerName", triggerName);
            ScriptQuery.AddParameter("TriggerGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Used after a trigger delete to decide whether a non-durable job is left with no
        /// triggers.
        /// </summary>
        private int DB_SelectNumTriggersForJob(DataAgent DataAgent, string jobName, string groupName)
        {
            string query = "SELECT COUNT(TriggerName) FROM Scd_Triggers WHERE JobName = @JobName AND JobGroup = @JobGroup";

            SelectQuery SelectQuery = new SelectQuery(query);

            SelectQuery.AddParameter("JobName", jobName);
            SelectQuery.AddParameter("JobGroup", groupName);

            return DataAgent.GetValue<int>(SelectQuery);
        }

        /// <summary>
        /// Removes every listener row of the job. Callers then delete the job row or re-insert the
        /// current names.
        /// </summary>
        private int DB_DeleteJobListeners(DataAgent DataAgent, string jobName, string groupName)
        {
            string query = "DELETE FROM Scd_JobListeners WHERE JobName = @JobName AND JobGroup = @JobGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("JobName", jobName);
            ScriptQuery.AddParameter("JobGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// One row per listener name, keyed by job name and group.
        /// </summary>
        private int DB_InsertJobListener(DataAgent DataAgent, JobDetail job, string listener)
        {
            InsertQuery InsertQuery = new InsertQuery("Scd_JobListeners");

            InsertQuery.AddParameter("JobName", job.Name);
            InsertQuery.AddParameter("JobGroup", job.Group);
            InsertQuery.AddParameter("JobListener", listener);

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// Begins a transaction of its own on the agent around the job-row delete and the parameter
        /// delete.
        /// </summary>
        private int DB_DeleteJobDetail(DataAgent DataAgent, string jobName, string groupName)
        {
            DataAgent.BeginTransaction();

            string query = "DELETE FROM Scd_JobDetails WHERE JobName = @JobName AND JobGroup = @JobGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("JobName", jobName);
            ScriptQuery.AddParameter("JobGroup", groupName);

            // The row count from this delete is not kept.
            DataAgent.ExecuteNonQuery(ScriptQuery);

            DB_DeleteJobParameters(DataAgent, jobName);

            return Convert.ToInt32(DataAgent.CommitTransaction());
        }

        /// <summary>
        /// Parameters are keyed by JobName alone, so every parameter row with that job name is
        /// deleted, whatever the job's group.
        /// </summary>
        private int DB_DeleteJobParameters(DataAgent DataAgent, string jobName)
        {
            string query = "DELETE FROM Scd_JobParameters WHERE JobName = @JobName";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("JobName", jobName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Clears fired-trigger rows flagged volatile. CleanVolatileTriggerAndJobs calls it after
        /// the volatile triggers and jobs are gone.
        /// </summary>
        private int DB_DeleteVolatileFiredTriggers(DataAgent DataAgent)
        {
            string query = "DELETE FROM Scd_FiredTriggers WHERE IsVolatile = @IsVolatile";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("IsVolatile", true);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Keys are collected into an array so RemoveJob can run deletes after the reader closes.
        /// </summary>
        private Key[] DB_SelectTriggerNamesForJob(DataAgent DataAgent, string jobName, string groupName)
        {
            string query = "SELECT TriggerName, TriggerGroup FROM Scd_Triggers WHERE JobName = @JobName AND JobGroup = @JobGroup";

            SelectQuery SelectQuery = new SelectQuery(query);

            SelectQuery.AddParameter("JobName", jobName);
            SelectQuery.AddParameter("JobGroup", groupName);

            List<Key> result = new List<Key>();
            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                while (DataReader.Read())
                {
                    string triggerName = DataAgent.GetDataReaderValue<string>(DataReader, "TriggerName");
                    string triggerGroup = DataAgent.GetDataReaderValue<string>(DataReader, "TriggerGroup");

                    result.Add(new Key(triggerName, triggerGroup));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Updates the job row, replaces its listener rows if the row was found, and always
        /// rewrites its parameter rows. The result adds the rows updated to the parameter rows
        /// inserted; example: one job row and three parameters give 4.
        /// </summary>
        private int DB_UpdateJobDetail(DataAgent DataAgent, JobDetail job)
        {
            int insertResult = 0;

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                // Parameters live in Scd_JobParameters, not in the serialized JobData blob, so the
                // entry is taken out of the map.
                JobParametersBase JobParameters = (JobParametersBase)job.JobDataMap.Get("JobParameters");

                // This changes the caller's JobDetail: after the call its JobDataMap no longer
                // holds the JobParameters entry.
                job.JobDataMap.Remove("JobParameters");

                byte[] data = SerializeJobData(job.JobDataMap);

                StringBuilder query = new StringBuilder();

                query.Append("UPDATE Scd_JobDetails SET ");
                query.Append("Description = @Description, ");
                query.Append("JobClassName = @JobClassName, ");
                query.Append("IsDurable = @IsDurable, ");
                query.Append("IsVolatile = @IsVolatile, ");
                query.Append("IsStateful = @IsStateful, ");
                query.Append("RequestsRecovery = @RequestsRecovery, ");
                query.Append("JobData = @JobData ");
                query.Append("WHERE JobName = @JobName AND JobGroup = @JobGroup");

                ScriptQuery ScriptQuery = new ScriptQuery(query.ToString());

                ScriptQuery.AddParameter("Description", job.Description);
                // Written in the Namespace.Name,Assembly form built by GetStorableJobTypeName.
                ScriptQuery.AddParameter("JobClassName", GetStorableJobTypeName(job.JobType));
                ScriptQuery.AddParameter("IsDurable", job.Durable);
                ScriptQuery.AddParameter("IsVolatile", job.Volatile);
                ScriptQuery.AddParameter("IsStateful", job.Stateful);
                ScriptQuery.AddParameter("RequestsRecovery", job.RequestsRecovery);
                ScriptQuery.AddParameter("JobData", data);
                ScriptQuery.AddParameter("JobName", job.Name);
                ScriptQuery.AddParameter("JobGroup", job.Group);

                insertResult = DataAgent.ExecuteNonQuery(ScriptQuery);

                // Listener rows are replaced only when the job row was actually updated.
                if (insertResult > 0)
                {
                    DB_DeleteJobListeners(DataAgent, job.Name, job.Group);

                    string[] jobListeners = job.JobListenerNames;
                    for (int i = 0; jobListeners != null && i < jobListeners.Length; ++i)
                    {
                        DB_InsertJobListener(DataAgent, job, jobListeners[i]);
                    }
                }

                // Old parameter rows are deleted before the current ones are inserted, so names
                // that were dropped do not linger.
                DB_DeleteJobParameters(DataAgent, job.Name);

                insertResult += DB_InsertJobParameters(DataAgent, job, JobParameters);

                DataAgent.CommitTransaction();
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }

            return insertResult;
        }

        /// <summary>
        /// Inserts the job row, its listener names and its parameters in one transaction. The
        /// result counts only the job row insert.
        /// </summary>
        private int DB_InsertJobDetail(DataAgent DataAgent, JobDetail job)
        {
            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                // As in the update, JobParameters is taken out of the map, and so out of the
                // caller's JobDetail, before the rest is serialized.
                JobParametersBase JobParameters = (JobParametersBase)job.JobDataMap.Get("JobParameters");

                job.JobDataMap.Remove("JobParameters");

                byte[] data = SerializeJobData(job.JobDataMap);

                InsertQuery InsertQuery = new InsertQuery("Scd_JobDetails");

                InsertQuery.AddParameter("JobName", job.Name);
                InsertQuery.AddParameter("JobGroup", job.Group);
                InsertQuery.AddParameter("Description", job.Description);
                InsertQuery.AddParameter("JobClassName", GetStorableJobTypeName(job.JobType));
                InsertQuery.AddParameter("IsDurable", job.Durable);
                InsertQuery.AddParameter("IsVolatile", job.Volatile);
                InsertQuery.AddParameter("IsStateful", job.Stateful);
                InsertQuery.AddParameter("RequestsRecovery", job.RequestsRecovery);
                InsertQuery.AddParameter("JobData", data);

                int insertResult = DataAgent.ExecuteNonQuery(InsertQuery);

                if (insertResult > 0)
                {
                    string[] jobListeners = job.JobListenerNames;

                    for (int i = 0; jobListeners != null && i < jobListeners.Length; ++i)
                    {
                        DB_InsertJobListener(DataAgent, job, jobListeners[i]);
                    }
                }

                // Parameters are inserted even when the job row insert reported no rows.
                DB_InsertJobParameters(DataAgent, job, JobParameters);

                DataAgent.CommitTransaction();

                return insertResult;
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Converts the parameters object into a name-to-(type, value) dictionary and inserts one
        /// row per entry. The result is the total rows inserted, 0 when there are no parameters.
        /// </summary>
        private int DB_InsertJobParameters(DataAgent DataAgent, JobDetail job, JobParametersBase JobParameters)
        {
            int result = 0;

            Dictionary<string, JobParametersTypeConverters.JobParametersDBFormat> DBParameters = JobParametersTypeConverters.GetParametersInDBFormat(JobParameters);

            foreach (KeyValuePair<string, JobParametersTypeConverters.JobParametersDBFormat> KvP in DBParameters)
            {
                InsertQuery InsertQuery = new InsertQuery("Scd_JobParameters");

                InsertQuery.AddParameter("JobName", job.Name);
                InsertQuery.AddParameter("ParameterName", KvP.Key);
                // The type is stored by its enum name, which GetJobParameters parses back with
                // Enum.Parse.
                InsertQuery.AddParameter("ParameterType", KvP.Value.Type.ToString());
                InsertQuery.AddParameter("ParameterValue", KvP.Value.Value);

                result += DataAgent.ExecuteNonQuery(InsertQuery);
            }

            return result;
        }

        #endregion

        #region Triggers

        /// <summary>
        /// True when the group has a row in Scd_PausedTriggerGroups. Also used with the
        /// ALL_GROUPS_PAUSED sentinel.
        /// </summary>
        private bool DB_IsTriggerGroupPaused(DataAgent DataAgent, string groupName)
        {
            string query = "SELECT TriggerGroup FROM Scd_PausedTriggerGroups WHERE TriggerGroup = @TriggerGroup";

            SelectQuery SelectQuery = new SelectQuery(query);

            SelectQuery.AddParameter("TriggerGroup", groupName);

            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                return DataReader.Read();
            }
        }

        /// <summary>
        /// Adds one paused-group row. Callers check first so a group is not inserted twice.
        /// </summary>
        private int DB_InsertPausedTriggerGroup(DataAgent DataAgent, string groupName)
        {
            InsertQuery InsertQuery = new InsertQuery("Scd_PausedTriggerGroups");

            InsertQuery.AddParameter("TriggerGroup", groupName);

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// Reads the job row by ordinal, rebuilds its JobDataMap, then adds the JobParameters entry
        /// from the parameter table. Null when no row exists.
        /// </summary>
        private JobDetail DB_SelectJobDetail(DataAgent DataAgent, string jobName, string groupName, ITypeLoadHelper classLoadHelper)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            query.Append("JobName, JobGroup, Description, JobClassName, ");
            query.Append("IsDurable, IsVolatile, IsStateful, RequestsRecovery, ");
            query.Append("JobData ");
            query.Append("FROM Scd_JobDetails ");
            query.Append("WHERE JobName = @JobName AND JobGroup = @JobGroup");

            SelectQuery SelectQuery = new SelectQuery(query.ToString());

            SelectQuery.AddParameter("JobName", jobName);
            SelectQuery.AddParameter("JobGroup", groupName);

            JobDetail job = new JobDetail();

            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                if (DataReader.Read())
                {
                    // These ordinals follow the SELECT list above, so the two must be changed
                    // together.
                    job.Name = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                    job.Group = DataAgent.GetDataReaderValue<string>(DataReader, 1);
                    job.Description = DataAgent.GetDataReaderValue<string>(DataReader, 2);
                    job.JobType = classLoadHelper.LoadType(DataAgent.GetDataReaderValue<string>(DataReader, 3));
                    job.Durable = DataAgent.GetDataReaderValue<bool>(DataReader, 4);
                    job.Volatile = DataAgent.GetDataReaderValue<bool>(DataReader, 5);
                    job.RequestsRecovery = DataAgent.GetDataReaderValue<bool>(DataReader, 7);

                    byte[] data = DataAgent.GetDataReaderValue<byte[]>(DataReader, 8);

                    // DeserializeJobData turns a single zero byte into an empty map.
                    job.JobDataMap = DeserializeJobData(data);
                }
                else
                {
                    return null;
                }
            }

            // Added after the reader is closed. GetJobParameters opens its own agent for this.
            job.JobDataMap.Add("JobParameters", GetJobParameters(job.Name, job.JobType.ToString()));

            return job;
        }

        /// <summary>
        /// Same read as DB_SelectJobDetail, but it can limit which parameter rows are loaded.
        /// </summary>
        private JobDetail DB_SelectJobDetail(DataAgent DataAgent, string jobName, string groupName, List<string> JobNeededParameters, ITypeLoadHelper classLoadHelper)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            query.Append("JobName, JobGroup, Description, JobClassName, ");
            query.Append("IsDurable, IsVolatile, IsStateful, RequestsRecovery, ");
            query.Append("JobData ");
            query.Append("FROM Scd_JobDetails ");
            query.Append("WHERE JobName = @JobName AND JobGroup = @JobGroup");

            SelectQuery SelectQuery = new SelectQuery(query.ToString());

            SelectQuery.AddParameter("JobName", jobName);
            SelectQuery.AddParameter("JobGroup", groupName);

            JobDetail job = new JobDetail();

            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                if (DataReader.Read())
                {
                    job.Name = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                    job.Group = DataAgent.GetDataReaderValue<string>(DataReader, 1);
                    job.Description = DataAgent.GetDataReaderValue<string>(DataReader, 2);
                    job.JobType = classLoadHelper.LoadType(DataAgent.GetDataReaderValue<string>(DataReader, 3));
                    job.Durable = DataAgent.GetDataReaderValue<bool>(DataReader, 4);
                    job.Volatile = DataAgent.GetDataReaderValue<bool>(DataReader, 5);
                    job.RequestsRecovery = DataAgent.GetDataReaderValue<bool>(DataReader, 7);

                    byte[] data = DataAgent.GetDataReaderValue<byte[]>(DataReader, 8);

                    job.JobDataMap = DeserializeJobData(data);
                }
                else
                {
                    return null;
                }
            }

            // A null or empty list loads all parameters. Only a non-empty list reaches the
            // filtered GetJobParameters, which needs at least one name.
            if (JobNeededParameters == null || JobNeededParameters.Count == 0)
            {
                job.JobDataMap.Add("JobParameters", GetJobParameters(job.Name, job.JobType.ToString()));
            }
            else
            {
                job.JobDataMap.Add("JobParameters", GetJobParameters(job.Name, job.JobType.ToString(), JobNeededParameters));
            }

            return job;
        }

        /// <summary>
        /// Same query as DB_SelectJobDetail, but it adds no JobParameters entry and resolves the
        /// type without the load helper.
        /// </summary>
        private JobDetail DB_SelectJobBasicDetail(DataAgent DataAgent, string jobName, string groupName, ITypeLoadHelper classLoadHelper)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            query.Append("JobName, JobGroup, Description, JobClassName, ");
            query.Append("IsDurable, IsVolatile, IsStateful, RequestsRecovery, ");
            query.Append("JobData ");
            query.Append("FROM Scd_JobDetails ");
            query.Append("WHERE JobName = @JobName AND JobGroup = @JobGroup");

            SelectQuery SelectQuery = new SelectQuery(query.ToString());

            SelectQuery.AddParameter("JobName", jobName);
            SelectQuery.AddParameter("JobGroup", groupName);

            JobDetail job = new JobDetail();

            using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
            {
                if (DataReader.Read())
                {
                    job.Name = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                    job.Group = DataAgent.GetDataReaderValue<string>(DataReader, 1);
                    job.Description = DataAgent.GetDataReaderValue<string>(DataReader, 2);
                    // Type.GetType returns null when the stored name cannot be resolved, leaving
                    // JobType null.
                    job.JobType = Type.GetType(DataAgent.GetDataReaderValue<string>(DataReader, 3));
                    job.Durable = DataAgent.GetDataReaderValue<bool>(DataReader, 4);
                    job.Volatile = DataAgent.GetDataReaderValue<bool>(DataReader, 5);
                    job.RequestsRecovery = DataAgent.GetDataReaderValue<bool>(DataReader, 7);

                    byte[] data = DataAgent.GetDataReaderValue<byte[]>(DataReader, 8);

                    job.JobDataMap = DeserializeJobData(data);
                }
                else
                {
                    return null;
                }
            }

            return job;
        }

        /// <summary>
        /// Reads every parameter row of the job by JobName alone, converts each back to a typed
        /// entry, and builds the parameters object for the job's type.
        /// </summary>
        private object GetJobParameters(string JobName, string JobClassName)
        {
            // The job type string is mapped to a JobTypeEnum, which decides what kind of
            // parameters object is built.
            JobTypeEnum Type = JobParametersTypeConverters.GetClassType(JobClassName);

            Dictionary<string, JobParametersTypeConverters.JobParametersDBFormat> DBParameters = new Dictionary<string, JobParametersTypeConverters.JobParametersDBFormat>();

            // Runs on its own agent and connection, apart from any transaction the caller holds.
            using (DataAgent DataAgent = NewDataAgent())
            {
                DataAgent.OpenConnection();

                string query = "SELECT * FROM Scd_JobParameters where JobName = @JobName";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("JobName", JobName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        // SELECT * is read by ordinal: columns 1, 2 and 3 must be the parameter
                        // name, type and value.
                        string parameterName = DataAgent.GetDataReaderValue<string>(DataReader, 1);
                        string parameterType = DataAgent.GetDataReaderValue<string>(DataReader, 2);
                        string parameterValue = DataAgent.GetDataReaderValue<string>(DataReader, 3);

                        // A type string that is not a JobParameterType name makes Enum.Parse
                        // throw.
                        JobParameterType type = (JobParameterType)Enum.Parse(typeof(JobParameterType), parameterType);

                        // Two rows with the same parameter name make Dictionary.Add throw.
                        DBParameters.Add(parameterName, new JobParametersTypeConverters.JobParametersDBFormat(parameterName, type, parameterValue)); 
                    }
                }
            }

            return JobParametersTypeConverters.GetJobParametersFromDBParameters(DBParameters, Type);
        }

        /// <summary>
        /// Same as the overload above, but the WHERE clause lists the wanted parameter names as
        /// numbered parameters.
        /// </summary>
        private object GetJobParameters(string JobName, string JobClassName, List<string> JobNeededParameters)
        {
            JobTypeEnum Type = JobParametersTypeConverters.GetClassType(JobClassName);

            Dictionary<string, JobParametersTypeConverters.JobParametersDBFormat> DBParameters = new Dictionary<string, JobParametersTypeConverters.JobParametersDBFormat>();

            using (DataAgent DataAgent = NewDataAgent())
            {
                DataAgent.OpenConnection();

                StringBuilder query = new StringBuilder("SELECT * FROM Scd_JobParameters ");

                StringBuilder condition = new StringBuilder();

                condition.Append("WHERE ");

                condition.Append("JobName = @JobName ");

                condition.Append("AND (");

                // Example: for names A, B and C the clause becomes "AND (ParameterName =
                // @ParameterName0 OR ParameterName = @ParameterName1 OR ParameterName =
                // @ParameterName2)". The loop writes all but the last name.
                for (int i = 0; i < JobNeededParameters.Count - 1; i++)
                {
                    condition.Append("ParameterName = @ParameterName" + i + " ");

                    condition.Append("OR ");
                }

                // Closes the list with the last index. With an empty list it would refer to
                // @ParameterName-1, which is never bound, so callers pass at least one name.
                condition.Append("ParameterName = @ParameterName" + (JobNeededParameters.Count - 1) + ") ");

                query.Append(condition);

                SelectQuery SelectQuery = new SelectQuery(query.ToString());

                SelectQuery.AddParameter("JobName", JobName);

                // Binds each name to the index used in the clause.
                for (int i = 0; i < JobNeededParameters.Count; i++)
                {
                    SelectQuery.AddParameter("ParameterName" + i, JobNeededParameters[i]);
                }

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        string parameterName = DataAgent.GetDataReaderValue<string>(DataReader, 1);
                        string parameterType = DataAgent.GetDataReaderValue<string>(DataReader, 2);
                        string parameterValue = DataAgent.GetDataReaderValue<string>(DataReader, 3);

                        JobParameterType type = (JobParameterType)Enum.Parse(typeof(JobParameterType), parameterType);

                        DBParameters.Add(parameterName, new JobParametersTypeConverters.JobParametersDBFormat(parameterName, type, parameterValue));
                    }
                }
            }

            return JobParametersTypeConverters.GetJobParametersFromDBParameters(DBParameters, Type);
        }

        /// <summary>
        /// Updates the repeat settings and fire count of a simple trigger. The interval is stored
        /// as total milliseconds and read back with TimeSpan.FromMilliseconds.
        /// </summary>
        private int DB_UpdateSimpleTrigger(DataAgent DataAgent, SimpleTrigger trigger)
        {
            StringBuilder query = new StringBuilder();

            query.Append("UPDATE Scd_Triggers_Simple SET ");
            query.Append("RepeatCount = @RepeatCount, ");
            query.Append("RepeatInterval = @RepeatInterval, ");
            query.Append("TimesTriggered = @TimesTriggered ");
            query.Append("WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup");

            ScriptQuery ScriptQuery = new ScriptQuery(query.ToString());

            ScriptQuery.AddParameter("RepeatCount", trigger.RepeatCount);
            ScriptQuery.AddParameter("RepeatInterval", trigger.RepeatInterval.TotalMilliseconds);
            ScriptQuery.AddParameter("TimesTriggered", trigger.TimesTriggered);
            ScriptQuery.AddParameter("TriggerName", trigger.Name);
            ScriptQuery.AddParameter("TriggerGroup", trigger.Group);
           
            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Only the cron expression is updated. The TimeZoneID column written on insert is left as
        /// it is.
        /// </summary>
        private int DB_UpdateCronTrigger(DataAgent DataAgent, CronTrigger trigger)
        {
            StringBuilder query = new StringBuilder();

            query.Append("UPDATE Scd_Triggers_Cron SET ");
            query.Append("CronExpression = @CronExpression ");
            query.Append("WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup");

            ScriptQuery ScriptQuery = new ScriptQuery(query.ToString());

            ScriptQuery.AddParameter("CronExpression", trigger.CronExpressionString);
            ScriptQuery.AddParameter("TriggerName", trigger.Name);
            ScriptQuery.AddParameter("TriggerGroup", trigger.Group);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// The whole trigger object is serialized again, so the blob always reflects the trigger as
        /// it is now.
        /// </summary>
        private int DB_UpdateBlobTrigger(DataAgent DataAgent, Trigger trigger)
        {
            byte[] data = FENROBEX.Server.Common.SerializationUtils.SerializeObject(trigger);


            StringBuilder query = new StringBuilder();

            query.Append("UPDATE Scd_Triggers_Blob SET ");
            query.Append("BlobData = @BlobData ");
            query.Append("WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup");

            ScriptQuery ScriptQuery = new ScriptQuery(query.ToString());

            ScriptQuery.AddParameter("BlobData", data);
            ScriptQuery.AddParameter("TriggerName", trigger.Name);
            ScriptQuery.AddParameter("TriggerGroup", trigger.Group);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Rewrites every column of the main trigger row and, when a row was updated, replaces its
        /// listener rows. Times are stored as ticks, with -1 for no next or previous fire time and
        /// 0 for no end time; DB_SelectTrigger reads only positive ticks back as a time.
        /// </summary>
        private int DB_UpdateTrigger(DataAgent DataAgent, Trigger trigger, string state, JobDetail jobDetail)
        {
            bool dirty = trigger.JobDataMap.Dirty;
            byte[] data = null;
            // JobData is rewritten only when the map is dirty. A dirty but empty map leaves data
            // null, so the column is set to null.
            if (dirty && trigger.JobDataMap.Count > 0)
            {
                data = SerializeJobData(trigger.JobDataMap);
            }

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                StringBuilder query = new StringBuilder();

                query.Append("UPDATE Scd_Triggers SET ");
                query.Append("JobName = @JobName, ");
                query.Append("JobGroup = @JobGroup, ");
                query.Append("IsVolatile = @IsVolatile, ");
                query.Append("Description = @Description, ");
                query.Append("NextFireTime = @NextFireTime, ");
                query.Append("PreviousFireTime = @PreviousFireTime, ");
                query.Append("TriggerState = @TriggerState, ");
                query.Append("TriggerType = @TriggerType, ");
                query.Append("StartTime = @StartTime, ");
                query.Append("EndTime = @EndTime, ");
                query.Append("CalendarName = @CalendarName, ");
                query.Append("MifireInstr = @MifireInstr, ");
                query.Append("Priority = @Priority ");
                // The SQL fragment and the parameter bound further down are both conditional on
                // the same flag and must stay in step.
                if (dirty)
                {
                    query.Append(", JobData = @JobData ");
                }
                query.Append("WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup");

                ScriptQuery ScriptQuery = new ScriptQuery(query.ToString());

                ScriptQuery.AddParameter("JobName", trigger.JobName);
                ScriptQuery.AddParameter("JobGroup", trigger.JobGroup);
                ScriptQuery.AddParameter("IsVolatile", trigger.Volatile);
                ScriptQuery.AddParameter("Description", trigger.Description);

                long nftUTC = -1;
                if (trigger.GetNextFireTimeUtc().HasValue)
                {
                    nftUTC = trigger.GetNextFireTimeUtc().Value.Ticks;
                }

                ScriptQuery.AddParameter("NextFireTime", nftUTC);


                long pftUTC = -1;
                if (trigger.GetPreviousFireTimeUtc().HasValue)
                {
                    pftUTC = trigger.GetPreviousFireTimeUtc().Value.Ticks;
                }

                ScriptQuery.AddParameter("PreviousFireTime", pftUTC);

                ScriptQuery.AddParameter("TriggerState", state);
                // The same type test as StoreTrigger, so the TriggerType column names the table
                // StoreTrigger wrote to.
                if (trigger is SimpleTrigger && !trigger.HasAdditionalProperties)
                {
                    ScriptQuery.AddParameter("TriggerType", TRIGGER_TYPE_SIMPLE);
                }
                else if (trigger is CronTrigger && !trigger.HasAdditionalProperties)
                {
                    ScriptQuery.AddParameter("TriggerType", TRIGGER_TYPE_CRON);
                }
                else
                {
                    ScriptQuery.AddParameter("TriggerType", TRIGGER_TYPE_BLOB);
                }

                ScriptQuery.AddParameter("StartTime", trigger.StartTimeUtc.Ticks);

                long endTime = 0;
                if (trigger.EndTimeUtc.HasValue)
                {
                    endTime = trigger.EndTimeUtc.Value.Ticks;
                }

                ScriptQuery.AddParameter("EndTime", endTime);
                ScriptQuery.AddParameter("CalendarName", trigger.CalendarName);
                ScriptQuery.AddParameter("MifireInstr", trigger.MisfireInstruction);
                ScriptQuery.AddParameter("Priority", trigger.Priority);
                
                if (dirty)
                {
                    ScriptQuery.AddParameter("JobData", data);
                }
                ScriptQuery.AddParameter("TriggerName", trigger.Name);
                ScriptQuery.AddParameter("TriggerGroup", trigger.Group);
                
                int insertResult = DataAgent.ExecuteNonQuery(ScriptQuery);

                // Listener rows are replaced only when the trigger row was found.
                if (insertResult > 0)
                {
                    DB_DeleteTriggerListeners(DataAgent, trigger.Name, trigger.Group);

                    string[] triggerListeners = trigger.TriggerListenerNames;
                    for (int i = 0; triggerListeners != null && i < triggerListeners.Length; ++i)
                    {
                        DB_InsertTriggerListener(DataAgent, trigger, triggerListeners[i]);
                    }
                }

                DataAgent.CommitTransaction();

                return insertResult;
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Inserts the main trigger row and its listener names in its own transaction on the agent.
        /// JobData is serialized only when the map has entries and is otherwise written as null.
        /// </summary>
        private int DB_InsertTrigger(DataAgent DataAgent, Trigger trigger, string state, JobDetail jobDetail)
        {
            byte[] data = null;
            if (trigger.JobDataMap.Count > 0)
            {
                data = SerializeJobData(trigger.JobDataMap);
            }

            DataAgent.OpenConnection();
            DataAgent.BeginTransaction();

            try
            {
                InsertQuery InsertQuery = new InsertQuery("Scd_Triggers");

                InsertQuery.AddParameter("TriggerName", trigger.Name);
                InsertQuery.AddParameter("TriggerGroup", trigger.Group);
                InsertQuery.AddParameter("JobName", trigger.JobName);
                InsertQuery.AddParameter("JobGroup", trigger.JobGroup);
                InsertQuery.AddParameter("IsVolatile", trigger.Volatile);
                InsertQuery.AddParameter("Description", trigger.Description);

                // No NextFireTime parameter is added when the trigger has no next fire time.
                if (trigger.GetNextFireTimeUtc().HasValue)
                {
                    InsertQuery.AddParameter("NextFireTime", trigger.GetNextFireTimeUtc().Value.Ticks);
                }

                // As in the update, -1 means no previous fire time and 0 means no end time.
                long prevFireTime = -1;
                if (trigger.GetPreviousFireTimeUtc().HasValue)
                {
                    prevFireTime = trigger.GetPreviousFireTimeUtc().Value.Ticks;
                }

                InsertQuery.AddParameter("PreviousFireTime", prevFireTime);
                InsertQuery.AddParameter("TriggerState", state);

                if (trigger is SimpleTrigger && !trigger.HasAdditionalProperties)
                {
                    InsertQuery.AddParameter("TriggerType", TRIGGER_TYPE_SIMPLE);
                }
                else if (trigger is CronTrigger && !trigger.HasAdditionalProperties)
                {
                    InsertQuery.AddParameter("TriggerType", TRIGGER_TYPE_CRON);
                }
                else
                {
                    InsertQuery.AddParameter("TriggerType", TRIGGER_TYPE_BLOB);
                }

                InsertQuery.AddParameter("StartTime", trigger.StartTimeUtc.Ticks);

                long endTime = 0;
                if (trigger.EndTimeUtc.HasValue)
                {
                    endTime = trigger.EndTimeUtc.Value.Ticks;
                }

                InsertQuery.AddParameter("EndTime", endTime);
                InsertQuery.AddParameter("CalendarName", trigger.CalendarName);
                InsertQuery.AddParameter("MifireInstr", trigger.MisfireInstruction);
                InsertQuery.AddParameter("Priority", trigger.Priority);
                InsertQuery.AddParameter("JobData", data);

                int insertResult = DataAgent.ExecuteNonQuery(InsertQuery);

                // Listener rows are written only after the trigger row insert succeeded.
                if (insertResult > 0)
                {
                    string[] triggerListeners = trigger.TriggerListenerNames;
                    for (int i = 0; triggerListeners != null && i < triggerListeners.Length; ++i)
                    {
                        DB_InsertTriggerListener(DataAgent, trigger, triggerListeners[i]);
                    }
                }

                DataAgent.CommitTransaction();

                return insertResult;
            }
            catch
            {
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Stores the simple trigger's repeat count, interval in milliseconds and fire count, keyed
        /// like the main row.
        /// </summary>
        private int DB_InsertSimpleTrigger(DataAgent DataAgent, SimpleTrigger trigger)
        {
            // save some clock cycles by unrolling update trigger and doing direct insert
            InsertQuery InsertQuery = new InsertQuery("Scd_Triggers_Simple");

            InsertQuery.AddParameter("TriggerName", trigger.Name);
            InsertQuery.AddParameter("TriggerGroup", trigger.Group);
            InsertQuery.AddParameter("RepeatCount", trigger.RepeatCount);
            InsertQuery.AddParameter("RepeatInterval", trigger.RepeatInterval.TotalMilliseconds);
            InsertQuery.AddParameter("TimesTriggered", trigger.TimesTriggered);

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// Used for every trigger that is neither a plain simple nor a plain cron trigger. The
        /// serialized object includes all of its properties.
        /// </summary>
        private int DB_InsertBlobTrigger(DataAgent DataAgent, Trigger trigger)
        {
            byte[] data = FENROBEX.Server.Common.SerializationUtils.SerializeObject(trigger);

            InsertQuery InsertQuery = new InsertQuery("Scd_Triggers_Blob");

            InsertQuery.AddParameter("TriggerName", trigger.Name);
            InsertQuery.AddParameter("TriggerGroup", trigger.Group);
            InsertQuery.AddParameter("BlobData", data);

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// The time zone is stored by its Id, which DB_SelectTrigger passes to
        /// TimeZoneInfo.FindSystemTimeZoneById.
        /// </summary>
        private int DB_InsertCronTrigger(DataAgent DataAgent, CronTrigger trigger)
        {
            // save some clock cycles by unrolling update trigger and doing direct insert
            InsertQuery InsertQuery = new InsertQuery("Scd_Triggers_Cron");

            InsertQuery.AddParameter("TriggerName", trigger.Name);
            InsertQuery.AddParameter("TriggerGroup", trigger.Group);
            InsertQuery.AddParameter("CronExpression", trigger.CronExpressionString);
            InsertQuery.AddParameter("TimeZoneID", trigger.TimeZone.Id);

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// Loads fired rows for one job, or for a whole job group when jobName is null. Columns are
        /// read by name, so their order does not matter.
        /// </summary>
        private List<FiredTriggerRecord> DB_SelectFiredTriggerRecordsByJob(DataAgent DataAgent, string jobName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                List<FiredTriggerRecord> lst = new List<FiredTriggerRecord>();

                SelectQuery SelectQuery;
                // A null job name widens the filter to the group alone.
                if (jobName != null)
                {
                    SelectQuery = new SelectQuery("SELECT * FROM Scd_FiredTriggers WHERE JobName = @JobName AND JobGroup = @JobGroup");

                    SelectQuery.AddParameter("JobName", jobName);
                    SelectQuery.AddParameter("JobGroup", groupName);
                }
                else
                {
                    SelectQuery = new SelectQuery("SELECT * FROM Scd_FiredTriggers WHERE JobGroup = @JobGroup");

                    SelectQuery.AddParameter("JobGroup", groupName);
                }

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        FiredTriggerRecord rec = new FiredTriggerRecord();

                        rec.FireInstanceId = DataAgent.GetDataReaderValue<string>(DataReader, "EntryID");
                        rec.FireInstanceState = DataAgent.GetDataReaderValue<string>(DataReader, "State");
                        rec.FireTimestamp = DataAgent.GetDataReaderValue<long>(DataReader, "FiredTime");
                        rec.Priority = DataAgent.GetDataReaderValue<int>(DataReader, "Priority");
                        rec.SchedulerInstanceId = DataAgent.GetDataReaderValue<string>(DataReader, "InstanceName");
                        rec.TriggerIsVolatile = DataAgent.GetDataReaderValue<bool>(DataReader, "IsVolatile");
                        rec.TriggerKey = new Key(DataAgent.GetDataReaderValue<string>(DataReader, "TriggerName"), DataAgent.GetDataReaderValue<string>(DataReader, "TriggerGroup"));

                        // only select job info once the trigger has fired; ACQUIRED records
                        // carry no job info
                        if (rec.FireInstanceState != STATE_ACQUIRED)
                        {
                            // JobIsStateful, JobRequestsRecovery and JobKey are left unset for
                            // ACQUIRED records and filled for any other state.
                            rec.JobIsStateful = DataAgent.GetDataReaderValue<bool>(DataReader, "IsStateful");
                            rec.JobRequestsRecovery = DataAgent.GetDataReaderValue<bool>(DataReader, "RequestsRecovery");
                            rec.JobKey = new Key(DataAgent.GetDataReaderValue<string>(DataReader, "JobName"), DataAgent.GetDataReaderValue<string>(DataReader, "JobGroup"));
                        }

                        // Every row is returned, including ACQUIRED rows whose job fields stay
                        // unset.
                        lst.Add(rec);
                    }
                }

                return (lst);
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Names are returned in the order the reader gives them. A zero-length array means no
        /// listeners.
        /// </summary>
        private string[] DB_SelectJobListeners(DataAgent DataAgent, string jobName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                List<string> Result = new List<string>();

                string query = "SELECT JobListener FROM Scd_JobListeners WHERE JobName = @JobName AND JobGroup = @JobGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("JobName", jobName);
                SelectQuery.AddParameter("JobGroup", groupName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Result.Add(DataAgent.GetDataReaderValue<string>(DataReader, 0));
                    }
                }

                return Result.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Reads the main trigger row, then the row of the table its TriggerType names, and
        /// rebuilds a SimpleTrigger or CronTrigger, or deserializes a blob trigger. Null when the
        /// type-specific row is missing or the cron trigger cannot be built.
        /// </summary>
        private Trigger DB_SelectTrigger(DataAgent DataAgent, string triggerName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                Trigger trigger = null;
                string jobName = null;
                string jobGroup = null;

                bool volatility = false;
                string description = "";
                string triggerType = null;
                string calendarName = null;
                // These placeholders are only kept when no main row is found.
                int misFireInstr = Int32.MinValue;
                int priority = Int32.MinValue;
                JobDataMap data = null;

                DateTime? nextFireTime = null;
                DateTime? prevFireTime = null;
                DateTime startTime = DateTime.MinValue;
                DateTime? endTime = null;

                string query = "SELECT * FROM Scd_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("TriggerName", triggerName);
                SelectQuery.AddParameter("TriggerGroup", groupName);

                using (DbDataReader DataReader1 = DataAgent.ExecuteReader(SelectQuery))
                {
                    if (DataReader1.Read())
                    {
                        jobName = DataAgent.GetDataReaderValue<string>(DataReader1, "JobName");
                        jobGroup = DataAgent.GetDataReaderValue<string>(DataReader1, "JobGroup");
                        volatility = DataAgent.GetDataReaderValue<bool>(DataReader1, "IsVolatile");
                        description = DataAgent.GetDataReaderValue<string>(DataReader1, "Description");
                        long nextFireTimeUTC = DataAgent.GetDataReaderValue<long>(DataReader1, "NextFireTime");
                        long prevFireTimeUTC = DataAgent.GetDataReaderValue<long>(DataReader1, "PreviousFireTime");
                        triggerType = DataAgent.GetDataReaderValue<string>(DataReader1, "TriggerType");

                        long startTimeUTC = DataAgent.GetDataReaderValue<long>(DataReader1, "StartTime");

                        long endTimeUTC = DataAgent.GetDataReaderValue<long>(DataReader1, "EndTime");

                        calendarName = DataAgent.GetDataReaderValue<string>(DataReader1, "CalendarName");
                        misFireInstr = DataAgent.GetDataReaderValue<int>(DataReader1, "MifireInstr");
                        priority = DataAgent.GetDataReaderValue<int>(DataReader1, "Priority");

                        byte[] data1 = DataAgent.GetDataReaderValue<byte[]>(DataReader1, "JobData");
                        data = DeserializeJobData(data1);

                        // Stored -1 or 0 ticks both read back as no next fire time, matching the
                        // sentinels written by DB_UpdateTrigger and DB_InsertTrigger.
                        if (nextFireTimeUTC > 0)
                        {
                            nextFireTime = new DateTime(nextFireTimeUTC);
                        }
                        if (prevFireTimeUTC > 0)
                        {
                            prevFireTime = new DateTime(prevFireTimeUTC);
                        }

                        // The start time is always converted, since both writers always store it.
                        startTime = new DateTime(startTimeUTC);
                        if (endTimeUTC > 0)
                        {
                            endTime = new DateTime(endTimeUTC);
                        }
                    }
                }
                // A missing main row leaves triggerType null, which goes to the default case and
                // throws.
                switch (triggerType)
                {
                    case TRIGGER_TYPE_SIMPLE:

                        query = "SELECT * FROM Scd_Triggers_Simple WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                        SelectQuery = new SelectQuery(query);

                        SelectQuery.AddParameter("TriggerName", triggerName);
                        SelectQuery.AddParameter("TriggerGroup", groupName);

                        using (DbDataReader DataReader2 = DataAgent.ExecuteReader(SelectQuery))
                        {
                            if (DataReader2.Read())
                            {
                                int repeatCount = DataAgent.GetDataReaderValue<int>(DataReader2, "RepeatCount");
                                long repeatInterval = DataAgent.GetDataReaderValue<long>(DataReader2, "RepeatInterval");
                                int timesTriggered = DataAgent.GetDataReaderValue<int>(DataReader2, "TimesTriggered");

                                // The repeat interval stored in milliseconds becomes a TimeSpan
                                // again.
                                SimpleTrigger st = new SimpleTrigger(triggerName, groupName, jobName, jobGroup, startTime, endTime, repeatCount, TimeSpan.FromMilliseconds(repeatInterval));

                                st.CalendarName = calendarName;
                                st.MisfireInstruction = misFireInstr;
                                st.TimesTriggered = timesTriggered;
                                st.Volatile = volatility;
                                // Times read from the main row replace those the constructor
                                // computed.
                                st.SetNextFireTime(nextFireTime);
                                st.SetPreviousFireTime(prevFireTime);
                                st.Description = description;
                                st.Priority = priority;

                                // Without stored job data, the trigger keeps the map its
                                // constructor gave it.
                                if (data != null)
                                {
                                    st.JobDataMap = data;
                                }

                                trigger = st;
                            }
                        }

                        break;

                    case TRIGGER_TYPE_CRON:

                        query = "SELECT * FROM Scd_Triggers_Cron WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                        SelectQuery = new SelectQuery(query);

                        SelectQuery.AddParameter("TriggerName", triggerName);
                        SelectQuery.AddParameter("TriggerGroup", groupName);

                        using (DbDataReader DataReader3 = DataAgent.ExecuteReader(SelectQuery))
                        {
                            if (DataReader3.Read())
                            {
                                string cronExpr = DataAgent.GetDataReaderValue<string>(DataReader3, "CronExpression");

                                string tz = DataAgent.GetDataReaderValue<string>(DataReader3, "TimeZoneID");

                                CronTrigger ct = null;

                                try
                                {
                                    TimeZoneInfo timeZoneInfo = null;
                                    // A null time zone id is passed to the constructor as a null
                                    // TimeZoneInfo.
                                    if (tz != null)
                                    {
                                        timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(tz);
                                    }

                                    // An unknown zone id or an invalid expression throws here. The
                                    // empty catch leaves ct null, so no trigger is returned.
                                    ct = new CronTrigger(triggerName, groupName, jobName, jobGroup, startTime, endTime, cronExpr, timeZoneInfo);
                                }
                                catch (Exception)
                                {
                                }

                                if (ct != null)
                                {
                                    ct.CalendarName = calendarName;
                                    ct.MisfireInstruction = misFireInstr;
                                    ct.Volatile = volatility;
                                    ct.SetNextFireTime(nextFireTime);
                                    ct.SetPreviousFireTime(prevFireTime);
                                    ct.Description = description;

                                    if (data != null)
                                    {
                                        ct.JobDataMap = data;
                                    }

                                    trigger = ct;
                                }
                            }
                        }
                        break;

                    case TRIGGER_TYPE_BLOB:

                        query = "SELECT * FROM Scd_Triggers_Blob WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                        SelectQuery = new SelectQuery(query);

                        SelectQuery.AddParameter("TriggerName", triggerName);
                        SelectQuery.AddParameter("TriggerGroup", groupName);

                        using (DbDataReader DataReader4 = DataAgent.ExecuteReader(SelectQuery))
                        {
                            if (DataReader4.Read())
                            {
                                // The blob is the whole serialized trigger. Values from the main
                                // row, such as state-related times, are not applied to it.
                                trigger = (Trigger) FENROBEX.Server.Common.SerializationUtils.DeserializeObject(DataAgent.GetDataReaderValue<byte[]>(DataReader4, "BlobData"));
                            }
                        }

                        break;
                    default:
                        // Any other TriggerType value, or none at all, ends the read with an
                        // exception.
                        throw new Exception("Class for trigger type '" + triggerType + "' not found.");
                }

                return trigger;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Names are returned in reader order. RetrieveTrigger adds them to the trigger after
        /// clearing its own.
        /// </summary>
        private string[] DB_SelectTriggerListeners(DataAgent DataAgent, string triggerName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerListener FROM Scd_TriggerListeners WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("TriggerName", triggerName);
                SelectQuery.AddParameter("TriggerGroup", groupName);

                List<string> Result = new List<string>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Result.Add(DataAgent.GetDataReaderValue<string>(DataReader, 0));
                    }
                }

                return Result.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        #endregion

        #region Calendars

        /// <summary>
        /// True when a row with this calendar name exists.
        /// </summary>
        private bool DB_CalendarExists(DataAgent DataAgent, string calendarName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT CalendarName FROM Scd_Calendars WHERE CalendarName = @CalendarName";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("CalendarName", calendarName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    return DataReader.Read();
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// The calendar is stored as a serialized object and read back by DB_SelectCalendar.
        /// </summary>
        private int DB_InsertCalendar(DataAgent DataAgent, string calendarName, ICalendar calendar)
        {
            byte[] data = FENROBEX.Server.Common.SerializationUtils.SerializeObject(calendar);

            InsertQuery InsertQuery = new InsertQuery("Scd_Calendars");

            InsertQuery.AddParameter("Calendar", data);
            InsertQuery.AddParameter("CalendarName", calendarName);

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// Returns the number of rows updated. StoreCalendar treats less than one as a failure.
        /// </summary>
        private int DB_UpdateCalendar(DataAgent DataAgent, string calendarName, ICalendar calendar)
        {
            byte[] data = FENROBEX.Server.Common.SerializationUtils.SerializeObject(calendar);

            StringBuilder query = new StringBuilder();

            query.Append("UPDATE Scd_Calendars SET ");
            query.Append("Calendar = @Calendar ");
            query.Append("WHERE CalendarName = @CalendarName ");

            ScriptQuery ScriptQuery = new ScriptQuery(query.ToString());

            ScriptQuery.AddParameter("Calendar", data);
            ScriptQuery.AddParameter("CalendarName", calendarName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Collects every trigger key that names the calendar, then rebuilds each trigger. The keys
        /// are read first because each DB_SelectTrigger runs its own readers on the same agent.
        /// </summary>
        private Trigger[] DB_SelectTriggersForCalendar(DataAgent DataAgent, string calName)
        {
            DataAgent.OpenConnection();

            try
            {
                List<Trigger> trigList = new List<Trigger>();

                string query = "SELECT TriggerName, TriggerGroup FROM Scd_Triggers WHERE CalendarName = @CalendarName";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("CalendarName", calName);

                List<Pair> triggerKeys = new List<Pair>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Pair pair = new Pair();

                        pair.First = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                        pair.Second = DataAgent.GetDataReaderValue<string>(DataReader, 1);

                        triggerKeys.Add(pair);
                    }
                }

                foreach (Pair pair in triggerKeys)
                {
                    // Unlike DB_SelectTriggersForJob, a null result from DB_SelectTrigger is added
                    // to the list as it is.
                    trigList.Add(DB_SelectTrigger(DataAgent, (string) pair.First, (string) pair.Second));
                }

                return trigList.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// True when at least one trigger row names the calendar. RemoveCalendar refuses to delete
        /// it in that case.
        /// </summary>
        private bool DB_CalendarIsReferenced(DataAgent DataAgent, string calendarName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT CalendarName FROM Scd_Triggers WHERE CalendarName = @CalendarName";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("CalendarName", calendarName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    return DataReader.Read();
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Returns the number of rows deleted. RemoveCalendar reports true when it is positive.
        /// </summary>
        private int DB_DeleteCalendar(DataAgent DataAgent, string calendarName)
        {
            string query = "DELETE FROM Scd_Calendars WHERE CalendarName = @CalendarName";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("CalendarName", calendarName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Null when no row exists for the name. RetrieveCalendar caches that null, but it still
        /// queries again next time.
        /// </summary>
        private ICalendar DB_SelectCalendar(DataAgent DataAgent, string calendarName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT * FROM Scd_Calendars WHERE CalendarName = @CalendarName";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("CalendarName", calendarName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    ICalendar cal = null;

                    if (DataReader.Read())
                    {
                        cal = (ICalendar)FENROBEX.Server.Common.SerializationUtils.DeserializeObject(DataAgent.GetDataReaderValue<byte[]>(DataReader, "Calendar"));
                    }
                    return cal;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        #endregion

        #region Database Information Retrieval

        /// <summary>
        /// Single scalar query through GetValue.
        /// </summary>
        private int DB_SelectNumJobs(DataAgent DataAgent)
        {
            string query = "SELECT COUNT(JobName) FROM Scd_JobDetails";

            SelectQuery SelectQuery = new SelectQuery(query);

            return DataAgent.GetValue<int>(SelectQuery);
        }

        /// <summary>
        /// Counts every trigger row, whatever its state.
        /// </summary>
        private int DB_SelectNumTriggers(DataAgent DataAgent)
        {
            string query = "SELECT COUNT(TriggerName) FROM Scd_Triggers";

            SelectQuery SelectQuery = new SelectQuery(query);

            return DataAgent.GetValue<int>(SelectQuery);
        }

        /// <summary>
        /// Counts calendar rows only, not cached entries.
        /// </summary>
        private int DB_SelectNumCalendars(DataAgent DataAgent)
        {
            string query = "SELECT COUNT(CalendarName) FROM Scd_Calendars";

            SelectQuery SelectQuery = new SelectQuery(query);

            return DataAgent.GetValue<int>(SelectQuery);
        }

        /// <summary>
        /// Job names are returned by group only.
        /// </summary>
        private string[] DB_SelectJobsInGroup(DataAgent DataAgent, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT JobName FROM Scd_JobDetails WHERE JobGroup = @JobGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("JobGroup", groupName);

                List<string> Result = new List<string>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Result.Add(DataAgent.GetDataReaderValue<string>(DataReader, 0));
                    }
                }

                return Result.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Trigger names are returned by group only. ResumeTriggerGroup resumes each one by name
        /// within the group.
        /// </summary>
        private string[] DB_SelectTriggersInGroup(DataAgent DataAgent, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerName FROM Scd_Triggers WHERE TriggerGroup = @TriggerGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("TriggerGroup", groupName);

                List<string> Result = new List<string>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Result.Add(DataAgent.GetDataReaderValue<string>(DataReader, 0));
                    }
                }

                return Result.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// DISTINCT gives each job group once.
        /// </summary>
        private string[] DB_SelectJobGroups(DataAgent DataAgent)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT DISTINCT JobGroup FROM Scd_JobDetails";

                SelectQuery SelectQuery = new SelectQuery(query);

                List<string> Result = new List<string>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Result.Add(DataAgent.GetDataReaderValue<string>(DataReader, 0));
                    }
                }

                return Result.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// DISTINCT gives each trigger group once. PauseAll and ResumeAll loop over this list.
        /// </summary>
        private string[] DB_SelectTriggerGroups(DataAgent DataAgent)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT DISTINCT TriggerGroup FROM Scd_Triggers";

                SelectQuery SelectQuery = new SelectQuery(query);

                List<string> Result = new List<string>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Result.Add(DataAgent.GetDataReaderValue<string>(DataReader, 0));
                    }
                }

                return Result.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Lists every calendar name in the table.
        /// </summary>
        private string[] DB_SelectCalendars(DataAgent DataAgent)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT CalendarName FROM Scd_Calendars";

                SelectQuery SelectQuery = new SelectQuery(query);

                List<string> Result = new List<string>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Result.Add(DataAgent.GetDataReaderValue<string>(DataReader, 0));
                    }
                }

                return Result.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Reads the trigger keys first, then rebuilds each trigger after the reader closes.
        /// Triggers that cannot be rebuilt are left out.
        /// </summary>
        private Trigger[] DB_SelectTriggersForJob(DataAgent DataAgent, string jobName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerName,TriggerGroup FROM Scd_Triggers WHERE JobName = @JobName AND JobGroup = @JobGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("JobName", jobName);
                SelectQuery.AddParameter("JobGroup", groupName);

                List<Pair> triggers = new List<Pair>();

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        Pair p = new Pair();

                        p.First = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                        p.Second = DataAgent.GetDataReaderValue<string>(DataReader, 1);

                        triggers.Add(p);
                    }
                }

                List<Trigger> trigList = new List<Trigger>();

                foreach (Pair pair in triggers)
                {
                    Trigger trigger = DB_SelectTrigger(DataAgent, (string) pair.First, (string) pair.Second);
                    if (trigger != null)
                    {
                        trigList.Add(trigger);
                    }
                }

                return trigList.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        #endregion

        #region Managing Trigger States

        /// <summary>
        /// Returns the state string of one trigger through a scalar query. Callers such as
        /// PauseTrigger and TriggerFired compare it with the STATE_ constants.
        /// </summary>
        private string DB_SelectTriggerState(DataAgent DataAgent, string triggerName, string groupName)
        {
            string query = "SELECT TriggerState FROM Scd_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

            SelectQuery SelectQuery = new SelectQuery(query);

            SelectQuery.AddParameter("TriggerName", triggerName);
            SelectQuery.AddParameter("TriggerGroup", groupName);

            return DataAgent.GetValue<string>(SelectQuery);
        }

        /// <summary>
        /// Sets the state whatever it was before. Use DB_UpdateTriggerStateFromOtherState when the
        /// change must depend on the current state.
        /// </summary>
        private int DB_UpdateTriggerState(DataAgent DataAgent, string triggerName, string groupName, string state)
        {
            string query = "UPDATE Scd_Triggers SET TriggerState = @NewState WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("NewState", state);
            ScriptQuery.AddParameter("TriggerName", triggerName);
            ScriptQuery.AddParameter("TriggerGroup", groupName);
            
            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Changes every trigger in the group that is in any of the three old states. Callers
        /// repeat a state when they need fewer than three.
        /// </summary>
        private int DB_UpdateTriggerGroupStateFromOtherStates(DataAgent DataAgent, string groupName, string newState, string oldState1, string oldState2, string oldState3)
        {
            string query = "UPDATE Scd_Triggers SET TriggerState = @NewState WHERE TriggerGroup = @TriggerGroup AND (TriggerState = @OldState1 OR TriggerState = @OldState2 OR TriggerState = @OldState3)";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("NewState", newState);
            ScriptQuery.AddParameter("TriggerGroup", groupName);
            ScriptQuery.AddParameter("OldState1", oldState1);
            ScriptQuery.AddParameter("OldState2", oldState2);
            ScriptQuery.AddParameter("OldState3", oldState3);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Changes every trigger in the group that is in exactly the old state.
        /// </summary>
        private int DB_UpdateTriggerGroupStateFromOtherState(DataAgent DataAgent, string groupName, string newState, string oldState)
        {
            string query = "UPDATE Scd_Triggers SET TriggerState = @NewState WHERE TriggerGroup = @TriggerGroup AND TriggerState = @OldState";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("NewState", newState);
            ScriptQuery.AddParameter("TriggerGroup", groupName);
            ScriptQuery.AddParameter("OldState", oldState);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Returns the trigger's state, next fire time and job key, or null when the row is
        /// missing. A next fire time of zero or negative ticks becomes null.
        /// </summary>
        private TriggerStatus DB_SelectTriggerStatus(DataAgent DataAgent, string triggerName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerState, NextFireTime, JobName, JobGroup FROM Scd_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                ScriptQuery ScriptQuery = new ScriptQuery(query);

                ScriptQuery.AddParameter("TriggerName", triggerName);
                ScriptQuery.AddParameter("TriggerGroup", groupName);

                TriggerStatus status = null;
                using (DbDataReader DataReader = DataAgent.ExecuteReader(ScriptQuery))
                {
                    if (DataReader.Read())
                    {
                        string ts = DataAgent.GetDataReaderValue<string>(DataReader, "TriggerState");
                        long nft = DataAgent.GetDataReaderValue<long>(DataReader, "NextFireTime");
                        string jobName = DataAgent.GetDataReaderValue<string>(DataReader, "JobName");
                        string jobGroup = DataAgent.GetDataReaderValue<string>(DataReader, "JobGroup");

                        DateTime? nextFireTime = null;
                        if (nft > 0)
                        {
                            nextFireTime = new DateTime(nft);
                        }

                        status = new TriggerStatus(ts, nextFireTime);

                        status.Key = new Key(triggerName, groupName);
                        status.JobKey = new Key(jobName, jobGroup);
                    }
                }
                return status;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Changes the state only if it still equals oldState, and returns the rows changed.
        /// Example: two schedulers select the same WAITING trigger; the first update changes one
        /// row, the second finds ACQUIRED and returns 0, so AcquireNextTrigger tries another
        /// trigger.
        /// </summary>
        private int DB_UpdateTriggerStateFromOtherState(DataAgent DataAgent, string triggerName, string groupName, string newState, string oldState)
        {
            string query = "UPDATE Scd_Triggers SET TriggerState = @NewState WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup AND TriggerState = @OldState";
            
            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("NewState", newState);
            ScriptQuery.AddParameter("TriggerName", triggerName);
            ScriptQuery.AddParameter("TriggerGroup", groupName);
            ScriptQuery.AddParameter("OldState", oldState);


            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Removes the group's paused row. Deleting a group that is not paused just removes
        /// nothing.
        /// </summary>
        private int DB_DeletePausedTriggerGroup(DataAgent DataAgent, string groupName)
        {
            string query = "DELETE FROM Scd_PausedTriggerGroups WHERE TriggerGroup = @TriggerGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("TriggerGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Collected into Quartz's HashSet, so each group name appears once.
        /// </summary>
        private ISet DB_SelectPausedTriggerGroups(DataAgent DataAgent)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerGroup FROM Scd_PausedTriggerGroups";

                ScriptQuery ScriptQuery = new ScriptQuery(query);

                ISet groups = new HashSet();

                using (DbDataReader DataReader = DataAgent.ExecuteReader(ScriptQuery))
                {
                    while (DataReader.Read())
                    {
                        string groupName = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                        groups.Add(groupName);
                    }
                }

                return groups;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        #endregion

        #region Firing Triggers

        /// <summary>
        /// Deletes the fired row with this fire instance id. An id with no row deletes nothing.
        /// </summary>
        private int DB_DeleteFiredTrigger(DataAgent DataAgent, string entryId)
        {
            string query = "DELETE FROM Scd_FiredTriggers WHERE EntryID = @EntryID";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("EntryID", entryId);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Returns the first WAITING trigger whose next fire time is at or after noEarlierThan and
        /// before noLaterThan, earliest first and highest priority first among equal times. Null
        /// when none qualifies.
        /// </summary>
        private Key DB_SelectTriggerToAcquire(DataAgent DataAgent, DateTime noLaterThan, DateTime noEarlierThan)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerName, TriggerGroup, NextFireTime, Priority FROM Scd_Triggers WHERE TriggerState = @TriggerState AND NextFireTime < @NoLaterThan AND NextFireTime >= @NoEarlierThan ORDER BY NextFireTime ASC, Priority DESC";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("TriggerState", STATE_WAITING);
                // Both bounds are compared as ticks, the same unit the trigger writers store.
                SelectQuery.AddParameter("NoLaterThan", noLaterThan.Ticks);
                SelectQuery.AddParameter("NoEarlierThan", noEarlierThan.Ticks);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    if (DataReader.Read())
                    {
                        return new Key(DataAgent.GetDataReaderValue<string>(DataReader, "TriggerName"), DataAgent.GetDataReaderValue<string>(DataReader, "TriggerGroup"));
                    }
                    return null;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Writes one fired row under the trigger's fire instance id. FiredTime holds the trigger's
        /// next fire time in ticks, and InstanceName holds this store's InstanceID.
        /// </summary>
        private int DB_InsertFiredTrigger(DataAgent DataAgent, Trigger trigger, string state, JobDetail jobDetail)
        {
            InsertQuery InsertQuery = new InsertQuery("Scd_FiredTriggers");

            InsertQuery.AddParameter("EntryID", trigger.FireInstanceId);
            InsertQuery.AddParameter("TriggerName", trigger.Name);
            InsertQuery.AddParameter("TriggerGroup", trigger.Group);
            InsertQuery.AddParameter("IsVolatile", trigger.Volatile);
            InsertQuery.AddParameter("InstanceName", _InstanceID);
            InsertQuery.AddParameter("FiredTime", trigger.GetNextFireTimeUtc().Value.Ticks);
            InsertQuery.AddParameter("State", state);
            InsertQuery.AddParameter("Priority", trigger.Priority);

            // ACQUIRED rows are written without a job, so their job columns are null and their
            // flags false.
            if (jobDetail != null)
            {
                InsertQuery.AddParameter("JobName", jobDetail.Name);
                InsertQuery.AddParameter("JobGroup", jobDetail.Group);
                InsertQuery.AddParameter("IsStateful", jobDetail.Stateful);
                InsertQuery.AddParameter("RequestsRecovery", jobDetail.RequestsRecovery);
            }
            else
            {
                InsertQuery.AddParameter("JobName", (string)null);
                InsertQuery.AddParameter("JobGroup", (string)null);
                InsertQuery.AddParameter("IsStateful", false);
                InsertQuery.AddParameter("RequestsRecovery", false);
            }

            return DataAgent.ExecuteNonQuery(InsertQuery);
        }

        /// <summary>
        /// Changes the state of every trigger of the job that is in exactly the old state. Used for
        /// blocking and unblocking a stateful job's siblings.
        /// </summary>
        private int DB_UpdateTriggerStatesForJobFromOtherState(DataAgent DataAgent, string jobName, string groupName, string state, string oldState)
        {
            string query = "UPDATE Scd_Triggers SET TriggerState = @NewState WHERE JobName = @JobName AND JobGroup = @JobGroup AND TriggerState = @OldState";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("NewState", state);
            ScriptQuery.AddParameter("OldState", oldState);
            ScriptQuery.AddParameter("JobName", jobName);
            ScriptQuery.AddParameter("JobGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Sets every trigger of the job to the new state, whatever its current state.
        /// </summary>
        private int DB_UpdateTriggerStatesForJob(DataAgent DataAgent, string jobName, string groupName, string state)
        {
            string query = "UPDATE Scd_Triggers SET TriggerState = @NewState WHERE JobName = @JobName AND JobGroup = @JobGroup";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("NewState", state);
            ScriptQuery.AddParameter("JobName", jobName);
            ScriptQuery.AddParameter("JobGroup", groupName);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Saves a job's JobDataMap and rewrites its parameter rows in a transaction of its own. It
        /// opens no connection itself, so it relies on the one TriggeredJobComplete opened.
        /// </summary>
        private int DB_UpdateJobData(DataAgent DataAgent, JobDetail job)
        {
            // As in the other writers, JobParameters is taken out of the caller's map, so it is
            // not part of the serialized blob.
            JobParametersBase JobParameters = (JobParametersBase)job.JobDataMap.Get("JobParameters");

            job.JobDataMap.Remove("JobParameters");

            byte[] data = SerializeJobData(job.JobDataMap);

            int result = 0;

            DataAgent.BeginTransaction();

            try
            {
                string query = "UPDATE Scd_JobDetails SET JobData = @JobData WHERE JobName = @JobName AND JobGroup = @JobGroup";

                ScriptQuery ScriptQuery = new ScriptQuery(query);

                ScriptQuery.AddParameter("JobData", data);
                ScriptQuery.AddParameter("JobName", job.Name);
                ScriptQuery.AddParameter("JobGroup", job.Group);

                result = DataAgent.ExecuteNonQuery(ScriptQuery);

                DB_DeleteJobParameters(DataAgent, job.Name);

                // Parameter rows are deleted and re-inserted, so the table matches the parameters
                // object held by the job.
                DB_InsertJobParameters(DataAgent, job, JobParameters);

                DataAgent.CommitTransaction();
            }
            catch (Exception Ex)
            {
                DataAgent.RollbackTransaction();
                throw new JobPersistenceException("Couldn't remove job: " + Ex.Message, Ex);
            }


            return result;
        }

        /// <summary>
        /// Changes every trigger in either old state, across all groups. Used only at startup.
        /// </summary>
        private int DB_UpdateTriggerStatesFromOtherStates(DataAgent DataAgent, string newState, string oldState1, string oldState2)
        {
            string query = "UPDATE Scd_Triggers SET TriggerState = @NewState WHERE TriggerState = @OldState1 OR TriggerState = @OldState2";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            ScriptQuery.AddParameter("NewState", newState);
            ScriptQuery.AddParameter("OldState1", oldState1);
            ScriptQuery.AddParameter("OldState2", oldState2);


            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Turns each fired row of this instance whose job requested recovery into a one-shot
        /// SimpleTrigger in group "RECOVERING_JOBS", starting at the recorded FiredTime. It then
        /// gives each one the original trigger's job data plus three entries that identify that
        /// trigger.
        /// </summary>
        private Trigger[] DB_SelectTriggersForRecoveringJobs(DataAgent DataAgent)
        {
            DataAgent.OpenConnection();

            try
            {
                List<Trigger> trigList = new List<Trigger>();

                string query = "SELECT * FROM Scd_FiredTriggers WHERE InstanceName = @InstanceName AND RequestsRecovery = @RequestsRecovery";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("InstanceName", _InstanceID);
                SelectQuery.AddParameter("RequestsRecovery", true);

                List<Key> origKeys = new List<Key>();

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    // The name suffix starts at the current ticks and increases by one per row, so
                    // recovery trigger names differ within one call.
                    long dumId = DateTime.UtcNow.Ticks;

                    while (DataReader.Read())
                    {
                        string jobName = DataAgent.GetDataReaderValue<string>(DataReader, "JobName"); 
                        string jobGroup = DataAgent.GetDataReaderValue<string>(DataReader, "JobGroup"); 

                        int priority = DataAgent.GetDataReaderValue<int>(DataReader, "Priority");

                        long firedTime = DataAgent.GetDataReaderValue<long>(DataReader, "FiredTime");

                        DateTime ft = new DateTime(firedTime);

                        SimpleTrigger rcvryTrig = new SimpleTrigger("recover_" + _InstanceID + "_" + Convert.ToString(dumId++, CultureInfo.InvariantCulture), "RECOVERING_JOBS", ft);

                        rcvryTrig.JobName = jobName;
                        rcvryTrig.JobGroup = jobGroup;
                        rcvryTrig.Priority = priority;
                        rcvryTrig.MisfireInstruction = 1;

                        origKeys.Add(new Key(DataAgent.GetDataReaderValue<string>(DataReader, "TriggerName"), DataAgent.GetDataReaderValue<string>(DataReader, "TriggerGroup")));
                        // origKeys and trigList grow together, so their indexes stay aligned for
                        // the second loop.
                        trigList.Add((Trigger) rcvryTrig);
                    }
                }

                // The second loop runs after the reader is closed, because
                // DB_SelectTriggerJobDataMap runs a reader of its own.
                int idx = 0;
                foreach (SimpleTrigger trigger in trigList)
                {
                    Key origKey = origKeys[idx++];
                    JobDataMap JobDataMap = DB_SelectTriggerJobDataMap(DataAgent, origKey.Name, origKey.Group);
                    JobDataMap.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_NAME", origKey.Name);
                    JobDataMap.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_GROUP", origKey.Group);
                    // The value is the recovery trigger's start time formatted by Convert.ToString
                    // with the invariant culture.
                    JobDataMap.Put("QRTZ_FAILED_JOB_ORIG_TRIGGER_FIRETIME_IN_MILLISECONDS_AS_STRING", Convert.ToString(trigger.StartTimeUtc, CultureInfo.InvariantCulture));
                    trigger.JobDataMap = JobDataMap;
                }

                return trigList.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Returns the trigger's stored job data, or an empty map when the row no longer exists.
        /// </summary>
        private JobDataMap DB_SelectTriggerJobDataMap(DataAgent DataAgent, string triggerName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT JobData FROM Scd_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("TriggerName", triggerName);
                SelectQuery.AddParameter("TriggerGroup", groupName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    if (DataReader.Read())
                    {
                        byte[] data = DataAgent.GetDataReaderValue<byte[]>(DataReader, "JobData"); 
          
                        JobDataMap map = DeserializeJobData(data);
                        
                        return map;
                    }
                    return new JobDataMap();
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Returns the key of every trigger in the given state. RecoverJobs uses it to find
        /// COMPLETE triggers.
        /// </summary>
        private Key[] DB_SelectTriggersInState(DataAgent DataAgent, string state)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerName, TriggerGroup FROM Scd_Triggers WHERE TriggerState = @TriggerState";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("TriggerState", state);

                List<Key> keys = new List<Key>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    while (DataReader.Read())
                    {
                        keys.Add(new Key(DataAgent.GetDataReaderValue<string>(DataReader, 0), DataAgent.GetDataReaderValue<string>(DataReader, 1)));
                    }
                }

                return keys.ToArray();
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Empties Scd_FiredTriggers for every instance. RecoverJobs calls it last, after the
        /// recovery triggers have been built from those rows.
        /// </summary>
        private int DB_DeleteFiredTriggers(DataAgent DataAgent)
        {
            string query = "DELETE FROM Scd_FiredTriggers";

            ScriptQuery ScriptQuery = new ScriptQuery(query);

            return DataAgent.ExecuteNonQuery(ScriptQuery);
        }

        /// <summary>
        /// Collects up to count misfired keys in either state, in whatever order the database
        /// returns them. It returns true only when one more row exists beyond the limit. Example:
        /// with count 20, the 21st row sets the flag and is not added.
        /// </summary>
        private bool DB_SelectMisfiredTriggersInStates(DataAgent DataAgent, string state1, string state2, DateTime ts, int count, out List<Key> resultList)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerName, TriggerGroup FROM Scd_Triggers WHERE NextFireTime < @NextFireTime AND ((TriggerState = @State1) OR (TriggerState = @State2))";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("NextFireTime", ts.Ticks);
                SelectQuery.AddParameter("State1", state1);
                SelectQuery.AddParameter("State2", state2);

                resultList = new List<Key>();
                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    bool hasReachedLimit = false;

                    // Read is called before the flag is tested, so one extra row is read to find
                    // out whether more exist.
                    while (DataReader.Read() && (hasReachedLimit == false))
                    {
                        // A negative count never equals the list size, so every row is collected.
                        if (resultList.Count == count)
                        {
                            hasReachedLimit = true;
                        }
                        else
                        {
                            string triggerName = DataAgent.GetDataReaderValue<string>(DataReader, 0);
                            string groupName = DataAgent.GetDataReaderValue<string>(DataReader, 1);

                            resultList.Add(new Key(triggerName, groupName));
                        }
                    }

                    return hasReachedLimit;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// True when the trigger's main row exists.
        /// </summary>
        private bool DB_TriggerExists(DataAgent DataAgent, string triggerName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT TriggerName FROM Scd_Triggers WHERE TriggerName = @TriggerName AND TriggerGroup = @TriggerGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("TriggerName", triggerName);
                SelectQuery.AddParameter("TriggerGroup", groupName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    return DataReader.Read();
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// True when the job row exists.
        /// </summary>
        private bool DB_JobExists(DataAgent DataAgent, string jobName, string groupName)
        {
            DataAgent.OpenConnection();

            try
            {
                string query = "SELECT JobName FROM Scd_JobDetails WHERE JobName = @JobName AND JobGroup = @JobGroup";

                SelectQuery SelectQuery = new SelectQuery(query);

                SelectQuery.AddParameter("JobName", jobName);
                SelectQuery.AddParameter("JobGroup", groupName);

                using (DbDataReader DataReader = DataAgent.ExecuteReader(SelectQuery))
                {
                    return DataReader.Read();
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Same filter as DB_SelectMisfiredTriggersInStates, but it only counts. DoRecoverMisfires
        /// uses it to skip passes with nothing to do.
        /// </summary>
        private int DB_CountMisfiredTriggersInStates(DataAgent DataAgent, string state1, string state2, DateTime ts)
        {
            string query = "SELECT Count(TriggerName) FROM Scd_Triggers WHERE NextFireTime < @NextFireTime AND ((TriggerState = @State1) OR (TriggerState = @State2))";

            SelectQuery SelectQuery = new SelectQuery(query);

            SelectQuery.AddParameter("NextFireTime", ts.Ticks);
            SelectQuery.AddParameter("State1", state1);
            SelectQuery.AddParameter("State2", state2);

            return DataAgent.GetValue<int>(SelectQuery);
        }

        #endregion

        #endregion

        #region Utility Methods

        /// <summary>
        /// Builds the Namespace.Name,AssemblySimpleName form stored in JobClassName, recursing into
        /// generic arguments. Example: My.Jobs.Wrapper`1 over My.Jobs.Report, both in assembly
        /// My.Jobs, gives "My.Jobs.Wrapper`1[[My.Jobs.Report,My.Jobs]],My.Jobs".
        /// </summary>
        protected virtual string GetStorableJobTypeName(Type jobType)
        {
            StringBuilder sb = new StringBuilder();

            if (jobType.IsGenericType)
            {
                sb.Append(jobType.Namespace);
                sb.Append(".");
                sb.Append(jobType.Name);

                sb.Append("[");
                foreach (Type parameter in jobType.GetGenericArguments())
                {
                    sb.Append("[");
                    sb.Append(GetStorableJobTypeName(parameter));
                    sb.Append("],");
                }
                // Drops the comma after the last generic argument before the bracket is closed.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("],");
                // Only the assembly's simple name is stored, without version or culture.
                sb.Append(jobType.Assembly.GetName().Name);
            }
            else
            {
                sb.Append(jobType.Namespace);
                sb.Append(".");
                sb.Append(jobType.Name);
                sb.Append(",");
                sb.Append(jobType.Assembly.GetName().Name);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serializes the map's underlying dictionary, not the JobDataMap wrapper.
        /// DeserializeJobData wraps it again.
        /// </summary>
        private byte[] SerializeJobData(JobDataMap data)
        {
            return FENROBEX.Server.Common.SerializationUtils.SerializeObject(data.WrappedMap);
        }

        private JobDataMap DeserializeJobData(byte[] data)
        {
            // A single zero byte stands for an empty map and is never passed to the deserializer.
            if (data.Length == 1 && data[0] == 0)
            {
                return new JobDataMap();
            }

            // Anything else must deserialize to an IDictionary, which becomes the new map's
            // contents.
            IDictionary map = (IDictionary) FENROBEX.Server.Common.SerializationUtils.DeserializeObject(data);
            JobDataMap jobDataMap = new JobDataMap(map);
            return jobDataMap;
        }


        /// <summary>
        /// Static counter behind FiredTriggerRecordId, seeded with the current ticks when the type
        /// initializes. Ids from separate runs of the same InstanceID therefore start from
        /// different values.
        /// </summary>
        private static long ftrCtr = DateTime.UtcNow.Ticks;

        #endregion
    }
}
