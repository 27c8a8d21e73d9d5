/*
 * Exports recorded events to COMTRADE file pairs: a configuration file and a data file. Each of
 * the two Configure overloads fills the shared fields and a work list of event-template pairs. The
 * scheduled overload reads a time frame and data context from the job parameters, and the
 * event-triggered overload uses the triggering event. OnExecute calls CheckConfiguration, then
 * runs ExecutingOneEvent for each pair. ExecutingOneEvent widens the event window by the template
 * margins, optionally waits for node data, requests waveform and digital IO graphs through the
 * site's request manager, merges the per-component results and writes the files. Files are written
 * under temporary extensions and renamed once complete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.IO;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;



namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Represent a job which exports fenrobex νxb events to COMTRADE format
    /// </summary>
    public class COMTRADEGeneratorJob : SiteJob, IScheduledJob, IEventTriggeredJob
    {
        #region members

        /// <summary>
        /// Lower bound for the template pre- and post-margins applied in ExecutingOneEvent. A
        /// template margin of 20 ms is raised to 50 ms, while 200 ms is kept as is.
        /// </summary>
        private readonly TimeSpan MINIMUM_MARGIN = TimeSpan.FromMilliseconds(50);
        /// <summary>
        /// Passed to NodesDataChecker as the share of node data needed before waiting may stop.
        /// OnExecute also uses it as the starting per-entry progress step, but that value only
        /// survives when the work list is empty, and the job then throws before any step is added.
        /// </summary>
        private const double MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE = 0.9;
        /// <summary>
        /// Wait limit for node data when the time frame is ImplicitByEvent; chosen per entry in
        /// OnExecute.
        /// </summary>
        private readonly TimeSpan TIME_TO_WAIT_FOR_DATA_ON_NODES_EVENT_TRIGGERED = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Wait limit for node data when the time frame is neither Fixed nor ImplicitByEvent.
        /// </summary>
        private readonly TimeSpan TIME_TO_WAIT_FOR_DATA_ON_NODES_SCHEDULE_TRIGGERED = TimeSpan.FromHours(2);
        private List<string> _ComponentsList;
        private List<EventTemplate> _Templates;
        /// <summary>
        /// Work list that OnExecute consumes, one COMTRADE file pair per entry. The scheduled
        /// Configure replaces the list, while the event-triggered Configure appends to the one
        /// created by the constructor.
        /// </summary>
        private List<EventsAndTemplate> _EventsAndTemplates;
        /// <summary>
        /// Used both as the start of every file name and as the sub-directory under
        /// DataRootDirectory. CheckConfiguration rejects a null or empty value.
        /// </summary>
        private string _FilePrefix;
        /// <summary>
        /// Sentinel values until the scheduled Configure fills both bounds from the configured time
        /// frame; the event-triggered path never reads them.
        /// </summary>
        private DateTime _StartTime = DateTime.MaxValue;
        private DateTime _EndTime = DateTime.MinValue;
        /// <summary>
        /// Set only by the scheduled Configure. CheckConfiguration requires it whenever the time
        /// frame is not ImplicitByEvent.
        /// </summary>
        private DateTime? _ScheduledFireTimeUtc;
        /// <summary>
        /// Chooses how events are gathered in the scheduled Configure and which suffix GetFileName
        /// adds. EventBasedJob is set only by the event-triggered Configure.
        /// </summary>
        private DataContextEnum _DataContext;
        /// <summary>
        /// Starts as ImplicitByEvent in both constructors and is replaced only by the scheduled
        /// Configure. OnExecute reads its type to pick the wait policy for each entry.
        /// </summary>
        private TimeFrameDefinition _TimeFrame;
        /// <summary>
        /// When true, OnExecute spreads progress so it stops at 0.8 instead of 1.
        /// </summary>
        private bool _IsNotificationNeeded = false;

        #endregion
        

        #region Public Members

        public List<EventTemplate> Templates
        {
            get { return _Templates; }
            set { _Templates = value; }
        }

        public DateTime? ScheduledFireTimeUtc
        {
            get { return _ScheduledFireTimeUtc; }
            set { _ScheduledFireTimeUtc = value; }
        }

        public List<string> ComponentsList
        {
            get { return _ComponentsList; }
            set { _ComponentsList = value; }
        }

        public List<EventsAndTemplate> EventsAndTemplates
        {
            get { return _EventsAndTemplates; }
            set { _EventsAndTemplates = value; }
        }

        public string FilePrefix
        {
            get { return _FilePrefix; }
            set { _FilePrefix = value; }
        }

        #endregion

        #region C'tor

        /// <summary>
        /// Both constructors start with an ImplicitByEvent time frame and an empty work list. An
        /// event-triggered run therefore waits up to ten minutes for node data.
        /// </summary>
        public COMTRADEGeneratorJob()
        {
			_TimeFrame = new TimeFrameDefinition();
			_TimeFrame.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.ImplicitByEvent;
			_EventsAndTemplates = new List<EventsAndTemplate>();
        }

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="ComponentName">Virtual Name</param>
        /// <param name="Logger">Logger</param>
        public COMTRADEGeneratorJob(string ComponentName, global::FENROBEX.Logger.SolsaVelLog Logger)
            : base(ComponentName, Logger)
        {
			_TimeFrame = new TimeFrameDefinition();
			_TimeFrame.TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.ImplicitByEvent;
			_EventsAndTemplates = new List<EventsAndTemplate>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// [Schedule Triggered] 
        /// Configure the job
        /// </summary>
        /// <param name="context">Configuration context</param>
        public void Configure(FENROBEX.Scheduler.JobExecutionContext context)
        {

            //set the member with the given config data
            SchedulerContext = context;

            // Progress is 0.1 here, 0.15 at the end of configuration and 0.2 after
            // CheckConfiguration; OnExecute divides the rest among the work list entries.
            Progress = 0.1;

            //get the DAL
            DAL = (IDAL)context.GlobalObjects["DAL"].Target;

            //get the site virtual name
            Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;

            Logger = (global::FENROBEX.Logger.SolsaVelLog)context.GlobalObjects["Logger"].Target;

            // get the job name
            JobName = context.JobDetail.Name;

            //get the job description
            JobDescription = context.JobDetail.Description;

            //set the job instance ID for future use
            JobInstanceID = context.JobInstanceID;

            //get data directory root path from global objects list
            DataRootDirectory = GetDataRootDirectory(Site, context.JobDetail.JobParameters);


            ScheduledFireTimeUtc = context.ScheduledFireTimeUtc;


            // The fire time anchors the effective time span computed further down, so the
            // scheduled path cannot continue without it.
            if (!context.ScheduledFireTimeUtc.HasValue)
            {
                string Message = "Could not run COMTRADE job because the 'ScheduledFireTimeUtc' is unknown";

                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, Message, this.DAL);

                Logger.Report(LogType.Error, 
                                    Message, 
                                SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
                                    "system");
                
                throw new GeneralJobExecutionException(this.ExecutionContext, Message);
                
            }

            // Components, prefix and notification settings are copied as given; CheckConfiguration
            // validates them later.
            JobParametersBase jobParameters = context.JobDetail.JobParameters;

            ComponentsList = jobParameters.Components;
            FilePrefix = jobParameters.Prefix;
			Info = this.GetNotificationInfo(context.JobDetail.JobParameters);

            DateTime fireTimeUTC = (DateTime)ScheduledFireTimeUtc;
            
            //Get Configured timeframe
			_TimeFrame = jobParameters.TimeFrameDetails;
			
            // Fills _StartTime and _EndTime from the configured time frame and the fire time. Both
            // bound the event query and the whole-period event built below.
            JobUtils.CalculateEffectiveTimeSpan(_TimeFrame, fireTimeUTC, out _StartTime, out _EndTime);

            
            // An empty DataContext aborts configuration with a logged and recorded configuration
            // error.
            string dataContext = context.JobDetail.JobParameters.DataContext;
            if (string.IsNullOrEmpty(dataContext))
            {
                string Message = "DataContext not defined. DataContext can have to following values: WholeTimePeriod / EventsOnly";
                Logger.Report(LogType.Error, 
									Message,
                                SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
									"system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "DataContext", Message, DAL);
                throw new GeneralJobExecutionException(this.ExecutionContext, Message, null);
            }


            // Enum.IsDefined with a string compares member names exactly, so a value in a
            // different case is rejected. A defined name that the switch below does not handle,
            // such as EventBasedJob, passes this check and then reaches the NotSupportedException.
            if (!Enum.IsDefined(typeof (DataContextEnum), dataContext))
            {
                string Message = string.Format("DataContext '{0}' not supported", dataContext);
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "DataContext", Message, DAL);
                Logger.Report(LogType.Error, 
									Message, 
                                SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
									"system");
                throw new InvalidOperationException(Message);
            }
            _DataContext = (DataContextEnum)Enum.Parse(typeof(DataContextEnum), dataContext);
                        
            List<int> templates = jobParameters.Templates;

            // An empty ID list is rejected before any database lookup.
            if (templates.Count == 0)
            {
                string Message = "No templates were specified in the Templates collection";
                Logger.Report(LogType.Error, 
									Message,
                                SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
									"system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "Templates", Message, DAL);
                throw new InvalidOperationException(Message);
            }
            Templates = new List<EventTemplate>(templates.Count);


            // A template ID the DAL cannot resolve is logged, recorded and sets HasError, but the
            // loop continues with the rest. The job throws only when none resolve.
            foreach (int templateID in templates)
            {
                EventTemplate template = DAL.EventsTemplates.GetTemplate(templateID);
                if (template != null)
                {
                    Templates.Add(template);
                }
                else
                {
                    string Message = "Template " + templateID + " not found";
                    Logger.Report(LogType.Error, 
										Message,
                                            SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
										"system");
                    JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "Templates", Message, DAL);
                    HasError = true;
                    
                }

            }

            if (Templates.Count == 0)
            {
                string Message = "None of the templates specified were found in the database";
                Logger.Report(LogType.Error, 
									Message,
                                SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
									"system");
                throw new InvalidOperationException(Message);
            }


            // Each resolved template adds entries: one synthetic event for WholeTimePeriod, or one
            // entry for each event found on any component for EventsOnly.
            EventsAndTemplates = new List<EventsAndTemplate>();
            foreach (EventTemplate template in Templates) 
            {
                switch (_DataContext)
                {
                    case DataContextEnum.WholeTimePeriod:

                        // The synthetic event carries the WholeTimePeriod code and spans the
                        // effective window. ExecutingOneEvent then exports that window plus the
                        // template margins.
                        PQEvent wholePeriodEvent = new PQEvent();
                        wholePeriodEvent.Code = EventCode.WholeTimePeriod;
                        wholePeriodEvent.StartTime = _StartTime;
                        wholePeriodEvent.EndTime = _EndTime;

                        EventsAndTemplates.Add(new EventsAndTemplate(wholePeriodEvent, template));

                        break;

                    case DataContextEnum.EventsOnly:

                        // One request object is reused for every component of this template. It
                        // asks for the template's event codes inside the effective window.
                        EventRequest eventRequest = new EventRequest(Guid.Empty);
                        eventRequest.Codes.AddRange(template.Events);
                        eventRequest.StartTime = _StartTime;
                        eventRequest.EndTime = _EndTime;
                        eventRequest.Filter = EventRequest.EventsFilterEnum.TimeFrameOnly;
                        // At most 5000 events per component, newest first by start time.
                        eventRequest.MaxNumberOfEvents = 5000;
                        eventRequest.PrimarySortField = EventRequest.EventSortField.StartTime;
                        eventRequest.PrimarySortDirection = EventRequest.SortDirection.Descending;


                        foreach (string NodePhysicalName in ComponentsList)
                        {
                            //retrieve the node object
                            IPQSNode node = RetrieveTriggeringNode(NodePhysicalName);

                            //get event from node and add it to list
                            try
                            {
                                List<EventBase> events = node.GetEvents(eventRequest);
                                if (events != null && events.Count != 0)
                                {
                                    // Stamping the source component lets GetFileName add the _N
                                    // suffix, which keeps file names for the same code apart when
                                    // they come from different components.
                                    events.ForEach(ev => ev.SourceComponentID = NodePhysicalName);
                                    foreach (var ev in events)
                                    {
                                        EventsAndTemplates.Add(new EventsAndTemplate(ev, template));
                                    }
                                }
                                else
                                {
                                    // A component without events is logged at debug level and
                                    // recorded as missing data at zero percent. HasError is not
                                    // set for this case.
                                    string message = "No events exists for node " + NodePhysicalName + " in relevant time span";
                                    Logger.Report(
                                        LogType.Debug,
                                        message,
										SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT),
                                        "system");

                                    JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(
										    JobName,
											JobDescription,
											JobInstanceID,
                                            NodePhysicalName,
                                            0,
                                            message,
											DAL);
                                }
                            }
                            catch
                            {
                                // Any exception from the node lookup or the query skips only this
                                // component; HasError marks the run as partial.
                                string message = "Could not retrieve events from '" + NodePhysicalName + "'.";
                                Logger.Report(
                                    LogType.Error,
                                    message,
									SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT),
                                    "system");
                                
                                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(
								    JobName,
									JobDescription,
									JobInstanceID,
									NodePhysicalName,
									message,
									DAL);

                                HasError = true;
                            }
                        }
                        break;

                    default:
                        // Reached for DataContextEnum members that passed the IsDefined check but
                        // have no case here.
                        throw new NotSupportedException();
                }

            }

            // Configuration is complete; CheckConfiguration raises progress to 0.2 at the start of
            // OnExecute.
            Progress = 0.15;
        }


        /// <summary>
        /// [Event Triggered]
        /// Configure the job
        /// </summary>
        /// <param name="context">Configuration context</param>
        public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext context)
        {
            // Unlike the scheduled overload, this one reads no time frame or data context from the
            // parameters. _DataContext is fixed to EventBasedJob and _TimeFrame keeps the
            // constructor default, so CheckConfiguration does not require a fire time.
            EventContext = context;

            Progress = 0.1;

            _DataContext = DataContextEnum.EventBasedJob;

            //get the DAL
            DAL = (IDAL)context.GlobalObjects["DAL"].Target;

            //get the site virtual name
            Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;

            // get the job name
            JobName = context.JobDetails.JobName;

            //get the job description
            JobDescription = context.JobDetails.Description;

            //set the job instance ID for future use
            JobInstanceID = context.JobInstanceID;

            //get data directory root path from global objects list
            DataRootDirectory = GetDataRootDirectory(Site, context.JobDetails.JobParameters);

            // Templates come from the triggering event info rather than from DAL lookups, so there
            // is no missing-template check here. CheckConfiguration still rejects an empty list.
            Templates = context.TriggeredEventInfo.Templates;
            // get triggering event info
            BaseEvent = RetrieveTriggeringEvent(context.TriggeredEventInfo.EventID, ComponentPhysicalName);

            JobParametersBase jobParameters = context.JobDetails.JobParameters;

            ComponentsList = jobParameters.Components;
            FilePrefix = jobParameters.Prefix;

            // Every template is paired with the one triggering event, which gives one COMTRADE
            // file pair per template.
            EventBase ev = context.TriggeredEventInfo.Event;

            foreach (var eventTemplate in context.TriggeredEventInfo.Templates)
            {
                EventsAndTemplates.Add(new EventsAndTemplate(ev, eventTemplate));
            }
			

            // Notification settings come from the same job parameters as in the scheduled path;
            // AddAttachmentToNotification uses them after the files are written.
            Info = GetNotificationInfo( context.JobDetails.JobParameters );
          
            Progress = 0.15;

        }


        /// <summary>
        /// Gets a single event from a node
        /// </summary>
        /// <param name="EventTemplate">The related EventTemplate Object</param>
        /// <param name="EventID">The ID of the event</param>
        /// <param name="NodePhysicalName">The node's physical name</param>
        /// <returns>The event object</returns>
        EventBase GetEventFromComponent(EventTemplate EventTemplate, int EventID, string NodePhysicalName)
        {
            //retrieve the node object
            IPQSNode node =RetrieveTriggeringNode(NodePhysicalName);

            //get event from node
            try
            {
                // A failed lookup is logged, recorded against the component and sets HasError. It
                // is then rethrown as GeneralJobExecutionException with the original exception as
                // inner exception.
                return node.GetEvent(EventID);
            }
            catch (Exception ex)
            {
                string Message = "Could not export to COMTRADE event no. " + EventID + " that originated at '" + NodePhysicalName + "'. Event could not be retrieved.";
                Logger.Report(LogType.Error, 
									Message,
                                    SolsaVelLog.TagList(LogTag.Configuration),
									ex,
									"system");

                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(this.JobName, this.JobDescription, this.JobInstanceID, NodePhysicalName, Message, DAL);

                HasError = true;
                throw new GeneralJobExecutionException(this.ExecutionContext, Message, ex);
            }

        }
        
        /// <summary>
        /// Validates the job's configuration
        /// </summary>
        public override void CheckConfiguration()
        {

            // Runs at the start of OnExecute, after one of the Configure overloads has filled the
            // fields checked here.
            if(DAL == null)
            {
                throw new InvalidOperationException("The DAL is null reference");
            }

            if(Site == null)
            {
                throw new InvalidOperationException("The Site is null reference");
            }

            // Only time frames other than ImplicitByEvent need a fire time.
            if (_TimeFrame.TimeFrameType != TimeFrameDefinition.TimeFrameTypeEnum.ImplicitByEvent)
            {
                if (!ScheduledFireTimeUtc.HasValue)
                {
                    string Message = "Could not run COMTRADE job because the 'ScheduledFireTimeUtc' is unknown";
                    JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, Message, DAL);
                    Logger.Report(LogType.Error, 
										Message, 
                                    SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
										"system");
                    throw new GeneralJobExecutionException(ExecutionContext, Message);
                }
            }

            // With no configured components, the job's own ComponentPhysicalName becomes the
            // single component. If that is null too, the job fails.
            if (ComponentsList == null || ComponentsList.Count == 0)
            {
                if (ComponentPhysicalName != null)
                {
                    if (ComponentsList == null)
                    {
                        ComponentsList = new List<string>();
                    }
                    ComponentsList.Add(ComponentPhysicalName);
                }
                else
                {
                    string Message = "Could not run COMTRADE job because there are no configured components";
                    JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, Message, DAL);
                    Logger.Report(LogType.Error, 
									Message,
                                    SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
									"system");
                    throw new GeneralJobExecutionException(ExecutionContext, Message);
                }
            }

            // The template list was filled by either Configure overload; an empty list leaves
            // nothing to export.
            if (_Templates.Count <= 0) 
            {
                throw new InvalidOperationException("No templates configured for this job, Nothing to do");
            }

            // The prefix is needed both as the file name start and as the output sub-directory.
            if (string.IsNullOrEmpty(_FilePrefix))
            {
                string Message = "FilePrefix not defined for the COMTRADE export job.";
				Logger.Report(LogType.Error, 
									Message, 
                                SolsaVelLog.TagList(LogTag.Configuration, LogTag.FAULT), 
									"system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "Prefix", Message, DAL);
                throw new GeneralJobExecutionException(ExecutionContext, Message, null);
            }

            // Validation passed; OnExecute divides the progress left above 0.2 among the entries.
            Progress = 0.2;
        }

        /// <summary>
        /// Executes the job.
        /// </summary>
        protected override void OnExecute()
        {
            // Drives the export: validates the configuration, sets the per-entry progress step,
            // then builds arguments for each work list entry and exports it.
            Status = JobStatus.Working_Processing;

            CheckConfiguration();

            // Example: after CheckConfiguration, Progress is 0.2. With four entries and no
            // notification, each entry adds (1 - 0.2) / 4 = 0.2 and the last one reaches 1.0. With
            // notification, each adds 0.15 and the last reaches 0.8.
            double _numberOfFilesToGenerateProgressFactor = MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE;
            if (EventsAndTemplates.Count > 0)
            {
                if (_IsNotificationNeeded)
                {
                    _numberOfFilesToGenerateProgressFactor = (0.8 - Progress) / EventsAndTemplates.Count;
                }
                else
                {
                    _numberOfFilesToGenerateProgressFactor = (1 - Progress) / EventsAndTemplates.Count;
                }
                
            }

            #region Validate was not canceled
            // Cancellation ends the run by returning quietly, with no exception and no files for
            // the remaining entries. The same check repeats before each costly step here and in
            // ExecutingOneEvent.
            if (IsCanceled)
            {
                return;
            }
            #endregion

            int eventCount = 0;

            Status = JobStatus.DoingBackgroundWork;

            // An empty work list, for example EventsOnly with no events on any component, ends the
            // job with NoData set and a JobNoDataException.
            if (EventsAndTemplates.Count == 0)
            {
                string Message = "COMPTRADE file was not created";
                Logger.Report(LogType.Error, 
									Message,
                                    SolsaVelLog.TagList(LogTag.Configuration), 
									"system");
                this.NoData = true;
                throw new JobNoDataException(Message);
            }

            #region Validate was not canceled
            if (IsCanceled)
            {
                return;
            }
            #endregion

            foreach (EventsAndTemplate eventsAndTemplate in EventsAndTemplates)
            {
                // Progress is advanced before the entry is processed, so an entry that fails part
                // way has already been counted.
                Progress = Progress + _numberOfFilesToGenerateProgressFactor;
                eventCount++;

                #region Validate was not canceled
                if (IsCanceled)
                {
                    return;
                }

                #endregion

                ExecuteArgs args = new ExecuteArgs();
                args.EventTemplate = eventsAndTemplate.Template;
                args.ComponentsList = ComponentsList;
                args.Event = eventsAndTemplate.Event;

                // Fixed windows are exported without waiting. Implicit windows wait for node data
                // for ten minutes when event-triggered and two hours otherwise.
                if (_TimeFrame.TimeFrameType == TimeFrameDefinition.TimeFrameTypeEnum.Fixed)
                {
                    args.WaitUntillNodesHaveData = false;
                }
                else if (_TimeFrame.TimeFrameType == TimeFrameDefinition.TimeFrameTypeEnum.ImplicitByEvent)
                {
                    args.WaitUntillNodesHaveData = true;
                    args.TimeToWaitForDataOnNodes = TIME_TO_WAIT_FOR_DATA_ON_NODES_EVENT_TRIGGERED;
                }
                else // ImplicitByScheduledTime
                {
                    args.WaitUntillNodesHaveData = true;
                    args.TimeToWaitForDataOnNodes = TIME_TO_WAIT_FOR_DATA_ON_NODES_SCHEDULE_TRIGGERED;
                }

                // FilePath is set to the prefix, which ExecutingOneEvent combines with
                // DataRootDirectory to get the output sub-directory.
                args.FileName = GetFileName(_FilePrefix, _DataContext, eventsAndTemplate.Event);
                args.FilePath = _FilePrefix;

                // Exceptions thrown for one entry are not caught here, so they stop the loop and
                // later entries are not exported.
                ExecutingOneEvent(args);

            }

        }

        /// <summary>
        /// Exports one event-template pair. It widens the event window by the margins, computes a
        /// time vector, requests the filtered parameters from all components, merges the channels
        /// and writes the .CFG and .DAT pair. It throws JobNoDataException when no channel data
        /// comes back and returns early on cancellation.
        /// </summary>
        private void ExecutingOneEvent(ExecuteArgs Args)
        {
            #region Validate was not canceled
            if (IsCanceled)
            {
                return;
            }
            #endregion

            DateTime StartTime = Args.Event.StartTime;
            DateTime EndTime = Args.Event.EndTime;

            TimeSpan preMargin;
            // Example: an event from 10:00:00.000 to 10:00:00.200 with a 20 ms pre-margin and a
            // 100 ms post-margin gives the window 09:59:59.950 to 10:00:00.300, because the
            // pre-margin is raised to 50 ms.
            if (Args.EventTemplate.PreMargin < MINIMUM_MARGIN)
            {
                preMargin = MINIMUM_MARGIN;
            }
            else preMargin = Args.EventTemplate.PreMargin;

            TimeSpan postMargin;
            if (Args.EventTemplate.PostMargin < MINIMUM_MARGIN)
            {
                postMargin = MINIMUM_MARGIN;
            }
            else postMargin = Args.EventTemplate.PostMargin;


            StartTime = StartTime - preMargin;
            EndTime = EndTime + postMargin;

            
            // The point count depends on the widened window and the template's HighResolution
            // flag. The same count sizes the time vector below and the graph request.
            int samples = JobUtils.GetNumberOfPoints(StartTime, EndTime, Args.EventTemplate.HighResolution);


            if (Args.WaitUntillNodesHaveData)
            {
                #region Validate was not canceled
                if (IsCanceled)
                {
                    return;
                }

                #endregion

                // The wait logs and records component problems but does not throw, so the export
                // goes on with whatever data exists.
                WaitForDataInComponents(Args.TimeToWaitForDataOnNodes, Args.ComponentsList, StartTime, EndTime);
            }

            List<string> componentsList = Args.ComponentsList;


            Status = JobStatus.Working_PreExecution;

            #region Validate was not canceled
            if (IsCanceled)
            {
                return;
            }
            #endregion


            //create comtrade data
            COMTRADEBuilder.Data COMTRADEData = new COMTRADEBuilder.Data();
            // The merged output carries the site virtual name; the per-component graphs are folded
            // into it below.
            COMTRADEData.ComponentName = Site.VirtualName;

            
            COMTRADEData.Event = Args.Event;
            
            COMTRADEData.AnalogGraphs = new List<COMTRADEBuilder.AnalogGraphData>();
            COMTRADEData.IOGraphs = new List<COMTRADEBuilder.IOGraphData>();

            COMTRADEData.Frequency = new List<float>();

            long[] timeVector = new long[samples];
            // Example: a 100-tick window with 3 samples gives 33 ticks per sample and ticks 0, 33
            // and 66 from the start. The last slot is then overwritten below.
            long ticksPerSample = (EndTime.Ticks - StartTime.Ticks) / samples;
            long tick = StartTime.Ticks;

            int i;
            for (i = 0; i < samples; i++)
            {
                timeVector[i] = tick;
                tick += ticksPerSample;
            }
            // The last point is forced to the window end, so the vector ends exactly there even
            // when the division left a remainder; in the example above, 66 becomes 100.
            timeVector[samples - 1] = EndTime.Ticks;
            COMTRADEData.TimeVector = timeVector;

            List<string> requestedParameters = new List<string>();

            requestedParameters = Args.EventTemplate.Parameters;
            
            // Only waveform and digital IO parameters can go into COMTRADE, so every other
            // requested parameter is dropped from the list.
            requestedParameters.RemoveAll(p => !p.StartsWith("WAVE") && !p.StartsWith("IO_DIGITAL"));

            // A separate copy is filtered down to the wave parameters; it is used only to count
            // them for the fallback below.
            List<string> wavesParameters = new List<string>(requestedParameters);
            wavesParameters.RemoveAll(p => !p.StartsWith("WAVE"));
            
            
            // A template with nothing usable falls back to the full default set of 11 wave and 36
            // digital channels.
            if (requestedParameters.Count == 0)
            {
                requestedParameters = BuildComtradeDefaultParameters();
            }

            // wavesParameters was counted before the fallback above. When the template had no wave
            // parameters and the fallback did not run, the default waves are appended.
            else if (wavesParameters.Count == 0)
            {
                requestedParameters.AddRange(BuildComtradeDefaultWaveParameters());
            }

            //get the requested data from site
            FENROBEXRequest request = JobUtils.GetGraphsRequestFromNode(StartTime,
                                                                            EndTime,
                                                                            samples,
                                                                            requestedParameters,
                                                                            componentsList,
                                                                            this.ComponentPhysicalName,
                                                                            0,
                                                                            false);

            #region Validate was not canceled
            if (IsCanceled)
            {
                return;
            }
            #endregion


            //insert data into comtrade data
            FENROBEXResponse response = Site._RequestManager.HandleRequest(request);

            // There is one response item per component, and each is converted on its own. A
            // component that yields no analog graphs is recorded and skipped without stopping the
            // others.
            foreach (ResponseItem responseItem in response.ResponseItems)
            {
                #region Validate was not canceled
                if (IsCanceled)
                {
                    return;
                }
                #endregion

				// The cast yields null when ResponseData is not a GraphResponse.
				// GraphResponseToCOMTRADEData then throws ArgumentNullException, which ends this
				// export.
				GraphResponse graphResponse = responseItem.ResponseData as GraphResponse;
                COMTRADEBuilder.Data graphData = GraphResponseToCOMTRADEData(Args.Event, graphResponse);
                // Only AnalogGraphs is checked, so a component that returns digital IO graphs but
                // no waves counts as failed and its IO graphs are not merged.
                if (graphData.AnalogGraphs == null || graphData.AnalogGraphs.Count == 0)
                {

                    string Message = string.Format("Could not load data from node '{0}'. Continuing with other nodes.", responseItem.Component);
                    JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(this.JobName, this.JobDescription, this.JobInstanceID, responseItem.Component, Message, DAL);
					Logger.Report(LogType.Error, 
									Message,
                                    SolsaVelLog.TagList(LogTag.Configuration), 
									"system");

                    //No need to abort the entire job if a particular component cannot be reached. just continue to the next
                    HasError = true;
                }
                else
                {
                    //merge analog graphs
                    foreach (COMTRADEBuilder.AnalogGraphData analogGraph in graphData.AnalogGraphs)
                    {
                        #region Validate was not canceled
                        if (IsCanceled)
                        {
                            return;
                        }
                        #endregion

                        string ChannelPhase = null;
                        string ChannelUnits = null;

                        // Known waveform codes are renamed to the channel names and units used in
                        // the output. For example, WAVE_I1 becomes channel CURRENT_I1 with units
                        // A.
                        switch (analogGraph.ChannelName)
                        {
                            case "WAVE_V1":
                                ChannelPhase = "VOLTAGE_V1";
                                ChannelUnits = "V";
                                break;

                            case "WAVE_V2":
                                ChannelPhase = "VOLTAGE_V2";
                                ChannelUnits = "V";
                                break;

                            case "WAVE_V3":
                                ChannelPhase = "VOLTAGE_V3";
                                ChannelUnits = "V";
                                break;

                            case "WAVE_VN":
                                ChannelPhase = "VOLTAGE_VN";
                                ChannelUnits = "V";
                                break;

                            case "WAVE_V12":
                                ChannelPhase = "VOLTAGE_V12";
                                ChannelUnits = "V";
                                break;

                            case "WAVE_V23":
                                ChannelPhase = "VOLTAGE_V23";
                                ChannelUnits = "V";
                                break;

                            case "WAVE_V31":
                                ChannelPhase = "VOLTAGE_V31";
                                ChannelUnits = "V";
                                break;

                            case "WAVE_I1":
                                ChannelPhase = "CURRENT_I1";
                                ChannelUnits = "A";
                                break;

                            case "WAVE_I2":
                                ChannelPhase = "CURRENT_I2";
                                ChannelUnits = "A";
                                break;

                            case "WAVE_I3":
                                ChannelPhase = "CURRENT_I3";
                                ChannelUnits = "A";
                                break;

                            case "WAVE_IN":
                                ChannelPhase = "CURRENT_IN";
                                ChannelUnits = "A";
                                break;

                            case "WAVE_I12":
                                ChannelPhase = "CURRENT_I12";
                                ChannelUnits = "A";
                                break;

                            case "WAVE_I23":
                                ChannelPhase = "CURRENT_I23";
                                ChannelUnits = "A";
                                break;

                            case "WAVE_I31":
                                ChannelPhase = "CURRENT_I31";
                                ChannelUnits = "A";
                                break;

                            // An analog channel with no mapping is left out of the file with a
                            // warning instead of failing the export.
                            default:
                                string Message = "Parameter skipped, Does not appear in COMTRADE:" + analogGraph.ChannelName;
                                Logger.Report(LogType.Warning, 
												Message,
                                                SolsaVelLog.TagList(LogTag.Configuration), 
												"system");
                                continue;
                        }

                        // With more than one component, each channel name gets a prefix of four
                        // characters of the component name, starting at index 8, so channels from
                        // different components stay distinct. The component name must therefore
                        // have at least 12 characters.
                        if (componentsList.Count > 1)
                            ChannelPhase = responseItem.Component.Substring(8, 4) + " " + ChannelPhase;

                        analogGraph.ChannelName = ChannelPhase;

                        if (ChannelUnits != null)
                            analogGraph.ChannelUnits = ChannelUnits;

                        COMTRADEData.AnalogGraphs.Add(analogGraph);
                    }

                    //merge IO graphs
                    if (graphData.IOGraphs != null && graphData.IOGraphs.Count > 0)
                    {

                        foreach (COMTRADEBuilder.IOGraphData ioGraph in graphData.IOGraphs)
                        {
                            // IO channels get the same component prefix rule as analog channels;
                            // their names are otherwise kept as produced by
                            // GraphResponseToCOMTRADEData.
                            if (componentsList.Count > 1)
                                ioGraph.ChannelName = responseItem.Component.Substring(8, 4) + " " + ioGraph.ChannelName;
                            COMTRADEData.IOGraphs.Add(ioGraph);
                        }
                    }
                    
                    // Add Frequency
                    if (graphData.Frequency != null && graphData.Frequency.Count > 0)
                    {
                        // Frequency values from every component are appended in order, one per
                        // graph, as produced by GraphResponseToCOMTRADEData.
                        foreach (var value in graphData.Frequency)
                        {
                            var freq = (float)value;
                            COMTRADEData.Frequency.Add(freq);
                        }
                    }
                }
            }

            if (requestedParameters.Count == 0)
            {
                string Message = "No relevant parameters were requested for Comtrade";
                Logger.Report(LogType.Error, 
									Message,
                                    SolsaVelLog.TagList(LogTag.Configuration), 
									"system");
                this.NoRelevantParameters = true;
                throw new JobNoDataException(Message);

            }

            // Data from any single component is enough to go on. With no analog or IO channel at
            // all, the job ends with NoData.
            if (COMTRADEData.AnalogGraphs.Count == 0 && COMTRADEData.IOGraphs.Count == 0)
            {
                string Message = "No data in specified time interval";
                Logger.Report(LogType.Error, 
									Message,
                                    SolsaVelLog.TagList(LogTag.Configuration), 
									"system");
                this.NoData = true;
                throw new JobNoDataException(Message);
            }

            #region Validate was not canceled
            if (IsCanceled)
            {
                return;
            }
            #endregion

            //make sure that sub-dir exits
            string FilePath = Path.Combine(DataRootDirectory, Args.FilePath);

            // The sub-directory is created on demand. A failure here is recorded, sets HasError
            // and aborts the export.
            if (Directory.Exists(FilePath) == false)
            {
                try
                {
                    Directory.CreateDirectory(FilePath);
                }
				catch (Exception ex)
                {
                    string Message = "Could not create directory '" + FilePath + "'. COMTRADE job will not continue.";

					Logger.Report(LogType.Error, 
										Message, 
                                        SolsaVelLog.TagList(LogTag.Configuration), 
											ex, 
											"system");

					JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, Message + " " + ex.Message, this.DAL);


					HasError = true;
					throw new GeneralJobExecutionException(this.ExecutionContext, Message, ex);
                }
            }

            Status = JobStatus.Working_WritingFile;

            //Create COMTRADE memory stream
            MemoryStream configFileMemoryStream;
            MemoryStream dataFileMemoryStream; 

            // COMTRADEBuilder produces the configuration and data content in memory first, so
            // nothing is written to disk until the names are settled.
            COMTRADEBuilder.Build(COMTRADEData, out configFileMemoryStream, out dataFileMemoryStream);
            string fileName;

            //create file path
            fileName = Path.GetFileNameWithoutExtension(Args.FileName);
            // Any extension on the generated name is stripped; each file gets its own extension
            // below.
            string fileFullNamePath = Path.Combine(FilePath, fileName);

            //temporary file path in order to remove extra extension from file
            string tmpFileFullNamePath = fileFullNamePath + ".tmp";

            // handle exception case if file count is greater the 99999 or file name is too long
            int location_left;
            int location_right;
            
            // An empty .tmp file reserves the base name. While a .tmp file with that name exists,
            // the next numbered name is requested, and the text between its first pair of
            // parentheses is appended to the base name so the .CFG and .DAT names carry the same
            // number.
            try
            {
                // Prevent overwriting for existing files
                while (System.IO.File.Exists(tmpFileFullNamePath))
                {
                    tmpFileFullNamePath = FENROBEX.Server.Common.IO.File.GetNextFileFullName(tmpFileFullNamePath);
                    location_left = tmpFileFullNamePath.IndexOf("(");
                    location_right = tmpFileFullNamePath.IndexOf(")");
                    string replaceMeString = tmpFileFullNamePath.Substring(location_left + 1, location_right - location_left - 1);
                    
                    fileFullNamePath = fileFullNamePath + "(" + replaceMeString + ")";
                }

                // The placeholder is created and closed at once; it is deleted after both renames
                // succeed. Any failure in this block is recorded and raised as a plain Exception.
                FileStream tmpTestStream = new FileStream(tmpFileFullNamePath, FileMode.Create);
                tmpTestStream.Close();
                
            }
            catch
            {
                Logger.Report(LogType.Error, 
									"Fail to create the file",
                                    SolsaVelLog.TagList(LogTag.Configuration),
									"system");
                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, "Fail to create the file", this.DAL);
                this.HasError = true;

                throw new Exception("Fail to create the file");
            }

            // The length check uses the base name without extensions, so the final paths are a few
            // characters longer than the name checked here.
            if (fileFullNamePath.Length > 256)
            {
                Logger.Report(LogType.Error, 
									"Name is too long :  " + fileFullNamePath, 
                                    SolsaVelLog.TagList(LogTag.Configuration),
									"system");
                JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, "Name is too long :  " + fileFullNamePath, this.DAL);
                HasError = true;
                throw new GeneralJobExecutionException(ExecutionType.Scheduled, "Name is too long :  " + fileFullNamePath);
            }


            int counter = 1;

            // Retry names are always built from this saved base, so a second clash gives (2)
            // instead of (1)(1).
            string tmpFullName = fileFullNamePath;

            // The .CFG_ file is written with CreateNew so an existing file is never overwritten.
            // When the name is already taken the base name gets "(1)", "(2)" and so on until the
            // create succeeds. An access-denied error leaves the loop without a file, and the rename
            // further down then fails.
            while (true)
            {

                #region write data to CFG_ file
                // The flag tells a failure while opening the file apart from a failure while
                // writing to it.
                bool opened = false;
                try
                {
                    using (FileStream configFileStream = new FileStream(fileFullNamePath + ".CFG_", FileMode.CreateNew, FileAccess.Write))
                    {
                        opened = true;
                        byte[] configFileBytes = configFileMemoryStream.ToArray();
                        configFileStream.Write(configFileBytes, 0, configFileBytes.Length);
                        configFileStream.Close();
                    }
                }
                catch (IOException)
                {
                    // An IOException after the stream was opened came from writing, and one where
                    // no .CFG_ file exists did not come from a name clash; both are rethrown. Only
                    // a clash with an existing file moves on to the next number.
                    if (opened || !System.IO.File.Exists(fileFullNamePath + ".CFG_"))
                    {
                        throw;
                    }
                    fileFullNamePath = tmpFullName + "(" + counter + ")";
                    counter++;
                    continue;
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.Report(LogType.Error, 
										ex.Message,
                                            SolsaVelLog.TagList(LogTag.Configuration), ex, 
											"system");
                    this.HasError = true;
                }

                break;
                #endregion

            }


            #region Validate was not canceled
            if (IsCanceled)
            {
                return;
            }
            #endregion

            #region write data to DAT_ file
            // The .DAT_ file uses FileMode.Create and so replaces any existing file of that name.
            // Its base name is the one the .CFG_ loop settled on.
            using (FileStream dataFileStream = new FileStream(fileFullNamePath + ".DAT_", FileMode.Create, FileAccess.Write))
            {

                byte[] dataFileBytes = dataFileMemoryStream.ToArray();
                dataFileStream.Write(dataFileBytes, 0, dataFileBytes.Length);
                dataFileStream.Close();

                string cfgFileName = "";
                string datFileName = "";


                try
                {
                    if (!Directory.Exists(DataRootDirectory))
                    {
                        Directory.CreateDirectory(DataRootDirectory);
                    }
                    cfgFileName = fileFullNamePath + ".CFG";
                    
                    // The final name comes from GetNextFileFullName applied to the .CFG name. The
                    // rename records a write-file event for the job.
                    cfgFileName = FENROBEX.Server.Common.IO.File.GetNextFileFullName(cfgFileName);

                    // Until this rename, the content exists only under the .CFG_ name, so a file
                    // with the .CFG extension appears only after it is fully written.
                    System.IO.File.Move(fileFullNamePath + ".CFG_", cfgFileName);
                    JobUtils.AddJobEvent_WriteFile(this.JobName, this.JobDescription, this.JobInstanceID, cfgFileName, this.DAL);

                    string Message = "COMTRADE file '" + fileFullNamePath + ".CFG' was created successfully";
                    Logger.Report(LogType.Information, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
										"system");
                }
                catch (FileNotFoundException ex)
                {
                    string Message = "COMTRADE file was not created";
                    Logger.Report(LogType.Error, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
											ex, 
											"system");
                    // A missing source file during the rename is reported as no data. Any other
                    // rename failure below is recorded as an error event.
                    this.NoData = true;
                    throw new JobNoDataException(Message, ex);
                }
                catch (Exception ex)
                {
                    string Message = "COMTRADE file was created but it's extension could not be changed to 'CFG'";
                    
                    JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, Message + " " + ex.Message, this.DAL);

                    Logger.Report(LogType.Error, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
											ex, 
											"system");

                    HasError = true;

                    throw new GeneralJobExecutionException(ExecutionType.Scheduled, "COMTRADE file was created but it's extention could not be changed to 'CFG'", ex);
                }

                try
                {
                    if (!Directory.Exists(DataRootDirectory))
                    {
                        Directory.CreateDirectory(DataRootDirectory);
                    }
                    datFileName = fileFullNamePath + ".DAT";
                    // The .DAT name is resolved the same way as the .CFG name, independently of
                    // it.
                    datFileName = FENROBEX.Server.Common.IO.File.GetNextFileFullName(datFileName);
                    System.IO.File.Move(fileFullNamePath + ".DAT_", datFileName);
                    JobUtils.AddJobEvent_WriteFile(this.JobName, this.JobDescription, this.JobInstanceID, datFileName, this.DAL);

                    string Message = "COMTRADE file '" + fileFullNamePath + ".DAT' was created successfully";
					Logger.Report(LogType.Information, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
										"system");
                }
                catch (FileNotFoundException ex)
                {
                    string Message = "COMTRADE file was not created";
                    Logger.Report(LogType.Error, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
											ex, 
											"system");
                    NoData = true;
                    throw new JobNoDataException(Message, ex);
                }
                catch (JobInterruptedException)
                {
                    // JobInterruptedException passes through unchanged instead of being wrapped as
                    // a rename failure.
                    throw;
                }
                catch (Exception ex)
                {

                    string Message = "COMTRADE file was created but it's extention could not be changed to 'DAT'";
                    
                    JobUtils.AddJobErrorEvent(this.JobName, this.JobInstanceID, this.JobDescription, Message + " " + ex.Message, this.DAL);
                    
					
					Logger.Report(LogType.Error, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
											ex, 
											"system");
					HasError = true;
					
					throw new GeneralJobExecutionException(ExecutionType.Scheduled, "COMTRADE file was created but it's extention could not be changed to 'DAT'", ex);
                }

                #region remove temporary file
                // The .tmp placeholder is removed only after both renames succeeded; a failed
                // delete is ignored.
                try
                {
                    FileInfo tmpFile = new FileInfo(tmpFileFullNamePath);
                    tmpFile.Delete();
                }
                catch (Exception)
                {
                    //OK if could not delete
                }
                #endregion

                // Both renamed files are attached to the job notification set up from
                // GetNotificationInfo during configuration.
                this.AddAttachmentToNotification(cfgFileName, AttachmentType.COMTRADE);
                this.AddAttachmentToNotification(datFileName, AttachmentType.COMTRADE);

                #endregion
            }



        }
        
        /// <summary>
        /// Intelligently waits untill nodes have binary data. In case they're not done calculating this is not going 
        /// to return untill they are done calculating. In case that MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE is met,
        /// we will wait for a cetain period, untill the other nodes also calculate, and if timed out, it will stop 
        /// waiting and and return control to the caller.
        /// </summary>
        /// <param name="TimeToWaitForDataOnNodes"></param>
        /// <param name="ComponentsList"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        private void WaitForDataInComponents(TimeSpan TimeToWaitForDataOnNodes, List<string> ComponentsList, DateTime StartTime, DateTime EndTime)
        {
            // A checker is created for each export window and disposed once the reports below are
            // done.
            using (NodesDataChecker NodesDataChecker = new NodesDataChecker(StartTime, EndTime, ComponentsList, Site._Components))
            {

                // Receives the 0.9 share and the wait limit that OnExecute chose. After it
                // returns, the checker's three result collections are reported in turn.
                NodesDataChecker.WaitUntillNodesHaveBinaryData(MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE, TimeToWaitForDataOnNodes);

                #region Check unreachable components (which are not in the database, added the Desired components list

                // Each unreachable component is recorded as not available and logged as a warning.
                foreach (string ComponentName in NodesDataChecker.UnreachableComponents)
                {
                    string Message = "Component '" + ComponentName + "' is not reachable";
                    JobUtils.AddJobErrorEvent_ComponentNotAvailable(JobName, JobDescription, JobInstanceID, ComponentName, Message, DAL);
                    Logger.Report(LogType.Warning, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
										"system");
                }

                #endregion

                #region Check nodes with no data
                // Components with no binary data at all are recorded as missing data at zero
                // percent.
                foreach (string ComponentName in NodesDataChecker.ComponentsWithNoBinaryData)
                {
                    string Message = "Data missing in component '" + ComponentName + "'";
                    JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(
											JobName,
											JobDescription,
											JobInstanceID,
                                            ComponentName,
                                            0, // Applied zero percent data.
                                            Message,
											DAL);
                    Logger.Report(LogType.Warning, 
									Message,
                                    SolsaVelLog.TagList(LogTag.Configuration), 
									"system");
                }
                #endregion

                #region Check nodes with incomplete data
                {
                    // Having no component with data is only a warning here; the export fails later
                    // with NoData if no graphs come back.
                    if (NodesDataChecker.ComponentsWithBinaryData.Count == 0)
                    {
                        string Message = "Non of the components contain enough data. COMTRADE file will not be created.";
                        Logger.Report(LogType.Warning, 
										Message,
                                        SolsaVelLog.TagList(LogTag.Configuration), 
										"system");
                    }

                    foreach (var KeyValuePair in NodesDataChecker.ComponentsWithBinaryData)
                    {
                        // A component whose value is below 1 is recorded as partial with that
                        // value. A value of 1 counts as complete and is not reported.
                        if (KeyValuePair.Value < 1)
                        {
                            JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(
											    JobName,
											    JobDescription,
											    JobInstanceID,
                                                /* The component name */ KeyValuePair.Key,
                                                /* Applied data percent- do not skip 
                                                since all components contain something*/ KeyValuePair.Value,
                                                "Only part of the data exists. Creating COMTRADE for existing data",
											    DAL);
                        }
                    }

                }

                #endregion
            }
        }
		

        /// <summary>
        /// Return File names according with event categor
        /// </summary>
        /// <param name="filePrefix">file name</param>
        /// <param name="dataContext">event category</param>
        /// <param name="Event">the event</param>
        /// <returns>return file name</returns>
        private string GetFileName(string filePrefix, DataContextEnum dataContext, EventBase Event)
        {
            // Example: with prefix "P_", an EventsOnly event of code 12 starting at 14:05:09.250
            // and a component whose characters 8 to 11 are "ABCD", the name is
            // P_<yyyyMMdd>_14050925_Ev12_NABCD. FFFFFFF drops trailing zeros of the fraction, so
            // .250 becomes 25.
            StringBuilder fileName = new StringBuilder();
            fileName.Append(filePrefix);
            fileName.Append(Event.StartTime.ToString("yyyyMMdd_HHmmssFFFFFFF", CultureInfo.InvariantCulture));

            switch (dataContext)
            {

                case DataContextEnum.WholeTimePeriod:
                    // Whole-period exports have no single event code, so they get a fixed suffix
                    // instead.
                    fileName.Append("_Manual");

                    break;

                case DataContextEnum.EventsOnly:

                    // The event code is written as its integer value.
                    fileName.AppendFormat("_Ev{0}", (int)Event.Code);

                    if (!string.IsNullOrEmpty(Event.SourceComponentID))
                    {
						// The _N part appears only for events stamped with a source component,
						// which the scheduled EventsOnly path does.
						fileName.AppendFormat("_N{0}", Event.SourceComponentID.Substring(8, 4));
                    }

                    break;

                case DataContextEnum.EventBasedJob:

                    // Event-triggered names always use the job's own component, so
                    // ComponentPhysicalName must have at least 12 characters.
                    fileName.AppendFormat("_Ev{0}_N{1}", (int)Event.Code, this.ComponentPhysicalName.Substring(8, 4));

                    break;

                // Reached when _DataContext holds a value not handled above; it is recorded as a
                // configuration fault and the export is aborted.
                default:
                    string Message = "DataContext not initialized, Please check this jobs configuration.";
                    Logger.Report(LogType.Fatal, 
									Message, 
                                    SolsaVelLog.TagList(LogTag.Configuration), 
									"system");
                    JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "_DataContext", Message, DAL);
                    throw new GeneralJobExecutionException(this.ExecutionContext, Message, null);



            }

            return fileName.ToString();

        }

        /// <summary>
        /// 47 parameters: 11 waves, 24 digital inputs and 12 digital outputs. Used when a template
        /// asks for no wave or IO parameter.
        /// </summary>
        private List<string> BuildComtradeDefaultParameters()
        {
            return new List<string>()
                {
                    "WAVE_V1", "WAVE_V2", "WAVE_V3", "WAVE_VN",
                    "WAVE_V12", "WAVE_V23", "WAVE_V31", "WAVE_I1", 
                    "WAVE_I2", "WAVE_I3", "WAVE_IN", "IO_DIGITALINPUT_0",
                    "IO_DIGITALINPUT_1", "IO_DIGITALINPUT_2", "IO_DIGITALINPUT_3", "IO_DIGITALINPUT_4",
                    "IO_DIGITALINPUT_5", "IO_DIGITALINPUT_6", "IO_DIGITALINPUT_7", "IO_DIGITALINPUT_8",
                    "IO_DIGITALINPUT_9", "IO_DIGITALINPUT_10", "IO_DIGITALINPUT_11", "IO_DIGITALINPUT_12",
                    "IO_DIGITALINPUT_13", "IO_DIGITALINPUT_14", "IO_DIGITALINPUT_15", "IO_DIGITALINPUT_16",
                    "IO_DIGITALINPUT_17", "IO_DIGITALINPUT_18", "IO_DIGITALINPUT_19", "IO_DIGITALINPUT_20",
                    "IO_DIGITALINPUT_21", "IO_DIGITALINPUT_22", "IO_DIGITALINPUT_23",
                    "IO_DIGITALOUTPUT_0", "IO_DIGITALOUTPUT_1", "IO_DIGITALOUTPUT_2", "IO_DIGITALOUTPUT_3",
                    "IO_DIGITALOUTPUT_4", "IO_DIGITALOUTPUT_5", "IO_DIGITALOUTPUT_6", "IO_DIGITALOUTPUT_7",
                    "IO_DIGITALOUTPUT_8", "IO_DIGITALOUTPUT_9", "IO_DIGITALOUTPUT_10", "IO_DIGITALOUTPUT_11"
                };
        }
        /// <summary>
        /// The wave subset appended when a template lists IO parameters but no waves.
        /// </summary>
        private List<string> BuildComtradeDefaultWaveParameters()
        {
            return new List<string>()
                {
                    "WAVE_V1", "WAVE_V2", "WAVE_V3", "WAVE_VN",
                    "WAVE_V12", "WAVE_V23", "WAVE_V31", "WAVE_I1", 
                    "WAVE_I2", "WAVE_I3", "WAVE_IN"
                };
        }



        /// <summary>
        /// Converts a GraphResponse into comtrade data
        /// </summary>
        /// <param name="Event">The event</param>
        /// <param name="GraphData">Graph data from the node</param>
        /// <returns>a Comtrade data object</returns>
        static COMTRADEBuilder.Data GraphResponseToCOMTRADEData(EventBase Event, GraphResponse GraphData)
        {
            #region Validate args

            // Converts one component's graph response into a per-component Data object.
            // ExecutingOneEvent merges only its channels and frequencies, so the time vector set
            // here is not used in the final file.
            if (Event == null)
            {
                throw new ArgumentNullException("Event cant be null");
            }

            if (GraphData == null)
            {
                throw new ArgumentNullException("GraphData cant be null");
            }

            #endregion
            #region create COMTRADEBuilder.Data
            COMTRADEBuilder.Data Data = new COMTRADEBuilder.Data();
            Data.ComponentName = GraphData.NodeVirtualName;
            
            Data.Event = Event;
            
            #region Fill the COMTRADE data structure

            // The lists are created here only when there is at least one graph. With none, the
            // caller sees no analog graphs and reports the component as failed.
            if (GraphData.Graphs.Count > 0)
            {
                Data.Frequency = new List<float>();
                Data.AnalogGraphs = new List<COMTRADEBuilder.AnalogGraphData>();
                Data.IOGraphs = new List<COMTRADEBuilder.IOGraphData>();

                Data.TimeVector = GraphData.TimeVector.ToArray();
                

                // Every graph, IO or analog, adds its nominal frequency once, whatever its number
                // of attributes.
                GraphData.Graphs.ForEach(graph =>
                {
                    //Fill the related object
                    Data.Frequency.Add(graph.NominalValues.NominalFrequency);

                    // Digital IO graphs take their data vector from the "Max" attribute and their
                    // channel phase from the IOCode channel. NormalState is always false.
                    if (graph.PQSCADAParameterCode.StartsWith("IO_DIGITAL"))
                    {
                        //It's an IO graph
                        COMTRADEBuilder.IOGraphData ioGraphData = new COMTRADEBuilder.IOGraphData();
                        ioGraphData.ChannelName = graph.PQSCADAParameterCode;


                        // This cast requires the ParameterCode of an IO_DIGITAL graph to be an
                        // IOCode.
                        ioGraphData.ChannelPhase = ((IOCode) graph.ParameterCode).Channel.ToString();
                        
                        ioGraphData.NormalState = false;
                        
                        ioGraphData.DataVector = graph.GetGraphData<float>("Max").ToArray();

                        Data.IOGraphs.Add(ioGraphData);

                    }
                    else
                    {
                        //It's an analog graph
                        foreach (string graphAttribute in graph.GraphAttributes)
                        {
                            // Each graph attribute yields its own analog channel, all with the
                            // parameter code name. Phase and units are placeholders;
                            // ExecutingOneEvent later replaces the name and units of mapped
                            // waveforms, but not the phase.
                            COMTRADEBuilder.AnalogGraphData analogGraphData = new COMTRADEBuilder.AnalogGraphData();
                            analogGraphData.ChannelName = graph.ParameterCode.CodeName;
                            analogGraphData.ChannelPhase = "???";
                            analogGraphData.ChannelUnits = "???";
                            analogGraphData.ChannelMultiplier = 1.0f;
                            analogGraphData.DataVector = graph.GetGraphData<float>(graphAttribute).ToArray();

                            Data.AnalogGraphs.Add(analogGraphData);
                        }
                    }
                });
            }
            #endregion
            #endregion

            return Data;
        }
		
		#endregion
		
		#region EVENT TRIGGERED JOB INTERFACE
		
		/// <summary>
		/// Both interface pairs route to the base class Execute and Interrupt, so scheduled and
		/// event-triggered runs share one execution path once configured.
		/// </summary>
		void IEventTriggeredJob.Execute()
        {
            Execute();
        }

        void IEventTriggeredJob.Interrupt()
        {
            Interrupt();
        }
		
		#endregion
		
		#region SCHEDULED JOB INTERFACE
		
		void IScheduledJob.Execute()
        {
            Execute();
        }

        void IScheduledJob.Interrupt()
        {
            Interrupt();
        }
		
		#endregion

        #region internal classes

        /// <summary>
        /// Per-entry input that OnExecute assembles for ExecutingOneEvent. TimeToWaitForDataOnNodes
        /// is read only when WaitUntillNodesHaveData is true.
        /// </summary>
        class ExecuteArgs
        {
            public EventBase Event;
            public EventTemplate EventTemplate;
            public bool WaitUntillNodesHaveData;
            public TimeSpan TimeToWaitForDataOnNodes;
            public List<string> ComponentsList;
            public string FilePath;
            public string FileName;
        }

        #endregion

		#region EventsAndTemplate
		
		/// <summary>
		/// Pairs one event with the template that supplies its margins, parameters and resolution.
		/// Each pair yields one COMTRADE file pair.
		/// </summary>
		public class EventsAndTemplate
		{
			public EventTemplate Template;
			
			public EventBase Event;

			public EventsAndTemplate(EventBase Event, EventTemplate template)
			{
				this.Event = Event;
				this.Template = template;
			}
		}
		
		#endregion
	}
}
