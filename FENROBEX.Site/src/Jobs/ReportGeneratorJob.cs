using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.IO;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.Reports;
using GraphResponse = FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphResponse;
using FENROBEX.Server.Common.Jobs;

namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Represent the job of generating reports and distributing them
    /// </summary>
    internal class ReportGeneratorJob : SiteJob, IEventTriggeredJob, IScheduledJob
    {
        #region Constants

        private const double    MIN_THD_DIV_PERCANT                         = 3;
        private const int       MAX_NUMBER_OF_POINTS                        = 10000;
        private const int       DEFAULT_NUMBER_OF_POINTS_FOR_WAVEFORM_GRAPH = 100;
        private const double    THREASHOLD_FOR_IMPULSE                      = 100;
        private const double    MINIMUM_PERCENT_OF_NODE_BINARY_DATA_TO_CONTINUE = 1.0;      // Currently we don    t want to stop the report genereations if all nodes don t have enough data
        private const double    MINIMUM_PERCENT_OF_NODE_SUMMARY_DATA_TO_CONTINUE = 1.0;     // Currently we don    t want to stop the report genereations if all nodes don t have enough data
        private const int MAX_REQUEST_STRING_LEN = 32767 - 1;
        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor. Needed for using FENROBEXJobProxy in JobsScheduler.FENROBEXJobProxyComponent
        /// </summary>
        public ReportGeneratorJob()
        {
            // The parameterless constructor leaves logger and component name to be set later
            // through Configure.
            _event = null;
            _reportParameterValues = new List<ReportParamValue>();
            _reportProxy = ReportProxy.Instance;
            _DoWaitForData = false;
        }

        public ReportGeneratorJob(string componentName, SolsaVelLog logger) : base(componentName, logger)
        {
            _event = null;
            _reportProxy = ReportProxy.Instance;
            _reportParameterValues = new List<ReportParamValue>();
            _DoWaitForData = false;
        }

        #endregion

        #region Fields

        private readonly ReportProxy _reportProxy;
        /// <summary>
        /// The report's proxy instance
        /// </summary>
        private object _reportInstance;
        /// <summary>
        /// An instance holds the report's extendable info
        /// </summary>
        private ReportInfo _reportInfo;
        /// <summary>
        /// The report's output format
        /// </summary>
        private string _reportOutputFormat;
        /// <summary>
        /// Represent the triggering event
        /// </summary>
        private EventBase _event;
        /// <summary>
        /// Job's start time, attained from JobParameters
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Job's end time, attained from JobParameters
        /// </summary>
        private DateTime _endTime;
        /// <summary>
        /// Job's start time plus time-zone offset, if exists in JobParameters
        /// </summary>
        private DateTime _StartTimeWithOffset;
        /// <summary>
        /// Job's end time plus time-zone offset, if exists in JobParameters
        /// </summary>
        private DateTime _EndTimeWithOffset;
        /// <summary>
        /// List of report-parameter values
        /// </summary>
        private readonly List<ReportParamValue> _reportParameterValues;
        /// <summary>
        /// List of components holded as member since _reportParameterValues might be in report's own object model type
        /// </summary>
        private List<string> TempComponentList;
        /// <summary>
        /// A list of components as defined in report configuration
        /// </summary>
        private List<string> _components;
        /// <summary>
        /// //Prefix for report file. Taken from JobParameters
        /// </summary>
        private string _prefix;

        private bool _DoWaitForData;
        #endregion

        #region Pros

        private readonly TimeSpan TIME_BETWEEN_POIMTS = TimeSpan.FromMilliseconds(50);
        private readonly TimeSpan MAX_DURATION_FOR_SUSPECT_IMPULS = TimeSpan.FromMilliseconds(200);
        private readonly TimeSpan DEFAULT_MARGIN = TimeSpan.FromMilliseconds(40);
        private readonly TimeSpan TIME_TO_WAIT_FOR_BINARY_DATE = TimeSpan.FromHours(2);
        private readonly TimeSpan TIME_TO_WAIT_FOR_SUMMARY_DATE = TimeSpan.FromHours(2);

        private bool _IsPriredorReport;
        #endregion

        #region Protected Members
        /// <summary>
        /// Start job's execution
        /// </summary>
        protected override void OnExecute()
        {
            // The flag is recomputed on every execution from the report code.
            _IsPriredorReport = false;
            if (_reportInfo.Code == "PriredorReport")
                _IsPriredorReport = true;
            // The report code "PriredorReport" builds one report covering all components; every
            // other report builds one report per component, so RepetitionCount equals the
            // component count.
            int RepetitionCount = _IsPriredorReport ? 1 : _components.Count;

            // check if data exists and if is not, take the data from node archieve
             if (_DoWaitForData == true)
                WaitForDataInComponents(_startTime, _endTime, _components);

            // Progress is set to 0.3 here even when no data wait was done.
            Progress = 0.3; //Prev stages before retriveing data from components

            // Each iteration adds this ratio four times, so the loop moves progress from 0.3 to
            // 0.9 in total. With 3 components the ratio is 0.05 and each component adds 0.2.
            double ratio = (0.15 / RepetitionCount);
            int jobParameterCount = _reportParameterValues.Count;

            for (int i = 0; i < RepetitionCount; ++i)
            {
                //Get newReport proxy instance
                _reportInstance = _reportProxy.GetReportInstance(_reportInfo);

                //Attach to report's notifications
                ReportProxy.RegisterToChangeStatusEvent(_reportInstance);

                // Call GetReportsParameters for the reportParameters definitions
                ICollection<ReportParameter> reportParameters = _reportProxy.GetAutomaticDefinedParams(_reportInstance);

                TempComponentList = new List<string>();
                if (_IsPriredorReport == true)
                    TempComponentList.AddRange(_components);
                else
                    TempComponentList.Add(_components[i]);
                // Automatic parameter values are appended after the values copied from the job
                // parameters in Configure. Values from the previous iteration are removed first.
                _reportParameterValues.RemoveRange(jobParameterCount, _reportParameterValues.Count - jobParameterCount);
                _reportParameterValues.AddRange(ReportDefinedParameters(reportParameters));    //Fill auto parameters

                // If report output file format not defined, take the default out of report instance.
                if (string.IsNullOrEmpty(_reportOutputFormat))
                    _reportOutputFormat = _reportProxy.GetDefaultOutputFormat(_reportInstance);

                // calulate out report extension
                string reportExtension = "." + _reportOutputFormat;

                //Create the output report's name
                //Final output file name will be <prefix>_<report code> + ["_"+<node id>] + "_" + <start time> + <report extension>
                string completeFileName = "";
                string nodePhysicalName, nodeId;
                if (_IsPriredorReport == false)
                {
                    nodePhysicalName = GetNodePhysicalName(_components[i]);
                    // The node id is taken from characters 8 to 11 of the physical name. A
                    // physical name shorter than 12 characters throws ArgumentOutOfRangeException
                    // here and aborts the whole job.
                    nodeId = nodePhysicalName.Substring(8, 4);
                    completeFileName = _prefix + "_" + _reportInfo.Code +  "_" + nodeId + "_" 
                        + _StartTimeWithOffset.ToString("yyyyMMddHHmmss") + reportExtension;
                }
                else
                {
                    completeFileName = _prefix + "_" + _reportInfo.Code + "_" + _StartTimeWithOffset.ToString("yyyyMMddHHmmss") + reportExtension;
                }
                // The combined name may contain characters taken from the prefix or the report
                // code, so it is made valid before being used as a file name.
                completeFileName = FENROBEX.Server.Common.IO.File.MakeValidFileName(completeFileName);

                //Create temporary file and stream for report result
                var tempBaseName = Path.GetTempFileName();
                var tempFileName = tempBaseName + reportExtension;

                //Pass ReportParameters to report
                _reportProxy.SetParametersToReport(_reportInstance, _reportParameterValues);
                //Add progress ratio after stage of passing parameters
                Progress += ratio;

                // The stopwatch is restarted for each request.
                Stopwatch sw = new Stopwatch();

                string requestString;
                string responseString = string.Empty;
                int setResponseResult;
                string message;
                try
                {

                    // Request and response alternate with the report. The loop ends only when
                    // GetNextRequest returns null. An empty string is skipped without a response,
                    // but the loop still asks for the next request.
                    do
                    {
                        sw.Reset();
                        sw.Start();
                        // Call proxy.GetNextRequest until returns null
                        requestString = ReportProxy.GetNextRequest(_reportInstance);
                        responseString = String.Empty;

                        if (!String.IsNullOrEmpty(requestString))
                        {
                            //Handle the request and get responseString
                            responseString = Site.Request(requestString);

                            //pass the outcome of the request to the report via ReportProxy.SetCurrentResponse
                            setResponseResult = ReportProxy.SetCurrentResponse(_reportInstance, responseString);

                            // SetCurrentResponse returns 0 on failure. The exception thrown here
                            // is caught below and wrapped like any other error, so the job stops
                            // at this component.
                            if (setResponseResult == 0)
                            {
                                message = "Report " + _reportInfo.Code + "has just reported an internal error , SetCurrentResponse return [PQSTASK] : Failure.";
                                Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, message, DAL);
                                throw new GeneralJobExecutionException(ExecutionContext, message, null);
                            }
                        }
                    } while (requestString != null);
                    Progress += ratio;
                }
                catch (Exception ex)
                {
                    // The error flag is set before the exception leaves, so callers that catch it
                    // still see the failure.
                    HasError = true;
                    System.Diagnostics.Trace.WriteLine("[PQSTASK] : Fail to create report :" + ex.Message);
                    // Any failure while serving requests ends the whole run, including the
                    // components not yet processed. Only file-saving errors after this point are
                    // tolerated per component.
                    throw new System.InvalidOperationException("Error while generating report", ex);
                }

                // Get instance responseStream currentResponse.ResponseStream
                var stream = System.IO.File.OpenWrite(tempFileName);

                try
                {
                    //writes the report output into stream, format set in SendReport method
                    ReportProxy.WriteOutputToStream(_reportInstance, stream, _reportOutputFormat);
                }
                finally
                {
                    // The stream must be closed before File.Move below, otherwise the move fails
                    // on the open handle.
                    if (stream != null) stream.Dispose();
                }

                Progress += ratio;

                var attachmentName = string.Empty;
                // Allow output to be produced withou IO error
                try
                {
                    // succeeded - save the report output (Path & reportFileName are form the report instated, owned by ParmProxt, XML)
                    var completePath = Path.Combine(DataRootDirectory, completeFileName);

                    // Auto-Rename is handled by this function
                    attachmentName = FENROBEX.Server.Common.IO.File.GetNextFileFullName(completePath);

                    // 260 characters is the Windows MAX_PATH limit that .NET Framework path APIs
                    // enforce. The continue skips the attachment and the remaining progress steps
                    // for this component.
                    if (attachmentName.Length > 260)
                    {
                        Logger.Report(LogType.Error, "Name is too long :  " + attachmentName, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                        JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, "Name is too long :  " + attachmentName, DAL);
                        HasError = true;
                        continue;
                    }

                    // The data directory is created only on demand, and before the move, because
                    // File.Move does not create missing directories.
                    if (!Directory.Exists(DataRootDirectory))
                        Directory.CreateDirectory(DataRootDirectory);

                    //if the outcome file is successful - rename it from its current temporary name to  "outputfile" name
                    System.IO.File.Move(tempFileName, attachmentName);

                    // The written file is recorded as a job event before the success message is
                    // logged.
                    JobUtils.AddJobEvent_WriteFile(JobName, JobDescription, JobInstanceID, attachmentName, DAL);
                    message = "Report file '" + completeFileName + "' was created successfully";
                    Logger.Report(LogType.Info, message, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                }
                catch (FileNotFoundException ex)
                {
                    Logger.Report(LogType.Error, "Report file was not created", SolsaVelLog.TagList(LogTag.JobExecution), ex, "system");
                    NoData = true;
                    Trace.WriteLine("[PQSTASK] : Fail to create report :" + ex.Message);
                    throw new JobNoDataException("Report file was not created", ex);
                }
                catch (Exception ex)
                {
                    //Should not be here
                    //If got an error !
                    var errorMessage = "Report file was created but it's extension could not be changed to " + reportExtension;
                    JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, errorMessage + " " + ex.Message, DAL);
                    Logger.Report(LogType.Error, errorMessage, SolsaVelLog.TagList(LogTag.JobExecution), ex, "system");
                    System.Diagnostics.Trace.WriteLine("[PQSTASK] : Fail to create report :" + ex.Message);
                    HasError = true;
                }
                finally
                {
                    System.IO.File.Delete(tempBaseName);
                    System.IO.File.Delete(tempFileName);
                }

                // Find the mail attachment type, or use other, if not known
                AttachmentType attachmentType = AttachmentType.Unknown;
                try
                {
                    // The output format must match an AttachmentType name after upper-casing, for
                    // example "pdf" becomes "PDF". A format with no match stays OTHER and marks
                    // the job as having an error without stopping it.
                    attachmentType = (AttachmentType)Enum.Parse(typeof(AttachmentType), _reportOutputFormat.ToUpperInvariant());
                }
                catch (Exception ex)
                {
                    HasError = true;
                    System.Diagnostics.Trace.WriteLine("[PQSTASK] : Faile to create report :" + ex.Message);
                }

                // A new report instance is taken at the start of each iteration, so the finished
                // one is released here.
                _reportInstance = null;

                AddAttachmentToNotification(attachmentName, attachmentType);

                //Add final progress ratio after creating the file and sending the report
                Progress += ratio;
            }
        }
        #endregion 

        #region Public functions
        /// <summary>
        /// Sets the context
        /// </summary>
        /// <param name="context">Scheduler context</param>
        public void Configure(FENROBEX.Scheduler.JobExecutionContext context)
        {
            SchedulerContext = context;
            // The context must supply "Logger", "DAL" and "Site" as global objects, otherwise the
            // lookup or the cast throws before any parameter is read.
            Logger = (SolsaVelLog)context.GlobalObjects["Logger"].Target;
            DAL = (IDAL)context.GlobalObjects["DAL"].Target;
            Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;

            JobName = context.JobDetail.Name;
            JobDescription = context.JobDetail.Description;
            JobInstanceID = context.JobInstanceID;

            var jobParameters = context.JobDetail.JobParameters as JobReportParameters;
            // The parameters must be JobReportParameters. Any other type, as well as null, is
            // treated as corrupt configuration and stops the job.
            if (null == jobParameters)
            {
                Logger.Report(LogType.Fatal, "JobParameters null, Please check DB for Corrupt Data.", SolsaVelLog.TagList(LogTag.JobExecution, LogTag.DB), "system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "JobParameters", "JobParameters null, Please check DB for Corrupt Data.", DAL);
                throw new GeneralJobExecutionException(ExecutionContext, "JobParameters null, Please check DB for Corrupt Data.", null);
            }

            // The notification info is read from the same job parameters object that was just
            // checked for type.
            Info = GetNotificationInfo(context.JobDetail.JobParameters);

            _reportInfo = jobParameters.ReportInformation;

            _reportParameterValues.AddRange(jobParameters.ParameterValues);

            _components = jobParameters.Components;
            _prefix = jobParameters.Prefix;

            _reportOutputFormat = jobParameters.ReportOutputFormat;

            _DoWaitForData = jobParameters.DoWaitForData;

            DataRootDirectory = GetDataRootDirectory(Site, jobParameters);

            // Caluculte the effective stimes according to Report's Time Frame Details
            var now = context.ScheduledFireTimeUtc.Value;
            TimeFrameDefinition tfDetails = context.JobDetail.JobParameters.TimeFrameDetails;
            // Without a time frame there is no period to report on, so configuration fails here
            // rather than at execution.
            if (tfDetails == null)
            {
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "TimeFrameDetails", "TimeFrameDetails not defined.", DAL);
                Logger.Report(LogType.Error, "TimeFrameDetails not defined.", SolsaVelLog.TagList(LogTag.JobExecution), "system");
                throw new InvalidOperationException("TimeFrameDetails not defined.");
            }

            JobUtils.CalculateEffectiveTimeSpan(tfDetails, now, out _startTime, out _endTime);

            // The offset is used only to build the file name. _startTime and _endTime, which go
            // into the report parameters, stay unshifted.
            TimeSpan offset = GetOffsetParameter(jobParameters.ParameterValues);
            _StartTimeWithOffset = _startTime + offset;
            _EndTimeWithOffset = _endTime + offset;

            // Add 0.15 after retriving the attributes from the job context  and calculating the dates
            Progress = 0.15;
        }

        /// <summary>
        /// Sets the context
        /// </summary>
        /// <param name="context"></param>
        public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext context)
        {
            EventContext = context;
            // Unlike the scheduled overload, this one does not assign Logger from the context.
            DAL = (IDAL)context.GlobalObjects["DAL"].Target;
            Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;
            JobName = context.JobDetails.JobName;
            JobDescription = context.JobDetails.Description;
            JobInstanceID = context.JobInstanceID;

            var jobParameters = context.JobDetails.JobParameters as JobReportParameters;
            if (null == jobParameters)
            {
                Logger.Report(LogType.Fatal, "JobParameters null, Please check DB for Corrupt Data.", SolsaVelLog.TagList(LogTag.JobExecution, LogTag.DB), "system");
                JobUtils.AddJobErrorEvent_JobConfigurationError(JobName, JobInstanceID, JobDescription, "JobParameters", "JobParameters null, Please check DB for Corrupt Data.", DAL);
                throw new GeneralJobExecutionException(ExecutionContext, "JobParameters null, Please check DB for Corrupt Data.", null);
            }

            Info = GetNotificationInfo(context.JobDetails.JobParameters);

            _reportInfo = jobParameters.ReportInformation;

            _reportParameterValues.AddRange(jobParameters.ParameterValues);
            _components = jobParameters.Components;
            _prefix = jobParameters.Prefix;

            // Event-triggered runs never wait for node data. The event's own start and end times
            // define the period.
            _DoWaitForData = false;

            _reportOutputFormat = jobParameters.ReportOutputFormat;

            DataRootDirectory = GetDataRootDirectory(Site, jobParameters);

            _event = RetrieveTriggeringEvent(context.TriggeredEventInfo.EventID, context.TriggeredEventInfo.SourceComponentName);

            BaseEvent = _event;

            // The offset is used only to build the file name, as in the scheduled overload.
            _startTime = _event.StartTime;
            _endTime = _event.EndTime;
            TimeSpan offset = GetOffsetParameter(jobParameters.ParameterValues);
            _StartTimeWithOffset = _startTime + offset;
            _EndTimeWithOffset = _endTime + offset;

            // Add 0.15 after retriving the attributes from the job context  and calculating the dates
            Progress = 0.15;
        }
        #endregion             

        #region Functions of Generators

        /// <summary>
        /// Check if in components ComponentsList<string> have enought data in Archieve 
        /// If they don't have, take all data from nodes 
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="ComponentsList"></param>
        private void WaitForDataInComponents(DateTime StartTime, DateTime EndTime, List<string> ComponentsList)
        {
            // The checker is disposed when waiting and reporting finish, even if a wait throws.
            using (NodesDataChecker DataChecker = new NodesDataChecker(StartTime, EndTime, ComponentsList, Site._Components))
            {
                // The two waits run one after the other, each limited to two hours, so a run can
                // block for up to four hours before building reports. A threshold of 1.0 asks for
                // full data, but missing data only produces warnings below.
                DataChecker.WaitUntillNodesHaveBinaryData(MINIMUM_PERCENT_OF_NODE_BINARY_DATA_TO_CONTINUE, TIME_TO_WAIT_FOR_BINARY_DATE);
                DataChecker.WaitUntillNodesHaveSummaryData(MINIMUM_PERCENT_OF_NODE_SUMMARY_DATA_TO_CONTINUE, TIME_TO_WAIT_FOR_SUMMARY_DATE);

                string message;
                foreach (string BadComponent in DataChecker.UnreachableComponents)
                {
                    message = string.Format("Component '{0}' is not reachable", BadComponent);
                    JobUtils.AddJobErrorEvent_ComponentNotAvailable(JobName, JobDescription, JobInstanceID, BadComponent, message, DAL);
                    Logger.Report(LogType.Warning, message, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                }

                foreach (string BadComponent in DataChecker.ComponentsWithNoBinaryData)
                {
                    message = string.Format("Binary Data missing in component '{0}'", BadComponent);
                    JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, BadComponent, 0, message, DAL);
                    Logger.Report(LogType.Warning, message, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                }
                // Even when no component has enough data, only a warning is logged and report
                // generation continues.
                if (DataChecker.ComponentsWithBinaryData.Count == 0)
                {
                    string mess = "None of the components contain enough binary data. Report will not be created.";
                    Logger.Report(LogType.Warning, mess, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                }
                foreach (KeyValuePair<string, double> Component in DataChecker.ComponentsWithBinaryData)
                {
                    // The value is a fraction between 0 and 1, and multiplying by 100 gives a
                    // percentage; for example 0.85 is reported as "85 percent".
                    if (Component.Value < 1)
                        JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, Component.Key, Component.Value, "Only " + Component.Value * THREASHOLD_FOR_IMPULSE + " percent of the binary data exists in Node " + Component.Key + ". Creating Report for existing data", DAL);
                }

                foreach (string BadComponent in DataChecker.ComponentsWithNoSummaryData)
                {
                    message = string.Format("Summary Data missing in component '{0}'", BadComponent);
                    JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, BadComponent, 0, message, DAL);
                    Logger.Report(LogType.Warning, message, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                }
                if (DataChecker.ComponentsWithSummaryData.Count == 0)
                {
                    string mess = "None of the components contain enough summary data. Report will not be created.";
                    Logger.Report(LogType.Warning, mess, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                }
                foreach (KeyValuePair<string, double> Component in DataChecker.ComponentsWithSummaryData)
                {
                    // The same fraction-to-percent conversion is applied to summary data.
                    if (Component.Value < 1)
                        JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, Component.Key, Component.Value, "Only " + Component.Value * THREASHOLD_FOR_IMPULSE + " percent of the summary data exists in Node " + Component.Key + ". Creating Report for existing data", DAL);
                }
            }
        }

        /// <summary>
        /// Fill  all the variables report direct from the System via ReportProxy
        /// </summary>
        /// <param name="reportParameters">Report defined parameters</param>        
        /// <returns>Fill list of report-parameter values</returns>
        /// <exception cref="ArgumentOutOfRangeException"> raised in two situation :
        /// 1) There's is a situation, in which the function is called to generate ReportParams
        /// from a report that defined a not automatic parameter.
        /// 2) A default case that should never happen.
        /// </exception>
        private List<ReportParamValue> ReportDefinedParameters(IEnumerable<ReportParameter> reportParameters)
        {
            // Builds values only for parameters the report declared as automatic. Event values are
            // added only when an event exists, and only when it is a PQEvent where the value needs
            // one.
            var reportParamValues = new List<ReportParamValue>();

            foreach (var reportParameter in reportParameters)
            {
                ReportParamValue newParam;
                // Every code the report returns must be one of the cases below. Any other code
                // throws and stops the report.
                switch (ReportProxy.TranslateCodeToParameterCode(reportParameter.Code))
                {
                    case ReportParameterCode.VERSION:
                        newParam = new ReportParamValue(reportParameter.Code, ParameterType.String, FENROBEXGlobal.Version.ToString());
                        reportParamValues.Add(newParam);
                        break;
                    case ReportParameterCode.VIRTUAL_NAME:
                        // For the single combined report this names only the first component of
                        // the list.
                        var node = RetrieveTriggeringNode(TempComponentList[0]);                        
                        newParam = new ReportParamValue(reportParameter.Code, ParameterType.String, node.GetVirtualName());
                        reportParamValues.Add(newParam);
                        break;
                    case ReportParameterCode.START_TIME:
                        //Don't Need Convertion because Specs set 'Yes' to Local DateTime
                        var type = ReportProxy.TranslateTypeToParameterType(_startTime.GetType());
                        newParam = new ReportParamValue(reportParameter.Code, type, _startTime);
                        reportParamValues.Add(newParam);
                        break;
                    case ReportParameterCode.END_TIME:
                        //Don't Need Convertion because Specs set 'Yes' to Local DateTime
                        var endType = ReportProxy.TranslateTypeToParameterType(_endTime.GetType());
                        newParam = new ReportParamValue(reportParameter.Code, endType, _endTime);
                        reportParamValues.Add(newParam);
                        break;
                    case ReportParameterCode.TARGET_COMPONENTS:
                        // The parameter holds the list object itself, so later changes to
                        // TempComponentList would be seen through it.
                        var type2 = ReportProxy.TranslateTypeToParameterType(TempComponentList.GetType());
                        newParam = new ReportParamValue(reportParameter.Code, type2, TempComponentList);
                        reportParamValues.Add(newParam);
                        break;
                    case ReportParameterCode.EVENT_TYPE_CODE:
                        if (_event != null)
                        {
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.String, _event.Code.ToString());
                            reportParamValues.Add(newParam);
                        }
                        break;
                    case ReportParameterCode.EVENT_MAX_DEVIATION:
                        if (_event != null && _event is PQEvent)
                        {
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.Double, ((PQEvent)_event).Deviation);
                            reportParamValues.Add(newParam);
                        }
                        break;
                    case ReportParameterCode.EVENT_MAX_VALUE:
                        if (_event != null && _event is PQEvent)
                        {
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.Double, ((PQEvent)_event).Value);
                            reportParamValues.Add(newParam);
                        }
                        break;
                    case ReportParameterCode.EVENT_SEVERITY:
                        if (_event != null)
                        {
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.Long, _event.Severity);
                            reportParamValues.Add(newParam);
                        }
                        break;
                    case ReportParameterCode.EVENT_ID:
                        if (_event != null)
                        {
                            // The event id is passed as a Double parameter.
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.Double, _event.ID);
                            reportParamValues.Add(newParam);
                        }
                        break;
                    case ReportParameterCode.PHASES_MASK:
                        if (_event != null && _event is PQEvent)
                        {
                            // Phases is cast to float before being stored as a Double parameter.
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.Double, (float)((PQEvent)_event).Phases);
                            reportParamValues.Add(newParam);
                        }
                        break;
                    case ReportParameterCode.UNITS:
                        if (_event != null && _event is PQEvent)
                        {
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.String, ((PQEvent)_event).UnitString);
                            reportParamValues.Add(newParam);
                        }
                        break;
                    case ReportParameterCode.SITE_VIRTUAL_NAME:
                        // Sites without a virtual name get no value for this parameter.
                        if (!String.IsNullOrEmpty(Site.VirtualName))
                        {
                            newParam = new ReportParamValue(reportParameter.Code, ParameterType.String, Site.VirtualName);
                            reportParamValues.Add(newParam);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Not an AutoParameter!");
                }
            }

            return reportParamValues;
        }

        /// <summary>
        /// When a List<ReportParameter> is created, iterate through, find node called :UTC_OFFSET, 
        /// its value is the offset of the node and return it
        /// </summary>
        /// <param name="ParameterValues"></param>
        /// <returns></returns>
        private TimeSpan GetOffsetParameter(List<ReportParamValue> ParameterValues)
        {
            // The first UTC_OFFSET entry wins. Its value must be a TimeSpan, otherwise the cast
            // throws InvalidCastException. Without an entry the offset is zero.
            foreach (ReportParamValue ReportValue in ParameterValues)
            {
                if (ReportValue.Name == "UTC_OFFSET")
                    return (TimeSpan)ReportValue.Value;
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// For a given start and end 
        /// generate request and 
        /// pass it to the site's request manager and return the GraphResponse
        /// If there is any error - the returned value is null
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// The dates must be in UTC time, this make sure that the report will be produced in right time
        /// The actual query that happen in the workstation will accept the dates and move them into local time.
        /// This is done because the Job Manager must not contain time offset
        /// <param name="PhysicalName"></param>
        /// <returns></returns>
        private GraphResponse GetDataFromNode(DateTime StartTime, DateTime EndTime, int NumberOfPoints, List<string> Parameters, string PhysicalName)
        {
            // Requests graph data for one node. Returns null when the request throws or when the
            // response is empty.
            FENROBEXRequest requestsNode = JobUtils.GetGraphsRequestFromNode(StartTime, EndTime, NumberOfPoints, Parameters, new List<string> { PhysicalName }, ComponentPhysicalName, 0, true);
            FENROBEXResponse responseStruct;
            string message;
            try
            {
                responseStruct = Site._RequestManager.HandleRequest(requestsNode);
            }
            catch (Exception ex)
            {
                //This should never come true.
                message = "Could not retrive data from node " + PhysicalName;
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, PhysicalName, message + " " + ex.Message, DAL);
                Logger.Report(LogType.Error, message, SolsaVelLog.TagList(LogTag.JobExecution), ex, "system");
                HasError = true;
                return null;
            }
            requestsNode = null;
            // Never came true
            if (responseStruct.ResponseItems.Count == 0)
            {
                message = "Node data is missing in node " + PhysicalName;
                JobUtils.AddJobErrorEvent_ErrorDataMissingInComponent(JobName, JobDescription, JobInstanceID, PhysicalName, 0, message, DAL);
                Logger.Report(LogType.Warning, message, SolsaVelLog.TagList(LogTag.JobExecution), "system");
                return null;
            }

            ResponseItem respItem = responseStruct.ResponseItems[0];
            // The cast returns null if the first response item is not a GraphResponse.
            var graphs = respItem.ResponseData as GraphResponse;

            return graphs;
        }

        private string GetNodePhysicalName(string NodePath)
        {
            // Returns the last backslash-separated segment of the path; for a path without a
            // backslash this is the whole string.
            string[] split = NodePath.Split('\\');
            return split[split.Length - 1];
        }

        /// <summary>
        /// Take a CodesPhase enum and convert it to the matching THD Code
        /// </summary>
        /// <param name="Phase"></param>
        /// <returns></returns>
        private string PhaseToTHDCode(CodesPhase Phase)
        {
            switch (Phase)
            {
                case CodesPhase.v1_AN: return "THD_V1";
                case CodesPhase.v12: return "THD_V12";
                case CodesPhase.v2_BN: return "THD_V2";
                case CodesPhase.v23: return "THD_V23";
                case CodesPhase.v3_CN: return "THD_V3";
                case CodesPhase.v31: return "THD_V31";
                default: throw new ArgumentException("Not Supporrted Exception");
            }
        }

        /// <summary>
        /// Take a CodesPhase enum and convert it to the matching wave Code
        /// </summary>
        /// <param name="Phase"></param>
        /// <returns></returns>
        private string PhaseToWvaeCode(CodesPhase Phase)
        {
            switch (Phase)
            {
                case CodesPhase.v1_AN: return "WAVE_V1";
                case CodesPhase.v12: return "WAVE_V12";
                case CodesPhase.v2_BN: return "WAVE_V2";
                case CodesPhase.v23: return "WAVE_V23";
                case CodesPhase.v3_CN: return "WAVE_V3";
                case CodesPhase.v31: return "WAVE_V31";
                default: throw new ArgumentException("Not Supporrted Exception");
            }
        }

        /// <summary>
        /// Take a CodesPhase enum and convert it to the matching wave fundamental Code
        /// </summary>
        /// <param name="Phase"></param>
        /// <returns></returns>
        private string PhaseToWvaeFundamentalCode(CodesPhase Phase)
        {
            switch (Phase)
            {
                case CodesPhase.v1_AN: return "WAVE_FUNDAMENTAL_V1";
                case CodesPhase.v12: return "WAVE_FUNDAMENTAL_V12";
                case CodesPhase.v2_BN: return "WAVE_FUNDAMENTAL_V2";
                case CodesPhase.v23: return "WAVE_FUNDAMENTAL_V23";
                case CodesPhase.v3_CN: return "WAVE_FUNDAMENTAL_V3";
                case CodesPhase.v31: return "WAVE_FUNDAMENTAL_V31";
                default: throw new ArgumentException("Not Supporrted Exception");
            }
        }

        private CodesPhase CodeToPhase(string Code)
        {
            // V12, V23 and V31 must be tested before V1, V2 and V3, because "THD_V12" also
            // contains "V1" and would otherwise map to v1_AN. A code with none of these tokens
            // throws.
            if (Code.Contains("V12"))
                return CodesPhase.v12;
            else if (Code.Contains("V23"))
                return CodesPhase.v23;
            else if (Code.Contains("V31"))
                return CodesPhase.v31;
            else if (Code.Contains("V1"))
                return CodesPhase.v1_AN;
            else if (Code.Contains("V2"))
                return CodesPhase.v2_BN;
            else if (Code.Contains("V3"))
                return CodesPhase.v3_CN;
            else throw new ArgumentException("Not Supported Phase");
        }

        /// <summary>
        /// Calculate how many points to take from StartTime to EndTime
        /// Make sure the differance between two points is not smaller than TIME_BETWEEN_POIMTS
        /// Make sure that the differance doesn't produce more than MAX_NUMBER_OF_POINTS
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <returns></returns>
        private int GetNumberOfPoints(long StartTime, long EndTime)
        {
            int TotalPqNumberOfPoints = 0;

            TimeSpan Difference = TimeSpan.FromTicks(EndTime - StartTime);

            // Points are spaced at least 50 ms apart. For example 1 s gives 20 points, 10 minutes
            // gives 12000 and is capped at 10000, and anything under 50 ms still gives 1.
            TotalPqNumberOfPoints = (int)(Difference.TotalMilliseconds / TIME_BETWEEN_POIMTS.TotalMilliseconds);

            if (TotalPqNumberOfPoints > MAX_NUMBER_OF_POINTS)
                return TotalPqNumberOfPoints = MAX_NUMBER_OF_POINTS;
            if (TotalPqNumberOfPoints == 0)
                TotalPqNumberOfPoints = 1;

            return TotalPqNumberOfPoints;
        }

        private int GetNumberOfPointesForTenMin(long StartTime, long EndTime)
        {
            TimeSpan Difference = TimeSpan.FromTicks(EndTime - StartTime);
            // One point per whole 10-minute interval, so 1 hour gives 6 points. Any span shorter
            // than 10 minutes gives 0, and unlike GetNumberOfPoints there is no minimum of 1.
            int TotalPqNumberOfPoints = (int)(Difference.TotalMilliseconds / TimeSpan.FromMinutes(10).TotalMilliseconds);
            if (TotalPqNumberOfPoints < MAX_NUMBER_OF_POINTS)
                return TotalPqNumberOfPoints;
            return MAX_NUMBER_OF_POINTS;
        }

        private GraphResponse GetNominalFromNode(DateTime StartTime, DateTime EndTime, string PhysicalName)
        {
            List<string> par = new List<string> {"RMS_V1" };
            // Two points are enough to read the RMS_V1 level over the period.
            GraphResponse res = GetDataFromNode(StartTime, EndTime, 2, par, PhysicalName);
            return res;
            
        }

        /// <summary>
        /// Needs at least two samples and equal-length data and time lists, otherwise indexing
        /// throws. The first and last points use a one-sided slope, and inner points use the mean
        /// of both neighbouring slopes. Both output lists have the same count as the input.
        /// </summary>
        private void GetWaveformsDiviations(List<float> WaveData, List<long> WaveTime, out List<float> WaveAbove, out List<float> WaveUnder)
        {
            WaveAbove = new List<float>(WaveData.Count);
            WaveUnder = new List<float>(WaveData.Count);

            double incline = GetIncline(WaveTime[0], WaveData[0], WaveTime[1], WaveData[1]);
            double phaseshift = 1 / incline;
            double PhaseShift = Math.Abs(Math.Cos(phaseshift) * THREASHOLD_FOR_IMPULSE);
            float wavePointAboveHarmonics = (float)WaveData[0] + (float)PhaseShift;
            float wavePointUnderHarmonics = (float)WaveData[0] - (float)PhaseShift;
            WaveAbove.Add(wavePointAboveHarmonics);
            WaveUnder.Add(wavePointUnderHarmonics);

            int i;
            double incline1;
            double incline2;
            double inclineSum;
            for (i = 1; i < WaveData.Count - 1; i++)
            {
                incline1 = GetIncline(WaveTime[i - 1], WaveData[i - 1], WaveTime[i], WaveData[i]);
                incline2 = GetIncline(WaveTime[i], WaveData[i], WaveTime[i + 1], WaveData[i + 1]);
                inclineSum = (incline1 + incline2) / 2;
                phaseshift = 1 / inclineSum;
                PhaseShift = Math.Abs(Math.Cos(phaseshift) * THREASHOLD_FOR_IMPULSE);
                wavePointAboveHarmonics = (float)WaveData[i] + (float)PhaseShift;
                wavePointUnderHarmonics = (float)WaveData[i] - (float)PhaseShift;
                WaveAbove.Add(wavePointAboveHarmonics);
                WaveUnder.Add(wavePointUnderHarmonics);
            }
            int sampleNumber = WaveData.Count;
            double incline3 = GetIncline(WaveTime[sampleNumber - 2], WaveData[sampleNumber - 2], WaveTime[sampleNumber - 1], WaveData[sampleNumber - 1]);
            phaseshift = 1 / incline3;
            PhaseShift = Math.Abs(Math.Cos(phaseshift) * THREASHOLD_FOR_IMPULSE);
            wavePointAboveHarmonics = (float)WaveData[sampleNumber - 1] + (float)PhaseShift;
            wavePointUnderHarmonics = (float)WaveData[sampleNumber - 1] - (float)PhaseShift;
            WaveAbove.Add(wavePointAboveHarmonics);
            WaveUnder.Add(wavePointUnderHarmonics);
        }

        /// <summary>
        /// The division is done in double, so equal times give infinity or NaN instead of an
        /// exception.
        /// </summary>
        private double GetIncline(long X1, double Y1, long X2, double Y2)
        {
            double xDiff = X1 - X2;
            double yDiff = Y1 - Y2;
            double incline = yDiff / xDiff;
            return incline;
        }
        #endregion

        #region Explicit interface member implementation

        /// <summary> 
        /// Executes the job.
        /// </summary> 
        void IEventTriggeredJob.Execute()
        {
            // Both interfaces run the same base Execute, so scheduled and event-triggered runs
            // share one code path once configured.
            Execute();
        }

        /// <summary> 
        /// Attempts to interrupt job execution. 
        /// </summary> 
        void IEventTriggeredJob.Interrupt()
        {
            Interrupt();
        }

        /// <summary> 
        /// Executes the job.
        /// </summary> 
        void IScheduledJob.Execute()
        {
            Execute();
        }

        /// <summary> 
        /// Attempts to interrupt job execution. 
        /// </summary> 
        void IScheduledJob.Interrupt()
        {
            Interrupt();
        }
        #endregion
    }
}
