/*
 * Manages jobs that run either on a time-based scheduler or on an event manager, behind one set of
 * operations addressed by a string job ID. Derived classes create jobs through the protected
 * AssignJob overloads, which build the ID from the trigger type, the job type and a new GUID. Each
 * operation that takes a job ID decodes it with SplitJobID to choose the back end and to recover
 * the group through the abstract GetJobGroupByJobType. Updates fetch a job detail, change it and
 * hand it back through AddJob, RescheduleJob or AssignTriggerToJob. Status reports combine the
 * running contexts with the last job events read through the DAL, and job output files under an
 * optional data root can be read whole or in slices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FENROBEX.Scheduler;
using System.Xml;
using System.IO;
using FENROBEX.DAL;
using Event = FENROBEX.Server.Common.Data.Event;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common;

namespace FENROBEX.SolsaVel
{
    /// <summary>
    /// Base for job managers; a subclass only has to supply the job-type-to-group mapping and call
    /// the protected AssignJob overloads to create jobs.
    /// </summary>
    public abstract class JobsManager
    {
        /// <summary>
        /// Held through the project's WeakReference wrapper; the constructor assigns the plain
        /// Scheduler and the property returns it without a cast, so the wrapper's implicit
        /// conversions do both steps.
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<FENROBEX.Scheduler.Scheduler> _Scheduler;
        /// <summary>
        /// Wrapped the same way as _Scheduler; it is the back end for every job whose ID starts
        /// with the Event trigger type.
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<FENROBEX.SolsaVel.EventManager> _EventManager;
        /// <summary>
        /// Only GetJobsStatus uses it, to look up the last starting, success and error events of
        /// each job by name.
        /// </summary>
        private IDAL _DAL;
        private string _PhysicalName;
        /// <summary>
        /// Optional limit on which paths GetJobOutputFile may read; null or empty turns the limit
        /// off in IsInsideDataRoot.
        /// </summary>
        private string _DataRootDirectory;
        private SolsaVelLog _Logger;

        /// <summary>
        /// Only Scheduler and EventManager are checked for null. DAL and Logger are stored as
        /// given, yet GetJobsStatus dereferences the DAL and the file readers call Logger when a
        /// read fails.
        /// </summary>
        public JobsManager(string PhysicalName, SolsaVelLog Logger, Scheduler.Scheduler Scheduler, EventManager EventManager, IDAL DAL, string DataRootDirectory)
        {
            if (Scheduler == null)
                throw new ArgumentNullException("Scheduler");

            if (EventManager == null)
                throw new ArgumentNullException("EventManager");

            _Scheduler = Scheduler;
            _EventManager = EventManager;
            _DAL = DAL;
            _PhysicalName = PhysicalName;
            _DataRootDirectory = DataRootDirectory;
            _Logger = Logger;
        }
        
        #region Common Methods

        /// <summary>
        /// Unwraps the weak reference on each read, which is why GetJobInfo and GetJobsStatus test
        /// it for null before use.
        /// </summary>
        protected FENROBEX.Scheduler.Scheduler Scheduler
        {
            get
            {
                return _Scheduler;
            }
        }

        protected FENROBEX.SolsaVel.EventManager EventManager
        {
            get
            {
                return _EventManager;
            }
        }

        protected string PhysicalName
        {
            get
            {
                return _PhysicalName;
            }
        }

        protected SolsaVelLog Logger
        {
            get
            {
                return _Logger;
            }
        }

        /// <summary>
        /// Stops the single running instance that matches both the job ID and the instance number.
        /// The trigger type decoded from the ID decides whether the event manager or the scheduler
        /// is searched.
        /// </summary>
        public void StopJob_OneInstance(string JobID, int JobInstanceID)
        {
            TriggerTypeEnum TriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;


            // Only the trigger type is used here; the other outputs are required by the signature.
            // A malformed ID throws before any job is touched.
            SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);

            switch (TriggerType)
            {
                case TriggerTypeEnum.Event:

                    IEnumerable<FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext> IntJobs = this.EventManager.GetCurrentlyExecutingJobs();
                    // First throws InvalidOperationException when no running instance matches the
                    // name and the instance ID, so the call fails instead of doing nothing.
                    FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext IntJob = IntJobs.First(item => (item.JobDetails.JobName == JobID) && (item.JobInstanceID == JobInstanceID));
                    IntJob.StopJob();
                    break;
                case TriggerTypeEnum.Schedule:

                    List<JobExecutionContext> SchJobs = this.Scheduler.GetCurrentlyExecutingJobs();
                    // Matches on JobDetail.Name, which holds the full job ID because AssignJob
                    // names scheduler jobs with the built ID.
                    JobExecutionContext SchJob = SchJobs.First(item => (item.JobDetail.Name == JobID) && (item.JobInstanceID == JobInstanceID));
                    if (SchJob != null)
                        SchJob.StopJob();
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Stops every running instance of the job. When none is running, the filtered sequence is
        /// empty and the method returns without error.
        /// </summary>
        public void StopJob_AllInstances(string JobID)
        {
            TriggerTypeEnum TriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;


            SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);

            switch (TriggerType)
            {
                case TriggerTypeEnum.Event:

                    // Filters lazily, so StopJob is called while the manager's sequence of running
                    // jobs is being enumerated.
                    IEnumerable<FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext> IntJobs = this.EventManager.GetCurrentlyExecutingJobs().Where(item => item.JobDetails.JobName == JobID);
                    foreach (FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext IntJob in IntJobs)
                    {
                        IntJob.StopJob();
                    }
                    break;
                case TriggerTypeEnum.Schedule:

                    IEnumerable<JobExecutionContext> SchJobs = this.Scheduler.GetCurrentlyExecutingJobs().Where(item => item.JobDetail.Name == JobID);
                    foreach (JobExecutionContext SchJob in SchJobs)
                    {
                        SchJob.StopJob();
                    }
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Reads the stored job detail, replaces only its description and passes it back to AddJob
        /// with the flag true. The data map, parameters and job type therefore go back as they were
        /// read.
        /// </summary>
        public void UpdateJobDescription(string JobID, string JobDescription)
        {
            TriggerTypeEnum TriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;


            SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);
            switch (TriggerType)
            {
                case TriggerTypeEnum.Schedule:

                    // The null third argument is the parameter list that GetJobInfo otherwise
                    // forwards; here the full detail is fetched without that filter.
                    Scheduler.JobDetail SchJob = this.Scheduler.GetJobDetail(JobID, JobGroup, null);
                    SchJob.Description = JobDescription;
                    this.Scheduler.AddJob(SchJob, true);
                    break;

                case TriggerTypeEnum.Event:
                    FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails EventJob = this.EventManager.GetJobDetails(JobID, JobGroup, null);
                    EventJob.Description = JobDescription;
                    this.EventManager.AddJob(EventJob, true);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// JobParameters replaces the stored parameters even when it is null. JobData is merged key
        /// by key into the existing map, so keys it does not mention keep their stored values, and
        /// a null JobData leaves the map untouched.
        /// </summary>
        public void UpdateJobData(string JobID, Dictionary<string, Object> JobData, JobParametersBase JobParameters)
        {
            TriggerTypeEnum TriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;


            SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);
            switch (TriggerType)
            {
                case TriggerTypeEnum.Schedule:

                    Scheduler.JobDetail SchJob = this.Scheduler.GetJobDetail(JobID, JobGroup, null);
                    SchJob.JobParameters = JobParameters;

                    if (JobData != null)
                    {
                        foreach (var item in JobData)
                        {
                            // Put is called for each entry, so a key already present in the map is
                            // written again with the new value rather than cleared first.
                            SchJob.JobDataMap.Put(item.Key, item.Value);
                        }
                    }
                    this.Scheduler.AddJob(SchJob, true);
                    break;

                case TriggerTypeEnum.Event:
                    FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails EventJob = this.EventManager.GetJobDetails(JobID, JobGroup, null);
                    EventJob.JobParameters = JobParameters;

                    if (JobData != null)
                    {
                        foreach (var item in JobData)
                        {
                            EventJob.JobData.Put(item.Key, item.Value);
                        }
                    }

                    this.EventManager.AddJob(EventJob, true);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Replaces the trigger of a scheduler job. An ID whose trigger type is Event is rejected,
        /// because a job cannot move between the two back ends.
        /// </summary>
        public void UpdateJobTrigger(string JobID, FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.SchedulerTrigger TriggerDetails)
        {
            TriggerTypeEnum oldTriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;


            SplitJobID(JobID, out oldTriggerType, out JobType, out JobGroup, out UniqueID);

            //Note update between two different types of triggering is not supported
            if (oldTriggerType != TriggerTypeEnum.Schedule)
                throw new NotSupportedException("Moving job from one type of triggering to another is not supported. Delete the job and add a new one");

            // Converts the request-side trigger description into a scheduler trigger; the name,
            // group and job link are filled in below.
            Scheduler.Trigger NewTrigger = FENROBEX.Scheduler.Trigger.TriggerFromRequestTrigger(TriggerDetails);
            // The trigger takes the job's own name, matching what the private AssignJob gives
            // triggers at creation. That lets RescheduleJob find the old trigger by the job ID.
            NewTrigger.Name = JobID;
            NewTrigger.Group = JobGroup;
            // JobName and JobGroup link the new trigger to the existing job. Without them the
            // rescheduled trigger would not point at the job it replaces.
            NewTrigger.JobName = JobID;
            NewTrigger.JobGroup = JobGroup;

            this.Scheduler.RescheduleJob(JobID, JobGroup, NewTrigger);
        }

        /// <summary>
        /// Event-side counterpart: it fetches the stored job detail and reattaches it with the new
        /// trigger through the private AssignJob, which renames the trigger after the job before
        /// handing both to the event manager.
        /// </summary>
        public void UpdateJobTrigger(string JobID, FENROBEX.Server.Common.Jobs.EventTriggeredJobs.EventTrigger TriggerDetails)
        {
            TriggerTypeEnum oldTriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;


            SplitJobID(JobID, out oldTriggerType, out JobType, out JobGroup, out UniqueID);

            //Note update between two different types of triggering is not supported
            if (oldTriggerType != TriggerTypeEnum.Event)
                throw new NotSupportedException("Moving job from one type of triggering to another is not supported. Delete the job and add a new one");

            FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails Job = this.EventManager.GetJobDetails(JobID, JobGroup, null);
            AssignJob(Job, TriggerDetails);
        }

        /// <summary>
        /// Stops all running instances first and only then deletes the definition, so no instance
        /// keeps running for a job that no longer exists. SplitJobID runs before both steps, so a
        /// malformed ID changes nothing.
        /// </summary>
        public void RemoveJob(string JobID)
        {
            TriggerTypeEnum TriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;

            SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);

            //remove all running instances
            StopJob_AllInstances(JobID);

            switch (TriggerType)
            {
                case TriggerTypeEnum.Schedule:
                    this.Scheduler.DeleteJob(JobID, JobGroup);
                    break;
                case TriggerTypeEnum.Event:
                    this.EventManager.DeleteJob(JobID, JobGroup);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Fires a scheduler job at once, outside its trigger times; event jobs have no such path
        /// and are rejected.
        /// </summary>
        public void TriggerJob(string JobID)
        {
            TriggerTypeEnum TriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;
            SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);

            if (TriggerType != TriggerTypeEnum.Schedule)
                throw new NotSupportedException("Only Schedule jobs can be triggered imediatlly");
            else
                this.Scheduler.TriggerJob(JobID, JobGroup);
        }

        /// <summary>
        /// Builds a read-only description of one job: its name, group, description, parameters,
        /// data map and triggers. Returns null when the scheduler is gone, the ID is empty, or
        /// SplitJobID rejects the ID with an ArgumentException; other exceptions, such as a bad
        /// GUID fragment or a missing job, propagate.
        /// </summary>
        public JobInfo GetJobInfo(string JobID, List<string> JobParameters = null)
        {

            // The weak reference can yield null, in which case no job information can be produced.
            if (this.Scheduler == null)
                return null;

            if (string.IsNullOrEmpty(JobID))
                return null;

            TriggerTypeEnum TriggerType;
            string JobType;
            string JobGroup;
            Guid UniqueID;

            // Only ArgumentException is turned into null here; SplitJobID raises it for a wrong
            // fragment count or an unknown trigger type.
            try
            {
                SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);
            }
            catch(ArgumentException)
            {
                return null;
            }

            JobInfo JobInformation = new JobInfo();

            switch (TriggerType)
            {
                case TriggerTypeEnum.Schedule:
                    // Get Job & Job Triggers details
                    JobInformation.TriggerType = TriggerTypeEnum.Schedule;

                    Scheduler.JobDetail SchJob = null;
                    // JobParameters is passed through to the scheduler lookup unchanged; null
                    // means no list is supplied.
                    SchJob = this.Scheduler.GetJobDetail(JobID, JobGroup,JobParameters);      

                    JobInformation.Name = SchJob.Name;
                    JobInformation.Group = SchJob.Group;
                    JobInformation.Description = SchJob.Description;
                    JobInformation.JobParameters = SchJob.JobParameters;
                    JobInformation.JobType = JobType;

                    // Copies each data map entry into the result so callers read plain key and
                    // value pairs; an empty map adds nothing.
                    string[] SchKeys = SchJob.JobDataMap.GetKeys();
                    if (SchKeys.Length > 0)
                    {
                        foreach (var item in SchKeys)
                        {
                            JobInformation.DataMap.Add(item, SchJob.JobDataMap.Get(item));
                        }
                    }


                    // Get Trigger details
                    Scheduler.Trigger[] SchTriggers = this.Scheduler.GetTriggersOfJob(JobID, JobGroup);

                    if (SchTriggers.Length > 0)
                    {
                        foreach (var item in SchTriggers)
                        {
                            // A new request-side trigger is built for each scheduler trigger, so
                            // the result holds its own copies rather than the scheduler's trigger
                            // objects.
                            FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.SchedulerTrigger trig = new FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.SchedulerTrigger();

                            DateTime? NextFireTime = item.GetNextFireTimeUtc();
                            DateTime? PreviousFireTime = item.GetPreviousFireTimeUtc();
                            FENROBEX.Scheduler.TriggerState TriggerStatus = this.Scheduler.GetTriggerState(item.Name, item.Group);

                            trig.TriggerName = item.Name;
                            trig.TriggerGroup = item.Group;
                            trig.Description = item.Description;
                            trig.MisfireInstruction = item.MisfireInstruction;

                            // The firing kind is not kept on the trigger itself but in its data
                            // map under the key TriggerType. The keys read in the cases below must
                            // match the ones written when the trigger was created.
                            FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.TriggerFiringType ItemType = item.JobDataMap.Get<FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.TriggerFiringType>("TriggerType");
                            // A firing kind outside these five cases leaves FiringDetails unset on
                            // the returned trigger.
                            switch (ItemType)
                            {
                                case FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.TriggerFiringType.Simple:

                                    // Simple triggers read their repeat count and interval back
                                    // from the data map, while the start and end times come from
                                    // the trigger itself.
                                    trig.FiringDetails = new FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.SimpleFiringDetails() { StartTimeUtc = item.StartTimeUtc, EndTimeUtc = item.EndTimeUtc, RepeatCount= item.JobDataMap.Get<int>("TriggerRepeatCount"), RepeatInterval = item.JobDataMap.Get<TimeSpan>("TriggerRepeatInterval") };
                                    break;
                                case FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.TriggerFiringType.Daily:

                                    int Hour_Daily = item.JobDataMap.Get<int>("TriggerHour");
                                    int Minute_Daily = item.JobDataMap.Get<int>("TriggerMinute");

                                    trig.FiringDetails = new FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.DailyFiringDetails() { StartTimeUtc = item.StartTimeUtc, EndTimeUtc = item.EndTimeUtc, Hour = Hour_Daily, Minute = Minute_Daily };
                                    break;
                                case FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.TriggerFiringType.Weekly:

                                    // Weekly triggers add the days of the week to the hour and
                                    // minute that Daily uses; Monthly uses days of the month in
                                    // the same way.
                                    DayOfWeek[] WeekDays = item.JobDataMap.Get<DayOfWeek[]>("TriggerDaysOfWeek");
                                    int Hour_Weekly = item.JobDataMap.Get<int>("TriggerHour");
                                    int Minute_Weekly = item.JobDataMap.Get<int>("TriggerMinute");

                                    trig.FiringDetails = new FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.WeeklyFiringDetails() { StartTimeUtc = item.StartTimeUtc, EndTimeUtc = item.EndTimeUtc, DaysOfWeek = WeekDays, Hour = Hour_Weekly, Minute = Minute_Weekly };
                                    break;
                                case FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.TriggerFiringType.Monthly:

                                    int[] MonthDays = item.JobDataMap.Get<int[]>("TriggerDaysOfMonth");
                                    int Hour_Monthy = item.JobDataMap.Get<int>("TriggerHour");
                                    int Minute_Monthly = item.JobDataMap.Get<int>("TriggerMinute");

                                    trig.FiringDetails = new FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.MonthlyFiringDetails() { StartTimeUtc = item.StartTimeUtc, EndTimeUtc = item.EndTimeUtc, DaysOfMonth = MonthDays, Hour = Hour_Monthy, Minute = Minute_Monthly };
                                    break;
                                case FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.TriggerFiringType.Cron:

                                    // A cron trigger carries its schedule as a single expression
                                    // string; no other fields are restored.
                                    string CronExp = item.JobDataMap.GetString("TriggerCronExpression");
                                    trig.FiringDetails = new FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.CronFiringDetails() { StartTimeUtc = item.StartTimeUtc, EndTimeUtc = item.EndTimeUtc, CronExpression = CronExp };
                                    break;
                            }

                            JobInformation.Triggers.Add(trig);
                        }
                    }

                    break;
                case TriggerTypeEnum.Event:

                    // Get Job & Job Triggers details
                    JobInformation.TriggerType = TriggerTypeEnum.Event;

                    // Event jobs are read from the event manager, with the same optional parameter
                    // list as the scheduler path.
                    FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails EventJob = this.EventManager.GetJobDetails(JobID, JobGroup, JobParameters);

                    JobInformation.Name = EventJob.JobName;
                    JobInformation.Group = EventJob.JobGroup;
                    JobInformation.Description = EventJob.Description;
                    JobInformation.JobType = JobType;
                    JobInformation.JobParameters = EventJob.JobParameters;

                    string[] EventKeys = EventJob.JobData.GetKeys();
                    if (EventKeys.Length > 0)
                    {
                        foreach (var item in EventKeys)
                        {
                            JobInformation.DataMap.Add(item, EventJob.JobData.Get(item));
                        }
                    }

                    // Get Trigger details
                    List<FENROBEX.Server.Common.Jobs.EventTriggeredJobs.EventTrigger> EventTriggers = this.EventManager.GetTriggersOfJob(JobID, JobGroup);

                    if (EventTriggers.Count > 0)
                    {
                        foreach (var item in EventTriggers)
                        {
                            // Each event trigger is copied field by field into a new object, and
                            // its event templates are added one at a time, so the returned list
                            // does not share the manager's trigger or template list.
                            FENROBEX.Server.Common.Jobs.EventTriggeredJobs.EventTrigger trig = new FENROBEX.Server.Common.Jobs.EventTriggeredJobs.EventTrigger();

                            trig.TriggerName = item.TriggerName;
                            trig.TriggerGroup = item.TriggerGroup;
                            trig.Description = item.Description;
                            trig.ErrorInstruction = item.ErrorInstruction;

                            foreach (int EventTemp in item.EventsTemplates)
                            {
                                trig.EventsTemplates.Add(EventTemp);
                            }

                            JobInformation.Triggers.Add(trig);
                        }
                    }

                    break;
                default:
                    throw new NotSupportedException();
            }

            return JobInformation;
        }

        /// <summary>
        /// Returns the whole content of an output file together with its name and total length. The
        /// path is resolved to a full path before the data-root check, so segments such as ".." are
        /// resolved first. Null is returned when the path lies outside the root or its directory
        /// does not exist; read failures are logged and rethrown as a generic exception.
        /// </summary>
        public OutputFileData GetJobOutputFile(string FilePath)
        {
            FileInfo FileDetails = new FileInfo(FilePath);
            if (!IsInsideDataRoot(FileDetails.FullName))
                return null;

            string Directory = FileDetails.DirectoryName;
            string FileName = FileDetails.Name;
            long FileLength = FileDetails.Length;

            if (!System.IO.Directory.Exists(Directory))
                return null;

            byte[] Data = null;
            try
            {
                using (System.IO.FileStream FileReader = new System.IO.FileStream(FileDetails.FullName, FileMode.Open, FileAccess.Read))
                {
                    // Passing the stream length as the byte count makes ReadData read from offset
                    // 0 to the end.
                    Data = ReadData(FileReader, 0, FileReader.Length);
                }
            }
            catch (Exception e)
            {
                Logger.Report(LogType.Error, "Output File not found", e, "system");
                throw new Exception("Failed to read the file");
            }

            return new OutputFileData(FileName, Data, FileLength);
        }
        /// <summary>
        /// Returns one slice of the file, starting at Offset, for reading large outputs piece by
        /// piece. The slice length is clamped by ReadData, while the returned FileLength stays the
        /// full file size so a caller can tell when it has reached the end.
        /// </summary>
        public OutputFileData GetJobOutputFile(string FilePath, long Offset, int DataLength)
        {
            FileInfo FileDetails = new FileInfo(FilePath);
            if (!IsInsideDataRoot(FileDetails.FullName))
                return null;

            string Directory = FileDetails.DirectoryName;
            string FileName = FileDetails.Name;
            long FileLength = FileDetails.Length;

            if (!System.IO.Directory.Exists(Directory))
                return null;

            byte[] Data = null;
            try
            {
                using (System.IO.FileStream FileReader = new System.IO.FileStream(FileDetails.FullName, FileMode.Open, FileAccess.Read))
                {
                    // Example: for a 100-byte file, Offset 90 and DataLength 50 yield 10 bytes,
                    // and an Offset past the end yields an empty array.
                    Data = ReadData(FileReader, Offset, DataLength);
                }
            }
            catch (Exception e)
            {
                Logger.Report(LogType.Error, "Output File not found", e, "system");
                throw new Exception("Failed to read the file");
            }

            return new OutputFileData(FileName, Data, FileLength);
        }

        /// <summary>
        /// Builds one status record per known job, covering scheduler jobs first and then event
        /// jobs. For each job it reports whether it is running, with progress, plus the last
        /// result, the last start time and, for scheduler jobs, the next fire time.
        /// </summary>
        public List<JobStatus> GetJobsStatus()
        {
            if (this.Scheduler == null)
                return null;

            List<JobStatus> AllJobsStatus = new List<JobStatus>();

            #region Add Scheduler Jobs Status to the list
            List<JobExecutionContext> ExecutingSchedulerJobs = Scheduler.GetCurrentlyExecutingJobs();
            // Groups the running contexts by job group, so each group looks up its running jobs
            // once instead of scanning the whole list for every job.
            ILookup<string, JobExecutionContext> ExecutingSchedulerJobsGroupBy = ExecutingSchedulerJobs.ToLookup(context => context.JobDetail.Group);

            foreach (string JobGroup in Scheduler.JobGroupNames)
            {
                Dictionary<string, JobExecutionContext> GroupExecutingJobs = new Dictionary<string, JobExecutionContext>();
                // A group with no running jobs yields an empty dictionary. ToDictionary throws
                // ArgumentException if two running contexts in one group have the same job name.
                GroupExecutingJobs = ExecutingSchedulerJobsGroupBy[JobGroup].ToDictionary(context => context.JobDetail.Name);

                foreach (string JobName in Scheduler.GetJobNames(JobGroup))
                {
                    JobStatus Temp = new JobStatus();
                    Temp.TriggerType = TriggerTypeEnum.Schedule;

                    Scheduler.JobDetail JobDetail = Scheduler.GetJobBasicDetail(JobName, JobGroup);
                    string JobGeneralType = string.Empty;
                    try
                    {
                        TriggerTypeEnum tempTriggerType;
                        string tempJobGroup;
                        Guid tempUniqueID;
                        // Jobs whose names follow the ID format report the job type taken from the
                        // name. Any name SplitJobID rejects falls back to the .NET type name of
                        // the job class.
                        SplitJobID(JobName, out tempTriggerType, out JobGeneralType, out tempJobGroup, out tempUniqueID);
                    }
                    catch
                    {
                        JobGeneralType = JobDetail.JobType.Name;
                    }

                    bool IsExecuting = GroupExecutingJobs.ContainsKey(JobName);

                    Temp.Name = JobDetail.Name;
                    Temp.Description = JobDetail.Description;
                    Temp.JobType = JobGeneralType;
                    Temp.IsExecuting = IsExecuting;

                    // Get The last result from events
                    Event.JobEvent StartingEvent;
                    Event.JobEvent RecovedEvent;
                    Event.JobEvent ErrorEvent;
                    Event.JobEvent SuccessEvent;
                    // Reads the latest job events by job name through the DAL; any of the four
                    // outputs may be null.
                    _DAL.Events.GetJobEvents(JobDetail.Name, out StartingEvent, out SuccessEvent, out ErrorEvent, out RecovedEvent);

                    // A success event takes precedence over an error event as the source of the
                    // last result.
                    Event.JobEvent CompleteEvent = null;
                    if (SuccessEvent != null)
                    {
                        CompleteEvent = SuccessEvent;
                    }
                    else if (ErrorEvent != null)
                    {
                        CompleteEvent = ErrorEvent;
                    }

                    if (CompleteEvent != null)
                    {
                        string resultStr;
                        // The result comes from the event's Result parameter. A missing parameter
                        // or a value that does not parse as a JobResult leaves LastResult at its
                        // default.
                        if (CompleteEvent.Params.TryGetValue("Result", out resultStr))
                        {
                            try
                            {
                                Temp.LastResult = (FENROBEX.Server.Common.Data.Jobs.JobResult)Enum.Parse(typeof(FENROBEX.Server.Common.Data.Jobs.JobResult), resultStr);
                            }
                            catch
                            {
                                //Do Nothing
                            }
                        }
                    }
                    else if (!(IsExecuting))
                    {
                        Temp.LastResult = FENROBEX.Server.Common.Data.Jobs.JobResult.NeverFired;
                    }
                    else
                    {
                        Temp.LastResult = FENROBEX.Server.Common.Data.Jobs.JobResult.Failed;
                    }

                    // Whenever no starting event exists, LastResult is set to Failed and
                    // LastExecution to DateTime.MinValue, overriding whatever the steps above
                    // chose.
                    if (StartingEvent != null)
                    {
                        Temp.LastExecution = StartingEvent.StartTime;
                    }
                    else
                    {
                        Temp.LastResult = FENROBEX.Server.Common.Data.Jobs.JobResult.Failed;
                        Temp.LastExecution = DateTime.MinValue;
                    }

                    if (IsExecuting)
                    {
                        // The scheduler keeps at most one context per job name here, so a single
                        // instance is reported with the fixed InstanceID 1.
                        Temp.ExecutingInstances = new List<JobStatus.ExecutingDetails>();

                        double PercentageTemp = GroupExecutingJobs[JobName].Progress;
                        Temp.ExecutingInstances.Add(new JobStatus.ExecutingDetails
                        {
                            InstanceID = 1,
                            Progress = PercentageTemp,
                            JobExecutionStatus = (GroupExecutingJobs[JobName].JobInterrupted) ? JobStatus.ExecutionStatus.Canceling : JobStatus.ExecutionStatus.Running
                        });
                    }

                    //Get Next Fire time
                    Scheduler.Trigger[] Triggers = Scheduler.GetTriggersOfJob(JobName, JobGroup);
                    // Takes the earliest next fire time across all of the job's triggers.
                    // DateTime.MaxValue remains when no trigger has a next fire time, for example
                    // when the job has no triggers.
                    DateTime NextFireTimeTemp = DateTime.MaxValue;
                    foreach (var item in Triggers)
                    {
                        DateTime? dateTemp = item.GetNextFireTimeUtc();
                        if (dateTemp != null && dateTemp < NextFireTimeTemp)
                        {
                            NextFireTimeTemp = dateTemp.Value;
                        }
                    }
                    Temp.NextFireTime = NextFireTimeTemp;

                    AllJobsStatus.Add(Temp);
                }
            }
            
            #endregion

            #region Add Event Jobs Status to the list
            IEnumerable<Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext> ExecutingEventJobs = this.EventManager.GetCurrentlyExecutingJobs();
            // Event jobs are grouped by group in the same way, but several instances of one job
            // may run at once, so they are filtered per job rather than put in a dictionary.
            ILookup<string, Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext> ExecutingEventJobsGroupBy = ExecutingEventJobs.ToLookup(context => context.JobDetails.JobGroup);

            foreach (string JobGroup in EventManager.GetJobGroupNames())
            {
                foreach (string JobName in EventManager.GetJobNames(JobGroup))
                {
                    JobStatus Temp = new JobStatus();
                    Temp.TriggerType = TriggerTypeEnum.Event;

                    FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails JobDetail = this.EventManager.GetJobBasicDetails(JobName, JobGroup);

                    // The Where is lazy: Count() below enumerates it once and the instance loop
                    // enumerates it again.
                    IEnumerable<Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext> IntJobs = ExecutingEventJobsGroupBy[JobGroup].Where(context => context.JobDetails.JobName == JobName);
                    string JobGeneralType = string.Empty;
                    try
                    {
                        TriggerTypeEnum tempTriggerType;
                        string tempJobGroup;
                        Guid tempUniqueID;
                        SplitJobID(JobName, out tempTriggerType, out JobGeneralType, out tempJobGroup, out tempUniqueID);
                    }
                    catch
                    {
                        JobGeneralType = JobDetail.JobType.Name;
                    }

                    // Shares the result derivation of the scheduler section; only the
                    // running-instance lookup and the instance IDs differ.
                    bool IsExecuting = IntJobs.Count() > 0;


                    Temp.Name = JobDetail.JobName;
                    Temp.Description = JobDetail.Description;
                    Temp.JobType = JobGeneralType;
                    Temp.IsExecuting = IsExecuting;
                    
                    Event.JobEvent StartingEvent;
                    Event.JobEvent RecovedEvent;
                    Event.JobEvent ErrorEvent;
                    Event.JobEvent SuccessEvent;
                    
                    _DAL.Events.GetJobEvents(JobDetail.JobName, out StartingEvent, out SuccessEvent, out ErrorEvent, out RecovedEvent);

                    Event.JobEvent CompleteEvent = null;
                    if (SuccessEvent != null)
                    {
                        CompleteEvent = SuccessEvent;
                    }
                    else if (ErrorEvent != null)
                    {
                        CompleteEvent = ErrorEvent;
                    }

                    if(CompleteEvent!=null)
                    {
                        string resultStr;
                        if (CompleteEvent.Params.TryGetValue("Result", out resultStr))
                        {
                            try
                            {
                                Temp.LastResult = (FENROBEX.Server.Common.Data.Jobs.JobResult)Enum.Parse(typeof(FENROBEX.Server.Common.Data.Jobs.JobResult), resultStr);
                            }
                            catch
                            {
                                //Do nothing
                            }
                        }
                    }
                    else if (!(IsExecuting))
                    {
                        Temp.LastResult = FENROBEX.Server.Common.Data.Jobs.JobResult.NeverFired;
                    }
                    else
                    {
                        Temp.LastResult = FENROBEX.Server.Common.Data.Jobs.JobResult.Failed;
                    }

                    if (StartingEvent != null)
                    {
                        Temp.LastExecution = StartingEvent.StartTime;
                    }
                    else
                    {
                        Temp.LastResult = FENROBEX.Server.Common.Data.Jobs.JobResult.Failed;
                        Temp.LastExecution = DateTime.MinValue;
                    }

                    if (IsExecuting)
                    {
                        Temp.ExecutingInstances = new List<JobStatus.ExecutingDetails>();

                        // Each running instance keeps its own instance ID and progress, and an
                        // interrupted instance is shown as Canceling.
                        foreach (var item in IntJobs)
                        {
                            Temp.ExecutingInstances.Add(new JobStatus.ExecutingDetails
                            {
                                InstanceID = item.JobInstanceID,
                                Progress = item.Progress,
                                JobExecutionStatus = (item.JobInterrupted) ? JobStatus.ExecutionStatus.Canceling : JobStatus.ExecutionStatus.Running
                            });
                        }
                    }
                    AllJobsStatus.Add(Temp);
                }
            }
            #endregion

            return AllJobsStatus;
        }

        #endregion

        #region Specific Methods

        /// <summary>
        /// Must map a job type to the same group every time. SplitJobID recomputes the group from
        /// the type in each ID, so a different answer would make later lookups miss a job created
        /// earlier.
        /// </summary>
        protected abstract string GetJobGroupByJobType(string JobType);

        /// <summary>
        /// Creates a durable scheduler job and its trigger, then returns the new job ID. Callers
        /// must keep that ID, because every other operation addresses the job by it. The job class
        /// has to implement IScheduledJob.
        /// </summary>
        protected string AssignJob(string JobType, Type JobClassType, string JobDescription, Dictionary<string, Object> JobData, JobParametersBase parameters, FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs.SchedulerTrigger TriggerDetails)
        {
            if (string.IsNullOrEmpty(JobType))
                throw new ArgumentNullException("JobType");

            if (JobClassType == null)
                throw new ArgumentNullException("JobClassType");

            if (!(typeof(IScheduledJob).IsAssignableFrom(JobClassType)))
                throw new InvalidOperationException("The job specified does not support schedule triggering");

            // A fresh GUID keeps IDs unique even when many jobs share a job type.
            string SchJobID = BuildJobID(TriggerTypeEnum.Schedule, JobType, System.Guid.NewGuid());
            string SchJobGroup = GetJobGroupByJobType(JobType);

            Scheduler.JobDetail SchJob = new Scheduler.JobDetail();
            SchJob.Name = SchJobID;
            SchJob.Group = SchJobGroup;
            SchJob.JobType = JobClassType;
            SchJob.JobParameters = parameters;
            SchJob.Description = JobDescription;
            // Durable is set only on scheduler jobs; the event-side detail below has no such field
            // set.
            SchJob.Durable = true;

            if (JobData != null)
            {
                foreach (var item in JobData)
                {
                    SchJob.JobDataMap.Put(item.Key, item.Value);
                }
            }

            // The trigger is converted here, but its name and group are assigned in the private
            // AssignJob to match the job.
            Scheduler.Trigger TriggerTemp = FENROBEX.Scheduler.Trigger.TriggerFromRequestTrigger(TriggerDetails);

            AssignJob(SchJob, TriggerTemp);

            return SchJobID;
        }

        /// <summary>
        /// Event-triggered counterpart: validates that the class implements IEventTriggeredJob,
        /// builds an ID with the Event prefix, registers the job with its trigger on the event
        /// manager and returns the ID.
        /// </summary>
        protected string AssignJob(string JobType, Type JobClassType, string JobDescription, Dictionary<string, Object> JobData, JobParametersBase parameters, FENROBEX.Server.Common.Jobs.EventTriggeredJobs.EventTrigger TriggerDetails)
        {
            if (string.IsNullOrEmpty(JobType))
                throw new ArgumentNullException("JobType");

            if (JobClassType == null)
                throw new ArgumentNullException("JobClassType");

            if (!(typeof(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.IEventTriggeredJob).IsAssignableFrom(JobClassType)))
                throw new InvalidOperationException("The job specified does not support event triggering");

            string EvenJobID = BuildJobID(TriggerTypeEnum.Event, JobType, System.Guid.NewGuid());
            string EventJobGroup = GetJobGroupByJobType(JobType);

            FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails EventJob = new FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails();
            EventJob.JobName = EvenJobID;
            EventJob.JobGroup = EventJobGroup;
            EventJob.JobType = JobClassType;
            EventJob.Description = JobDescription;
            EventJob.JobParameters = parameters;

            if (JobData != null)
            {
                foreach (var item in JobData)
                {
                    EventJob.JobData.Put(item.Key, item.Value);
                }
            }

            AssignJob(EventJob, TriggerDetails);

            return EvenJobID;
        }

        /// <summary>
        /// Names the trigger after its job before scheduling; UpdateJobTrigger relies on this to
        /// find the trigger again by the job ID.
        /// </summary>
        private void AssignJob(Scheduler.JobDetail JobDetails, Scheduler.Trigger Trigger)
        {
            Trigger.Name = JobDetails.Name;
            Trigger.Group = JobDetails.Group;
            this.Scheduler.ScheduleJob(JobDetails, Trigger);
        }

        /// <summary>
        /// Names the event trigger after its job in the same way, then lets the event manager
        /// attach the trigger to the job.
        /// </summary>
        private void AssignJob(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobDetails JobDetails, FENROBEX.Server.Common.Jobs.EventTriggeredJobs.EventTrigger Trigger)
        {
            Trigger.TriggerName = JobDetails.JobName;
            Trigger.TriggerGroup = JobDetails.JobGroup;
            this.EventManager.AssignTriggerToJob(JobDetails, Trigger);
        }

        #region JobID & Trigger XML Handler Methods

        /// <summary>
        /// Example: Event, "Report" and a new GUID give
        /// "Event_Report_&lt;guid&gt;". The format must stay in step with SplitJobID.
        /// </summary>
        private string BuildJobID(TriggerTypeEnum TriggerType, string JobType, Guid UniqueID)
        {
            // Guid.ToString uses the hyphenated form, which contains no underscores, so a job type
            // without underscores always splits back into exactly three parts.
            return string.Format("{0}_{1}_{2}", TriggerType.ToString(), JobType, UniqueID.ToString());
        }
        
        /// <summary>
        /// Inverse of BuildJobID. An ID that does not split into exactly three fragments, or whose
        /// first fragment is not a TriggerTypeEnum name, throws ArgumentException. A malformed GUID
        /// fragment throws from the Guid constructor instead, and a job type containing '_' makes
        /// the ID unsplittable.
        /// </summary>
        private void SplitJobID(string JobID, out TriggerTypeEnum TriggerType, out string JobType, out string JobGroup, out Guid UniqueID)
        {
            string[] NameFragments = JobID.Split('_');

            if (NameFragments.Length != 3)
                throw new ArgumentException("Invalid JobID");

            // Enum.IsDefined with a string checks for an exact, case-sensitive member name, so a
            // numeric string or a different case is rejected.
            if (!Enum.IsDefined(typeof(TriggerTypeEnum), NameFragments[0]))
                throw new ArgumentException("Invalid JobID");

            TriggerType = (TriggerTypeEnum)Enum.Parse(typeof(TriggerTypeEnum), NameFragments[0]);
            JobType = NameFragments[1];
            // The group is not stored in the ID but recomputed through the subclass mapping.
            JobGroup = GetJobGroupByJobType(JobType);
            UniqueID = new Guid(NameFragments[2]);
        }

        /// <summary>
        /// Wraps SplitJobID so that any malformed ID yields null instead of throwing.
        /// </summary>
        private string GetJobTypeFromJobID(string JobID)
        {
            try
            {
                TriggerTypeEnum TriggerType;
                string JobType;
                string JobGroup;
                Guid UniqueID;
                SplitJobID(JobID, out TriggerType, out JobType, out JobGroup, out UniqueID);
                return JobType;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads only the TriggerType attribute of a Trigger root element and returns it as the
        /// enum. Missing input, the wrong root element, or a missing, empty or unknown attribute
        /// each throw ArgumentException, with ArgumentNullException for null or empty input.
        /// </summary>
        private TriggerTypeEnum GetTriggerTypeFromTriggerXml(string TriggerDetailXML)
        {
            if (string.IsNullOrEmpty(TriggerDetailXML))
                throw new ArgumentNullException("TriggerDetailXML");

            TriggerTypeEnum retVal;

            using (StringReader TriggerDetailsReader = new StringReader(TriggerDetailXML))
            {
                XmlReaderSettings Settings = new XmlReaderSettings();
                Settings.IgnoreComments = true;
                // Caps the text that entity expansion may produce at 1024 * 1024 characters, while
                // the document as a whole is not limited.
                Settings.MaxCharactersFromEntities = (1024 * 1024);
                Settings.MaxCharactersInDocument = 0; // no limit

                using (XmlReader TriggerDetailsXML = XmlReader.Create(TriggerDetailsReader, Settings))
                {
                    // MoveToContent skips the declaration, whitespace and comments, so the next
                    // check sees the first real node.
                    TriggerDetailsXML.MoveToContent();

                    if (!TriggerDetailsXML.IsStartElement())
                        throw new ArgumentException("The Trigger xml is not valid", "TriggerDetailXML");

                    if (TriggerDetailsXML.Name != "Trigger")
                        throw new ArgumentException("The Trigger xml must start with 'Trigger' element", "TriggerDetailXML");


                    // MoveToAttribute doubles as the existence check; GetAttribute then reads the
                    // value.
                    if (!TriggerDetailsXML.MoveToAttribute("TriggerType"))
                        throw new ArgumentException("The Trigger xml must have a TriggerType attribute", "TriggerDetailXML");

                    string TriggerTypeStr = TriggerDetailsXML.GetAttribute("TriggerType");

                    if (string.IsNullOrEmpty(TriggerTypeStr))
                        throw new ArgumentException("The TriggerType of the Trigger xml is empty", "TriggerDetailXML");

                    if (!Enum.IsDefined(typeof(TriggerTypeEnum), TriggerTypeStr))
                        throw new ArgumentException("The TriggerType of the Trigger xml is invalid.", "TriggerDetailXML");

                    retVal = (TriggerTypeEnum)Enum.Parse(typeof(TriggerTypeEnum), TriggerTypeStr);
                }
            }

            return retVal;
        }

        #endregion

        #region Job Status Read Methods

        /// <summary>
        /// The root gets a trailing separator before the prefix test, so a root of C:\data accepts
        /// C:\data\out.txt but not C:\data2\out.txt. The comparison ignores case, and a null or
        /// empty root allows every path.
        /// </summary>
        private bool IsInsideDataRoot(string FullPath)
        {
            if (string.IsNullOrEmpty(_DataRootDirectory))
                return true;

            string Root = Path.GetFullPath(_DataRootDirectory);
            if (!Root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                Root += Path.DirectorySeparatorChar;

            return FullPath.StartsWith(Root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads up to NumberOfBytesToRead bytes starting at Offset and loops because a single Read
        /// may return fewer bytes than asked. The result is shorter only if the stream ends early.
        /// </summary>
        private byte[] ReadData(FileStream FileReader, long Offset, long NumberOfBytesToRead)
        {
            byte[] Output = null;
            try
            {
                // Clamps the count to the bytes left: for a 100-byte file, Offset 90 and a request
                // of 50, the count becomes 10.
                if (FileReader.Length - Offset < NumberOfBytesToRead)
                {
                    NumberOfBytesToRead = FileReader.Length - Offset;
                }

                // When Offset lies past the end, the clamp above gives a negative count, for
                // example -50 for Offset 150 on a 100-byte file, so it is reset to 0 and an empty
                // array is returned.
                if (FileReader.Length - Offset < 0)
                {
                    NumberOfBytesToRead = 0;
                }

                FileReader.Seek(Offset, SeekOrigin.Begin);
                Output = new byte[NumberOfBytesToRead];

                int TotalBytesToRead = (int)NumberOfBytesToRead;
                int NumberOfBytesRead = 0;

                while (TotalBytesToRead > 0)
                {
                    int BytesRead = FileReader.Read(Output, NumberOfBytesRead, TotalBytesToRead);

                    // A zero-byte read means end of stream and stops the loop, so an early end
                    // cannot cause an endless loop.
                    if (BytesRead == 0)
                        break;

                    NumberOfBytesRead += BytesRead;
                    TotalBytesToRead -= BytesRead;
                }
            }
            catch (Exception e)
            {
                // Any failure in seeking or reading surfaces as a generic exception that keeps the
                // original as its inner exception.
                throw new Exception("Failed to read the file", e);
            }

            return Output;
        }
        #endregion
        #endregion
    }
}
