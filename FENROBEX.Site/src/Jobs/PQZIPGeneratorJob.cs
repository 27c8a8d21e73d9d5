/*
 * Builds PQZIP files by pulling binary data from each configured component node in five-minute
 * chunks and appending it to one temporary ".PQZIP_" file per component, which is renamed to
 * ".PQZIP" once the last time period has been written. A job is configured either from an event
 * trigger or from a scheduler trigger. The event trigger gives one period around the event,
 * widened by the largest template margins. The scheduler trigger gives one period from the
 * computed time frame, padded by one minute on each side, and AddTimePeriod can append more.
 * OnExecute validates the configuration, then calls BuildFiles once per period, finalising files
 * only on the last period. Failures are logged, written as job error events through the DAL and
 * recorded in the shared HasError flag; only some of them throw and stop the job.
 */
#region usings
using System;
using System.Linq;
using FENROBEX.Logger;
using FENROBEX.DAL;
using System.Text;
using FENROBEX.Site.DAL;
using FENROBEX.Scheduler;
using System.IO;
using FENROBEX.SolsaVel;
using FENROBEX.DBFramework;
using System.Globalization;
using System.Collections.Generic;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.Exceptions;
#endregion

namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// The explicit interface members at the end forward Execute and Interrupt to the base class,
    /// so the same job object serves both the event-triggered and the scheduled paths.
    /// </summary>
    public class PQZIPGeneratorJob : SiteJob, IEventTriggeredJob, IScheduledJob
    {
        //#############################################################################################################
        #region members

        private const double
            MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE = 0.9; 

        /// <summary>
        /// Component paths from the job parameters; BuildFiles writes one output file per path, and
        /// CheckConfiguration throws if the list is null or empty.
        /// </summary>
        private List<String> _ComponentsList;

        /// <summary>
        /// True for event triggers and for scheduled runs with a non-relative time frame. It
        /// decides whether BuildFiles first waits for node data, and whether progress is spread up
        /// to 0.8 or up to 1.
        /// </summary>
        private bool _WaitUntillNodesHaveData;
        /// <summary>
        /// Ten minutes when configured from an event, two hours when configured from the scheduler.
        /// </summary>
        private TimeSpan _TimeToWaitForDataOnNodes;

        /// <summary>
        /// Floor for the event margins: a template margin replaces it only when it is larger.
        /// </summary>
        static readonly TimeSpan MINIMUM_MARGIN = TimeSpan.FromMilliseconds(50);
        /// <summary>
        /// Padding added before the start and after the end of a scheduled run, so a computed 10:00
        /// to 11:00 frame is fetched as 09:59 to 11:01.
        /// </summary>
        static readonly TimeSpan DEFAULT_MARGIN = TimeSpan.FromMinutes(1);
        static readonly TimeSpan TIME_TO_WAIT_FOR_DATA_ON_NODES_EVENT_TRIGGERED = TimeSpan.FromMinutes(10);
        static readonly TimeSpan TIME_TO_WAIT_FOR_DATA_ON_NODES_SCHEDULE_TRIGGERED = TimeSpan.FromHours(2);
        /// <summary>
        /// Length of each node request. A 09:59 to 11:01 period is fetched as 09:59 to 10:04, then
        /// from one tick after 10:04 to one tick after 10:09, and so on, with the last chunk
        /// clamped to 11:01.
        /// </summary>
        static readonly TimeSpan DATA_CHUNK_SIZE = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Processed in list order; only the last entry causes the temporary files to be renamed.
        /// </summary>
        List<TimePeriod> _TimePeriods;
        /// <summary>
        /// The prefix is used twice: as the subdirectory under DataRootDirectory (through
        /// BuildFilesArgs.FilePath) and as the start of the base file name.
        /// </summary>
        private String _FilePrefix;
        /// <summary>
        /// The base name from GetFileName; each component's file is "Dat" plus this name plus "_N"
        /// plus four characters of the component's physical name.
        /// </summary>
        private String _FileName;

       

        #endregion

        //#############################################################################################################
        #region contructor & destructors

        public PQZIPGeneratorJob()
        {
            // Created here so that Configure and AddTimePeriod can append to it before execution.
            _TimePeriods = new List<TimePeriod>();
        }

        public PQZIPGeneratorJob(String ComponentName, SolsaVelLog Logger) : base(ComponentName, Logger)
        {
            // Created here for the same reason as in the parameterless constructor.
            _TimePeriods = new List<TimePeriod>();
        }

        #endregion




        //#############################################################################################################
        #region public methods

        public override void CheckConfiguration()
        {
            // The DAL check comes first because every later error report passes DAL to JobUtils.
            if (DAL == null)
            {
                throw new InvalidOperationException("The DAL is null reference");
            }
            if (JobInstanceID == 0)
            {
                throw new ArgumentNullException("JobInstanceID was not initialized");
            }
            if (JobName == null)
            {
                throw new ArgumentNullException("JobName was not initialized");
            }

            // The Site check is wrapped so that a null Site is reported as a configuration error
            // and sets HasError without aborting, unlike the checks before and after it, which
            // throw.
            try
            {
                if (Site == null)
                {
                    throw new InvalidOperationException("The Site is null reference");
                }
            }
            catch (Exception e)
            {
                Logger.Report(LogType.Error, e.Message, SolsaVelLog.TagList(LogTag.System, LogTag.PQ_DATA_FILES), e, "system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "Prefix", e.Message, DAL);
                HasError = true;
            }


            // The prefix and file name checks report and then throw, so a misconfigured job stops
            // before any directory or file is touched.
            if (String.IsNullOrEmpty(_FilePrefix))
            {
                String msg = "FilePrefix not defined for the PQZIP export job.";
                Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.System, LogTag.PQ_DATA_FILES), "system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "Prefix", msg, DAL);
                throw new GeneralJobExecutionException(ExecutionContext, msg, null);
            }

            if (String.IsNullOrEmpty(_FileName))
            {
                String msg = "FileName not defined for the PQZIP export job. Use the Properties to pass the FileName.";
                Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.System, LogTag.PQ_DATA_FILES), "system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "FileName", msg, DAL);
                throw new GeneralJobExecutionException(ExecutionContext, msg, null);
            }

            // Both a null list and an empty list are rejected here, which lets BuildFiles divide
            // by the component count.
            if (_ComponentsList == null || _ComponentsList.Count == 0)
            {
                String msg = "No ComponentsList was defined for the PQZIP export job.";
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "Components", msg, DAL);

                Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(LogTag.System, LogTag.PQ_DATA_FILES), "system");
                throw new InvalidOperationException(msg);
            }
            // Raises progress from the 0.15 that either Configure overload leaves behind.
            Progress = 0.2;
        }


        /// <summary>
        /// Event-triggered setup: takes the logger, DAL and Site from the context's GlobalObjects
        /// by key, casting each entry's Target. It then builds a single time period and file name
        /// from the triggering event.
        /// </summary>
        public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext Context)
        {
            Status = JobStatus.Initializing;
            EventContext = Context;
            Logger = (SolsaVelLog)Context.GlobalObjects["Logger"].Target;
            DAL = (IDAL)Context.GlobalObjects["DAL"].Target;
            Site = (FENROBEXSite)Context.GlobalObjects["Site"].Target;

            JobName = Context.JobDetails.JobName;
            JobDescription = Context.JobDetails.Description;
            JobInstanceID = Context.JobInstanceID;
            // Must come after Site is assigned, because Site is passed to GetDataRootDirectory.
            DataRootDirectory = GetDataRootDirectory(Site, Context.JobDetails.JobParameters);
            Status = JobStatus.Working_Processing;
            
            // The triggering event supplies the period bounds and the start time used in the file
            // name, and its Code becomes the "_Ev" suffix.
            FENROBEX.Server.Common.Data.Event.EventBase eventOnly = RetrieveTriggeringEvent(Context.TriggeredEventInfo.EventID, Context.TriggeredEventInfo.SourceComponentName);
            BaseEvent = eventOnly;
            // The templates attached to the trigger decide how far the period extends before and
            // after the event.
            _TimePeriods.Add(CalculateTimePeriod(eventOnly, Context.TriggeredEventInfo.Templates));
            
            JobParametersBase parameters = Context.JobDetails.JobParameters;
            _ComponentsList = parameters.Components;
            Info = GetNotificationInfo(Context.JobDetails.JobParameters);
            _FilePrefix = parameters.Prefix;
            // The file name uses the event's own start time, not the margin-widened period start.
            _FileName = GetFileName(_FilePrefix, eventOnly.StartTime, eventOnly);

            // Event-triggered runs always wait for node data, for at most ten minutes.
            _WaitUntillNodesHaveData = true;
            _TimeToWaitForDataOnNodes = TIME_TO_WAIT_FOR_DATA_ON_NODES_EVENT_TRIGGERED;

            Progress = 0.15;
        }


        /// <summary>
        /// Scheduler-triggered setup. The period comes from TimeFrameDetails and the scheduled fire
        /// time. CalculateTimeFrame and GetStartEndTime throw before any period is added if either
        /// is missing.
        /// </summary>
        public void Configure(FENROBEX.Scheduler.JobExecutionContext context)
        {
            Status = JobStatus.Initializing;
            
            SchedulerContext = context;
            DAL = (IDAL)context.GlobalObjects["DAL"].Target;
            Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;
            
            Logger = (SolsaVelLog)context.GlobalObjects["Logger"].Target;
            JobName = context.JobDetail.Name;
            JobDescription = context.JobDetail.Description;
            JobInstanceID = context.JobInstanceID;
            DataRootDirectory = GetDataRootDirectory(Site, context.JobDetail.JobParameters);
            Status = JobStatus.Working_Processing;
            
            TimeFrameDefinition timeFrame = CalculateTimeFrame(context);

            DateTime startTime, endTime;
            GetStartEndTime(context, timeFrame, out startTime, out endTime);

            TimeSpan preMargin = DEFAULT_MARGIN;
            TimeSpan postMargin = DEFAULT_MARGIN;
            // Widens the effective frame by DEFAULT_MARGIN on both sides, for example 10:00 to
            // 11:00 becomes 09:59 to 11:01.
            _TimePeriods.Add(new TimePeriod(startTime.Add(-preMargin), endTime.Add(postMargin)));

            JobParametersBase parameters = context.JobDetail.JobParameters;
            _ComponentsList = parameters.Components;
            Info = GetNotificationInfo(context.JobDetail.JobParameters);
            _FilePrefix = parameters.Prefix;
            // No event is passed, so the name has no "_Ev" suffix and uses the unpadded start
            // time.
            _FileName = GetFileName(_FilePrefix, startTime, null);

            // Relative time frames skip waiting; absolute ones wait for up to two hours.
            _WaitUntillNodesHaveData = timeFrame.TimeFrameType == TimeFrameDefinition.TimeFrameTypeEnum.Relative ? false : true;
            _TimeToWaitForDataOnNodes = TIME_TO_WAIT_FOR_DATA_ON_NODES_SCHEDULE_TRIGGERED;

            Progress = 0.15;

        }


        /// <summary>
        /// Appends a further period after the configured one. All periods share the same base file
        /// name, and files are opened in append mode, so every period's data lands in the same
        /// temporary file per component.
        /// </summary>
        public void AddTimePeriod(DateTime StartTime, DateTime EndTime)
        {
            _TimePeriods.Add(new TimePeriod(StartTime, EndTime));
        }
        #endregion


        //#############################################################################################################
        #region protected methods

        protected override void OnExecute()
        {
            // Validation runs at the start of every execution, so a configuration exception aborts
            // before any file is opened.
            CheckConfiguration();
            for (int i = 0; i < _TimePeriods.Count; i++)
            {
                Status = JobStatus.Working_Processing;
                TimePeriod timePeriod = _TimePeriods[i];
                // Cancellation is checked between periods; returning here leaves any temporary
                // files without the final rename.
                if (IsCanceled)
                {
                    return;
                }

                BuildFilesArgs args = new BuildFilesArgs();
                args.TimePeriod = timePeriod;
                args.BaseFileName = _FileName;
                args.FilePath = _FilePrefix;
                args.ComponentsList = _ComponentsList;
                args.WaitUntillNodesHaveData = _WaitUntillNodesHaveData;
                args.TimeToWaitForDataOnNodes = _TimeToWaitForDataOnNodes;
                // Only the first period asks for the file header and default info record.
                // BuildFiles still resets the header flag to true for each component's first
                // chunk.
                args.IncludeFileHeader = i == 0;
                // Only the last period renames the temporary files and records them, so earlier
                // periods only append data.
                args.FinalizeFiles = i == _TimePeriods.Count - 1;
                args.IncludeDefaultInfoRecord = i == 0;
                BuildFiles(args);
            }
        }


        #endregion

        //#############################################################################################################        
        #region private methods

        private TimePeriod CalculateTimePeriod(EventBase Event, List<EventTemplate> eventTemplates)
        {
            TimeSpan preMargin = MINIMUM_MARGIN;
            TimeSpan postMargin = MINIMUM_MARGIN;
            foreach (EventTemplate template in eventTemplates)
            {
                if (template.PreMargin > preMargin)
                {
                    preMargin = template.PreMargin;
                }
                if (template.PostMargin > postMargin)
                {
                    postMargin = template.PostMargin;
                }
            }
            return new TimePeriod(Event.StartTime.Add(-preMargin), Event.EndTime.Add(postMargin));
        }

        /// <summary>
        /// Queries every component for events of each template, up to 5000 per request and
        /// ascending by time, and turns each event into a period using that template's margins.
        /// HasError is the job-wide flag and is not reset here, so once it is set every remaining
        /// component is skipped.
        /// </summary>
        private List<TimePeriod> CalculateTimePeriodsForEventsOnly(List<EventTemplate> Templates, List<String> ComponentsList, FENROBEXSite Site, DateTime StartTime, DateTime EndTime)
        {
            List<TimePeriod> PeriodList = new List<TimePeriod>();

            foreach (EventTemplate template in Templates)
            {
                EventRequest request = new EventRequest(Guid.Empty, template.Events, StartTime, EndTime, 5000, EventRequest.EventSortField.DateAndTime, EventRequest.SortDirection.Ascending);
                foreach (String path in ComponentsList)
                {
                    IPQSNode node = RetrieveTriggeringNode(path);
                    if (HasError)
                    {
                        continue;
                    }
                    List<EventBase> events = RetrieveNodeEventsList(node, request, path);
                    if (HasError)
                    {
                        continue;
                    }
                    if (events != null)
                    {
                        foreach (EventBase eventObject in events)
                        {
                            // Both margins are added as they are to the event start and end.
                            PeriodList.Add(new TimePeriod(eventObject.StartTime.Add(template.PreMargin), eventObject.EndTime.Add(template.PostMargin)));
                        }
                        continue;
                    }
                    // A null event list is reported as missing data with completeness 0.
                    String error = "No events exists for node" + path + "in relevant time span";
                    Logger.Report(LogType.Warning, error, SolsaVelLog.TagList(LogTag.System), "system");
                    JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, path, 0d, error, DAL);
                }
            }
            return PeriodList;
        }

        /// <summary>
        /// Returns null on any exception, after reporting it and setting HasError; callers look at
        /// HasError rather than at the null.
        /// </summary>
        private List<EventBase> RetrieveNodeEventsList(IPQSNode node, EventRequest EventRequest, String NodePhysicalName)
        {
            List<EventBase> Events;
            try
            {
                Events = node.GetEvents(EventRequest);
            }
            catch
            {
                String error = "Could not retrieve events from '" + NodePhysicalName + "'.";
                Logger.Report(LogType.Warning, error, SolsaVelLog.TagList(LogTag.System), "system");
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, NodePhysicalName, error, DAL);
                HasError = true;
                return null;
            }
            return Events;
        }

        /// <summary>
        /// Resolves template IDs through the DAL. A null list throws ArgumentNullException and an
        /// empty list throws InvalidOperationException. Unknown IDs are reported and skipped with
        /// HasError set, and the method throws only when none of the IDs resolve.
        /// </summary>
        private List<EventTemplate> CalculateTemplates(JobParametersBase JobParameters)
        {
            List<int> templatesIDs = JobParameters.Templates;
            if (templatesIDs == null)
            {
                String error = "Invalid syntax in Templates collection. The Templates collection should contain a list of TemplateID int values seperated by commas ','";
                Logger.Report(LogType.Information, error, SolsaVelLog.TagList(LogTag.System), "system");
                throw new ArgumentNullException(error);
            }
            if (templatesIDs.Count == 0)
            {
                const string ERROR = "No templates were specified in the Templates collection";
                Logger.Report(LogType.Error, ERROR, SolsaVelLog.TagList(LogTag.System), "system");
                throw new InvalidOperationException(ERROR);
            }
            List<EventTemplate> templates = new List<EventTemplate>(templatesIDs.Count);
            foreach (int templateID in templatesIDs)
            {
                EventTemplate template = DAL.EventsTemplates.GetTemplate(templateID);
                if (template != null)
                {
                    templates.Add(template);
                    continue;
                }
                String error = string.Format("Template {0} not found", templateID);
                Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), "system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "Templates", error, DAL);
                HasError = true;
            }
            if (templates.Count == 0)
            {
                const string ERROR = "None of the templates specified were found in the database";
                Logger.Report(LogType.Error, ERROR, SolsaVelLog.TagList(LogTag.System), "system");
                throw new InvalidOperationException(ERROR);
            }
            return templates;
        }

        /// <summary>
        /// An empty DataContext is reported and falls back to WholeTimePeriod instead of throwing.
        /// Any other value must match an enum member name exactly, because Enum.IsDefined with a
        /// string is case-sensitive.
        /// </summary>
        private DataContextEnum ExtractDataContext(FENROBEX.Scheduler.JobExecutionContext context)
        {
            string dataContext = context.JobDetail.JobParameters.DataContext;
            if (string.IsNullOrEmpty(dataContext))
            {
                const string ERROR = "DataContext not defined. DataContext can have to following values: WholeTimePeriod / EventsOnly";
                Logger.Report(LogType.Error, ERROR, SolsaVelLog.TagList(LogTag.System), "system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "DataContext", ERROR, DAL);
                return DataContextEnum.WholeTimePeriod;
            }
            if (!Enum.IsDefined(typeof(DataContextEnum), dataContext))
            {
                String error = string.Format("DataContext '{0}' not supported", dataContext);
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "DataContext", error, DAL);
                Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), "system");
                throw new InvalidOperationException(error);
            }

            return (DataContextEnum)Enum.Parse(typeof(DataContextEnum), dataContext);
        }

        /// <summary>
        /// Throws after reporting when TimeFrameDetails is missing, which stops scheduled
        /// configuration early.
        /// </summary>
        private TimeFrameDefinition CalculateTimeFrame(FENROBEX.Scheduler.JobExecutionContext context)
        {
            TimeFrameDefinition timeFrame = context.JobDetail.JobParameters.TimeFrameDetails;
            if (timeFrame == null)
            {
                const string ERROR = "TimeFrameDetails not defined.";
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "TimeFrameDetails", ERROR, DAL);
                Logger.Report(LogType.Error, ERROR, SolsaVelLog.TagList(LogTag.System), "system");
                throw new InvalidOperationException(ERROR);
            }
            return timeFrame;
        }

        /// <summary>
        /// The fire time is required; the effective start and end come from
        /// JobUtils.CalculateEffectiveTimeSpan applied to the time frame and that time.
        /// </summary>
        private void GetStartEndTime(FENROBEX.Scheduler.JobExecutionContext context, TimeFrameDefinition TimeFrame, out DateTime StartTime, out DateTime EndTime)
        {
            if (context.ScheduledFireTimeUtc == null)
            {
                const string ERROR = "Could not run PQZIP job because the 'ScheduledFireTimeUtc' is unknown";
                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, ERROR, DAL);
                Logger.Report(LogType.Error, ERROR, SolsaVelLog.TagList(LogTag.System), "system");
                throw new GeneralJobExecutionException(ExecutionContext, ERROR);
            }
            JobUtils.CalculateEffectiveTimeSpan(TimeFrame, context.ScheduledFireTimeUtc.Value, out StartTime, out EndTime);
        }

        //################################################################################################################

        private class BuildFilesArgs
        {
            /// <summary>
            /// Per-period settings that OnExecute bundles for one BuildFiles call.
            /// </summary>
            public TimePeriod TimePeriod;
            public String BaseFileName;
            /// <summary>
            /// Holds the prefix, which BuildFilePath combines with DataRootDirectory to get the
            /// output directory.
            /// </summary>
            public String FilePath;
            public List<String> ComponentsList;
            public bool WaitUntillNodesHaveData;
            public TimeSpan TimeToWaitForDataOnNodes;
            /// <summary>
            /// Set only for the last period; it controls the rename from ".PQZIP_" to ".PQZIP" and
            /// the write-file job event.
            /// </summary>
            public bool FinalizeFiles;
            public bool IncludeFileHeader;
            public bool IncludeDefaultInfoRecord;
        }

        /// <summary>
        /// For each component: optionally waits for node data, then opens the temporary file in
        /// append mode and walks the period chunk by chunk, writing non-empty responses. When a
        /// chunk is empty it jumps to the next time the node reports data, and it finishes by
        /// renaming the file and attaching it to the notification. Cancellation is checked per
        /// component and per chunk.
        /// </summary>
        private void BuildFiles(BuildFilesArgs Args)
        {
            List<String> componentsList = Args.ComponentsList;
            bool includeDefaultInfoRecord = Args.IncludeDefaultInfoRecord;

            if (Args.WaitUntillNodesHaveData)
            {
                // Waiting only reports unreachable and incomplete components; every configured
                // component is still processed below.
                WaitForDataInComponents(Args.TimeToWaitForDataOnNodes, Args.TimePeriod, Args.ComponentsList);
            }

            // Throws GeneralJobExecutionException if the directory cannot be created, which ends
            // this call for all components.
            string filePath = BuildFilePath(DataRootDirectory, Args.FilePath);

            double barProgress;
            // Works out the progress step per component. With Progress at 0.2 and four components,
            // 0.6 / 4 = 0.15, and the division below by the same count gives 0.0375 per component.
            if (_WaitUntillNodesHaveData)
            {
                barProgress = (0.8 - Progress) / _ComponentsList.Count;
            }
            else
            {
                barProgress = (1 - Progress) / _ComponentsList.Count;
            }
            if (componentsList.Count > 0)
            {
                barProgress /= componentsList.Count;
            }

            foreach (String path in componentsList)
            {
                if (IsCanceled)
                {
                    return;
                }
                String physicalName = GetPhysicalNameFromPath(path);
                Args.IncludeFileHeader = true;
                Args.IncludeDefaultInfoRecord = includeDefaultInfoRecord;
                // Takes four characters starting at index 8. A physical name shorter than 12
                // characters throws ArgumentOutOfRangeException, which this method does not catch.
                String deviceNumber = physicalName.Substring(8, 4);
                String fileName = String.Format("Dat{0}_N{1}", Args.BaseFileName, deviceNumber);
                // The trailing underscore marks the file as unfinished until the final period
                // renames it.
                String tempFileName = Path.Combine(filePath, fileName + ".PQZIP_");
                // Names longer than 260 characters are reported and the component is skipped
                // without opening a file.
                if (tempFileName.Length > 260)
                {
                    Logger.Report(LogType.Error, "Name is too long :  " + tempFileName, SolsaVelLog.TagList(LogTag.System), "system");
                    JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, "Name is too long :  " + tempFileName, DAL);
                    HasError = true;
                }
                else
                {
                    try
                    {
                        // Append creates the file if it is missing and otherwise writes at its
                        // end, which is how successive periods accumulate in one file.
                        using (FileStream fs = new FileStream(tempFileName, FileMode.Append, FileAccess.Write))
                        {
                            Status = JobStatus.Working_Processing;
                            IPQSNode node = RetrieveTriggeringNode(path);
                            DateTime ChunkStartTime = Args.TimePeriod.StartTime;
                            DateTime ChunkEndTime = CalculateChunkEndTime(ChunkStartTime, Args.TimePeriod.EndTime);
                            bool FatalErrorOccured = false;
                            bool skipComponent = false;

                            // The loop ends on a fatal fetch or write error, when a written chunk
                            // reaches the period end, or when the node reports no further data.
                            while (!FatalErrorOccured)
                            {
                                if (IsCanceled)
                                {
                                    return;
                                }
                                String message = "Fetching binary data from '" + physicalName + "' : " + ChunkStartTime.ToString(CultureInfo.InvariantCulture) + " to " + ChunkEndTime.ToString(CultureInfo.InvariantCulture);
                                Logger.Report(LogType.FULL, message, SolsaVelLog.TagList(LogTag.System), "system");
                                // On a fetch exception the response is null and FatalErrorOccured
                                // is true, so the check below must come before response is used.
                                PQZIPDataResponse response = GetPQZIPDataFromNodes(ChunkStartTime, ChunkEndTime, Args.IncludeFileHeader, Args.IncludeDefaultInfoRecord, physicalName, node, out FatalErrorOccured);
                                if (FatalErrorOccured)
                                {
                                    skipComponent = true;
                                    break;
                                }
                                // An empty chunk makes the loop ask the node where data resumes,
                                // from the chunk start up to the period end, instead of stepping
                                // blindly through every five minutes.
                                if (response.PQZIPData.Length == 0)
                                {
                                    DateTime? nextBinaryDataTime;
                                    DateTime? nextEventTime;
                                    DateTime? nextEventBasedDataTime;
                                    bool errorGettingNextData;
                                    GetNextAvailableTimeInNode(node, ChunkStartTime, Args.TimePeriod.EndTime, out nextBinaryDataTime, out nextEventTime, out nextEventBasedDataTime, out errorGettingNextData);
                                    // All three lookups returned nothing, so the rest of the
                                    // period holds no data for this component.
                                    if (!nextBinaryDataTime.HasValue && !nextEventTime.HasValue && !nextEventBasedDataTime.HasValue)
                                    {
                                        message = "No more data is available.";
                                        Logger.Report(LogType.FULL, message, SolsaVelLog.TagList(LogTag.System), "system");
                                        break;
                                    }
                                    // When the lookup failed or returned an unusable time, the
                                    // loop advances by exactly one chunk without writing anything.
                                    if (errorGettingNextData)
                                    {
                                        // Don't flush data and move forward to the next chunk.
                                        if (ChunkEndTime >= Args.TimePeriod.EndTime)
                                        {
                                            break;
                                        }
                                        ChunkStartTime = ChunkEndTime.AddTicks(1);
                                        ChunkEndTime   = ChunkStartTime.Add(DATA_CHUNK_SIZE);
                                        if (ChunkEndTime > Args.TimePeriod.EndTime)
                                        {
                                            ChunkEndTime = Args.TimePeriod.EndTime;
                                        }
                                        message = "Data not available. Error getting next available data. Moving to next chunk.";
                                        Logger.Report(LogType.Warning, message, SolsaVelLog.TagList(LogTag.System), "system");
                                    }
                                    else
                                    {
                                        // Picks the earliest of the three reported times, with
                                        // DateTime.MinValue meaning none chosen yet. For example,
                                        // binary data at 10:20, an event at 10:12 and no
                                        // event-based data give 10:12.
                                        DateTime nextTime = DateTime.MinValue;
                                        if (nextBinaryDataTime.HasValue)
                                        {
                                            nextTime = nextBinaryDataTime.Value;
                                        }
                                        if (nextEventTime.HasValue)
                                        {
                                            if (nextEventTime.Value < nextTime || nextTime == DateTime.MinValue)
                                            {
                                                nextTime = nextEventTime.Value;
                                            }
                                        }
                                        if (nextEventBasedDataTime.HasValue)
                                        {
                                            if (nextEventBasedDataTime.Value < nextTime || nextTime == DateTime.MinValue)
                                            {
                                                nextTime = nextEventBasedDataTime.Value;
                                            }
                                        }
                                        // GetNextAvailableTimeInNode flags a time equal to the
                                        // current start as an error, so this branch never
                                        // re-requests the same chunk start.
                                        ChunkStartTime = nextTime;
                                        ChunkEndTime = CalculateChunkEndTime(ChunkStartTime, Args.TimePeriod.EndTime);
                                        message = "Data not available. Skipping to " + ChunkStartTime.ToString(CultureInfo.InvariantCulture);
                                        Logger.Report(LogType.FULL, message, SolsaVelLog.TagList(LogTag.System), "system");
                                    }
                                }
                                else
                                {
                                    // A write failure sets FatalErrorOccured, which ends the loop
                                    // at its next test.
                                    FlushDataToFile(fs, response.PQZIPData, out FatalErrorOccured);
                                    if (ChunkEndTime >= Args.TimePeriod.EndTime)
                                    {
                                        // Reached the end time.
                                        break;
                                    }
                                    // Move to the next chunk
                                    ChunkStartTime = ChunkEndTime.AddTicks(1);
                                    // The next chunk starts one tick after the previous end, so
                                    // chunk boundaries are not requested twice.
                                    ChunkEndTime = CalculateChunkEndTime(ChunkStartTime, Args.TimePeriod.EndTime);
                                    // After the first written chunk, later requests for this
                                    // component omit the header and default info record, so each
                                    // appended piece is only data.
                                    Args.IncludeFileHeader = false;
                                    Args.IncludeDefaultInfoRecord = false;
                                }
                            }
                            // A fetch error leaves the using block, which disposes the stream, and
                            // moves to the next component without renaming or attaching the file.
                            if (skipComponent)
                            {
                                continue;
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Logger.Report(LogType.Error, ex.Message, SolsaVelLog.TagList(LogTag.System), ex, "system");
                        HasError = true;
                    }
                    if (IsCanceled)
                    {
                        return;
                    }

                    string fullFileName = "";
                    // Non-final periods skip the rename, so fullFileName keeps its initial value.
                    if (Args.FinalizeFiles)
                    {
                        try
                        {
                            fullFileName = System.IO.Path.Combine(filePath, fileName + ".PQZIP");
                            fullFileName = FENROBEX.Server.Common.IO.File.GetNextFileFullName(fullFileName);
                            if (!Directory.Exists(DataRootDirectory))
                            {
                                // Ensures the root directory exists before the move.
                                Directory.CreateDirectory(DataRootDirectory);
                            }
                            // A missing temporary file raises FileNotFoundException, which the
                            // first handler catches because it is more specific than Exception.
                            File.Move(tempFileName, fullFileName);
                            JobUtils.AddJobEvent_WriteFile(JobName, JobDescription, JobInstanceID, fullFileName, DAL);
                            String message = "PQZIP file '" + fullFileName + "' was created successfully";
                            Logger.Report(LogType.Information, message, SolsaVelLog.TagList(LogTag.System), "system");
                        }
                        catch (FileNotFoundException ex)
                        {
                            String error = "PQZIP file was not created";
                            Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), ex, "system");
                            HasError = true;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            String error = "PQZIP file was created but it's extention could not be changed to 'pqd'";
                            JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, error + " " + ex.Message, DAL);
                            Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), ex, "system");
                            HasError = true;
                            continue;
                        }
                    }

                    string notificationErrorMessage = "PQZIP file was not created";
                    // If the output directory no longer exists, the job is marked as having no
                    // data and the exception ends BuildFiles for all remaining components.
                    if (!Directory.Exists(filePath))
                    {
                        NoData = true;
                        throw new JobNoDataException(notificationErrorMessage);
                    }

                    AddAttachmentToNotification(fullFileName, AttachmentType.PQZIP);
                    // Advances progress only for components that reach this point; skipped
                    // components add nothing.
                    Progress += barProgress;
                }
            }
        }
        //################################################################################################################
 

        private void GetNextAvailableTimeInNode(IPQSNode node, DateTime ChunkStartTime, DateTime EndTime, out DateTime? NextAvailableBinaryDataStartTime, out DateTime? NextAvailableEventStartTime, out DateTime? NextAvailableEventBasedDataStartTime, out bool ErrorGettingNextAvailableData)
        {
            NextAvailableBinaryDataStartTime = null;
            NextAvailableEventStartTime = null;
            NextAvailableEventBasedDataStartTime = null;
            ErrorGettingNextAvailableData = false;
            Dictionary<String, Object> parameters = new Dictionary<string, object>();
            parameters.Add("StartTime", ChunkStartTime);
            parameters.Add("EndTime", EndTime);
            try
            {
                NextAvailableBinaryDataStartTime = (DateTime?)node.RequestOperation(OperationRequestType.DAL_GetFirstAvailableBinaryDataStartTime, parameters);
                NextAvailableEventStartTime = (DateTime?)node.RequestOperation(OperationRequestType.DAL_GetFirstAvailableEventStartTime, parameters);
                NextAvailableEventBasedDataStartTime = (DateTime?)node.RequestOperation(OperationRequestType.DAL_GetFirstAvailableEventBasedDataStartTime, parameters);

                // A DateTime.MinValue reply is treated as a failed lookup, not as a real time.
                if (NextAvailableBinaryDataStartTime != null && NextAvailableBinaryDataStartTime == DateTime.MinValue)
                {
                    ErrorGettingNextAvailableData = true;
                }
                if (NextAvailableEventStartTime != null && NextAvailableEventStartTime == DateTime.MinValue)
                {
                    ErrorGettingNextAvailableData = true;
                }
                if (NextAvailableEventBasedDataStartTime != null && NextAvailableEventBasedDataStartTime == DateTime.MinValue)
                {
                    ErrorGettingNextAvailableData = true;
                }
                // A reply equal to the chunk start that just came back empty would make BuildFiles
                // request the same chunk again, so it is flagged and the caller steps forward one
                // chunk instead.
                if (NextAvailableBinaryDataStartTime != null && NextAvailableBinaryDataStartTime == ChunkStartTime)
                {
                    ErrorGettingNextAvailableData = true;
                }
                if (NextAvailableEventStartTime != null && NextAvailableEventStartTime == ChunkStartTime)
                {
                    ErrorGettingNextAvailableData = true;
                }
                if (NextAvailableEventBasedDataStartTime != null && NextAvailableEventBasedDataStartTime == ChunkStartTime)
                {
                    ErrorGettingNextAvailableData = true;
                }
            }
            catch (Exception ex)
            {
                String error = "Data not available. Error getting next available data. Moving to next chunk.";
                Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), ex, "system");
                ErrorGettingNextAvailableData = true;
                HasError = true;
                return;
            }
        }

        /// <summary>
        /// Writes the whole buffer and flushes after each chunk. Failures are reported through the
        /// out flag rather than thrown, so BuildFiles can stop the component loop itself.
        /// </summary>
        private void FlushDataToFile(FileStream fs, byte[] data, out bool FatalErrorOccured)
        {
            try
            {
                fs.Write(data, 0, data.Length);
                fs.Flush();
            }
            catch (Exception ex)
            {
                String error = "Could not write data to disk.";
                Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), ex, "system");
                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, error + " " + ex.Message, DAL);
                HasError = true;
                FatalErrorOccured = true;
                return;
            }
            FatalErrorOccured = false;
        }

        /// <summary>
        /// Builds the export request for one chunk. When the header is requested, DataTimeOption is
        /// UpdateHeader; otherwise it is ChangeNothing. On an exception it returns null with Error
        /// set; a reply of another type also yields null through the as cast, but with Error still
        /// false.
        /// </summary>
        private PQZIPDataResponse GetPQZIPDataFromNodes(DateTime ChunkStartTime, DateTime ChunkEndTime, bool IncludeFileHeader, bool IncludeDefaultInfoRecord, String PhysicalName, IPQSNode node, out bool Error)
        {
            Error = false;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("StartTime", ChunkStartTime);
            parameters.Add("EndTime", ChunkEndTime);
            parameters.Add("IncludeFileHeader", IncludeFileHeader);
            parameters.Add("IncludeDefaultInfoRecord", IncludeDefaultInfoRecord);
            if (IncludeFileHeader)
            {
                parameters.Add("DataTimeOption", Server.Common.Node.PQZIPExporter.DataTimeOption.UpdateHeader);
            }
            else
            {
                parameters.Add("DataTimeOption", Server.Common.Node.PQZIPExporter.DataTimeOption.ChangeNothing);
            }

            PQZIPDataResponse data = null;
            try
            {
                data = node.RequestOperation(OperationRequestType.PQZIPExporter_Export, parameters) as PQZIPDataResponse;
            }
            catch (Exception ex)
            {
                String error = "Could not retrieve data from " + PhysicalName;
                Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), ex, "system");
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, PhysicalName, error, DAL);
                HasError = true;
                Error = true;
            }
            return data;
        }



        /// <summary>
        /// Adds DATA_CHUNK_SIZE and clamps the result to the period end. For example, a start of
        /// 10:58 with an end of 11:01 gives 11:01 rather than 11:03.
        /// </summary>
        private DateTime CalculateChunkEndTime(DateTime ChunkStartTime, DateTime EndTime)
        {
            DateTime ChunkEndTime = ChunkStartTime.Add(DATA_CHUNK_SIZE);
            if (ChunkEndTime > EndTime)
            {
                ChunkEndTime = EndTime;
            }
            return ChunkEndTime;
        }

        /// <summary>
        /// Combines the root directory and the prefix and creates the directory if needed. If the
        /// prefix is an absolute path, Path.Combine returns it unchanged and the root is ignored. A
        /// creation failure throws GeneralJobExecutionException.
        /// </summary>
        private string BuildFilePath(string directory, string path)
        {
            string filePath = Path.Combine(directory, path);
            /// Try to create the directory. ///
            if (!Directory.Exists(filePath))
            {
                try
                {
                    Directory.CreateDirectory(filePath);
                }
                catch (Exception ex)
                {
                    String error = "Could not create directory '" + filePath + "'. PQZIP job will not continue.";
                    Logger.Report(LogType.Error, error, SolsaVelLog.TagList(LogTag.System), ex, "system");
                    JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, error + " " + ex.Message, DAL);
                    HasError = true;
                    throw new GeneralJobExecutionException(ExecutionContext, error, ex);
                }
            }
            return filePath;
        }

        /// <summary>
        /// Blocks in NodesDataChecker until the components hold at least 0.9 of the period's binary
        /// data or the timeout passes. It then reports unreachable components, components with no
        /// data and components with partial data. The checker is disposed when the using block
        /// ends.
        /// </summary>
        private void WaitForDataInComponents(TimeSpan TimeToWaitForDataOnNodes, TimePeriod timePeriod, List<string> ComponentsList)
        {
            List<String> CompletedComponentsList;
            using (NodesDataChecker nodesDataChecker = new NodesDataChecker(timePeriod.StartTime, timePeriod.EndTime, ComponentsList, Site._Components))
            {
                nodesDataChecker.WaitUntillNodesHaveBinaryData(MINIMUM_PERCENT_OF_NODE_DATA_TO_CONTINUE, TimeToWaitForDataOnNodes);
                foreach (String path in nodesDataChecker.UnreachableComponents)
                {
                    string error = String.Format("Component '{0}' is not reachable", path);
                    JobUtils.AddJobErrorEvent_ComponentNotAvailable(JobName, JobDescription, JobInstanceID, path, error, DAL);
                    Logger.Report(LogType.Warning, error, SolsaVelLog.TagList(LogTag.System), "system");
                }
                foreach (String path in nodesDataChecker.ComponentsWithNoBinaryData)
                {
                    string error = String.Format("Data missing in component '{0}'", path);
                    JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, path, 0d, error, DAL);
                    Logger.Report(LogType.Warning, error, SolsaVelLog.TagList(LogTag.System), "system");
                }
                // Only a warning is logged; BuildFiles still tries every component afterwards.
                if (nodesDataChecker.ComponentsWithBinaryData.Count == 0)
                {
                    String error = "None of the components contain enough data. PQZIP file will not be created.";
                    Logger.Report(LogType.Warning, error, SolsaVelLog.TagList(LogTag.System), "system");
                }
                foreach (KeyValuePair<String, double> kvp in nodesDataChecker.ComponentsWithBinaryData)
                {
                    // Values below 1 are treated as the fraction of data present and are passed
                    // along with the missing-data event.
                    if (kvp.Value < 1)
                    {
                        JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, kvp.Key, kvp.Value, "Only part of the data exists. Creating PQZIP for existing data", DAL);
                    }
                }
                CompletedComponentsList = new List<String>();
                foreach (KeyValuePair<String, double> kvp in nodesDataChecker.ComponentsWithBinaryData)
                {
                    if (kvp.Value > 0)
                    {
                        CompletedComponentsList.Add(kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Produces the prefix, an underscore and the start time formatted as "yyyyMMdd_HHmmss"
        /// followed by up to seven fraction digits. FFFFFFF drops trailing zeros, so a whole-second
        /// time gets no fraction digits and a time with .25 seconds gets "25". An event adds "_Ev"
        /// and its Code as an integer.
        /// </summary>
        private string GetFileName(string FilePrefix, DateTime StartTime, EventBase Event)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(FilePrefix);
            sb.Append("_");
            sb.Append(StartTime.ToString("yyyyMMdd_HHmmssFFFFFFF", CultureInfo.InvariantCulture));

            if (Event != null)
            {
                sb.AppendFormat("_Ev" + (int)Event.Code);
            }
            return sb.ToString();
        }
        #endregion


        //#############################################################################################################
        #region interface methods

        void IEventTriggeredJob.Execute()
        {
            base.Execute();
        }

        void IEventTriggeredJob.Interrupt()
        {
            base.Interrupt();
        }

        void IScheduledJob.Execute()
        {
            base.Execute();
        }

        void IScheduledJob.Interrupt()
        {
            base.Interrupt();
        }
        #endregion

    }
}
