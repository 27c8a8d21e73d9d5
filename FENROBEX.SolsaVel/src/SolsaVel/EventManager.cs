using System;
using System.Collections.Generic;
using System.Linq;

#region FENROBEX Framework
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Threading;
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Site;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Exceptions;
using System.Diagnostics;
using FENROBEX.Server.Common.Data.Jobs;
#endregion

namespace FENROBEX.SolsaVel
{
    public abstract class EventManager : BackgroundServiceHandler
    {
        #region Private Members

        private const int PENDING_EVENTS_NUMBER_TO_HANDLE = 5;

        protected readonly SolsaVelBase _Parent;
        protected readonly SolsaVelLog _Logger;

        /// <summary>	
        /// The DAL object    	
        /// </summary>		
        private readonly IDAL _DAL;
        private Dictionary<string, WeakReference> _GlobalObjects;
        private string _DataRootDirectory;

        private HashSet<PendingEvent> _EventsInProgress;
        private HashSet<JobExecutionContext> _ExecutingJobs;
        private object _ExecutingJobsLock = new Object();

        private readonly TimeSpan PERIODIC_TIME_HANDLE_PENDING_EVENTS = TimeSpan.FromSeconds(15);
        #endregion

        #region Constructor

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="ComponentBase">						
        /// The component that own the the event manager
        /// </param>
        /// <param name="DAL">						
        /// The DAL object
        /// </param>
        /// <param name="DataRootDirectory">						
        /// The  component data path
        /// </param>
        /// <param name="prmGlobalObjects">						
        /// Global objects that can be used by all Jobs, global objects live as long as the component is up and will
        /// be reached by all the jobs that are triggered on the component
        /// </param>
        public EventManager(SolsaVelBase ComponentBase,
                            SolsaVelLog Logger,
                             IDAL DAL,
                             string DataRootDirectory,
                             Dictionary<string, WeakReference> prmGlobalObjects)
            : base(ComponentBase.PhysicalName + " - EventManager", TimeSpan.FromSeconds(10))
        {
            _Parent = ComponentBase;
            _DAL = DAL;
            _Logger = Logger;

            _GlobalObjects = new Dictionary<string, WeakReference>();
            if (prmGlobalObjects != null && prmGlobalObjects.Count > 0)
                foreach(KeyValuePair<string, WeakReference> w in prmGlobalObjects)
                    _GlobalObjects.Add(w.Key, w.Value);
            // Overwrites any "DAL" entry passed by the caller, so jobs always reach this manager's
            // DAL under that key.
            _GlobalObjects["DAL"] = new WeakReference(_DAL);
            _DataRootDirectory = DataRootDirectory;

            //set periodic methods
            SetPeriodicOperation((int) Handler.HandlePendingEvents, PERIODIC_TIME_HANDLE_PENDING_EVENTS, false);

            _EventsInProgress = new HashSet<PendingEvent>();
            _ExecutingJobs = new HashSet<JobExecutionContext>();
        }

        ~EventManager()
        {
            Dispose();
        }

        #endregion

        #region HandleQueue Methods

        private void Run(Handler Op)
        {
            // Rejects any value not declared in Handler before it is passed on as an int operation
            // code.
            if (!Enum.IsDefined(Op.GetType(), Op))
                throw new ArgumentOutOfRangeException("Op doesn't exists in the enum");
            Run((int)Op);
        }

        protected override BackgroundServiceHandler.HandlersCollection GetHandlers()
        {
            BackgroundServiceHandler.HandlersCollection h = new BackgroundServiceHandler.HandlersCollection(5);
            h.Add((int) Handler.HandlePendingEvents, DoHandlePendingEvents);

            return h;
        }

        #endregion

        #region Inner Types
        public enum Handler
        {
            HandlePendingEvents = 1,
        }
        #endregion

        #region Virtual Methods
        public abstract bool CheckComponentExists(string PhysicalName);
        protected abstract EventBase GetEvent(int EventID, string NodePhysicalName);
        #endregion

        #region Public Methods

        #region Jobs Management
        /// <summary>
        /// Assign a event trigger to a specific job
        /// </summary>
        /// <param name="Job">Target job </param>
        /// <param name="Trigger">the trigger that will be assigned to the target job</param>
        public void AssignTriggerToJob(JobDetails Job, EventTrigger Trigger)
        {
            Trigger.JobName = Job.JobName;
            Trigger.JobGroup = Job.JobGroup;
            _DAL.EventTriggeredJobs.AssignTriggerToJob(Job, Trigger);
        }

        public void AddJob(JobDetails JobDetails, bool Replace)
        {
            _DAL.EventTriggeredJobs.AddJobDetails(JobDetails, Replace);
        }

        /// <summary>
        /// Delete a job with a specific name and group
        /// </summary>
        /// <param name="JobName"></param>
        /// <param name="JobGroup"></param>
        public void DeleteJob(string JobName, string JobGroup)
        {
            _DAL.EventTriggeredJobs.DeleteJob(JobName, JobGroup);
        }

        /// <summary>
        /// Gets a job details object for a specific job
        /// </summary>
        /// <param name="JobName"></param>
        /// <param name="JobGroup"></param>
        /// <returns></returns>
        public JobDetails GetJobDetails(string JobName, string JobGroup, List<string> JobParameters = null)
        {
            return _DAL.EventTriggeredJobs.GetJobDetails(JobName, JobGroup, JobParameters);
        }

        /// <summary>
        /// Gets a job details object for a specific job without the paramters
        /// </summary>
        /// <param name="JobName"></param>
        /// <param name="JobGroup"></param>
        /// <returns></returns>
        public JobDetails GetJobBasicDetails(string JobName, string JobGroup)
        {
            return _DAL.EventTriggeredJobs.GetJobDetails(JobName, JobGroup , null);
        }

        /// <summary>
        /// Gets all the job details object that currently exists
        /// </summary>
        /// <returns></returns>
        public List<JobDetails> GetJobs()
        {
            return _DAL.EventTriggeredJobs.GetJobsDetails();
        }

        public List<EventTrigger> GetTriggersOfJob(String JobName, String JobGroup)
        {
            return _DAL.EventTriggeredJobs.GetTriggersOfJob(JobName, JobGroup);
        }

        /// <summary>
        /// Gets all the jobs that are currently running
        /// </summary>
        /// <returns></returns>
        public IEnumerable<JobExecutionContext> GetCurrentlyExecutingJobs()
        {
            lock (_ExecutingJobsLock)
            {
                return _ExecutingJobs.ToList().AsReadOnly();
            }
        }

        public List<string> GetJobGroupNames()
        {
            return _DAL.EventTriggeredJobs.GetJobGroupNames();
        }

        public List<string> GetJobNames(string JobGroup)
        {
            return _DAL.EventTriggeredJobs.GetJobNames(JobGroup);
        }
        #endregion Jobs Management

        #endregion

        #region Properties

        /// <summary>
        /// Gets the parent component that owns the event manager
        /// </summary>
        public SolsaVelBase Parent
        {
            get { return _Parent; }
        }
        #endregion

        #region Private Methods

        #region HandlePendingEvent methods

        private void DoHandlePendingEvents()
        {
            // Get all incompleted pending events up to a certain number without ordering the results
            List<PendingEvent> pendingEvents = this._DAL.EventTriggeredJobs.GetPendingEvents(PENDING_EVENTS_NUMBER_TO_HANDLE);
            // Up to 5 events are read per pass; each one is handled in turn on this thread, and
            // only its jobs run on pool threads.
            if (pendingEvents.Count == 0)
                return;
            foreach (PendingEvent evt in pendingEvents)
            {
                HandlePendingEvent(evt);
            }
        }

        private void HandlePendingEvent(PendingEvent PendingEvent)
        {
            // check if the event source component exists
            if (!CheckComponentExists(PendingEvent.ComponentName))  // the component is not valid... delete the event
            {
                try
                {
                    this._DAL.EventTriggeredJobs.DeletePendingEvent(PendingEvent.ID);
                    return;
                }
                catch { }//just try to delete the pending event, if not deleted, go on handling it
            }

            // The in-progress set stops a second pass from queuing the same pending event while
            // its jobs still run; it is only cleared by HandleFinishedAllJobs or by the catch
            // below when handling throws.
            lock (_EventsInProgress)
            {
                if (_EventsInProgress.Contains(PendingEvent))
                    return;//the pending event is already in queue no need to handle it again

                _EventsInProgress.Add(PendingEvent);
            }

            EventBase evt = GetEvent(PendingEvent.EventID, PendingEvent.ComponentName);
            
            try
            {
                List<JobExecutionContext> JobsToHandle = new List<JobExecutionContext>(); 
                // Maybe jobs were already triggered because the component crushed before deleting
                // the pending event from the db, so before trying to trigger them please check it
                List<EventTriggeredJob> TriggeredJobs = this._DAL.EventTriggeredJobs.GetTriggeredJobs(PendingEvent.EventID, PendingEvent.ComponentName);
                // Rows already stored for this event mean an earlier pass fired its jobs but the
                // event was not deleted, so the stored jobs are rebuilt instead of matching the
                // triggers again.
                if (TriggeredJobs.Count > 0)
                {
                    // These jobs were triggered before... no need to recalculate
                    foreach (EventTriggeredJob triggeredJob in TriggeredJobs)
                    {
                        if (triggeredJob.Status == EventTriggeredJobStatus.WaitingToStart ||
                            triggeredJob.Status == EventTriggeredJobStatus.WaitingToRefire ||
                            triggeredJob.Status == EventTriggeredJobStatus.Working)
                        {

                            // A job left in Working was running when that earlier pass
                            // stopped, so it is marked as recovering and CreateJobExecutionContext
                            // skips it if it is still in the executing set.
                            bool jobIsRecovering = (triggeredJob.Status == EventTriggeredJobStatus.Working);
                            
                            // the job should be fired
                            // get the trigger associated with it
                            EventTrigger Trigger = this._DAL.EventTriggeredJobs.GetEventTrigger(triggeredJob.TriggerName, triggeredJob.TriggerGroup);
                            // get the templates associated with it
                            List<EventTemplate> TriggeredTemplates = new List<EventTemplate>(triggeredJob.TriggeredTemplates.Count);
                            foreach (int templateID in triggeredJob.TriggeredTemplates)
                            {
                                EventTemplate evtTemplate = this._DAL.EventsTemplates.GetTemplate(templateID);
                                if (evtTemplate != null)
                                    TriggeredTemplates.Add(evtTemplate);
                            }

                            // When every template of a stored job has been deleted since it fired,
                            // that event's triggered-job rows are removed and the job is not
                            // rerun.
                            if (TriggeredTemplates.Count == 0)//take care of any templates that were deleted since the job was fired
                                this._DAL.EventTriggeredJobs.DeleteTriggeredJobs(triggeredJob.TriggeredEventID, triggeredJob.TriggeredEventComponentName);
                            else
                            {
                                // create the trigger information object
                                TriggeredEventInfo EventInfo = new TriggeredEventInfo(triggeredJob.TriggeredEventID,
                                                                                      triggeredJob.TriggeredEventComponentName,
                                                                                      TriggeredTemplates);
                                EventInfo.Event = evt;

                                JobExecutionContext context = CreateJobExecutionContext(Trigger, EventInfo, jobIsRecovering, JobStatus: EventTriggeredJobStatus.Recovering);

                                JobsToHandle.Add(context);
                            }
                        }
                    }

                    // Nothing was rebuilt from the stored rows, so the pending event is finished
                    // at once and no thread is queued for it.
                    if (JobsToHandle.Count == 0)
                    {
                        HandleFinishedAllJobs(PendingEvent);
                    }
                }
                else
                {
                    // calculate the matching event triggers, and check if the pending event can trigger any jobs
                    //get event triggers with triggers that fires on the specified event code (ignore templates that causes the trigger to fire on other events)
                    Dictionary<EventTrigger, List<EventTemplate>> MatchingTriggers = GetTriggersTriggeredByEvent(PendingEvent.EventCode);
                    if (MatchingTriggers.Count == 0)
                    {
                        // no jobs are triggered by this event, remove the pending event
                        HandleFinishedAllJobs(PendingEvent);
                        return;
                    }

                    //some triggers that matches the event code, check if the trigger was defined for this component
                    foreach (EventTrigger trigger in MatchingTriggers.Keys)
                    {
                        // GetComponentsNameByEventTrigger returns null when the parent is not
                        // running or the request fails, and iterating that null throws, which the
                        // catch below turns into a released event.
                        List<string>  ComponentsNames = GetComponentsNameByEventTrigger(trigger);
                                    
                        //Iterate on all components supported by the job of the trigger
                        bool found = false;
                        string logCompName = PendingEvent.ComponentName;
                        foreach (String compName in ComponentsNames)
                        {
                            // This is a substring match, not equality: a listed name such as
                            // "Site10" also matches an event from "Site1".
                            if (compName.Contains(logCompName))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            List<EventTemplate> templates = MatchingTriggers[trigger];

                            //match the source component of the event with the designed components of the trigger
                            //match also the logical entities of the event and the templates of the trigger
                            List<EventTemplate> Templates = new List<EventTemplate>();
                            foreach (EventTemplate template in templates)
                            {
                                // A template set to ZeroDuration keeps only events with zero duration,
                                // NonZeroDuration keeps only events with a duration, and ZeroDuraionAndNonZeroDuration keeps
                                // every event; a template with any other value is dropped.
                                if (template.EventDurationLimit != EventDurationLimitation.ZeroDuraionAndNonZeroDuration)
                                {
                                    //ignore all templates that duration bound didn't match the current event duration
                                    if (template.EventDurationLimit == EventDurationLimitation.ZeroDuration &&
                                        evt.Duration == TimeSpan.Zero)
                                        Templates.Add(template);
                                    else if (template.EventDurationLimit == EventDurationLimitation.NonZeroDuration &&
                                             evt.Duration != TimeSpan.Zero)
                                        Templates.Add(template);
                                }
                                else//ignore the duration matching
                                    Templates.Add(template);
                            }
                            if (Templates.Count > 0)
                            {
                                TriggeredEventInfo triggeredEventInfo = new TriggeredEventInfo(
                                                                        PendingEvent.EventID,
                                                                        PendingEvent.ComponentName,
                                                                        Templates);

                                triggeredEventInfo.Event = evt;

                                JobExecutionContext context = CreateJobExecutionContext(trigger, triggeredEventInfo, false, EventTriggeredJobStatus.WaitingToStart);

                                JobsToHandle.Add(context);
                            }
                        }
                    }
                    
                    //Add triggered jobs
                    if (JobsToHandle.Count > 0)
                    {
                        // The matched jobs are saved as WaitingToStart before any of them runs,
                        // so a restart finds them through the recovery branch above instead of
                        // matching the triggers again.
                        TriggeredJobs = new List<EventTriggeredJob>();
                        foreach (JobExecutionContext job in JobsToHandle)
                        {
                            EventTriggeredJob Job = new EventTriggeredJob(job.Trigger.TriggerName,
                                                                          job.Trigger.TriggerGroup,
                                                                          job.TriggeredEventInfo.EventID,
                                                                          job.TriggeredEventInfo.SourceComponentName,
                                                                          job.TriggeredEventInfo.Templates.ConvertAll(template => template.ID),
                                                                          EventTriggeredJobStatus.WaitingToStart);
                            // Assign the needed information for the job over all the executions                                                 
                            Job.FiredTime = DateTime.UtcNow;
                            Job.Priority = job.Trigger.Priority;
                            
                            TriggeredJobs.Add(Job);
                        }
                        
                        this._DAL.EventTriggeredJobs.AddTriggeredJobs(TriggeredJobs);
                    }
                }

                //did jobs that match the event was found
                if (JobsToHandle.Count > 0)
                {
                    //handle jobs execution on all triggered jobs
                    ThreadPoolFinishCallback threadCollection = new ThreadPoolFinishCallback();
                    // Each job runs on its own pool thread; the finish callback deletes the
                    // pending event and its triggered jobs only after all of them have returned.
                    foreach (JobExecutionContext ctx in JobsToHandle)
                    {
                        threadCollection.QueueUserWorkItem(new System.Threading.WaitCallback(ExecuteJob), ctx);
                    }

                    threadCollection.AssignFinishedCallback(HandleFinishedAllJobs, PendingEvent);
                    
                    // check if we need to run more pending events
                    Run(Handler.HandlePendingEvents);
                }
                else
                {
                    //no jobs to handle, remove pending event
                    HandleFinishedAllJobs(PendingEvent);
                    return;
                }
            }
            catch
            {
                // Releases the event on failure so a later periodic pass can retry it; without
                // this the event would stay marked as in progress and never be picked up again.
                lock (_EventsInProgress)
                {
                    this._EventsInProgress.Remove(PendingEvent);
                }
                throw;
            }
        }
        
        /// <summary>
        /// Returns null when the trigger has no job name, or when a recovering job is still in the
        /// executing set; JobStatus becomes the starting status held in the bundle.
        /// </summary>
        private JobExecutionContext CreateJobExecutionContext(EventTrigger trigger, TriggeredEventInfo TriggeredEventInfo, bool JobIsRecovering, EventTriggeredJobStatus JobStatus)
        {
            if (string.IsNullOrEmpty(trigger.JobName)) { return null; }

            // create the job object
            JobDetails detail = this._DAL.EventTriggeredJobs.GetJobDetails(trigger.JobName, trigger.JobGroup, null);

            // The job type must have a public constructor that takes the source component name and
            // the logger, in that order, or Activator.CreateInstance throws.
            IEventTriggeredJob job = (IEventTriggeredJob)Activator.CreateInstance(detail.JobType, new object[] { TriggeredEventInfo.SourceComponentName, this._Logger });

            // now all jobs will be added to thread pool to be executed, create a object which contains the job and all information
            // needed for execution
            TriggerFiredBundle triggerBundle = new TriggerFiredBundle(jobDetail: detail,
                                                                      trigger: trigger,
                                                                      JobIsRecovering: JobIsRecovering,
                                                                      JobFiredTimeUtc: DateTime.UtcNow,
                                                                      JobStatus: JobStatus,
                                                                      TriggeredEventInfo: TriggeredEventInfo);

            JobExecutionContext ctx = new JobExecutionContext(triggerBundle, job, this._GlobalObjects);

            // check for recovering jobs
            if (JobIsRecovering && this._ExecutingJobs.Contains(ctx))
                return null;

            return ctx;
        }

        /// <summary>
        /// returns all the event triggers that are fired on a specific event code.
        /// this method doesn't check component or templates that may be fired by the trigger. 
        /// only the time intervals or the duration time interval
        /// </summary>
        /// <param name="EventCode"></param>
        /// <returns></returns>
        private Dictionary<EventTrigger, List<EventTemplate>> GetTriggersTriggeredByEvent(EventCode EventCode)
        {
            Dictionary<EventTrigger, List<EventTemplate>> MatchingTriggers = new Dictionary<EventTrigger, List<EventTemplate>>();
            List<EventTrigger> Triggers = _DAL.EventTriggeredJobs.GetEventTriggers();
            foreach (EventTrigger trigger in Triggers)
            {
                foreach (int TemplateID in trigger.EventsTemplates)
                {
                    EventTemplate template = _DAL.EventsTemplates.GetTemplate(TemplateID);

                    if (template != null && template.Events.Contains(EventCode))
                    {
                        List<EventTemplate> triggeringTemplates;
                        if (!MatchingTriggers.TryGetValue(trigger, out triggeringTemplates))
                        {
                            triggeringTemplates = new List<EventTemplate>();
                            MatchingTriggers.Add(trigger, triggeringTemplates);
                        }
                        triggeringTemplates.Add(template);
                    }
                }
            }
            return MatchingTriggers;
        }

        private List<String> GetComponentsNameByEventTrigger(EventTrigger trigger)
        {
            //Prepare the parameters for this operation
            Dictionary<string, object> ResultParams = new Dictionary<string, object>();
            ResultParams.Add("JobID", trigger.JobName);
            
            if (!_Parent.IsRunning)
                return null;//can not use fenrobex requests when the component is not running
            
            // Prepare the operation request with one operation request
            SiteOperationRequest or = new SiteOperationRequest(Guid.Empty);
            FENROBEX.Server.Common.RequestResponse.Common.OperationRequest<OperationRequestType>.Operation operation = new FENROBEX.Server.Common.RequestResponse.Common.OperationRequest<OperationRequestType>.Operation(OperationRequestType.Jobs_GetJobInfo, ResultParams);
            or.Operations.Add(operation);

            // Create a request group that contains this request
            FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest req = new FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest();
            FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.RequestItem requestItem = new FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.RequestItem();
            requestItem.RequestData = or;
            requestItem.TargetComponents.Add(_Parent.PhysicalName);
            req.RequestItems.Add(requestItem);

            // All set, ready to pop that request
            FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup.FENROBEXResponse resp = null;
            try
            {
                if (_Parent != null)
                    resp = _Parent.FENROBEXRequest(req);
            }
            catch (CommunicationException)
            {
                string message = string.Format("A server communication error occurred while trying to execute site {0} operation {1}.",
                                         _Parent.PhysicalName,
                                         OperationRequestType.Jobs_GetJobInfo);
                _Logger.Report(LogType.Error, message, "system");

                return null;
            }
            catch (ServerException)
            {
                string message = string.Format("A server error occurred while trying to execute site {0} operation {1}.",
                                         _Parent.PhysicalName,
                                         OperationRequestType.Jobs_GetJobInfo);
                _Logger.Report(LogType.Error, message, "system");

                throw;
            }

            // Assuming that the response was successful...
            SiteOperationResponse response = null;
            // An empty response, or an ErrorResponse as the first item, is replaced by a single
            // "Error" result; its Response cannot be cast to JobInfo.
            if (resp.ResponseItems.Count > 0 &&
                !(resp.ResponseItems[0].ResponseData is ErrorResponse))
            {
                response = resp.ResponseItems[0].ResponseData as SiteOperationResponse;
            }
            else
            {
                response = new SiteOperationResponse();
                response.OperationsResults.Add(new FENROBEX.Server.Common.RequestResponse.Common.OperationResponse<OperationRequestType>.Operation(OperationRequestType.Jobs_GetJobInfo, "Error"));
            }

            if (response == null)
                return null;//could not communicate with other components

            if (response.OperationsResults.Count == 0)
                return null;//Error - there should have been at least one operation result

            if (response.OperationsResults[0] == null)
                return null;//the operation faild, can't envolve component
            FENROBEX.Server.Common.Jobs.JobInfo job = response.OperationsResults[0].Response as FENROBEX.Server.Common.Jobs.JobInfo;

            // Throws when the first result is not a JobInfo, because the cast above gives null.
            return job.JobParameters.Components;
        }

        private void ExecuteJob(object State)
        {
            // Get the job bundle object
            JobExecutionContext ctx = State as JobExecutionContext;


            // A context equal to one already running is dropped, so the same job is never run
            // twice at the same time; equality is whatever JobExecutionContext defines.
            lock (this._ExecutingJobsLock)
            {
                if (!this._ExecutingJobs.Contains(ctx))
                    this._ExecutingJobs.Add(ctx);
                else
                    return;//the same job can not be executed in the same time with the same name
            }
            try
            {
                IEventTriggeredJob job = ctx.JobInstance;
                EventTrigger trigger = ctx.Trigger;
                JobDetails jobDetails = ctx.JobDetails;
                
                // before executing the context checking if the job should refire itself
                while (true)
                {
                    Stopwatch timer = new Stopwatch();
                    DateTime start = DateTime.UtcNow;

                    //Create the job instance event - job started
                    int JobInstanceID;
                    // The JOB_START event is written first because its generated ID links the
                    // JOB_END event written after the run ends.
                    _DAL.Events.AddJobEvent(start,
                                            ctx.JobDetails.JobName,
                                            ctx.JobDetails.Description,
                                            EventCode.JOB_START,
                                            null,
                                            JobInstanceID: out JobInstanceID);
                    
                    ctx.JobInstanceID = JobInstanceID;

                    JobExecutionException eJob = null;

                    try
                    {
                        timer.Start();

                        //change jobs statuses to in progress
                        // change the trigger status to store it as executing job
                        ChangeTriggeredJobStatus(ctx, EventTriggeredJobStatus.Working);

                        // configure the job
                        job.Configure(ctx);
                        // execute the job
                        job.Execute();

                        //change job status to completed execution
                        ChangeTriggeredJobStatus(ctx, EventTriggeredJobStatus.Finished);

                        Dictionary<string, string> EndingTimeData = new Dictionary<string, string>();
                        // The start time is stored as raw DateTime ticks in UTC, for example 10
                        // seconds is 100,000,000 ticks, so the duration can be worked out from the
                        // end event.
                        EndingTimeData.Add("StartTime", start.Ticks.ToString());
                        if (ctx.Result != null)
                            EndingTimeData.Add("Result", ctx.Result.ToString());
                        _DAL.Events.AddJobEvent(DateTime.UtcNow,
                                                ctx.JobDetails.JobName,
                                                ctx.JobDetails.Description,
                                                JobInstanceID,
                                                EventCode.JOB_END,
                                                EndingTimeData);
                    }
                    catch (JobExecutionException jExc)
                    {
                        //change the job status to failure
                        ChangeTriggeredJobStatus(ctx, EventTriggeredJobStatus.Error);

                        Dictionary<string, string> EndingTimeData = new Dictionary<string, string>();
                        EndingTimeData.Add("StartTime", start.Ticks.ToString());
                        EndingTimeData.Add("Result", JobResult.Failed.ToString());
                        EndingTimeData.Add("ErrorMessage", jExc.Message);

                        _DAL.Events.AddJobEvent(DateTime.UtcNow,
                                                ctx.JobDetails.JobName,
                                                ctx.JobDetails.Description,
                                                JobInstanceID,
                                                EventCode.JOB_END,
                                                EndingTimeData);

                        string msg = "Job " + jobDetails.FullName + " threw a JobExecutionException: " + jExc.Message;
                        _Logger.Report(LogType.Error,
                                             msg,
                                             SolsaVelLog.TagList(new LogTag[] { LogTag.Task }),
                                             (Exception)jExc,
                                             "system");
                        eJob = jExc;
                    }
                    catch (JobInterruptedException jiExc)
                    {
                        ChangeTriggeredJobStatus(ctx, EventTriggeredJobStatus.Error);

                        Dictionary<string, string> EndingTimeData = new Dictionary<string, string>();
                        EndingTimeData.Add("StartTime", start.Ticks.ToString());
                        EndingTimeData.Add("Result", JobResult.Interrupted.ToString());

                        _DAL.Events.AddJobEvent(DateTime.UtcNow,
                                                ctx.JobDetails.JobName,
                                                ctx.JobDetails.Description,
                                                JobInstanceID,
                                                EventCode.JOB_END,
                                                EndingTimeData);

                        string msg = "Job " + jobDetails.FullName + " was interrupted";
                        _Logger.Report(LogType.Error,
                                             msg,
                                             SolsaVelLog.TagList(new LogTag[] { LogTag.Task }),
                                             (Exception)jiExc,
                                             "system");
                    }
                    catch (Exception ex)
                    {
                        ChangeTriggeredJobStatus(ctx, EventTriggeredJobStatus.Error);

                        Dictionary<string, string> EndingTimeData = new Dictionary<string, string>();
                        EndingTimeData.Add("StartTime", start.Ticks.ToString());
                        EndingTimeData.Add("Result", JobResult.Failed.ToString());
                        EndingTimeData.Add("ErrorMessage", ex.Message);
                        
                        _DAL.Events.AddJobEvent(DateTime.UtcNow,
                                                ctx.JobDetails.JobName,
                                                ctx.JobDetails.Description,
                                                JobInstanceID,
                                                EventCode.JOB_END,
                                                EndingTimeData);

                        string msg = "Job " + jobDetails.FullName + " threw an unhandled Exception: " + ex.Message;
                        _Logger.Report(LogType.Error,
                                             msg,
                                             SolsaVelLog.TagList(new LogTag[] { LogTag.Task }),
                                             ex,
                                             "system");
                        // Any other exception is wrapped so the trigger always sees a
                        // JobExecutionException, with RefireImmediately set to false.
                        eJob = new JobExecutionException(msg, ex);
                        eJob.RefireImmediately = false;
                    }
                    finally
                    {
                        timer.Stop();
                    }

                    // Elapsed covers the status changes, Configure and Execute, and also the
                    // end-event write when the job succeeded.
                    ctx.JobRunTime = timer.Elapsed;

                    // The job is done executing, let the trigger handle all the retries configured
                    EventManagerInstruction instCode = EventManagerInstruction.NoInstruction;

                    try
                    {
                        // If ExecutionComplete throws, the instruction stays NoInstruction and the
                        // job is treated as done.
                        instCode = trigger.ExecutionComplete(ctx, eJob);
                    }
                    catch (Exception jeeJob)
                    {
                        _Logger.Report(LogType.Error,
                                             "Unhandled exception in ExecutionComplete of a EventTrigger",
                                             SolsaVelLog.TagList(new LogTag[] { LogTag.Task }),
                                             jeeJob,
                                             "system");
                    }

                    switch (instCode)//get instruction what should be done with the trigger
                    {
                        case EventManagerInstruction.ReExecuteJob:
                            // The refire count goes up before the next pass, and the status goes
                            // back to WaitingToRefire so a restart during the wait would fire the
                            // job again.
                            ctx.IncrementRefireCount();
                            ChangeTriggeredJobStatus(ctx, EventTriggeredJobStatus.WaitingToRefire);
                            break;
                        case EventManagerInstruction.DeleteTrigger:
                            this._DAL.EventTriggeredJobs.DeleteEventTrigger(ctx.Trigger.TriggerName, ctx.Trigger.TriggerGroup);
                            return;
                        case EventManagerInstruction.DeleteAllTriggersForJob:
                            this._DAL.EventTriggeredJobs.DeleteAllEventTriggersForJob(ctx.JobDetails.JobName, ctx.JobDetails.JobGroup);
                            return;
                        default://no further instruction, the job is done
                            return;
                    }
                }
            }
            finally
            {
                // Remove the job from executing job list
                lock (this._ExecutingJobsLock)
                {
                    this._ExecutingJobs.Remove(ctx);
                }
            }
        }

        private void ChangeTriggeredJobStatus(JobExecutionContext Context, EventTriggeredJobStatus JobStatus)
        {
            // The status is set by event ID and source component only, so every triggered job of
            // that event gets the same status, not just this one.
            this._DAL.EventTriggeredJobs.ChangeTriggeredJobStatus(Context.TriggeredEventInfo.EventID,
                                                                  Context.TriggeredEventInfo.SourceComponentName,
                                                                  JobStatus);
            Context.JobStatus = JobStatus;
        }
        #endregion HandlePendingEvent Methods

        #region IFinishedCallback methods
        private void HandleFinishedAllJobs(Object State)
        {
            PendingEvent pe = State as PendingEvent;
            // Deletes the pending event and all its triggered-job rows before releasing it from
            // the in-progress set, so a later pass cannot pick the same event up and run it twice.
            this._DAL.EventTriggeredJobs.DeletePendingEventAndTriggeredJobs(pe.EventID, pe.ComponentName);//remove the event that was the source of the jobs execution
            lock (_EventsInProgress)
            {
                this._EventsInProgress.Remove(pe);
            }
        }
        #endregion IFinishedCallback methods

        #region BackgroundServiceHandler Methods

        protected override void OnException(int Op, Exception ex)
        {
            string opName = GetOpName(Op, typeof(Handler));
            string message = "Event Engine could not execute operation " + opName;

            _Logger.Report(LogType.Error, message, SolsaVelLog.TagList(new LogTag[] { LogTag.Task }), ex, "system");
        }

        #endregion BackgroundServiceHandler Methods

        #endregion

    }
}
