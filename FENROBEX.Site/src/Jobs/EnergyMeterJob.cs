/*
 * Builds tariff-split energy reports for selected components. One of the two Configure methods
 * runs first. It takes DAL, Site and Logger from the context's global objects, copies the
 * energy-meter parameters, computes the report window from the time frame and a fire time, and
 * decodes the TOU binary from its XML file. OnExecute then parses that binary into tariff records
 * and requests five energy parameters for the selected components. For each node it fills one
 * TariffEnergyMeter per energy type, splitting every fixed-size bin between tariffs by percentage
 * shares. The per-node results in _Result feed CreateDynamicExcelReport, which writes and attaches
 * one workbook per node, while progress climbs from 0.1 through 0.2 to 1, or to 0.8 when the
 * workbook step is deferred.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

using FENROBEX.DAL;
using FENROBEX.Logger;

using FENROBEX.Scheduler;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.RequestManager;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;


using FENROBEX.Site.Common.TOU_Data;


using System.Xml;
using System.IO.Compression;

using FENROBEX.Site.Common.Report.EnergyReport;
using FENROBEX.Site.EnergyCollections;
using System.Xml.Linq;

namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Serves both the event-triggered and the scheduled job interfaces; each interface's Execute
    /// and Interrupt forward to the same base job methods, so both kinds of run share one execution
    /// path.
    /// </summary>
    public class EnergyMeterJob : SiteJob, IEventTriggeredJob, IScheduledJob
    {
        #region Consructors


        public EnergyMeterJob():base()
        {
        }


        #endregion Consructors

        #region Properties

        List<EventTemplate> _Templates;
        public List<EventTemplate> Templates
        {
            get
            {
                return _Templates;
            }
            set
            {
                _Templates = value;
            }
        }

        /// <summary>
        /// Copied from the scheduler context by the scheduled Configure; a null value there aborts
        /// configuration with an exception.
        /// </summary>
        DateTime? _ScheduledFireTimeUtc;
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

        #endregion

        /// <summary>
        /// Full component paths from the job parameters. They build the graph request, and
        /// GetNodeFullPath uses them to map a response's physical name back to a path. A null or
        /// empty list makes OnExecute stop with an error event.
        /// </summary>
        List<string> _ComponentsList;
        public List<String> ComponentsList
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
        /// Time-frame settings from the parameters, turned by JobUtils.CalculateEffectiveTimeSpan
        /// into _StartTime and _EndTime.
        /// </summary>
        private TimeFrameDefinition _TimeFrame;
        /// <summary>
        /// Base64-decoded content of the TOU file's Binary element, set in Configure and parsed in
        /// OnExecute.
        /// </summary>
        byte[] _TOUBinaryData;
        public byte[] TOUBinaryData
        {
            get
            {
                return _TOUBinaryData;
            }
            set
            {
                _TOUBinaryData = value;
            }
        }
        /// <summary>
        /// Tariffs read from the binary; the same list is handed to every TariffEnergyMeter and to
        /// the report.
        /// </summary>
        List<Tariff> _TariffDictionary;
        /// <summary>
        /// Keyed by node virtual name, holding one TariffEnergyMeter per energy type; rebuilt at
        /// the start of each OnExecute and read by CreateDynamicExcelReport.
        /// </summary>
        Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> _Result;
        /// <summary>
        /// The start begins at MaxValue and the end at MinValue, so if Configure never sets them
        /// the end-after-start check in OnExecute fails the run instead of reporting over an
        /// arbitrary window.
        /// </summary>
        DateTime _StartTime = DateTime.MaxValue;
        DateTime _EndTime = DateTime.MinValue;



        #region IEventTriggeredJob Members

        /// <summary>
        /// Scheduled run: the report window is taken relative to the scheduler's fire time, and
        /// progress moves from 0.1 to 0.15.
        /// </summary>
        public void Configure(FENROBEX.Scheduler.JobExecutionContext context)
        {
            
            //QuietTime init:
            SchedulerContext = context;
            Progress = 0.1; 

            //This part is the normal configure of every job:
            this.DAL = (IDAL)context.GlobalObjects["DAL"].Target;
            this.Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;
            this.Logger = (FENROBEX.Logger.SolsaVelLog)context.GlobalObjects["Logger"].Target;

            this.JobName = context.JobDetail.Name;
            this.JobDescription = context.JobDetail.Description;
            this.JobInstanceID = context.JobInstanceID;

            ScheduledFireTimeUtc = context.ScheduledFireTimeUtc;
            // Without a scheduled fire time no window can be computed, so the failure is stored as
            // a job error event, logged with the mailing-list tag, and thrown.
            if (ScheduledFireTimeUtc == null)
            {
                string errStr = "Could not run EnergyMeter job because the 'ScheduledFireTimeUtc' is unknown";
                JobUtils.AddJobErrorEvent(JobName, JobInstanceID, JobDescription, errStr, DAL);
                Logger.Report(LogType.Error, errStr, SolsaVelLog.TagList(LogTag.Linkable, LogTag.MailingList), "system");
                throw new GeneralJobExecutionException(ExecutionContext, errStr);
            }

            //Create specific Job Parameters object:
            JobEnergyMeterParameters JobParams = context.JobDetail.JobParameters
                as JobEnergyMeterParameters;

            // Both parameters are tick counts, because TimeSpan(long) takes ticks: a two-hour
            // offset is 72,000,000,000. If the parameters are not JobEnergyMeterParameters, the
            // as-cast yields null and this line throws.
            GMTValue = new TimeSpan(JobParams.GMTOffset);
            _TemplateFilePath = JobParams.TemplatePath;
            _EnergyTimeBinSize = new TimeSpan(JobParams.EnergyRecordDuration);

            ComponentsList = JobParams.Components;

            // Get root dir and prefix from the Data method config file
            this.DataRootDirectory = GetDataRootDirectory(this.Site, context.JobDetail.JobParameters);
            this.FilePrefix = JobParams.Prefix;

            //Get notificationInfo from System settings table.
            this.Info = GetNotificationInfo(context.JobDetail.JobParameters);

            //Save the Calendar file name just for report information
            FileInfo CalendarFileInfo = new FileInfo(JobParams.TOUPath);
            _CalendarFileName = CalendarFileInfo.Name;


            DateTime ScheduledTime = ScheduledFireTimeUtc.Value;
            _TimeFrame = JobParams.TimeFrameDetails;
            // Fills _StartTime and _EndTime from the time frame relative to the fire time;
            // OnExecute later requires the end to be after the start.
            JobUtils.CalculateEffectiveTimeSpan(_TimeFrame, ScheduledTime, out _StartTime, out _EndTime);
            
            // Any load or Base64 failure is rethrown as FileLoadException, with the original kept
            // as the inner exception.
            try
            {
                _TOUBinaryData = ReadXmlFile(JobParams.TOUPath);
            }
            catch (Exception ex)
            {
                throw new FileLoadException("Cannot Read File. msg:" + ex.Message,ex);
            }

            //End of QuietTime Config: 
            Progress = 0.15;
        }

        /// <summary>
        /// Event-triggered run: as the scheduled Configure, with the time frame taken relative to
        /// the trigger's fire time instead of a scheduled fire time.
        /// </summary>
        public void Configure(FENROBEX.Server.Common.Jobs.EventTriggeredJobs.JobExecutionContext context)
        {
            EventContext = context;
            Progress = 0.1;

            this.DAL = (IDAL)context.GlobalObjects["DAL"].Target;
            this.Site = (FENROBEXSite)context.GlobalObjects["Site"].Target;
            this.Logger = (FENROBEX.Logger.SolsaVelLog)context.GlobalObjects["Logger"].Target;

            this.JobName = context.JobDetails.JobName;
            this.JobDescription = context.JobDetails.Description;
            this.JobInstanceID = context.JobInstanceID;

            // Same parameter set as the scheduled path, read from JobDetails instead of JobDetail.
            JobEnergyMeterParameters JobParams = context.JobDetails.JobParameters as JobEnergyMeterParameters;

            GMTValue = new TimeSpan(JobParams.GMTOffset);
            _TemplateFilePath = JobParams.TemplatePath;
            _EnergyTimeBinSize = new TimeSpan(JobParams.EnergyRecordDuration);

            ComponentsList = JobParams.Components;
            this.DataRootDirectory = GetDataRootDirectory(this.Site, JobParams);
            this.FilePrefix = JobParams.Prefix;
            this.Info = GetNotificationInfo(JobParams);

            FileInfo CalendarFileInfo = new FileInfo(JobParams.TOUPath);
            _CalendarFileName = CalendarFileInfo.Name;

            _TimeFrame = JobParams.TimeFrameDetails;
            // With no fire time on the trigger, the current UTC time is the reference, so unlike
            // the scheduled path this never aborts for a missing time.
            JobUtils.CalculateEffectiveTimeSpan(_TimeFrame, context.FireTimeUtc ?? DateTime.UtcNow, out _StartTime, out _EndTime);

            try
            {
                _TOUBinaryData = ReadXmlFile(JobParams.TOUPath);
            }
            catch (Exception ex)
            {
                throw new FileLoadException("Cannot Read File. msg:" + ex.Message, ex);
            }

            Progress = 0.15;
        }


        #endregion IEventTriggeredJob Members

        /// <summary>
        /// OnExecute calls this again before any work. A null DAL or Site throws instead of setting
        /// HasError; on success progress is 0.2.
        /// </summary>
        public override void CheckConfiguration()
        {
            if (this.DAL == null)
            {
                throw new InvalidOperationException("The DAL is null reference");
            }
            if (this.Site == null)
            {
                throw new InvalidOperationException("The Site is null reference");
            }
            Progress = 0.2;
        }

        #region "functions"

        /// <summary>
        /// Input faults (no components, an empty window, an unreadable binary) and per-node
        /// failures are stored as job error events, logged, and set HasError without throwing. The
        /// cancel flag is checked between stages, and a cancel leaves progress where it stood.
        /// </summary>
        protected override void OnExecute()
        {
            // Per-item progress step; this starting value is replaced whenever the response has at
            // least one item.
            double DelProgress = 0.9;

            Status = Job.JobStatus.Working_Processing;
            // Reset on every run, so a repeated run does not add nodes to those of an earlier run.
            _Result = new Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>>();

            CheckConfiguration();
            if (IsCanceled)
            {
                return;
            }

            if (_ComponentsList == null || _ComponentsList.Count == 0)
            {
                string errStr = "Energy report execution failed. ex: components not selected.";
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                Logger.Report(LogType.Error, errStr,
                    SolsaVelLog.TagList(LogTag.Linkable), "system");

                HasError = true;
                return;
            }

            if (_EndTime <= _StartTime)
            {
                string errStr = "Energy report execution failed. ex: time duration not valid.";
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                Logger.Report(LogType.Error, errStr,
                    SolsaVelLog.TagList(LogTag.Linkable), "system");

                HasError = true;

                return;
            }

            TariffRecordCollection MyRecordLines;

            MemoryStream MyStream = new MemoryStream(_TOUBinaryData);

            // The stream is disposed in the finally block, including on the early return after a
            // parse failure.
            try
            {
                TOUBinaryReader BinReader = new TOUBinaryReader();
                //Read the binary file:
                try
                {
                    BinReader.ReadBinary(MyStream);
                }
                catch (Exception ex)
                {
                    string errStr = "Fail to translate binary file : " + ex.Message;
                    JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                    Logger.Report(LogType.Error, errStr,
                        SolsaVelLog.TagList(LogTag.Linkable), "system");

                    HasError = true;
                    return;
                }
                // Read only after a successful parse; the record collection is queried per bin
                // below for tariff shares.
                MyRecordLines = BinReader.TariffRecordsCollection;
                _TariffDictionary = new List<Tariff>(BinReader.TariffDictionary.Values);

            }
            finally { if (MyStream != null)MyStream.Dispose(); }

            if (IsCanceled)
            {
                return;
            }

            // The five integrated-interval energy parameters; graphs that come back as anything
            // other than EnergyGraph are skipped below.
            List<string> ParametersList = new List<string>
                {
                    "ENERGY_P_INTEGRATEDINTERVAL_IN_BASE",
                    "ENERGY_P_INTEGRATEDINTERVAL_OUT_BASE",
                    "ENERGY_Q_INTEGRATEDINTERVAL_IN_BASE",
                    "ENERGY_Q_INTEGRATEDINTERVAL_OUT_BASE",
                    "ENERGY_S_INTEGRATEDINTERVAL_BASE"
                };

            //Create request 


            DateTime StartTime = _StartTime;
            DateTime EndTime = _EndTime;

            // A single request covers every selected component and parameter over the whole
            // window.
            FENROBEXRequest Request = JobUtils.GetGraphsRequestFromNode(StartTime, EndTime, 1, ParametersList, ComponentsList, base.ComponentPhysicalName, 1, true);
            if (IsCanceled)
            {
                return;
            }
            //Preform request and handle response
            FENROBEXResponse Response = Site._RequestManager.HandleRequest(Request);

            // Spreads what is left up to 0.9 (0.7 when deferred) across the items: with progress
            // at 0.2 and 4 items, each item adds (0.9 - 0.2) / 4 = 0.175.
            if (Response.ResponseItems.Count > 0)
            {
                if (DeferExcel)
                {
                    DelProgress = 0.7 - this.Progress;
                }
                else
                {
                    DelProgress = 0.9 - this.Progress;
                }

                DelProgress = DelProgress / Response.ResponseItems.Count;
            }
            foreach (ResponseItem Item in Response.ResponseItems)
            {
                if (IsCanceled)
                {
                    return;
                }
                // Starts empty so the error message can still be built if the item fails before
                // its name is resolved.
                string currentComponent = "";
                try 
                { 

                    GraphResponse NodeGraphs = Item.ResponseData as GraphResponse;

                    // Maps the response's physical name back to a configured full path; if nothing
                    // matches this is empty, and that empty value is what goes to
                    // GetNodeVirtualName.
                    string CurrentNodePhysicalName = GetNodeFullPath(NodeGraphs.NodePhysicalName);

                    Dictionary<CodeEnergyType, TariffEnergyMeter> TariffCollection = new Dictionary<CodeEnergyType, TariffEnergyMeter>();
                    currentComponent = GetNodeVirtualName(CurrentNodePhysicalName);
                    // Add throws on a duplicate virtual name. The catch below then records an
                    // error for this item, and the first entry stays. Entries already added here
                    // also stay in _Result if a later step of this item throws.
                    _Result.Add(currentComponent, TariffCollection);

                    //for each node - recived all EnergyGraphs:
                    foreach (Graph Gr in NodeGraphs.Graphs)
                    {
                        if (Gr is EnergyGraph)
                        {
                            EnergyGraph EnerGr = Gr as EnergyGraph;
                            EnergyCode EnerCode = Gr.ParameterCode as EnergyCode;

                            // Each energy type gets its own meter over the same tariff records,
                            // tariffs and offset; a second graph with the same energy type makes
                            // the next Add throw.
                            TariffEnergyMeter EnergyCollection = new TariffEnergyMeter(MyRecordLines, _TariffDictionary, GMTValue);

                            TariffCollection.Add(EnerCode.EnergyType, EnergyCollection);

                            // Graph times arrive as raw tick counts and become DateTime values of
                            // unspecified kind.
                            List<DateTime> StartTimeList = ConvertLongListToDateTimeList(EnerGr.StartTime);
                            List<DateTime> EndTimeList = ConvertLongListToDateTimeList(EnerGr.EndTime);
                            // The "Max" series supplies one value per record, and it must line up
                            // index by index with the start and end lists.
                            List<float> GraphValues = Gr.GetGraphData<float>("Max");

                            // Mismatched lengths throw, which the catch treats as a failure of
                            // this node.
                            if (StartTimeList.Count != EndTimeList.Count || EndTimeList.Count != GraphValues.Count)
                            {
                                throw new Exception("STartTime EndTime And Values must have the same vector size");
                            }

                            //now we are moving our collection base on Tariff file:

                            TimeSpan BinSize = _EnergyTimeBinSize;
                            DateTime BinStartTime = DateTime.MinValue;
                            // Binning runs only with more than one record; with one record or
                            // none, the meter for this energy type stays empty.
                            if (EnerGr.StartTime.Count > 1 && EnerGr.EndTime.Count > 1)
                            {
                                // Bins are stepped on unshifted times. GMTValue is added only when
                                // times are passed to the meter and to the tariff records.
                                BinStartTime = _StartTime;
                                Dictionary<Tariff, double> TariffShares = new Dictionary<Tariff, double>();
                                double TariffValue = 1;
                                // Each raw record is also added to the meter whole, shifted by the
                                // offset, with Sum aggregation.
                                for (int i = 0; i < StartTimeList.Count; i++)
                                {
                                    EnergyCollection.AddValue(GraphValues[i],
                                        StartTimeList[i].Add(GMTValue),
                                        EndTimeList[i].Add(GMTValue),
                                        CodesAggregationType.Sum);
                                }
                                // With the 15-minute default and a window of 00:00 to 01:00, bins
                                // start at 00:00, 00:15, 00:30 and 00:45. When the window is not a
                                // multiple of BinSize, the last bin runs past _EndTime.
                                while (BinStartTime < _EndTime)
                                {
                                    double AvgValue = GetGraphEnergyValue(BinStartTime, BinStartTime.Add(BinSize),
                                        StartTimeList, EndTimeList,
                                        GraphValues);

                                    //split the bin value between the tariffs that cover it (share given in percent)
                                    TariffShares = MyRecordLines.GetTariffCollection(BinStartTime.Add(GMTValue),
                                        BinStartTime.Add(BinSize).Add(GMTValue));
                                    foreach (KeyValuePair<Tariff, double> Share in TariffShares)
                                    {
                                        // Shares are percentages: a bin value of 12 with shares of
                                        // 75 and 25 adds 9 to one tariff and 3 to the other.
                                        TariffValue = AvgValue * (Share.Value / 100);
                                        EnergyCollection.AddValue(BinStartTime.Add(GMTValue), TariffValue, Share.Key);
                                    }

                                    BinStartTime = BinStartTime.Add(BinSize);
                                }
                            }
                        }
                    }


                    // Progress advances only for items that finish without an exception.
                    Progress += DelProgress;
                }
                catch (Exception ex)
                {
                    string errStr = "Generate " + currentComponent + " report data fail: " + ex.Message;
                    JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                    Logger.Report(LogType.Error, errStr,
                        SolsaVelLog.TagList(LogTag.Linkable), "system");

                    HasError = true;
                }
            }

            // Workbooks are written only when at least one node was added; otherwise the run
            // records a node-update failure.
            if (_Result.Count > 0)
            {
                if (IsCanceled)
                {
                    return;
                }
                try
                {
                    CreateDynamicExcelReport();
                }
                catch 
                {
                    string errStr = "Fail to Create the Report file (Dynamic Excel)";
                    JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                    Logger.Report(LogType.Error, errStr,
                        SolsaVelLog.TagList(LogTag.Linkable), "system");

                    HasError = true;
                }
            }
            else
            {
                string errStr = "Fail to Update Node";
                JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                Logger.Report(LogType.Error, errStr,
                    SolsaVelLog.TagList(LogTag.Linkable), "system");

                HasError = true;
            }

            // Set even after errors handled above; only the early returns leave progress lower.
            if (DeferExcel) Progress = 0.8;
            else Progress = 1;
        }

        /// <summary>
        /// Sums the energy of the records that overlap the bin, each record weighted by the
        /// fraction of its own length that lies inside the bin. Records must be in time order,
        /// because the scan stops at the first non-overlapping record after a match. Example:
        /// records 00:00-00:10 = 6 and 00:10-00:20 = 4, bin 00:05-00:15, gives 6 x 0.5 + 4 x 0.5 =
        /// 5. No overlap gives 0.
        /// </summary>
        private double GetGraphEnergyValue(DateTime StartRecordTime, DateTime EndRecordTime,
            List<DateTime> GraphStartTime, List<DateTime> GraphEndTime,
            List<float> GraphValues)
        {
            double RetVal = 0;
            int StartValue = 0, EndValue = 0;
            bool FullFill = false;
            for (int i = 0; i < GraphStartTime.Count; i++)
            {
                // Overlap test excludes the edges, so a record only touching a bin boundary does
                // not match.
                if (EndRecordTime > GraphStartTime[i] &&
                    StartRecordTime < GraphEndTime[i])
                {
                    // The first overlapping index opens the run, and each later overlapping index
                    // extends it.
                    if(!FullFill)
                    {
                        StartValue = i;
                        EndValue = i;
                        FullFill = true;
                    }
                    else
                    {
                        EndValue = i;
                    }
                }
                else if (FullFill) break;
            }
            if (!FullFill) return RetVal;

            if (StartValue >= GraphStartTime.Count || EndValue >= GraphEndTime.Count)
			{
				return RetVal;
			}
			
			// A bin that starts exactly at a record's start takes the else branch below, so a bin
			// of 00:00-00:05 inside a record of 00:00-00:10 counts half of that record.
			for (int i = StartValue; i <= EndValue; i++)
            {
                // same bin:
                if (StartRecordTime > GraphStartTime[i] && StartRecordTime < GraphEndTime[i])
                {
                    if (EndRecordTime > GraphStartTime[i] && EndRecordTime < GraphEndTime[i])
                    {
                        RetVal += GraphValues[i] * ((double)(EndRecordTime.Ticks - StartRecordTime.Ticks) / (double)(GraphEndTime[i].Ticks - GraphStartTime[i].Ticks));
                    }
                    else
                    {
                        RetVal += GraphValues[i] * ((double)(GraphEndTime[i].Ticks - StartRecordTime.Ticks) / (double)(GraphEndTime[i].Ticks - GraphStartTime[i].Ticks));
                    }
                }
                else
                {
                    if (EndRecordTime > GraphStartTime[i] && EndRecordTime < GraphEndTime[i])
                    {
                        RetVal += GraphValues[i] * ((double)(EndRecordTime.Ticks - GraphStartTime[i].Ticks) / (double)(GraphEndTime[i].Ticks - GraphStartTime[i].Ticks));
                    }
                    else
                    {
                        // A record lying entirely inside the bin, or exactly equal to it, counts
                        // in full.
                        RetVal += GraphValues[i];
                    }
                }

            }
            return RetVal;
        }

        /// <summary>
        /// Fraction of a record's length covered by a bin that starts at or after the record start.
        /// The bin is cut at the record end, and the result is 0 for a zero-length record or a bin
        /// that starts earlier. Example: record 00:00-00:20 and bin 00:15-00:30 give 5 / 20 = 0.25.
        /// </summary>
        private double GetTimeDeviation(DateTime StartBinTime, DateTime EndBinTime, DateTime StartRecord, DateTime EndRecord)
        {
            if (EndRecord == StartRecord) return 0;
            if (StartBinTime >= StartRecord)
            {
                if (EndBinTime <= EndRecord)
                {
                    TimeSpan DeltaTime = (EndBinTime - StartBinTime);
                    return ((double)(DeltaTime).Ticks / (double)(EndRecord - StartRecord).Ticks);
                }
                else if (EndBinTime > EndRecord)
                {
                    TimeSpan DeltaTime = (EndRecord - StartBinTime);
                    return ((double)(DeltaTime).Ticks / (double)(EndRecord - StartRecord).Ticks);
                }
            }
            return 0;
        }

        /// <summary>
        /// Set when the workbook step is left to later work, so this run's progress stops at 0.8
        /// (nothing in this job sets it: the workbooks are written within the run).
        /// </summary>
        bool DeferExcel = false;

        string _TemplateFilePath = string.Empty;
        string _CalendarFileName = "xxxxx";
        /// <summary>
        /// These defaults last only until Configure replaces the offset and bin size from the
        /// parameters.
        /// </summary>
        TimeSpan GMTValue = new TimeSpan(2, 0, 0);
        TimeSpan _EnergyTimeBinSize = new TimeSpan(0, 15, 0);

        /// <summary>
        /// A single report object, built from _Result, the tariffs and the window, produces one
        /// workbook per node. Each workbook is created, saved under a name from
        /// GetNextFileFullName, closed, stored as a write-file event, logged, and attached to the
        /// notification. A create or save failure closes the report, records the error and returns,
        /// so later nodes get no workbook.
        /// </summary>
        private void CreateDynamicExcelReport()
        {
            //load template file & init the EP+ class object:
            List<string> ReportType = new List<string> { "Report_Template" };


            EPPlusEnergyReport _EnergyExcelReport = new EPPlusEnergyReport(_TemplateFilePath, this.Site.VirtualName,
                _CalendarFileName, _Result, _TariffDictionary, _StartTime, _EndTime, GMTValue);
            double DelProgress;

            if (DeferExcel)
            {
                DelProgress = 0.8 - this.Progress;
            }
            else
            {
                DelProgress = 1 - Progress;
            }

            // The caller runs this only with a non-empty _Result. Example: from 0.9 with 3 nodes,
            // each workbook adds (1 - 0.9) / 3, about 0.033.
            DelProgress = DelProgress / _Result.Count;
            // Create Workbook
            foreach (string Item in _Result.Keys)
            {
                string filepath = GetExcelFilePath();
                string NodeName = Item;

                // The name is the Excel path, an underscore, the node name and ".xls".
                string FileOnNode = filepath + "_" + NodeName + ".xls";

                FileOnNode = FENROBEX.Server.Common.IO.File.GetNextFileFullName(FileOnNode);

                try
                {
                    _EnergyExcelReport.CreateSingleWorkbook(Item);
                }
                catch (Exception ex)
                {
                    _EnergyExcelReport.Close();
                    string errStr = "Fail to Create the Report file. ex: " + ex.Message;
                    JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                    Logger.Report(LogType.Error, errStr,
                        SolsaVelLog.TagList(LogTag.Linkable), ex, "system");

                    HasError = true;
                    return;
                }

                try
                {
                    _EnergyExcelReport.Save(FileOnNode);
                }
                catch (Exception ex)
                {
                    _EnergyExcelReport.Close();

                    string errStr = "Cannot save the report file. ex: " + ex.Message;
                    JobUtils.AddJobErrorEvent_ErrorGetDataFromComponent(JobName, JobDescription, JobInstanceID, this.Site.PhysicalName, errStr, this.DAL);
                    Logger.Report(LogType.Error, errStr,
                        SolsaVelLog.TagList(LogTag.Linkable), ex, "system");

                    HasError = true;
                    return;
                }

                _EnergyExcelReport.Close();

                JobUtils.AddJobEvent_WriteFile(JobName, JobDescription, JobInstanceID, FileOnNode, DAL);
                string LogString = "Report file '" + FileOnNode + ".xls' was created successfully";
                Logger.Report(LogType.DATA, LogString,
                    SolsaVelLog.TagList(LogTag.Linkable), "system");
                // Attach file to notification

                AddAttachmentToNotification(FileOnNode, AttachmentType.XLSX);

                Progress += DelProgress;
            }
        }

        /// <summary>
        /// Returns the selected component path that ends with the given physical name,
        /// or an empty string when none matches.
        /// </summary>
        private string GetNodeFullPath(string ComponentPhysicalName)
        {
            foreach (string S in _ComponentsList)
            {
                // Suffix match in list order, so when several paths end with the same name the
                // first one wins.
                if (S.EndsWith(ComponentPhysicalName))
                {
                    return S;
                }
            }

            return string.Empty;
        }

        
        /// <summary>
        /// Each long is a tick count; new DateTime(long) throws ArgumentOutOfRangeException for
        /// values outside the DateTime range.
        /// </summary>
        private static List<DateTime> ConvertLongListToDateTimeList(List<long> L)
        {
            List<DateTime> RetVal = new List<DateTime>(L.Count);
            for (int i = 0; i < L.Count; i++)
            {
                DateTime DateTimeObj = new DateTime(L[i]);

                RetVal.Add(DateTimeObj);
            }
            return RetVal;
        }
        #endregion

        #region NewLoad from binary:

        /// <summary>
        /// Returns the Base64-decoded text of the first child element of the first root child whose
        /// local name is Binary, in any namespace. A load failure is rethrown with the path, and a
        /// file without such an element throws.
        /// </summary>
        private byte[] ReadXmlFile(string FilePath)
        {
            XDocument XMLDoc = new XDocument();
            try
            {
                XMLDoc = XDocument.Load(FilePath);
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot load XML File (" + FilePath + ")", ex);
            }
            foreach (XNode xn in XMLDoc.Root.Nodes())
            {
                if (xn.NodeType == XmlNodeType.Element)
                {
                    XElement xe = xn as XElement;
                    if (xe.Name.LocalName == "Binary")
                    {
                        XElement Data = xe.FirstNode as XElement;
                        return Convert.FromBase64String(Data.Value);
                    }
                }
            }

            throw new Exception("Cannot read binary data from the XML file (" + FilePath + ") !!");
        }
        #endregion

        #region IEventTriggeredJob Members


        void IEventTriggeredJob.Execute()
        {
            base.Execute();
        }

        void IEventTriggeredJob.Interrupt()
        {
            base.Interrupt();
        }

        #endregion

        #region IScheduledJob Members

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
