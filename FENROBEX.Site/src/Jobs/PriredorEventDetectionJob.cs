/*
 * Runs a report job that can be started either by the scheduler or by an event trigger. Each
 * Configure overload pulls the DAL, site and logger from the context's global objects, reads the
 * report parameters, and computes the report window from the time frame and a fire time. OnExecute
 * can first wait for components to hold data and records any that are unreachable or incomplete.
 * It then builds the report by passing requests and responses back and forth with
 * PriredorDataProccessor until no request is left, and on success records a write-file event and
 * attaches the report to the notification. One of the Configure overloads must run before
 * execution, because only they fill in the parameters and the window.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Logger;
using Tag = FENROBEX.Logger.LogTag;
using FENROBEX.DAL;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Site;


using FENROBEX.Server.Common.Data.EventTemplates;
using System.Xml.Serialization;
using FENROBEX.Server.Common.SolsaVel;
namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Both job interfaces are implemented explicitly at the end of the class, and both forward to
    /// the same base Execute and Interrupt.
    /// </summary>
    public class PriredorEventDetectionJob : SiteJob, IEventTriggeredJob, FENROBEX.Scheduler.IScheduledJob
    {
        #region Constants

        /// <summary>
        /// The checker uses these two-hour limits as the longest wait for binary data and then for
        /// summary data, so one run can block for about four hours.
        /// </summary>
        private readonly TimeSpan TIME_TO_WAIT_FOR_BINARY_DATE = TimeSpan.FromHours(2);
        private readonly TimeSpan TIME_TO_WAIT_FOR_SUMMARY_DATE = TimeSpan.FromHours(2);
        /// <summary>
        /// Minimum percent of node binary data to continue
        /// </summary>
        private const double MINIMUM_PERCENT_OF_NODE_BINARY_DATA_TO_CONTINUE = (double)1;
        /// <summary>
        /// Minimum percent of node summary data to continue
        /// </summary>
        private const double MINIMUM_PERCENT_OF_NODE_SUMMARY_DATA_TO_CONTINUE = (double)1;

        #endregion

        /// <summary>
        /// Configure sets this from the job parameters, and it is the list of components handed to
        /// the data checker.
        /// </summary>
        private List<string> _ComponentsList = null;
        private List<EventTemplate> _Templates = null;
        /// <summary>
        /// Start and end begin as an inverted range (max, min) and stay that way until Configure
        /// overwrites both through CalculateEffectiveTimeSpan.
        /// </summary>
        private DateTime _StartTime = DateTime.MaxValue;
        private DateTime _EndTime = DateTime.MinValue;
        /// <summary>
        /// Only the scheduled Configure sets this, and that overload aborts when it is null.
        /// </summary>
        private DateTime? _ScheduledFireTimeUtc = null;

        private TimeFrameDefinition _TimeFrame;
        private PriredorDataProccessor _PriredorDataProccessor;
        private JobPriredorReportParameters _JobParameters;
        /// <summary>
        /// Waiting for component data is off unless the job parameters set DoWaitForData.
        /// </summary>
        private bool _DoWaitForData = false;

        public PriredorEventDetectionJob()
            : base()
        {
            _DoWaitForData = false;
        }


        public List<EventTemplate> Templates
        {
            get { return _Templates; }
            set { _Templates = value; }
        }

        public DateTime? ScheduledFireTimeUtc
        {
            get
            {
                return _ScheduledFireTimeUtc;
            }
            set
            {
                _ScheduledFireTimeUtc = value;
            }
        }


        public List<string> ComponentsList
        {
            get
            {
                return _ComponentsList;
            }

            set
            {
                _ComponentsList = value;
            }
        }

        /// <summary>
        /// Scheduled setup: it resolves shared services from weak references in GlobalObjects and
        /// copies identity fields for later job events, moving Progress from 0.1 to 0.15.
        /// </summary>
        public void Configure(FENROBEX.Scheduler.JobExecutionContext context)
        {
            SchedulerContext = context;
            Progress = 0.1;
            DAL = (IDAL)context.GlobalObjects["DAL"].Target;
            Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;
            Logger = (SolsaVelLog)context.GlobalObjects["Logger"].Target;
            JobName = context.JobDetail.Name;
            JobDescription = context.JobDetail.Description;
            JobInstanceID = context.JobInstanceID;
            ScheduledFireTimeUtc = context.ScheduledFireTimeUtc;
            // Without a fire time the report window cannot be derived, so this records a job error
            // event, logs, and throws before any parameters are read.
            if (!ScheduledFireTimeUtc.HasValue)
            {
                string msg = "Could not run Priredor Report job because the 'ScheduledFireTimeUtc' is unknown";
                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, msg, DAL);
                Logger.Report(LogType.Error, msg, SolsaVelLog.TagList(Tag.Site, Tag.Reports), "system");
                throw new GeneralJobExecutionException(ExecutionContext, msg);
            }

            // The Components, Prefix, DoWaitForData and TimeFrameDetails values all come from this
            // parameter object.
            _JobParameters = context.JobDetail.JobParameters as JobPriredorReportParameters;
            ComponentsList = _JobParameters.Components;
            DataRootDirectory = GetDataRootDirectory(Site, context.JobDetail.JobParameters);
            FilePrefix = _JobParameters.Prefix;
            _DoWaitForData = _JobParameters.DoWaitForData;
            Info = GetNotificationInfo(context.JobDetail.JobParameters);
            DateTime ScheduledFireTimeUtc2 = (DateTime)ScheduledFireTimeUtc;

            _TimeFrame = _JobParameters.TimeFrameDetails;

            // The out parameters replace the inverted defaults with the real window computed from
            // the time frame relative to the fire time.
            JobUtils.CalculateEffectiveTimeSpan(_TimeFrame, (DateTime)ScheduledFireTimeUtc2, out _StartTime, out _EndTime);

            Progress = 0.15;

        }

        /// <summary>
        /// Event-triggered run: as the scheduled Configure, with the report window taken relative
        /// to the trigger's fire time.
        /// </summary>
        public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext context)
        {
            EventContext = context;
            Progress = 0.1;
            DAL = (IDAL)context.GlobalObjects["DAL"].Target;
            Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;
            Logger = (SolsaVelLog)context.GlobalObjects["Logger"].Target;
            JobName = context.JobDetails.JobName;
            JobDescription = context.JobDetails.Description;
            JobInstanceID = context.JobInstanceID;

            _JobParameters = context.JobDetails.JobParameters as JobPriredorReportParameters;
            ComponentsList = _JobParameters.Components;
            DataRootDirectory = GetDataRootDirectory(Site, _JobParameters);
            FilePrefix = _JobParameters.Prefix;
            _DoWaitForData = _JobParameters.DoWaitForData;
            Info = GetNotificationInfo(_JobParameters);

            _TimeFrame = _JobParameters.TimeFrameDetails;
            // When the trigger carries no fire time, the window falls back to the current UTC
            // time, whereas the scheduled path throws in that case.
            JobUtils.CalculateEffectiveTimeSpan(_TimeFrame, context.FireTimeUtc ?? DateTime.UtcNow, out _StartTime, out _EndTime);

            Progress = 0.15;
        }

        /// <summary>
        /// Only DAL and Site are checked here, and passing sets Progress to 0.2.
        /// </summary>
        public override void CheckConfiguration()
        {
            if (DAL == null)
            {
                throw new InvalidOperationException("The DAL is null reference");
            }
            if (Site == null)
            {
                throw new InvalidOperationException("The Site is null reference");
            }
            Progress = 0.2;
        }

        /// <summary>
        /// The wait runs before the configuration check and the cancel check, so a cancel issued
        /// during a long wait still stops the job before any report is built.
        /// </summary>
        protected override void OnExecute()
        {
            Status = JobStatus.Working_Processing;

            if (_DoWaitForData == true)
            {
                WaitForDataInComponents(_StartTime, _EndTime, _ComponentsList);
            }

            CheckConfiguration();

            if (IsCanceled)
            {
                return;
            }


            string reportName = "PriredorReport";
            string logMsg;
            // Any exception from building the report is logged and recorded as an error event, and
            // HasError is set. The method then returns, so neither the write-file event nor the
            // attachment is added.
            try
            {
                //create the report
                BuildReportData();
                
            }
            catch (Exception ex)
            {
                logMsg = "Fail to create Priredor PDF report file. ex: " + ex.Message;
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, Site.PhysicalName, logMsg, DAL);
                Logger.Report(LogType.Error, logMsg, SolsaVelLog.TagList(Tag.Site), ex, "system");
                HasError = true;

                return;
            }
            // The report name is fixed, and the same name is used for the event, the log text and
            // the notification attachment.
            JobUtils.AddJobEvent_WriteFile(JobName, JobDescription, JobInstanceID, reportName, DAL);
            logMsg = "Priredor Report file '" + reportName + ".pdf' was created successfully";
            Logger.Report(LogType.Information, logMsg, SolsaVelLog.TagList(Tag.Site), "system");
            AddAttachmentToNotification(reportName, AttachmentType.Report);
        }



        /// <summary>
        /// Each call creates a new processor from the job parameters, which then decides which
        /// requests to send. It throws at once if Configure never supplied parameters.
        /// </summary>
        private void BuildReportData()
        {
            if (_JobParameters == null)
            {
                throw new Exception("Priredor job parameters is null - PriredorEventDetectionJob");
            }

            _PriredorDataProccessor = new PriredorDataProccessor(_JobParameters);
            
            FENROBEXRequest request = null;
            // The processor returns the next request or null when it has enough data, and each
            // response is fed back before the next request is asked for. An exception from
            // GetResponse leaves the loop and reaches OnExecute's catch.
            while (true)
            {
                request = _PriredorDataProccessor.GetReportRequest();
                if (request == null)
                {
                    break;
                }

                GraphResponse response = GetResponse(request);
                _PriredorDataProccessor.SetReportResponse(response);
            }

            // The report file is produced only after the request loop has finished.
            _PriredorDataProccessor.CreateDemoRMSReport();

        }

        /// <summary>
        /// The request goes through the site's request manager. Only the first response item is
        /// used, and it is cast to GraphResponse; an empty item list throws.
        /// </summary>
        private GraphResponse GetResponse(FENROBEXRequest Request)
        {
            var response = Site._RequestManager.HandleRequest(Request);
            if (response.ResponseItems.Count == 0)
            {
                throw new Exception("No ResponseItems returned");
            }
            return (GraphResponse)response.ResponseItems[0].ResponseData;
        }

        /// <summary>
        /// The checker blocks until nodes reach the binary threshold, then the summary threshold,
        /// each within its own time limit. Its result lists are then turned into job events and log
        /// warnings, and the checker is disposed when done.
        /// </summary>
        private void WaitForDataInComponents(DateTime StartTime, DateTime EndTime, List<string> ComponentsList)
        {
            string errorMessage = "Component '{0}' is not reachable";
            string logMsg;
            using (NodesDataChecker NodesDataChecker = new NodesDataChecker(StartTime, EndTime, ComponentsList, Site._Components))
            {
                NodesDataChecker.WaitUntillNodesHaveBinaryData(MINIMUM_PERCENT_OF_NODE_BINARY_DATA_TO_CONTINUE, (TimeSpan)TIME_TO_WAIT_FOR_BINARY_DATE);
                NodesDataChecker.WaitUntillNodesHaveSummaryData(MINIMUM_PERCENT_OF_NODE_SUMMARY_DATA_TO_CONTINUE, (TimeSpan)TIME_TO_WAIT_FOR_SUMMARY_DATE);

                // Each unreachable component gets a component-not-available error event and a
                // warning log entry.
                foreach (string item in NodesDataChecker.UnreachableComponents)
                {
                    logMsg = String.Format(errorMessage, item);
                    JobUtils.AddJobErrorEvent_ComponentNotAvailable(JobName, JobDescription, JobInstanceID, item, String.Format("Component '{0}' is not reachable", item), DAL);
                    Logger.Report(LogType.Warning, logMsg, SolsaVelLog.TagList(Tag.Site), "system");
                }
                // Components with no binary data are recorded with a value of 0.
                foreach (string item in NodesDataChecker.ComponentsWithNoBinaryData)
                {
                    logMsg = String.Format("Data missing in component '{0}'", item);
                    JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, item, 0d, logMsg, DAL);
                    Logger.Report(LogType.Warning, logMsg, SolsaVelLog.TagList(Tag.Site), "system");
                }
                // This case only logs a warning and does not stop the job, so the report is still
                // built afterwards.
                if (NodesDataChecker.ComponentsWithBinaryData.Count == 0)
                {
                    logMsg = "None of the components contain enough data. PQZIP file will not be created.";
                    Logger.Report(LogType.Warning, logMsg, SolsaVelLog.TagList(Tag.Site), "system");
                }

                // Components whose value is below 1 get a partial-data event that carries their
                // value, so a component at 0.6 is recorded as 0.6. Values of 1 or more add
                // nothing.
                foreach (KeyValuePair<string, double> item in NodesDataChecker.ComponentsWithBinaryData)
                {
                    if (item.Value < (double)1)
                    {
                        JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, item.Key, item.Value, "Only part of the data exists. Creating PQZIP for existing data", DAL);
                    }

                }
            }
        }

        /// <summary>
        /// Whether started by the event trigger or by the scheduler, the job runs the same base
        /// execution pipeline.
        /// </summary>
        void IEventTriggeredJob.Execute()
        {
            Execute();
        }

        void IEventTriggeredJob.Interrupt()
        {
            Interrupt();
        }

        void FENROBEX.Scheduler.IScheduledJob.Execute()
        {
            Execute();
        }

        void FENROBEX.Scheduler.IScheduledJob.Interrupt()
        {
            Interrupt();
        }
    }
}
